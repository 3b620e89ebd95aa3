namespace UMod
{
	/// <summary>
	/// Scene access for one mod; callers can check CanLoadScenes before loading.
	/// </summary>
	public interface IModScenes
	{
		/// <summary>
		/// Whether this mod may load scenes at all.
		/// </summary>
		bool CanLoadScenes { get; }

		int SceneCount { get; }

		/// <summary>
		/// Scene used when no name or ID is given.
		/// </summary>
		IModScene DefaultScene { get; }

		//
		// Scene Information
		//

		int SceneNameToID(string nameOrPath);


		/// <summary>
		/// Checks to see if a scene exist by name.
		/// </summary>
		/// <param name="nameOrPath"></param>
		/// <returns>True if scene exists and the name asset ID cannot be -1</returns>
		bool Exists(string nameOrPath);


		/// <summary>
		/// Checks to see if a scene exist by assetID.
		/// </summary>
		/// <param name="sceneID"></param>
		/// <returns>True if scene exists by ID</returns>
		bool Exists(int sceneID);

		/// <summary>
		/// Gets the full names of all scenes in this mod.
		/// </summary>
		/// <returns></returns>
		string[] FindAllNames();

		/// <summary>
		/// Gets the names of all scenes in this mod, but names are relative
		/// to the reference or bundle path of this mod.
		/// </summary>
		/// <returns></returns>
		string[] FindAllRelativeNames();

		/// <summary>
		/// Gets an array of all IModScene in the bundle.
		/// </summary>
		/// <returns></returns>
		IModScene[] FindAll();

		/// <summary>
		/// Gets an array of all IModScene in the bundle with the specified name.
		/// </summary>
		/// <returns></returns>
		IModScene[] FindAllWithName(string name);

		/// <summary>
		/// Gets an array of all IModScene in the bundle in a particular folder in the bundle.
		/// </summary>
		/// <returns></returns>
		IModScene[] FindAllInFolder(string path);
		
		/// <summary>
		/// Finds a IModScene in the bundle based off the asset name.
		/// If no IModScene was ever found, then this method returns null.
		/// </summary>
		IModScene Find(string nameOrPath);


		/// <summary>
		/// Finds a IModScene in the bundle based off the asset AssetID.
		/// </summary>
		IModScene Find(int sceneID);


		//
		// Scene Loading
		//

		/// <summary>
		/// Loads a single scene as a replacement or additively.
		/// </summary>
		void Load(string nameOrPath, bool additive = false);


		/// <summary>
		/// Loads a single scene as a replacement or additively.
		/// </summary>
		void Load(int sceneID, bool additive = false);


		/// <summary>
		/// Loads a scene asynchronously.
		/// 
		/// Note: You must wait for the scene to finish loading.
		/// </summary>
		ModAsyncOperation LoadAsync(string nameOrPath, bool additive = false);


		/// <summary>
		/// Loads a scene asynchronously.
		/// 
		/// Note: You must wait for the scene to finish loading.
		/// </summary>
		ModAsyncOperation LoadAsync(int sceneID, bool additive = false);
	}
}

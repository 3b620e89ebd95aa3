namespace UMod
{
	/// <summary>
	/// Permission flags for the running mod; each flag is read-only, so a mod can check its rights
	/// but not change them.
	/// </summary>
	public interface IModSecurity
	{
		/// <summary>
		/// Does this mod have asset permission?
		/// </summary>
		bool CanLoadAssets { get; }

		/// <summary>
		/// Does this mod have raw loading asset permission?
		/// </summary>
		bool CanLoadRawAssets { get; }

		/// <summary>
		/// Does this mod have scene loading permission?
		/// </summary>
		bool CanLoadScenes { get; }

		/// <summary>
		/// Do we have Script access at all?
		/// </summary>
		bool CanAccessScripts { get; }

		/// <summary>
		/// Do we have Script field access permission?
		/// </summary>
		bool CanAccessScriptFields { get; }

		/// <summary>
		/// Do we have Script property access permission?
		/// </summary>
		bool CanAccessScriptProperties { get; }

		/// <summary>
		/// Do we have Script method access permission?
		/// </summary>
		bool CanAccessScriptMethods { get; }

		/// <summary>
		/// Does this mod have hard drive permission?
		/// </summary>
		bool CanAccessHardDrive { get; }
	}
}

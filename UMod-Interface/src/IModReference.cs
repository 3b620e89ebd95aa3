namespace UMod
{
	/// <summary>
	/// A reference table of assets and scenes in your mod. This is used to
	/// identify multiple reference name tags.
	/// 
	/// One example use for this would be to represent sub-mods that could be compiled
	/// into one larger mod package.
	/// </summary>
	public interface IModReference
	{
		/// <summary>
		/// Name info of this reference
		/// </summary>
		IModNameInfo NameInfo { get; }

		/// <summary>
		/// Direct access to the assets of this reference
		/// </summary>
		IModAssets ReferenceAssets { get; }

		/// <summary>
		/// Direct access to the scenes of this reference
		/// </summary>
		IModScenes ReferenceScenes { get; }
	}
}

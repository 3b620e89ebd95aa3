namespace UMod
{
	/// <summary>
	/// References are keyed tags that can be referred to via C# script and the Unity Editor.
	/// This is a way to partition your mod into multiple units.
	/// </summary>
	public interface IModReferences
	{
		/// <summary>
		/// Does this mod actually have any references.
		/// </summary>
		bool HasReferences { get; }

		/// <summary>
		/// Gets the number of references in this mod.
		/// </summary>
		int ReferenceCount { get; }

		/// <summary>
		/// Checks to see if this reference exists in this mod.
		/// </summary>
		/// <param name="referenceName"></param>
		/// <returns></returns>
		bool Exists(string referenceName);

		/// <summary>
		/// Gets a list of all the names of all reference entries in this mod.
		/// </summary>
		/// <returns></returns>
		IModNameInfo[] FindAllNames();

		/// <summary>
		/// Gets all the references in this mod as a list of IModReference items.
		/// </summary>
		/// <returns></returns>
		IModReference[] FindAll();

		/// <summary>
		/// Gets a particular reference from this mod by name.  If the reference does
		/// not exist, then it is returned as null.
		/// </summary>
		/// <param name="referenceName"></param>
		/// <returns></returns>
		IModReference Find(string referenceName);

		/// <summary>
		/// Finds the primary reference and returns it as a common reference type.  The primary reference
		/// holds all of the scenes and main content for a mod.
		/// </summary>
		/// <returns></returns>
		IModReference FindPrimary();
	}
}

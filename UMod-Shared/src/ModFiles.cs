namespace UMod.Shared
{
	/// <summary>
	/// Manages creating file paths for Mods
	/// </summary>
	internal static class ModFiles
	{
		/// <summary>
		/// Mod file format versions, oldest first
		/// </summary>
		public enum Version
		{
			kInitialRelease = 1,
			kDebugging = 2
		}

		public static readonly char[] umodFileIdentifier = new char[]{'U', 'M', 'O', 'D'};

		/// <summary>
		/// Each name below is built from this token once, at type initialization. Assigning a new
		/// token later leaves them holding the old one, so Replace finds nothing.
		/// </summary>
		public static string modNameToken = "%NAME%";

		/// <summary>
		/// Default .umod file name+extension
		/// </summary>
		public static string modFile = string.Format("{0}.umod", modNameToken);

		/// <summary>
		/// Default .umod data (like assets/textures) file name+extension 
		/// </summary>
		public static string modDataFile = string.Format("{0}_Resources.umod", modNameToken);

		/// <summary>
		/// Default .umod manifest (if output) file name+extension 
		/// </summary>
		public static string modManifestFile = string.Format("{0}.umod.manifest", modNameToken);

		/// <summary>
		/// Default .umod data manifest (if output) file name+extension
		/// </summary>
		public static string modDataManifestFile = string.Format("{0}_Resources.umod.manifest", modNameToken);

		public static string modAssemblyFile = "ModAssemblies.bytes";

		public static string modPersistentDataFile = string.Format("{0}.umoddata", modNameToken);

		/// <summary>
		/// Inserts a Mod's name into the file name 
		/// that contains this Mod's custom data
		/// </summary>
		public static string GetDataFileForMod(string modName)
		{
			// Example: "Tanks" gives "Tanks_Resources.umod".
			return modDataFile.Replace(modNameToken, modName);
		}

		/// <summary>
		/// Inserts a Mod's name into the file name 
		/// that contains this Mod's data file manifest 
		/// </summary>
		public static string GetDataManifestFileForMod(string modName)
		{
			// Example: "Tanks" gives "Tanks_Resources.umod.manifest".
			return modDataManifestFile.Replace(modNameToken, modName);
		}

		/// <summary>
		/// Inserts a Mod's name into the file name 
		/// </summary>
		public static string GetFileForMod(string modName)
		{
			// Example: "Tanks" gives "Tanks.umod". A null name removes the token and gives
			// ".umod".
			return modFile.Replace(modNameToken, modName);
		}

		/// <summary>
		/// Inserts a Mod's name into the file name 
		/// that contains this Mod's manifest file 
		/// </summary>
		public static string GetManifestFileForMod(string modName)
		{
			// Example: "Tanks" gives "Tanks.umod.manifest".
			return modManifestFile.Replace(modNameToken, modName);
		}

		/// <summary>
		/// Inserts a Mod's name into the file name 
		/// that contains this Mod's persistent data
		/// </summary>
		public static string GetPersistentDataFileForMod(string modName)
		{
			// Example: "Tanks" gives "Tanks.umoddata".
			return modPersistentDataFile.Replace(modNameToken, modName);
		}
	}
}

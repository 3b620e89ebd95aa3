using System;
using UnityEngine;

namespace UMod.Shared
{
	[Serializable]
	public sealed class ExportProfileSettings
	{
		/// <summary>
		/// Returns the stored array itself, so writes into it change this profile.
		/// </summary>
		public string[] ReferencedMods
		{
			get
			{
				return referencePaths;
			}
		}

		[SerializeField]
		private string[] referencePaths = new string[0];
		

		/// <summary>
		/// The name of your Mod. Must be filled in before you can build
		/// </summary>
		public string modName = "";

		/// <summary>
		/// Your Mod's author
		/// </summary>
		public string modAuthor = "";

		/// <summary>
		/// A simple three dot Version number ex: 1.0.0 1.0.3...1.0.n
		/// </summary>
		public string modVersion = "1.0.0";

		/// <summary>
		/// Abreif description of your Mod
		/// </summary>
		public string modDescription = "";

		/// <summary>
		/// A Project relative directory to the content you wish to "pack".
		/// Must be a project relative path! <code>ex: "Assets\..."</code>
		/// </summary>
		public string modAssetPath = "Assets";

		/// <summary>
		/// The Absolute path to the directory you want to output your Mod bundle to.
		/// </summary>
		public string modExportPath = "";

		/// <summary>
		/// Internal, so code outside this assembly gets profiles through
		/// ExportSettings.CreateNewExportProfile.
		/// </summary>
		internal ExportProfileSettings()
		{

		}

		/// <summary>
		/// Add a Mod to this Mod's dependency list
		/// </summary>
		public void AddReferencedMod(string referencePath)
		{
			// Duplicate paths are allowed. Remove drops only the first matching path.
			ArrayUtility.Add(ref referencePaths, referencePath);
		}

		/// <summary>
		/// Remove a Mod to this Mod's dependency 
		/// </summary>
		public void RemoveReferencedMod(string referencePath)
		{
			ArrayUtility.Remove(ref referencePaths, referencePath);
		}
	}
}

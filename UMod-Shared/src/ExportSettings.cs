using System;
using UnityEngine;
using System.IO;

namespace UMod.Shared
{
	[Serializable]
	[ModScriptableAssetLocation("Assets/UModExporter/Resources/Editor/Settings")]
	public sealed class ExportSettings : ModScriptableAsset<ExportSettings>
	{
		[SerializeField]
		private int activeProfile = 0;

		public ExportProfileSettings[] exportProfiles = new ExportProfileSettings[0];

		public LogLevel logLevel = LogLevel.Warnings;

		/// <summary>
		/// Compile the scripts found in the mod asset path.
		/// </summary>
		public bool compileScritps = true;

		/// <summary>
		/// Only compile scripts located in the directory specified by the mod asset path. 
		/// Enabling this option can help reduce final bundle file size.
		/// </summary>
		public bool compileScriptsInModFolderOnly = true;

		/// <summary>
		/// Clear the console output window when you click export.
		/// </summary>
		public bool clearConsoleOnBuild = true;

		/// <summary>
		/// Show the output directory in the file explorer after a successful export.
		/// </summary>
		public bool showOutputDirectory = true;

		/// <summary>
		/// Output a manifest file. Used as a debugging aid when troubleshooting
		/// </summary>
		public bool generateManifest = false;

		/// <summary>
		/// When temp-testing a Mod in the editor, you can run an external executable 
		/// and pass in a command line argument with the path to the exported Mod. 
		/// This is the default token used to begin command line synatx.
		/// </summary>
		public string commandLineToken = "+mod=%PATH%";

		public string commandLineExecutable = "";

		/// <summary>
		/// Enum options to control how fast your Mod is exported.
		/// </summary>
		public BuildOptimizeMode optimizeMode = BuildOptimizeMode.BuildTime;

		/// <summary>
		/// Returns the index of the currently active export profile
		/// </summary>
		public int ActiveExportProfileIndex
		{
			get
			{
				// With no profiles the stored index is reset to 0 and -1 is returned. An index at
				// or past the end is reset to 0 as a side effect of reading.
				if (exportProfiles == null || exportProfiles.Length == 0)
				{
					activeProfile = 0;
					return -1;
				}
				else
				{
					if (exportProfiles != null && (activeProfile >= exportProfiles.Length))
					{
						activeProfile = 0;
					}

					return activeProfile;
				}
			}
		}

		/// <summary>
		/// Returns the active export profile
		/// </summary>
		public ExportProfileSettings ActiveExportProfile
		{
			get
			{
				// Reading the index first normalizes activeProfile, so the array access below uses
				// the corrected value.
				if (ActiveExportProfileIndex == -1)
					return null;

				return exportProfiles[activeProfile];
			}
		}

		/// <summary>
		/// Get the number of export profiles in this configuration
		/// </summary>
		public int ExportProfileCount
		{
			get
			{
				if (exportProfiles == null)
					return 0;
				else
					return exportProfiles.Length;
			}
		}

		internal ExportSettings()
		{

		}

		public void SetActiveExportProfile(int index)
		{
			activeProfile = index;

			if (ActiveExportProfile == null)
			{
			}
		}

		/// <summary>
		/// Profiles are matched by reference. If none matches, or the list is empty, the active
		/// index is unchanged.
		/// </summary>
		public void SetActiveExportProfile(ExportProfileSettings exportSettings)
		{
			if (exportSettings == null)
				throw new ArgumentNullException("exportSettings");

			if (ActiveExportProfileIndex == -1)
				return;

			for (int i = 0; i < exportProfiles.Length; i++)
			{
				var profile = exportProfiles[i];

				if (profile == exportSettings)
				{
					SetActiveExportProfile(i);
					break;
				}
			}
		}

		public ExportProfileSettings CreateNewExportProfile(bool makeActive = true)
		{
			var profile = new ExportProfileSettings();
			// The profile is appended before activation so the reference search in
			// SetActiveExportProfile can find it.
			ArrayUtility.Add(ref exportProfiles, profile);

			if (makeActive)
				SetActiveExportProfile(profile);

			return profile;
		}

		/// <summary>
		/// An index outside the array throws ArgumentOutOfRangeException. Afterwards the first
		/// profile becomes active, whichever one was removed.
		/// </summary>
		public void DeleteExportProfile(int index)
		{
			if (ActiveExportProfileIndex == -1)
				return;

			ArrayUtility.RemoveAt(ref exportProfiles, index);
			activeProfile = 0;
		}

		public void DeleteExportProfile(ExportProfileSettings exportSettings)
		{
			if (exportSettings == null)
				throw new ArgumentNullException("exportSettings");

			// ExportProfileSettings does not override Equals, so this matches the same instance
			// only.
			if (ArrayUtility.Contains(ref exportProfiles, exportSettings))
				ArrayUtility.Remove(ref exportProfiles, exportSettings);

			// The active index is reset even when the profile was not present.
			activeProfile = 0;
		}

		/// <summary>
		/// Keeps the first profile for each modName and removes later ones. Names compare ordinally
		/// and case-sensitively, so "Tank" and "tank" both stay. Each removal resets the active
		/// profile to the first.
		/// </summary>
		public void RemoveDuplicateProfiles()
		{
			var profileNames = new System.Collections.Generic.List<string>();
			var removeProfiles = new System.Collections.Generic.List<ExportProfileSettings>();

			// Find all profiles in the settings file with the same 
			// mod name and add them to a list to remove after 
			// enumerating the list completes
			foreach (var profile in exportProfiles)
			{
				if (profileNames.Contains(profile.modName))
				{
					removeProfiles.Add(profile);
				}
				else
				{
					profileNames.Add(profile.modName);
				}
			}

			// Remove the duplicate profiles from the settings file
			foreach (var profile in removeProfiles)
				DeleteExportProfile(profile);
		}

		/// <summary>
		/// Validates the current profiles required values
		/// </summary>
		/// <returns>True if the current profile has all its required data filled in, otherwise false</returns>
		public bool ValidateRequiredValues()
		{
			// Checks run in this order and stop at the first failure.
			if (!ValidateName())
				return false;

			if (!ValidateAssetPath())
				return false;

			if (!ValidateVersion())
				return false;

			return true;
		}

		public bool ValidateName()
		{
			if (ActiveExportProfile == null)
				return false;

			return !string.IsNullOrEmpty(ActiveExportProfile.modName);
		}

		public bool ValidateAssetPath()
		{
			if (ActiveExportProfile == null)
				return false;

			if (string.IsNullOrEmpty(ActiveExportProfile.modAssetPath))
				return false;

			// A relative path is resolved against the process working directory.
			if (!Directory.Exists(ActiveExportProfile.modAssetPath))
				return false;

			try
			{
				// DirectoryInfo throws on malformed paths, and any such exception counts as
				// invalid.
				var targetPath = new DirectoryInfo(ActiveExportProfile.modAssetPath);
				var dataPath = new DirectoryInfo(Application.dataPath);

				// Compares the resolved full paths, ignoring case.
				if (!(targetPath.FullName + Path.DirectorySeparatorChar).StartsWith(dataPath.FullName + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
				{
					// If the assets path doesn't fall within this project's 
					// path space, then error out.

					return false;
				}
			}
			catch
			{
				return false;
			}

			return true;
		}

		public bool ValidateVersion()
		{
			if (ActiveExportProfile == null)
				return false;

			if (!ModVersion.IsFormattedCorrectly(ActiveExportProfile.modVersion))
				return false;

			return true;
		}

		public bool ValidateExecutable()
		{
			// Requires an active profile, even though only the global executable and token are
			// checked.
			if (ActiveExportProfile == null)
				return false;

			if (string.IsNullOrEmpty(commandLineExecutable))
				return false;

			if (!File.Exists(commandLineExecutable))
				return false;

			if (string.IsNullOrEmpty(commandLineToken))
				return false;

			return true;
		}

		private string SettingsLocation()
		{
			var internalSettingsLocation = Path.Combine(Application.persistentDataPath, "uMod Exporter 2.0");
			return Path.Combine(internalSettingsLocation, "Settings.ini");
		}
	}
}

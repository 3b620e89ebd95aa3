using UnityEngine;

namespace UMod.Shared
{
	/// <summary>
	/// Provides helper methods for checking the current application's platform
	/// </summary>
	internal static class ModPlatform
	{
		/// <summary>
		/// Returns true if running within the editor
		/// </summary>
		public static bool IsEditorPlatform
		{
			get
			{
				Platform platform = GetCurrentPlatform();
				// Editor values carry both the OS flag and Editor, for example Windows | Editor.
				return (platform & Platform.Editor) != 0;
			}
		}

        /// <summary>
        /// Returns true if running in one of the standalone formats (not editor)
        /// </summary>
        public static bool IsStandalonePlatform
        {
            get
            {
                Platform platform = GetCurrentPlatform();

                // Unknown is excluded explicitly because it also lacks the Editor flag.
                if (platform == Platform.Unknown)
                    return false;

                return (platform & Platform.Editor) == 0;
            }
        }

        /// <summary>
        /// Returns true if the current platform is supported
        /// </summary>
        public static bool CurrentPlatformSupported()
		{
            return GetCurrentPlatform() != 0;
        }

		/// <summary>
		/// Get the current platform
		/// </summary>
		private static Platform GetCurrentPlatform()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.WindowsEditor:
					return Platform.Windows | Platform.Editor;

				case RuntimePlatform.WindowsPlayer:
					return Platform.Windows;

				case RuntimePlatform.OSXEditor:
					return Platform.Mac | Platform.Editor;

				case RuntimePlatform.OSXPlayer:
					return Platform.Mac;

				// Every other RuntimePlatform value, including other editors, maps to Unknown.
				case RuntimePlatform.LinuxPlayer:
					return Platform.Linux;
			}

			return Platform.Unknown;
		}
	}
}

using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace UMod.Shared.Editor {
    public static class IconManager {
        private static string iconDirectory = "";

        private static Dictionary<string, Texture2D> icons = new Dictionary<string, Texture2D>();

        // One checkerboard texture for every missing icon
        private static Texture2D defaultIcon;

        public static string IconDirectory { get => iconDirectory; set => iconDirectory = value; }

		/// <summary>
		/// Loads an existing icon with the given asset name
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public static Texture2D Load(string name) {
            // Only loaded icons are cached; misses are tried again on every call and share one
            // default texture.
            if(icons.ContainsKey(name)) return icons[name];
            Texture2D icon = LoadIcon(name);
            if(icon == null) {
                if(defaultIcon == null) defaultIcon = DefaultIcon();
                return defaultIcon;
            }
            icons.Add(name, icon);
            return icon;
        }

        /// <summary>
        /// Refreshes all currently cached icons
        /// </summary>
        public static void Refresh() {
            icons.Clear();
        }

        /// <summary>
        /// Attempts to load the icon based on the icon name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static Texture2D LoadIcon(string name) {
            string iconPath = name;
            // An empty IconDirectory means name must already be a full asset path such as
            // "Assets/Icons/a.png".
            if(!string.IsNullOrEmpty(iconDirectory)) iconPath = iconDirectory + "/" + name;
            return AssetDatabase.LoadAssetAtPath(iconPath, typeof(Texture2D)) as Texture2D;
        }

        /// <summary>
        /// Creates a default checkerboard icon
        /// </summary>
        /// <returns></returns>
        private static Texture2D DefaultIcon() {
            Texture2D checker = new Texture2D(8, 8);
            for(int x = 0; x < 8; x++) {
                for(int y = 0; y < 8; y++) {
                    // Even rows shift the pattern by one, so neighbouring pixels alternate, e.g.
                    // (0,0) is black and (1,0) magenta.
                    int shiftedX = (y % 2 == 0) ? x + 1 : x;
                    if(shiftedX % 2 == 0) {
                        checker.SetPixel(x, y, Color.magenta);
                    }else {
                        checker.SetPixel(x, y, Color.black);
                    }
                }
            }

            // Apply uploads the set pixels to the GPU; without it the texture would not show them.
            checker.Apply();
            return checker;
        }
    }
}

/*
 * Saves a ModScriptableAsset settings object. One not yet in the AssetDatabase is first created as
 * an asset at its AssetLocation; then it is marked dirty and all assets are written.
 */
using System.IO;
using UnityEditor;

namespace UMod.Shared {
    public static class EditorSettings {

        /// <summary>
        /// Save UMod settings object as an asset file
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="settings"></param>
        public static void Save<T>(this ModScriptableAsset<T> settings) where T : ModScriptableAsset<T> {
            if (!AssetDatabase.Contains(settings)) {
                var info = new FileInfo(settings.AssetLocation);
                var directory = info.Directory;
                if (!directory.Exists) directory.Create();
                // Refreshing lets the AssetDatabase see a folder just created on disk before
                // CreateAsset writes into it.
                AssetDatabase.Refresh();
                AssetDatabase.CreateAsset(settings, settings.AssetLocation);
            }

            EditorUtility.SetDirty(settings);
            AssetDatabase.SaveAssets();
        }
    }
}

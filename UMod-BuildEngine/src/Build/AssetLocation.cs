using System.Collections.Generic;
using System.IO;
using UMod.Shared.Editor;

namespace UMod.BuildEngine.Build
{
    /// <summary>
    /// Describes the specic locations internal assets are stored in the assets directory
    /// </summary>
    internal sealed class AssetLocation
    {
        // The mod folder where all build assets will be stored
        string modFolder = string.Empty;

        List<AssetDirectory> assetDirectories = new List<AssetDirectory>();

        internal AssetLocation(string modFolder)
        {
            this.modFolder = modFolder;
        }

        /// <summary>
        /// Creates a new directory asset container
        /// </summary>
        public AssetDirectory CreateAssetDirectory(string directoryName)
        {
            string newDirectory = Path.Combine(modFolder, directoryName);
            
            DirectoryInfo info = new DirectoryInfo(newDirectory);
            // Building the AssetDirectory creates the folder on disk before the duplicate check
            // runs.
            AssetDirectory dir = new AssetDirectory(info);

            foreach (AssetDirectory d in assetDirectories)
            {
                // An existing entry with the same full path is returned, so each folder is tracked
                // and cleaned only once.
                if (d.FullPath == dir.FullPath)
                {
                    return d;
                }
            }

            assetDirectories.Add(dir);
            return dir;
        }
        
        /// <summary>
        /// Cleans all asset directories
        /// </summary>
        public void Clean()
        {
            foreach(var dir in assetDirectories)
            {
                dir.Clean();
            }
        }
    }
}

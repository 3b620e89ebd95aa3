using System.Collections.Generic;
using System.IO;

namespace UMod.BuildEngine.Build
{
    /// <summary>
    /// Represents a database of BuildReadyAssets tied with an asset package
    /// </summary>
    public class BuildAssets
    {
        /// <summary>
        /// Assets move here from allAssets when excluded, and are still visited by cleanup.
        /// </summary>
        List<BuildAsset> excludedAssets = new List<BuildAsset>();
        List<BuildAsset> allAssets = new List<BuildAsset>();
        bool hasScripts = false;

        /// <summary>
        /// Returns a copy of all included assets
        /// </summary>
        public BuildAsset[] AllAssets { get { return allAssets.ToArray(); } }

        /// <summary>
        /// Returns a copy of all build assets including exluded assets
        /// </summary>
        public BuildAsset[] AllAssetsIncludingExcluded
        {
            get
            {
                List<BuildAsset> all = new List<BuildAsset>(allAssets);
                all.AddRange(excludedAssets);
                return all.ToArray();
            }
        }
        /// <summary>
        /// Gets the count of assets included in the build
        /// </summary>
        public int AssetCount { get { return allAssets.Count; } }
        /// <summary>
        /// Returns true if there are code files present in the build
        /// </summary>
        public bool HasScripts { get { return hasScripts; } }

        /// <summary>
        /// Clears all assets from the database, ready for another build
        /// </summary>
        public void Clear()
        {
            allAssets.Clear();
            excludedAssets.Clear();
            hasScripts = false;
        }

        public bool HasAsset(BuildAsset asset)
        {
            foreach (BuildAsset a in allAssets)
            {
                // Assets are matched by full path, so separate objects for the same file count as
                // the same asset.
                if (asset.FullPath == a.FullPath)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Creates a new asset and returns the instance
        /// </summary>
        public BuildAsset CreateAsset(string fullPath)
        {
            // Missing files give null, and no duplicate check is made, so the same path can be
            // added twice.
            if (!File.Exists(fullPath))
                return null;

            BuildAsset asset = new BuildAsset(fullPath);
            allAssets.Add(asset);
            return asset;
        }

        /// <summary>
        /// Creates a new asset from a relative path
        /// </summary>
        public BuildAsset CreateAssetRelative(string relativePath)
        {
            // The relative path is resolved against the process's current directory, not the
            // project folder.
            FileInfo info = new FileInfo(relativePath);
            if (info.Exists)
                return CreateAsset(info.FullName);

            return null;
        }

        /// <summary>
        /// Excludes an asset in the database, if it actually exists
        /// </summary>
        public void ExcludeAsset(BuildAsset asset)
        {
            // Matched by reference, so only an asset object held in this list can be excluded.
            if (allAssets.Contains(asset))
            {
                allAssets.Remove(asset);
                excludedAssets.Add(asset);
            }
        }

        /// <summary>
        /// Returns the reason why an asset cannot be included in the mod build
        /// </summary>
        public AssetExcludeReason GetExcludeReason(BuildAsset asset)
        {
            AssetExcludeReason reason = AssetExcludeReason.None;

            // Get response for excluded directory
            string[] pathSegments = asset.RelativePath.Split(new char[]{ '/', '\\' });

            bool excludedDir = false;
            foreach (string segment in pathSegments)
            {
                foreach (string excludedDirectory in BuildFiles.excludedDirectories)
                {
                    if (segment.ToLower() == excludedDirectory.ToLower())
                    {
                        excludedDir = true;
                        break;
                    }
                }
            }
 
            if (excludedDir)
                reason |= AssetExcludeReason.ExcludedDirectory;
            
            // Get response for excluded file names
            foreach (string fileName in BuildFiles.excludedFiles)
            {
                // File names and extensions are compared with exact case, unlike directories.
                if (asset.Name == fileName)
                {
                    reason |= AssetExcludeReason.ExcludedName;
                    break;
                }
            }

            // Get response for excluded file extensions
            foreach (string extension in BuildFiles.excludedExtensions)
            {
                // Extensions include the leading dot, as Path.GetExtension gives them.
                if (asset.Extension == extension)
                {
                    reason |= AssetExcludeReason.ExcludedExtension;
                    break;
                }
            }
 
            // Flags combine, so one asset can carry several reasons.
            return reason;
        }

        /// <summary>
        /// Returns true if the asset can be included in the database
        /// </summary>
        public bool CanInclude(BuildAsset asset)
        {
            return GetExcludeReason(asset) == AssetExcludeReason.None;
        }

        /// <summary>
        /// Finds all stored assets of a type and returns them as an array
        /// </summary>
        public BuildAsset[] GetAssetsOfType(params string[] extensions)
        {
            List<BuildAsset> assets = new List<BuildAsset>();

            foreach (BuildAsset asset in allAssets)
            {
                foreach(var extension in extensions)
                {
                    // An asset is added at most once even if its extension is listed twice.
                    if (asset.Extension == extension)
                    {
                        assets.Add(asset);
                        break;
                    }
                }
            }

            return assets.ToArray();
        }

        /// <summary>
        /// Finds all stored assets that are not of a given extension type and returns them as an array
        /// </summary>
        public BuildAsset[] GetAssetsNotOfType(params string[] excludeExtensions)
        {
            List<BuildAsset> assets = new List<BuildAsset>();

            foreach (BuildAsset asset in allAssets)
            {
                // An asset is kept when its extension matches none of the listed extensions.
                bool isNotOfType = true;

                foreach (var extension in excludeExtensions)
                {
                    if (asset.Extension == extension)
                    {
                        isNotOfType = false;
                        break;
                    }
                }

                if (isNotOfType)
                    assets.Add(asset);
            }

            return assets.ToArray();
        }
    }
}

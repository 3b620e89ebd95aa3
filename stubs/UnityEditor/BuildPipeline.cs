// Plain stand-in for Unity's editor API (Unity is the host and is not part of this project): only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace UnityEditor
{
    public struct AssetBundleBuild
    {
        public string assetBundleName;
        public string[] assetNames;
    }

    [Flags]
    public enum BuildAssetBundleOptions
    {
        None = 0,
        UncompressedAssetBundle = 1,
        ForceRebuildAssetBundle = 2,
    }

    public enum BuildTarget
    {
        StandaloneWindows,
        StandaloneOSXUniversal,
    }

    public static class BuildPipeline
    {
        /// <summary>
        /// Writes one file per build at outputPath/assetBundleName (the name as given): an archive
        /// of each listed asset's project path and bytes, read from the project folder (the
        /// current directory). The format is described on UnityEngine.BundleArchive; it is
        /// gzip-compressed unless UncompressedAssetBundle is set. Every bundle is written anew, so
        /// ForceRebuildAssetBundle changes nothing. A listed asset that is missing logs an error
        /// and the build stops, returning null.
        /// </summary>
        public static AssetBundleManifest BuildAssetBundles(string outputPath, AssetBundleBuild[] builds, BuildAssetBundleOptions options, BuildTarget targetPlatform)
        {
            if (builds == null)
                throw new ArgumentNullException("builds");
            if (string.IsNullOrEmpty(outputPath) || !Directory.Exists(outputPath))
                throw new ArgumentException("The output path \"" + outputPath + "\" doesn't exist.");

            bool compress = (options & BuildAssetBundleOptions.UncompressedAssetBundle) == 0;
            foreach (AssetBundleBuild build in builds)
            {
                if (string.IsNullOrEmpty(build.assetBundleName))
                {
                    Debug.LogError("An asset bundle build has no name.");
                    return null;
                }

                var entries = new List<KeyValuePair<string, byte[]>>();
                foreach (string asset in build.assetNames ?? new string[0])
                {
                    string file = AssetPaths.ToFile(asset);
                    if (!File.Exists(file))
                    {
                        Debug.LogError("Asset '" + asset + "' of asset bundle '" + build.assetBundleName + "' does not exist.");
                        return null;
                    }
                    entries.Add(new KeyValuePair<string, byte[]>(asset.Replace('\\', '/'), File.ReadAllBytes(file)));
                }

                string target = Path.Combine(outputPath, build.assetBundleName);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.WriteAllBytes(target, BundleArchive.Write(entries, compress));
            }
            return new AssetBundleManifest();
        }
    }
}

/*
 * A ModResources subclass holding a gzip archive field and a table that maps each
 * ModResourcesFileEntry value to the file name of its entry.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;

namespace UMod.Shared.Experimental
{
    internal sealed class ModResourcesFile : ModResources
    {
        private GZipStream archive;
        private Dictionary<ModResourcesFileEntry, string> resourceLookup;

        public ModResourcesFile(Stream stream)
        {
            archive = null;
            // Each of the five enum values gets exactly one name, so a lookup by any entry kind
            // finds a file name.
            resourceLookup = new Dictionary<ModResourcesFileEntry, string>()
            {
                { ModResourcesFileEntry.Assets, "AssetsBundle.dat" },
                { ModResourcesFileEntry.Scenes, "ScenesBundle.dat" },
                { ModResourcesFileEntry.Assemblies, "Assemblies.dat" },
                { ModResourcesFileEntry.AssetData, "AssetsMeta.dat" },
                { ModResourcesFileEntry.SceneData, "ScenesMeta.dat" }
            };
        }
    }
}

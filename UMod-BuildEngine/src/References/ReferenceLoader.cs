/*
 * Finds compiled mods in registered reference folders and reads their info and resource files
 * without loading the mod itself. Folders are added with AddRefrenceDirectory. A lookup by name
 * joins each folder with the mod name and keeps those that exist, then reads each candidate's info
 * file until one carries the requested version. The info and data file names inside a mod folder
 * come from ModFiles, keyed by the folder's own name.
 */
using System.Collections.Generic;
using System.IO;
using UMod.Shared;

namespace UMod.BuildEngine.References
{
    static class ReferenceLoader
    {
        /// <summary>
        /// Registered search roots, in the order they were added; that order decides which matching
        /// folder a name lookup tries first.
        /// </summary>
        static string[] referenceLocations = new string[0];

        public static void AddRefrenceDirectory(string path)
        {
            // Adding a path already present is ignored, so each root is searched once.
            if (!ArrayUtility.Contains(ref referenceLocations, path))
                ArrayUtility.Add(ref referenceLocations, path);
        }

        public static ModInfo ReferenceOnlyModInfoLoad(string modName, string modVersion)
        {
            string[] modPathSearch = ReferenceOnlyResolveModPaths(modName);
            foreach (string path in modPathSearch)
            {
                // A candidate that throws while being read is skipped, and the search moves on to
                // the next folder.
                try
                {
                    ModInfo info = ReferenceOnlyModInfoLoadFromPath(path);
                    if (info == null) continue;

                    if (info.NameInfo.ModVersion == modVersion)
                        return info;
                }
                catch (System.Exception excep) { }
            }

            return null;
        }

        public static ModInfo ReferenceOnlyModInfoLoadFromPath(string modFolderPath)
        {
            string modInfoPath = GetModInfoPath(modFolderPath);
            if (!File.Exists(modInfoPath))
                return null;

            // Deserialization errors pass to the caller; the by-name lookups catch them per
            // folder.
            using (BinaryReader reader = new BinaryReader(File.OpenRead(modInfoPath)))
            {
                ModInfo modInfo = new ModInfo();
                modInfo.OnModDeserialize(reader);
                return modInfo;
            }
        }

        public static ModResources ReferenceOnlyModResourceLoad(string modName, string modVersion)
        {
            string[] modPathSearch = ReferenceOnlyResolveModPaths(modName);
            foreach (string path in modPathSearch)
            {
                try
                {
                    ModInfo info = ReferenceOnlyModInfoLoadFromPath(path);
                    if (info == null) continue;

                    // The first folder whose version matches settles the result: if its data file
                    // is missing, null is returned without trying later folders.
                    if (info.NameInfo.ModVersion == modVersion)
                    {
                        ModResources resources = ReferenceOnlyModResourceLoadFromPath(path);
                        if (resources == null)
                            return null;

                        return resources;
                    }
                }
                catch (System.Exception excep) { }
            }

            return null;
        }

        public static ModResources ReferenceOnlyModResourceLoadFromPath(string modFolderPath)
        {
            string modResourcePath = GetModResourcePath(modFolderPath);
            if (!File.Exists(modResourcePath))
                return null;

            using (BinaryReader reader = new BinaryReader(File.OpenRead(modResourcePath)))
            {
                ModResources modResource = new ModResources();
                modResource.OnModDeserialize(reader);
                return modResource;
            }
        }

        public static string[] ReferenceOnlyResolveModPaths(string modName)
        {
            List<string> directories = new List<string>();

            // Search each directory for the mod
            foreach (string dir in referenceLocations)
            {
                string full = Path.Combine(dir, modName);
                if (Directory.Exists(full))
                {
                    directories.Add(full);
                }
            }

            return directories.ToArray();
        }

        public static string GetModInfoPath(string modFolderPath)
        {
            // For example, a folder path ending in MyMod gives the name MyMod, while a trailing
            // separator would give an empty name.
            string dirName = Path.GetFileName(modFolderPath);
            string fileName = ModFiles.GetFileForMod(dirName);

            return Path.Combine(modFolderPath, fileName);
        }
        public static string GetModResourcePath(string modFolderPath)
        {
            string dirName = Path.GetFileName(modFolderPath);
            string fileName = ModFiles.GetDataFileForMod(dirName);

            return Path.Combine(modFolderPath, fileName);
        }
    }
}

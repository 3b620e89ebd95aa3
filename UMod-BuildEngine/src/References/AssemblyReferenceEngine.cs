using System.Collections.Generic;
using System.IO;
using UnityEditor;
using UnityEngine;
using UMod.Shared.Assemblies;
using UMod.Shared.Editor;

namespace UMod.BuildEngine.References
{
    /// <summary>
    /// Provides access to manipulate the assmbly reference cache
    /// </summary>
    public sealed class AssemblyReferenceEngine : System.IDisposable
    {
        const string cacheFolderLocation = "UModExporter/Resources/AssemblyCache";

        // The current cache location
        public static string CacheLocation
        {
            get
            {
                // Generate cache path
                string modCachePath = Path.Combine(Application.dataPath, cacheFolderLocation);

                // The folder is created on each read, so callers never see a missing cache path.
                if (!Directory.Exists(modCachePath))
                    Directory.CreateDirectory(modCachePath);

                return modCachePath;
            }
        }

        // Contains mod cache references to assemblies
        List<AssemblyReference> references = new List<AssemblyReference>();

        /// <summary>
        /// Delete all assembly references on disk
        /// </summary>
        public static void ClearCache()
        {
            DirectoryInfo dInfo = new DirectoryInfo(CacheLocation);
            // Removes the whole cache folder, including files this instance never added.
            FileSystemUtil.SafeDeleteFolder(dInfo, reccursive: true, deleteReadOnlyFiles: true);
            AssetDatabase.Refresh();
        }

        /// <summary>
        /// Adds an assembly reference from a path that references a mod folder
        /// </summary>
        public AssemblyReference[] AddAssemblyReferencesForMod(string modPath)
        {
            var modInfo = ReferenceLoader.ReferenceOnlyModInfoLoadFromPath(modPath);
            var modResources = ReferenceLoader.ReferenceOnlyModResourceLoadFromPath(modPath);

            // Both the info and resource files must be present; otherwise null is returned rather
            // than an empty array.
            if (modInfo == null || modResources == null)
                return null;

            List<AssemblyReference> assembliesAdded = new List<AssemblyReference>();

            foreach (var assemblyEntry in modResources.Assemblies.Assemblies)
            {
                // The name and version stored in the info file are used, not the folder name.
                var reference = AddAssemblyReference(modInfo.NameInfo.ModName, modInfo.NameInfo.ModVersion,
                    assemblyEntry.AssemblyName, assemblyEntry.AssemblyData);

                assembliesAdded.Add(reference);
            }

            return assembliesAdded.ToArray();
        }

        /// <summary>
        /// Adds an assembly reference from a mod and version name
        /// </summary>
        public AssemblyReference[] AddAssemblyReferencesForMod(string modName, string modVersion)
        {
            // Only the resource file is read, so name and version come from the caller.
            var modResources = ReferenceLoader.ReferenceOnlyModResourceLoad(modName, modVersion);
            if (modResources == null)
                return null;

            List<AssemblyReference> assembliesAdded = new List<AssemblyReference>();

            foreach (var assemblyEntry in modResources.Assemblies.Assemblies)
            {
                var reference = AddAssemblyReference(modName, modVersion, assemblyEntry.AssemblyName, assemblyEntry.AssemblyData);
                assembliesAdded.Add(reference);
            }

            return assembliesAdded.ToArray();
        }

        /// <summary>
        /// Add a new reference, this method won't generate the file or refresh the asset database
        /// </summary>
        public AssemblyReference AddAssemblyReference(string modName, string modVersion, string assemblyName, byte[] assemblyData)
        {
            var reference = new AssemblyReference(CacheLocation, modName, modVersion, assemblyName, assemblyData);
            // Nothing is written to disk until GenerateAssemblyReferences is called.
            references.Add(reference);
            return reference;
        }

        /// <summary>
        /// Creates all of the assembly references on disk then updates the asset database
        /// </summary>
        public void GenerateAssemblyReferences()
        {
            foreach (var reference in references)
            {
                // Each reference refreshes the asset database on its own, so one refresh happens
                // per newly written file.
                reference.GenerateAssembly();
            }
        }

        /// <summary>
        /// Destroys all assembly references that are indexed right now
        /// </summary>
        public void DestroyAssemblyReferences()
        {
            foreach (var reference in references)
            {
                reference.DestroyAssembly();
            }
        }

        /// <summary>
        /// Clears the assembly references list, optionally destroying the list first
        /// </summary>
        public void ClearAssemblyReferences(bool destroyAll = true)
        {
            if (destroyAll)
                DestroyAssemblyReferences();

            // With destroyAll false the files stay on disk but this instance no longer tracks
            // them.
            references.Clear();
        }

        /// <summary>
        /// Clears all references and destroys any files that are generated
        /// </summary>
        public void Dispose()
        {
            foreach (var reference in references)
                reference.Dispose();

            references.Clear();
        }
    }
}

using System;
using System.IO;
using UnityEditor;
using UMod.Shared;
using UMod.Shared.Editor;
using UMod.Shared.Assemblies;

namespace UMod.BuildEngine.References
{
    /// <summary>
    /// Holds reference data for a mod assembly
    /// </summary>
    public sealed class AssemblyReference : IDisposable
    {
        public IModNameInfo ParentMod { get { return parentMod; } }
        public string AssemblyName { get { return assemblyName; } }
        public string AssemblyPath { get { return assemblyPath; } }

        // Has this reference been generated
        public bool IsGenerated { get { return File.Exists(assemblyPath); } }

        ModNameInfo parentMod = null;
        string assemblyName = string.Empty;
        string assemblyPath = string.Empty;
        byte[] assemblyData = null;

        internal AssemblyReference(string cacheLocation, string modName, string modVersion, string assemblyName, byte[] assemblyData)
        {
            this.parentMod = new ModNameInfo();
            this.parentMod.ModName = modName;
            this.parentMod.ModVersion = modVersion;
            this.assemblyName = assemblyName;
            // Cached files are named only by assembly name, so two mods shipping the same assembly
            // name share one path.
            this.assemblyPath = Path.Combine(cacheLocation, assemblyName + ".dll");
            this.assemblyData = assemblyData;
        }

        /// <summary>
        /// Create the assembly file on disk
        /// </summary>
        public void GenerateAssembly()
        {
            // An existing file is never overwritten, even if the bytes held here differ.
            if (File.Exists(assemblyPath))
                return;

            using (BinaryWriter writer = new BinaryWriter(File.OpenWrite(assemblyPath)))
            {
                writer.Write(assemblyData);
            }

            // The refresh lets the editor pick up the new file as a reference.
            AssetDatabase.Refresh();
        }

        /// <summary>
        /// Destroy the assembly file
        /// </summary>
        public void DestroyAssembly()
        {
            FileSystemUtil.SafeDeleteFile(new FileInfo(assemblyPath), deleteReadOnlyFile: true);
            AssetDatabase.Refresh();
        }

        /// <summary>
        /// Destroy the references data
        /// </summary>
        public void Dispose()
        {
            // Release assembly data
            assemblyData = null;

            // Destroy assembly
            DestroyAssembly();
        }
    }
}

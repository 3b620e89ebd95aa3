using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

        // References whose file is generated, so a file shared by two references stays until both are destroyed
        static readonly List<AssemblyReference> generated = new List<AssemblyReference>();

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
            if (!generated.Contains(this))
                generated.Add(this);

            // An existing file is kept only when it already holds the bytes held here.
            if (File.Exists(assemblyPath) && File.ReadAllBytes(assemblyPath).SequenceEqual(assemblyData))
                return;

            using (BinaryWriter writer = new BinaryWriter(File.Create(assemblyPath)))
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
            generated.Remove(this);
            if (generated.Any(reference => reference.assemblyPath == assemblyPath))
                return;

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

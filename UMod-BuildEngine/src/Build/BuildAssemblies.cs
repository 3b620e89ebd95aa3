using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Security;
using UMod.Shared.Assemblies;

namespace UMod.BuildEngine.Build
{
    /// <summary>
    /// Contains data for assemblies that will be stored in the assetbundle
    /// </summary>
    public sealed class BuildAssemblies
    {
    	List<AssemblyEntry> assemblies = new List<AssemblyEntry>();

        /// <summary>
        /// Gets the number of assemblies that are going to be built into the asset bundle
        /// </summary>
    	public int AssemblyCount { get { return assemblies.Count; } }

        /// <summary>
        /// Checks if any assemblies will be built into the build
        /// </summary>
        public bool HasAssemblies { get { return assemblies.Count > 0; } }

        // Returns a copy of the assembly cache
        public AssemblyEntry[] Assemblies { get { return assemblies.ToArray(); } }

        /// <summary>
        /// Called when the mod builder has finished the process and cleans up, clears all cached assemblies
        /// </summary>
        public void ClearCache()
        {
            assemblies.Clear();
        }

        /// <summary>
        /// Register an assembly to be built by a location relative to the current directory
        /// </summary>
		public bool RegisterAssemblyForBuild(byte[] assemblyData)
        {
            if (assemblyData == null)
                return false;

            // Loads the assembly into the editor's domain to read its name and types; an invalid
            // image (such as a native plugin) gives false.
            Assembly assembly = null;
            try { assembly = Assembly.Load(assemblyData); }
            catch (BadImageFormatException) { return false; }
            if (assembly == null)
                return false;
        	
            // The source path is not known when starting from raw bytes, so a placeholder name is
            // stored.
            AssemblyEntry entry = new AssemblyEntry(assembly, "<Unknown>");
            entry.AssemblyData = assemblyData;

            // No duplicate check is made, so registering the same bytes twice adds two entries.
            assemblies.Add(entry);
        	return true;
        }

        /// <summary>
        /// Register the symbol data for an assembly that is already registered in the build
        /// </summary>
        public bool RegisterSymbolsForBuild(string assemblyName, byte[] symbolData)
        {
            if (symbolData == null)
                return false;

            foreach (var entry in assemblies)
            {
                // Symbols go to the first entry whose name matches; false means the assembly was
                // not registered first.
                if(entry.AssemblyName == assemblyName)
                {
                    entry.AssemblyDebugData = symbolData;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Search for where a type resides in one of the current cached Assemblies we are building
        /// </summary>
        public Assembly FindBuildAssemblyForType(Type type)
        {
            foreach(var assemblyEntry in assemblies)
            {
                // Types are compared by full name because the build assemblies are separate loaded
                // copies, so a match by Type identity would fail.
                foreach(var assemblyType in assemblyEntry.Assembly.GetTypes())
                {                    
                    if(type.FullName == assemblyType.FullName)
                    {
                        return assemblyEntry.Assembly;
                    }
                }
            }

            return null;
        }
    }
}

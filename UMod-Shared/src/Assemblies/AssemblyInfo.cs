using System;

using System.Collections.Generic;

using System.IO;
using System.Reflection;




namespace UMod.Shared.Assemblies
{
    // stores a single assembly in our umod file - we need to hold this info because
    // once our unity editor default mod builds have been pulled into a umod file
    // it deletes any assemblies that existed in the build folder. This basically means
    // we have to store any required assemblies inside our mod file. Its not pretty, but...
    public sealed class AssemblyEntry : IModSerialize
    {
        // our assembly itself, loaded via reflection
        private Assembly assembly = null;

        // Holds info and names for the types within our assembly - we need to keep
        // this in so we can check if they are reloaded (some dlls allocate typs to
        // the .NET framework upon loading - preventing us from unloading
        private AssemblyTypeEntry[] typeEntries = null;

        // the assembly name - do not include extension
        private string assemblyName = "";

        // the asset name the assembly is stored under
        private string assetName = "";

        // the raw assembly data and its debug data
        private byte[] assemblyData = new byte[0];
        private byte[] assemblyDebugData = new byte[0];






        internal AssemblyEntry() /** for deserialization only **/
        {
        }

        /// <summary>
        /// Creates an embeddable assembly entrythat we can push into our mod files
        /// </summary>
        /// <param name="assembly"></param>
        public AssemblyEntry(System.Reflection.Assembly assembly, string assetName)
        {
            this.assembly = assembly;
            this.assemblyName = assembly.GetName().Name;
            this.assetName = assetName;

            // just get our type names
            var types = assembly.GetTypes();
            this.typeEntries = new AssemblyTypeEntry[types.Length];
            for (int i = 0; i < types.Length; ++i)
                typeEntries[i] = new AssemblyTypeEntry(types[i]);
        }






        // Our loaded assembly, loaded via reflection
        public Assembly Assembly { get { return assembly; } }

        // All our type entries within our assembly specification
        public AssemblyTypeEntry[] TypeEntries { get { return typeEntries; } }

        // the assembly name
        public string AssemblyName { get { return assemblyName; } }

        // The relative path to our assembly, taken from the asset bundles resource
        // path straight after ".umod" extension - we need to store this for later
        // sorting of meta variables
        public string AssetName { get { return assetName; } }

        // our assembly data in raw form
        public byte[] AssemblyData { get { return assemblyData; } internal set { assemblyData = value; } }

        // our debug data
        public byte[] AssemblyDebugData { get { return assemblyDebugData; } internal set { assemblyDebugData = value; } }


        // if we have the assembly debugging data or not - this checks if the assemblyDebugData is null or empty
        public bool HasDebugSymbols { get { return assemblyDebugData != null && assemblyDebugData.Length > 0; } }
        





        public void OnModSerialize(BinaryWriter stream)
        {
            stream.Write(assemblyName);
            stream.Write(assetName);

            // write our type information
            stream.Write(typeEntries.Length);
            for (int i = 0; i < typeEntries.Length; ++i)
                typeEntries[i].OnModSerialize(stream);

            stream.Write(assemblyData.Length);
            stream.Write(assemblyData);

            stream.Write(assemblyDebugData.Length);
            stream.Write(assemblyDebugData);
        }

        public void OnModDeserialize(BinaryReader stream)
        {
            this.assemblyName = stream.ReadString();
            this.assetName = stream.ReadString();

            // read in our type information
            var typesLength = ReadCount(stream);
            this.typeEntries = new AssemblyTypeEntry[typesLength];
            for (int i = 0; i < typesLength; ++i)
            {
                typeEntries[i] = new AssemblyTypeEntry();
                typeEntries[i].OnModDeserialize(stream);
            }

            var dataLength = ReadCount(stream);
            this.assemblyData = stream.ReadBytes(dataLength);

            var debugDataLength = ReadCount(stream);
            this.assemblyDebugData = stream.ReadBytes(debugDataLength);
        }

        private static int ReadCount(BinaryReader stream)
        {
            int count = stream.ReadInt32();
            Stream baseStream = stream.BaseStream;
            if (count < 0 || (baseStream.CanSeek && count > baseStream.Length - baseStream.Position))
                throw new FormatException("The stored count exceeds the available data");
            return count;
        }
    }




    // Assembly info in the UMod file, we need to
    // store all our required assemblies within here so when
    // the user loads the mod, we can check for dependencies
    public sealed class AssemblyInfo : IModSerialize
    {
        // All our required assemblies to load the content within
        public IEnumerable<AssemblyEntry> Assemblies { get { return assemblies; } }

        // Adds an assembly requirement
        public void AddRequirement(AssemblyEntry entry)
        {
            assemblies.Add(entry);
        }

        public void OnModSerialize(BinaryWriter stream)
        {
            stream.Write(assemblies.Count);
            for (int i = 0; i < assemblies.Count; ++i)
                assemblies[i].OnModSerialize(stream);
        }

        public void OnModDeserialize(BinaryReader stream)
        {
            var assembliesCount = stream.ReadInt32();
            for (int i = 0; i < assembliesCount; ++i)
            {
                var assembly = new AssemblyEntry();
                assembly.OnModDeserialize(stream);
                AddRequirement(assembly);
            }
        }




        // stores all the assemblies we're depedent on
        private List<AssemblyEntry> assemblies = new List<AssemblyEntry>();
    }

    // Stores type information about our type - we need the names so we can check if
    // we are already loaded into the .NET framework - not great, but it can happen that
    // our types are not unloaded.
    public sealed class AssemblyTypeEntry : IModSerialize
    {
        // our type name
        private string typeName = "";

        // our type namespace
        private string typeNamespace = "";




        internal AssemblyTypeEntry() /** deserialization only **/
        {
        }

        public AssemblyTypeEntry(System.Type type)
        {
            this.typeName = type.Name;
            this.typeNamespace = type.Namespace;

            if (typeNamespace == null) typeNamespace = "";  /** null-checks: ensure we only have strings not objects **/
        }




        // Name of our type
        public string TypeName { get { return typeName; } }

        // Namespace of our type
        public string TypeNamespace { get { return typeNamespace; } }




        public void OnModSerialize(BinaryWriter stream)
        {
            stream.Write(typeName);
            stream.Write(typeNamespace);
        }

        public void OnModDeserialize(BinaryReader stream)
        {
            this.typeName = stream.ReadString();
            this.typeNamespace = stream.ReadString();
        }
    }
}

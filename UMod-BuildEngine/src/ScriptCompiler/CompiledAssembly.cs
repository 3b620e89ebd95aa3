/*
 * Wraps a compiled assembly as both its raw bytes and the Assembly loaded from them, so it can be
 * used in the editor and also written out unchanged.
 */
using System.IO;
using System.Reflection;

namespace UMod.BuildEngine.ScriptCompiler
{
    public sealed class CompiledAssembly
    {
        public byte[] RawAssembly
        {
            get { return rawAssembly; }
        }

        public Assembly Compiled
        {
            get { return assembly; }
        }

        public string AssemblyName
        {
            get { return assemblyName; }
        }

        byte[] rawAssembly = null;
        Assembly assembly = null;
        string assemblyName = string.Empty;

        internal CompiledAssembly(byte[] rawAssembly, string name)
        {
            this.assemblyName = name;
            FromBytes(rawAssembly);
        }

        internal void FromBytes(byte[] bytes)
        {
            this.rawAssembly = bytes;
            // Loading from bytes puts the assembly into the current application domain. The bytes
            // are kept so that WriteToFile saves exactly what was loaded.
            this.assembly = Assembly.Load(bytes);
        }

        public bool WriteToFile(string filepath)
        {
            if (rawAssembly == null)
                return false;

            // FileMode.Create overwrites any existing file at the path.
            using (var writer = new BinaryWriter(File.Open(filepath, FileMode.Create)))
            {
                writer.Write(rawAssembly);
            }

            return true;
        }
    }
}

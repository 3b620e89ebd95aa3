/*
 * Bundles the parts of one built mod (its identity, info, resources and assemblies) behind the
 * IModInfo interface, and writes the finished mod to disk. Most interface members forward to
 * modInfo, so they need it assigned. Write also needs modResources, and those two fields are
 * exactly what IsValid checks. Write produces a folder named after the mod, holding one file
 * serialized from the info and one from the resources.
 */
using System.IO;

using UMod.Shared;
using UMod.Shared.Assemblies;

namespace UMod.BuildEngine
{
    internal sealed class ModBuild : IModInfo
    {
        internal ModIdentity modIdentity = null;
        internal ModInfo modInfo = null;
        internal ModResources modResources = null;
        internal AssemblyInfo modAssemblies = null;

        //IModInfo interface
        public ModIdentity ModIdentity
        {
            get { return modIdentity; }
        }

        public ModInfo ModInfo
        {
            get { return modInfo; }
        }

        public ModResources ModResources
        {
            get { return modResources; }
        }

        public AssemblyInfo ModAssemblies
        {
            get { return modAssemblies; }
        }

        public IModNameInfo NameInfo
        {
            get { return modInfo.NameInfo; }
        }

        public IModNameInfo[] ReferenceInfo
        {
            get { return modInfo.ReferenceInfo; }
        }

        public string ModAuthor
        {
            get { return modInfo.ModAuthor; }
        }

        public string ModCoreVersion
        {
            get { return modInfo.ModCoreVersion; }
        }

        public string ModUnityVersion
        {
            get { return modInfo.ModUnityVersion; }
        }

        public string ModDescription
        {
            get { return modInfo.ModDescription; }
        }

        public bool IsValid
        {
            // Only info and resources are required; identity and assemblies may still be null on a
            // valid build.
            get { return modInfo != null && modResources != null; }
        }

        public void Write(string location)
        {
            if (!Directory.Exists(location))
                Directory.CreateDirectory(location);

            // Each mod is written to its own subfolder named by NameInfo.ModName, so two builds
            // with the same name write to the same folder.
            var directory = Path.Combine(location, NameInfo.ModName);
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);

            var fpath = Path.Combine(directory, ModFiles.GetFileForMod(NameInfo.ModName));
            var dpath = Path.Combine(directory, ModFiles.GetDataFileForMod(NameInfo.ModName));

            // File.Create truncates an existing file, so no bytes of an earlier build remain.
            using (BinaryWriter writer = new BinaryWriter(File.Create(fpath)))
            {
                modInfo.OnModSerialize(writer);
            }

            // The resources go to their own file, named by ModFiles.GetDataFileForMod, and are
            // likewise overwritten on each write.
            using (BinaryWriter writer = new BinaryWriter(File.Create(dpath)))
            {
                modResources.OnModSerialize(writer);
            }
        }

        public ModContent GetModContentMask()
        {
            return modInfo.GetModContentMask();
        }

        public ModIdentifier GetModUniqueIdentifier()
        {
            return modInfo.GetModUniqueIdentifier();
        }
    }
}

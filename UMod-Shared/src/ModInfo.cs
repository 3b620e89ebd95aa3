using System;

using System.IO;
using UnityEngine;




namespace UMod.Shared
{
    /// <summary>
    /// Holds information about our mod file - we split this off so you can request this information without needing to allocate memory for the <see cref="UmodModInformation"/> itself. Mainly here to provide
    /// unity support people. May not need this later one.
    /// </summary>
    internal sealed class ModInfo : IModInfo, IModSerialize
    {
        public ModInfo()
        {
        }

        /// <summary>
        /// Reads the whole header and info block immediately; it throws FormatException or
        /// NotSupportedException on bad data.
        /// </summary>
        public ModInfo(BinaryReader stream)
        {
            OnModDeserialize(stream);
        }

        public ModInfo(string coreVersion, string unityVersion, ModContent contentMask, ModIdentifier identifier)
        {
            this.coreVersion = coreVersion;
            this.unityVersion = unityVersion;
            this.contentMask = contentMask;
            uniqueModId = identifier;
        }



        // name info
        public IModNameInfo NameInfo { get { return nameInfo; } }

        // reference name info
        public IModNameInfo[] ReferenceInfo { get { return referenceInfo; } }



        // mod description
        public string ModDescription { get { return modDescription; } set { modDescription = value; } }

        // the author who created the mod
        public string ModAuthor { get { return modAuthor; } set { modAuthor = value; } }

        // the UMod version this mod was compiled with
        public string ModCoreVersion { get { return coreVersion; } set { coreVersion = value; } }

        // the unity version that the mod was compiled with
        public string ModUnityVersion { get { return unityVersion; } }

        // game lock
        internal ModLockEntry GameLock { get { return gameLock; } set { gameLock = value; } }


        public void ApplyNameInfo(string name, string version)
        {
            this.nameInfo.ModName = name;
            this.nameInfo.ModVersion = version;
        }


        public ModIdentifier GetModUniqueIdentifier()
        {
            return uniqueModId;
        }

        public ModContent GetModContentMask()
        {
            return contentMask;
        }


        public void OnModSerialize(BinaryWriter chunk)
        {
            ModInfoFlags flags = ModInfoFlags.None;

            // do we require a game lock entry?
            if (!UnityObject.ReferenceNullCheck(gameLock)) flags |= ModInfoFlags.GameLock;


            // write the file header
            FileHeader header = new FileHeader
            {
                umodIdentifier = ModFiles.umodFileIdentifier,
                modIdentifier = uniqueModId,
                fileVersion = (int)ModFiles.Version.kDebugging,
                reserved0 = (int)flags,
                reserved1 = 0,
            };
            // Info files are written as kDebugging, and the reader accepts that version together
            // with kInitialRelease.
            header.OnModSerialize(chunk);

            // write the content mask followed by version info
            chunk.Write((int)contentMask);
            // BinaryWriter.Write(string) throws on null, so the versions, description and author
            // must not be null.
            chunk.Write(coreVersion);
            chunk.Write(unityVersion);

            // write our name info
            nameInfo.OnModSerialize(chunk);

            // write the mod description, author and any required security
            chunk.Write(modDescription);
            chunk.Write(modAuthor);
            if (!UnityObject.ReferenceNullCheck(gameLock))
                gameLock.OnModSerialize(chunk);


            // write our reference name info
            chunk.Write((short)referenceInfo.Length);
            for (int i = 0; i < referenceInfo.Length; i++)
                referenceInfo[i].OnModSerialize(chunk);
        }

        public void OnModDeserialize(BinaryReader chunk)
        {
            int version = (int)ModFiles.Version.kInitialRelease;

            // read the file header
            FileHeader header = new FileHeader();
            header.OnModDeserialize(chunk);

            // ensure the file identifiers are identical
            for (int i = 0; i < header.umodIdentifier.Length; ++i)
                if (header.umodIdentifier[i] != ModFiles.umodFileIdentifier[i])
                    throw new FormatException("The stream does not contain valid mod data");

            uniqueModId = header.modIdentifier;

            version = header.fileVersion;
            // Version is checked before the body, so unsupported files fail with
            // NotSupportedException and not FormatException.
            if (version != (int)ModFiles.Version.kInitialRelease &&
                version != (int)ModFiles.Version.kDebugging)
            {
                throw new NotSupportedException("The current file format is no longer supported - you will need to rebuild the mod with a later exporter version");
            }


            // read in the deserialized data
            try
            {
                contentMask = (ModContent)chunk.ReadInt32();
                coreVersion = chunk.ReadString();
                unityVersion = chunk.ReadString();

                nameInfo.OnModDeserialize(chunk);

                modDescription = chunk.ReadString();
                modAuthor = chunk.ReadString();


                // Files written as kInitialRelease have no game lock block even if the flag bit is
                // set.
                if (version >= (int)ModFiles.Version.kDebugging)
                {
                    if ((header.reserved0 & (int)ModInfoFlags.GameLock) != (int)ModInfoFlags.None)
                    {
                        gameLock = ScriptableObject.CreateInstance<ModLockEntry>();
                        gameLock.OnModDeserialize(chunk);
                    }
                }

                // reference names
                short refCount = chunk.ReadInt16();

                referenceInfo = new ModNameInfo[refCount];
                for (int i = 0; i < refCount; i++)
                {
                    referenceInfo[i] = new ModNameInfo();
                    referenceInfo[i].OnModDeserialize(chunk);
                }
            }
            catch (Exception)
            {
                // Every read failure, including end of stream, is reported as the same
                // FormatException and the original exception is discarded.
                throw new FormatException("The structure of the file format is not recognised");
            }
        }


        internal void AddReferenceName(ModNameInfo name)
        {
            // The array is reallocated on each add, which suits the small reference lists it
            // holds.
            ArrayUtility.Add(ref referenceInfo, name);
        }


        public override string ToString()
        {
            return string.Format(
                "[ModFile]: UniqueID = {0}, Content = {1}, CoreVersion = {2}, ModName = {3}, ModAuthor = {4}, ModDescription = {5}, ModVersion = {6}",
                 uniqueModId, contentMask, coreVersion, nameInfo.ModName, modAuthor, modDescription, nameInfo.ModVersion);
        }


        // The unique identifier for this mod - to prevent any duplicate mod loading. It is
        // recommended that this never leave the core library - use the Equals() methods to 
        // compare
        private ModIdentifier uniqueModId = new ModIdentifier();

        // Stores info about our mod - this mod name and version
        private ModNameInfo nameInfo = new ModNameInfo();

        // Reference names to other vital mods this mod requires to have loaded first before loading
        // reference mod names
        private ModNameInfo[] referenceInfo = new ModNameInfo[0];


        // all the content we have within our umod file (see ModContent)
        private ModContent contentMask;

        /// <summary>
        /// Defaults are used when a field is not deserialized; unityVersion stays "Unknown" unless
        /// the constructor sets it.
        /// </summary>
        private string coreVersion = ModVersion.defaultVersion.VersionString;
        private string unityVersion = "Unknown";
        private string modDescription = "";
        private string modAuthor = "";

        // optional security
        private ModLockEntry gameLock = null;
    }
}

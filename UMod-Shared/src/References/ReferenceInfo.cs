using System;
using System.Collections.Generic;
using System.IO;

namespace UMod.Shared.References
{
    /// <summary>
    /// Container Class for Mod Reference Information
    /// </summary>
    internal sealed class ReferenceEntry : IModSerialize
    {
        /// <summary>
        /// Name of the Mod that is referenced
        /// </summary>
        public string ReferenceModName
        {
            // Stays an empty string until OnModDeserialize has run, because the constructor sets
            // nothing.
            get { return referenceModName; }
        }

        /// <summary>
        /// Version of the Mod that is referenced
        /// </summary>
        public string ReferenceModVersion
        {
            get { return referenceModVersion; }
        }

        /// <summary>
        /// Is this a valid reference (has a name and version present)
        /// </summary>
        public bool IsValidReference
        {
            // Both strings have to be non-empty, and whitespace counts as present.
            // Default-constructed entries are always invalid.
            get { return !string.IsNullOrEmpty(referenceModName) && !string.IsNullOrEmpty(referenceModVersion); }
        }

        // Used to reference the mod
        private string referenceModName = string.Empty;
        private string referenceModVersion = string.Empty;

        /// <summary>
        /// Internal so that entries are only created by ReferenceInfo while it reads a stream.
        /// </summary>
        internal ReferenceEntry() { }

        // Seriailze the data
        public void OnModSerialize(BinaryWriter stream)
        {
            // The name is written before the version. OnModDeserialize reads them back in that
            // same order, so the two methods must change together.
            stream.Write(referenceModName);
            stream.Write(referenceModVersion);
        }

        // Deserialize the data
        public void OnModDeserialize(BinaryReader stream)
        {
            // ReadString throws EndOfStreamException when the stream ends early, which can leave
            // the name set and the version empty.
            referenceModName = stream.ReadString();
            referenceModVersion = stream.ReadString();
        }
    }

    // We don't use the standard Modify identity for this as some engine versions
    // are not saving versions in this format     
    internal sealed class ReferenceInfo : IModSerialize
    {
        // Get All the Generated Mod References
        public ReferenceEntry[] References
        {
            // Returns a copy, so changing the returned array never changes the stored list.
            get { return references.ToArray(); }
        }

        private List<ReferenceEntry> references = new List<ReferenceEntry>();

        // Seriailze the data
        public void OnModSerialize(BinaryWriter stream)
        {
            // The Int32 count comes first so the reader knows how many entries follow. An empty
            // list writes only the count, 0.
            stream.Write(references.Count);
            for (int i = 0; i < references.Count; i++)
            {
                references[i].OnModSerialize(stream);
            }
        }

        // Deserialize the data
        public void OnModDeserialize(BinaryReader stream)
        {
            // The count is trusted as read. A negative value adds nothing, and a stream that is
            // cut short throws partway through.
            var count = stream.ReadInt32();      
            for (int i = 0; i < count; i++)     
            {
                var info = new ReferenceEntry();
                info.OnModDeserialize(stream);
                // Entries are appended and never replaced, so deserializing twice into the same
                // instance duplicates them.
                references.Add(info);
            }
        }
    }
}

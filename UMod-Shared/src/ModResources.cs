/*
 * Writes a mod's resources as one binary stream and reads them back. The stream holds a FileHeader
 * (identifier, mod id and format version), then a DataHeader whose content mask says which
 * sections follow, then one ContentHeader-framed section for each set flag, in a fixed order:
 * assembly tree, assets bundle, scenes bundle, asset path meta, scene path meta. ModResources
 * builds that mask from whichever of its data fields are non-null, so its writer and reader must
 * keep the same section order. The AssetBundle objects are never serialized; they are assigned
 * from outside and released through UnloadAll.
 */
using System;

using System.Linq;

using System.IO;
using UnityEngine;




namespace UMod.Shared
{
    /// <summary>
    /// Leading block of the stream. Both arrays are written without length prefixes, so the reader
    /// relies on ModFiles.umodFileIdentifier.Length and ModIdentifier.identifierLength; an array of
    /// any other length on write shifts every later field.
    /// </summary>
    internal struct FileHeader : IModSerialize
    {
        public char[]       umodIdentifier;
        /// <summary>
        /// Must be exactly ModIdentifier.identifierLength bytes when written, since that is the
        /// count read back.
        /// </summary>
        public byte[]       modIdentifier; 

        public int          fileVersion;

        // used for flags in this file format ext.
        public int          reserved0;
        /// <summary>
        /// Written as zero by ModResources and not examined when it is read back in this file.
        /// </summary>
        public int          reserved1;


        /// <summary>
        /// The write order here must match OnModDeserialize field for field, because nothing in the
        /// stream marks where one field ends.
        /// </summary>
        public void OnModSerialize(BinaryWriter writer)
        {
            writer.Write(umodIdentifier);
            writer.Write(modIdentifier);

            writer.Write(fileVersion);

            writer.Write(reserved0);
            writer.Write(reserved1);
        }

        public void OnModDeserialize(BinaryReader reader)
        {
            // Reads exactly as many chars as the identifier constant holds, so the caller can
            // compare the two arrays element by element.
            umodIdentifier = reader.ReadChars(ModFiles.umodFileIdentifier.Length);
            modIdentifier = reader.ReadBytes(ModIdentifier.identifierLength);

            fileVersion = reader.ReadInt32();

            reserved0 = reader.ReadInt32();
            reserved1 = reader.ReadInt32();
        }
    }

    /// <summary>
    /// Strings use BinaryWriter's length-prefixed format, content is an int32 and debug is narrowed
    /// to an int16; the reader uses the same widths, so changing a width on one side misaligns
    /// everything after it.
    /// </summary>
    internal struct DataHeader : IModSerialize
    {
        // relative path to our asset bundle/assembly
        public string              relativePath;

        // the types of content that exists within this umod file
        public ContentType         content;

        // the debug type for the content following this header
        public DebugType           debug;

        // future reserved
        public string              reserved0;
        /// <summary>
        /// ModResources writes both reserved strings as empty; BinaryWriter.Write(string) throws on
        /// null, so any other writer has to set them too.
        /// </summary>
        public string              reserved1;

        public void OnModSerialize(BinaryWriter writer)
        {
            writer.Write(relativePath);
            writer.Write((int)content);
            // Only DebugType values that fit in 16 bits survive the round trip.
            writer.Write((short)debug);
            writer.Write(reserved0);
            writer.Write(reserved1);
        }

        public void OnModDeserialize(BinaryReader reader)
        {
            relativePath = reader.ReadString();
            content = (ContentType)reader.ReadInt32();
            debug = (DebugType)reader.ReadInt16();
            reserved0 = reader.ReadString();
            reserved1 = reader.ReadString();
        }
    }

    /// <summary>
    /// Frames one section as an int32 type, an int64 size and the raw bytes. The writer does not
    /// compare size with data.Length, and the reader reads exactly size bytes, so callers must keep
    /// the two equal.
    /// </summary>
    internal struct ContentHeader : IModSerialize
    {
        // the type of content that follows this header
        public ContentType         contentType;

        // the size in bytes of this content
        public long                size;

        // the raw data
        public byte[]              data;


        public void OnModSerialize(BinaryWriter writer)
        {
            writer.Write((int)contentType);
            writer.Write(size);
            // Write(byte[]) adds no length of its own; the size written above is the only record
            // of the payload length. A 1000-byte payload takes 4 + 8 + 1000 = 1012 bytes in the
            // stream.
            writer.Write(data);
        }

        public void OnModDeserialize(BinaryReader reader)
        {
            contentType = (ContentType)reader.ReadInt32();
            size = reader.ReadInt64();
            Stream baseStream = reader.BaseStream;
            // Rejects a negative size, one beyond int.MaxValue (ReadBytes takes an int), and, on
            // seekable streams, one larger than what is left. With a 100-byte stream at position
            // 12, a size of 200 exceeds the 88 remaining and throws before anything is allocated.
            if (size < 0 || size > int.MaxValue ||
                (baseStream.CanSeek && size > baseStream.Length - baseStream.Position))
                throw new FormatException("The content size exceeds the available data");
            // The check above caps size at int.MaxValue, so the cast keeps the value.
            data = reader.ReadBytes((int)size);
        }
    }

    /// <summary>
    /// Holds a reference to our mod bundle asset. This is a mod bundle asset file in our UMod
    /// mod format (serialized). This will store all our prefabs, objects and scenes. It also optionally
    /// holds the mod assets.
    /// </summary>
    internal sealed class ModResources : IModSerialize
    {
        /// <summary>
        /// Sized to ModIdentifier.identifierLength so a header written from a default instance
        /// matches what FileHeader reads back.
        /// </summary>
        private byte[] uniqueModId = new byte[ModIdentifier.identifierLength];
        /// <summary>
        /// The three-argument constructor lowercases the path; deserialization stores it exactly as
        /// read.
        /// </summary>
        private string relativePath = "assets";


        /// <summary>
        /// Raw section bytes; null means the section is absent and is left out of the written
        /// content mask.
        /// </summary>
        private byte[] modAssetsBytes = null;
        private byte[] modScenesBytes = null;
        /// <summary>
        /// Set from the stream's DataHeader; OnModSerialize writes DebugType.Full instead of this
        /// value.
        /// </summary>
        private DebugType debug = DebugType.None;

        /// <summary>
        /// Null means no AssemblyTree section is written.
        /// </summary>
        private UMod.Shared.Assemblies.AssemblyInfo assemblies = null;

        /// <summary>
        /// Null leaves the section out, while an empty array is still written as a section holding
        /// a count of zero.
        /// </summary>
        private string[] assetPathsMeta = null;
        private string[] scenePathsMeta = null;

        /// <summary>
        /// Loaded bundles, assigned through the internal setters and released by UnloadAll; they
        /// are never part of the stream.
        /// </summary>
        private AssetBundle assets = null;
        private AssetBundle scenes = null;






        public ModResources()
        {
        }

        public ModResources(System.IO.BinaryReader stream)
        {
            // Reads the whole stream on construction, so any exception from OnModDeserialize
            // surfaces from the constructor.
            OnModDeserialize(stream);
        }

        public ModResources(byte[] modUniqueIdentifier, string relativePath, byte[] rawModBundle, byte[] rawModSceneBundle = null)
        {
            this.uniqueModId = modUniqueIdentifier;
            // Lowercasing here means a null relativePath throws at construction.
            this.relativePath = relativePath.ToLower();
            this.modAssetsBytes = rawModBundle;
            // Defaults to null, which leaves HasScenes false and writes no Scenes section.
            this.modScenesBytes = rawModSceneBundle;
        }

        /// <summary>
        /// Reports whether raw scene bytes are held, not whether Scenes is loaded; after
        /// UnloadUnusedData it is false even with a loaded scene bundle.
        /// </summary>
        public bool HasScenes { get { return modScenesBytes != null; } }

        /// <summary>
        /// Calling this will unload all our mods asset bundles- this will destroy all references to the mod assets and 
        /// return them to the garbage collector to destroy. 
        /// </summary>
        public void UnloadAll()
        {
            // Unload(false) leaves objects already loaded from each bundle in place, and the
            // fields keep pointing at the unloaded bundles afterwards.
            if (scenes != null)
                scenes.Unload(false);


            if (assets != null)
                assets.Unload(false);
        }

        public void UnloadUnusedData()
        {
            // Once bytes are dropped, a later OnModSerialize writes neither an Assets nor a Scenes
            // section, because the mask is built from these fields.
            modAssetsBytes = null;
            modScenesBytes = null;
        }


        public string RelativePath { get { return relativePath; } }

        /** The raw mod data bytes **/
        public byte[] ModAssetsBytes { get { return modAssetsBytes; } }
        public byte[] ModScenesBytes { get { return modScenesBytes; } }

        /// <summary>
        /// Assembly data
        /// </summary>
        public UMod.Shared.Assemblies.AssemblyInfo Assemblies { get { return assemblies; } internal set { assemblies = value; } }

        /// <summary>
        /// Embedded meta data
        /// </summary>
        public string[] AssetPathsMeta { get { return assetPathsMeta; } internal set { assetPathsMeta = value; } }

        /// <summary>
        /// Embedded meta data
        /// </summary>
        public string[] ScenePathsMeta { get { return scenePathsMeta; } internal set { scenePathsMeta = value; } }



        public AssetBundle Assets { get { return assets; } internal set { assets = value; } }
        public AssetBundle Scenes { get { return scenes; } internal set { scenes = value; } }
        public string DefaultScene
        {
            get
            {
                // Reads Scenes directly, so a null scene bundle throws here. The first path wins:
                // "Assets/Scenes/Level1.unity" yields "Level1", and a bundle with no scenes yields
                // "".
                string[] scenePaths = Scenes.GetAllScenePaths();
                if (scenePaths == null || scenePaths.Length == 0) return "";
                return Path.GetFileNameWithoutExtension(scenePaths[0]);
            }
        }



        public void DisplayAssetNames()
        {
            // Logs a heading, then every asset name and scene path from whichever bundles are
            // currently loaded.
            Log.Message(this, "__Mod_Contents__");

            if (assets != null)
            {
                foreach (var asset in assets.GetAllAssetNames())
                    Log.Message(this, asset);
            }


            if (scenes != null)
            {
                foreach (var asset in scenes.GetAllScenePaths())
                    Log.Message(this, asset);
            }
        }






        public void OnModSerialize(BinaryWriter chunk)
        {
            // Each non-null data field adds its flag; the sections below are written in the same
            // order the reader expects them.
            ContentType content = ContentType.None;

            if (modAssetsBytes != null)
                content |= ContentType.Assets;
            if (modScenesBytes != null)
                content |= ContentType.Scenes;
            if (assemblies != null)
                content |= ContentType.AssemblyTree;
            if (assetPathsMeta != null)
                content |= ContentType.AssetPathsMeta;
            if (scenePathsMeta != null)
                content |= ContentType.ScenePathsMeta;


            // write the file header
            FileHeader header = new FileHeader
            {
                umodIdentifier = ModFiles.umodFileIdentifier,
                modIdentifier = uniqueModId,
                fileVersion = (int)ModFiles.Version.kInitialRelease,
                reserved0 = 0,
                reserved1 = 0,
            };

            // The version written here is kInitialRelease, the only version OnModDeserialize
            // accepts.
            header.OnModSerialize(chunk);


            // write the data header
            DataHeader data = new DataHeader
            {
                relativePath = relativePath,
                content = content,
                debug = DebugType.Full,

                reserved0 = "",
                reserved1 = "",
            };

            // This header always records DebugType.Full, whatever the debug field holds.
            data.OnModSerialize(chunk);



            if ((content & ContentType.AssemblyTree) != ContentType.None)
            {
                // The assembly info is written to a memory buffer first so its byte length is
                // known for the section's size field.
                using (MemoryStream buffer = new MemoryStream())
                {
                    using (BinaryWriter writer = new BinaryWriter(buffer))
                    {
                        assemblies.OnModSerialize(writer);

                        ContentHeader contentHeader = new ContentHeader
                        {
                            contentType = ContentType.AssemblyTree,
                            size = buffer.Length,
                            data = buffer.ToArray(),
                        };
                        contentHeader.OnModSerialize(chunk);
                    }
                }
            }


            if ((content & ContentType.Assets) != ContentType.None)
            {
                // This block runs only when modAssetsBytes is non-null, so the zero size branch is
                // never taken here.
                ContentHeader contentHeader = new ContentHeader
                {
                    contentType = ContentType.Assets,
                    size = modAssetsBytes != null ? modAssetsBytes.Length : 0,
                    data = modAssetsBytes,
                };
                contentHeader.OnModSerialize(chunk);
            }

            if ((content & ContentType.Scenes) != ContentType.None)
            {
                ContentHeader contentHeader = new ContentHeader
                {
                    contentType = ContentType.Scenes,
                    size = modScenesBytes != null ? modScenesBytes.Length : 0,
                    data = modScenesBytes,
                };
                contentHeader.OnModSerialize(chunk);
            }


            if ((content & ContentType.AssetPathsMeta) != ContentType.None)
            {
                // Path lists are stored as an int32 count followed by length-prefixed strings. The
                // list ["a", "bc"] gives 4 + 2 + 3 = 9 payload bytes, and 4 + 8 + 9 = 21 bytes
                // with its section header.
                using (MemoryStream buffer = new MemoryStream())
                {
                    using (BinaryWriter writer = new BinaryWriter(buffer))
                    {
                        writer.Write(assetPathsMeta.Length);
                        foreach (var path in assetPathsMeta)
                            writer.Write(path);

                        ContentHeader contentHeader = new ContentHeader
                        {
                            contentType = ContentType.AssetPathsMeta,
                            size = buffer.Length,
                            data = buffer.ToArray(),
                        };
                        contentHeader.OnModSerialize(chunk);
                    }
                }
            }

            // Same count-then-strings layout as the asset path section.
            if ((content & ContentType.ScenePathsMeta) != ContentType.None)
            {
                using (MemoryStream buffer = new MemoryStream())
                {
                    using (BinaryWriter writer = new BinaryWriter(buffer))
                    {
                        writer.Write(scenePathsMeta.Length);
                        foreach (var path in scenePathsMeta)
                            writer.Write(path);

                        ContentHeader contentHeader = new ContentHeader
                        {
                            contentType = ContentType.ScenePathsMeta,
                            size = buffer.Length,
                            data = buffer.ToArray(),
                        };
                        contentHeader.OnModSerialize(chunk);
                    }
                }
            }


        }

        /// <summary>
        /// Mirrors OnModSerialize: file header, identifier check, version check, data header, then
        /// each flagged section in the writer's order.
        /// </summary>
        public void OnModDeserialize(BinaryReader chunk)
        {
            int version = (int)ModFiles.Version.kInitialRelease;
            ContentType contentMask = ContentType.None;


            // read the file header
            FileHeader fileHeader = new FileHeader();
            fileHeader.OnModDeserialize(chunk);

            // ensure the file identifiers are identical
            for (int i = 0; i < fileHeader.umodIdentifier.Length; ++i)
                if (fileHeader.umodIdentifier[i] != ModFiles.umodFileIdentifier[i])
                    throw new FormatException("The stream does not contain valid mod data");
            
            // Kept exactly as read, at whatever length ReadBytes returned.
            this.uniqueModId = fileHeader.modIdentifier; 

            version = fileHeader.fileVersion;
            // Any version other than kInitialRelease is refused. This check, the header read and
            // the identifier check all run before the try, so their exceptions, including
            // end-of-stream errors, are not rewrapped.
            if (version != (int)ModFiles.Version.kInitialRelease)
            {
                throw new NotSupportedException("The current file format is no longer supported - you will need to rebuild the mod with a later exporter version");
            }



            // Every failure inside, including the count checks' own FormatExceptions and
            // end-of-stream errors, is replaced by one FormatException, and the original exception
            // is not kept.
            try
            {
                // read the data header
                var header = new DataHeader();
                header.OnModDeserialize(chunk);

                this.relativePath = header.relativePath;
                // Only the five known flags are tested; other bits in the mask have no effect on
                // what is read.
                contentMask = header.content;

                debug = header.debug;



                // The assembly data is decoded from its own section buffer, so the AssemblyInfo
                // reader cannot run past the section into the next one.
                if ((contentMask & ContentType.AssemblyTree) != ContentType.None)
                {
                    ContentHeader contentHeader = new ContentHeader();
                    contentHeader.OnModDeserialize(chunk);

                    // deserialize from our buffer
                    MemoryStream buffer = new MemoryStream(contentHeader.data);
                    using (BinaryReader reader = new BinaryReader(buffer))
                    {
                        // A fresh AssemblyInfo is needed because its OnModDeserialize appends
                        // through AddRequirement, so reusing an existing one would accumulate
                        // entries.
                        this.assemblies = new UMod.Shared.Assemblies.AssemblyInfo();
                        this.assemblies.OnModDeserialize(reader);
                    }
                }


                // Sections whose flag is clear leave their field unchanged, which on a newly
                // constructed instance is null.
                if ((contentMask & ContentType.Assets) != ContentType.None)
                {
                    ContentHeader contentHeader = new ContentHeader();
                    contentHeader.OnModDeserialize(chunk);

                    // The bytes are kept as stored; no AssetBundle is created from them here.
                    modAssetsBytes = contentHeader.data;
                }

                if ((contentMask & ContentType.Scenes) != ContentType.None)
                {
                    ContentHeader contentHeader = new ContentHeader();
                    contentHeader.OnModDeserialize(chunk);

                    modScenesBytes = contentHeader.data;
                }


                if ((contentMask & ContentType.AssetPathsMeta) != ContentType.None)
                {
                    ContentHeader contentHeader = new ContentHeader();
                    contentHeader.OnModDeserialize(chunk);

                    using (MemoryStream buffer = new MemoryStream(contentHeader.data))
                    {
                        using (BinaryReader reader = new BinaryReader(buffer))
                        {
                            int length = reader.ReadInt32();
                            // Each string takes at least its one-byte length prefix, so a count
                            // above the remaining bytes cannot be valid. With 9 payload bytes, 5
                            // remain after the count, so a count of 6 throws.
                            if (length < 0 || length > buffer.Length - buffer.Position)
                                throw new FormatException("The path count exceeds the available data");
                            assetPathsMeta = new string[length];

                            for (int i = 0; i < length; ++i)
                                assetPathsMeta[i] = reader.ReadString();
                        }
                    }
                }

                if ((contentMask & ContentType.ScenePathsMeta) != ContentType.None)
                {
                    ContentHeader contentHeader = new ContentHeader();
                    contentHeader.OnModDeserialize(chunk);

                    using (MemoryStream buffer = new MemoryStream(contentHeader.data))
                    {
                        using (BinaryReader reader = new BinaryReader(buffer))
                        {
                            int length = reader.ReadInt32();
                            if (length < 0 || length > buffer.Length - buffer.Position)
                                throw new FormatException("The path count exceeds the available data");
                            scenePathsMeta = new string[length];

                            for (int i = 0; i < length; ++i)
                                scenePathsMeta[i] = reader.ReadString();
                        }
                    }
                }
            }
            catch
            {
                // The message is the same for every structural failure in the sections, whatever
                // the underlying cause.
                throw new FormatException("The structure of the file format is not recognised");
            }
        }
    }
}

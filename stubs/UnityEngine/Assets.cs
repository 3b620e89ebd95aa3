// Plain stand-in for Unity's engine API (Unity is the host and is not part of this project): only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Finds assets registered (through the editor's AssetDatabase) under a Resources folder.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// The main asset whose project path, after a ".../Resources/" folder and without its
        /// extension, equals the path asked (ignoring case); null when there is none.
        /// </summary>
        public static Object Load(string path)
        {
            return AssetRegistry.FindResource(path);
        }
    }

    /// <summary>
    /// In-memory map of project-relative asset path to the objects stored in that asset (the main
    /// object first). Filled by UnityEditor.AssetDatabase.
    /// </summary>
    internal static class AssetRegistry
    {
        private const string resourcesFolder = "Resources/";
        private static readonly Dictionary<string, Dictionary<string, List<Object>>> projects = new Dictionary<string, Dictionary<string, List<Object>>>();

        /// <summary>
        /// One map for each project: the current directory is the project root.
        /// </summary>
        private static Dictionary<string, List<Object>> byPath
        {
            get
            {
                Dictionary<string, List<Object>> map;
                string root = Directory.GetCurrentDirectory();
                if (!projects.TryGetValue(root, out map))
                    projects[root] = map = new Dictionary<string, List<Object>>(StringComparer.OrdinalIgnoreCase);
                return map;
            }
        }

        internal static void Add(string path, Object obj, bool replace)
        {
            List<Object> stored;
            if (byPath.TryGetValue(path, out stored) && replace)
            {
                foreach (Object old in stored)
                    old.AssetPath = null;
                stored = null;
            }
            if (stored == null)
            {
                stored = new List<Object>();
                byPath[path] = stored;
            }
            stored.Add(obj);
            obj.AssetPath = path;
        }

        /// <summary>
        /// The objects stored at the path, or null when nothing is registered there.
        /// </summary>
        internal static Object[] Get(string path)
        {
            List<Object> stored;
            return byPath.TryGetValue(path, out stored) ? stored.ToArray() : null;
        }

        internal static void Forget(Object obj)
        {
            List<Object> stored;
            if (obj.AssetPath == null || !byPath.TryGetValue(obj.AssetPath, out stored))
                return;
            Object.RemoveReference(stored, obj);
            if (stored.Count == 0)
                byPath.Remove(obj.AssetPath);
        }

        internal static Object FindResource(string resourcePath)
        {
            if (string.IsNullOrEmpty(resourcePath))
                return null;
            resourcePath = resourcePath.Replace('\\', '/').Trim('/');

            foreach (KeyValuePair<string, List<Object>> entry in byPath)
            {
                string path = entry.Key;
                for (int at = path.IndexOf(resourcesFolder, StringComparison.OrdinalIgnoreCase); at >= 0;
                    at = path.IndexOf(resourcesFolder, at + 1, StringComparison.OrdinalIgnoreCase))
                {
                    if (at > 0 && path[at - 1] != '/')
                        continue;

                    string rest = path.Substring(at + resourcesFolder.Length);
                    int dot = rest.LastIndexOf('.');
                    if (dot > rest.LastIndexOf('/'))
                        rest = rest.Substring(0, dot);
                    if (string.Equals(rest, resourcePath, StringComparison.OrdinalIgnoreCase) && entry.Value.Count > 0)
                        return entry.Value[0];
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A bundle written by the stand-in's BuildPipeline: it lists the project paths it holds.
    /// </summary>
    public sealed class AssetBundle : Object
    {
        private readonly string[] paths;

        private AssetBundle(string[] paths)
        {
            this.paths = paths;
        }

        /// <summary>
        /// For the host: reads a bundle file's bytes (see <see cref="BundleArchive"/>); null when
        /// they are not a bundle.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            try
            {
                var names = new List<string>();
                foreach (KeyValuePair<string, byte[]> entry in BundleArchive.Read(binary))
                    names.Add(entry.Key);
                return new AssetBundle(names.ToArray());
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is ArgumentException || e is OverflowException)
            {
                Debug.LogError("Failed to read data for the AssetBundle: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Non-scene asset paths, lower case as Unity reports them.
        /// </summary>
        public string[] GetAllAssetNames()
        {
            var names = new List<string>();
            foreach (string path in paths)
            {
                if (!IsScene(path))
                    names.Add(path.ToLowerInvariant());
            }
            return names.ToArray();
        }

        public string[] GetAllScenePaths()
        {
            return Array.FindAll(paths, IsScene);
        }

        /// <summary>
        /// Nothing is loaded from the stand-in's bundles, so only the bundle itself goes.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            DestroyNow();
        }

        private static bool IsScene(string path)
        {
            return path.EndsWith(".unity", StringComparison.OrdinalIgnoreCase);
        }
    }

    public sealed class AssetBundleManifest : Object
    {
        internal AssetBundleManifest()
        {
        }
    }

    /// <summary>
    /// File format of the stand-in's asset bundles: BinaryWriter data made of an Int32 entry
    /// count, then per entry the asset's project path (BinaryWriter string), an Int32 byte count
    /// and the asset's bytes; the whole is gzip-compressed unless built uncompressed.
    /// </summary>
    internal static class BundleArchive
    {
        internal static byte[] Write(IList<KeyValuePair<string, byte[]>> entries, bool compress)
        {
            var plain = new MemoryStream();
            using (var writer = new BinaryWriter(plain, Encoding.UTF8))
            {
                writer.Write(entries.Count);
                foreach (KeyValuePair<string, byte[]> entry in entries)
                {
                    writer.Write(entry.Key);
                    writer.Write(entry.Value.Length);
                    writer.Write(entry.Value);
                }
            }

            byte[] data = plain.ToArray();
            if (!compress)
                return data;

            var packed = new MemoryStream();
            using (var gzip = new GZipStream(packed, CompressionMode.Compress))
                gzip.Write(data, 0, data.Length);
            return packed.ToArray();
        }

        internal static List<KeyValuePair<string, byte[]>> Read(byte[] data)
        {
            if (data == null)
                throw new ArgumentException("No bundle data.");

            Stream source = new MemoryStream(data);
            if (data.Length >= 2 && data[0] == 0x1f && data[1] == 0x8b)
            {
                var unpacked = new MemoryStream();
                using (var gzip = new GZipStream(source, CompressionMode.Decompress))
                    gzip.CopyTo(unpacked);
                unpacked.Position = 0;
                source = unpacked;
            }

            var entries = new List<KeyValuePair<string, byte[]>>();
            using (var reader = new BinaryReader(source, Encoding.UTF8))
            {
                int count = reader.ReadInt32();
                if (count < 0)
                    throw new InvalidDataException("Negative entry count.");
                for (int i = 0; i < count; i++)
                {
                    string path = reader.ReadString();
                    int length = reader.ReadInt32();
                    if (length < 0 || length > source.Length - source.Position)
                        throw new InvalidDataException("Bad entry length.");
                    entries.Add(new KeyValuePair<string, byte[]>(path, reader.ReadBytes(length)));
                }
                if (source.Position != source.Length)
                    throw new InvalidDataException("Unexpected data after the last entry.");
            }
            return entries;
        }
    }
}

// Plain stand-in for Unity's editor API (Unity is the host and is not part of this project): only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    /// <summary>
    /// In-memory asset database: project-relative path -> the objects stored in that asset. The
    /// current directory is the project root. Registering writes a small text placeholder file at
    /// the path, so file checks see the asset.
    /// </summary>
    public static class AssetDatabase
    {
        /// <summary>
        /// Registers the object as the main asset at the path (replacing what was there); it takes
        /// the file's name. A GameObject leaves its scene: it is now a prefab asset.
        /// </summary>
        public static void CreateAsset(Object asset, string path)
        {
            if (asset == null)
                throw new ArgumentNullException("asset");
            if (!CanBecomeAsset(asset, path))
                return;

            string key = AssetPaths.Normalise(path);
            AssetRegistry.Add(key, asset, true);
            asset.name = Path.GetFileNameWithoutExtension(key);
            AssetPaths.WritePlaceholder(key);
        }

        /// <summary>
        /// Adds the object to an asset already created at the path.
        /// </summary>
        public static void AddObjectToAsset(Object objectToAdd, string path)
        {
            if (objectToAdd == null)
                throw new ArgumentNullException("objectToAdd");

            string key = AssetPaths.Normalise(path);
            if (AssetRegistry.Get(key) == null)
            {
                Debug.LogError("AddObjectToAsset: there is no asset at '" + path + "' to add '" + objectToAdd.name + "' to.");
                return;
            }
            if (!CanBecomeAsset(objectToAdd, path))
                return;

            AssetRegistry.Add(key, objectToAdd, false);
            AssetPaths.WritePlaceholder(key);
        }

        /// <summary>
        /// The first object registered at the path that is of the type; a component type asked of
        /// a prefab gives that component of its root. Null for paths never registered.
        /// </summary>
        public static Object LoadAssetAtPath(string assetPath, Type type)
        {
            if (string.IsNullOrEmpty(assetPath))
                return null;
            if (type == null)
                type = typeof(Object);

            Object[] stored = AssetRegistry.Get(AssetPaths.Normalise(assetPath));
            if (stored == null)
                return null;

            foreach (Object obj in stored)
            {
                if (obj != null && type.IsInstanceOfType(obj))
                    return obj;
            }

            GameObject main = stored.Length > 0 ? stored[0] as GameObject : null;
            if (main != null && typeof(Component).IsAssignableFrom(type))
                return main.GetComponent(type);
            return null;
        }

        /// <summary>
        /// True for registered assets, the parts of a prefab asset included.
        /// </summary>
        public static bool Contains(Object obj)
        {
            return obj != null && Object.IsPersistent(obj);
        }

        /// <summary>
        /// Assets live in memory: nothing to write.
        /// </summary>
        public static void SaveAssets()
        {
        }

        /// <summary>
        /// Nothing is imported from disk: nothing to refresh.
        /// </summary>
        public static void Refresh()
        {
        }

        /// <summary>
        /// Unpacks a .unitypackage (a gzip tar whose entries are &lt;guid&gt;/pathname, a text whose
        /// first line is the asset's project path, and &lt;guid&gt;/asset, its bytes) into the
        /// project. An entry with no asset part is a folder. The files are not registered.
        /// </summary>
        public static void ImportPackage(string packagePath, bool interactive)
        {
            string file = AssetPaths.ToFile(packagePath);
            if (!File.Exists(file))
            {
                Debug.LogError("Couldn't import package '" + packagePath + "': the file does not exist.");
                return;
            }

            var targets = new Dictionary<string, string>();
            var contents = new Dictionary<string, byte[]>();
            using (var gzip = new GZipStream(File.OpenRead(file), CompressionMode.Decompress))
            {
                foreach (KeyValuePair<string, byte[]> entry in TarReader.ReadFiles(gzip))
                {
                    string name = entry.Key.StartsWith("./", StringComparison.Ordinal) ? entry.Key.Substring(2) : entry.Key;
                    int slash = name.IndexOf('/');
                    if (slash <= 0)
                        continue;

                    string guid = name.Substring(0, slash);
                    string part = name.Substring(slash + 1);
                    if (part == "pathname")
                    {
                        string text = Encoding.UTF8.GetString(entry.Value);
                        targets[guid] = text.Split('\n')[0].Trim('\r', ' ', '\0').Replace('\\', '/');
                    }
                    else if (part == "asset")
                    {
                        contents[guid] = entry.Value;
                    }
                }
            }

            foreach (KeyValuePair<string, string> target in targets)
            {
                if (target.Value.Length == 0)
                    continue;

                string destination = AssetPaths.ToFile(target.Value);
                byte[] bytes;
                if (contents.TryGetValue(target.Key, out bytes))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(destination));
                    File.WriteAllBytes(destination, bytes);
                }
                else
                {
                    Directory.CreateDirectory(destination);
                }
            }
        }

        private static bool CanBecomeAsset(Object obj, string path)
        {
            if (obj is Component)
            {
                Debug.LogError("Couldn't create an asset of the component '" + obj.name + "' at '" + path + "'; use its GameObject.");
                return false;
            }
            if (Object.IsPersistent(obj))
            {
                Debug.LogError("Couldn't add '" + obj.name + "' to '" + path + "': it is already an asset.");
                return false;
            }

            GameObject go = obj as GameObject;
            if (go != null)
                go.DetachFromScene();
            return true;
        }
    }

    public static class FileUtil
    {
        /// <summary>
        /// The path relative to the project root (the current directory) with '/' separators, or
        /// "" for a path outside the project.
        /// </summary>
        public static string GetProjectRelativePath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return "";

            string full = Path.GetFullPath(path).Replace('\\', '/').TrimEnd('/');
            string root = AssetPaths.ProjectRoot + "/";
            return full.StartsWith(root, StringComparison.Ordinal) ? full.Substring(root.Length) : "";
        }
    }

    /// <summary>
    /// Path handling shared by the editor stand-in.
    /// </summary>
    internal static class AssetPaths
    {
        internal static string ProjectRoot
        {
            get { return Directory.GetCurrentDirectory().Replace('\\', '/').TrimEnd('/'); }
        }

        /// <summary>
        /// The key of a path: project-relative when inside the project, else the full path, '/'
        /// separated either way.
        /// </summary>
        internal static string Normalise(string path)
        {
            if (string.IsNullOrEmpty(path))
                return "";
            string relative = FileUtil.GetProjectRelativePath(path);
            return relative.Length > 0 ? relative : Path.GetFullPath(path).Replace('\\', '/');
        }

        internal static string ToFile(string path)
        {
            return Path.Combine(Directory.GetCurrentDirectory(), path);
        }

        /// <summary>
        /// Writes a text file naming what is stored at the asset path (in memory).
        /// </summary>
        internal static void WritePlaceholder(string key, string kind = null)
        {
            var text = new StringBuilder();
            text.AppendLine("Placeholder written by the Unity stand-in; the content is held in memory.");
            if (kind != null)
            {
                text.AppendLine(kind);
            }
            else
            {
                foreach (Object obj in AssetRegistry.Get(key) ?? new Object[0])
                    text.AppendLine(obj.GetType().FullName + ": " + obj.name);
            }

            string file = ToFile(key);
            string folder = Path.GetDirectoryName(file);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            File.WriteAllText(file, text.ToString());
        }
    }

    /// <summary>
    /// Reads the regular files of a tar stream (ustar names with prefix, GNU long names and pax
    /// path records are understood).
    /// </summary>
    internal static class TarReader
    {
        internal static List<KeyValuePair<string, byte[]>> ReadFiles(Stream stream)
        {
            var files = new List<KeyValuePair<string, byte[]>>();
            var header = new byte[512];
            string nextName = null;

            while (ReadBlock(stream, header, 512))
            {
                if (Array.TrueForAll(header, b => b == 0))
                    break;

                string name = Text(header, 0, 100);
                if (Text(header, 257, 5) == "ustar" && Text(header, 345, 155).Length > 0)
                    name = Text(header, 345, 155) + "/" + name;

                string sizeText = Text(header, 124, 12).Trim();
                long size = sizeText.Length > 0 ? Convert.ToInt64(sizeText, 8) : 0;
                var data = new byte[size];
                if (!ReadBlock(stream, data, (int)size))
                    throw new EndOfStreamException("Truncated tar entry '" + name + "'.");
                int padding = (int)((512 - size % 512) % 512);
                if (padding > 0 && !ReadBlock(stream, new byte[padding], padding))
                    throw new EndOfStreamException("Truncated tar entry '" + name + "'.");

                char type = (char)header[156];
                if (type == 'L')
                {
                    nextName = Encoding.UTF8.GetString(data).TrimEnd('\0');
                    continue;
                }
                if (type == 'x')
                {
                    nextName = PaxPath(data) ?? nextName;
                    continue;
                }

                if (nextName != null)
                    name = nextName;
                nextName = null;
                if (type == '0' || type == '\0')
                    files.Add(new KeyValuePair<string, byte[]>(name, data));
            }
            return files;
        }

        private static string PaxPath(byte[] data)
        {
            // Records are "<length> <key>=<value>\n".
            foreach (string record in Encoding.UTF8.GetString(data).Split('\n'))
            {
                int space = record.IndexOf(' ');
                if (space > 0 && record.Substring(space + 1).StartsWith("path=", StringComparison.Ordinal))
                    return record.Substring(space + 1 + "path=".Length);
            }
            return null;
        }

        private static string Text(byte[] block, int offset, int length)
        {
            int end = offset;
            while (end < offset + length && block[end] != 0)
                end++;
            return Encoding.UTF8.GetString(block, offset, end - offset);
        }

        private static bool ReadBlock(Stream stream, byte[] buffer, int count)
        {
            int done = 0;
            while (done < count)
            {
                int read = stream.Read(buffer, done, count - done);
                if (read <= 0)
                    return false;
                done += read;
            }
            return true;
        }
    }
}

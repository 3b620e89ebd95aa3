// Plain stand-in for Unity's engine API (Unity is the host and is not part of this project): only the members this project calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        WindowsEditor,
        LinuxPlayer,
        LinuxEditor,
    }

    public enum SystemLanguage
    {
        Chinese,
        English,
        French,
        German,
        Italian,
        Japanese,
        Korean,
        Portuguese,
        Russian,
        Spanish,
        Unknown,
    }

    /// <summary>
    /// The host sets what Unity would set itself: play mode and, if wanted, the data paths.
    /// </summary>
    public static class Application
    {
        private static string dataPathSet;
        private static string persistentDataPathSet;

        /// <summary>
        /// Set by the host (the editor is in play mode). False by default.
        /// </summary>
        public static bool isPlaying { get; set; }

        /// <summary>
        /// &lt;current directory&gt;/Assets, computed on each read, unless the host sets a path (null
        /// returns to the default).
        /// </summary>
        public static string dataPath
        {
            get { return dataPathSet ?? Path.Combine(Directory.GetCurrentDirectory(), "Assets").Replace('\\', '/'); }
            set { dataPathSet = value; }
        }

        /// <summary>
        /// A folder under the user's temp directory (created on read), unless the host sets a path.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if (persistentDataPathSet != null)
                    return persistentDataPathSet;
                string folder = Path.Combine(Path.Combine(Path.GetTempPath(), "unity-stand-in"), "persistent").Replace('\\', '/');
                Directory.CreateDirectory(folder);
                return folder;
            }
            set { persistentDataPathSet = value; }
        }

        public static string unityVersion
        {
            get { return "5.3.0f1"; }
        }

        /// <summary>
        /// The editor of the machine this runs on.
        /// </summary>
        public static RuntimePlatform platform
        {
            get
            {
                if (Path.DirectorySeparatorChar == '\\')
                    return RuntimePlatform.WindowsEditor;
                if (Environment.OSVersion.Platform == PlatformID.MacOSX || Directory.Exists("/System/Library/CoreServices"))
                    return RuntimePlatform.OSXEditor;
                return RuntimePlatform.LinuxEditor;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "zh": return SystemLanguage.Chinese;
                    case "en": return SystemLanguage.English;
                    case "fr": return SystemLanguage.French;
                    case "de": return SystemLanguage.German;
                    case "it": return SystemLanguage.Italian;
                    case "ja": return SystemLanguage.Japanese;
                    case "ko": return SystemLanguage.Korean;
                    case "pt": return SystemLanguage.Portuguese;
                    case "ru": return SystemLanguage.Russian;
                    case "es": return SystemLanguage.Spanish;
                    default: return SystemLanguage.Unknown;
                }
            }
        }
    }

    public static class SystemInfo
    {
        public static string processorType
        {
            get
            {
                string name = Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER");
                if (!string.IsNullOrEmpty(name))
                    return name;
                try
                {
                    foreach (string line in File.ReadAllLines("/proc/cpuinfo"))
                    {
                        if (line.StartsWith("model name", StringComparison.Ordinal) && line.IndexOf(':') > 0)
                            return line.Substring(line.IndexOf(':') + 1).Trim();
                    }
                }
                catch (Exception)
                {
                    // No /proc on this system.
                }
                return "Unknown processor";
            }
        }

        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }

        public static string operatingSystem
        {
            get { return Environment.OSVersion + (Environment.Is64BitOperatingSystem ? " 64bit" : ""); }
        }
    }

    /// <summary>
    /// Writes each message to the console and keeps it in <see cref="entries"/> (warnings, errors
    /// and exceptions with a prefix) until the editor console is cleared.
    /// </summary>
    public static class Debug
    {
        private static readonly List<string> kept = new List<string>();
        private static readonly ReadOnlyCollection<string> keptView = kept.AsReadOnly();

        /// <summary>
        /// The console lines logged since the last clear (UnityEditorInternal.LogEntries.Clear).
        /// </summary>
        public static ReadOnlyCollection<string> entries
        {
            get { return keptView; }
        }

        public static void Log(object message)
        {
            Write(Text(message));
        }

        public static void LogWarning(object message)
        {
            Write("Warning: " + Text(message));
        }

        public static void LogError(object message)
        {
            Write("Error: " + Text(message));
        }

        public static void LogException(Exception exception)
        {
            Write("Exception: " + exception);
        }

        internal static void ClearEntries()
        {
            lock (kept)
                kept.Clear();
        }

        private static string Text(object message)
        {
            return message != null ? message.ToString() : "Null";
        }

        private static void Write(string line)
        {
            lock (kept)
            {
                kept.Add(line);
                Console.WriteLine(line);
            }
        }
    }

    public static class Random
    {
        private static readonly System.Random source = new System.Random();

        /// <summary>
        /// A number from min (inclusive) to max (exclusive); min when max is not above it.
        /// </summary>
        public static int Range(int min, int max)
        {
            if (max <= min)
                return min;
            lock (source)
                return source.Next(min, max);
        }
    }

    public static class Mathf
    {
        public static float Clamp01(float value)
        {
            if (value < 0f)
                return 0f;
            return value > 1f ? 1f : value;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }
}

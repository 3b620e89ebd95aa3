using System;

using UnityEngine;




namespace UMod.Shared
{
    /// <summary>
    /// Info regarding this mods version
    /// </summary>
    public class ModVersion : IComparable<ModVersion>
    {
        internal const int defaultMajor = 1;
        internal const int defaultMinor = 0;
        internal const int defaultRevision = 0;

        protected ModVersion()
        {
        }

        public ModVersion(int major, int minor, int revision)
        {
            majorVersion = major;
            minorVersion = minor;
            revisionVersion = revision;
        }

        /// <summary>
        /// Shared mutable instance holding 1.0.0; it is also used as the default core version
        /// string in ModInfo.
        /// </summary>
        public static ModVersion defaultVersion = new ModVersion();

        protected int majorVersion = defaultMajor;
        protected int minorVersion = defaultMinor;
        protected int revisionVersion = defaultRevision;

        /// <summary>
        /// This corresponds to strings in the form of 'major.minor.revision'
        /// </summary>
        public string VersionString { get { return ToString(); } }

        /// <summary>
        /// Corresponds to the 'major' component
        /// </summary>
        public virtual int MajorVersion { get { return majorVersion; } }

        /// <summary>
        /// Corresponds to the 'minor' component
        /// </summary>
        public virtual int MinorVersion { get { return minorVersion; } }

        /// <summary>
        /// Corresponds to the 'revision' component
        /// </summary>
        public virtual int RevisionVersion { get { return revisionVersion; } }


        /// <summary>
        /// Components are compared from major to minor to revision, so 2.0.0 is greater than 1.9.9.
        /// Any instance is greater than null.
        /// </summary>
        public int CompareTo(ModVersion other)
        {
            if (other == null) return 1;

            if (MajorVersion != other.MajorVersion)
            {
                if (MajorVersion > other.MajorVersion) return 1;
                return -1;
            }

            if (MinorVersion != other.MinorVersion)
            {
                if (MinorVersion > other.MinorVersion) return 1;
                return -1;
            }

            if (RevisionVersion == other.RevisionVersion) return 0;        // identical version
            return (RevisionVersion > other.RevisionVersion) ? 1 : -1;     // either 1 or -1
        }

        public bool IsSameVersion(ModVersion other)
        {
            return CompareTo(other) == 0;
        }

        /// <summary>
        /// True when this version is equal to or older than other; a null other gives false.
        /// </summary>
        public bool IsSameVersionOrLower(ModVersion other)
        {
            return CompareTo(other) <= 0;
        }

        /// <summary>
        /// Creates a new version from a version string, throws an exception if failure
        /// </summary>
        /// <param name="versionString"></param>
        /// <returns></returns>
        public static ModVersion Parse(string versionString)
        {
            if (string.IsNullOrEmpty(versionString))
                throw new FormatException("versionString cannot be null or empty");

            // split and trim the version
            string[] splitVersion = versionString.Split('.');
            if (splitVersion.Length < 3)
                throw new FormatException("Expected a version string with three components separated by decimal point");
            for (int i = 0; i < splitVersion.Length; ++i)
                splitVersion[i] = splitVersion[i].Trim();

            // parse it into the version
            ModVersion version = new ModVersion();
            // Parsing goes directly into the protected fields. Negative numbers are accepted.
            if (!int.TryParse(splitVersion[0], out version.majorVersion))
                throw new FormatException("Failed to parse major component of the version string");
            if (!int.TryParse(splitVersion[1], out version.minorVersion))
                throw new FormatException("Failed to parse minor component of the version string");
            if (!int.TryParse(splitVersion[2], out version.revisionVersion))
                throw new FormatException("Failed to parse revision component of the version string");

            return version;
        }

        /// <summary>
        /// Creates a new version from a version string, returns false if failure
        /// </summary>
        /// <returns></returns>
        public static bool TryParse(string versionString, out ModVersion version)
        {
            // Every exception from Parse is turned into false with a null version.
            try
            {
                version = Parse(versionString);
                return true;
            }
            catch { }
            version = null;
            return false;
        }

        /// <summary>
        /// Will return true if the version string is formatted correctly which other functions need
        /// </summary>
        /// <param name="versionString"></param>
        /// <returns></returns>
        public static bool IsFormattedCorrectly(string versionString)
        {
            ModVersion version;
            return TryParse(versionString, out version);
        }


        /// <summary>
        /// Outputs a formatted string of the version in 'major.minor.revision'
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("{0}.{1}.{2}", MajorVersion, MinorVersion, RevisionVersion);
        }
    }


    /// <summary>
    /// Version number of the mod, needs to be typed and use explicit implementation due to naming conflicts within unity
    /// </summary>
    public abstract class ModVersion<T> : ModVersion where T : ModVersion<T>, new()
    {
        /// <summary>
        /// Singleton form: the subclass supplies the numbers through abstract overrides, and static
        /// accessors read them from one lazily created T.
        /// </summary>
        protected ModVersion()
        {
        }

        private static T instance = default(T);
        private static T Instance
        {
            get
            {
                // This is created on first use and is not thread safe; concurrent first calls may
                // each create an instance.
                if (instance == null) instance = new T();
                return instance;
            }
        }

        // version information
        /// <summary>
        /// Corresponds to the 'major' component
        /// </summary>
        public abstract override int MajorVersion { get; }

        /// <summary>
        /// Corresponds to the 'minor' component
        /// </summary>
        public abstract override int MinorVersion { get; }

        /// <summary>
        /// Corresponds to the 'revision' component
        /// </summary>
        public abstract override int RevisionVersion { get; }

        /// <summary>
        /// This corresponds to strings in the form of 'major.minor.revision'
        /// </summary>
        public static string VersionString { get { return Instance.ToString(); } }

        /// <summary>
        /// Corresponds to the 'major' component
        /// </summary>
        public static int Major { get { return Instance.MajorVersion; } }

        /// <summary>
        /// Corresponds to the 'minor' component
        /// </summary>
        public static int Minor { get { return Instance.MinorVersion; } }

        /// <summary>
        /// Corresponds to the 'revision' component
        /// </summary>
        public static int Revision { get { return Instance.RevisionVersion; } }
        public static bool IsSameVersionOrLower(ModVersion other)
        {
            // The cast selects the inherited instance method, because this static method has the
            // same name.
            return ((ModVersion)Instance).IsSameVersionOrLower(other);
        }

    }
}

using System;

using System.Collections.Generic;
using System.Linq;

using System.IO;
using UnityEngine;




namespace UMod.Shared
{
    /// <summary>
    /// Generic base for settings assets; T must be the deriving type so the static instance and the
    /// attribute lookups are per settings class.
    /// </summary>
    [Serializable]
    /// <summary>
    /// Play with this for any calls you have to make to a ScriptableObject at runtime.
    /// At runtime this will provide an easy way to make sure veriety of created assets
    /// have been created ahead of time.
    /// </summary>
    public abstract class ModScriptableAsset<T> : ScriptableObject
        where T : ModScriptableAsset<T>
    {

        private const string defaultLocation = "Assets/Resources";

        /// <summary>
        /// Translates the fully qualified type name to an assets name
        /// </summary>
        public string AssetName
        {
            get
            {
                // Attributes are read from T rather than GetType(), so a class derived further
                // from T does not change the name.
                object[] all = typeof(T).GetCustomAttributes(typeof(ModScriptableAssetNameAttribute), false);
                if (all.Length == 0)
                    return typeof(T).Name + ".asset";

                ModScriptableAssetNameAttribute attribute = all[0] as ModScriptableAssetNameAttribute;
                return attribute.Name + ".asset";
            }
        }

        /// <summary>
        /// Automatically generates the path to the asset
        /// </summary>
        public string AssetLocation
        {
            get
            {
                // The location attribute replaces only the folder; the file name still comes from
                // AssetName.
                object[] all = typeof(T).GetCustomAttributes(typeof(ModScriptableAssetLocationAttribute), false);
                if (all.Length == 0)
                    return Path.Combine(defaultLocation, AssetName);

                ModScriptableAssetLocationAttribute attribute = all[0] as ModScriptableAssetLocationAttribute;
                return Path.Combine(attribute.Location, AssetName);
            }
        }

        /// <summary>
        /// Calculates the path to the asset relative to its resource path
        /// </summary>
        protected string AssetRelativeLocation
        {
            get
            {
                string assetLocation = AssetLocation;

                // in the resources folder?
                int index = assetLocation.IndexOf("Resources");
                // Assumes the location contains "Resources"; if IndexOf returns -1 the index
                // becomes 8 and the wrong prefix is stripped.
                index += "Resources".Length;

                // The extra 1 also drops the separator after "Resources", e.g.
                // "Assets/Resources/Foo.asset" gives "Foo.asset".
                string resourcesLocation = assetLocation.Remove(0, index + 1);
                return resourcesLocation;
            }
        }

        /// <summary>
        /// Gets the active settings instance. Will fallback to CreateInstance if none exists.
        /// </summary>
        public static T Active
        {
            get { return ActiveAsset(); }
            internal set { instance = value; }
        }

        /// <summary>
        /// Gets the active settings instance.
        /// Will fall back to CreateInstance if none exists.
        /// </summary>
        public static T ActiveAsset(bool forceReload = false)
        {
            // The cached instance is reused until forceReload is passed or Unity has destroyed it,
            // which makes it compare equal to null.
            if (forceReload || instance == null)
                instance = LoadResources();

            // A created instance holds defaults only and is not saved as an asset.
            if (instance == null)
                instance = CreateInstance<T>(); // fallback
            return instance;
        }

        public static T LoadResources()
        {
            // A throwaway instance is needed because AssetRelativeLocation is an instance
            // property; it is also stored in the static field, but the caller overwrites that with
            // the return value.
            instance = CreateInstance<T>();

            // Resources.Load expects a path without the extension and with forward slashes.
            string assetLocation = instance.AssetRelativeLocation.Replace(".asset", "");
            assetLocation = assetLocation.Replace('\\', '/');

            UnityEngine.Object loaded = Resources.Load(assetLocation);
            // The warning is raised only in play mode, so editor tools can load before the asset
            // exists.
            if (Application.isPlaying)
            {
                if (loaded == null)
                    Log.Warning(typeof(T), "Failed to load settings from resources, using defaults");
            }

            // Returns null when nothing was found or the loaded object is not a T.
            return loaded as T;
        }

        protected ModScriptableAsset()
        {
        }
        private static T instance = default(T);
    }
}

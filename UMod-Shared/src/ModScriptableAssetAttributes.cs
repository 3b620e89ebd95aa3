using System;




namespace UMod.Shared
{
    /// <summary>
    /// Overrides the folder a scriptable asset is stored in
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ModScriptableAssetLocationAttribute : Attribute
    {
        /// <summary>
        /// Stores the folder path that is combined with the asset name, for example
        /// "Assets/Resources/Settings".
        /// </summary>
        private string location = "";

        /// <summary>
        /// AllowMultiple is false, so a class has at most one location; AssetLocation reads the
        /// first match.
        /// </summary>
        public ModScriptableAssetLocationAttribute(string location)
        {
            this.location = location;
        }

        public string Location { get { return location; } }
    }

    /// <summary>
    /// Overrides the file name a scriptable asset is stored under
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ModScriptableAssetNameAttribute : Attribute
    {
        /// <summary>
        /// Stores the file name without the extension; ".asset" is appended by AssetName.
        /// </summary>
        private string name = "";

        public ModScriptableAssetNameAttribute(string name)
        {
            this.name = name;
        }

        public string Name { get { return name; } }
    }
}

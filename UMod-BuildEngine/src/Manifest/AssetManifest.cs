using System.IO;
using UMod.Shared;

namespace UMod.BuildEngine.Manifest
{
    /// <summary>
    /// Contains a list of entries of data comitted to the asset-bundle during the build process
    /// </summary>
    public sealed class AssetManifest : IModSerialize
    {
        public void OnModSerialize(BinaryWriter stream)
        {
        }

        public void OnModDeserialize(BinaryReader stream)
        {
        }
    }

    /// <summary>
    /// Records a Unity object path and it depenancies
    /// </summary>
    public sealed class AssetManifestDependancy : IModSerialize
    {
        public void OnModSerialize(BinaryWriter stream)
        {
        }

        public void OnModDeserialize(BinaryReader stream)
        {
        }
    }

    /// <summary>
    /// Contains information regarding an asset that is build to the mod
    /// </summary>
    public sealed class AssetManifestEntry : IModSerialize
    {
        string assetName = "";
        string assetRelativePath = "";

        /// <summary>
        /// The write order must match the read order below: name first, then relative path.
        /// </summary>
        public void OnModSerialize(BinaryWriter stream)
        {
            stream.Write(assetName);
            stream.Write(assetRelativePath);
        }

        public void OnModDeserialize(BinaryReader stream)
        {
            assetName = stream.ReadString();
            assetRelativePath = stream.ReadString();
        }
    }
}

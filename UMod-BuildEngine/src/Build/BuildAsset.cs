using System.IO;
using UnityEditor;

namespace UMod.BuildEngine.Build
{
    /// <summary>
    /// Represents an asset with a path that will be built into a unity package
    /// </summary>
    public sealed class BuildAsset
    {
        public string Name { get { return name; } }
        public string Extension { get { return extension; } }
        public string FullPath { get { return fullPath; } }
        public string RelativePath { get { return relativePath; } }

        public bool IsModified { get { return isModified; } }
        public bool IsCreated { get { return isCreated; } }

        string name = "";
        string extension = "";
        string fullPath = "";
        string relativePath = "";

        bool isModified = false;
        bool isCreated = false;

        /// <summary>
        /// Create a new build asset with a path that relates to the project base.
        /// </summary>
        public BuildAsset(string fullPath)
        {
            // Backslashes are turned into forward slashes before the parts are taken, so the
            // stored paths use one separator.
            fullPath = fullPath.Replace('\\', '/');

            name = Path.GetFileNameWithoutExtension(fullPath);
            extension = Path.GetExtension(fullPath);
            this.fullPath = fullPath;
            // The relative path is measured from the project folder, as the editor's asset paths
            // are.
            this.relativePath = FileUtil.GetProjectRelativePath(fullPath);
        }

        /// <summary>
        /// Copies the path parts only; the modified and created flags start false.
        /// </summary>
        public BuildAsset(BuildAsset other)
        {
            name = other.name;
            extension = other.extension;
            fullPath = other.fullPath;
            relativePath = other.relativePath;
        }

        /// <summary>
        /// Modified assets are restored from the backup folder during cleanup.
        /// </summary>
        public void MarkAsModified()
        {
            isModified = true;
        }

        /// <summary>
        /// Created assets are deleted during cleanup; when an asset has both flags, restoring takes
        /// priority.
        /// </summary>
        public void MarkAsCreated()
        {
            isCreated = true;
        }

        /// <summary>
        /// Debug output
        /// </summary>
        public override string ToString()
        {
            return string.Format("Name = {0}, Extension = {1}, FullPath = {2}, RelativePath = {3}",
                name, extension, fullPath, relativePath);
        }
    }
}

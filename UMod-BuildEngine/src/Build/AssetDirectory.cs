using System.Collections.Generic;
using System.IO;
using UMod.Shared.Editor;

namespace UMod.BuildEngine.Build
{
    /// <summary>
    /// Represents a directory containing build assets
    /// </summary>
    internal sealed class AssetDirectory
    {
        public string FullPath { get { return directory.FullName; } }

        DirectoryInfo directory = null;
        List<FileInfo> files = new List<FileInfo>();

        internal AssetDirectory(DirectoryInfo directory)
        {
            this.directory = directory;

            // The directory is created as soon as this object is built, even if no file is ever
            // added.
            if(!this.directory.Exists)
                this.directory.Create();
        }

        /// <summary>
        /// Create a new file in the directory with the given filename
        /// </summary>
        public FileInfo CreateAssetFile(string filename)
        {
            string fullPath = Path.Combine(directory.FullName, filename);

            // Only a path is returned; the caller writes the file, and it is tracked for Clean
            // even if never written.
            FileInfo info = new FileInfo(fullPath);
            files.Add(info);
            return info;
        }

        /// <summary>
        /// Clean all files that were saved through this interface
        /// </summary>
        public void Clean()
        {
            directory.Refresh();
            foreach (var info in files)
            {
                FileSystemUtil.SafeDeleteFile(info, deleteReadOnlyFile: true);
            }

            // Destroy the folder
            FileSystemUtil.SafeDeleteFolder(directory, reccursive: true, deleteReadOnlyFiles: true);

            // Meta clean up
            FileSystemUtil.SafeDeleteFile(new FileInfo(directory + ".meta"), deleteReadOnlyFile: true);
        }
    }
}

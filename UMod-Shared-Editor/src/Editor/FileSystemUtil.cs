using System;
using System.IO;
using UnityEngine;

namespace UMod.Shared.Editor {
    
    //contains a number of helpful tools for file operations
    public static class FileSystemUtil {
        public static char windowsPathSeparator = '\\';
        public static char unixPathSeparator = '/';

        /// <summary>
        /// Safely deletes a folder if it exists
        /// </summary>
        /// <param name="directory">the folder that will be deleted</param>
        /// <param name="reccursive">true if all child entries should be deleted</param>
        /// <param name="deleteReadOnlyFiles">true if read only files should be deleted</param>
        public static void SafeDeleteFolder(DirectoryInfo directory, bool reccursive = true, bool deleteReadOnlyFiles = true) {
            // Missing or null folders are ignored so callers can delete without checking first.
            if(directory == null) return;
            // Exists is cached by the DirectoryInfo; a folder created after it was first read
            // would otherwise look missing and never be deleted.
            directory.Refresh();
            if(!directory.Exists) return;

            // Children are emptied before the folder itself, because Directory.Delete without
            // recursion fails on a non-empty folder.
            if(reccursive) {
                foreach (var folder in directory.GetDirectories()) {
                    SafeDeleteFolder(folder, reccursive, deleteReadOnlyFiles);
                }
            }

            foreach(var file in directory.GetFiles()) {
                SafeDeleteFile(file, deleteReadOnlyFiles);
            }

            try {
                // Failures here are swallowed, e.g. when a locked file was left behind, so the
                // folder can silently survive.
                directory.Delete();
            } catch { }
        }

        /// <summary>
        /// Safely deletes a file if it exists
        /// </summary>
        /// <param name="file">the file to be deleted</param>
        /// <param name="deleteReadOnlyFile">if true readonly files will be deleted</param>
        public static bool SafeDeleteFile(FileInfo file, bool deleteReadOnlyFile = true) {
            if(file == null) return false;
            if(!file.Exists) return false;

            // Read-only files make Delete throw, so the flag is cleared first when allowed.
            if(deleteReadOnlyFile) {
                if(file.IsReadOnly) {
                    file.IsReadOnly = false;
                }
            }

            // Returns false instead of throwing when the file is in use or access is denied.
            try {
                file.Delete();
            } catch {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Saftey copies a folder if it exists
        /// </summary>
        /// <param name="directory">the folder thats being copied</param>
        /// <param name="to">the target folder to copy the folder to</param>
        /// <param name="OnCopyFile">called when a file is copied</param>
        /// <param name="reccursive">if true all child folders will be copied</param>
        /// <param name="overwrite">if true existing files will be replaced</param>
        /// <param name="copyReadOnlyFiles">if false readonly files will not be copied</param>
        public static void SafeCopyDirectory(DirectoryInfo directory, DirectoryInfo to, Action<FileInfo> OnCopyFile = null, bool reccursive = true, bool overwrite = true, bool copyReadOnlyFiles = true) {
            if(directory == null || to == null) return;
            if(!directory.Exists) return;
            // The target is created on demand; each subfolder gets a matching subdirectory before
            // its contents are copied into it.
            if(!to.Exists) to.Create();

            if(reccursive) {

                //copy sub folders into the target
                foreach(var folder in directory.GetDirectories()) {
                    var newDirectory = to.CreateSubdirectory(folder.Name);
                    SafeCopyDirectory(folder, newDirectory, OnCopyFile, reccursive, overwrite, copyReadOnlyFiles);
                }

            }

            //copy all files into the target
            foreach(var file in directory.GetFiles()) {
                string newFilePath = Path.Combine(to.FullName, file.Name);

                // OnCopyFile receives the source file, not the new copy, and only for files that
                // were actually copied.
                bool copied = SafeCopyFile(file, newFilePath, overwrite, copyReadOnlyFiles);
                if(copied) {
                    if(OnCopyFile != null) OnCopyFile(file);
                }
            }

        }

        /// <summary>
        /// Safety copies a file into a new destination, returns false if file copy fails
        /// </summary>
        /// <param name="file">the file that is being copied</param>
        /// <param name="destination">the new destination of the file</param>
        /// <param name="overwrite">if true previously file will be overwritten</param>
        /// <param name="copyReadOnlyFile">if false readonly file will not be copied</param>
        public static bool SafeCopyFile(FileInfo file, string destination, bool overwrite = true, bool copyReadOnlyFile = true) {
            if(file == null) return false;
            if(!file.Exists) return false;

            try {

                // Read-only sources are skipped only when copyReadOnlyFile is false; the copy
                // itself keeps the source attributes.
                if(file.IsReadOnly)
                    if(!copyReadOnlyFile) return false;

                file.CopyTo(destination, overwrite);
            } catch {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the number of files in a directory, if reccursive all subdirectories will also be evaluated for file coutns
        /// </summary>
        /// <param name="directory">the directory to evaluate</param>
        /// <param name="reccursive">should evaluate the directory reccursively</param>
        /// <returns></returns>
        public static int GetFileCount(DirectoryInfo directory, bool reccursive = true) {
            // Null or missing folders count as zero files; with reccursive the count covers the
            // whole tree.
            if(directory == null) return 0;
            if(!directory.Exists) return 0;

            int count = 0;

            if(reccursive) {
                foreach(var folder in directory.GetDirectories()) {
                    count += GetFileCount(folder, reccursive);
                }
            }

            //get all files in root directory
            foreach(var file in directory.GetFiles()) {
                count++;
            }
            return count;
        }

        /// <summary>
        /// Checks if a directory is somehwere inside the asset directory
        /// </summary>
        /// <param name="child"></param>
        /// <returns></returns>
        public static bool IsSubDirectoryOfAssets(DirectoryInfo child) {
            var assets = new DirectoryInfo(Application.dataPath);
            return IsSubDirectoryOf(assets, child);
        }

        /// <summary>
        /// Returns true if the child directory is somewhere within the root directory
        /// </summary>
        /// <param name="root"></param>
        /// <param name="child"></param>
        /// <returns></returns>
        public static bool IsSubDirectoryOf(DirectoryInfo root, DirectoryInfo child) {
            if(root == null || child == null) return false;

            // Both paths are normalised to forward slashes without a trailing slash so their
            // FullName strings can be compared directly.
            root = NormalizeDirectory(root);
            child = NormalizeDirectory(child);

            DirectoryInfo parent = child;
            // Walks up from child until a parent matches root; the same folder as root is not a
            // subdirectory of itself. The comparison is case sensitive.
            while(parent != null) {
                if(parent.Parent != null) {
                    if(parent.Parent.FullName == root.FullName){
                        break;
                    }
                }

                parent = parent.Parent;
            }

            // A non-null parent means the loop broke on a match; reaching the top of the tree
            // leaves it null.
            return parent != null;
        }

        /// <summary>
        /// Checks if the given directory path has a given subpath name
        /// </summary>
        /// <param name="info"></param>
        /// <param name="directoryName"></param>
        /// <returns></returns>
        public static bool IsDirectoryNameInPath(FileInfo info, string directoryName) {
            if(info == null) return false;
            var directory = info.Directory;

            return IsDirectoryNameInPath(directory, directoryName);
        }

        /// <summary>
        /// Checks if the given directory path has a given subpath name
        /// </summary>
        /// <param name="path"></param>
        /// <param name="directoryName"></param>
        /// <returns></returns>
        public static bool IsDirectoryNameInPath(DirectoryInfo path, string directoryName) {
            if(path == null) return false;
            // Names are compared in upper case, so "Editor" and "EDITOR" match; directoryName must
            // not be null.
            directoryName = directoryName.ToUpperInvariant();

            DirectoryInfo parent = path;
            while (parent != null){
                // The drive or file system root has no parent and is never matched, only named
                // folders below it.
                if(parent.Parent != null) {
                    string name = parent.Name.ToUpperInvariant();

                    if(string.Compare(name, directoryName) == 0) {
                        return true;
                    }
                }

                parent = parent.Parent;
            }
        
            return false;
        }

        //checks if file a and b are the same file
        public static bool CheckFileEquality(FileInfo a, FileInfo b) {
            if(a == null || b == null) return false;

            a = NormalizeFile(a);
            b = NormalizeFile(b);

            // Comparison ignores case, e.g. "C:/A/b.txt" equals "c:/a/B.TXT", even on case
            // sensitive file systems.
            string fullNameA = a.FullName.ToUpperInvariant();
            string fullNameB = b.FullName.ToUpperInvariant();
            return string.Compare(fullNameA, fullNameB) == 0;
        }

        //checks if directory a and b are the same directory
        public static bool CheckDirectoryEquality(DirectoryInfo a, DirectoryInfo b) {
            if(a == null || b == null) return false;

            a = NormalizeDirectory(a);
            b = NormalizeDirectory(b);

            string fullNameA = a.FullName.ToUpperInvariant();
            string fullNameB = b.FullName.ToUpperInvariant();
            return string.Compare(fullNameA, fullNameB) == 0;
        }

        /// <summary>
        /// Formats a file path with unified path separators
        /// </summary>
        /// <param name="info"></param>
        public static FileInfo NormalizeFile(FileInfo info) {
            if(info == null) return null;
            string path = info.FullName;
            if(string.IsNullOrEmpty(path)) return info;

            // Backslashes become forward slashes so paths written with either separator compare
            // equal.
            path = path.Replace(windowsPathSeparator, unixPathSeparator);

            return new FileInfo(path);
        }

        /// <summary>
        /// Formats a directory path with unified path separators
        /// </summary>
        /// <param name="info"></param>
        public static DirectoryInfo NormalizeDirectory(DirectoryInfo info) {
            if(info == null) return null;
            string path = info.FullName;
            if(string.IsNullOrEmpty(path)) return info;

            path = path.Replace(windowsPathSeparator, unixPathSeparator);
            // A trailing slash is removed so "C:/Data/" and "C:/Data" give the same FullName.
            path = path.TrimEnd(unixPathSeparator);

            return new DirectoryInfo(path);
        }
    }
}

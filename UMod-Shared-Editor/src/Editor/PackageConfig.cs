/*
 * Describes one optional package: a name, a description, the Assets-relative path of its package
 * file, and paths under the project's Assets folder whose presence marks it as installed. Status
 * comes from counting how many of those paths exist. Installing imports the package file through
 * the AssetDatabase without showing the import dialog.
 */
using System;
using System.IO;
using UnityEditor;
using UnityEngine;

namespace UMod.Shared.Editor {

    public enum PackageInstallStatus {
        NotInstalled, Installed, PartiallyInstalled
    }

    [Serializable]
    public sealed class PackageConfig {
        [SerializeField] private string packageName = "";
        [SerializeField] private string packageDescription = "";
        [SerializeField] private string packageLocation = "";

        [SerializeField] private string[] packageInstallPaths = new string[0];

        public string PackageName => packageName;
        public string PackageDescription => packageDescription;
        public string PackageLocation => packageLocation;

        public PackageInstallStatus GetInstallStatus() {
            int installedCount = 0;
            foreach(var installPath in packageInstallPaths) if(IsInstalled(installPath)) installedCount++;
            // An empty install path list gives 0 == 0, so such a package always reports Installed.
            if(installedCount == packageInstallPaths.Length) return PackageInstallStatus.Installed;
            else if(installedCount > 0) return PackageInstallStatus.PartiallyInstalled;
            else return PackageInstallStatus.NotInstalled;
        }

        public bool IsInstalled(string installPath) {
            if(string.IsNullOrEmpty(installPath)) return false;
            // A file or a folder at the path counts; only existence is checked, not contents.
            var combined = Path.Combine(Application.dataPath, installPath);
            if(File.Exists(combined)) return true;
            if(Directory.Exists(combined)) return true;
            return false;
        }

        public void InstallPackage() {
            // A partially installed package is not skipped; its whole package file is imported
            // again.
            if(GetInstallStatus() == PackageInstallStatus.Installed) return;
            if(string.IsNullOrEmpty(packageLocation)) {
                Log.Error(this, "Package '", packageName, "' cannot be installed because it has not been configured correctly");
                return;
            }

            AssetDatabase.ImportPackage("Assets/" + packageLocation, false);
        }

    }
}

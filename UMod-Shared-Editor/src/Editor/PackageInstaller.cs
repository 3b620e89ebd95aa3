/*
 * Keeps a list of PackageConfig entries in a ScriptableObject asset and exposes it through static
 * members backed by one loaded instance. LoadConfiguration has to be called first. Until then, or
 * if the asset failed to load, every query reports no packages, a count of zero or NotInstalled,
 * and InstallPackage returns false. Packages are looked up by exact name, and the first match
 * wins.
 */
using UnityEditor;
using UnityEngine;

namespace UMod.Shared.Editor {
    public sealed class PackageInstaller : ScriptableObject {
        public PackageConfig[] packages;
        /// <summary>
        /// Each LoadConfiguration call replaces this, with null when the asset cannot be loaded.
        /// </summary>
        private static PackageInstaller installer = null;

        public static bool HasPackages {
            get {
                if(installer == null) return false;
                return installer.packages.Length > 0;
            }
        }

        public static int PackageCount {
            get {
                if(installer == null) return 0;
                return installer.packages.Length;
            }
        }

        public static int InstalledPackageCount {
            get {
                if(installer == null) return 0;
                int count = 0;
                // Partially installed packages are not counted.
                foreach(var package in installer.packages) if(package.GetInstallStatus() == PackageInstallStatus.Installed) count++;
                return count;
            }
        }

        public static PackageConfig[] Packages {
            get {
                if(installer == null) return new PackageConfig[0];
                return installer.packages;
            }
        }

        //loads the installer settings
        public static void LoadConfiguration(string assetPath) {
            installer = AssetDatabase.LoadAssetAtPath(assetPath, typeof(PackageInstaller)) as PackageInstaller;
            if(installer == null) {
                Log.Warning(typeof(PackageInstaller), string.Format("The package configuration at '{0}' is either missing or invalid. Add-on packages will not be available!", assetPath));
            }
        }

        //gets the install status of a package
        public static PackageInstallStatus GetPackageInstalledStatus(string name) {
            if(installer == null) return PackageInstallStatus.NotInstalled;

            foreach(var package in installer.packages) {
                if(package.PackageName == name) {
                    return package.GetInstallStatus();
                }
            }

            return PackageInstallStatus.NotInstalled;
        }

        public static bool InstallPackage(string name) {
            // True means the package was already installed or a matching entry was asked to
            // install itself. It does not report whether the import went through.
            if(GetPackageInstalledStatus(name) == PackageInstallStatus.Installed) return true;
            if(installer == null) return false;
            foreach(var package in installer.packages) {
                if(package.PackageName == name) {
                    package.InstallPackage();
                    return true;
                }
            }
            return false;
        }
    }
}

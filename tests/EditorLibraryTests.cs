/*
 * Tests editor-side helpers one area at a time: export profiles and their validation, saving
 * export settings, add-on package install status, icon loading, editor coroutines, and the console
 * and inspector helpers. The coroutine test drives EditorApplication.update by hand with Pump. The
 * package test builds a real gzip tar with WritePackage and WriteTarEntry and fills private
 * configuration fields through Package. Static state such as IconManager.IconDirectory,
 * EditorCoroutine.onExceptionRaised and running coroutines is reset by the tests that change it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using UMod.Shared;
using UMod.Shared.Editor;
using UnityEditor;
using UnityEngine;
using Xunit;

namespace UMod.Tests
{
    public class EditorLibraryTests
    {
        [Fact]
        public void ExportProfilesAreCreatedSelectedAndDeduplicated()
        {
            var settings = ScriptableObject.CreateInstance<ExportSettings>();
            Assert.Null(settings.ActiveExportProfile);
            Assert.False(settings.ValidateRequiredValues());

            ExportProfileSettings a = settings.CreateNewExportProfile();
            ExportProfileSettings b = settings.CreateNewExportProfile();
            // Passing false leaves b as the active profile, as the check below shows; a and c
            // share a name exactly, while b differs only in case.
            ExportProfileSettings c = settings.CreateNewExportProfile(false);
            a.modName = c.modName = "Tank";
            b.modName = "tank";
            Assert.Same(b, settings.ActiveExportProfile);

            // Only c is dropped, so names are compared with case, and the active profile moves
            // from b to the first one, a.
            settings.RemoveDuplicateProfiles();
            Assert.Equal(new[] { a, b }, settings.exportProfiles);
            Assert.Same(a, settings.ActiveExportProfile);

            settings.DeleteExportProfile(0);
            Assert.Same(b, settings.ActiveExportProfile);
        }

        [Fact]
        public void ExportSettingsValidateTheActiveProfileAndExecutable()
        {
            using (var project = new TestProject())
            {
                Directory.CreateDirectory("Elsewhere");
                Directory.CreateDirectory("AssetsBackup/Tanks");
                var settings = ScriptableObject.CreateInstance<ExportSettings>();
                ExportProfileSettings profile = settings.CreateNewExportProfile();
                profile.modName = "MyMod";
                profile.modAssetPath = "Assets/MyMod";
                Assert.True(settings.ValidateRequiredValues());

                // "AssetsBackup/Tanks" starts with the text "Assets" but is not inside the Assets
                // folder, so it is expected to fail along with a missing folder, a folder outside
                // Assets and an empty path.
                foreach (string path in new[] { "Assets/Missing", "Elsewhere", "AssetsBackup/Tanks", "" })
                {
                    profile.modAssetPath = path;
                    Assert.False(settings.ValidateRequiredValues(), path);
                }
                profile.modAssetPath = "Assets";
                // A two-part version is rejected; the next case restores three parts but clears
                // the name.
                profile.modVersion = "1.0";
                Assert.False(settings.ValidateRequiredValues());
                profile.modVersion = "1.0.0";
                profile.modName = "";
                Assert.False(settings.ValidateRequiredValues());

                Assert.False(settings.ValidateExecutable());
                // Validation needs an existing executable file and a non-empty command line token.
                settings.commandLineExecutable = project.Write("Game.exe", "");
                Assert.True(settings.ValidateExecutable());
                settings.commandLineToken = "";
                Assert.False(settings.ValidateExecutable());
            }
        }

        [Fact]
        public void SavedExportSettingsAreLoadedFromResources()
        {
            using (new TestProject())
            {
                // The settings returned here are not yet an asset; after Save the file exists and
                // a second call hands back the same instance.
                ExportSettings settings = ExportSettings.ActiveAsset(true);
                Assert.False(AssetDatabase.Contains(settings));
                settings.CreateNewExportProfile().modName = "Saved";

                settings.Save();

                Assert.True(File.Exists(settings.AssetLocation));
                Assert.Same(settings, ExportSettings.ActiveAsset(true));
            }
        }

        [Fact]
        public void AddOnPackagesReportTheirStatusAndInstall()
        {
            using (var project = new TestProject())
            {
                // Warning level is needed so the warning about the missing configuration below
                // reaches Debug.entries.
                Log.SetLogMode(LogLevel.Warnings);
                var installer = ScriptableObject.CreateInstance<PackageInstaller>();
                installer.packages = new[] { Package("Addon", "Packages/Addon.unitypackage", "Addon/A.txt", "Addon/B.txt") };
                AssetDatabase.CreateAsset(installer, "Assets/Editor/Packages.asset");
                // The configured location omits the leading Assets folder, yet the package is
                // written under Assets/Packages, where the installer is expected to find it.
                WritePackage(project.Root + "/Assets/Packages/Addon.unitypackage", "Assets/Addon/A.txt", "Assets/Addon/B.txt");

                PackageInstaller.LoadConfiguration("Assets/Editor/Packages.asset");
                Assert.Equal(PackageInstallStatus.NotInstalled, PackageInstaller.GetPackageInstalledStatus("Addon"));
                // With one of the two install paths present, the package counts as partially
                // installed.
                project.Write("Assets/Addon/A.txt", "old");
                Assert.Equal(PackageInstallStatus.PartiallyInstalled, PackageInstaller.GetPackageInstalledStatus("Addon"));
                Assert.False(PackageInstaller.InstallPackage("Other"));

                Assert.True(PackageInstaller.InstallPackage("Addon"));
                Assert.Equal(PackageInstallStatus.Installed, PackageInstaller.GetPackageInstalledStatus("Addon"));
                // Each packed file holds its own project path, so this content shows B.txt came
                // from the package.
                Assert.Equal("Assets/Addon/B.txt", File.ReadAllText("Assets/Addon/B.txt"));
                Assert.Equal(1, PackageInstaller.InstalledPackageCount);

                // Loading a missing configuration logs a warning naming the path and forgets the
                // packages, so status and count reset even though the files remain.
                PackageInstaller.LoadConfiguration("Assets/Editor/Missing.asset");
                Assert.Contains(Debug.entries, line => line.StartsWith("Warning:") && line.Contains("Assets/Editor/Missing.asset"));
                Assert.Equal(PackageInstallStatus.NotInstalled, PackageInstaller.GetPackageInstalledStatus("Addon"));
                Assert.Equal(0, PackageInstaller.InstalledPackageCount);
            }
        }

        [Fact]
        public void IconsAreLoadedAndCachedOrCheckered()
        {
            using (new TestProject())
            {
                IconManager.Refresh();
                IconManager.IconDirectory = "Assets/Icons";
                var icon = new Texture2D(2, 2);
                AssetDatabase.CreateAsset(icon, "Assets/Icons/play.png");

                Assert.Same(icon, IconManager.Load("play.png"));
                // A second asset at the same path does not replace the icon that the first Load
                // cached.
                AssetDatabase.CreateAsset(new Texture2D(2, 2), "Assets/Icons/play.png");
                Assert.Same(icon, IconManager.Load("play.png"));

                // A missing icon becomes an 8 by 8 checkerboard of magenta and black. Which colour
                // sits at (0, 0) is left open, so the loop checks parity instead: pixel (3, 4) has
                // x + y = 7, odd, and must match pixel (1, 0).
                Texture2D missing = IconManager.Load("stop.png");
                Assert.Equal(8, missing.width);
                Assert.Equal(8, missing.height);
                var colours = new[] { missing.GetPixel(0, 0), missing.GetPixel(1, 0) };
                Assert.Contains(Color.magenta, colours);
                Assert.Contains(Color.black, colours);
                for (int x = 0; x < 8; x++)
                    for (int y = 0; y < 8; y++)
                        Assert.Equal(colours[(x + y) % 2], missing.GetPixel(x, y));
                IconManager.IconDirectory = "";
            }
        }

        [Fact]
        public void EditorCoroutinesStepOncePerEditorUpdate()
        {
            var steps = new List<string>();
            Exception raised = null;
            EditorCoroutine.onExceptionRaised = e => raised = e;
            try
            {
                EditorCoroutine.Run(Routine(steps, "a", 2), () => steps.Add("a done"));
                EditorCoroutine.Run(Routine(steps, "b", 1), () => steps.Add("b done"));
                // The expected order shows one step per update, taking the most recently started
                // coroutine first. That is b0, then b finishing with its callback, then a0, a1 and
                // a finishing: five updates. Afterwards nothing is left hooked to update.
                Pump(5);
                Assert.Equal(new[] { "b0", "b done", "a0", "a1", "a done" }, steps);
                Assert.Null(EditorApplication.update);

                EditorCoroutine.Run(Failing(), () => steps.Add("failed done"));
                Pump(1);
                // The exception surfaces through onExceptionRaised rather than out of Pump, and
                // "failed done" is never added: steps held five entries, so Skip(5) below would
                // otherwise start with it.
                Assert.IsType<InvalidOperationException>(raised);

                // RunImmediate runs the routine to its end at once, with no updates pumped.
                EditorCoroutine.RunImmediate(Routine(steps, "c", 2));
                Assert.Equal(new[] { "c0", "c1" }, steps.Skip(5));

                EditorCoroutine.Run(Routine(steps, "d", 3), () => steps.Add("d done"));
                Pump(1);
                // Cancelling after d0 drops d's remaining steps and its completion callback.
                EditorCoroutine.CancelAll();
                Pump(3);
                Assert.Equal(new[] { "c0", "c1", "d0" }, steps.Skip(5));

                // Starting f from e's completion callback works: e0, e's finish, f0 and f's finish
                // take four updates and follow c0, c1 and d0, hence Skip(8).
                EditorCoroutine.Run(Routine(steps, "e", 1), () => { steps.Add("e done"); EditorCoroutine.Run(Routine(steps, "f", 1), () => steps.Add("f done")); });
                Pump(4);
                Assert.Equal(new[] { "e0", "e done", "f0", "f done" }, steps.Skip(8));
            }
            finally
            {
                EditorCoroutine.CancelAll();
                EditorCoroutine.onExceptionRaised = null;
            }
        }

        [Fact]
        public void EditorHelperClearsTheConsoleAndLocksTheInspector()
        {
            Debug.Log("something");
            EditorHelper.ClearEditorConsole();
            // Clearing the console empties the recorded log; toggling the inspector lock
            // afterwards must log nothing.
            Assert.Empty(Debug.entries);

            EditorHelper.IsInspectorLocked = true;
            Assert.True(EditorHelper.IsInspectorLocked);
            EditorHelper.IsInspectorLocked = false;
            Assert.False(EditorHelper.IsInspectorLocked);
            Assert.Empty(Debug.entries);
        }

        /// <summary>
        /// Fills a PackageConfig by setting its non-public packageName, packageLocation and
        /// packageInstallPaths fields through reflection.
        /// </summary>
        static PackageConfig Package(string name, string location, params string[] installPaths)
        {
            var config = new PackageConfig();
            foreach (var field in new Dictionary<string, object> { { "packageName", name }, { "packageLocation", location }, { "packageInstallPaths", installPaths } })
                typeof(PackageConfig).GetField(field.Key, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(config, field.Value);
            return config;
        }

        /// <summary>
        /// A .unitypackage: a gzip tar of &lt;guid&gt;/pathname and &lt;guid&gt;/asset per file,
        /// each file holding its own project path as content.
        /// </summary>
        static void WritePackage(string file, params string[] assetPaths)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var tar = new GZipStream(File.Create(file), CompressionMode.Compress))
            {
                foreach (string path in assetPaths)
                {
                    string guid = Guid.NewGuid().ToString("N");
                    WriteTarEntry(tar, guid + "/pathname", Encoding.UTF8.GetBytes(path + "\n"));
                    WriteTarEntry(tar, guid + "/asset", Encoding.UTF8.GetBytes(path));
                }
                // Two zero-filled 512-byte blocks mark the end of the tar archive.
                tar.Write(new byte[1024], 0, 1024);
            }
        }

        /// <summary>
        /// Writes one tar entry: a 512-byte header with the name at offset 0, the size at offset
        /// 124 as 11 octal digits, and type flag '0' for a regular file at offset 156. The data
        /// follows, padded with zeros to a multiple of 512. For 20 bytes the size reads 00000000024
        /// and 492 padding bytes follow; for 512 bytes the outer % 512 makes the padding zero.
        /// </summary>
        static void WriteTarEntry(Stream tar, string name, byte[] data)
        {
            var header = new byte[512];
            Encoding.ASCII.GetBytes(name).CopyTo(header, 0);
            Encoding.ASCII.GetBytes(Convert.ToString(data.Length, 8).PadLeft(11, '0')).CopyTo(header, 124);
            header[156] = (byte)'0';
            tar.Write(header, 0, 512);
            tar.Write(data, 0, data.Length);
            tar.Write(new byte[(512 - data.Length % 512) % 512], 0, (512 - data.Length % 512) % 512);
        }

        /// <summary>
        /// Adds the name plus the index and yields once per step, so a count of n takes n updates
        /// plus one more to finish.
        /// </summary>
        static IEnumerator Routine(List<string> steps, string name, int count)
        {
            for (int i = 0; i < count; i++)
            {
                steps.Add(name + i);
                yield return null;
            }
        }

        /// <summary>
        /// Because this is an iterator, calling Failing throws nothing; the exception comes from
        /// the first MoveNext, inside the coroutine runner.
        /// </summary>
        static IEnumerator Failing(bool fail = true)
        {
            if (fail)
                throw new InvalidOperationException("step failed");
            yield break;
        }

        /// <summary>
        /// The null check makes an update with no subscribers a no-op.
        /// </summary>
        static void Pump(int times)
        {
            for (int i = 0; i < times; i++)
                EditorApplication.update?.Invoke();
        }
    }
}

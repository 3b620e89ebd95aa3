/*
 * Exercises the mod build engine end to end: each test fills a temporary project's mod folder,
 * runs a build, and reads back the written mod files, the build log or the Unity console entries.
 * The nested processors are never registered by hand; the tests expect them to run whenever a
 * build meets a file with their attribute's extension. They either record calls in the shared
 * Calls list or edit the project during the build. BuildMod drives BuildEngineService directly,
 * while most tests go through TestProject.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.CSharp;
using UMod.BuildEngine;
using UMod.BuildEngine.Build;
using UMod.BuildEngine.References;
using UMod.BuildEngine.ScriptCompiler.Project;
using UMod.Exceptions;
using UMod.Shared;
using UnityEditor.SceneManagement;
using UnityEngine;
using Xunit;
using OptimizeMode = UMod.BuildEngine.BuildOptimizeMode;

namespace UMod.Tests
{
    public class BuildJobTests
    {
        /// <summary>
        /// Shared by every Recorder and by the event handlers in the priority test, so that test
        /// clears it after writing its files and before building.
        /// </summary>
        internal static readonly List<string> Calls = new List<string>();

        /// <summary>
        /// Declared out of priority order, so the order seen in Calls must come from the engine
        /// sorting by priority. Negative priorities are expected in the BeforeScriptCompile stage
        /// and positive ones in AfterScriptCompile.
        /// </summary>
        [UModBuildProcessor(".h6late", 7)] public sealed class Late7 : Recorder { }
        [UModBuildProcessor(".h6early", -1)] public sealed class EarlyMinus1 : Recorder { }
        [UModBuildProcessor(".h6late", 2)] public sealed class Late2 : Recorder { }
        [UModBuildProcessor(".h6first", -8)] public sealed class FirstMinus8 : Recorder { }

        public abstract class Recorder : BuildProcessor
        {
            public override void ProcessAsset(BuildContext context, BuildAsset asset)
            {
                // Records entries such as "-8:A" for A.h6first, which shows that asset.Name
                // carries no extension.
                Calls.Add(Attribute.Priority + ":" + asset.Name);
            }
        }

        /// <summary>
        /// Changes its asset and creates another one beside it, leaving both out of the bundles.
        /// </summary>
        [UModBuildProcessor(".h6edit", 1)]
        public sealed class EditingProcessor : BuildProcessor
        {
            /// <summary>
            /// Both files must be excluded from the bundles. When Data.h6edit is the mod's only
            /// file, that leaves nothing to build, which is why the first restore test expects a
            /// failure.
            /// </summary>
            public override void ProcessAsset(BuildContext context, BuildAsset asset)
            {
                File.WriteAllText(asset.FullPath, "changed by the build");
                // Marking the asset as modified lets the engine put the original contents back
                // after the build. The restore test checks this through the "Restoring modified
                // asset" log line and a byte-for-byte snapshot.
                asset.MarkAsModified();
                context.BuildAssets.ExcludeAsset(asset);
                File.WriteAllText(asset.FullPath + ".made", "made");
                BuildAsset made = context.BuildAssets.CreateAsset(asset.FullPath + ".made");
                // Marking the asset as created is what the restore test relies on to have the
                // .made file removed again. Without that, the after-build snapshot would hold one
                // extra file.
                made.MarkAsCreated();
                context.BuildAssets.ExcludeAsset(made);
            }
        }

        static string BuildLogText()
        {
            return File.ReadAllText(BuildEngineService.LogLocation);
        }

        /// <summary>
        /// Takes the result from the completion callback and returns it at once. It relies on the
        /// callback having run before service.BuildMod returns; otherwise it returns null. Version
        /// 1.2.3 here is what the reference tests read back as "RefBase 1.2.3".
        /// </summary>
        static BuildCompleteArgs BuildMod(TestProject project, string name, BuildConfig config = null, string description = "", Action<BuildCompleteArgs> then = null)
        {
            BuildCompleteArgs result = null;
            var service = new BuildEngineService { CurrentConfig = config ?? new BuildConfig(LogLevel.Normal, OptimizeMode.BuildTime) };
            service.BuildMod("Assets/MyMod", new BuildOutputInfo(project.Output, name, description, "Tester", new ModVersion(1, 2, 3)),
                (args, path) => { result = args; if (then != null) then(args); });
            return result;
        }

        static BuildConfig WithReferences(params string[] paths)
        {
            return new BuildConfig(LogLevel.Normal, OptimizeMode.BuildTime, referencePaths: paths);
        }

        [Fact]
        public void ReferencedModsAreListedAndChecked()
        {
            using (var project = new TestProject())
            {
                project.Write("Assets/MyMod/Readme.txt", "hello");
                string basePath = Path.Combine(project.Output, "RefBase");
                string missing = Path.Combine(project.Output, "RefMissing");
                // Readme.txt gives the mod some supported content, since a mod with none fails to
                // build.
                Assert.Equal(BuildEndStatus.Success, project.Build(name: "RefBase").Args.ErrorStatus);

                Assert.Equal(BuildEndStatus.Success, project.Build(name: "RefUser", config: WithReferences(basePath)).Args.ErrorStatus);
                // RefUser lists only its direct reference, even though the whole chain must
                // resolve from the built output folders.
                IModNameInfo reference = Assert.Single(project.ReadInfo("RefUser").ReferenceInfo);
                Assert.Equal("RefBase 1.2.3", reference.ModName + " " + reference.ModVersion);
                Assert.Equal(BuildEndStatus.Success, project.Build(name: "RefUser2", config: WithReferences(basePath)).Args.ErrorStatus);
                string[] diamond = { Path.Combine(project.Output, "RefUser"), Path.Combine(project.Output, "RefUser2") };
                // RefDiamond reaches RefBase through both RefUser and RefUser2, and still has to
                // succeed.
                Assert.Equal(BuildEndStatus.Success, project.Build(name: "RefDiamond", config: WithReferences(diamond)).Args.ErrorStatus);

                BuildCompleteArgs failed = project.Build(name: "RefBroken", config: WithReferences(missing)).Args;
                Assert.Equal(BuildEndStatus.Failed, failed.ErrorStatus);
                // A reference path with no mod behind it fails the build, and the message names
                // the path.
                Assert.Contains(missing, failed.ErrorMessage);

                var loadable = new BuildReferences("RefOther", "1.0.0");
                loadable.AddReferenceName("RefUser", "1.2.3");
                Assert.True(loadable.CheckForLoadable());
                // RefOther needs RefUser 1.2.3, which was built above, so it is loadable and not
                // circular.
                Assert.False(loadable.CheckForCircularReference());

                var circular = new BuildReferences("RefBase", "1.2.3");
                circular.AddReferenceName("RefUser", "1.2.3");
                // Circular because the built RefUser itself references RefBase 1.2.3.
                Assert.True(circular.CheckForCircularReference());

                loadable.AddReferenceName("RefUser", "9.9.9");
                Assert.False(loadable.CheckForLoadable());
                // Once a version that was never built is required, the mod is not loadable, and
                // the circular check throws instead of returning false.
                Assert.Throws<ModNotLoadedException>(() => loadable.CheckForCircularReference());
            }
        }

        [Fact]
        public void CustomProcessorsRunByPriorityInBothStagesBetweenTheEvents()
        {
            Action<BuildProcessorStage, BuildContext> before = (stage, context) => Calls.Add("before " + stage);
            Action<BuildProcessorStage, BuildContext> after = (stage, context) => Calls.Add("after " + stage);
            BuildProcessor.beforeRunProcessors += before;
            BuildProcessor.afterRunProcessors += after;
            try
            {
                using (var project = new TestProject())
                {
                    project.Write("Assets/MyMod/Readme.txt", "hello");
                    project.Write("Assets/MyMod/A.h6first", "a");
                    project.Write("Assets/MyMod/B.h6early", "b");
                    project.Write("Assets/MyMod/C.h6late", "c");
                    Calls.Clear();

                    Assert.Equal(BuildEndStatus.Success, project.Build().Args.ErrorStatus);

                    // A.h6first (-8) and B.h6early (-1) run before script compilation. C.h6late
                    // runs after it, once for each processor: priority 2 first, then 7. Each
                    // stage's processors sit between that stage's before and after events.
                    Assert.Equal(new[] {
                        "before BeforeScriptCompile", "-8:A", "-1:B", "after BeforeScriptCompile",
                        "before AfterScriptCompile", "2:C", "7:C", "after AfterScriptCompile" }, Calls);
                }
            }
            finally
            {
                // Removed in finally so a failed assertion does not leave handlers that would add
                // to Calls during later builds.
                BuildProcessor.beforeRunProcessors -= before;
                BuildProcessor.afterRunProcessors -= after;
            }
        }

        [Fact]
        public void OptimizeModeChoosesCompressionAndLogDetailTheConsoleLevel()
        {
            using (var project = new TestProject())
            {
                project.Write("Assets/MyMod/Readme.txt", "hello");
                project.Write("Assets/MyMod/Notes.rtf", "{\\rtf1}");
                foreach (OptimizeMode mode in new[] { OptimizeMode.Debug, OptimizeMode.BuildTime, OptimizeMode.FileSize })
                {
                    // Debug mode is paired with the Errors log level, so one loop checks both
                    // compression and logging.
                    LogLevel level = mode == OptimizeMode.Debug ? LogLevel.Errors : LogLevel.Normal;
                    // Only entries logged after this point are inspected, since the console list
                    // keeps growing across builds.
                    int seen = UnityEngine.Debug.entries.Count;

                    Assert.Equal(BuildEndStatus.Success, project.Build(config: new BuildConfig(level, mode)).Args.ErrorStatus);

                    byte[] bundle = project.ReadResources().ModAssetsBytes;
                    // 0x1F 0x8B is the gzip header. The bundle is expected to be compressed in
                    // every mode except Debug.
                    Assert.Equal(mode != OptimizeMode.Debug, bundle[0] == 0x1F && bundle[1] == 0x8B);
                    // The rtf file is excluded as unsupported. That info message must appear at
                    // Normal level and be suppressed at Errors.
                    Assert.Equal(level == LogLevel.Normal, UnityEngine.Debug.entries.Skip(seen).Any(e => e.Contains("unsupported asset type(s) were excluded")));
                }
            }
        }

        [Fact]
        public void ModFolderIsRestoredAfterASuccessfulAndAFailedBuild()
        {
            using (var project = new TestProject())
            {
                string modFolder = Path.Combine(project.Root, "Assets", "MyMod");
                project.Write("Assets/MyMod/Sub/Data.h6edit", "original data");
                Func<Dictionary<string, string>> snapshot = () => Directory.GetFiles(modFolder, "*", SearchOption.AllDirectories)
                    .ToDictionary(f => f, f => Convert.ToBase64String(File.ReadAllBytes(f)));

                // The first pass fails because the edited asset is the mod's only content and gets
                // excluded. Restoring must still happen, and so must removing the engine's temp
                // folders under persistentDataPath.
                foreach (BuildEndStatus expected in new[] { BuildEndStatus.Failed, BuildEndStatus.Success })
                {
                    var before = snapshot();

                    Assert.Equal(expected, project.Build().Args.ErrorStatus);

                    Assert.Contains("Restoring modified asset: Assets/MyMod/Sub/Data.h6edit", BuildLogText());
                    Assert.Equal(before, snapshot());
                    Assert.Empty(Directory.GetDirectories(Application.persistentDataPath, "UMod.BuildEngine_Temp*"));
                    // Adds supported content so the second pass succeeds. Written after the
                    // checks, so it is already in the next pass's before-snapshot.
                    project.Write("Assets/MyMod/Readme.txt", "hello");
                }
            }
        }

        [Fact]
        public void AModFolderAndAssetsNamedWithSpacesAreRestored()
        {
            using (var project = new TestProject("My Mod"))
            {
                string modFolder = Path.Combine(project.Root, "Assets", "My Mod");
                UnityEditor.AssetDatabase.CreateAsset(new GameObject().AddComponent<Enemy>().gameObject, "Assets/My Mod/Big Crate.prefab");
                var level = EditorSceneManager.NewScene(NewSceneSetup.DefaultGameObjects);
                new GameObject().AddComponent<Enemy>();
                EditorSceneManager.SaveScene(level, "Assets/My Mod/Space Levels/Level Two.unity");
                Func<Dictionary<string, string>> snapshot = () => Directory.GetFiles(modFolder, "*", SearchOption.AllDirectories)
                    .ToDictionary(f => f, f => Convert.ToBase64String(File.ReadAllBytes(f)));
                var before = snapshot();

                Assert.Equal(BuildEndStatus.Success, project.Build("Assets/My Mod").Args.ErrorStatus);

                Assert.Equal(before, snapshot());
                // No folder whose name holds an escaped space may be left anywhere under the
                // project root.
                Assert.Empty(Directory.GetDirectories(project.Root, "*%20*", SearchOption.AllDirectories));
                // The relative path stored in the resources is lower-cased and keeps its space:
                // "Assets/My Mod" gives "assets/my mod".
                Assert.Equal("assets/my mod", project.ReadResources().RelativePath);
            }
        }

        [Fact]
        public void AnIdentifierHandlersBytesBecomeTheModIdentifier()
        {
            using (var project = new TestProject())
            {
                project.Write("Assets/MyMod/Readme.txt", "hello");
                byte[] bytes = Encoding.ASCII.GetBytes("H6-IDENT");
                var service = new BuildEngineService();
                // The handler answers only a request for exactly 8 bytes (the ASCII length of the
                // string) and returns null for any other length. A successful build therefore
                // shows that the engine asked for that length.
                service.OnGenerateModIdentifier += length => length == bytes.Length ? bytes : null;

                Assert.Equal(BuildEndStatus.Success, project.Build(service: service).Args.ErrorStatus);

                Assert.Equal(new ModIdentifier(bytes), project.ReadInfo().GetModUniqueIdentifier());
                var header = new FileHeader();
                using (var reader = new BinaryReader(File.OpenRead(Path.Combine(project.Output, "MyMod", "MyMod_Resources.umod"))))
                    header.OnModDeserialize(reader);
                // The same bytes must reach both the info file and the header of the resources
                // file.
                Assert.Equal(bytes, header.modIdentifier);
            }
        }

        [Fact]
        public void ModAssembliesAreWrittenToAndRemovedFromTheReferenceCache()
        {
            using (var project = new TestProject())
            {
                string dll = Path.Combine(project.Root, "Assets", "MyMod", "H6Tiny.dll");
                CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromSource(
                    new CompilerParameters { OutputAssembly = dll }, "public class H6Tiny { }");
                Assert.Empty(compiled.Errors);
                // A file named .dll that is not a managed image is only logged. The build still
                // succeeds, as the next lines check.
                project.Write("Assets/MyMod/Native.dll", "MZ not a managed image");

                Assert.Equal(BuildEndStatus.Success, project.Build(name: "AsmMod").Args.ErrorStatus);
                Assert.Contains("Failed to add managed assembly 'Assets/MyMod/Native.dll' to the build. Failed to read assembly", BuildLogText());

                string modPath = Path.Combine(project.Output, "AsmMod");
                string cached = Path.Combine(AssemblyReferenceEngine.CacheLocation, "H6Tiny.dll");
                var byPath = new AssemblyReferenceEngine();
                // Only the compiled assembly counts as a reference, and it is tied to the mod that
                // shipped it.
                AssemblyReference reference = Assert.Single(byPath.AddAssemblyReferencesForMod(modPath));
                Assert.Equal("AsmMod 1.2.3", reference.ParentMod.ModName + " " + reference.ParentMod.ModVersion);
                // Asking the same engine again for the same mod by name and version gives null.
                Assert.Null(byPath.AddAssemblyReferencesForMod("AsmMod", "1.2.3"));
                Assert.True(new BuildReferences("AsmUser", "1.0.0").AddReferencePath(modPath));

                var removals = new Action<AssemblyReferenceEngine>[] {
                    e => e.DestroyAssemblyReferences(), e => e.ClearAssemblyReferences(), e => e.Dispose(), e => AssemblyReferenceEngine.ClearCache() };
                foreach (Action<AssemblyReferenceEngine> remove in removals)
                {
                    var engine = new AssemblyReferenceEngine();
                    Assert.Single(engine.AddAssemblyReferencesForMod("AsmMod", "1.2.3"));
                    // Stale contents placed in the cache must be overwritten by the mod's real
                    // assembly when references are generated.
                    File.WriteAllText(cached, "stale assembly of an earlier build");
                    engine.GenerateAssemblyReferences();
                    Assert.Equal(File.ReadAllBytes(dll), File.ReadAllBytes(cached));
                    // Each of the four removal calls must delete the cached file. A fresh engine
                    // per pass keeps one removal from hiding another's failure.
                    remove(engine);
                    Assert.False(File.Exists(cached));
                }
            }
        }

        [Fact]
        public void BuildLogHoldsTheWholeBuildAndItsRealResult()
        {
            using (var project = new TestProject())
            {
                project.Write("Assets/MyMod/Notes.rtf", "{\\rtf1}");
                Assert.Equal(BuildEndStatus.Failed, project.Build().Args.ErrorStatus);
                Assert.Contains("Build Result: Failed", BuildLogText());
                // The log must report the outcome the build really had, with no success line after
                // a failed build.
                Assert.DoesNotContain("Build Result: Success", BuildLogText());

                project.Write("Assets/MyMod/Readme.txt", "hello");
                Assert.Equal(BuildEndStatus.Success, project.Build().Args.ErrorStatus);
                string[] lines = BuildLogText().Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
                Assert.StartsWith("INFO:", lines[0]);
                Assert.Contains("uMod 2.0 Build Engine", lines[0]);
                Assert.Contains("INFO:\tBuild Result: Success", lines);
                // The first line is the engine banner and the last is the inclusive build time, so
                // the log spans the whole build.
                Assert.StartsWith("INFO:\tInclusive build time:", lines.Last());
            }
        }

        [Fact]
        public void ACallbackMayStartTheNextBuild()
        {
            using (var project = new TestProject())
            {
                project.Write("Assets/MyMod/Readme.txt", "hello");
                var results = new List<BuildEndStatus>();

                // ChainA fails on its missing reference, and its callback starts ChainB, whose
                // callback starts ChainC. ChainC's status is added first, inside ChainB's
                // callback, then ChainB's, so results holds [ChainC, ChainB].
                BuildCompleteArgs failed = BuildMod(project, "ChainA", WithReferences(Path.Combine(project.Output, "Nowhere")), then: a =>
                    results.Add(BuildMod(project, "ChainB", then: b =>
                        results.Add(BuildMod(project, "ChainC").ErrorStatus)).ErrorStatus));

                Assert.Equal(BuildEndStatus.Failed, failed.ErrorStatus);
                Assert.Equal(new[] { BuildEndStatus.Success, BuildEndStatus.Success }, results.ToArray());
            }
        }

        [Fact]
        public void ARebuildOverALargerModIsAsLongAsAFreshBuild()
        {
            using (var project = new TestProject())
            {
                Func<string, long> length = file => new FileInfo(Path.Combine(project.Output, "Trunc", file)).Length;
                project.Write("Assets/MyMod/Data.txt", "small");
                Assert.Equal(BuildEndStatus.Success, BuildMod(project, "Trunc").ErrorStatus);
                long infoLength = length("Trunc.umod"), resourcesLength = length("Trunc_Resources.umod");

                // The Guid makes the larger contents differ from any earlier build's.
                project.Write("Assets/MyMod/Data.txt", new string('x', 1000) + Guid.NewGuid());
                Assert.Equal(BuildEndStatus.Success, BuildMod(project, "Trunc", description: new string('d', 500)).ErrorStatus);
                project.Write("Assets/MyMod/Data.txt", "small");
                Assert.Equal(BuildEndStatus.Success, BuildMod(project, "Trunc").ErrorStatus);

                // The third build must match the first in size. This only holds if the files from
                // the larger second build are cut to the new length rather than overwritten in
                // place.
                Assert.Equal(infoLength, length("Trunc.umod"));
                Assert.Equal(resourcesLength, length("Trunc_Resources.umod"));
                // The 500-character description of the second build must not survive into the
                // third, which passes the default "".
                Assert.Equal("", project.ReadInfo("Trunc").ModDescription);
                Assert.Equal(new[] { "Assets/MyMod/Data.txt" }, project.ReadResources("Trunc").AssetPathsMeta);
            }
        }

        [Fact]
        public void AScenesOnlyModHasNoAssetsContent()
        {
            using (var project = new TestProject())
            {
                EditorSceneManager.SaveScene(EditorSceneManager.NewScene(NewSceneSetup.DefaultGameObjects), "Assets/MyMod/Level.unity");

                Assert.Equal(BuildEndStatus.Success, project.Build().Args.ErrorStatus);

                // With only a scene in the mod, the content mask has the Scenes flag alone, and no
                // asset paths are listed.
                Assert.Equal(ModContent.Scenes, project.ReadInfo().GetModContentMask());
                ModResources resources = project.ReadResources();
                Assert.Equal(new[] { "Assets/MyMod/Level.unity" }, resources.ScenePathsMeta);
                Assert.Empty(resources.AssetPathsMeta);
            }
        }

        [Fact]
        public void AProjectMatchingTwoKeywordsIsOneMatch()
        {
            using (var project = new TestProject())
            {
                project.WriteProjectFile();
                // Normal level is set so that a "potential matches" message, if one were logged,
                // would not be filtered out.
                UMod.Shared.Log.SetLogMode(LogLevel.Normal);
                int seen = UnityEngine.Debug.entries.Count;

                ProjectFile found = ProjectLocator.FindProject(project.Root, new[] { "Assembly", "CSharp" }, new string[0]);

                Assert.Equal("Assembly-CSharp.csproj", found.FileName);
                // Assembly-CSharp.csproj matches both keywords, yet counts as a single candidate,
                // so no ambiguity message is logged.
                Assert.DoesNotContain(UnityEngine.Debug.entries.Skip(seen), e => e.Contains("potential matches"));
            }
        }
    }
}

/*
 * Tests script compilation during a mod build. Scripts that the project file lists inside the mod
 * folder are compiled into one assembly entry in the resources. A compile error fails the build,
 * BuildConfig can turn compilation off, a prebuilt DLL is carried as it is, and JavaScript is left
 * out. Each build test writes files into a TestProject, builds, and reads the resources back
 * through Assemblies and TypeNames. The last two tests call ScriptCompilerService, ProjectLocator
 * and MicrosoftCSharpCompiler directly, without a build.
 */
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.CSharp;
using UMod.BuildEngine;
using UMod.BuildEngine.ScriptCompiler;
using UMod.BuildEngine.ScriptCompiler.Build.Driver;
using UMod.BuildEngine.ScriptCompiler.Project;
using UMod.Shared;
using UMod.Shared.Assemblies;
using Xunit;

namespace UMod.Tests
{
    public class ScriptCompileTests
    {
        static AssemblyEntry[] Assemblies(TestProject project)
        {
            return project.ReadResources().Assemblies.Assemblies.ToArray();
        }

        /// <summary>
        /// Sorts the type names, so the assertions do not depend on the order in which the assembly
        /// lists its types.
        /// </summary>
        static string[] TypeNames(AssemblyEntry entry)
        {
            return entry.TypeEntries.Select(t => t.TypeName).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void CompilesModScriptsIntoTheResources()
        {
            using (var project = new TestProject())
            {
                project.Write("Assets/MyMod/Scripts/CompiledMover.cs",
                    "using UnityEngine;\npublic class CompiledMover : MonoBehaviour { public float speed = 1f; }");
                project.Write("Assets/MyMod/CompiledModScript.cs",
                    "using UMod;\npublic class CompiledModScript : ModScriptBehaviour { public override void OnModLoaded() { } }");
                // The project file lists both scripts. The build compiles only the scripts the
                // project file names, as the config test below shows.
                project.WriteProjectFile("Assets/MyMod/Scripts/CompiledMover.cs", "Assets/MyMod/CompiledModScript.cs");

                BuildResult result = project.Build();

                Assert.Equal(BuildEndStatus.Success, result.Args.ErrorStatus);
                AssemblyEntry entry = Assert.Single(Assemblies(project));
                Assert.Equal(new[] { "CompiledModScript", "CompiledMover" }, TypeNames(entry));
                // Loads the emitted bytes and checks that the derived ModScriptBehaviour type
                // really compiled.
                Assembly loaded = Assembly.Load(entry.AssemblyData);
                Assert.True(typeof(ModScriptBehaviour).IsAssignableFrom(loaded.GetType("CompiledModScript")));
                // A successful script compile sets the Scripts bit in the mod's content mask.
                Assert.Equal(ModContent.Scripts, project.ReadInfo().GetModContentMask() & ModContent.Scripts);
            }
        }

        [Fact]
        public void ACompileErrorFailsTheBuildAndIsLogged()
        {
            using (var project = new TestProject())
            {
                // Assigning a string to an int causes compiler error CS0029.
                project.Write("Assets/MyMod/Broken.cs", "public class BrokenScript { int value = \"text\"; }");
                project.WriteProjectFile("Assets/MyMod/Broken.cs");

                BuildResult result = project.Build();

                Assert.Equal(BuildEndStatus.Failed, result.Args.ErrorStatus);
                Assert.Contains("(CS0029)", File.ReadAllText(BuildEngineService.LogLocation));
                // A failed compile leaves no .umod package in the output folder.
                Assert.False(File.Exists(Path.Combine(project.Output, "MyMod", "MyMod.umod")));
            }
        }

        [Fact]
        public void TheConfigChoosesWhichScriptsAreCompiled()
        {
            using (var project = new TestProject())
            {
                project.Write("Assets/MyMod/Data.txt", "data");
                project.Write("Assets/MyMod/ListedScript.cs", "public class ListedScript { }");
                project.Write("Assets/MyMod/UnlistedScript.cs", "public class UnlistedScript { }");
                project.Write("Assets/Other/OutsideScript.cs", "public class OutsideScript { }");
                // The project file lists ListedScript and OutsideScript, which sits outside the
                // mod folder. UnlistedScript is inside the mod folder but not listed.
                project.WriteProjectFile("Assets/MyMod/ListedScript.cs", "Assets/Other/OutsideScript.cs");

                // With compileScripts false, the build succeeds with no assembly entries and no
                // Scripts bit.
                var off = new BuildConfig(LogLevel.Normal, UMod.BuildEngine.BuildOptimizeMode.BuildTime, compileScripts: false);
                Assert.Equal(BuildEndStatus.Success, project.Build(config: off).Args.ErrorStatus);
                Assert.Empty(Assemblies(project));
                Assert.Equal((ModContent)0, project.ReadInfo().GetModContentMask() & ModContent.Scripts);

                Assert.Equal(BuildEndStatus.Success, project.Build().Args.ErrorStatus);
                // The default config compiles only ListedScript. OutsideScript is dropped although
                // it is listed, and UnlistedScript is dropped with a warning that names it.
                Assert.Equal(new[] { "ListedScript" }, TypeNames(Assert.Single(Assemblies(project))));
                Assert.Contains(UnityEngine.Debug.entries, e => e.StartsWith("Warning") && e.Contains("UnlistedScript.cs"));
            }
        }

        [Fact]
        public void APrebuiltAssemblyIsAddedAndJavaScriptIsLeftOut()
        {
            using (var project = new TestProject())
            {
                // Compiles a real DLL with CodeDom into the mod's Plugins folder, so the build
                // finds a ready-made assembly and no project file.
                string dll = Path.Combine(project.Root, "Assets", "MyMod", "Plugins", "Prebuilt.dll");
                Directory.CreateDirectory(Path.GetDirectoryName(dll));
                using (var provider = new CSharpCodeProvider())
                    Assert.False(provider.CompileAssemblyFromSource(new CompilerParameters { OutputAssembly = dll }, "public class PrebuiltThing { }").Errors.HasErrors);
                project.Write("Assets/MyMod/Legacy.js", "var x = 1;");
                project.Write("Assets/MyMod/Data.txt", "data");

                BuildResult result = project.Build();

                Assert.Equal(BuildEndStatus.Success, result.Args.ErrorStatus);
                AssemblyEntry entry = Assert.Single(Assemblies(project));
                Assert.Equal(new[] { "PrebuiltThing" }, TypeNames(entry));
                // The entry holds the DLL's bytes unchanged, not a recompiled copy.
                Assert.Equal(File.ReadAllBytes(dll), entry.AssemblyData);
                // Neither the DLL nor the .js file appears among the asset paths; only Data.txt
                // does.
                Assert.Equal(new[] { "Assets/MyMod/Data.txt" }, project.ReadResources().AssetPathsMeta);
                Assert.Contains("JS script 'Assets/MyMod/Legacy.js' cannot be included", File.ReadAllText(BuildEngineService.LogLocation));
            }
        }

        [Fact]
        public void TheCompilerServiceCompilesOnItsOwn()
        {
            using (var project = new TestProject())
            {
                string script = project.Write("Standalone/StandaloneScript.cs",
                    "using UnityEngine;\npublic class StandaloneScript : MonoBehaviour { }");
                var service = new ScriptCompilerService();

                // The UnityEngine assembly is passed as a reference so that MonoBehaviour
                // resolves.
                Assert.True(service.Compile(new ScriptCompileSource(new[] { script }, new[] { typeof(UnityEngine.Object).Assembly.Location })));
                Assert.Equal(CompileStatus.Success, service.Status);
                string written = Path.Combine(project.Root, "Standalone.dll");
                Assert.True(service.Result.WriteToFile(written));
                Assert.Equal(service.Result.RawAssembly, File.ReadAllBytes(written));
                Assert.NotNull(service.Result.Compiled.GetType("StandaloneScript"));

                // An empty source list makes Compile return false and sets Status to
                // NoSourceSupplied.
                Assert.False(service.Compile(new ScriptCompileSource(new string[0])));
                Assert.Equal(CompileStatus.NoSourceSupplied, service.Status);

                // The editor and firstpass project files act as decoys: the locator must choose
                // Assembly-CSharp.csproj and read its source list.
                project.Write("Assembly-CSharp-Editor.csproj", "<Project />");
                project.Write("Assembly-CSharp-firstpass.csproj", "<Project />");
                project.WriteProjectFile("Standalone/StandaloneScript.cs");
                ProjectFile found = ProjectLocator.FindRuntimeProjectFile(project.Root);
                Assert.Equal("Assembly-CSharp.csproj", found.FileName);
                Assert.Equal(new[] { script }, found.SourceFiles);
            }
        }

        [Fact]
        public void TheFallbackCompilerCompilesAndReportsErrorCodes()
        {
            using (var project = new TestProject())
            {
                // The same compiler, context and output name are reused across both calls. The
                // second, failing call must report through context.Report.
                var compiler = new MicrosoftCSharpCompiler();
                var context = new CompilerContext();
                var output = new ScriptCompileOutputInfo("FallbackCompiled");

                string good = project.Write("Fallback/FallbackScript.cs", "public class FallbackScript { }");
                CompiledAssembly compiled = compiler.Compile(new ScriptCompileSource(new[] { good }), output, context);
                Assert.True(compiler.Successful);
                Assert.NotNull(compiled.Compiled.GetType("FallbackScript"));

                string bad = project.Write("Fallback/FallbackBroken.cs", "public class FallbackBroken { int value = \"text\"; }");
                // On failure Compile returns null and Successful turns false.
                Assert.Null(compiler.Compile(new ScriptCompileSource(new[] { bad }), output, context));
                Assert.False(compiler.Successful);
                Assert.Contains(context.Report.Errors, e => e.Contains("(CS0029)"));
            }
        }
    }
}

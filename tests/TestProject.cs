using System;
using System.IO;
using UMod.BuildEngine;
using UMod.Shared;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UMod.Tests
{
    /// <summary>
    /// A temporary Unity-style project folder made the current directory, as Unity does: the
    /// build engine's static state (paths, BuildPrefs) needs one test at a time.
    /// </summary>
    public sealed class TestProject : IDisposable
    {
        public readonly string Root;
        public readonly string Output;
        readonly string previousDirectory = Directory.GetCurrentDirectory();

        public TestProject(string modFolder = "MyMod")
        {
            Root = Path.Combine(Path.GetTempPath(), "umod-test-" + Guid.NewGuid().ToString("N"));
            Output = Path.Combine(Root, "Out");
            Directory.CreateDirectory(Path.Combine(Root, "Assets", modFolder));
            Directory.SetCurrentDirectory(Root);
            Application.dataPath = null;
            Application.persistentDataPath = Path.Combine(Root, "Persistent");
            Application.isPlaying = false;
            Directory.CreateDirectory(Application.persistentDataPath);
        }

        /// <summary>
        /// Writes a file under the project root (relative path), creating its folder.
        /// </summary>
        public string Write(string relativePath, string text)
        {
            string path = Path.Combine(Root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Writes an Assembly-CSharp.csproj, as Unity generates it, listing the scripts and
        /// referencing UnityEngine and UMod-Interface where the build put them.
        /// </summary>
        public void WriteProjectFile(params string[] scripts)
        {
            string compiles = "";
            foreach (string script in scripts)
                compiles += "    <Compile Include=\"" + script.Replace('/', '\\') + "\" />\n";

            Write("Assembly-CSharp.csproj",
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
                "<Project ToolsVersion=\"4.0\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n" +
                "  <PropertyGroup>\n    <AssemblyName>Assembly-CSharp</AssemblyName>\n" +
                "    <DefineConstants>DEBUG;TRACE;UNITY_EDITOR</DefineConstants>\n  </PropertyGroup>\n" +
                "  <ItemGroup>\n    <Reference Include=\"System\" />\n" +
                "    <Reference Include=\"UnityEngine\">\n      <HintPath>" + typeof(UnityEngine.Object).Assembly.Location + "</HintPath>\n    </Reference>\n" +
                "    <Reference Include=\"UMod-Interface\">\n      <HintPath>" + typeof(ModScriptBehaviour).Assembly.Location + "</HintPath>\n    </Reference>\n" +
                "  </ItemGroup>\n  <ItemGroup>\n" + compiles + "  </ItemGroup>\n</Project>\n");
        }

        /// <summary>
        /// Builds a mod as the exporter window does, and returns what the callback reported.
        /// </summary>
        public BuildResult Build(string modFolder = "Assets/MyMod", string name = "MyMod", BuildConfig config = null, BuildEngineService service = null)
        {
            service = service ?? new BuildEngineService();
            service.CurrentConfig = config ?? new BuildConfig(LogLevel.Normal, UMod.BuildEngine.BuildOptimizeMode.BuildTime);
            var info = new BuildOutputInfo(Output, name, "A test mod", "Tester", new ModVersion(1, 2, 3));
            var result = new BuildResult();
            service.BuildMod(modFolder, info, (args, path) => { result.Args = args; result.Path = path; });
            return result;
        }

        /// <summary>
        /// Reads a built mod's info file back with the project's own reader.
        /// </summary>
        internal ModInfo ReadInfo(string name = "MyMod")
        {
            using (var reader = new BinaryReader(File.OpenRead(Path.Combine(Output, name, name + ".umod"))))
                return new ModInfo(reader);
        }

        /// <summary>
        /// Reads a built mod's resources file back with the project's own reader.
        /// </summary>
        internal ModResources ReadResources(string name = "MyMod")
        {
            using (var reader = new BinaryReader(File.OpenRead(Path.Combine(Output, name, name + "_Resources.umod"))))
                return new ModResources(reader);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(previousDirectory);
            Application.persistentDataPath = null;
            Application.isPlaying = false;
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }

    public sealed class BuildResult
    {
        public BuildCompleteArgs Args;
        public string Path;
    }
}

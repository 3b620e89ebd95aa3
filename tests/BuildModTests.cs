/*
 * Drives the mod build engine through a TestProject fixture: each test writes source files into
 * the project, calls Build, and checks the BuildEndStatus it reports. The success case then reads
 * back the mod info and resource list the build wrote. The failure case sends several bad folder
 * paths, an empty name and a missing version, and captures console output and UnityEngine.Debug
 * entries to check what was reported and that no output folder appears.
 */
using System;
using System.IO;
using System.Linq;
using UMod.BuildEngine;
using UMod.Shared;
using Xunit;

namespace UMod.Tests
{
    public class BuildModTests
    {
        [Fact]
        public void BuildsAModFolderIntoModFiles()
        {
            using (var project = new TestProject())
            {
                project.Write("Assets/MyMod/Readme.txt", "hello");
                project.Write("Assets/MyMod/Textures/Icon.png", "placeholder");
                // The .meta file and the .js script are written on purpose: the expected asset
                // list below holds only the .txt and the .png, so the build must leave both out.
                project.Write("Assets/MyMod/Readme.txt.meta", "meta");
                project.Write("Assets/MyMod/Old.js", "var x = 1;");

                BuildResult result = project.Build();

                Assert.Equal(BuildEndStatus.Success, result.Args.ErrorStatus);
                Assert.Equal(Path.Combine(project.Output, "MyMod"), result.Path);
                ModInfo info = project.ReadInfo();
                Assert.Equal("MyMod", info.NameInfo.ModName);
                Assert.Equal("1.2.3", info.NameInfo.ModVersion);
                Assert.Equal("Tester", info.ModAuthor);
                Assert.Equal("A test mod", info.ModDescription);
                ModResources resources = project.ReadResources();
                Assert.Equal(new[] { "Assets/MyMod/Readme.txt", "Assets/MyMod/Textures/Icon.png" }, resources.AssetPathsMeta.OrderBy(p => p));
            }
        }

        [Fact]
        public void RejectsInvalidInputWithoutWritingFiles()
        {
            using (var project = new TestProject())
            {
                project.Write("Assets/MyMod/Readme.txt", "hello");
                project.Write("Outside/Readme.txt", "hello");
                // Console output is captured so the progress titles printed during these builds
                // can be checked once it is restored.
                TextWriter console = Console.Out;
                var titles = new StringWriter();
                Console.SetOut(titles);

                Assert.Equal(BuildEndStatus.Invalid, project.Build("Assets/Missing").Args.ErrorStatus);
                Assert.Equal(BuildEndStatus.Invalid, project.Build("Assets").Args.ErrorStatus);
                Assert.Equal(BuildEndStatus.Invalid, project.Build("Outside").Args.ErrorStatus);
                Assert.Equal(BuildEndStatus.Invalid, project.Build(name: "").Args.ErrorStatus);
                // Log entries are counted only from here on, so just the empty folder, null folder
                // and missing version builds are checked below. That is why exactly two
                // null-or-empty messages are expected.
                int seen = UnityEngine.Debug.entries.Count;
                Assert.Equal(BuildEndStatus.Invalid, project.Build("").Args.ErrorStatus);
                Assert.Equal(BuildEndStatus.Invalid, project.Build(null).Args.ErrorStatus);
                BuildCompleteArgs noVersion = null;
                // Calls the service directly so ModVersion can be set to null; the check on the
                // next line assumes the callback has already run when BuildMod returns.
                new BuildEngineService().BuildMod("Assets/MyMod", new BuildOutputInfo(project.Output, "MyMod") { ModVersion = null }, (args, path) => noVersion = args);
                Assert.Equal(BuildEndStatus.Invalid, noVersion.ErrorStatus);
                Console.SetOut(console);
                Assert.Contains("%): Restoring modified assets", titles.ToString());
                // No title may contain "(-", so a progress value printed before the percent sign
                // is never negative.
                Assert.DoesNotContain("(-", titles.ToString());
                string[] logged = UnityEngine.Debug.entries.Skip(seen).ToArray();
                Assert.Equal(2, logged.Count(e => e.Contains("mod folder path is either null or empty")));
                Assert.Contains(logged, e => e.Contains("mod version is incorrectly formatted"));
                Assert.False(Directory.Exists(project.Output));
            }
        }
    }
}

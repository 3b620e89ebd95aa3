/*
 * Runs the UMod.Example program in-process by calling its non-public static Main through
 * reflection, capturing console output and the exit code. The test copies the repository's sample
 * project into the TestProject root and builds a mod from it. It then builds a second mod that
 * references the first, and checks that a bad reference and a missing mod folder exit with 1.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace UMod.Tests
{
    public class ExampleTests
    {
        static int RunExample(out string printed, params string[] args)
        {
            MethodInfo main = Assembly.Load("UMod.Example").GetType("UMod.Example.Program", true)
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            // Restoring the console and reading the output in finally means printed is assigned
            // even when Main throws.
            try { return (int)main.Invoke(null, new object[] { args }); }
            finally { Console.SetOut(console); printed = output.ToString(); }
        }

        [Fact]
        public void TheExampleBuildsTheSampleModAndAModReferencingIt()
        {
            using (var project = new TestProject())
            {
                // The folder three levels above the test binaries' base directory is taken as the
                // repository root that holds example/SampleProject.
                string repository = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", ".."));
                string sample = Path.Combine(project.Root, "SampleProject");
                foreach (string file in Directory.GetFiles(Path.Combine(repository, "example", "SampleProject"), "*", SearchOption.AllDirectories))
                {
                    string copy = sample + file.Substring(Path.Combine(repository, "example", "SampleProject").Length);
                    Directory.CreateDirectory(Path.GetDirectoryName(copy));
                    File.Copy(file, copy);
                }
                string projectFile = Path.Combine(sample, "Assembly-CSharp.csproj");
                // The project file's relative ..\..\ prefixes are made absolute so its references
                // still resolve from the copied location.
                File.WriteAllText(projectFile, File.ReadAllText(projectFile).Replace(@"..\..\", repository + "/"));
                string printed;

                Assert.Equal(0, RunExample(out printed, sample, "Assets/SampleMod", project.Output, "SampleMod", "1.0.0"));
                Assert.Contains("Spinner", project.ReadResources("SampleMod").Assemblies.Assemblies.SelectMany(a => a.TypeEntries).Select(t => t.TypeName));

                string first = Path.Combine(project.Output, "SampleMod");
                Assert.Equal(0, RunExample(out printed, sample, "Assets/SampleMod", project.Output, "SecondMod", "--ref", first));
                Assert.Equal(new[] { "SampleMod" }, project.ReadInfo("SecondMod").ReferenceInfo.Select(r => r.ModName));

                // Referencing the sample project folder instead of a built mod makes the build
                // fail and print "Status: Failed".
                Assert.Equal(1, RunExample(out printed, sample, "Assets/SampleMod", project.Output, "ThirdMod", "--ref", sample));
                Assert.Contains("Status: Failed", printed);
                Assert.Equal(1, RunExample(out printed, sample, "Assets/Missing", project.Output, "FourthMod"));
                Assert.Contains("Status: Invalid", printed);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using UMod.BuildEngine;
using UMod.Shared;

namespace UMod.Example
{
    /// <summary>
    /// Plays the part of the Unity editor and of the exporter window: makes a Unity-style project
    /// folder the current directory and builds one mod from it with the build engine.
    /// </summary>
    static class Program
    {
        const string usage = "usage: UMod.Example.exe <projectDir> <modFolder> <outputDir> <modName> [version] [--ref <built mod folder>]...";

        static int Main(string[] args)
        {
            var positional = new List<string>();
            var references = new List<string>();

            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--ref" && i + 1 < args.Length)
                    references.Add(Path.GetFullPath(args[++i]));
                else
                    positional.Add(args[i]);
            }

            if (positional.Count < 4 || positional.Count > 5)
            {
                Console.Error.WriteLine(usage);
                return 1;
            }

            ModVersion version = new ModVersion(1, 0, 0);
            if (positional.Count == 5 && !ModVersion.TryParse(positional[4], out version))
            {
                Console.Error.WriteLine("The version must have the form X.X.X");
                return 1;
            }

            // Paths given on the command line are taken from where the example was started.
            string outputDir = Path.GetFullPath(positional[2]);

            // As in Unity, the project folder is the current directory, so Application.dataPath is
            // <projectDir>/Assets and the mod folder may be given relative to it.
            Directory.SetCurrentDirectory(Path.GetFullPath(positional[0]));

            var service = new BuildEngineService();
            service.CurrentConfig = new BuildConfig(LogLevel.Normal, UMod.BuildEngine.BuildOptimizeMode.BuildTime, referencePaths: references.ToArray());

            var info = new BuildOutputInfo(outputDir, positional[3], "A mod built by the example", "Example", version);

            BuildCompleteArgs result = null;
            string modPath = "";

            service.BuildMod(positional[1], info, (args2, path) => { result = args2; modPath = path; });

            Console.WriteLine("Status: {0}", result.ErrorStatus);
            Console.WriteLine("Message: {0}", result.ErrorMessage);
            Console.WriteLine("Elapsed: {0}", result.ElapsedBuildTime);
            Console.WriteLine("Output: {0}", modPath);
            Console.WriteLine("Log: {0}", BuildEngineService.LogLocation);

            return result.WasSuccessful ? 0 : 1;
        }
    }
}

using System;
using System.IO;

namespace UMod.BuildEngine.ScriptCompiler.Build.Driver
{
    /// <summary>
    /// File handling shared by the compiler drivers.
    /// </summary>
    internal static class DriverFiles
    {
        public static string CreateTempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "umod-compile-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A folder left behind is not worth failing the compile over.
        /// </summary>
        public static void DeleteFolder(string folder)
        {
            try
            {
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        /// <summary>
        /// A bare assembly name ("System.Core") becomes a file name ("System.Core.dll"); paths and
        /// names ending in .dll or .exe are kept.
        /// </summary>
        public static string ReferenceFile(string reference)
        {
            string extension = Path.GetExtension(reference).ToLowerInvariant();
            if (extension == ".dll" || extension == ".exe" || reference.IndexOfAny(new[] { '/', '\\' }) >= 0)
                return reference;

            return reference + ".dll";
        }

        /// <summary>
        /// The compiled assembly, or null when errors were reported or no file was written.
        /// </summary>
        public static CompiledAssembly ReadOutput(string outputFile, string name, CompilerLog report, string compilerOutput)
        {
            if (report.HasErrors)
                return null;

            // A compiler that failed without a message that could be parsed still leaves a reason.
            if (!File.Exists(outputFile))
            {
                report.AddError("No assembly was written. Compiler output: " + compilerOutput.Trim(), "Compiler");
                return null;
            }

            return new CompiledAssembly(File.ReadAllBytes(outputFile), name);
        }
    }
}

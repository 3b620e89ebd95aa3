/*
 * Shared file extensions for solution and project files, and reference names left out of
 * compiling.
 */
namespace UMod.BuildEngine.ScriptCompiler
{
    static class CompilerFiles
    {
        public static string solutionFile = ".sln";
        public static string projectFile = ".csproj";
        public static string[] excludedReferences = new string[] { "UnityEditor" };
    }
}

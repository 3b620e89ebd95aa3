/*
 * Names the compiled output assembly and its target .NET version string, which defaults to v3.5.
 */
using System;

namespace UMod.BuildEngine.ScriptCompiler
{
    public sealed class ScriptCompileOutputInfo
    {
        const string defaultNetVersion = "v3.5";

        public string OutputName
        {
            get { return outputName; }
            set { outputName = value; }
        }

        public string TargetNetVersion
        {
            get { return targetNetVersion; }
        }

        string outputName = "UModCompiled";
        string targetNetVersion = defaultNetVersion;

        public ScriptCompileOutputInfo(string outputName, string targetNetVersion = defaultNetVersion)
        {
            this.outputName = outputName;
            this.targetNetVersion = targetNetVersion;

            // A null or empty name is replaced by "umod-compiled-" plus a new GUID, so each such
            // output gets a distinct name. The OutputName setter does no such replacement.
            if (string.IsNullOrEmpty(outputName))
                GenerateAssemblyName();
        }

        void GenerateAssemblyName()
        {
            outputName = string.Format("umod-compiled-{0}", Guid.NewGuid());
        }
    }
}

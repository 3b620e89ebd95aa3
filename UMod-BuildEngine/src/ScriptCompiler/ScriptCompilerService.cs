/*
 * Compiles C# sources into an in-memory assembly, recording progress in the inherited Status,
 * Report and Result. Both Compile overloads reject null input, mark NoSourceSupplied when there
 * are no sources, and fill in an output name. They then share RunCompiler.
 */
using UMod.Shared;
using System;
using System.Linq;
using UMod.BuildEngine.ScriptCompiler.Build;
using UMod.BuildEngine.ScriptCompiler.Build.Driver;
using UMod.BuildEngine.ScriptCompiler.Project;

namespace UMod.BuildEngine.ScriptCompiler
{
    public sealed class ScriptCompilerService : CompilerContext
    {
        ICompiler compiler = new UnityMonoCSharpCompiler();

        public bool Compile(ScriptCompileSource source, ScriptCompileOutputInfo output = null)
        {
            if (source == null)
                throw new ArgumentNullException("Compile source info cannot be null");

            if (source.SourceFiles.Count() == 0)
            {
                status = CompileStatus.NoSourceSupplied;
                return false;
            }

            if (output == null)
                output = new ScriptCompileOutputInfo("UModCompiledAssembly");

            status = CompileStatus.Idle;

            return RunCompiler(source, output);
        }

		public bool Compile(ProjectFile project, ScriptCompileOutputInfo output = null)
		{
			if (project == null)
				throw new ArgumentNullException("Project file cannot be null");

			if (project.SourceFiles.Count() == 0)
			{
				status = CompileStatus.NoSourceSupplied;
				return false;
			}

			if (output == null)
				output = new ScriptCompileOutputInfo(project.AssemblyName);

			status = CompileStatus.Idle;

			return RunCompiler(project.Source, output);
		}

		bool RunCompiler(ScriptCompileSource source, ScriptCompileOutputInfo output)
        {
            status = CompileStatus.Compiling;
            CompiledAssembly result = null;
            try
            {
                result = compiler.Compile(source, output, this);
            }
            catch (Exception e)
            {
                // Any exception from the first compiler swaps in MicrosoftCSharpCompiler for this
                // and every later run on this service. An exception from the fallback propagates
                // to the caller.
                Log.Warning(this, string.Format("Failed to run default CSharp compiler: {0}. Attempting to fallback to mono gmcs or mcs compiler", e));
                compiler = new MicrosoftCSharpCompiler();
                result = compiler.Compile(source, output, this);
            }

            // Success is read from the compiler's own flag. On failure, Result keeps whatever an
            // earlier successful run stored.
            if (!compiler.Successful)
            {
                status = CompileStatus.Failure;
                return false;
            }

            status = CompileStatus.Success;
            this.result = result;
            return true;
        }
    }
}

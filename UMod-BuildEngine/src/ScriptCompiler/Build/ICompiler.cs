/*
 * Contract for a compiler that builds a CompiledAssembly from script sources and reports success.
 */
namespace UMod.BuildEngine.ScriptCompiler.Build
{
    internal interface ICompiler
    {
        bool Successful { get; }

        CompiledAssembly Compile(ScriptCompileSource source, ScriptCompileOutputInfo output, CompilerContext context);
    }
}

/*
 * Base for a compiler run that exposes its status, log and compiled result read-only, while
 * subclasses set the protected fields as the run proceeds.
 */
namespace UMod.BuildEngine.ScriptCompiler
{
    public class CompilerContext
    {
        public CompileStatus Status
        {
            get { return status; }
        }

        public CompilerLog Report
        {
            get { return report; }
        }

        public CompiledAssembly Result
        {
            get { return result; }
        }

        protected CompileStatus status = CompileStatus.Idle;
        protected CompilerLog report = new CompilerLog();
        protected CompiledAssembly result = null;
    }
}

/*
 * States of a script compile; Failure is zero, so the default.
 */
namespace UMod.BuildEngine.ScriptCompiler
{
    public enum CompileStatus
    {
        Failure = 0, Success, Idle, Compiling, NoSourceSupplied
    }
}

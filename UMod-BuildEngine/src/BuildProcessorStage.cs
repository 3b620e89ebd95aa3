/*
 * Points in a build, before or after script compilation, for processing.
 */
namespace UMod.BuildEngine
{
    public enum BuildProcessorStage
    {
        BeforeScriptCompile, AfterScriptCompile
    }
}

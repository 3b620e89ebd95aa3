/*
 * What a build favours: build time, file size or debugging.
 */
namespace UMod.BuildEngine
{
    public enum BuildOptimizeMode
    {
        BuildTime, FileSize, Debug
    }
}

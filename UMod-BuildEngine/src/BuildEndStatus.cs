/*
 * Final outcome of a build; Unknown is zero, and so the default.
 */
namespace UMod.BuildEngine
{
    public enum BuildEndStatus
    {
        Unknown, Invalid, Success, Failed
    }
}

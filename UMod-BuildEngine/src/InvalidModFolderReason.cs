/*
 * Why a chosen mod folder is rejected; None marks no problem.
 */
namespace UMod.BuildEngine
{
    public enum InvalidModFolderReason
    {
        None, EmptyPath, NotFound, IsAssets, NotChildOfAssets
    }
}

/*
 * Kinds of entry stored in a mod resources file.
 */
namespace UMod.Shared.Experimental
{
    internal enum ModResourcesFileEntry
    {
        Assets,
        Scenes,
        Assemblies,
        AssetData,
        SceneData
    }
}

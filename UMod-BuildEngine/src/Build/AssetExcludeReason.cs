/*
 * Bit flags for why an asset is excluded; reasons combine, so 3 means directory plus name.
 */
namespace UMod.BuildEngine.Build
{
    [System.Flags]
    public enum AssetExcludeReason
    {
        None = 0, ExcludedDirectory = 1, ExcludedName = 2, ExcludedExtension = 4
    }
}

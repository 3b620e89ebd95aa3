using UMod.Shared;

namespace UMod
{
    /// <summary>
    /// <c>Mod</c> info interface returned by <c>IMod.Info</c>
    /// </summary>
    public interface IModInfo
    {
        /// <summary>
        /// Mod/Game name and version
        /// </summary>
        IModNameInfo NameInfo { get; }

        /// <summary>
        /// Names and versions of all referenced mods (minus game info)
        /// </summary>
        IModNameInfo[] ReferenceInfo { get; }

        /// <summary>
        /// Description of the mod
        /// </summary>
        string ModDescription { get; }

        /// <summary>
        /// Author of the mod
        /// </summary>
        string ModAuthor { get; }

        /// <summary>
        /// uMod core version the <c>Mod</c> was built for
        /// </summary>
        string ModCoreVersion { get; }

        /// <summary>
        /// Unity version the <c>Mod</c> was built on
        /// </summary>
        string ModUnityVersion { get; }

        /// <summary>
        /// Return unique <c>Mod</c> identifier
        /// </summary>
        /// <returns></returns>
        ModIdentifier GetModUniqueIdentifier();

        /// <summary>
        /// Return <c>Mod</c> content mask
        /// </summary>
        /// <returns></returns>
        ModContent GetModContentMask();
    }
}

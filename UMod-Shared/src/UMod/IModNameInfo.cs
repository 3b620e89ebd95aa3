namespace UMod
{
    /// <summary>
    /// Pairing of name and version
    /// </summary>
    public interface IModNameInfo
    {
        /// <summary>
        /// Name
        /// </summary>
        string ModName { get; }

        /// <summary>
        /// Version
        /// </summary>
        string ModVersion { get; }
    }
}

namespace UMod.Shared
{
    /// <summary>
    /// Defines the strategy for optimizing mods.
    /// </summary>
    public enum BuildOptimizeMode
    {
        /// <summary>
        /// Builds assets to minimize the time it takes to build and reload the mod, even at the expense of forgoing size optimizations.
        /// </summary>
        BuildTime,
        /// <summary>
        /// Builds assets to minimize the size of the mod, even at the expense of increased build time.
        /// </summary>
        FileSize
    }

    /// <summary>
    /// Content type for mod.
    /// </summary>
    public enum ContentType
    {
        /// <summary>
        /// No content information (null).
        /// </summary>
        None = 0,
        /// <summary>
        /// Compiled assembly reference and dependency tree.
        /// </summary>
        AssemblyTree = 1,
        /// <summary>
        /// Dependency tree only, in-lined code.
        /// </summary>
        DependencyTree = 2,
        /// <summary>
        /// User data stored in file.
        /// </summary>
        UserData = 4,
        /// <summary>
        /// Assets.
        /// </summary>
        Assets = 8,
        /// <summary>
        /// Scenes.
        /// </summary>
        Scenes = 16,
        /// <summary>
        /// Asset paths. Included implicitly if Assets are included.
        /// </summary>
        AssetPathsMeta = 32,
        /// <summary>
        /// Scene paths. Included implicitly if Scenes are included.
        /// </summary>
        ScenePathsMeta = 64
    }

    /// <summary>
    /// Debug type for MDP.
    /// </summary>
    public enum DebugType : short
    {
        /// <summary>
        /// None
        /// </summary>
        None,
        /// <summary>
        /// Full
        /// </summary>
        Full
    }

    /// <summary>
    /// Core logging level.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// No logging
        /// </summary>
        None,
        /// <summary>
        /// Only errors
        /// </summary>
        Errors,
        /// <summary>
        /// Only exceptions
        /// </summary>
        Exceptions,
        /// <summary>
        /// Only warnings
        /// </summary>
        Warnings = 3,
        /// <summary>
        /// The default level: warnings, errors and exceptions
        /// </summary>
        Normal = Warnings,
        /// <summary>
        /// Messages
        /// </summary>
        Messages,
        /// <summary>
        /// All logs
        /// </summary>
        All = 4
    }

    /// <summary>
    /// Mask of mod content to load.
    /// </summary>
    [System.Flags]
    public enum ModContent
    {
        /// <summary>
        /// Scripts
        /// </summary>
        Scripts = 1,
        /// <summary>
        /// Assets
        /// </summary>
        Assets = 2,
        /// <summary>
        /// Scenes
        /// </summary>
        Scenes = 4
    }

    /// <summary>
    /// Indicates how a mod should handle certain runtime actions.
    /// </summary>
    enum ModInfoFlags : uint
    {
        /// <summary>
        /// No flags.
        /// </summary>
        None = 0,
        /// <summary>
        /// Enable game locking mode. This indicates the mod has been designed for a specific game and is unlikely to work with others.
        /// </summary>
        GameLock = 1
    }

    /// <summary>
    /// Represents a platform (or bitmask for a set of platforms).
    /// </summary>
    [System.Flags]
    enum Platform
    {
        /// <summary>
        /// No platform
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Windows
        /// </summary>
        Windows = 1,
        /// <summary>
        /// Mac
        /// </summary>
        Mac = 2,
        /// <summary>
        /// Linux (Or Linux-based, such as Android).
        /// </summary>
        Linux = 4,
        /// <summary>
        /// Unity Editor
        /// </summary>
        Editor = 8,
        /// <summary>
        /// All supported platforms
        /// </summary>
        AllSupported = Windows | Mac | Linux | Editor
    }
}

/*
 * Holds the settings a mod build reads: log detail, optimize mode, whether to compile scripts and
 * only those in the mod folder, whether to write a manifest, and extra reference paths. Each
 * setting is a plain read-write property over a field, and the class is serializable so an
 * instance can be stored.
 */
using System;
using UnityEditor;

using UMod.Shared;

namespace UMod.BuildEngine
{
    [Serializable]
    public sealed class BuildConfig
    {
        public LogLevel LogDetail
        {
            get { return logLevel; }
            set { logLevel = value; }
        }

        public BuildOptimizeMode OptimizeMode
        {
            get { return optimizeMode; }
            set { optimizeMode = value; }
        }

        public bool CompileScripts
        {
            get { return compileScripts; }
            set { compileScripts = value; }
        }

        public bool CompileScriptsInModFolderOnly
        {
            get { return compileScriptsInModFolderOnly; }
            set { compileScriptsInModFolderOnly = value; }
        }

        public bool GenerateManifest
        {
            get { return generateManifest; }
            set { generateManifest = value; }
        }

        public string[] ReferencePaths
        {
            get { return referencePaths; }
            set { referencePaths = value; }
        }

        LogLevel logLevel = LogLevel.Normal;
        BuildOptimizeMode optimizeMode = BuildOptimizeMode.BuildTime;
        bool compileScriptsInModFolderOnly = true;
        bool compileScripts = true;
        bool generateManifest = true;
        string[] referencePaths = new string[0];

        /// <summary>
        /// A single shared, mutable instance made by the private constructor, so it carries the
        /// field defaults. Changing its properties changes them for every caller that uses it.
        /// </summary>
        public static BuildConfig defaultConfig = new BuildConfig();

        BuildConfig()
        { }

        public BuildConfig(LogLevel logLevel, BuildOptimizeMode optimizeMode, bool compileScripts = true, bool compileScriptsInModFolderOnly = true, bool generateManifest = true, string[] referencePaths = null)
        {
            this.logLevel = logLevel;
            this.optimizeMode = optimizeMode;
            this.compileScripts = compileScripts;
            this.compileScriptsInModFolderOnly = compileScriptsInModFolderOnly;
            this.generateManifest = generateManifest;
            // referencePaths defaults to null here, so a config built without it holds null rather
            // than the empty array the field starts with.
            this.referencePaths = referencePaths;
        }
    }
}

/*
 * Turns the gathered build state into the final mod: Tasks runs GenerateModInfo,
 * GenerateModResources and WriteModToFile in that order, and each reads and fills the shared
 * Context. GenerateModInfo builds a ModInfo from the output settings, an optional lock entry, the
 * references and the content flags stored under "includedcontent". GenerateModResources builds up
 * to two Unity asset bundles from the assets that were not excluded. It wraps their bytes, the
 * compiled assemblies and the asset path lists in a ModResources. Both objects are stored on
 * Context.BuildResult, which WriteModToFile checks and writes to the output directory.
 */
using System;
using System.IO;
using UnityEditor;
using UnityEngine;
using UMod.Shared;
using UMod.Shared.Editor;
using UMod.Shared.Assemblies;

namespace UMod.BuildEngine.Build.Sequence {

    /// <summary>
    /// The main build step
    /// </summary>
    /// <remarks>
    /// Handles actual bundling and generation of mod info
    /// </remarks>
    internal sealed class MainBuildStep : BuildStep {

        /// <summary>
        /// A new array is built on every read; the order matters because WriteModToFile writes what
        /// the two earlier tasks stored on BuildResult.
        /// </summary>
        public override System.Action[] Tasks {
            get {
                return new System.Action[] {
                    GenerateModInfo,
                    GenerateModResources,
                    WriteModToFile
                };
            }
        }

        // Task: Generate the ModInfo asset and attach references
        public void GenerateModInfo() {
            Context.Progress.SetCurrentTask("Generating mod info and meta data");

            // The content flags come from build preferences, not from the assets;
            // IdentifyContentTypes in the pre-build step stores them under this same key.
            ModContent includedContent = BuildPrefs.GetValue< ModContent >( "includedcontent" );

            ModInfo modInfo = new ModInfo(
                ModVersion <UModBuildEngineVersion>.VersionString, 
                Application.unityVersion, 
                includedContent,
                Context.BuildResult.ModIdentity.ModIdentifier
            );
            modInfo.ApplyNameInfo(
                Context.BuildOutputInfo.ModName,
                Context.BuildOutputInfo.ModVersion.ToString()
            );

            modInfo.ModAuthor       = Context.BuildOutputInfo.ModAuthor;
            modInfo.ModDescription  = Context.BuildOutputInfo.ModDescription;

            // Apply lock entry if one exists
            ModLockEntry lockEntry = ModLockEntry.LoadResources();

            // A lock entry is optional; GameLock is only assigned when LoadResources returns one.
            if ( lockEntry != null ) { 
                modInfo.GameLock = lockEntry;
                Context.Report.Message( "Using lock asset: {0}", lockEntry.AssetName );
            }

            // Register references
            foreach ( ModNameInfo referenceInfo in Context.BuildReferences.ReferenceInfo ) {
                // Each reference is added in the order BuildReferences lists them, the same list
                // GatherDependencies checked for loadability and cycles.
                modInfo.AddReferenceName( referenceInfo );
            }

            Context.BuildResult.modInfo = modInfo;

            Context.Report.Message( "Successfully generated mod info" );
        }

        // Task: Generate Unity resources
        // This actually bundles the mod
        public void GenerateModResources() {
            // Pending asset changes, such as those made by the linkers, are written to disk before
            // bundling reads the assets.
            AssetDatabase.SaveAssets();

            bool scriptsOnly = false;

            // With no bundleable assets, the mod is scripts-only if any assemblies are registered
            // and bundling is skipped; with neither assets nor assemblies, Fail is called.
            if ( Context.BuildAssets.AssetCount == 0 ) {
                if ( Context.BuildAssemblies.AssemblyCount > 0 ) {
                    scriptsOnly = true;
                }

                if ( !scriptsOnly )
                    Fail( "No exportable assets exist in the specified mod export folder" );
            }

            // Both stay null when bundling is skipped, and sceneData also stays null when no
            // scenes bundle is built; they are passed to ModResources as they are.
            byte[] resourcesData    = null;
            byte[] sceneData        = null;

            // Bundles are built unless the mod holds only compiled scripts.
            if ( !scriptsOnly ) {
                Context.Progress.SetCurrentTask("Generating mod resources");
                AssetDatabase.Refresh();

                ModContent includedContent = BuildPrefs.GetValue< ModContent >( "includedcontent" );

                // Flags Assets|Scenes give two bundle builds, while Assets alone gives one, so
                // builds[1] exists only in the first case.
                bool buildScenesBundle = ( includedContent & ModContent.Scenes ) == ModContent.Scenes;

                AssetBundleBuild[] builds = new AssetBundleBuild[ buildScenesBundle ? 2 : 1 ];

                // Build resources bundle first:

                BuildClock sharedClock = Context.Timer.CreateTimer();
                Context.Report.Header( "Packaging shared assets", true );
                AssetBundleBuild sharedBuild = new AssetBundleBuild();
                var        sharedBuildNames = new System.Collections.Generic.List< string >();

                // Every non-scene asset goes into the first bundle by relative path; Unity does
                // not allow scenes and other assets in the same bundle, so scenes get their own.
                foreach ( BuildAsset asset in Context.BuildAssets.GetAssetsNotOfType( new string[] { ".unity" } ) ) {
                    Context.Report.Message( "Packaging shared asset: {0}", asset.RelativePath );
                    sharedBuildNames.Add( asset.RelativePath );
                }

                // The shared bundle uses the main bundle name and the scenes bundle the resources
                // bundle name; the file reads after the build look them up by these same names.
                sharedBuild.assetBundleName = Context.BuildOutputInfo.GetMainBundleName();
                sharedBuild.assetNames      = sharedBuildNames.ToArray();
                builds[0]                   = sharedBuild;

                Context.Report.DumpTaskInfo( sharedClock.ToString( true ) );

                // Build scenes bundle next:
                if ( buildScenesBundle ) {

                    BuildClock scenesClock = Context.Timer.CreateTimer();
                    Context.Report.Header( "Packaging scene assets", true );
                    AssetBundleBuild scenesBuild = new AssetBundleBuild();
                    var        scenesBuildNames = new System.Collections.Generic.List< string >();

                    foreach ( BuildAsset asset in Context.BuildAssets.GetAssetsOfType( new string[] { ".unity" } ) ) {
                        Context.Report.Message( "packaging scene asset: {0}", asset.RelativePath );
                        scenesBuildNames.Add( asset.RelativePath );
                    }

                    scenesBuild.assetBundleName = Context.BuildOutputInfo.GetResourcesBundleName();
                    scenesBuild.assetNames      = scenesBuildNames.ToArray();
                    builds[1]                   = scenesBuild;

                    Context.Report.DumpTaskInfo( scenesClock.ToString( true ) );
                }

                // Debug builds uncompressed bundles; FileSize keeps Unity's default LZMA
                // compression (None) and also forces a full rebuild; any other mode uses None
                // alone.
                BuildAssetBundleOptions options = Context.BuildConfig.OptimizeMode == BuildOptimizeMode.Debug ? 
                    BuildAssetBundleOptions.UncompressedAssetBundle :
                    BuildAssetBundleOptions.None;

                if ( Context.BuildConfig.OptimizeMode == BuildOptimizeMode.FileSize ) {
                    options |= BuildAssetBundleOptions.ForceRebuildAssetBundle;
                } 

                // The target is Windows standalone unless the editor itself runs on macOS.
                BuildTarget buildTarget = BuildTarget.StandaloneWindows;

                if ( Application.platform == RuntimePlatform.OSXEditor ) {
                    buildTarget = BuildTarget.StandaloneOSXUniversal;
                }

                // Bundles are written into the working location, and the next lines read them back
                // from there by bundle name.
                AssetBundleManifest manifest = BuildPipeline.BuildAssetBundles(
                    Context.WorkingLocation.Location.FullName, 
                    builds,
                    options,
                    buildTarget
                );

                string mainBundlePath       = Path.Combine( Context.WorkingLocation.Location.FullName, Context.BuildOutputInfo.GetMainBundleName() );
                string resourcesBundlePath  = Path.Combine( Context.WorkingLocation.Location.FullName, Context.BuildOutputInfo.GetResourcesBundleName() );

                // A missing bundle file fails the build and returns before any ModResources is
                // created.
                if ( !File.Exists( mainBundlePath ) ) {
                    Fail( "Failed to create shared assets for the target platform" );
                    return;
                }
                
                resourcesData = File.ReadAllBytes( mainBundlePath );

                if ( buildScenesBundle ) {

                    if ( !File.Exists( resourcesBundlePath ) ) {
                        Fail( "Failed to create scene assets for the target platform" );
                        return;
                    }

                    sceneData = File.ReadAllBytes( resourcesBundlePath );
                }
            }
            else {
                Context.Report.Message("Skipping generating shared resources - The mod only contains compiled scripts");
            }

            // Build resources object from all of the supplied data
            Uri assetsUri = new Uri( Application.dataPath );
            Uri modFolderUri = new Uri( Context.ModFolder );
            Uri relativeUri = assetsUri.MakeRelativeUri( modFolderUri );
            string modFolderPath = Uri.UnescapeDataString( relativeUri.OriginalString ).ToLower();

            // The identifier bytes come from the explicit cast of ModIdentifier; the resource and
            // scene data are null for a scripts-only mod.
            ModResources modResources = new ModResources(
                (byte[])Context.BuildResult.ModIdentity.ModIdentifier,
                modFolderPath,
                resourcesData,
                sceneData
            );
            modResources.Assemblies = Context.BuildResult.ModAssemblies;

            // Non-scene paths go to AssetPathsMeta and scene paths to ScenePathsMeta, the same
            // split used for the two bundles, and both lists are filled whether or not bundling
            // ran.
            BuildAsset[] bundlableAssets = Context.BuildAssets.GetAssetsNotOfType( new string[] { ".unity" } );

            System.Collections.Generic.List< string > meta = new System.Collections.Generic.List< string >();

            foreach ( BuildAsset asset in bundlableAssets ) 
                meta.Add( asset.RelativePath );

            modResources.AssetPathsMeta = meta.ToArray();

            BuildAsset[] scenes = Context.BuildAssets.GetAssetsOfType( new string[] { ".unity" } );

            // Clearing does not affect AssetPathsMeta, because ToArray already copied the earlier
            // contents.
            meta.Clear();

            foreach ( BuildAsset asset in scenes )
                meta.Add( asset.RelativePath );

            modResources.ScenePathsMeta = meta.ToArray();

            Context.BuildResult.modResources = modResources;
        }

        // Task: Write mod data to disk
        public void WriteModToFile() {
            Context.Progress.SetCurrentTask("Writing mod files");

            BuildClock clock = Context.Timer.CreateTimer();
            Context.Report.Header( "Writing mod files", true );

            // An invalid result fails here and returns before anything is written.
            if ( !Context.BuildResult.IsValid ) {
                Fail( "An unexpected error occured. The compiled ouput is not valid but the build should have failed previously" );
                return;
            }

            Context.Report.Message( "Writing mod files to output location: {0}", Path.Combine( Context.BuildOutputInfo.OutputDirectory, Context.BuildOutputInfo.ModName ) );
            Context.Report.Message( "Writing mod file: {0}", ModFiles.GetFileForMod( Context.BuildOutputInfo.ModName ) );
            Context.Report.Message( "Writing mod file: {0}", ModFiles.GetDataFileForMod( Context.BuildOutputInfo.ModName ) );

            // The logged file names come from ModFiles for the mod name; Write itself receives
            // only the output directory.
            Context.BuildResult.Write( Context.BuildOutputInfo.OutputDirectory );
            Context.Report.Message( "The mod files were successfully written to the output location" );


            Context.Report.DumpTaskInfo( clock.ToString( true ) );
        }
    }
}

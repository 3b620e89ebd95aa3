/*
 * Prepares a mod for bundling. Tasks runs fixed steps: save open work, back up the mod folder,
 * turn its files into build assets and check referenced mods. It then runs the asset processors,
 * compiles scripts and runs the processors again. Finally it drops assets that cannot be included,
 * collects assembly data and records which content types the mod holds. The two RunProcessors
 * calls pick their stage from the beforeCompile field, which CompileRuntimeScripts clears, so
 * negative-priority processors run before compiling and the rest after it. All tasks share Context
 * and report problems through Fail. The content flags are saved to build preferences, where the
 * main build step reads them.
 */
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine.SceneManagement;
using UnityEngine;
using UMod.Shared;
using System.IO;
using UMod.Shared.Editor;
using UMod.Shared.Assemblies;

namespace UMod.BuildEngine.Build.Sequence {

    /// <summary>
    /// Pre-build step, gathers information
    /// </summary>
    internal sealed class PreBuildStep : BuildStep {

        // Indicates that we are gathering data before compiling the mod
        // This is set to false when the script compile step is reached, whether or not it compiles
        private bool beforeCompile = true;

        // Task cache
        public override System.Action[] Tasks {
            get {
                // The order ties the steps together: the first RunProcessors call still sees
                // beforeCompile as true, so scripts are registered before CompileRuntimeScripts
                // looks for them. The last three tasks see every asset and assembly that both
                // processor passes added or excluded.
                return new System.Action[] {
                    SaveProject,
                    BackupProject,
                    DiscoverAssets,
                    GatherDependencies,
                    RunProcessors,
                    CompileFirstpassScripts,
                    CompileRuntimeScripts,
                    RunProcessors,
                    GenerateUModAsset,
                    DiscardInvalidAssets,
                    GenerateAssemblyData,
                    IdentifyContentTypes
                };
            }
        }

        public void SaveProject() {
            Context.Progress.SetCurrentTask( "Requesting permission to save open work" );

            // Save all open assets
            AssetDatabase.SaveAssets();

            // Save open scene
            string targetScene = SceneManager.GetActiveScene().path;
            // The path is stored even when it is empty, so the preference does not keep a scene
            // path from an earlier build.
            BuildPrefs.SetString( "openscene", targetScene );

            // An untitled scene has an empty path, so no save prompt is shown and the build
            // continues.
            if ( string.IsNullOrEmpty( targetScene ) ) 
                return; // Unsaved scene or no scene open at all

            // Unity returns false when the user cancels the save dialog, which stops the build
            // here.
            if ( !EditorSceneManager.SaveCurrentModifiedScenesIfUserWantsTo() ) {
                Fail( "User cancelled the build" ); // User cancelled build
                return;
            }

            Context.Report.Message( "Saved project and scene data" );
        }

        // Task: Attempt to backup the mod folder
        public void BackupProject() {
            Context.Progress.SetCurrentTask( "Creating project backup" );

            // Both locations are created before anything is copied; the working location later
            // receives the built asset bundles.
            Context.WorkingLocation.Create();
            Context.BackupLocation.Create();

            BuildClock clock = Context.Timer.CreateTimer();
            Context.Report.Header( "Create project backup", true );

            DirectoryInfo source = new DirectoryInfo( Context.ModFolder );
            DirectoryInfo target = Context.BackupLocation.Location;

            // The total is counted once up front for progress; the callback reports index before
            // incrementing it, so the first copied file shows 0 of total.
            int total = FileSystemUtil.GetFileCount( source, true );
            int index = 0;

            System.Action< FileInfo > callback = info => {
                Context.Report.Message( "Creating asset backup: {0}", info.FullName );

                Context.Progress.SetCurrentProgress( total, index );
                index++;
            };

            // Backup all subdirectory so that uMod can recreate the mod folder of a bad build
            FileSystemUtil.SafeCopyDirectory( source, target, callback, true, true, true );

            Context.Report.DumpTaskInfo( clock.ToString( true ) );
        }

        // Task: Discover assets in the mod folder
        public void DiscoverAssets() {
            Context.Progress.SetCurrentTask( "Discovering assets" );

            BuildClock clock = Context.Timer.CreateTimer();
            Context.Report.Header( "Attempt to locate potential assets", true );

            // Early fail if no assets are found
            string[] assets = Directory.GetFiles( Context.ModFolder, "*.*", SearchOption.AllDirectories );

            if ( assets.Length == 0 ) {
                Fail( "There are no assets to include in the build" );
                return;
            }

            // Find valid assets
            int currentIndex = 0;

            foreach ( string file in assets ) {

                bool hasExcludeExtension = false;

                // The comparison is exact and case-sensitive on the extension including its dot:
                // an entry ".x" matches "a.x" but not "a.X".
                foreach ( string excludeExtension in BuildFiles.explicitExcludeExtensions ) {
                    if ( Path.GetExtension( file ) == excludeExtension )
                        hasExcludeExtension = true;
                }

                // Skipped files still advance the index, so later progress values stay in step
                // with assets.Length.
                if ( hasExcludeExtension ) {
                    currentIndex++;
                    continue;
                }

                // Each remaining file becomes a build asset here; the processor passes and later
                // tasks work from this set.
                BuildAsset asset = Context.BuildAssets.CreateAsset( file );
                Context.Report.Message( "Located potential asset: {0}", asset.RelativePath );

                Context.Progress.SetCurrentProgress( assets.Length, currentIndex );
                currentIndex++;
            }

            Context.Report.DumpTaskInfo( clock.ToString( true ) );
        }

        // Task: Find all of the mods that this mod relys on
        public void GatherDependencies() {
            Context.Progress.SetCurrentTask( "Gathering Dependencies" );

            BuildClock clock = Context.Timer.CreateTimer();
            Context.Report.Header( "Loading references", true );

            foreach ( ModNameInfo reference in Context.BuildReferences.ReferenceInfo )
                Context.Report.Message( "Reference: {0}, {1}", reference.ModName, reference.ModVersion );

            // Loadability is checked before circularity, so an unloadable reference fails first
            // with its own message.
            if ( !Context.BuildReferences.CheckForLoadable() ) {
                Fail( "One or more referenced mods could not be loaded" );
                return;
            }

            if ( Context.BuildReferences.CheckForCircularReference() ) {
                Fail( "One or more referenced mods causes a circular dependency. This is not allowed" );
                return;
            }

            Context.Report.DumpTaskInfo( clock.ToString( true ) );
        }

        //
        // C# specific steps:
        //

        // Task: Compile firstpass scripts
        public void CompileFirstpassScripts() {
            Context.Progress.SetCurrentTask( "Compiling firstpass scripts" );

            BuildClock clock = Context.Timer.CreateTimer();
            Context.Report.Header( "Compiling firstpass scripts", true );

            // The same two gates as in CompileRuntimeScripts apply; HasScripts reflects scripts
            // registered by the pre-compile processor pass, such as the C# script processor.
            if ( !Context.BuildConfig.CompileScripts ) {
                Context.Report.Message("Scipping scripts firstpass compile, Option is disabled");
                return;
            }

            if ( !Context.BuildScripts.HasScripts ) {
                Context.Report.Message("Skipping script firstpass compile, There are no scripts included in the mod");
                return;
            }

            var projectFile = ScriptCompiler.Project.ProjectLocator.FindRuntimeFirstpassProjectFile( BuildLocations.ProjectLocation );

            if ( projectFile == null ) {
                Context.Report.Message( "Failed to locate script firstpass project file. Assuming that firstpass scripts are not included in the mod and this step will be skipped" );
                return;
            }
        }

        // Task: Compile project scripts
        public void CompileRuntimeScripts() {
            // Be false from here on, so the processors that follow run after-compile even when
            // there are no scripts to compile
            beforeCompile = false;
            Context.Progress.SetCurrentTask( "Compiling scripts" );

            BuildClock clock = Context.Timer.CreateTimer();
            Context.Report.Header( "Compile Scripts", true );

            if ( !Context.BuildConfig.CompileScripts ) {
                Context.Report.Message("Skipping script compile, Option is disabled");
                return;
            }

            if ( !Context.BuildScripts.HasScripts ) {
                Context.Report.Message("Skipping script compile, There are no scripts included in the mod");
                return;
            }

            // The project file is looked up under the Unity project location; without it,
            // compilation is skipped with a warning and the build continues without compiled
            // scripts.
            var projectFile = ScriptCompiler.Project.ProjectLocator.FindRuntimeProjectFile( BuildLocations.ProjectLocation );

            if ( projectFile == null ) {
                Log.Warning( this, "Compile scripts is enabled but the .vsproj file for the project has not been created. Consider generating the project via 'Assets/Open C# Project'" );
                Context.Report.Warning( "Failed to locate script project file. Scripts cannot be compiled for the mod export. Make sure the .csproj file exists" );
                return;
            }

            //
            // If only the mod folder should be included, remove all other source files
            //
            if ( Context.BuildConfig.CompileScriptsInModFolderOnly ) {
                Context.Report.Message( "Only scripts inside the mod folder will be compiled" );

                // The project's source list is copied before it is cleared, because the matching
                // below compares against the original entries.
                var before            = new System.Collections.Generic.List< string >( projectFile.SourceFiles );
                projectFile.Source.ClearSourceFiles();

                foreach ( string file in Context.BuildScripts.SourceFiles ) {
                    bool found = false;

                    // A mod script is kept only if it matches a file the project lists, compared
                    // with FileSystemUtil.CheckFileEquality rather than by path text.
                    foreach ( string source in before ) {
                        if ( FileSystemUtil.CheckFileEquality( new FileInfo(file), new FileInfo(source) ) ) {
                            found = true;
                            break;
                        }
                    }

                    if ( found ) {
                        projectFile.Source.AddSourceFile( file, true );
                        Context.Report.Message( "Adding source file to build: {0}", file );
                    }
                    else {
                        // Unmatched scripts under a directory named editor are dropped without a
                        // message; any other unmatched script logs a warning and is left out of
                        // the compile.
                        if ( !FileSystemUtil.IsDirectoryNameInPath( new FileInfo( file ), "editor" ) ) {
                            Log.Warning( this, "The C# source file '",  file, "' exists in the Unity project but not in the .csproj project file and will not be compiled. You may need to regenerate the script project file" );
                        }
                    }
                }
            }

            //
            // Setup project data
            //
            projectFile.AssemblyName    = "";

            Log.Message( this, "Using project file: ", projectFile.FileName );

            //
            // Execute the script compilation
            //
            ScriptCompiler.ScriptCompilerService service = new ScriptCompiler.ScriptCompilerService();
            // Compile uses the project file as changed above, so with the mod-folder option only
            // the re-added files are compiled.
            bool result = service.Compile( projectFile );

        //
        // Build report:
        //

        if ( !result ) {

            // A NoSourceSupplied status only logs a warning and the build continues; any other
            // failure copies the compiler's errors and warnings into the report and fails the
            // build.
            if ( service.Status == ScriptCompiler.CompileStatus.NoSourceSupplied ) {
                Log.Warning( this, "Script compilation will be skipped. No source files were specified!" );
            }
            else {
                Context.Report.Error( "Compile failed!" );

                foreach ( string error in service.Report.Errors ) 
                    Context.Report.Error( error );

                foreach ( string warning in service.Report.Warnings ) 
                    Context.Report.Warning( warning );

                Fail( "There were script compilation errors during export. Mod building cannot continue!" );
            }
        }
        else {

            if ( service.Report.HasWarnings )
                Context.Report.Message( "Compile warnings" );

            foreach ( string warning in service.Report.Warnings )
                Context.Report.Warning( warning );

            // The compiled assembly is registered from its raw bytes, the same way
            // AssemblyScriptProcessor registers prebuilt .dll files; a rejected registration is
            // only a warning.
            if ( !Context.BuildAssemblies.RegisterAssemblyForBuild( service.Result.RawAssembly ) ) {
                Context.Report.Warning( "Failed to register the compiler assembly for export" );
            }

            string assemblyFile = Path.Combine( BuildLocations.ProjectLocation, service.Result.AssemblyName + ".dll" );
            Context.Report.Message( "Compile successful!" );
        }

        Context.Report.DumpTaskInfo( clock.ToString( true ) );
    }

        //
        // Final steps and cleanup
        //

        // Task: Run processors for the build
        public void RunProcessors() {
            BuildPrefs.SetValue( "runcleanup", true );

            // The stage depends on whether CompileRuntimeScripts has run.
            BuildProcessorStage stage = beforeCompile ?  BuildProcessorStage.BeforeScriptCompile : BuildProcessorStage.AfterScriptCompile; 

            // Listeners get the stage before any processor of this pass runs and again after all
            // of them have finished.
            UMod.Shared.ModEvent.Invoke( BuildProcessor.beforeRunProcessors, stage, Context );

            Context.Progress.SetCurrentTask( "Running asset processors" );
            BuildClock clock = Context.Timer.CreateTimer();

            string logType = beforeCompile ? "(Pre-Compile)" : "(Post-Compile)";
            Context.Report.Header( "Executing asset processors", true );

            //
            // run each processor in order:
            //

            int currentLoadIndex = 0;
            int totalProcessed = 0;

            foreach ( BuildProcessor processor in BuildProcessor.LoadedProcessors ) {
                // Parsed as beforeCompile != (Priority < 0): the pre-compile pass runs only
                // negative-priority processors and the post-compile pass only those at zero or
                // above, so -10 runs first, 100 second, and none runs in both.
                if ( beforeCompile != processor.Attribute.Priority < 0 ) 
                    continue;

                int assetCount = RunProcessor( processor );

                // The counter counts only processors that ran in this pass and is shown after each
                // run, against the count of all loaded processors; the first one run shows (0/N).
                Context.Progress.SetCurrentTask( string.Format( "Running asset processors ({0}/{1})", currentLoadIndex, BuildProcessor.LoadedProcessorCount ) );

                totalProcessed    += assetCount;
                currentLoadIndex++;
                Context.Progress.NextTask();
            }

            Context.Report.Message( "Finished running processors" );
            Context.Report.Message( "{0} asset(s) processed!", totalProcessed );
            Context.Report.DumpTaskInfo( clock.ToString( true ) );

            UMod.Shared.ModEvent.Invoke( BuildProcessor.afterRunProcessors, stage, Context );

            //
            // SAVE ASSET DATABASE:
            //

            if ( !beforeCompile ) {
                // Not actually neccecary when processing before compile,
                // forces asset-refresh after a build
                AssetDatabase.SaveAssets();
            }
        }

        // Processor executer
        public int RunProcessor( BuildProcessor processor ) {
            BuildClock clock = Context.Timer.CreateTimer();

            // Matching assets are gathered into a separate list first, so the loop walks its own
            // list even when a processor excludes the asset it is handling.
            System.Collections.Generic.List< BuildAsset > affectedAssets = new System.Collections.Generic.List< BuildAsset >() ;

            // Determine which assets are valid for the processor
            foreach ( BuildAsset asset in Context.BuildAssets.AllAssets ) {
                // The match is by asset extension alone.
                if ( processor.IsProcessorForAsset( asset.Extension ) ) {
                    affectedAssets.Add( asset );
                }
            }

            //
            // Actual processing:
            //

            if ( affectedAssets.Count == 0 ) {
                // With no matches, the processor is skipped and returns 0, leaving the report
                // indent unchanged.
                Context.Report.Message( "Skipping asset processor '{0}'. No assets need to be processed", processor.Name );
                return 0;
            }

            // The indent is raised here and lowered after the loop, so per-asset lines nest under
            // this processor's header.
            Context.Report.IndentLevel++;
            Context.Report.Header( string.Format( "Running asset processor: {0}", processor.Name ), true );   

            int index = 0;

            foreach ( BuildAsset asset in affectedAssets ) {
                Context.Report.Message( "On asset: '{0}'", asset.RelativePath );
                processor.ProcessAsset( Context, asset );

                // Progress uses index before incrementing, so the last asset of n reports n-1.
                Context.Progress.SetCurrentProgress( affectedAssets.Count, index );
                index++;
            }

            Context.Report.Message( "Finished running processor '{0}', {1} assets processed", processor.Name, affectedAssets.Count );

            Context.Report.DumpTaskInfo( clock.ToString( true ) );
            Context.Report.IndentLevel--;

            // Returns the number of matched assets, which RunProcessors adds to its running total.
            return affectedAssets.Count;
        }

        // Task: Generate uMod specific data
        public void GenerateUModAsset() {
            Context.Progress.SetCurrentTask( "Generating uMod specific data" );

            BuildClock clock = Context.Timer.CreateTimer();
            Context.Report.Header( "Generating uMod asset", true );

            Context.Report.DumpTaskInfo( clock.ToString( true ) );
        }

        // Task: Exclude invalid assets (Assets created by the build processors that shouldn't be included)
        public void DiscardInvalidAssets() {
            Context.Progress.SetCurrentTask( "Excluding invalid or unsupported assets" );
            
            BuildClock clock = Context.Timer.CreateTimer();
            Context.Report.Header( "Excluding unsupported asset types", true );

            BuildAsset[] assets = Context.BuildAssets.AllAssets;

            int currentIndex = 0;

            var excludedTypes = new System.Collections.Generic.List< string >();
            
            foreach ( BuildAsset asset in assets ) {

                // Each asset that fails CanInclude is explained, excluded, and has its extension
                // recorded.
                if ( !Context.BuildAssets.CanInclude( asset ) ) {

                    AssetExcludeReason reason = Context.BuildAssets.GetExcludeReason( asset );
                    string logMessage = string.Format( "Asset '{0}' cannot be included in the mod: ", asset.RelativePath );

                    // Any reason other than these three leaves the message ending at the colon.
                    switch ( reason ) {
                        case AssetExcludeReason.ExcludedDirectory:
                            logMessage += "The asset is located under an excluded directory";
                        break;
                        case AssetExcludeReason.ExcludedName:
                            logMessage += "The asset name is explicitly excluded";
                        break;
                        case AssetExcludeReason.ExcludedExtension:
                            logMessage += "The asset extension is not exportable";
                        break;
                    }

                    Context.Report.Message( logMessage );

                    Context.BuildAssets.ExcludeAsset( asset );
                    // One entry is added per excluded asset with duplicates kept, so the warning's
                    // count is of assets, not of types.
                    excludedTypes.Add( asset.Extension );
                }

                Context.Progress.SetCurrentProgress( assets.Length, currentIndex );
                currentIndex++;
            }

            if ( excludedTypes.Count == 0 ) {
                Context.Report.Message( "No assets were excluded from the mod" );
            }
            else {
                // Filter and display the warning to the unity console
                var uniqueTypes      = new System.Collections.Generic.List< string >();

                // Duplicates are removed in first-seen order: excluded .txt, .psd, .txt produce "3
                // unsupported asset type(s) were excluded from the build (.txt, .psd)".
                foreach ( string type in excludedTypes ) {
                    if ( !uniqueTypes.Contains( type ) ) {
                        uniqueTypes.Add( type );
                    }
                }

                var builder = new System.Text.StringBuilder();

                for ( int i = 0; i < uniqueTypes.Count; i++ ) {
                    builder.Append( uniqueTypes[ i ] );

                    if ( i < uniqueTypes.Count - 1 )
                        builder.Append( ", " );
                }

                Log.Warning(
                    this,
                    excludedTypes.Count, 
                    "unsupported asset type(s) were excluded from the build (", builder, "). See the build log for more information"
                );
            }

            Context.Report.DumpTaskInfo( clock.ToString( true ) );
        }

        // Task: Analyze any included assemblies and create require information
        public void GenerateAssemblyData() {
            Context.Progress.SetCurrentTask( "Generating assembly tree" );

            BuildClock clock = Context.Timer.CreateTimer();
            Context.Report.Header( "Generating assembly info", true );

            AssemblyInfo info = new AssemblyInfo();

            // Every registered assembly is covered: prebuilt .dll files and the compiled script
            // assembly alike.
            int total = Context.BuildAssemblies.AssemblyCount;
            int index = 0;

            Context.Report.IndentLevel++;

            foreach ( AssemblyEntry entry in Context.BuildAssemblies.Assemblies ) {
                BuildClock processTime = Context.Timer.CreateTimer();
                Context.Report.Header( "Processing managed assembly: " + entry.AssemblyName, false );

                foreach ( AssemblyTypeEntry type in entry.TypeEntries ) {
                    Context.Report.Message( type.TypeName );
                }

                Context.Report.DumpTaskInfo( processTime.ToString( true ) );

                // Each assembly becomes a requirement; the AssemblyInfo is stored on the build
                // result even when it holds none.
                info.AddRequirement( entry );

                Context.Progress.SetCurrentProgress( total, index );
                index++;
            }

            Context.Report.IndentLevel--;

            Context.BuildResult.modAssemblies = info;
            Context.Report.DumpTaskInfo( clock.ToString( true ) );
        }

        // Task: Identify the included content (Scenes, Assets...)
        public void IdentifyContentTypes() {
            Context.Progress.SetCurrentTask( "Identifying included content types" );

            BuildClock clock = Context.Timer.CreateTimer();
            Context.Report.Header( "Identifying Content", true );

            // Starts with no flags set, and each non-zero count below adds one flag.
            ModContent result = 0;

            // Shared counts leave out both scenes and .cs files, so a mod of only scripts does not
            // get the Assets flag.
            int sharedCount     = Context.BuildAssets.GetAssetsNotOfType( new string[] { ".unity", ".cs" } ).Length;
            int sceneCount      = Context.BuildAssets.GetAssetsOfType( new string[] { ".unity" } ).Length;
            int assemblyCount   = Context.BuildAssemblies.AssemblyCount;

            // For example, 4 textures, 1 scene and no assemblies give Assets|Scenes, so the main
            // build step builds both bundles.
            if ( sharedCount > 0 ) {
                result |= ModContent.Assets;
                Context.Report.Message( "Identified '{0}' shared asset(s)", sharedCount );
            }
            else Context.Report.Message( "No shared assets were identified" );

            if ( sceneCount > 0 ) {
                result |= ModContent.Scenes;
                Context.Report.Message( "Identified '{0}' scene assets(s)", sceneCount );
            }
            else Context.Report.Message( "No scenes were identified" );

            if ( assemblyCount > 0 ) {
                result |= ModContent.Scripts;
                Context.Report.Message( "Identified '{0}' managed assembly asset(s)", assemblyCount );
            }
            else Context.Report.Message( "No assemblies were identified" );

            // GenerateModInfo and GenerateModResources read this key, so the flags must be stored
            // before those tasks run.
            BuildPrefs.SetValue( "includedcontent", result );

            Context.Report.DumpTaskInfo( clock.ToString( true ) );
        }
    }
}

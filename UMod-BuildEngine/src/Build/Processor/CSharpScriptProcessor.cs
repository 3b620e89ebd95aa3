
/*
 * Queues a C# source file for the script compile step by registering its full path, then drops it
 * from the bundled assets. A rejected registration is reported as a warning, and the build
 * continues.
 */
namespace UMod.BuildEngine.Build.Processor {

    /// <summary>
    /// C# script processor
    /// </summary>
    [ UModBuildProcessor( ".cs", -10 ) ]
    internal sealed class CSharpScriptProcessor : BuildProcessor {

        public override void ProcessAsset( BuildContext context, BuildAsset asset ) {
            context.Report.Message( "C# script '{0}' will be compiled into a managed assembly for export", asset.RelativePath );

            bool success = context.BuildScripts.RegisterScriptForBuild( asset.FullPath );
            if ( !success ) 
                context.Report.Warning( "C# script '{0}' could not be registered for compilation", asset.RelativePath );

            context.BuildAssets.ExcludeAsset( asset );
        }
    }
}

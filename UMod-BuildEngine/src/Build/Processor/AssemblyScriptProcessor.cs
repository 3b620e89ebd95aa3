/*
 * Takes a prebuilt .dll out of the bundled asset set and registers its raw bytes with the build's
 * assembly registry. A rejected registration is only reported as a warning.
 */
using System.IO;

namespace UMod.BuildEngine.Build.Processor {

    [ UModBuildProcessor( ".dll", 100 ) ]
    internal sealed class AssemblyScriptProcessor : BuildProcessor {

        public override void ProcessAsset( BuildContext context, BuildAsset asset ) {
            context.Report.Message( "Compiling managed assembly: {0}", asset.RelativePath );

            // Excluded first, so the assembly stays out of the asset bundle even when registration
            // fails below.
            context.BuildAssets.ExcludeAsset( asset );
            
            byte[] rawData = File.ReadAllBytes( asset.FullPath );
            bool success = context.BuildAssemblies.RegisterAssemblyForBuild( rawData );

            if ( !success ) {
                context.Report.Warning( "Failed to add managed assembly '{0}' to the build. Failed to read assembly", asset.RelativePath );
            }
        }
    }
}

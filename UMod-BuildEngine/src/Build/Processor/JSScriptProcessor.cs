/*
 * Rejects JavaScript assets: each one is reported and logged as unsupported and excluded from the
 * bundled assets, so it never reaches the mod output and no compile is attempted for it.
 */
using UMod.Shared;

namespace UMod.BuildEngine.Build.Processor {

    /// <summary>
    /// Unsupported script processor
    /// </summary>
    /// <remarks>
    /// This processor just dumps a warning
    /// </remarks>
    [ UModBuildProcessor( ".js", -10 ) ]
    internal sealed class JSScriptProcessor : BuildProcessor {
        public override void ProcessAsset( BuildContext context, BuildAsset asset ) {
            context.Report.Warning( "JS script '{0}' cannot be included in the mod (Not supported)", asset.RelativePath );

            context.BuildAssets.ExcludeAsset( asset );

            Log.Warning( this, "Script asset '", asset.RelativePath, "' cannot be included because the javascript language is not supported by uMod" );
        }
    }
}

/*
 * Runs the prefab linker over each prefab asset, marking the asset modified first so it counts as
 * changed whether or not any script reference is rewritten.
 */
using UnityEngine;
using UnityEditor;
using UMod.BuildEngine.Build.Linker;

namespace UMod.BuildEngine.Build.Processor {

    [ UModBuildProcessor( ".prefab", 110 ) ]
    internal sealed class PrefabLinkProcessor : BuildProcessor {
        public override void ProcessAsset( BuildContext context, BuildAsset asset ) {
            // Will always be linked
            asset.MarkAsModified();

            PrefabLinker linker = new PrefabLinker( context, asset );

            context.Report.Message( "Linking prefab asset: {0}", asset.RelativePath );
            linker.LinkPrefab();

            // The summary is reported only when the linker rewrote at least one script.
            if ( linker.ModifiedScripts > 0 ) {
                context.Report.Message( "Prefab '{0}' was linked: '{1}' script(s) were linked at this stage", asset.RelativePath, linker.ModifiedScripts );
            }
        }
    }
}

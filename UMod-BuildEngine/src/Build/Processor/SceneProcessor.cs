/*
 * Marks each scene asset as modified and runs the scene linker over it, reporting the scene path
 * before linking starts.
 */
using UnityEngine;
using UnityEditor;
using UMod.BuildEngine.Build.Linker;

namespace UMod.BuildEngine.Build.Processor {

    [ UModBuildProcessor( ".unity", 100 ) ] 
    internal sealed class SceneProcessor : BuildProcessor {
        public override void ProcessAsset( BuildContext context, BuildAsset asset ) {

            asset.MarkAsModified();

            SceneLinker linker = new SceneLinker( context, asset );  

            context.Report.Message( "Linking scene asset: {0}", asset.RelativePath );
            linker.LinkScene();
        }
    }
}

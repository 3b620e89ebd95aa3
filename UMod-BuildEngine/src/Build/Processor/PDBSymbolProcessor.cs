
namespace UMod.BuildEngine.Build.Processor {

    /// <summary>
    /// Managed assembly debug information processor
    /// </summary>
    [ UModBuildProcessor( ".pdb", 100 ) ]
    internal sealed class PDBSymbolProcessor : BuildProcessor {

        /// <summary>
        /// Listed so .pdb files count as handled; the asset is left as it is.
        /// </summary>
        public override void ProcessAsset( BuildContext context, BuildAsset asset ) {
            // Nothing needs to be done here
        }
    }
}

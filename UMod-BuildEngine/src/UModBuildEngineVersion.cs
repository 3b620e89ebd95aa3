/*
 * Reports the build engine's version as 2.2.2 through overrides of the shared ModVersion base,
 * plus the Unity version string 5.3.0 that it targets.
 */
using UMod.Shared;

namespace UMod.BuildEngine
{
    public sealed class UModBuildEngineVersion : ModVersion<UModBuildEngineVersion>
    {
        public static string TargetUnityVersion
        {
            get { return "5.3.0"; }
        }

        public override int MajorVersion
        {
            get { return 2; }
        }

        public override int MinorVersion
        {
            get { return 2; }
        }

        public override int RevisionVersion
        {
            get { return 2; }
        }
    }
}

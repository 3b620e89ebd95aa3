/*
 * Loads one prefab, tags it with the build's mod identity and, through ScriptLinker, replaces each
 * eligible MonoBehaviour in its hierarchy with a LinkBehaviour. Those links are gathered into a
 * PrefabDependency whose generated asset is then registered as a build asset. ModifiedScripts
 * reports how many scripts the latest LinkPrefab call linked.
 */
using UMod.Shared;
using UMod.Shared.Linker;
using UnityEditor;
using UnityEngine;

namespace UMod.BuildEngine.Build.Linker
{
    internal sealed class PrefabLinker
    {
        public int ModifiedScripts
        {
            get { return modifiedScripts; }
        }

        private BuildContext context = null;
        private BuildAsset asset = null;
        private int modifiedScripts = 0;

        public PrefabLinker(BuildContext context, BuildAsset asset)
        {
            this.context = context;
            this.asset = asset;
        }

        public void LinkPrefab()
        {
            // Reset first, so every early return below leaves the count at 0.
            modifiedScripts = 0;

            string relativePath = asset.RelativePath;
            Object loadedObject = AssetDatabase.LoadAssetAtPath(relativePath, typeof(GameObject));
            if (loadedObject == null)
            {
                Log.Warning(this, "Failed to load prefab '", asset.RelativePath, "' for linking, Any referenced scripts may not be exported");
                return;
            }

            GameObject obj = loadedObject as GameObject;
            if (obj == null)
            {
                Log.Warning(this, "Failed to load prefab '", asset.Name, "' during link stage, Scripts attached to the prefab may fail to load");
                return;
            }

            ModObjectIdentity.AssociateObject(context.BuildResult.ModIdentity, obj);

            // Inactive children are included, as on the scene path.
            MonoBehaviour[] scripts = obj.GetComponentsInChildren<MonoBehaviour>(true);
            if (scripts.Length == 0)
            {
                Object.DestroyImmediate(obj);
                return;
            }

            ScriptLinker scriptLinker = new ScriptLinker(context);
            PrefabDependency prefabDependency = new PrefabDependency(context);

            foreach (MonoBehaviour script in scripts)
            {
                // Passing false marks a prefab link: ScriptLinker destroys the script with asset
                // destruction allowed and registers the link in PrefabLinkBehaviour. Scripts it
                // skips return null and are not counted.
                LinkBehaviour behaviour = scriptLinker.LinkScript(script, false);
                if (behaviour != null)
                {
                    prefabDependency.AddDependency(behaviour);
                    modifiedScripts++;
                }
            }

            prefabDependency.GenerateAsset();

            // The dependency path is project-relative, as PrefabDependency built it from
            // Application.dataPath.
            context.BuildAssets.CreateAssetRelative(prefabDependency.AssetLocation);
            EditorUtility.SetDirty(obj);
        }
    }
}

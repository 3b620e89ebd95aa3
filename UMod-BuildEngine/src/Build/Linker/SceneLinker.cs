/*
 * Opens a scene, disconnects its prefab instances and replaces every eligible MonoBehaviour in all
 * root hierarchies with a LinkBehaviour via ScriptLinker. A new "LinkAnchor" object then records
 * each root that holds links, together with its active state, and deactivates the active ones
 * before the scene is saved. LinkScene sets the scene field, so FindRootGameObjects is only
 * meaningful after it.
 */
using System.Collections.Generic;
using UMod.Shared;
using UMod.Shared.Linker;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UMod.BuildEngine.Build.Linker
{
    internal sealed class SceneLinker
    {
        private Scene scene;

        private BuildContext context = null;
        private BuildAsset asset = null;

        public SceneLinker(BuildContext context, BuildAsset asset)
        {
            this.context = context;
            this.asset = asset;
        }

        public void LinkScene()
        {
            scene = EditorSceneManager.OpenScene(asset.FullPath);

            // Roots are captured before the anchor object is created, so the anchor is neither
            // registered as a node nor given the mod identity.
            var roots = FindRootGameObjects();

            // Convert prefab objects to raw objects.
            DetatchPrefabReferences(roots);

            // Link all MonoBehaviours in each root.
            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            foreach (var root in roots)
            {
                scripts.AddRange(root.GetComponentsInChildren<MonoBehaviour>(true));
            }

            // With no scripts, this returns before the anchor is made and before SaveScene, so the
            // prefab disconnections are not saved either.
            if (scripts.Count == 0)
                return;

            ScriptLinker scriptLinker = new ScriptLinker(context);
            foreach (var script in scripts)
            {
                // True marks a scene link, so the original components are destroyed as scene
                // objects and not registered for prefab generation.
                scriptLinker.LinkScript(script, true);
            }

            // Create a link anchor to keep track of registered objects.
            GameObject linkObject = new GameObject("LinkAnchor");
            LinkAnchor anchor = linkObject.AddComponent<LinkAnchor>();

            foreach (var root in roots)
            {
                // Checked before the identity is added, inactive objects included, so only roots
                // holding LinkBehaviours are anchored.
                bool hasLinks = root.GetComponentsInChildren<LinkBehaviour>(true).Length > 0;
                ModObjectIdentity.AssociateObject(context.BuildResult.ModIdentity, root);

                if (hasLinks)
                {
                    LinkAnchorNode anchorNode = new LinkAnchorNode()
                    {
                        gameObject = root,
                        initialEnabledState = root.activeInHierarchy
                    };
                    // Only roots that were active are switched off; the original state stays on
                    // the node.
                    if (anchorNode.initialEnabledState)
                        root.SetActive(false);

                    anchor.RegisterNode(anchorNode);
                }
            }

            EditorSceneManager.SaveScene(scene);
        }

        public GameObject[] FindRootGameObjects()
        {
            return scene.GetRootGameObjects();
        }

        private void DetatchPrefabReferences(GameObject[] rootObjects)
        {
            // An explicit stack visits every object in every hierarchy, nested prefab instances
            // included, without recursion.
            Stack<GameObject> objects = new Stack<GameObject>(rootObjects);
            while (objects.Count > 0)
            {
                GameObject obj = objects.Pop();

                foreach (Transform transform in obj.transform)
                    objects.Push(transform.gameObject);

                PrefabType prefabType = PrefabUtility.GetPrefabType(obj);
                if (prefabType == PrefabType.PrefabInstance)
                {
                    PrefabUtility.DisconnectPrefabInstance(obj);
                }
            }
        }
    }
}

// Plain stand-in for Unity's editor API (Unity is the host and is not part of this project): only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace UnityEditor.SceneManagement
{
    public enum OpenSceneMode
    {
        Single,
        Additive,
        AdditiveWithoutLoading,
    }

    public enum NewSceneSetup
    {
        EmptyScene,
        DefaultGameObjects,
    }

    public enum NewSceneMode
    {
        Single,
        Additive,
    }

    /// <summary>
    /// Saved scenes are kept in memory by path. One scene is loaded at a time (single mode only).
    /// A saved scene is stored as its live object graph: opening it again gives back the same
    /// objects, so what was linked and saved is what the next OpenScene shows. Changes made to a
    /// saved scene without saving are therefore kept too. Leaving a scene that was never saved
    /// destroys its objects, as closing it in Unity does.
    /// </summary>
    public static class EditorSceneManager
    {
        private static readonly Dictionary<string, Dictionary<string, SceneData>> projects = new Dictionary<string, Dictionary<string, SceneData>>();

        /// <summary>
        /// The scenes saved in the current project (the current directory is the project root).
        /// </summary>
        private static Dictionary<string, SceneData> saved
        {
            get
            {
                Dictionary<string, SceneData> map;
                string root = Directory.GetCurrentDirectory();
                if (!projects.TryGetValue(root, out map))
                    projects[root] = map = new Dictionary<string, SceneData>(StringComparer.OrdinalIgnoreCase);
                return map;
            }
        }

        public static Scene OpenScene(string scenePath)
        {
            return OpenScene(scenePath, OpenSceneMode.Single);
        }

        /// <summary>
        /// Makes the scene saved at the path active, or a new empty one with that path when none
        /// was saved there.
        /// </summary>
        public static Scene OpenScene(string scenePath, OpenSceneMode mode)
        {
            RequireSingle(mode == OpenSceneMode.Single);
            string path = AssetPaths.Normalise(scenePath);
            if (path.Length == 0)
                throw new ArgumentException("Scene path is empty.", "scenePath");

            SceneData data;
            if (!saved.TryGetValue(path, out data))
                data = new SceneData(path);
            Activate(data);
            return new Scene(data);
        }

        /// <summary>
        /// Makes a new untitled scene active; DefaultGameObjects adds the two default (empty)
        /// objects "Main Camera" and "Directional Light".
        /// </summary>
        public static Scene NewScene(NewSceneSetup setup, NewSceneMode mode = NewSceneMode.Single)
        {
            RequireSingle(mode == NewSceneMode.Single);
            var data = new SceneData("");
            Activate(data);
            if (setup == NewSceneSetup.DefaultGameObjects)
            {
                new GameObject("Main Camera");
                new GameObject("Directional Light");
            }
            return new Scene(data);
        }

        /// <summary>
        /// Stores the scene under the path given (the scene takes that path) or under its own
        /// path, and writes a placeholder file there. False for an untitled scene saved without a
        /// path.
        /// </summary>
        public static bool SaveScene(Scene scene, string dstScenePath = "")
        {
            SceneData data = scene.Data;
            if (data == null)
                return false;

            string path = string.IsNullOrEmpty(dstScenePath) ? data.Path : AssetPaths.Normalise(dstScenePath);
            if (string.IsNullOrEmpty(path))
            {
                Debug.LogError("Can't save an untitled scene without a path.");
                return false;
            }

            SceneData previous;
            if (data.Path.Length > 0 && data.Path != path && saved.TryGetValue(data.Path, out previous) && previous == data)
                saved.Remove(data.Path);

            data.Path = path;
            saved[path] = data;

            var roots = new List<string>();
            foreach (GameObject root in data.Roots)
                roots.Add(root.name);
            AssetPaths.WritePlaceholder(path, "Scene roots: " + string.Join(", ", roots.ToArray()));
            return true;
        }

        /// <summary>
        /// There is no user to ask; the open scenes stay as they are.
        /// </summary>
        public static bool SaveCurrentModifiedScenesIfUserWantsTo()
        {
            return true;
        }

        private static void Activate(SceneData next)
        {
            SceneData current = SceneManager.ActiveData;
            if (current == next)
                return;

            SceneData stored;
            bool isSaved = saved.TryGetValue(current.Path, out stored) && stored == current;
            if (!isSaved)
            {
                foreach (GameObject root in current.Roots.ToArray())
                    Object.DestroyImmediate(root);
            }
            SceneManager.ActiveData = next;
        }

        private static void RequireSingle(bool single)
        {
            if (!single)
                throw new NotSupportedException("The Unity stand-in loads one scene at a time (single mode only).");
        }
    }
}

namespace UnityEditor
{
    public enum PrefabType
    {
        None,
        Prefab,
        PrefabInstance,
    }

    /// <summary>
    /// Scene objects are never prefab instances here.
    /// </summary>
    public static class PrefabUtility
    {
        /// <summary>
        /// Prefab for a GameObject asset (or a part of one), None for anything else.
        /// </summary>
        public static PrefabType GetPrefabType(Object target)
        {
            if (target == null || !Object.IsPersistent(target))
                return PrefabType.None;
            return target is GameObject || target is Component ? PrefabType.Prefab : PrefabType.None;
        }

        public static void DisconnectPrefabInstance(Object targetObject)
        {
        }
    }
}

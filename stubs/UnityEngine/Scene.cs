// Plain stand-in for Unity's engine API (Unity is the host and is not part of this project): only the members this project calls.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// The in-memory contents of one scene: its path ("" while untitled) and its root objects.
    /// </summary>
    internal sealed class SceneData
    {
        internal SceneData(string path)
        {
            Path = path ?? "";
        }

        internal string Path { get; set; }

        internal List<GameObject> Roots { get; } = new List<GameObject>();
    }

    /// <summary>
    /// A handle to a scene, a value type as in Unity.
    /// </summary>
    public struct Scene
    {
        private readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        internal SceneData Data
        {
            get { return data; }
        }

        public string path
        {
            get { return data != null ? data.Path : ""; }
        }

        public string name
        {
            get { return Path.GetFileNameWithoutExtension(path); }
        }

        public bool isLoaded
        {
            get { return data != null && (data == SceneManager.ActiveData || data == SceneManager.DontDestroyData); }
        }

        public bool IsValid()
        {
            return data != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            return data != null ? data.Roots.ToArray() : new GameObject[0];
        }
    }

    /// <summary>
    /// There is always one active scene; at start it is an empty untitled one (path "").
    /// </summary>
    public static class SceneManager
    {
        private static SceneData active = new SceneData("");
        private static readonly SceneData dontDestroy = new SceneData("DontDestroyOnLoad");

        public static Scene GetActiveScene()
        {
            return new Scene(active);
        }

        internal static SceneData ActiveData
        {
            get { return active; }
            set { active = value ?? new SceneData(""); }
        }

        internal static SceneData DontDestroyData
        {
            get { return dontDestroy; }
        }
    }
}

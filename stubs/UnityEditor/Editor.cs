// Plain stand-in for Unity's editor API (Unity is the host and is not part of this project): only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace UnityEditor
{
    /// <summary>
    /// There is no editor loop: the host pumps <see cref="update"/> (EditorApplication.update?.Invoke()).
    /// </summary>
    public static class EditorApplication
    {
        public delegate void CallbackFunction();

        public static CallbackFunction update;

        // Script reloads never happen here; the locks are only counted.
        private static int reloadLocks;

        public static void LockReloadAssemblies()
        {
            reloadLocks++;
        }

        public static void UnlockReloadAssemblies()
        {
            if (reloadLocks > 0)
                reloadLocks--;
        }
    }

    public static class EditorUtility
    {
        private static string lastProgressLine;

        /// <summary>
        /// Objects live in memory; there is nothing to mark.
        /// </summary>
        public static void SetDirty(UnityEngine.Object target)
        {
        }

        /// <summary>
        /// Writes "title: info" to the console when it changed; nobody can cancel, so false.
        /// </summary>
        public static bool DisplayCancelableProgressBar(string title, string info, float progress)
        {
            string line = title + ": " + info;
            if (line != lastProgressLine)
                Console.WriteLine(line);
            lastProgressLine = line;
            return false;
        }

        public static void ClearProgressBar()
        {
            lastProgressLine = null;
        }
    }

    /// <summary>
    /// Windows are plain objects: one open instance per type.
    /// </summary>
    public class EditorWindow : ScriptableObject
    {
        private static readonly Dictionary<Type, EditorWindow> open = new Dictionary<Type, EditorWindow>();

        /// <summary>
        /// The open window of the type, created when none is open.
        /// </summary>
        public static EditorWindow GetWindow(Type t)
        {
            if (t == null || !typeof(EditorWindow).IsAssignableFrom(t))
                throw new ArgumentException("GetWindow needs an EditorWindow type, not " + t + ".");

            EditorWindow window;
            if (!open.TryGetValue(t, out window) || window == null)
            {
                window = (EditorWindow)CreateInstance(t);
                open[t] = window;
            }
            return window;
        }
    }

    public class Editor : ScriptableObject
    {
    }

    /// <summary>
    /// Marks a class Unity sets up on editor load; the stand-in has no load step to run.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InitializeOnLoadAttribute : Attribute
    {
    }

    public static class PlayerSettings
    {
        private static string productNameSet;

        /// <summary>
        /// Defaults to the name of the project folder (the current directory); settable.
        /// </summary>
        public static string productName
        {
            get { return productNameSet ?? Path.GetFileName(Directory.GetCurrentDirectory().TrimEnd('/', '\\')); }
            set { productNameSet = value; }
        }
    }

    /// <summary>
    /// Reached by reflection (EditorHelper): the inspector and its lock.
    /// </summary>
    internal sealed class InspectorWindow : EditorWindow
    {
        public bool isLocked { get; set; }
    }
}

namespace UnityEditorInternal
{
    /// <summary>
    /// Reached by reflection (EditorHelper): clears the console's kept entries.
    /// </summary>
    internal static class LogEntries
    {
        public static void Clear()
        {
            UnityEngine.Debug.ClearEntries();
        }
    }
}

/*
 * Reaches into internal Unity editor types by reflection to clear the console window and to read
 * or set the inspector window's lock flag. Every operation catches failures and logs an error
 * instead of throwing, so a changed editor API shows up as a logged message.
 */
using System;
using System.Reflection;
using UnityEditor;
using UnityEngine;

namespace UMod.Shared.Editor {

    public static class EditorHelper {

        /// <summary>
        /// Is the inspector window locked?
        /// </summary>
        public static bool IsInspectorLocked {
            // Each get or set repeats the reflection lookup and window search; no result is cached
            // between accesses.
            get => GetInspectorLockStatus();
            set => SetInspectorLockStatus(value);
        }

        /// <summary>
        /// Clears all outputs from the unity console
        /// </summary>
        public static void ClearEditorConsole() {
            // Tries LogEntries under UnityEditorInternal first; if that type or method is absent,
            // the lookup returns null, the next call throws, and the catch retries under
            // UnityEditor.
            try {
                var assembly = Assembly.GetAssembly(typeof(AssetDatabase));
                var type = assembly.GetType("UnityEditorInternal.LogEntries");
                var method = type.GetMethod("Clear");
                method.Invoke(new object(), null);
            } catch {
                try {
                    var assembly = Assembly.GetAssembly(typeof(AssetDatabase));
                    var type = assembly.GetType("UnityEditor.LogEntries");
                    var method = type.GetMethod("Clear");
                    method.Invoke(null, null);
                } catch(Exception e) {
                    Debug.LogError("An error occurred while clearing the console window, Has the API changed? - " + e.Message);
                }
            }
        }

        /// <summary>
        /// Sets the current lock status of the inspector window
        /// </summary>
        /// <param name="locked"></param>
        private static void SetInspectorLockStatus(bool locked) {
            try {
                var assembly = Assembly.GetAssembly(typeof(UnityEditor.Editor));
                var type = assembly.GetType("UnityEditor.InspectorWindow");
                var property = type.GetProperty("isLocked");
                // EditorWindow.GetWindow returns an open inspector or creates and shows one, so
                // even reading the lock state can bring an inspector window into view.
                var window = EditorWindow.GetWindow(type);

                property.SetValue(window, locked, null);

            } catch(Exception e) {
                Debug.LogError("An error occurred while locking the inspector, Has the API changed? - " + e.Message);
            }
        }

        /// <summary>
        /// Gets the current lock status of the inspector window
        /// </summary>
        /// <returns>True if locked</returns>
        private static bool GetInspectorLockStatus() {
            try {
                var assembly = Assembly.GetAssembly(typeof(UnityEditor.Editor));
                var type = assembly.GetType("UnityEditor.InspectorWindow");
                var property = type.GetProperty("isLocked");
                var window = EditorWindow.GetWindow(type);

                return (bool)property.GetValue(window, null);
            } catch(Exception e) {
                Debug.LogError("An error occurred while locking the inspector, Has the API changed? - " + e.Message);
                // Any failure is reported as false, the same value an unlocked inspector gives.
                return false;
            }
        }
    }
}

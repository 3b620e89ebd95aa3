using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace UMod.Shared.Editor {

    /// <summary>
    /// InitializeOnLoad runs the static setup after every script reload, which also drops any
    /// running tasks.
    /// </summary>
    [InitializeOnLoad]
    public static class EditorCoroutine {
        public static Action<Exception> onExceptionRaised;

        /// <summary>
        /// Tasks form a stack: only the most recently started task advances, and older ones wait
        /// until it ends.
        /// </summary>
        private static Stack<EditorCoroutineTask> runningTasks = new Stack<EditorCoroutineTask>();
        private static bool isRunning = false;

        /// <summary>
        /// Starts an editor coroutine if it isn't already playing. Will keep updating until complete
        /// </summary>
        /// <param name="routine"></param>
        /// <param name="onComplete"></param>
        /// <returns></returns>
        public static EditorCoroutineTask Run(IEnumerator routine, Action onComplete = null) {
            if(routine == null) return null;
            var task = new EditorCoroutineTask(routine);
            // Callbacks are wrapped so a null onComplete or handler is tolerated by
            // ModEvent.Invoke.
            task.onComplete += () => {
                ModEvent.Invoke(onComplete);
            };

            task.onException += (Exception e) => {
                ModEvent.Invoke(onExceptionRaised, e);
            };

            runningTasks.Push(task);
            // The update hook is added only once, so starting many tasks does not step them
            // several times per frame.
            if(!isRunning) {
                Start();
            }
            return task;
        }

        /// <summary>
        /// Runs a full routine immediatly, no further updates will ever occur
        /// </summary>
        /// <param name="routine"></param>
        /// <returns></returns>
        public static void RunImmediate(IEnumerator routine) {
            if(routine == null) return;
            try {
                // Runs every step in one call, blocking the editor until the routine ends; yielded
                // values are ignored.
                while(routine.MoveNext()) {
                }
            } catch(Exception e) {
                ModEvent.Invoke(onExceptionRaised, e);
            }
        }

        /// <summary>
        /// Stops all coroutines
        /// </summary>
        public static void CancelAll() {
            Stop();
        }

        /// <summary>
        /// Starts solving the running tasks
        /// </summary>
        private static void Start() {
            EditorApplication.update += OnUpdate;
            isRunning = true;
        }

        /// <summary>
        /// Stops solving the running tasks, no further updates will occur
        /// </summary>
        private static void Stop() {
            // Stopping drops every pending task without calling its completion callback.
            EditorApplication.update -= OnUpdate;
            isRunning = false;
            runningTasks.Clear();
        }

        /// <summary>
        /// Called by unity every editor update iteration
        /// </summary>
        private static void OnUpdate() {
            if(runningTasks.Count == 0) {
                Stop();
            } else {
                // One step per editor update, e.g. a routine with 10 yields takes 10 updates to
                // finish.
                var top = runningTasks.Peek();
                bool hasNext = top.MoveNext();
                if(!hasNext) EndTask(top);
            }

        }

        /// <summary>
        /// Called to end a task in the routine stack
        /// </summary>
        private static void EndTask(EditorCoroutineTask task) {
            // Removes the task that ended, not tasks its last step or callbacks started above it.
            runningTasks = new Stack<EditorCoroutineTask>(runningTasks.Where(t => t != task).Reverse());
            if(runningTasks.Count == 0) Stop();
        }
    }
}

/*
 * Wraps an IEnumerator so each MoveNext advances it one step, raising onComplete when it finishes
 * and onException if a step throws.
 */
using System;
using System.Collections;

namespace UMod.Shared.Editor {

    public sealed class EditorCoroutineTask : IEnumerator {
        public Action onComplete;
        public Action<Exception> onException;

        private IEnumerator innerRoutine = null;

        public EditorCoroutineTask(IEnumerator task) {
            if(task == null) throw new ArgumentNullException("task");
            innerRoutine = task;
        }

        public object Current => null;

        public bool MoveNext() {
            bool hasNext = false;
            try {
                hasNext = innerRoutine.MoveNext();
            } catch(Exception e) {
                ModEvent.Invoke(onException, e);
                // Reporting false after an exception makes the caller treat the task as finished,
                // so onComplete is not raised for it.
                return false;
            }

            if(!hasNext) {
                ModEvent.Invoke(onComplete);
            }
            return hasNext;
        }

        public void Reset() {
            innerRoutine.Reset();
        }
    }
}

/*
 * Tracks build progress as whole finished steps plus a 0..1 fraction of the current step, and
 * mirrors it into the editor's cancelable progress bar. SetMaxTasks sets the step count and
 * NextTask advances one step, while steps report their fraction and task name. Each change that
 * alters a value redraws the bar, and pressing cancel there sets IsCancelled for the build to
 * poll.
 */
using System;

using UnityEditor;
using UnityEngine;

namespace UMod.BuildEngine
{
    [Serializable]
    public sealed class BuildProgress
    {
        public string CurrentTask
        {
            get { return currentTask; }
        }

        public float CurrentProgress
        {
            get
            {
                float prog = currentProgressTask;
                prog += currentProgress;
                // The build sequence sets a positive count when it is created, before any step
                // reports progress; while it is zero this divides by zero and yields NaN or infinity.
                return prog / maxProgressTasks;
            }
        }

        public int CurrentPercentage
        {
            // Truncates rather than rounds: 1.5 of 4 steps gives 0.375, shown as 37.
            get { return (int)(CurrentProgress * 100); }
        }

        public bool IsCancelled
        {
            get { return cancelled; }
        }

        private int maxProgressTasks = 0;
        private int currentProgressTask = 0;
        private float currentProgress = 0;
        private string currentTask = string.Empty;
        private bool cancelled = false;
        internal string modName = "";

        internal void SetMaxTasks(int amount)
        {
            maxProgressTasks = amount;
        }

        internal void NextTask()
        {
            // Clamped to the step count, so extra calls never push the total past 1. The new step
            // starts at zero fraction.
            currentProgressTask++;
            if (currentProgressTask > maxProgressTasks)
                currentProgressTask = maxProgressTasks;
            currentProgress = 0;
        }

        public void SetCurrentProgress(float progress)
        {
            var progressClamped = Mathf.Clamp01(progress);
            // Skipping unchanged values avoids redrawing the editor bar on every repeated call.
            if (currentProgress == progressClamped)
                return;

            currentProgress = progressClamped;
            DisplayProgressWindow();
        }

        public void SetCurrentProgress(int numberOfTasks, int currentTask)
        {
            float progress = 0;
            // A zero task count reports 0 instead of dividing. A current task above the count is
            // capped, so 5 of 4 gives 1 and 3 of 4 gives 0.75.
            if (numberOfTasks != 0)
            {
                if (currentTask > numberOfTasks)
                    currentTask = numberOfTasks;

                progress = (float)currentTask / (float)numberOfTasks;
            }
            SetCurrentProgress(progress);
        }

        public void SetCurrentTask(string taskName)
        {
            if (currentTask == taskName)
                return;

            currentTask = taskName;
            DisplayProgressWindow();
        }

        public void DisplayProgressWindow()
        {
            // With modName "Foo" at 37% the title reads "Building Mod - Foo (37%)"; an empty name
            // drops the " - Foo" part.
            var name = string.Format("Building Mod{0} ({1}%)", string.IsNullOrEmpty(modName) ? string.Empty : string.Format(" - {0}", modName), CurrentPercentage);
            var cancel = EditorUtility.DisplayCancelableProgressBar(name, currentTask, CurrentProgress);
            // Nothing in this class sets the flag back to false, so a cancel persists for the life
            // of the instance.
            if (cancel)
                cancelled = true;
        }

        public void CloseProgressWindow()
        {
            EditorUtility.ClearProgressBar();
        }
    }

}

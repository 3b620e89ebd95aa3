using System;
using UnityEditor;
using UMod.Shared;
using UMod.BuildEngine.Build.Sequence;

namespace UMod.BuildEngine.Build
{
    /// <summary>
    /// Executes the build sequence for a mod
    /// </summary>
    sealed class BuildSequence
    {
        /// <summary>
        /// The progress total also counts loaded build processors, so it can exceed the task count
        /// of the three steps.
        /// </summary>
        public int TotalBuildSteps { get { return preStep.Tasks.Length + mainStep.Tasks.Length + cleanupStep.Tasks.Length + BuildProcessor.LoadedProcessorCount; } }

        BuildContext context = null;

        public PreBuildStep preStep = new PreBuildStep();
        public MainBuildStep mainStep = new MainBuildStep();
        public CleanupBuildStep cleanupStep = new CleanupBuildStep();

        public BuildSequence(BuildContext context)
        {
            this.context = context;
            context.Progress.SetMaxTasks(TotalBuildSteps);
        }

        /// <summary>
        /// Execute the entire buildstep sequence
        /// </summary>
        public void Run()
        {
            context.Progress.SetMaxTasks(TotalBuildSteps);

            Exception thrownException = null;
            // Script reloads are blocked during pre-build so a recompile cannot reload the domain
            // in the middle of a step.
            EditorApplication.LockReloadAssemblies();

            // Execute the pre-build scripts
            thrownException = RunBuildStep(preStep);
            // Unlocked right after pre-build so the main step runs with normal reloads.
            EditorApplication.UnlockReloadAssemblies();

            if (thrownException != null)
            {
                // Pre-build failed, show the error 
                DisplayPreBuildError(thrownException);
                // FailBuild runs the cleanup step, restoring modified assets and removing the backup.
                context.Engine.FailBuild(BuildEndStatus.Failed, context.Progress.CurrentTask);
                return;
            }

            // Begin the main build 
            thrownException = RunBuildStep(mainStep);
            if (thrownException != null)
            {
                // Main build failed, show the error 
                DisplayMainBuildError(thrownException);
                context.Engine.FailBuild(BuildEndStatus.Failed, context.Progress.CurrentTask);
                return;
            }

            // Clean-up
            RunCleanup();
            
            // We are all done.
            context.Engine.CompleteBuild();
        }

        /// <summary>
        /// Run the cleanup build sequence
        /// </summary>
        public void RunCleanup()
        {
            var thrownException = RunBuildStep(cleanupStep);
            if (thrownException != null)
            {
                // Cleanup failed, show the error 
                DisplayCleanupError(thrownException);
            }
        }

        /// <summary>
        /// Executes all tasks in a build step, sharing context. Catching any unknown exceptions and returning them.
        /// </summary>
        System.Exception RunBuildStep(BuildStep step)
        {
            // The context is set just before running, so tasks must not use it before then.
            step.Context = context;

            System.Exception thrownException = null;

            foreach (var task in step.Tasks)
            {
                try
                {
                    task();
                }
                catch (System.Exception excep)
                {
                    thrownException = excep;
                }
                // Tick the progress bar forward by one step
                context.Progress.NextTask();

                if (thrownException != null)
                {
                    // Build failed, no point in carrying on through the rest of this build step
                    break;
                }
            }

            return thrownException;
        }

        /// <summary>
        /// Report a critial error, happened during the pre-build process
        /// </summary>
        void DisplayPreBuildError(System.Exception thrownException)
        {
            Log.Error(this, "Exception thrown during pre-pass build process: ", thrownException);
            context.Report.Header("Critical Error (Pre-build pass)", true);
            context.Report.Message("The build will be aborted as the error was unrecoverable");
            context.Report.Error(thrownException.ToString());
            context.Report.DumpCallStack();
            context.Report.Message("Trying project cleanup before we abort!");
        }

        /// <summary>
        /// Report a critial error, happened during the main build process
        /// </summary>
        void DisplayMainBuildError(System.Exception thrownException)
        {
            Log.Error(this, "Exception thrown during main build process: ", thrownException);
            context.Report.Header("Critical Error (Main build pass)", true);
            context.Report.Message("The build will be aborted as the error was unrecoverable");
            context.Report.Error(thrownException.ToString());
            context.Report.DumpCallStack();
            context.Report.Message("Trying project cleanup before we abort!");
        }

        /// <summary>
        /// Report a critial error, happened during the cleanup process
        /// </summary>
        void DisplayCleanupError(System.Exception thrownException)
        {
            // Dump error to log, and print a message to the user letting them know the project may be in an unuseable state
            // which is extremely bad
            Log.Error(this, "Exception thrown during cleanup proceedure: ", thrownException);
            // The backup location is printed so files can be recovered by hand; it is null when
            // cleanup already removed it.
            Log.Error(this, "Your project may be in an unusable state. You may need to manually recover your project from the following location: ",
                 context.BackupLocation.Location);

            context.Report.Header("Critical Error (Cleanup pass)", true);
            context.Report.Message("The build may have succeeded but the cleanup pass failed to complete without error");
            context.Report.Error(thrownException.ToString());
            context.Report.DumpCallStack();
            context.Report.Warning("Your project may be in an unusable state because the cleanup pass failed");
            context.Report.Warning("It is recommended that you check your project assets for any errors");
            context.Report.Space();

            // Let the user know assets were backed up, in case they need to manually restore it!
            context.Report.Message("You may need to manually restore some project assets");
            context.Report.Message("Project assets were backed up at the following location: {0}", context.BackupLocation.Location);
            context.Report.Space();

            context.Report.Message("The following task caused cleaup to fail: {0}", context.Progress.CurrentTask);
            context.Report.Message("Build progress at time of fail: {0}%", context.Progress.CurrentPercentage);
        }
    }
}

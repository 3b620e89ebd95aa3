using UMod.BuildEngine.Exceptions;

namespace UMod.BuildEngine.Build
{
    /// <summary>
    /// Controls a moderately self-contained step in the build pass
    /// </summary>
    abstract class BuildStep
    {
        /// <summary>
        /// An array of build tasks  to perform
        /// </summary>
        public abstract System.Action[] Tasks { get; }

        /// <summary>
        /// The context this build step lives in
        /// </summary>
        public BuildContext Context { get { return context; } internal set { context = value; } }

        /// <summary>
        /// Descriptive name of the build step type
        /// </summary>
        public string StepTypeDescription { get { return stepTypeDescription; } }

        BuildContext context = null;
        string stepTypeDescription = string.Empty;

        /// <summary>
        /// Stores the type name of the build step as its description
        /// </summary>
        public BuildStep()
        {
            // The type name is the description, so renaming a step class changes what is shown.
            stepTypeDescription = GetType().Name;
        }

        /// <summary>
        /// Throws a beautiful exception unique to the build engine
        /// </summary>
        protected virtual void Fail(string reason)
        {
            // Throwing is the only way a task reports failure, since the sequence catches
            // exceptions per task.
            throw new ModBuildException(reason);
        }
    }
}

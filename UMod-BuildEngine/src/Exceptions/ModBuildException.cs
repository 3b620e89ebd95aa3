/*
 * Exception raised when a mod build cannot complete; BuildStep.Fail throws it with a reason.
 */
using System;

namespace UMod.BuildEngine.Exceptions
{
    /// <summary>
    /// Thrown if the mod failed to build
    /// </summary>
    internal sealed class ModBuildException : Exception
    {
        /// <summary>
        /// Default text used only by the parameterless constructor.
        /// </summary>
        const string message = "Failed to build the mod";

        public ModBuildException() : base(message)
        {
        }

        public ModBuildException(string message) : base(message)
        {
        }

        public ModBuildException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}

using System;

namespace UMod.Shared.Exceptions
{
    /// <summary>
    /// Used when an error occurs in the loading process and does not have a more specific exception type
    /// </summary>
    public sealed class ModLoadException : Exception
    {
        /// <summary>
        /// Only a message can be given; no inner exception can be attached.
        /// </summary>
        public ModLoadException(string message) : base(message) { }
    }
}

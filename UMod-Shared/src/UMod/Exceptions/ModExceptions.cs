#region Namespaces

using System;

#endregion Namespaces

namespace UMod.Exceptions
{
    /// <summary>
    /// Thrown when the specified raw mod directory could not be loaded or is not valid.
    /// </summary>
    [Serializable]
    public sealed class InvalidModDirectoryException : Exception
    {
        #region Constructors

        /// <summary>
        /// Default text for the parameterless constructor only; the other two constructors replace
        /// it entirely with the caller's message instead of adding to it.
        /// </summary>
        private const string msg = "The specified mod directory is invalid";

        /// <summary>
        /// Initializes an instance using default messages.
        /// </summary>
        public InvalidModDirectoryException() : base(msg) { }

        /// <summary>
        /// Initializes an instance using a provided error message.
        /// </summary>
        /// <param name="message">Error message.</param>
        public InvalidModDirectoryException(string message) : base(message) { }

        /// <summary>
        /// Initializes an instance using a provided error message nad innter exception.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="inner">Inner exception.</param>
        public InvalidModDirectoryException(string message, Exception inner) : base(message, inner) { }

        #endregion Constructors
    }

    /// <summary>
    /// Thrown when the specified mod path could not be loaded or is not valid.
    /// </summary>
    [Serializable]
    public sealed class InvalidModPathException : Exception
    {
        #region Constructors

        /// <summary>
        /// Used only when no message is given. This type derives directly from Exception, so a
        /// catch for ArgumentException or IOException will not catch it.
        /// </summary>
        private const string msg = "The specified mod path is invalid";

        /// <summary>
        /// Initializes an instance using default messages.
        /// </summary>
        public InvalidModPathException() : base(msg) { }

        /// <summary>
        /// Initializes an instance using a provided error message.
        /// </summary>
        /// <param name="message">Error message.</param>
        public InvalidModPathException(string message) : base(message) { }

        /// <summary>
        /// Initializes an instance using a provided error message nad innter exception.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="inner">Inner exception.</param>
        public InvalidModPathException(string message, Exception inner) : base(message, inner) { }

        #endregion Constructors
    }

    /// <summary>
    /// Thrown when the specified mod server is invalid. Indicates the specified URL is not properly formmatted or points to a source that is not valid.
    /// </summary>
    [Serializable]
    public sealed class InvalidModServerException : Exception
    {
        #region Constructors

        /// <summary>
        /// The default text names no URL; pass a message with the URL, since this type reports a
        /// badly formatted or unusable server address.
        /// </summary>
        private const string msg = "The specified mod server is invalid";

        /// <summary>
        /// Initializes an instance using default messages.
        /// </summary>
        public InvalidModServerException() : base(msg) { }

        /// <summary>
        /// Initializes an instance using a provided error message.
        /// </summary>
        /// <param name="message">Error message.</param>
        public InvalidModServerException(string message) : base(message) { }

        /// <summary>
        /// Initializes an instance using a provided error message nad innter exception.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="inner">Inner exception.</param>
        public InvalidModServerException(string message, Exception inner) : base(message, inner) { }

        #endregion Constructors
    }

    /// <summary>
    /// Thrown when attempting to use the beta version of uMod after it has expired.
    /// </summary>
    [Serializable]
    public sealed class ModBetaException : Exception
    {
        #region Constructors

        /// <summary>
        /// Shown only by the parameterless constructor. The text is written for the end user and
        /// states the next step to take, so it can be shown as it is.
        /// </summary>
        private const string msg = "The uMod open beta is no longer active. You will need to purchase the full version to continue using uMod";

        /// <summary>
        /// Initializes an instance using default messages.
        /// </summary>
        public ModBetaException() : base(msg) { }

        /// <summary>
        /// Initializes an instance using a provided error message.
        /// </summary>
        /// <param name="message">Error message.</param>
        public ModBetaException(string message) : base(message) { }

        /// <summary>
        /// Initializes an instance using a provided error message nad innter exception.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="inner">Inner exception.</param>
        public ModBetaException(string message, Exception inner) : base(message, inner) { }

        #endregion Constructors
    }

    /// <summary>
    /// Thrown when a mod is formatted incorrectly and cannot be loaded.
    /// </summary>
    [Serializable]
    public sealed class ModFormatException : FormatException
    {
        #region Constructors

        /// <summary>
        /// This type derives from FormatException, so existing catch blocks for FormatException
        /// also catch it; pass a message to say which part of the mod was malformed.
        /// </summary>
        private const string msg = "The input string was incorrectly formatted";

        /// <summary>
        /// Initializes an instance using default messages.
        /// </summary>
        public ModFormatException() : base(msg) { }

        /// <summary>
        /// Initializes an instance using a provided error message.
        /// </summary>
        /// <param name="message">Error message.</param>
        public ModFormatException(string message) : base(message) { }

        /// <summary>
        /// Initializes an instance using a provided error message nad innter exception.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="inner">Inner exception.</param>
        public ModFormatException(string message, Exception inner) : base(message, inner) { }

        #endregion Constructors
    }

    /// <summary>
    /// Thrown when attempting to use a mod interface before the mod has been activated.
    /// </summary>
    [Serializable]
    public sealed class ModNotActivatedException : Exception
    {
        #region Constructors

        /// <summary>
        /// Covers the state after a valid mod is loaded but before it is activated;
        /// ModNotLoadedException covers the earlier state.
        /// </summary>
        private const string msg = "The host has a valid mod loaded but it has not yet been activated";

        /// <summary>
        /// Initializes an instance using default messages.
        /// </summary>
        public ModNotActivatedException() : base(msg) { }

        /// <summary>
        /// Initializes an instance using a provided error message.
        /// </summary>
        /// <param name="message">Error message.</param>
        public ModNotActivatedException(string message) : base(message) { }

        /// <summary>
        /// Initializes an instance using a provided error message nad innter exception.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="inner">Inner exception.</param>
        public ModNotActivatedException(string message, Exception inner) : base(message, inner) { }

        #endregion Constructors
    }

    /// <summary>
    /// Thrown when attempting to use a mod interface before the mod has been loaded.
    /// </summary>
    [Serializable]
    public sealed class ModNotLoadedException : Exception
    {
        #region Constructors

        /// <summary>
        /// Default for the earliest state, when no valid mod is loaded at all; once one is loaded,
        /// ModNotActivatedException applies instead.
        /// </summary>
        private const string msg = "The host does not have a valid mod loaded";

        /// <summary>
        /// Initializes an instance using default messages.
        /// </summary>
        public ModNotLoadedException() : base(msg) { }

        /// <summary>
        /// Initializes an instance using a provided error message.
        /// </summary>
        /// <param name="message">Error message.</param>
        public ModNotLoadedException(string message) : base(message) { }

        /// <summary>
        /// Initializes an instance using a provided error message nad innter exception.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="inner">Inner exception.</param>
        public ModNotLoadedException(string message, Exception inner) : base(message, inner) { }

        #endregion Constructors
    }

    /// <summary>
    /// Thrown when attempting to use an unsupported feature.
    /// </summary>
    [Serializable]
    public sealed class ModNotSupportedException : NotSupportedException
    {
        #region Constructors

        /// <summary>
        /// This type derives from NotSupportedException, so catch blocks for that type, including
        /// those written around standard library calls, also catch it.
        /// </summary>
        private const string msg = "The requested feature is not supported";

        /// <summary>
        /// Initializes an instance using default messages.
        /// </summary>
        public ModNotSupportedException() : base(msg) { }

        /// <summary>
        /// Initializes an instance using a provided error message.
        /// </summary>
        /// <param name="message">Error message.</param>
        public ModNotSupportedException(string message) : base(message) { }

        /// <summary>
        /// Initializes an instance using a provided error message nad innter exception.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="inner">Inner exception.</param>
        public ModNotSupportedException(string message, Exception inner) : base(message, inner) { }

        #endregion Constructors
    }

    /// <summary>
    /// Thrown when a mod reflection call fails due to an invalid name or binding flags.
    /// </summary>
    [Serializable]
    public sealed class ModReflectionException : Exception
    {
        #region Constructors

        /// <summary>
        /// The default text names no member; pass a message with the member name and binding flags,
        /// since this type reports a failed reflection lookup.
        /// </summary>
        private const string msg = "Failed to reflect modded type";

        /// <summary>
        /// Initializes an instance using default messages.
        /// </summary>
        public ModReflectionException() : base(msg) { }

        /// <summary>
        /// Initializes an instance using a provided error message.
        /// </summary>
        /// <param name="message">Error message.</param>
        public ModReflectionException(string message) : base(message) { }

        /// <summary>
        /// Initializes an instance using a provided error message nad innter exception.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="inner">Inner exception.</param>
        public ModReflectionException(string message, Exception inner) : base(message, inner) { }

        #endregion Constructors
    }

    /// <summary>
    /// Thrown when a modded script generates a runtime error.
    /// </summary>
    [Serializable]
    public sealed class ModScriptException : Exception
    {
        #region Constructors

        /// <summary>
        /// Wrap the script's own error with the three-argument constructor so that it is kept, with
        /// its stack trace, as the inner exception.
        /// </summary>
        private const string msg = "A modded script generated a runtime error";

        /// <summary>
        /// Initializes an instance using default messages.
        /// </summary>
        public ModScriptException() : base(msg) { }

        /// <summary>
        /// Initializes an instance using a provided error message.
        /// </summary>
        /// <param name="message">Error message.</param>
        public ModScriptException(string message) : base(message) { }

        /// <summary>
        /// Initializes an instance using a provided error message nad innter exception.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="inner">Inner exception.</param>
        public ModScriptException(string message, Exception inner) : base(message, inner) { }

        #endregion Constructors
    }

    /// <summary>
    /// Thrown when a mod makes a call that does not have the expected security requirements.
    /// </summary>
    [Serializable]
    public sealed class ModSecurityException : Exception
    {
        #region Constructors

        /// <summary>
        /// Default text for the parameterless constructor; the other constructors replace it with
        /// the caller's text.
        /// </summary>
        private const string msg = "The mod does not have the required previledges";

        /// <summary>
        /// Initializes an instance using default messages.
        /// </summary>
        public ModSecurityException() : base(msg) { }

        /// <summary>
        /// Initializes an instance using a provided error message.
        /// </summary>
        /// <param name="message">Error message.</param>
        public ModSecurityException(string message) : base(message) { }

        /// <summary>
        /// Initializes an instance using a provided error message nad innter exception.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="inner">Inner exception.</param>
        public ModSecurityException(string message, Exception inner) : base(message, inner) { }

        #endregion Constructors
    }

    /// <summary>
    /// Thrown when uMod is running in trial mode and an action requires the full version.
    /// </summary>
    [Serializable]
    public sealed class ModTrialException : Exception
    {
        #region Constructors

        /// <summary>
        /// Distinct from ModBetaException: this one reports trial mode, that one an expired beta.
        /// Both are sealed and share only Exception as their base.
        /// </summary>
        private const string msg = "uMod is running in trial mode";

        /// <summary>
        /// Initializes an instance using default messages.
        /// </summary>
        public ModTrialException() : base(msg) { }

        /// <summary>
        /// Initializes an instance using a provided error message.
        /// </summary>
        /// <param name="message">Error message.</param>
        public ModTrialException(string message) : base(message) { }

        /// <summary>
        /// Initializes an instance using a provided error message nad innter exception.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="inner">Inner exception.</param>
        public ModTrialException(string message, Exception inner) : base(message, inner) { }

        #endregion Constructors
    }
}

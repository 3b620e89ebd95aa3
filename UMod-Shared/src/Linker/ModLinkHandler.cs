using System;

namespace UMod.Shared.Linker
{
    /// <summary>
    /// Struct defines all of the internal behaviors.
    /// </summary>
    internal struct ModLinkHandler
    {
        #region Fields

        /// <summary>
        /// As a struct, a copy is independent, so setting fields on a copy leaves the original
        /// unchanged.
        /// </summary>
        public LinkTypeHandlerAttribute attribute;

        public Type linkerType;

        #endregion Fields
    }
}

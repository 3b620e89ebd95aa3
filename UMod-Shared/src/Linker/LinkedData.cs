#region Namespaces

using System;
using UnityEngine;

#endregion Namespaces

namespace UMod.Shared.Linker
{
    #region Structs

    /// <summary>
    /// Represents an object that was disabled at project load time but must be loaded in its disabled state into the host application.
    /// </summary>
    [Serializable]
    internal struct LinkAnchorNode
    {
        #region Fields

        /// <summary>
        /// GameObject to anchor.
        /// </summary>
        public GameObject gameObject;

        /// <summary>
        /// Whether GameObject is initially active or inactive on project load.
        /// </summary>
        public bool initialEnabledState;

        #endregion Fields
    }

    /// <summary>
    /// References mini members that have been virtually attached to game components and instances of modded types created in the host application.
    /// </summary>
    [Serializable]
    internal struct LinkInstanceMember
    {
        #region Fields

        /// <summary>
        /// Instance member name
        /// </summary>
        public string memberName;

        /// <summary>
        /// Referenced mini member
        /// </summary>
        public LinkMember memberLink;

        #endregion Fields
    }

    /// <summary>
    /// Specifies how a mini member is referenced on a game component.
    /// </summary>
    [Serializable]
    enum LinkType
    {
        /// <summary>
        /// Load a script member at run-time (allows hot reloading). Suitable for debug mode.
        /// </summary>
        GameScriptLink,
        /// <summary>
        /// Uses the compiled version of the mini member verbatim, bypass runtime loading. Suitable for release mode.
        /// </summary>
        CompileTimeLink
    }

    #endregion Structs
}

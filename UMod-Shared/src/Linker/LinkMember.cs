using System;
using System.Collections.Generic;
using UnityEngine;
using UMod.Shared;

namespace UMod.Shared.Linker
{
    /// <summary>
    /// It derives from ScriptableObject so Unity can serialize polymorphic handler graphs by
    /// reference. Instances must be made with CreateInstance.
    /// </summary>
    [Serializable]
    internal abstract class LinkMember : ScriptableObject
    {
        // Scriptable Object Link to Parent Child Behaviour 
        [HideInInspector][SerializeField]
        protected LinkBehaviour behaviour = null;

        // Gets the Member This Reference Points To
        public abstract IEnumerable<LinkMember> Members
        {
            // Child links, used for owner propagation. Leaf handlers return nothing.
            get;
        }

        // Gets or sets the behaviour owner for this link handler
        public LinkBehaviour Behaviour
        {
            get { return behaviour; }
            // Internal so that only the linker code can move ownership.
            internal set { behaviour = value; }
        }

        // Serializes an object instance
        public abstract void Serialize(Type type, object instance);

        // Deserialize an object instance into a mod runtime assembly (given the type)
        public abstract object Deserialize(Type type);

        // Converts the member to a human readable string
        public abstract override string ToString();
    }
}

using System;
using UnityEngine;

namespace UMod.Shared.Linker.TypeHandler
{
    /// <summary>
    /// Responsible for serializing a gradient to and from a mod assembly.
    /// </summary>
    [LinkTypeHandler(typeof(Gradient), false)]
    internal sealed class TypeHandler_Gradient : LinkHandler<Gradient>
    {
        // Asset Wrapper
        [SerializeField]
        private Gradient gradient = new Gradient();

        // Object Value
        protected override Gradient PersistentValue
        {
            get { return gradient; }
            set
            {
                // The reference is kept and not cloned, so it is shared with the serialized source
                // object.
                gradient = value;
            }
        }
    }
}

using System;
using UnityEngine;

namespace UMod.Shared.Linker.TypeHandler
{
    /// <summary>
    /// Responsible for serializing an animation curve to and from a mod assembly.
    /// </summary>
    [LinkTypeHandler(typeof(AnimationCurve), false)]
    internal sealed class TypeHandler_AnimationCurve : LinkHandler<AnimationCurve>
    {
        // Asset Wrapper
        [SerializeField]
        private AnimationCurve curve = new AnimationCurve();

        // Object Value
        protected override AnimationCurve PersistentValue
        {
            get { return curve; }
            set
            {
                // The reference is stored as it is and not copied, so later edits to the source
                // curve show up here.
                curve = value;
            }
        }
    }
}

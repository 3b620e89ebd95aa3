/*
 * Serializable handlers that each store one linked value for a family of types, declaring through
 * LinkTypeHandler attributes which types they cover. Each handler keeps its value in a single
 * Unity-serialized private field and exposes it to the LinkHandler base through the
 * PersistentValue property, so the value is kept by Unity serialization. Several source types can
 * share one storage type, such as all integer types held in a long.
 */
#region Namespaces

using System;
using UnityEngine;

#endregion Namespaces

namespace UMod.Shared.Linker.TypeHandler
{
    #region Structs

    [Serializable]
    [LinkTypeHandler(typeof(bool), false)]
    internal sealed class TypeHandler_PrimitiveBool : LinkHandler<bool>
    {
        #region Fields

        [SerializeField]
        private bool value = false;

        #endregion Fields

        protected override bool PersistentValue { get { return value; } set { this.value = value; } }
    }

    /// <summary>
    /// Both float and double values are held in a double field, so one handler covers both
    /// floating-point types.
    /// </summary>
    [Serializable]
    [LinkTypeHandler(typeof(float), false)]
    [LinkTypeHandler(typeof(double), false)]
    internal sealed class TypeHandler_PrimitiveDecimal : LinkHandler<double>
    {
        #region Fields

        [SerializeField]
        private double value = 0;

        #endregion Fields

        protected override double PersistentValue { get { return value; } set { this.value = value; } }
    }

    /// <summary>
    /// Enum values are stored in an int field rather than as an enum type.
    /// </summary>
    [Serializable]
    [LinkTypeHandler(typeof(Enum), true)]
    internal sealed class TypeHandler_PrimitiveEnum : LinkHandler<int>
    {
        #region Fields

        [SerializeField]
        private int enumValue = 0;

        #endregion Fields

        protected override int PersistentValue { get { return enumValue; } set { enumValue = value; } }
    }

    /// <summary>
    /// Nine integral and char types share one long field; the attributes list every type this
    /// handler is registered for.
    /// </summary>
    [Serializable]
    [LinkTypeHandler(typeof(byte), false)]
    [LinkTypeHandler(typeof(short), false)]
    [LinkTypeHandler(typeof(int), false)]
    [LinkTypeHandler(typeof(long), false)]
    [LinkTypeHandler(typeof(sbyte), false)]
    [LinkTypeHandler(typeof(ushort), false)]
    [LinkTypeHandler(typeof(uint), false)]
    [LinkTypeHandler(typeof(ulong), false)]
    [LinkTypeHandler(typeof(char), false)]
    internal sealed class TypeHandler_PrimitiveInt : LinkHandler<long>
    {
        #region Fields

        [SerializeField]
        private long value = 0;

        #endregion Fields

        protected override long PersistentValue { get { return value; } set { this.value = value; } }
    }

    [Serializable]
    [LinkTypeHandler(typeof(string), false)]
    internal sealed class TypeHandler_PrimitiveString : LinkHandler<string>
    {
        #region Fields

        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        [SerializeField]
        private string value = string.Empty;

        #endregion Fields

        protected override string PersistentValue { get { return value; } set { this.value = value; } }
    }

    [Serializable]
    [LinkTypeHandler(typeof(UnityEngine.Object), true)]
    internal sealed class TypeHandler_UnityObject : LinkHandler<UnityEngine.Object>
    {
        #region Fields

        [SerializeField]
        private UnityEngine.Object value = null;

        #endregion Fields

        protected override UnityEngine.Object PersistentValue { get { return value; } set { this.value = value; } }
    }

    #endregion Structs
}

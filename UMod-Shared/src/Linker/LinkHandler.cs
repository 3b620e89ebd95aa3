using System;
using System.Collections.Generic;
using UnityEngine;

namespace UMod.Shared.Linker
{
    // A Linker Handler that encapsulates a Type and defines its linking behaviour 
    [Serializable]
    internal abstract class LinkHandler<T> : LinkMember
    {
        // Internal Value!
        protected abstract T PersistentValue { get; set; }

        /// <summary>
        /// Set here and never read in this class.
        /// </summary>
        private bool arrayInitialized = false;

        public override IEnumerable<LinkMember> Members
        {
            // Typed handlers are leaves with no nested links.
            get { yield break; }
        }

        // Serialize From Type Handler
        public override void Serialize(Type type, object instance)
        {
            try
            {
                // Only primitive T goes through Convert.ChangeType. Example: an int 3 stored by a
                // float handler becomes 3.0f.
                instance = ConvertToHandledType(instance, typeof(T));
                PersistentValue = (T)instance;
            }
            catch (InvalidCastException ex)
            {
                // Only cast failures are caught. FormatException or OverflowException from
                // ChangeType still propagate.
                Log.Warning(this, @"Failed store value: " + ex);
            }
        }

        // Deserialize To Type Handler
        public override object Deserialize(Type type)
        {
            // Patches Cases Where Objects Cant Be Serialized
            // in the Linker Pass Parsing Because they are non-basic
            // types. Unity Has no Way So far to Check if Something Is Serializable.
            if (IsDefaultValue(PersistentValue))
                return null;

            // Handle Default Values
            object result = PersistentValue;
            if (result == null)
                return null;

            // Convert to handled type
            try
            {
                // Converts back to the requested type when it is a primitive. Other types pass
                // through unchanged.
                result = ConvertFromHandledType(result, type);
            }
            catch (Exception ex)
            {
                Log.Warning(this, @"Failed restore value: " + ex);
                return null;
            }

            return result;
        }

        // Convert Script To String For Debugging
        public override string ToString()
        {
            return string.Format("{0}({1})", GetType().Name, PersistentValue);
        }

        // Convert the specified value to the desired convert type (ie. enumToUint, structBoolean, etc)
        private object ConvertToHandledType(object value, Type convertType)
        {
            // Structs that are primitives
            if (!convertType.IsClass && convertType.IsPrimitive)
            {
                value = Convert.ChangeType(value, convertType);
            }
            return value;
        }

        // Convert the value that is known type back into its reserialized type.
        private object ConvertFromHandledType(object value, Type convertType)
        {
            // Structs that are primitives
            if (!convertType.IsClass && convertType.IsPrimitive)
            {
                value = Convert.ChangeType(value, convertType);
            }
            return value;
        }

        // Values of Primitives Types Like 0, false, etc typically are not serializable
        // to MonoType Store.
        private bool IsDefaultValue(T value)
        {
            // For reference types, EqualityComparer.Default uses the type's Equals, which usually
            // means reference equality for Unity classes.
            return EqualityComparer<T>.Default.Equals(value, default(T));
        }
    }
}

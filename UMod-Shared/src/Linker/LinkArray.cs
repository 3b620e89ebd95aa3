using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Reflection;

namespace UMod.Shared.Linker
{
    /// <summary>
    /// Handles Array Serialization
    /// </summary>
    [Serializable]
    internal sealed class LinkArray : LinkMember
    {
        // Store the Amount of Elements
        [SerializeField]
        private int arrayLength = -1;

        // Represents the linking handlers to each element
        [SerializeField]
        private LinkMember[] elementLinks = new LinkMember[0];

        // Accessible List for Handlers
        // (We want to return only initialized handlers, any element that
        // is linked with a null instance cannot be initialized.
        public override IEnumerable<LinkMember> Members
        {
            get
            {
                // Slots stay null for null source elements (see Serialize), so the loop skips them
                // instead of passing null on to the caller.
                foreach (var member in elementLinks)
                {
                    if (member != null)
                        yield return member;
                }
            }
        }

        // Serialize an Array
        public override void Serialize(Type type, object instance)
        {
            // For List<T> this is T, and for arrays it is the element type. Any other type gives
            // null.
            Type elementType = GetArrayElementOrGenericType(type);

            // They Could Have Generic Lists Here
            Array theArray = instance as Array;
            // A List<T> is not an Array, so the cast above gives null and the list is copied into
            // a new array of its elements.
            if (IsGenericList(type))
            {
                theArray = GenericListToArray(instance, elementType);
            }

            // arrayLength holds the full length, including null elements, so Deserialize can
            // rebuild an array of the same size. Example: [a, null, b] gives 3, with slot 1 left
            // empty.
            arrayLength = theArray.Length;
            elementLinks = new LinkMember[arrayLength];

            // Serialize Each Element
            for (int i = 0; i < theArray.Length; i++) 
            {
                var arrayObj = theArray.GetValue(i);
                if (arrayObj == null)
                    continue;

                // CreateLinkHandler can return null for a type that has no handler, such as a
                // primitive with no registered handler, and then the Serialize call that follows
                // throws.
                elementLinks[i] = ModLinker.CreateLinkHandler(behaviour, elementType);
                elementLinks[i].Serialize(elementType, arrayObj);
            }
        }
        
        // Deserialize into an Array
        public override object Deserialize(Type type)
        {
            Type elementType = GetArrayElementOrGenericType(type);

            // Make a new array with our original serialized number of elements
            Array theArray = Array.CreateInstance(elementType, arrayLength);

            // Load each element and assign into our output array
            for (int i = 0; i < arrayLength; i++)
            {
                // Slots that were null when serialized stay at the element type's default value.
                if (elementLinks[i] == null)
                    continue;

                var obj = elementLinks[i].Deserialize(elementType);
                // A null result leaves the default in place. For value types that default is zero
                // or empty, not null.
                if (obj != null)
                    theArray.SetValue(obj, i);
            }

            // Convert to generic list if valid
            object result = theArray;
            if (IsGenericList(type))
            {
                // ArrayToGenericList gives null if the list cannot be built, so the caller then
                // receives null and not the array.
                result = ArrayToGenericList(theArray, elementType);
            }

            // Output
            return result;
        }

        // Override Convert Script To String For Debugging
        public override string ToString()
        {
            return string.Format("{0}({1})", GetType().Name, arrayLength);
        }

        /// <summary>
        /// Converts a generic list into a system array
        /// </summary>
        /// <param name="genericList"></param>
        /// <param name="elementType"></param>
        /// <returns></returns>
        public static Array GenericListToArray(object genericList, Type elementType)
        {
            // Anything that is not an IList gives null and not an empty array.
            if (!(genericList is IList list))
                return null;

            // Assign list to our array
            Array array = Array.CreateInstance(elementType, list.Count);
            
            int arrIndex = 0;
            foreach (object obj in list)
            {
                // SetValue throws InvalidCastException if an element cannot be stored as
                // elementType.
                array.SetValue(obj, arrIndex);
                arrIndex++;
            }
            return array;
        }

        /// <summary>
        /// Converts a Typed Array into a List<T> typed object.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="elementType"></param>
        /// <returns></returns>
        public static object ArrayToGenericList(Array array, Type elementType)
        {
            try
            {
                Type listType = typeof(List<>);
                listType = listType.MakeGenericType(new Type[] { elementType });
                IList result = (IList)Activator.CreateInstance(listType);
                foreach (object item in array)
                {
                    result.Add(item);
                }
                return result;
            }
            catch (Exception ex)
            {
                // Any failure is logged and turned into null, so the data is dropped without
                // throwing.
                Log.Warning(typeof(LinkArray), "Exception converting system array to generic list {T}, Data loss may occur. (", ex, ")");
                return null;
            }
        }

        // Gets an array element type or the generic type
        public static Type GetArrayElementOrGenericType(Type type)
        {
            Type elementType = null;

            // Determine if its a List<T> type
            if (IsGenericList(type))
            {
                // Only List<T> takes this branch, and it has exactly one generic argument.
                elementType = type.GetGenericArguments()[0];
            }
            else
            {
                elementType = type.GetElementType();
            }
            return elementType;
        }

        // Determines if a Type is a Generic List
        public static bool IsGenericList(Type type)
        {
            if (type.IsGenericType)
            {
                // Only List<> itself matches. Subclasses and other IList types are not treated as
                // lists.
                if (type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    return true;
                }
            }
            return false;
        }
    }
}

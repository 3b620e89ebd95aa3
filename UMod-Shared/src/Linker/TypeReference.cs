using System;
using System.Reflection;
using UnityEngine;

namespace UMod.Shared.Linker
{
    /// <summary>
    /// Reference to type and assembly that contains the type
    /// </summary>
    [Serializable]
    internal sealed class TypeReference
    {
        // Store References to Invocation Delegates
        public static Func<Type, Assembly> onLinkAssembly = null;
        /// <summary>
        /// Hooks supplied from outside. With no subscriber, ModEvent.Invoke is expected to give
        /// null, which leaves assemblyName as "Undefined" and RequestLinkInstance with no result.
        /// </summary>
        public static Func<ModIdentity, TypeReference, object> onLinkRequest = null;

        // Store the target game object that represents
        // the game object this type was delcared in
        private GameObject targetObject = null;

        /// <summary>
        /// Returns the Game Object this Type was delcared in
        /// </summary>
        public GameObject Target
        {
            get { return targetObject; }
        }

        /// <summary>
        /// Returns the same of the current script
        /// </summary>
        public string ScriptName
        {
            get { return scriptName; }
        }

        /// <summary>
        /// Returns the current type string for this reference
        /// </summary>
        public string TypeString
        {
            // Example: "Game.Player, Game, Version=…" is what Type.GetType needs. A name left as
            // "Undefined" only resolves types in the calling assembly or mscorlib.
            get { return string.Format("{0}, {1}", scriptName, assemblyName); }
        }

        /// <summary>
        /// Returns the reflected .NET type for this type reference
        /// </summary>
        public Type ReferenceType
        {
            get { return Type.GetType(TypeString); }
        }

        /// <summary>
        /// Returns if this is a Unity Object Type or a Custom Type
        /// </summary>
        public bool IsUnityType
        {
            // A substring check, so any assembly whose full name contains "UnityEngine" counts.
            get { return assemblyName.Contains(typeof(UnityEngine.Object).Assembly.GetName().Name); }
        }

        public bool IsMonoBehaviour
        {
            get
            {
                return isMonobehaviour;
            }
        }

        // Types we want to run in the assembly that has the LinkBehaviour, default is game assembly
        [SerializeField]
        private string assemblyName = "Undefined";
        [SerializeField]
        private string scriptName = "Undefined";
        [SerializeField]
        private bool isMonobehaviour = true;

        public TypeReference() { }
        public TypeReference(Type type)
        {
            scriptName = type.FullName;
            // True only for MonoBehaviour types, not for ScriptableObject or other Unity objects.
            isMonobehaviour = typeof(MonoBehaviour).IsAssignableFrom(type);
            var assembly = ModEvent.Invoke(onLinkAssembly, type);
            if (assembly != null)
                assemblyName = assembly.FullName;
        }

        // Get a script instance from the current reference
        public object RequestLinkInstance(ModIdentity identity, GameObject go = null)
        {
            // Cache the target game object if the mod implementation wants to
            // handle linking instances with side effects
            targetObject = go;
            return ModEvent.Invoke(onLinkRequest, identity, this);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            TypeReference reference = obj as TypeReference;
            if (reference == null)
                return false;

            // Equality and the hash both depend only on TypeString, so they stay consistent with
            // each other.
            return TypeString == reference.TypeString;
        }

        public override int GetHashCode()
        {
            return TypeString.GetHashCode();
        }

        public override string ToString()
        {
            return TypeString;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UMod.Shared.Linker;

namespace UMod.Shared.Linker
{
    /// <summary>
    /// Reroutes serialized script instance and re-assigns it to a script in mod runtime.
    /// </summary>
    [Serializable]
    [ModDontCompile]
    internal sealed class LinkBehaviour : MonoBehaviour
    {
        // Our Mod Core Script Assembly Skip List
        private static string[] skipAssemblies = new string[]
        {
            "Unity",
        };

        // We Want an Event for Link Discovery to start linking process
        public static event Action<LinkBehaviour> OnLinkCreated;

        // Store the type of link for this handler (if the game consumes it at compile time and
        //  we'd rather assume the game knows more than we'd like it to know.
        private LinkType linkType = LinkType.GameScriptLink;

        // Max Recursion to Prevent Stack Overflow
        private bool isRelinked = false;

        // Stores Identification Linking
        [SerializeField]
        private TypeReference typeReference = null;

        // Stores Data For the Link Handler.
        [SerializeField]
        private LinkInstance instance = null;

        /// <summary>
        /// An empty Awake on purpose. Relinking is driven by LinkAnchor or ModLinker, not by this
        /// component waking up.
        /// </summary>
        private void Awake() { }

        // Get the Object Identity
        public ModObjectIdentity ObjectIdentity
        {
            get { return GetComponent<ModObjectIdentity>(); }
        }

        // Get the Mod Identity
        public ModIdentity Identity
        {
            // Throws NullReferenceException when the GameObject has no ModObjectIdentity.
            get { return ObjectIdentity.ModIdentity; }
        }

        // Accesible List of Instances (Nested in future)
        public LinkMember[] Members
        {
            // Always exactly one element, which may be null. DeepUpdateLinkBehaviourOwner-style
            // walkers have to handle that null.
            get { return new LinkMember[] { instance }; }
        }

        /// <summary>
        /// Attempts to re-link all link handlers from script instances within this linker.
        /// </summary>
        public void Relink(bool isSceneLink)
        {
            // Relink runs only once per component. The flag is set even when instance is null, and
            // it is not serialized, so a fresh load resets it.
            if (isRelinked)
                return;

            if (Application.isPlaying)
            {
                // Execute remote linking onto the linker subclasses
                if (instance != null)
                {
                    // Only scene links drop the extra identities and move every nested handler's
                    // owner to this component.
                    if (isSceneLink)
                    {
                        // We are converting the instance to a remote mod handler
                        // so we can loosely link between game code and mod code.
                        DestroyInstanceIdentity();

                        // We are doing a deep traverse of all instance handlers so they know their parent.
                        DeepUpdateLinkBehaviourOwner(this);
                    }

                    // Invoke the Actual link Creation Hook
                    ModEvent.Invoke(OnLinkCreated, this);

                    // Assign the object to its needed type.
                    Deserialize();
                }

                // Prevent Recursion
                isRelinked = true;
            }                
            else Log.Warning(this, "Re-linking can only be done at runtime");
        }

        /// <summary>
        /// Used by global/client linkers to destroy its instance remotely
        /// so any game-scripts bound to this instance will no longer have their
        /// identity.
        /// </summary>
        public void DestroyInstanceIdentity()
        {
            // Keeps only the first ModObjectIdentity that GetComponent returns and destroys the
            // others. Destroy is deferred until the end of the frame.
            var identities = GetComponents<ModObjectIdentity>();
            foreach (var id in identities)
            {
                if (id != ObjectIdentity)
                {
                    Destroy(id);
                }
            }
        }

        /// <summary>
        /// Called by global/client linkers to destroy their link handlers
        /// assigned to them.
        /// </summary>
        public void DestroyLink(bool isSceneLink)
        {
            // At runtime in a scene, Destroy is deferred. Otherwise DestroyImmediate with
            // allowDestroyingAssets true is needed, because the component may live on an asset.
            if (isSceneLink)
            {
                Destroy(this);
            }
            else
            {
                DestroyImmediate(this, true);
            }            
        }

        /// <summary>
        /// Marks this link as a compile time link to prevent the link handler from running
        /// duplicate serialization.
        /// </summary>
        public void MarkAsCompileTimeLinked()
        {
            // linkType is not serialized, so this mark only lasts for this instance's lifetime.
            linkType = LinkType.CompileTimeLink;
        }

        /// <summary>
        /// Sets an instance of a script that needs to be handled within a link handler.
        /// </summary>
        /// <param name="target"></param>
        public void Serialize(object target)
        {
            Type type = target.GetType();
            typeReference = new TypeReference(type);
            // isClassInstance true skips the array handlers and registered handlers, so the root
            // is always a LinkInstance or null (for primitives, for example).
            instance = ModLinker.CreateLinkHandler(this, type, true) as LinkInstance;
            if (instance == null)
                throw new ArgumentException(string.Format("Cannot link the specified mod type: '{0}' as it cannot be represented as a root type", type));
            instance.Serialize(type, target);
        }

        /// <summary>
        /// Deserializes this instance link data as its original type
        /// and returns the instance value
        /// </summary>
        public object Deserialize()
        {
            // Null when the stored assembly-qualified name no longer resolves, for example when
            // the assembly has not loaded. In that case nothing is restored.
            Type realType = typeReference.ReferenceType;
            if (realType == null)
                return null;

            return instance.Deserialize(realType);
        }

        /// <summary>
        /// Deep Updates Link Member to Reference This Behaviour as their Owner
        /// </summary>
        private void DeepUpdateLinkBehaviourOwner(LinkBehaviour newOwner)
        {
            // Depth First Searching with Stack-usage using GC Safe Nodes to Find Abandoned Link Handlers
            var stack = new Stack<LinkMember>();
            // The walk is iterative and not recursive, so deeply nested data cannot overflow the
            // call stack. Null children are skipped after they are popped.
            stack.Push(instance);
            while (stack.Count > 0)
            {
                LinkMember localMem = stack.Pop();
                if (localMem == null)
                    continue;

                localMem.Behaviour = newOwner;

                // Recurse into other link handlers
                foreach (var child in localMem.Members)
                    stack.Push(child);
            }
        }

        /// <summary>
        /// Handles Linking Up a Specified GameObject that contains script+object type
        /// </summary>
        public static LinkBehaviour FindBehaviourForScript(MonoBehaviour script)
        {
            // Avoid Allocations
            Type type = script.GetType();
            // Matched by full type name only, so a script with the same name from a different
            // assembly would also match.
            string typeFullName = type.FullName;
            var behaviours = script.gameObject.GetComponents<LinkBehaviour>();
            foreach (var behaviour in behaviours)
            {
                // A LinkBehaviour that was never serialized has a null typeReference, and this
                // line would throw.
                if (behaviour.typeReference.ScriptName == typeFullName)
                    return behaviour;
            }
            return null;
        }        

        /// <summary>
        /// Create a New Link
        /// </summary>
        public static LinkBehaviour CreateLink(MonoBehaviour substitute, bool sceneLink)
        {
            // The substitute and sceneLink are only used to find the GameObject, and nothing else
            // about them is recorded here.
            return substitute.gameObject.AddComponent<LinkBehaviour>();
        }
    }
}

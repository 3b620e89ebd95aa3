using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UMod.Shared.Linker
{
    /// <summary>
    /// Linker that handles discovering bound objects and relinking the serialized data.
    /// </summary>
    internal static class ModLinker
    {
 // Store Our Link Handlers in Here
        static HashSet<ModLinkHandler> handlers = new HashSet<ModLinkHandler>();
        /// <summary>
        /// Never reset except by InitializeHandlers. CreateLinkHandler does not check it, and with
        /// no handlers registered it only falls back to arrays and LinkInstance.
        /// </summary>
        private static bool initializePerformed = false;

        // Can Only Discover if We Initialized Before
        public static bool HasInitializedHandlers
        {
            get { return initializePerformed; }
        }

        /// <summary>
        /// Relinks the specified game object linkers then destroys them
        /// when finished.
        /// </summary>
        public static void RelinkModObject(UnityEngine.GameObject go)
        {
            if (go == null)
                return;

            // Re-Link Behaviours In General (some of these may be LinkAnchors)
            var linkers = go.GetComponentsInChildren<LinkBehaviour>(true);
            // Exceptions are caught for each script in RelinkModScript, so one failure does not
            // stop the rest.
            foreach (var script in linkers)
                RelinkModScript(script);
        }

        /// <summary>
        /// Relinks a single linker
        /// </summary>
        /// <param name="script">Link Script</param>
        public static void RelinkModScript(LinkBehaviour script)
        {
            if (script == null)
                return;

            try
            {
                // false means this is not a scene link, so identities and owners are left
                // untouched.
                script.Relink(false);
            }
            catch (Exception ex)
            {
                Log.Warning(typeof(ModLinker), "Failed to relink mod script: ", ex);
            }
        }

        // Initializes Known Handlers for Reflected Assemblies (we add the linker us)
        internal static void InitializeHandlers()
        {
            // Clearing first makes re-initialization idempotent. ModLinkHandler entries are new
            // objects, so the HashSet only removes duplicates if ModLinkHandler overrides
            // equality.
            handlers.Clear();

            // Only handlers in this assembly are discovered. Handlers defined in mod assemblies
            // are never registered.
            var types = Assembly.GetExecutingAssembly().GetTypes();
            foreach (var type in types)
            {
                // All Handlers Have to be an Attribute for DiscoverHandlers
                if (!type.IsDefined(typeof(LinkTypeHandlerAttribute), false))
                    continue;

                object[] attributes = type.GetCustomAttributes(typeof(LinkTypeHandlerAttribute), false);
                foreach(var attribute in attributes)
                {                    
                    LinkTypeHandlerAttribute handler = attribute as LinkTypeHandlerAttribute;
                    if (handler == null)
                        continue;

                    // A type with several attributes registers once per attribute, one entry for
                    // each handled type.
                    handlers.Add(new ModLinkHandler()
                    {
                        attribute = handler,
                        linkerType = type
                    });
                }
            }

            initializePerformed = true;
        }

        // Create a Link Handler (MonoBehaviour or Wrapper Type) for Serialization Discovery
        internal static LinkMember CreateLinkHandler(LinkBehaviour behaviour, Type linkedType, bool isClassInstance = false)
        {
            LinkMember handler = null;

            // Root class instances skip the array and typed handlers, so they always become a
            // LinkInstance.
            if (!isClassInstance)
            {
                // Not a class instance, we can allow arrays in the current type.
                if (linkedType.IsArray || LinkArray.IsGenericList(linkedType))
                {
                    // Static CreateInstance<T> is inherited from ScriptableObject, so this is
                    // ScriptableObject.CreateInstance.
                    handler = LinkArray.CreateInstance<LinkArray>();
                }

                if (handler == null)
                {
                    bool exactMatchFound = false;
                    List<ModLinkHandler> discoverables = new List<ModLinkHandler>();

                    // Iterate potential handlers
                    foreach (var localHandler in handlers)
                    {
                        // Try to find direct matches of the handler, and inherited matches to return
                        if (localHandler.attribute.HandledType == linkedType)
                        {
                            // An exact type match wins over any handler for inherited types,
                            // whatever the order.
                            handler = ScriptableObject.CreateInstance(localHandler.linkerType) as LinkMember;
                            exactMatchFound = true;
                            break;
                        }
                        else if (localHandler.attribute.HandleInherited)
                        {
                            if (localHandler.attribute.HandledType.IsAssignableFrom(linkedType))
                            {
                                discoverables.Add(localHandler);
                            }
                        }
                    }

                    if (!exactMatchFound)
                    {
                        if (discoverables.Count > 0)
                        {
                            // The discoverable closest to the current type: the most derived handled type
                            ModLinkHandler closest = discoverables[0];
                            foreach (var discoverable in discoverables)
                                if (closest.attribute.HandledType.IsAssignableFrom(discoverable.attribute.HandledType))
                                    closest = discoverable;
                            handler = ScriptableObject.CreateInstance(closest.linkerType) as LinkMember;
                        }
                    }
                }
            }            

            // Handle Creation of Base-Classes for LinkBehaviour Compat
            if (handler == null)
            {
                // Primitives and other non-class, non-struct types (pointers, for example) with no
                // registered handler get null back.
                if (linkedType.IsClass || (linkedType.IsValueType && !linkedType.IsPrimitive))
                {
                    handler = ScriptableObject.CreateInstance<LinkInstance>();
                }
            }

            // Assign owner to linker
            if (handler != null)
            {
                // Owner is set when the handler is created. Scene links later overwrite it through
                // DeepUpdateLinkBehaviourOwner.
                handler.Behaviour = behaviour;
            }
            return handler;
        }
    }
}

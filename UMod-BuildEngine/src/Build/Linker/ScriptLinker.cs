using UMod.Shared;
using UMod.Shared.Linker;
using UnityEngine;

namespace UMod.BuildEngine.Build.Linker
{
    /// <summary>
    /// Turns a single MonoBehaviour into a LinkBehaviour that holds its serialized data, then
    /// destroys the original component. During serialization it listens on
    /// TypeReference.onLinkAssembly, so type references resolve to the build's own compiled
    /// assembly wherever one exists. The constructor sets up the ModLinker handlers if that has not
    /// happened yet.
    /// </summary>
    internal sealed class ScriptLinker
    {
        private BuildContext context = null;

        public ScriptLinker(BuildContext context)
        {
            this.context = context;

            if (!ModLinker.HasInitializedHandlers)
                ModLinker.InitializeHandlers();
        }

        public LinkBehaviour LinkScript(MonoBehaviour script, bool sceneLink, bool overwrite = false)
        {
            // Null means nothing was linked; callers use it to skip counting and dependencies.
            if (script == null)
                return null;

            if (ModReflect.HasAttribute<ModDontCompileAttribute>(script.GetType(), true))
                return null;

            // Any type whose assembly name contains "Unity" is left in place, which covers engine
            // types and any other assembly with that text in its name.
            if (script.GetType().Assembly.GetName().Name.Contains("Unity"))
                return null;

            // Overwrite removes an existing LinkBehaviour for this script first, so the script
            // does not end up with two links.
            if (overwrite)
            {
                StripScript(script);
            }

            LinkBehaviour behaviour = SerializeScript(script, sceneLink);

            ModObjectIdentity.AssociateObject(context.BuildResult.ModIdentity, script.gameObject);
            if (sceneLink)
            {
                Object.DestroyImmediate(script);
            }
            else
            {
                // Prefab components belong to assets, which DestroyImmediate only removes when
                // asset destruction is allowed.
                Object.DestroyImmediate(script, true);
            }

            return behaviour;
        }

        private LinkBehaviour SerializeScript(MonoBehaviour script, bool sceneLink)
        {
            // The handler is attached only for this serialization and detached right after.
            TypeReference.onLinkAssembly += OnAssemblyLinkRequest;

            LinkBehaviour behaviour = LinkBehaviour.CreateLink(script, sceneLink);
            behaviour.Serialize(script);
            behaviour.MarkAsCompileTimeLinked();
            // Only prefab links go into the shared registry; scene links are tracked by the
            // scene's LinkAnchor.
            if (!sceneLink)
                PrefabLinkBehaviour.RegisterBehaviourForGeneration(behaviour);

            TypeReference.onLinkAssembly -= OnAssemblyLinkRequest;

            return behaviour;
        }

        private void StripScript(MonoBehaviour script)
        {
            LinkBehaviour linkBehaviour = LinkBehaviour.FindBehaviourForScript(script);
            if (linkBehaviour != null)
                Object.DestroyImmediate(linkBehaviour);
        }

        private System.Reflection.Assembly OnAssemblyLinkRequest(System.Type type)
        {
            // A build assembly takes precedence; otherwise each branch returns the type's own
            // assembly.
            var assembly = context.BuildAssemblies.FindBuildAssemblyForType(type);
            if (assembly == null)
            {
                if (type.Assembly == typeof(Object).Assembly)
                {
                    assembly = type.Assembly;
                }
                else if (type.Assembly == typeof(int).Assembly)
                {
                    assembly = type.Assembly;
                }
                else
                {
                    assembly = type.Assembly;
                }
            }

            return assembly;
        }
    }
}

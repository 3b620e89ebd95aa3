/*
 * Static registry of the LinkBehaviours made for prefabs, which ScriptLinker fills for non-scene
 * links. Duplicates are ignored, and entries remain until Clear is called.
 */
using System.Collections.Generic;
using UMod.Shared.Linker;

namespace UMod.BuildEngine.Build.Linker
{
    internal static class PrefabLinkBehaviour
    {
        public static bool IsEmpty
        {
            get { return linkedScripts.Count == 0; }
        }

        public static IEnumerable<LinkBehaviour> LinkedScritps
        {
            get { return linkedScripts; }
        }

        private static List<LinkBehaviour> linkedScripts = new List<LinkBehaviour>();

        public static void RegisterBehaviourForGeneration(LinkBehaviour link)
        {
            if (!linkedScripts.Contains(link))
                linkedScripts.Add(link);
        }

        public static void Clear()
        {
            linkedScripts.Clear();
        }
    }
}

using System.Collections.Generic;
using UnityEngine;

namespace UMod.Shared.Linker
{
    /// <summary>
    /// Main Linker Anchor that contains link anchor data
    /// </summary>
    internal sealed class LinkAnchor : MonoBehaviour
    {
        // Stores All the Current Link Anchors
        [SerializeField]
        private List<LinkAnchorNode> nodes = new List<LinkAnchorNode>();
        
        // Re-Link Original Link Behaviours in Arena within Link Anchor Nodes
        // This is needed because game calls Awake on all objects at loadtime
        // This acts like a ThreadInvoke where all objects are loaded and then
        // these objects are re-linked then the game can call Awake on them.
        public void Awake()
        {
            // The field is copied to a local so the loops use that reference even if RegisterNode
            // runs during Relink.
            var nodes = this.nodes;
            for (int i = 0; i < nodes.Count; i++)
            {
                LinkAnchorNode localNode = nodes[i];
                // Inactive objects are included, since the linker disabled the anchored roots at
                // build time.
                var scripts = localNode.gameObject.GetComponentsInChildren<LinkBehaviour>(true);
                for (int j = 0; j < scripts.Length; j++)
                {
                    // true marks this as a scene link, which strips the extra object identities
                    // and resets owners before deserializing.
                    scripts[j].Relink(true);
                }
            }

            // Activation waits until every node has been relinked, so Awake on the reactivated
            // objects sees data that is already restored.
            for (int i = 0; i < nodes.Count; i++)
            {
                LinkAnchorNode localNode = nodes[i];
                // Nodes that started disabled are left as they are. SetActive is only ever called
                // with true.
                if (localNode.initialEnabledState)
                {
                    localNode.gameObject.SetActive(localNode.initialEnabledState);
                }
            }
        }

        // Store a References to an Anchor Node
        public void RegisterNode(LinkAnchorNode node)
        {
            nodes.Add(node);
        }
    }
}

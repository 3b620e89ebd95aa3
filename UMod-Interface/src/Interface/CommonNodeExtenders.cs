/*
 * Provides two concrete nodes that apply a linked asset and then remove themselves. MaterialNode
 * assigns the material to its Renderer, if one exists, and destroys only its own component.
 * PrefabNode spawns the prefab at its own position and rotation, then destroys its whole
 * GameObject.
 */
using UMod.Shared;
using UnityEngine;

namespace UMod.Interface
{
	[System.Serializable]
	public sealed class MaterialNode : CommonNode<Material>
	{
		public override void OnLinkAsset(Material value)
		{
			var renderer = GetComponent<Renderer>();
			if (renderer != null)
			{
				renderer.material = value;
			}

			// Remove this node
			Destroy(this);
		}
	}

	[System.Serializable]
	public sealed class PrefabNode : CommonNode<GameObject>
	{
		public override void OnLinkAsset(GameObject value)
		{
			Instantiate(value, transform.position, transform.rotation);


			// Remove this node
			Destroy(gameObject);
		}
	}
}

/*
 * Fixes PrefabReference to GameObject, giving a non-generic component for prefab references.
 */
using UnityEngine;

namespace UMod.Interface
{
	public sealed class PrefabGoReference : PrefabReference<GameObject>
	{
	}
}

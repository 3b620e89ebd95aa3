/*
 * Component that tags a GameObject with the identity of the mod it came from plus a random
 * per-object identifier. It raises static events from Awake and OnDestroy so that listeners can
 * follow these objects being created and destroyed.
 */
using System;
using UnityEngine;

namespace UMod.Shared
{
	/// <summary>
	/// Attached to Game Objects that are loaded in game from Mods so we have a reference to which Mod this Game Object belongs to.
	/// </summary>
	[Serializable]
	[ModDontCompile]
	internal sealed class ModObjectIdentity : MonoBehaviour
	{
		public static event Action<ModObjectIdentity> OnModObjectCreated;
		public static event Action<ModObjectIdentity> OnModObjectDestroyed;

		public ModIdentity ModIdentity
		{
			get
			{
				return modIdentity;
			}
		}

		public ModObjectIdentifier ObjectIdentity
		{
			get
			{
				return objectIdentifier;
			}
		}

		[SerializeField]
		private ModIdentity modIdentity = new ModIdentity();

		[SerializeField]
		private ModObjectIdentifier objectIdentifier = new ModObjectIdentifier();

		private void Awake()
		{
			// On an active GameObject, Awake runs inside AddComponent, so in AssociateObject this
			// event fires before the identity and object identifier are filled in.
			ModEvent.Invoke(OnModObjectCreated, this);
		}

		private void OnDestroy()
		{
			ModEvent.Invoke(OnModObjectDestroyed, this);
		}

		public static ModObjectIdentity AssociateObject(ModIdentity identity, GameObject go)
		{
			if (go == null)
				return null;

			var objectIdentity = go.GetComponent<ModObjectIdentity>();

			if (objectIdentity != null)
			{
				// We already have marks of being associated with a Mod
				return objectIdentity;
			}

			objectIdentity = go.AddComponent<ModObjectIdentity>();
			// The name and version are copied into the component's own ModIdentity, but the
			// ModIdentifier object itself is shared with the source identity.
			objectIdentity.ModIdentity.ModName = identity.ModName;
			objectIdentity.ModIdentity.ModVersion = identity.ModVersion;
			objectIdentity.ModIdentity.ModIdentifier = identity.ModIdentifier;
			objectIdentity.objectIdentifier = ModObjectIdentifier.GenerateUnique();

			return objectIdentity;
		}

		public static ModObjectIdentity FindWithIdentifier(ModObjectIdentifier identifier)
		{
			// Scans every active ModObjectIdentity, so the cost grows with their count; the casts
			// make == compare identifier bytes.
			var allObjects = FindObjectsOfType<ModObjectIdentity>();

			for (int i = 0; i < allObjects.Length; i++)
			{
				var obj = allObjects[i];
				var identity = (ModIdentifier)obj.objectIdentifier;
				
				if (identity == (ModIdentifier)identifier)
				{
					return obj;
				}
			}

			return null;
		}
	}
}

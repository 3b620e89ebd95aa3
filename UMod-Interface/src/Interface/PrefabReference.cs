/*
 * Lets a mod component refer to an asset by name. In the editor, OnValidate copies the assigned
 * prefab's name into linkName. At runtime, Prefab loads the asset through ModAssets by that name
 * when the serialized reference is null, then keeps it in the field. Instantiate always resolves
 * by linkName through ModAssets and never uses the cached prefab field.
 */
using UnityEngine;

namespace UMod.Interface
{
	internal enum PrefabReferenceMode
	{
		SceneLink,
		AssetLink,
	}

	public class PrefabReference<T> : ModScriptBehaviour where T : UnityEngine.Object
	{
		#region Fields

		[SerializeField]
		private T prefab = null;

		[SerializeField]
		private string linkName = "undefined";
		#endregion Fields

		#region Properties

		public T Prefab
		{
			get { return Load(); }
		}
		#endregion Properties

		#region Methods

		public T Instantiate()
		{
			return ModAssets.Instantiate<T>(linkName);
		}

		public T Instantiate(Vector3 position, Quaternion rotation)
		{
			return ModAssets.Instantiate<T>(linkName, position, rotation);
		}


		void Awake()
		{
		}

		void OnValidate()
		{
			if (prefab != null)
			{
				// Get this info one way to another
				linkName = prefab.name;
			}
		}

		T Load()
		{
			if (prefab == null)
			{
				prefab = ModAssets.Load<T>(linkName);
			}

			return prefab;
		}
		#endregion Methods
	}
}

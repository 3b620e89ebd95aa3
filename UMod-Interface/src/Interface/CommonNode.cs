using UMod.Shared;
using UnityEngine;

namespace UMod.Interface
{
	/// <summary>
	/// A common node type that only works with defined classes (which are usually UnityEngine based classes).
	/// This class also defines the basic magic needed for compiling mods and therefore should not inherit
	/// from other classes without some thought behind it.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	[ModDontCompile]
	[System.Serializable]
	public abstract class CommonNode<T> : MonoBehaviour where T : class
	{
		/// <summary>
		/// Raised from Awake with the node and its nodeLink; a subscriber links the asset and then
		/// calls OnLinkAsset.
		/// </summary>
		public static System.Action<CommonNode<T>, string> onNodeCreated;
		public string nodeLink = "";

		/// <summary>
		/// Awake also runs in the editor for some scripts, so the event is raised only in play
		/// mode.
		/// </summary>
		private void Awake()
		{
			if (Application.isPlaying)
			{
				ModEvent.Invoke(onNodeCreated, this, nodeLink);
			}
		}

		/// <summary>
		/// Receives the asset named by nodeLink; each implementation removes the node afterwards.
		/// </summary>
		public abstract void OnLinkAsset(T value);
	}
}

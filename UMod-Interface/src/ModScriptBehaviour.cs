using UMod.Interface.Runtime;
using UnityEngine;

namespace UMod
{
	/// <summary>
	/// This class overrides MonoBehaviour and defines new protocols that the UMod
	/// system uses to run your mod.  When your mod item is loaded in, it will use
	/// your OnModLoaded, OnModUpdate, and OnModUnload methods in place of regular
	/// MonoBehaviour functionality.
	/// 
	/// This class may be used in place of the ModScript class.
	/// </summary>
	public abstract class ModScriptBehaviour : MonoBehaviour, IMod
	{
		/// <summary>
		/// Starts with every service null; each accessor below returns null until the host fills
		/// this context.
		/// </summary>
		internal HostContext context = new HostContext();

		/// <summary>
		/// Each accessor reads the context at call time, so a replaced context is seen at once.
		/// </summary>
		public IModHost ModHost
		{
			get { return context.host; }
		}

		public IModAssets ModAssets
		{
			get { return context.assets; }
		}

		public IModScenes ModScenes
		{
			get { return context.scenes; }
		}

		public IModSecurity ModSecurity
		{
			get { return context.security; }
		}

		public IModPersistentData ModPersistentData
		{
			get { return context.persistentData; }
		}

		public IModDebug ModDebug
		{
			get { return context.debug; }
		}



		/// <summary>
		/// Called in place of the usual MonoBehaviour start-up when the mod item is loaded; the
		/// default does nothing.
		/// </summary>
		public virtual void OnModLoaded()
		{
		}

		public virtual void OnModUnload()
		{
		}

		/// <summary>
		/// Used in place of MonoBehaviour Update; overriding is optional.
		/// </summary>
		public virtual void OnModUpdate()
		{
		}
	}
}

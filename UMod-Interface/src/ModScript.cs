/*
 * Serves as the base for mod scripts that are not MonoBehaviours. It owns a HostContext that is
 * empty when created, and it exposes each service as a read-only property, so every property
 * returns null until the context's fields are set. The three IMod callbacks are virtual no-ops for
 * subclasses to override.
 */
using UMod.Interface.Runtime;

namespace UMod
{
	/// <summary>
	/// This is a basic script base you can use to make UMod scripts.
	/// </summary>
	public abstract class ModScript : IMod
	{
		internal HostContext context = new HostContext();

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


		public virtual void OnModLoaded()
		{
		}


		public virtual void OnModUnload()
		{
		}


		public virtual void OnModUpdate()
		{
		}
	}
}

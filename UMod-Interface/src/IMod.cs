/*
 * Declares the three lifecycle callbacks a mod script implements: loaded, update, unload.
 */
namespace UMod
{
	public interface IMod
	{
		//
		// Core Scripting
		//
		void OnModLoaded();
		void OnModUpdate();
		void OnModUnload();
	}
}

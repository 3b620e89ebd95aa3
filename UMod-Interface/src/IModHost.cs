namespace UMod
{
	/// <summary>
	/// Provides methods to trigger actions regarding the runtime host from the mod itself
	/// </summary>
	public interface IModHost
	{
		/// <summary>
		/// Unloads the currently running mod
		/// </summary>
		void UnloadMod();

		/// <summary>
		/// Destroys all the scene objects maintained by the host for the current mod
		/// </summary>
		void DestroyModObjects();
	}
}

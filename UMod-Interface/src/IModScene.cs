/*
 * Mod scene with asset identity info, loadable replacing or additively.
 */
namespace UMod
{
	public interface IModScene : IModAssetInfo
	{

		//
		// SCENE LOADING
		//


		void Load(bool aditive = false);

		ModAsyncOperation LoadAsync(bool additive = false);
	}
}

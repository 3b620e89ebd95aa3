/*
 * Describes one asset in a mod. IModAssetInfo carries its identity and state, and IModAsset adds
 * loading, either synchronous or asynchronous, with or without sub-assets, plus instantiation.
 * Each load takes an allowCaching flag that is passed to the implementation, and the generic
 * overloads restrict their results to UnityEngine.Object types.
 */
using UnityEngine;

namespace UMod
{
	public interface IModAsset : IModAssetInfo
	{
		/// <summary>
		/// The asset block holding Asset object.  Only accessible if IsLoaded is true.
		/// </summary>
		Object AssetObject { get; }


		//
		// LOADING
		//

		Object Load(bool allowCaching = true);

		T Load<T>(bool allowCaching = true) where T : Object;

		Object[] LoadWithSubAssets(bool allowCaching = true);

		T[] LoadWithSubAssets<T>(bool allowCaching) where T : Object;

		ModAsyncOperation<Object> LoadAsync(bool allowCaching = true);

		ModAsyncOperation<T> LoadAsync<T>(bool allowCaching = true) where T : Object;

		ModAsyncOperation<Object[]> LoadWithSubAssetsAsync(bool allowCaching = true);

		ModAsyncOperation<T[]> LoadWithSubAssetsAsync<T>(bool allowCaching = true) where T : Object;

		Object Instantiate();

		T Instantiate<T>() where T : Object;

		Object Instantiate(Vector3 position, Quaternion rotation);

		T Instantiate<T>(Vector3 position, Quaternion rotation) where T : Object;
	}

	/// <summary>
	/// IModScene inherits this too, so scenes and assets expose the same ID, naming and
	/// loaded/alive state.
	/// </summary>
	public interface IModAssetInfo
	{
		int AssetID { get; }

		string FullName { get; }

		string RelativeName { get; }

		string Name { get; }

		string Extension { get; }

		bool IsLoaded { get; }

		bool IsAlive { get; }
	}
}

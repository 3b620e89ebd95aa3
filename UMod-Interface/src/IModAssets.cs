/*
 * Acts as the mod-wide asset catalogue. It looks assets up by name, path or integer ID, lists and
 * filters them by name, extension or folder, and loads or instantiates them synchronously or
 * asynchronously. Nearly every operation comes as a pair: one overload takes a name or path and
 * the other takes an int ID, and AssetNameToID converts between the two keys. Find returns
 * IModAsset handles, whose own Load methods accept an allowCaching flag that these catalogue-level
 * loads do not take.
 */
using UnityEngine;

namespace UMod
{
	public interface IModAssets
	{
		/// <summary>
		/// Does this mod have asset loading permission?
		/// </summary>
		bool CanLoadAssets { get; }

		/// <summary>
		/// Gets the number of assets in this mod.
		/// </summary>
		int AssetCount { get; }

		//
		// Asset Information
		//

		int AssetNameToID(string nameOrPath);

		bool Exists(string nameOrPath);

		bool Exists(int AssetID);

		string[] FindAllNames();

		string[] FindAllRelativeNames();

		IModAsset[] FindAll();

		IModAsset[] FindAllWithName(string name);

		IModAsset[] FindAllWithExtension(string extension);

		IModAsset[] FindAllInFolder(string path);

		/// <summary>
		/// Applies the folder filter and the extension filter of the two methods above in a single
		/// query.
		/// </summary>
		IModAsset[] FindAllInFolderWithExtension(string path, string extension);

		IModAsset Find(string nameOrPath);

		IModAsset Find(int assetID);

		//
		// Asset Loading
		//

		Object Load(string nameOrPath);

		Object Load(int assetID);

		T Load<T>(string nameOrPath) where T : Object;

		T Load<T>(int assetID) where T : Object;

		Object[] LoadWithSubAssets(string nameOrPath);

		Object[] LoadWithSubAssets(int assetID);

		T[] LoadWithSubAssets<T>(string nameOrPath) where T : Object;

		T[] LoadWithSubAssets<T>(int assetID) where T : Object;

		/// <summary>
		/// The untyped asynchronous load returns the non-generic ModAsyncOperation, while the typed
		/// overloads return ModAsyncOperation&lt;T&gt;.
		/// </summary>
		ModAsyncOperation LoadAsync(string nameOrPath);

		ModAsyncOperation LoadAsync(int assetID);

		ModAsyncOperation<T> LoadAsync<T>(string nameOrPath) where T : Object;

		ModAsyncOperation<T> LoadAsync<T>(int assetID) where T : Object;

		ModAsyncOperation<Object[]> LoadWithSubAssetsAsync(string nameOrPath);

		ModAsyncOperation<Object[]> LoadWithSubAssetsAsync(int assetID);

		ModAsyncOperation<T[]> LoadWithSubAssetsAsync<T>(string nameOrPath) where T : Object;

		ModAsyncOperation<T[]> LoadWithSubAssetsAsync<T>(int assetID) where T : Object;

		//
		// Asset Instantiation
		//

		Object Instantiate(string nameOrPath);

		Object Instantiate(string nameOrPath, Vector3 position, Quaternion rotation);

		Object Instantiate(int assetID);

		Object Instantiate(int assetID, Vector3 position, Quaternion rotation);

		T Instantiate<T>(string nameOrPath) where T : Object;

		T Instantiate<T>(string nameOrPath, Vector3 position, Quaternion rotation) where T : Object;

		T Instantiate<T>(int assetID) where T : Object;

		T Instantiate<T>(int assetID, Vector3 position, Quaternion rotation) where T : Object;
	}
}

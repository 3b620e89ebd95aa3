using System.Collections.Generic;

namespace UMod
{
	/// <summary>
	/// Per-mod key-value save store; each Load overload returns its errorValue when the key cannot
	/// be read.
	/// </summary>
	public interface IModPersistentData
	{
		/// <summary>
		/// Checks to see if this local data has been modified (has entries) before.
		/// </summary>
		bool HasData { get; }


		/// <summary>
		/// Gets all keys used in the dictionary.  This is useful if you want to list
		/// all key-value pairs used in the dictionary.
		/// </summary>
		/// <returns></returns>
		IEnumerable<string> AllKeys { get; }


		/// <summary>
		/// Clears all save data.
		/// </summary>
		void ClearAll();


		/// <summary>
		/// Does this save record exist?
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		bool Exists(string key);


		/// <summary>
		/// Saves an integer to local mod data.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		void SaveInt(string key, int value);


		/// <summary>
		/// Saves an float to local mod data.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		void SaveFloat(string key, float value);


		/// <summary>
		/// Saves an boolean to local mod data.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		void SaveBool(string key, bool value);


		/// <summary>
		/// Saves an string to local mod data.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		void SaveString(string key, string value);


		/// <summary>
		/// Loads an integer from local mod data.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="errorValue">Output if failed to load</param>
		/// <returns></returns>
		int LoadInt(string key, int errorValue = 0);


		/// <summary>
		/// Loads a float from local mod data.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="errorValue">Output if failed to load</param>
		/// <returns></returns>
		float LoadFloat(string key, float errorValue = 0.0f);


		/// <summary>
		/// Loads a boolean from local mod data.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="errorValue">Output if failed to load</param>
		/// <returns></returns>
		bool LoadBool(string key, bool errorValue = false);


		/// <summary>
		/// Loads a string from local mod data.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="errorValue">Output if failed to load</param>
		/// <returns></returns>
		string LoadString(string key, string errorValue);
	}
}

using System.Collections.Generic;

namespace UMod.BuildEngine.Build
{
	/// <summary>
	/// Stores project build preferences that are accessible to all assembly projects
	/// </summary>
	public static class BuildPrefs
	{
		static Dictionary<string, object> data = new Dictionary<string, object>();

		/// <summary>
		/// Set a string value
		/// </summary>
		public static void SetString(string key, string value)
		{
			SetValue(key, value);
		}

		/// <summary>
		/// Set a generic value
		/// </summary>
		public static void SetValue(string key, object value)
		{
			// Adds a new key or overwrites an existing one.
			if (!data.ContainsKey(key))
				data.Add(key, value);
			else
				data[key] = value;
		}

		/// <summary>
		/// Returns a stored string, this will always return an empty string
		/// </summary>
		public static string GetString(string key)
		{
			// Returns an empty string when the key is missing, the value is null or it is not a
			// string.
			return GetValue<string>(key) ?? string.Empty;
		}

		/// <summary>
		/// Returns a stored generic value
		/// </summary>
		public static T GetValue<T>(string key)
		{
			try
			{
				// A missing key or a value of another type gives default(T) instead of throwing;
				// for example GetValue<bool> gives false.
				if (data.ContainsKey(key))
					return (T)data[key];

				return default(T);
			}
			catch
			{
				return default(T);
			}
		}
	}
}

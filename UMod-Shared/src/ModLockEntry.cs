/*
 * Holds two types. GameScript is a component with one name field, tagged ModDontCompile.
 * ModLockEntry is a scriptable asset holding a game name, a company name and a GUID string, which
 * it writes and reads as three binary strings.
 */
using System;
using System.IO;
using UnityEngine;

namespace UMod.Shared
{
	[Serializable]
	[ModDontCompile]
	internal sealed class GameScript : MonoBehaviour
	{
		public string targetScritpName = "";
	}

	[Serializable]
	[ModScriptableAssetName("uModGameLock")]
	internal sealed class ModLockEntry : ModScriptableAsset<ModLockEntry>, IModSerialize
	{
		[HideInInspector]
		public string gameName = string.Empty;


		[HideInInspector]
		public string companyName = string.Empty;


		[HideInInspector]
		public string guid = string.Empty;

		public void OnModSerialize(BinaryWriter writer)
		{
			writer.Write(gameName);
			writer.Write(companyName);
			writer.Write(guid);
		}

		/// <summary>
		/// Reads must follow the same order as OnModSerialize writes them: game name, company name,
		/// then GUID.
		/// </summary>
		public void OnModDeserialize(BinaryReader reader)
		{
			gameName = reader.ReadString();
			companyName = reader.ReadString();
			guid = reader.ReadString();
		}

		public override bool Equals(object o)
		{
			if (o == null)
				return false;

			if (!(o is ModLockEntry))
				return false;

			var entry = o as ModLockEntry;

			return gameName == entry.gameName
				&& companyName == entry.companyName
				&& guid == entry.guid;
		}

		public override string ToString()
		{
			return string.Format("{0}, {1}", gameName, companyName);
		}

		public static ModLockEntry Generate(string gameName, string companyName, Guid id)
		{
			// Fills in and returns the object from ModScriptableAsset<ModLockEntry>.Active rather
			// than creating a fresh instance.
			var lockEntry = ModScriptableAsset<ModLockEntry>.Active;
			lockEntry.gameName = gameName;
			lockEntry.companyName = companyName;
			lockEntry.guid = id.ToString();

			return lockEntry;
		}
	}
}

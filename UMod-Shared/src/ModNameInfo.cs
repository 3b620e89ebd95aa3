/*
 * Mod name and version pair that round-trips through a binary stream as two strings, name first;
 * the version stays "1.0.0" until it is set or read.
 */
using System.IO;

namespace UMod.Shared
{
	internal sealed class ModNameInfo : IModNameInfo, IModSerialize
	{
		public string ModName
		{
			get
			{
				return modName;
			}
			set
			{
				modName = value;
			}
		}

		public string ModVersion
		{
			get
			{
				return modVersion;
			}
			set
			{
				modVersion = value;
			}
		}

		private string modName = string.Empty;

		private string modVersion = "1.0.0";

		public void OnModSerialize(BinaryWriter stream)
		{
			stream.Write(modName);
			stream.Write(modVersion);
		}

		public void OnModDeserialize(BinaryReader stream)
		{
			modName = stream.ReadString();
			modVersion = stream.ReadString();
		}
	}
}

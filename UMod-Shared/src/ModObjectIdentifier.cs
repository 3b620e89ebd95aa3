using System;
using System.Collections.Generic;
using UnityEngine;

namespace UMod.Shared
{
	[Serializable]
	internal sealed class ModObjectIdentifier : ModIdentifier
	{
		public long Hash
		{
			get
			{
				// Reads the eight identifier bytes in the machine's byte order, matching
				// BitConverter.GetBytes in GenerateUnique.
				return BitConverter.ToInt64(identifier, 0);
			}
		}

		// Used to check if this value is unique
		private static List<long> usedHashes = new List<long>();

		public ModObjectIdentifier() { }

		public ModObjectIdentifier(byte[] identifier) : base(identifier) { }
		public ModObjectIdentifier(string friendlyIdentifier) : base(friendlyIdentifier) { }

		public static ModObjectIdentifier GenerateUnique()
		{
			// Combine two randomly generated 32bit integers, one in the high and one in the
			// low half, into a single value.
			long hash = -1;

			do
			{
				var part1 = UnityEngine.Random.Range(0, int.MaxValue);
				var part2 = UnityEngine.Random.Range(0, int.MaxValue);
				hash = ((long)part1 << 32) | (long)part2;
			}
			while (usedHashes.Contains(hash));

			// Uniqueness holds only among identifiers made by GenerateUnique in this process. The
			// list is never cleared.
			usedHashes.Add(hash);

			var bytes = BitConverter.GetBytes(hash);

			return new ModObjectIdentifier(bytes);
		}
	}
}

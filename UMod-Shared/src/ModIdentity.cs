/*
 * Serializable record of a mod's name, version string and ModIdentifier. Two identities are equal
 * only when all three match, and the identifiers are compared by their bytes through
 * ModIdentifier's == operator.
 */
using System;
using UnityEngine;

namespace UMod.Shared
{
	[Serializable]
	public sealed class ModIdentity : IEquatable<ModIdentity>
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

		public ModIdentifier ModIdentifier
		{
			get
			{
				return modIdentifier;
			}
			set
			{
				modIdentifier = value;
			}
		}

		[SerializeField]
		private string modName = "Undefined";

		[SerializeField]
		private string modVersion = "Undefined";

		[SerializeField]
		private ModIdentifier modIdentifier = new ModIdentifier();

		public ModIdentity() { }

		public ModIdentity(string name, string version, ModIdentifier identifier)
		{
			modName = name;
			modVersion = version;
			modIdentifier = identifier;
		}

		public bool Equals(ModIdentity other)
		{
			// Names and versions compare as ordinal string values; the identifier comparison
			// treats two nulls as equal.
			if (modName == other.modName 
				&& modVersion == other.modVersion
				&& modIdentifier == other.modIdentifier)
			{
				return true;
			}

			return false;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			var identity = obj as ModIdentity;
			if (identity == (ModIdentity)null)
				return false;

			return Equals(identity);
		}

		public override int GetHashCode()
		{
			// Sums the three hash codes, wrapping on overflow in the default unchecked context;
			// equal identities give equal sums because each part comes from a field that Equals
			// compares.
			return modName.GetHashCode() + modVersion.GetHashCode() + modIdentifier.GetHashCode();
		}

		public static bool operator ==(ModIdentity a, ModIdentity b)
		{
			// If both are null, or both are same instance, return true.
			if (System.Object.ReferenceEquals(a, b))
			{
				return true;
			}

			// If one is null, but not both, return false.
			if (((object)a == null) || ((object)b == null))
			{
				return false;
			}

			return a.Equals(b);
		}

		public static bool operator !=(ModIdentity a, ModIdentity b)
		{
			return !(a == b);
		}

		public override string ToString()
		{
			// The identifier is printed through its ToString, which returns its friendly string.
			return string.Format("Mod = {0}, Version = {1}, Code = {2}",
				modName, modVersion, modIdentifier);
		}
	}
}

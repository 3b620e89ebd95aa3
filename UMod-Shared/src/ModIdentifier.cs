/*
 * Eight-byte mod identifier that keeps its raw bytes together with a string form, made by mapping
 * each byte to one char and back. Equality and hashing use only the bytes. Implicit conversions
 * let a byte[] and a ModIdentifier stand in for each other.
 */
using System;
using UnityEngine;

namespace UMod.Shared
{
	[Serializable]
	public class ModIdentifier : IEquatable<ModIdentifier>
	{
		public static readonly int identifierLength = 8;

		public string FriendlyIdentifier
		{
			get
			{
				return friendlyIdentifier;
			}
		}

		[SerializeField]
		protected string friendlyIdentifier = "";

		[HideInInspector]
		[SerializeField]
		protected byte[] identifier = new byte[identifierLength];

		public ModIdentifier() { }

		/// <summary>
		/// Input that is null or not exactly eight bytes is silently ignored, so the field defaults
		/// stay in place.
		/// </summary>
		public ModIdentifier(byte[] identifier)
		{
			if (identifier == null || identifier.Length != identifierLength)
				return;

			// The caller's array is stored by reference, not copied, so later writes to that array
			// change this identifier.
			this.identifier = identifier;
			friendlyIdentifier = GetFriendlyIdentifier(identifier);
		}

		public ModIdentifier(string friendlyIdentifier)
		{
			// GetIdentifier reads exactly the first eight chars and keeps the low byte of each, so
			// a longer string is cut off and a shorter one throws.
			this.identifier = GetIdentifier(friendlyIdentifier);
			this.friendlyIdentifier = friendlyIdentifier;
		}

		public bool Equals(ModIdentifier other)
		{
			if ((object)other == null)
				return false;

			for (int i = 0; i < identifierLength; i++)
				if (identifier[i] != other.identifier[i])
					return false;
			
			return true;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			var identifier = obj as ModIdentifier;
			if (identifier == (ModIdentifier)null)
				return false;

			return Equals(identifier);
		}

		public override int GetHashCode()
		{
			// The eight bytes are read as one long, so identifiers that are equal under Equals
			// always share a hash code.
			return BitConverter.ToInt64(identifier, 0).GetHashCode();
		}

		public override string ToString()
		{
			return friendlyIdentifier;
		}

		private string GetFriendlyIdentifier(byte[] bytes)
		{
			char[] chars = new char[identifierLength];
			for (int i = 0; i < identifierLength; i++)
				chars[i] = (char)bytes[i];

			return new string(chars);
		}

		private byte[] GetIdentifier(string value)
		{
			char[] chars = value.ToCharArray();
			byte[] identifier = new byte[identifierLength];

			for (int i = 0; i < identifierLength; i++)
				identifier[i] = (byte)chars[i];

			return identifier;
		}

		public static bool operator ==(ModIdentifier a, ModIdentifier b)
		{
			if (System.Object.ReferenceEquals(a, b))
				return true;

			if (((object)a == null) || ((object)b == null))
				return false;

			return a.Equals(b);
		}

		public static bool operator != (ModIdentifier a, ModIdentifier b)
		{
			return !(a == b);
		}

		public static implicit operator ModIdentifier(byte[] identifier)
		{
			return new ModIdentifier(identifier);
		}

		public static implicit operator byte[](ModIdentifier identifier)
		{
			return identifier.identifier;
		}

		/// <summary>
		/// Works by acquiring the system date as an integer value then 
		/// converts the value to a byte array
		/// </summary>
		public static ModIdentifier GeneratePotentiallyUnique()
		{
			// Two calls that read the same clock value produce the same identifier.
			var currentTime = DateTime.Now.ToFileTime();

			if (currentTime < 0)
				currentTime = Math.Abs(currentTime);

			var bytes = BitConverter.GetBytes(currentTime);

			return new ModIdentifier(bytes);
		}
	}
}

/*
 * Thin wrappers over Type.GetCustomAttributes that report whether a type carries an attribute,
 * fetch the first match, or return every match as a typed array. inherit defaults to true, so
 * attributes on base classes count unless the caller passes false.
 */
using System;

namespace UMod.Shared
{
	/// <summary>
	/// A helper class used to group common reflection operations into one common interface
	/// </summary>
	internal static class ModReflect
	{
		public static bool HasAttribute(Type type, Type attributeType, bool inherit = true)
		{
			object[] attributes = type.GetCustomAttributes(attributeType, inherit);
			return attributes.Length != 0;
		}

		public static bool HasAttribute<T>(Type type, bool inherit = true) where T : Attribute
		{
			return HasAttribute(type, typeof(T), inherit);
		}

		public static Attribute GetAttribute(Type type, Type attributeType, bool inherit = true)
		{
			object[] attributes = type.GetCustomAttributes(attributeType, inherit);

			if (attributes.Length == 0)
				return null;

			// When there are several matches, such as a class carrying two LinkTypeHandler
			// attributes, only the first one returned is given back.
			return attributes[0] as Attribute;
		}

		public static T GetAttribute<T>(Type type, bool inherit = true) where T : Attribute
		{
			return GetAttribute(type, typeof(T), inherit) as T;
		}

		public static Attribute[] GetAttributes(Type type, Type attributeType, bool inherit = true)
		{
			object[] attributes = type.GetCustomAttributes(attributeType, inherit);

			if (attributes.Length == 0)
				return new Attribute[0];

			var target = new Attribute[attributes.Length];
			Array.Copy(attributes, target, attributes.Length);

			return target;
		}

		public static T[] GetAttributes<T>(Type type, bool inherit = true) where T : Attribute
		{
			object[] attributes = type.GetCustomAttributes(typeof(T), inherit);

			if (attributes.Length == 0)
				return new T[0];

			var target = new T[attributes.Length];
			// Array.Copy into T[] works because GetCustomAttributes filters by typeof(T), so every
			// element is a T.
			Array.Copy(attributes, target, attributes.Length);

			return target;
		}
	}
}

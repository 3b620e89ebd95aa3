/*
 * Grows and shrinks arrays passed by reference, replacing the caller's array with a new one on
 * every change so that callers can keep a plain T[] field.
 */
using System;
using System.Collections.Generic;

namespace UMod.Shared
{
	/// <summary>
	/// Basically, a dumbed down version of UnityEditor.ArrayUtility
	/// </summary>
	internal static class ArrayUtility
	{
		public static void Add<T>(ref T[] array, T item)
		{
			// Array.Resize allocates an array one longer and copies the old items into it, so
			// every add costs a full copy, and the new last slot is then filled.
			Array.Resize(ref array, array.Length + 1);
			array[array.Length - 1] = item;
		}

		public static void AddRange<T>(ref T[] array, T[] items)
		{
			int len = items.Length;
			int start = array.Length;
			Array.Resize(ref array, array.Length + len);

			for (int i = 0; i < len; i++)
			{
				array[i + start] = items[i];
			}
		}

		public static void Remove<T>(ref T[] array, T item)
		{
			List<T> list = new List<T>(array);

			// List.Remove drops only the first matching item, so a repeated value leaves its other
			// copies in the array.
			if (list.Contains(item))
				list.Remove(item);

			array = list.ToArray();
		}

		public static void RemoveAt<T>(ref T[] array, int index)
		{
			List<T> list = new List<T>(array);
			list.RemoveAt(index);
			array = list.ToArray();
		}

		public static bool Contains<T>(ref T[] array, T item)
		{
			List<T> list = new List<T>(array);

			return list.Contains(item);
		}

		public static void Clear<T>(ref T[] array)
        {
			Array.Clear(array, 0, array.Length);
			Array.Resize(ref array, 0);
		}
	}
}

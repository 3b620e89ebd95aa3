using System;
using UnityEngine;

namespace UMod.Shared
{
	internal static class UnityObject
	{
		/// <summary>
		/// Check to see if a Unity object has been destroyed
		/// </summary>
		/// <remarks>
		/// If this function returns true; then do not cast or attempt 
		/// to use this Unity object!
		/// </remarks>
		public static bool ReferenceNullCheck(UnityEngine.Object obj)
		{
			try
			{
				// Returns true only when ToString throws NullReferenceException, as it does on a
				// null reference. Other exceptions propagate.
				obj.ToString();
				return false;
			}
			catch (NullReferenceException)
			{
				return true;
			}
		}
	}
}

using System;

namespace UMod.Shared
{
	/// <summary>
	/// Generic event/listens class. Provides helper methods to invoke/call delegates 
	/// or get whether or not a delegate is null.
	/// </summary>
	internal static class ModEvent
	{
		/// <summary>
		/// Invokes a method with no return type no arguments
		/// </summary>
		public static void Invoke(Action method)
		{
			// The delegate is a parameter copy, so unsubscribing elsewhere after the null check
			// cannot null this reference. Listener exceptions reach the caller.
			if (method != null)
				method();
		}

		/// <summary>
		/// Invokes a method with no return type with a single argument
		/// </summary>
		public static void Invoke<T>(Action<T> method, T value)
		{
			if (method != null)
				method(value);
		}

		/// <summary>
		/// Invokes a method with no return type with two arguments
		/// </summary>
		public static void Invoke<T, TJ>(Action<T, TJ> method, T arg0, TJ arg1)
		{
			if (method != null)
				method(arg0, arg1);
		}

		/// <summary>
		/// Invokes a method with a return type having no arguments
		/// </summary>
		public static TR Invoke<TR>(Func<TR> method)
		{
			// With no listener this returns default(TR): null, 0 or false. With several listeners
			// only the last one's return value comes back.
			if (method != null)
				return method();
			else
				return default(TR);
		}

		/// <summary>
		/// Invokes a method with a return type with a single argument
		/// </summary>
		public static TR Invoke<TR, T>(Func<T, TR> method, T value)
		{
			// The return type comes first in this method's type parameters but last in Func's.
			if (method != null)
				return method(value);
			else
				return default(TR);
		}

		/// <summary>
		/// Invokes a method with a return type with two arguments
		/// </summary>
		public static TR Invoke<TR, T, TJ>(Func<T, TJ, TR> method, T arg0, TJ arg1)
		{
			if (method != null)
				return method(arg0, arg1);
			else
				return default(TR);
		}

		/// <summary>
		/// Checks to see if a delegate is non null (ie: has a listener)
		/// </summary>
		public static bool HasListener(Action method)
		{
			// True when at least one listener is subscribed.
			return method != null;
		}

		/// <summary>
		/// Checks to see if a delegate is non null (ie: has a listener)
		/// </summary>
		public static bool HasListener<T>(Action<T> method)
		{
			return method != null;
		}

		/// <summary>
		/// Checks to see if a delegate is non null (ie: has a listener)
		/// </summary>
		public static bool HasListener<T, TJ>(Action<T, TJ> method)
		{
			return method != null;
		}

		/// <summary>
		/// Checks to see if a delegate is non null (ie: has a listener)
		/// </summary>
		public static bool HasListener<TR>(Func<TR> method)
		{
			return method != null;
		}

		/// <summary>
		/// Checks to see if a delegate is non null (ie: has a listener)
		/// </summary>
		public static bool HasListener<TR, T>(Func<T, TR> method)
		{
			return method != null;
		}

		/// <summary>
		/// Checks to see if a delegate is non null (ie: has a listener)
		/// </summary>
		public static bool HasListener<TR, T, TJ>(Func<T, TJ, TR> method)
		{
			return method != null;
		}
	}
}

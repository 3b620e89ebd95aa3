using System;

namespace UMod
{
	/// <summary>
	/// MonoBehaviour that directly inherits from another class.
	/// </summary>
	[Serializable]
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class ModInheritFromAttribute : Attribute
	{
		/// <summary>
		/// Name of the class this mod can inherit from.
		/// </summary>
		public string TargetClass
		{
			get { return targetClass; }
		}
		/// <summary>
		/// Starts as "" so TargetClass never returns null unless the constructor is given null.
		/// </summary>
		private string targetClass = "";

		/// <summary>
		/// Name of the target class to inherit from
		/// </summary>
		public ModInheritFromAttribute(string inheritFromClass)
		{
			this.targetClass = inheritFromClass;
		}
	}

	/// <summary>
	/// Mod behaviour that takes the class it inherits from out of its ModInheritFrom attribute.
	/// </summary>
	internal abstract class ModInherit : ModScriptBehaviour
	{
		private string cachedClass = "";

		internal string ScriptInheritsFrom
		{
			get
			{
				// Return cached class if we already cached it before
				if (!string.IsNullOrEmpty(cachedClass)) return cachedClass;

				// Only attributes declared directly on this runtime type are read (inherit is
				// false), so a subclass must carry its own ModInheritFrom.
				object[] objs = GetType().GetCustomAttributes(typeof(ModInheritFromAttribute), false);
				if (objs.Length == 0)
				{
					// An empty result is not cached, so every read of an untagged type repeats the
					// attribute lookup.
					return "";
				}

				ModInheritFromAttribute att = objs[0] as ModInheritFromAttribute;
				// The cache is only kept when the target name is non-empty; an attribute built
				// with "" or null is looked up again on each read.
				return cachedClass = att.TargetClass;
			}
		}

		//
		// Invoke on base class
		//
		public void Invoke(string message) { }
		public void Invoke(string message, object param) { }
		public void Invoke(string message, params object[] param) { }

		//
		// Invoke with return values
		//
		public object InvokeReturn(string message) { return null; }
		public object InvokeReturn(string message, object param) { return null; }
		public object InvokeReturn(string message, params object[] param) { return null; }

		//
		// Invoke with return values, generic type casting
		//
		public T InvokeReturn<T>(string message) { return default(T); }
		public T InvokeReturn<T>(string message, object param) { return default(T); }
		public T InvokeReturn<T>(string message, params object[] param) { return default(T); }

		/// <summary>
		/// This returns a special string that contains very important information.
		/// This string contains info on where this method was called and where to
		/// send the method invoke.
		/// </summary>
		string CreateMagicString(string message)
		{
			return string.Format("{0}.{1}.{2}", this.name, ScriptInheritsFrom, message);
		}
	}
}

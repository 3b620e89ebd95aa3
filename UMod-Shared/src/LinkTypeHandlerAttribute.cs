/*
 * Attribute that can be placed several times on one class, each use naming one Type and a flag
 * saying whether types derived from it count too; subclasses of the decorated class do not inherit
 * it.
 */
using System;

namespace UMod.Shared
{
	/// <summary>
	/// Allows specifying a Type that this static type can handle
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	internal sealed class LinkTypeHandlerAttribute : Attribute
	{
		public Type HandledType
		{
			get
			{
				return handledType;
			}
		}

		public bool HandleInherited
		{
			get
			{
				return handleInherited;
			}
		}

		private Type handledType = null;
		private bool handleInherited = false;

		public LinkTypeHandlerAttribute(Type handledType, bool handleInherited = false)
		{
			this.handledType = handledType;
			this.handleInherited = handleInherited;
		}
	}
}

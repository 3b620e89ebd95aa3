using System;

namespace UMod
{
	/// <summary>
	/// At most one per class; it marks the class as the handler for handledType.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	internal sealed class TypeLinkHandlerAttribute : Attribute
	{
		/// <summary>
		/// Public field rather than a property, so it is read straight off the attribute instance.
		/// </summary>
		public Type handledType; // Type this attribute represents

		/// <param name="handledType">Custom type to pass where this exists</param>
		public TypeLinkHandlerAttribute(Type handledType)
		{
			this.handledType = handledType;
		}
	}
}

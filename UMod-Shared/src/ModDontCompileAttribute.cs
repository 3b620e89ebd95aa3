/*
 * Parameterless marker attribute, usable only on classes, that carries no data.
 */
using System;

namespace UMod.Shared
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ModDontCompileAttribute : Attribute
	{
		public ModDontCompileAttribute()
		{
		}
	}
}

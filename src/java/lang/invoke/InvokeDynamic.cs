/*
 * Defines a sealed class that cannot be instantiated, because its only constructor is private and
 * always throws InternalError.
 */
using IKVM.Attributes;
using IKVM.Runtime;
using java.lang;
using java.security;

#pragma warning disable 1591

namespace java.lang.invoke
{
	
	internal sealed class InvokeDynamic : Object
	{
		[LineNumberTable(32)]
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private InvokeDynamic()
		{
			// Reflective calls to this constructor also throw here.
			throw new InternalError();
		}
	}
}

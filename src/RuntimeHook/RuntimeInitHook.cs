/*
 * Declares a class with an empty static method, an empty static constructor, a private static
 * flag, and an instance constructor making one helper call.
 */
using System.Runtime.CompilerServices;

namespace RuntimeHook
{
	internal partial class RuntimeInitHook
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void dLAftHAztdPYd()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public RuntimeInitHook()
		{
			KN2KnwYZVNaPF06QN9C8(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static RuntimeInitHook()
		{
		}

		private static bool HDsR7h0PnbW;
	}
}

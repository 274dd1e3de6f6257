using System.Runtime.CompilerServices;

namespace mh4RC2eOUlh2VsH886t
{
	internal partial class PikWsdeFY6rHcBa9Wca
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void dLAftHAztdPYd()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public PikWsdeFY6rHcBa9Wca()
		{
			KN2KnwYZVNaPF06QN9C8(this);
		}

		/// <summary>
		/// An explicit static constructor, even an empty one, drops beforefieldinit, so the type
		/// initializes at first access.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static PikWsdeFY6rHcBa9Wca()
		{
		}

		private static bool HDsR7h0PnbW;
	}
}

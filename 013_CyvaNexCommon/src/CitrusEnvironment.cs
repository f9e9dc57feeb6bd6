/*
 * Setup only forwards to SetupPartial, whose body is empty, so calling it changes no state.
 */
using System.Diagnostics.CodeAnalysis;

namespace CyvaNex.Common
{
	[SuppressMessage("ReSharper", "UnusedMember.Global")]
	public static class CitrusEnvironment
	{
		public static void Setup()
		{
			SetupPartial();
		}

		static void SetupPartial()
		{
		}
	}
}

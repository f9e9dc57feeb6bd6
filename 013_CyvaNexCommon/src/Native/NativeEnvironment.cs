/*
 * Holds a single INativeEnvironment that is set once through Initialize. Instance stays null until
 * then, and a second call throws.
 */
using System;

namespace CyvaNex.Common.Native
{
	public static class NativeEnvironment
	{
		public static INativeEnvironment Instance { get; private set; }

		public static void Initialize(INativeEnvironment instance)
		{
			if (Instance != null)
			{
				throw new InvalidOperationException("NativeEnvironment already initialized");
			}

			Instance = instance;
		}
	}
}

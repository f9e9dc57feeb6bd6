/*
 * Holds the process-wide native environment, set once by Initialize; Instance is null until then
 * and a second call throws.
 */
namespace Cyvinix.Core2.Common.Native
{
	using System;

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

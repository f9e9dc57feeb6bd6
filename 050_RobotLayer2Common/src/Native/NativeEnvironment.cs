/*
 * Holds this layer's single platform environment: Instance stays null until Initialize sets it,
 * and a second Initialize throws.
 */
using System;

namespace Robot.Layer2.Common.Native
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

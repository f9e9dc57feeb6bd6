/*
 * Holds a process-wide INativeEnvironment that is set once through Initialize. A second call after
 * a non-null instance throws, and Instance stays null until the first call.
 */
using System;
using Match3.Game.Common.Native;
using Match3.Game.Common.Support;

namespace Match3.Game.Common.Native;

public class NativeEnvironment
{
	public static INativeEnvironment Instance { get; private set; }

	public static void Initialize(INativeEnvironment instance)
	{
		if (Instance != null) {
			throw new InvalidOperationException("NativeEnvironment already initialized");
		}
		Instance = instance;
	}
}

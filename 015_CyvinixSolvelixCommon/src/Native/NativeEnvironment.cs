/*
 * Holds the platform's INativeEnvironment as a process-wide singleton that can be set once; a
 * second Initialize call throws.
 */
namespace Cyvinix.Solvelix.Common.Native
{
  using System;

  public static class NativeEnvironment
  {
    public static INativeEnvironment Instance { get; private set; }

    public static void Initialize(INativeEnvironment instance)
    {
      if (NativeEnvironment.Instance != null)
        throw new InvalidOperationException("NativeEnvironment already initialized");
      NativeEnvironment.Instance = instance;
    }
  }
}

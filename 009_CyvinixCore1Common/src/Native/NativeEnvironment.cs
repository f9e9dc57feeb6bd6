/*
 * Holds a single process-wide INativeEnvironment: Instance stays null until the first Initialize,
 * and any later call throws InvalidOperationException.
 */
namespace Cyvinix.Core1.Common.Native
{
    public static class NativeEnvironment
    {
        public static INativeEnvironment Instance { get; private set; }

        public static void Initialize(INativeEnvironment instance)
        {
            if (Instance != null)
            {
                throw new System.InvalidOperationException($"{nameof(NativeEnvironment)} already initialized");
            }

            Instance = instance;
        }
    }
}

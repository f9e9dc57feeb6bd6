/*
 * Declares an entry point whose Setup method does nothing when called.
 */
namespace Robot.Layer3.Common
{
    public static class CitrusEnvironment
    {
        public static void Setup()
        {
        }
    }
}

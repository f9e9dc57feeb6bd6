/*
 * Eager singleton whose instance is built when the type initializes, with a private constructor.
 */
namespace Robot.Layer4.Common.CodeTemplates
{
    public class CT0001SingletonCommonV1
    {
        public static CT0001SingletonCommonV1 Instance = new CT0001SingletonCommonV1();

        private CT0001SingletonCommonV1()
        {
        }
    }
}

/*
 * Holds no state; the static tag property returns this class's own Type object on every read.
 */
namespace Quarenia.GoogleServices
{
    public class QuareniaGoogleServices
    {
        static public object QuareniaInitializerTag
        {
            get => typeof(QuareniaGoogleServices);
        }

        public QuareniaGoogleServices()
        {
        }
    }
}

/*
 * Exposes a static tag whose value is the FacebookServices type object.
 */
namespace Quarenia.FacebookServices
{
    public class FacebookServices
    {
        /// <summary>
        /// Each read yields the same Type instance, so reference comparison works.
        /// </summary>
        public static object QuareniaInitializerTag { get { return typeof(FacebookServices); } }
    }
}

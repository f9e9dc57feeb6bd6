/*
 * Lets a QuareniaInitializer set up BuildInfo by registering a callback, keyed by BuildInfo's tag,
 * that passes the given IBuildInfo to Initialize.
 */
using Quarenia.Common.Initializer;
using Quarenia.BuildInfo;

namespace Quarenia.BuildInfo
{
    public static class QuareniaInitializerExtensions
    {
        public static void BuildInfo(this QuareniaInitializer quareniaInitializer, IBuildInfo buildInfo)
        {
            // Initialize throws once BuildInfo is set, so this callback can succeed only once.
            quareniaInitializer.RegisterModule(Quarenia.BuildInfo.BuildInfo.QuareniaInitializerTag, () => {
                Quarenia.BuildInfo.BuildInfo.Initialize(buildInfo);
            });
        }
    }
}

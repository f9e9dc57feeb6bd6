/*
 * Adds a CrashReporting step to QuareniaInitializer. It registers a callback under the system's
 * tag that runs CrashReportingSystem.Initialize with the given reporter once the initializer
 * invokes it.
 */
using Quarenia.Common.Initializer;

namespace Quarenia.CrashReporting
{
    public static class QuareniaInitializerExtensions
    {
        public static void CrashReporting(this QuareniaInitializer quareniaInitializer, ICrashReporter reporter)
        {
            quareniaInitializer.RegisterModule(CrashReportingSystem.QuareniaInitializerTag, () => CrashReportingSystem.Initialize(reporter));
        }
    }
}

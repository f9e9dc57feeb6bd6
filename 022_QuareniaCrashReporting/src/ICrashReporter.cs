/*
 * The contract every reporter implements. CrashReportingSystem holds one reporter and calls its
 * SubscribeHandlers during initialization.
 */
using System;

namespace Quarenia.CrashReporting
{
    public interface ICrashReporter
    {
        void Log(string message);
        void ReportLog();
        void ReportCrash(Exception e);
        void ReportNonFatalException(Exception e);
        void ForceCrash();
        void SubscribeHandlers();
    }
}

/*
 * Holds the single process-wide reporter that the exception handlers route to.
 */
using System;
using Quarenia.Common.Initializer;

namespace Quarenia.CrashReporting
{
    public class CrashReportingSystem
    {
        public static object QuareniaInitializerTag => typeof(CrashReportingSystem);
        public static ICrashReporter Instance { get; private set; }

        public static void Initialize(ICrashReporter instance)
        {
            if (Instance != null) throw new InvalidOperationException("Crash reporter already initialized");
            Instance = instance;
            // Instance is set before SubscribeHandlers, so a handler that fires right after
            // attaching already finds it. A second Initialize call throws, even with the same
            // reporter.
            instance.SubscribeHandlers();
        }
    }
}

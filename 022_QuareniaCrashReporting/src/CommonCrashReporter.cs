/*
 * Base class that connects process-wide exception events to crash reporting. SubscribeHandlers
 * attaches handlers for unhandled AppDomain exceptions and for unobserved task exceptions. Those
 * handlers forward to CrashReportingSystem.Instance, not to this object. Subclasses supply the
 * actual reporting.
 */
using System;
using System.Threading.Tasks;

namespace Quarenia.CrashReporting
{
    public abstract class CommonCrashReporter : ICrashReporter
    {
        /// <summary>
        /// Static, so every instance of every subclass shares it. Once any instance subscribes,
        /// later calls on any instance return without attaching again.
        /// </summary>
        private static bool isSubscribed;
        /// <summary>
        /// When true, unobserved task exceptions are rethrown from the handler instead of being
        /// reported as non-fatal.
        /// </summary>
        private readonly bool crashOnTaskException;

        public abstract void ForceCrash();
        public abstract void Log(string message);
        public abstract void ReportCrash(Exception e);
        public abstract void ReportNonFatalException(Exception e);
        public abstract void ReportLog();
        protected CommonCrashReporter(bool crashOnTaskException)
        {
            this.crashOnTaskException = crashOnTaskException;
        }

        public virtual void SubscribeHandlers()
        {
            if (isSubscribed) { return; }

            isSubscribed = true;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
        }

        protected virtual void UnsubscribeHandlers()
        {
            if (isSubscribed)
            {
                isSubscribed = false;
                AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
                TaskScheduler.UnobservedTaskException -= TaskScheduler_UnobservedTaskException;
            }
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            if (this.crashOnTaskException)
            {
                throw e.Exception;
            }

            CrashReportingSystem.Instance.ReportNonFatalException(e.Exception);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Detaches both handlers and clears the shared flag before reporting, so a later
            // SubscribeHandlers call could attach them again.
            this.UnsubscribeHandlers();
            CrashReportingSystem.Instance.ReportCrash((Exception)e.ExceptionObject);
        }
    }
}

/*
 * Sends every reporter call to a fixed list of reporters, so one registered instance can feed
 * several sinks. Each method loops over the array in the order the constructor received it. With
 * no reporters, each call does nothing.
 */
using System;

namespace Quarenia.CrashReporting
{
    public class CompoundCrashReporter : CommonCrashReporter
    {
        private readonly ICrashReporter[] reporters;

        /// <summary>
        /// The params array is stored as passed, so a caller passing an explicit array still shares
        /// it with this object.
        /// </summary>
        public CompoundCrashReporter(bool crashOnTaskException, params ICrashReporter[] reporters) : base(crashOnTaskException)
        {
            this.reporters = reporters;
        }

        public override void Log(string message)
        {
            foreach (var logger in this.reporters)
            {
                logger.Log(message);
            }
        }

        public override void ReportLog()
        {
            foreach (var logger in this.reporters)
            {
                logger.ReportLog();
            }
        }

        public override void ReportCrash(Exception e)
        {
            foreach (var logger in this.reporters)
            {
                logger.ReportCrash(e);
            }
        }

        public override void ReportNonFatalException(Exception e)
        {
            foreach (var logger in this.reporters)
            {
                logger.ReportNonFatalException(e);
            }
        }

        /// <summary>
        /// If any reporter's ForceCrash throws, the loop stops and the reporters after it are not
        /// reached.
        /// </summary>
        public override void ForceCrash()
        {
            foreach (var logger in this.reporters)
            {
                logger.ForceCrash();
            }
        }

        /// <summary>
        /// Does not call the base version, so the compound attaches no handlers itself; each
        /// child's SubscribeHandlers runs instead. Children derived from CommonCrashReporter share
        /// one static flag, so only the first of them attaches.
        /// </summary>
        public override void SubscribeHandlers()
        {
            foreach (var logger in this.reporters)
            {
                logger.SubscribeHandlers();
            }
        }
    }
}

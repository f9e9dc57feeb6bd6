/*
 * Writes log text and crash reports to files in a CrashReports folder under the current directory.
 * Each reporter gets one .log file and one .report file, named by its creation time. Log keeps
 * messages in two in-memory buffers. ReportLog appends those buffers to the log file and empties
 * them, and both exception paths flush the log this way.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Quarenia.CrashReporting
{
    public class FileCrashReporter : CommonCrashReporter
    {
        private StringBuilder currentLog;
        private StringBuilder previousLog;

        private readonly string dir;
        private readonly string formattedDate;
        public readonly string LogFileName;
        public readonly string ReportFileName;

        public FileCrashReporter(bool crashOnTaskException) : base(crashOnTaskException)
        {
            this.currentLog = new StringBuilder();
            this.previousLog = new StringBuilder();

            this.dir = Path.Combine(Directory.GetCurrentDirectory(), "CrashReports");
            // Invariant-culture local time with spaces, colons and slashes replaced so it is valid
            // in a file name. Reporters created within the same second share files.
            this.formattedDate = DateTime.Now.ToLocalTime().ToString(CultureInfo.InvariantCulture).Replace(" ", "_").Replace(":", "-").Replace("/", "-");
            if (!Directory.Exists(this.dir))
            {
                Directory.CreateDirectory(this.dir);
            }
            this.LogFileName = Path.Combine(this.dir, $"session_{this.formattedDate}.log");
            this.ReportFileName = Path.Combine(this.dir, $"session_{this.formattedDate}.report");
        }

        public override void Log(string message)
        {
            if (this.currentLog.Length > 0) { currentLog.Append("\n"); }
            this.currentLog.Append($"[{DateTime.Now.ToLocalTime()}] {message}");

            // swap toggle.
            if (this.currentLog.Length > 20000)
            {
                // When the current buffer passes 20000 characters, it becomes the previous buffer,
                // and the old previous buffer is cleared for reuse. Memory then holds at most the
                // last full chunk plus newer entries, and anything older is dropped.
                var temp = currentLog;
                currentLog = previousLog;
                previousLog = temp;
                currentLog.Clear();
            }
        }

        public override void ReportLog()
        {
            // With nothing buffered, the method returns without creating or opening the file.
            if (this.currentLog.Length == 0 && this.previousLog.Length == 0) { return; }

            // Append mode keeps earlier flushes. The previous buffer is written first because it
            // holds older entries.
            using (StreamWriter f = new StreamWriter(File.Open(this.LogFileName, FileMode.Append)))
            {
                if (this.previousLog.Length > 0)
                {
                    f.Write(this.previousLog);
                }
                if (this.currentLog.Length > 0)
                {
                    f.Write("\n");
                    f.Write(this.currentLog);
                }
            }

            this.currentLog.Clear();
            this.previousLog.Clear();
        }

        public override void ReportCrash(Exception e)
        {
            this.ReportLog();

            using (var f = File.Open(this.ReportFileName, FileMode.Append))
            using (StreamWriter writer = new StreamWriter(f))
            {
                // Adds a separator only when the file already has content, so the first report has
                // no leading newline.
                if (f.Length > 0) { writer.Write("\n"); }
                writer.Write($"[{DateTime.Now.ToLocalTime()}] {e}");
            }
        }

        public override void ReportNonFatalException(Exception e)
        {
            // Log prefixes a second timestamp to this text. The exception goes to the log file,
            // not the report file, and ReportLog writes it immediately.
            this.Log($"\n[{DateTime.Now.ToLocalTime()}] {e}\n");
            this.ReportLog();
        }

        public override void ForceCrash()
        {
            // Integer division by a zero-valued variable throws DivideByZeroException at run time.
            int x = 0;
            x = 0 / x;
        }
    }
}

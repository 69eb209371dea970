/*
 * Appends timestamped, level-tagged lines to a per-computer log file in the application folder,
 * filtered by a minimum level and an optional category. Each public level method goes through
 * entryRequested, which formats the line, tests it with entryPasses and appends it with writeLine,
 * retrying while the file cannot be opened. The static constructor hooks the nested Listener into
 * System.Diagnostics, so Trace text is logged at Info and Debug text at Debug level.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Threading;

namespace EvriRio
{
    /// <summary>
    /// Provides log capabilities to the software. Set logging level and filter before use.
    /// </summary>
    public static class QuarofenLog
    {
        /// <summary>
        /// Entries whose level compares lower than this value are dropped; it starts at Warning.
        /// </summary>
        private static LoggingLevel loggingLevel = LoggingLevel.Warning;
        private static string categoriesFilter = null;
        private static string filename = Application.StartupPath + "\\Quarofen Log " + SystemInformation.ComputerName + ".log";

        static QuarofenLog()
        {
            Trace.Listeners.Add(new Listener(false));
            System.Diagnostics.Debug.Listeners.Add(new Listener(true));
        }

        public static LoggingLevel LoggingLevel { get { return QuarofenLog.loggingLevel; } set { QuarofenLog.loggingLevel = value; } }
        public static string CategoriesFilter { get { return QuarofenLog.categoriesFilter; } set { QuarofenLog.categoriesFilter = value; } }
        public static string Filename { get { return QuarofenLog.filename; } set { QuarofenLog.filename = value; } }

        public static void Error(string message, string category = null) { entryRequested(LoggingLevel.Error, message, category); }
        public static void Warning(string message, string category = null) { entryRequested(LoggingLevel.Warning, message, category); }
        public static void Info(string message, string category = null) { entryRequested(LoggingLevel.Info, message, category); }
        public static void Verbose(string message, string category = null) { entryRequested(LoggingLevel.Verbose, message, category); }
        public static void Debug(string message, string category = null) { entryRequested(LoggingLevel.Debug, message, category); }
        /// <summary>
        /// The path is rebuilt from the startup folder and computer name on each call, and the line
        /// is formatted before the filter runs.
        /// </summary>
        private static void entryRequested(LoggingLevel level, string message, string category)
        {
            string newFilename = Application.StartupPath + "\\Quarofen Log " + SystemInformation.ComputerName + ".log";
            string line = formatLine(level, message, category);
            if (entryPasses(level, category)) { writeLine(newFilename, line); }
        }
        private static bool entryPasses(LoggingLevel level, string category)
        {
            if (level < loggingLevel) { return false; }
            // A category is tested only when both it and the filter are set; it passes when the
            // filter text begins with the category, ignoring case, so with filter "Sales" the
            // category "sal" passes and "stock" does not.
            if (category != null && categoriesFilter != null && !categoriesFilter.ToLower().StartsWith(category.ToLower())) { return false; }
            return true;
        }
        private static string formatLine(LoggingLevel level, string message, string category)
        {
            string datetime = DateTime.Now.ToString("dd-MM-yy HH:mm:ss.fff");
            string computer = SystemInformation.ComputerName;
            string process = Path.GetFileName(Application.ExecutablePath).ToLower();
            string pid = Process.GetCurrentProcess().Id.ToString();
            // Layout is date and time with milliseconds, lower-case executable name slash process
            // id, lower-case level in brackets, the category in brackets if given, then the
            // message, separated by spaces.
            return 
              datetime + " " 
              + process + "/" + pid + " "
              + "[" + level.ToString().ToLower() + "] " 
              + (category == null ? string.Empty : "[" + category + "] ")
              + message;
        }

        private static void writeLine(string filename, string line)
        {
            DateTime timeStarted = DateTime.Now;
            while (true)
            {
                try
                {
                    StreamWriter writer = new StreamWriter(filename, true, Encoding.UTF8);
                    writer.WriteLine(line);
                    writer.Flush();
                    writer.Close();
                }
                catch (Exception ex)
                {
                    // For the first two seconds a failed write is retried every 10 ms, which
                    // allows roughly 200 attempts.
                    if ((DateTime.Now - timeStarted).TotalSeconds < 2) { Thread.Sleep(10); continue; }
                    // After that the user is asked through Quest.Confirm whether to retry; a true
                    // answer retries without resetting the timer, so each further failure asks
                    // again, and any other answer drops the line.
                    if (Quest.Confirm("Παρουσιάστηκε σφάλμα κατά την εγγραφή στο log.\r\n" + ex.Message + "\r\nΝα ξαναγίνει προσπάθεια;", null)) { continue; }
                }
                break;
            }
        }

        public class Listener : System.Diagnostics.TraceListener
        {
            private bool debug;
            public Listener(bool debug) { this.debug = debug; }
            public override void Write(string message) { if (debug) { QuarofenLog.Debug(message); } else { QuarofenLog.Info(message); } }
            /// <summary>
            /// Logs the message through Write, since WriteLine is called directly on listeners.
            /// </summary>
            public override void WriteLine(string message) { Write(message); }
        }
    }
}

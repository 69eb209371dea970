/*
 * One test works the Log menu of Management.MainForm: it sets a level and a filter, then resets
 * QuarofenLog. It reloads the settings through loadLogSettings to prove they were stored, then
 * empties a log file chosen from the clear submenu. The stored keys are read first and written
 * back in finally, and QuarofenLog is reset there, so later tests start from the same settings.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EvriRio;
using Tests.Gl;
using Xunit;

namespace Tests.Management
{
    public class LogTests
    {
        /// <summary>
        /// MA-9 through MainForm's Log menu: a level and a filter are set, kept in LocalStorage and
        /// read back at the next start (loadLogSettings); a "Quarofen Log" file is listed and
        /// emptied (Μηδενισμός).
        /// </summary>
        [Fact]
        public void SetsLevelAndFilterListsAndClearsALogFile()
        {
            // Defaults "Error" and "" apply when a key is absent; these values are what the
            // finally restores.
            string level = LocalStorage.LoadKey("LogLevel", "Error"), filter = LocalStorage.LoadKey("LogFilter", "");
            string log = QuarofenPath.GetApplicationRelativePath("Quarofen Log test.log");
            // Non-empty content, so a zero length at the end can come only from the clear.
            File.WriteAllText(log, "γραμμή");
            // The filter prompt opened by mnuLogFilter_Click is answered by typing "Em" and OK.
            using (var main = new global::Management.MainForm())
            using (var dialogs = new Dialogs(DialogResult.OK) { Fill = Install.Typing("Em") })
            {
                try
                {
                    Install.Call(main, "setLogLevel", LoggingLevel.Debug);
                    Install.Call(main, "mnuLogFilter_Click", null, null);
                    Assert.Equal("Φίλτρο (Em)", ((MenuItem)Install.Field(main, "mnuLogFilter")).Text);
                    Assert.True(((MenuItem)Install.Field(main, "mnuLogLevelDebug")).Checked);
                    // Resetting to None and "" means the Debug and "Em" checked below can only
                    // come from storage.
                    QuarofenLog.LoggingLevel = LoggingLevel.None;
                    QuarofenLog.CategoriesFilter = "";
                    Install.Call(main, "loadLogSettings");
                    Assert.Equal(LoggingLevel.Debug, QuarofenLog.LoggingLevel);
                    Assert.Equal("Em", QuarofenLog.CategoriesFilter);

                    // The item is found by the text "test.log", not by the full file name.
                    var clear = ((MenuItem)Install.Field(main, "mnuLogClear")).MenuItems.Cast<MenuItem>().Single(m => m.Text == "test.log");
                    Install.Call(main, "mnuDeleteLogClicked", clear, null);
                    Assert.Equal(0, new FileInfo(log).Length);
                }
                finally
                {
                    File.Delete(log);
                    LocalStorage.SaveKey("LogLevel", level);
                    LocalStorage.SaveKey("LogFilter", filter);
                    QuarofenLog.LoggingLevel = LoggingLevel.None;
                    QuarofenLog.CategoriesFilter = "";
                }
            }
        }
    }
}

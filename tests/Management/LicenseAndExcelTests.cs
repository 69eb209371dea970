/*
 * Two tests drive the Management main window's menu handlers by name through Install.Call inside a
 * fresh installation, then check what those handlers leave behind. The first takes the model bound
 * to the licence dialog through the Dialogs Fill callback. It checks that model's status and
 * program rows, and checks that the root BigData holds no "license" record. The second fills the
 * Excel import design form, commits it, and reads the ini file back into a separate
 * MsExcelImportConfig. The nested using blocks dispose the dialogs hook, the main window and the
 * installation in reverse order.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EvriRio;
using Tests.Gl;
using Xunit;

namespace Tests.Management
{
    public class LicenseAndExcelTests
    {
        /// <summary>
        /// MA-4: Διαχείριση › Αδεια χρήσης opens the licence screen; with no licence stored it shows
        /// the expired empty licence with no program allowed, and stores none.
        /// </summary>
        [Fact]
        public void LicenceScreenShowsTheExpiredLicenceAndStoresNone()
        {
            using (var ma = new Install())
            using (var main = Install.Main(ma.Environment))
            using (var dialogs = new Dialogs())
            {
                IModel shown = null;
                // shown is set only if a dialog appears; without one it stays null and the next
                // assertion throws.
                dialogs.Fill = f => shown = (IModel)((QuarofenForm)f).BoundModel;
                Install.Call(main, "license");
                Assert.Equal("Ληγμένη", shown["STATUS"]);
                // Every row of Lines must have enabled false; an empty list would also pass All.
                Assert.True(shown.RelatedModelList("Lines").Cast<IModel>().All(row => !(bool)row["enabled"]));
                Assert.Null(ma.Root.BigData.LoadRec("license"));
            }
        }

        /// <summary>
        /// MA-6: Σχεδιασμός › Ενημέρωση από Excel: MsExcelImportConfigForm saves the design to
        /// ExcelImportConfig.ini beside the program, where Em's update from Excel reads it.
        /// </summary>
        [Fact]
        public void ExcelImportDesignIsWrittenForEm()
        {
            // The ini lies under the shared startup folder, so the finally deletes it even when an
            // assertion fails.
            string ini = Path.Combine(Application.StartupPath, "ExcelImportConfig.ini");
            using (var ma = new Install())
            using (var main = Install.Main(ma.Environment))
            using (var dialogs = new Dialogs())
            {
                try
                {
                    Install.Call(main, "mnuExcelImportDesign_Click", null, null);
                    // Single requires the design form to be the only MDI child open.
                    var form = (QuarofenForm)main.MdiChildren.Single();
                    var design = (global::Em.MsExcelImportConfig)form.BoundModel;
                    design.ExcelFilename = "/tmp/τιμές.xls";
                    design.SheetName = "Φύλλο1";
                    design.TableName = "arinvt";
                    design.KeyField = "ITEM";
                    design.KeyColumn = "Κωδικός";
                    design.InsertNew = true;
                    var column = new ModelBase();
                    column["COLUMN"] = "Τιμή";
                    column["FIELD"] = "PRICE";
                    design.Columns.Add(column);
                    form.PerformCommit();
                    // The message joins every dialog seen, so a failing commit shows what it
                    // reported.
                    Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));

                    // A new instance built with null, so the values checked can come only from the
                    // file.
                    var read = new global::Em.MsExcelImportConfig(null);
                    read.LoadFromIni(ini);
                    Assert.Equal(new[] { "/tmp/τιμές.xls", "Φύλλο1", "arinvt", "ITEM", "Κωδικός" }, new[] { read.ExcelFilename, read.SheetName, read.TableName, read.KeyField, read.KeyColumn });
                    Assert.True(read.InsertNew);
                    Assert.Equal("PRICE", read.Columns.Cast<IModel>().Single()["FIELD"]);
                }
                finally { File.Delete(ini); }
            }
        }
    }
}

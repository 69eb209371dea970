/*
 * Drives the import-export design screen end to end on a fresh installation. One print form is
 * inserted into the root tables, and the design list is opened from the main window's menu
 * handler. A design is created through the dialog that the Dialogs helper fills in. The design
 * record then runs as an export and as an import, with the file edited between the runs so the
 * import has new values to store. The design is then switched to the Excel driver and the round
 * trip is repeated, and an export with no rows is finally checked for its heading line.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EvriRio;
using EvriRio.ImportExport2;
using Tests.Gl;
using Xunit;

namespace Tests.Management
{
    public class ImportExport2Tests
    {
        /// <summary>
        /// MA-7 through Σχεδιασμός › Εισαγωγών-Εξαγωγών Δεδομένων: a CSV design of the print forms
        /// (printForms) made with Δημιουργία, then run as an export and, on an edited file, as an import;
        /// then, changed with Μεταβολή to the Excel driver, the same both ways on an .xls workbook.
        /// </summary>
        [Fact]
        public void CsvDesignIsMadeAndRunAsExportAndImport()
        {
            using (var ma = new Install())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                // The one record the first export must write; its prefix and code are the key
                // LoadRec uses later to read back the imported titles.
                var form1 = (PrintFormRec)ma.Root.PrintForms.Create();
                form1.Prefix = "PVL";
                form1.Code = "ΦΤ1";
                form1.Title = "Τιμολόγιο";
                form1.Insert();
                var main = Install.Main(ma.Environment);
                Install.Call(main, "mnuDesignImportExport2_Click", null, null);
                // The menu handler opens the design list as the main window's only MDI child, so
                // Single picks it and fails if any other window is open.
                var form = main.MdiChildren.Single();

                // Fill runs on each dialog the new-design command shows. It types the four values,
                // ticks every option box and picks the format list's third entry. It adds the
                // three column names, whose order fixes the CSV field order PREFIX;CODE;TITLE.
                dialogs.Fill = f =>
                {
                    Install.Typing("Em", "ΦΟΡ", "Φόρμες", "printForms")(f);
                    foreach (var box in f.Controls.OfType<CheckBox>()) box.Checked = true;
                    f.Controls.OfType<QuarofenDropDownList>().Single().SelectedIndex = 2; // CSV
                    var columns = ((IModel)((QuarofenForm)f).BoundModel).RelatedModelList("columns");
                    foreach (var field in new[] { "PREFIX", "CODE", "TITLE" })
                        columns.Add(new ModelBase("Table1FieldName", field));
                };
                Install.Call(form, "newClicked", (object)null);
                // Cleared so later dialogs, such as the run's messages, are only answered with OK
                // and not filled.
                dialogs.Fill = null;
                ((QuarofenGrid)Install.Field(form, "grid")).CurrentRowNo = 0; // the list's one design
                // currentDesign reads the record behind the grid's current row, so the row must be
                // set first. The asserts show the dialog's choices were stored.
                var design = (ImportExport2Rec)Install.Call(form, "currentDesign");
                Assert.Equal("ΦΟΡ", design.Code);
                Assert.Equal("CSV", design.FileDriverName);
                Assert.Equal(3, design.Columns.Count);

                string file = Path.Combine(ma.Folder.FilesPath, "forms.csv");
                // The argument true runs the design as an export. The file holds one line because
                // one print form exists, with fields joined by semicolons and no heading line.
                Install.Call(form, "run", design, true, file);
                Assert.Equal(new[] { "PVL;ΦΤ1;Τιμολόγιο" }, File.ReadAllLines(file));
                // The rewritten file changes ΦΤ1's title and adds ΦΤ2, so the import must both
                // update an existing record and insert a new one.
                File.WriteAllLines(file, new[] { "PVL;ΦΤ1;Τιμολόγιο πώλησης", "PVL;ΦΤ2;Δελτίο αποστολής" });
                Install.Call(form, "run", design, false, file);
                Assert.Equal("Τιμολόγιο πώλησης", ma.Root.PrintForms.LoadRec("PVL", "ΦΤ1").Title);
                Assert.Equal("Δελτίο αποστολής", ma.Root.PrintForms.LoadRec("PVL", "ΦΤ2").Title);

                dialogs.Fill = f =>
                {
                    // The first format entry is picked and the third column gets an Excel column
                    // name, so the sheet's third heading becomes ΤΙΤΛΟΣ while the field stays
                    // TITLE.
                    f.Controls.OfType<QuarofenDropDownList>().Single().SelectedIndex = 0; // Excel
                    ((IModel)((QuarofenForm)f).BoundModel).RelatedModelList("columns")[2]["ExcelColName"] = "ΤΙΤΛΟΣ";
                };
                Install.Call(form, "editClicked", (object)null);
                dialogs.Fill = null;
                design = (ImportExport2Rec)Install.Call(form, "currentDesign");
                Assert.Equal("Excel", design.FileDriverName);
                string xls = Path.Combine(ma.Folder.FilesPath, "forms.xls");
                Install.Call(form, "run", design, true, xls);
                var excel = new MsExcelManager();
                // With true, the sheet's first row gives the column names the rows are keyed by,
                // which is why r["ΤΙΤΛΟΣ"] works.
                ModelList rows = excel.ReadExcelFileSheet(xls, "printForms", true);
                Assert.Equal(new[] { "ΦΤ1 Τιμολόγιο πώλησης", "ΦΤ2 Δελτίο αποστολής" }, rows.Cast<IModel>().Select(r => r["CODE"] + " " + r["ΤΙΤΛΟΣ"]));
                rows[1]["ΤΙΤΛΟΣ"] = "Δελτίο";
                // The workbook is rewritten with the changed row under the same headings, so the
                // import sees ΦΤ2's title as Δελτίο.
                excel.WriteExcelFile(xls, true, "printForms", new ArrayList { "PREFIX", "CODE", "ΤΙΤΛΟΣ" }, rows, 0);
                Install.Call(form, "run", design, false, xls);
                Assert.Equal("Δελτίο", ma.Root.PrintForms.LoadRec("PVL", "ΦΤ2").Title);

                // With no forms left the export still writes the sheet with its column names.
                foreach (var code in new[] { "ΦΤ1", "ΦΤ2" }) ma.Root.PrintForms.LoadRec("PVL", code).Delete();
                string empty = Path.Combine(ma.Folder.FilesPath, "empty.xls");
                Install.Call(form, "run", design, true, empty);
                // Read with false, the first row is data under the generic keys F1 to F3, so a
                // single row shows the file holds only the heading line.
                var header = excel.ReadExcelFileSheet(empty, "printForms", false).Cast<IModel>().Single();
                Assert.Equal(new object[] { "PREFIX", "CODE", "ΤΙΤΛΟΣ" }, new[] { header["F1"], header["F2"], header["F3"] });
            }
        }
    }
}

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
        /// (printForms) made with Δημιουργία, then run as an export and, on an edited file, as an import.
        /// </summary>
        [Fact]
        public void CsvDesignIsMadeAndRunAsExportAndImport()
        {
            using (var ma = new Install())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                var form1 = (PrintFormRec)ma.Root.PrintForms.Create();
                form1.Prefix = "PVL";
                form1.Code = "ΦΤ1";
                form1.Title = "Τιμολόγιο";
                form1.Insert();
                var main = Install.Main(ma.Environment);
                Install.Call(main, "mnuDesignImportExport2_Click", null, null);
                var form = main.MdiChildren.Single();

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
                dialogs.Fill = null;
                ((QuarofenGrid)Install.Field(form, "grid")).CurrentRowNo = 0; // the list's one design
                var design = (ImportExport2Rec)Install.Call(form, "currentDesign");
                Assert.Equal("ΦΟΡ", design.Code);
                Assert.Equal("CSV", design.FileDriverName);
                Assert.Equal(3, design.Columns.Count);

                string file = Path.Combine(ma.Folder.FilesPath, "forms.csv");
                Install.Call(form, "run", design, true, file);
                Assert.Equal(new[] { "PVL;ΦΤ1;Τιμολόγιο" }, File.ReadAllLines(file));
                File.WriteAllLines(file, new[] { "PVL;ΦΤ1;Τιμολόγιο πώλησης", "PVL;ΦΤ2;Δελτίο αποστολής" });
                Install.Call(form, "run", design, false, file);
                Assert.Equal("Τιμολόγιο πώλησης", ma.Root.PrintForms.LoadRec("PVL", "ΦΤ1").Title);
                Assert.Equal("Δελτίο αποστολής", ma.Root.PrintForms.LoadRec("PVL", "ΦΤ2").Title);
            }
        }
    }
}

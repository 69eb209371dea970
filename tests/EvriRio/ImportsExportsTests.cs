/*
 * Runs one saved import/export design end to end on a temporary SQLite folder. A calendar day is
 * stored, exported through the design to a fixed-width text file, and the file is edited and
 * imported back. The file is then imported again with a date format on the column, and finally
 * exported with a date-range filter. Dialogs answers every prompt with OK and records the
 * messages, which the asserts read.
 */
using System.IO;
using System.Text;
using System.Windows.Forms;
using EvriRio;
using Tests.Gl;
using Xunit;

namespace Tests.EvriRio
{
    public class ImportsExportsTests
    {
        /// <summary>
        /// ALL-10: a design saved as UserImportsExportsForm saves it exports the calendar to a
        /// fixed-width text file, and an edited file is imported back (preview answered OK) the
        /// way MainForm.executeImportExport runs them.
        /// </summary>
        [Fact]
        public void SavedDesignExportsAndImportsATextFile()
        {
            // Disposing the folder at the end of the using block removes the test's database and
            // files.
            using (var folder = new SqliteFolder())
            {
                var root = folder.Prepare(new QuarofenEnvironment()).RootTables;
                var day = (CalendarRec)root.Calendar.Create();
                day.Date = new System.DateTime(2024, 3, 5);
                day.NoteSet(9, "Συνάντηση");
                day.Insert();

                var design = (UserImportsExportsRec)root.UserImportsExports.Create();
                design.Program = QuarofenProgram.Em.ToString();
                design.Code = "ΕΤ";
                design.TableName = "calendar";
                design.FieldNamesFirstLine = true;
                design.CreateRecIfNotExist = true;
                design.UpdateRecIfExists = true;
                design.Columns.Add(new ImportExportColumn { FieldName = "DATE_KEY", ColumnWidth = 10 });
                design.Columns.Add(new ImportExportColumn { FieldName = "H9", ColumnWidth = 20 });
                design.Insert();

                string file = Path.Combine(folder.FilesPath, "calendar.txt");
                // Reloading by program and code makes the test use the design as Insert stored it,
                // not the object it built.
                var saved = root.UserImportsExports.LoadRec(QuarofenProgram.Em, "ΕΤ");
                using (var dialogs = new Dialogs(DialogResult.OK))
                {
                    // With no filter on the design yet, an empty ModelBase serves as the answers.
                    saved.PerformExport(root, file, null, new ModelBase());
                    Assert.Contains("Εξάχθηκαν 1 εγγραφές", string.Join("\n", dialogs.Seen));
                }
                string[] lines = File.ReadAllLines(file, Encoding.UTF8);
                Assert.Equal("DATE_KEY  H9                  ", lines[0]);
                Assert.Equal("05-03-24  Συνάντηση           ", lines[1]);

                // The replacement "Ταμείο" plus three spaces is nine characters, like the note it
                // replaces, so the columns stay aligned. The new third line is left unpadded. 5
                // March is updated and 6 March created, which is why both Create and Update flags
                // were set.
                File.WriteAllLines(file, new[] { lines[0], lines[1].Replace("Συνάντηση", "Ταμείο   "), "06-03-24  Τράπεζα" }, Encoding.UTF8);
                using (var dialogs = new Dialogs(DialogResult.OK))
                {
                    // The import runs only when the preview returns true, which it does here
                    // because Dialogs answers OK.
                    if (saved.PerformImportPreview(root, file, false, null))
                        saved.PerformImport(root, file, null);
                    Assert.Contains("Εισήχθησαν 2 εγγραφές", string.Join("\n", dialogs.Seen));
                }
                // The note comes back without the padding that the file carried.
                Assert.Equal("Ταμείο", root.Calendar.LoadRec(new System.DateTime(2024, 3, 5)).NoteGet(9));
                Assert.Equal("Τράπεζα", root.Calendar.LoadRec(new System.DateTime(2024, 3, 6)).NoteGet(9));

                // A date column wider than its format, space-padded as its export writes it.
                ((ImportExportColumn)saved.Columns[0]).DateFormat = "dd/MM/yy";
                // "07/03/24" is eight characters in a ten-wide column. It is read with the
                // dd/MM/yy format set only on the in-memory column, not saved.
                File.WriteAllLines(file, new[] { lines[0], "07/03/24  Ταμείο" }, Encoding.UTF8);
                using (new Dialogs(DialogResult.OK))
                    saved.PerformImport(root, file, null);
                // With ?. a missing record fails the assert as null instead of throwing.
                Assert.Equal("Ταμείο", root.Calendar.LoadRec(new System.DateTime(2024, 3, 7))?.NoteGet(9));

                // A filter of "@" on the date: the export asks the range first, as the menus'
                // executeImportExport do, and writes only the days in it.
                ((ImportExportColumn)saved.Columns[0]).DateFormat = string.Empty;
                saved.Filter = "DATE_KEY:@";
                // Update then reload, so the filter and the cleared date format are read back from
                // storage.
                saved.Update();
                saved = root.UserImportsExports.LoadRec(QuarofenProgram.Em, "ΕΤ");
                var answers = new ModelBase();
                // PrepareVariables creates the answer names for the "@" filter. The test then sets
                // both ends of the range to 6 March.
                saved.GetQuestions(root).PrepareVariables(answers);
                answers["FROM_DATE_KEY"] = new System.DateTime(2024, 3, 6);
                answers["TO_DATE_KEY"] = new System.DateTime(2024, 3, 6);
                using (var dialogs = new Dialogs(DialogResult.OK))
                {
                    saved.PerformExport(root, file, null, answers);
                    Assert.Contains("Εξάχθηκαν 1 εγγραφές", string.Join("\n", dialogs.Seen));
                }
                // Of the 5th, 6th and 7th, only 6 March is written, again in the default dd-MM-yy
                // form.
                Assert.Equal(new[] { lines[0], "06-03-24  Τράπεζα             " }, File.ReadAllLines(file, Encoding.UTF8));
            }
        }
    }
}

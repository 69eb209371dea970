using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Menus;
using EvriRio.Reports.Executor;
using EvriRio.Reports.UserReport;
using Tests.Gl;
using Xunit;

namespace Tests.Em
{
    public class DesignersTests
    {
        /// <summary>Em's main window behind the licence check: its onStartup is skipped.</summary>
        internal class Main : global::Em.MainForm { protected override void OnShown(System.EventArgs e) { } }

        static object member(object target, string name, params object[] args)
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            var field = typeof(global::Em.MainForm).GetField(name, flags);
            return field != null ? field.GetValue(target) : typeof(global::Em.MainForm).GetMethod(name, flags).Invoke(target, args);
        }

        /// <summary>Em's main window with its menus, behind the licence check, for the company.</summary>
        internal static Main open(EmCompany em)
        {
            var main = new Main { IsMdiContainer = true };
            typeof(global::Em.MainForm).GetField("environment", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main, em.Environment);
            member(main, "prepareMenuEntries");
            main.Show();
            return main;
        }

        /// <summary>The designer opened again from its menu entry, Διόρθωση, the saved design picked in the lookup.</summary>
        static StatefulModelForm edit(Main main, string designer, Dialogs dialogs)
        {
            ((MenuEntry)member(main, designer)).ClickHandler(null);
            var form = (StatefulModelForm)main.MdiChildren.Single();
            dialogs.Fill = f => (f as LookupForm)?.PerformCommit();
            EmJobsTests.choose(form, "Διόρθωση");
            dialogs.Fill = null;
            return form;
        }

        /// <summary>
        /// ALL-9 from Em's menu: Αναφορές › Σχεδιασμός, Νέα εγγραφή (its font list under Mono),
        /// a report of the items saved with Ν for the menu, then edited (Διόρθωση) and saved again;
        /// closing the designer lists it in the menu, and the saved report runs to a text file as
        /// reportGeneratorEntry_Click loads it.
        /// </summary>
        [Fact]
        public void UserReportDesignedSavedAndRunFromTheMenu()
        {
            using (var em = new EmCompany())
            using (var dialogs = new Dialogs(DialogResult.OK))
            using (var main = open(em))
            {
                em.Item("A1", "Βίδα");
                ((MenuEntry)member(main, "reportsDesignerMenuEntry")).ClickHandler(null);
                var form = (StatefulModelForm)main.MdiChildren.Single();
                EmJobsTests.choose(form, "Νέα εγγραφή");
                foreach (var typed in new[] { "CODE=R1", "CAPTION=Είδη", "IN_MENU_YN=Ν" })
                    EmJobsTests.type(form, typed.Split('=')[0], typed.Split('=')[1]);
                var level = new Level { TableName = "arinvt" }; // as LevelEditor leaves the row
                level.Columns.Add(new Column { FieldName = "ITEM", Caption = "Κωδ.", Width = 10 });
                level.Columns.Add(new Column { FieldName = "DESCRIP", Caption = "Περιγραφή", Width = 20 });
                var row = new ModelBase("TABLENAME", "arinvt");
                row["#level"] = level;
                form.IModel.RelatedModelList("levels").Add(row);
                EmJobsTests.commit(form);
                form.Close();
                Assert.Empty(dialogs.Seen);
                form = edit(main, "reportsDesignerMenuEntry", dialogs);
                EmJobsTests.type(form, "CAPTION", "Είδη αποθήκης");
                EmJobsTests.commit(form);
                form.Close();

                var entry = ((MenuEntry)member(main, "reportsSubmenu")).Entries.Cast<MenuEntry>().First();
                Assert.Equal("R1", entry.Tag);
                var data = new FastText();
                data.Unserialize(em.Environment.RootTables.UserReports.LoadRec(QuarofenProgram.Em, "R1").Content);
                var report = new UserReport(em.Db);
                report.FromFastText(data);
                Dialogs.NoOpOpener();
                string file = Path.Combine(em.Folder.FilesPath, "r1.txt");
                var executor = new Executor(report, em.Environment, em.Db.PresetCriteria, main);
                executor.Execute(executor.LetUserSelectCriteria(), new ReportOutputInfo { Type = ReportOutputType.TextFile, Filename = file, FileEncoding = System.Text.Encoding.UTF8 });
                Assert.Contains("A1         Βίδα", File.ReadAllText(file));

                // A report of item classes with their items under each (a level grouped by
                // category, its price totalled), criteria asked on the class title column: each
                // class opens its own group, whose total is its own.
                em.Param(em.Db.Artabl.ItemClasses, "Κ1", "Βίδες");
                em.Param(em.Db.Artabl.ItemClasses, "Κ2", "Παξιμάδια");
                foreach (var (code, cls, price) in new[] { ("B1", "Κ1", 10m), ("B2", "Κ2", 5m) })
                {
                    var item = em.Item(code, "Είδος", price);
                    item["CLASS"] = cls;
                    item["CATEGORY"] = "ΓΕΝ";
                    item.Update();
                }
                FastText column(string field, int width, string flag = null)
                {
                    var c = new FastText();
                    c.Set("FieldName", field);
                    c.Set("Caption", field);
                    c.Set("Width", width);
                    c.Set("Decimals", 2);
                    if (flag != null) c.Set(flag, true);
                    return c;
                }
                var classes = new FastText();
                classes.Set("TableName", "artabl");
                classes.Set("SkipIfNoLowerLevelRecords", true);
                classes.Set("columns", new FastTextCollection { column("PA_CODE", 4) });
                var items = new FastText();
                items.Set("TableName", "arinvt");
                items.Set("UpperLevelRelation", "items_cls");
                items.Set("GroupByFieldNames", "CATEGORY");
                items.Set("columns", new FastTextCollection { column("ITEM", 10), column("ARDESC(CLASS)", 20, "AskCriteria"), column("PRICE", 10, "KeepTotals") });
                data = new UserReport(em.Db) { Caption = "Ομάδες" }.ToFastText();
                data.Set("Levels", new FastTextCollection { classes, items });
                report = new UserReport(em.Db);
                report.FromFastText(data);
                executor = new Executor(report, em.Environment, em.Db.PresetCriteria, main);
                var criteria = executor.LetUserSelectCriteria();
                criteria["arinvtARDESC(CLASS)Operator"] = "FromTo";
                criteria["arinvtARDESC(CLASS)Value1"] = "Κ1";
                criteria["arinvtARDESC(CLASS)Value2"] = "Κ2";
                executor.Execute(criteria, new ReportOutputInfo { Type = ReportOutputType.TextFile, Filename = file, FileEncoding = System.Text.Encoding.UTF8 });
                string text = File.ReadAllText(file);
                Assert.Equal(2, text.Split('\n').Count(l => l.TrimStart().StartsWith("ΓΕΝ")));
                Assert.Contains(text.Split('\n'), l => l.Trim() == "5.00");
            }
        }

        /// <summary>
        /// ALL-10 from Em's menu: Εξωτερικά δεδομένα › Σχεδιασμός, a design typed with Ν in its
        /// yes/no boxes, ISO-8859-7 picked, saved with F10, then edited (Διόρθωση, the user passing
        /// through its boxes) and saved again; closing the designer lists it under Εισαγωγή and
        /// Εξαγωγή, whose design exports the items to a file and imports an edited file back.
        /// </summary>
        [Fact]
        public void DesignSavedWithMenuFlagsExportsAndImportsFromTheMenu()
        {
            using (var em = new EmCompany())
            using (var dialogs = new Dialogs(DialogResult.OK))
            using (var main = open(em))
            {
                em.Item("A1", "Βίδα");
                ((MenuEntry)member(main, "impExpDesignerMenuEntry")).ClickHandler(null);
                var form = (UserImportsExportsForm)main.MdiChildren.Single();
                EmJobsTests.choose(form, "Νέα εγγραφή");
                foreach (var typed in new[] { "CODE=ΕΙΔ", "CAPTION=Είδη", "IN_IMP_MENU_YN=Ν", "IN_EXP_MENU_YN=Ν", "TABLENAME=arinvt", "CREATE_REC_IF_NOT_EXIST=Ν", "UPDATE_REC_IF_EXISTS=Ν" })
                    EmJobsTests.type(form, typed.Split('=')[0], typed.Split('=')[1]);
                var design = (UserImportsExportsRec)form.IModel;
                design.Columns.Add(new ImportExportColumn { FieldName = "ITEM", ColumnWidth = 10 });
                design.Columns.Add(new ImportExportColumn { FieldName = "DESCRIP", ColumnWidth = 20 });
                form.Controls.OfType<QuarofenDropDownList>().Single().SelectedIndex = 8; // ISO-8859-7
                EmJobsTests.commit(form);
                form.Close();
                Assert.Equal("Πίνακας: ", string.Join("\n", dialogs.Seen));
                form = (UserImportsExportsForm)edit(main, "impExpDesignerMenuEntry", dialogs);
                foreach (var box in form.Controls.OfType<QuarofenTextBox>().ToList()) // the user passes through every box
                    EmJobsTests.type(form, box.AttributeName, box.Text);
                EmJobsTests.commit(form);
                form.Close();

                var entries = ((MenuEntry)member(main, "impExpSubmenu")).Entries.Cast<MenuEntry>().ToList();
                Assert.Equal(new[] { "I:ΕΙΔ", "O:ΕΙΔ" }, entries.Where(e => e.Tag != null).Select(e => (string)e.Tag));
                var saved = em.Environment.RootTables.UserImportsExports.LoadRec(QuarofenProgram.Em, "ΕΙΔ");
                Assert.Equal(new object[] { true, true, "ISO-8859-7" }, new object[] { saved.CreateRecIfNotExist, saved.UpdateRecIfExists, saved.TextFileEncoding });
                var greek = System.Text.Encoding.GetEncoding("ISO-8859-7");
                string file = Path.Combine(em.Folder.FilesPath, "items.txt");
                saved.PerformExport(em.Db, file, main, new ModelBase());
                Assert.Equal("A1        Βίδα                ", File.ReadAllLines(file, greek)[0]);
                File.WriteAllText(file, "A1        Βίδα γαλβανιζέ\nA2        Παξιμάδι\n", greek);
                if (saved.PerformImportPreview(em.Db, file, false, main))
                    saved.PerformImport(em.Db, file, main);
                Assert.Equal("Βίδα γαλβανιζέ", em.Db.Items.LoadRec("A1").Descrip);
                Assert.Equal("Παξιμάδι", em.Db.Items.LoadRec("A2").Descrip);
            }
        }
    }
}

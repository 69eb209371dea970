/*
 * Clicks the tools of the main menu in Em's main window. Each test gets its own instance with a
 * fresh EmCompany. XDG_CONFIG_HOME points into that company's files folder while the test runs and
 * is restored in Dispose. The helpers find a menu item by caption, pick a row in a selection list
 * and send keys through the non-public ProcessCmdKey. Dialogs answers each modal form, and its
 * Fill callback acts on the form before it closes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvriRio;
using Tests.Em;
using Tests.Gl;
using Xunit;

namespace Tests.EvriRio
{
    /// <summary>
    /// The tools that every program's main menu offers (ALL-2..ALL-8, ALL-11, ALL-12), clicked in
    /// Em's main window behind the licence check (DesignersTests.open), with local settings of
    /// their own.
    /// </summary>
    public class MainMenuToolsTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this is the value from before the
        /// override.
        /// </summary>
        readonly string config = System.Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        readonly EmCompany em = new EmCompany();

        public MainMenuToolsTests()
        {
            // Settings written during the test, such as the default printer, land under the
            // company's files folder.
            System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", em.Folder.FilesPath);
        }

        public void Dispose()
        {
            // The variable is restored before the company and its folder are disposed.
            System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            em.Dispose();
        }

        /// <summary>The main menu's item of that caption, clicked.</summary>
        static void click(Form main, string caption)
        {
            // Searches depth first and returns the first item in menu order whose caption matches
            // once "&" is removed. If no caption matches, find returns null and the PerformClick
            // call throws.
            MenuItem find(Menu.MenuItemCollection items)
            {
                foreach (MenuItem item in items)
                {
                    if (item.Text.Replace("&", "") == caption) return item;
                    var inner = find(item.MenuItems);
                    if (inner != null) return inner;
                }
                return null;
            }
            find(main.Menu.MenuItems).PerformClick();
        }

        /// <summary>Fills a Quest.SelectOne list: its row of that caption made current.</summary>
        static Action<Form> choose(string caption)
        {
            return form =>
            {
                // A form with no grid is left untouched, so the same Fill can serve message boxes
                // too.
                var grid = form.Controls.OfType<QuarofenGrid>().FirstOrDefault();
                if (grid == null) return;
                var rows = grid.BoundModelList.Cast<IModel>().ToList();
                // Rows are compared on their "s" column. If no row matches, the current row stays
                // where it was.
                int i = rows.FindIndex(r => Cv.ToString(r["s"]) == caption);
                if (i >= 0) grid.CurrentRowNo = i;
            };
        }

        /// <summary>
        /// Cached once and shared by the tests that send keys to controls.
        /// </summary>
        static readonly MethodInfo cmdKey = typeof(Control).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>ALL-3: the calculator (F2) in decimal arithmetic, driven by its buttons.</summary>
        [Fact]
        public void ALL3_F2CalculatesInDecimals()
        {
            string shown = null;
            using (var dialogs = new Dialogs(DialogResult.OK))
            using (var main = DesignersTests.open(em))
            {
                dialogs.Fill = f =>
                {
                    // The keys are pressed left to right: (0.1 + 0.2) × 3 = 0.9. Decimal
                    // arithmetic keeps the result exact.
                    foreach (string key in new[] { "C", "0", ".", "1", "+", "0", ".", "2", "*", "3", "=" })
                        f.Controls.OfType<Button>().First(b => b.Text == key).PerformClick();
                    // The display is the form's only label.
                    shown = f.Controls.OfType<Label>().Single().Text.Trim();
                };
                click(main, "Αριθμομηχανή");
                Assert.Single(dialogs.Seen);
                Assert.Equal("0.9", shown);
            }
        }

        /// <summary>
        /// ALL-2: the calendar (F3, made at start over the root): the day view (F5), the hour's
        /// stored note opened for editing (Enter), typed over and kept (Enter).
        /// </summary>
        [Fact]
        public void ALL2_F3CalendarShowsAndKeepsTheHoursNote()
        {
            // The hour is clamped to 8..20, so a run at 6 uses 8 and a run at 23 uses 20.
            int hour = Math.Min(Math.Max(DateTime.Now.Hour, 8), 20); // where the calendar opens
            var day = (CalendarRec)em.Environment.RootTables.Calendar.Create();
            day.Date = DateTime.Today;
            day.NoteSet(hour, "Συνάντηση");
            day.Insert();
            string stored = null;
            using (var dialogs = new Dialogs(DialogResult.OK))
            using (var main = DesignersTests.open(em))
            {
                // The non-public calendarForm field is replaced with a new CalendarForm over the
                // root tables before the menu is clicked.
                typeof(global::Em.MainForm).GetField("calendarForm", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main, new CalendarForm(em.Environment.RootTables));
                dialogs.Fill = f =>
                {
                    cmdKey.Invoke(f, new object[] { new Message(), Keys.F5 });
                    var view = (Control)f.GetType().GetField("dayPanel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
                    view.Refresh();
                    cmdKey.Invoke(view, new object[] { new Message(), Keys.Enter });
                    var box = view.Controls.OfType<QuarofenTextBox>().Single();
                    // The text box opens with the note stored for that hour, and the new text is
                    // kept when Return is pressed.
                    stored = box.Text;
                    box.Text = "Ταμείο";
                    cmdKey.Invoke(box, new object[] { new Message(), Keys.Return });
                };
                click(main, "Ημερολόγιο");
                Assert.Single(dialogs.Seen);
            }
            Assert.Equal("Συνάντηση", stored);
            // The new note is read back from the root calendar for the same hour.
            Assert.Equal("Ταμείο", em.Environment.RootTables.Calendar.LoadRec(DateTime.Today).NoteGet(hour));

            // Gl, Sx and Kepyo: Λοιπά › Ημερολόγιο, its window closed, then opened again.
            foreach (var program in new Form[] { new global::Gl.MainForm(), new global::Sx.MainForm(), new global::Kepyo.MainForm() })
                using (program)
                {
                    var environment = program.GetType().GetField("environment", BindingFlags.Instance | BindingFlags.NonPublic);
                    // Each program's non-public environment field gets an instance of its own
                    // field type, built over the Em environment.
                    environment.SetValue(program, Activator.CreateInstance(environment.FieldType, em.Environment));
                    var show = program.GetType().GetMethod("mnuShowCalendar_Click", BindingFlags.Instance | BindingFlags.NonPublic);
                    show.Invoke(program, new object[] { null, EventArgs.Empty });
                    // The window is closed and the menu handler invoked again. Exactly one child
                    // means the calendar reopens after being closed.
                    program.MdiChildren.Single().Close();
                    show.Invoke(program, new object[] { null, EventArgs.Empty });
                    Assert.Single(program.MdiChildren);
                }
        }

        [Fact]
        public void ALL4_F4ChoosesTheDefaultPrinter()
        {
            // Skipped without the PDF printer, which the chosen row must name.
            if (!CupsPdf.Installed) return;
            using (var dialogs = new Dialogs(DialogResult.OK) { Fill = choose("PDF") })
            using (var main = DesignersTests.open(em))
            {
                click(main, "Επιλογή εκτυπωτή");
                Assert.Single(dialogs.Seen);
                Assert.Equal("PDF", em.Environment.DefaultPrinter);
                // The choice is held by the environment and also stored by PrinterManager.
                Assert.Equal("PDF", PrinterManager.LoadDefaultPrinter());
            }
        }

        [Fact]
        public void ALL5_AboutNamesTheProgramAndVersion()
        {
            using (var dialogs = new Dialogs(DialogResult.OK))
            using (var main = DesignersTests.open(em))
            {
                click(main, "Σχετικά...");
                string shown = string.Join("\n", dialogs.Seen);
                Assert.Contains("Εμπορική Διαχείριση", shown);
                // The about text must name the program and carry the library's version string.
                Assert.Contains("Εκδοση " + global::EvriRio.Version.VersionString, shown);
            }
        }

        [Fact]
        public void ALL6_CtrlShiftF11SavesAPictureOfTheWindow()
        {
            using (var dialogs = new Dialogs(DialogResult.OK))
            using (var main = DesignersTests.open(em))
            {
                string png = Path.Combine(em.Folder.FilesPath, "shot.png");
                dialogs.Fill = f =>
                {
                    f.Controls.OfType<ComboBox>().Single(c => c.Text.EndsWith(".png")).Text = png;
                    f.Controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick();
                };
                // Ctrl+Shift+F11 goes straight to the main window's key handler.
                typeof(Form).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, new object[] { new Message(), Keys.F11 | Keys.Shift | Keys.Control });
                Assert.Single(dialogs.Seen);
                using (var picture = System.Drawing.Image.FromFile(png))
                    Assert.Equal(main.Size, picture.Size);
            }
        }

        /// <summary>Management's createCompanyTables for another company or year of the same root.</summary>
        void yearOf(string companyId, int year)
        {
            // Creates both the Em database and the bridge database for that company and year, each
            // migrated and then closed.
            foreach (DatabaseWithTables created in new DatabaseWithTables[] {
                new global::Em.EmDatabase(new global::Em.EmEnvironment(em.Environment), companyId, new Year(year)),
                new BridgeDatabase(new global::Em.EmEnvironment(em.Environment), companyId, new Year(year)) })
            {
                created.CreateDatabase();
                created.OpenDatabase(true);
                created.MigrateScheme(null);
                created.CloseDatabase();
            }
        }

        [Fact]
        public void ALL7_ChangeYearThenChangeCompanyOpenTheirDatabases()
        {
            // Adds year 2025 of company 01, so the change of year has a choice to pick.
            yearOf("01", 2025);
            var second = (Company)em.Environment.RootTables.Sysdata.Create();
            second.Id = "02";
            second.Name = "Δεύτερη Α.Ε.";
            second.Insert();
            // Grants the current user company 02, without which it would not appear in the change
            // of company.
            var right = (UserCmpRec)em.Environment.RootTables.UserCmps.Create();
            right.UserName = em.Environment.User.UserName;
            right.CompanyId = "02";
            right.Insert();
            yearOf("02", 2023);
            using (var dialogs = new Dialogs(DialogResult.OK) { Fill = choose("2025") })
            using (var main = DesignersTests.open(em))
            {
                click(main, "Αλλαγή χρήσης");
                // Year.ToString gives two digits, so 2025 reads "25".
                Assert.Equal("25", em.Environment.EmDatabase.Year.ToString());
                Assert.Equal("25", em.Environment.Year.ToString());
                // The same Fill picks the company and then the year, and each choose does nothing
                // on a form without that row.
                dialogs.Fill = f => { choose("02: Δεύτερη Α.Ε.")(f); choose("2023")(f); };
                click(main, "Αλλαγή εταιρίας");
                Assert.True(dialogs.Seen.Count == 3, string.Join("\n", dialogs.Seen));
                Assert.Equal("02", em.Environment.EmDatabase.Company.Id);
                Assert.Equal("23", em.Environment.Year.ToString());
                // The user's LastCompany is updated to the company chosen.
                Assert.Equal("02", em.Environment.RootTables.Users.LoadRec(em.Environment.User.UserName).LastCompany);
                // The database opened by the change of company is closed before the folder is
                // disposed.
                em.Environment.EmDatabase.CloseDatabase();
            }
        }

        /// <summary>
        /// ALL-8 as RunReport runs a report from its menu entry: the criteria form, the outputs
        /// screen (Οθόνη), the preview filled by its worker; then F10 in the preview, the outputs
        /// screen again (Αρχείο κειμένου) and the file dialog, and the text file written.
        /// </summary>
        [Fact]
        public void ALL8_ReportGoesThroughCriteriaOutputsAndPreviewThenToATextFile()
        {
            em.Item("A1", "Βίδα γαλβανιζέ", 2.5m);
            string file = Path.Combine(em.Folder.FilesPath, "ευρετήριο.txt"), output = "Οθόνη";
            // NoOpOpener is called once before the report runs.
            Dialogs.NoOpOpener();
            using (var dialogs = new Dialogs(DialogResult.OK))
            using (var main = DesignersTests.open(em))
            {
                dialogs.Fill = f =>
                {
                    // output is read when each form shows, so changing it further down changes the
                    // choice that F10's outputs screen gets.
                    if (f.Text == "Επιλογή εξόδου") choose(output)(f);
                    var save = f.Controls.OfType<Button>().FirstOrDefault(b => b.Text == "Save");
                    if (save == null) return;
                    f.Controls.OfType<ComboBox>().Single(c => c.Text.EndsWith(".txt")).Text = file;
                    save.PerformClick();
                };
                click(main, "Ευρετήρια");
                var preview = (global::EvriRio.Reports.Executor.ReportViewForm)main.MdiChildren.Single();
                var body = (ListBox)preview.GetType().GetField("lstReportBody", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(preview);
                // Polls for up to 20 seconds, pumping messages until the worker has written the
                // end line.
                for (var until = DateTime.Now.AddSeconds(20); DateTime.Now < until && !body.Items.Cast<string>().Any(l => l.Contains("Τέλος εκτύπωσης")); )
                    Application.DoEvents();
                Assert.Contains(body.Items.Cast<string>(), l => l.Contains("A1") && l.Contains("Βίδα γαλβανιζέ"));

                output = "Αρχείο κειμένου";
                typeof(Form).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(preview, new object[] { new Message(), Keys.F10 });
                // Four dialogs in all: the criteria form, the outputs screen twice and the file
                // dialog.
                Assert.True(dialogs.Seen.Count == 4, string.Join("\n", dialogs.Seen));
                Assert.Matches(@"A1\s+Βίδα γαλβανιζέ", File.ReadAllText(file));
            }
        }

        [Fact]
        public void ALL11_ParametersArePrinted()
        {
            // PinCode selects the VAT categories subtable, whose rows the report prints.
            string text = EmReportsTests.run(em, EmReportsTests.report("ParametersReport", em.Db), c => c["PinCode"] = em.Db.Artabl.FpaCategories.Code);
            Assert.Matches(@"ΦΠΑ 24%\s+24", text); // the rate, its parameter 1
        }

        [Fact]
        public void ALL12_PaperPreStampPrintsTheNumberedPages()
        {
            if (!CupsPdf.Installed) return;
            var form = new global::EvriRio.PrintForms.PrintForm();
            form.SetDefaultNewValues();
            var canvas = new global::EvriRio.PrintForms.Laser.Canvas { Location = new System.Drawing.PointF(0, 0), Size = new System.Drawing.SizeF(200, 50) };
            canvas.Children.Add(new global::EvriRio.PrintForms.Laser.Element { Text = "ΘΕΩΡΗΣΗ", Location = new System.Drawing.PointF(10, 10), Size = new System.Drawing.SizeF(60, 10) });
            canvas.Children.Add(new global::EvriRio.PrintForms.Laser.Element { Text = "@page", Location = new System.Drawing.PointF(100, 10), Size = new System.Drawing.SizeF(60, 10) });
            form.Plates[0].Children.Add(canvas);
            var ft = new FastText();
            form.ToFastText(ft);
            var rec = (PrintFormRec)em.Environment.RootTables.PrintForms.Create();
            rec.Prefix = "TEO";
            rec.Code = "Θ1";
            rec.Title = "Θεώρηση";
            rec.Content = ft.Serialize();
            rec.Insert();
            using (var dialogs = new Dialogs(DialogResult.OK))
            using (var main = DesignersTests.open(em))
            {
                dialogs.Fill = f =>
                {
                    // Every other form shown is the printer choice, and PDF is picked there.
                    if (f.Text != "Θεώρηση Χαρτιού") { choose("PDF")(f); return; }
                    var bag = (IModel)((QuarofenForm)f).BoundModel;
                    bag["FORM-CODE"] = "Θ1";
                    bag["FIRST-PAGE"] = 7;
                    // The first page is 7 and the count is 2, so pages 7 and 8 print. Splitting on
                    // form feeds puts them at positions 0 and 1.
                    bag["PAGES-COUNT"] = 2;
                };
                DateTime since = DateTime.Now.AddSeconds(-1);
                click(main, "Θεώρηση χαρτιού");
                Assert.True(dialogs.Seen.Count == 3, string.Join("\n", dialogs.Seen));
                string[] pages = CupsPdf.Printed(since, "ΘΕΩΡΗΣΗ").Split('\f');
                Assert.Contains("7", pages[0]);
                Assert.Contains("8", pages[1]);
            }
        }

        [Fact]
        public void ALL12_BridgeCheckWithdrawsASale()
        {
            em.Param(em.Db.Artabl.SaleTypes, "ΤΙΜ", "Τιμολόγιο", null, null, null, null, null, "+ N N", "+ N N", "+ N");
            em.Item("A1", "Βίδα", 2.5m);
            em.Person(true, "Π001", "Πελάτης Α");
            // Sale 4711 is dated today, so the bridge check lists it.
            EmReportsTests.sale(em, 4711, DateTime.Today, "A1", 4, 2.5m);
            var saved = em.Db.Sales.LoadRec("ΤΙΜ", 1, 4711);
            saved.LoadLines();
            saved.PostToBridge(BridgeChangeType.Inserted); // as SaleForm does for a type whose PaPar08 asks it
            using (var dialogs = new Dialogs(DialogResult.OK))
            using (var main = DesignersTests.open(em))
            {
                click(main, "Ελεγχος γέφυρας");
                var form = (BridgeForm)main.MdiChildren.Single();
                var lines = ((IModel)form.BoundModel).RelatedModelList("Lines");
                // The one bridge line is shown with the caption "Νέα".
                Assert.Equal("Νέα", Cv.ToString(lines.Cast<IModel>().Single()["IMPORT_STATUS_CAPTION"]));
                var grid = form.Controls.OfType<QuarofenGrid>().Single();
                form.ActiveControl = grid;
                // Return is sent to the form while the grid is active, and the commit then applies
                // the change.
                typeof(Form).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { new Message(), Keys.Return });
                form.PerformCommit();
                Assert.True(dialogs.Seen.Count == 1, string.Join("\n", dialogs.Seen));
                // From Em a withdrawn entry is deleted from the bridge.
                Assert.Empty(new BridgeManager(em.Environment, "01", em.Db.Year).GetEntriesNoContent("1=1"));
            }
        }
    }
}

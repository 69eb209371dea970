/*
 * Drives the Sx bookkeeping module through its forms and background jobs as the main window's menu
 * handlers would, inside a throwaway company built by SxCompany, and checks what reaches the
 * database, the report files and the message boxes. Small helpers open a form as an MDI child in
 * interactive mode, click a button found by its caption in the control tree, start a new entry
 * with focus in the lines grid, and build a 24% VAT line. Dialogs records the messages shown in
 * Seen, and its Answer and Fill settings drive modal forms, so most steps assert that Seen stayed
 * empty after a commit. Private handlers that the UI reaches through keys or menus are invoked by
 * reflection. Reports run through Executor into UTF-8 text files, whose lines are then matched by
 * regex.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports.Executor;
using Em;
using Sx;
using Tests.Gl;
using Xunit;

namespace Tests.Sx
{
    /// <summary>The Sx jobs (JOBS.md SX-1..SX-7) as MainForm's menu handlers run them.</summary>
    public class SxJobsTests
    {
        /// <summary>
        /// Sets MdiParent before Show so the form opens as a child of the host. Only a
        /// StatefulModelForm is switched to InteractiveMode; any other QuarofenForm is just shown.
        /// The same instance comes back typed as T, so callers keep its concrete members.
        /// </summary>
        static T open<T>(Form host, T form) where T : QuarofenForm
        {
            form.MdiParent = host;
            form.Show();
            (form as StatefulModelForm)?.InteractiveMode();
            return form;
        }

        /// <summary>
        /// Searches the control tree depth-first for a QuarofenButton whose trimmed text equals
        /// caption and clicks it. Trimming lets padded button text match. If no button matches,
        /// nothing happens and no error is raised.
        /// </summary>
        static void choose(Control form, string caption)
        {
            foreach (Control c in form.Controls)
            {
                if (c is QuarofenButton && c.Text.Trim() == caption) { ((QuarofenButton)c).PerformClick(); return; }
                if (c.HasChildren) choose(c, caption);
            }
        }

        /// <summary>
        /// Νέα εγγραφή, then the user goes to the lines grid (the header boxes are left and
        /// validated while still empty); the test then fills the document and ends it with F10.
        /// </summary>
        static IModel newEntry(StatefulModelForm form)
        {
            // Only the form's direct children are scanned for a grid. If there are several, the
            // last one assigned becomes ActiveControl.
            choose(form, "Νέα εγγραφή");
            foreach (Control c in form.Controls)
                if (c is QuarofenGrid) form.ActiveControl = c;
            // Read after the click, so this is the fresh record that Νέα εγγραφή created, which
            // the caller then fills.
            return form.IModel;
        }

        /// <summary>
        /// The window is visible because open() parents forms to it. The test's using block
        /// disposes it.
        /// </summary>
        static Form host()
        {
            var main = new Form { IsMdiContainer = true };
            main.Show();
            return main;
        }

        /// <summary>
        /// All amounts are decimal, so they stay exact. line(100m) gives TAX 24 and TOTAL 124.
        /// line(50m) gives 12 and 62.
        /// </summary>
        static IModel line(decimal sub)
        {
            var l = new ModelBase();
            l["TAXCODE"] = "1"; l["TAX_PC"] = 24m; l["CATEGORY"] = "01";
            l["SUB"] = sub; l["TAX"] = sub * 0.24m; l["TOTAL"] = sub * 1.24m;
            return l;
        }

        /// <summary>Σχ. Βιβλίου › Υπολογισμός συνόλων / Αθροιστές πελατών: one transaction each.</summary>
        static void recalculate(SxDatabase db, DoWorkEventHandler job, object argument)
        {
            // Quest.Progress runs the DoWork handler with the argument. If the job throws,
            // CommitTransaction is never reached and the transaction stays open; the SX6 test
            // relies on this when it rolls back itself.
            db.Driver.BeginTransaction();
            Quest.Progress("Υπολογισμός συνόλων", job, argument, null);
            db.Driver.CommitTransaction();
        }

        [Fact]
        public void SX1_SX3_CustomerAndIncomeEntryAreSavedPostedAndReadBack()
        {
            using (var sx = new SxCompany())
            using (var main = host())
            using (var dialogs = new Dialogs())
            {
                // Αρχεία › Πελάτες: the tests' empty licence expired in 2001, so the form refuses.
                var persons = open(main, new global::Sx.PersonForm(sx.Db, true, sx.Environment, sx.Em.Company.Id, sx.Db.Year));
                choose(persons, "Νέα εγγραφή");
                persons.IModel["CUSTNO"] = "Π1";
                persons.IModel["COMPANY"] = "Πελάτης Α";
                // The first commit must be refused: a licence message appears and the customers
                // table stays empty.
                persons.PerformCommit();
                Assert.Contains("Άδεια Χρήσης", string.Join("\n", dialogs.Seen));
                Assert.Equal(0, sx.Db.Customers.Count(null));
                // With the 30-day trial that QuarofenUi gives a fresh install, the same save goes through.
                dialogs.Seen.Clear();
                // Moving Expires past today lets the same pending record save on a second commit,
                // with no new message.
                sx.Environment.License.Expires = DateTime.Today.AddDays(30);
                persons.PerformCommit();
                Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));
                Assert.Equal("Πελάτης Α", sx.Db.Customers.LoadRec(new PrimaryKey("CUSTNO", "Π1"))["COMPANY"]);

                // Νέα εγγραφή with an Em customer's ΑΦΜ, Alt+E (Εισαγωγή από Εμπορική Διαχείριση) on the
                // company's connection, as the connection choice gives it; then saved.
                var emCustomer = sx.Em.Person(true, "Ε1", "Εμπορικός πελάτης");
                // The Em customer's ΑΦΜ and city must be persisted with Update before the Sx form
                // can read them over the connection.
                emCustomer.Afm = "094019245"; emCustomer["CITY"] = "Πάτρα";
                emCustomer.Update();
                choose(persons, "Νέα εγγραφή");
                persons.IModel["CUSTNO"] = "Π2";
                persons.IModel["AFM"] = "094019245";
                // Only CUSTNO and AFM are set before this private call. The name and city asserted
                // after the commit therefore come from the Em record, which is reached through a
                // driver on the environment's connection and a database name for the Em company,
                // year and "em".
                typeof(global::Sx.PersonForm).GetMethod("getDataAndFillForm", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(persons,
                    new object[] { global::EvriRio.DAL.DatabaseDriver.Create(sx.Environment.Connection), new global::EvriRio.DAL.DatabaseName(sx.Em.Company.Id, sx.Db.Year, "em") });
                persons.PerformCommit();
                var copied = sx.Db.Customers.LoadRec(new PrimaryKey("CUSTNO", "Π2"));
                Assert.Equal("Εμπορικός πελάτης", copied["COMPANY"]);
                Assert.Equal("Πάτρα", copied["CITY"]);
                persons.Close();

                // Εγγραφές › Εγγραφές εσόδων, Νέα εγγραφή 01-1-1 for Π1, 100 + 24% ΦΠΑ.
                var form = open(main, new EntriesForm(sx.Db, true));
                // newEntry returns the model, which this form creates as an IncomesEntryRec.
                var entry = (IncomesEntryRec)newEntry(form);
                entry.InvCode = "01";
                entry.InvNo = "1";
                entry.InvDate = DateTime.Today;
                entry.CustNo = "Π1";
                entry.Company = "Πελάτης Α";
                // A 100 net line at 24%, so the entry totals 100 net and 24 VAT.
                entry.RelatedModelList("Lines").Add(line(100m));
                form.PerformCommit();
                Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));

                // The key is composite: INVCODE, SEIRA, INVNO. The test never sets SEIRA, so the
                // saved entry is expected under series 1.
                var pk = new PrimaryKey();
                pk["INVCODE"] = "01"; pk["SEIRA"] = 1; pk["INVNO"] = "1";
                var saved = (IncomesEntryRec)sx.Db.IncomesEntries.LoadRec(pk);
                Assert.Equal("Π1", saved.CustNo);
                Assert.Equal(100m, saved.SubGet(1));
                Assert.Equal(24m, saved.TaxGet(1));
                Assert.Equal(DateTime.Today, saved.InvDate.Date);
                // Ordered by COUNT, the default columns are date, net value and VAT, as the
                // book-form test lists them. Index 1 therefore holds the month's net of 100 and
                // index 2 its VAT of 24.
                var book = sx.Db.IncomesBook.LoadMany(string.Empty, "`COUNT`");
                Assert.Equal(100m, ((BookBaseRec)book[1]).MonthGet(DateTime.Today.Month));
                Assert.Equal(24m, ((BookBaseRec)book[2]).MonthGet(DateTime.Today.Month));
                var cust = sx.Db.Customers.LoadRec(new PrimaryKey("CUSTNO", "Π1"));
                // Posting also updates the customer's running totals: the 100 net in YTDSLSXR and
                // one document in YTDARTIM.
                Assert.Equal(100m, Cv.ToDecimal(cust["YTDSLSXR"]));
                Assert.Equal(1, Cv.ToInteger(cust["YTDARTIM"]));
            }
        }

        [Fact]
        public void SX3_EntryTemplateFillsANewEntry()
        {
            using (var sx = new SxCompany())
            using (var main = host())
            using (var dialogs = new Dialogs())
            {
                // The customer must exist before the template and the entry refer to it.
                sx.Customer("Π1", "Πελάτης Α", "094019245");

                // Εγγραφές › Πρότυπα εσόδων: template T1 (01, Π1, 50 + ΦΠΑ).
                var templates = open(main, new EntryTemplatesForm(sx.Db, true));
                var t = newEntry(templates);
                t["CODE"] = "T1"; t["DESCRIP"] = "Μηνιαία αμοιβή"; t["INVCODE"] = "01"; t["SEIRA"] = 1;
                t["PERSNO"] = "Π1"; t["COMPANY"] = "Πελάτης Α"; t["TXNS_COUNT"] = 1;
                t.RelatedModelList("Lines").Add(line(50m));
                templates.PerformCommit();
                Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));
                // The template is counted under DOMAIN 'ESO', the incomes side of the shared
                // templates table.
                Assert.Equal(1, sx.Db.EntryTemplates.Count("DOMAIN = 'ESO'"));

                // Μεταβολή of T1: the customer box shows Π1 and, by type 01, can be changed.
                templates.EditState(new PrimaryKey("CODE", "T1"));
                var customer = templates.Controls.OfType<QuarofenTextBox>().First(b => b.AttributeName == "PERSNO");
                Assert.Equal("Π1", customer.Text.Trim());
                // AllowEdit follows the document type: for 01 the customer can still be changed.
                Assert.True(customer.AllowEdit);
                templates.PerformCommit();
                Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));

                // Νέα εγγραφή T2, its document code typed and emptied, Esc (confirmed), Νέα εγγραφή again.
                choose(templates, "Νέα εγγραφή");
                // Types into the bound boxes with the Em tests' helper. INVCODE is typed and then
                // emptied so the form holds unsaved changes when Esc arrives.
                global::Tests.Em.EmJobsTests.type(templates, "CODE", "T2");
                global::Tests.Em.EmJobsTests.type(templates, "INVCODE", "01");
                global::Tests.Em.EmJobsTests.type(templates, "INVCODE", "");
                dialogs.Answer = DialogResult.OK;
                // With Answer set to OK, the Esc sent through the private ProcessDialogKey
                // confirms abandoning T2. The check that follows expects that confirmation to be
                // the only message.
                typeof(QuarofenForm).GetMethod("ProcessDialogKey", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(templates, new object[] { Keys.Escape });
                choose(templates, "Νέα εγγραφή");
                Assert.Single(dialogs.Seen); // the confirmation
                dialogs.Seen.Clear();

                // Εγγραφές εσόδων, Νέα εγγραφή, Ctrl+O: the user picks T1 in the lookup.
                var form = open(main, new EntriesForm(sx.Db, true));
                newEntry(form);
                dialogs.Answer = DialogResult.OK;
                // The lookup that useTemplate opens is committed on its current row. T1 is the
                // only template, so that row is T1.
                dialogs.Fill = lookup => ((LookupForm)lookup).PerformCommit();
                typeof(EntriesForm).GetMethod("useTemplate", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(form, null);
                // Cleared so that later modal forms are no longer committed automatically.
                dialogs.Fill = null;
                dialogs.Seen.Clear();
                var entry = (IncomesEntryRec)form.IModel;
                Assert.Equal("01", entry.InvCode);
                Assert.Equal("Π1", entry.CustNo);
                // The template supplies no document number or date, so the test sets them before
                // saving.
                entry.InvNo = "7";
                entry.InvDate = DateTime.Today;
                form.PerformCommit();
                Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));

                // T1's 50 net line gives 50 net and 12 VAT (50 × 0.24) on the saved entry.
                var saved = (IncomesEntryRec)sx.Db.IncomesEntries.LoadMany("INVNO = '7'")[0];
                Assert.Equal(50m, saved.SubGet(1));
                Assert.Equal(12m, saved.TaxGet(1));
                Assert.Equal("Π1", saved.CustNo);
            }
        }

        [Fact]
        public void SX2_SX4_BridgeFromEmBringsCustomersAndSalesThroughTheLinks()
        {
            using (var sx = new SxCompany())
            using (var main = host())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                // Em: sale type ΤΔ posts to the bridge (PA_PAR08 position 2); customer and two sales
                // are posted to bridge.db as Em's PersonForm and SaleForm do.
                var em = sx.Em;
                // Sixteen parameter slots, all null except index 7. The value there is what makes
                // ΤΔ post to the bridge.
                var pvl = new string[16];
                pvl[7] = "+ N";
                em.Param(em.Db.Artabl.SaleTypes, "ΤΔ", "Τιμολόγιο - Δελτίο αποστολής", pvl);
                em.Param(em.Db.Artabl.ItemCategories, "ΥΠ", "Υπηρεσίες");
                var customer = em.Person(true, "Π1", "Πελάτης Α");
                customer.PostToBridge(BridgeChangeType.Inserted);
                // Two sales are posted. Sale 1 uses category ΥΠ, which gets a link below; sale 2
                // uses ΑΛ, which never does.
                foreach (var no in new[] { 1, 2 })
                {
                    var sale = (SaleRec)em.Db.Sales.Create();
                    sale.InvCode = "ΤΔ"; sale.InvSeira = 1; sale.InvNo = no; sale.InvDate = DateTime.Today;
                    sale.PersonCode = "Π1"; sale.Company = "Πελάτης Α";
                    // Lines is seeded with an empty ModelList so that RelatedModelList has a list
                    // to add to.
                    sale["Lines"] = new ModelList();
                    var l = (SaleLineRec)em.Db.SaleLines.Create();
                    l["ITEM"] = "A1"; l.Qty = 1; l.Price = 100; l.ExtPrice = 100; l.TaxCode = "1"; l["FPITEM"] = 24m;
                    l.Category = no == 1 ? "ΥΠ" : "ΑΛ"; // ΑΛ has no link: that sale fails
                    sale.RelatedModelList("Lines").Add(l);
                    // Header first, then its lines, then the bridge posting. This mirrors Em's
                    // SaleForm so the bridge sees a complete sale.
                    sale.Insert();
                    sale.InsertLines();
                    sale.PostToBridge(BridgeChangeType.Inserted);
                }

                // Αρχεία › Σύνδεση εσόδων / κατηγοριών εσόδων: ΤΔ -> 01, ΥΠ -> 01.
                foreach (var link in new[] { new[] { "ΤΔ", "01", "INV" }, new[] { "ΥΠ", "01", "CAT" } })
                {
                    var form = open(main, new BridgeParamsForm(sx.Db, false, link[2] == "INV"));
                    var row = new ModelBase();
                    row["EM_CODE"] = link[0]; row["EM_DESCR"] = link[0]; row["SX_CODE"] = link[1]; row["SX_DESCR"] = link[1]; row["CONDITION"] = "";
                    ((IModel)form.BoundModel).RelatedModelList("Lines").Add(row);
                    form.PerformCommit();
                }
                Assert.Equal(2, sx.Db.BridgeParams.Count("ESO_EXO = 'ESO'"));

                // Εγγραφές › Γέφυρα με Εμπορική: dates of this month (answered OK), confirmed.
                SxLogic.PerformBridge(sx.Db, main);
                string report = dialogs.Seen.Last();
                // Three items were posted: the customer and the ΥΠ sale update, while the ΑΛ sale
                // fails for lack of a category link. That gives 2 updated and 1 error.
                Assert.Contains("Ενημερώθηκαν 2 εγγραφές", report);
                Assert.Contains("1 εγγραφές παρουσίασαν σφάλματα", report);
                Assert.Equal("Πελάτης Α", sx.Db.Customers.LoadRec(new PrimaryKey("CUSTNO", "Π1"))["COMPANY"]);
                var entries = sx.Db.IncomesEntries.LoadMany(null);
                Assert.Single(entries);
                var entry = (IncomesEntryRec)entries[0];
                Assert.Equal("01", entry.InvCode);
                // The invoice code comes from the ΤΔ link and the number from sale 1. The category
                // 01 comes from the ΥΠ link.
                Assert.Equal("1", entry.InvNo);
                Assert.Equal(100m, entry.SubGet(1));
                Assert.Equal(24m, entry.TaxGet(1));
                Assert.Equal("01", entry.CategoryGet(1));

                // A second run takes only the failed sale again.
                SxLogic.PerformBridge(sx.Db, main);
                Assert.DoesNotContain("Ενημερώθηκαν", dialogs.Seen.Last());
                Assert.Contains("1 εγγραφές παρουσίασαν σφάλματα", dialogs.Seen.Last());
                Assert.Single(sx.Db.IncomesEntries.LoadMany(null));
            }
        }

        [Fact]
        public void SX5_IncomesBookGoesToATextFileWithCarriedTotals()
        {
            using (var sx = new SxCompany())
            {
                sx.Customer("Π1", "Πελάτης Α", "094019245");
                // January 40 and December 100. A December report then carries 40 in from earlier
                // months.
                sx.Income("1", new DateTime(SxCompany.ThisYear, 1, 1), "Π1", 40m);
                sx.Income("2", new DateTime(SxCompany.ThisYear, 12, 31), "Π1", 100m);

                // Εκτυπώσεις › Εσόδων for December, to a text file.
                Dialogs.NoOpOpener();
                string file = Path.Combine(sx.Em.Folder.FilesPath, "incomes.txt");
                // Created by name from the Sx assembly. The true argument makes GetType throw if
                // the type is absent, rather than return null.
                var report = (ReportBase)Activator.CreateInstance(typeof(SxDatabase).Assembly.GetType("Sx.IncomesOrExpensesReport", true), sx.Db, true);
                var exec = new Executor(report, sx.Environment, sx.Db.PresetCriteria, null);
                var criteria = exec.GetFifoCriteria();
                // The date boxes (Value1/2) and the From/To values the criteria form derives from them.
                criteria["DateValue1"] = criteria["DateFrom"] = new DateTime(SxCompany.ThisYear, 12, 1);
                criteria["DateValue2"] = criteria["DateTo"] = new DateTime(SxCompany.ThisYear, 12, 31);
                using (var dialogs = new Dialogs())
                {
                    exec.Execute(criteria, new ReportOutputInfo { Type = ReportOutputType.TextFile, Filename = file, FileEncoding = Encoding.UTF8 });
                    Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));
                }
                string text = File.ReadAllText(file);
                Assert.Contains("Εσοδα από " + Cv.ToString(new DateTime(SxCompany.ThisYear, 12, 1)), text);
                // Στήλη, Από μεταφορά, Κίνηση περιόδου, Σε μεταφορά
                string net = text.Split('\n').First(l => l.StartsWith("Καθαρή αξία"));
                Assert.Matches(@"40[,.]00\s+100[,.]00\s+140[,.]00$", net.TrimEnd());

                // Εκτυπώσεις › Ευρετήρια Πελατών, to a text file: code and name, then the ΑΦΜ.
                report = (ReportBase)Activator.CreateInstance(typeof(SxDatabase).Assembly.GetType("Sx.PersonsEvretiriaReport", true), sx.Db, true);
                exec = new Executor(report, sx.Environment, sx.Db.PresetCriteria, null);
                exec.Execute(exec.GetFifoCriteria(), new ReportOutputInfo { Type = ReportOutputType.TextFile, Filename = file, FileEncoding = Encoding.UTF8 });
                text = File.ReadAllText(file);
                Assert.Matches(@"Π1\s+Πελάτης Α", text);
                // The surrounding whitespace checks that the ΑΦΜ appears as its own field.
                Assert.Matches(@"\s094019245\s", text);
            }
        }

        /// <summary>ALL-11 from Sx's menu (Εκτύπωση παραμέτρων): the VAT categories printed with their rates.</summary>
        [Fact]
        public void ALL11_ParametersArePrinted()
        {
            using (var sx = new SxCompany())
            {
                Dialogs.NoOpOpener();
                string file = Path.Combine(sx.Em.Folder.FilesPath, "pars.txt");
                // This report's constructor takes only the database.
                var report = (ReportBase)Activator.CreateInstance(typeof(SxDatabase).Assembly.GetType("Sx.ParametersReport", true), sx.Db);
                var exec = new Executor(report, sx.Environment, sx.Db.PresetCriteria, null);
                var criteria = exec.GetFifoCriteria();
                criteria.SetDefaultValues(); // as the criteria form shows them
                // PinCode selects which parameter table is printed: here, the VAT categories.
                criteria["PinCode"] = sx.Db.Sxtabl.FpaCategories.Code;
                exec.Execute(criteria, new ReportOutputInfo { Type = ReportOutputType.TextFile, Filename = file, FileEncoding = Encoding.UTF8 });
                Assert.Matches(@"ΦΠΑ 24%\s+24", File.ReadAllText(file));
            }
        }

        [Fact]
        public void SX6_TotalsAndPersonTotalsAreRebuiltFromTheEntries()
        {
            using (var sx = new SxCompany())
            {
                sx.Customer("Π1", "Πελάτης Α", "094019245");
                sx.Income("1", new DateTime(SxCompany.ThisYear, 3, 5), "Π1", 100m);
                sx.Income("2", new DateTime(SxCompany.ThisYear, 3, 9), "Π1", 50m);
                // The March column and the customer totals are deliberately spoiled (0, 7, 9).
                // Correct values afterwards can only come from the rebuild.
                sx.Db.IncomesBook.MassUpdate("MON3 = 0", string.Empty);
                sx.Db.Customers.MassUpdate("YTDSLSXR = 7, YTDARTIM = 9", string.Empty);

                // Net 150 = 100 + 50, and VAT 36 = 24 + 12, both rebuilt from the two March
                // entries.
                recalculate(sx.Db, SxLogic.BgCalculateTotals, sx.Db);
                var book = sx.Db.IncomesBook.LoadMany(string.Empty, "`COUNT`");
                Assert.Equal(150m, ((BookBaseRec)book[1]).MonthGet(3));
                Assert.Equal(36m, ((BookBaseRec)book[2]).MonthGet(3));

                // is_customers selects the customer side. The totals become 150 net over 2
                // documents.
                recalculate(sx.Db, SxLogic.BgCalculatePersons, new SxLogic.BgCalculatePersonsInfo { database = sx.Db, is_customers = true });
                var cust = sx.Db.Customers.LoadRec(new PrimaryKey("CUSTNO", "Π1"));
                Assert.Equal(150m, Cv.ToDecimal(cust["YTDSLSXR"]));
                Assert.Equal(2, Cv.ToInteger(cust["YTDARTIM"]));

                // An entry of an income type that no longer exists stops the rebuild.
                sx.Db.Sxtabl.MassDelete("PIN_CODE = 'ESO'");
                Assert.ThrowsAny<Exception>(() => recalculate(sx.Db, SxLogic.BgCalculatePersons, new SxLogic.BgCalculatePersonsInfo { database = sx.Db, is_customers = true }));
                // recalculate threw before committing, so the test closes the transaction that is
                // still open.
                sx.Db.Driver.RollbackTransaction();
            }
        }

        [Fact]
        public void SX7_SettingsHeadTheReportsAndYearClosingCopiesBookParametersPersonsAndLinks()
        {
            using (var sx = new SxCompany())
            using (var dialogs = new Dialogs())
            {
                // Βοηθητικά › Εταιρία; closing it reloads the settings (settingsForm_FormClosed).
                var form = new global::Sx.SettingsForm(sx.Db);
                // Attached before Show so the settings are reloaded as the main window does when
                // the form closes.
                form.FormClosed += delegate { sx.Db.ReloadCompanySettings(); };
                form.Show();
                ((IModel)form.BoundModel)["COMPANY_NAME"] = "Εμπορική Β.Ε.";
                ((IModel)form.BoundModel)["REPORTS_HEADER_1"] = "ΕΜΠΟΡΙΚΗ Β.Ε. - ΠΑΤΡΑ";
                form.PerformCommit();
                Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));
                Assert.Contains("ΕΜΠΟΡΙΚΗ Β.Ε. - ΠΑΤΡΑ", sx.Db.CompanySettings.ReportsHeaders);
                // The company name is written to the Sysdata root table as well as to the
                // company's settings.
                Assert.Equal("Εμπορική Β.Ε.", sx.Environment.RootTables.Sysdata.LoadCompany(sx.Em.Company.Id).Name);

                sx.Customer("Π1", "Πελάτης Α", "094019245");
                sx.Income("1", new DateTime(SxCompany.ThisYear, 3, 5), "Π1", 100m);
                // A bridge link inserted directly, so year closing has one to copy.
                var link = (SxBridgeParamsRec)sx.Db.BridgeParams.Create();
                link.EsoExo = "ESO"; link.PinCode = "INV"; link.EmCode = "ΤΔ"; link.SxCode = "01";
                link.Insert();

                // Κλεισίματα › Κλείσιμο έτους.
                var info = new global::Sx.YearManagerInfo(sx.Db.Year, sx.Db.Year.Next());
                // Passing null as owner runs the closing without a parent window. The next year's
                // database is opened and handed back through info.
                global::Sx.YearManager.PerformYearOperation(sx.Db, null, info);
                var next = info.Runtime_NextYearDatabase;
                try
                {
                    // The three book columns, the revenue type, the customer and the link carry
                    // over. Entries do not, so the new year starts with none.
                    Assert.Equal(3, next.IncomesBook.Count(null));
                    Assert.NotNull(next.Sxtabl.RevenueTypes.LoadRec("01"));
                    Assert.Equal("Πελάτης Α", next.Customers.LoadRec(new PrimaryKey("CUSTNO", "Π1"))["COMPANY"]);
                    Assert.Equal(1, next.BridgeParams.Count(null));
                    Assert.Equal(0, next.IncomesEntries.Count(null));
                }
                finally { next.CloseDatabase(); }
            }
        }

        [Fact]
        public void SX5_CertifiedBookAndVatOverview()
        {
            using (var sx = new SxCompany())
            using (var main = host())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                // Category 01 is given rate 24 so that the VAT overview has a rate to group by.
                sx.Param(sx.Db.Sxtabl.FpaCategories, "01", "ΦΠΑ 24%", "24"); // codes are kept as 01-08 (ReloadVatCategories)
                sx.Customer("Π1", "Πελάτης Α", "094019245");
                sx.Income("1", new DateTime(SxCompany.ThisYear, 1, 15), "Π1", 40m);
                sx.Income("2", new DateTime(SxCompany.ThisYear, 12, 5), "Π1", 100m);

                // Εκτυπώσεις › Θεωρημένη Εσόδων for December: criteria form, then the notice of
                // the certified printout (both OK), to a text file.
                Dialogs.NoOpOpener();
                string file = Path.Combine(sx.Em.Folder.FilesPath, "certified.txt");
                var report = (ReportBase)Activator.CreateInstance(typeof(SxDatabase).Assembly.GetType("Sx.TheorimeniIncomesOrExpensesReport", true), sx.Db, true);
                // main is passed as owner because LetUserSelectCriteria shows the criteria form
                // modally.
                var exec = new Executor(report, sx.Environment, sx.Db.PresetCriteria, main);
                // Sets the period field before OK. The assertions below then expect the December
                // heading and the same carried totals as the plain book.
                dialogs.Fill = f => ((IModel)((QuarofenForm)f).BoundModel)["period"] = "11";
                var criteria = exec.LetUserSelectCriteria();
                // Cleared before Execute so the certified-printout notice is only answered OK, not
                // filled.
                dialogs.Fill = null;
                exec.Execute(criteria, new ReportOutputInfo { Type = ReportOutputType.TextFile, Filename = file, FileEncoding = Encoding.UTF8 });
                string text = File.ReadAllText(file);
                Assert.Contains("Εσοδα από " + Cv.ToString(new DateTime(SxCompany.ThisYear, 12, 1)), text);
                Assert.Matches(@"40[,.]00\s+100[,.]00\s+140[,.]00$", text.Split('\n').First(l => l.StartsWith("Καθαρή αξία")).TrimEnd());

                // Εκτυπώσεις › Εικόνα ΦΠΑ, F10 for 01/02 - 31/12: only the December income counts.
                var vat = open(main, new global::Sx.VatImageForm(sx.Db));
                // Both setters are combined with += so the one modal form gets both dates. The
                // period starts in February, which excludes the January 40; only the December 100
                // and its 24 VAT count.
                dialogs.Fill = f => ((IModel)((QuarofenForm)f).BoundModel)["from_date"] = new DateTime(SxCompany.ThisYear, 2, 1);
                dialogs.Fill += f => ((IModel)((QuarofenForm)f).BoundModel)["to_date"] = new DateTime(SxCompany.ThisYear, 12, 31);
                var key = new Message();
                // F10 is sent through the private ProcessCmdKey with an empty Message, as the key
                // would arrive.
                typeof(global::Sx.VatImageForm).GetMethod("ProcessCmdKey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(vat, new object[] { key, Keys.F10 });
                var lines = ((IModel)vat.BoundModel).RelatedModelList("Lines");
                Assert.Equal("1: 24%", lines[0]["CAPTION"]);
                Assert.Equal(100m, Cv.ToDecimal(lines[0]["KAP"]));
                Assert.Equal(24m, Cv.ToDecimal(lines[8]["GIVE"]));
                // The computed base is also stored in the category's PA_PAR10, where the next
                // opening of the form finds it.
                Assert.Equal(100m, Cv.ToDecimal(sx.Db.Sxtabl.FpaCategories.LoadRec("01")["PA_PAR10"])); // kept for the next opening
            }
        }

        [Fact]
        public void SX6_BookFormSavesColumnsAndPrintSettings()
        {
            using (var sx = new SxCompany())
            using (var main = host())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                // Σχ. Βιβλίου › Στήλες Εσόδων: a fourth column, horizontal, font 8, F10.
                var form = open(main, new BookForm(sx.Db, false));
                var model = (IModel)form.BoundModel;
                // A fresh book starts with the three default columns.
                Assert.Equal(3, model.RelatedModelList("Lines").Count);
                var column = (BookBaseRec)sx.Db.IncomesBook.Create();
                // Column 4 with pseudo field [ΜΑ] is appended after the defaults.
                column.Count = 4; column.Title = "Μικτή αξία"; column.Pic = "999999999.99"; column.PseudoFD = "[ΜΑ]";
                model.RelatedModelList("Lines").Add(column);
                model["ORIENTATION"] = "O";
                model["FONTSIZE"] = "8";
                form.PerformCommit();
                // Single also requires exactly one message: the notice that totals must be
                // recalculated after the columns change.
                Assert.Contains("Πρέπει να γίνει υπολογισμός συνόλων", dialogs.Seen.Single());
                var book = sx.Db.IncomesBook.LoadMany(string.Empty, "`COUNT`").Cast<BookBaseRec>().ToList();
                Assert.Equal(new[] { "[ΗΜ]", "[ΚΑ]", "[ΦΠΑ]", "[ΜΑ]" }, book.Select(b => b.PseudoFD));
                bool horizontal = false;
                decimal fontSize = 0;
                // Reads the saved settings back. ORIENTATION "O" comes back as horizontal, and
                // FONTSIZE "8" as 8.
                SxLogic.LoadBookSettings(sx.Db, true, ref horizontal, ref fontSize);
                Assert.True(horizontal);
                Assert.Equal(8m, fontSize);
            }
        }
    }
}

/*
 * Drives the general-ledger forms and logic the way the main window's menu handlers do. Each test
 * builds a GlCompany, usually an MDI host window, and a Dialogs recorder. It then seeds accounts
 * and entries, fills a form's model or the strategy objects, and commits. Stored rows, account
 * balances per period and the dialogs seen are asserted afterwards. The Collection attribute puts
 * every test here in one xUnit collection, so they do not run in parallel with each other.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using EvriRio;
using EvriRio.DataBinding;
using Gl;
using Xunit;

namespace Tests.Gl
{
    /// <summary>The Gl jobs (JOBS.md GL-1..GL-6) as MainForm's menu handlers run them.</summary>
    [Collection("Gl")]
    public class GlJobsTests
    {
        /// <summary>MainForm.openQuarofenForm: an MDI child of the main window.</summary>
        static T open<T>(Form host, T form) where T : QuarofenForm
        {
            // MdiParent is set before Show, so the form opens as a child of the host.
            form.MdiParent = host;
            form.Show();
            (form as StatefulModelForm)?.InteractiveMode();
            // Returns the same form typed as T, so callers keep its specific members.
            return form;
        }

        /// <summary>A choice of the form's own menu row (Νέα εγγραφή, Διόρθωση, ...).</summary>
        static void choose(Control form, string caption)
        {
            // Depth-first search through nested controls. The caption is trimmed before comparing,
            // so padded button texts still match.
            foreach (Control c in form.Controls)
            {
                if (c is QuarofenButton && c.Text.Trim() == caption) { ((QuarofenButton)c).PerformClick(); return; }
                if (c.HasChildren) choose(c, caption);
            }
        }

        static Form host()
        {
            // A window must be an MDI container before children can be attached to it.
            var main = new Form { IsMdiContainer = true };
            main.Show();
            return main;
        }

        /// <summary>
        /// GL-1: accounts are created through AccountForm, the lookup search is checked, and
        /// deleting a parent is refused.
        /// </summary>
        [Fact]
        public void GL1_AccountFormAddsAccountsUnderTheirParents()
        {
            using (var gl = new GlCompany())
            using (var main = host())
            using (var dialogs = new Dialogs())
            {
                var form = open(main, new AccountForm(gl.Db));
                // "38" is saved before "38.00", so the child is added after its parent exists. The
                // test expects degree "2" for the child.
                foreach (var code in new[] { "38", "38.00" })
                {
                    choose(form, "Νέα εγγραφή");
                    form.IModel["GLACNT"] = code;
                    form.IModel["GLDESC"] = "Ταμείο " + code;
                    form.IModel["LTYPE"] = "Ο";
                    // Each pass commits one new record through the form's own menu choice.
                    form.PerformCommit();
                }
                // The recorded dialogs are joined into the failure message, so an unexpected
                // prompt shows its text.
                Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));
                Assert.Equal("O", (string)gl.Db.Accounts.LoadRec("38")["GLSTAT"]);
                Assert.True(gl.Db.Accounts.LoadRec("38.00").Active);
                Assert.Equal("2", gl.Db.Accounts.LoadRec("38.00").Degree);

                // Διόρθωση: in the lookup the user types a part from inside a title; the code
                // column matches only at its start, the title anywhere.
                string status = null;
                // Fill runs on the lookup dialog. It types "00", calls the private timer_Tick
                // through reflection to run the search at once, and keeps the status bar text.
                dialogs.Fill = f =>
                {
                    f.Controls.OfType<QuarofenTextBox>().Single(t => t.AttributeName == "SearchText").Text = "00";
                    typeof(LookupForm).GetMethod("timer_Tick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(f, new object[] { null, EventArgs.Empty });
                    status = f.Controls.OfType<StatusBar>().Single().Text;
                };
                choose(form, "Διόρθωση");
                // Cleared so that later dialogs are not filled the same way.
                dialogs.Fill = null;
                // "00" is not at the start of either code, "38" or "38.00". It appears only in the
                // title "Ταμείο 38.00", so one record is found.
                Assert.Equal("1 εγγραφές", status); // Ταμείο 38.00

                // A parent with children is not deleted.
                form.EditState(gl.Db.Accounts.LoadRec("38").GetPrimaryKey());
                // Assert.Throws needs exactly Exception, not a derived type.
                Assert.Throws<Exception>(() => form.DeleteRec());
                form.Close();
            }
        }

        /// <summary>
        /// GL-2: an article is defined on its form, then executed for one amount, and the test
        /// checks the entries numbered and posted.
        /// </summary>
        [Fact]
        public void GL2_ArticleExecutionMakesNumbersAndPostsEntries()
        {
            using (var gl = new GlCompany())
            using (var main = host())
            using (var dialogs = new Dialogs())
            {
                gl.Account("38.00.000", "Ταμείο");
                gl.Account("70.00.000", "Πωλήσεις");
                gl.Account("54.00.000", "ΦΠΑ");
                // Αρχεία › Αρθρα, Νέα εγγραφή, typed: the given account "@" gets Χρέωση, sales and
                // VAT share Πίστωση 100:24; F10.
                var article = open(main, new ArthaForm(gl.Db));
                choose(article, "Νέα εγγραφή");
                // Each "name=value" pair is split on '=' into the field name and the text typed
                // into it.
                foreach (var typed in new[] { "ARCODE=01", "ARDESC=Πώληση", "ARDEFCODE=01" })
                    global::Tests.Em.EmJobsTests.type(article, typed.Split('=')[0], typed.Split('=')[1]);
                // Pairs are grid column and value. They give three lines: the "@" account,
                // 70.00.000 with 100, and 54.00.000 with 24.
                foreach (var typed in new[] { "0=@", "2=1", "0=70.00.000", "3=100", "0=54.00.000", "3=24" })
                    global::Tests.Em.MasterFilesTests.cell(article, int.Parse(typed.Split('=')[0]), typed.Split('=')[1]);
                global::Tests.Em.MasterFilesTests.save(article);
                Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));
                // Three rows are stored under code 01, one for each grid line.
                Assert.Equal(3, gl.Db.Arthra.Count("ARCODE = '01'"));

                var form = open(main, new ArthraExecForm(gl.Db));
                var row = new ModelBase();
                row["ARCODE"] = "01";
                row["DATE"] = new DateTime(2024, 5, 2);
                row["ACCOUNT"] = "38.00.000";
                row["DESC"] = "Λιανικές";
                // 62 is split 100:24 over 124: 62·100/124 = 50 and 62·24/124 = 12.
                row["AMOUNT"] = 62m;
                ((IModel)form.BoundModel).RelatedModelList("Lines").Add(row);
                // Committing the form runs the article for the row added to its Lines list.
                form.PerformCommit();
                Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));

                // Rows of entry 01-1, in LINENO order, so their indexes follow the article's line
                // order.
                var lines = gl.Db.Entries.LoadMany("RCODE = '01' AND RCOUNT = 1", "LINENO", null);
                Assert.Equal(3, lines.Count);
                Assert.Equal(62m, ((EntryRec)lines[0]).Credit);
                Assert.Equal(50m, ((EntryRec)lines[1]).Debit);
                Assert.Equal(12m, ((EntryRec)lines[2]).Debit);
                // The first execution takes number 1 for journal code 01.
                Assert.Equal(1, GlLogic.GetLastEntryNum(gl.Db, "01"));
                // Parent "54" holds the 12 in period 5, the month of 2 May.
                Assert.Equal(12m, gl.Db.Accounts.LoadRec("54").DebitGet(5));
            }
        }

        /// <summary>
        /// GL-3: an entry is saved and edited through EntriesForm, then mass-deleted, with balances
        /// checked after each step.
        /// </summary>
        [Fact]
        public void GL3_EntriesFormSavesAndEditsAnEntryAndMassDeleteReversesIt()
        {
            using (var gl = new GlCompany())
            using (var main = host())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                gl.Account("38.00.000", "Ταμείο");
                gl.Account("70.00.000", "Πωλήσεις");
                // Entry 01-1 already exists, with 10 on each side.
                gl.Entry(1, new DateTime(2024, 2, 1), "38.00.000", 10m, 0m, "70.00.000", 0m, 10m);

                // EntriesForm, new entry with number 1 proposed: saved as 2, posted.
                var form = open(main, new EntriesForm(gl.Db));
                choose(form, "Νέα εγγραφή");
                var model = (EntryRec)form.IModel;
                model.Code = "01";
                // Number 1 is proposed although it is taken, and the test expects the entry saved
                // as 2.
                model.Count = 1;
                model.Date = new DateTime(2024, 2, 5);
                model.Remark = "Είσπραξη";
                var lines = (BindableList<EntryRec>)model["Lines"];
                foreach (var l in new[] { new object[] { "38.00.000", 30m, 0m }, new object[] { "70.00.000", 0m, 30m } })
                {
                    // Lines are created through the Entries table and added to the model's
                    // bindable Lines list.
                    var line = (EntryRec)gl.Db.Entries.Create();
                    line.AcntCode = (string)l[0];
                    line.Credit = (decimal)l[1];
                    line.Debit = (decimal)l[2];
                    lines.Add(line);
                }
                form.PerformCommit();
                Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));
                Assert.Equal(2, gl.Db.Entries.Count("RCODE = '01' AND RCOUNT = 2"));
                Assert.Equal(2, GlLogic.GetLastEntryNum(gl.Db, "01"));
                // 10 from 01-1 plus 30 from 01-2, both in February (period 2), on parent "38".
                Assert.Equal(40m, gl.Db.Accounts.LoadRec("38").CreditGet(2));

                // Διόρθωση of 01-2 to 25: the old lines are reversed, the new ones posted.
                var pk = new PrimaryKey();
                pk["RCODE"] = "01";
                pk["RCOUNT"] = 2;
                // A fresh EntriesForm is used for the edit, keyed by RCODE and RCOUNT.
                form = open(main, new EntriesForm(gl.Db));
                form.EditState(pk);
                foreach (EntryRec line in (BindableList<EntryRec>)form.IModel["Lines"])
                {
                    // Whichever side of a line is non-zero becomes 25.
                    if (line.Credit != 0) line.Credit = 25m; else line.Debit = 25m;
                }
                form.PerformCommit();
                Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));
                Assert.Equal(35m, gl.Db.Accounts.LoadRec("38").CreditGet(2));
                Assert.Equal(35m, gl.Db.Accounts.LoadRec("70.00.000").DebitGet(2));

                // Κινήσεις › Ομαδική διαγραφή of 01, 1..2 (confirmed): balances go back to zero.
                var delete = open(main, new MassDeleteEntriesForm(gl.Db));
                var criteria = (IModel)delete.BoundModel;
                criteria["RCODE"] = "01";
                // The range 1..2 covers both the seeded entry and the one the form saved.
                criteria["FROM-RCOUNT"] = 1;
                criteria["TO-RCOUNT"] = 2;
                delete.PerformCommit();
                // The confirmation is the only dialog, and OK accepts it.
                Assert.Single(dialogs.Seen); // the confirmation
                Assert.Equal(0, gl.Db.Entries.Count("RCODE = '01'"));
                // Removing both entries brings February back to zero on each account.
                Assert.Equal(0m, gl.Db.Accounts.LoadRec("38").CreditGet(2));
                Assert.Equal(0m, gl.Db.Accounts.LoadRec("70.00.000").DebitGet(2));
            }
        }

        /// <summary>
        /// GL-4: the finalisation strategy is driven through reflection, first with an unbalanced
        /// entry, then clean.
        /// </summary>
        [Fact]
        public void GL4_LogistikopoihshGivesPermanentNumbersInDateOrder()
        {
            using (var gl = new GlCompany())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                gl.Account("38.00.000", "Ταμείο");
                gl.Account("70.00.000", "Πωλήσεις");
                // Numbers 7, 3 and 9 are out of date order: 10 March, 1 February, 20 April.
                gl.Entry(7, new DateTime(2024, 3, 10), "38.00.000", 5m, 0m, "70.00.000", 0m, 5m);
                gl.Entry(3, new DateTime(2024, 2, 1), "38.00.000", 8m, 0m, "70.00.000", 0m, 8m);
                gl.Entry(9, new DateTime(2024, 4, 20), "38.00.000", 1m, 0m, "70.00.000", 0m, 1m);

                // MainForm.oristikopoihsh with working date 15/04/2024: the user accepts the
                // proposed range 01/01/2024 - 31/03/2024.
                var type = typeof(GlDatabase).Assembly.GetType("Gl.Strategies.LogistikopoihshStrategy", true);
                // The strategy is created with the company database and the working date
                // 15/04/2024.
                var strategy = Activator.CreateInstance(type, gl.Db, new DateTime(2024, 4, 15));
                // Calls through reflection. An exception thrown inside comes out wrapped in
                // TargetInvocationException.
                Func<string, object[], object> call = (name, args) => type.GetMethod(name).Invoke(strategy, args);
                Assert.True((bool)call("CheckJournalsIntegrity", new object[] { null }));
                Assert.True((bool)call("GetDatesFromUser", new object[] { null }));
                // For working date 15/04, the accepted range ends on 31/03/2024.
                Assert.Equal(new DateTime(2024, 3, 31), (DateTime)type.GetProperty("ToDate").GetValue(strategy));
                // Two entries fall inside 01/01–31/03: 7 (10 March) and 3 (1 February). Entry 9
                // (20 April) lies outside.
                Assert.Equal(2, (int)call("CountNominees", new object[0]));
                // Builds the run without starting it. RunBackground is bound as the DoWork handler
                // passed to Quest.Progress.
                Action run = () => Quest.Progress("Λογιστικοποίηση", (System.ComponentModel.DoWorkEventHandler)Delegate.CreateDelegate(
                    typeof(System.ComponentModel.DoWorkEventHandler), strategy, type.GetMethod("RunBackground")), null, null);

                // An unbalanced entry in the range stops it all, and nothing is numbered.
                gl.Entry(4, new DateTime(2024, 1, 5), "38.00.000", 2m, 0m);
                // ThrowsAny accepts any derived exception. Its message names the unbalanced entry
                // as 01-4.
                Assert.Contains("01-4", Assert.ThrowsAny<Exception>(run).Message);
                Assert.Equal(0, gl.Db.Entries.Count("PERMNUM <> 0"));
                // The unbalanced entry is removed so that the next run can complete.
                gl.Db.Entries.MassDelete("RCOUNT = 4");

                run();
                // The finalisation date is stored through its own call, apart from the run.
                GlLogic.SetOristikopoihshDate(gl.Db, new DateTime(2024, 3, 31));

                // Reads the first row flagged WINFLAG '1' of entry 01-count.
                Func<int, EntryRec> entry = count => (EntryRec)gl.Db.Entries.LoadMany("RCODE = '01' AND RCOUNT = " + count + " AND WINFLAG = '1'")[0];
                // Entries are renumbered in date order. The 1 February entry (was 3) becomes 1
                // with PermNum 1, and 10 March (was 7) becomes 2 with PermNum 2. 20 April (was 9)
                // becomes 3 and keeps PermNum 0, being out of range.
                Assert.Equal(1, entry(1).PermNum);
                Assert.Equal(new DateTime(2024, 2, 1), entry(1).Date);
                Assert.Equal(2, entry(2).PermNum);
                Assert.Equal(0, entry(3).PermNum);
                Assert.Equal(new DateTime(2024, 4, 20), entry(3).Date);
                Assert.Equal(new DateTime(2024, 3, 31), GlLogic.GetOristikopoihshDate(gl.Db));
                // Only the dates form was shown, and OK accepted it.
                Assert.Single(dialogs.Seen); // the dates form
            }
        }

        /// <summary>
        /// GL-4 bridge: a sale posted in Em reaches Gl through a bridge article.
        /// </summary>
        [Fact]
        public void GL4_BridgeFromEmPostsTheSaleThroughItsArticle()
        {
            // This year's: Gl takes entries from the previous month on (CheckTxnEntryAllowed).
            using (var em = new global::Tests.Em.EmCompany(DateTime.Today.Year))
            using (var gl = new GlCompany(DateTime.Today.Year, em))
            using (var main = host())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                // Em: sale type ΤΔ names the bridge article Π1 (PA_PAR11); a sale of 100 + 24 ΦΠΑ to a
                // customer of bridge code 001, posted to bridge.db as SaleForm does.
                var pars = new string[11];
                // Index 10 is the eleventh parameter, the PA_PAR11 named in the comment above.
                pars[10] = "Π1";
                em.Param(em.Db.Artabl.SaleTypes, "ΤΔ", "Τιμολόγιο", pars);
                var customer = em.Person(true, "Π1", "Πελάτης Α");
                // Bridge code 001 fills the account template "30.00.[ΚΩΔ.ΓΕΦ.ΠΕΛ]", giving
                // 30.00.001.
                customer.BridgeCode = "001";
                customer.Update();
                var sale = (global::Em.SaleRec)em.Db.Sales.Create();
                sale.InvCode = "ΤΔ"; sale.InvSeira = 1; sale.InvNo = 5; sale.InvDate = DateTime.Today;
                sale.PersonCode = "Π1"; sale.Company = "Πελάτης Α"; sale.InvoiceAmount = 124m;
                // Lines gets a new ModelList before a line is added to it.
                sale["Lines"] = new ModelList();
                var l = (global::Em.SaleLineRec)em.Db.SaleLines.Create();
                // Net 100 plus 24 VAT in FPITEM is the 124 set as the invoice amount.
                l["ITEM"] = "A1"; l.Qty = 1; l.Price = 100; l.ExtPrice = 100; l.TaxCode = "1"; l["FPITEM"] = 24m;
                sale.RelatedModelList("Lines").Add(l);
                sale.Insert();
                sale.InsertLines();
                // The sale header is inserted first, then its lines, then it is posted to the
                // bridge.
                sale.PostToBridge(BridgeChangeType.Inserted);

                // Gl: article Π1 (sales): customer [ΣΥΝΟΛΟ] on Χρέωση, sales and VAT on Πίστωση.
                gl.Account("30.00.001", "Πελάτης Α");
                gl.Account("70.00.000", "Πωλήσεις");
                gl.Account("54.00.000", "ΦΠΑ");
                // Each array holds the account template, the credit formula and the debit formula
                // of one line.
                foreach (var line in new[] { new[] { "30.00.[ΚΩΔ.ΓΕΦ.ΠΕΛ]", "[ΣΥΝΟΛΟ]", "" }, new[] { "70.00.000", "", "[ΚΑΘΑΡΗ ΑΞΙΑ]" }, new[] { "54.00.000", "", "[ΑΞΙΑ ΦΠΑ]" } })
                {
                    var a = (BridgeArthroRec)gl.Db.BridgeArthra.Create();
                    a.Code = "Π1"; a.Description = "Πωλήσεις"; a.TxnCode = "01"; a.Domain = 1;
                    a.LineNo = gl.Db.BridgeArthra.Count() + 1; a.WinFlag = a.LineNo == 1;
                    a.LineAccount = line[0]; a.LineCredit = line[1]; a.LineDebit = line[2];
                    a.Insert();
                }

                // Κινήσεις › Γέφυρα με Εμπορική: dates of this month (OK), confirmed.
                GlLogic.PerformBridge(gl.Db, main);
                Assert.Contains("Ενημερώθηκαν 1 εγγραφές", dialogs.Seen.Last());
                var lines = gl.Db.Entries.LoadMany("RCODE = '01' AND RCOUNT = 1", "LINENO", null).Cast<EntryRec>().ToList();
                Assert.Equal(new[] { "30.00.001", "70.00.000", "54.00.000" }, lines.Select(e => e.AcntCode));
                // 124 = 100 + 24 on the customer, 100 on sales and 24 on VAT, in article line
                // order.
                Assert.Equal(new[] { 124m, 100m, 24m }, new[] { lines[0].Credit, lines[1].Debit, lines[2].Debit });
                Assert.Equal(DateTime.Today, lines[0].Date);
                // Parent "30" carries the 124 in the current month's period.
                Assert.Equal(124m, gl.Db.Accounts.LoadRec("30").CreditGet(DateTime.Today.Month));

                // A second run finds nothing new.
                GlLogic.PerformBridge(gl.Db, main);
                Assert.Contains("Δεν βρέθηκαν εγγραφές", dialogs.Seen.Last());
                // Still three rows after the second run, so the sale is not posted twice.
                Assert.Equal(3, gl.Db.Entries.Count("RCODE = '01'"));
            }
        }

        /// <summary>
        /// GL-6: company settings are saved through SettingsForm, and year parameters through the
        /// main window's handler.
        /// </summary>
        [Fact]
        public void GL6_CompanySettingsAndYearParametersAreSaved()
        {
            using (var gl = new GlCompany())
            using (var main = host())
            using (var dialogs = new Dialogs())
            {
                // Βοηθητικά › Εταιρία; closing it reloads the settings (settingsForm_FormClosed).
                var form = new SettingsForm(gl.Db) { MdiParent = main };
                // The handler reloads CompanySettings on close, so the commit's headers are
                // visible afterwards.
                form.FormClosed += delegate { gl.Db.ReloadCompanySettings(); };
                form.Show();
                var settings = (IModel)form.BoundModel;
                Assert.Equal("Λογιστική Α.Ε.", settings["COMPANY_NAME"]);
                settings["COMPANY_NAME"] = "Λογιστική Β.Ε.";
                settings["REPORTS_HEADER_1"] = "ΛΟΓΙΣΤΙΚΗ Β.Ε. - ΑΘΗΝΑ";
                form.PerformCommit();
                // Closing comes after the commit, so the reload reads what was saved.
                form.Close();
                Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));
                Assert.Contains("ΛΟΓΙΣΤΙΚΗ Β.Ε. - ΑΘΗΝΑ", gl.Db.CompanySettings.ReportsHeaders);
                // The name change also reaches company 01 in the system data.
                Assert.Equal("Λογιστική Β.Ε.", gl.Environment.RootTables.Sysdata.LoadCompany("01").Name);

                // Κλεισίματα › Παράμετροι χρήσης (no accounts or entries yet): picture and a period's title, OK.
                var gl6 = new global::Gl.MainForm();
                // The MainForm is given the test company's environment through its private field.
                typeof(global::Gl.MainForm).GetField("environment", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(gl6, gl.Environment);
                dialogs.Answer = DialogResult.OK;
                // Fill edits the dialog's model before OK is answered: the account picture and the
                // first period's caption.
                dialogs.Fill = f =>
                {
                    var m = (IModel)((QuarofenForm)f).BoundModel;
                    m["ACCOUNT-PICTURE"] = "##.####";
                    m.RelatedModelList("periods")[0]["CAPTION"] = "Πρώτος μήνας";
                };
                gl6.editYearParameters();
                Assert.Single(dialogs.Seen);
                Assert.Equal("##.####", GlLogic.LoadAccountPicture(gl.Db));
                var periods = GlLogic.LoadPeriods(gl.Db);
                // Thirteen periods are stored, and the last one starts on 31/12/2024.
                Assert.Equal(13, periods.Count);
                Assert.Equal("Πρώτος μήνας", periods[0].Caption);
                Assert.Equal(new DateTime(2024, 12, 31), periods[12].Start);
                // The MainForm is disposed here, since it was created outside the using blocks.
                gl6.Dispose();
            }
        }

        /// <summary>
        /// GL-6: the next year is opened with past balances carried over, then closed into opening
        /// entries.
        /// </summary>
        [Fact]
        public void GL6_YearIsOpenedThenClosedIntoOpeningEntries()
        {
            using (var gl = new GlCompany())
            {
                gl.Account("38.00.000", "Ταμείο");
                gl.Account("70.00.000", "Πωλήσεις");
                gl.Account("89.00.000", "Ισολογισμός έναρξης");
                // Entry type 02 is set up with account 89.00.000, and PaPar06 is set to "Ν".
                var apogr = gl.Param(gl.Db.Gltabl.EntryTypes, "02", "Απογραφή", "89.00.000");
                apogr.PaPar06 = "Ν";
                apogr.Update();
                gl.Param(gl.Db.Gltabl.Journals, "02", "Απογραφής", "02");
                // 70 is moved between cash and sales in June 2024.
                gl.Entry(1, new DateTime(2024, 6, 1), "38.00.000", 70m, 0m, "70.00.000", 0m, 70m);

                // Κλεισίματα › Ανοιγμα έτους (options form answered: 01/01/2025).
                var open = new YearManagerInfo(gl.Db.Year, gl.Db.Year.Next(), true) { FirstPeriodStartingDate = new DateTime(2025, 1, 1) };
                YearManager.PerformYearOperation(gl.Db, null, open);
                // The opened year's database is kept so that the finally block can close it.
                var next = open.Runtime_NextYearDatabase;
                try
                {
                    // Periods start on 01/01/2025, so the third one, index 2, starts on
                    // 01/03/2025.
                    Assert.Equal(new DateTime(2025, 3, 1), GlLogic.LoadPeriods(next)[2].Start);
                    // Period 18 is 12 + 6, June of the previous year. June of the new year, period
                    // 6, stays 0.
                    Assert.Equal(70m, next.Accounts.LoadRec("38.00.000").CreditGet(18)); // June of the previous year
                    Assert.Equal(0m, next.Accounts.LoadRec("38.00.000").CreditGet(6));

                    // Κλεισίματα › Κλείσιμο έτους: not over 12 months, opening entries on 01/01/2025.
                    var close = new YearManagerInfo(gl.Db.Year, gl.Db.Year.Next(), false)
                    {
                        OpeningEntriesDate = new DateTime(2025, 1, 1),
                        OpeningEntriesDescrip = "Απογραφή Εναρξης 2025"
                    };
                    // The close runs on the same YearManager call, with false as the third
                    // constructor argument.
                    YearManager.PerformYearOperation(gl.Db, null, close);
                    Assert.Empty(close.PostingWarnings);
                    // The close's database replaces next. The finally block closes it and the
                    // open's database.
                    next = close.Runtime_NextYearDatabase;
                    var cash = next.Accounts.LoadRec("38.00.000");
                    // Cash's opening debit is 70, on the account itself and on parent "38".
                    Assert.Equal(70m, cash.ApogXre);
                    Assert.Equal(70m, next.Accounts.LoadRec("38").ApogXre);
                    Assert.Equal(70m, next.Accounts.LoadRec("70").ApogPis);
                    // 89 takes the other side of both opening entries (02-1 and 02-2).
                    Assert.Equal(70m, next.Accounts.LoadRec("89.00.000").ApogPis);
                    Assert.Equal(70m, next.Accounts.LoadRec("89.00.000").ApogXre);
                    // Two opening entries, 02-1 and 02-2, of two lines each, make four rows.
                    Assert.Equal(4, next.Entries.Count("RCODE = '02'"));
                }
                finally { next.CloseDatabase(); open.Runtime_NextYearDatabase.CloseDatabase(); }
            }
        }

        /// <summary>
        /// GL-2: a bridge article is saved with two lines, then edited with a line removed.
        /// </summary>
        [Fact]
        public void GL2_BridgeArticleIsSavedWithItsLinesAndEdited()
        {
            using (var gl = new GlCompany())
            using (var main = host())
            using (var dialogs = new Dialogs())
            {
                // Αρχεία › Αρθρα Γέφυρας, Νέα εγγραφή: a sales article, customer / sales lines.
                var form = open(main, new BridgeArthaForm(gl.Db));
                choose(form, "Νέα εγγραφή");
                var article = (BridgeArthroRec)form.IModel;
                article["ARCODE"] = "Π1"; article["ARDESC"] = "Πωλήσεις χονδρικής"; article["ARDEFCODE"] = "01";
                // Header fields are set on the model. The asserts below find them repeated on the
                // saved rows.
                article["DOMAIN"] = "1"; article["MYF_XONDR_PVL"] = "N";
                var lines = (BindableList<BridgeArthroRec>)article["Lines"];
                foreach (var l in new[] { new[] { "[Πελάτης]", "[Συνολική αξία]", "" }, new[] { "70.00.000", "", "[Καθαρή αξία]" } })
                {
                    var line = (BridgeArthroRec)gl.Db.BridgeArthra.Create();
                    line.LineAccount = l[0]; line.LineCredit = l[1]; line.LineDebit = l[2];
                    lines.Add(line);
                }
                form.PerformCommit();
                // Rows are ordered by LINENO, so index 0 is the customer line.
                var saved = gl.Db.BridgeArthra.LoadMany("ARCODE = 'Π1'", "LINENO").Cast<BridgeArthroRec>().ToList();
                Assert.Equal(2, saved.Count);
                // The first row carries WinFlag and the header's domain, transaction code and
                // flag.
                Assert.True(saved[0].WinFlag && saved[0].Domain == 1 && saved[0].TxnCode == "01" && saved[0].MyfXondrPvl == "N");
                Assert.Equal("[Καθαρή αξία]", saved[1].LineDebit);
                // The description is stored on the second line too.
                Assert.Equal("Πωλήσεις χονδρικής", saved[1].Description);

                // Διόρθωση: new description, the second line dropped.
                form.EditState(new PrimaryKey("ARCODE", "Π1"));
                form.IModel["ARDESC"] = "Χονδρική";
                ((BindableList<BridgeArthroRec>)form.IModel["Lines"]).RemoveAt(1);
                // After the commit, the removed line is no longer stored.
                form.PerformCommit();
                Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));
                // Single requires exactly one remaining row.
                var edited = (BridgeArthroRec)gl.Db.BridgeArthra.LoadMany("ARCODE = 'Π1'").Cast<BridgeArthroRec>().Single();
                Assert.Equal("Χονδρική", edited.Description);
                Assert.Equal(1, edited.Domain);
            }
        }

        /// <summary>
        /// GL-3: a summary entry is saved, then its amount is corrected.
        /// </summary>
        [Fact]
        public void GL3_SummaryEntryIsSavedAndCorrected()
        {
            using (var gl = new GlCompany())
            using (var main = host())
            using (var dialogs = new Dialogs())
            {
                gl.Account("38.00.000", "Ταμείο");
                // Invoice type 01 gives the description the edit form shows.
                gl.Param(gl.Db.Gltabl.SyggInvoiceTypes, "01", "Τιμολόγιο");

                // Κινήσεις › Εγγραφές συγκεντρωτικών, Νέα εγγραφή, then Διόρθωση of the amount.
                var form = open(main, new SyggEntriesForm(gl.Db));
                choose(form, "Νέα εγγραφή");
                var entry = (SyggRec)form.IModel;
                entry.InvCode = "01"; entry.InvNo = "123"; entry.AccountCode = "38.00.000"; entry.AccountDescription = "Ταμείο";
                entry.InvDate = new DateTime(2024, 4, 1); entry.Amount = 2500m;
                form.PerformCommit();
                var pk = new PrimaryKey();
                // The key is INVCODE plus INVNO.
                pk["INVCODE"] = "01"; pk["INVNO"] = "123";
                form.EditState(pk);
                // The description is looked up from the invoice type's code on load.
                Assert.Equal("Τιμολόγιο", form.IModel["INVCODE-DESC"]);
                // The field VALUE is edited, and the saved record returns it as Amount.
                form.IModel["VALUE"] = 3000m;
                form.PerformCommit();
                // Only lookup dialogs are tolerated here, raised by the empty new record's code.
                Assert.DoesNotContain(dialogs.Seen, s => !s.Contains("Αναζήτηση")); // the code lookup of the empty new record
                // Single confirms the correction updated the record rather than adding one.
                var saved = (SyggRec)gl.Db.Syggentrotikes.LoadMany(null).Cast<SyggRec>().Single();
                Assert.Equal("38.00.000", saved.AccountCode);
                Assert.Equal(new DateTime(2024, 4, 1), saved.InvDate);
                Assert.Equal(3000m, saved.Amount);
            }
        }
    }
}

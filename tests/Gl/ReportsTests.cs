/*
 * Runs Gl's reports through the reporting Executor against a GlCompany fixture and checks the text
 * they write. Each report object is built by reflection in report, then executed either by run,
 * which takes the Executor's default criteria and lets the test adjust them in code, or by
 * runWithCriteriaForm, which lets a Dialogs timer fill and accept the criteria form. Both helpers
 * write report.txt in the company's files folder, fail if any dialog appears while the report
 * runs, and return the file's text. The ΚΕΠΥΟ part instead writes a binary file in code page 737.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using EvriRio;
using EvriRio.Reports.Criteria;
using EvriRio.Reports.Executor;
using Gl;
using Xunit;

namespace Tests.Gl
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so the GlCompany fixtures and the
    /// Dialogs timers, which scan every open form, do not overlap.
    /// </summary>
    [Collection("Gl")]
    public class ReportsTests
    {
        /// <summary>The report classes are internal to Gl; MainForm.runReport makes them so.</summary>
        static ReportBase report(string name, params object[] args)
        {
            // With throwOnError true, a misspelt class name throws here instead of reaching
            // CreateInstance as null. CreateInstance picks the constructor that matches args, such
            // as (gl.Db, true) for IsozygioReport.
            return (ReportBase)Activator.CreateInstance(typeof(GlDatabase).Assembly.GetType("Gl." + name, true), args);
        }

        /// <summary>MainForm.runReport with default criteria and a text-file output.</summary>
        static string run(GlCompany gl, ReportBase report, Action<BaseCriteria> setCriteria = null)
        {
            // Executor starts the written file with Process.Start, so the no-op opener must come
            // first on PATH before Execute.
            Dialogs.NoOpOpener();
            string file = Path.Combine(gl.Folder.FilesPath, "report.txt");
            var exec = new Executor(report, gl.Environment, gl.Db.PresetCriteria, null);
            // GetFifoCriteria returns criteria without showing a form; setCriteria changes them in
            // place before Execute.
            var criteria = exec.GetFifoCriteria();
            if (setCriteria != null) setCriteria(criteria);
            // Any dialog during execution is answered Cancel and recorded, so the assert below
            // fails with its text rather than hanging.
            using (var dialogs = new Dialogs())
            {
                exec.Execute(criteria, new ReportOutputInfo { Type = ReportOutputType.TextFile, Filename = file, FileEncoding = Encoding.UTF8 });
                Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));
            }
            return File.ReadAllText(file);
        }

        /// <summary>ALL-11 from Gl's menu (Εκτύπωση παραμέτρων): the journals table printed with its parameters.</summary>
        [Fact]
        public void ParametersArePrinted()
        {
            using (var gl = new GlCompany())
            {
                string text = run(gl, report("ParametersReport", gl.Db), c => { c.SetDefaultValues(); c["PinCode"] = gl.Db.Gltabl.Journals.Code; });
                // The journal's code, its description and parameter 1 ("01"), as GlCompany's
                // constructor stored them.
                Assert.Matches(@"01\s+Γενικό ημερολόγιο\s+01\s", text); // its entry code, parameter 1
            }
        }

        [Fact]
        public void TrialBalanceJournalAndChartOfAccountsGoToATextFile()
        {
            using (var gl = new GlCompany())
            {
                gl.Account("38.00.000", "Ταμείο");
                gl.Account("70.00.000", "Πωλήσεις");
                gl.Entry(1, new DateTime(2024, 3, 10), "38.00.000", 124m, 0m, "70.00.000", 0m, 124m);
                // Entry takes (account, Χρέωση, Πίστωση): here 38 gets Πίστωση 24 and 70 gets
                // Χρέωση 24, reversing part of entry 1.
                gl.Entry(2, new DateTime(2024, 3, 12), "38.00.000", 0m, 24m, "70.00.000", 24m, 0m);

                // Year trial balance: 38 has Χρέωση 124, Πίστωση 24 -> Χρεωστικό υπόλοιπο 100.
                string text = run(gl, report("IsozygioReport", gl.Db, true));
                Assert.Contains("Ισοζύγιο Χρήσης", text);
                // Array.Find returns null when no line starts with the account, hence NotNull
                // before the regex.
                string cash = Array.Find(text.Split('\n'), l => l.StartsWith("38.00.000"));
                Assert.NotNull(cash);
                // TrimEnd drops the trailing '\r' and spaces so that the last pair, balance 124 −
                // 24 = 100 on the debit side, must end the line.
                Assert.Matches(@"0[,.]00\s+0[,.]00\s+124[,.]00\s+24[,.]00\s+100[,.]00\s+0[,.]00$", cash.TrimEnd());

                // The date range covers the whole year, so both entries are printed.
                text = run(gl, report("JournalsReport", gl.Db), c =>
                {
                    c["DateFrom"] = new DateTime(2024, 1, 1);
                    c["DateTo"] = new DateTime(2024, 12, 31);
                    c["JournalCode"] = "01";
                });
                Assert.Contains("Γενικό ημερολόγιο", text);
                Assert.Contains("Εγγραφή 2", text);
                Assert.Contains("Σύνολα ημέρας", text);

                text = run(gl, report("AccountsReport", gl.Db));
                Assert.Contains("Πωλήσεις", text);
            }
        }

        /// <summary>
        /// MainForm.runReport as the user goes through it: the criteria form with its defaults,
        /// the given values typed in, OK; then a text file.
        /// </summary>
        static string runWithCriteriaForm(GlCompany gl, ReportBase report, Action<BaseCriteria> setCriteria)
        {
            Dialogs.NoOpOpener();
            string file = Path.Combine(gl.Folder.FilesPath, "report.txt");
            var exec = new Executor(report, gl.Environment, gl.Db.PresetCriteria, null);
            BaseCriteria criteria;
            // OK closes the criteria form, and just before that Fill passes its bound criteria
            // model to setCriteria, as if the user had typed the values.
            using (var dialogs = new Dialogs(System.Windows.Forms.DialogResult.OK) { Fill = f => setCriteria((BaseCriteria)((QuarofenForm)f).BoundModel) })
                criteria = exec.LetUserSelectCriteria();
            // A second Dialogs, answering Cancel, covers only execution, so the criteria form's
            // own dialog is not counted in Seen.
            using (var dialogs = new Dialogs())
            {
                exec.Execute(criteria, new ReportOutputInfo { Type = ReportOutputType.TextFile, Filename = file, FileEncoding = Encoding.UTF8 });
                Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));
            }
            return File.ReadAllText(file);
        }

        static string line(string text, string start)
        {
            // A missing line makes Find return null and TrimEnd throw, which fails the test;
            // TrimEnd also removes '\r' so patterns ending in $ match.
            return Array.Find(text.Split('\n'), l => l.StartsWith(start)).TrimEnd();
        }

        /// <summary>
        /// GL-5: Εκτυπώσεις › Αναλυτικό and Γενικό Καθολικό, Ισοζύγιο Περιόδου, Ισοζ. Γεν-Αναλ.,
        /// Προϋπολογισμοί through their criteria forms, and Ισοζύγιο ΚΕΠΥΟ to its CP737 file as
        /// IsozygioKepyoExec.Run produces it once the header is accepted.
        /// </summary>
        [Fact]
        public void GL5_LedgersBalancesBudgetsAndKepyoFile()
        {
            using (var gl = new GlCompany())
            {
                gl.Account("38.00.000", "Ταμείο");
                gl.Account("70.00.000", "Πωλήσεις");
                gl.Entry(1, new DateTime(2024, 2, 10), "38.00.000", 50m, 0m, "70.00.000", 0m, 50m);
                gl.Entry(2, new DateTime(2024, 3, 12), "38.00.000", 124m, 0m, "70.00.000", 0m, 124m);
                var cash = gl.Db.Accounts.LoadRec("38.00.000");
                // Period 3 holds the budget, so March is budgeted 200 for the cash account.
                cash.ProSet(3, 200m); // budget of March
                cash.Update();
                // Both pairs of date names and the period are set, so this one action serves every
                // report called below.
                Action<BaseCriteria> march = c =>
                {
                    c["DateValue1"] = c["DateFrom"] = new DateTime(2024, 3, 1);
                    c["DateValue2"] = c["DateTo"] = new DateTime(2024, 3, 31);
                    c["Period"] = "3";
                };

                // Χρέωση, Πίστωση, Προοδευτική Χρέωση / Πίστωση, Υπόλοιπο: February carried forward.
                string text = runWithCriteriaForm(gl, report("AnalytikoKatholicoReport", gl.Db), march);
                // February's entry 1 (50) appears as the carried-forward line.
                Assert.Matches(@"Από μεταφορά\s+50[,.]00\s+0[,.]00\s+50[,.]00$", line(text, "                       Από μεταφορά"));
                // Entry count then code ("2 01"); the progressive Χρέωση is 50 + 124 = 174.
                Assert.Matches(@"^12-03-24\s+2 01\s+Εγγραφή 2\s+124[,.]00\s+0[,.]00\s+174[,.]00\s+0[,.]00\s+174[,.]00$", line(text, "12-03-24"));
                // First degree only: the parent's generated description "Ομάδα 38" shows, the
                // leaf's "Ταμείο" does not.
                text = runWithCriteriaForm(gl, report("GenikoKatholicoReport", gl.Db), march); // 1st degree
                Assert.Contains("Ομάδα 38", text);
                Assert.DoesNotContain("Ταμείο", text);
                Assert.Matches(@"174[,.]00$", line(text, "12-03-24"));
                text = runWithCriteriaForm(gl, report("IsozygioReport", gl.Db, false), march);
                Assert.Contains("Ισοζύγιο Περιόδου Μάρτιος", text);
                // Carried 50, March's 124, balance 174.
                Assert.Matches(@"50[,.]00\s+0[,.]00\s+124[,.]00\s+0[,.]00\s+174[,.]00\s+0[,.]00$", line(text, "38.00.000"));
                text = runWithCriteriaForm(gl, report("IsozygioGenAnalReport", gl.Db), march);
                Assert.Matches(@"^Σύνολα 3ου βαθμού\s+50[,.]00\s+50[,.]00\s+0[,.]00\s+124[,.]00\s+124[,.]00", line(text, "Σύνολα 3ου"));
                text = runWithCriteriaForm(gl, report("BudgetsReport", gl.Db), march);
                // Budget 200 against actual 174: difference 26, and 174 / 200 = 87%.
                Assert.Matches(@"200[,.]00\s+174[,.]00\s+26[,.]00\s+87[,.]00$", line(text, "38.00.000"));
                // Συγκεντρωτικό Ημερολόγιο: 1st degree accounts, February carried, the totals.
                text = runWithCriteriaForm(gl, report("SyggJournalReport", gl.Db), march);
                Assert.Matches(@"Από μεταφορά\s+50[,.]00\s+50[,.]00$", line(text, "Από μεταφορά"));
                Assert.Matches(@"^38\s+Ομάδα 38\s+124[,.]00\s+0[,.]00$", line(text, "38 "));
                Assert.Matches(@"Γενικά σύνολα\s+174[,.]00\s+174[,.]00$", line(text, "Γενικά σύνολα"));

                // Ισοζύγιο ΚΕΠΥΟ: the accounts taking part, the header's ΑΦΜ, the file named after it.
                gl.Db.Accounts.MassUpdate("ISOKEPYO = 'N'", "GLDEGR = '1'");
                var asm = typeof(GlDatabase).Assembly;
                var header = Activator.CreateInstance(asm.GetType("Gl.IsozygioKepyoHeaderData"), gl.Db);
                header.GetType().GetMethod("FromCompanyData").Invoke(header, new object[] { gl.Db.CompanySettings.IsozygioKepyoHeaderData });
                // The AFM is set on the header's field before GetFilename, so the file name is
                // built from it.
                header.GetType().GetField("AFM").SetValue(header, "094019245");
                var kepyo = report("IsozygioKepyoReport", gl.Db, header, false);
                string file = Path.Combine(gl.Folder.FilesPath, (string)header.GetType().GetMethod("GetFilename").Invoke(header, null));
                var exec = new Executor(kepyo, gl.Environment, gl.Db.PresetCriteria, null);
                exec.Execute(exec.GetFifoCriteria(), new ReportOutputInfo { Type = ReportOutputType.BinaryFile, Filename = file, FileEncoding = Encoding.GetEncoding(737) });
                // Amounts appear in cents with a sign: 174.00 becomes "+ 17400" for 38 and "-
                // 17400" for 70.
                Assert.Equal(new[] { "HDR0940192450124-1224",
                    "TRB38                       Ομάδα 38" + new string(' ', 67) + "+          17400",
                    "TRB70                       Ομάδα 70" + new string(' ', 67) + "-          17400" },
                    File.ReadAllLines(file, Encoding.GetEncoding(737)).Where(l => l.Length > 0));

                // Μη ισοσκελισμένες εγγραφές for March: only 01-3, Χρέωση 7 against nothing.
                gl.Entry(3, new DateTime(2024, 3, 20), "38.00.000", 7m, 0m);
                // Entry 3 has a single line of 7 against nothing, so it alone is unbalanced; entry
                // 2 balances and must not be listed.
                text = runWithCriteriaForm(gl, report("UnbalancedEntriesReport", gl.Db), march);
                Assert.Matches(@"^20-03-24\s+01\s+3\s+Εγγραφή 3\s+7[,.]00\s+0[,.]00\s+7[,.]00$", line(text, "20-03-24"));
                Assert.DoesNotContain("12-03-24", text);
            }
        }
    }
}

using System;
using System.IO;
using System.Text;
using EvriRio;
using EvriRio.Reports.Criteria;
using EvriRio.Reports.Executor;
using Gl;
using Xunit;

namespace Tests.Gl
{
    [Collection("Gl")]
    public class ReportsTests
    {
        /// <summary>The report classes are internal to Gl; MainForm.runReport makes them so.</summary>
        static ReportBase report(string name, params object[] args)
        {
            return (ReportBase)Activator.CreateInstance(typeof(GlDatabase).Assembly.GetType("Gl." + name, true), args);
        }

        /// <summary>MainForm.runReport with default criteria and a text-file output.</summary>
        static string run(GlCompany gl, ReportBase report, Action<BaseCriteria> setCriteria = null)
        {
            Dialogs.NoOpOpener();
            string file = Path.Combine(gl.Folder.FilesPath, "report.txt");
            var exec = new Executor(report, gl.Environment, gl.Db.PresetCriteria, null);
            var criteria = exec.GetFifoCriteria();
            if (setCriteria != null) setCriteria(criteria);
            using (var dialogs = new Dialogs())
            {
                exec.Execute(criteria, new ReportOutputInfo { Type = ReportOutputType.TextFile, Filename = file, FileEncoding = Encoding.UTF8 });
                Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));
            }
            return File.ReadAllText(file);
        }

        [Fact]
        public void TrialBalanceJournalAndChartOfAccountsGoToATextFile()
        {
            using (var gl = new GlCompany())
            {
                gl.Account("38.00.000", "Ταμείο");
                gl.Account("70.00.000", "Πωλήσεις");
                gl.Entry(1, new DateTime(2024, 3, 10), "38.00.000", 124m, 0m, "70.00.000", 0m, 124m);
                gl.Entry(2, new DateTime(2024, 3, 12), "38.00.000", 0m, 24m, "70.00.000", 24m, 0m);

                // Year trial balance: 38 has Χρέωση 124, Πίστωση 24 -> Χρεωστικό υπόλοιπο 100.
                string text = run(gl, report("IsozygioReport", gl.Db, true));
                Assert.Contains("Ισοζύγιο Χρήσης", text);
                string cash = Array.Find(text.Split('\n'), l => l.StartsWith("38.00.000"));
                Assert.NotNull(cash);
                Assert.Matches(@"0[,.]00\s+0[,.]00\s+124[,.]00\s+24[,.]00\s+100[,.]00\s+0[,.]00$", cash.TrimEnd());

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
    }
}

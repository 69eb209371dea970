using System;
using System.IO;
using System.Text;
using EvriRio;
using EvriRio.Reports.Criteria;
using EvriRio.Reports.Executor;
using Em;
using Tests.Gl;
using Xunit;

namespace Tests.Em
{
    public class EmReportsTests
    {
        /// <summary>Many report classes are internal to Em; MainForm's menu makes them so.</summary>
        static ReportBase report(string name, params object[] args)
        {
            return (ReportBase)Activator.CreateInstance(typeof(EmDatabase).Assembly.GetType("Em." + name, true), args);
        }

        /// <summary>MainForm.RunReport with the criteria set and a text-file output.</summary>
        static string run(EmCompany em, ReportBase report, Action<BaseCriteria> setCriteria = null)
        {
            Dialogs.NoOpOpener();
            string file = Path.Combine(em.Folder.FilesPath, "report.txt");
            var exec = new Executor(report, em.Environment, em.Db.PresetCriteria, null);
            var criteria = exec.GetFifoCriteria();
            criteria.SetDefaultValues(); // as CriteriaForm shows them
            if (setCriteria != null) setCriteria(criteria);
            using (var dialogs = new Dialogs())
            {
                exec.Execute(criteria, new ReportOutputInfo { Type = ReportOutputType.TextFile, Filename = file, FileEncoding = Encoding.UTF8 });
                Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));
            }
            return File.ReadAllText(file);
        }

        /// <summary>A sale saved and posted as SaleForm.insertBg does it.</summary>
        static void sale(EmCompany em, int no, DateTime date, string item, decimal qty, decimal price)
        {
            var sale = (SaleRec)em.Db.Sales.Create();
            sale.ClearLines();
            sale.InvCode = "ΤΙΜ";
            sale.InvSeira = 1;
            sale.InvNo = no;
            sale.InvDate = date;
            sale.CustNo = "Π001";
            var line = (SaleLineRec)em.Db.SaleLines.Create();
            line.Item = item;
            line.Descrip = item;
            line.TaxCode = "1";
            line.Qty = qty;
            line.Price = price;
            line.ApXvros = "01";
            sale.Lines.Add(line);
            sale.Recalculate();
            sale.Insert();
            sale.InsertLines();
            sale.Post(true);
        }

        [Fact]
        public void EM24_EM27_SalesJournalAndStockBalancesGoToATextFile()
        {
            using (var em = new EmCompany())
            {
                em.Param(em.Db.Artabl.SaleTypes, "ΤΙΜ", "Τιμολόγιο", null, null, null, null, null, "+ N N", "+ N N", "+ N");
                em.Param(em.Db.Artabl.SaleJournals, "ΗΠ", "Ημερολόγιο τιμολογίων", "ΤΙΜ");
                em.Item("A1", "Βίδα γαλβανιζέ", 2.5m);
                em.Person(true, "Π001", "Πελάτης Α");
                sale(em, 1, new DateTime(2024, 4, 2), "A1", 4, 2.5m);
                sale(em, 2, new DateTime(2024, 4, 9), "A1", 2, 5m);

                string text = run(em, report("JournalSalesPurchases", true, em.Db), c =>
                {
                    c["Journal"] = "ΗΠ";
                    c["DateValue1"] = c["DateFrom"] = new DateTime(2024, 4, 1);
                    c["DateValue2"] = c["DateTo"] = new DateTime(2024, 4, 30);
                });
                Assert.Contains("Ημερολόγιο τιμολογίων από 01-04-24 εως 30-04-24", text);
                Assert.Contains("ΤΙΜ Α-2", text);
                Assert.Matches(@"Γενικά Σύνολα\s+20[,.]00\s+4[,.]80\s+0[,.]00\s+0[,.]00\s+24[,.]80", text);

                text = run(em, report("ItemsYpoloipaReport", em.Db));
                Assert.Contains("Υπόλοιπα Αποθήκης χώρου 01", text);
                Assert.Matches(@"A1\s+Βίδα γαλβανιζέ\s+01\s+-6\s", text);
            }
        }
        /// <summary>
        /// EM-9 printing (ALL-13): a saved sale printed through its type's laser print form, as
        /// SaleForm.print does it (Print, then MarkAsPrinted), on the CUPS PDF printer, which was
        /// never described in Βοηθητικά › Εκτυπωτές; the page carries the sale's macros. Without
        /// that printer the test returns at once.
        /// </summary>
        [Fact]
        public void EM9_SaleIsPrintedThroughItsPrintForm()
        {
            if (!CupsPdf.Installed)
                return;
            string config = System.Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            using (var em = new EmCompany())
            try
            {
                // Local settings of their own, where no printer is described.
                System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", em.Folder.FilesPath);
                var pars = new string[10];
                pars[5] = "+ N N"; pars[6] = "+ N N"; pars[7] = "+ N";
                pars[9] = "ΦΤ1  1PDF"; // form ΦΤ1, 1 copy, printer PDF
                em.Param(em.Db.Artabl.SaleTypes, "ΤΙΜ", "Τιμολόγιο", pars);
                var form = new global::EvriRio.PrintForms.PrintForm();
                form.SetDefaultNewValues();
                var canvas = new global::EvriRio.PrintForms.Laser.Canvas { Location = new System.Drawing.PointF(0, 0), Size = new System.Drawing.SizeF(200, 50) };
                canvas.Children.Add(new global::EvriRio.PrintForms.Laser.Element { Text = "@minvno", Location = new System.Drawing.PointF(10, 10), Size = new System.Drawing.SizeF(60, 10) });
                form.Plates[0].Children.Add(canvas);
                var ft = new FastText();
                form.ToFastText(ft);
                var rec = (PrintFormRec)em.Environment.RootTables.PrintForms.Create();
                rec.Prefix = "PVL";
                rec.Code = "ΦΤ1";
                rec.Title = "Τιμολόγιο";
                rec.Content = ft.Serialize();
                rec.Insert();
                em.Item("A1", "Βίδα", 2.5m);
                em.Person(true, "Π001", "Πελάτης Α");
                sale(em, 4711, new DateTime(2024, 4, 2), "A1", 4, 2.5m);

                DateTime since = DateTime.Now.AddSeconds(-1);
                var saved = em.Db.Sales.LoadRec("ΤΙΜ", 1, 4711);
                Assert.True(saved.Print(false));
                Assert.Contains("4711", CupsPdf.Printed(since, "4711"));
                saved.MarkAsPrinted();
                Assert.Equal(1, em.Db.Sales.LoadRec("ΤΙΜ", 1, 4711).PrnFlag);
            }
            finally { System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config); }
        }
    }
}

/*
 * Tests that run Em's reports and printing end to end against a throwaway company built by
 * EmCompany. Helpers build and post sales, create a report class by name through reflection, and
 * run it through an Executor into a UTF-8 text file whose contents come back as a string. The run
 * fails if any dialog was recorded. Each fact sets up parameter tables, an item and a customer,
 * posts sales, then checks the report text or the printed output with regular expressions. The two
 * printing facts redirect XDG_CONFIG_HOME for their duration and return early when their CUPS
 * printer or queue is absent.
 */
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
        internal static ReportBase report(string name, params object[] args)
        {
            // GetType is called with throwOnError true, so a misspelled name throws instead of
            // yielding null. Activator picks the constructor that fits args, for example (true,
            // em.Db) for JournalSalesPurchases. The cast fails if the type is not a ReportBase.
            return (ReportBase)Activator.CreateInstance(typeof(EmDatabase).Assembly.GetType("Em." + name, true), args);
        }

        /// <summary>MainForm.RunReport with the criteria set and a text-file output.</summary>
        internal static string run(EmCompany em, ReportBase report, Action<BaseCriteria> setCriteria = null)
        {
            Dialogs.NoOpOpener();
            // Every run writes to the same report.txt under the company's files folder, so a test
            // that runs two reports reads only the latest one.
            string file = Path.Combine(em.Folder.FilesPath, "report.txt");
            var exec = new Executor(report, em.Environment, em.Db.PresetCriteria, null);
            var criteria = exec.GetFifoCriteria();
            // Defaults come first so that setCriteria only has to set the fields a test cares
            // about; its values override the defaults rather than being overwritten by them.
            criteria.SetDefaultValues(); // as CriteriaForm shows them
            if (setCriteria != null) setCriteria(criteria);
            using (var dialogs = new Dialogs())
            {
                exec.Execute(criteria, new ReportOutputInfo { Type = ReportOutputType.TextFile, Filename = file, FileEncoding = Encoding.UTF8 });
                // The failure message joins the recorded dialogs with newlines, so an unexpected
                // prompt shows up in the test output.
                Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));
            }
            // The file is read only after Execute has returned and the Dialogs scope has closed.
            return File.ReadAllText(file);
        }

        /// <summary>The purchase ΤΙΑ 1/7 of 1-3-2024 from Π100, 10 of A1 at 1.00, saved and posted as PurchForm does it.</summary>
        internal static void purchase(EmCompany em)
        {
            var purch = (PurchRec)em.Db.Purchases.Create();
            purch.ClearLines();
            purch.InvCode = "ΤΙΑ"; purch.InvSeira = 1; purch.InvNo = 7;
            purch.InvDate = new DateTime(2024, 3, 1);
            purch.VendNo = "Π100";
            EmJobsTests.addLine(purch, em.Db.PurchaseLines, "A1", 10, 1m);
            ((PurchLineRec)purch.RelatedModelList("Lines")[0]).Recalculate(0m); // as PurchForm's line cells do
            purch.Recalculate();
            // The header is inserted before its lines, and posting comes last.
            purch.Insert(); purch.InsertLines(); purch.Post(true);
        }

        /// <summary>A sale saved and posted as SaleForm.insertBg does it.</summary>
        internal static void sale(EmCompany em, int no, DateTime date, string item, decimal qty, decimal price, string terms = "")
        {
            var sale = (SaleRec)em.Db.Sales.Create();
            sale.ClearLines();
            // The default empty string leaves the sale without payment terms, which the CSV bridge
            // test relies on for its second document.
            sale.PayTerms = terms;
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
            // Space "01" is the one that reports print back, as in "χώρου 01" and the "\t01\t" CSV
            // field.
            line.ApXvros = "01";
            sale.Lines.Add(line);
            // Totals are computed before Insert so the stored record carries them.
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
                // The two sales are 4 × 2.5 = 10.00 and 2 × 5 = 10.00, giving the 20.00 net total
                // checked below.
                sale(em, 1, new DateTime(2024, 4, 2), "A1", 4, 2.5m);
                sale(em, 2, new DateTime(2024, 4, 9), "A1", 2, 5m);

                string text = run(em, report("JournalSalesPurchases", true, em.Db), c =>
                {
                    c["Journal"] = "ΗΠ";
                    // The chained assignment gives DateValue1 and DateFrom the same date.
                    c["DateValue1"] = c["DateFrom"] = new DateTime(2024, 4, 1);
                    c["DateValue2"] = c["DateTo"] = new DateTime(2024, 4, 30);
                });
                Assert.Contains("Ημερολόγιο τιμολογίων από 01-04-24 εως 30-04-24", text);
                // Series 1 is printed as the letter Α, just as PoSeira 2 prints as Β in the
                // raw-job test.
                Assert.Contains("ΤΙΜ Α-2", text);
                // [,.] accepts either decimal separator, so the check does not depend on culture.
                // Net 20.00 plus 4.80 tax gives the 24.80 total.
                Assert.Matches(@"Γενικά Σύνολα\s+20[,.]00\s+4[,.]80\s+0[,.]00\s+0[,.]00\s+24[,.]80", text);

                text = run(em, report("ItemsYpoloipaReport", em.Db));
                Assert.Contains("Υπόλοιπα Αποθήκης χώρου 01", text);
                // No stock was purchased, so selling 4 + 2 from space 01 leaves -6.
                Assert.Matches(@"A1\s+Βίδα γαλβανιζέ\s+01\s+-6\s", text);
            }
        }

        [Fact]
        public void EM24_BranchJournalGoesToATextFileWithItsFourSections()
        {
            using (var em = new EmCompany())
            {
                em.Param(em.Db.Artabl.SaleTypes, "ΤΙΜ", "Τιμολόγιο", null, null, null, null, null, "+ N N", "+ N N", "+ N");
                em.Param(em.Db.Artabl.SaleJournals, "ΗΠ", "Ημερολόγιο τιμολογίων", "ΤΙΜ");
                em.Param(em.Db.Artabl.PurchJournals, "ΗΑ", "Ημερολόγιο αγορών", "ΤΙΑ");
                em.Param(em.Db.Artabl.IncomeTypes, "ΑΠ", "Απόδειξη είσπραξης", "+ N");
                em.Param(em.Db.Artabl.IncomeJournals, "ΗΕ", "Ημερολόγιο εισπράξεων", "ΑΠ");
                em.Param(em.Db.Artabl.PaymentJournals, "ΗΛ", "Ημερολόγιο πληρωμών", "ΑΠΛ");
                em.Item("A1", "Βίδα γαλβανιζέ", 2.5m);
                em.Person(true, "Π001", "Πελάτης Α");
                sale(em, 1, new DateTime(2024, 4, 2), "A1", 4, 2.5m);
                // The receipt is only inserted and not posted, yet its 40.00 appears in the
                // journal's receipts total.
                var income = (IncomeRec)em.Db.Incomes.Create();
                income.InvCode = "ΑΠ";
                income.InvNo = 1;
                income.InvDate = new DateTime(2024, 4, 2);
                income.PersonCode = "Π001";
                income.CashAmount = income.TotalAmount = 40m;
                income.Insert();

                string text = run(em, report("JournalYpokatast", em.Db), c =>
                {
                    c["Sales"] = "ΗΠ"; c["Purchases"] = "ΗΑ"; c["Incomes"] = "ΗΕ"; c["Payments"] = "ΗΛ";
                    // The one date, 2-4-2024, is the date of both the sale and the receipt.
                    c["Date"] = new DateTime(2024, 4, 2);
                });
                // (?s) lets . cross line breaks, so the four section headings must appear in this
                // order, followed by the receipts total.
                Assert.Matches(@"(?s)Πωλήσεις.*ΤΙΜ Α-1.*Αγορές.*Εισπράξεις.*Πληρωμές.*Σύνολο εισπράξεων\s+40[,.]00", text);
            }
        }

        [Fact]
        public void EM26_CsvBridgeFileHoldsDocumentsWithAndWithoutPaymentTerms()
        {
            using (var em = new EmCompany())
            {
                em.Param(em.Db.Artabl.SaleTypes, "ΤΙΜ", "Τιμολόγιο", null, null, null, null, null, "+ N N", "+ N N", "+ N");
                em.Param(em.Db.Artabl.SaleJournals, "ΗΠ", "Ημερολόγιο τιμολογίων", "ΤΙΜ");
                em.Param(em.Db.Artabl.PaymentTerms, "ΜΕ", "Μετρητοίς", "Ν");
                em.Item("A1", "Βίδα γαλβανιζέ", 2.5m);
                em.Person(true, "Π001", "Πελάτης Α");
                // The first sale carries terms ΜΕ, whose parameter is "Ν", and the second has
                // none. This gives the two cash modes checked below.
                sale(em, 1, new DateTime(2024, 4, 2), "A1", 4, 2.5m, "ΜΕ");
                sale(em, 2, new DateTime(2024, 4, 9), "A1", 2, 5m);

                // Γέφυρα CSV › Δημιουργία αρχείου: the bridge lines, as MainForm.CSVExportData runs it.
                string text = run(em, report("JournalCSV", true, em.Db, Path.Combine(em.Folder.FilesPath, "temp.txt"), 1), c =>
                {
                    c["Journal"] = "ΗΠ";
                    c["DateValue1"] = c["DateFrom"] = new DateTime(2024, 4, 1);
                    c["DateValue2"] = c["DateTo"] = new DateTime(2024, 4, 30);
                });
                // date, branch, VAT no., type, series, number, cash mode ("1" for terms Ν, else "2")
                Assert.Contains("02/04/2024\t01\t\t0ΤΙ\t1\t1\t1\t", text);
                Assert.Contains("09/04/2024\t01\t\t0ΤΙ\t1\t2\t2\t", text);
            }
        }

        /// <summary>
        /// EM-9 printing (ALL-13): a saved sale printed through its type's laser print form, as
        /// SaleForm.print does it (Print, then MarkAsPrinted), on the CUPS PDF printer, which was
        /// never described in Βοηθητικά › Εκτυπωτές; each of the landscape form's two plates carries
        /// the sale's macros, right-aligned in their box, on a landscape page, neither turned.
        /// Without that printer the test returns at once.
        /// </summary>
        [Fact]
        public void EM9_SaleIsPrintedThroughItsPrintForm()
        {
            // When no CUPS PDF printer is installed, the test passes without checking anything.
            if (!CupsPdf.Installed)
                return;
            // The value is kept so the finally block can restore it.
            string config = System.Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // The try is the body of the using, so the variable is restored before the company is
            // disposed.
            using (var em = new EmCompany())
            try
            {
                // Local settings of their own, where no printer is described.
                System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", em.Folder.FilesPath);
                // Positions 5 to 7 match the values that the other tests pass positionally after
                // five nulls. Unset positions stay null.
                var pars = new string[10];
                pars[5] = "+ N N"; pars[6] = "+ N N"; pars[7] = "+ N";
                pars[9] = "ΦΤ1  1PDF"; // form ΦΤ1, 1 copy, printer PDF
                em.Param(em.Db.Artabl.SaleTypes, "ΤΙΜ", "Τιμολόγιο", pars);
                var form = new global::EvriRio.PrintForms.PrintForm();
                form.SetDefaultNewValues();
                form.Landscape = true;
                // The loop indexes plates 0 and 1, so it relies on SetDefaultNewValues having
                // created the first plate.
                form.Plates.Add(new global::EvriRio.PrintForms.Laser.Plate());
                for (int i = 0; i < 2; i++)
                {
                    var canvas = new global::EvriRio.PrintForms.Laser.Canvas { Location = new System.Drawing.PointF(0, 0), Size = new System.Drawing.SizeF(200, 50) };
                    // The macro box is right-aligned inside its canvas on each plate.
                    canvas.Children.Add(new global::EvriRio.PrintForms.Laser.Element { Text = "@minvno", Location = new System.Drawing.PointF(10, 10), Size = new System.Drawing.SizeF(60, 10), Alignment = System.Drawing.ContentAlignment.MiddleRight });
                    form.Plates[i].Children.Add(canvas);
                }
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
                // Invoice number 4711 is the text Printed searches for, which separates this job
                // from others.
                sale(em, 4711, new DateTime(2024, 4, 2), "A1", 4, 2.5m);

                // Going back one second keeps a job that starts within the same second as this
                // line.
                DateTime since = DateTime.Now.AddSeconds(-1);
                var saved = em.Db.Sales.LoadRec("ΤΙΜ", 1, 4711);
                Assert.True(saved.Print(false));
                Assert.Contains("4711", CupsPdf.Printed(since, "4711", out string pdf));
                // pdfinfo reports size and rotation only for pages 1 and 2. ReadToEnd below waits
                // for its output to finish.
                var pdfinfo = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("pdfinfo", "-f 1 -l 2 \"" + pdf + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
                // A width of 841 over a height of 595 means landscape, and rot 0 means the page
                // was not turned. Both pages must match.
                Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(pdfinfo.StandardOutput.ReadToEnd(), @"size:\s+841 x 595 pts.*\n.*rot:\s+0\n").Count);
                saved.MarkAsPrinted();
                // The flag is read from a freshly loaded record, so what is checked is the stored
                // value.
                Assert.Equal(1, em.Db.Sales.LoadRec("ΤΙΜ", 1, 4711).PrnFlag);
            }
            finally { System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config); }
        }

        /// <summary>
        /// ALL-13, the text path: a saved sale printed through its type's text print form on a
        /// printer described as dot-matrix, the CUPS raw queue "RAW" that .ci/run keeps stopped, so
        /// the job stays in the spool: it holds the form's text in code page 737 (RawPrinter through
        /// stubs/winspool), each line ending in CR LF as on Windows, and the newest job is the
        /// test's own. Without that queue the test returns at once.
        /// </summary>
        [Fact]
        public void ALL13_SaleIsPrintedThroughATextFormAsARawJob()
        {
            // When no queue named RAW is installed, the test passes without checking anything.
            if (Array.IndexOf(PrinterManager.GetInstalledPrintersNames(), "RAW") < 0)
                return;
            string config = System.Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            using (var em = new EmCompany())
            try
            {
                // The printer settings saved below go to the test's own folder, not to the user's
                // configuration.
                System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", em.Folder.FilesPath);
                var printers = PrinterManager.LoadPrintersInfos();
                // The RAW queue is marked dot-matrix before the sale type names it as the printer.
                Array.Find(printers, p => p.PrinterName == "RAW").IsDotMatrix = true;
                PrinterManager.SavePrintersInfos(printers);
                var pars = new string[10];
                pars[5] = "+ N N"; pars[6] = "+ N N"; pars[7] = "+ N";
                pars[9] = "ΦΤ2  1RAW";
                em.Param(em.Db.Artabl.SaleTypes, "ΤΙΜ", "Τιμολόγιο", pars);
                var rec = (PrintFormRec)em.Environment.RootTables.PrintForms.Create();
                rec.Prefix = "PVL";
                rec.Code = "ΦΤ2";
                rec.Title = "Τιμολόγιο";
                // The text form's content is the plain line below, with macros in it.
                rec.IsDos = true;
                rec.Content = "ΤΙΜΟΛΟΓΙΟ @minvno ΑΠΟ @mpocode @mposeirastr @mponum";
                rec.Insert();
                em.Item("A1", "Βίδα", 2.5m);
                em.Person(true, "Π001", "Πελάτης Α");
                sale(em, 4712, new DateTime(2024, 4, 2), "A1", 4, 2.5m);

                var printedSale = em.Db.Sales.LoadRec("ΤΙΜ", 1, 4712);
                // These values are set only in memory. Print uses them without the record being
                // saved again.
                printedSale.PoCode = "ΠΡΠ"; printedSale.PoSeira = 2; printedSale.PoNum = 35; // the order it came from
                Assert.True(printedSale.Print(false));
                string printed = rawJob();
                // " +" allows the padding after each value, and series 2 prints as Β.
                Assert.Matches("ΤΙΜΟΛΟΓΙΟ 4712 +ΑΠΟ ΠΡΠ +Β +35\r\n", printed); // each value padded to its macro's width
                // The negative lookbehind fails on any line feed that is not preceded by a
                // carriage return.
                Assert.DoesNotMatch("(?<!\r)\n", printed);
            }
            finally { System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config); }
        }

        /// <summary>The text of the newest job in the stopped raw queue "RAW" (code page 737); the queue is emptied.</summary>
        internal static string rawJob()
        {
            var lpstat = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("lpstat", "-o RAW") { UseShellExecute = false, RedirectStandardOutput = true });
            // With no job listed, an empty string comes back, and the caller's match then fails.
            string printed = "";
            foreach (System.Text.RegularExpressions.Match job in System.Text.RegularExpressions.Regex.Matches(lpstat.StandardOutput.ReadToEnd(), @"^RAW-(\d+)", System.Text.RegularExpressions.RegexOptions.Multiline))
                printed = File.ReadAllText(string.Format("/var/spool/cups/d{0:00000}-001", int.Parse(job.Groups[1].Value)), Encoding.GetEncoding(737));
            // Every job in RAW is cancelled, and the wait lets the next test start with an empty
            // queue.
            System.Diagnostics.Process.Start("cancel", "-a RAW").WaitForExit();
            return printed;
        }
    }
}

/*
 * Runs Em's journal reports and three cheque reports against a fresh EmCompany and checks their
 * text output with regular expressions. Each test inserts the parameter records a journal needs,
 * meaning the document types and the journal naming them, plus the people and items. It then makes
 * documents through forms hosted by EmJobsTests or by inserting and posting records directly. The
 * journal helper runs the report through run from EmReportsTests, with the journal code, all of
 * 2024 and named flags set. Patterns use [.,] so amounts match either decimal separator.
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
using static Tests.Em.EmReportsTests;

namespace Tests.Em
{
    /// <summary>
    /// EM-24 and EM-26: the journals of Em's Ημερολόγια menu (MainForm.prepareMenuEntries), each
    /// built as its menu entry builds it and run by MainForm.RunReport to a text file.
    /// </summary>
    public class JournalsTests
    {
        /// <summary>The journal chosen, the dates set to the whole of 2024, and the flags given.</summary>
        static string journal(EmCompany em, string journal, ReportBase report, params string[] flags)
        {
            // Both the DateValue keys and the DateFrom/DateTo keys get the same bounds. Each flag
            // passed is set to true, and flags not named are left untouched.
            return run(em, report, c =>
            {
                c["Journal"] = journal;
                c["DateValue1"] = c["DateFrom"] = new DateTime(2024, 1, 1);
                c["DateValue2"] = c["DateTo"] = new DateTime(2024, 12, 31);
                foreach (string flag in flags) c[flag] = true;
            });
        }

        /// <summary>
        /// Income type ΑΠ feeds journal ΗΕ and payment type ΑΠΛ feeds ΗΛ. One document of each is
        /// saved through IncomePaymentForm, and each journal must show only its own.
        /// </summary>
        [Fact]
        public void EM24_IncomesAndPaymentsJournals()
        {
            using (var em = new EmCompany())
            using (var main = EmJobsTests.host())
            using (var dialogs = new Dialogs())
            {
                em.Param(em.Db.Artabl.IncomeTypes, "ΑΠ", "Απόδειξη είσπραξης", "+ N");
                em.Param(em.Db.Artabl.PaymentTypes, "ΑΠΛ", "Απόδειξη πληρωμής", "+ N");
                em.Param(em.Db.Artabl.IncomeJournals, "ΗΕ", "Ημερολόγιο εισπράξεων", "ΑΠ");
                em.Param(em.Db.Artabl.PaymentJournals, "ΗΛ", "Ημερολόγιο πληρωμών", "ΑΠΛ");
                em.Person(true, "Π001", "Πελάτης Α");
                em.Person(false, "Π100", "Προμηθευτής Β");
                // The loop runs the form twice. true makes the ΑΠ document for Π001, 40 in cash,
                // on 2 April; false makes the ΑΠΛ document for Π100, 25, on 5 April.
                foreach (bool isIncome in new[] { true, false })
                {
                    var form = EmJobsTests.open(main, new IncomePaymentForm(em.Db, isIncome));
                    var doc = (IncomePaymentBaseRec)EmJobsTests.newDocument(form, isIncome ? "ΑΠ" : "ΑΠΛ", isIncome ? 1 : 3, new DateTime(2024, 4, isIncome ? 2 : 5));
                    doc.PersonCode = isIncome ? "Π001" : "Π100";
                    doc.CashAmount = isIncome ? 40m : 25m;
                    EmJobsTests.commit(form);
                }
                // Dialogs.Seen must be empty; the message joins its entries so a failure shows
                // what appeared.
                Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));

                // TotalsPerPerson adds the customer totals line. The single 40.00 receipt makes
                // both that line and the grand totals 40.00, with 0.00 in the middle column.
                string text = journal(em, "ΗΕ", report("JournalIncomesPayments", true, em.Db), "TotalsPerPerson");
                Assert.Contains("Ημερολόγιο εισπράξεων από 01-01-24 εως 31-12-24", text);
                Assert.Matches(@"ΑΠ Α-1\s+02-04-24 Π001\s+40[.,]00\s+0[.,]00\s+40[.,]00", text);
                Assert.Matches(@"Σύνολα πελάτη Π001 Πελάτης Α\s+40[.,]00", text);
                Assert.Matches(@"Γενικά Σύνολα\s+40[.,]00\s+0[.,]00\s+40[.,]00", text);

                // Run with false and no flags. ΑΠ Α-1 being absent shows the journal keeps to the
                // payment type it names.
                text = journal(em, "ΗΛ", report("JournalIncomesPayments", false, em.Db));
                Assert.Matches(@"ΑΠΛ Α-3\s+05-04-24 Π100\s+25[.,]00\s+0[.,]00\s+25[.,]00", text);
                Assert.DoesNotContain("ΑΠ Α-1", text);
            }
        }

        /// <summary>
        /// Five journals, each tied to one document type, are checked against a purchase, a sale
        /// and one correction, transfer and production document made through their forms.
        /// </summary>
        [Fact]
        public void EM24_CorrectionsImportsExportsTransfersAndProductionJournals()
        {
            using (var em = new EmCompany())
            using (var main = EmJobsTests.host())
            using (var dialogs = new Dialogs())
            {
                em.Param(em.Db.Artabl.SaleTypes, "ΤΙΜ", "Τιμολόγιο", null, null, null, null, null, "+ N N", "+ N N", "+ N");
                em.Param(em.Db.Artabl.PurchTypes, "ΤΙΑ", "Τιμολόγιο αγοράς", null, null, null, null, null, "+ N N", "+ N N", "+ N");
                em.Param(em.Db.Artabl.CorrectionTypes, "ΑΚ", "Ακατάλληλα", "", "O + N N");
                em.Param(em.Db.Artabl.Warehouses, "02", "Υποκατάστημα");
                em.Param(em.Db.Artabl.DiakinisiTypes, "ΔΑ", "Δελτίο διακίνησης", "", "O + N N", "I + N N");
                em.Param(em.Db.Artabl.ParagogiTypes, "ΔΠ", "Δελτίο παραγωγής", "", "I + N N", "O + N N");
                em.Param(em.Db.Artabl.CorrectionJournals, "ΗΔ", "Ημερολόγιο διορθώσεων", "ΑΚ");
                em.Param(em.Db.Artabl.ImportJournals, "ΗΙ", "Ημερολόγιο εισαγωγών", "ΤΙΑ");
                em.Param(em.Db.Artabl.ExportJournals, "ΗΞ", "Ημερολόγιο εξαγωγών", "ΤΙΜ");
                em.Param(em.Db.Artabl.DiakinisiJournals, "ΗΚ", "Ημερολόγιο διακινήσεων", "ΔΑ");
                em.Param(em.Db.Artabl.ParagogiJournals, "ΗΡ", "Ημερολόγιο παραγωγής", "ΔΠ");
                em.Item("A1", "Αλεύρι", 2.5m);
                em.Item("P1", "Ψωμί");
                em.Person(true, "Π001", "Πελάτης Α");
                em.Person(false, "Π100", "Προμηθευτής Β");
                // Recipe Σ1 makes 2 of P1 from 3 of A1. ClearLines empties the line list before
                // the one ingredient is added, and the header is inserted before its lines.
                var recipe = (RecipeRec)em.Db.Recipes.Create();
                recipe.CookNo = "Σ1"; recipe.Descrip = "Ψωμί χωριάτικο"; recipe.Item = "P1"; recipe.Qty = 2;
                var ingredient = (RecipeLineRec)em.Db.RecipeLines.Create();
                ingredient.Item = "A1"; ingredient.Descr = "Αλεύρι"; ingredient["QTY"] = 3m;
                recipe.ClearLines();
                recipe.Lines.Add(ingredient);
                recipe.Insert();
                recipe.InsertLines();

                // A purchase of 10 at 1.00 and a sale of 4 at 2.50 (imports and exports), then
                // the forms: 3 unfit at 2.00 out, 2 at 1.50 moved to 02, bread from recipe Σ1.
                EmReportsTests.purchase(em);
                sale(em, 1, new DateTime(2024, 4, 2), "A1", 4, 2.5m);
                StatefulModelForm form = EmJobsTests.open(main, new CorrectionForm(em.Db));
                // 3 × 2.00 gives the 6.00 line value that the correction journal later shows
                // negated.
                EmJobsTests.stockLine(EmJobsTests.newDocument(form, "ΑΚ", 1, new DateTime(2024, 6, 1)), em.Db.CorrectionLines, "A1", 3, 2m);
                EmJobsTests.commit(form);
                form = EmJobsTests.open(main, new DiakinisiForm(em.Db));
                var diak = (DiakinisiRec)EmJobsTests.newDocument(form, "ΔΑ", 1, new DateTime(2024, 6, 2));
                // Source 01 and DiakApXvros 02, with one line of 2 × 1.50 = 3.00.
                diak.ApXvros = "01";
                diak.DiakApXvros = "02";
                EmJobsTests.stockLine(diak, em.Db.DiakinisiLines, "A1", 2, 1.5m);
                EmJobsTests.commit(form);
                form = EmJobsTests.open(main, new ParagogiForm(em.Db));
                EmJobsTests.newDocument(form, "ΔΠ", 1, new DateTime(2024, 6, 3));
                // No lines are added here; typing the recipe code into COOKNO is what makes P1 and
                // its A1 ingredient appear in the production journal.
                EmJobsTests.type(form, "COOKNO", "Σ1");
                EmJobsTests.commit(form);
                Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));

                // An outbound correction counts against the journal's totals.
                string text = journal(em, "ΗΔ", report("JournalCorrections", em.Db), "ShowTxnsLines");
                Assert.Contains("Ημερολόγιο διορθώσεων από 01-01-24 εως 31-12-24", text);
                Assert.Matches(@"ΑΚ Α-1\s+01-06-24\s+-6[.,]00", text);
                Assert.Matches(@"A1\s+3[.,]000\s+2\s+0[.,]00\s+6[.,]00", text);
                Assert.Matches(@"Γενικά Σύνολα\s+-6[.,]00", text);

                // The purchase from EmReportsTests.purchase is 10 × 1.00 = 10.00. TotalsPerItem
                // adds an A1 totals line with the same quantity and value.
                text = journal(em, "ΗΙ", report("JournalImportsExports", true, em.Db), "TotalsPerItem");
                Assert.Matches(@"ΤΙΑ 7\s+01-03-24 A1\s+A1\s+10[.,]0000\s+1[.,]00\s+10[.,]00", text);
                Assert.Matches(@"Σύνολα είδους A1\s+10[.,]0000\s+10[.,]00", text);
                // The exports journal shows the sale, 4 × 2.50 = 10.00, and no ΤΙΑ document.
                text = journal(em, "ΗΞ", report("JournalImportsExports", false, em.Db));
                Assert.Matches(@"ΤΙΜ 1\s+02-04-24 A1\s+A1\s+4[.,]0000\s+2[.,]50\s+10[.,]00", text);
                Assert.DoesNotContain("ΤΙΑ", text);

                // TotalsPerWarehouse groups by the destination 02, so the 3.00 shows on the
                // document row and in that warehouse's totals.
                text = journal(em, "ΗΚ", report("JournalDiakinisi", em.Db), "TotalsPerWarehouse");
                Assert.Matches(@"ΔΑ Α-1\s+02-06-24 02\s+Υποκατάστημα\s+3[.,]00", text);
                Assert.Matches(@"Σύνολα χώρου\s+02 Υποκατάστημα\s+3[.,]00", text);

                // With both flags, the document row, its A1 ingredient line at 3.000 and a total
                // under recipe Σ1 all appear.
                text = journal(em, "ΗΡ", report("JournalParagogi", em.Db), "ShowTxnsLines", "TotalsPerRecipe");
                Assert.Matches(@"ΔΠ Α-1\s+03-06-24 P1\s+Ψωμί\s+4[.,]50", text);
                Assert.Matches(@"A1\s+Αλεύρι\s+3[.,]000", text);
                Assert.Matches(@"Σύνολα συνταγής\s+Σ1 Ψωμί χωριάτικο\s+4[.,]50", text);
                // A recipe range that leaves Σ1 out leaves its document out.
                text = run(em, report("JournalParagogi", em.Db), c =>
                {
                    c["Journal"] = "ΗΡ";
                    c["DateValue1"] = c["DateFrom"] = new DateTime(2024, 1, 1);
                    c["DateValue2"] = c["DateTo"] = new DateTime(2024, 12, 31);
                    c["RecipeOperator"] = "IsEqual";
                    c["RecipeValue1"] = "Σ2";
                });
                Assert.DoesNotContain("ΔΠ Α-1", text);
            }
        }

        /// <summary>
        /// Covers cheque transactions and economic transactions, then three reports selected by
        /// cheque expiry rather than by document date.
        /// </summary>
        [Fact]
        public void EM24_ReceivableTransactionsEconomicTransactionsListMaturityAndCashflow()
        {
            using (var em = new EmCompany())
            {
                // A customer's cheque (type Ε: receivable) comes in with a receipt into the
                // portfolio and is deposited to account Λ01; both statuses count as in hands, in
                // the maturity list and pending. A deposit of 150 in cash too.
                em.Param(em.Db.Artabl.AxiogrTypes, "ΕΠ", "Επιταγή πελάτη", "Ε");
                em.Param(em.Db.Artabl.AxiogrStatuses, "ΧΑ", "Χαρτοφυλάκιο", "N   NN");
                em.Param(em.Db.Artabl.AxiogrStatuses, "ΚΤ", "Κατατεθειμένη", "N   NN");
                em.Param(em.Db.Artabl.Banks, "ΠΕ", "Πειραιώς");
                em.Param(em.Db.Artabl.IncomeTypes, "ΑΠ", "Απόδειξη είσπραξης", "+ N", "", "", "", "", "ΧΑ  ΧΑ");
                em.Param(em.Db.Artabl.AxiogrTxnTypes, "ΚΑΞ", "Κατάθεση αξιογράφων", "", "", "ΚΤ  ΚΤ", "", "", "", "Χ + N");
                em.Param(em.Db.Artabl.AxiogrTxnJournals, "ΗΑΞ", "Ημερολόγιο αξιογράφων", "ΚΑΞ");
                em.Param(em.Db.Artabl.EcoTxnTypes, "ΚΑ", "Κατάθεση", "Χ + N");
                em.Param(em.Db.Artabl.EcoTxnJournals, "ΗΟ", "Ημερολόγιο οικονομικών", "ΚΑ");
                em.Person(true, "Π001", "Πελάτης Α");
                var account = (AccountRec)em.Db.Accounts.Create();
                account.AccountNo = "Λ01";
                account.Company = "Τράπεζα Πειραιώς";
                account.Insert();
                // The cheque is inserted on its own first, so each document below can build its
                // line from the stored record by AxId.
                var cheque = (AxiogrRec)em.Db.Axiogrs.Create();
                cheque.TypeCode = "ΕΠ"; cheque.TypeDescr = "Επιταγή πελάτη";
                cheque.BankCode = "ΠΕ"; cheque.BankDescr = "Πειραιώς";
                cheque.Number = "1234567"; cheque.Amount = 300m; cheque.Expiration = new DateTime(2024, 7, 15);
                cheque.IssuerName = "Εκδότης Α";
                cheque.Insert();
                var income = (IncomeRec)em.Db.Incomes.Create();
                var txn = (AxiogrTxnRec)em.Db.AxiogrTxns.Create();
                income.ClearLines();
                income.InvCode = "ΑΠ"; income.InvSeira = 1; income.InvNo = 1; income.InvDate = new DateTime(2024, 4, 2);
                income.CashDescription = "Απόδειξη είσπραξης"; income.PersonCode = "Π001"; income.Company = "Πελάτης Α";
                income.AxiogrAmount = income.TotalAmount = 300m;
                txn.ClearLines();
                txn.InvCode = "ΚΑΞ"; txn.InvSeira = 1; txn.InvNo = 1; txn.InvDate = new DateTime(2024, 5, 10);
                txn.InvCodeDescr = "Κατάθεση αξιογράφων"; txn.AccountNo = "Λ01"; txn.Company = "Τράπεζα Πειραιώς"; txn.InvoiceAmount = 300m;
                // Income first, then the deposit. Each gets one line built from the cheque
                // reloaded by AxId, is inserted with its lines and posted. The list report then
                // shows the cheque as Κατατεθειμένη, the status the deposit's type names.
                foreach (TransactionMasterRec doc in new TransactionMasterRec[] { income, txn })
                {
                    var line = (AxiogrLineRec)em.Db.AxiogrLines.Create();
                    em.Db.AxiogrLines.AxiogrRecToLineModel(line, em.Db.Axiogrs.LoadRec(cheque.AxId), null);
                    doc.RelatedModelList("Lines").Add(line);
                    doc.Insert(); doc.InsertLines(); doc.Post(true);
                }
                // This economic transaction has no lines and no cheque; 150.00 to Λ01 is inserted
                // and posted on its own.
                var eco = (EcoTransactionRec)em.Db.EcoTxns.Create();
                eco.InvCode = "ΚΑ"; eco.InvSeira = 1; eco.InvNo = 1; eco.InvDate = new DateTime(2024, 5, 11);
                eco.AccountNo = "Λ01"; eco.Company = "Τράπεζα Πειραιώς"; eco.Amount = 150m;
                eco.Insert(); eco.Post(true);

                // ShowAxiogrLines prints the cheque under the deposit, and TotalsPerAccount totals
                // 300.00 under Λ01.
                string text = journal(em, "ΗΑΞ", report("JournalAxiogrTxns", em.Db), "ShowAxiogrLines", "TotalsPerAccount");
                Assert.Matches(@"ΚΑΞ Α-1\s+10-05-24 Λ01\s+Τράπεζα Πειραιώς\s+300[.,]00", text);
                Assert.Matches(@"Επιταγή πελάτη\s+Πειραιώς\s+1234567\s+300[.,]00 15-07-24", text);
                Assert.Matches(@"Σύνολα λογαριασμού Λ01\s+300[.,]00", text);

                text = journal(em, "ΗΟ", report("JournalEconomicTxns", em.Db));
                Assert.Matches(@"ΚΑ Α-1\s+11-05-24 Λ01\s+Τράπεζα Πειραιώς\s+150[.,]00", text);
                Assert.DoesNotContain("ΚΑΞ", text);

                // Αξιόγραφα, Ληξιάριο and Cashflow by expiry in 2024.
                Action<BaseCriteria> expiring = c =>
                {
                    c["ExpirationDateValue1"] = c["ExpirationDateFrom"] = new DateTime(2024, 1, 1);
                    c["ExpirationDateValue2"] = c["ExpirationDateTo"] = new DateTime(2024, 12, 31);
                };
                // ShowTxns lists the receipt and the deposit under the cheque, and totals are
                // grouped by status ΚΤ.
                text = run(em, report("AxiogrListReport", em.Db), c => { expiring(c); c["ShowTxns"] = true; });
                Assert.Matches(@"Πειραιώς\s+1234567\s+15-07-24 Πελάτης Α\s+Κατατεθειμένη\s+300[.,]00", text);
                Assert.Matches(@"02-04-24 Απόδειξη είσπραξης\s+Πελάτης Α", text);
                Assert.Matches(@"10-05-24 Κατάθεση αξιογράφων\s+Τράπεζα Πειραιώς", text);
                Assert.Matches(@"Σύνολα κατάστασης ΚΤ Κατατεθειμένη\s+300[.,]00", text);

                // Ληξιάριο and Cashflow take only the expiry step; for the one cheque their grand
                // totals read 300.00, 0.00, 300.00.
                text = run(em, report("AxiogrLixiarioReport", em.Db), expiring);
                Assert.Matches(@"ΠΕ Πειραιώς", text);
                Assert.Matches(@"1234567\s+15-07-24\s+300[.,]00\s+300[.,]00 Εκδότης Α\s+Πελάτης Α", text);
                Assert.Matches(@"Γενικά Σύνολα\s+300[.,]00\s+0[.,]00\s+300[.,]00", text);

                text = run(em, report("AxiogrCashflowReport", em.Db), expiring);
                Assert.Matches(@"15-07-24 Πειραιώς\s+1234567\s+300[.,]00\s+300[.,]00 Εκδότης Α", text);
                Assert.Matches(@"Γενικά Σύνολα\s+300[.,]00\s+0[.,]00\s+300[.,]00", text);
            }
        }

        /// <summary>
        /// A work note of 2 × 2.50 = 5.00 on tax code 1, which EmCompany registers at 24%, totals
        /// 5.00 + 1.20 = 6.20.
        /// </summary>
        [Fact]
        public void EM24_WorkNotesJournal()
        {
            using (var em = new EmCompany())
            {
                em.Param(em.Db.Artabl.WorkNoteTypes, "ΔΕ", "Δελτίο εργασίας");
                em.Param(em.Db.Artabl.WorkNoteJournals, "ΗΔΕ", "Ημερολόγιο δελτίων", "ΔΕ");
                em.Param(em.Db.Artabl.Technicians, "Τ1", "Τεχνικός Ένα");
                em.Item("A1", "Βίδα γαλβανιζέ", 2.5m);
                em.Person(true, "Π001", "Πελάτης Α");
                var note = (WorkNoteRec)em.Db.WorkNotes.Create();
                note.ClearLines();
                note.InvCode = "ΔΕ"; note.InvSeira = 1; note.InvNo = 1; note.InvDate = new DateTime(2024, 5, 20);
                // Technician Τ1 is what the journal's totals are grouped by.
                note.CustNo = "Π001"; note.Company = "Πελάτης Α"; note.Technician = "Τ1";
                var line = (WorkNoteItemRec)em.Db.WorkNoteItems.Create();
                line["ITEM"] = "A1"; line["TAXCODE"] = "1"; line["QTY"] = 2m; line["PRICE"] = 2.5m;
                note.RelatedModelList("Lines").Add(line);
                note.Recalculate(); // as WorkNoteForm does before saving
                note.Insert();
                note.InsertLines();

                string text = journal(em, "ΗΔΕ", report("JournalWorkNotes", em.Db), "ShowTxnsLines");
                Assert.Contains("Ημερολόγιο δελτίων από 01-01-24 εως 31-12-24", text);
                Assert.Matches(@"ΔΕ Α-1\s+20-05-24 Πελάτης Α\s+Τ1\s+Ναι\s+6[.,]20", text);
                Assert.Matches(@"A1\s+2\s+2[.,]50\s+0[.,]00\s+5[.,]00", text);
                Assert.Matches(@"Σύνολα τεχνικού Τ1 Τεχνικός Ένα\s+6[.,]20", text);
                Assert.Matches(@"Γενικά Σύνολα\s+6[.,]20", text);
            }
        }

        /// <summary>
        /// Bridge verification journals for sales and purchases, then a CSV bridge file written by
        /// one JournalCSV run and read back by another.
        /// </summary>
        [Fact]
        public void EM26_BridgeVerificationJournalsAndTheCsvBridgeSavedFile()
        {
            using (var em = new EmCompany())
            {
                em.Param(em.Db.Artabl.FpaCategories, "01", "ΦΠΑ 24%", "24"); // slot 1's rate, as the CSV bridge reads it
                em.Param(em.Db.Artabl.SaleTypes, "ΤΙΜ", "Τιμολόγιο", null, null, null, null, null, "+ N N", "+ N N", "+ N");
                em.Param(em.Db.Artabl.PurchTypes, "ΤΙΑ", "Τιμολόγιο αγοράς", null, null, null, null, null, "+ N N", "+ N N", "+ N");
                em.Param(em.Db.Artabl.SaleJournals, "ΗΠ", "Ημερολόγιο τιμολογίων", "ΤΙΜ");
                em.Param(em.Db.Artabl.PurchJournals, "ΗΑ", "Ημερολόγιο αγορών", "ΤΙΑ");
                em.Item("A1", "Βίδα γαλβανιζέ", 2.5m);
                em.Person(true, "Π001", "Πελάτης Α");
                em.Person(false, "Π100", "Προμηθευτής Β");
                EmReportsTests.purchase(em);
                sale(em, 1, new DateTime(2024, 4, 2), "A1", 4, 2.5m);

                string text = journal(em, "ΗΠ", report("JournalForBridgeVerification", true, em.Db));
                Assert.Contains("Ημερολόγιο τιμολογίων Ελέγχου Γέφυρας από 01-01-24 εως 31-12-24", text);
                // The sale, 4 × 2.50 = 10.00, plus 24% VAT of 2.40 gives 12.40. The ΗΑ journal
                // below shows the same three amounts for the purchase of 10 × 1.00.
                Assert.Matches(@"ΤΙΜ Α-1\s+02-04-24 Π001\s+10[.,]00\s+2[.,]40\s+12[.,]40", text);
                Assert.Matches(@"Εμπορικά σύνολα\s+Σύνολο\s+10[.,]00\s+2[.,]40\s+12[.,]40", text);
                text = journal(em, "ΗΑ", report("JournalForBridgeVerification", false, em.Db));
                Assert.Matches(@"ΤΙΑ Α-7\s+01-03-24 Π100\s+10[.,]00\s+2[.,]40\s+12[.,]40", text);
                Assert.DoesNotContain("ΤΙΜ", text);

                // Δημιουργία αρχείου (MainForm.CSVExportData) writes the lines to the file the
                // user names; Εμφάνιση αρχείου (CSVShowSavedData, RunReportShowSavedData) reads
                // that file back, with the report's own criteria, in columns.
                string saved = Path.Combine(em.Folder.FilesPath, "ΗΠ.txt");
                // The first JournalCSV run gets 1 as its last argument and temp.txt as its file.
                // It goes through the journal helper, and its text output is written to ΗΠ.txt as
                // the saved file.
                File.WriteAllText(saved, journal(em, "ΗΠ", report("JournalCSV", true, em.Db, Path.Combine(em.Folder.FilesPath, "temp.txt"), 1)));
                // The second report gets 2 and the saved file's path, so it reads ΗΠ.txt back.
                var shown = (ReportBase)report("JournalCSV", true, em.Db, saved, 2);
                string output = Path.Combine(em.Folder.FilesPath, "shown.txt");
                using (var dialogs = new Dialogs())
                {
                    // Runs straight through Executor with the report's own new criteria, with no
                    // journal or dates set, writing UTF-8 text to shown.txt inside its own Dialogs
                    // scope.
                    new Executor(shown, em.Environment, em.Db.PresetCriteria, null).Execute(shown.CreateCriteria(),
                        new ReportOutputInfo { Type = ReportOutputType.TextFile, Filename = output, FileEncoding = Encoding.UTF8 });
                    Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));
                }
                text = File.ReadAllText(output);
                // The read-back row carries the sale's date, category code 01 added above, the
                // 24.00 rate, the 10.00 net amount and 2.40 VAT.
                Assert.Matches(@"02/04/2024 01\s+0ΤΙ 1\s+1\s+2\s+2\s+24[.,]00\s+10[.,]00\s+2[.,]40", text);
                // Reading the saved file back leaves it in place.
                Assert.True(File.Exists(saved));
            }
        }
    }
}

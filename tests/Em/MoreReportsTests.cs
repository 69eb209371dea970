/*
 * Runs Em jobs the way the main window's menu runs them. Internal form classes are built by
 * reflection and shown in a host window, where Dialogs answers each message. The forms are then
 * committed, and the tests check the stored records. Reports go through the run and report helpers
 * of EmReportsTests and are checked by matching their text. company() builds the shared starting
 * data: parameters, two items, a customer, a vendor, one purchase and one sale. Each test adds its
 * own records on top of that data.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports.Criteria;
using Em;
using Tests.Gl;
using Xunit;
using static Tests.Em.EmReportsTests;

namespace Tests.Em
{
    /// <summary>More of Em's jobs (JOBS.md EM-19..EM-37), as MainForm's menu entries run them.</summary>
    public class MoreReportsTests
    {
        /// <summary>Items, a customer and a vendor, a purchase of 10 A1 at 1.00 and a sale of 4 at 2.50.</summary>
        internal static EmCompany company()
        {
            // The returned company is disposed by each test's using block.
            var em = new EmCompany();
            // Wholesale, stock and customer/vendor postings; the last flag of the first two puts
            // the document on the customer's history and on the item cards.
            em.Param(em.Db.Artabl.SaleTypes, "ΤΙΜ", "Τιμολόγιο", null, null, null, null, null, "+ N N N", "+ N N N", "+ N");
            // The purchase type has the same parameter layout as the sale type above it.
            em.Param(em.Db.Artabl.PurchTypes, "ΤΙΑ", "Τιμολόγιο αγοράς", null, null, null, null, null, "+ N N", "+ N N N", "+ N");
            // The third argument is the item's price. A1 at 2.5 and B2 at 1 are the starting
            // prices that the markup test raises.
            em.Item("A1", "Βίδα γαλβανιζέ", 2.5m);
            em.Item("B2", "Παξιμάδι", 1m);
            // The flag chooses customer (true) or vendor (false). The codes given here are the
            // ones the documents below refer to.
            em.Person(true, "Π001", "Πελάτης Α");
            em.Person(false, "Π100", "Προμηθευτής Β");
            EmReportsTests.purchase(em);
            // Sale number 1: 4 pieces of A1 at 2.5, for 10 before any charges. Most figures in the
            // reports below come from this sale.
            sale(em, 1, new DateTime(2024, 4, 2), "A1", 4, 2.5m);
            return em;
        }

        /// <summary>An Em class that is internal, built as MainForm builds it.</summary>
        static object make(string name, params object[] args)
        {
            // Passing true to GetType throws when no class of that name exists. The args must
            // match one of the class's constructors.
            return Activator.CreateInstance(typeof(EmDatabase).Assembly.GetType("Em." + name, true), args);
        }

        /// <summary>MainForm.openQuarofenForm, then the window's Shown event (its first questions).</summary>
        static QuarofenForm shown(Form main, object form)
        {
            // DoEvents runs the queued Shown handler, so the form's first questions are answered
            // before the caller continues.
            EmJobsTests.open(main, (QuarofenForm)form);
            Application.DoEvents();
            return (QuarofenForm)form;
        }

        /// <summary>The date range of the criteria set to the whole of 2024.</summary>
        static void dates(BaseCriteria c)
        {
            // Both key pairs get the same dates, so a report sees the same range whichever keys it
            // reads.
            c["DateValue1"] = c["DateFrom"] = new DateTime(2024, 1, 1);
            c["DateValue2"] = c["DateTo"] = new DateTime(2024, 12, 31);
        }

        [Fact]
        public void EM19_MarkupRaisesAPriceByAPercent()
        {
            using (var em = company())
            using (var main = EmJobsTests.host())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                // Sort by code (the first choice), the whole range; price 1 raised by 10%.
                var form = shown(main, make("MarkupForm", em.Db));
                // Operation 1 with number 10 gives 2.5 × 1.10 = 2.75 for A1 and 1 × 1.10 = 1.1 for
                // B2, which the asserts below check.
                var answers = (IModel)form.BoundModel;
                answers["PRICE-1-OPERATION"] = 1;
                answers["PRICE-1-NUMBER"] = 10m;
                form.PerformCommit();
                // Two messages are answered with OK during the commit.
                Assert.Equal(2, dialogs.Seen.Count);
                Assert.Equal(2.75m, em.Db.Items.LoadRec("A1").Price);
                Assert.Equal(1.1m, em.Db.Items.LoadRec("B2").Price);
            }
        }

        [Fact]
        public void EM20_BatchPrintingMarksTheDocumentsPrinted()
        {
            using (var em = company())
            using (var main = EmJobsTests.host())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                // The form is limited to the sales domain, so only the one sale counts towards
                // printing.
                var form = shown(main, make("PrintInvoicesForm", em.Db, TransactionDomain.Sales));
                form.PerformCommit();
                Assert.Contains("Να εκτυπωθούν 1 παραστατικά;", string.Join("\n", dialogs.Seen));
                // After printing, the sale's PrnFlag reads 1.
                Assert.Equal(1, em.Db.Sales.LoadRec("ΤΙΜ", 1, 1).PrnFlag);
            }
        }

        [Fact]
        public void EM21_PickListListsTheLinesOfEachDocument()
        {
            using (var em = company())
            {
                // The pick list is run for sales only, so the purchase type ΤΙΑ never appears in
                // it.
                string text = run(em, report("PickListReport", em.Db, TransactionDomain.Sales));
                Assert.Matches(@"ΤΙΜ Α-1\s+02-04-24 Π001", text);
                // The line number, the item code twice and the quantity 4 with three decimals,
                // using either decimal separator.
                Assert.Matches(@"01\s+A1\s+A1\s+4[.,]000", text);
                Assert.DoesNotContain("ΤΙΑ", text);
            }
        }

        [Fact]
        public void EM22_ClosingPendingsClosesTheMarkedDocument()
        {
            using (var em = company())
            using (var main = EmJobsTests.host())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                // Sales, by number; F10 lists them, the user marks the first, F10 saves.
                var form = shown(main, make("ClosePendingsForm", em.Db));
                // The first commit fills the rows list, and the second one further down saves what
                // was changed in it.
                form.PerformCommit();
                var rows = ((IModel)form.BoundModel).RelatedModelList("rows");
                Assert.Single(rows);
                // The only row gets IS-CLOSED set to "N" before the save. After that the sale's
                // EKREMEI field reads 1.
                rows[0]["IS-CLOSED"] = "N";
                form.PerformCommit();
                Assert.Equal(1m, Cv.ToDecimal(em.Db.Sales.LoadRec("ΤΙΜ", 1, 1)["EKREMEI"]));
            }
        }

        /// <summary>
        /// Reads a public property by name through reflection. A missing property makes GetProperty
        /// return null, and the call then throws.
        /// </summary>
        static object get(object o, string property) { return o.GetType().GetProperty(property).GetValue(o); }

        [Fact]
        public void EM25_IntrastatShowsWritesAndReadsBackTheMonth()
        {
            using (var em = company())
            using (var main = EmJobsTests.host())
            using (var dialogs = new Dialogs())
            {
                // This second customer carries a VAT number and a country, which the Intrastat
                // entry and file below carry over.
                var cust = em.Person(true, "Π002", "Kunde GmbH");
                cust.Afm = "123456789";
                cust.Country = "DE";
                cust.Update();
                var item = em.Db.Items.LoadRec("A1");
                // The item's weight of 2 is multiplied by the quantity, because WeightFromItems is
                // set below.
                item.IntrastatCode = "73181500";
                item.Weight = 2m;
                item.Update();
                var sale = (SaleRec)em.Db.Sales.Create();
                // ClearLines runs before the line is added, so the new sale holds only that one
                // line.
                sale.ClearLines();
                sale.InvCode = "ΤΙΜ"; sale.InvSeira = 1; sale.InvNo = 2;
                sale.InvDate = sale.IntrastatDate = new DateTime(2024, 4, 9);
                sale.IntrastatTxnType = "11";
                sale.IntrastatTransferType = "3";
                sale.CustNo = "Π002";
                EmJobsTests.addLine(sale, em.Db.SaleLines, "A1", 6, 5m);
                // Recalculate runs before Insert so the header is stored with its totals, and
                // InsertLines follows once the header exists.
                sale.Recalculate();
                sale.Insert();
                sale.InsertLines();

                // Εμφάνιση δεδομένων: departures of April 2024, weights from the items.
                var info = make("Intrastat.RuntimeInfo");
                info.GetType().GetProperty("Departures").SetValue(info, true);
                info.GetType().GetProperty("Month").SetValue(info, 4);
                info.GetType().GetProperty("Year").SetValue(info, 2024);
                info.GetType().GetProperty("WeightFromItems").SetValue(info, true);
                var gather = make("Intrastat.GatherStrategy", em.Db, info);
                // CreateDelegate binds GatherDataBackground on the gather object as a
                // DoWorkEventHandler. Quest.Progress runs it with info as its argument, and the
                // result lands in info's Entries.
                Quest.Progress("Συλλογή δεδομένων", (DoWorkEventHandler)Delegate.CreateDelegate(typeof(DoWorkEventHandler), gather, "GatherDataBackground"), info, main);
                string text = run(em, report("Intrastat.IntrastatReport", get(info, "Entries"), "Αποστολές Intrastat 4-2024"));
                // Weight 12 comes from 6 pieces × 2, and value 30 from 6 × 5. The row ends with
                // the document that produced it.
                Assert.Matches(@"123456789 Αποστολή\s+2024\s+4\s+1 DE\s+11\s+3\s+73181500\s+12\s+6\s+30\s+30\s+ΤΙΜ/Α-2γ", text);

                // Δημιουργία αρχείου, then Εμφάνιση αρχείου.
                string file = Path.Combine(em.Folder.FilesPath, "intrastat.txt");
                info.GetType().GetProperty("Filename").SetValue(info, file);
                Quest.Progress("Αποθήκευση αρχείου", (DoWorkEventHandler)Delegate.CreateDelegate(typeof(DoWorkEventHandler), info, "SaveToFileBackground"), info, main);
                // The saved file holds one fixed-width line with the same figures, left-padded
                // with zeros. Trim drops the trailing line break.
                Assert.Equal("123456789D20240400001DE113731815000000000000012000000000000600000000000300000000000030", File.ReadAllText(file).Trim());
                // A fresh RuntimeInfo knows only the file name. Loading it must rebuild the
                // entries on its own.
                var saved = make("Intrastat.RuntimeInfo");
                saved.GetType().GetProperty("Filename").SetValue(saved, file);
                Quest.Progress("Ανάγνωση αρχείου", (DoWorkEventHandler)Delegate.CreateDelegate(typeof(DoWorkEventHandler), saved, "LoadFromFileBackground"), saved, main);
                text = run(em, report("Intrastat.IntrastatReport", get(saved, "Entries"), "Περιεχόμενα intrastat.txt"));
                // The read-back row matches the shown one except that it has no document reference
                // at the end.
                Assert.Matches(@"123456789 Αποστολή\s+2024\s+4\s+1 DE\s+11\s+3\s+73181500\s+12\s+6\s+30\s+30", text);
                // None of the three background steps raised a message.
                Assert.Empty(dialogs.Seen);
            }
        }

        [Fact]
        public void EM27_StockPriceListCardGrossProfitSuggestedPurchasesAndLots()
        {
            using (var em = company())
            {
                // The price list lists both items.
                string text = run(em, report("ItemsTimokatalogoiReport", em.Db));
                Assert.Matches(@"A1\s+Βίδα γαλβανιζέ\s+0[.,]00\s+3\s+3", text);
                Assert.Matches(@"B2\s+Παξιμάδι", text);

                text = run(em, report("ItemsKartellesReport", em.Db), c => dates(c));
                // The purchase brings in 10 and leaves a balance of 10. The sale below takes out 4
                // and leaves 6.
                Assert.Matches(@"01-03-24 ΤΙΑ Α-7\s+Τιμολόγιο αγοράς\s+10\s+10\s+0\s+10\s", text);
                Assert.Matches(@"02-04-24 ΤΙΜ Α-1\s+Τιμολόγιο\s+4\s+10\s+4\s+6\s", text);
                // From April: the March purchase is carried in, into the grand totals too.
                text = run(em, report("ItemsKartellesReport", em.Db), c => { dates(c); c["DateValue1"] = c["DateFrom"] = new DateTime(2024, 4, 1); });
                Assert.Matches(@"Γενικά Σύνολα\s+0\s+0\s+4\s+10\s+4\s", text);

                text = run(em, report("ItemsMikroKerdosReport", em.Db));
                // Sales of 10 against a cost of 4 give a profit of 6, which is 6 / 10 = 60%.
                Assert.Matches(@"A1\s+Βίδα γαλβανιζέ\s+4\s+2\s+60[.,]00\s+6\s", text);
                Assert.Matches(@"Σύνολα\s+4\s+6\s", text);

                // Suggested purchases: B2 is at its order point of 5, 30 are ordered at cost 0.80.
                var b2 = em.Db.Items.LoadRec("B2");
                // B2 has no stock and sits at or below its order point of 5. An order of 30 at a
                // cost of 0.80 comes to 24, which is also the total.
                b2.OrderPoint = 5; b2.OrderQty = 30; b2.Cost = 0.8m;
                b2.Update();
                text = run(em, report("ItemsProteinomenesReport", em.Db));
                Assert.Matches(@"B2\s+Παξιμάδι\s+0\s+30\s+1\s+24\s", text);
                Assert.Matches(@"Σύνολα\s+24\s", text);
                // A1 still holds 6 and is left out of the suggested purchases.
                Assert.DoesNotContain("A1", text);

                // Lot balances leave out lots at zero unless asked (L001 holds 3 as posted).
                foreach (var lotId in new[] { "L001", "L002" })
                {
                    var lot = (ItemLotRec)em.Db.ItemLots.Create();
                    lot.Item = "A1"; lot.LotId = lotId;
                    // Only L001 is given an incoming quantity (3). L002 stays at zero, so the
                    // report leaves it out.
                    lot.YtdEisQty = lotId == "L001" ? 3 : 0;
                    lot.Insert();
                }
                text = run(em, report("ItemsLotsYpoloipaReport", em.Db));
                Assert.Matches(@"L001\s+3\s", text);
                Assert.DoesNotContain("L002", text);
            }
        }

        [Fact]
        public void EM29_CustomerBalancesLedgerCardAndPayDelay()
        {
            using (var em = company())
            {
                // Ισοζύγιο περιόδου offers today's month first; April holds the sale.
                string text = run(em, report("PersonsIsozygioReport", true, true, em.Db));
                // With no choice made, the title uses the current month by default.
                Assert.Contains("Ισοζύγιο Πελατών " + QuarofenUi.MonthsGenitive[DateTime.Today.Month - 1] + " 2024", text);
                // MonthIndex is zero-based, so "3" picks April, the month that holds the sale.
                text = run(em, report("PersonsIsozygioReport", true, true, em.Db), c => c["MonthIndex"] = "3");
                // The customer's only movement is the sale's total of 12.40, which appears both as
                // debit and as balance.
                Assert.Matches(@"Γενικά σύνολα\s+0[.,]00\s+12[.,]40\s+0[.,]00\s+12[.,]40", text);

                text = run(em, report("PersonsKartellesReport", true, false, em.Db), c => dates(c));
                Assert.Matches(@"02-04-24 ΤΙΜ Α-1\s+Τιμολόγιο\s+12[.,]40\s+12[.,]40\s+0[.,]00\s+12[.,]40", text);

                text = run(em, report("PersonsPayDelay", true, em.Db));
                Assert.Matches(@"02-04-24 ΤΙΜ Α-1\s+12[.,]40\s+12[.,]40\s+12[.,]40", text);
            }
        }

        [Fact]
        public void EM30_AccountIndexBalancesAndLedgerCard()
        {
            using (var em = company())
            {
                // Sets up the transaction type that the deposit below uses.
                em.Param(em.Db.Artabl.EcoTxnTypes, "ΚΑ", "Κατάθεση", "Χ + N");
                var account = (AccountRec)em.Db.Accounts.Create();
                account.AccountNo = "Λ01";
                account.Company = "Τράπεζα Πειραιώς";
                account.Insert();
                var txn = (EcoTransactionRec)em.Db.EcoTxns.Create();
                txn.InvCode = "ΚΑ"; txn.InvSeira = 1; txn.InvNo = 1;
                txn.InvDate = new DateTime(2024, 5, 10);
                txn.AccountNo = "Λ01";
                txn.Amount = 150m;
                txn.Insert();
                // Posting the deposit is what puts the 150 on the account's balances and card.
                txn.Post(true);

                string text = run(em, report("AccountsEvretiriaReport", em.Db));
                Assert.Contains("Λ01", text);
                Assert.Contains("Τράπεζα Πειραιώς", text);

                // With true, the trial balance offers the current month, which has no movement.
                // With false it gives totals that include the 150.
                text = run(em, report("AccountsIsozygioReport", true, em.Db));
                Assert.Contains("Ισοζύγιο " + QuarofenUi.MonthsGenitive[DateTime.Today.Month - 1] + " 2024", text);
                text = run(em, report("AccountsIsozygioReport", false, em.Db));
                Assert.Matches(@"Γενικά σύνολα\s+0[.,]00\s+150[.,]00\s+0[.,]00\s+150[.,]00", text);

                text = run(em, report("AccountsKartellesReport", em.Db), c => dates(c));
                Assert.Matches(@"10-05-24 ΚΑ Α-1\s+Κατάθεση\s+150[.,]00\s+150[.,]00\s+0[.,]00\s+150[.,]00", text);
            }
        }

        [Fact]
        public void EM37_OverviewsOfTheCompanySalesVatAndSalesmen()
        {
            using (var em = company())
            using (var main = EmJobsTests.host())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                // A 24% VAT category and a salesman with a 5% rate. The VAT and salesmen overviews
                // below use both.
                em.Param(em.Db.Artabl.FpaCategories, "01", "ΦΠΑ 24%", "24");
                em.Param(em.Db.Artabl.Salesmen, "Π1", "Πωλητής Ένα", "5");
                var sale = (SaleRec)em.Db.Sales.Create();
                sale.ClearLines();
                sale.InvCode = "ΤΙΜ"; sale.InvSeira = 1; sale.InvNo = 2;
                sale.InvDate = new DateTime(2024, 5, 3);
                sale.CustNo = "Π001";
                sale.SalesMan = "Π1";
                // 20 pieces of B2 at 1 make this second sale's 20.
                EmJobsTests.addLine(sale, em.Db.SaleLines, "B2", 20, 1m);
                sale.Recalculate();
                sale.Insert();
                sale.InsertLines();
                sale.Post(true);

                // Γενική εικόνα: sales 10 + 20, purchases 10, the cost of 4 A1 sold 4.
                var general = EmJobsTests.open(main, new GeneralImageForm(em.Db));
                var figures = (IModel)general.BoundModel;
                // Sales are 10 + 20 = 30 and purchases are 10. Values are compared as trimmed
                // text.
                Assert.Equal(new[] { "30", "10", "37" }, new[] { figures["ITEMS_SALES"], figures["ITEMS_PURCH"], figures["CUSTS_YPOL"] }.Select(f => Cv.ToString(f).Trim()));
                // The profit of 26 is the sales of 30 less the 4 that the sold A1 cost.
                Assert.Equal("26", Cv.ToString(figures["CMP_PROFI"]).Trim());

                // Εικόνα πωλήσεων: April and May of this year.
                var sales = shown(main, new SalesPurchasesImageForm(true, em.Db));
                var months = ((IModel)sales.BoundModel).RelatedModelList("Lines");
                // Row 3 is April, row 4 is May and row 12 is the total, giving 10 + 20 = 30.
                Assert.Equal(new[] { 10m, 20m, 30m }, new[] { months[3]["TY"], months[4]["TY"], months[12]["TY"] }.Select(Cv.ToDecimal));

                // Εικόνα ΦΠΑ: F10 recalculates over the dates the user gives.
                dialogs.Fill = f => { var m = f is QuarofenForm ? ((QuarofenForm)f).BoundModel as IModel : null; if (m != null && m.PropertyExists("from_date")) { m["from_date"] = new DateTime(2024, 1, 1); m["to_date"] = new DateTime(2024, 12, 31); } };
                var vat = shown(main, new VatImageForm(em.Db));
                // ProcessCmdKey is non-public, so F10 is sent through reflection, just as a key
                // press would reach the form.
                typeof(Control).GetMethod("ProcessCmdKey", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(vat, new object[] { new Message(), Keys.F10 });
                var vatLines = ((IModel)vat.BoundModel).RelatedModelList("Lines");
                // VAT on sales is 30 × 24% = 7.2 and VAT on purchases is 10 × 24% = 2.4. The
                // amount to pay is 7.2 − 2.4 = 4.8.
                Assert.Equal(new[] { 30m, 7.2m, 10m, 2.4m, 4.8m }, new[] { "KAP", "AFP", "KAA", "AFA", "GIVE" }.Select(k => Cv.ToDecimal(vatLines[0][k])));

                // Εικόνα πωλητών: May's turnover and its 5% commission.
                string text = run(em, report("SalesMenImageReport", em.Db));
                Assert.Matches(@"Πωλητής: Π1 Πωλητής Ένα \(5[.,]00%\)", text);
                // May's turnover is 20, and its commission is 20 × 5% = 1.00.
                Assert.Matches(@"Μάιος\s+20[.,]00\s+1[.,]00\s+0[.,]00\s+1[.,]00", text);
            }
        }

        /// <summary>A row of incoming entries, as WebServer's full sync writes it.</summary>
        static void incoming(EmCompany em, string classKey, string caption, string entryKey, string code, DateTime date, global::EvriRio.Record rec)
        {
            // Each row holds the record serialized as FastText, with OldEntityCode set to the
            // given code and NewEntityCode left empty.
            var row = (global::Em.ImportBridge.ImportBridgeRec)em.Db.ImportBridge.Create();
            row.ClassKey = classKey; row.ClassCaption = caption;
            row.EntryKey = row.EntryCaption = entryKey;
            row.Date = date;
            row.OldEntityCode = code;
            row.NewEntityCode = string.Empty;
            row.Content = rec.ToFastText().Serialize();
            row.Insert();
        }

        [Fact]
        public void EM35_IncomingEntriesAreImportedAndCleared()
        {
            using (var em = company())
            using (var main = EmJobsTests.host())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                // A new customer, and sale ΤΙΜ Α-1 sent again from the tablet with 6 pieces.
                var cust = (CustomerRec)em.Db.Customers.Create();
                // The customer is never inserted locally. It exists only as an incoming row until
                // the import runs.
                cust.CustNo = "Π009";
                cust.Company = "Νέος Πελάτης";
                incoming(em, "arcust", "Πελάτες", "Π009", "Π009", DateTime.Today, cust);
                var resent = em.Db.Sales.LoadRec("ΤΙΜ", 1, 1);
                resent.LoadLines();
                ((SaleLineRec)resent.RelatedModelList("Lines")[0]).Qty = 6;
                // The entry key is the sale code padded to 4 characters, then the series, then the
                // number padded to 8.
                incoming(em, "armast", "Πωλήσεις", "ΤΙΜ".PadRight(4) + " 1" + "1".PadLeft(8), "Π001", resent.InvDate, resent);

                // Popup: Εισαγωγή εμφανιζόμενων εγγραφών, confirmed, then the imported rows deleted.
                var form = EmJobsTests.open(main, new global::Em.ImportBridge.ImportBridgeForm(em.Db));
                var menu = new ContextMenu();
                // getPopupMenuItems is non-public and fills the menu that the form's popup would
                // show.
                typeof(QuarofenForm).GetMethod("getPopupMenuItems", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(form, new object[] { menu.MenuItems });
                menu.MenuItems.Cast<MenuItem>().First(m => m.Text == "Εισαγωγή εμφανιζόμενων εγγραφών").PerformClick();
                Assert.True(dialogs.Seen.Count == 2, string.Join("\n", dialogs.Seen));
                Assert.Equal("Νέος Πελάτης", em.Db.Customers.LoadRec("Π009").Company);
                // The resent sale replaces the stored one rather than adding a second.
                Assert.Equal(1, em.Db.Sales.Count(null));
                // The item's outgoing quantity follows the resent 6 instead of the original 4.
                Assert.Equal(6m, em.Db.Items.LoadRec("A1").YtdExQty);
                // The import deletes every imported row from the bridge table.
                Assert.Equal(0, em.Db.ImportBridge.Count(null));
            }
        }

        /// <summary>
        /// Ετικεττογράφος of items: every item comes in from the criteria, and a label form of one
        /// repeated canvas prints their descriptions on the CUPS PDF printer, which the user picks.
        /// Without that printer the test returns at once.
        /// </summary>
        [Fact]
        public void EM28_ItemLabelsArePrinted()
        {
            // Returns at once when the PDF printer is missing, so the test passes without
            // printing.
            if (!CupsPdf.Installed)
                return;
            using (var em = company())
            using (var main = EmJobsTests.host())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                var form = new global::EvriRio.PrintForms.PrintForm();
                form.SetDefaultNewValues();
                // A canvas 100 by 20 with vertical replication. Its one element prints the item's
                // description field.
                var canvas = new global::EvriRio.PrintForms.Laser.Canvas { Text = "Labels", Replication = global::EvriRio.PrintForms.Laser.Canvas.ReplicationType.Vertical, Location = new System.Drawing.PointF(0, 0), Size = new System.Drawing.SizeF(100, 20) };
                canvas.Children.Add(new global::EvriRio.PrintForms.Laser.Element { Text = "@descrip", Location = new System.Drawing.PointF(5, 5), Size = new System.Drawing.SizeF(80, 10) });
                form.Plates[0].Children.Add(canvas);
                var ft = new FastText();
                form.ToFastText(ft);
                // The label form is stored under prefix ITM and code ΕΤ1, which is the code typed
                // into the labels form below.
                var label = (PrintLabelRec)em.Environment.RootTables.PrintLabels.Create();
                label.Prefix = "ITM"; label.Code = "ΕΤ1"; label.Title = "Ετικέττα ραφιού";
                label.Content = ft.Serialize();
                label.Insert();
                // IndexOf returns −1 when no printer is named PDF. Fill then sets that row on the
                // printer choice grid.
                int pdf = Array.IndexOf(PrinterManager.GetInstalledPrintersNames(), "PDF");
                dialogs.Fill = f => { foreach (Control c in f.Controls) if (c is QuarofenGrid && f.Text == "Επιλογή εκτυπωτή") ((QuarofenGrid)c).CurrentRowNo = pdf; };

                var labels = shown(main, make("PrintLabelsForm", em.Db, LabelsDomain.Items));
                EmJobsTests.type(labels, "PrintFormCode", "ΕΤ1");
                // Starts one second back, so the PDF written by this commit is among those that
                // CupsPdf.Printed searches.
                DateTime since = DateTime.Now.AddSeconds(-1);
                labels.PerformCommit();
                // Two records, because both items fall within the criteria.
                Assert.Contains("Να εκτυπωθούν 2 εγγραφές;", string.Join("\n", dialogs.Seen));
                string printed = CupsPdf.Printed(since, "Παξιμάδι");
                // The extracted PDF text has no space inside the description.
                Assert.Contains("Βίδαγαλβανιζέ", printed);
                Assert.Contains("Παξιμάδι", printed);
            }
        }
    }
}

/*
 * Runs the main window's maintenance tools against a freshly installed company and checks the data
 * they leave behind. Each test builds its records straight through the database objects and closes
 * the database. It then calls each tool through the main window's private runRunnable or
 * doRecompGl, with a Dialogs helper answering every question. Finally it reopens the database to
 * assert on the results. grant links the current user to company 01 before any tool runs. The
 * ledger tests start from a GlCompany fixture instead and wrap its environment for the main
 * window.
 */
using System.Linq;
using System.Windows.Forms;
using EvriRio;
using Tests.Gl;
using Xunit;

namespace Tests.Management
{
    public class RunnablesTests
    {
        /// <summary>The user's access to company 01, as Management's users screen grants it.</summary>
        static void grant(RootDatabase root, string userName)
        {
            // The row only pairs the user name with the company id 01, the id of the company made
            // by newCompanyClicked and of every database the tests open.
            var right = (UserCmpRec)root.UserCmps.Create();
            right.UserName = userName;
            right.CompanyId = "01";
            right.Insert();
        }
        /// <summary>
        /// MA-11 through MainForm.runRunnable, every question answered: RecalculateYpoloipa sets the
        /// balances of an item and a customer from their opening and year totals; CopyPersons copies
        /// the Em customer and profession into the company's Εσοδα-Εξοδα.
        /// </summary>
        [Fact]
        public void RecalculatesBalancesAndCopiesPersons()
        {
            using (var ma = new Install())
            using (var main = Install.Main(ma.Environment))
            using (var dialogs = new Dialogs(DialogResult.OK) { Fill = Install.Typing("Α") })
            {
                // The new-company dialog is answered by typing Α. Fill is then cleared so the
                // tools' own questions are just confirmed with OK.
                Install.Call(ma.Companies(), "newCompanyClicked", (object)null);
                dialogs.Fill = null;
                grant(ma.Root, ma.Environment.User.UserName);
                var em = new global::Em.EmDatabase(new global::Em.EmEnvironment(ma.Environment), "01", Year.Current);
                em.OpenDatabase(false);
                var item = (global::Em.ItemRec)em.Items.Create();
                item["ITEM"] = "Ε1";
                // The opening in 10 and out 2, plus the year's in 5 and out 3, give the balance 10
                // − 2 + 5 − 3 = 10 asserted below.
                item.ApEisQty = 10; item.ApExQty = 2; item.YtdEisQty = 5; item.YtdExQty = 3;
                item.Insert();
                var cust = (global::Em.CustomerRec)em.Customers.Create();
                cust["CUSTNO"] = "001";
                cust["COMPANY"] = "Πελάτης Α";
                // Likewise the customer's balance comes to 500 − 200 + 1000 − 800 = 500.
                cust.ApXrevsh = 500; cust.ApPistvsh = 200; cust.YtdXr = 1000; cust.YtdPi = 800;
                cust.Insert();
                // The JOB row is the profession CopyPersons must carry over. The assert reads it
                // back from Sxtabl by the same PIN_CODE and PA_CODE key.
                var job = (global::Em.ArtablRec)em.Artabl.Create();
                job.PinCode = "JOB"; job.PaCode = "01"; job.PaDescr = "Έμπορος";
                job.Insert();
                // Closed before the tools run, so each tool opens the company's database on its
                // own.
                em.CloseDatabase();

                Install.Call(main, "runRunnable", Install.New("Runnables.RecalculateYpoloipa", ma.Environment));
                Install.Call(main, "runRunnable", Install.New("Runnables.CopyPersons", ma.Environment));

                // Any dialog text containing Σφάλμα counts as a reported error, so this checks
                // that both tools finished without one.
                Assert.DoesNotContain(dialogs.Seen, s => s.Contains("Σφάλμα"));
                em.OpenDatabase(false);
                Assert.Equal(10m, ((global::Em.ItemRec)em.Items.LoadRec("Ε1")).YpoloipoQty);
                Assert.Equal(500m, ((global::Em.CustomerRec)em.Customers.LoadRec("001")).Ypoloipo);
                em.CloseDatabase();
                // The copied customer and profession are read from the company's other database
                // for the same company id and year.
                var sx = new global::Sx.SxDatabase(new global::Sx.SxEnvironment(ma.Environment), "01", Year.Current);
                sx.OpenDatabase(false);
                Assert.Equal("Πελάτης Α", Cv.ToString(sx.Customers.LoadRec(new PrimaryKey("CUSTNO", "001"))["COMPANY"]));
                Assert.Equal("Έμπορος", sx.Sxtabl.LoadRec(new PrimaryKey { ["PIN_CODE"] = "JOB", ["PA_CODE"] = "01" })["PA_DESCR"]);
                sx.CloseDatabase();
            }
        }

        /// <summary>
        /// Εργαλεία → Recomp λογιστικής (MainForm.doRecompGl), every question answered: the
        /// account totals lost from a posted entry are rebuilt from the entries.
        /// </summary>
        [Fact]
        public void RecompOfTheLedgerRebuildsAccountTotals()
        {
            // Year.Current.ToInteger(true) gives the year number that both the fixture and the
            // entry dates use, so the entries fall in the year the totals are read for.
            using (var gl = new GlCompany(Year.Current.ToInteger(true)))
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                gl.Account("38.00.000", "Ταμείο");
                gl.Account("70.00.000", "Πωλήσεις");
                gl.Entry(1, new System.DateTime(Year.Current.ToInteger(true), 2, 1), "38.00.000", 10m, 0m, "70.00.000", 0m, 10m);
                // The year's credit of 38.00.000 after the first entry, asserted below to be 10,
                // is the value the recomp must rebuild.
                decimal before = gl.Db.Accounts.LoadRec("38.00.000").CreditGetYear(true);
                // An entry whose second account is missing is reported and not posted at all.
                gl.Account("54.00.000", "ΦΠΑ");
                gl.Entry(2, new System.DateTime(Year.Current.ToInteger(true), 2, 2), "38.00.000", 5m, 0m, "54.00.000", 0m, 5m);
                gl.Db.Accounts.LoadRec("54.00.000").Delete();
                // MassUpdate with an empty condition sets the listed total columns to zero on
                // every account, which the next assert confirms for the year's credit.
                gl.Db.Accounts.MassUpdate("credit2 = 0, debit2 = 0, credit3 = 0, debit3 = 0", string.Empty);
                Assert.Equal(0m, gl.Db.Accounts.LoadRec("38.00.000").CreditGetYear(true));
                var environment = new global::Em.EmEnvironment(gl.Environment);
                // The main window needs a user. UserSelection picks one from the root tables, and
                // grant then links that user to company 01.
                environment.User = QuarofenUi.UserSelection(environment.RootTables, null, UserRight.None, true);
                grant(environment.RootTables, environment.User.UserName);

                using (var main = Install.Main(environment))
                    Install.Call(main, "doRecompGl");

                Assert.Equal(10m, before);
                // Equal to before, 10 and not 15, so entry 2, whose account 54.00.000 was deleted,
                // added nothing.
                Assert.Equal(before, gl.Db.Accounts.LoadRec("38.00.000").CreditGetYear(true));
                // Seen keeps the text of every dialog shown, and one of them reports the recomp.
                Assert.Contains(dialogs.Seen, s => s.Contains("Recomp"));
            }
        }

        /// <summary>
        /// MA-11, the Εργαλεία runnables that take other paths, through MainForm.runRunnable on one
        /// company: MultiplyValues (asks the multiplier), ConvertTxnSeries (series 15 becomes 1),
        /// EnhmBarcodesInParast (item barcodes into the lines), SumArapoxTotals (warehouses into
        /// the item), TransferToBridge (its own options form; the sales into bridge.db) and
        /// FixArapoxRemainings (the item's surplus into its one warehouse).
        /// </summary>
        [Fact]
        public void MultipliesRenumbersSeriesCopiesBarcodesSumsWarehousesAndFillsTheBridge()
        {
            using (var ma = new Install())
            using (var main = Install.Main(ma.Environment))
            using (var dialogs = new Dialogs(DialogResult.OK) { Fill = Install.Typing("Α") })
            {
                // Unlike the first test, Fill keeps typing Α until it is replaced by the
                // multiplier below.
                Install.Call(ma.Companies(), "newCompanyClicked", (object)null);
                grant(ma.Root, ma.Environment.User.UserName);
                var em = new global::Em.EmDatabase(new global::Em.EmEnvironment(ma.Environment), "01", Year.Current);
                em.OpenDatabase(false);
                var type = (global::Em.ArtablRec)em.Artabl.Create();
                type.PinCode = "PVL"; type.PaCode = "ΤΔ"; type.PaDescr = "Τιμολόγιο"; type.PaParSet(8, "+ N"); // posts to the bridge
                type.Insert();
                var item = (global::Em.ItemRec)em.Items.Create();
                item["ITEM"] = "Ε1"; item["BARCODE"] = "520111"; item["PRICE"] = 10m;
                item.Insert();
                // The two warehouses each hold opening in 4 and year out 1, so the item's asserted
                // 8 and 2 are 4 + 4 and 1 + 1.
                foreach (var warehouse in new[] { "01", "02" })
                {
                    var storage = (global::Em.ItemStorageRec)em.ItemStorages.Create();
                    storage["ITEM"] = "Ε1"; storage["APXCODE"] = warehouse; storage.ApEisQty = 4; storage.YtdExQty = 1;
                    storage.Insert();
                }
                // Two sales with the same code and number, in series 15 and 1, each with one line
                // of 100. After ConvertTxnSeries, the asserts expect the lines' SEIRA values 1 and
                // 2.
                foreach (var seira in new[] { 15, 1 })
                {
                    var sale = (global::Em.SaleRec)em.Sales.Create();
                    sale.InvCode = "ΤΔ"; sale.InvSeira = seira; sale.InvNo = 1; sale.InvDate = System.DateTime.Today;
                    sale["Lines"] = new ModelList();
                    var line = (global::Em.SaleLineRec)em.SaleLines.Create();
                    line["ITEM"] = "Ε1"; line.Qty = 1; line.Price = 100; line.ExtPrice = 100; line.TaxCode = "1";
                    sale.RelatedModelList("Lines").Add(line);
                    sale.Insert();
                    // Insert stores the sale row first, and InsertLines then stores the lines held
                    // in its Lines list.
                    sale.InsertLines();
                }
                em.CloseDatabase();

                // The multiplier 2 is typed into MultiplyValues' question. It turns PRICE 10 into
                // 20 and each line's ExtPrice 100 into 200, as asserted below.
                dialogs.Fill = Install.Typing("2"); // the multiplier
                Install.Call(main, "runRunnable", Install.New("Runnables.MultiplyValues", ma.Environment));
                dialogs.Fill = null;
                // These four run with plain OK answers; TransferToBridge's own options form is
                // confirmed the same way.
                foreach (var name in new[] { "ConvertTxnSeries", "EnhmBarcodesInParast", "SumArapoxTotals", "TransferToBridge" })
                    Install.Call(main, "runRunnable", Install.New("Runnables." + name, ma.Environment));

                Assert.DoesNotContain(dialogs.Seen, s => s.Contains("Σφάλμα"));
                em.OpenDatabase(false);
                // Reloaded so the asserts read what the tools stored and not the record built
                // before them.
                item = em.Items.LoadRec("Ε1");
                Assert.Equal(20m, Cv.ToDecimal(item["PRICE"]));
                Assert.Equal(8m, item.ApEisQty);
                Assert.Equal(2m, item.YtdExQty);
                var lines = em.SaleLines.LoadMany(null, "SEIRA").Cast<global::Em.SaleLineRec>().ToList();
                Assert.Equal(new[] { 1, 2 }, lines.Select(l => Cv.ToInteger(l["SEIRA"])));
                Assert.All(lines, l => Assert.Equal(200m, l.ExtPrice));
                Assert.All(lines, l => Assert.Equal("520111", l["BARCODE"]));
                item.ApEisQty = 11m; // 3 more than its warehouses; FixArapoxRemainings puts them in the only one listed
                item.Update();
                // The XVR row lists warehouse 02, the only warehouse the last tool may put the
                // surplus in. Warehouse 02 holds 4, so 4 + 3 = 7 is expected.
                var xvr = (global::Em.ArtablRec)em.Artabl.Create();
                xvr.PinCode = "XVR"; xvr.PaCode = "02"; xvr.PaDescr = "Υποκατάστημα";
                xvr.Insert();
                em.CloseDatabase();
                Install.Call(main, "runRunnable", Install.New("Runnables.FixArapoxRemainings", ma.Environment));
                em.OpenDatabase(false);
                Assert.Equal(7m, ((global::Em.ItemStorageRec)em.ItemStorages.LoadMany("APXCODE = '02'")[0]).ApEisQty);
                em.CloseDatabase();
                var bridge = new BridgeManager(ma.Environment, "01", Year.Current);
                bridge.Database.OpenDatabase(false);
                // Two ΤΔ sales were posted, so two bridge rows are expected.
                Assert.Equal(2, bridge.Database.BridgeTable.Count(null));
                bridge.Database.CloseDatabase();
            }
        }
    

        /// <summary>
        /// MA-11, the ledger runnables through MainForm.runRunnable (dates answered with the whole
        /// year): FindSyggFromGlEntries makes the ΚΕΠΥΟ summary of the entry with one type-1
        /// customer; FindMyfDataGl2014 marks the entry with one customer (Α) and one wholesale
        /// sales account (Γ) as a wholesale sale of 100.
        /// </summary>
        [Fact]
        public void GuessesSummariesAndMyfDataFromLedgerEntries()
        {
            // One year fixes both the company and the entry dates, so tools answered with the
            // whole year see both entries.
            int year = Year.Current.ToInteger(true);
            using (var gl = new GlCompany(year))
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                // The third argument of Account is the code the tools match on. Entry 1 pairs the
                // first two accounts, and entry 2 pairs the last two.
                gl.Account("30.00.000", "Πελάτης Α", "1");
                gl.Account("70.00.000", "Πωλήσεις", "2");
                gl.Account("30.01.000", "Πελάτης Β", "Α");
                gl.Account("70.01.000", "Χονδρικές πωλήσεις", "Γ");
                gl.Entry(1, new System.DateTime(year, 2, 1), "30.00.000", 124m, 0m, "70.00.000", 0m, 124m);
                // Entry 2 debits 124 but credits only 100 to the sales account. That 100 is the
                // clean amount FindMyfDataGl2014 must record.
                gl.Entry(2, new System.DateTime(year, 2, 1), "30.01.000", 124m, 0m, "70.01.000", 0m, 100m);
                var environment = new global::Em.EmEnvironment(gl.Environment);
                environment.User = QuarofenUi.UserSelection(environment.RootTables, null, UserRight.None, true);
                grant(environment.RootTables, environment.User.UserName);

                using (var main = Install.Main(environment))
                {
                    // Both tools run on the same main window, the summary tool first.
                    Install.Call(main, "runRunnable", Install.New("Runnables.FindSyggFromGlEntries", environment));
                    Install.Call(main, "runRunnable", Install.New("Runnables.FindMyfDataGl2014", environment));
                }

                Assert.DoesNotContain(dialogs.Seen, s => s.Contains("Σφάλμα"));
                // Single asserts that exactly one summary was made, from entry 1, with the
                // customer account and the full 124.
                var sygg = gl.Db.Syggentrotikes.LoadMany(null).Cast<global::Gl.SyggRec>().Single();
                Assert.Equal("30.00.000", sygg.AccountCode);
                Assert.Equal(124m, sygg.Amount);
                // Entry 2's row with WINFLAG '1' is the one whose MYF fields the tool filled.
                var myf = gl.Db.Entries.LoadMany("RCOUNT = 2 AND WINFLAG = '1'")[0];
                Assert.Equal("N", myf["MYF_XONDR_PVL"]);
                Assert.Equal("Πελάτης Β", myf["MYF_COMPANY"]);
                Assert.Equal(100m, Cv.ToDecimal(myf["MYF_CLEAN_AMOUNT"]));
            }
        }

        /// <summary>
        /// MA-11, the other Εργαλεία runnables through MainForm.runRunnable on one company, their
        /// reports read from the memo they show: RecalculateTranPrices (the lines' VAT),
        /// UpdateKenaItemsTxns (the returnable item's line and sale totals), EnhmTotalFifoCost (4 in
        /// stock: 3 bought for 36, 1 at the opening 5), FixAxLineTxnId (the cheque's lines in date
        /// order), UndoMultipleArtablMigration (ΩΩ1 back to Ω1), FixArinvtArapoxMixedLangApografi
        /// (the Greek Δ1 warehouse row merged into D1), CheckMixedLanguage (the Latin A in ΚAΦΕ)
        /// and CheckUniqueRecords (two customers with no code).
        /// </summary>
        [Fact]
        public void RecalculatesLinesFifoAndChequesAndFixesCodes()
        {
            using (var ma = new Install())
            using (var main = Install.Main(ma.Environment))
            using (var dialogs = new Dialogs(DialogResult.OK) { Fill = Install.Typing("Α") })
            {
                Install.Call(ma.Companies(), "newCompanyClicked", (object)null);
                var memos = new System.Collections.Generic.List<string>();
                // From here on no dialog gets typed answers. Each dialog only adds its text boxes'
                // texts to memos, so the tools' reports can be searched afterwards.
                dialogs.Fill = f => memos.AddRange(f.Controls.OfType<TextBox>().Select(t => t.Text));
                grant(ma.Root, ma.Environment.User.UserName);
                var em = new global::Em.EmDatabase(new global::Em.EmEnvironment(ma.Environment), "01", Year.Current);
                em.OpenDatabase(false);
                // param inserts one Artabl row whose description equals its code. AGR rows set
                // their parameter at position 7 and all others at position 1.
                System.Action<string, string, string> param = (pin, code, par) =>
                {
                    var rec = (global::Em.ArtablRec)em.Artabl.Create();
                    rec.PinCode = pin; rec.PaCode = code; rec.PaDescr = code; rec.PaParSet(pin == "AGR" ? 7 : 1, par);
                    rec.Insert();
                };
                // Category 1 with 24 is added only if the install has not already made it, so its
                // key is not inserted twice.
                if (em.Artabl.FpaCategories.LoadRec("1") == null) param(em.Artabl.FpaCategories.Code, "1", "24");
                param("PVL", "ΤΔ", "");
                param("AGR", "ΤΑ", "+ N N"); // quantity and value in
                param("PVL", "ΩΩ1", "");
                foreach (var code in new[] { "Ε1", "Ε2", "D1" })
                {
                    var item = (global::Em.ItemRec)em.Items.Create();
                    item["ITEM"] = code;
                    if (code == "Ε1") item["ITEM_TYPE"] = "keno";
                    if (code == "Ε2") { item["APEISQTY"] = 1m; item["APEISAJ"] = 5m; item["YTDEISQTY"] = 3m; } // 4 in stock
                    item.Insert();
                }
                // D1 starts with 0 in warehouse 01 and Δ1 with 5. After the merge only D1's row
                // remains, holding the 5.
                foreach (var code in new[] { "D1", "Δ1" })
                {
                    var storage = (global::Em.ItemStorageRec)em.ItemStorages.Create();
                    storage["ITEM"] = code; storage["APXCODE"] = "01"; storage.ApEisQty = code == "D1" ? 0 : 5;
                    storage.Insert();
                }
                var sale = (global::Em.SaleRec)em.Sales.Create();
                sale.InvCode = "ΤΔ"; sale.InvSeira = 1; sale.InvNo = 1; sale.InvDate = System.DateTime.Today;
                sale["Lines"] = new ModelList();
                var line = (global::Em.SaleLineRec)em.SaleLines.Create();
                line["ITEM"] = "Ε1"; line.Qty = 1; line.Price = 100; line.ExtPrice = 100; line.TaxCode = "1";
                sale.RelatedModelList("Lines").Add(line);
                sale.Insert();
                sale.InsertLines();
                var purch = (global::Em.PurchRec)em.Purchases.Create();
                purch["INVCODE"] = "ΤΑ"; purch["SEIRA"] = 1; purch["INVNO"] = 1; purch["INVDTE"] = System.DateTime.Today;
                purch["Lines"] = new ModelList();
                var pline = (global::Em.PurchLineRec)em.PurchaseLines.Create();
                pline["ITEM"] = "Ε2"; pline.Qty = 3; pline.Price = 12; pline.ExtPrice = 36; pline.TaxCode = "1";
                purch.RelatedModelList("Lines").Add(pline);
                purch.Insert();
                purch.InsertLines();
                var cheque = (global::EvriRio.Record)em.Axiogrs.Create();
                cheque["AX_ID"] = 1;
                cheque.Insert();
                foreach (var no in new[] { 1, 2 }) // the later line holds the first TXN_ID
                {
                    var ax = (global::Em.AxiogrLineRec)em.AxiogrLines.Create();
                    ax.AxId = 1; ax.InvNo = no; ax.TxnId = no; ax.InvDate = new System.DateTime(Year.Current.ToInteger(true), 2, 3 - no);
                    ax.Insert();
                }
                var cust = (global::EvriRio.Record)em.Customers.Create();
                // The A here is Latin. CheckMixedLanguage reports one case and rewrites the name
                // with the Greek letter, as the last asserts show.
                cust["CUSTNO"] = "001"; cust["COMPANY"] = "ΚAΦΕ";
                cust.Insert();
                em.CloseDatabase();

                // These seven run before the customers without a code exist, so only
                // CheckUniqueRecords runs after them.
                foreach (var name in new[] { "RecalculateTranPrices", "UpdateKenaItemsTxns", "EnhmTotalFifoCost", "FixAxLineTxnId",
                    "UndoMultipleArtablMigration", "FixArinvtArapoxMixedLangApografi", "CheckMixedLanguage" })
                    Install.Call(main, "runRunnable", Install.New("Runnables." + name, ma.Environment));
                em.OpenDatabase(false);
                // Raw SQL writes two customers with a NULL CUSTNO past the record layer, for
                // CheckUniqueRecords to report under the arcust table.
                em.Driver.ExecuteNonQuery("INSERT INTO arcust (CUSTNO, COMPANY) VALUES (NULL, 'Α'), (NULL, 'Β')");
                em.CloseDatabase();
                Install.Call(main, "runRunnable", Install.New("Runnables.CheckUniqueRecords", ma.Environment));

                Assert.DoesNotContain(dialogs.Seen, s => s.Contains("Σφάλμα"));
                em.OpenDatabase(false);
                var saleLine = em.SaleLines.LoadMany(null)[0];
                // Category 1's 24 on the sale line's 100 gives 24. The purchase line's 36 gives 36
                // × 0.24 = 8.64.
                Assert.Equal(24m, Cv.ToDecimal(saleLine["FPITEM"]));
                Assert.Equal(8.64m, Cv.ToDecimal(em.PurchaseLines.LoadMany(null)[0]["FPITEM"]));
                Assert.Equal(1, Cv.ToInteger(saleLine["IS_KENO"]));
                sale = (global::Em.SaleRec)em.Sales.LoadMany(null)[0];
                // The sale's KenaSub and KenaTax hold the returnable line's 100 and its 24.
                Assert.Equal(new[] { 100m, 24m }, new[] { sale.KenaSub, sale.KenaTax });
                // FIFO on 4 in stock takes the 3 bought at 12, which make 36, and 1 at the opening
                // 5, so 36 + 5 = 41.
                Assert.Equal(41m, Cv.ToDecimal(em.Items.LoadRec("Ε2")["TOTALCOSTFIFO"]));
                Assert.Equal(new[] { 2, 1 }, em.AxiogrLines.LoadMany(null, "INVNO").Cast<global::Em.AxiogrLineRec>().Select(l => l.TxnId));
                Assert.Contains(memos, m => m.Contains("διορθώθηκαν ή επιβεβαιώθηκαν τα 1"));
                Assert.NotNull(em.Artabl.LoadRec(new PrimaryKey { ["PIN_CODE"] = "PVL", ["PA_CODE"] = "Ω1" }));
                Assert.Equal(new[] { "D1" }, em.ItemStorages.LoadMany(null).Cast<global::Em.ItemStorageRec>().Select(r => Cv.ToString(r["ITEM"])));
                Assert.Equal(5m, ((global::Em.ItemStorageRec)em.ItemStorages.LoadMany(null)[0]).ApEisQty);
                Assert.Contains(memos, m => m.Contains("Βρέθηκαν 1 περιπτώσεις διγλωσσίας"));
                Assert.Equal("ΚΑΦΕ", em.Customers.LoadRec(new PrimaryKey("CUSTNO", "001"))["COMPANY"]);
                Assert.Contains(memos, m => m.Contains("Πίνακας arcust"));
                em.CloseDatabase();
            }
        }
    }
}

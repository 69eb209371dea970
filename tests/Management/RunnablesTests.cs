using System.Linq;
using System.Windows.Forms;
using EvriRio;
using Tests.Gl;
using Xunit;

namespace Tests.Management
{
    public class RunnablesTests
    {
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
                Install.Call(ma.Companies(), "newCompanyClicked", (object)null);
                dialogs.Fill = null;
                var right = (UserCmpRec)ma.Root.UserCmps.Create();
                right.UserName = ma.Environment.User.UserName;
                right.CompanyId = "01";
                right.Insert();
                var em = new global::Em.EmDatabase(new global::Em.EmEnvironment(ma.Environment), "01", Year.Current);
                em.OpenDatabase(false);
                var item = (global::Em.ItemRec)em.Items.Create();
                item["ITEM"] = "Ε1";
                item.ApEisQty = 10; item.ApExQty = 2; item.YtdEisQty = 5; item.YtdExQty = 3;
                item.Insert();
                var cust = (global::Em.CustomerRec)em.Customers.Create();
                cust["CUSTNO"] = "001";
                cust["COMPANY"] = "Πελάτης Α";
                cust.ApXrevsh = 500; cust.ApPistvsh = 200; cust.YtdXr = 1000; cust.YtdPi = 800;
                cust.Insert();
                var job = (global::Em.ArtablRec)em.Artabl.Create();
                job.PinCode = "JOB"; job.PaCode = "01"; job.PaDescr = "Έμπορος";
                job.Insert();
                em.CloseDatabase();

                Install.Call(main, "runRunnable", Install.New("Runnables.RecalculateYpoloipa", ma.Environment));
                Install.Call(main, "runRunnable", Install.New("Runnables.CopyPersons", ma.Environment));

                Assert.DoesNotContain(dialogs.Seen, s => s.Contains("Σφάλμα"));
                em.OpenDatabase(false);
                Assert.Equal(10m, ((global::Em.ItemRec)em.Items.LoadRec("Ε1")).YpoloipoQty);
                Assert.Equal(500m, ((global::Em.CustomerRec)em.Customers.LoadRec("001")).Ypoloipo);
                em.CloseDatabase();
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
            using (var gl = new GlCompany(Year.Current.ToInteger(true)))
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                gl.Account("38.00.000", "Ταμείο");
                gl.Account("70.00.000", "Πωλήσεις");
                gl.Entry(1, new System.DateTime(Year.Current.ToInteger(true), 2, 1), "38.00.000", 10m, 0m, "70.00.000", 0m, 10m);
                decimal before = gl.Db.Accounts.LoadRec("38.00.000").CreditGetYear(true);
                gl.Db.Accounts.MassUpdate("credit2 = 0, debit2 = 0, credit3 = 0, debit3 = 0", string.Empty);
                Assert.Equal(0m, gl.Db.Accounts.LoadRec("38.00.000").CreditGetYear(true));
                var environment = new global::Em.EmEnvironment(gl.Environment);
                environment.User = QuarofenUi.UserSelection(environment.RootTables, null, UserRight.None, true);
                var right = (UserCmpRec)environment.RootTables.UserCmps.Create();
                right.UserName = environment.User.UserName;
                right.CompanyId = "01";
                right.Insert();

                using (var main = Install.Main(environment))
                    Install.Call(main, "doRecompGl");

                Assert.Equal(10m, before);
                Assert.Equal(before, gl.Db.Accounts.LoadRec("38.00.000").CreditGetYear(true));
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
                Install.Call(ma.Companies(), "newCompanyClicked", (object)null);
                var right = (UserCmpRec)ma.Root.UserCmps.Create();
                right.UserName = ma.Environment.User.UserName;
                right.CompanyId = "01";
                right.Insert();
                var em = new global::Em.EmDatabase(new global::Em.EmEnvironment(ma.Environment), "01", Year.Current);
                em.OpenDatabase(false);
                var type = (global::Em.ArtablRec)em.Artabl.Create();
                type.PinCode = "PVL"; type.PaCode = "ΤΔ"; type.PaDescr = "Τιμολόγιο"; type.PaParSet(8, "+ N"); // posts to the bridge
                type.Insert();
                var item = (global::Em.ItemRec)em.Items.Create();
                item["ITEM"] = "Ε1"; item["BARCODE"] = "520111"; item["PRICE"] = 10m;
                item.Insert();
                foreach (var warehouse in new[] { "01", "02" })
                {
                    var storage = (global::Em.ItemStorageRec)em.ItemStorages.Create();
                    storage["ITEM"] = "Ε1"; storage["APXCODE"] = warehouse; storage.ApEisQty = 4; storage.YtdExQty = 1;
                    storage.Insert();
                }
                foreach (var seira in new[] { 15, 1 })
                {
                    var sale = (global::Em.SaleRec)em.Sales.Create();
                    sale.InvCode = "ΤΔ"; sale.InvSeira = seira; sale.InvNo = 1; sale.InvDate = System.DateTime.Today;
                    sale["Lines"] = new ModelList();
                    var line = (global::Em.SaleLineRec)em.SaleLines.Create();
                    line["ITEM"] = "Ε1"; line.Qty = 1; line.Price = 100; line.ExtPrice = 100; line.TaxCode = "1";
                    sale.RelatedModelList("Lines").Add(line);
                    sale.Insert();
                    sale.InsertLines();
                }
                em.CloseDatabase();

                dialogs.Fill = Install.Typing("2"); // the multiplier
                Install.Call(main, "runRunnable", Install.New("Runnables.MultiplyValues", ma.Environment));
                dialogs.Fill = null;
                foreach (var name in new[] { "ConvertTxnSeries", "EnhmBarcodesInParast", "SumArapoxTotals", "TransferToBridge" })
                    Install.Call(main, "runRunnable", Install.New("Runnables." + name, ma.Environment));

                Assert.DoesNotContain(dialogs.Seen, s => s.Contains("Σφάλμα"));
                em.OpenDatabase(false);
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
                Assert.Equal(2, bridge.Database.BridgeTable.Count(null));
                bridge.Database.CloseDatabase();
            }
        }
    }
}

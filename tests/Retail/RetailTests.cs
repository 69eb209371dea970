using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvriRio;
using EvriRio.PrintForms.Laser;
using Em;
using Tests.Em;
using Tests.Gl;
using Xunit;
using static Tests.Retail.Internals;

namespace Tests.Retail
{
    /// <summary>
    /// The point of sale (JOBS.md RE-1, RE-3) as MainForm builds it after the licence check: an Em
    /// company, a register "01" that sends receipts to a fiscal-server folder and closes its Z into
    /// the retail document "ΛΙΑ", and the App with its home and sales screens on a shown window.
    /// </summary>
    public sealed class Pos : IDisposable
    {
        public static readonly Assembly Retail = typeof(global::Retail.MainForm).Assembly;
        public readonly EmCompany Em = new EmCompany();
        public readonly Form Window = new Form { Width = 1024, Height = 700 };
        public readonly string FiscalFolder;
        public readonly object App;

        public Pos()
        {
            var db = Em.Db;
            db.CompanySettings.PricesInclVat = true;
            db.CompanySettings.Update();
            // Λιανική: retail posting "+ N N N", items qty and value out, customer debit.
            Em.Param(db.Artabl.SaleTypes, "ΛΙΑ", "Απόδειξη λιανικής", null, null, null, null, "+ N N N", "+ N N", "+ N N", "+ N");
            Em.Person(true, "ΛΙΑΝ", "Πελάτες λιανικής");
            var item = Em.Item("A1", "ΚΑΦΕΣ", 12.40m);
            item.BarCode = "5200000000017";
            item.TaxCode1 = "1";
            item.Update();
            item = Em.Item("B2", "Ζαχαρη", 2.48m);
            item.TaxCode1 = "1";
            item.Update();

            FiscalFolder = Path.Combine(Em.Folder.FilesPath, "fiscal");
            Directory.CreateDirectory(FiscalFolder);
            var register = (RetailRegisterRec)db.RetailRegisters.Create();
            register.RegNo = "01";
            register.Descrip = "Ταμείο 1";
            register.PriceCode = "1";
            register.ReceiptPrintDeviceType_FiscalServer = true;
            register.FiscalServerFolder = FiscalFolder;
            register.BatchInvCode = "ΛΙΑ";
            register.BatchSeira = 1;
            register.BatchCustNo = "ΛΙΑΝ";
            register.BatchWarehouseCode = "01";
            register.Insert();

            var panel = new Panel { Dock = DockStyle.Fill };
            Window.Controls.Add(panel);
            Window.Show();
            App = New(Retail, "Retail.AppModel.App", Em.Environment, panel);
            Set(App, "AllowManagement", true);
            // Ρυθμίσεις (ConfigurationForm, OK): the cashiers' codes saved in the company settings.
            Set(Get(App, "Configuration"), "CashiersCodes", "0101, 0202");
            Call(App, "SaveConfiguration");
            Call(App, "LoadConfiguration");
            Call(App, "ShowHomeScreen");
        }

        public RetailRegisterRec Register { get { return (RetailRegisterRec)Get(App, "CurrentRegister"); } }
        public object Screen { get { return Get(App, "SalesScreen"); } }
        public RetailSaleRec Sale { get { return (RetailSaleRec)Get(Screen, "CurrentSale"); } }

        /// <summary>What a key of the sales screen's keypad does: the typed text, then its command.</summary>
        public void Key(string typed, string command)
        {
            Set(Screen, "EntryBuffer", typed);
            Call(Screen, "handleCommand", New(Retail, "Retail.AppModel.Command", Enum(Retail, "Retail.AppModel.CommandType", command), null));
        }

        /// <summary>PaymentForm (F10) with the given keys pressed, then Καταχώρηση; the sale is saved and printed as handlePayment does on OK. Returns what Μετρητά, Κάρτα and Ρέστα showed before it.</summary>
        public decimal[] Pay(params object[] commands)
        {
            var form = (Form)New(Retail, "Retail.Ui.PaymentForm", Sale);
            form.Show();
            for (int i = 0; i < commands.Length; i += 2)
                Call(form, "handleCommand", New(Retail, "Retail.AppModel.Command", Enum(Retail, "Retail.AppModel.CommandType", (string)commands[i]), commands[i + 1]));
            var shown = new[] { "lblCash", "lblCard", "lblChange" }.Select(n => decimal.Parse(((Control)Get(form, n)).Text)).ToArray();
            Call(form, "btnSave_Click", form, EventArgs.Empty);
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Call(Screen, "CommitCurrentSale");
            return shown;
        }

        public void Dispose()
        {
            Window.Close();
            Em.Dispose();
        }
    }

    public class RetailTests
    {
        static void noDialogs(Dialogs dialogs)
        {
            Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));
        }

        /// <summary>
        /// RE-3: on the sales screen an item by barcode and one by code, price, quantity and
        /// discount keys, payment in cash and card; the sale is saved for the register with its
        /// counters, and the receipt goes to the fiscal-server folder; then, on the CUPS printer
        /// "PDF" where there is one, through a laser print form, its time and VAT 1 net value.
        /// </summary>
        [Fact]
        public void RE3_SalesScreenSavesTheSaleAndWritesTheReceiptForTheFiscalServer()
        {
            using (var pos = new Pos())
            using (var dialogs = new Dialogs())
            {
                Assert.True((bool)Call(pos.App, "CashierCodeValid", "0202"));
                Assert.False((bool)Call(pos.App, "CashierCodeValid", "9999"));
                pos.Register.OpenShift("0101", 50m);
                Call(pos.App, "ShowSalesScreen");

                pos.Key("5200000000017", "EnterItemCode");      // barcode: A1 at price 1, 12.40
                pos.Key("2", "EnterQty");                       // 2 x 12.40 = 24.80
                pos.Key("10", "EnterDiscPercent");              // -2.48 = 22.32
                pos.Key("2.48", "EnterDiscAmount");             // the same 2.48 as an amount: still 22.32
                pos.Key("B2", "EnterItemCode");                 // code: B2 at 2.48
                pos.Key("3", "EnterUnitPrice");                 // price 3.00
                pos.Key("", "EnterQtyPlus");                    // 2 x 3.00 = 6.00
                Assert.Equal(2, pos.Sale.Lines.Count);
                Assert.Equal(28.32m, pos.Sale.InvoiceAmount);
                Assert.Equal(22.84m, Math.Round(pos.Sale.GetSub(1), 2));

                // 10.00 by card, 20 in notes: cash kept 18.32, change 1.68.
                var shown = pos.Pay("NumberPressed", 1, "NumberPressed", 0, "PaymentCard", null, "PaymentReceivedBill", 20m);
                noDialogs(dialogs);
                Assert.Equal(new[] { 20m, 10m, 1.68m }, shown);
                Assert.Empty(pos.Sale.Lines);

                var sale = (RetailSaleRec)pos.Em.Db.RetailSales.LoadMany("REGNO = '01'").Cast<RetailSaleRec>().Single();
                sale.LoadLines();
                Assert.Equal(1, sale.InvNo);
                Assert.Equal(1, sale.BatchNo);
                Assert.Equal("0101", sale.Cashier);
                Assert.Equal(28.32m, sale.InvoiceAmount);
                Assert.Equal(18.32m, sale.PaidCash);
                Assert.Equal(10m, sale.PaidCard);
                Assert.Equal(2, sale.Lines.Count);
                var first = (RetailSaleLineRec)sale.Lines[0];
                Assert.Equal("A1", first.Item);
                Assert.Equal(2.48m, first.DiscountAmount);
                var register = pos.Em.Db.RetailRegisters.LoadRec("01");
                Assert.Equal(1, register.LastInvNo);
                Assert.Equal(1, register.ShiftSalesCount);
                Assert.Equal(18.32m, register.ShiftSalesCash);
                Assert.Equal(68.32m, register.ShiftExpectedCash);

                // The receipt: header, item lines, discount record, card and cash payments.
                string receipt = Directory.GetFiles(pos.FiscalFolder, "retail_01_00000001_*.txt").Single();
                Assert.Equal(new[] {
                    "0^1^1^0101^^^",
                    "1^S^ΚΑΦΕΣ^^2.000^12.40^0^24.00^",
                    "2^1^2.48^0^^^",
                    "1^S^ΖΑΧΑΡΗ^^2.000^3.00^0^24.00^",
                    "3^10.00^2^^1^^",
                    "3^18.32^1^^1^^" }, File.ReadAllLines(receipt));

                // The same receipt through a laser print form (domain RTL) on the CUPS printer "PDF".
                if (!CupsPdf.Installed)
                    return;
                var form = new global::EvriRio.PrintForms.PrintForm();
                form.SetDefaultNewValues();
                var canvas = new Canvas { Location = new System.Drawing.PointF(0, 0), Size = new System.Drawing.SizeF(200, 50) };
                canvas.Children.Add(new Element { Text = "@invtime", Location = new System.Drawing.PointF(10, 10), Size = new System.Drawing.SizeF(60, 10) });
                canvas.Children.Add(new Element { Text = "@sub1", Decimals = 2, Location = new System.Drawing.PointF(10, 20), Size = new System.Drawing.SizeF(60, 10) });
                form.Plates[0].Children.Add(canvas);
                var ft = new FastText();
                form.ToFastText(ft);
                var pf = (PrintFormRec)pos.Em.Environment.RootTables.PrintForms.Create();
                pf.Prefix = "RTL"; pf.Code = "ΑΠ1"; pf.Title = "Απόδειξη"; pf.Content = ft.Serialize();
                pf.Insert();
                register.ReceiptPrintDeviceType_WindowsPrinter = true;
                register.ReceiptWindowsPrinterName = "PDF";
                register.ReceiptFormat_PrintForm = true;
                register.ReceiptPrintForm = "ΑΠ1";
                DateTime since = DateTime.Now.AddSeconds(-1);
                Call(pos.App, "PrintRetailSale", register, sale);
                Assert.Contains(sale.InvTime, CupsPdf.Printed(since, "22.84"));
            }
        }

        /// <summary>
        /// RE-1 on the home screen's buttons, its touch dialogs answered as the cashier does:
        /// register choice, shift start (a wrong cashier code first), a sale, the X journal, the
        /// shift's end, the Z (the batch becomes an Em retail document, posted), the Z reprint,
        /// all printed on the register's general printer (CUPS "PDF"), and the receipt reprint
        /// into the fiscal-server folder. Without that printer the test returns at once.
        /// </summary>
        [Fact]
        public void RE1_HomeScreenShiftXJournalZAndReprints()
        {
            if (!CupsPdf.Installed)
                return;
            using (var pos = new Pos())
            using (var dialogs = new Dialogs())
            {
                var other = (RetailRegisterRec)pos.Em.Db.RetailRegisters.Create();
                other.RegNo = "00";
                other.Descrip = "Ταμείο 0";
                other.Insert();
                var stored = pos.Em.Db.RetailRegisters.LoadRec("01");
                stored.GeneralPrinterName = "PDF";
                stored.Update();

                // The touch dialogs: keypad entries and choices take the next answer; messages and
                // confirmations are kept in seen and answered OK.
                var answers = new Queue<string>(new[] { "01 - Ταμείο 1", "9999", "0101", "50", "110", "1", "1" });
                var seen = new List<string>();
                EventHandler answer = delegate
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (!f.Modal || !f.Visible || f.DialogResult != DialogResult.None || f.GetType().Namespace != "Retail.Ui") continue;
                        if (f is global::Retail.Ui.DataEntryForm entry) entry.Entered = answers.Dequeue();
                        if (f is global::Retail.Ui.ConfirmationForm confirm) seen.Add(confirm.Message);
                        if (f is global::Retail.Ui.InformationForm inform) seen.Add(inform.Message);
                        if (f is global::Retail.Ui.SelectionForm select)
                        {
                            seen.Add(string.Join("|", select.Captions));
                            Call(f, "btnClick", select.Captions.IndexOf(answers.Dequeue()));
                        }
                        else
                            Call(f, "btnOk_Click", f, EventArgs.Empty);
                    }
                };
                var home = Get(pos.App, "HomeScreen");
                Func<string, string, string> click = (button, printed) =>
                {
                    DateTime since = DateTime.Now;
                    Call(home, button + "_Click", home, EventArgs.Empty);
                    return printed == null ? null : CupsPdf.Printed(since, printed);
                };
                Application.Idle += answer;
                string x, shift, z, reprint;
                try
                {
                    click("btnRegister", null);
                    Assert.Equal("PDF", pos.Register.GeneralPrinterName);
                    click("btnShift", null);
                    var register = pos.Em.Db.RetailRegisters.LoadRec("01");
                    Assert.True(register.ShiftIsOpen);
                    Assert.Equal(new object[] { "0101", 50m }, new object[] { register.ShiftCashier, register.ShiftInitialCash });

                    click("btnPosSales", null);
                    pos.Key("A1", "EnterItemCode");
                    pos.Key("5", "EnterQty");                       // 5 x 12.40 = 62.00
                    pos.Pay("PaymentReceivedExactCash", null);
                    pos.Key("", "ExitSales");
                    Assert.True(pos.Window.Controls[0].Controls.Contains((Control)home));

                    x = click("btnPrintJournal", "ΗΜΕΡΟΛΟΓΙΟ");
                    shift = click("btnShift", "ΚΛΕΙΣΙΜΟ");
                    Assert.False(pos.Em.Db.RetailRegisters.LoadRec("01").ShiftIsOpen);
                    z = click("btnCloseBatch", "ΔΕΛΤΙΟ");
                    reprint = click("btnRepritnZ", "ΔΕΛΤΙΟ");
                    string receipt = Directory.GetFiles(pos.FiscalFolder, "retail_01_00000001_*.txt").Single();
                    string[] lines = File.ReadAllLines(receipt);
                    File.Delete(receipt);
                    click("btnReprintSale", null);
                    Assert.Equal(lines, File.ReadAllLines(receipt));
                }
                finally { Application.Idle -= answer; }
                Assert.Empty(answers);
                Assert.Equal(new[] { "00 - Ταμείο 0|01 - Ταμείο 1", "Ο κωδικός ταμία δεν είναι αποδεκτός", "Εξοδος στην αρχική οθόνη;",
                    "Να τυπωθούν οι κινήσεις από το τελευταίο Ζ;", "Βρέθηκαν 1 συναλλαγές\r\n\r\nΕίστε σίγουρος για την έκδοση Ζ;" }, seen);
                noDialogs(dialogs);
                // The printouts (pdftotext without spaces): the open batch's sale, the shift's cash, the Z's VAT row.
                Assert.Contains("Συναλλαγές1", x);
                Assert.Contains("62.00", x);
                Assert.Contains("Αναμενόμενοταμείο112.00", shift);
                Assert.Contains("Διαφορά-2.00", shift);
                Assert.Contains("ΑριθμόςΖ1", z);
                Assert.Contains("24.0050.0012.0062.00", z);
                Assert.Equal(z, reprint);

                var batch = pos.Em.Db.RetailBatches.LoadRec("01", 1);
                Assert.Equal(1, batch.TxnCount);
                Assert.Equal(50m, batch.GetSub(1));
                Assert.Equal(12m, batch.GetTax(1));
                Assert.Equal(1, pos.Em.Db.RetailRegisters.LoadRec("01").LastBatchNo);
                Assert.Equal(1, pos.Register.LastBatchNo);

                var zSale = (SaleRec)pos.Em.Db.Sales.LoadMany("INVCODE = 'ΛΙΑ'").Cast<SaleRec>().Single();
                zSale.LoadLines();
                Assert.Equal(new object[] { 1, "ΛΙΑΝ", 62m, 50m }, new object[] { zSale.InvNo, zSale.CustNo, zSale.InvoiceAmount, zSale.GetSub(1) });
                var line = (SaleLineRec)zSale.Lines.Cast<SaleLineRec>().Single();
                Assert.Equal(new[] { 5m, 50m }, new[] { line.Qty, line.ExtPrice });
                Assert.Equal(5m, pos.Em.Db.Items.LoadRec("A1").YtdExQty);
                Assert.Equal(62m, pos.Em.Db.Customers.LoadRec("ΛΙΑΝ").Ypoloipo);
                Assert.Equal(0, (int)Call(pos.App, "CountBatchTxns", "01", 2));
            }
        }

        /// <summary>
        /// RE-3: a sale put on hold (F7) while another is paid, then recalled (F8) and paid; cash
        /// taken out of and put into the drawer (the amount typed on the touch keypad).
        /// </summary>
        [Fact]
        public void RE3_HoldRecallAndCashInOutOfTheDrawer()
        {
            using (var pos = new Pos())
            using (var dialogs = new Dialogs())
            {
                pos.Register.OpenShift("0101", 50m);
                Call(pos.App, "ShowSalesScreen");
                pos.Key("A1", "EnterItemCode");
                pos.Key("", "SuspendSale");
                Assert.Empty(pos.Sale.Lines);
                pos.Key("3", "EnterQty");                             // no line open: the held A1 stays 1
                pos.Key("B2", "EnterItemCode");
                pos.Pay("PaymentReceivedExactCash", null);            // 2.48
                pos.Key("", "ResumeSuspendedSales");
                Assert.Equal(12.40m, pos.Sale.InvoiceAmount);
                Assert.False((bool)Get(pos.Screen, "SuspendedSaleExists"));
                pos.Pay("PaymentReceivedExactCash", null);            // 12.40
                noDialogs(dialogs);
                var sales = pos.Em.Db.RetailSales.LoadMany("REGNO = '01'", "INVNO").Cast<RetailSaleRec>().ToList();
                Assert.Equal(new[] { 2.48m, 12.40m }, sales.Select(x => x.InvoiceAmount));

                string typed = "7.5";
                EventHandler keypad = delegate
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                        if (f.GetType().Name == "DataEntryForm" && f.Visible && f.DialogResult == DialogResult.None)
                        {
                            f.GetType().GetProperty("Entered", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).SetValue(f, typed);
                            Call(f, "btnOk_Click", f, EventArgs.Empty);
                        }
                };
                Application.Idle += keypad;
                try
                {
                    pos.Key("", "WithdrawCashFromDrawer");
                    typed = "20";
                    pos.Key("", "AddCashToDrawer");
                }
                finally { Application.Idle -= keypad; }
                var register = pos.Em.Db.RetailRegisters.LoadRec("01");
                Assert.Equal(7.5m, register.ShiftWithdrawals);
                Assert.Equal(20m, register.ShiftDeposits);
                Assert.Equal(50m + 14.88m - 7.5m + 20m, register.ShiftExpectedCash);
            }
        }

        /// <summary>
        /// RE-2: Ρυθμίσεις on the home screen: ConfigurationForm edits the cashiers' codes and the
        /// register's fields; OK saves both, and the register in use takes them.
        /// </summary>
        [Fact]
        public void RE2_SettingsFormSavesConfigurationAndRegister()
        {
            using (var pos = new Pos())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                var folder = Path.Combine(pos.Em.Folder.FilesPath, "fiscal2");
                dialogs.Fill = f =>
                {
                    var register = (IModel)((QuarofenForm)f).BoundModel;
                    register["PRICE_CODE"] = "2";
                    register["FISCAL_SERVER_FOLDER"] = folder;
                    register["RECEIPT_HEADER_1"] = "ΚΑΦΕΚΟΠΤΕΙΟ";
                    f.Controls.OfType<TextBox>().First().Text = "0303"; // Κωδικοί ταμιών
                    f.ValidateChildren();
                    ((QuarofenForm)f).PerformCommit();
                };
                var home = Get(pos.App, "HomeScreen");
                Call(home, "btnManagement_Click", home, EventArgs.Empty);

                var saved = pos.Em.Db.RetailRegisters.LoadRec("01");
                Assert.Equal("2", saved.PriceCode);
                Assert.Equal(folder, saved.FiscalServerFolder);
                Assert.Equal("ΚΑΦΕΚΟΠΤΕΙΟ", saved["RECEIPT_HEADER_1"]);
                Assert.Equal("2", pos.Register.PriceCode);
                Call(pos.App, "LoadConfiguration");
                Assert.True((bool)Call(pos.App, "CashierCodeValid", "0303"));
                Assert.False((bool)Call(pos.App, "CashierCodeValid", "0101"));
            }
        }
    }
}

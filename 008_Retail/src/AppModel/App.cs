/*
 * Keeps the retail application's shared state and connects its screens, registers, configuration
 * and printing. The constructor loads the stored configuration, builds the home and sales screens
 * and makes the first register by REGNO current. The Show methods then swap those two screens
 * inside the parent control. A sale is numbered from its register and saved together with the
 * register's shift totals in one transaction, then printed by the device the register's settings
 * choose. Closing a batch (Z) totals all of its sales into a batch record and an Em sale record
 * inside a background transaction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml;
using Retail.Ui;
using Em;
using EvriRio;
using EvriRio.DAL;
using System.Windows.Forms;
using Retail.Printing;
using EvriRio.Reports.Executor;
using Retail.Reports;
using EvriRio.Reports.Criteria;

namespace Retail.AppModel
{
    partial class App : INotifyPropertyChanged
    {
        #region Fields
        protected EmEnvironment environment;
        private Configuration configuration;
        /// <summary>
        /// Null until the constructor finds a register. Assign it through CurrentRegister so that
        /// listeners are notified.
        /// </summary>
        private RetailRegisterRec currentRegister = null;
        private bool allowManagement;
        private Control parentControl;

        private HomeScreen homeScreen;
        private SalesScreen salesScreen;
        #endregion

        #region Constructor
        /// <summary>
        /// The configuration is created and loaded before the screens are built. Both screens are
        /// therefore constructed against an App whose Configuration already holds the stored
        /// settings.
        /// </summary>
        public App(EmEnvironment environment, Control parentControl)
        {
            this.environment = environment;

            configuration = new Configuration();
            LoadConfiguration();

            this.parentControl = parentControl;
            homeScreen = new HomeScreen(this);
            salesScreen = new SalesScreen(this);

            // Registers come back ordered by REGNO and the lowest one becomes current. If there
            // are none, CurrentRegister is left null.
            ModelList rrecs = environment.EmDatabase.RetailRegisters.LoadMany("", "REGNO");
            if (rrecs.Count > 0)
                CurrentRegister = (RetailRegisterRec)rrecs[0];
        }
        #endregion

        #region Public Properties

        public EmEnvironment Environment { get { return environment; } }

        public Configuration Configuration { get { return configuration; } }

        /// <summary>
        /// Τρέχον ταμείο...
        /// </summary>
        public RetailRegisterRec CurrentRegister
        {
            get
            {
                return currentRegister;
            }
            // Raises PropertyChanged on every assignment, even when the same register is set
            // again.
            set
            {
                currentRegister = value;
                onPropertyChanged("CurrentRegister");
            }
        }

        public bool AllowManagement
        {
            get { return allowManagement; }
            set
            {
                allowManagement = value;
            }
        }

        public Control ParentControl { get { return parentControl; } }

        public HomeScreen HomeScreen { get { return homeScreen; } }
        public SalesScreen SalesScreen { get { return salesScreen; } }

        #endregion

        #region Navigation

        /// <summary>
        /// Only one of the two screens is in ParentControl.Controls at a time. The Contains checks
        /// leave Controls unchanged instead of removing a control that is not there or adding one
        /// twice.
        /// </summary>
        public void ShowHomeScreen()
        {
            // remove sales screen
            SalesScreen.Hide();
            if (ParentControl.Controls.Contains(SalesScreen))
                ParentControl.Controls.Remove(SalesScreen);

            // show homepage
            if (!ParentControl.Controls.Contains(HomeScreen))
                ParentControl.Controls.Add(HomeScreen);

            HomeScreen.Show();
            HomeScreen.Focus();
        }

        /// <summary>
        /// Mirrors ShowHomeScreen, except that ResetSale is called on every showing, after the
        /// screen is visible and focused.
        /// </summary>
        public void ShowSalesScreen()
        {
            // remove home screen
            HomeScreen.Hide();
            if (ParentControl.Controls.Contains(HomeScreen))
                ParentControl.Controls.Remove(HomeScreen);

            // show sales screen
            if (!ParentControl.Controls.Contains(SalesScreen))
                ParentControl.Controls.Add(SalesScreen);

            salesScreen.Show();
            salesScreen.Focus();
            salesScreen.ResetSale();
        }
        #endregion

        #region Configuration

        /// <summary>
        /// Reads the retail settings XML kept in the company settings. A blank or whitespace-only
        /// value leaves Configuration as it was, for example with the defaults of a new
        /// Configuration at construction. The Configuration notification is raised in both cases.
        /// </summary>
        public void LoadConfiguration()
        {
            string configXml = this.Environment.EmDatabase.CompanySettings.RetailConfiguration;
            if (configXml.Trim().Length > 0)
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(configXml);
                this.Configuration.FromXml(doc);
            }
            onPropertyChanged("Configuration");
        }

        /// <summary>
        /// Serializes Configuration back into the company settings and stores it through Update,
        /// which is given RETAIL_CONFIGURATION. It raises no notification;
        /// PerformConfigurationChanged does that separately.
        /// </summary>
        public void SaveConfiguration()
        {
            XmlDocument doc = this.Configuration.ToXml();
            string configXml = doc.OuterXml;
            this.Environment.EmDatabase.CompanySettings.RetailConfiguration = configXml;
            this.Environment.EmDatabase.CompanySettings.Update("RETAIL_CONFIGURATION");
        }

        /// <summary>
        /// Lets code that edits Configuration in place notify listeners, since Configuration has no
        /// setter.
        /// </summary>
        public void PerformConfigurationChanged()
        {
            onPropertyChanged("Configuration");
        }
        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Property names are plain strings here, so renaming CurrentRegister or Configuration
        /// requires changing the string as well.
        /// </summary>
        protected virtual void onPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Sales

        /// <summary>
        /// Numbers and saves a sale against a register in one transaction on the sale's own
        /// database driver. The sale takes the register's number, the next invoice number, the
        /// current date and time, batch LastBatchNo + 1 and the shift cashier. The register's
        /// LastInvNo and shift counters are then updated in the same transaction. Any exception
        /// rolls back both the sale and the register changes, and is rethrown.
        /// </summary>
        public void SaveRetailSale(RetailRegisterRec register, RetailSaleRec sale)
        {
            EvriRio.DAL.DatabaseDriver driver = sale.Table.Database.Driver;
            driver.BeginTransaction();

            try
            {
                sale.RegNo = register.RegNo;
                // Example: LastInvNo 41 gives 42. If invoices 42 and 43 already exist for this
                // register, the loop below moves on to 44, and LastInvNo is then stored as 44.
                sale.InvNo = register.LastInvNo + 1;
                sale.InvDate = DateTime.Now;
                // Kept as text in HH:mm:ss form. GetBatchAge reads the hours and minutes back out
                // of characters 0–1 and 3–4.
                sale.InvTime = DateTime.Now.ToString("HH:mm:ss");
                sale.BatchNo = register.LastBatchNo + 1;
                sale.Cashier = register.ShiftCashier;

                // Δεν θα έπρεπε να συμβαίνει, αλλά ααεί να υπάρχουν αριθμοί παραστατικών δι΄ο έλλειψη αυτόματης αύξησης
                while (((RetailSalesTable)sale.Table).RecExists(sale.RegNo, sale.InvNo))
                    sale.InvNo++;

                sale.Insert();
                sale.InsertLines();

                // Written after the insert so that it holds the number actually used, including
                // any bump from the existence loop.
                register.LastInvNo = sale.InvNo;
                register.ShiftSalesCount++;
                register.ShiftSalesTotal += sale.InvoiceAmount;
                register.ShiftSalesCash += sale.PaidCash;
                register.ShiftSalesCard += sale.PaidCard;
                register.Update();

                driver.CommitTransaction();
            }
            catch (Exception ex)
            {
                driver.RollbackTransaction();
                throw ex;
            }
        }

        /// <summary>
        /// The fiscal server flag is tested first, so it wins if both device flags are set. A
        /// Windows printer also needs either the print-form or the report receipt format. Any other
        /// combination throws before anything is printed.
        /// </summary>
        public void PrintRetailSale(RetailRegisterRec register, RetailSaleRec sale)
        {
            ISalePrinter printer = null;

            if (register.ReceiptPrintDeviceType_FiscalServer)
            {
                printer = new FiscalServerSalePrinter(environment, register);
            }
            else if (register.ReceiptPrintDeviceType_WindowsPrinter)
            {
                if (register.ReceiptFormat_PrintForm)
                    printer = new WindowsPrintFormSalePrinter(environment, register);
                else if (register.ReceiptFormat_Report1)
                    printer = new WindowsReportSalePrinter(configuration, environment, register);
                else
                    throw new Exception("Αδυναμία προσδιορισμού μορφής εκτύπωσης απόδειξης! Ελέγξτε τις ρυθμίσεις της ταμειακής μηχανής");
            }
            else
            {
                throw new Exception("Αδυναμία προσδιορισμού συσκευής εκτύπωσης απόδειξης! Ελέγξτε τις ρυθμίσεις της ταμειακής μηχανής");
            }

            printer.Print(sale);
        }

        /// <summary>
        /// Checks a code against the comma-separated CashiersCodes setting. Each entry is trimmed
        /// and empty entries are skipped, but the given code is compared exactly as passed.
        /// Example: with "12, 34,,56", code "34" matches and " 34" does not. An empty setting
        /// rejects every code.
        /// </summary>
        public bool CashierCodeValid(string code)
        {
            string[] codes = (this.configuration == null ? string.Empty : this.configuration.CashiersCodes).Split(',');
            foreach (string s in codes)
            {
                if (s.Trim().Length == 0)
                    continue;

                if (s.Trim().CompareTo(code) == 0)
                    return true;
            }

            return false;
        }
        #endregion

        #region Zs

        /// <summary>
        /// Measures the time since the batch's first sale in INVNO order, using that sale's InvDate
        /// date plus the hour and minute parsed from InvTime; seconds are dropped. Example: a first
        /// sale yesterday at "09:30:12", checked today at 10:00, gives about 24.5 hours. A batch
        /// with no sales gives TimeSpan.Zero.
        /// </summary>
        public TimeSpan GetBatchAge(string regno, int batchNo)
        {
            string filter = "REGNO = " + environment.EmDatabase.Driver.FormatString(regno) + " AND BATCHNO = " + batchNo.ToString();
            string order = "INVNO";

            List<RetailSaleRec> list = new List<RetailSaleRec>();
            environment.EmDatabase.RetailSales.LoadMany(filter, order, null, list, 1);

            if (list.Count == 0)
                return TimeSpan.Zero;
            
            RetailSaleRec rec = list[0];

            DateTime dt = rec.InvDate.Date;
            dt = dt.AddHours(QuarofenStr.SubStr(rec.InvTime, 0, 2).ToInteger());
            dt = dt.AddMinutes(QuarofenStr.SubStr(rec.InvTime, 3, 2).ToInteger());

            return DateTime.Now - dt;
        }

        /// <summary>
        /// The zero age that GetBatchAge returns for a batch without sales gives false. Otherwise a
        /// close is due once the first sale is at least 24 hours old.
        /// </summary>
        public bool NeedBatchClose(string regno, int batchNo)
        {
            TimeSpan age = GetBatchAge(regno, batchNo);
            if (age == TimeSpan.Zero)
                return false;

            return age.TotalHours >= 24;
        }

        public int CountBatchTxns(string regno, int batchNo)
        {
            string filter = "REGNO = " + environment.EmDatabase.Driver.FormatString(regno) + " AND BATCHNO = " + batchNo.ToString();
            return environment.EmDatabase.RetailSales.Count(filter);
        }

        /// <summary>
        /// Runs closeBatchBackground through Quest.Progress, with the form that owns ownerControl.
        /// The argument array order (register number, then batch number) must match how
        /// closeBatchBackground unpacks it.
        /// </summary>
        public void CloseBatch(string regno, int batchNo, Control ownerControl)
        {
            Form ownerForm = ownerControl.FindForm();
            Quest.Progress("Εκδοση Ζ...", closeBatchBackground, new object[] { regno, batchNo }, ownerForm);
        }

        /// <summary>
        /// Within one transaction on the environment's driver, rebuilds the batch totals and makes
        /// an Em sale record from them. It then inserts or updates the batch, inserts, posts and
        /// bridges the sale, records the last invoice number for its type and series, and sets the
        /// batch as the register's last. Any failure rolls everything back and is rethrown.
        /// </summary>
        private void closeBatchBackground(object sender, DoWorkEventArgs a)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            object[] args = (object[])a.Argument;

            string regno = (string)args[0];
            int batchNo = (int)args[1];

            environment.EmDatabase.Driver.BeginTransaction();

            try
            {
                RetailRegisterRec register = environment.EmDatabase.RetailRegisters.LoadRec(regno);
                // Throwing inside the try means the transaction already begun is rolled back.
                if (register == null)
                    throw new Exception("Η ταμειακή με κωδικό '" + regno + "' δεν βρέθηκε");

                bool isNewBatch = false;
                RetailBatchRec batch = AccumulateBatchRec(regno, batchNo, ref isNewBatch);

                SaleRec sale = CreateEmSalesRec(register, batch);

                sale.ConvertPricesForDatabase();
                
                // isNewBatch comes from AccumulateBatchRec, so an existing batch row is rewritten
                // rather than inserted a second time.
                if (isNewBatch)
                    batch.Insert();
                else
                    batch.Update();

                sale.Insert();
                sale.InsertLines();

                sale.Post(true);

                sale.PostToBridge(BridgeChangeType.Inserted);
                
                EmLogic.SetLastInvoiceNum(environment.EmDatabase, Em.Artabl.Pin.SaleTypes, sale.RelatedInvCode, sale.InvSeira, sale.InvNo);

                register.SetLastBatch(batch);
                register.Update();
                
                // Changed through SetLastBatch rather than the setter, so no CurrentRegister
                // notification is raised. The app's own register object is updated alongside the
                // record loaded above.
                CurrentRegister.SetLastBatch(batch);
                
                environment.EmDatabase.Driver.CommitTransaction();
            }
            catch (Exception ex)
            {
                environment.EmDatabase.Driver.RollbackTransaction();
                throw ex;
            }
        }

        /// <summary>
        /// Loads the existing batch row (isNewBatch false) or creates one (isNewBatch true). It
        /// stamps the row with today's date and the current HH:mm time and applies the VAT
        /// percentages. The totals are then filled only from the batch's sales. With no sales,
        /// every slot stays zero and TxnCount is 0.
        /// </summary>
        public RetailBatchRec AccumulateBatchRec(string regno, int batchNo, ref bool isNewBatch)
        {
            isNewBatch = false;
            RetailBatchRec result = environment.EmDatabase.RetailBatches.LoadRec(regno, batchNo);
            if (result == null)
            {
                result = (RetailBatchRec)environment.EmDatabase.RetailBatches.Create();
                result.RegNo = regno;
                result.BatchNo = batchNo;

                isNewBatch = true;
            }

            result.InvDate = DateTime.Today;
            result.InvTime = DateTime.Now.ToString("HH:mm");
            result.SetPercentageFromVatCategories(environment.EmDatabase.VatCategories);

            string filter = "REGNO = " + environment.EmDatabase.Driver.FormatString(regno) + " AND BATCHNO = " + batchNo.ToString();
            string order = "INVNO";

            List<RetailSaleRec> list = new List<RetailSaleRec>();
            environment.EmDatabase.RetailSales.LoadMany(filter, order, null, list, 0);

            // The totals of a batch loaded from the database start again from zero, as TxnCount
            // does, so they are not added on top of the stored ones.
            for (int i = 1; i <= 8; i++)
            {
                result.SetSub(i, 0);
                result.SetTax(i, 0);
                result.SetMixed(i, 0);
            }

            for (int i = 0; i < list.Count; i++)
            {
                RetailSaleRec saleRec = list[i];
                result.AddTotalsFromSave(saleRec);
            }

            result.TxnCount = list.Count;

            return result;
        }

        /// <summary>
        /// Sends the batch's Z report straight to the register's general Windows printer. A missing
        /// register throws before the report is built.
        /// </summary>
        public void PrintBatchZ(string regno, int batchNo, Control ownerControl)
        {
            RetailRegisterRec register = environment.EmDatabase.RetailRegisters.LoadRec(regno);
            if (register == null)
                throw new Exception("Η ταμειακή '" + regno + "' δεν βρέθηκε");

            BatchZReport report = new BatchZReport(this, regno, batchNo);

            Form ownerForm = ownerControl.FindForm();

            Executor exe = new Executor(report, Environment, null, ownerForm);

            BaseCriteria crit = new BaseCriteria(Environment.EmDatabase);

            ReportOutputInfo ro = new ReportOutputInfo();
            ro.Type = ReportOutputType.WindowsPrinter;
            ro.PrinterName = register.GeneralPrinterName;
            ro.PrinterInfo = PrinterManager.GetPrinterInfo(ro.PrinterName);

            exe.Execute(crit, ro);
        }
        #endregion

        #region X

        /// <summary>
        /// Same flow as PrintBatchZ, using the X journal report for the batch.
        /// </summary>
        public void PrintJournalsX(string regno, int batchNo, Control ownerControl)
        {
            RetailRegisterRec register = environment.EmDatabase.RetailRegisters.LoadRec(regno);
            if (register == null)
                throw new Exception("Η ταμειακή '" + regno + "' δεν βρέθηκε");

            JournalXReport report = new JournalXReport(this, regno, batchNo);

            Form ownerForm = ownerControl.FindForm();

            Executor exe = new Executor(report, Environment, null, ownerForm);

            BaseCriteria crit = new BaseCriteria(Environment.EmDatabase);

            ReportOutputInfo ro = new ReportOutputInfo();
            ro.Type = ReportOutputType.WindowsPrinter;
            ro.PrinterName = register.GeneralPrinterName;
            ro.PrinterInfo = PrinterManager.GetPrinterInfo(ro.PrinterName);

            exe.Execute(crit, ro);
        }

        #endregion -X-

        #region Shift information

        /// <summary>
        /// Prints the shift report for the register with the counted cash in the drawer, through
        /// the same Windows-printer output as the Z and X reports.
        /// </summary>
        public void PrintShiftInfo(string regno, decimal cashInDrawer, Control ownerControl)
        {
            RetailRegisterRec register = environment.EmDatabase.RetailRegisters.LoadRec(regno);
            if (register == null)
                throw new Exception("Η ταμειακή '" + regno + "' δεν βρέθηκε");

            CloseShiftReport report = new CloseShiftReport(register, cashInDrawer);

            Form ownerForm = ownerControl.FindForm();

            Executor exe = new Executor(report, Environment, null, ownerForm);

            BaseCriteria crit = new BaseCriteria(Environment.EmDatabase);

            ReportOutputInfo ro = new ReportOutputInfo();
            ro.Type = ReportOutputType.WindowsPrinter;
            ro.PrinterName = register.GeneralPrinterName;
            ro.PrinterInfo = PrinterManager.GetPrinterInfo(ro.PrinterName);

            exe.Execute(crit, ro);
        }
        #endregion 
    }
}

/*
 * Posts commercial documents to the bridge again as inserts, for a date range and the document
 * kinds the user picks. Before the run, onBeforeRun copies the company and year into the info
 * struct and shows a settings dialog. That dialog records six yes/no flags and an inclusive date
 * range in the same struct. The background run then goes through six sections in a fixed order:
 * sales, purchases, incomes, payments, document (axiogr) transactions and economic transactions.
 * It loads each selected kind with transferToBridge_loadRecs and calls
 * PostToBridge(BridgeChangeType.Inserted) on every record. Everything happens in one transaction,
 * so a failure in any section undoes all the postings.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using EvriRio;

namespace Management.Runnables
{
    class TransferToBridge : RunnableBase
    {
        Em.EmDatabase database;
        /// <summary>
        /// A struct held by value in a field; the dialog fills it and the background run reads it.
        /// </summary>
        transferToBridge_info info;

        public TransferToBridge(QuarofenEnvironment environment)
            : base(environment)
        {
            this.caption = "Μεταφορά σε γέφυρα";
            this.description = "Η επιλογή αυτή μεταφέρει τις διαφορές κινήσεις\r\nτης Εμπορικής Διαχείρισης στην γέφυρα, χωρίς διόρθωση της εγγραφής.";
            this.info = new transferToBridge_info();
        }

        protected override bool onBeforeRun(Form ownerForm)
        {
            this.info.compId = this.company.Id;
            this.info.year = this.year;
            // Returning false when the dialog is not confirmed with OK reports that the run should
            // not go ahead.
            if (!this.transferToBridge_getInfoFromUser(ownerForm)) return false;
            return true;
        }

        private bool transferToBridge_getInfoFromUser(Form ownerForm)
        {
            QuarofenForm f = new QuarofenForm();
            f.Text = "Ρυθμίσεις";

            f.SetSize(12, 50);

            f.Say(1, 1, "Μεταφορά κινήσεων στην Γέφυρα");
            f.Line(2, 1, 50);
            f.Say(3, 1, "Πωλήσεις");
            f.Say(4, 1, "Αγορές");
            f.Say(5, 1, "Εισπράξεις");
            f.Say(6, 1, "Πληρωμές");
            f.Say(7, 1, "Κιν. αξιογράφων");
            f.Say(8, 1, "Οικονομικές");
            f.Line(9, 1, 50);
            f.Say(10, 1, "Από ημ/νία");
            f.Say(11, 1, "Εως ημ/νία");

            // Each flag field is one character wide and is tied by its field name to the bound
            // model below. yesNoHandler rewrites whatever is typed into it.
            f.Get(3, 17, 1, "PVL", yesNoHandler);
            f.Get(4, 17, 1, "AGR", yesNoHandler);
            f.Get(5, 17, 1, "EIS", yesNoHandler);
            f.Get(6, 17, 1, "PLR", yesNoHandler);
            f.Get(7, 17, 1, "PIN", yesNoHandler);
            f.Get(8, 17, 1, "ECO", yesNoHandler);
            f.Get(10, 17, 10, "FROM");
            f.Get(11, 17, 10, "TO");

            IModel bound = new ModelBase();
            bound["PVL"] = "N";
            bound["AGR"] = "N";
            bound["EIS"] = "N";
            bound["PLR"] = "N";
            bound["PIN"] = "N";
            bound["ECO"] = "N";
            // The range defaults to today through today, stored as text and converted back with
            // Cv.ToDateTime once the dialog closes.
            bound["FROM"] = Cv.ToString(DateTime.Today);
            bound["TO"] = Cv.ToString(DateTime.Today);

            f.Bind(bound);

            if (f.ShowDialog(ownerForm) != DialogResult.OK) return false;

            // Each flag is kept as a bool decided by QuarofenStr.Yes on the normalised field text.
            // A kind whose flag is false makes transferToBridge_loadRecs return an empty list, so
            // its section posts nothing.
            this.info.sales = QuarofenStr.Yes(bound["PVL"]);
            this.info.purchases = QuarofenStr.Yes(bound["AGR"]);
            this.info.incomes = QuarofenStr.Yes(bound["EIS"]);
            this.info.payments = QuarofenStr.Yes(bound["PLR"]);
            this.info.axiogrTxns = QuarofenStr.Yes(bound["PIN"]);
            this.info.economics = QuarofenStr.Yes(bound["ECO"]);
            this.info.fromDate = Cv.ToDateTime(bound["FROM"]);
            this.info.toDate = Cv.ToDateTime(bound["TO"]);

            return true;
        }

        /// <summary>
        /// Normalises whatever was typed into the flag field: a yes becomes "N", anything else
        /// becomes "O". The defaults of "N" above therefore show as yes only if QuarofenStr.Yes
        /// accepts "N".
        /// </summary>
        bool yesNoHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            bool f = QuarofenStr.Yes(text);
            text = f ? "N" : "O";
            return true;
        }

        protected override void onRunBackground()
        {
            this.database = new Em.EmDatabase(new Em.EmEnvironment(this.environment), this.company.Id, this.year);
            this.database.OpenDatabase(false);

            int i = 0;
            // There is one progress step per section. The section heading reports the value before
            // the counter is increased and the records report the value after it. For sales, the
            // heading shows 0% and each sale shows 1*100/6 = 16%. Economic records reach 6*100/6 =
            // 100%.
            int num = 6;

            this.database.Driver.BeginTransaction();
            try
            {
                worker.ReportProgress(i++ * 100 / num, "Πωλήσεις");
                foreach (Em.SaleRec sale in transferToBridge_loadRecs(this.info.sales, "armast", this.database, "INVDTE", this.info.fromDate, this.info.toDate))
                {
                    worker.ReportProgress(i * 100 / num, "Πωλήσεις " + sale.InvCode + " " + sale.InvSeira + " " + sale.InvNo);
                    // Lines are loaded before posting so that PostToBridge works on a full
                    // document. The economic transactions below are posted without a LoadLines
                    // call.
                    sale.LoadLines();
                    sale.PostToBridge(BridgeChangeType.Inserted);
                }

                worker.ReportProgress(i++ * 100 / num, "Αγορές");
                foreach (Em.PurchRec purch in transferToBridge_loadRecs(this.info.purchases, "apmast", this.database, "INVDTE", this.info.fromDate, this.info.toDate))
                {
                    worker.ReportProgress(i * 100 / num, "Αγορές " + purch.InvCode + " " + purch.InvSeira + " " + purch.InvNo);
                    purch.LoadLines();
                    purch.PostToBridge(BridgeChangeType.Inserted);
                }

                worker.ReportProgress(i++ * 100 / num, "Εισπράξεις");
                foreach (Em.IncomeRec income in transferToBridge_loadRecs(this.info.incomes, "arcasr", this.database, "CASHDATE", this.info.fromDate, this.info.toDate))
                {
                    worker.ReportProgress(i * 100 / num, "Εισπράξεις " + income.InvCode + " " + income.InvSeira + " " + income.InvNo);
                    income.LoadLines();
                    income.PostToBridge(BridgeChangeType.Inserted);
                }

                worker.ReportProgress(i++ * 100 / num, "Πληρωμές");
                foreach (Em.PaymentRec payment in transferToBridge_loadRecs(this.info.payments, "apcass", this.database, "CASHDATE", this.info.fromDate, this.info.toDate))
                {
                    worker.ReportProgress(i * 100 / num, "Πληρωμές " + payment.InvCode + " " + payment.InvSeira + " " + payment.InvNo);
                    payment.LoadLines();
                    payment.PostToBridge(BridgeChangeType.Inserted);
                }

                worker.ReportProgress(i++ * 100 / num, "Κιν. Αξιογράφων");
                foreach (Em.AxiogrTxnRec axiogrTxn in transferToBridge_loadRecs(this.info.axiogrTxns, "axmast", this.database, "INVDTE", this.info.fromDate, this.info.toDate))
                {
                    worker.ReportProgress(i * 100 / num, "Αξιογράφων " + axiogrTxn.InvCode + " " + axiogrTxn.InvSeira + " " + axiogrTxn.InvNo);
                    axiogrTxn.LoadLines();
                    axiogrTxn.PostToBridge(BridgeChangeType.Inserted);
                }

                worker.ReportProgress(i++ * 100 / num, "Οικονομικές");
                foreach (Em.EcoTransactionRec economic in transferToBridge_loadRecs(this.info.economics, "ecmast", this.database, "CASHDATE", this.info.fromDate, this.info.toDate))
                {
                    worker.ReportProgress(i * 100 / num, "Οικονομικές " + economic.InvCode + " " + economic.InvSeira + " " + economic.InvNo);
                    economic.PostToBridge(BridgeChangeType.Inserted);
                }

                this.database.Driver.CommitTransaction();
            }
            catch (Exception ex)
            {
                this.database.Driver.RollbackTransaction();
                throw ex;
            }
            finally { this.database.Driver.CloseDatabase(); }
        }

        /// <summary>
        /// Returns an empty list when the kind was not selected, without touching the table.
        /// Otherwise it loads rows whose date field lies between from and to, with both ends
        /// included. The dates are formatted by the driver, the field name is quoted in backticks
        /// and the rows are ordered by that date.
        /// </summary>
        private ModelList transferToBridge_loadRecs(bool userPreference, string tableName, DatabaseWithTables database, string dateFieldName, DateTime from, DateTime to)
        {
            ModelList rs = new ModelList();
            if (!userPreference) return rs;
            Table t = database.GetTable(tableName);
            // For example, from 1 to 31 of a month with field INVDTE gives "`INVDTE` >= <from> AND
            // `INVDTE` <= <to>", with each date in the driver's literal format.
            string wh = "`" + dateFieldName + "` >= " + database.Driver.FormatDate(from) + " AND `" + dateFieldName + "` <= " + database.Driver.FormatDate(to);
            string orderBy = dateFieldName;
            rs = t.LoadMany(wh, orderBy);
            return rs;
        }

        /// <summary>
        /// Settings that run from the dialog to the background pass. compId and year come from the
        /// runnable itself, not from the user.
        /// </summary>
        struct transferToBridge_info
        {
            public bool sales;
            public bool purchases;
            public bool incomes;
            public bool payments;
            public bool axiogrTxns;
            public bool economics;

            public DateTime fromDate;
            public DateTime toDate;

            public string compId;
            public Year year;
        }
    }
}

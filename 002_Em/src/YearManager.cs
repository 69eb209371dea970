/*
 * Moves a company's data from the current year's database into the next year's, either when the
 * next year is opened or when the current one is closed. PerformYearOperation prepares the
 * next-year EmDatabase and hands a YearManagerInfo to a background worker, which runs a fixed list
 * of YearOperation subclasses in order. Each operation runs in its own transaction on the
 * next-year database and either creates or updates records. On opening, every selected record is
 * created anew. On closing, existing next-year records are loaded and updated, and missing ones
 * are created or skipped according to the info flags.
 */
using System;
using System.Collections.Generic;
using EvriRio;
using System.Windows.Forms;
using EvriRio.Controls2;
using System.ComponentModel;

/* **************************************************************
 * YearManager
 * Διαχειριστής Μετάβασης από έτος σε έτος.
 * Έχει σαν δράσεις:
 *      - Άνοιγμα Έτους
 *      - Κλείσιμο Έτους
 */

namespace Em
{
    /// <summary>
    /// Static entry point for opening and closing a year; it keeps no state of its own, and all
    /// run-time data travels in YearManagerInfo.
    /// </summary>
    public class YearManager
    {
        /// <summary>
        /// Κλήση των μεθόδων Επεξεργασίας
        /// </summary>
        public static void PerformYearOperation(EmDatabase database, System.Windows.Forms.Form ownerForm, YearManagerInfo info)
        {
            // op is passed to Quest.Progress as the caption of the whole run.
            string op = (info.IsOpeningYear ? "Άνοιγμα Έτους" : "Κλείσιμο Έτους");
            // Both databases are stored on info because the background worker receives only info
            // as its argument.
            info.Runtime_CurrYearDatabase = database;
            // The next-year database uses the same environment and company id and differs only by
            // info.NextYear.
            info.Runtime_NextYearDatabase = new EmDatabase(database.Environment, database.Company.Id, info.NextYear);
            // Opening creates an empty next-year database when none exists. Closing needs an
            // existing one and, when it is missing, returns without running anything and without
            // any message.
            if (info.IsOpeningYear)
            {
                if (!info.Runtime_NextYearDatabase.DatabaseExists()) //create empty database
                    info.Runtime_NextYearDatabase.CreateDatabase();
            }
            else //info.IsClosingYear
            {
                if (!info.Runtime_NextYearDatabase.DatabaseExists()) //cancel
                    return;
            }
            // The next-year database is opened and MigrateScheme is called on the calling thread
            // with ownerForm, before the background pass starts.
            info.Runtime_NextYearDatabase.OpenDatabase(true);
            info.Runtime_NextYearDatabase.MigrateScheme(ownerForm);
            // Quest.Progress runs bgYearOperation with info as the worker argument.
            Quest.Progress(op, bgYearOperation, info, ownerForm);
        }

        /// <summary>
        /// Runs on the background worker: it builds the fixed list of operations and runs them one
        /// after another against the two databases stored on info.
        /// </summary>
        private static void bgYearOperation(object sender, DoWorkEventArgs args)
        {
            BackgroundWorker bgw = sender as BackgroundWorker;
            YearManagerInfo info = args.Argument as YearManagerInfo;
            bgw.ReportProgress(0, "Ελεγχος αρχείων...");
            // Operations run in list order, and the boolean constructor arguments pick the
            // variant, so customers run before vendors and sales before purchases.
            List<YearOperation> ops = new List<YearOperation>();
            ops.Add(new YearOperationSettings());
            ops.Add(new YearOperationArtabl());
            ops.Add(new YearOperationItems());
            ops.Add(new YearOperationCustsVends(true));
            ops.Add(new YearOperationCustsVends(false));
            ops.Add(new YearOperationSalesPurchases(true));
            ops.Add(new YearOperationSalesPurchases(false));
            ops.Add(new YearOperationTransferProduction(true));
            ops.Add(new YearOperationTransferProduction(false));
            ops.Add(new YearOperationReceivables());
            ops.Add(new YearOperationAccounts());
            ops.Add(new YearOperationEconomicTxns());
            for (int i = 0; i < ops.Count; i++)
            {
                YearOperation op = ops[i];
                // Progress is the share of operations already started; with 12 operations, i = 6
                // reports (6*100)/12 = 50.
                bgw.ReportProgress((i * 100) / ops.Count, op.Caption);
                try
                {
                    // Each Run commits its own transaction, so when a later operation fails, the
                    // earlier ones stay committed in the next-year database.
                    op.Run(info.Runtime_CurrYearDatabase, info.Runtime_NextYearDatabase, info);
                }
                catch (Exception x)
                {
                    // The failing operation's caption is put in front of the message and the
                    // original exception is kept as the inner one; this ends the loop, so the
                    // remaining operations do not run.
                    throw new Exception(op.Caption + ":\r\n" + x.Message, x);
                }
            }
        }
    }

    /// <summary>
    /// Transfers customers (isCusts true) or vendors, plus their per-item price records; isCusts
    /// picks both the tables and the info flags.
    /// </summary>
    public class YearOperationCustsVends : YearOperation
    {
        private bool isCusts;
        public YearOperationCustsVends(bool isCusts)
        {
            this.isCusts = isCusts;
            caption = isCusts ? "Πελάτες" : "Προμηθευτές";
        }
        /// <summary>
        /// Persons go first, then the ItemCustomers or ItemVendors records, all in the same
        /// transaction.
        /// </summary>
        protected override void onRun()
        {
            transferPersons();
            transferPrices();
        }

        private void transferPersons()
        {
            string keyField = (isCusts ? "CUSTNO" : "VENDNO");
            // ignoreNotFound only matters when a year is closed, and only for records that do not
            // yet exist in the next year.
            bool ignoreNotFound = isCusts ? info.IgnoreNotFoundCustomers : info.IgnoreNotFoundVendors;
            // When set, apografi values are copied from the old record onto every written record,
            // new or existing.
            bool overwriteApografi = isCusts ? info.TransferCustomersApografi : info.TransferVendorsApografi;
            Table oldTable = (isCusts ? (Table)currEmDatabase.Customers : (Table)currEmDatabase.Vendors);
            Table newTable = (isCusts ? (Table)nextEmDatabase.Customers : (Table)nextEmDatabase.Vendors);
            // Walks every identity of the old table (empty filter) and writes one next-year record
            // for each.
            foreach (PrimaryKey pk in oldTable.LoadIdentities(string.Empty, keyField))
            {
                Record oldRec = (Record)oldTable.LoadRec(pk);
                Record newRec = null; //load
                bool newRecIsNew = false; //επιστρέφει αν πρόκειται για καινούργιο record που χρειζάζεται Insert
                // Opening always builds a new record from the old values and inserts it, without
                // looking for an existing one.
                if (info.IsOpeningYear)
                {
                    newRec = (Record)newTable.Create();
                    newRec.LoadValues(oldRec);
                    newRecIsNew = true;
                }
                else if (info.IsClosingYear)
                {
                    // Closing loads the next-year record with the same key; when it is absent,
                    // ignoreNotFound decides whether the person is skipped or created from the old
                    // values.
                    newRec = (Record)newTable.LoadRec(pk);
                    newRecIsNew = false;
                    if (newRec == null)
                    {
                        if (ignoreNotFound)
                            continue;
                        else
                        {
                            newRec = (Record)newTable.Create();
                            newRec.LoadValues(oldRec);
                            newRecIsNew = true;
                        }
                    }
                }
                //reset adders
                if (info.IsOpeningYear || newRecIsNew)
                {
                    // Only newly created records have their apografi and year-to-date adders
                    // reset; an existing record on closing keeps the totals it already has in the
                    // next year.
                    if (newRec is CustomerRec)
                    {
                        ((CustomerRec)newRec).ResetApografiAdders();
                        ((CustomerRec)newRec).ResetYearToDateAdders();
                    }
                    else if (newRec is VendorRec)
                    {
                        ((VendorRec)newRec).ResetApografiAdders();
                        ((VendorRec)newRec).ResetYearToDateAdders();
                    }
                }
                //apografi
                if (overwriteApografi) //only sync apografi with the old company (in both closing and opening year operations enabled)
                {
                    if (newRec is CustomerRec)
                    {
                        ((CustomerRec)newRec).GetApografiFrom((CustomerRec)oldRec);
                    }
                    else if (newRec is VendorRec)
                    {
                        ((VendorRec)newRec).GetApografiFrom((VendorRec)oldRec);
                    }
                }
                //
                if (newRecIsNew)
                    newRec.Insert();
                else
                    newRec.Update();
            }
        }

        /// <summary>
        /// Same create-or-update pass over the per-item price table, with no adder reset or
        /// apografi handling; the identities are loaded with a null key field argument.
        /// </summary>
        private void transferPrices()
        {
            bool ignoreNotFound = isCusts ? info.IgnoreNotFoundCustomers : info.IgnoreNotFoundVendors;
            Table oldTable = (isCusts ? (Table)currEmDatabase.ItemCustomers : (Table)currEmDatabase.ItemVendors);
            Table newTable = (isCusts ? (Table)nextEmDatabase.ItemCustomers : (Table)nextEmDatabase.ItemVendors);
            foreach (PrimaryKey pk in oldTable.LoadIdentities(string.Empty, null))
            {
                Record oldRec = (Record)oldTable.LoadRec(pk);
                Record newRec = null; //load
                bool newRecIsNew = false; //επιστρέφει αν πρόκειται για καινούργιο record που χρειζάζεται Insert
                if (info.IsOpeningYear)
                {
                    newRec = (Record)newTable.Create();
                    newRec.LoadValues(oldRec);
                    newRecIsNew = true;
                }
                else if (info.IsClosingYear)
                {
                    newRec = (Record)newTable.LoadRec(pk);
                    newRecIsNew = false;
                    if (newRec == null)
                    {
                        if (ignoreNotFound)
                            continue;
                        else
                        {
                            newRec = (Record)newTable.Create();
                            newRec.LoadValues(oldRec);
                            newRecIsNew = true;
                        }
                    }
                }
                if (newRecIsNew)
                    newRec.Insert();
                else
                    newRec.Update();
            }
        }
    }

    /// <summary>
    /// Carries sales or purchase documents dated in the next year, together with their lines and
    /// notes, into the next-year database.
    /// </summary>
    public class YearOperationSalesPurchases : YearOperation
    {
        private bool isSales;
        public YearOperationSalesPurchases(bool isSales)
        {
            this.isSales = isSales;
            caption = isSales ? "Πωλήσεις" : "Αγορές";
        }
        protected override void onRun()
        {
            // Runs only when TransferPendingOffersOrders is set.
            if (!info.TransferPendingOffersOrders)
                return;
            //
            string headerKeyField = isSales ? "INVCODE,SEIRA,INVNO" : "INVCODE,SEIRA,INVNO";
            // Selects documents dated on or after 1 January of the next year; with NextYear = 25
            // the filter reads INVDTE >= '2025-01-01'.
            string filter = "INVDTE >= '20" + info.NextYear + "-01-01'"; //old invoices will be inserted as new in the new year database
            Table oldTable = isSales ? (Table)currEmDatabase.Sales : (Table)currEmDatabase.Purchases;
            Table oldLinesTable = isSales ? (Table)currEmDatabase.SaleLines : (Table)currEmDatabase.PurchaseLines;
            Table newTable = isSales ? (Table)nextEmDatabase.Sales : (Table)nextEmDatabase.Purchases;
            Table newLinesTable = isSales ? (Table)nextEmDatabase.SaleLines : (Table)nextEmDatabase.PurchaseLines;
            //παραστατικά
            foreach (PrimaryKey hpk in oldTable.LoadIdentities(filter, headerKeyField))
            {
                Record oldRec = (Record)oldTable.LoadRec(hpk);
                Record newRec = null; //load
                bool newRecIsNew = false; //επιστρέφει αν πρόκειται για καινούργιο record που χρειζάζεται Insert
                if (info.IsOpeningYear)
                {
                    newRec = (Record)newTable.Create();
                    newRec.LoadValues(oldRec);
                    newRecIsNew = true;
                }
                else if (info.IsClosingYear)
                {
                    // On closing, a missing header is always created; documents have no
                    // ignore-not-found option.
                    newRec = (Record)newTable.LoadRec(hpk);
                    newRecIsNew = false;
                    if (newRec == null)
                    {
                        newRec = (Record)newTable.Create();
                        newRec.LoadValues(oldRec);
                        newRecIsNew = true;
                    }
                }
                //insert/update
                if (newRecIsNew)
                    newRec.Insert();
                else
                    newRec.Update();
                // Child rows are matched by the header key: INVCODE is quoted through the driver's
                // FormatString, while SEIRA and INVNO are written as bare values.
                string filterCondition = "INVCODE = " + currEmDatabase.Driver.FormatString(Cv.ToString(oldRec["INVCODE"])) +
                                 " AND SEIRA = " + Cv.ToString(oldRec["SEIRA"]) +
                                 " AND INVNO = " + Cv.ToString(oldRec["INVNO"]);
                // No fields are cleared. The child rows are then inserted when the header was
                // newly created and updated otherwise, following newRecIsNew.
                string[] fields_to_clear = new string[] { };
                //γραμμές
                this.copyRecordsBlock(oldLinesTable, newLinesTable, filterCondition, fields_to_clear, newRecIsNew);
                //παρατηρήσεις
                int fileflag = isSales ? 1 : 2;
                // ArNotes is shared by several document kinds, so FILEFLAG (1 for sales, 2 for
                // purchases) limits the copy to this kind's notes.
                this.copyRecordsBlock(currEmDatabase.ArNotes, nextEmDatabase.ArNotes, "FILEFLAG = " + fileflag.ToString() + " AND " + filterCondition, fields_to_clear, newRecIsNew);
            }
        }
    }

    /// <summary>
    /// Same flow as YearOperationSalesPurchases, applied to the Diakinisi tables (isTransfer true)
    /// or the Paragogi tables.
    /// </summary>
    public class YearOperationTransferProduction : YearOperation
    {
        private bool isTransfer;
        public YearOperationTransferProduction(bool isTransfer)
        {
            this.isTransfer = isTransfer;
            caption = isTransfer ? "Διακίνηση" : "Παραγωγή";
        }
        protected override void onRun()
        {
            // Shares the TransferPendingOffersOrders switch with sales and purchases.
            if (!info.TransferPendingOffersOrders)
                return;
            //
            string headerKeyField = isTransfer ? "INVCODE,SEIRA,INVNO" : "INVCODE,SEIRA,INVNO";
            string filter = "INVDTE >= '20" + info.NextYear + "-01-01'"; //old invoices will be inserted as new in the new year database
            Table oldTable = isTransfer ? (Table)currEmDatabase.Diakinisi : (Table)currEmDatabase.Paragogi;
            Table oldLinesTable = isTransfer ? (Table)currEmDatabase.DiakinisiLines : (Table)currEmDatabase.ParagogiLines;
            Table newTable = isTransfer ? (Table)nextEmDatabase.Diakinisi : (Table)nextEmDatabase.Paragogi;
            Table newLinesTable = isTransfer ? (Table)nextEmDatabase.DiakinisiLines : (Table)nextEmDatabase.ParagogiLines;
            //παραστατικά
            foreach (PrimaryKey hpk in oldTable.LoadIdentities(filter, headerKeyField))
            {
                Record oldRec = (Record)oldTable.LoadRec(hpk);
                Record newRec = null; //load
                bool newRecIsNew = false; //επιστρέφει αν πρόκειται για καινούργιο record που χρειζάζεται Insert
                if (info.IsOpeningYear)
                {
                    newRec = (Record)newTable.Create();
                    newRec.LoadValues(oldRec);
                    newRecIsNew = true;
                }
                else if (info.IsClosingYear)
                {
                    newRec = (Record)newTable.LoadRec(hpk);
                    newRecIsNew = false;
                    if (newRec == null)
                    {
                        newRec = (Record)newTable.Create();
                        newRec.LoadValues(oldRec);
                        newRecIsNew = true;
                    }
                }
                //insert/update
                if (newRecIsNew)
                    newRec.Insert();
                else
                    newRec.Update();
                string filterCondition = "INVCODE = " + currEmDatabase.Driver.FormatString(Cv.ToString(oldRec["INVCODE"])) +
                                 " AND SEIRA = " + Cv.ToString(oldRec["SEIRA"]) +
                                 " AND INVNO = " + Cv.ToString(oldRec["INVNO"]);
                string[] fields_to_clear = new string[] { };
                //γραμμές
                this.copyRecordsBlock(oldLinesTable, newLinesTable, filterCondition, fields_to_clear, newRecIsNew);
                //παρατηρήσεις
                int fileflag = isTransfer ? 3 : 4;
                // FILEFLAG 3 marks Diakinisi notes and 4 marks Paragogi notes in ArNotes.
                this.copyRecordsBlock(currEmDatabase.ArNotes, nextEmDatabase.ArNotes, "FILEFLAG = " + fileflag.ToString() + " AND " + filterCondition, fields_to_clear, newRecIsNew);
            }
        }
    }

    /// <summary>
    /// Transfers receivables that are still pending, with their lines and payments, and the
    /// receivable transactions dated in the next year.
    /// </summary>
    public class YearOperationReceivables : YearOperation
    {
        public YearOperationReceivables()
        {
            caption = "Αξιόγραφα";
        }
        protected override void onRun()
        {
            // Both steps depend on TransferPendingReceivables; when it is off, this operation
            // writes nothing.
            if (info.TransferPendingReceivables)
            {
                transferReceivables();
                transferPendingAxiogrTxns();
            }
        }

        private void transferReceivables()
        {
            //load old
            Table oldTable = currEmDatabase.Axiogrs;
            Table newTable = nextEmDatabase.Axiogrs;
            // Only headers with a non-zero PENDING value are carried over.
            foreach (PrimaryKey pk in oldTable.LoadIdentities("PENDING <> 0", "AX_ID"))
            {
                //the header
                var oldRec = (AxiogrRec)oldTable.LoadRec(pk);
                AxiogrRec newRec = null; //load
                bool newRecIsNew = true; //επιστρέφει αν πρόκειται για καινούργιο record που περιμένει Insert
                if (info.IsOpeningYear)
                {
                    newRec = (AxiogrRec)newTable.Create();
                    newRec.LoadValues(oldRec);
                    newRecIsNew = true;
                }
                else if (info.IsClosingYear)
                {
                    newRec = (AxiogrRec)newTable.LoadRec(pk);
                    newRecIsNew = false;
                    if (newRec == null)
                    {
                        newRec = (AxiogrRec)newTable.Create();
                        newRec.LoadValues(oldRec);
                        newRecIsNew = true;
                    }
                }
                //insert/update
                if (newRecIsNew)
                    newRec.Insert();
                else
                    newRec.Update();
                //the lines
                if (info.IsOpeningYear || newRecIsNew)
                {
                    // Lines and payments are copied only for headers written as new, matched by
                    // AX_ID; an existing next-year header on closing keeps its own lines and
                    // payments.
                    string filter = "AX_ID = " + newRec.AxId;
                    string[] fields_to_clear = new string[] { };
                    copyRecordsBlock(currEmDatabase.AxiogrLines, nextEmDatabase.AxiogrLines, filter, fields_to_clear, newRecIsNew);
                    copyRecordsBlock(currEmDatabase.AxiogrPayments, nextEmDatabase.AxiogrPayments, filter, fields_to_clear, newRecIsNew);
                }
            }
        }
        /// <summary>
        /// Carries receivable transactions dated from 1 January of the next year. For each one
        /// newly written, it also copies the matching AxiogrLines rows marked with TABLENAME
        /// 'axmast'.
        /// </summary>
        private void transferPendingAxiogrTxns()
        {
            Table oldTable = currEmDatabase.AxiogrTxns;
            Table newTable = nextEmDatabase.AxiogrTxns;
            string filter = "INVDTE >= '20" + info.NextYear + "-01-01'"; //old txns will be inserted as new in the new year database
            foreach (PrimaryKey pk in oldTable.LoadIdentities(filter, "INVCODE,SEIRA,INVNO"))
            {
                Record oldRec = oldTable.LoadRec(pk);
                Record newRec = null; //load
                bool newRecIsNew = false; //επιστρέφει αν πρόκειται για καινούργιο record που περιμένει Insert
                if (info.IsOpeningYear)
                {
                    newRec = (Record)newTable.Create();
                    newRec.LoadValues(oldRec);
                    newRecIsNew = true;
                }
                else if (info.IsClosingYear)
                {
                    newRec = newTable.LoadRec(pk);
                    newRecIsNew = false;
                    if (newRec == null)
                    {
                        newRec = (Record)newTable.Create();
                        newRec.LoadValues(oldRec);
                        newRecIsNew = true;
                    }
                }
                //insert/update
                if (newRecIsNew)
                    newRec.Insert();
                else
                    newRec.Update();
                //υπάρχουν σημειώσεις;
                if (info.IsOpeningYear || newRecIsNew)
                {
                                        string filterCondition =
                           "TABLENAME = " + "'axmast'" +
                     " AND INVCODE = " + nextEmDatabase.Driver.FormatString(Cv.ToString(oldRec["INVCODE"])) +
                     " AND SEIRA = " + Cv.ToString(oldRec["SEIRA"]) +
                     " AND INVNO = " + Cv.ToString(oldRec["INVNO"]);
                    // Each matching line is looked up by the same key in the next year and copied
                    // only when absent, so lines already there are neither duplicated nor
                    // overwritten.
                    foreach (PrimaryKey pkLine in currEmDatabase.AxiogrLines.LoadIdentities(filterCondition, string.Empty))
                    {
                        var oldLine = (AxiogrLineRec)currEmDatabase.AxiogrLines.LoadRec(pkLine);
                        var newLine = (AxiogrLineRec)nextEmDatabase.AxiogrLines.LoadRec(pkLine);
                        if (newLine == null)
                        {
                            newLine = (AxiogrLineRec)nextEmDatabase.AxiogrLines.Create();
                            newLine.LoadValues(oldLine);
                            if (newRecIsNew)
                                newLine.Insert();
                            else
                                newLine.Update();
                        }
                    }
                }
            }
        }
        private void transferReceivablesPersons()
        {
            //won't transfer them as they may be removed from lines at close year and new ones are added for new year
        }
    }
    
    /// <summary>
    /// Transfers the chart of accounts with the same create-or-update rules as customers and
    /// vendors.
    /// </summary>
    public class YearOperationAccounts : YearOperation
    {
        public YearOperationAccounts()
        {
            caption = "Λογαριασμοί";
        }
        protected override void onRun()
        {
            transferAccounts();
        }

        private void transferAccounts()
        {
            Table oldTable = currEmDatabase.Accounts;
            Table newTable = nextEmDatabase.Accounts;
            foreach (PrimaryKey pk in oldTable.LoadIdentities(string.Empty, "ACNTNO"))
            {
                AccountRec oldRec = (AccountRec)oldTable.LoadRec(pk);
                AccountRec newRec = null; //load
                bool newRecIsNew = false; //επιστρέφει αν πρόκειται για καινούργιο record που χρειζάζεται Insert
                if (info.IsOpeningYear)
                {
                    newRec = (AccountRec)newTable.Create();
                    newRec.LoadValues(oldRec);
                    newRecIsNew = true;
                }
                else if (info.IsClosingYear)
                {
                    newRec = (AccountRec)newTable.LoadRec(pk);
                    newRecIsNew = false;
                    if (newRec == null)
                    {
                        // On closing, a missing account is skipped when IgnoreNotFoundAccounts is
                        // set, and otherwise created from the old values.
                        if (info.IgnoreNotFoundAccounts)
                            continue;
                        else
                        {
                            newRec = (AccountRec)newTable.Create();
                            newRec.LoadValues(oldRec);
                            newRecIsNew = true;
                        }
                    }
                }
                //reset year-to-date
                if (info.IsOpeningYear || newRecIsNew)
                {
                    // Only new records start from zero adders; existing ones on closing keep their
                    // next-year totals.
                    newRec.ResetApografiAdders();
                    newRec.ResetYearToDateAdders();
                }
                //apografi
                if (info.TransferAccountsApografi)
                {
                    // When TransferAccountsApografi is set, apografi is copied onto every written
                    // account, new or existing.
                    newRec.GetApografiFrom(oldRec);
                }
                if (newRecIsNew)
                    newRec.Insert();
                else
                    newRec.Update();
            }
        }
    }
    
    /// <summary>
    /// Copies economic transactions dated from the next year on; they have no child records.
    /// </summary>
    public class YearOperationEconomicTxns : YearOperation
    {
        public YearOperationEconomicTxns()
        {
            caption = "Οικον. κινήσεις";
        }
        protected override void onRun()
        {
            // Runs only when TransferPendingEconomicTxns is set.
            if (!info.TransferPendingEconomicTxns)
                return;
            //
            Table oldTable = currEmDatabase.EcoTxns;
            Table newTable = nextEmDatabase.EcoTxns;
            // Filters on CASHDATE instead of INVDTE; e.g. NextYear = 25 gives CASHDATE >=
            // '2025-01-01'.
            string filter = "CASHDATE >= '20" + info.NextYear + "-01-01'"; //old txns will be inserted as new in the new year database
            // The listed key fields identify each transaction; on closing, an existing one with
            // the same key is updated in place.
            foreach (PrimaryKey pk in oldTable.LoadIdentities(filter, "CASHCODE,SEIRA,NUMBER"))
            {
                Record oldRec = oldTable.LoadRec(pk);
                Record newRec = null; //load
                bool newRecIsNew = false; //επιστρέφει αν πρόκειται για καινούργιο record που περιμένει Insert
                if (info.IsOpeningYear)
                {
                    newRec = (Record)newTable.Create();
                    newRec.LoadValues(oldRec);
                    newRecIsNew = true;
                }
                else if (info.IsClosingYear)
                {
                    newRec = newTable.LoadRec(pk);
                    newRecIsNew = false;
                    if (newRec == null)
                    {
                        newRec = (Record)newTable.Create();
                        newRec.LoadValues(oldRec);
                        newRecIsNew = true;
                    }
                }
                if (newRecIsNew)
                    newRec.Insert();
                else
                    newRec.Update();
            }
        }
    }

    /// <summary>
    /// Λειτουργία μεταφοράς δεδομένων από τα αρχεία του τρέχοντος έτους στο επόμενο έτος
    /// </summary>
    public class YearOperation
    {
        /// <summary>
        /// Set by Run just before onRun, so subclasses can rely on them only inside onRun.
        /// </summary>
        protected EmDatabase currEmDatabase;
        protected EmDatabase nextEmDatabase;
        protected YearManagerInfo info;
        /// <summary>
        /// Subclasses set the caption in their constructors; it labels the progress report and is
        /// put in front of error messages.
        /// </summary>
        protected string caption = string.Empty;

        public string Caption
        {
            get { return this.caption; }
        }

        /// <summary>
        /// Calls the custom overrided logic
        /// </summary>		
        public void Run(EmDatabase currYearDataMan, EmDatabase nextYearDataMan, YearManagerInfo info)
        {
            currEmDatabase = currYearDataMan;
            nextEmDatabase = nextYearDataMan;
            this.info = info;
            try
            {
                // Only the next-year database is in a transaction, while the current year is only
                // read. A failure inside onRun rolls back everything this operation wrote and is
                // rethrown.
                nextYearDataMan.Driver.BeginTransaction();
                onRun();
                nextYearDataMan.Driver.CommitTransaction();
            }
            catch (Exception x)
            {
                nextYearDataMan.Driver.RollbackTransaction();
                throw x;
            }
        }

        /// <summary>
        /// The base does nothing, so an operation that does not override it commits an empty
        /// transaction.
        /// </summary>
        protected virtual void onRun()
        {
        }

        /// <summary>
        /// Copies every old-table record that matches filter into newTable as a new record object
        /// and sets each field named in fieldsToClear to null (a null array clears nothing). It
        /// then inserts the record, or calls Update on it when insert is false.
        /// </summary>
        protected void copyRecordsBlock(Table oldTable, Table newTable, string filter, string[] fieldsToClear, bool insert)
        {
            foreach (Record oldRec in oldTable.LoadMany(filter, null))
            {
                Record newRec = (Record)newTable.Create();
                newRec.LoadValues(oldRec);
                if (fieldsToClear != null)
                {
                    foreach (string field in fieldsToClear)
                        newRec[field] = null;
                }
                if (insert)
                    newRec.Insert();
                else
                    newRec.Update();
            }
        }
    }
}

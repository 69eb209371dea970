/*
 * Reads revenue and expense entries from an Sx company database for the parameter date range and
 * adds them to a Package, routing each entry by its invoice code's settings. openDatabases must
 * run first to create sxDatabase, which every gather hook uses, and closeDatabases releases it.
 * Every hook asks getAnyInvCodeParams for the include, reverse and Lianiki flags of a code; these
 * are read from the revenue or expense type table once per code and then cached. Included
 * non-Lianiki entries become grouped per-party rows, while included Lianiki entries become
 * cash-register rows on the revenue side and a single other-expenses total on the expense side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvriRio;
using EvriRio.Gsis;
using Sx;

namespace Kepyo.MYF
{
    public class GatherStrategySx : GatherStrategy
    {
        /// <summary>
        /// Null until openDatabases runs; each strategy instance creates its own.
        /// </summary>
        private SxDatabase sxDatabase;
        /// <summary>
        /// Per-code flag caches, one per side, that live as long as this instance; since Gather
        /// makes one instance per side, each instance in practice fills only one of them.
        /// </summary>
        private Dictionary<string, invCodeParams> incomesInvCodeParamsCache = new Dictionary<string, invCodeParams>();
        private Dictionary<string, invCodeParams> expensesInvCodeParamsCache = new Dictionary<string, invCodeParams>();

        public GatherStrategySx(KepyoDatabase database, MyfParameters parameters)
            : base(database, parameters)
        {
        }

        protected override void openDatabases()
        {
            // The Sx database is opened for the company id and year of the KepyoDatabase, using an
            // environment built from its own.
            SxEnvironment env = new SxEnvironment(this.database.Environment);
            this.sxDatabase = new SxDatabase(env, database.Company.Id, database.Year);
            this.sxDatabase.OpenDatabase(false);
        }

        protected override void closeDatabases()
        {
            sxDatabase.CloseDatabase();
        }

        /// <summary>
        /// φέρνει την παράμετρο για την ένταξη στον ΜΥΦ.
        /// </summary>
        private void getIncomesInvCodeParams(string invCode, out bool include, out bool isReverse, out bool isLianiki)
        {
            getAnyInvCodeParams(true, invCode, out include, out isReverse, out isLianiki);
        }

        private void getExpensesInvCodeParams(string invCode, out bool include, out bool isReverse, out bool isLianiki)
        {
            getAnyInvCodeParams(false, invCode, out include, out isReverse, out isLianiki);
        }

        private void getAnyInvCodeParams(bool incomes, string invCode, out bool include, out bool isReverse, out bool isLianiki)
        {
            // The out values are cleared first so they are defined before the cached values
            // overwrite them.
            include = false;
            isReverse = false;
            isLianiki = false;

            Dictionary<string, invCodeParams> cache = incomes ? this.incomesInvCodeParamsCache : this.expensesInvCodeParamsCache;

            // Only the first request for a code reads the table; later requests, including those
            // for codes with no table record, are answered from the cache.
            if (!cache.ContainsKey(invCode))
            {
                invCodeParams item = new invCodeParams();

                SxtablRec tableRec;
                // Revenue codes are looked up among RevenueTypes and expense codes among
                // ExpenseTypes, so the same code may carry different flags on each side.
                tableRec = (SxtablRec)(incomes ? sxDatabase.Sxtabl.RevenueTypes : sxDatabase.Sxtabl.ExpenseTypes).LoadRec(invCode);

                // A code with no table record is cached as all false, so every entry with that
                // code is left out of all hooks without any error.
                if (tableRec == null)
                {
                    item.include = false;
                    item.isLianiki = false;
                    item.isReverse = false;
                }
                else
                {
                    // All three flags come from PaPar05: QuarofenStr.Yes at position 0 gives
                    // include, position 2 in the L letter set marks Lianiki, and position 4 in the
                    // A set marks reverse.
                    item.include = QuarofenStr.Yes(tableRec.PaPar05,0);
                    item.isLianiki = QuarofenStr.CharClass(tableRec.PaPar05, 2, "ΛλLl");
                    item.isReverse = QuarofenStr.CharClass(tableRec.PaPar05, 4, "AaΑα");
                 }
                cache.Add(invCode, item);
            }

            include = cache[invCode].include;
            isReverse = cache[invCode].isReverse;
            isLianiki = cache[invCode].isLianiki;
        }

        /// <summary>
        /// Sx entries are not reported as separate revenue invoices, so this step adds nothing.
        /// </summary>
        protected override void gatherRevenueInvoices(Package target)
        {
        }

        protected override void gatherGroupedRevenues(Package target)
        {
            // Inclusive date range on INVDTE, built with the driver's date formatting; the same
            // filter is used by all four gather hooks.
            string filter = "INVDTE >= " + sxDatabase.Driver.FormatDate(parameters.FromDate) + " AND INVDTE <= " + sxDatabase.Driver.FormatDate(parameters.ToDate);
            bool include = false;
            bool isReverse = false;
            bool isLianiki = false;

            // Only identity keys are loaded here: INVCODE decides the flags before any full record
            // is read, and INVCODE, SEIRA and INVNO identify the entry in error messages.
            foreach (PrimaryKey iEntry in this.sxDatabase.IncomesEntries.LoadIdentities(filter, "CUSTNO"))
            {
                getIncomesInvCodeParams(Cv.ToString(iEntry["INVCODE"]), out include, out isReverse, out isLianiki);
                // Lianiki codes are left to gatherCashRegisters, so each included entry reaches
                // exactly one of the two revenue hooks.
                if (include && !isLianiki)
                {
                    IncomesEntryRec entry = (IncomesEntryRec)this.sxDatabase.IncomesEntries.LoadRec(iEntry);
                    // A missing record or customer throws and aborts the whole Gather, while a
                    // customer that is merely excluded from Kepyo is skipped silently below.
                    if (entry == null)
                        throw new Exception("Δεν βρέθηκε η εγγραφή εσόδων " + Cv.ToString(iEntry["INVCODE"]) + "-" + Cv.ToString(iEntry["SEIRA"]) + "-" + Cv.ToString(iEntry["INVNO"]));

                    SxCustomerRec cust = this.sxDatabase.Customers.LoadRec(entry.CustNo);
                    if (cust == null)
                        throw new Exception("Δεν βρέθηκε ο πελάτης " + entry.CustNo + " από το παραστατικό " + entry.InvCode + "-" + entry.Seira + "-" + entry.InvNo);

                    if (cust.IncludeInKepyo)
                    {
                        // The Afm is checked only for included customers, so a bad Afm on an
                        // excluded customer never fails the run.
                        this.assertAfm(cust.Afm, "Ο πελάτης " + cust.CustNo);
                        // An entry counts as at least one transaction: a TxnsCount of 0 or less
                        // becomes 1, while 3 stays 3.
                        int txnsCount = Math.Max(entry.TxnsCount, 1);
                        // Net amounts remove the Kena and Parakrat parts: EpSub 100, KenaSub 10
                        // and ParakratSub 5 give 85, and the VAT is derived the same way.
                        decimal amountWithoutVat = entry.EpSub - entry.KenaSub - entry.ParakratSub;
                        decimal vatAmount = entry.EpTax - entry.KenaTax - entry.ParakratTax;
                        // The Myf amounts replace both values only when both are non-zero: MyfSub
                        // 80 with MyfTax 0 leaves the computed 85 in place.
                        if (entry.MyfSub != decimal.Zero && entry.MyfTax != decimal.Zero)
                        {
                            amountWithoutVat = entry.MyfSub;
                            vatAmount = entry.MyfTax;
                        }
                        // isReverse is passed through unchanged; the amounts are not negated here,
                        // unlike in gatherOtherExpenses.
                        target.AddGroupedRevenue(cust.Afm, cust.Company, isReverse, amountWithoutVat, vatAmount, entry.InvDate, txnsCount);
                        if (parameters.ShowInvoices)
                        {
                            // The source row carries the amounts actually reported, after any Myf
                            // override.
                            target.RevenuesSources.Add(new TxnSource(QuarofenProgram.Sx, entry.InvCode + " " + entry.InvNo, entry.InvDate, entry.Company, amountWithoutVat, vatAmount));
                        }
                    }
                }
            }
        }

        protected override void gatherGroupedExpenses(Package target)
        {
            string filter = "INVDTE >= " + sxDatabase.Driver.FormatDate(parameters.FromDate) + " AND INVDTE <= " + sxDatabase.Driver.FormatDate(parameters.ToDate);
            bool include = false;
            bool isReverse = false;
            bool isLianiki = false;

            // Mirrors gatherGroupedRevenues for the expense side, reading ExpensesEntries,
            // ExpenseTypes flags and Vendors.
            foreach (PrimaryKey iEntry in this.sxDatabase.ExpensesEntries.LoadIdentities(filter, "VENDNO")) //προμηθευτής
            {
                getExpensesInvCodeParams(Cv.ToString(iEntry["INVCODE"]), out include, out isReverse, out isLianiki);
                if (include && !isLianiki)
                {
                    ExpensesEntryRec entry = (ExpensesEntryRec)this.sxDatabase.ExpensesEntries.LoadRec(iEntry);
                    if (entry == null)
                        throw new Exception("Δεν βρέθηκε η εγγραφή εξόδων " + Cv.ToString(iEntry["INVCODE"]) + "-" + Cv.ToString(iEntry["SEIRA"]) + "-" + Cv.ToString(iEntry["INVNO"]));

                    SxVendorRec vend = this.sxDatabase.Vendors.LoadRec(entry.VendNo);
                    if (vend == null)
                        throw new Exception("Δεν βρέθηκε ο προμηθευτής " + entry.VendNo + " από το παραστατικό " + entry.InvCode + "-" + entry.Seira + "-" + entry.InvNo);

                    if (vend.IncludeInKepyo)
                    {
                        this.assertAfm(vend.Afm, "Ο προμηθευτής " + vend.VendNo);
                        int txnsCount = Math.Max(entry.TxnsCount, 1);
                        decimal amountWithoutVat = entry.EpSub - entry.KenaSub - entry.ParakratSub;
                        decimal vatAmount = entry.EpTax - entry.KenaTax - entry.ParakratTax;
                        if (entry.MyfSub != decimal.Zero && entry.MyfTax != decimal.Zero)
                        {
                            amountWithoutVat = entry.MyfSub;
                            vatAmount = entry.MyfTax;
                        }
                        // Unlike the revenue side, the vendor's NonObligedForKepyo flag is also
                        // passed into the grouped expense.
                        target.AddGroupedExpense(vend.Afm, vend.Company, isReverse, amountWithoutVat, vatAmount, vend.NonObligedForKepyo, entry.InvDate, txnsCount);
                        if (parameters.ShowInvoices)
                        {
                            target.ExpensesSources.Add(new TxnSource(QuarofenProgram.Sx, entry.InvCode + " " + entry.InvNo, entry.InvDate, entry.Company, amountWithoutVat, vatAmount));
                        }
                    }
                }
            }
        }

        protected override void gatherCashRegisters(Package target)
        {
            string filter = "INVDTE >= " + sxDatabase.Driver.FormatDate(parameters.FromDate) + " AND INVDTE <= " + sxDatabase.Driver.FormatDate(parameters.ToDate);
            bool include = false;
            bool isReverse = false;
            bool isLianiki = false;

            // Walks the same income entries as gatherGroupedRevenues but keeps only included
            // Lianiki codes.
            foreach (PrimaryKey iEntry in sxDatabase.IncomesEntries.LoadIdentities(filter, "CUSTNO")) // ταμ.: πελάτης
            {
                getIncomesInvCodeParams(Cv.ToString(iEntry["INVCODE"]), out include, out isReverse, out isLianiki);
                if (include)
                {
                    if (isLianiki)
                    {
                        IncomesEntryRec entry = (IncomesEntryRec)this.sxDatabase.IncomesEntries.LoadRec(iEntry);
                        if (entry == null)
                            throw new Exception("Δεν βρέθηκε η εγγραφή εσόδων " + Cv.ToString(iEntry["INVCODE"]) + "-" + Cv.ToString(iEntry["SEIRA"]) + "-" + Cv.ToString(iEntry["INVNO"]));

                        // A customer is optional here: an empty CustNo skips the lookup, but a
                        // customer that is set must exist and be included, otherwise the entry is
                        // skipped by continue.
                        if (entry.CustNo.Length > 0)
                        {
                            SxCustomerRec cust = this.sxDatabase.Customers.LoadRec(entry.CustNo);
                            if (cust == null)
                                throw new Exception("Δεν βρέθηκε ο πελάτης " + entry.CustNo + " από το παραστατικό " + entry.InvCode + "-" + entry.Seira + "-" + entry.InvNo);
                            if (!cust.IncludeInKepyo)
                                continue;
                        }

                        string cashRegister = string.Empty;
                        // The cash-register code is translated through the CashRegisters table to
                        // its PaPar01 value, which becomes the reported id. An entry with no code
                        // is grouped under an empty id, and an unknown code throws.
                        if (entry.CashRegister.Length > 0)
                        {
                            SxtablRec cashRegTab = (SxtablRec)this.sxDatabase.Sxtabl.CashRegisters.LoadRec(entry.CashRegister);
                            if (cashRegTab == null)
                                throw new Exception("Δεν βρέθηκε η ταμειακή " + entry.CashRegister + " στην εγγραφή " + Cv.ToString(iEntry["INVCODE"]) + "-" + Cv.ToString(iEntry["SEIRA"]) + "-" + Cv.ToString(iEntry["INVNO"]));
                            cashRegister = cashRegTab.PaPar01;
                        }
                        // Same net-amount and Myf rule as the grouped hooks, but there is no Afm
                        // check and no transaction count.
                        decimal amountWithoutVat = entry.EpSub - entry.KenaSub - entry.ParakratSub;
                        decimal vatAmount = entry.EpTax - entry.KenaTax - entry.ParakratTax;
                        if (entry.MyfSub != decimal.Zero && entry.MyfTax != decimal.Zero)
                        {
                            amountWithoutVat = entry.MyfSub;
                            vatAmount = entry.MyfTax;
                        }

                        target.AddGroupedCashRegister(cashRegister, amountWithoutVat, vatAmount, entry.InvDate, isReverse);
                        if (parameters.ShowInvoices)
                        {
                            target.CashRegSources.Add(new TxnSource(QuarofenProgram.Sx, entry.InvCode + " " + entry.InvNo, entry.InvDate, entry.Company, amountWithoutVat, vatAmount));
                        }
                    }
                }
            }
        }

        protected override void gatherOtherExpenses(Package target)
        {
            string filter = "INVDTE >= " + sxDatabase.Driver.FormatDate(parameters.FromDate) + " AND INVDTE <= " + sxDatabase.Driver.FormatDate(parameters.ToDate);
            bool include = false;
            bool isReverse = false;
            bool isLianiki = false;

            // Counterpart of gatherCashRegisters for expenses: included Lianiki expense entries,
            // with an optional vendor, are summed into one other-expenses total on the Package.
            foreach (PrimaryKey iEntry in sxDatabase.ExpensesEntries.LoadIdentities(filter, "VENDNO")) // ταμ.: προμηθευτής
            {
                getExpensesInvCodeParams(Cv.ToString(iEntry["INVCODE"]), out include, out isReverse, out isLianiki);
                if (include)
                {
                    if (isLianiki)
                    {
                        ExpensesEntryRec entry = (ExpensesEntryRec)this.sxDatabase.ExpensesEntries.LoadRec(iEntry);
                        if (entry == null)
                            throw new Exception("Δεν βρέθηκε η εγγραφή εξόδων " + Cv.ToString(iEntry["INVCODE"]) + "-" + Cv.ToString(iEntry["SEIRA"]) + "-" + Cv.ToString(iEntry["INVNO"]));

                        if (entry.VendNo.Length > 0)
                        {
                            SxVendorRec vend = this.sxDatabase.Vendors.LoadRec(entry.VendNo);
                            if (vend == null)
                                throw new Exception("Δεν βρέθηκε ο προμηθευτής " + entry.VendNo + " από το παραστατικό " + entry.InvCode + "-" + entry.Seira + "-" + entry.InvNo);
                            if (!vend.IncludeInKepyo)
                                continue;
                        }

                        decimal amountWithoutVat = entry.EpSub - entry.KenaSub - entry.ParakratSub;
                        decimal vatAmount = entry.EpTax - entry.KenaTax - entry.ParakratTax;
                        // Reverse codes are subtracted: an entry of 100 and a reverse entry of 30
                        // leave a total of 70.
                        int sign = 1;
                        if (isReverse)
                            sign = -1;
                        if (entry.MyfSub != decimal.Zero && entry.MyfTax != decimal.Zero)
                        {
                            amountWithoutVat = entry.MyfSub;
                            vatAmount = entry.MyfTax;
                        }
                        // The sign is applied after any Myf override, so the signed value is the
                        // one reported.
                        target.OtherExpensesAmountWithoutVat += amountWithoutVat * sign;
                        target.OtherExpensesVatAmount += vatAmount * sign;
                        // Overwritten by every entry, so the total ends up dated with the last
                        // entry processed.
                        target.OtherExpensesDate = entry.InvDate;
                        if (parameters.ShowInvoices)
                        {
                            // The source row gets the unsigned amounts, so a reverse entry shows
                            // as positive here even though it was subtracted from the total.
                            target.OtherExpensesSources.Add(new TxnSource(QuarofenProgram.Sx, entry.InvCode + " " + entry.InvNo, entry.InvDate, entry.Company, amountWithoutVat, vatAmount));
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Cached flags of one invoice code, as filled by getAnyInvCodeParams.
        /// </summary>
        private class invCodeParams
        {
            public bool include;
            public bool isReverse;
            public bool isLianiki;
        }
    }
}

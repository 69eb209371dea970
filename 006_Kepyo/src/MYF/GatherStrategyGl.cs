/*
 * Fills the same Package categories as the Em strategy, but from general-ledger entries in the
 * inclusive RDATE range that have WINFLAG '1'. Each category is selected by its own flag column
 * equal to capital or small N, in either Latin or Greek letters. The entry's own Myf amounts,
 * counts and reverse flag are passed on unchanged, or signed only for other expenses.
 * openDatabases must run first, because every gather method reads through glDatabase.
 */
using System;
using EvriRio;
using EvriRio.Gsis;
using Gl;

namespace Kepyo.MYF
{
    public class GatherStrategyGl : GatherStrategy
    {
        /// <summary>
        /// Null until openDatabases runs, and used by every gather method after that.
        /// </summary>
        private GlDatabase glDatabase;
        
        public GatherStrategyGl(KepyoDatabase database, MyfParameters parameters)
            : base(database, parameters)
        {
        }
        
        protected override void openDatabases()
        {
            GlEnvironment glEnvironment = new GlEnvironment(database.Environment);
            glDatabase = new GlDatabase(glEnvironment, database.Company.Id, database.Year);
            glDatabase.OpenDatabase(false);
        }
        
        protected override void closeDatabases()
        {
            glDatabase.CloseDatabase();
        }
        
        /// <summary>
        /// The ledger source contributes no individual revenue invoices; its revenues go only to
        /// gatherGroupedRevenues.
        /// </summary>
        protected override void gatherRevenueInvoices(Package target)
        {
        }
        
        protected override void gatherGroupedRevenues(Package target)
        {
            string sqlCondition
                = "RDATE >= " + glDatabase.Driver.FormatDate(parameters.FromDate)
                + " AND RDATE <= " + glDatabase.Driver.FormatDate(parameters.ToDate);
            // The four literals cover Latin N, n and Greek Ν, ν, which look alike, so an entry
            // flagged with any of them is selected.
            sqlCondition += " AND (MYF_XONDR_PVL = 'N' OR MYF_XONDR_PVL = 'n' OR MYF_XONDR_PVL = 'Ν' OR MYF_XONDR_PVL = 'ν')";
            sqlCondition += " AND WINFLAG = '1'";
            foreach (EntryRec txn in glDatabase.Entries.LoadMany(sqlCondition,"MYF_COMPANY"))
            {
                // Entries with a zero MyfTxnsCount, or not flagged for inclusion, are skipped. The
                // count is passed to AddGroupedRevenue as the last argument.
                if (txn.MyfTxnsCount != 0 && txn.MyfIncludeInKepyo)
                {
                    assertAfm(txn.MyfAfm, string.Concat("Η εγγραφή ", txn.Code, "-", txn.Count, "-",  txn.Date));
                    // The reverse status is passed as a boolean produced by QuarofenStr.Yes,
                    // rather than by negating the amounts, so the Package applies it.
                    target.AddGroupedRevenue(txn.MyfAfm, txn.MyfCompany, QuarofenStr.Yes(txn.MyfIsReverse), txn.MyfCleanAmount, txn.MyfVatAmount, txn.Date, txn.MyfTxnsCount);
                    if (parameters.ShowInvoices)
                    {
                        target.RevenuesSources.Add(new TxnSource(
                                QuarofenProgram.Gl,
                                txn.Code + " " + txn.TempNum,
                                txn.Date,
                                txn.MyfCompany,
                                txn.MyfCleanAmount,
                                txn.MyfVatAmount
                            ));
                    }
                }
            }
        }
        
        protected override void gatherGroupedExpenses(Package target)
        {
            string sqlCondition
                = "RDATE >= " + glDatabase.Driver.FormatDate(parameters.FromDate)
                + " AND RDATE <= " + glDatabase.Driver.FormatDate(parameters.ToDate);
            // Uses the MYF_XONDR_AGR column with the same four-letter match and WINFLAG filter as
            // revenues.
            sqlCondition += " AND (MYF_XONDR_AGR = 'N' OR MYF_XONDR_AGR = 'n' OR MYF_XONDR_AGR = 'Ν' OR MYF_XONDR_AGR = 'ν')";
            sqlCondition += " AND WINFLAG = '1'";
            foreach (EntryRec txn in glDatabase.Entries.LoadMany(sqlCondition,"MYF_COMPANY"))
            {
                if (txn.MyfTxnsCount != 0 && txn.MyfIncludeInKepyo)
                {
                    assertAfm(txn.MyfAfm, string.Concat("Η εγγραφή ", txn.Code, "-", txn.Count, "-",  txn.Date));
                    // Unlike the Em source, the non-obliged flag and the transaction count come
                    // from the entry itself, not from a vendor record.
                    target.AddGroupedExpense(txn.MyfAfm, txn.MyfCompany, QuarofenStr.Yes(txn.MyfIsReverse), txn.MyfCleanAmount, txn.MyfVatAmount, txn.MyfNonObligedForKepyo, txn.Date, txn.MyfTxnsCount);
                    if (parameters.ShowInvoices)
                    {
                        target.ExpensesSources.Add(new TxnSource(
                                QuarofenProgram.Gl,
                                txn.Code + " " + txn.TempNum,
                                txn.Date,
                                txn.MyfCompany,
                                txn.MyfCleanAmount,
                                txn.MyfVatAmount
                            ));
                    }
                }
            }
        }
        
        /// <summary>
        /// Adds one grouped cash-register call per flagged entry, tagged with the register's
        /// PaPar01. There is no MyfTxnsCount check here, unlike the other ledger categories.
        /// </summary>
        protected override void gatherCashRegisters(Package target)
        {
            string sqlCondition
                = "RDATE >= " + glDatabase.Driver.FormatDate(parameters.FromDate)
                + " AND RDATE <= " + glDatabase.Driver.FormatDate(parameters.ToDate);
            sqlCondition += " AND (MYF_LIAN_PVL = 'N' OR MYF_LIAN_PVL = 'n' OR MYF_LIAN_PVL = 'Ν' OR MYF_LIAN_PVL = 'ν')";
            sqlCondition += " AND WINFLAG = '1'";
            foreach (EntryRec txn in glDatabase.Entries.LoadMany(sqlCondition,"MYF_COMPANY"))
            {
                if (txn.MyfIncludeInKepyo)
                {
                    GltablRec rec = null;
                    // The register table is read only when the entry names a register. An empty
                    // code or a missing record yields an empty register id, which is the same id
                    // the Em source uses for sales not tied to a machine.
                    if (txn.MyfCashRegister.Length > 0)
                    {
                        rec = (GltablRec)(glDatabase.Gltabl.CashRegisters.LoadRec(txn.MyfCashRegister));
                    }
                    Boolean isReverse = QuarofenStr.Yes(txn.MyfIsReverse);
                    target.AddGroupedCashRegister(
                            rec == null ? String.Empty : rec.PaPar01,
                            txn.MyfCleanAmount, 
                            txn.MyfVatAmount,
                            txn.Date,
                            isReverse
                        );
                    if (parameters.ShowInvoices)
                    {
                        target.CashRegSources.Add(new TxnSource(
                                QuarofenProgram.Gl,
                                txn.Code + " " + txn.TempNum,
                                txn.Date,
                                txn.MyfCompany,
                                txn.MyfCleanAmount,
                                txn.MyfVatAmount
                            ));
                    }
                }
            }
        }
        
        /// <summary>
        /// Adds flagged entries to the package's other-expenses totals, and OtherExpensesDate ends
        /// as the date of the last entry enumerated.
        /// </summary>
        protected override void gatherOtherExpenses(Package target)
        {
            string sqlCondition
                = "RDATE >= " + glDatabase.Driver.FormatDate(parameters.FromDate)
                + " AND RDATE <= " + glDatabase.Driver.FormatDate(parameters.ToDate);
            sqlCondition += " AND (MYF_OTHER_EXP = 'N' OR MYF_OTHER_EXP = 'n' OR MYF_OTHER_EXP = 'Ν' OR MYF_OTHER_EXP = 'ν')";
            sqlCondition += " AND WINFLAG = '1'";
            foreach (EntryRec txn in glDatabase.Entries.LoadMany(sqlCondition, "MYF_COMPANY"))
            {
                if (txn.MyfTxnsCount != 0 && txn.MyfIncludeInKepyo)
                {
                    // Reverse entries are subtracted from the totals, but the source row below
                    // keeps the entry's unsigned amounts.
                    Int32 sign = (QuarofenStr.Yes(txn.MyfIsReverse)) ? -1 : 1;
                    target.OtherExpensesAmountWithoutVat += txn.MyfCleanAmount * sign;
                    target.OtherExpensesVatAmount += txn.MyfVatAmount * sign;
                    target.OtherExpensesDate = txn.Date;
                    if (parameters.ShowInvoices)
                    {
                        target.OtherExpensesSources.Add(new TxnSource(
                                QuarofenProgram.Gl,
                                txn.Code + " " + txn.TempNum,
                                txn.Date,
                                txn.MyfCompany,
                                txn.MyfCleanAmount,
                                txn.MyfVatAmount
                            ));
                    }
                }
            }
        }
    }
}

/*
 * Assembles a Package for one period by choosing a subclass that reads entries from the configured
 * source, and it chooses separately for the revenue side and the expense side. Each chosen
 * subclass opens its databases, adds records to the shared Package and closes again. Gather is the
 * entry point: it fills the header from MyfParameters, runs each enabled side in a fixed call
 * order, and sorts the result by Afm at the end. Subclasses override the empty hooks they can
 * serve and use the two assertion helpers to reject bad amounts or tax numbers.
 */
using System;
using EvriRio;
using EvriRio.Gsis;

namespace Kepyo.MYF
{
    public class GatherStrategy
    {
        /// <summary>
        /// Set once in the constructor and read by every hook of the instance, for example for
        /// source settings, company, year and date range.
        /// </summary>
        protected KepyoDatabase database;
        protected MyfParameters parameters;

        /// <summary>
        /// Protected, so only subclasses call it; Gather obtains its instances from createStrategy,
        /// one per enabled side.
        /// </summary>
        protected GatherStrategy(KepyoDatabase database, MyfParameters parameters)
        {
            this.database = database;
            this.parameters = parameters;
        }

        public static Package Gather(KepyoDatabase database, MyfParameters parameters)
        {
            Package res =  new Package();
            res.ActorAfm = parameters.ActorAfm;
            // Month is taken from ToMonth, so a range spanning several months is labelled with its
            // closing month.
            res.Month = parameters.ToMonth;
            res.Year = parameters.Year;
            res.Branch = parameters.Branch;
            if (parameters.IncludeRevenues)
            {
                // The revenue hooks run in this order: revenue invoices, grouped revenues, cash
                // registers; all of them write into the same Package res.
                GatherStrategy revenuesStrategy = createStrategy(database, parameters, true);
                try
                {
                    revenuesStrategy.openDatabases();
                    revenuesStrategy.gatherRevenueInvoices(res);
                    revenuesStrategy.gatherGroupedRevenues(res);
                    revenuesStrategy.gatherCashRegisters(res);
                }
                finally
                {
                    // Runs even when opening or a gather step throws, so closeDatabases may be
                    // reached after a failed openDatabases.
                    revenuesStrategy.closeDatabases();
                }
            }
            if (parameters.IncludeExpenses)
            {
                // A separate instance, chosen from the vendor-side setting, so revenues and
                // expenses may come from different sources.
                GatherStrategy expensesStrategy = createStrategy(database, parameters, false);
                try
                {
                    expensesStrategy.openDatabases();
                    expensesStrategy.gatherGroupedExpenses(res);
                    expensesStrategy.gatherOtherExpenses(res);
                }
                finally
                {
                    expensesStrategy.closeDatabases();
                }
            }
            // Sorting happens once, after both sides have added their rows, so the final order
            // does not depend on which side supplied a row.
            res.SortByAfm();
            return res;
        }

        /// <summary>
        /// forRevenues picks the customer-side or vendor-side source setting, which is then tested
        /// against letter sets that each list a Latin and a Greek letter in both cases.
        /// </summary>
        protected static GatherStrategy createStrategy(KepyoDatabase database, MyfParameters parameters, bool forRevenues)
        {
            string source = forRevenues ? database.CompanySettings.CustsSygkentrotikesSource : database.CompanySettings.VendsSygkentrotikesSource;
            if (QuarofenStr.CharClass(source, "EeΕε"))
                return new GatherStrategyEm(database, parameters);
            else if (QuarofenStr.CharClass(source, "GgΓγLlΛλ"))
                return new GatherStrategyGl(database, parameters);
            else if (QuarofenStr.CharClass(source, "SsΣσ"))
                return new GatherStrategySx(database, parameters);
            else
            {
                // A setting matching none of the sets gets the same strategy as the E case.
                return new GatherStrategyEm(database, parameters);
            }
        }

        /// <summary>
        /// The hooks are empty by default, so a subclass that does not override one adds nothing
        /// for that step, and Gather's calls to it have no effect.
        /// </summary>
        protected virtual void openDatabases()
        {
        }

        protected virtual void closeDatabases()
        {
        }

        protected virtual void gatherRevenueInvoices(Package target)
        {
        }

        protected virtual void gatherGroupedRevenues(Package target)
        {
        }

        protected virtual void gatherGroupedExpenses(Package target)
        {
        }

        protected virtual void gatherCashRegisters(Package target)
        {
        }

        protected virtual void gatherOtherExpenses(Package target)
        {
        }

        /// <summary>
        /// Throws when the amount has digits past the second decimal: 12.345 rounds to 12.35 and
        /// differs, so it fails, while 12.30 rounds to itself and passes.
        /// </summary>
        protected void assertTwoDecimals(decimal amount, string identificationCaption)
        {
            if (amount != Math.Round(amount, 2, MidpointRounding.AwayFromZero))
                throw new Exception(identificationCaption + " έχει περισσότερα από 2 δεκαδικά ψηφία (" + Cv.ToString(amount) + ")");
        }

        /// <summary>
        /// Two checks in order: a null or whitespace-only value raises the blank-Afm message, then
        /// QuarofenStr.IsAfmValid must accept the value; errMsg prefixes both messages.
        /// </summary>
        protected void assertAfm(string afm, string errMsg)
        {
            if (afm == null || afm.Trim().Length == 0)
            {
                throw new Exception(errMsg + " έχει κενό ΑΦΜ");
            }
            if (!QuarofenStr.IsAfmValid(afm, null))
            {
                throw new Exception(errMsg + string.Format(" ΑΦΜ: {0} έχει εσφαλμένο ΑΦΜ", afm));
            }
        }
    }
}

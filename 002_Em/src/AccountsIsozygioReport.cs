/*
 * Prints a trial balance of accounts, either for one chosen month or for the year so far.
 * CreateCriteria builds the options form, and Prepare keeps the filled criteria and sets the final
 * caption. The paginator then calls onHeaderNeeded for the two-row column header and onRun for the
 * body. onRun loads the keys of the accounts that match the criteria and passes each loaded record
 * to printMainRec. printMainRec works out the opening, debit, credit and closing figures, drops
 * rows the filters exclude, and adds each printed row into a shared Totals that printTotals prints
 * at the end.
 */
using System;
using System.Collections.Generic;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;
using System.Windows.Forms;

namespace Em
{
    class AccountsIsozygioReport : EmReportBase
    {
        /// <summary>
        /// Set once by the constructor; it chooses the caption and, in printMainRec, whether
        /// movement comes from monthly slots or from the year-to-date fields.
        /// </summary>
        bool isPeriodic;
        /// <summary>
        /// Stays null until Prepare runs, so onRun and printMainRec need Prepare to have been
        /// called first.
        /// </summary>
        Criteria criteria;
        /// <summary>
        /// Running sums for the grand-total row; onRun resets them so that a second run does not
        /// add onto the first.
        /// </summary>
        Totals totals = new Totals();

	    public AccountsIsozygioReport(bool isPeriodic, EmDatabase database)
		    :base(database)
        {
            this.isPeriodic = isPeriodic;
            // This is a provisional caption, which Prepare replaces with one that names the month
            // or the year.
            Caption        = isPeriodic ? "Ισοζύγιο Περιόδου" : "Ισοζύγιο Χρήσης";
        }
        public override EvriRio.Reports.Criteria.BaseCriteria CreateCriteria()
        {
            // The criteria form gets the constructor's provisional caption, because Prepare has
            // not yet added the month or year.
            return new Criteria(base.database, Caption, isPeriodic);
        }
        public override bool Prepare(BaseCriteria criteria, EvriRio.ReportOutputInfo output, Form ownerForm)
        {
            // Only this report's own Criteria type carries MonthIndex and the two filter flags, so
            // any other criteria object is rejected before it is used.
            if (!(criteria is Criteria)) throw new ArgumentException("Criteria is wrong type");
            this.criteria = (Criteria)criteria;
            // MonthIndex is zero-based, since its default is the current month minus one, so it
            // indexes the month-name table directly.
            if (isPeriodic) Caption = "Ισοζύγιο "+QuarofenUi.MonthsGenitive[this.criteria.MonthIndex]+" "+database.Year.ToString(true);
            else            Caption = "Ισοζύγιο Χρήσης "+database.Year.ToString(true);
            return true;
        }
        protected override void onHeaderNeeded(IReportPaginator paginator)
        {
            base.standardPageHeader(paginator);

            // The text columns in both header rows add up to 55 characters (10+30+15 and
            // 20+20+15), so the four 14-wide amount columns line up under the same positions on
            // both rows.
            paginator.AddString("Κωδικός",       10, HorizontalAlignment.Left);
            paginator.AddString("Επωνυμία",      30, HorizontalAlignment.Left);
            paginator.AddString("Τηλέφωνο 1",    15, HorizontalAlignment.Left);
            paginator.AddString("Προηγούμενο",   14, HorizontalAlignment.Right);
            paginator.AddString("",              14, HorizontalAlignment.Right);
            paginator.AddString("",              14, HorizontalAlignment.Right);
            paginator.AddString("Νέο",           14, HorizontalAlignment.Right);
            paginator.LineFinished(null);

            paginator.AddString("Ονομα Υπευθύνου",   20, HorizontalAlignment.Left);
            paginator.AddString("Επώνυμο",           20, HorizontalAlignment.Left);
            paginator.AddString("Τηλέφωνο 2",        15, HorizontalAlignment.Left);
            paginator.AddString("Υπόλοιπο",          14, HorizontalAlignment.Right);
            paginator.AddString("Χρέωση",            14, HorizontalAlignment.Right);
            paginator.AddString("Πίστωση",           14, HorizontalAlignment.Right);
            paginator.AddString("Υπόλοιπο",          14, HorizontalAlignment.Right);
            paginator.LineFinished(null);

            paginator.SeparatorLine(false);
        }
        protected override void onRun(IReportPaginator paginator)
        {
            totals.Reset();

            // The SQL filter and sort order come from the criteria, which decide which accounts
            // are loaded and in what order; the period filters are applied later, one record at a
            // time.
            List<PrimaryKey> identities = database.Accounts.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
            for (int i=0; i<identities.Count; i++)
            {
                // On cancel the method returns at once, so neither the totals row nor
                // ReportFinished is emitted.
                if (paginator.Canceled) return;
                // Progress is the share of keys already handled: with 200 keys, i=50 reports 25.
                // Count is at least 1 inside the loop, so this never divides by zero.
                paginator.NotifyProgress(i*100/identities.Count);

                AccountRec rec = (AccountRec)database.Accounts.LoadRec(identities[i]);
                // A key whose record does not load is skipped and adds nothing to the totals.
                if (rec==null) continue;

                printMainRec(paginator, rec);
            }

            // The totals include only the accounts that printMainRec actually printed.
            printTotals(paginator);
            paginator.ReportFinished();
        }
        void printMainRec(IReportPaginator paginator, AccountRec rec)
        {
            decimal prevDebit = 0;
            decimal prevCredit = 0;
            decimal debit = 0;
            decimal credit = 0;

            // Both modes start from the opening entries ApXrevsh and ApPistvsh.
            prevDebit = rec.ApXrevsh;
            prevCredit = rec.ApPistvsh;

            if (isPeriodic)
            {
                // Months before the chosen one are rolled into the opening figures. With ApXrevsh
                // 100, ApPistvsh 30 and MonthIndex 2, debits of 10 and 0 in slots 0 and 1 and no
                // credits in slots 12 and 13 give prevDebit 110, prevCredit 30 and an opening
                // balance of 80.
                for (int m=0; m<criteria.MonthIndex; m++)
                {
                    prevDebit += QuarofenStr.GetMonthlySum(rec.Ypoloipa, m);
                    prevCredit += QuarofenStr.GetMonthlySum(rec.Ypoloipa, m+12);
                }
                // Continuing the example, the chosen month's debit of 15 and credit of 25 give a
                // closing balance of 80+15-25 = 70.
                debit = QuarofenStr.GetMonthlySum(rec.Ypoloipa, criteria.MonthIndex);
                credit = QuarofenStr.GetMonthlySum(rec.Ypoloipa, criteria.MonthIndex+12);
            }
            else
            {
                // The yearly mode uses the year-to-date totals as its movement, so its opening
                // balance is only the opening entries.
                debit = rec.YtdXr;
                credit = rec.YtdPi;
            }

            // Balances are debit minus credit, so a positive figure is a debit balance.
            decimal openingBalance = prevDebit-prevCredit;
            decimal closingBalance = openingBalance+debit-credit;

            // Both filters run after the balances are computed but before anything is printed or
            // totalled, so a skipped account leaves no trace in the grand totals.
            if (criteria.AccountsWithoutTxns==false && credit==0 && debit==0) return;
            if (criteria.AccountsWithZeroBalance==false && closingBalance==0) return;

            paginator.AddString(rec.AccountNo,  10,  HorizontalAlignment.Left);
            paginator.AddString(rec.Company,    30,  HorizontalAlignment.Left);
            paginator.AddString(rec.Phone1,     15,  HorizontalAlignment.Left);
            paginator.LineFinished(rec);

            paginator.AddString(rec.Contact1,   20,  HorizontalAlignment.Left);
            paginator.AddString(rec.Contact2,   20,  HorizontalAlignment.Left);
            paginator.AddString(rec.Phone2,     15,  HorizontalAlignment.Left);
            paginator.AddDecimal(openingBalance,14,  2);
            paginator.AddDecimal(debit,         14,  2);
            paginator.AddDecimal(credit,        14,  2);
            paginator.AddDecimal(closingBalance,14,  2);
            paginator.LineFinished(rec);

            // The argument order is (opening, credit, debit).
            totals.Update(openingBalance, credit, debit);
        }
        void printTotals(IReportPaginator paginator)
        {
            paginator.SeparatorLine(false);

            // The label and the two empty cells take up 20+20+15 columns, the same widths as the
            // contact row, so the totals fall under the four amount columns.
            paginator.AddString("Γενικά σύνολα",             20, HorizontalAlignment.Left);
            paginator.AddEmptyCell(20);
            paginator.AddEmptyCell(15);
            paginator.AddDecimal(totals.PreviousBalance,     14,  2);
            paginator.AddDecimal(totals.Debit,               14,  2);
            paginator.AddDecimal(totals.Credit,              14,  2);
            // The grand closing balance is rebuilt from the summed parts. Each row's closing is
            // opening+debit-credit, so this equals the sum of the printed closing balances.
            paginator.AddDecimal(totals.PreviousBalance+totals.Debit-totals.Credit, 14,  2);
            paginator.LineFinished(null);

            paginator.SeparatorLine(false);
        }

        /// <summary>
        /// The base type supplies the account selection together with GetSqlFilter and GetSqlOrder,
        /// and this class adds a period picker in periodic mode plus the two display filters.
        /// </summary>
        public class Criteria : BaseCriteriaAccounts
        {
            bool isPeriodic;

            public Criteria(EmDatabase database, string caption, bool isPeriodic)
                :base(database, caption, (isPeriodic ? "accountsIsozygioPeriod" : "accountsIsozygioYear"))
            {
                this.isPeriodic = isPeriodic;

                if (isPeriodic)
                {
                    criteria.Add(new GapCriterio());
                    // The default value is the current month minus one, as text, so in March the
                    // picker starts on index 2.
                    criteria.Add(new SelectCriterio("Περίοδος", "MonthIndex", QuarofenUi.GetMonthsOptions(), (DateTime.Today.Month - 1).ToString()));
                }

                criteria.Add(new GapCriterio());
                // Both filters default to true, so by default every account that passes the SQL
                // filter is printed.
                criteria.Add(new BooleanCriterio("Λογαριασμοί χωρίς κίνηση", "AccountsWithoutTxns", true));
                criteria.Add(new BooleanCriterio("Λογαριασμοί με μηδενικό υπόλοιπο", "AccountsWithZeroBalance", true));
            }
            public bool AccountsWithoutTxns
            {
                get { return Cv.ToBool(this["AccountsWithoutTxns"]); }
            }
            public bool AccountsWithZeroBalance
            {
                get { return Cv.ToBool(this["AccountsWithZeroBalance"]); }
            }
            /// <summary>
            /// This is read only when isPeriodic is set, because the yearly form never adds the
            /// MonthIndex criterion.
            /// </summary>
            public int MonthIndex
            {
                get { return Cv.ToInteger(this["MonthIndex"]); }
            }
        }
        /// <summary>
        /// A plain accumulator that onRun resets once per run; its three sums feed printTotals.
        /// </summary>
        class Totals
        {
            public decimal PreviousBalance;
            public decimal Credit;
            public decimal Debit;
            public void Reset()
            {
                PreviousBalance = 0;
                Credit = 0;
                Debit = 0;
            }
            public void Update(decimal prevBalance, decimal credit, decimal debit)
            {
                PreviousBalance += prevBalance;
                Credit += credit;
                Debit += debit;
            }
        }
    }
}

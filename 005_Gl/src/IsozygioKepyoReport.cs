/*
 * Produces the balance list for flagged accounts, either as a readable report or, for binary file
 * output, as fixed-width HDR and TRB lines. Prepare picks the format from the output type,
 * onHeaderNeeded writes the column captions or the single HDR line, and onRun walks the flagged
 * accounts in code order through runSingleAccount. Along the way it sums degree-1 amounts and
 * balances into fields that callers read through the four properties after the run.
 */
using System;
using System.Collections.Generic;
using EvriRio;
using System.Windows.Forms;

namespace Gl
{
    internal class IsozygioKepyoReport : GlReportBase
    {
        IsozygioKepyoHeaderData headerData;
        bool includeZeroAccounts;
        EvriRio.Reports.Criteria.BaseCriteria criteria;
        /// <summary>
        /// False only for ReportOutputType.BinaryFile; the header and row code branch on it.
        /// </summary>
        bool readableFormat;

        // Statistical data
        decimal xreTotal;
        decimal pisTotal;

        /// <summary>
        /// xreBalance collects the non-negative balances and pisBalance the negative ones, so
        /// pisBalance stays at zero or below.
        /// </summary>
        decimal xreBalance;
        decimal pisBalance;

        public IsozygioKepyoReport(GlDatabase database , IsozygioKepyoHeaderData headerData, bool includeZeroAccounts)
            : base(database)
        {
            this.Caption = "Ισοζύγιο ΚΕΠΥΟ";

            this.headerData = headerData;
            this.includeZeroAccounts = includeZeroAccounts;
        }

        public decimal XreTotal { get { return xreTotal; } }
        public decimal PisTotal { get { return pisTotal; } }
        public decimal XreBalance { get { return xreBalance; } }
        public decimal PisBalance { get { return pisBalance; } }

        public override EvriRio.Reports.Criteria.BaseCriteria CreateCriteria()
        {
            // Returns plain criteria with nothing report-specific; the headerData and
            // includeZeroAccounts passed to the constructor shape the output instead.
            return new EvriRio.Reports.Criteria.BaseCriteria(this.database, null, null);
        }

        public override bool Prepare(EvriRio.Reports.Criteria.BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
        {
            this.criteria = criteria;
            // The binary .TRB file output switches to the fixed-format export lines; every other
            // output type gets the readable layout.
            this.readableFormat = output.Type != ReportOutputType.BinaryFile;
            return true;
        }

        protected override void onHeaderNeeded(IReportPaginator paginator)
        {
            if (this.readableFormat)
            {
                standardPageHeader(paginator);
                paginator.AddString("Λογαριασμός", 25, HorizontalAlignment.Left);
                paginator.AddString("Περιγραφή", 35, HorizontalAlignment.Left);
                paginator.AddString("Υπόλοιπο", 16, HorizontalAlignment.Right);
                paginator.LineFinished(null);
                paginator.SeparatorLine(false);
            }
            else
            {
                // AFM is forced to exactly 9 characters: shorter values are right-padded with
                // zeros, so 1234567 becomes 123456700, and longer ones are cut to the first nine.
                string safeAFM = (headerData.AFM.Length < 9) ? headerData.AFM.PadRight(9, '0') :
                    headerData.AFM.Substring(0, 9);
                // Each bound is written as the month padded to two digits, followed by characters
                // 2 and 3 of the year text; the two bounds are joined with a dash after HDR.
                string from = headerData.FromDate.Month.ToString().PadLeft(2, '0') +
                    headerData.FromDate.Year.ToString().Substring(2, 2);
                string to = headerData.ToDate.Month.ToString().PadLeft(2, '0') +
                    headerData.ToDate.Year.ToString().Substring(2, 2);

                string hdr = "HDR" + safeAFM + from + "-" + to;
                paginator.AddString(hdr, hdr.Length, HorizontalAlignment.Left);
                paginator.LineFinished(null);
            }
        }

        protected override void onRun(IReportPaginator paginator)
        {
            AccountsTable accounts = this.database.Accounts;

            // The SQL accepts the flag as a Latin or Greek letter in either case and sorts by
            // account code; a loaded record is reported only if its IsoKepyo property is also
            // true.
            List<PrimaryKey> list = accounts.LoadIdentities("(ISOKEPYO = 'N' OR ISOKEPYO = 'n' OR ISOKEPYO = 'Ν' OR ISOKEPYO = 'ν')", "GLACNT");

            for (int i = 0; i < list.Count; ++i)
            {
                paginator.NotifyProgress(i * 100 / list.Count);

                PrimaryKey key = list[i];
                AccountRec rec = (AccountRec)accounts.LoadRec(key);
                if (rec == null)
                    continue;

                if (rec.IsoKepyo == false)
                    continue;

                runSingleAccount(paginator, rec);
            }

            paginator.ReportFinished();
        }

        private void runSingleAccount(IReportPaginator paginator, AccountRec rec)
        {
            decimal apoxre = rec.ApogXre + rec.CreditGetYear(false);
            decimal apospi = rec.ApogPis + rec.DebitGetYear(false);
            decimal ypol = apoxre - apospi;

            // The totals take only degree-1 accounts and are updated before the zero check, so a
            // zero-balance degree-1 account still counts even when it is not printed.
            if (Cv.ToInteger(rec.Degree) == 1)
            {
                this.xreTotal += apoxre;
                this.pisTotal += apospi;

                if (ypol >= 0)
                {
                    this.xreBalance += ypol;
                }
                else
                {
                    this.pisBalance += ypol;
                }
            }

            // Zero balances are printed only when includeZeroAccounts was set.
            if (ypol == 0 && this.includeZeroAccounts == false)
                return;

            if (this.readableFormat)
            {
                paginator.AddString(rec.Account, 25, HorizontalAlignment.Left);
                paginator.AddString(rec.Description, 35, HorizontalAlignment.Left);
                paginator.AddDecimal(ypol, 16, 2);
                paginator.LineFinished(rec);
            }
            else
            {
                // The TRB line holds the account padded to 25, the description padded to 75, a
                // sign, and the absolute balance right-aligned in 16 with its dot removed
                // afterwards, so 1234.50 ends as the 15-character field ending in 123450.
                string text = "TRB"
                    + QuarofenStr.PadRight(rec.Account, 25, ' ')
                    + QuarofenStr.PadRight(rec.Description, 75, ' ')
                    + (ypol >= 0 ? '+' : '-')
                    + Cv.ToString(Math.Abs(ypol), 2).PadLeft(16).Replace(".", "");

                paginator.AddString(text, text.Length, HorizontalAlignment.Left);
                paginator.LineFinished(null);
            }
        }
    }
}

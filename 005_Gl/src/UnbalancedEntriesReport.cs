/*
 * Finds entries whose lines do not balance and prints each one with its summed amounts and their
 * difference, optionally followed by its individual lines. onRun loads the entry keys that match
 * the date and entry-state filter plus WINFLAG = '1'. For each key it loads all lines sharing its
 * RCODE and RCOUNT in LINENO order and hands them to workOnEntry, which prints only when the two
 * sums differ. The ShowLines criterion controls both the extra header line and the per-line
 * detail, so onHeaderNeeded and workOnEntry must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports.Criteria;

namespace Gl
{
    internal class UnbalancedEntriesReport : GlReportBase
    {
        /// <summary>
        /// Set by Prepare; onHeaderNeeded, onRun and workOnEntry all read it.
        /// </summary>
        private Criteria criteria;

        public UnbalancedEntriesReport(GlDatabase database)
            : base(database)
        {
            this.Caption = "Μη ισοσκελισμένες εγγραφές";
        }

        public override BaseCriteria CreateCriteria()
        {
            return new Criteria(this.database, this.Caption);
        }

        public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
        {
            if (criteria is Criteria == false)
            {
                throw new ArgumentException("Criteria is wrong type");
            }
            this.criteria = (Criteria)criteria;
            return true;
        }

        protected override void onHeaderNeeded(IReportPaginator paginator)
        {
            this.standardPageHeader(paginator);

            paginator.AddString("Ημ/νία", 8, HorizontalAlignment.Left);
            paginator.AddString("Κωδ.Εγγρ", 8, HorizontalAlignment.Left);
            paginator.AddString("Α/Α Εγγρ", 8, HorizontalAlignment.Left);
            paginator.AddString("Περιγραφή", 30, HorizontalAlignment.Left);
            paginator.AddString("Παραστατικό", 30, HorizontalAlignment.Left);
            paginator.AddString("Χρέωση", 15, HorizontalAlignment.Right);
            paginator.AddString("Πίστωση", 15, HorizontalAlignment.Right);
            paginator.AddString("Διαφορά", 15, HorizontalAlignment.Right);
            paginator.LineFinished(null);

            // The second caption line spans 26 + 15 + 4 + 35 cells, the same lead-in that
            // workOnEntry uses for each detail line.
            if (this.criteria.ShowLines)
            {
                paginator.AddEmptyCell(26);
                paginator.AddString("Λογαριασμός", 15, HorizontalAlignment.Left);
                paginator.AddEmptyCell(4);
                paginator.AddString("Περιγραφή", 35, HorizontalAlignment.Left);
                paginator.LineFinished(null);
            }

            paginator.SeparatorLine(false);
        }

        protected override void onRun(IReportPaginator paginator)
        {
            // WINFLAG = '1' is always added on top of the date and entry-state filter.
            string sCriteria = SqlSyntax.And(this.criteria.GetSqlFilter(), "WINFLAG = '1'");
            List<PrimaryKey> list = this.database.Entries.LoadIdentities(sCriteria, this.criteria.GetSqlOrder());

            for (int i = 0; i < list.Count; ++i)
            {
                if (paginator.Canceled)
                    return;
                paginator.NotifyProgress(i * 100 / list.Count);
                PrimaryKey key = list[i];
                // RCODE and RCOUNT pick out one entry; its lines are reloaded with the values
                // formatted by the database driver, ordered by LINENO, so the first line supplies
                // the entry's date, code and texts.
                string cr = "RCODE = " + this.database.Driver.FormatString(Cv.ToString(key["RCODE"]))
                    + " AND RCOUNT = " + this.database.Driver.FormatDecimal(Cv.ToInteger(key["RCOUNT"]));
                List<EntryRec> recList = new List<EntryRec>();
                this.database.Entries.LoadMany(cr, "LINENO", null, recList, 0);

                // Keys whose lines all fail to load are skipped.
                if (recList.Count > 0)
                {
                    EntryRec topRec = recList[0];
                    workOnEntry(paginator, topRec, recList);
                }
            }

            paginator.ReportFinished();
        }

        private void workOnEntry(IReportPaginator paginator, EntryRec topRec, List<EntryRec> lines)
        {
            decimal debit = 0;
            decimal credit = 0;
            foreach (EntryRec rec in lines)
            {
                debit += rec.Debit;
                credit += rec.Credit;
            }

            // Exact decimal comparison: an entry is listed only when its sums differ, e.g. debit
            // 100.00 and credit 90.50 print a difference of 9.50, always shown as a positive
            // amount.
            if (credit == debit)
                return;

            paginator.AddDate(topRec.Date, 8);
            paginator.AddString(topRec.Code, 8, HorizontalAlignment.Right);
            paginator.AddInteger(topRec.Count, 8);
            paginator.AddString(topRec.Remark, 30, HorizontalAlignment.Left);
            paginator.AddString(topRec.Parastatiko, 30, HorizontalAlignment.Left);
            paginator.AddDecimal(credit, 15, 2);
            paginator.AddDecimal(debit, 15, 2);
            paginator.AddDecimal(Math.Abs(credit - debit), 15, 2);
            paginator.LineFinished(topRec);

            if (this.criteria.ShowLines)
            {
                // Separators above and below set each entry's lines apart from the next entry row.
                paginator.SeparatorLine(false);
                foreach (EntryRec rec in lines)
                {
                    // 26 + 15 + 4 + 35 + 4 = 84 cells of lead-in equal the 8 + 8 + 8 + 30 + 30
                    // widths of the entry row, so each line's amounts fall under the two amount
                    // columns.
                    paginator.AddEmptyCell(26);
                    paginator.AddString(rec.AcntCode, 15, HorizontalAlignment.Left);
                    paginator.AddEmptyCell(4);
                    paginator.AddString(rec.AcntDescription, 35, HorizontalAlignment.Left);
                    paginator.AddEmptyCell(4);
                    paginator.AddDecimal(rec.Credit, 15, 2);
                    paginator.AddDecimal(rec.Debit, 15, 2);
                    paginator.LineFinished(rec);
                }
                paginator.SeparatorLine(false);
            }
        }

        #region Criteria

        public class Criteria : BaseCriteria
        {
            private DateRangeCriterio dateCrit;

            public Criteria(GlDatabase database, string caption)
                : base(database, caption, "unbalancedEntriesReport")
            {
                // The date range defaults from the database year's GetStartOfMonth(-1) up to its
                // GetToday value.
                dateCrit = new DateRangeCriterio("Ημερομηνία", "Date", database.Year.GetStartOfMonth(-1),
                    database.Year.GetToday());
                this.criteria.Add(dateCrit);
                this.criteria.Add(new GapCriterio());
                this.criteria.Add(new BooleanCriterio("Προσωρινές εγγραφές", "TemporaryEntries", true));
                this.criteria.Add(new BooleanCriterio("Λογιστικοποιημένες εγγραφές", "PermanentEntries", true));
                this.criteria.Add(new BooleanCriterio("Εμφάνιση γραμμών", "ShowLines", false));
            }

            /// <summary>
            /// The range criterion named "Date" is read back through the "DateFrom" and "DateTo"
            /// keys.
            /// </summary>
            public DateTime FromDate { get { return Cv.ToDateTime(this["DateFrom"]); } }
            public DateTime ToDate { get { return Cv.ToDateTime(this["DateTo"]); } }
            public bool TemporaryEntries { get { return Cv.ToBool(this["TemporaryEntries"]); } }
            public bool PermanentEntries { get { return Cv.ToBool(this["PermanentEntries"]); } }
            public bool ShowLines { get { return Cv.ToBool(this["ShowLines"]); } }

            protected override string onGetSqlFilter()
            {
                List<string> l = new List<string>();
                l.Add(this.dateCrit.GetSqlFilter(this.Database.Driver, this, "RDATE"));
                // A PERMNUM condition is added only when exactly one of the two boxes is set, with
                // PERMNUM = 0 for temporary entries; otherwise only the date filter applies.
                if (this.TemporaryEntries && this.PermanentEntries == false)
                    l.Add("PERMNUM = 0");
                else if (this.PermanentEntries && this.TemporaryEntries == false)
                    l.Add("PERMNUM <> 0");
                return SqlSyntax.And(l);
            }
        }

        #endregion Criteria
    }
}

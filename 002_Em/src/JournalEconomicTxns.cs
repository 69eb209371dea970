/*
 * Prints a journal of economic transactions for one chosen journal, optionally narrowed by date,
 * account and name ranges, one line per transaction with a signed amount. The nested Criteria
 * class collects the user's choices and builds the SQL filter. Prepare must run before the report
 * body: it stores the criteria and fills the per-type sign table that both printMasterLine and the
 * totals read. onRun loads the matching transaction identities in the chosen order and prints each
 * record. It feeds each record to the totals groups enabled in the criteria and to an
 * always-present grand total, then prints every group's sums at the end.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;
using Em.Artabl.Records;

namespace Em
{
    /// <summary>
    /// Journal of eco.txns; sorting capabilities
    /// </summary>
    class JournalEconomicTxns : EmReportBase
    {
        /// <summary>
        /// Holds the report's user choices; each criterion is registered under a variable name that
        /// the properties below read back through the base indexer and write through setField.
        /// </summary>
        public class Criteria : BaseCriteria
        {
            /// <summary>
            /// The date, account and name criteria are kept in fields as well as in the list
            /// because onGetSqlFilter needs them again to build their column conditions.
            /// </summary>
            private DateRangeCriterio dateCriterio;
            private LookupRangeCriterio acntCriterio;
            private LookupRangeCriterio nameCriterio;

            public Criteria(EmDatabase database)
                : base(database, "Ημερολόγια Οικονομικών κινήσεων", "journalsEcoTxns")
            {
                init();
            }

            void init()
            {
                // Every order ends with the document code, series and number fields, so rows that
                // tie on the leading field still come out in a stable document order.
                base.Orders.Add(new Order("Ημερομηνία", "cashdate, CASHCODE, seira, number"));
                base.Orders.Add(new Order("Κωδικό Λογαριασμού", "acntno, CASHDATE, CASHCODE, seira, number"));
                base.Orders.Add(new Order("Επωνυμία", "company, CASHDATE, CASHCODE, seira, number"));
                base.Orders.Add(new Order("Παραστατικό", "CASHCODE, seira, number"));

                // The date range defaults to the first day of the current month through today; its
                // variable name "Date" is the prefix that FromDate and ToDate extend with "From"
                // and "To".
                dateCriterio = new DateRangeCriterio("Ημερομηνία", "Date", QuarofenDate.StartOfMonth(DateTime.Today), DateTime.Today);
                acntCriterio = new LookupRangeCriterio("Λογαριασμός", "Account", ((EmDatabase)Database).Accounts, "ACNTNO", 10, "COMPANY", 20);
                nameCriterio = new LookupRangeCriterio("Επωνυμία", "Name", ((EmDatabase)Database).Accounts, "COMPANY", 30);

                criteria.Add(new OrderCriterio("Ταξινόμηση με", orders));
                criteria.Add(new GapCriterio());

                // The journal lookup only offers rows passing the journal sub-table's own SQL
                // filter; its variable name "Journal" is what JournalCode reads and onValidate
                // checks.
                criteria.Add(new SingleLookupCriterio("Ημερολόγιο", "Journal", ((EmDatabase)Database).Artabl, 
                    "PA_CODE", 4, "PA_DESCR", 30, 
                    ((SubTable)((EmDatabase)Database).Artabl.EcoTxnJournals).GetSqlFilter()));
                criteria.Add(dateCriterio);
                criteria.Add(acntCriterio);
                criteria.Add(nameCriterio);

                criteria.Add(new GapCriterio());
                criteria.Add(new BooleanCriterio("Σύνολα ημέρας", "TotalsPerDay", false));
                criteria.Add(new BooleanCriterio("Σύνολα λογαριασμού", "TotalsPerAccount", false));
                // Per-document-code totals default to on and the other two groupings to off; these
                // three flags decide which groups JournalEconomicTxns creates, updates and prints.
                criteria.Add(new BooleanCriterio("Σύνολα ανα παραστατικό", "TotalsPerCashCode", true));
            }

            public bool TotalsPerDay
            {
                get { return boolField("TotalsPerDay"); }
                set { setField("TotalsPerDay", value); }
            }

            public bool TotalsPerAccount
            {
                get { return boolField("TotalsPerAccount"); }
                set { setField("TotalsPerAccount", value); }
            }

            public bool TotalsPerCashCode
            {
                get { return boolField("TotalsPerCashCode"); }
                set { setField("TotalsPerCashCode", value); }
            }

            public string JournalCode
            {
                get { return Cv.ToString(this["Journal"]); }
                set { setField("Journal", value); }
            }

            public DateTime FromDate
            {
                // Reads the value the date criterion stores under its variable name plus "From";
                // Prepare leaves a bound out of the caption when it equals DateTime.MinValue.
                get { return Cv.ToDateTime(this[dateCriterio.VariableName + "From"]); }
                set { setField(dateCriterio.VariableName + "From", value); }
            }

            public DateTime ToDate
            {
                get { return Cv.ToDateTime(this[dateCriterio.VariableName + "To"]); }
                set { setField(dateCriterio.VariableName + "To", value); }
            }

            protected override bool onValidate(Form ownerForm)
            {
                // A journal is required because onGetSqlFilter builds its main condition from the
                // journal record, so validation stops here before the base checks run.
                if (JournalCode == null || JournalCode.Length == 0)
                {
                    Quest.Inform("Πρέπει να επιλέξετε ημερολόγιο", ownerForm);
                    return false;
                }

                return base.onValidate(ownerForm);
            }

            protected override string onGetSqlFilter()
            {
                // The journal code is resolved to its record, whose own GetSqlFilter builds the
                // condition on the CASHCODE column; an unknown code ends the run with an exception
                // rather than producing a report without that condition.
                JournalArtablRec rec = ((SubTable)((EmDatabase)Database).Artabl.EcoTxnJournals).LoadRec(JournalCode) as JournalArtablRec;
                if (rec == null)
                    throw new Exception("Το ημερολόγιο δεν βρέθηκε");

                // The journal, account, name and date conditions are joined with SqlSyntax.And
                // into one filter, so a row must satisfy all of them.
                return SqlSyntax.And(new List<string>
                 { 
                     rec.GetSqlFilter("CASHCODE"),
                     acntCriterio.GetSqlFilter(Database.Driver, this, "ACNTNO"),
                     nameCriterio.GetSqlFilter(Database.Driver, this, "COMPANY"),
                     dateCriterio.GetSqlFilter(Database.Driver, this, "CASHDATE")
                 });
            }
        }

        /// <summary>
        /// Maps each economic transaction type code to the sign applied to amounts of that type; it
        /// is filled in Prepare and read by printMasterLine and updateTotals, so a record whose
        /// InvCode has no entry throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, int> invCodeSigns = new Dictionary<string, int>();
        private Criteria criteria;

       
        /// <summary>
        /// Running sum of signed amounts for one group value.
        /// </summary>
        private class Totals
        {
            private decimal cash;

            public Totals()
            { }

            public decimal Cash { get { return cash; } }

            public void Reset()
            {
                cash = 0;
            }

            public void Update(EcoTransactionRec rec, int sign)
            {
                // Example: with sign -1 and Amount 250.00 the sum drops by 250.00, matching the
                // -250.00 shown on that transaction's own line.
                cash += sign * rec.Amount;
            }

            public bool IsZero() { return cash == 0; }

            public void Print(IReportPaginator paginator, string totalsCaption)
            {
                // The caption is 103 characters wide, the combined width of the five columns
                // before the amount in onHeaderNeeded (15+8+10+35+35), so the sum lands in a
                // 15-wide, 2-decimal cell at the amount column.
                paginator.AddString(totalsCaption, 
                    15+8+10+35+35 /*all preceeding columns*/, 
                    HorizontalAlignment.Left);
                paginator.AddEmptyCell(0);
                paginator.AddEmptyCell(0);
                paginator.AddEmptyCell(0);
                paginator.AddEmptyCell(0);
                paginator.AddDecimal(cash, 15, 2);
                paginator.LineFinished();
            }
        }

        /// <summary>
        /// Keeps one Totals per distinct value of a record field, creating each entry the first
        /// time that value is seen, and prints the entries in sorted key order with a caption
        /// chosen by the subclass.
        /// </summary>
        private class GroupBase
        {
            protected EmDatabase database;
            protected string groupFieldName; 
            protected Dictionary<object, Totals> totalsPerGroup;

            public GroupBase(EmDatabase database, string groupFieldName)
            {
                this.database = database;
                this.groupFieldName = groupFieldName; //groupFieldName==null means: we are printing Grand Totals
                totalsPerGroup = new Dictionary<object, Totals>();
            }
            
            public void UpdateTotals(EcoTransactionRec rec, int sign)
            {
                // With no field name every record goes to the single key "GrandTotals", giving one
                // overall sum.
                object groupValue = groupFieldName == null? "GrandTotals" : rec[groupFieldName];

                if (!totalsPerGroup.ContainsKey(groupValue))
                    totalsPerGroup[groupValue] = new Totals();

                totalsPerGroup[groupValue].Update(rec, sign);
            }

            public void PrintTotals(IReportPaginator paginator)
            {
                foreach (object groupValue in getSortedGroupValues())
                {
                    string totalsCaption = getTotalsCaption(groupValue);
                    totalsPerGroup[groupValue].Print(paginator, totalsCaption);
                }
            }

            protected virtual string getTotalsCaption(object groupValue)
            {
                return "Σύνολα";
            }

            protected virtual List<object> getSortedGroupValues()
            {
                // The default sort relies on the keys' own IComparable comparison, so all keys of
                // a group must be mutually comparable values.
                List<object> groupValues = new List<object>(totalsPerGroup.Keys);
                groupValues.Sort();
                return groupValues;
            }
        }

        private class InvCodeGroup : GroupBase
        {
            public InvCodeGroup(EmDatabase database)
                : base(database, "CASHCODE")
            { }

            protected override string getTotalsCaption(object groupValue)
            {
                // The caption shows the document code followed by the description looked up for
                // that code among the economic transaction types.
                return "Σύνολα παραστατικού " + Cv.ToString(groupValue) + " " + database.Artabl.EcoTxnTypes.GetDescription(Cv.ToString(groupValue));
            }
        }

        private class DateGroup : GroupBase
        {
            public DateGroup(EmDatabase database)
                : base(database, "CASHDATE")
            { }

            protected override string getTotalsCaption(object groupValue)
            {
                return "Σύνολα ημέρας " + Cv.ToString(groupValue);
            }

            /// <summary>
            /// Date keys are ordered with DateTime.Compare, giving chronological order; the cast
            /// requires every CASHDATE value to be a DateTime.
            /// </summary>
            protected override List<object> getSortedGroupValues()
            {
                List<object> groupValues = new List<object>(totalsPerGroup.Keys);
                groupValues.Sort(new Comparison<object>(
                    delegate(object a, object b)
                    {
                        return DateTime.Compare((DateTime)a, (DateTime)b);
                    }));
                return groupValues;
            }
        }

        private class AccountGroup : GroupBase
        {
            public AccountGroup(EmDatabase database)
                : base(database, "ACNTNO")
            { }

            protected override string getTotalsCaption(object groupValue)
            {
                return "Σύνολα λογαριασμού " + Cv.ToString(groupValue);
            }
        }

        private class GrandTotalsGroup : GroupBase
        {
            public GrandTotalsGroup(EmDatabase database)
                : base(database, null /*no field name; Grand Totals*/)
            { }

            protected override string getTotalsCaption(object groupValue)
            {
                return "Γενικά Σύνολα";
            }       
        }

        /// <summary>
        /// initTotals creates only the groups enabled in the criteria and leaves the rest null;
        /// updateTotals and printTotals test the same flags before touching them.
        /// </summary>
        private InvCodeGroup invCodeGroup;
        private DateGroup dateGroup;
        private AccountGroup accountGroup;
        private GrandTotalsGroup grandTotalsGroup;

        public JournalEconomicTxns(EmDatabase database)
            : base(database)
        {
            base.Caption = "Ημερολόγια Οικονομικών κινήσεων";
        }

        public override BaseCriteria CreateCriteria()
        {
            return new Criteria(database);
        }

        public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
        {
            if (!(criteria is Criteria))
                throw(new ArgumentException("Criteria is wrong type"));

            this.criteria = criteria as Criteria;

            // The sign table is rebuilt on each Prepare; if a type code appears twice, the last
            // record loaded sets its sign.
            foreach (ArtablRec rec in database.Artabl.EcoTxnTypes.LoadRecords())
                invCodeSigns[rec.PaCode] = QuarofenStr.Sign(rec.PaPar01, 2, 1);

            // The caption becomes the journal's description followed by whichever date bounds are
            // not DateTime.MinValue.
            Caption = ((SubTable)database.Artabl.EcoTxnJournals).GetDescription(this.criteria.JournalCode);

            if (this.criteria.FromDate != DateTime.MinValue)
                Caption += " από " + Cv.ToString(this.criteria.FromDate);
            if (this.criteria.ToDate != DateTime.MinValue)
                Caption += " εως " + Cv.ToString(this.criteria.ToDate);
            
            return true;
        }

        protected override void onHeaderNeeded(IReportPaginator paginator)
        {
            standardPageHeader(paginator);

            paginator.AddString("Παραστατικό", 15);
            paginator.AddString("Ημ/νία", 8);
            paginator.AddString("Λογαριασμός", 10);
            paginator.AddString("Επωνυμία", 35);
            paginator.AddString("Αιτιολογία", 35);
            paginator.AddString("Ποσό", 15, HorizontalAlignment.Right);
            paginator.LineFinished();

            paginator.SeparatorLine(false);
        }

        protected override void onRun(IReportPaginator paginator)
        {
            initTotals();

            // Only identities are loaded up front, in the order chosen in the criteria; each full
            // record is then loaded one at a time inside the loop.
            List<PrimaryKey> ecoTxnIds = database.EcoTxns.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());

            for (int i = 0; i < ecoTxnIds.Count; i++)
            {
                // Cancelling returns at once, so no totals are printed and ReportFinished is not
                // called.
                if (paginator.Canceled) //user pressed Esc to cancel preview
                    return;

                // Reports the percentage of records done; for example, record 50 of 200 reports
                // 25. Count is at least 1 inside the loop, so this never divides by zero.
                paginator.NotifyProgress(i * 100 / ecoTxnIds.Count); 

                EcoTransactionRec record = database.EcoTxns.LoadRec(ecoTxnIds[i]) as EcoTransactionRec;
                // A record that fails to load is skipped and appears neither as a line nor in any
                // totals.
                if (record == null)
                    continue;

                printMasterLine(paginator, record);
                
                updateTotals(record);
            }

            printTotals(paginator);

            paginator.ReportFinished();
        }
        
        private void printMasterLine(IReportPaginator paginator, EcoTransactionRec record)
        {
            // The printed amount uses the same sign as the totals, so the line amounts of a group
            // add up to that group's sum.
            int sign = invCodeSigns[record.InvCode];

            paginator.AddString(record.GetFriendlyIdentification(), 15);
            paginator.AddDate(record.InvDate, 8);
            paginator.AddString(record.AccountNo, 10);
            paginator.AddString(record.Company, 35);
            paginator.AddString(record.Reference, 35);
            paginator.AddDecimal(record.Amount * sign, 15, 2);

            paginator.LineFinished(record);
        }

        private void initTotals()
        {
            if (criteria.TotalsPerDay)
                dateGroup = new DateGroup(database);
            if (criteria.TotalsPerCashCode)
                invCodeGroup = new InvCodeGroup(database);
            if (criteria.TotalsPerAccount)
                accountGroup = new AccountGroup(database);

            // Grand totals are always kept, whatever the flags say.
            grandTotalsGroup = new GrandTotalsGroup(database);
        }

        private void updateTotals(EcoTransactionRec rec)
        {
            int sign = (rec == null) ? 0 : invCodeSigns[rec.InvCode];

            if (criteria.TotalsPerDay)
                dateGroup.UpdateTotals(rec, sign);

            if (criteria.TotalsPerCashCode)
                invCodeGroup.UpdateTotals(rec, sign);

            if (criteria.TotalsPerAccount)
                accountGroup.UpdateTotals(rec, sign);

            grandTotalsGroup.UpdateTotals(rec, sign);
        }

        private void printTotals(IReportPaginator paginator)
        {
            // Sections print in a fixed order (per day, per document code, per account, then grand
            // total), each after its own separator line.
            if (criteria.TotalsPerDay)
            {
                paginator.SeparatorLine(false);
                dateGroup.PrintTotals(paginator);
            }
            if (criteria.TotalsPerCashCode)
            {
                paginator.SeparatorLine(false);
                invCodeGroup.PrintTotals(paginator); 
            }
            if (criteria.TotalsPerAccount)
            {
                paginator.SeparatorLine(false);
                accountGroup.PrintTotals(paginator); 
            }

            paginator.SeparatorLine(false);
            grandTotalsGroup.PrintTotals(paginator);                      
        }

    }
}

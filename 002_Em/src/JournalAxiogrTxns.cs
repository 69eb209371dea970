/*
 * Prints a journal listing of AxiogrTxn records for one chosen journal, with optional per-day,
 * per-account and per-invoice-code totals and always a grand total. The nested Criteria class
 * collects the user's choices and turns them into an SQL filter and sort order. Prepare must run
 * before onRun, because it stores those criteria, builds the invoice-code sign map and sets the
 * caption. onRun loads the matching record keys and prints a master line for each record, plus its
 * detail lines if requested. It feeds each record into the GroupBase-derived accumulators, whose
 * sorted totals print after the last record. Every printed amount and total is InvoiceAmount
 * multiplied by the sign mapped from the record's invoice code.
 */
namespace Em
{
    using Em.Artabl.Records;
    using EvriRio;
    using EvriRio.Reports;
    using EvriRio.Reports.Criteria;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    internal class JournalAxiogrTxns : EmReportBase
    {
        private JournalAxiogrTxns.Criteria criteria;
        /// <summary>
        /// Per-run accumulators. initTotals creates the optional three only when their criteria
        /// flag is set, and every later use checks the same flag before touching them.
        /// </summary>
        private JournalAxiogrTxns.InvCodeGroup invCodeGroup;
        private JournalAxiogrTxns.DateGroup dateGroup;
        private JournalAxiogrTxns.AccountGroup accountGroup;
        private JournalAxiogrTxns.GrandTotalsGroup grandTotalsGroup;
        /// <summary>
        /// Maps each AxiogrTxnTypes PaCode to the value QuarofenStr.Sign returns for that type's
        /// PaPar07. Prepare fills it, and printMasterLine and updateTotals read it. The dictionary
        /// indexer throws KeyNotFoundException for a record whose InvCode is not a key.
        /// </summary>
        private Dictionary<string, int> invCodeSigns = new Dictionary<string, int>();

        /// <summary>
        /// Holds the report's user options. A journal is mandatory (see onValidate), and the
        /// journal's invoice-code condition plus the date, account and name ranges make up the
        /// WHERE clause.
        /// </summary>
        public class Criteria : BaseCriteria
        {
            private DateRangeCriterio dateCriterio;
            private LookupRangeCriterio acntCriterio;
            private LookupRangeCriterio nameCriterio;

            public Criteria(EmDatabase database) : base(database, "Ημερολόγια Κινήσεων Αξιογράφων", "journalsAxiogrTxns")
            {
                this.init();
            }

            private void init()
            {
                // Each order ends with the invoice keys, so rows with equal leading values still
                // come out in a fixed sequence. For example, the account order sorts by date, then
                // code, series and number within one account.
                base.Orders.Add(new Order("Ημερομηνία", "invdte, invcode, seira, invno"));
                base.Orders.Add(new Order("Κωδικό Λογαριασμού", "acntno, invdte, invcode, seira, invno"));
                base.Orders.Add(new Order("Επωνυμία", "company, invdte, invcode, seira, invno"));
                base.Orders.Add(new Order("Παραστατικό", "invcode, seira, invno"));

                // The date range defaults to the first day of the current month through today.
                this.dateCriterio = new DateRangeCriterio("Ημερομηνία", "Date", QuarofenDate.StartOfMonth(DateTime.Today), DateTime.Today);
                this.acntCriterio = new LookupRangeCriterio("Λογαριασμός", "Account", ((EmDatabase)base.Database).Accounts, "ACNTNO", 10, "COMPANY", 20, null, false);
                this.nameCriterio = new LookupRangeCriterio("Επωνυμία", "Name", ((EmDatabase)base.Database).Accounts, "COMPANY", 30, null, 0, null, false);

                criteria.Add(new OrderCriterio("Ταξινόμηση με", orders));
                criteria.Add(new GapCriterio());
                // The journal lookup offers only entries matched by the AxiogrTxnJournals filter.
                // Its value is read back through JournalCode under the "Journal" key.
                criteria.Add(new SingleLookupCriterio("Ημερολόγιο", "Journal", ((EmDatabase)base.Database).Artabl, "PA_CODE", 4, "PA_DESCR", 30, ((EmDatabase)base.Database).Artabl.AxiogrTxnJournals.GetSqlFilter()));
                criteria.Add(this.dateCriterio);
                criteria.Add(this.acntCriterio);
                criteria.Add(this.nameCriterio);

                criteria.Add(new GapCriterio());

                // Only per-invoice-code totals are on by default. Grand totals print regardless of
                // these flags.
                criteria.Add(new BooleanCriterio("Σύνολα ημέρας", "TotalsPerDay", false));
                criteria.Add(new BooleanCriterio("Σύνολα λογαριασμού", "TotalsPerAccount", false));
                criteria.Add(new BooleanCriterio("Σύνολα ανα παραστατικό", "TotalsPerInvCode", true));

                criteria.Add(new GapCriterio());
                criteria.Add(new BooleanCriterio("Εμφάνιση γραμμών αξιογράφων", "ShowAxiogrLines", false));
            }

            /// <summary>
            /// Reads and writes the value under the same key the BooleanCriterio registered in
            /// init, so the two key strings must stay in step. The same holds for the other flag
            /// properties below.
            /// </summary>
            public bool ShowAxiogrLines
            {
                get { return base.boolField("ShowAxiogrLines"); }
                set { base.setField("ShowAxiogrLines", value); }
            }

            public bool TotalsPerDay
            {
                get { return base.boolField("TotalsPerDay"); }
                set { base.setField("TotalsPerDay", value); }
            }

            public bool TotalsPerAccount
            {
                get { return base.boolField("TotalsPerAccount"); }
                set { base.setField("TotalsPerAccount", value); }
            }

            public bool TotalsPerInvCode
            {
                get { return base.boolField("TotalsPerInvCode"); }
                set { base.setField("TotalsPerInvCode", value); }
            }

            public string JournalCode
            {
                get { return Cv.ToString(base["Journal"]); }
                set { base.setField("Journal", value); }
            }

            public DateTime FromDate
            {
                // The range criterion keeps its two ends under its variable name with "From" or
                // "To" appended, so these keys follow dateCriterio rather than a fixed string.
                get { return Cv.ToDateTime(base[dateCriterio.VariableName + "From"]); }
                set { base.setField(dateCriterio.VariableName + "From", value); }
            }

            public DateTime ToDate
            {
                get { return Cv.ToDateTime(base[dateCriterio.VariableName + "To"]); }
                set { base.setField(dateCriterio.VariableName + "To", value); }
            }

            protected override bool onValidate(Form ownerForm)
            {
                // A null or empty code is refused here, because onGetSqlFilter needs it to load
                // the journal record.
                if (this.JournalCode == null || this.JournalCode.Length == 0)
                {
                    Quest.Inform("Πρέπει να επιλέξετε ημερολόγιο", ownerForm, null);
                    return false;
                }
                return base.onValidate(ownerForm);
            }

            protected override string onGetSqlFilter()
            {
                // If the selected journal record cannot be loaded, an exception is thrown, since
                // the INVCODE condition is built from that record.
                JournalArtablRec journal = (JournalArtablRec)((EmDatabase)base.Database).Artabl.AxiogrTxnJournals.LoadRec(this.JournalCode);
                if (journal == null)
                {
                    throw new Exception("Το ημερολόγιο δεν βρέθηκε");
                }

                // The journal supplies the INVCODE condition and each range criterion adds a
                // condition on its own column. SqlSyntax.And joins the list into one clause.
                List<string> filters = new List<string>() { 
                    journal.GetSqlFilter("INVCODE"), 
                    acntCriterio.GetSqlFilter(Database.Driver, this, "ACNTNO"),
                    nameCriterio.GetSqlFilter(Database.Driver, this, "COMPANY"),
                    dateCriterio.GetSqlFilter(Database.Driver, this, "INVDTE"), 
                };

                return SqlSyntax.And(filters);
            }
        }

        /// <summary>
        /// Groups by INVDTE and sorts the keys as DateTime, so day totals come out in calendar
        /// order. The casts require every INVDTE value to be a DateTime.
        /// </summary>
        private class DateGroup : GroupBase
        {
            public DateGroup(EmDatabase database) : base(database, "INVDTE")
            {
            }

            protected override string getTotalsCaption(object groupValue)
            {
                return "Σύνολα ημέρας " + Cv.ToString(groupValue);
            }

            protected override List<object> getSortedGroupValues()
            {
                List<object> sorted = new List<object>(this.totalsPerGroup.Keys);
                sorted.Sort(delegate(object a, object b) { return DateTime.Compare((DateTime)a, (DateTime)b); });
                return sorted;
            }
        }
        /// <summary>
        /// Running signed sum of InvoiceAmount for one group value.
        /// </summary>
        private class Totals
        {
            private decimal axiogr;

            public Totals()
            {
            }

            public decimal Axiogr
            {
                get { return this.axiogr; }
            }

            public void Reset()
            {
                this.axiogr = 0;
            }

            /// <summary>
            /// Adds the amount multiplied by the invoice code's sign. For example, sign -1 and
            /// InvoiceAmount 50 lower the sum by 50.
            /// </summary>
            public void Update(AxiogrTxnRec rec, int sign)
            {
                this.axiogr += sign * rec.InvoiceAmount;
            }

            public bool IsZero()
            {
                return this.axiogr == 0.0M;
            }

            /// <summary>
            /// The caption spans 103 characters, the sum of the first five header columns (15 + 8 +
            /// 10 + 35 + 35). That places the amount under the 15-wide Αξιόγραφα column, with two
            /// decimals.
            /// </summary>
            public void Print(IReportPaginator paginator, string totalsCaption)
            {
                paginator.AddString(totalsCaption, 103, HorizontalAlignment.Left);
                paginator.AddEmptyCell(0);
                paginator.AddEmptyCell(0);
                paginator.AddEmptyCell(0);
                paginator.AddEmptyCell(0);
                paginator.AddDecimal(this.axiogr, 15, 2);
                paginator.LineFinished(null);
            }
        }

        /// <summary>
        /// Keeps one Totals per distinct value of groupFieldName, created the first time that value
        /// is seen, and prints them sorted with a caption each. Subclasses choose the field, the
        /// caption and the sort.
        /// </summary>
        private class GroupBase
        {
            protected EmDatabase database;
            protected string groupFieldName;
            protected Dictionary<object, Totals> totalsPerGroup;

            public GroupBase(EmDatabase database, string groupFieldName)
            {
                this.database = database;
                this.groupFieldName = groupFieldName;
                this.totalsPerGroup = new Dictionary<object, Totals>();
            }

            public void UpdateTotals(AxiogrTxnRec rec, int sign)
            {
                // A null field name sends every record to the single "GrandTotals" key. This is
                // how GrandTotalsGroup ends up with one overall sum.
                object groupValue = this.groupFieldName == null ? "GrandTotals" : rec[this.groupFieldName];

                if (!this.totalsPerGroup.ContainsKey(groupValue))
                {
                    this.totalsPerGroup[groupValue] = new Totals();
                }

                this.totalsPerGroup[groupValue].Update(rec, sign);
            }

            public void PrintTotals(IReportPaginator paginator)
            {
                // Totals print in sorted key order, not in the order the records appeared in the
                // report.
                foreach (object groupValue in this.getSortedGroupValues())
                {
                    string caption = this.getTotalsCaption(groupValue);
                    this.totalsPerGroup[groupValue].Print(paginator, caption);
                }
            }

            protected virtual string getTotalsCaption(object groupValue)
            {
                return "Σύνολα";
            }

            /// <summary>
            /// The default sort uses the keys' own comparison, so all keys of one group must be
            /// mutually comparable; the string keys of ACNTNO and INVCODE are.
            /// </summary>
            protected virtual List<object> getSortedGroupValues()
            {
                List<object> sorted = new List<object>(this.totalsPerGroup.Keys);
                sorted.Sort();
                return sorted;
            }
        }

        private class AccountGroup : GroupBase
        {
            public AccountGroup(EmDatabase database) : base(database, "ACNTNO")
            {
            }

            protected override string getTotalsCaption(object groupValue)
            {
                return "Σύνολα λογαριασμού " + Cv.ToString(groupValue);
            }
        }

        private class InvCodeGroup : GroupBase
        {
            public InvCodeGroup(EmDatabase database) : base(database, "INVCODE")
            {
            }

            protected override string getTotalsCaption(object groupValue)
            {
                // The caption shows the code followed by its description from AxiogrTxnTypes.
                return "Σύνολα παραστατικού " + Cv.ToString(groupValue) + " " + base.database.Artabl.AxiogrTxnTypes.GetDescription(Cv.ToString(groupValue));
            }
        }

        /// <summary>
        /// Every record falls under one key, so this group prints a single grand-total line.
        /// </summary>
        private class GrandTotalsGroup : GroupBase
        {
            public GrandTotalsGroup(EmDatabase database) : base(database, null)
            {
            }

            protected override string getTotalsCaption(object groupValue)
            {
                return "Γενικά Σύνολα";
            }
        }

        public JournalAxiogrTxns(EmDatabase database) : base(database)
        {
            this.Caption = "Ημερολόγια Κινήσεων Αξιογράφων";
        }

        public override BaseCriteria CreateCriteria()
        {
            return new Criteria(base.database);
        }

        /// <summary>
        /// Must be called before onRun. It stores the criteria, fills invCodeSigns from all
        /// AxiogrTxnTypes records, and builds the caption from the journal description and the date
        /// range.
        /// </summary>
        public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
        {
            if (!(criteria is Criteria))
            {
                throw new ArgumentException("Criteria is wrong type");
            }
            this.criteria = (Criteria)criteria;

            foreach(ArtablRec type in base.database.Artabl.AxiogrTxnTypes.LoadRecords()) 
            {
                // If two type records share a PaCode, the later one's sign overwrites the earlier
                // one.
                this.invCodeSigns[type.PaCode] = QuarofenStr.Sign(type.PaPar07, 2, 1);
            }

            this.Caption = base.database.Artabl.AxiogrTxnJournals.GetDescription(this.criteria.JournalCode);
            // Ends equal to DateTime.MinValue are left out of the caption. For example, a From of
            // MinValue with a set To yields the description followed only by " εως " and the end
            // date.
            if (this.criteria.FromDate != DateTime.MinValue) this.Caption += " από " + Cv.ToString(this.criteria.FromDate);
            if (this.criteria.ToDate != DateTime.MinValue) this.Caption += " εως " + Cv.ToString(this.criteria.ToDate);
            return true;
        }

        protected override void onHeaderNeeded(IReportPaginator paginator)
        {
            base.standardPageHeader(paginator);

            // Widths 15, 8, 10, 35, 35 and 15 match those printMasterLine uses, so each header
            // sits over its values.
            paginator.AddString("Παραστατικό", 15, HorizontalAlignment.Left);
            paginator.AddString("Ημ/νία", 8, HorizontalAlignment.Left);
            paginator.AddString("Λογαριασμός", 10, HorizontalAlignment.Left);
            paginator.AddString("Επωνυμία", 35, HorizontalAlignment.Left);
            paginator.AddString("Αιτιολογία", 35, HorizontalAlignment.Left);
            paginator.AddString("Αξιόγραφα", 15, HorizontalAlignment.Right);
            paginator.LineFinished(null);

            // The second header row appears only when detail lines are printed.
            if (this.criteria.ShowAxiogrLines)
            {
                paginator.AddString("Τύπος", 35, HorizontalAlignment.Left);
                paginator.AddString("Τράπεζα", 25, HorizontalAlignment.Left);
                paginator.AddString("Αριθμός", 20, HorizontalAlignment.Left);
                paginator.AddString("Ποσό", 10, HorizontalAlignment.Right);
                paginator.AddString("Λήξη", 10, HorizontalAlignment.Left);
                paginator.LineFinished(null);
            }

            paginator.SeparatorLine(false);
        }

        protected override void onRun(IReportPaginator paginator)
        {
            // Totals are rebuilt at the start of every run, so a rerun does not add to the
            // previous run's sums.
            this.initTotals();
            List<PrimaryKey> ids = base.database.AxiogrTxns.LoadIdentities(this.criteria.GetSqlFilter(), this.criteria.GetSqlOrder());
            for (int i = 0; i < ids.Count; i++)
            {
                // Cancelling returns at once, skipping the totals and ReportFinished.
                if (paginator.Canceled)
                {
                    return;
                }
                // Progress is the share of keys already handled. For example, i = 5 of 20 gives
                // 25, and integer division keeps it below 100 inside the loop.
                paginator.NotifyProgress((i * 100) / ids.Count);
                AxiogrTxnRec @record = (AxiogrTxnRec)base.database.AxiogrTxns.LoadRec(ids[i]);
                // A key whose record does not load is skipped and adds nothing to any total.
                if (@record != null)
                {
                    this.printMasterLine(paginator, @record);
                    if (this.criteria.ShowAxiogrLines)
                    {
                        this.printDetailLines(paginator, @record);
                    }
                    // Totals use the same sign as the master line, so each group sum equals the
                    // sum of its printed amounts.
                    this.updateTotals(@record);
                }
            }
            this.printTotals(paginator);
            paginator.ReportFinished();
        }

        private void printMasterLine(IReportPaginator paginator, AxiogrTxnRec @record)
        {
            // The sign comes from invCodeSigns, so Prepare must already have run. The printed
            // amount is the signed value, which is what the totals add up.
            int sign = this.invCodeSigns[@record.InvCode];

            paginator.AddString(@record.GetFriendlyIdentification(), 15, HorizontalAlignment.Left);
            paginator.AddDate(@record.InvDate, 8);
            paginator.AddString(@record.AccountNo, 10, HorizontalAlignment.Left);
            paginator.AddString(@record.Company, 35, HorizontalAlignment.Left);
            paginator.AddString(@record.Reference, 35, HorizontalAlignment.Left);
            paginator.AddDecimal((@record.InvoiceAmount * sign), 0xf, 2);
            paginator.LineFinished(@record);
        }

        private void printDetailLines(IReportPaginator paginator, AxiogrTxnRec @record)
        {
            // Lines are loaded per record. With no lines, nothing is printed, not even the
            // separators.
            @record.LoadLines();
            ModelList lines = @record.RelatedModelList("Lines");
            if (lines == null || lines.Count == 0)
            {
                return;
            }

            // Separators above and below set the detail block apart from the master lines around
            // it.
            paginator.SeparatorLine(false);
            foreach (AxiogrLineRec line in lines)
            {
                paginator.AddString(line.TypeDescr, 35, HorizontalAlignment.Left);
                paginator.AddString(line.BankDescr, 25, HorizontalAlignment.Left);
                paginator.AddString(line.Number, 20, HorizontalAlignment.Left);
                paginator.AddDecimal(line.Amount, 0xf, 2);
                paginator.AddDate(line.Expiration, 10);
                paginator.LineFinished(line);
            }
            paginator.SeparatorLine(false);
        }

        private void initTotals()
        {
            // Optional groups are created only when their flag is set. updateTotals and
            // printTotals test the same flags, so the flags must not change between initTotals and
            // printTotals.
            if (this.criteria.TotalsPerDay) this.dateGroup = new DateGroup(base.database);
            if (this.criteria.TotalsPerInvCode) this.invCodeGroup = new InvCodeGroup(base.database);
            if (this.criteria.TotalsPerAccount) this.accountGroup = new AccountGroup(base.database);

            this.grandTotalsGroup = new GrandTotalsGroup(base.database);
        }

        private void updateTotals(AxiogrTxnRec rec)
        {
            // A null record gets sign 0. Otherwise the sign of its invoice code is used, which
            // must be a key of invCodeSigns.
            int sign = rec == null ? 0 : this.invCodeSigns[rec.InvCode];

            if (this.criteria.TotalsPerDay) this.dateGroup.UpdateTotals(rec, sign);
            if (this.criteria.TotalsPerInvCode) this.invCodeGroup.UpdateTotals(rec, sign);
            if (this.criteria.TotalsPerAccount) this.accountGroup.UpdateTotals(rec, sign);

            this.grandTotalsGroup.UpdateTotals(rec, sign);
        }

        /// <summary>
        /// Prints the enabled groups in a fixed order (day, invoice code, account), each after a
        /// separator, and ends with the grand totals.
        /// </summary>
        private void printTotals(IReportPaginator paginator)
        {
            if (this.criteria.TotalsPerDay)
            {
                paginator.SeparatorLine(false);
                this.dateGroup.PrintTotals(paginator);
            }

            if (this.criteria.TotalsPerInvCode)
            {
                paginator.SeparatorLine(false);
                this.invCodeGroup.PrintTotals(paginator);
            }

            if (this.criteria.TotalsPerAccount)
            {
                paginator.SeparatorLine(false);
                this.accountGroup.PrintTotals(paginator);
            }

            paginator.SeparatorLine(false);
            grandTotalsGroup.PrintTotals(paginator);
        }
    }
}

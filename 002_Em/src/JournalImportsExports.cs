/*
 * Builds a printed journal of either import (purchase) lines or export (sale) lines, chosen once
 * in the constructor by isImports. Prepare must run before onRun: it stores the Criteria and fills
 * invCodeSigns from the invoice-type subtable. onRun loads the matching line identities, prints
 * each line with its quantity and extended price multiplied by its invoice code's sign, and feeds
 * the same signed values into the totals groups. The groups print after the last line. Criteria
 * builds the SQL filter by ANDing the chosen journal's INVCODE filter with the item, description
 * and date ranges.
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
    class JournalImportsExports : EmReportBase
    {
        private Criteria criteria;
        private bool isImports;
        private SubTable journalSubTable;
        private SubTable invCodeSubTable;
        private Table masterTable;
        /// <summary>
        /// Maps each invoice type code (PaCode) to the sign computed from its PaPar07 field;
        /// printMasterLine and updateTotals read it with the indexer, so every InvCode of a loaded
        /// line must have an entry.
        /// </summary>
        private Dictionary<string, int> invCodeSigns = new Dictionary<string, int>();
        private DateGroup dateGroup;
        private ItemGroup itemGroup;
        private InvCodeGroup invCodeGroup;
        private GrandTotalsGroup grandTotalsGroup;

        /// <summary>
        /// Picks the caption, journal subtable, invoice-type subtable and line table as one
        /// consistent set for imports or exports; Prepare later replaces the caption.
        /// </summary>
        public JournalImportsExports(bool isImports, EmDatabase database)
            : base(database)
        {
            this.isImports = isImports;
            this.Caption = "Ημερολόγια " + (isImports ? "Εισαγωγών" : "Εξαγωγών");
            this.journalSubTable = (isImports ? database.Artabl.ImportJournals : database.Artabl.ExportJournals);
            this.invCodeSubTable = (isImports ? database.Artabl.PurchTypes : database.Artabl.SaleTypes);
            // The cast gives both branches of the conditional a common Table type.
            this.masterTable = (isImports ? database.PurchaseLines : (Table)database.SaleLines);
        }

        public override BaseCriteria CreateCriteria()
        {
            return new Criteria(this.database, this.isImports);
        }

        /// <summary>
        /// Rejects any criteria object that is not this report's own Criteria, because onRun and
        /// the totals code read its typed properties.
        /// </summary>
        public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
        {
            if (!(criteria is Criteria))
            {
                throw new ArgumentException("Criteria is wrong type");
            }
            this.criteria = (Criteria)criteria;
            // Signs are reloaded on every Prepare; a code that appears twice keeps the sign of its
            // last record, because the indexer overwrites.
            foreach (ArtablRec invCode in this.invCodeSubTable.LoadRecords())
            {
                this.invCodeSigns[invCode.PaCode] = QuarofenStr.Sign(invCode.PaPar07, 0, 1);
            }
            // The caption becomes the chosen journal's description, with each date bound appended
            // only when it differs from DateTime.MinValue.
            this.Caption = this.journalSubTable.GetDescription(this.criteria.JournalCode);
            if (this.criteria.FromDate != DateTime.MinValue)
            {
                this.Caption += " από " + Cv.ToString(this.criteria.FromDate);
            }
            if (this.criteria.ToDate != DateTime.MinValue)
            {
                this.Caption += " εως " + Cv.ToString(this.criteria.ToDate);
            }
            return true;
        }

        protected override void onHeaderNeeded(IReportPaginator paginator)
        {
            this.standardPageHeader(paginator);
            // Column widths here (13, 8, 18, 30, 20, 12, 12, 12) must match printMasterLine and
            // Totals.Print so the columns line up.
            paginator.AddString("Παραστατικό", 13);
            paginator.AddString("Ημ/νία", 8);
            paginator.AddString("Κωδικός", 18);
            paginator.AddString("Περιγραφή", 30);
            paginator.AddString("Αιτιολογία", 20);
            paginator.AddString("Ποσότητα", 12, HorizontalAlignment.Right);
            paginator.AddString("Τιμή μονάδος", 12, HorizontalAlignment.Right);
            paginator.AddString("Σύνολο", 12, HorizontalAlignment.Right);
            paginator.LineFinished(null);
            paginator.SeparatorLine(false);
        }


        /// <summary>
        /// Totals groups are rebuilt at the start of every run, so figures from an earlier run
        /// never carry over.
        /// </summary>
        protected override void onRun(IReportPaginator paginator)
        {
            initTotals();
            List<PrimaryKey> identities = this.masterTable.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
            for (int i = 0; i < identities.Count; ++i)
            {
                // On cancel the method returns at once, so neither the totals nor ReportFinished
                // are emitted.
                if (paginator.Canceled) return;
                // Progress is a whole percentage by integer division, e.g. i = 50 of 200 lines
                // gives 25; with no lines the loop body never runs, so there is no division by
                // zero.
                paginator.NotifyProgress(i * 100 / identities.Count);
                SaleLinePurchLineBaseRec record = (SaleLinePurchLineBaseRec)this.masterTable.LoadRec(identities[i]);
                // A line whose record no longer loads is skipped for both printing and totals,
                // which keeps the printed lines and the sums consistent.
                if (record != null)
                {
                    this.printMasterLine(paginator, record);
                    this.updateTotals(record);
                }
            }
            this.printTotals(paginator);
            paginator.ReportFinished();
        }

        private void printMasterLine(IReportPaginator paginator, SaleLinePurchLineBaseRec record)
        {
            // The sign flips quantity and extended price but not unit price; with sign -1, qty 3,
            // price 10 and ext 30 the row shows -3, 10, -30.
            int sign = this.invCodeSigns[record.InvCode];
            paginator.AddString(record.InvCode + " " + record.InvNo.ToString(), 13);
            paginator.AddDate(record.InvDate, 8);
            paginator.AddString(record.Item, 18);
            paginator.AddString(record.Descrip, 30);
            paginator.AddString(record.PoNum, 20);
            paginator.AddDecimal(record.Qty * sign, 12, 4);
            paginator.AddDecimal(record.Price, 12, 2);
            paginator.AddDecimal(record.ExtPrice * sign, 12, 2);
            paginator.LineFinished(record);
        }

        private void initTotals()
        {
            // Only the groups whose flags are set are created; updateTotals and printTotals test
            // the same flags before touching them, while the grand totals group always exists.
            if (this.criteria.TotalsPerDay) this.dateGroup = new DateGroup(this.database);
            if (this.criteria.TotalsPerInvCode) this.invCodeGroup = new InvCodeGroup(this.database);
            if (this.criteria.TotalsPerItem) this.itemGroup = new ItemGroup(this.database);
            this.grandTotalsGroup = new GrandTotalsGroup(this.database);
        }

        private void updateTotals(SaleLinePurchLineBaseRec record)
        {
            // Each group receives the same sign as the printed line, so every total agrees with
            // the rows above it.
            int sign = record == null ? 0 : this.invCodeSigns[record.InvCode];
            if (this.criteria.TotalsPerDay) this.dateGroup.UpdateTotals(record, sign);
            if (this.criteria.TotalsPerItem) this.itemGroup.UpdateTotals(record, sign);
            if (this.criteria.TotalsPerInvCode) this.invCodeGroup.UpdateTotals(record, sign);
            this.grandTotalsGroup.UpdateTotals(record, sign);
        }

        /// <summary>
        /// Totals print in a fixed order: per day, per invoice code, per item, then the grand
        /// total, each block preceded by a separator line.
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
            if (this.criteria.TotalsPerItem)
            {
                paginator.SeparatorLine(false);
                this.itemGroup.PrintTotals(paginator);
            }
            paginator.SeparatorLine(false);
            this.grandTotalsGroup.PrintTotals(paginator);
        }

        /// <summary>
        /// Holds the report's user-selectable settings and turns them into the SQL filter and order
        /// that onRun passes to LoadIdentities.
        /// </summary>
        public class Criteria : BaseCriteria
        {
            private bool isImports;
            private SubTable journalsSubtable;
            private DateRangeCriterio dateCriterio;
            private LookupRangeCriterio codeCriterio;
            private LookupRangeCriterio descripCriterio;

            public Criteria(EmDatabase database, bool isImports)
                : base(database, isImports ? "Ημερολόγια εισαγωγών" : "Ημερολόγια εξαγωγών",
                    isImports ? "journalsImports" : "journalsExports")
            {
                this.isImports = isImports;
                // The cast gives both branches a common SubTable type; this subtable supplies both
                // the lookup filter for the journal picker and the journal record in
                // onGetSqlFilter.
                this.journalsSubtable = (isImports ? database.Artabl.ImportJournals : (SubTable)database.Artabl.ExportJournals);
                this.init();
            }

            private void init()
            {
                // Each order pairs a caption with the column list used as the SQL ordering; every
                // list ends in invoice identifiers so lines of one document stay together.
                this.Orders.Add(new Order("Παραστατικό - Ημερομηνία", "invcode, invdte, seira, invno"));
                this.Orders.Add(new Order("Κωδικό είδους", "item, invdte, invcode, seira, invno"));
                this.Orders.Add(new Order("Ημερομηνία", "invdte, invcode, seira, invno, lineno"));
                this.Orders.Add(new Order("Παραστατικό", "invcode, seira, invno, lineno"));

                // The date range defaults to the first day of the current month through today.
                this.dateCriterio = new DateRangeCriterio("Ημερομηνία", "Date", QuarofenDate.StartOfMonth(DateTime.Today), DateTime.Today);
                // Item code range lookup on the Items table, showing the ITEM column (width 10)
                // with DESCRIP (width 20) beside it.
                this.codeCriterio = new LookupRangeCriterio("Κωδικός", "Code",
                    ((EmDatabase)Database).Items, "ITEM", 10, "DESCRIP", 20);
                this.descripCriterio = new LookupRangeCriterio("Περιγραφή", "Descrip",
                    ((EmDatabase)Database).Items, "DESCRIP", 30, null, 0);
                this.criteria.Add(new OrderCriterio("Ταξινόμηση με", this.orders));
                this.criteria.Add(new GapCriterio());
                // The journal picker lists Artabl rows limited by the journal subtable's own
                // filter, so only journals of the current kind (imports or exports) are offered.
                this.criteria.Add(new SingleLookupCriterio("Ημερολόγιο", "Journal",
                    ((EmDatabase)Database).Artabl, "PA_CODE", 4, "PA_DESCR", 30,
                        this.journalsSubtable.GetSqlFilter()));
                this.criteria.Add(this.dateCriterio);
                this.criteria.Add(this.codeCriterio);
                this.criteria.Add(this.descripCriterio);
                this.criteria.Add(new GapCriterio());
                // Only the per-invoice-code totals default to on; item and day totals start off.
                this.criteria.Add(new BooleanCriterio("Σύνολα είδους", "TotalsPerItem", false));
                this.criteria.Add(new BooleanCriterio("Σύνολα ημέρας", "TotalsPerDay", false));
                this.criteria.Add(new BooleanCriterio("Σύνολα ανα παραστατικό", "TotalsPerInvCode", true));
            }

            /// <summary>
            /// The three totals flags are stored under the same names given to their
            /// BooleanCriterio entries in init, and the report reads them there.
            /// </summary>
            public bool TotalsPerItem
            {
                get { return this.boolField("TotalsPerItem"); }
                set { this.setField("TotalsPerItem", value); }
            }

            public bool TotalsPerDay
            {
                get { return this.boolField("TotalsPerDay"); }
                set { this.setField("TotalsPerDay", value); }
            }

            public bool TotalsPerInvCode
            {
                get { return this.boolField("TotalsPerInvCode"); }
                set { this.setField("TotalsPerInvCode", value); }
            }

            public string JournalCode
            {
                get { return Cv.ToString(this["Journal"]); }
                set { this.setField("Journal", value); }
            }

            /// <summary>
            /// The from and to keys are built from the date criterion's variable name plus a "From"
            /// or "To" suffix.
            /// </summary>
            public DateTime FromDate
            {
                get { return Cv.ToDateTime(this[this.dateCriterio.VariableName + "From"]); }
                set { this.setField(this.dateCriterio.VariableName + "From", value); }
            }

            public DateTime ToDate
            {
                get { return Cv.ToDateTime(this[this.dateCriterio.VariableName + "To"]); }
                set { this.setField(this.dateCriterio.VariableName + "To", value); }
            }

            /// <summary>
            /// A missing journal stops validation with a message before the base checks run,
            /// because onGetSqlFilter cannot build a filter without it.
            /// </summary>
            protected override bool onValidate(Form ownerForm)
            {
                if (this.JournalCode == null || this.JournalCode.Length == 0)
                {
                    Quest.Inform("Πρέπει να επιλέξετε ημερολόγιο", ownerForm);
                    return false;
                }
                return base.onValidate(ownerForm);
            }

            protected override string onGetSqlFilter()
            {
                // The journal record supplies its own filter on INVCODE; if the code no longer
                // exists, building the filter throws.
                JournalArtablRec jr = (JournalArtablRec)(this.journalsSubtable.LoadRec(this.JournalCode));
                if (jr == null) throw new Exception("Το ημερολόγιο δεν βρέθηκε");
                return SqlSyntax.And(new List<string>() {
                    jr.GetSqlFilter("INVCODE"),
                    this.codeCriterio.GetSqlFilter(this.Database.Driver, this, "ITEM"),
                    this.descripCriterio.GetSqlFilter(this.Database.Driver, this, "DESCRIP"),
                    this.dateCriterio.GetSqlFilter(this.Database.Driver, this, "INVDTE")});
            }

        }

        /// <summary>
        /// Groups lines by invoice type code, showing only the summed extended price.
        /// </summary>
        class InvCodeGroup : GroupBase
        {
            public InvCodeGroup(EmDatabase database)
                : base(database, false, "INVCODE")
            { }

            protected override string getTotalsCaption(object groupValue)
            {
                return "Σύνολα παραστατικού " + Cv.ToString(groupValue);
            }
        }

        class DateGroup : GroupBase
        {
            public DateGroup(EmDatabase database)
                : base(database, false, "INVDTE")
            { }

            protected override string getTotalsCaption(object groupValue)
            {
                return "Σύνολα ημέρας " + Cv.ToString(groupValue);
            }
            /// <summary>
            /// Group keys here are the INVDTE values and are sorted with a DateTime comparison, so
            /// every key must be a DateTime.
            /// </summary>
            protected override List<object> getSortedGroupValues()
            {
                var res = new List<object>(this.groupTotals.Keys);
                res.Sort(delegate(object a, object b) { return DateTime.Compare((DateTime)a, (DateTime)b); });
                return res;
            }
        }
        /// <summary>
        /// The only group built with showQtys true, so per-item totals also print the summed
        /// quantity.
        /// </summary>
        class ItemGroup : GroupBase
        {
            public ItemGroup(EmDatabase database)
                : base(database, true, "ITEM")
            { }

            protected override string getTotalsCaption(object groupValue)
            {
                return "Σύνολα είδους " + Cv.ToString(groupValue);
            }
        }

        /// <summary>
        /// A null field name makes every line fall into the single "GrandTotals" key, giving one
        /// overall total line.
        /// </summary>
        class GrandTotalsGroup : GroupBase
        {
            public GrandTotalsGroup(EmDatabase database)
                : base(database, false, null)
            { }

            protected override string getTotalsCaption(object groupValue)
            {
                return "Γενικό Σύνολο";
            }
        }


        /// <summary>
        /// Keeps one Totals per distinct value of a record field and prints them sorted, each with
        /// a caption from the subclass.
        /// </summary>
        class GroupBase
        {
            protected EmDatabase database;
            protected bool showQtys;
            protected string groupFieldName;
            protected Dictionary<object, Totals> groupTotals;
            public GroupBase(EmDatabase database, bool showQtys, string groupFieldName)
            {
                this.database = database;
                this.showQtys = showQtys;
                this.groupFieldName = groupFieldName;
                this.groupTotals = new Dictionary<object, Totals>();
            }

            public void UpdateTotals(SaleLinePurchLineBaseRec record, int sign)
            {
                // The field is read from the record by name, so groupFieldName must be a column of
                // the line record, or null for a single group.
                object groupValue = this.groupFieldName == null ? "GrandTotals" : record[this.groupFieldName];
                // A Totals entry is created on the first line that carries a new group value.
                if (!this.groupTotals.ContainsKey(groupValue))
                {
                    this.groupTotals[groupValue] = new Totals(this.showQtys);
                }
                this.groupTotals[groupValue].Update(record, sign);
            }

            public void PrintTotals(IReportPaginator paginator)
            {
                foreach (object groupValue in this.getSortedGroupValues())
                {
                    string caption = this.getTotalsCaption(groupValue);
                    this.groupTotals[groupValue].Print(paginator, caption);
                }
            }

            protected virtual string getTotalsCaption(object groupValue)
            {
                return "Σύνολο";
            }

            /// <summary>
            /// The default sort uses the keys' own comparison, so all keys in one group must be of
            /// one mutually comparable type.
            /// </summary>
            protected virtual List<object> getSortedGroupValues()
            {
                var res = new List<object>(this.groupTotals.Keys);
                res.Sort();
                return res;
            }
        }

        /// <summary>
        /// Accumulates signed quantity and extended-price sums for one group value; e.g. lines of
        /// qty 5 with sign 1 and qty 2 with sign -1 leave qtys at 3.
        /// </summary>
        class Totals
        {
            private bool printQtys;
            private decimal qtys, extPrices;
            public Totals(bool printQtys)
            {
                this.printQtys = printQtys;
            }
            public void Reset()
            {
                this.qtys = this.extPrices = 0.0M;
            }
            public void Update(SaleLinePurchLineBaseRec rec, int sign)
            {
                this.qtys += rec.Qty * sign;
                this.extPrices += rec.ExtPrice * sign;
            }
            public void Print(IReportPaginator paginator, string totalsCaption)
            {
                // The caption spans 89 characters, the combined width of the first five columns
                // (13+8+18+30+20).
                paginator.AddString(totalsCaption, 89);
                // The four zero-width empty cells bring the row to eight cells, matching the eight
                // header columns.
                paginator.AddEmptyCell(0);
                paginator.AddEmptyCell(0);
                paginator.AddEmptyCell(0);
                paginator.AddEmptyCell(0);
                // Quantity sums print only when the group was built with quantities on; otherwise
                // the quantity column is left blank.
                if (this.printQtys)
                {
                    paginator.AddDecimal(this.qtys, 12, 4);
                }
                else
                {
                    paginator.AddEmptyCell(12);
                }
                // The unit price column stays blank on totals rows.
                paginator.AddEmptyCell(12);
                paginator.AddDecimal(this.extPrices, 12, 2);
                paginator.LineFinished(null);
            }
        }
    }
}

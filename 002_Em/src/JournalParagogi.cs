/*
 * Prints a journal of production documents for one chosen journal, filtered by date range, recipe
 * range and produced item range, with optional document lines and several kinds of totals. Prepare
 * must run before onRun: it checks and stores the criteria, builds the per-type sign map and sets
 * the caption. onRun loads the matching record keys in the chosen order, prints each document's
 * signed amount and, if asked, its lines, and passes each record to the totals groups that the
 * criteria switched on. At the end each active group prints its subtotals, followed by the grand
 * total.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports.Criteria;
using Em.Artabl.Records;

namespace Em
{
    class JournalParagogi : EmReportBase
    {
        /// <summary>
        /// Set by Prepare; onHeaderNeeded and every run step read it, so they need Prepare to have
        /// run first.
        /// </summary>
        Criteria criteria;
        /// <summary>
        /// Maps each production type code to +1 or -1 style multipliers used to sign document
        /// amounts; filled in Prepare and read by printMasterLine and updateTotals.
        /// </summary>
        Dictionary<string, int> invCodeSigns = new Dictionary<string, int>();

        public JournalParagogi(EmDatabase database)
            : base(database)
        {
            Caption = "Ημερολόγια Παραγωγής";
        }

        public override BaseCriteria CreateCriteria()
        {
            return new Criteria(database);
        }

        /// <summary>
        /// Rejects any criteria object that is not this report's Criteria with an
        /// ArgumentException, then fills the sign map and builds the caption; it always returns
        /// true once it gets past the type check.
        /// </summary>
        public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
        {

            if (!(criteria is Criteria))
                throw new ArgumentException("Criteria is wrong type");
            this.criteria = (Criteria)criteria;

            // Entries are overwritten, not cleared, so a repeated Prepare keeps codes from earlier
            // calls but refreshes the ones it reloads.
            foreach (ParagogiTypeArtablRec rec in database.Artabl.ParagogiTypes.LoadRecords())
            {
                invCodeSigns[rec.PaCode] = rec.ProductPostingSign;
                // An outbound type flips the stored sign, e.g. ProductPostingSign 1 on an outbound
                // type is stored as -1, so its amounts print and total as negatives.
                if (rec.ProductPostingOutbound)
                    invCodeSigns[rec.PaCode] *= -1;
            }

            // The caption starts from the journal's description and gets " από <from>" and " εως
            // <to>" only for dates that differ from DateTime.MinValue, e.g. a journal with only a
            // from date shows just the first suffix.
            Caption = database.Artabl.ParagogiJournals.GetDescription(this.criteria.JournalCode);
            if (this.criteria.FromDate != DateTime.MinValue)
                Caption += " από " + Cv.ToString(this.criteria.FromDate);
            if (this.criteria.ToDate != DateTime.MinValue)
                Caption += " εως " + Cv.ToString(this.criteria.ToDate);
            
            return true;
        }

        /// <summary>
        /// Column widths here match the cells in printMasterLine (15+8+18+35+30+12 = 118) and
        /// printDetailLines, so headings sit above their values.
        /// </summary>
        protected override void onHeaderNeeded(IReportPaginator paginator)
        {
            standardPageHeader(paginator);

            paginator.AddString("Παραστατικό", 15, HorizontalAlignment.Left);
            paginator.AddString("Ημ/νία", 8, HorizontalAlignment.Left);
            paginator.AddString("Παραγόμενο", 18, HorizontalAlignment.Left);
            paginator.AddString("Περιγραφή", 35, HorizontalAlignment.Left);
            paginator.AddString("Αιτιολογία", 30, HorizontalAlignment.Left);
            paginator.AddString("Σύνολο", 12, HorizontalAlignment.Right);
            paginator.LineFinished();

            // The second heading row is only printed when document lines are printed too, so its
            // widths follow printDetailLines.
            if (criteria.ShowTxnsLines)
            {
                paginator.AddString("Είδος", 18, HorizontalAlignment.Left);
                paginator.AddString("Περιγραφή", 34, HorizontalAlignment.Left);
                paginator.AddString("Ποσότητα", 12, HorizontalAlignment.Right);
                paginator.AddString("Τιμή", 12, HorizontalAlignment.Right);
                paginator.AddString("Εκπτ", 12, HorizontalAlignment.Right);
                paginator.AddString("Καθ.Αξία", 12, HorizontalAlignment.Right);
                paginator.LineFinished();
            }

            paginator.SeparatorLine();
        }

        #region Run
        /// <summary>
        /// Each group object is created in initTotals only when its criteria flag is set;
        /// updateTotals and printTotals test the same flags, so a group left null is never used.
        /// grandTotalsGroup is always created.
        /// </summary>
        private DateGroup dateGroup;
        private InvCodeGroup invCodeGroup;
        private ItemGroup itemGroup;
        private RecipeGroup recipeGroup;
        private GrandTotalsGroup grandTotalsGroup;

        /// <summary>
        /// On cancel it returns at once, so neither the totals nor ReportFinished are reached for
        /// that run.
        /// </summary>
        protected override void onRun(IReportPaginator paginator)
        {
            initTotals();

            // The keys come back already filtered by onGetSqlFilter and ordered by the order the
            // user chose, so print order follows that choice.
            List<PrimaryKey> keys = database.Paragogi.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
            for (int i = 0; i < keys.Count; i++)
            {
                if (paginator.Canceled)
                    return;

                // Integer percent of records started, e.g. record 5 of 20 reports 25; the last
                // report inside the loop is below 100.
                paginator.NotifyProgress((i * 100) / keys.Count);
                ParagogiRec rec = (ParagogiRec)database.Paragogi.LoadRec(keys[i]);
                // A key whose record no longer loads is skipped: it prints nothing and adds
                // nothing to any total.
                if (rec != null)
                {
                    // With ShowTotalsOnly set, no document or line rows print even if
                    // ShowTxnsLines is set, but totals are still gathered.
                    if (!criteria.ShowTotalsOnly)
                    {
                        printMasterLine(paginator, rec);
                        if (criteria.ShowTxnsLines)
                            printDetailLines(paginator, rec);
                    }
                    updateTotals(rec);
                    
                }
            }

            printTotals(paginator);            
            paginator.ReportFinished();
        }

        /// <summary>
        /// Needs the record's InvCode to be in invCodeSigns; a code not loaded by Prepare makes the
        /// dictionary indexer throw KeyNotFoundException.
        /// </summary>
        private void printMasterLine(IReportPaginator paginator, ParagogiRec rec)
        {
            int sign = invCodeSigns[rec.InvCode];

            paginator.AddString(rec.GetFriendlyIdentification(), 15, HorizontalAlignment.Left);
            paginator.AddDate(rec.InvDate, 8);
            paginator.AddString(rec.ParItem, 18, HorizontalAlignment.Left);
            paginator.AddString(rec.ParDescrip, 35, HorizontalAlignment.Left);
            paginator.AddString(rec.Reference, 30, HorizontalAlignment.Left);
            // The amount carries the type's sign, so an outbound document with InvoiceAmount 150
            // shows -150, the same value the totals add.
            paginator.AddDecimal(sign * rec.InvoiceAmount, 12, 2);
            paginator.LineFinished(rec);
        }

        private void printDetailLines(IReportPaginator paginator, ParagogiRec rec)
        {            
            // Lines are loaded per document just before printing, and a document with no lines
            // prints no separator lines at all.
            rec.LoadLines();
            ModelList lines = rec.RelatedModelList("Lines");
            if (lines == null || lines.Count == 0)
                return;
            
            paginator.SeparatorLine();
            foreach (ParagogiLineRec line in lines)
            {
                // The discount is the gap between the extended price and quantity times price,
                // e.g. Qty 2, Price 10, ExtPrice 18 gives -2, so a reduction shows as a negative
                // number.
                decimal lineDisc = line.ExtPrice - (line.Qty * line.Price);

                paginator.AddString(line.Item, 18, HorizontalAlignment.Left);

                paginator.AddString(line.Descrip, 34, HorizontalAlignment.Left);
                paginator.AddDecimal(line.Qty, 12, 3);
                // Price decimals come from the company settings, while quantity uses 3 and amounts
                // use 2.
                paginator.AddDecimal(line.Price, 12, database.CompanySettings.PriceDecimalDigits);
                paginator.AddDecimal(lineDisc, 12, 2);
                paginator.AddDecimal(line.ExtPrice, 12, 2);

                paginator.LineFinished(line);
            }
            paginator.SeparatorLine();
        }

        private void initTotals()
        {
            if (criteria.TotalsPerDay)
                dateGroup = new DateGroup(database);
            if (criteria.TotalsPerInvCode)
                invCodeGroup = new InvCodeGroup(database);
            if (criteria.TotalsPerItem)
                itemGroup = new ItemGroup(database);
            if (criteria.TotalsPerRecipe)
                recipeGroup = new RecipeGroup(database);
            grandTotalsGroup = new GrandTotalsGroup(database);
        }

        private void updateTotals(ParagogiRec rec)
        {
            // Looks up the same sign as printMasterLine, so each total matches the printed
            // document amounts.
            int sign = rec == null ? 0 : invCodeSigns[rec.InvCode];

            if (criteria.TotalsPerDay)
                dateGroup.UpdateTotals(rec, sign);
            if (criteria.TotalsPerInvCode)
                invCodeGroup.UpdateTotals(rec, sign);
            if (criteria.TotalsPerItem)
                itemGroup.UpdateTotals(rec, sign);
            if (criteria.TotalsPerRecipe)
                recipeGroup.UpdateTotals(rec, sign);
            grandTotalsGroup.UpdateTotals(rec, sign);
        }

        /// <summary>
        /// Groups print in the order day, type, recipe, item, which differs from the order of the
        /// flags in initTotals; the grand total always comes last after its own separator.
        /// </summary>
        private void printTotals(IReportPaginator paginator)
        {
            if (criteria.TotalsPerDay)
            {
                paginator.SeparatorLine();
                dateGroup.PrintTotals(paginator);
            }
            if (criteria.TotalsPerInvCode)
            {
                paginator.SeparatorLine();
                invCodeGroup.PrintTotals(paginator);
            }
            if (criteria.TotalsPerRecipe)
            {
                paginator.SeparatorLine();
                recipeGroup.PrintTotals(paginator);
            }
            if (criteria.TotalsPerItem)
            {
                paginator.SeparatorLine();
                itemGroup.PrintTotals(paginator);
            }
            paginator.SeparatorLine();
            grandTotalsGroup.PrintTotals(paginator);
        }

        /// <summary>
        /// Subtotals by document date, keyed on the INVDTE field value.
        /// </summary>
        class DateGroup : GroupBase //Day Totals
        {
            public DateGroup(EmDatabase database)
                : base(database, "INVDTE") { }

            protected override void getTotalsCaptions(object groupValue, ref string col1, ref string col2, ref string col3)
            {
                col1 = "Σύνολα ημέρας";
                col2 = Cv.ToString(groupValue);
                col3 = string.Empty;
            }

            /// <summary>
            /// Sorts by date instead of the default comparer; each key is cast to DateTime, so a
            /// key of any other type would make the cast throw.
            /// </summary>
            protected override List<object> getSortedGroupValues()
            {
                List<object> days = new List<object>(groupTotals.Keys);
                days.Sort(delegate(object a, object b) { return DateTime.Compare((DateTime)a, (DateTime)b); });
                return days;
            }
        }

        /// <summary>
        /// Subtotals by production type code; the caption adds the type's description after the
        /// code.
        /// </summary>
        class InvCodeGroup : GroupBase //Inv Code Totals
        {
            public InvCodeGroup(EmDatabase database)
                : base(database, "INVCODE") { }

            protected override void getTotalsCaptions(object groupValue, ref string col1, ref string col2, ref string col3)
            {
                col1 = "Σύνολα παρ/κού";
                string groupValueStr = Cv.ToString(groupValue);
                col2 = groupValueStr + " " + database.Artabl.ParagogiTypes.GetDescription(groupValueStr);
                col3 = string.Empty;
            }
        }

        /// <summary>
        /// Subtotals by the COOKNO field; the caption adds the recipe's description when the recipe
        /// still loads, and leaves it blank when it does not.
        /// </summary>
        class RecipeGroup : GroupBase //Cook No totals
        {
            public RecipeGroup(EmDatabase database)
                : base(database, "COOKNO") { }

            protected override void getTotalsCaptions(object groupValue, ref string col1, ref string col2, ref string col3)
            {
                col1 = "Σύνολα συνταγής ";
                string groupValueStr = Cv.ToString(groupValue);
                col2 = groupValueStr;
                col3 = string.Empty;

                RecipeRec recipe = (RecipeRec)database.Recipes.LoadRec(groupValueStr);
                if (recipe != null)
                {
                    col3 = recipe.Descrip;
                }
            }
        }

        /// <summary>
        /// Subtotals by produced item (PAR_ITEM); the caption adds the item's description when the
        /// item loads.
        /// </summary>
        class ItemGroup : GroupBase //Produced Item totals
        {
            public ItemGroup(EmDatabase database)
                : base(database, "PAR_ITEM") { }

            protected override void getTotalsCaptions(object groupValue, ref string col1, ref string col2, ref string col3)
            {
                col1 = "Σύνολα είδους ";
                string groupValueStr = Cv.ToString(groupValue);
                col2 = groupValueStr;
                col3 = string.Empty;

                ItemRec item = (ItemRec)database.Items.LoadRec(groupValueStr);
                if (item != null)
                {
                    col3 = item.Descrip;
                }
            }
        }

        /// <summary>
        /// Passing a null field name makes GroupBase put every record under one key, giving a
        /// single grand total line.
        /// </summary>
        class GrandTotalsGroup : GroupBase
        {
            public GrandTotalsGroup(EmDatabase database)
                : base(database, null) { }

            protected override void getTotalsCaptions(object groupValue, ref string col1, ref string col2, ref string col3)
            {
                col1 = "Γενικά Σύνολα";
                col2 = string.Empty;
                col3 = string.Empty;
            }
        }

        /// <summary>
        /// Keeps one Totals per distinct value of a record field; subclasses only supply the
        /// caption text and, if needed, a different sort.
        /// </summary>
        class GroupBase
        {
            protected EmDatabase database;
            protected string groupFieldName;
            /// <summary>
            /// Keys are the raw field values from the record, so two values that are not equal as
            /// objects give separate subtotal lines.
            /// </summary>
            protected Dictionary<object, Totals> groupTotals;

            public GroupBase(EmDatabase database, string groupFieldName)
            {
                this.database = database;
                this.groupFieldName = groupFieldName;
                this.groupTotals = new Dictionary<object, Totals>();
            }

            public void UpdateTotals(ParagogiRec rec, int sign)
            {
                // A null field name maps every record to the fixed key "GrandTotals"; otherwise
                // the record is indexed by the field name.
                object groupValue = this.groupFieldName == null ? "GrandTotals" : rec[this.groupFieldName];
                if (!groupTotals.ContainsKey(groupValue))
                    groupTotals[groupValue] = new Totals();
                groupTotals[groupValue].Update(rec, sign);
            }

            /// <summary>
            /// Prints one line per group value in sorted order, with captions filled by the
            /// subclass's getTotalsCaptions.
            /// </summary>
            public void PrintTotals(IReportPaginator paginator)
            {
                foreach (object groupValue in getSortedGroupValues())
                {
                    string totalsCaption = string.Empty;
                    string invCodeCaption = string.Empty;
                    string fpaCaption = string.Empty;
                    getTotalsCaptions(groupValue, ref totalsCaption, ref invCodeCaption, ref fpaCaption);
                    groupTotals[groupValue].Print(paginator, totalsCaption, invCodeCaption, fpaCaption);
                }
            }

            protected virtual void getTotalsCaptions(object groupValue, ref string col1, ref string col2, ref string col3) { }

            /// <summary>
            /// Uses the default comparer of List.Sort, so the keys must be comparable with each
            /// other.
            /// </summary>
            protected virtual List<object> getSortedGroupValues()
            {
                List<object> grpValues = new List<object>(groupTotals.Keys);
                grpValues.Sort();
                return grpValues;
            }
        }

        /// <summary>
        /// Holds one signed running sum of document amounts for a single group value.
        /// </summary>
        class Totals
        {
            private decimal total;

            public Totals()
            {
            }

            public void Reset()
            {
                this.total = 0m;
            }

            public void Update(ParagogiRec rec, int sign)
            {
                // Adds the amount times the sign, e.g. amounts 100 with sign 1 and 40 with sign -1
                // leave a total of 60.
                this.total += rec.InvoiceAmount * sign;
            }

            public bool IsZero()
            {
                return this.total == 0m;
            }

            public void Print(IReportPaginator paginator, string totalsCaption, string invCodeCaption, string fpaCaption)
            {
                // The first caption is kept whole, while the other two are passed through
                // QuarofenStr.SubStr with 0 and 20 before joining with spaces.
                string printCaption = totalsCaption + " " + QuarofenStr.SubStr(invCodeCaption, 0, 20) + " " + QuarofenStr.SubStr(fpaCaption, 0, 20);
                // Width 106 equals the first five master columns (15+8+18+35+30), so the total
                // that follows lines up under the Σύνολο column.
                paginator.AddString(printCaption, 106, HorizontalAlignment.Left);
                // The four zero-width empty cells bring the row to six cells, the same count as
                // each heading row.
                paginator.AddEmptyCell(0);
                paginator.AddEmptyCell(0);
                paginator.AddEmptyCell(0);
                paginator.AddEmptyCell(0);
                paginator.AddDecimal(this.total, 12, 2);
                paginator.LineFinished();
            }
        }
        #endregion

        /// <summary>
        /// Holds the user's choices for this report and turns them into the SQL filter; the string
        /// given as each criterio's variable name is the key its property below reads.
        /// </summary>
        public class Criteria : BaseCriteria
        {
            private DateRangeCriterio dateCriterio;
            private LookupRangeCriterio itemCriterio;
            private LookupRangeCriterio recipeCriterio;

            public Criteria(EmDatabase database)
                : base(database, "Ημερολόγια Παραγωγής", "journalsParagogi")
            {
                init();
            }

            private void init()
            {
                // Each order pairs a caption with the SQL ORDER BY columns used when loading the
                // record keys.
                Orders.Add(new Order("Ημερομηνία", "invdte, invcode, seira, invno"));
                Orders.Add(new Order("Παραστατικό", "invcode, seira, invno"));
                Orders.Add(new Order("Παραγόμενο είδος", "par_item, invdte, invcode, seira, invno"));

                // The date range defaults from the start of the current month to today.
                dateCriterio = new DateRangeCriterio("Ημερομηνία", "Date", QuarofenDate.StartOfMonth(DateTime.Today), DateTime.Today);
                recipeCriterio = new LookupRangeCriterio("Συνταγή", "Recipe", ((EmDatabase)Database).Recipes, "COOKNO", 18, "DESCRIP", 35, null, true);
                itemCriterio = new LookupRangeCriterio("Παραγόμενο", "Item", ((EmDatabase)Database).Items, "ITEM", 18, "DESCRIP", 35, null, true);

                criteria.Add(new OrderCriterio("Ταξινόμηση με", orders));
                criteria.Add(new GapCriterio());
                // The journal lookup is limited by the production journals' own SQL filter, so
                // only those journals can be picked.
                criteria.Add(new SingleLookupCriterio("Ημερολόγιο", "Journal", ((EmDatabase)Database).Artabl, "PA_CODE", 4, "PA_DESCR", 30, ((EmDatabase)Database).Artabl.ParagogiJournals.GetSqlFilter()));
                criteria.Add(dateCriterio);
                criteria.Add(recipeCriterio);
                criteria.Add(itemCriterio);
                criteria.Add(new GapCriterio());
                criteria.Add(new BooleanCriterio("Σύνολα ημέρας", "TotalsPerDay", false));
                // Per-type totals are on by default; the other totals and the display options
                // start off.
                criteria.Add(new BooleanCriterio("Σύνολα ανα παραστατικό", "TotalsPerInvCode", true));
                criteria.Add(new BooleanCriterio("Σύνολα ανά συνταγή", "TotalsPerRecipe", false));
                criteria.Add(new BooleanCriterio("Σύνολα ανά παραγόμενο είδος", "TotalsPerItem", false));
                criteria.Add(new GapCriterio());
                criteria.Add(new BooleanCriterio("Εμφάνιση γραμμών παραστατικών", "ShowTxnsLines", false));
                criteria.Add(new BooleanCriterio("Εμφάνιση μόνο συνόλων", "ShowTotalsOnly", false));
            }

            public bool ShowTxnsLines
            {
                get { return boolField("ShowTxnsLines"); }
                set { setField("ShowTxnsLines", value); }
            }

            public bool ShowTotalsOnly
            {
                get { return boolField("ShowTotalsOnly"); }
                set { setField("ShowTotalsOnly", value); }
            }

            public bool TotalsPerRecipe
            {
                get { return boolField("TotalsPerRecipe"); }
                set { setField("TotalsPerRecipe", value); }
            }

            public bool TotalsPerItem
            {
                get { return boolField("TotalsPerItem"); }
                set { setField("TotalsPerItem", value); }
            }

            public bool TotalsPerDay
            {
                get { return boolField("TotalsPerDay"); }
                set { setField("TotalsPerDay", value); }
            }

            public bool TotalsPerInvCode
            {
                get { return boolField("TotalsPerInvCode"); }
                set { setField("TotalsPerInvCode", value); }
            }

            public string JournalCode
            {
                // The journal code is stored under the "Journal" key set by the lookup above, and
                // validation rejects an empty one.
                get { return Cv.ToString(this["Journal"]); }
                set { setField("Journal", value); }
            }

            public DateTime FromDate
            {
                // From and to are stored under the date criterio's variable name with "From" and
                // "To" added.
                get { return Cv.ToDateTime(this[dateCriterio.VariableName + "From"]); }
                set { setField(dateCriterio.VariableName + "From", value); }
            }

            public DateTime ToDate
            {
                get { return Cv.ToDateTime(this[dateCriterio.VariableName + "To"]); }
                set { setField(dateCriterio.VariableName + "To", value); }
            }

            /// <summary>
            /// Blocks running without a journal, since onGetSqlFilter and Prepare both load the
            /// chosen journal.
            /// </summary>
            protected override bool onValidate(Form ownerForm)
            {
                if (JournalCode == null || JournalCode.Length == 0)
                {
                    Quest.Inform("Πρέπει να επιλέξετε ημερολόγιο", ownerForm, null);
                    return false;
                }
                return base.onValidate(ownerForm);
            }

            protected override string onGetSqlFilter()
            {
                // Throws if the journal was deleted after it was picked. The filter combines the
                // journal's type codes on INVCODE with the date range on INVDTE and the recipe and
                // produced item ranges.
                JournalArtablRec journal = (JournalArtablRec)((EmDatabase)Database).Artabl.ParagogiJournals.LoadRec(JournalCode);
                if (journal == null)
                    throw new Exception("Το ημερολόγιο δεν βρέθηκε");

                return SqlSyntax.And(new List<string>()
                {
                    journal.GetSqlFilter("INVCODE"),
                    dateCriterio.GetSqlFilter(Database.Driver, this, "INVDTE"),
                    recipeCriterio.GetSqlFilter(Database.Driver, this, "COOKNO"),
                    itemCriterio.GetSqlFilter(Database.Driver, this, "PAR_ITEM")
                });
            }
        }
    }
}

/*
 * Builds a printed report that lists the sales or purchase invoices of one journal and checks that
 * their line amounts agree with their header totals. The nested Criteria collects the journal, the
 * date range, and the person code and name ranges, and turns them into an SQL filter. Prepare
 * caches a sign for each invoice type and sets the caption. onRun then walks the matching master
 * records in the chosen order. For each invoice it can print the header row, the lines and a
 * per-category, per-VAT analysis, and it adds the invoice into per-day totals, line-based grand
 * totals and header-based grand totals. printTotals prints these in that order, so the two kinds
 * of grand total can be read side by side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;
using Em.Artabl.Records;

namespace Em
{
    /// <summary>
    /// The isSales flag is set once in the constructor and picks the customer or vendor version of
    /// every table, field and caption.
    /// </summary>
    class JournalForBridgeVerification : EmReportBase
    {
        /// <summary>
        /// Report parameters. Each criterio is registered under a variable name, and the typed
        /// properties below read and write those same names, so a name changed in init must also be
        /// changed there.
        /// </summary>
        public class Criteria : BaseCriteria
        {
            private bool isSales;
            private string personCaption;
            private string personCaptionGen;
            /// <summary>
            /// Sale or purchase journal subtable. It filters the journal lookup and is used to load
            /// the chosen journal record in onGetSqlFilter.
            /// </summary>
            private SubTable journalsSubTable;
            /// <summary>
            /// Customers or Vendors table, the lookup source for both person ranges.
            /// </summary>
            private Table personTable;
            /// <summary>
            /// Person code column, CUSTNO or VENDNO. It is used in one sort order, in the code
            /// lookup and in the code filter.
            /// </summary>
            private string personFieldName;

            // criterios           
            private LookupRangeCriterio codeCriterio;
            private LookupRangeCriterio nameCriterio;
            /// <summary>
            /// Kept in a field because FromDate and ToDate build their variable names from its
            /// VariableName.
            /// </summary>
            private DateRangeCriterio dateCriterio;

            /// <summary>
            /// The title and the storage name depend on isSales. Every field is assigned before
            /// init runs, because init reads personCaptionGen, personFieldName, personTable and
            /// journalsSubTable.
            /// </summary>
            public Criteria(EmDatabase database, bool isSales)
                : base(database, isSales ? "Ημερολόγια Ελέγχου Γέφυρας Πωλήσεων" : "Ημερολόγια Ελέγχου Γέφυρας Αγορών", isSales ? "journalsBridgeVerificationSales" : "journalsBridgeVerificationPurchases")
            {
                this.isSales = isSales;
                personCaption = isSales ? "Πελάτης" : "Προμηθευτής";
                personCaptionGen = isSales ? "πελάτη" : "προμηθευτή";
                journalsSubTable = isSales ? database.Artabl.SaleJournals : database.Artabl.PurchJournals;
                personTable = isSales ? ((EmDatabase)Database).Customers : ((EmDatabase)Database).Vendors;
                personFieldName = isSales ? "CUSTNO" : "VENDNO";

                init();
            }

            private void init()
            {
                // list
                Orders.Add(new Order("Ημερομηνία", "invdte, invcode, seira, invno"));
                // Each order string is a comma-separated column list that ends with the invoice
                // code, series and number, so rows that tie on the leading columns still come out
                // in a fixed sequence.
                Orders.Add(new Order("Κωδικό " + personCaptionGen, personFieldName + ", invdte, invcode, seira, invno"));
                Orders.Add(new Order("Επωνυμία", "company, invdte, invcode, seira, invno"));
                Orders.Add(new Order("Παραστατικό", "invcode, seira, invno"));
                Orders.Add(new Order("Παραστατικό - Ημερομηνία", "invcode, invdte, seira, invno"));

                // criterios
                dateCriterio = new DateRangeCriterio("Ημερομηνία", "Date",
                    QuarofenDate.StartOfMonth(DateTime.Today), DateTime.Today);
                // The date range defaults to the start of the current month through today. The
                // code range looks up personTable by personFieldName and shows COMPANY beside each
                // code. The name range looks up COMPANY directly.
                codeCriterio = new LookupRangeCriterio(personCaption, "Code", personTable, personFieldName, 10, "COMPANY", 20);
                nameCriterio = new LookupRangeCriterio("Επωνυμία", "Name", personTable, "COMPANY", 30);
                
                criteria.Add(new OrderCriterio("Ταξινόμηση με", orders));
                criteria.Add(new GapCriterio());
                // Single journal lookup over PA_CODE in Artabl, restricted by the journal
                // subtable's own SQL filter.
                criteria.Add(new SingleLookupCriterio("Ημερολόγιο", "Journal", ((EmDatabase)Database).Artabl, "PA_CODE", 4, "PA_DESCR", 30, journalsSubTable.GetSqlFilter()));
                criteria.Add(dateCriterio);
                criteria.Add(codeCriterio);
                criteria.Add(nameCriterio);
                criteria.Add(new GapCriterio());
                // Defaults: day totals and per-invoice analysis are on; line listing and
                // totals-only are off.
                criteria.Add(new BooleanCriterio("Σύνολα ημέρας", "TotalsPerDay", true));
                criteria.Add(new BooleanCriterio("Ανάλυση παραστατικών", "TxnsSubtotalsAnalysis", true));
                criteria.Add(new BooleanCriterio("Εμφάνιση γραμμών παραστατικών", "ShowTxnsLines", false));
                criteria.Add(new BooleanCriterio("Εμφάνιση μόνο συνόλων", "ShowTotalsOnly", false));
            }

            /// <summary>
            /// Typed access to the boolean criteria by their variable names. onRun, workOnInvoice
            /// and onHeaderNeeded read these to decide what gets printed.
            /// </summary>
            public bool ShowTxnsLines { get { return boolField("ShowTxnsLines"); } set { setField("ShowTxnsLines", value); } }
            public bool ShowTotalsOnly { get { return boolField("ShowTotalsOnly"); } set { setField("ShowTotalsOnly", value); } }
            public bool TotalsPerDay { get { return boolField("TotalsPerDay"); } set { setField("TotalsPerDay", value); } }
            public bool TxnsSubtotalsAnalysis { get { return boolField("TxnsSubtotalsAnalysis"); } set { setField("TxnsSubtotalsAnalysis", value); } }
            public string JournalCode { get { return Cv.ToString(this["Journal"]); } set { setField("Journal", value); } }
            /// <summary>
            /// The dates use the date criterio's VariableName with From or To appended. Prepare
            /// treats DateTime.MinValue as an unset bound and leaves it out of the caption.
            /// </summary>
            public DateTime FromDate { get { return Cv.ToDateTime(this[dateCriterio.VariableName + "From"]); } set { setField(dateCriterio.VariableName + "From", value); } }
            public DateTime ToDate { get { return Cv.ToDateTime(this[dateCriterio.VariableName + "To"]); } set { setField(dateCriterio.VariableName + "To", value); } }

            protected override bool onValidate(Form ownerForm)
            {
                // A journal is required, because onGetSqlFilter loads the journal record to build
                // the invoice-code part of the filter.
                if (JournalCode == null || JournalCode.Length == 0)
                {
                    Quest.Inform("Πρέπει να επιλέξετε ημερολόγιο", ownerForm);
                    return false;
                }

                return base.onValidate(ownerForm);
            }            

            /// <summary>
            /// Joins four parts into one AND expression over the master table's columns: the
            /// journal's own filter on INVCODE, the person code range, the name range on COMPANY
            /// and the date range on INVDTE.
            /// </summary>
            protected override string onGetSqlFilter()
            {
                JournalArtablRec journalRec = (JournalArtablRec)journalsSubTable.LoadRec(JournalCode);
                // If the code passed validation but no record loads for it, this throws instead of
                // building a filter without the journal part.
                if (journalRec == null)
                    throw new Exception("Το ημερολόγιο δεν βρέθηκε");

                return SqlSyntax.And(new List<string>() {
                    journalRec.GetSqlFilter("INVCODE"),
                    codeCriterio.GetSqlFilter(Database.Driver, this, personFieldName),
                    nameCriterio.GetSqlFilter(Database.Driver, this, "COMPANY"),
                    dateCriterio.GetSqlFilter(Database.Driver, this, "INVDTE")});
            }
        }

        /// <summary>
        /// Sorts invoices into buckets by the value of one master field and keeps a LineBasedTotals
        /// for each distinct value. PrintTotals prints one block per value, in sorted order.
        /// </summary>
        private class GroupBase
        {
            protected EmDatabase database;
            protected bool isSales;

            /// <summary>
            /// The column whose value picks the bucket. When it is null, every invoice goes into
            /// one bucket keyed "GrandTotals".
            /// </summary>
            protected string groupFieldName;
            protected object groupFieldValue;

            public GroupBase(EmDatabase database, bool isSales, string groupFieldName)
            {
                this.database = database;
                this.isSales = isSales;
                groupTotals = new Dictionary<object, LineBasedTotals>();

                this.groupFieldName = groupFieldName;
                groupFieldValue = null;
            }

            /// <summary>
            /// Maps each bucket value to that bucket's running line totals. The keys come from
            /// rec[groupFieldName], so their type is whatever the record returns for that column.
            /// </summary>
            protected Dictionary<object, LineBasedTotals> groupTotals;

            /// <summary>
            /// Adds rec into its bucket and creates the bucket the first time its value is seen.
            /// Both rounding arguments are -1, so group totals are never rounded, neither per line
            /// nor after summing.
            /// </summary>
            public void UpdateTotals(SalePurchaseBaseRec rec, int sign)
            {
                object groupingValue = groupFieldName == null ? "GrandTotals" : rec[groupFieldName];

                if (!groupTotals.ContainsKey(groupingValue))
                    groupTotals[groupingValue] = new LineBasedTotals(database);

                groupTotals[groupingValue].UpdateFromInvoice(rec, sign, -1, -1);
            }

            /// <summary>
            /// Prints each bucket through LineBasedTotals.Print with the caption and date from
            /// getTotalsCaption, then a separator line. No comparison record is passed, so these
            /// blocks never show the header-difference warning.
            /// </summary>
            public void PrintTotals(IReportPaginator paginator)
            {
                List<object> sortedGroupValues = getSortedGroupValues();
                foreach (object groupValue in sortedGroupValues)
                {
                    string caption = string.Empty;
                    DateTime specificDate = DateTime.MinValue;
                    getTotalsCaption(groupValue, ref caption, ref specificDate);

                    groupTotals[groupValue].Print(paginator, caption, specificDate);
                    paginator.SeparatorLine(false);
                }
            }

            /// <summary>
            /// The default leaves the caption empty and the date at MinValue, which Print shows as
            /// an empty date cell.
            /// </summary>
            protected virtual void getTotalsCaption(object groupValue, ref string caption, ref DateTime specificDate)
            {
            }

            /// <summary>
            /// The default order uses the keys' default comparer, so every key must be comparable
            /// with the others.
            /// </summary>
            protected virtual List<object> getSortedGroupValues()
            {
                var keysList = new List<object>(groupTotals.Keys);
                keysList.Sort();
                return keysList;
            }
        }

        /// <summary>
        /// Groups invoices by INVDTE and labels each block as day totals carrying that day's date.
        /// </summary>
        private class DateGroup : GroupBase
        {
            public DateGroup(EmDatabase database, bool isSales)
                : base(database, isSales, "INVDTE")
            {
            }

            protected override void getTotalsCaption(object groupValue, ref string caption, ref DateTime specificDate)
            {
                caption = "Σύνολα ημέρας";
                specificDate = Cv.ToDateTime(groupValue);
            }

            protected override List<object> getSortedGroupValues()
            {
                var sortedKeys = new List<object>(groupTotals.Keys);
                // Casts each key to DateTime. A key that is not a DateTime makes the cast throw.
                sortedKeys.Sort((a, b) => { return DateTime.Compare((DateTime)a, (DateTime)b); });
                return sortedKeys;
            }
        }      

        /// <summary>
        /// Two-level running sums built from invoice lines: first by item category, then by VAT
        /// code, each holding net and VAT amounts. Print lists them sorted, checks the VAT of each
        /// row, and can compare the grand sums with an invoice header.
        /// </summary>
        private class LineBasedTotals
        {
            /// <summary>
            /// Maps each VAT code to its net and VAT sums, within one item category.
            /// </summary>
            private class TotalsPerVatCategory
            {
                private Dictionary<string, TotalPair> vatPairs;

                public Dictionary<string, TotalPair> VatPairs { get { return vatPairs; } }

                public bool IsEmpty { get { return vatPairs.Count == 0; } }

                public TotalsPerVatCategory()
                {
                    vatPairs = new Dictionary<string, TotalPair>();
                }

                public void Reset()
                {
                    vatPairs.Clear();
                }

                /// <summary>
                /// Finds or creates the pair for the line's TaxCode, then adds the line's ExtPrice
                /// as net and its LineVatAmount as tax, both multiplied by sign.
                /// </summary>
                public void Update(SaleLinePurchLineBaseRec lineRec, int sign, int decimalsBeforeSum)
                {
                    if (!vatPairs.ContainsKey(lineRec.TaxCode))
                        vatPairs.Add(lineRec.TaxCode, new TotalPair());

                    vatPairs[lineRec.TaxCode].Update(
                        lineRec.ExtPrice,
                        lineRec.LineVatAmount,
                        sign, decimalsBeforeSum);
                }

                public void RoundAfterSum(int decimals)
                {
                    foreach (var pair in vatPairs.Values)
                        pair.RoundAfterSum(decimals);
                }
            }

            private class TotalPair
            {
                public decimal Sub;
                public decimal Tax;

                public void Clear()
                {
                    Sub = 0.0M;
                    Tax = 0.0M;
                }

                /// <summary>
                /// With decimalsBeforeSum at -1 or less, the signed amounts are added unrounded.
                /// Otherwise each signed amount is rounded first, so many small lines can add up to
                /// a different result than rounding once at the end.
                /// </summary>
                public void Update(decimal sub, decimal tax, int sign, int decimalsBeforeSum)
                {
                    if (decimalsBeforeSum > -1)
                    {
                        Sub += QuarofenMath.Round(sub * sign, decimalsBeforeSum);
                        Tax += QuarofenMath.Round(tax * sign, decimalsBeforeSum);
                    }
                    else
                    {
                        Sub += sub * sign;
                        Tax += tax * sign;
                    }
                }

                public void RoundAfterSum(int decimals)
                {
                    Sub = QuarofenMath.Round(Sub, decimals);
                    Tax = QuarofenMath.Round(Tax, decimals);
                }
            }

            private EmDatabase database;

            /// <summary>
            /// Maps each category code to its per-VAT sums. A category appears as soon as any line
            /// with that category is added.
            /// </summary>
            private Dictionary<string, TotalsPerVatCategory> totalsPerItemCategory = new Dictionary<string, TotalsPerVatCategory>();

            public LineBasedTotals(EmDatabase database)
            {
                this.database = database;
            }

            /// <summary>
            /// True when there are no categories, or when no category has any VAT pair. A pair
            /// whose sums are zero still counts as non-empty.
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    if (totalsPerItemCategory.Count == 0)
                        return true;

                    foreach (TotalsPerVatCategory categoryTotals in totalsPerItemCategory.Values)
                    {
                        if (!categoryTotals.IsEmpty)
                            return false;
                    }

                    return true;
                }
            }

            public void Reset()
            {
                totalsPerItemCategory.Clear();
            }

            /// <summary>
            /// Adds every line in rec's "Lines" list, so those lines must be loaded first. When
            /// decimalsAfterSum is 0 or more, all accumulated sums are rounded afterwards,
            /// including sums carried over from earlier invoices. A total reused across invoices is
            /// therefore rounded again after each one.
            /// </summary>
            public void UpdateFromInvoice(SalePurchaseBaseRec rec, int sign, int decimalsBeforeSum, int decimalsAfterSum)
            {
                foreach (SaleLinePurchLineBaseRec lineRec in rec.RelatedModelList("Lines"))
                    updateFromLine(lineRec, sign, decimalsBeforeSum);

                if (decimalsAfterSum > -1)
                {
                    foreach (TotalsPerVatCategory categoryTotals in totalsPerItemCategory.Values)
                        categoryTotals.RoundAfterSum(decimalsAfterSum);
                }
            }

            /// <summary>
            /// Lines with an empty Category share a single bucket keyed by the empty string. Print
            /// shows that bucket with the no-category caption.
            /// </summary>
            private void updateFromLine(SaleLinePurchLineBaseRec lineRec, int sign, int decimalsBeforeSum)
            {
                if (!totalsPerItemCategory.ContainsKey(lineRec.Category))
                    totalsPerItemCategory.Add(lineRec.Category, new TotalsPerVatCategory());

                totalsPerItemCategory[lineRec.Category].Update(lineRec, sign, decimalsBeforeSum);
            }

            /// <summary>
            /// Prints one row for each category and VAT code whose pair is non-zero, then a total
            /// row. When comparisonRec is given, the total row is checked against that record's
            /// header totals multiplied by comparisonSign, and the record is passed to LineFinished
            /// for the total row.
            /// </summary>
            public void Print(IReportPaginator paginator, string caption, DateTime date, SalePurchaseBaseRec comparisonRec = null, int comparisonSign = 0)
            {
                decimal GrandTotalSub = 0;
                decimal GrandTotalTax = 0;


                // Categories and VAT codes are both sorted with the default string comparer, so
                // the printed order does not depend on the order in which lines were added.
                List<string> sortedCatKeys = new List<string>(totalsPerItemCategory.Keys);
                sortedCatKeys.Sort();
                foreach (string catCode in sortedCatKeys)
                {
                    string catCaption = catCode.Length == 0 ? "(χωρίς κατ. είδους)" : catCode + " " + database.Artabl.ItemCategories.GetDescription(catCode);
                    TotalsPerVatCategory catTotals = totalsPerItemCategory[catCode];

                    List<string> sortedVatKeys = new List<string>(catTotals.VatPairs.Keys);
                    sortedVatKeys.Sort();
                    foreach (string fpaCode in sortedVatKeys)
                    {
                        TotalPair fpaTotals = catTotals.VatPairs[fpaCode];
                        // A pair whose net and VAT both sum to zero is skipped; it would add
                        // nothing to the grand sums anyway.
                        if (fpaTotals.Sub == 0 && fpaTotals.Tax == 0) // don't print completed empty rows
                            continue;
                        // The VAT category record is looked up with "0" put in front of the code.
                        // If no record is found, the caption shows only the code and the rate is
                        // taken as zero, which turns off the tax check for that row.
                        ArtablRec fpaRec = (ArtablRec)database.Artabl.FpaCategories.LoadRec("0" + fpaCode);
                        string fpaCaption = fpaCode.Length == 0 ? "(χωρίς ΦΠΑ)" : fpaCode + " " + (fpaRec == null ? string.Empty : fpaRec.PaDescr);
                        decimal fpaPercent = fpaRec == null ? 0 : Cv.ToDecimal(fpaRec.PaPar01);
                        string warning = string.Empty;
                        // Recomputes VAT from the net rounded to 2 places at the category's rate,
                        // rounds the result to 2 places, and reports any difference from the
                        // summed line VAT. Example: a summed Tax of 24.01 against a computed 24.00
                        // gives a taxDif of 0.01 and a warning showing 0.01.
                        if (fpaPercent != 0)
                        {
                            decimal calculatedTax = QuarofenMath.Round(QuarofenMath.GetVatFromClean(QuarofenMath.Round(fpaTotals.Sub, 2), fpaPercent), 2);
                            decimal taxDif = QuarofenMath.Round(fpaTotals.Tax - calculatedTax, 2);
                            if (taxDif != 0)
                                warning = "Διαφορά " + Cv.ToString(taxDif, 2);
                        }

                        // The row uses the widths of the header's first row (16, 8, 20, 20, then
                        // three amounts of 14) plus a 20-wide warning column.
                        paginator.AddString(caption, 16, HorizontalAlignment.Left);
                        if (date == DateTime.MinValue)
                            paginator.AddEmptyCell(8);
                        else
                            paginator.AddDate(date, 8);
                        paginator.AddString(catCaption, 20, HorizontalAlignment.Left);
                        paginator.AddString(fpaCaption, 20, HorizontalAlignment.Left);
                        paginator.AddDecimal(fpaTotals.Sub, 14, 2);
                        paginator.AddDecimal(fpaTotals.Tax, 14, 2);
                        paginator.AddDecimal(fpaTotals.Sub + fpaTotals.Tax, 14, 2);
                        paginator.AddString(warning, 20, HorizontalAlignment.Left);
                        paginator.LineFinished(null);
                        GrandTotalSub += fpaTotals.Sub;
                        GrandTotalTax += fpaTotals.Tax;
                    }
                }

                // print difference with invoice totals if any
                string diffWarning = string.Empty;
                // Net, VAT and their total must each equal the header's regular plus Ep amounts
                // multiplied by comparisonSign, and any mismatch sets the warning. Example: lines
                // summing to 100.00 net match a header with SubsTotal 90 and EpSubsTotal 10 when
                // the sign is 1.
                if (comparisonRec != null)
                {
                    if (GrandTotalSub != (comparisonRec.SubsTotal + comparisonRec.EpSubsTotal) * comparisonSign
                        || GrandTotalTax != (comparisonRec.TaxsTotal + comparisonRec.EpTaxsTotal) * comparisonSign
                        || (GrandTotalSub + GrandTotalTax) !=  comparisonRec.InvoiceAmount * comparisonSign)
                    diffWarning = "Διαφορά με παρ/κό";
                }

                // final line, similar to day-totals and grand-totals
                paginator.AddString(caption, 16, HorizontalAlignment.Left);
                if (date == DateTime.MinValue)
                    paginator.AddEmptyCell(8);
                else
                    paginator.AddDate(date, 8);
                // The total row uses the same columns, with fixed labels in the category and VAT
                // columns.
                paginator.AddString("Συνολο", 20, HorizontalAlignment.Left);
                paginator.AddString("Συνολο", 20, HorizontalAlignment.Left);
                paginator.AddDecimal(GrandTotalSub, 14, 2);
                paginator.AddDecimal(GrandTotalTax, 14, 2);
                paginator.AddDecimal(GrandTotalSub + GrandTotalTax, 14, 2);
                paginator.AddString(diffWarning, 20, HorizontalAlignment.Left);
                paginator.LineFinished(comparisonRec);
            }
        }

        /// <summary>
        /// Grand totals taken from invoice headers rather than lines. For VAT slots 1 to 8 it adds
        /// each header's regular and Ep net and VAT, multiplied by the invoice type's sign, which
        /// lets these totals be checked against the line-based ones.
        /// </summary>
        private class InvoiceBasedTotals
        {
            /// <summary>
            /// Same accumulation rules as the TotalPair used by LineBasedTotals.
            /// </summary>
            private class TotalPair
            {
                public decimal Sub;
                public decimal Tax;

                public void Clear()
                {
                    Sub = 0.0M;
                    Tax = 0.0M;
                }

                public void Update(decimal sub, decimal tax, int sign, int decimalsBeforeSum)
                {
                    if (decimalsBeforeSum > -1)
                    {
                        Sub += QuarofenMath.Round(sub * sign, decimalsBeforeSum);
                        Tax += QuarofenMath.Round(tax * sign, decimalsBeforeSum);
                    }
                    else
                    {
                        Sub += sub * sign;
                        Tax += tax * sign;
                    }
                }

                public void RoundAfterSum(int decimals)
                {
                    Sub = QuarofenMath.Round(Sub, decimals);
                    Tax = QuarofenMath.Round(Tax, decimals);
                }
            }

            private EmDatabase database;

            private Dictionary<string, TotalPair> totalsPerVatCategory = new Dictionary<string, TotalPair>();

            public InvoiceBasedTotals(EmDatabase database)
            {
                this.database = database;
            }

            /// <summary>
            /// Unlike LineBasedTotals.IsEmpty, slots whose sums are zero count as empty here.
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    if (totalsPerVatCategory.Count == 0)
                        return true;
                    else
                    {
                        foreach (TotalPair pair in totalsPerVatCategory.Values)
                        {
                            if (pair.Sub != 0.0M || pair.Tax != 0.0M)
                                return false;
                        }

                        return true;
                    }
                }
            }

            public void Reset()
            {
                totalsPerVatCategory.Clear();
            }
            /// <summary>
            /// Each call creates any missing slot among all eight, so after the first invoice the
            /// keys are always "1" to "8". Amounts are added unrounded. Example: slot 2 net of 50
            /// plus Ep net of 5 with sign -1 subtracts 55 from slot "2".
            /// </summary>
            public void UpdateFromInvoice(SalePurchaseBaseRec rec, int sign)
            {
                for (int i = 1; i <= 8; ++i)
                {
                    if (!totalsPerVatCategory.ContainsKey(i.ToString()))
                        totalsPerVatCategory[i.ToString()] = new TotalPair();
                    totalsPerVatCategory[i.ToString()].Sub += (rec.GetSub(i) + rec.GetEpSub(i)) * sign;
                    totalsPerVatCategory[i.ToString()].Tax += (rec.GetTax(i) + rec.GetEpTax(i)) * sign;
                }
            }

            /// <summary>
            /// Rows come out in dictionary enumeration order, unsorted, and slots at zero are
            /// skipped. The date and category columns stay empty, and there is no tax check or
            /// warning column.
            /// </summary>
            public void Print(IReportPaginator paginator, string caption)
            {
                decimal GrandTotalSub = 0;
                decimal GrandTotalTax = 0;

                foreach (string code in totalsPerVatCategory.Keys)
                {
                    TotalPair totals = totalsPerVatCategory[code];
                    if (totals.Sub == 0 && totals.Tax == 0) // don't print completed empty rows
                        continue;
                    ArtablRec fpaRec = (ArtablRec)database.Artabl.FpaCategories.LoadRec("0" + code);
                    string fpaCaption = code.Length == 0 ? "(χωρίς ΦΠΑ)" : code + " " + (fpaRec == null ? string.Empty : fpaRec.PaDescr);
                    decimal fpaPercent = fpaRec == null ? 0 : Cv.ToDecimal(fpaRec.PaPar01);
                    
                    paginator.AddString(caption, 16, HorizontalAlignment.Left);
                    paginator.AddEmptyCell(8);
                    paginator.AddEmptyCell(20);
                    paginator.AddString(fpaCaption, 20, HorizontalAlignment.Left);
                    paginator.AddDecimal(totals.Sub, 14, 2);
                    paginator.AddDecimal(totals.Tax, 14, 2);
                    paginator.AddDecimal(totals.Sub + totals.Tax, 14, 2);
                    paginator.LineFinished(null);
                    GrandTotalSub += totals.Sub;
                    GrandTotalTax += totals.Tax;
                }

                paginator.AddString(caption, 16, HorizontalAlignment.Left);
                paginator.AddEmptyCell(8);
                paginator.AddEmptyCell(20);
                paginator.AddString("Σύνολο", 20, HorizontalAlignment.Left);
                paginator.AddDecimal(GrandTotalSub, 14, 2);
                paginator.AddDecimal(GrandTotalTax, 14, 2);
                paginator.AddDecimal(GrandTotalSub + GrandTotalTax, 14, 2);
                paginator.LineFinished(null);
            }
        }

        private bool isSales;
        private string personTableName;
        private string personFieldName;

        private string personCaption;
        private string personCaptionGen;

        private SubTable journalSubtable;
        private SubTable invCodeSubtable;
        private Table personTable;
        private Table masterTable;

        /// <summary>
        /// Created only when TotalsPerDay is on. updateTotals and printTotals check the same flag
        /// before using it.
        /// </summary>
        private DateGroup dateGroup;
        /// <summary>
        /// Both grand totals are rebuilt by initTotals at the start of every run, so a second run
        /// does not add onto the first run's sums.
        /// </summary>
        private LineBasedTotals lineBasedGrandTotals;
        private InvoiceBasedTotals invoiceBasedGrandTotals;

        /// <summary>
        /// Maps each invoice type code to the sign multiplied into that type's amounts. Prepare
        /// fills it and onRun reads it for every record. A record whose InvCode is not a key makes
        /// the lookup throw KeyNotFoundException.
        /// </summary>
        private Dictionary<string, int> invCodeSigns = new Dictionary<string, int>();        
        
        private Criteria criteria;
                
        /// <summary>
        /// The caption set here is replaced in Prepare once the journal is known.
        /// </summary>
        public JournalForBridgeVerification(bool isSales, EmDatabase database)
            : base(database)
        {
            this.isSales = isSales;

            Caption = "Ημερολόγιο Ελέγχου Γέφυρας " + (isSales ? "Πωλήσεων" : "Αγορών");

            personTableName = isSales ? "arcust" : "apvend";
            personFieldName = isSales ? "CUSTNO" : "VENDNO";

            personCaption = isSales ? "Πελάτης" : "Προμηθευτής";
            personCaptionGen = isSales ? "Πελάτη" : "Προμηθευτή";

            journalSubtable = isSales ? database.Artabl.SaleJournals : database.Artabl.PurchJournals;
            // Invoice type subtable whose records give the signs cached in Prepare.
            invCodeSubtable = isSales ? (SubTable)database.Artabl.SaleTypes : database.Artabl.PurchTypes;
            personTable = database.GetTable(personTableName);
            // Master table of invoice headers, loaded and filtered in onRun.
            masterTable = database.GetTable(isSales ? "armast" : "apmast");
        }

        /// <summary>
        /// Prepare accepts only criteria of this nested type and throws for any other BaseCriteria.
        /// </summary>
        public override BaseCriteria CreateCriteria()
        {
            return new Criteria(database, isSales);
        }

        public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
        {
            if (!(criteria is Criteria))
                throw new ArgumentException("Criteria is wrong type");

            // Stored for onRun and the header. After this, each invoice type's sign is cached from
            // its PaPar08 through QuarofenStr.Sign, and a repeated code overwrites the earlier
            // value, so onRun needs no per-record lookup.
            this.criteria = (Criteria)criteria;

            // Prepare caching
            foreach (ArtablRec invCodeRec in invCodeSubtable.LoadRecords())
                invCodeSigns[invCodeRec.PaCode] = QuarofenStr.Sign(invCodeRec.PaPar08, 0, 1);

            // The caption is rebuilt from the journal description plus the date bounds. A bound at
            // DateTime.MinValue is left out.
            Caption = journalSubtable.GetDescription(this.criteria.JournalCode);
            Caption += " Ελέγχου Γέφυρας";
            if (this.criteria.FromDate != DateTime.MinValue)
                Caption += " από " + Cv.ToString(this.criteria.FromDate);
            if (this.criteria.ToDate != DateTime.MinValue)
                Caption += " εως " + Cv.ToString(this.criteria.ToDate);

            return true;
        }

        /// <summary>
        /// Prints two header rows: the invoice columns always, and the line columns only when
        /// ShowTxnsLines is on, matching what workOnInvoice prints.
        /// </summary>
        protected override void onHeaderNeeded(IReportPaginator paginator)
        {
            base.standardPageHeader(paginator);


            paginator.AddString("Παραστατικό", 16);
            paginator.AddString("Ημ/νία", 8);
            paginator.AddString(personCaption, 20);
            paginator.AddString("Επωνυμία", 20);
            paginator.AddString("Καθ.αξία", 14, HorizontalAlignment.Right);
            paginator.AddString("ΦΠΑ", 14, HorizontalAlignment.Right);
            paginator.AddString("Σύνολο", 14, HorizontalAlignment.Right);

            paginator.LineFinished(null);


            if (criteria.ShowTxnsLines)
            {
                paginator.AddString("Είδος", 18);
                paginator.AddString("Περιγραφή", 35);
                paginator.AddString("Ποσότητα", 12, HorizontalAlignment.Right);
                paginator.AddString("Τιμή", 14, HorizontalAlignment.Right);
                paginator.AddString("Εκπτ", 14, HorizontalAlignment.Right);
                paginator.AddString("Καθ.Αξία", 14, HorizontalAlignment.Right);
                paginator.AddString("Κατγ", 4);

                paginator.LineFinished(null);
            }

            paginator.SeparatorLine(false);
        }
        /// <summary>
        /// The steps run in this order: reset the totals, load the keys of the matching headers in
        /// the criteria's order, print and accumulate each record, then print the totals.
        /// </summary>
        protected override void onRun(IReportPaginator paginator)
        {
            // initalize totals
            initTotals();

            // iterate recs
            List<PrimaryKey> keys = masterTable.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
            // Each pass checks for cancellation and reports progress as a whole percentage; for n
            // = 5 of 20 keys that is 5*100/20 = 25. Cancelling returns at once, with no totals
            // printed and no ReportFinished call.
            for (int n = 0; n < keys.Count; n++)
            {
                // check canceled
                if (paginator.Canceled)
                    return;

                // inform progress
                paginator.NotifyProgress(n * 100 / keys.Count);

                // get record
                SalePurchaseBaseRec rec = (SalePurchaseBaseRec)masterTable.LoadRec(keys[n]);
                // A key whose record no longer loads is skipped and is left out of every total.
                if (rec == null)
                    continue;
                // Lines are loaded before both printing and accumulation, because both read the
                // "Lines" list. ShowTotalsOnly turns off only the printing; the totals still
                // include every record.
                rec.LoadLines();

                // print invoice row and lines
                if (!criteria.ShowTotalsOnly)
                    workOnInvoice(paginator, rec);

                // cumulate totals
                updateTotals(rec);
            }

            // print totals
            printTotals(paginator);

            paginator.ReportFinished();
        }

        /// <summary>
        /// Prints the header row with its amounts multiplied by the invoice type's sign. It can
        /// then print the lines and a line-based analysis of this single invoice.
        /// </summary>
        private void workOnInvoice(IReportPaginator paginator, SalePurchaseBaseRec rec)
        {
            int invCodeSign = invCodeSigns[rec.InvCode];
            string invoiceCaption = rec.InvCode + " " + EmLogic.GetSeiraStr(rec.InvSeira) + "-" + rec.InvNo;
            
            // print invoice row
            paginator.AddString(invoiceCaption, 16);
            paginator.AddDate(rec.InvDate, 8);
            paginator.AddString(rec.PersonCode, 20);
            paginator.AddString(rec.Company, 20);
            // Net and VAT here combine the regular and Ep header totals, the same sums the
            // analysis compares against.
            paginator.AddDecimal(invCodeSign * (rec.SubsTotal + rec.EpSubsTotal), 14, 2);
            paginator.AddDecimal(invCodeSign * (rec.TaxsTotal + rec.EpTaxsTotal), 14, 2);
            paginator.AddDecimal(invCodeSign * rec.InvoiceAmount, 14, 2);
            paginator.LineFinished(rec);

            ModelList lines = rec.RelatedModelList("Lines");
            if (lines != null)
            {
                // print lines optionally
                if (criteria.ShowTxnsLines)
                {
                    foreach (SaleLinePurchLineBaseRec line in lines)
                    {
                        // The discount is the amount by which ExtPrice differs from quantity times
                        // price. For Qty 2, Price 10 and ExtPrice 18 it prints -2.
                        decimal discount = line.ExtPrice - (line.Qty * line.Price);

                        paginator.AddString(line.Item, 18);
                        paginator.AddString(line.Descrip, 35);
                        paginator.AddDecimal(line.Qty, 12, 3);
                        // Price uses the company's price decimals. The other amounts use 2 places
                        // and the quantity uses 3.
                        paginator.AddDecimal(line.Price, 14, database.CompanySettings.PriceDecimalDigits);
                        paginator.AddDecimal(discount, 14, 2);
                        paginator.AddDecimal(line.ExtPrice, 14, 2);
                        paginator.AddString(line.Category, 4);
                        paginator.LineFinished(line);
                    }
                    paginator.SeparatorLine(false);
                }

                // print invoice totals optionally
                if (criteria.TxnsSubtotalsAnalysis)
                {
                    // A fresh LineBasedTotals for each invoice, summed unrounded and rounded to 2
                    // places at the end. It is printed against rec with the same sign, so its
                    // total row shows the header-difference warning when the line sums and header
                    // totals disagree.
                    LineBasedTotals localTotals = new LineBasedTotals(database);
                    localTotals.UpdateFromInvoice(rec, invCodeSign, -1, 2);
                    localTotals.Print(paginator, "Ανάλυση παρ/κού", DateTime.MinValue, rec, invCodeSign);
                    paginator.SeparatorLine(false);
                }
            }
        }

        private void initTotals()
        {
            if (criteria.TotalsPerDay)
                dateGroup = new DateGroup(database, isSales);
            lineBasedGrandTotals = new LineBasedTotals(database);
            invoiceBasedGrandTotals = new InvoiceBasedTotals(database);
        }

        private void updateTotals(SalePurchaseBaseRec rec)
        {
            // The same signed invoice feeds all three accumulators: per-day line totals with no
            // rounding, line-based grand totals rounded to 2 places after each invoice, and
            // header-based grand totals.
            int sign = rec == null ? 0 : invCodeSigns[rec.InvCode];

            if (criteria.TotalsPerDay)
                dateGroup.UpdateTotals(rec, sign);
            lineBasedGrandTotals.UpdateFromInvoice(rec, sign, -1, 2);
            invoiceBasedGrandTotals.UpdateFromInvoice(rec, sign);
        }

        /// <summary>
        /// Day blocks come first in date order, then the line-based grand totals, a separator and
        /// the header-based grand totals, so the last two can be read against each other.
        /// </summary>
        private void printTotals(IReportPaginator paginator)
        {
            if (criteria.TotalsPerDay)
                dateGroup.PrintTotals(paginator);
            lineBasedGrandTotals.Print(paginator, "Λογιστικά σύνολα", DateTime.MinValue);
            paginator.SeparatorLine(false);
            invoiceBasedGrandTotals.Print(paginator, "Εμπορικά σύνολα");
        }
    }
}

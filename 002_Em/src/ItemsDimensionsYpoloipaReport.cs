/*
 * Prints, for each item that supports dimensions, its stock balance for each dimension
 * combination, with a unit cost and value chosen by the costing method criterion, followed by an
 * item total and a grand total. Prepare must run first because both the header and the body read
 * the stored criteria. onRun walks the item keys, and workOnItem crosses one, two or three
 * dimension levels from the presentation strategy. It prints one line per combination through
 * printDimensionsEntry, which also adds to both totals. Header, detail and total lines share
 * column widths, so the value figures line up.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports.Criteria;
using Em.Strategies;

namespace Em
{
    /// <summary>
    /// Item Dimensions balances report
    /// 
    /// Lists Items and their dimesions (ie Serial Number / Color / Size / whatever)
    /// </summary>
    class ItemsDimensionsYpoloipaReport: EmReportBase
    {
        #region Members
        private Criteria criteria;
        /// <summary>
        /// Reset at the start of each run and added to for every priced dimension line, so it
        /// covers every item printed in that run.
        /// </summary>
        decimal grandTotalValue;
        #endregion
        #region Public methods
        public ItemsDimensionsYpoloipaReport(EmDatabase database)
            : base(database)
        {
            Caption = "Υπόλοιπα Διαστάσεων Ειδών";
        }
        public override BaseCriteria CreateCriteria()
        {
            return new Criteria(database, Caption);
        }
        public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
        {
            // Any other criteria type is rejected, because the report reads CostingMethod and
            // ZeroRemainder from this class.
            if ((criteria is Criteria) == false)
                throw new ArgumentException("Criteria is wrong type");
            this.criteria = (Criteria)criteria;
            return true;
        }
        #endregion
        #region Protected methods
        protected override void onHeaderNeeded(IReportPaginator paginator)
        {
            standardPageHeader(paginator);

            string label;
            // Costing methods other than these four fall back to a generic price caption.
            if (criteria.CostingMethod == ItemCostingMethod.Last) label = "Τελευταία τιμή";
            else if (criteria.CostingMethod == ItemCostingMethod.Avg) label = "Μέση τιμή";
            else if (criteria.CostingMethod == ItemCostingMethod.Fifo) label = "Τιμή FIFO";
            else if (criteria.CostingMethod == ItemCostingMethod.Price1) label = "Τιμή 1";
            else label = "Τιμή";

            paginator.AddString("Είδος", 18, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString("Περιγραφή", 35, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.LineFinished(null);

            // These six widths (18, 18, 18, 15, 15, 15) match the detail and total lines, so each
            // caption sits over its figures.
            paginator.AddString("Διασταση 1", 18, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString("Διασταση 2", 18, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString("Διασταση 3", 18, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString("Υπόλοιπο", 15, System.Windows.Forms.HorizontalAlignment.Right);
            paginator.AddString(label, 15, System.Windows.Forms.HorizontalAlignment.Right);
            paginator.AddString("Αξία υπολοίπου", 15, System.Windows.Forms.HorizontalAlignment.Right);
            paginator.LineFinished(null);

            paginator.SeparatorLine(false);
        }
        protected override void onRun(IReportPaginator paginator)
        {
            // Cleared here so that a second run does not carry over the previous total.
            grandTotalValue = 0;

            List<PrimaryKey> identityList = database.Items.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
            for (int i = 0; i < identityList.Count; ++i)
            {
                // On cancel the method returns at once, so neither the grand total nor
                // ReportFinished is emitted.
                if (paginator.Canceled)
                    return;
                // Integer division gives whole percents; e.g. item 5 of 20 reports 25. An empty
                // list skips the loop, so no division by zero happens.
                paginator.NotifyProgress(i * 100 / identityList.Count);
                ItemRec itemRec = (ItemRec)database.Items.LoadRec(identityList[i]);
                if (itemRec != null)
                    workOnItem(paginator, itemRec);
            }

            printTotals(paginator, "Γενικά σύνολα", grandTotalValue);

            paginator.ReportFinished();
        }

        private void workOnItem(IReportPaginator paginator, ItemRec itemRec)
        {
            if (!itemRec.SupportsDimensions)
                return;

            List<ItemDimensionsRec> itemsDimensions = new List<ItemDimensionsRec>();
            database.ItemDimensions.LoadMany("ITEM = " + database.Driver.FormatString(itemRec.Item), string.Empty, null, itemsDimensions);
            // With zero balances hidden, an item with no dimension rows is skipped before its
            // heading is printed. With them shown, the item still gets a heading and one line per
            // combination.
            if (!criteria.ZeroRemainder && itemsDimensions.Count == 0)
                return;

            decimal itemTotalValue;
            itemTotalValue = 0;

            paginator.AddString(itemRec.Item, 18, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString(itemRec.Descrip, 35, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.LineFinished(itemRec);

            ItemDimensionsPresentationStrategy strategy = new ItemDimensionsPresentationStrategy(itemRec);
            printDimensionsHeader(paginator, strategy);

            // The branch sets how many dimension levels are crossed: filter by columns by rows,
            // columns by rows, or rows alone. For example, 2 filter codes, 3 column codes and 4
            // row codes give 24 combinations.
            if (strategy.HaveFilter)
            {
                foreach (ArtablRec filterRec in strategy.FilterInfo.ArtablRecs)
                    foreach (ArtablRec columnRec in strategy.ColsInfo.ArtablRecs)
                        foreach (ArtablRec rowsRec in strategy.RowsInfo.ArtablRecs)
                        {
                            // Find returns the first stored row whose field values match every
                            // code of the combination, or null when there is none, which
                            // printDimensionsEntry treats as no balance.
                            ItemDimensionsRec dimRec = itemsDimensions.Find(delegate(ItemDimensionsRec rec)
                            {
								return Cv.ToString(rec[strategy.FilterInfo.ItemDimensionsFieldName]) == filterRec.PaCode &&
								Cv.ToString(rec[strategy.ColsInfo.ItemDimensionsFieldName]) == columnRec.PaCode &&
								Cv.ToString(rec[strategy.RowsInfo.ItemDimensionsFieldName]) == rowsRec.PaCode;
                            });

                            printDimensionsEntry(paginator, filterRec, columnRec, rowsRec, itemRec, dimRec, ref itemTotalValue);
                        }
            }
            else if (strategy.HaveDimColumns)
            {
                foreach (ArtablRec columnRec in strategy.ColsInfo.ArtablRecs)
                    foreach (ArtablRec rowsRec in strategy.RowsInfo.ArtablRecs)
                    {
                        ItemDimensionsRec dimRec = itemsDimensions.Find(delegate(ItemDimensionsRec rec)
                        {
							return Cv.ToString(rec[strategy.ColsInfo.ItemDimensionsFieldName]) == columnRec.PaCode &&
							Cv.ToString(rec[strategy.RowsInfo.ItemDimensionsFieldName]) == rowsRec.PaCode;
                        });
                        // The unused third position is passed as null and prints as an empty cell,
                        // which keeps the value columns in place.
                        printDimensionsEntry(paginator, columnRec, rowsRec, null, itemRec, dimRec, ref itemTotalValue);
                    }
            }
            else
            {
                foreach (ArtablRec rowsRec in strategy.RowsInfo.ArtablRecs)
                {
                    ItemDimensionsRec dimRec = itemsDimensions.Find(delegate(ItemDimensionsRec rec)
                    {
						return Cv.ToString(rec[strategy.RowsInfo.ItemDimensionsFieldName]) == rowsRec.PaCode;
                    });
                    printDimensionsEntry(paginator, rowsRec, null, null, itemRec, dimRec, ref itemTotalValue);
                }
            }

            // The item total is printed even when every combination was skipped, and in that case
            // it shows zero.
            printTotals(paginator, "Σύνολο", itemTotalValue);
            paginator.SeparatorLine(false);
            paginator.LineFinished(null);
        }

        private void printDimensionsHeader(IReportPaginator paginator, ItemDimensionsPresentationStrategy strategy)
        {
            // Captions follow the same order in which workOnItem passes the codes to
            // printDimensionsEntry, so each caption heads its own column.
            string col1Caption = string.Empty, col2Caption = string.Empty, col3Caption = string.Empty;

            if (strategy.HaveFilter)
            {
                col1Caption = strategy.FilterInfo.Caption;
                col2Caption = strategy.ColsInfo.Caption;
                col3Caption = strategy.RowsInfo.Caption;
            }
            else if (strategy.HaveDimColumns)
            {
                col1Caption = strategy.ColsInfo.Caption;
                col2Caption = strategy.RowsInfo.Caption;
            }
            else
            {
                col1Caption = strategy.RowsInfo.Caption;
            }

            paginator.AddString(col1Caption, 18, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString(col2Caption, 18, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString(col3Caption, 18, System.Windows.Forms.HorizontalAlignment.Left);

            paginator.LineFinished(null);
        }
        private void printDimensionsEntry(IReportPaginator paginator, ArtablRec dim1Rec, ArtablRec dim2Rec, ArtablRec dim3Rec,
            ItemRec itemRec, ItemDimensionsRec dimRec, ref decimal itemTotalValue)
        {
            // With zero balances hidden, a missing row or a zero quantity prints nothing and adds
            // nothing to either total.
            if (!criteria.ZeroRemainder)
            {
                if (dimRec == null || dimRec.YpoloipoQty == 0)
                    return;
            }

            decimal qty = dimRec == null ? 0 : dimRec.YpoloipoQty;
            // A value of -1 marks a missing row. Any cost equal to -1, including one returned by
            // GetUnitCost, leaves the cost and value cells blank and keeps the line out of the
            // totals.
            decimal cost = dimRec == null ? -1 : dimRec.GetUnitCost(criteria.CostingMethod, itemRec.Cost, itemRec.Price);

            paginator.AddString(dim1Rec == null ? string.Empty : dim1Rec.PaDescr, 18, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString(dim2Rec == null ? string.Empty : dim2Rec.PaDescr, 18, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString(dim3Rec == null ? string.Empty : dim3Rec.PaDescr, 18, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddDecimal(qty, 15, itemRec.Dekadika);
            if (cost == -1)
            {
                paginator.AddEmptyCell(15);
                paginator.AddEmptyCell(15);
            }
            else
            {
                paginator.AddDecimal(cost, 15, database.CompanySettings.ValueDecimalDigits);
                // The value is cost times quantity; e.g. a quantity of 3 at a cost of 2.50 gives
                // 7.50, which is added to both the item total and the grand total.
                paginator.AddDecimal(cost * qty, 15, database.CompanySettings.ValueDecimalDigits);

                itemTotalValue += cost * qty;
                grandTotalValue += cost * qty;
            }

            paginator.LineFinished(dimRec);
        }

        private void printTotals(IReportPaginator paginator, string caption, decimal value)
        {
            paginator.AddString(caption, 18, System.Windows.Forms.HorizontalAlignment.Left);
            // The caption's 18 plus four empty cells of 18, 18, 15 and 15 place the value under
            // the value column of the detail lines.
            paginator.AddEmptyCell(18);
            paginator.AddEmptyCell(18);
            paginator.AddEmptyCell(15);
            paginator.AddEmptyCell(15);

            paginator.AddDecimal(value, 15, database.CompanySettings.ValueDecimalDigits);
            paginator.LineFinished(null);
        }
        #endregion
        #region Inner classes
        /// <summary>
        /// Adds to the dimension criteria of its base a costing method choice, defaulting to Last,
        /// and a flag for showing zero-balance combinations, defaulting to false.
        /// </summary>
        public class Criteria : BaseCriteriaItemDimensions
        {
            public Criteria(EmDatabase database, string caption)
                : base(database, caption, "itemDimensionsYpoloipa")
            {
                EvriRio.QuarofenDropDownListOptions costingMethodOptions = new EvriRio.QuarofenDropDownListOptions();
                // Option keys are the enum names, which is the form the CostingMethod property
                // stores and parses back.
                costingMethodOptions.Add(ItemCostingMethod.Last.ToString(), "Τελευταία");
                costingMethodOptions.Add(ItemCostingMethod.Avg.ToString(), "Μέση τιμή");
                costingMethodOptions.Add(ItemCostingMethod.Fifo.ToString(), "FIFO");
                costingMethodOptions.Add(ItemCostingMethod.Price1.ToString(), "Τιμή πώλησης");

                criteria.Add(new SelectCriterio("Αποτίμηση με", "CostingMethod", costingMethodOptions, ItemCostingMethod.Last.ToString()));
                criteria.Add(new BooleanCriterio ("Συνδυασμοί με μηδέν υπόλοιπο", "ZeroRemainder", false));
            }

            public ItemCostingMethod CostingMethod
            {
                // The stored text is parsed into the enum, with Last passed as the second
                // argument, the same value as the option default.
                get { return QuarofenStr.GetEnumValue<ItemCostingMethod>(Cv.ToString(this["CostingMethod"]), ItemCostingMethod.Last); }
                set { this["CostingMethod"] = value.ToString(); }
            }
            public bool ZeroRemainder
            {
                get { return Cv.ToBool(this["ZeroRemainder"]); }
            }
        }
        #endregion
    }

}

/*
 * Shows an item's amounts broken down by up to three dimensions (a filter, grid rows and optional
 * grid columns) as a table, and turns the edits back into a flat list. The constructor builds a
 * presentation strategy from the item. FormModel.FromLinearData pivots the caller's linear records
 * into one grid table per filter value, and choosing a filter value swaps which table the grid
 * shows. On commit, ToLinearData refills the same list object from every table, so the caller sees
 * the result in the list it passed in.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.DataBinding;

namespace Em
{
    using ItemDimensionsLinearData = Strategies.ItemDimensionsLinearData;
    using ItemDimensionsPresentationStrategy = Strategies.ItemDimensionsPresentationStrategy;



    public class ItemDimensionsForm : QuarofenForm
    {
        //---------------------------------------------------------------------

        class FormModel : BindableBase
        {
            // A dictionary of the contents of the tabular data
            // of each filter value.
            //
            // The tabular data is stored in a grid row model: {
            //
            //    "CODE" => any  // the code of the current row (that correlates to the ARTABL).
            //    "TITLE" => string  // a description of the code (that comes of the ARTABL).
            //
            //    // For each column: (if the presentation stragegy has no dimension columns)
            //    "COUNT" => decimal
            //
            //    // For each column: (if the presentation strategy has dimension columns)
            //    string.Concat("COUNT_", col_value) => decimal
            // }
            //
            Dictionary<string, BindableList<ModelBase>> tabularData = new Dictionary<string, BindableList<ModelBase>>();

            /// <summary>
            /// The empty string is the key used when the strategy has no filter, so the default
            /// value matches that single table.
            /// </summary>
            string currentFilterValue = string.Empty;
            public string CurrentFilterValue
            {
                get
                {
                    return currentFilterValue;
                }
                set
                {
                    currentFilterValue = value;
                    // Raising the change runs the override below, which points CurrentGridRows at
                    // the table for the new value.
                    this.onPropertyChanged("CurrentFilterValue");
                }
            }

            protected override void onPropertyChanged(string propertyName)
            {
                // The base call publishes the filter change. The CurrentGridRows setter then
                // raises its own notification, so anything bound to it picks up the new table.
                base.onPropertyChanged(propertyName);

                if (propertyName == "CurrentFilterValue")
                {
                    if (this.tabularData.ContainsKey(this.CurrentFilterValue))
                    {
                        // The stored list itself is handed out, so grid edits land directly in
                        // tabularData, which is what ToLinearData later reads.
                        this.CurrentGridRows = this.tabularData[this.CurrentFilterValue];
                    }
                    else
                    {
                        // Else this filter value has no entry in the form data
                        // so display the empty list.
                        //
                        this.CurrentGridRows = new BindableList<ModelBase>();
                    }
                }
            }

            BindableList<ModelBase> currentGridRows = new BindableList<ModelBase>();
            public BindableList<ModelBase> CurrentGridRows
            {
                get
                {
                    return currentGridRows;
                }
                set
                {
                    currentGridRows = value;
                    this.onPropertyChanged("CurrentGridRows");
                }
            }

            //-----------------------------------------------------------------

            public void FromLinearData(List<ItemDimensionsLinearData> data, ItemDimensionsPresentationStrategy strategy)
            {
                // Rebuilds from scratch: one table per filter record, keyed by its PaCode, or one
                // table under the empty key when there is no filter.
                this.tabularData.Clear();

                if (strategy.HaveFilter)
                {
                    foreach (ArtablRec rec in strategy.FilterInfo.ArtablRecs)
                    {
                        // Dictionary.Add throws on a repeated key, so filter record codes must be
                        // distinct.
                        this.tabularData.Add(rec.PaCode, createDataTableForFilter(data, strategy, rec.PaCode));
                    }
                }
                else
                {
                    this.tabularData.Add(string.Empty, createDataTableForFilter(data, strategy, string.Empty));
                }

                // Set the selected filter value to show.
                //
                if (this.tabularData.Count > 0)
                {
                    // Shows the first key the dictionary enumerates. With a filter but no filter
                    // records the dictionary stays empty, CurrentFilterValue is not set, and the
                    // grid keeps its previous rows.
                    string first = string.Empty;
                    foreach (string key in this.tabularData.Keys)
                    {
                        first = key;
                        break;
                    }
                    this.CurrentFilterValue = first;
                }
            }

            /// <summary>
            /// One row per row-dimension record, in the strategy's order. The same set of rows
            /// appears in every filter's table.
            /// </summary>
            private BindableList<ModelBase> createDataTableForFilter(List<ItemDimensionsLinearData> data, ItemDimensionsPresentationStrategy strategy, string filterValue)
            {
                BindableList<ModelBase> table = new BindableList<ModelBase>();

                foreach (ArtablRec rowRec in strategy.RowsInfo.ArtablRecs)
                {
                    table.Add(createDataTableRow(data, strategy, filterValue, rowRec));
                }

                return table;
            }

            /// <summary>
            /// Row shape: CODE and TITLE from the row record, then one COUNT_&lt;code&gt; key per
            /// column record, or a single COUNT key when there are no dimension columns. Example:
            /// column codes S and M give the keys COUNT_S and COUNT_M.
            /// </summary>
            private ModelBase createDataTableRow(List<ItemDimensionsLinearData> data, ItemDimensionsPresentationStrategy strategy, string filterValue, ArtablRec rowRec)
            {
                ModelBase rowModel = new ModelBase();
                rowModel["CODE"] = rowRec.PaCode;
                rowModel["TITLE"] = rowRec.PaDescr;

                if (strategy.HaveDimColumns)
                {
                    foreach (ArtablRec colRec in strategy.ColsInfo.ArtablRecs)
                    {
                        rowModel["COUNT_" + colRec.PaCode] = countColumnNumber(data, strategy, filterValue, rowRec.PaCode, colRec.PaCode);
                    }
                }
                else
                {
                    rowModel["COUNT"] = countColumnNumber(data, strategy, filterValue, rowRec.PaCode, string.Empty);
                }

                return rowModel;
            }

            /// <summary>
            /// Sums Amount over the linear records that match the given filter, row and column
            /// values. Each of the three tests is skipped when the strategy has no field name for
            /// that axis or the value passed is empty, so an empty value means any. Example: with
            /// records (A, X, S, 2), (A, X, M, 3) and (B, X, S, 5), filter A, row X, column S sums
            /// to 2, and with an empty column it sums to 5. Every cell rescans the whole list.
            /// </summary>
            private decimal countColumnNumber(List<ItemDimensionsLinearData> data, ItemDimensionsPresentationStrategy strategy, string filterValue, string rowValue, string colValue)
            {
                // Stays 0 when no record matches.
                decimal resp = 0;
                foreach (ItemDimensionsLinearData rec in data)
                {
                    if (!string.IsNullOrEmpty(strategy.FilterInfo.ItemDimensionsFieldName)
                        && !string.IsNullOrEmpty(filterValue)
                        && (rec.GetDimension(strategy.FilterInfo.Dimension) != filterValue))
                    {
                        continue;
                    }

                    if (!string.IsNullOrEmpty(strategy.RowsInfo.ItemDimensionsFieldName)
                        && !string.IsNullOrEmpty(rowValue)
                        && (rec.GetDimension(strategy.RowsInfo.Dimension) != rowValue))
                    {
                        continue;
                    }

                    if (!string.IsNullOrEmpty(strategy.ColsInfo.ItemDimensionsFieldName)
                        && !string.IsNullOrEmpty(colValue)
                        && (rec.GetDimension(strategy.ColsInfo.Dimension) != colValue))
                    {
                        continue;
                    }

                    resp += rec.Amount;
                }

                return resp;
            }

            /// <summary>
            /// Inverse of FromLinearData. It clears the target and walks the filters in the same
            /// order, so every key looked up below exists as long as the strategy's filter records
            /// are unchanged since the tables were built.
            /// </summary>
            public void ToLinearData(List<ItemDimensionsLinearData> target, ItemDimensionsPresentationStrategy strategy)
            {
                target.Clear();

                if (strategy.HaveFilter)
                {
                    foreach (ArtablRec rec in strategy.FilterInfo.ArtablRecs)
                    {
                        gatherRecsForFilter(target, strategy, rec.PaCode);
                    }
                }
                else
                {
                    gatherRecsForFilter(target, strategy, string.Empty);
                }
            }

            private void gatherRecsForFilter(List<ItemDimensionsLinearData> target, ItemDimensionsPresentationStrategy strategy, string filterValue)
            {
                // Indexing throws KeyNotFoundException for a filter value that has no table.
                foreach (ModelBase rowModel in this.tabularData[filterValue])
                {
                    gatherRecsForRow(target, strategy, filterValue, rowModel);
                }
            }

            private void gatherRecsForRow(List<ItemDimensionsLinearData> target, ItemDimensionsPresentationStrategy strategy, string filterValue, ModelBase row)
            {
                string rowValue = Cv.ToString(row["CODE"]);

                // Emits one linear record per column record, reading the COUNT_<code> key built by
                // createDataTableRow. Without dimension columns, the single COUNT value goes out
                // with an empty column value.
                if (strategy.HaveDimColumns)
                {
                    foreach (ArtablRec rec in strategy.ColsInfo.ArtablRecs)
                    {
                        string colValue = rec.PaCode;
                        decimal amount = Cv.ToDecimal(row["COUNT_" + colValue]);
                        gatherRecordForCol(target, strategy, filterValue, rowValue, colValue, amount);
                    }
                }
                else
                {
                    string colValue = string.Empty;
                    decimal amount = Cv.ToDecimal(row["COUNT"]);
                    gatherRecordForCol(target, strategy, filterValue, rowValue, colValue, amount);
                }
            }

            /// <summary>
            /// Each record is given the filter, row and column values, empty ones included. The
            /// output therefore holds one record per filter, row and column combination, zero
            /// amounts included: 2 filters, 3 rows and 4 columns give 24 records.
            /// </summary>
            private void gatherRecordForCol(List<ItemDimensionsLinearData> target, ItemDimensionsPresentationStrategy strategy, string filterValue, string rowValue, string colValue, decimal amount)
            {
                ItemDimensionsLinearData rec = new ItemDimensionsLinearData();
                rec.SetDimension(strategy.FilterInfo.Dimension, filterValue);
                rec.SetDimension(strategy.RowsInfo.Dimension, rowValue);
                rec.SetDimension(strategy.ColsInfo.Dimension, colValue);
                rec.Amount = amount;
                target.Add(rec);
            }
        }

        //---------------------------------------------------------------------

        ItemRec itemRec;

        FormModel formModel;

        /// <summary>
        /// When true the grid cannot be edited and navigates by whole rows. onCommit still rewrites
        /// linearData.
        /// </summary>
        bool readOnly;

        Strategies.ItemDimensionsPresentationStrategy strategy;

        /// <summary>
        /// The caller's list. The constructor reads it, and onCommit overwrites it in place.
        /// </summary>
        List<Strategies.ItemDimensionsLinearData> linearData;

        public ItemDimensionsForm(ItemRec itemRec, List<Strategies.ItemDimensionsLinearData> linearData, bool readOnly)
        {
            this.itemRec = itemRec;
            this.linearData = linearData;
            this.readOnly = readOnly;
            // Order matters: FromLinearData and drawScreen both read the strategy, and Bind runs
            // last, after the controls it binds have been created.
            this.strategy = new Strategies.ItemDimensionsPresentationStrategy(this.itemRec);
            this.formModel = new FormModel();
            this.formModel.FromLinearData(this.linearData, this.strategy);
            this.drawScreen();
            this.Bind(this.formModel);
        }

        protected void drawScreen()
        {
            this.Text = "Υπόλοιπα ανά διάσταση - " + itemRec.Descrip;

            this.SetSize(20, 90);
            // The grid takes all 20 screen rows unless a filter selector is shown, which moves it
            // down to row 3 and leaves it 18 rows.
            int gridRow = 1;
            int gridRows = 20;

            if (this.strategy.HaveFilter)
            {
                string filterCaption = this.strategy.GetFilterCaption();
                this.Say(1, 1, filterCaption);
                // The selector starts two columns after the caption text and is bound to
                // CurrentFilterValue, so picking a value swaps the grid's rows through FormModel.
                this.Select(1, filterCaption.Length + 2, "CurrentFilterValue", this.strategy.GetFilterOptions());
                this.Line(2, 1, this.Cols);
                gridRow += 2;
                gridRows -= 2;
            }

            // Bound to CurrentGridRows, so the grid follows whichever table FormModel exposes.
            // Cells can be edited, but rows cannot be added, deleted or moved, which keeps each
            // table's rows equal to the strategy's row records.
            QuarofenGrid grid = this.Grid(gridRow, 1, gridRows, this.Cols, "CurrentGridRows", this.strategy.GetGridColumns(), ModelBase.DefaultFactory);
            grid.AllowAppend = false;
            grid.AllowDelete = false;
            grid.AllowEdit = !this.readOnly;
            grid.AllowMoveRow = false;
            grid.FullRowNavigation = this.readOnly;
            grid.BeforeEdit += new QuarofenGridBeforeEditHandler(grid_BeforeEdit);

            if (this.strategy.HaveDimColumns)
            {
                // Keeps the first column in view when many dimension columns scroll sideways.
                grid.FrozenColumns = 1;
            }
        }

        /// <summary>
        /// The first column (index 0) never enters edit mode; only the columns after it accept
        /// input.
        /// </summary>
        private bool grid_BeforeEdit(QuarofenGrid sender, object rowModel, bool usingLetter, char specificLetter, Form ownerForm)
        {
            return sender.CurrentColNo > 0;
        }

        protected override void onCommit()
        {
            // The pivoted tables are flattened back into linearData before the base commit runs.
            this.formModel.ToLinearData(this.linearData, this.strategy);
            base.onCommit();
        }
    }
}

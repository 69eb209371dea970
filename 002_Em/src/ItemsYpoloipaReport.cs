/*
 * Lists each item's stock balance, its unit cost under a chosen costing method and the value of
 * the balance, per item or per warehouse, and ends with grand totals. Prepare stores the Criteria
 * and sets the caption from the warehouse mode. onHeaderNeeded and onRun read that stored
 * Criteria, so Prepare must come first. onRun starts a fresh Totals and prints each loaded item
 * through printItemRec and printEntry. decimal.MinValue marks a unit cost that has no value; such
 * a row gets empty cost and value cells and adds nothing to the value total.
 */
using System;
using System.Collections.Generic;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;

namespace Em
{
	/// <summary>
	/// Το report 'Υπόλοιπα αποθήκης' υποστηρίζει κριτήρια τα οποία κληρονομούν από τον BaseCriteriaItems.
	/// </summary>
	internal class ItemsYpoloipaReport : EmReportBase
	{
		public ItemsYpoloipaReport(EmDatabase database) : base(database)
		{
            Caption = "Υπόλοιπα Αποθήκης";
        }

		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(database, Caption);
		}

		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, System.Windows.Forms.Form ownerForm)
		{
            if (!(criteria is Criteria))
                throw new ArgumentException("Criteria is wrong type");
            this.criteria = (Criteria)criteria;
            // The summed and all-warehouse modes replace the caption. The single-warehouse case
            // appends the code and description to the current caption.
            if (this.criteria.WarehousesSummed)
                Caption = "Υπόλοιπα αποθήκης";
            else if (this.criteria.AllWarehouses)
                Caption = "Υπόλοιπα αποθήκης όλων των χώρων";
            else
                Caption += " χώρου " + this.criteria.WarehouseCode + " " + database.Artabl.Warehouses.GetDescription(this.criteria.WarehouseCode);
			return true;
		}

        protected override void onHeaderNeeded(IReportPaginator paginator)
        {
            standardPageHeader(paginator);
            string costingMethod;
            // The price column's heading follows the costing method. Any enum value not tested
            // here gets a generic heading.
            if (criteria.CostingMethod == ItemCostingMethod.Last)
                costingMethod = "Τελευταία τιμή";
            else if (criteria.CostingMethod == ItemCostingMethod.Avg)
                costingMethod = "Μέση τιμή";
            else if (criteria.CostingMethod == ItemCostingMethod.Fifo)
                costingMethod = "Τιμή FIFO";
            else if (criteria.CostingMethod == ItemCostingMethod.Price1)
                costingMethod = "Τιμή 1";
			else
				costingMethod = "Τιμή";

            // These widths (18, 35, 4, 15, 15, 15) must match the cells in printEntry and in
            // Totals.Print.
            paginator.AddString("Κωδικός", 18, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString("Περιγραφή", 35, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString("Αποθ", 4, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString("Υπόλοιπο", 15, System.Windows.Forms.HorizontalAlignment.Right);
            paginator.AddString(costingMethod, 15, System.Windows.Forms.HorizontalAlignment.Right);
            paginator.AddString("Αξία Υπολοίπου", 15, System.Windows.Forms.HorizontalAlignment.Right);
            paginator.LineFinished(null);
            paginator.SeparatorLine(false);
        }

        protected override void onRun(IReportPaginator paginator)
        {
            // Each run starts its sums from a new Totals object.
            totals = new Totals();
            List<PrimaryKey> ids = database.Items.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
            for (int i = 0; i < ids.Count; i++)
            {
                // A cancelled run returns before the totals line and before ReportFinished.
                if (paginator.Canceled)
                    return;
                // This is an integer percentage of the keys already processed. With 8 keys the
                // last pass reports 87.
                paginator.NotifyProgress(i * 100 / ids.Count);
                ItemRec itemRec = (ItemRec)database.Items.LoadRec(ids[i]);
                if (itemRec != null)
                    printItemRec(paginator, itemRec);
            }
            // The totals line is printed once, after every row, using the company's value
            // decimals.
            totals.Print(paginator, database.CompanySettings.ValueDecimalDigits);
            paginator.ReportFinished();
        }

        private void printItemRec(IReportPaginator paginator, ItemRec itemRec)
        {
            decimal qty = 0;
            decimal unitCost = 0;
            if (criteria.WarehousesSummed)
            {
                // Summed mode uses the item record's own balance and cost and leaves the warehouse
                // cell blank.
                qty = itemRec.YpoloipoQty;
                unitCost = itemRec.GetUnitCost(criteria.CostingMethod);
                printEntry(paginator, itemRec, string.Empty, qty, unitCost);
            }
            else 
            {
                if (criteria.AllWarehouses)
                {
                    foreach (ItemStorageRec itemStorageRec in database.ItemStorages.LoadRecordsOfItem(itemRec.Item))
                    {
                        qty = itemStorageRec.YpoloipoQty;
                        // The cost lookup per storage record is also given the item record's Cost
                        // and Price.
                        unitCost = itemStorageRec.GetUnitCost(criteria.CostingMethod, itemRec.Cost, itemRec.Price);
                        printEntry(paginator, itemRec, itemStorageRec.ApxCode, qty, unitCost);
                    }
                }
                else
                {
                    // An item with no storage record in the chosen warehouse prints no row.
                    ItemStorageRec itemStorageRec = database.ItemStorages.LoadRec(criteria.WarehouseCode, itemRec.Item);
                    if (itemStorageRec != null)
                    {
                        qty = itemStorageRec.YpoloipoQty;
                        unitCost = itemStorageRec.GetUnitCost(criteria.CostingMethod, itemRec.Cost, itemRec.Price);
                        printEntry(paginator, itemRec, itemStorageRec.ApxCode, qty, unitCost);
                    }
                }
            }
        }

        private void printEntry(IReportPaginator paginator, ItemRec itemRec, string apxvros, decimal qty, decimal unitCost)
        {
            // The zero test uses the quantity as it came from the record.
            if (!criteria.ZeroBalanceItems && qty == 0)
                return;

            // Value is unit cost times quantity; for example, 12.5 times 4 gives 50. A MinValue
            // cost is carried through unchanged so that both cells stay empty.
            decimal value = (unitCost == decimal.MinValue) ? decimal.MinValue : unitCost * qty;

            // A QtyDecimals of -1 makes the quantity use the item's own Dekadika.
            int qtyDecimals = (criteria.QtyDecimals == -1) ? itemRec.Dekadika: criteria.QtyDecimals;

            paginator.AddString(itemRec.Item, 18, System.Windows.Forms.HorizontalAlignment.Left);

            paginator.AddString(itemRec.Descrip, 35, System.Windows.Forms.HorizontalAlignment.Left);

            paginator.AddString(apxvros, 4, System.Windows.Forms.HorizontalAlignment.Left);

            paginator.AddDecimal(qty, 15, qtyDecimals);

            if (unitCost == decimal.MinValue)
                paginator.AddEmptyCell(15);
            else
                paginator.AddDecimal(unitCost, 15, criteria.UnitCostDecimals);

            if (value == decimal.MinValue)
                paginator.AddEmptyCell(15);
            else
                paginator.AddDecimal(value, 15, database.CompanySettings.ValueDecimalDigits);

            paginator.LineFinished(itemRec);

            // The row's decimal count goes to Totals along with its quantity and value.
            totals.Update(qty, qtyDecimals, value);
        }

        /// <summary>
        /// Accumulates one run's grand totals over every printed row.
        /// </summary>
        private class Totals
        {
            private int maxQtyDecimals;

            private decimal qtys;

            private decimal values;

            public void Reset()
            {
                maxQtyDecimals = 0;

                qtys = 0;

                values = 0;
            }

            /// <summary>
            /// Quantities always add. maxQtyDecimals keeps the largest count seen, so rows with 0
            /// and 3 decimals make the total print with 3. MinValue values are left out of the sum.
            /// </summary>
            public void Update(decimal qty, int qtyDecimals, decimal value)
            {
                qtys += qty;

                maxQtyDecimals = Math.Max(maxQtyDecimals, qtyDecimals);

                if (value != decimal.MinValue)
                    values += value;
            }

            /// <summary>
            /// Prints one line between separators: the quantity sum under the balance column, an
            /// empty cost cell and the value sum.
            /// </summary>
            public void Print(IReportPaginator paginator, int valueDecimals)
            {
                paginator.SeparatorLine(false);

                paginator.AddString("Γενικά σύνολα", 18, System.Windows.Forms.HorizontalAlignment.Left);

                paginator.AddEmptyCell(35);

                paginator.AddEmptyCell(4);

                paginator.AddDecimal(qtys, 15, maxQtyDecimals);

                paginator.AddEmptyCell(15);

                paginator.AddDecimal(values, 15, valueDecimals);

                paginator.LineFinished(null);

                paginator.SeparatorLine(false);
            }
        }

        private ItemsYpoloipaReport.Criteria criteria;

        private ItemsYpoloipaReport.Totals totals;

		/// <summary>
		/// Each property reads the criterion stored under the key string used in the constructor.
		/// </summary>
		public class Criteria : BaseCriteriaItems
		{
			public Criteria(EmDatabase database, string caption) : base(database, caption, "itemsYpoloipa")
			{
                QuarofenDropDownListOptions costOptions = new QuarofenDropDownListOptions();
                // Option keys are the enum names, which CostingMethod converts back.
                costOptions.Add(ItemCostingMethod.Last.ToString(), "Τελευταία");
                costOptions.Add(ItemCostingMethod.Avg.ToString(), "Μέση τιμή");
                costOptions.Add(ItemCostingMethod.Fifo.ToString(), "FIFO");
                costOptions.Add(ItemCostingMethod.Price1.ToString(), "Τιμή πώλησης");

				criteria.Add(new BooleanCriterio("Είδη με μηδενικό υπόλοιπο", "ZeroBalanceItems", false));
				criteria.Add(new GapCriterio());
                criteria.Add(createWarehouseCriterio("Αποθηκευτικός χώρος", "WarehouseCode"));
                criteria.Add(new SelectCriterio("Αποτίμηση με", "CostingMethod", costOptions, ItemCostingMethod.Last.ToString()));
                criteria.Add(new IntegerCriterio("Δεκαδικά ποσότητας", "QtyDecimals", 2, 0));
				criteria.Add(new IntegerCriterio("Δεκαδικά κόστους μονάδος", "UnitCostDecimals", 2, database.CompanySettings.ValueDecimalDigits));
			}

			public bool ZeroBalanceItems
			{
				get
				{
					return Cv.ToBool(this["ZeroBalanceItems"]);
				}
			}

            /// <summary>
            /// Stored as the enum's name string. The getter passes Last to GetEnumValue as the
            /// fallback.
            /// </summary>
            public ItemCostingMethod CostingMethod
            {
                get
                {
                    return QuarofenStr.GetEnumValue<ItemCostingMethod>(Cv.ToString(this["CostingMethod"]), ItemCostingMethod.Last);
                }
                set
                {
                    this["CostingMethod"] = value.ToString();
                }
            }

			public int QtyDecimals
			{
				get
				{
					return Cv.ToInteger(this["QtyDecimals"]);
				}
				set
				{
					this["QtyDecimals"] = value;
				}
			}

			public int UnitCostDecimals
			{
				get
				{
					return Cv.ToInteger(this["UnitCostDecimals"]);
				}
				set
				{
					this["UnitCostDecimals"] = value;
				}
			}
            
            /// <summary>
            /// Presets the warehouse and the costing method. The decimal settings keep their
            /// current values.
            /// </summary>
            public void SetForSpecificWarehouseCode(string warehouseCode, ItemCostingMethod costMethod)
            {
                WarehouseCode = warehouseCode;
                CostingMethod = costMethod;
            }
		}
	}
}

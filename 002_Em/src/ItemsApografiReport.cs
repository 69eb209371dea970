/*
 * Builds a stock listing of items from user-chosen criteria, with one row per item or one per item
 * and warehouse. Prepare must run first: it stores the Criteria, picks the caption and configures
 * a TheorimeniHelper with seven columns. The page header, the footer and the after-run step are
 * all passed to that helper. onRun loads the matching item keys and sends each loaded record to
 * printItemRec, which picks the quantity and value for the warehouse mode. printEntry then writes
 * the cells in the helper's column order and adds to the quantity and value column totals.
 */
using System;
using System.Collections.Generic;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;

namespace Em
{
	/// <summary>
	/// Το report 'Απογραφή' υποστηρίζει κριτήρια τα οποία κληρονομούν από τον BaseCriteriaItems.
	/// </summary>
	internal class ItemsApografiReport : EmReportBase
	{
		public ItemsApografiReport(EmDatabase database) : base(database)
		{
            Caption = "Απογραφή";
            Landscape = false;
        }

		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(database, Caption);
		}

		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, System.Windows.Forms.Form ownerForm)
		{
            // Any criteria object other than this report's own Criteria is rejected before any
            // state changes.
            if (!(criteria is Criteria))
                throw new ArgumentException("Criteria is wrong type");

            this.criteria = (Criteria)criteria;
            // The caption is chosen in this order: a non-empty UserHeading, then the
            // summed-warehouses mode, then all warehouses. Only the single-warehouse case appends
            // the warehouse code and its description.
            if (this.criteria.UserHeading.Length > 0)
                Caption = "Απογραφή " + this.criteria.UserHeading;
            else if (this.criteria.WarehousesSummed)
                Caption = "Απογραφή";
            else if (this.criteria.AllWarehouses)
                Caption = "Απογραφή όλων των Αποθηκευτικών Χώρων";
            else
                Caption = "Απογραφή Χώρου " + this.criteria.WarehouseCode + " " + database.Artabl.Warehouses.GetDescription(this.criteria.WarehouseCode);

            bool printTheorimeni = this.criteria.Theorimeni;
            // The alert flag is set only when Theorimeni is on and the output type differs from
            // the enum's default value.
            bool tryToAlertThatItWasPrinted = this.criteria.Theorimeni && output.Type != default(ReportOutputType);
            theorHelper = new TheorimeniHelper(database, database.Artabl.TheorTotals, "00", Caption, printTheorimeni, tryToAlertThatItWasPrinted);

            // These two columns are kept in fields so that printEntry can add each row's quantity
            // and value to their totals.
            qtyColumn = new TheorimeniColumn(true, 2, "Ποσότητα", 8, this.criteria.QtyDecimals, true);
            valuesColumn = new TheorimeniColumn(true, 3, "Συνολική αξία", 13, database.CompanySettings.ValueDecimalDigits, true);

            // This column order and these widths (18, 32, 4, 8, 4, 9, 13) must match the cells
            // that printEntry adds for each row.
            theorHelper.Columns.Add("Κωδικός", 18);
            theorHelper.Columns.Add("Περιγραφή", 32);
            theorHelper.Columns.Add("Αποθ", 4);
            theorHelper.Columns.Add(qtyColumn);
            theorHelper.Columns.Add("Μ.Μ.", 4);
            theorHelper.Columns.Add("Τιμή μον.", 9, this.criteria.UnitCostDecimals, true);
            theorHelper.Columns.Add(valuesColumn);

            // When the helper's BeforeReport returns false, Prepare returns false as well.
            if (!theorHelper.BeforeReport(ownerForm))
                return false;

            return true;
        }

        protected override void onHeaderNeeded(IReportPaginator paginator)
        {
            theorHelper.OnHeaderNeeded(paginator);
        }

        protected override void onFooterNeeded(IReportPaginator paginator, bool reportFinished)
        {
            theorHelper.OnFooterNeeded(paginator, reportFinished);
        }
        
        protected override void onRun(IReportPaginator paginator)
        {
            // Keys are loaded first, filtered and ordered by the criteria's SQL, and then each
            // record is loaded by key. A key whose record loads as null is skipped.
            List<PrimaryKey> ids = database.Items.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
            
            for (int i = 0; i < ids.Count; i++)
            {
                // A cancelled run returns without calling ReportFinished.
                if (paginator.Canceled)
                    return;
                // This is an integer percentage of the keys already processed. With 8 keys, i = 2
                // reports 25 and the last pass reports 87, so the loop never reports 100.
                paginator.NotifyProgress(i * 100 / ids.Count);
                ItemRec itemRec = (ItemRec)database.Items.LoadRec(ids[i]);
                if (itemRec != null)
                    printItemRec(paginator, itemRec);
            }
            
            paginator.ReportFinished();
        }

        protected override void onAfterRun(IReportPaginator paginator)
        {
            theorHelper.AfterReport();

            base.onAfterRun(paginator);
        }

        private void printItemRec(IReportPaginator paginator, ItemRec itemRec)
        {
            decimal qty = 0;
            decimal totalValue = 0;
            // Quantity is ApEisQty minus ApExQty and value is ApEisAj minus ApExAj. In summed mode
            // these come from the item record itself, and the warehouse cell is left blank.
            if (criteria.WarehousesSummed)
            {
                qty = itemRec.ApEisQty - itemRec.ApExQty;
                totalValue = itemRec.ApEisAj - itemRec.ApExAj;
                printEntry(paginator, itemRec, string.Empty, qty, totalValue);
            }
            else 
            {
                if (criteria.AllWarehouses)
                {
                    foreach (ItemStorageRec itemStorageRec in database.ItemStorages.LoadRecordsOfItem(itemRec.Item))
                    {
                        qty = itemStorageRec.ApEisQty - itemStorageRec.ApExQty;
                        totalValue = itemStorageRec.ApEisAj - itemStorageRec.ApExAj;
                        printEntry(paginator, itemRec, itemStorageRec.ApxCode, qty, totalValue);
                    }
                }
                else
                {
                    // An item with no storage record in the chosen warehouse prints no row.
                    ItemStorageRec itemStorageRec = database.ItemStorages.LoadRec(criteria.WarehouseCode, itemRec.Item);
                    if (itemStorageRec != null)
                    {
                        qty = QuarofenMath.Round(itemStorageRec.ApEisQty - itemStorageRec.ApExQty, criteria.QtyDecimals);
                        totalValue = itemStorageRec.ApEisAj - itemStorageRec.ApExAj;
                        printEntry(paginator, itemRec, itemStorageRec.ApxCode, qty, totalValue);
                    }
                }
            }
        }

        private void printEntry(IReportPaginator paginator, ItemRec itemRec, string apxvros, decimal qty, decimal totalValue)
        {
            // The zero test uses the rounded quantity, so ZeroItemsToo also decides whether rows
            // that round to 0 are printed.
            qty = QuarofenMath.Round(qty, criteria.QtyDecimals);
            if (!criteria.ZeroItemsToo && qty == 0)
                return;

            // Unit cost is total value over quantity; for example, a value of 50 and a quantity of
            // 4 give 12.5. A zero quantity prints a cost of 0 instead of dividing.
            decimal unitCost = (qty == 0) ? 0 : totalValue / qty;

            string measurment = (itemRec.RelatedUnitMeasurement == null) ? string.Empty : itemRec.RelatedUnitMeasurement.PaDescr;

            paginator.AddString(itemRec.Item, 18, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString(itemRec.Descrip, 32, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString(apxvros, 4, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddDecimal(qty, 8, itemRec.Dekadika);
            paginator.AddString(measurment, 4, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddDecimal(unitCost, 9, criteria.UnitCostDecimals);
            paginator.AddDecimal(totalValue, 13, database.CompanySettings.ValueDecimalDigits);
            paginator.LineFinished(itemRec);

            // Totals grow only for rows that were actually printed.
            qtyColumn.UpdateTotals(qty);
            valuesColumn.UpdateTotals(totalValue);
        }

        private TheorimeniHelper theorHelper;
        private TheorimeniColumn qtyColumn;
        private TheorimeniColumn valuesColumn;

        private ItemsApografiReport.Criteria criteria;

        /// <summary>
        /// Each property reads the criterion stored under the key string used in the constructor,
        /// so a key must be spelled the same in both places.
        /// </summary>
        public class Criteria : BaseCriteriaItems {

			public Criteria(EmDatabase database, string caption, string specificWarehouseCode = null) : base(database, caption, "itemsApografi")
			{
				criteria.Add(new BooleanCriterio("Να περιλαμβάνονται είδη με μηδέν υπόλοιπο", "ZeroItemsToo", false));
				criteria.Add(new BooleanCriterio("Θεωρημένη εκτύπωση", "Theorimeni", false));
				criteria.Add(new GapCriterio());
                criteria.Add(createWarehouseCriterio("Αποθηκευτικός χώρος", "WarehouseCode"));
                criteria.Add(new StringCriterio("Επικεφαλίδα απογραφής", "UserHeading", 40, string.Empty));
				criteria.Add(new IntegerCriterio("Δεκαδικά ποσότητας", "QtyDecimals", 2, 0));
				criteria.Add(new IntegerCriterio("Δεκαδικά κόστους μονάδος", "UnitCostDecimals", 2, 2));
			}
			
			public bool Theorimeni
			{
				get
				{
					return Cv.ToBool(this["Theorimeni"]);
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

			public bool ZeroItemsToo
			{
				get
				{
					return Cv.ToBool(this["ZeroItemsToo"]);
				}
			}

            public string UserHeading
            {
                get
                {
                    return Cv.ToString(this["UserHeading"]);
                }
            }

            /// <summary>
            /// Presets the warehouse and sets quantity decimals to 0 and unit-cost decimals to 2.
            /// </summary>
            public void SetForSpecificWarehouseCode(string warehouseCode) 
            {
                WarehouseCode = warehouseCode;
                QtyDecimals = 0;
                UnitCostDecimals = 2;
            }

		}
	}
}

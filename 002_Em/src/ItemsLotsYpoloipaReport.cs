/*
 * Prints the remaining quantity of each lot of the selected items, valued at a unit cost chosen by
 * costing method, with a value total per item and a grand total. onRun walks the filtered items,
 * and workOnItem loads each item's lots and keeps the item total. workOnLot prints a lot line and
 * adds its value both to the item total, passed by ref, and to the grandTotalValue field. Prepare
 * must store the criteria before the header or the run uses them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;

namespace Em
{
	internal class ItemsLotsYpoloipaReport : EmReportBase
	{
		[Serializable]
		public class Criteria : BaseCriteriaItemLots
		{
		    /// <summary>
		    /// Adds a costing-method choice, defaulting to Last, and an option to include lots with
		    /// a zero balance, which is off by default.
		    /// </summary>
		    public Criteria(EmDatabase database, string caption) : base(database, caption, "itemLotsYpoloipa")
			{
		        QuarofenDropDownListOptions listOptions = new QuarofenDropDownListOptions();
		        listOptions.Add(ItemCostingMethod.Last.ToString(), "Τελευταία");
		        listOptions.Add(ItemCostingMethod.Avg.ToString(), "Μέση τιμή");
		        listOptions.Add(ItemCostingMethod.Fifo.ToString(), "FIFO");
		        listOptions.Add(ItemCostingMethod.Price1.ToString(), "Τιμή πώλησης");
				criteria.Add(new SelectCriterio("Αποτίμηση με", "CostingMethod", listOptions, ItemCostingMethod.Last.ToString()));
				criteria.Add(new BooleanCriterio("Παρτίδες με μηδενικό υπόλοιπο", "ZeroBalanceLots", false));
			}

			public bool ZeroBalanceLots
			{
				get { return Cv.ToBool(this["ZeroBalanceLots"]); }
			}
			
			public ItemCostingMethod CostingMethod
			{
				// Parses the stored text back into an ItemCostingMethod, passing Last as the
				// default to GetEnumValue.
				get { return QuarofenStr.GetEnumValue(Cv.ToString(this["CostingMethod"]), ItemCostingMethod.Last); }
				set { this["CostingMethod"] = value.ToString(); }
			}
		}

		#region Private data members
		private Criteria criteria;
		/// <summary>
		/// Sum over all items; reset at the start of onRun.
		/// </summary>
		private decimal grandTotalValue;
		#endregion

		public ItemsLotsYpoloipaReport(EmDatabase database) : base(database)
		{
			this.Caption = "Υπόλοιπα Παρτίδων";
		}

		#region Public Methods
		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(this.database, this.Caption);
		}
		
		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			if (!(criteria is Criteria))
				throw new ArgumentException("Criteria is wrong type");
			this.criteria = (Criteria) criteria;
			return true;
		}
		#endregion

		#region ReportBase overrides
		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			this.standardPageHeader(paginator);

			// The costing column heading follows the chosen method, with a generic label for any
			// other value.
			string costingTxt;
			if (this.criteria.CostingMethod == ItemCostingMethod.Last)
				costingTxt = "Τελευταία τιμή";
			else if (this.criteria.CostingMethod == ItemCostingMethod.Avg)
				costingTxt = "Μέση τιμή";
			else if (this.criteria.CostingMethod == ItemCostingMethod.Fifo)
				costingTxt = "Τιμή FIFO";
			else if (this.criteria.CostingMethod == ItemCostingMethod.Price1)
				costingTxt = "Τιμή 1";
			else
				costingTxt = "Τιμή";
			
			paginator.AddString("Είδος", 18, HorizontalAlignment.Left);
			paginator.AddString("Περιγραφή", 35, HorizontalAlignment.Left);
			paginator.LineFinished(null);
			
			paginator.AddString("Αρ. Παρτίδος", 18, HorizontalAlignment.Left);
			paginator.AddString("Υπόλοιπο", 15, HorizontalAlignment.Right);
			paginator.AddString(costingTxt, 15, HorizontalAlignment.Right);
			paginator.AddString("Αξία υπολοίπου", 15, HorizontalAlignment.Right);
			paginator.LineFinished(null);
			paginator.SeparatorLine(false);
		}
		
		protected override void onRun(IReportPaginator paginator)
		{
			this.grandTotalValue = decimal.Zero;
			
			List<PrimaryKey> itemIds = database.Items.LoadIdentities(this.criteria.GetSqlFilter(), this.criteria.GetSqlOrder());
			for (Int32 i = 0; i < itemIds.Count; i++)
			{
				if (paginator.Canceled)
					return;
				paginator.NotifyProgress(i * 100 / itemIds.Count);

				ItemRec itemRec = (ItemRec)database.Items.LoadRec(itemIds[i]);
				if (itemRec != null) this.workOnItem(paginator, itemRec);
			}
			this.printTotals(paginator, "Γενικά σύνολα", this.grandTotalValue);
			paginator.ReportFinished();
		}
		#endregion

		#region Private methods
		private void workOnItem(IReportPaginator paginator, ItemRec itemRec)
		{
			//get filter for item and company
 			List<PrimaryKey> itemLotIds = this.database.ItemLots.LoadIdentities(this.criteria.GetItemLotsFilter(itemRec.Item),
 			                                                                    this.criteria.GetItemLotsOrder());
			// Items with no lots print nothing. An item whose lots are all skipped for a zero
			// balance still prints its heading and a zero total.
			if (itemLotIds.Count == 0) return;

			//print item info
			paginator.AddString(itemRec.Item, 18, HorizontalAlignment.Left);
			paginator.AddString(itemRec.Descrip, 35, HorizontalAlignment.Left);
			paginator.LineFinished(itemRec);
			paginator.SeparatorLine(false);
			
			decimal totalValue = decimal.Zero;
			foreach(PrimaryKey itemLotId in itemLotIds)
			{
				ItemLotRec itemLotRec = (ItemLotRec)database.ItemLots.LoadRec(itemLotId);
				if (itemLotRec != null)
				{
					this.workOnLot(paginator, itemRec, itemLotRec, ref totalValue);
				}
			}
			
			this.printTotals(paginator, "Σύνολο", totalValue);
			paginator.LineFinished(null);
		}
		
		private void workOnLot(IReportPaginator paginator, ItemRec itemRec, ItemLotRec lotRec, ref decimal itemTotalValue)
		{
			// Lots with a zero balance are skipped unless the option is on.
			if (!this.criteria.ZeroBalanceLots && lotRec.YpoloipoQty == 0)
				return;
			// Unit cost for the chosen method, computed from the item's cost and price;
			// decimal.MinValue marks that there is no cost.
			decimal costing = lotRec.GetUnitCost(this.criteria.CostingMethod, itemRec.Cost, itemRec.Price);
			
			paginator.AddString(lotRec.LotId, 18, HorizontalAlignment.Left);
			// Quantity decimals come from the item, or are 0 when the lot has no related item.
			paginator.AddDecimal(lotRec.YpoloipoQty, 15, lotRec.RelatedItem == null ? 0 : lotRec.RelatedItem.Dekadika);
			// Without a cost, both value cells stay empty and the lot adds nothing to the totals.
			// Otherwise, for example, a cost of 2.50 and a balance of 4 give 10.00, which is
			// printed and added to both the item total and the grand total.
			if (costing == decimal.MinValue)
			{
				paginator.AddEmptyCell(15);
				paginator.AddEmptyCell(15);
			}
			else
			{
				paginator.AddDecimal(costing, 15, database.CompanySettings.ValueDecimalDigits);
				paginator.AddDecimal(costing * lotRec.YpoloipoQty, 15, database.CompanySettings.ValueDecimalDigits);
				itemTotalValue += costing * lotRec.YpoloipoQty;
				this.grandTotalValue += costing * lotRec.YpoloipoQty;
			}

			paginator.LineFinished(lotRec);
		}
		
		/// <summary>
		/// Puts the prefix in the lot-id column and the number under the value column, with two
		/// empty cells in between for the balance and unit-cost columns.
		/// </summary>
		private void printTotals(IReportPaginator paginator, string prefix, decimal number)
		{
			paginator.AddString(prefix, 18, HorizontalAlignment.Left);
			paginator.AddEmptyCell(15);
			paginator.AddEmptyCell(15);
			paginator.AddDecimal(number, 15, database.CompanySettings.ValueDecimalDigits);
			paginator.LineFinished(null);
			paginator.SeparatorLine(false);
		}
		#endregion
	}
}

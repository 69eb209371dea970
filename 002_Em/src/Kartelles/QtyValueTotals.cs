/*
 * Holds item-ledger totals of imported and exported quantity and value in three buckets: before
 * the period, inside it, and progressive. It also keeps running sales and purchase discount
 * totals. Each before-period or in-period update adds to its own bucket and to progressive
 * together, so progressive stays the sum of the other two, and both balances are imports minus
 * exports. Reset and CopyFrom act on all fourteen fields, discounts included.
 */
namespace Em.Kartelles
{
	public class QtyValueTotals
	{
		public decimal BeforePeriodImportsQty;
		public decimal BeforePeriodImportsValue;
		public decimal BeforePeriodExportsQty;
		public decimal BeforePeriodExportsValue;

		public decimal PeriodImportsQty;
		public decimal PeriodImportsValue;
		public decimal PeriodExportsQty;
		public decimal PeriodExportsValue;

		public decimal ProgressiveImportsQty;
		public decimal ProgressiveImportsValue;
		public decimal ProgressiveExportsQty;
		public decimal ProgressiveExportsValue;

		/// <summary>
		/// Changed only by UpdateDiscounts and left out of every balance.
		/// </summary>
		public decimal TotalSalesDiscount;
		public decimal TotalPurchasesDiscount;

		/// <summary>
		/// Example: 10 imported before the period and 4 exported inside it give a progressive
		/// quantity balance of 6.
		/// </summary>
		public decimal ProgressiveQtyBalance
		{
			get { return this.ProgressiveImportsQty - this.ProgressiveExportsQty; }
		}

		public decimal ProgressiveValueBalance
		{
			get { return this.ProgressiveImportsValue - this.ProgressiveExportsValue; }
		}

        public void Reset()
		{
			BeforePeriodImportsQty = 0;
			BeforePeriodImportsValue = 0;
			BeforePeriodExportsQty = 0;
			BeforePeriodExportsValue = 0;

			PeriodImportsQty = 0;
			PeriodImportsValue = 0;
            PeriodExportsQty = 0;
			PeriodExportsValue = 0;

			ProgressiveImportsQty = 0;
			ProgressiveImportsValue = 0;
			ProgressiveExportsQty = 0;
			ProgressiveExportsValue = 0;

			TotalSalesDiscount = 0;
			TotalPurchasesDiscount = 0;
		}

		/// <summary>
		/// This overload adds to both the BeforePeriod and Progressive fields, like the overload
		/// that takes another QtyValueTotals.
		/// </summary>
		public void UpdateBeforePeriod(bool isImports, decimal qty, decimal value)
		{
			// isImports picks the import or export side; the other side is left untouched.
			if (isImports)
			{
				this.BeforePeriodImportsQty += qty;
				this.BeforePeriodImportsValue += value;
				this.ProgressiveImportsQty += qty;
				this.ProgressiveImportsValue += value;
			}
			else
			{
				this.BeforePeriodExportsQty += qty;
				this.BeforePeriodExportsValue += value;
				this.ProgressiveExportsQty += qty;
				this.ProgressiveExportsValue += value;
			}
		}

		/// <summary>
		/// Takes only the other object's before-period figures, into this object's before-period
		/// and progressive fields; its period figures and discounts are not added.
		/// </summary>
		public void UpdateBeforePeriod(QtyValueTotals otherTotals)
		{
			this.BeforePeriodImportsQty += otherTotals.BeforePeriodImportsQty;
			this.BeforePeriodImportsValue += otherTotals.BeforePeriodImportsValue;

			this.BeforePeriodExportsQty += otherTotals.BeforePeriodExportsQty;
			this.BeforePeriodExportsValue += otherTotals.BeforePeriodExportsValue;

			this.ProgressiveImportsQty += otherTotals.BeforePeriodImportsQty;
			this.ProgressiveImportsValue += otherTotals.BeforePeriodImportsValue;

			this.ProgressiveExportsQty += otherTotals.BeforePeriodExportsQty;
			this.ProgressiveExportsValue += otherTotals.BeforePeriodExportsValue;
		}

		/// <summary>
		/// Same split as UpdateBeforePeriod but into the Period fields, so in-period movements
		/// reach progressive too.
		/// </summary>
		public void UpdateInPeriod(bool isImports, decimal qty, decimal value)
		{
			if (isImports)
			{
				this.PeriodImportsQty += qty;
				this.PeriodImportsValue += value;
				this.ProgressiveImportsQty += qty;
				this.ProgressiveImportsValue += value;
			}
			else
			{
				this.PeriodExportsQty += qty;
				this.PeriodExportsValue += value;
				this.ProgressiveExportsQty += qty;
				this.ProgressiveExportsValue += value;
			}
		}

		public void UpdateDiscounts(decimal salesDisc, decimal purchDisc)
		{
			this.TotalSalesDiscount += salesDisc;
			this.TotalPurchasesDiscount += purchDisc;
		}
	    
		/// <summary>
		/// Replaces every field with the argument's value instead of adding to it.
		/// </summary>
		public void CopyFrom(QtyValueTotals target)
		{
			BeforePeriodImportsQty = target.BeforePeriodImportsQty;
			BeforePeriodImportsValue = target.BeforePeriodImportsValue;
			BeforePeriodExportsQty = target.BeforePeriodExportsQty;
			BeforePeriodExportsValue = target.BeforePeriodExportsValue;

			PeriodImportsQty = target.PeriodImportsQty;
			PeriodImportsValue = target.PeriodImportsValue;
			PeriodExportsQty = target.PeriodExportsQty;
			PeriodExportsValue = target.PeriodExportsValue;
			
			ProgressiveImportsQty = target.ProgressiveImportsQty;
			ProgressiveImportsValue = target.ProgressiveImportsValue;
			ProgressiveExportsQty = target.ProgressiveExportsQty;
			ProgressiveExportsValue = target.ProgressiveExportsValue;

			TotalSalesDiscount = target.TotalSalesDiscount;
			TotalPurchasesDiscount = target.TotalPurchasesDiscount;
		}
	}
}

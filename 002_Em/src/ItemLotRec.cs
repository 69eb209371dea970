/*
 * Holds one lot of an item: its identifier, creation and expiration dates and a reference, with
 * quantity and amount totals inherited from the base. GetUnitCost turns those totals into a unit
 * cost for the chosen costing method.
 */
using System;

using EvriRio;
using Em;

namespace Em
{
    public class ItemLotRec : ItemTotalsBaseRec
    {
        public ItemLotRec(Table table)
            : base(table)
        {
            this.Clear();
        }
		
		
		// ==================================================================================================
		//  Attributes
		// ==================================================================================================
	    public string Item	{ get { return strField("ITEM"); } set { setField("ITEM", value); } }
		public string Descrip { get { return strField("DESCRIP"); }	set { setField("DESCRIP", value); } }
		
		public string LotId { get { return strField("LOT_ID"); } set { setField("LOT_ID", value); } }
		public DateTime Creation { get { return dateField("CREATION"); } set { setField("CREATION", value); } }
		public DateTime Expiration { get { return dateField("EXPIRATION"); } set { setField("EXPIRATION", value); } }
		public string Reference { get { return strField("REFERENCE"); } set { setField("REFERENCE", value); } }
		
		public ItemRec RelatedItem { get { return (ItemRec)getRelatedModel("item"); } }
		// ==================================================================================================
		//  End: Attributes
		// ==================================================================================================

		public decimal GetUnitCost(ItemCostingMethod method, decimal itemUnitCost, decimal itemPrice)
		{
			decimal result = 0.0M;

			// Last and Price1 return the caller's values unchanged; only Avg and Fifo use this
			// lot's totals.
			if (method == ItemCostingMethod.Last)
			{
				result = itemUnitCost;
			}
			else if (method == ItemCostingMethod.Avg)
			{
				// Divides the summed amounts by the summed quantities of three totals: quantities
				// 4, 3 and 3 with amounts 20, 15 and 15 give 50 / 10 = 5.
				decimal totalQty = this.ApEisQty + this.VXondrQty + this.VLianQty;
				decimal totalLineAmount = this.ApEisAj + this.VXondrAj + this.VLianAj;
				
				// A zero total quantity returns decimal.MinValue instead of dividing, so callers
				// must treat that value as no cost available.
				result = totalQty == 0 ? decimal.MinValue : totalLineAmount / totalQty;
			}
			else if (method == ItemCostingMethod.Fifo) // Actually not FIFO !!!
			{
				// Uses the ApEis totals net of the ApEx totals: amounts 100 and 40 over quantities
				// 10 and 4 give 60 / 6 = 10, and a zero net quantity gives decimal.MinValue.
				decimal l4_1 = this.ApEisQty - this.ApExQty;
				decimal l3_1 = this.ApEisAj - this.ApExAj;
				
				result = l4_1 == 0 ? decimal.MinValue : l3_1 / l4_1;
			}
			else if (method == ItemCostingMethod.Price1)
			{
				result = itemPrice;
			}
			else
			{
				throw new Exception ("GetItemStorageUnitCost(): Unknown method \"" + method + "\"");
			}
			
			return result;
		}
    }
}

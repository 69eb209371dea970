/*
 * Holds one item's totals for a single storage, keyed by item code and storage code, and shares
 * the totals layout of ItemTotalsBaseRec with ItemRec. ItemRec's reconciliation creates, inserts
 * and updates these rows.
 */
using System;
using EvriRio;
using EvriRio.XML;
using Em.Artabl.Records;

namespace Em
{
    public class ItemStorageRec: ItemTotalsBaseRec
    {
        public ItemStorageRec(Table table)
            : base(table)
        {
            Clear();
        }

        /// <summary>
        /// Κωδικός Αποθήκης (Φ4)
        /// </summary>
        public string ApxCode
        {
            get { return strField("APXCODE"); }
            set { setField("APXCODE", value); }
        }

        /// <summary>
        /// Κωδ Είδους (Φ14)
        /// </summary>
        public string Item
        {
            get { return strField("ITEM"); }
            set { setField("ITEM", value); }
        }

        /// <summary>
        /// Last and Price1 return the supplied item values. Avg uses the same sums as ItemRec. Fifo
        /// divides net value by net quantity, e.g. quantities 50 in and 20 out with values 500 and
        /// 200 give 300/30 = 10.
        /// </summary>
        public decimal GetUnitCost(ItemCostingMethod method, decimal itemUnitCost, decimal itemPrice)
        {
            decimal unit_cost = 0;
            if (method == ItemCostingMethod.Last)
            {
                unit_cost = itemUnitCost;
            }
            else if (method == ItemCostingMethod.Avg)
            {
                decimal qty = ApEisQty + VXondrQty + VLianQty;
                decimal aj = ApEisAj + VXondrAj + VLianAj;
                // A zero quantity returns decimal.MinValue rather than dividing by zero.
                unit_cost = (qty == 0 ? decimal.MinValue : (aj / qty));
            }
            else if (method == ItemCostingMethod.Fifo)
            {
                decimal qty = ApEisQty - ApExQty;
                decimal aj = ApEisAj - ApExAj;
                unit_cost = (qty == 0 ? decimal.MinValue : (aj / qty));
            }
            else if (method == ItemCostingMethod.Price1)
            {
                unit_cost = itemPrice;
            }
            else
            {
                throw new Exception("GetItemStorageUnitCost(): Unknown method \"" + method + "\"");
            }
            return unit_cost;
        }
    }
}

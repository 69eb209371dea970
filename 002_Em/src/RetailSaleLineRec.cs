/*
 * Represents one line of a retail sale, keyed by register code, invoice number and line number,
 * with item, dimension, tax code and price fields. Recalculate derives the discount amount and the
 * discounted line total from unit price, quantity and discount percent. RetailSaleRec.Recalculate
 * calls it for every line before summing.
 */
using EvriRio;

namespace Em {
    public class RetailSaleLineRec : Record {
        public RetailSaleLineRec(Table table) : base(table) { Clear(); }

        public string RegNo { get { return strField("REGNO"); } set { setField("REGNO", value); } }

        public int InvNo { get { return intField("INVNO"); } set { setField("INVNO", value); } }
        public int LineNo { get { return intField("LINENO"); } set { setField("LINENO", value); } }

        /// <summary>
        /// Κωδικός Είδους
        /// </summary>
        public string Item { get { return strField("ITEM"); } set { setField("ITEM", value); } }

        /// <summary>
        /// Περιγραφή Είδους
        /// </summary>
        public string Descrip { get { return strField("DESCRIP"); } set { setField("DESCRIP", value); } }

        public string DimColor { get { return strField("DIM_COLOR"); } set { setField("DIM_COLOR", value); } }
        public string DimSize { get { return strField("DIM_SIZE"); } set { setField("DIM_SIZE", value); } }
        public string Dim3D { get { return strField("DIM_3D"); } set { setField("DIM_3D", value); } }

        public string TaxCode { get { return strField("TAXCODE"); } set { setField("TAXCODE", value); } }

        /// <summary>
        /// Treated as a VAT-inclusive price: RetailSaleRec passes the resulting line total to
        /// RemoveVat and GetVatFromMixed.
        /// </summary>
        public decimal MixedUnitPrice { get { return decField("MIXED_UNIT_PRICE"); } set { setField("MIXED_UNIT_PRICE", value); } }

        public decimal Qty { get { return decField("QTY"); } set { setField("QTY", value); } }

        public decimal DiscountPerCent { get { return decField("DISC"); } set { setField("DISC", value); } }

        public decimal DiscountAmount { get { return decField("DISCAMT"); } set { setField("DISCAMT", value); } }

        public decimal MixedExtPrice { get { return decField("MIXED_EXT_PRICE"); } set { setField("MIXED_EXT_PRICE", value); } }

        public RetailRegisterRec RelatedRegister { get { return (RetailRegisterRec)getRelatedModel("register"); } }

        public RetailSaleRec RelatedSale { get { return (RetailSaleRec)getRelatedModel("sale"); } }

        public ItemRec RelatedItem { get { return (ItemRec)getRelatedModel("item"); } }

        /// <summary>
        /// Overwrites both DiscountAmount and MixedExtPrice from price, quantity and percent, so a
        /// hand-entered amount does not survive. Example: unit price 10 and quantity 3 give 30
        /// before discount; if ApplyDiscount returns 27, DiscountAmount becomes 3 and MixedExtPrice
        /// 27.
        /// </summary>
        public void Recalculate() {
            var mixedExtPriceBeforeDiscount = MixedUnitPrice * Qty;
            var mixedExtPriceAfterDiscount = QuarofenMath.ApplyDiscount(mixedExtPriceBeforeDiscount, DiscountPerCent);

            DiscountAmount = mixedExtPriceBeforeDiscount - mixedExtPriceAfterDiscount;
            MixedExtPrice = mixedExtPriceAfterDiscount;
        }
    }

}

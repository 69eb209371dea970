/*
 * Maps one document line onto columns of its table: a typed property per column, the related item
 * record, and arithmetic that rewrites the line's money fields. Recalculate derives DiscAmt and
 * ExtPrice from Price, Qty and the line discounts, plus the sale-wide discount unless the line is
 * marked IsKeno. IncludeVatInPrices and ExcludeVatFromPrices move VAT into or out of Price and
 * ExtPrice, using LineVatAmount to hold the VAT part. The owning header calls the VAT pair when it
 * converts the lines between their database and screen form.
 */
using System;
using EvriRio;

namespace Em {
	// INVCODE, SEIRA, INVNO, LINENO order is PK
	public class SaleLinePurchLineBaseRec : Record {
		public SaleLinePurchLineBaseRec(Table table) : base(table) {
			// Clear runs in the constructor, so every field starts from the values Clear assigns
			// and not from whatever the base constructor left.
			Clear();
		}

		// Applied sales and stock records read instead of SaleLinePurchLineBaseRec. Take care
		// about what fields are read from tables.

		public string InvCode {
			get { return strField("INVCODE"); }
			set { setField("INVCODE", value); }
		}
		public int Seira {
			get { return intField("SEIRA"); }
			set { setField("SEIRA", value); }
		}
		public int InvNo {
			get { return intField("INVNO"); }
			set { setField("INVNO", value); }
		}
		public int LineNo {
			get { return intField("LINENO"); }
			set { setField("LINENO", value); }
		}
		public DateTime InvDate {
			get { return dateField("INVDTE"); }
			set { setField("INVDTE", value); }
		}
		public string SalesMan {
			get { return strField("SALESMN"); }
			set { setField("SALESMN", value); }
		}
		public string Territory {
			get { return strField("TERR"); }
			set { setField("TERR", value); }
		}
		public string Dromologio {
			get { return strField("DROM"); }
			set { setField("DROM", value); }
		}
		public string Item {
			get { return strField("ITEM"); }
			set { setField("ITEM", value); }
		}
		public string Descrip {
			get { return strField("DESCRIP"); }
			set { setField("DESCRIP", value); }
		}
		public decimal Price {
			get { return decField("PRICE"); }
			set { setField("PRICE", value); }
		}
		public decimal Qty {
			get { return decField("QTY"); }
			set { setField("QTY", value); }
		}
		public decimal QtyConverted {
			// Some property names differ from their columns: QtyConverted is stored in QTY1,
			// LineVatAmount in FPITEM and InvDate in INVDTE, so queries and other tables must use
			// the column names.
			get { return decField("QTY1"); }
			set { setField("QTY1", value); }
		}
		public decimal Disc {
			get { return decField("DISC"); }
			set { setField("DISC", value); }
		}
		public decimal Disc2 {
			get { return decField("DISC2"); }
			set { setField("DISC2", value); }
		}
		public decimal ExtPrice {
			get { return decField("EXTPRICE"); }
			set { setField("EXTPRICE", value); }
		}
		public decimal LineVatAmount {
			get { return decField("FPITEM"); }
			set { setField("FPITEM", value); }
		}
		public decimal DiscAmt {
			get { return decField("DISCAMT"); }
			set { setField("DISCAMT", value); }
		}
		public string TaxCode {
			get { return strField("TAXCODE"); }
			set { setField("TAXCODE", value); }
		}
		public string ApXvros {
			get { return strField("APXVROS"); }
			set { setField("APXVROS", value); }
		}
		public string Category {
			get { return strField("CATEGORY"); }
			set { setField("CATEGORY", value); }
		}
		public string PoNum {
			get { return strField("PONUM"); }
			set { setField("PONUM", value); }
		}
		public string Reference {
			get { return strField("REFERENCE"); }
			set { setField("REFERENCE", value); }
		}
		public string LotId {
			get { return strField("LOT_ID"); }
			set { setField("LOT_ID", value); }
		}
		public string SerialNumsList {
			get { return strField("SERIALNUMS_LIST"); }
			set { setField("SERIALNUMS_LIST", value); }
		}
		public string Shelf {
			get { return strField("SHELF"); }
			set { setField("SHELF", value); }
		}
		public decimal Weight {
			get { return decField("WEIGHT"); }
			set { setField("WEIGHT", value); }
		}
		public decimal Volume {
			get { return decField("VOLUME"); }
			set { setField("VOLUME", value); }
		}
		public bool IsKeno {
			// The flag is stored as an integer. Any nonzero value reads as true, and the setter
			// only ever writes 1 or 0.
			get { return intField("IS_KENO") != 0; }
			set { setField("IS_KENO", value ? 1 : 0); }
		}
		public string Notes {
			get { return strField("NOTES"); }
			set { setField("NOTES", value); }
		}
		public string DimColor {
			get { return strField("DIM_COLOR"); }
			set { setField("DIM_COLOR", value); }
		}
		public string DimSize {
			get { return strField("DIM_SIZE"); }
			set { setField("DIM_SIZE", value); }
		}
		public string Dim3D {
			get { return strField("DIM_3D"); }
			set { setField("DIM_3D", value); }
		}

		public ItemRec RelatedItem {
			// The cast throws if the related model is of another type. The header's price
			// conversions check this value for null and skip such lines.
			get { return (ItemRec)getRelatedModel("item"); }
		}

		/// <summary>
		/// Recalculates ExtPrice and DiscAmt fields (preserves Qty)
		/// </summary>
		public void Recalculate(decimal saleDiscountPercent) {
			// Qty and Price are only read, never changed. Disc is applied to the gross amount,
			// then Disc2 to that result, so the two percentages compound rather than add.
			decimal gross = Price * Qty;

			decimal line_discount1 = QuarofenMath.ApplyDiscount(gross, Disc);
			decimal net = QuarofenMath.ApplyDiscount(line_discount1, Disc2);

			// Lines marked IsKeno keep only their own two discounts and are not affected by the
			// sale-wide percentage.
			if (!IsKeno) {
				net = QuarofenMath.ApplyDiscount(net, saleDiscountPercent);
			}

			// DiscAmt is taken from the unrounded net, and both results are rounded to 4 decimals.
			// For example, with Price 10 and Qty 3 the gross is 30; if the discounts bring net to
			// 27, DiscAmt becomes 3 and ExtPrice 27.
			DiscAmt = QuarofenMath.Round((Price * Qty) - net, 4);
			ExtPrice = QuarofenMath.Round(net, 4);
		}

		public void IncludeVatInPrices(decimal taxPercent) {
			// LineVatAmount must already hold the VAT for this line, as ExcludeVatFromPrices
			// leaves it. Otherwise ExtPrice gains the wrong amount.
			ExtPrice = ExtPrice + LineVatAmount;
			LineVatAmount = LineVatAmount; // For saving in database
			Price = QuarofenMath.AddVat(Price, taxPercent);
		}

		public void ExcludeVatFromPrices(decimal taxPercent) {
			// The old ExtPrice is kept before it is overwritten, because the VAT is the difference
			// between the two values. If RemoveVat turns 124 into 100, LineVatAmount becomes 24.
			decimal currentExtPrice = ExtPrice;
			ExtPrice = QuarofenMath.RemoveVat(currentExtPrice, taxPercent);
			LineVatAmount = currentExtPrice - ExtPrice;
			Price = QuarofenMath.RemoveVat(Price, taxPercent);
		}
	}
}

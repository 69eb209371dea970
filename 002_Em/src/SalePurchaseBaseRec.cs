/*
 * Maps a sale or purchase document header onto columns of its table and works on the header's
 * lines. Subtotals and taxes live in eight numbered columns per prefix, and range-checked
 * accessors reach them by a 1-based index. Before each insert or update, a search column is
 * rebuilt from PersonCode and Company. ConvertQty and IsFullyConverted track how much of each
 * line's quantity has been converted. ConvertPricesForDatabase and ConvertPricesForScreen rewrite
 * the line prices between a stored form and a screen form. Which form is used depends on IsLianiki
 * and on whether a line's item has ItemType FPA.
 */
using System;
using EvriRio;


namespace Em {

	// INVCODE, SEIRA, INVNO order is PK
	public partial class SalePurchaseBaseRec : TransactionMasterRec {
		public SalePurchaseBaseRec(Table table) : base(table) {
		}

		// Applied sales and stock records read instead of SalePurchaseBaseRec. Take care
		// about what fields are read from tables.

		public override string InvCode {
			get { return strField("INVCODE"); }
			set { setField("INVCODE", value); }
		}
		public override int InvSeira {
			get { return intField("SEIRA"); }
			set { setField("SEIRA", value); }
		}
		public override int InvNo {
			get { return intField("INVNO"); }
			set { setField("INVNO", value); }
		}
		public override DateTime InvDate {
			get { return dateField("INVDTE"); }
			set { setField("INVDTE", value); }
		}
		public override string InvTime {
			get { return strField("INVTIME"); }
			set { setField("INVTIME", value); }
		}

		public string Company {
			get { return strField("COMPANY"); }
			set { setField("COMPANY", value); }
		}
		public string PayTerms {
			get { return strField("PTERMS"); }
			set { setField("PTERMS", value); }
		}
		public string PoCode {
			get { return strField("PO_CODE"); }
			set { setField("PO_CODE", value); }
		}
		public int PoSeira {
			get { return intField("PO_SEIRA"); }
			set { setField("PO_SEIRA", value); }
		}
		public int PoNum {
			get { return intField("PO_NUM"); }
			set { setField("PO_NUM", value); }
		}
		public DateTime PoDate {
			get { return dateField("PO_DATE"); }
			set { setField("PO_DATE", value); }
		}
		public string FuelCode {
			get { return strField("FUEL_CODE"); }
			set { setField("FUEL_CODE", value); }
		}
		public string FuelSeira {
			get { return strField("FUEL_SEIRA"); }
			set { setField("FUEL_SEIRA", value); }
		}
		public int FuelNum {
			get { return intField("FUEL_NUM"); }
			set { setField("FUEL_NUM", value); }
		}
		public string Territory {
			get { return strField("TERR"); }
			set { setField("TERR", value); }
		}
		public string Dromologio {
			get { return strField("DROM"); }
			set { setField("DROM", value); }
		}
		public string Praktoreio {
			get { return strField("PRAKTOREIO"); }
			set { setField("PRAKTOREIO", value); }
		}
		public string ShipVia {
			get { return strField("SHIPVIA"); }
			set { setField("SHIPVIA", value); }
		}
		public string SalesMan {
			get { return strField("SALESMN"); }
			set { setField("SALESMN", value); }
		}
		public string Fob {
			get { return strField("FOB"); }
			set { setField("FOB", value); }
		}

		// Link to pricelst / pricelst2
		public string PriceCode {
			get { return strField("PRICECODE"); }
			set { setField("PRICECODE", value); }
		}
		public string CashRecordKey {
			get { return strField("CASHKEY"); }
			set { setField("CASHKEY", value); }
		}
		// General discount
		public decimal DiscPerCent {
			get { return decField("DISC"); }
			set { setField("DISC", value); }
		}
		public decimal DiscAmount {
			get { return decField("DISCSUM"); }
			set { setField("DISCSUM", value); }
		}
		public decimal SumExt {
			// SumExt is stored in the DISAMT column, and DiscAmount in DISCSUM. These names do not
			// match their columns.
			get { return decField("DISAMT"); }
			set { setField("DISAMT", value); }
		}
		public decimal TotalWeight {
			get { return decField("TOTAL_WEIGHT"); }
			set { setField("TOTAL_WEIGHT", value); }
		}
		public decimal TotalVolume {
			get { return decField("TOTAL_VOLUME"); }
			set { setField("TOTAL_VOLUME", value); }
		}
		public decimal InvoiceAmount {
			get { return decField("INVAMT"); }
			set { setField("INVAMT", value); }
		}
		public bool ManualTotals {
			// The setter stores "N" for true and "O" for false. The getter passes the stored text
			// through QuarofenStr.Yes, so any other text in the column is read by that rule.
			get { return QuarofenStr.Yes(strField("MANUAL_TOTALS")); }
			set { setField("MANUAL_TOTALS", value ? "N" : "O"); }
		}

		public string IntrastatTxnType {
			get { return strField("INTRASTAT_TXN_TYPE"); }
			set { setField("INTRASTAT_TXN_TYPE", value); }
		}
		public string IntrastatTransferType {
			get { return strField("INTRASTAT_TRANSFER_TYPE"); }
			set { setField("INTRASTAT_TRANSFER_TYPE", value); }
		}
		public DateTime IntrastatDate {
			get { return dateField("INTRASTAT_DATE"); }
			set { setField("INTRASTAT_DATE", value); }
		}
		public string IntrastatTriangular {
			get { return strField("INTRASTAT_TRIANGULAR"); }
			set { setField("INTRASTAT_TRIANGULAR", value); }
		}
		public decimal IntrastatExpenses {
			get { return decField("INTRASTAT_EXPENSES"); }
			set { setField("INTRASTAT_EXPENSES", value); }
		}
		public decimal IntrastatStatisticValue {
			get { return decField("INTRASTAT_STATISTIC_VALUE"); }
			set { setField("INTRASTAT_STATISTIC_VALUE", value); }
		}

		/// <summary>
		/// Each prefix has eight columns, numbered 1 to 8, for example SUB1 to SUB8 or EPTAX1 to
		/// EPTAX8. Callers pass the slot number, not a 0-based index.
		/// </summary>
		public decimal GetSub(int one_based) { return getSubTotalField("SUB", one_based); }
		public void SetSub(int one_based, decimal value) { setSubTotalField("SUB", one_based, value); }
		public decimal GetEpSub(int one_based) { return getSubTotalField("EPSUB", one_based); }
		public void SetEpSub(int one_based, decimal value) { setSubTotalField("EPSUB", one_based, value); }
		public decimal GetTax(int one_based) { return getSubTotalField("TAX", one_based); }
		public void SetTax(int one_based, decimal value) { setSubTotalField("TAX", one_based, value); }
		public decimal GetEpTax(int one_based) { return getSubTotalField("EPTAX", one_based); }
		public void SetEpTax(int one_based, decimal value) { setSubTotalField("EPTAX", one_based, value); }

		private decimal getSubTotalField(string prefix, int one_based) {
			// Index 0, negative indexes and anything above 8 throw ArgumentOutOfRangeException,
			// for reads and writes alike.
			if(one_based <= 0 || one_based > 8) {
				throw new ArgumentOutOfRangeException();
			}
			// The column name is the prefix followed by the decimal index, so prefix "SUB" with
			// index 3 reads column SUB3.
			return decField(prefix + one_based.ToString());
		}

		private void setSubTotalField(string prefix, int one_based, decimal value) {
			if (one_based <= 0 || one_based > 8) {
				throw new ArgumentOutOfRangeException();
			}
			setField(prefix + one_based.ToString(), value);
		}

		public decimal SubsTotal {
			get {
				decimal t;
				t = 0;
				// Adds all eight slots through GetSub, so the loop bounds must stay within 1 to 8
				// or GetSub throws. The three totals below follow the same pattern for TAX, EPSUB
				// and EPTAX.
				for (int i=1; i<=8; ++i) {
					t += GetSub(i);
				}
				return t;
			}
		}

		public decimal TaxsTotal {
			get {
				decimal t;
				t = 0;
				for (int i = 1; i <= 8; ++i) {
					t += GetTax(i);
				}
				return t;
			}
		}

		public decimal EpSubsTotal {
			get {
				decimal t;
				t = 0;
				for (int i = 1; i <= 8; ++i) {
					t += GetEpSub(i);
				}
				return t;
			}
		}

		public decimal EpTaxsTotal {
			get {
				decimal t;
				t = 0;
				for (int i = 1; i <= 8; ++i) {
					t += GetEpTax(i);
				}
				return t;
			}
		}

		public decimal KenaSub {
			get { return decField("KENA_SUB"); }
			set { setField("KENA_SUB", value); }
		}
		public decimal KenaTax {
			get { return decField("KENA_TAX"); }
			set { setField("KENA_TAX", value); }
		}
		public decimal KratiseisSub {
			get { return decField("KRATISEIS_SUB"); }
			set { setField("KRATISEIS_SUB", value); }
		}
		public decimal ParakratSub {
			get { return decField("PARAKRAT_SUB"); }
			set { setField("PARAKRAT_SUB", value); }
		}
		public decimal ParakratTax {
			get { return decField("PARAKRAT_TAX"); }
			set { setField("PARAKRAT_TAX", value); }
		}
		public int PrnFlag {
			get { return intField("PRNFLAG"); }
			set { setField("PRNFLAG", value); }
		}
		public string DaApo {
			get { return strField("DA_APO"); }
			set { setField("DA_APO", value); }
		}
		public string DaPros {
			get { return strField("DA_PROS"); }
			set { setField("DA_PROS", value); }
		}
		public string DaSkopos {
			get { return strField("DA_SKOPOS"); }
			set { setField("DA_SKOPOS", value); }
		}
		public string SxetikaParastatika {
			get { return strField("SX_PARAST"); }
			set { setField("SX_PARAST", value); }
		}
		public int Ekkremei {
			get { return intField("EKREMEI"); }
			set { setField("EKREMEI", value); }
		}
		/// <summary>
		/// VIES Vat Exemption Arithmos
		/// </summary>
		public string VatExemption {
			get { return strField("VAT_EXEMPTION"); }
			set { setField("VAT_EXEMPTION", value); }
		}
		public decimal PrevBalance {
			get { return decField("PREV_BAL"); }
			set { setField("PREV_BAL", value); }
		}
		public int Signature {
			get { return intField("SIGNATURE"); }
			set { setField("SIGNATURE", value); }
		}
		public string KeyboardNeutralSearch {
			get { return strField("KB_NEUTRAL_SEARCH"); }
			set { setField("KB_NEUTRAL_SEARCH", value); }
		}
		public string Notes {
			get { return strField("NOTES"); }
			set { setField("NOTES", value); }
		}
		public string CreatedBy {
			get { return strField("CREATED_BY"); }
			set { setField("CREATED_BY", value); }
		}
		public DateTime CreatedAt {
			get { return dateField("CREATED_AT"); }
			set { setField("CREATED_AT", value); }
		}
		public string UpdatedBy {
			get { return strField("UPDATED_BY"); }
			set { setField("UPDATED_BY", value); }
		}
		public DateTime UpdatedAt {
			get { return dateField("UPDATED_AT"); }
			set { setField("UPDATED_AT", value); }
		}

		public ArtablRec RelatedInvCode {
			get { return (ArtablRec)getRelatedModel("invcode"); }
		}

		protected override void onBeforeInsert() {
			// The base hook runs first, and then the search column is recomputed. Any value a
			// caller assigned to KeyboardNeutralSearch is replaced on every insert.
			base.onBeforeInsert();

			// Calculate keyboard insensitive search versions of some fields
			KeyboardNeutralSearch = QuarofenStr.KeyboardNeutral(PersonCode + " " + Company);
		}

		protected override void onBeforeUpdate() {
			// The same recomputation as on insert, so the search column follows changes to
			// PersonCode or Company.
			base.onBeforeUpdate();

			// Calculate keyboard insensitive search versions of some fields
			KeyboardNeutralSearch = QuarofenStr.KeyboardNeutral(PersonCode + " " + Company);
		}

		/// <summary>
		/// Increments the Qty1 value for the relevant line. This is usually not called, instead converted qtys
		/// are calulated from SIVALIN table.
		/// </summary>
		public void ConvertQty(string itemCode, decimal qty) {
			// The qty is spread over the lines with this item that still have quantity left, in
			// order, each taking at most its remaining quantity.
			foreach (SaleLinePurchLineBaseRec line in RelatedModelList("Lines")) {
				// Lines whose item differs, or that are already fully converted, are passed over,
				// and once qty reaches 0 the remaining lines are left unchanged.
				if (qty != 0 && line.Item == itemCode && line.QtyConverted < line.Qty) {
					// For example, with lines of Qty 5 and QtyConverted 3, then Qty 4 and
					// QtyConverted 0, a qty of 4 gives 2 to the first line and 2 to the second. A
					// negative qty is taken whole by the first matching line, lowering its
					// QtyConverted.
					decimal add = Math.Min(qty, line.Qty - line.QtyConverted);
					line.QtyConverted += add;
					// Any qty still left after the last line is dropped without error.
					qty -= add;
				}
			}
		}

		/// <summary>
		/// Returns TRUE if all lines are decreased in transfer
		/// </summary>
		public bool IsFullyConverted() {
			// A document with no lines counts as fully converted, and so does one whose lines were
			// converted beyond their Qty.
			foreach (SaleLinePurchLineBaseRec line in RelatedModelList("Lines")) {
				if (line.QtyConverted < line.Qty) {
					return false;
				}
			}
			return true;
		}

		public bool IsLianiki {
			get {
				EmDatabase dbase = (EmDatabase)table.Database;
				// Without company settings, or when PricesInclVat is off, the result is false
				// whatever the document type.
				if (dbase.CompanySettings == null || !dbase.CompanySettings.PricesInclVat) {
					return false;
				}

				// Only a SalesTypeArtablRec or a PurchTypeArtablRec can make the result true,
				// through its own IsLianinki flag. Any other record type, or none, gives false.
				if (RelatedInvCode is Artabl.Records.SalesTypeArtablRec) {
					return ((Artabl.Records.SalesTypeArtablRec)RelatedInvCode).IsLianinki;
				}
				else if (RelatedInvCode is Artabl.Records.PurchTypeArtablRec) {
					return ((Artabl.Records.PurchTypeArtablRec)RelatedInvCode).IsLianinki;
				}
				return false;
			}
		}

		public void ConvertPricesForDatabase() {
			EmDatabase dbase = (EmDatabase)table.Database;
			// The flag is read once before the loop, so every line is converted by the same rule.
			bool isLianiki = IsLianiki;

			foreach (SaleLinePurchLineBaseRec line in Lines) {
				// Lines with no related item are left exactly as they are.
				if (line.RelatedItem != null) {
					decimal lineVatPercent = dbase.VatCategories.GetPercentageOrZero(line.TaxCode);

					// For FPA items, the amount typed as ExtPrice is moved into LineVatAmount, and
					// Price and ExtPrice are stored as 0.
					if (line.RelatedItem.ItemType == ItemType.FPA) {
						line.LineVatAmount = line.ExtPrice;
						line.ExtPrice = 0;
						line.Price = 0;
					}
					else {
						// When prices include VAT, ExtPrice and Price lose the VAT, and the
						// difference is kept in LineVatAmount.
						if (isLianiki) {
							line.ExcludeVatFromPrices(lineVatPercent);
						}
						else {
							// Otherwise Price and ExtPrice stay as they are, and only the VAT
							// amount is computed from the net ExtPrice.
							line.LineVatAmount = QuarofenMath.GetVatFromClean(line.ExtPrice, lineVatPercent);
						}
					}
				}
			}
		}

		public void ConvertPricesForScreen() {
			EmDatabase dbase = (EmDatabase)table.Database;
			bool isLianiki = IsLianiki;

			foreach (SaleLinePurchLineBaseRec line in Lines) {
				if (line.RelatedItem != null) {
					decimal lineVatPercent = dbase.VatCategories.GetPercentageOrZero(line.TaxCode);

					// The reverse of the FPA case above: the stored VAT amount becomes both Price
					// and ExtPrice, with Qty set to 1, so the line shows a single unit of that
					// amount.
					if (line.RelatedItem.ItemType == ItemType.FPA) {
						line.ExtPrice = line.LineVatAmount;
						line.Price = line.LineVatAmount;
						line.Qty = 1;
					}
					else {
						// Only documents that include VAT get VAT added back into Price and
						// ExtPrice. For the others, the non-FPA lines keep their stored prices on
						// screen.
						if (isLianiki) {
							line.IncludeVatInPrices(lineVatPercent);
						}
					}
				}
			}
		}
	}
}

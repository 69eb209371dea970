/*
 * Exposes typed views of one Table record per kind of parameter table, all built on ArtablRec.
 * Each class reads the record's numbered parameters through strField, decField, PaParNN or
 * PaParGet. Many parameters are packed strings with values at fixed character offsets, split with
 * QuarofenStr.SubStr and tested with QuarofenStr.Yes, Sign and CharClass. Every member reads on
 * each access and caches nothing. The only member that writes is
 * SalesManArtablRec.ResetYearToDateAdders, through PaParSet.
 */
using System;
using EvriRio;

namespace Em.Artabl.Records {
	/// <summary>
	/// Parameter layout for income types, matching PaymentTypeArtablRec member for member, so a
	/// change to one layout usually belongs in both.
	/// </summary>
	public class IncomeTypeArtablRec : ArtablRec {
		public IncomeTypeArtablRec(Table table) : base(table) { }

		public string PersonPostingInfo { get { return strField("PA_PAR01"); } }
		/// <summary>
		/// Reads the sign from the first character of PA_PAR01 using the three-argument form, and
		/// the update flag from offset 2.
		/// </summary>
		public int PersonPostingSign { get { return QuarofenStr.Sign(PersonPostingInfo, 0, 1); } }
		public bool PersonPostingUpdate { get { return QuarofenStr.Yes(PersonPostingInfo, 2); } }

		public string BridgeArthro { get { return strField("PA_PAR02"); } }
		public string PrintFormInfo { get { return strField("PA_PAR03"); } }

		/// <summary>
		/// PaPar04 holds the abbreviation in its first four characters, trimmed, and the suggested
		/// series in the next two, converted by Cv.ToInteger.
		/// </summary>
		public string Abbreviation { get { return QuarofenStr.SubStr(PaPar04, 0, 4).Trim(); } }
		public int SuggestedSeries { get { return Cv.ToInteger(QuarofenStr.SubStr(PaPar04, 4, 2)); } }
		public bool IsOrder { get { return QuarofenStr.Yes(strField("PA_PAR05")); } }

		public string AxiogrPostingInfo { get { return strField("PA_PAR06"); } }
		/// <summary>
		/// Both statuses are four-character slices, at offsets 0 and 5, and both are trimmed; the
		/// character at offset 4 is not read.
		/// </summary>
		public string AxiogrPostingStatusReceivables { get { return QuarofenStr.SubStr(AxiogrPostingInfo, 0, 4).Trim(); } }
		public string AxiogrPostingStatusPayables { get { return QuarofenStr.SubStr(AxiogrPostingInfo, 5, 4).Trim(); } }

		public string AccountPostingInfo { get { return strField("PA_PAR07"); } }
		/// <summary>
		/// Accepts the Latin letter X or the Greek letter that looks like it, in either case, at
		/// offset 0.
		/// </summary>
		public bool AccountPostingIsXreosi { get { return QuarofenStr.CharClass(AccountPostingInfo, 0, "XxΧχ"); } }
		public int AccountPostingSign { get { return QuarofenStr.Sign(AccountPostingInfo, 2, 1); } }
		public bool AccountPostingUpdate { get { return QuarofenStr.Yes(AccountPostingInfo, 4); } }
		/// <summary>
		/// Unlike the other slices here, the 13-character default account code at offset 6 is
		/// returned untrimmed, so trailing padding is kept.
		/// </summary>
		public string AccountDefaultCode { get { return QuarofenStr.SubStr(AccountPostingInfo, 6, 13); } }

		public string BridgeCode { get { return strField("PA_PAR08"); } }

		public string GsisInfo { get { return strField("PA_PAR09"); } }
		/// <summary>
		/// Splits PA_PAR09 into a four-character code at offset 0 and a four-character series at
		/// offset 5, both trimmed.
		/// </summary>
		public string GsisInvCode { get { return QuarofenStr.SubStr(GsisInfo, 0, 4).Trim(); } }
		public string GsisSeira { get { return QuarofenStr.SubStr(GsisInfo, 5, 4).Trim(); } }
	}

	public class ItemCategoryArtablRec : ArtablRec {
		public ItemCategoryArtablRec(Table table) : base(table) { }

		public string BridgeCode { get { return strField("PA_PAR01"); } }
	}

	public class ItemClassArtablRec : ArtablRec {
		public ItemClassArtablRec(Table table) : base(table) { }

		/// <summary>
		/// Builds the field name by plain concatenation: pos_one_based 3 reads "PA_PAR03". Only 1
		/// through 9 give the two-digit form; 10 gives "PA_PAR010".
		/// </summary>
		public decimal DiscountPercentage(int pos_one_based) {
			return decField("PA_PAR0" + pos_one_based);
		}
	}

	class JobArtablRec : ArtablRec {
		public JobArtablRec(Table table) : base(table) { }
	}

	public class MeasurementUnitArtablRec : ArtablRec {
		public MeasurementUnitArtablRec(Table table) : base(table) { }

		public string Abbreviation { get { return strField("PA_PAR01"); } }
	}

	/// <summary>
	/// Production-type parameters, where PA_PAR02 and PA_PAR03 share one layout, for the product
	/// and for its ingredients.
	/// </summary>
	public class ParagogiTypeArtablRec : ArtablRec {
		public ParagogiTypeArtablRec(Table table) : base(table) { }

		public bool IsApografi { get { return QuarofenStr.Yes(strField("PA_PAR01")); } }

		public string ProductPostingInfo { get { return strField("PA_PAR02"); } }
		/// <summary>
		/// Direction at offset 0, tested against Latin or Greek O in either case, then sign at 2
		/// and flags at 4, 6 and 8 with one separator character between them.
		/// </summary>
		public bool ProductPostingOutbound { get { return QuarofenStr.CharClass(ProductPostingInfo, 0, "OoΟο"); } }
		public int ProductPostingSign { get { return QuarofenStr.Sign(ProductPostingInfo, 2); } }
		public bool ProductPostingUpdateQty { get { return QuarofenStr.Yes(ProductPostingInfo, 4); } }
		public bool ProductPostingUpdateValue { get { return QuarofenStr.Yes(ProductPostingInfo, 6); } }
		public bool ProductPostingShowOnKartella { get { return QuarofenStr.Yes(ProductPostingInfo, 8); } }

		/// <summary>
		/// The same offsets as the product posting members above, read from PA_PAR03.
		/// </summary>
		public string IngredientPostingInfo { get { return strField("PA_PAR03"); } }
		public bool IngredientPostingOutbound { get { return QuarofenStr.CharClass(IngredientPostingInfo, 0, "OoΟο"); } }
		public int IngredientPostingSign { get { return QuarofenStr.Sign(IngredientPostingInfo, 2); } }
		public bool IngredientPostingUpdateQty { get { return QuarofenStr.Yes(IngredientPostingInfo, 4); } }
		public bool IngredientPostingUpdateValue { get { return QuarofenStr.Yes(IngredientPostingInfo, 6); } }
		public bool IngredientPostingShowOnKartella { get { return QuarofenStr.Yes(IngredientPostingInfo, 8); } }

		public string ConversionInfo { get { return strField("PA_PAR04"); } }

		public string PrintFormInfo { get { return strField("PA_PAR05"); } }

		public string RelatedNumbering { get { return strField("PA_PAR06"); } }
		/// <summary>
		/// PaPar07 is shared: abbreviation at 0 for four characters and series at 4 for two, with
		/// the GSIS values further along the same string.
		/// </summary>
		public string Abbreviation { get { return QuarofenStr.SubStr(PaPar07, 0, 4).Trim(); } }
		public int SuggestedSeries { get { return Cv.ToInteger(QuarofenStr.SubStr(PaPar07, 4, 2)); } }

		/// <summary>
		/// Parameter 7 as its abbreviation editor stores it: the GSIS code at offsets 6-9 and the
		/// series at 10-13. Parameter 8 holds the modification flag.
		/// </summary>
		public string GsisInfo { get { return strField("PA_PAR07"); } }
		/// <summary>
		/// Trims both four-character slices, so a value padded with spaces compares equal to its
		/// bare code.
		/// </summary>
		public string GsisInvCode { get { return QuarofenStr.SubStr(GsisInfo, 6, 4).Trim(); } }
		public string GsisSeira { get { return QuarofenStr.SubStr(GsisInfo, 10, 4).Trim(); } }

		/// <summary>
		/// Restricts user from editing certain documents.  The restriction is
		/// read from the first character of the parameter.
		///
		/// Posible values include:
		/// --Yes--
		/// Modification is always allowed.
		///
		/// --Delta--
		/// Modification is allowed only if the relevant user right is assigned.
		///
		/// --Ochi--
		/// Modification is never allowed.
		/// </summary>
		public string ModificationAllowed { get { return QuarofenStr.SubStr(PaParGet(8), 0, 1); } }
		/// <summary>
		/// The three flags test only the single character ModificationAllowed returns. A character
		/// matching none of the letters leaves all three false.
		/// </summary>
		public bool ModificationAllowed_Always { get { return QuarofenStr.Yes(ModificationAllowed); } }
		public bool ModificationAllowed_UserRight { get { return QuarofenStr.CharClass(ModificationAllowed, "ΔδDd"); } }
		public bool ModificationAllowed_Never { get { return QuarofenStr.CharClass(ModificationAllowed, "OoΟο"); } }
	}

	class PaymentTermArtablRec : ArtablRec {
		public PaymentTermArtablRec(Table table) : base(table) { }

		/// <summary>
		/// True when the first character of PA_PAR01 is Latin or Greek N, in either case.
		/// </summary>
		public bool AutoPayment { get { return QuarofenStr.CharClass(strField("PA_PAR01"), "NnΝν"); } }
	}

	public class PaymentTypeArtablRec : ArtablRec {
		public PaymentTypeArtablRec(Table table) : base(table) { }

		/// <summary>
		/// Same offsets and helpers as IncomeTypeArtablRec.PersonPostingInfo.
		/// </summary>
		public string PersonPostingInfo { get { return strField("PA_PAR01"); } }
		public int PersonPostingSign { get { return QuarofenStr.Sign(PersonPostingInfo, 0, 1); } }
		public bool PersonPostingUpdate { get { return QuarofenStr.Yes(PersonPostingInfo, 2); } }

		public string BridgeArthro { get { return strField("PA_PAR02"); } }
		public string PrintFormInfo { get { return strField("PA_PAR03"); } }

		public string Abbreviation { get { return QuarofenStr.SubStr(PaPar04, 0, 4).Trim(); } }
		public int SuggestedSeries { get { return Cv.ToInteger(QuarofenStr.SubStr(PaPar04, 4, 2)); } }
		public bool IsOrder { get { return QuarofenStr.Yes(strField("PA_PAR05")); } }

		public string AxiogrPostingInfo { get { return strField("PA_PAR06"); } }
		public string AxiogrPostingStatusReceivables { get { return QuarofenStr.SubStr(AxiogrPostingInfo, 0, 4).Trim(); } }
		public string AxiogrPostingStatusPayables { get { return QuarofenStr.SubStr(AxiogrPostingInfo, 5, 4).Trim(); } }

		public string AccountPostingInfo { get { return strField("PA_PAR07"); } }
		public bool AccountPostingIsXreosi { get { return QuarofenStr.CharClass(AccountPostingInfo, 0, "XxΧχ"); } }
		public int AccountPostingSign { get { return QuarofenStr.Sign(AccountPostingInfo, 2, 1); } }
		public bool AccountPostingUpdate { get { return QuarofenStr.Yes(AccountPostingInfo, 4); } }
		public string AccountDefaultCode { get { return QuarofenStr.SubStr(AccountPostingInfo, 6, 13); } }

		public string BridgeCode { get { return strField("PA_PAR08"); } }

		public string GsisInfo { get { return strField("PA_PAR09"); } }
		public string GsisInvCode { get { return QuarofenStr.SubStr(GsisInfo, 0, 4).Trim(); } }
		public string GsisSeira { get { return QuarofenStr.SubStr(GsisInfo, 5, 4).Trim(); } }
	}

	class PraktoreioArtablRec : ArtablRec {
		public PraktoreioArtablRec(Table table) : base(table) { }

		public string Address { get { return strField("PA_PAR01"); } }
		public string Notes { get { return strField("PA_PAR02"); } }
	}

	/// <summary>
	/// Purchase-type parameters. PA_PAR01 to PA_PAR07 each hold a sign at offset 0 followed by
	/// flags at even offsets, and the members below read each group the same way.
	/// </summary>
	public class PurchTypeArtablRec : ArtablRec {
		public PurchTypeArtablRec(Table table) : base(table) { }

		/// <summary>
		/// Sign at 0, item quantity at 2, item value at 4, vendor at 6.
		/// </summary>
		public string ApografiPostingInfo { get { return strField("PA_PAR01"); } }
		public int ApografiPostingSign { get { return QuarofenStr.Sign(ApografiPostingInfo, 0); } }
		public bool ApografiPostingItemsQty { get { return QuarofenStr.Yes(ApografiPostingInfo, 2); } }
		public bool ApografiPostingItemsValue { get { return QuarofenStr.Yes(ApografiPostingInfo, 4); } }
		public bool ApografiPostingVendor { get { return QuarofenStr.Yes(ApografiPostingInfo, 6); } }

		public string OfferPostingInfo { get { return strField("PA_PAR02"); } }
		public int OfferPostingSign { get { return QuarofenStr.Sign(OfferPostingInfo, 0); } }
		public bool OfferPostingItemsQty { get { return QuarofenStr.Yes(OfferPostingInfo, 2); } }
		public bool OfferPostingItemsValue { get { return QuarofenStr.Yes(OfferPostingInfo, 4); } }
		public bool OfferPostingVendor { get { return QuarofenStr.Yes(OfferPostingInfo, 6); } }
		/// <summary>
		/// Offer and Order carry a fifth flag at offset 8 that the other groups do not read.
		/// </summary>
		public bool OfferPostingAllowEditPrinted { get { return QuarofenStr.Yes(OfferPostingInfo, 8); } }

		public string OrderPostingInfo { get { return strField("PA_PAR03"); } }
		public int OrderPostingSign { get { return QuarofenStr.Sign(OrderPostingInfo, 0); } }
		public bool OrderPostingItemsQty { get { return QuarofenStr.Yes(OrderPostingInfo, 2); } }
		public bool OrderPostingItemsValue { get { return QuarofenStr.Yes(OrderPostingInfo, 4); } }
		public bool OrderPostingVendor { get { return QuarofenStr.Yes(OrderPostingInfo, 6); } }
		public bool OrderPostingAllowEditPrinted { get { return QuarofenStr.Yes(OrderPostingInfo, 8); } }

		public string DelApPostingInfo { get { return strField("PA_PAR04"); } }
		public int DelApPostingSign { get { return QuarofenStr.Sign(DelApPostingInfo, 0); } }
		public bool DelApPostingItemsQty { get { return QuarofenStr.Yes(DelApPostingInfo, 2); } }
		public bool DelApPostingItemsValue { get { return QuarofenStr.Yes(DelApPostingInfo, 4); } }
		public bool DelApPostingVendor { get { return QuarofenStr.Yes(DelApPostingInfo, 6); } }

		public string LianikiPostingInfo { get { return strField("PA_PAR05"); } }
		/// <summary>
		/// Lianiki, Xondriki and Eisagogi read the sign with the one-character form of
		/// QuarofenStr.Sign, while Apografi, Offer, Order and DelAp use the two-argument form.
		/// </summary>
		public int LianikiPostingSign { get { return QuarofenStr.Sign(LianikiPostingInfo, 0, 1); } }
		public bool LianikiPostingItemsQty { get { return QuarofenStr.Yes(LianikiPostingInfo, 2); } }
		public bool LianikiPostingItemsValue { get { return QuarofenStr.Yes(LianikiPostingInfo, 4); } }
		public bool LianikiPostingVendor { get { return QuarofenStr.Yes(LianikiPostingInfo, 6); } }

		public string XondrikiPostingInfo { get { return strField("PA_PAR06"); } }
		public int XondrikiPostingSign { get { return QuarofenStr.Sign(XondrikiPostingInfo, 0, 1); } }
		public bool XondrikiPostingItemsQty { get { return QuarofenStr.Yes(XondrikiPostingInfo, 2); } }
		public bool XondrikiPostingItemsValue { get { return QuarofenStr.Yes(XondrikiPostingInfo, 4); } }
		public bool XondrikiPostingVendor { get { return QuarofenStr.Yes(XondrikiPostingInfo, 6); } }

		public string EisagogiPostingInfo { get { return strField("PA_PAR07"); } }
		public int EisagogiPostingSign { get { return QuarofenStr.Sign(EisagogiPostingInfo, 0, 1); } }
		public bool EisagogiPostingItemsQty { get { return QuarofenStr.Yes(EisagogiPostingInfo, 2); } }
		public bool EisagogiPostingItemsValue { get { return QuarofenStr.Yes(EisagogiPostingInfo, 4); } }
		/// <summary>
		/// In this group offset 6 is read as the show-on-kartella flag rather than a vendor flag.
		/// </summary>
		public bool EisagogiShowOnKartella { get { return QuarofenStr.Yes(EisagogiPostingInfo, 6); } }

		public string VendorPostingInfo { get { return strField("PA_PAR08"); } }
		/// <summary>
		/// Vendor parameters are packed tighter: sign 0, update 2, a second sign at 3, flags at 4
		/// and 5, then 7 and 8.
		/// </summary>
		public int VendorPostingSign { get { return QuarofenStr.Sign(VendorPostingInfo, 0); } }
		public bool VendorPostingUpdate { get { return QuarofenStr.Yes(VendorPostingInfo, 2); } }
		public int VendorPostingSyggSign { get { return QuarofenStr.Sign(VendorPostingInfo, 3); } }
		public bool VendorPostingSyggArTim { get { return QuarofenStr.Yes(VendorPostingInfo, 4); } }
		public bool VendorPostingSyggAxTim { get { return QuarofenStr.Yes(VendorPostingInfo, 5); } }
		public bool VendorPostingSyggArPis { get { return QuarofenStr.Yes(VendorPostingInfo, 7); } }
		public bool VendorPostingSyggAxPis { get { return QuarofenStr.Yes(VendorPostingInfo, 8); } }
		/// <summary>
		/// Cash document code is four characters at offset 10 and its series two characters at 14,
		/// both trimmed; the print flag follows at 16.
		/// </summary>
		public string VendorPostingCashInvCode { get { return QuarofenStr.SubStr(VendorPostingInfo, 10, 4).Trim(); } }
		public string VendorPostingCashSeira { get { return QuarofenStr.SubStr(VendorPostingInfo, 14, 2).Trim(); } }
		public bool VendorPostingCashPrint { get { return QuarofenStr.Yes(VendorPostingInfo, 16); } }

		public string ConversionInfo { get { return strField("PA_PAR09"); } }

		public string PrintFormInfo { get { return strField("PA_PAR10"); } }
		public string BridgeArthro { get { return strField("PA_PAR11"); } }
		public string RelatedEkremei { get { return strField("PA_PAR12"); } }
		public string Abbreviation { get { return QuarofenStr.SubStr(PaPar13, 0, 4).Trim(); } }
		public int SuggestedSeries { get { return Cv.ToInteger(QuarofenStr.SubStr(PaPar13, 4, 2)); } }
		public string RelatedNumbering { get { return strField("PA_PAR14"); } }

		public string BridgeCode { get { return strField("PA_PAR15"); } }

		public string MyfInfo { get { return strField("PA_PAR16"); } }
		public bool MyfInfoInclude { get { return QuarofenStr.Yes(MyfInfo, 0); } }
		/// <summary>
		/// Credit and void test the same letter class, Latin or Greek A in either case, at offsets
		/// 4 and 6 respectively.
		/// </summary>
		public bool MyfInfoIsLianiki { get { return QuarofenStr.CharClass(MyfInfo, 2, "LlΛλ"); } }
		public bool MyfInfoIsCredit { get { return QuarofenStr.CharClass(MyfInfo, 4, "AaΑα"); } }
		public bool MyfInfoIsVoid { get { return QuarofenStr.CharClass(MyfInfo, 6, "AaΑα"); } }

		//--extensions
		public bool IsOrder { get { return OrderPostingSign != 0 && (OrderPostingItemsQty || OrderPostingItemsValue || OrderPostingVendor); } }
		/// <summary>
		/// Same rule as IsOrder, applied to the offer group.
		/// </summary>
		public bool IsOffer { get { return OfferPostingSign != 0 && (OfferPostingItemsQty || OfferPostingItemsValue || OfferPostingVendor); } }
		/// <summary>
		/// Same rule again, using the one-character sign read of LianikiPostingSign.
		/// </summary>
		public bool IsLianinki { get { return LianikiPostingSign != 0 && (LianikiPostingItemsQty || LianikiPostingItemsValue || LianikiPostingVendor); } }

		/// <summary>
		/// Reads the same positions of PA_PAR01 as the ApografiPosting members above, except that
		/// the sign is read with the one-character form of QuarofenStr.Sign, as LianikiPostingSign is.
		/// Changes to the layout of PA_PAR01 must keep both sets in step.
		/// </summary>
		public int ApografiSign { get { return QuarofenStr.Sign(ApografiPostingInfo, 0, 1); } }
		public bool ApografiQty { get { return QuarofenStr.Yes(ApografiPostingInfo, 2); } }
		public bool ApografiValue { get { return QuarofenStr.Yes(ApografiPostingInfo, 4); } }
		public bool ApografiCust { get { return QuarofenStr.Yes(ApografiPostingInfo, 6); } }

		/// <summary>
		/// Returns an empty string, while GsisInvCode and GsisSeira below read their slices
		/// directly from PaParGet(13).
		/// </summary>
		public string GsisInfo { get { return string.Empty; } }
		/// <summary>
		/// Offsets 6 and 10, four characters each, match the GSIS positions ParagogiTypeArtablRec
		/// reads from its parameter 7.
		/// </summary>
		public string GsisInvCode { get { return QuarofenStr.SubStr(PaParGet(13), 6, 4).Trim(); } }
		public string GsisSeira { get { return QuarofenStr.SubStr(PaParGet(13), 10, 4).Trim(); } }
		/// <summary>
		/// Returns the one character at offset 14 as a trimmed string, so a blank position yields
		/// an empty string, not a space.
		/// </summary>
		public string IsKaysimo { get { return QuarofenStr.SubStr(PaParGet(13), 14, 1).Trim(); } }

		/// <summary>
		/// Restricts user from editing certain documents.  The restriction is
		/// read from the first character of the parameter.
		///
		/// Posible values include:
		/// --Yes--
		/// Modification is always allowed.
		///
		/// --Delta--
		/// Modification is allowed only if the relevant user right is assigned.
		///
		/// --Ochi--
		/// Modification is never allowed.
		/// </summary>
		public string ModificationAllowed { get { return QuarofenStr.SubStr(PaParGet(17), 0, 1); } }
		/// <summary>
		/// PaParGet(17) is shared with FHMCode: the first character holds the modification setting
		/// and the rest holds the code.
		/// </summary>
		public bool ModificationAllowed_Always { get { return QuarofenStr.Yes(ModificationAllowed); } }
		public bool ModificationAllowed_UserRight { get { return QuarofenStr.CharClass(ModificationAllowed, "ΔδDd"); } }
		public bool ModificationAllowed_Never { get { return QuarofenStr.CharClass(ModificationAllowed, "OoΟο"); } }

		/// <summary>
		/// Two characters from the start of PaParGet(18), trimmed.
		/// </summary>
		public string IntrastatTxnType { get { return QuarofenStr.SubStr(PaParGet(18), 0, 2).Trim(); } }
		/// <summary>
		/// Skips the first character, which ModificationAllowed reads, and takes up to 25
		/// characters after it, trimmed.
		/// </summary>
		public string FHMCode { get { return QuarofenStr.SubStr(PaParGet(17), 1, 25).Trim(); } }
	}

	class SalesManArtablRec : ArtablRec {
		public SalesManArtablRec(Table table) : base(table) { }

		/// <summary>
		/// Read as a decimal through decField, unlike the string parameters of the other records.
		/// </summary>
		public decimal CommissionPercentage { get { return decField("PA_PAR01"); } }

		/// <summary>
		/// Clears twelve parameters by writing an empty string: i runs from 0 to 11, so PaParSet
		/// receives indexes 3 through 14. Parameters 1 and 2, including CommissionPercentage, are
		/// left as they are.
		/// </summary>
		public void ResetYearToDateAdders() {
			for (int i = 0; i < 12; i++)
				PaParSet(i + 3, string.Empty);
		}
	}
}

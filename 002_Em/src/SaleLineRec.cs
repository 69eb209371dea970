/*
 * Models one sales line record and can post it to item stock ledgers for an export. Field reads
 * and writes go through the inherited strField/setField and getRelatedModel helpers. The two
 * related-model properties rely on relation names that SaleLineTable registers. PostExport reads
 * the line's sales-type record and fills an ItemPostingStrategy with that type's per-ledger signs
 * and update flags plus this line's item, warehouse, date, quantity and value. It then runs the
 * strategy forwards or backwards.
 */
using Em.Artabl.Records;
using EvriRio;
using System;

namespace Em
{
	/// <summary>
	/// Model for artran (sales line) records
	/// </summary>
	public class SaleLineRec : SaleLinePurchLineBaseRec
	{
		/// <summary>
		/// Ctor
		/// </summary>
        public SaleLineRec(Table table) : base(table) { Clear(); }

		/// <summary>
		/// Πελάτης
		/// </summary>
        public string CustNo { get { return strField("CUSTNO"); } set { setField("CUSTNO", value); } }

		/// <summary>
		/// Uses the "invcode" relation, which matches INVCODE to artabl PA_CODE. The cast passes a
		/// null result through and throws if another record type comes back.
		/// </summary>
		public SalesTypeArtablRec RelatedInvCode { 
            get { return (SalesTypeArtablRec)getRelatedModel("invcode"); } 
        }
        /// <summary>
        /// Uses the "mast" relation, which joins the header on INVCODE, SEIRA and INVNO together.
        /// </summary>
        public SaleRec RelatedMaster { 
            get { return (SaleRec)getRelatedModel("mast"); } 
        }

        /// <summary>
        /// Execute posting in the Apografi (enriaka) table for Sales triggered by exports
        /// </summary>
        /// <param name="forwards">true for posting, false for un-posting</param>
        public void PostExport(bool forwards)
        {
            QuarofenLog.Info("Posting PerformExport " + InvCode + "-" + Cv.ToString(InvNo) + " " + (forwards ? "forwards" : "backwards"));
            // The sales-type record supplies every posting sign and flag below, so the method
            // stops before building the strategy if the record is missing.
            if (RelatedInvCode == null) { throw new Exception("PostExport: Ο κωδικός παρ/κού '" + InvCode + "' δεν βρέθηκε"); }
            // Each RelatedInvCode read in the following lines calls getRelatedModel again.
            var p = new ItemPostingStrategy((EmDatabase)table.Database);
            p.IsOutboundTxn = true;
            p.ApografiSign = RelatedInvCode.ApografiPostingSign;
            p.UpdateApografiQty = RelatedInvCode.ApografiPostingItemsQty;
            p.UpdateApografiVal = RelatedInvCode.ApografiPostingItemsValue;
            p.OfferSign = RelatedInvCode.OfferPostingSign;
            p.UpdateOfferQty = RelatedInvCode.OfferPostingItemsQty;
            p.UpdateOfferVal = RelatedInvCode.OfferPostingItemsValue;
            p.OrderSign = RelatedInvCode.OrderPostingSign;
            p.UpdateOrderQty = RelatedInvCode.OrderPostingItemsQty;
            p.UpdateOrderVal = RelatedInvCode.OrderPostingItemsValue;
            p.DelApSign = RelatedInvCode.DelApPostingSign;
            p.UpdateDelApQty = RelatedInvCode.DelApPostingItemsQty;
            p.UpdateDelApVal = RelatedInvCode.DelApPostingItemsValue;
            p.LianikiSign = RelatedInvCode.LianikiPostingSign;
            p.UpdateLianikiQty = RelatedInvCode.LianikiPostingItemsQty;
            p.UpdateLianikiVal = RelatedInvCode.LianikiPostingItemsValue;
            p.XondrikiSign = RelatedInvCode.XondrikiPostingSign;
            p.UpdateXondrikiQty = RelatedInvCode.XondrikiPostingItemsQty;
            p.UpdateXondrikiVal = RelatedInvCode.XondrikiPostingItemsValue;
            p.ImportExportSign = RelatedInvCode.ExagogiPostingSign;
            p.UpdateImportExportQty = RelatedInvCode.ExagogiPostingItemsQty;
            p.UpdateImportExportVal = RelatedInvCode.ExagogiPostingItemsValue;
            p.Item = Item;
            p.ApXvros = ApXvros;
            // Lot, serial numbers and the three dimensions are passed empty rather than this
            // line's LOT_ID, SERIALNUMS_LIST and DIM_* values.
            p.LotId = string.Empty;
            p.SerialNumsList = string.Empty;
            p.DimColor = string.Empty;
            p.DimSize = string.Empty;
            p.Dim3D = string.Empty;
            p.TxnDate = InvDate;
            p.TxnQty = Qty;
            p.TxnExtPrice = ExtPrice;
            // Both price inputs receive the same ExtPrice.
            p.TxnExtPriceEpibared = ExtPrice;
            // Passed by reference to Run; its value after the call is not used here.
            decimal checknumber = 9911001199;
            p.Run(forwards, ref checknumber);
        }
	}
}

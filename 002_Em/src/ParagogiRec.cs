/*
 * Holds the header of a production document: its key, the single produced item in the PAR_
 * columns, totals, free text and audit stamps. As a TransactionMasterRec it supplies the hooks the
 * base calls: the lines table name and filter, the fields copied into each line, and stamping
 * before insert and update. Post moves stock twice over, once for the produced item and then once
 * per ingredient line. The direction of each move and the counters it updates come from the
 * document type record. ConvertQty and IsFullyConverted track, through each line's QtyConverted,
 * how much of the ingredient quantities has been converted.
 */
using System;
using EvriRio;
using Em.Artabl;
using System.Windows.Forms;

namespace Em
{
    //---------------------------------------------  
    public class ParagogiRec : TransactionMasterRec
    {
        //--------------------------------
        public ParagogiRec (Table table): base(table) {
            // Clear puts a new header into the cleared state before any field is set or loaded.
            Clear();
        }

        //------------------------------
        public override Pin InvCodePin { get { return Pin.ParagogiTypes; }}
        public override string GreekCaptionSingular { get { return "Παραγωγή"; }}
        public override string GreekCaptionPlural { get { return "Κιν. παραγωγής"; }}
        public override string PrintFormsPrefix { get { return "PAR"; }}
        protected override int ArnoteFileFlag { get { return 4; }}

        /// <summary>
        /// The key overrides use the same column names as the lines (INVCODE, SEIRA, INVNO,
        /// INVDTE), so onSetLineInheritedFields copies like to like. InvSeira maps to SEIRA.
        /// </summary>
        public override string InvCode { 
            get { return base.strField("INVCODE"); }
            set { base.setField("INVCODE", value); }
        }
        public override int InvSeira { 
            get { return base.intField("SEIRA"); }
            set { base.setField("SEIRA", value); }
        }
        public override int InvNo { 
            get { return base.intField("INVNO"); }
            set { base.setField("INVNO", value); }
        }
        public override DateTime InvDate { 
            get { return base.dateField("INVDTE"); }
            set { base.setField("INVDTE", value); }
        }
        public override string InvTime { 
            get { return base.strField("INVTIME"); }
            set { base.setField("INVTIME", value); }
        }

        public string ApXvros {
            get { return base.strField("APXVROS"); }
            set { base.setField("APXVROS", value); }
        }
        public string PoCode { 
            get { return base.strField("PO_CODE"); }
            set { base.setField("PO_CODE", value); }
        }
        public int PoSeira { 
            get { return base.intField("PO_SEIRA"); }
            set { base.setField("PO_SEIRA", value); }
        }
        public int PoNum { 
            get { return base.intField("PO_NUM"); }
            set { base.setField("PO_NUM", value); }
        }
        public DateTime PoDate { 
            get { return base.dateField("PO_DATE"); }
            set { base.setField("PO_DATE", value); }
        }
        public string Territory {
            get { return base.strField("TERR"); }
            set { base.setField("TERR", value); }
        }
        public string Dromologio {
            get { return base.strField("DROM"); }
            set { base.setField("DROM", value); }
        }
        public string ShipVia {
            get { return base.strField("SHIPVIA"); }
            set { base.setField("SHIPVIA", value); }
        }
        public decimal InvoiceAmount { 
            get { return base.decField("INVAMT"); }
            set { base.setField("INVAMT", value); }
        }
        public int PrnFlag {
            get { return base.intField("PRNFLAG"); }
            set { base.setField("PRNFLAG", value); }
        }

        public string DaApo { 
            get { return base.strField("DA_APO"); }
            set { base.setField("DA_APO", value); }
        }
        public string DaPros { 
            get { return base.strField("DA_PROS"); }
            set { base.setField("DA_PROS", value); }
        }
        public string DaSkopos { 
            get { return base.strField("DA_SKOPOS"); }
            set { base.setField("DA_SKOPOS", value); }
        }
        public string SxetikaParastatika { 
            get { return base.strField("SX_PARAST"); }
            set { base.setField("SX_PARAST", value); }
        }
        public int Ekkremei { 
            get { return base.intField("EKREMEI");  }
            set { base.setField("EKREMEI", value); }
        }
        public int Signature { 
            get { return base.intField("SIGNATURE");  }
            set { base.setField("SIGNATURE", value); }
        }

        
        public string CookNo {
            get { return base.strField("COOKNO"); }
            set { base.setField("COOKNO", value); }
        }
        public string CookDescrip {
            get { return base.strField("COOK_DESCRIP"); }
            set { base.setField("COOK_DESCRIP", value); }
        }
        /// <summary>
        /// The PAR_ fields describe the one produced item; Post feeds them to the product posting,
        /// while ingredients come from the lines.
        /// </summary>
        public string ParItem { 
            get { return base.strField("PAR_ITEM"); }
            set { base.setField("PAR_ITEM", value); }
        }
        public string ParLotId {
            get { return base.strField("PAR_LOT_ID"); }
            set { base.setField("PAR_LOT_ID", value); }
        }
        public string ParSerialNumsList {
            get { return base.strField("PAR_SERIALNUMS_LIST"); }
            set { base.setField("PAR_SERIALNUMS_LIST", value); }
        }
        public string ParDescrip { 
            get { return base.strField("PAR_DESCRIP"); }
            set { base.setField("PAR_DESCRIP", value); }
        }
        public decimal ParPrice { 
            get { return base.decField("PAR_PRICE"); }
            set { base.setField("PAR_PRICE", value); }
        }
        public decimal ParQty { 
            get { return base.decField("PAR_QTY"); }
            set { base.setField("PAR_QTY", value); }
        }
        public decimal ParQtyConverted { 
            get { return base.decField("PAR_QTY1"); }
            set { base.setField("PAR_QTY1", value); }
        }
        public decimal ParExtPrice { 
            get { return base.decField("PAR_EXTPRICE"); }
            set { base.setField("PAR_EXTPRICE", value); }
        }

        public string ParDimColor {
            get { return base.strField("PAR_DIM_COLOR"); }
            set { base.setField("PAR_DIM_COLOR", value); }
        }
        public string ParDimSize {
            get { return base.strField("PAR_DIM_SIZE"); }
            set { base.setField("PAR_DIM_SIZE", value); }
        }
        public string ParDim3d {
            get { return base.strField("PAR_DIM_3D"); }
            set { base.setField("PAR_DIM_3D", value); }
        }
        public decimal TotalWeight {
            get { return base.decField("TOTAL_WEIGHT"); }
            set { base.setField("TOTAL_WEIGHT", value); }
        }
        public decimal TotalVolume {
            get { return base.decField("TOTAL_VOLUME"); }
            set { base.setField("TOTAL_VOLUME", value); }
        }

        public string Reference { 
            get { return base.strField("REFERENCE"); }
            set { base.setField("REFERENCE", value); }
        }
        public string Notes { 
            get { return base.strField("NOTES"); }
            set { base.setField("NOTES", value); }
        }
        /// <summary>
        /// This value is rebuilt in onBeforeInsert and onBeforeUpdate, so anything assigned to it
        /// directly is overwritten on save.
        /// </summary>
        public string KeyboardNeutralSearch {
            get { return base.strField("KB_NEUTRAL_SEARCH"); }
            set { base.setField("KB_NEUTRAL_SEARCH", value); }
        }

        /// <summary>
        /// The audit fields are filled only by the before-insert and before-update hooks below.
        /// </summary>
        public string CreatedBy { get { return base.strField("CREATED_BY"); } set { base.setField("CREATED_BY", value); } }
        public DateTime CreatedAt { get { return base.dateField("CREATED_AT"); } set { base.setField("CREATED_AT", value); } }
        public string UpdatedBy { get { return base.strField("UPDATED_BY"); } set { base.setField("UPDATED_BY", value); } }
        public DateTime UpdatedAt { get { return base.dateField("UPDATED_AT"); } set { base.setField("UPDATED_AT", value); } }


        

        //=============== RELATED RECORD PROPERTIES =================

        public Em.Artabl.Records.ParagogiTypeArtablRec RelatedInvCode { get { return (Em.Artabl.Records.ParagogiTypeArtablRec)this.getRelatedModel("invcode"); }} 
        /// <summary>
        /// These resolve the relations named "invcode" and "comp_prd" and cast the result to the
        /// record types shown.
        /// </summary>
        public ItemRec RelatedProductItem { get { return (ItemRec)this.getRelatedModel("comp_prd"); }}       


        //--------------------------------------
        public override string GetFriendlyIdentification() {
            // The trimmed abbreviation of the document type is used when it is not blank;
            // otherwise the raw InvCode is used, untrimmed.
            string res = String.Empty;
            if(RelatedInvCode != null && RelatedInvCode.Abbreviation.Trim().Length > 0){
                res += RelatedInvCode.Abbreviation.Trim();
            }else{
                res += InvCode;
            }
            // The result reads as code or abbreviation, a space, the series text from
            // EmLogic.GetSeiraStr, a dash and the number, such as an abbreviation followed by "
            // <series>-15" for number 15.
            res += " " + EmLogic.GetSeiraStr(InvSeira) + "-" + InvNo.ToString();
            return res;
        }

        //--------------------------------------
        protected override string onGetLinesTableName() {
            // This must equal the table name set in ParagogiLineTable.
            return "partran";
        }

        //--------------------------------------
        protected override string onGetLinesFilter() {
            // The filter selects lines whose three key columns equal the header's. InvCode is
            // quoted by the driver and the two integers are written as plain digits, giving for
            // example "... AND SEIRA = 1 AND INVNO = 15".
            return "INVCODE = " + table.Database.Driver.FormatString(InvCode) + 
                " AND SEIRA = " + InvSeira.ToString() + 
                " AND INVNO = " + InvNo.ToString();
        }

        //-----------------------------------------
        protected override void onSetLineInheritedFields(Record rec, int lineNo) {
            // The cast holds because the lines table creates ParagogiLineRec objects in its Create
            // method. The lineNo argument comes from the base class caller.
            ParagogiLineRec line = (ParagogiLineRec)rec;
            line.InvCode = InvCode;
            line.Seira = InvSeira;
            line.InvNo = InvNo;
            line.LineNo = lineNo;
            // The header date is copied, so the INVDTE index and lookup column on the lines show
            // the document date.
            line.InvDate = InvDate;
        }

        //-------------------------
        protected override void onBeforeInsert() {
            // The base hook runs first, and the fields below are set after it.
            base.onBeforeInsert();
            // An empty string is stored when the environment has no logged-in user.
            this.CreatedBy = table.Database.Environment.User == null ? "" : table.Database.Environment.User.UserName;
            // DateTime.Today keeps only the date, so the time part is midnight.
            this.CreatedAt = DateTime.Today;
            // The search text joins ParItem and ParDescrip with a space and passes the result
            // through QuarofenStr.KeyboardNeutral.
            this.KeyboardNeutralSearch = QuarofenStr.KeyboardNeutral(this.ParItem + " " + this.ParDescrip);
        }

        //-------------------------
        protected override void onBeforeUpdate() {
            base.onBeforeUpdate();
            this.UpdatedBy = table.Database.Environment.User == null ? "" : table.Database.Environment.User.UserName;
            this.UpdatedAt = DateTime.Today;
            this.KeyboardNeutralSearch = QuarofenStr.KeyboardNeutral(this.ParItem + " " + this.ParDescrip);
        }

        //-------------------------
        public override void Post(bool forwards) {
            // The log line records the document key and direction before any posting runs.
            QuarofenLog.Info("Posting Production " + this.InvCode + "-" + EmLogic.GetSeiraStr(this.InvSeira) + "-" + Cv.ToString(this.InvNo) + " " + (forwards ? "forwards" : "backwards"));

            Artabl.Records.ParagogiTypeArtablRec pt = this.RelatedInvCode;
            // A missing document type stops the method before any stock is posted.
            if (pt == null) throw new Exception("PostProduction: Ο κωδικός παρ/κού '" + this.InvCode + "' δεν βρέθηκε");

            //Paragogi
            ItemPostingStrategy p = new ItemPostingStrategy((EmDatabase)this.table.Database);
            // The produced item is posted with the product settings of the document type, kept
            // separate from the ingredient settings.
            p.IsOutboundTxn = pt.ProductPostingOutbound;

            // IsApografi chooses exactly one pair of counters: the apografi pair for that kind of
            // type, otherwise the import/export pair. Each flag also needs its qty or value
            // setting; for example, UpdateQty true, UpdateValue false and IsApografi false turns
            // on only UpdateImportExportQty.
            p.UpdateApografiQty = pt.ProductPostingUpdateQty && pt.IsApografi;
            p.UpdateApografiVal = pt.ProductPostingUpdateValue && pt.IsApografi;
            p.ApografiSign = pt.ProductPostingSign;

            p.UpdateImportExportQty = pt.ProductPostingUpdateQty && !pt.IsApografi;
            p.UpdateImportExportVal = pt.ProductPostingUpdateValue && !pt.IsApografi;
            p.ImportExportSign = pt.ProductPostingSign;

            p.Item = this.ParItem;
            p.ApXvros = this.ApXvros;
            p.LotId = this.ParLotId;
            p.SerialNumsList = this.ParSerialNumsList;
            p.DimColor = this.ParDimColor;
            p.DimSize = this.ParDimSize;
            p.Dim3D = this.ParDim3d;

            p.TxnDate = this.InvDate;
            p.TxnQty = this.ParQty;
            p.TxnExtPrice = this.ParExtPrice;
            // The Epibared value is set equal to the plain extended price, so no extra amount is
            // added.
            p.TxnExtPriceEpibared = p.TxnExtPrice;
            // The forwards flag is passed through unchanged; the same call with false handles the
            // reverse direction.
            p.Run(forwards);

            //Ingredients
            foreach (ParagogiLineRec line in this.RelatedModelList("Lines")) {
                ItemPostingStrategy i = new ItemPostingStrategy((EmDatabase)this.table.Database);
                i.IsOutboundTxn = pt.IngredientPostingOutbound;

                i.UpdateApografiQty = pt.IngredientPostingUpdateQty && pt.IsApografi;
                i.UpdateApografiVal = pt.IngredientPostingUpdateValue && pt.IsApografi;
                i.ApografiSign = pt.IngredientPostingSign;

                i.UpdateImportExportQty = pt.IngredientPostingUpdateQty && !pt.IsApografi;
                i.UpdateImportExportVal = pt.IngredientPostingUpdateValue  && !pt.IsApografi;
                i.ImportExportSign = pt.IngredientPostingSign;

                i.Item = line.Item;
                i.ApXvros = line.ApXvros;
                i.LotId = line.LotId;
                i.SerialNumsList = line.SerialNumsList;
                i.DimColor = line.DimColor;
                i.DimSize = line.DimSize;
                i.Dim3D = line.Dim3D;

                // The header's date is used for every ingredient, not a date from the line.
                i.TxnDate = this.InvDate;
                // The full line Qty is posted, not QtyConverted.
                i.TxnQty = line.Qty;
                i.TxnExtPrice = line.ExtPrice;
                i.TxnExtPriceEpibared = i.TxnExtPrice;
                i.Run(forwards);
            }
        }

        //-----------------------------------------------------
        public void ConvertQty(String itemCode,decimal qty) {
            // The item code is compared with ==, an exact, case-sensitive string match, and lines
            // are visited in the order RelatedModelList returns them.
            foreach (ParagogiLineRec line in this.RelatedModelList("Lines")) {
                // Only lines that are not yet complete receive qty, in order, each at most its
                // remaining quantity. For example, Qty 10, converted 8, plus 5 gives 10 and the
                // remaining 3 go to the next open line of the item.
                if (qty != 0 && line.Item == itemCode && line.QtyConverted < line.Qty) {
                    decimal add = Math.Min(qty, line.Qty - line.QtyConverted);
                    line.QtyConverted += add;
                    qty -= add;
                }
            }
        }

        //--------------------------------------------
        public bool IsFullyConverted() {
            // Returns false at the first line with QtyConverted below Qty. A document with no
            // lines, or whose lines all have Qty zero, counts as fully converted.
            foreach (ParagogiLineRec line in this.RelatedModelList("Lines")) {
                if (line.QtyConverted < line.Qty) return false;
            }
            return true;
        }
    }
}

/*
 * Represents one transfer document header, a row of diamast, with typed properties over its
 * columns. It stamps the creating or updating user and date when the record is saved. Through
 * overridden hooks it tells the base class where its lines live and which header values each line
 * inherits. Post moves stock for every line in two steps, first at the line's warehouse and then
 * at the header's counterpart warehouse, using settings from the document type. GetElineData
 * prepares the document for electronic submission, and ConvertQty and IsFullyConverted track how
 * much of each line's quantity has been converted.
 */
using System;

using EvriRio;
using EvriRio.Gsis;

using Em.Artabl;
using Em.Artabl.Records;

namespace Em {
    public class DiakinisiRec : TransactionMasterRec {
        public DiakinisiRec(Table table)
            : base(table) {
            Clear();
        }

        public override Pin InvCodePin { get { return Pin.DiakinisiTypes; } }

        public override string GreekCaptionSingular { get { return "Διακίνηση"; } }

        public override string GreekCaptionPlural { get { return "Διακινήσεις"; } }

        public override string PrintFormsPrefix { get { return "DIA"; } }

        protected override int ArnoteFileFlag { get { return 3; } }

        public override string InvCode { get { return strField("INVCODE"); } set { setField("INVCODE", value); } }

        public override int InvSeira { get { return intField("SEIRA"); } set { setField("SEIRA", value); } }

        public override int InvNo { get { return intField("INVNO"); } set { setField("INVNO", value); } }

        public override DateTime InvDate { get { return dateField("INVDTE"); } set { setField("INVDTE", value); } }

        /// <summary>
        /// DiakApXvros maps to DIAKAPX, the counterpart warehouse. It is copied onto each line and
        /// is the warehouse for the second leg of Post.
        /// </summary>
        public string ApXvros { get { return strField("APXVROS"); } set { setField("APXVROS", value); } }

        public string DiakApXvros { get { return strField("DIAKAPX"); } set { setField("DIAKAPX", value); } }

        public string PoCode { get { return strField("PO_CODE"); } set { setField("PO_CODE", value); } }

        public int PoSeira { get { return intField("PO_SEIRA"); } set { setField("PO_SEIRA", value); } }

        public int PoNum { get { return intField("PO_NUM"); } set { setField("PO_NUM", value); } }

        public DateTime PoDate { get { return dateField("PO_DATE"); } set { setField("PO_DATE", value); } }

        public string Territory { get { return strField("TERR"); } set { setField("TERR", value); } }

        public string Dromologio { get { return strField("DROM"); } set { setField("DROM", value); } }

        public string ShipVia { get { return strField("SHIPVIA"); } set { setField("SHIPVIA", value); } }

        public decimal InvoiceAmount { get { return decField("INVAMT"); } set { setField("INVAMT", value); } }

        public int PrnFlag { get { return intField("PRNFLAG"); } set { setField("PRNFLAG", value); } }

        public string DaApo { get { return strField("DA_APO"); } set { setField("DA_APO", value); } }

        public string DaPros { get { return strField("DA_PROS"); } set { setField("DA_PROS", value); } }

        public string DaSkopos { get { return strField("DA_SKOPOS"); } set { setField("DA_SKOPOS", value); } }

        public string SxetikaParastatika { get { return strField("SX_PARAST"); } set { setField("SX_PARAST", value); } }

        /// <summary>
        /// Ekkremei maps to the column spelled EKREMEI.
        /// </summary>
        public int Ekkremei { get { return intField("EKREMEI"); } set { setField("EKREMEI", value); } }

        public int Signature { get { return intField("SIGNATURE"); } set { setField("SIGNATURE", value); } }

        public decimal TotalWeight { get { return decField("TOTAL_WEIGHT"); } set { setField("TOTAL_WEIGHT", value); } }

        public decimal TotalVolume { get { return decField("TOTAL_VOLUME"); } set { setField("TOTAL_VOLUME", value); } }

        public string Reference { get { return strField("REFERENCE"); } set { setField("REFERENCE", value); } }

        public string Notes { get { return strField("NOTES"); } set { setField("NOTES", value); } }

        public string CreatedBy { get { return strField("CREATED_BY"); } set { setField("CREATED_BY", value); } }

        public DateTime CreatedAt { get { return dateField("CREATED_AT"); } set { setField("CREATED_AT", value); } }

        public string UpdatedBy { get { return strField("UPDATED_BY"); } set { setField("UPDATED_BY", value); } }

        public DateTime UpdatedAt { get { return dateField("UPDATED_AT"); } set { setField("UPDATED_AT", value); } }

        /// <summary>
        /// Reads the "invcode" relation that DiakinisiTable declares. It is null when the document
        /// type is not found: Post then throws, and GetFriendlyIdentification falls back to
        /// InvCode.
        /// </summary>
        public DiakinisiTypeArtablRec RelatedInvCode {
            get { return (DiakinisiTypeArtablRec)getRelatedModel("invcode"); }
        }

        /// <summary>
        /// Uses the trimmed type abbreviation when it is non-blank, otherwise the raw InvCode. The
        /// series text from EmLogic.GetSeiraStr and the number follow. For example, abbreviation
        /// "TR" and InvNo 15 give "TR " plus the series text plus "-15".
        /// </summary>
        public override string GetFriendlyIdentification() {
            string idStr = string.Empty;

            if (RelatedInvCode != null && RelatedInvCode.Abbreviation.Trim().Length > 0)
                idStr += RelatedInvCode.Abbreviation.Trim();
            else
                idStr += InvCode;

            idStr += " " + EmLogic.GetSeiraStr(InvSeira) + "-" + InvNo.ToString();

            return idStr;
        }

        /// <summary>
        /// The creator is the current user name, or empty when there is no user. DateTime.Today
        /// stores the date only, with no time.
        /// </summary>
        protected override void onBeforeInsert() {
            base.onBeforeInsert();

            CreatedBy = table.Database.Environment.User == null ? "" : table.Database.Environment.User.UserName;
            CreatedAt = DateTime.Today;
        }

        /// <summary>
        /// Only the update stamps change here; CREATED_BY and CREATED_AT keep their values.
        /// </summary>
        protected override void onBeforeUpdate() {
            base.onBeforeUpdate();

            UpdatedBy = table.Database.Environment.User == null ? "" : table.Database.Environment.User.UserName;
            UpdatedAt = DateTime.Today;
        }

        protected override string onGetLinesTableName() { return "diatran"; }

        /// <summary>
        /// The code is formatted by the driver, while the series and number are added as plain
        /// integers. This filter must select the same rows as the three links of the "Lines"
        /// relation.
        /// </summary>
        protected override string onGetLinesFilter() {
            return "INVCODE = " + table.Database.Driver.FormatString(InvCode) +
                " AND SEIRA = " + InvSeira.ToString() +
                " AND INVNO = " + InvNo.ToString();
        }

        /// <summary>
        /// Copies the header key, the date and the counterpart warehouse onto the line, and takes
        /// the line number from the caller. APXVROS is not copied, so each line keeps its own
        /// warehouse for the first posting leg.
        /// </summary>
        protected override void onSetLineInheritedFields(Record rec, int lineNo) {
            DiakinisiLineRec line = (DiakinisiLineRec)rec;

            line.InvCode = InvCode;
            line.Seira = InvSeira;
            line.InvNo = InvNo;
            line.LineNo = lineNo;
            line.InvDate = InvDate;
            line.DiakApXvros = DiakApXvros;
        }

        /// <summary>
        /// Each line gets one strategy object that runs twice with the same forwards flag. The
        /// first run uses the line's ApXvros and the type's Warehouse1 settings; the second uses
        /// the header's DiakApXvros and the Warehouse2 settings. Because of IsApografi, each run
        /// updates either the stock-count (apografi) figures or the import/export figures, never
        /// both.
        /// </summary>
        public override void Post(bool forwards) {
            QuarofenLog.Info("Posting Transfer " + InvCode + "-" + EmLogic.GetSeiraStr(InvSeira) + "-" + Cv.ToString(InvNo) + " " + (forwards ? "forwards" : "backwards"));

            // This check comes before the loop, so a missing type stops the posting before any
            // line is touched.
            if (RelatedInvCode == null)
                throw new Exception("PostItemTxn: Ο κωδικός παρ/κού '" + InvCode + "' δεν βρέθηκε");

            foreach (DiakinisiLineRec line in RelatedModelList("Lines")) {
                ItemPostingStrategy strategy = new ItemPostingStrategy((EmDatabase)table.Database) {
                    Item = line.Item,
                    LotId = line.LotId,
                    SerialNumsList = line.SerialNumsList,
                    DimColor = line.DimColor,
                    DimSize = line.DimSize,
                    Dim3D = line.Dim3D,
                    TxnDate = InvDate,
                    TxnQty = line.Qty,
                    TxnExtPrice = line.ExtPrice,
                };

                // TxnExtPriceEpibared is given the same value as TxnExtPrice.
                strategy.TxnExtPriceEpibared = strategy.TxnExtPrice;

                strategy.IsOutboundTxn = RelatedInvCode.Warehouse1PostingOutbound;
                strategy.ApXvros = line.ApXvros;
                strategy.UpdateApografiQty = RelatedInvCode.Warehouse1PostingUpdateQty && RelatedInvCode.IsApografi;
                strategy.UpdateApografiVal = RelatedInvCode.Warehouse1PostingUpdateValue && RelatedInvCode.IsApografi;
                strategy.ApografiSign = RelatedInvCode.Warehouse1PostingSign;
                strategy.UpdateImportExportQty = RelatedInvCode.Warehouse1PostingUpdateQty && !RelatedInvCode.IsApografi;
                strategy.UpdateImportExportVal = RelatedInvCode.Warehouse1PostingUpdateValue && !RelatedInvCode.IsApografi;
                strategy.ImportExportSign = RelatedInvCode.Warehouse1PostingSign;

                strategy.Run(forwards);

                // The item, lot, serials, dimensions, date, quantity and prices carry over from
                // the first run; only the settings assigned below change.
                strategy.IsOutboundTxn = RelatedInvCode.Warehouse2PostingOutbound;
                strategy.ApXvros = DiakApXvros;
                strategy.UpdateApografiQty = RelatedInvCode.Warehouse2PostingUpdateQty && RelatedInvCode.IsApografi;
                strategy.UpdateApografiVal = RelatedInvCode.Warehouse2PostingUpdateValue && RelatedInvCode.IsApografi;
                strategy.ApografiSign = RelatedInvCode.Warehouse2PostingSign;
                strategy.UpdateImportExportQty = RelatedInvCode.Warehouse2PostingUpdateQty && !RelatedInvCode.IsApografi;
                strategy.UpdateImportExportVal = RelatedInvCode.Warehouse2PostingUpdateValue && !RelatedInvCode.IsApografi;
                strategy.ImportExportSign = RelatedInvCode.Warehouse2PostingSign;

                strategy.Run(forwards);
            }
        }

        /// <summary>
        /// Returns null when the document type has no GsisInvCode. DateAndTime is the yyyyMMdd date
        /// followed by InvTime without colons, so "09:45" adds "0945" and an empty time adds
        /// "0000".
        /// </summary>
        public override ElineData GetElineData() {
            // check if related invoice code has gsis code
            DiakinisiTypeArtablRec invRec = (DiakinisiTypeArtablRec)((EmDatabase)Table.Database).Artabl.DiakinisiTypes.LoadRec(InvCode);

            if (invRec.GsisInvCode.Length == 0)
                return null;

            ElineData data = new ElineData();

            // (basic data)
            data.InvoiceType = invRec.GsisInvCode;
            data.TheorisiSeries = invRec.GsisSeira;
            data.InvoiceNumber = this.InvNo;

            string time = InvTime.Length == 0 ? "0000" : (InvTime.Replace(":", ""));

            data.DateAndTime = InvDate.ToString("yyyyMMdd") + time;

            // The voided document type comes from the referenced type's GsisInvCode and is left
            // unset when that type is missing. VoidedInvoiceNumber is set from PoNum either way.
            if (PoCode.Length > 0) {
                DiakinisiTypeArtablRec rec = (DiakinisiTypeArtablRec)((EmDatabase)Table.Database).Artabl.DiakinisiTypes.LoadRec(PoCode);

                if (rec != null)
                    data.VoidedInvoiceType = rec.GsisInvCode;

                data.VoidedInvoiceNumber = PoNum;
            }

            // (tax exemption)
            data.TaxExemptionReason = string.Empty;
            data.TaxExemptionAmount = 0;

            // (person data: counterpart warehouse)
            WarehouseArtablRec apografiRec = (WarehouseArtablRec)((EmDatabase)Table.Database).Artabl.Warehouses.LoadRec(DiakApXvros);

            if (apografiRec != null)
                data.PersonAfm = apografiRec.Afm;

            // (transfer amount)
            data.InvoiceAmount = 0;

            data.CurrencyCode = "0";

            return data;
        }

        /// <summary>
        /// Spreads qty over the lines of the item that are not yet fully converted, in order,
        /// giving each line at most its remaining quantity. Example: Qty 5, converted 4, qty 3
        /// gives 5 on that line and the remaining 2 go to the next open line.
        /// </summary>
        public void ConvertQty(string itemCode, decimal qty) {
            // Any quantity left over after all open lines are filled is not assigned anywhere. The
            // changes stay on the line objects, and this method does not save them.
            foreach (DiakinisiLineRec line in RelatedModelList("Lines"))
                if (qty != 0 && line.Item == itemCode && line.QtyConverted < line.Qty) {
                    decimal add = Math.Min(qty, line.Qty - line.QtyConverted);
                    line.QtyConverted += add;
                    qty -= add;
                }
        }

        /// <summary>
        /// Returns true when every line has QtyConverted at least equal to Qty, which includes a
        /// document with no lines.
        /// </summary>
        public bool IsFullyConverted() {
            foreach (DiakinisiLineRec line in RelatedModelList("Lines"))
                if (line.QtyConverted < line.Qty)
                    return false;

            return true;
        }
    }
}

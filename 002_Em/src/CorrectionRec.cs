/*
 * Header record of a correction document, tying the document to its lines in "cortran" and posting
 * those lines to item stock. Its overrides name the lines table, build the filter that selects
 * this document's lines, and copy the header key and date into each line. Post walks the "Lines"
 * list and runs one ItemPostingStrategy per line, with the quantity and value flags taken from the
 * document's correction type. The insert and update hooks stamp the current user name and the
 * date.
 */
using System;
using EvriRio;
using EvriRio.Gsis;
using Em.Artabl.Records;
using Em.Artabl;

namespace Em
{
    public class CorrectionRec : TransactionMasterRec
    {
        #region Constructors..

        public CorrectionRec(EvriRio.Table table)
            : base(table)
        {
            Clear();
        }
        #endregion Constructors..

        #region Prop..
#region Overrides

        /// <summary>
        /// This returns Pin.CorrectionTypes, the same pin the cortran INVCODE sub-table relation
        /// uses.
        /// </summary>
        public override Pin InvCodePin
        {
            get { return Pin.CorrectionTypes; }
        }
        public override string GreekCaptionSingular
        {
            get { return "Διόρθωση"; }
        }
        public override string GreekCaptionPlural
        {
            get { return "Διορθώσεις"; }
        }
        public override string PrintFormsPrefix
        {
            get { return "COR"; }
        }
        protected override int ArnoteFileFlag
        {
            get { return 0; }
        }

        #endregion
        public override string InvCode
        {
            get { return strField("INVCODE"); }
            set { setField("INVCODE", value); }
        }
        public override int InvSeira
        {
            get { return intField("SEIRA"); }
            set { setField("SEIRA", value); }
        }
        public override int InvNo
        {
            get { return intField("INVNO"); }
            set { setField("INVNO", value); }
        }
        public override DateTime InvDate
        {
            get { return dateField("INVDTE"); }
            set { setField("INVDTE", value); }
        }
        public decimal InvoiceAmount
        {
            get { return decField("INVAMT"); }
            set { setField("INVAMT", value); }
        }
        public int PrnFlag
        {
            get { return intField("PRNFLAG"); }
            set { setField("PRNFLAG", value); }
        }
        public string Reference
        {
            get { return strField("REFERENCE"); }
            set { setField("REFERENCE", value); }
        }
        public string Notes
        {
            get { return strField("NOTES"); }
            set { setField("NOTES", value); }
        }
        public string CreatedBy
        {
            get { return strField("CREATED_BY"); }
            set { setField("CREATED_BY", value); }
        }
        public DateTime CreatedAt
        {
            get { return dateField("CREATED_AT"); }
            set { setField("CREATED_AT", value); }
        }
        public string UpdatedBy
        {
            get { return strField("UPDATED_BY"); }
            set { setField("UPDATED_BY", value); }
        }
        public DateTime UpdatedAt
        {
            get { return dateField("UPDATED_AT"); }
            set { setField("UPDATED_AT", value); }
        }

        public CorrectionTypeArtablRec RelatedInvCode
        {
            get { return (CorrectionTypeArtablRec)getRelatedModel("invcode"); }
        }

        #endregion Prop..

        #region Overrides..

        /// <summary>
        /// The label starts with the type's trimmed Abbreviation. It falls back to the raw InvCode
        /// when no type record is found or its abbreviation is blank. The formatted seira and the
        /// number are then appended. Example: abbreviation " DR " with InvSeira 1 and InvNo 15
        /// gives "DR " + GetSeiraStr(1) + "-15".
        /// </summary>
        public override string GetFriendlyIdentification()
        {
            string ret = string.Empty;
            if (RelatedInvCode != null && RelatedInvCode.Abbreviation.Trim().Length > 0)
            {
                ret += RelatedInvCode.Abbreviation.Trim();
            }
            else
            {
                ret += InvCode;
            }
            ret += " " + EmLogic.GetSeiraStr(InvSeira) + "-" + InvNo.ToString();
            return ret;
        }
        /// <summary>
        /// The base hook runs first, then the creator is recorded. A missing user gives an empty
        /// name, and DateTime.Today stores the date with a zero time part.
        /// </summary>
        protected override void onBeforeInsert()
        {
            base.onBeforeInsert();
            CreatedBy = table.Database.Environment.User == null ? "" : table.Database.Environment.User.UserName;
            CreatedAt = DateTime.Today;
        }
        /// <summary>
        /// This applies the same stamping as insert, but into the UPDATED_ columns, so the creation
        /// stamp stays untouched.
        /// </summary>
        protected override void onBeforeUpdate()
        {
            base.onBeforeUpdate();
            UpdatedBy = table.Database.Environment.User == null ? "" : table.Database.Environment.User.UserName;
            UpdatedAt = DateTime.Today;
        }
        /// <summary>
        /// This must equal the name set in CorrectionLinesTable.
        /// </summary>
        protected override string onGetLinesTableName()
        {
            return "cortran";
        }
        /// <summary>
        /// Lines are selected by the three columns the "mast" relation links on. InvCode goes
        /// through the driver's FormatString, while the two integers are appended as plain digits.
        /// For example, InvSeira 1 and InvNo 25 end the filter with "AND SEIRA = 1 AND INVNO = 25".
        /// </summary>
        protected override string onGetLinesFilter()
        {
            return "INVCODE = " + table.Database.Driver.FormatString(InvCode) +
                   " AND SEIRA = " + InvSeira.ToString() +
                   " AND INVNO = " + InvNo.ToString();
        }
        /// <summary>
        /// This copies the header key and date into the line and sets the given line number. The
        /// line then fits the cortran primary key and matches the filter above. The cast requires a
        /// CorrectionLineRec.
        /// </summary>
        protected override void onSetLineInheritedFields(Record rec, int lineNo)
        {
            CorrectionLineRec lrec = (CorrectionLineRec)rec;
            lrec.InvCode = InvCode;
            lrec.Seira = InvSeira;
            lrec.InvNo = InvNo;
            lrec.LineNo = lineNo;
            lrec.InvDate = InvDate;
        }
        /// <summary>
        /// Ενήμερωση ειδών
        /// </summary>
        public override void Post(bool forwards)
        {
            #region Debug
            QuarofenLog.Info("Posting Correction " + InvCode + "-" + EmLogic.GetSeiraStr(InvSeira) + "-" + Cv.ToString(InvNo) +
                " " + (forwards ? "forwards" : "backwards"));
            #endregion Debug

            // Without the correction type no posting flags can be read, so the method throws
            // before any line is posted.
            if (RelatedInvCode == null)
            {
                throw new Exception("PostItemTxn: Ο κωδικός παρ/κού '" + InvCode + "' δεν βρέθηκε");
            }
            // Ενημερώνουμε όλες τις γραμμές της κίνησης....
            foreach (CorrectionLineRec line in RelatedModelList("Lines"))
            {
                // A new strategy is built for each line, so settings from one line never carry
                // over into the next. TxnExtPriceEpibared receives the same value as TxnExtPrice.
                ItemPostingStrategy strategy = new ItemPostingStrategy((EmDatabase)table.Database);
                {
                    strategy.Item = line.Item;
                    strategy.LotId = line.LotId;
                    strategy.SerialNumsList = line.SerialNumsList;
                    strategy.DimColor = line.DimColor;
                    strategy.DimSize = line.DimSize;
                    strategy.Dim3D = line.Dim3D;
                    strategy.TxnDate = InvDate;
                    strategy.TxnQty = line.Qty;
                    strategy.TxnExtPrice = line.ExtPrice;
                    strategy.TxnExtPriceEpibared = strategy.TxnExtPrice;
                    strategy.IsOutboundTxn = RelatedInvCode.WarehousePostingOutbound;
                    strategy.ApXvros = line.ApXvros;
                    // Quantity and value updates go either to the Apografi targets or to the
                    // ImportExport targets, chosen by IsApografi, and both use the same
                    // WarehousePostingSign. Example: UpdateQty true, UpdateValue false and
                    // IsApografi false set only UpdateImportExportQty.
                    strategy.UpdateApografiQty = RelatedInvCode.WarehousePostingUpdateQty && RelatedInvCode.IsApografi;
                    strategy.UpdateApografiVal = RelatedInvCode.WarehousePostingUpdateValue && RelatedInvCode.IsApografi;
                    strategy.ApografiSign = RelatedInvCode.WarehousePostingSign;
                    strategy.UpdateImportExportQty = RelatedInvCode.WarehousePostingUpdateQty && !RelatedInvCode.IsApografi;
                    strategy.UpdateImportExportVal = RelatedInvCode.WarehousePostingUpdateValue && !RelatedInvCode.IsApografi;
                    strategy.ImportExportSign = RelatedInvCode.WarehousePostingSign;
                    // The direction flag given to Post is passed unchanged to each line's run.
                    strategy.Run(forwards);
                }
            }
        }
        public override ElineData GetElineData()
        {
            return null;
        }
        #endregion Overrides.. 

    }
}

/*
 * Wraps one master row of a transaction table as a typed record: each property reads or writes a
 * named column, and the overrides hook into the base master record's load, save and post cycle.
 * Lines sit in the shared axline table and are found by a filter on master table name, code,
 * series, number and date, the same values onSetLineInheritedFields copies into each line, so the
 * two methods must change together. After loading, each line gets display columns that join a code
 * with its description. Post runs an account posting driven by the transaction type record, then
 * refreshes the status of each instrument referenced by a line.
 */
using System;
using EvriRio;
using Em.Artabl;
using Em.Artabl.Records;

namespace Em
{
	public class AxiogrTxnRec : TransactionMasterRec
    {
        public AxiogrTxnRec(Table table)
            : base(table)
        {
            // Clear runs in the constructor, so every new instance starts from the base class's
            // cleared field state before callers fill it.
            this.Clear();
        }

        public override Pin InvCodePin { get { return Pin.AxiogrTxnTypes; } }
        public override string GreekCaptionSingular { get { return "Κιν. αξιογράφων"; } }
        public override string GreekCaptionPlural { get { return "Κιν. αξιογράφων"; } }
        public override string PrintFormsPrefix { get { return "ATT"; } }

        //backing fields
        public override string InvCode { get { return strField("INVCODE"); } set { setField("INVCODE", value); } }
        public string InvCodeDescr { get { return strField("INVCODE_DESCR"); } set { setField("INVCODE_DESCR", value); } }
        public override int InvSeira { get { return intField("SEIRA"); } set { setField("SEIRA", value); } }
        public override int InvNo { get { return intField("INVNO"); } set { setField("INVNO", value); } }
        /// <summary>
        /// AccountNo is both the account that Post updates and the value copied into each line's
        /// PersonCode.
        /// </summary>
        public string AccountNo { get { return strField("ACNTNO"); } set { setField("ACNTNO", value); } }
        public string Company { get { return strField("COMPANY"); } set { setField("COMPANY", value); } }
        public string Reference { get { return strField("REFERENCE"); } set { setField("REFERENCE", value); } }
        public override DateTime InvDate { get { return dateField("INVDTE"); } set { setField("INVDTE", value); } }
        public override string InvTime { get { return strField("INVTIME"); } set { setField("INVTIME", value); } }
        public decimal InvoiceAmount { get { return decField("INVAMT"); } set { setField("INVAMT", value); } }
        public int PrnFlag { get { return intField("PRNFLAG"); } set { setField("PRNFLAG", value); } }
        public string Notes { get { return strField("NOTES"); } set { setField("NOTES", value); } }
        public string CreatedBy { get { return strField("CREATED_BY"); } set { setField("CREATED_BY", value); } }
        public DateTime CreatedAt { get { return dateField("CREATED_AT"); } set { setField("CREATED_AT", value); } }
        public string UpdatedBy { get { return strField("UPDATED_BY"); } set { setField("UPDATED_BY", value); } }
        public DateTime UpdatedAt { get { return dateField("UPDATED_AT"); } set { setField("UPDATED_AT", value); } }

        /// <summary>
        /// Resolves the "invcode" relation to the transaction type record; when it is null, Post
        /// throws before posting anything and GetFriendlyIdentification falls back to the raw
        /// InvCode.
        /// </summary>
        public AxiogrTxnTypeArtablRec RelatedInvCode
        {
            get { return (AxiogrTxnTypeArtablRec)getRelatedModel("invcode"); }
        }

        #region Generic Record Functions

        /// <summary>
        /// Prefers the type's trimmed abbreviation over the code; an abbreviation of only spaces
        /// trims to length zero and falls back to InvCode, then the series text from EmLogic and
        /// the number follow, e.g. abbreviation "AX", number 25 gives "AX &lt;series&gt;-25".
        /// </summary>
        public override string GetFriendlyIdentification()
        {
            string result = string.Empty;
            if (RelatedInvCode != null && RelatedInvCode.Abbreviation.Trim().Length > 0)
            {
                result += RelatedInvCode.Abbreviation.Trim();
            }
            else
            {
                result += this.InvCode;
            }
            result += " " + EmLogic.GetSeiraStr(this.InvSeira) + "-" + this.InvNo.ToString();
            return result;
        }

        protected override string onGetLinesTableName()
        {
            return "axline";
        }
        /// <summary>
        /// axline holds lines of several master tables, so MASTER_TABLE is part of the filter;
        /// string values and the date go through the driver's formatting, while series and number
        /// are written as plain integers.
        /// </summary>
        protected override string onGetLinesFilter()
        {
            return "MASTER_TABLE = " + table.Database.Driver.FormatString(this.table.Name)
                + " AND INVCODE = " + table.Database.Driver.FormatString(this.InvCode)
                + " AND SEIRA = " + this.InvSeira.ToString()
                + " AND INVNO = " + this.InvNo.ToString()
                + " AND INVDTE = " + table.Database.Driver.FormatDate(InvDate);
        }

        /// <summary>
        /// Builds AX_TYPE and AX_BANK for each loaded line: code "01" with description "Cash" gives
        /// "01 Cash", and an empty description gives just "01" with no trailing space;
        /// Convert.ToString turns a null column into an empty string.
        /// </summary>
        protected override void onAfterLoadLines()
        {
            foreach (EvriRio.IModel rec in RelatedModelList("Lines"))
            {
                string typeCode = Convert.ToString(rec["TYPE_CODE"]);
                string typeDescr = Convert.ToString(rec["TYPE_DESCR"]);
                string bankCode = Convert.ToString(rec["BANK_CODE"]);
                string bankDescr = Convert.ToString(rec["BANK_DESCR"]);
                string axType = typeCode + (typeDescr.Length > 0 ? " " : "") + typeDescr;
                string axBank = bankCode + (bankDescr.Length > 0 ? " " : "") + bankDescr;
                rec["AX_TYPE"] = axType;
                rec["AX_BANK"] = axBank;
            }
        }

        /// <summary>
        /// Copies the master key, date and party fields into each line so the line matches
        /// onGetLinesFilter; lineNo comes from the caller and is stored as-is.
        /// </summary>
        protected override void onSetLineInheritedFields(Record rec, int lineNo)
        {
            AxiogrLineRec myRec = (AxiogrLineRec)rec;
            myRec.MasterTable = table.Name;
            myRec.InvCode = this.InvCode;
            myRec.InvCodeDescr = this.InvCodeDescr;
            myRec.Seira = this.InvSeira;
            myRec.InvNo = this.InvNo;
            myRec.LineNo = lineNo;
            myRec.InvDate = this.InvDate;
            myRec.PersonCode = this.AccountNo;
            myRec.PersonCompany = this.Company;
            myRec.Reference = this.Reference;
        }

        /// <summary>
        /// The base hook runs first, then the creator is stamped; a null user is stored as an empty
        /// name, and DateTime.Today keeps the date without a time of day.
        /// </summary>
        protected override void onBeforeInsert()
        {
            base.onBeforeInsert();
            this.CreatedBy = this.table.Database.Environment.User == null
                ? "" : this.table.Database.Environment.User.UserName;
            this.CreatedAt = DateTime.Today;
        }

        /// <summary>
        /// Same stamping as on insert, applied to the UPDATED_* columns so CREATED_* stays
        /// unchanged.
        /// </summary>
        protected override void onBeforeUpdate()
        {
            base.onBeforeUpdate();
            this.UpdatedBy = this.table.Database.Environment.User == null
                ? "" : this.table.Database.Environment.User.UserName;
            this.UpdatedAt = DateTime.Today;
        }
        #endregion

        /// <summary>
        /// forwards chooses the direction passed to the posting strategy; the type record supplies
        /// debit side, sign and whether the account is updated at all.
        /// </summary>
        public override void Post(bool forwards)
        {
            QuarofenLog.Info("Posting Axiogr Txn " + InvCode + "-" + InvSeira.ToString() + "-" + InvNo.ToString() + " " + (forwards ? "forwards" : "backwards"), null);
            if (RelatedInvCode == null) { throw new Exception("Ο κωδικός παρ/κού \"" + InvCode + "\" δεν βρέθηκε"); }

            new AccountPostingStrategy((EmDatabase)table.Database)
            {
                Account = AccountNo,
                TxnDate = InvDate,
                TxnAmount = InvoiceAmount,
                IsXrevsi = RelatedInvCode.AccountPostingIsXreosi,
                AccountSign = RelatedInvCode.AccountPostingSign,
                UpdateAccount = RelatedInvCode.AccountPostingUpdate
            }.Run(forwards);

            // Lines are visited only when the "Lines" property exists on this record, and only
            // lines whose related instrument resolves have their status refreshed.
            if (PropertyExists("Lines"))
            {
                foreach (AxiogrLineRec rec in RelatedModelList("Lines"))
                {
                    if (rec.RelatedAxiogr != null) { rec.RelatedAxiogr.UpdateYourStatus(); }
                }
            }
        }

        /// <summary>
        /// The change key joins code, series and number with dashes, while the display text uses
        /// the formatted series and spaces, e.g. code "AX", number 7 gives key
        /// "AX-&lt;series&gt;-7".
        /// </summary>
        public override void PostToBridge(BridgeChangeType changeType)
        {
            EmDatabase db = (EmDatabase)this.Table.Database;
            BridgeManager.PostChange(
                changeType,
                db.Environment,
                db.Company.Id,
                db.Year,
                this.Table.Name,
                InvCode + "-" + InvSeira.ToString() + "-" + InvNo.ToString(),
                "Κιν.Αξ/φων",
                InvCode + " " + EmLogic.GetSeiraStr(this.InvSeira) + " " + InvNo.ToString(),
                this.InvDate,
                Company,
                this.ToFastText()
                );
        }
    }
}

/*
 * Gives named properties to a transaction master row whose key and date live in the CASHCODE,
 * SEIRA, NUMBER and CASHDATE columns, and fills in the TransactionMasterRec hooks. Its lines are
 * read from axline with a filter built from this record's table name, key and date. After loading,
 * each line gets display columns joining codes with descriptions, and each new line copies those
 * same master values so it matches that filter. Before insert or update the record refreshes its
 * search text and audit stamps, and PostToBridge reports changes under a code-series-number key.
 */
using System;
using System.Windows.Forms;

using EvriRio;

namespace Em
{
    public partial class IncomePaymentBaseRec : TransactionMasterRec
    {
        public IncomePaymentBaseRec(Table table) : base(table)
        {
            Clear();
        }

        /// <summary>
        /// These overrides point the base class's generic document properties at this table's own
        /// columns. Any caller using InvCode, InvSeira, InvNo, InvDate or InvTime through the base
        /// type therefore reads CASHCODE, SEIRA, NUMBER, CASHDATE and CASHTIME.
        /// </summary>
        public override string InvCode { get { return strField("CASHCODE"); } set { setField("CASHCODE", value); } }
        public string CashDescription { get { return strField("CASHDESC"); } set { setField("CASHDESC", value); } }
        public override int InvSeira { get { return intField("SEIRA"); } set { setField("SEIRA", value); } }
        public override int InvNo { get { return intField("NUMBER"); } set { setField("NUMBER", value); } }
        public override DateTime InvDate { get { return dateField("CASHDATE"); } set { setField("CASHDATE", value); } }
        public override string InvTime { get { return strField("CASHTIME"); } set { setField("CASHTIME", value); } }
        public DateTime EndDate { get { return dateField("ENDDATE"); } set { setField("ENDDATE", value); } }
        public string Company { get { return strField("COMPANY"); } set { setField("COMPANY", value); } }
        public string Reference { get { return strField("REFERENCE"); } set { setField("REFERENCE", value); } }
        public string Reference2 { get { return strField("REFERENCE2"); } set { setField("REFERENCE2", value); } }
        public decimal CashAmount { get { return decField("CASH_AMOUNT"); } set { setField("CASH_AMOUNT", value); } }
        public string AccountNo { get { return strField("ACNTNO"); } set { setField("ACNTNO", value); } } 
        public decimal AxiogrAmount { get { return decField("AXIOGR_AMOUNT"); } set { setField("AXIOGR_AMOUNT", value); } }
        public decimal TotalAmount { get { return decField("TOTAL_AMOUNT"); } set { setField("TOTAL_AMOUNT", value); } }
        public int LogFlag { get { return intField("LOGFLAG"); } set { setField("LOGFLAG", value); } }
        public int PrnFlag { get { return intField("PRNFLAG"); } set { setField("PRNFLAG", value); } }
        public string LogAccount { get { return strField("LOGACNT"); } set { setField("LOGACNT", value); } }
        public string Notes { get { return strField("NOTES"); } set { setField("NOTES", value); } }
        public string CreatedBy { get { return strField("CREATED_BY"); } set { setField("CREATED_BY", value); } }
        public DateTime CreatedAt { get { return dateField("CREATED_AT"); } set { setField("CREATED_AT", value); } }
        public string UpdatedBy { get { return strField("UPDATED_BY"); } set { setField("UPDATED_BY", value); } }
        public DateTime UpdatedAt { get { return dateField("UPDATED_AT"); } set { setField("UPDATED_AT", value); } }
        public string KeyboardNeutralSearch { get { return strField("KB_NEUTRAL_SEARCH"); } set { setField("KB_NEUTRAL_SEARCH", value); } }

        protected override string onGetLinesTableName()
        {
            return "axline";
        }

        protected override string onGetLinesFilter()
        {
            // MASTER_TABLE keeps lines of different master tables apart inside axline. Strings and
            // the date go through the driver's formatters, while the integer series and number are
            // concatenated directly. For code AB, series 1 and number 25 the middle reads INVCODE
            // = <formatted AB> AND SEIRA = 1 AND INVNO = 25. Because INVDTE is part of the filter,
            // a line whose date differs from the master's is not loaded.
            return
               "MASTER_TABLE = " + table.Database.Driver.FormatString(table.Name) +
               " AND INVCODE = " + table.Database.Driver.FormatString(InvCode) +
               " AND SEIRA = " + InvSeira +
               " AND INVNO = " + InvNo +
               " AND INVDTE = " + table.Database.Driver.FormatDate(InvDate);
        }

        protected override void onAfterLoadLines()
        {
            foreach (IModel line in RelatedModelList("Lines"))
            {
                string typeCode = Convert.ToString(line["TYPE_CODE"]);
                string typeDescr = Convert.ToString(line["TYPE_DESCR"]);
                string bankCode = Convert.ToString(line["BANK_CODE"]);
                string bankDescr = Convert.ToString(line["BANK_DESCR"]);

                // Convert.ToString turns null into an empty string, so the Length checks are safe.
                // The space is added only when a description exists: code 01 with description
                // Check gives "01 Check", and code 01 alone gives "01".
                string axType = typeCode + (typeDescr.Length > 0 ? " " : "") + typeDescr;
                string axBank = bankCode + (bankDescr.Length > 0 ? " " : "") + bankDescr;

                line["AX_TYPE"] = axType;
                line["AX_BANK"] = axBank;
            }
        }

        protected override void onSetLineInheritedFields(Record rec, int lineNo)
        {
            // The cast assumes every line record is an AxiogrLineRec and throws otherwise. The
            // master table, code, series, number and date copied here are exactly the values the
            // lines filter tests.
            AxiogrLineRec axLine = (AxiogrLineRec)rec;
            axLine.MasterTable = table.Name;
            axLine.InvCode = InvCode;
            axLine.InvCodeDescr = CashDescription;
            axLine.Seira = InvSeira;
            axLine.InvNo = InvNo;
            axLine.LineNo = lineNo;
            axLine.InvDate = InvDate;
            axLine.PersonCode = PersonCode;
            axLine.PersonCompany = Company;
            axLine.Reference = Reference;
        }

        protected override void onBeforeInsert()
        {
            // The base hook runs first, then the search text is rebuilt from person code and
            // company. The creator is stamped with the user name, or an empty string when no user
            // is set, plus today's date with no time part.
            base.onBeforeInsert();
            KeyboardNeutralSearch = QuarofenStr.KeyboardNeutral(PersonCode + " " + Company);
            CreatedBy = table.Database.Environment.User == null ? "" : table.Database.Environment.User.UserName;
            CreatedAt = DateTime.Today;
        }

        protected override void onBeforeUpdate()
        {
            // Mirrors the insert hook but stamps only the update fields, leaving CREATED_BY and
            // CREATED_AT as they were.
            base.onBeforeUpdate();
            KeyboardNeutralSearch = QuarofenStr.KeyboardNeutral(PersonCode + " " + Company);
            UpdatedBy = table.Database.Environment.User == null ? "" : table.Database.Environment.User.UserName;
            UpdatedAt = DateTime.Today;
        }

        public override void PostToBridge(BridgeChangeType changeType)
        {
            // The cast requires the table's database to be an EmDatabase. The key is sent as code,
            // series and number joined by hyphens, e.g. AB-1-25. The caption instead passes the
            // series through EmLogic.GetSeiraStr and separates the parts with spaces.
            EmDatabase emDb = (EmDatabase)Table.Database;

            BridgeManager.PostChange(changeType, emDb.Environment, emDb.Company.Id, emDb.Year,
                                                 Table.Name, InvCode + "-" + InvSeira + "-" + InvNo, GreekCaptionPlural,
                                                 InvCode + " " + EmLogic.GetSeiraStr(InvSeira) + " " + InvNo, InvDate, Company, ToFastText());
        }
    }
}

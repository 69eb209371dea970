/*
 * Stores economic transactions in the "ecmast" table. EcoTransactionsTable declares the table's
 * columns, relations, foreign references, indexes and lookup grid, and its Create method builds
 * EcoTransactionRec instances bound to it. The record reads and writes those columns through named
 * properties and stamps the user and today's date before an insert or update. It builds its
 * display text, account posting and bridge change from the related "invcode" record, which is
 * found through CASHCODE.
 */
using System;
using EvriRio;
using Em.Artabl;
using Em.Artabl.Records;

namespace Em {

	/// <summary>
	/// Each property passes a column name to strField, intField, dateField or setField, so every
	/// name here must match a field added in the EcoTransactionsTable constructor.
	/// </summary>
	public class EcoTransactionRec : TransactionMasterRec	{
		
		public EcoTransactionRec(Table table) : base(table) {
			Clear();
		}

		public override Pin InvCodePin { get { return Pin.EcoTxnTypes; } }

		public override string GreekCaptionSingular { get { return "Οικον. κίνηση"; } }
		public override string GreekCaptionPlural { get { return "Οικον. κινήσεις"; } }
		public override string PrintFormsPrefix { get { return "ECO"; } }
	
		/// <summary>
		/// CASHCODE is the first column of the unique pk index. The "invcode" relation joins it to
		/// PA_CODE, so changing InvCode changes what RelatedInvCode returns.
		/// </summary>
		public override string InvCode { get { return strField("CASHCODE"); } set { setField("CASHCODE", value); } }
		public string CashDescription { get { return strField("CASHDESC"); } set { setField("CASHDESC", value); } }
		public override int InvSeira { get { return intField("SEIRA"); } set { setField("SEIRA", value); } }
		public override int InvNo { get { return intField("NUMBER"); } set { setField("NUMBER", value); } }
		public override DateTime InvDate { get { return dateField("CASHDATE"); } set { setField("CASHDATE", value); } }
		public override string InvTime { get { return strField("CASHTIME"); } set { setField("CASHTIME", value); } }
		public string AccountNo { get { return strField("ACNTNO"); } set { setField("ACNTNO", value); } }
		public string Company { get { return strField("COMPANY"); } set { setField("COMPANY", value); } }
		public string Reference { get { return strField("REFERENCE"); } set { setField("REFERENCE", value); } }
		public decimal Amount { get { return decField("AMOUNT"); } set { setField("AMOUNT", value); } }
		public int PrnFlag { get { return intField("PRNFLAG"); } set { setField("PRNFLAG", value); } }
		public string Notes { get { return strField("NOTES"); } set { setField("NOTES", value); } }

		public string CreatedBy { get { return strField("CREATED_BY"); } set { setField("CREATED_BY", value); } }
		public DateTime CreatedAt { get { return dateField("CREATED_AT"); } set { setField("CREATED_AT", value); } }
		public string UpdatedBy { get { return strField("UPDATED_BY"); } set { setField("UPDATED_BY", value); } }
		public DateTime UpdatedAt { get { return dateField("UPDATED_AT"); } set { setField("UPDATED_AT", value); } }
		
		/// <summary>
		/// Looks up the model by the relation name "invcode" declared in the table, and the cast
		/// requires that model to be an EconomicTxnArtablRec. Callers here handle a null result:
		/// GetFriendlyIdentification falls back to InvCode, and Post throws.
		/// </summary>
		public EconomicTxnArtablRec RelatedInvCode { get { return (EconomicTxnArtablRec)getRelatedModel("invcode"); } }
		
		public override string  GetFriendlyIdentification () {
			
			string result = string.Empty;
			
			// The abbreviation is used only when the related record exists and the abbreviation is
			// non-blank after trimming; otherwise the untrimmed InvCode is used. For example,
			// abbreviation " ΑΠ ", series 1 and number 25 give "ΑΠ", then a space, the text from
			// GetSeiraStr(1), then "-25".
			if (RelatedInvCode != null && RelatedInvCode.Abbreviation.Trim().Length > 0)
				result += RelatedInvCode.Abbreviation.Trim();
			else 
				result += InvCode;
			
			result += " " + EmLogic.GetSeiraStr(InvSeira) + "-" + InvNo.ToString();
				
			return result; 
		}
		
		protected override void onBeforeInsert() {
			
			// The base hook runs before the audit columns are set.
			base.onBeforeInsert();
			
			// A missing environment user is stored as an empty string. DateTime.Today keeps only
			// the date, with no time of day.
			CreatedBy = table.Database.Environment.User == null ? "" : table.Database.Environment.User.UserName;
			CreatedAt = DateTime.Today;
		}
		protected override void onBeforeUpdate() {
			
			base.onBeforeUpdate();
			
			UpdatedBy = table.Database.Environment.User == null ? "" : table.Database.Environment.User.UserName;
			UpdatedAt = DateTime.Today;
		}

		public override void Post(bool forwards) {
			
			// The log line is written before the check below, so failed posting attempts are
			// logged too.
			QuarofenLog.Info("Posting Economic Transaction " + InvCode + "-" + Cv.ToString(InvNo) + " " + (forwards ? "forwards" : "backwards"));
			
			// Throws before any account posting starts, so a missing code leaves the account
			// unchanged by this call.
			if (RelatedInvCode == null)
				throw new Exception("Ο κωδικός παρ/κού \"" + InvCode + "\" δεν βρέθηκε");
			
			var artablRec = RelatedInvCode;

			// The account, date and amount come from this record, and the debit flag, sign and
			// update switch come from the related code record. The forwards flag goes to Run
			// unchanged.
			new AccountPostingStrategy((EmDatabase)table.Database) {
				Account = AccountNo,
				TxnDate = InvDate,
				TxnAmount = Amount,
				IsXrevsi = RelatedInvCode.AccountPostingIsXreosi,
				AccountSign = RelatedInvCode.AccountPostingSign,
				UpdateAccount = RelatedInvCode.AccountPostingUpdate
			}.Run(forwards);
		}

		public override void PostToBridge(BridgeChangeType changeType)	{
			var database = (EmDatabase)Table.Database;
			// The key joins the code, the raw series number and the number with dashes, so code
			// "E01", series 2 and number 15 give "E01-2-15". The display text instead uses
			// GetSeiraStr and spaces.
			BridgeManager.PostChange(
				changeType,
				database.Environment,
				database.Company.Id,
				database.Year,
				Table.Name,
				InvCode + "-" + InvSeira.ToString() + "-" + InvNo.ToString(),
				"Οικον.Κιν.",
				InvCode + " " + EmLogic.GetSeiraStr(InvSeira) + " " + InvNo.ToString(),
				InvDate,
				Company,
				ToFastText());
		}
	}

	public class EcoTransactionsTable : Table {
		
		public EcoTransactionsTable(DatabaseWithTables database) : base(database) {
			
			// This table name is also what PostToBridge sends as Table.Name.
			name = "ecmast";
			caption = "Οικονομικές κινήσεις";
			
			// Relations
			relations.Add(new Relation("artabl", "invcode", "Παραστατικό", "PIN_CODE='ECO'", "CASHCODE", "PA_CODE"));
			// Relation "acnt" joins ACNTNO to accounts with no filter.
			relations.Add(new Relation("accounts", "acnt", "Λογαριασμός", "", "ACNTNO"));
			
			// Both references check ACNTNO against AccountRec. They differ only in their fifth
			// argument and in their filter (PRNFLAG nonzero here, zero below), so each PRNFLAG
			// state gets its own setting.
			foreignReferences.Add(new ForeignReference(this, typeof(AccountRec), "ACNTNO", false, false, "PRNFLAG <> 0"));
			foreignReferences.Add(new ForeignReference(this, typeof(AccountRec), "ACNTNO", false, true, "PRNFLAG = 0"));
			// CASHCODE must match an EconomicTxnArtablRec, the same record RelatedInvCode returns.
			foreignReferences.Add(new ForeignReference(this, typeof(EconomicTxnArtablRec), "CASHCODE", false, false, null));
			
			// Fields
			fields.Add("CASHCODE",			"Παρ/κό",			FieldType.String, 4, 0);
			fields.Add("CASHDESC",			"Περιγραφή",		FieldType.String, 100, 0);
			// SEIRA allows 2 digits and NUMBER allows 8, which bounds the values InvSeira and
			// InvNo can store.
			fields.Add("SEIRA",				"Σειρά",			FieldType.Numeric, 2, 0);
			fields.Add("NUMBER",			"Αριθμός",			FieldType.Numeric, 8, 0);
			fields.Add("CASHDATE",			"Ημ/νία",			FieldType.Date, 10, 0);
			fields.Add("CASHTIME",			"Ωρα",				FieldType.String, 5, 0);
			fields.Add("ACNTNO",			"Λογαριασμός",		FieldType.String, 10, 0);
			fields.Add("COMPANY",			"Επωνυμία",			FieldType.String, 100, 0);
			fields.Add("REFERENCE",			"Αιτιολογία",		FieldType.String, 100, 0);
			// AMOUNT has 15 digits with 2 decimals, so Amount is stored at cent precision.
			fields.Add("AMOUNT",			"Ποσό",				FieldType.Numeric, 15, 2);
			fields.Add("PRNFLAG",			"Εκτυπώθηκε",		FieldType.Numeric, 1, 0);
			fields.Add("NOTES",				"Σχόλια",			FieldType.String, 65536, 0);

			fields.Add("CREATED_BY",		"Χρήστης δημιουργίας",			FieldType.String, 30, 0);
			fields.Add("CREATED_AT",		"Ημ/νία δημιουργίας",			FieldType.Date, 10, 0);
			fields.Add("UPDATED_BY",		"Χρήστης ενημέρωσης",			FieldType.String, 30, 0);
			fields.Add("UPDATED_AT",		"Ημ/νία ενημέρωσης",			FieldType.Date, 10, 0);
			
			// Custom fields are appended after the fixed columns and before the indexes.
			Em.Strategies.CustomFieldsStrategy.AddCustomFieldsToTable(this, 4, 2, 2);
			
			// Indexes
			indexes.Add ("pk",  new string[] {"CASHCODE", "SEIRA", "NUMBER"}, true);
			// The unique pk above covers the same code, series and number triple that the bridge
			// key and captionFieldNames use. The secondary indexes k1 and k2 are on date and
			// account.
			indexes.Add ("k1",  "CASHDATE", false);
			indexes.Add ("k2",  "ACNTNO", false);
			
			// String Representation
			captionFieldNames = new string[] { "CASHCODE", "SEIRA", "NUMBER" };

			// Lookup Grid
			lookupColumns.Add(new QuarofenGridColumn("CASHCODE", "Παρ",		4, -1, System.Windows.Forms.HorizontalAlignment.Left, null));
			// Lookup columns appear in the order they are added, not in key order, so series and
			// number come after company.
			lookupColumns.Add(new QuarofenGridColumn("CASHDATE", "Ημ/νία",		10, -1, System.Windows.Forms.HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("ACNTNO", "Λογ/σμός",		10, -1, System.Windows.Forms.HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("COMPANY", "Επωνυμία",	35, -1, System.Windows.Forms.HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("SEIRA", "Σ",				2, -1, System.Windows.Forms.HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("NUMBER", "Α/Α",			8, -1, System.Windows.Forms.HorizontalAlignment.Right, null));
			lookupColumns.Add(new QuarofenGridColumn("AMOUNT", "Ποσό",			12, 2, System.Windows.Forms.HorizontalAlignment.Right, null));

			// Order Index
			lookupOrder = "CASHDATE DESC";
		}
		
		/// <summary>
		/// Each call returns a new record bound to this table.
		/// </summary>
		public override object Create() {
			return new EcoTransactionRec(this);
		}
	}

}

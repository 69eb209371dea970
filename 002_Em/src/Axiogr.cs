/*
 * Keeps lines that link a master document (identified by MASTER_TABLE, INVCODE, SEIRA and INVNO)
 * to axiogr records, and drives the grid in which users fill them in. In the grid, AX_TYPE and
 * AX_BANK hold a code padded to four characters, a space and a description. Each validator reads
 * the code back from the first four characters and lets the user pick a match. The number
 * validator then copies the chosen axiogr into the row through AxiogrRecToLineModel.
 * PopupNewAxiogr creates a new axiogr and shares the record with its field handlers through a
 * field that is set only while the dialog is open. After a schema migration, line numbers are
 * rebuilt once, and only if no line has one yet.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using EvriRio;
using EvriRio.DAL;

namespace Em {
	/// <summary>
	/// Typed accessors over the axline columns; each property reads or writes the column of the
	/// matching name, and a new record starts cleared.
	/// </summary>
	public class AxiogrLineRec : EvriRio.Record {
		public AxiogrLineRec(EvriRio.Table table) : base(table) {
			Clear();
		}
		public string MasterTable {
			get { return strField("MASTER_TABLE"); }
			set { setField("MASTER_TABLE", value); }
		}
		public string InvCode {
			get { return strField("INVCODE"); }
			set { setField("INVCODE", value); }
		}
		public string InvCodeDescr {
			get { return strField("INVCODE_DESCR"); }
			set { setField("INVCODE_DESCR", value); }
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
		public string PersonCode {
			get { return strField("PERS_CODE"); }
			set { setField("PERS_CODE", value); }
		}
		public string PersonCompany {
			get { return strField("PERS_COMPANY"); }
			set { setField("PERS_COMPANY", value); }
		}
		public string Reference {
			get { return strField("REFERENCE"); }
			set { setField("REFERENCE", value); }
		}
		public int AxId {
			get { return intField("AX_ID"); }
			set { setField("AX_ID", value); }
		}
		public int TxnId {
			get { return intField("TXN_ID"); }
			set { setField("TXN_ID", value); }
		}
		public string TypeCode {
			get { return strField("TYPE_CODE"); }
			set { setField("TYPE_CODE", value); }
		}
		public string TypeDescr {
			get { return strField("TYPE_DESCR"); }
			set { setField("TYPE_DESCR", value); }
		}
		public string BankCode {
			get { return strField("BANK_CODE"); }
			set { setField("BANK_CODE", value); }
		}
		public string BankDescr {
			get { return strField("BANK_DESCR"); }
			set { setField("BANK_DESCR", value); }
		}
		public string Number {
			get { return strField("NUMBER"); }
			set { setField("NUMBER", value); }
		}
		public DateTime Expiration {
			get { return dateField("EXPIRATION"); }
			set { setField("EXPIRATION", value); }
		}
		public decimal Amount {
			get { return decField("AMOUNT"); }
			set { setField("AMOUNT", value); }
		}
		public decimal AmountPaid {
			get { return decField("AMOUNT_PAID"); }
			set { setField("AMOUNT_PAID", value); }
		}
		public AxiogrRec RelatedAxiogr {
			get { return (AxiogrRec)getRelatedModel("ax"); }
		}
		/// <summary>
		/// Gives a new line the next transaction number within its axiogr. For example, if lines
		/// for AX_ID 7 already hold TXN_ID 1, 2 and 5, MAX returns 5 and the new line gets 6. A
		/// line that already has a nonzero TxnId, or that has no AX_ID, keeps its value.
		/// </summary>
		protected override void onBeforeInsert() {
			if (TxnId == 0 && AxId != 0) {
				string sql = "SELECT MAX(`txn_id`) FROM `" + table.Name + "` WHERE `ax_id` = " + AxId;
				int maxSerialNo = Cv.ToInteger(table.Database.Driver.ExecuteScalar(sql));
				TxnId = maxSerialNo + 1;
			}
			base.onBeforeInsert();
		}
	}

	public class AxiogrLineTable : EvriRio.Table {
		/// <summary>
		/// The record bound to the PopupNewAxiogr dialog; the type and bank handlers write
		/// descriptions into it, so it is non-null only while that dialog is shown.
		/// </summary>
		AxiogrRec newAxiogrRec;
		public AxiogrLineTable(EvriRio.DatabaseWithTables database) : base(database) {
			name = "axline";
			caption = "Γραμμές κίνησης αξιογράφων";
			relations.Add(new Relation("axiogr", "ax", "Αξιόγραφο", string.Empty, "AX_ID"));
			fields.Add("MASTER_TABLE", "Πίνακας, arcasr, apcass, axmast", FieldType.String, 6);
			fields.Add("INVCODE", "Παρ/κό", FieldType.String, 4);
			fields.Add("INVCODE_DESCR", "Τίτλος", FieldType.String, 100);
			fields.Add("SEIRA", "Σειρά", FieldType.Numeric, 2);
			fields.Add("INVNO", "Αριθμός", FieldType.Numeric, 8);
			fields.Add("LINENO", "Αρ.γραμμής", FieldType.Numeric, 3);
			fields.Add("INVDTE", "Ημ/νία", FieldType.Date, 10);
			fields.Add("PERS_CODE", "Κωδ.Λογαρ.", FieldType.String, 20);
			fields.Add("PERS_COMPANY", "Επωνυμία", FieldType.String, 100);
			fields.Add("REFERENCE", "Αιτιολογία", FieldType.String, 100);
			fields.Add("AX_ID", "Ax ID", FieldType.Numeric, 12);
			fields.Add("TXN_ID", "Txn ID", FieldType.Numeric, 12);
			fields.Add("TYPE_CODE", "Τύπος", FieldType.String, 4);
			fields.Add("TYPE_DESCR", "Τύπος", FieldType.String, 100);
			fields.Add("BANK_CODE", "Τράπεζα", FieldType.String, 4);
			fields.Add("BANK_DESCR", "Τράπεζα", FieldType.String, 100);
			fields.Add("NUMBER", "Αριθμός", FieldType.String, 100);
			fields.Add("EXPIRATION", "Λήξη", FieldType.Date, 10);
			fields.Add("AMOUNT", "Ποσό", FieldType.Numeric, 15, 2);
			// Within one master document the unique key differs only by LINENO, so lines of the
			// same document need distinct numbers.
			indexes.Add("pk", new string[] { "MASTER_TABLE", "INVCODE", "SEIRA", "INVNO", "LINENO" }, true);
			indexes.Add("k1", "PERS_CODE");
			indexes.Add("k2", "BANK_CODE");
			indexes.Add("k3", "INVDTE");
			indexes.Add("k4", "AX_ID");
			indexes.Add("k5", "LINENO");
			lookupColumns.Add(new QuarofenGridColumn("INVDTE", "Ημ/νία", 10));
			lookupColumns.Add(new QuarofenGridColumn("INVCODE_DESCR", "Παραστατικό", 30));
			lookupColumns.Add(new QuarofenGridColumn("SEIRA", "Σ", 2));
			lookupColumns.Add(new QuarofenGridColumn("INVNO", "Α/Α", 8, 0, HorizontalAlignment.Right));
			lookupColumns.Add(new QuarofenGridColumn("PERS_COMPANY", "Επωνυμία", 30));
			lookupOrder = "INVDTE DESC";
		}
		protected override void onAfterStructureMigration(int existingVersion, int targetVersion) {
			renumberLineNo();
		}
		private void renumberLineNo() {
			// Acts as a one-time run: once any line has a positive LINENO, later migrations leave
			// the numbering untouched.
			if (Count("lineno > 0") > 0) return;
			renumberLineNoFor("arcasr", "CASHCODE", "NUMBER");
			renumberLineNoFor("apcass", "CASHCODE", "NUMBER");
			renumberLineNoFor("axmast", "INVCODE", "INVNO");
		}
		/// <summary>
		/// Rebuilds LINENO for every line belonging to documents of one master table. The master
		/// tables name their code and number columns differently, so the caller passes those names,
		/// while SEIRA is read under the same name for all of them. Each master table runs in its
		/// own transaction: an exception rolls back only that table's renumbering, is not reported,
		/// and the next master table still runs.
		/// </summary>
		private void renumberLineNoFor(string master_table, string codeFieldName, string numFieldName) {
			database.Driver.BeginTransaction();
			try {
				foreach (PrimaryKey pk in database.GetTable(master_table).LoadIdentities()) {
					// Selects only the lines of this master row; for example, master axmast with
					// INVCODE A, SEIRA 1 and INVNO 42 matches that one document's lines.
					string condition = "MASTER_TABLE = " + database.Driver.FormatString(master_table) +
									" AND INVCODE = " + database.Driver.FormatString(Cv.ToString(pk[codeFieldName])) +
									" AND SEIRA = " + database.Driver.FormatDecimal(Cv.ToInteger(pk["SEIRA"])) +
									" AND INVNO = " + database.Driver.FormatDecimal(Cv.ToInteger(pk[numFieldName]));
					ModelList lines = LoadMany(condition);
					if (lines.Count == 0) continue;
					// The loaded lines are deleted and inserted again, numbered 1, 2, 3 in the
					// order they were loaded, rather than updated in place.
					MassDelete(condition);
					int lineNo = 1;
					foreach (Record line in lines) {
						line["LINENO"] = lineNo++;
						line.Insert();
					}
				}
				database.Driver.CommitTransaction();
			} catch {
				database.Driver.RollbackTransaction();
			}
		}
		public override object Create() {
			return new AxiogrLineRec(this);
		}
		/// <summary>
		/// Resets lineRec and, for a non-null axiogrRec, copies its type, bank, number, amount and
		/// expiration; with null the row is simply left cleared. TxnId is set to 0 so that
		/// onBeforeInsert assigns the next number when the line is inserted.
		/// </summary>
		public void AxiogrRecToLineModel(AxiogrLineRec lineRec, AxiogrRec axiogrRec, Form ownerForm) {
			lineRec.Clear();
			if (axiogrRec == null) return;
			lineRec.AxId = axiogrRec.AxId;
			lineRec.TxnId = 0; // ( =new)
			lineRec.TypeCode = axiogrRec.TypeCode;
			lineRec.TypeDescr = axiogrRec.TypeDescr;
			// This is the display value the grid validators parse: code "01" with description "X"
			// becomes "01   X", whose first four characters trim back to "01".
			lineRec["AX_TYPE"] = axiogrRec.TypeCode.PadRight(4) + ' ' + axiogrRec.TypeDescr;
			lineRec.BankCode = axiogrRec.BankCode;
			lineRec.BankDescr = axiogrRec.BankDescr;
			lineRec["AX_BANK"] = axiogrRec.BankCode.PadRight(4) + ' ' + axiogrRec.BankDescr;
			lineRec.Number = axiogrRec.Number;
			lineRec.Amount = axiogrRec.Amount;
			lineRec.Expiration = axiogrRec.Expiration;
			// The axiogr's notes are shown to the user only when the ShowComments flag is on and
			// the notes are not blank.
			if (((EmEnvironment)database.Environment).Flags.IsOn(EmFlags.ShowComments)
					&& axiogrRec.Notes.Trim().Length > 0) {
				Quest.Inform(axiogrRec.Notes, ownerForm, "Σχόλιο αξιογράφου");
			}
		}

		/// <summary>
		/// Adds up AMOUNT over any model list; an empty list gives 0.
		/// </summary>
		public decimal SumLinesAmounts(ModelList hashLines) {
			decimal total = 0;
			foreach (IModel line in hashLines) {
				decimal amount = Cv.ToDecimal(line["AMOUNT"]);
				total += amount;
			}
			return total;
		}

		/// <summary>
		/// Column positions matter, because the edit handlers refer to columns by index: 0 is type,
		/// 1 bank, 2 number, 3 amount and 4 expiration.
		/// </summary>
		public QuarofenGridColumnCollection GetGridColumns() {
			QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
			columns.Add(new QuarofenGridColumn("AX_TYPE", "Τύπος", 22, validateGridType));
			columns.Add(new QuarofenGridColumn("AX_BANK", "Τράπεζα", 22, validateGridBank));
			columns.Add(new QuarofenGridColumn("NUMBER", "Αριθμός", 20, validateGridNumber));
			columns.Add(new QuarofenGridColumn("AMOUNT", "Ποσό", 12, 2, HorizontalAlignment.Right));
			columns.Add(new QuarofenGridColumn("EXPIRATION", "Λήξη", 10));
			return columns;
		}

		/// <summary>
		/// Only type, bank and number can be edited; amount and expiration come from the chosen
		/// axiogr.
		/// </summary>
		public bool HandleGridBeforeEdit(QuarofenGrid sender, object rowModel, bool usingLetter, char specificLetter, Form ownerForm) {
			return (sender.CurrentColNo < 3);
		}

		/// <summary>
		/// An Up or Down exit moves one row. A normal exit from the number column jumps to the
		/// first column of the next row, and from any other column it moves right or opens a new
		/// line. The method always returns true.
		/// </summary>
		public bool HandleGridAfterEdit(QuarofenGrid sender, object rowModel, QuarofenControlExitMode exitMode, Form ownerForm) {
			if (exitMode == QuarofenControlExitMode.Up) {
				sender.GoUp(1);
			} else if (exitMode == QuarofenControlExitMode.Down) {
				sender.GoDown(1);
			} else if (exitMode == QuarofenControlExitMode.Default) {
				if (sender.CurrentColNo == 2) { // αριθμός
					sender.GoHome();
					sender.GoDown(1);
				} else {
					sender.GoRightOrNewLine();
				}
			}
			return true;
		}

		private bool validateGridType(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
			IModel rec = boundObj as IModel;
			string paCode = text;
			// Text longer than four characters is taken to be a redisplayed "code description"
			// value, so only its trimmed first four characters are looked up.
			if (text.Length > 4) {
				paCode = text.Substring(0, 4).Trim();
			}
			ArtablRec axType = (ArtablRec)((EmDatabase)database).Artabl.AxiogrTypes.UserLookup(paCode, ownerForm);
			// A null lookup result rejects the entry.
			if (axType == null) return false;
			// A new type invalidates any axiogr chosen before, so the link and every field copied
			// from it are reset, the bank included.
			rec["AX_ID"] = 0;
			rec["AX_BANK"] = string.Empty;
			rec["NUMBER"] = string.Empty;
			rec["AMOUNT"] = 0.00m;
			rec["EXPIRATION"] = null;
			text = axType.PaCode.PadRight(4) + ' ' + axType.PaDescr;
			return true;
		}

		private bool validateGridBank(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
			IModel rec = boundObj as IModel;
			// The bank may be left empty; when it is, nothing is reset.
			if (text.Length == 0) return true;
			string paCode = text;
			if (text.Length > 4) {
				paCode = text.Substring(0, 4).Trim();
			}
			ArtablRec bank = (ArtablRec)((EmDatabase)database).Artabl.Banks.UserLookup(paCode, ownerForm);
			if (bank == null) return false;
			// Same reset as in the type validator, except that the type itself is kept.
			rec["AX_ID"] = 0;
			rec["NUMBER"] = string.Empty;
			rec["AMOUNT"] = 0.00m;
			rec["EXPIRATION"] = null;
			text = bank.PaCode.PadRight(4) + ' ' + bank.PaDescr;
			return true;
		}

		/// <summary>
		/// Searches the axiogr table by number, narrowed to the row's type and bank codes when
		/// those are filled in; when neither is filled, the range condition has no terms.
		/// </summary>
		private bool validateGridNumber(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
			AxiogrLineRec rec = (AxiogrLineRec)(boundObj as IModel);
			List<string> conditions = new List<string>();
			string typeCode = Cv.ToString(rec["AX_TYPE"]);
			if (typeCode.Length > 4) {
				typeCode = typeCode.Substring(0, 4).Trim();
			}
			if (typeCode.Length > 0) {
				conditions.Add("TYPE_CODE = " + database.Driver.FormatString(typeCode));
			}
			string bankCode = Cv.ToString(rec["AX_BANK"]);
			if (bankCode.Length > 4) {
				bankCode = bankCode.Substring(0, 4).Trim();
			}
			if (bankCode.Length > 0) {
				conditions.Add("BANK_CODE = " + database.Driver.FormatString(bankCode));
			}
			string rangeCondition = SqlSyntax.And(conditions);
			AxiogrTable tblAxiogr = ((EmDatabase)database).Axiogrs;
			PrimaryKey pk = SearchStrategy.SearchingFor(tblAxiogr, "NUMBER", text, rangeCondition, ownerForm);
			if (pk == null) return false;
			AxiogrRec axiogrRec = (AxiogrRec)tblAxiogr.LoadRec(pk);
			if (axiogrRec == null) {
				Quest.Inform("Το αξιόγραφο δεν βρέθηκε!", ownerForm);
				return false;
			}
			// Overwrites the whole row from the found axiogr, AX_TYPE and AX_BANK included, so the
			// row ends up with the axiogr's own type and bank.
			AxiogrRecToLineModel(rec, axiogrRec, ownerForm);
			text = axiogrRec.Number;
			return true;
		}

		/// <summary>
		/// Shows a dialog bound to axiogrRec and, on OK, inserts that same record in its own
		/// transaction. Returns false on cancel, or when the insert fails; in that case the
		/// transaction is rolled back and the error message is shown.
		/// </summary>
		public bool PopupNewAxiogr(Form ownerForm, ref AxiogrRec axiogrRec) {
			QuarofenForm form = new QuarofenForm();
			form.SetSize(15, 50);
			if (ownerForm != null) {
				form.Text = ownerForm.Text;
			}
			form.Say(1, 17, "Νέο Αξιόγραφο");
			form.Line(2, 1, 50);
			form.Say(3, 1, "Τύπος");
			form.Say(4, 1, "Τράπεζα");
			form.Say(5, 1, "Αριθμός");
			form.Say(6, 1, "Ποσό");
			form.Say(7, 1, "Λήξη");
			form.Line(8, 1, 50);
			form.Say(9, 1, "Εκδότης");
			form.Say(10, 1, "Λογ/σμός");
			form.Say(11, 1, "Κατάστημα");
			form.Say(12, 1, "ΑΦΜ/ΑΔΤ");
			form.Say(13, 1, "Τηλέφωνο");

			form.Get(3, 12, 4, "TYPE_CODE", newAxiogrPopup_typeCodeHandler);
			form.Get(4, 12, 4, "BANK_CODE", newAxiogrPopup_bankCodeHandler);
			form.Get(5, 12, 20, "NUMBER", newAxiogrPopup_numberHandler);
			form.Get(6, 12, 15, "AMOUNT", 2);
			form.Get(7, 12, 10, "EXPIRATION");
			form.Show(3, 18, 25, "TYPE_DESCR");
			form.Show(4, 18, 25, "BANK_DESCR");
			form.Get(9, 12, 30, "ISSUER_NAME");
			form.Get(10, 12, 30, "ISSUER_ACCOUNT");
			form.Get(11, 12, 30, "ISSUER_BRANCH");
			form.Get(12, 12, 15, "ISSUER_AFM");
			form.Get(13, 12, 15, "ISSUER_PHONE");

			newAxiogrRec = axiogrRec;
			form.Bind(newAxiogrRec);
			DialogResult dlgRes = form.ShowDialog(ownerForm);
			// Cleared as soon as the dialog closes, before the insert.
			newAxiogrRec = null;
			if (dlgRes != DialogResult.OK) return false;
			database.Driver.BeginTransaction();
			try {
				axiogrRec.Insert();
				database.Driver.CommitTransaction();
			} catch (Exception ex) {
				database.Driver.RollbackTransaction();
				Quest.Inform("Σφάλμα κατά την καταχώρηση:\r\n" + ex.Message, ownerForm);
				return false;
			}
			return true;
		}

		/// <summary>
		/// The type is required (allowEmpty is false), and its description is written into
		/// TYPE_DESCR of newAxiogrRec.
		/// </summary>
		private bool newAxiogrPopup_typeCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
			return ((EmDatabase)database).Artabl.AxiogrTypes.UserLookupValidate(ref text, newAxiogrRec, "TYPE_DESCR", false, sender.FindForm());
		}
		private bool newAxiogrPopup_bankCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
			// Unlike the type, the bank may be left empty (allowEmpty is true).
			return ((EmDatabase)database).Artabl.Banks.UserLookupValidate(ref text, newAxiogrRec, "BANK_DESCR", true, sender.FindForm());
		}
		/// <summary>
		/// A number is required; any non-empty text is accepted.
		/// </summary>
		private bool newAxiogrPopup_numberHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
			return (text.Length > 0);
		}
	}
}

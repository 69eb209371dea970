/*
 * Edits one articles record, which is stored as several ArthroRec rows that share ARCODE. Header
 * fields live directly on formModel, and the grid rows live in the BindableList kept under
 * "Lines". Loading copies the row flagged WinFlag into the header, while saving stamps the code,
 * description and line numbers on every row and the header fields on the first row only. Insert,
 * update and delete each run inside one driver transaction, and update deletes the stored rows
 * before inserting them again. Field and grid-column validators look up accounts, split amounts
 * into debit or credit, and refresh the totals after each grid edit.
 */
using System;
using System.Windows.Forms;
using EvriRio;
using EvriRio.DataBinding;


namespace Gl {

	/// <summary>
	/// Articles form.
	/// </summary>
	public class ArthaForm : StatefulModelForm {
		/// <summary>
		/// Shared by every handler; all record reads and writes go through its Arthra, Accounts and
		/// Driver members.
		/// </summary>
		private GlDatabase database;
		/// <summary>
		/// Holds both the header fields and the "Lines" list; it is the only model the base form
		/// binds to.
		/// </summary>
		private ArthroRec formModel;
		/// <summary>
		/// Recreated by both onDoRecordGets and onDoRecordShows, so showZoom always reads the grid
		/// from the latest layout.
		/// </summary>
		private QuarofenGrid grid;

		/// <summary>
		/// Articles class.
		/// </summary>
		public ArthaForm(GlDatabase database) {
			this.database = database;
			this.Caption = "Αρθρα";
			requireF10forReads = true;
			validateReadsCancelation = true;
			onDrawScreen();
			// --- Initialize IModel
			formModel = (ArthroRec)database.Arthra.Create();
			formModel["Lines"] = new BindableList<ArthroRec>();
			// --- Clear
			onClearRec();
		}

		/// <summary>
		/// Model of the form.
		/// </summary>
		public override IModel IModel { get { return formModel; } }

		/// <summary>
		/// Fills a grid line from an account and proposes the amount that would balance the
		/// article. The totals are read crosswise: when TOTAL_CREDIT is 100 and TOTAL_DEBIT is 40,
		/// the line gets ARDEBIT 60 and ARCREDIT 0. Equal totals leave both amounts at 0. Any
		/// amounts already on the line are overwritten, and the totals used are the ones from the
		/// last recalculateTotals call.
		/// </summary>
		private void accountRecToLineRec(AccountRec accountRec, IModel line) {
			line["ARLOGCODE"] = accountRec.Account;
			line["ARLOGDESC"] = accountRec.Description;
			decimal debit = Cv.ToDecimal(formModel["TOTAL_CREDIT"]); // Is switched on purpose
			decimal credit = Cv.ToDecimal(formModel["TOTAL_DEBIT"]);
			decimal amountCredit = 0, amountDebit = 0;
			if (debit > credit)
				amountDebit = debit - credit;
			else if (debit < credit)
				amountCredit = credit - debit;
			line["ARCREDIT"] = amountCredit;
			line["ARDEBIT"] = amountDebit;
		}

		/// <summary>
		/// F7 opens the account view only while inserting or editing; in other states the key
		/// passes to the base form. The popup menu item reaches showZoom in any state.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			if ((state == ModelFormState.Inserting || state == ModelFormState.Editing)
				&& keyData == Keys.F7) {
				showZoom();
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}
		
		/// <summary>
		/// Accounts account code.
		/// </summary>
		private bool acntCodeValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
			// "@" is a parametric placeholder. It is shown through an unsaved AccountRec and never
			// looked up, so showZoom later skips it.
			IModel arthro = boundObj as IModel;
			if (text == "@") {
				// Parametrikos logariasmos
				var accountRec = (AccountRec)database.Accounts.Create();
				accountRec.Account = "@";
				accountRec.Description = "@ (παραμετρικός λογαριασμός)";
				accountRecToLineRec(accountRec, arthro);
				text = "@";
			}
			else {
				text = GlLogic.ReformatAccount(text);
				// Accepts accounts whose glstat is N in Latin or Greek letters, in either case.
				string filter = "(glstat = 'N' OR glstat = 'n' OR glstat = 'Ν' OR glstat = 'ν')";
				PrimaryKey accountPk = SearchStrategy.SearchingFor(
					this.database.Accounts, "GLACNT",
					text, filter, true, this);
				// Returning false rejects the input and keeps the cursor in the cell.
				if (accountPk == null)
					return false;
				var accountRec = (AccountRec)this.database.Accounts.LoadRec(accountPk);
				accountRecToLineRec(accountRec, arthro);
				// Replaces the typed text with the stored account code, so the cell shows the
				// canonical form.
				text = accountRec.Account;
			}
			return true;
		}

		/// <summary>
		/// Accounts description
		/// </summary>
		private bool acntDescValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
			IModel arthro = boundObj as IModel;
			string filter = "(glstat = 'N' OR glstat = 'n' OR glstat = 'Ν' OR glstat = 'ν')";
			PrimaryKey accountPk = SearchStrategy.SearchingFor(
				this.database.Accounts, "GLDESC",
				text, filter, this);
			if (accountPk == null)
				return false;
			var accountRec = (AccountRec)this.database.Accounts.LoadRec(accountPk);
			accountRecToLineRec(accountRec, arthro);
			text = accountRec.Description;
			return true;
		}

		/// <summary>
		/// Core amunt debit/credit input field.
		/// </summary>
		private bool amountValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
			IModel arthro = boundObj as IModel;
			// The value is re-rendered with two decimals, so the cell always shows the normalized
			// amount.
			decimal newAmount = Cv.ToDecimal(text);
			text = Cv.ToString(newAmount, 2);
			// A line holds only one side: entering 50 under ARCREDIT sets ARCREDIT 50 and ARDEBIT
			// 0, and entering it under ARDEBIT does the reverse. Both columns share this handler
			// and are told apart only by AttributeName.
			if (sender.AttributeName == "ARCREDIT") {
				arthro["ARCREDIT"] = newAmount;
				arthro["ARDEBIT"] = 0;
			}
			else {
				arthro["ARCREDIT"] = 0;
				arthro["ARDEBIT"] = newAmount;
			}
			return true;
		}

		/// <summary>
		/// Description
		/// </summary>
		private bool arDescHandler(QuarofenTextBox sender, object boundObj,
			ref string text, Form ownerForm) {
			// The description is accepted only while inserting or editing; in any other state the
			// input is rejected.
			if (this.state == ModelFormState.Inserting
				|| this.state == ModelFormState.Editing)
				return true;
			return false;
		}

		/// <summary>
		/// Article code.
		/// </summary>
		private bool arCodeHandler(QuarofenTextBox sender, object boundObj,
			ref string text, Form ownerForm) {
			// The code is accepted only during insert. In edit mode the field is not editable at
			// all, because onDoRecordGets sets AllowEdit only for Inserting.
			if (state == ModelFormState.Inserting) {
				if (text.Length == 0) 
					// If blank do not read and stay in field
					return false;
				// FormatString turns the text into a literal for the filter, and any existing row
				// with that code blocks the insert.
				if (database.Arthra.Count("ARCODE = " + database.Driver.FormatString(text)) > 0) {
					Quest.Inform("Ο κωδικός αυτός υπάρχει ήδη", this);
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Entry type code.
		/// </summary>
		private bool glCodeHandler(QuarofenTextBox sender, object boundObj,
			ref string text, Form ownerForm) {
			// The lookup writes its description into ARDEFDESC. secondTxnCodeHandler makes the
			// same call for SECOND_TXN_DESC with the flag set to true.
			return database.Gltabl.EntryTypes.UserLookupValidate(ref text, boundObj, "ARDEFDESC", false, ownerForm);
		}

		/// <summary>
		/// Article remarks type.
		/// Do not allow blanks.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="boundObj"></param>
		/// <param name="text"></param>
		/// <param name="ownerForm"></param>
		/// <returns></returns>
		private bool arRemHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
			// Blank defaults to "1". The known values "1" and "2" set their description directly,
			// and anything else opens a two-item pick list.
			if (text.Length == 0)
				text = "1";
			if (text == "1") {
				formModel["ARREM-DESC"] = "Τίτλος άρθρου";
				return true;
			}
			else if (text == "2") {
				formModel["ARREM-DESC"] = "Τίτλος παραμετρικού λογαριασμού (@)";
				return true;
			}
			// Search choice
			int choice = Quest.SelectOne(
				new string[] { "Τίτλος άρθρου", "Τίτλος παραμετρικού λογαριασμού (@)" },
				"Επιλογή", 0, this);
			// Cancelling the pick list rejects the input and leaves the field unchanged.
			if (choice == -1)
				return false;
			if (choice == 0) {
				text = "1";
				formModel["ARREM-DESC"] = "Τίτλος άρθρου";
			}
			else if (choice == 1) {
				text = "2";
				formModel["ARREM-DESC"] = "Τίτλος παραμετρικού λογαριασμού (@)";
			}
			return true;
		} 

		private bool forSecondTxnValid(QuarofenTextBox sender, object boundObj,
			ref string text, Form ownerForm) {
			// Stores "N" for whatever QuarofenStr.Yes accepts and an empty string otherwise.
			// Invalid input is never rejected.
			bool yes = QuarofenStr.Yes(text);
			text = yes ? "N" : String.Empty;
			return true;
		}

		/// <summary>
		/// Second transaction entry type code.
		/// </summary>
		private bool secondTxnCodeHandler(QuarofenTextBox sender, object boundObj,
			ref string text, Form ownerForm) {
			return database.Gltabl.EntryTypes.UserLookupValidate(ref text, boundObj, "SECOND_TXN_DESC", true, ownerForm);
		}


		/// <summary>
		/// Grid data validation after field entry.
		/// </summary>
		private bool grid_AfterEdit(QuarofenGrid sender, object rowModel,
			QuarofenControlExitMode exitMode, Form ownerForm) {
			// Column indexes follow the order set in getGridColumns: 0 code, 1 description, 2
			// ARCREDIT, 3 ARDEBIT, 4 FOR_SECOND_TXN. Reordering those columns changes these jumps.
			int colNo = sender.CurrentColNo;
			// Jump out of the affected field when finished
			if (colNo == 0) {		// Account code (first grid field)
				// Jump twice (skip description field)
				sender.GoRight();
				// Two moves from column 0 land on column 2, the ARCREDIT amount, because
				// acntCodeValid has already filled the description.
				sender.GoRight();
			}
			else if (colNo == 1) {	// Account name (second grid field)
				sender.GoRight();
			}
			else {					// Debit or credit fields
				// Jump to first column and down one row
				sender.GoHome();
				// Any amount or later column sends the cursor to the start of the next row, so
				// finishing ARCREDIT skips ARDEBIT and FOR_SECOND_TXN.
				sender.GoDown(1);
			}
			// Runs after every accepted edit, so the totals shown and the totals
			// accountRecToLineRec reads stay current.
			recalculateTotals();
			return true;
		}

		private void showZoom() {
			var lines = (BindableList<ArthroRec>)formModel["Lines"];
			int recNo = grid.CurrentRowNo;
			// The current row can be past the list, for example on an empty grid or a new blank
			// row, and is ignored there.
			if (recNo < 0 || recNo >= lines.Count)
				return;
			if (lines[recNo].AcntCode.Length == 0 || lines[recNo].AcntCode == "@")
				return;
			var accountForm = new AccountForm(database);
			// Opens a separate account form on the stored code in presentation mode and waits for
			// it to close.
			var accountPk = new PrimaryKey("GLACNT", lines[recNo].AcntCode);
			accountForm.PresentationMode(accountPk);
			accountForm.ShowDialog(this);
		}

		protected override void getPopupMenuItems(Menu.MenuItemCollection items) {
			items.Add(new MenuItem("Εμφάνιση Λογαριασμού\tF7",
				delegate(object o, EventArgs e) { showZoom(); }));
		}

		/// <summary>
		/// Sums AcntCredit into TOTAL_CREDIT and AcntDebit into TOTAL_DEBIT across all lines.
		/// Despite the local names, each total keeps the side its name suggests.
		/// </summary>
		private void recalculateTotals() {
			decimal debit = 0, credit = 0;
			BindableList<ArthroRec> lines = (BindableList<ArthroRec>)formModel["Lines"];
			foreach (ArthroRec line in lines) {
				debit += line.AcntCredit;
				credit += line.AcntDebit;
			}
			formModel["TOTAL_CREDIT"] = debit;
			formModel["TOTAL_DEBIT"] = credit;
		}

		/// <summary>
		/// Clear record.
		/// </summary>
		protected override void onClearRec() {
			// Every bound key is reset to an empty string or to 0, so bound controls find a value
			// even for a new record.
			formModel.Clear();
			formModel["ARCODE"] = String.Empty;
			formModel["ARDESC"] = String.Empty;
			formModel["ARREM"] = String.Empty;
			formModel["ARREM-DESC"] = String.Empty;
			formModel["ARDEFCODE"] = String.Empty;
			formModel["ARDEFDESC"] = String.Empty;
			formModel["SECOND_TXN_CODE"] = String.Empty;
			formModel["SECOND_TXN_DESC"] = String.Empty;
			formModel["MYF_XONDR_PVL"] = String.Empty;
			formModel["MYF_LIAN_PVL"] = String.Empty;
			formModel["MYF_XONDR_AGR"] = String.Empty;
			formModel["MYF_OTHER_EXP"] = String.Empty;
			formModel["MYF_IS_REVERSE"] = String.Empty;
			formModel["MYF_CLEAN_AMOUNT"] = 0;
			formModel["MYF_VAT_AMOUNT"] = 0;
			// The same list instance is cleared in place, so the grid keeps the list it was bound
			// to.
			var lines = (BindableList<ArthroRec>)formModel["Lines"];
			lines.Clear();
			// Clear totals
			formModel["TOTAL_DEBIT"] = 0;
			formModel["TOTAL_CREDIT"] = 0;
		}

		/// <summary>
		/// Load rec.
		/// </summary>
		protected override void onLoadRec(PrimaryKey idValues) {
			// LoadArthroRecs fills the existing bound list with every row stored under the key's
			// ARCODE.
			var lines = (BindableList<ArthroRec>)formModel["Lines"];
			database.Arthra.LoadArthroRecs(
				Cv.ToString(idValues["ARCODE"]), 
				lines);
			// Find main line and port data
			foreach (ArthroRec line in lines) {
				// Only the WinFlag row carries the header fields. If more than one row is flagged,
				// the last one copied wins.
				if (line.WinFlag)
					formModel.CopyFrom(line);
			}
			// Port related description fields
			formModel["ARREM-DESC"] = (formModel.RemarkType == "1") ? "Τίτλος άρθρου"
				: (formModel.RemarkType == "2") ? "Τίτλος παραμετρικού λογαριασμού (@)" 
				: String.Empty;
			recalculateTotals();
		}

		private void deleteOriginalRecs() {
			// Removes every stored row for the current code. The caller must have a transaction
			// open.
			database.Arthra.DeleteArthroRecs(formModel.Code);
		}

		private void gatherArthraRecs() {
			bool firstLine = true;
			BindableList<ArthroRec> lines = (BindableList<ArthroRec>)formModel["Lines"];
			int lineNo = 1;
			foreach (ArthroRec line in lines) {
				line.Code = formModel.Code;
				line.Description = formModel.Description;
				line.LineNo = lineNo++;
				line.WinFlag = firstLine;
				if (firstLine) {
					line.RemarkType = formModel.RemarkType;
					line.TxnCode = formModel.TxnCode;
					line.TxnDesc = formModel.TxnDesc;
					line.SecondTxnCode = formModel.SecondTxnCode;
					line.SecondTxnDesc = formModel.SecondTxnDesc;
					line.MyfXondrPvl = formModel.MyfXondrPvl;
					line.MyfLianPvl = formModel.MyfLianPvl;
					line.MyfXondrAgr = formModel.MyfXondrAgr;
					line.MyfOtherExp = formModel.MyfOtherExp;
					line.MyfIsReverse = formModel.MyfIsReverse;
					line.MyfCleanAmount = formModel.MyfCleanAmount;
					line.MyfVatAmount = formModel.MyfVatAmount;
                }
				firstLine = false;
            }
        }

		protected override void onInsertRec() {
			database.Driver.BeginTransaction();
			try {
				// Totals are recomputed before the rows are written, so formModel holds totals for
				// exactly the lines being saved.
				recalculateTotals();
				gatherArthraRecs();
				BindableList<ArthroRec> lines = (BindableList<ArthroRec>)formModel["Lines"];
				foreach (ArthroRec line in lines)
					line.Insert();
				database.Driver.CommitTransaction();
			}
			catch (Exception ex) {
				// Rolls back the partial inserts, then raises the error again to the caller.
				database.Driver.RollbackTransaction();
				throw ex;
			}
		}

		protected override void onUpdateRec() {
			database.Driver.BeginTransaction();
			try {
				// The update rewrites the article completely: the old rows are deleted and all
				// current lines are inserted under the same transaction. A failure therefore
				// restores the old rows as well.
				deleteOriginalRecs();
				recalculateTotals();
				gatherArthraRecs();
				BindableList<ArthroRec> lines = (BindableList<ArthroRec>)formModel["Lines"];
				foreach (ArthroRec line in lines)
					line.Insert();
				database.Driver.CommitTransaction();
			}
			catch (Exception ex) {
				database.Driver.RollbackTransaction();
				throw ex;
			}
		}

		protected override void onDeleteRec() {
			database.Driver.BeginTransaction();
			try {
				deleteOriginalRecs();
				database.Driver.CommitTransaction();
			}
			catch (Exception ex) {
				database.Driver.RollbackTransaction();
				throw ex;
			}
		}

		protected override void onDrawScreen() {
			// Static labels whose row and column positions line up with the Get and Show calls in
			// both layouts.
			Say(1, 1, "Κωδ. άρθρου");
			Say(2, 1, "Περιγραφή");
			Line(3, 1, 100);
			Say(4, 1, "Κωδ. εγγραφής");
			Say(5, 1, "Κωδ. 2ης εγγρ.");
			Say(6, 1, "Αιτιολογία");
			Line(7, 1, 100);
			Say(8, 1, "Για παραμετρικό λογαριασμό δώστε \"@\"");
			Say(22, 1, "Σύνολα");
			Line(23, 1, 100);
			Say(24, 1, "Εγγραφή συγκ/κών");
			Say(24, 22, "Χονδ. Πώληση");
			Say(24, 37, "Λιαν. Πώληση");
			Say(24, 52, "Αγορά");
			Say(24, 67, "Λοιπές δαπάνες");
			Say(24, 84, "Αντίθετη");
			Say(25, 1, "Καθαρή αξία");
			Say(25, 40, "Αξία ΦΠΑ");
		}

		protected override void onDoRecordGets(ModelFormState state) {
			// ARCODE is editable only when inserting, because the stored rows are keyed by it and
			// updates reuse formModel.Code.
			Get(1, 15, 6, "ARCODE", new QuarofenTextBoxValidateHandler(arCodeHandler)).AllowEdit 
				= state == ModelFormState.Inserting;
			this.PopupMenuButton(1, 24, 12, "Επιλογές");
			Get(2, 15, 35, "ARDESC", new QuarofenTextBoxValidateHandler(arDescHandler));
			Get(4, 15, 2, "ARDEFCODE", new QuarofenTextBoxValidateHandler(glCodeHandler));
			Show(4, 19, 35, "ARDEFDESC", -1, HorizontalAlignment.Left);
			Get(5, 15, 2, "SECOND_TXN_CODE", new QuarofenTextBoxValidateHandler(secondTxnCodeHandler));
			Show(5, 19, 35, "SECOND_TXN_DESC", -1, HorizontalAlignment.Left);
			Get(6, 15, 1, "ARREM", new QuarofenTextBoxValidateHandler(arRemHandler));
			Show(6, 19, 35, "ARREM-DESC", -1, HorizontalAlignment.Left);
			grid = Grid(9, 1, 13, 100, "Lines", getGridColumns(), database.Arthra);
			// The grid can be edited only in insert or edit state, judged by the form's own state
			// field.
			grid.ReadWrite = (this.state == ModelFormState.Inserting)
				|| (this.state == ModelFormState.Editing);
			grid.AfterEdit += new QuarofenGridAfterEditHandler(grid_AfterEdit);
			// The totals are display only; they change through recalculateTotals, never by typing.
			Show(22, 56, 16, "TOTAL_CREDIT", 2, HorizontalAlignment.Right);
			Show(22, 74, 16, "TOTAL_DEBIT", 2, HorizontalAlignment.Right);	
			// These four flags are mutually exclusive: answering yes in one handler sets it to "N"
			// and blanks the other three. MYF_IS_REVERSE is independent.
			Get(24, 20, 1, "MYF_XONDR_PVL", new QuarofenTextBoxValidateHandler(myfXondrPvlHandler));
			Get(24, 35, 1, "MYF_LIAN_PVL", new QuarofenTextBoxValidateHandler(myfLianPvlHandler));
			Get(24, 50, 1, "MYF_XONDR_AGR", new QuarofenTextBoxValidateHandler(myfXondrAgrHandler));
			Get(24, 65, 1, "MYF_OTHER_EXP", new QuarofenTextBoxValidateHandler(myfOtherExpHandler));
			Get(24, 82, 1, "MYF_IS_REVERSE", new QuarofenTextBoxValidateHandler(myfReverseHandler));
			// A null handler means the amounts are accepted as typed, with two decimals.
			Get(25, 20, 15, "MYF_CLEAN_AMOUNT", 2, HorizontalAlignment.Right, null);
			Get(25, 50, 15, "MYF_VAT_AMOUNT", 2, HorizontalAlignment.Right, null);

		}

		private bool myfXondrPvlHandler(QuarofenTextBox sender, object boundObj,
			ref string text, Form ownerForm) {
			var model = boundObj as IModel;
			bool yes = QuarofenStr.Yes(text);
			// A no answer blanks only this field and leaves the other flags untouched.
			if (!yes) {
				text = String.Empty;
				return true;
			}
			model["MYF_XONDR_PVL"] = "N";
			model["MYF_LIAN_PVL"] = "";
			model["MYF_XONDR_AGR"] = "";
			model["MYF_OTHER_EXP"] = "";
			text = "N";
			return true;
		}

		private bool myfLianPvlHandler(QuarofenTextBox sender, object boundObj,
			ref string text, Form ownerForm) {
			var model = boundObj as IModel;
			bool yes = QuarofenStr.Yes(text);
			if (!yes) {
				text = String.Empty;
				return true;
			}
			model["MYF_XONDR_PVL"] = "";
			model["MYF_LIAN_PVL"] = "N";
			model["MYF_XONDR_AGR"] = "";
			model["MYF_OTHER_EXP"] = "";
			text = "N";
			return true;
		}

		private bool myfXondrAgrHandler(QuarofenTextBox sender, object boundObj,
			ref string text, Form ownerForm) {
			var model = boundObj as IModel;
			bool yes = QuarofenStr.Yes(text);
			if (!yes) {
				text = String.Empty;
				return true;
			}
			model["MYF_XONDR_PVL"] = "";
			model["MYF_LIAN_PVL"] = "";
			model["MYF_XONDR_AGR"] = "N";
			model["MYF_OTHER_EXP"] = "";
			text = "N";
			return true;
		}

		private bool myfOtherExpHandler(QuarofenTextBox sender, object boundObj,
			ref string text, Form ownerForm) {
			var model = boundObj as IModel;
			bool yes = QuarofenStr.Yes(text);
			if (!yes) {
				text = "";
				return true;
			}
			model["MYF_XONDR_PVL"] = "";
			model["MYF_LIAN_PVL"] = "";
			model["MYF_XONDR_AGR"] = "";
			model["MYF_OTHER_EXP"] = "N";
			text = "N";
			return true;
		}

		private bool myfReverseHandler(QuarofenTextBox sender, object boundObj,
			ref string text, Form ownerForm) {
			bool yes = QuarofenStr.Yes(text);
			// Unlike the other flags, a no answer stores "O" rather than blank.
			text = yes ? "N" : "O";
			return true;
		}

		/// <summary>
		/// Display one article
		/// </summary>
		protected override void onDoRecordShows() {
			Show(1, 15, 6, "ARCODE", -1, HorizontalAlignment.Left);
			Show(2, 15, 35, "ARDESC", -1, HorizontalAlignment.Left);
			this.PopupMenuButton(1, 24, 12, "Επιλογές");
			Show(4, 15, 4, "ARDEFCODE", -1, HorizontalAlignment.Left);
			Show(4, 21, 35, "ARDEFDESC", -1, HorizontalAlignment.Left);
			Show(5, 15, 4, "SECOND_TXN_CODE", -1, HorizontalAlignment.Left);
			Show(5, 21, 35, "SECOND_TXN_DESC", -1, HorizontalAlignment.Left);
			Show(6, 15, 1, "ARREM", -1, HorizontalAlignment.Left);
			Show(6, 21, 35, "ARREM-DESC", -1, HorizontalAlignment.Left);
			grid = Grid(9, 1, 13, 100, "Lines", getGridColumns(), database.Arthra);
			// The grid is read-only in this layout, so grid_AfterEdit is never attached and the
			// totals come from onLoadRec.
			grid.ReadOnly = true;
			Show(22, 56, 16, "TOTAL_CREDIT", 2, HorizontalAlignment.Right);
			Show(22, 74, 16, "TOTAL_DEBIT", 2, HorizontalAlignment.Right);			
			Show(24, 20, 1, "MYF_XONDR_PVL", -1, HorizontalAlignment.Left);
			Show(24, 35, 1, "MYF_LIAN_PVL", -1, HorizontalAlignment.Left);
			Show(24, 50, 1, "MYF_XONDR_AGR", -1, HorizontalAlignment.Left);
			Show(24, 65, 1, "MYF_OTHER_EXP", -1, HorizontalAlignment.Left);
			Show(24, 82, 1, "MYF_IS_REVERSE", -1, HorizontalAlignment.Left);
			Show(25, 20, 15, "MYF_CLEAN_AMOUNT", 2, HorizontalAlignment.Right);
			Show(25, 50, 15, "MYF_VAT_AMOUNT", 2, HorizontalAlignment.Right);

		}

		/// <summary>
		/// Column order is a contract with grid_AfterEdit, which steers the cursor by column index.
		/// </summary>
		private QuarofenGridColumnCollection getGridColumns() {
			var cols = new QuarofenGridColumnCollection();
			cols.Add(new QuarofenGridColumn("ARLOGCODE", "Κωδικός", 15, new QuarofenTextBoxValidateHandler(acntCodeValid)));
			cols.Add(new QuarofenGridColumn("ARLOGDESC", "Περιγραφή", 25, new QuarofenTextBoxValidateHandler(acntDescValid)));	// Larger description
			// Both amount columns share amountValid, which tells them apart by AttributeName.
			cols.Add(new QuarofenGridColumn("ARCREDIT", "Χρέωση", 12, 2, HorizontalAlignment.Right, new QuarofenTextBoxValidateHandler(amountValid)));
			cols.Add(new QuarofenGridColumn("ARDEBIT", "Πίστωση", 12, 2, HorizontalAlignment.Right, new QuarofenTextBoxValidateHandler(amountValid)));
			cols.Add(new QuarofenGridColumn("FOR_SECOND_TXN", "2η κιν", 6, new QuarofenTextBoxValidateHandler(forSecondTxnValid)));
			return cols;
		}
	}
}

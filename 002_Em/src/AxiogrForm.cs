/*
 * Edits one record from database.Axiogrs on a screen that also shows a read-only history grid of
 * matching AxiogrLines rows and a popup for partial payments kept in AxiogrPayments. The
 * constructor draws the static labels, creates a single record, attaches an empty "history" list
 * and clears it. After that, the StatefulModelForm base drives the form through its states and
 * calls the onLoadRec, onDoRecordGets/onDoRecordShows and insert/update/delete overrides.
 * PAID_REMAINS and PENDING_YN are derived attributes held in the record. They are recomputed on
 * load, on amount entry and after payments are saved. Insert, update, delete and the payments save
 * each run inside a driver transaction that rolls back and rethrows on any exception.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using EvriRio;

namespace Em
{
	public class AxiogrForm : StatefulModelForm
	{
		EmDatabase database;
		/// <summary>
		/// The one record instance for the form's whole life; onClearRec and onLoadRec reset it in
		/// place rather than replacing it, and the IModel property hands it to the base form.
		/// </summary>
		AxiogrRec axiogrRec;
		/// <summary>
		/// Assigned by onDoRecordGets or onDoRecordShows; showTxn checks for null because F7 can
		/// arrive before either has drawn it.
		/// </summary>
		QuarofenGrid grid;
		/// <summary>
		/// Built once in the constructor and reused by every redraw of the history grid; its
		/// attribute names match the keys loadHistory writes into each history row.
		/// </summary>
		QuarofenGridColumnCollection gridColumns;
		/// <summary>
		/// Null until a gets/shows pass creates it, so every icon update guards against null.
		/// </summary>
		QuarofenButton commentsButton;
		/// <summary>
		/// Holds the payments popup's bound model only while that dialog runs; set back to null
		/// after a successful save.
		/// </summary>
		IModel popupPayments_formModel;

		public AxiogrForm(EmDatabase database)
		{
			this.database = database;
			this.Caption = "Αξιόγραφα";

			this.defaultMenuSelection = 1;

			// Runs before the record exists, which works because onDrawScreen only places labels
			// and lines.
			onDrawScreen();

			axiogrRec = (AxiogrRec)database.Axiogrs.Create();
			// onClearRec and loadHistory both fetch this related list, so it has to be attached
			// before the first onClearRec call below.
			axiogrRec["history"] = new ModelList();

			onClearRec();

			gridColumns = new QuarofenGridColumnCollection();
			gridColumns.Add(new QuarofenGridColumn("DATE", "Ημ/νία", 8, -1, HorizontalAlignment.Left, null));
			gridColumns.Add(new QuarofenGridColumn("CLASS_CAPTION", "Τύπος", 8, -1, HorizontalAlignment.Left, null));
			gridColumns.Add(new QuarofenGridColumn("INVCODE_DESCR", "Παραστατικό", 25, -1, HorizontalAlignment.Left, null));
			gridColumns.Add(new QuarofenGridColumn("INV_ALL", "Αριθμός", 10, -1, HorizontalAlignment.Left, null));
			gridColumns.Add(new QuarofenGridColumn("COMPANY", "Επωνυμία", 30, -1, HorizontalAlignment.Left, null));
		}
		/// <summary>
		/// In any state other than Inserting the lookup validates the current value, with
		/// isCurrValue true. While inserting, an empty code is rejected before the lookup runs. The
		/// lookup also fills TYPE_DESCR on the record.
		/// </summary>
		bool typeCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			bool isCurrValue = (state != ModelFormState.Inserting);

			if (!isCurrValue && text.Length == 0) return false;

			return database.Artabl.AxiogrTypes.UserLookupValidate(ref text, axiogrRec, "TYPE_DESCR", isCurrValue, this);
		}
		/// <summary>
		/// Always validates as the current value and fills BANK_DESCR.
		/// </summary>
		bool bankCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			return database.Artabl.Banks.UserLookupValidate(ref text, axiogrRec, "BANK_DESCR", true, this);
		}
		/// <summary>
		/// Rejects empty text only while inserting; in every other state any text is accepted.
		/// </summary>
		bool numberHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			if (state == ModelFormState.Inserting && text.Length == 0) return false;
			return true;
		}
		/// <summary>
		/// Writes the parsed amount straight into the record and refreshes the remainder, e.g.
		/// amount 500 with PaidSoFar 120 gives PAID_REMAINS 380.
		/// </summary>
		bool amountHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			decimal value = Cv.ToDecimal(text);
			axiogrRec.Amount = value;
			axiogrRec["PAID_REMAINS"] = axiogrRec.Amount - axiogrRec.PaidSoFar;
			return true;
		}
		/// <summary>
		/// Validates the status code with isCurrValue false and fills STATUS_DESCR.
		/// </summary>
		bool statusHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			return database.Artabl.AxiogrStatuses.UserLookupValidate(ref text, axiogrRec, "STATUS_DESCR", false, this);
		}
		/// <summary>
		/// Normalises the entry to a single letter and never rejects input: a yes answer stores
		/// Pending 1 and shows "N", anything else stores 0 and shows "O", the same letters
		/// onLoadRec derives.
		/// </summary>
		bool pendingHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			bool value = QuarofenStr.Yes(text);

			axiogrRec.Pending = value ? 1 : 0;
			text = value ? "N" : "O";
			return true;
		}
		#region Overrides for StatefulModelForm

		/// <summary>
		/// Return the model behind the form as an IModel instance.
		/// </summary>
		public override IModel IModel { get { return axiogrRec; } }

		// Shortcut keys
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
            // Alt+S needs one of three record states, and F8 needs Editing or Showing, so partial
            // payments cannot be opened while inserting; the F7 and F5 keys work in any state.
            bool shouldFocus = state == ModelFormState.Inserting || state == ModelFormState.Editing || state == ModelFormState.Showing;
            bool editingNow  = state == ModelFormState.Editing || state == ModelFormState.Showing;

			if (shouldFocus && (keyData == (Keys.Alt | Keys.S)))
			{
				showSxolia();
				return true;
			}
			if (editingNow && (keyData == Keys.F8))
			{
				popupPayments();
				return true;
			}
			if (keyData == Keys.F7)
			{
				showTxn();
				return true;
			}
			if (keyData == (Keys.F7 | Keys.Shift))
			{
				showCustomer();
				return true;
			}
			if (keyData == (Keys.F7 | Keys.Control))
			{
				showVendor();
				return true;
			}
			if (keyData == Keys.F5)
			{
				showExtra();
				return true;
			}
			// Any key not handled above goes to the base form's own shortcuts.
			return base.ProcessCmdKey(ref msg, keyData);
		}
		/// <summary>
		/// Each menu item calls the same method as its shortcut. The F8 item repeats the state
		/// check, while the comments item needs none because showSxolia decides read-only by
		/// itself.
		/// </summary>
		protected override void getPopupMenuItems(Menu.MenuItemCollection items)
		{
			items.Add("Επιπλέον στοιχεία\tF5", delegate 
			{
				showExtra();
			});
			items.Add(new MenuItem("Μερική εξόφληση\tF8", delegate { if (state == ModelFormState.Editing || state == ModelFormState.Showing) popupPayments(); }));
			items.Add(new MenuItem("Σχόλια\tAlt+S", delegate { showSxolia(); }));
			items.Add(new MenuItem("-"));
			items.Add(new MenuItem("Εμφάνιση κίνησης\tF7", delegate { showTxn(); }));
			items.Add(new MenuItem("Εμφάνιση πελάτη\tShift+F7", delegate { showCustomer(); }));
			items.Add(new MenuItem("Εμφάνιση προμηθευτή\tCtrl+F7", delegate { showVendor(); }));
		}
		void showExtra()
		{
			QuarofenForm popup = new QuarofenForm();
			popup.SetSize(10, 100);
			popup.Text = "Επιπλέον Στοιχεία - " + axiogrRec.GetCaption();

			// Custom fields are editable only while inserting or editing; in other states the
			// popup is read-only.
			bool allowEdit = (state == ModelFormState.Inserting || state == ModelFormState.Editing);

			Strategies.CustomFieldsStrategy.AddCustomFieldsToForm(database, CustomFieldDomain.Axiogrs, popup, !allowEdit, 1, 1, 15, 60, 75, 4, 2, 2);
			popup.Bind(axiogrRec);

			popup.ShowDialog(this);
		}
		/// <summary>
		/// The grid's current row number indexes the "history" list directly, because the grid is
		/// bound to that list. The method returns silently when no grid has been drawn or the row
		/// number is outside the list.
		/// </summary>
		void showTxn()
		{
			ModelList lines = axiogrRec.RelatedModelList("history");

			if (grid == null || grid.CurrentRowNo < 0 || grid.CurrentRowNo >= lines.Count) return;

			IModel rec = lines[grid.CurrentRowNo];

			string mtable   = Cv.ToString(rec["MASTER_TABLE"]);
			string invcode  = Cv.ToString(rec["INVCODE"]);
			int    seira    = Cv.ToInteger(rec["SEIRA"]);
			int    invno    = Cv.ToInteger(rec["INVNO"]);

			// Γιατί το έλεγχο χρόνου τον κάνουμε εδώ, ενώ για μηνιαίες λογιστ. κινήσ.,
			// ο έλεγχος γίνεται μέσα στη φόρμα της λογιστ. κίνησης?
			// Επειδή, εδώ αφορά τα αξιόγραφα που είναι ανεξάρτητα από τα έτη χρήσης
			DateTime dt = Cv.ToDateTime(rec["DATE"]);
			// A history row whose date falls in a different year from database.Year only gets a
			// notice and opens nothing.
			if (dt.Year != database.Year.ToInteger(true))
			{
				Quest.Inform("Η εγγραφή ανήκει σε άλλο έτος χρήσης", this);
				return;
			}

			StatefulModelForm txnForm;

			PrimaryKey pkey = new PrimaryKey();

			// MASTER_TABLE picks the form. "arcasr" and "apcass" both open IncomePaymentForm, with
			// flag true and false, keyed CASHCODE/SEIRA/NUMBER. "axmast" opens AxiogrTxnForm keyed
			// INVCODE/SEIRA/INVNO. Any other value opens nothing.
			if (mtable == "arcasr")
			{
				txnForm = new IncomePaymentForm(database, true);
				pkey["CASHCODE"] = invcode;
				pkey["SEIRA"]    = seira;
				pkey["NUMBER"]   = invno;
			}
			else if (mtable == "apcass")
			{
				txnForm = new IncomePaymentForm(database, false);
				pkey["CASHCODE"] = invcode;
				pkey["SEIRA"]    = seira;
				pkey["NUMBER"]   = invno;
			}
			else if (mtable == "axmast")
			{
				txnForm = new AxiogrTxnForm(database);
				pkey["INVCODE"] = invcode;
				pkey["SEIRA"]   = seira;
				pkey["INVNO"]   = invno;
			}
			else { return; }

			// The key is given through PresentationMode before the dialog is shown.
			txnForm.PresentationMode(pkey);
			txnForm.ShowDialog(this);
		}
		void showCustomer()
		{
			// Does nothing when the record has no customer number; showVendor below follows the
			// same pattern with VENDNO.
			if (axiogrRec.CustNo.Length == 0) return;

			PersonForm f = new PersonForm(true, database);
			f.PresentationMode(new PrimaryKey("CUSTNO", axiogrRec.CustNo));
			f.ShowDialog(this);
		}
		void showVendor()
		{
			if (axiogrRec.VendNo.Length == 0) return;

			PersonForm f = new PersonForm(false, database);
			f.PresentationMode(new PrimaryKey("VENDNO", axiogrRec.VendNo));
			f.ShowDialog(this);
		}
		void commentsButtonHandler(QuarofenButton sender, Form ownerForm)
		{
			showSxolia();
		}
		/// <summary>
		/// The memo is editable only while inserting or editing. If the editor returns false, Notes
		/// is left unchanged. Otherwise the pencil icon switches to the text variant whenever Notes
		/// is non-empty.
		/// </summary>
		void showSxolia()
		{
			string caption = "Σχόλια";
			string comments = axiogrRec.Notes;
			bool readOnly = (state != ModelFormState.Inserting && state != ModelFormState.Editing);

			bool ok = Quest.MemoEdit(caption, ref comments, this, readOnly);

			if (!ok) return;

			axiogrRec.Notes = comments;

			if (commentsButton != null)
				commentsButton.SetIcon(axiogrRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
		}
		/// <summary>
		/// Casts every element to AxiogrPaymentRec and adds Amount; an empty list gives 0.
		/// </summary>
		decimal sumPaymentRecs(ModelList paymentRecs)
		{
			decimal sum = 0;

			foreach (AxiogrPaymentRec rec in paymentRecs)
			{
				sum += rec.Amount;
			}
			return sum;
		}
		/// <summary>
		/// Shows the record's payment lines in an editable grid, editable only in Editing, with
		/// running totals. On OK it replaces the stored payments with the list and writes the new
		/// paid total back to the record.
		/// </summary>
		void popupPayments()
		{
			QuarofenForm popup = new QuarofenForm();
			popup.SetSize(10, 80);
			popup.Text = "Μερική εξόφληση";

			QuarofenGridColumnCollection cols = new QuarofenGridColumnCollection();
			cols.Add(new QuarofenGridColumn("DATE", "Ημ/νία", 10, -1, HorizontalAlignment.Left, null));
			cols.Add(new QuarofenGridColumn("AMOUNT", "Ποσό", 15, 2, HorizontalAlignment.Right, null));
			cols.Add(new QuarofenGridColumn("COMMENT", "Σχόλιο", 40, -1, HorizontalAlignment.Left, null));

			QuarofenGrid grid = popup.Grid(1, 1, 8, 80, "Lines", cols, database.AxiogrPayments);
			grid.ReadOnly = !(state == ModelFormState.Editing);

			popup.Line(9, 1, 80);

			popup.Say(10, 1, "Πληρώθηκαν");
			popup.Show(10, 14, 15, "PAID_SO_FAR", 2, HorizontalAlignment.Right);

			popup.Say(10, 53, "Απομένουν");
			popup.Show(10, 65, 15, "PAID_REMAINS", 2, HorizontalAlignment.Right);

			// Σ' ένα popup, υπάρχει bound formModel. Το συμπληρώνουμε
			ModelList lines = database.AxiogrPayments.LoadMany("AX_ID = " + axiogrRec.AxId, "DATE");
			decimal paidSoFar = lines.SumOf("AMOUNT");

			popupPayments_formModel = new ModelBase();

			popupPayments_formModel["Lines"] = lines;
			popupPayments_formModel["PAID_SO_FAR"] = paidSoFar;
			popupPayments_formModel["PAID_REMAINS"] = axiogrRec.Amount - paidSoFar;

			// Keeps the two totals in step whenever the popup model's "Lines" attribute changes.
			popupPayments_formModel.AttributeChanged += new ModelAttributeChangedEventHandler(popupPayments_variables_PropertyChanged);

			popup.Bind(popupPayments_formModel);

			// Any result other than OK discards the session: nothing is written and axiogrRec
			// keeps its totals.
			if (popup.ShowDialog(this) != DialogResult.OK) return;

			// Προσθέτουμε τα πεδία που δε φαίνονται στο popup
			// και ενημερώνουμε το PAID_SO_FAR
			database.Driver.BeginTransaction();
			try
			{
				// Payments are replaced wholesale. Every row for this AxId is deleted, then each
				// line is reinserted with the record's key fields copied in. A failure part way
				// rolls back the delete too.
				database.AxiogrPayments.MassDelete("AX_ID = " + axiogrRec.AxId);
				foreach (AxiogrPaymentRec rec in lines)
				{
					rec.AxId     = axiogrRec.AxId;
					rec.TypeCode = axiogrRec.TypeCode;
					rec.BankCode = axiogrRec.BankCode;
					rec.Number   = axiogrRec.Number;

					rec.Insert();
				}
				database.Driver.CommitTransaction();
			}
			catch (Exception ex)
			{
				database.Driver.RollbackTransaction();
				throw ex;
			}
			// Runs only after a commit. For example, with amount 1000 and lines of 300 and 200,
			// PaidSoFar becomes 500 and PAID_REMAINS 500. Only PAID_SO_FAR is then written to the
			// database.
			popupPayments_formModel = null;
			axiogrRec.PaidSoFar = sumPaymentRecs(lines);
			axiogrRec["PAID_REMAINS"] = axiogrRec.Amount - axiogrRec.PaidSoFar;
			axiogrRec.Update("PAID_SO_FAR");
		}
		/// <summary>
		/// Reacts only to "Lines". It writes PAID_SO_FAR and PAID_REMAINS, which are not "Lines",
		/// so its own writes do not retrigger the recompute.
		/// </summary>
		void popupPayments_variables_PropertyChanged(IModel sender, string attributeName)
		{
			if (attributeName == "Lines")
			{
				decimal value = sender.RelatedModelList("Lines").SumOf("AMOUNT");
				sender["PAID_SO_FAR"] = value;
				sender["PAID_REMAINS"] = axiogrRec.Amount - value;
			}
		}
		/// <summary>
		/// Resets the record to new-entry defaults, with Pending 1 and a zero remainder, and
		/// empties the history list.
		/// </summary>
		protected override void onClearRec()
		{
			axiogrRec.Clear();
			axiogrRec["PAID_REMAINS"] = 0m;
			axiogrRec["PENDING_YN"] = "Ν";
			axiogrRec.Pending = 1;

			axiogrRec.RelatedModelList("history").Clear();

			if (commentsButton != null)
				commentsButton.SetIcon(ButtonIcon.Pencil);
		}
		/// <summary>
		/// Derives PAID_REMAINS from the stored Amount and PaidSoFar, and PENDING_YN from Pending
		/// (above 0 gives "N"). It then rebuilds the history list.
		/// </summary>
		protected override void onLoadRec(PrimaryKey idValues)
		{
			axiogrRec.LoadRec(idValues);
			axiogrRec["PAID_REMAINS"] = axiogrRec.Amount - axiogrRec.PaidSoFar;
			axiogrRec["PENDING_YN"] = axiogrRec.Pending > 0 ? "N" : "O";

			loadHistory();

			// Πριν διαγράψει το αξιόγραφο, επισημαίνει αν έχει κινήσεις
			if (state == ModelFormState.DeleteViewing && axiogrHasTransactions(axiogrRec.AxId))
			{
				// This is only a warning shown in DeleteViewing; the refusal itself happens in
				// onDeleteRec.
				Quest.Inform("Ειδοποίηση: Το αξιόγραφο έχει κινήσεις και δεν διαγράφεται", this);
			}
			if (commentsButton != null)
			commentsButton.SetIcon(axiogrRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
		}
		/// <summary>
		/// True when at least one AxiogrLines row carries this AX_ID.
		/// </summary>
		bool axiogrHasTransactions(int ax_id)
		{
			return (database.AxiogrLines.Count("AX_ID = " + ax_id.ToString()) > 0);
		}
		/// <summary>
		/// Rebuilds "history" from AxiogrLines rows ordered by TXN_ID. Each row keeps display
		/// columns for the grid and the four key fields that showTxn reads back. INV_ALL is the
		/// GetSeiraStr text, a space and the number.
		/// </summary>
		void loadHistory()
		{
			ModelList lines = database.AxiogrLines.LoadMany("AX_ID = " + axiogrRec.AxId.ToString(),
								   					   			"TXN_ID");
			ModelList history = axiogrRec.RelatedModelList("history");

			history.Clear();

			foreach (AxiogrLineRec rec in lines)
			{
				string invClassCaption = "";
				SubTable subtable = null;

				if (rec.MasterTable == "axmast")
				{
					invClassCaption = "Κίν.Αξιογρ.";
					subtable = database.Artabl.AxiogrTxnTypes;
				}
				else if (rec.MasterTable == "arcasr")
				{
					invClassCaption = "Είσπραξη";
					subtable = database.Artabl.IncomeTypes;
				}
				else if (rec.MasterTable == "apcass")
				{
					invClassCaption = "Πληρωμή";
					subtable = database.Artabl.PaymentTypes;
				}

				// The description table depends on MASTER_TABLE, so the lookup uses whichever
				// table the branch above chose.
				string invTypeDescr = subtable.GetDescription(rec.InvCode);

				IModel tempRec = new ModelBase();

				tempRec["DATE"] = rec.InvDate;
				tempRec["CLASS_CAPTION"] = invClassCaption;
				tempRec["INVCODE_DESCR"] = (rec.InvCode + " " + invTypeDescr);
				tempRec["INV_ALL"] = EmLogic.GetSeiraStr(rec.Seira) + " " + rec.InvNo.ToString();
				tempRec["COMPANY"] = rec.PersonCompany;
				// Tο kλειδί
				tempRec["MASTER_TABLE"] = rec.MasterTable;
				tempRec["INVCODE"] = rec.InvCode;
				tempRec["SEIRA"] = rec.Seira;
				tempRec["INVNO"] = rec.InvNo;

				history.Add(tempRec);
			}
		}
		/// <summary>
		/// Insert and update each commit on success; on any exception they roll back and rethrow to
		/// the base form.
		/// </summary>
		protected override void onInsertRec()
		{
			database.Driver.BeginTransaction();
			try
			{
				axiogrRec.Insert();

				database.Driver.CommitTransaction();
			}
			catch (Exception ex)
			{
				database.Driver.RollbackTransaction();
				throw ex;
			}
		}
		protected override void onUpdateRec()
		{
			database.Driver.BeginTransaction();
			try
			{
				axiogrRec.Update();

				database.Driver.CommitTransaction();
			}
			catch (Exception ex)
			{
				database.Driver.RollbackTransaction();
				throw ex;
			}
		}
		/// <summary>
		/// The transaction-line check runs inside the transaction, and its exception leads to a
		/// rollback. Otherwise the record and then all of its payment rows are deleted together.
		/// </summary>
		protected override void onDeleteRec()
		{
			database.Driver.BeginTransaction();
			try
			{
				if (axiogrHasTransactions(axiogrRec.AxId))
				{
					throw new Exception("Το αξιόγραφο έχει κινήσεις και δεν διαγράφεται");
				}
				else
				{
					axiogrRec.Delete();
					database.AxiogrPayments.MassDelete("AX_ID = " + axiogrRec.AxId);
				}
				database.Driver.CommitTransaction();
			}
			catch (Exception ex)
			{
				database.Driver.RollbackTransaction();
				throw ex;
			}
		}
		/// <summary>
		/// Draws only static labels and separators on a 21-row, 100-column layout; the gets and
		/// shows place their fields on the same rows at column 12 or 72.
		/// </summary>
		protected override void onDrawScreen()
		{
			SetSize(21, 100);

			Say(1, 1, "Τύπος");
			Say(1, 50, "Α/Α αξιογρ.");

			Line(2, 1, 100);

			Say(3, 1, "Τράπεζα");
			Say(4, 1, "Αριθμός");
			Say(5, 1, "Ποσό");
			Say(6, 1, "Λήξη");

			Say(3, 60, "Εκδότης");
			Say(4, 60, "Λογ/σμός");
			Say(5, 60, "Κατάστημα");
			Say(6, 60, "ΑΦΜ/ΑΔΤ");
			Say(7, 60, "Τηλέφωνο");

			Line(8, 1, 100);

			Say(9, 1, "Πελάτης");
			Say(10, 1, "Προμηθ.");
			Say(9, 60, "Πληρώθηκαν");
			Say(10, 60, "Απομένουν");

			Say(11, 1, "Κατάσταση");

			Say(12, 1, "Εκκρεμεί");
			Say(12, 16, "(N/O)");

			Line(13, 1, 100);
		}
		/// <summary>
		/// Builds the editable layout. Each Get is bound by attribute name, and several have
		/// validation handlers that also fill description fields.
		/// </summary>
		protected override void onDoRecordGets(ModelFormState state)
		{
			QuarofenTextBox getTypeCode = Get(1, 12, 4, "TYPE_CODE", typeCodeHandler);
			Show(1, 18, 28, "TYPE_DESCR", -1, HorizontalAlignment.Left);
			Show(1, 62, 12, "AX_ID", 0, HorizontalAlignment.Right);
			// The button is recreated on every redraw, and its icon is set from Notes each time so
			// it matches the loaded record.
			commentsButton = Button(1, 77, 3, string.Empty, false, commentsButtonHandler);
			commentsButton.TabStop = false;
			commentsButton.SetIcon(axiogrRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);

			PopupMenuButton(1, 81, 12, "Επιλογές");

			QuarofenTextBox getBankCode = Get(3, 12, 4, "BANK_CODE", bankCodeHandler);
			Show(3, 18, 28, "BANK_DESCR", -1, HorizontalAlignment.Left);

			QuarofenTextBox getNumber = Get(4, 12, 20, "NUMBER", numberHandler);

			// Τύπος+Τράπεζα+Αριθμός = PrimaryKey. Αλλάζουν μόνο κατά την καταχώρηση
			getTypeCode.AllowEdit = (state == ModelFormState.Inserting);
			getBankCode.AllowEdit = (state == ModelFormState.Inserting);
			getNumber.AllowEdit = (state == ModelFormState.Inserting);

			Get(5, 12, 15, 2, "AMOUNT", amountHandler);
			Get(6, 12, 10, "EXPIRATION", -1, HorizontalAlignment.Left, null);

			Get(3, 72, 28, "ISSUER_NAME", -1, HorizontalAlignment.Left, null);
			Get(4, 72, 28, "ISSUER_ACCOUNT", -1, HorizontalAlignment.Left, null);
			Get(5, 72, 28, "ISSUER_BRANCH", -1, HorizontalAlignment.Left, null);
			Get(6, 72, 15, "ISSUER_AFM", -1, HorizontalAlignment.Left, null);
			Get(7, 72, 15, "ISSUER_PHONE", -1, HorizontalAlignment.Left, null);

			Show(9, 12, 10, "CUSTNO", -1, HorizontalAlignment.Left);
			Show(9, 24, 30, "CUST_COMPANY", -1, HorizontalAlignment.Left);

			Show(10, 12, 10, "VENDNO", -1, HorizontalAlignment.Left);
			Show(10, 24, 30, "VEND_COMPANY", -1, HorizontalAlignment.Left);

			Show(9, 72, 15, "PAID_SO_FAR", 2, HorizontalAlignment.Right);
			Show(10, 72, 15, "PAID_REMAINS", 2, HorizontalAlignment.Right);

			Get(11, 12, 4, "STATUS", statusHandler);
			Show(11, 18, 28, "STATUS_DESCR", -1, HorizontalAlignment.Left);

			Get(12, 12, 1, "PENDING_YN", pendingHandler);

			// The history grid is recreated on each redraw, bound to "history" and always
			// read-only.
			grid = Grid(14, 1, 8, 100, "history", gridColumns, database.AxiogrLines);
			grid.ReadOnly = true;
		}
		/// <summary>
		/// Same positions as onDoRecordGets, but every field is display-only, including the type,
		/// bank and number.
		/// </summary>
		protected override void onDoRecordShows()
		{
			Show(1, 12, 4, "TYPE_CODE", -1, HorizontalAlignment.Left);
			Show(1, 18, 28, "TYPE_DESCR", -1, HorizontalAlignment.Left);
			Show(1, 62, 12, "AX_ID", 0, HorizontalAlignment.Right);
			commentsButton = Button(1, 77, 3, string.Empty, false, commentsButtonHandler);
			commentsButton.TabStop = false;
			commentsButton.SetIcon(axiogrRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);

			PopupMenuButton(1, 81, 12, "Επιλογές");

			Show(3, 12, 4, "BANK_CODE", -1, HorizontalAlignment.Left);
			Show(3, 18, 28, "BANK_DESCR", -1, HorizontalAlignment.Left);

			Show(4, 12, 20, "NUMBER", -1, HorizontalAlignment.Left);

			Show(5, 12, 15, "AMOUNT", 2, HorizontalAlignment.Right);
			Show(6, 12, 10, "EXPIRATION", -1, HorizontalAlignment.Left);

			Show(3, 72, 28, "ISSUER_NAME", -1, HorizontalAlignment.Left);
			Show(4, 72, 28, "ISSUER_ACCOUNT", -1, HorizontalAlignment.Left);
			Show(5, 72, 28, "ISSUER_BRANCH", -1, HorizontalAlignment.Left);
			Show(6, 72, 15, "ISSUER_AFM", -1, HorizontalAlignment.Left);
			Show(7, 72, 15, "ISSUER_PHONE", -1, HorizontalAlignment.Left);

			Show(9, 12, 10, "CUSTNO", -1, HorizontalAlignment.Left);
			Show(9, 24, 30, "CUST_COMPANY", -1, HorizontalAlignment.Left);

			Show(10, 12, 10, "VENDNO", -1, HorizontalAlignment.Left);
			Show(10, 24, 30, "VEND_COMPANY", -1, HorizontalAlignment.Left);

			Show(9, 72, 15, "PAID_SO_FAR", 2, HorizontalAlignment.Right);
			Show(10, 72, 15, "PAID_REMAINS", 2, HorizontalAlignment.Right);

			Show(11, 12, 4, "STATUS", -1, HorizontalAlignment.Left);
			Show(11, 18, 28, "STATUS_DESCR", -1, HorizontalAlignment.Left);

			Show(12, 12, 1, "PENDING_YN", -1, HorizontalAlignment.Left);

			grid = Grid(14, 1, 8, 100, "history", gridColumns, database.AxiogrLines);
			grid.ReadOnly = true;
		}
		#endregion
	}
}

/*
 * Edits work-note records: a header with type code, series and number, a customer and
 * installation, one item to repair, appointment and technician fields, and a grid of priced lines
 * with their totals. The form keeps four records. workNoteRec is what the screen binds to.
 * originalWorkNoteRec holds the same key as it was loaded, so update and delete can remove it.
 * custRec and invCodeRec are the customer and type that the validators and numbering read. Field
 * validators fill these records and call recalculateAllLines before recalculateTotals. The save
 * hooks write everything in one driver transaction, and an update deletes the original and then
 * inserts the edited copy.
 */
#region Using directives

using System;

using System.Windows.Forms;

using EvriRio;
using Em.Artabl;
using Em.Artabl.Records;

using Em.Strategies;

#endregion

namespace Em
{
	/// <summary>
	/// Overrides the StatefulModelForm hooks for drawing, binding, loading and saving. Which
	/// controls are editable is decided by the current state: Inserting, ConvertEditing, Editing or
	/// Showing.
	/// </summary>
	public class WorkNoteForm : StatefulModelForm
	{
		#region Fields

		/// <summary>
		/// Source of every table, lookup, setting, flag and license value used here. It must be set
		/// before prepareGridColumns runs, because the column widths and decimals read
		/// CompanySettings.
		/// </summary>
		private EmDatabase database;

		/// <summary>
		/// The record being edited and shown. IModel returns it, so every Get, Show and the "Lines"
		/// grid bind to its attributes.
		/// </summary>
		private WorkNoteRec workNoteRec;
		/// <summary>
		/// A second copy loaded at the same key in onLoadRec. onUpdateRec and onDeleteRec post it
		/// with false and delete it, and they read its PrnFlag, so changes made on screen never
		/// touch it.
		/// </summary>
		private WorkNoteRec originalWorkNoteRec;
		/// <summary>
		/// Type record for the current INVCODE. Numbering calls and line updates take it.
		/// invCodeHandler replaces it, and a failed lookup leaves it null.
		/// </summary>
		private WorkNoteTypeArtablRec invCodeRec;
		/// <summary>
		/// The selected customer. Line validators refuse input while its CustNo is blank, and
		/// checkPlafon reads its balance and limit.
		/// </summary>
		private CustomerRec custRec;

		private QuarofenGrid grid;
		/// <summary>
		/// Built once in the constructor and passed to every Grid call, so the Get and Show layouts
		/// share the same column order.
		/// </summary>
		private QuarofenGridColumnCollection gridColumns;

		/// <summary>
		/// Null until onDoRecordGets or onDoRecordShows creates it, which is why every icon update
		/// checks for null first.
		/// </summary>
		private QuarofenButton commentsButton;

		#endregion

		#region Initialization

		/// <summary>
		/// The order matters. database is needed by prepareGridColumns, and the records must exist
		/// before onClearRec, which calls Clear on each of them.
		/// </summary>
		public WorkNoteForm(EmDatabase database)
		{
			this.database = database;

			this.Caption = "Δελτία Εργασίας";

			this.allowConversion = true;
			this.requireF10forReads = true;
			this.validateReadsCancelation = true;

			prepareGridColumns();
			onDrawScreen();

			// All four records come from their tables' Create, so they exist for the life of the
			// form and are reused by Clear and LoadRec rather than replaced. The one exception is
			// invCodeRec, which the lookups reassign.
			workNoteRec = (WorkNoteRec)(database.WorkNotes.Create());
			originalWorkNoteRec = (WorkNoteRec)(database.WorkNotes.Create());
			invCodeRec = (WorkNoteTypeArtablRec)(database.Artabl.WorkNoteTypes.Create());
			custRec = (CustomerRec)(database.Customers.Create());

			// Sets the insert defaults (series, date, time, completed flag, ship-via) on the new
			// empty records.
			onClearRec();
		}

		/// <summary>
		/// The first seven columns are always added in this order, so QTY always sits at index 3,
		/// which grid_BeforeEdit and advanceCell depend on. Optional columns are appended after
		/// them. For example, with both warehouses and lots enabled, APXVROS is at index 7 and
		/// LOT_ID at index 8.
		/// </summary>
		private void prepareGridColumns()
		{

			gridColumns = new QuarofenGridColumnCollection();
			// Each column pairs a bound line attribute with a caption, a width and a validator
			// that runs when the cell is left.
			gridColumns.Add(new QuarofenGridColumn("ITEM", "Κωδικός", 18, new QuarofenTextBoxValidateHandler(itemCodeValid)));
			gridColumns.Add(new QuarofenGridColumn("DESCRIP", "Περιγραφή", 35, new QuarofenTextBoxValidateHandler(itemDescripValid)));
			gridColumns.Add(new QuarofenGridColumn("TAXCODE", "ΦΠΑ", 3, new QuarofenTextBoxValidateHandler(itemTaxCodeValid)));
			// Quantity keeps three decimals. Price and extended price use the company's
			// PriceDecimalDigits, and discount keeps two.
			gridColumns.Add(new QuarofenGridColumn("QTY", "Ποσότητα", 12, 3, HorizontalAlignment.Right, new QuarofenTextBoxValidateHandler(itemQtyValid)));
			gridColumns.Add(new QuarofenGridColumn("PRICE", "Τιμή", 12, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right, new QuarofenTextBoxValidateHandler(itemPriceValid)));
			gridColumns.Add(new QuarofenGridColumn("DISC", "Εκπτ%", 8, 2, HorizontalAlignment.Right, new QuarofenTextBoxValidateHandler(itemDiscValid)));
			gridColumns.Add(new QuarofenGridColumn("EXTPRICE", "Συν. αξία", 15, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right, new QuarofenTextBoxValidateHandler(itemExtPriceValid)));

			// WareHouse
			if (database.Environment.License.Special_ManyWarehouses && database.Environment.Flags.IsOn(EmFlags.ShowWarehouseColumn))
			{
				gridColumns.Add(new QuarofenGridColumn("APXVROS", "Χώρος", 5, new QuarofenTextBoxValidateHandler(itemXvrosValid)));
			}

			// Item dimensions
			if (database.Environment.Flags.IsOn(EmFlags.ShowDimensionsColumns) && database.Environment.License.Special_ItemDimensions)
			{
				gridColumns.Add(new QuarofenGridColumn("DIM_COLOR", "Χρώμα", 4, new QuarofenTextBoxValidateHandler(itemDimColorValid)));
				gridColumns.Add(new QuarofenGridColumn("DIM_SIZE", "Μέγεθος", 4, new QuarofenTextBoxValidateHandler(itemDimSizeValid)));
				gridColumns.Add(new QuarofenGridColumn("DIM_3D", "Δ.3", 4, new QuarofenTextBoxValidateHandler(itemDim3DValid)));
			}

			// Item Lots
			if (database.Environment.Flags.IsOn(EmFlags.ShowLotColumns) && database.Environment.License.Special_ItemLots)
			{
				gridColumns.Add(new QuarofenGridColumn("LOT_ID", "Αρ. Παρτίδας", 18, new QuarofenTextBoxValidateHandler(itemLotValid)));
			}

			// References
			if (database.Environment.Flags.IsOn(EmFlags.ShowRefColumns))
			{
				// Reference has no validator and passes -1 for decimals, so whatever is typed is
				// stored as entered.
				gridColumns.Add(new QuarofenGridColumn("REFERENCE", "Αναφορά", 30, -1, HorizontalAlignment.Left, null));
			}

		}

		#endregion

		#region Implementation of BaseForm

		/// <summary>
		/// The base form binds and reads this record, so it must stay the same object that the
		/// validators modify.
		/// </summary>
		public override IModel IModel
		{
			get { return workNoteRec; }
		}

		/// <summary>
		/// codes and captions are left as passed when the record has no related type or its PaCode
		/// is empty, so no conversion targets are offered. Otherwise ConversionStrategy fills both
		/// arrays from that type's ConversionInfo.
		/// </summary>
		protected override void onGetConversions(ref string[] codes, ref string[] captions)
		{
			if (workNoteRec.RelatedInvCode == null || workNoteRec.RelatedInvCode.PaCode.Length == 0)
			{
				return;
			}
			else
			{
				ConversionStrategy strategy = new ConversionStrategy(database, workNoteRec.RelatedInvCode.ConversionInfo, Em.Artabl.Pin.WorkNoteTypes);
				strategy.GetConversions(ref codes, ref captions);
			}
		}

		/// <summary>
		/// Turns the loaded note into a new one of type code. The current key is copied into the PO
		/// fields before InvCode is overwritten. Done in the other order, the PO fields would
		/// receive the new code.
		/// </summary>
		protected override void onStartConversion(string code, string caption)
		{
			workNoteRec.PoCode = workNoteRec.InvCode;
			workNoteRec.PoSeira = workNoteRec.InvSeira;
			workNoteRec.PoNum = workNoteRec.InvNo;
			workNoteRec.PoDate = workNoteRec.InvDate;

			// Each line keeps only its undelivered quantity. QTY 10 with QTY1 4 becomes QTY 6, and
			// QTY 3 with QTY1 5 becomes 0 because of Math.Max. QTY1 then restarts at 0.
			foreach (IModel invLine in workNoteRec.RelatedModelList("Lines"))
			{
				decimal invQty = Cv.ToDecimal(invLine["QTY"]);
				decimal deliveredQty = Cv.ToDecimal(invLine["QTY1"]);
				decimal remainingQty = invQty - deliveredQty;
				invLine["QTY"] = Math.Max(remainingQty, 0);
				invLine["QTY1"] = 0m;
			}

			// invCodeRec is reloaded for the target code, because the later numbering in
			// onSaveConvertedRec reads it.
			invCodeRec = (WorkNoteTypeArtablRec)database.Artabl.WorkNoteTypes.LoadRec(code);
			workNoteRec.InvCode = code;
			workNoteRec["INVCODE-DESCR"] = caption;
			workNoteRec.InvSeira = workNoteRec.InvSeira;
			// A zero number makes onSaveConvertedRec take the next free number. PrnFlag 0 marks
			// the new document as not printed.
			workNoteRec.InvNo = 0;
			workNoteRec.PrnFlag = 0;
		}

		#endregion

		#region Custom Logic

		/// <summary>
		/// Copies the customer's number, company, price code, discount and route into the header,
		/// then refreshes each line's tax code for that customer. It is also called after
		/// custRec.Clear(), which pushes the empty values into the header.
		/// </summary>
		private void custRecToWorkNoteRec()
		{
			workNoteRec.CustNo = custRec.CustNo;
			workNoteRec.Company = custRec.Company;
			workNoteRec.PriceCode = custRec.PriceCode;
			workNoteRec.DiscPerCent = custRec.Discount;

			workNoteRec.Dromologio = custRec.Dromologio;
			// The route description is set here by code because it is shown in showExtraData.
			workNoteRec["DROM-DESCR"] = database.Artabl.Dromologia.GetDescription(workNoteRec.Dromologio);

			// Each line's item is reloaded by its ITEM code so that EmLogic can choose the tax
			// code from type, customer and item together.
			foreach (IModel invCodeLine in (ModelList)workNoteRec["Lines"])
			{
				ItemRec item = database.Items.LoadRec(Cv.ToString(invCodeLine["ITEM"]));
				EmLogic.UpdateInvoiceLineTaxCode(true, workNoteRec, invCodeLine, invCodeRec, custRec, item);
			}

			// Lines are recalculated before totals here and everywhere else in the class. The new
			// header DiscPerCent must reach each line before the header is totalled.
			recalculateAllLines();
			recalculateTotals();

			// εμφάνιση σχολίων
			if (database.Environment.Flags.IsOn(EmFlags.ShowComments) && custRec.Notes.Trim().Length > 0)
			{
				Quest.Inform(custRec.Notes, this, "Σχόλιο πελάτη");
			}
		}

		/// <summary>
		/// EmLogic fills the grid line from the item, the customer and the type, including the
		/// three dimension codes that the popup search returned.
		/// </summary>
		private void itemRecToWorkNoteLineRec(
			ItemRec itemRec,
			string dimColorCode,
			string dimSizeCode,
			string dim3dCode,
			IModel invLine)
		{
			EmLogic.ItemRecToInvoiceLineRec(true, workNoteRec, invLine, invCodeRec, custRec, itemRec, dimColorCode, dimSizeCode, dim3dCode);

			// εμφάνιση σχολίων
			if (database.Environment.Flags.IsOn(EmFlags.ShowComments) && itemRec.Notes.Trim().Length > 0)
			{
				Quest.Inform(itemRec.Notes, this, "Σχόλιο είδους");
			}
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Form shortcuts. "cancelable" means an insert or modify is in progress, and "selecting"
		/// means browsing. F8 (new lot) works only while editing, and Ctrl+P only on a saved ticket
		/// (Editing or Showing). The notes keys work in any state, and the memo opens read-only
		/// outside editing.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// editing covers Editing and Showing but not Inserting or ConvertEditing, so Ctrl+P
			// never prints a note that has not been saved.
			bool cancelable = (state == ModelFormState.Inserting || state == ModelFormState.ConvertEditing || state == ModelFormState.Editing);
			bool selecting = (state == ModelFormState.Showing);
			bool editing = (state == ModelFormState.Editing || state == ModelFormState.Showing);

			// Each key is compared as an exact combination, so plain F7 does not match Shift+F7 or
			// Ctrl+F7.
			if ((cancelable || selecting) && (keyData == Keys.F5))
			{
				showExtraData();
				return true;
			}
			else if ((cancelable || selecting) && (keyData == Keys.F7))
			{
				showSparePartItem();
				return true;
			}
			else if ((cancelable || selecting) && (keyData == (Keys.F7 | Keys.Shift)))
			{
				showPerson();
				return true;
			}
			else if ((cancelable || selecting) && (keyData == (Keys.F7 | Keys.Control)))
			{
				showMainItem();
				return true;
			}
			else if ((cancelable) && (keyData == Keys.F8))
			{
				newLot();
				return true;
			}
			else if ((cancelable || selecting) && (keyData == (Keys.F8 | Keys.Shift)))
			{
				serialNumbers();
				return true;
			}
			else if (editing && (keyData == (Keys.P | Keys.Control)))
			{
				print();
				return true;
			}
			else if (keyData == (Keys.S | Keys.Alt))
			{
				showSxolia();
				return true;
			}
			else if (keyData == (Keys.S | Keys.Control | Keys.Alt))
			{
				showLineSxolia();
				return true;
			}
			else
			{
				// Any other key goes to the base form's own handling.
				return base.ProcessCmdKey(ref msg, keyData);
			}
		}

		/// <summary>
		/// An empty code is refused. A successful lookup normalises text to the stored PaCode and
		/// sets the series to SuggestedSeries with a floor of 1, so 0 becomes 1 and 3 stays 3. A
		/// null lookup result is stored in invCodeRec before it is refused.
		/// </summary>
		private bool invCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			if (text.Length == 0)
			{
				return false;
			}
			else
			{
				invCodeRec = (WorkNoteTypeArtablRec)database.Artabl.WorkNoteTypes.UserLookup(text, this);
				if (invCodeRec == null)
				{
					return false;
				}
				else
				{
					text = invCodeRec.PaCode;
					workNoteRec["INVCODE-DESCR"] = invCodeRec.PaDescr;
					workNoteRec.InvSeira = Math.Max(invCodeRec.SuggestedSeries, 1);
					return true;
				}
			}
		}

		/// <summary>
		/// An empty series becomes "1" and is accepted, and values outside 1 to 15 are refused. A
		/// valid series in Inserting or ConvertEditing also proposes the next number for it. In
		/// other states the number is left as it is.
		/// </summary>
		private bool seiraHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			if (text.Length == 0)
			{
				text = "1";
				return true;
			}
			else
			{
				int invSeira = Cv.ToInteger(text);
				if (invSeira < 1 || invSeira > 15)
				{
					return false;
				}
				else
				{
					if (state == ModelFormState.Inserting || state == ModelFormState.ConvertEditing)
					{
						workNoteRec.InvNo = EmLogic.GetNextInvoiceNum(database, Em.Artabl.Pin.WorkNoteTypes, invCodeRec, invSeira);
					}
					return true;
				}
			}
		}

		/// <summary>
		/// Typed numbers are checked only while inserting. In every other state the handler
		/// refuses, and onDoRecordGets makes the field read-only outside Inserting as well.
		/// </summary>
		private bool invNoHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			if (state == ModelFormState.Inserting)
			{
				// Without a two-character type code and its record, the handler shows a message
				// and then accepts, skipping the checks below.
				if (workNoteRec.InvCode.Length != 2 || invCodeRec == null)
				{
					Quest.Inform("Πρέπει πρώτα να συμπληρώσετε κωδικό παραστατικού.", this, null);
					return true;
				}

				int invoiceNo = Cv.ToInteger(text);
				if (invoiceNo == 0)
				{
					return false;
				}

				// The key is INVCODE, SEIRA and INVNO, so a number already used in the same type
				// and series is refused.
				PrimaryKey idValues = new PrimaryKey();
				idValues["INVCODE"] = workNoteRec.InvCode;
				idValues["SEIRA"] = workNoteRec.InvSeira;
				idValues["INVNO"] = invoiceNo;
				if (workNoteRec.Table.RecExists(idValues))
				{
					// Αν υπάρχει ήδη, σταματάμε
					Quest.Inform("Το παραστατικό με αυτόν τον αριθμό υπάρχει ήδη.", this, null);
					return false;
				}

				// A number above 1 that differs from the suggested next number needs confirmation.
				// For example, if the suggestion is 42 and 45 is typed, the user is asked. Number
				// 1 skips this comparison.
				if (invoiceNo > 1)
				{
					// Αν είναι προτεινόμενος, πρέπει να συμφωνεί με αυτόν που βρίσκουμε στο invoicelast και στα invoices
					int recommendedInvoiceNo = EmLogic.GetNextInvoiceNum(database, Em.Artabl.Pin.WorkNoteTypes, invCodeRec, workNoteRec.InvSeira);
					if (invoiceNo != recommendedInvoiceNo)
					{
						if (!Quest.Confirm("Ο αριθμός θα έπρεπε να είναι " + recommendedInvoiceNo.ToString() + "\r\n\r\nΕίστε σίγουρος;", this))
						{
							return false;
						}
					}
				}

				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Empty text clears the customer and pushes the blanks into the header. Text equal to the
		/// current CustNo is accepted without a new lookup, so leaving the field unchanged does not
		/// rerun custRecToWorkNoteRec.
		/// </summary>
		private bool custNoHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			if (text.Length == 0)
			{
				custRec.Clear();
				custRecToWorkNoteRec();
				return true;
			}
			else if (text != workNoteRec.CustNo)
			{
				PrimaryKey searchStrategyResult = SearchStrategy.SearchingFor(custRec.Table, "CUSTNO", text, this);
				if (searchStrategyResult == null)
				{
					return false;
				}
				else
				{
					CustomerRec foundCustomer = (CustomerRec)(database.Customers.LoadRec(searchStrategyResult));
					if (foundCustomer != null)
					{
						// Found customers are copied into the existing custRec object rather than
						// replacing it.
						custRec.CopyFrom(foundCustomer);
					}

					// A customer is blocked when QuarofenStr.Yes accepts Blocked or its value is
					// in the class "ΠπPp". custRec is then cleared and the entry refused. The same
					// test is repeated in companyHandler, installationHandler and afmHandler.
					if (QuarofenStr.Yes(custRec.Blocked) || QuarofenStr.CharClass(custRec.Blocked, "ΠπPp"))
					{
						Quest.Inform("Ο πελάτης είναι μπλοκαρισμένος", this);
						custRec.Clear();
						return false;
					}

					custRecToWorkNoteRec();

					// The text is replaced by the stored number, so the field shows the customer's
					// own form of the code.
					text = custRec.CustNo;
					return true;
				}
			}
			else
			{
				return true;
			}

		}

		/// <summary>
		/// Search by company name, which applies only while no customer number is set. Once a
		/// number exists, any company text is accepted as typed.
		/// </summary>
		private bool companyHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			if (text.Length == 0)
			{
				custRec.Clear();
				custRecToWorkNoteRec();
				return true;
			}

			if (workNoteRec.CustNo.Length > 0)
			{
				// Αν έχει δοθεί κωδικός πελάτη, δε χρειάζεται να συμπληρωθεί και η επωνυμία
				return true;
			}
			else
			{
				PrimaryKey searchStrategyResult = SearchStrategy.SearchingFor(custRec.Table, "COMPANY", text, this);
				if (searchStrategyResult == null)
				{
					return false;
				}
				else
				{
					// Unlike custNoHandler, this handler loads straight into custRec through
					// LoadRec instead of copying from a separate record.
					custRec.LoadRec(searchStrategyResult);
					if (QuarofenStr.Yes(custRec.Blocked) || QuarofenStr.CharClass(custRec.Blocked, "ΠπPp"))
					{
						Quest.Inform("Ο πελάτης είναι μπλοκαρισμένος", this);
						custRec.Clear();
						return false;
					}

					custRecToWorkNoteRec();

					text = custRec.Company;
					return true;
				}
			}
		}

		/// <summary>
		/// boundObj is the record bound to the field, and INSTNO-DESCR is written on it.
		/// </summary>
		private bool installationHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			IModel o = boundObj as IModel;

			if (text.Length == 0)
			{
				o["INSTNO-DESCR"] = string.Empty;
				return true;
			}

			string uslFragment = string.Empty;
			// When a customer is set, the search is limited to that customer's installations. The
			// value is formatted by the driver before it goes into the fragment.
			if (workNoteRec.CustNo.Length > 0)
			{
				uslFragment = "CUSTNO = " + database.Driver.FormatString(workNoteRec.CustNo);
			}
			PrimaryKey searchStrategyResult = SearchStrategy.SearchingFor(database.Installations, "INSTNO", text, uslFragment, ownerForm);
			if (searchStrategyResult == null)
			{
				return false;
			}

			InstallationRec selectedInst = (InstallationRec)(database.Installations.LoadRec(searchStrategyResult));
			if (selectedInst == null)
			{
				return false;
			}

			// Locate Customer And Installation
			text = selectedInst.InstallationNo;
			o["INSTNO-DESCR"] = selectedInst.Description;

			// With no customer yet, the customer is taken from the chosen installation. The
			// blocked-customer check then applies just as it does when typing a customer number.
			if (workNoteRec.CustNo.Length == 0)
			{
				// Βάζουμε τον πελάτη από εκείνης της εγκατάστασης.
				CustomerRec selectedCust = database.Customers.LoadRec(selectedInst.CustNo);
				if (selectedCust != null)
				{
					custRec.CopyFrom(selectedCust);
				}

				if (QuarofenStr.Yes(custRec.Blocked) || QuarofenStr.CharClass(custRec.Blocked, "ΠπPp"))
				{
					Quest.Inform("Ο πελάτης είναι μπλοκαρισμένος", this);
					custRec.Clear();
					return false;
				}

				custRecToWorkNoteRec();
			}

			return true;
		}

		/// <summary>
		/// Validates the single item to repair in the header, not a grid line. Clearing the code
		/// also clears the description and the serial number.
		/// </summary>
		private bool itemNoHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			if (text.Length == 0)
			{
				workNoteRec.Item = string.Empty;
				workNoteRec.Descrip = string.Empty;
				workNoteRec.SerialNo = string.Empty;
				return true;
			}

			PrimaryKey searchStrategyResult = SearchStrategy.SearchingFor(database.Items, "ITEM", text, ownerForm);
			if (searchStrategyResult == null)
			{
				return false;
			}

			// If the key is found but LoadRec returns null, the typed text is still accepted
			// unchanged.
			ItemRec item = (ItemRec)(database.Items.LoadRec(searchStrategyResult));
			if (item != null)
			{
				workNoteRec.Item = item.Item;
				workNoteRec.Descrip = item.Descrip;
				text = item.Item;
			}
			return true;

		}

		/// <summary>
		/// Searches items by description only while no item code is set. With a code present, any
		/// description text is accepted.
		/// </summary>
		private bool itemDescripHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			// Αν δοθεί κωδικός είδους, δε χρειάζεται να δώσουμε και περιγραφή
			if (workNoteRec.Item.Length > 0)
			{
				return true;
			}

			if (text.Length == 0)
			{
				return true;
			}

			PrimaryKey searchStrategyResult = SearchStrategy.SearchingFor(database.Items, "DESCRIP", text, ownerForm);
			if (searchStrategyResult == null)
			{
				return false;
			}

			ItemRec item = (ItemRec)(database.Items.LoadRec(searchStrategyResult));
			if (item != null)
			{
				workNoteRec.Item = item.Item;
				workNoteRec.Descrip = item.Descrip;
				text = item.Descrip;
			}
			return true;
		}

		/// <summary>
		/// When an item is set, the search is limited to serial numbers of that item. Choosing a
		/// serial also sets the header item and description from the serial record.
		/// </summary>
		private bool itemSnHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			if (text.Length == 0)
			{
				return true;
			}

			string uslFragment = string.Empty;
			if (workNoteRec.Item.Length > 0)
			{
				uslFragment = "ITEM = " + database.Driver.FormatString(workNoteRec.Item);
			}
			PrimaryKey searchStrategyResult = SearchStrategy.SearchingFor(database.ItemSerialNums, "SN", text, uslFragment, ownerForm);
			if (searchStrategyResult == null)
			{
				return false;
			}

			ItemSerialNumRec sn = (ItemSerialNumRec)(database.ItemSerialNums.LoadRec(searchStrategyResult));
			if (sn != null)
			{
				workNoteRec.Item = sn.Item;
				workNoteRec.Descrip = sn.Descrip;
				workNoteRec.SerialNo = sn.SerialNum;
				text = sn.SerialNum;
			}
			return true;
		}

		/// <summary>
		/// Always accepts. The text is replaced by its round trip through Cv.ToDateTime and
		/// Cv.ToString, so the field keeps the converted form.
		/// </summary>
		private bool appDateHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{

			DateTime rdgDatetext = Cv.ToDateTime(text);
			text = Cv.ToString(rdgDatetext);
			return true;
		}

		/// <summary>
		/// Always accepts. Exactly four characters whose Cv.ToInteger value is above zero get a
		/// colon inserted, so "1415" becomes "14:15". Any other text is left as typed.
		/// </summary>
		private bool appTimeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			if (text.Length == 4 && Cv.ToInteger(text) > 0)
			{
				text = QuarofenStr.SubStr(text, 0, 2) + ":" + QuarofenStr.SubStr(text, 2, 2);
			}
			return true;
		}

		private bool technicianHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			// The lookup writes TECHNICIAN_DESCR on the bound record. The fourth argument is true
			// here, while it is false for payment terms.
			return database.Artabl.Technicians.UserLookupValidate(ref text, boundObj, "TECHNICIAN_DESCR", true, ownerForm);
		}

		/// <summary>
		/// Same round trip as appDateHandler, used for the start and completion dates.
		/// </summary>
		private bool dateHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{

			DateTime rdgDatetext = Cv.ToDateTime(text);
			text = Cv.ToString(rdgDatetext);
			return true;
		}

		/// <summary>
		/// Any input is normalised to "N" when QuarofenStr.Yes accepts it, and to "O" otherwise.
		/// </summary>
		private bool yesNoHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			bool yesNo = QuarofenStr.Yes(text);
			text = yesNo ? "N" : "O";
			return true;
		}

		/// <summary>
		/// Looks up a customer by AFM only when no customer number is set yet, and empty text is
		/// accepted. The text is normalised to the customer's stored Afm.
		/// </summary>
		private bool afmHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			if (text.Length == 0)
			{
				return true;
			}

			if (workNoteRec.CustNo.Length > 0)
			{
				// Αν έχει δοθεί και ήδη κωδικός πελάτη, μην ξαναβάζουμε άλλον πελάτη
				return true;
			}

			PrimaryKey searchStrategyResult = SearchStrategy.SearchingFor(custRec.Table, "AFM", text, this);
			if (searchStrategyResult == null)
			{
				return false;
			}
			else
			{
				custRec.LoadRec(searchStrategyResult);
				if (QuarofenStr.Yes(custRec.Blocked) || QuarofenStr.CharClass(custRec.Blocked, "ΠπPp"))
				{
					Quest.Inform("Ο πελάτης είναι μπλοκαρισμένος", this);
					custRec.Clear();
					return false;
				}

				custRecToWorkNoteRec();

				text = custRec.Afm;
				return true;
			}

		}

		/// <summary>
		/// Refuses a date that gives DateTime.MinValue or is later than the license expiry. A date
		/// that differs from the record's current date and is not today gets a warning but is still
		/// accepted, for example one day ahead of today.
		/// </summary>
		private bool invDateHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			DateTime newDate = Cv.ToDateTime(text);
			if (newDate == DateTime.MinValue)
			{
				return false;
			}

			// Να μην ξεπερνά το expiry date
			if (newDate > database.Environment.License.Expires)
			{
				Quest.Inform("Η Άδεια Χρήσης επιτρέπει εγγραφές έως τις " + Cv.ToString(database.Environment.License.Expires), this);
				return false;
			}

			// An async ot hmeromenia or twrinh
			if (newDate.Date != workNoteRec.InvDate.Date)
			{
				if (newDate.Date > DateTime.Today)
				{
					Quest.Inform("Προσοχή! Μελλοντική ημερομηνία", this);
				}
				else if (newDate.Date < DateTime.Today)
				{
					Quest.Inform("Προσοχή! Η ημερομηνία έχει παρέλθει", this);
				}
			}

			text = Cv.ToString(newDate);

			return true;
		}

		private bool payTermsHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			// An empty code is refused. Otherwise the lookup writes PTERMS-DESCR on workNoteRec
			// itself rather than on boundObj.
			if (text.Length == 0)
			{
				return false;
			}
			else
			{
				return database.Artabl.PaymentTerms.UserLookupValidate(ref text, workNoteRec, "PTERMS-DESCR", false, this);
			}
		}

		/// <summary>
		/// Unchanged text is accepted without recalculating. The percentage must be at least 0 and
		/// below 100. It becomes the header discount that recalculateLine applies to every line,
		/// and focus then moves to the grid.
		/// </summary>
		private bool totalsDiscHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			if (!sender.Modified)
			{
				return true;
			}

			decimal discPercent = Cv.ToDecimal(text);
			if (discPercent < 0 || discPercent >= 100)
			{
				return false;
			}

			workNoteRec.DiscPerCent = discPercent;

			recalculateAllLines();
			recalculateTotals();
			text = Cv.ToString(discPercent);
			grid.Focus();

			return true;
		}

		/// <summary>
		/// The amount is converted to a header percentage by
		/// get_DiscountPercent_BasedOn_DiscountAmount, which returns -1 to mean refused.
		/// </summary>
		private bool totalsDiscAmtHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			if (!sender.Modified)
			{
				return true;
			}

			decimal totalDiscAmount = Cv.ToDecimal(text);
			if (totalDiscAmount < 0)
			{
				return false;
			}

			decimal newTotalDiscPercent = get_DiscountPercent_BasedOn_DiscountAmount(totalDiscAmount);
			if (newTotalDiscPercent == -1)
			{
				return false;
			}
			else
			{
				workNoteRec.DiscPerCent = newTotalDiscPercent;
				recalculateAllLines();
				recalculateTotals();
				text = Cv.ToString(totalDiscAmount);
				grid.Focus();

				return true;
			}
		}

		/// <summary>
		/// The wanted net value is converted to a header percentage. A -1 from
		/// get_DiscountPercent_BasedOn_CleanAmount means the value was too high and has already
		/// been reported.
		/// </summary>
		private bool totalsCleanValueHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			if (!sender.Modified)
			{
				return true;
			}

			decimal cleanValue = Cv.ToDecimal(text);

			if (cleanValue < 0)
			{
				return false;
			}

			decimal newDisc = get_DiscountPercent_BasedOn_CleanAmount(cleanValue);
			if (newDisc == -1)
			{
				return false;
			}
			else
			{
				workNoteRec.DiscPerCent = newDisc;
				recalculateAllLines();
				recalculateTotals();
				text = Cv.ToString(cleanValue);
				grid.Focus();

				return true;
			}
		}

		/// <summary>
		/// The header discount is first reset to 0 and everything recalculated, so InvoiceAmount is
		/// the undiscounted total. The percentage is then 100 times (1 minus final /
		/// InvoiceAmount): with a total of 200 and a final of 150 the ratio is 0.75, giving 25%. A
		/// zero total gives ratio 0 and so 100%.
		/// </summary>
		private bool totalsFinalHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			if (!sender.Modified)
			{
				return true;
			}

			decimal finalAmount = Cv.ToDecimal(text);

			if (finalAmount < 0)
			{
				return false;
			}

			workNoteRec.DiscPerCent = 0;
			recalculateAllLines();
			recalculateTotals();

			decimal discountRatio;
			discountRatio = (workNoteRec.InvoiceAmount == 0 ? 0 : (finalAmount / workNoteRec.InvoiceAmount));
			workNoteRec.DiscPerCent = (1 - discountRatio) * 100;

			recalculateAllLines();
			recalculateTotals();
			text = Cv.ToString(finalAmount);
			grid.Focus();

			return true;
		}

		/// <summary>
		/// Like every line validator, this refuses input until a customer is set. The popup search
		/// returns the item code and up to three dimension codes, which are passed on when the line
		/// is filled.
		/// </summary>
		private bool itemCodeValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			IModel o = boundObj as IModel;

			if (!isCustomerSelected())
			{
				return false;
			}

			string resultItemCode = string.Empty, resultDimColor = string.Empty, resultDimSize = string.Empty, resultScale3d = string.Empty;
			ItemCodeSearchStrategy strategy = new ItemCodeSearchStrategy(database);
			if (!strategy.SearchWithPopup(
				text,
				ref resultItemCode,
				ref resultDimColor,
				ref resultDimSize,
				ref resultScale3d,
				this))
			{
				return false;
			}

			ItemRec item = database.Items.LoadRec(resultItemCode);
			if (item == null)
			{
				Quest.Inform("Το είδος '" + resultItemCode + "' δεν βρέθηκε", this);
				return false;
			}

			// Blocked items use only QuarofenStr.Yes, not the extra character class that customers
			// are tested with.
			if (QuarofenStr.Yes(item.Blocked))
			{
				Quest.Inform("Το είδος είναι μπλοκαρισμένο", this);
				return false;
			}

			itemRecToWorkNoteLineRec(item, resultDimColor, resultDimSize, resultScale3d, o);
			text = item.Item;
			return true;
		}

		private bool itemDescripValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			if (!isCustomerSelected())
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// A one-character entry is padded for the lookup, so "5" is searched as "05". A result
		/// that starts with 0 is cut to its second character, so "05" is stored as "5", and only
		/// that single character is kept.
		/// </summary>
		private bool itemTaxCodeValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			IModel o = boundObj as IModel;

			if (!isCustomerSelected())
			{
				return false;
			}

			if (text.Length == 0)
			{
				return false;
			}

			string theCode = text;
			if (theCode.Length == 1)
			{
				theCode = "0" + theCode;
			}
			ArtablRec taxCatRec = (ArtablRec)database.Artabl.FpaCategories.UserLookup(theCode, this);
			if (taxCatRec == null)
			{
				return false;
			}
			string resultTaxCode = taxCatRec.PaCode;
			if (resultTaxCode.Length > 1 && resultTaxCode.StartsWith("0"))
			{
				resultTaxCode = resultTaxCode.Substring(1, 1);
			}
			o["TAXCODE"] = resultTaxCode;
			text = resultTaxCode;
			return true;
		}

		/// <summary>
		/// Stores the quantity with no range check. The line and the totals are recalculated
		/// afterwards in grid_AfterEdit.
		/// </summary>
		private bool itemQtyValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			IModel lineRec = boundObj as IModel;

			if (!isCustomerSelected())
			{
				return false;
			}

			decimal newQty = Cv.ToDecimal(text);
			lineRec["QTY"] = newQty;
			text = Cv.ToString(newQty);


			return true;
		}

		private bool itemPriceValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			IModel lineRec = boundObj as IModel;

			if (!isCustomerSelected())
			{
				return false;
			}

			decimal newPrice = Cv.ToDecimal(text);
			lineRec["PRICE"] = newPrice;
			text = Cv.ToString(newPrice);

			return true;
		}

		/// <summary>
		/// A line discount from 0 to 100 inclusive is accepted, so 100 is allowed here while the
		/// header percentage in totalsDiscHandler must stay below 100.
		/// </summary>
		private bool itemDiscValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			IModel lineRec = boundObj as IModel;

			if (!isCustomerSelected())
			{
				return false;
			}

			decimal newDisc = Cv.ToDecimal(text);
			if (newDisc < 0 || newDisc > 100)
			{
				return false;
			}
			lineRec["DISC"] = newDisc;
			text = Cv.ToString(newDisc);

			return true;
		}

		/// <summary>
		/// Works backwards from a typed extended price to a line discount. The base is QTY times
		/// PRICE passed through QuarofenMath.ApplyDiscount with the header percentage. If that base
		/// is 100 and 80 is typed, discAmount is 20 and DISC becomes 20. Typing above the base is
		/// refused.
		/// </summary>
		private bool itemExtPriceValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			IModel lineRec = boundObj as IModel;

			if (!isCustomerSelected())
			{
				return false;
			}

			decimal newExtPrice = Cv.ToDecimal(text);
			decimal qty = Cv.ToDecimal(lineRec["QTY"]);
			decimal price = Cv.ToDecimal(lineRec["PRICE"]);
			decimal currentExtPrice = qty * price;
			currentExtPrice = QuarofenMath.ApplyDiscount(currentExtPrice, workNoteRec.DiscPerCent);
			decimal discAmount = (currentExtPrice - newExtPrice);

			// The zero check comes before the division, so a line without a price is refused
			// instead of dividing by zero.
			if (currentExtPrice == 0)
			{
				Quest.Inform("Δώστε πρώτα την τιμή του είδους", this);
				return false;
			}
			else if (discAmount < 0)
			{
				Quest.Inform("Το ποσό ξεπερνάει την τιμή προ έκπτωσης", this);
				return false;
			}

			// The text is not rewritten. The extended price shown is recomputed from the new DISC
			// when grid_AfterEdit recalculates.
			decimal newDisc = (100 * (discAmount / currentExtPrice));
			lineRec["DISC"] = newDisc;

			return true;
		}


		private bool itemXvrosValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			if (!isCustomerSelected())
			{
				return false;
			}
			// The warehouse lookup passes an empty description attribute, so only the code is
			// validated and normalised.
			return database.Artabl.Warehouses.UserLookupValidate(ref text, boundObj, string.Empty, false, this);
		}

		/// <summary>
		/// An empty lot is allowed. Otherwise the search is limited to lots of the line's current
		/// ITEM, so the item must be entered before the lot.
		/// </summary>
		private bool itemLotValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			IModel lineRec = boundObj as IModel;

			if (!isCustomerSelected())
			{
				return false;
			}

			// Allow empty
			if (text.Length == 0)
			{
				return true;
			}

			string itemCode = Cv.ToString(lineRec["ITEM"]);
			string uslFragment = "ITEM = " + database.Driver.FormatString(itemCode);

			PrimaryKey searchStrategyResult = SearchStrategy.SearchingFor(database.ItemLots, "LOT_ID", text, uslFragment, this);
			if (searchStrategyResult == null)
			{
				return false;
			}

			// The text is normalised to the LotId of the chosen lot.
			ItemLotRec itemLot = (ItemLotRec)(database.ItemLots.LoadRec(searchStrategyResult));
			text = itemLot.LotId;

			return true;
		}

		/// <summary>
		/// The three dimension validators differ only in the index given to EmLogic: 1 for color, 2
		/// for size and 3 for the third dimension, each checked against the line's item.
		/// </summary>
		private bool itemDimColorValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			IModel lineRec = boundObj as IModel;

			if (!isCustomerSelected())
			{
				return false;
			}

			string itemCode = Cv.ToString(lineRec["ITEM"]);
			return EmLogic.ValidateItemDimensionEntry(database, itemCode, 1, ref text, ownerForm);
		}

		private bool itemDimSizeValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			IModel lineRec = boundObj as IModel;

			if (!isCustomerSelected())
			{
				return false;
			}

			string itemCode = Cv.ToString(lineRec["ITEM"]);
			return EmLogic.ValidateItemDimensionEntry(database, itemCode, 2, ref text, ownerForm);
		}

		private bool itemDim3DValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			IModel lineRec = boundObj as IModel;

			if (!isCustomerSelected())
			{
				return false;
			}

			string itemCode = Cv.ToString(lineRec["ITEM"]);
			return EmLogic.ValidateItemDimensionEntry(database, itemCode, 3, ref text, ownerForm);
		}

		/// <summary>
		/// In ConvertEditing only column index 3 (QTY, as the columns are added first in
		/// prepareGridColumns) can be edited. Reordering those first columns would change which one
		/// this is.
		/// </summary>
		private bool grid_BeforeEdit(QuarofenGrid sender, object rowModel, bool usingLetter, char specificLetter, Form ownerForm)
		{
			if (state == ModelFormState.ConvertEditing)
			{
				return sender.CurrentColNo == 3;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Every cell edit recalculates lines and totals before the cursor moves. Down and Up move
		/// one row, and Default hands over to advanceCell. Any other exit mode leaves the cursor
		/// where it is.
		/// </summary>
		private bool grid_AfterEdit(QuarofenGrid sender, object rowModel, QuarofenControlExitMode exitMode, Form ownerForm)
		{
			recalculateAllLines();
			recalculateTotals();

			if (exitMode == QuarofenControlExitMode.Down)
			{
				sender.GoDown(1);
			}
			else if (exitMode == QuarofenControlExitMode.Up)
			{
				sender.GoUp(1);
			}
			else if (exitMode == QuarofenControlExitMode.Default)
			{
				advanceCell(sender, (IModel)rowModel);
			}

			return true;
		}

		/// <summary>
		/// Deleting a row changes the totals, so the same recalculation runs.
		/// </summary>
		private bool grid_AfterDelete(QuarofenGrid sender, Form ownerForm)
		{
			recalculateAllLines();
			recalculateTotals();
			return true;
		}

		#endregion

		#region Popup Windows (custom key routine) 

		/// <summary>
		/// Popup bound to workNoteRec. The fields are read-only while browsing (Showing). The
		/// descriptions are refreshed before Bind, so they show the current codes.
		/// </summary>
		private void showExtraData()
		{

			QuarofenForm frm = new QuarofenForm();
			frm.SetSize(18, 100);
			frm.Text = "Extra Στοιχεία";


			frm.Say(1, 1, "Παρατηρήσεις");
			frm.Say(2, 1, "Πελάτη");
			QuarofenTextBox txtNotesByCust = frm.MemoEdit(1, 13, 87, 4, "NOTES_BY_CUST");
			if (state == ModelFormState.Showing)
			{
				txtNotesByCust.AllowEdit = false;
			}

			frm.Line(5, 1, 100);

			frm.Say(6, 1, "Παρατηρήσεις");
			frm.Say(7, 1, "Τεχνικού");
			QuarofenTextBox txtNotesByTech = frm.MemoEdit(6, 13, 87, 4, "NOTES_BY_TECH");
			if (state == ModelFormState.Showing)
			{
				txtNotesByTech.AllowEdit = false;
			}

			frm.Line(10, 1, 100);

			frm.Say(11, 1, "Δρομολόγιο");
			frm.Say(12, 1, "Μεταφορικό μέσον");
			// Route and ship-via codes can be edited only outside Showing, and their validators
			// write the descriptions back on workNoteRec.
			if (state == ModelFormState.Showing)
			{
				frm.Show(11, 18, 4, "DROM");
				frm.Show(12, 18, 4, "SHIPVIA");
			}
			else
			{
				frm.Get(11, 18, 4, "DROM", new QuarofenTextBoxValidateHandler(customerPopup_DromHandler));
				frm.Get(12, 18, 4, "SHIPVIA", new QuarofenTextBoxValidateHandler(customerPopup_ShipViaHandler));
			}
			frm.Show(11, 24, 18, "DROM-DESCR");
			frm.Show(12, 24, 18, "SHIPVIA-DESCR");
			workNoteRec["DROM-DESCR"] = database.Artabl.Dromologia.GetDescription(workNoteRec.Dromologio);
			workNoteRec["SHIPVIA-DESCR"] = database.Artabl.ShippingMeans.GetDescription(workNoteRec.ShipVia);

			frm.Say(11, 48, "Σχετικό παραστατικό");
			frm.Say(11, 73, "Σρ");
			frm.Say(11, 77, "Αριθμός");
			frm.Say(11, 87, "Ημ/νία");
			if (state == ModelFormState.Showing)
			{
				frm.Show(12, 48, 4, "PO_CODE");
				frm.Show(12, 54, 17, "PO_CODE-DESCR");
				frm.Show(12, 73, 2, "PO_SEIRA");
				frm.Show(12, 77, 8, "PO_NUM");
				frm.Show(12, 87, 10, "PO_DATE");
			}
			else
			{
				// Only PO_CODE has a validator. Series, number and date of the related document
				// are accepted as typed.
				frm.Get(12, 48, 4, "PO_CODE", new QuarofenTextBoxValidateHandler(customerPopup_PoCodeHandler));
				frm.Show(12, 54, 17, "PO_CODE-DESCR");
				frm.Get(12, 73, 2, "PO_SEIRA");
				frm.Get(12, 77, 8, "PO_NUM");
				frm.Get(12, 87, 10, "PO_DATE");
			}
			workNoteRec["PO_CODE-DESCR"] = database.Artabl.WorkNoteTypes.GetDescription(workNoteRec.PoCode);

			frm.Line(13, 1, 100);

			// Custom fields of the WorkNotes domain are added below the last divider, read-only
			// when the state is Showing.
			Em.Strategies.CustomFieldsStrategy.AddCustomFieldsToForm(
				database, CustomFieldDomain.WorkNotes, frm, state == ModelFormState.Showing, 14, 1, 15, 55, 70, 4, 2, 2);

			frm.Bind(workNoteRec);
			frm.ShowDialog(this);
		}

		/// <summary>
		/// Uses the popup that owns the text box, found through FindForm, as the owner of the
		/// lookup, so the lookup opens over the popup rather than over the main form.
		/// </summary>
		private bool customerPopup_DromHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			Form parentOfSender = sender.FindForm();
			return database.Artabl.Dromologia.UserLookupValidate(ref text, workNoteRec, "DROM-DESCR", true, parentOfSender);
		}

		private bool customerPopup_ShipViaHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			Form parentOfSender = sender.FindForm();
			return database.Artabl.ShippingMeans.UserLookupValidate(ref text, workNoteRec, "SHIPVIA-DESCR", true, parentOfSender);
		}

		private bool customerPopup_PoCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			Form parentOfSender = sender.FindForm();
			return database.Artabl.WorkNoteTypes.UserLookupValidate(ref text, workNoteRec, "PO_CODE-DESCR", true, parentOfSender);
		}

		/// <summary>
		/// Opens the customer form in presentation mode keyed by CUSTNO, and does nothing when no
		/// customer is set. showInstallation and showMainItem follow the same pattern with INSTNO
		/// and ITEM.
		/// </summary>
		private void showPerson()
		{
			if (workNoteRec.CustNo.Length == 0)
			{
				return;
			}

			PersonForm frm = new PersonForm(true, database);
			PrimaryKey idValues = new PrimaryKey();
			idValues["CUSTNO"] = workNoteRec.CustNo;
			frm.PresentationMode(idValues);
			frm.ShowDialog(this);
		}

		private void showInstallation()
		{
			if (workNoteRec.InstallationNo.Length == 0)
			{
				return;
			}

			InstallationForm frm = new InstallationForm(database);
			PrimaryKey idValues = new PrimaryKey();
			idValues["INSTNO"] = workNoteRec.InstallationNo;
			frm.PresentationMode(idValues);
			frm.ShowDialog(this);
		}

		/// <summary>
		/// The header's item to repair, reached with Ctrl+F7. showSparePartItem opens the current
		/// grid line's item instead.
		/// </summary>
		private void showMainItem()
		{
			if (workNoteRec.Item.Length == 0)
			{
				return;
			}

			ItemForm frm = new ItemForm(database);
			frm.PresentationMode(new PrimaryKey("ITEM", workNoteRec.Item));
			frm.ShowDialog(this);
		}

		private void showSparePartItem()
		{
			// The row range check also covers an empty grid or no current row (a negative
			// CurrentRowNo).
			int rowNo = grid.CurrentRowNo;
			ModelList lineRecList = workNoteRec.RelatedModelList("Lines");
			if (rowNo < 0 || rowNo >= lineRecList.Count)
			{
				return;
			}

			string itemCode = Cv.ToString(lineRecList[rowNo]["ITEM"]);
			if (itemCode.Length == 0)
			{
				return;
			}

			ItemForm frm = new ItemForm(database);
			PrimaryKey idValues = new PrimaryKey();
			idValues["ITEM"] = itemCode;
			frm.PresentationMode(idValues);
			frm.ShowDialog(this);
		}

		/// <summary>
		/// Creates a lot for the current line's item with today's date as its creation date. The
		/// line's LotId is set only when PopupNewLot returns true, and the lot it returns through
		/// ref is the one used.
		/// </summary>
		private void newLot()
		{
			// ελεγχος αν υπαρχει τρεχουσα γραμμη
			ModelList lineRecList = workNoteRec.RelatedModelList("Lines");
			if (grid.CurrentRowNo < 0 || grid.CurrentRowNo >= lineRecList.Count)
			{
				return;
			}

			WorkNoteItemRec line = (WorkNoteItemRec)(lineRecList[grid.CurrentRowNo]);

			// ελεγχος αν ο κωδικος ειναι κενα
			if (line.Item.Length == 0)
			{
				Quest.Inform("Πρέπει πρώτα να επιλέξετε είδος", this);
				return;
			}

			// εισαγωγη νεας παρτιδας
			ItemLotRec lot = (ItemLotRec)(database.ItemLots.Create());
			lot.Creation = DateTime.Today;
			if (!database.ItemLots.PopupNewLot(this, line.Item, line.Descrip, ref lot))
			{
				return;
			}

			// εισαγωγη αρ. παρτιδας στην τρεχουσα γραμμη
			line.LotId = lot.LotId;
		}

		/// <summary>
		/// The serial-number form is read-only in Showing. The edited list goes back to the line
		/// only when the dialog returns OK, so cancelling leaves the line's list as it was.
		/// </summary>
		private void serialNumbers()
		{
			// ελεγχος αν υπαρχει τρεχουσα γραμμη
			ModelList lineRecList = workNoteRec.RelatedModelList("Lines");
			if (grid.CurrentRowNo < 0 || grid.CurrentRowNo >= lineRecList.Count)
			{
				return;
			}

			WorkNoteItemRec line = (WorkNoteItemRec)(lineRecList[grid.CurrentRowNo]);

			// ελεγχος αν ο κωδικος ειναι κενα
			if (line.Item.Length == 0)
			{
				Quest.Inform("Πρέπει πρώτα να επιλέξετε είδος", this);
				return;
			}

			// ανοιγμα φορμας και επεξεργασια
			ItemLineSerialNumbersForm form = new ItemLineSerialNumbersForm(database, line.Item, (state == ModelFormState.Showing));
			form.SerialNumbersList = line.SerialNumsList;
			if (form.ShowDialog(this) != DialogResult.OK)
			{
				return;
			}

			// επιστροφη περιεχομενων στην τρεχουσα γραμμη
			line.SerialNumsList = form.SerialNumbersList;
		}

		#endregion

		#region Report Methods

		/// <summary>
		/// Each line is recalculated with the header DiscPerCent, so a change to the header
		/// percentage shows only after every line has been recalculated.
		/// </summary>
		private void recalculateLine(IModel lineRec)
		{
			((WorkNoteItemRec)lineRec).Recalculate(workNoteRec.DiscPerCent);
		}

		private void recalculateAllLines()
		{
			foreach (IModel lineRec in workNoteRec.RelatedModelList("Lines"))
			{
				recalculateLine(lineRec);
			}
		}

		/// <summary>
		/// The credit-limit check runs after every recalculation, so while the note stays over the
		/// limit the warning appears again on each edit.
		/// </summary>
		private void recalculateTotals()
		{
			workNoteRec.Recalculate();
			checkPlafon();
		}

		/// <summary>
		/// A null customer or a CustNo of only spaces counts as not selected, and the message is
		/// shown on every refused call.
		/// </summary>
		private bool isCustomerSelected()
		{
			if (custRec == null || custRec.CustNo.Trim().Length == 0)
			{
				Quest.Inform("Πρέπει να ορίσετε πελάτη", this);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Only warns, never refuses. With InvoiceAmount 300, Ypoloipo 800 and Limit 1000, 1100 is
		/// above 1000 and the message appears.
		/// </summary>
		private void checkPlafon()
		{
			if (!database.Environment.Flags.IsOn(EmFlags.CheckLimit))
			{
				return;
			}

			if (custRec == null)
			{
				return;
			}

			if (workNoteRec.InvoiceAmount + custRec.Ypoloipo > custRec.Limit)
			{
				Quest.Inform("Ξεπεράστηκε το όριο πίστωσης του πελάτη", this);
			}
		}

		/// <summary>
		/// Runs when either stock flag is on. With CheckOrderedStock the balance adds VOrderQty and
		/// subtracts COrderQty: Ypoloipo 10, VOrderQty 5 and COrderQty 8 give 7, so a quantity of 8
		/// warns. Zero or negative quantities never warn.
		/// </summary>
		private void checkStock(IModel lineRec)
		{
			if (!database.Environment.Flags.IsOn(EmFlags.CheckStock) && !database.Environment.Flags.IsOn(EmFlags.CheckOrderedStock))
			{
				return;
			}

			string itemCode = Cv.ToString(lineRec["ITEM"]);

			if (itemCode.Length == 0)
			{
				return;
			}

			ItemRec item = database.Items.LoadRec(itemCode);
			decimal qty = Cv.ToDecimal(lineRec["QTY"]);

			decimal availableBalance = item.YpoloipoQty;
			if (database.Environment.Flags.IsOn(EmFlags.CheckOrderedStock))
			{
				// Το compute στο Ypoloipo δεν υπολογίζει και με Orders
				availableBalance = availableBalance + item.VOrderQty - item.COrderQty;
			}

			// ελεγχος στοκ
			if (qty > 0 && qty > availableBalance)
			{
				Quest.Inform("Δεν υπάρχει αρκετή ποσότητα στην αποθήκη\r\n\r\n" + item.Item + " " + item.Descrip, this);
			}
		}

		/// <summary>
		/// Compares cost with the unit price after discount, EXTPRICE divided by QTY. A quantity of
		/// 4 with EXTPRICE 100 gives 25, so a cost of 30 warns. A zero quantity skips the division
		/// and the warning.
		/// </summary>
		private void checkProfit(IModel lineRec)
		{
			if (!database.Environment.Flags.IsOn(EmFlags.CheckProfit))
			{
				return;
			}

			string itemCode = Cv.ToString(lineRec["ITEM"]);

			if (itemCode.Length == 0)
			{
				return;
			}

			ItemRec item = database.Items.LoadRec(itemCode);
			decimal qty = Cv.ToDecimal(lineRec["QTY"]);
			decimal extPrice = Cv.ToDecimal(lineRec["EXTPRICE"]);
			decimal extPriceWithDisc = (qty == 0 ? 0 : (extPrice / qty));

			// Πωλήσεις χωρίς κέρδος
			if (qty > 0 && item.Cost > extPriceWithDisc)
			{
				Quest.Inform("Προσοχή! Η τιμή πώλησης είναι μικρότερη του κόστους"
					+ "\r\n\r\n" + item.Item + " " + item.Descrip, this);
			}
		}

		/// <summary>
		/// Chooses the next cell after a Default exit. The barcode and Serial flags override the
		/// column rules, and any column not named below moves right or starts a new line.
		/// </summary>
		private void advanceCell(QuarofenGrid sender, IModel lineRec)
		{
			string colName = sender.Columns[sender.CurrentColNo].AttributeName;

			// Αν χρησιμοποιούμε barcode scanner, δε μας ενδιαφέρει να γυρίσουμε πίσω.
			if (database.Environment.Flags.IsOn(EmFlags.UsingBarCodeScanner))
			{
				// With a barcode scanner, the cursor always goes to the first column of a new row
				// below the last one, ready for the next scan.
				sender.GoHome();
				sender.GoBottom();
				sender.GoDown(1);
				return;
			}

			if (database.Environment.Flags.IsOn(EmFlags.Serial))
			{

				sender.GoRightOrNewLine();
				return;
			}

			// Κωδικός Είδους: Αναμένουμε λεκτική περίγραφη είδους άρα αντί να πάμε στην ποσότητα πάμε 3 θέσεις δεξιότερα
			if (colName == "ITEM")
			{
				// From ITEM at index 0, three moves right land on QTY at index 3, passing DESCRIP
				// and TAXCODE.
				sender.GoRight();
				sender.GoRight();
				sender.GoRight();
				return;
			}

			// Περίγραφη είδους: Αμέσως μετά γίνεται η καταχώριση της τιμής
			if (colName == "DESCRIP")
			{
				// From DESCRIP at index 1, two moves right land on QTY as well.
				sender.GoRight();
				sender.GoRight();
				return;
			}

			if (colName == "QTY")
			{
				// After a quantity, a line that already has a price goes straight to the next row
				// unless NavigateToDiscount is on. Otherwise the cursor moves right to PRICE.
				if (Cv.ToDecimal(lineRec["PRICE"]) != 0 && !database.Environment.Flags.IsOn(EmFlags.NavigateToDiscount))
				{
					sender.GoHome();
					sender.GoDown(1);
					return;
				}
				else
				{
					sender.GoRight();
					return;
				}
			}

			// Τιμή: αν έχει περάσει UserFlag μεταφερόμαστε στην στήλη έκπτωσης.
			if (colName == "PRICE")
			{
				if (database.Environment.Flags.IsOn(EmFlags.NavigateToDiscount))
				{
					sender.GoRight();
					return;
				}
				else
				{
					sender.GoHome();
					sender.GoDown(1);
					return;
				}
			}

			// Without NavigateToDiscount, DISC falls through to GoRightOrNewLine like any other
			// column.
			if (colName == "DISC")
			{
				if (database.Environment.Flags.IsOn(EmFlags.NavigateToDiscount))
				{
					sender.GoHome();
					sender.GoDown(1);
					return;
				}
			}
			sender.GoRightOrNewLine();
		}

		/// <summary>
		/// Gross value of all lines, QTY times PRICE, with no discount applied.
		/// </summary>
		private decimal sumLinesExclDisc()
		{
			ModelList lineRecList = workNoteRec.RelatedModelList("Lines");
			decimal total = 0;
			foreach (IModel line in lineRecList)
			{
				decimal qty = Cv.ToDecimal(line["QTY"]);
				decimal price = Cv.ToDecimal(line["PRICE"]);
				total += qty * price;
			}
			return total;
		}

		/// <summary>
		/// Applies only each line's own DISC, not the header percentage, so the header discount
		/// helpers work from this figure.
		/// </summary>
		private decimal sumLinesInclDisc()
		{
			ModelList lineRecList = workNoteRec.RelatedModelList("Lines");
			decimal total = 0;
			foreach (IModel line in lineRecList)
			{
				decimal qty = Cv.ToDecimal(line["QTY"]);
				decimal price = Cv.ToDecimal(line["PRICE"]);
				decimal disc = Cv.ToDecimal(line["DISC"]);
				total += QuarofenMath.ApplyDiscount(qty * price, disc);
			}
			return total;
		}

		/// <summary>
		/// orgDiscount is the discount already given by the line discounts. With gross 1000 and
		/// after-line-discount 900, orgDiscount is 100. A target of 190 leaves 90 for the header,
		/// 90 / 900 * 100 = 10%. A target below 100 is refused with -1, and a zero base gives 0.
		/// </summary>
		private decimal get_DiscountPercent_BasedOn_DiscountAmount(decimal target_discount_amount)
		{
			decimal sumDiscountExcluded = sumLinesExclDisc();
			decimal sumDiscountIncluded = sumLinesInclDisc();
			decimal orgDiscount = sumDiscountExcluded - sumDiscountIncluded;

			if (target_discount_amount < orgDiscount)
			{
				Quest.Inform("Το ποσό έκπτωσης πρέπει να είναι τουλάχιστον " + Cv.ToString(orgDiscount, 2), this);
				return -1;
			}
			else
			{
				if (sumDiscountIncluded == 0)
				{
					return 0;
				}
				return ((target_discount_amount - orgDiscount) / sumDiscountIncluded * 100);
			}
		}

		/// <summary>
		/// With 900 after line discounts and a target of 810, the header percentage is (900 - 810)
		/// / 900 * 100 = 10%. A target above 900 returns -1 after the message, and a zero base
		/// gives 0.
		/// </summary>
		private decimal get_DiscountPercent_BasedOn_CleanAmount(decimal target_clean_amount)
		{
			decimal sumDiscountIncluded = sumLinesInclDisc();

			if (target_clean_amount > sumDiscountIncluded)
			{
				Quest.Inform("Το ποσό δεν μπορεί να ξεπερνά το " + Cv.ToString(sumDiscountIncluded, 2), this);
				return -1;
			}
			else
			{
				if (sumDiscountIncluded == 0)
				{
					return 0;
				}
				return ((sumDiscountIncluded - target_clean_amount) / sumDiscountIncluded * 100);
			}
		}

		private void commentsButtonHandler(QuarofenButton sender, Form ownerForm)
		{
			showSxolia();
		}

		/// <summary>
		/// The notes can be edited only in Inserting, Editing or ConvertEditing, and are read-only
		/// otherwise. When MemoEdit returns false the notes and icon stay as they were. The icon
		/// shows whether notes exist.
		/// </summary>
		private void showSxolia()
		{
			string caption = "Σχόλια - " + workNoteRec.GetCaption();
			string memoText = workNoteRec.Notes;
			bool readOnly = (state == ModelFormState.Inserting || state == ModelFormState.Editing || state == ModelFormState.ConvertEditing) ? false : true;
			if (!Quest.MemoEdit(caption, ref memoText, this, readOnly))
			{
				return;
			}
			workNoteRec.Notes = memoText;

			if (commentsButton != null)
			{
				commentsButton.SetIcon(workNoteRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
			}
		}

		/// <summary>
		/// Same rules as showSxolia, but for the Notes of the current grid line, after the same row
		/// range check.
		/// </summary>
		private void showLineSxolia()
		{
			if (grid.CurrentRowNo < 0 || grid.CurrentRowNo >= workNoteRec.RelatedModelList("Lines").Count)
			{
				return;
			}

			WorkNoteItemRec line = (WorkNoteItemRec)(workNoteRec.RelatedModelList("Lines")[grid.CurrentRowNo]);
			string caption = "Σχόλια Γραμμής - " + line.GetCaption();
			string memoText = line.Notes;
			bool readOnly = (state == ModelFormState.Inserting || state == ModelFormState.Editing || state == ModelFormState.ConvertEditing) ? false : true;
			if (!Quest.MemoEdit(caption, ref memoText, this, readOnly))
			{
				return;
			}
			line.Notes = memoText;
		}

		/// <summary>
		/// Only the print entry is enabled by state, matching the Ctrl+P rule. The other entries
		/// are added enabled in every state.
		/// </summary>
		protected override void getPopupMenuItems(Menu.MenuItemCollection items)
		{
			MenuItem miExtra = new MenuItem("Επιπλέον στοιχεία\tF5", delegate { showExtraData(); });
			MenuItem miSerialNums = new MenuItem("Νέα παρτίδα\tF8", delegate { newLot(); });
			MenuItem miScNums = new MenuItem("Serial Numbers\tShift+F8", delegate { serialNumbers(); });
			MenuItem miLineItem = new MenuItem("Εμφάνιση είδους γραμμής\tF7", delegate { showSparePartItem(); });
			MenuItem miMainitem = new MenuItem("Εμφάνιση είδους οθόνης\tCtrl+F7", delegate { showMainItem(); });
			MenuItem miPerson = new MenuItem("Εμφάνιση πελάτη\tShift+F7", delegate { showPerson(); });
			MenuItem miInstallation = new MenuItem("Εμφάνιση εγκατάστασης", delegate { showInstallation(); });
			MenuItem miSxolia = new MenuItem("Σχόλια\tAlt+S", delegate { showSxolia(); });
			MenuItem miLineSxolia = new MenuItem("Σχόλια γραμμής\tCtrl+Alt+S", delegate { showLineSxolia(); });
			MenuItem miPrint = new MenuItem("Εκτύπωση\tCtrl+P", delegate { print(); });

			miPrint.Enabled = state == ModelFormState.Editing || state == ModelFormState.Showing;

			items.Add(miExtra);
			items.Add(miSerialNums);
			items.Add(miScNums);
			items.Add(miSxolia);
			items.Add(miLineSxolia);
			items.Add("-");
			items.Add(miLineItem);
			items.Add(miMainitem);
			items.Add(miPerson);
			items.Add(miInstallation);
			items.Add("-");
			items.Add(miPrint);
		}

		/// <summary>
		/// The question asked depends on whether PrnFlag is already above zero. MarkAsPrinted runs
		/// only when Print returns without throwing, and an exception's message is shown instead.
		/// </summary>
		private void print()
		{
			string caption = "Εκτύπωση";
			string msg = (workNoteRec.PrnFlag > 0) ? "Το παραστατικό έχει εκτυπωθεί ήδη\r\nΝα εκτυπωθεί πάλι;" : "Να εκτυπωθεί το παραστατικό;";
			if (!Quest.Confirm(msg, this))
			{
				return;
			}

			try
			{
				workNoteRec.Print(false);
			}
			catch (Exception ex)
			{
				Quest.Inform(ex.Message, this, caption);
				return;
			}
			workNoteRec.MarkAsPrinted();
		}

		#endregion

		#region Model Binding Methods

		/// <summary>
		/// Both records are cleared with their lines, so a later update or delete cannot act on a
		/// previous note. The defaults are series 1, today's date, the current time as HH:mm,
		/// COMPLETED "O" (the value yesNoHandler gives for a no) and the company's default
		/// ship-via.
		/// </summary>
		protected override void onClearRec()
		{
			workNoteRec.Clear();
			workNoteRec.ClearLines();

			originalWorkNoteRec.Clear();
			originalWorkNoteRec.ClearLines();

			custRec.Clear();

			workNoteRec.InvSeira = 1;
			workNoteRec.InvDate = DateTime.Today;
			workNoteRec["INVTIME"] = DateTime.Now.ToString("HH:mm");

			workNoteRec["COMPLETED"] = "O";

			workNoteRec["INVCODE-DESCR"] = string.Empty;
			workNoteRec["INSTNO-DESCR"] = string.Empty;
			workNoteRec["TECHNICIAN_DESCR"] = string.Empty;

			workNoteRec.ShipVia = database.CompanySettings.WorkNotesDefaultShipVia;
			workNoteRec["SHIPVIA-DESCR"] = database.Artabl.ShippingMeans.GetDescription(workNoteRec.ShipVia);

			// Set controls
			if (commentsButton != null)
			{
				commentsButton.SetIcon(ButtonIcon.Pencil);
			}
		}

		/// <summary>
		/// Throws when the note is missing. The original copy is loaded at the same key for update
		/// and delete, so each save acts on this load. A missing customer only shows a message.
		/// </summary>
		protected override void onLoadRec(PrimaryKey idValues)
		{
			// Load data
			if (!workNoteRec.LoadRec(idValues))
			{
				throw new Exception("Το παραστατικό δεν βρέθηκε!");
			}

			workNoteRec.LoadLines();

			originalWorkNoteRec.LoadRec(idValues);
			originalWorkNoteRec.LoadLines();

			CustomerRec foundCust = database.Customers.LoadRec(workNoteRec.CustNo);
			if (foundCust == null)
			{
				Quest.Inform("Ο πελάτης \"" + workNoteRec.CustNo + "\" δεν βρέθηκε!", this);
			}
			else
			{
				custRec.CopyFrom(foundCust);
			}

			// The descriptions for type, technician and installation are rebuilt from their codes
			// on every load.
			workNoteRec["INVCODE-DESCR"] = database.Artabl.WorkNoteTypes.GetDescription(workNoteRec.InvCode);
			workNoteRec["TECHNICIAN_DESCR"] = database.Artabl.Technicians.GetDescription(Cv.ToString(workNoteRec["TECHNICIAN"]));

			// Fill installation description
			if (workNoteRec.InstallationNo.Length > 0)
			{
				InstallationRec inst = database.Installations.LoadRec(workNoteRec.InstallationNo);
				if (inst != null)
				{
					workNoteRec["INSTNO-DESCR"] = inst.Description;
				}
			}

			// Totals are recalculated on load, so the credit-limit check can warn even when a note
			// is only being shown.
			recalculateAllLines();
			recalculateTotals();

			// Set controls
			if (commentsButton != null)
			{
				commentsButton.SetIcon((workNoteRec.Notes.Length > 0) ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
			}
		}

		/// <summary>
		/// Everything up to Post runs in one transaction, and any failure rolls back and rethrows.
		/// The number is moved past existing ones: if 42 and 43 exist, 44 is used and stored as the
		/// last number. Printing happens after the commit, so a print failure only shows a message
		/// and the saved note stays.
		/// </summary>
		protected override void onInsertRec()
		{
			database.Driver.BeginTransaction();

			try
			{
				recalculateAllLines();
				recalculateTotals();

				// Initial invoice number - check for existance, loop as required
				while (EmLogic.InvoiceExists(database, Em.Artabl.Pin.WorkNoteTypes, invCodeRec, workNoteRec.InvSeira, workNoteRec.InvNo))
				{
					workNoteRec.InvNo++;
				}
				EmLogic.SetLastInvoiceNum(database, Em.Artabl.Pin.WorkNoteTypes, invCodeRec, workNoteRec.InvSeira, workNoteRec.InvNo);

				workNoteRec.Insert();
				workNoteRec.InsertLines();
				workNoteRec.Post(true);
				database.Driver.CommitTransaction();
			}
			catch (Exception ex)
			{
				database.Driver.RollbackTransaction();
				throw ex;
			}

			// Print it
			try
			{
				if (database.Environment.Flags.IsOn(EmFlags.DirectPrint))
				{
					if (workNoteRec.Print(true))
					{
						workNoteRec.MarkAsPrinted();
					}
				}
			}
			catch (Exception ex)
			{
				Quest.Inform(
					"Η εγγραφή καταχωρήθηκε, αλλά παρουσιάστηκε σφάλμα κατά την εκτύπωση:"
					+ "\r\n" + ex.Message, this);
			}
		}

		/// <summary>
		/// Same as onInsertRec, except that the zero number left by onStartConversion is first
		/// replaced with the next number for the type and series.
		/// </summary>
		protected override void onSaveConvertedRec()
		{
			database.Driver.BeginTransaction();

			try
			{
				recalculateAllLines();
				recalculateTotals();

				if (workNoteRec.InvNo == 0)
				{
					workNoteRec.InvNo = EmLogic.GetNextInvoiceNum(database, Em.Artabl.Pin.WorkNoteTypes, invCodeRec, workNoteRec.InvSeira);
				}

				// Initial invoice number - check for existance, loop as required
				while (EmLogic.InvoiceExists(database, Em.Artabl.Pin.WorkNoteTypes, invCodeRec, workNoteRec.InvSeira, workNoteRec.InvNo))
				{
					workNoteRec.InvNo++;
				}
				EmLogic.SetLastInvoiceNum(database, Em.Artabl.Pin.WorkNoteTypes, invCodeRec, workNoteRec.InvSeira, workNoteRec.InvNo);

				workNoteRec.Insert();
				workNoteRec.InsertLines();
				workNoteRec.Post(true);
				database.Driver.CommitTransaction();
			}
			catch (Exception ex)
			{
				database.Driver.RollbackTransaction();
				throw ex;
			}

			// Prompt and Print it
			try
			{
				if (database.Environment.Flags.IsOn(EmFlags.DirectPrint))
				{
					if (workNoteRec.Print(true))
					{
						workNoteRec.MarkAsPrinted();
					}
				}
			}
			catch (Exception ex)
			{
				Quest.Inform(
					"Η εγγραφή καταχωρήθηκε, αλλά παρουσιάστηκε σφάλμα κατά την εκτύπωση:"
					+ "\r\n" + ex.Message, this);
			}
		}

		/// <summary>
		/// An already printed original needs confirmation. Posting it with false, deleting it and
		/// inserting the edited copy all share one transaction, so a failure rolls back and the
		/// original stays as it was.
		/// </summary>
		protected override void onUpdateRec()
		{
			if (originalWorkNoteRec != null && originalWorkNoteRec.PrnFlag > 0 && !Quest.Confirm("Προσοχή: Το παραστατικό έχει ήδη τυπωθεί.\r\nΝα γίνει η καταχώρηση;", this))
			{
				return;
			}

			database.Driver.BeginTransaction();

			try
			{
				// Modified Invoice
				if (originalWorkNoteRec == null)
				{
					throw new Exception("Το αυθεντικό παραστατικό δεν βρέθηκε!");
				}

				// Delete the original
				originalWorkNoteRec.Post(false);
				originalWorkNoteRec.Delete();
				originalWorkNoteRec.DeleteLines();

				// Insert the new
				recalculateAllLines();
				recalculateTotals();

				// The new copy keeps the key shown on screen. The series and number cannot be
				// edited in Editing, so it takes the place of the deleted one.
				workNoteRec.Insert();
				workNoteRec.InsertLines();
				workNoteRec.Post(true);
				database.Driver.CommitTransaction();
			}
			catch (Exception ex)
			{
				database.Driver.RollbackTransaction();
				throw ex;
			}
		}

		/// <summary>
		/// Deletes the loaded original, not the on-screen copy, after confirmation if it was
		/// printed. The post, delete and line delete share one transaction.
		/// </summary>
		protected override void onDeleteRec()
		{
			if (originalWorkNoteRec != null && originalWorkNoteRec.PrnFlag > 0 && !Quest.Confirm("Προσοχή: Το παραστατικό έχει ήδη τυπωθεί.\r\nΝα γίνει η διαγραφή;", this))
			{
				return;
			}

			database.Driver.BeginTransaction();

			try
			{
				// Delete the original
				if (originalWorkNoteRec == null)
				{
					throw new Exception("Το αυθεντικό παραστατικό δεν βρέθηκε!");
				}
				originalWorkNoteRec.Post(false);
				originalWorkNoteRec.Delete();
				originalWorkNoteRec.DeleteLines();
				database.Driver.CommitTransaction();
			}
			catch (Exception ex)
			{
				database.Driver.RollbackTransaction();
				throw ex;
			}
		}

		#endregion

		#region Screen Building Methods

		/// <summary>
		/// Only fixed labels and dividers. Their row and column positions line up with the fields
		/// placed by onDoRecordGets and onDoRecordShows.
		/// </summary>
		protected override void onDrawScreen()
		{
			Say(1, 1, "Παραστ.");
			Say(1, 50, "Σειρά");
			Say(1, 60, "Α/Α");
			Line(2, 1, 100);

			Say(3, 1, "Πελάτης");
			Say(4, 1, "Επωνυμία");
			Say(5, 1, "Εγκατάσταση");
			Say(3, 54, "Ημ/νία");

			Line(6, 1, 100);

			Say(7, 1, 30, "Είδος προς επισκευή", true);
			Say(8, 1, "Κωδικός");
			Say(9, 1, "Περιγραφή");
			Say(10, 1, "Serial Num");

			Say(7, 54, 20, "Ραντεβού", true);
			Say(8, 54, "Ημ/νία");
			Say(9, 54, "Ωρα");
			Say(10, 54, "Τοποθεσία");

			Line(11, 1, 100);

			Say(12, 1, "Τεχνικός");
			Say(13, 1, "Ολοληρώθηκε");
			Say(12, 54, "Εναρξη εργασίας");
			Say(13, 54, "Λήξη εργασίας");

			Line(14, 1, 100);
			Line(24, 1, 100);

			Say(25, 1, "Καθαρή αξία");
			Say(25, 37, "Αξία ΦΠΑ");
			Say(25, 76, "Σύνολο");
		}

		/// <summary>
		/// Builds the edit layout. Which fields can be edited depends on the state: the code and
		/// number only on Inserting, the series also on ConvertEditing, and customer, company and
		/// installation on Inserting and Editing.
		/// </summary>
		protected override void onDoRecordGets(ModelFormState state)
		{
			QuarofenTextBox txtInvCode = Get(1, 13, 4, "INVCODE", new QuarofenTextBoxValidateHandler(invCodeHandler));
			Show(1, 19, 28, "INVCODE-DESCR");
			QuarofenTextBox txtInvSeira = Get(1, 55, 2, 0, "SEIRA", new QuarofenTextBoxValidateHandler(seiraHandler));
			QuarofenTextBox txtInvNo = Get(1, 64, 8, 0, "INVNO", new QuarofenTextBoxValidateHandler(invNoHandler));
			// The button is created again on every layout build, and its icon shows whether the
			// note has notes.
			commentsButton = Button(1, 76, 3, string.Empty, false, commentsButtonHandler);
			commentsButton.TabStop = false;
			commentsButton.SetIcon(workNoteRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
			PopupMenuButton(1, 80, 12, "Επιλογές");

			txtInvCode.AllowEdit = state == ModelFormState.Inserting;
			txtInvSeira.AllowEdit = state == ModelFormState.Inserting || state == ModelFormState.ConvertEditing;
			txtInvNo.AllowEdit = state == ModelFormState.Inserting;

			QuarofenTextBox txtCustNo = Get(3, 13, 10, "CUSTNO", new QuarofenTextBoxValidateHandler(custNoHandler));
			QuarofenTextBox txtCompany = Get(4, 13, 35, "COMPANY", new QuarofenTextBoxValidateHandler(companyHandler));
			QuarofenTextBox txtInstNo = Get(5, 13, 10, "INSTNO", new QuarofenTextBoxValidateHandler(installationHandler));
			Show(5, 25, 25, "INSTNO-DESCR");
			txtCustNo.AllowEdit = (state == ModelFormState.Inserting || state == ModelFormState.Editing);
			txtCompany.AllowEdit = (state == ModelFormState.Inserting || state == ModelFormState.Editing);
			txtInstNo.AllowEdit = (state == ModelFormState.Inserting || state == ModelFormState.Editing);

			// The date stays editable in every state that builds this layout. invDateHandler warns
			// only when the date changes.
			QuarofenTextBox txtInvDate = Get(3, 71, 10, "INVDTE", new QuarofenTextBoxValidateHandler(invDateHandler));

			Get(8, 13, 18, "ITEM", new QuarofenTextBoxValidateHandler(itemNoHandler));
			Get(9, 13, 35, "DESCRIP", new QuarofenTextBoxValidateHandler(itemDescripHandler));
			Get(10, 13, 18, "SERIALNO", new QuarofenTextBoxValidateHandler(itemSnHandler));

			Get(8, 71, 10, "APPOINTMENT_DATE", new QuarofenTextBoxValidateHandler(appDateHandler));
			Get(9, 71, 5, "APPOINTMENT_TIME", new QuarofenTextBoxValidateHandler(appTimeHandler));
			Get(10, 71, 20, "APPOINTMENT_LOCATION");

			Get(12, 13, 4, "TECHNICIAN", new QuarofenTextBoxValidateHandler(technicianHandler));
			Show(12, 19, 28, "TECHNICIAN_DESCR");

			Get(13, 13, 1, "COMPLETED", new QuarofenTextBoxValidateHandler(yesNoHandler));
			Get(12, 71, 10, "DATE_STARTED", new QuarofenTextBoxValidateHandler(dateHandler));
			Get(13, 71, 10, "DATE_COMPLETED", new QuarofenTextBoxValidateHandler(dateHandler));


			// Rows can be appended or moved only in Editing and Inserting. In ConvertEditing existing
			// rows stay editable, but grid_BeforeEdit limits them to a single column.
			grid = Grid(15, 1, 9, 100, "Lines", gridColumns, database.WorkNoteItems);
			grid.AllowAppend = (state == ModelFormState.Editing || state == ModelFormState.Inserting);
			grid.AllowEdit = (state == ModelFormState.Editing || state == ModelFormState.Inserting || state == ModelFormState.ConvertEditing);
			grid.AllowMoveRow = (state == ModelFormState.Editing || state == ModelFormState.Inserting);
			// The grid is created anew on each build, and the handlers are attached to that new
			// instance.
			grid.BeforeEdit += new QuarofenGridBeforeEditHandler(grid_BeforeEdit);
			grid.AfterEdit += new QuarofenGridAfterEditHandler(grid_AfterEdit);
			grid.AfterDelete += new QuarofenGridAfterDeleteHandler(grid_AfterDelete);


			Show(25, 13, 15, "SUBTOTAL", 2, HorizontalAlignment.Right);
			Show(25, 46, 15, "TAXTOTAL", 2, HorizontalAlignment.Right);
			Show(25, 85, 15, "INVAMT", 2, HorizontalAlignment.Right);
		}

		/// <summary>
		/// The read-only layout uses the same positions with Show instead of Get and a read-only
		/// grid. The notes button still works and opens the memo read-only, because showSxolia uses
		/// read-only mode outside the editing states.
		/// </summary>
		protected override void onDoRecordShows()
		{
			Show(1, 13, 4, "INVCODE");
			Show(1, 19, 28, "INVCODE-DESCR");
			Show(1, 55, 2, "SEIRA", 0, HorizontalAlignment.Left);
			Show(1, 64, 8, "INVNO", 0, HorizontalAlignment.Left);
			commentsButton = Button(1, 76, 3, string.Empty, false, commentsButtonHandler);
			commentsButton.TabStop = false;
			commentsButton.SetIcon(workNoteRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
			PopupMenuButton(1, 80, 12, "Επιλογές");

			Show(3, 13, 10, "CUSTNO");
			Show(4, 13, 35, "COMPANY");
			Show(5, 13, 10, "INSTNO");
			Show(5, 25, 25, "INSTNO-DESCR");

			Show(3, 71, 10, "INVDTE");

			Show(8, 13, 18, "ITEM");
			Show(9, 13, 35, "DESCRIP");
			Show(10, 13, 18, "SERIALNO");

			Show(8, 71, 10, "APPOINTMENT_DATE");
			Show(9, 71, 5, "APPOINTMENT_TIME");
			Show(10, 71, 20, "APPOINTMENT_LOCATION");

			Show(12, 13, 4, "TECHNICIAN");
			Show(12, 19, 28, "TECHNICIAN_DESCR");

			Show(13, 13, 1, "COMPLETED");
			Show(12, 71, 10, "DATE_STARTED");
			Show(13, 71, 10, "DATE_COMPLETED");

			grid = Grid(15, 1, 9, 100, "Lines", gridColumns, database.WorkNoteItems);
			grid.ReadOnly = true;

			Show(25, 13, 15, "SUBTOTAL", 2, HorizontalAlignment.Right);
			Show(25, 46, 15, "TAXTOTAL", 2, HorizontalAlignment.Right);
			Show(25, 85, 15, "INVAMT", 2, HorizontalAlignment.Right);
		}

		#endregion
	}
}

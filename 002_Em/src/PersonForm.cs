/*
 * Edits one customer or vendor record on a character-cell screen form. The constructor's
 * isCustomers flag fixes the table, the code field, the salesman field, the lookup subtables and
 * the captions. The form overrides the on* hooks of StatefulModelForm to clear, load, lay out and
 * save a single record buffer, personRec. Field handlers passed to Get check codes and fill
 * matching "-DESCR" attributes shown beside them. Extra dialogs for balances, history, notes,
 * extra contacts, reports and AFM checks are reached from the popup menu or the key shortcuts in
 * ProcessCmdKey, and all of them read or write the same buffer. Inserts, updates and deletes run
 * in a database transaction and then post the change to the bridge, where a failure only raises a
 * message.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using EvriRio;
using Em.Strategies;
using EvriRio.Strategies;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;
using EvriRio.Reports.Executor;
using EvriRio.AADE;


namespace Em
{
	/// <summary>
	/// Φόρμα καρτέλας πελάτη ή προμηθευτή.
	/// </summary>
	public class PersonForm : StatefulModelForm
	{
		/// <summary>
		/// Source of the tables, settings and license, and of the driver that runs transactions and
		/// quotes filter values through FormatString.
		/// </summary>
		private EmDatabase database;

		/// <summary>
		/// The one buffer that every handler, dialog and save works on. onClearRec casts it to
		/// CustomerRec or VendorRec according to isCustomers, so it must be created from the
		/// matching table.
		/// </summary>
		private PersonRec personRec;	// File buffer: Person

		private ArtablTable artabl;		// Handle to Table: Artabl

		private QuarofenButton webSiteButton;

		private QuarofenButton emailButton;

		private QuarofenButton commentsButton;

		/// <summary>
		/// Fixed for the life of the form. Every name below is derived from it in the constructor,
		/// so the rest of the code uses one field name for either table.
		/// </summary>
		private bool isCustomers;
		private string codeFieldName;
		private string personGrOno;
		private string personGrGen;
		private string personGrGenPl;
		private string salesManFieldName;
		private string salesManCaption;
		/// <summary>
		/// Attribute names for the invoice and credit year totals in showApografi. They swap
		/// between the two forms: customers show YTDSLSXR under invoices, while vendors show
		/// YTDSLSPI there.
		/// </summary>
		private string kepyoAjTim;
		private string kepyoAjPis;
		/// <summary>
		/// Only displayed as the hint next to BLOCKED in onDrawScreen; the form does not check
		/// input against it.
		/// </summary>
		private string blockedAllowedChars;
		/// <summary>
		/// Used both to validate salesManFieldName and to fill its "-DESCR" attribute.
		/// groupSubTable plays the same role for GROUPCODE.
		/// </summary>
		private SubTable salesManSubTable;
		private SubTable groupSubTable;

		public PersonForm(bool isCustomers, EmDatabase database)
		{
			// onDrawScreen runs further down and reads salesManCaption, blockedAllowedChars and
			// isCustomers, so those must be set before that call.
			this.isCustomers = isCustomers;
			this.database = database;

			this.Caption = isCustomers ? "Πελάτες" : "Προμηθευτές";
			// The 23 rows and 100 columns match the last row and the line width that onDrawScreen
			// draws.
			SetSize(23, 100);

			this.codeFieldName = isCustomers ? "CUSTNO" : "VENDNO";
			this.personGrOno = isCustomers ? "πελάτης" : "προμηθευτής";
			this.personGrGen = isCustomers ? "πελάτη" : "προμηθευτή";
			this.personGrGenPl = isCustomers ? "Πελατών" : "Προμηθευτών";
			this.salesManFieldName = isCustomers ? "SALESMN" : "ANTIPR";
			this.salesManSubTable = isCustomers ? (SubTable)database.Artabl.Salesmen : (SubTable)database.Artabl.Antiprosopoi;
			this.salesManCaption = isCustomers ? "Πωλητής" : "Αντιπρ.";
			this.kepyoAjTim = isCustomers ? "YTDSLSXR" : "YTDSLSPI";
			this.kepyoAjPis = isCustomers ? "YTDSLSPI" : "YTDSLSXR";
			this.groupSubTable = isCustomers ? (SubTable)database.Artabl.CustomerGroups : (SubTable)database.Artabl.VendorGroups;
			this.blockedAllowedChars = isCustomers ? "N/O/Π" : "N/O";

			// Runs before personRec exists, which works because it only writes labels.
			onDrawScreen();

			Table aTable = isCustomers ? (Table)database.Customers : (Table)database.Vendors;

			// onClearRec dereferences personRec and the subtables, so it has to come after this
			// line.
			this.personRec = (PersonRec)aTable.Create();
			this.artabl = database.Artabl;

			// commentsButton is still null at this point, which the null check inside onClearRec
			// covers.
			onClearRec();

			// Καθορισμός του default popup menu.

			this.defaultMenuSelection = 1;
		}

		#region Popup Menu Items Callback Functions

		private bool personNoHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			// Only insert mode checks the code. In every other state the text is accepted
			// unchanged, and in insert mode an empty code is refused.
			if (state == ModelFormState.Inserting)
			{
				if (text.Length == 0)
					return false;

				// When the typed text differs from the code already in the buffer,
				// NextCodeStrategy turns it into the code actually used and writes that back
				// through the ref parameter. Retyping the buffer's current code skips this step.
				if (text != Cv.ToString(personRec[codeFieldName]))
				{
					NextCodeStrategy NextCode = new NextCodeStrategy(personRec.Table, codeFieldName, text, null);
					text = NextCode.GetNextCode();
				}

				// The uniqueness count runs on the final text, so a generated code that already
				// exists is refused as well. FormatString quotes the value for the filter.
				if (personRec.Table.Count(codeFieldName + " = " + database.Driver.FormatString(text)) > 0)
				{
					Quest.Inform("Ο κωδικός \"" + text + "\" υπάρχει ήδη", this, null);
					return false;
				}

				return true;
			}
			else
			{
				return true;
			}
		}

		private bool afmHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			// Gives warnings only: every path returns true, so a doubtful or duplicate AFM still
			// leaves the field. Outside insert and edit nothing is checked at all.
			if (state == ModelFormState.Inserting || state == ModelFormState.Editing)  // No warning unless inserting or updating
			{
				// The validity test depends on the AFMCNT value currently in the buffer.
				string afmCount = Cv.ToString(personRec["AFMCNT"]);
				if (!QuarofenStr.IsAfmValid(text, afmCount))
				{
					Quest.Inform("Προσοχή! Πιθανά εσφαλμένο ΑΦΜ", this, null);
				}
				if (text.Length > 0)
				{
					string filterExpr = "afm = " + database.Driver.FormatString(text);
					// When editing, the record's own code is excluded so the record is not counted
					// as its own duplicate. For example, editing code 100 that holds AFM 123 warns
					// only if a different code also holds 123.
					if (state == ModelFormState.Editing)
					{
						filterExpr += " AND " + codeFieldName + " <> " + database.Driver.FormatString(Cv.ToString(personRec[codeFieldName]));
					}

					if (personRec.Table.Count(filterExpr) > 0)
					{
						Quest.Inform("Προσοχή! Το ΑΦΜ υπάρχει ήδη", this, null);
					}
				}
				return true;
			}

			return true;
		}

		private bool commonCodeValidator(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			// A blank value is allowed, and any text other than the two search triggers is kept as
			// typed.
			if (text.Length == 0)
				return true;

			// "?" or "*" opens a search over records whose COMMON_CODE is not empty. A null key,
			// meaning no choice was made, rejects the field. A choice replaces the text with that
			// record's common code.
			if (text == "?" || text == "*")
			{
				PrimaryKey match = SearchStrategy.SearchingFor(personRec.Table, "COMMON_CODE",
					text, "COMMON_CODE <> ''", ownerForm);
				if (match == null)
					return false;

				PersonRec aPerson = (PersonRec)personRec.Table.LoadRec(match);
				text = aPerson.CommonCode;
			}

			return true;
		}

		private bool afmCountryHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			// Acceptance is whatever QuarofenUi.AfmCountryValidation returns. The text goes by
			// ref, so that call can hand back a changed value.
			return QuarofenUi.AfmCountryValidation(ref text, ownerForm);

		}

		/// <summary>
		/// The lookup handlers below share one pattern. The subtable validates the code and
		/// receives the name of the "-DESCR" attribute that onClearRec and onLoadRec also fill, so
		/// the description beside each code lives in one attribute.
		/// </summary>
		private bool countryHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			//COUNTRY-DESCR
			return artabl.Countries.UserLookupValidate(ref text, personRec, "COUNTRY-DESCR", true, this);
		}

		private bool jobHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			//JOB-DESCR
			return artabl.Jobs.UserLookupValidate(ref text, personRec, "JOB-DESCR", true, this);
		}

		private bool ptermsHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			//PTERMS-DESCR
			return artabl.PaymentTerms.UserLookupValidate(ref text, personRec, "PTERMS-DESCR", true, this);
		}

		private bool dromHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			return artabl.Dromologia.UserLookupValidate(ref text, personRec, "DROM-DESCR", true, this);
		}

		private bool terrHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			return artabl.Territories.UserLookupValidate(ref text, personRec, "TERR-DESCR", true, this);
		}

		/// <summary>
		/// Works for both forms because salesManSubTable and salesManFieldName were chosen together
		/// in the constructor, giving SALESMN-DESCR or ANTIPR-DESCR.
		/// </summary>
		private bool salesmnHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			//SALESMN-DESCR, ANTIPR-DESCR
			return salesManSubTable.UserLookupValidate(ref text, personRec, salesManFieldName + "-DESCR", true, this);
		}

		private bool featureHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			//FEATURE-DESCR
			return artabl.Features.UserLookupValidate(ref text, personRec, "FEATURE-DESCR", true, this);
		}

		private bool praktoreioHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			//PRAKTOREIO-DESCR
			return artabl.Praktoreia.UserLookupValidate(ref text, personRec, "PRAKTOREIO-DESCR", true, this);
		}

		/// <summary>
		/// The subtable differs by isCustomers, but the attribute name GROUPCODE-DESCR is the same
		/// for both.
		/// </summary>
		private bool groupCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			//GROUPCODE-DESCR
			return groupSubTable.UserLookupValidate(ref text, personRec, "GROUPCODE-DESCR", true, this);
		}

		/// <summary>
		/// Reduces any input to one letter: "N" when QuarofenStr.Yes accepts the text, "O"
		/// otherwise. It never rejects.
		/// </summary>
		private bool correspondenceHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			text = QuarofenStr.Yes(text) ? "N" : "O";
			return true;
		}

		#endregion

		/// <summary>
		/// Gives the base form the record buffer that this form works on.
		/// </summary>
		public override IModel IModel
		{
			get { return personRec; }
		}

		public bool showViesData(string companyName, string address, string zip, string city)
		{
			return true;
		}

		// ================================================
		// Custom processCmdKey Routine

		#region F1 - Functions

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Showing is part of both flags, so each "(viewing || browsingInView)" test equals
			// browsingInView alone. Those commands work while a record is shown or viewed for
			// deletion.
			bool viewing = state == ModelFormState.Showing;
			bool browsingInView = (state == ModelFormState.Showing || state == ModelFormState.DeleteViewing);  // Also check for "Locked" as well!

			// Changing the code is offered only while editing. In insert mode the code field
			// itself is editable.
			if (state == ModelFormState.Editing && keyData == (Keys.F2 | Keys.Shift))
			{
				changeCode();

				return true;
			}
			else if ((viewing || browsingInView) && keyData == (Keys.A | Keys.Alt)) // Απογραφή
			{
				showApografi();

				return true;
			}
			else if ((viewing || browsingInView) && keyData == (Keys.S | Keys.Alt)) // Σχόλια
			{
				showSxolia();

				return true;
			}
			else if (browsingInView && keyData == (Keys.I | Keys.Alt)) // Ιστορικό
			{
				showIstoriko();

				return true;
			}
			else if (browsingInView && keyData == (Keys.K | Keys.Alt)) // Κατανομή
			{
				showKatanomi();

				return true;
			}
			else if (browsingInView && keyData == (Keys.P | Keys.Alt)) // Υπόλοιπα
			{
				showYpoloipa();

				return true;
			}
			else if (browsingInView && keyData == (Keys.T | Keys.Alt)) // Καρτέλλα
			{
				showKartella();

				return true;
			}
			else if ((viewing || browsingInView) && keyData == Keys.F5) // Επιπλέον στοιχεία
			{
				showExtra();

				return true;
			}
			else if (browsingInView && keyData == (Keys.L | Keys.Alt)) // Τιμοκατάλογος
			{
				showPrices();

				return true;
			}
			else if (keyData == (Keys.V | Keys.Alt)) // Επιβεβαίωση ΑΦΜ
			{
				// The two AFM checks have no state test and run in every state, including the copy
				// into personRec that may follow them.
				validateAfm();

				return true;
			}
			else if (keyData == (Keys.W | Keys.Alt)) // Επιβεβαίωση ΑΦΜ (ΑΑΔΕ)
			{
				validateAfmAade();

				return true;
			}

			// Any other key goes to the base form's handling.
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Εμφανίζει τη φόρμα απογραφής για την εγγραφή.
		/// </summary>
		private void showApografi()
		{
			// The dialog is bound to personRec, so values typed here land in the same buffer that
			// onInsertRec or onUpdateRec saves.
			QuarofenForm aForm = new QuarofenForm();

			aForm.SetSize(10, 38);
			aForm.Text = "Απογραφή";

			// Τίτλοι
			aForm.Say(1, 19, "ΑΠΟΓΡΑΦΗ");
			aForm.Say(3, 15, "Χρέωση");
			aForm.Say(3, 30, "Πίστωση");
			aForm.Line(5, 1, 38);
			aForm.Say(6, 18, "ΣΥΝΟΛΑ ΕΤΟΥΣ");
			aForm.Say(8, 15, "Τιμολόγια");
			aForm.Say(8, 30, "Πιστωτικά");
			aForm.Say(9, 1, "Αξία");
			aForm.Say(10, 1, "Αριθμός");

			// Fields are editable in insert or edit and read-only in showing or delete viewing. In
			// any other state only the labels appear. Amounts pass 2 as the fifth Show argument,
			// and the two count fields pass 0.
			if (state == ModelFormState.Inserting || state == ModelFormState.Editing)
			{
				aForm.Get(4, 10, 14, "APXREVSH");
				aForm.Get(4, 25, 14, "APPISTVSH");
				aForm.Get(9, 10, 14, kepyoAjTim);
				aForm.Get(9, 25, 14, kepyoAjPis);
				aForm.Get(10, 10, 14, "YTDARTIM");
				aForm.Get(10, 25, 14, "YTDARPIS");

			}
			else if (state == ModelFormState.Showing || state == ModelFormState.DeleteViewing)
			{
				aForm.Show(4, 10, 14, "APXREVSH", 2, HorizontalAlignment.Right);
				aForm.Show(4, 25, 14, "APPISTVSH", 2, HorizontalAlignment.Right);
				aForm.Show(9, 10, 14, kepyoAjTim, 2, HorizontalAlignment.Right);
				aForm.Show(9, 25, 14, kepyoAjPis, 2, HorizontalAlignment.Right);
				aForm.Show(10, 10, 14, "YTDARTIM", 0, HorizontalAlignment.Right);
				aForm.Show(10, 25, 14, "YTDARPIS", 0, HorizontalAlignment.Right);
			}

			aForm.Bind(personRec);
			aForm.ShowDialog(this);
		}

		/// <summary>
		/// Εμφανίζει τη φόρμα των σχολίων για την εγγραφή σε μορφή memo.
		/// </summary>
		private void showSxolia()
		{
			string caption = "Σχόλια - " + personRec.Company;
			string notes = personRec.Notes;

			// Outside insert and edit the memo opens read-only.
			bool viewOnly = state != ModelFormState.Inserting && state != ModelFormState.Editing;

			// Only a true result from MemoEdit writes the notes back. It also switches the pencil
			// icon according to whether notes now exist.
			if (Quest.MemoEdit(caption, ref notes, this, viewOnly))
			{
				personRec.Notes = notes;

				if (commentsButton != null)
					commentsButton.SetIcon(personRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
			}
		}

		/// <summary>
		/// Εμφανίζει τις αγορές/πωλήσεις 12μήνου για την εγγραφή.
		/// </summary>
		private void showIstoriko()
		{
			string caption = "Ιστορικό - " + personRec.Company;
			ModelList tableData = new ModelList();
			QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
			columns.Add(new QuarofenGridColumn("Period", "Περίοδος", 15));
			columns.Add(new QuarofenGridColumn("TzirosFetos", "Φετ. τζίρος", 12, 2));
			columns.Add(new QuarofenGridColumn("TzirosPersi", "Περσ. τζίρος", 12, 2));
			columns.Add(new QuarofenGridColumn("TzirosDiffAmount", "Διαφορά", 12, 2));
			columns.Add(new QuarofenGridColumn("TzirosDiffPercent", "%", 5, 0));
			string[] months = {  "Ιανουάριος", "Φεβρουάριος", "Μάρτιος", "Απρίλιος", "Μάιος", "Ιούνιος",
								 "Ιούλιος", "Αύγουστος", "Σεπτέμβριος", "Οκτώβριος", "Νοέμβριος", "Δεκέμβριος"   };
			decimal sumFetos = 0;
			decimal sumPersi = 0;
			// Slot "month" of Istoriko feeds the "Φετ. τζίρος" column and slot month+12 feeds
			// "Περσ. τζίρος". GetMonthlySum is therefore read over 24 slots.
			for (int month = 0; month < 12; month++ )
			{
				IModel rat1;

				rat1 = new ModelBase();
				rat1["Period"] = months[month];

				// Υπολογισμός Κινήσεων Πέρσι
				decimal amountFetos = QuarofenStr.GetMonthlySum(personRec.Istoriko, month);
				decimal amountPersi = QuarofenStr.GetMonthlySum(personRec.Istoriko, month + 12);
				decimal diffAmount = amountFetos - amountPersi;
				decimal diffPercent;

				// A zero difference gives 0. A nonzero difference over a zero base is shown as 1
				// instead of dividing by zero. Otherwise the value is the change over the base in
				// percent: 150 against 100 gives 50, and 80 against 100 gives -20.
				if (diffAmount == 0)
					diffPercent = 0;
				else
					diffPercent = amountPersi == 0 ? 1 : diffAmount / amountPersi * 100;

				rat1["TzirosFetos"] = amountFetos;
				rat1["TzirosPersi"] = amountPersi;
				rat1["TzirosDiffAmount"] = diffAmount;
				rat1["TzirosDiffPercent"] = diffPercent;

				sumFetos += amountFetos;
				sumPersi += amountPersi;

				tableData.Add(rat1);
			}  // for (int month = 0; month < 12; month++) ..

			IModel rat;
			rat = new ModelBase();
			rat["Period"] = "Σύνολα";

			decimal diffAmount2 = sumFetos - sumPersi;
			// The totals row applies the same rule to the yearly sums rather than combining the
			// monthly percentages. For example, sums of 1200 against 1000 give 20.
			decimal diffPercent2 = diffAmount2 == 0 ? 0 : sumPersi == 0 ? 1 : diffAmount2 / sumPersi * 100;

			rat["TzirosFetos"] = sumFetos;
			rat["TzirosPersi"] = sumPersi;
			rat["TzirosDiffAmount"] = diffAmount2;
			rat["TzirosDiffPercent"] = diffPercent2;

			tableData.Add(rat);

			ShowModelListForm aForm = new ShowModelListForm(caption, tableData, columns);
			aForm.ShowDialog(this);
		}

		/// <summary>
		/// Εμφανίζει την κατανομή προσφορών/παραγγελιών για την εγγραφή.
		/// </summary>
		private void showKatanomi()
		{
			QuarofenForm aForm = new QuarofenForm();

			aForm.SetSize(7, 28);
			aForm.Text = "Κατανομή";

			aForm.Say(1, 1, "Προσφορές");
			aForm.Say(2, 1, "Παραγγελίες");
			aForm.Say(3, 1, "Δ. Αποστολής");
			aForm.Say(4, 1, "Λιανική");
			aForm.Say(5, 1, "Χονδρική");
			aForm.Line(6, 1, 28);
			aForm.Say(7, 1, "Σύνολο");

			// Values are copied into a separate model and that model is bound, so nothing in this
			// dialog can change personRec.
			IModel rat = new ModelBase();
			rat["ONOFFER"] = Cv.ToDecimal(personRec["ONOFFER"]);
			rat["ONORDER"] = Cv.ToDecimal(personRec["ONORDER"]);
			rat["ONDELAP"] = Cv.ToDecimal(personRec["ONDELAP"]);
			rat["YTDLIAN"] = Cv.ToDecimal(personRec["YTDLIAN"]);
			rat["YTDXONDR"] = Cv.ToDecimal(personRec["YTDXONDR"]);
			// The total adds only the two YTD amounts, not offers, orders or delivery notes. For
			// example, 300 plus 200 gives 500.
			rat["SYNOLO"] = Cv.ToDecimal(personRec["YTDLIAN"]) + Cv.ToDecimal(personRec["YTDXONDR"]);

			aForm.Show(1, 15, 14, "ONOFFER", 2, HorizontalAlignment.Right);
			aForm.Show(2, 15, 14, "ONORDER", 2, HorizontalAlignment.Right);
			aForm.Show(3, 15, 14, "ONDELAP", 2, HorizontalAlignment.Right);
			aForm.Show(4, 15, 14, "YTDLIAN", 2, HorizontalAlignment.Right);
			aForm.Show(5, 15, 14, "YTDXONDR", 2, HorizontalAlignment.Right);
			aForm.Show(7, 15, 14, "SYNOLO", 2, HorizontalAlignment.Right);

			aForm.Bind(rat);

			aForm.CloseOnEscape = true;
			aForm.ShowDialog(this);
		}

		/// <summary>
		/// Εμφανίζει τα υπόλοιπα 12μήνου για την εγγραφή.
		/// </summary>
		private void showYpoloipa()
		{
			string caption = "Υπόλοιπα - " + personRec.Company;
			ModelList tableData = new ModelList();
			QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
			columns.Add(new QuarofenGridColumn("Period", "Περίοδος", 15));
			columns.Add(new QuarofenGridColumn("Xre", "Χρέωση", 15, 2));
			columns.Add(new QuarofenGridColumn("Pis", "Πίστωση", 15, 2));
			columns.Add(new QuarofenGridColumn("Ypol", "Υπόλοιπο", 15, 2));
			string[] months = {  "Ιανουάριος", "Φεβρουάριος", "Μάρτιος", "Απρίλιος", "Μάιος", "Ιούνιος",
								 "Ιούλιος", "Αύγουστος", "Σεπτέμβριος", "Οκτώβριος", "Νοέμβριος", "Δεκέμβριος"   };
			// All three sums start from the opening (Απογραφή) row, so every Ypol below is a
			// balance carried forward from it.
			decimal sumXre = 0;
			decimal sumPis = 0;
			decimal sumYpol = 0;

			// Υπολογισμός Κινήσεων Απογραφής
			sumXre += personRec.ApXrevsh;
			sumPis += personRec.ApPistvsh;
			sumYpol += personRec.ApXrevsh - personRec.ApPistvsh;

			IModel rat;

			rat = new ModelBase();
			rat["Period"] = "Απογραφή";

			rat["Xre"] = personRec.ApXrevsh;
			rat["Pis"] = personRec.ApPistvsh;
			rat["Ypol"] = sumYpol;

			tableData.Add(rat);

			// Customers read charges from slots 0-11 and credits from 12-23 of Ypoloipa; vendors
			// read them the other way round. Example: an opening charge of 100 and credit of 40
			// gives 60; a January of 200 and 50 then gives 210. The totals row repeats the last
			// running balance.
			int xreOffset = isCustomers ? 0 : 12;
			int pisOffset = isCustomers ? 12 : 0;


			for (int month = 0; month < 12; month++)
			{
				decimal amountXre = QuarofenStr.GetMonthlySum(personRec.Ypoloipa, month + xreOffset);
				decimal amountPis = QuarofenStr.GetMonthlySum(personRec.Ypoloipa, month + pisOffset);
				sumXre += amountXre;
				sumPis += amountPis;
				sumYpol += amountXre - amountPis;

				rat = new ModelBase();
				rat["Period"] = months[month];

				rat["Xre"] = amountXre;
				rat["Pis"] = amountPis;
				rat["Ypol"] = sumYpol;

				tableData.Add(rat);
			}  // for (int month = 0; month < 12; month++) ..

			rat = new ModelBase();
			rat["Period"] = "Σύνολα";

			rat["Xre"] = sumXre;
			rat["Pis"] = sumPis;
			rat["Ypol"] = sumYpol;

			tableData.Add(rat);

			ShowModelListForm aForm = new ShowModelListForm(caption, tableData, columns);
			aForm.ShowDialog(this);
		}

		/// <summary>
		/// Αλλάζει τον κωδικό πελάτη/προμηθευτή μόνο αν δεν υπάρχει ανάλωση.
		/// </summary>
		private void changeCode()
		{
			string errorMessage = string.Empty;

			// When CanChangeCode refuses, it fills errorMessage, and that text is shown unchanged.
			if (!personRec.CanChangeCode(ref errorMessage))
			{
				Quest.Inform(errorMessage, this);
				return;
			}

			string aCode;

			// The prompt starts from the current code. Because aCode persists across retries, the
			// user's last entry is offered again after a refusal.
			aCode = personRec.PersonCode;

			// Loops until a code not yet in the table is entered and confirmed. Cancelling either
			// the input or the confirmation leaves the record untouched. Entering the unchanged
			// code is refused as existing, since the record itself holds it.
			while (true)
			{
				if (!Quest.InputBox("Δώστε νέο κωδικό", ref aCode, 15, this))
					return;

				if (personRec.Table.RecExists(new PrimaryKey(codeFieldName, aCode)))
				{
					Quest.Inform("Ο κωδικός \"" + aCode + "\" υπάρχει ήδη", this);
					continue;
				}

				if (!Quest.Confirm("Θα αλλάξει ο κωδικός του " + personGrGen + " από \"" + personRec.PersonCode + "\" σε \"" + aCode + "\";"
					+ Environment.NewLine + Environment.NewLine + "Είστε σίγουρος;", this))
					return;

				// Αλλαγή Κωδικού.

				break;
			}

			// Reached only after a confirmed code that no other record uses.
			personRec.ChangeCode(aCode);
		}

		/// <summary>
		/// Τρέχει την καρτέλλα πελάτη από την επιλογή 'επιλογές'.
		/// </summary>
		private void showKartella()
		{
			// The criteria are narrowed to this person in the current company and year before the
			// output is chosen.
			PersonsKartellesReport nReport = new PersonsKartellesReport(isCustomers, false, database);
			PersonsKartellesReport.Criteria loadCriteria = (PersonsKartellesReport.Criteria)nReport.CreateCriteria();
			loadCriteria.SetForSpecificPerson(personRec.PersonCode, database.Company.Id, database.Year);

			// output form
			Executor nForm = new Executor(nReport, database.Environment, database.PresetCriteria, this);
			ReportOutputInfo nOutputFormat = nForm.SelectOutput(true, null, null);
			// A null result means no output was chosen, so the report does not run.
			if (nOutputFormat == null) return;

			// Κλήσεις κατά την επεξεργασία της αναφοράς:
			// ... γίνεται εκτέλεση της αναφοράς.
			nForm.Zoom += new ExecutorZoomHandler(Em.EmLogic.ZoomRecord);

			// Zoom is attached before Execute, so Zoom events raised during the run reach
			// EmLogic.ZoomRecord.
			nForm.Execute(loadCriteria, nOutputFormat);
		}

		/// <summary>
		/// Τρέχει την επιλογή 'επιπλέον στοιχεία'.
		/// </summary>
		private void showExtra()
		{
			// Bound to personRec, so in insert or edit the contact, bank and custom fields are
			// written straight into the buffer.
			QuarofenForm aForm = new QuarofenForm();

			aForm.SetSize(18, 100);
			aForm.Text = "Επιπλέον Στοιχεία - " + personRec.GetCaption();

			aForm.Say(1, 1, 30, "Επικοινωνία", true);
			aForm.Say(2, 4, "Ονομα");
			aForm.Say(2, 26, "Θέση");
			aForm.Say(2, 43, "Τηλέφωνο");
			aForm.Say(2, 60, "Εσωτ.");
			aForm.Say(2, 68, "Email");
			aForm.Line(8, 1, 100);
			aForm.Say(9, 1, 30, "Τραπεζικοί Λογαριασμοί", true);
			aForm.Say(10, 4, "Τράπεζα");
			aForm.Say(10, 37, "IBAN ή Αριθμός Λογ/σμού");
			aForm.Say(10, 89, "BIC");

			if (state == ModelFormState.Inserting || state == ModelFormState.Editing)
			{
				// Αποτύπωση πεδίων επικοινωνίας.
				for (int j = 1; j <= 5; j++)
				{
					// Attribute names are built from the row number. For example, j = 3 gives
					// CONTACT3_NAME on screen row 5.
					string fieldPrefix = "CONTACT" + j.ToString() + "_";

					// Μορφοποίηση πεδίων.
					aForm.Say(2 + j, 1, j.ToString());
					aForm.Get(2 + j, 4, 20, fieldPrefix + "NAME");
					aForm.Get(2 + j, 26, 15, fieldPrefix + "TITLE");
					aForm.Get(2 + j, 43, 15, fieldPrefix + "PHONE");
					aForm.Get(2 + j, 60, 6, fieldPrefix + "EXTENSION");
					aForm.Get(2 + j, 68, 32, fieldPrefix + "EMAIL");
				}
				// Αποτύπωση πεδίων τραπεζικών λογαριασμών.
				for (int j = 1; j <= 2; j++)
				{
					string fieldPrefix = "BANKACNT" + j.ToString() + "_";

					// Μορφοποίηση πεδίων.
					aForm.Say(10 + j, 1, j.ToString());
					// The bank code field carries popupExtra_BankHandler, which fills the
					// BANK-DESCR shown next to it.
					aForm.Get(10 + j, 4, 4, fieldPrefix + "BANK", popupExtra_BankHandler);
					aForm.Show(10 + j, 10, 25, fieldPrefix + "BANK-DESCR");
					aForm.Get(10 + j, 37, 50, fieldPrefix + "IBAN");
					aForm.Get(10 + j, 89, 11, fieldPrefix + "BIC");
				}
			}
			else
			{
				// Αποτύπωση πεδίων επικοινωνίας.
				for (int j = 1; j <= 5; j++)
				{
					string fieldPrefix = "CONTACT" + j.ToString() + "_";

					// Μορφοποίηση πεδίων.
					aForm.Say(2 + j, 1, j.ToString());
					aForm.Show(2 + j, 4, 20, fieldPrefix + "NAME");
					aForm.Show(2 + j, 26, 15, fieldPrefix + "TITLE");
					aForm.Show(2 + j, 43, 15, fieldPrefix + "PHONE");
					aForm.Show(2 + j, 60, 6, fieldPrefix + "EXTENSION");
					aForm.Show(2 + j, 68, 32, fieldPrefix + "EMAIL");
				}
				// Αποτύπωση πεδίων τραπεζικών λογαριασμών.
				for (int j = 1; j <= 2; j++)
				{
					string fieldPrefix = "BANKACNT" + j.ToString() + "_";

					// Μορφοποίηση πεδίων.
					aForm.Say(10 + j, 1, j.ToString());
					aForm.Show(10 + j, 4, 4, fieldPrefix + "BANK");
					aForm.Show(10 + j, 10, 25, fieldPrefix + "BANK-DESCR");
					aForm.Show(10 + j, 37, 50, fieldPrefix + "IBAN");
					aForm.Show(10 + j, 89, 11, fieldPrefix + "BIC");
				}
			}

			aForm.Line(13, 1, 100);

			CustomFieldDomain domain = isCustomers ? CustomFieldDomain.Customers : CustomFieldDomain.Vendors;
			// Custom fields start at row 14. They are read-only exactly when the main form is
			// neither inserting nor editing, the same rule as the fields above.
			CustomFieldsStrategy.AddCustomFieldsToForm(database, domain, aForm, (state != ModelFormState.Inserting && state != ModelFormState.Editing), 14, 1, 15, 60, 75, 4, 2, 2);

			aForm.Bind(personRec);
			aForm.ShowDialog(this);
		}

		private bool popupExtra_BankHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			// One handler serves both bank rows by deriving the description name from the sender.
			// For example, BANKACNT2_BANK gives BANKACNT2_BANK-DESCR. The lookup is owned by the
			// extra-data dialog, not by this form.
			return artabl.Banks.UserLookupValidate(ref text, personRec, sender.AttributeName + "-DESCR", true, ownerForm);
		}

		/// <summary>
		/// Εμφανίζει φόρμα με τιμοκαταλόγους του πελάτη.
		/// </summary>
		private void showPrices()
		{
			// The price form receives the current code, and its last argument is true only when
			// this form is Showing.
			if (personRec == null)
				return;

			string personCode = Cv.ToString(personRec[codeFieldName]);

			ItemPersonForm formTime = new ItemPersonForm(false, isCustomers, personCode, database, state == ModelFormState.Showing);
			formTime.ShowDialog(this);
		}

		/// <summary>
		/// Τρέχει την ανάλυση πελάτη/προμηθευτή από την επιλογή 'επιλογές'.
		/// </summary>
		private void showTxnAnalysis()
		{
			// Same flow as showKartella, but the criteria take only the person code and the year.
			PersonsTxnsAnalysis nReport = new PersonsTxnsAnalysis(isCustomers, database);
			PersonsTxnsAnalysis.Criteria loadCriteria = (PersonsTxnsAnalysis.Criteria)nReport.CreateCriteria();
			loadCriteria.SetForSpecificPerson(personRec.PersonCode, database.Year);

			Executor nForm = new Executor(nReport, database.Environment, database.PresetCriteria, this);
			ReportOutputInfo nOutputFormat = nForm.SelectOutput(true, null, null);
			if (nOutputFormat == null) return;

			// Κλήσεις κατά την επεξεργασία της αναφοράς:
			// ... γίνεται εκτέλεση της αναφοράς.
			nForm.Zoom += new ExecutorZoomHandler(Em.EmLogic.ZoomRecord);

			nForm.Execute(loadCriteria, nOutputFormat);
		}

		private void showWarranties()
		{
			// The filter always names CUSTNO. These lists are only added to the menu for
			// customers, where codeFieldName is CUSTNO as well.
			string selectFilter = "CUSTNO = " + database.Driver.FormatString(Cv.ToString(personRec[codeFieldName]));
			string orderBy = "START";

			// Rows are sorted by START. The row delegate casts each row to WarrantyRec and opens
			// WarrantiesForm on that row's key.
			ModelList warrantiesModelList = database.Warranties.LoadMany(selectFilter, orderBy);

			QuarofenGridColumnCollection gridColumns = new QuarofenGridColumnCollection();
			gridColumns.Add(new QuarofenGridColumn("ITEM", "Είδος", 18));
			gridColumns.Add(new QuarofenGridColumn("DESCRIP", "Περιγραφή", 25));
			gridColumns.Add(new QuarofenGridColumn("SN", "Σειριακός Αρ.", 18));
			gridColumns.Add(new QuarofenGridColumn("START", "Εναρξη", 10));
			gridColumns.Add(new QuarofenGridColumn("END", "Λήξη", 10));

			ShowModelListForm slForm =
				new ShowModelListForm("Εγγυήσεις - " + Cv.ToString(personRec["COMPANY"]),
					warrantiesModelList, gridColumns,
					delegate(IModel row, Form ownerForm)
					{
						WarrantiesForm warrantyForm = new WarrantiesForm(database);
						warrantyForm.PresentationMode(((WarrantyRec)row).GetPrimaryKey());
						warrantyForm.ShowDialog(ownerForm);
					});
			slForm.ShowDialog(this);
		}

		private void showInstallations()
		{
			string selectFilter = "CUSTNO = " + database.Driver.FormatString(Cv.ToString(personRec[codeFieldName]));
			string orderBy = "INSTNO";

			// Same pattern as showWarranties, sorted by INSTNO and opening InstallationForm for
			// the chosen row.
			ModelList installationsModelList = database.Installations.LoadMany(selectFilter, orderBy);

			QuarofenGridColumnCollection gridColumns = new QuarofenGridColumnCollection();
			gridColumns.Add(new QuarofenGridColumn("INSTNO", "Κωδικός", 10));
			gridColumns.Add(new QuarofenGridColumn("DESCRIP", "Περιγραφή", 25));
			gridColumns.Add(new QuarofenGridColumn("CATEGORY", "Κατ.", 3));
			gridColumns.Add(new QuarofenGridColumn("CUST_ADDRESS1", "Διεύθυνση", 20));
			gridColumns.Add(new QuarofenGridColumn("ACTIVATION", "Ενεργοποίηση", 10));
			gridColumns.Add(new QuarofenGridColumn("TERMINATION", "Διακοπή", 10));

			ShowModelListForm slForm =
				new ShowModelListForm("Εγκαταστάσεις - " + Cv.ToString(personRec["COMPANY"]),
					installationsModelList, gridColumns,
					delegate(IModel row, Form ownerForm)
					{
						InstallationForm installationForm = new InstallationForm(database);
						installationForm.PresentationMode(((InstallationRec)row).GetPrimaryKey());
						installationForm.ShowDialog(ownerForm);
					});
			slForm.ShowDialog(this);
		}

		private void showWorkNotes()
		{
			string selectFilter = "CUSTNO = " + database.Driver.FormatString(Cv.ToString(personRec[codeFieldName]));
			// Newest work notes come first because of the descending INVDTE sort.
			string orderBy = "INVDTE desc";

			ModelList workNotesModelList = database.WorkNotes.LoadMany(selectFilter, orderBy);

			QuarofenGridColumnCollection gridColumns = new QuarofenGridColumnCollection();
			gridColumns.Add(new QuarofenGridColumn("INVCODE", "Παρ", 4));
			gridColumns.Add(new QuarofenGridColumn("INVDTE", "Ημ/νία", 10));
			gridColumns.Add(new QuarofenGridColumn("ITEM", "Είδος", 10));
			gridColumns.Add(new QuarofenGridColumn("DESCRIP", "Περιγραφή", 35));
			gridColumns.Add(new QuarofenGridColumn("SEIRA", "Σ", 2));
			gridColumns.Add(new QuarofenGridColumn("INVNO", "Α/Α", 8, 0));

			ShowModelListForm slForm =
				new ShowModelListForm("Δελτία Εργασίας - " + Cv.ToString(personRec["COMPANY"]),
					workNotesModelList, gridColumns,
					delegate(IModel row, Form ownerForm)
					{
						WorkNoteForm workNoteForm = new WorkNoteForm(database);
						workNoteForm.PresentationMode(((WorkNoteRec)row).GetPrimaryKey());
						workNoteForm.ShowDialog(ownerForm);
					});
			slForm.ShowDialog(this);
		}

		/// <summary>
		/// Check if certain fields in the form are empty.
		/// </summary>
		private bool checkIfFormIsEmpty()
		{
			// True only when company, first address line, zip and city are all blank after
			// trimming. Any one filled field makes the AFM checks ask before overwriting.
			bool retval = false;

			if (personRec.Company.Trim() == ""
				&& personRec.Address1.Trim() == ""
				&& personRec.Zip.Trim() == ""
				&& personRec.City.Trim() == "")
				retval = true;

			return retval;
		}

		#endregion

		#region F2 - Validations

		/// <summary>
		/// Επιβεβαιώνει το ΑΦΜ μέσα από την υποστήριξη της EvriRio για το EU-VIES.
		/// </summary>
		private void validateAfm()
		{
			// An empty AFM does nothing.
			if (personRec.Afm.Length == 0)
			{
				return;
			}

			QuarofenUi.ViesAfmValidation(personRec.AfmCountry, personRec.Afm, this);
			// The array is read as company, address, zip and city in positions 0 to 3. An empty
			// company is taken as no result, and nothing is copied.
			string[] viesdata = QuarofenUi.getViesdataForForm();
			if (viesdata[0].Length > 0)
			{
				bool copyAccepted = false;
				if (!checkIfFormIsEmpty())
				{
					// If any of the four fields already holds text, the user must confirm the
					// replacement. An empty form takes the data without asking.
					if (Quest.Confirm("Η φόρμα περιέχει στοιχεία. Αντικατάσταση δεδομένων;", this))
						copyAccepted = true;
				}
				else
				{
					copyAccepted = true;
				}

				if (copyAccepted)
				{
					personRec.Company = viesdata[0];
					personRec.Address1 = viesdata[1];
					personRec.Zip = viesdata[2];
					personRec.City = viesdata[3];
				}
			}
		}

		/// <summary>
		/// Επιβεβαιώνει το ΑΦΜ μέσα από την υποστήριξη AADE-checkVAT
		/// </summary>
		private void validateAfmAade()
		{
			// Credentials come from the settings record. If either is blank, the user is told
			// where to enter them and no request is made.
			SettingsRec settingsRec = database.Settings.LoadOrCreate();
			string aadeUserName = settingsRec.CheckVatUserName.Trim();
			string aadePassword = settingsRec.CheckVatPassword.Trim();
			if (aadeUserName.Trim() == "" || aadePassword.Trim() == "")
			{
				Quest.Inform("Εισάγετε τους κωδικούς που έχετε παραλάβει από την ΑΑΔΕ, στην επιλογή 'Εταιρεία'", this);
				return;
			}

			if (personRec.Afm.Length == 0)
			{
				return;
			}

			string result = string.Empty;

			// When doRequest returns false, only the communication message is built. On true,
			// flagDescr, vatFound and the address members of aadeSoap are read below.
			bool requestOk = aadeSoap.doRequest(aadeUserName.Trim(), aadePassword.Trim(), personRec.Afm.Trim());
			if (!requestOk)
			{
				result += "Πρόβλημα στην επικοινωνία/πρόσβαση με τον διακομιστή της ΑΑΔΕ";
			}
			else
			{
				result += "ΑΦΜ " + personRec.Afm.Trim() + Environment.NewLine;
				result += aadeSoap.flagDescr + Environment.NewLine;
				result += Environment.NewLine;
				if (aadeSoap.vatFound)  // AFM is valid
				{
					result += "Το ΑΦΜ είναι έγκυρο" + Environment.NewLine;
					result += "Ονομα: " + aadeSoap.Company + Environment.NewLine;
					result += "Διεύθυνση: " + aadeSoap.Address + Environment.NewLine;
					result += "T.K.: " + aadeSoap.Zip + Environment.NewLine;
					result += "Πόλη: " + aadeSoap.City + Environment.NewLine;
					result += "Δ.Ο.Υ.: " + aadeSoap.Doy + Environment.NewLine;
				}
				else
				{
					result += "Το ΑΦΜ δεν επιβεβαιώνεται" + Environment.NewLine;
				}
				result += Environment.NewLine;
				result += "Πηγή: ΑΑΔΕ";
			}
			// The result text is shown whether or not the request worked. The copy step below
			// needs both a successful request and vatFound.
			Quest.Inform(result, this);

			if (requestOk && aadeSoap.vatFound)
			{
				bool copyAccepted = false;
				if (!checkIfFormIsEmpty())
				{
					if (Quest.Confirm("Η φόρμα περιέχει στοιχεία. Αντικατάσταση δεδομένων;", this))
						copyAccepted = true;
				}
				else
				{
					copyAccepted = true;
				}

				if (copyAccepted)
				{
					personRec.Company = aadeSoap.Company;
					personRec.Address1 = aadeSoap.Address;
					personRec.Zip = aadeSoap.Zip;
					personRec.City = aadeSoap.City;
					// Unlike the VIES path, this one also fills Doy.
					personRec.Doy = aadeSoap.Doy;
				}
			}
		}

		private void emailButtonHandler(QuarofenButton sender, Form ownerForm)
		{
			// Nothing happens when EMAIL is empty; urlButtonHandler treats WEB_URL the same way.
			string emailAddress = Cv.ToString(personRec["EMAIL"]);
			if (emailAddress.Length > 0)
			{
				EmLogic.LaunchEmail(emailAddress, this);
			}
		}

		private void urlButtonHandler(QuarofenButton sender, Form ownerForm)
		{
			string urlSite = Cv.ToString(personRec["WEB_URL"]);
			if (urlSite.Length > 0)
			{
				EmLogic.LaunchWebUrl(urlSite, this);
			}
		}

		private void commentsButtonHandler(QuarofenButton sender, Form ownerForm)
		{
			// Same as Alt+S, so edit rights follow showSxolia's state rule.
			showSxolia();
		}

		#endregion

		protected override void getPopupMenuItems(Menu.MenuItemCollection items)
		{
			// Text after the tab is only a shortcut label; ProcessCmdKey handles the keys
			// themselves. These items call the same methods without its state tests.
			string anaString = isCustomers ? "Ανάλυση πωλήσεων" : "Ανάλυση αγορών";

			items.Add("Επιπλέον στοιχεία\tF5", delegate(object o, EventArgs a) { showExtra(); });
			items.Add("Τιμοκατάλογος\tAlt+L", delegate(object o, EventArgs a) { showPrices(); });
			items.Add("Αλλαγή κωδικού\tShift+F2", delegate(object o, EventArgs a) { changeCode(); });
			items.Add("Επιβεβαίωση ΑΦΜ (VIES)\tAlt+V", delegate(object o, EventArgs a) { validateAfm(); });
			items.Add("Επιβεβαίωση ΑΦΜ (ΑΑΔΕ)\tAlt+W", delegate(object o, EventArgs a) { validateAfmAade(); });
			items.Add("-");

			items.Add("Απογραφή\tAlt+A", delegate(object o, EventArgs a) { showApografi(); });
			items.Add("Κατανομή\tAlt+K", delegate(object o, EventArgs a) { showKatanomi(); });
			items.Add("Σχόλια\tAlt+S", delegate(object o, EventArgs a) { showSxolia(); });
			items.Add("Υπόλοιπα\tAlt+P", delegate(object o, EventArgs a) { showYpoloipa(); });
			items.Add("Ιστορικό\tAlt+I", delegate(object o, EventArgs a) { showIstoriko(); });
			items.Add("-");

			// Warranties, installations and work notes exist only for customers. Installations and
			// work notes are enabled by license flags, and warranties always are.
			if (isCustomers)
			{
				MenuItem warrantiesMenuItem = new MenuItem("Εγγυήσεις", delegate(object o, EventArgs a) { showWarranties(); });
				MenuItem installMenuItem = new MenuItem("Εγκαταστάσεις", delegate(object o, EventArgs a) { showInstallations(); });
				MenuItem installWorkNPackMenuItem = new MenuItem("Δελτία Εργασίας", delegate(object o, EventArgs a) { showWorkNotes(); });
				installMenuItem.Enabled = database.Environment.License.Special_Installations;
				installWorkNPackMenuItem.Enabled = database.Environment.License.Special_WorkNotes;

				items.Add(warrantiesMenuItem);
				items.Add(installMenuItem);
				items.Add(installWorkNPackMenuItem);
				items.Add("-");

			}

			items.Add("Καρτέλλα\tAlt+T", delegate(object o, EventArgs a) { showKartella(); });
			items.Add(anaString, delegate(object o, EventArgs a) { showTxnAnalysis(); });
		}

		protected override void onClearRec()
		{
			// Defaults for a new record come from company settings chosen by isCustomers, followed
			// by fixed values for TAX, KEPYO and BLOCKED.
			personRec.Clear();
			personRec.Job = isCustomers ? database.CompanySettings.CustomersDefaultJob : database.CompanySettings.VendorsDefaultJob;
			personRec.PaymentTerms = isCustomers ? database.CompanySettings.CustomersDefaultPayTerms : database.CompanySettings.VendorsDefaultPayTerms;
			personRec.Dromologio = isCustomers ? database.CompanySettings.CustomersDefaultDrom : database.CompanySettings.VendorsDefaultDrom;
			personRec.Territory = isCustomers ? database.CompanySettings.CustomersDefaultTerr : database.CompanySettings.VendorsDefaultTerr;
			personRec.Feature = isCustomers ? database.CompanySettings.CustomersDefaultFeature : database.CompanySettings.VendorsDefaultFeature;
			personRec.Praktoreio = isCustomers ? database.CompanySettings.CustomersDefaultPraktoreio : database.CompanySettings.VendorsDefaultPraktoreio;
			personRec.GroupCode = isCustomers ? database.CompanySettings.CustomersDefaultGroupCode : database.CompanySettings.VendorsDefaultGroupCode;
			personRec.Limit = isCustomers ? database.CompanySettings.CustomersDefaultPlafon : database.CompanySettings.VendorsDefaultPlafon;
			personRec.Discount = isCustomers ? database.CompanySettings.CustomersDefaultDisc : database.CompanySettings.VendorsDefaultDisc;
			personRec.StatCode = isCustomers ? database.CompanySettings.CustomersDefaultStatCode : database.CompanySettings.VendorsDefaultStatCode;
			personRec.BridgeCode = isCustomers ? database.CompanySettings.CustomersDefaultBridgeCode : database.CompanySettings.VendorsDefaultBridgeCode;
			personRec.Tax = "N";
			personRec.KepyoStatus = "N";
			personRec.Blocked = "O";
			// The salesman, price code and group zone exist only on CustomerRec, and the
			// antiprosopos and PrPlhr only on VendorRec, hence the casts.
			if (isCustomers)
			{
				((CustomerRec)personRec).SalesMan = database.CompanySettings.CustomersDefaultSalesMan;
				((CustomerRec)personRec).PriceCode = database.CompanySettings.CustomersDefaultPriceCode;
				((CustomerRec)personRec).ZonhOmadas = database.CompanySettings.CustomersDefaultZonhOmadas;
			}
			else
			{
				((VendorRec)personRec).Antiprosopos = database.CompanySettings.VendorsDefaultAntipr;
				((VendorRec)personRec).PrPlhr = database.CompanySettings.VendorsDefaultPrPlhr;
			}
			// Descriptions are worked out from the defaults just set, so the fields shown beside
			// each code are filled for a blank record too.
			personRec["COUNTRY-DESCR"] = database.Artabl.Countries.GetDescription(Cv.ToString(personRec["COUNTRY"]));
			personRec["JOB-DESCR"] = database.Artabl.Jobs.GetDescription(Cv.ToString(personRec["JOB"]));
			personRec["PTERMS-DESCR"] = database.Artabl.PaymentTerms.GetDescription(Cv.ToString(personRec["PTERMS"]));
			personRec["DROM-DESCR"] = database.Artabl.Dromologia.GetDescription(Cv.ToString(personRec["DROM"]));
			personRec["TERR-DESCR"] = database.Artabl.Territories.GetDescription(Cv.ToString(personRec["TERR"]));
			personRec[salesManFieldName + "-DESCR"] = salesManSubTable.GetDescription(Cv.ToString(personRec[salesManFieldName]));
			personRec["FEATURE-DESCR"] = database.Artabl.Features.GetDescription(Cv.ToString(personRec["FEATURE"]));
			personRec["PRAKTOREIO-DESCR"] = database.Artabl.Praktoreia.GetDescription(Cv.ToString(personRec["PRAKTOREIO"]));
			personRec["GROUPCODE-DESCR"] = groupSubTable.GetDescription(Cv.ToString(personRec["GROUPCODE"]));
			personRec["BANKACNT1_BANK-DESCR"] = database.Artabl.Banks.GetDescription(Cv.ToString(personRec["BANKACNT1_BANK"]));
			personRec["BANKACNT2_BANK-DESCR"] = database.Artabl.Banks.GetDescription(Cv.ToString(personRec["BANKACNT2_BANK"]));

			// Null until onDoRecordGets or onDoRecordShows has created the button, as when the
			// constructor calls this method.
			if (commentsButton != null)
				commentsButton.SetIcon(ButtonIcon.Pencil);

		}

		protected override void onLoadRec(PrimaryKey idValues)
		{
			// After loading, every "-DESCR" attribute is refilled from the lookup tables, covering
			// the same list that onClearRec fills.
			personRec.LoadRec(idValues);
			personRec["COUNTRY-DESCR"] = database.Artabl.Countries.GetDescription(Cv.ToString(personRec["COUNTRY"]));
			personRec["JOB-DESCR"] = database.Artabl.Jobs.GetDescription(Cv.ToString(personRec["JOB"]));
			personRec["PTERMS-DESCR"] = database.Artabl.PaymentTerms.GetDescription(Cv.ToString(personRec["PTERMS"]));
			personRec["DROM-DESCR"] = database.Artabl.Dromologia.GetDescription(Cv.ToString(personRec["DROM"]));
			personRec["TERR-DESCR"] = database.Artabl.Territories.GetDescription(Cv.ToString(personRec["TERR"]));
			personRec[salesManFieldName + "-DESCR"] = salesManSubTable.GetDescription(Cv.ToString(personRec[salesManFieldName]));
			personRec["FEATURE-DESCR"] = database.Artabl.Features.GetDescription(Cv.ToString(personRec["FEATURE"]));
			personRec["PRAKTOREIO-DESCR"] = database.Artabl.Praktoreia.GetDescription(Cv.ToString(personRec["PRAKTOREIO"]));
			personRec["GROUPCODE-DESCR"] = groupSubTable.GetDescription(Cv.ToString(personRec["GROUPCODE"]));
			personRec["BANKACNT1_BANK-DESCR"] = database.Artabl.Banks.GetDescription(Cv.ToString(personRec["BANKACNT1_BANK"]));
			personRec["BANKACNT2_BANK-DESCR"] = database.Artabl.Banks.GetDescription(Cv.ToString(personRec["BANKACNT2_BANK"]));

			// The icon shows whether the loaded record has notes.
			if (commentsButton != null)
				commentsButton.SetIcon(personRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);

		}

		protected override void onInsertRec()
		{
			// The license check runs inside the transaction. An expired license throws before
			// Insert, the rollback leaves nothing behind, and the exception is passed on to the
			// caller.
			database.Driver.BeginTransaction();
			try
			{
				// Έλεγχος αδείας χρήσης.
				if (DateTime.Today > database.Environment.License.Expires)
				{
					throw new Exception("Η Άδεια Χρήσης επιτρέπει εγγραφές έως τις "
						+ Cv.ToString(database.Environment.License.Expires));
				}

				personRec.Insert();
				database.Driver.CommitTransaction();
			}
			catch (Exception E)
			{
				database.Driver.RollbackTransaction();
				throw E;
			}

			// Posting to the bridge happens after the commit and outside the transaction. A
			// failure here is only shown, so the saved record stays.
			try
			{
				personRec.PostToBridge(BridgeChangeType.Inserted);
			}
			catch (Exception E)
			{
				Quest.Inform("Σφάλμα ενημέρωσης γέφυρας:" + Environment.NewLine + E.Message, this);
			}
		}

		protected override void onUpdateRec()
		{
			// Same order as onInsertRec without the license check: commit the update, then post to
			// the bridge, where failure is only reported.
			database.Driver.BeginTransaction();
			try
			{
				personRec.Update();
				database.Driver.CommitTransaction();
			}
			catch (Exception E)
			{
				database.Driver.RollbackTransaction();
				throw E;
			}

			try
			{
				personRec.PostToBridge(BridgeChangeType.Updated);
			}
			catch (Exception E)
			{
				Quest.Inform("Σφάλμα ενημέρωσης γέφυρας:" + Environment.NewLine + E.Message, this);
			}
		}

		protected override void onDeleteRec()
		{
			// Same order again: the delete is committed first, so a bridge failure afterwards does
			// not bring the record back.
			database.Driver.BeginTransaction();
			try
			{
				personRec.Delete();
				database.Driver.CommitTransaction();
			}
			catch (Exception E)
			{
				database.Driver.RollbackTransaction();
				throw E;
			}

			try
			{
				personRec.PostToBridge(BridgeChangeType.Deleted);
			}
			catch (Exception E)
			{
				Quest.Inform("Σφάλμα ενημέρωσης γέφυρας:" + Environment.NewLine + E.Message, this);
			}
		}

		protected override void onDrawScreen()
		{
			// Static labels only. Their rows and columns match the Get and Show calls in
			// onDoRecordGets and onDoRecordShows; for example, Κωδικός sits on row 1 with its
			// field at column 13.
			Say(1, 1, "Κωδικός");
			Say(2, 1, "Επωνυμία");
			Say(3, 1, "Διεύθυνση");
			Say(4, 1, "Περιοχή");
			Say(5, 1, "Πόλη / T.K.");
			Say(6, 1, "Χώρα");
			Say(1, 60, "Α.Φ.Μ.");
			Say(2, 60, "Δ.Ο.Υ.");
			Say(3, 60, "Φ.Π.Α.");
			// Hints in parentheses show the accepted letters next to their fields; onDrawScreen
			// itself checks nothing.
			Say(3, 80, "(N/O/M)");
			Say(4, 60, "Απαλλαγή ΦΠΑ");
			Say(5, 60, "Κωδ. Ομαδοποίησης");
			Line(7, 1, 100);
			Say(8, 1, "Υπεύθυνος");
			Say(9, 1, "   >>    ");
			Say(10, 1, "   >>    ");
			Say(11, 1, "Ιστοσελίδα");
			Say(8, 35, "(Ονομα)");
			Say(9, 35, "(Επώνυμο)");
			Say(10, 35, "(Θέση)");
			Say(8, 60, "Τηλέφωνο 1");
			Say(9, 60, "Τηλέφωνο 2");
			Say(10, 60, "Fax");
			Say(11, 60, "Email");
			Say(12, 60, "Αλληλογραφία");
			Say(12, 80, "(N/O)");
			Line(13, 1, 100);
			Say(14, 1, "Επάγγελμα");
			Say(15, 1, "Πληρωμή");
			Say(16, 1, "Δρομολόγιο");
			Say(17, 1, "Περιοχή");
			Say(18, 1, salesManCaption);
			Say(19, 1, "Χαρακτ/σμός");
			Say(20, 1, "Πρακτορείο");
			Say(21, 1, "Ομάδα");
			Say(14, 60, "Πλαφόν");
			Say(15, 60, "% έκπτωση");
			// Rows 16 and 17 on the right differ by form, matching PRICECODE and ZONH_OMD for
			// customers and PRPLHR for vendors.
			if (isCustomers)
			{
				Say(16, 60, "Ζώνη τιμών");
				Say(16, 80, "(0,9,1-5)");
				Say(17, 60, "Ζώνη ομάδας");
				Say(17, 80, "(0,1-9)");
			}
			else
			{
				Say(16, 60, "Ζώνη πλ.");
				Say(16, 79, "(1-9)");
			}
			Say(18, 60, "Πρ.Λογιστικής");
			Say(19, 60, "Κωδ. Γέφυρας");
			Say(20, 60, "Υποχρ. ΚΕΠΥΟ");
			Say(20, 80, "(N/O/1)");
			Say(21, 60, "Μπλοκαρισμένος");
			Say(21, 80, "(" + this.blockedAllowedChars + ")");
			Line(22, 1, 100);
			Say(23, 1, "Υπόλοιπο");

		}

		protected override void onDoRecordGets(ModelFormState state)
		{
			// Custom Get/Show Statements.
			Get(1, 13, 10, codeFieldName, personNoHandler).AllowEdit = (state == ModelFormState.Inserting);
			// Buttons are created anew on each call and replace the stored references, so the null
			// checks elsewhere only matter before the first call.
			commentsButton = Button(1, 25, 3, string.Empty, false, commentsButtonHandler);
			commentsButton.TabStop = false;
			commentsButton.SetIcon(personRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
			PopupMenuButton(1, 29, 12, "Επιλογές");

			Get(2, 13, 35, "COMPANY");
			Get(3, 13, 30, "ADDRESS1");
			Get(4, 13, 30, "ADDRESS2");
			Get(5, 13, 20, "CITY");
			Get(5, 35, 5, "ZIP");
			Get(6, 13, 4, "COUNTRY", countryHandler);
			Show(6, 19, 25, "COUNTRY-DESCR");
			// afmHandler reads AFMCNT from personRec, so the AFM validity test uses whatever
			// prefix is in the buffer when AFM is checked.
			Get(1, 77, 3, "AFMCNT", afmCountryHandler);
			Get(1, 81, 12, "AFM", this.afmHandler);

			Get(2, 77, 15, "GLLINK");
			Get(3, 77, 1, "TAX");
			Get(4, 77, 10, "VAT_EXEMPTION");
			Get(5, 77, 10, "COMMON_CODE", commonCodeValidator);

			Get(8, 13, 20, "TITLE");
			Get(9, 13, 20, "CONTACT1");
			Get(10, 13, 20, "CONTACT2");
			Get(11, 13, 35, "WEB_URL");
			webSiteButton = Button(11, 50, 3, string.Empty, false, urlButtonHandler);
			webSiteButton.SetIcon(ButtonIcon.Popup);
			Get(8, 77, 15, "PHONE1");
			Get(9, 77, 15, "PHONE2");
			Get(10, 77, 15, "FAX");
			Get(11, 77, 19, "EMAIL");
			emailButton = Button(11, 98, 3, string.Empty, false, emailButtonHandler);
			emailButton.SetIcon(ButtonIcon.Popup);
			Get(12, 77, 1, "CORRESPONDENCE", correspondenceHandler);

			Get(14, 13, 4, "JOB", jobHandler);
			Get(15, 13, 4, "PTERMS", ptermsHandler);
			Get(16, 13, 4, "DROM", dromHandler);
			Get(17, 13, 4, "TERR", terrHandler);
			Get(18, 13, 4, salesManFieldName, salesmnHandler);
			Get(19, 13, 4, "FEATURE", featureHandler);
			Get(20, 13, 4, "PRAKTOREIO", praktoreioHandler);
			Get(21, 13, 4, "GROUPCODE", groupCodeHandler);

			Show(14, 19, 25, "JOB-DESCR");
			Show(15, 19, 25, "PTERMS-DESCR");
			Show(16, 19, 25, "DROM-DESCR");
			Show(17, 19, 25, "TERR-DESCR");
			Show(18, 19, 25, salesManFieldName + "-DESCR");
			Show(19, 19, 25, "FEATURE-DESCR");
			Show(20, 19, 25, "PRAKTOREIO-DESCR");
			Show(21, 19, 25, "GROUPCODE-DESCR");

			Get(14, 77, 15, "LIMIT", 2);
			Get(15, 77, 3, "DISC", -1, HorizontalAlignment.Right, null);
			if (isCustomers)
			{
				Get(16, 77, 1, "PRICECODE");
				Get(17, 77, 1, "ZONH_OMD");
			}
			else
			{
				Get(16, 77, 1, "PRPLHR");
			}
			Get(18, 77, 15, "STATCODE");
			Get(19, 77, 15, "BRIDGECODE");
			Get(20, 77, 1, "KEPYO");
			Get(21, 77, 1, "BLOCKED");

			// The balance stays display-only even in edit mode.
			Show(23, 13, 15, "YPOLOIPO", 2);
		}

		protected override void onDoRecordShows()
		{
			// Read-only counterpart of onDoRecordGets with the same layout. The three buttons are
			// still created, so notes, web page and email stay reachable while viewing.
			Show(1, 13, 10, codeFieldName);
			commentsButton = Button(1, 25, 3, string.Empty, false, commentsButtonHandler);
			commentsButton.TabStop = false;
			commentsButton.SetIcon(personRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
			PopupMenuButton(1, 29, 12, "Επιλογές");

			Show(2, 13, 35, "COMPANY");
			Show(3, 13, 30, "ADDRESS1");
			Show(4, 13, 30, "ADDRESS2");
			Show(5, 13, 20, "CITY");
			Show(5, 35, 5, "ZIP");
			Show(6, 13, 4, "COUNTRY");
			Show(6, 19, 25, "COUNTRY-DESCR");
			Show(1, 77, 3, "AFMCNT");
			Show(1, 81, 12, "AFM");
			Show(2, 77, 15, "GLLINK");
			Show(3, 77, 1, "TAX");
			Show(4, 77, 10, "VAT_EXEMPTION");
			Show(5, 77, 10, "COMMON_CODE");

			Show(8, 13, 20, "TITLE");
			Show(9, 13, 20, "CONTACT1");
			Show(10, 13, 20, "CONTACT2");
			Show(11, 13, 35, "WEB_URL");
			webSiteButton = Button(11, 50, 3, string.Empty, false, urlButtonHandler);
			webSiteButton.SetIcon(ButtonIcon.Popup);
			Show(8, 77, 15, "PHONE1");
			Show(9, 77, 15, "PHONE2");
			Show(10, 77, 15, "FAX");
			Show(11, 77, 19, "EMAIL");
			emailButton = Button(11, 98, 3, string.Empty, false, emailButtonHandler);
			emailButton.SetIcon(ButtonIcon.Popup);
			Show(12, 77, 1, "CORRESPONDENCE");

			Show(14, 13, 4, "JOB");
			Show(15, 13, 4, "PTERMS");
			Show(16, 13, 4, "DROM");
			Show(17, 13, 4, "TERR");
			Show(18, 13, 4, salesManFieldName);

			Show(19, 13, 4, "FEATURE");
			Show(20, 13, 4, "PRAKTOREIO");
			Show(21, 13, 4, "GROUPCODE");

			Show(14, 19, 25, "JOB-DESCR");
			Show(15, 19, 25, "PTERMS-DESCR");
			Show(16, 19, 25, "DROM-DESCR");
			Show(17, 19, 25, "TERR-DESCR");
			Show(18, 19, 25, salesManFieldName + "-DESCR");
			Show(19, 19, 25, "FEATURE-DESCR");
			Show(20, 19, 25, "PRAKTOREIO-DESCR");
			Show(21, 19, 25, "GROUPCODE-DESCR");
			Show(14, 77, 15, "LIMIT", 2);
			Show(15, 77, 3, "DISC", -1, HorizontalAlignment.Right);
			if (isCustomers)
			{
				Show(16, 77, 1, "PRICECODE");
				Show(17, 77, 1, "ZONH_OMD");
			}
			else
			{
				Show(16, 77, 1, "PRPLHR");
			}
			Show(18, 77, 15, "STATCODE");
			Show(19, 77, 15, "BRIDGECODE");
			Show(20, 77, 1, "KEPYO");
			Show(21, 77, 1, "BLOCKED");

			Show(23, 13, 15, "YPOLOIPO", 2);
		}
	}
}

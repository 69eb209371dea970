/*
 * Keeps one general-ledger account record on a text-grid form: it validates each field as it is
 * typed, saves the record inside a database transaction and opens read-only or editable pop-ups of
 * period figures. Field handlers normalise codes through the ref text argument and decide whether
 * input is accepted, and the account type decides which customer/supplier boxes may be edited.
 * Inserting an account sets the status flag of its parent, and deleting the last child sets it
 * back. Tax-number checks call VIES or the ΑΑΔΕ service and can copy the returned address into the
 * record.
 */
using System;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports.Executor;

namespace Gl {
	/// <summary>
	/// Builds on StatefulModelForm, which calls the on* overrides and keeps the state value that
	/// the handlers and pop-ups check.
	/// </summary>
	public class AccountForm : StatefulModelForm {
		/// <summary>
		/// Gives access to the account, entry, settings and lookup tables, and to the transaction
		/// driver used by the save methods.
		/// </summary>
		GlDatabase database;
		/// <summary>
		/// Built from database.Year; it resolves account-type codes and descriptions and says
		/// whether a type is a person or a cash register.
		/// </summary>
		AccountTypeStrategy accountTypeStrategy;
		/// <summary>
		/// The single record bound to the form; every load, clear and save reuses this one
		/// instance.
		/// </summary>
		AccountRec accountRec;

		/// <summary>
		/// onDrawScreen only places labels, so it can run before the record exists, but onClearRec
		/// writes to accountRec and must come after Create.
		/// </summary>
		public AccountForm (GlDatabase database) {
			this.database = database;
			this.Caption = "Λογαριασμοί";
			this.defaultMenuSelection = 1;
			accountTypeStrategy = new AccountTypeStrategy (database.Year);

			onDrawScreen ();
			accountRec = (AccountRec) database.Accounts.Create();
			onClearRec();
		}
	
		// ------------------------------------------------------------------
		bool accountHandler (QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
			// Προσθήκη νέου
			if (state == ModelFormState.Inserting) {
				// An empty code is rejected only while inserting; in other states the code box is
				// read-only and any text passes.
				if (text.Length == 0) {
					return false;
				}
				// Normalises the typed code by parsing and reformatting it; because text is passed
				// by ref, the box receives the formatted code.
				text = GlLogic.FormatAccount (GlLogic.ParseAccount (text));
				// The duplicate test uses the normalised code, so two spellings of the same
				// account cannot both be inserted; onBeforeInsert checks again inside the
				// transaction.
				if (database.Accounts.RecExists(text)) {
					Quest.Inform (string.Format ("Ο λογαριασμός \"{0}\" υπάρχει ήδη", text), this);
					return false;
				}
				return true;
			}
			// Outside Inserting the key is not validated at all.
			return true;
		}
	
		// ------------------------------------------------------------------
		bool descripHandler (QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
			// The description is required only while inserting or editing; in any other state the
			// value is accepted as is.
			return (state == ModelFormState.Inserting || state == ModelFormState.Editing) ? text.Length > 0 : true;
		}
	
		// ------------------------------------------------------------------
		bool yesNoHandler (QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
			// Any answer that QuarofenStr.Yes accepts is stored as "N", and everything else as "O".
			// The screen labels this field "(N/O)".
			bool flag = QuarofenStr.Yes (text);
			text = flag ? "N" : "O";
			return true;
		}
	
		// ------------------------------------------------------------------
		bool glCategoryHandler (QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
			// Delegates to the category lookup, passing the record and the display field
			// GLCATAG-DESCR, the same field onLoadRec fills from the category description.
			return database.Gltabl.AccountCategories.UserLookupValidate (ref text, accountRec, "GLCATAG-DESCR", true, this);
		}
		
		// ------------------------------------------------------------------
		bool lTypeHandler (QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
			// An empty type defaults to "O" before lookup, so leaving the box blank still yields a
			// known type if "O" has a description.
			if (text.Length == 0) {
				text = "O";
			}
			// A code with no description counts as unknown, and the user is offered a list;
			// cancelling the list returns false and keeps the user in the field.
			string descr = accountTypeStrategy.GetAccountTypeDescription (text);
			if (descr == null || descr.Length == 0) {
				string allowedCode = accountTypeStrategy.LetUserSelectAccountType (this);
				if (allowedCode == null || allowedCode.Length == 0) {
					return false;
				}
				text = allowedCode;
			}
			// Replaces the text with the canonical code and refreshes the description shown next
			// to it.
			text = accountTypeStrategy.GetAccountTypeCode (text);
			accountRec["LTYPE-DESCR"] = accountTypeStrategy.GetAccountTypeDescription (text);
			// Editing rights follow the chosen type, so switching to a non-person type locks the
			// address and tax boxes without clearing them.
			allowPersonData (accountTypeStrategy.IsPerson (text));
			allowCashRegisterData (accountTypeStrategy.IsCashRegister (text));
			return true; 
		}
		// ------------------------------------------------------------------
		void allowPersonData (bool allowed) {
			// Toggles the nine customer/supplier boxes; the references are set in onDoRecordGets,
			// which must have run first.
			txtJob.AllowEdit = allowed;
			txtAddr1.AllowEdit = allowed;
			txtAddr2.AllowEdit = allowed;
			txtCity.AllowEdit = allowed;
			txtAfm.AllowEdit = allowed;
			txtAfmCountry.AllowEdit = allowed;
			txtDoy.AllowEdit = allowed;
			txtZip.AllowEdit = allowed;
			txtDimosio.AllowEdit = allowed;
		}

		// ------------------------------------------------------------------
		bool afmHandler (QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
			// The country comes from the record, so a country typed into AFMCNT before the tax
			// number is the one used in this check.
			string country = Cv.ToString (accountRec.AfmCountry);
			if (!QuarofenStr.IsAfmValid (text, country)) {
				Quest.Inform ("Προσοχή! Πιθανά εσφαλμένο ΑΦΜ", this);
			}
			// The check only warns, and the handler always returns true, so a number that fails is
			// still stored.
			return true; 
		}

		// ------------------------------------------------------------------
		bool afmCountryHandler (QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
			// The country code is validated by shared UI code, which may rewrite text through the
			// ref argument.
			return QuarofenUi.AfmCountryValidation (ref text, ownerForm);
		}

		// ------------------------------------------------------------------
		void allowCashRegisterData (bool allowed) {
			// Only the cash-register id box depends on the cash-register type.
			txtCashRegisterId.AllowEdit = allowed;
		}
		
		// ------------------------------------------------------------------
		bool jobHandler (QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
			// Same lookup pattern as the category, filling JOB-DESCR for display.
			return database.Gltabl.Jobs.UserLookupValidate (ref text, accountRec, "JOB-DESCR", true, this);
		}
		
		// ------------------------------------------------------------------
		bool dimosioHandler (QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
			// Blank input is replaced right away and accepted without going through the switch.
			if (text.Length == 0) {
				text = "Ο";
				return true;
			}
			// Only the first character counts; Latin and Greek N/ν and M/μ map to Latin "N" and
			// "M", so "ναι" becomes "N" and "μ" becomes "M".
			char letter = text[0];
			switch (letter) {
				case 'N':
				case 'n':
				case 'Ν':
				case 'ν':
					text = "N";
					break;
				case 'M':
				case 'm':
				case 'Μ':
				case 'μ':
					text = "M";
					break;
				// "1" is the only digit kept; the screen label lists N/O/1 as the choices.
				case '1':
					text = "1";
					break;
				// Any other first character, such as "x", is stored as "O".
				default:
					text = "O";
					break;
			}
			return true;
		}
		
		// ------------------------------------------------------------------
		public override IModel IModel {
			// Hands the base form the same record the handlers and pop-ups work on.
			get { return accountRec; }
		}
	
		// ------------------------------------------------------------------
		protected override bool ProcessCmdKey (ref Message msg, Keys keyData) {
			// The Alt shortcuts for the pop-ups and the ledger report work only while a record is
			// being inserted, edited or shown.
			bool editingOrSomething = state == ModelFormState.Inserting ||
				state == ModelFormState.Editing ||
				state == ModelFormState.Showing;
			if (editingOrSomething && keyData == (Keys.P | Keys.Alt)) {
				showBudgets () ;
				return true;
			}
			if (editingOrSomething && keyData == (Keys.I | Keys.Alt)) {
				showIstoriko();
				return true;
			}
			if (editingOrSomething && keyData == (Keys.Y | Keys.Alt)) {
				showYpoloipa ();
				return true;
			}
			if (editingOrSomething && keyData == (Keys.R | Keys.Alt)) {
				showProgress ();
				return true;
			}
			if (editingOrSomething && keyData == (Keys.A | Keys.Alt)) {
				showApografi ();
				return true;
			}
			if (editingOrSomething && keyData == (Keys.K | Keys.Alt)) {
				showKatholiko ();
				return true;
			}
			// Alt+V and Alt+W are checked without the state test, so the tax-number checks run in
			// any state; with no AFM they return at once.
			if (keyData == (Keys.V | Keys.Alt)) {
				validateAfm ();
				return true;
			}
			if (keyData == (Keys.W | Keys.Alt)) {
				validateAfmAade ();
				return true;
			}

			// Any key not handled here goes to the base form's command handling.
			return base.ProcessCmdKey (ref msg, keyData);
		}

        private void validateAfm() {
            // Without a tax number no request is sent and nothing is changed.
            if (accountRec.Afm.Length == 0)
                return;

            // call web service
            QuarofenUi.ViesAfmValidation(accountRec.AfmCountry, accountRec.Afm, this);
            // After the validation call, the results are read back as an array; index 0 is the
            // name, 1 the address, 2 the postcode and 3 the city.
            string[] vies = QuarofenUi.getViesdataForForm();
            // An empty name is treated as "no data returned", and the record is left alone.
            if (vies[0].Length > 0)
            {
                // offer to substitute data with what VIES sent
                bool doit = false;
                // Confirmation is asked only when at least one of the address, postcode or city
                // fields holds text; otherwise the data is copied without asking.
                if (!checkIfFormIsEmpty())
                {
                    if (Quest.Confirm("Η φόρμα περιέχει στοιχεία. Αντικατάσταση δεδομένων;", this))
                        doit = true;
                       
                }
                else
                    doit = true;

                if (doit)
                {
                    // The name and the address parts go into the record; the bound boxes show them.
                    accountRec.Description = vies[0];
                    accountRec["ADDR1"] = vies[1];
                    accountRec["ZIP"] = vies[2];
                    accountRec["CITY"] = vies[3];
                }
            }
        }

        /// <summary>
        /// Ελέγχει αν τα δεδομένα διεύθυνσης στη φόρμα είναι άδεια
        /// </summary>
        private bool checkIfFormIsEmpty()
        {
            bool empty = false;
            // True only when ADDR1, ZIP and CITY are all blank after trimming; the description and
            // other fields are not looked at.
            if (Cv.ToString(accountRec["ADDR1"]).Trim() == "" && Cv.ToString(accountRec["ZIP"]).Trim() == "" & Cv.ToString(accountRec["CITY"]).Trim() == "")
                empty = true;
            return empty;
        }

        private void validateAfmAade()
        {
            // Credentials come from the company settings record, created if missing, and are
            // trimmed before both the emptiness test and the request.
            SettingsRec sRec = database.Settings.LoadOrCreate();
            string userName = sRec.CheckVatUserName.Trim();
            string password = sRec.CheckVatPassword.Trim();
            // Missing credentials stop the check with a message before the AFM is looked at.
            if (userName.Trim() == "" || password.Trim() == "")
            {
                Quest.Inform("Εισάγετε τους κωδικούς που έχετε παραλάβει από την ΑΑΔΕ, στην επιλογή 'Εταιρεία'", this);
                return;
            }
            // With no AFM the method returns silently, after the credential check.
            if (accountRec.Afm.Length == 0)
                return;

            // call web service
            string report = string.Empty;
            // The result is read afterwards from static members of aadeSoap, so doRequest must
            // come before flagDescr, vatFound and the address fields are read.
            bool requestOk = EvriRio.AADE.aadeSoap.doRequest(userName.Trim(), password.Trim(), accountRec.Afm.Trim());
            if (!requestOk)
            {
                report += "Πρόβλημα στην επικοινωνία/πρόσβαση με τον διακομιστή της ΑΑΔΕ";
            }
            else
            {
                report += "ΑΦΜ " + accountRec.Afm.Trim() + "\r\n";
                // Lines are joined with CRLF so the message box shows one item per line.
                report += EvriRio.AADE.aadeSoap.flagDescr + "\r\n";
                report += "\r\n";
                // On an unconfirmed number only the negative line is added, and none of the
                // returned fields appear.
                if (EvriRio.AADE.aadeSoap.vatFound)
                {
                    report += "Το ΑΦΜ είναι έγκυρο\r\n";
                    report += "Ονομα: " + EvriRio.AADE.aadeSoap.Company + "\r\n";
                    report += "Διεύθυνση: " + EvriRio.AADE.aadeSoap.Address + "\r\n";
                    report += "T.K.: " + EvriRio.AADE.aadeSoap.Zip + "\r\n";
                    report += "Πόλη: " + EvriRio.AADE.aadeSoap.City + "\r\n";
                    report += "Δ.Ο.Υ.: " + EvriRio.AADE.aadeSoap.Doy + "\r\n";
                }
                else
                {
                    report += "Το ΑΦΜ δεν επιβεβαιώνεται\r\n";
                }
                report += "\r\nΠηγή: ΑΑΔΕ";
            }

            Quest.Inform(report, this);

            // offer to substitute data with what vatwebservice sent
            if (requestOk && EvriRio.AADE.aadeSoap.vatFound)
            {
                // Same rule as the VIES path: ask only if the address fields are not all blank.
                // Here DOY is copied as well, but the description is not.
                bool doit = false;
                if (! checkIfFormIsEmpty())
                {
                    if (Quest.Confirm("Η φόρμα περιέχει στοιχεία. Αντικατάσταση δεδομένων;", this))
                        doit = true;
                }
                else
                    doit = true;
                if (doit)
                {
                    accountRec["ADDR1"] = EvriRio.AADE.aadeSoap.Address;
                    accountRec["ZIP"] = EvriRio.AADE.aadeSoap.Zip;
                    accountRec["CITY"] = EvriRio.AADE.aadeSoap.City;
                    accountRec["DOY"] = EvriRio.AADE.aadeSoap.Doy;
                }
            }
        }

		// ------------------------------------------------------------------
		void showBudgets () {
			// Popup grid of 17 rows by 73 columns; period rows run from screen row 4 to 15.
			QuarofenForm popup = new QuarofenForm ();
			popup.Text = "Προϋπολογισμοί";
			popup.SetSize (17, 73);

			// Period captions label the rows; when fewer than 12 periods are defined, the
			// remaining rows are labelled "Περίοδος n".
			GlPeriodCollection periods = GlLogic.LoadPeriods (database);

			popup.Say (1, 23, "Τρέχον έτος");
			popup.Say (1, 52, "Προηγούμενο έτος");

			popup.Say (2, 1, "Περίοδος");
			popup.Say (2, 15, "Προϋπολογισμός");
			popup.Say (2, 30, "Υπόλοιπο");
			popup.Say (2, 45, "Προϋπολογισμός");
			popup.Say (2, 60, "Υπόλοιπο");

			popup.Line (3, 1, 73);

			// τρέχον έτος
			decimal balance = 0m;
			// Running totals of credit minus debit: periods 1-12 feed the current-year column and
			// 13-24 the previous-year column.
			decimal previous_balance = 0m;
			for (int i = 1; i <= 12; ++i) {
				string label = i-1 < periods.Count ? periods[i-1].Caption : "Περίοδος " + i;
				popup.Say (3 + i, 1, label);

				// The balance is cumulative, e.g. period 1 credit 100, debit 40 gives 60, then
				// period 2 credit 10, debit 30 gives 60 - 20 = 40.
				balance += accountRec.CreditGet(i) - accountRec.DebitGet(i);
				previous_balance += accountRec.CreditGet (i + 12) - accountRec.DebitGet (i + 12);

				// The running balances are stored in the bound record under #PROGR_ keys because
				// the popup can display only fields of the model it is bound to.
				accountRec["#PROGR_TY" + i] = balance;
				accountRec["#PROGR_LY" + i] = previous_balance;
				popup.Show (3 + i, 30, 13, "#PROGR_TY" + i, 2, HorizontalAlignment.Right);
				popup.Show (3 + i, 60, 13, "#PROGR_LY" + i, 2, HorizontalAlignment.Right);
			}

			// προυπολογισμός φέτος
			if (state == ModelFormState.Inserting || state == ModelFormState.Editing) {
				// Budgets PRO1-PRO12 belong to the current year and become editable only while
				// inserting or editing; otherwise they are display-only.
				for (int i = 1; i <= 12; ++i) {
					popup.Get (3 + i, 15, 13, "PRO" + i, 2, HorizontalAlignment.Right, null);
				}
			} else {
				for (int i = 1; i <= 12; ++i) {
					popup.Show (3 + i, 15, 13, "PRO" + i, 2, HorizontalAlignment.Right);
				}
			}

			// προυπολογισμός πέρυσι
			if (state == ModelFormState.Inserting || state == ModelFormState.Editing) {
				// PRO13-PRO24 hold the previous year's budgets, using the same period offset of 12
				// as the balances.
				for (int i = 1; i <= 12; ++i) {
					popup.Get (3 + i, 45, 13, "PRO" + (i+12), 2, HorizontalAlignment.Right, null);
				}
			} else {
				for (int i = 1; i <= 12; ++i) {
					popup.Show (3 + i, 45, 13, "PRO" + (i+12), 2, HorizontalAlignment.Right);
				}
			}

			popup.Line (16, 1, 73);
			// The F8/F9 hint appears only in the states where showBudgetsPopup_CommandKey acts on
			// those keys.
			if (state == ModelFormState.Inserting || state == ModelFormState.Editing) {
				popup.Say (17, 1, "F8: Ποσοστό αρχικής περιόδου,  F9: Ποσοστό αύξησης");
			}

			// The key handler writes into accountRec, and the binding below shows its results in
			// the popup.
			popup.CommandKey += new ModelFormProcessCommandKeyHandler (showBudgetsPopup_CommandKey);

			// Bound to the live record, so budget edits go straight into accountRec and are saved
			// with the next update.
			popup.Bind (accountRec);
			popup.ShowDialog (this);
		}

		// ------------------------------------------------------------------
		bool showBudgetsPopup_CommandKey (QuarofenForm sender, Keys keyData) {
			// Outside inserting or editing, F8 and F9 are ignored and false is returned.
			if (state != ModelFormState.Inserting && state != ModelFormState.Editing) {
				return false;
			}
			if (keyData == Keys.F8) {
				string period1 = "";
				string increasePercent = "";
				// Cancelling either input box returns false without changing any budget.
				if (! Quest.InputBox ("Αρχικό ποσό", ref period1, 14, sender)) {
					return false;
				}
				if (! Quest.InputBox ("Ποσοστό αύξησης", ref increasePercent, 14, sender)) {
					return false;
				}
				decimal budget = Cv.ToDecimal (period1);
				decimal increase = Cv.ToDecimal (increasePercent);
				// The percentage becomes a multiplier, e.g. 10 gives 1.10.
				decimal rate = 1m + increase / 100m;

				// Compound growth: a start of 1000 at 10% gives PRO1 1000, PRO2 1100, PRO3 1210,
				// and so on to PRO12.
				for (int i = 1; i <= 12; ++i) {
					accountRec["PRO" + i] = budget;
					budget = budget * rate;
				}				
				return true;
			}
			
			// F9 builds this year's budgets from last year's actual period balances.
			if (keyData == Keys.F9) {
				string increasePercent = "";
				if (! Quest.InputBox ("Ποσοστό αύξησης", ref increasePercent, 14, sender)) {
					return false;
				}
				decimal  increase = Cv.ToDecimal (increasePercent);
				decimal  rate = 1m + increase / 100m;

				for (int i = 1; i <= 12; ++i) {
					decimal credit = accountRec.CreditGet (i + 12);
					decimal debit = accountRec.DebitGet (i + 12);
					// E.g. previous-year credit 500 and debit 200 at 5% give a budget of 300 *
					// 1.05 = 315.
					accountRec["PRO" + i] = (credit - debit) * rate;
				}				
				return true;
			}
				
			return false;
		}
		
		// ------------------------------------------------------------------
		void showIstoriko () {
			QuarofenForm popup = new QuarofenForm ();
			popup.Text = "Ιστορικό";
			popup.SetSize (14, 73);

			GlPeriodCollection periods = GlLogic.LoadPeriods (database);
			popup.Say (1, 1, "Περίοδος");
			popup.Say (1, 15, "Προϋπολογισμός");
			popup.Say (1, 30, "Υπόλοιπο");
			popup.Say (1, 45, "Προϋπολογισμός");
			popup.Say (1, 60, "Υπόλοιπο");

			popup.Line (2, 1, 73);

			decimal ty;
			decimal ly;
			decimal diff;
			decimal pctDiff;
			// A separate model holds the computed figures, so the history popup writes nothing
			// into the account record.
			IModel m = new ModelBase ();
			for (int i = 1; i <= 12; ++i) {
				string label = i-1 < periods.Count ? periods[i-1].Caption : "Περίοδος " + i;
				popup.Say (2 + i, 1, label);

				ty = accountRec.CreditGet(i) - accountRec.DebitGet(i);
				ly = accountRec.CreditGet (i + 12) - accountRec.DebitGet (i + 12);
				diff = ty - ly;
				// The change is given as a percentage of last year, e.g. 150 against 100 gives 50;
				// a zero previous-year balance shows 0 instead of dividing.
				pctDiff = ly == 0 ? 0 : diff / ly * 100;
				m["TY" + i] = ty;
				m["LY" + i] = ly;
				m["DIFF" + i] = diff;
				m["PC" + i] = pctDiff;

				popup.Show (2 + i, 15, 13, "TY" + i, 2, HorizontalAlignment.Right);
				popup.Show (2 + i, 30, 13, "LY" + i, 2, HorizontalAlignment.Right);
				popup.Show (2 + i, 45, 13, "DIFF" + i, 2, HorizontalAlignment.Right);
				popup.Show (2 + i, 60, 13, "PC" + i, 2, HorizontalAlignment.Right);
			}

			// Escape closes the popup; nothing in it is editable.
			popup.Bind (m);
			popup.CloseOnEscape = true;
			popup.ShowDialog (this);
		}

		// ------------------------------------------------------------------
		void showYpoloipa () {
			QuarofenForm popup = new QuarofenForm ();
			popup.Text = "Υπόλοιπα";
			popup.SetSize (17, 97);

			GlPeriodCollection periods = GlLogic.LoadPeriods (database);
			// Values go into a throwaway model; suffix a marks the opening row, 1-12 the periods
			// and i the final row.
			IModel m = new ModelBase ();
			decimal ty;
			decimal tyP;
			decimal tyT;
			decimal ly;
			decimal lyP;
			decimal lyT;
			// The opening row takes the current and previous year values from the record's Apog
			// fields, and the third column is their difference.
			ty = accountRec.ApogXre;
			tyP = accountRec.ApogPis;
			tyT = ty - tyP;
			ly = accountRec.ApogPrevXre;
			lyP = accountRec.ApogPrevPis;
			lyT = ly - lyP;
			m["TYXa"] = ty;
			m["TYPa"] = tyP;
			m["TYTa"] = tyT;
			m["LYXa"] = ly;
			m["LYPa"] = lyP;
			m["LYTa"] = lyT;
			// These are per-period figures, not running totals; each row's third column is its own
			// credit minus debit.
			for (int i = 1; i <= 12; ++i) {
				ty = accountRec.CreditGet(i);
				tyP = accountRec.DebitGet(i);
				tyT = ty - tyP;
				ly = accountRec.CreditGet (i + 12);
				lyP = accountRec.DebitGet (i + 12);
				lyT = ly - lyP;
				m["TYX" + i] = ty;
				m["TYP" + i] = tyP;
				m["TYT" + i] = tyT;
				m["LYX" + i] = ly;
				m["LYP" + i] = lyP;
				m["LYT" + i] = lyT;
			}
			
			// The last row reads period indexes 25 for the current year and 26 for the previous
			// year, beyond the 24 monthly slots.
			ty = accountRec.CreditGet(25);
			tyP = accountRec.DebitGet(25);
			tyT = ty - tyP;
			ly = accountRec.CreditGet (26);
			lyP = accountRec.DebitGet (26);
			lyT = ly - lyP;
			m["TYXi"] = ty;
			m["TYPi"] = tyP;
			m["TYTi"] = tyT;
			m["LYXi"] = ly;
			m["LYPi"] = lyP;
			m["LYTi"] = lyT;
			
			popup.Say (1, 30, "Τρέχον έτος");
			popup.Say (1, 70, "Προηγούμενο έτος");

			popup.Say (2, 1, "Περίοδος");
			popup.Say (2, 18, "Χρέωση");
			popup.Say (2, 32, "Πίστωση");
			popup.Say (2, 46, "Υπόλοιπο");
			popup.Say (2, 60, "Χρέωση");
			popup.Say (2, 74, "Πίστωση");
			popup.Say (2, 88, "Υπόλοιπο");

			popup.Line (3, 1, 97);

			popup.Say (4, 1, "Απογραφή");
			popup.Show (4, 15, 12, "TYXa", 2, HorizontalAlignment.Right);
			popup.Show (4, 29, 12, "TYPa", 2, HorizontalAlignment.Right);
			popup.Show (4, 43, 12, "TYTa", 2, HorizontalAlignment.Right);
			popup.Show (4, 57, 12, "LYXa", 2, HorizontalAlignment.Right);
			popup.Show (4, 71, 12, "LYPa", 2, HorizontalAlignment.Right);
			popup.Show (4, 85, 12, "LYTa", 2, HorizontalAlignment.Right);

			for (int i = 1; i <= 12; ++i) {
				string label = i-1 < periods.Count ? periods[i-1].Caption : "Περίοδος " + i;
				popup.Say (4 + i, 1, label);
				popup.Show (4 + i, 15, 12, "TYX" + i, 2, HorizontalAlignment.Right);
				popup.Show (4 + i, 29, 12, "TYP" + i, 2, HorizontalAlignment.Right);
				popup.Show (4 + i, 43, 12, "TYT" + i, 2, HorizontalAlignment.Right);
				popup.Show (4 + i, 57, 12, "LYX" + i, 2, HorizontalAlignment.Right);
				popup.Show (4 + i, 71, 12, "LYP" + i, 2, HorizontalAlignment.Right);
				popup.Show (4 + i, 85, 12, "LYT" + i, 2, HorizontalAlignment.Right);
			}
			
			popup.Say (17, 1, "Ισολογισμός");
			popup.Show (17, 15, 12, "TYXi", 2, HorizontalAlignment.Right);
			popup.Show (17, 29, 12, "TYPi", 2, HorizontalAlignment.Right);
			popup.Show (17, 43, 12, "TYTi", 2, HorizontalAlignment.Right);
			popup.Show (17, 57, 12, "LYXi", 2, HorizontalAlignment.Right);
			popup.Show (17, 71, 12, "LYPi", 2, HorizontalAlignment.Right);
			popup.Show (17, 85, 12, "LYTi", 2, HorizontalAlignment.Right);

			// Read-only like the history popup; Escape closes it.
			popup.Bind (m);
			popup.CloseOnEscape = true;
			popup.ShowDialog (this);
		}

		// ------------------------------------------------------------------
		void showProgress () {
			QuarofenForm popup = new QuarofenForm ();
			popup.Text = "Προοδευτικά";
			popup.SetSize (16, 84);

			GlPeriodCollection periods = GlLogic.LoadPeriods (database);
			IModel m = new ModelBase ();
			decimal ty;
			decimal tyP;
			decimal tyT;
			decimal ly;
			decimal lyP;
			decimal lyT;
			// Starts from the same opening values as the balances popup, then adds each period to
			// them.
			ty = accountRec.ApogXre;
			tyP = accountRec.ApogPis;
			tyT = ty - tyP;
			ly = accountRec.ApogPrevXre;
			lyP = accountRec.ApogPrevPis;
			lyT = ly - lyP;
			m["TYXa"] = ty;
			m["TYPa"] = tyP;
			m["TYTa"] = tyT;
			m["LYXa"] = ly;
			m["LYPa"] = lyP;
			m["LYTa"] = lyT;
			// Running totals, e.g. opening 100 and 40, with period 1 adding 30 and 10, give 130,
			// 50 and 80 on row 1.
			for (int i = 1; i <= 12; ++i) {
				ty += accountRec.CreditGet(i);
				tyP += accountRec.DebitGet(i);
				tyT = ty - tyP;
				ly += accountRec.CreditGet (i + 12);
				lyP += accountRec.DebitGet (i + 12);
				lyT = ly - lyP;
				m["TYX" + i] = ty;
				m["TYP" + i] = tyP;
				m["TYT" + i] = tyT;
				m["LYX" + i] = ly;
				m["LYP" + i] = lyP;
				m["LYT" + i] = lyT;
			}
			
			popup.Say (1, 26, "Τρέχον έτος");
			popup.Say (1, 62, "Προηγούμενο έτος");

			popup.Say (2, 1, "Περίοδος");
			popup.Say (2, 15, "Χρέωση");
			popup.Say (2, 27, "Πίστωση");
			popup.Say (2, 39, "Υπόλοιπο");
			popup.Say (2, 52, "Χρέωση");
			popup.Say (2, 64, "Πίστωση");
			popup.Say (2, 76, "Υπόλοιπο");

			popup.Line (3, 1, 84);

			popup.Say (4, 1, "Απογραφή");
			popup.Show (4, 12, 12, "TYXa", 2, HorizontalAlignment.Right);
			popup.Show (4, 24, 12, "TYPa", 2, HorizontalAlignment.Right);
			popup.Show (4, 36, 12, "TYTa", 2, HorizontalAlignment.Right);
			popup.Show (4, 49, 12, "LYXa", 2, HorizontalAlignment.Right);
			popup.Show (4, 61, 12, "LYPa", 2, HorizontalAlignment.Right);
			popup.Show (4, 73, 12, "LYTa", 2, HorizontalAlignment.Right);

			for (int i = 1; i <= 12; ++i) {
				string label = i-1 < periods.Count ? periods[i-1].Caption : "Περίοδος " + i;
				popup.Say (4 + i, 1, label);
				popup.Show (4 + i, 12, 12, "TYX" + i, 2, HorizontalAlignment.Right);
				popup.Show (4 + i, 24, 12, "TYP" + i, 2, HorizontalAlignment.Right);
				popup.Show (4 + i, 36, 12, "TYT" + i, 2, HorizontalAlignment.Right);
				popup.Show (4 + i, 49, 12, "LYX" + i, 2, HorizontalAlignment.Right);
				popup.Show (4 + i, 61, 12, "LYP" + i, 2, HorizontalAlignment.Right);
				popup.Show (4 + i, 73, 12, "LYT" + i, 2, HorizontalAlignment.Right);
			}

			popup.Bind (m);
			popup.CloseOnEscape = true;
			popup.ShowDialog (this);
		}

		// ------------------------------------------------------------------
		void showApografi () {
			// The popup opens only for type codes "1" and "3"; any other type gets a message and
			// returns.
			if (accountRec.LType != "1" && accountRec.LType != "3") {
				Quest.Inform ("Το είδος του λογαριασμού δεν είναι πελάτης ή προμηθευτής", this);
				return;
			}
			
			QuarofenForm popup = new QuarofenForm ();
			popup.Text = "Απογραφή";
			popup.SetSize (5, 38);

			popup.Say (1, 15, "ΣΥΝΟΛΑ ΕΤΟΥΣ");
			popup.Line (2, 1, 38);
			popup.Say (3, 10, "Τιμολόγια");
			popup.Say (3, 25, "Πιστωτικά");
			popup.Say (4, 1, "Αξία");
			popup.Say (5, 1, "Αριθμός");
			
			// Amount fields use 2 decimals and count fields 0; they are editable only while
			// inserting or editing.
			if (state == ModelFormState.Inserting || state == ModelFormState.Editing) {
				popup.Get (4, 10, 14, "YTDSLSXR", 2, HorizontalAlignment.Left, null);
				popup.Get (4, 25, 14, "YTDSLSPI", 2, HorizontalAlignment.Left, null);
				popup.Get (5, 10, 14, "YTDARTIM", 0, HorizontalAlignment.Left, null);
				popup.Get (5, 25, 14, "YTDARPIS", 0, HorizontalAlignment.Left, null);
			} else {
				popup.Show (4, 10, 14, "YTDSLSXR", 2, HorizontalAlignment.Right);
				popup.Show (4, 25, 14, "YTDSLSPI", 2, HorizontalAlignment.Right);
				popup.Show (5, 10, 14, "YTDARTIM", 0, HorizontalAlignment.Right);
				popup.Show (5, 25, 14, "YTDARPIS", 0, HorizontalAlignment.Right);
			}

			// Bound to accountRec, so values entered here are saved with the record.
			popup.Bind (accountRec);
			popup.ShowDialog (this);
		}

		// ------------------------------------------------------------------
		protected override void getPopupMenuItems (Menu.MenuItemCollection items) {
			// The tab separates the caption from the shortcut text; the shortcut itself is handled
			// in ProcessCmdKey, which adds the state check that these menu actions skip.
			items.Add ("Επιβεβαίωση ΑΦΜ (VIES)\tAlt+V", (o, a) => { validateAfm (); });
			items.Add ("Επιβεβαίωση ΑΦΜ (ΑΑΔΕ)\tAlt+W", (o, a) => { validateAfmAade(); });
            items.Add("-");
			items.Add ("Προϋπολογισμοί\tAlt+P", (o, e) => { showBudgets (); });
			items.Add ("Ιστορικό\tAlt+I", (o, e) => { showIstoriko (); });
			items.Add ("Υπόλοιπα\tAlt+Y", (o, e) => { showYpoloipa (); });
			items.Add ("Προοδευτικά\tAlt+R", (o, e) => { showProgress (); });
			items.Add ("Απογραφή\tAlt+A", (o, e) => { showApografi (); });
			items.Add ("-");
			items.Add ("Καθολικό\tAlt+K", (o, e) => { showKatholiko (); });
		}
	
		// ------------------------------------------------------------------
		void showKatholiko () {
			// Guards against a missing record before the report criteria are built.
			if (accountRec == null) {
				return;
			}

			AnalytikoKatholicoReport report = new AnalytikoKatholicoReport (database);
			// The ledger report is limited to this account's code.
			AnalytikoKatholicoReport.Criteria criteria = (AnalytikoKatholicoReport.Criteria) report.CreateCriteria();
			criteria.SetForSpecificAccount (accountRec.Account);
			Executor executor = new Executor (report, database.Environment, database.PresetCriteria, this);
			// A null output means the user cancelled the choice of output, and the report does not
			// run.
			ReportOutputInfo output = executor.SelectOutput(true);
			if (output == null) {
				return;
			}
			// Zoom on a report line is routed to GlLogic.ZoomRecord.
			executor.Zoom += new ExecutorZoomHandler (GlLogic.ZoomRecord);
			executor.Execute (criteria, output);
		}

		// ------------------------------------------------------------------
		protected override void onClearRec() {
			// Clearing empties the stored fields, then resets the display-only descriptions and
			// totals so that no values from the previous record remain on screen.
			accountRec.Clear();
			accountRec["LTYPE-DESCR"] = string.Empty;
			accountRec["GLCATAG-DESCR"] = string.Empty;
			accountRec["JOB-DESCR"] = string.Empty;
			accountRec["MONTH-CREDIT"] = 0m;
			accountRec["MONTH-DEBIT"] = 0m;
			accountRec["MONTH-BALANCE"] = 0m;
			accountRec["YEAR-CREDIT"] = 0m;
			accountRec["YEAR-DEBIT"] = 0m;
			accountRec["YEAR-BALANCE"] = 0m;
			// New records start with limits of plus and minus one billion.
			accountRec["CRMAX"] = 1000000000m;
			accountRec["CRMIN"] = -1000000000m;
	}
	
		// ------------------------------------------------------------------
		protected override void onLoadRec (PrimaryKey idValues) {
			// After loading, the description fields and totals are rebuilt because they are not
			// read from the record's own columns.
			accountRec.LoadRec (idValues);
			accountRec["LTYPE-DESCR"] = accountTypeStrategy.GetAccountTypeDescription (accountRec.LType);
			accountRec["GLCATAG-DESCR"] = database.Gltabl.AccountCategories.GetDescription (accountRec.Category);
			accountRec["JOB-DESCR"] = database.Gltabl.Jobs.GetDescription (accountRec.Job);
			// Today's calendar month number is used as the period index, e.g. in March period 3's
			// credit and debit are shown.
			decimal credit_month = accountRec.CreditGet (DateTime.Today.Month);
			decimal debit_month = accountRec.DebitGet (DateTime.Today.Month);
			// Year totals add the opening Apog values to the sums over the year's periods; the
			// balance is credit minus debit.
			decimal credit_year = accountRec.ApogXre + accountRec.CreditGetYear(false);
			decimal debit_year = accountRec.ApogPis + accountRec.DebitGetYear(false);
			accountRec["MONTH-CREDIT"] = credit_month;
			accountRec["MONTH-DEBIT"] = debit_month;
			accountRec["MONTH-BALANCE"] = credit_month - debit_month;
			accountRec["YEAR-CREDIT"] = credit_year;
			accountRec["YEAR-DEBIT"] = debit_year;
			accountRec["YEAR-BALANCE"] = credit_year - debit_year;
		}
	
		// ------------------------------------------------------------------
		protected override void onInsertRec() {
			// The duplicate and parent checks, the insert and the parent status change commit
			// together or roll back together.
			database.Driver.BeginTransaction();
			try {
				onBeforeInsert();
				accountRec.Insert ();
				onAfterInsert();
				database.Driver.CommitTransaction();
			} catch (Exception e) {
				// On any failure the transaction is rolled back and the exception is rethrown for
				// the form to report.
				database.Driver.RollbackTransaction();
				throw e;
			}
		}
	
		// ------------------------------------------------------------------
		protected override void onUpdateRec() {
			database.Driver.BeginTransaction();
			try {
				// Saves the record through Update, called with an empty array, inside its own
				// transaction.
				accountRec.Update (new string[0]);
				database.Driver.CommitTransaction();
			} catch (Exception e) {
				database.Driver.RollbackTransaction();
				throw e;
			}
		}
	
		// ------------------------------------------------------------------
		protected override void onDeleteRec() {
			database.Driver.BeginTransaction();
			try {
				// The movement and child checks throw before anything is deleted, so a refused
				// delete only rolls back.
				onBeforeDelete();
				accountRec.Delete ();
				onAfterDelete();
				database.Driver.CommitTransaction();
			} catch (Exception e) {
				database.Driver.RollbackTransaction();
				throw e;
			}
		}
		
		// ------------------------------------------------------------------
		void onBeforeInsert() {
			// Normalises the code the same way accountHandler does before the duplicate test.
			string code = GlLogic.FormatAccount (GlLogic.ParseAccount (accountRec.Account));
			if (database.Accounts.RecExists(code)) {
				throw new Exception (string.Format ("Ο λογαριασμός '{0}' υπάρχει ήδη", code));
			}
			
			// A non-empty parent code must already exist, so accounts are created from the top of
			// the hierarchy down.
			string parentCode = GlLogic.GetHigherAccount (code);
			if (parentCode != null && parentCode.Length > 0 && ! database.Accounts.RecExists(parentCode)) {
				throw new Exception (string.Format ("Ο πατρικός λογαριασμός '{0}' δεν βρέθηκε", parentCode));
			}

			// The degree is derived from the code, so GLDEGR, which the form only displays, is
			// always computed here.
			accountRec["GLDEGR"] = GlLogic.GetAccountDegree (accountRec.Account);
			accountRec["GLSTAT"] = "N";							// Νέος λογαριασμός χαρακτηρίζεται άδειος
		}

		// ------------------------------------------------------------------
		void onAfterInsert () {
			int degree = GlLogic.GetAccountDegree (accountRec.Account);
			// First-degree accounts have no parent to update.
			if (degree > 1) {
				// ενεργοποίησε τον πατρικό λογαριασμό
				string parentCode = GlLogic.GetHigherAccount (accountRec.Account);
				string set = "glstat = 'O'";
				// The parent is found by code and by degree one less than the child's; single
				// quotes are doubled so the code can sit inside the quoted literal.
				string where = string.Format ("glacnt = '{0}' AND gldegr = '{1}'", (parentCode ?? string.Empty).Replace ("'", "''"), Cv.ToString (degree - 1));
				accountRec.Table.MassUpdate (set, where);
			}
		}
		
		// ------------------------------------------------------------------
		void onBeforeDelete () {
			// Deletion is refused when any entry posts to this account, matched on RLOGCODE with
			// the normalised code.
			string code = GlLogic.FormatAccount (GlLogic.ParseAccount(accountRec.Account));
			if (database.Entries.Count (string.Format ("RLOGCODE = '{0}'", (code ?? string.Empty).Replace ("'", "''"))) > 0) {
				throw new Exception ("Ο λογαριασμός δεν μπορεί να διαγραφεί γιατί υπάρχουν κινήσεις.");
			}

			// Deletion is also refused while sub-accounts exist, so the hierarchy is emptied from
			// the bottom up.
			if (GlLogic.AccountHasChildren (database, accountRec.Account)) {
				throw new Exception ("Ο λογαριασμός δεν μπορεί να διαγραφεί γιατί υπάρχουν λογαριασμοί ανώτερου βαθμού.");
			}
		}

		// ------------------------------------------------------------------
		void onAfterDelete () {
			// A code of length 0 or 1, or one that still has siblings, leaves the parent
			// unchanged.
			int len = GlLogic.ParseAccount(accountRec.Account).Length;
			if (len <= 1 || GlLogic.AccountHasSiblings (database, accountRec.Account)) {
				return;
			}

			// The parent's degree is computed from the parent code itself, unlike onAfterInsert,
			// which uses the child's degree minus one.
			string parentCode = GlLogic.GetHigherAccount (accountRec.Account);
			int degree = GlLogic.GetAccountDegree (parentCode);
			string set = "glstat = 'N'";
			// After the last child is gone, the parent returns to "N", the flag onBeforeInsert
			// gives new accounts, reversing the "O" set in onAfterInsert.
			string where = string.Format ("glacnt = '{0}' AND gldegr = '{1}'", (parentCode ?? string.Empty).Replace ("'", "''"), degree);
			database.Accounts.MassUpdate (set, where);
		}
		
		// ------------------------------------------------------------------
		protected override void onDrawScreen() {
			// The grid is 19 rows by 100 columns; label positions must match the field positions
			// in onDoRecordGets and onDoRecordShows.
			SetSize (19, 100);

			Say (1, 1, "Κωδικός      ");
			Say (2, 1, "Περιγραφή    ");
			Say (3, 1, "Ενεργός N/O  ");
			Say (4, 1, "Κατηγορία    ");
			Say (5, 1, "Ειδος λογ.   ");
			Say (3, 65, "Βαθμός ");
			Say (4, 65, "Ισοζ.ΚΕΠΥΟ");
			Say (4, 80, "(N/O)");
			Say (5, 65, "Αντιμετ.");

			Line (6, 1, 100);
			Say (7, 40, "Στοιχεία Πελάτη/Προμηθευτή");
			Say (8, 1, "Διεύθυνση");
			Say (9, 1, "Περιοχή");
			Say (10, 1, "Πόλη");
			Say (11, 1, "Επάγγελμα");
			Say (12, 1, "Αρ. Ταμειακής");
			Say (8, 65, "Α.Φ.Μ.");
			Say (9, 65, "Δ.Ο.Υ.");
			Say (10, 65, "Τ.Κ.");
			Say (11, 65, "Υποχρ.ΚΕΠΥΟ");
			Say (11, 80, "(N/O/1)");

			Line (13, 1, 100);
			Say (14, 43, "Σύνολα λογαριασμού");
			Say (15, 1, "");
			Say (15, 20, 18, "Χρέωση", System.Drawing.ContentAlignment.MiddleRight);
			Say (15, 40, 18, "Πίστωση", System.Drawing.ContentAlignment.MiddleRight);
			Say (15, 60, 18, "Υπόλοιπο", System.Drawing.ContentAlignment.MiddleRight);
			Say (16, 1, "Μήνα");
			Say (17, 1, "Ετους");
			Say (18, 20, 18, "Μέγιστο", System.Drawing.ContentAlignment.MiddleRight);
			Say (18, 40, 18, "Ελάχιστο", System.Drawing.ContentAlignment.MiddleRight);
			Say (19, 1, "Ορια");
		}

		// ------------------------------------------------------------------
		protected override void onDoRecordGets (ModelFormState state) {
			// The account code is editable only while inserting, so an existing account's key
			// cannot be changed.
			Get (1, 15, 15, "GLACNT", accountHandler).AllowEdit = state == ModelFormState.Inserting;
			// The options button opens the menu built in getPopupMenuItems.
			PopupMenuButton (1, 35, 12, "Επιλογές");
			Get (2, 15, 35, "GLDESC", -1, HorizontalAlignment.Left, descripHandler);
			Show (3, 15, 1, "GLSTAT", -1, HorizontalAlignment.Left);
			Get (4, 15, 4, "GLCATAG", glCategoryHandler);
			Show (4, 21, 25, "GLCATAG-DESCR", -1, HorizontalAlignment.Left);
			Show (3, 77, 1, "GLDEGR", -1, HorizontalAlignment.Left);
			Get (4, 77, 1, "ISOKEPYO", yesNoHandler);
			Get (5, 15, 1, "LTYPE", lTypeHandler);
			Show (5, 21, 25, "LTYPE-DESCR", -1, HorizontalAlignment.Left);
			Get (5, 77, 15, "ANTMETLOG", -1, HorizontalAlignment.Left, null);

			// The returned boxes are kept in fields so that allowPersonData and
			// allowCashRegisterData can toggle them later.
			txtAddr1 = Get (8, 15, 30, "ADDR1", -1, HorizontalAlignment.Left, null);
			txtAddr2 = Get (9, 15, 30, "ADDR2", -1, HorizontalAlignment.Left, null);
			txtCity = Get (10, 15, 20, "CITY", -1, HorizontalAlignment.Left, null);
			txtJob = Get (11, 15, 4, "JOB", jobHandler);
			Show (11, 21, 20, "JOB-DESCR", -1, HorizontalAlignment.Left);
			txtCashRegisterId = Get (12, 15, 20, "CASHREG_ID", -1, HorizontalAlignment.Left, null);
			txtAfmCountry = Get (8, 77, 3, "AFMCNT", afmCountryHandler);
			txtAfm = Get (8, 81, 10, "AFM", afmHandler);
			txtDoy = Get (9, 77, 15, "DOY", -1, HorizontalAlignment.Left, null);
			txtZip = Get (10, 77, 5, "ZIP", -1, HorizontalAlignment.Left, null);
			txtDimosio = Get (11, 77, 1, "DIMOSIO", dimosioHandler);
			
			Show (16, 20, 18, "MONTH-CREDIT", 2, HorizontalAlignment.Right);
			Show (16, 40, 18, "MONTH-DEBIT", 2, HorizontalAlignment.Right);
			Show (16, 60, 18, "MONTH-BALANCE", 2, HorizontalAlignment.Right);
			Show (17, 20, 18, "YEAR-CREDIT", 2, HorizontalAlignment.Right);
			Show (17, 40, 18, "YEAR-DEBIT", 2, HorizontalAlignment.Right);
			Show (17, 60, 18, "YEAR-BALANCE", 2, HorizontalAlignment.Right);
			Get (19, 20, 18, "CRMAX", 2, HorizontalAlignment.Left, null);
			Get (19, 40, 18, "CRMIN", 2, HorizontalAlignment.Left, null);
			
			// Applies the loaded record's type at once, since lTypeHandler runs only when the type
			// field is validated.
			allowPersonData (accountTypeStrategy.IsPerson (accountRec.LType));
			allowCashRegisterData (accountTypeStrategy.IsCashRegister (accountRec.LType));
		}
	
		// ------------------------------------------------------------------
		protected override void onDoRecordShows() {
			// Display-only layout at the same positions, with no handlers; the text box fields
			// keep whatever onDoRecordGets last assigned.
			Show (1, 15, 15, "GLACNT", -1, HorizontalAlignment.Left);
			PopupMenuButton (1, 35, 12, "Επιλογές");
			Show  (2, 15, 35, "GLDESC", -1, HorizontalAlignment.Left);
			Show (3, 15, 1, "GLSTAT", -1, HorizontalAlignment.Left);
			Show  (4, 15, 4, "GLCATAG", -1, HorizontalAlignment.Left);
			Show (4, 21, 25, "GLCATAG-DESCR", -1, HorizontalAlignment.Left);
			Show (3, 77, 1, "GLDEGR", -1, HorizontalAlignment.Left);
			Show (4, 77, 1, "ISOKEPYO", -1, HorizontalAlignment.Left);
			Show (5, 15, 1, "LTYPE", -1, HorizontalAlignment.Left);
			Show (5, 21, 25, "LTYPE-DESCR", -1, HorizontalAlignment.Left);
			Show (5, 77, 15, "ANTMETLOG", -1, HorizontalAlignment.Left);

			Show (8, 15, 30, "ADDR1", -1, HorizontalAlignment.Left);
			Show (9, 15, 30, "ADDR2", -1, HorizontalAlignment.Left);
			Show (10, 15, 20, "CITY", -1, HorizontalAlignment.Left);
			Show (11, 15, 4, "JOB", -1, HorizontalAlignment.Left);
			Show (11, 21, 20, "JOB-DESCR", -1, HorizontalAlignment.Left);
			Show (12, 15, 20, "CASHREG_ID", -1, HorizontalAlignment.Left);
			Show (8, 77, 3, "AFMCNT", -1, HorizontalAlignment.Left);
			Show (8, 81, 10, "AFM", -1, HorizontalAlignment.Left);
			Show (9, 77, 15, "DOY", -1, HorizontalAlignment.Left);
			Show (10, 77, 5, "ZIP", -1, HorizontalAlignment.Left);
			Show (11, 77, 1, "DIMOSIO", -1, HorizontalAlignment.Left);

			Show (16, 20, 18, "MONTH-CREDIT", 2, HorizontalAlignment.Right);
			Show (16, 40, 18, "MONTH-DEBIT", 2, HorizontalAlignment.Right);
			Show (16, 60, 18, "MONTH-BALANCE", 2, HorizontalAlignment.Right);
			Show (17, 20, 18, "YEAR-CREDIT", 2, HorizontalAlignment.Right);
			Show (17, 40, 18, "YEAR-DEBIT", 2, HorizontalAlignment.Right);
			Show (17, 60, 18, "YEAR-BALANCE", 2, HorizontalAlignment.Right);
			Show (19, 20, 18, "CRMAX", 2, HorizontalAlignment.Right);
			Show (19, 40, 18, "CRMIN", 2, HorizontalAlignment.Right);
		}
	
		/// <summary>
		/// Assigned only in onDoRecordGets; until that has run, allowPersonData would find them
		/// null.
		/// </summary>
		QuarofenTextBox txtJob;
		QuarofenTextBox txtAddr1,
			txtAddr2,
			txtCity,
			txtAfm,
			txtAfmCountry,
			txtDoy,
			txtZip,
			txtDimosio,
			txtCashRegisterId;
	}
}

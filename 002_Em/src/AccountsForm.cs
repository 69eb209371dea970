/*
 * Drives a record form for one account: it draws a fixed grid of labels, binds one reusable
 * AccountRec to editable or read-only fields depending on the form state, and routes per-field
 * validation, key shortcuts and a popup menu to small dialogs. The constructor creates acntRec
 * once, and every load, clear, insert, update and delete goes through that same object. The base
 * form calls onClearRec or onLoadRec to fill it, then onDoRecordGets or onDoRecordShows to lay out
 * fields, then the onInsertRec/onUpdateRec/onDeleteRec overrides, each wrapped in a driver
 * transaction. commentsButton is rebuilt by each field layout and its icon tracks whether Notes is
 * empty.
 */
using System;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Strategies;

namespace Em
{
    public class AccountsForm : StatefulModelForm
    {
        EmDatabase database;
        AccountRec acntRec;
        ArtablTable artabl;
        /// <summary>
        /// Stays null until onDoRecordGets or onDoRecordShows runs, which is why every other use
        /// checks it for null first.
        /// </summary>
        QuarofenButton commentsButton;

        // Constructor
        public AccountsForm(EmDatabase database)
        {
            this.database = database;

            Caption = "Λογαριασμοί";

            // Runs before acntRec exists; it only places labels, so it does not touch the record.
            onDrawScreen();

            acntRec = (AccountRec) database.Accounts.Create();
            artabl = database.Artabl;

            // Must come after acntRec is assigned. commentsButton is still null here, so the icon
            // step inside is skipped.
            onClearRec();

            this.defaultMenuSelection = 1;
        }

        // -------------------------------------------------------------------------------
        // HANDLERS
        // -------------------------------------------------------------------------------
        private bool acntNoHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // Checks run only while inserting; in every other state the code field is read-only
            // (see onDoRecordGets) and any text is accepted.
            if (state == ModelFormState.Inserting)
            {
                if (text.Length == 0) return false;
                // When the typed text differs from the record's current code, NextCodeStrategy's
                // result replaces the text. The duplicate check below then runs on that result,
                // and it also runs when the text is unchanged.
                if (text != acntRec.AccountNo)
                {
                    NextCodeStrategy nextCode = new NextCodeStrategy(acntRec.Table, "ACNTNO", text, null);
                    text = nextCode.GetNextCode();
                }
                // Rejects the value if any ACNTNO row already has it. The value is quoted through
                // the driver's FormatString before it goes into the filter.
                if (acntRec.Table.Count("ACNTNO = " + database.Driver.FormatString(text)) > 0)
                {
                    Quest.Inform("Ο κωδικός \"" + text + "\" υπάρχει ήδη", this);
                    return false;
                }
            }
            
            return true;
        }

        private bool afmCountryHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // Returning the helper's result lets it both rewrite the text by ref and veto the
            // value.
            return QuarofenUi.AfmCountryValidation(ref text, ownerForm);
        }

        private bool afmHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (state == ModelFormState.Inserting || state == ModelFormState.Editing)
            {
                // Reads the country from the record's AFMCNT, which sits in the field just before
                // this one on the same row.
                String afmCountry = Cv.ToString(acntRec["AFMCNT"]);
                if (!QuarofenStr.IsAfmValid(text, afmCountry))
                {
                    Quest.Inform("Προσοχή! Πιθανά εσφαλμένο ΑΦΜ", this);
                }
            }
            
            // Returns true even after the warning, so a value that fails IsAfmValid is still
            // accepted.
            return true;
        }

        private bool commonCodeValidator(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // An empty value is allowed. Only the literals "?" and "*" open a search; any other
            // text passes unchanged.
            if (text.Length == 0) return true;
            if (text == "?" || text == "*")
            {
                // The search covers only accounts whose COMMON_CODE is non-empty. A null key means
                // nothing was picked, and the field is rejected.
                PrimaryKey accntId = SearchStrategy.SearchingFor(database.Accounts, "COMMON_CODE", text, "COMMON_CODE <> ''", ownerForm);
                if (accntId == null) return false;

                AccountRec aRec = (AccountRec)database.Accounts.LoadRec(accntId);
                // Replaces the "?" or "*" with the chosen account's code, so the field ends up
                // holding a real value.
                text = aRec.CommonCode;
            }
            return true;
        }

        private bool bankCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // The lookup writes into the record's BANKCODE-DESCR key, which the read-only field
            // next to the bank code displays.
            return artabl.Banks.UserLookupValidate(ref text, acntRec, "BANKCODE-DESCR", true, this);
        }

        // -------------------------------------------------------------------------------
        // PROPERTIES
        // -------------------------------------------------------------------------------
        public override IModel IModel { get { return acntRec; } }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // The first two flags hold the same set of states. toEditOrShowRecord leaves out
            // Inserting, so the shortcuts gated by it do not work on a record that is not yet
            // stored.
            bool toAddOrEdit = ((state == ModelFormState.Inserting) || (state == ModelFormState.Editing) || (state == ModelFormState.Showing));
            bool toShowRecordOrEdit = ((state == ModelFormState.Inserting) || (state == ModelFormState.Editing) || (state == ModelFormState.Showing));
            bool toEditOrShowRecord = ((state == ModelFormState.Editing) || (state == ModelFormState.Showing));

            // Shift+F2 is accepted in every state; changeCode itself returns unless the form is in
            // Showing or DeleteViewing.
            if (keyData == (Keys.F2 | Keys.Shift))
            {
                changeCode();
                return true;
            }

            // Returning true marks the key as handled, so the base form never sees it.
            if (toAddOrEdit && keyData == (Keys.A | Keys.Alt))
            {
                showApografi();
                return true;
            }

            if (toShowRecordOrEdit && keyData == (Keys.S | Keys.Alt))
            {
                showSxolia();
                return true;
            }

            if (toEditOrShowRecord && keyData == (Keys.P | Keys.Alt))
            {
                showYpoloipa();
                return true;
            }

            if (toEditOrShowRecord && keyData == (Keys.T | Keys.Alt))
            {
                showKartella();
                return true;
            }

            // F5 is not marked handled: after showExtra closes, the key still reaches
            // base.ProcessCmdKey.
            if (keyData == Keys.F5)
            {
                showExtra();
            }
            else if (keyData == (Keys.V | Keys.Alt))
            {
                validateAfm();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void validateAfm()
        {
            // Nothing is sent to the VIES check when the record has no AFM.
            if (acntRec.Afm.Length == 0) return;
            QuarofenUi.ViesAfmValidation(acntRec.AfmCountry, acntRec.Afm, this);
        }

        protected override void getPopupMenuItems(Menu.MenuItemCollection items)
        {
            // The text after the tab is only a label. These entries call the actions directly
            // without the state flags used in ProcessCmdKey, so only the checks inside each action
            // apply.
            items.Add("Επιπλέον στοιχεία\tF5", (o, a) => showExtra() );
            items.Add(new MenuItem("Αλλαγή κωδικού\tShift+F2", (o, e) => changeCode()));
            items.Add(new MenuItem("Επιβεβαίωση ΑΦΜ (VIES)\tAlt+V", (o, a) => validateAfm()));
            items.Add(new MenuItem("-"));
            items.Add(new MenuItem("Απογραφή\tAlt+A", (o, e) => showApografi()));
            items.Add(new MenuItem("Υπόλοιπα ανά περίοδο\tAlt+P", (o, e) => showYpoloipa()));
            items.Add(new MenuItem("Σχόλια\tAlt+S", (o, e) => showSxolia()));
            items.Add(new MenuItem("-"));
            items.Add(new MenuItem("Καρτέλλα\tAlt+T", (o, e) => showKartella()));
        }

        private void commentsButtonHandler(QuarofenButton sender, Form ownerForm)
        {
            // The button opens the same notes dialog as Alt+S and the menu entry.
            showSxolia();
        }

        // -------------------------------------------------------------------------------
        // ACTIONS
        // -------------------------------------------------------------------------------

        private void showExtra()
        {
            QuarofenForm frm = new QuarofenForm();
            frm.SetSize(10, 100);
            frm.Text = "Επιπλέον Στοιχεία - " + acntRec.GetCaption();

            bool toEdit = (state == ModelFormState.Inserting || state == ModelFormState.Editing);
            // Custom fields are read-only unless the form is inserting or editing.
            Strategies.CustomFieldsStrategy.AddCustomFieldsToForm(database, CustomFieldDomain.Accounts, frm, !toEdit, 1, 1, 15, 60, 75, 4, 2, 2);

            // Binds to acntRec itself, so edits in this dialog change the main record and are
            // saved with it.
            frm.Bind(acntRec);
            frm.ShowDialog(this);
        }

        private void showApografi()
        {
            QuarofenForm frm = new QuarofenForm();
            frm.SetSize(4, 38);
            frm.Text = "Απογραφή";

            frm.Say(1, 19, "ΑΠΟΓΡΑΦΗ");
            frm.Say(3, 15, "Χρέωση");
            frm.Say(3, 30, "Πίστωση");

            // Fields are editable while inserting or editing and read-only in DeleteViewing or
            // Showing. In any other state neither branch runs, and only the labels appear.
            if (state == ModelFormState.Inserting || state == ModelFormState.Editing)
            {
                frm.Get(4, 10, 14, "APXREVSH");
                frm.Get(4, 25, 14, "APPISTVSH");
            }
            else if (state == ModelFormState.DeleteViewing || state == ModelFormState.Showing)
            {
                frm.Show(4, 10, 14, "APXREVSH", 2, HorizontalAlignment.Right);
                frm.Show(4, 25, 14, "APPISTVSH", 2, HorizontalAlignment.Right);
            }

            frm.Bind(acntRec);
            frm.ShowDialog(this);
        }

        private void showSxolia()
        {
            string title = "Σχόλια - " + acntRec.Company;
            string text = acntRec.Notes;

            // The last argument makes the memo read-only outside Inserting and Editing. Notes and
            // the icon change only when MemoEdit returns true.
            if (Quest.MemoEdit(title, ref text, this, (state != ModelFormState.Inserting && state != ModelFormState.Editing)))
            {
                acntRec.Notes = text;
                if (commentsButton != null)
                {
                    // Uses the same icon rule as onLoadRec and the field layouts: the text icon
                    // when Notes is non-empty, otherwise the plain pencil.
                    commentsButton.SetIcon(acntRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
                }
            }
        }

        private void showYpoloipa()
        {
            String[] months = 
            {
                "Ιανουάριος",
                "Φεβρουάριος",
                "Μάρτιος",
                "Απρίλιος",
                "Μάιος",
                "Ιούνιος",
                "Ιούλιος",
                "Αύγουστος",
                "Σεπτέμβριος",
                "Οκτώβριος",
                "Νοέμβριος",
                "Δεκέμβριος"
            };

            QuarofenForm frm = new QuarofenForm();
            frm.SetSize(17, 56);
            frm.Text = "Υπόλοιπα";

            frm.Say(1, 1, "Περίοδος"); frm.Say(1, 13, "     Χρέωση"); frm.Say(1, 28, "     Πίστωση"); frm.Say(1, 43, "     Υπόλοιπο");
            frm.Line(2, 1, 56);

            decimal sumXr = 0, sumPi = 0, sumProgr = 0;
            // A throwaway model that is not bound to acntRec, so nothing shown here can change the
            // record.
            IModel m = new ModelBase();
            m["APO_XR"] = acntRec.ApXrevsh;
            m["APO_PI"] = acntRec.ApPistvsh;
            m["APO_PROGR"] = acntRec.ApXrevsh - acntRec.ApPistvsh;
            sumXr += acntRec.ApXrevsh;
            sumPi += acntRec.ApPistvsh;
            sumProgr += acntRec.ApXrevsh - acntRec.ApPistvsh;

            frm.Say(3, 1, "Απογραφή"); frm.Show(3, 13, 14, "APO_XR", 2, HorizontalAlignment.Right); frm.Show(3, 28, 14, "APO_PI", 2, HorizontalAlignment.Right); frm.Show(3, 43, 14, "APO_PROGR", 2, HorizontalAlignment.Right);

            for (int i = 0; i < 12; i++)
            {
                // Slot i holds month i of the first column and slot i + 12 the same month of the
                // second, so indexes 0 to 23 are read in all.
                decimal xr = QuarofenStr.GetMonthlySum(acntRec.Ypoloipa, i);
                decimal pi = QuarofenStr.GetMonthlySum(acntRec.Ypoloipa, i + 12);

                m["XR_" + i.ToString()] = xr;
                m["PI_" + i.ToString()] = pi;
                sumXr += xr;
                sumPi += pi;
                sumProgr += xr - pi;
                // This is a running value, not the month's own difference. Continuing the example,
                // January values 50 and 20 give PROGR_0 = 60 + 30 = 90.
                m["PROGR_" + i.ToString()] = sumProgr;

                // Months fill rows 4 to 15, which leaves row 16 for the rule and row 17 for the
                // totals.
                frm.Say(4 + i, 1, months[i]);
                frm.Show(4 + i, 13, 14, "XR_" + i.ToString(), 2, HorizontalAlignment.Right);
                frm.Show(4 + i, 28, 14, "PI_" + i.ToString(), 2, HorizontalAlignment.Right);
                frm.Show(4 + i, 43, 14, "PROGR_" + i.ToString(), 2, HorizontalAlignment.Right);
            }

            frm.Line(16, 1, 56);

            m["TOTAL_XR"] = sumXr;
            m["TOTAL_PI"] = sumPi;
            // TOTAL_PROGR equals the last running value, that is, TOTAL_XR minus TOTAL_PI.
            m["TOTAL_PROGR"] = sumProgr;

            frm.Say(17, 1, "Σύνολα"); frm.Show(17, 13, 14, "TOTAL_XR", 2, HorizontalAlignment.Right); frm.Show(17, 28, 14, "TOTAL_PI", 2, HorizontalAlignment.Right); frm.Show(17, 43, 14, "TOTAL_PROGR", 2, HorizontalAlignment.Right);

            frm.Bind(m);
            // Only this dialog is set to close on Escape.
            frm.CloseOnEscape = true;
            frm.ShowDialog(this);
        }

        private void changeCode()
        {
            // Runs only on a stored record shown read-only, so it never touches a record that is
            // being inserted or edited.
            if (state != ModelFormState.DeleteViewing && state != ModelFormState.Showing) return;

            string errorMessage = String.Empty;
            if (!acntRec.CanChangeCode(ref errorMessage))
            {
                Quest.Inform(errorMessage, this);
                return;
            }
            // The prompt starts with the current code. After an error or a declined confirmation,
            // the loop prompts again with the last typed value.
            string newValue = acntRec.AccountNo;

            while (true)
            {
                // Cancelling the input box leaves the method with no change.
                if (!Quest.InputBox("Δώστε νέο κωδικό", ref newValue, 15, this)) return;
                if (database.Accounts.RecExists(newValue))
                {
                    Quest.Inform("Ο κωδικός \"" + newValue + "\" υπάρχει ήδη", this);
                    continue;
                }

                if (Quest.Confirm("Θα αλλάξει ο κωδικός του λογαριασμού από \"" + acntRec.AccountNo + "\" σε \"" + newValue + "\";" + Environment.NewLine + Environment.NewLine +
                                  "Είστε σίγουρος;", this))
                {
                    break;
                }
            }

            // Reached only after the new code passed RecExists and the user confirmed.
            acntRec.ChangeCode(newValue);
        }

        private void showKartella()
        {
            AccountsKartellesReport r = new AccountsKartellesReport(database);

            AccountsKartellesReport.Criteria crit = (AccountsKartellesReport.Criteria)r.CreateCriteria();
            // Limits the report to this account, in the database's current company and year.
            crit.SetForSpecificAccount(acntRec.AccountNo, database.Company.Id, database.Year);

            EvriRio.Reports.Executor.Executor exec = new EvriRio.Reports.Executor.Executor(r, database.Environment, database.PresetCriteria, this);
            EvriRio.ReportOutputInfo presetOutput = exec.SelectOutput(true);
            // A null output means output selection was cancelled, so the report is not run.
            if (presetOutput == null) return;

            // The zoom handler is attached before Execute so it is in place while the report runs.
            exec.Zoom += new EvriRio.Reports.Executor.ExecutorZoomHandler(EmLogic.ZoomRecord);
            exec.Execute(crit, presetOutput);
        }

        protected override void onClearRec()
        {
            acntRec.Clear();
            // BANKCODE-DESCR is blanked after Clear. Only onLoadRec and the bank lookup set it.
            acntRec["BANKCODE-DESCR"] = String.Empty;
            if (commentsButton != null)
            {
                commentsButton.SetIcon(ButtonIcon.Pencil);
            }
        }

        protected override void onLoadRec(PrimaryKey idValues)
        {
            acntRec.LoadRec(idValues);
            // The bank description is rebuilt from the loaded bank code, so it matches the record.
            acntRec["BANKCODE-DESCR"] = database.Artabl.Banks.GetDescription(acntRec.BankCode);
            if (commentsButton != null)
            {
                commentsButton.SetIcon(acntRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
            }
        }

        protected override void onInsertRec()
        {
            try
            {
                // Here BeginTransaction is inside the try, so a failure to begin also leads to a
                // rollback attempt.
                acntRec.Table.Database.Driver.BeginTransaction();
                acntRec.Insert();
                acntRec.Table.Database.Driver.CommitTransaction();
            }
            catch (Exception ex)
            {
                acntRec.Table.Database.Driver.RollbackTransaction();
                // Rethrows after the rollback so the calling form still sees the failure.
                throw ex;
            }
        }

        protected override void onUpdateRec()
        {
            // Unlike onInsertRec, the transaction begins outside the try, so a failure to begin is
            // not followed by a rollback.
            database.Driver.BeginTransaction();
            try
            {
                acntRec.Update();
                database.Driver.CommitTransaction();
            }
            catch (Exception ex)
            {
                database.Driver.RollbackTransaction();
                throw ex;
            }
        }

        protected override void onDeleteRec()
        {
            // Same order as onUpdateRec: begin, delete, commit, with rollback and rethrow on
            // failure.
            database.Driver.BeginTransaction();
            try
            {
                acntRec.Delete();
                database.Driver.CommitTransaction();
            }
            catch (Exception ex)
            {
                database.Driver.RollbackTransaction();
                throw ex;
            }
        }

        protected override void onDrawScreen()
        {
            // Labels sit in columns 1 and 60. The matching fields start at columns 13 and 77 in
            // onDoRecordGets and onDoRecordShows.
            SetSize(15, 100);

            Say(1, 1, "Κωδικός");
            Say(2, 1, "Περιγραφή");
            Say(3, 1, "Διεύθυνση");
            Say(4, 1, "Περιοχή");
            Say(5, 1, "Πόλη");

            Say(2, 60, "Α.Φ.Μ.");
            Say(3, 60, "Δ.Ο.Υ.");
            Say(4, 60, "Κωδ. Ομαδοποίησης");
            Say(5, 60, "Τ.Κ.");

            Line(6, 1, 100);

            Say(7, 1, "Υπεύθυνος");
            Say(8, 1, "   >>    ");
            Say(9, 1, "   >>    ");
            Say(7, 35, "(Ονομα)");
            Say(8, 35, "(Επώνυμο)");
            Say(9, 35, "(Θέση)");

            Say(7, 60, "Τηλέφωνο 1");
            Say(8, 60, "Τηλέφωνο 2");
            Say(9, 60, "Fax");

            Line(10, 1, 100);

            Say(11, 1, "Τράπεζα");
            Say(12, 1, "IBAN");
            Say(11, 60, "Πρ.Λογιστικής");
            Say(12, 60, "Κωδ. Γέφυρας");
            Say(13, 60, "Μπλοκαρισμένος");

            Line(14, 1, 100);

            Say(15, 1, "Υπόλοιπο");
        }

        protected override void onDoRecordGets(ModelFormState state)
        {
            // The account code is editable only while inserting, which is also the only state in
            // which acntNoHandler checks anything.
            Get(1, 13, 10, "ACNTNO", acntNoHandler).AllowEdit = (state == ModelFormState.Inserting);
            // A new button is created on each layout and stored in the field. TabStop is off so
            // keyboard focus skips it.
            commentsButton = Button(1, 25, 3, String.Empty, false, commentsButtonHandler);
            commentsButton.TabStop = false;
            commentsButton.SetIcon(acntRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
            PopupMenuButton(1, 29, 12, "Επιλογές");

            Get(2, 13, 35, "COMPANY");
            Get(3, 13, 30, "ADDRESS1");
            Get(4, 13, 30, "ADDRESS2");
            Get(5, 13, 20, "CITY");

            // AFMCNT is placed before AFM, and afmHandler reads the country from the record when
            // it checks AFM.
            Get(2, 77, 3, "AFMCNT", afmCountryHandler);
            Get(2, 81, 12, "AFM", afmHandler);
            Get(3, 77, 15, "GLLINK");
            Get(4, 77, 10, "COMMON_CODE", commonCodeValidator);
            Get(5, 77, 5, "ZIP");

            Get(7, 13, 20, "TITLE");
            Get(8, 13, 20, "CONTACT1");
            Get(9, 13, 20, "CONTACT2");

            Get(7, 77, 15, "PHONE1");
            Get(8, 77, 15, "PHONE2");
            Get(9, 77, 15, "FAX");

            Get(11, 13, 4, "BANKCODE", bankCodeHandler);
            Show(11, 19, 25, "BANKCODE-DESCR");
            Get(12, 13, 40, "IBAN");

            Get(11, 77, 15, "STATCODE");
            Get(12, 77, 15, "BRIDGECODE");
            Get(13, 77, 1, "BLOCKED");

            // YPOLOIPO is display-only even while editing.
            Show(15, 13, 15, "YPOLOIPO", 2, HorizontalAlignment.Right);
        }

        protected override void onDoRecordShows()
        {
            Show(1, 13, 10, "ACNTNO");
            // The notes button stays active in read-only layouts. The memo then opens read-only
            // because the state is neither Inserting nor Editing.
            commentsButton = Button(1, 25, 3, String.Empty, false, commentsButtonHandler);
            commentsButton.TabStop = false;
            commentsButton.SetIcon(acntRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
            PopupMenuButton(1, 29, 12, "Επιλογές");

            Show(2, 13, 35, "COMPANY");
            Show(3, 13, 30, "ADDRESS1");
            Show(4, 13, 30, "ADDRESS2");
            Show(5, 13, 20, "CITY");

            Show(2, 77, 3, "AFMCNT");
            Show(2, 81, 12, "AFM");
            Show(3, 77, 15, "GLLINK");
            Show(4, 77, 10, "COMMON_CODE");
            Show(5, 77, 5, "ZIP");

            Show(7, 13, 20, "TITLE");
            Show(8, 13, 20, "CONTACT1");
            Show(9, 13, 20, "CONTACT2");

            Show(7, 77, 15, "PHONE1");
            Show(8, 77, 15, "PHONE2");
            Show(9, 77, 15, "FAX");

            // The bank code and its description are forced to left alignment; no decimal places
            // are given (-1).
            Show(11, 13, 4, "BANKCODE", -1, HorizontalAlignment.Left);
            Show(11, 19, 25, "BANKCODE-DESCR", -1, HorizontalAlignment.Left);
            Show(12, 13, 40, "IBAN");

            Show(11, 77, 15, "STATCODE");
            Show(12, 77, 15, "BRIDGECODE");
            Show(13, 77, 1, "BLOCKED");

            Show(15, 13, 15, "YPOLOIPO", 2, HorizontalAlignment.Right);
        }
    }
}

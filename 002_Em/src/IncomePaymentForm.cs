/*
 * Drives a single data-entry form for either incomes or payments, chosen by the constructor flag.
 * The flag picks the code table, transaction table, person table and caption. The form keeps two
 * copies of the transaction. The working record is what the fields, grid and handlers edit. The
 * original record is the stored version, and it is used to reverse the old effect on the person's
 * balance and postings. Field handlers validate input and copy looked-up data into the working
 * record. Many of them end in `recalculateTotals`, which keeps the lines total, the grand total
 * and the person's old and new balance in step. The insert, update and delete overrides each run
 * inside one database transaction that is rolled back on any exception.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using EvriRio;
using Em.Artabl;
using Em.Artabl.Records;
using Em.Strategies;

namespace Em
{
    public class IncomePaymentForm : StatefulModelForm
    {
        private EmDatabase database;

        private bool isIncome;

        /// <summary>
        /// Code table for the document types (income types or payment types). It supplies lookups,
        /// descriptions, suggested series, view type and invoice numbering.
        /// </summary>
        private SubTable invCodeSubTable;

        /// <summary>
        /// Either the incomes table or the payments table. It is used only to create the two
        /// transaction records.
        /// </summary>
        private Table txnTable;

        /// <summary>
        /// Working record that the screen is bound to. It also carries the display-only PERSON-*
        /// and CASHDESC values next to its stored fields.
        /// </summary>
        private IncomePaymentBaseRec txnRec;

        /// <summary>
        /// Stored version of the transaction, loaded alongside the working record. Update and
        /// delete act on it, and in edit mode `recalculateTotals` uses its TotalAmount to undo the
        /// old amount from the person's balance.
        /// </summary>
        private IncomePaymentBaseRec originalTxnRec;

        private Table personsTable;

        /// <summary>
        /// Key field name of the person table ("CUSTNO" or "VENDNO"). It is used both as the bound
        /// field name and in primary keys for lookups.
        /// </summary>
        private string personsCodeFieldName;

        /// <summary>
        /// Rebuilt by each layout pass (gets or shows). `showAxiogr` reads its current row.
        /// </summary>
        private QuarofenGrid grid;

        private QuarofenGridColumnCollection gridColumns;

        /// <summary>
        /// Stays null until a layout pass creates it, which is why every icon update checks it for
        /// null.
        /// </summary>
        private QuarofenButton commentsButton;

        public IncomePaymentForm(EmDatabase database, bool isIncome)
        {
            // Both records must exist before `onDrawScreen` and `onClearRec` run, because
            // `onClearRec` clears them and calls `recalculateTotals`, which reads both.
            this.database = database;
            this.isIncome = isIncome;
            this.invCodeSubTable = (isIncome) ? database.Artabl.IncomeTypes : database.Artabl.PaymentTypes;
            this.txnTable = (isIncome) ? (Table)database.Incomes : (Table)database.Payments;
            Caption = (isIncome) ? "Εισπράξεις" : "Πληρωμές";
            this.personsTable = (isIncome) ? (Table)database.Customers : (Table)database.Vendors;
            this.personsCodeFieldName = (isIncome) ? "CUSTNO" : "VENDNO";
            this.requireF10forReads = true;
            this.validateReadsCancelation = true;
            txnRec = (IncomePaymentBaseRec)txnTable.Create();
            originalTxnRec = (IncomePaymentBaseRec)txnTable.Create();
            this.gridColumns = database.AxiogrLines.GetGridColumns();
            onDrawScreen();
            onClearRec();
        }

        /// <summary>
        /// Buttons 2 and 3 are let through only for administrators or for users holding the Update
        /// right for this kind of transaction. Anyone else gets a message and the base handler is
        /// never called.
        /// </summary>
        protected override void onMenuSelected(QuarofenButton sender, int buttonIndex)
        {
            // edit and delete buttons require the user to have the backdated editing right
            if (buttonIndex == 2 || buttonIndex == 3)
            {
                if (!database.Environment.User.Administrator
                    && !UserRightsMapper.HasRight(database.Environment.User.Rights, (isIncome ? UserRight.Em_Txns_Incomes_Update : UserRight.Em_Txns_Payments_Update)))
                {
                    Quest.Inform("Δεν έχετε διακαιώματα Μεταβολής", this);
                    return;
                }
            }
            base.onMenuSelected(sender, buttonIndex);
        }

        /// <summary>
        /// Exposes the working record as the model the base form binds its fields to.
        /// </summary>
        public override IModel IModel { get { return txnRec; } }

        #region Field handler and other methods

        /// <summary>
        /// Validates the document-type code. A handler returns true to accept the text, which it
        /// may rewrite, and false to reject it. An empty entry is rejected silently, and so is a
        /// cancelled lookup. On success the text becomes the canonical code, the description is
        /// mirrored into CASHDESC, the series is set from the type's suggestion, and a default
        /// account is filled in if one can be found.
        /// </summary>
        private bool cashCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // if empty, do not accept the contents, but do not scream also
            if (text.Length == 0)
                return false;

            // locate the specific code
            ArtablRec paRec = (ArtablRec)invCodeSubTable.UserLookup(text, this);
            if (paRec == null)
                return false;

            // copy code, description and default series
            text = paRec.PaCode;
            txnRec["CASHDESC"] = paRec.PaDescr;

            // Clamps the suggested series to at least 1. A suggested series of 0 yields 1, and 3
            // stays 3.
            int seira = (paRec is IncomeTypeArtablRec) ? ((IncomeTypeArtablRec)paRec).SuggestedSeries
                        : ((PaymentTypeArtablRec)paRec).SuggestedSeries;
            txnRec.InvSeira = Math.Max(seira, 1);

            // default account is read from paPar07 field
            AccountRec accountRec = EmLogic.FindPossibleAccount(database, QuarofenStr.SubStr(paRec.PaPar07, 6, 30));
            if (accountRec != null)
                txnRec["ACNTNO"] = accountRec.AccountNo;

            // done
            return true;
        }

        /// <summary>
        /// Validates the series. An empty entry is replaced by "1" and accepted, and values outside
        /// 1–15 are rejected. When inserting or convert-editing, the invoice number is pre-filled
        /// with the next free number for this type and series. For example, entering 2 on a new
        /// record sets InvNo from `GetNextInvoiceNum(…, 2)`.
        /// </summary>
        private bool seiraHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // check
            if (text.Length == 0)
            {
                text = "1";
                return true;
            }

            int n = Cv.ToInteger(text);
            if (n < 1 || n > 15)
                return false;

            // calculate next number
            if (state == ModelFormState.Inserting || state == ModelFormState.ConvertEditing)
            {
                ArtablRec artablRec = (ArtablRec)invCodeSubTable.LoadRec(txnRec.InvCode);
                if (artablRec != null)
                    txnRec.InvNo = EmLogic.GetNextInvoiceNum(database, (Pin)invCodeSubTable.PinValue, artablRec, n);
            }
            return true;
        }

        /// <summary>
        /// Accepts a manual invoice number only while inserting and returns false in every other
        /// state. A missing or unknown type code only shows a message and still returns true. A
        /// zero number is rejected, and so is a number already used in the same type and series.
        /// For numbers above 1, a value that differs from the next expected number needs the user's
        /// confirmation. For example, typing 45 when 42 is next asks "should be 42, sure?".
        /// </summary>
        private bool numberHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // only when entering new one
            if (state == ModelFormState.Inserting)
            {
                if (txnRec.InvCode.Length != 2)
                {
                    Quest.Inform("Πρέπει πρώτα να συμπληρώσετε κωδικό παραστατικού.", this);
                    return true;
                }

                ArtablRec artablRec = (ArtablRec)invCodeSubTable.LoadRec(txnRec.InvCode);
                if (artablRec == null)
                {
                    Quest.Inform("Ο κωδικός παραστατικού δεν βρέθηκε", this);
                    return true;
                }

                int num = Cv.ToInteger(text);
                if (num == 0)
                    return false;

                if (EmLogic.InvoiceExists(database, (Pin)invCodeSubTable.PinValue, artablRec, txnRec.InvSeira, num))
                {
                    Quest.Inform("Το παραστατικό με αυτόν τον αριθμό υπάρχει ήδη.", this);
                    return false;
                }

                if (num > 1)
                {
                    int nextNum = EmLogic.GetNextInvoiceNum(database, (Pin)invCodeSubTable.PinValue, artablRec, txnRec.InvSeira);
                    if (num != nextNum)
                    {
                        if (!Quest.Confirm("Ο αριθμός θα έπρεπε να είναι " + nextNum.ToString()
                            + "\r\n\r\nΕίστε σίγουρος;", this))
                            return false;
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks up a person by code. Clearing the code clears all person data on the record and
        /// accepts. A cancelled search or a blocked person rejects the entry. Otherwise the
        /// person's data is copied in and the text becomes the stored code.
        /// </summary>
        private bool personNoHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (text.Length == 0)
            {
                personRecToTxnRec(null);
                return true;
            }

            PrimaryKey primKey = SearchStrategy.SearchingFor(personsTable, personsCodeFieldName, text, this);
            if (primKey == null)
                return false;                                           // cancelled

            PersonRec empRec = (PersonRec)personsTable.LoadRec(primKey);
            if (QuarofenStr.Yes(empRec.Blocked))
            {
                Quest.Inform("Ο συμβαλλόμενος είναι μπλοκαρισμένος", this);
                return false;
            }

            personRecToTxnRec(empRec);
            text = empRec.PersonCode;
            return true;
        }

        /// <summary>
        /// Searches persons by company name, but only while no person code is set. Once a code is
        /// present, any text is accepted without a lookup. An empty entry clears the person, and a
        /// blocked result is rejected.
        /// </summary>
        private bool custCompanyHandler(QuarofenTextBox sender, object boundObj/* the txnRec */, ref string text, Form ownerForm)
        {
            // when a person is already chosen, do not search by company
            if (txnRec.PersonCode.Length > 0)
                return true;

            if (text.Length == 0)
            {
                personRecToTxnRec(null);
                return true;
            }

            PrimaryKey primKey = SearchStrategy.SearchingFor(personsTable, "COMPANY", text, this);
            if (primKey == null)
                return false;                                           // cancelled

            PersonRec empRec = (PersonRec)personsTable.LoadRec(primKey);
            if (QuarofenStr.Yes(empRec.Blocked))
            {
                Quest.Inform("Ο συμβαλλόμενος είναι μπλοκαρισμένος", this);
                return false;
            }

            personRecToTxnRec(empRec);
            text = empRec.Company;
            return true;
        }

        /// <summary>
        /// Searches persons by tax number when no person code is set. An empty entry is accepted
        /// without clearing anything, unlike the company handler.
        /// </summary>
        private bool custAfmHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // when a person is already chosen, do not search by afm
            if (txnRec.PersonCode.Length > 0)
                return true;

            if (text.Length == 0)
                return true;

            PrimaryKey primKey = SearchStrategy.SearchingFor(personsTable, "AFM", text, this);
            if (primKey == null)
                return false;                                           // cancelled

            PersonRec empRec = (PersonRec)personsTable.LoadRec(primKey);
            if (QuarofenStr.Yes(empRec.Blocked))
            {
                Quest.Inform("Ο συμβαλλόμενος είναι μπλοκαρισμένος", this);
                return false;
            }

            personRecToTxnRec(empRec);
            text = empRec.Afm;
            return true;
        }

        /// <summary>
        /// Validates the transaction date. An empty entry is rejected, and so is a value that
        /// `Cv.ToDateTime` turns into DateTime.MinValue. Dates after the licence expiry are
        /// refused, and so are dates outside the current year. Future or past dates only warn, and
        /// only when the day differs from the current InvDate. Because a new record starts at
        /// today, retyping today raises no warning. The accepted text is normalised through
        /// `Cv.ToString`.
        /// </summary>
        private bool dateHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // parse and thorough validation
            if (text.Length == 0)
                return false;

            DateTime dt = Cv.ToDateTime(text);
            if (dt == DateTime.MinValue)
                return false;

            // license check
            if (dt > database.Environment.License.Expires)
            {
                Quest.Inform("Η Άδεια Χρήσης επιτρέπει εγγραφές έως τις " + Cv.ToString(database.Environment.License.Expires), this);
                return false;
            }

            if (!database.Year.Contains(dt))
            {
                Quest.Inform("Ημερομηνία εκτός χρήσης", this);
                return false;
            }

            if (dt.Date != txnRec.InvDate.Date)
            {
                if (dt.Date > DateTime.Today)
                    Quest.Inform("Προσοχή! Μελλοντική ημερομηνία", this);
                else if (dt.Date < DateTime.Today)
                    Quest.Inform("Προσοχή! Η ημερομηνία έχει παρέλθει", this);
            }

            text = Cv.ToString(dt);
            return true;
        }

        /// <summary>
        /// Stores the cash amount straight into the record so the totals and balances can be
        /// refreshed immediately. The amount is always accepted.
        /// </summary>
        private bool cashAmountHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            decimal d = Cv.ToDecimal(text);
            txnRec.CashAmount = d;
            recalculateTotals();
            return true;
        }

        /// <summary>
        /// An entered account must resolve through the search and must not be blocked. The text is
        /// then replaced by the stored account number.
        /// </summary>
        private bool acntNoHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // an empty account is accepted
            if (text.Length == 0)
                return true;

            PrimaryKey primKey = SearchStrategy.SearchingFor(database.Accounts, "ACNTNO", text, this);
            if (primKey == null)
                return false;                                           // cancelled

            AccountRec accountRec = (AccountRec)database.Accounts.LoadRec(primKey);
            if (QuarofenStr.Yes(accountRec.Blocked))
            {
                Quest.Inform("Ο λογαριασμός είναι μπλοκαρισμένος", this);
                return false;
            }

            text = accountRec.AccountNo;
            return true;
        }

        #endregion

        #region Other methods

        /// <summary>
        /// Copies a person's code, name, tax number, phone and current balance into the working
        /// record. A null person blanks all of these and zeroes the three balance fields. When the
        /// ShowComments flag is on and the person has non-blank notes, the notes are shown to the
        /// user. Totals are recalculated either way, so the old and new balance fields follow the
        /// person change.
        /// </summary>
        private void personRecToTxnRec(PersonRec personRec)
        {
            if (personRec == null)
            {
                txnRec.PersonCode = string.Empty;
                txnRec.Company = string.Empty;
                txnRec["PERSON-AFM"] = string.Empty;
                txnRec["PERSON-PHONE1"] = string.Empty;
                txnRec["PERSON-CURR-YPOL"] = 0;
                txnRec["PERSON-OLD-YPOL"] = 0;
                txnRec["PERSON-NEW-YPOL"] = 0;
            }
            else
            {
                txnRec.PersonCode = personRec.PersonCode;
                txnRec.Company = personRec.Company;
                txnRec["PERSON-AFM"] = personRec.Afm;
                txnRec["PERSON-PHONE1"] = personRec.Phone1;
                txnRec["PERSON-CURR-YPOL"] = personRec.Ypoloipo;
                if (database.Environment.Flags.IsOn(EmFlags.ShowComments) && personRec.Notes.Trim().Length > 0)
                    Quest.Inform(personRec.Notes, this, "Σχόλιο " + ((isIncome) ? "πελάτη" : "προμηθευτή"));
            }
            recalculateTotals();
        }

        /// <summary>
        /// Recomputes AxiogrAmount from the grid lines and sets TotalAmount = CashAmount +
        /// AxiogrAmount. It then derives the person's balance before and after this transaction.
        /// The multiplier comes from the first character of the type's PaPar01 via
        /// `QuarofenStr.Sign`; it is 0 when the type code is unknown and is negated for payments.
        /// </summary>
        private void recalculateTotals()
        {
            ModelList lineList = txnRec.RelatedModelList("Lines");
            decimal axiogrAmount = database.AxiogrLines.SumLinesAmounts(lineList);
            txnRec.AxiogrAmount = axiogrAmount;
            txnRec.TotalAmount = txnRec.CashAmount + txnRec.AxiogrAmount;

            // fetch configured view of payment type
            int paViewType = 0;
            ArtablRec paRec = (ArtablRec)invCodeSubTable.LoadRec(txnRec.InvCode);
            if (paRec != null)
                paViewType = QuarofenStr.Sign(paRec.PaPar01, 0, 1);

            // flip sign upside down when displaying for payments
            if (!isIncome)
                paViewType *= -1;

            // fetch the old and set new opening
            decimal currPersonOpening = Cv.ToDecimal(txnRec["PERSON-CURR-YPOL"]);

            // It is important to make the calculations with currently loaded lines.
            if (state == ModelFormState.Inserting)
            {
                txnRec["PERSON-OLD-YPOL"] = currPersonOpening;
                txnRec["PERSON-NEW-YPOL"] = currPersonOpening - (txnRec.TotalAmount * paViewType);
            }
            else    // editing
            {
                decimal personOldOpening = currPersonOpening + (originalTxnRec.TotalAmount * paViewType);
                decimal personNewOpening = (personOldOpening - (txnRec.TotalAmount * paViewType));
                txnRec["PERSON-OLD-YPOL"] = personOldOpening;
                txnRec["PERSON-NEW-YPOL"] = personNewOpening;
            }
        }

        private void commentsButtonHandler(QuarofenButton sender, Form ownerForm)
        {
            showSxolia();
        }

        /// <summary>
        /// Opens the notes in a memo editor that is editable only while inserting, convert-editing
        /// or editing. Notes are copied back and the button icon refreshed only when the editor
        /// returns true.
        /// </summary>
        private void showSxolia()
        {
            string caption = "Σχόλια - " + txnRec.GetCaption();
            string text = txnRec.Notes;
            bool readOnly = !(state == ModelFormState.Inserting || state == ModelFormState.ConvertEditing
                || state == ModelFormState.Editing);
            if (!Quest.MemoEdit(caption, ref text, this, readOnly))
                return;

            txnRec.Notes = text;
            if (commentsButton != null)
                commentsButton.SetIcon(txnRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
        }

        /// <summary>
        /// Keyboard shortcuts. F8 (new axiogr) works while inserting or editing. F7, Shift+F7,
        /// Ctrl+F7 and Ctrl+P work while editing or showing. Alt+S (notes) and F5 (extra fields)
        /// work in any state. Other keys go to the base form.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool viewing = (state == ModelFormState.Inserting || state == ModelFormState.Editing);
            bool viewingOrEditing = (state == ModelFormState.Editing || state == ModelFormState.Showing);
            bool editing = (state == ModelFormState.Editing || state == ModelFormState.Showing);

            if (viewing && keyData == Keys.F8)
            {
                newAxiogr();
                return true;
            }

            if (viewingOrEditing && keyData == Keys.F7)
            {
                showAxiogr();
                return true;
            }
            if (viewingOrEditing && keyData == (Keys.F7 | Keys.Shift))
            {
                showPerson();
                return true;
            }
            if (viewingOrEditing && keyData == (Keys.F7 | Keys.Control))
            {
                showAccount();
                return true;
            }
            if (editing && keyData == (Keys.P | Keys.Control))
            {
                print();
                return true;
            }
            if (keyData == (Keys.S | Keys.Alt))
            {
                showSxolia();
                return true;
            }
            if (keyData == Keys.F5)
            {
                showExtra();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Collects a new axiogr in a popup and converts it into a line model. The line is appended
        /// to the record's "Lines" list and the totals are refreshed. Nothing changes if the popup
        /// returns false.
        /// </summary>
        private void newAxiogr()
        {
            // ask for all the necessary input
            AxiogrRec tempAxiogrRec = (AxiogrRec)this.database.Axiogrs.Create();
            if (!database.AxiogrLines.PopupNewAxiogr(this, ref tempAxiogrRec))
                return;

            // transform the TEMP axiogr to intermediate totals line
            AxiogrLineRec newLineRec = (AxiogrLineRec)this.database.AxiogrLines.Create();
            database.AxiogrLines.AxiogrRecToLineModel(
                newLineRec,
                tempAxiogrRec,
                this);

            // update the transaction's lines
            txnRec.RelatedModelList("Lines").Add(newLineRec);
            recalculateTotals();
        }

        /// <summary>
        /// Opens the axiogr of the grid's current row in presentation mode. It does nothing when
        /// the row index is outside the lines list, which covers an empty grid.
        /// </summary>
        private void showAxiogr()
        {
            ModelList lineList = txnRec.RelatedModelList("Lines");
            if (grid.CurrentRowNo < 0 || grid.CurrentRowNo >= lineList.Count)
                return;

            AxiogrLineRec lineRec = (AxiogrLineRec)lineList[grid.CurrentRowNo];
            AxiogrForm form = new AxiogrForm(database);
            form.PresentationMode(new PrimaryKey("AX_ID", lineRec.AxId));
            form.ShowDialog(this);
        }

        /// <summary>
        /// Presentation-mode views of the linked person and account. Each does nothing when the
        /// corresponding code on the record is empty.
        /// </summary>
        private void showPerson()
        {
            if (txnRec.PersonCode.Length == 0)
                return;

            PersonForm form = new PersonForm(isIncome, database);
            form.PresentationMode(new PrimaryKey(personsCodeFieldName, txnRec.PersonCode));
            form.ShowDialog(this);
        }

        private void showAccount()
        {
            if (txnRec.AccountNo.Length == 0)
                return;

            AccountsForm form = new AccountsForm(database);
            form.PresentationMode(new PrimaryKey("ACNTNO", txnRec.AccountNo));
            form.ShowDialog(this);
        }

        /// <summary>
        /// Builds a dialog of custom fields for this domain (incomes or payments) and binds it to
        /// the working record. Values typed there land on the transaction that is saved later. The
        /// fields are read-only unless the form is inserting or editing.
        /// </summary>
        private void showExtra()
        {
            // create the dialog
            QuarofenForm dialog = new QuarofenForm();
            dialog.SetSize(10, 100);
            dialog.Text = "Επιπλέον Στοιχεία - " + txnRec.GetCaption();

            bool editable = state == ModelFormState.Inserting || state == ModelFormState.Editing;

            // add custom checkboxes and texboxes
            CustomFieldDomain domain = (isIncome ? CustomFieldDomain.Incomes : CustomFieldDomain.Payments);
            CustomFieldsStrategy.AddCustomFieldsToForm(database,
                domain,
                dialog,
                !editable,
                1, 1,
                15,
                60, 75,
                4,
                2,
                2);

            // bind it to the trans record
            dialog.Bind(txnRec);

            // and this is all
            dialog.ShowDialog(this);
        }

        /// <summary>
        /// Builds the context menu, whose entries mirror the keyboard shortcuts. "New axiogr"
        /// requires both the licence's Special_Axiogr option and an editing state (inserting,
        /// editing or convert-editing). "Show axiogr" requires only the licence option. Print is
        /// enabled only for a stored record, meaning editing or showing.
        /// </summary>
        protected override void getPopupMenuItems(Menu.MenuItemCollection items)
        {
            MenuItem menuNewAxiogr = new MenuItem("Νέο αξιόγραφο\tF8",
                new EventHandler(delegate(object o, EventArgs a)
                {
                    newAxiogr();
                })
            );
            MenuItem menuPrint = new MenuItem("Εκτύπωση\tCtrl+P",
                new EventHandler(delegate(object o, EventArgs a)
                {
                    print();
                })
            );
            MenuItem menuAxiogr = new MenuItem("Εμφάνιση αξιογράφου\tF7",
                new EventHandler(delegate(object o, EventArgs a)
                {
                    showAxiogr();
                })
            );
            MenuItem menuPerson = new MenuItem("Εμφάνιση " + ((isIncome) ? "πελάτη" : "προμηθευτή") + "\tShift+F7",
                new EventHandler(delegate(object o, EventArgs a)
                {
                    showPerson();
                })
            );
            MenuItem menuAccount = new MenuItem("Εμφάνιση λογαριασμού\tCtrl+F7",
                new EventHandler(delegate(object o, EventArgs a)
                {
                    showAccount();
                })
            );
            MenuItem menuSxolia = new MenuItem("Σχόλια\tAlt+S",
                new EventHandler(delegate(object o, EventArgs a)
                {
                    showSxolia();
                })
            );

            bool editing = state == ModelFormState.Inserting || state == ModelFormState.Editing || state == ModelFormState.ConvertEditing;
            menuNewAxiogr.Enabled = database.Environment.License.Special_Axiogr & editing;
            menuAxiogr.Enabled = database.Environment.License.Special_Axiogr;
            menuPrint.Enabled = state == ModelFormState.Editing || state == ModelFormState.Showing;

            items.Add("Επιπλέον " + "στοιχεία" + "\tF5",
                new EventHandler(delegate(object o, EventArgs a)
                {
                    showExtra();
                })
            );
            items.Add(menuSxolia);
            items.Add(menuNewAxiogr);
            items.Add("-");
            items.Add(menuAxiogr);
            items.Add(menuPerson);
            items.Add(menuAccount);
            items.Add("-");
            items.Add(menuPrint);
        }

        /// <summary>
        /// Asks before printing, and the question is worded differently when PrnFlag shows the
        /// record was already printed. A print exception is reported and the record is not marked
        /// as printed.
        /// </summary>
        private void print()
        {
            if (!Quest.Confirm(txnRec.PrnFlag > 0 ? "Το παραστατικό έχει εκτυπωθεί ήδη\r\nΝα εκτυπωθεί πάλι;"
                                                  : "Να εκτυπωθεί το παραστατικό;", this))
                return;

            try
            {
                txnRec.Print(false);
            }
            catch (Exception e)
            {
                Quest.Inform(e.Message, this, "Εκτύπωση");
                return;
            }

            txnRec.MarkAsPrinted();
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Resets both records and their lines. It sets series 1 and today's dates, then
        /// recalculates so the balance and total fields show the empty state.
        /// </summary>
        protected override void onClearRec()
        {
            txnRec.Clear();
            txnRec.ClearLines();
            originalTxnRec.Clear();
            originalTxnRec.ClearLines();

            // set appropriate initialized values
            txnRec.InvSeira = 1;
            txnRec["CASHDESC"] = string.Empty;
            txnRec.InvDate = DateTime.Today;
            txnRec.EndDate = DateTime.Today;
            recalculateTotals();
            if (commentsButton != null)
                commentsButton.SetIcon(ButtonIcon.Pencil);
        }

        /// <summary>
        /// Loads the record and its lines twice: into the working copy and into the original copy.
        /// The original must be loaded before `personRecToTxnRec`, because that call recalculates
        /// totals using `originalTxnRec.TotalAmount`. If the person is not found, the lookup result
        /// is passed on as null and the person fields are blanked.
        /// </summary>
        protected override void onLoadRec(PrimaryKey idValues)
        {
            // fetch the individual chosen (fatal if not found - but should always)
            if (!txnRec.LoadRec(idValues))
                throw new Exception("Το παραστατικό δεν βρέθηκε!");
            txnRec.LoadLines();

            // fetch it a second time
            originalTxnRec.LoadRec(idValues);
            originalTxnRec.LoadLines();

            // Mirror readonly fields to working record

            // fetch code description
            txnRec["CASHDESC"] = invCodeSubTable.GetDescription(txnRec.InvCode);

            // a. person (customer or vendor) data
            PersonRec personRec = (PersonRec)personsTable.LoadRec(new PrimaryKey(personsCodeFieldName, txnRec.PersonCode));
            personRecToTxnRec(personRec);

            // finally adjust sxolia icon
            if (commentsButton != null)
                commentsButton.SetIcon(txnRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
        }

        /// <summary>
        /// Saves a new transaction. A person is required before any database work starts. Inside
        /// the transaction the totals are recalculated from the current lines. InvNo is then bumped
        /// past any number already in use (if 41 and 42 exist, 41 becomes 43), and the last-used
        /// number is recorded. After that the header and lines are inserted and posted forwards,
        /// and the change is sent to the bridge.
        /// </summary>
        protected override void onInsertRec()
        {
            if (txnRec.PersonCode.Length == 0)
                throw new Exception("Πρέπει να ορίσετε συμβαλλόμενο");

            database.Driver.BeginTransaction();
            try
            {
                // reload ARTABL record
                ArtablRec artablRec = (ArtablRec)invCodeSubTable.LoadRec(txnRec.InvCode);
                if (artablRec == null)
                    throw new Exception("Ο κωδικός παραστατικού δεν βρέθηκε");

                // recalculate the transaction totals based on the axiografa
                recalculateTotals();

                // adjust invoice number if found in use
                while (EmLogic.InvoiceExists(database, (Pin)invCodeSubTable.PinValue, artablRec, txnRec.InvSeira, txnRec.InvNo))
                    txnRec.InvNo++;
                EmLogic.SetLastInvoiceNum(database, (Pin)invCodeSubTable.PinValue, artablRec, txnRec.InvSeira, txnRec.InvNo);

                txnRec.Insert();
                txnRec.InsertLines();
                txnRec.Post(forwards: true);
                txnRec.PostToBridge(BridgeChangeType.Inserted);

                database.Driver.CommitTransaction();
            }
            catch (Exception e)
            {
                database.Driver.RollbackTransaction();
                throw e;
            }

            // Direct printing runs after the commit. A print failure only informs the user and
            // does not undo the saved record.
            try
            {
                if (database.Environment.Flags.IsOn(EmFlags.DirectPrint) && txnRec.Print(true))
                    txnRec.MarkAsPrinted();
            }
            catch (Exception e)
            {
                Quest.Inform("Η εγγραφή καταχωρήθηκε, αλλά παρουσιάστηκε σφάλμα κατά την εκτύπωση:\r\n" + e.Message, this);
            }
        }

        /// <summary>
        /// An update is done as delete-and-reinsert inside one transaction. The original record and
        /// lines are deleted and its posting is reversed before the new version is inserted and
        /// posted. The balances therefore reflect only the new amounts. Orphaned axiografa of the
        /// original are cleaned up last.
        /// </summary>
        protected override void onUpdateRec()
        {
            database.Driver.BeginTransaction();
            try
            {
                // ASSERT: the orinal record is loaded (remove posting and delete)
                if (originalTxnRec == null)
                    throw new Exception("Το αυθεντικό παραστατικό δεν βρέθηκε!");

                // remove invoice
                originalTxnRec.Delete();
                originalTxnRec.DeleteLines();
                originalTxnRec.Post(forwards: false);

                // update invoice totals by the axiografa
                recalculateTotals();

                // just insert invoice
                txnRec.Insert();
                txnRec.InsertLines();
                txnRec.Post(forwards: true);
                txnRec.PostToBridge(BridgeChangeType.Updated);
                EmLogic.DeletePossibleOrphanAxiografa(originalTxnRec);

                database.Driver.CommitTransaction();
            }
            catch (Exception e)
            {
                database.Driver.RollbackTransaction();
                throw e;
            }
        }

        /// <summary>
        /// Deletes the stored version, not the working copy, together with its lines. It reverses
        /// its posting and notifies the bridge. Possible orphaned axiografa are removed in the same
        /// transaction.
        /// </summary>
        protected override void onDeleteRec()
        {
            database.Driver.BeginTransaction();
            try
            {
                // ASSERT: the orinal record is loaded (remove posting and delete)
                if (originalTxnRec == null)
                    throw new Exception("Το αυθεντικό παραστατικό δεν βρέθηκε!");

                originalTxnRec.Delete();
                originalTxnRec.DeleteLines();
                originalTxnRec.Post(forwards: false);
                originalTxnRec.PostToBridge(BridgeChangeType.Deleted);
                EmLogic.DeletePossibleOrphanAxiografa(originalTxnRec);

                database.Driver.CommitTransaction();
            }
            catch (Exception e)
            {
                database.Driver.RollbackTransaction();
                throw e;
            }
        }

        // painting

        protected override void onDrawScreen()
        {
            SetSize(20, 100);

            Say(1, 1, "Κωδ. Παρ");
            Say(1, 49, "Σειρά");
            Say(1, 59, "Α/Α");
            Line(2, 1, 100);
            Say(3, 1, "Κωδικός");
            Say(4, 1, "Επωνυμία");
            Say(3, 65, "Α.Φ.Μ.");
            Say(4, 65, "Τηλ.");
            Line(5, 1, 100);
            Say(6, 1, "Ημερομηνία");
            Say(7, 1, "Αιτιολογία");
            Say(8, 1, "Αιτιολ. 2");
            Say(6, 65, "Μετρητά");
            Say(7, 65, "Λογ/σμός");
            Line(9, 1, 100);
            Line(18, 1, 100);
            Say(19, 1, "Προηγ. Υπόλ.");
            Say(20, 1, "Νέο Υπόλοιπο");
            Say(19, 73, "Αξιόγραφα");
            Say(20, 73, "Σύνολο");
        }

        /// <summary>
        /// Editable layout. The type code, series and number can be changed only while inserting,
        /// so they act as the record's identity afterwards. The person, date, amounts and account
        /// stay editable. The grid is writable when inserting or editing, and its edit and delete
        /// events keep the totals current.
        /// </summary>
        protected override void onDoRecordGets(ModelFormState state)
        {
            QuarofenTextBox tbCashCode = Get(1, 13, 4, "CASHCODE", cashCodeHandler);
            Show(1, 19, 28, "CASHDESC");
            QuarofenTextBox tbSeira = Get(1, 54, 2, "SEIRA", seiraHandler);
            QuarofenTextBox tbNumber = Get(1, 63, 8, "NUMBER", numberHandler);
            commentsButton = Button(1, 75, 3, string.Empty, false, commentsButtonHandler);
            commentsButton.TabStop = false;
            commentsButton.SetIcon(txnRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
            PopupMenuButton(1, 79, 12, "Επιλογές");

            tbCashCode.AllowEdit = (state == ModelFormState.Inserting);
            tbSeira.AllowEdit = (state == ModelFormState.Inserting);
            tbNumber.AllowEdit = (state == ModelFormState.Inserting);

            Get(3, 13, 10, personsCodeFieldName, personNoHandler);
            Get(4, 13, 35, "COMPANY", custCompanyHandler);
            Get(3, 77, 15, "PERSON-AFM", custAfmHandler);
            Show(4, 77, 15, "PERSON-PHONE1");

            Get(6, 13, 10, "CASHDATE", dateHandler);
            Get(7, 13, 15, "REFERENCE");
            Get(8, 13, 35, "REFERENCE2");
            Get(6, 77, 12, 2, "CASH_AMOUNT", cashAmountHandler);
            Get(7, 77, 10, "ACNTNO", acntNoHandler);

            grid = Grid(10, 1, 8, 100, "Lines", gridColumns, database.AxiogrLines);
            grid.ReadWrite = (state == ModelFormState.Inserting || state == ModelFormState.Editing);
            grid.BeforeEdit += grid_BeforeEdit;
            grid.AfterEdit += grid_AfterEdit;
            grid.AfterDelete += grid_AfterDelete;

            Show(19, 15, 15, "PERSON-OLD-YPOL", 2, HorizontalAlignment.Right);
            Show(20, 15, 15, "PERSON-NEW-YPOL", 2, HorizontalAlignment.Right);
            Show(19, 85, 15, "AXIOGR_AMOUNT", 2, HorizontalAlignment.Right);
            Show(20, 85, 15, "TOTAL_AMOUNT", 2, HorizontalAlignment.Right);
        }

        /// <summary>
        /// Delegates the row-edit decision entirely to the axiogr lines table.
        /// </summary>
        private bool grid_BeforeEdit(QuarofenGrid sender, object rowModel, bool usingLetter, char specificLetter, Form ownerForm)
        {
            return database.AxiogrLines.HandleGridBeforeEdit(
                sender,
                rowModel,
                usingLetter,
                specificLetter,
                ownerForm);
        }

        /// <summary>
        /// Totals are recalculated before the lines table's own after-edit handling runs, and its
        /// result is returned to the grid.
        /// </summary>
        private bool grid_AfterEdit(QuarofenGrid sender, object rowModel, QuarofenControlExitMode exitMode, Form ownerForm)
        {
            recalculateTotals();
            return database.AxiogrLines.HandleGridAfterEdit(
                sender,
                rowModel,
                exitMode,
                ownerForm);
        }

        /// <summary>
        /// After a row is removed the totals drop accordingly, and the deletion is always accepted.
        /// </summary>
        private bool grid_AfterDelete(QuarofenGrid sender, Form ownerForm)
        {
            recalculateTotals();
            return true;
        }

        /// <summary>
        /// Read-only layout with the same positions as the editable one. The notes button and
        /// options menu stay available, and the grid is forced read-only.
        /// </summary>
        protected override void onDoRecordShows()
        {
            Show(1, 13, 4, "CASHCODE");
            Show(1, 19, 28, "CASHDESC");
            Show(1, 54, 2, "SEIRA", 0, HorizontalAlignment.Right);
            Show(1, 63, 8, "NUMBER", 0, HorizontalAlignment.Right);
            commentsButton = Button(1, 75, 3, string.Empty, false, commentsButtonHandler);
            commentsButton.TabStop = false;
            commentsButton.SetIcon(txnRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
            PopupMenuButton(1, 79, 12, "Επιλογές");

            Show(3, 13, 10, personsCodeFieldName);
            Show(4, 13, 35, "COMPANY");
            Show(3, 77, 15, "PERSON-AFM");
            Show(4, 77, 15, "PERSON-PHONE1");

            Show(6, 13, 10, "CASHDATE");
            Show(7, 13, 15, "REFERENCE");
            Show(8, 13, 35, "REFERENCE2");
            Show(6, 77, 12, "CASH_AMOUNT", 2, HorizontalAlignment.Right);
            Show(7, 77, 10, "ACNTNO");

            grid = Grid(10, 1, 8, 100, "Lines", gridColumns, database.AxiogrLines);
            grid.ReadOnly = true;

            Show(19, 15, 15, "PERSON-OLD-YPOL", 2, HorizontalAlignment.Right);
            Show(20, 15, 15, "PERSON-NEW-YPOL", 2, HorizontalAlignment.Right);
            Show(19, 85, 15, "AXIOGR_AMOUNT", 2, HorizontalAlignment.Right);
            Show(20, 85, 15, "TOTAL_AMOUNT", 2, HorizontalAlignment.Right);
        }

        #endregion
    }
}

/*
 * Shows and edits one AxiogrTxnRec document: a header bound to named columns, and a "Lines" list
 * shown in a grid. The constructor draws the static labels, creates the working record, the
 * original copy, the type record and the account record, then clears them to defaults. Field
 * handlers check each header entry. They also pull type and account data into the header through
 * invCodeRec and acntRec, and grid changes recompute the total. onLoadRec fills both the working
 * record and originalAxiogrTxnRec. Update and delete remove the original inside one database
 * transaction, and update then reinserts the working copy; insert numbers the document before
 * writing it.
 */
using System;
using EvriRio;
using System.Windows.Forms;
using Em.Artabl;
using Em.Artabl.Records;
using Em.Strategies;

namespace Em
{
    public class AxiogrTxnForm : StatefulModelForm
    {
        private EmDatabase database;
        /// <summary>
        /// The record being edited. IModel returns it, and the Get/Show fields read and write it
        /// through the column names they are given.
        /// </summary>
        private AxiogrTxnRec axiogrTxnRec;
        /// <summary>
        /// Loaded with the same key as axiogrTxnRec in onLoadRec. onUpdateRec and onDeleteRec
        /// delete and reverse-post this copy, so the stored rows and postings they remove are the
        /// ones that were read, not the edited ones.
        /// </summary>
        private AxiogrTxnRec originalAxiogrTxnRec;

        /// <summary>
        /// Set by invCodeHandler and used for numbering in seiraHandler, invNoHandler and
        /// onInsertRec. It is assigned before its null check, so a failed lookup leaves it null.
        /// </summary>
        private AxiogrTxnTypeArtablRec invCodeRec;
        /// <summary>
        /// The account currently chosen for the document. acntRecToAxiogrTxnRec copies it into the
        /// header.
        /// </summary>
        private AccountRec acntRec;

        /// <summary>
        /// Null until onDoRecordGets or onDoRecordShows runs, which is why showAxiogr checks it.
        /// </summary>
        private QuarofenGrid grid;
        private QuarofenGridColumnCollection gridColumns;

        /// <summary>
        /// Rebuilt by each layout method and null before the first one, hence the null checks
        /// before SetIcon.
        /// </summary>
        private QuarofenButton commentsButton;

        public override IModel IModel
        {
            get { return axiogrTxnRec; }
        }

        /* ---------------------------------------------------------------------------------------*
         *  Constructor
         * ---------------------------------------------------------------------------------------*/
        public AxiogrTxnForm(EmDatabase database)
        {
            this.database = database;

            SetSize(25, 100);
            Caption = "Κινήσεις Αξιογράφων";

            this.requireF10forReads = true;
            this.validateReadsCancelation = true;

            // Fetched once and reused by both the editable and the read-only grid.
            gridColumns = database.AxiogrLines.GetGridColumns();

            // Only draws labels and lines, so it can run before the records below exist.
            onDrawScreen();

            // All four records must exist before onClearRec, which calls Clear on each of them.
            axiogrTxnRec = (AxiogrTxnRec)database.AxiogrTxns.Create();
            originalAxiogrTxnRec = (AxiogrTxnRec)database.AxiogrTxns.Create();
            invCodeRec = (AxiogrTxnTypeArtablRec)database.Artabl.AxiogrTxnTypes.Create();
            acntRec = (AccountRec)database.Accounts.Create();

            onClearRec();
        }

        /* ---------------------------------------------------------------------------------------*
         *  Special methods & handlers
         * ---------------------------------------------------------------------------------------*/
        private void acntRecToAxiogrTxnRec()
        {
            // Overwrites the header's account number and company with acntRec's values. Every
            // change of acntRec is followed by this call so the two stay in step.
            axiogrTxnRec.AccountNo = acntRec.AccountNo;
            axiogrTxnRec.Company = acntRec.Company;

            // The grid handlers call this method too, so with the flag on and non-blank account
            // notes, the note pops up again after every grid edit or delete.
            if (database.Environment.Flags.IsOn(EmFlags.ShowComments) && acntRec.Notes.Trim().Length > 0)
            {
                Quest.Inform(acntRec.Notes, this, "Σχόλιο λογαριασμού");
            }
        }

        /// <summary>
        /// F7, Shift+F7, Alt+S and F5 act in any state, F8 only while modifying and Ctrl+P only
        /// while viewing; any other key goes to the base form. Unlike the popup menu item, the F8
        /// path checks only the state and not the license flag.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Editing counts as both modifying and viewing, so F8 and Ctrl+P both work in that
            // state.
            bool modifying = state == ModelFormState.Inserting || state == ModelFormState.ConvertEditing || state == ModelFormState.Editing;
            bool viewing = state == ModelFormState.Editing || state == ModelFormState.Showing;

            // Keys are compared for exact equality, so Shift+F7 does not match this test and
            // reaches the next one.
            if (keyData == Keys.F7)
            {
                showAccount();
                return true;
            }
            if (keyData == (Keys.F7 | Keys.Shift))
            {
                showAxiogr();
                return true;
            }
            if (modifying && keyData == Keys.F8)
            {
                newAxiogr();
                return true;
            }
            if (viewing && keyData == (Keys.P | Keys.Control))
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

        private bool grid_BeforeEdit(QuarofenGrid sender, object rowModel, bool usingLetter, char specificLetter, Form ownerForm)
        {
            // Line validation is left entirely to the AxiogrLines table object.
            return database.AxiogrLines.HandleGridBeforeEdit(sender, rowModel, usingLetter, specificLetter, ownerForm);
        }

        private bool grid_AfterEdit(QuarofenGrid sender, object rowModel, QuarofenControlExitMode exitMode, Form ownerForm)
        {
            // Recomputed first so InvoiceAmount reflects the edited line before the header is
            // refreshed.
            recalculateTotals();
            // acntRecToAxiogrTxnRec overwrites Company. Saving and restoring it keeps a company
            // typed by hand, while the account number is still taken from acntRec.
            string company = axiogrTxnRec.Company;
            acntRecToAxiogrTxnRec();
            axiogrTxnRec.Company = company;

            return database.AxiogrLines.HandleGridAfterEdit(sender, rowModel, exitMode, ownerForm);
        }

        private bool grid_AfterDelete(QuarofenGrid sender, Form ownerForm)
        {
            // Same refresh as after an edit. A delete is always accepted here.
            recalculateTotals();
            string company = axiogrTxnRec.Company;
            acntRecToAxiogrTxnRec();
            axiogrTxnRec.Company = company;

            return true;
        }

        private bool invCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // Empty input is rejected, so a type is required.
            if (text.Length == 0) return false;

            string error = "";
            invCodeRec = (AxiogrTxnTypeArtablRec)database.Artabl.AxiogrTxnTypes.UserLookup(text, error, this);
            if (invCodeRec == null) return false;

            // Replaces the typed text with the code as stored, and shows its description in the
            // display-only INVCODE_DESCR column.
            text = invCodeRec.PaCode;
            axiogrTxnRec["INVCODE_DESCR"] = invCodeRec.PaDescr;

            // Takes the type's suggested series but never less than 1. For example, a suggestion
            // of 0 gives series 1, and 3 gives 3.
            axiogrTxnRec.InvSeira = Math.Max(invCodeRec.SuggestedSeries, 1);

            // Looks for an account named by the part of PaPar07 that SubStr(…, 6, 30) selects.
            // When one is found it replaces acntRec and fills the header; otherwise the current
            // account stays.
            AccountRec account = EmLogic.FindPossibleAccount(database, QuarofenStr.SubStr(invCodeRec.PaPar07, 6, 30));
            if (account != null)
            {
                this.acntRec = account;
                acntRecToAxiogrTxnRec();
            }

            return true;
        }

        /// <summary>
        /// Empty input becomes series 1. Values outside 1..15 are rejected. In Inserting or ConvertEditing a
        /// valid series also fetches the next number for that type and series.
        /// </summary>
        private bool seiraHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (text.Length == 0)
            {
                text = "1";
                return true;
            }

            int val = Cv.ToInteger(text);
            if (val < 1 || val > 15) return false;

            if (state == ModelFormState.Inserting || state == ModelFormState.ConvertEditing)
            {
                // For example, series 2 typed while inserting sets InvNo to the next number that
                // EmLogic reports for that type and series 2.
                axiogrTxnRec.InvNo = EmLogic.GetNextInvoiceNum(database, Pin.AxiogrTxnTypes, invCodeRec, val);
            }

            return true;
        }

        /// <summary>
        /// Only editable in Inserting. With no valid two-character type it informs and returns true,
        /// so focus can still leave the field. Zero and duplicate numbers are rejected. A number
        /// other than the expected next one needs confirmation, but number 1 is accepted without
        /// that check.
        /// </summary>
        private bool invNoHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (state != ModelFormState.Inserting) return false;

            if (axiogrTxnRec.InvCode.Length != 2 || invCodeRec == null)
            {
                Quest.Inform("Πρέπει πρώτα να συμπληρώσετε κωδικό παραστατικού.", this);
                return true;
            }

            int val = Cv.ToInteger(text);
            if (val == 0) return false;

            // Type, series and number together form the header key that RecExists checks for an
            // existing document.
            PrimaryKey keyPart = new PrimaryKey();
            keyPart["INVCODE"] = axiogrTxnRec.InvCode;
            keyPart["SEIRA"] = axiogrTxnRec.InvSeira;
            keyPart["INVNO"] = val;

            if (axiogrTxnRec.Table.RecExists(keyPart))
            {
                Quest.Inform("Το παραστατικό με αυτόν τον αριθμό υπάρχει ήδη.", this);
                return false;
            }

            // For example, if the expected next number is 42, typing 40 asks for confirmation and
            // typing 42 passes silently.
            if (val > 1)
            {
                int nextInvoiceNum = EmLogic.GetNextInvoiceNum(database, Pin.AxiogrTxnTypes, invCodeRec, axiogrTxnRec.InvSeira);
                if (val != nextInvoiceNum)
                {
                    if (!Quest.Confirm("Ο αριθμός θα έπρεπε να είναι " + nextInvoiceNum + "\r\n\r\nΕίστε σίγουρος;", this))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Empty input clears the account and blanks the header's account fields. Otherwise
        /// SearchStrategy turns the text into a key, and a null key rejects the entry. The loaded
        /// account is copied into the header, and the text is replaced by the stored account
        /// number.
        /// </summary>
        private bool acntNoHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (text.Length == 0)
            {
                acntRec.Clear();
                acntRecToAxiogrTxnRec();
                return true;
            }

            PrimaryKey keyPart = SearchStrategy.SearchingFor(acntRec.Table, "ACNTNO", text, this);
            if (keyPart == null) return false;

            acntRec.LoadRec(keyPart);
            acntRecToAxiogrTxnRec();

            text = acntRec.AccountNo;
            return true;
        }

        private bool companyHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (text.Length == 0)
            {
                acntRec.Clear();
                acntRecToAxiogrTxnRec();
                return true;
            }

            // Once an account is set, any company text is accepted as typed, with no lookup. The
            // grid handlers then keep that text.
            if (axiogrTxnRec.AccountNo.Length > 0) return true;

            // With no account yet, the company name is used to find one, which then sets both
            // account number and company.
            PrimaryKey keyPart = SearchStrategy.SearchingFor(acntRec.Table, "COMPANY", text, this);
            if (keyPart == null) return false;

            acntRec.LoadRec(keyPart);
            acntRecToAxiogrTxnRec();

            text = acntRec.Company;
            return true;
        }

        private bool invDateHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // A DateTime.MinValue result is treated as unreadable input and rejected.
            DateTime d = Cv.ToDateTime(text);
            if (d == DateTime.MinValue) return false;

            // Checks run in this order: license expiry, then the year range, then the warnings.
            // The first failure rejects the date with a message.
            if (d > database.Environment.License.Expires)
            {
                Quest.Inform("Η Άδεια Χρήσης επιτρέπει εγγραφές έως τις " + Cv.ToString(database.Environment.License.Expires), this);
                return false;
            }

            if (!database.Year.Contains(d))
            {
                Quest.Inform("Ημερομηνία εκτός χρήσης", this);
                return false;
            }

            // Warnings appear only when the date differs from the stored one, and they never
            // reject it. For example, with today stored, entering yesterday warns that the date is
            // past but is accepted, and today's date gives no warning.
            if (d.Date != axiogrTxnRec.InvDate.Date)
            {
                if (d.Date > DateTime.Today)
                    Quest.Inform("Προσοχή! Μελλοντική ημερομηνία", this);
                else if (d.Date < DateTime.Today)
                    Quest.Inform("Προσοχή! Η ημερομηνία έχει παρέλθει", this);
            }

            // Writes the date back in Cv's standard format.
            text = Cv.ToString(d);
            return true;
        }

        private void newAxiogr()
        {
            AxiogrRec axiogrRec = (AxiogrRec)database.Axiogrs.Create();
            // If the popup returns false, nothing is added.
            if (!database.AxiogrLines.PopupNewAxiogr(this, ref axiogrRec)) return;

            AxiogrLineRec axiogrLineRec = (AxiogrLineRec)database.AxiogrLines.Create();
            // The new AxiogrRec is converted into a line model, appended to Lines, and included in
            // the total.
            database.AxiogrLines.AxiogrRecToLineModel(axiogrLineRec, axiogrRec, this);
            axiogrTxnRec.RelatedModelList("Lines").Add(axiogrLineRec);

            recalculateTotals();
        }

        private void recalculateTotals()
        {
            // InvoiceAmount always comes from the current lines through
            // AxiogrLines.SumLinesAmounts. It is called after each line change, on load and before
            // each save, so the stored amount matches the lines.
            ModelList lines = axiogrTxnRec.RelatedModelList("Lines");
            decimal sum = database.AxiogrLines.SumLinesAmounts(lines);

            axiogrTxnRec.InvoiceAmount = sum;
        }

        private bool isPersonSelected()
        {
            // An empty account number shows a message and returns false.
            if (axiogrTxnRec.AccountNo.Length == 0)
            {
                Quest.Inform("Πρέπει να ορίσετε συμβαλλόμενο", this);
                return false;
            }

            return true;
        }

        /* ---------------------------------------------------------------------------------------*
         *  Popup menu
         * ---------------------------------------------------------------------------------------*/
        protected override void getPopupMenuItems(Menu.MenuItemCollection items)
        {
            // The menu is rebuilt each time, so its enabled flags follow the state at the moment
            // it opens.
            MenuItem miAddAxiogr = new MenuItem("Νέο αξιόγραφο\tF8", delegate(object o, EventArgs a)
            {
                newAxiogr();
            });

            MenuItem miShowAccount = new MenuItem("Εμφάνιση λογαριασμού\tF7", delegate(object o, EventArgs a)
            {
                showAccount();
            });

            MenuItem miShowAxiogr = new MenuItem("Εμφάνιση αξιογράφου\tShift+F7", delegate(object o, EventArgs a)
            {
                showAxiogr();
            });

            MenuItem miShowSxolia = new MenuItem("Σχόλια\tAlt+S", delegate(object o, EventArgs a)
            {
                showSxolia();
            });

            MenuItem miPrint = new MenuItem("Εκτύπωση\tCtrl+P", delegate(object o, EventArgs a)
            {
                print();
            });

            bool modifying = state == ModelFormState.Inserting || state == ModelFormState.Editing || state == ModelFormState.ConvertEditing;
            // Adding needs both the license flag and a modifying state, and printing needs Editing
            // or Showing; the other items are always enabled.
            miAddAxiogr.Enabled = database.Environment.License.Special_Axiogr && modifying;
            miPrint.Enabled = state == ModelFormState.Editing || state == ModelFormState.Showing;

            items.Add("Επιπλέον στοιχεία\tF5", delegate(object o, EventArgs a)
            {
                showExtra();
            });
            items.Add(miShowSxolia);
            items.Add(miAddAxiogr);
            items.Add("-");
            items.Add(miShowAccount); items.Add(miShowAxiogr);
            items.Add("-");
            items.Add(miPrint);
        }

        private void showExtra()
        {
            // A separate dialog bound to the same record, so custom-field edits go straight into
            // axiogrTxnRec.
            QuarofenForm ef = new QuarofenForm();
            ef.SetSize(10, 100);
            ef.Text = "Επιπλέον Στοιχεία - " + axiogrTxnRec.GetCaption();

            bool modifying = state == ModelFormState.Inserting || state == ModelFormState.Editing || state == ModelFormState.ConvertEditing;
            // Fields are read-only outside Inserting, Editing and ConvertEditing; the numeric
            // arguments are layout values passed through to CustomFieldsStrategy.
            CustomFieldsStrategy.AddCustomFieldsToForm(database, CustomFieldDomain.AxTxns, ef, !modifying, 1, 1, 15, 60, 75, 4, 2, 2);
            ef.Bind(axiogrTxnRec);
            ef.ShowDialog(this);
        }

        private void showAccount()
        {
            // Does nothing when no account is set.
            if (axiogrTxnRec.AccountNo.Length == 0) return;

            AccountsForm af = new AccountsForm(database);
            af.PresentationMode(new PrimaryKey("ACNTNO", axiogrTxnRec.AccountNo));
            af.ShowDialog(this);
        }

        private void showAxiogr()
        {
            if (grid == null) return;
            ModelList lines = axiogrTxnRec.RelatedModelList("Lines");
            // Returns silently when the grid row is outside the Lines list.
            if (grid.CurrentRowNo < 0 || grid.CurrentRowNo >= lines.Count) return;

            AxiogrLineRec ax = (AxiogrLineRec)lines[grid.CurrentRowNo];
            // Lines with an AxId of 0 have no AxiogrForm record to open.
            if (ax.AxId == 0) return;

            AxiogrForm af = new AxiogrForm(database);
            af.PresentationMode(new PrimaryKey("AX_ID", ax.AxId));
            af.ShowDialog(this);
        }

        private void commentsButtonHandler(QuarofenButton sender, Form ownerForm)
        {
            showSxolia();
        }

        private void showSxolia()
        {
            string caption = "Σχόλια - " + axiogrTxnRec.GetCaption();
            string s = axiogrTxnRec.Notes;

            // Notes can only be edited in Inserting, Editing or ConvertEditing.
            bool readOnly = !(state == ModelFormState.Inserting || state == ModelFormState.Editing || state == ModelFormState.ConvertEditing);

            // If MemoEdit returns false, the notes stay unchanged.
            if (!Quest.MemoEdit(caption, ref s, this, readOnly)) return;

            axiogrTxnRec.Notes = s;
            if (commentsButton != null)
            {
                // The icon shows whether the record now has notes.
                commentsButton.SetIcon(axiogrTxnRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
            }
        }

        private void print()
        {
            if (!Quest.Confirm("Να εκτυπωθεί το παραστατικό;", this)) return;

            try
            {
                // On failure the message is shown and the document is not marked printed.
                // MarkAsPrinted runs only after Print returns without an exception.
                axiogrTxnRec.Print(false);
            }
            catch (Exception ex)
            {
                Quest.Inform(ex.Message, this, "Εκτύπωση");
                return;
            }
            
            axiogrTxnRec.MarkAsPrinted();
        }
        
        /* ---------------------------------------------------------------------------------------*
         *  ModelFormHandlers implementation
         * ---------------------------------------------------------------------------------------*/
        protected override void onClearRec()
        {
            // Both the working and the original record lose their lines as well as their header.
            // This keeps a later update from acting on data left from the previous document.
            axiogrTxnRec.Clear();
            axiogrTxnRec.ClearLines();

            originalAxiogrTxnRec.Clear();
            originalAxiogrTxnRec.ClearLines();

            acntRec.Clear();

            // New documents default to series 1, today's date and the current time as HH:mm, for
            // example 14:05.
            axiogrTxnRec.InvSeira = 1;
            axiogrTxnRec["INVDTE"] = DateTime.Today;
            axiogrTxnRec["INVTIME"] = System.DateTime.Now.ToString("HH:mm");
            // Display-only columns are blanked so nothing from the previous document shows.
            axiogrTxnRec["INVCODE_DESCR"] = string.Empty;
            axiogrTxnRec["PERS-AFM"] = "";
            axiogrTxnRec["PERS-PHONE"] = "";
            axiogrTxnRec["PTERMS-DESCR"] = string.Empty;
            axiogrTxnRec["COMMENT-CODE"] = string.Empty;
            axiogrTxnRec["COMMENT1"] = string.Empty;
            axiogrTxnRec["COMMENT2"] = string.Empty;
            axiogrTxnRec["COMMENT3"] = string.Empty;
            axiogrTxnRec["COMMENT4"] = string.Empty;

            if (commentsButton != null)
            {
                commentsButton.SetIcon(ButtonIcon.Pencil);
            }
        }

        protected override void onLoadRec(PrimaryKey idValues)
        {
            // A missing header aborts the load with an exception; the lines are loaded only after
            // the header is found.
            if (!axiogrTxnRec.LoadRec(idValues)) throw new Exception("Η εγγραφή κίνησης δεν βρέθηκε!");
            axiogrTxnRec.LoadLines();

            // Loaded with the same key so update and delete later act on the stored version.
            originalAxiogrTxnRec.LoadRec(idValues);
            originalAxiogrTxnRec.LoadLines();

            AccountRec accountRec = database.Accounts.LoadRec(axiogrTxnRec.AccountNo);
            // A missing account does not stop the load. It only informs the user and blanks the
            // tax number and phone columns.
            if (accountRec == null)
            {
                Quest.Inform("Ο λογαριασμός \"" + axiogrTxnRec.AccountNo + "\" δεν βρέθηκε!", this);
                axiogrTxnRec["PERS-AFM"] = string.Empty;
                axiogrTxnRec["PERS-PHONE"] = string.Empty;
            }
            else
            {
                // The loaded account is copied into acntRec so later handlers and grid refreshes
                // use it.
                acntRec.CopyFrom(accountRec);

                axiogrTxnRec["PERS-AFM"] = acntRec.Afm;
                axiogrTxnRec["PERS-PHONE"] = acntRec.Phone1;
            }
            
            // The total shown is recomputed from the loaded lines.
            recalculateTotals();

            if (commentsButton != null)
            {
                commentsButton.SetIcon(axiogrTxnRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
            }
        }

        protected override void onInsertRec()
        {
            // Inserting requires an account and fails before any transaction starts.
            if (axiogrTxnRec.AccountNo.Length == 0) throw new Exception("Πρέπει να ορίσετε λογαριασμό");

            database.Driver.BeginTransaction();
            try
            {
                recalculateTotals();
                // Steps past numbers already used. For example, if 42 and 43 exist and 44 is free,
                // InvNo becomes 44, and 44 is then stored as the last number.
                while (EmLogic.InvoiceExists(database, Pin.AxiogrTxnTypes, invCodeRec, axiogrTxnRec.InvSeira, axiogrTxnRec.InvNo))
                {
                    axiogrTxnRec.InvNo++;
                }
                EmLogic.SetLastInvoiceNum(database, Pin.AxiogrTxnTypes, invCodeRec, axiogrTxnRec.InvSeira, axiogrTxnRec.InvNo);

                // Header, lines, postings and the bridge change all fall in one transaction, and
                // any failure rolls back every step and rethrows.
                axiogrTxnRec.Insert();
                axiogrTxnRec.InsertLines();

                axiogrTxnRec.Post(true);
                axiogrTxnRec.PostToBridge(BridgeChangeType.Inserted);

                database.Driver.CommitTransaction();
            }
            catch (Exception ex)
            {
                database.Driver.RollbackTransaction();
                throw ex;
            }

            // Printing runs after the commit, so a print error only informs the user and leaves
            // the saved document in place.
            try
            {
                // The document is marked printed only when Print(true) returns true.
                if (database.Environment.Flags.IsOn(EmFlags.DirectPrint) && axiogrTxnRec.Print(true))
                {
                    axiogrTxnRec.MarkAsPrinted();
                }
            }
            catch (Exception ex)
            {
                Quest.Inform("Η εγγραφή καταχωρήθηκε, αλλά παρουσιάστηκε σφάλμα κατά την εκτύπωση:\r\n" + ex.Message, this);
            }
        }

        protected override void onUpdateRec()
        {
            // The original is deleted and its postings reversed with Post(false), then the working
            // copy is inserted and posted. All of this is one transaction, so a failure also
            // restores the deleted original.
            database.Driver.BeginTransaction();
            try
            {
                if (originalAxiogrTxnRec == null) throw new Exception("Το αυθεντικό παραστατικό δεν βρέθηκε!");

                originalAxiogrTxnRec.Delete();
                originalAxiogrTxnRec.DeleteLines();

                originalAxiogrTxnRec.Post(false);

                // Key fields can only change while inserting, so the reinsert keeps the type,
                // series and number of the original and needs no renumbering.
                recalculateTotals();

                axiogrTxnRec.Insert();
                axiogrTxnRec.InsertLines();

                axiogrTxnRec.Post(true);
                axiogrTxnRec.PostToBridge(BridgeChangeType.Updated);

                // Runs after the new lines are inserted, inside the same transaction.
                EmLogic.DeletePossibleOrphanAxiografa(originalAxiogrTxnRec);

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
            // Same removal as in an update, but with nothing reinserted and a Deleted bridge
            // change, inside one transaction.
            database.Driver.BeginTransaction();
            try
            {
                if (originalAxiogrTxnRec == null) throw new Exception("Το αυθεντικό παραστατικό δεν βρέθηκε!");

                originalAxiogrTxnRec.Delete();
                originalAxiogrTxnRec.DeleteLines();

                originalAxiogrTxnRec.Post(false);
                originalAxiogrTxnRec.PostToBridge(BridgeChangeType.Deleted);

                EmLogic.DeletePossibleOrphanAxiografa(originalAxiogrTxnRec);

                database.Driver.CommitTransaction();
            }
            catch (Exception ex)
            {
                database.Driver.RollbackTransaction();
                throw ex;
            }
        }

        /// <summary>
        /// Static labels and rules only; their row and column positions line up with the fields
        /// placed by the two layout methods.
        /// </summary>
        protected override void onDrawScreen()
        {
            SetSize(25, 100);

            Say(1, 1, "Παραστ.");
            Say(1, 49, "Σειρά");
            Say(1, 59, "Α/Α");
            Line(2, 1, 100);

            Say(3, 1, "Κωδικός");
            Say(4, 1, "Περιγραφή");
            Say(5, 1, "Ημ/νία");
            Say(6, 1, "Αιτιολογία");

            Line(7, 1, 100);
            Line(24, 1, 100);

            Say(25, 78, "Σύνολο");
        }

        /// <summary>
        /// The state parameter, not the form's field, decides which parts are editable in this
        /// layout.
        /// </summary>
        protected override void onDoRecordGets(ModelFormState state)
        {
            QuarofenTextBox tbInvoiceCode = Get(1, 12, 4, "INVCODE", invCodeHandler);
            Show(1, 18, 28, "INVCODE_DESCR");
            QuarofenTextBox tbInvoiceSeira = Get(1, 54, 2, "SEIRA", seiraHandler);
            QuarofenTextBox tbInvoiceNo = Get(1, 63, 8, "INVNO", invNoHandler);

            // The comments button is recreated with each layout, so its icon is set here from the
            // current notes.
            commentsButton = Button(1, 75, 3, string.Empty, false, commentsButtonHandler);
            commentsButton.TabStop = false;
            commentsButton.SetIcon(axiogrTxnRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);

            PopupMenuButton(1, 79, 12, "Επιλογές");

            // The type, series and number form the key, so they can only be edited in Inserting.
            tbInvoiceCode.AllowEdit = state == ModelFormState.Inserting;
            tbInvoiceSeira.AllowEdit = state == ModelFormState.Inserting;
            tbInvoiceNo.AllowEdit = state == ModelFormState.Inserting;

            Get(3, 12, 10, "ACNTNO", acntNoHandler);
            Get(4, 12, 35, "COMPANY", companyHandler);
            Get(5, 12, 10, "INVDTE", invDateHandler);
            Get(6, 12, 35, "REFERENCE");

            // Bound to the record's "Lines" list, with AxiogrLines handling the line models.
            grid = Grid(8, 1, 16, 100, "Lines", gridColumns, database.AxiogrLines);
            // Lines can only be edited in Inserting and Editing. In ConvertEditing the grid stays
            // read-only while header fields stay editable.
            grid.ReadWrite = (state == ModelFormState.Inserting || state == ModelFormState.Editing);
            // The edit and delete events keep the total and header account fields in step with the
            // lines.
            grid.BeforeEdit += this.grid_BeforeEdit;
            grid.AfterEdit += this.grid_AfterEdit;
            grid.AfterDelete += this.grid_AfterDelete;

            Show(25, 85, 15, "INVAMT", 2, HorizontalAlignment.Right);
        }

        /// <summary>
        /// Read-only layout at the same positions as the editable one; INVNO shows with 0 decimals,
        /// right-aligned.
        /// </summary>
        protected override void onDoRecordShows()
        {
            Show(1, 12, 4, "INVCODE", -1, HorizontalAlignment.Left);
            Show(1, 18, 28, "INVCODE_DESCR", -1, HorizontalAlignment.Left);
            Show(1, 54, 2, "SEIRA", -1, HorizontalAlignment.Left);
            Show(1, 63, 8, "INVNO", 0, HorizontalAlignment.Right);

            commentsButton = Button(1, 75, 3, string.Empty, false, commentsButtonHandler);
            commentsButton.TabStop = false;
            commentsButton.SetIcon(axiogrTxnRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);

            PopupMenuButton(1, 79, 12, "Επιλογές");

            Show(3, 12, 10, "ACNTNO");
            Show(4, 12, 35, "COMPANY");
            Show(5, 12, 10, "INVDTE");
            Show(6, 12, 35, "REFERENCE");

            grid = Grid(8, 1, 16, 100, "Lines", gridColumns, database.AxiogrLines);
            // No edit handlers are attached here, and the grid cannot change lines.
            grid.ReadOnly = true;

            Show(25, 85, 15, "INVAMT", 2, HorizontalAlignment.Right);
        }
    }
}

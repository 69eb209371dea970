/*
 * Entry form for economic transactions, where the user picks a transaction type (cash code),
 * series, number, account and date, and the account's details are copied into the transaction.
 * Field handlers validate each input and may rewrite the typed text to a canonical value.
 * ecoTxnRec is the record being edited, originalEcoTxnRec is a copy of what was loaded, and
 * acntRec and cashCodeRec hold the account and type that were looked up. Inserts, updates and
 * deletes each run inside one database transaction, and an update deletes the loaded original and
 * then inserts the edited version.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using EvriRio;
using Em.Artabl;
using Em.Artabl.Records;
using Em.Strategies;

namespace Em
{
  public class EcoTransactionForm : StatefulModelForm
  {
    private EmDatabase database;
    private EcoTransactionRec ecoTxnRec;
    /// <summary>
    /// Copy of the record as loaded, kept so that updates and deletes reverse what was originally
    /// posted rather than the on-screen edits.
    /// </summary>
    private EcoTransactionRec originalEcoTxnRec;
    /// <summary>
    /// Transaction type chosen in the cash-code field; it becomes null when a lookup finds nothing,
    /// which numberHandler checks for.
    /// </summary>
    private Em.Artabl.Records.EconomicTxnArtablRec cashCodeRec;
    private AccountRec acntRec;
    /// <summary>
    /// Exists only after onDoRecordGets or onDoRecordShows has run, so other methods check it for
    /// null before setting its icon.
    /// </summary>
    private QuarofenButton commentsButton;

    public EcoTransactionForm(EmDatabase database)
      : base()
    {
      this.database = database;
      this.Caption = "Οικονομικές Κινήσεις";

      this.requireF10forReads = true;
      this.validateReadsCancelation = true;
      // The layout is drawn before the records exist; this works because onDrawScreen only places
      // labels and lines.
      this.onDrawScreen();

      this.ecoTxnRec = database.EcoTxns.Create() as EcoTransactionRec;
      this.originalEcoTxnRec = database.EcoTxns.Create() as EcoTransactionRec;
      this.cashCodeRec = database.Artabl.EcoTxnTypes.Create() as EconomicTxnArtablRec;
      this.acntRec = database.Accounts.Create() as AccountRec;

      // onClearRec uses all four records created above, so it has to run after them.
      this.onClearRec();
    }

    /// <summary>
    /// Exposes the edited record, not the original copy, as the form's model.
    /// </summary>
    public override IModel IModel
    {
      get { return this.ecoTxnRec; }
    }

#region field handlers
    /// <summary>
    /// Empty input is rejected. A successful lookup replaces the typed text with the type's code,
    /// fills its description, and sets the series to the type's suggested series but at least 1, so
    /// a suggestion of 0 gives 1 and 3 gives 3. A failed lookup leaves cashCodeRec null.
    /// </summary>
    bool cashCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
    {
      if (text.Length == 0)
        return false;

      this.cashCodeRec = this.database.Artabl.EcoTxnTypes.UserLookup(text, this) as EconomicTxnArtablRec;

      if (this.cashCodeRec == null)
        return false;

      text = this.cashCodeRec.PaCode;
      this.ecoTxnRec["CASHDESC"] = this.cashCodeRec.PaDescr;
      this.ecoTxnRec.InvSeira = Math.Max(this.cashCodeRec.SuggestedSeries, 1);

      // Check for associated account
      AccountRec associatedAcnt = EmLogic.FindPossibleAccount(this.database, QuarofenStr.SubStr(this.cashCodeRec.PaPar01, 6, 30));
      // When a slice of PaPar01 matches an account, that account's details are copied in as if it
      // had been typed in the account field.
      if (associatedAcnt != null)
      {
        this.acntRec = associatedAcnt;
        this.acntRecToEcoTxnRec();
      }

      return true;
    }

    /// <summary>
    /// A blank series becomes 1 and is accepted; otherwise only 1 to 15 passes, so 0 or 16 is
    /// rejected. While inserting or convert-editing, a valid series also fetches the next number
    /// for that type and series and overwrites InvNo.
    /// </summary>
    bool seiraHandler(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
    {
      if (text.Length == 0)
      {
        text = "1";
        return true;
      }

      int value = Cv.ToInteger(text);
      if (value < 1 || value > 15)
        return false;

      if (this.state == ModelFormState.Inserting || this.state == ModelFormState.ConvertEditing)
      {
        this.ecoTxnRec.InvNo = EmLogic.GetNextInvoiceNum(this.database, Pin.EcoTxnTypes, this.cashCodeRec, value);
      }

      return true;
    }

    /// <summary>
    /// Accepts input only while inserting. Without a two-character InvCode and a chosen type it
    /// shows a message but still returns true. A zero number, or one already used in this type and
    /// series, is rejected. Any number above 1 that differs from the next expected number needs
    /// confirmation: with 42 expected, typing 40 asks, while typing 1 skips the check.
    /// </summary>
    bool numberHandler(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
    {
      // Insert only
      if (this.state != ModelFormState.Inserting)
        return false;

      if (this.ecoTxnRec.InvCode.Length != 2 || this.cashCodeRec == null)
      {
        Quest.Inform("Πρέπει πρώτα να συμπληρώσετε κωδικό παραστατικού.", this);
        return true;
      }

      int value = Cv.ToInteger(text);
      if (value == 0)
        return false;

      // Check for existing invoice with the same number
      if (EmLogic.InvoiceExists(this.database, Pin.EcoTxnTypes, this.cashCodeRec, this.ecoTxnRec.InvSeira, value))
      {
        Quest.Inform("Το παραστατικό με αυτόν τον αριθμό υπάρχει ήδη.", this);
        return false;
      }

      if (value > 1)
      {
        int expected = EmLogic.GetNextInvoiceNum(this.database, Pin.EcoTxnTypes, this.cashCodeRec, this.ecoTxnRec.InvSeira);
        if (value != expected && !Quest.Confirm("Ο αριθμός θα έπρεπε να είναι " + expected.ToString() + "\r\n\r\nΕίστε σίγουρος;", this))
          return false;
      }

      return true;
    }

    /// <summary>
    /// Blank input clears the account and blanks its copied fields in the transaction. Otherwise
    /// the account is searched by ACNTNO: a failed search rejects, a blocked account is cleared and
    /// rejected, and a found one is copied in and the text is replaced by its account number.
    /// </summary>
    bool acntNoHandler(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
    {
      if (text.Length == 0)
      {
        this.acntRec.Clear();
        this.acntRecToEcoTxnRec();
        return true;
      }

      PrimaryKey pk = SearchStrategy.SearchingFor(this.acntRec.Table, "ACNTNO", text, this);
      if (pk == null)
        return false;

      this.acntRec.LoadRec(pk);

      if (QuarofenStr.Yes(this.acntRec.Blocked))
      {
        Quest.Inform("Ο λογαριασμός είναι μπλοκαρισμένος", this);
        this.acntRec.Clear();
        return false;
      }

      this.acntRecToEcoTxnRec();
      text = this.acntRec.AccountNo;

      return true;
    }

    /// <summary>
    /// Same flow as acntNoHandler, but it searches by COMPANY and writes the company name back into
    /// the text.
    /// </summary>
    bool acntCompanyHandler(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
    {
      if (text.Length == 0)
      {
        this.acntRec.Clear();
        this.acntRecToEcoTxnRec();
        return true;
      }

      PrimaryKey pk = SearchStrategy.SearchingFor(this.acntRec.Table, "COMPANY", text, this);
      if (pk == null)
        return false;

      this.acntRec.LoadRec(pk);

      if (QuarofenStr.Yes(this.acntRec.Blocked))
      {
        Quest.Inform("Ο λογαριασμός είναι μπλοκαρισμένος", this);
        this.acntRec.Clear();
        return false;
      }

      this.acntRecToEcoTxnRec();
      text = this.acntRec.Company;

      return true;
    }

    bool acntAfmHandler(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
    {
      if (text.Length == 0)
        return true;

      PrimaryKey pk = SearchStrategy.SearchingFor(this.acntRec.Table, "AFM", text, this);
      if (pk == null)
        return false;

      this.acntRec.LoadRec(pk);

      if (QuarofenStr.Yes(this.acntRec.Blocked))
      {
        Quest.Inform("Ο λογαριασμός είναι μπλοκαρισμένος", this);
        this.acntRec.Clear();
        return false;
      }

      this.acntRecToEcoTxnRec();
      text = this.acntRec.Afm;

      return true;
    }

    /// <summary>
    /// Rejects blank or unparsable text (which parses to DateTime.MinValue), dates after the
    /// licence expiry, and dates outside the database's year. The future and past warnings appear
    /// only when the date differs from the one already stored, and they do not reject the input;
    /// accepted text is rewritten in the standard format.
    /// </summary>
    bool dateHandler(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
    {
      if (text.Length == 0)
        return false;

      DateTime tdt = Cv.ToDateTime(text);
      if (tdt == DateTime.MinValue)
        return false;

      if (tdt > this.database.Environment.License.Expires)
      {
        Quest.Inform("Η Άδεια Χρήσης επιτρέπει εγγραφές έως τις " + Cv.ToString(this.database.Environment.License.Expires), this);
        return false;
      }

      if (!this.database.Year.Contains(tdt))
      {
        Quest.Inform("Ημερομηνία εκτός χρήσης", this);
        return false;
      }

      if (tdt.Date != this.ecoTxnRec.InvDate.Date)
      {
        if (tdt.Date > DateTime.Today)
          Quest.Inform("Προσοχή! Μελλοντική ημερομηνία", this);
        else if (tdt.Date < DateTime.Today)
          Quest.Inform("Προσοχή! Η ημερομηνία έχει παρέλθει", this);
      }

      text = Cv.ToString(tdt);

      return true;
    }
#endregion

    /// <summary>
    /// Copies the account's number, company, tax id, address and contact fields into the
    /// transaction; onClearRec also calls it with a cleared acntRec to reset them. Notes pop up
    /// only when the ShowComments flag is on and the notes are not blank.
    /// </summary>
    private void acntRecToEcoTxnRec()
    {
      this.ecoTxnRec.AccountNo = this.acntRec.AccountNo;
      this.ecoTxnRec.Company = this.acntRec.Company;
      this.ecoTxnRec["CUST-AFM"] = this.acntRec.Afm;
      this.ecoTxnRec["CUST-ADDRESS1"] = this.acntRec.Address1;
      this.ecoTxnRec["CUST-ADDRESS2"] = this.acntRec.Address2;
      this.ecoTxnRec["CUST-CITY"] = this.acntRec.City;
      this.ecoTxnRec["CUST-ZIP"] = this.acntRec.Zip;
      this.ecoTxnRec["CUST-CONTACT1"] = this.acntRec.Contact1;
      this.ecoTxnRec["CUST-CONTACT2"] = this.acntRec.Contact2;
      this.ecoTxnRec["CUST-TITLE"] = this.acntRec.Title;
      this.ecoTxnRec["CUST-PHONE1"] = this.acntRec.Phone1;
      this.ecoTxnRec["CUST-PHONE2"] = this.acntRec.Phone2;
      this.ecoTxnRec["CUST-FAX"] = this.acntRec.Fax;

      // Show comments, if any
      if (this.database.Environment.Flags.IsOn(EmFlags.ShowComments) && this.acntRec.Notes.Trim().Length > 0)
        Quest.Inform(this.acntRec.Notes, this, "Σχόλιο λογαριασμού");
    }

    private bool isAccountSelected()
    {
      if (this.ecoTxnRec.AccountNo.Length == 0)
      {
        Quest.Inform("Πρέπει να ορίσετε λογαριασμό", this);
        return false;
      }
      return true;
    }

    /// <summary>
    /// F7, Alt+S and F5 always act, while Ctrl+P prints only a saved record (Editing or Showing).
    /// Returning true consumes the key; any other key goes to the base form.
    /// </summary>
    protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
    {
      bool isSaved = (this.state == ModelFormState.Editing || this.state == ModelFormState.Showing);

      if (keyData == Keys.F7)
      {
        this.showAccount();
        return true;
      }
      else if (isSaved && keyData == (Keys.Control | Keys.P))
      {
        this.print();
        return true;
      }
      else if (keyData == (Keys.Alt | Keys.S))
      {
        this.showSxolia();
        return true;
      }
      else if (keyData == Keys.F5)
      {
        this.showExtra();
        return true;
      }

      return base.ProcessCmdKey(ref msg, keyData);
    }

#region commandHandlers
    void commentsButtonHandler(QuarofenButton sender, System.Windows.Forms.Form ownerForm)
    {
      this.showSxolia();
    }

    /// <summary>
    /// Notes are editable only in Inserting, Editing or ConvertEditing; in any other state the memo
    /// opens read-only. Cancelling leaves the notes unchanged, and on OK the button icon shows
    /// whether notes now exist.
    /// </summary>
    void showSxolia()
    {
      string caption = "Σχόλια - " + this.ecoTxnRec.GetCaption();
      string content = this.ecoTxnRec.Notes;
      bool readOnly = (this.state != ModelFormState.Inserting && this.state != ModelFormState.Editing && this.state != ModelFormState.ConvertEditing);
      bool ok = Quest.MemoEdit(caption, ref content, this, readOnly);
      // Update rec
      if (!ok)
        return;

      this.ecoTxnRec.Notes = content;
      if (this.commentsButton != null)
        this.commentsButton.SetIcon(this.ecoTxnRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
    }

    /// <summary>
    /// Print is disabled for unsaved records, matching the Ctrl+P rule in ProcessCmdKey.
    /// </summary>
    protected override void getPopupMenuItems(System.Windows.Forms.Menu.MenuItemCollection items)
    {
      MenuItem mnuAccount = new MenuItem("Εμφάνιση λογαριασμού\tF7", delegate(object o, EventArgs e){ this.showAccount();});
      MenuItem mnuSxolia  = new MenuItem("Σχόλια\tAlt+S", delegate(object o, EventArgs e){ this.showSxolia();});
      MenuItem mnuPrint   = new MenuItem("Εκτύπωση\tCtrl+P", delegate(object o, EventArgs e){ this.print();});

      bool isSaved = (this.state == ModelFormState.Editing || this.state == ModelFormState.Showing);

      mnuPrint.Enabled = isSaved;

      items.Add("Επιπλέον στοιχεία\tF5", delegate(object o, EventArgs e){ this.showExtra(); });
      items.Add(mnuSxolia);
      items.Add("-");
      items.Add(mnuAccount);
      items.Add("-");
      items.Add(mnuPrint);
    }

    /// <summary>
    /// Does nothing when no account is set; otherwise it opens the accounts form on that account
    /// number as a modal dialog.
    /// </summary>
    void showAccount()
    {
      if (this.ecoTxnRec.AccountNo.Length == 0)
        return;

      AccountsForm form = new AccountsForm(this.database);
      form.PresentationMode(new PrimaryKey("ACNTNO", this.ecoTxnRec.AccountNo));
      form.ShowDialog(this);
    }

    /// <summary>
    /// Custom fields are added read-only unless the form is inserting or editing. Binding the
    /// pop-up to ecoTxnRec lets edits go straight into the current record.
    /// </summary>
    void showExtra()
    {
      QuarofenForm form = new QuarofenForm();
      form.SetSize(10, 100);
      form.Text = "Επιπλέον Στοιχεία - " + this.ecoTxnRec.GetCaption();

      bool isEditMode = this.state == ModelFormState.Inserting || this.state == ModelFormState.ConvertEditing || this.state == ModelFormState.Editing;
      CustomFieldsStrategy.AddCustomFieldsToForm(this.database, CustomFieldDomain.EcoTxns, form, !isEditMode, 1, 1, 15, 60, 75, 4, 2, 2);

      form.Bind(this.ecoTxnRec);
      form.ShowDialog(this);
    }

    /// <summary>
    /// Asks first, using the reprint question when PrnFlag is above zero. A print that throws shows
    /// its message and returns before MarkAsPrinted, so the record is marked only after a print
    /// that did not throw.
    /// </summary>
    void print()
    {
      if (!Quest.Confirm((this.ecoTxnRec.PrnFlag > 0) ? "Το παραστατικό έχει εκτυπωθεί ήδη\r\nΝα εκτυπωθεί πάλι;" : "Να εκτυπωθεί το παραστατικό;", this))
        return;

      // Print
      try
      { 
        this.ecoTxnRec.Print(false);
      }
      catch (Exception exc)
      {
        Quest.Inform(exc.Message, this, "Εκτύπωση");
        return;
      }

      // Mark as printed
      this.ecoTxnRec.MarkAsPrinted();
    }
#endregion

#region transaction logic
    /// <summary>
    /// Resets both the edited and the original copy, sets series 1 and today's date as defaults,
    /// and blanks the account fields.
    /// </summary>
    protected override void onClearRec()
    {
      this.ecoTxnRec.Clear();
      this.originalEcoTxnRec.Clear();

      this.ecoTxnRec.InvSeira = 1;
      this.ecoTxnRec["CASHDESC"] = String.Empty;
      this.ecoTxnRec.InvDate = System.DateTime.Today;

      this.acntRec.Clear();
      this.acntRecToEcoTxnRec();

      if (this.commentsButton != null)
        this.commentsButton.SetIcon(ButtonIcon.Pencil);
    }

    /// <summary>
    /// Loads the transaction and a second copy from the same key, then rebuilds the type
    /// description from InvCode and refreshes the account details. A key that is not found throws
    /// and stops the load.
    /// </summary>
    protected override void onLoadRec(PrimaryKey idValues)
    {
      // Load form guts
      if (!this.ecoTxnRec.LoadRec(idValues))
        throw new Exception("Το παραστατικό δεν βρέθηκε!");

      // Keep a copy of the original -- to be used during updates and deletes
      this.originalEcoTxnRec.LoadRec(idValues);

      // Load child references
      this.ecoTxnRec["CASHDESC"] = this.database.Artabl.EcoTxnTypes.GetDescription(this.ecoTxnRec.InvCode);
      // Reassigns the field from the loader's result; when the account is missing a message is
      // shown and an empty account record takes its place without copying into the transaction.
      this.acntRec = database.Accounts.LoadRec(this.ecoTxnRec.AccountNo);
      if (this.acntRec == null)
      {
        Quest.Inform("Ο λογαριασμός \"" + this.ecoTxnRec.AccountNo + "\" δεν βρέθηκε", this);
        this.acntRec = database.Accounts.Create() as AccountRec;
      }
      else
        this.acntRecToEcoTxnRec();

      if (this.commentsButton != null)
        this.commentsButton.SetIcon(this.ecoTxnRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
    }

    /// <summary>
    /// A missing account throws before any transaction starts.
    /// </summary>
    protected override void onInsertRec()
    {
      if (this.ecoTxnRec.AccountNo.Length == 0)
        throw new Exception("Πρέπει να ορίσετε λογαριασμό");

      // Allocation and insert transaction
      this.database.Driver.BeginTransaction();

      try
      {
        // Verify that allocated number is still available
        while (EmLogic.InvoiceExists(this.database, Pin.EcoTxnTypes, this.cashCodeRec, this.ecoTxnRec.InvSeira, this.ecoTxnRec.InvNo))
          ++this.ecoTxnRec.InvNo;
        // The loop above skips taken numbers; for example, if 42 and 43 exist the record gets 44.
        // The number found is stored as the last used for this type and series inside the same
        // transaction.
        EmLogic.SetLastInvoiceNum(this.database, Pin.EcoTxnTypes, this.cashCodeRec, this.ecoTxnRec.InvSeira, this.ecoTxnRec.InvNo);

        // Insert, post and bridge record run in this order inside the transaction, so a failure in
        // any of them rolls back all of them, the number allocation included.
        this.ecoTxnRec.Insert();
        this.ecoTxnRec.Post(true);
        this.ecoTxnRec.PostToBridge(BridgeChangeType.Inserted);

        this.database.Driver.CommitTransaction();
      }
      catch (Exception exc)
      {
        // Undoes everything since BeginTransaction, then rethrows so the caller sees the failure.
        this.database.Driver.RollbackTransaction();
        throw exc;
      }
 
      // Print
      try
      {
        // Printing happens only after the commit, so a print failure just informs the user and the
        // saved record stays.
        if (this.database.Environment.Flags.IsOn(EmFlags.DirectPrint) && this.ecoTxnRec.Print(true))
          this.ecoTxnRec.MarkAsPrinted();
      }
      catch (Exception exc)
      {
        Quest.Inform("Η εγγραφή καταχωρήθηκε, αλλά παρουσιάστηκε σφάλμα κατά την εκτύπωση:\r\n" + exc.Message, this);
      }
    }
    /// <summary>
    /// Relies on onLoadRec having filled originalEcoTxnRec. The original is deleted and posted with
    /// false before the edited version is inserted and posted with true, and both halves share one
    /// transaction, so a failure leaves the original in place.
    /// </summary>
    protected override void onUpdateRec()
    {
      this.database.Driver.BeginTransaction();

      try
      {
        if (this.originalEcoTxnRec == null)
          throw new Exception("Το αυθεντικό παραστατικό δεν βρέθηκε!");

        // Delete original to revert balances
        this.originalEcoTxnRec.Delete();
        this.originalEcoTxnRec.Post(false);

        // Insert new version
        this.ecoTxnRec.Insert();
        this.ecoTxnRec.Post(true);
        this.ecoTxnRec.PostToBridge(BridgeChangeType.Updated);

        this.database.Driver.CommitTransaction();
      }
      catch (Exception exc)
      {
        this.database.Driver.RollbackTransaction();
        throw exc;
      }
    }

    /// <summary>
    /// Removes the loaded original rather than the edited copy, so unsaved on-screen edits do not
    /// change what is deleted; the delete, its posting and the bridge record share one transaction.
    /// </summary>
    protected override void onDeleteRec()
    {
      this.database.Driver.BeginTransaction();

      try
      {
        if (this.originalEcoTxnRec == null)
          throw new Exception("Το αυθεντικό παραστατικό δεν βρέθηκε!");

        this.originalEcoTxnRec.Delete();
        this.originalEcoTxnRec.Post(false);
        this.originalEcoTxnRec.PostToBridge(BridgeChangeType.Deleted);

        this.database.Driver.CommitTransaction();
      }
      catch (Exception exc)
      {
        this.database.Driver.RollbackTransaction();
        throw exc;
      }
    }
#endregion

    /// <summary>
    /// Draws an 11-row, 92-column layout with labels at column 1; the fields placed in
    /// onDoRecordGets and onDoRecordShows start at column 13.
    /// </summary>
    protected override void onDrawScreen()
    {
      this.SetSize(11, 92);
      this.Say(1, 1, "Παραστατικό");

      this.Say(1, 50, "Σειρά");
      this.Say(1, 60, "Α/Α");
      this.Line(2, 1, 92);

      this.Say(3, 1, "Λογ/σμός");
      this.Say(4, 1, "Περιγραφή");
      this.Line(5, 1, 92);

      this.Say(6, 1, "Ημερομηνία");
      this.Say(7, 1, "Αιτιολογία");

      this.Say(8, 1, "Ποσό");
    }

    /// <summary>
    /// Cash code, series and number are editable only while inserting, so an existing document
    /// keeps its type, series and number. Note that ctbNumber is bound to SEIRA and ctbSeira to
    /// NUMBER.
    /// </summary>
    protected override void onDoRecordGets(ModelFormState state)
    {
      QuarofenTextBox ctbCashCode = this.Get(1, 13, 4, "CASHCODE", new QuarofenTextBoxValidateHandler(cashCodeHandler));
      this.Show(1, 19, 28, "CASHDESC");
      QuarofenTextBox ctbNumber = this.Get(1, 55, 2, "SEIRA", new QuarofenTextBoxValidateHandler(seiraHandler));
      QuarofenTextBox ctbSeira = this.Get(1, 64, 8, "NUMBER", new QuarofenTextBoxValidateHandler(numberHandler));
      // The button is recreated on each call and the field is replaced, so later icon updates
      // reach the current button.
      commentsButton = this.Button(1, 76, 3, String.Empty, false, new QuarofenButtonClickHandler(this.commentsButtonHandler));
      commentsButton.TabStop = false;
      commentsButton.SetIcon(this.ecoTxnRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);

      this.PopupMenuButton(1, 80, 12, "Επιλογές");

      ctbCashCode.AllowEdit = (state == ModelFormState.Inserting);
      ctbNumber.AllowEdit = (state == ModelFormState.Inserting);
      ctbSeira.AllowEdit = (state == ModelFormState.Inserting);

      this.Get (3, 13, 10, 	"ACNTNO", 		   new QuarofenTextBoxValidateHandler(acntNoHandler));
      this.Get (4, 13, 35, 	"COMPANY", 		   new QuarofenTextBoxValidateHandler(acntCompanyHandler));

      this.Get (6, 13, 10, 	"CASHDATE", 	   new QuarofenTextBoxValidateHandler(dateHandler));
      this.Get (7, 13, 35, 	"REFERENCE");
      // AMOUNT has no validation handler and is shown with 2 decimals.
      this.Get (8, 13, 12, 	"AMOUNT", 		2);
    }

    /// <summary>
    /// Read-only counterpart of onDoRecordGets at the same positions; SEIRA and NUMBER are shown
    /// with 0 decimals and AMOUNT with 2.
    /// </summary>
    protected override void onDoRecordShows()
    {
      this.Show(1, 13, 4, 	"CASHCODE");
      this.Show(1, 19, 28, 	"CASHDESC");
      this.Show(1, 55, 2, 	"SEIRA", 0);
      this.Show(1, 64, 8, 	"NUMBER", 0);
      commentsButton = this.Button(1, 76, 3, String.Empty, false, new QuarofenButtonClickHandler(this.commentsButtonHandler));
      commentsButton.TabStop = false;
      commentsButton.SetIcon(this.ecoTxnRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);

      this.PopupMenuButton(1, 80, 12, "Επιλογές");

      this.Show (3, 13, 10, 	"ACNTNO");
      this.Show (4, 13, 35, 	"COMPANY");

      this.Show (6, 13, 10, 	"CASHDATE");
      this.Show (7, 13, 35, 	"REFERENCE");
      this.Show (8, 13, 12, 	"AMOUNT", 		2);
    }
  }
}

/*
 * A data-entry form that shows, adds, edits and deletes one record from database.Syggentrotikes,
 * holding it in a single syggRec that every hook and validator shares. The constructor draws the
 * prompts, creates the record and clears it. The overridden StatefulModelForm hooks then load and
 * save it, and lay out fields for either editing or display. Field validators check typed values
 * against invoice types, accounts, the year and a company limit, and write what they find back
 * into syggRec. Each save or delete runs in its own driver transaction, and F7 opens the chosen
 * account.
 */
using System;
using System.Windows.Forms;
using EvriRio;


namespace Gl {

public class SyggEntriesForm : StatefulModelForm {

    private GlDatabase database;
    /// <summary>
    /// The one record instance for the form's whole life. IModel exposes it, the validators write
    /// into it, and each on*Rec hook works on it in place.
    /// </summary>
    private SyggRec syggRec;

    public SyggEntriesForm(GlDatabase database) {
        this.database = database;
        this.database = database;
        Caption = "Εγγραφές συγκεντρωτικών";
		// The screen is drawn first. The record is then created before onClearRec runs, because
		// onClearRec calls syggRec.Clear().
		onDrawScreen ();
        syggRec = (SyggRec) database.Syggentrotikes.Create();
        onClearRec();
    }

    //---------------------------------------------------
    // Validation methods
    //---------------------------------------------------
    private bool invCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
        string extraWhere = "";
        // Looks up the typed text among the invoice types. A null result rejects the field and
        // leaves the record unchanged.
        GltablRec rec = (GltablRec) database.Gltabl.SyggInvoiceTypes.UserLookup (text, extraWhere, this);
        if (rec == null) {
            return false;
        }
        text = rec.PaCode;
        // Saves both the code and its description, so the INVCODE-DESC field shown beside the code
        // reflects the lookup.
        syggRec["INVCODE"] = rec.PaCode;
        syggRec["INVCODE-DESC"] = rec.PaDescr;
        return true;
    }

    private bool invNoHandler(EvriRio.QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm) {
        // The invoice number is validated only while adding a record; in other states the handler
        // returns false. Once a type is chosen, it is accepted only when non-empty.
        if (state == ModelFormState.Inserting) {
            // While inserting with no invoice type set yet, the user is told to fill it in first
            // and the number is accepted as typed.
            if (syggRec.InvCode.Length == 0) {
                Quest.Inform("Πρέπει πρώτα να συμπληρώσετε κωδικό παραστατικού.", this);
                return true;
            }
            return text.Length > 0;
        }
        return false;
    }

    private bool acntCodeHandler(EvriRio.QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm) {
        // An empty account code is accepted without a search, and the record's account fields are
        // left as they were.
        if (text.Length == 0) {
            return true;
        }
        text = GlLogic.ReformatAccount(text);
        // Limits matches to accounts whose glstat is N, in Latin or Greek letters of either case,
        // and whose ltype is 1 or 3.
        const string extraQuery = "(glstat = 'N' OR glstat = 'n' OR glstat = 'Ν' OR glstat = 'ν') AND (ltype = '1' OR ltype = '3')";
        PrimaryKey id = SearchStrategy.SearchingFor(database.Accounts, "GLACNT", text, extraQuery, true, this);
        if (id == null) {
            return false;
        }
        AccountRec rec = (AccountRec) database.Accounts.LoadRec(id);
        // Copies both code and description into the record, which lets acntDescHandler skip its
        // own search later.
        syggRec.AccountCode = rec.Account;
        syggRec.AccountDescription = rec.Description;
        text = rec.Account;
        return true;
    }

    private bool acntDescHandler(EvriRio.QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm) {
        // A code already set by acntCodeHandler makes the description field accept whatever text
        // it holds.
        if (syggRec.AccountCode.Length > 0) {
            // do not look for desc, because account code is OK
            return true;
        }
        if (text.Length == 0) {
            return true;
        }
        const string extraQuery = "(glstat = 'N' OR glstat = 'n' OR glstat = 'Ν' OR glstat = 'ν') AND (ltype = '1' OR ltype = '3')";
        // Searches the same filtered accounts by description. The field text becomes the stored
        // description of the match.
        PrimaryKey id = SearchStrategy.SearchingFor(database.Accounts, "GLDESC", text, extraQuery, this);
        if (id == null) {
            return false;
        }
        AccountRec rec = (AccountRec) database.Accounts.LoadRec(id);
        syggRec.AccountCode = rec.Account;
        syggRec.AccountDescription = rec.Description;
        text = rec.Description;
        return true;
    }

    private bool dateHandler(EvriRio.QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm) {
        DateTime forDate = Cv.ToDateTime(text);
        // Cv.ToDateTime returning DateTime.MinValue is taken to mean the text is not a usable
        // date.
        if (forDate == DateTime.MinValue) {
            return false;
        }
        if (!database.Year.Contains(forDate)) {
            Quest.Inform("Ημερομηνία εκτός χρήσης", this);
            return false;
        }
        // A valid date also becomes the environment's working date, so this change reaches
        // anything else that reads database.Environment.
        database.Environment.WorkingDate = forDate;
        text = Cv.ToString(forDate);
        return true;
    }

    private bool amountHandler(EvriRio.QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm) {
        decimal amount = Cv.ToDecimal(text);
        // This is a notice only, and the field is always accepted. With a limit of 3000, an amount
        // of 1500 shows the notice, while 0 or 5000 does not.
        if (amount != 0m && amount < database.CompanySettings.KepyoLimit) {
            Quest.Inform("Το όριο ΚΕΠΥΟ στα στοιχεία της εταιρίας είναι " + Cv.ToString(database.CompanySettings.KepyoLimit,2), this);
        }
        return true;
    }

    //---------------------------------------------------
    // IModel property
    //---------------------------------------------------
    public override IModel IModel {
        get {
            return (syggRec);
        }
    }

    //---------------------------------------------------
    //  Process form KeyDown events (do not use onKeyDown method, because it doesn't work with editboxes)
    //---------------------------------------------------
    protected override bool ProcessCmdKey(ref Message msg,Keys keyData) {
        // F7 opens the account only in the inserting, showing and editing states. Any other key or
        // state falls through to the base handler.
        if (((state == ModelFormState.Inserting) || (state == ModelFormState.Showing) || (state == ModelFormState.Editing)) && (keyData == Keys.F7)) {
            showAccount();
            return true;
        }
        return base.ProcessCmdKey(ref msg, keyData);
    }

    private void showAccount() {
        string acntCode = syggRec.AccountCode;
        // With no account code in the record there is nothing to open.
        if (acntCode.Length == 0) {
            return;
        }
        AccountForm dbForm = new AccountForm(database);
        // Builds a GLACNT key from the current code and opens the account form read-only as a
        // modal dialog owned by this form.
        PrimaryKey id = new PrimaryKey("GLACNT", (object) acntCode);
        dbForm.PresentationMode(id);
        dbForm.ShowDialog(this);
    }

    //---------------------------------------------------
    // Record methods
    //---------------------------------------------------
    protected override void onClearRec() {
        syggRec.Clear();
        // The description is reset by hand after Clear, so the display of the invoice type's
        // description starts empty.
        syggRec["INVCODE-DESC"] = string.Empty;
    }
	
    protected override void onLoadRec(PrimaryKey idValues) {
        syggRec.LoadRec(idValues);
		// The invoice type description is looked up again from the loaded InvCode.
		syggRec["INVCODE-DESC"] = database.Gltabl.SyggInvoiceTypes.GetDescription(syggRec.InvCode);
    }

    protected override void onInsertRec() {
        // If the write fails, the transaction is rolled back before the exception is passed on to
        // the caller.
        database.Driver.BeginTransaction();
        try {
            syggRec.Insert();
            database.Driver.CommitTransaction();
        } catch (Exception ex) {
            database.Driver.RollbackTransaction();
            throw ex;
        }  
    }

    protected override void onUpdateRec() {
        database.Driver.BeginTransaction();
        try {
            syggRec.Update();
            database.Driver.CommitTransaction();
        } catch (Exception ex) {
            database.Driver.RollbackTransaction();
            throw ex;
        }   
    }

    protected override void onDeleteRec() {
        database.Driver.BeginTransaction();
        try {
            syggRec.Delete();
            database.Driver.CommitTransaction();
        } catch (Exception ex) {
            database.Driver.RollbackTransaction();
            throw ex;
        }   
    }

    //---------------------------------------------------
    // Draw screen
    //---------------------------------------------------
    protected override void onDrawScreen() {

        // Size the screen
        SetSize(8,80);

        // Draw the prompts
        Say(1, 1, "Παρ/κό");
        Say(1, 52, "Αριθμός");
        Line(2, 1, 80);
        Say(3, 1, "Λογαριασμός");
        Say(4, 1, "Περιγραφή");
        Say(5, 1, "Ημ/νία");
        Say(6, 1, "Ποσό");
    }

    protected override void onDoRecordGets(ModelFormState state) {
        QuarofenTextBox invCodeBox, invNoBox;
        // Get takes row, column, width, field name and validator. Invoice code and number can be
        // edited only while inserting.
        invCodeBox = Get(1, 14,  2, "INVCODE", invCodeHandler);
        Show(1, 18, 30, "INVCODE-DESC", alignment: HorizontalAlignment.Left);
        invNoBox   = Get(1, 60, 12, "INVNO", invNoHandler);
        invCodeBox.AllowEdit = (state == ModelFormState.Inserting);
        invNoBox.AllowEdit = (state == ModelFormState.Inserting);
        // The account code is placed before the description, so acntDescHandler normally sees the
        // code already filled.
        Get(3, 14, 15, "ACNTCODE", acntCodeHandler);
        Get(4, 14, 35, "ACNTDESC", acntDescHandler);
        Get(5, 14, 10, "INVDATE", dateHandler);
        Get(6, 14, 12, "VALUE", decimalDigits: 2, alignment: HorizontalAlignment.Left, validator: amountHandler);
    }

    protected override void onDoRecordShows() {
        // Read-only layout at the same positions as the edit fields. Here VALUE is right-aligned,
        // while its edit box is left-aligned.
        Show(1, 14,  2, "INVCODE", alignment: HorizontalAlignment.Left);
        Show(1, 18, 30, "INVCODE-DESC", alignment: HorizontalAlignment.Left);
        Show(1, 60, 12, "INVNO", alignment: HorizontalAlignment.Left);
        Show(3, 14, 15, "ACNTCODE", alignment: HorizontalAlignment.Left);
        Show(4, 14, 35, "ACNTDESC", alignment: HorizontalAlignment.Left);
        Show(5, 14, 10, "INVDATE", alignment: HorizontalAlignment.Left);
        Show(6, 14, 12, "VALUE", decimalDigits: 2, alignment: HorizontalAlignment.Right);
    } 
}
}

/*
 * Runs a Windows Forms screen for creating, viewing, editing, deleting and printing one warranty
 * record, kept in the single WarrantyRec held by the form. The constructor draws the labels and
 * then creates and clears the record. The base StatefulModelForm then calls onDoRecordGets for
 * editable fields or onDoRecordShows for read-only ones, and the on*Rec overrides for clearing,
 * loading, inserting, updating and deleting. Field validators look up items, serial numbers,
 * customers and purchase or sale invoices, and copy the matching values into the shared record.
 * Key presses and the popup menu open related records, the notes editor, custom fields or
 * printing.
 */
namespace Em {
    using System;
    using System.Windows.Forms;
    using EvriRio;

    /// <summary>
    /// The base class drives the screen state through this.state, which every handler below reads
    /// to decide whether the form is in an editable mode.
    /// </summary>
    public class WarrantiesForm : StatefulModelForm {
        /// <summary>
        /// Database handle passed in by the caller; used for every lookup, transaction and
        /// related-record form.
        /// </summary>
        private EmDatabase database;

        /// <summary>
        /// The one record the form edits; it is created once in the constructor, returned by
        /// IModel, and reused for every clear, load, insert, update and delete.
        /// </summary>
        private WarrantyRec warrantyRec;

        /// <summary>
        /// Set each time onDoRecordGets or onDoRecordShows builds the screen, so it is null before
        /// the first build; every use checks for null first.
        /// </summary>
        private QuarofenButton commentsButton;

        /// <summary>
        /// Labels are drawn before the record exists, and onClearRec runs while commentsButton is
        /// still null, so the icon update there is skipped on this first call.
        /// </summary>
        public WarrantiesForm( EmDatabase database ) : base() {
            this.database = database;

            Caption = "Εγγυήσεις";
            onDrawScreen();

            // The cast assumes database.Warranties.Create() returns a WarrantyRec.
            warrantyRec = ( WarrantyRec ) database.Warranties.Create();
            onClearRec();

            // default menu button selection = GO (!EDIT)
            this.defaultMenuSelection = 1;
        }

        #region Data validation and lookup handlers

        /// <summary>
        /// Each validator follows the same contract: return false to reject the typed text, true to
        /// accept it, and optionally replace text through the ref parameter with the canonical
        /// value. This one runs a lookup only while inserting. In any other state it accepts the
        /// text unchanged.
        /// </summary>
        private bool itemNoHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm ) {
            if ( this.state == ModelFormState.Inserting ) {
                if ( text.Length == 0 ) {
                    return true;  // try to leave blank
                }

                // A null result means no item was chosen, so the field is rejected and focus stays
                // on it.
                PrimaryKey idValues = SearchStrategy.SearchingFor( database.Items, "ITEM", text, this );
                if ( idValues == null ) {
                    return false;
                }

                ItemRec itemRec = ( ItemRec ) database.Items.LoadRec( idValues );
                if ( itemRec == null ) {           // DISASTER !!! That should never happen.
                    Quest.Inform( "Δεν βρέθηκε το είδος", this );
                    return false;
                }

                // Replacing text with the stored code normalises whatever partial value was typed.
                // Copying the description as well keeps the DESCRIP field in step with the chosen
                // item.
                text = itemRec.Item;
                warrantyRec.Item = itemRec.Item;
                warrantyRec.Descrip = itemRec.Descrip;

                return true;
            }

            // "It got past reception..."
            return true;
        }

        /// <summary>
        /// Lets the user pick an item by its description instead of its code, but only while
        /// inserting.
        /// </summary>
        private bool itemDescripHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm ) {
            if ( this.state == ModelFormState.Inserting ) {
                // If ITEM was specified and DESCRIP changed, do not flip
                if ( warrantyRec.Item.Length > 0 ) {
                    return true;
                }

                // Unlike itemNoHandler, there is no early return for empty text here, so an empty
                // description still goes through SearchingFor.
                PrimaryKey idValues = SearchStrategy.SearchingFor( database.Items, "DESCRIP", text, this );
                if ( idValues == null ) {
                    return false;
                }

                ItemRec itemRec = ( ItemRec ) database.Items.LoadRec( idValues );
                if ( itemRec == null ) {           // DISASTER !!! That should never happen.
                    Quest.Inform( "Δεν βρέθηκε το είδος", this );
                    return false;
                }

                // Both fields are written to the record, and text is set last so the description
                // box shows the stored description.
                warrantyRec.Item = itemRec.Item;
                warrantyRec.Descrip = itemRec.Descrip;
                text = itemRec.Descrip;

                return true;
            }

            // "It got past reception..."
            return true;
        }

        /// <summary>
        /// Picks a serial number from ItemSerialNums while inserting. When an item is already set,
        /// the search is narrowed to that item's serials.
        /// </summary>
        private bool itemSnHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm ) {
            if ( this.state == ModelFormState.Inserting ) {
                string whereClause = "";

                if ( warrantyRec.Item.Length > 0 ) {
                    // FormatString from the driver quotes the item code for the SQL condition.
                    // When no item is set, the empty clause leaves the search unrestricted.
                    whereClause = "ITEM = " + database.Driver.FormatString( warrantyRec.Item );
                }

                PrimaryKey idValues = SearchStrategy.SearchingFor( database.ItemSerialNums, "SN", text, whereClause, this );
                if ( idValues == null ) {
                    return false;
                }

                // The accepted text is taken from the SN column of the selected key, not from what
                // was typed.
                text = Cv.ToString( idValues[ "SN" ] );

                // Check if warranty record already there
                if ( database.Warranties.RecExists( warrantyRec.Item, text ) ) {
                    // Rejects a serial that already has a warranty for the same item. onInsertRec
                    // repeats this check inside a transaction.
                    Quest.Inform( "Υπάρχει ήδη εγγραφή εγγύησης για το είδος και το S/N", this );
                    return false;
                }

                return true;
            }

            // "It got past reception..."
            return true;
        }

        /// <summary>
        /// Round-trips the typed text through Cv date conversion so it is stored in one date
        /// format. It always accepts, in every state.
        /// </summary>
        private bool dateHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm ) {
            DateTime dt = Cv.ToDateTime( text );
            text = Cv.ToString( dt );
            return true;
        }

        /// <summary>
        /// Finds a customer by number and copies its details into the record. An empty entry
        /// accepts and blanks all eight customer fields, so clearing the number also clears the
        /// address and phones.
        /// </summary>
        private bool custNoHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm ) {
            if ( text.Length == 0 ) {
                custRecToWarrantyRec( null );
                return true;
            }

            // Unlike the item handlers, this lookup uses ownerForm as the owner window and is not
            // limited to the inserting state.
            PrimaryKey idValues = SearchStrategy.SearchingFor( database.Customers, "CUSTNO", text, ownerForm );
            if ( idValues == null ) {
                return false;
            }

            CustomerRec custRec;
            custRec = ( CustomerRec ) database.Customers.LoadRec( idValues );

            custRecToWarrantyRec( custRec );
            text = custRec.CustNo;

            return true;
        }

        /// <summary>
        /// Lets the user choose a customer by company name when no customer number is set yet.
        /// </summary>
        private bool custCompanyHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm ) {
            // If CUSTNO was specified and CUST_COMPANY changed, do not flip
            if ( warrantyRec.CustNo.Length > 0 ) {
                return true;
            }

            // An empty company is accepted without clearing any other customer field.
            if ( text.Length == 0 ) {
                return true;
            }

            PrimaryKey idValues = SearchStrategy.SearchingFor( database.Customers, "COMPANY", text, ownerForm );
            if ( idValues == null ) {
                return false;
            }

            CustomerRec custRec;
            custRec = ( CustomerRec ) database.Customers.LoadRec( idValues );

            custRecToWarrantyRec( custRec );
            text = custRec.Company;

            return true;
        }

        /// <summary>
        /// Uses the generic UserLookupValidate
        /// </summary>
        private bool purchInvCodeHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm ) {
            // The description column name tells UserLookupValidate where to put the looked-up
            // description in boundObj.
            return database.Artabl.PurchTypes.UserLookupValidate( ref text, boundObj, "PURCH_INVCODE_DESCR", true, ownerForm );
        }

        /// <summary>
        /// Accepts an empty value or "0" unchanged; any other entry is converted to an integer and
        /// clamped into 1..15. For example, 20 becomes 15 and 7 stays 7.
        /// </summary>
        private bool purchSeiraHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm ) {
            if ( text.Length == 0 || text == "0" ) {
                return true;  // leave empty
            }

            int seira = Cv.ToInteger( text );
            seira = Math.Max( 1, Math.Min( 15, seira ) );
            text = seira.ToString();

            return true;
        }

        /// <summary>
        /// Picks a purchase invoice by number, limited to the already chosen invoice code when
        /// there is one. Empty or "0" leaves the field as it is.
        /// </summary>
        private bool purchInvNoHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm ) {
            if ( text.Length == 0 || text == "0" ) {
                return true;  // leave empty
            }

            string whereClause = "";
            if ( warrantyRec.PurchInvcode.Length > 0 ) {
                whereClause = "INVCODE = " + database.Driver.FormatString( warrantyRec.PurchInvcode );
            }

            PrimaryKey idValues = SearchStrategy.SearchingFor( database.Purchases, "INVNO", text, whereClause, ownerForm );
            if ( idValues == null ) {
                return false;
            }

            // A key was chosen but no row loaded, so the user is told and the field is rejected.
            PurchRec purchRec = ( PurchRec ) database.Purchases.LoadRec( idValues );
            if ( purchRec == null ) {
                Quest.Inform( "Δεν βρέθηκε η εγγραφή", ownerForm );
                return false;
            }

            // Copies the invoice code, series, number and date from the purchase, so an invoice
            // chosen without a code also fills in the code. The description is refreshed from the
            // code so PURCH_INVCODE_DESCR matches it.
            warrantyRec.PurchInvcode = purchRec.InvCode;
            warrantyRec[ "PURCH_INVCODE_DESCR" ] = database.Artabl.PurchTypes.GetDescription( warrantyRec.PurchInvcode );
            warrantyRec.PurchSeira = purchRec.InvSeira;
            warrantyRec.PurchInvNo = purchRec.InvNo;
            warrantyRec.PurchInvDate = purchRec.InvDate;

            text = purchRec.InvNo.ToString();

            return true;
        }

        private bool saleInvCodeHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm ) {
            return database.Artabl.SaleTypes.UserLookupValidate( ref text, boundObj, "SALE_INVCODE_DESCR", true, ownerForm );
        }

        /// <summary>
        /// Applies the same 1..15 clamp as purchSeiraHandler, for the sale series.
        /// </summary>
        private bool saleSeiraHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm ) {
            if ( text.Length == 0 || text == "0" ) {
                return true;  // leave empty
            }

            int seira = Cv.ToInteger( text );
            seira = Math.Max( 1, Math.Min( 15, seira ) );
            text = seira.ToString();

            return true;
        }

        /// <summary>
        /// Picks a sale invoice by number, limited by the chosen invoice code and by the chosen
        /// customer when either is set.
        /// </summary>
        private bool saleInvNoHandler( QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm ) {
            if ( text.Length == 0 || text == "0" ) {
                return true;  // leave empty
            }

            string whereClause = "";
            if ( warrantyRec.SaleInvcode.Length > 0 ) {
                whereClause = "INVCODE = " + database.Driver.FormatString( warrantyRec.SaleInvcode );
            }

            // The two conditions are joined with AND. With both set, the clause reads "INVCODE =
            // <code> AND CUSTNO = <customer>"; with only the customer set, it is just the CUSTNO
            // condition.
            if ( warrantyRec.CustNo.Length > 0 ) {
                if ( whereClause.Length > 0 ) {
                    whereClause += " AND ";
                }
                whereClause += "CUSTNO = " + database.Driver.FormatString( warrantyRec.CustNo );
            }

            PrimaryKey idValues = SearchStrategy.SearchingFor( database.Sales, "INVNO", text, whereClause, ownerForm );
            if ( idValues == null ) {
                return false;
            }

            SaleRec saleRec = ( SaleRec ) database.Sales.LoadRec( idValues );
            if ( saleRec == null ) {
                Quest.Inform( "Δεν βρέθηκε η εγγραφή", ownerForm );
                return false;
            }

            // Copies code, description, series, number and date from the sale, in the same way as
            // the purchase handler.
            warrantyRec.SaleInvcode = saleRec.InvCode;
            warrantyRec[ "SALE_INVCODE_DESCR" ] = database.Artabl.SaleTypes.GetDescription( warrantyRec.SaleInvcode );
            warrantyRec.SaleSeira = saleRec.InvSeira;
            warrantyRec.SaleInvNo = saleRec.InvNo;
            warrantyRec.SaleInvDate = saleRec.InvDate;

            text = saleRec.InvNo.ToString();

            // When no customer was entered yet, the customer is taken from the sale itself and all
            // customer fields are filled from it.
            if ( warrantyRec.CustNo.Length == 0 ) {
                CustomerRec custRec = database.Customers.LoadRec( saleRec.CustNo );
                custRecToWarrantyRec( custRec );
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Exposes the warranty record as the form's model.
        /// </summary>
        public override IModel IModel {
            get { return warrantyRec; }
        }

        /// <summary>
        /// F7, Shift+F7 and Ctrl+P act only while inserting or editing; Alt+S and F5 act in any
        /// state. Returning true consumes the key; other keys go to the base form.
        /// </summary>
        protected override bool ProcessCmdKey( ref Message msg, Keys keyData ) {
            bool inEditState = this.state == ModelFormState.Inserting || this.state == ModelFormState.Editing;

            if ( inEditState && keyData == ( Keys.F7 ) ) {
                showItem();
                return true;
            }
            else if ( inEditState && keyData == ( Keys.F7 | Keys.Shift ) ) {
                showCustomer();
                return true;
            }
            else if ( inEditState && keyData == ( Keys.P | Keys.Control ) ) {
                print();
                return true;
            }
            else if ( keyData == ( Keys.S | Keys.Alt ) ) {
                showSxolia();
                return true;
            }
            else if ( keyData == ( Keys.F5 ) ) {
                showExtra();
                return true;
            }

            return base.ProcessCmdKey( ref msg, keyData );
        }

        /// <summary>
        /// With null, blanks all eight customer fields; otherwise copies the same eight fields from
        /// the customer. Both custNoHandler and the sale lookup use it.
        /// </summary>
        private void custRecToWarrantyRec( CustomerRec custRec ) {
            if ( custRec == null ) {
                warrantyRec.CustNo = string.Empty;
                warrantyRec.CustCompany = string.Empty;
                warrantyRec.CustAddress1 = string.Empty;
                warrantyRec.CustAddress2 = string.Empty;
                warrantyRec.CustCity = string.Empty;
                warrantyRec.CustZip = string.Empty;
                warrantyRec.CustPhone1 = string.Empty;
                warrantyRec.CustPhone2 = string.Empty;
            }
            else {
                warrantyRec.CustNo = custRec.CustNo;
                warrantyRec.CustCompany = custRec.Company;
                warrantyRec.CustAddress1 = custRec.Address1;
                warrantyRec.CustAddress2 = custRec.Address2;
                warrantyRec.CustCity = custRec.City;
                warrantyRec.CustZip = custRec.Zip;
                warrantyRec.CustPhone1 = custRec.Phone1;
                warrantyRec.CustPhone2 = custRec.Phone2;
            }
        }

        /// <summary>
        /// Builds a modal form for the warranty custom fields. It binds that form to the same
        /// warrantyRec, so values typed there go into the record being edited. The fields are
        /// read-only unless the main form is inserting or editing.
        /// </summary>
        private void showExtra(){
            QuarofenForm extraDataForm = new QuarofenForm();
            extraDataForm.SetSize( 10, 100 );
            extraDataForm.Text = "Επιπλέον Στοιχεία - " + warrantyRec.GetCaption();

            bool stateIsEditable = state == ModelFormState.Inserting || state == ModelFormState.Editing;
            Em.Strategies.CustomFieldsStrategy.AddCustomFieldsToForm(
                database, CustomFieldDomain.Warranties, extraDataForm,
                !stateIsEditable, 1, 1, 15, 60, 75, 4, 2, 2 );

            extraDataForm.Bind( warrantyRec );
            extraDataForm.ShowDialog( this );
        }

        /// <summary>
        /// Does nothing when no item is set. Otherwise it opens an ItemForm in presentation mode on
        /// the item code.
        /// </summary>
        private void showItem() {
            if ( warrantyRec.Item.Length == 0 ) {
                return;
            }
            // Create an ItemForm in PresentationMode
            ItemForm itemForm = new ItemForm( database );
            PrimaryKey idValues = new PrimaryKey( "ITEM", warrantyRec.Item );
            itemForm.PresentationMode( idValues );
            itemForm.ShowDialog( this );
        }

        /// <summary>
        /// Does nothing when no customer number is set. Otherwise it opens a PersonForm in
        /// presentation mode on the customer number.
        /// </summary>
        private void showCustomer() {
            if ( warrantyRec.CustNo.Length == 0 ) {
                return;
            }

            // Create a PersonForm in PresentationMode
            PersonForm personForm = new PersonForm( true, database );
            PrimaryKey idValues = new PrimaryKey( "CUSTNO", warrantyRec.CustNo );
            personForm.PresentationMode( idValues );
            personForm.ShowDialog( this );
        }

        /// <summary>
        /// DateTime.MinValue stands for no purchase linked, so nothing is shown. Invoices are
        /// opened from the database of the year of the invoice date, not from the current database.
        /// </summary>
        private void showPurchase() {
            if ( warrantyRec.PurchInvDate == DateTime.MinValue ) {
                return;
            }

            // Find the year
            Year year = new Year( warrantyRec.PurchInvDate );
            // A separate EmDatabase is built for that year from the current environment and
            // company id.
            EmDatabase yearDbase = new EmDatabase( database.Environment, database.Company.Id, year );
            if ( !yearDbase.DatabaseExists() ) {
                Quest.Inform( "Δεν βρέθηκε το έτος " + year.ToString(), this );
                return;
            }
            // Create a YearDbase
            try {
                // CloseDatabase in the finally block runs on every path after the existence check,
                // including when OpenDatabase itself throws.
                yearDbase.OpenDatabase( false );
                // The purchase is keyed by invoice code, series and number, all read from the
                // warranty record.
                PrimaryKey idValues = new PrimaryKey();
                idValues[ "INVCODE" ] = warrantyRec.PurchInvcode;
                idValues[ "SEIRA" ] = warrantyRec.PurchSeira;
                idValues[ "INVNO" ] = warrantyRec.PurchInvNo;
                PurchForm purchForm = new PurchForm( yearDbase );
                purchForm.PresentationMode( idValues );
                purchForm.ShowDialog( this );
            }
            catch ( Exception x ) {
                // Errors are shown to the user instead of being passed on, so the warranty form
                // stays open.
                Quest.Inform( "Παρουσιάστηκε σφάλμα:\r\n" + x.Message, this );
            }
            finally {
                yearDbase.CloseDatabase();
            }
        }

        /// <summary>
        /// Same steps as showPurchase, using the sale date, code, series and number and opening a
        /// SaleForm.
        /// </summary>
        private void showSale() {
            if ( warrantyRec.SaleInvDate == DateTime.MinValue ) {
                return;
            }

            // Find the year
            Year year = new Year( warrantyRec.SaleInvDate );
            EmDatabase yearDbase = new EmDatabase( database.Environment, database.Company.Id, year );
            if ( !yearDbase.DatabaseExists() ) {
                Quest.Inform( "Δεν βρέθηκε το έτος " + year.ToString(), this );
                return;
            }
            // Create a YearDbase
            try {
                yearDbase.OpenDatabase( false );
                PrimaryKey idValues = new PrimaryKey();
                idValues[ "INVCODE" ] = warrantyRec.SaleInvcode;
                idValues[ "SEIRA" ] = warrantyRec.SaleSeira;
                idValues[ "INVNO" ] = warrantyRec.SaleInvNo;
                SaleForm saleForm = new SaleForm( yearDbase );
                saleForm.PresentationMode( idValues );
                saleForm.ShowDialog( this );
            }
            catch ( Exception x ) {
                Quest.Inform( "Παρουσιάστηκε σφάλμα:\r\n" + x.Message, this );
            }
            finally {
                yearDbase.CloseDatabase();
            }
        }

        /// <summary>
        /// Click handler for the notes button; shares its logic with Alt+S and the popup menu.
        /// </summary>
        private void commentsButtonHandler( QuarofenButton sender, Form ownerForm ) {
            showSxolia();
        }

        /// <summary>
        /// Opens the notes editor, read-only unless inserting or editing. Notes are written back
        /// only when MemoEdit returns true, and the button icon then shows whether notes exist.
        /// </summary>
        private void showSxolia() {
            string title = "Σχόλια - " + warrantyRec.Descrip + " " + warrantyRec.SerialNum;
            string memoText = warrantyRec.Notes;
            bool readOnly = ( ( this.state != ModelFormState.Inserting )
                && ( this.state != ModelFormState.Editing ) );
            bool rc = Quest.MemoEdit( title, ref memoText,
                this, readOnly );
            if ( !rc ) {
                return;
            }

            warrantyRec.Notes = memoText;
            if ( commentsButton != null ) {
                commentsButton.SetIcon( warrantyRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil );
            }
        }

        /// <summary>
        /// The text after the tab only displays the shortcut; ProcessCmdKey handles the keys. Menu
        /// entries call the methods directly, without the edit-state check that ProcessCmdKey
        /// applies to F7, Shift+F7 and Ctrl+P.
        /// </summary>
        protected override void getPopupMenuItems( Menu.MenuItemCollection items ) {
            items.Add( "Επιπλέον στοιχεία\tF5", delegate( object o, EventArgs a ) { showExtra(); } );
            items.Add( "Σχόλια\tAlt+S", delegate( object o, EventArgs a ) { showSxolia(); } );

            items.Add( "-" );

            items.Add( "Εμφάνιση είδους\tF7", delegate( object o, EventArgs a ) { showItem(); } );
            items.Add( "Εμφάνιση πελάτη\tShift+F7", delegate( object o, EventArgs a ) { showCustomer(); } );
            items.Add( "Εμφάνιση αγοράς", delegate( object o, EventArgs a ) { showPurchase(); } );
            items.Add( "Εμφάνιση πώλησης", delegate( object o, EventArgs a ) { showSale(); } );

            items.Add( "-" );

            items.Add( "Εκύπωση\tCtrl+P", delegate( object o, EventArgs a ) { print(); } );
        }

        /// <summary>
        /// Asks for confirmation first, then prints the record, showing any exception as a message.
        /// </summary>
        private void print() {
            if ( !Quest.Confirm( "Να εκτυπωθεί η εγγύηση;", this ) ) {
                return;
            }
            try {
                warrantyRec.Print( false );
            }
            catch ( Exception x ) {
                Quest.Inform( "Παρουσιάστηκε σφάλμα:\r\n" + x.Message, this );
            }
        }

        /// <summary>
        /// The two description fields are set explicitly along with Clear(), and the notes icon
        /// goes back to the empty pencil when the button exists.
        /// </summary>
        protected override void onClearRec() {
            warrantyRec.Clear();
            warrantyRec[ "PURCH_INVCODE_DESCR" ] = string.Empty;
            warrantyRec[ "SALE_INVCODE_DESCR" ] = string.Empty;
            if ( commentsButton != null ) {
                commentsButton.SetIcon( ButtonIcon.Pencil );
            }
        }

        /// <summary>
        /// Descriptions are looked up again from the loaded invoice codes. The notes icon is
        /// updated to match the loaded notes.
        /// </summary>
        protected override void onLoadRec( PrimaryKey idValues ) {
            warrantyRec.LoadRec( idValues );
            warrantyRec[ "PURCH_INVCODE_DESCR" ] = database.Artabl.PurchTypes.GetDescription( warrantyRec.PurchInvcode );
            warrantyRec[ "SALE_INVCODE_DESCR" ] = database.Artabl.SaleTypes.GetDescription( warrantyRec.SaleInvcode );
            if ( commentsButton != null ) {
                commentsButton.SetIcon( warrantyRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil );
            }
        }

        /// <summary>
        /// The duplicate check runs inside the same transaction as the insert. A duplicate item and
        /// serial pair throws, which rolls back and passes the error to the caller.
        /// </summary>
        protected override void onInsertRec() {
            try {
                warrantyRec.Table.Database.Driver.BeginTransaction();
                if ( database.Warranties.RecExists( warrantyRec.Item, warrantyRec.SerialNum ) ) {
                    throw new Exception( "Υπάρχει ήδη εγγύηση για το συγκεκριμένο Serial Num" );
                }
                warrantyRec.Insert();
                warrantyRec.Table.Database.Driver.CommitTransaction();
            }
            catch ( Exception x ) {
                warrantyRec.Table.Database.Driver.RollbackTransaction();
                throw x;
            }
        }

        /// <summary>
        /// The transaction begins before the try, so rollback runs only when Update or Commit
        /// fails. The exception is then rethrown to the caller.
        /// </summary>
        protected override void onUpdateRec() {
            database.Driver.BeginTransaction();
            try {
                warrantyRec.Update();
                database.Driver.CommitTransaction();
            }
            catch ( Exception x ) {
                database.Driver.RollbackTransaction();
                throw x;
            }
        }

        /// <summary>
        /// Same transaction pattern as onUpdateRec, around Delete.
        /// </summary>
        protected override void onDeleteRec() {
            database.Driver.BeginTransaction();
            try {
                warrantyRec.Delete();
                database.Driver.CommitTransaction();
            }
            catch ( Exception x ) {
                database.Driver.RollbackTransaction();
                throw x;
            }
        }

        /// <summary>
        /// Draws the fixed labels on a 14-row by 90-column grid. The positions match the fields
        /// placed by onDoRecordGets and onDoRecordShows; for example, the row 12 headings at
        /// columns 13, 19, 49, 53 and 63 sit above the invoice fields in rows 13 and 14.
        /// </summary>
        protected override void onDrawScreen() {
            // SetSize() must be called before Say()s
            SetSize( 14, 90 );

            Say( 1, 1, "Είδος" );
            Say( 2, 1, "Περιγραφή" );
            Say( 3, 1, "Serial Num" );

            Say( 2, 60, "Εναρξη" );
            Say( 3, 60, "Λήξη" );

            Line( 4, 1, 90 );
            Say( 5, 1, "Πελάτης" );
            Say( 6, 1, "Επωνυμία" );
            Say( 7, 1, "Διεύθυνση" );
            Say( 8, 1, "Περιοχή" );
            Say( 9, 1, "Πόλη" );
            Say( 10, 1, "Τ.Κ." );

            Say( 5, 60, "Τηλέφωνο 1" );
            Say( 6, 60, "Τηλέφωνο 2" );
            Line( 11, 1, 90 );
            Say( 12, 1, "Παραστατικό" );
            Say( 12, 13, "Κωδ" );
            Say( 12, 19, "Τίτλος" );
            Say( 12, 49, "Σρ" );
            Say( 12, 53, "Αριθμός" );
            Say( 12, 63, "Ημ/νία" );

            Say( 13, 1, "Αγοράς" );
            Say( 14, 1, "Πώλησης" );
        }

        /// <summary>
        /// Builds the editable fields for the given state, each bound to a record column by name
        /// and given its validator. A new comments button is created and stored on each call.
        /// </summary>
        protected override void onDoRecordGets( ModelFormState state ) {
            QuarofenTextBox itemGet = Get( 1, 13, 18, "ITEM", new QuarofenTextBoxValidateHandler( itemNoHandler ) );

            // TabStop is turned off so tabbing through the fields skips the button.
            commentsButton = Button( 1, 33, 3, string.Empty, false, new QuarofenButtonClickHandler( commentsButtonHandler ) );
            commentsButton.TabStop = false;
            commentsButton.SetIcon( warrantyRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil );

            PopupMenuButton( 1, 37, 12, "Επιλογές" );

            QuarofenTextBox descripGet = Get( 2, 13, 35, "DESCRIP", new QuarofenTextBoxValidateHandler( itemDescripHandler ) );
            QuarofenTextBox snGet = Get( 3, 13, 18, "SN", new QuarofenTextBoxValidateHandler( itemSnHandler ) );

            // EDIT only on ADD (all of them: ITEM, DESCRIP, SN)
            itemGet.AllowEdit = ( state == ModelFormState.Inserting );
            descripGet.AllowEdit = ( state == ModelFormState.Inserting );
            snGet.AllowEdit = ( state == ModelFormState.Inserting );

            Get( 2, 75, 10, "START", new QuarofenTextBoxValidateHandler( dateHandler ) );
            Get( 3, 75, 10, "END", new QuarofenTextBoxValidateHandler( dateHandler ) );

            Get( 5, 13, 10, "CUSTNO", new QuarofenTextBoxValidateHandler( custNoHandler ) );
            Get( 6, 13, 30, "CUST_COMPANY", new QuarofenTextBoxValidateHandler( custCompanyHandler ) );
            // The address, city, zip and phone fields have no validator, so they can be typed
            // freely after a customer lookup has filled them.
            Get( 7, 13, 30, "CUST_ADDRESS1", -1, HorizontalAlignment.Left, null );
            Get( 8, 13, 30, "CUST_ADDRESS2", -1, HorizontalAlignment.Left, null );
            Get( 9, 13, 20, "CUST_CITY", -1, HorizontalAlignment.Left, null );
            Get( 10, 13, 5, "CUST_ZIP", -1, HorizontalAlignment.Left, null );

            Get( 5, 75, 15, "CUST_PHONE1", -1, HorizontalAlignment.Left, null );
            Get( 6, 75, 15, "CUST_PHONE2", -1, HorizontalAlignment.Left, null );

            Get( 13, 13, 4, "PURCH_INVCODE", new QuarofenTextBoxValidateHandler( purchInvCodeHandler ) );
            // The invoice code descriptions and dates are display-only; they change only through
            // the code and invoice number validators.
            Show( 13, 19, 28, "PURCH_INVCODE_DESCR", -1, HorizontalAlignment.Left );
            Get( 13, 49, 2, "PURCH_SEIRA", 0, HorizontalAlignment.Right, new QuarofenTextBoxValidateHandler( purchSeiraHandler ) );
            Get( 13, 53, 8, "PURCH_INVNO", 0, HorizontalAlignment.Right, new QuarofenTextBoxValidateHandler( purchInvNoHandler ) );
            Show( 13, 63, 10, "PURCH_INVDTE", -1, HorizontalAlignment.Left );

            Get( 14, 13, 4, "SALE_INVCODE", new QuarofenTextBoxValidateHandler( saleInvCodeHandler ) );
            Show( 14, 19, 28, "SALE_INVCODE_DESCR", -1, HorizontalAlignment.Left );
            Get( 14, 49, 2, "SALE_SEIRA", 0, HorizontalAlignment.Right, new QuarofenTextBoxValidateHandler( saleSeiraHandler ) );
            Get( 14, 53, 8, "SALE_INVNO", 0, HorizontalAlignment.Right, new QuarofenTextBoxValidateHandler( saleInvNoHandler ) );
            Show( 14, 63, 10, "SALE_INVDTE", -1, HorizontalAlignment.Left );
        }

        /// <summary>
        /// Read-only version of the same layout, using the same positions and widths. The comments
        /// button and options menu stay available, so notes and related records can still be
        /// viewed.
        /// </summary>
        protected override void onDoRecordShows() {
            Show( 1, 13, 18, "ITEM", -1, HorizontalAlignment.Left );

            commentsButton = Button( 1, 33, 3, string.Empty, false, new QuarofenButtonClickHandler( commentsButtonHandler ) );
            commentsButton.TabStop = false;
            commentsButton.SetIcon( warrantyRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil );

            PopupMenuButton( 1, 37, 12, "Επιλογές" );

            Show( 2, 13, 35, "DESCRIP", -1, HorizontalAlignment.Left );
            Show( 3, 13, 18, "SN", -1, HorizontalAlignment.Left );
            Show( 2, 75, 10, "START", -1, HorizontalAlignment.Left );
            Show( 3, 75, 10, "END", -1, HorizontalAlignment.Left );

            Show( 5, 13, 10, "CUSTNO", -1, HorizontalAlignment.Left );
            Show( 6, 13, 30, "CUST_COMPANY", -1, HorizontalAlignment.Left );
            Show( 7, 13, 30, "CUST_ADDRESS1", -1, HorizontalAlignment.Left );
            Show( 8, 13, 30, "CUST_ADDRESS2", -1, HorizontalAlignment.Left );
            Show( 9, 13, 20, "CUST_CITY", -1, HorizontalAlignment.Left );
            Show( 10, 13, 5, "CUST_ZIP", -1, HorizontalAlignment.Left );

            Show( 5, 75, 15, "CUST_PHONE1", -1, HorizontalAlignment.Left );
            Show( 6, 75, 15, "CUST_PHONE2", -1, HorizontalAlignment.Left );

            Show( 13, 13, 4, "PURCH_INVCODE", -1, HorizontalAlignment.Left );
            Show( 13, 19, 28, "PURCH_INVCODE_DESCR", -1, HorizontalAlignment.Left );
            Show( 13, 49, 2, "PURCH_SEIRA", 0, HorizontalAlignment.Right );
            Show( 13, 53, 8, "PURCH_INVNO", 0, HorizontalAlignment.Right );
            Show( 13, 63, 10, "PURCH_INVDTE", -1, HorizontalAlignment.Left );

            Show( 14, 13, 4, "SALE_INVCODE", -1, HorizontalAlignment.Left );
            Show( 14, 19, 28, "SALE_INVCODE_DESCR", -1, HorizontalAlignment.Left );
            Show( 14, 49, 2, "SALE_SEIRA", 0, HorizontalAlignment.Right );
            Show( 14, 53, 8, "SALE_INVNO", 0, HorizontalAlignment.Right );
            Show( 14, 63, 10, "SALE_INVDTE", -1, HorizontalAlignment.Left );
        }
    }
}

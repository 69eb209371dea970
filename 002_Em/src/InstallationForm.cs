/*
 * A Windows Forms screen that edits one installation: a header bound to a single InstallationRec
 * and a grid of its related "Lines" records. The constructor builds the grid columns, draws the
 * fixed labels, creates the record and clears it. The overridden hooks of StatefulModelForm lay
 * out editable or display-only controls by state, and they load, insert, update and delete the
 * header together with its lines. Field validation handlers run when a field is left; they may
 * reject the input, fill related fields and rewrite the typed text through the ref parameter.
 * Keyboard shortcuts and the popup menu both call the same action methods, which work on instRec
 * and on the grid's current row.
 */
using System;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Strategies;
using Em.Strategies;

namespace Em
{
    /// <summary>
    /// Binds every control to the one instRec instance. The grid and comments button are rebuilt
    /// each time the controls are laid out, so they are fields rather than locals.
    /// </summary>
    public class InstallationForm : StatefulModelForm
    {
        /// <summary>
        /// Supplies the tables, company settings, environment flags and lookup tables that every
        /// handler queries; it is set once in the constructor.
        /// </summary>
        private EmDatabase database;

        /// <summary>
        /// Created once in the constructor and reused for every record. onClearRec empties it,
        /// onLoadRec refills it, and the IModel property exposes this same object.
        /// </summary>
        private InstallationRec instRec;

        /// <summary>
        /// Assigned by onDoRecordGets or onDoRecordShows. The row actions read grid.CurrentRowNo,
        /// so they depend on one of those having run.
        /// </summary>
        private QuarofenGrid grid;
        /// <summary>
        /// Built once by prepareGridColumns and shared by both grid layouts, so the editable and
        /// display-only grids always show the same columns.
        /// </summary>
        private QuarofenGridColumnCollection gridColumns;

        /// <summary>
        /// Stays null until controls are laid out, which is why showSxolia, onClearRec and
        /// onLoadRec check it before setting its icon.
        /// </summary>
        private QuarofenButton commentsButton;

        /// <summary>
        /// Order matters here. The columns must exist before any grid is built, and instRec must be
        /// created before onClearRec runs, because onClearRec calls Clear and ClearLines on it.
        /// </summary>
        public InstallationForm(EmDatabase database)
        {
            this.database = database; 

            this.Caption = "Εγκαταστάσεις";

            this.requireF10forReads = true;
            this.validateReadsCancelation = true;

            prepareGridColumns();
            this.onDrawScreen();
            this.instRec = (InstallationRec)database.Installations.Create();
            this.onClearRec();
        }

        /// <summary>
        /// Adds six fixed columns, then up to two optional ones. Every fixed column gets a
        /// validator that may normalise the typed text. The PRICE column takes its decimal places
        /// from the company settings, in the same overload position where QTY passes 3.
        /// </summary>
        private void prepareGridColumns()
        {
            this.gridColumns = new QuarofenGridColumnCollection();

            this.gridColumns.Add(new QuarofenGridColumn("ITEM", "Κωδικός", 18,
                new QuarofenTextBoxValidateHandler(this.itemCodeValid)));
            this.gridColumns.Add(new QuarofenGridColumn("ITEM_DESCRIP", "Περιγραφή", 35,
                new QuarofenTextBoxValidateHandler(this.itemDescripValid)));
            this.gridColumns.Add(new QuarofenGridColumn("QTY", "Ποσότητα", 12, 3, HorizontalAlignment.Right,
                new QuarofenTextBoxValidateHandler(this.itemQtyValid)));
            this.gridColumns.Add(new QuarofenGridColumn("PRICE", "Τιμή", 12, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right,
                new QuarofenTextBoxValidateHandler(this.itemPriceValid)));

            this.gridColumns.Add(new QuarofenGridColumn("START", "Εναρξη", 10,
                new QuarofenTextBoxValidateHandler(this.itemDateValid)));
            this.gridColumns.Add(new QuarofenGridColumn("END", "Λήξη", 10,
                new QuarofenTextBoxValidateHandler(this.itemDateValid)));

            // The lot column appears only when the ShowLotColumns flag is on and the license also
            // has Special_ItemLots. With either missing, rows still carry LotId, but it has no
            // column of its own.
            if (database.Environment.Flags.IsOn(EmFlags.ShowLotColumns) &&
                database.Environment.License.Special_ItemLots)
            {
                this.gridColumns.Add(new QuarofenGridColumn("LOT_ID", "Αρ. Παρτίδας", 18,
                    new QuarofenTextBoxValidateHandler(this.itemLotValid)));
            }

            if (database.Environment.Flags.IsOn(EmFlags.ShowRefColumns))
            {
                // No validator is passed, so whatever is typed in this column is kept as entered.
                this.gridColumns.Add(new QuarofenGridColumn("REFERENCE", "Αναφορά", 30));
            }
        }

        /// <summary>
        /// The base form binds its controls through this property, so it returns the live instRec
        /// and not a copy.
        /// </summary>
        public override IModel IModel
        {
            get { return this.instRec; }
        }

        /// <summary>
        /// Copies the customer's identity, address, phones and Dromologio into the installation,
        /// then refreshes the computed DROM-DESCR from the Dromologia lookup. The handlers also
        /// pass it a freshly created CustomerRec, which blanks every customer field at once.
        /// </summary>
        private void custRecToInstallationRec(CustomerRec custRec)
        {
            this.instRec.CustNo = custRec.CustNo;
            this.instRec.CustCompany = custRec.Company;
            this.instRec.CustAddress1 = custRec.Address1;
            this.instRec.CustAddress2 = custRec.Address2;
            this.instRec.CustCity = custRec.City;
            this.instRec.CustZip = custRec.Zip;
            this.instRec.CustPhone1 = custRec.Phone1;
            this.instRec.CustPhone2 = custRec.Phone2;
            this.instRec.Dromologio = custRec.Dromologio;

            this.instRec["DROM-DESCR"] = this.database.Artabl.Dromologia.GetDescription(this.instRec.Dromologio);

            // The customer's notes pop up only when the ShowComments flag is on and the notes
            // contain something other than whitespace.
            if (this.database.Environment.Flags.IsOn(EmFlags.ShowComments) && custRec.Notes.Trim().Length > 0)
            {
                Quest.Inform(custRec.Notes, this, "Σχόλιο πελάτη");
            }
        }

        /// <summary>
        /// Fills one grid row from an item: code, description, and the price with both discounts
        /// from GetPersonPrice for the installation's current CustNo. The price found therefore
        /// depends on which customer is already on the header. QTY is reset to 1 on every item
        /// change.
        /// </summary>
        private void itemRecToInstallationItemRec(ItemRec itemRec, string dimColorCode, string dimSizeCode, string dim3dCode, IModel instItemLine)
        {
            instItemLine["ITEM"] = itemRec.Item;
            instItemLine["ITEM_DESCRIP"] = itemRec.Descrip;

            decimal price, disc, disc2;
            itemRec.GetPersonPrice(this.instRec.CustNo, true, out price, out disc, out disc2);

            instItemLine["PRICE"] = price;
            instItemLine["DISC"] = disc;
            instItemLine["DISC2"] = disc2;
            instItemLine["QTY"] = 1;

            if (this.database.Environment.Flags.IsOn(EmFlags.ShowComments) && itemRec.Notes.Trim().Length > 0)
            {
                Quest.Inform(itemRec.Notes, this, "Σχόλιο είδους");
            }
        }

        /// <summary>
        /// editState covers Editing, Inserting and ConvertEditing, while showState covers only
        /// Showing. Shift+F2, Alt+S, Ctrl+Alt+S and F5 are handled in any state, and their action
        /// methods decide for themselves what is allowed. Returning true consumes the key, and
        /// unmatched keys go to the base form.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool editState = (state == ModelFormState.Editing || state == ModelFormState.Inserting || state == ModelFormState.ConvertEditing);
            bool showState = (state == ModelFormState.Showing);

            if (keyData == (Keys.Shift | Keys.F2))
            {
                this.changeCode();
                return true;
            }

            if (keyData == (Keys.Alt | Keys.S))
            {
                this.showSxolia();
                return true;
            }
            if (keyData == (Keys.Control | Keys.Alt | Keys.S))
            {
                this.showLineSxolia();
                return true;
            }

            if ((editState || showState) && keyData == Keys.F7)
            {
                this.showEntity();
                return true;
            }

            if ((editState || showState) && keyData == (Keys.Shift | Keys.F7))
            {
                this.showPerson();
                return true;
            }            

            // Creating a lot writes LotId into the current row, so F8 responds only in the three
            // edit states.
            if ((editState) && keyData == Keys.F8)
            {
                this.newLot();
                return true;
            }

            if ((editState || showState) && keyData == (Keys.Shift | Keys.F8))
            {
                this.serialNumbers();
                return true;
            }

            if ((editState || showState) && keyData == (Keys.Control | Keys.P))
            {
                this.print();
                return true;
            }

            if (keyData == Keys.F5)
            {
                this.showExtra();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Validates INSTNO, which is editable only while inserting. Empty text is rejected. Text
        /// that differs from the current code is replaced by NextCodeStrategy's result for the
        /// INSTNO column. The result is then counted in the table, and an existing code is reported
        /// and rejected. In every other state the field is accepted unchanged.
        /// </summary>
        private bool instNoHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (this.state == ModelFormState.Inserting)
            {
                if (text.Length == 0)
                {
                    return false;
                }

                if (text != this.instRec.InstallationNo)
                {
                    NextCodeStrategy nextCodeStrategy = new NextCodeStrategy(this.instRec.Table, "INSTNO", text);
                    text = nextCodeStrategy.GetNextCode();
                }

                // FormatString turns the code into the driver's literal before it is put into the
                // filter expression.
                if (this.instRec.Table.Count("INSTNO = " + this.database.Driver.FormatString(text)) > 0)
                {
                    Quest.Inform("Ο κωδικός \"" + text + "\" υπάρχει ήδη", this);
                    return false;
                }

                return true;
            }

            // else

            return true;
        }

        /// <summary>
        /// Empty text clears every customer field and is accepted. Text equal to the current CustNo
        /// is accepted without a search, so the notes popup does not repeat. Otherwise the search
        /// may return null, which rejects the input. A blocked customer is reported and rejected
        /// with instRec left untouched. A found customer is copied in, and the field text becomes
        /// its real CustNo, which may differ from what was typed.
        /// </summary>
        private bool custNoHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (text.Length == 0)
            {
                CustomerRec custRec = (CustomerRec)this.database.Customers.Create();
                this.custRecToInstallationRec(custRec);
                return true;
            }
            
            if (text != this.instRec.CustNo)
            {
                PrimaryKey pKey = SearchStrategy.SearchingFor(this.database.Customers, "CUSTNO", text, this);
                if (pKey == null)
                {
                    return false;
                }

                CustomerRec custRec = (CustomerRec)this.database.Customers.LoadRec(pKey);

                if (QuarofenStr.Yes(custRec.Blocked))
                {
                    Quest.Inform("Ο πελάτης είναι μπλοκαρισμένος", this);
                    custRec.Clear();
                    return false;
                }

                this.custRecToInstallationRec(custRec);
                text = custRec.CustNo;
            }

            return true;
        }

        /// <summary>
        /// Works like custNoHandler but searches on COMPANY. Once a CustNo is set, any company text
        /// is accepted without a search, so the name can be edited freely for a chosen customer.
        /// Empty text still blanks all customer fields, CustNo included.
        /// </summary>
        private bool custCompanyHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (text.Length == 0)
            {
                CustomerRec custRec = (CustomerRec)this.database.Customers.Create();
                this.custRecToInstallationRec(custRec);
                return true;
            }

            if (this.instRec.CustNo.Length > 0)
            {
                return true;
            }

            if (text != this.instRec.CustCompany)
            {
                PrimaryKey pKey = SearchStrategy.SearchingFor(this.database.Customers, "COMPANY", text, this);
                if (pKey == null)
                {
                    return false;
                }

                CustomerRec custRec = (CustomerRec)this.database.Customers.LoadRec(pKey);

                if (QuarofenStr.Yes(custRec.Blocked))
                {
                    Quest.Inform("Ο πελάτης είναι μπλοκαρισμένος", this);
                    custRec.Clear();
                    return false;
                }

                this.custRecToInstallationRec(custRec);
                text = custRec.Company;
            }

            return true;
        }

        /// <summary>
        /// Validates the code against the InstallationCategories lookup and has it write the
        /// matching description into CATEGORY-DESCR. The technician, route and shipping handlers
        /// below follow the same pattern with their own tables.
        /// </summary>
        private bool categoryHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            return this.database.Artabl.InstallationCategories.UserLookupValidate(ref text, this.instRec, "CATEGORY-DESCR", true, ownerForm);
        }

        /// <summary>
        /// Round-trips the text through Cv, so the field shows the date in Cv's output format. It
        /// never rejects input; whatever Cv.ToDateTime yields is what gets displayed.
        /// </summary>
        private bool dateHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            DateTime dt = Cv.ToDateTime(text);
            text = Cv.ToString(dt);
            return true;
        }

        private bool technicianHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            return this.database.Artabl.Technicians.UserLookupValidate(ref text, this.instRec, "TECHNICIAN-DESCR", true, ownerForm);
        }

        private bool dromHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            return this.database.Artabl.Dromologia.UserLookupValidate(ref text, this.instRec, "DROM-DESCR", true, ownerForm);
        }

        private bool shipViaHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            return this.database.Artabl.ShippingMeans.UserLookupValidate(ref text, this.instRec, "SHIPVIA-DESCR", true, ownerForm);
        }

        /// <summary>
        /// boundObj is the row being edited. The popup search yields the item code and three
        /// dimension codes, and a false result means nothing was chosen. The item is then loaded,
        /// and a missing or blocked item is reported and rejected. Otherwise the row is filled and
        /// the cell text becomes the item's stored code.
        /// </summary>
        private bool itemCodeValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            InstallationItemRec instItemRec = (InstallationItemRec)boundObj;

            string item, dimColorCode, dimSizeCode, dim3dCode;
            item = dimColorCode = dimSizeCode = dim3dCode = string.Empty;
            ItemCodeSearchStrategy strategy = new ItemCodeSearchStrategy(this.database);           
            if (!strategy.SearchWithPopup(text, ref item,
                ref dimColorCode, ref dimSizeCode, ref dim3dCode, this))
            {
                return false;
            }

            ItemRec itemRec = (ItemRec)this.database.Items.LoadRec(item);
            if (itemRec == null)
            {
                Quest.Inform("Το είδος '" + item + "' δεν βρέθηκε", this);
                return false;
            }
           
            if (QuarofenStr.Yes(itemRec.Blocked))
            {
                Quest.Inform("Το είδος είναι μπλοκαρισμένο", this);
                return false;
            }

            this.itemRecToInstallationItemRec(itemRec, dimColorCode, dimSizeCode, dim3dCode, instItemRec);
            text = itemRec.Item;

            return true;
        }

        /// <summary>
        /// Accepts any description unchanged.
        /// </summary>
        private bool itemDescripValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            return true;
        }

        /// <summary>
        /// Parses the text, stores it on the row immediately and writes back Cv's formatting of the
        /// number, so the grid shows the value actually stored. It never rejects input.
        /// </summary>
        private bool itemQtyValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            InstallationItemRec instItemRec = (InstallationItemRec)boundObj;

            decimal qty = Cv.ToDecimal(text);
            instItemRec.Qty = qty;            
            text = Cv.ToString(qty);

            return true;
        }

        /// <summary>
        /// Same parse, store and reformat sequence as the quantity, applied to Price.
        /// </summary>
        private bool itemPriceValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {            
            InstallationItemRec instItemRec = (InstallationItemRec)boundObj;

            decimal price = Cv.ToDecimal(text);
            instItemRec.Price = price;
            text = Cv.ToString(price);

            return true;
        }

        /// <summary>
        /// Shared by the START and END columns; it normalises the date text exactly as dateHandler
        /// does for header dates.
        /// </summary>
        private bool itemDateValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            DateTime dt = Cv.ToDateTime(text);
            text = Cv.ToString(dt);
            return true;
        }

        /// <summary>
        /// An empty lot is allowed and means no lot. Otherwise the search covers only lots whose
        /// ITEM equals this row's item, so the row needs an item first. A null key rejects the
        /// input, and a found lot replaces the text with its stored LotId.
        /// </summary>
        private bool itemLotValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            InstallationItemRec instItemRec = (InstallationItemRec)boundObj;

            if (text.Length == 0)
            {
                return true;
            }

            string where = "ITEM = " + this.database.Driver.FormatString(instItemRec.Item);
            PrimaryKey pKey = SearchStrategy.SearchingFor(this.database.ItemLots, "LOT_ID", text, where, this);
            if (pKey == null)
            {
                return false;
            }

            ItemLotRec itemLotRec = (ItemLotRec)this.database.ItemLots.LoadRec(pKey);
            text = itemLotRec.LotId;

            return true;
        }

        private bool grid_AfterEdit(QuarofenGrid sender, object rowModel, QuarofenControlExitMode exitMode, Form ownerForm)
        {
            if (exitMode == QuarofenControlExitMode.Down) // ενα γραμμη κατω
            {
                sender.GoDown(1);
            }
            else if (exitMode == QuarofenControlExitMode.Up)
            {
                sender.GoUp(1);
            }
            else if (exitMode == QuarofenControlExitMode.Default)
            {
                this.advanceCell(sender, (IModel)rowModel);
            }

            return true;
        }

        /// <summary>
        /// Does nothing until a customer is chosen. Otherwise it opens the customer in a modal
        /// PersonForm in presentation mode, keyed by CUSTNO.
        /// </summary>
        private void showPerson()
        {
            if (this.instRec.CustNo.Length == 0)
            {
                return;
            }

            PersonForm personForm = new PersonForm(true, this.database);
            PrimaryKey pKey = new PrimaryKey();
            pKey["CUSTNO"] = this.instRec.CustNo;
            personForm.PresentationMode(pKey);
            personForm.ShowDialog(this);
        }

        /// <summary>
        /// The current row number is checked against the Lines list, because the grid may sit on a
        /// row with no record behind it, such as row 3 of a 3-line list. A row with an empty ITEM
        /// is also skipped before the item form opens.
        /// </summary>
        private void showEntity()
        {
            int rowNo = this.grid.CurrentRowNo;

            ModelList instItemRecList = this.instRec.RelatedModelList("Lines");

            if (rowNo < 0 || rowNo >= instItemRecList.Count)
            {
                return;
            }

            string item = Cv.ToString(instItemRecList[rowNo]["ITEM"]);
            if (item.Length == 0)
            {
                return;
            }

            ItemForm itemForm = new ItemForm(this.database);
            itemForm.PresentationMode(new PrimaryKey("ITEM", item));
            itemForm.ShowDialog(this);
        }

        /// <summary>
        /// Loads the work notes whose INSTNO matches this installation, newest INVDTE first, into a
        /// list window. Choosing a row opens that work note in a modal form owned by the list
        /// window. This view is reached only from the popup menu.
        /// </summary>
        private void showWorkNotes()
        {
            string where = "INSTNO = " + this.database.Driver.FormatString(this.instRec.InstallationNo);
            string orderBy = "INVDTE desc";

            ModelList modelList = this.database.WorkNotes.LoadMany(where, orderBy);

            QuarofenGridColumnCollection gridColumns = new QuarofenGridColumnCollection();
            gridColumns.Add(new QuarofenGridColumn("INVCODE", "Παρ", 4));
            gridColumns.Add(new QuarofenGridColumn("INVDTE", "Ημ/νία", 10));
            gridColumns.Add(new QuarofenGridColumn("ITEM", "Είδος", 10));
            gridColumns.Add(new QuarofenGridColumn("DESCRIP", "Περιγραφή", 35));
            gridColumns.Add(new QuarofenGridColumn("SEIRA", "Σ", 2));
            gridColumns.Add(new QuarofenGridColumn("INVNO", "Α/Α", 8, 0, HorizontalAlignment.Right,
                (QuarofenTextBoxValidateHandler)null));

            ShowModelListForm form = new ShowModelListForm(
                "Δελτία εργασίας - " + this.instRec.Description,
                modelList,
                gridColumns,
                (IModel row, Form ownerForm) =>
                {
                    WorkNoteForm workNoteForm = new WorkNoteForm(this.database);
                    workNoteForm.PresentationMode(((WorkNoteRec)row).GetPrimaryKey());
                    workNoteForm.ShowDialog(ownerForm);
                },
                0);

            form.ShowDialog(this);
        }

        /// <summary>
        /// Uses the same row bounds check and asks for an item first, since the new lot belongs to
        /// that item. The lot is created with today's date, and PopupNewLot may replace it through
        /// ref. Only a confirmed popup writes the new LotId into the row.
        /// </summary>
        private void newLot()
        {
            ModelList lineList = this.instRec.RelatedModelList("Lines");

            if (this.grid.CurrentRowNo < 0 || this.grid.CurrentRowNo >= lineList.Count)
            {
                return;
            }

            InstallationItemRec instItemRec = (InstallationItemRec)lineList[this.grid.CurrentRowNo];

            if (instItemRec.Item.Length == 0)
            {
                Quest.Inform("Πρέπει πρώτα να επιλέξετε είδος", this);
                return;
            }

            ItemLotRec itemLotRec = (ItemLotRec)this.database.ItemLots.Create();
            itemLotRec.Creation = DateTime.Today;

            if (!this.database.ItemLots.PopupNewLot(this, instItemRec.Item, instItemRec.Descrip, ref itemLotRec))
            {
                return;
            }

            instItemRec.LotId = itemLotRec.LotId;
        }

        /// <summary>
        /// The serial numbers form opens read-only when the form is Showing, and editable
        /// otherwise. The row's list is handed to it, and it is copied back only when the dialog
        /// ends with OK, so a cancelled dialog leaves the row as it was.
        /// </summary>
        private void serialNumbers()
        {
            ModelList lineList = this.instRec.RelatedModelList("Lines");

            if (this.grid.CurrentRowNo < 0 || this.grid.CurrentRowNo >= lineList.Count)
            {
                return;
            }

            InstallationItemRec instItemRec = (InstallationItemRec)lineList[this.grid.CurrentRowNo];

            if (instItemRec.Item.Length == 0)
            {
                Quest.Inform("Πρέπει πρώτα να επιλέξετε είδος", this);
                return;
            }

            bool readOnly = this.state == ModelFormState.Showing;
            ItemLineSerialNumbersForm form = new ItemLineSerialNumbersForm(this.database, instItemRec.Item, readOnly);
            form.SerialNumbersList = instItemRec.SerialNumsList;

            if (form.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            instItemRec.SerialNumsList = form.SerialNumbersList;
        }

        private void advanceCell(QuarofenGrid sender, IModel lineRec)
        {
            string columnName = sender.Columns[sender.CurrentColNo].AttributeName;

            if (columnName == "ITEM")
            {
                sender.GoRight();
                sender.GoRight(); // skip item description column
                return;
            }

            if (columnName == "DESCRIP")
            {
                sender.GoRight();
                return;
            }

            if (columnName == "QTY")
            {
                if (Cv.ToDecimal(lineRec["PRICE"]) != 0)
                {
                    sender.GoHome();
                    sender.GoDown(1);
                }
                else
                {
                    sender.GoRight();
                }
                return;
            }

            if (columnName == "PRICE")
            {
                sender.GoHome();
                sender.GoDown(1);
                return;
            }

            sender.GoRightOrNewLine();
        }

        /// <summary>
        /// The comments button opens the same editor as Alt+S.
        /// </summary>
        private void commentsButtonHandler(QuarofenButton sender, Form ownerForm)
        {
            this.showSxolia();
        }

        /// <summary>
        /// CanChangeCode may refuse and supply its reason in msg, which is then shown. The loop
        /// keeps asking until the user cancels the input box, which aborts with no change, or
        /// confirms a code that does not exist yet. A taken code shows a message and asks again
        /// with the typed value as the default. Declining the confirmation also asks again.
        /// </summary>
        private void changeCode()
        {                     
            string msg = "";
            if (!this.instRec.CanChangeCode(ref msg))
            {
                Quest.Inform(msg, this);
                return;
            }

            string defaultValue = this.instRec.InstallationNo;

            for (;;)
            {
                if (!Quest.InputBox("Δώστε νέο κωδικό", ref defaultValue, 15, this))
                {
                    return;
                }

                if (this.instRec.Table.RecExists(new PrimaryKey("INSTNO", defaultValue)))
                {
                    Quest.Inform("Ο κωδικός \"" + defaultValue + "\" υπάρχει ήδη", this);
                    continue;
                }

                if (Quest.Confirm("Θα αλλάξει ο κωδικός της εγκατάστασης από \"" + this.instRec.InstallationNo + "\" σε \"" + defaultValue + "\";" +
                    "\r\n\r\n" + "Είστε σίγουρος;", this))
                {
                    break;
                }
            }

            this.instRec.ChangeCode(defaultValue);
        }

        /// <summary>
        /// Builds a window at run time holding the custom fields for the Installations domain and
        /// binds it to instRec, so any edits land on the same record. Fields are read-only unless
        /// the state is Editing or Inserting; ConvertEditing counts as read-only here.
        /// </summary>
        private void showExtra()
        {
            QuarofenForm form = new QuarofenForm();

            form.SetSize(10, 100);
            form.Text = "Επιπλέον Στοιχεία - " + this.instRec.GetCaption();

            bool editState = (this.state == ModelFormState.Editing || this.state == ModelFormState.Inserting);
            CustomFieldsStrategy.AddCustomFieldsToForm(this.database, CustomFieldDomain.Installations, form,
                !editState, 1, 1, 15, 60, 75, 4, 2, 2);

            form.Bind(this.instRec);
            form.ShowDialog(this);
        }

        /// <summary>
        /// Edits instRec.Notes in a memo box that is read-only outside Editing and Inserting.
        /// Cancelling leaves Notes unchanged. After an accepted edit the button icon follows the
        /// result, for example clearing the text to "" switches it back to Pencil.
        /// </summary>
        private void showSxolia()
        {
            string caption = "Σχόλια - " + this.instRec.Description;
            string text = this.instRec.Notes;

            bool readOnly = (this.state != ModelFormState.Editing && this.state != ModelFormState.Inserting);

            if (!Quest.MemoEdit(caption, ref text, this, readOnly))
            {
                return;
            }

            this.instRec.Notes = text;

            if (this.commentsButton != null)
            {
                this.commentsButton.SetIcon(this.instRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
            }
        }

        /// <summary>
        /// Edits the Notes of the current grid row after the same bounds check. Unlike showSxolia,
        /// ConvertEditing also allows editing here.
        /// </summary>
        private void showLineSxolia()
        {
            if (this.grid.CurrentRowNo < 0 || this.grid.CurrentRowNo >= this.instRec.RelatedModelList("Lines").Count)
            {
                return;
            }

            InstallationItemRec instItemRec = (InstallationItemRec)this.instRec.RelatedModelList("Lines")[this.grid.CurrentRowNo];

            string caption = "Σχόλια Γραμμής - " + instItemRec.GetCaption();
            string text = instItemRec.Notes;

            bool readOnly = this.state != ModelFormState.Editing && this.state != ModelFormState.Inserting && this.state != ModelFormState.ConvertEditing;

            if (!Quest.MemoEdit(caption, ref text, this, readOnly))
            {
                return;
            }

            instItemRec.Notes = text;
        }

        /// <summary>
        /// The text after the tab in each caption only labels a shortcut; ProcessCmdKey does the
        /// actual key handling. Separators split the entries into groups: header actions, line
        /// actions, views, then printing.
        /// </summary>
        protected override void getPopupMenuItems(Menu.MenuItemCollection items)
        {
            MenuItem newLotItem = new MenuItem("Νέα παρτίδα\tF8",
            delegate(Object o, EventArgs a)
            {
                this.newLot();
            }
            );

            MenuItem serialNumbersItem = new MenuItem("Serial Numbers\tShift+F8",
            delegate(Object o, EventArgs a)
            {
                this.serialNumbers();
            }
            );

            MenuItem sxoliaItem = new MenuItem("Σχόλια\tAlt+S",
            delegate(Object o, EventArgs a)
            {
                this.showSxolia();
            }
            );
            MenuItem sxoliaGrammisItem = new MenuItem("Σχόλια γραμμής\tCtrl+Alt+S",
            delegate(Object o, EventArgs a)
            {
                this.showLineSxolia();
            }
            );

            MenuItem showEntityItem = new MenuItem("Εμφάνιση είδους\tF7",
            delegate(Object o, EventArgs a)
            {
                this.showEntity();
            }
            );

            MenuItem showPersonItem = new MenuItem("Εμφάνιση πελάτη\tShift+F7",
            delegate(Object o, EventArgs a)
            {
                this.showPerson();
            }
            );

             MenuItem showWorkNotesItem = new MenuItem("Δελτία εργασίας",
            delegate(Object o, EventArgs a)
            {
                this.showWorkNotes();
            }
            );

            items.Add("Επιπλέον στοιχεία\tF5",
            delegate(Object o, EventArgs a)
            {
                this.showExtra();
            }
            );

            items.Add("Αλλαγή κωδικού\tShift+F2",
            delegate(Object o, EventArgs a)
            {
                this.changeCode();
            }
            );

            items.Add(sxoliaItem);
            items.Add(sxoliaGrammisItem);
            items.Add("-");
            items.Add(newLotItem);
            items.Add(serialNumbersItem);            
            items.Add("-");
            items.Add(showEntityItem);
            items.Add(showPersonItem);
            items.Add(showWorkNotesItem);
            items.Add("-");

            items.Add("Εκτύπωση\tCtrl+P",
                delegate(Object o, EventArgs e)
                {
                    this.print();
                }
            );
        }

        /// <summary>
        /// Asks first, then prints. Any exception from Print is shown as a message instead of
        /// escaping into the form's event loop.
        /// </summary>
        private void print()
        {
            if (!Quest.Confirm("Να εκτυπωθεί η εγκατάσταση;", this))
            {
                return;
            }

            try
            {
                this.instRec.Print(false);
            }
            catch (Exception ex)
            {
                Quest.Inform("Παρουσιάστηκε σφάλμα:\r\n" + ex.Message, this);
            }
        }

        /// <summary>
        /// Resets the header and its lines and sets the four computed description attributes to
        /// empty alongside Clear. The button icon goes back to Pencil because the cleared record
        /// has no notes to show.
        /// </summary>
        protected override void onClearRec()
        {
            this.instRec.Clear();
            this.instRec.ClearLines();

            this.instRec["CATEGORY-DESCR"] = string.Empty;
            this.instRec["TECHNICIAN-DESCR"] = string.Empty;
            this.instRec["DROM-DESCR"] = string.Empty;
            this.instRec["SHIPVIA-DESCR"] = string.Empty;

            if (this.commentsButton != null)
            {
                this.commentsButton.SetIcon(ButtonIcon.Pencil);
            }
        }

        /// <summary>
        /// A missing record raises an exception here rather than leaving an empty form. After the
        /// header and lines load, the four description attributes are looked up again from the
        /// loaded codes, and the icon is set from the notes.
        /// </summary>
        protected override void onLoadRec(PrimaryKey idValues)
        {
            if (!instRec.LoadRec(idValues))
            {
                throw new Exception("Η εγκατάσταση δεν βρέθηκε!");
            }

            this.instRec.LoadLines();

            this.instRec["CATEGORY-DESCR"] = this.database.Artabl.InstallationCategories.GetDescription(this.instRec.Category);
            this.instRec["TECHNICIAN-DESCR"] = this.database.Artabl.Technicians.GetDescription(this.instRec.Technician);
            this.instRec["DROM-DESCR"] = this.database.Artabl.Dromologia.GetDescription(this.instRec.Dromologio);
            this.instRec["SHIPVIA-DESCR"] = this.database.Artabl.ShippingMeans.GetDescription(this.instRec.ShipVia);

            if (this.commentsButton != null)
            {
                this.commentsButton.SetIcon(this.instRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
            }
        }

        /// <summary>
        /// The header row is written before its lines.
        /// </summary>
        protected override void onInsertRec()
        {
            this.instRec.Insert();
            this.instRec.InsertLines();
        }

        /// <summary>
        /// Lines are replaced wholesale: all stored lines are deleted, the header is updated, and
        /// the current list is inserted. A row removed in the grid therefore disappears from
        /// storage, and a row that is kept is written again.
        /// </summary>
        protected override void onUpdateRec()
        {
            this.instRec.DeleteLines();
            this.instRec.Update();
            this.instRec.InsertLines();
        }

        /// <summary>
        /// Lines are deleted before the header, the reverse of the insert order.
        /// </summary>
        protected override void onDeleteRec()
        {
            this.instRec.DeleteLines();
            this.instRec.Delete();
        }

        /// <summary>
        /// Draws only the fixed labels and separator lines, at row and column positions. These must
        /// line up with the fields placed by onDoRecordGets and onDoRecordShows; for example, the
        /// label at 1,1 sits before the code field at 1,13.
        /// </summary>
        protected override void onDrawScreen()
        {
            this.Say(1, 1, "Κωδικός");
            this.Say(1, 26, "Περιγραφή");

            this.Line(2, 1, 100);

            this.Say(3, 1, "Πελάτης");
            this.Say(4, 1, "Επωνυμία");
            this.Say(5, 1, "Διεύθυνση");
            this.Say(6, 1, "Περιοχή");
            this.Say(7, 1, "Πόλη / Τ.Κ.");

            this.Say(3, 55, "Τηλ. 1");
            this.Say(4, 55, "Τηλ. 2");

            this.Line(8, 1, 100);

            this.Say(9, 1, "Τύπος");
            this.Say(10, 1, "Ενεργοποίηση");
            this.Say(11, 1, "Διακοπή");
            this.Say(12, 1, "Εναρξη εγγ.");
            this.Say(13, 1, "Λήξη εγγ.");

            this.Say(9, 55, "Τεχνικός");
            this.Say(10, 55, "Δρομολόγιο");
            this.Say(11, 55, "Μετφ.μέσο");

            this.Line(14, 1, 100);
        }

        /// <summary>
        /// Lays out the editable controls for the given state. Description attributes use Show
        /// because their values come from lookups, not from typing.
        /// </summary>
        protected override void onDoRecordGets(ModelFormState state)
        {
            // INSTNO can be typed only while inserting; in every other state it is displayed but
            // not editable.
            this.Get(1, 13, 10, "INSTNO", new QuarofenTextBoxValidateHandler(this.instNoHandler)).AllowEdit = (state == ModelFormState.Inserting);
            this.Get(1, 36, 30, "DESCRIP");
            
            // A new button is created on each layout, so commentsButton always refers to the
            // current one. It is kept out of the tab order, and its icon starts from the current
            // Notes.
            this.commentsButton = this.Button(1, 70, 3, string.Empty, false, new QuarofenButtonClickHandler(this.commentsButtonHandler));
            this.commentsButton.TabStop = false;
            this.commentsButton.SetIcon(this.instRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);

            this.PopupMenuButton(1, 74, 12, "Επιλογές");

            this.Get(3, 13, 10, "CUSTNO", new QuarofenTextBoxValidateHandler(this.custNoHandler));
            this.Get(4, 13, 30, "CUST_COMPANY", new QuarofenTextBoxValidateHandler(this.custCompanyHandler));
            this.Get(5, 13, 25, "CUST_ADDRESS1");
            this.Get(6, 13, 25, "CUST_ADDRESS2");
            this.Get(7, 13, 20, "CUST_CITY");
            this.Get(7, 35, 5, "CUST_ZIP");

            this.Get(3, 66, 15, "CUST_PHONE1");
            this.Get(4, 66, 15, "CUST_PHONE2");

            this.Get(9, 13, 4, "CATEGORY", new QuarofenTextBoxValidateHandler(this.categoryHandler));
            this.Show(9, 19, 30, "CATEGORY-DESCR");

            this.Get(10, 13, 10, "ACTIVATION", new QuarofenTextBoxValidateHandler(this.dateHandler));
            this.Get(11, 13, 10, "TERMINATION", new QuarofenTextBoxValidateHandler(this.dateHandler));
            this.Get(12, 13, 10, "WARRANTY_START", new QuarofenTextBoxValidateHandler(this.dateHandler));
            this.Get(13, 13, 10, "WARRANTY_END", new QuarofenTextBoxValidateHandler(this.dateHandler));

            this.Get(9, 66, 4, "TECHNICIAN", new QuarofenTextBoxValidateHandler(this.technicianHandler));
            this.Get(10, 66, 4, "DROM", new QuarofenTextBoxValidateHandler(this.dromHandler));
            this.Get(11, 66, 4, "SHIPVIA", new QuarofenTextBoxValidateHandler(this.shipViaHandler));
            this.Show(9, 72, 24, "TECHNICIAN-DESCR");
            this.Show(10, 72, 24, "DROM-DESCR");
            this.Show(11, 72, 24, "SHIPVIA-DESCR");

            // The grid is bound to the record's "Lines" relation through the InstallationItems
            // table. It is writable only while Inserting or Editing, so in ConvertEditing it is
            // not.
            this.grid = this.Grid(15, 1, 11, 100, "Lines", this.gridColumns, this.database.InstallationItems);
            this.grid.ReadWrite = (state == ModelFormState.Inserting || state == ModelFormState.Editing);
        }

        /// <summary>
        /// Mirrors the editable layout using display-only controls. The comments button and popup
        /// menu are still created, so notes and the other actions remain reachable while the record
        /// is being shown.
        /// </summary>
        protected override void onDoRecordShows()
        {
            this.Show(1, 13, 10, "INSTNO");
            this.Show(1, 36, 30, "DESCRIP");

            this.commentsButton = this.Button(1, 70, 3, string.Empty, false, new QuarofenButtonClickHandler(this.commentsButtonHandler));
            this.commentsButton.TabStop = false;
            this.commentsButton.SetIcon(this.instRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
            
            this.PopupMenuButton(1, 74, 12, "Επιλογές");

            this.Show(3, 13, 10, "CUSTNO");
            this.Show(4, 13, 30, "CUST_COMPANY");
            this.Show(5, 13, 22, "CUST_ADDRESS1");
            this.Show(6, 13, 22, "CUST_ADDRESS2");
            this.Show(7, 13, 20, "CUST_CITY");
            this.Show(7, 35, 5, "CUST_ZIP");

            this.Show(3, 66, 15, "CUST_PHONE1");
            this.Show(4, 66, 15, "CUST_PHONE2");

            this.Show(9, 13, 4, "CATEGORY");
                
            this.Show(9, 19, 30, "CATEGORY-DESCR");

            this.Show(10, 13, 10, "ACTIVATION");
            this.Show(11, 13, 10, "TERMINATION");
            this.Show(12, 13, 10, "WARRANTY_START");
            this.Show(13, 13, 10, "WARRANTY_END");

            this.Show(9, 66, 4, "TECHNICIAN");
            this.Show(10, 66, 4, "DROM");
            this.Show(11, 66, 4, "SHIPVIA");
            this.Show(9, 72, 24, "TECHNICIAN-DESCR");
            this.Show(10, 72, 24, "DROM-DESCR");
            this.Show(11, 72, 24, "SHIPVIA-DESCR");

            this.grid = this.Grid(15, 1, 11, 100, "Lines", this.gridColumns, this.database.InstallationItems);
            this.grid.ReadOnly = true;
        }
    }
}

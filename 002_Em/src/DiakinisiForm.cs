/*
 * Runs a Windows Forms screen for one DiakinisiRec document: a header, a grid of item lines, and
 * conversion of a stored document into another DiakinisiTypes code. Two record instances share the
 * work. diakRec is bound to the screen and edited by every handler. originalDiakRec is loaded with
 * the same key in onLoadRec and stands for the stored copy. onUpdateRec and onDeleteRec delete the
 * stored rows through it, and updateConvertedRec writes converted quantities back into it. Line
 * validators rewrite line values, then call recalculateLine and recalculateTotals so EXTPRICE,
 * weight, volume and InvoiceAmount stay in step. onStartConversion must run before
 * onSaveConvertedRec, because it sets originalDelete and resets line quantities.
 */
using System;
using System.Windows.Forms;
using EvriRio;

namespace Em {
public class DiakinisiForm : StatefulModelForm {

    //############## Fields ##############//

    private EmDatabase database;

    /// <summary>
    /// The record bound to the screen and returned by the IModel property. It is created once in
    /// the constructor and afterwards only cleared or reloaded, never reassigned, so every handler
    /// and grid works on the same instance.
    /// </summary>
    private DiakinisiRec diakRec;

    /// <summary>
    /// The stored version of the loaded document, read with the same key in onLoadRec. While
    /// editing or converting it keeps the values from the database, separate from diakRec's unsaved
    /// changes. After onClearRec it is empty.
    /// </summary>
    private DiakinisiRec originalDiakRec;

    /// <summary>
    /// Recreated each time onDoRecordGets or onDoRecordShows runs. showEntity, newLot,
    /// serialNumbers and showLineSxolia read its CurrentRowNo, so they depend on one of those
    /// having drawn the screen.
    /// </summary>
    private QuarofenGrid grid;

    /// <summary>
    /// Built once in the constructor and passed to both Grid calls, so editing and presentation
    /// show the same column set.
    /// </summary>
    private QuarofenGridColumnCollection gridColumns;

    // Flags if the original rec will be deleted when done converting
    private bool originalDelete;

    /// <summary>
    /// Created only by onDoRecordGets or onDoRecordShows, so it is still null when the constructor
    /// calls onClearRec. This is why showSxolia and onClearRec check it for null.
    /// </summary>
    private QuarofenButton commentsButton;

    // /---------------------------------------------\
    // |  Constructor
    // \--------------------------------------------- 

    public DiakinisiForm(EmDatabase database) {
        // The order matters. database must be set before prepareGridColumns reads CompanySettings,
        // flags and license. The two records must exist before onClearRec writes defaults into
        // them.
        this.database = database;

        Caption = "Διακίνηση";

        allowConversion = true;

        requireF10forReads = true;

        validateReadsCancelation = true;

        prepareGridColumns();

        onDrawScreen();


        // Two separate instances, so edits made on screen to diakRec leave originalDiakRec holding
        // what was read from the database.
        diakRec = (DiakinisiRec)database.Diakinisi.Create();
        originalDiakRec = (DiakinisiRec)database.Diakinisi.Create();

        // Fills the new-document defaults: series 1, today's date, source warehouse, and an empty
        // destination.
        onClearRec();
    }

    /// <summary>
    /// Builds the line columns in display order: five fixed columns first, then optional ones by
    /// license and flag. advanceCell moves by attribute name and assumes ITEM, DESCRIP, QTY and
    /// PRICE sit next to each other in that order.
    /// </summary>
    private void prepareGridColumns() {

        gridColumns = new QuarofenGridColumnCollection();

        // Arguments are attribute, caption, width and, for validated columns, the handler that
        // runs when the cell is left.
        gridColumns.Add(new QuarofenGridColumn("ITEM", "Κωδικός", 18,
            new QuarofenTextBoxValidateHandler(itemCodeValid)));

        gridColumns.Add(new QuarofenGridColumn("DESCRIP", "Περιγραφή", 35,
            new QuarofenTextBoxValidateHandler(itemDescripValid)));

        // Quantity shows 3 decimal places. Price and net value use the company's
        // PriceDecimalDigits.
        gridColumns.Add(new QuarofenGridColumn("QTY", "Ποσότητα", 12,
            3, HorizontalAlignment.Right,
            new QuarofenTextBoxValidateHandler(itemQtyValid)));

        gridColumns.Add(new QuarofenGridColumn("PRICE", "Τιμή", 12,
            database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right,
            new QuarofenTextBoxValidateHandler(itemPriceValid)));

        gridColumns.Add(new QuarofenGridColumn("EXTPRICE", "Καθαρή αξία", 15,
            database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right,
            new QuarofenTextBoxValidateHandler(itemExtPriceValid)));

        // The per-line warehouse column appears only when both the license option and the
        // environment flag are on.
        if (database.Environment.License.Special_ManyWarehouses &&
            database.Environment.Flags.IsOn(EmFlags.ShowWarehouseColumn))
        {
            gridColumns.Add(new QuarofenGridColumn("APXVROS", "Χώρος", 5,
                new QuarofenTextBoxValidateHandler(itemXvrosValid)));
        }


        // The three dimension columns are added together. Their validators pass 1, 2 and 3 to
        // ValidateItemDimensionEntry to pick the dimension.
        if (database.Environment.Flags.IsOn(EmFlags.ShowDimensionsColumns) &&
            database.Environment.License.Special_ItemDimensions) {

            gridColumns.Add(new QuarofenGridColumn("DIM_COLOR", "Χρώμα", 4,
                new QuarofenTextBoxValidateHandler(itemDimColorValid)));

            gridColumns.Add(new QuarofenGridColumn("DIM_SIZE", "Μέγεθος", 4,
                new QuarofenTextBoxValidateHandler(itemDimSizeValid)));

            gridColumns.Add(new QuarofenGridColumn("DIM_3D", "Δ.3", 4,
                new QuarofenTextBoxValidateHandler(itemDim3DValid)));
        }

        if (database.Environment.Flags.IsOn(EmFlags.ShowLotColumns) &&
            database.Environment.License.Special_ItemLots) {

            gridColumns.Add(new QuarofenGridColumn("LOT_ID", "Αρ. Παρτίδας", 18,
                new QuarofenTextBoxValidateHandler(itemLotValid)));
        }

        if (database.Environment.Flags.IsOn(EmFlags.ShowRefColumns)) {
            // No validator is given, so the reference is stored as typed.
            gridColumns.Add(new QuarofenGridColumn("REFERENCE", "Αναφορά", 30));
        }
    }

    // /---------------------------------------------\
    // |  Interface to a model
    // \--------------------------------------------- 

    public override IModel IModel {
        // Hands the base form the record it binds to and saves.
        get { return diakRec; }
    }

    // /---------------------------------------------\
    // |  Conversion stuff
    // \--------------------------------------------- 

    protected override void onGetConversions(ref string[] codes,
        ref string[] captions) {

        // Nothing to convert
        if (diakRec.RelatedInvCode == null ||
            diakRec.RelatedInvCode.PaCode.Length == 0) return;

        ConversionStrategy convStrategy = new ConversionStrategy(
            database,
            diakRec.RelatedInvCode.ConversionInfo,
            Artabl.Pin.DiakinisiTypes
        );

        // Only reached when the document has a related type code. Otherwise codes and captions are
        // left as the caller passed them.
        convStrategy.GetConversions(ref codes, ref captions);
    }

    protected override void onStartConversion(string code, string caption) {

        diakRec.PoCode = diakRec.InvCode;
        diakRec.PoSeira = diakRec.InvSeira;
        diakRec.PoNum = diakRec.InvNo;
        diakRec.PoDate = diakRec.InvDate;

        // The following is very important! We need to check
        // if the original invoice will be deleted or kept.

        ConversionStrategy convStrategy = new ConversionStrategy(
            database,
            diakRec.RelatedInvCode.ConversionInfo,
            Artabl.Pin.DiakinisiTypes
        );

        // Read later by updateConvertedRec, which deletes the source only when this is set and the
        // source ends up fully converted.
        this.originalDelete = convStrategy.GetDeleteOriginal(code);

        // Compute new qty for each line (This value equals to
        // the remaining qty to convert)
        foreach (IModel lineRec in diakRec.RelatedModelList("Lines")) {

            // QTY1 holds what was already converted from this line, so QTY becomes the remainder.
            // For example, QTY 10 and QTY1 4 give QTY 6. QTY 5 and QTY1 7 give -2, which the Max
            // below turns into 0.
            decimal lineQty = Cv.ToDecimal(lineRec["QTY"]);
            decimal lineQty1 = Cv.ToDecimal(lineRec["QTY1"]);

            decimal newQty = lineQty - lineQty1;

            // Safe guard
            lineRec["QTY"] = Math.Max(newQty, 0);
            // Cleared so the new document starts with nothing marked as converted on its own
            // lines.
            lineRec["QTY1"] = 0m;
        }

        // The new document takes the chosen conversion code. InvNo 0 is replaced by seiraHandler
        // in ConvertEditing, and onSaveConvertedRec steps it past existing numbers. PrnFlag 0
        // makes it count as unprinted for print and verifyModificationAllowed.
        diakRec.InvCode = code;
        diakRec["INVCODE-DESCR"] = caption;
        diakRec.InvSeira = diakRec.InvSeira;
        diakRec.InvNo = 0;
        diakRec.PrnFlag = 0;
    }

    // /---------------------------------------------\
    // |  Record helpers
    // \--------------------------------------------- 

    private void apxRecToTxnRec(ArtablRec rec) {

        // No warehouse, clear the destination
        if (rec == null) {
            // A null warehouse clears the destination code, its description and DaPros together,
            // so they never disagree.
            diakRec.DiakApXvros = String.Empty;
            diakRec["DIAKAPX-DESCR"] = String.Empty;
            diakRec.DaPros = String.Empty;
            return;
        }

        diakRec.DiakApXvros = rec.PaCode;
        diakRec["DIAKAPX-DESCR"] = rec.PaDescr;

        // Build the destination place from the warehouse address
        string address = rec.PaPar01 + " ";
        // Each Trim drops the separator left by an empty part. For example, PaPar01 "A", PaPar02
        // "" and PaPar03 "C" become "A " then "A", then "A C", with no doubled spaces.
        address = address.Trim() + " " + rec.PaPar02;
        address = address.Trim() + " " + rec.PaPar03;
        address = address.Trim();
        diakRec.DaPros = address;
    }

    private void itemRecToTxnLineRec(ItemRec itemRec, string dimColorCode,
        string dimSizeCode, string dim3dCode, IModel lineRec) {

        // With the bar-code scanner flag each scan adds one unit. Otherwise the item's InitialQty
        // is used.
        decimal qty = database.Environment.Flags.IsOn(EmFlags.UsingBarCodeScanner) ?
            1m : itemRec.InitialQty;
        // Lines are priced at the item's Cost. EXTPRICE here is the raw product; recalculateLine
        // later rounds it to 4 decimals.
        decimal price = itemRec.Cost;

        lineRec["ITEM"] = itemRec.Item;
        lineRec["DESCRIP"] = itemRec.Descrip;
        lineRec["QTY"] = qty;
        lineRec["PRICE"] = price;
        lineRec["EXTPRICE"] = qty * price;
        // The line's warehouse starts as the header's ApXvros, which onClearRec sets from the
        // environment's StorageCode.
        lineRec["APXVROS"] = diakRec.ApXvros;
        lineRec["SHELF"] = itemRec.Shelf;
        // WEIGHT and VOLUME start as the item's per-unit values. recalculateTotals multiplies them
        // by Qty when the line has a RelatedItem.
        lineRec["WEIGHT"] = itemRec.Weight;
        lineRec["VOLUME"] = itemRec.Volume;
        lineRec["DIM_COLOR"] = dimColorCode;
        lineRec["DIM_SIZE"] = dimSizeCode;
        lineRec["DIM_3D"] = dim3dCode;

        // Show the item comments
        if (database.Environment.Flags.IsOn(EmFlags.ShowComments) &&
            itemRec.Notes.Trim().Length > 0) {
            // Shown only when the ShowComments flag is on and the notes are not blank.
            Quest.Inform(itemRec.Notes, this, "Σχόλιο είδους");
        }
    }

    // /---------------------------------------------\
    // |  Special Keys
    // \--------------------------------------------- 

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {

        // States..
        bool editing = state == ModelFormState.Inserting || state == ModelFormState.ConvertEditing
            || state == ModelFormState.Editing;
        bool presentation = state == ModelFormState.Showing;
        bool usableState = state == ModelFormState.Editing || state == ModelFormState.Showing;

        // /-----------------------------\
        // |  F5 - Extra data            |  editing
        // \----------------------------- 

        if (editing && keyData == Keys.F5) {
            showExtraData();
            return true;
        }

        // /-----------------------------\
        // |  F7 - Show entity           |  editing
        // \----------------------------- 

        if (editing && keyData == Keys.F7) {
            showEntity();
            return true;
        }

        // /-----------------------------\
        // |  F8 - New lot               |  editing
        // \----------------------------- 

        if (editing && keyData == (Keys.F8)) {
            newLot();
            return true;
        }

        // /-----------------------------\
        // |  Shift+F8 - Serial Numbers  |  editing and presentation
        // \----------------------------- 

        if ((editing || presentation) && keyData == (Keys.F8 | Keys.Shift)) {
            serialNumbers();
            return true;
        }

        // /-----------------------------\
        // |  Ctrl+P - Print             |  updating
        // \----------------------------- 

        if (usableState && keyData == (Keys.P | Keys.Control)) {
            print();
            return true;
        }

        // /-----------------------------\
        // |  Alt+S - Sxolia             |  editing
        // \----------------------------- 

        if (keyData == (Keys.S | Keys.Alt)) {
            showSxolia();
            return true;
        }

        // /-----------------------------\
        // |  Ctrl+Alt+S - Sxolia        |  editing
        // \----------------------------- 

        if (keyData == (Keys.S | Keys.Control | Keys.Alt)) {
            showLineSxolia();
            return true;
        }

        // Any other key goes to the base form's handling.
        return base.ProcessCmdKey(ref msg, keyData);
    }

    // /---------------------------------------------\
    // |  Handlers
    // \--------------------------------------------- 

    private bool invCodeHandler(QuarofenTextBox sender, object boundObj,
        ref string text, Form ownerForm) {

        // Empty ?
        if (text.Length == 0) {
            // An empty type code is rejected, so a new document cannot leave the type blank.
            return false;
        }

        string sqlWhere = "";

        Em.Artabl.Records.DiakinisiTypeArtablRec rec = (Em.Artabl.Records.DiakinisiTypeArtablRec)database.Artabl.DiakinisiTypes.UserLookup(
            text, sqlWhere, this
        );
        // A null result means no type was found or chosen, so the field is rejected.
        if (rec == null) return false;

        // The field is rewritten to the chosen PaCode, so a partial entry becomes the full code.
        text = rec.PaCode;

        // Update binded value
        diakRec["INVCODE-DESCR"] = rec.PaDescr;

        // Update the Invoice Series
        diakRec.InvSeira = Math.Max(rec.SuggestedSeries, 1);

        return true;
    }

    private bool seiraHandler(QuarofenTextBox sender, object boundObj,
        ref string text, Form ownerForm) {

        if (text.Length == 0) {
            // An empty series becomes "1" and is accepted.
            text = "1";
            return true;
        }

        int seira = Cv.ToInteger(text);
        // Only series 1 to 15 are accepted. For example, "16" or "0" is rejected.
        if (seira < 1 || seira > 15) return false;

        // Reset the invoice number
        if (state == ModelFormState.Inserting || state == ModelFormState.ConvertEditing) {
            // In Inserting and ConvertEditing the number follows the series, so changing from
            // series 1 to 2 proposes series 2's next number. In other states the number stays as
            // it is.
            diakRec.InvNo = EmLogic.GetNextInvoiceNum(
                database, Artabl.Pin.DiakinisiTypes, diakRec.RelatedInvCode, seira
            );
        }

        return true;
    }

    private bool invNoHandler(QuarofenTextBox sender, object boundObj,
        ref string text, Form ownerForm) {

        // Editing a new record
        if (state == ModelFormState.Inserting) {

            // Doc Type Code and Series is mandatory
            if (diakRec.InvCode.Length != 2 || diakRec.RelatedInvCode == null) {
                // Without a two-character type code and its type record no key can be checked. The
                // field is accepted after the message rather than rejected.
                Quest.Inform("Πρέπει πρώτα να συμπληρώσετε κωδικό παραστατικού.", this);
                return true;
            }

            int invNo = Cv.ToInteger(text);

            // A zero or non-numeric number is rejected.
            if (invNo == 0) return false;

            // Check if the specified invoice no exists
            PrimaryKey key = new PrimaryKey();
            key["INVCODE"] = diakRec.InvCode;
            key["SEIRA"] = diakRec.InvSeira;
            key["INVNO"] = invNo;

            // The key is type, series and number, so the same number can exist in another series.
            if (diakRec.Table.RecExists(key)) {
                Quest.Inform("Το παραστατικό με αυτόν τον αριθμό υπάρχει ήδη.", this);
                return false;
            }

            // The new invoice number should be increased by one
            if (invNo > 1) {
                // Only numbers above 1 are compared with the expected next number. For example, if
                // the next number is 12, typing 15 asks for confirmation and typing 1 does not.
                int nextInvNo = EmLogic.GetNextInvoiceNum(
                    database, Artabl.Pin.DiakinisiTypes, diakRec.RelatedInvCode, diakRec.InvSeira
                );
                if (invNo != nextInvNo) {
                    if (!Quest.Confirm("Ο αριθμός θα έπρεπε να είναι " + nextInvNo
                        + "\r\n\r\nΕίστε σίγουρος;", this)) {
                        return false;
                    }
                }
            }
            return true;
        }

        // Outside Inserting the number is never accepted. onDoRecordGets makes the field editable
        // only while inserting.
        return false;
    }

    private bool diakApxCodeHandler(QuarofenTextBox sender, object boundObj,
        ref string text, Form ownerForm) {

        // The lookup runs only when the text differs from the stored destination, so leaving the
        // field unchanged does not prompt again.
        if (text != Cv.ToString(diakRec.DiakApXvros)) {

            ArtablRec rec = (ArtablRec)database.Artabl.Warehouses.UserLookup(
                text, this
            );
            if (rec == null) return false;

            // Fills the destination code, its description and DaPros from the warehouse address.
            apxRecToTxnRec(rec);
            text = rec.PaCode;
        }
        return true;
    }

    private bool invDateHandler(QuarofenTextBox sender, object boundObj,
        ref string text, Form ownerForm) {

        DateTime dateTime = Cv.ToDateTime(text);
        // A MinValue result is rejected as an invalid date.
        if (dateTime == DateTime.MinValue) return false;

        // The date has to be within the license expiration date
        if (dateTime > database.Environment.License.Expires) {
            Quest.Inform("Η Άδεια Χρήσης επιτρέπει εγγραφές έως τις " +
                Cv.ToString(database.Environment.License.Expires), this);
            return false;
        }

        // The date has to be within the company activity period
        if (!database.Year.Contains(dateTime)) {
            Quest.Inform("Ημερομηνία εκτός χρήσης", this);
            return false;
        }

        // Is the date in the future or in the past?
        if (dateTime.Date != diakRec.InvDate.Date) {
            if (dateTime.Date > DateTime.Today) {
                Quest.Inform("Προσοχή! Μελλοντική ημερομηνία", this);
            } else if (dateTime.Date < DateTime.Today) {
                Quest.Inform("Προσοχή! Η ημερομηνία έχει παρέλθει", this);
            }
        }

        // The field is rewritten in the normalized date form.
        text = Cv.ToString(dateTime);
        return true;
    }

    private bool itemCodeValid(QuarofenTextBox sender, object boundObj,
        ref string text, Form ownerForm)
    {

        DiakinisiLineRec lineRec = (DiakinisiLineRec)boundObj;

        // Verify warehouse
        if (!isWarehouseSelected()) return false;

        // Empty ?
        if (text.Length == 0) return false;


        string innerItem = String.Empty;
        string innerDimColorCode = String.Empty;
        string innerDimSizeCode = String.Empty;
        string innerDim3dCode = String.Empty;

        // Use a custom item code search strategy
        ItemCodeSearchStrategy search = new ItemCodeSearchStrategy(database);
        // The search returns by ref the item key and any color, size and 3D dimension codes it
        // resolved. A false result rejects the cell.
        if (!search.SearchWithPopup(
            text,
            ref innerItem,
            ref innerDimColorCode,
            ref innerDimSizeCode,
            ref innerDim3dCode,
            this))
        {
            return false;
        }

        // Now that we got the foreign key, load the ItemRec and get the
        // remaining columns
        ItemRec itemRec = (ItemRec)database.Items.LoadRec(innerItem);
        // The key from the search may still fail to load. That case is reported and the cell
        // rejected.
        if (itemRec == null) {
            Quest.Inform("Το είδος '" + innerItem + "' δεν βρέθηκε", this);
            return false;
        }

        // Blocked?
        if (QuarofenStr.Yes(itemRec.Blocked)) {
            Quest.Inform("Το είδος είναι μπλοκαρισμένο", this);
            return false;
        }

        // Overwrites every item-derived column of the line, including quantity and price.
        itemRecToTxnLineRec(
            itemRec,
            innerDimColorCode,
            innerDimSizeCode,
            innerDim3dCode,
            lineRec
        );

        // Update binded value
        text = itemRec.Item;

        // Finalize lineRec
        recalculateLine(lineRec);

        // Finalize totals
        recalculateTotals();

        // Done
        return true;
    }

    private bool itemDescripValid(QuarofenTextBox sender, object boundObj,
        ref string text, Form ownerForm)
    {

        DiakinisiLineRec lineRec = (DiakinisiLineRec)boundObj;

        // Verify warehouse
        if (!isWarehouseSelected()) return false;

        if (text.Length > 0) {

            // Search trigger
            if (text.StartsWith("?") || text.EndsWith("?")) {

                PrimaryKey key = SearchStrategy.SearchingFor(
                    database.Items, "DESCRIP", text, this
                );
                if (key == null) return false;

                ItemRec itemRec = (ItemRec)database.Items.LoadRec(key);
                if (itemRec == null) return false;

                // Blocked?
                if (QuarofenStr.Yes(itemRec.Blocked)) {
                    Quest.Inform("Το είδος είναι μπλοκαρισμένο", this);
                    return false;
                }

                // A description search cannot resolve dimensions, so all three codes are left
                // empty.
                itemRecToTxnLineRec(
                    itemRec,                // ItemRec
                    String.Empty,           // Dim color code
                    String.Empty,           // Dim size code
                    String.Empty,           // Dim 3d code
                    lineRec);               // TxnLineRec
                text = itemRec.Descrip;
                // This path returns before the line and totals recalculation below. grid_AfterEdit
                // still refreshes the totals when the cell is left.
                return true;
            }
        }

        // Finalize lineRec
        recalculateLine(lineRec);

        // Finalize totals
        recalculateTotals();

        // Done
        return true;
    }

    private bool itemQtyValid(QuarofenTextBox sender, object boundObj,
        ref string text, Form ownerForm)
    {

        DiakinisiLineRec lineRec = (DiakinisiLineRec)boundObj;

        // Verify warehouse
        if (!isWarehouseSelected()) return false;

        // Convert and reconvert
        decimal qty = Cv.ToDecimal(text);
        // Any number is accepted, including zero and negatives. The field is rewritten in
        // normalized form.
        lineRec.Qty = qty;
        text = Cv.ToString(qty);

        // Finalize lineRec
        recalculateLine(lineRec);

        // Finalize totals
        recalculateTotals();

        // Done
        return true;
    }

    private bool itemPriceValid(QuarofenTextBox sender, object boundObj,
        ref string text, Form ownerForm) {

        DiakinisiLineRec lineRec = (DiakinisiLineRec)boundObj;

        // Verify warehouse
        if (!isWarehouseSelected()) return false;

        // Convert and reconvert
        decimal number = Cv.ToDecimal(text);
        lineRec.Price = number;
        text = Cv.ToString(number);

        // Finalize lineRec
        recalculateLine(lineRec);

        // Finalize totals
        recalculateTotals();

        // Done
        return true;
    }

    private bool itemExtPriceValid(QuarofenTextBox sender, object boundObj,
        ref string text, Form ownerForm)
    {

        DiakinisiLineRec lineRec = (DiakinisiLineRec)boundObj;

        // Verify warehouse
        if (!isWarehouseSelected()) return false;

        // Convert and reconvert
        decimal qty = lineRec.Qty;
        // The price is derived by dividing by the quantity, so zero is rejected before the
        // division.
        if (qty == 0) {
            Quest.Inform("Δώστε πρώτα την ποσότητα του είδους", this);
            return false;
        }

        // For example, a net value of 100 and Qty 3 give a price of 33.333…. recalculateLine then
        // sets EXTPRICE to the product rounded to 4 places, 100.0000.
        decimal number = Cv.ToDecimal(text) / qty;
        lineRec.Price = number;

        // Finalize lineRec
        recalculateLine(lineRec);

        // Finalize totals
        recalculateTotals();

        // Done
        return true;
    }

    private bool itemXvrosValid(QuarofenTextBox sender, object boundObj,
        ref string text, Form ownerForm) {

        // Verify warehouse
        if (!isWarehouseSelected()) return false;

        // The warehouse lookup and the rewriting of text are left to the Warehouses table. No
        // description attribute is given.
        return database.Artabl.Warehouses.UserLookupValidate(
            ref text, boundObj, String.Empty, false, this
        );
    }

    private bool itemLotValid(QuarofenTextBox sender, object boundObj,
        ref string text, Form ownerForm) {

        // Verify warehouse
        if (!isWarehouseSelected()) return false;

        // Allow empty
        if (text.Length == 0) return true;

        DiakinisiLineRec lineRec = (DiakinisiLineRec)boundObj;

        // Pass extra search info
        string extraWhere = "ITEM = " + database.Driver.FormatString(lineRec.Item);

        // Search the lot
        PrimaryKey key = SearchStrategy.SearchingFor(
            database.ItemLots, "LOT_ID", text, extraWhere, this
        );
        if (key == null) return false;

        // Load matching rec
        ItemLotRec lotRec = (ItemLotRec)database.ItemLots.LoadRec(key);
        // The field is rewritten to the lot's stored LotId.
        text = lotRec.LotId;

        // Done ok
        return true;
    }

    private bool itemDimColorValid(QuarofenTextBox sender, object boundObj,
        ref string text, Form ownerForm)
    {
        // Verify warehouse
        if (!isWarehouseSelected()) return false;

        DiakinisiLineRec lineRec = (DiakinisiLineRec)boundObj;

        // The 1 selects the color dimension. The size and 3D validators pass 2 and 3.
        bool valid = EmLogic.ValidateItemDimensionEntry(
            database,
            lineRec.Item,
            1,
            ref text,
            ownerForm);

        return valid;
    }

    private bool itemDimSizeValid(QuarofenTextBox sender, object boundObj,
        ref string text, Form ownerForm)
    {
        // Verify warehouse
        if (!isWarehouseSelected()) return false;

        DiakinisiLineRec lineRec = (DiakinisiLineRec)boundObj;

        bool valid = EmLogic.ValidateItemDimensionEntry(
            database,
            lineRec.Item,
            2,
            ref text,
            ownerForm);

        return valid;
    }

    private bool itemDim3DValid(QuarofenTextBox sender, object boundObj,
        ref string text, Form ownerForm)
    {
        // Verify warehouse
        if (!isWarehouseSelected()) return false;

        DiakinisiLineRec lineRec = (DiakinisiLineRec)boundObj;

        bool valid = EmLogic.ValidateItemDimensionEntry(
            database,
            lineRec.Item,
            3,
            ref text,
            ownerForm);

        return valid;
    }

    // --------

    private bool grid_BeforeEdit(QuarofenGrid sender, object rowModel,
        bool usingLetter, char specificLetter, Form ownerForm) {

        // Every cell may be edited. Read-only behavior comes from the grid's Allow flags and
        // ReadOnly.
        return true;
    }

    private bool grid_AfterEdit(QuarofenGrid sender, object rowModel,
        QuarofenControlExitMode exitMode, Form ownerForm) {

        // Update totals
        recalculateTotals();

        // Navigate
        if (exitMode == QuarofenControlExitMode.Up) {
            sender.GoUp(1);
        } else if (exitMode == QuarofenControlExitMode.Down) {
            sender.GoDown(1);
        } else if (exitMode == QuarofenControlExitMode.Default) {
            // Only the Default exit mode uses the custom navigation in advanceCell. Up and Down
            // move one row. Any other mode leaves the cursor alone.
            advanceCell(sender, (IModel)rowModel);
        }

        // Accept
        return true;
    }

    private bool grid_AfterDelete(QuarofenGrid sender, Form ownerForm) {

        // Update totals
        recalculateTotals();

        // Done
        return true;
    }

    // /---------------------------------------------\
    // |  Extra data popup
    // \--------------------------------------------- 

    private void showExtraData() {

        // The popup is bound to diakRec, so its fields read and write the document record
        // directly.
        QuarofenForm popupForm = new QuarofenForm();
        popupForm.SetSize(19, 100);
        popupForm.Text = "Επιπλέον στοιχεία";

        popupForm.Say(1, 1, "Δρομολόγιο");
        popupForm.Say(2, 1, "Μετφ. μέσον");
        popupForm.Say(3, 1, "Ημ/νία εκτέλ.");

        popupForm.Get(1, 15, 4, "DROM",
            new QuarofenTextBoxValidateHandler(extraDataPopup_DromHandler)
        );
        popupForm.Get(2, 15, 4, "SHIPVIA",
            new QuarofenTextBoxValidateHandler(extraDataPopup_ShipViaHandler)
        );
        popupForm.Get(3, 15, 10, "ORDATE");

        popupForm.Show(1, 21, 24, "DROM-DESCR");
        popupForm.Show(2, 21, 24, "SHIPVIA-DESCR");

        // Load descriptions
        diakRec["DROM-DESCR"] = database.Artabl.Dromologia.GetDescription(diakRec.Dromologio);
        diakRec["SHIPVIA-DESCR"] = database.Artabl.ShippingMeans.GetDescription(diakRec.ShipVia);


        popupForm.Say(1, 48, "Σχετικό παραστατικό");

        popupForm.Say(1, 73, "Σρ");
        popupForm.Say(1, 77, "Αριθμός");
        popupForm.Say(1, 87, "Ημ/νία");

        popupForm.Get(2, 48, 4, "PO_CODE",
            new QuarofenTextBoxValidateHandler(extraDataPopup_PoCodeHandler)
        );
        popupForm.Show(2, 54, 17, "PO_CODE-DESCR");
        popupForm.Get(2, 73, 2, "PO_SEIRA");
        popupForm.Get(2, 77, 8, "PO_NUM");
        popupForm.Get(2, 87, 10, "PO_DATE");

        diakRec["PO_CODE-DESCR"] = database.Artabl.DiakinisiTypes.GetDescription(diakRec.PoCode);

        // SxetikaParastatika is shown as four 40-character slices at offsets 0, 40, 80 and 120.
        diakRec["SX_PAR_1"] = QuarofenStr.SubStr(diakRec.SxetikaParastatika, 00, 40);
        diakRec["SX_PAR_2"] = QuarofenStr.SubStr(diakRec.SxetikaParastatika, 40, 40);
        diakRec["SX_PAR_3"] = QuarofenStr.SubStr(diakRec.SxetikaParastatika, 80, 40);
        diakRec["SX_PAR_4"] = QuarofenStr.SubStr(diakRec.SxetikaParastatika, 120, 40);

        popupForm.Say(3, 48, "Σχετικά παραστατικά");
        popupForm.Get(4, 48, 40, "SX_PAR_1");
        popupForm.Get(5, 48, 40, "SX_PAR_2");
        popupForm.Get(6, 48, 40, "SX_PAR_3");
        popupForm.Get(7, 48, 40, "SX_PAR_4");


        popupForm.Line(8, 1, 100);

        popupForm.Say(9, 1, "Σχόλιο");
        popupForm.Say(10, 1, "Γραμμή 1");
        popupForm.Say(11, 1, "Γραμμή 2");
        popupForm.Say(12, 1, "Γραμμή 3");
        popupForm.Say(13, 1, "Γραμμή 4");

        // Picking a comment code fills COMMENT1 to COMMENT4 through
        // extraDataPopup_CommentCodeHandler. The four lines can also be typed directly.
        popupForm.Get(9, 15, 10, "COMMENT-CODE",
            new QuarofenTextBoxValidateHandler(extraDataPopup_CommentCodeHandler)
        );
        popupForm.Get(10, 15, 68, "COMMENT1");
        popupForm.Get(11, 15, 68, "COMMENT2");
        popupForm.Get(12, 15, 68, "COMMENT3");
        popupForm.Get(13, 15, 68, "COMMENT4");


        popupForm.Line(14, 1, 100);

        // CustomFields
        Strategies.CustomFieldsStrategy.AddCustomFieldsToForm(database, CustomFieldDomain.Diakinish, popupForm, state == ModelFormState.Showing,
            15, 1, 15, 60, 75, 4, 2, 2);

        popupForm.Bind(diakRec);

        // On Cancel only the recombination below is skipped.
        if (popupForm.ShowDialog(this) == DialogResult.Cancel) return;

        // Ok
        string n = Cv.ToString(diakRec["SX_PAR_1"]).PadRight(40) +
            Cv.ToString(diakRec["SX_PAR_2"]).PadRight(40) +
            Cv.ToString(diakRec["SX_PAR_3"]).PadRight(40) +
            Cv.ToString(diakRec["SX_PAR_4"]).PadRight(40);

        diakRec.SxetikaParastatika = n.TrimEnd();
    }

    private bool extraDataPopup_DromHandler(QuarofenTextBox sender,
        object boundObj, ref string text, Form ownerForm) {

        // The lookup is owned by the popup, not the main form, so its dialogs stay in front of the
        // popup.
        Form popupForm = sender.FindForm();
        return database.Artabl.Dromologia.UserLookupValidate(
            ref text, diakRec, "DROM-DESCR", true, popupForm
        );
    }

    private bool extraDataPopup_ShipViaHandler(QuarofenTextBox sender,
        object boundObj, ref string text, Form ownerForm) {

        Form popupForm = sender.FindForm();
        return database.Artabl.ShippingMeans.UserLookupValidate(
            ref text, diakRec, "SHIPVIA-DESCR", true, popupForm
        );
    }

    private bool extraDataPopup_PoCodeHandler(QuarofenTextBox sender,
        object boundObj, ref string text, Form ownerForm) {

        Form popupForm = sender.FindForm();
        return database.Artabl.DiakinisiTypes.UserLookupValidate(
            ref text, diakRec, "PO_CODE-DESCR", true, popupForm
        );
    }

    private bool extraDataPopup_CommentCodeHandler(QuarofenTextBox sender,
        object boundObj, ref string text, Form ownerForm) {

        Form popupForm = sender.FindForm();

        // An empty code is accepted and changes nothing.
        if (text.Length == 0) return true;

        PrimaryKey key = SearchStrategy.SearchingFor(
            database.Comments,"NCODE", text, popupForm
        );
        if (key == null) return false;

        CommentRec rec = (CommentRec)database.Comments.LoadRec(key);

        // The chosen comment's Notes are split into four lines by index 0 to 3.
        diakRec["COMMENT1"] = QuarofenStr.GetNote(rec.Notes, 0);
        diakRec["COMMENT2"] = QuarofenStr.GetNote(rec.Notes, 1);
        diakRec["COMMENT3"] = QuarofenStr.GetNote(rec.Notes, 2);
        diakRec["COMMENT4"] = QuarofenStr.GetNote(rec.Notes, 3);

        // The code field is cleared after filling, so COMMENT-CODE only picks a template and is
        // not kept. onClearRec and onLoadRec also leave it empty.
        text = String.Empty;
        return true;
    }

    // /---------------------------------------------\
    // |  Realtions
    // \--------------------------------------------- 

    private void showEntity() {

        StatefulModelForm entityForm = null;
        entityForm = new ItemForm(database);

        // Without a current row holding an item, the method returns without opening the form.
        int rowNo = grid.CurrentRowNo;
        ModelList lineRecs = diakRec.RelatedModelList("Lines");
        if (rowNo < 0 || rowNo >= lineRecs.Count) return;

        string item = Cv.ToString(lineRecs[rowNo]["ITEM"]);
        if (item.Length == 0) return;

        // Opens the item form in presentation mode on the current line's ITEM.
        entityForm.PresentationMode(new PrimaryKey("ITEM", item));
        entityForm.ShowDialog(this);
    }

    private void newLot() {

        ModelList lineRecs = diakRec.RelatedModelList("Lines");
        // The current row must be an existing line. Otherwise nothing happens.
        if (grid.CurrentRowNo < 0 || grid.CurrentRowNo >= lineRecs.Count)
            return;

        DiakinisiLineRec lineRec = (DiakinisiLineRec)lineRecs[grid.CurrentRowNo];

        // If no item has been selected, go home and leave
        if (lineRec.Item.Length == 0) {
            Quest.Inform("Πρέπει πρώτα να επιλέξετε είδος", this);
            return;
        }

        // Create a new lot
        ItemLotRec lotRec = (ItemLotRec)database.ItemLots.Create();

        // A new lot is dated today before the popup opens.
        lotRec.Creation = DateTime.Today;

        // Popup and fill form
        if (!database.ItemLots.PopupNewLot(this, lineRec.Item, lineRec.Descrip, ref lotRec)) return;

        // Ok set the line
        lineRec.LotId = lotRec.LotId;
    }

    private void serialNumbers() {

        ModelList lineRecs = diakRec.RelatedModelList("Lines");
        if (grid.CurrentRowNo < 0 || grid.CurrentRowNo >= lineRecs.Count)
            return;

        DiakinisiLineRec lineRec = (DiakinisiLineRec)lineRecs[grid.CurrentRowNo];

        // If no item has been selected, go home and leave
        if (lineRec.Item.Length == 0) {
            Quest.Inform("Πρέπει πρώτα να επιλέξετε είδος", this);
            return;
        }

        // The serial-number dialog is read-only when the document is only shown.
        ItemLineSerialNumbersForm sform = new ItemLineSerialNumbersForm(
             database, lineRec.Item, state == ModelFormState.Showing);

        sform.SerialNumbersList = lineRec.SerialNumsList;

        if (sform.ShowDialog(this) != DialogResult.OK) return;

        // The edited list is copied back only after OK.
        lineRec.SerialNumsList = sform.SerialNumbersList;

    }
    // /---------------------------------------------\
    // |  
    // \--------------------------------------------- 

    private void recalculateLine(DiakinisiLineRec lineRec) {

        decimal price = Cv.ToDecimal(lineRec["PRICE"]);
        decimal qty = Cv.ToDecimal(lineRec["QTY"]);
        // The net value is price times quantity, rounded to 4 places. For example, 2.5 × 3.333 =
        // 8.3325, and 1.23456 × 1 gives 1.2346.
        decimal netAmount = price * qty;
        netAmount = QuarofenMath.Round(netAmount, 4);
        lineRec["EXTPRICE"] = Cv.ToString(netAmount);

        // Runs on every recalculation, so stock warnings can also appear when a document loads or
        // is saved.
        checkStock(lineRec);
    }

    private void recalculateAllLines() {
        // Used on load and before every insert, update and conversion save, so stored EXTPRICE
        // values match the current price and quantity.
        foreach (DiakinisiLineRec lineRec in diakRec.RelatedModelList("Lines")) {
            recalculateLine(lineRec);
        }
    }

    private void recalculateTotals() {

        decimal subtotal;
        decimal totalWeight;
        decimal totalVolume;

        // /-----------------------------\
        // |  SubTotal                   |
        // |  Weight                     |
        // |  Volume                     |
        // \----------------------------- 

        subtotal = totalWeight = totalVolume = 0;

        // SUB-TOTAL is the sum of the lines' EXTPRICE, with no discounts or taxes added.
        foreach (DiakinisiLineRec lineRec in diakRec.RelatedModelList("Lines")) {

            decimal extPrice = Cv.ToDecimal(lineRec["EXTPRICE"]);

            // Update subtotal
            subtotal += extPrice;

            // Update weight and volume
            if (lineRec.RelatedItem != null) {
                // Weight and volume are the item's per-unit values times Qty. For example, weight
                // 2 and Qty 5 give 10. Lines without a RelatedItem keep their stored values.
                lineRec.Weight = lineRec.RelatedItem.Weight * lineRec.Qty;
                lineRec.Volume = lineRec.RelatedItem.Volume * lineRec.Qty;
            }
            totalWeight += lineRec.Weight;
            totalVolume += lineRec.Volume;
        }

        diakRec["SUB-TOTAL"] = subtotal;
        // InvoiceAmount equals the subtotal.
        diakRec.InvoiceAmount = subtotal;
        diakRec.TotalWeight = totalWeight;
        diakRec.TotalVolume = totalVolume;
    }

    private bool isWarehouseSelected() {

        // Tests the destination DiakApXvros, not the header's source ApXvros.
        if (diakRec.DiakApXvros == null || diakRec.DiakApXvros.Length == 0) {
            Quest.Inform("Πρέπει να ορίσετε Αποθήκη", this);
            return false;
        }

        return true;
    }

    private void checkStock(IModel lineRec) {
        // The check runs only when CheckStock or CheckOrderedStock is on, and it only warns. It
        // never blocks the line.
        if (!database.Environment.Flags.IsOn(EmFlags.CheckStock) &&
            !database.Environment.Flags.IsOn(EmFlags.CheckOrderedStock)) return;

        string item = Cv.ToString(lineRec["ITEM"]);
        if (item.Length == 0) return;

        ItemRec itemRec = database.Items.LoadRec(item);

        decimal qty = Cv.ToDecimal(lineRec["QTY"]);

        decimal stock = itemRec.YpoloipoQty;
        if (database.Environment.Flags.IsOn(EmFlags.CheckOrderedStock)) {
            // With CheckOrderedStock the available stock is YpoloipoQty + VOrderQty − COrderQty.
            // For example, 10 + 5 − 8 = 7, so a quantity of 8 warns.
            stock = stock + itemRec.VOrderQty - itemRec.COrderQty;
        }

        // Quantities of zero or less never warn.
        if (qty > 0 && qty > stock) {
            Quest.Inform("Δεν υπάρχει αρκετή ποσότητα στην αποθήκη\r\n\r\n" +
                itemRec.Item + " " + itemRec.Descrip, this);
        }
    }

    private void advanceCell(QuarofenGrid sender, IModel lineRec) {

        // Find the current column attribute (internal name)
        string colAttr = sender.Columns[sender.CurrentColNo].AttributeName;

        // Move  to the first column on each line
        if (database.Environment.Flags.IsOn(EmFlags.UsingBarCodeScanner)) {
            // With a scanner each edit ends on the first column below the last row, ready for the
            // next scan.
            sender.GoHome();
            sender.GoBottom();
            sender.GoDown(1);
            return;
        }

        if (database.Environment.Flags.IsOn(EmFlags.Serial)) {
            // The Serial flag turns off the column skipping below.
            sender.GoRightOrNewLine();
            return;
        }

        if (colAttr == "ITEM") {
            // Skip description
            sender.GoRight();
            sender.GoRight();
            return;
        }

        if (colAttr == "DESCRIP") {
            sender.GoRight();
            return;
        }

        // Qty -> New line
        if (colAttr == "QTY") {
            // When the line already has a price (for example, from the item's Cost), leaving QTY
            // goes to the next line's first column. A zero price sends the cursor right, to PRICE.
            if (Cv.ToDecimal(lineRec["PRICE"]) != 0 &&
                !database.Environment.Flags.IsOn(EmFlags.NavigateToDiscount)) {

                sender.GoHome();
                sender.GoDown(1);
                return;
            } else {
                sender.GoRight();
                return;
            }
        }

        // Price -> New line
        if (colAttr == "PRICE") {
            if (database.Environment.Flags.IsOn(EmFlags.NavigateToDiscount)) {
                sender.GoRight();
                return;
            } else {
                sender.GoHome();
                sender.GoDown(1);
                return;
            }
        }

        if (colAttr == "DISC" && database.Environment.Flags.IsOn(EmFlags.NavigateToDiscount)) {
            sender.GoHome();
            sender.GoDown(1);
            return;
        }

        // Columns not named above move right, or to a new line from the last column.
        sender.GoRightOrNewLine();
    }

    private void commentsButtonHandler(QuarofenButton sender, Form ownerForm) {
        showSxolia();
    }

    private void showSxolia() {

        string title = "Σχόλια - " + diakRec.GetCaption();
        string text = diakRec.Notes;

        // The notes dialog is editable only in Inserting, Editing and ConvertEditing.
        bool readOnly = (state != ModelFormState.Inserting &&
                         state != ModelFormState.Editing &&
                         state != ModelFormState.ConvertEditing);

        // Cancel keeps the old notes.
        if (!Quest.MemoEdit(title, ref text, this, readOnly)) return;

        diakRec.Notes = text;

        if (commentsButton != null) {
            // The icon shows whether the document has notes.
            commentsButton.SetIcon(diakRec.Notes.Length > 0 ?
                ButtonIcon.PencilWithText : ButtonIcon.Pencil);
        }
    }

    private void showLineSxolia() {

        ModelList lineRecs = diakRec.RelatedModelList("Lines");
        // Without a current line nothing opens. Line notes are kept on the line record itself.
        if (grid.CurrentRowNo < 0 || grid.CurrentRowNo >= lineRecs.Count)
            return;

        DiakinisiLineRec lineRec = (DiakinisiLineRec)lineRecs[grid.CurrentRowNo];

        string title = "Σχόλια Γραμμής - " + lineRec.GetCaption();
        string text = lineRec.Notes;

        bool readOnly = (state != ModelFormState.Inserting &&
                         state != ModelFormState.Editing &&
                         state != ModelFormState.ConvertEditing);

        if (!Quest.MemoEdit(title, ref text, this, readOnly)) return;

        lineRec.Notes = text;
    }

    private void printLineLabels(Strategies.ItemLinesToLabelsStrategy.LabelsType type) {
        ModelList lineRecs = diakRec.RelatedModelList("Lines");

        // All lines are passed. The strategy chosen by type decides what each label shows.
        Strategies.ItemLinesToLabelsStrategy strategy =
            Strategies.ItemLinesToLabelsStrategy.CreateStrategy(type, database.Environment, lineRecs);

        strategy.Run(this);
    }

    // /---------------------------------------------\
    // |  Popup menu
    // \--------------------------------------------- 

    protected override void getPopupMenuItems(Menu.MenuItemCollection items) {

        // The menu is built anew on each call, so the Enabled states below reflect the current
        // state.
        MenuItem mnuitemExtraData = new MenuItem(
            "Επιπλέον στοιχεία\tF5",
            delegate(object o, EventArgs a) { showExtraData(); }
        );
        MenuItem mnuitemNewLot = new MenuItem(
            "Νέα παρτίδα\tF8",
            delegate(object o, EventArgs a) { newLot(); }
        );
        MenuItem mnuitemSerialNumbers = new MenuItem(
            "Serial Numbers\tShift+F8",
            delegate(object o, EventArgs a) { serialNumbers(); }
        );
        MenuItem mnuitemShowEntity = new MenuItem(
            "Εμφάνιση είδους\tF7",
            delegate(object o, EventArgs a) { showEntity(); }
        );
        MenuItem mnuitemSxolia = new MenuItem(
            "Σχόλια\tAlt+S",
            delegate(object o, EventArgs a) { showSxolia(); }
        );
        MenuItem mnuitemLineSxolia = new MenuItem(
            "Σχόλια γραμμής\tCtrl+Alt+S",
            delegate(object o, EventArgs a) { showLineSxolia(); }
        );
        MenuItem mnuitemPrint = new MenuItem(
            "Εκτύπωση\tCtrl+P",
            delegate(object o, EventArgs a) { print(); }
        );
        MenuItem mnuitemPrintLabel = new MenuItem(
            "Εκτύπωση ετικεττών");

        mnuitemPrintLabel.MenuItems.Add(new MenuItem(
            "Ειδών",
            delegate(object o, EventArgs a) { printLineLabels(Strategies.ItemLinesToLabelsStrategy.LabelsType.Items); }
            ));
        mnuitemPrintLabel.MenuItems.Add(new MenuItem(
            "Παρτίδων",
            delegate(object o, EventArgs a) { printLineLabels(Strategies.ItemLinesToLabelsStrategy.LabelsType.Lots); }
            ));
        mnuitemPrintLabel.MenuItems.Add(new MenuItem(
            "Διαστάσεων",
            delegate(object o, EventArgs a) { printLineLabels(Strategies.ItemLinesToLabelsStrategy.LabelsType.Dimensions); }
            ));


        bool editing = state == ModelFormState.Inserting || state == ModelFormState.Editing
            || state == ModelFormState.ConvertEditing;

        // New lot requires the lot license and an editing state. Print follows the same states as
        // Ctrl+P. The other items are always enabled and apply their own checks when run.
        mnuitemNewLot.Enabled = database.Environment.License.Special_ItemLots & editing;
        mnuitemPrint.Enabled = state == ModelFormState.Editing
            || state == ModelFormState.Showing;

        items.Add(mnuitemExtraData);
        items.Add(mnuitemNewLot);
        items.Add(mnuitemSerialNumbers);
        items.Add(mnuitemSxolia);
        items.Add(mnuitemLineSxolia);
        items.Add("-");
        items.Add(mnuitemShowEntity);
        items.Add("-");
        items.Add(mnuitemPrint);
        items.Add(mnuitemPrintLabel);
    }

    private void print() {

        // Confirm
        if (!Quest.Confirm(diakRec.PrnFlag > 0 ?
            "Το παραστατικό έχει εκτυπωθεί ήδη\r\nΝα εκτυπωθεί πάλι;" :
            "Να εκτυπωθεί το παραστατικό;", this)) return;

        try {
            diakRec.Print(false);
        } catch (Exception e) {
            // A failed print is reported and the document is not marked as printed.
            Quest.Inform(e.Message, this, "Εκτύπωση");
            return;
        }

        // Done
        diakRec.MarkAsPrinted();
    }

    // /---------------------------------------------\
    // |  CRUD
    // \--------------------------------------------- 

    protected override void onClearRec() {

        // Both records are emptied, so a later update or delete cannot act on a document left over
        // from before.
        diakRec.Clear();
        diakRec.ClearLines();

        originalDiakRec.Clear();
        originalDiakRec.ClearLines();

        diakRec.InvSeira = 1;
        diakRec["INVDTE"] = DateTime.Today;
        diakRec["INVTIME"] = DateTime.Now.ToString("HH:mm");
        diakRec["INVCODE-DESCR"] = String.Empty;

        // The source warehouse comes from the environment's StorageCode. DaApo is built from its
        // three address parts.
        diakRec.ApXvros = database.Environment.StorageCode;
        ArtablRec whRec = (ArtablRec)database.Artabl.Warehouses.LoadRec(database.Environment.StorageCode);
        if (whRec != null) {
            diakRec.DaApo = whRec.PaPar01 + " " + whRec.PaPar02 + " " + whRec.PaPar03;
            // Collapses a double space left by an empty middle part. For example, "A", "" and "C"
            // become "A  C", then "A C".
            diakRec.DaApo = diakRec.DaApo.Replace("  ", " ");
        }

        diakRec.DaSkopos = "ΕΝΔΟΔΙΑΚΙΝΗΣΗ";

        // The destination starts empty, so line entry stays blocked until a warehouse is chosen.
        diakRec.DiakApXvros = String.Empty;
        diakRec["DIAKAPX-DESCR"] = String.Empty;

        diakRec["SUB-TOTAL"] = 0;

        diakRec["COMMENT-CODE"] = String.Empty;
        diakRec["COMMENT1"] = String.Empty;
        diakRec["COMMENT2"] = String.Empty;
        diakRec["COMMENT3"] = String.Empty;
        diakRec["COMMENT4"] = String.Empty;

        // The default shipping means comes from company settings, along with its description.
        diakRec.ShipVia = database.CompanySettings.DiakinisiDefaultShipVia;
        diakRec["SHIPVIA-DESCR"] = database.Artabl.ShippingMeans.GetDescription(diakRec.ShipVia);

        if (commentsButton != null) {
            commentsButton.SetIcon(ButtonIcon.Pencil);
        }
    }

    protected override void onLoadRec(PrimaryKey idValues) {

        // Only diakRec's load result is checked. A missing document raises an exception with a
        // message.
        if (!diakRec.LoadRec(idValues))
            throw new Exception("Το παραστατικό δεν βρέθηκε!");
        diakRec.LoadLines();

        // The same key loads the stored copy used by updates, deletes and conversion.
        originalDiakRec.LoadRec(idValues);
        originalDiakRec.LoadLines();

        // Default initialization
        diakRec["INVCODE-DESCR"] = database.Artabl.DiakinisiTypes.GetDescription(diakRec.InvCode);

        diakRec["DIAKAPX-DESCR"] = database.Artabl.Warehouses.GetDescription(diakRec.DiakApXvros);

        // -------- Comments --------
        string storedComments = diakRec.LoadComment();
        diakRec["COMMENT-CODE"] = String.Empty;
        diakRec["COMMENT1"] = QuarofenStr.GetNote(storedComments, 0);
        diakRec["COMMENT2"] = QuarofenStr.GetNote(storedComments, 1);
        diakRec["COMMENT3"] = QuarofenStr.GetNote(storedComments, 2);
        diakRec["COMMENT4"] = QuarofenStr.GetNote(storedComments, 3);

        // -------- Other docs --------
        diakRec["SX_PAR_1"] = QuarofenStr.SubStr(diakRec.SxetikaParastatika, 00, 40);
        diakRec["SX_PAR_2"] = QuarofenStr.SubStr(diakRec.SxetikaParastatika, 40, 40);
        diakRec["SX_PAR_3"] = QuarofenStr.SubStr(diakRec.SxetikaParastatika, 80, 40);
        diakRec["SX_PAR_4"] = QuarofenStr.SubStr(diakRec.SxetikaParastatika, 120, 40);

        // Lines and totals are recalculated so the grid and total reflect current values.
        recalculateAllLines();
        recalculateTotals();

        if (commentsButton != null) {
            commentsButton.SetIcon(diakRec.Notes.Length > 0 ?
                ButtonIcon.PencilWithText : ButtonIcon.Pencil);
        }
    }

    protected override void onInsertRec() {

        // Numbering, insert, comment and Post run inside one transaction. Any failure rolls them
        // all back and the exception is rethrown.
        database.Driver.BeginTransaction();
        try {
            recalculateAllLines();

            recalculateTotals();

            // Get a valid invoice no (it might has been skipped)
            while (EmLogic.InvoiceExists(
              database, Artabl.Pin.DiakinisiTypes, diakRec.RelatedInvCode, diakRec.InvSeira, diakRec.InvNo)) {

                diakRec.InvNo++;
            }

            // Mark LastInvoiceNum in artabl
            EmLogic.SetLastInvoiceNum(
                database, Artabl.Pin.DiakinisiTypes, diakRec.RelatedInvCode, diakRec.InvSeira, diakRec.InvNo);

            // Insert invoice
            diakRec.Insert();
            diakRec.InsertLines();

            // Insert comment
            string storedComments =
                Cv.ToString(diakRec["COMMENT1"]).PadRight(68) +
                Cv.ToString(diakRec["COMMENT2"]).PadRight(68) +
                Cv.ToString(diakRec["COMMENT3"]).PadRight(68) +
                Cv.ToString(diakRec["COMMENT4"]).PadRight(68);

            if (storedComments.Trim().Length > 0) {
                diakRec.SaveComment(storedComments);
            }

            // Post(true) follows the insert. Update and delete call Post(false) on the stored copy
            // before deleting its rows.
            diakRec.Post(true);

            database.Driver.CommitTransaction();

        } catch (Exception ex) {
            database.Driver.RollbackTransaction();
            throw ex;
        }

        // /-----------------------------\
        // |  Optional Direct print      |  After the transaction
        // \----------------------------- 

        try {
            // Printing runs after the commit, so a print failure reports a message but the saved
            // document stays.
            if (database.Environment.Flags.IsOn(EmFlags.DirectPrint) && diakRec.Print(true)) {
                diakRec.MarkAsPrinted();
            }
        } catch (Exception ex) {
            Quest.Inform("Η εγγραφή καταχωρήθηκε, αλλά παρουσιάστηκε σφάλμα " +
                "κατά την εκτύπωση:\r\n" + ex.Message, this);
        }
    }

    protected override void onSaveConvertedRec() {

        // Same steps as onInsertRec, with updateConvertedRec inside the same transaction. The
        // source document's changes commit or roll back together with the new one.
        database.Driver.BeginTransaction();
        try {
            recalculateAllLines();

            recalculateTotals();

            // Get a valid invoice no (it might has been skipped)
            while (EmLogic.InvoiceExists(
              database, Artabl.Pin.DiakinisiTypes, diakRec.RelatedInvCode, diakRec.InvSeira, diakRec.InvNo)) {

                diakRec.InvNo++;
            }

            // Mark LastInvoiceNum in artabl
            EmLogic.SetLastInvoiceNum(
                database, Artabl.Pin.DiakinisiTypes, diakRec.RelatedInvCode, diakRec.InvSeira, diakRec.InvNo);


            // Insert record into the database
            diakRec.Insert();
            diakRec.InsertLines();

            // Insert comment
            string storedComments =
                Cv.ToString(diakRec["COMMENT1"]).PadRight(68) +
                Cv.ToString(diakRec["COMMENT2"]).PadRight(68) +
                Cv.ToString(diakRec["COMMENT3"]).PadRight(68) +
                Cv.ToString(diakRec["COMMENT4"]).PadRight(68);

            if (storedComments.Trim().Length > 0) {
                diakRec.SaveComment(storedComments);
            }

            // Update Finance
            diakRec.Post(true);

            // Update converted
            updateConvertedRec();

            // Commit
            database.Driver.CommitTransaction();

        } catch (Exception ex) {
            database.Driver.RollbackTransaction();
            throw ex;
        }

        // /-----------------------------\
        // |  Optional Direct print      |  After the transaction
        // \----------------------------- 

        try {
            if (database.Environment.Flags.IsOn(EmFlags.DirectPrint) && diakRec.Print(true)) {
                diakRec.MarkAsPrinted();
            }
        } catch (Exception ex) {
            Quest.Inform("Η εγγραφή καταχωρήθηκε, αλλά παρουσιάστηκε σφάλμα " +
                "κατά την εκτύπωση:\r\n" + ex.Message, this);
        }

    }

    /// <summary>
    /// originalDiakRec still holds the source document loaded before conversion started, so every
    /// change here applies to the source.
    /// </summary>
    private void updateConvertedRec() {

        // Mark PX lines of originalDiakRec as converted
        foreach (DiakinisiLineRec lineRec in diakRec.RelatedModelList("Lines")) {
            // Each new line's quantity is marked as converted on the source's lines for the same
            // item.
            originalDiakRec.ConvertQty(lineRec.Item, lineRec.Qty);
        }

        // Update status
        bool fullyConv = originalDiakRec.IsFullyConverted();

        // Update PoCode, etc
        originalDiakRec.PoCode = diakRec.InvCode;
        originalDiakRec.PoSeira = diakRec.InvSeira;
        originalDiakRec.PoNum = diakRec.InvNo;
        originalDiakRec.PoDate = diakRec.InvDate;

        // Update Signature and Ekkremei flags
        originalDiakRec.Signature = fullyConv ? 2 : 1;
        originalDiakRec.Ekkremei = fullyConv ? 1 : 0;

        // Update original rec
        originalDiakRec.Update(new string[] { "PO_CODE", "PO_SEIRA",
                "PO_NUM", "PO_DATE", "SIGNATURE", "EKREMEI" });


        // Update converted lines
        originalDiakRec.DeleteLines();
        originalDiakRec.InsertLines();

        // Delete original
        if (originalDelete & fullyConv) {
            originalDiakRec.Post(false);
            originalDiakRec.Delete();
            originalDiakRec.DeleteLines();
            originalDiakRec.DeleteComment();
        }
    }

    private void verifyModificationAllowed() {

        // /-----------------------------\
        // |  If the record not printed  |  So modify it
        // \----------------------------- 

        if (originalDiakRec.PrnFlag == 0) return;


        // /-----------------------------\
        // |  Type definition says no    |  Never allow modifications
        // \----------------------------- 

        Em.Artabl.Records.DiakinisiTypeArtablRec typeRec = (Em.Artabl.Records.DiakinisiTypeArtablRec)database.Artabl.DiakinisiTypes.LoadRec(originalDiakRec.InvCode);

        // A missing type record blocks the change with an exception.
        if (typeRec == null) throw new Exception("Δεν βρέθηκε ο κωδικός παραστατικού " + originalDiakRec.InvCode);

        if (typeRec.ModificationAllowed_Never) throw new Exception("Απαγορεύεται η μεταβολή του εκτυπωμένου παραστατικού");

        // The type can forbid changes to printed documents or allow them outright. Otherwise the
        // user's rights decide.
        if (typeRec.ModificationAllowed_Always) return;


        // /-----------------------------\
        // |  Check operator's right     |  
        // \----------------------------- 

        bool superuser, userHasRight;

        superuser = database.Environment.User.Administrator;

        userHasRight = EvriRio.UserRightsMapper.HasRight(
            database.Environment.User.Rights,
            UserRight.Em_Txns_Transfers_Update_Printed
        );

        // An administrator, or a user with the right to update printed transfers, may proceed.
        // Anyone else gets an exception.
        if (!(superuser || userHasRight)) {
            throw new Exception("Δεν έχετε δικαίωμα μεταβολής του εκτυπωμένου παραστατικού");
        }

        // Ok
    }

    /// <summary>
    /// An update replaces the stored document. The old header, lines and comment are deleted, then
    /// diakRec is inserted again under its key. Deleting first keeps the unchanged key from
    /// colliding.
    /// </summary>
    protected override void onUpdateRec() {

        database.Driver.BeginTransaction();
        try {
            if (originalDiakRec == null)
                throw new Exception("Το αυθεντικό παραστατικό δεν βρέθηκε!");

            // The exception from verifyModificationAllowed is caught below, so the transaction is
            // rolled back before anything is deleted.
            verifyModificationAllowed();

            // Be sure to have finance up to date
            originalDiakRec.Post(false);

            // Delete the original record
            originalDiakRec.Delete();
            originalDiakRec.DeleteLines();
            originalDiakRec.DeleteComment();

            recalculateAllLines();

            recalculateTotals();

            // Insert record into the database
            diakRec.Insert();
            diakRec.InsertLines();

            // Insert comment
            string storedComments =
                Cv.ToString(diakRec["COMMENT1"]).PadRight(68) +
                Cv.ToString(diakRec["COMMENT2"]).PadRight(68) +
                Cv.ToString(diakRec["COMMENT3"]).PadRight(68) +
                Cv.ToString(diakRec["COMMENT4"]).PadRight(68);

            if (storedComments.Trim().Length > 0) {
                diakRec.SaveComment(storedComments);
            }

            // Update Finance
            diakRec.Post(true);

            // Commit
            database.Driver.CommitTransaction();

        } catch (Exception ex) {
            database.Driver.RollbackTransaction();
            throw ex;
        }
    }

    protected override void onDeleteRec() {

        // The same checks and deletions as onUpdateRec, without inserting anything afterwards.
        database.Driver.BeginTransaction();
        try {
            if (originalDiakRec == null) throw new Exception("Το αυθεντικό παραστατικό δεν βρέθηκε!");

            verifyModificationAllowed();

            // Remove finance
            originalDiakRec.Post(false);

            // Delete the original record
            originalDiakRec.Delete();
            originalDiakRec.DeleteLines();
            originalDiakRec.DeleteComment();

            // Commit
            database.Driver.CommitTransaction();

        } catch (Exception ex) {
            database.Driver.RollbackTransaction();
            throw ex;
        }
    }

    // /---------------------------------------------\
    // |  Screen layout
    // \--------------------------------------------- 

    protected override void onDrawScreen() {

        // A 22-row by 100-column layout. The grid drawn later at row 7 with 14 rows fills the
        // space between the rules at rows 6 and 21.
        SetSize(22, 100);

        Say(1, 1, "Παραστ.");
        Say(1, 47, "Σειρά");
        Say(1, 57, "Α/Α");

        Line(2, 1, 100);

        Say(3, 1, "Προς");
        Say(4, 1, "Τίτλος");
        Say(5, 1, "Ημ/νία");

        Say(3, 54, "Τόπος αποστολής");
        Say(4, 54, "Τόπος προορισμού");
        Say(5, 54, "Σκοπός διακ/σης");

        Line(6, 1, 100);
        Line(21, 1, 100);

        Say(22, 72, "Σύνολο");
    }

    protected override void onDoRecordGets(ModelFormState state) {

        // Production mode
        QuarofenTextBox invCodeGet = Get(1, 10, 4, "INVCODE",
            new QuarofenTextBoxValidateHandler(invCodeHandler)
        );
        Show(1, 16, 28, "INVCODE-DESCR");

        QuarofenTextBox seiraGet = Get(1, 52, 2, "SEIRA",
            new QuarofenTextBoxValidateHandler(seiraHandler)
        );
        QuarofenTextBox invNoGet = Get(1, 61, 8, "INVNO",
            new QuarofenTextBoxValidateHandler(invNoHandler)
        );

        commentsButton = Button(1, 73, 3, String.Empty, false,
            new QuarofenButtonClickHandler(commentsButtonHandler));
        commentsButton.TabStop = false;
        commentsButton.SetIcon(diakRec.Notes.Length > 0 ?
                ButtonIcon.PencilWithText : ButtonIcon.Pencil);

        PopupMenuButton(1, 77, 12, "Επιλογές");

        // Refine AllowEdit feature
        invCodeGet.AllowEdit = (state == ModelFormState.Inserting);
        seiraGet.AllowEdit = (state == ModelFormState.Inserting
            || state == ModelFormState.ConvertEditing);
        invNoGet.AllowEdit = (state == ModelFormState.Inserting);


        QuarofenTextBox diakApxGet = Get(3, 10, 4, "DIAKAPX",
            new QuarofenTextBoxValidateHandler(diakApxCodeHandler)
        );
        Show(4, 10, 30, "DIAKAPX-DESCR");
        Get(5, 10, 10, "INVDTE",
            new QuarofenTextBoxValidateHandler(invDateHandler)
        );

        // Refine AllowEdit feature
        diakApxGet.AllowEdit = (state == ModelFormState.Inserting ||
            state == ModelFormState.Editing);


        Get(3, 70, 30, "DA_APO");
        Get(4, 70, 30, "DA_PROS");
        Get(5, 70, 30, "DA_SKOPOS");


        // Grid edit rights are granted in all three editing states.
        grid = Grid(7, 1, 14, 100, "Lines", gridColumns, database.DiakinisiLines);

        grid.AllowAppend = (state == ModelFormState.Inserting
            || state == ModelFormState.Editing || state == ModelFormState.ConvertEditing);

        grid.AllowEdit = (state == ModelFormState.Inserting
            || state == ModelFormState.Editing || state == ModelFormState.ConvertEditing);

        grid.AllowMoveRow = (state == ModelFormState.Inserting
            || state == ModelFormState.Editing || state == ModelFormState.ConvertEditing);

        grid.AllowDelete = (state == ModelFormState.Inserting
            || state == ModelFormState.Editing || state == ModelFormState.ConvertEditing);

        // Handlers are attached to the grid created just above. Each redraw makes a new grid.
        grid.BeforeEdit += new QuarofenGridBeforeEditHandler(grid_BeforeEdit);
        grid.AfterEdit += new QuarofenGridAfterEditHandler(grid_AfterEdit);
        grid.AfterDelete += new QuarofenGridAfterDeleteHandler(grid_AfterDelete);

        grid.ShowRowNumbers = true;

        Show(22, 85, 15, "INVAMT", 2, HorizontalAlignment.Right);
    }

    protected override void onDoRecordShows() {

        // Read-only layout for showing a document. The DA_ fields start one column further right
        // than in the editable layout.
        Show(1, 10, 4, "INVCODE");
        Show(1, 16, 28, "INVCODE-DESCR");

        Show(1, 52, 2, "SEIRA");
        Show(1, 61, 8, "INVNO", 0, HorizontalAlignment.Right);

        commentsButton = Button(1, 73, 3, String.Empty, false,
            new QuarofenButtonClickHandler(commentsButtonHandler));
        commentsButton.TabStop = false;
        commentsButton.SetIcon(diakRec.Notes.Length > 0 ?
                ButtonIcon.PencilWithText : ButtonIcon.Pencil);

        PopupMenuButton(1, 77, 12, "Επιλογές");

        Show(3, 10, 4, "DIAKAPX");
        Show(4, 10, 30, "DIAKAPX-DESCR");
        Show(5, 10, 10, "INVDTE");

        Show(3, 71, 30, "DA_APO");
        Show(4, 71, 30, "DA_PROS");
        Show(5, 71, 30, "DA_SKOPOS");

        grid = Grid(7, 1, 14, 100, "Lines", gridColumns, database.DiakinisiLines);
        // The grid is set read-only, so cell validators and edit events do not apply here.
        grid.ReadOnly = true;
        grid.ShowRowNumbers = true;

        Show(22, 85, 15, "INVAMT", 2, HorizontalAlignment.Right);
    }
}
}

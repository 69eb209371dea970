/*
 * Hosts one correction document, a header record plus a grid of item lines, in a stateful entry
 * form. It keeps two copies of the record: corrRec, which the user edits, and originalCorrRec,
 * which holds the record as loaded. Validators bound to header fields and grid columns fill lines
 * from item lookups and recompute them as values change. Each line change runs recalculateLine and
 * then recalculateTotals, which sums EXTPRICE into the header totals. Insert, update and delete
 * each run in one database transaction; update and delete reverse and remove the stored copy
 * through originalCorrRec. Keyboard shortcuts and a popup menu reach lot, serial-number, comment,
 * print and label actions, each limited by the form state.
 */
using System;
using System.Windows.Forms;
using EvriRio;
using Em.Artabl;
using Em.Artabl.Records;
using Em.Strategies;

namespace Em
{
  public class CorrectionForm : StatefulModelForm
  {
    /// <summary>
    /// Set once in the constructor and read throughout for tables, company settings, environment
    /// flags and license switches.
    /// </summary>
    private EmDatabase database;
    private CorrectionRec corrRec;            // the hosted rec in its current state
    /// <summary>
    /// onLoadRec fills this from the same key as corrRec, so update and delete work on what is
    /// stored, not on the user's edits.
    /// </summary>
    private CorrectionRec originalCorrRec;    // the hosted rec in its original state (before update or delete)
    /// <summary>
    /// Replaced each time onDoRecordGets or onDoRecordShows runs; the key and menu actions use its
    /// CurrentRowNo as an index into corrRec's "Lines" list.
    /// </summary>
    private QuarofenGrid grid;
    /// <summary>
    /// Built once in the constructor and handed to every grid the form creates.
    /// </summary>
    private QuarofenGridColumnCollection gridColumns;
    /// <summary>
    /// Stays null until a gets or shows pass has drawn the header, which is why icon updates check
    /// it first.
    /// </summary>
    private QuarofenButton commentsButton;

    //////////////////////////////////////////////////////////////////////////////////////
    // constructor
    public CorrectionForm(EmDatabase database)
    {
      this.database = database;
      this.Caption = "Διορθώσεις";
      this.allowConversion = false;
      this.requireF10forReads = true;
      this.validateReadsCancelation = true;

      // Columns must exist before any grid is built, and the records must exist before onClearRec,
      // which clears and fills them.
      prepareGridColumns();
      onDrawScreen();
      // Both copies come from the Corrections table, so they share its shape and can be loaded
      // from the same primary key.
      corrRec = (CorrectionRec)database.Corrections.Create();
      originalCorrRec = (CorrectionRec)database.Corrections.Create();

      onClearRec();
    }

    //////////////////////////////////////////////////////////////////////////////////////
    private void prepareGridColumns()
    {
      gridColumns = new QuarofenGridColumnCollection();

      // The column order matters: advanceCell steps right twice from ITEM to reach QTY, skipping
      // DESCRIP.
      gridColumns.Add(new QuarofenGridColumn("ITEM", "Κωδικός", 18, this.itemCodeValid));
      gridColumns.Add(new QuarofenGridColumn("DESCRIP", "Περιγραφή", 35, this.itemDescripValid));
      gridColumns.Add(new QuarofenGridColumn("QTY", "Ποσότητα", 12, 3, HorizontalAlignment.Right, this.itemQtyValid));
      gridColumns.Add(new QuarofenGridColumn("PRICE", "Τιμή", 12, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right, this.itemPriceValid));
      gridColumns.Add(new QuarofenGridColumn("EXTPRICE", "Καθαρή αξία", 15, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right, this.itemExtPriceValid));
      // Optional columns are added only when both the license and the environment flag allow them,
      // and always after the five fixed columns, so those keep their positions.
      if (database.Environment.License.Special_ManyWarehouses && database.Environment.Flags.IsOn(EmFlags.ShowWarehouseColumn))
        gridColumns.Add(new QuarofenGridColumn("APXVROS", "Χώρος", 5, this.itemXvrosValid));
      if (database.Environment.Flags.IsOn(EmFlags.ShowDimensionsColumns) && database.Environment.License.Special_ItemDimensions)
      {
        gridColumns.Add(new QuarofenGridColumn("DIM_COLOR", "Χρώμα", 4, this.itemDimColorValid));
        gridColumns.Add(new QuarofenGridColumn("DIM_SIZE", "Μέγεθος", 4, this.itemDimSizeValid));
        gridColumns.Add(new QuarofenGridColumn("DIM_3D", "Δ.3", 4, this.itemDim3DValid));
      }
      if (database.Environment.Flags.IsOn(EmFlags.ShowLotColumns) && database.Environment.License.Special_ItemLots)
        gridColumns.Add(new QuarofenGridColumn("LOT_ID", "Αρ. Παρτίδας", 18, this.itemLotValid));
      if (database.Environment.Flags.IsOn(EmFlags.ShowRefColumns))
        gridColumns.Add(new QuarofenGridColumn("REFERENCE", "Αναφορά", 30, -1, HorizontalAlignment.Left, null));
    }

    public override IModel IModel
    {
      // The form exposes only the working copy; originalCorrRec is never handed out.
      get { return this.corrRec; }
    }

    //////////////////////////////////////////////////////////////////////////////////////
    private void itemRecToTxnLineRec(ItemRec itemRec, string dimColorCode, string dimSizeCode, string dim3dCode, IModel lineRec)
    {
      // With a barcode scanner each scan starts at quantity 1; otherwise the item's InitialQty is
      // used. For example, InitialQty 6 and Cost 2.50 give EXTPRICE 15.00.
      decimal qty = database.Environment.Flags.IsOn(EmFlags.UsingBarCodeScanner) ? 1 : itemRec.InitialQty;
      decimal price = itemRec.Cost;

      lineRec["ITEM"] = itemRec.Item;
      lineRec["DESCRIP"] = itemRec.Descrip;
      lineRec["QTY"] = qty;
      lineRec["PRICE"] = price;
      // This product is not rounded; itemCodeValid follows with recalculateLine, which overwrites
      // it with the rounded value.
      lineRec["EXTPRICE"] = qty * price;
      // The warehouse comes from the environment's StorageCode, not from the item.
      lineRec["APXVROS"] = this.database.Environment.StorageCode;
      lineRec["SHELF"] = itemRec.Shelf;
      lineRec["DIM_COLOR"] = dimColorCode;
      lineRec["DIM_SIZE"] = dimSizeCode;
      lineRec["DIM_3D"] = dim3dCode;

      // The item note pops up only when the flag is on and the note is not blank after trimming.
      if (database.Environment.Flags.IsOn(EmFlags.ShowComments) && itemRec.Notes.Trim().Length > 0)
        Quest.Inform(itemRec.Notes, this, "Σχόλιο είδους");
    }

    //////////////////////////////////////////////////////////////////////////////////////

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // The three state groups are worked out once per key press and then shared by the checks
      // below.
      bool hostingTransactionInState_NewChanged = (state == ModelFormState.Inserting || state == ModelFormState.Editing || state == ModelFormState.ConvertEditing);
      bool hostingTransactionInState_Show = (state == ModelFormState.Showing);
      bool hostingTransactionInState_Modify_Show = (state == ModelFormState.Editing || state == ModelFormState.Showing);

      // F7 and F8 act only while the document is being entered or edited; in other states they
      // fall through to the base class.
      if (hostingTransactionInState_NewChanged && keyData == Keys.F7)
      {
        showEntity();
        return true;
      }
      if (hostingTransactionInState_NewChanged && keyData == Keys.F8)
      {
        newLot();
        return true;
      }
      // Shift+F8 also works in Showing, where serialNumbers opens its dialog read-only.
      if ((hostingTransactionInState_NewChanged || hostingTransactionInState_Show) && keyData == (Keys.F8 | Keys.Shift))
      {
        serialNumbers();
        return true;
      }
      if (hostingTransactionInState_Modify_Show && keyData == (Keys.P | Keys.Control))
      {
        print();
        return true;
      }
      // Alt+S and Ctrl+Alt+S are handled in every state, because the comment editors decide for
      // themselves whether to open read-only.
      if (keyData == (Keys.S | Keys.Alt))
      {
        showSxolia();
        return true;
      }
      if (keyData == (Keys.S | Keys.Control | Keys.Alt))
      {
        showLineSxolia();
        return true;
      }

      return base.ProcessCmdKey(ref msg, keyData);
    }

    //////////////////////////////////////////////////////////////////////////////////////

    #region Validators

    private bool invCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      // An empty document code is rejected before any lookup is made.
      if (text.Length == 0)
        return false;

      string searchDescr = string.Empty;
      // The user lookup may show a chooser; a null result means nothing was picked, so the entry
      // is rejected.
      CorrectionTypeArtablRec rec = (CorrectionTypeArtablRec)database.Artabl.CorrectionTypes.UserLookup(text, searchDescr, (Form)this);
      if (rec == null)
        return false;

      // The typed text is replaced by the type's own code, and the description and suggested
      // series are copied in. A SuggestedSeries of 0 becomes series 1.
      text = rec.PaCode;
      corrRec["INVCODE-DESCR"] = rec.PaDescr;
      corrRec.InvSeira = Math.Max(rec.SuggestedSeries, 1);

      return true;
    }

    //////////////////////////////////////////////////////////////////////////////////////

    private bool seiraHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      // An empty series is filled in as 1 and accepted.
      if (text.Length == 0)
      {
        text = "1";
        return true;
      }

      int num = Cv.ToInteger(text);
      // Only series 1 to 15 are accepted; for example, "16" and "0" are rejected.
      if (num < 1 || num > 15)
        return false;

      // update Invoice No when changing series
      if (state == ModelFormState.Inserting || state == ModelFormState.ConvertEditing)
        corrRec.InvNo = EmLogic.GetNextInvoiceNum(database, Pin.CorrectionTypes, corrRec.RelatedInvCode, num);

      return true;
    }

    //////////////////////////////////////////////////////////////////////////////////////

    private bool invNoHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      // The number can be changed only while inserting; in every other state this validator
      // rejects the entry.
      if (state == ModelFormState.Inserting)
      {
        // Without a two-character code and its related code the next number can't be checked, so
        // the user is told to enter the code first and the field is let through.
        if (corrRec.InvCode.Length != 2 || corrRec.RelatedInvCode == null)
        {
          Quest.Inform("Πρέπει πρώτα να συμπληρώσετε κωδικό παραστατικού.", this);
          return true;
        }

        int num = Cv.ToInteger(text);
        // A number of 0 is rejected.
        if (num == 0)
          return false;

        // The key is built from code, series and number; a document already stored under it blocks
        // reuse of the number.
        PrimaryKey pk = new PrimaryKey();
        pk["INVCODE"] = corrRec.InvCode;
        pk["SEIRA"] = corrRec.InvSeira;
        pk["INVNO"] = num;
        if (corrRec.Table.RecExists(pk))
        {
          Quest.Inform("Το παραστατικό με αυτόν τον αριθμό υπάρχει ήδη.", this);
          return false;
        }

        // Number 1 skips the sequence check. For higher numbers, a value other than the expected
        // next one needs confirmation: if 42 is expected and 45 is typed, declining the prompt
        // rejects 45.
        if (num > 1)
        {
          int expectedNum = EmLogic.GetNextInvoiceNum(database, Pin.CorrectionTypes, corrRec.RelatedInvCode, corrRec.InvSeira);
          if (num != expectedNum)
            if (!Quest.Confirm("Ο αριθμός θα έπρεπε να είναι " + expectedNum + "\r\n\r\nΕίστε σίγουρος;", this))
              return false;
        }

        return true;
      }

      return false;
    }

    //////////////////////////////////////////////////////////////////////////////////////

    private bool invDateHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      // A result equal to DateTime.MinValue counts as no date and is rejected.
      DateTime dt = Cv.ToDateTime(text);
      if (dt == DateTime.MinValue)
        return false;

      // Dates after the license expiry are refused first, then dates that database.Year does not
      // contain.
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

      // The future-date and past-date warnings appear only when the date differs from the stored
      // one; in both cases the date is still accepted, and today's date passes silently.
      if (dt.Date != corrRec.InvDate.Date)
      {
        if (dt.Date > DateTime.Today)
          Quest.Inform("Προσοχή! Μελλοντική ημερομηνία", this);
        else if (dt.Date < DateTime.Today)
          Quest.Inform("Προσοχή! Η ημερομηνία έχει παρέλθει", this);
      }

      // The text is rewritten in the form Cv.ToString gives, so the field shows one consistent
      // format.
      text = Cv.ToString(dt);
      return true;
    }

    //////////////////////////////////////////////////////////////////////////////////////

    private bool itemCodeValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      CorrectionLineRec lineRec = (CorrectionLineRec)boundObj;

      // An empty item code is rejected rather than clearing the line.
      if (text.Length == 0)
        return false;

      // resolve possible barcodes
      string itemCode = string.Empty;
      string dimColorCode = string.Empty;
      string dimSizeCode = string.Empty;
      string dim3dCode = string.Empty;
      ItemCodeSearchStrategy strategy = new ItemCodeSearchStrategy(database);
      // The search may turn a barcode into an item code plus up to three dimension codes, possibly
      // through a popup; if it fails, the entry is rejected.
      if (!strategy.SearchWithPopup(text, ref itemCode, ref dimColorCode, ref dimSizeCode, ref dim3dCode, this))
        return false;

      ItemRec itemRec = database.Items.LoadRec(itemCode);
      if (itemRec == null)
      {
        Quest.Inform("Το είδος '" + itemCode + "' δεν βρέθηκε", this);
        return false;
      }

      // Blocked items can't be put on a correction line.
      if (QuarofenStr.Yes(itemRec.Blocked))
      {
        Quest.Inform("Το είδος είναι μπλοκαρισμένο", this);
        return false;
      }

      itemRecToTxnLineRec(itemRec, dimColorCode, dimSizeCode, dim3dCode, lineRec);
      // Replacing the typed text with the item code means a scanned barcode ends up stored as the
      // item code.
      text = itemRec.Item;

      recalculateLine(lineRec);
      recalculateTotals();

      return true;
    }

    //////////////////////////////////////////////////////////////////////////////////////

    private bool itemDescripValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      CorrectionLineRec lineRec = (CorrectionLineRec)boundObj;
      if (text.Length > 0)
      {
        // Only text that starts or ends with "?" starts a search by description; any other text is
        // kept as a free description.
        if (text.StartsWith("?") || text.EndsWith("?"))
        {
          PrimaryKey pk = SearchStrategy.SearchingFor(database.Items, "DESCRIP", text, this);
          if (pk == null)
            return false;

          ItemRec itemRec = (ItemRec)database.Items.LoadRec(pk);
          if (itemRec == null)
            return false;

          if (QuarofenStr.Yes(itemRec.Blocked))
          {
            Quest.Inform("Το είδος είναι μπλοκαρισμένο", this);
            return false;
          }

          // An item found by description gets no dimension codes, and this path returns without
          // the recalculateLine and recalculateTotals calls below.
          itemRecToTxnLineRec(itemRec, string.Empty, string.Empty, string.Empty, lineRec);
          text = itemRec.Descrip;
          return true;
        }
      }

      recalculateLine(lineRec);
      recalculateTotals();
      return true;
    }

    //////////////////////////////////////////////////////////////////////////////////////

    private bool itemQtyValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      CorrectionLineRec lineRec = (CorrectionLineRec)boundObj;

      // Any quantity is accepted, including zero or a negative value; the text is rewritten from
      // the parsed number.
      decimal qty = Cv.ToDecimal(text);
      lineRec.Qty = qty;
      text = Cv.ToString(qty);

      recalculateLine(lineRec);
      recalculateTotals();
      return true;
    }

    //////////////////////////////////////////////////////////////////////////////////////

    private bool itemPriceValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      CorrectionLineRec lineRec = (CorrectionLineRec)boundObj;

      // set NetPrice
      decimal innerPrice = Cv.ToDecimal(text);
      // The typed price is stored as it is, and EXTPRICE is then rebuilt from it by
      // recalculateLine.
      lineRec.Price = innerPrice;
      text = Cv.ToString(innerPrice);

      recalculateLine(lineRec);
      recalculateTotals();
      return true;
    }

    //////////////////////////////////////////////////////////////////////////////////////

    private bool itemExtPriceValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      CorrectionLineRec lineRec = (CorrectionLineRec)boundObj;

      // get Qty
      decimal qty = lineRec.Qty;
      // The extended price is divided by the quantity, so a zero quantity is refused before the
      // division.
      if (qty == decimal.Zero)
      {
        Quest.Inform("Δώστε πρώτα την ποσότητα του είδους", this);
        return false;
      }

      // set NetPrice
      decimal extPrice = Cv.ToDecimal(text);
      // Typing extended price 100 with quantity 4 sets price 25. recalculateLine then sets
      // EXTPRICE back from price times quantity, rounded to 4 decimals.
      decimal price = extPrice / qty;
      lineRec.Price = price;

      recalculateLine(lineRec);
      recalculateTotals();
      return true;
    }

    //////////////////////////////////////////////////////////////////////////////////////

    private bool itemXvrosValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      // Checking is left entirely to the warehouse lookup, which may rewrite the text through the
      // ref parameter.
      return database.Artabl.Warehouses.UserLookupValidate(ref text, boundObj, string.Empty, false, this);
    }

    //////////////////////////////////////////////////////////////////////////////////////

    private bool itemLotValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      CorrectionLineRec lineRec = (CorrectionLineRec)boundObj;

      // An empty lot is allowed; a line does not have to carry a lot.
      if (text.Length == 0)
        return true;

      // The lot search is limited to lots of this line's item, and the item code is quoted through
      // the driver before it goes into the condition.
      string condition = "ITEM = " + database.Driver.FormatString(lineRec.Item);

      PrimaryKey pk = SearchStrategy.SearchingFor(database.ItemLots, "LOT_ID", text, condition, this);
      if (pk == null)
        return false;

      ItemLotRec itemLotRec = (ItemLotRec)database.ItemLots.LoadRec(pk);
      // The field takes the stored LotId of the chosen lot, not the search text the user typed.
      text = itemLotRec.LotId;

      return true;
    }

    //////////////////////////////////////////////////////////////////////////////////////

    private bool itemDimColorValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      CorrectionLineRec lineRec = (CorrectionLineRec)boundObj;
      // Dimensions 1, 2 and 3 are wired to the color, size and third-dimension columns; the item's
      // dimensions are checked against the line's current item.
      return EmLogic.ValidateItemDimensionEntry(database, lineRec.Item, 1, ref text, ownerForm);
    }

    //////////////////////////////////////////////////////////////////////////////////////

    private bool itemDimSizeValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      CorrectionLineRec lineRec = (CorrectionLineRec)boundObj;
      return EmLogic.ValidateItemDimensionEntry(database, lineRec.Item, 2, ref text, ownerForm);
    }

    //////////////////////////////////////////////////////////////////////////////////////

    private bool itemDim3DValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      CorrectionLineRec lineRec = (CorrectionLineRec)boundObj;
      return EmLogic.ValidateItemDimensionEntry(database, lineRec.Item, 3, ref text, ownerForm);
    }

    #endregion

    #region QuarofenGrid Event Handlers

    //////////////////////////////////////////////////////////////////////////////////////

    private bool grid_BeforeEdit(QuarofenGrid sender, object rowModel, bool usingLetter, char specificLetter, Form ownerForm)
    {
      // Every cell may be edited; locking is done through the grid's Allow flags set in
      // onDoRecordGets.
      return true;
    }

    //////////////////////////////////////////////////////////////////////////////////////

    private bool grid_AfterEdit(QuarofenGrid sender, object rowModel, QuarofenControlExitMode exitMode, Form ownerForm)
    {
      // Totals are refreshed after every cell edit. Up and Down move one row, Default uses
      // advanceCell, and any other exit mode leaves the cursor where it is.
      recalculateTotals();

      if (exitMode == QuarofenControlExitMode.Up)
        sender.GoUp(1);
      else if (exitMode == QuarofenControlExitMode.Down)
        sender.GoDown(1);
      else if (exitMode == QuarofenControlExitMode.Default)
        advanceCell(sender, (IModel)rowModel);

      return true;
    }

    //////////////////////////////////////////////////////////////////////////////////////

    private bool grid_AfterDelete(QuarofenGrid sender, Form ownerForm)
    {
      // Deleting a row changes the sum, so totals are rebuilt here.
      recalculateTotals();
      return true;
    }

    #endregion

    #region Misc Functions

    private void showEntity()
    {
      StatefulModelForm form = new ItemForm(database);
      int rowNo = grid.CurrentRowNo;
      ModelList list = this.corrRec.RelatedModelList("Lines");
      // An out-of-range row or a line with no item closes nothing and shows nothing; the item form
      // is opened modally only for a real item code.
      if (rowNo < 0 || rowNo >= list.Count)
        return;

      string item = Cv.ToString(list[rowNo]["ITEM"]);
      if (item.Length == 0)
        return;

      form.PresentationMode(new PrimaryKey("ITEM", item));
      form.ShowDialog(this);
    }

    //////////////////////////////////////////////////////////////////////////////////////

    private void newLot()
    {
      ModelList list = this.corrRec.RelatedModelList("Lines");
      if (grid.CurrentRowNo < 0 || grid.CurrentRowNo >= list.Count)
        return;

      // A new lot needs an item on the current line; the lot record is dated today before the
      // popup edits it.
      CorrectionLineRec lineRec = (CorrectionLineRec)list[grid.CurrentRowNo];
      if (lineRec.Item.Length == 0)
      {
        Quest.Inform("Πρέπει πρώτα να επιλέξετε είδος", this);
        return;
      }

      ItemLotRec itemLotRec = (ItemLotRec)database.ItemLots.Create();
      itemLotRec.Creation = DateTime.Today;

      // If the popup is cancelled, the line keeps its current LotId.
      if (!database.ItemLots.PopupNewLot(this, lineRec.Item, lineRec.Descrip, ref itemLotRec))
        return;

      lineRec.LotId = itemLotRec.LotId;
    }

    //////////////////////////////////////////////////////////////////////////////////////

    private void serialNumbers()
    {
      ModelList list = this.corrRec.RelatedModelList("Lines");
      if (grid.CurrentRowNo < 0 || grid.CurrentRowNo >= list.Count)
        return;

      CorrectionLineRec lineRec = (CorrectionLineRec)list[grid.CurrentRowNo];
      if (lineRec.Item.Length == 0)
      {
        Quest.Inform("Πρέπει πρώτα να επιλέξετε είδος", this);
        return;
      }

      // The dialog opens read-only in Showing, and its list is copied back to the line only when
      // it closes with OK.
      ItemLineSerialNumbersForm form = new ItemLineSerialNumbersForm(database, lineRec.Item, this.state == ModelFormState.Showing);
      form.SerialNumbersList = lineRec.SerialNumsList;
      if (form.ShowDialog(this) != DialogResult.OK)
        return;

      lineRec.SerialNumsList = form.SerialNumbersList;
    }

    #endregion

    #region Recalculators

    private void recalculateLine(IModel lineRec)
    {
      // EXTPRICE is PRICE times QTY rounded to 4 decimals and stored as text; for example, 2.5 × 3
      // gives 7.5.
      decimal price = Cv.ToDecimal(lineRec["PRICE"]);
      decimal qty = Cv.ToDecimal(lineRec["QTY"]);
      decimal extprice = price * qty;
      extprice = QuarofenMath.Round(extprice, 4);
      lineRec["EXTPRICE"] = Cv.ToString(extprice);
    }

    //////////////////////////////////////////////////////////////////////////////////////

    private void recalculateAllLines()
    {
      // Used after a load and before each insert or update, so every stored EXTPRICE agrees with
      // its price and quantity.
      ModelList modelList = this.corrRec.RelatedModelList("Lines");
      foreach (IModel lineRec in modelList)
        this.recalculateLine(lineRec);
    }

    //////////////////////////////////////////////////////////////////////////////////////

    private void recalculateTotals()
    {
      // Sums EXTPRICE over all lines into both SUB-TOTAL and InvoiceAmount. No lines give 0; lines
      // of 7.5 and 12.25 give 19.75.
      decimal totalExt = decimal.Zero;

      ModelList modelList = this.corrRec.RelatedModelList("Lines");
      foreach (IModel lineRec in modelList)
      {
        decimal extPrice = Cv.ToDecimal(lineRec["EXTPRICE"]);
        totalExt += extPrice;
      }

      corrRec["SUB-TOTAL"] = totalExt;
      corrRec.InvoiceAmount = totalExt;
    }

    #endregion

    //////////////////////////////////////////////////////////////////////////////////////

    private void advanceCell(QuarofenGrid sender, IModel lineRec)
    {
      // The current column's attribute is read before any move, because the route depends on which
      // field was just left.
      string attr = sender.Columns[sender.CurrentColNo].AttributeName;

      // In scanner mode the cursor goes to the first cell of a new row, ready for the next scan;
      // the Serial flag simply moves to the next cell or a new line.
      if (database.Environment.Flags.IsOn(EmFlags.UsingBarCodeScanner))
      {
        sender.GoHome();
        sender.GoBottom();
        sender.GoDown(1);
      }
      else if (database.Environment.Flags.IsOn(EmFlags.Serial))
      {
        sender.GoRightOrNewLine();
      }
      else
      {
        if (attr == "ITEM")
        {
          // Two steps right from ITEM skip DESCRIP and land on QTY.
          sender.GoRight();
          sender.GoRight();
        }
        else if (attr == "DESCRIP")
        {
          sender.GoRight();
        }
        else if (attr == "QTY")
        {
          // After the quantity, a line that already has a price goes straight to the start of the
          // next row unless discount navigation is on; otherwise the cursor moves on to PRICE.
          if (Cv.ToDecimal(lineRec["PRICE"]) != decimal.Zero && !database.Environment.Flags.IsOn(EmFlags.NavigateToDiscount))
          {
            sender.GoHome();
            sender.GoDown(1);
          }
          else
            sender.GoRight();
        }
        else if (attr == "PRICE")
        {
          // After the price, the cursor moves right only when discount navigation is on; otherwise
          // it starts the next row.
          if (database.Environment.Flags.IsOn(EmFlags.NavigateToDiscount))
            sender.GoRight();
          else
          {
            sender.GoHome();
            sender.GoDown(1);
          }
        }
        else if (attr == "DISC" && database.Environment.Flags.IsOn(EmFlags.NavigateToDiscount))
        {
          sender.GoHome();
          sender.GoDown(1);
        }
        else
          sender.GoRightOrNewLine();
      }
    }

    //////////////////////////////////////////////////////////////////////////////////////

    private void commentsButtonHandler(QuarofenButton sender, Form ownerForm)
    {
      showSxolia();
    }

    //////////////////////////////////////////////////////////////////////////////////////

    private void showSxolia()
    {
      string windowTitle = "Σχόλια - " + corrRec.GetCaption();
      string text = corrRec.Notes;
      // The notes can be edited only in entry states; otherwise the memo opens read-only.
      bool readOnly = !(state == ModelFormState.Inserting || state == ModelFormState.Editing || state == ModelFormState.ConvertEditing);

      // Cancelling leaves the notes unchanged. On success the button icon is set to show whether
      // the document now has notes.
      if (!Quest.MemoEdit(windowTitle, ref text, this, readOnly))
        return;

      corrRec.Notes = text;

      if (commentsButton != null)
        commentsButton.SetIcon(corrRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
    }

    ///////////////////////////////////////////////////////////////////////////////////////

    private void showLineSxolia()
    {
      // Line notes follow the same read-only rule as header notes but don't change any icon; an
      // out-of-range row does nothing.
      if (grid.CurrentRowNo < 0 || grid.CurrentRowNo >= this.corrRec.RelatedModelList("Lines").Count)
        return;

      CorrectionLineRec lineRec = (CorrectionLineRec)this.corrRec.RelatedModelList("Lines")[grid.CurrentRowNo];

      string windowTitle = "Σχόλια Γραμμής - " + lineRec.GetCaption();
      string text = lineRec.Notes;
      bool readOnly = !(state == ModelFormState.Inserting || state == ModelFormState.Editing || state == ModelFormState.ConvertEditing);

      if (!Quest.MemoEdit(windowTitle, ref text, this, readOnly))
        return;

      lineRec.Notes = text;
    }

    //////////////////////////////////////////////////////////////////////////////////////

    private void printLineLabels(ItemLinesToLabelsStrategy.LabelsType type)
    {
      ModelList lines = this.corrRec.RelatedModelList("Lines");

      // Labels are made for every line in the list, in the chosen label type.
      ItemLinesToLabelsStrategy strategy = ItemLinesToLabelsStrategy.CreateStrategy(type, database.Environment, lines);
      strategy.Run(this);
    }

    //////////////////////////////////////////////////////////////////////////////////////

    protected override void getPopupMenuItems(Menu.MenuItemCollection items)
    {
      // Each menu entry calls the same method as its shortcut key, and the labels in the captions
      // match the keys handled in ProcessCmdKey.
      MenuItem itemNewLot = new MenuItem("Νέα παρτίδα\tF8", delegate(object o, EventArgs a)
      {
        newLot();
      });
      MenuItem itemSerialNumbers = new MenuItem("Serial Numbers\tShift+F8", delegate(object o, EventArgs a)
      {
        serialNumbers();
      });
      MenuItem itemShowEntity = new MenuItem("Εμφάνιση είδους\tF7", delegate(object o, EventArgs a)
      {
        showEntity();
      });
      MenuItem itemShowSxolia = new MenuItem("Σχόλια\tAlt+S", delegate(object o, EventArgs a)
      {
        showSxolia();
      });
      MenuItem itemShowLineSxolia = new MenuItem("Σχόλια γραμμής\tCtrl+Alt+S", delegate(object o, EventArgs a)
      {
        showLineSxolia();
      });
      MenuItem itemPrint = new MenuItem("Εκτύπωση\tCtrl+P", delegate(object o, EventArgs a)
      {
        print();
      });
      MenuItem itemLabelsMenu = new MenuItem("Εκτύπωση ετικεττών");
      itemLabelsMenu.MenuItems.Add(new MenuItem("Ειδών", delegate(object o, EventArgs a)
      {
        printLineLabels(ItemLinesToLabelsStrategy.LabelsType.Items);
      }));
      itemLabelsMenu.MenuItems.Add(new MenuItem("Παρτίδων", delegate(object o, EventArgs a)
      {
        printLineLabels(ItemLinesToLabelsStrategy.LabelsType.Lots);
      }));
      itemLabelsMenu.MenuItems.Add(new MenuItem("Διαστάσεων", delegate(object o, EventArgs a)
      {
        printLineLabels(ItemLinesToLabelsStrategy.LabelsType.Dimensions);
      }));

      bool hostingTransactionInState_New_Change_Add = (state == ModelFormState.Inserting || state == ModelFormState.Editing || state == ModelFormState.ConvertEditing);
      bool hostingTransactionInState_Modify_Show = (state == ModelFormState.Editing || state == ModelFormState.Showing);

      // Only two entries are disabled by state: a new lot needs the lot license and an entry
      // state, and printing needs Editing or Showing. The others stay enabled and check their own
      // preconditions.
      itemNewLot.Enabled = database.Environment.License.Special_ItemLots && hostingTransactionInState_New_Change_Add;
      itemPrint.Enabled = hostingTransactionInState_Modify_Show;

      items.Add(itemNewLot);
      items.Add(itemSerialNumbers);
      items.Add(itemShowSxolia);
      items.Add(itemShowLineSxolia);
      items.Add("-");
      items.Add(itemShowEntity);
      items.Add("-");
      items.Add(itemPrint);
      items.Add(itemLabelsMenu);
    }

    //////////////////////////////////////////////////////////////////////////////////////

    private void print()
    {
      // A PrnFlag above zero changes the question into a reprint confirmation; declining it prints
      // nothing.
      if (!Quest.Confirm(corrRec.PrnFlag > 0 ? "Το παραστατικό έχει εκτυπωθεί ήδη\r\nΝα εκτυπωθεί πάλι;" : "Να εκτυπωθεί το παραστατικό;", this))
        return;

      try
      {
        // A failed print is reported and returns early, so the document is not marked as printed.
        corrRec.Print(false);
      }
      catch (Exception ex)
      {
        Quest.Inform(ex.Message, this, "Εκτύπωση");
        return;
      }

      corrRec.MarkAsPrinted();
    }

    //////////////////////////////////////////////////////////////////////////////////////

    protected override void onClearRec()
    {
      // Both copies and their lines are cleared, and then the working copy gets its defaults:
      // series 1, today's date, the current time as HH:mm, no type description and a zero
      // sub-total.
      corrRec.Clear();
      corrRec.ClearLines();
      originalCorrRec.Clear();
      originalCorrRec.ClearLines();

      corrRec.InvSeira = 1;
      corrRec["INVDTE"] = DateTime.Today;
      corrRec["INVTIME"] = DateTime.Now.ToString("HH:mm");
      corrRec["INVCODE-DESCR"] = string.Empty;
      corrRec["SUB-TOTAL"] = 0;

      if (commentsButton != null)
        commentsButton.SetIcon(ButtonIcon.Pencil);
    }

    //////////////////////////////////////////////////////////////////////////////////////

    protected override void onLoadRec(PrimaryKey idValues)
    {
      // A missing document throws instead of showing an empty form.
      if (!corrRec.LoadRec(idValues))
        throw new Exception("Το παραστατικό δεν βρέθηκε!");
      corrRec.LoadLines();

      // The original copy is loaded from the same key so that a later update or delete reverses
      // exactly what is stored.
      originalCorrRec.LoadRec(idValues);
      originalCorrRec.LoadLines();

      // The type description is filled from CorrectionTypes using the loaded code.
      corrRec["INVCODE-DESCR"] = database.Artabl.CorrectionTypes.GetDescription(corrRec.InvCode);

      recalculateAllLines();
      recalculateTotals();

      if (commentsButton != null)
        commentsButton.SetIcon(corrRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
    }

    //////////////////////////////////////////////////////////////////////////////////////

    protected override void onInsertRec()
    {
      // insert document into database
      database.Driver.BeginTransaction();
      // Recalculation, numbering, header and line inserts and posting all share one transaction;
      // any failure rolls everything back and throws again.
      try
      {
        recalculateAllLines();
        recalculateTotals();

        // The number is raised past any document already stored. If 42 and 43 exist and InvNo is
        // 42, the document is saved as 44, which is then recorded as the last number.
        while (EmLogic.InvoiceExists(database, Pin.CorrectionTypes, corrRec.RelatedInvCode, corrRec.InvSeira, corrRec.InvNo))
          corrRec.InvNo++;
        EmLogic.SetLastInvoiceNum(database, Pin.CorrectionTypes, corrRec.RelatedInvCode, corrRec.InvSeira, corrRec.InvNo);

        corrRec.Insert();
        corrRec.InsertLines();

        corrRec.Post(true);

        database.Driver.CommitTransaction();
      }
      catch (Exception ex)
      {
        database.Driver.RollbackTransaction();
        throw ex;
      }

      // print if configured to
      try
      {
        // Printing runs after the commit in its own try block, so a print error is reported
        // without undoing the saved document. It is marked printed only when Print(true) returns
        // true.
        if (database.Environment.Flags.IsOn(EmFlags.DirectPrint))
          if (corrRec.Print(true))
            corrRec.MarkAsPrinted();
      }
      catch (Exception ex)
      {
        Quest.Inform("Η εγγραφή καταχωρήθηκε, αλλά παρουσιάστηκε σφάλμα κατά την εκτύπωση:\r\n" + ex.Message, this);
      }
    }

    //////////////////////////////////////////////////////////////////////////////////////

    protected override void onUpdateRec()
    {
      // update document in database
      database.Driver.BeginTransaction();
      try
      {
        // clear existing data
        if (originalCorrRec == null)
          throw new Exception("Το αυθεντικό παραστατικό δεν βρέθηκε!");

        // Posting the original with false runs before its header, lines and comment are deleted.
        // The working copy is then inserted as new rows; in Editing the key fields are locked, so
        // it keeps the same key.
        originalCorrRec.Post(false);
        originalCorrRec.Delete();
        originalCorrRec.DeleteLines();
        originalCorrRec.DeleteComment();

        // insert new values
        recalculateAllLines();
        recalculateTotals();

        corrRec.Insert();
        corrRec.InsertLines();

        corrRec.Post(true);

        database.Driver.CommitTransaction();
      }
      catch (Exception ex)
      {
        database.Driver.RollbackTransaction();
        throw ex;
      }
    }

    //////////////////////////////////////////////////////////////////////////////////////

    protected override void onDeleteRec()
    {
      // remove document from database
      database.Driver.BeginTransaction();
      try
      {
        if (originalCorrRec == null)
          throw new Exception("Το αυθεντικό παραστατικό δεν βρέθηκε!");

        // Delete does the same reversal and removal as update, but inserts nothing afterwards.
        originalCorrRec.Post(false);
        originalCorrRec.Delete();
        originalCorrRec.DeleteLines();
        originalCorrRec.DeleteComment();

        database.Driver.CommitTransaction();
      }
      catch (Exception ex)
      {
        database.Driver.RollbackTransaction();
        throw ex;
      }
    }

    //////////////////////////////////////////////////////////////////////////////////////

    protected override void onDrawScreen()
    {
      // Draws the fixed labels and lines of a 22-row by 100-column layout; the field positions in
      // onDoRecordGets and onDoRecordShows line up with these labels.
      SetSize(22, 100);

      Say(1, 1, "Παραστ.");
      Say(1, 47, "Σειρά");
      Say(1, 57, "Α/Α");
      Line(2, 1, 100);

      Say(3, 1, "Ημ/νία");
      Say(3, 54, "Αιτιολογία");
      Line(4, 1, 100);

      Line(21, 1, 100);
      Say(22, 72, "Σύνολο");

    }

    //////////////////////////////////////////////////////////////////////////////////////

    protected override void onDoRecordGets(ModelFormState state)
    {
      // INVCODE-DESCR is only displayed next to the code; invCodeHandler sets it.
      QuarofenTextBox invCodeBox = Get(1, 10, 4, "INVCODE", this.invCodeHandler);
      Show(1, 16, 28, "INVCODE-DESCR", -1, HorizontalAlignment.Left);
      QuarofenTextBox invSeiraBox = Get(1, 52, 2, "SEIRA", this.seiraHandler);
      QuarofenTextBox invNoBox = Get(1, 61, 8, "INVNO", this.invNoHandler);
      // The button is created again on each pass, and its icon starts from whether the record
      // already has notes.
      commentsButton = Button(1, 73, 3, string.Empty, false, this.commentsButtonHandler);
      commentsButton.TabStop = false;
      commentsButton.SetIcon(corrRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
      PopupMenuButton(1, 77, 12, "Επιλογές");

      // The code and number can be edited only while inserting; the series can also be edited in
      // ConvertEditing.
      invCodeBox.AllowEdit = (state == ModelFormState.Inserting);
      invSeiraBox.AllowEdit = (state == ModelFormState.Inserting || state == ModelFormState.ConvertEditing);
      invNoBox.AllowEdit = (state == ModelFormState.Inserting);

      Get(3, 10, 10, "INVDTE", this.invDateHandler);
      Get(3, 65, 30, "REFERENCE", -1, HorizontalAlignment.Left, null);

      // The grid is bound to corrRec's "Lines" list. Rows can be appended, deleted or moved only
      // while inserting or editing, and cells can also be edited in ConvertEditing.
      grid = Grid(5, 1, 16, 100, "Lines", gridColumns, this.database.CorrectionLines);
      grid.ReadWrite = true;
      grid.AllowAppend = (this.state == ModelFormState.Inserting || this.state == ModelFormState.Editing);
      grid.AllowDelete = (this.state == ModelFormState.Inserting || this.state == ModelFormState.Editing);
      grid.AllowMoveRow = (this.state == ModelFormState.Inserting || this.state == ModelFormState.Editing);
      grid.AllowEdit = (this.state == ModelFormState.Inserting || this.state == ModelFormState.ConvertEditing || this.state == ModelFormState.Editing);

      // The handlers are attached to the grid just created, which replaces the one from the
      // previous pass.
      grid.BeforeEdit += this.grid_BeforeEdit;
      grid.AfterEdit += this.grid_AfterEdit;
      grid.AfterDelete += this.grid_AfterDelete;

      grid.ShowRowNumbers = true;

      // The total appears under the "Σύνολο" label that onDrawScreen draws on the last row.
      Show(22, 85, 15, "INVAMT", 2, HorizontalAlignment.Right);

    }

    //////////////////////////////////////////////////////////////////////////////////////

    protected override void onDoRecordShows()
    {
      // Mirrors the gets layout with display-only fields. The comments button still opens the
      // notes, which showSxolia makes read-only in this state.
      Show(1, 10, 4, "INVCODE", -1, HorizontalAlignment.Left);
      Show(1, 16, 28, "INVCODE-DESCR", -1, HorizontalAlignment.Left);
      Show(1, 52, 2, "SEIRA", -1, HorizontalAlignment.Left);
      Show(1, 61, 8, "INVNO", 0, HorizontalAlignment.Right);
      commentsButton = Button(1, 73, 3, string.Empty, false, this.commentsButtonHandler);
      commentsButton.TabStop = false;
      commentsButton.SetIcon(corrRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
      PopupMenuButton(1, 77, 12, "Επιλογές");

      Show(3, 10, 10, "INVDTE", -1, HorizontalAlignment.Left);
      Show(3, 65, 30, "REFERENCE", -1, HorizontalAlignment.Left);

      grid = Grid(5, 1, 16, 100, "Lines", gridColumns, this.database.CorrectionLines);
      // In Showing the grid is read-only, so none of the validators or grid handlers are attached.
      grid.ReadOnly = true;
      grid.ShowRowNumbers = true;

      Show(22, 85, 15, "INVAMT", 2, HorizontalAlignment.Right);

    }

  }

}

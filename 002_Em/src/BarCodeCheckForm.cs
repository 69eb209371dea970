/*
 * Checks collected stock against a prepared list by counting barcode scans. A scan typed into the
 * BARCODE field goes through validateBarCode to onBarCodeScanned. That method resolves the code to
 * an item with ItemCodeSearchStrategy, loads its record, finds the matching BarCodeCheckItem in
 * the list and raises its QtyScanned by one. The result is written to the STATUS entry of
 * formModel and signalled with a system sound. The grid is bound to the same list instance that
 * was passed in, so scans and the F9 reset change those items in place.
 */
namespace Em
{
  using System.Windows.Forms;
  using System.Media;
  using EvriRio;

  public class BarCodeCheckForm : QuarofenForm
  {
    private EmDatabase database;
    private ModelList barCodeCheckList;

    private QuarofenGrid grid;
    
    /// <summary>
    /// Holds the BARCODE, STATUS and Lines keys; Bind in prepare ties the Get, the Show and the
    /// grid to them, and onBarCodeScanned reports its outcome by writing STATUS.
    /// </summary>
    private IModel formModel;
    private ItemCodeSearchStrategy strategy;

    public BarCodeCheckForm(EmDatabase database, ModelList barCodeCheckList)
    {
      this.database = database;
      this.barCodeCheckList = barCodeCheckList;
      this.strategy = new ItemCodeSearchStrategy(database);

      this.prepare();
    }

    private void prepare()
    {
      this.Text = "Ελεγχος με bar code scanner";

      this.Say(1, 1, "Σκανάρετε τα bar codes από είδη που έχετε συγκεντρώσει για να ελεγχθούν οι ποσότητες");

      this.Say(2, 1, "Bar Code");
      this.Get(2, 10, 18, "BARCODE", validateBarCode);

      this.Say(3, 1, "Κατάσταση");
      this.Show(3, 10, 60, "STATUS");

      this.Say(25, 1, "Esc: Εξοδος  F9: Μηδενισμός");

      QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
      columns.Add(new QuarofenGridColumn("ITEM", "Κωδικός", 18));
      columns.Add(new QuarofenGridColumn("DESCRIP", "Περιγραφή", 30));
      columns.Add(new QuarofenGridColumn("QTY_NEEDED", "Χρειάζεται", 12, -1, HorizontalAlignment.Right));
      columns.Add(new QuarofenGridColumn("QTY_SCANNED", "Διαβάστηκε", 12, -1, HorizontalAlignment.Right, new QuarofenTextBoxValidateHandler(validateQtyScanned)));
      columns.Add(new QuarofenGridColumn("STATUS", "Κατάσταση", 20));

      grid = this.Grid(5, 1, 19, 100, "Lines", columns, new BarCodeCheckItemFactory());
      grid.AllowAppend = false;
      grid.AllowDelete = false;
      grid.AllowEdit = true;
      grid.AllowMoveRow = false;
      grid.AllowSelectMany = true;

      grid.BeforeEdit += new QuarofenGridBeforeEditHandler(grid_BeforeEdit);
      grid.AfterEdit += new QuarofenGridAfterEditHandler(grid_AfterEdit);

      this.formModel = new ModelBase();
      this.formModel["BARCODE"] = string.Empty;
      this.formModel["Lines"] = barCodeCheckList;
      this.Bind(this.formModel);
    }

    /// <summary>
    /// Allows an edit only when CurrentColNo is 3 and refuses every other column, even though
    /// AllowEdit is on for the grid.
    /// </summary>
    private bool grid_BeforeEdit(QuarofenGrid sender, object rowModel, bool usingLetter, char specificLetter, Form ownerForm)
    {
      bool result = false;
      if (sender.CurrentColNo == 3)
      {
        result = true;
      }
      return result;
    }
    
    /// <summary>
    /// Moves one row up for an Up exit and one row down for Down or Default, stays put for any
    /// other mode, and always returns true.
    /// </summary>
    private bool grid_AfterEdit(QuarofenGrid sender, object rowModel, QuarofenControlExitMode exitMode, Form ownerForm)
    {
      if (exitMode == QuarofenControlExitMode.Up)
      {
        sender.GoUp(1);
      }
      else if (exitMode == QuarofenControlExitMode.Down)
      {
        sender.GoDown(1);
      }
      else if (exitMode == QuarofenControlExitMode.Default)
      {
        sender.GoDown(1);
      }
      return true;
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // Zeroes QtyScanned on every item and returns true, so the key is not passed on to the base
      // handler; STATUS keeps its last message.
      if (keyData == (Keys.F9))
      {
        foreach (BarCodeCheckItem item in this.barCodeCheckList)
        {
          item.QtyScanned = 0;
        }
        return true;
      }
      return base.ProcessCmdKey(ref msg, keyData);
    }

    private bool validateBarCode(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      // A non-empty scan is copied, then both the bound text and the box are cleared before it is
      // processed, so the next scan starts empty. Both paths return false, so the field never
      // keeps a scanned value; a matched scan also puts focus back on the box. Empty input returns
      // true.
      if (text.Length > 0)
      {
        string temp = text;
        text = string.Empty;
        sender.Text = string.Empty;
        if (!this.onBarCodeScanned(temp))
          return false;

        sender.Focus();
        return false;
      }

      return true;
    }

    private bool validateQtyScanned(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      IModel model = boundObj as IModel;

      // Rewrites the typed quantity with the item's DecDigits; the value itself is never refused.
      decimal val = Cv.ToDecimal(text);
      text = Cv.ToString(val, ((BarCodeCheckItem)model).DecDigits);

      return true;
    }

    private bool onBarCodeScanned(string barCode)
    {
      string itemCode = string.Empty;
      string group1 = string.Empty;
      string group2 = string.Empty;
      string group3 = string.Empty;
      
      // Each failure below sets STATUS, plays the Asterisk sound and returns false.
      if (!this.strategy.SearchWithoutPopup(barCode, ref itemCode, ref group1, ref group2, ref group3))
      {
        this.formModel["STATUS"] = "Δεν βρέθηκε είδος με BarCode ή κωδικό το '" + barCode + "'"; 
        SystemSounds.Asterisk.Play();
        return false;
      }

      ItemRec itemRec = this.database.Items.LoadRec(itemCode);
      if (itemRec == null)
      {
        this.formModel["STATUS"] = "Δεν βρέθηκε η εγγραφή του είδους '" + itemCode + "'";
        SystemSounds.Asterisk.Play();
        return false;
      }

      BarCodeCheckItem checkItem = null;
      // Only the first list entry with the same Item code is counted, so a duplicate entry never
      // receives scans.
      foreach (BarCodeCheckItem otherCheckItem in this.barCodeCheckList)
      {
        if (otherCheckItem.Item == itemRec.Item)
        {
          checkItem = otherCheckItem;
          break;
        }
      }

      if (checkItem == null)
      {
        this.formModel["STATUS"] = "Δεν μετέχει: " + itemRec.Item + " - " + itemRec.Descrip;
        SystemSounds.Asterisk.Play();
        return false;
      }

      checkItem.QtyScanned = checkItem.QtyScanned + 1;

      string text = string.Empty;
      SystemSound sound = null;

      // Example: with QtyNeeded 5, a scan that brings QtyScanned to 3 reports 2 still missing with
      // a Beep, the fifth scan confirms with Exclamation, and a sixth reports an excess of 1 with
      // Asterisk.
      if (checkItem.QtyScanned == checkItem.QtyNeeded)
      {
        text += "Επιβεβαιώθηκε";
        sound = SystemSounds.Exclamation;
      }
      else if (checkItem.QtyScanned < checkItem.QtyNeeded)
      {
        text += "Λείπουν ακόμα " + Cv.ToString(checkItem.QtyNeeded - checkItem.QtyScanned);
        sound = SystemSounds.Beep;
      }
      else if (checkItem.QtyScanned > checkItem.QtyNeeded)
      {
        text += "Υπέρβαση κατά " + Cv.ToString(checkItem.QtyScanned - checkItem.QtyNeeded);
        sound = SystemSounds.Asterisk;
      }

      this.formModel["STATUS"] = text + ": " + checkItem.Item + " - " + checkItem.Descrip;
      if (sound != null)
        sound.Play();

      return true;
    }
  }
}

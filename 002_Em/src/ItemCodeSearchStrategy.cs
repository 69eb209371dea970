/*
 * Resolves text typed by a user to an item code. SearchWithoutPopup strips one leading or trailing
 * ? or = marker. It then tries, in order, a dimension barcode (only when the license enables item
 * dimensions), an exact barcode, an exact item code and an exact alternate code. SearchWithPopup
 * skips those exact searches when a marker was present. Otherwise it falls back to them first. It
 * then counts partial matches in Items and ItemCodes, asks the user to choose a table when both
 * have hits, and opens SearchStrategy.SearchingFor on the chosen table. Only the database
 * reference is held between calls.
 */
using System;
using System.Linq;
using EvriRio;

namespace Em
{
  public class ItemCodeSearchStrategy
  {
    private EmDatabase database;

    public ItemCodeSearchStrategy(EmDatabase database)
    {
      this.database = database;
    }

    /// <summary>
    /// Returns true with finalItemCode set. On false, finalItemCode is left as passed in, and the
    /// three dimension codes are cleared unless the dimension barcode path succeeded.
    /// </summary>
    public bool SearchWithoutPopup(string searchText, ref string finalItemCode,
      ref string dimColorCode, ref string dimSizeCode, ref string dim3dCode)
    {
      // The popup flag is ignored here; only the marker stripping matters.
      bool unused = false;
      this.cleanUpText(ref searchText, ref unused);

      // A null License skips the dimension barcode search entirely.
      if (null != this.database.Environment.License && this.database.Environment.License.Special_ItemDimensions)
      {
        if (this.searchDimensionsBarCode(searchText, ref finalItemCode, ref dimColorCode, ref dimSizeCode, ref dim3dCode))
          return true;
      }
      // Cleared so values from an earlier call do not survive a plain item match.
      dimColorCode = String.Empty; dimSizeCode = String.Empty; dim3dCode = String.Empty;
      // Each exact search succeeds only on exactly one match, so the first unambiguous hit in
      // barcode, item code, alternate code order wins.
      if (this.searchExactItemBarCode(searchText, ref finalItemCode))
        return true;
      if (this.searchExactItemCode(searchText, ref finalItemCode))
        return true;
      if (this.searchExactAlternateCode(searchText, ref finalItemCode))
        return true;

      return false;
    }

    public bool SearchWithPopup(string searchText, ref string finalItemCode,
      ref string dimColorCode, ref string dimSizeCode, ref string dim3dCode, System.Windows.Forms.Form ownerForm)
    {
      bool dummyWantsPopup = false;
      this.cleanUpText(ref searchText, ref dummyWantsPopup);

      // A marker sends the user straight to the popup even when an exact match exists.
      if (!dummyWantsPopup)
      {
        if (this.SearchWithoutPopup(searchText, ref finalItemCode, ref dimColorCode, ref dimSizeCode, ref dim3dCode))
          return true;
      }

      int partialItemCodeCount = this.countPartialItemCode(searchText);
      int partialAlternateCodeCount = this.countPartialAlternateCode(searchText);

      bool searchForAlternateCodes = false;
      // When both tables have partial hits the user picks one. Cancel (-1) aborts with false, and
      // choice 1 means alternate codes.
      if (partialItemCodeCount > 0 && partialAlternateCodeCount > 0)
      {
        int searchTypeChoice = EvriRio.Quest.SelectOne(new string[] { "Κωδικός είδους", "Εναλλακτικός κωδικός" },
          "Επιλογή αναζήτησης", 0, ownerForm);
        if (searchTypeChoice == -1) return false;
        searchForAlternateCodes = (searchTypeChoice == 1);
      }
      else
      {
        // Alternate codes are searched only when items have no hit and alternate codes do. If both
        // counts are zero, the Items table is still searched.
        searchForAlternateCodes = (partialItemCodeCount == 0 && partialAlternateCodeCount > 0);
      }

      Table table = (searchForAlternateCodes) ? this.database.ItemCodes : this.database.Items;
      string fieldName = (searchForAlternateCodes) ? "CODE" : "ITEM";

      // Force the precision code to be activated
      searchText = searchText + "?";
      PrimaryKey finalPk;
      if (null == (finalPk = SearchStrategy.SearchingFor(table, fieldName, searchText, ownerForm)))
        return false;

      // The ITEM value of the chosen key is used, whichever table was searched.
      finalItemCode = Cv.ToString(finalPk["ITEM"]);

      return true;
    }

    /// <summary>
    /// Strips at most one marker, checking the start first. For example, "?abc=" becomes "abc="
    /// with wantsPopup true.
    /// </summary>
    private void cleanUpText(ref string text, ref bool wantsPopup)
    {
      // If text starts or ends with ? or = then we need the forced popup
      wantsPopup = false;
      if (text.StartsWith("?") || text.StartsWith("="))
      {
        wantsPopup = true;
        text = text.Substring(1);
      }
      else if (text.EndsWith("?") || text.EndsWith("="))
      {
        wantsPopup = true;
        text = text.Substring(0, text.Length - 1);
      }
    }

    private bool searchDimensionsBarCode(string text, ref string itemCode,
      ref string dimColorCode, ref string dimSizeCode, ref string dim3dCode)
    {
      // dimensions code starts with itemCode-dim1code-dim2code-dim3code
      string separator = null;
      // The separator is chosen by priority, not position. For example, "ABC-RED.XL" splits on "."
      // into "ABC-RED" and "XL".
      if (text.Contains("."))
        separator = ".";
      else if (text.Contains("-"))
        separator = "-";
      else if (text.Contains("/"))
        separator = "/";
      else
        return false; // separator not found

      // Empty pieces are dropped, so "123--RED" with "-" gives two parts, "123" and "RED".
      string[] parts = text.Split(new string[] { separator },
        StringSplitOptions.RemoveEmptyEntries);

      if (parts.Length <= 1)
        return false; // not enough parts or wrong separator

      // The first part is matched as a barcode. If several items share it, only the first loaded
      // is used.
      ModelList matches = this.database.Items.LoadMany("BARCODE = "
        + this.database.Driver.FormatString(parts[0]));
      if (matches.Count == 0)
        return false; // no item found with that barcode

      ItemRec itemRec = (ItemRec)matches[0];
      // The parts after the barcode must number exactly DimensionsCount, so an item with
      // DimensionsCount 2 needs input like "123.RED.XL".
      if (itemRec.DimensionsCount != (parts.Length - 1))
        return false; // itemRec says a certain required number of parts but we got something else

      itemCode = itemRec.Item;
      dimColorCode = String.Empty; dimSizeCode = String.Empty; dim3dCode = String.Empty;
      // Parts are assigned in color, size, 3D order, skipping empty groups. For example, an item
      // with only size and 3D groups and "123.XL.A" gets size XL and 3D A.
      int index = 1;
      if (itemRec.DimensionsColorGroup.Length > 0)
      {
        dimColorCode = parts[index];
        index++;
      }
      if (itemRec.DimensionsSizeGroup.Length > 0)
      {
        dimSizeCode = parts[index];
        index++;
      }
      if (itemRec.Dimensions3DGroup.Length > 0)
      {
        dim3dCode = parts[index];
        index++;
      }

      // No need for parts.length-index check, because parts.length is base by itemRec.DimensionsCount
      return true; // OK
    }

    private bool searchExactItemBarCode(string text, ref string itemCode)
    {
      ModelList matches = this.database.Items.LoadMany("BARCODE = "
        + this.database.Driver.FormatString(text));
      if (matches.Count != 1)
        return false;

      itemCode = ((ItemRec)matches[0]).Item;
      return true;
    }

    private bool searchExactAlternateCode(string text, ref string itemCode)
    {
      ModelList matches = this.database.ItemCodes.LoadMany("CODE = "
        + this.database.Driver.FormatString(text));
      if (matches.Count != 1)
        return false;

      itemCode = ((ItemCodeRec)matches[0]).Item;
      return true;
    }

    private bool searchExactItemCode(string text, ref string itemCode)
    {
      ModelList matches = this.database.Items.LoadMany("ITEM = "
        + this.database.Driver.FormatString(text));
      if (matches.Count != 1)
        return false;

      itemCode = ((ItemRec)matches[0]).Item;
      return true;
    }

    /// <summary>
    /// Strips a marker again before building a LIKE pattern through the driver's EscapeLike. The
    /// count only decides which table the popup searches.
    /// </summary>
    private int countPartialItemCode(string text)
    {
      bool dummyWantsPopup = false;
      this.cleanUpText(ref text, ref dummyWantsPopup);
      string whereExpr = "`ITEM` LIKE " + this.database.Driver.EscapeLike(
        text, true, true, false);
      return this.database.Items.Count(whereExpr);
    }

    private int countPartialAlternateCode(string text)
    {
      bool dummyWantsPopup = false;
      this.cleanUpText(ref text, ref dummyWantsPopup);
      string whereExpr = "`CODE` LIKE " + this.database.Driver.EscapeLike(
        text, true, true, false);
      return this.database.ItemCodes.Count(whereExpr);
    }
  }
}

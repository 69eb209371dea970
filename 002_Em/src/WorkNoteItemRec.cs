/*
 * Typed record for one work-note line, whose properties read and write the columns declared by
 * WorkNoteItemsTable. Recalculate derives the line total from price, quantity and two successive
 * discounts.
 */
using System;
using EvriRio;

namespace Em
{
  public class WorkNoteItemRec : Record
  {
    public WorkNoteItemRec(Table table)
      : base(table)
    {
      // Clears the fields so that every property starts from its cleared value before a caller
      // fills it in.
      this.Clear();
    }

    public String InvCode
    {
      get { return strField("INVCODE"); }
      set { setField("INVCODE", value); }
    }

    public Int32 Seira
    {
      get { return intField("SEIRA"); }
      set { setField("SEIRA", value); }
    }

    public Int32 InvNo
    {
      get { return intField("INVNO"); }
      set { setField("INVNO", value); }
    }

    public Int32 LineNo
    {
      get { return intField("LINENO"); }
      set { setField("LINENO", value); }
    }

    public DateTime InvDate
    {
      get { return dateField("INVDTE"); }
      set { setField("INVDTE", value); }
    }

    public String Item
    {
      get { return strField("ITEM"); }
      set { setField("ITEM", value); }
    }

    public String Descrip
    {
      get { return strField("DESCRIP"); }
      set { setField("DESCRIP", value); }
    }

    public String TaxCode
    {
      get { return strField("TAXCODE"); }
      set { setField("TAXCODE", value); }
    }

    public Decimal Price
    {
      get { return decField("PRICE"); }
      set { setField("PRICE", value); }
    }

    public Decimal Qty
    {
      get { return decField("QTY"); }
      set { setField("QTY", value); }
    }

    /// <summary>
    /// Stored in column QTY1; this is the part of QTY already converted into another document.
    /// </summary>
    public Decimal ConvertedQty
    {
      get { return decField("QTY1"); }
      set { setField("QTY1", value); }
    }

    public Decimal Disc
    {
      get { return decField("DISC"); }
      set { setField("DISC", value); }
    }

    public Decimal ExtPrice
    {
      get { return decField("EXTPRICE"); }
      set { setField("EXTPRICE", value); }
    }


    /// <summary>
    /// Backed by the FPITEM column. Recalculate does not update it, so callers set it themselves.
    /// </summary>
    public Decimal LineVatAmount
    {
      get { return decField("FPITEM"); }
      set { setField("FPITEM", value); }
    }


    public String Reference
    {
      get { return strField("REFERENCE"); }
      set { setField("REFERENCE", value); }
    }

    public String ApXvros
    {
      get { return strField("APXVROS"); }
      set { setField("APXVROS", value); }
    }


    public String Category
    {
      get { return strField("CATEGORY"); }
      set { setField("CATEGORY", value); }
    }


    public String LotId
    {
      get { return strField("LOT_ID"); }
      set { setField("LOT_ID", value); }
    }


    public String SerialNumsList
    {
      get { return strField("SERIALNUMS_LIST"); }
      set { setField("SERIALNUMS_LIST", value); }
    }


    public String Notes
    {
      get { return strField("NOTES"); }
      set { setField("NOTES", value); }
    }




    /// <summary>
    /// Multiplies Price by Qty, applies the line's Disc, then applies saleDiscountPercent to the
    /// already discounted amount. The result is rounded to 4 decimals, matching EXTPRICE's scale
    /// (15, 4). For example, Price 12.5 and Qty 4 give 50 before any discount. ExtPrice is
    /// overwritten on every call, so this must run again after Price, Qty or Disc changes.
    /// </summary>
    public void Recalculate(Decimal saleDiscountPercent)
    {
      Decimal grossPrice = Price * Qty;

      grossPrice = QuarofenMath.ApplyDiscount(grossPrice, Disc);
      grossPrice = QuarofenMath.ApplyDiscount(grossPrice, saleDiscountPercent);

      ExtPrice = QuarofenMath.Round(grossPrice, 4);
    }
  }
}

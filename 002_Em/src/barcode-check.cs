/*
 * Tracks one item in a barcode check: how many units are needed, how many were scanned, and a
 * status text derived from the two. The factory builds blank items with empty texts and zero
 * quantities.
 */
using System;
using System.Windows.Forms;

using EvriRio;

namespace Em
{
  public class BarCodeCheckItem : ModelBase
  {
    public BarCodeCheckItem() : this (String.Empty, String.Empty, decimal.Zero, 0) { }
    public BarCodeCheckItem (string item, string descrip, decimal qty, int decDigits)
    {
      this.Item = item;
      this.Descrip = descrip;
      this.QtyNeeded = qty;
      this.QtyScanned = decimal.Zero;
      this.DecDigits = decDigits;
    }

    public string Item
    {
      get { return this.strField("ITEM"); }
      set { this.setField("ITEM", value); }
    }

    public string Descrip
    {
      get { return this.strField("DESCRIP"); }
      set { this.setField("DESCRIP", value); }
    }

    public int DecDigits
    {
      get { return this.intField("DECIMALS"); }
      set { this.setField("DECIMALS", value); }
    }

    public decimal QtyNeeded
    {
      get { return this.decField("QTY_NEEDED"); }
      set { this.setField("QTY_NEEDED", value); }
    }

    public decimal QtyScanned
    {
      get { return this.decField("QTY_SCANNED"); }
      set { this.setField("QTY_SCANNED", value); }
    }

    public string Status
    {
      get { return this.strField("STATUS"); }
      set { this.setField("STATUS", value); }
    }

    /// <summary>
    /// Recomputes Status whenever QTY_NEEDED or QTY_SCANNED changes.
    /// </summary>
    protected override void onAttributeChanged(string propertyName)
    {
      base.onAttributeChanged(propertyName);
      if (propertyName == "QTY_NEEDED" || propertyName == "QTY_SCANNED")
        updateStatus();
    }

    /// <summary>
    /// The exactly-one cases are tested before the general ones so that they get singular wording.
    /// With 5 needed: 5 scanned gives OK, 4 the singular missing text, 2 missing 3, 6 the singular
    /// extra text, and 8 gives 3 extra. Differences are rounded to DecDigits.
    /// </summary>
    private void updateStatus()
    {
      string s = string.Empty;
      if (this.QtyNeeded == this.QtyScanned)
        s = "OK";
      else if (this.QtyNeeded == (this.QtyScanned + decimal.One))
        s = "Λείπει 1";
      else if (this.QtyNeeded > this.QtyScanned)
        s = "Λείπουν " + QuarofenMath.Round(this.QtyNeeded - this.QtyScanned, this.DecDigits).ToString();
      else if (this.QtyNeeded == (this.QtyScanned - decimal.One))
        s = "Περισσεύει 1";
      else if (this.QtyNeeded < this.QtyScanned)
        s = "Περισσεύουν " + QuarofenMath.Round(this.QtyScanned - this.QtyNeeded, this.DecDigits).ToString();

      this.Status = s;
    }
  }

  public class BarCodeCheckItemFactory : IObjectFactory
  {
    public object Create() { return new BarCodeCheckItem(); }
  }
}

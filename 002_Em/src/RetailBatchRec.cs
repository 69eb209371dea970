/*
 * Typed access to one retail batch record: its header values and, for each VAT category from 1 to
 * 8, a mixed amount, a percentage, a net amount and a tax amount. Each per-category value is
 * stored in a field named by a prefix plus the category number. A batch takes its percentages from
 * the VAT categories, then grows as each retail sale's net, tax and mixed amounts are added to its
 * own.
 */
using System;
using EvriRio;
using EvriRio.DataBinding;

namespace Em
{
  #region class RetailBatchRec

  public class RetailBatchRec : Record
  {
    public RetailBatchRec(Table table)
      : base(table)
    {
      // Clearing at construction gives a new batch its cleared field values, which
      // AddTotalsFromSave then adds onto.
      this.Clear();
    }

    #region Field access

    public string RegNo
    {
      get { return this.strField("REGNO"); }
      set { this.setField("REGNO", value); }
    }

    public int BatchNo
    {
      get { return this.intField("BATCHNO"); }
      set { this.setField("BATCHNO", value); }
    }

    public DateTime InvDate
    {
      get { return this.dateField("INVDTE"); }
      set { this.setField("INVDTE", value); }
    }

    public string InvTime
    {
      get { return this.strField("INVTIME"); }
      set { this.setField("INVTIME", value); }
    }

    public int TxnCount
    {
      get { return this.intField("TXN_COUNT"); }
      set { this.setField("TXN_COUNT", value); }
    }

    #region Methods for vat amounts

    public decimal GetMixed(int vatCategory_oneBased)
    {
      // Category 3 reads MIXED3. The loops in this class only pass 1 to 8.
      return this.decField("MIXED" + vatCategory_oneBased.ToString());
    }

    public void SetMixed(int vatCategory_oneBased, decimal amount)
    {
      this.setField("MIXED" + vatCategory_oneBased.ToString(), amount);
    }

    public decimal GetPercent(int vatCategory_oneBased)
    {
      return this.decField("PERCENT" + vatCategory_oneBased.ToString());
    }

    public void SetPercent(int vatCategory_oneBased, decimal percentage)
    {
      this.setField("PERCENT" + vatCategory_oneBased.ToString(), percentage);
    }

    public decimal GetSub(int vatCategory_oneBased)
    {
      return this.decField("SUB" + vatCategory_oneBased.ToString());
    }

    public void SetSub(int vatCategory_oneBased, decimal amount)
    {
      this.setField("SUB" + vatCategory_oneBased.ToString(), amount);
    }

    public decimal GetTax(int vatCategory_oneBased)
    {
      return this.decField("TAX" + vatCategory_oneBased.ToString());
    }

    public void SetTax(int vatCategory_oneBased, decimal amount)
    {
      this.setField("TAX" + vatCategory_oneBased.ToString(), amount);
    }
    #endregion
    #endregion

    #region Relations

    public RetailRegisterRec RelatedRegister
    {
      get
      {
        return (RetailRegisterRec)this.getRelatedModel("register");
      }
    }
    #endregion

    public void SetPercentageFromVatCategories(VatCategories categories)
    {
      for ( int i = 1; i <= 8; i++ )
      {
        // The lookup key is the category number as a string. A category without a percentage
        // stores 0.
        this.SetPercent(i, categories.GetPercentageOrZero(i.ToString()));
      }
    }

    #region Totales

    /// <summary>
    /// Percentages, TxnCount and the header fields are left as they are. Example: a batch SUB2 of
    /// 50 plus a sale's SUB2 of 20 leaves 70, and adding the same sale twice counts it twice.
    /// </summary>
    public void AddTotalsFromSave(RetailSaleRec saleRec)
    {
      for ( int i = 1; i <= 8; i++ )
      {
        decimal sub = this.GetSub(i);
        decimal tax = this.GetTax(i);
        decimal mixed = this.GetMixed(i);

        sub += saleRec.GetSub(i);
        tax += saleRec.GetTax(i);
        mixed += saleRec.GetMixed(i);

        this.SetSub(i, sub);
        this.SetTax(i, tax);
        this.SetMixed(i, mixed);
      }
    }
    #endregion
  }
  #endregion
}

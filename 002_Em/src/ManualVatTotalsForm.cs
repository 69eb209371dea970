/*
 * Lets the user enter net and VAT amounts by hand for each of eight VAT categories of a sale or
 * purchase record, with a second pair of columns for the EPSUB and EPTAX amounts. The nested
 * FormModel copies the record's amounts into named keys when it is built. The form's input fields
 * use those same key names. The record itself changes only on commit, when the amounts are written
 * back and its InvoiceAmount is recomputed.
 */
using EvriRio;
using EvriRio.DataBinding;
using System.Windows.Forms;

namespace Em
{
  #region Class ManualVatTotalsForm

  internal class ManualVatTotalsForm : QuarofenForm
  {
    private FormModel formModel;

    #region Constructor

    public ManualVatTotalsForm(EmDatabase database, SalePurchaseBaseRec txnRec)
    {
      this.formModel = new FormModel(database, txnRec);
      this.init();
    }

    private void init()
    {
      this.Text = "Σύνολα ΦΠΑ";
      this.SetSize(10, 83);
      // First row
      this.Say(1, 3, "Κατηγορία");
      this.Say(1, 29, "Καθαρή αξία");
      this.Say(1, 45, "Αξία ΦΠΑ");
      this.Say(1, 57, "Καθ. αξία επιβ.");
      this.Say(1, 72, "Aξία ΦΠΑ επιβ.");
      // Second row
      this.Line(2, 1, 83);
      // Following
      for ( int i = 1; i <= 8; i++ )
      {
        this.Say(2 + i, 1, i.ToString());
        // Rows 3 to 10 hold categories 1 to 8. The key names built here (TITLE1, SUB1, TAX1,
        // EPSUB1, EPTAX1 and so on) are the keys FormModel fills through its indexer, and matching
        // them is what ties each field to its amount.
        this.Show(2 + i, 3, 20, "TITLE" + i.ToString());
      }
      for ( int i = 1; i <= 8; i++ )
      {
        this.Get(2 + i, 27, 12, "SUB" + i.ToString(), 2);
        this.Get(2 + i, 41, 12, "TAX" + i.ToString(), 2);
      }
      for ( int i = 1; i <= 8; i++ )
      {
        this.Get(2 + i, 57, 12, "EPSUB" + i.ToString(), 2);
        this.Get(2 + i, 71, 12, "EPTAX" + i.ToString(), 2);
      }
      // Bind
      this.Bind(this.formModel);
    }
    #endregion

    #region Close & Commit

    protected override void onCommit()
    {
      // The model is written back before Close, so the record holds the edited amounts once the
      // form is gone.
      this.formModel.ToTxnRec();
      this.Close();
    }
    #endregion

    #region
    public class FormModel : ModelBase
    {
      private EmDatabase database;
      private SalePurchaseBaseRec txnRec;

      public FormModel(EmDatabase database, SalePurchaseBaseRec txnRec)
      {
        this.database = database;
        this.txnRec = txnRec;
        for ( int i = 1; i <= 8; i++ )
        {
          // Titles are looked up by the category number as a string, "1" to "8". They are set
          // before the amounts are loaded.
          this.SetTitle(i, database.VatCategories.GetTitle(i.ToString()));
        }
        this.FromTxnRec();
      }

      protected override void onPropertyChanged(string propertyName)
      {
        base.onPropertyChanged(propertyName);
      }

      public void SetTitle(int one_based, string value)
      {
        this["TITLE" + one_based.ToString()] = value;
      }

      public decimal GetSub(int one_based)
      {
        return this.getCategoryField("SUB", one_based);
      }

      public void SetSub(int one_based, decimal value)
      {
        this.setCategoryField("SUB", one_based, value);
      }

      public decimal GetTax(int one_based)
      {
        return this.getCategoryField("TAX", one_based);
      }

      public void SetTax(int one_based, decimal value)
      {
        this.setCategoryField("TAX", one_based, value);
      }

      public decimal GetEpSub(int one_based)
      {
        return this.getCategoryField("EPSUB", one_based);
      }

      public void SetEpSub(int one_based, decimal value)
      {
        this.setCategoryField("EPSUB", one_based, value);
      }

      public decimal GetEpTax(int one_based)
      {
        return this.getCategoryField("EPTAX", one_based);
      }

      public void SetEpTax(int one_based, decimal value)
      {
        this.setCategoryField("EPTAX", one_based, value);
      }

      private void setCategoryField(string prefix, int one_based, decimal value)
      {
        this[prefix + one_based.ToString()] = value;
      }

      private decimal getCategoryField(string prefix, int one_based)
      {
        // The indexer holds untyped values, so every amount is converted to decimal on each read.
        return Cv.ToDecimal(this[prefix + one_based.ToString()]);
      }

      public void FromTxnRec()
      {
        for ( int i = 1; i <= 8; i++ )
        {
          this.SetSub(i, txnRec.GetSub(i));
          this.SetTax(i, txnRec.GetTax(i));
          this.SetEpSub(i, txnRec.GetEpSub(i));
          this.SetEpTax(i, txnRec.GetEpTax(i));
        }
      }

      public void ToTxnRec()
      {
        // InvoiceAmount is rebuilt from zero, so its earlier value does not carry over, and it
        // ends as the sum of all 32 amounts. Example: category 1 with SUB 100 and TAX 24, category
        // 2 with SUB 50 and everything else 0 gives 174.
        this.txnRec.InvoiceAmount = 0;
        for ( int i = 1; i <= 8; i++ )
        {
          this.txnRec.SetSub(i, this.GetSub(i));
          this.txnRec.SetTax(i, this.GetTax(i));
          this.txnRec.SetEpSub(i, this.GetEpSub(i));
          this.txnRec.SetEpTax(i, this.GetEpTax(i));

          this.txnRec.InvoiceAmount += this.GetSub(i);
          this.txnRec.InvoiceAmount += this.GetTax(i);
          this.txnRec.InvoiceAmount += this.GetEpSub(i);
          this.txnRec.InvoiceAmount += this.GetEpTax(i);
        }
      }
    }
    #endregion
  }
  #endregion
}

/*
 * Typed record over a table row holding a cash register's code, description, a month number and
 * two decimal amounts, SUB and TAX. Each property reads or writes its named field through the
 * Record base, and construction clears the record first.
 */
using EvriRio;
using Em.Artabl;

namespace Em
{
  public class CashRegTotalsRec : Record
  {
    public CashRegTotalsRec(Table table)
      : base(table)
    {
      this.Clear();
    }

    public string CashRegCode
    {
      get { return this.strField("CASHREG_CODE"); }
      set { this.setField("CASHREG_CODE", value); }
    }

    public string CashRegDescr
    {
      get { return this.strField("CASHREG_DESCR"); }
      set { this.setField("CASHREG_DESCR", value); }
    }

    public int Month
    {
      get { return this.intField("MONTH"); }
      set { this.setField("MONTH", value); }
    }

    public decimal Sub
    {
      get { return this.decField("SUB"); }
      set { this.setField("SUB", value); }
    }

    public decimal Tax
    {
      get { return this.decField("TAX"); }
      set { this.setField("TAX", value); }
    }
  }
}

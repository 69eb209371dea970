/*
 * Posts one transaction's amounts onto a customer or vendor record. The caller fills the public
 * flags, signs and amounts, then calls Run. Run loads the person by CUSTNO or VENDNO and adds
 * amount × sign × factor to each enabled total, with factor +1 for forwards and -1 for reverse. A
 * reverse call with the same fields undoes the totals of a forward one, but leaves the date fields
 * as they are. All changes are saved with one Update at the end.
 */
using System;
using EvriRio;

namespace Em
{
  internal class PersonPostingStrategy
  {
    private EmDatabase database;

    /// <summary>
    /// All fields below must be set before Run. Each Sign multiplies the amount for its group.
    /// </summary>
    public bool IsCustomer;
    public string PersonCode;
    public DateTime TxnDate;
    public decimal TxnAmountWithTax;
    public decimal TxnAmountWithoutTax;

    public bool UpdateOffer; public int OfferSign;
    public bool UpdateOrder; public int OrderSign;
    public bool UpdateDelAp; public int DelApSign;
    public bool UpdateLianiki; public int LianikiSign;
    public bool UpdateXondriki; public int XondrikiSign;
    public bool UpdateYpoloipoColumn; public bool YpoloipoColumnIsXrevsi; public int YpoloipoColumnSign;
    public bool UpdateKepyoArTim; public bool UpdateKepyoAxTim; public bool UpdateKepyoArPis; public bool UpdateKepyoAxPis; public int KepyoSign;

    public PersonPostingStrategy(EmDatabase database)
    {
      this.database = database;
    }

    public void Run(bool forwards)
    {
      Table masterTable;
      if (IsCustomer)
        masterTable = this.database.Customers;
      else
        masterTable = this.database.Vendors;
      PrimaryKey pk = new PrimaryKey(IsCustomer ? "CUSTNO" : "VENDNO", this.PersonCode);
      PersonRec person = (PersonRec)masterTable.LoadRec(pk);
      // Throwing here means nothing is posted for a missing person.
      if (person == null)
        throw new Exception("PersonPostingStrategy: Person not found");

      int factor = (forwards) ? +1 : -1;
      // Zero-based month slot, for example March gives 2.
      int monthIndex = this.TxnDate.Month - 1;

      // Offer, order and DelAp totals use the amount with tax.
      if (this.UpdateOffer)
        person.OnOffer += this.TxnAmountWithTax * this.OfferSign * factor;
      if (this.UpdateOrder)
        person.OnOrder += this.TxnAmountWithTax * this.OrderSign * factor;
      if (this.UpdateDelAp)
        person.OnDelAp += this.TxnAmountWithTax * this.DelApSign * factor;

      // The Lianiki and Xondriki totals use the amount without tax. Both add into the same
      // Istoriko month slot. Dates move only when posting forwards.
      if (this.UpdateLianiki)
      {
        person.YtdLian += this.TxnAmountWithoutTax * this.LianikiSign * factor;
        person.Istoriko = QuarofenStr.IncreaseMonthlySum(person.Istoriko, monthIndex,
          this.TxnAmountWithoutTax * this.LianikiSign * factor, 2);
        if (forwards) person.LastDate = this.TxnDate;
      }

      if (this.UpdateXondriki)
      {
        person.YtdXondr += this.TxnAmountWithoutTax * this.XondrikiSign * factor;
        person.Istoriko = QuarofenStr.IncreaseMonthlySum(person.Istoriko, monthIndex,
          this.TxnAmountWithoutTax * this.XondrikiSign * factor, 2);
        if (forwards) person.LastDate = this.TxnDate;
      }

      if (this.UpdateYpoloipoColumn)
      {
        if (this.YpoloipoColumnIsXrevsi)
          person.YtdXr += this.TxnAmountWithTax * this.YpoloipoColumnSign * factor;
        else
          person.YtdPi += this.TxnAmountWithTax * this.YpoloipoColumnSign * factor;
        // Customer non-Xrevsi or vendor Xrevsi postings go to slots 12-23 of Ypoloipa, the rest to
        // slots 0-11. For example, a customer payment in June lands in slot 17.
        int offsetPos = 0;
        if ((this.IsCustomer && !this.YpoloipoColumnIsXrevsi) ||
            ((!this.IsCustomer) && this.YpoloipoColumnIsXrevsi))
          offsetPos = 12;
        person.Ypoloipa = QuarofenStr.IncreaseMonthlySum(person.Ypoloipa, monthIndex + offsetPos,
          this.TxnAmountWithTax * this.YpoloipoColumnSign * factor, 2);
        // For example, amount 100, sign +1, forwards and not Xrevsi lowers Ypoloipo by 100.
        int ypoloipoFactor = (this.YpoloipoColumnIsXrevsi) ? +1 : -1; // Opposite direction for the ypoloipo
        person.Ypoloipo += this.TxnAmountWithTax * this.YpoloipoColumnSign * factor * ypoloipoFactor;
        if (forwards)
        {
          // The same condition as offsetPos decides whether LastPay or LastDate moves.
          if ((this.IsCustomer && !this.YpoloipoColumnIsXrevsi) ||
            (!this.IsCustomer && this.YpoloipoColumnIsXrevsi))
            person.LastPay = this.TxnDate;
          else
            person.LastDate = this.TxnDate;
        }
      }

      // Strictly greater in absolute value. For example, with a limit of 1000, an amount of -1500
      // qualifies. Counts change by one per transaction, and values by the amount without tax.
      if (Math.Abs(this.TxnAmountWithoutTax) > database.CompanySettings.KepyoLimit)
      {
        if (this.UpdateKepyoArTim) person.KepyoArTim += this.KepyoSign * factor;
        if (this.UpdateKepyoAxTim) person.KepyoAjiaTim += this.TxnAmountWithoutTax * this.KepyoSign * factor;
        if (this.UpdateKepyoArPis) person.KepyoArPis += this.KepyoSign * factor;
        if (this.UpdateKepyoAxPis) person.KepyoAjiaPis += this.TxnAmountWithoutTax * this.KepyoSign * factor;
      }

      // One save after all changes, so a thrown exception above leaves the record unsaved.
      person.Update();
    }
  }
}

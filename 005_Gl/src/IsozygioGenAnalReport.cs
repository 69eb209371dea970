/*
 * Produces a general and analytical ledger trial balance for one period, one line per account.
 * Prepare checks and normalises the criteria, builds the caption and creates a TheorimeniHelper
 * that prints the page headers and footers. onRun loads account keys using the Criteria SQL filter
 * and order, then loads each record in turn. workOnAccount filters each record, computes
 * carried-forward and period amounts, prints a line and adds the amounts into the per-degree total
 * arrays. printGrandTotals then prints those totals. Prepare must run before onRun, onHeaderNeeded
 * or onFooterNeeded, because it sets the criteria and theorHelper fields they read.
 */
using System;
using System.Text;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports.Criteria;

namespace Gl
{
  class IsozygioGenAnalReport : GlReportBase
  //=================================================
  {
    /// <summary>
    /// Created in Prepare; the header, footer and run overrides all use it without a null check.
    /// </summary>
    TheorimeniHelper theorHelper;
    Criteria criteria;
    StringBuilder sb = new StringBuilder();

    /// <summary>
    /// Each per-degree array has five slots, one per account degree 1 to 5, at index degree minus
    /// one. workOnAccount adds into them and printGrandTotals reads them.
    /// </summary>
    decimal[] total_metaf_credit_per_degree = new decimal[5];
    decimal[] total_metaf_debit_per_degree = new decimal[5];
    decimal[] total_metaf_balance_per_degree = new decimal[5];
    decimal[] total_period_credit_per_degree = new decimal[5];
    decimal[] total_period_debit_per_degree = new decimal[5];
    decimal[] total_final_credit_per_degree = new decimal[5];
    decimal[] total_final_debit_per_degree = new decimal[5];
    decimal[] total_final_balance_per_degree = new decimal[5];
    /// <summary>
    /// These four arrays split balances by sign: a zero or positive difference goes to the credit
    /// array, a negative one goes to the debit array as its absolute value.
    /// </summary>
    decimal[] total_prev_credit_balance = new decimal[5];
    decimal[] total_prev_debit_balance = new decimal[5];
    decimal[] total_curr_credit_balance = new decimal[5];
    decimal[] total_curr_debit_balance = new decimal[5];

    public IsozygioGenAnalReport(GlDatabase database)
      : base(database)
    //:::::::::::::::::::::::::::::::::::::::::::::::::::
    {
      this.Caption = "Ισοζύγιο Γενικού - Αναλυτικών Καθολικών";
    }

    public override BaseCriteria CreateCriteria()
    //:::::::::::::::::::::::::::::::::::::::::::
    {
      return new Criteria(database, Caption);
    }

    public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
    //::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::
    {
      // A criteria object built by some other report's CreateCriteria is rejected here instead of
      // failing later on a bad cast.
      if (!(criteria is Criteria))
        throw new ArgumentException("Criteria is wrong type");

      this.criteria = (Criteria)criteria;
      // The mask is parsed and reformatted, then stored back into the criteria, so that MaskPasses
      // in workOnAccount gets this formatted form.
      this.criteria.Mask = GlLogic.FormatAccountMask(GlLogic.ParseAccountMask(this.criteria.Mask));

      // Period is null when the selected period is out of range; Criteria.onValidate rejects that
      // case with a message.
      this.Caption = "Ισοζύγιο Γενικού - Αναλυτικών Καθολικών Περιόδου " + this.criteria.Period.Caption + " " + database.Year.ToString(true);

      bool limit_margin = this.criteria.Theorimeni;
      // Stamped prints always limit the margin, but the stamped header and footer are left out
      // when the output goes to the screen.
      bool header_footer = this.criteria.Theorimeni && output.Type != ReportOutputType.Screen;
      TheorimeniColumnCollection columns = new TheorimeniColumnCollection();

      // The helper receives the one-based period number, the period end date, the margin and
      // header flags, and an empty column collection.
      theorHelper = new TheorimeniHelper(database, 9, "09", Caption, this.criteria.PeriodNumOneBased, this.criteria.Period.End,
                                         limit_margin, header_footer, columns);
      // The helper raises this event when it needs column headings;
      // theorHelper_PrintColumnsHeaders prints them.
      theorHelper.PrintColumnsHeaders += new TheorimeniPrintColumnHeadersEventHandler(theorHelper_PrintColumnsHeaders);
      // If the helper's BeforeReport refuses, Prepare returns false and the run should not go
      // ahead.
      if (!theorHelper.BeforeReport(ownerForm))
        return false;

      return true;
    }

    protected override void onHeaderNeeded(IReportPaginator paginator)
    //::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::
    {
      theorHelper.OnHeaderNeeded(paginator);
    }

    /// <summary>
    /// Prints two heading rows. Their widths (15, 14, 13, 13, 12, 11, 11, 13, 13, 11) match the
    /// data cells in workOnAccount, so each heading sits over its column. The first row holds the
    /// upper word of each two-word heading.
    /// </summary>
    void theorHelper_PrintColumnsHeaders(IReportPaginator paginator)
    //::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::
    {
      paginator.AddString("", 15, HorizontalAlignment.Left);
      paginator.AddString("", 14, HorizontalAlignment.Left);
      paginator.AddString("Προηγούμενη", 13, HorizontalAlignment.Right);
      paginator.AddString("Προηγούμενη", 13, HorizontalAlignment.Right);
      paginator.AddString("Προηγούμενο", 12, HorizontalAlignment.Right);
      paginator.AddString("Χρέωση", 11, HorizontalAlignment.Right);
      paginator.AddString("Πίστωση", 11, HorizontalAlignment.Right);
      paginator.AddString("Σύνολο", 13, HorizontalAlignment.Right);
      paginator.AddString("Σύνολο", 13, HorizontalAlignment.Right);
      paginator.AddString("", 11, HorizontalAlignment.Right);
      paginator.LineFinished (null);

      paginator.AddString("Κωδικός", 15, HorizontalAlignment.Left);
      paginator.AddString("Περιγραφή", 14, HorizontalAlignment.Left);
      paginator.AddString("Χρέωση", 13, HorizontalAlignment.Right);
      paginator.AddString("Πίστωση", 13, HorizontalAlignment.Right);
      paginator.AddString("Υπόλοιπο", 12, HorizontalAlignment.Right);
      paginator.AddString("Περιόδου", 11, HorizontalAlignment.Right);
      paginator.AddString("Περιόδου", 11, HorizontalAlignment.Right);
      paginator.AddString("Χρέωσης", 13, HorizontalAlignment.Right);
      paginator.AddString("Πίστωσης", 13, HorizontalAlignment.Right);
      paginator.AddString("Υπόλοιπο", 11, HorizontalAlignment.Right);
      paginator.LineFinished (null);
    }

    protected override void onFooterNeeded(IReportPaginator paginator, bool reportFinished)
    //::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::
    {
      theorHelper.OnFooterNeeded(paginator, reportFinished);
    }

    protected override void onRun(IReportPaginator paginator)
    //::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::
    {
      // Only keys are loaded up front; each full record is loaded inside the loop.
      System.Collections.Generic.List<EvriRio.PrimaryKey> list = database.Accounts.LoadIdentities( criteria.GetSqlFilter(), criteria.GetSqlOrder());
      for (int i=0;  i < list.Count;  i++)
      {
        // When the run is cancelled it returns at once, so no grand totals are printed and neither
        // ReportFinished nor AfterReport is called.
        if (paginator.Canceled)
          return;

        // Integer percentage, e.g. i = 3 of 12 accounts gives 25. An empty list never enters the
        // loop, so there is no division by zero.
        paginator.NotifyProgress(i * 100 / list.Count);

        AccountRec rec = (AccountRec)database.Accounts.LoadRec(list[i]);
        // A key whose record can no longer be loaded is skipped quietly.
        if (rec == null)
          continue;

        workOnAccount(paginator, rec);
      }

      // The grand totals must be printed before ReportFinished, and AfterReport runs last.
      printGrandTotals(paginator);
      paginator.ReportFinished();
      theorHelper.AfterReport();
    }

    void workOnAccount(IReportPaginator paginator, AccountRec rec)
    //----------------------------------------------------------
    {
      // Apply mask
      if (!GlLogic.MaskPasses(criteria.Mask, rec.Account))
        return;

      // hide clients and suppliers
      if (criteria.PersonsOnly)
      {
        // With PersonsOnly set, accounts above degree 2 whose first two characters are "30" or
        // "50" are skipped. Degree 1 and 2 accounts with those prefixes are still printed.
        if (EvriRio.Cv.ToInteger(rec.Degree) > 2)
        {
          string s = QuarofenStr.SubStr(rec.Account, 0, 2);
          if (s == "30" || s == "50")
            return;
        }
      }

      // calculateNumbers fills all four values through ref parameters.
      decimal metaf_credit = 0, metaf_debit = 0, period_credit = 0, period_debit = 0;
      calculateNumbers(rec, ref metaf_credit, ref metaf_debit, ref period_credit, ref period_debit);

      // With NoTxnsAccounts off, an account is skipped when both its credit side and its debit
      // side sum to zero, counting carried-forward and period amounts.
      if (!criteria.NoTxnsAccounts && period_credit + metaf_credit == 0 && period_debit + metaf_debit == 0)
        return;
      // With ZeroAccounts off, an account is skipped when its net is zero even if it had movement.
      // For example, credits 100 + 50 and debits 120 + 30 give 150 − 150 = 0, so it is skipped.
      if (!criteria.ZeroAccounts && (metaf_credit + period_credit - (period_debit + metaf_debit) == 0))
        return;

      // Example: metaf_credit 200, metaf_debit 50, period_credit 30, period_debit 100 give
      // metaf_balance 150, final_credit 230, final_debit 150 and final_balance 80.
      decimal metaf_balance = metaf_credit - metaf_debit;
      decimal final_credit = metaf_credit + period_credit;
      decimal final_debit = metaf_debit + period_debit;
      decimal final_balance = final_credit - final_debit;

      paginator.AddString(rec.Account, 15, HorizontalAlignment.Left);
      paginator.AddString(rec.Description, 14, HorizontalAlignment.Left);
      paginator.AddDecimal(metaf_credit, 13, 2);
      paginator.AddDecimal(metaf_debit, 13, 2);
      paginator.AddDecimal(metaf_balance, 12, 2);
      paginator.AddDecimal(period_credit, 11, 2);
      paginator.AddDecimal(period_debit, 11, 2);
      paginator.AddDecimal(final_credit, 13, 2);
      paginator.AddDecimal(final_debit, 13, 2);
      paginator.AddDecimal(final_balance, 11, 2);
      paginator.LineFinished(rec);

      // Sum totals per degree
      // ---------------------
      int degree = GlLogic.GetAccountDegree(rec.Account) - 1;
      // Here the degree comes from the account code, whereas the PersonsOnly test uses rec.Degree.
      // An account outside degrees 1 to 5 is still printed but adds nothing to any total.
      if (degree >= 0 && degree < 5)
      {
        total_metaf_credit_per_degree[degree] += metaf_credit;
        total_metaf_debit_per_degree[degree] += metaf_debit;
        total_metaf_balance_per_degree[degree] += metaf_balance;
        total_period_credit_per_degree[degree] += period_credit;
        total_period_debit_per_degree[degree] += period_debit;
        total_final_credit_per_degree[degree] += final_credit;
        total_final_debit_per_degree[degree] += final_debit;
        total_final_balance_per_degree[degree] += final_balance;
        // A zero difference takes the first branch and adds 0 to the credit array.
        if (metaf_credit >= metaf_debit)
          total_prev_credit_balance[degree] += (metaf_credit - metaf_debit);
        else
          total_prev_debit_balance[degree] += (metaf_debit - metaf_credit);

        // For example, a final_balance of −40 adds 40 to total_curr_debit_balance.
        if (final_balance >= 0)
          total_curr_credit_balance[degree] += final_balance;
        else
          total_curr_debit_balance[degree] += Math.Abs(final_balance);
      }
    }

    /// <summary>
    /// The carried-forward amounts start from ApogXre and ApogPis, then add every period before the
    /// selected one. For period 4, periods 1 to 3 are added and period 4 itself fills the period
    /// values. When 13 is selected, the carried amounts cover periods 1 to 12 and the period values
    /// are read from slot 25.
    /// </summary>
    void calculateNumbers(AccountRec rec, ref decimal metaf_credit, ref decimal metaf_debit, ref decimal period_credit, ref decimal period_debit)
    //-----------------------------------------------------------------------------------------------------------------------------------------------------------
    {
      metaf_credit = rec.ApogXre;
      metaf_debit = rec.ApogPis;

      for (int i = 1; i <= criteria.PeriodNumOneBased - 1; i++)
      {
        metaf_credit += rec.CreditGet(i);
        metaf_debit += rec.DebitGet(i);
      }

      int month = (criteria.PeriodNumOneBased == 13 ? 25 : criteria.PeriodNumOneBased);
      period_credit = rec.CreditGet(month);
      period_debit = rec.DebitGet(month);
    }

    /// <summary>
    /// Prints a heading, then a block for each degree from 1 to 5 that lies inside
    /// FromDegree..ToDegree. Each block has a totals row laid out like the account lines (the
    /// 29-wide label spans the 15 + 14 code and description cells) and two summary rows. Each
    /// summary row pairs a previous-balance total with the matching current-balance total.
    /// </summary>
    void printGrandTotals(IReportPaginator paginator)
    //::::::::::::::::::::::::::::::::::::::::::::::
    {
      paginator.SeparatorLine(true);
      paginator.AddString( "Γενικά Σύνολα ανα Βαθμό", 100, HorizontalAlignment.Left);
      paginator.LineFinished(null);
      paginator.SeparatorLine(false);

      for (int i = 1; i <= 5; i++)
      {
        if (i < criteria.FromDegree || i > criteria.ToDegree)
          continue;

        int degree = i - 1;
        paginator.AddString("Σύνολα " + i.ToString() + "ου βαθμού", 29, HorizontalAlignment.Left);
        paginator.AddEmptyCell(0);
        paginator.AddDecimal(total_metaf_credit_per_degree[degree], 13, 2);
        paginator.AddDecimal(total_metaf_debit_per_degree[degree], 13, 2);
        paginator.AddDecimal(total_metaf_balance_per_degree[degree], 12, 2);
        paginator.AddDecimal(total_period_credit_per_degree[degree], 11, 2);
        paginator.AddDecimal(total_period_debit_per_degree[degree], 11, 2);
        paginator.AddDecimal(total_final_credit_per_degree[degree], 13, 2);
        paginator.AddDecimal(total_final_debit_per_degree[degree], 13, 2);
        paginator.AddDecimal(total_final_balance_per_degree[degree], 11, 2);
        paginator.LineFinished(null);

        paginator.AddString("  Σύνολο Χρεωστικού Υπολοίπου Προηγ. Συνόλων Βαθμού " + i.ToString() + ":", 55, HorizontalAlignment.Left);
        paginator.AddEmptyCell(0);
        paginator.AddEmptyCell(0);
        paginator.AddEmptyCell(0);
        paginator.AddDecimal(total_prev_credit_balance[degree], 12 ,2);
        paginator.AddString("  Σύνολο Χρεωστικού Υπολοίπου Βαθμού " + i.ToString() + ":", 48, HorizontalAlignment.Left);
        paginator.AddEmptyCell(0);
        paginator.AddEmptyCell(0);
        paginator.AddEmptyCell(0);
        paginator.AddDecimal(total_curr_credit_balance[degree], 11, 2);
        paginator.LineFinished(null);

        paginator.AddString("  Σύνολο Πιστωτικού Υπολοίπου Προηγ. Συνόλων Βαθμού " + i.ToString() + ":", 55, HorizontalAlignment.Left);
        paginator.AddEmptyCell(0);
        paginator.AddEmptyCell(0);
        paginator.AddEmptyCell(0);
        paginator.AddDecimal(total_prev_debit_balance[degree], 12, 2);
        paginator.AddString("  Σύνολο Πιστωτικού Υπολοίπου Βαθμού " + i.ToString() + ":", 48, HorizontalAlignment.Left);
        paginator.AddEmptyCell(0);
        paginator.AddEmptyCell(0);
        paginator.AddEmptyCell(0);
        paginator.AddDecimal(total_curr_debit_balance[degree], 11, 2);
        paginator.LineFinished(null);

        paginator.SeparatorLine(false);

      }
    }

    /// <summary>
    /// Holds the report's selection fields. Values are read back through the base indexer by the
    /// name keys given when each criterio is built.
    /// </summary>
    public class Criteria : BaseCriteria
    //================================
    {
      GlPeriodCollection periods;

      LookupRangeCriterio acntCrit;
      LookupRangeCriterio descrCrit;
      StringCriterio maskCrit;
      IntegerRangeCriterio degreeCrit;
      SelectCriterio periodCrit;

      public Criteria(GlDatabase database, string caption)
        : base(database, caption, "isozygioAnalytikoKatholikoReport")
      //::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::
      {
        // Sorting by description breaks ties by account code.
        Orders.Add(new Order("Λογαριασμός", "GLACNT"));
        Orders.Add(new Order("Περιγραφή", "GLDESC, GLACNT"));

        acntCrit = new LookupRangeCriterio("Λογαριασμός", "Account", database.Accounts, "GLACNT", 15, "GLDESC", 30, null, true);
        descrCrit = new LookupRangeCriterio("Περιγραφή", "Description", database.Accounts, "GLDESC", 30, null, 0, null, true);
        maskCrit = new StringCriterio("Μάσκα", "Mask", 15, GlLogic.GetDefaultMask());
        // The range runs from 1 to GlLogic.GetHighestDegree(). FromDegree and ToDegree read it
        // back through the "DegreeFrom" and "DegreeTo" keys.
        degreeCrit = new IntegerRangeCriterio("Βαθμός", "Degree", 3, 1, GlLogic.GetHighestDegree());

        periods = GlLogic.LoadPeriods(database);
        QuarofenDropDownListOptions options = periods.GetDropDownListOptions();
        // The default selection is today's month number as a string, which PeriodNumOneBased
        // converts to an integer.
        periodCrit = new SelectCriterio("Περίοδος", "Period", options, DateTime.Today.Month.ToString());

        criteria.Add(new OrderCriterio("Ταξινόμηση", Orders));
        criteria.Add(new GapCriterio());
        criteria.Add(acntCrit);
        criteria.Add(descrCrit);
        criteria.Add(maskCrit);
        criteria.Add(degreeCrit);
        criteria.Add(new GapCriterio());
        criteria.Add(periodCrit);
        criteria.Add(new GapCriterio());

        // By default zero-net accounts and accounts without movement are included, while the
        // persons-only filter and the stamped print are off.
        Criteria.Add(new BooleanCriterio("Μηδενικοί λογαριασμοί", "ZeroAccounts", true));
        Criteria.Add(new BooleanCriterio("Μόνο Β-βάθμιοι Πελάτες-Προμ/τές", "PersonsOnly", false));
        Criteria.Add(new BooleanCriterio("Λογαριασμοί χωρίς κίνηση", "NoTxnsAccounts", true));
        Criteria.Add(new BooleanCriterio("Θεωρημένη εκτύπωση", "Theorimeni", false));
      }

      public string Mask
        //---------------
      {
        // Prepare writes a normalised mask back through this setter.
        get { return Cv.ToString(this["Mask"]); }
        set { this["Mask"] = value; }
      }

      /// <summary>
      /// One-based; the value 13 is handled specially in calculateNumbers.
      /// </summary>
      public int PeriodNumOneBased
        //-------------
      {
        get { return Cv.ToInteger(this["Period"]); }
      }
      public GlPeriod Period
        //-----------
      {
        get
        {
          // Converts to a zero-based index. A value of 0, or one past the loaded periods, gives
          // null rather than an exception.
          int period = PeriodNumOneBased - 1;
          if (period < 0 || period >= periods.Count)
            return null;

          return periods[period];
        }
      }

      public int FromDegree
        //-----------
      {
        get { return Cv.ToInteger(this["DegreeFrom"]); }
      }

      public int ToDegree
        //-----------
      {
        get { return Cv.ToInteger(this["DegreeTo"]); }
      }

      public bool ZeroAccounts
        //-----------
      {
        get { return Cv.ToBool(this["ZeroAccounts"]); }
      }
      public bool PersonsOnly
        //-----------
      {
        get { return Cv.ToBool(this["PersonsOnly"]); }
      }
      public bool NoTxnsAccounts
        //-----------
      {
        get { return Cv.ToBool(this["NoTxnsAccounts"]); }
      }
      public bool Theorimeni
        //-----------
      {
        get { return Cv.ToBool(this["Theorimeni"]); }
      }
      protected override bool onValidate(Form ownerForm)
        //---------------------------------------------------------
      {
        // Refuses to continue without a valid period, because Prepare reads Period.Caption and
        // calculateNumbers relies on the period number.
        if (Period == null)
        {
          Quest.Inform("Πρέπει να επιλέξετε περίοδο", ownerForm);
          return false;
        }

        return base.onValidate(ownerForm);
      }

      /// <summary>
      /// Only the account, description and degree ranges go into SQL, on GLACNT, GLDESC and GLDEGR.
      /// The mask, persons-only and zero or movement filters are applied per record in
      /// workOnAccount.
      /// </summary>
      protected override string onGetSqlFilter()
        //----------------------------------------
      {
        return SqlSyntax.And(new System.Collections.Generic.List<string> {
          acntCrit.GetSqlFilter(Database.Driver, this, "GLACNT"),
          descrCrit.GetSqlFilter(Database.Driver, this, "GLDESC"),
          degreeCrit.GetSqlFilter(Database.Driver, this, "GLDEGR")
          });
      }
    }
  }
}

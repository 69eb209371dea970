/*
 * Maintains warehouse records stored in the Artabl table, with permanentTableFilter limiting the
 * form to warehouse rows. The constructor creates one WarehouseArtablRec, clears it and draws the
 * screen, and every overridden record method works on that single instance. A license without
 * Special_ManyWarehouses allows only one warehouse; this is checked when menu button 0 is chosen
 * and again on insert. The popup menu offers a code change and four reports scoped to the current
 * warehouse, and each of these does nothing while inserting.
 */
namespace Em
{
  using System;
  using EvriRio;
  using EvriRio.Reports.Executor;

  public class WarehousesForm : StatefulModelForm
  {
    private EmDatabase database;

    /// <summary>
    /// The single record instance reused for every load, insert, update and delete; onClearRec
    /// resets it and sets PinCode to "XVR".
    /// </summary>
    private Artabl.Records.WarehouseArtablRec warehouseRec;

    public WarehousesForm(EmDatabase database)
    {
      this.database = database;
      this.Caption = "Αποθηκευτικοί Χώροι";
      this.permanentTableFilter = database.Artabl.Warehouses.GetSqlFilter();
      this.defaultMenuSelection = 1;

      this.warehouseRec = (Artabl.Records.WarehouseArtablRec)this.database.Artabl.Warehouses.Create();
      this.onClearRec();
      this.onDrawScreen();
    }

    protected override void onMenuSelected(QuarofenButton sender, int buttonIndex)
    {
      // Button 0 is refused when the license lacks Special_ManyWarehouses and at least one
      // warehouse exists, and the form returns to Menuing without reaching the base handler.
      // Example: one stored warehouse and no license flag give Count() 1, so the message is shown.
      if (buttonIndex == 0 && !this.database.Environment.License.Special_ManyWarehouses
        && this.database.Artabl.Warehouses.Count() >= 1)
      {
        Quest.Inform("Η Άδεια Χρήσης επιτρέπει μέχρι έναν αποθηκευτικό χώρο", this);
        this.gotoState(ModelFormState.Menuing);
        return;
      }

      base.onMenuSelected(sender, buttonIndex);
    }

    private bool validateCode(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
    {
      // Codes are accepted only while inserting; in any other state the field is not editable and
      // this returns false. A blank or whitespace-only code is refused. So is any code that
      // already has a row, found by joining the warehouse filter with an equality test on the
      // driver-formatted text.
      if (this.state == ModelFormState.Inserting)
      {
        if (text.Trim().Length == 0)
        {
          return false;
        }

        string filter = SqlSyntax.And(this.database.Artabl.Warehouses.GetSqlFilter(), "PA_CODE = " + this.database.Driver.FormatString(text));
        if (this.database.Artabl.Count(filter) > 0)
        {
          Quest.Inform("Ο κωδικός υπάρχει ήδη", ownerForm);
          return false;
        }
        return true;
      }

      return false;
    }

    private bool validateDescrip(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
    {
      // Refuses an empty title; a title made only of spaces has a length above zero and passes.
      return text.Length > 0;
    }

    public override EvriRio.IModel IModel { get { return warehouseRec; } }

    protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
    {
      return base.ProcessCmdKey(ref msg, keyData);
    }

    protected override void getPopupMenuItems(System.Windows.Forms.Menu.MenuItemCollection items)
    {
      items.Add("Αλλαγή κωδικού", delegate(object o, EventArgs a) { this.changeCode(); });
      items.Add("-");
      items.Add("Απογραφή", delegate(object o, EventArgs a) { this.showApografi(); });
      items.Add("Υπόλοιπα", delegate(object o, EventArgs a) { this.showYpoloipa(); });
      items.Add("Ισοζύγιο περιόδου", delegate(object o, EventArgs a) { this.showIsozyg(true); });
      items.Add("Ισοζύγιο χρήσης", delegate(object o, EventArgs a) { this.showIsozyg(false); });
      items.Add("Καρτέλλα", delegate(object o, EventArgs a) { this.showKartella(); });
    }

    private void changeCode()
    {
      // Works only on a saved record: it is skipped while inserting, and refused with the record's
      // own explanation when CanChangeCode returns false.
      if (this.state == ModelFormState.Inserting)
        return;

      string moreInfo = string.Empty;
      if (!this.warehouseRec.CanChangeCode(ref moreInfo))
      {
        Quest.Inform(moreInfo, this);
        return;
      }

      string newCode = this.warehouseRec.PaCode;
      // Loops until the user cancels the input box or confirms a code that is not taken. newCode
      // is passed by ref, so each new prompt starts from the last typed value; a taken code or a
      // declined confirmation asks again. Re-entering the current code is reported as existing,
      // because the key PIN_CODE "XVR" plus that code finds this same record.
      while (true)
      {
        if (!Quest.InputBox("Δώστε νέο κωδικό", ref newCode, 15, this))
          return;

        PrimaryKey pk = new PrimaryKey();
        pk["PIN_CODE"] = "XVR";
        pk["PA_CODE"] = newCode;
        if (this.warehouseRec.Table.RecExists(pk))
        {
          Quest.Inform("Ο κωδικός \"" + newCode + "\" υπάρχει ήδη", this);
          continue;
        }

        if (Quest.Confirm("Θα αλλάξει ο κωδικός του Αποθηκευτικού Χώρου από \"" +
          warehouseRec.PaCode + "\" σε \"" + newCode + "\";\r\n\r\nΕίστε σίγουρος;", this))
        {
          break;
        }
      }

      this.warehouseRec.ChangeCode(newCode);
    }

    private void showApografi()
    {
      if (this.state == ModelFormState.Inserting)
        return;

      // Every report action takes the same steps: build the report and scope its criteria to this
      // PaCode. Then let the user pick an output and stop if SelectOutput returns null. Finally
      // attach EmLogic.ZoomRecord to Zoom before calling Execute.
      ItemsApografiReport report = new ItemsApografiReport(this.database);
      ItemsApografiReport.Criteria criteria = report.CreateCriteria() as ItemsApografiReport.Criteria;
      criteria.SetForSpecificWarehouseCode(this.warehouseRec.PaCode);
      
      Executor executor = new Executor(report, this.database.Environment, this.database.PresetCriteria, this);
      ReportOutputInfo output = executor.SelectOutput(true, null, null);
      if (output == null)
        return;

      executor.Zoom += new ExecutorZoomHandler(EmLogic.ZoomRecord);
      executor.Execute(criteria, output);
    }

    private void showYpoloipa()
    {
      if (this.state == ModelFormState.Inserting)
        return;

      ItemsYpoloipaReport report = new ItemsYpoloipaReport(this.database);
      ItemsYpoloipaReport.Criteria criteria = report.CreateCriteria() as ItemsYpoloipaReport.Criteria;
      criteria.SetForSpecificWarehouseCode(this.warehouseRec.PaCode, ItemCostingMethod.Last);

      Executor executor = new Executor(report, this.database.Environment, this.database.PresetCriteria, this);
      ReportOutputInfo output = executor.SelectOutput(true, null, null);
      if (output == null)
        return;

      executor.Zoom += new ExecutorZoomHandler(EmLogic.ZoomRecord);
      executor.Execute(criteria, output);
    }

    private void showIsozyg(bool periodic)
    {
      if (this.state == ModelFormState.Inserting)
        return;

      ItemsIsozygioReport report = new ItemsIsozygioReport(periodic, this.database);
      ItemsIsozygioReport.Criteria criteria = report.CreateCriteria() as ItemsIsozygioReport.Criteria;
      // Month - 1 gives the current month's zero-based index, e.g. 0 in January, 5 in June.
      criteria.SetForSpecificWarehouseCode(this.warehouseRec.PaCode, DateTime.Today.Month - 1, ItemCostingMethod.Last);

      Executor executor = new Executor(report, this.database.Environment, this.database.PresetCriteria, this);
      ReportOutputInfo output = executor.SelectOutput(true, null, null);
      if (output == null)
        return;

      executor.Zoom += new ExecutorZoomHandler(EmLogic.ZoomRecord);
      executor.Execute(criteria, output);
    }

    private void showKartella()
    {
      if (this.state == ModelFormState.Inserting)
        return;

      ItemsKartellesReport report = new ItemsKartellesReport(this.database);
      ItemsKartellesReport.Criteria criteria = report.CreateCriteria() as ItemsKartellesReport.Criteria;
      // Unlike the other reports, this one is scoped by company id and the database Year as well
      // as the warehouse code.
      criteria.SetForSpecificWarehouse(this.warehouseRec.PaCode, this.database.Company.Id, this.database.Year);

      Executor executor = new Executor(report, this.database.Environment, this.database.PresetCriteria, this);
      ReportOutputInfo output = executor.SelectOutput(true, null, null);
      if (output == null)
        return;

      executor.Zoom += new ExecutorZoomHandler(EmLogic.ZoomRecord);
      executor.Execute(criteria, output);
    }

    protected override void onClearRec()
    {
      this.warehouseRec.Clear();
      this.warehouseRec.PinCode = "XVR";
    }

    protected override void onLoadRec(PrimaryKey idValues)
    {
      this.warehouseRec.LoadRec(idValues);
    }

    protected override void onInsertRec()
    {
      // Repeats the license limit from onMenuSelected, but throws instead of returning to the
      // menu, so an insert that reaches this point is still refused.
      if (!this.database.Environment.License.Special_ManyWarehouses
        && this.database.Artabl.Warehouses.Count() >= 1)
      {
        throw new Exception("Η Άδεια Χρήσης επιτρέπει μέχρι έναν αποθηκευτικό χώρο");
      }

      // The insert runs in a transaction on the record's own table driver; any exception rolls it
      // back and is then thrown again to the caller.
      this.warehouseRec.Table.Database.Driver.BeginTransaction();
      try
      {
        this.warehouseRec.Insert();
        this.warehouseRec.Table.Database.Driver.CommitTransaction();
      }
      catch (Exception e)
      {
        this.warehouseRec.Table.Database.Driver.RollbackTransaction();
        throw e;
      }
    }

    protected override void onUpdateRec()
    {
      // Same commit-or-rollback pattern as onInsertRec, here on the database driver.
      this.database.Driver.BeginTransaction();
      try
      {
        this.warehouseRec.Update();
        this.database.Driver.CommitTransaction();
      }
      catch (Exception e)
      {
        this.database.Driver.RollbackTransaction();
        throw e;
      }
    }

    protected override void onDeleteRec()
    {
      // Refuses deletion while exactly one warehouse exists, so this path never removes the last
      // one; the check runs before the transaction starts.
      if (this.database.Artabl.Warehouses.Count() == 1)
      {
        throw new Exception("Δεν μπορεί να διαγραφεί ο τελευταίος αποθηκευτικός χώρος");
      }

      this.database.Driver.BeginTransaction();
      try
      {
        this.warehouseRec.Delete();
        this.database.Driver.CommitTransaction();
      }
      catch (Exception e)
      {
        this.database.Driver.RollbackTransaction();
        throw e;
      }
    }

    protected override void onDrawScreen()
    {
      this.SetSize(12, 100);

      this.Say(1, 1, "Κωδικός");
      this.Say(2, 1, "Τίτλος");
      this.Line(3, 1, 100);
      this.Say(4, 1, "Διεύθυνση 1");
      this.Say(5, 1, "Διεύθυνση 2");
      this.Say(6, 1, "Περιοχή");
      this.Say(7, 1, "Πόλη");
      this.Say(8, 1, "Τ.Κ.");
      this.Line(9, 1, 100);
      this.Say(10, 1, "Τηλέφωνο 1");
      this.Say(11, 1, "Τηλέφωνο 2");
      this.Say(12, 1, "Υπεύθυνος");
    }

    protected override void onDoRecordGets(ModelFormState state)
    {
      // PA_CODE is editable only in Inserting state, matching validateCode; the other Gets pass no
      // validator, and their positions and widths match onDoRecordShows.
      this.Get(1, 13, 4, "PA_CODE", validateCode).AllowEdit = this.state == ModelFormState.Inserting;
      this.PopupMenuButton(1, 20, 12, "Επιλογές");
      this.Get(2, 13, 30, "PA_DESCR", validateDescrip);
      this.Get(4, 13, 30, "PA_PAR01", -1, System.Windows.Forms.HorizontalAlignment.Left, null);
      this.Get(5, 13, 30, "PA_PAR02", -1, System.Windows.Forms.HorizontalAlignment.Left, null);
      this.Get(6, 13, 20, "PA_PAR03", -1, System.Windows.Forms.HorizontalAlignment.Left, null);
      this.Get(7, 13, 20, "PA_PAR04", -1, System.Windows.Forms.HorizontalAlignment.Left, null);
      this.Get(8, 13, 6, "PA_PAR05", -1, System.Windows.Forms.HorizontalAlignment.Left, null);
      this.Get(10, 13, 20, "PA_PAR08", -1, System.Windows.Forms.HorizontalAlignment.Left, null);
      this.Get(11, 13, 20, "PA_PAR09", -1, System.Windows.Forms.HorizontalAlignment.Left, null);
      this.Get(12, 13, 30, "PA_PAR10", -1, System.Windows.Forms.HorizontalAlignment.Left, null);
    }

    protected override void onDoRecordShows()
    {
      this.Show(1, 13, 4, "PA_CODE");
      this.PopupMenuButton(1, 20, 12, "Επιλογές");
      this.Show(2, 13, 30, "PA_DESCR");
      this.Show(4, 13, 30, "PA_PAR01");
      this.Show(5, 13, 30, "PA_PAR02");
      this.Show(6, 13, 20, "PA_PAR03");
      this.Show(7, 13, 20, "PA_PAR04");
      this.Show(8, 13, 6, "PA_PAR05");
      this.Show(10, 13, 20, "PA_PAR08");
      this.Show(11, 13, 20, "PA_PAR09");
      this.Show(12, 13, 30, "PA_PAR10");
    }
  }
}

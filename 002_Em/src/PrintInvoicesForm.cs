/*
 * Lets the user gather transaction records of one domain into a grid and print them in one pass,
 * marking each printed record as printed. The constructor builds a FormModel that uses the domain
 * to pick the caption, table, selection criteria and grid columns, and the grid shows the model's
 * RecordsList. When the form is first shown, and again from the menu or Ctrl+I, a criteria dialog
 * loads matching records and appends them to that list. Printing, from the menu, Ctrl+P or commit,
 * walks the list on a background worker behind a progress dialog. It skips records already printed
 * unless the AlreadyPrinted check box is set.
 */
using EvriRio;
using EvriRio.DataBinding;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Em
{
  #region Class PrintInvoicesForm

  /// <summary>
  /// From here the user can print a bunch of invoices 
  /// </summary>
  internal class PrintInvoicesForm : QuarofenForm
  {
    private EmDatabase           database;
    private TransactionDomain    domain;
    private FormModel            formModel;
    private QuarofenGrid            grid;

    #region Constructor

    public PrintInvoicesForm(EmDatabase database, TransactionDomain domain)
    {
      this.database = database;
      this.domain = domain;
      this.formModel = new FormModel(database, domain);
      this.init();
    }

    private void init()
    {
      // Frame
      this.SetSize(25, 90);
      this.Text = this.formModel.Caption + " - Μαζική εκτύπωση";
      // First row
      this.CheckBox(1, 1, "AlreadyPrinted", "Εκτύπωση παραστατικών που έχουν ήδη εκτυπωθεί");
      this.PopupMenuButton(1, 72, 19, "Επιλογές");
      // Second row
      this.Line(2, 1, 90);
      // Grid
      this.grid = this.Grid(3, 1, 23, 90, "RecordsList", this.formModel.Columns, this.formModel.Table);
      // Each column's Validate event runs columnValidate, so a value typed into any cell is
      // searched in the domain's table before it is accepted.
      foreach ( QuarofenGridColumn col in this.grid.Columns )
      {
        col.Validate += columnValidate;
      }
      // Bind
      this.Bind(this.formModel);
    }
    #endregion

    #region Overridden methods

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
      this.grid.Focus();
      // Focus goes to the grid first, then the criteria dialog opens at once, so the grid is
      // filled as the form appears. Cancelling the dialog leaves the list empty.
      this.massImportOfRecords();
    }
    #endregion

    #region Column validation

    private bool columnValidate(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      // The typed text is resolved against the table for the edited attribute, and a null key
      // rejects the edit.
      PrimaryKey pk = SearchStrategy.SearchingFor(this.formModel.Table, sender.AttributeName, text, ownerForm);
      if ( pk == null )
      {
        return false;
      }
      if ( boundObj is Record )
      {
        ( (Record)boundObj ).LoadRec(pk);
        text = Cv.ToString(( (Record)boundObj )[sender.AttributeName]);
      }
      return true;
    }
    #endregion

    #region KeyBoard

    protected override void getPopupMenuItems(Menu.MenuItemCollection items)
    {
      // The text after the tab only labels the shortcut; the keys themselves are caught in
      // ProcessCmdKey. This form's items come first, then the base items.
      items.Add(new MenuItem("Μαζική εισαγωγή εγγραφών\tCtrl+I",
        ( s, o ) => { this.massImportOfRecords(); }));
      items.Add(new MenuItem("Καθαρισμός όλων",
        ( s, o ) => { this.clearRecords(); }));
      items.Add("-");
      items.Add(new MenuItem("Εμφάνιση εγγραφής\tF7",
        ( s, o ) => { this.zoomRecord(); }));
      items.Add("-");
      items.Add(new MenuItem("Εκτύπωση εγγραφών\tCtrl+P",
        ( s, o ) => { this.printVisibleRecords(); }));
      base.getPopupMenuItems(items);
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // Returning true marks the key as handled. Every other key falls through to the base
      // handling.
      if ( keyData == ( Keys.I | Keys.Control ) )
      {
        this.massImportOfRecords();
        return true;
      }
      if ( keyData == ( Keys.P | Keys.Control ) )
      {
        this.printVisibleRecords();
        return true;
      }
      if ( keyData == Keys.F7 )
      {
        this.zoomRecord();
        return true;
      }
      return base.ProcessCmdKey(ref msg, keyData);
    }
    #endregion

    #region Mass operations

    private void massImportOfRecords()
    {
      // The dialog edits the model's own Criteria object, so the filter and order read below are
      // the ones just confirmed. Any result other than OK leaves the list untouched.
      CriteriaForm criteriaForm = new CriteriaForm(this.formModel.Criteria, this.database.PresetCriteria);
      if ( criteriaForm.ShowDialog(this) != DialogResult.OK )
      {
        return;
      }
      List<Record> tmp = new List<Record>();
      // Matches load into a temporary list and are then appended to RecordsList, which keeps the
      // records already listed. Nothing checks whether a loaded record is already present.
      this.formModel.Table.LoadMany(this.formModel.Criteria.GetSqlFilter(), this.formModel.Criteria.GetSqlOrder(), null, tmp, 0);
      foreach ( Record r in tmp )
      {
        this.formModel.RecordsList.Add(r);
      }
    }

    private void clearRecords()
    {
      this.grid.CurrentRowNo = 0;
      this.formModel.RecordsList.Clear();
    }

    private void zoomRecord()
    {
      // A current row outside 0 to Count-1, as with an empty list, does nothing.
      if ( this.grid.CurrentRowNo < 0 || this.grid.CurrentRowNo >= this.formModel.RecordsList.Count )
      {
        return;
      }
      EmLogic.ZoomRecord(this.formModel.RecordsList[this.grid.CurrentRowNo], this.database.Environment, this);
    }

    private void printVisibleRecords()
    {
      // An empty list returns without asking. Otherwise the confirmation shows the full count,
      // which includes records that will be skipped as already printed.
      if ( this.formModel.RecordsList.Count == 0 )
      {
        return;
      }
      if ( !Quest.Confirm("Να εκτυπωθούν " + this.formModel.RecordsList.Count + " παραστατικά;", this) )
      {
        return;
      }
      try
      {
        // Quest.Progress runs printThemBackground with a BackgroundWorker as its sender. An
        // exception that comes back through this call is shown as a message and the form stays
        // open.
        Quest.Progress("Εκτύπωση παραστατικών...", printThemBackground, null, this);
      }
      catch ( Exception err )
      {
        Quest.Inform("Παρουσιάστηκε σφάλμα:\r\n" + err.Message, this);
      }
    }

    private void printThemBackground(object sender, DoWorkEventArgs args)
    {
      BackgroundWorker bw = (BackgroundWorker)sender;
      for ( int j = 0; j < this.formModel.RecordsList.Count; j++ )
      {
        // Cancellation is checked before each record, so records handled before it stay printed
        // and marked.
        if ( bw.CancellationPending ) { break; }

        // Progress is the integer percent of records reached before this one. With 8 records, j =
        // 3 reports 3*100/8 = 37, and the last record reports 87, not 100.
        bw.ReportProgress(j * 100 / this.formModel.RecordsList.Count);

        Record rec = this.formModel.RecordsList[j];
        // Only TransactionMasterRec can be printed. Any other record ends the loop with an
        // exception, after the records before it were already printed.
        if ( !( rec is TransactionMasterRec ) )
        {
          throw new Exception("Σφάλμα στην εφαρμογή, η εκτύπωση εγγραφών τύπου " + rec.GetType().ToString() + " δεν υποστρίζεται");
        }
        TransactionMasterRec txnRec = (TransactionMasterRec)rec;
        // With AlreadyPrinted off, records whose IsPrinted is true are skipped; with it on, every
        // record prints again. Each record is marked right after Print, so a later run without the
        // check box skips it.
        if ( this.formModel.AlreadyPrinted || !txnRec.IsPrinted() )
        {
          txnRec.Print(true);
          txnRec.MarkAsPrinted();
        }
      }
    }
    #endregion

    #region Close & Commit

    protected override void onEscape()
    {
      // Leaving with an empty list needs no confirmation; with records listed, the user must
      // confirm.
      if ( this.formModel.RecordsList.Count > 0
        && !Quest.Confirm("Εξοδος - Είστε σίγουροι;", this) )
      {
        return;
      }
      this.Close();
    }

    protected override void onCommit()
    {
      // Commit prints and then closes whether or not printing ran, so declining the confirmation
      // still closes the form.
      this.printVisibleRecords();
      this.Close();
    }
    #endregion

    #region FormModel

    /// <summary>
    /// Holds the per-domain settings chosen once in init, plus the state bound to the form. Setting
    /// AlreadyPrinted raises a change notice for the check box. RecordsList is the BindableList
    /// that the grid uses under the name "RecordsList".
    /// </summary>
    private class FormModel : BindableBase
    {
      private EmDatabase database;
      private TransactionDomain domain;
      private BaseCriteria criteria;
      private Table table;
      private string printFormsPrefix;
      private bool alreadyPrinted = false;
      private string caption = string.Empty;
      private BindableList<Record> recordsList = new BindableList<Record>();
      private QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();

      public FormModel(EmDatabase database, TransactionDomain domain)
      {
        this.database = database;
        this.domain = domain;
        init();
      }

      #region Properties

      public string Caption
      {
        get { return this.caption; }
      }

      public BaseCriteria Criteria
      {
        get { return this.criteria; }
      }

      public Table Table
      {
        get { return this.table; }
      }

      public string PrintFormsPrefix
      {
        get { return this.printFormsPrefix; }
      }

      public bool AlreadyPrinted
      {
        get { return this.alreadyPrinted; }
        set { this.alreadyPrinted = value; onPropertyChanged("AlreadyPrinted"); }
      }

      public IList<Record> RecordsList
      {
        get { return this.recordsList; }
      }
      
      public QuarofenGridColumnCollection Columns
      {
        get { return this.columns; }
      }
      #endregion

      #region Initialization

      private void init()
      {
        // The criteria get a name built from the domain's ToString, e.g. printTransactionsSales
        // for the Sales domain.
        string theTransactionName = "printTransactions" + this.domain.ToString();
        // Each branch sets the caption, criteria, table, prefix and columns, then returns; a
        // domain with no branch reaches the throw at the end. Invoice-style domains get code,
        // series, number and date columns, and cash-style ones get CASHCODE, SEIRA, NUMBER and
        // CASHDATE. Sales and Incomes add customer columns, while Purchases and Payments add
        // vendor columns. For example, Payments ends with six columns: four cash and two vendor.
        if ( this.domain == TransactionDomain.Sales )
        {
          this.caption = "Παραστατικά Πωλήσεων";
          this.criteria = new BaseCriteriaTransactions(this.database, this.domain, this.caption, theTransactionName);
          this.table = this.database.Sales;
          this.printFormsPrefix = "PVL";
          this.addInvoiceColumns();
          this.addCustColumns();
          return;
        }
        if ( this.domain == TransactionDomain.Purchases )
        {
          this.caption = "Παραστατικά Αγορών";
          this.criteria = new BaseCriteriaTransactions(this.database, this.domain, this.caption, theTransactionName);
          this.table = this.database.Purchases;
          this.printFormsPrefix = "AGR";
          this.addInvoiceColumns();
          this.addVendColumns();
          return;
        }
        if ( this.domain == TransactionDomain.Incomes )
        {
          this.caption = "Παραστατικά Εισπράξεων";
          this.criteria = new BaseCriteriaTransactions(this.database, this.domain, this.caption, theTransactionName);
          this.table = this.database.Incomes;
          this.printFormsPrefix = "EIS";
          this.addCashColumns();
          this.addCustColumns();
          return;
        }
        if ( this.domain == TransactionDomain.Payments )
        {
          this.caption = "Παραστατικά Πληρωμών";
          this.criteria = new BaseCriteriaTransactions(this.database, this.domain, this.caption, theTransactionName);
          this.table = this.database.Payments;
          this.printFormsPrefix = "PLR";
          this.addCashColumns();
          this.addVendColumns();
          return;
        }
        if ( this.domain == TransactionDomain.Paragogi )
        {
          this.caption = "Παραστατικά Παραγωγής";
          this.criteria = new BaseCriteriaTransactions(this.database, this.domain, this.caption, theTransactionName);
          this.table = this.database.Paragogi;
          this.printFormsPrefix = "PAR";
          this.addInvoiceColumns();
          return;
        }
        if ( this.domain == TransactionDomain.Diakinisi )
        {
          this.caption = "Παραστατικά Διακίνησης";
          this.criteria = new BaseCriteriaTransactions(this.database, this.domain, this.caption, theTransactionName);
          this.table = this.database.Diakinisi;
          this.printFormsPrefix = "DIA";
          this.addInvoiceColumns();
          return;
        }
        if ( this.domain == TransactionDomain.Corrections )
        {
          this.caption = "Παραστατικά Διορθώσεων";
          this.criteria = new BaseCriteriaTransactions(this.database, this.domain, this.caption, theTransactionName);
          this.table = this.database.Corrections;
          this.printFormsPrefix = "COR";
          this.addInvoiceColumns();
          return;
        }
        if ( this.domain == TransactionDomain.AxiogrTransactions )
        {
          this.caption = "Παραστατικά Κινήσεων Αξιογράφων";
          this.criteria = new BaseCriteriaTransactions(this.database, this.domain, this.caption, theTransactionName);
          this.table = this.database.AxiogrTxns;
          this.printFormsPrefix = "ATT";
          this.addInvoiceColumns();
          return;
        }
        if ( this.domain == TransactionDomain.EconomicTransactions )
        {
          this.caption = "Παραστατικά Οικονομιμών Κινήσεων";
          this.criteria = new BaseCriteriaTransactions(this.database, this.domain, this.caption, theTransactionName);
          this.table = this.database.EcoTxns;
          this.printFormsPrefix = "ECO";
          this.addCashColumns();
          return;
        }
        if ( this.domain == TransactionDomain.WorkNotes )
        {
          this.caption = "Δελτία εργασίας";
          this.criteria = new BaseCriteriaTransactions(this.database, this.domain, this.caption, theTransactionName);
          this.table = this.database.WorkNotes;
          this.printFormsPrefix = "WNT";
          this.addInvoiceColumns();
          return;
        }
        throw new Exception("Unknown domain");
      }

      /// <summary>
      /// Column names are attribute names of the domain's records, and columnValidate searches the
      /// table on the name of the edited column.
      /// </summary>
      private void addInvoiceColumns()
      {
        this.columns.Add(new QuarofenGridColumn("INVCODE", "Κωδ.", 5, -1, HorizontalAlignment.Left, null));
        this.columns.Add(new QuarofenGridColumn("SEIRA", "Σειρά", 5, 0, HorizontalAlignment.Right, null));
        this.columns.Add(new QuarofenGridColumn("INVNO", "Αριθμός", 8, 0, HorizontalAlignment.Right, null));
        this.columns.Add(new QuarofenGridColumn("INVDTE", "Ημ/νία", 10, -1, HorizontalAlignment.Left, null));
      }

      private void addCashColumns()
      {
        this.columns.Add(new QuarofenGridColumn("CASHCODE", "Κωδ.", 5, -1, HorizontalAlignment.Left, null));
        this.columns.Add(new QuarofenGridColumn("SEIRA", "Σειρά", 5, 0, HorizontalAlignment.Right, null));
        this.columns.Add(new QuarofenGridColumn("NUMBER", "Αριθμός", 8, 0, HorizontalAlignment.Right, null));
        this.columns.Add(new QuarofenGridColumn("CASHDATE", "Ημ/νία", 10, -1, HorizontalAlignment.Left, null));
      }

      private void addCustColumns()
      {
        this.columns.Add(new QuarofenGridColumn("CUSTNO", "Πελάτης", 10, -1, HorizontalAlignment.Left, null));
        this.columns.Add(new QuarofenGridColumn("COMPANY", "Επωνυμία", 30, -1, HorizontalAlignment.Left, null));
      }

      private void addVendColumns()
      {
        this.columns.Add(new QuarofenGridColumn("VENDNO", "Προμηθευτής", 10, -1, HorizontalAlignment.Left, null));
        this.columns.Add(new QuarofenGridColumn("COMPANY", "Επωνυμία", 30, -1, HorizontalAlignment.Left, null));
      }

      private void addAccountColumns()
      {
        this.columns.Add(new QuarofenGridColumn("ACNTNO", "Λογαριασμός", 10, -1, HorizontalAlignment.Left, null));
        this.columns.Add(new QuarofenGridColumn("COMPANY", "Επωνυμία", 30, -1, HorizontalAlignment.Left, null));
      }
      #endregion
    }
    #endregion
  }
  #endregion
}

/*
 * Collects records of one data domain into a grid and prints them as labels through a chosen print
 * form. The nested FormModel holds everything that depends on the domain: caption, import
 * criteria, source table, print form prefix and grid columns. The form binds its fields and grid
 * to that model. As soon as the form is shown it runs a mass import: a criteria dialog, then
 * records loaded into RecordsList, either straight from the domain table or item by item for lots,
 * serials and dimensions. Printing checks the list, the form code and the printer, builds one
 * macro set per record and passes them with the first-label and repetition settings to an
 * Executor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports.Criteria;
using EvriRio.DataBinding;
using EvriRio.PrintForms;
using EvriRio.Gsis;

namespace Em
  {
  ///***************************************************************
  /// <summary>Eμφανίζει και εκτυπώνει ετικέττες</summary>
  ///***************************************************************
  internal class PrintLabelsForm : QuarofenForm
    {
    private EmDatabase database;
    private LabelsDomain domain;
    private FormModel formModel;
    /// <summary>
    /// Kept so that OnShown, clearRecords and zoomRecord can reach the grid's focus and current
    /// row.
    /// </summary>
    private QuarofenGrid grid;

    ///***************************************************************
    /// <summary>Παραγωγέας</summary>
    ///***************************************************************
    public PrintLabelsForm(EmDatabase database, LabelsDomain domain)
      {
      this.database = database;
      this.domain = domain;
      // The model must exist before init runs, because init reads its Caption, Columns and Table.
      formModel = new FormModel(database, domain);
      init();
      }

    ///***************************************************************
    /// <summary>Δημιουργο φόρμας</summary>
    ///***************************************************************
    private void init()
      {
      SetSize(25, 90);
      Text = formModel.Caption;
      Say(1, 1, "Φόρμα εκτύπωσης");
      Say(2, 1, "Πρώτη ετικέττα");
      Say(3, 1, "Πλήθος επαναλήψεων");
      // Typing a code runs validatePrintFormCode, which also fills PrintFormDescrip shown next to
      // it.
      Get(1, 20, 4, "PrintFormCode", validatePrintFormCode);
      Show(1, 26, 30, "PrintFormDescrip");
      Get(2, 20, 4, "FirstLabel", 0);
      Get(3, 20, 4, "LabelRepetitions", 0);
      PopupMenuButton(1, 72, 19, "Επιλογές");
      Line(4, 1, 90);
      // The grid is bound to the model's RecordsList property, and its columns come from the
      // domain branch in FormModel.init.
      grid = Grid(5, 1, 21, 90, "RecordsList", formModel.Columns, formModel.Table);
      // Every column gets the same validator, so a value typed into any cell is looked up in the
      // domain table by that column's attribute.
      for(int i = 0; i < grid.Columns.Count; i++)
        {
        grid.Columns[i].Validate += columnValidate;
        }
      // Bind is called after all controls and the grid are declared.
      Bind(formModel);
      }

    ///***************************************************************
    /// <summary>Το παράθυρο εμφανίστηκε στο χρήστη</summary>
    ///***************************************************************
    protected override void OnShown(EventArgs e)
      {
      base.OnShown(e);
      // The import dialog opens right after the form appears. Cancelling it leaves an empty grid.
      grid.Focus();
      massImportOfRecords();
      }

    ///***************************************************************
    /// <summary>Επιλεγεί ο kωδικός φόρμας εκτύπωσης</summary>
    ///***************************************************************
    private bool validatePrintFormCode(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
      {
      // Blank input is accepted without a lookup. printVisibleRecords checks for an empty code
      // separately.
      if(text.Length == 0)
        {
        return true;
        }
      // The search is limited to print label definitions whose PREFIX equals this domain's prefix,
      // for example "ITM" for items, with the value formatted by the database driver. A null key
      // means nothing was chosen, and validation fails.
      PrimaryKey key = SearchStrategy.SearchingFor(database.Environment.RootTables.PrintLabels, "CODE", text, "PREFIX=" + database.Driver.FormatString(formModel.PrintFormsPrefix), ownerForm);
      if(key == null)
        {
        return false;
        }
      // The definition's code and title are written into the bound model. The text is replaced
      // with the stored code, so the box shows the code as it is saved.
      var printFormDef = (PrintLabelRec)database.Environment.RootTables.PrintLabels.LoadRec(key);
      if(printFormDef != null)
        {
        ((FormModel)boundObj).PrintFormCode = printFormDef.Code;
        ((FormModel)boundObj).PrintFormDescrip = printFormDef.Title;
        text = printFormDef.Code;
        }
      return true;
      }

    /// <summary>
    /// Searches the domain table by the column's attribute name. If the bound row is a Record, it
    /// is reloaded from the found key and the cell shows the stored value. Returns false when no
    /// key is found.
    /// </summary>
    private bool columnValidate(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
      {
      PrimaryKey key = SearchStrategy.SearchingFor(formModel.Table, sender.AttributeName, text, ownerForm);
      if(null == key)
        {
        return false;
        }
      if(boundObj is Record)
        {
        ((Record)boundObj).LoadRec(key);
        text = Cv.ToString(((Record)boundObj)[sender.AttributeName]);
        }
      return true;
      }

    ///***************************************************************
    /// <summary>Λίστα με επιλογές</summary>
    ///***************************************************************
    protected override void getPopupMenuItems(Menu.MenuItemCollection items)
      {
      // The shortcut text after the tab matches the keys handled in ProcessCmdKey.
      items.Add(new MenuItem("Μαζική εισαγωγή εγγραφών\tCtrl+I", ((s, o) => { massImportOfRecords(); } )));
      items.Add(new MenuItem("Καθαρισμός όλων", ((s, o) => { clearRecords(); })));
      items.Add("-");
      items.Add(new MenuItem("Εμφάνιση εγγραφής\tF7", ((s, o) => { zoomRecord(); })));
      items.Add("-");
      items.Add(new MenuItem("Εκτύπωση εγγραφών\tCtrl+P", ((s, o) => { printVisibleRecords(); })));
      // The base class items are appended after this form's own items.
      base.getPopupMenuItems(items);
      }

    /// <summary>
    /// Ctrl+I, Ctrl+P and F7 are handled before the focused control sees them. Returning true stops
    /// any further processing of the key.
    /// </summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
      {
      if(keyData == (Keys.Control | Keys.I))
        {
        massImportOfRecords();
        return true;
        }
      if(keyData == (Keys.Control | Keys.P))
        {
        printVisibleRecords();
        return true;
        }
      if(keyData == Keys.F7)
        {
        zoomRecord();
        return true;
        }
      return base.ProcessCmdKey(ref msg, keyData);
      }

    ///***************************************************************
    /// <summary>Εισαγωγή εγγραφών</summary>
    ///***************************************************************
    private void massImportOfRecords()
      {
      // The same criteria instance from the model is passed on every import.
      BaseCriteria criteria = formModel.Criteria;
      CriteriaForm criteriaForm = new CriteriaForm(criteria, database.PresetCriteria);
      // Anything other than OK leaves the list unchanged.
      if(criteriaForm.ShowDialog(this) != DialogResult.OK)
        {
        return;
        }
      // Imported rows are appended to RecordsList and existing rows are kept, so a second import
      // with the same criteria adds those rows again.
      List<Record> importedRecs = new List<Record>();
      // For lots, serials and dimensions, the criteria filter first selects item identities from
      // Items. Then, for each item code, the detail rows are loaded with a filter and order built
      // from that code.
      if(criteria is BaseCriteriaItemLots)
        {
        BaseCriteriaItemLots itemLotsCriteria = (BaseCriteriaItemLots)criteria;
        // The criteria's SQL filter and order are applied to the Items table here, not to
        // formModel.Table.
        var lotItems = database.Items.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
        foreach(var key in lotItems)
          {
          string itemCode = Cv.ToString(key["ITEM"]);
          // Cleared before each LoadMany, so rows of the previous item are not added a second
          // time.
          importedRecs.Clear();
          formModel.Table.LoadMany(itemLotsCriteria.GetItemLotsFilter(itemCode), itemLotsCriteria.GetItemLotsOrder(), null, importedRecs, 0);
          foreach(var rec in importedRecs)
            {
            formModel.RecordsList.Add(rec);
            }
          }
        }
      else if(criteria is BaseCriteriaItemSerials)
        {
        BaseCriteriaItemSerials itemSerialsCriteria = (BaseCriteriaItemSerials)criteria;
        var serialItems = database.Items.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
        foreach(var key in serialItems)
          {
          string itemCode = Cv.ToString(key["ITEM"]);
          importedRecs.Clear();
          formModel.Table.LoadMany(itemSerialsCriteria.GetSerialNumsFilter(itemCode), itemSerialsCriteria.GetSerialNumsOrder(), null, importedRecs, 0);
          foreach(var rec in importedRecs)
            {
            formModel.RecordsList.Add(rec);
            }
          }
        }
      else if(criteria is BaseCriteriaItemDimensions)
        {
        BaseCriteriaItemDimensions itemDimensionsCriteria = (BaseCriteriaItemDimensions)criteria;
        var dimItems = database.Items.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
        foreach(var key in dimItems)
          {
          string itemCode = Cv.ToString(key["ITEM"]);
          importedRecs.Clear();
          formModel.Table.LoadMany(itemDimensionsCriteria.GetDimensionsFilter(itemCode), itemDimensionsCriteria.GetDimensionsOrder(), null, importedRecs, 0);
          foreach(var rec in importedRecs)
            {
            formModel.RecordsList.Add(rec);
            }
          }
        }
      else
        {
        // Items, customers and vendors load directly from the domain table with the criteria's
        // filter and order.
        formModel.Table.LoadMany(formModel.Criteria.GetSqlFilter(), formModel.Criteria.GetSqlOrder(), null, importedRecs, 0);
        foreach(var rec in importedRecs)
          {
          formModel.RecordsList.Add(rec);
          }
        }
      }

    private void clearRecords()
      {
      // The current row is reset before the list is emptied.
      grid.CurrentRowNo = 0;
      formModel.RecordsList.Clear();
      }

    private void zoomRecord()
      {
      // Guards against an empty list or a current row outside the list.
      if(grid.CurrentRowNo < 0 || grid.CurrentRowNo >= formModel.RecordsList.Count)
        {
        return;
        }
      EmLogic.ZoomRecord(formModel.RecordsList[grid.CurrentRowNo], database.Environment, this);
      }

    ///***************************************************************
    /// <summary>Εκτύπωση ετικεττών</summary>
    ///***************************************************************
    private void printVisibleRecords()
      {
      // An empty list returns silently, without a message.
      if(formModel.RecordsList.Count == 0)
        {
        return;
        }
      if(formModel.PrintFormCode.Length == 0)
        {
        Quest.Inform("Πρέπει να επιλέξετε φόρμα εκτύπωσης", this);
        return;
        }
      if(!Quest.Confirm("Να εκτυπωθούν " + formModel.RecordsList.Count + " εγγραφές;", this))
        {
        return;
        }
      // The print form definition is loaded again by prefix and code. If it is not found, the user
      // is told and the whole form closes.
      if(database.Environment.RootTables.PrintLabels.LoadRec(formModel.PrintFormsPrefix, formModel.PrintFormCode) == null)
        {
        Quest.Inform("Η φόρμα εκτύπωσης ετικεττών δεν βρέθηκε", this);
        this.Close();
        return;
        }
      // The Windows default printer is offered first. A null or empty result means no printer was
      // chosen.
      string printerName = PrinterManager.GetWindowsDefaultPrinter();
      printerName = PrinterManager.LetUserSelectPrinter(this, printerName, "Επιλογή εκτυπωτή");
      if(printerName == null || printerName.Length == 0)
        {
        return;
        }
      List<PrintFormMacros> printMacros = new List<PrintFormMacros>();
      foreach(var rec in formModel.RecordsList)
        {
        PrintFormMacros macros = new PrintFormMacros();
        // One macro set is built per record, in list order, from the domain table and that record.
        // The remaining arguments are null or default.
        EmPrintFormMacros.GeneratePrintFormMacros(macros, formModel.Table, rec, null, null, default(TaxMachineType));
        printMacros.Add(macros);
        }
      var companyData = database.CompanySettings.GetCompanyData();
      var printParams = new ExecutorParams(database.Environment.RootTables);
      // The user enters FirstLabel counting from 1, and the executor receives it counting from 0,
      // so an entry of 1 becomes 0.
      printParams.FirstLabel = formModel.FirstLabel - 1;
      // LabelRepetitions is passed as the number of labels printed for each record.
      printParams.LabelsPerRecord = formModel.LabelRepetitions;
      printParams.PrinterName = printerName;
      printParams.PrintFormDomain = formModel.PrintFormsPrefix;
      printParams.PrintFormCode = formModel.PrintFormCode;
      printParams.JobCaption = "Ετικέττες";
      Executor executor = new Executor();
      executor.PrintAsLabels(printParams, companyData, printMacros);
      }

    ///***************************************************************
    /// <summary>Ακυρώθηκε η φορμα</summary>
    ///***************************************************************
    protected override void onEscape()
      {
      // Confirmation is asked only when rows have been loaded. With an empty list the form closes
      // at once.
      if(formModel.RecordsList.Count > 0 && !Quest.Confirm("Εξοδος - Είστε σίγουροι;", this))
        {
        return;
        }
      this.Close();
      }

    ///***************************************************************
    /// <summary>Εκτύπωση ετικεττών: ενέργεια που εξομοιώνει το πάτημα του ΟΚ στις φόρμες καταχώρησης</summary>
    ///***************************************************************
    protected override void onCommit()
      {
      // The form closes after this call even when printVisibleRecords returned early, for example
      // on an empty list or a declined confirmation.
      printVisibleRecords();
      this.Close();
      }

    /// <summary>
    /// Holds the state the form binds to. The setters raise change notifications named after the
    /// properties the form's fields are bound to.
    /// </summary>
    private class FormModel : BindableBase
      {
      private EmDatabase database;
      private LabelsDomain domain;

      //κριτήρια εισαγωγής εγγραφών
      private BaseCriteria criteria;
      
      //πίνακας εγγραφών
      private Table table;

      //πρόθεμα φορμών εκτύπωσης ετικεττών
      private string printFormsPrefix;
      /// <summary>
      /// FirstLabel and LabelRepetitions start at 1, so by default printing starts at the first
      /// label with one label per record.
      /// </summary>
      private string caption = string.Empty;
      private string printFormCode = string.Empty;
      private string printFormDescrip = string.Empty;
      private int firstLabel = 1;
      private int labelRepetitions = 1;

      //εγγραφές
      private BindableList<Record> recordsList = new BindableList<Record>();
      /// <summary>
      /// Filled once by init with the columns of the chosen domain.
      /// </summary>
      private QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();

      public FormModel(EmDatabase database, LabelsDomain domain)
        {
        this.database = database;
        this.domain = domain;
        init();
        }

      public string Caption
        {
        get { return caption; }
        }

      public BaseCriteria Criteria
        {
        get { return criteria; }
        }

      public Table Table
        {
        get { return table; }
        }

      ///***************************************************************
      /// <summary>Πρόθεμα φορμών εκτύπωσης ετικεττών</summary>
      ///***************************************************************
      public string PrintFormsPrefix
        {
        get { return printFormsPrefix; }
        }

      public string PrintFormCode
        {
        get { return printFormCode; }
        set { printFormCode = value; onPropertyChanged("PrintFormCode"); }
        }

      public string PrintFormDescrip
        {
        get { return printFormDescrip; }
        set { printFormDescrip = value; onPropertyChanged("PrintFormDescrip"); }
        }

      ///***************************************************************
      /// <summary>Πρώτη ετικέττα που θα εκτυπωθεί</summary>
      ///***************************************************************
      public int FirstLabel
        {
        get
          {
          return firstLabel;
          }
        set
          {
          firstLabel = value;
          onPropertyChanged("FirstLabel");
          }
        }

      public int LabelRepetitions
        {
        get
          {
          return labelRepetitions;
          }
        set
          {
          labelRepetitions = value;
          onPropertyChanged("LabelRepetitions");
          }
        }

      public IList<Record> RecordsList
        {
        get { return recordsList; }
        }

      public QuarofenGridColumnCollection Columns
        {
        get { return columns; }
        }

      ///***************************************************************
      /// <summary>Ρύθμιση των σωστών αντικειμένων δεδομένων και των άλλων παραμέτρων</summary>
      ///***************************************************************
      private void init()
        {
        // The category is "labels" followed by the enum name, for example "labelsItems", and is
        // handed to the criteria object.
        string formsCategory = "labels" + domain.ToString();
        // Each branch sets the caption, criteria type, source table, print form prefix and grid
        // columns. The prefix must match the PREFIX column used by the print form lookup and the
        // final load.
        if(domain == LabelsDomain.Items)
          {
          caption = "Ετικέττες Ειδών Αποθήκης";
          criteria = new BaseCriteriaItems(database, caption, formsCategory);
          table = database.Items;
          printFormsPrefix = "ITM";
          columns.Add(new QuarofenGridColumn("ITEM", "Κωδικός", 18));
          columns.Add(new QuarofenGridColumn("DESCRIP", "Περιγραφή", 35));
          columns.Add(new QuarofenGridColumn("BARCODE", "Barcode", 18));
          }
        else if(domain == LabelsDomain.Customers)
          {
          caption = "Ετικέττες Πελατών";
          // The boolean argument is true here for customers and false in the vendors branch.
          criteria = new BaseCriteriaPersons(database, true, caption, formsCategory);
          table = database.Customers;
          printFormsPrefix = "CST";
          columns.Add(new QuarofenGridColumn("CUSTNO", "Κωδικός", 18));
          columns.Add(new QuarofenGridColumn("COMPANY", "Επωνυμία", 35));
          columns.Add(new QuarofenGridColumn("AFM", "ΑΦΜ", 18));
          }
        else if(domain == LabelsDomain.Vendors)
          {
          caption = "Ετικέττες Προμηθευτών";
          criteria = new BaseCriteriaPersons(database, false, caption, formsCategory);
          table = database.Vendors;
          printFormsPrefix = "VND";
          columns.Add(new QuarofenGridColumn("VENDNO", "Κωδικός", 18));
          columns.Add(new QuarofenGridColumn("COMPANY", "Επωνυμία", 35));
          columns.Add(new QuarofenGridColumn("AFM", "ΑΦΜ", 18));
          }
        else if(domain == LabelsDomain.ItemLots)
          {
          caption = "Ετικέττες Παρτίδων Αποθήκης";
          // The criteria type chosen here decides which path massImportOfRecords takes. Lots,
          // serials and dimensions use the per-item loading.
          criteria = new BaseCriteriaItemLots(database, caption, formsCategory);
          table = database.ItemLots;
          printFormsPrefix = "LOT";
          columns.Add(new QuarofenGridColumn("ITEM", "Κωδικός", 18));
          columns.Add(new QuarofenGridColumn("DESCRIP", "Περιγραφή", 35));
          columns.Add(new QuarofenGridColumn("LOT_ID", "Αρ. Παρτίδας", 18));
          }
        else if(domain == LabelsDomain.ItemsSerialNumbers)
          {
          caption = "Ετικέττες Σειριακών Αριθμών Αποθήκης";
          criteria = new BaseCriteriaItemSerials(database, caption, formsCategory);
          table = database.ItemSerialNums;
          printFormsPrefix = "SER";
          columns.Add(new QuarofenGridColumn("ITEM", "Κωδικός", 18));
          columns.Add(new QuarofenGridColumn("DESCRIP", "Περιγραφή", 35));
          columns.Add(new QuarofenGridColumn("SN", "Σειριακός Αριθμός", 18));
          }
        else if(domain == LabelsDomain.ItemsDimensions)
          {
          caption = "Ετικέττες Διαστάσεων Ειδών Αποθήκης";
          criteria = new BaseCriteriaItemDimensions(database, caption, formsCategory);
          table = database.ItemDimensions;
          printFormsPrefix = "DIM";
          columns.Add(new QuarofenGridColumn("ITEM", "Κωδικός", 18));
          // The dimension columns are only 4 wide, so the item code is the only wide column in
          // this domain.
          columns.Add(new QuarofenGridColumn("DIM_COLOR", "Χρώμα", 4));
          columns.Add(new QuarofenGridColumn("DIM_SIZE", "Μέγεθος", 4));
          columns.Add(new QuarofenGridColumn("DIM_3D", "Τρίτη διάσταση", 4));
          }
        else
          {
          // Any other domain value throws, which makes the FormModel constructor and the form
          // constructor fail.
          throw new Exception("Unknown domain");
          }
        }
      }
    }
  }

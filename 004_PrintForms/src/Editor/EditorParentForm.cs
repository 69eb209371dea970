/*
 * Hosts a print-form designer as an MDI parent window. On load it connects to a database, checks a
 * license and selects a user, then opens a blank laser form. Laser and text forms are separate
 * child windows reached through IEditorChild, and most menu commands just forward to the active
 * LaserChildForm when there is one. Open, Save and Delete use the domain picked in the toolbox
 * combo box to choose a prefix and either the forms table or the labels table. A docked toolbox
 * lists draggable insertables for that domain, and a properties panel switches between three
 * editors to follow the active child's selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;

using EvriRio;
using EvriRio.DAL;
using EvriRio.Strategies;
using EvriRio.PrintForms;
using EvriRio.PrintForms.Text;
using EvriRio.PrintForms.Laser;
using EvriRio.License;

namespace PrintForms.Editor
{
  public class EditorParentForm : Form
  {
    /// <summary>
    /// Its order matches the cmbDomain items one for one: initToolboxPanel adds one title per entry
    /// in this order. open, save, delete and the canvas relation editor all index this list with
    /// SelectedIndex, so reordering one without the other breaks them.
    /// </summary>
    private List<Domain> domains = new List<Domain>();

    /// <summary>
    /// Created in onStartup, which fills its connection, root tables, license and user one step at
    /// a time. The save dialog reads its root tables to choose the forms or labels table.
    /// </summary>
    private QuarofenEnvironment environment;

    /// <summary>
    /// Print job state shared by print() and doc_PrintPage. print resets the pagination to null and
    /// the page number to 0 before starting the job; the first PrintPage call then builds the
    /// pagination and caches the page count.
    /// </summary>
    private Pagination doc_pagination;
    private PrintForm doc_printForm;
    private int doc_pageNo;
    private int doc_pagesCount;

    /// <summary>
    /// The width each side panel had before hidePanel set it to zero, which showPanel restores.
    /// hidePanel overwrites it every time, so it must only run on a panel that is still showing;
    /// checkAutoHidePanel ensures this by testing Width &gt; 0.
    /// </summary>
    private int visibleToolboxWidth;
    private int visiblePropertiesWidth;

    /// <summary>
    /// Three editors hosted together in pnlPropertiesHost. updatePropertiesPanel shows at most one
    /// of them at a time, bound to the active laser child.
    /// </summary>
    private PropertiesOfForm printFormProperties;
    private PropertiesOfCanvases canvasProperties;
    private PropertiesOfElements elementProperties;

    private System.ComponentModel.IContainer components;
    private MainMenu mainMenu1;
    private MenuItem menuItem1;
    private MenuItem mnuFileNew;
    private MenuItem menuItem6;
    private MenuItem mnuFileOpen;
    private MenuItem mnuFileSave;
    private MenuItem menuItem7;
    private MenuItem mnuFileImport;
    private MenuItem mnuFileExport;
    private MenuItem menuItem10;
    private MenuItem mnuFilePrint;
    private MenuItem menuItem12;
    private MenuItem mnuFileExit;
    private MenuItem menuItem14;
    private MenuItem mnuEditCut;
    private MenuItem mnuEditCopy;
    private MenuItem mnuEditPaste;
    private MenuItem mnuEditDelete;
    private MenuItem menuItem22;
    private MenuItem mnuEditDuplicate;
    private MenuItem mnuEditUndo;
    private MenuItem mnuEditRedo;
    private MenuItem menuItem24;
    private MenuItem mnuEditBringFront;
    private MenuItem mnuEditSendBack;
    private MenuItem mnuEditSelectAll;
    private MenuItem mnuSelectPrev;
    private MenuItem menuItem17;
    private MenuItem mnuZoomIn;
    private MenuItem mnuZoomOut;
    private MenuItem mnuZoomReset;
    private MenuItem mnuZoomWidth;
    private MenuItem mnuZoomHeight;
    private MenuItem menuItem35;
    private MenuItem mnuShowGrid;
    private MenuItem mnuSnapToGrid;
    private Panel pnlToolbox;
    private Splitter splToolbox;
    private Panel pnlProperties;
    private Splitter splProperties;
    private MenuItem mnuViewToolbox;
    private MenuItem mnuViewProperties;
    private MenuItem menuItem40;
    private CheckBox chkToolboxPinned;
    private Label lblToolboxHeader;
    private CheckBox chkPropertiesPinned;
    private Label lblPropertiesHeader;
    private Panel pnlPropertiesHost;
    private MenuItem menuItem2;
    private MenuItem mnuFileClose;
    private ListView lstInsertables;
    private ColumnHeader columnHeader1;
    private MenuItem mnuSelectNext;
    private MenuItem menuItem4;
    private MenuItem menuItem3;
    private MenuItem menuItem5;
    private MenuItem mnuSelectNone;
    private ComboBox cmbDomain;
    private MenuItem menuItem8;
    private MenuItem mnuAbout;
    private MenuItem menuItem9;
    private ColumnHeader columnHeader2;
    private StatusBar statusBar;
    private StatusBarPanel statMessage;
    private StatusBarPanel statLocation;
    private StatusBarPanel statUser;
    private StatusBarPanel statPrinter;
    private StatusBarPanel statWorkingDate;
    private MenuItem mnuFileDelete;
    private MenuItem mnuLabelWizzard;
    private MenuItem menuItem11;
    private MenuItem menuItem13;
    private MenuItem menuItem15;
    private MenuItem mnuReplications1;
    private MenuItem mnuReplications2;
    private MenuItem mnuReplications3;
    private MenuItem mnuReplications5;
    private MenuItem mnuReplications10;
    private MenuItem mnuReplications15;
    private MenuItem mnuReplications20;
    private MenuItem mnuReplications30;
    private MenuItem mnuReplications50;

    public EditorParentForm()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
      // prepareDomains must run before initToolboxPanel. The latter fills the domain combo box
      // from the list, and selecting its first entry raises SelectedIndexChanged, which fills the
      // insertables list for that domain.
      prepareDomains();
      initPropertiesPanel();
      initToolboxPanel();
    }

    /// <summary>
    /// Startup order: both panels are collapsed first so their designer widths are captured, then
    /// the connection, license and user are obtained. If any of those steps is cancelled or fails,
    /// the window closes before anything else runs.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      // Saves the designer widths (200 and 230) into the visible-width fields before setting them
      // to zero, so the later showToolbox and showProperties calls have a width to restore.
      hidePanel(pnlToolbox, ref visibleToolboxWidth);
      hidePanel(pnlProperties, ref visiblePropertiesWidth);

      if (!onStartup())
      {
        Close();
        return;
      }

      // Hooks MouseLeave on each panel and on every control nested in it, so leaving the panel
      // area can auto-hide an unpinned panel.
      trapPanelControlMouseLeaveEvent(pnlToolbox);
      trapPanelControlMouseLeaveEvent(pnlProperties);

      showProperties();
      // Pinning right after showing keeps both panels open until the user unchecks the pin boxes.
      chkPropertiesPinned.Checked = true;

      showToolbox();
      chkToolboxPinned.Checked = true;

      // Opens with a blank laser form. The zoom-to-width click that follows relies on that new
      // child being the active MDI child when the click is handled.
      openNewForm(true);
      mnuZoomWidth.PerformClick();
    }

    /// <summary>
    /// Asks for confirmation only when child windows are open; cancelling keeps the application
    /// running. After confirmation each child is closed explicitly before the parent's own closing
    /// continues.
    /// </summary>
    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      if (this.MdiChildren.Length > 0)
      {
        if (!Quest.Confirm("Έξοδος - Είστε σίγουροι;", this))
        {
          e.Cancel = true;
          return;
        }
        foreach (Form f in this.MdiChildren)
          f.Close();
      }
      base.OnClosing(e);
    }

    /// <summary>
    /// Resyncs everything that mirrors the active child: the grid and snap check marks, the
    /// replication check marks and the properties panel. With no child, or with a text child, both
    /// grid marks are cleared.
    /// </summary>
    protected override void OnMdiChildActivate(EventArgs e)
    {
      base.OnMdiChildActivate(e);
      if (this.ActiveMdiChild != null && ActiveMdiChild is LaserChildForm)
      {
        mnuShowGrid.Checked = ((LaserChildForm)ActiveMdiChild).ShowGrid;
        mnuSnapToGrid.Checked = ((LaserChildForm)ActiveMdiChild).SnapToGrid;
      }
      else
      {
        mnuShowGrid.Checked = false;
        mnuSnapToGrid.Checked = false;
      }
      getReplications();
      updatePropertiesPanel();
    }

    /// <summary>
    /// Each laser child raises this event (subscribed in showMdiChild), so the properties panel
    /// follows the selection.
    /// </summary>
    private void childForm_SelectionChanged(object sender, EventArgs e)
    {
      updatePropertiesPanel();
    }

    /// <summary>
    /// Runs the startup chain and returns false as soon as any step yields nothing or throws. That
    /// covers no connection chosen, a database that fails to open (its message is shown), no valid
    /// license, or no user selected.
    /// </summary>
    private bool onStartup()
    {
      LoggingLevel ll;
      // The stored level is matched ignoring case. An unrecognised value falls back to Error,
      // which is also the default passed when no key is stored.
      if (!Enum.TryParse<LoggingLevel>(LocalStorage.LoadKey("LogLevel", LoggingLevel.Error.ToString()), true, out ll))
        ll = LoggingLevel.Error;
      QuarofenLog.LoggingLevel = ll;
      QuarofenLog.CategoriesFilter = LocalStorage.LoadKey("LogFilter", "");

      // Environment
      environment = new QuarofenEnvironment();
      // Handlers are attached before any environment property is assigned, so any change events
      // the assignments below raise reach the status bar and the caption.
      environment.DefaultPrinterChanged += new EventHandler(environment_DefaultPrinterChanged);
      environment.LicenseChanged += new EventHandler(environment_LicenseChanged);
      environment.ConnectionChanged += new EventHandler(environment_ConnectionChanged);
      environment.RootTablesChanged += new EventHandler(environment_RootExecEnvChanged);
      environment.UserChanged += new EventHandler(environment_UserChanged);
      environment.DefaultPrinter = PrinterManager.LoadDefaultPrinter();

      // A null connection point means no connection was chosen, which ends startup.
      ConnectionPoint cp = QuarofenUi.SelectAndConnectToConnection(this);
      if (cp == null)
        return false;
      environment.Connection = cp;

      // The root tables are built from this environment, so they are created only after the
      // connection has been set.
      environment.RootTables = new RootDatabase(environment);

      try
      {
        environment.RootTables.OpenDatabase(false);
      }
      catch (Exception ex)
      {
        Quest.Inform(ex.Message, this);
        return false;
      }

      QuarofenLicense fl = QuarofenUi.LoadAndVerifyLicense(environment.RootTables, QuarofenProgram.None, this);
      if (fl == null)
        return false;
      environment.License = fl;
      UserRec ur = QuarofenUi.UserSelection(environment.RootTables, this, UserRight.None, false);
      if (ur == null)
        return false;
      environment.User = ur;
      return true;
    }

    private void environment_DefaultPrinterChanged(object sender, EventArgs e)
    {
      statPrinter.Text = environment.DefaultPrinter;
    }

    private void environment_UserChanged(object sender, EventArgs e)
    {
      // A null user clears the panel text instead of failing; the connection handler below follows
      // the same rule.
      statUser.Text = environment.User == null ? string.Empty : environment.User.UserName;
    }

    private void environment_RootExecEnvChanged(object sender, EventArgs e)
    {
    }

    private void environment_LicenseChanged(object sender, EventArgs e)
    {
      // The caption is rebuilt from the base title each time, so repeated license changes never
      // stack suffixes. With no license only the base title remains.
      Text = "ΒΕΛΤΑΞ Φόρμες Εκτύπωσης";
      if (environment.License != null)
        Text += " - " + environment.License.Company;
    }

    private void environment_ConnectionChanged(object sender, EventArgs e)
    {
      statLocation.Text = environment.Connection == null ? string.Empty : environment.Connection.Title;
    }

    private void mnuFileNew_Click(object sender, EventArgs e)
    {
      fileNew();
    }

    private void mnuFileOpen_Click(object sender, EventArgs e)
    {
      open();
    }

    private void mnuFileSave_Click(object sender, EventArgs e)
    {
      save();
    }

    private void menuFileDelete_Click(object sender, EventArgs e)
    {
      delete();
    }

    private void mnuFileImport_Click(object sender, EventArgs e)
    {
      import();
    }

    private void mnuFileExport_Click(object sender, EventArgs e)
    {
      export();
    }

    private void mnuFilePrint_Click(object sender, EventArgs e)
    {
      print();
    }

    private void mnuFileClose_Click(object sender, EventArgs e)
    {
      fileClose();
    }

    private void mnuFileExit_Click(object sender, EventArgs e)
    {
      Close();
    }

    /// <summary>
    /// This handler and the edit, select and zoom handlers below do nothing unless the active child
    /// is a LaserChildForm. Text children get none of these commands.
    /// </summary>
    private void mnuEditUndo_Click(object sender, EventArgs e)
    {
      if (this.ActiveMdiChild is LaserChildForm)
      {
        ((LaserChildForm)this.ActiveMdiChild).Undo();
      }
    }

    private void mnuEditRedo_Click(object sender, EventArgs e)
    {
      if (this.ActiveMdiChild is LaserChildForm)
      {
        ((LaserChildForm)this.ActiveMdiChild).Redo();
      }
    }

    private void mnuEditSelectAll_Click(object sender, EventArgs e)
    {
      if (this.ActiveMdiChild is LaserChildForm)
      {
        ((LaserChildForm)this.ActiveMdiChild).SelectAll();
      }
    }

    private void mnuSelectNext_Click(object sender, EventArgs e)
    {
      if (this.ActiveMdiChild is LaserChildForm)
      {
        ((LaserChildForm)this.ActiveMdiChild).SelectNext();
      }
    }

    private void mnuSelectPrev_Click(object sender, EventArgs e)
    {
      if (this.ActiveMdiChild is LaserChildForm)
      {
        ((LaserChildForm)this.ActiveMdiChild).SelectPrevious();
      }
    }

    private void mnuSelectNone_Click(object sender, EventArgs e)
    {
      if (this.ActiveMdiChild is LaserChildForm)
      {
        ((LaserChildForm)this.ActiveMdiChild).SelectNone();
      }
    }

    private void mnuEditCut_Click(object sender, EventArgs e)
    {
      if (this.ActiveMdiChild is LaserChildForm)
      {
        ((LaserChildForm)this.ActiveMdiChild).Cut();
      }
    }

    private void mnuEditCopy_Click(object sender, EventArgs e)
    {
      if (this.ActiveMdiChild is LaserChildForm)
      {
        ((LaserChildForm)this.ActiveMdiChild).Copy();
      }
    }

    private void mnuEditPaste_Click(object sender, EventArgs e)
    {
      if (this.ActiveMdiChild is LaserChildForm)
      {
        ((LaserChildForm)this.ActiveMdiChild).Paste();
      }
    }

    private void mnuEditDelete_Click(object sender, EventArgs e)
    {
      if (this.ActiveMdiChild is LaserChildForm)
      {
        ((LaserChildForm)this.ActiveMdiChild).Delete();
      }
    }

    private void mnuEditDuplicate_Click(object sender, EventArgs e)
    {
      if (this.ActiveMdiChild is LaserChildForm)
      {
        ((LaserChildForm)this.ActiveMdiChild).Duplicate();
      }
    }

    private void mnuEditBringFront_Click(object sender, EventArgs e)
    {
      if (this.ActiveMdiChild is LaserChildForm)
      {
        ((LaserChildForm)this.ActiveMdiChild).BringToFront();
      }
    }

    private void mnuEditSendBack_Click(object sender, EventArgs e)
    {
      if (this.ActiveMdiChild is LaserChildForm)
      {
        ((LaserChildForm)this.ActiveMdiChild).SendToBack();
      }
    }

    private void mnuViewToolbox_Click(object sender, EventArgs e)
    {
      showToolbox();
    }

    private void mnuViewProperties_Click(object sender, EventArgs e)
    {
      showProperties();
    }

    private void mnuZoomIn_Click(object sender, EventArgs e)
    {
      if (this.ActiveMdiChild is LaserChildForm)
      {
        ((LaserChildForm)this.ActiveMdiChild).ZoomIn();
      }
    }

    private void mnuZoomOut_Click(object sender, EventArgs e)
    {
      if (this.ActiveMdiChild is LaserChildForm)
      {
        ((LaserChildForm)this.ActiveMdiChild).ZoomOut();
      }
    }

    private void mnuZoomReset_Click(object sender, EventArgs e)
    {
      if (this.ActiveMdiChild is LaserChildForm)
      {
        ((LaserChildForm)this.ActiveMdiChild).ZoomReset();
      }
    }

    private void mnuZoomWidth_Click(object sender, EventArgs e)
    {
      if (this.ActiveMdiChild is LaserChildForm)
      {
        ((LaserChildForm)this.ActiveMdiChild).ZoomWidth();
      }
    }

    private void mnuZoomHeight_Click(object sender, EventArgs e)
    {
      if (this.ActiveMdiChild is LaserChildForm)
      {
        ((LaserChildForm)this.ActiveMdiChild).ZoomHeight();
      }
    }

    /// <summary>
    /// Flips the child's own flag, then reads it back, so the check mark shows the value the child
    /// actually holds.
    /// </summary>
    private void mnuShowGrid_Click(object sender, EventArgs e)
    {
      if (this.ActiveMdiChild is LaserChildForm)
      {
        ((LaserChildForm)this.ActiveMdiChild).ShowGrid = !((LaserChildForm)this.ActiveMdiChild).ShowGrid;
        mnuShowGrid.Checked = ((LaserChildForm)this.ActiveMdiChild).ShowGrid;
      }
    }

    private void mnuSnapToGrid_Click(object sender, EventArgs e)
    {
      if (this.ActiveMdiChild is LaserChildForm)
      {
        ((LaserChildForm)this.ActiveMdiChild).SnapToGrid = !((LaserChildForm)this.ActiveMdiChild).SnapToGrid;
        mnuSnapToGrid.Checked = ((LaserChildForm)this.ActiveMdiChild).SnapToGrid;
      }
    }

    private void mnuAbout_Click(object sender, EventArgs e)
    {
      EvriRio.Version.Show(QuarofenProgram.None, this);
    }

    private void mnuLabelWizzard_Click(object sender, EventArgs e)
    {
      labelWizard();
    }

    /// <summary>
    /// Each replication item passes its own count. getReplications later maps any stored count back
    /// to one of these nine items.
    /// </summary>
    private void mnuReplications1_Click(object sender, EventArgs e)
    {
      setReplications(1);
    }

    private void mnuReplications2_Click(object sender, EventArgs e)
    {
      setReplications(2);
    }

    private void mnuReplications3_Click(object sender, EventArgs e)
    {
      setReplications(3);
    }

    private void mnuReplications5_Click(object sender, EventArgs e)
    {
      setReplications(5);
    }

    private void mnuReplications10_Click(object sender, EventArgs e)
    {
      setReplications(10);
    }

    private void mnuReplications15_Click(object sender, EventArgs e)
    {
      setReplications(15);
    }

    private void mnuReplications20_Click(object sender, EventArgs e)
    {
      setReplications(20);
    }

    private void mnuReplications30_Click(object sender, EventArgs e)
    {
      setReplications(30);
    }

    private void mnuReplications50_Click(object sender, EventArgs e)
    {
      setReplications(50);
    }

    /// <summary>
    /// Processes a command key.
    /// </summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // Keys.Add and Keys.Subtract are the numeric keypad plus and minus keys. The key is reported
      // as handled even when no laser child is active, so it never reaches the child controls.
      if (keyData == (Keys.Add | Keys.Control))
      {
        // Zoom In
        if (this.ActiveMdiChild is LaserChildForm)
        {
          ((LaserChildForm)this.ActiveMdiChild).ZoomIn();
        }
        return true;
      }
      if (keyData == (Keys.Subtract | Keys.Control))
      {
        // Zoom Out
        if (this.ActiveMdiChild is LaserChildForm)
        {
          ((LaserChildForm)this.ActiveMdiChild).ZoomOut();
        }
        return true;
      }

      // Every other key goes through normal processing, including the menu shortcuts.
      return base.ProcessCmdKey(ref msg, keyData);
    }

    /// <summary>
    /// Create a new form
    /// </summary>
    private void fileNew()
    {
      // Index 0 picks a laser form and 1 a text form; -1 means the choice was cancelled.
      int i = Quest.SelectOne(new string[]{"Φόρμα Laser", "Φόρμα text"}, "Επιλογή τύπου φόρμας", 0, this);
      if (i == -1)
        return;

      this.openNewForm(i == 0);
    }

    /// <summary>
    /// Open a saved form
    /// </summary>
    private void open()
    {
      try
      {
        // Rejects a missing domain selection. The index must be valid for the domains list because
        // that list backs the combo box items.
        if (cmbDomain.SelectedIndex < 0 || cmbDomain.SelectedIndex >= domains.Count)
        {
          Quest.Inform("Επιλέξτε τύπο φόρμας (Πωλήσεων, Αγορών κλπ)", this);
          return;
        }

        Domain domain = domains[cmbDomain.SelectedIndex];
        string Prefix = domains[cmbDomain.SelectedIndex].Prefix;

        Table tbl;
        // Label domains keep their records in a separate table. The same prefix, such as ITM,
        // appears in both a form domain and a label domain, and the labels flag tells them apart.
        if (!domain.Labels)
          tbl = environment.RootTables.PrintForms;
        else
          tbl = environment.RootTables.PrintLabels;

        // Limits the search to records whose PREFIX equals the domain's prefix. The driver formats
        // the prefix as a string literal for its database.
        string tgt = "PREFIX = " + tbl.Database.Driver.FormatString(Prefix);
        // Lets the user pick a record by CODE within that filter; a null key means the search was
        // cancelled.
        PrimaryKey pk = SearchStrategy.SearchingFor(tbl, "CODE", string.Empty, tgt, this);
        if (pk == null)
          return;
        Record r = tbl.LoadRec(pk);
        if (r == null)
          return;
        // An ISDOS value greater than zero marks a text form. Any other value opens as a laser
        // form, as the !isDos argument below shows.
        bool isDos = Cv.ToInteger(r["ISDOS"]) > 0;
        string ObjCode = Cv.ToString(r["CODE"]);
        string ObjTitle = Cv.ToString(r["TITLE"]);
        string content = Cv.ToString(r["CONTENT"]);

        // Offers conversion only for a text record whose content contains a FreeText= entry. On
        // confirmation the content is parsed as FastText and replaced by what Get returns for the
        // FreeText key, with the original content given as Get's second argument.
        if (isDos && content.IndexOf("FreeText=") != -1 && Quest.Confirm("Το αρχείο μοιάζει να είναι φόρμα DOS ΒΕΛΤΑΞ.\r\nΝα μετατραπεί;", this))
        {
          FastText fastText = new FastText();
          fastText.Unserialize(content);
          content = fastText.Get("FreeText", content);
        }

        // The title is passed both as title and as filename, so a later Export proposes the title
        // as the file name.
        this.openForm(!isDos, ObjCode, ObjTitle, ObjTitle, content);
      }
      catch (Exception ex)
      {
        Quest.Inform("Παρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n" + ex.Message, this);
        return;
      }
    }

    /// <summary>
    /// Saves a form
    /// </summary>
    private void save()
    {
      // Stores the active editor child's content under a code and title confirmed in FormSaveForm,
      // in the forms or labels table of the selected domain. Nothing happens when the active
      // window is not an editor child.
      try
      {
        if (!(this.ActiveMdiChild is IEditorChild))
          return;

        bool isText = this.ActiveMdiChild is TextChildForm;
        string code = ((IEditorChild)this.ActiveMdiChild).FormCode;
        string title = ((IEditorChild)this.ActiveMdiChild).FormTitle;
        string filename = ((IEditorChild)this.ActiveMdiChild).FormFilename;
        string content = ((IEditorChild)this.ActiveMdiChild).FormContent;

        if (cmbDomain.SelectedIndex < 0 || cmbDomain.SelectedIndex >= domains.Count)
        {
          Quest.Inform("Επιλέξτε τύπο φόρμας (Πωλήσεων, Αγορών κλπ)", this);
          return;
        }
        Domain domain = domains[cmbDomain.SelectedIndex];

        // The model carries the domain data to show and to validate: validateCode reads LABELS and
        // PREFIX from it to find the table. It also carries the CODE and TITLE that the dialog
        // edits in place.
        ModelBase mb = new ModelBase();

        mb["DOMAIN_TITLE"] = domain.Title;
        mb["LABELS"] = domain.Labels;
        mb["PREFIX"] = domain.Prefix;
        mb["CODE"] = code;
        mb["TITLE"] = title;
        FormSaveForm fsf = new FormSaveForm(environment);
        fsf.Bind(mb);
        if (fsf.ShowDialog(this) != DialogResult.OK)
          return;
        // Reads back the edited values. A '?' typed as the code has already been replaced by the
        // next free code during validation.
        code = Cv.ToString(mb["CODE"]);
        title = Cv.ToString(mb["TITLE"]);

        Table tbl;
        if (!domain.Labels)
          tbl = environment.RootTables.PrintForms;
        else
          tbl = environment.RootTables.PrintLabels;
        
        // A fresh record with all five columns filled from the editor and the dialog, whether the
        // row is then inserted or updated.
        Record r = (Record)tbl.Create();

        r["PREFIX"] = domain.Prefix;
        // Text children are stored with ISDOS 1 and laser children with 0, matching the test
        // open() applies when loading.
        r["ISDOS"] = isText ? 1 : 0;
        r["CODE"] = code;
        r["TITLE"] = title;
        r["CONTENT"] = content;

        // Overwriting an existing key needs confirmation. Declining leaves both the stored row and
        // the child's code and title unchanged, since the return skips the lines that update the
        // child.
        if (tbl.RecExists(r.GetPrimaryKey()))
        {
          if (!Quest.Confirm("Ο κωδικός υπάρχει ήδη. Να αποθηκευτεί;", this))
            return;
          // Update it.
          r.Update();
        }
        else
        {
          // Save it.
          r.Insert();
        }

        ((IEditorChild)this.ActiveMdiChild).FormCode = code;
        ((IEditorChild)this.ActiveMdiChild).FormTitle = title;
      }
      catch (Exception ex)
      {
        Quest.Inform("Παρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n" + ex.Message, this);
        return;
      }
    }

    /// <summary>
    /// Deletes a form
    /// </summary>
    private void delete()
    {
      // Uses the same domain check, table choice and prefix-filtered search as open(). The record
      // is loaded only to show its code and title in the prompt; the row is then deleted by the
      // key the search found.
      try
      {
        if (cmbDomain.SelectedIndex < 0 || cmbDomain.SelectedIndex >= domains.Count)
        {
          Quest.Inform("Επιλέξτε τύπο φόρμας (Πωλήσεων, Αγορών κλπ)", this);
          return;
        }

        Domain domain = domains[cmbDomain.SelectedIndex];
        string Prefix = domains[cmbDomain.SelectedIndex].Prefix;

        Table tbl;
        if (!domain.Labels)
          tbl = environment.RootTables.PrintForms;
        else
          tbl = environment.RootTables.PrintLabels;

        string tgt = "PREFIX = " + tbl.Database.Driver.FormatString(Prefix);
        PrimaryKey pk = SearchStrategy.SearchingFor(tbl, "CODE", string.Empty, tgt, this);
        if (pk == null)
          return;
        Record r = tbl.LoadRec(pk);
        if (r == null)
          return;
        if (!Quest.Confirm(Cv.ToString(r["CODE"]) + " - "+ Cv.ToString(r["TITLE"]) + "\r\nΝα διαγραφεί η φόρμα;", this))
          return;

        tbl.DeleteRec(pk);
      }
      catch (Exception ex)
      {
        Quest.Inform("Παρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n" + ex.Message, this);
        return;
      }
    }

    /// <summary>
    /// Opens a new document form, takes the content of the specified file into it
    /// </summary>
    private void import()
    {
      // Loads a file into a new child without touching the database, so the child's code is empty
      // and its filename is the full path. The extension alone decides the kind: frm in any letter
      // case opens a laser child, anything else a text child.
      try
      {
        OpenFileDialog ofd = new OpenFileDialog();
        ofd.Filter = "Αρχεία φορμών και κειμένου (frm, txt)|*.frm;*.txt|Ολα τα αρχεία|*.*";
        if (ofd.ShowDialog(this) != DialogResult.OK)
          return;
        // The whole file is first read as UTF-8.
        StreamReader sr = new StreamReader(ofd.FileName, Encoding.UTF8);
        string content = sr.ReadToEnd();
        sr.Close();
        bool isLaser = Path.GetExtension(ofd.FileName).TrimStart('.').ToLower() == "frm";
        string title = Path.GetFileNameWithoutExtension(ofd.FileName);

        // Only text files that contain @BOLD are checked again as code page 737.
        if (!isLaser && content.Contains("@BOLD"))
        {
          // Mind encodings, reread it for 737
          FileStream fs = new FileStream(ofd.FileName, FileMode.Open);
          byte[] bytes = new byte[fs.Length];
          fs.Read(bytes, 0, (int)fs.Length);
          fs.Close();
          string test = "∙Τιτ.παρ";
          // Converts the raw bytes from code page 737 to UTF-8 bytes and decodes them, giving the
          // text as a 737 reader would see it.
          string content2 = UTF8Encoding.UTF8.GetString(System.Text.Encoding.Convert(Encoding.GetEncoding(737), UTF8Encoding.UTF8, bytes));
          // The 737 reading is kept only if this fixed marker string is missing from the UTF-8
          // reading, present in the 737 reading, and the user confirms. Otherwise the UTF-8
          // content stays.
          if (!content.Contains(test) && content2.Contains(test) && Quest.Confirm("Το αρχείο μοιάζει να έχει κωδικοποίηση DOS 737.\r\nΝα μετατραπεί;", this))
            content = content2;
        }

        this.openForm(isLaser, "", title, ofd.FileName, content);
      }
      catch (Exception ex)
      {
        Quest.Inform("Παρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n" + ex.Message, this);
        return;
      }
    }

    /// <summary>
    /// Exports a print-form to file
    /// </summary>
    private void export()
    {
      // Writes the active child's content as UTF-8 to a file the user picks. The dialog proposes
      // the child's current filename and the txt or frm extension for its kind. The chosen path is
      // then stored in the child, so the next export proposes it.
      try
      {
        if (!(this.ActiveMdiChild is IEditorChild))
          return;
        bool isText = this.ActiveMdiChild is TextChildForm;
        string code = ((IEditorChild)this.ActiveMdiChild).FormCode;
        string title = ((IEditorChild)this.ActiveMdiChild).FormTitle;
        string filename = ((IEditorChild)this.ActiveMdiChild).FormFilename;
        string content = ((IEditorChild)this.ActiveMdiChild).FormContent;

        SaveFileDialog sfd = new SaveFileDialog();
        sfd.FileName = filename;
        sfd.AddExtension = true;
        if (isText)
        {
          sfd.DefaultExt = "txt";
          sfd.Filter = "Αρχεία κειμένου (txt)|*.txt|Ολα τα αρχεία|*.*";
        }
        else
        {
          sfd.DefaultExt = "frm";
          sfd.Filter = "Αρχεία φορμών (frm)|*.frm|Ολα τα αρχεία|*.*";
        }
        if (sfd.ShowDialog(this) != DialogResult.OK)
          return;
        StreamWriter sw = new StreamWriter(sfd.FileName, false, Encoding.UTF8);
        sw.Write(content);
        sw.Close();
        ((IEditorChild)this.ActiveMdiChild).FormFilename = sfd.FileName;
      }
      catch (Exception ex)
      {
        Quest.Inform("Παρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n" + ex.Message, this);
        return;
      }
    }

    /// <summary>
    /// Prints the form either to a printer or to a file calling editor
    /// </summary>
    private void print()
    {
      // Text forms go either to a temporary UTF-8 file opened by the desktop or straight to a
      // printer in code page 737. Laser forms are drawn through a PrintDocument on a printer the
      // user picks. A cancelled choice or an empty printer name ends the command without a
      // message.
      try
      {
        if (!(this.ActiveMdiChild is IEditorChild))
          return;
        bool isText = this.ActiveMdiChild is TextChildForm;
        string code = ((IEditorChild)this.ActiveMdiChild).FormCode;
        string title = ((IEditorChild)this.ActiveMdiChild).FormTitle;
        string filename = ((IEditorChild)this.ActiveMdiChild).FormFilename;
        string content = ((IEditorChild)this.ActiveMdiChild).FormContent;

        if (isText)
        {
          int i = Quest.SelectOne(new string[] { "Αρχείο κειμένου (Utf-8)", "Σε εκτυπωτή (codepage 737)" }, "Εκτύπωση σε...", 0, this);
          if (i == -1)
            return;

          // The printable text is produced from the form content, with a DummyContentProvider
          // supplying the values.
          TextForm textForm = new TextForm();
          textForm.FormData = content;
          DummyContentProvider dcp = new DummyContentProvider();
          string txt = textForm.GeneratePrintableText(dcp);
          if (i == 0)
          {
            // A random file name in the temp folder. The Exited handler attached below deletes it
            // when the opened process reports that it has ended.
            string fn = Path.GetTempPath() + Path.GetRandomFileName() + ".txt";
            StreamWriter sw = new StreamWriter(fn, false, Encoding.UTF8);
            sw.Write(txt);
            sw.Close();
            Process p = QuarofenUi.OpenWithDesktop(fn);
            if (p != null)
              p.Exited += new EventHandler(p_Exited);
          }
          else if (i == 1)
          {
            string printer = PrinterManager.LetUserSelectPrinter(this, null, "Επιλογή εκτυπωτή");
            if (printer == null || printer.Length == 0)
              return;
            // Start, Print and Flush make up one raw job: the text is buffered, then sent to the
            // chosen printer under the form title, encoded as code page 737.
            RawPrinter.Start();
            RawPrinter.Print(txt);
            RawPrinter.Flush(printer, title, Encoding.GetEncoding(737));
          }
        }
        else
        {
          string printer = PrinterManager.LetUserSelectPrinter(this, null, "Επιλογή εκτυπωτή");
          if (printer == null || printer.Length == 0)
            return;

          FastText fastText = new FastText();
          fastText.Unserialize(content);
          PrintForm pForm = new PrintForm();
          pForm.FromFastText(fastText);

          PrintDocument doc = new PrintDocument();
          doc.PrinterSettings.PrinterName = printer;
          // The orientation comes from a separate PrintForm parsed from the same FastText.
          // doc_printForm, built from that FastText again, is what doc_PrintPage draws.
          doc.DefaultPageSettings.Landscape = pForm.Landscape;
          doc.PrintPage += new PrintPageEventHandler(doc_PrintPage);
          doc_printForm = new PrintForm();
          doc_printForm.FromFastText(fastText);
          // These fields keep their values from any earlier job, so they are reset here; PrintPage
          // builds a new pagination when it finds null.
          doc_pagination = null;
          doc_pageNo = 0;
          
          // Print raises PrintPage once per page until HasMorePages is false.
          doc.Print();
        }
      }
      catch (Exception ex)
      {
        Quest.Inform("Παρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n" + ex.Message, this);
        return;
      }
    }

    /// <summary>
    /// Deletes the temporary file written for a text print, found through the file name the process
    /// was started with.
    /// </summary>
    private void p_Exited(object sender, EventArgs e)
    {
      File.Delete(((Process)sender).StartInfo.FileName);
    }

    /// <summary>
    /// Draws one page per call from the shared doc_ state. The first call builds the pagination
    /// with the page's Graphics and caches the page count; every call paints page doc_pageNo and
    /// then advances it. With 3 pages, pages 0 and 1 set HasMorePages to true and page 2 sets it to
    /// false, which ends the job.
    /// </summary>
    void doc_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
    {
      // Default scale arguments for pagination and painting; the Unix branch below replaces them.
      int width = 100;
      double height = 100;
      // Under Mono the form is painted in points, as 96 per inch at 75%, and the landscape option
      // cleared once the job has begun, as PrintForms.Executor does (see there why).
      if (System.Environment.OSVersion.Platform == PlatformID.Unix)
      {
        e.Graphics.PageUnit = System.Drawing.GraphicsUnit.Point;
        width = 96;
        height = 75;
        ((System.Drawing.Printing.PrintDocument)sender).DefaultPageSettings.Landscape = false;
      }
      if (doc_pagination == null)
      {
        // Pagination needs the printer's Graphics, so it is built here rather than in print().
        // Building it only once keeps the page list the same across calls.
        doc_pagination = doc_printForm.PreparePagination(e.Graphics, width, height, new DummyContentProvider());
        doc_pagesCount = doc_pagination.Pages.Count;
      }
      doc_printForm.PaintPage(doc_pagination, doc_pageNo, e.Graphics, width, height, false, false, 0, new DummyContentProvider());
      e.HasMorePages = doc_pageNo < doc_pagesCount - 1;
      doc_pageNo++;
    }

    /// <summary>
    /// Closes current document
    /// </summary>
    private void fileClose()
    {
      if (this.ActiveMdiChild != null)
      {
        this.ActiveMdiChild.Close();
      }
    }

    /// <summary>
    /// A new laser form's content is a default PrintForm serialized to FastText; a new text form
    /// starts with a fixed help line. Either way the child gets an empty code and a placeholder
    /// title and filename.
    /// </summary>
    private void openNewForm(bool laser)
    {
      try
      {
        string content = string.Empty;
        if (laser)
        {
          PrintForm pForm = new PrintForm();
          pForm.SetDefaultNewValues();
          FastText fastText = new FastText();
          pForm.ToFastText(fastText);
          content = fastText.Serialize();
        }
        else
          content = "Γράψτε εδώ το κείμενο της φόρμας\r\nF1 = βοήθεια";

        // The concrete type chooses the editor. Both types implement IEditorChild, through which
        // all four properties are set before the child is shown.
        Form childForm = laser ? (Form)new LaserChildForm() : new TextChildForm();
        ((IEditorChild)childForm).FormCode = "";
        ((IEditorChild)childForm).FormTitle = "Χωρίς όνομα";
        ((IEditorChild)childForm).FormFilename = "Χωρίς όνομα";
        ((IEditorChild)childForm).FormContent = content;

        showMdiChild(childForm);
      }
      catch (Exception ex)
      {
        Quest.Inform("Παρουσιάστηκε σφάλμα:\r\n" + ex.Message, this);
        return;
      }
    }

    /// <summary>
    /// Shared by open() and import(). Any exception while creating or showing the child is reported
    /// in a message.
    /// </summary>
    private void openForm(bool laser, string code, string title, string filename, string content)
    {
      try
      {
        Form childForm = laser ? (Form)new LaserChildForm() : new TextChildForm();
        ((IEditorChild)childForm).FormCode = code;
        ((IEditorChild)childForm).FormTitle = title;
        ((IEditorChild)childForm).FormFilename = filename;
        ((IEditorChild)childForm).FormContent = content;

        showMdiChild(childForm);
      }
      catch (Exception ex)
      {
        Quest.Inform("Παρουσιάστηκε σφάλμα:\r\n" + ex.Message, this);
        return;
      }
    }

    private void showToolbox()
    {
      showPanel(pnlToolbox, visibleToolboxWidth);
    }

    private void showProperties()
    {
      showPanel(pnlProperties, visiblePropertiesWidth);
    }

    /// <summary>
    /// Stores the current width before collapsing the panel. Call it only on a visible panel, or
    /// the stored width becomes 0 and the panel can no longer be restored.
    /// </summary>
    private void hidePanel(Panel panel, ref int visibleWidth)
    {
      visibleWidth = panel.Width;
      panel.Width = 0;
    }

    /// <summary>
    /// Restores only a collapsed panel, so a visible one keeps any width the user dragged it to.
    /// </summary>
    private void showPanel(Panel panel, int visibleWidth)
    {
      if (panel.Width == 0)
        panel.Width = visibleWidth;
    }

    /// <summary>
    /// Collapses a visible, unpinned panel when the cursor, converted to panel coordinates, lies
    /// outside its client area. Moving between controls inside the panel leaves it open.
    /// </summary>
    private void checkAutoHidePanel(Panel panel, CheckBox pinCheckbox, ref int visibleWidth)
    {
      if (panel.Width > 0 && !pinCheckbox.Checked)
      {
        Point p = Cursor.Position;
        p = panel.PointToClient(p);
        if (!panel.ClientRectangle.Contains(p))
          hidePanel(panel, ref visibleWidth);
      }
    }

    /// <summary>
    /// Hovering a splitter reopens its collapsed panel.
    /// </summary>
    private void splToolbox_MouseEnter(object sender, EventArgs e)
    {
      showToolbox();
    }

    private void splProperties_MouseEnter(object sender, EventArgs e)
    {
      showProperties();
    }

    /// <summary>
    /// Hooks every nested control recursively. It also hooks ControlAdded and ControlRemoved, so
    /// controls added or removed later are hooked or unhooked as well.
    /// </summary>
    private void trapPanelControlMouseLeaveEvent(Control panelControl)
    {
      // Have to trap everything at the first level of the panel's controls
      panelControl.MouseLeave += new EventHandler(panelControl_MouseLeave);
      panelControl.ControlAdded += new ControlEventHandler(panelControl_ControlAdded);
      panelControl.ControlRemoved += new ControlEventHandler(panelControl_ControlRemoved);
      foreach (Control child in panelControl.Controls)
        trapPanelControlMouseLeaveEvent(child);
    }
    /// <summary>
    /// Mirrors the trap method. Removing a delegate built from the same method and target detaches
    /// the earlier subscription.
    /// </summary>
    private void untrapPanelControlMouseLeaveEvent(Control panelControl)
    {
      panelControl.MouseLeave -= new EventHandler(panelControl_MouseLeave);
      panelControl.ControlAdded -= new ControlEventHandler(panelControl_ControlAdded);
      panelControl.ControlRemoved -= new ControlEventHandler(panelControl_ControlRemoved);
      foreach (Control child in panelControl.Controls)
        untrapPanelControlMouseLeaveEvent(child);
    }
    private void panelControl_ControlAdded(object sender, ControlEventArgs e)
    {
      trapPanelControlMouseLeaveEvent(e.Control);
    }
    private void panelControl_ControlRemoved(object sender, ControlEventArgs e)
    {
      untrapPanelControlMouseLeaveEvent(e.Control);
    }
    /// <summary>
    /// Walks up from the sender's parent to find which panel the control belongs to. Because the
    /// walk starts at the parent, a leave event raised by a panel itself climbs past it and ends at
    /// null. Only controls inside a panel therefore trigger the auto-hide check.
    /// </summary>
    private void panelControl_MouseLeave(object sender, EventArgs e)
    {
      Control c = ((Control)sender).Parent;
      while (c != pnlToolbox && c != pnlProperties && c != null)
        c = c.Parent;
      if (c == null)
        return;
      if (c == pnlToolbox)
        checkAutoHidePanel(pnlToolbox, chkToolboxPinned, ref visibleToolboxWidth);
      else if (c == pnlProperties)
        checkAutoHidePanel(pnlProperties, chkPropertiesPinned, ref visiblePropertiesWidth);
    }

    /// <summary>
    /// Builds the fixed domain list the toolbox uses. An EmDatabase created with literal arguments
    /// supplies the tables whose macros become insertable variables; here it is only read for its
    /// table objects.
    /// </summary>
    private void prepareDomains()
    {
      Em.EmDatabase emDb = new Em.EmDatabase(new Em.EmEnvironment(), "00", Year.Current);

      domains = new List<Domain>();

      this.domains.Add(makeDomain("PVL", "Πωλήσεις", "Παραστατικό", emDb.Sales, emDb.SaleLines));
      this.domains.Add(makeDomain("AGR", "Αγορές", "Παραστατικό", emDb.Purchases, emDb.PurchaseLines));
      this.domains.Add(makeDomain("EIS", "Εισπράξεις", "Παραστατικό", emDb.Incomes, emDb.AxiogrLines));
      this.domains.Add(makeDomain("PLR", "Πληρωμές", "Παραστατικό", emDb.Payments, emDb.AxiogrLines));
      this.domains.Add(makeDomain("RTL", "Λιανικές", "Παραστατικό", emDb.RetailSales, emDb.RetailSaleLines));
      this.domains.Add(makeDomain("DIA", "Δελτία Διακίνησης", "Παραστατικό", emDb.Diakinisi, emDb.DiakinisiLines));
      this.domains.Add(makeDomain("PAR", "Δελτία Παραγωγής", "Παραστατικό", emDb.Paragogi, emDb.ParagogiLines));
      this.domains.Add(makeDomain("COR", "Διορθώσεις", "Παραστατικό", emDb.Corrections, emDb.CorrectionLines));
      this.domains.Add(makeDomain("ATT", "Κινήσεις Αξιογράφων", "Παραστατικό", emDb.AxiogrTxns, emDb.AxiogrLines));
      this.domains.Add(makeDomain("ECO", "Οικονομικές κινήσεις", "Παραστατικό", emDb.EcoTxns));
      this.domains.Add(makeDomain("WAR", "Εγγυήσεις", "Εγγύηση", emDb.Warranties));
      this.domains.Add(makeDomain("NST", "Εγκαταστάσεις", "Εγκατάσταση", emDb.Installations, emDb.InstallationItems));
      this.domains.Add(makeDomain("WNT", "Δελτία εργασίας", "Παραστατικό", emDb.WorkNotes, emDb.WorkNoteItems));
      this.domains.Add(makeDomain("ITM", "Είδη αποθήκης", "Είδος", emDb.Items));
      this.domains.Add(makeDomain("LOT", "Παρτίδες", "Παρτίδα", emDb.ItemLots));
      this.domains.Add(makeDomain("DIM", "Διαστάσεις", "Διάσταση", emDb.ItemDimensions));
      this.domains.Add(makeDomain("CST", "Πελάτες", "Πελάτης", emDb.Customers));
      this.domains.Add(makeDomain("VND", "Προμηθευτές", "Προμηθευτής", emDb.Vendors));
      // A domain with no master table gets only the company data group.
      this.domains.Add(makeDomain("TEO", "Θεώρησης χαρτιού", "Θεώρηση", null));

      // Label domains reuse some prefixes of the form domains. Their labels flag sends open, save
      // and delete to the labels table, and they pass no lines table.
      this.domains.Add(makeDomain("ITM", "Είδη αποθήκης (ετικέττες)", "Είδος", emDb.Items, null, true));
      this.domains.Add(makeDomain("LOT", "Παρτίδες (ετικέττες)", "Παρτίδα", emDb.ItemLots, null, true));
      this.domains.Add(makeDomain("SER", "Σειριακοί αριθμοί (ετικέττες)", "Σειριακός αριθμός", emDb.ItemSerialNums, null, true));
      this.domains.Add(makeDomain("DIM", "Διαστάσεις (ετικέττες)", "Διάσταση", emDb.ItemDimensions, null, true));
      this.domains.Add(makeDomain("CST", "Πελάτες (ετικέττες)", "Πελάτης", emDb.Customers, null, true));
      this.domains.Add(makeDomain("VND", "Προμηθευτές (ετικέττες)", "Προμηθευτής", emDb.Vendors, null, true));
    }

    /// <summary>
    /// Builds a domain's variable groups in order: the master table's macros, then a lines group
    /// only for non-label domains with a lines table, then the company data group, which is always
    /// added. A sales domain therefore gets three groups, a label domain two, and the domain
    /// without a master table one. Each macro becomes a variable whose keyword is the macro name
    /// prefixed with @.
    /// </summary>
    private Domain makeDomain(string prefix, string caption, string masterCaption, Table masterTable, Table linesTable = null, bool labels = false)
    {
      Domain d = new Domain(prefix, caption, labels);
      VariableGroup g;
      PrintFormMacros macs = new PrintFormMacros();
      if (masterTable != null)
      {
        if (labels)
          g = new VariableGroup(masterCaption, "Labels");
        else
          g = new VariableGroup(masterCaption);
        macs = new PrintFormMacros();
        Em.EmPrintFormMacros.GeneratePrintFormMacros(macs, masterTable);
        foreach (PrintFormMacro mac in macs)
          g.Variables.Add(new Variable("@" + mac.Variable, mac.Title));
        d.Groups.Add(g);
        if (!labels && linesTable != null)
        {
          g = new VariableGroup("Γραμμές", "Lines");
          macs = new EvriRio.PrintFormMacros();
          Em.EmPrintFormMacros.GeneratePrintFormMacros(macs, linesTable);
          foreach (PrintFormMacro mac in macs)
            g.Variables.Add(new Variable("@" + mac.Variable, mac.Title));
          d.Groups.Add(g);
        }
      }
      macs = new EvriRio.PrintFormMacros();
      g = new VariableGroup("Στοιχεία εταιρίας");
      new CompanyData().GeneratePrintFormMacros(macs);
      foreach (PrintFormMacro mac in macs)
        g.Variables.Add(new Variable("@" + mac.Variable, mac.Title));
      d.Groups.Add(g);
      return d;
    }

    /// <summary>
    /// Creates the three property editors once, wires their requests back to this form, and adds
    /// all of them to the host panel hidden. updatePropertiesPanel later shows one at a time.
    /// </summary>
    private void initPropertiesPanel()
    {
      // Print form properties
      printFormProperties = new PropertiesOfForm();
      printFormProperties.EditorCommitChangesRequest += new EditorCommitChangesEventHandler(printFormProperties_EditorCommitChangesRequest);
      printFormProperties.AddPageRequested += new EventHandler(printFormProperties_AddPageRequested);
      printFormProperties.DelPageRequested += new EventHandler(printFormProperties_DelPageRequested);
      pnlPropertiesHost.Controls.Add(printFormProperties);

      // Canvas properties
      canvasProperties = new PropertiesOfCanvases();
      canvasProperties.EditorCommitChangesRequest += new EditorCommitChangesEventHandler(canvasProperties_EditorCommitChangesRequest);
      canvasProperties.EditCanvasRelation += new CanvasEditRelationEventHandler(canvasProperties_EditCanvasRelation);
      pnlPropertiesHost.Controls.Add(canvasProperties);

      // Element properties
      elementProperties = new PropertiesOfElements();
      elementProperties.EditElementText += new ElementEditTextEventHandler(elementProperties_EditElementText);       
      elementProperties.EditorCommitChangesRequest += new EditorCommitChangesEventHandler(elementProperties_EditorCommitChangesRequest);
      pnlPropertiesHost.Controls.Add(elementProperties);
      
      pnlProperties.BackColor = QuarofenControls.BgColor;
      splProperties.BackColor = QuarofenControls.BgColor;
      printFormProperties.Hide();
      canvasProperties.Hide();
      elementProperties.Hide();
    }

    /// <summary>
    /// Returns what MemoEdit returns; the edited text comes back through the ref argument.
    /// </summary>
    bool elementProperties_EditElementText(ref string text)
    {
      return Quest.MemoEdit("Περιεχόμενο", ref text, this);
    }

    /// <summary>
    /// Lists the current domain's variable groups as caption plus relation name. It preselects the
    /// group whose relation name equals the current text, the last one if several match, or none.
    /// The chosen group's relation name is written back through text. False means there is no
    /// domain or the choice was cancelled.
    /// </summary>
    bool canvasProperties_EditCanvasRelation(ref string text)
    {
      if (domains == null || domains.Count == 0 || cmbDomain.SelectedIndex == -1)
        return false;
      Domain d = domains[cmbDomain.SelectedIndex];
      List<String> selections = new List<string>();
      int defSel = -1;
      for (int i = 0; i < d.Groups.Count; i++)
      {
        VariableGroup g = d.Groups[i];
        if (text == g.RelationName)
          defSel = i;
        selections.Add(g.Caption + " (" + g.RelationName + ")");
      }
      int n = Quest.SelectOne(selections, "Επιλογή συσχέτισης", defSel, this);
      if (n == -1)
        return false;
      text = d.Groups[n].RelationName;
      return true;
    }

    /// <summary>
    /// This handler and the two commit handlers below forward the edited printables, with FastText
    /// snapshots taken before the change, to the active laser child. With no laser child the
    /// request is dropped.
    /// </summary>
    void elementProperties_EditorCommitChangesRequest(BindingList<Printable> printables, List<FastText> fastTextBeforeChanges)
    {
      if (this.ActiveMdiChild is LaserChildForm)
      {
        LaserChildForm childForm = (LaserChildForm)this.ActiveMdiChild;
        childForm.CommitChanges(printables, fastTextBeforeChanges);
      }
    }

    void printFormProperties_EditorCommitChangesRequest(BindingList<Printable> printables, List<FastText> fastTextBeforeChanges)
    {
      if (this.ActiveMdiChild is LaserChildForm)
      {
        LaserChildForm childForm = (LaserChildForm)this.ActiveMdiChild;
        childForm.CommitChanges(printables, fastTextBeforeChanges);
      }
    }

    void canvasProperties_EditorCommitChangesRequest(BindingList<Printable> printables, List<FastText> fastTextBeforeChanges)
    {
      if (this.ActiveMdiChild is LaserChildForm)
      {
        LaserChildForm childForm = (LaserChildForm)this.ActiveMdiChild;
        childForm.CommitChanges(printables, fastTextBeforeChanges);
      }
    }

    /// <summary>
    /// Page add and delete requests from the form editor act only on the active laser child.
    /// </summary>
    void printFormProperties_AddPageRequested(object sender, EventArgs e)
    {
      if (this.ActiveMdiChild is LaserChildForm)
      {
        LaserChildForm childForm = (LaserChildForm)this.ActiveMdiChild;
        childForm.AddPage();
      }
    }

    void printFormProperties_DelPageRequested(object sender, EventArgs e)
    {
      if (this.ActiveMdiChild is LaserChildForm)
      {
        LaserChildForm childForm = (LaserChildForm)this.ActiveMdiChild;
        childForm.DelPage();
      }
    }

    /// <summary>
    /// Chooses the editor from the first selected printable. Nothing selected or a Plate shows the
    /// form properties, a Canvas the canvas editor, and an Element the element editor. Any other
    /// first selection leaves the panel as it was, and a missing or non-laser child hides all
    /// three.
    /// </summary>
    void updatePropertiesPanel()
    {
      if (this.ActiveMdiChild != null && this.ActiveMdiChild is LaserChildForm)
      {
        LaserChildForm childForm = (LaserChildForm)this.ActiveMdiChild;
        if (childForm.SelectedPrintables.Count == 0 || childForm.SelectedPrintables[0] is Plate)
        {
          // Bind runs before Show, so the editor shows the child's current state when it appears.
          printFormProperties.Bind(childForm);
          printFormProperties.Show();
          canvasProperties.Hide();
          elementProperties.Hide();
          return;
        }
        if (childForm.SelectedPrintables[0] is Canvas)
        {
          canvasProperties.Bind(childForm);
          canvasProperties.Show();
          printFormProperties.Hide();
          elementProperties.Hide();
          return;
        }
        if (childForm.SelectedPrintables[0] is EvriRio.PrintForms.Laser.Element)
        {
          elementProperties.Bind(childForm);
          elementProperties.Show();
          printFormProperties.Hide();
          canvasProperties.Hide();
          return;
        }
      }
      else
      {
        printFormProperties.Hide();
        canvasProperties.Hide();
        elementProperties.Hide();
      }
    }

    /// <summary>
    /// Fills the combo box in the order of domains, keeping the two aligned by index. Selecting the
    /// first entry raises SelectedIndexChanged, which fills the insertables list.
    /// </summary>
    private void initToolboxPanel()
    {
      pnlToolbox.BackColor = QuarofenControls.BgColor;

      cmbDomain.Items.Clear();
      foreach (Domain d in this.domains)
        cmbDomain.Items.Add(d.Title);
      cmbDomain.SelectedIndex = cmbDomain.Items.Count == 0 ? -1 : 0;
    }

    /// <summary>
    /// An index outside the list, including -1, still rebuilds the list, with only the fixed
    /// general and text-form groups.
    /// </summary>
    private void cmbDomain_SelectedIndexChanged(object sender, EventArgs e)
    {
      int n = cmbDomain.SelectedIndex;
      if (n >= 0 && n < domains.Count)
        scatterInsertablesList(domains[n]);
      else
        scatterInsertablesList(null);
    }

    /// <summary>
    /// Starts a copy drag carrying the Insertable stored in the selected item's Tag. MultiSelect is
    /// off, so at most one item is selected.
    /// </summary>
    private void lstInsertables_ItemDrag(object sender, ItemDragEventArgs e)
    {
      if (lstInsertables.SelectedItems.Count == 0)
        return;
      Insertable ins = (Insertable)lstInsertables.SelectedItems[0].Tag;
      if (ins == null)
        return;
      DoDragDrop(ins, DragDropEffects.Copy);
    }

    /// <summary>
    /// Rebuilds the list from scratch. It adds a fixed general group, then one group per domain
    /// variable group showing each caption and keyword, and finally a fixed group of text-form
    /// macros. Each item's Tag holds the Insertable that lstInsertables_ItemDrag drags.
    /// </summary>
    private void scatterInsertablesList(Domain domain)
    {
      lstInsertables.Items.Clear();
      lstInsertables.Groups.Clear();

      ListViewGroup g;
      g = new ListViewGroup("Γενικά");
      lstInsertables.Groups.Add(g);
      scatterInsertable(g, "Καμβάς", "", new Insertable("[canvas]"));
      scatterInsertable(g, "Στοιχείο", "", new Insertable("[element]"));
      scatterInsertable(g, "Αρ. Σελίδας", "@page", new Insertable("@page"));
      scatterInsertable(g, "Πλήθος σελίδων", "@pages", new Insertable("@pages"));
      scatterInsertable(g, "Πρωτότυπο / Αντίγραφο", "@original", new Insertable("@original"));

      if (domain != null)
      {
        foreach (VariableGroup vg in domain.Groups)
        {
          g = new ListViewGroup(vg.Caption);
          lstInsertables.Groups.Add(g);
          foreach (Variable v in vg.Variables)
            scatterInsertable(g, v.Caption, v.Keyword, new Insertable(vg, v));
        }
      }

      g = new ListViewGroup("Φόρμες κειμένου");
      // Each group joins the list before its items: Mono lays out items of a group not yet in
      // Groups past the end of its position array.
      lstInsertables.Groups.Add(g);
      scatterInsertable(g, "Γραμμές XX", "@lines", new Insertable("@lines:XX"));
      scatterInsertable(g, "Bold", "@bold", new Insertable("@bold"));
      scatterInsertable(g, "No Bold", "@nobold", new Insertable("@nobold"));
      scatterInsertable(g, "Cond", "@cond", new Insertable("@cond"));
      scatterInsertable(g, "No Cond", "@nocond", new Insertable("@nocond"));
      scatterInsertable(g, "Control χαρακτήρες", "@[]", new Insertable("@[chr(27)+1]"));
    }

    /// <summary>
    /// The second column shows the macro keyword; an empty string leaves it blank, as for canvas
    /// and element.
    /// </summary>
    private void scatterInsertable(ListViewGroup group, string caption, string macro, object tag)
    {
      ListViewItem item = new ListViewItem();
      item.Tag = tag;
      item.Text = caption;
      item.SubItems.Add(macro);
      item.Group = group;
      lstInsertables.Items.Add(item);
    }

    /// <summary>
    /// Laser children are subscribed to SelectionChanged. The child is then maximized and given
    /// this form as MDI parent before Show, so it opens inside this window.
    /// </summary>
    private void showMdiChild(Form mdiChild)
    {
      if (mdiChild is LaserChildForm)
        ((LaserChildForm)mdiChild).SelectionChanged += new EventHandler(childForm_SelectionChanged);
      mdiChild.WindowState = FormWindowState.Maximized;
      mdiChild.MdiParent = this;
      mdiChild.Show();
    }

    /// <summary>
    /// Any editor child passes this check and decides itself whether the wizard applies.
    /// </summary>
    private void labelWizard()
    {
      if (this.ActiveMdiChild == null || !(this.ActiveMdiChild is IEditorChild))
      {
        Quest.Inform("Ανοίξτε πρώτα μια φόρμα laser...", this);
        return;
      }
      ((IEditorChild)ActiveMdiChild).ShowLabelWizardIfApplicable();
    }

    /// <summary>
    /// Only a laser child whose content provider is a DummyContentProvider accepts a replication
    /// count. PerformLayout then lays the child out again, and the menu checks are resynced.
    /// </summary>
    private void setReplications(int howMany)
    {
      if (!(this.ActiveMdiChild is LaserChildForm))
        return;
      LaserChildForm lf = (LaserChildForm)this.ActiveMdiChild;
      if (!(lf.ContentProvider is DummyContentProvider))
        return;
      ((DummyContentProvider)lf.ContentProvider).Replications = howMany;
      lf.PerformLayout();
      getReplications();
    }

    /// <summary>
    /// Clears all nine checks, then marks the smallest menu value that is not below the current
    /// count. The count defaults to 1 when there is no laser child or no dummy provider. For
    /// example 4 checks 5, 0 or less checks 1, and anything above 30 checks 50.
    /// </summary>
    private void getReplications()
    {
      mnuReplications1.Checked = false;
      mnuReplications2.Checked = false;
      mnuReplications3.Checked = false;
      mnuReplications5.Checked = false;
      mnuReplications10.Checked = false;
      mnuReplications15.Checked = false;
      mnuReplications20.Checked = false;
      mnuReplications30.Checked = false;
      mnuReplications50.Checked = false;
      int howMany = 1;
      if (this.ActiveMdiChild is LaserChildForm)
      {
        LaserChildForm lf = (LaserChildForm)this.ActiveMdiChild;
        if ((lf.ContentProvider is DummyContentProvider))
          howMany = ((DummyContentProvider)lf.ContentProvider).Replications;
      }
      if (howMany <= 1)
        mnuReplications1.Checked = true;
      else if (howMany <= 2)
        mnuReplications2.Checked = true;
      else if (howMany <= 3)
        mnuReplications3.Checked = true;
      else if (howMany <= 5)
        mnuReplications5.Checked = true;
      else if (howMany <= 10)
        mnuReplications10.Checked = true;
      else if (howMany <= 15)
        mnuReplications15.Checked = true;
      else if (howMany <= 20)
        mnuReplications20.Checked = true;
      else if (howMany <= 30)
        mnuReplications30.Checked = true;
      else
        mnuReplications50.Checked = true;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Disposes the designer container, which owns the main menu.
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Designer layout. Cut, Copy, Paste, Delete, Select Next and Previous and both zoom steps show
    /// their keys only in the menu text, with no Shortcut set; the zoom keys are handled in
    /// ProcessCmdKey instead. The Window menu lists open children through MdiList, and the toolbox
    /// and properties panels dock left and right, each beside a splitter.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditorParentForm));
      this.mainMenu1 = new MainMenu(this.components);
      this.menuItem1 = new MenuItem();
      this.mnuFileNew = new MenuItem();
      this.menuItem6 = new MenuItem();
      this.mnuFileOpen = new MenuItem();
      this.mnuFileSave = new MenuItem();
      this.mnuFileDelete = new MenuItem();
      this.menuItem7 = new MenuItem();
      this.mnuFileImport = new MenuItem();
      this.mnuFileExport = new MenuItem();
      this.menuItem10 = new MenuItem();
      this.mnuFilePrint = new MenuItem();
      this.menuItem12 = new MenuItem();
      this.mnuFileClose = new MenuItem();
      this.mnuFileExit = new MenuItem();
      this.menuItem3 = new MenuItem();
      this.mnuEditSelectAll = new MenuItem();
      this.mnuSelectNext = new MenuItem();
      this.mnuSelectPrev = new MenuItem();
      this.menuItem5 = new MenuItem();
      this.mnuSelectNone = new MenuItem();
      this.menuItem14 = new MenuItem();
      this.mnuEditUndo = new MenuItem();
      this.mnuEditRedo = new MenuItem();
      this.menuItem4 = new MenuItem();
      this.mnuEditCut = new MenuItem();
      this.mnuEditCopy = new MenuItem();
      this.mnuEditPaste = new MenuItem();
      this.mnuEditDelete = new MenuItem();
      this.menuItem22 = new MenuItem();
      this.mnuEditDuplicate = new MenuItem();
      this.menuItem24 = new MenuItem();
      this.mnuEditBringFront = new MenuItem();
      this.mnuEditSendBack = new MenuItem();
      this.menuItem17 = new MenuItem();
      this.mnuZoomIn = new MenuItem();
      this.mnuZoomOut = new MenuItem();
      this.mnuZoomReset = new MenuItem();
      this.menuItem2 = new MenuItem();
      this.mnuZoomWidth = new MenuItem();
      this.mnuZoomHeight = new MenuItem();
      this.menuItem35 = new MenuItem();
      this.mnuShowGrid = new MenuItem();
      this.mnuSnapToGrid = new MenuItem();
      this.menuItem13 = new MenuItem();
      this.menuItem15 = new MenuItem();
      this.mnuReplications1 = new MenuItem();
      this.mnuReplications2 = new MenuItem();
      this.mnuReplications3 = new MenuItem();
      this.mnuReplications5 = new MenuItem();
      this.mnuReplications10 = new MenuItem();
      this.mnuReplications15 = new MenuItem();
      this.mnuReplications20 = new MenuItem();
      this.mnuReplications30 = new MenuItem();
      this.mnuReplications50 = new MenuItem();
      this.menuItem11 = new MenuItem();
      this.mnuViewToolbox = new MenuItem();
      this.mnuViewProperties = new MenuItem();
      this.menuItem40 = new MenuItem();
      this.mnuLabelWizzard = new MenuItem();
      this.menuItem9 = new MenuItem();
      this.menuItem8 = new MenuItem();
      this.mnuAbout = new MenuItem();
      this.pnlToolbox = new Panel();
      this.lstInsertables = new ListView();
      this.columnHeader1 = new ColumnHeader();
      this.columnHeader2 = new ColumnHeader();
      this.cmbDomain = new ComboBox();
      this.chkToolboxPinned = new CheckBox();
      this.lblToolboxHeader = new Label();
      this.splToolbox = new Splitter();
      this.pnlProperties = new Panel();
      this.pnlPropertiesHost = new Panel();
      this.chkPropertiesPinned = new CheckBox();
      this.lblPropertiesHeader = new Label();
      this.splProperties = new Splitter();
      this.statusBar = new StatusBar();
      this.statMessage = new StatusBarPanel();
      this.statLocation = new StatusBarPanel();
      this.statUser = new StatusBarPanel();
      this.statPrinter = new StatusBarPanel();
      this.statWorkingDate = new StatusBarPanel();
      this.pnlToolbox.SuspendLayout();
      this.pnlProperties.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.statMessage)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.statLocation)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.statUser)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.statPrinter)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.statWorkingDate)).BeginInit();
      this.SuspendLayout();
      // 
      // mainMenu1
      // 
      this.mainMenu1.MenuItems.AddRange(new MenuItem[] {
            this.menuItem1,
            this.menuItem3,
            this.menuItem14,
            this.menuItem17,
            this.menuItem11,
            this.menuItem9,
            this.menuItem8});
      // 
      // menuItem1
      // 
      this.menuItem1.Index = 0;
      this.menuItem1.MenuItems.AddRange(new MenuItem[] {
            this.mnuFileNew,
            this.menuItem6,
            this.mnuFileOpen,
            this.mnuFileSave,
            this.mnuFileDelete,
            this.menuItem7,
            this.mnuFileImport,
            this.mnuFileExport,
            this.menuItem10,
            this.mnuFilePrint,
            this.menuItem12,
            this.mnuFileClose,
            this.mnuFileExit});
      this.menuItem1.Text = "Αρχείο";
      // 
      // mnuFileNew
      // 
      this.mnuFileNew.Index = 0;
      this.mnuFileNew.Shortcut = Shortcut.CtrlN;
      this.mnuFileNew.Text = "Δημιουργία";
      this.mnuFileNew.Click += new EventHandler(this.mnuFileNew_Click);
      // 
      // menuItem6
      // 
      this.menuItem6.Index = 1;
      this.menuItem6.Text = "-";
      // 
      // mnuFileOpen
      // 
      this.mnuFileOpen.Index = 2;
      this.mnuFileOpen.Shortcut = Shortcut.CtrlO;
      this.mnuFileOpen.Text = "Ανοιγμα";
      this.mnuFileOpen.Click += new EventHandler(this.mnuFileOpen_Click);
      // 
      // mnuFileSave
      // 
      this.mnuFileSave.Index = 3;
      this.mnuFileSave.Shortcut = Shortcut.CtrlS;
      this.mnuFileSave.Text = "Καταχώρηση";
      this.mnuFileSave.Click += new EventHandler(this.mnuFileSave_Click);
      // 
      // mnuFileDelete
      // 
      this.mnuFileDelete.Index = 4;
      this.mnuFileDelete.Text = "Διαγραφή";
      this.mnuFileDelete.Click += new EventHandler(this.menuFileDelete_Click);
      // 
      // menuItem7
      // 
      this.menuItem7.Index = 5;
      this.menuItem7.Text = "-";
      // 
      // mnuFileImport
      // 
      this.mnuFileImport.Index = 6;
      this.mnuFileImport.Shortcut = Shortcut.CtrlI;
      this.mnuFileImport.Text = "Import";
      this.mnuFileImport.Click += new EventHandler(this.mnuFileImport_Click);
      // 
      // mnuFileExport
      // 
      this.mnuFileExport.Index = 7;
      this.mnuFileExport.Shortcut = Shortcut.CtrlE;
      this.mnuFileExport.Text = "Export";
      this.mnuFileExport.Click += new EventHandler(this.mnuFileExport_Click);
      // 
      // menuItem10
      // 
      this.menuItem10.Index = 8;
      this.menuItem10.Text = "-";
      // 
      // mnuFilePrint
      // 
      this.mnuFilePrint.Index = 9;
      this.mnuFilePrint.Shortcut = Shortcut.CtrlP;
      this.mnuFilePrint.Text = "Εκτύπωση";
      this.mnuFilePrint.Click += new EventHandler(this.mnuFilePrint_Click);
      // 
      // menuItem12
      // 
      this.menuItem12.Index = 10;
      this.menuItem12.Text = "-";
      // 
      // mnuFileClose
      // 
      this.mnuFileClose.Index = 11;
      this.mnuFileClose.Shortcut = Shortcut.CtrlW;
      this.mnuFileClose.Text = "Κλείσιμο";
      this.mnuFileClose.Click += new EventHandler(this.mnuFileClose_Click);
      // 
      // mnuFileExit
      // 
      this.mnuFileExit.Index = 12;
      this.mnuFileExit.Text = "Εξοδος";
      this.mnuFileExit.Click += new EventHandler(this.mnuFileExit_Click);
      // 
      // menuItem3
      // 
      this.menuItem3.Index = 1;
      this.menuItem3.MenuItems.AddRange(new MenuItem[] {
            this.mnuEditSelectAll,
            this.mnuSelectNext,
            this.mnuSelectPrev,
            this.menuItem5,
            this.mnuSelectNone});
      this.menuItem3.Text = "Επιλογή";
      // 
      // mnuEditSelectAll
      // 
      this.mnuEditSelectAll.Index = 0;
      this.mnuEditSelectAll.Shortcut = Shortcut.CtrlA;
      this.mnuEditSelectAll.Text = "Όλων";
      this.mnuEditSelectAll.Click += new EventHandler(this.mnuEditSelectAll_Click);
      // 
      // mnuSelectNext
      // 
      this.mnuSelectNext.Index = 1;
      this.mnuSelectNext.Text = "Επόμενο\tTab";
      this.mnuSelectNext.Click += new EventHandler(this.mnuSelectNext_Click);
      // 
      // mnuSelectPrev
      // 
      this.mnuSelectPrev.Index = 2;
      this.mnuSelectPrev.Text = "Προγούμενο\tShift+Tab";
      this.mnuSelectPrev.Click += new EventHandler(this.mnuSelectPrev_Click);
      // 
      // menuItem5
      // 
      this.menuItem5.Index = 3;
      this.menuItem5.Text = "-";
      // 
      // mnuSelectNone
      // 
      this.mnuSelectNone.Index = 4;
      this.mnuSelectNone.Shortcut = Shortcut.CtrlShiftA;
      this.mnuSelectNone.Text = "Κανένα";
      this.mnuSelectNone.Click += new EventHandler(this.mnuSelectNone_Click);
      // 
      // menuItem14
      // 
      this.menuItem14.Index = 2;
      this.menuItem14.MenuItems.AddRange(new MenuItem[] {
            this.mnuEditUndo,
            this.mnuEditRedo,
            this.menuItem4,
            this.mnuEditCut,
            this.mnuEditCopy,
            this.mnuEditPaste,
            this.mnuEditDelete,
            this.menuItem22,
            this.mnuEditDuplicate,
            this.menuItem24,
            this.mnuEditBringFront,
            this.mnuEditSendBack});
      this.menuItem14.Text = "Διόρθωση";
      // 
      // mnuEditUndo
      // 
      this.mnuEditUndo.Index = 0;
      this.mnuEditUndo.Shortcut = Shortcut.CtrlZ;
      this.mnuEditUndo.Text = "Αναίρεση";
      this.mnuEditUndo.Click += new EventHandler(this.mnuEditUndo_Click);
      // 
      // mnuEditRedo
      // 
      this.mnuEditRedo.Index = 1;
      this.mnuEditRedo.Shortcut = Shortcut.CtrlY;
      this.mnuEditRedo.Text = "Επανάληψη";
      this.mnuEditRedo.Click += new EventHandler(this.mnuEditRedo_Click);
      // 
      // menuItem4
      // 
      this.menuItem4.Index = 2;
      this.menuItem4.Text = "-";
      // 
      // mnuEditCut
      // 
      this.mnuEditCut.Index = 3;
      this.mnuEditCut.Text = "Αποκοπή\tCtrl+X";
      this.mnuEditCut.Click += new EventHandler(this.mnuEditCut_Click);
      // 
      // mnuEditCopy
      // 
      this.mnuEditCopy.Index = 4;
      this.mnuEditCopy.Text = "Αντιγραφή\tCtrl+C";
      this.mnuEditCopy.Click += new EventHandler(this.mnuEditCopy_Click);
      // 
      // mnuEditPaste
      // 
      this.mnuEditPaste.Index = 5;
      this.mnuEditPaste.Text = "Επικόλληση\tCtrl+V";
      this.mnuEditPaste.Click += new EventHandler(this.mnuEditPaste_Click);
      // 
      // mnuEditDelete
      // 
      this.mnuEditDelete.Index = 6;
      this.mnuEditDelete.Text = "Διαγραφή\tDel";
      this.mnuEditDelete.Click += new EventHandler(this.mnuEditDelete_Click);
      // 
      // menuItem22
      // 
      this.menuItem22.Index = 7;
      this.menuItem22.Text = "-";
      // 
      // mnuEditDuplicate
      // 
      this.mnuEditDuplicate.Index = 8;
      this.mnuEditDuplicate.Shortcut = Shortcut.CtrlD;
      this.mnuEditDuplicate.Text = "Δημιουργία αντιγράφου";
      this.mnuEditDuplicate.Click += new EventHandler(this.mnuEditDuplicate_Click);
      // 
      // menuItem24
      // 
      this.menuItem24.Index = 9;
      this.menuItem24.Text = "-";
      // 
      // mnuEditBringFront
      // 
      this.mnuEditBringFront.Index = 10;
      this.mnuEditBringFront.Shortcut = Shortcut.CtrlShiftF;
      this.mnuEditBringFront.Text = "Στο προσκήνιο";
      this.mnuEditBringFront.Click += new EventHandler(this.mnuEditBringFront_Click);
      // 
      // mnuEditSendBack
      // 
      this.mnuEditSendBack.Index = 11;
      this.mnuEditSendBack.Shortcut = Shortcut.CtrlShiftB;
      this.mnuEditSendBack.Text = "Στο παρασκήνιο";
      this.mnuEditSendBack.Click += new EventHandler(this.mnuEditSendBack_Click);
      // 
      // menuItem17
      // 
      this.menuItem17.Index = 3;
      this.menuItem17.MenuItems.AddRange(new MenuItem[] {
            this.mnuZoomIn,
            this.mnuZoomOut,
            this.mnuZoomReset,
            this.menuItem2,
            this.mnuZoomWidth,
            this.mnuZoomHeight,
            this.menuItem35,
            this.mnuShowGrid,
            this.mnuSnapToGrid,
            this.menuItem13,
            this.menuItem15});
      this.menuItem17.Text = "Εμφάνιση";
      // 
      // mnuZoomIn
      // 
      this.mnuZoomIn.Index = 0;
      this.mnuZoomIn.Text = "Zoom In\tCtrl++";
      this.mnuZoomIn.Click += new EventHandler(this.mnuZoomIn_Click);
      // 
      // mnuZoomOut
      // 
      this.mnuZoomOut.Index = 1;
      this.mnuZoomOut.Text = "Zoom Out\tCtrl+-";
      this.mnuZoomOut.Click += new EventHandler(this.mnuZoomOut_Click);
      // 
      // mnuZoomReset
      // 
      this.mnuZoomReset.Index = 2;
      this.mnuZoomReset.Shortcut = Shortcut.Ctrl0;
      this.mnuZoomReset.Text = "Zoom 100%";
      this.mnuZoomReset.Click += new EventHandler(this.mnuZoomReset_Click);
      // 
      // menuItem2
      // 
      this.menuItem2.Index = 3;
      this.menuItem2.Text = "-";
      // 
      // mnuZoomWidth
      // 
      this.mnuZoomWidth.Index = 4;
      this.mnuZoomWidth.Text = "Zoom σε πλάτος";
      this.mnuZoomWidth.Click += new EventHandler(this.mnuZoomWidth_Click);
      // 
      // mnuZoomHeight
      // 
      this.mnuZoomHeight.Index = 5;
      this.mnuZoomHeight.Text = "Zoom σε ύψος";
      this.mnuZoomHeight.Click += new EventHandler(this.mnuZoomHeight_Click);
      // 
      // menuItem35
      // 
      this.menuItem35.Index = 6;
      this.menuItem35.Text = "-";
      // 
      // mnuShowGrid
      // 
      this.mnuShowGrid.Index = 7;
      this.mnuShowGrid.Text = "Εμφάνιση πλέγματος";
      this.mnuShowGrid.Click += new EventHandler(this.mnuShowGrid_Click);
      // 
      // mnuSnapToGrid
      // 
      this.mnuSnapToGrid.Index = 8;
      this.mnuSnapToGrid.Text = "Συγκράτηση στο πλέγμα";
      this.mnuSnapToGrid.Click += new EventHandler(this.mnuSnapToGrid_Click);
      // 
      // menuItem13
      // 
      this.menuItem13.Index = 9;
      this.menuItem13.Text = "-";
      // 
      // menuItem15
      // 
      this.menuItem15.Index = 10;
      this.menuItem15.MenuItems.AddRange(new MenuItem[] {
            this.mnuReplications1,
            this.mnuReplications2,
            this.mnuReplications3,
            this.mnuReplications5,
            this.mnuReplications10,
            this.mnuReplications15,
            this.mnuReplications20,
            this.mnuReplications30,
            this.mnuReplications50});
      this.menuItem15.Text = "Πολλαπλές εγγραφές";
      // 
      // mnuReplications1
      // 
      this.mnuReplications1.Index = 0;
      this.mnuReplications1.Text = "1";
      this.mnuReplications1.Click += new EventHandler(this.mnuReplications1_Click);
      // 
      // mnuReplications2
      // 
      this.mnuReplications2.Index = 1;
      this.mnuReplications2.Text = "2";
      this.mnuReplications2.Click += new EventHandler(this.mnuReplications2_Click);
      // 
      // mnuReplications3
      // 
      this.mnuReplications3.Index = 2;
      this.mnuReplications3.Text = "3";
      this.mnuReplications3.Click += new EventHandler(this.mnuReplications3_Click);
      // 
      // mnuReplications5
      // 
      this.mnuReplications5.Index = 3;
      this.mnuReplications5.Text = "5";
      this.mnuReplications5.Click += new EventHandler(this.mnuReplications5_Click);
      // 
      // mnuReplications10
      // 
      this.mnuReplications10.Index = 4;
      this.mnuReplications10.Text = "10";
      this.mnuReplications10.Click += new EventHandler(this.mnuReplications10_Click);
      // 
      // mnuReplications15
      // 
      this.mnuReplications15.Index = 5;
      this.mnuReplications15.Text = "15";
      this.mnuReplications15.Click += new EventHandler(this.mnuReplications15_Click);
      // 
      // mnuReplications20
      // 
      this.mnuReplications20.Index = 6;
      this.mnuReplications20.Text = "20";
      this.mnuReplications20.Click += new EventHandler(this.mnuReplications20_Click);
      // 
      // mnuReplications30
      // 
      this.mnuReplications30.Index = 7;
      this.mnuReplications30.Text = "30";
      this.mnuReplications30.Click += new EventHandler(this.mnuReplications30_Click);
      // 
      // mnuReplications50
      // 
      this.mnuReplications50.Index = 8;
      this.mnuReplications50.Text = "50";
      this.mnuReplications50.Click += new EventHandler(this.mnuReplications50_Click);
      // 
      // menuItem11
      // 
      this.menuItem11.Index = 4;
      this.menuItem11.MenuItems.AddRange(new MenuItem[] {
            this.mnuViewToolbox,
            this.mnuViewProperties,
            this.menuItem40,
            this.mnuLabelWizzard});
      this.menuItem11.Text = "Εργαλεία";
      // 
      // mnuViewToolbox
      // 
      this.mnuViewToolbox.Index = 0;
      this.mnuViewToolbox.Text = "Εργαλειοθήκη";
      this.mnuViewToolbox.Click += new EventHandler(this.mnuViewToolbox_Click);
      // 
      // mnuViewProperties
      // 
      this.mnuViewProperties.Index = 1;
      this.mnuViewProperties.Text = "Ιδιότητες";
      this.mnuViewProperties.Click += new EventHandler(this.mnuViewProperties_Click);
      // 
      // menuItem40
      // 
      this.menuItem40.Index = 2;
      this.menuItem40.Text = "-";
      // 
      // mnuLabelWizzard
      // 
      this.mnuLabelWizzard.Index = 3;
      this.mnuLabelWizzard.Text = "Ετικετομάγος...";
      this.mnuLabelWizzard.Click += new EventHandler(this.mnuLabelWizzard_Click);
      // 
      // menuItem9
      // 
      this.menuItem9.Index = 5;
      this.menuItem9.MdiList = true;
      this.menuItem9.Text = "Παράθυρο";
      // 
      // menuItem8
      // 
      this.menuItem8.Index = 6;
      this.menuItem8.MenuItems.AddRange(new MenuItem[] {
            this.mnuAbout});
      this.menuItem8.Text = "Βοήθεια";
      // 
      // mnuAbout
      // 
      this.mnuAbout.Index = 0;
      this.mnuAbout.Text = "Σχετικά...";
      this.mnuAbout.Click += new EventHandler(this.mnuAbout_Click);
      // 
      // pnlToolbox
      // 
      this.pnlToolbox.Controls.Add(this.lstInsertables);
      this.pnlToolbox.Controls.Add(this.cmbDomain);
      this.pnlToolbox.Controls.Add(this.chkToolboxPinned);
      this.pnlToolbox.Controls.Add(this.lblToolboxHeader);
      this.pnlToolbox.Dock = DockStyle.Left;
      this.pnlToolbox.Location = new Point(0, 0);
      this.pnlToolbox.Name = "pnlToolbox";
      this.pnlToolbox.Size = new Size(200, 691);
      this.pnlToolbox.TabIndex = 1;
      // 
      // lstInsertables
      // 
      this.lstInsertables.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
      this.lstInsertables.Columns.AddRange(new ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
      this.lstInsertables.FullRowSelect = true;
      this.lstInsertables.HeaderStyle = ColumnHeaderStyle.Nonclickable;
      this.lstInsertables.HideSelection = false;
      this.lstInsertables.LabelWrap = false;
      this.lstInsertables.Location = new Point(0, 45);
      this.lstInsertables.MultiSelect = false;
      this.lstInsertables.Name = "lstInsertables";
      this.lstInsertables.Size = new Size(200, 646);
      this.lstInsertables.TabIndex = 3;
      this.lstInsertables.UseCompatibleStateImageBehavior = false;
      this.lstInsertables.View = View.Details;
      this.lstInsertables.ItemDrag += new ItemDragEventHandler(this.lstInsertables_ItemDrag);
      // 
      // columnHeader1
      // 
      this.columnHeader1.Width = 188;
      // 
      // columnHeader2
      // 
      this.columnHeader2.Width = 120;
      // 
      // cmbDomain
      // 
      this.cmbDomain.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
      this.cmbDomain.BackColor = SystemColors.InactiveCaptionText;
      this.cmbDomain.DropDownHeight = 400;
      this.cmbDomain.DropDownStyle = ComboBoxStyle.DropDownList;
      this.cmbDomain.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(161)));
      this.cmbDomain.FormattingEnabled = true;
      this.cmbDomain.IntegralHeight = false;
      this.cmbDomain.Location = new Point(0, 24);
      this.cmbDomain.MaxDropDownItems = 30;
      this.cmbDomain.Name = "cmbDomain";
      this.cmbDomain.Size = new Size(200, 23);
      this.cmbDomain.TabIndex = 4;
      this.cmbDomain.SelectedIndexChanged += new EventHandler(this.cmbDomain_SelectedIndexChanged);
      // 
      // chkToolboxPinned
      // 
      this.chkToolboxPinned.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
      this.chkToolboxPinned.AutoSize = true;
      this.chkToolboxPinned.BackColor = SystemColors.ControlDarkDark;
      this.chkToolboxPinned.FlatStyle = FlatStyle.Popup;
      this.chkToolboxPinned.ForeColor = SystemColors.ControlLightLight;
      this.chkToolboxPinned.Location = new Point(181, 7);
      this.chkToolboxPinned.Name = "chkToolboxPinned";
      this.chkToolboxPinned.Size = new Size(13, 12);
      this.chkToolboxPinned.TabIndex = 1;
      this.chkToolboxPinned.UseVisualStyleBackColor = false;
      // 
      // lblToolboxHeader
      // 
      this.lblToolboxHeader.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
      this.lblToolboxHeader.BackColor = SystemColors.ControlDarkDark;
      this.lblToolboxHeader.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
      this.lblToolboxHeader.ForeColor = SystemColors.ControlLightLight;
      this.lblToolboxHeader.Location = new Point(0, 0);
      this.lblToolboxHeader.Name = "lblToolboxHeader";
      this.lblToolboxHeader.Padding = new Padding(5, 0, 0, 0);
      this.lblToolboxHeader.Size = new Size(200, 25);
      this.lblToolboxHeader.TabIndex = 0;
      this.lblToolboxHeader.Text = "Εργαλειοθήκη";
      this.lblToolboxHeader.TextAlign = ContentAlignment.MiddleLeft;
      // 
      // splToolbox
      // 
      this.splToolbox.Location = new Point(200, 0);
      this.splToolbox.Name = "splToolbox";
      this.splToolbox.Size = new Size(6, 691);
      this.splToolbox.TabIndex = 2;
      this.splToolbox.TabStop = false;
      this.splToolbox.MouseEnter += new EventHandler(this.splToolbox_MouseEnter);
      // 
      // pnlProperties
      // 
      this.pnlProperties.Controls.Add(this.pnlPropertiesHost);
      this.pnlProperties.Controls.Add(this.chkPropertiesPinned);
      this.pnlProperties.Controls.Add(this.lblPropertiesHeader);
      this.pnlProperties.Dock = DockStyle.Right;
      this.pnlProperties.Location = new Point(786, 0);
      this.pnlProperties.Name = "pnlProperties";
      this.pnlProperties.Size = new Size(230, 691);
      this.pnlProperties.TabIndex = 3;
      // 
      // pnlPropertiesHost
      // 
      this.pnlPropertiesHost.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
      this.pnlPropertiesHost.AutoScroll = true;
      this.pnlPropertiesHost.Location = new Point(0, 24);
      this.pnlPropertiesHost.Name = "pnlPropertiesHost";
      this.pnlPropertiesHost.Size = new Size(230, 667);
      this.pnlPropertiesHost.TabIndex = 4;
      // 
      // chkPropertiesPinned
      // 
      this.chkPropertiesPinned.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
      this.chkPropertiesPinned.AutoSize = true;
      this.chkPropertiesPinned.BackColor = SystemColors.ControlDarkDark;
      this.chkPropertiesPinned.FlatStyle = FlatStyle.Popup;
      this.chkPropertiesPinned.ForeColor = SystemColors.ControlLightLight;
      this.chkPropertiesPinned.Location = new Point(207, 7);
      this.chkPropertiesPinned.Name = "chkPropertiesPinned";
      this.chkPropertiesPinned.Size = new Size(13, 12);
      this.chkPropertiesPinned.TabIndex = 3;
      this.chkPropertiesPinned.UseVisualStyleBackColor = false;
      // 
      // lblPropertiesHeader
      // 
      this.lblPropertiesHeader.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
      this.lblPropertiesHeader.BackColor = SystemColors.ControlDarkDark;
      this.lblPropertiesHeader.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
      this.lblPropertiesHeader.ForeColor = SystemColors.ControlLightLight;
      this.lblPropertiesHeader.Location = new Point(0, 0);
      this.lblPropertiesHeader.Name = "lblPropertiesHeader";
      this.lblPropertiesHeader.Padding = new Padding(5, 0, 0, 0);
      this.lblPropertiesHeader.Size = new Size(230, 25);
      this.lblPropertiesHeader.TabIndex = 2;
      this.lblPropertiesHeader.Text = "Ιδιότητες";
      this.lblPropertiesHeader.TextAlign = ContentAlignment.MiddleLeft;
      // 
      // splProperties
      // 
      this.splProperties.Dock = DockStyle.Right;
      this.splProperties.Location = new Point(780, 0);
      this.splProperties.Name = "splProperties";
      this.splProperties.Size = new Size(6, 691);
      this.splProperties.TabIndex = 4;
      this.splProperties.TabStop = false;
      this.splProperties.MouseEnter += new EventHandler(this.splProperties_MouseEnter);
      // 
      // statusBar
      // 
      this.statusBar.Location = new Point(0, 691);
      this.statusBar.Name = "statusBar";
      this.statusBar.Panels.AddRange(new StatusBarPanel[] {
            this.statMessage,
            this.statLocation,
            this.statUser,
            this.statPrinter,
            this.statWorkingDate});
      this.statusBar.ShowPanels = true;
      this.statusBar.Size = new Size(1016, 22);
      this.statusBar.TabIndex = 6;
      // 
      // statMessage
      // 
      this.statMessage.AutoSize = StatusBarPanelAutoSize.Spring;
      this.statMessage.Name = "statMessage";
      this.statMessage.Width = 599;
      // 
      // statLocation
      // 
      this.statLocation.Alignment = HorizontalAlignment.Center;
      this.statLocation.Name = "statLocation";
      this.statLocation.ToolTipText = "Τοποθεσία δεδομένων";
      // 
      // statUser
      // 
      this.statUser.Alignment = HorizontalAlignment.Center;
      this.statUser.Name = "statUser";
      this.statUser.ToolTipText = "Χρήστης";
      // 
      // statPrinter
      // 
      this.statPrinter.Alignment = HorizontalAlignment.Center;
      this.statPrinter.Name = "statPrinter";
      this.statPrinter.ToolTipText = "Εκτυπωτής";
      // 
      // statWorkingDate
      // 
      this.statWorkingDate.Alignment = HorizontalAlignment.Center;
      this.statWorkingDate.Name = "statWorkingDate";
      this.statWorkingDate.ToolTipText = "Ημ/νία εργασίας";
      // 
      // EditorParentForm
      // 
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.ClientSize = new Size(1016, 713);
      this.Controls.Add(this.splProperties);
      this.Controls.Add(this.pnlProperties);
      this.Controls.Add(this.splToolbox);
      this.Controls.Add(this.pnlToolbox);
      this.Controls.Add(this.statusBar);
      this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
      this.IsMdiContainer = true;
      this.Menu = this.mainMenu1;
      this.Name = "EditorParentForm";
      this.Text = "ΒΕΛΤΑΞ Φόρμες Εκτύπωσης";
      this.WindowState = FormWindowState.Maximized;
      this.pnlToolbox.ResumeLayout(false);
      this.pnlToolbox.PerformLayout();
      this.pnlProperties.ResumeLayout(false);
      this.pnlProperties.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.statMessage)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.statLocation)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.statUser)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.statPrinter)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.statWorkingDate)).EndInit();
      this.ResumeLayout(false);
    }
    #endregion

    /// <summary>
    /// A dialog bound to the ModelBase built in save(). It shows the domain title and edits CODE
    /// and TITLE in place, each with a validator. The environment is kept so that code validation
    /// can reach the forms and labels tables.
    /// </summary>
    private class FormSaveForm : QuarofenForm
    {
      private QuarofenEnvironment environment;

      public FormSaveForm(QuarofenEnvironment environment)
      {
        this.environment = environment;
        postInit();
      }

      private void postInit()
      {
        SetSize(6, 50);
        Text = "Αποθήκευση";
        Say(1, 1, "Τύπος");
        Show(1, 12, 30, "DOMAIN_TITLE");
        Say(2, 1, "Κωδικός");
        Get(2, 12, 4, "CODE", validateCode);
        Say(2, 18, "(? = επόμενος)");
        Say(3, 1, "Τίτλος");
        Get(3, 12, 30, "TITLE", validateTitle);
        ShowMenu(new string[] { "OK", "Ακυρο" });
      }

      /// <summary>
      /// Rejects an empty code. A '?' is replaced by the next code from NextCodeStrategy, computed
      /// among the records that share the model's PREFIX in the table the LABELS flag selects. Any
      /// other code is accepted as typed; an existing code is handled later in save().
      /// </summary>
      private bool validateCode(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
      {
        if (text.Length == 0)
          return false;

        IModel model = (IModel)boundObj;
        bool labels = Cv.ToBool(model["LABELS"]);
        string prefix = Cv.ToString(model["PREFIX"]);

        Table tbl;
        if (!labels)
          tbl = environment.RootTables.PrintForms;
        else
          tbl = environment.RootTables.PrintLabels;

        if (text == "?")
        {
          NextCodeStrategy codeStrategy = new NextCodeStrategy(tbl, "CODE", "?", "PREFIX = " + tbl.Database.Driver.FormatString(prefix));
          text = codeStrategy.GetNextCode();
        }
        return true;
      }

      /// <summary>
      /// A title needs at least one character.
      /// </summary>
      private bool validateTitle(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
      {
        return text.Length > 0;
      }
    }
  }
}

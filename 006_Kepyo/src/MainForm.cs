/*
 * Runs the program's main MDI window, which works on one company and year at a time to build
 * annual summary files and MYF packages and to show them. When the window is first shown,
 * onStartup takes the user through connection, root database, license, user, company and year
 * selection. Each choice is stored in a shared KepyoEnvironment, and its change events keep the
 * title and status bar up to date. If any step is cancelled or fails, the application closes
 * without asking. The menu handlers then work on environment.KepyoTables, the open
 * company-and-year database, and read or save its CompanySettings. Every report goes through
 * Executor in the same order: criteria, then output, then execute.
 */
using EvriRio;
using Gl;
using Em;
using Sx;
using Kepyo.MYF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using EvriRio.DAL;
using EvriRio.Reports.Executor;

namespace Kepyo
{
    /// <summary>
    /// MDI container form. Nothing that depends on a session works before OnShown has completed
    /// onStartup, because environment and its databases are only filled in there.
    /// </summary>
    public class MainForm : System.Windows.Forms.Form
    {
        #region Members

        /// <summary>
        /// Created on first use and reused. A form shown with ShowDialog is hidden, not disposed,
        /// when it closes, so the same instance can be shown again.
        /// </summary>
        private CalculatorForm calculatorForm;
        /// <summary>
        /// First created in onStartup once the root tables are open. mnuShowCalendar_Click creates
        /// a new one if the user has closed this one, because closing an MDI child disposes it.
        /// </summary>
        private CalendarForm calendarForm;
        /// <summary>
        /// Shared session state: connection, root and company databases, license, user, company,
        /// year and default printer. Its change events are wired in onStartup before any of these
        /// values is set.
        /// </summary>
        private KepyoEnvironment environment;

        /// <summary>
        /// Set only when startup fails, so that OnClosing closes the window without the exit
        /// confirmation.
        /// </summary>
        private bool forcedClosing;

        /// <summary>
        /// Owns mainMenu through the MainMenu(IContainer) constructor and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.StatusBar statusBar;
        private System.Windows.Forms.StatusBarPanel statMessage;
        private System.Windows.Forms.StatusBarPanel statCompany;
        private System.Windows.Forms.StatusBarPanel statUser;
        private System.Windows.Forms.StatusBarPanel statYear;
        private System.Windows.Forms.MainMenu mainMenu;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem31;
        private System.Windows.Forms.MenuItem mnuHelperEditCompany;
        private System.Windows.Forms.MenuItem mnuClosingChangeYear;
        private System.Windows.Forms.MenuItem mnuClosingChangeCompany;
        private System.Windows.Forms.MenuItem menuItem111;
        private System.Windows.Forms.MenuItem mnuShowCalculator;
        private System.Windows.Forms.MenuItem mnuShowCalendar;
        private System.Windows.Forms.MenuItem mnuShowSelectedPrinter;
        private System.Windows.Forms.MenuItem menuItem8;
        private System.Windows.Forms.MenuItem mnuAbout;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem mnuCreateTimOnScreen;
        private System.Windows.Forms.MenuItem mnuCreatePisOnScreen;
        private System.Windows.Forms.MenuItem mnuShowTimFromFile;
        private System.Windows.Forms.MenuItem mnuShowPisFromFile;
        private System.Windows.Forms.MenuItem menuItem11;
        private System.Windows.Forms.MenuItem mnuCreateTimOnFile;
        private System.Windows.Forms.MenuItem mnuCreatePisOnFile;
        private System.Windows.Forms.MenuItem menuItem14;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem mnuExit;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem mnuVatExemptedTxns;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.MenuItem mnuMyfShowCurrent;
        private System.Windows.Forms.MenuItem mnuMyfSaveCurrent;
        private System.Windows.Forms.MenuItem menuItem10;
        private System.Windows.Forms.MenuItem mnuMyfShowXmlFile;
        private System.Windows.Forms.MenuItem mnuMyfSendXmlFile;
        private System.Windows.Forms.MenuItem mnuMyfPackageStatus;
        private System.Windows.Forms.MenuItem menuItem7;
        private System.Windows.Forms.MenuItem mnuEditMyf;
        private System.Windows.Forms.StatusBarPanel statConnection;
        private System.Windows.Forms.StatusBarPanel statPrinter;

        #endregion

        #region Ctor/Dtor

        /// <summary>
        /// Windows Forms needs a single-threaded apartment. EnableVisualStyles has to run before
        /// the first control is created, which happens in the MainForm constructor.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.DoEvents();
            Application.Run(new MainForm());
        }

        /// <summary>
        /// Only builds the controls. Session setup is left to OnShown so that the startup dialogs
        /// have a visible owner window.
        /// </summary>
        public MainForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// The status bar panels are, in order: message (springs to fill the width), connection,
        /// company, year, user and printer. The environment_* handlers fill them. KeyPreview lets
        /// OnKeyPress see Escape before focused child controls do. The F2, F3 and F4 shortcuts
        /// belong to the calculator, calendar and printer items.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.statMessage = new System.Windows.Forms.StatusBarPanel();
            this.statConnection = new System.Windows.Forms.StatusBarPanel();
            this.statCompany = new System.Windows.Forms.StatusBarPanel();
            this.statYear = new System.Windows.Forms.StatusBarPanel();
            this.statUser = new System.Windows.Forms.StatusBarPanel();
            this.statPrinter = new System.Windows.Forms.StatusBarPanel();
            this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.mnuExit = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.mnuCreateTimOnScreen = new System.Windows.Forms.MenuItem();
            this.mnuCreatePisOnScreen = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.mnuCreateTimOnFile = new System.Windows.Forms.MenuItem();
            this.mnuCreatePisOnFile = new System.Windows.Forms.MenuItem();
            this.menuItem14 = new System.Windows.Forms.MenuItem();
            this.mnuShowTimFromFile = new System.Windows.Forms.MenuItem();
            this.mnuShowPisFromFile = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.mnuMyfShowCurrent = new System.Windows.Forms.MenuItem();
            this.mnuMyfSaveCurrent = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.mnuMyfShowXmlFile = new System.Windows.Forms.MenuItem();
            this.mnuMyfSendXmlFile = new System.Windows.Forms.MenuItem();
            this.mnuMyfPackageStatus = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.mnuEditMyf = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.mnuVatExemptedTxns = new System.Windows.Forms.MenuItem();
            this.menuItem31 = new System.Windows.Forms.MenuItem();
            this.mnuHelperEditCompany = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.mnuClosingChangeYear = new System.Windows.Forms.MenuItem();
            this.mnuClosingChangeCompany = new System.Windows.Forms.MenuItem();
            this.menuItem111 = new System.Windows.Forms.MenuItem();
            this.mnuShowCalculator = new System.Windows.Forms.MenuItem();
            this.mnuShowCalendar = new System.Windows.Forms.MenuItem();
            this.mnuShowSelectedPrinter = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.mnuAbout = new System.Windows.Forms.MenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.statMessage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statConnection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statCompany)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statYear)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statUser)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statPrinter)).BeginInit();
            this.SuspendLayout();
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 703);
            this.statusBar.Name = "statusBar";
            this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statMessage,
            this.statConnection,
            this.statCompany,
            this.statYear,
            this.statUser,
            this.statPrinter});
            this.statusBar.ShowPanels = true;
            this.statusBar.Size = new System.Drawing.Size(1016, 22);
            this.statusBar.TabIndex = 2;
            // 
            // statMessage
            // 
            this.statMessage.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.statMessage.Name = "statMessage";
            this.statMessage.Width = 449;
            // 
            // statConnection
            // 
            this.statConnection.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.statConnection.Name = "statConnection";
            this.statConnection.ToolTipText = "Σύνδεση";
            // 
            // statCompany
            // 
            this.statCompany.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.statCompany.Name = "statCompany";
            this.statCompany.ToolTipText = "Εταιρία";
            this.statCompany.Width = 200;
            // 
            // statYear
            // 
            this.statYear.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.statYear.Name = "statYear";
            this.statYear.ToolTipText = "Ετος χρήσης";
            this.statYear.Width = 50;
            // 
            // statUser
            // 
            this.statUser.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.statUser.Name = "statUser";
            this.statUser.ToolTipText = "Χρήστης";
            // 
            // statPrinter
            // 
            this.statPrinter.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.statPrinter.Name = "statPrinter";
            this.statPrinter.ToolTipText = "Εκτυπωτής";
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem3,
            this.menuItem1,
            this.menuItem6,
            this.menuItem2,
            this.menuItem31,
            this.menuItem111});
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 0;
            this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuExit});
            this.menuItem3.Text = "Αρχεία";
            // 
            // mnuExit
            // 
            this.mnuExit.Index = 0;
            this.mnuExit.Text = "Εξοδος";
            this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 1;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuCreateTimOnScreen,
            this.mnuCreatePisOnScreen,
            this.menuItem11,
            this.mnuCreateTimOnFile,
            this.mnuCreatePisOnFile,
            this.menuItem14,
            this.mnuShowTimFromFile,
            this.mnuShowPisFromFile});
            this.menuItem1.Text = "Ετήσιες Συγκεντρωτικές";
            // 
            // mnuCreateTimOnScreen
            // 
            this.mnuCreateTimOnScreen.Index = 0;
            this.mnuCreateTimOnScreen.Text = "Συγκ. Πωλήσεων σε οθόνη";
            this.mnuCreateTimOnScreen.Click += new System.EventHandler(this.mnuCreateTimOnScreen_Click);
            // 
            // mnuCreatePisOnScreen
            // 
            this.mnuCreatePisOnScreen.Index = 1;
            this.mnuCreatePisOnScreen.Text = "Συγκ. Πιστωτικών σε οθόνη";
            this.mnuCreatePisOnScreen.Click += new System.EventHandler(this.mnuCreatePisOnScreen_Click);
            // 
            // menuItem11
            // 
            this.menuItem11.Index = 2;
            this.menuItem11.Text = "-";
            // 
            // mnuCreateTimOnFile
            // 
            this.mnuCreateTimOnFile.Index = 3;
            this.mnuCreateTimOnFile.Text = "Συγκ. Πωλήσεων σε αρχείο";
            this.mnuCreateTimOnFile.Click += new System.EventHandler(this.mnuCreateTimOnFile_Click);
            // 
            // mnuCreatePisOnFile
            // 
            this.mnuCreatePisOnFile.Index = 4;
            this.mnuCreatePisOnFile.Text = "Συγκ. Πιστωτικών σε αρχείο";
            this.mnuCreatePisOnFile.Click += new System.EventHandler(this.mnuCreatePisOnFile_Click);
            // 
            // menuItem14
            // 
            this.menuItem14.Index = 5;
            this.menuItem14.Text = "-";
            // 
            // mnuShowTimFromFile
            // 
            this.mnuShowTimFromFile.Index = 6;
            this.mnuShowTimFromFile.Text = "Εμφάνιση Συγκ. Πωλήσεων από αρχείο";
            this.mnuShowTimFromFile.Click += new System.EventHandler(this.mnuShowTimFromFile_Click);
            // 
            // mnuShowPisFromFile
            // 
            this.mnuShowPisFromFile.Index = 7;
            this.mnuShowPisFromFile.Text = "Εμφάνιση Συγκ. Πιστωτικών από αρχείο";
            this.mnuShowPisFromFile.Click += new System.EventHandler(this.mnuShowPisFromFile_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 2;
            this.menuItem6.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuMyfShowCurrent,
            this.mnuMyfSaveCurrent,
            this.menuItem7,
            this.mnuMyfShowXmlFile,
            this.mnuMyfSendXmlFile,
            this.mnuMyfPackageStatus,
            this.menuItem10,
            this.mnuEditMyf});
            this.menuItem6.Text = "Νέες Συγκεντρωτικές";
            // 
            // mnuMyfShowCurrent
            // 
            this.mnuMyfShowCurrent.Index = 0;
            this.mnuMyfShowCurrent.Text = "Εμφάνιση στοιχείων σε οθόνη";
            this.mnuMyfShowCurrent.Click += new System.EventHandler(this.mnuMyfShowCurrent_Click);
            // 
            // mnuMyfSaveCurrent
            // 
            this.mnuMyfSaveCurrent.Index = 1;
            this.mnuMyfSaveCurrent.Text = "Αποθήκευση στοιχείων σε αρχείο";
            this.mnuMyfSaveCurrent.Click += new System.EventHandler(this.mnuMyfSaveCurrent_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Index = 2;
            this.menuItem7.Text = "-";
            // 
            // mnuMyfShowXmlFile
            // 
            this.mnuMyfShowXmlFile.Index = 3;
            this.mnuMyfShowXmlFile.Text = "Εμφάνιση αρχείου στην αθόνη";
            this.mnuMyfShowXmlFile.Click += new System.EventHandler(this.mnuMyfShowXmlFile_Click);
            // 
            // mnuMyfSendXmlFile
            // 
            this.mnuMyfSendXmlFile.Index = 4;
            this.mnuMyfSendXmlFile.Text = "Αποστολή αρχείου στην Γ.Γ.Π.Σ.";
            this.mnuMyfSendXmlFile.Click += new System.EventHandler(this.mnuMyfSendXmlFile_Click);
            // 
            // mnuMyfPackageStatus
            // 
            this.mnuMyfPackageStatus.Index = 5;
            this.mnuMyfPackageStatus.Text = "Κατάσταση πακέτου από Γ.Γ.Π.Σ.";
            this.mnuMyfPackageStatus.Click += new System.EventHandler(this.mnuMyfPackageStatus_Click);
            // 
            // menuItem10
            // 
            this.menuItem10.Index = 6;
            this.menuItem10.Text = "-";
            // 
            // mnuEditMyf
            // 
            this.mnuEditMyf.Index = 7;
            this.mnuEditMyf.Text = "Διόρθωση αρχείου";
            this.mnuEditMyf.Click += new System.EventHandler(this.mnuEditMyf_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 3;
            this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuVatExemptedTxns});
            this.menuItem2.Text = "Εκτυπώσεις";
            // 
            // mnuVatExemptedTxns
            // 
            this.mnuVatExemptedTxns.Index = 0;
            this.mnuVatExemptedTxns.Text = "Απαλλασσόμενες συναλλαγές";
            this.mnuVatExemptedTxns.Click += new System.EventHandler(this.mnuVatExemptedTxns_Click);
            // 
            // menuItem31
            // 
            this.menuItem31.Index = 4;
            this.menuItem31.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuHelperEditCompany,
            this.menuItem5,
            this.mnuClosingChangeYear,
            this.mnuClosingChangeCompany});
            this.menuItem31.Text = "Βοηθητικά";
            // 
            // mnuHelperEditCompany
            // 
            this.mnuHelperEditCompany.Index = 0;
            this.mnuHelperEditCompany.Text = "Εταιρία";
            this.mnuHelperEditCompany.Click += new System.EventHandler(this.mnuHelperEditCompany_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 1;
            this.menuItem5.Text = "-";
            // 
            // mnuClosingChangeYear
            // 
            this.mnuClosingChangeYear.Index = 2;
            this.mnuClosingChangeYear.Text = "Αλλαγή χρήσης";
            this.mnuClosingChangeYear.Click += new System.EventHandler(this.mnuClosingChangeYear_Click);
            // 
            // mnuClosingChangeCompany
            // 
            this.mnuClosingChangeCompany.Index = 3;
            this.mnuClosingChangeCompany.Text = "Αλλαγή εταιρίας";
            this.mnuClosingChangeCompany.Click += new System.EventHandler(this.mnuClosingChangeCompany_Click);
            // 
            // menuItem111
            // 
            this.menuItem111.Index = 5;
            this.menuItem111.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuShowCalculator,
            this.mnuShowCalendar,
            this.mnuShowSelectedPrinter,
            this.menuItem8,
            this.mnuAbout});
            this.menuItem111.Text = "Λοιπά";
            // 
            // mnuShowCalculator
            // 
            this.mnuShowCalculator.Index = 0;
            this.mnuShowCalculator.Shortcut = System.Windows.Forms.Shortcut.F2;
            this.mnuShowCalculator.Text = "Αριθμομηχανή";
            this.mnuShowCalculator.Click += new System.EventHandler(this.mnuShowCalculator_Click);
            // 
            // mnuShowCalendar
            // 
            this.mnuShowCalendar.Index = 1;
            this.mnuShowCalendar.Shortcut = System.Windows.Forms.Shortcut.F3;
            this.mnuShowCalendar.Text = "Ημερολόγιο";
            this.mnuShowCalendar.Click += new System.EventHandler(this.mnuShowCalendar_Click);
            // 
            // mnuShowSelectedPrinter
            // 
            this.mnuShowSelectedPrinter.Index = 2;
            this.mnuShowSelectedPrinter.Shortcut = System.Windows.Forms.Shortcut.F4;
            this.mnuShowSelectedPrinter.Text = "Αλλαγή εκτυπωτή";
            this.mnuShowSelectedPrinter.Click += new System.EventHandler(this.mnuShowSelectedPrinter_Click);
            // 
            // menuItem8
            // 
            this.menuItem8.Index = 3;
            this.menuItem8.Text = "-";
            // 
            // mnuAbout
            // 
            this.mnuAbout.Index = 4;
            this.mnuAbout.Text = "Σχετικά...";
            this.mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1016, 725);
            this.Controls.Add(this.statusBar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.KeyPreview = true;
            this.Menu = this.mainMenu;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ΦΟΙΝΙΞ Windows - Συγκεντρωτικές";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            ((System.ComponentModel.ISupportInitialize)(this.statMessage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statConnection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statCompany)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statYear)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statUser)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statPrinter)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #region Event handling overrides

        /// <summary>
        /// Escape (character 27) closes the main window only while no MDI child is open. It still
        /// goes through OnClosing, so the exit confirmation appears. Any other key passes to the
        /// base handler.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)27 && MdiChildren.Length == 0)
            {
                Close();
                return;
            }
            base.OnKeyPress(e);
        }

        /// <summary>
        /// Runs the whole startup sequence once, after the window is visible. If any step is
        /// refused, forcedClosing is set before Close so that the user is not asked to confirm an
        /// exit they did not choose.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            if (!onStartup())
            {
                forcedClosing = true;
                Close();
            }
        }

        /// <summary>
        /// The base handler runs first. After that, a normal close is cancelled if the user does
        /// not confirm. A forced close after a failed startup is never cancelled here.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!forcedClosing && !Quest.Confirm("Εξοδος - Είστε σίγουροι;", this))
                e.Cancel = true;
        }

        /// <summary>
        /// Databases are closed only after the window has actually closed. A cancelled close never
        /// reaches this point.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            onShutDown();
        }

        #endregion

        #region Session Management

        /// <summary>
        /// Returns false as soon as any selection is cancelled or any open fails. The values
        /// already set on environment stay in place, so onShutDown still closes whichever databases
        /// were opened. The order matters: each later selection reads what the earlier one stored,
        /// for example CompanySelection uses environment.User.LastCompany.
        /// </summary>
        private bool onStartup()
        {
            environment = new KepyoEnvironment();

            environment.DefaultPrinterChanged += environment_DefaultPrinterChanged;
            environment.LicenseChanged += environment_LicenseChanged;
            environment.ConnectionChanged += environment_ConnectionChanged;
            environment.RootTablesChanged += environment_RootExecEnvChanged;
            environment.UserChanged += environment_UserChanged;
            environment.CompanyChanged += environment_CompanyChanged;
            environment.YearChanged += environment_YearChanged;

            // Load printer and logging preferences
            LoggingLevel lvl;
            // The stored log level is parsed case-insensitively, so "error" and "Error" give the
            // same value. A missing key yields "Error", and any text that does not name a
            // LoggingLevel also falls back to Error.
            if (!Enum.TryParse(LocalStorage.LoadKey("LogLevel", "Error"), true, out lvl))
                lvl = LoggingLevel.Error;
            QuarofenLog.LoggingLevel = lvl;
            QuarofenLog.CategoriesFilter = LocalStorage.LoadKey("LogFilter", string.Empty);
            environment.DefaultPrinter = PrinterManager.LoadDefaultPrinter();

            // Set connection
            ConnectionPoint connPoint = QuarofenUi.SelectAndConnectToConnection(this);
            // A null result means no connection was chosen, and startup ends here.
            if (null == connPoint)
                return false;
            environment.Connection = connPoint;

            // Create and open fixed-path database (with login structure etc)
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

            // Load license
            EvriRio.License.QuarofenLicense lic = QuarofenUi.LoadAndVerifyLicense(environment.RootTables, QuarofenProgram.Kepyo, this);
            if (null == lic) return false;
            environment.License = lic;

            // The calendar is created here because it needs the root tables. It is not shown until
            // the user asks for it.
            calendarForm = new CalendarForm(environment.RootTables);

            // Get user
            UserRec user = QuarofenUi.UserSelection(environment.RootTables, this, UserRight.Kepyo, false);
            if (null == user)
                return false;
            environment.User = user;

            // Select company to work on
            Company comp = QuarofenUi.CompanySelection(
                environment.RootTables, environment.User,
                "Επιλογή εταιρίας", environment.User.LastCompany, this
                );
            // Setting Company raises CompanyChanged, which updates statCompany before the year is
            // chosen.
            if (null == comp) return false;
            environment.Company = comp;
            // The user's stored default year is prepared for the chosen company before the year is
            // picked. Its database is created if missing, opened and migrated to the current
            // scheme, then closed again. If the user has no default year for this company, the
            // company's newest Em year is prepared.
            try
            {
                // An exception from creating, opening or migrating this database is shown to the
                // user and ends startup.
                createDefaultDatabaseIfNeeded(comp);
            }
            catch (Exception ex)
            {
                Quest.Inform(ex.Message, this);
                return false;
            }

            // Select year to work on
            Year year = QuarofenUi.YearSelection(environment.RootTables, environment.User,
                environment.Company, "Επιλογή έτους", QuarofenProgram.Kepyo, false, EvriRio.Year.Current, this);
            if (null == year) return false;
            environment.Year = year;

            // Open company specific settings database
            if (!openCompanyAndYearDatabase(environment.Company, environment.Year))
                return false;

            return true;
        }

        /// <summary>
        /// The status bar panel shows the printer name exactly as stored in the environment.
        /// </summary>
        private void environment_DefaultPrinterChanged(object sender, EventArgs e)
        {
            statPrinter.Text = environment.DefaultPrinter;
        }

        /// <summary>
        /// A null user clears the panel instead of throwing.
        /// </summary>
        private void environment_UserChanged(object sender, EventArgs e)
        {
            statUser.Text = null == environment.User ? string.Empty : environment.User.UserName;
        }

        private void environment_RootExecEnvChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The title is rebuilt from a fixed prefix every time, so repeated license changes do not
        /// keep appending company names. This replaces the designer-set title.
        /// </summary>
        private void environment_LicenseChanged(object sender, EventArgs e)
        {
            Text = "ΦΟΙΝΙΞ Συγκεντρωτικές";
            if (null != environment.License)
                Text += " - " + environment.License.Company;
        }

        private void environment_ConnectionChanged(object sender, EventArgs e)
        {
            statConnection.Text = null == environment.Connection ? string.Empty : environment.Connection.Title;
        }

        private void environment_YearChanged(object sender, EventArgs e)
        {
            // ToString(true) gives the same text that is used elsewhere to sort and display years.
            statYear.Text = null == environment.Year ? string.Empty : environment.Year.ToString(true);
        }

        private void environment_CompanyChanged(object sender, EventArgs e)
        {
            statCompany.Text = null == environment.Company ? string.Empty : environment.Company.Name;
        }

        /// <summary>
        /// Prepares the year the user last used for this company. A null default year means nothing
        /// is prepared. An Empty one is replaced by the newest year that has an Em database. The
        /// database is always closed in finally, even if creation or migration throws, and the
        /// exception goes on to onStartup.
        /// </summary>
        private void createDefaultDatabaseIfNeeded(Company comp)
        {
            Year defaultYear = environment.RootTables.UserCmps.GetUserDefaultYear(environment.User.UserName, comp.Id, QuarofenProgram.Kepyo);
            if (null == defaultYear) return;
            // No year stored yet (the user has never opened Em): the company's newest Em year.
            if (defaultYear.Empty)
            {
                List<Year> emYears = environment.RootTables.Driver.GetExistingDatabasesYears(comp.Id, QuarofenProgram.Em.ToString());
                // Sorts descending by the year's text (b is compared with a). For example, "2021",
                // "2023", "2022" becomes "2023", "2022", "2021", and index 0 is then the newest
                // year. With no Em databases the current year is used.
                emYears.Sort((a, b) => string.Compare(b.ToString(true), a.ToString(true)));
                defaultYear = emYears.Count > 0 ? emYears[0] : EvriRio.Year.Current;
            }
            KepyoDatabase db = new KepyoDatabase(environment, comp.Id, defaultYear);
            try
            {
                if (!db.DatabaseExists())
                    db.CreateDatabase();
                db.OpenDatabase(true);
                // The migration runs while the database is open with the true flag, before the
                // database is closed again in finally.
                if (!db.IsCorrectScheme)
                    db.MigrateScheme(this);
            }
            finally
            {
                db.CloseDatabase();
            }
        }

        /// <summary>
        /// Opens the new database before touching the current one. If this fails, the previous
        /// KepyoTables, Company and Year stay in effect and false is returned. When the database is
        /// missing, the user is asked before it is created, and declining also returns false.
        /// Errors are shown in a read-only memo that includes the company id and year.
        /// </summary>
        private bool openCompanyAndYearDatabase(Company comp, Year year)
        {
            KepyoDatabase db = null;
            try
            {
                db = new KepyoDatabase(environment, comp.Id, year);

                if (!db.DatabaseExists())
                {
                    if (!Quest.Confirm("Η βάση δεδομένων δεν βρέθηκε. Να δημιουργηθεί;", this))
                        return false;
                    db.CreateDatabase();
                }

                db.OpenDatabase(false);
            }
            catch (Exception ex)
            {
                string msg = string.Format(
                    "Ανοιγμα βάσης δεδομένων εταιρίας {0}, έτους {1}\r\n" +
                    "Παρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n{2}",
                    comp.Id, year.ToString(true), ex.Message
                    );
                Quest.MemoEdit("Σφάλμα", ref msg, this, true);
                return false;
            }

            // Close current DB (if any)
            if (null != environment.KepyoTables)
                environment.KepyoTables.CloseDatabase();

            // Set new current database
            environment.KepyoTables = db;
            // Setting Company and Year raises their change events, which refresh the status bar
            // panels.
            environment.Company = comp;
            environment.Year = year;

            // Persists the choice, so that the next startup preselects this company, and
            // createDefaultDatabaseIfNeeded prepares this year.
            environment.User.LastCompany = environment.Company.Id;
            environment.User.Update();
            environment.RootTables.UserCmps.SetUserDefaultYear(environment.User.UserName, environment.Company.Id, QuarofenProgram.Kepyo, environment.Year);

            return true;
        }

        /// <summary>
        /// Refuses to run while any MDI child is open, because those windows would still be working
        /// on the old KepyoTables. The result of openCompanyAndYearDatabase is not needed: on
        /// failure, the old company and year simply remain current.
        /// </summary>
        private void changeCompany()
        {
            if (MdiChildren.Length != 0)
            {
                Quest.Inform("Κλείστε όλα τα παράθυρα πρώτα...", this);
                return;
            }

            Company comp = QuarofenUi.CompanySelection(
                environment.RootTables, environment.User,
                "Επιλογή εταιρίας", environment.Company.Id, this
                );

            if (null == comp)
                return;

            // A year must also be chosen for the new company. Cancelling here leaves everything
            // unchanged.
            Year year = QuarofenUi.YearSelection(environment.RootTables, environment.User, comp, "Επιλογή χρήσης", QuarofenProgram.Kepyo, false, environment.Year, this);
            if (null == year) return;

            openCompanyAndYearDatabase(comp, year);
        }

        /// <summary>
        /// Same rules as changeCompany, but keeps the current company. It passes true to
        /// YearSelection, while startup and changeCompany pass false.
        /// </summary>
        private void changeYear()
        {
            if (MdiChildren.Length != 0)
            {
                Quest.Inform("Κλείστε όλα τα παράθυρα πρώτα...", this);
                return;
            }

            Year year = QuarofenUi.YearSelection(environment.RootTables, environment.User, environment.Company, "Επιλογή χρήσης", QuarofenProgram.Kepyo, true, environment.Year, this);
            if (null == year) return;

            openCompanyAndYearDatabase(environment.Company, year);
        }

        /// <summary>
        /// The company database is closed before the root database. Either one is skipped if it was
        /// never opened, for example after an early startup failure.
        /// </summary>
        private void onShutDown()
        {
            if (null != environment.KepyoTables)
                environment.KepyoTables.CloseDatabase();
            if (null != environment.RootTables)
                environment.RootTables.CloseDatabase();
        }

        #endregion

        #region UI event handling

        #region Menus

        /// <summary>
        /// The settings editor works on the current company database as a non-modal MDI child.
        /// </summary>
        private void mnuHelperEditCompany_Click(object sender, EventArgs e)
        {
            SettingsForm form = new SettingsForm(environment.KepyoTables);
            form.FormClosed += new FormClosedEventHandler(settingsForm_FormClosed);
            form.MdiParent = this;
            form.Show();
        }

        /// <summary>
        /// Reloads CompanySettings once the editor closes, so that later menu actions such as
        /// createOneFile read the edited values.
        /// </summary>
        private void settingsForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            environment.KepyoTables.ReloadCompanySettings();
        }

        private void mnuClosingChangeYear_Click(object sender, EventArgs e)
        {
            changeYear();
        }

        private void mnuClosingChangeCompany_Click(object sender, EventArgs e)
        {
            changeCompany();
        }

        /// <summary>
        /// Modal dialog bound to F2. It is created once and shown again on each later use.
        /// </summary>
        private void mnuShowCalculator_Click(object sender, EventArgs e)
        {
            if (null == calculatorForm)
            {
                calculatorForm = new CalculatorForm();
            }
            calculatorForm.ShowDialog(this);
        }

        /// <summary>
        /// Does nothing until the root tables exist. Otherwise the calendar is re-created if it was
        /// closed, because it is a non-modal MDI child.
        /// </summary>
        private void mnuShowCalendar_Click(object sender, EventArgs e)
        {
            if (null == environment.RootTables)
                return;

            if (null == calendarForm || calendarForm.IsDisposed)
            {
                calendarForm = new CalendarForm(environment.RootTables);
                calendarForm.MdiParent = this;
            }

            calendarForm.Show();
        }

        /// <summary>
        /// A null or empty result means no printer was chosen, and the current one is kept. A new
        /// choice updates statPrinter through DefaultPrinterChanged and is also saved for the next
        /// startup.
        /// </summary>
        private void mnuShowSelectedPrinter_Click(object sender, EventArgs e)
        {
            string newPrinter = PrinterManager.LetUserSelectPrinter(this, environment.DefaultPrinter, "Εκτυπωτής Παραστατικών");
            if (null != newPrinter && newPrinter.Length > 0)
            {
                environment.DefaultPrinter = newPrinter;
                PrinterManager.SaveDefaultPrinter(newPrinter);
            }
        }

        /// <summary>
        /// Shows version information for this program.
        /// </summary>
        private void mnuAbout_Click(object sender, EventArgs e)
        {
            EvriRio.Version.Show(QuarofenProgram.Kepyo, this);
        }

        #endregion

        #endregion


        #region Sygkentrotikes

        /// <summary>
        /// The first argument of createOneFile selects screen (true) or file (false). The second
        /// selects the kind of summary; the menu text labels true as sales and false as credits.
        /// </summary>
        private void mnuCreateTimOnScreen_Click(object sender, EventArgs e)
        {
            createOneFile(true, true);
        }

        private void mnuCreatePisOnScreen_Click(object sender, EventArgs e)
        {
            createOneFile(true, false);
        }

        private void mnuCreateTimOnFile_Click(object sender, EventArgs e)
        {
            createOneFile(false, true);
        }

        private void mnuCreatePisOnFile_Click(object sender, EventArgs e)
        {
            createOneFile(false, false);
        }        

        /// <summary>
        /// Reads back the zip written by createOneFile for the same kind and shows it.
        /// </summary>
        private void mnuShowTimFromFile_Click(object sender, EventArgs e)
        {
            showOneFile(true);
        }

        private void mnuShowPisFromFile_Click(object sender, EventArgs e)
        {
            showOneFile(false);
        }

        /// <summary>
        /// Goes through OnClosing, so the exit confirmation is shown.
        /// </summary>
        private void mnuExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion

        #region Διάφορες Υποστηρικτικές

        /// <summary>
        /// Opens the exempt-transactions report through vatExemptedTxns.
        /// </summary>
        private void mnuVatExemptedTxns_Click(object sender, EventArgs e)
        {
            vatExemptedTxns();
        }

        #endregion

        #region MyF

        /// <summary>
        /// These handlers only forward to the MYF operations further down.
        /// </summary>
        private void mnuMyfShowCurrent_Click(object sender, EventArgs e)
        {
            showCurrentMyf();
        }

        private void mnuMyfSaveCurrent_Click(object sender, EventArgs e)
        {
            saveCurrentMyf();
        }

        private void mnuMyfShowXmlFile_Click(object sender, EventArgs e)
        {
            showPreviousMyf();
        }

        private void mnuMyfSendXmlFile_Click(object sender, EventArgs e)
        {
            sendMyf();
        }

        private void mnuMyfPackageStatus_Click(object sender, EventArgs e)
        {
            myfPackageStatus();
        }

        private void mnuEditMyf_Click(object sender, EventArgs e)
        {
            editMyf();
        }

        #endregion

        #region Generic Methods

        /// <summary>
        /// The header data edited by the user is saved to CompanySettings before any lines are
        /// generated, so the edits are kept even if generation later fails or finds nothing.
        /// On-screen output writes no file. File output replaces the zip at a fixed path built from
        /// the folder and zip name, after a confirmation if it already exists, and also writes a
        /// readable text copy.
        /// </summary>
        private void createOneFile(bool onScreen, bool is_tim)
        {
            // Let user edit data
            SyggHeaderData hData = new SyggHeaderData();
            hData.LoadFromString(environment.KepyoTables.CompanySettings.SygkentrotikesHeaderData);
            if (!hData.LetUserEditData(true, true, this))
                return;
            else
            {
                // Save modified header data
                environment.KepyoTables.CompanySettings.SygkentrotikesHeaderData = hData.SaveToString();
                environment.KepyoTables.Settings.Save(environment.KepyoTables.CompanySettings);
            }

            var exec = new SyggExec(environment, environment.KepyoTables.Company, environment.KepyoTables.Year, environment.KepyoTables.CompanySettings.KepyoLimit);
            string path = exec.GetFilesFolder(is_tim) + "\\" + exec.GetZipFileName(is_tim);
            // The overwrite warning is only needed for file output. Output to the screen leaves
            // the existing zip untouched.
            if (!onScreen && System.IO.File.Exists(path))
            {
                string zname = exec.GetZipFileName(is_tim);
                if (!Quest.Confirm($"Το αρχείο \"{zname}\" υπάρχει ήδη.\r\nΑν συνεχίσετε, το περιεχόμενό του θα χαθεί.\r\nΕίστε σίγουρος;", this))
                    return;
            }

            List<string> lines;
            try
            {
                // Lines are built from the customer and vendor sources configured in company
                // settings. Any exception is shown, and nothing is written.
                lines = exec.GenerateLines(is_tim, environment.KepyoTables.CompanySettings.CustsSygkentrotikesSource, environment.KepyoTables.CompanySettings.VendsSygkentrotikesSource, hData, this);
            }
            catch (Exception ex)
            {
                Quest.Inform("Παρουσιάστηκε σφάλμα:\r\n" + ex.Message, this);
                return;
            }
            // An empty result means there is no file and no report, only a message.
            if (0 == lines.Count)
            {
                Quest.Inform("Δεν βρέθηκαν εγγραφές για την Συγκεντρωτική", this);
                return;
            }

            if (onScreen)
            {
                presentLines(is_tim, lines);
                return;
            }

            // fname is the name of the entry inside the zip, while path is the zip itself.
            // showOneFile uses the same pair to read the entry back.
            string fname = exec.GetCompressedFileName(is_tim);
            try
            {
                exec.LinesToZip(lines, path, fname);
                exec.LinesToReadableTxt(lines, is_tim);
            }
            catch (Exception ex)
            {
                Quest.Inform("Σφάλμα στην αποθήκευση του αρχείου:\r\n" + ex.Message, this);
                return;
            }

            Quest.Inform("Το αρχείο αποθηκεύτηκε:\r\n" + path, this);
        }

        /// <summary>
        /// Rebuilds the same path and entry name as createOneFile for the given kind. A missing zip
        /// and a zip without the expected entry (lines == null) each get their own message.
        /// </summary>
        private void showOneFile(bool is_tim)
        {
            var exec = new SyggExec(environment, environment.KepyoTables.Company, environment.KepyoTables.Year, environment.KepyoTables.CompanySettings.KepyoLimit);

            string path = exec.GetFilesFolder(is_tim) + "\\" + exec.GetZipFileName(is_tim);
            if (!System.IO.File.Exists(path))
            {
                Quest.Inform("Το αρχείο δεν έχει δημιουργηθεί", this);
                return;
            }

            string fname = exec.GetCompressedFileName(is_tim);
            List<string> lines;
            try
            {
                lines = exec.LinesFromZip(path, fname);
            }
            catch (Exception ex)
            {
                Quest.Inform("Σφάλμα κατά την ανάγνωση του αρχείου:\r\n" + ex.Message, this);
                return;
            }
            if (null == lines)
            {
                Quest.Inform($"Το αρχείο {fname} δεν βρέθηκε μέσα στο\r\n{path}", this);
                return;
            }

            presentLines(is_tim, lines);
        }

        /// <summary>
        /// The stored lines are converted to readable form first, then wrapped in a pseudo-report.
        /// It follows the same criteria, output and execute sequence as runReport, and stops if
        /// either selection is cancelled.
        /// </summary>
        private void presentLines(bool is_tim, List<string> lines)
        {
            var exec = new SyggExec(environment, environment.KepyoTables.Company, environment.KepyoTables.Year, environment.KepyoTables.CompanySettings.KepyoLimit);
            lines = exec.ConvertLinesToHumanReadable(lines);
            ReportBase report = new SyggOnScreenPseudoReport(is_tim ? "Συγκεντρωτικές Τιμολογίων" : "Συγκεντρωτικές Πιστωτικών", lines);

            Executor executor = new Executor(report, environment, null, this);

            var critWnd = executor.LetUserSelectCriteria();
            if (null == critWnd) return;

            ReportOutputInfo outputinfo = executor.SelectOutput(true, null, null);
            if (null == outputinfo)
                return;

            executor.Execute(critWnd, outputinfo);
        }

        /// <summary>
        /// Report that simply prints a list of prepared strings. Each string becomes one
        /// left-aligned line of width 136, and ReportFinished is called after the last one.
        /// </summary>
        private class SyggOnScreenPseudoReport : ReportBase
        {
            private List<string> lines;
            public SyggOnScreenPseudoReport(string caption, List<string> lines)
            {
                Caption = caption;
                this.lines = lines;
            }

            protected override void onRun(IReportPaginator paginator)
            {
                foreach (string line in lines)
                {
                    paginator.AddString(line, 136, HorizontalAlignment.Left);
                    paginator.LineFinished(null);
                }
                paginator.ReportFinished();
            }
        }

        #endregion

        #region Screen Grabbing

        /// <summary>
        /// Ctrl+Shift+F11 takes a snapshot of the main window, but only while no MDI child is open.
        /// Returning true consumes the key so it is not processed further.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (MdiChildren.Length == 0 && keyData == (Keys.Shift | Keys.Control | Keys.F11))
            {
                ScreenGrabber.TakeSnapshotOf(this);
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion

        #region Form Management

        /// <summary>
        /// Setting MdiParent adds the form to MdiChildren, so the count below already includes it.
        /// The first child goes to the top-left corner. The second goes top-right with a 10-pixel
        /// margin: with a client width of 1016 and a form width of 400, x = 1016 − 400 − 10 = 606.
        /// Later children are centred by Windows. A StatefulModelForm is switched to interactive
        /// mode before it is shown.
        /// </summary>
        private void openQuarofenForm(QuarofenForm form)
        {
            form.StatusMessageChanged += screen_StatusMessageChanged;
            form.MdiParent = this;
            if (MdiChildren.Length == 1)    // This is the first child
            {
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(0, 0);
            }
            else if (MdiChildren.Length == 2)   // This is the second child
            {
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(ClientSize.Width - form.Width - 10, 0);
            }
            else    // Let Windows handle positioning of 3+ windows
                form.StartPosition = FormStartPosition.CenterParent;

            if (form is StatefulModelForm)
            {
                var smf = form as StatefulModelForm;
                smf.InteractiveMode();
            }
            form.Show();
        }

        /// <summary>
        /// The text of the message panel always reflects the child form that raised the event most
        /// recently.
        /// </summary>
        private void screen_StatusMessageChanged(object sender, EventArgs e)
        {
            var form = sender as QuarofenForm;
            if (null == form) return;
            statMessage.Text = form.StatusMessage;
        }

        #endregion

        #region Reporting

        /// <summary>
        /// Shared report flow. A null criteria window or null output info means the user cancelled,
        /// and nothing is executed.
        /// </summary>
        private void runReport(ReportBase report)
        {
            Executor executor = new Executor(report, environment, null, this);

            var critWnd = executor.LetUserSelectCriteria();
            if (null == critWnd) return;

            ReportOutputInfo outputinfo = executor.SelectOutput(true, null, null);
            if (null == outputinfo)
                return;

            executor.Execute(critWnd, outputinfo);
        }

        private void vatExemptedTxns()
        {
            // The exempt-transactions report reads its own database for the same company and year.
            // That database is closed after the report, whether it completes, is cancelled or
            // throws; on screen, the view runs the report (and its reprints) after runReport
            // returns, so the database is closed when the view closes.
            Form[] children = MdiChildren;
            // The list of children is captured before the report runs, so that a view opened by
            // the report can be found afterwards as the one new child.
            Em.EmDatabase dbEm = new Em.EmDatabase(new Em.EmEnvironment(environment), environment.KepyoTables.Company.Id, environment.KepyoTables.Year);
            try
            {
                dbEm.OpenDatabase(false);
            }
            catch (Exception ex)
            {
                Quest.Inform(string.Concat("Παρουσιάστηκε σφάλμα:\r\n", ex.Message), this);
                return;
            }

            try
            {
                ReportBase report = new VatExemptedTxns(dbEm);
                runReport(report);
            }
            finally
            {
                // Only the first new child gets the close hook. If no new window appeared, the
                // database is closed at once.
                Form view = MdiChildren.Except(children).FirstOrDefault();
                if (view != null)
                    view.FormClosed += delegate { dbEm.CloseDatabase(); };
                else
                    dbEm.CloseDatabase();
            }
        }

        #endregion

        #region MyF Operations

        /// <summary>
        /// Starts from the last saved MYF parameters, but always includes both expenses and
        /// revenues and uses the current company year. The confirmed parameters are saved before
        /// gathering, so they persist even if gathering fails.
        /// </summary>
        private void showCurrentMyf()
        {
            var pars = new EvriRio.Gsis.MyfParameters();
            pars.LoadFromString(environment.KepyoTables.CompanySettings.MyfData);

            pars.IncludeExpenses = true;
            pars.IncludeRevenues = true;
            pars.Year = environment.KepyoTables.Year.ToInteger(true);

            if (!pars.AskGatherParametersFromUser(this)) return;

            // Save parameters to settings, to be used next time
            environment.KepyoTables.CompanySettings.MyfData = pars.SaveToString();
            environment.KepyoTables.Settings.Save(environment.KepyoTables.CompanySettings);

            MYF.Package package = null;

            // A gathering error is shown, and no report is produced.
            try
            {
                package = GatherStrategy.Gather(environment.KepyoTables, pars);
            }
            catch (Exception ex)
            {
                Quest.Inform("Σφάλμα: " + ex.Message, this);
                return;
            }
            // The gathered package is shown through the shared report flow.
            var report = new MyfReport(package);
            runReport(report);
        }

        /// <summary>
        /// Same parameter handling and gathering as showCurrentMyf, but the package is written to a
        /// zip file chosen by the user instead of being reported.
        /// </summary>
        private void saveCurrentMyf()
        {
            var pars = new EvriRio.Gsis.MyfParameters();
            pars.LoadFromString(environment.KepyoTables.CompanySettings.MyfData);

            pars.IncludeExpenses = true;
            pars.IncludeRevenues = true;
            pars.Year = environment.KepyoTables.Year.ToInteger(true);

            if (!pars.AskGatherParametersFromUser(this)) return;

            // Save parameters to settings, to be used next time
            environment.KepyoTables.CompanySettings.MyfData = pars.SaveToString();
            environment.KepyoTables.Settings.Save(environment.KepyoTables.CompanySettings);

            MYF.Package package = null;

            try
            {
                package = GatherStrategy.Gather(environment.KepyoTables, pars);
            }
            catch (Exception ex)
            {
                Quest.Inform("Σφάλμα: " + ex.Message, this);
                return;
            }

            // The folder is named "MYF" as in the other MYF methods, so saved files are found
            // there also where file names are case-sensitive. A failure to create it is
            // reported, but the dialog still opens.
            string folder = QuarofenPath.GetApplicationRelativePath(environment.KepyoTables.Company.Id, environment.KepyoTables.Year, "MYF");
            if (!System.IO.Directory.Exists(folder))
            {
                try { System.IO.Directory.CreateDirectory(folder); }
                catch (Exception ex)
                { Quest.Inform("Σφάλμα κατά την δημιουργία του καταλόγου\r\n" + folder + "\r\n" + ex.Message, this); }
            }

            var dlg = new SaveFileDialog();
            dlg.InitialDirectory = folder;
            dlg.Filter = "Αρχεία ZIP|*.zip|Ολα τα αρχεία|*.*";
            // The suggested file name comes from the package itself, with a zip extension.
            dlg.FileName = package.GetProposedFileName("zip");
            dlg.DefaultExt = "zip";
            if (DialogResult.OK != dlg.ShowDialog(this)) return;

            try
            {
                package.SaveToZipFile(dlg.FileName);
            }
            catch (Exception ex)
            {
                Quest.Inform("Σφάλμα στην αποθήκευση:\r\n" + ex.Message, this);
                return;
            }

            Quest.Inform("Το αρχείο αποθηκεύτηκε επιτυχώς\r\n" + dlg.FileName, this);
        }

        /// <summary>
        /// Opens a previously saved MYF zip from the company-and-year MYF folder and shows it as a
        /// report. As in saveCurrentMyf, the dialog still opens if the folder could not be created.
        /// </summary>
        private void showPreviousMyf()
        {
            string folder = QuarofenPath.GetApplicationRelativePath(environment.KepyoTables.Company.Id, environment.KepyoTables.Year, "MYF");
            if (!System.IO.Directory.Exists(folder))
            {
                try { System.IO.Directory.CreateDirectory(folder); }
                catch (Exception ex)
                { Quest.Inform("Σφάλμα κατά την δημιουργία του καταλόγου\r\n" + folder + "\r\n" + ex.Message, this); }
            }

            var dlg = new OpenFileDialog();
            dlg.InitialDirectory = folder;
            dlg.Filter = "Αρχεία ZIP|*.zip|Ολα τα αρχεία|*.*";
            dlg.DefaultExt = "zip";

            if (DialogResult.OK != dlg.ShowDialog(this)) return;

            // A fresh package is filled only from the selected file. Load errors are shown, and no
            // report runs.
            var package = new MYF.Package();

            try
            {
                package.LoadFromZipFile(dlg.FileName);
            }
            catch (Exception ex)
            {
                Quest.Inform("Σφάλμα: " + ex.Message, this);
                return;
            }
            var report = new MyfReport(package);
            runReport(report);
        }

        /// <summary>
        /// Uploads a saved MYF zip. The confirmation shows the tax id, year and period read from
        /// the package itself, so the user can check the file before sending. If the upload
        /// succeeds, the package's PeriodEnd is recorded as LastMyfTxnDate in the Em, Gl and Sx
        /// databases for the current company and year.
        /// </summary>
        private void sendMyf()
        {
            string folder = QuarofenPath.GetApplicationRelativePath(environment.KepyoTables.Company.Id, environment.KepyoTables.Year, "MYF");
            if (!System.IO.Directory.Exists(folder))
            {
                try { System.IO.Directory.CreateDirectory(folder); }
                catch (Exception ex)
                { Quest.Inform("Σφάλμα κατά την δημιουργία του καταλόγου\r\n" + folder + "\r\n" + ex.Message, this); }
            }

            var dlg = new OpenFileDialog();
            dlg.InitialDirectory = folder;
            dlg.Filter = "Αρχεία ZIP|*.zip|Ολα τα αρχεία|*.*";
            dlg.DefaultExt = "zip";

            if (DialogResult.OK != dlg.ShowDialog(this)) return;

            var package = new MYF.Package();
            try
            {
                package.LoadFromZipFile(dlg.FileName);
            }
            catch
            {
                // Any load failure produces the same generic message, without exception details.
                Quest.Inform("Σφάλμα στην ανάγνωση του αρχείου", this);
                return;
            }

            if (!Quest.Confirm(string.Format("Το πακέτο αφορά ΑΦΜ {0}, έτος {1}, περίοδο {2}\r\nΝα γίνει η αποστολή;", package.ActorAfm, package.Year, package.Month), this))
                return;
            var mfPars = new EvriRio.Gsis.MyfParameters();
            mfPars.LoadFromString(environment.KepyoTables.CompanySettings.MyfData);

            // Credentials are asked for after the user confirms the package. The false flag
            // differs from the true flag used by myfPackageStatus.
            if (!mfPars.AskCredentialsFromUser(this, false)) return;

            // Save parameters to settings, to be used next time
            environment.KepyoTables.CompanySettings.MyfData = mfPars.SaveToString();
            environment.KepyoTables.Settings.Save(environment.KepyoTables.CompanySettings);

            var uploader = new MyfUploader { Filename = dlg.FileName, Username = mfPars.TaxisNet_MyfUsername, Password = mfPars.TaxisNet_MyfPassword };
            // A failed or cancelled upload ends here, and no dates are recorded.
            if (!uploader.Upload(this)) return;

            // Keep last date of MYF send
            try
            {
                var dbEm = new Em.EmDatabase(new Em.EmEnvironment(environment), environment.Company.Id, environment.Year);
                dbEm.OpenDatabase(false);
                var rec = dbEm.Settings.LoadOrCreate();
                // The stored date only moves forward, compared by date without time. A package
                // ending in March does not replace a stored June date, but one ending in September
                // does. The same rule is applied in each of the three databases.
                if (package.PeriodEnd.Date > rec.LastMyfTxnDate.Date)
                    rec.LastMyfTxnDate = package.PeriodEnd;
                dbEm.Settings.Save(rec);
                dbEm.CloseDatabase();

                var dbGl = new Gl.GlDatabase(new Gl.GlEnvironment(environment), environment.Company.Id, environment.Year);
                dbGl.OpenDatabase(false);
                var rec2 = dbGl.Settings.LoadOrCreate();
                if (package.PeriodEnd.Date > rec2.LastMyfTxnDate.Date)
                    rec2.LastMyfTxnDate = package.PeriodEnd;
                dbGl.Settings.Save(rec2);
                dbGl.CloseDatabase();

                var dbSx = new Sx.SxDatabase(new Sx.SxEnvironment(environment), environment.Company.Id, environment.Year);
                dbSx.OpenDatabase(false);
                var rec3 = dbSx.Settings.LoadOrCreate();
                if (package.PeriodEnd.Date > rec3.LastMyfTxnDate.Date)
                    rec3.LastMyfTxnDate = package.PeriodEnd;
                dbSx.Settings.Save(rec3);
                dbSx.CloseDatabase();
            }
            catch (Exception ex)
            {
                // The upload has already succeeded at this point. An exception in any of the three
                // updates skips those after it and is reported as a partial failure.
                Quest.Inform("Η αποστολή έγινε με επιτυχία, αλλά παρουσιάστηκε σφάλμα στην αποθήκευση της ημερομηνίας τελευταίας αποστολής\r\n" + ex.Message, this);
            }
        }

        /// <summary>
        /// Asks for credentials (flag true) and saves the parameters. It then requests the status
        /// of the package whose number is held in the parameters, as PackageNum.
        /// </summary>
        private void myfPackageStatus()
        {
            var pars = new EvriRio.Gsis.MyfParameters();
            pars.LoadFromString(environment.KepyoTables.CompanySettings.MyfData);

            if (!pars.AskCredentialsFromUser(this, true)) return;

            // Save parameters to settings, to be used next time
            environment.KepyoTables.CompanySettings.MyfData = pars.SaveToString();
            environment.KepyoTables.Settings.Save(environment.KepyoTables.CompanySettings);

            var uploader = new MyfUploader { Username = pars.TaxisNet_MyfUsername, Password = pars.TaxisNet_MyfPassword, StatusPackageId = pars.PackageNum };
            uploader.PacketStatus(this);
        }

        /// <summary>
        /// Editing is allowed only after the user accepts the warning. The chosen zip is passed by
        /// file name to a non-modal MDI editor, and the file is not read here.
        /// </summary>
        private void editMyf()
        {
            if (!Quest.Confirm("Προσοχή!\r\nΗ διόρθωση στοιχείων συγκεντρωτικών χρησιμοποιείται μόνο σε εξαιρετικές περιπτώσεις ασυμβατότητας της λογιστικής εικόνας με τις συγκεντρωτικές καταστάσεις. Γίνεται με αποκλειστική ευθύνη του χρήστη.\r\nΝα επιτραπεί η διόρθωση των συγκεντρωτικών;", this))
                return;

            string folder = QuarofenPath.GetApplicationRelativePath(environment.KepyoTables.Company.Id, environment.KepyoTables.Year, "MYF");
            if (!System.IO.Directory.Exists(folder))
            {
                try { System.IO.Directory.CreateDirectory(folder); }
                catch (Exception ex)
                { Quest.Inform("Σφάλμα κατά την δημιουργία του καταλόγου\r\n" + folder + "\r\n" + ex.Message, this); }
            }

            var dlg = new OpenFileDialog();
            dlg.InitialDirectory = folder;
            dlg.Filter = "Αρχεία ZIP|*.zip|Ολα τα αρχεία|*.*";
            dlg.DefaultExt = "zip";

            if (DialogResult.OK != dlg.ShowDialog(this)) return;

            // The editor works on the chosen file. This method does not wait for the editor to
            // close.
            var form = new MyfEditForm() { Filename = dlg.FileName, MdiParent = this };
            form.Show();
        }

        #endregion
    }
}

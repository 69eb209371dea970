/*
 * Hosts the general-ledger desktop shell: Main starts a maximized MDI window whose menus open
 * child forms, run reports, import or export data and drive year opening and closing. After the
 * window is first shown, onStartup asks in turn for a connection, license, user, company and year,
 * and any cancel or failure closes the application without the exit prompt. One GlEnvironment
 * instance holds the shared state (connection, root tables, per-company tables, user, company,
 * year, printer, working date), and its change events keep the status bar and title current.
 * Handlers read environment.GlTables when clicked, so after openCompanyAndYearDatabase switches
 * company or year, every later window and report uses the new database.
 */
using System;
using System.Collections.Generic;
using EvriRio;
using EvriRio.DAL;
using EvriRio.License;
using EvriRio.PrintForms;
using EvriRio.Reports;
using EvriRio.Reports.Executor;
using EvriRio.Reports.UserReport;
using EvriRio.SubTables;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Gl
{
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public class MainForm: System.Windows.Forms.Form
	{
		#region Non UI Designer elements
		
		/// <summary>
		/// Created on the first F2 and reused for each later modal showing.
		/// </summary>
		EvriRio.CalculatorForm calculatorForm;
		/// <summary>
		/// Created during startup once the root tables are open, and created again if the user has
		/// closed (disposed) it.
		/// </summary>
		EvriRio.CalendarForm calendarForm;
		/// <summary>
		/// Assigned in onStartup. Menu handlers assume startup has finished, because they
		/// dereference it and its tables without checks.
		/// </summary>
		GlEnvironment environment;
		
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.DoEvents();
			// Blocks until the main form closes. Data access and the selection dialogs run later
			// in OnShown, not in the constructor.
			Application.Run(new MainForm());
		}

		#endregion

		#region Startup/Shutdown

		public MainForm()
		{
			// Builds only the menus and status bar; nothing here touches a database.
			InitializeComponent();
		}

		#region Windows Form Designer generated code

		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem mnuFileAccounts;
		private System.Windows.Forms.MenuItem mnuFileArthra;
		private System.Windows.Forms.MenuItem mnuFileBridgeArthra;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem mnuTxnsEntries;
		private System.Windows.Forms.MenuItem mnuTxnsMassDeletion;
		private System.Windows.Forms.MenuItem mnuTxnsExecuteArthra;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem mnuTxnsBridgeToEm;
		private System.Windows.Forms.MenuItem mnuTxnsCheckBridge;
		private System.Windows.Forms.MenuItem menuItem20;
		private System.Windows.Forms.MenuItem mnuOptionsCheck;
		private System.Windows.Forms.MenuItem menuItem50;
		private System.Windows.Forms.MenuItem mnuReportsSxedio;
		private System.Windows.Forms.MenuItem mnuReportsJournal;
		private System.Windows.Forms.MenuItem mnuReportsSygkentrotiko;
		private System.Windows.Forms.MenuItem menuItem53;
		private System.Windows.Forms.MenuItem mnuReportsAnalytikoKatholiko;
		private System.Windows.Forms.MenuItem mnuReportsGenikoKatholiko;
		private System.Windows.Forms.MenuItem menuItem56;
		private System.Windows.Forms.MenuItem mnuReportsIsozygPeriodou;
		private System.Windows.Forms.MenuItem mnuReportsIsozygXrhshs;
		private System.Windows.Forms.MenuItem menuItem59;
		private System.Windows.Forms.MenuItem menuItem31;
		private System.Windows.Forms.MenuItem mnuHelperPrintParameters;
		private System.Windows.Forms.MenuItem menuItem37;
		private System.Windows.Forms.MenuItem mnuHelperEditCompany;
		private System.Windows.Forms.MenuItem menuItem42;
		private System.Windows.Forms.MenuItem mnuClosingChangeYear;
		private System.Windows.Forms.MenuItem mnuClosingChangeCompany;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem mnuClosingOpenYear;
		private System.Windows.Forms.MenuItem menuItem111;
		private System.Windows.Forms.MenuItem mnuShowCalculator;
		private System.Windows.Forms.MenuItem mnuShowCalendar;
		private System.Windows.Forms.MenuItem mnuShowSelectedPrinter;
		private System.Windows.Forms.MenuItem mnuReportsIsozygKatholikou;
		private System.Windows.Forms.MenuItem mnuReportsBudgets;
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.StatusBarPanel statMessage;
		private System.Windows.Forms.StatusBarPanel statCompany;
		private System.Windows.Forms.StatusBarPanel statUser;
		private System.Windows.Forms.StatusBarPanel statYear;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem mnuTxnsPermanentize;
		private System.Windows.Forms.MenuItem mnuTxnsSyggEntries;
		private System.Windows.Forms.MenuItem mnuHelperManagePrinters;
		private System.Windows.Forms.MenuItem mnuClosingGlPeriods;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem mnuExit;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem mnuAbout;
		private System.Windows.Forms.MenuItem mnuExternalDataSubmenu;
		private System.Windows.Forms.MenuItem mnuHelperExternalDataDesign;
		private System.Windows.Forms.MenuItem menuItem18;
		private System.Windows.Forms.MenuItem menuItem19;
		private System.Windows.Forms.MenuItem mnuTxnsUnbalancedEntries;
		private System.Windows.Forms.MenuItem mnuHelperTheorisi;
		private System.Windows.Forms.MenuItem mnuHelperParametersSubmenu;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem mnuReportsIsoKepyo;
		private System.Windows.Forms.MenuItem mnuClosingCloseYear;
		private System.Windows.Forms.StatusBarPanel statLocation;
		private System.Windows.Forms.StatusBarPanel statPrinter;
		private System.Windows.Forms.StatusBarPanel statWorkingDate;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MenuItem mnuUserReports;
		private System.Windows.Forms.MenuItem mnuUserReportsEditor;
		private System.Windows.Forms.MenuItem mnuWorkingDate;

		/// <summary>
		/// Designer code. Index fixes each item's position inside its parent menu, and the Click
		/// wiring here is the only link between menu items and handlers. The parameters submenu is
		/// left empty here and filled at startup. The user-reports and external-data submenus are
		/// cleared and rebuilt at runtime, with their design item appended again at the end.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.mnuFileAccounts = new System.Windows.Forms.MenuItem();
			this.mnuFileArthra = new System.Windows.Forms.MenuItem();
			this.mnuFileBridgeArthra = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.mnuExit = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.mnuTxnsEntries = new System.Windows.Forms.MenuItem();
			this.mnuTxnsMassDeletion = new System.Windows.Forms.MenuItem();
			this.mnuTxnsExecuteArthra = new System.Windows.Forms.MenuItem();
			this.mnuTxnsSyggEntries = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.mnuTxnsPermanentize = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.mnuTxnsBridgeToEm = new System.Windows.Forms.MenuItem();
			this.mnuTxnsCheckBridge = new System.Windows.Forms.MenuItem();
			this.mnuTxnsUnbalancedEntries = new System.Windows.Forms.MenuItem();
			this.menuItem20 = new System.Windows.Forms.MenuItem();
			this.mnuOptionsCheck = new System.Windows.Forms.MenuItem();
			this.menuItem50 = new System.Windows.Forms.MenuItem();
			this.mnuReportsSxedio = new System.Windows.Forms.MenuItem();
			this.mnuReportsJournal = new System.Windows.Forms.MenuItem();
			this.mnuReportsSygkentrotiko = new System.Windows.Forms.MenuItem();
			this.menuItem53 = new System.Windows.Forms.MenuItem();
			this.mnuReportsAnalytikoKatholiko = new System.Windows.Forms.MenuItem();
			this.mnuReportsGenikoKatholiko = new System.Windows.Forms.MenuItem();
			this.menuItem56 = new System.Windows.Forms.MenuItem();
			this.mnuReportsIsozygPeriodou = new System.Windows.Forms.MenuItem();
			this.mnuReportsIsozygXrhshs = new System.Windows.Forms.MenuItem();
			this.mnuReportsIsozygKatholikou = new System.Windows.Forms.MenuItem();
			this.menuItem59 = new System.Windows.Forms.MenuItem();
			this.mnuReportsBudgets = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.mnuReportsIsoKepyo = new System.Windows.Forms.MenuItem();
			this.mnuUserReports = new System.Windows.Forms.MenuItem();
			this.mnuUserReportsEditor = new System.Windows.Forms.MenuItem();
			this.menuItem31 = new System.Windows.Forms.MenuItem();
			this.mnuHelperEditCompany = new System.Windows.Forms.MenuItem();
			this.mnuHelperManagePrinters = new System.Windows.Forms.MenuItem();
			this.mnuHelperTheorisi = new System.Windows.Forms.MenuItem();
			this.menuItem37 = new System.Windows.Forms.MenuItem();
			this.mnuHelperParametersSubmenu = new System.Windows.Forms.MenuItem();
			this.mnuHelperPrintParameters = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.mnuExternalDataSubmenu = new System.Windows.Forms.MenuItem();
			this.mnuHelperExternalDataDesign = new System.Windows.Forms.MenuItem();
			this.menuItem18 = new System.Windows.Forms.MenuItem();
			this.menuItem19 = new System.Windows.Forms.MenuItem();
			this.menuItem42 = new System.Windows.Forms.MenuItem();
			this.mnuClosingChangeYear = new System.Windows.Forms.MenuItem();
			this.mnuClosingChangeCompany = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.mnuClosingGlPeriods = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.mnuClosingOpenYear = new System.Windows.Forms.MenuItem();
			this.mnuClosingCloseYear = new System.Windows.Forms.MenuItem();
			this.menuItem111 = new System.Windows.Forms.MenuItem();
			this.mnuShowCalculator = new System.Windows.Forms.MenuItem();
			this.mnuShowCalendar = new System.Windows.Forms.MenuItem();
			this.mnuShowSelectedPrinter = new System.Windows.Forms.MenuItem();
			this.mnuWorkingDate = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.mnuAbout = new System.Windows.Forms.MenuItem();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.statMessage = new System.Windows.Forms.StatusBarPanel();
			this.statLocation = new System.Windows.Forms.StatusBarPanel();
			this.statCompany = new System.Windows.Forms.StatusBarPanel();
			this.statYear = new System.Windows.Forms.StatusBarPanel();
			this.statUser = new System.Windows.Forms.StatusBarPanel();
			this.statPrinter = new System.Windows.Forms.StatusBarPanel();
			this.statWorkingDate = new System.Windows.Forms.StatusBarPanel();
			((System.ComponentModel.ISupportInitialize)(this.statMessage)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statLocation)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statCompany)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statYear)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statUser)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statPrinter)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statWorkingDate)).BeginInit();
			this.SuspendLayout();
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.menuItem1,
				this.menuItem7,
				this.menuItem20,
				this.menuItem50,
				this.mnuUserReports,
				this.menuItem31,
				this.menuItem42,
				this.menuItem111});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.mnuFileAccounts,
				this.mnuFileArthra,
				this.mnuFileBridgeArthra,
				this.menuItem4,
				this.mnuExit});
			this.menuItem1.Text = "Αρχεία";
			// 
			// mnuFileAccounts
			// 
			this.mnuFileAccounts.Index = 0;
			this.mnuFileAccounts.Text = "Λογαριασμοί";
			this.mnuFileAccounts.Click += new System.EventHandler(this.mnuAccounts_Click);
			// 
			// mnuFileArthra
			// 
			this.mnuFileArthra.Index = 1;
			this.mnuFileArthra.Text = "Αρθρα";
			this.mnuFileArthra.Click += new System.EventHandler(this.mnuArthra_Click);
			// 
			// mnuFileBridgeArthra
			// 
			this.mnuFileBridgeArthra.Index = 2;
			this.mnuFileBridgeArthra.Text = "Αρθρα Γέφυρας";
			this.mnuFileBridgeArthra.Click += new System.EventHandler(this.mnuBridgeArthra_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 3;
			this.menuItem4.Text = "-";
			// 
			// mnuExit
			// 
			this.mnuExit.Index = 4;
			this.mnuExit.Text = "Εξοδος";
			this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 1;
			this.menuItem7.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.mnuTxnsEntries,
				this.mnuTxnsMassDeletion,
				this.mnuTxnsExecuteArthra,
				this.mnuTxnsSyggEntries,
				this.menuItem3,
				this.mnuTxnsPermanentize,
				this.menuItem10,
				this.mnuTxnsBridgeToEm,
				this.mnuTxnsCheckBridge,
				this.mnuTxnsUnbalancedEntries});
			this.menuItem7.Text = "Κινήσεις";
			// 
			// mnuTxnsEntries
			// 
			this.mnuTxnsEntries.Index = 0;
			this.mnuTxnsEntries.Text = "Εγγραφές λογιστικής";
			this.mnuTxnsEntries.Click += new System.EventHandler(this.mnuTransactions_Click);
			// 
			// mnuTxnsMassDeletion
			// 
			this.mnuTxnsMassDeletion.Index = 1;
			this.mnuTxnsMassDeletion.Text = "Ομαδική διαγραφή";
			this.mnuTxnsMassDeletion.Click += new System.EventHandler(this.mnuMassDeletion_Click);
			// 
			// mnuTxnsExecuteArthra
			// 
			this.mnuTxnsExecuteArthra.Index = 2;
			this.mnuTxnsExecuteArthra.Text = "Εκτέλεση άρθρων";
			this.mnuTxnsExecuteArthra.Click += new System.EventHandler(this.mnuExecuteArthra_Click);
			// 
			// mnuTxnsSyggEntries
			// 
			this.mnuTxnsSyggEntries.Index = 3;
			this.mnuTxnsSyggEntries.Text = "Εγγραφές συγκεντρωτικών";
			this.mnuTxnsSyggEntries.Click += new System.EventHandler(this.mnuSyggEntries_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 4;
			this.menuItem3.Text = "-";
			// 
			// mnuTxnsPermanentize
			// 
			this.mnuTxnsPermanentize.Index = 5;
			this.mnuTxnsPermanentize.Text = "Λογιστικοποίηση";
			this.mnuTxnsPermanentize.Click += new System.EventHandler(this.mnuPermanentize_Click);
			// 
			// menuItem10
			// 
			this.menuItem10.Index = 6;
			this.menuItem10.Text = "-";
			// 
			// mnuTxnsBridgeToEm
			// 
			this.mnuTxnsBridgeToEm.Index = 7;
			this.mnuTxnsBridgeToEm.Text = "Γέφυρα με Εμπορική Διαχείριση";
			this.mnuTxnsBridgeToEm.Click += new System.EventHandler(this.mnuBridgeToEm_Click);
			// 
			// mnuTxnsCheckBridge
			// 
			this.mnuTxnsCheckBridge.Index = 8;
			this.mnuTxnsCheckBridge.Text = "Ελεγχος Γέφυρας";
			this.mnuTxnsCheckBridge.Click += new System.EventHandler(this.mnuCheckBridge_Click);
			// 
			// mnuTxnsUnbalancedEntries
			// 
			this.mnuTxnsUnbalancedEntries.Index = 9;
			this.mnuTxnsUnbalancedEntries.Text = "Μη ισοσκελισμένες εγγραφές";
			this.mnuTxnsUnbalancedEntries.Click += new System.EventHandler(this.mnuUnbalancedEntries_Click);
			// 
			// menuItem20
			// 
			this.menuItem20.Index = 2;
			this.menuItem20.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.mnuOptionsCheck});
			this.menuItem20.Text = "Επιλογές";
			// 
			// mnuOptionsCheck
			// 
			this.mnuOptionsCheck.Index = 0;
			this.mnuOptionsCheck.Text = "Ελεγχος";
			this.mnuOptionsCheck.Click += new System.EventHandler(this.mnuOptionsCheck_Click);
			// 
			// menuItem50
			// 
			this.menuItem50.Index = 3;
			this.menuItem50.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.mnuReportsSxedio,
				this.mnuReportsJournal,
				this.mnuReportsSygkentrotiko,
				this.menuItem53,
				this.mnuReportsAnalytikoKatholiko,
				this.mnuReportsGenikoKatholiko,
				this.menuItem56,
				this.mnuReportsIsozygPeriodou,
				this.mnuReportsIsozygXrhshs,
				this.mnuReportsIsozygKatholikou,
				this.menuItem59,
				this.mnuReportsBudgets,
				this.menuItem6,
				this.mnuReportsIsoKepyo});
			this.menuItem50.Text = "Εκτυπώσεις";
			// 
			// mnuReportsSxedio
			// 
			this.mnuReportsSxedio.Index = 0;
			this.mnuReportsSxedio.Text = "Λογιστικό Σχέδιο";
			this.mnuReportsSxedio.Click += new System.EventHandler(this.mnuReportsSxedio_Click);
			// 
			// mnuReportsJournal
			// 
			this.mnuReportsJournal.Index = 1;
			this.mnuReportsJournal.Text = "Ημερολόγια";
			this.mnuReportsJournal.Click += new System.EventHandler(this.mnuReportsJournal_Click);
			// 
			// mnuReportsSygkentrotiko
			// 
			this.mnuReportsSygkentrotiko.Index = 2;
			this.mnuReportsSygkentrotiko.Text = "Συγκεντρωτικό";
			this.mnuReportsSygkentrotiko.Click += new System.EventHandler(this.mnuReportsSygkentrotiko_Click);
			// 
			// menuItem53
			// 
			this.menuItem53.Index = 3;
			this.menuItem53.Text = "-";
			// 
			// mnuReportsAnalytikoKatholiko
			// 
			this.mnuReportsAnalytikoKatholiko.Index = 4;
			this.mnuReportsAnalytikoKatholiko.Text = "Αναλυτικό Καθολικό";
			this.mnuReportsAnalytikoKatholiko.Click += new System.EventHandler(this.mnuReportsAnalytikoKatholiko_Click);
			// 
			// mnuReportsGenikoKatholiko
			// 
			this.mnuReportsGenikoKatholiko.Index = 5;
			this.mnuReportsGenikoKatholiko.Text = "Γενικό Καθολικό";
			this.mnuReportsGenikoKatholiko.Click += new System.EventHandler(this.mnuReportsGenikoKatholiko_Click);
			// 
			// menuItem56
			// 
			this.menuItem56.Index = 6;
			this.menuItem56.Text = "-";
			// 
			// mnuReportsIsozygPeriodou
			// 
			this.mnuReportsIsozygPeriodou.Index = 7;
			this.mnuReportsIsozygPeriodou.Text = "Ισοζύγιο Περιόδου";
			this.mnuReportsIsozygPeriodou.Click += new System.EventHandler(this.mnuIsozygPeriodou_Click);
			// 
			// mnuReportsIsozygXrhshs
			// 
			this.mnuReportsIsozygXrhshs.Index = 8;
			this.mnuReportsIsozygXrhshs.Text = "Ισοζύγιο Χρήσης";
			this.mnuReportsIsozygXrhshs.Click += new System.EventHandler(this.mnuIsozygXrhshs_Click);
			// 
			// mnuReportsIsozygKatholikou
			// 
			this.mnuReportsIsozygKatholikou.Index = 9;
			this.mnuReportsIsozygKatholikou.Text = "Ισοζύγιο Γεν-Αναλ. Καθολικού";
			this.mnuReportsIsozygKatholikou.Click += new System.EventHandler(this.mnuIsozygKatholikou_Click);
			// 
			// menuItem59
			// 
			this.menuItem59.Index = 10;
			this.menuItem59.Text = "-";
			// 
			// mnuReportsBudgets
			// 
			this.mnuReportsBudgets.Index = 11;
			this.mnuReportsBudgets.Text = "Προϋπολογισμοί";
			this.mnuReportsBudgets.Click += new System.EventHandler(this.mnuBudgets_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 12;
			this.menuItem6.Text = "-";
			// 
			// mnuReportsIsoKepyo
			// 
			this.mnuReportsIsoKepyo.Index = 13;
			this.mnuReportsIsoKepyo.Text = "Ισοζύγιο ΚΕΠΥΟ";
			this.mnuReportsIsoKepyo.Click += new System.EventHandler(this.mnuIsoKepyo_Click);
			// 
			// mnuUserReports
			// 
			this.mnuUserReports.Index = 4;
			this.mnuUserReports.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.mnuUserReportsEditor});
			this.mnuUserReports.Text = "Αναφορές";
			// 
			// mnuUserReportsEditor
			// 
			this.mnuUserReportsEditor.Index = 0;
			this.mnuUserReportsEditor.Text = "Σχεδιασμός";
			this.mnuUserReportsEditor.Click += new System.EventHandler(this.mnuUserReportsEditor_Click);
			// 
			// menuItem31
			// 
			this.menuItem31.Index = 5;
			this.menuItem31.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.mnuHelperEditCompany,
				this.mnuHelperManagePrinters,
				this.mnuHelperTheorisi,
				this.menuItem37,
				this.mnuHelperParametersSubmenu,
				this.mnuHelperPrintParameters,
				this.menuItem2,
				this.mnuExternalDataSubmenu});
			this.menuItem31.Text = "Βοηθητικά";
			// 
			// mnuHelperEditCompany
			// 
			this.mnuHelperEditCompany.Index = 0;
			this.mnuHelperEditCompany.Text = "Εταιρία";
			this.mnuHelperEditCompany.Click += new System.EventHandler(this.mnuHelperEditCompany_Click);
			// 
			// mnuHelperManagePrinters
			// 
			this.mnuHelperManagePrinters.Index = 1;
			this.mnuHelperManagePrinters.Text = "Εκτυπωτές";
			this.mnuHelperManagePrinters.Click += new System.EventHandler(this.mnuManagePrinters_Click);
			// 
			// mnuHelperTheorisi
			// 
			this.mnuHelperTheorisi.Index = 2;
			this.mnuHelperTheorisi.Text = "Θεώρηση χαρτιού";
			this.mnuHelperTheorisi.Click += new System.EventHandler(this.mnuTheorisi_Click);
			// 
			// menuItem37
			// 
			this.menuItem37.Index = 3;
			this.menuItem37.Text = "-";
			// 
			// mnuHelperParametersSubmenu
			// 
			this.mnuHelperParametersSubmenu.Index = 4;
			this.mnuHelperParametersSubmenu.Text = "Παράμετροι";
			// 
			// mnuHelperPrintParameters
			// 
			this.mnuHelperPrintParameters.Index = 5;
			this.mnuHelperPrintParameters.Text = "Εκτ. παραμέτρων";
			this.mnuHelperPrintParameters.Click += new System.EventHandler(this.mnuPrintParameters_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 6;
			this.menuItem2.Text = "-";
			// 
			// mnuExternalDataSubmenu
			// 
			this.mnuExternalDataSubmenu.Index = 7;
			this.mnuExternalDataSubmenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.mnuHelperExternalDataDesign,
				this.menuItem18,
				this.menuItem19});
			this.mnuExternalDataSubmenu.Text = "Εξωτερικά δεδομένα";
			// 
			// mnuHelperExternalDataDesign
			// 
			this.mnuHelperExternalDataDesign.Index = 0;
			this.mnuHelperExternalDataDesign.Text = "Σχεδίαση";
			this.mnuHelperExternalDataDesign.Click += new System.EventHandler(this.mnuExternalDataDesign_Click);
			// 
			// menuItem18
			// 
			this.menuItem18.Index = 1;
			this.menuItem18.Text = "-";
			// 
			// menuItem19
			// 
			this.menuItem19.Enabled = false;
			this.menuItem19.Index = 2;
			this.menuItem19.Text = "Καμμία";
			// 
			// menuItem42
			// 
			this.menuItem42.Index = 6;
			this.menuItem42.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.mnuClosingChangeYear,
				this.mnuClosingChangeCompany,
				this.menuItem5,
				this.mnuClosingGlPeriods,
				this.menuItem8,
				this.mnuClosingOpenYear,
				this.mnuClosingCloseYear});
			this.menuItem42.Text = "Κλεισίματα";
			// 
			// mnuClosingChangeYear
			// 
			this.mnuClosingChangeYear.Index = 0;
			this.mnuClosingChangeYear.Text = "Αλλαγή χρήσης";
			this.mnuClosingChangeYear.Click += new System.EventHandler(this.mnuClosingChangeYear_Click);
			// 
			// mnuClosingChangeCompany
			// 
			this.mnuClosingChangeCompany.Index = 1;
			this.mnuClosingChangeCompany.Text = "Αλλαγή εταιρίας";
			this.mnuClosingChangeCompany.Click += new System.EventHandler(this.mnuClosingChangeCompany_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 2;
			this.menuItem5.Text = "-";
			// 
			// mnuClosingGlPeriods
			// 
			this.mnuClosingGlPeriods.Index = 3;
			this.mnuClosingGlPeriods.Text = "Παράμετροι χρήσης";
			this.mnuClosingGlPeriods.Click += new System.EventHandler(this.mnuGlPeriods_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 4;
			this.menuItem8.Text = "-";
			// 
			// mnuClosingOpenYear
			// 
			this.mnuClosingOpenYear.Index = 5;
			this.mnuClosingOpenYear.Text = "Ανοιγμα έτους";
			this.mnuClosingOpenYear.Click += new System.EventHandler(this.mnuClosingOpenYear_Click);
			// 
			// mnuClosingCloseYear
			// 
			this.mnuClosingCloseYear.Index = 6;
			this.mnuClosingCloseYear.Text = "Κλείσιμο έτους";
			this.mnuClosingCloseYear.Click += new System.EventHandler(this.mnuClosingCloseYear_Click);
			// 
			// menuItem111
			// 
			this.menuItem111.Index = 7;
			this.menuItem111.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.mnuShowCalculator,
				this.mnuShowCalendar,
				this.mnuShowSelectedPrinter,
				this.mnuWorkingDate,
				this.menuItem9,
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
			// mnuWorkingDate
			// 
			this.mnuWorkingDate.Index = 3;
			this.mnuWorkingDate.Text = "Ημ/νία εργασίας";
			this.mnuWorkingDate.Click += new System.EventHandler(this.mnuWorkingDate_Click);
			// 
			// menuItem9
			// 
			this.menuItem9.Index = 4;
			this.menuItem9.Text = "-";
			// 
			// mnuAbout
			// 
			this.mnuAbout.Index = 5;
			this.mnuAbout.Text = "Σχετικά...";
			this.mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 653);
			this.statusBar.Name = "statusBar";
			this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
				this.statMessage,
				this.statLocation,
				this.statCompany,
				this.statYear,
				this.statUser,
				this.statPrinter,
				this.statWorkingDate});
			this.statusBar.ShowPanels = true;
			this.statusBar.Size = new System.Drawing.Size(1016, 22);
			this.statusBar.TabIndex = 2;
			// 
			// statMessage
			// 
			this.statMessage.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.statMessage.Name = "statMessage";
			this.statMessage.Width = 299;
			// 
			// statLocation
			// 
			this.statLocation.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.statLocation.Name = "statLocation";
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
			// statWorkingDate
			// 
			this.statWorkingDate.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.statWorkingDate.Name = "statWorkingDate";
			this.statWorkingDate.ToolTipText = "Ημ/νία εργασίας";
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(1016, 675);
			this.Controls.Add(this.statusBar);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.IsMdiContainer = true;
			this.KeyPreview = true;
			this.Menu = this.mainMenu;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Γενική Λογιστική";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			((System.ComponentModel.ISupportInitialize)(this.statMessage)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statLocation)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statCompany)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statYear)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statUser)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statPrinter)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statWorkingDate)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Performs initialization after design-time initialization. Returns true to continue startup, else false to close the application.
		/// </summary>
		private bool onStartup()
		{
			LoggingLevel loggingLevel;
			// The stored LogLevel key defaults to "Error". If the stored text is not a valid
			// LoggingLevel name (compared case-insensitively), Info is used instead.
			if (!Enum.TryParse(LocalStorage.LoadKey("LogLevel", "Error"), true, out loggingLevel)) loggingLevel = LoggingLevel.Info;
			QuarofenLog.LoggingLevel   = loggingLevel;
			QuarofenLog.CategoriesFilter = LocalStorage.LoadKey("LogFilter", "");
			
			environment = new GlEnvironment();
			
			// The handlers are subscribed before any property below is assigned, so each first
			// value also reaches the status bar and the title.
			environment.DefaultPrinterChanged    += this.environment_DefaultPrinterChanged;
			environment.LicenseChanged           += this.environment_LicenseChanged;
			environment.ConnectionChanged        += this.environment_ConnectionChanged;
			environment.RootTablesChanged        += this.environment_RootExecEnvChanged;
			environment.UserChanged              += this.environment_UserChanged;
			environment.CompanyChanged           += this.environment_CompanyChanged;
			environment.YearChanged              += this.environment_YearChanged;
			environment.WorkingDateChanged       += this.environment_WorkingDateChanged;

			// Get default printer
			environment.DefaultPrinter   = EvriRio.PrinterManager.LoadDefaultPrinter();
			// The working date starts as today and changes only through changeWorkingDate.
			environment.WorkingDate = DateTime.Today;
			
			// Parameters submenu
			var sti = new GltablTable(null);
			// GltablTable is built with no database and used only to generate the submenu items.
			// Each item calls editParametersSubTable_Click, which reads the item's Tag as a
			// subtable code.
			sti.GenerateMenuItems(this.mnuHelperParametersSubmenu, new EventHandler(editParametersSubTable_Click));
				
			// Lets user select the database location
			var conn = EvriRio.QuarofenUi.SelectAndConnectToConnection(this);
			// Cancelling connection selection returns false, and OnShown then closes the form
			// without asking for confirmation.
			if (conn == null) return false;
			environment.Connection = conn;
			
			// Initializes root tables
			environment.RootTables = new RootDatabase(environment);
			// Any failure while opening the root database is shown to the user and ends startup.
			try
			{
				environment.RootTables.OpenDatabase(false);
			}
			catch (Exception e)
			{
				EvriRio.Quest.Inform(e.Message, this);
				return false;
			}
			
			// Load license
			var lic = EvriRio.QuarofenUi.LoadAndVerifyLicense(environment.RootTables, QuarofenProgram.Gl, this);
			// Startup stops unless a verified license is returned. Assigning it sets the window
			// title through environment_LicenseChanged.
			if (lic == null) return false;
			environment.License = lic;
			
			// Calendar dialog
			calendarForm = new CalendarForm(environment.RootTables);

			// User selection
			var user = EvriRio.QuarofenUi.UserSelection(environment.RootTables, this, UserRight.Gl, false);
			if (user == null) return false;
			environment.User = user;
			
			// Company selection
			Company comp = EvriRio.QuarofenUi.CompanySelection(environment.RootTables, environment.User, "Επιλογή εταιρίας", environment.User.LastCompany, this);
			// The company list opens preselected on the user's LastCompany, which
			// openCompanyAndYearDatabase updates each time a company is opened.
			if (comp == null) return false;
			environment.Company = comp;
			
			// Year selection
			Year year = EvriRio.QuarofenUi.YearSelection(environment.RootTables, environment.User, environment.Company, "Επιλογή έτους", QuarofenProgram.Gl, false, Year.Current, this);
			if (year == null) return false;
			environment.Year = year;
			
			// Opens, or creates, the company/year database and records the choice for the user. A
			// failure here also ends startup.
			if (!openCompanyAndYearDatabase(environment.Company, environment.Year)) return false;
			// The two menu rebuilds need RootTables and License to be set, so they run after every
			// selection step has succeeded.
			updateReportGeneratorMenuEntries();
			updateImportsExportsSubMenu();
			
			return true;
		}
		
		/// <summary>
		/// Update env values when changed
		/// </summary>
		void environment_WorkingDateChanged	(object sender, EventArgs e) { statWorkingDate.Text = EvriRio.Cv.ToString(((GlEnvironment)sender).WorkingDate); }
		void environment_DefaultPrinterChanged	(object sender, EventArgs e) { statPrinter.Text  = environment.DefaultPrinter; }
		void environment_UserChanged			(object sender, EventArgs e) { statUser.Text     = environment.User == null ? "" : environment.User.UserName; }
		void environment_RootExecEnvChanged	    (object sender, EventArgs e) { }
		/// <summary>
		/// The title is rebuilt from scratch each time, so repeated license changes never stack
		/// suffixes. A null license leaves only the base title.
		/// </summary>
		void environment_LicenseChanged		(object sender, EventArgs e)
		{
			this.Text = "ΦΟΙΝΙΞ Γενική Λογιστική";
			if (environment.License != null)
				this.Text += " - " + environment.License.Company;
		}
		void environment_ConnectionChanged		(object sender, EventArgs e) { statLocation.Text = environment.Connection == null ? "" : environment.Connection.Title; }
		void environment_YearChanged			(object sender, EventArgs e) { statYear.Text     = environment.Year == null ? "" : environment.Year.ToString(true); }
		void environment_CompanyChanged		(object sender, EventArgs e) { statCompany.Text  = environment.Company == null ? "" : environment.Company.Name; }
		
		
		/// <summary>
		/// The Tag holds the subtable code stored by GenerateMenuItems. The subtable is looked up
		/// in the currently open GlTables, so edits go to the active company/year. The window is
		/// opened directly instead of through openQuarofenForm, so its status messages are not
		/// forwarded to the status bar.
		/// </summary>
		void editParametersSubTable_Click(object sender, EventArgs e)
		{
			string stiCode = (string)((MenuItem)sender).Tag;
			var sti = environment.GlTables.Gltabl.FindSubTableByCode(stiCode);
			var seRec = environment.RootTables.SysParamsEdits.LoadRec(QuarofenProgram.Gl, stiCode);
			var lform = new ListEditingForm(sti, seRec);
			lform.MdiParent = this;
			lform.Show();
		}
		
		/// <summary>
		/// Open the database for the specified company/year
		/// </summary>
		private bool openCompanyAndYearDatabase(Company comp, Year year)
		{
			GlDatabase gltables = null;
			try
			{
				// A missing database is created before it is opened. On any exception the error is
				// shown in a memo dialog and false is returned, and the previous GlTables stays
				// open and current.
				gltables = new GlDatabase(environment, comp.Id, year);
				if (!gltables.DatabaseExists()) gltables.CreateDatabase();
				gltables.OpenDatabase(false);
			}
			catch (Exception x)
			{
				string msg = 
					"Ανοιγμα βάσης δεδομένων εταιρίας " + comp.Id 
					+ ", έτους " + year.ToString(true) 
					+ "\r\nΠαρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n" + x.Message;
				EvriRio.Quest.MemoEdit("Σφάλμα", ref msg, this);
				return false;
			}
			
			// The old database is closed only after the new one has opened successfully, so a
			// failed switch never leaves the environment without tables.
			if (environment.GlTables != null) environment.GlTables.CloseDatabase();
			
			// These assignments raise the environment change events, which refresh the company and
			// year panels.
			environment.GlTables = gltables;
			environment.Company  = comp;
			environment.Year     = year;
			
			string pic = GlLogic.LoadAccountPicture(environment.GlTables);
			// An empty account picture only produces a warning. The database stays open, and the
			// global picture is set only when a value exists.
			if (pic == "") 
			{
				EvriRio.Quest.Inform("Πρέπει να δηλώσετε την Μορφή Κωδικού Λογιστικής, στις Παραμέτρους Χρήσης", this);
			}
			else
			{
				GlLogic.SetAccountPicture(pic);
			}

			// A complete setup holds 13 periods: 12 editable periods plus the balance period that
			// editYearParameters appends with code "13". Any other count only produces a warning.
			if (GlLogic.LoadPeriods(environment.GlTables).Count != 13) 
			{
				EvriRio.Quest.Inform("Πρέπει να δηλώσετε τις Λογιστικές Περιόδους, στις Παραμέτρους Χρήσης", this);
			}

			// Must run after GlTables is assigned, because loadMenuFlags keys its record on
			// GlTables.Company.Id.
			loadMenuFlags();
			
			// Persists this company as the user's LastCompany and stores the year as the default
			// for this user and company, so the next startup preselects both.
			environment.User.LastCompany = environment.Company.Id;
			environment.User.Update();
			
			var tm = environment.RootTables.UserCmps;
			tm.SetUserDefaultYear(environment.User.UserName, environment.Company.Id, QuarofenProgram.Gl, environment.Year);

			return true;
		}		
		
		private void changeCompany()
		{
			// Refused while child windows are open, because they were built with the current
			// GlTables, which a successful switch closes.
			if (this.MdiChildren.Length != 0) 
			{
				EvriRio.Quest.Inform("Κλείστε όλα τα παράθυρα πρώτα...", this);
				return;
			}

			Company comp = EvriRio.QuarofenUi.CompanySelection(environment.RootTables, environment.User, "Επιλογή εταιρίας", environment.Company.Id, this);
			if (comp == null) return;
			
			// The year list is for the newly chosen company, preselected on the current year.
			Year year = EvriRio.QuarofenUi.YearSelection(environment.RootTables, environment.User, comp, "Επιλογή χρήσης", QuarofenProgram.Gl, false, environment.Year, this);
			if (year == null) return;

			// The result is not checked. On failure the error has already been shown and the
			// previous company/year stays active.
			openCompanyAndYearDatabase(comp, year);

		}
		
		private void changeYear()
		{
			// Same rule as changeCompany: every child window must be closed first.
			if (this.MdiChildren.Length != 0) 
			{
				EvriRio.Quest.Inform("Κλείστε όλα τα παράθυρα πρώτα...", this);
				return;
			}

			Year year = EvriRio.QuarofenUi.YearSelection(environment.RootTables, environment.User, environment.Company, "Επιλογή χρήσης", QuarofenProgram.Gl, true, environment.Year, this);
			if (year == null) return;
			
			openCompanyAndYearDatabase(environment.Company, year);
		}
		
		/// <summary>
		/// Cleanup of resources
		/// </summary>
		private void onShutDown()
		{
			// GlTables is closed before RootTables. The null checks cover a startup that stopped
			// before either database was opened.
			if (environment.GlTables != null) environment.GlTables.CloseDatabase();
			if (environment.RootTables != null) environment.RootTables.CloseDatabase();
		}
		#endregion
		
		#region Form overrides
		
		/// <summary>
		/// Set only when startup fails, so OnClosing skips the exit confirmation.
		/// </summary>
		bool forcedClosing = false;

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// KeyChar 27 is Esc. KeyPreview is true, so the form sees it first. It closes the
			// application only when no child window is open, and the close still passes through
			// the confirmation in OnClosing.
			if (e.KeyChar == 27 && this.MdiChildren.Length == 0)
			{
				// esc closes form if no child
				this.Close();
				return;
			}
			base.OnKeyPress (e);
		}

		protected override void OnShown(EventArgs e)
		{
			// Startup runs after the window is visible, so its dialogs have an owner. A failed
			// startup closes the form with forcedClosing set.
			if (!onStartup()) { forcedClosing = true; this.Close(); }
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			// Declining the confirmation cancels the close, and the application keeps running.
			if (!forcedClosing && !EvriRio.Quest.Confirm("Εξοδος - Είστε σίγουροι;", this)) e.Cancel = true;
		}

		protected override void OnClosed(EventArgs e)
		{
			// Releases both databases after the window has closed.
			onShutDown();
		}
		
		#endregion
		
		#region Options
		
		private void loadMenuFlags()
		{
			var tm = environment.RootTables.UserCmps;
			// The flags live in the per-user, per-company record. If none exists, a newly created
			// record supplies the default values.
			UserCmpRec ucRec = tm.LoadRec(environment.User.UserName, environment.GlTables.Company.Id);
			if (ucRec == null) ucRec = (UserCmpRec)tm.Create();
			
			// Flag 10 defaults to false. The menu check mark mirrors the environment value.
			environment.Flag_GlCheck_10 = ucRec.FlagGet(10, false);
			this.mnuOptionsCheck.Checked = environment.Flag_GlCheck_10;
			
			// fallbacks
			EvriRio.LocalStorage.DeleteKey("Flag_GlCheck");
		}
		
		private void saveMenuFlags()
		{
			var tm = environment.RootTables.UserCmps;
			UserCmpRec ucRec = tm.LoadRec(environment.User.UserName, environment.GlTables.Company.Id);
			// With no stored record, the toggled value is not persisted and lasts only for the
			// session.
			if (ucRec == null) return;
			
			ucRec.FlagSet(10, environment.Flag_GlCheck_10);
			ucRec.Update();
		}
		
		#endregion
		#region Menus graph
		#region Malls

		/// <summary>
		/// Each file and transaction window is built over the GlTables open at click time and shown
		/// through openQuarofenForm.
		/// </summary>
		void mnuAccounts_Click(object sender, EventArgs e)
		{
			openQuarofenForm(new AccountForm(environment.GlTables));
		}
		void mnuArthra_Click(object sender, EventArgs e)
		{
			openQuarofenForm(new ArthaForm(environment.GlTables));
		}
		void mnuBridgeArthra_Click(object sender, EventArgs e)
		{
			openQuarofenForm(new BridgeArthaForm(environment.GlTables));
		}
		void mnuTransactions_Click(object sender, EventArgs e)
		{
			openQuarofenForm(new EntriesForm(environment.GlTables));
		}
		void mnuMassDeletion_Click(object sender, EventArgs e)
		{
			openQuarofenForm(new MassDeleteEntriesForm(environment.GlTables));
		}
		void mnuExecuteArthra_Click(object sender, EventArgs e)
		{
			openQuarofenForm(new ArthraExecForm(environment.GlTables));
		}
		void mnuBridgeToEm_Click(object sender, EventArgs e)
		{
			// Runs the bridge directly with this form as owner; no child window is opened.
			GlLogic.PerformBridge(environment.GlTables, this);
		}
		void mnuCheckBridge_Click(object sender, EventArgs e)
		{
			var form = new BridgeForm();
			// These table ids are passed to BridgeForm.Setup together with the current company,
			// year and program.
			var tableIds = new string[] { "armast", "apmast", "arcasr", "apcass", "axmast", "ecmast" };
			form.Setup(environment, environment.GlTables.Company.Id, environment.GlTables.Year, QuarofenProgram.Gl, tableIds);
			openQuarofenForm(form);
		}
		void mnuOptionsCheck_Click(object sender, EventArgs e)
		{
			// Flips the flag, mirrors it into the check mark, then persists it through
			// saveMenuFlags.
			environment.Flag_GlCheck_10 = !environment.Flag_GlCheck_10;
			this.mnuOptionsCheck.Checked = environment.Flag_GlCheck_10;
			saveMenuFlags();
		}
		#endregion
		#region Reports
		void mnuReportsSxedio_Click(object sender, EventArgs e)
		{
			// Each report handler builds a report object over the current GlTables and hands it to
			// runReport, which does the criteria, output and execution steps.
			runReport(new AccountsReport(environment.GlTables));
		}
		void mnuReportsJournal_Click(object sender, EventArgs e)
		{
			runReport(new JournalsReport(environment.GlTables));
		}
		void mnuReportsSygkentrotiko_Click(object sender, EventArgs e)
		{
			runReport(new SyggJournalReport(environment.GlTables));
		}
		void mnuReportsAnalytikoKatholiko_Click(object sender, EventArgs e)
		{
			runReport(new AnalytikoKatholicoReport(environment.GlTables));
		}
		void mnuReportsGenikoKatholiko_Click(object sender, EventArgs e)
		{
			runReport(new GenikoKatholicoReport(environment.GlTables));
		}
		void mnuIsozygPeriodou_Click(object sender, EventArgs e)
		{
			// The period and fiscal-year trial balance menu items share IsozygioReport and differ
			// only in this boolean (false here, true below).
			runReport(new IsozygioReport(environment.GlTables, false));
		}
		void mnuIsozygXrhshs_Click(object sender, EventArgs e)
		{
			runReport(new IsozygioReport(environment.GlTables, true));
		}
		void mnuIsozygKatholikou_Click(object sender, EventArgs e)
		{
			runReport(new IsozygioGenAnalReport(environment.GlTables));
		}
		void mnuBudgets_Click(object sender, EventArgs e)
		{
			runReport(new BudgetsReport(environment.GlTables));
		}
		void mnuPrintParameters_Click(object sender, EventArgs e)
		{
			runReport(new ParametersReport(environment.GlTables));
		}
		#endregion
		#region Helpers
		void mnuHelperEditCompany_Click(object sender, EventArgs e)
		{
			// Once the settings window closes, the company settings are reloaded so later windows
			// see the changes without reopening the company.
			var swin = new SettingsForm(environment.GlTables) { MdiParent = this };
			swin.FormClosed += this.settingsForm_FormClosed;
			swin.Show();
		}
		void settingsForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			environment.GlTables.ReloadCompanySettings();
		}
		#endregion
		#region Closings
		void mnuClosingChangeYear_Click(object sender, EventArgs e)
		{
			changeYear();
		}
		void mnuClosingChangeCompany_Click(object sender, EventArgs e)
		{
			changeCompany();
		}
		#endregion
		#region Misc
		void mnuShowCalculator_Click(object sender, EventArgs e)
		{
			// One instance is kept and shown modally each time, so it is never an MDI child.
			if (calculatorForm == null) calculatorForm = new CalculatorForm();
			calculatorForm.ShowDialog(this);
		}
		void mnuShowCalendar_Click(object sender, EventArgs e)
		{
			// Does nothing until startup has opened the root tables.
			if (environment.RootTables == null) return;
			// Closing the MDI calendar disposes it, so a fresh instance is made and parented again
			// before showing.
			if (calendarForm == null || calendarForm.IsDisposed) 
			{
				calendarForm = new CalendarForm(environment.RootTables);
				calendarForm.MdiParent = this;
			}
			calendarForm.Show();
		}
		void mnuShowSelectedPrinter_Click(object sender, EventArgs e)
		{
			string printer = EvriRio.PrinterManager.LetUserSelectPrinter(this, environment.DefaultPrinter, "Εκτυπωτής Παραστατικών");
			// A null or empty result means the user cancelled. Otherwise the printer is set in the
			// environment (updating the status bar) and saved as the stored default.
			if (printer != null && printer.Length > 0) 
			{
				environment.DefaultPrinter = printer;
				EvriRio.PrinterManager.SaveDefaultPrinter(printer);
			}
		}
		void mnuPermanentize_Click(object sender, EventArgs e)
		{
			this.oristikopoihsh();
		}
		void mnuSyggEntries_Click(object sender, EventArgs e)
		{
			openQuarofenForm(new SyggEntriesForm(environment.GlTables));
		}
		void mnuSyggEntriesReport_Click(object sender, EventArgs e)
		{
			runReport(new SyggEntriesReport(environment.GlTables));
		}
		void mnuManagePrinters_Click(object sender, EventArgs e)
		{
			openQuarofenForm(new EvriRio.PrintersForm());
		}
		void mnuGlPeriods_Click(object sender, EventArgs e)
		{
			this.editYearParameters();
		}
		void mnuExit_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		void mnuAbout_Click(object sender, EventArgs e)
		{
			EvriRio.Version.Show(EvriRio.QuarofenProgram.Gl, this);
		}
		void mnuUnbalancedEntries_Click(object sender, EventArgs e)
		{
			runReport(new UnbalancedEntriesReport(environment.GlTables));
		}
		void mnuClosingOpenYear_Click(object sender, EventArgs e)
		{
			this.openYear();
		}
		void mnuTheorisi_Click(object sender, EventArgs e)
		{
			var th = new TheorisiXartiou(environment, new CompanyData());
			// Stops if the user cancels the parameters, or if they produce zero or fewer pages,
			// before any printing confirmation is asked.
			if (!th.GetParametersFromUser(this)) return;
			if (th.PagesCount <= 0) 
			{
				return;
			}
			// The confirmation shows the page count and target printer. Printing starts only after
			// the user accepts.
			if (!EvriRio.Quest.Confirm("Θα τυπωθούν " + th.PagesCount.ToString() 
				+ " σελίδες στον εκτυπωτή\r\n" 
				+ th.PrinterName + "\r\n\r\nΕίστε σίγουρος;", this)) 
			{
				return;
			}
			th.DoPrint(this);
		}
		void mnuIsoKepyo_Click(object sender, EventArgs e)
		{
			// This balance runs through its own executor with this form as owner, not through
			// runReport.
			var ise = new IsozygioKepyoExec(environment.GlTables, this);
			ise.Run();
		}
		void mnuClosingCloseYear_Click(object sender, EventArgs e)
		{
			closeYear();
		}
		void mnuWorkingDate_Click(object sender, EventArgs e)
		{
			changeWorkingDate();
		}
		#endregion
		#endregion
		#region Utilities
					
		/// <summary>
		/// Opens a generic form window
		/// </summary>
		private void openQuarofenForm(QuarofenForm form)
		{
			// Status messages from the child are forwarded to the statMessage panel through
			// screen_StatusMessageChanged.
			form.StatusMessageChanged += this.screen_StatusMessageChanged;
			form.MdiParent = this;
			
			// Closing the report editor rebuilds the user-report menu, so created, renamed or
			// deleted reports show up at once.
			if (form is EditorForm)
			{
				// Refresh report menu entries in case of report creation / update / deletion
				form.FormClosed += (o, e) => updateReportGeneratorMenuEntries();
			}
			
			form.Show();
			// Show has already added the form to MdiChildren, so a count of 1 means it is the only
			// window. Only that one is pinned to the top-left corner; later windows keep their
			// default placement.
			if (this.MdiChildren.Length == 1) form.Location = new Point(0, 0);

			// allow interactive mode after displying window.
			if (form is StatefulModelForm)
			{
				((StatefulModelForm)form).InteractiveMode();
			}
		}

		void screen_StatusMessageChanged(object sender, EventArgs e)
		{
			// Senders that are not QuarofenForm are ignored.
			QuarofenForm form = sender as QuarofenForm;
			if (form == null) return;
			statMessage.Text = form.StatusMessage;
		}
		
		/// <summary>
		/// Execute common report code
		/// </summary>
		void runReport(ReportBase report)
		{			
			// The executor receives the preset criteria stored with the current GlTables. The
			// steps run in order: criteria, output selection, zoom hookup, execution. A null from
			// either dialog means cancel and nothing runs.
			EvriRio.Reports.Executor.Executor exec = new EvriRio.Reports.Executor.Executor(report, environment, environment.GlTables.PresetCriteria, this);
			
			var criteria = exec.LetUserSelectCriteria();
			if (criteria == null) return;
			var reportInfo = exec.SelectOutput(true, null, null);
			if (reportInfo == null) return;
			
			// Lets the report jump to the underlying ledger record through GlLogic.ZoomRecord.
			exec.Zoom += GlLogic.ZoomRecord;
			exec.Execute(criteria, reportInfo);
		}
		
		#endregion
		#region Misc

		/// <summary>
		/// Permanentize entries
		/// </summary>
		private void oristikopoihsh()
		{
			// The strategy is seeded with the working date. Journal integrity is checked first,
			// then the date range is asked for, and only then are the candidate entries counted
			// for the confirmation text.
			var strategy = new Gl.Strategies.LogistikopoihshStrategy(environment.GlTables, environment.WorkingDate);			
			if (!strategy.CheckJournalsIntegrity(this)) return;			
			if (!strategy.GetDatesFromUser(this)) return;			
			int ncount = strategy.CountNominees();
			
			// The prompt states the range and entry count and warns that the result cannot be
			// undone. Declining stops before anything changes.
			if (!EvriRio.Quest.Confirm("Θα γίνει Λογιστικοποίηση από "
				+ EvriRio.Cv.ToString(strategy.FromDate) + " έως " 
				+ EvriRio.Cv.ToString(strategy.ToDate) 
				+ "\r\nΘα λογιστικοποίηθούν " + ncount.ToString() + " εγγραφές"
				+ "\r\nAυτές οι εγγραφές δεν θα μπορούν να αλλάξουν"
				+ "\r\n\r\nΗ διαδικασία δεν μπορεί να αναιρεθεί!"
				+ "\r\nΕίστε σίγουρος;", 
				this)) return;

			try
			{
				// The work runs under a progress dialog. If it throws, the date save and success
				// message that follow are skipped, and the catch shows the error, so the stored
				// date only advances after a run without exceptions.
				EvriRio.Quest.Progress("Λογιστικοποίηση", strategy.RunBackground, null, this);

				// Save last oristikopoiisi date
				GlLogic.SetOristikopoihshDate(environment.GlTables, strategy.ToDate);
				
				EvriRio.Quest.Inform("Η εργασία ολοκληρώθηκε με επιτυχία", this);
			}
			catch (Exception x)
			{
				EvriRio.Quest.Inform("Παρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n" + x.Message, this);
			}
		}

		// Popup 
		IModel periodsPopup_formModel;
		/// <summary>
		/// These fields carry state from editYearParameters into the grid, validation and F8
		/// callbacks, which receive no other link to the dialog.
		/// </summary>
		bool periodsPopup_allowEditPeriods;
		bool periodsPopup_allowEditPicture;
	
		public void editYearParameters()
		{
			// Check if entries and accounts exist
			var etb = environment.GlTables.Entries;
			// Periods can be edited only while there are no entries, and the account picture only
			// while there are no accounts. Both answers are fixed when the dialog opens.
			periodsPopup_allowEditPeriods = (etb.Count() == 0);
			var atb = environment.GlTables.Accounts;
			periodsPopup_allowEditPicture = (atb.Count() == 0);

			var form = new QuarofenForm();
			form.Text = "Παράμετροι χρήσης";
			form.SetSize(22, 100);
			form.Say (1, 43, "Παράμετροι χρήσης");
			form.Line (2, 1, 100);
			form.Say(3, 1, "Μορφή λογαριασμού");
			// Binds the ACCOUNT-PICTURE model field, validated and normalized by
			// periodsPopup_AccountFormatHandler.
			var pic = form.Get(3, 20, 18, "ACCOUNT-PICTURE", periodsPopup_AccountFormatHandler);
			form.Say(3, 40, "(Διέσεις, χωρισμένες με τελείες, πχ ##.##.##.###)");
			form.Say(4, 1, "Η μορφή λογαριασμού μπορεί να αλλάξει μόνο όταν δεν υπάρχουν λογαριασμοί στο αρχείο");
			pic.AllowEdit = periodsPopup_allowEditPicture;
			
			form.Line (5, 1, 100);
			form.Say(6, 1, "Λογιστικές περίοδοι");
			var cols = new QuarofenGridColumnCollection();
			cols.Add(new QuarofenGridColumn("NUM",      "Α/Α",   3, -1, HorizontalAlignment.Right, null));
			cols.Add(new QuarofenGridColumn("CAPTION",  "Τίτλος", 30, periodsPopup_validatePeriodCaption));
			cols.Add(new QuarofenGridColumn("START",    "Εναρξη", 10, periodsPopup_validatePeriodDate));
			cols.Add(new QuarofenGridColumn("END",      "Λήξη",   10, periodsPopup_validatePeriodDate));
			// The grid is bound to the "periods" list and always shows exactly 12 rows, since
			// append, delete and row moves are disabled.
			var grid = form.Grid(7, 1, 13, 100, "periods", cols, ModelBase.DefaultFactory);
			grid.AllowAppend = false;
			grid.AllowDelete = false;
			grid.AllowMoveRow = false;
			grid.AllowEdit = periodsPopup_allowEditPeriods;
			grid.FullRowNavigation = !periodsPopup_allowEditPeriods; // a hack to let only [enter] be used to navigate.
			// The handler blocks editing of column 0, so the row number stays read-only.
			grid.BeforeEdit += this.periodsPopup_grid_BeforeEdit;
			form.Say(21, 1, "Οι λογιστικές περίοδοι μπορούν να αλλάξουν μόνο όταν δεν υπάρχουν κινήσεις στο αρχείο");
			form.Say(22, 1, "F8:  Αυτόματη συμπλήρωση με βάση τον 1ο μήνα");
			
			// F8 fills the periods automatically; see periodsPopup_CommandKey.
			form.CommandKey += this.periodsPopup_CommandKey;
			
			// Fix to show all months
			GlPeriodCollection gls_periods = GlLogic.LoadPeriods(environment.GlTables);
			var gls_periodsList = new ModelList();
			// Exactly 12 rows are built, so a stored 13th period (the balance period) is never
			// shown. Missing periods become blank rows whose PaCode is the padded row number; for
			// example, i = 2 gives "03".
			for (int i=0; i<12; i++)
			{
				GlPeriod period;
				if (i < gls_periods.Count)
				{
					period = gls_periods[i];
				}
				else
				{
					period = new GlPeriod();
					period.PaCode = (i+1).ToString().PadLeft(2, '0');
				}
				var rec = new ModelBase();
				rec["PA_CODE"] = period.PaCode;
				rec["NUM"] = i+1;
				rec["CAPTION"] = period.Caption;
				rec["START"] = period.Start;
				rec["END"] = period.End;
				rec["LOCKED"] = period.Locked;
				// LOCKED and ISOLOG are carried through the rows unchanged, so saving keeps those
				// values for each of the 12 periods.
				rec["ISOLOG"] = period.IsIsologismos;
				gls_periodsList.Add(rec);
			}

			periodsPopup_formModel = new ModelBase();
			periodsPopup_formModel["ACCOUNT-PICTURE"] = GlLogic.LoadAccountPicture(environment.GlTables);
			periodsPopup_formModel["periods"] = gls_periodsList;
			form.Bind(periodsPopup_formModel);
			
			// Cancelling the dialog saves nothing.
			if (form.ShowDialog(this) != DialogResult.OK) return;;
			
			// The picture is saved only if no accounts existed when the dialog opened. Otherwise
			// the user is told it was kept.
			if (!periodsPopup_allowEditPicture)
			{
				EvriRio.Quest.Inform("Η μορφή κωδικού δεν θα αλλάξει\r\nΥπάρχουν Λογαριασμοί", this);
			}
			else
			{
				GlLogic.SaveAccountPicture(EvriRio.Cv.ToString(periodsPopup_formModel["ACCOUNT-PICTURE"]), environment.GlTables);
			}
			
			// When entries exist, the periods are left as stored and the method ends here.
			if (!periodsPopup_allowEditPeriods)
			{
				EvriRio.Quest.Inform("Οι περίοδοι δεν θα αλλάξουν\r\nΥπάρχουν κινήσεις λογιστικής", this);
				return;
			}
			
			// The loaded collection is cleared and refilled from the 12 edited rows, so any stored
			// 13th period is dropped and recreated below.
			gls_periods.Clear();
			gls_periodsList = periodsPopup_formModel.RelatedModelList("periods");
			foreach (IModel s in gls_periodsList)
			{
				var newPeriod = new GlPeriod();
				newPeriod.PaCode   = EvriRio.Cv.ToString(s["PA_CODE"]);
				newPeriod.Caption  = EvriRio.Cv.ToString(s["CAPTION"]);
				newPeriod.Start    = EvriRio.Cv.ToDateTime(s["START"]);
				newPeriod.End      = EvriRio.Cv.ToDateTime(s["END"]);
				newPeriod.Locked   = EvriRio.Cv.ToBool(s["LOCKED"]);
				newPeriod.IsIsologismos= EvriRio.Cv.ToBool(s["ISOLOG"]);
				gls_periods.Add(newPeriod);
			}
			
			// Always have isologismos period
			System.Diagnostics.Trace.Assert(gls_periods.Count == 12, "Periods are supposed to be 12!");
			
			// The balance period always gets code "13", and both its start and end equal the 12th
			// period's end. For example, a 12th period ending 31/12 gives a 13th period from 31/12
			// to 31/12, which is the 13-period count that openCompanyAndYearDatabase checks for.
			var isologPeriod = new GlPeriod();
			isologPeriod.PaCode  = "13";
			isologPeriod.Caption = "Περίοδος Ισολογισμού";
			isologPeriod.Start   = gls_periods[11].End;
			isologPeriod.End     = gls_periods[11].End;
			isologPeriod.Locked  = false;
			gls_periods.Add(isologPeriod);
			
			GlLogic.SavePeriods(environment.GlTables, gls_periods);
		}
		
		bool periodsPopup_grid_BeforeEdit(QuarofenGrid sender, object rowModel, bool usingLetter, char specificLetter, Form ownerForm)
		{
			// Returning false for column 0 keeps the row-number column read-only.
			return sender.CurrentColNo > 0;
		}
		
		bool periodsPopup_validatePeriodCaption	(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) 
		{
			// Rejects an empty period title.
			return text.Length > 0;
		}
		bool periodsPopup_validatePeriodDate		(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) 
		{
			// Cv.ToDateTime yields DateTime.MinValue for unparseable text, which is rejected.
			// Accepted input is rewritten in the standard date format.
			var parsedDate = EvriRio.Cv.ToDateTime(text);
			if (parsedDate == DateTime.MinValue) return false;
			text = EvriRio.Cv.ToString(parsedDate);
			return true;
		}
		bool periodsPopup_AccountFormatHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) 
		{
			// Empty text is rejected. Otherwise the picture is parsed into segment lengths, and 1
			// to 8 segments are accepted and rebuilt as runs of '#' joined by dots. For example,
			// parsed lengths [2, 2, 3] give "##.##.###".
			if (text.Length == 0) return false;
			int[] ts = GlLogic.ParseAccountPicture(text);
			if (ts.Length == 0 || ts.Length > 8)
			{
				return false;
			}
			string np = "";
			foreach (int n in ts)
			{
				np += new string('#', n) + ".";
			}
			// Drops the trailing dot added after the last segment.
			if (np.EndsWith(".")) np = np.Substring(0, np.Length-1);
			text = np;
			
			return true;
		}
		
		bool periodsPopup_CommandKey(QuarofenForm sender, Keys keyData)
		{
			if (keyData == Keys.F8)
			{
				// F8 does nothing when periods may not be edited.
				if (!periodsPopup_allowEditPeriods) return false;
				// Popup form with months and call AddMonths
				string[] defMonths = {
					"Ιανουάριος",
					"Φεβρουάριος",
					"Μάρτιος",
					"Απρίλιος",
					"Μάιος",
					"Ιούνιος",
					"Ιούλιος",
					"Αύγουστος",
					"Σεπτέμβριος",
					"Οκτώβριος",
					"Νοέμβριος",
					"Δεκέμβριος" };
				int button = Quest.SelectOne(defMonths, "Μήνας έναρξης της χρήσης", 0, sender); 
				// A return of -1 means the month choice was cancelled.
				if (button == -1) return false;
				
				// The first period starts on day 1 of the chosen month in the current fiscal year,
				// and each following row starts the day after the previous row ends.
				var dt = new DateTime(environment.GlTables.Year.ToInteger(true), button+1, 1);
				ModelList m = periodsPopup_formModel.RelatedModelList("periods");
				for (int i = 0; i < 12; i++)
				{
					IModel rec = m[i];
					rec["CAPTION"] = defMonths[dt.Month - 1];
					rec["START"] = dt;
					dt = dt.AddMonths(1);
					// dt.Day is always 1 at this point, so subtracting it steps back to the last
					// day of the previous month. For example, choosing July (button 6) gives row 1
					// from 1 July to 31 July, row 2 from 1 August, and row 12 ending 30 June of
					// the next calendar year.
					dt = dt.AddDays(dt.Day*-1);
					rec["END"] = dt;
					dt = dt.AddDays(1);
				}
				
				return true;
			}
			
			return false;
		}
		
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Ctrl+Shift+F11 takes a snapshot of the shell, but only when no child window is open.
			// Otherwise the key goes to normal processing.
			if (this.MdiChildren.Length == 0 && keyData == (Keys.Shift | Keys.Control | Keys.F11))
			{
				EvriRio.ScreenGrabber.TakeSnapshotOf(this);
				return true;
			}
			
			return base.ProcessCmdKey (ref msg, keyData);
		}

		private void mnuExternalDataDesign_Click(object sender, EventArgs e)
		{
			// When the design window closes, the external-data submenu is rebuilt so new or
			// removed designs appear.
			var form = new UserImportsExportsForm(QuarofenProgram.Gl, environment.GlTables);
			form.FormClosed += this.userImpExpForm_FormClosed;
			openQuarofenForm(form);
		}

		void userImpExpForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			updateImportsExportsSubMenu();
		}
		
		private void updateImportsExportsSubMenu()
		{
			var tb = environment.RootTables.UserImportsExports;
			// Loads the designs flagged for the import menu and for the export menu, matched on
			// the program name in lower case and ordered by CODE.
			var m1 = tb.LoadMany("`IN_IMP_MENU` = 1 AND LOWER(`PROGRAM`) = " + environment.RootTables.Driver.FormatString(QuarofenProgram.Gl.ToString().ToLower()), "CODE", "CODE, CAPTION");
			var m2 = tb.LoadMany("`IN_EXP_MENU` = 1 AND LOWER(`PROGRAM`) = " + environment.RootTables.Driver.FormatString(QuarofenProgram.Gl.ToString().ToLower()), "CODE", "CODE, CAPTION");
			
			// Clearing also removes the design item, which is appended again as the last entry.
			this.mnuExternalDataSubmenu.MenuItems.Clear();
			
			// Submenu for imports
			foreach (UserImportsExportsRec r in m1)
			{
				var mie = new MenuItem();
				mie.Text += r.Caption + " (εισαγ)";
				// Tag starts as null, so += leaves the string "I:" plus the code. Exports use
				// "O:", and externalDataExecute_Click relies on this two-character prefix.
				mie.Tag  += "I:" + r.Code;
				mie.Click += this.externalDataExecute_Click;
				this.mnuExternalDataSubmenu.MenuItems.Add(mie);
			}
			
			if (m1.Count > 0) this.mnuExternalDataSubmenu.MenuItems.Add("-");
			
			// submenu for exports
			foreach (UserImportsExportsRec r in m2)
			{
				var mie = new MenuItem();
				mie.Text += r.Caption + " (εξαγ)";
				mie.Tag  += "O:" + r.Code;
				mie.Click += this.externalDataExecute_Click;
				this.mnuExternalDataSubmenu.MenuItems.Add(mie);
			}
			
			if (m2.Count > 0) this.mnuExternalDataSubmenu.MenuItems.Add("-");
			
			// Design is always available...
			if (m1.Count == 0 && m2.Count == 0)
			{
				var mie = new MenuItem("Κανένα");
				mie.Enabled = false;
				this.mnuExternalDataSubmenu.MenuItems.Add(mie);
				this.mnuExternalDataSubmenu.MenuItems.Add("-");
			}
			this.mnuExternalDataSubmenu.MenuItems.Add(this.mnuHelperExternalDataDesign);
		}
		
		void externalDataExecute_Click(object sender, EventArgs e)
		{
			string tag = (string)((MenuItem)sender).Tag;
			// The tag's first character is tested against the listed letters to decide export
			// versus import. Substring(2) then strips the prefix, leaving the design code.
			bool isExport = EvriRio.QuarofenStr.CharClass(tag, 0, "OoΟο");
			tag = tag.Substring(2);
			// The design is reloaded by code, since it may have been deleted after the menu was
			// built.
			var ie = environment.RootTables.UserImportsExports.LoadRec(QuarofenProgram.Gl, tag);
			if (ie == null)
			{
				EvriRio.Quest.Inform("Ο σχεδιασμός δεν βρέθηκε", this);
				return;
			}
			
			try
			{
				// Any exception from the import or export is shown to the user instead of
				// propagating.
				executeImportExport(ie.Caption, ie, isExport);
			}
			catch (Exception x)
			{
				EvriRio.Quest.Inform("Παρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n" + x.Message, this);
			}
		}
		
		private void executeImportExport(string caption, UserImportsExportsRec ie, bool isExport)
		{
			string filepath = "";
			
			// Query variables
			if (isExport)
			{
				// Before exporting, any questions the design defines are asked in a generated
				// form. Cancelling it ends the export, and with no questions the empty input model
				// is passed on.
				var qs = ie.GetQuestions(environment.GlTables);
				var input = new ModelBase();
				
				if (qs != null && qs.Count > 0) 
				{
					QuarofenForm form = new QuarofenForm();
					form.Text = "Εξαγωγή: " + caption;
					qs.PrepareVariables(input);
					qs.DoSaysAndGets(form, 1);
					form.Bind(input);
					if (form.ShowDialog(this) != DialogResult.OK) return;
				}
				
				// Ask for file
				var sfd = new System.Windows.Forms.SaveFileDialog();
				// The save dialog proposes the design caption as the file name. Cancelling it ends
				// the export.
				sfd.FileName = caption;
				sfd.Filter = "Αρχεία κειμένου (txt)|*.txt|Ολα τα αρχεία|*.*";
				if (sfd.ShowDialog(this) != DialogResult.OK) return;
				filepath = sfd.FileName;
				
				// Execute
				ie.PerformExport(environment.GlTables, filepath, this, input);
			}
			else
			{
				// Ask for file
				var ofd = new System.Windows.Forms.OpenFileDialog();
				ofd.Filter = "Αρχεία κειμένου (txt)|*.txt|Ολα τα αρχεία|*.*";
				// For imports, a preview comes first, and a false result stops before the actual
				// import runs.
				if (ofd.ShowDialog(this) != DialogResult.OK) return;
				filepath = ofd.FileName;
				
				// Preview records first. Abort is user cancels.
				if (!ie.PerformImportPreview(environment.GlTables, filepath, false, this)) return;
				
				// Really import
				ie.PerformImport(environment.GlTables, filepath, this);
			}
		}
		
		void openYear()
		{
			if (environment.GlTables.Company == null) return;
			
			// Opening is refused if the next year's gl database already exists.
			Year year = environment.GlTables.Year.Next();
			
			if (environment.GlTables.Driver.DatabaseExists(new DatabaseName(environment.GlTables.Company.Id, year, "gl")))
			{
				EvriRio.Quest.Inform("Το έτος \"" + year + "\" έχει ανοιχτεί ήδη.", this);
				return;
			}
			
			GlPeriodCollection periods = GlLogic.LoadPeriods(environment.GlTables);
			DateTime latestOn = periods.GetLatestDate();
			
			var close = new YearManagerInfo(environment.GlTables.Year, year, true);
			// The new year's first period starts the day after the latest date among the current
			// periods; for example, a latest date of 31/12 gives 1/1.
			close.FirstPeriodStartingDate = latestOn.AddDays(1);
			if (!close.GetUserOptions(this)) return;
			
			if (!EvriRio.Quest.Confirm("Η διαδικασία αυτή ανοίγει τα αρχεία του επόμενου έτους και ενημερώνει την απογραφή τους."
				+ "\r\n\r\nΗ διαδικασία δεν μπορεί να αναιρεθεί.\r\nΕίστε σίγουρος;", this)) return;
			
			try
			{
				// Runs after option selection and an explicit confirmation. Errors are reported to
				// the user and not rethrown.
				YearManager.PerformYearOperation(environment.GlTables, this, close);
				Quest.Inform("Η διαδικασία ολοκληρώθηκε με επιτυχία", this);
			}
			catch (Exception x)
			{
				Quest.Inform("Παρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n\r\n" + x.Message, this);
			}
		}
		
		void closeYear()
		{
			// Will close current year into the already opened next one.
			if (environment.GlTables.Company == null) return;
			
			Year nextYear = environment.GlTables.Year.Next();
			
			// Closing is the reverse of openYear's check: the next year's database must already
			// exist.
			if (!environment.GlTables.Driver.DatabaseExists(new DatabaseName(environment.GlTables.Company.Id, nextYear, "gl")))
			{
				Quest.Inform("Το έτος \"" + nextYear + "\" δεν έχει ανοιχτεί.", this);
				return;
			}
			
			// The same YearManagerInfo type is used as in openYear, with false as the third
			// argument here and true there.
			var close = new YearManagerInfo(environment.GlTables.Year, nextYear, false);
			if (!close.GetUserOptions(this)) return;
			
			if (!Quest.Confirm("Η διαδικασία αυτή τα υπόλοιπα στην νέα χρήση."
				+ "\r\n\r\nΗ διαδικασία δεν μπορεί να αναιρεθεί.\r\nΕίστε σίγουρος;", this)) return;
			
			try
			{
				YearManager.PerformYearOperation(environment.GlTables, this, close);
				Quest.Inform("Η διαδικασία ολοκληρώθηκε με επιτυχία", this);
			}
			catch (Exception x)
			{
				Quest.Inform("Παρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n\r\n" + x.Message, this);
			}
		}

		void changeWorkingDate()
		{
			string date = EvriRio.Cv.ToString(environment.WorkingDate);
			DateTime dt;
			do
			{
				// Asks repeatedly until the text parses to a date. Cancelling leaves the working
				// date unchanged.
				if (!Quest.InputBox("Δώστε ημερομηνία εργασίας", ref date, 8, this, false)) return;
				dt = EvriRio.Cv.ToDateTime(date);
			} while (dt == DateTime.MinValue);
			// Assigning the date raises WorkingDateChanged, which updates its status bar panel.
			environment.WorkingDate = dt;
		}

		void mnuUserReportsEditor_Click(object sender, EventArgs e)
		{
			// EditorForm triggers the user-report menu rebuild on close through openQuarofenForm.
			openQuarofenForm(new EditorForm(QuarofenProgram.Gl, environment.GlTables, GlLogic.ZoomRecord));
		}
		
		/// <summary>
		/// Regenerate custom report menu items
		/// </summary>
		private void updateReportGeneratorMenuEntries()
		{
			var tb = environment.RootTables.UserReports;
			// Loads only GL reports flagged for the menu, ordered by caption. The editor item is
			// appended again after them.
			var recs = tb.LoadMany("PROGRAM = 'GL' AND IN_MENU = 1", "CAPTION", "CODE, CAPTION");
			this.mnuUserReports.MenuItems.Clear();
			foreach (UserReportRec rr in recs)
			{
				var mi = new MenuItem(rr.Caption);
				mi.Click += this.reportGeneratorEntry_Click;
				mi.Tag = rr.Code;
				// Saved reports are listed even without the report-generator license special, but
				// they are disabled.
				mi.Enabled = environment.License.IsSpecialAllowed(LicenseSpecials.ReportGenerator);
				this.mnuUserReports.MenuItems.Add(mi);
			}
			
			if (recs.Count > 0) this.mnuUserReports.MenuItems.Add(new MenuItem("-"));
			this.mnuUserReports.MenuItems.Add(this.mnuUserReportsEditor);
		}
		
		void reportGeneratorEntry_Click(object sender, EventArgs e)
		{
			string code = (string)((MenuItem)sender).Tag;
			// The report is reloaded by the code in the Tag, since it may have been deleted after
			// the menu was built.
			var rec = environment.RootTables.UserReports.LoadRec(QuarofenProgram.Gl, code);
			if (rec == null) 
			{
				EvriRio.Quest.Inform("Η αναφορά δεν βρέθηκε", this);
				return;
			}
			
			// Load t.a.
			FastText ft = new FastText();
			// The stored content is unserialized into FastText and applied onto a new UserReport,
			// which then follows the same runReport path as the built-in reports.
			ft.Unserialize(rec.Content);
			
			// Create instance
			var report = new UserReport(environment.GlTables);
			report.FromFastText(ft);
			
			runReport(report);
		}

		#endregion
	}
}

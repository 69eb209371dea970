/*
 * Runs the program's main MDI window and ties its menus to one shared SxEnvironment object.
 * OnShown calls onStartup, which sets logging, hooks the environment's change events to the status
 * bar and title, and then steps through connection, license, user, company and year selection. If
 * any step is cancelled or fails, the form closes without asking. Menu handlers open child forms
 * through openQuarofenForm or run reports through runReport, and both pass them
 * environment.SxTables, the company-and-year database. Company and year switches go through
 * openCompanyAndYearDatabase, and the user-report and import/export submenus are rebuilt from
 * records in RootTables.
 */
namespace Sx
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using EvriRio;
	using EvriRio.DAL;
	using EvriRio.Reports.Executor;
	using EvriRio.Reports.UserReport;
	using EvriRio.Reports;
	using EvriRio.License;
	using EvriRio.Reports.Criteria;
	using EvriRio.PrintForms;

	/// <summary> MAIN FORM. </summary>
	public class MainForm : Form {
		/// <summary>
		/// Created on the first calculator request and then reused, shown modally each time.
		/// </summary>
		CalculatorForm calculatorForm;
		/// <summary>
		/// Created in onStartup once RootTables is open, and recreated by mnuShowCalendar_Click
		/// when it is missing or has been disposed.
		/// </summary>
		CalendarForm calendarForm;
		/// <summary>
		/// Shared state read by every handler: connection, root and company databases, license,
		/// user, company, year, printer and working date.
		/// </summary>
		SxEnvironment environment;
		private MainMenu mainMenu;
		private MenuItem menuItem1;
		private MenuItem menuItem7;
		private MenuItem menuItem50;
		private MenuItem menuItem31;
		private MenuItem mnuPrintParameters;
		private MenuItem mnuHelperEditCompany;
		private MenuItem menuItem42;
		private MenuItem mnuClosingChangeYear;
		private MenuItem mnuClosingChangeCompany;
		private MenuItem mnuClosingCloseYear;
		private MenuItem menuItem111;
		private MenuItem mnuShowCalculator;
		private MenuItem mnuShowCalendar;
		private MenuItem mnuShowSelectedPrinter;
		private StatusBar statusBar;
		private StatusBarPanel statMessage;
		private StatusBarPanel statCompany;
		private StatusBarPanel statUser;
		private StatusBarPanel statYear;
		private MenuItem mnuManagePrinters;
		private MenuItem menuItem4;
		private MenuItem mnuExit;
		private MenuItem mnuCustomers;
		private MenuItem mnuVendors;
		private MenuItem menuItem26;
		private MenuItem mnuIncomesConnection;
		private MenuItem mnuExpencesConnection;
		private MenuItem mnuIncomesEntries;
		private MenuItem mnuExpensesEntries;
		private MenuItem menuItem3;
		private MenuItem mnuPerformBridge;
		private MenuItem mnuCheckBridge;
		private MenuItem mnuIncomesReport;
		private MenuItem mnuExpensesReport;
		private MenuItem menuItem32;
		private MenuItem mnuCustomersReport;
		private MenuItem mnuVendorsReport;
		private MenuItem menuItem35;
		private MenuItem mnuVatImage;
		private MenuItem menuItem2;
		private MenuItem mnuIncomeBookCols;
		private MenuItem mnuExpenseBookCols;
		private MenuItem menuItem9;
		private MenuItem mnuCalculateTotals;
		private MenuItem mnuCalculateCustomers;
		private MenuItem mnuCalculateVendors;
		private MenuItem menuItem6;
		private MenuItem mnuAbout;
		private MenuItem mnuIncomesCatConnection;
		private MenuItem mnuExpensesCatConnection;
		private MenuItem menuItem8;
		private MenuItem mnuExternalDataSubmenu;
		private MenuItem mnuExternalDataDesign;
		private MenuItem menuItem12;
		private MenuItem menuItem13;
		private MenuItem mnuTheorisi;
		private MenuItem mnuParametersSubmenu;
		private MenuItem mnuIncomesTemplates;
		private MenuItem mnuExpensesTemplates;
		private MenuItem menuItem10;
		private MenuItem mnuWorkingDate;
		private MenuItem menuItem14;
		private StatusBarPanel statWorkingDate;
		private MenuItem menuItem11;
		private StatusBarPanel statLocation;
		private StatusBarPanel statPrinter;
		private MenuItem mnuUserReports;
		private MenuItem mnuUserReportsEditor;
		private MenuItem mnuTheorIncomesReport;
		private MenuItem mnuTheorExpensesReport;
		private MenuItem menuItem5;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Set when onStartup fails, so that OnClosing closes the form without the exit
		/// confirmation.
		/// </summary>
		bool forcedClosing;

		#region CONSTRUCT AND DISPOSE
		/// <summary>
		/// Only builds the controls; all database and login work waits until OnShown.
		/// </summary>
		public MainForm() {
			InitializeComponent();
		}
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
		#region Windows Form Designer generated code

		/// <summary> Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.mnuCustomers = new System.Windows.Forms.MenuItem();
			this.mnuVendors = new System.Windows.Forms.MenuItem();
			this.menuItem26 = new System.Windows.Forms.MenuItem();
			this.mnuIncomesConnection = new System.Windows.Forms.MenuItem();
			this.mnuExpencesConnection = new System.Windows.Forms.MenuItem();
			this.mnuIncomesCatConnection = new System.Windows.Forms.MenuItem();
			this.mnuExpensesCatConnection = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.mnuExit = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.mnuIncomesEntries = new System.Windows.Forms.MenuItem();
			this.mnuExpensesEntries = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.mnuIncomesTemplates = new System.Windows.Forms.MenuItem();
			this.mnuExpensesTemplates = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.mnuPerformBridge = new System.Windows.Forms.MenuItem();
			this.mnuCheckBridge = new System.Windows.Forms.MenuItem();
			this.menuItem50 = new System.Windows.Forms.MenuItem();
			this.mnuIncomesReport = new System.Windows.Forms.MenuItem();
			this.mnuExpensesReport = new System.Windows.Forms.MenuItem();
			this.menuItem32 = new System.Windows.Forms.MenuItem();
			this.mnuCustomersReport = new System.Windows.Forms.MenuItem();
			this.mnuVendorsReport = new System.Windows.Forms.MenuItem();
			this.menuItem35 = new System.Windows.Forms.MenuItem();
			this.mnuVatImage = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.mnuIncomeBookCols = new System.Windows.Forms.MenuItem();
			this.mnuExpenseBookCols = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.mnuCalculateTotals = new System.Windows.Forms.MenuItem();
			this.mnuCalculateCustomers = new System.Windows.Forms.MenuItem();
			this.mnuCalculateVendors = new System.Windows.Forms.MenuItem();
			this.mnuUserReports = new System.Windows.Forms.MenuItem();
			this.mnuUserReportsEditor = new System.Windows.Forms.MenuItem();
			this.menuItem31 = new System.Windows.Forms.MenuItem();
			this.mnuHelperEditCompany = new System.Windows.Forms.MenuItem();
			this.mnuManagePrinters = new System.Windows.Forms.MenuItem();
			this.mnuTheorisi = new System.Windows.Forms.MenuItem();
			this.menuItem14 = new System.Windows.Forms.MenuItem();
			this.mnuParametersSubmenu = new System.Windows.Forms.MenuItem();
			this.mnuPrintParameters = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.mnuExternalDataSubmenu = new System.Windows.Forms.MenuItem();
			this.mnuExternalDataDesign = new System.Windows.Forms.MenuItem();
			this.menuItem12 = new System.Windows.Forms.MenuItem();
			this.menuItem13 = new System.Windows.Forms.MenuItem();
			this.menuItem42 = new System.Windows.Forms.MenuItem();
			this.mnuClosingChangeYear = new System.Windows.Forms.MenuItem();
			this.mnuClosingChangeCompany = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.mnuClosingCloseYear = new System.Windows.Forms.MenuItem();
			this.menuItem111 = new System.Windows.Forms.MenuItem();
			this.mnuShowCalculator = new System.Windows.Forms.MenuItem();
			this.mnuShowCalendar = new System.Windows.Forms.MenuItem();
			this.mnuShowSelectedPrinter = new System.Windows.Forms.MenuItem();
			this.mnuWorkingDate = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.mnuAbout = new System.Windows.Forms.MenuItem();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.statMessage = new System.Windows.Forms.StatusBarPanel();
			this.statLocation = new System.Windows.Forms.StatusBarPanel();
			this.statCompany = new System.Windows.Forms.StatusBarPanel();
			this.statYear = new System.Windows.Forms.StatusBarPanel();
			this.statUser = new System.Windows.Forms.StatusBarPanel();
			this.statPrinter = new System.Windows.Forms.StatusBarPanel();
			this.statWorkingDate = new System.Windows.Forms.StatusBarPanel();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.mnuTheorExpensesReport = new System.Windows.Forms.MenuItem();
			this.mnuTheorIncomesReport = new System.Windows.Forms.MenuItem();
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
																					 this.menuItem50,
																					 this.menuItem2,
																					 this.mnuUserReports,
																					 this.menuItem31,
																					 this.menuItem42,
																					 this.menuItem111});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mnuCustomers,
																					  this.mnuVendors,
																					  this.menuItem26,
																					  this.mnuIncomesConnection,
																					  this.mnuExpencesConnection,
																					  this.mnuIncomesCatConnection,
																					  this.mnuExpensesCatConnection,
																					  this.menuItem4,
																					  this.mnuExit});
			this.menuItem1.Text = "Αρχεία";
			// 
			// mnuCustomers
			// 
			this.mnuCustomers.Index = 0;
			this.mnuCustomers.Text = "Πελάτες";
			this.mnuCustomers.Click += new System.EventHandler(this.mnuCustomers_Click);
			// 
			// mnuVendors
			// 
			this.mnuVendors.Index = 1;
			this.mnuVendors.Text = "Προμηθευτές";
			this.mnuVendors.Click += new System.EventHandler(this.mnuVendors_Click);
			// 
			// menuItem26
			// 
			this.menuItem26.Index = 2;
			this.menuItem26.Text = "-";
			// 
			// mnuIncomesConnection
			// 
			this.mnuIncomesConnection.Index = 3;
			this.mnuIncomesConnection.Text = "Σύνδεση εσόδων";
			this.mnuIncomesConnection.Click += new System.EventHandler(this.mnuIncomesConnection_Click);
			// 
			// mnuExpencesConnection
			// 
			this.mnuExpencesConnection.Index = 4;
			this.mnuExpencesConnection.Text = "Σύνδεση εξόδων";
			this.mnuExpencesConnection.Click += new System.EventHandler(this.mnuExpencesConnection_Click);
			// 
			// mnuIncomesCatConnection
			// 
			this.mnuIncomesCatConnection.Index = 5;
			this.mnuIncomesCatConnection.Text = "Σύνδεση κατηγοριών εσόδων";
			this.mnuIncomesCatConnection.Click += new System.EventHandler(this.mnuIncomesCatConnection_Click);
			// 
			// mnuExpensesCatConnection
			// 
			this.mnuExpensesCatConnection.Index = 6;
			this.mnuExpensesCatConnection.Text = "Σύνδεση κατηγοριών εξόδων";
			this.mnuExpensesCatConnection.Click += new System.EventHandler(this.mnuExpensesCatConnection_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 7;
			this.menuItem4.Text = "-";
			// 
			// mnuExit
			// 
			this.mnuExit.Index = 8;
			this.mnuExit.Text = "Εξοδος";
			this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 1;
			this.menuItem7.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mnuIncomesEntries,
																					  this.mnuExpensesEntries,
																					  this.menuItem3,
																					  this.mnuIncomesTemplates,
																					  this.mnuExpensesTemplates,
																					  this.menuItem10,
																					  this.mnuPerformBridge,
																					  this.mnuCheckBridge});
			this.menuItem7.Text = "Εγγραφές";
			// 
			// mnuIncomesEntries
			// 
			this.mnuIncomesEntries.Index = 0;
			this.mnuIncomesEntries.Text = "Εγγραφές εσόδων";
			this.mnuIncomesEntries.Click += new System.EventHandler(this.mnuIncomesEntries_Click);
			// 
			// mnuExpensesEntries
			// 
			this.mnuExpensesEntries.Index = 1;
			this.mnuExpensesEntries.Text = "Εγγραφές εξόδων";
			this.mnuExpensesEntries.Click += new System.EventHandler(this.mnuExpensesEntries_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 2;
			this.menuItem3.Text = "-";
			// 
			// mnuIncomesTemplates
			// 
			this.mnuIncomesTemplates.Index = 3;
			this.mnuIncomesTemplates.Text = "Πρότυπα εσόδων";
			this.mnuIncomesTemplates.Click += new System.EventHandler(this.mnuIncomesTemplates_Click);
			// 
			// mnuExpensesTemplates
			// 
			this.mnuExpensesTemplates.Index = 4;
			this.mnuExpensesTemplates.Text = "Πρότυπα εξόδων";
			this.mnuExpensesTemplates.Click += new System.EventHandler(this.mnuExpensesTemplates_Click);
			// 
			// menuItem10
			// 
			this.menuItem10.Index = 5;
			this.menuItem10.Text = "-";
			// 
			// mnuPerformBridge
			// 
			this.mnuPerformBridge.Index = 6;
			this.mnuPerformBridge.Text = "Γέφυρα με Εμπορική Διαχείριση";
			this.mnuPerformBridge.Click += new System.EventHandler(this.mnuPerformBridge_Click);
			// 
			// mnuCheckBridge
			// 
			this.mnuCheckBridge.Index = 7;
			this.mnuCheckBridge.Text = "Ελεγχος Γέφυρας";
			this.mnuCheckBridge.Click += new System.EventHandler(this.mnuCheckBridge_Click);
			// 
			// menuItem50
			// 
			this.menuItem50.Index = 2;
			this.menuItem50.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.mnuIncomesReport,
																					   this.mnuExpensesReport,
																					   this.menuItem32,
																					   this.mnuTheorIncomesReport,
																					   this.mnuTheorExpensesReport,
																					   this.menuItem5,
																					   this.mnuCustomersReport,
																					   this.mnuVendorsReport,
																					   this.menuItem35,
																					   this.mnuVatImage});
			this.menuItem50.Text = "Εκτυπώσεις";
			// 
			// mnuIncomesReport
			// 
			this.mnuIncomesReport.Index = 0;
			this.mnuIncomesReport.Text = "Εσόδων";
			this.mnuIncomesReport.Click += new System.EventHandler(this.mnuIncomesReport_Click);
			// 
			// mnuExpensesReport
			// 
			this.mnuExpensesReport.Index = 1;
			this.mnuExpensesReport.Text = "Εξόδων";
			this.mnuExpensesReport.Click += new System.EventHandler(this.mnuExpensesReport_Click);
			// 
			// menuItem32
			// 
			this.menuItem32.Index = 2;
			this.menuItem32.Text = "-";
			// 
			// mnuCustomersReport
			// 
			this.mnuCustomersReport.Index = 6;
			this.mnuCustomersReport.Text = "Ευρετήριο Πελατών";
			this.mnuCustomersReport.Click += new System.EventHandler(this.mnuCustomersReport_Click);
			// 
			// mnuVendorsReport
			// 
			this.mnuVendorsReport.Index = 7;
			this.mnuVendorsReport.Text = "Ευρετήριο Προμηθευτών";
			this.mnuVendorsReport.Click += new System.EventHandler(this.mnuVendorsReport_Click);
			// 
			// menuItem35
			// 
			this.menuItem35.Index = 8;
			this.menuItem35.Text = "-";
			// 
			// mnuVatImage
			// 
			this.mnuVatImage.Index = 9;
			this.mnuVatImage.Text = "Εικόνα ΦΠΑ";
			this.mnuVatImage.Click += new System.EventHandler(this.mnuVatImage_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 3;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mnuIncomeBookCols,
																					  this.mnuExpenseBookCols,
																					  this.menuItem9,
																					  this.mnuCalculateTotals,
																					  this.mnuCalculateCustomers,
																					  this.mnuCalculateVendors});
			this.menuItem2.Text = "Σχ. Βιβλίου";
			// 
			// mnuIncomeBookCols
			// 
			this.mnuIncomeBookCols.Index = 0;
			this.mnuIncomeBookCols.Text = "Στήλες Εσόδων";
			this.mnuIncomeBookCols.Click += new System.EventHandler(this.mnuIncomeBookCols_Click);
			// 
			// mnuExpenseBookCols
			// 
			this.mnuExpenseBookCols.Index = 1;
			this.mnuExpenseBookCols.Text = "Στήλες Εξόδων";
			this.mnuExpenseBookCols.Click += new System.EventHandler(this.mnuExpenseBookCols_Click);
			// 
			// menuItem9
			// 
			this.menuItem9.Index = 2;
			this.menuItem9.Text = "-";
			// 
			// mnuCalculateTotals
			// 
			this.mnuCalculateTotals.Index = 3;
			this.mnuCalculateTotals.Text = "Υπολογισμός συνόλων";
			this.mnuCalculateTotals.Click += new System.EventHandler(this.mnuCalculateTotals_Click);
			// 
			// mnuCalculateCustomers
			// 
			this.mnuCalculateCustomers.Index = 4;
			this.mnuCalculateCustomers.Text = "Αθροιστές πελατών";
			this.mnuCalculateCustomers.Click += new System.EventHandler(this.mnuCalculateCustomers_Click);
			// 
			// mnuCalculateVendors
			// 
			this.mnuCalculateVendors.Index = 5;
			this.mnuCalculateVendors.Text = "Αθροιστές προμηθευτών";
			this.mnuCalculateVendors.Click += new System.EventHandler(this.mnuCalculateVendors_Click);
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
																					   this.mnuManagePrinters,
																					   this.mnuTheorisi,
																					   this.menuItem14,
																					   this.mnuParametersSubmenu,
																					   this.mnuPrintParameters,
																					   this.menuItem8,
																					   this.mnuExternalDataSubmenu});
			this.menuItem31.Text = "Βοηθητικά";
			// 
			// mnuHelperEditCompany
			// 
			this.mnuHelperEditCompany.Index = 0;
			this.mnuHelperEditCompany.Text = "Εταιρία";
			this.mnuHelperEditCompany.Click += new System.EventHandler(this.mnuHelperEditCompany_Click);
			// 
			// mnuManagePrinters
			// 
			this.mnuManagePrinters.Index = 1;
			this.mnuManagePrinters.Text = "Εκτυπωτές";
			this.mnuManagePrinters.Click += new System.EventHandler(this.mnuManagePrinters_Click);
			// 
			// mnuTheorisi
			// 
			this.mnuTheorisi.Index = 2;
			this.mnuTheorisi.Text = "Θεώρηση χαρτιού";
			this.mnuTheorisi.Click += new System.EventHandler(this.mnuTheorisi_Click);
			// 
			// menuItem14
			// 
			this.menuItem14.Index = 3;
			this.menuItem14.Text = "-";
			// 
			// mnuParametersSubmenu
			// 
			this.mnuParametersSubmenu.Index = 4;
			this.mnuParametersSubmenu.Text = "Παράμετροι";
			// 
			// mnuPrintParameters
			// 
			this.mnuPrintParameters.Index = 5;
			this.mnuPrintParameters.Text = "Εκτ. παραμέτρων";
			this.mnuPrintParameters.Click += new System.EventHandler(this.mnuPrintParameters_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 6;
			this.menuItem8.Text = "-";
			// 
			// mnuExternalDataSubmenu
			// 
			this.mnuExternalDataSubmenu.Index = 7;
			this.mnuExternalDataSubmenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																									this.mnuExternalDataDesign,
																									this.menuItem12,
																									this.menuItem13});
			this.mnuExternalDataSubmenu.Text = "Εξωτερικά δεδομένα";
			// 
			// mnuExternalDataDesign
			// 
			this.mnuExternalDataDesign.Index = 0;
			this.mnuExternalDataDesign.Text = "Σχεδίαση";
			this.mnuExternalDataDesign.Click += new System.EventHandler(this.mnuExternalDataDesign_Click);
			// 
			// menuItem12
			// 
			this.menuItem12.Index = 1;
			this.menuItem12.Text = "-";
			// 
			// menuItem13
			// 
			this.menuItem13.Enabled = false;
			this.menuItem13.Index = 2;
			this.menuItem13.Text = "Καμμία";
			// 
			// menuItem42
			// 
			this.menuItem42.Index = 6;
			this.menuItem42.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.mnuClosingChangeYear,
																					   this.mnuClosingChangeCompany,
																					   this.menuItem11,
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
			// menuItem11
			// 
			this.menuItem11.Index = 2;
			this.menuItem11.Text = "-";
			// 
			// mnuClosingCloseYear
			// 
			this.mnuClosingCloseYear.Index = 3;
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
																						this.menuItem6,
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
			// menuItem6
			// 
			this.menuItem6.Index = 4;
			this.menuItem6.Text = "-";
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
			// menuItem5
			// 
			this.menuItem5.Index = 5;
			this.menuItem5.Text = "-";
			// 
			// mnuTheorExpensesReport
			// 
			this.mnuTheorExpensesReport.Index = 4;
			this.mnuTheorExpensesReport.Text = "Θεωρημένη Εξόδων";
			this.mnuTheorExpensesReport.Click += new System.EventHandler(this.mnuTheorExpensesReport_Click);
			// 
			// mnuTheorIncomesReport
			// 
			this.mnuTheorIncomesReport.Index = 3;
			this.mnuTheorIncomesReport.Text = "Θεωρημένη Εσόδων";
			this.mnuTheorIncomesReport.Click += new System.EventHandler(this.mnuTheorIncomesReport_Click);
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
			this.Text = "Εσοδα Εξοδα";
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
		#region ENTRY POINT

		/// <summary>
		/// Windows Forms needs a single-threaded apartment for the UI thread, so the entry point is
		/// marked STAThread.
		/// </summary>
		[STAThread]
		static void Main() {
			Application.EnableVisualStyles();
			Application.DoEvents();
			// Blocks until the main form closes; startup logic runs later, from OnShown.
			Application.Run(new MainForm());
		}
		#endregion
		#region STARTUP AND SHUTDOWN
		/// <summary> MAIN STARTUP. </summary>
		private bool onStartup() {
			// The steps run in dependency order: license, user and company come from RootTables,
			// which needs the connection, and the company database needs user, company and year.
			// Any null or exception returns false.
			LoggingLevel ll;
			// An unreadable stored log level falls back to Verbose rather than to the "Error" default,
			// so a corrupt setting turns on full logging.
			if (!Enum.TryParse(LocalStorage.LoadKey("LogLevel", "Error"), true, out ll)) {
				ll = LoggingLevel.Verbose;
			}
			QuarofenLog.LoggingLevel = ll;
			// With no stored filter, the category filter is an empty string.
			QuarofenLog.CategoriesFilter = LocalStorage.LoadKey("LogFilter", string.Empty);
			environment = new SxEnvironment();
			// Handlers are attached before the properties below are assigned, so those assignments
			// can reach the status bar and title handlers.
			environment.DefaultPrinterChanged += new EventHandler(environment_DefaultPrinterChanged);
			environment.LicenseChanged += new EventHandler(environment_LicenseChanged);
			environment.ConnectionChanged += new EventHandler(environment_ConnectionChanged);
			environment.RootTablesChanged += new EventHandler(environment_RootExecEnvChanged);
			environment.UserChanged += new EventHandler(environment_UserChanged);
			environment.CompanyChanged += new EventHandler(environment_CompanyChanged);
			environment.YearChanged += new EventHandler(environment_YearChanged);
			environment.WorkingDateChanged += new EventHandler(environment_WorkingDateChanged);
			environment.DefaultPrinter = PrinterManager.LoadDefaultPrinter();
			environment.WorkingDate = DateTime.Today;
			// The parameters submenu is built without a database. editParametersSubTable_Click
			// expects each generated item's Tag to be a sub-table code.
			SxtablTable sxTables = new SxtablTable(null);
			sxTables.GenerateMenuItems(mnuParametersSubmenu, new EventHandler(editParametersSubTable_Click));
			ConnectionPoint cnpnt = QuarofenUi.SelectAndConnectToConnection(this);
			// A null connection means the user cancelled, and the program then closes.
			if (cnpnt == null) { return false; }
			environment.Connection = cnpnt;
			environment.RootTables = new RootDatabase(environment);
			try {
				// If the root database fails to open, its message is shown and startup stops.
				environment.RootTables.OpenDatabase(false);
			} catch (Exception x) {
				Quest.Inform(x.Message, this);
				return false;
			}
			// The license is checked for this program against the root database; null stops
			// startup.
			QuarofenLicense lic = QuarofenUi.LoadAndVerifyLicense(environment.RootTables, QuarofenProgram.Sx, this);
			if (lic == null) { return false; }
			environment.License = lic;
			calendarForm = new CalendarForm(environment.RootTables);
			UserRec user = QuarofenUi.UserSelection(environment.RootTables, this, UserRight.Sx, false);
			if (user == null) { return false; }
			environment.User = user;
			// Preselects the user's LastCompany, which openCompanyAndYearDatabase updates on every
			// successful open.
			Company company = QuarofenUi.CompanySelection(environment.RootTables, environment.User, "Επιλογή εταιρίας", environment.User.LastCompany, this);
			if (company == null) { return false; }
			environment.Company = company;
			Year year = QuarofenUi.YearSelection(environment.RootTables, environment.User, environment.Company, "Επιλογή έτους", QuarofenProgram.Sx, false, Year.Current, this);
			if (year == null) { return false; }
			environment.Year = year;
			// Errors are already shown inside openCompanyAndYearDatabase, so only the result is
			// checked here.
			if (!openCompanyAndYearDatabase(environment.Company, environment.Year)) { return false; }
			// The menus are built only now, because updateReportGeneratorMenuEntries reads
			// environment.License and both read RootTables.
			updateReportGeneratorMenuEntries();
			updateImportsExportsSubMenu();
			environment.SxTables.ReloadVatCategories();
			return true;
		}
		/// <summary>
		/// Each of these handlers copies one environment value into its status panel, and shows
		/// empty text when that value is null.
		/// </summary>
		private void environment_DefaultPrinterChanged(object sender, EventArgs e) {
			statPrinter.Text = environment.DefaultPrinter;
		}
		private void environment_WorkingDateChanged(object sender, EventArgs e) {
			statWorkingDate.Text = Cv.ToString(environment.WorkingDate);
		}
		private void environment_UserChanged(object sender, EventArgs e) {
			statUser.Text = (environment.User == null) ? string.Empty : environment.User.UserName;
		}
		private void environment_RootExecEnvChanged(object sender, EventArgs e) {
		}
		private void environment_LicenseChanged(object sender, EventArgs e) {
			// The title is reset to its base text before the license company is appended, so
			// repeated license changes do not stack suffixes.
			Text = "ΦΟΙΝΙΞ Έσοδα-Έξοδα";
			if (environment.License != null) { Text += " - " + environment.License.Company; }
		}
		private void environment_ConnectionChanged(object sender, EventArgs e) {
			statLocation.Text = (environment.Connection == null) ? string.Empty : environment.Connection.Title;
		}
		private void environment_YearChanged(object sender, EventArgs e) {
			statYear.Text = (environment.Year == null) ? string.Empty : environment.Year.ToString(true);
		}
		private void environment_CompanyChanged(object sender, EventArgs e) {
			statCompany.Text = (environment.Company == null) ? string.Empty : environment.Company.Name;
		}
		private void editParametersSubTable_Click(object sender, EventArgs e) {
			MenuItem mi = (MenuItem)sender;
			// The Tag code picks both the sub-table definition in SxTables and its edit settings
			// in RootTables.
			string code = (string)mi.Tag;
			SubTable tbl = environment.SxTables.Sxtabl.FindSubTableByCode(code);
			EvriRio.SysParamsEditsRec spe = environment.RootTables.SysParamsEdits.LoadRec(QuarofenProgram.Sx, code);
			EvriRio.SubTables.ListEditingForm form = new EvriRio.SubTables.ListEditingForm(tbl, spe);
			form.MdiParent = this;
            // VAT categories are reloaded whenever any parameter editor closes, whichever table it
            // edited.
            form.FormClosed += (o, a) => environment.SxTables.ReloadVatCategories();
			form.Show();
		}
		/// <summary> Opens company and year. </summary>
		private bool openCompanyAndYearDatabase(Company comp, Year year) {
			// The new database is created if missing and opened before anything in the environment
			// changes. If this fails, the current company, year and SxTables stay in use.
			SxDatabase db = null;
			try {
				db = new SxDatabase(environment, comp.Id, year);
				if (!db.DatabaseExists()) {
					db.CreateDatabase();
				}
				db.OpenDatabase(false);
			} catch (Exception e) {
				string s = "Ανοιγμα βάσης δεδομένων εταιρίας " + comp.Id + ", έτους " + year.ToString(true) + "\r\n"
						 + "Παρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n" + e.Message;
				// The error shows the company id and year in a read-only memo, and the switch is
				// abandoned.
				Quest.MemoEdit("Σφάλμα", ref s, this, true);
				return false;
			}
			// The old company database is closed only after the new one opened, so a failed switch
			// never leaves the program without one.
			if (environment.SxTables != null) {
		                environment.SxTables.CloseDatabase();
			}
			environment.SxTables = db;
			// Company and year are set after SxTables, so their change handlers run with the new
			// database already in place.
			environment.Company = comp;
			environment.Year = year;
			// Stores the last company on the user record and the default year per user, company
			// and program, which are the preselections at the next startup and in the selection
			// dialogs.
			environment.User.LastCompany = environment.Company.Id;
			environment.User.Update();
			environment.RootTables.UserCmps.SetUserDefaultYear(environment.User.UserName, environment.Company.Id, QuarofenProgram.Sx, environment.Year);
			return true;
		}
		/// <summary> Change current company. </summary>
		private void changeCompany() {
			// Child forms are built with the current SxTables, which the switch would close, so a
			// company change is refused while any child window is open.
			if (MdiChildren.Length != 0) {
				Quest.Inform("Κλείστε όλα τα παράθυρα πρώτα...", this);
				return;
			}
			Company newComp = QuarofenUi.CompanySelection(environment.RootTables, environment.User, "Επιλογή εταιρίας", environment.Company.Id, this);
			if (newComp == null) { return; }
			Year year = QuarofenUi.YearSelection(environment.RootTables, environment.User, newComp, "Επιλογή χρήσης", QuarofenProgram.Sx, false, environment.Year, this);
			if (year == null) { return; }
			// The result is ignored; on failure the previous company and year remain open.
			openCompanyAndYearDatabase(newComp, year);
		}
		/// <summary> Change current year. </summary>
		private void changeYear() {
			// Refused for the same reason as in changeCompany: open children hold the current
			// SxTables.
			if (MdiChildren.Length != 0) {
				Quest.Inform("Κλείστε όλα τα παράθυρα πρώτα...", this);
				return;
			}
			Year year = QuarofenUi.YearSelection(environment.RootTables, environment.User, environment.Company, "Επιλογή χρήσης", QuarofenProgram.Sx, true, environment.Year, this);
			if (year == null) { return; }
			// Reopens the same company with the chosen year, through the same path as a company
			// change.
			openCompanyAndYearDatabase(environment.Company, year);
		}
		/// <summary> MAIN SHUTDOWN. </summary>
		private void onShutDown() {
			// Each database may be null if startup stopped early. The company database is closed
			// before the root database.
			if (environment.SxTables != null) {
				environment.SxTables.CloseDatabase();
			}
			if (environment.RootTables != null) {
				environment.RootTables.CloseDatabase();
			}
			saveMenuFlags();
		}
		#endregion
		#region WIN FORM UI

		protected override void OnKeyPress(KeyPressEventArgs e) {
			// Because KeyPreview is on, the form sees Escape first; it closes the program only
			// when no child window is open, otherwise the key passes on.
			if (e.KeyChar == (char)Keys.Escape) {
				if (MdiChildren.Length == 0) {
					Close();
					return;
				}
			}
			base.OnKeyPress(e);
		}

		protected override void OnShown(EventArgs e) {
			// Startup runs once the window is shown, so its dialogs have a visible owner. On
			// failure the form closes without confirmation.
			if (!onStartup()) {
				forcedClosing = true;
				Close();
			}
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
			base.OnClosing(e);
			// Normal closes ask for confirmation, and refusing cancels the close; forced closes
			// skip the question.
			if (!forcedClosing) {
				if (!Quest.Confirm("Εξοδος - Είστε σίγουροι;", this)) {
					e.Cancel = true;
					return;
				}
			}
		}

		protected override void OnClosed(EventArgs e) {
			// Closing the databases runs only after the close was accepted.
			onShutDown();
		}
		#endregion
		#region MENU
		/// <summary> Restore menu flags. </summary>
		private void loadMenuFlags() {
		}

		/// <summary> Save menu flags. </summary>
		private void saveMenuFlags() {
		}

		private void mnuHelperEditCompany_Click(object sender, EventArgs e) {
			SettingsForm f = new SettingsForm(environment.SxTables);
			// On close, the company settings are reloaded from SxTables, so edits take effect
			// without reopening the company.
			f.FormClosed += new FormClosedEventHandler(settingsForm_FormClosed);
			f.MdiParent = this;
			f.Show();
		}

		private void settingsForm_FormClosed(object sender, FormClosedEventArgs e) {
			environment.SxTables.ReloadCompanySettings();
		}

		private void mnuClosingChangeYear_Click(object sender, EventArgs e) {
			changeYear();
		}

		private void mnuClosingChangeCompany_Click(object sender, EventArgs e) {
			changeCompany();
		}

		private void mnuPrintParameters_Click(object sender, EventArgs e) {
			runReport(new ParametersReport(environment.SxTables));
		}

		private void mnuShowCalculator_Click(object sender, EventArgs e) {
			if (calculatorForm == null) {
				calculatorForm = new CalculatorForm();
			}
			// The same calculator instance is shown modally on each request.
			calculatorForm.ShowDialog(this);
		}

		private void mnuShowCalendar_Click(object sender, EventArgs e) {
			if (environment.RootTables == null) { return; }
			// Recreated if the user closed the previous calendar, since a disposed form cannot be
			// shown again.
			if (calendarForm == null || calendarForm.IsDisposed) {
				calendarForm = new CalendarForm(environment.RootTables);
				calendarForm.MdiParent = this;
			}
			calendarForm.Show();
		}

		private void mnuShowSelectedPrinter_Click(object sender, EventArgs e) {
			string newprn = PrinterManager.LetUserSelectPrinter(this, environment.DefaultPrinter, "Εκτυπωτής Παραστατικών");
			// A null or empty result means the user cancelled. Otherwise the choice is stored for
			// later sessions and set on the environment, which updates the printer panel.
			if (newprn != null && newprn.Length > 0) {
				environment.DefaultPrinter = newprn;
				PrinterManager.SaveDefaultPrinter(newprn);
			}
		}

		private void mnuManagePrinters_Click(object sender, EventArgs e) {
			openQuarofenForm(new PrintersForm());
		}

		private void mnuExit_Click(object sender, EventArgs e) {
			Close();
		}

		private void mnuCustomers_Click(object sender, EventArgs e) {
			// The second argument is true for customers and false for vendors.
			openQuarofenForm(new PersonForm(environment.SxTables, true, 
				environment, environment.SxTables.Company.Id, environment.SxTables.Year));
		}

		private void mnuVendors_Click(object sender, EventArgs e) {
			openQuarofenForm(new PersonForm(environment.SxTables, false, 
				environment, environment.SxTables.Company.Id, environment.SxTables.Year));
		}

		private void mnuCustomersReport_Click(object sender, EventArgs e) {
			runReport(new PersonsEvretiriaReport(environment.SxTables, true));
		}

		private void mnuVendorsReport_Click(object sender, EventArgs e) {
			runReport(new PersonsEvretiriaReport(environment.SxTables, false));
		}

		private void mnuIncomeBookCols_Click(object sender, EventArgs e) {
			// The flag is false for incomes and true for expenses here, the reverse of EntriesForm
			// and EntryTemplatesForm, which take true for incomes.
			openQuarofenForm(new BookForm(environment.SxTables, false));
		}

		private void mnuExpenseBookCols_Click(object sender, EventArgs e) {
			openQuarofenForm(new BookForm(environment.SxTables, true));
		}

		private void mnuIncomesEntries_Click(object sender, EventArgs e) {
			openQuarofenForm(new EntriesForm(environment.SxTables, true));
		}

		private void mnuExpensesEntries_Click(object sender, EventArgs e) {
			openQuarofenForm(new EntriesForm(environment.SxTables, false));
		}

		private void mnuCalculateTotals_Click(object sender, EventArgs e) {
			// The recalculation runs in the progress dialog inside one transaction. The commit
			// happens after Progress returns, and a rollback happens only if an exception reaches
			// this method.
			if (!Quest.Confirm("Υπολογισμός Συνόλων - Είστε σίγουρος;", this)) { return; }
			environment.SxTables.Driver.BeginTransaction();
			try {
				Quest.Progress("Υπολογισμός συνόλων", new System.ComponentModel.DoWorkEventHandler(SxLogic.BgCalculateTotals), environment.SxTables, this);
				environment.SxTables.Driver.CommitTransaction();
				Quest.Inform("Η διαδικασία ολοκληρώθηκε", this);
			} catch (Exception err) {
				environment.SxTables.Driver.RollbackTransaction();
				Quest.Inform("Παρουσιάστηκε σφάλμα κατά την ενημέρωση:\r\n" + err.Message, this);
				return;
			}
		}

		/// <summary>
		/// Customer and vendor totals use the same background routine and differ only by
		/// is_customers; unlike the totals, no completion message is shown.
		/// </summary>
		private void mnuCalculateCustomers_Click(object sender, EventArgs e) {
			if (!Quest.Confirm("Αθροιστές Πελατών - Είστε σίγουρος;", this)) { return; }
			environment.SxTables.Driver.BeginTransaction();
			try {
				SxLogic.BgCalculatePersonsInfo info = new SxLogic.BgCalculatePersonsInfo();
				info.database = environment.SxTables;
				info.is_customers = true;
				Quest.Progress("Υπολογισμός συνόλων", new System.ComponentModel.DoWorkEventHandler(SxLogic.BgCalculatePersons), info, this);
				environment.SxTables.Driver.CommitTransaction();
			} catch (Exception err) {
				environment.SxTables.Driver.RollbackTransaction();
				Quest.Inform("Παρουσιάστηκε σφάλμα κατά την ενημέρωση:\r\n" + err.Message, this);
				return;
			}
		}

		private void mnuCalculateVendors_Click(object sender, EventArgs e) {
			if (!Quest.Confirm("Αθροιστές Προμηθευτών - Είστε σίγουρος;", this)) { return; }
			environment.SxTables.Driver.BeginTransaction();
			try {
				SxLogic.BgCalculatePersonsInfo info = new SxLogic.BgCalculatePersonsInfo();
				info.database = environment.SxTables;
				info.is_customers = false;
				Quest.Progress("Υπολογισμός συνόλων", new System.ComponentModel.DoWorkEventHandler(SxLogic.BgCalculatePersons), info, this);
				environment.SxTables.Driver.CommitTransaction();
			} catch (Exception err) {
				environment.SxTables.Driver.RollbackTransaction();
				Quest.Inform("Παρουσιάστηκε σφάλμα κατά την ενημέρωση:\r\n" + err.Message, this);
				return;
			}
		}

		private void mnuCheckBridge_Click(object sender, EventArgs e) {
			BridgeForm f = new BridgeForm();
			// Limits the bridge check to these four entity codes.
			string[] SupportEntities = new string[] { "arcust", "apvend", "armast", "apmast" };
			f.Setup(environment, environment.SxTables.Company.Id, environment.SxTables.Year, QuarofenProgram.Sx, SupportEntities);
			openQuarofenForm(f);
		}


		private void mnuIncomesReport_Click(object sender, EventArgs e) {
			// True selects the incomes report and false the expenses report, here and in the
			// Theorimeni variant.
			runReport(new IncomesOrExpensesReport(environment.SxTables, true));
		}

		private void mnuExpensesReport_Click(object sender, EventArgs e) {
			runReport(new IncomesOrExpensesReport(environment.SxTables, false));
		}

		private void mnuTheorIncomesReport_Click(object sender, EventArgs e) {
			runReport(new TheorimeniIncomesOrExpensesReport(environment.SxTables, true));
		}

		private void mnuTheorExpensesReport_Click(object sender, EventArgs e) {
			runReport(new TheorimeniIncomesOrExpensesReport(environment.SxTables, false));
		}

		private void mnuAbout_Click(object sender, EventArgs e) {
			EvriRio.Version.Show(QuarofenProgram.Sx, this);
		}



		private void mnuVatImage_Click(object sender, EventArgs e) {
			openQuarofenForm(new VatImageForm(environment.SxTables));
		}

		private void mnuIncomesConnection_Click(object sender, EventArgs e) {
			// The second argument is true for expenses; the third is true for the entry connection
			// and false for the category connection.
			openQuarofenForm(new BridgeParamsForm(environment.SxTables, false, true));
		}

		private void mnuExpencesConnection_Click(object sender, EventArgs e) {
			openQuarofenForm(new BridgeParamsForm(environment.SxTables, true, true));
		}

		private void mnuIncomesCatConnection_Click(object sender, EventArgs e) {
			openQuarofenForm(new BridgeParamsForm(environment.SxTables, false, false));
		}

		private void mnuExpensesCatConnection_Click(object sender, EventArgs e) {
			openQuarofenForm(new BridgeParamsForm(environment.SxTables, true, false));
		}

		private void mnuPerformBridge_Click(object sender, EventArgs e) {
			SxLogic.PerformBridge(environment.SxTables, this);
		}

		private void mnuTheorisi_Click(object sender, EventArgs e) {
			TheorisiXartiou process = new TheorisiXartiou(environment, new CompanyData());
			// Stops if the user cancels the parameters or the job has no pages. Otherwise the page
			// count and printer are confirmed before anything prints.
			if (!process.GetParametersFromUser(this)) { return; }
			if (process.PagesCount <= 0) { return; }

			if (!Quest.Confirm("Θα τυπωθούν " + process.PagesCount + " σελίδες στον εκτυπωτή\r\n" + process.PrinterName + "\r\n\r\nΕίστε σίγουρος;", this)) { return; }
			process.DoPrint(this);
		}

		private void mnuClosingCloseYear_Click(object sender, EventArgs e) {
			closeYear();
		}

		private void mnuIncomesTemplates_Click(object sender, EventArgs e) {
			openQuarofenForm(new EntryTemplatesForm(environment.SxTables, true));
		}

		private void mnuExpensesTemplates_Click(object sender, EventArgs e) {
			openQuarofenForm(new EntryTemplatesForm(environment.SxTables, false));
		}

		private void mnuWorkingDate_Click(object sender, EventArgs e) {
			changeWorkingDate();
		}

		private void openQuarofenForm(QuarofenForm form) {
			// Routes the child's status messages to the message panel. Closing any EditorForm
			// rebuilds the user-reports submenu, since reports may have changed.
			form.StatusMessageChanged += new EventHandler(screen_StatusMessageChanged);
			form.MdiParent = this;
			if (form is EditorForm) {
				form.FormClosed += (o, a) => updateReportGeneratorMenuEntries();
			}
			form.Show();
			// A count of one means this is the only child, so it is placed at the top-left corner.
			if (MdiChildren.Length == 1) {
				form.Location = new Point(0, 0);
			}
			// Stateful model forms are put into interactive mode only after they are shown.
			if (form is StatefulModelForm) {
				((StatefulModelForm)form).InteractiveMode();
			}
		}
		private void screen_StatusMessageChanged(object sender, EventArgs e) {
			QuarofenForm form = sender as QuarofenForm;
			if (form == null) { return; }
			statMessage.Text = form.StatusMessage;
		}
		#endregion
		#region REPORT EXECUTION
		/// <summary>
		/// The user picks criteria first and then the output, and null from either means cancel.
		/// The zoom handler is attached before Execute, so drill-down requests go to
		/// SxLogic.ZoomRecord.
		/// </summary>
		private void runReport(ReportBase report) {
			EvriRio.Reports.Executor.Executor x = new EvriRio.Reports.Executor.Executor(
				report,
				environment,
				environment.SxTables.PresetCriteria,
				this);

			BaseCriteria crit = x.LetUserSelectCriteria();
			if (crit == null) { return; }

			ReportOutputInfo output = x.SelectOutput(true);
			if (output == null) { return; }

			x.Zoom += new ExecutorZoomHandler(SxLogic.ZoomRecord);
			x.Execute(crit, output);
		}
		#endregion
		#region EXTERNAL UI
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			if (MdiChildren.Length == 0) {
				// Ctrl+Shift+F11 takes a snapshot only when no child window is open. Returning
				// true consumes the key.
				if (keyData == (Keys.F11 | Keys.Shift | Keys.Control)) {
					ScreenGrabber.TakeSnapshotOf(this);
					return true;
				}
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}
		#endregion
		#region IMPORT/EXPORT
		private void mnuExternalDataDesign_Click(object sender, EventArgs e) {
			UserImportsExportsForm f = new UserImportsExportsForm(QuarofenProgram.Sx, environment.SxTables);
			// This handler is attached before openQuarofenForm adds its own, so the submenu is
			// rebuilt when the design form closes.
			f.FormClosed += new FormClosedEventHandler(userImpExpForm_FormClosed);
			openQuarofenForm(f);
		}
		private void userImpExpForm_FormClosed(object sender, FormClosedEventArgs e) {
			updateImportsExportsSubMenu();
		}
		/// <summary> Build Imports/Exports submenu. </summary>
		private void updateImportsExportsSubMenu() {
			// Loads only CODE and CAPTION of this program's records that are flagged for the
			// import menu, ordered by CODE; the export list below uses the export flag.
			ModelList lstImports = environment.RootTables.UserImportsExports.LoadMany(
				"`IN_IMP_MENU` = 1 AND `PROGRAM` = " + environment.RootTables.Driver.FormatString(QuarofenProgram.Sx.ToString()),
				"CODE", "CODE, CAPTION");
			ModelList lstExports = environment.RootTables.UserImportsExports.LoadMany(
				"`IN_EXP_MENU` = 1 AND `PROGRAM` = " + environment.RootTables.Driver.FormatString(QuarofenProgram.Sx.ToString()),
				"CODE", "CODE, CAPTION");
			// Clear also removes mnuExternalDataDesign, which is added back last. For example, two
			// imports and no exports give two items, a separator, then the design item.
			mnuExternalDataSubmenu.MenuItems.Clear();
			foreach (UserImportsExportsRec rec in lstImports) {
				MenuItem mi = new MenuItem();
				mi.Text += rec.Caption + " (εισαγ)";
				// The new item's Tag starts empty, so it ends up as I: followed by the code.
				// externalDataExecute_Click reads the first character for the direction and drops
				// the two-character prefix.
				mi.Tag += "I:" + rec.Code;
				mi.Click += new EventHandler(externalDataExecute_Click);
				mnuExternalDataSubmenu.MenuItems.Add(mi);
			}
			if (lstImports.Count > 0) {
				mnuExternalDataSubmenu.MenuItems.Add("-");
			}

			foreach (UserImportsExportsRec rec in lstExports) {
				MenuItem mi = new MenuItem();
				mi.Text += rec.Caption + " (εξαγ)";
				mi.Tag += "O:" + rec.Code;
				mi.Click += new EventHandler(externalDataExecute_Click);
				mnuExternalDataSubmenu.MenuItems.Add(mi);
			}
			if (lstExports.Count > 0) {
				mnuExternalDataSubmenu.MenuItems.Add("-");
			}
			// With neither list populated, a disabled placeholder and a separator come before the
			// design item.
			if (lstImports.Count == 0 && lstExports.Count == 0) {
				MenuItem mi = new MenuItem("Κανένα");
				mi.Enabled = false;
				mnuExternalDataSubmenu.MenuItems.Add(mi);
				mnuExternalDataSubmenu.MenuItems.Add("-");
			}
			mnuExternalDataSubmenu.MenuItems.Add(mnuExternalDataDesign);
		}
		private void externalDataExecute_Click(object sender, EventArgs e) {
			string text = (string)((MenuItem)sender).Tag;
			// The O prefix written for export items makes isExport true; anything else runs as an
			// import.
			bool isExport = QuarofenStr.CharClass(text, 0, "OoΟο");
			text = text.Substring(2);
			// The record is loaded again by code, so a design deleted since the menu was built
			// gives a message instead of running.
			UserImportsExportsRec ie = environment.RootTables.UserImportsExports.LoadRec(QuarofenProgram.Sx, text);
			if (ie == null) {
				Quest.Inform("Ο σχεδιασμός δεν βρέθηκε", this);
				return;
			}
			try {
				executeImportExport(ie.Caption, ie, isExport);
			} catch (Exception x) {
				Quest.Inform("Παρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n" + x.Message, this);
			}
		}
		private void executeImportExport(string caption, UserImportsExportsRec ie, bool isExport) {
			string fullfilename = string.Empty;
			// Cancelling any dialog returns without doing anything. An export first asks any
			// design questions into variables and then asks for a target file named after the
			// caption. An import runs only after its preview returns true.
			if (isExport) {
				ReportQuestionCollection questions = ie.GetQuestions(environment.SxTables);
				ModelBase variables = new ModelBase();
				if (questions != null && questions.Count > 0) {
					QuarofenForm parms = new QuarofenForm();
					parms.Text = "Εξαγωγή: " + caption;
					questions.PrepareVariables(variables);
					questions.DoSaysAndGets(parms, 1);
					parms.Bind(variables);
					if (parms.ShowDialog(this) != DialogResult.OK) { return; }
				}

				SaveFileDialog dlgSave = new SaveFileDialog();
				dlgSave.FileName = caption;
				dlgSave.Filter = "Αρχεία κειμένου (txt)|*.txt|Ολα τα αρχεία|*.*";
				if (dlgSave.ShowDialog(this) != DialogResult.OK) { return; }
				fullfilename = dlgSave.FileName;
				ie.PerformExport(environment.SxTables, fullfilename, this, variables);
			} else {
				OpenFileDialog dlgOpen = new OpenFileDialog();
				dlgOpen.Filter = "Αρχεία κειμένου (txt)|*.txt|Ολα τα αρχεία|*.*";
				if (dlgOpen.ShowDialog(this) != DialogResult.OK) { return; }

				fullfilename = dlgOpen.FileName;
				if (ie.PerformImportPreview(environment.SxTables, fullfilename, false, this)) {
					ie.PerformImport(environment.SxTables, fullfilename, this);
				}
			}
		}
		#endregion
		#region YEAR MANAGER
		/// <summary> Closes current year database and opens next. </summary>
		private void closeYear() {
			// Refuses when next year's database for this company already exists. Otherwise it
			// collects options and asks for confirmation, since the operation cannot be undone.
			// Errors from the year operation are shown as a message.
			if (environment.SxTables.Company == null) { return; }
			Year newyear = environment.SxTables.Year.Next();
			if (environment.SxTables.Driver.DatabaseExists(new DatabaseName(environment.SxTables.Company.Id, newyear, "sx"))) {
				Quest.Inform("Το έτος \"" + newyear + "\" έχει ανοιχτεί ήδη.", this);
				return;
			}
			YearManagerInfo ymInfo = new YearManagerInfo(environment.SxTables.Year, newyear);
			if (!ymInfo.GetUserOptions(this)) { return; }

			if (!Quest.Confirm("Η διαδικασία αυτή ανοίγει τα αρχεία του επόμενου έτους.\r\n\r\nΗ διαδικασία δεν μπορεί να αναιρεθεί.\r\nΕίστε σίγουρος;", this)) { return; }
			try {
				YearManager.PerformYearOperation(environment.SxTables, this, ymInfo);
				Quest.Inform("Η διαδικασία ολοκληρώθηκε με επιτυχία", this);
			} catch (Exception x) {
				Quest.Inform("Παρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n\r\n" + x.Message, this);
			}
		}
		#endregion
		#region WORKING DATE
		/// <summary> Allows user to change working date. </summary>
		private void changeWorkingDate() {
			string s = Cv.ToString(environment.WorkingDate);
			// Repeats until a date parses or the user cancels. Cv.ToDateTime returning
			// DateTime.MinValue counts as unparsable, and the prompt reopens with the typed text.
			while (true) {
				if (!Quest.InputBox("Δώστε ημερομηνία εργασίας", ref s, 8, this, false)) { return; }
				DateTime newdate = Cv.ToDateTime(s);
				if (newdate != DateTime.MinValue) {
					environment.WorkingDate = newdate;
					return;
				}
			}
		}
		#endregion

		private void mnuUserReportsEditor_Click(object sender, EventArgs e) {
			openQuarofenForm(new EvriRio.Reports.UserReport.EditorForm(QuarofenProgram.Sx, environment.SxTables, SxLogic.ZoomRecord));
		}



		/// <summary> Builds report-generator submenu. </summary>
		private void updateReportGeneratorMenuEntries() {
			// Loads this program's reports flagged for the menu, ordered by CAPTION. Each is
			// listed but disabled unless the license allows the report generator. Clear removes
			// the editor item, so it is added back last, after a separator only when reports
			// exist.
			ModelList lst = environment.RootTables.UserReports.LoadMany(
				"PROGRAM = 'SX' AND IN_MENU = 1",
				"CAPTION", "CODE, CAPTION");
			mnuUserReports.MenuItems.Clear();
			foreach (UserReportRec rec in lst) {
				MenuItem mi = new MenuItem(rec.Caption);
				mi.Click += new EventHandler(reportGeneratorEntry_Click);
				mi.Tag = rec.Code;
				mi.Enabled = environment.License.IsSpecialAllowed(LicenseSpecials.ReportGenerator);
				mnuUserReports.MenuItems.Add(mi);
			}
			if (lst.Count > 0) {
				mnuUserReports.MenuItems.Add(new MenuItem("-"));
			}
			mnuUserReports.MenuItems.Add(mnuUserReportsEditor);
		}

		private void reportGeneratorEntry_Click(object sender, EventArgs e) {
			// The Tag holds the report code set by updateReportGeneratorMenuEntries. The report is
			// rebuilt from the record's serialized content and then runs through the same
			// runReport path as the built-in reports.
			string code = (string)((MenuItem)sender).Tag;
			UserReportRec rec = environment.RootTables.UserReports.LoadRec(QuarofenProgram.Sx, code);
			if (rec == null) {
				Quest.Inform("Η αναφορά δεν βρέθηκε", this);
				return;
			}
			FastText ft = new FastText();
			ft.Unserialize(rec.Content);
			EvriRio.Reports.UserReport.UserReport x = new EvriRio.Reports.UserReport.UserReport(environment.SxTables);
			x.FromFastText(ft);
			runReport(x);
		}


	}

}

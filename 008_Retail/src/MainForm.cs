using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using EvriRio;
using EvriRio.DAL;
using EvriRio.License;
using Em;
using Retail.AppModel;
using Retail.Ui;

namespace Retail
{
    public partial class MainForm: Form
    {
        /// <summary>
        /// Holds the connection, licence, user, company, year, storage and databases. Its change
        /// events, wired in onStartup, keep the title and status bar in step with it.
        /// </summary>
        EmEnvironment environment;
        App app;
        /// <summary>
        /// Set only when onStartup fails. OnClosing then lets the form close without asking the
        /// user to confirm.
        /// </summary>
        bool startupFailed;

        public MainForm()
        {
            InitializeComponent();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            // Make client area size independent of status bar size
            pnlClientArea.Bounds = new Rectangle(0, 0, ClientSize.Width, ClientSize.Height - statusBar1.Height);
        }

        #region startup, closing and disposing
        protected override void OnShown(EventArgs e)
        {
            // Perform startup initialization
            if (!onStartup())
            {
                // This must be set before Close, because Close raises OnClosing at once and would
                // otherwise ask for confirmation.
                startupFailed = true;
                Close();
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            // If there was a startup error then ignore closing event
            if (startupFailed)
            {
                // A failed startup always closes, even if the base handler tried to cancel.
                e.Cancel = false;
                return;
            }

            // Verify whether user wishes to end the application
            if (!allowClose())
            {
                e.Cancel = true;
            }
        }

        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);

            // Perform shh..utdowwn..onShutDown()
            onShutDown();
        }

        // On application startup we perform the following. If everything goes well we return true. If there is
        // any sort of error we return false whichter terminates the application.
        // 
        // 1) Create the environment and various event handlers to refresh status bar etc
        // 2) Show connection dialog so user can login
        // 3) Select user license
        // 4) Select user
        // 5) Select company
        // 6) Select year
        // 7) Open Company Database
        // 8) Select Storage
        // 9) Create., initialize & show home screen
        //
        private bool onStartup()
        {
            // Configure logging
            LoggingLevel level;
            // A missing or unknown LogLevel falls back to Error. Parsing ignores case, so
            // "warning" and "Warning" are both accepted.
            if (!Enum.TryParse(LocalStorage.LoadKey("LogLevel", "Error"), true, out level))
            {
                level = LoggingLevel.Error;
            }
            QuarofenLog.LoggingLevel = level;
            QuarofenLog.CategoriesFilter = LocalStorage.LoadKey("LogFilter", string.Empty);

            // Create the environment and wire-up all the relevant change events on the environment so that
            // the user is informed of the selected most crucial environment details (connection, user, etc) 
            // at all times through appropriate updates of the main window title and status bar.
            environment = new EmEnvironment();
            // Handlers are attached before any property is assigned, so every assignment below
            // updates the title or status bar as it happens.
            environment.DefaultPrinterChanged += environment_DefaultPrinterChanged;
            environment.LicenseChanged += environment_LicenseChanged;
            environment.ConnectionChanged += environment_ConnectionChanged;
            environment.RootTablesChanged += environment_RootExecEnvChanged;
            environment.UserChanged += environment_UserChanged;
            environment.CompanyChanged += environment_CompanyChanged;
            environment.YearChanged += environment_YearChanged;
            environment.StorageCodeChanged += environment_StorageCodeChanged;

            // Load & set default printer
            environment.DefaultPrinter = PrinterManager.LoadDefaultPrinter();

            // Let user login to a connection storing connection to environment if success
            ConnectionPoint connection = QuarofenUi.SelectAndConnectToConnection(this);
            if (connection == null)
            {
                return false;                    
            }
            // The connection is stored only after a successful login; a cancelled login ends
            // startup.
            environment.Connection = connection;

            // Create the new Root Database.
            environment.RootTables = new RootDatabase(environment);
            // If the root database fails to open, only its message is shown and startup stops.
            try 
            {
                environment.RootTables.OpenDatabase(false);
            }
            catch (Exception ex)
            {
                // Display main exception message
                Quest.Inform(ex.Message, this);
                return false; 
            }
            // Select & verify market line license key
            QuarofenLicense license = QuarofenUi.LoadAndVerifyLicense(environment.RootTables, QuarofenProgram.Retail, this);
            // A null licence means access was refused or the user cancelled, and the application
            // closes.
            if (license == null) // No access was allowed
            {
                return false;
            }
            environment.License = license;

            // Let the Administrator or the user with appropriate rights select a user (environment.User)
            UserRec user = QuarofenUi.UserSelection(environment.RootTables, this, UserRight.Retail, false);
            if (user == null)
            {
                return false;
            }
            environment.User = user;

            // Let selected user select a company
            Company company = QuarofenUi.CompanySelection(environment.RootTables, environment.User, "Επιλογή εταιρίας", environment.User.LastCompany, this);
            if (company == null)
            {
                return false;
            }
            environment.Company = company;

            // Let user select a year belonging under the selected company. Note the user
            // record passed since admin has access to all years while normal users have
            // to have explicit access to them. Year can be null on return!
            Year year = QuarofenUi.YearSelection(environment.RootTables, environment.User, environment.Company, "Επιλογή έτους", QuarofenProgram.Em, false, Year.Current, this);
            if (year == null)
            {
                return false;
            }
            environment.Year = year;

            // Open or create & initialize appropriate company storage database
            if (!openCompanyAndYearDatabase(environment.Company, environment.Year))
            {
                return false;
            }

            statDate.Text = Cv.ToString(DateTime.Today);

            // Create and show home screen
            app = new App(environment, pnlClientArea);
            // Management is allowed for administrators or for users holding the Retail_Administration
            // right.
            app.AllowManagement = environment.User.Administrator || environment.User.HasRight(UserRight.Retail_Administration);
            // A configuration load failure is reported but does not stop startup; the home screen
            // is still shown.
            try
            {
                app.LoadConfiguration();
            }
            catch
            {
                Quest.Inform("Σφάλμα στην φόρτωση των παραμέτρων της εφαρμογής.\r\nΠαρακαλώ ελέγξτε τις παραμέτρους της εφαρμογής", this);
            }
            app.ShowHomeScreen();

            return true;
        }

        void environment_DefaultPrinterChanged(object sender, EventArgs e)
        {
            // Display currently selected printer
            statPrinter.Text = environment.DefaultPrinter;
        }

        /// <summary>
        /// These events are subscribed but need no status bar update.
        /// </summary>
        void environment_StorageCodeChanged(object sender, EventArgs e)
        {
        }

        void environment_UserChanged(object sender, EventArgs e)
        {
            // Display currently selected user
            statUser.Text = (environment.User == null) ? string.Empty : environment.User.UserName;
        }

        void environment_RootExecEnvChanged(object sender, EventArgs e)
        {
        }

        void environment_LicenseChanged(object sender, EventArgs e)
        {
            // Modify application main window title to reflect currently selected license
            this.Text = "ΦΟΙΝΙΞ Εντατική Λιανική";
            if (environment.License != null)
            {
                this.Text = this.Text + " - " + environment.License.Company;
            }
        }

        void environment_ConnectionChanged(object sender, EventArgs e)
        {
            // Display currently selected connection
            statConnection.Text = (environment.Connection == null) ? string.Empty : environment.Connection.Title;
        }

        void environment_YearChanged(object sender, EventArgs e)
        {
            // Display currently selected fiscal year
            statYear.Text = (environment.Year == null) ? string.Empty : environment.Year.ToString(true);
        }

        void environment_CompanyChanged(object sender, EventArgs e)
        {
            // Display currently selected company
            statCompany.Text = (environment.Company == null) ? string.Empty : environment.Company.Name;
        }

        bool openCompanyAndYearDatabase(Company comp, Year year)
        {
            // Make sure company database exists and create a new instance of the EmDatabase and attach it
            // from environment, destroying the previous one if existed
            EmDatabase emDatabase = null;
            // The new database is fully built and opened before the old one is touched. A failure
            // therefore leaves the current company and year in place.
            try
            {
                // Try operation, dismissing exceptions...
                emDatabase = new EmDatabase(environment, comp.Id, year);
                // A company/year database is created on first use.
                if (!emDatabase.DatabaseExists())
                {
                    emDatabase.CreateDatabase();
                }
                emDatabase.OpenDatabase(false);
            }
            catch (Exception ex)
            {
                // Inform user and get out
                StringBuilder errorText = new StringBuilder();
                errorText.Append("Ανοιγμα βάσης δεδομένων εταιρίας ").Append(comp.Id).Append(", έτους ").Append(year.ToString(true)).Append("\r\n");
                errorText.Append("Παρουσιάστηκε σφάλμα κατά την διαδικασία:").Append("\r\n");
                errorText.Append(ex.Message);
                string errorMessage = errorText.ToString();
                // The error is shown in a memo window so that long database messages stay
                // readable.
                Quest.MemoEdit("Σφάλμα", ref errorMessage, this, true);
                return false;
            }

            // Okay close previous instance of the em database, if any
            if (environment.EmDatabase != null)
            {
                environment.EmDatabase.CloseDatabase();
            }

            // Ok now replace it and notify rest of system
            environment.EmDatabase = emDatabase;
            // These assignments raise the change events that refresh the status bar for the new
            // company and year.
            environment.Company = comp;
            environment.Year = year;

            // Ask user to select storage to work on & set environment.StorageCode & StorageTitle
            letUserSelectDefaultStorage(false);

            // Update user settings
            environment.User.LastCompany = environment.Company.Id;
            environment.User.Update();

            // Also update the PerUser permanent setting so that Quick Yearly Search for
            // this user always search in the appropriate fiscal year
            environment.RootTables.UserCmps.SetUserDefaultYear(environment.User.UserName, environment.Company.Id, QuarofenProgram.Em, environment.Year);

            return true;
        }

        bool allowClose()
        {
            // Exiting application so confirm with user
            return ConfirmationForm.Confirm("Εξοδος από την εφαρμογή;", this);
        }

        void onShutDown()
        {
            // Close databases we opened
            if (environment.EmDatabase != null)
            {
                environment.EmDatabase.CloseDatabase();
                environment.EmDatabase = null;
            }
            if (environment.RootTables != null)
            {
                environment.RootTables.CloseDatabase();
            }
        }

        #endregion startup, closing and disposing

        #region operations
        void changeCompany()
        {
            // If active window, warn user to close it 1st
            if (MdiChildren.Length > 0)
            {
                Quest.Inform("Κλείστε όλα τα παράθυρα πρώτα...", this);
                return;
            }

            // We allow changing company and fiscal year
            Company comp = QuarofenUi.CompanySelection(environment.RootTables, environment.User, "Επιλογή εταιρίας", environment.Company.Id, this);
            if (comp == null)
            {
                return;
            }

            // Let user select a year belonging under the selected company
            Year year = QuarofenUi.YearSelection(environment.RootTables, environment.User, comp, "Επιλογή χρήσης", QuarofenProgram.Em, false, environment.Year, this);
            if (year == null)
            {
                return;
            }

            // Open or create & initialize appropriate company stock & cash database
            openCompanyAndYearDatabase(comp, year);
        }

        void changeYear()
        {
            // If active window, warn user to close it 1st
            if (MdiChildren.Length > 0)
            {
                Quest.Inform("Κλείστε όλα τα παράθυρα πρώτα...", this);
                return;
            }

            // The same company. Let user select a year belonging under the selected company
            Year year = QuarofenUi.YearSelection(environment.RootTables, environment.User, environment.Company, "Επιλογή χρήσης", QuarofenProgram.Em, true, environment.Year, this);
            if (year == null)
            {
                return;
            }

            // Instantiate environment.EmDatabase appropriately
            openCompanyAndYearDatabase(environment.Company, year);
        }

        void letUserSelectDefaultStorage(bool forcePopup)
        {
            // Do we have a license that support many warehouses?
            if (!environment.License.Special_ManyWarehouses)
            {
                // No license so if forced, inform user he cannot work with multiple warehouses
                if (forcePopup)
                {
                    Quest.Inform("Η άδεια χρήσης σας δεν υποστηρίζει πολλαπλούς αποθηκευτικούς χώρους", this);
                }
                // Use default storage (01 - Central always exists)
                environment.SetStorage("01", "Κεντρικός");
                return;
            }

            // We are licensed.
            string code;
            string title;

            // Are we forced? If so then show selection window
            if (forcePopup)
            {
                // However suggest last selected storage
                code = environment.StorageCode;
                title = environment.StorageTitle;

                // Let user select one
                if (EmLogic.SelectStorage(environment.EmDatabase, "Ενεργός Αποθηκευτικός Χώρος", ref code, ref title, this))
                {
                    // The choice is kept on this computer, per company, under the key
                    // "StorageCode-" plus the company id.
                    LocalStorage.SaveKey("StorageCode-" + environment.Company.Id, code);
                    environment.SetStorage(code, title);
                }
                // A cancelled popup keeps the current storage unchanged.
                return;
            }

            // Ok go on a silent road. Let user selecte default storage for this computer
            code = LocalStorage.LoadKey("StorageCode-" + environment.Company.Id, string.Empty);
            title = EmLogic.GetStorageTitle(environment.EmDatabase, code);

            // Is a specific default storage selected for this computer?
            if (code == null || code.Length == 0) // No
            {
                // Does the current company support many?
                if (environment.License.Special_ManyWarehouses)
                {
                    // Let user select one
                    if (!EmLogic.SelectStorage(environment.EmDatabase, "Ενεργός Αποθηκευτικός Χώρος", ref code, ref title, this))
                    {
                        // If the user cancels the first-time selection, the code falls back to the
                        // central storage "01".
                        code = "01";
                        title = "Κεντρικός";
                    }
                    // The result is saved so that later startups skip the popup.
                    LocalStorage.SaveKey("StorageCode-" + environment.Company.Id, code);
                }
            }
            // 3) Set these in environment
            environment.SetStorage(code, title);
        }
        #endregion operations
    }
}

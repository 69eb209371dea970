/*
 * Hosts the main window of a management program as an MDI container whose menus start
 * administration windows, backup and restore, recomputation, parameter rights editing, logging
 * control and a set of maintenance tools. OnShown runs onStartup, which builds one shared
 * environment, picks a connection, opens or creates the root database, checks the license and
 * selects a user; if any step fails or is cancelled the window closes without asking. After that,
 * nearly every menu handler passes the same environment to a form, a recomputation or a
 * `Runnables` task. Log level and category filter are kept in local storage and mirrored in check
 * marks on the log menu. OnClosed closes the root database and flushes text trace listeners.
 */
using System;
using System.Collections.Generic;
using EvriRio;
using EvriRio.Backup;
using EvriRio.DAL;

namespace Management {
    /// <summary>Controller του κύριου παραθύρου του προγράμματος</summary>
    public class MainForm : System.Windows.Forms.Form {
        /// <summary>
        /// Shared state for every handler: created in onStartup and passed to each child form and
        /// task, so it stays null until OnShown has run.
        /// </summary>
        private Em.EmEnvironment environment;
        /// <summary>
        /// Set only when startup fails, so that OnClosing skips the exit confirmation for a window
        /// the user never got to use.
        /// </summary>
        private bool forcedClosing;

        #region ============ GUI

        private System.Windows.Forms.MainMenu mainMenu;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem mnuManageCompanies;
        private System.Windows.Forms.MenuItem mnuManageUsers;
        private System.Windows.Forms.MenuItem mnuLicense;
        private System.Windows.Forms.MenuItem mnuExit;
        private System.Windows.Forms.MenuItem menuItem7;
        private System.Windows.Forms.MenuItem menuItem79;
        private System.Windows.Forms.MenuItem mnuImportFromDOS;
        private System.Windows.Forms.StatusBar statusBar;
        private System.Windows.Forms.StatusBarPanel statMessage;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem mnuBackup;
        private System.Windows.Forms.MenuItem mnuRestore;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.MenuItem mnuBackupPath;
        private System.Windows.Forms.MenuItem mnuCopyPersons;
        private System.Windows.Forms.MenuItem mnuRecalculateYpoloipa;
        private System.Windows.Forms.MenuItem mnuRecalcTranPrices;
        private System.Windows.Forms.MenuItem mnuExcelImportDesign;
        private System.Windows.Forms.MenuItem mnuRecompEM;
        private System.Windows.Forms.MenuItem menuItem9;
        private System.Windows.Forms.MenuItem menuItem10;
        private System.Windows.Forms.MenuItem mnuFixArapox;
        private System.Windows.Forms.MenuItem mnuParameters;
        private System.Windows.Forms.MenuItem mnuParamsEm;
        private System.Windows.Forms.MenuItem mnuParamsGl;
        private System.Windows.Forms.MenuItem mnuParamsSx;
        private System.Windows.Forms.MenuItem mnuTransactionsToBridge;
        private System.Windows.Forms.MenuItem mnuRecompGL;
        private System.Windows.Forms.MenuItem mnuCheckUniqueRecords;
        private System.Windows.Forms.MenuItem mnuMultiplyValues;
        private System.Windows.Forms.MenuItem mnuCheckMixedLanguage;
        private System.Windows.Forms.MenuItem mnuDesignImportExport2;
        private System.Windows.Forms.MenuItem mnuToolsFindSyggEntriesFromGlEntries;
        private System.Windows.Forms.MenuItem mnuFindMyfDataGl2014;
        private System.Windows.Forms.MenuItem mnuLogFiles;
        private System.Windows.Forms.MenuItem mnuRecalcBlanksForKaves;
        private System.Windows.Forms.MenuItem mnuSeriesConvert;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuItem8;
        private System.Windows.Forms.MenuItem mnuUndoArtabl4Digits;
        private System.Windows.Forms.StatusBarPanel statConnection;
        private System.Windows.Forms.StatusBarPanel statUser;
        private System.Windows.Forms.MenuItem menuItem11;
        private System.Windows.Forms.MenuItem mnuAbout;
        private System.Windows.Forms.MenuItem menuItem12;
        private System.Windows.Forms.StatusBarPanel statPrinter;
        private System.Windows.Forms.MenuItem menuItem13;
        private System.Windows.Forms.MenuItem mnuLogLevelNone;
        private System.Windows.Forms.MenuItem mnuLogLevelError;
        private System.Windows.Forms.MenuItem mnuLogLevelWarning;
        private System.Windows.Forms.MenuItem mnuLogLevelInfo;
        private System.Windows.Forms.MenuItem mnuLogLevelDebug;
        private System.Windows.Forms.MenuItem mnuLogLevelTrace;
        private System.Windows.Forms.MenuItem mnuLogFilter;
        private System.Windows.Forms.MenuItem menuItem17;
        private System.Windows.Forms.MenuItem mnuLogShow;
        private System.Windows.Forms.MenuItem mnuLogClear;
        private System.Windows.Forms.MenuItem mnuCheckDatabase;
        private System.Windows.Forms.MenuItem menuItem14;
        private System.Windows.Forms.MenuItem menuItem15;
        private System.Windows.Forms.MenuItem menuItem16;
        private System.Windows.Forms.MenuItem menuItem18;
        private System.ComponentModel.IContainer components;

        #endregion

        /// <summary>
        /// Only builds the controls; connecting, licensing and user selection wait for OnShown,
        /// when the window can own dialogs.
        /// </summary>
        public MainForm() {
            InitializeComponent();
        }

        /// <summary>Ανάγνωση επιπέδου καταγραφής</summary>
        private bool onStartup() {
            LoggingLevel ll;
            // A missing key falls back to "Error"; parsing ignores case, so a stored "debug" gives
            // Debug, while an unparseable text such as "xyz" gives None.
            var loadedLevelText = LocalStorage.LoadKey("LogLevel", LoggingLevel.Error.ToString());
            if (!Enum.TryParse(loadedLevelText, true, out ll))
                ll = LoggingLevel.None;

            QuarofenLog.LoggingLevel = ll;
            QuarofenLog.CategoriesFilter = LocalStorage.LoadKey("LogFilter", string.Empty);

            // The handlers are attached before the printer, connection, license and user are
            // assigned below, so change events raised by those assignments reach the status bar
            // and title.
            environment = new Em.EmEnvironment();
            environment.DefaultPrinterChanged += environment_DefaultPrinterChanged;
            environment.LicenseChanged += environment_LicenseChanged;
            environment.ConnectionChanged += environment_ConnectionChanged;
            environment.RootTablesChanged += environment_RootExecEnvChanged;
            environment.UserChanged += environment_UserChanged;

            environment.DefaultPrinter = PrinterManager.LoadDefaultPrinter();

            // A null result means the user cancelled the connection choice; returning false makes
            // OnShown close the window.
            var chosenConnection = QuarofenUi.SelectAndConnectToConnection(this);
            if (chosenConnection == null)
                return false;
            environment.Connection = chosenConnection;
            // Order matters: the database has to exist before it is opened, and it has to be open
            // before the schema is migrated.
            environment.RootTables = new RootDatabase(environment);
            if (!environment.RootTables.DatabaseExists())
                environment.RootTables.CreateDatabase();
            environment.RootTables.OpenDatabase(true);
            environment.RootTables.MigrateScheme(this);


            // The license is read from the root tables, so it can only be checked once the
            // database is open and migrated.
            var license = QuarofenUi.LoadAndVerifyLicense(environment.RootTables, QuarofenProgram.Management, this);
            if (license == null)
                return false;
            environment.License = license;

            // A "/upgrade" command-line run upgrades the databases and then returns false, so the
            // window closes without selecting a user.
            if (isAutomaticUpgrade()) {
                performAutomaticUpgrade();
                return false;
            }

            // User selection comes last among the dialogs; the user is set on the environment
            // before any menu can act for them.
            var user = QuarofenUi.UserSelection(environment.RootTables, this, UserRight.None, true);
            if (user == null)
                return false;
            environment.User = user;
            // These table instances are created with a null argument and used only to fill the
            // three parameter submenus; each generated item carries a sub-table code in its Tag,
            // which the handlers below read.
            var emArtabl = new Em.ArtablTable(null);
            var glGltabl = new Gl.GltablTable(null);
            var sxSxtabl = new Sx.SxtablTable(null);
            emArtabl.GenerateMenuItems(mnuParamsEm, paramsEmClicked);
            glGltabl.GenerateMenuItems(mnuParamsGl, paramsGlClicked);
            sxSxtabl.GenerateMenuItems(mnuParamsSx, paramsSxClicked);

            // load log settings
            loadLogSettings();
            updateLogMenus();

            return true;
        }

        /// <summary>
        /// Reads the code string that GenerateMenuItems stored in the clicked item's Tag and opens
        /// rights editing for that sub-table.
        /// </summary>
        private void paramsEmClicked(object sender, EventArgs e) {
            var code = (string)((System.Windows.Forms.MenuItem)sender).Tag;
            editSubTableRights(QuarofenProgram.Em, code);
        }

        private void paramsGlClicked(object sender, EventArgs e) {
            var code = (string)((System.Windows.Forms.MenuItem)sender).Tag;
            editSubTableRights(QuarofenProgram.Gl, code);
        }

        private void paramsSxClicked(object sender, EventArgs e) {
            var code = (string)((System.Windows.Forms.MenuItem)sender).Tag;
            editSubTableRights(QuarofenProgram.Sx, code);
        }

        /// <summary>
        /// Finds the sub-table for the code in the table class of the given program, loads or
        /// prepares its rights record, and saves it only when the dialog returns OK. If the code
        /// matches no sub-table, nothing happens.
        /// </summary>
        private void editSubTableRights(QuarofenProgram program, string code) {
            SubTable subTable = null;
            if (program == QuarofenProgram.Em)
                subTable = new Em.ArtablTable(null).FindSubTableByCode(code);
            else if (program == QuarofenProgram.Gl)
                subTable = new Gl.GltablTable(null).FindSubTableByCode(code);
            else if (program == QuarofenProgram.Sx)
                subTable = new Sx.SxtablTable(null).FindSubTableByCode(code);
            if (subTable == null)
                return;

            // find and edit existing sysparamsedits
            bool newRecord = false;
            // An existing record for this program and code is edited in place; otherwise a new one
            // is filled in, with Program upper-cased (Gl becomes "GL") and PinCode set to the
            // code.
            var sysParamsEdits = environment.RootTables.SysParamsEdits.LoadRec(program, code);
            if (sysParamsEdits == null) {
                sysParamsEdits = (SysParamsEditsRec)environment.RootTables.SysParamsEdits.Create();
                sysParamsEdits.Program = program.ToString().ToUpper();
                sysParamsEdits.PinCode = code;
                newRecord = true;
            }

            var form = new EvriRio.SubTables.RightsEditingForm(subTable, sysParamsEdits);
            // Cancelling discards the edits; a new record that was never inserted leaves nothing
            // in the database.
            if (form.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
                return;
            // The record is inserted or updated according to whether it was found, so a second
            // edit of the same code updates the row instead of adding another.
            if (newRecord)
                sysParamsEdits.Insert();
            else
                sysParamsEdits.Update();
        }


        #region ============ Systems

        private void environment_DefaultPrinterChanged(object sender, EventArgs e) {
            statPrinter.Text = environment.DefaultPrinter;
        }

        private void environment_UserChanged(object sender, EventArgs e) {
            // Clears the panel when the user is set back to null.
            statUser.Text = environment.User == null ? string.Empty : environment.User.UserName;
        }

        private void environment_RootExecEnvChanged(object sender, EventArgs e) {

        }

        private void environment_LicenseChanged(object sender, EventArgs e) {
            // Resets the title to a fixed base on every license change and adds the licensed
            // company name only when a license is present.
            Text = "ΦΟΙΝΙΞ Διαχείριση Εγκατάστασης";
            if (environment.License != null)
                Text += " - " + environment.License.Company;
        }

        private void environment_ConnectionChanged(object sender, EventArgs e) {
            this.statConnection.Text = environment.Connection == null ? string.Empty : environment.Connection.Title;
        }

        /// <summary>
        /// Runs from OnClosed, even after a failed startup.
        /// </summary>
        private void onShutDown() {

            // RootTables is still null when startup stopped before a connection was chosen, so the
            // database is closed only if it was created.
            if (environment.RootTables != null)
                environment.RootTables.CloseDatabase();

            // Flushing and closing each TextWriterTraceListener writes any buffered trace output
            // to its file before the process ends; other listener types are left alone.
            foreach (var x in System.Diagnostics.Trace.Listeners) {
                var tlistener = x as System.Diagnostics.TextWriterTraceListener;
                if (tlistener != null) {
                    tlistener.Flush();
                    tlistener.Close();
                }
            }
        }

        #endregion

        protected override void OnShown(EventArgs e) {
            // Startup runs here, not in the constructor, so its dialogs open over the visible main
            // window; on failure the close is marked as forced to skip the confirmation.
            if (!onStartup()) {
                forcedClosing = true;
                Close();
            }
        }
        protected override void OnClosed(EventArgs e) {
            // The base handler runs first, then the databases and trace listeners are shut down.
            base.OnClosed(e);
            onShutDown();
        }

        #region ============ handlers

        private void mnuManageCompanies_Click(object sender, EventArgs e) {
            // Child forms open inside this MDI container through openQuarofenForm, which places
            // them and enables their interactive mode.
            openQuarofenForm(new ManageCompaniesForm(environment));
        }

        private void mnuManageUsers_Click(object sender, EventArgs e) {
            openQuarofenForm(new ManageUsersForm(environment));
        }

        private void mnuImportFromDOS_Click(object sender, EventArgs e) {
            // The import tool runs its own interface with this window as owner, not as an MDI
            // child.
            var formImport = new DosQuarofen.ImporterUI(environment);
            formImport.RunUI(this);
        }

        private void mnuLicense_Click(object sender, EventArgs e) {
            license();
        }

        private void mnuExit_Click(object sender, EventArgs e) {
            Close();
        }
        private void mnuBackup_Click(object sender, EventArgs e) {
            backup();
        }

        private void mnuRestore_Click(object sender, EventArgs e) {
            restore();
        }

        private void mnuBackupPath_Click(object sender, EventArgs e) {
            popupBackupParameters();
        }

        private void mnuCopyPersons_Click(object sender, EventArgs e) {
            // The maintenance tools all go through runRunnable, which runs the shared sequence of
            // confirmation steps before executing.
            runRunnable(new Runnables.CopyPersons(environment));
        }
        private void mnuRecalculateYpoloipa_Click(object sender, EventArgs e) {
            runRunnable(new Runnables.RecalculateYpoloipa(environment));
        }
        private void mnuRecalcTranPrices_Click(object sender, EventArgs e) {
            runRunnable(new Runnables.RecalculateTranPrices(environment));
        }
        private void mnuExcelImportDesign_Click(object sender, EventArgs e) {
            // The design form gets a new environment built from the shared one, and a database
            // object for company "00" and the current year; the database is not opened here.
            var emdb = new Em.EmDatabase(new Em.EmEnvironment(environment), "00", Year.Current);
            openQuarofenForm(new MsExcelImportConfigForm(emdb));
        }

        private void mnuRecompEM_Click(object sender, EventArgs e) {
            doRecompEm();
        }
        private void mnuRecompGL_Click(object sender, EventArgs e) {
            doRecompGl();
        }

        private void mnuFixArapox_Click(object sender, EventArgs e) {
            runRunnable(new Runnables.FixArapoxRemainings(environment));
        }

        private void mnuTransactionsToBridge_Click(System.Object sender, System.EventArgs e) {
            runRunnable(new Runnables.TransferToBridge(environment));
        }

        private void mnuCheckUniqueRecords_Click(System.Object sender, System.EventArgs e) {
            runRunnable(new Runnables.CheckUniqueRecords(environment));
        }

        private void mnuMultiplyValues_Click(object sender, EventArgs e) {
            runRunnable(new Runnables.MultiplyValues(environment));
        }

        private void mnuCheckMixedLanguage_Click(object sender, EventArgs e) {
            runRunnable(new Runnables.CheckMixedLanguage(environment));
        }

        private void mnuDesignImportExport2_Click(System.Object sender, System.EventArgs e) {
            openQuarofenForm(new ManageImportExport2Form(environment));
        }

        private void mnuToolsFindSyggEntriesFromGlEntries_Click(object sender, EventArgs e) {
            runRunnable(new Runnables.FindSyggFromGlEntries(environment));
        }

        private void mnuFindMyfDataGl2014_Click(object sender, EventArgs e) {
            runRunnable(new Runnables.FindMyfDataGl2014(environment));
        }

        private void mnuRecalcBlanksForKaves_Click(object sender, EventArgs e) {
            runRunnable(new Runnables.UpdateKenaItemsTxns(environment));
        }

        private void mnuSeriesConvert_Click(object sender, EventArgs e) {
            runRunnable(new Runnables.ConvertTxnSeries(environment));
        }

        private void menuItem3_Click(object sender, EventArgs e) {
            runRunnable(new Runnables.FixAxLineTxnId(environment));
        }

        private void mnuAbout_Click(object sender, EventArgs e) {
            EvriRio.Version.Show(QuarofenProgram.Management, this);
        }

        private void mnuCheckDatabase_Click(object sender, EventArgs e) {
            checkDatabaseVersions();
        }

        private void menuItem8_Click(object sender, EventArgs e) {
            runRunnable(new Runnables.SumArapoxTotals(environment));
        }

        private void mnuUndoArtabl4Digits_Click(object sender, EventArgs e) {
            runRunnable(new Runnables.UndoMultipleArtablMigration(environment));
        }

        private void menuItem14_Click(object sender, EventArgs e) {
            runRunnable(new Runnables.FixArinvtArapoxMixedLangApografi(environment));
        }

        private void menuItem15_Click(object sender, EventArgs e) {
            runRunnable(new Runnables.EnhmBarcodesInParast(environment));
        }

        private void menuItem18_Click(object sender, EventArgs e) {
            runRunnable(new Runnables.EnhmTotalFifoCost(environment));
        }

        #endregion

        /// <summary>
        /// Shows a form as an MDI child. When it is the only open child and it does not centre
        /// itself, it is moved to the top-left corner of the client area; stateful forms are then
        /// switched to interactive mode.
        /// </summary>
        private void openQuarofenForm(QuarofenForm form) {
            form.MdiParent = this;
            form.Show();
            if (MdiChildren.Length == 1 &&
                form.StartPosition != System.Windows.Forms.FormStartPosition.CenterScreen) {
                form.Location = new System.Drawing.Point(0, 0);
            }
            if (form is StatefulModelForm)
                ((StatefulModelForm)form).InteractiveMode();
        }

        /// <summary>Αν δεν υπάρχουν παράθυρα ανοιχτά, ESC σημαίνει τέλος</summary>
        protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e) {
            // Character 27 is Escape; KeyPreview is on, so this sees the key before the children
            // do. With no child open it closes the main window (after the usual confirmation), and
            // otherwise the key passes on.
            if (e.KeyChar == 27) {
                if (MdiChildren.Length == 0) {
                    Close();
                    return;
                }
            }
            base.OnKeyPress(e);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
            // The base handler runs first so other Closing subscribers are notified. A forced
            // close skips the question, and declining the confirmation cancels the close.
            base.OnClosing(e);
            if (forcedClosing)
                return;
            if (!Quest.Confirm("Εξοδος - Είστε σίγουροι;", this))
                e.Cancel = true;
        }
        #region ============ Paths Settings

        /// <summary>
        /// Builds a settings dialog from text and input fields placed by row and column, binds them
        /// to the values loaded from BackupSettings, and saves those values only when the dialog
        /// returns OK.
        /// </summary>
        private void popupBackupParameters() {
            var form = new QuarofenForm {
                                         Text = "Ρυθμίσεις Backup"
                                     };
            form.SetSize(14, 100);
            form.Say(1, 1, "Κατάλογος που θα αποθηκεύονται τα συμπιεσμένα αρχεία");
            form.Say(2, 1, "(αφορά αυτόν τον υπολογιστή μόνο)");
            // The key passed to Get names the settings value that the field edits through the
            // binding at Bind below.
            form.Get(3, 1, 90, "BACKUP_PATH");
            form.Button(3, 93, 3, "...", false, pathButtonHandler);

            form.Say(5, 1, "Ο δίσκος που βρίσκεται ο κατάλογος είναι αφαιρούμενος; είναι π.χ. memory stick;");
            form.Get(6, 1, 1, "BACKUP_REMOVABLE");
            form.Say(6, 5, "(Ν/Ο)");

            form.Say(8, 1, "Κάθε πόσες μέρες να προτείνεται το αυτόματο backup;");
            // The trailing 0 appears on the two numeric fields only; the label explains the days
            // value: 1 every day, 7 every week, 0 never.
            form.Get(9, 1, 3, "BACKUP_DAYS_APART", 0);
            form.Say(9, 7, "1=κάθε μέρα, 7=κάθε εβδομάδα, 0=ποτέ");

            form.Say(11, 1, "Πόσα αρχεία προηγούμενων backup να κρατώνται; Τα πλεονάζοντα θα σβήνονται");
            form.Get(12, 1, 5, "BACKUP_FILES_TO_KEEP", 0);
            form.Say(12, 9, "(Αυτό χρησιμεύει για να μην γεμίσει ο δίσκος)");

            var backupSettings = new BackupSettings();
            backupSettings.Load();
            // Binding after Load shows the stored values in the fields, and edits go straight back
            // into backupSettings.Values.
            form.Bind(backupSettings.Values);

            if (form.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
                return;

            // validate existance of path
            var path = Cv.ToString(backupSettings.Values["BACKUP_PATH"]);
            // A missing folder only produces a warning; the settings are saved anyway.
            if (!System.IO.Directory.Exists(path))
                Quest.Inform("Προσοχή! Ο κατάλογος \"" + path + "\" δεν υπάρχει", this);

            backupSettings.Save();
        }

        /// <summary>
        /// Handler for the "..." button: opens a folder browser at the path currently in the bound
        /// model and writes the chosen folder back into the same key, so the field shows it.
        /// </summary>
        private void pathButtonHandler(QuarofenButton sender, System.Windows.Forms.Form ownerForm) {
            var form = (QuarofenForm)ownerForm;
            var path = Cv.ToString(((IModel)form.BoundModel)["BACKUP_PATH"]);
            var dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.SelectedPath = path;
            if (dlg.ShowDialog(sender) != System.Windows.Forms.DialogResult.OK)
                return;
            ((IModel)form.BoundModel)["BACKUP_PATH"] = dlg.SelectedPath;
        }

        #endregion

        /// <summary>να μπορούμε να κάνουμε screenshot</summary>
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData) {
            // Shift+Ctrl+F11 takes a screenshot of the main window, but only while no child window
            // is open.
            if (MdiChildren.Length == 0 && (keyData == (System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F11))) {
                ScreenGrabber.TakeSnapshotOf(this);
                return true;
            }
            // Escape disposes every open MDI child and is consumed here; each child is cast to
            // QuarofenForm.
            if (keyData == System.Windows.Forms.Keys.Escape) {
                foreach (QuarofenForm child in MdiChildren)
                    child.Dispose();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }


        #region ============ Recomp
        /// <summary>
        /// Runs a recomputation on one company and year after two confirmations, then shows its
        /// messages. The database is closed in finally even when Recomp throws; if opening fails,
        /// the error is shown and nothing more is done.
        /// </summary>
        private void doRecompEm() {
            if (!Quest.Confirm("Το Recomp είναι πολύ επικίνδυνη διαδικασία!\r\nΔεν μπορεί να αναιρεθεί, θα πρέπει να έχετε πάρει backup.\r\nΔεν ευθυνόμαστε για απώλεια δεδομένων.\r\n\r\nΕίστε σίγουρος;", this))
                return;

            var company = QuarofenUi.CompanySelection(environment.RootTables, environment.User, "Επιλογή εταιρίας", null, this);
            if (company == null)
                return;
            // Cancelling the company or year selection returns before any database is touched.
            var year = QuarofenUi.YearSelection(environment.RootTables, environment.User, company, "Ετος χρήσης", QuarofenProgram.Em, true, Year.Current, this);
            if (year == null)
                return;
            if (!Quest.Confirm("Εταιρία: " + company.Id + ": " + company.Name + "\r\n"
                             + "Ετος " + year + "\r\n"
                             + "\r\nΕίστε σίγουρος;", this))
                return;

            var db = new Em.EmDatabase(new Em.EmEnvironment(environment), company.Id, year);
            try {
                db.OpenDatabase(false);
            }
            catch (Exception ex) {
                Quest.Inform(ex.Message, this);
                return;
            }

            string recomp_errors = string.Empty;
            try {
                Em.EmLogic.Recomp(db, this, out recomp_errors);
                // An empty error text is replaced by a success message; otherwise the collected
                // messages follow a heading, and either text is shown in a memo dialog.
                if (recomp_errors.Length == 0)
                    recomp_errors = "Η διαδικασία ολοκληρώθηκε με επιτυχία";
                else
                    recomp_errors = "Μηνύματα από την διαδικασία:\r\n" + recomp_errors;
                Quest.MemoEdit("Recomp", ref recomp_errors, this, true);
            }
            finally {
                if (db != null)
                    db.CloseDatabase();
                db = null;
            }
        }

        /// <summary>
        /// Works like doRecompEm with one more question: the year is marked either as normal (index
        /// 0) or as the second part of a year longer than twelve months (index 1), and that flag is
        /// passed to Recomp.
        /// </summary>
        private void doRecompGl() {
            if (!Quest.Confirm("Το Recomp είναι πολύ επικίνδυνη διαδικασία!\r\nΔεν μπορεί να αναιρεθεί, θα πρέπει να έχετε πάρει backup.\r\nΔεν ευθυνόμαστε για απώλεια δεδομένων.\r\n\r\nΕίστε σίγουρος;", this))
                return;

            var company = QuarofenUi.CompanySelection(environment.RootTables, environment.User, "Επιλογή εταιρίας", null, this);
            if (company == null)
                return;
            var year = QuarofenUi.YearSelection(environment.RootTables, environment.User, company, "Ετος χρήσης", QuarofenProgram.Gl, true, Year.Current, this);
            if (year == null)
                return;

            var chosenItem = Quest.SelectOne(new System.Collections.Generic.List<string>() { GeneralTexts.Normal, "Δεύτερο μέρος μιας υπερδωδεκάμηνης χρήσης" }
                , "Χαρακτηρισμός του έτους " + year, 0, this);
            // -1 means the selection was cancelled.
            if (chosenItem == -1)
                return;
            bool isSecondHalfOfSuperYear = chosenItem == 1;

            if (!Quest.Confirm("Εταιρία: " + company.Id + ": " + company.Name + "\r\n"
                             + "Ετος " + year + "\r\n"
                             + "\r\nΕίστε σίγουρος;", this))
                return;

            var db = new Gl.GlDatabase(new Gl.GlEnvironment(environment), company.Id, year);
            try {
                db.OpenDatabase(false);
            }
            catch (Exception ex) {
                Quest.Inform(ex.Message, this);
                return;
            }
            try {
                // An account picture that is null or empty throws before Recomp runs; there is no
                // catch in this method, so the exception leaves it after finally has closed the
                // database.
                var picture = Gl.GlLogic.LoadAccountPicture(db);
                if (picture == null || picture.Length == 0)
                    throw new Exception("Η μορφή κωδικού λογιστικής είναι εσφαλμένη");
                // The loaded picture is set before Recomp, which runs after it.
                Gl.GlLogic.SetAccountPicture(picture);

                string recompErrors = string.Empty;
                Gl.GlLogic.Recomp(db, this, isSecondHalfOfSuperYear, out recompErrors);
                if (recompErrors.Length == 0)
                    recompErrors = "Η διαδικασία ολοκληρώθηκε με επιτυχία";
                else
                    recompErrors = "Μηνύματα από την διαδικασία:\r\n" + recompErrors;
                Quest.MemoEdit("Recomp", ref recompErrors, this, true);
            }
            finally {
                if (db != null)
                    db.CloseDatabase();
                db = null;
            }
        }
        #endregion

        #region ============ Backup/Restore

        /// <summary>Ερώτηση για backup και εκτέλεσή του</summary>
        private void backup() {
            // The Executor asks for the options; null means the user cancelled. Any exception from
            // gathering options or from the backup is shown as a message, not rethrown.
            try {
                var exec = new Executor(environment.RootTables);
                var options = exec.GetBackupOptionsFromUser(this);
                if (options == null)
                    return;
                if (!Quest.Confirm("Είστε σίγουρος;", this))
                    return;
                exec.Backup(options, this);
            }
            catch (Exception ex) {
                Quest.Inform("Παρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n" + ex.Message, this);
            }
        }

        /// <summary>
        /// Same sequence as backup, but with a stronger warning, because restoring replaces the
        /// existing data.
        /// </summary>
        private void restore() {
            try {
                var exec = new Executor(environment.RootTables);
                var options = exec.GetRestoreOptionsFromUser(this);
                if (options == null)
                    return;
                // Queues a Right-arrow keystroke just before the restore confirmation opens.
                System.Windows.Forms.SendKeys.Send("{Right}");
                if (!Quest.Confirm("Προσοχή!!!\r\nΗ διαδικασία θα διαγράψει τα υπάρχοντα δεδομένα\r\nκαι δεν μπορεί να αναιρεθεί!\r\nΕίστε σίγουρος;", this))
                    return;
                exec.Restore(options, this);
            }
            catch (Exception ex) {
                Quest.Inform("Παρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n" + ex.Message, this);
            }
        }
        #endregion

        private void license() {
            QuarofenUi.LicensePresentation(environment.RootTables, this);
        }

        /// <summary>
        /// Each step returns false to stop the task: description, company and year, extra
        /// questions, final warning, then the run with progress. Results are shown only when the
        /// run itself reports success.
        /// </summary>
        private void runRunnable(Runnables.RunnableBase runnable) {
            if (!runnable.ShowDescription(this))
                return;
            if (!runnable.SelectCompanyAndYear(this))
                return;
            if (!runnable.AskOtherQuestions(this))
                return;
            if (!runnable.AskFinalWarning(this))
                return;
            if (!runnable.SafeRunProgress(this))
                return;
            runnable.ShowExecutionResults(this);
        }

        #region ============ Funciton: Log
        private void mnuLogLevelNone_Click(object sender, EventArgs e) {
            setLogLevel(LoggingLevel.None);
        }

        private void mnuLogLevelError_Click(object sender, EventArgs e) {
            setLogLevel(LoggingLevel.Error);
        }

        private void mnuLogLevelWarning_Click(object sender, EventArgs e) {
            setLogLevel(LoggingLevel.Warning);
        }

        private void mnuLogLevelInfo_Click(object sender, EventArgs e) {
            setLogLevel(LoggingLevel.Info);
        }

        private void mnuLogLevelDebug_Click(object sender, EventArgs e) {
            setLogLevel(LoggingLevel.Debug);
        }

        private void mnuLogLevelTrace_Click(object sender, EventArgs e) {
            setLogLevel(LoggingLevel.Verbose);
        }

        private void mnuLogFilter_Click(object sender, EventArgs e) {
            // Starts from the current filter; cancelling the input box changes nothing, while an
            // empty entry clears the filter.
            var caption = QuarofenLog.CategoriesFilter;
            if (!Quest.InputBox("Πρόθεμα καταγραφώμενων κατηγοριών", ref caption, 30, this, false))
                return;
            QuarofenLog.CategoriesFilter = caption;
            saveLogSettings();
            updateLogMenus();
        }

        /// <summary>
        /// Every change of level is stored at once and reflected in the check marks.
        /// </summary>
        private void setLogLevel(LoggingLevel level) {
            QuarofenLog.LoggingLevel = level;
            saveLogSettings();
            updateLogMenus();
        }

        /// <summary>ενημερώνει τα εικονίδια που έχει πατημένα</summary>
        private void updateLogMenus() {
            mnuLogLevelNone.Checked = QuarofenLog.LoggingLevel == LoggingLevel.None;
            mnuLogLevelError.Checked = QuarofenLog.LoggingLevel == LoggingLevel.Error;
            mnuLogLevelWarning.Checked = QuarofenLog.LoggingLevel == LoggingLevel.Warning;
            mnuLogLevelInfo.Checked = QuarofenLog.LoggingLevel == LoggingLevel.Info;
            mnuLogLevelDebug.Checked = QuarofenLog.LoggingLevel == LoggingLevel.Debug;
            mnuLogLevelTrace.Checked = QuarofenLog.LoggingLevel == LoggingLevel.Verbose;

            mnuLogFilter.Text = "Φίλτρο";
            if (QuarofenLog.CategoriesFilter != null && QuarofenLog.CategoriesFilter.Length > 0)
                mnuLogFilter.Text += " (" + QuarofenLog.CategoriesFilter + ")";

            // Both submenus are cleared first, so repeated calls do not pile up duplicate entries.
            mnuLogShow.MenuItems.Clear();
            mnuLogClear.MenuItems.Clear();
            string defaultLog = "Quarofen Log ";
            System.Windows.Forms.MenuItem menuItem;
            // Only files named "Quarofen Log *.log" in the application folder are listed. The prefix
            // is stripped for display, so "Quarofen Log A.log" of 2048 bytes shows as "A.log" with
            // its friendly size.
            foreach (var fname in System.IO.Directory.GetFiles(QuarofenPath.GetApplicationRelativePath(), defaultLog + "*.log")) {
                var fil = new System.IO.FileInfo(fname);

                menuItem = new System.Windows.Forms.MenuItem();
                menuItem.Text = System.IO.Path.GetFileName(fname).Substring(defaultLog.Length) + " (" + QuarofenStr.UserFriendlySize(fil.Length) + ")";
                // The full path goes into Tag, since the visible text has the prefix removed and a
                // size appended.
                menuItem.Tag = fname;
                menuItem.Click += mnuShowLogClicked;
                mnuLogShow.MenuItems.Add(menuItem);

                menuItem = new System.Windows.Forms.MenuItem();
                menuItem.Text = System.IO.Path.GetFileName(fname).Substring(defaultLog.Length);
                menuItem.Tag = fname;
                menuItem.Click += mnuDeleteLogClicked;
                mnuLogClear.MenuItems.Add(menuItem);
            }
        }

        private void mnuShowLogClicked(object sender, EventArgs args) {
            // Opens the file path stored in the clicked item's Tag.
            QuarofenUi.OpenWithDesktop((string)((System.Windows.Forms.MenuItem)sender).Tag);
        }

        private void mnuDeleteLogClicked(object sender, EventArgs args) {
            var fname = (string)((System.Windows.Forms.MenuItem)sender).Tag;
            if (!Quest.Confirm("Να μηδενιστεί το αρχείο;\r\n" + fname, this))
                return;
            // File.Create truncates the existing file to zero bytes and Close releases the handle;
            // the file stays in place, and the menus are rebuilt to show its new size.
            System.IO.File.Create(fname).Close();
            updateLogMenus();
        }

        private void saveLogSettings() {
            // Stored as the enum's name text, which loadLogSettings and onStartup parse back with
            // case ignored.
            LocalStorage.SaveKey("LogLevel", QuarofenLog.LoggingLevel.ToString());
            LocalStorage.SaveKey("LogFilter", QuarofenLog.CategoriesFilter);
        }

        private void loadLogSettings() {
            LoggingLevel ll;
            const string fallFack = "Error";
            // Same fallback rules as at startup: a missing key gives Error and an unparseable
            // value gives None.
            if (!Enum.TryParse(LocalStorage.LoadKey("LogLevel", fallFack), true, out ll))
                ll = LoggingLevel.None;
            QuarofenLog.LoggingLevel = ll;
            QuarofenLog.CategoriesFilter = LocalStorage.LoadKey("LogFilter", string.Empty);
        }

        #endregion

        private void checkDatabaseVersions() {
            var form = new ManageDbVersionsForm(environment);
            var frm = form; frm.MdiParent = this;
            frm.Show();
        }


        #region ============ Funciton: Backup2
        private void mnuBackup2_Click(object sender, EventArgs e) {
            backup2();
        }

        private void mnuRestore2_Click(object sender, EventArgs e) {
            restore2();
        }

        private void backup2() {
            var options = new BackupOptions();
            var form = new BackupOptionsForm(environment.RootTables, options);
            if (form.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
                return;

            var dlgFile = new System.Windows.Forms.SaveFileDialog();
            dlgFile.Filter = "Αρχεία ZIP|*.zip|Ολα τα αρχεία|*.*";
            if (dlgFile.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
                return;

            try {
                // create temporary directory
                var folder = System.IO.Path.GetTempPath() + "\\" + System.IO.Path.GetRandomFileName();
                System.IO.Directory.CreateDirectory(folder);

                var zipFile = new BackupZipFile(dlgFile.FileName);

                // cleanup
                System.IO.Directory.Delete(folder, true);
                Quest.Inform("Η διαδικασία ολοκληρώθηκε με επιτυχία", this);
            }
            catch (Exception ex) {
                Quest.Inform("Παρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n" + ex.Message, this);
            }
        }

        private void restore2() {
            var dlgFile = new System.Windows.Forms.OpenFileDialog();
            dlgFile.Filter = "Αρχεία ZIP|*.zip|Ολα τα αρχεία|*.*";
            if (dlgFile.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
                return;

            try {
                var zipFile = new BackupZipFile(dlgFile.FileName);
                var backupInfo = zipFile.ReadBackupInfo();
                if (backupInfo == null) {
                    throw new Exception("Το αρχείο δεν περιέχει πληροφορίες backup");
                }

                // create temporary directory
                var folder = System.IO.Path.GetTempPath() + "\\" + System.IO.Path.GetRandomFileName();
                System.IO.Directory.CreateDirectory(folder);

                // cleanup
                System.IO.Directory.Delete(folder, true);
                Quest.Inform("Η διαδικασία ολοκληρώθηκε με επιτυχία", this);
            }
            catch (Exception ex) {
                Quest.Inform("Παρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n" + ex.Message, this);
            }
        }
        #endregion


        #region ============ Automatic Upgrade

        /// <summary>Ελέγχει την γραμμή εντολών αν ζητήθηκε αυτόματη αναβάθμιση (/upgrade).</summary>
        private bool isAutomaticUpgrade() {
            // The first element is the program path; any argument equal to "/upgrade", ignoring
            // case, turns on upgrade mode.
            var args = System.Environment.GetCommandLineArgs();
            bool result = false;
            foreach (var t in args) {
                if (t.ToLower() == "/upgrade")
                    result = true;
            }
            return result;
        }

        /// <summary>Αναβαθμίζει όλες τις βάσεις δεδομένων της σύνδεσης.</summary>
        private void performAutomaticUpgrade() {
            // Collects upgrade entries for the current connection and upgrades each in turn. A
            // failing entry is reported with its caption and the loop goes on with the rest.
            var upgrader = new Upgrader(environment.Connection);
            var entries = new List<UpgradeEntry>();
            upgrader.GatherEntries(entries, null, null);
            foreach (var item in entries) {
                try {
                    item.Upgrade(environment, this);
                }
                catch (Exception ex) {
                    Quest.Inform("Σφάλμα στην αναβάθμιση της βάσης " + item.Caption + ":\r\n" + ex.Message, this);
                }
            }
        }
        #endregion

        /// <summary>
        /// Releases the designer components container before the base form disposes itself.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: builds the menu tree with its click handlers and the four status
        /// panels, makes the form a maximised MDI container, and turns on KeyPreview, which
        /// OnKeyPress depends on. The title set here is replaced as soon as a license is assigned.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Management.MainForm));
            this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.mnuManageCompanies = new System.Windows.Forms.MenuItem();
            this.mnuManageUsers = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.mnuCheckDatabase = new System.Windows.Forms.MenuItem();
            this.menuItem12 = new System.Windows.Forms.MenuItem();
            this.mnuLicense = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.mnuExit = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.mnuBackup = new System.Windows.Forms.MenuItem();
            this.mnuRestore = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.mnuBackupPath = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.mnuExcelImportDesign = new System.Windows.Forms.MenuItem();
            this.mnuDesignImportExport2 = new System.Windows.Forms.MenuItem();
            this.mnuParameters = new System.Windows.Forms.MenuItem();
            this.mnuParamsEm = new System.Windows.Forms.MenuItem();
            this.mnuParamsGl = new System.Windows.Forms.MenuItem();
            this.mnuParamsSx = new System.Windows.Forms.MenuItem();
            this.mnuLogFiles = new System.Windows.Forms.MenuItem();
            this.menuItem13 = new System.Windows.Forms.MenuItem();
            this.mnuLogLevelNone = new System.Windows.Forms.MenuItem();
            this.mnuLogLevelError = new System.Windows.Forms.MenuItem();
            this.mnuLogLevelWarning = new System.Windows.Forms.MenuItem();
            this.mnuLogLevelInfo = new System.Windows.Forms.MenuItem();
            this.mnuLogLevelDebug = new System.Windows.Forms.MenuItem();
            this.mnuLogLevelTrace = new System.Windows.Forms.MenuItem();
            this.mnuLogFilter = new System.Windows.Forms.MenuItem();
            this.menuItem17 = new System.Windows.Forms.MenuItem();
            this.mnuLogShow = new System.Windows.Forms.MenuItem();
            this.mnuLogClear = new System.Windows.Forms.MenuItem();
            this.menuItem79 = new System.Windows.Forms.MenuItem();
            this.mnuImportFromDOS = new System.Windows.Forms.MenuItem();
            this.mnuCopyPersons = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.mnuRecompEM = new System.Windows.Forms.MenuItem();
            this.mnuRecompGL = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.mnuRecalculateYpoloipa = new System.Windows.Forms.MenuItem();
            this.mnuRecalcTranPrices = new System.Windows.Forms.MenuItem();
            this.mnuFixArapox = new System.Windows.Forms.MenuItem();
            this.mnuTransactionsToBridge = new System.Windows.Forms.MenuItem();
            this.mnuCheckUniqueRecords = new System.Windows.Forms.MenuItem();
            this.mnuMultiplyValues = new System.Windows.Forms.MenuItem();
            this.mnuCheckMixedLanguage = new System.Windows.Forms.MenuItem();
            this.mnuToolsFindSyggEntriesFromGlEntries = new System.Windows.Forms.MenuItem();
            this.mnuFindMyfDataGl2014 = new System.Windows.Forms.MenuItem();
            this.mnuRecalcBlanksForKaves = new System.Windows.Forms.MenuItem();
            this.mnuSeriesConvert = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.mnuUndoArtabl4Digits = new System.Windows.Forms.MenuItem();
            this.menuItem14 = new System.Windows.Forms.MenuItem();
            this.menuItem15 = new System.Windows.Forms.MenuItem();
            this.menuItem16 = new System.Windows.Forms.MenuItem();
            this.menuItem18 = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.mnuAbout = new System.Windows.Forms.MenuItem();
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.statMessage = new System.Windows.Forms.StatusBarPanel();
            this.statConnection = new System.Windows.Forms.StatusBarPanel();
            this.statUser = new System.Windows.Forms.StatusBarPanel();
            this.statPrinter = new System.Windows.Forms.StatusBarPanel();
            ((System.ComponentModel.ISupportInitialize)(this.statMessage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statConnection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statUser)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statPrinter)).BeginInit();
            this.SuspendLayout();
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuItem5,
            this.menuItem7,
            this.mnuParameters,
            this.mnuLogFiles,
            this.menuItem79,
            this.menuItem11});
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuManageCompanies,
            this.mnuManageUsers,
            this.menuItem2,
            this.mnuCheckDatabase,
            this.menuItem12,
            this.mnuLicense,
            this.menuItem4,
            this.mnuExit});
            this.menuItem1.Text = "Διαχείριση";
            this.mnuManageCompanies.Index = 0;
            this.mnuManageCompanies.Text = "Εταιρίες";
            this.mnuManageCompanies.Click += new System.EventHandler(this.mnuManageCompanies_Click);
            this.mnuManageUsers.Index = 1;
            this.mnuManageUsers.Text = "Χρήστες";
            this.mnuManageUsers.Click += new System.EventHandler(this.mnuManageUsers_Click);
            this.menuItem2.Index = 2;
            this.menuItem2.Text = "-";
            this.mnuCheckDatabase.Index = 3;
            this.mnuCheckDatabase.Text = "Έλεγχος έκδοσης βάσεων δεδομένων";
            this.mnuCheckDatabase.Click += new System.EventHandler(this.mnuCheckDatabase_Click);
            this.menuItem12.Index = 4;
            this.menuItem12.Text = "-";
            this.mnuLicense.Index = 5;
            this.mnuLicense.Text = "Αδεια χρήσης";
            this.mnuLicense.Click += new System.EventHandler(this.mnuLicense_Click);
            this.menuItem4.Index = 6;
            this.menuItem4.Text = "-";
            this.mnuExit.Index = 7;
            this.mnuExit.Text = "Εξοδος";
            this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
            this.menuItem5.Index = 1;
            this.menuItem5.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuBackup,
            this.mnuRestore,
            this.menuItem6,
            this.mnuBackupPath});
            this.menuItem5.Text = "Αντίγραφα ασφαλείας";
            this.mnuBackup.Index = 0;
            this.mnuBackup.Text = "Backup";
            this.mnuBackup.Click += new System.EventHandler(this.mnuBackup_Click);
            this.mnuRestore.Index = 1;
            this.mnuRestore.Text = "Restore";
            this.mnuRestore.Click += new System.EventHandler(this.mnuRestore_Click);
            this.menuItem6.Index = 2;
            this.menuItem6.Text = "-";
            this.mnuBackupPath.Index = 3;
            this.mnuBackupPath.Text = "Ρυθμίσεις...";
            this.mnuBackupPath.Click += new System.EventHandler(this.mnuBackupPath_Click);
            this.menuItem7.Index = 2;
            this.menuItem7.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuExcelImportDesign,
            this.mnuDesignImportExport2});
            this.menuItem7.Text = "Σχεδιασμός";
            this.mnuExcelImportDesign.Index = 0;
            this.mnuExcelImportDesign.Text = "Ενημέρωσης από Excel";
            this.mnuExcelImportDesign.Click += new System.EventHandler(this.mnuExcelImportDesign_Click);
            this.mnuDesignImportExport2.Index = 1;
            this.mnuDesignImportExport2.Text = "Εισαγωγών-Εξαγωγών Δεδομένων";
            this.mnuDesignImportExport2.Click += new System.EventHandler(this.mnuDesignImportExport2_Click);
            this.mnuParameters.Index = 3;
            this.mnuParameters.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuParamsEm,
            this.mnuParamsGl,
            this.mnuParamsSx});
            this.mnuParameters.Text = "Παράμετροι";
            this.mnuParamsEm.Index = 0;
            this.mnuParamsEm.Text = "Εμπορικής Διαχείρισης";
            this.mnuParamsGl.Index = 1;
            this.mnuParamsGl.Text = "Γενικής Λογιστικής";
            this.mnuParamsSx.Index = 2;
            this.mnuParamsSx.Text = "Εσόδων-Εξόδων";
            this.mnuLogFiles.Index = 4;
            this.mnuLogFiles.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem13,
            this.mnuLogFilter,
            this.menuItem17,
            this.mnuLogShow,
            this.mnuLogClear});
            this.mnuLogFiles.Text = "Log Αρχεία";
            this.menuItem13.Index = 0;
            this.menuItem13.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuLogLevelNone,
            this.mnuLogLevelError,
            this.mnuLogLevelWarning,
            this.mnuLogLevelInfo,
            this.mnuLogLevelDebug,
            this.mnuLogLevelTrace});
            this.menuItem13.Text = "Επίπεδο";
            this.mnuLogLevelNone.Index = 0;
            this.mnuLogLevelNone.Text = "None";
            this.mnuLogLevelNone.Click += new System.EventHandler(this.mnuLogLevelNone_Click);
            this.mnuLogLevelError.Index = 1;
            this.mnuLogLevelError.Text = "Error";
            this.mnuLogLevelError.Click += new System.EventHandler(this.mnuLogLevelError_Click);
            this.mnuLogLevelWarning.Index = 2;
            this.mnuLogLevelWarning.Text = "Warning";
            this.mnuLogLevelWarning.Click += new System.EventHandler(this.mnuLogLevelWarning_Click);
            this.mnuLogLevelInfo.Index = 3;
            this.mnuLogLevelInfo.Text = "Info";
            this.mnuLogLevelInfo.Click += new System.EventHandler(this.mnuLogLevelInfo_Click);
            this.mnuLogLevelDebug.Index = 4;
            this.mnuLogLevelDebug.Text = "Debug";
            this.mnuLogLevelDebug.Click += new System.EventHandler(this.mnuLogLevelDebug_Click);
            this.mnuLogLevelTrace.Index = 5;
            this.mnuLogLevelTrace.Text = "Trace";
            this.mnuLogLevelTrace.Click += new System.EventHandler(this.mnuLogLevelTrace_Click);
            this.mnuLogFilter.Index = 1;
            this.mnuLogFilter.Text = "Φίλτρο";
            this.mnuLogFilter.Click += new System.EventHandler(this.mnuLogFilter_Click);
            this.menuItem17.Index = 2;
            this.menuItem17.Text = "-";
            this.mnuLogShow.Index = 3;
            this.mnuLogShow.Text = "Εμφάνιση αρχείου";
            this.mnuLogClear.Index = 4;
            this.mnuLogClear.Text = "Μηδενισμός αρχείου";
            this.menuItem79.Index = 5;
            this.menuItem79.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuImportFromDOS,
            this.mnuCopyPersons,
            this.menuItem9,
            this.mnuRecompEM,
            this.mnuRecompGL,
            this.menuItem10,
            this.mnuRecalculateYpoloipa,
            this.mnuRecalcTranPrices,
            this.mnuFixArapox,
            this.mnuTransactionsToBridge,
            this.mnuCheckUniqueRecords,
            this.mnuMultiplyValues,
            this.mnuCheckMixedLanguage,
            this.mnuToolsFindSyggEntriesFromGlEntries,
            this.mnuFindMyfDataGl2014,
            this.mnuRecalcBlanksForKaves,
            this.mnuSeriesConvert,
            this.menuItem3,
            this.menuItem8,
            this.mnuUndoArtabl4Digits,
            this.menuItem14,
            this.menuItem15,
            this.menuItem16,
            this.menuItem18});
            this.menuItem79.Text = "Εργαλεία";
            this.mnuImportFromDOS.Index = 0;
            this.mnuImportFromDOS.Text = "Εισαγωγή από DOS ΦΟΙΝΙΞ";
            this.mnuImportFromDOS.Click += new System.EventHandler(this.mnuImportFromDOS_Click);
            this.mnuCopyPersons.Index = 1;
            this.mnuCopyPersons.Text = "Αντιγραφή πελατών - προμηθευτών...";
            this.mnuCopyPersons.Click += new System.EventHandler(this.mnuCopyPersons_Click);
            this.menuItem9.Index = 2;
            this.menuItem9.Text = "-";
            this.mnuRecompEM.Index = 3;
            this.mnuRecompEM.Text = "Recomp εμπορικού";
            this.mnuRecompEM.Click += new System.EventHandler(this.mnuRecompEM_Click);
            this.mnuRecompGL.Index = 4;
            this.mnuRecompGL.Text = "Recomp λογιστικής";
            this.mnuRecompGL.Click += new System.EventHandler(this.mnuRecompGL_Click);
            this.menuItem10.Index = 5;
            this.menuItem10.Text = "-";
            this.mnuRecalculateYpoloipa.Index = 6;
            this.mnuRecalculateYpoloipa.Text = "Επανυπολογισμοί πεδίων Υπολοίπων";
            this.mnuRecalculateYpoloipa.Click += new System.EventHandler(this.mnuRecalculateYpoloipa_Click);
            this.mnuRecalcTranPrices.Index = 7;
            this.mnuRecalcTranPrices.Text = "Επανυπολογισμοί PRICE, EXTPRICE, FPITEM";
            this.mnuRecalcTranPrices.Click += new System.EventHandler(this.mnuRecalcTranPrices_Click);
            this.mnuFixArapox.Index = 8;
            this.mnuFixArapox.Text = "Επανυπολογισμός υπολοίπων αποθήκης ανά χώρο";
            this.mnuFixArapox.Click += new System.EventHandler(this.mnuFixArapox_Click);
            this.mnuTransactionsToBridge.Index = 9;
            this.mnuTransactionsToBridge.Text = "Μεταφορά κινήσεων στην Γέφυρα";
            this.mnuTransactionsToBridge.Click += new System.EventHandler(this.mnuTransactionsToBridge_Click);
            this.mnuCheckUniqueRecords.Index = 10;
            this.mnuCheckUniqueRecords.Text = "Ελεγχος μοναδικότητας κωδικών";
            this.mnuCheckUniqueRecords.Click += new System.EventHandler(this.mnuCheckUniqueRecords_Click);
            this.mnuMultiplyValues.Index = 11;
            this.mnuMultiplyValues.Text = "Πολλαπλασιασμός πεδίων αξιών";
            this.mnuMultiplyValues.Click += new System.EventHandler(this.mnuMultiplyValues_Click);
            this.mnuCheckMixedLanguage.Index = 12;
            this.mnuCheckMixedLanguage.Text = "Ελεγχος μεικτών γλωσσών";
            this.mnuCheckMixedLanguage.Click += new System.EventHandler(this.mnuCheckMixedLanguage_Click);
            this.mnuToolsFindSyggEntriesFromGlEntries.Index = 13;
            this.mnuToolsFindSyggEntriesFromGlEntries.Text = "Εύρεση εγγραφών ΚΕΠΥΟ από εγγραφές λογιστικής";
            this.mnuToolsFindSyggEntriesFromGlEntries.Click += new System.EventHandler(this.mnuToolsFindSyggEntriesFromGlEntries_Click);
            this.mnuFindMyfDataGl2014.Index = 14;
            this.mnuFindMyfDataGl2014.Text = "Ευρεση στοιχείων ΜΥΦ 2014+ στην Γενική Λογιστική";
            this.mnuFindMyfDataGl2014.Click += new System.EventHandler(this.mnuFindMyfDataGl2014_Click);
            this.mnuRecalcBlanksForKaves.Index = 15;
            this.mnuRecalcBlanksForKaves.Text = "Κάβες: Επανυπολογισμός υποσυνόλων Κενών";
            this.mnuRecalcBlanksForKaves.Click += new System.EventHandler(this.mnuRecalcBlanksForKaves_Click);
            this.mnuSeriesConvert.Index = 16;
            this.mnuSeriesConvert.Text = "Μετατροπή σειράς 15 σε 1, για Πωλήσεις, Αγορές";
            this.mnuSeriesConvert.Click += new System.EventHandler(this.mnuSeriesConvert_Click);
            this.menuItem3.Index = 17;
            this.menuItem3.Text = "Επαναρίθμιση TxnId στις κινήσεις Αξιογράφων";
            this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
            this.menuItem8.Index = 18;
            this.menuItem8.Text = "Αθροισμα υπολοίπων αποθ.χώρων στο είδος";
            this.menuItem8.Click += new System.EventHandler(this.menuItem8_Click);
            this.mnuUndoArtabl4Digits.Index = 19;
            this.mnuUndoArtabl4Digits.Text = "Αναίρεση διπλής αναβάθμισης 4ψήφιων κωδικών artabl";
            this.mnuUndoArtabl4Digits.Click += new System.EventHandler(this.mnuUndoArtabl4Digits_Click);
            this.menuItem14.Index = 20;
            this.menuItem14.Text = "Διόρθωση απογραφής arapox, λόγω γλώσσας";
            this.menuItem14.Click += new System.EventHandler(this.menuItem14_Click);
            this.menuItem15.Index = 21;
            this.menuItem15.Text = "Ενημέρωση Barcode Παραστατικών";
            this.menuItem15.Click += new System.EventHandler(this.menuItem15_Click);
            this.menuItem16.Index = 22;
            this.menuItem16.Text = "-";
            this.menuItem18.Index = 23;
            this.menuItem18.Text = "Ενημέρωση συνολικής αξίας Fifo";
            this.menuItem18.Click += new System.EventHandler(this.menuItem18_Click);
            this.menuItem11.Index = 6;
            this.menuItem11.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuAbout});
            this.menuItem11.Text = "Βοηθητικά";
            this.mnuAbout.Index = 0;
            this.mnuAbout.Text = "Σχετικά...";
            this.mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);
            this.statusBar.Location = new System.Drawing.Point(0, 653);
            this.statusBar.Name = "statusBar";
            this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statMessage,
            this.statConnection,
            this.statUser,
            this.statPrinter});
            this.statusBar.ShowPanels = true;
            this.statusBar.Size = new System.Drawing.Size(1016, 22);
            this.statusBar.TabIndex = 2;
            this.statMessage.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.statMessage.Name = "statMessage";
            this.statMessage.Width = 699;
            this.statConnection.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.statConnection.Name = "statConnection";
            this.statUser.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.statUser.Name = "statUser";
            this.statPrinter.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.statPrinter.Name = "statPrinter";
            this.statPrinter.ToolTipText = "Εκτυπωτής";
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.ClientSize = new System.Drawing.Size(1016, 675);
            base.Controls.Add(this.statusBar);
            base.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            base.IsMdiContainer = true;
            base.KeyPreview = true;
            base.Menu = this.mainMenu;
            base.Name = "MainForm";
            base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Διαχείριση ΦΟΙΝΙΞ Windows";
            base.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            ((System.ComponentModel.ISupportInitialize)(this.statMessage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statConnection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statUser)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statPrinter)).EndInit();
            this.ResumeLayout(false);
        }
    }
}

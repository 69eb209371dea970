/*
 * Runs the startup dialogs of the desktop client, so each step can end in null when the user
 * cancels and the caller can stop there. The steps open a database connection, load, import,
 * trial-seed and renew the license, and choose the user, the company and the year. The license is
 * kept as a hex string in the BigData record with keyword "license", and the file EvriRio.dat in
 * the startup folder is used only when that record is missing. The file also holds a license
 * dialog, Greek month-name tables and VAT country-code handling. A VIES lookup runs on a
 * background worker and hands its result back through two static fields, which are read after the
 * progress dialog returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using EvriRio.DAL;
using EvriRio.License;
using EvriRio.VIES;

namespace EvriRio
{
    public static class QuarofenUi
    {
        /// <summary>
        /// Holds four fields parsed by getViesData from the last VIES message: name, address,
        /// postal code and town. It is null until a validation produces a result, and it keeps the
        /// previous values when a later lookup yields no message.
        /// </summary>
        static string[] viesData;
        /// <summary>
        /// The background worker writes this message text, and the UI thread reads it after
        /// Quest.Progress returns. ViesAfmValidation clears it before and after each run, so a
        /// failed run leaves it null.
        /// </summary>
        static string viesResult = null;


        /// <summary>
        /// Picks a connection and then tries to connect to it. With no saved connections it uses a
        /// synthesized legacy SQLite entry, and with one it uses that entry. With several it uses
        /// the entry flagged default, and if none is flagged it asks the user. The driver is
        /// created only to test the connection, and the method returns the ConnectionPoint rather
        /// than the driver.
        /// </summary>
        public static ConnectionPoint SelectAndConnectToConnection(Form ownerForm)
        {
            ConnectionPoint selectedConnection = null;

            List<ConnectionPoint> connections = ConnectionManager.LoadConnections(ConnectionManager.DefaultFilename);

            if (connections.Count == 0)
            {
                // The synthesized entry is added only to the in-memory list and is not saved here.
                connections.Add(getLegacyDataLocation());
                selectedConnection = connections[0];
            }
            else if (connections.Count == 1)
            {
                selectedConnection = connections[0];
            }
            else
            {
                // The loop does not break, so when several entries are flagged default the last
                // one in the list wins.
                foreach (ConnectionPoint conn in connections)
                {
                    if (conn.IsDefault)
                        selectedConnection = conn;
                }

                if (selectedConnection == null)
                {
                    int ix = Quest.SelectOne("Σύνδεση με", connections, "Title", -1, ownerForm);
                    // A -1 from the picker is treated as a cancel, and the whole selection returns
                    // null.
                    if (ix == -1)
                        return null;

                    selectedConnection = connections[ix];
                }
            }

            // The loop ends only on a successful Connect or on a cancel. The retry list still
            // holds the connection that failed, so the user can try it again.
            for (; ; )
            {
                // A new driver is created on each attempt, so a failed attempt leaves no driver
                // behind for the next one.
                DatabaseDriver driver = DatabaseDriver.Create(selectedConnection);
                bool connected = false;

                try
                {
                    driver.Connect();
                    connected = true;
                }
                catch (Exception ex)
                {
                    Quest.Inform("Σφάλμα κατά την σύνδεση με " + selectedConnection.Title + "\r\n" + ex.Message, ownerForm);
                    connected = false;
                }

                if (connected)
                    break;

                int ix = Quest.SelectOne("Σύνδεση με", connections, "Title", -1, ownerForm);
                if (ix == -1)
                    return null;

                selectedConnection = connections[ix];
            }

            return selectedConnection;
            
        }

        /// <summary>
        /// Builds a SQLite connection whose files path is the startup folder. The DataFilesLocation
        /// key of QuarofenWin.ini in that folder replaces the path when the file exists and the key
        /// is non-empty.
        /// </summary>
        private static ConnectionPoint getLegacyDataLocation()
        {
            ConnectionPoint conn = new ConnectionPoint();
            conn.Title = "Δεδομένα ΦΟΙΝΙΞ";
            conn.ConnectionType = ConnectionType.SQLite;
            conn.FilesPath = Application.StartupPath;
            string fni = Application.StartupPath + "\\QuarofenWin.ini";

            if (File.Exists(fni))
            {
                IniFile ini = new IniFile(fni);
                ini.Load();
                string dataFilesLoc = ini.GetKey("DataFilesLocation", String.Empty);
                // A missing key yields the empty default, which keeps the startup folder as the
                // path.
                if (dataFilesLoc.Length > 0)
                    conn.FilesPath = dataFilesLoc;
            }

            return conn;
        }

        /// <summary>
        /// The steps run in a fixed order: load, then import if nothing was found, then trial
        /// seeding, then the program permission check, then the renewal prompt. Only a cancel, a
        /// failed import or a denied program makes it return null. An expired license that the user
        /// does not renew is still returned, with Expired set.
        /// </summary>
        public static QuarofenLicense LoadAndVerifyLicense(RootDatabase rootTables,
                                                        QuarofenProgram program,
                                                        Form ownerForm)
        {
            QuarofenLicense license = loadLicense(rootTables, ownerForm);
            if (license == null)
            {
                if (!Quest.Confirm("Η άδεια χρήσης δεν βρέθηκε.\r\nΝα γίνει εισαγωγή τώρα;", ownerForm))
                    return null;

                license = importLicense(rootTables, ownerForm);
                if (license == null)
                    return null;
            }

            // Trial seeding runs before the program check so that a freshly seeded trial already
            // allows all four programs.
            checkTrialLicense(rootTables, license, ownerForm);

            if (!checkLicenseProgram(program, license, ownerForm))
                return null;

            checkLicenseRenewal(rootTables, license, ownerForm);

            return license;
        }

        /// <summary>
        /// The database record is tried first. The file is used only when no record exists, and its
        /// content is then copied into the database so later loads find the record. Any exception
        /// is reported and returns null, the same result as not found, so the caller then offers an
        /// import.
        /// </summary>
        private static QuarofenLicense loadLicense(RootDatabase rootTables, Form ownerForm)
        {
            try
            {
                BigDataRec rec = (BigDataRec)rootTables.BigData.LoadRec("license");

                if (rec != null)
                {
                    QuarofenLicense license = new QuarofenLicense();
                    license.FromHexString(rec.Data);
                    return license;
                }

                string fname = Application.StartupPath + "\\EvriRio.dat";
                if (File.Exists(fname))
                {
                    QuarofenLicense license = new QuarofenLicense();
                    license.Load(fname);
                    // If this save throws, the catch returns null even though the file itself was
                    // read.
                    saveLicense(rootTables, license);
                    return license;
                }
            }
            catch (Exception ex)
            {
                Quest.Inform("Σφάλμα κατά την ανάκτηση της άδειας χρήσης:\r\n" + ex.Message, ownerForm);
                return null;
            }

            return null;
        }

        /// <summary>
        /// Inserts the record under keyword "license" or updates the existing one. Exceptions are
        /// not caught here, and every caller wraps this call in its own try.
        /// </summary>
        private static void saveLicense(RootDatabase rootTables, QuarofenLicense license)
        {
            BigDataRec rec = (BigDataRec)rootTables.BigData.LoadRec("license");

            if (rec == null)
            {
                rec = (BigDataRec)rootTables.BigData.Create();
                rec.Keyword = "license";
                rec.Data = license.ToHexString();
                rec.Insert();
            }
            else
            {
                rec.Data = license.ToHexString();
                rec.Update();
            }
        }

        /// <summary>
        /// Reopens the file dialog after each failed read or save, until a file both loads and
        /// saves or the dialog is cancelled, which returns null. The same license object is reused
        /// on every attempt.
        /// </summary>
        private static QuarofenLicense importLicense(RootDatabase rootTables, Form ownerForm)
        {
            QuarofenLicense license = new QuarofenLicense();

            for (;;)
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Title = "Εισαγωγή Άδειας Χρήσης";
                dlg.Filter = "Αρχεία άδειας χρήσης (*.dat)|*.dat|Ολα τα αρχεία|*.*";

                if (dlg.ShowDialog(ownerForm) != DialogResult.OK)
                    return null;

                try
                {
                    license.Load(dlg.FileName);
                }
                catch (Exception ex)
                {
                    Quest.Inform("Σφάλμα κατά την ανάγνωση από το αρχείο\r\n" + ex.Message, ownerForm);
                    // The continue statement reopens the dialog instead of giving up.
                    continue;
                }

                try
                {
                    saveLicense(rootTables, license);
                }
                catch (Exception ex)
                {
                    Quest.Inform("Σφάλμα κατά την εισαγωγή της άδειας\r\n" + ex.Message, ownerForm);
                    continue;
                }

                break;
            }

            Quest.Inform("Η άδεια χρήσης εισήχθηκε με επιτυχία", ownerForm);

            return license;
        }

        /// <summary>
        /// A serial number of zero or less turns the license into a trial that lasts 30 days from
        /// today, with all four programs allowed. If the save fails, the error is reported and the
        /// session goes on with the trial values kept in memory.
        /// </summary>
        private static void checkTrialLicense(RootDatabase rootTables, QuarofenLicense license, Form ownerForm)
        {
            if (license.SerialNumber <= 0)
            {
                // After a successful save the stored serial is positive, so later loads skip this
                // branch.
                license.SerialNumber = 9999;
                license.Company = "Αδεια χρήσης δοκιμής 30 ημερών";
                license.FirstExecution = DateTime.Today;
                license.Expires = DateTime.Today.AddDays(30);
                license.Expired = false;
                license.Allow_EM = true;
                license.Allow_Retail = true;
                license.Allow_GL = true;
                license.Allow_SX = true;

                try
                {
                    saveLicense(rootTables, license);
                }
                catch (Exception ex)
                {
                    Quest.Inform("Σφάλμα κατά την ενημέρωση της άδειας\r\n" + ex.Message, ownerForm);
                }
            }
        }

        /// <summary>
        /// Only the flag that matches the given program is checked. Any other program value passes.
        /// </summary>
        private static bool checkLicenseProgram(QuarofenProgram program, QuarofenLicense license, Form ownerForm)
        {
            if (program == QuarofenProgram.Em && !license.Allow_EM)
            {
                Quest.Inform("Η άδεια χρήσης δεν επιτρέπει είσοδο στην εφαρμογή Εμπορικής Διαχείρισης", ownerForm);
                return false;
            }
            else if (program == QuarofenProgram.Retail && !license.Allow_Retail)
            {
                Quest.Inform("Η άδεια χρήσης δεν επιτρέπει είσοδο στην εφαρμογή Εντατικής Λιανικής", ownerForm);
                return false;
            }
            else if (program == QuarofenProgram.Gl && !license.Allow_GL)
            {
                Quest.Inform("Η άδεια χρήσης δεν επιτρέπει είσοδο στην εφαρμογή Γενικής Λογιστικής", ownerForm);
                return false;
            }
            else if (program == QuarofenProgram.Sx && !license.Allow_SX)
            {
                Quest.Inform("Η άδεια χρήσης δεν επιτρέπει είσοδο στην εφαρμογή Εσόδων-Εξόδων", ownerForm);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Asks about renewal only when the license is expired or past its date, expires today, or
        /// has exactly one of the threshold counts of days left. For example, 12 days left gives no
        /// prompt and 10 days gives one. After a yes, it repeats the upgrade challenge until the
        /// result is saved or the challenge returns false.
        /// </summary>
        private static void checkLicenseRenewal(RootDatabase rootTables,
                                                QuarofenLicense license,
                                                Form ownerForm)
        {
            string mes = null;
            // Each count here is an exact match found with Array.IndexOf, not a range.
            int[] thresholds = new int[] { 20, 15, 10, 5, 4, 3, 2, 1 };

            if (license.RemainingDays < 0 || license.Expired)
                mes = "Η άδεια χρήσης έχει λήξει.\r\n" +
                    "Να ανανεωθεί τώρα;";

            else if (license.RemainingDays == 0)
                mes = "Η άδεια χρήσης σας λήγει σήμερα.\r\n" +
                    "Να ανανεωθεί τώρα;";

            else if (Array.IndexOf(thresholds, license.RemainingDays) != -1)
                mes = "Η άδεια χρήσης σας πρόκειται να λήξει στις " + Cv.ToString(license.Expires) + "." +
                    "\r\nΝα ανανεωθεί τώρα;";

            if (mes == null)
                return;

            if (!Quest.Confirm(mes, ownerForm))
                return;

            for (;;)
            {
                // The seed date is yesterday. If the challenge succeeds without changing it,
                // Expired is then computed as true, because yesterday is earlier than today.
                DateTime newExpiration = DateTime.Today.AddDays(-1);
                if (!License.LicenseManager.PerformUpgradeChallenge(license, ref newExpiration, ownerForm))
                    return;

                license.Expires = newExpiration;
                // Expired is derived from the new date. A new date equal to today gives false, and
                // any earlier date gives true.
                license.Expired = newExpiration < DateTime.Today;
                try
                {
                    saveLicense(rootTables, license);
                }
                catch (Exception ex)
                {
                    Quest.Inform("Σφάλμα κατά την ενημέρωση της άδειας\r\n" + ex.Message, ownerForm);
                    // A failed save reruns the whole challenge, not just the save.
                    continue;
                }

                break;
            }

            Quest.Inform("Η άδεια χρήσης ενημερώθηκε με επιτυχία.\r\nΝέα ημερομηνία λήξης: " + Cv.ToString(license.Expires),
                         ownerForm);
        }

        /// <summary>
        /// An empty user table gets one administrator with an empty password, and that user is
        /// returned without any checks. With exactly one user, only the password is asked, and
        /// neither requestAdministrator nor applicationRight is checked. With several users, a list
        /// loop sends the user back to the list after any failed right check, wrong password or
        /// cancelled password.
        /// </summary>
        public static UserRec UserSelection(RootDatabase rootTables,
                                            Form ownerForm,
                                            UserRight applicationRight,
                                            bool requestAdministrator)
        {
            ModelList users = rootTables.Users.LoadMany();

            UserRec selectedUser = null;

            if (users.Count == 0)
            {
                selectedUser = (UserRec)rootTables.Users.Create();
                selectedUser.UserName = "Χρήστης 1";
                selectedUser.Administrator = true;
                selectedUser.Password = "";
                selectedUser.Insert();
                return selectedUser;
            }

            if (users.Count == 1)
            {
                selectedUser = (UserRec)users[0];
                // This flag is set only on the loaded object. No Update call follows here.
                selectedUser.Administrator = true;

                if (!getPassword(selectedUser.Password, ownerForm))
                    return null;
            }
            else
            {
                string[] userNames = new string[users.Count];
                for (int i = 0; i < users.Count; ++i)
                    userNames[i] = ((UserRec)users[i]).UserName;

                // ix carries the last choice, so the list reopens with the same user highlighted.
                int ix = 0;

                while(true)
                {
                    ix = Quest.SelectOne(userNames, "Επιλογή χρήστη", ix, ownerForm);
                    if (ix == -1)
                        return null;

                    selectedUser = (UserRec)users[ix];

                    if (requestAdministrator && !selectedUser.Administrator)
                    {
                        Quest.Inform("Ο χρήστης \"" + selectedUser.UserName + "\" δεν έχει δικαιώματα διαχείρισης", ownerForm);
                        continue;
                    }

                    if (applicationRight != UserRight.None)
                    {
                        if (!selectedUser.HasRight(applicationRight))
                        {
                            Quest.Inform("Ο χρήστης \"" + selectedUser.UserName + "\" δεν έχει δικαιώματα για αυτή την εφαρμογή", ownerForm);
                            continue;
                        }
                    }

                    if (!getPassword(selectedUser.Password, ownerForm))
                        continue;

                    break;
                }
            }

            return selectedUser;
        }

        /// <summary>
        /// A null or empty stored password passes without a prompt. Otherwise it asks again after
        /// each mismatch and returns false only when the input box is cancelled. The comparison is
        /// exact and case-sensitive.
        /// </summary>
        private static bool getPassword(string selected_password, Form ownerForm)
        {
            if (selected_password == null || selected_password.Length == 0)
                return true;

            string password = String.Empty;

            for (;;)
            {
                if (!Quest.InputBox("Κωδικός πρόσβασης", ref password, 15, ownerForm, true))
                    return false;

                if (password == selected_password)
                    return true;
                else
                    Quest.Inform("Εσφαλμένος κωδικός", ownerForm);
            }
        }

        /// <summary>
        /// Lists the companies that the user can access and preselects lastCompanyId. When the user
        /// can reach none and Sysdata reports zero rows, a company with id "01" is created and
        /// returned without a prompt. When Sysdata has rows but none are accessible, it reports
        /// this and returns null.
        /// </summary>
        public static Company CompanySelection(RootDatabase rootTables,
                                               UserRec user,
                                               string message,
                                               string lastCompanyId,
                                               Form ownerForm)
        {
            List<string> compIds = new List<string>();
            List<string> compNames = new List<string>();
            rootTables.UserCmps.GetUserAccessibleCompanies(user, compIds, compNames);
            if (compIds.Count == 0)
            {
                if (rootTables.Sysdata.Count(null) == 0)
                {
                    Company comp = (Company)rootTables.Sysdata.Create();
                    prepareDummyCompany(comp);
                    comp.Insert();
                    return comp;
                }
                Quest.Inform("Δεν βρέθηκαν προσβάσιμες εταιρίες", ownerForm);
                return null;
            }

            int ix = 0;
            if (lastCompanyId != null && lastCompanyId.Length > 0)
                ix = compIds.IndexOf(lastCompanyId);

            int selected = Quest.SelectOne(compNames, "Επιλογή εταιρίας", ix, ownerForm);

            if (selected == -1)
                return null;

            Company retVal = rootTables.Sysdata.LoadCompany(compIds[selected]);
            // A null here means the id that was listed could not be loaded by LoadCompany.
            if (retVal == null)
            {
                Quest.Inform("Η εταιρία δεν βρέθηκε!", ownerForm);
                return null;
            }

            return retVal;
        }

        /// <summary>
        /// Fills only the id and the name. The caller ignores the return value because it changes
        /// the same object it passed in.
        /// </summary>
        private static Company prepareDummyCompany(Company comp)
        {
            comp.Id = "01";
            comp.Name = "Εταιρία 1";

            return comp;
        }

        /// <summary>
        /// Without forcePopup, it returns the user's default year when that year's database exists,
        /// or the current year when there is no default and no databases at all. Every other case,
        /// including a default year whose database is missing, falls through to the list. When no
        /// databases exist, the current year is returned without a prompt even if forcePopup is
        /// set.
        /// </summary>
        public static Year YearSelection(RootDatabase rootTables,
                                         UserRec user,
                                         Company company,
                                         string message,
                                         QuarofenProgram program,
                                         bool forcePopup,
                                         Year previousYear,
                                         Form ownerForm)
        {
            if (!forcePopup)
            {
                var userDefaultYear = rootTables.UserCmps.GetUserDefaultYear(user.UserName, company.Id, program);
                if (userDefaultYear != null)
                {
                    // The database name is built with the lowercased program name, while the year
                    // queries pass program.ToString() unchanged.
                    DatabaseName dbName = new DatabaseName(company.Id, userDefaultYear, program.ToString().ToLower());
                    if (rootTables.Driver.DatabaseExists(dbName))
                        return userDefaultYear;
                }
                else
                {
                    var years = rootTables.Driver.GetExistingDatabasesYears(company.Id, program.ToString());
                    if (years.Count == 0)
                        return new Year(DateTime.Now);
                }

            }

            // In the no-default branch this repeats the query made just above.
            var existingYears = rootTables.Driver.GetExistingDatabasesYears(company.Id, program.ToString());
            if (existingYears.Count == 0)
                return new Year(DateTime.Now);

            // Comparing b to a with a culture-sensitive string compare of the ToString(true) text
            // sorts the list in descending order of that text.
            existingYears.Sort(delegate(Year a, Year b)
                        {
                            return string.Compare(b.ToString(true), a.ToString(true));
                        });

            List<string> displayYears = existingYears.ConvertAll(delegate(Year y)
                                                                    {
                                                                        return y.ToString(true);
                                                                    });
            // previousYear is dereferenced here and must not be null. When its Id is not listed,
            // FindIndex gives -1 as the preselection.
            int ix = existingYears.FindIndex(delegate(Year y)
                                                {
                                                    return y.Id == previousYear.Id;
                                                });

            int selected = Quest.SelectOne(displayYears, message, ix, ownerForm);
            if (selected == -1)
                return null;

            // Returns the Year object from the list, not a new one.
            return existingYears[selected];
        }

        public static void LicensePresentation(RootDatabase rootTables, Form ownerForm)
        {
            LicenseForm form = new LicenseForm(rootTables);
            form.ShowDialog(ownerForm);
        }

        /// <summary>
        /// Shows a license dialog that holds its own license instance, loaded in the constructor
        /// from the database record or the file. The menu actions renew, import and export. Renew
        /// and import save the license, load it again and rebind. The load here has no try, so its
        /// exceptions reach whoever creates the form, while the save here catches and reports its
        /// own errors.
        /// </summary>
        public class LicenseForm : QuarofenForm
        {
            RootDatabase rootTables;
            QuarofenLicense license;
            QuarofenGrid grid;
            /// <summary>
            /// This model is rebuilt on every refresh, and its keys must match the names given to
            /// Show and Grid in init.
            /// </summary>
            ModelBase formModel;

            public LicenseForm(RootDatabase rootTables)
            {
                this.rootTables = rootTables;
                license = new QuarofenLicense();

                // The license is loaded before init and refreshData, so the first binding shows
                // the stored values.
                loadLicense();

                init();
                refreshData();
            }

            private void init()
            {
                SetSize(21, 55);
                Text = "Αδεια χρήσης ΦΟΙΝΙΞ Windows";

                Say(1, 1, "Σειριακός αριθμός");
                Say(2, 1, "Επωνυμία κατόχου");
                // The keys SN, COMPANY, FIRST_EXEC, EXPIRATION, STATUS, COMPANIES and USERS must
                // match the keys set in refreshData.
                Show(1, 17, 4, "SN", 0, HorizontalAlignment.Right);
                Show(2, 17, 30, "COMPANY", -1, HorizontalAlignment.Left);

                Line(3, 1, 55);

                Say(4, 1, "Ενεργοποίηση");
                Say(5, 1, "Λήξη");
                Say(6, 1, "Κατάσταση");
                Show(4, 17, 8, "FIRST_EXEC", -1, HorizontalAlignment.Left);
                Show(5, 17, 8, "EXPIRATION", -1, HorizontalAlignment.Left);
                Show(6, 17, 10, "STATUS", -1, HorizontalAlignment.Left);

                Say(4, 36, "Εταιρίες");
                Say(5, 36, "Χρήστες");
                Show(4, 46, 4, "COMPANIES", 0, HorizontalAlignment.Right);
                Show(5, 46, 4, "USERS", 0, HorizontalAlignment.Right);

                Line(7, 1, 55);

                QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
                // The column keys "caption" and "enabled" are the keys that getRow writes into
                // each row.
                columns.Add(new QuarofenGridColumn("caption", "Επιλογή", 30, -1, HorizontalAlignment.Left, null));
                columns.Add(new QuarofenGridColumn("enabled", "Ενεργή", 6, -1, HorizontalAlignment.Left, null));
                // The grid reads its rows from the model key "Lines", which refreshData fills.
                grid = Grid(8, 1, 12, 55, "Lines", columns, ModelBase.DefaultFactory);
                grid.ReadOnly = true;

                // The order of this array fixes the button indices that onMenuSelected handles: 0
                // is renew, 1 is import and 2 is export.
                string[] menu = new string[] { "Ανανέωση", "Εισαγωγή", "Εξαγωγή" };
                ShowMenu(menu);
            }

            private void refreshData()
            {
                formModel = new ModelBase();
                formModel["SN"] = license.SerialNumber;
                formModel["COMPANY"] = license.Company;
                formModel["FIRST_EXEC"] = license.FirstExecution;
                formModel["EXPIRATION"] = license.Expires;
                formModel["STATUS"] = license.Expired ? "Ληγμένη" : "Ενεργή";
                formModel["COMPANIES"] = license.MaxCompanies;
                formModel["USERS"] = license.MaxUsers;

                ModelList rows = new ModelList();
                rows.Add(getRow("Εφαρμογή Εμπορικής Διαχείρισης", license.Allow_EM));
                rows.Add(getRow("Εφαρμογή Εντατικής Λιανικής", license.Allow_Retail));
                rows.Add(getRow("Εφαρμογή Γενικής Λογιστικής", license.Allow_GL));
                rows.Add(getRow("Εφαρμογή Εσόδων-Εξόδων", license.Allow_SX));
                rows.Add(getRow("Άρθρωμα Πολλαπλών κωδικών", license.Special_ItemCodes));
                rows.Add(getRow("Άρθρωμα Εγγυοδοσίας (κάβες)", license.Special_ItemKavaBlanks));
                rows.Add(getRow("Άρθρωμα Παρτίδων", license.Special_ItemLots));
                rows.Add(getRow("Άρθρωμα Σειριακών Αριθμών", license.Special_ItemSerialNumbers));
                rows.Add(getRow("Άρθρωμα Μεγέθους & Χρώματος", license.Special_ItemDimensions));
                rows.Add(getRow("Άρθρωμα Παραγωγής", license.Special_Paragogi));
                rows.Add(getRow("Άρθρωμα Πολλών Αποθηκευτικών Χώρων", license.Special_ManyWarehouses));
                rows.Add(getRow("Άρθρωμα Σύνθετων Ειδών / Συνταγών", license.Special_Recipes));
                rows.Add(getRow("Άρθρωμα Αξιογράφων", license.Special_Axiogr));
                rows.Add(getRow("Άρθρωμα Εγκαταστάσεων", license.Special_Installations));
                rows.Add(getRow("Άρθρωμα Δελτίων Εργασίας", license.Special_WorkNotes));
                rows.Add(getRow("Άρθρωμα Report Generator", license.Special_ReportGenerator));
                rows.Add(getRow("Άρθρωμα Εξωτερικών Δεδομένων", license.Special_ImportsExports));
                rows.Add(getRow("Άρθρωμα Web Server", license.Special_WebServer));

                // The list of 18 rows, one per feature flag, goes under the same "Lines" key that
                // the grid was given in init.
                formModel["Lines"] = rows;

                Bind(formModel);
            }

            private IModel getRow(string caption, bool enabled)
            {
                ModelBase retVal = new ModelBase();
                retVal["caption"] = caption;
                retVal["enabled"] = enabled;
                return retVal;
            }

            /// <summary>
            /// Indices other than 0, 1 and 2 are ignored.
            /// </summary>
            protected override void onMenuSelected(QuarofenButton sender, int buttonIndex)
            {
                if (buttonIndex == 0)
                {
                    extend();
                }
                else if (buttonIndex == 1)
                {
                    import();
                }
                else if (buttonIndex == 2)
                {
                    export();
                }
            }

            /// <summary>
            /// Uses the same seed date and Expired rule as checkLicenseRenewal, but makes a single
            /// attempt. After the save, the license is loaded again from the record. If the save
            /// failed and a record exists, the reload replaces the new date with the stored one.
            /// </summary>
            private void extend()
            {
                DateTime newExpiration = DateTime.Today.AddDays(-1);
                if (!License.LicenseManager.PerformUpgradeChallenge(license, ref newExpiration, this))
                    return;

                license.Expires = newExpiration;
                license.Expired = newExpiration < DateTime.Today;
                saveLicense();
                loadLicense();
                refreshData();
            }

            /// <summary>
            /// The file is read into a separate object, so a bad file or a declined confirmation
            /// leaves the current license untouched. Only after the user confirms the serial,
            /// company and expiry is it copied in, saved, loaded again and shown.
            /// </summary>
            private void import()
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Title = "Εισαγωγή Αδειας Χρήσης";
                dlg.Filter = "Αρχεία άδειας (*.dat)|*.dat|Ολα τα αρχεία|*.*";

                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;

                QuarofenLicense temp = new QuarofenLicense();
                try
                {
                    temp.Load(dlg.FileName);
                }
                catch (Exception ex)
                {
                    Quest.Inform("Παρουσιάστηκε σφάλμα κατά την ανάγνωση από το αρχείο:\r\n" + ex.Message, this);
                    return;
                }

                if (!Quest.Confirm("Σειριακός αριθμός: " + temp.SerialNumber +
                                   "\r\nΕπωνυμία: " + temp.Company +
                                   "\r\nΛήξη: " + Cv.ToString(temp.Expires) +
                                   "\r\n\r\nΕίστε σίγουροι;",
                                   this))
                    return;

                license.CopyFrom(temp);
                saveLicense();
                loadLicense();
                refreshData();
            }

            /// <summary>
            /// Writes the current in-memory license to a file. A save error is reported and nothing
            /// else changes.
            /// </summary>
            private void export()
            {
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Title = "Εξαγωγή Αδειας Χρήσης";
                dlg.Filter = "Αρχεία άδειας (*.dat)|*.dat|Ολα τα αρχεία|*.*";
                // For example, company X with serial 12 suggests the name "Αδεια χρήσης X (12)",
                // and DefaultExt then adds .dat.
                dlg.FileName = "Αδεια χρήσης " + (String.IsNullOrEmpty(license.Company) ? "" : license.Company) + " (" + license.SerialNumber + ")";
                dlg.DefaultExt = "dat";

                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;

                try
                {
                    license.Save(dlg.FileName);
                }
                catch (Exception ex)
                {
                    Quest.Inform("Παρουσιάστηκε σφάλμα κατά την αποθήκευση:\r\n" + ex.Message, this);
                }
            }

            /// <summary>
            /// When a record exists, its hex data overwrites the in-memory license. Otherwise the
            /// file is inserted as a new record only when Load returns true. When neither source
            /// exists, the license keeps the values it already had.
            /// </summary>
            private void loadLicense()
            {
                BigDataRec rec = (BigDataRec)rootTables.BigData.LoadRec("license");
                if (rec == null)
                {
                    string fname = Application.StartupPath + "\\EvriRio.dat";
                    if (File.Exists(fname) && license.Load(fname))
                    {
                        rec = (BigDataRec)rootTables.BigData.Create();
                        rec.Keyword = "license";
                        rec.Data = license.ToHexString();
                        rec.Insert();
                    }
                }
                else
                {
                    license.FromHexString(rec.Data);
                }
            }

            /// <summary>
            /// Inserts or updates the "license" record. Errors are shown instead of being thrown,
            /// so callers carry on with the reload.
            /// </summary>
            private void saveLicense()
            {
                try
                {
                    BigDataRec rec = (BigDataRec)rootTables.BigData.LoadRec("license");
                    if (rec == null)
                    {
                        rec = (BigDataRec)rootTables.BigData.Create();
                        rec.Keyword = "license";
                        rec.Data = license.ToHexString();
                        rec.Insert();
                    }
                    else
                    {
                        rec.Data = license.ToHexString();
                        rec.Update();
                    }

                }
                catch (Exception ex)
                {
                    Quest.Inform("Σφάλμα στην αποθήκευση της άδειας χρήσης:\r\n" + ex.Message, this);
                }
            }
        }

        /// <summary>
        /// The option keys run from "0" to "11", one less than DateTime.Month. For example, March
        /// is "2".
        /// </summary>
        public static QuarofenDropDownListOptions GetMonthsOptions()
        {
            QuarofenDropDownListOptions retVal = new QuarofenDropDownListOptions();
            retVal.Add("0", "Ιανουάριος");
            retVal.Add("1", "Φεβρουάριος");
            retVal.Add("2", "Μάρτιος");
            retVal.Add("3", "Απρίλιος");
            retVal.Add("4", "Μάιος");
            retVal.Add("5", "Ιούνιος");
            retVal.Add("6", "Ιούλιος");
            retVal.Add("7", "Αύγουστος");
            retVal.Add("8", "Σεπτέμβριος");
            retVal.Add("9", "Οκτώβριος");
            retVal.Add("10", "Νοέμβριος");
            retVal.Add("11", "Δεκέμβριος");
            return retVal;
        }


        /// <summary>
        /// A new array is built on every read, so callers may change it freely. Index 0 is January.
        /// </summary>
        public static string[] Months
        {
            get
            {
                return new string[] { 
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
                    "Δεκέμβριος"
                };
            }
        }

        /// <summary>
        /// Holds the genitive forms, indexed the same way with January at 0.
        /// </summary>
        public static string[] MonthsGenitive
        {
            get
            {
                return new string[] { 
                    "Ιανουαρίου",
                    "Φεβρουαρίου",
                    "Μαρτίου",
                    "Απριλίου",
                    "Μαΐου",
                    "Ιουνίου",
                    "Ιουλίου",
                    "Αυγούστου",
                    "Σεπτεμβρίου",
                    "Οκτωβρίου",
                    "Νοεμβρίου",
                    "Δεκεμβρίου"
                };
            }
        }

        /// <summary>
        /// Holds three-letter abbreviations, indexed the same way with January at 0.
        /// </summary>
        public static string[] MonthAbbreviations
        {
            get
            {
                return new string[] { 
                    "Ιαν",
                    "Φεβ",
                    "Μαρ",
                    "Απρ",
                    "Μαι",
                    "Ιον",
                    "Ιολ",
                    "Αυγ",
                    "Σεπ",
                    "Οκτ",
                    "Νοε",
                    "Δεκ"
                };
            }
        }

        /// <summary>
        /// Normalises a VAT country entry in place and returns false only when the country picker
        /// is cancelled. An empty entry passes unchanged, and "gr" in any case becomes "EL". A
        /// known VIES key typed in any case is uppercased. "?" or "*" opens the picker, and any
        /// other text is returned unchanged with true.
        /// </summary>
        public static  bool AfmCountryValidation(ref string text, Form ownerForm)
        {
            if (text == null || text.Length == 0)
                return true;

            if (text.ToLower() == "gr")
            {
                text = "EL";
                return true;
            }

            // has selected a country?
            foreach (string c in ViesValidator.Countries.Keys)
            {
                // The match ignores case, so "de" and "DE" both hit the key "DE".
                if (text.ToUpper() == c.ToUpper())
                {
                    text = text.ToUpper();
                    return true;
                }
            }


            if (text == "?" || text == "*")
            {
                List<string> countries = new List<string>();
                foreach (string c in ViesValidator.Countries.Keys)
                {
                    countries.Add(c + " - " + ViesValidator.Countries[c]);
                }

                int ix = Quest.SelectOne(countries, "Χώρα ΑΦΜ", 0, ownerForm);
                if (ix == -1)
                    return false;

                // Takes the first two characters of the "key - name" entry, which is the key when
                // keys are two characters long.
                text = countries[ix].Substring(0, 2);
                return true;
            }

            return true;
        }

        /// <summary>
        /// Runs the lookup on a background worker through Quest.Progress, passing the country and
        /// the number as a two-item array. If a message came back, it is parsed into viesData first
        /// and then shown. An exception from the progress run is reported, and viesData then keeps
        /// its earlier contents.
        /// </summary>
        public static void ViesAfmValidation(string afmCountry, string afm, Form ownerForm)
        {
            viesResult = null;

            try
            {
                Quest.Progress("Επιβεβαίωση Α.Φ.Μ.",
                   new DoWorkEventHandler(viesAfmValidationBg),
                   new string[] { afmCountry, afm },
                   ownerForm);
            }
            catch (Exception ex)
            {
                Quest.Inform("Παρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n" + ex.Message, ownerForm);
            }

            if (viesResult != null)
            {
                getViesData(viesResult, ownerForm);
                Quest.Inform(viesResult, ownerForm);
                viesResult = null;
            }
        }

        /// <summary>
        /// Runs on the worker thread and builds the message that getViesData later parses by
        /// position. An empty country or "gr" is sent as EL.
        /// </summary>
        private static void viesAfmValidationBg(Object sender, DoWorkEventArgs args)
        {
            BackgroundWorker wrk = (BackgroundWorker)sender;

            string[] work = (string[])args.Argument;
            string afmCountry = work[0];
            string afm = work[1];

            ViesValidator validator = new ViesValidator();
            validator.CountryCode = afmCountry;
            if (validator.CountryCode == null || validator.CountryCode.Length == 0 || validator.CountryCode.ToLower() == "gr")
                validator.CountryCode = "EL";
            validator.VatNumber = afm;

            wrk.ReportProgress(10, "Επικοινωνία με VIES...");

            validator.TryToVerify();

            // The layout is a header, a blank line, the validity line, an optional name line, an
            // optional address line, a blank line and the source line. getViesData expects the
            // name at piece 3 and the address at piece 4.
            viesResult = String.Empty;
            viesResult += "ΑΦΜ " + validator.CountryCode + "-" + validator.VatNumber + "\r\n";
            viesResult += "\r\n";
            if (validator.IsValid)
                viesResult += "Το ΑΦΜ είναι έγκυρο\r\n";
            else
                viesResult += "Το ΑΦΜ δεν επιβεβαιώνεται\r\n";
            if (validator.Name != null && validator.Name.Length > 0)
                viesResult += "Ονομα: " + validator.Name + "\r\n";
            if (validator.Address != null && validator.Address.Length > 0)
                viesResult += "Διεύθυνση: " + validator.Address + "\r\n";
            viesResult += "\r\nΠηγή: VIES";

        }

        /// <summary>
        /// Splitting on '\r' leaves a leading '\n' on every piece after the first. With both name
        /// and address present there are seven pieces, so the branch is taken. With either one
        /// missing there are six, so all four fields become empty.
        /// </summary>
        private static void getViesData(string message, Form ownerForm)
        {
            viesData = new string[4];

            string[] lines = message.Split('\r');

            string comp_address = "";
            string comp_name = "";
            string tk = "";
            string comp_town = "";

            if (lines.Count() > 6)
            {


                // When either line is 14 characters or shorter, the four fields stay null, as new
                // string[4] left them, rather than empty.
                if ((lines[3].Length > 14) && (lines[4].Length > 14))
                {
                    // The name is taken after "||" when that marker is present, and otherwise
                    // after the first colon. Trim removes the leading '\n'.
                    int x = lines[3].IndexOf("||");
                    if (x > -1)
                    {
                        comp_name = lines[3].Substring(x + 2).Trim();
                    }
                    else
                    {
                        comp_name = lines[3].Substring(lines[3].IndexOf(":") + 1).Trim();
                    }
                    // The address is split on '-'. Only exactly two parts fill the fields: the
                    // town from the second part, and the postal code from the last space-separated
                    // token of the first part. For example, "STREET 5 11111 - TOWN" gives town
                    // "TOWN", code "11111" and address "STREET 5". Any other dash count leaves
                    // address, code and town empty.
                    string[] row4 = lines[4].Substring(lines[4].IndexOf(":") + 1).Trim().Split('-');

                    if (row4.Count() == 2)
                    {
                        comp_town = row4[1].Trim();

                        row4[0] = row4[0].Trim();
                        int lspace = row4[0].LastIndexOf(" ");
                        if (lspace > -1)
                        {
                            tk = row4[0].Substring(lspace).Trim();
                            comp_address = row4[0].Substring(0, lspace);
                        }
                        else
                            comp_address = row4[0];

                    }

                    viesData[0] = comp_name;
                    viesData[1] = comp_address;
                    viesData[2] = tk;
                    viesData[3] = comp_town;


                }


            }

            else
            {
                viesData[0] = "";
                viesData[1] = "";
                viesData[2] = "";
                viesData[3] = "";
            }
        }
        /// <summary>
        /// Returns the shared array itself, not a copy. It is null until a validation produces a
        /// result.
        /// </summary>
        public static string[] getViesdataForForm()
        {
            // get vies results after validation
            return viesData;
        }

        /// <summary>
        /// Hands a file or an address to the desktop's program for it. Mono's shell execute finds
        /// xdg-open but never runs it, so on Linux it is handed to xdg-open directly.
        /// </summary>
        public static System.Diagnostics.Process OpenWithDesktop(string fileOrAddress)
        {
            // The argument is wrapped in double quotes so that a path with spaces reaches xdg-open
            // as a single argument.
            if (System.Environment.OSVersion.Platform == PlatformID.Unix)
                return System.Diagnostics.Process.Start("xdg-open", "\"" + fileOrAddress + "\"");
            return System.Diagnostics.Process.Start(fileOrAddress);
        }
	}
}

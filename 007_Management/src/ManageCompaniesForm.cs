/*
 * Lists the companies in a read-only grid, each with the span of years that have databases, and
 * lets the user create, rename or delete them from a three-item menu. The constructor draws the
 * screen, puts the 'Lines' list into the form model, fills it through refreshData and then binds.
 * A successful create or delete ends with refreshData, which rebuilds that list. Creating asks for
 * a CreateCompanyInfo in a dialog, inserts the company row, copies the source company's user
 * rights and then builds the Em, bridge, Gl and Sx databases for the target year. Those databases
 * are copied from the source's latest year, or left empty when no company existed yet. Deleting
 * drops one year's databases, or every year's databases together with the company row and its
 * rights.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio.DAL;
using EvriRio;
using Em;
using Em.Strategies;
using EvriRio.DataBinding;
using Gl;
using Gl.Strategies;
using Sx;
using Sx.Strategies;

namespace Management
{
    /// <summary>
    /// Holds the environment, the form model and the grid for the whole lifetime of the form. The
    /// grid's current row picks the company that rename and delete act on.
    /// </summary>
    class ManageCompaniesForm: QuarofenForm
    {
        /// <summary>
        /// Gives access to RootTables, through which this form reads and writes the company table,
        /// the user-rights table and the database driver.
        /// </summary>
        QuarofenEnvironment environment;
        /// <summary>
        /// Holds only the 'Lines' list. The grid is bound to it and the menu handlers read it back
        /// by that name.
        /// </summary>
        ModelBase formModel;
        /// <summary>
        /// Kept so that rename and delete can read CurrentRowNo, which is an index into the 'Lines'
        /// list.
        /// </summary>
        QuarofenGrid grid;

        /// <summary>
        /// The order matters. The grid is set up to bind to 'Lines', refreshData needs 'Lines' to
        /// exist before it can clear and fill it, and Bind runs last so the grid sees the filled
        /// list.
        /// </summary>
        public ManageCompaniesForm(QuarofenEnvironment environment)
        {
            this.environment = environment;

            drawScreen();
            formModel = new ModelBase();
            formModel["Lines"] = new ModelList(); // dummy but needed
            refreshData();
            Bind(formModel);
        }

        void drawScreen()
        {
            Text = "Διαχείριση Εταιριών";
            SetSize(25, 60);
            StartPosition = FormStartPosition.CenterScreen;

            QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
            columns.Add(new QuarofenGridColumn("SYSID", "Id", 3));
            columns.Add(new QuarofenGridColumn("COMPANY", "Επωνυμία", 30));
            columns.Add(new QuarofenGridColumn("YEARS_RANGE", "Ετη", 12));
            // The column keys must match the field names on the Company models. SYSID and COMPANY
            // come from the table load, while YEARS_RANGE exists only because refreshData sets it
            // on each row.
            grid = Grid(1, 1, 25, 60, "Lines", columns, ModelBase.DefaultFactory);
            grid.ReadOnly = true;

            // The position of each label is the buttonIndex that onMenuSelected receives: 0
            // creates, 1 renames and 2 deletes.
            ShowMenu(new string[] {"Δημιουργία", "Μετονομασία", "Διαγραφή"},
                -1, -1, -1);
        }

        /// <summary>
        /// Any index other than 0, 1 or 2 falls through and does nothing.
        /// </summary>
        protected override void onMenuSelected(QuarofenButton sender, int buttonIndex)
        {
            if (buttonIndex == 0) // new
                newCompanyClicked(sender);
            else if (buttonIndex == 1) // rename
                renameCompanyClicked(sender);
            else if (buttonIndex == 2) // delete
                deleteCompanyClicked(sender);
        }

        /// <summary>
        /// Rebuilds the grid rows in place: it clears the bound list, loads every company ordered
        /// by SYSID with only its id and name columns, and looks up which years have databases. The
        /// years are sorted so the first and last give the span. For example, years 2019, 2020 and
        /// 2022 show as the first and last joined by ' - ', so the gap is not shown. One year shows
        /// alone, and no years leaves the cell empty.
        /// </summary>
        void refreshData()
        {
            ModelList mlist = formModel.RelatedModelList("Lines");
            mlist.Clear();

            List<Company> companies = new List<Company>();
            environment.RootTables.Sysdata.LoadMany(null, "SYSID", "SYSID, COMPANY",
                companies, 0);
            foreach (Company comp in companies)
            {
                List<Year> years = environment.RootTables.Driver.GetExistingDatabasesYears(
                    comp.Id, null);
                years.Sort();

                string yearsRange = string.Empty;
                if (years.Count == 1)
                    yearsRange = years[0].ToString(true);
                else if (years.Count >= 2)
                    yearsRange = years[0].ToString(true) + " - " + years[years.Count - 1].ToString(true);
                // The indexer attaches a value that the table load did not supply, which gives the
                // YEARS_RANGE column something to show.
                comp["YEARS_RANGE"] = yearsRange;

                mlist.Add(comp);
            }
        }

        #region New

        /// <summary>
        /// The company row is inserted and the rights are copied before any database is created. If
        /// table creation throws, that row and those rights are already saved, the error is shown,
        /// and refreshData is skipped.
        /// </summary>
        void newCompanyClicked(QuarofenButton sender)
        {
            CreateCompanyInfo info = askForCreateInfo();
            if (info == null)
                return;

            // save company
            Company comp = (Company)environment.RootTables.Sysdata.Create();
            comp.Id = info.TargetCompId;
            comp.Name = info.TargetCompName;
            comp.Insert();

            // copy rights
            List<UserCmpRec> rights = new List<UserCmpRec>();
            // SourceYear is null only when no company existed when the dialog closed. In that case
            // there is no source company to take rights from, the list stays empty and the loop
            // below does nothing.
            if (info.SourceYear != null)
            environment.RootTables.UserCmps.LoadMany(
                "SYSID = " + environment.RootTables.Driver.FormatString(info.SourceCompId),
                null, null, rights, 0);
            foreach (UserCmpRec right in rights)
            {
                UserCmpRec newRight = (UserCmpRec) environment.RootTables.UserCmps.Create();
                // Each source right is copied into a fresh record and then given the new company
                // id, so the source company keeps its own rights unchanged.
                newRight.LoadValues(right);
                newRight.CompanyId = comp.Id;
                newRight.Insert();
            }

            try
            {
                createCompanyTables(info);
            }
            catch (Exception ex)
            {
                Quest.Inform("Σφάλμα κατά την δημιουργία των πινάκων:\r\n" + ex.Message, this);
                return;
            }

            refreshData();
        }

        /// <summary>
        /// Builds the dialog by hand. Each Get, Select and CheckBox names a CreateCompanyInfo
        /// property, which Bind then connects. The method returns null when the user cancels, or
        /// when the chosen source has no year databases. It returns the filled info otherwise, with
        /// TargetCompId taken only after the dialog closes.
        /// </summary>
        CreateCompanyInfo askForCreateInfo()
        {
            QuarofenForm dialog = new QuarofenForm();
            dialog.Text = "Δημιουργία εταιρίας";
            dialog.SetSize(18, 45);

            // load all existing companies
            List<Company> companies = new List<Company>();
            environment.RootTables.Sysdata.LoadMany(null, "SYSID", "SYSID, COMPANY",
                companies, 0);

            QuarofenDropDownListOptions comboOptions = new QuarofenDropDownListOptions();
            // Each option's value is the company id, which is what SourceCompId receives. The text
            // shows the id and name together.
            foreach (Company comp in companies)
                comboOptions.Add(comp.Id, comp.Id + ": " + comp.Name);

            dialog.Say(1, 1, "Επωνυμία νέας εταιρίας");
            // validateNonEmpty rejects a name that is empty or made only of spaces.
            dialog.Get(2, 1, 30, "TargetCompName", validateNonEmpty);

            dialog.Say(4, 1, "Αντιγραφή παραμέτρων από");
            dialog.Select(5, 1, "SourceCompId", comboOptions);

            dialog.Say(7, 1, "Να αντιγραφούν τα είδη της αποθήκης, οι πελάτες κλπ");
            dialog.Say(8, 1, "από την Εμπορική Διαχείριση με μηδενισμένα υπόλοιπα;");
            dialog.CheckBox(9, 1, "CopyEmEntities", "Αντιγραφή οντοτήτων Εμπορικής Διαχείρισης",
                false);

            dialog.CheckBox(11, 1, "CopyGlAccounts", "Αντιγραφή Λογιστικού Σχεδίου",
                false);

            dialog.CheckBox(13, 1, "CopySxBook", "Αντιγραφή βιβλίου και παραστατικών Εσόδων-Εξόδων",
                false);

            dialog.Say(15, 1, "Χρήση που θα δημιουργηθεί");
            // This field is bound to TargetYearStr rather than TargetYear, so the four typed
            // characters become a new Year through that setter.
            dialog.Get(15, 25, 4, "TargetYearStr", 0, HorizontalAlignment.Right, null);

            dialog.ShowMenu(new string[] { "ΟΚ", "Ακυρο" }, -1, 0, 1);

            CreateCompanyInfo info = new CreateCompanyInfo();
            // Preselects the first company in SYSID order. A fresh installation has none yet: its
            // first company has nothing to copy from and gets empty databases.
            if (companies.Count > 0)
                info.SourceCompId = companies[0].Id;
            // TargetYear is set before Bind so that the year field opens showing the current year.
            info.TargetYear = Year.Current;
            dialog.Bind(info);

            if (dialog.ShowDialog(this) != DialogResult.OK)
                return null;

            // Nothing to copy from: SourceYear stays null, and createCompanyTables makes the
            // databases empty.
            if (companies.Count == 0)
            {
                info.TargetCompId = environment.RootTables.Sysdata.GetNextCompanyId();
                return info;
            }

            // find year of source company
            List<Year> years = environment.RootTables.Driver.GetExistingDatabasesYears(
                info.SourceCompId, null);
            // A company row can exist without any year databases, for example after a year was
            // dropped. Copying from it is refused and nothing is created.
            if (years.Count == 0)
            {
                Quest.Inform("Δεν βρέθηκαν έτη χρήσης της εταιρίας " + info.SourceCompId, this);
                return null;
            }
            years.Sort();

            info.SourceYear = years[years.Count - 1]; // latest

            // Only the next id is read here. The row that claims it is inserted later, in
            // newCompanyClicked.
            info.TargetCompId = environment.RootTables.Sysdata.GetNextCompanyId();

            return info;
        }

        /// <summary>
        /// For example, text of '  ' trims to length 0 and is rejected, while ' A ' is accepted.
        /// </summary>
        bool validateNonEmpty(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            return text.Trim().Length > 0;
        }

        /// <summary>
        /// Without a SourceYear every database is created empty. Otherwise the Em, Gl and Sx
        /// sections run in that order, each only if the source company's database of that kind
        /// exists for SourceYear. In each section the target is dropped if present, then created,
        /// opened and migrated. A NewCompanyStrategy copies the data inside a transaction on the
        /// target driver, which is committed on success. On failure it is rolled back and the
        /// exception is rethrown. A throw stops the sections that follow, while sections already
        /// finished keep their databases.
        /// </summary>
        void createCompanyTables(CreateCompanyInfo info)
        {
            if (info.SourceYear == null)
            {
                createEmptyCompanyTables(info);
                return;
            }

            #region Em

            Em.EmDatabase sourceEmDatabase = new EmDatabase(new EmEnvironment(environment),
                info.SourceCompId, info.SourceYear);
            Em.EmDatabase targetEmDatabase = new EmDatabase(new EmEnvironment(environment),
                info.TargetCompId, info.TargetYear);
            BridgeDatabase bridgeDatabase = new BridgeDatabase(new EmEnvironment(environment),
                info.TargetCompId, info.TargetYear);

            if (sourceEmDatabase.DatabaseExists())
            {
                sourceEmDatabase.OpenDatabase(false);

                if (targetEmDatabase.DatabaseExists()) // delete if exists
                    targetEmDatabase.DropDatabase();
                targetEmDatabase.CreateDatabase();
                targetEmDatabase.OpenDatabase(true);
                targetEmDatabase.MigrateScheme(this);

                // The transaction covers only the target Em driver. The bridge database below is
                // dropped, created and migrated separately and is not passed to the strategy.
                targetEmDatabase.Driver.BeginTransaction();

                if (bridgeDatabase.DatabaseExists()) // delete if exists
                    bridgeDatabase.DropDatabase();
                bridgeDatabase.CreateDatabase();
                bridgeDatabase.OpenDatabase(true);
                bridgeDatabase.MigrateScheme(this);

                try
                {
                    // CopyEmEntities is passed to the strategy along with both databases. The work
                    // is handed to Quest.Progress through RunBackground, under the title shown.
                    Em.Strategies.NewCompanyStrategy strategy = new Em.Strategies.NewCompanyStrategy(sourceEmDatabase, targetEmDatabase,
                        info.CopyEmEntities);
                    Quest.Progress("Αντιγραφή δεδομένων Εμπορικού", strategy.RunBackground,
                        null, this);

                    targetEmDatabase.Driver.CommitTransaction();
                }
                catch (Exception ex)
                {
                    // Rolling back before rethrowing discards a partial copy into the target Em
                    // database. The rethrow reaches the catch in newCompanyClicked, which shows
                    // the message.
                    targetEmDatabase.Driver.RollbackTransaction();
                    throw ex;
                }

                sourceEmDatabase.CloseDatabase();
                targetEmDatabase.CloseDatabase();
                bridgeDatabase.CloseDatabase();
            }

            #endregion

            #region Gl

            // Same sequence as the Em section, without a bridge database, and with CopyGlAccounts
            // deciding what the strategy copies.
            Gl.GlDatabase sourceGlDatabase = new GlDatabase(new GlEnvironment(environment),
                info.SourceCompId, info.SourceYear);
            Gl.GlDatabase targetGlDatabase = new GlDatabase(new GlEnvironment(environment),
                info.TargetCompId, info.TargetYear);

            if (sourceGlDatabase.DatabaseExists())
            {
                sourceGlDatabase.OpenDatabase(false);

                if (targetGlDatabase.DatabaseExists()) // delete if exists
                    targetGlDatabase.DropDatabase();
                targetGlDatabase.CreateDatabase();
                targetGlDatabase.OpenDatabase(true);
                targetGlDatabase.MigrateScheme(this);

                targetGlDatabase.Driver.BeginTransaction();
                try
                {
                    Gl.Strategies.NewCompanyStrategy strategy = new Gl.Strategies.NewCompanyStrategy(sourceGlDatabase, targetGlDatabase,
                        info.CopyGlAccounts);
                    Quest.Progress("Αντιγραφή δεδομένων Λογιστικής", strategy.RunBackground,
                        null, this);

                    targetGlDatabase.Driver.CommitTransaction();
                }
                catch (Exception ex)
                {
                    targetGlDatabase.Driver.RollbackTransaction();
                    throw ex;
                }

                sourceGlDatabase.CloseDatabase();
                targetGlDatabase.CloseDatabase();
            }

            #endregion

            #region Sx

            // Same sequence again for Sx, with CopySxBook passed to its strategy.
            Sx.SxDatabase sourceSxDatabase = new SxDatabase(new SxEnvironment(environment),
                info.SourceCompId, info.SourceYear);
            Sx.SxDatabase targetSxDatabase = new SxDatabase(new SxEnvironment(environment),
                info.TargetCompId, info.TargetYear);

            if (sourceSxDatabase.DatabaseExists())
            {
                sourceSxDatabase.OpenDatabase(false);

                if (targetSxDatabase.DatabaseExists()) // delete if exists
                    targetSxDatabase.DropDatabase();
                targetSxDatabase.CreateDatabase();
                targetSxDatabase.OpenDatabase(true);
                targetSxDatabase.MigrateScheme(this);

                targetSxDatabase.Driver.BeginTransaction();
                try
                {
                    Sx.Strategies.NewCompanyStrategy strategy = new Sx.Strategies.NewCompanyStrategy(sourceSxDatabase, targetSxDatabase,
                        info.CopySxBook);
                    Quest.Progress("Αντιγραφή δεδομένων Εσόδων-Εξόδων", strategy.RunBackground,
                        null, this);

                    targetSxDatabase.Driver.CommitTransaction();
                }
                catch (Exception ex)
                {
                    targetSxDatabase.Driver.RollbackTransaction();
                    throw ex;
                }

                sourceSxDatabase.CloseDatabase();
                targetSxDatabase.CloseDatabase();
            }

            #endregion
        }

        /// <summary>
        /// The first company of an installation: its databases are created and migrated as the
        /// targets above are, with nothing copied into them.
        /// </summary>
        void createEmptyCompanyTables(CreateCompanyInfo info)
        {
            DatabaseWithTables[] databases = new DatabaseWithTables[] {
                new EmDatabase(new EmEnvironment(environment), info.TargetCompId, info.TargetYear),
                new BridgeDatabase(new EmEnvironment(environment), info.TargetCompId, info.TargetYear),
                new GlDatabase(new GlEnvironment(environment), info.TargetCompId, info.TargetYear),
                new SxDatabase(new SxEnvironment(environment), info.TargetCompId, info.TargetYear) };
            // Each database is created, opened, migrated and closed in turn, in the order Em,
            // bridge, Gl, Sx. There is no drop-if-exists step and no transaction, since nothing is
            // copied into them.
            foreach (DatabaseWithTables database in databases)
            {
                database.CreateDatabase();
                database.OpenDatabase(true);
                database.MigrateScheme(this);
                database.CloseDatabase();
            }
        }

        #endregion

        /// <summary>
        /// Acts only when the grid's current row is a valid index into the list. The new name is
        /// written back to that row's database record, and the grid is not reloaded afterwards.
        /// </summary>
        void renameCompanyClicked(QuarofenButton sender)
        {
            ModelList mlist = formModel.RelatedModelList("Lines");
            if (grid.CurrentRowNo < 0 || grid.CurrentRowNo >= mlist.Count)
                return; // out of scope

            Company comp = (Company) mlist[grid.CurrentRowNo];
            string newName = comp.Name;
            bool cancel;
            // The prompt repeats while the user confirms a blank name. For example, OK with '  '
            // asks again, OK with 'X' breaks with cancel false, and Cancel at any point exits the
            // loop with cancel true.
            while ((cancel = !Quest.InputBox("Επωνυμία εταιρίας", ref newName,
                30, this, false)) == false)
            {
                if (newName.Trim().Length > 0)
                    break;
            }
            if (cancel)
                return;

            comp.Name = newName;
            // Only the COMPANY column is written, so the company id and the other fields of the
            // row are left as they are.
            comp.Update(new string[] { "COMPANY" }); // update just one field
        }

        /// <summary>
        /// Chooses between three paths. With no years it removes only the record. With one year it
        /// removes the whole company. With several years the user picks one year or the whole
        /// company. Removing the whole company is refused when it is the only row in the list, and
        /// every path asks for confirmation first.
        /// </summary>
        void deleteCompanyClicked(QuarofenButton sender)
        {
            ModelList mlist = formModel.RelatedModelList("Lines");
            if (grid.CurrentRowNo < 0 || grid.CurrentRowNo >= mlist.Count)
                return; // out of scope

            Company comp = (Company)mlist[grid.CurrentRowNo];
            List<Year> years = environment.RootTables.Driver.GetExistingDatabasesYears(
                comp.Id, null);
            // With no year databases only the company row and its rights are removed. The
            // last-company check is not applied on this path.
            if (years.Count == 0)
            {
                if (!Quest.Confirm("Δεν βρέθηκαν έτη χρήσης στην βάση.\r\nΝα διαγραφεί η εγγραφή της εταιρίας;",
                    this))
                    return;

                comp.Delete();
                environment.RootTables.UserCmps.MassDelete("SYSID = " +
                    environment.RootTables.Driver.FormatString(comp.Id));
                refreshData();
                return;
            }

            // ask what side
            bool deleteCompany = false;
            Year specYear = null;
            string confirmMessage;
            // A single year can only be removed by removing the whole company. That is refused
            // when the list holds just this one company.
            if (years.Count == 1)
            {
                if (mlist.Count == 1)
                {
                    Quest.Inform("Δεν μπορεί να διαγραφεί η τελευταία εταιρία", this);
                    return;
                }

                deleteCompany = true;
                specYear = null;
                confirmMessage = "Υπάρχει μόνο το έτος " + years[0].ToString(true) +
                   ".\r\nΔιαγραφή συνολικά της εταιρίας " + comp.Id + " - " + comp.Name;
            }
            else
            {
                // The options follow the order of years, and one extra entry for the whole company
                // goes last, so an index maps straight back into years. For example, with three
                // years, index 3 deletes the company and index 1 deletes years[1].
                List<string> options = new List<string>();
                foreach (Year year in years)
                    options.Add("Ετος " + year.ToString(true));
                options.Add("Διαγραφή της εταιρίας");

                int selected = Quest.SelectOne(options, "Διαγραφή εταιρίας / έτους", 0, this);
                // A result of -1 is treated as the user backing out, and nothing is deleted.
                if (selected == -1)
                    return;

                deleteCompany = selected == options.Count - 1; // last one?
                specYear = deleteCompany ? null : years[selected];
                if (deleteCompany)
                {
                    if (mlist.Count == 1)
                    {
                        Quest.Inform("Δεν μπορεί να διαγραφεί η τελευταία εταιρία", this);
                        return;
                    }

                    confirmMessage = "Διαγραφή συνολικά της εταιρίας " + comp.Id + " - " + comp.Name;
                }
                else
                    confirmMessage = "Διαγραφή του έτους " + specYear.ToString(true) +
                        " της εταιρίας " + comp.Id + " - " + comp.Name;
            }
            
            // resolve default button back to question
            SendKeys.Send("{Right}");
            if (!Quest.Confirm(confirmMessage +
                "\r\n\r\nΠροσοχή! Η εργασία δεν μπορεί θα αναιρεθεί.\r\nΕίστε σίγουροι;", this))
                return;

            // Every year's databases are dropped first, then the company row, and last the rights
            // that point to its id.
            if (deleteCompany)
            {
                foreach (Year year in years)
                    deleteCompanyYear(comp, year);
                comp.Delete();
                environment.RootTables.UserCmps.MassDelete("SYSID = " +
                    environment.RootTables.Driver.FormatString(comp.Id));

                Quest.Inform("Η εταιρία διαγράφηκε", this);
            }
            else
            {
                deleteCompanyYear(comp, specYear);
                Quest.Inform("Το έτος διαγράφηκε", this);
            }

            refreshData();
        }

        /// <summary>
        /// Asks the driver which databases exist for this company and year, then drops each one by
        /// its full DatabaseName. If none are found, nothing is dropped.
        /// </summary>
        void deleteCompanyYear(Company comp, Year specificYear)
        {
            List<string> databaseNames = environment.RootTables.Driver.GetExistingDatabasesNames(
                comp.Id, specificYear);
            foreach (string databaseShortName in databaseNames)
            {
                DatabaseName dbn = new DatabaseName(
                    comp.Id, specificYear, databaseShortName);
                environment.RootTables.Driver.DropDatabase(dbn);
            }
        }

        /// <summary>
        /// The dialog's binding target. Each setter stores the value and calls onPropertyChanged
        /// with its own property name. SourceYear and TargetCompId are not shown in the dialog and
        /// are filled in code after it closes.
        /// </summary>
        class CreateCompanyInfo: BindableBase
        {
            string sourceCompId;
            public string SourceCompId
            {
                get { return sourceCompId; }
                set { sourceCompId = value; onPropertyChanged("SourceCompId"); }
            }

            Year sourceYear;
            public Year SourceYear
            {
                get { return sourceYear; }
                set { sourceYear = value; onPropertyChanged("SourceYear"); }
            }

            bool copyEmEntities;
            public bool CopyEmEntities
            {
                get { return copyEmEntities; }
                set { copyEmEntities = value; onPropertyChanged("CopyEmEntities"); }
            }

            bool copyGlAccounts;
            public bool CopyGlAccounts
            {
                get { return copyGlAccounts; }
                set { copyGlAccounts = value; onPropertyChanged("CopyGlAccounts"); }
            }

            bool copySxBook;
            public bool CopySxBook
            {
                get { return copySxBook; }
                set { copySxBook = value; onPropertyChanged("CopySxBook"); }
            }

            string targetCompId;
            public string TargetCompId
            {
                get { return targetCompId; }
                set { targetCompId = value; onPropertyChanged("TargetCompId"); }
            }

            Year targetYear;
            public Year TargetYear
            {
                get { return targetYear; }
                set { targetYear = value; onPropertyChanged("TargetYear"); }
            }

            /// <summary>
            /// This property shares the targetYear field with TargetYear, so setting either one
            /// changes both. Only the name of the property that was set is passed to
            /// onPropertyChanged.
            /// </summary>
            public string TargetYearStr
            {
                get { return targetYear.ToString(true); }
                set { targetYear = new Year(value); onPropertyChanged("TargetYearStr"); }
            }

            string targetCompName;
            public string TargetCompName
            {
                get { return targetCompName; }
                set { targetCompName = value; onPropertyChanged("TargetCompName"); }
            }
        }
    }
}

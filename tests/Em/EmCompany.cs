/*
 * Builds a throwaway Em company for tests and opens its year database on a shared environment. The
 * first constructor makes a SQLite folder, environment, licence, user and company record, creates
 * and migrates the year and bridge databases, closes them, then calls open. The second constructor
 * takes an environment and company made elsewhere and goes straight to open. open fills the
 * environment with the reopened database, company, year, warehouse "01", a 24% VAT category and
 * the user's flags. Param, Item and Person insert into Db, so they need open to have run first.
 */
using System;
using EvriRio;
using EvriRio.SubTables;
using Em;

namespace Tests.Em
{
    /// <summary>
    /// A company with its Em year database (and bridge database), created and migrated the way
    /// Management's createCompanyTables does it, then opened the way Em's onStartup does after the
    /// licence check: the user (auto-created admin), openCompanyAndYearDatabase (version check on,
    /// settings and VAT categories loaded, warehouse "01" without the ManyWarehouses licence, the
    /// user's flags and default year).
    /// </summary>
    public sealed class EmCompany : IDisposable
    {
        public readonly SqliteFolder Folder;
        public readonly EmEnvironment Environment;
        public readonly Company Company;
        /// <summary>
        /// Not readonly because open assigns it; the same object is stored as
        /// Environment.EmDatabase.
        /// </summary>
        public EmDatabase Db;

        public EmCompany(int year = 2024)
        {
            Folder = new SqliteFolder();
            Environment = (EmEnvironment)Folder.Prepare(new EmEnvironment());
            Environment.License = new global::EvriRio.License.QuarofenLicense();
            Environment.User = QuarofenUi.UserSelection(Environment.RootTables, null, UserRight.Em, false);
            Company = (Company)Environment.RootTables.Sysdata.Create();
            Company.Id = Environment.RootTables.Sysdata.GetNextCompanyId();
            Company.Name = "Εμπορική Α.Ε.";
            Company.Insert();

            // Each database gets its own copy of the environment and is closed again, so the
            // shared Environment never points at it; open reopens only the year database.
            foreach (DatabaseWithTables created in new DatabaseWithTables[] {
                new EmDatabase(new EmEnvironment(Environment), Company.Id, new Year(year)),
                new BridgeDatabase(new EmEnvironment(Environment), Company.Id, new Year(year)) })
            {
                created.CreateDatabase();
                created.OpenDatabase(true);
                created.MigrateScheme(null);
                created.CloseDatabase();
            }

            open(new Year(year));
        }

        /// <summary>A company that Management created (on either connection), opened the same way.</summary>
        public EmCompany(EmEnvironment environment, Company company, Year year)
        {
            // This path leaves Folder null, hence the null-conditional call in Dispose.
            Environment = environment;
            Company = company;
            open(year);
        }

        void open(Year year)
        {
            Db = new EmDatabase(Environment, Company.Id, year);
            Db.OpenDatabase(false);
            Environment.EmDatabase = Db;
            Environment.Company = Company;
            Environment.Year = Db.Year;
            Environment.SetStorage("01", "Κεντρικός");
            // The category is inserted before ReloadVatCategories so the reload sees it; code "1"
            // at "24" is the rate that a line's TAXCODE "1" gets.
            Param(Db.Artabl.FpaCategories, "1", "ΦΠΑ 24%", "24");
            Db.ReloadVatCategories();
            // When no user-company record exists, a new one is created but not inserted, and its
            // Flags are loaded as created.
            var ucr = Environment.RootTables.UserCmps.LoadRec(Environment.User.UserName, Company.Id)
                      ?? (UserCmpRec)Environment.RootTables.UserCmps.Create();
            Environment.Flags.LoadFromString(ucr.Flags);
            Environment.User.LastCompany = Company.Id;
            Environment.User.Update();
            Environment.RootTables.UserCmps.SetUserDefaultYear(Environment.User.UserName, Company.Id, QuarofenProgram.Em, Db.Year);
        }

        /// <summary>A parameter (artabl) record, as ListEditingForm saves it; pars are PA_PAR01...</summary>
        public ArtablRec Param(SubTable subTable, string code, string description, params string[] pars)
        {
            var rec = (ArtablRec)subTable.Create();
            rec.PinCode = subTable.Code;
            rec.PaCode = code;
            rec.PaDescr = description;
            // Nulls are skipped and slots start at 1, so five nulls followed by three strings fill
            // only slots 6 to 8.
            for (int i = 0; i < pars.Length; i++) if (pars[i] != null) rec.PaParSet(i + 1, pars[i]);
            rec.Insert();
            return rec;
        }

        public ItemRec Item(string code, string description, decimal price = 0m)
        {
            var item = (ItemRec)Db.Items.Create();
            item.Item = code;
            item.Descrip = description;
            item.Price = price;
            item.Insert();
            return item;
        }

        public PersonRec Person(bool isCustomer, string code, string name)
        {
            // The cast to Table gives the conditional operator one type for both tables.
            var person = (PersonRec)(isCustomer ? (Table)Db.Customers : Db.Vendors).Create();
            person.PersonCode = code;
            person.Company = name;
            person.Insert();
            return person;
        }

        public void Dispose()
        {
            // The year database closes first, then the root tables, and the folder goes last.
            Db.CloseDatabase();
            Environment.RootTables.CloseDatabase();
            Folder?.Dispose();
        }
    }
}

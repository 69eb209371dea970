/*
 * Represents the data store for one company and year. The constructor names the store from the
 * company id, the year and a fixed suffix, and registers its one settings table. After the
 * database opens with a matching scheme, the first settings row is cached in CompanySettings. The
 * company record is fetched lazily from the root system data on first use. Before a scheme
 * migration, three obsolete tables are dropped.
 */
using System.ComponentModel;
using System.Windows.Forms;
using EvriRio;

namespace Kepyo
{
    /// <summary>
    /// Βάση δεδομένων ΚΕΠΥΟ (προσδιορίζεται με βάση κωδικό εταιρίας και έτος).
    /// </summary>
    public class KepyoDatabase : DatabaseWithTables
    {

        private string companyId;
        private Company company;
        private Year year;
        private SettingsRec companySettings;

        protected SettingsTable settings;


        public KepyoDatabase(QuarofenEnvironment environment, string companyId, Year year)
            : base(environment)
        {
            caption = "Δεδομένα ΚΕΠΥΟ, εταιρία " + companyId + ", έτος " + year.ToString();

            this.companyId = companyId;
            this.year = year;

            dbName = new EvriRio.DAL.DatabaseName(companyId, year, "kepyo");

            // staticSchemeVersion is initialised before any instance is built, so every instance
            // gets 4 here.
            schemeVersion = staticSchemeVersion;

            initTables();
        }


        /// <summary>
        /// Η τρέχουσα έκδοση σχήματος της βάσης.
        /// </summary>
        public static int StaticSchemeVersion
        {
            get { return staticSchemeVersion; }
        }



        public Company Company
        {
            get
            {
                // A null result from LoadCompany is not cached, so each later read retries the
                // lookup.
                if (company == null)
                {
                    company = environment.RootTables.Sysdata.LoadCompany(companyId);
                }
                return company;
            }

        }


        public Year Year
        {
            get { return year; }
        }


        public SettingsRec CompanySettings
        {
            get { return companySettings; }
        }


        private void initTables()
        {
            settings = new SettingsTable(this);
            tables.Add(settings);
        }


        public SettingsTable Settings
        {
            get { return settings; }
        }


        protected override void afterOpenDatabase(bool allowDifferentVersion)
        {
            base.afterOpenDatabase(allowDifferentVersion);

            // With a mismatched scheme the settings table may not fit its declared fields, so
            // CompanySettings keeps its previous value, which is null after a first open.
            if (IsCorrectScheme == false)
            {
                return;
            }
            ReloadCompanySettings();
        }

        /// <summary>
        /// Διαγραφή πινάκων cashRegisters, cashRegTotals και periodicTotals που
        /// δεν χρειάζονται πλέον.
        /// </summary>
        protected override void beforeSchemeMigration(int existingVersion, int targetVersion, BackgroundWorker worker,
                                                      int progressPercent)
        {
            base.beforeSchemeMigration(existingVersion, targetVersion, worker, progressPercent);
            // IF EXISTS keeps these statements from failing when the tables are already gone. The
            // drops run on every migration, whatever the two versions are.
            Driver.ExecuteNonQuery("DROP TABLE IF EXISTS cashRegisters");
            Driver.ExecuteNonQuery("DROP TABLE IF EXISTS cashRegTotals");
            Driver.ExecuteNonQuery("DROP TABLE IF EXISTS periodicTotals");
        }

        public void ReloadCompanySettings()
        {
            // Returns a fresh, unsaved record when the table is empty. SettingsTable.Save does not
            // touch this cached value, so call this again to see saved changes.
            companySettings = Settings.LoadOrCreate();
        }

        private static int staticSchemeVersion = 4;

    }
}

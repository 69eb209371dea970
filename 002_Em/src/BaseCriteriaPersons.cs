/*
 * Builds one selection form that serves both customer and vendor reports, switching on
 * isCustomers. The constructor picks the table, key column, salesman column, lookup sub-tables and
 * caption words, then calls initialize. initialize uses those fields to build the sort orders and
 * range criteria. onGetSqlFilter joins every range to its column with AND, using the same key and
 * salesman columns the constructor chose.
 */
using System.Collections.Generic;
using EvriRio;
using EvriRio.Reports.Criteria;

namespace Em
{
    class BaseCriteriaPersons : BaseCriteria
    {
        #region Fields...

        /// <summary>
        /// Set once in the constructor; every later choice between customers and vendors comes from
        /// the fields below.
        /// </summary>
        protected bool isCustomers;
        protected Table personsTable;
        /// <summary>
        /// Caption words chosen in the constructor for the selected kind of person; initialize uses
        /// salesmanGen in an order caption.
        /// </summary>
        protected string personFieldname, personOnom, personsOnom, personGen, personsGen;
        protected string salesmanOnom, salesmanGen, salesmanFieldname;
        /// <summary>
        /// Artabl sub-tables whose SQL filters limit the salesman and group lookups to the right
        /// kind of code.
        /// </summary>
        protected SubTable salesmanSubtable;
        protected SubTable groupSubTable;

        protected LookupRangeCriterio codeCrit;
        protected LookupRangeCriterio nameCrit;
        protected LookupRangeCriterio afmCrit;
        protected LookupRangeCriterio commonCodeCrit;
        protected LookupRangeCriterio salesmanCrit;
        protected LookupRangeCriterio jobCrit;
        protected LookupRangeCriterio dromCrit;
        protected LookupRangeCriterio terrCrit;
        protected LookupRangeCriterio countryCrit;
        protected LookupRangeCriterio featureCrit;
        protected LookupRangeCriterio groupfCrit;

        #endregion

        #region Constructors & initialization...

        public BaseCriteriaPersons(EmDatabase database, bool isCustomers, string caption, string presetsDomain)
            : base(database, caption, presetsDomain)
        {
            // All fields must be assigned before initialize runs, because it reads
            // personFieldname, salesmanGen, salesmanFieldname, salesmanSubtable and groupSubTable.
            this.isCustomers = isCustomers;
            // Casting one branch to Table gives the conditional expression a common type, since
            // Customers and Vendors differ. The same holds for the SubTable casts below.
            personsTable = isCustomers ? ((EmDatabase)Database).Customers : (Table)((EmDatabase)Database).Vendors;
            personFieldname = isCustomers ? "CUSTNO" : "VENDNO";
            personOnom = isCustomers ? "Πελάτης" : "Προμηθευτής";
            personsOnom = isCustomers ? "Πελάτες" : "Προμηθευτές";
            personGen = isCustomers ? "Πελάτη" : "Προμηθευτή";
            personsGen = isCustomers ? "Πελατών" : "Προμηθευτών";
            salesmanOnom = isCustomers ? "Πωλητής" : "Αντιπρόσωπος";
            salesmanGen = isCustomers ? "Πωλητή" : "Αντιπρόσωπο";
            // For example, vendors use VENDNO as the key and ANTIPR as the salesman column, with
            // Antiprosopoi as the lookup sub-table.
            salesmanFieldname = isCustomers ? "SALESMN" : "ANTIPR";
            salesmanSubtable = isCustomers ? database.Artabl.Salesmen : (SubTable)database.Artabl.Antiprosopoi;
            groupSubTable = isCustomers ? database.Artabl.CustomerGroups : (SubTable)database.Artabl.VendorGroups;
            initialize();
        }
        private void initialize()
        {
            Orders.Add(new Order("Κωδικό", personFieldname));
            Orders.Add(new Order("Επωνυμία", "COMPANY, " + personFieldname));
            Orders.Add(new Order("ΑΦΜ", "AFM, " + personFieldname));
            Orders.Add(new Order("Κωδικό ομαδοποίησης", "COMMON_CODE, " + personFieldname));
            // Sorts by salesman and then city, e.g. "SALESMN, CITY" for customers. Unlike the
            // other orders, it does not end with the key column.
            Orders.Add(new Order(salesmanGen + " & πόλη", salesmanFieldname + ", CITY"));
            Orders.Add(new Order("Επάγγελμα", "JOB, " + personFieldname));
            Orders.Add(new Order("Δρομολόγιο", "DROM, " + personFieldname));
            // Orders by COUNTRY, CITY and ADDRESS1, then by the key column to break ties.
            Orders.Add(new Order("Περιοχή", "COUNTRY, CITY, ADDRESS1, " + personFieldname));
            Orders.Add(new Order("Χαρακτηρισμό", "FEATURE, " + personFieldname));
            Orders.Add(new Order("Ομάδα", "GROUPCODE, " + personFieldname));
            
            // The code lookup shows COMPANY beside the key. Name and AFM search their own columns
            // directly in the same table.
            codeCrit = new LookupRangeCriterio("Κωδικός", "Code", personsTable, personFieldname, 10, "COMPANY", 20);
            nameCrit = new LookupRangeCriterio("Επωνυμία", "Name", personsTable, "COMPANY", 20);
            afmCrit = new LookupRangeCriterio("ΑΦΜ", "Afm", personsTable, "AFM", 20);
            commonCodeCrit = new LookupRangeCriterio("Κωδ. Ομαδοποίησης", "CommonCode", personsTable, "COMMON_CODE", 10, lookupFilter: "COMMON_CODE <> ''");
            // The salesman and group ranges use the sub-tables chosen in the constructor. Job,
            // route, territory, country and feature use the same Artabl sub-tables for both kinds.
            salesmanCrit = new LookupRangeCriterio(salesmanOnom, "SalesMan", ((EmDatabase)Database).Artabl, "PA_CODE", 4, "PA_DESCR", 20, salesmanSubtable.GetSqlFilter());
            jobCrit = new LookupRangeCriterio("Επάγγελμα", "Job", ((EmDatabase)Database).Artabl, "PA_CODE", 4, "PA_DESCR", 20, ((EmDatabase)Database).Artabl.Jobs.GetSqlFilter());
            dromCrit = new LookupRangeCriterio("Δρομολόγιο", "Drom", ((EmDatabase)Database).Artabl, "PA_CODE", 4, "PA_DESCR", 20, ((EmDatabase)Database).Artabl.Dromologia.GetSqlFilter());
            terrCrit = new LookupRangeCriterio("Περιοχή", "Terr", ((EmDatabase)Database).Artabl, "PA_CODE", 4, "PA_DESCR", 20, ((EmDatabase)Database).Artabl.Territories.GetSqlFilter());
            countryCrit = new LookupRangeCriterio("Χώρα", "Country", ((EmDatabase)Database).Artabl, "PA_CODE", 4, "PA_DESCR", 20, ((EmDatabase)Database).Artabl.Countries.GetSqlFilter());
            featureCrit = new LookupRangeCriterio("Χαρακτηρισμός", "Feature", ((EmDatabase)Database).Artabl, "PA_CODE", 4, "PA_DESCR", 20, ((EmDatabase)Database).Artabl.Features.GetSqlFilter());
            groupfCrit = new LookupRangeCriterio("Ομάδα", "Group", ((EmDatabase)Database).Artabl, "PA_CODE", 4, "PA_DESCR", 20, groupSubTable.GetSqlFilter());

            // The order selector comes first, then a gap, then the ranges in the order they appear
            // on the form.
            Criteria.Add(new OrderCriterio("Ταξινόμηση με", Orders));
            Criteria.Add(new GapCriterio());
            Criteria.Add(codeCrit);
            Criteria.Add(nameCrit);
            Criteria.Add(afmCrit);
            Criteria.Add(commonCodeCrit);
            Criteria.Add(salesmanCrit);
            Criteria.Add(jobCrit);
            Criteria.Add(dromCrit);
            Criteria.Add(terrCrit);
            Criteria.Add(countryCrit);
            Criteria.Add(featureCrit);
            Criteria.Add(groupfCrit);
        }
        #endregion

        #region Public stuff...

        protected override string onGetSqlFilter()
        {
            // Each range is tested against its column. The key and salesman columns vary, e.g.
            // CUSTNO and SALESMN for customers. The group range is tested against GROUPCODE, and
            // the territory range against TERR.
            return SqlSyntax.And(new List<string>()
                            {
                            codeCrit.GetSqlFilter(Database.Driver, this, personFieldname),
                            nameCrit.GetSqlFilter(Database.Driver, this, "COMPANY"),
                            afmCrit.GetSqlFilter(Database.Driver, this, "AFM"),
                            commonCodeCrit.GetSqlFilter(Database.Driver, this, "COMMON_CODE"),
                            salesmanCrit.GetSqlFilter(Database.Driver, this, salesmanFieldname),
                            jobCrit.GetSqlFilter(Database.Driver, this, "JOB"),
                            dromCrit.GetSqlFilter(Database.Driver, this, "DROM"),
                            terrCrit.GetSqlFilter(Database.Driver, this, "TERR"),
                            countryCrit.GetSqlFilter(Database.Driver, this, "COUNTRY"),
                            featureCrit.GetSqlFilter(Database.Driver, this, "FEATURE"),
                            groupfCrit.GetSqlFilter(Database.Driver, this, "GROUPCODE")
                            }
                            );
        }
        #endregion
    };
}

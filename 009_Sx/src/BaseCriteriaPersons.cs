/*
 * Builds the report criteria shared by customer and vendor listings. The constructor uses
 * isCustomers to pick the person table, its key column and the Greek captions, then calls
 * initialize. initialize registers four sort orders with a selector for them, a gap and four
 * lookup range criteria. onGetSqlFilter later joins the four range filters with SqlSyntax.And,
 * giving each criterion the column it filters on.
 */
using System.Collections.Generic;

namespace Sx
{
    using EvriRio;
    using EvriRio.Reports.Criteria;

    class BaseCriteriaPersons : BaseCriteria
    {
        protected bool isCustomers;
        protected Table personsTable;
        protected string personFieldname;
        protected string personOnom;
        protected string personsOnom;
        protected string personGen;
        protected string personsGen;

        protected LookupRangeCriterio codeCrit;
        protected LookupRangeCriterio nameCrit;
        protected LookupRangeCriterio afmCrit;
        protected LookupRangeCriterio jobCrit;

        public BaseCriteriaPersons(SxDatabase database,
            bool isCustomers, string caption, string presetsDomain):
            base(database, caption, presetsDomain)
        {
            this.isCustomers = isCustomers;
            // The cast gives both branches of the conditional the common type Table, which C#
            // needs to type the expression.
            personsTable = isCustomers ? database.Customers : (Table) database.Vendors;
            personFieldname = isCustomers ? "CUSTNO" : "VENDNO";
            // Singular and plural captions in two grammatical forms, chosen by isCustomers like
            // the table and key column.
            personOnom = isCustomers ? "Πελάτης" : "Προμηθευτής";
            personsOnom = isCustomers ? "Πελάτες" : "Προμηθευτές";
            personGen = isCustomers ? "Πελάτη" : "Προμηθευτή";
            personsGen = isCustomers ? "Πελατών" : "Προμηθευτών";

            // initialize must run after the fields above are set, because it reads personsTable
            // and personFieldname to build the orders and criteria.
            initialize();
        }


        void initialize()
        {
            SxDatabase database = (SxDatabase)Database;

            Orders.Add(new Order("Κωδικό", personFieldname));
            // Each order after the first appends the key column as a tie-breaker. For customers
            // this gives "COMPANY, CUSTNO", so rows with equal names still sort in a fixed order.
            Orders.Add(new Order("Επωνυμία", "COMPANY, " + personFieldname));
            Orders.Add(new Order("ΑΦΜ", "AFM, " + personFieldname));
            Orders.Add(new Order("Επάγγελμα", "JOB, " + personFieldname));


            codeCrit = new LookupRangeCriterio("Κωδικός", "Code",
                personsTable, personFieldname, 10,
                "COMPANY", 20);

            nameCrit = new LookupRangeCriterio("Επωνυμία", "Name",
                personsTable, "COMPANY", 20);

            afmCrit = new LookupRangeCriterio("ΑΦΜ", "Afm",
                personsTable, "AFM", 20);

            // Job codes are looked up in Sxtabl rather than the person table, limited to the rows
            // matched by the Jobs sub-table filter.
            jobCrit = new LookupRangeCriterio("Επάγγελμα", "Job",
                database.Sxtabl, "PA_CODE", 4,
                "PA_DESCR", 20, database.Sxtabl.Jobs.GetSqlFilter());


            Criteria.Add(new OrderCriterio("Ταξινόμηση με", Orders));
            Criteria.Add(new GapCriterio());
            Criteria.Add(codeCrit);
            Criteria.Add(nameCrit);
            Criteria.Add(afmCrit);
            Criteria.Add(jobCrit);
        }

        override protected string onGetSqlFilter()
        {
            // The column passed for each criterion is the one its range applies to. The job range
            // is checked against the person table's JOB column, although its lookup reads PA_CODE
            // from Sxtabl.
            return SqlSyntax.And(new List<string> {
                codeCrit.GetSqlFilter(Database.Driver, this, personFieldname),
                nameCrit.GetSqlFilter(Database.Driver, this, "COMPANY"),
                afmCrit.GetSqlFilter(Database.Driver, this, "AFM"),
                jobCrit.GetSqlFilter(Database.Driver, this, "JOB")
                });
        }
    }
}

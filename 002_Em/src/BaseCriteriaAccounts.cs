/*
 * Builds the account report criteria. It registers four sort orders and creates four lookup range
 * criteria, over account code, name, grouping code and bank. These go into the criteria list after
 * an order selector and a gap. onGetSqlFilter then asks each range criterion for its filter
 * against the matching account column and joins the four with SqlSyntax.And.
 */
using System.Collections.Generic;

using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;


namespace Em {
    public class BaseCriteriaAccounts : BaseCriteria {

        /// <summary>
        /// Kept as fields so onGetSqlFilter can use the same instances that initialize adds to
        /// Criteria; the constructor sets them by calling initialize.
        /// </summary>
        protected LookupRangeCriterio codeCrit;
        protected LookupRangeCriterio nameCrit;
        protected LookupRangeCriterio commonCodeCrit;
        protected LookupRangeCriterio bankCrit;

        public BaseCriteriaAccounts(EmDatabase database, string caption, string presetsDomain) : base(database, caption, presetsDomain) {
            initialize();
        }

        private void initialize() {
            Orders.Add(new Order("Κωδικό", "ACNTNO"));
            Orders.Add(new Order("Επωνυμία", "COMPANY, ACNTNO"));
            Orders.Add(new Order("Κωδικό ομαδοποίησης", "COMMON_CODE, ACNTNO"));
            Orders.Add(new Order("Τράπεζα", "BANKCODE, ACNTNO"));

            // The cast to EmDatabase gives access to Accounts and Artabl; the constructor only
            // accepts an EmDatabase, so the cast matches what was passed to the base.
            var database = (EmDatabase)Database;

            codeCrit = new LookupRangeCriterio("Κωδικός", "Code", database.Accounts, "ACNTNO", 10, "COMPANY", 30, null, true);
            nameCrit = new LookupRangeCriterio("Επωνυμία", "Name", database.Accounts, "COMPANY", 20, null, 0, null, true); 
            // The grouping code lookup only offers rows whose COMMON_CODE is not empty.
            commonCodeCrit = new LookupRangeCriterio("Κωδ. Ομαδοποίησης", "CommonCode", database.Accounts, "COMMON_CODE", 10, null, 0, "COMMON_CODE <> ''", true);
            // The bank lookup reads PA_CODE from Artabl, restricted by the Banks filter, yet
            // onGetSqlFilter applies the chosen range to the BANKCODE column of the accounts.
            bankCrit = new LookupRangeCriterio("Τράπεζα", "Bank", database.Artabl, "PA_CODE", 4, "PA_DESCR", 20, database.Artabl.Banks.GetSqlFilter(), true);

            Criteria.Add(new OrderCriterio("Ταξινόμηση με",  Orders));
            Criteria.Add(new GapCriterio());
            Criteria.Add(codeCrit);
            Criteria.Add(nameCrit);
            Criteria.Add(commonCodeCrit);
            Criteria.Add(bankCrit);
        }

        protected override string onGetSqlFilter() {
            return SqlSyntax.And(new List<string> {
                codeCrit.GetSqlFilter(Database.Driver, this, "ACNTNO"),
                nameCrit.GetSqlFilter(Database.Driver, this, "COMPANY"),
                commonCodeCrit.GetSqlFilter(Database.Driver, this, "COMMON_CODE"),
                bankCrit.GetSqlFilter(Database.Driver, this, "BANKCODE")
            });
        }
    }
}

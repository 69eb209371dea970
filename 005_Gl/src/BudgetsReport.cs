/*
 * Lists accounts with their budget, their current balance, the gap between the two, and the
 * balance as a percentage of the budget. CreateCriteria builds the nested Criteria, and Prepare
 * must then receive that same type and normalizes its mask. onRun loads the matching account keys
 * in the chosen order and prints one row per account through printMainRec. The SQL filter covers
 * the account, description, category and degree ranges, while the mask is checked in memory for
 * each loaded record. A separator line is drawn whenever the degree changes between consecutive
 * printed rows.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports.Criteria;

namespace Gl
{
    internal class BudgetsReport : GlReportBase
    {
        /// <summary>
        /// Set by Prepare and read by onRun, so Prepare has to run before the report runs.
        /// </summary>
        private Criteria criteria;
        /// <summary>
        /// Degree of the last printed row; while it is empty no row has been printed yet, so no
        /// separator is drawn before the first row.
        /// </summary>
        private string lastDegree = string.Empty;

        public BudgetsReport(GlDatabase database)
            : base(database)
        {
            this.Caption = "Προϋπολογισμοί";
        }

        public override BaseCriteria CreateCriteria()
        {
            return new Criteria(this.database, this.Caption);
        }

        public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
        {
            if (criteria is Criteria == false)
            {
                throw new ArgumentException("Criteria is wrong type");
            }
            this.criteria = (Criteria)criteria;
            // Parsing and reformatting turns the typed mask into the standard form that MaskPasses
            // later compares against each account code.
            this.criteria.Mask = GlLogic.FormatAccountMask(GlLogic.ParseAccountMask(this.criteria.Mask));
            return true;
        }

        protected override void onHeaderNeeded(IReportPaginator paginator)
        {
            this.standardPageHeader(paginator);

            // The widths 15 and 35, then four times 15, match the cells printMainRec adds for each
            // row, so values line up under these captions.
            paginator.AddString("Κωδικός", 15, HorizontalAlignment.Left);
            paginator.AddString("Περιγραφή", 35, HorizontalAlignment.Left);
            paginator.AddString("Προϋπολογισμός", 15, HorizontalAlignment.Right);
            paginator.AddString("Υπόλοιπο", 15, HorizontalAlignment.Right);
            paginator.AddString("Διαφορά", 15, HorizontalAlignment.Right);
            paginator.AddString("Ποσοστό", 15, HorizontalAlignment.Right);
            paginator.LineFinished(null);
            paginator.SeparatorLine(false);
        }

        protected override void onRun(IReportPaginator paginator)
        {
            // Only the range criteria reach the SQL; the mask is not part of the filter and is
            // applied to each record below.
            List<PrimaryKey> list = this.database.Accounts.LoadIdentities(this.criteria.GetSqlFilter(), this.criteria.GetSqlOrder());

            for (int i = 0; i < list.Count; ++i)
            {
                if (paginator.Canceled)
                    return;
                // Share of keys processed so far, e.g. key 50 of 200 reports 25.
                paginator.NotifyProgress(i * 100 / list.Count);
                AccountRec rec = (AccountRec)this.database.Accounts.LoadRec(list[i]);

                // A key whose record cannot be loaded is skipped rather than ending the report.
                if (rec != null)
                {
                    if (GlLogic.MaskPasses(this.criteria.Mask, rec.Account))
                    {
                        printMainRec(paginator, rec);
                    }
                }
            }

            paginator.ReportFinished();
        }

        private void printMainRec(IReportPaginator paginator, AccountRec rec)
        {
            // Compares the degree with the previous printed row's, e.g. degrees 1, 1, 2 print a
            // separator only before the third row.
            if (this.lastDegree != rec.Degree)
            {
                if (this.lastDegree.Length > 0)
                    paginator.SeparatorLine(false);
                this.lastDegree = rec.Degree;
            }

            // apoxre and apospi each add the record's opening amount to its current-year figure;
            // their difference is the balance.
            decimal apoxre = rec.ApogXre + rec.CreditGetYear(false);
            decimal apospi = rec.ApogPis + rec.DebitGetYear(false);
            decimal poshypol = rec.ProGetYear(false);
            decimal ypol = apoxre - apospi;
            // diaf is budget minus balance, e.g. a budget of 2000 and a balance of 1500 give 500,
            // and percent = 100 * 1500 / 2000 = 75.
            decimal diaf = poshypol - ypol;
            // decimal.MinValue marks a zero budget, where the division would throw; the row then
            // gets an empty cell instead of a percentage.
            decimal percent = poshypol == 0m ? decimal.MinValue : (new decimal(100)) * ypol / poshypol;

            paginator.AddString(rec.Account, 15, HorizontalAlignment.Left);
            paginator.AddString(rec.Description, 35, HorizontalAlignment.Left);
            paginator.AddDecimal(poshypol, 15, 2);
            paginator.AddDecimal(ypol, 15, 2);
            paginator.AddDecimal(diaf, 15, 2);
            if (percent == decimal.MinValue)
                paginator.AddEmptyCell(15);
            else
                paginator.AddDecimal(percent, 15, 2);
            paginator.LineFinished(rec);
        }

        #region Criteria

        public class Criteria : BaseCriteria
        {
            private LookupRangeCriterio acntCrit;
            private LookupRangeCriterio descrCrit;
            private StringCriterio maskCrit;
            private LookupRangeCriterio categoryCrit;
            private IntegerRangeCriterio degreeCrit;

            public Criteria(GlDatabase database, string caption)
                : base(database, caption, "budgetsReport")
            {
                // The description and category orders add GLACNT as a second key, so accounts with
                // equal values still come out in code order.
                this.Orders.Add(new EvriRio.Reports.Criteria.Order("Κωδικό", "GLACNT"));
                this.Orders.Add(new EvriRio.Reports.Criteria.Order("Περιγραφή", "GLDESC, GLACNT"));
                this.Orders.Add(new EvriRio.Reports.Criteria.Order("Κατηγορία", "GLCATAG, GLACNT"));

                acntCrit = new EvriRio.Reports.Criteria.LookupRangeCriterio(
                    "Λογαριασμός",
                    "Account",
                    database.Accounts,
                    "GLACNT",
                    15,
                    "GLDESC",
                    30,
                    null,
                    true);
                descrCrit = new EvriRio.Reports.Criteria.LookupRangeCriterio(
                    "Περιγραφή",
                    "Description",
                    database.Accounts,
                    "GLDESC",
                    30,
                    null,
                    0,
                    null,
                    true);
                categoryCrit = new EvriRio.Reports.Criteria.LookupRangeCriterio(
                    "Κατηγορία",
                    "Category",
                    database.Gltabl,
                    "PA_CODE",
                    4,
                    "PA_DESCR",
                    30,
                    database.Gltabl.AccountCategories.GetSqlFilter(),
                    true);
                // Starts from GlLogic's default mask; Prepare normalizes whatever value ends up
                // here.
                maskCrit = new StringCriterio(
                    "Μάσκα",
                    "Mask",
                    15,
                    GlLogic.GetDefaultMask());
                degreeCrit = new IntegerRangeCriterio("Βαθμός", "Degree", 3, 1, GlLogic.GetHighestDegree());

                this.criteria.Add(new OrderCriterio("Ταξινόμηση", this.Orders));
                this.criteria.Add(new GapCriterio());
                this.criteria.Add(acntCrit);
                this.criteria.Add(descrCrit);
                this.criteria.Add(categoryCrit);
                this.criteria.Add(maskCrit);
                this.criteria.Add(degreeCrit);
                this.criteria.Add(new GapCriterio());
            }

            /// <summary>
            /// The setter lets Prepare write the normalized mask back under the same "Mask" key
            /// that the mask criterion uses.
            /// </summary>
            public string Mask
            {
                get { return Cv.ToString(this["Mask"]); }
                set { this["Mask"] = value; }
            }

            /// <summary>
            /// FromDegree and ToDegree read the "DegreeFrom" and "DegreeTo" keys rather than the
            /// "Degree" name given to the range criterion.
            /// </summary>
            public int FromDegree
            {
                get { return Cv.ToInteger(this["DegreeFrom"]); }
            }

            public int ToDegree
            {
                get { return Cv.ToInteger(this["DegreeTo"]); }
            }

            /// <summary>
            /// Joins the four range filters with AND on their table columns; the mask criterion is
            /// left out because onRun matches the mask in code.
            /// </summary>
            protected override string onGetSqlFilter()
            {
                return SqlSyntax.And(new List<string>(new string[] {
                    this.acntCrit.GetSqlFilter(this.Database.Driver, this, "GLACNT"),
                    this.descrCrit.GetSqlFilter(this.Database.Driver, this, "GLDESC"),
                    this.categoryCrit.GetSqlFilter(this.Database.Driver, this, "GLCATAG"),
                    this.degreeCrit.GetSqlFilter(this.Database.Driver, this, "GLDEGR"),
                }));
            }
        }

        #endregion Criteria
    }
}

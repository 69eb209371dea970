/*
 * Builds a one-day branch journal report by running four existing journal reports (sales,
 * purchases, incomes, payments) one after another on a single paginator and then printing a cash
 * summary. The nested Criteria collects one journal code per report, the date and the opening
 * cash. Prepare must run before onRun: it creates and prepares the four sub-reports from those
 * values and stops at the first one that fails. onRun prints them in the same order, then
 * printOutro combines the entered cash with the incomes and payments totals read back from the
 * prepared sub-reports.
 */
using System;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;
using System.Windows.Forms;
using EvriRio.SubTables;
using EvriRio.SubTables.Pars;

namespace Em
{
    class JournalYpokatast : EmReportBase
    {
        /// <summary>
        /// Set only by Prepare and read by onRun and printOutro, so running the report without a
        /// successful Prepare leaves these null.
        /// </summary>
        JournalSalesPurchases salesJournal;
        JournalSalesPurchases purchasesJournal;
        JournalIncomesPayments incomesJournal;
        JournalIncomesPayments paymentsJournal;
        /// <summary>
        /// Keeps the validated criteria from Prepare, since printOutro needs the opening cash after
        /// the sub-reports have run.
        /// </summary>
        Criteria criteria;

        /// <summary>
        /// The four journal codes, the date and the opening cash that every sub-report and the
        /// summary share.
        /// </summary>
        public class Criteria : BaseCriteria
        {
            SingleLookupCriterio salesJournalCrit;
            SingleLookupCriterio purchasesJournalCrit;
            SingleLookupCriterio incomesJournalCrit;
            SingleLookupCriterio paymentsJournalCrit;
            SingleDateCriterio dateCrit;
            DecimalCriterio cashCrit;

            public Criteria(EmDatabase database) : base(database, "Ημερολόγιo Υποκαταστήματος", "journalBranch")
            {
                init();
            }
            /// <summary>
            /// The criteria are added in display order: a subtitle, the four journal lookups, a
            /// gap, then date and cash.
            /// </summary>
            void init()
            {
                ArtablTable artabl = ((EmDatabase)Database).Artabl;

                // Each lookup shows the 4-character code and 30-character description, limited by
                // a filter from the matching group of types, so only sales types can be picked for
                // sales.
                salesJournalCrit = new SingleLookupCriterio("Πωλήσεων", "Sales", artabl,
                    "PA_CODE", 4, "PA_DESCR", 30, artabl.SaleTypes.GetSqlFilter());
                purchasesJournalCrit = new SingleLookupCriterio("Αγορών", "Purchases", artabl,
                    "PA_CODE", 4, "PA_DESCR", 30, artabl.PurchTypes.GetSqlFilter());
                incomesJournalCrit = new SingleLookupCriterio("Εισπράξεων", "Incomes", artabl,
                    "PA_CODE", 4, "PA_DESCR", 30, artabl.IncomeTypes.GetSqlFilter());
                paymentsJournalCrit = new SingleLookupCriterio("Πληρωμών", "Payments", artabl,
                    "PA_CODE", 4, "PA_DESCR", 30, artabl.PaymentTypes.GetSqlFilter());

                dateCrit = new SingleDateCriterio("Ημερομηνία", "Date", DateTime.Today);
                // The opening cash defaults to zero and takes at most 12 digits with 2 decimals,
                // so with no entry the new balance is just incomes minus payments.
                cashCrit = new DecimalCriterio("Υπόλοιπο ταμείου", "Cash", 12, 2, decimal.Zero);

                criteria.Add(new SubtitleCriterio("Ημερολόγια"));
                criteria.Add(salesJournalCrit);
                criteria.Add(purchasesJournalCrit);
                criteria.Add(incomesJournalCrit);
                criteria.Add(paymentsJournalCrit);
                criteria.Add(new GapCriterio());
                criteria.Add(dateCrit);
                criteria.Add(cashCrit);
            }
            /// <summary>
            /// The names passed to this indexer must match the variable names given to the criteria
            /// in init, such as "Sales" for the sales lookup.
            /// </summary>
            public string SalesJournalCode { get { return Cv.ToString(this["Sales"]); } set { setField("Sales", value); } }
            public string PurchasesJournalCode { get { return Cv.ToString(this["Purchases"]); } set { setField("Purchases", value); } }
            public string IncomesJournalCode { get { return Cv.ToString(this["Incomes"]); } set { setField("Incomes", value); } }
            public string PaymentsJournalCode { get { return Cv.ToString(this["Payments"]); } set { setField("Payments", value); } }
            public DateTime Date { get { return Cv.ToDateTime(this[dateCrit.VariableName]); } set { setField(dateCrit.VariableName, value); } }
            /// <summary>
            /// Read-only, because the value only comes from what the user enters in the form.
            /// </summary>
            public decimal Cash { get { return Cv.ToDecimal(this["Cash"]); } }


            protected override bool onValidate(Form ownerForm)
            {
                // All four codes are required, because Prepare builds all four sub-reports and
                // gives each one of these codes.
                if (SalesJournalCode.Length == 0 || PurchasesJournalCode.Length == 0 || IncomesJournalCode.Length == 0 || PaymentsJournalCode.Length == 0)
                {
                    Quest.Inform("Πρέπει να επιλέξετε ημερολόγια", ownerForm);
                    return false;
                }

                return base.onValidate(ownerForm);
            }
        }

        public JournalYpokatast(EmDatabase database) : base(database)
        {
            Caption = "Ημερολόγιο Υποκαταστήματος";
        }
        public override BaseCriteria CreateCriteria()
        {
            return new Criteria(database);
        }
        /// <summary>
        /// Throws on a criteria object of another type, then returns false as soon as any
        /// sub-report's Prepare returns false, leaving the later sub-reports unbuilt.
        /// </summary>
        public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
        {
            if (!(criteria is Criteria))
            {
                throw new ArgumentException("Criteria is wrong type");
            }

            this.criteria = (Criteria)criteria;

            // The boolean picks the variant, true for sales and false for purchases; the same
            // pattern picks incomes or payments below.
            salesJournal = new JournalSalesPurchases(true, database);
            JournalSalesPurchases.Criteria salesCriteria = (JournalSalesPurchases.Criteria)salesJournal.CreateCriteria();
            // Each sub-report gets its own journal code but the same date, so all four sections
            // cover the same day.
            salesCriteria.SetYpokatastimaParams(this.criteria.SalesJournalCode, this.criteria.Date);
            if (!salesJournal.Prepare(salesCriteria, output, ownerForm))
            {
                return false;
            }

            purchasesJournal = new JournalSalesPurchases(false, database);
            JournalSalesPurchases.Criteria purchasesCriteria = (JournalSalesPurchases.Criteria)purchasesJournal.CreateCriteria();
            purchasesCriteria.SetYpokatastimaParams(this.criteria.PurchasesJournalCode, this.criteria.Date);
            if (!purchasesJournal.Prepare(purchasesCriteria, output, ownerForm))
            {
                return false;
            }

            incomesJournal = new JournalIncomesPayments(true, database);
            JournalIncomesPayments.Criteria incomesCriteria = (JournalIncomesPayments.Criteria)incomesJournal.CreateCriteria();
            incomesCriteria.SetYpokatastimaParams(this.criteria.IncomesJournalCode, this.criteria.Date);
            if (!incomesJournal.Prepare(incomesCriteria, output, ownerForm))
            {
                return false;
            }

            paymentsJournal = new JournalIncomesPayments(false, database);
            JournalIncomesPayments.Criteria paymentsCriteria = (JournalIncomesPayments.Criteria)paymentsJournal.CreateCriteria();
            paymentsCriteria.SetYpokatastimaParams(this.criteria.PaymentsJournalCode, this.criteria.Date);
            if (!paymentsJournal.Prepare(paymentsCriteria, output, ownerForm))
            {
                return false;
            }

            // The caption gets the date only after all four sub-reports are prepared.
            Caption = "Ημερολόγιο Υποκαταστήματος " + Cv.ToString(this.criteria.Date);

            return true;
        }
        protected override void onHeaderNeeded(IReportPaginator paginator)
        {
            standardPageHeader(paginator);
            paginator.SeparatorLine(false);
        }
        protected override void onRun(IReportPaginator paginator)
        {
            // Sections print in a fixed order; the outro must come last because it reads totals
            // from the incomes and payments sub-reports.
            printReport(paginator, "Πωλήσεις", salesJournal);
            printReport(paginator, "Αγορές", purchasesJournal);
            printReport(paginator, "Εισπράξεις", incomesJournal);
            printReport(paginator, "Πληρωμές", paymentsJournal);
            printOutro(paginator);

            paginator.ReportFinished();
        }
        /// <summary>
        /// Writes the caption as the middle part of a justified line, a separator and an empty
        /// line, then lets the sub-report write its own lines into the same paginator.
        /// </summary>
        void printReport(IReportPaginator paginator, string caption, ReportBase report)
        {
            paginator.JustifiedLine(string.Empty, caption, string.Empty);
            paginator.SeparatorLine(false);
            paginator.LineFinished(null);
            report.ReportRun(paginator);
        }
        void printOutro(IReportPaginator paginator)
        {
            // Totals come from the prepared sub-reports, so they cover the same journal code and
            // date as the printed sections.
            decimal incomes = incomesJournal.GetYpokatastTotal();
            decimal payments = paymentsJournal.GetYpokatastTotal();

            paginator.LineFinished(null);
            paginator.SeparatorLine(true);
            paginator.AddString("Αρχικό ταμείο", 20, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddDecimal(criteria.Cash, 15, 2);
            paginator.LineFinished(null);

            paginator.AddString("Σύνολο εισπράξεων", 20, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddDecimal(incomes, 15, 2);
            paginator.LineFinished(null);

            paginator.AddString("Σύνολο πληρωμών", 20, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddDecimal(payments, 15, 2);
            paginator.LineFinished(null);

            paginator.AddString("Νέο υπόλοιπο", 20, System.Windows.Forms.HorizontalAlignment.Left);
            // New balance is opening cash plus incomes minus payments; for example 100.00 + 250.00
            // - 80.00 prints 270.00.
            paginator.AddDecimal(criteria.Cash + incomes - payments, 15, 2);
            paginator.LineFinished(null);
            paginator.SeparatorLine(true);
        }
    }
}

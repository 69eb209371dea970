/*
 * Builds the incomes or payments journal report: for one chosen journal it lists each cash
 * document in the filtered range, optionally with its axiogr lines, and ends with totals sections.
 * Prepare caches a sign per document code and sets the caption. onRun then loads the matching
 * records in the chosen order, prints each one and feeds it to the totals groups enabled in the
 * criteria. GetYpokatastTotal exposes the grand total after a run.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports.Criteria;
using Em.Artabl.Records;

namespace Em
{
    internal partial class JournalIncomesPayments : EmReportBase
    {
        private Criteria criteria;
        private bool isIncomes;
        private string personTableName;
        private string personFieldName;
        private string personCaption;
        private string personCaptionGen;
        private SubTable journalSubTable;
        private Table personTable;
        private Table masterTable;
        private Table detailTable;
        private SubTable invCodeSubTable;
        private InvCodeGroup invCodeGroup;
        private DateGroup dateGroup;
        private PersonGroup personGroup;
        private AccountGroup accountGroup;
        private GrandTotalsGroup grandTotalsGroup;

        /// <summary>
        /// Maps each income or payment type code to the int that QuarofenStr.Sign gives for its
        /// PaPar01. Entries are set by indexer, so a repeated Prepare or a repeated code overwrites
        /// instead of throwing. A record whose InvCode is missing here makes the lookups in onRun
        /// throw.
        /// </summary>
        Dictionary<string, int> invCodeSigns = new Dictionary<string,int>();

        public JournalIncomesPayments(bool isIncomes, EmDatabase database) : base(database)
		{
            this.isIncomes = isIncomes;
            Caption = "Ημερολόγια " + (isIncomes ? "Εισπράξεων" : "Πληρωμών");

            personTableName = isIncomes ? "arcust" : "apvend";
            personFieldName = isIncomes ? "CUSTNO" : "VENDNO";
            personCaption = isIncomes ? "Πελάτης" : "Προμηθευτής";
            personCaptionGen = isIncomes ? "Πελάτη" : "Προμηθευτή";

            journalSubTable = isIncomes ? database.Artabl.IncomeJournals : database.Artabl.PaymentJournals;
            personTable = database.GetTable(personTableName);
            masterTable = database.GetTable(isIncomes ? "arcasr" : "apcass");
            detailTable = database.AxiogrLines;
            invCodeSubTable = isIncomes ? database.Artabl.IncomeTypes : database.Artabl.PaymentTypes;
        }

        /// <summary>
        /// The report must be able to throw away all its data (if any) and create
        /// a brand new Criteria object.
        /// </summary>
        public override BaseCriteria CreateCriteria()
        {
            return new Criteria(database, isIncomes);
        }

		/// <summary>
		/// Gets called before Run() and gives a chance to load some stuff into memory
        /// because the database might not be available during Run().
		/// </summary>

        public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
            if (criteria is Criteria) this.criteria = (Criteria)criteria;
            else throw new ArgumentException("Criteria is wrong type");

            // Prepare a code to sign dictionary now, while we can access the database. This is because
            // both Preview and Print will call Run independently, not too close one to the other.
            //
            foreach (ArtablRec rec in this.invCodeSubTable.LoadRecords())
                invCodeSigns[rec.PaCode] = QuarofenStr.Sign(rec.PaPar01);

            // The caption becomes the journal's description plus whichever date bounds differ from
            // DateTime.MinValue, so an open bound is left out of the title.
            Caption = this.journalSubTable.GetDescription(this.criteria.JournalCode);
            if (this.criteria.FromDate != DateTime.MinValue)
                Caption += " από " + Cv.ToString(this.criteria.FromDate);
            if (this.criteria.ToDate != DateTime.MinValue)
                Caption += " εως " + Cv.ToString(this.criteria.ToDate);

			return true;
		}

        /// <summary>
        /// The five text columns of the first line add up to 93, ahead of three 12-wide amounts.
        /// The second line appears only with ShowAxiogrLines and titles the columns that
        /// printDetailLines fills.
        /// </summary>
        protected override void onHeaderNeeded(IReportPaginator paginator)
        {
            base.standardPageHeader(paginator);

            paginator.AddString("Παραστατικό", 15, HorizontalAlignment.Left);
            paginator.AddString("Ημ/νία", 8, HorizontalAlignment.Left);
            paginator.AddString(personCaption, 10, HorizontalAlignment.Left);
            paginator.AddString("Επωνυμία", 30, HorizontalAlignment.Left);
            paginator.AddString("Αιτιολογία", 30, HorizontalAlignment.Left);
            paginator.AddString("Μετρητά", 12, HorizontalAlignment.Right);
            paginator.AddString("Αξιόγραφα", 12, HorizontalAlignment.Right);
            paginator.AddString("Σύνολο", 12, HorizontalAlignment.Right);
            paginator.LineFinished();

            if (criteria.ShowAxiogrLines)
            {
                paginator.AddString("Τύπος", 35, HorizontalAlignment.Left);
                paginator.AddString("Τράπεζα", 25, HorizontalAlignment.Left);
                paginator.AddString("Αριθμός", 20, HorizontalAlignment.Left);
                paginator.AddString("Ποσό", 15, HorizontalAlignment.Right);
                paginator.AddString("Λήξη", 10, HorizontalAlignment.Left);
                paginator.LineFinished();
            }

            paginator.SeparatorLine();
        }

        protected override void onRun(IReportPaginator paginator)
		{
            // New group objects are made on every run, so totals from an earlier Preview do not
            // add into a later Print.
            initTotals();

            // Only identities are loaded here, filtered and ordered by the criteria; each full
            // record is loaded one at a time inside the loop.
            List<PrimaryKey> publicIds = this.masterTable.LoadIdentities(this.criteria.GetSqlFilter(), this.criteria.GetSqlOrder());
            for (int i = 0; i < publicIds.Count; i++)
            {
                // On cancel the run returns at once, skipping the totals and ReportFinished.
                if (paginator.Canceled)
                    return;

                // Gives the percentage done before this record; for example, i = 5 of 20 gives 25.
                // An empty result never enters the loop, so the count is never zero here.
                paginator.NotifyProgress(i * 100 / publicIds.Count);

                IncomePaymentBaseRec rec = (IncomePaymentBaseRec) this.masterTable.LoadRec(publicIds[i]);
                if (rec != null)
                {
                    // ShowTotalsOnly hides the document and axiogr lines, but the record is still
                    // summed below.
                    if (!criteria.ShowTotalsOnly)
                    {
                        printMasterLine(paginator, rec);
                        if (criteria.ShowAxiogrLines)
                            printDetailLines(paginator, rec);
                    }

                    updateTotals(rec);
                }
            }

            printTotals(paginator);
            paginator.ReportFinished();
		}

        private void printMasterLine(IReportPaginator paginator, IncomePaymentBaseRec record)
        {
            // The document code's sign is applied to all three amounts; for example, -1 turns an
            // AxiogrAmount of 30 into -30.00.
            int sign = invCodeSigns[record.InvCode];
            // Each reference is trimmed before they are joined with a space, and the outer Trim
            // drops that space when one is empty, so "ABC" and "" give "ABC".
            string ln2 = (record.Reference.Trim() + " " + record.Reference2.Trim()).Trim();

            paginator.AddString(record.GetFriendlyIdentification(), 15, HorizontalAlignment.Left);
            paginator.AddDate(record.InvDate, 8);
            paginator.AddString(record.PersonCode, 10, HorizontalAlignment.Left);
            paginator.AddString(record.Company, 30, HorizontalAlignment.Left);
            paginator.AddString(ln2, 30, HorizontalAlignment.Left);
            paginator.AddDecimal(sign * record.CashAmount, 12, 2);
            paginator.AddDecimal(sign * record.AxiogrAmount, 12, 2);
            paginator.AddDecimal(sign * record.TotalAmount, 12, 2);
            paginator.LineFinished(record);
        }

        private void printDetailLines(IReportPaginator paginator, IncomePaymentBaseRec record)
        {
            // Lines must be loaded before RelatedModelList can return them; when there are none,
            // nothing is printed, not even the separators.
            record.LoadLines();
            ModelList lines = record.RelatedModelList("Lines");
            if (lines == null || lines.Count == 0)
                return;

            paginator.SeparatorLine();

            foreach (AxiogrLineRec rec in lines)
            {
                paginator.AddString(rec.TypeDescr, 35, HorizontalAlignment.Left);
                paginator.AddString(rec.BankDescr, 25, HorizontalAlignment.Left);
                paginator.AddString(rec.Number, 20, HorizontalAlignment.Left);
                paginator.AddDecimal(rec.Amount, 15, 2);
                paginator.AddDate(rec.Expiration, 10);
                paginator.LineFinished();
            }

            paginator.SeparatorLine();
        }

        /// <summary>
        /// Each per-group total exists only when its flag is set, and updateTotals and printTotals
        /// test the same flags, so the flags must not change between these calls. The grand-totals
        /// group is always made.
        /// </summary>
        private void initTotals()
        {
            if (criteria.TotalsPerDay)
                this.dateGroup = new DateGroup(database, isIncomes);

            if (criteria.TotalsPerCashCode)
                this.invCodeGroup = new InvCodeGroup(database, isIncomes);

            if (criteria.TotalsPerPerson)
                this.personGroup = new PersonGroup(database, isIncomes);

            if (criteria.TotalsPerAccount)
                this.accountGroup = new AccountGroup(database, isIncomes);

            this.grandTotalsGroup = new GrandTotalsGroup(database, isIncomes);
        }

        private void updateTotals(IncomePaymentBaseRec rec)
        {
            // Uses the same sign as printMasterLine, so the totals agree with the signed amounts
            // on the lines.
            int sign = (rec == null) ? 0 : invCodeSigns[rec.InvCode];

            if (criteria.TotalsPerDay)
                this.dateGroup.UpdateTotals(rec, sign);

            if (criteria.TotalsPerPerson)
                this.personGroup.UpdateTotals(rec, sign);

            if (criteria.TotalsPerCashCode)
                this.invCodeGroup.UpdateTotals(rec, sign);

            if (criteria.TotalsPerAccount)
                this.accountGroup.UpdateTotals(rec, sign);

            this.grandTotalsGroup.UpdateTotals(rec, sign);
        }

        /// <summary>
        /// Sections print in a fixed order (day, person, document code, account), each after a
        /// separator, and the grand total always comes last.
        /// </summary>
        private void printTotals (IReportPaginator paginator)
        {
            if (criteria.TotalsPerDay)
            {
                paginator.SeparatorLine();
                this.dateGroup.PrintTotals(paginator);
            }

            if (criteria.TotalsPerPerson)
            {
                paginator.SeparatorLine();
                this.personGroup.PrintTotals(paginator);
            }

            if (criteria.TotalsPerCashCode)
            {
                paginator.SeparatorLine();
                this.invCodeGroup.PrintTotals(paginator);
            }

            if (criteria.TotalsPerAccount)
            {
                paginator.SeparatorLine();
                this.accountGroup.PrintTotals(paginator);
            }

            paginator.SeparatorLine();
            this.grandTotalsGroup.PrintTotals(paginator);
        }

        /// <summary>
        /// Returns the signed cash plus axiogr sum over all records of the last run;
        /// grandTotalsGroup is created only in onRun, so a run must come first. After
        /// SetYpokatastimaParams this is the total for one journal on one day.
        /// </summary>
        public decimal GetYpokatastTotal()
        {
            return grandTotalsGroup.GetGrandTotal();
        }
    }
}

/*
 * Produces the sales or purchase journal report: the documents of one chosen journal between two
 * dates, one line per document, optional item lines beneath each, and optional subtotal blocks.
 * The nested Criteria class gathers the user's choices and turns them into an SQL filter and sort
 * order. Prepare must run before the report body, because it loads the sign of each document type
 * into invCodeSigns and builds the caption. onRun then loads the matching master records in order
 * and prints each one. It also feeds every record into the enabled GroupBase subclasses, which
 * keep running Totals per group key and print them after the last document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvriRio;
using EvriRio.Reports.Criteria;
using System.Windows.Forms;

namespace Em
{
    // ---------------------------------------------------------------------------------------------
    //                            ΗΜΕΡΟΛΟΓΙΑ (ΑΓΟΡΩΝ / ΠΩΛΗΣΕΩΝ)
    //
    //  Λίστα παραστατικών που ανήκουν στο συγκεκριμένο ημερολόγιο και ανάμεσα στα αντίστοιχα όρια.
    //
    //  ΠΑΡΑΜΕΤΡΟΙ:
    //
    //    journalCode                 Κωδικός ημερολογίου
    //    dateFrom, dateTo            Στοιχεία ημερομηνίας
    //
    //    showTxnLines                Εμφανίζει αναλυτικά τις εγγραφές των παραστατικών
    //
    //    showTotalsOnly              Δέν εμφανίζει τα παραστατικά πρωτογενώς, αλλά μόνο στο άθροισμα
    //
    //    kavaMode                    Κάνει τον υπολογισμό των μικτών και ΦΠΑ παραστατικών με
    //                                βάση τα πεδία κένωσης εγγυήσεων.
    //
    // ---------------------------------------------------------------------------------------------

    internal class JournalSalesPurchases : EmReportBase
    {


        #region Criteria


        /// <summary>
        /// Criteria screen and query builder for the journal report; one constructor argument
        /// switches every caption, table and person field between the sales and purchase sides.
        /// </summary>
        public class Criteria : BaseCriteria
        {

            // Fields --------------------------------------------------------------------------------

            bool isSales;
            /// <summary>
            /// Person captions in plain and genitive form; the genitive form is concatenated into
            /// order and checkbox labels such as "Σύνολα " + personCaptionGen.
            /// </summary>
            string personCaption;
            string personCaptionGen;
            string salesmanCaption;
            string salesmanCaptionGen;
            /// <summary>
            /// Sub table of journal codes offered in the Journal lookup and used in onGetSqlFilter
            /// to load the journal record.
            /// </summary>
            SubTable journalsSubTable;
            Table personTable;
            /// <summary>
            /// Column holding the person code, either CUSTNO or VENDNO; it is reused for one sort
            /// order, two lookups and the filter.
            /// </summary>
            string personFieldName;
            SubTable salesmanSubTable;

            /// <summary>
            /// Range criteria kept in fields, unlike the checkboxes, because onGetSqlFilter and the
            /// date properties need to reach them after init.
            /// </summary>
            LookupRangeCriterio codeCriterio;
            LookupRangeCriterio nameCriterio;
            LookupRangeCriterio fobCriterio;
            LookupRangeCriterio dromCriterio;
            LookupRangeCriterio salesmanCriterio;
            DateRangeCriterio dateCriterio;

            // Construction --------------------------------------------------------------------------

            public Criteria(EmDatabase database, bool isSales)
                : base(database, isSales ? "Ημερολόγια πωλήσεων" : "Ημερολόγια αγορών", isSales ? "journalsSales" : "journalsPurchases")
            {
                // These fields must be assigned before init() runs, since init reads them to build
                // the orders and the lookups.
                this.isSales = isSales;
                personCaption = isSales ? "Πελάτης" : "Προμηθευτής";
                personCaptionGen = isSales ? "πελάτη" : "προμηθευτή";
                salesmanCaption = isSales ? "Πωλητής" : "Αντιπρόσωπος";
                salesmanCaptionGen = isSales ? "πωλητή" : "αντιπροσώπου";
                journalsSubTable = isSales ? database.Artabl.SaleJournals : database.Artabl.PurchJournals;
                personTable = isSales ? (Table)database.Customers : database.Vendors;
                personFieldName = isSales ? "CUSTNO" : "VENDNO";
                salesmanSubTable = isSales ? (SubTable)database.Artabl.Salesmen : database.Artabl.Antiprosopoi;
                init();
            }

            /// <summary>
            /// Fills the order list and the criteria list; criteria appear on screen in the order
            /// they are added, with GapCriterio entries acting as spacers.
            /// </summary>
            void init()
            {
                // Every order ends with invdte, invcode, seira, invno or a subset of them, so
                // documents within the same leading key always come out in a stable sequence;
                // position in this list is what OrderIndex refers to.
                Orders.Add(new Order("Ημερομηνία",             "invdte, invcode, seira, invno"));
                Orders.Add(new Order("Κωδικό " + personCaptionGen,   personFieldName + ", invdte, invcode, seira, invno"));
                Orders.Add(new Order("Επωνυμία",               "company, invdte, invcode, seira, invno"));
                Orders.Add(new Order("Κωδικό παραλήπτη",       "fob, invdte, invcode, seira, invno"));
                Orders.Add(new Order("Πωλητή",                 "salesmn, invdte, invcode, seira, invno"));
                Orders.Add(new Order("Δρομολόγιο",             "drom, invdte, invcode, seira, invno"));
                Orders.Add(new Order("Δρομολόγιο - Πωλητή",    "drom, salesmn, invdte, invcode, seira, invno"));
                Orders.Add(new Order("Παραστατικό",            "invcode, seira, invno"));
                Orders.Add(new Order("Παραστατικό - Ημερομηνία", "invcode, invdte, seira, invno"));

                // The date range defaults to the first day of the current month through today.
                dateCriterio = new DateRangeCriterio("Ημερομηνία", "Date", QuarofenDate.StartOfMonth(DateTime.Today), DateTime.Today);
                codeCriterio = new LookupRangeCriterio(personCaption, "Code", personTable, personFieldName, 10, "COMPANY", 20, null);
                nameCriterio = new LookupRangeCriterio("Επωνυμία", "Name", personTable, "COMPANY", 30, null);
                fobCriterio = new LookupRangeCriterio("Παραλήπτης", "Fob", personTable, personFieldName, 10, "COMPANY", 20, null);
                // Route and salesman lookups search the shared Artabl table, narrowed to their sub
                // table by its SQL filter.
                dromCriterio = new LookupRangeCriterio("Δρομολόγιο", "Drom", ((EmDatabase)Database).Artabl, "PA_CODE", 4, "PA_DESCR", 20, ((EmDatabase)Database).Artabl.Dromologia.GetSqlFilter());
                salesmanCriterio = new LookupRangeCriterio(salesmanCaption, "Salesman", ((EmDatabase)Database).Artabl, "PA_CODE", 4, "PA_DESCR", 20, salesmanSubTable.GetSqlFilter());

                criteria.Add(new OrderCriterio("Ταξινόμηση με", orders));
                criteria.Add(new GapCriterio());
                criteria.Add(new SingleLookupCriterio("Ημερολόγιο", "Journal", ((EmDatabase)Database).Artabl, "PA_CODE", 4, "PA_DESCR", 30, journalsSubTable.GetSqlFilter()));
                criteria.Add(dateCriterio);
                criteria.Add(new GapCriterio());
                criteria.Add(codeCriterio);
                criteria.Add(nameCriterio);
                criteria.Add(fobCriterio);
                criteria.Add(dromCriterio);
                criteria.Add(salesmanCriterio);
                criteria.Add(new GapCriterio());
                // Each checkbox's variable name, e.g. "TotalsPerPerson", is the key read and
                // written by the matching property below, so the two strings must stay identical.
                criteria.Add(new BooleanCriterio("Σύνολα "+personCaptionGen, "TotalsPerPerson", false));
                criteria.Add(new BooleanCriterio("Σύνολα ημέρας", "TotalsPerDay", false));
                criteria.Add(new BooleanCriterio("Σύνολα "+salesmanCaptionGen, "TotalsPerSalesman", false));
                criteria.Add(new BooleanCriterio("Σύνολα δρομολογίου", "TotalsPerDrom", false));
                // Per document type totals are the only subtotal block switched on by default.
                criteria.Add(new BooleanCriterio("Σύνολα ανα παραστατικό", "TotalsPerInvCode", true));
                criteria.Add(new GapCriterio());
                criteria.Add(new BooleanCriterio("Εμφάνιση γραμμών παραστατικών", "ShowTxnsLines", false));
                criteria.Add(new BooleanCriterio("Στήλες εγγυοδοσίας", "KavaMode", false));
                criteria.Add(new BooleanCriterio("Εμφάνιση μόνο συνόλων", "ShowTotalsOnly", false));
            }

            // Properties --------------------------------------------------------------------------

            public bool ShowTxnsLines { get { return boolField("ShowTxnsLines"); } set { setField("ShowTxnsLines", value); } }
            /// <summary>
            /// Suppresses the per-document lines in onRun; totals are still accumulated and
            /// printed.
            /// </summary>
            public bool ShowTotalsOnly { get { return boolField("ShowTotalsOnly"); } set { setField("ShowTotalsOnly", value); } }
            public bool TotalsPerPerson { get { return boolField("TotalsPerPerson"); } set { setField("TotalsPerPerson", value); } }
            public bool TotalsPerDay { get { return boolField("TotalsPerDay"); } set { setField("TotalsPerDay", value); } }
            public bool TotalsPerSalesman { get { return boolField("TotalsPerSalesman"); } set { setField("TotalsPerSalesman", value); } }
            public bool TotalsPerDrom { get { return boolField("TotalsPerDrom"); } set { setField("TotalsPerDrom", value); } }
            public bool TotalsPerInvCode { get { return boolField("TotalsPerInvCode"); } set { setField("TotalsPerInvCode", value); } }
            /// <summary>
            /// The journal code is stored under "Journal", the variable name of the
            /// SingleLookupCriterio added in init.
            /// </summary>
            public string JournalCode { get { return Cv.ToString(this["Journal"]); } set { setField("Journal", value); } }
            public bool KavaMode { get { return boolField("KavaMode"); } set { setField("KavaMode", value); } }

            /// <summary>
            /// Date bounds are read from the date criterio's variable name plus "From" or "To";
            /// Prepare compares them against DateTime.MinValue to decide whether to print them in
            /// the caption.
            /// </summary>
            public DateTime FromDate { get { return Cv.ToDateTime(this[dateCriterio.VariableName + "From"]); }  set { setField(dateCriterio.VariableName + "From", value); } }
            public DateTime ToDate { get { return Cv.ToDateTime(this[dateCriterio.VariableName + "To"]); } set { setField(dateCriterio.VariableName + "To", value); } }

            // For overrides -----------------------------------------------------------------------

            protected override bool onValidate(Form ownerForm)
            {
                // A journal is mandatory because onGetSqlFilter loads it to restrict the document
                // types; validation stops here before any base checks run.
                if (JournalCode == null || JournalCode.Length == 0)
                {
                    Quest.Inform("Πρέπει να επιλέξετε ημερολόγιο", ownerForm);
                    return false;
                }
                return base.onValidate(ownerForm);
            }

            /// <summary>
            /// Joins all active filters with AND: the journal's document type restriction on
            /// INVCODE plus each range criterio bound to its column.
            /// </summary>
            protected override string onGetSqlFilter()
            {
                Em.Artabl.Records.JournalArtablRec journalArtablRec = (Em.Artabl.Records.JournalArtablRec)journalsSubTable.LoadRec(JournalCode);
                // Throws when the journal code no longer loads, for example when it was removed
                // after being picked.
                if (journalArtablRec == null) throw new Exception("Το ημερολόγιο δεν βρέθηκε");

                // Each range criterio supplies its own SQL piece for the given column, using the
                // database driver for syntax.
                return SqlSyntax.And(new List<string> {
                                      journalArtablRec.GetSqlFilter("INVCODE"),
                                      codeCriterio.GetSqlFilter(Database.Driver, this, personFieldName),
                                      nameCriterio.GetSqlFilter(Database.Driver, this, "COMPANY"),
                                      fobCriterio.GetSqlFilter(Database.Driver, this, "FOB"),
                                      dromCriterio.GetSqlFilter(Database.Driver, this, "DROM"),
                                      salesmanCriterio.GetSqlFilter(Database.Driver, this, "SALESMN"),
                                      dateCriterio.GetSqlFilter(Database.Driver, this, "INVDTE")
                                      });
            }

            // For public use ------------------------------------------------------------------------

            public void SetYpokatastimaParams(string journalCode, DateTime targetDate)
            {
                // Prepares the criteria for a single day listing of one journal: the date range
                // becomes FromTo with both bounds set to targetDate, and every totals and display
                // option is cleared.
                JournalCode = journalCode;

                // The date criterio is driven through its Operator, Value1 and Value2 variables
                // rather than the FromDate and ToDate properties.
                this[dateCriterio.VariableName + "Operator"] = DateRangeOperator.FromTo.ToString();
                this[dateCriterio.VariableName + "Value1"] = targetDate;
                this[dateCriterio.VariableName + "Value2"] = targetDate;

                KavaMode = false;
                ShowTotalsOnly = false;
                ShowTxnsLines = false;
                TotalsPerInvCode = false;
                TotalsPerDay = false;
                TotalsPerDrom = false;
                TotalsPerPerson = false;
                TotalsPerSalesman = false;
                // Selects the order at position 3 of the list built in init, so reordering the
                // Orders.Add calls changes which sort this produces.
                OrderIndex = 3;
            }
        }
        #endregion




        // Fields ----------------------------------------------------------------------------------

        Criteria criteria;
        /// <summary>
        /// Report-side copies of the sales or purchase settings, fixed in the constructor; they
        /// mirror those in Criteria but name tables directly, e.g. arcust or apvend.
        /// </summary>
        bool isSales;
        string personTableName;
        string personFieldName;
        string personCaption;
        string personCaptionGen;
        SubTable journalSubTable;
        /// <summary>
        /// Sub table of document types; Prepare reads it to fill invCodeSigns.
        /// </summary>
        SubTable invCodeSubTable;
        Table personTable;
        /// <summary>
        /// Table of document headers, armast or apmast, from which onRun loads identities and
        /// records.
        /// </summary>
        Table masterTable;
        /// <summary>
        /// Sign per document type code, filled in Prepare. Amounts are multiplied by it before
        /// printing or totalling so that types with a negative sign reduce the totals. A type code
        /// missing here makes the lookup in printMasterLine and updateTotals throw
        /// KeyNotFoundException.
        /// </summary>
        Dictionary<string, int> invCodeSigns = new Dictionary<string, int>();

        /// <summary>
        /// Subtotal groups; initTotals creates each only when its checkbox is set, and updateTotals
        /// and printTotals test the same flags before touching them.
        /// </summary>
        InvCodeGroup invCodeGroup;
        DateGroup dateGroup;
        PersonGroup personGroup;
        SalesManGroup salesManGroup;
        DromGroup dromGroup;
        GrandTotalsGroup grandTotalsGroup;

        // Construction ----------------------------------------------------------------------------

        public JournalSalesPurchases(bool isSales, EmDatabase database) : base(database)
        {
            // Sets both the sides of the report and a default caption; Prepare later replaces the
            // caption with the journal description.
            this.isSales = isSales;
            Caption = "Ημερολόγια " + (isSales ? "Πωλήσεων" : "Αγορών");
            personTableName = isSales ? "arcust" : "apvend";
            personFieldName = isSales ? "CUSTNO" : "VENDNO";
            personCaption = isSales ? "Πελάτης" : "Προμηθευτής";
            personCaptionGen = isSales ? "Πελάτη" : "Προμηθευτή";
            journalSubTable = isSales ? database.Artabl.SaleJournals : database.Artabl.PurchJournals;
            invCodeSubTable = isSales ? (SubTable)database.Artabl.SaleTypes : database.Artabl.PurchTypes;
            personTable = database.GetTable(personTableName);
            masterTable = database.GetTable(isSales ? "armast" : "apmast");
        }

        // For overrides ---------------------------------------------------------------------------


        public override BaseCriteria CreateCriteria()
        {
            // Returns a Criteria matching this report's side, which Prepare then expects back.
            return new Criteria(database, isSales);
        }


        /// <summary>
        /// Stores the validated criteria, loads the sign table and builds the caption; it must run
        /// before onRun, which reads this.criteria and invCodeSigns.
        /// </summary>
        public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
        {
            // Any criteria object other than this report's own Criteria is rejected outright.
            if (!(criteria is Criteria)) throw new ArgumentException("Criteria is wrong type");
            this.criteria = (Criteria)criteria;

            // fillInvCodeSigns
            foreach (ArtablRec artablRec in invCodeSubTable.LoadRecords())
                invCodeSigns[artablRec.PaCode] = QuarofenStr.Sign(artablRec.PaPar08, 0, 1);

            // prepare caption
            Caption = journalSubTable.GetDescription(this.criteria.JournalCode);
            // Each date is appended only when set, e.g. "journal από 01/03/… εως 31/03/…"; a
            // missing bound leaves its part out.
            if (this.criteria.FromDate != DateTime.MinValue) Caption += " από " + Cv.ToString(this.criteria.FromDate);
            if (this.criteria.ToDate != DateTime.MinValue) Caption += " εως " + Cv.ToString(this.criteria.ToDate);

            return true;
        }

        /// <summary>
        /// Prints the page header, whose column widths line up with printMasterLine (15, 8, 10, 30,
        /// then five 12 wide amounts) and, when item lines are shown, with printDetailLines.
        /// </summary>
        protected override void onHeaderNeeded(IReportPaginator paginator)
        {
            standardPageHeader(paginator);

            paginator.AddString("Παραστατικό", 15, HorizontalAlignment.Left);
            paginator.AddString("Ημ/νία", 8, HorizontalAlignment.Left);
            paginator.AddString(personCaption, 10, HorizontalAlignment.Left);
            paginator.AddString("Επωνυμία", 30, HorizontalAlignment.Left);
            paginator.AddString("Καθ.αξία", 12, HorizontalAlignment.Right);
            paginator.AddString("ΦΠΑ", 12, HorizontalAlignment.Right);
            // The third and fourth amount columns change meaning with KavaMode, matching the two
            // branches of printMasterLine and Totals.Update.
            if (criteria.KavaMode)
            {
                paginator.AddString("Κ.Αξία Κενών", 12, HorizontalAlignment.Right);
                paginator.AddString("ΦΠΑ Κενών", 12, HorizontalAlignment.Right);
            }
            else
            {
                paginator.AddString("Αξία Επιβ.", 12, HorizontalAlignment.Right);
                paginator.AddString("ΦΠΑ Επιβ.", 12, HorizontalAlignment.Right);
            }
            paginator.AddString("Σύνολο", 12, HorizontalAlignment.Right);
            paginator.LineFinished();

            // A second header row describes item lines only when they will be printed.
            if (criteria.ShowTxnsLines)
            {
                paginator.AddString("Είδος", 18, HorizontalAlignment.Left);
                paginator.AddString("Περιγραφή", 34, HorizontalAlignment.Left);
                paginator.AddString("Ποσότητα", 12, HorizontalAlignment.Right);
                paginator.AddString("Τιμή", 12, HorizontalAlignment.Right);
                paginator.AddString("Εκπτ", 12, HorizontalAlignment.Right);
                paginator.AddString("Καθ.Αξία", 12, HorizontalAlignment.Right);
                if (criteria.KavaMode) paginator.AddString("Κενό", 4, HorizontalAlignment.Left);
                paginator.LineFinished();
            }

            paginator.SeparatorLine(false);
        }

        /// <summary>
        /// Main loop: reset totals, fetch the ordered keys once, then load and handle one record
        /// per key.
        /// </summary>
        protected override void onRun(IReportPaginator paginator)
        {
            initTotals();

            // Only primary keys are loaded up front; each full record is loaded inside the loop.
            List<PrimaryKey> keys = masterTable.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());

            for (int i = 0; i < keys.Count; ++i)
            {
                // On cancel the method returns at once, so neither the totals nor ReportFinished
                // are emitted.
                if (paginator.Canceled) return;

                // Progress as a whole percentage, e.g. key 50 of 200 reports 50 * 100 / 200 = 25;
                // with no keys the loop never runs and no division happens.
                paginator.NotifyProgress(i * 100 / keys.Count);

                SalePurchaseBaseRec record = (SalePurchaseBaseRec)masterTable.LoadRec(keys[i]);

                // A key whose record no longer loads is skipped entirely and does not count in any
                // total.
                if (record != null)
                {
                    if (!criteria.ShowTotalsOnly)
                    {
                        printMasterLine(paginator, record);

                        if (criteria.ShowTxnsLines) printDetailLines(paginator, record);
                    }
                    // Totals are updated even in ShowTotalsOnly mode, which is how that mode still
                    // yields its subtotal blocks.
                    updateTotals(record);
                }
            }

            // Subtotal blocks and grand totals come after all documents, then the paginator is
            // told the report is complete.
            printTotals(paginator);

            paginator.ReportFinished();
        }

        #region From Generic Things

        /// <summary>
        /// Prints one document line. Each amount is multiplied by the document type's sign, so a
        /// type whose sign is -1 prints negative values.
        /// </summary>
        void printMasterLine(IReportPaginator paginator, SalePurchaseBaseRec record)
        {
            // Throws KeyNotFoundException when the record's INVCODE is not among the types loaded
            // in Prepare.
            int sign = invCodeSigns[record.InvCode];
            paginator.AddString(record.GetFriendlyIdentification(), 15, HorizontalAlignment.Left);
            paginator.AddDate(record.InvDate, 8);
            paginator.AddString(record.PersonCode, 10, HorizontalAlignment.Left);
            paginator.AddString(record.Company, 30, HorizontalAlignment.Left);

            if (criteria.KavaMode)
            {
                // In KavaMode the first pair combines normal and Ep amounts and removes the Kena
                // part, which is shown separately. For example subs 100, ep subs 20, kena sub 30
                // prints 90 then 30.
                paginator.AddDecimal(sign * (record.SubsTotal + record.EpSubsTotal - record.KenaSub), 12, 2);
                paginator.AddDecimal(sign * (record.TaxsTotal + record.EpTaxsTotal - record.KenaTax), 12, 2);
                paginator.AddDecimal(sign * record.KenaSub, 12, 2);
                paginator.AddDecimal(sign * record.KenaTax, 12, 2);
                paginator.AddDecimal(sign * record.InvoiceAmount, 12, 2);
            }
            else
            {
                // Without KavaMode the four amounts are printed as stored; the fifth column is
                // InvoiceAmount in both modes.
                paginator.AddDecimal(sign * record.SubsTotal, 12, 2);
                paginator.AddDecimal(sign * record.TaxsTotal, 12, 2);
                paginator.AddDecimal(sign * record.EpSubsTotal, 12, 2);
                paginator.AddDecimal(sign * record.EpTaxsTotal, 12, 2);
                paginator.AddDecimal(sign * record.InvoiceAmount, 12, 2);
            }

            // Passing the record lets the paginator associate the printed line with its source
            // record.
            paginator.LineFinished(record);
        }

        /// <summary>
        /// Prints the item lines of a document, framed by separator lines; a document with no lines
        /// prints nothing, not even separators.
        /// </summary>
        void printDetailLines(IReportPaginator paginator, SalePurchaseBaseRec record)
        {
            // Lines are loaded on demand and then read back as the "Lines" related model list.
            record.LoadLines();
            ModelList lines = record.RelatedModelList("Lines");
            if (lines == null || lines.Count == 0) return;

            paginator.SeparatorLine(false);

            foreach (SaleLinePurchLineBaseRec line in lines)
            {
                // The value under the discount column is the line value minus quantity times
                // price. For example quantity 2, price 10 and ExtPrice 18 give -2.
                decimal total = line.ExtPrice - line.Qty * line.Price;

                paginator.AddString(line.Item, 18, HorizontalAlignment.Left);
                paginator.AddString(line.Descrip, 34, HorizontalAlignment.Left);
                paginator.AddDecimal(line.Qty, 12, 3);
                // Price decimals follow the company setting, while quantity uses three decimals
                // and amounts two.
                paginator.AddDecimal(line.Price, 12, database.CompanySettings.PriceDecimalDigits);
                paginator.AddDecimal(total, 12, 2);
                paginator.AddDecimal(line.ExtPrice, 12, 2);
                // In KavaMode a fourth column flags empty-container lines, matching the extra
                // header cell.
                if (criteria.KavaMode) paginator.AddString(line.IsKeno ? "Κενό" : "", 4, HorizontalAlignment.Left);
                paginator.LineFinished(line);
            }

            paginator.SeparatorLine(false);
        }

        #endregion

        #region Totals

        // private classes

        class Totals
        {
            /// <summary>
            /// Five running sums, one per amount column of the master line: value, VAT, the two
            /// mode-dependent columns and the total.
            /// </summary>
            bool kavaMode;
            /// <summary>
            /// taxCode, when set, restricts the sums to one VAT category; empty means the document
            /// totals are used as a whole.
            /// </summary>
            string taxCode;
            decimal[] totals = new decimal[5];


            /// <summary>
            /// kavaMode and taxCode are fixed per instance, so a group needs a separate Totals for
            /// each VAT category.
            /// </summary>
            public Totals(bool kavaMode, string taxCode)
            {
                this.kavaMode = kavaMode;
                this.taxCode = taxCode;
            }
            public void Reset()
            {
                for (int idx = 0; idx < 5; ++idx) totals[idx] = default(decimal);
            }

            /// <summary>
            /// Adds one document, multiplied by its sign, to the five sums following the same
            /// column meaning as printMasterLine.
            /// </summary>
            public void Update(SalePurchaseBaseRec rec, int sign)
            {
                if (kavaMode)
                {
                    totals[0] += sign * (rec.SubsTotal + rec.EpSubsTotal - rec.KenaSub);
                    totals[1] += sign * (rec.TaxsTotal + rec.EpTaxsTotal - rec.KenaTax);
                    totals[2] += sign * rec.KenaSub;
                    totals[3] += sign * rec.KenaTax;
                    totals[4] += sign * rec.InvoiceAmount;
                }
                else
                {
                    // Per category totals read the per category getters; the fifth sum is the sum
                    // of the four instead of InvoiceAmount. For example category values 50, 12, 0,
                    // 0 add 62.
                    if (!string.IsNullOrEmpty(taxCode))
                    {
                        // taxCode is converted with Cv.ToInteger, so it holds the category number
                        // as text, "1" through "8" when created by GroupBase.
                        int taxCat = Cv.ToInteger(taxCode);
                        totals[0] += sign * rec.GetSub(taxCat);
                        totals[1] += sign * rec.GetTax(taxCat);
                        totals[2] += sign * rec.GetEpSub(taxCat);
                        totals[3] += sign * rec.GetEpTax(taxCat);
                        totals[4] += sign * (rec.GetSub(taxCat) + rec.GetTax(taxCat) + rec.GetEpSub(taxCat) + rec.GetEpTax(taxCat));
                    }
                    else
                    {
                        totals[0] += sign * rec.SubsTotal;
                        totals[1] += sign * rec.TaxsTotal;
                        totals[2] += sign * rec.EpSubsTotal;
                        totals[3] += sign * rec.EpTaxsTotal;
                        totals[4] += sign * rec.InvoiceAmount;
                    }
                }
            }

            /// <summary>
            /// True when all five sums are zero; GroupBase uses it to skip empty VAT categories.
            /// </summary>
            public bool IsZero()
            {
                for (int idx = 0; idx < 5; ++idx) if (totals[idx] != 0) return false;
                return true;
            }

            /// <summary>
            /// Prints one totals line. The caption joins the three texts, the second and third cut
            /// to 20 characters, in one 63 wide cell, which equals the 15 + 8 + 10 + 30 leading
            /// columns.
            /// </summary>
            public void Print(IReportPaginator paginator, string totalsCaption, string invCodeCaption, string fpaCaption)
            {
                paginator.AddString(totalsCaption + " " + QuarofenStr.SubStr(invCodeCaption, 0, 20) + " " + QuarofenStr.SubStr(fpaCaption, 0, 20), 63, HorizontalAlignment.Left);
                // Three zero width empty cells keep the cell count equal to the four leading
                // header columns, so the five amounts fall under their headings.
                paginator.AddEmptyCell(0);
                paginator.AddEmptyCell(0);
                paginator.AddEmptyCell(0);
                paginator.AddDecimal(totals[0], 12, 2);
                paginator.AddDecimal(totals[1], 12, 2);
                paginator.AddDecimal(totals[2], 12, 2);
                paginator.AddDecimal(totals[3], 12, 2);
                paginator.AddDecimal(totals[4], 12, 2);
                paginator.LineFinished();
            }
        }

        /// <summary>
        /// Base for subtotal groups: keeps one Totals per distinct value of a record field, plus
        /// eight per VAT category Totals when requested, and prints them in sorted key order.
        /// </summary>
        class GroupBase
        {
            protected EmDatabase database;
            protected bool isSales;
            protected bool kavaMode;
            protected bool keepTotalsPerVat;
            protected string groupFieldName;
            /// <summary>
            /// Keyed by the raw field value of the record, or by the constant "GrandTotals" when no
            /// field is given.
            /// </summary>
            protected Dictionary<object, Totals> groupTotals;
            protected Dictionary<object, Totals[]> groupTotalsPerVat;

            public GroupBase(EmDatabase database, bool isSales, bool kavaMode, bool keepTotalsPerVat, string groupFieldName)
            {
                this.database = database;
                this.isSales = isSales;
                this.kavaMode = kavaMode;
                this.keepTotalsPerVat = keepTotalsPerVat;
                this.groupFieldName = groupFieldName;

                groupTotals = new Dictionary<object, Totals>();
                groupTotalsPerVat = new Dictionary<object, Totals[]>();
            }

            public void UpdateTotals(SalePurchaseBaseRec record, int sign)
            {
                // A null groupFieldName makes all records share one key, which is how
                // GrandTotalsGroup produces a single line.
                object key = groupFieldName == null ? "GrandTotals" : record[groupFieldName];

                // Each group key gets its Totals on first sight, built with an empty tax code so
                // it sums whole documents.
                if (!groupTotals.ContainsKey(key)) groupTotals[key] = new Totals(kavaMode, string.Empty);
                groupTotals[key].Update(record, sign);

                // Per VAT breakdown is kept only outside KavaMode. KavaMode Totals ignore taxCode,
                // so all eight would repeat the same figures.
                if (keepTotalsPerVat && !kavaMode)
                {
                    if (!groupTotalsPerVat.ContainsKey(key))
                    {
                        // Eight categories, with codes "1" to "8", are created at once for a new
                        // key; each record then updates all eight.
                        groupTotalsPerVat[key] = new Totals[8];
                        for (int idx = 0; idx < 8; ++idx) groupTotalsPerVat[key][idx] = new Totals(kavaMode, (idx + 1).ToString());
                    }
                    for (int idx = 0; idx < 8; ++idx) groupTotalsPerVat[key][idx].Update(record, sign);
                }
            }

            /// <summary>
            /// Hook for subclasses to fill the three caption texts passed to Totals.Print; the base
            /// leaves them empty.
            /// </summary>
            protected virtual void getTotalsCaptions(object groupValue, ref string col1, ref string col2, ref string col3) { }

            /// <summary>
            /// Default order uses List.Sort with the default comparer, so all keys of one group
            /// must be mutually comparable.
            /// </summary>
            protected virtual List<object> getSortedGroupValues()
            {
                List<object> list = new List<object>(groupTotals.Keys);
                list.Sort();
                return list;
            }

            /// <summary>
            /// For each key, prints its non-zero VAT category lines first, then the group's overall
            /// line.
            /// </summary>
            public void PrintTotals(IReportPaginator paginator)
            {
                // Do print
                foreach (object keyIter in getSortedGroupValues())
                {
                    string col1 = string.Empty;
                    string col2 = string.Empty;
                    string col3 = string.Empty;
                    getTotalsCaptions(keyIter, ref col1, ref col2, ref col3);

                    if (keepTotalsPerVat && !kavaMode)
                        for (int idx2 = 0; idx2 < 8; ++idx2) if (!groupTotalsPerVat[keyIter][idx2].IsZero())
                            {
                                // The fourth caption names the category number and its title from
                                // the VAT categories table, and replaces col3 on these lines.
                                string col4 = "Κατ. ΦΠΑ " + (idx2 + 1).ToString() + " (" + Cv.ToString(database.VatCategories.GetTitle((idx2 + 1).ToString())) + ")";
                                groupTotalsPerVat[keyIter][idx2].Print(paginator, col1, col2, col4);
                            }

                    groupTotals[keyIter].Print(paginator, col1, col2, col3);
                }
            }
        }

        /// <summary>
        /// Groups by document type code; keeps per VAT lines.
        /// </summary>
        class InvCodeGroup : GroupBase
        {
            public InvCodeGroup(EmDatabase database, bool isSales, bool kavaMode)
                : base(database, isSales, kavaMode, true, "INVCODE")
            {
            }

            protected override void getTotalsCaptions(object groupValue, ref string col1, ref string col2, ref string col3)
            {
                // The type's description comes from the sales or purchase type table depending on
                // the report's side.
                SubTable subTable = isSales ? (SubTable)database.Artabl.SaleTypes : database.Artabl.PurchTypes;
                col1 = "Σύνολα παρ/κού";
                string groupValueString = Cv.ToString(groupValue);
                col2 = groupValueString + " " + subTable.GetDescription(groupValueString);
                col3 = string.Empty;
            }
        }

        /// <summary>
        /// Groups by document date; keeps per VAT lines.
        /// </summary>
        class DateGroup : GroupBase
        {
            public DateGroup(EmDatabase database, bool isSales, bool kavaMode)
                : base(database, isSales, kavaMode, true, "INVDTE")
            {
            }

            protected override void getTotalsCaptions(object groupValue, ref string col1, ref string col2, ref string col3)
            {
                col1 = "Σύνολα ημέρας";
                col2 = Cv.ToString(groupValue);
                col3 = string.Empty;
            }

            /// <summary>
            /// Keys are cast to DateTime for sorting, so INVDTE values must be DateTime.
            /// </summary>
            protected override List<object> getSortedGroupValues()
            {
                List<object> list = new List<object>(groupTotals.Keys);
                list.Sort(delegate(object a, object b) { return DateTime.Compare((DateTime)a, (DateTime)b); });
                return list;
            }
        }

        /// <summary>
        /// Groups by person code, without per VAT lines.
        /// </summary>
        class PersonGroup : GroupBase
        {
            public PersonGroup(EmDatabase database, bool isSales, string personGroupFieldName, bool kavaMode)
                : base(database, isSales, kavaMode, false, isSales ? "CUSTNO" : "VENDNO")
            {
                // The field name passed by the caller replaces the one given to the base
                // constructor.
                groupFieldName = personGroupFieldName;
            }

            protected override void getTotalsCaptions(object groupValue, ref string col1, ref string col2, ref string col3)
            {
                col1 = isSales ? "Σύνολα πελάτη" : "Σύνολα προμηθευτή";
                string str = Cv.ToString(groupValue);
                // An empty code prints as "(χωρίς)"; the company name is added only when the
                // person record loads, otherwise col3 stays empty.
                col2 = (str.Length == 0) ? "(χωρίς)" : str;
                PersonRec personRec = isSales ? (PersonRec)database.Customers.LoadRec(str) : (PersonRec)database.Vendors.LoadRec(str);
                if (personRec != null) col3 = personRec.Company;
            }

        }

        /// <summary>
        /// Groups by the SALESMN field on both sides; only the captions and the lookup table
        /// differ.
        /// </summary>
        class SalesManGroup : GroupBase
        {
            public SalesManGroup(EmDatabase database, bool isSales, bool kavaMode)
                : base(database, isSales, kavaMode, false, isSales ? "SALESMN" : "SALESMN")
            {
            }


            protected override void getTotalsCaptions(object groupValue, ref string col1, ref string col2, ref string col3)
            {
                col1 = isSales ? "Σύνολα πωλητή" : "Σύνολα αντιπροσώπου";
                string str = Cv.ToString(groupValue);
                col2 = (str.Length == 0) ? "(χωρίς)" : str;
                SubTable subTable = isSales ? (SubTable)database.Artabl.Salesmen : database.Artabl.Antiprosopoi;
                // The description is looked up with the raw code, including the empty one shown as
                // "(χωρίς)".
                col3 = subTable.GetDescription(str);
            }
        }

        /// <summary>
        /// Groups by route code, without per VAT lines.
        /// </summary>
        class DromGroup : GroupBase
        {
            public DromGroup(EmDatabase database, bool isSales, bool kavaMode)
                : base(database, isSales, kavaMode, false, "DROM")
            {
            }

            protected override void getTotalsCaptions(object groupValue, ref string col1, ref string col2, ref string col3)
            {
                col1 = "Σύνολα δρομολογίου";
                string str = Cv.ToString(groupValue);
                col2 = (str.Length == 0) ? "(χωρίς)" : str;
                col3 = database.Artabl.Dromologia.GetDescription(str);
            }
        }

        /// <summary>
        /// Single group over all records, with per VAT lines when not in KavaMode.
        /// </summary>
        class GrandTotalsGroup : GroupBase
        {
            public GrandTotalsGroup(EmDatabase database, bool kavaMode)
                : base(database, true, kavaMode, true, null)
            {
            }

            /// <summary>
            /// One caption for the only key; the other two columns stay empty.
            /// </summary>
            protected override void getTotalsCaptions(object groupValue, ref string col1, ref string col2, ref string col3)
            {
                col1 = "Γενικά Σύνολα";
                col2 = string.Empty;
                col3 = string.Empty;
            }

        }

        // implementation 

        void initTotals()
        {
            // Creates only the groups whose checkbox is set; the grand totals group is always
            // created. Called at the start of onRun, so each run starts from empty totals.
            if (criteria.TotalsPerDay) dateGroup = new DateGroup(database, isSales, criteria.KavaMode);
            if (criteria.TotalsPerInvCode) invCodeGroup = new InvCodeGroup(database, isSales, criteria.KavaMode);
            if (criteria.TotalsPerPerson) personGroup = new PersonGroup(database, isSales, personFieldName, criteria.KavaMode);
            if (criteria.TotalsPerSalesman) salesManGroup = new SalesManGroup(database, isSales, criteria.KavaMode);
            if (criteria.TotalsPerDrom) dromGroup = new DromGroup(database, isSales, criteria.KavaMode);
            grandTotalsGroup = new GrandTotalsGroup(database, criteria.KavaMode);
        }

        /// <summary>
        /// Feeds one record to every active group using the same sign as its printed line.
        /// </summary>
        void updateTotals(SalePurchaseBaseRec record)
        {
            int sign = record == null ? 0 : invCodeSigns[record.InvCode];

            if (criteria.TotalsPerDay) dateGroup.UpdateTotals(record, sign);
            if (criteria.TotalsPerPerson) personGroup.UpdateTotals(record, sign);
            if (criteria.TotalsPerSalesman) salesManGroup.UpdateTotals(record, sign);
            if (criteria.TotalsPerDrom) dromGroup.UpdateTotals(record, sign);
            if (criteria.TotalsPerInvCode) invCodeGroup.UpdateTotals(record, sign);
            grandTotalsGroup.UpdateTotals(record, sign);
        }

        /// <summary>
        /// Prints the enabled groups in a fixed order, date, type, person, salesman, route, each
        /// after a separator, with grand totals last.
        /// </summary>
        void printTotals(IReportPaginator paginator)
        {
            if (criteria.TotalsPerDay)
            {
                paginator.SeparatorLine(false);
                dateGroup.PrintTotals(paginator);
            }
            if (criteria.TotalsPerInvCode)
            {
                paginator.SeparatorLine(false);
                invCodeGroup.PrintTotals(paginator);
            }
            if (criteria.TotalsPerPerson)
            {
                paginator.SeparatorLine(false);
                personGroup.PrintTotals(paginator);
            }
            if (criteria.TotalsPerSalesman)
            {
                paginator.SeparatorLine(false);
                salesManGroup.PrintTotals(paginator);
            }
            if (criteria.TotalsPerDrom)
            {
                paginator.SeparatorLine(false);
                dromGroup.PrintTotals(paginator);
            }
            paginator.SeparatorLine(false);
            grandTotalsGroup.PrintTotals(paginator);
        }

        #endregion
    }
}

/*
 * Holds the report's selection settings for either incomes or payments: the sort order, a required
 * journal, a date range, ranges of person code, name and account, and the flags that choose the
 * totals sections and the line detail. Values live in the base class's named fields and are
 * reached through the properties here. onGetSqlFilter turns them into one SQL condition on the
 * master table. The constructor must set the side-specific fields before init builds the criteria
 * list from them, and SetYpokatastimaParams presets everything for one journal on one day.
 */
using System;
using System.Collections.Generic;
using EvriRio;
using EvriRio.Reports.Criteria;
using System.Windows.Forms;
using Em.Artabl.Records;

namespace Em
{
    partial class JournalIncomesPayments
    {
        public class Criteria : BaseCriteria
        {
            private bool isIncomes;
            private string personCaption;
            private string personCaptionGen;
            private SubTable journalsSubTable;
            private Table personTable;
            private string personFieldName;
            /// <summary>
            /// These four are kept as fields, unlike the other criteria, because onGetSqlFilter and
            /// the date properties still use them after init.
            /// </summary>
            private LookupRangeCriterio codeCriterio;
            private LookupRangeCriterio nameCriterio;
            private LookupRangeCriterio acntCriterio;
            private DateRangeCriterio dateCriterio;

            public Criteria(EmDatabase database, bool isIncomes)
                : base(database, isIncomes ? "Ημερολόγια εισπράξεων" : "Ημερολόγια πληρωμών", isIncomes ? "journalsIncomes" : "journalsPayments")
            {
                this.isIncomes = isIncomes;
                personCaption = isIncomes ? "Πελάτης" : "Προμηθευτής";
                personCaptionGen = isIncomes ? "πελάτη" : "προμηθευτή";
                journalsSubTable = isIncomes ? database.Artabl.IncomeJournals : database.Artabl.PaymentJournals;
                personTable = isIncomes ? (Table)database.Customers : database.Vendors;
                personFieldName = isIncomes ? "CUSTNO" : "VENDNO";

                // init reads personCaptionGen, personFieldName, personTable and journalsSubTable,
                // so it has to run after they are set.
                init();
            }

            public bool ShowAxiogrLines // ShowAxiogrLines.Checked
            {
                get { return this.boolField("ShowAxiogrLines"); }
                set { this.setField("ShowAxiogrLines", value); }
            }
            public bool ShowTotalsOnly // ShowTotalsOnly.Checked
            {
                get { return this.boolField("ShowTotalsOnly"); }
                set { this.setField("ShowTotalsOnly", value); }
            }
            public bool TotalsPerPerson // TotalsPerPerson.Checked
            {
                get { return this.boolField("TotalsPerPerson"); }
                set { this.setField("TotalsPerPerson", value); }
            }
            public bool TotalsPerDay // TotalsPerDay.Checked
            {
                get { return this.boolField("TotalsPerDay"); }
                set { this.setField("TotalsPerDay", value); }
            }
            public bool TotalsPerAccount // TotalsPerAccount.Checked
            {
                get { return this.boolField("TotalsPerAccount"); }
                set { this.setField("TotalsPerAccount", value); }
            }
            public bool TotalsPerCashCode // TotalsPerCashCode.Checked
            {
                get { return this.boolField("TotalsPerCashCode"); }
                set { this.setField("TotalsPerCashCode", value); }
            }

            public string JournalCode // Journal.Code
            {
                get
                {
                    // Reads the field named "Journal", which is the variable name given to the
                    // journal lookup in init.
                    return Cv.ToString(this["Journal"]);
                }
                set
                {
                    this.setField("Journal", value);
                }
            }
            public DateTime FromDate // Date.FromValue
            {
                get
                {
                    // The key is the date criterio's variable name plus "From" (ToDate uses "To");
                    // dateCriterio is created in init, so these properties work only after
                    // construction.
                    return Cv.ToDateTime(this[dateCriterio.VariableName + "From"]);
                }
                set
                {
                    this.setField(dateCriterio.VariableName + "From", value);
                }
            }
            public DateTime ToDate // Date.ToValue
            {
                get
                {
                    return Cv.ToDateTime(this[dateCriterio.VariableName + "To"]);
                }
                set
                {
                    this.setField(dateCriterio.VariableName + "To", value);
                }
            }

            private void init()
            {
                // Every order ends with cashcode, seira, number, so documents with equal leading
                // keys still come out in a fixed sequence.
                orders.Add(new Order("Ημερομηνία", "cashdate, cashcode, seira, number"));
                orders.Add(new Order("Κωδικό " + personCaptionGen, personFieldName + ", cashdate, cashcode, seira, number"));
                orders.Add(new Order("Επωνυμία", "company, cashdate, cashcode, seira, number"));
                orders.Add(new Order("Λογαριασμό", "acntno, cashdate, cashcode, seira, number"));
                orders.Add(new Order("Παραστατικό", "cashcode, seira, number"));

                // The date range defaults to running from the start of the current month through
                // today.
                dateCriterio = new DateRangeCriterio("Ημερομηνία", "Date", QuarofenDate.StartOfMonth(DateTime.Today), DateTime.Today);
                // The person code range and the name range both look up the customer or vendor
                // table chosen in the constructor.
                codeCriterio = new LookupRangeCriterio(personCaption, "Code", personTable, personFieldName, 10, "COMPANY", 20);
                nameCriterio = new LookupRangeCriterio("Επωνυμία", "Name", personTable, "COMPANY", 30);
                acntCriterio = new LookupRangeCriterio("Λογαριασμός", "Account", ((EmDatabase)Database).Accounts, "ACNTNO", 10, "COMPANY", 20);

                criteria.Add(new OrderCriterio("Ταξινόμηση με", orders));
                criteria.Add(new GapCriterio());
                // The journal lookup reads PA_CODE and PA_DESCR from Artabl, limited by the
                // journal sub-table's own filter to journals of this side.
                criteria.Add(new SingleLookupCriterio("Ημερολόγιο", "Journal", (Table)((EmDatabase)Database).Artabl, "PA_CODE", 4, "PA_DESCR", 30, journalsSubTable.GetSqlFilter()));
                criteria.Add(dateCriterio);
                criteria.Add(new GapCriterio());
                criteria.Add(codeCriterio);
                criteria.Add(nameCriterio);
                criteria.Add(acntCriterio);
                criteria.Add(new GapCriterio());
                // Of the totals flags, only the per-document-code one starts switched on.
                criteria.Add(new BooleanCriterio("Σύνολα " + personCaptionGen, "TotalsPerPerson", false));
                criteria.Add(new BooleanCriterio("Σύνολα ημέρας", "TotalsPerDay", false));
                criteria.Add(new BooleanCriterio("Σύνολα λογαριασμού", "TotalsPerAccount", false));
                criteria.Add(new BooleanCriterio("Σύνολα ανα παραστατικό", "TotalsPerCashCode", true));
                criteria.Add(new GapCriterio());
                criteria.Add(new BooleanCriterio("Εμφάνιση γραμμών αξιογράφων", "ShowAxiogrLines", false));
                criteria.Add(new BooleanCriterio("Εμφάνιση μόνο συνόλων", "ShowTotalsOnly", false));
            }

            /// <summary>
            /// A journal is required because onGetSqlFilter loads it to build its filter; an empty
            /// code stops here with a message, before base validation runs.
            /// </summary>
            protected override bool onValidate(Form ownerForm)
            {
                if (JournalCode == null || JournalCode.Length == 0)
                {
                    Quest.Inform("Πρέπει να επιλέξετε ημερολόγιο", ownerForm);
                    return false;
                }

                return base.onValidate(ownerForm);
            }

            protected override string onGetSqlFilter()
            {
                // A code that passes validation but has no record in the journal sub-table throws
                // here.
                JournalArtablRec journal = (JournalArtablRec) this.journalsSubTable.LoadRec(this.JournalCode);
                if (journal == null) throw new Exception("Το ημερολόγιο δεν βρέθηκε");

                // The journal's own CASHCODE filter is joined by AND with the four range filters,
                // each built against its master-table column.
                return SqlSyntax.And(new List<string>() {
                    journal.GetSqlFilter("CASHCODE"),
                    codeCriterio.GetSqlFilter(Database.Driver, this, personFieldName),
                    nameCriterio.GetSqlFilter(Database.Driver, this, "COMPANY"),
                    acntCriterio.GetSqlFilter(Database.Driver, this, "ACNTNO"),
                    dateCriterio.GetSqlFilter(Database.Driver, this, "CASHDATE")
                });
            }

            /// <summary>
            /// Fixes the date criterio to a single day through its Operator, Value1 and Value2
            /// fields and switches off every totals section and line option. A run then prints the
            /// document lines plus the grand totals only.
            /// </summary>
            public void SetYpokatastimaParams(string journalCode, DateTime targetDate)
            {
                 JournalCode = journalCode;

                this[dateCriterio.VariableName + "Operator"] = DateRangeOperator.FromTo;
                this[dateCriterio.VariableName + "Value1"] = targetDate;
                this[dateCriterio.VariableName + "Value2"] = targetDate;
   
                ShowTotalsOnly = false;
                ShowAxiogrLines = false;
                TotalsPerCashCode = false;
                TotalsPerDay = false;
                TotalsPerPerson = false;
                TotalsPerAccount = false;
            }
        }
    }
}

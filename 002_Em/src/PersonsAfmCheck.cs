/*
 * Lists customer or vendor records whose Afm fails QuarofenStr.IsAfmValid, and optionally those
 * with an empty Afm. The constructor picks the customer or vendor table once. Prepare stores the
 * criteria that onRun and printMainRec later read. onRun loads the filtered identities, loads each
 * record and passes it to printMainRec, which decides whether it gets a line.
 */
using System;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports.Criteria;

namespace Em
{
    class PersonsAfmCheck : EmReportBase
    {
        public class Criteria : BaseCriteriaPersons
        {
            public Criteria(EmDatabase database, string caption, bool isCustomers)
                : base(database, isCustomers, caption, isCustomers ? "customersAfmCheck" : "vendorsAfmCheck")
            {
                criteria.Add(new GapCriterio());
                // The default is true, so records with an empty Afm are listed unless the user
                // clears this option.
                criteria.Add(new BooleanCriterio("Συμπερίληψη κενών Α.Φ.Μ.", "IncludeEmptyAfm", true));
            }

            public bool IncludeEmptyAfm { get { return Cv.ToBool(this["IncludeEmptyAfm"]); } }
        }

        Criteria criteria;
        bool isCustomers;
        Table personTable;

        public PersonsAfmCheck(bool isCustomers, EmDatabase database)
            : base(database)
        {
            this.isCustomers = isCustomers;
            this.Caption = "Ελεγχος ΑΦΜ";
            // The cast to Table gives both branches of the conditional a common type. All loading
            // in onRun then goes through this one field.
            this.personTable = isCustomers ? database.Customers : (Table)database.Vendors;
        }

        public override BaseCriteria CreateCriteria() { return new Criteria(this.database, this.Caption, isCustomers); }

        public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
        {
            if (!(criteria is Criteria)) throw new ArgumentException("Criteria is wrong type");
            this.criteria = (Criteria)criteria;
            return true;
        }

        protected override void onHeaderNeeded(IReportPaginator paginator)
        {
            base.standardPageHeader(paginator);

            paginator.AddString("Κωδικός", 10, HorizontalAlignment.Left);
            paginator.AddString("Επωνυμία", 30, HorizontalAlignment.Left);
            paginator.AddString("Τηλέφωνο 1", 15, HorizontalAlignment.Left);
            paginator.AddString("Τηλέφψνο 2", 15, HorizontalAlignment.Left);
            paginator.AddString("Χώρα", 4, HorizontalAlignment.Left);
            paginator.AddString("ΑΦΜ", 15, HorizontalAlignment.Left);
            paginator.LineFinished(null);
            paginator.SeparatorLine(false);
        }

        protected override void onRun(IReportPaginator paginator)
        {
            // Same loop as the other reports: a cancelled run returns without ReportFinished, and
            // the integer progress stays below 100.
            var ids = personTable.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
            for (var i = 0; i < ids.Count; i++)
            {
                if (paginator.Canceled) return;
                paginator.NotifyProgress(i * 100 / ids.Count);

                var rec = (PersonRec)personTable.LoadRec(ids[i]);
                if (rec != null) printMainRec(paginator, rec);
            }
            paginator.ReportFinished();
        }

        void printMainRec(IReportPaginator paginator, PersonRec rec)
        {
            // Empty Afm values are printed only when IncludeEmptyAfm is set. A non-empty Afm is
            // printed only when IsAfmValid, given the Afm and its country, returns false, so every
            // valid one is left out.
            if (rec.Afm.Length == 0 && !criteria.IncludeEmptyAfm) return;
            if (rec.Afm.Length > 0 && QuarofenStr.IsAfmValid(rec.Afm, rec.AfmCountry)) return;

            paginator.AddString(rec.PersonCode, 10, HorizontalAlignment.Left);
            paginator.AddString(rec.Company, 30, HorizontalAlignment.Left);
            paginator.AddString(rec.Phone1, 15, HorizontalAlignment.Left);
            paginator.AddString(rec.Phone2, 15, HorizontalAlignment.Left);
            paginator.AddString(rec.AfmCountry, 4, HorizontalAlignment.Left);
            paginator.AddString(rec.Afm, 15, HorizontalAlignment.Left);
            paginator.LineFinished(rec);
        }
    }
}

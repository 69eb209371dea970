/*
 * Prints a warehouse index report: one fixed-width line per item, showing code, description,
 * supplier with company name, class, shelf, unit, category and two more short fields. The report
 * creates its own Criteria, whose filter and order pick which items are loaded and in what
 * sequence. Prepare must be called before the run so that the criteria are stored. onHeaderNeeded
 * prints the column titles, and onRun then prints one row per item through printMainRec.
 */
using System.Windows.Forms;

using EvriRio;
using EvriRio.Reports.Criteria;

namespace Em
{
    class ItemsEvretiriaReport : EmReportBase
    {
        public ItemsEvretiriaReport(EmDatabase database)
            : base(database)
        {
            Caption = "Ευρετήρια Αποθήκης";
        }

        /// <summary>
        /// Item criteria whose saved presets are kept under their own "itemsEvretiria" domain,
        /// apart from other item reports.
        /// </summary>
        public class Criteria : BaseCriteriaItems
        {
            public Criteria(EmDatabase database, string caption)
                : base(database, caption, presetsDomain: "itemsEvretiria")
            {
            }
        }

        /// <summary>
        /// Set by Prepare and read by onRun, so a run without a prior Prepare has no criteria.
        /// </summary>
        private Criteria criteria;

        public override BaseCriteria CreateCriteria()
        {
            return new Criteria(database, Caption);
        }

        public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
        {
            // A null argument also fails the type test, so it throws as well.
            if (!(criteria is Criteria))
            {
                throw new System.ArgumentException("Criteria is wrong type");
            }
            this.criteria = (Criteria)criteria;
            return true;
        }

        protected override void onHeaderNeeded(EvriRio.IReportPaginator paginator)
        {
            base.standardPageHeader(paginator);
            // Column widths here must stay equal to those in printMainRec, or headers and data
            // drift apart; together they take 119 characters.
            paginator.AddString(what: "Κωδικός", width: 18, alignment: HorizontalAlignment.Left);
            paginator.AddString(what: "Περιγραφή", width: 35, alignment: HorizontalAlignment.Left);
            paginator.AddString(what: "Προμ/τής", width: 10, alignment: HorizontalAlignment.Left);
            paginator.AddString(what: "Επωνυμία", width: 30, alignment: HorizontalAlignment.Left);
            paginator.AddString(what: "Oμαδ", width: 4, alignment: HorizontalAlignment.Left);
            paginator.AddString(what: "ΡΑΦΙ", width: 6, alignment: HorizontalAlignment.Left);
            paginator.AddString(what: "M.M.", width: 4, alignment: HorizontalAlignment.Left);
            paginator.AddString(what: "Κατγ", width: 4, alignment: HorizontalAlignment.Left);
            paginator.AddString(what: "ΣΚΚΧ", width: 4, alignment: HorizontalAlignment.Left);
            paginator.AddString(what: "ΣΚΚΛ", width: 4, alignment: HorizontalAlignment.Left);
            paginator.LineFinished();
            paginator.SeparatorLine(doubleLine: false);
        }

        protected override void onRun(IReportPaginator paginator)
        {
            // Only the identities are loaded up front; each full record is read inside the loop,
            // one at a time.
            var ids = database.Items.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
            for (int i = 0; i < ids.Count; ++i)
            {
                // A cancel returns at once without calling ReportFinished.
                if (paginator.Canceled)
                {
                    return;
                }
                // Integer percent of the rows already done, e.g. row 3 of 8 gives 300/8 = 37; an
                // empty list never enters the loop, so there is no division by zero.
                paginator.NotifyProgress((i * 100) / ids.Count);
                var r = (ItemRec)database.Items.LoadRec(ids[i]);
                // An identity whose record can no longer be loaded is skipped and prints nothing.
                if (r != null)
                {
                    printMainRec(paginator, r);
                }
            }
            paginator.ReportFinished();
        }

        private void printMainRec(IReportPaginator paginator, ItemRec itemRec)
        {
            paginator.AddString(what: itemRec.Item, width: 18, alignment: HorizontalAlignment.Left);
            paginator.AddString(what: itemRec.Descrip, width: 35, alignment: HorizontalAlignment.Left);
            paginator.AddString(what: itemRec.Supplier, width: 10, alignment: HorizontalAlignment.Left);
            // An item with no related vendor prints a blank company column instead of failing.
            paginator.AddString(what: itemRec.RelatedVendor == null ? string.Empty : itemRec.RelatedVendor.Company, width: 30, alignment: HorizontalAlignment.Left);
            paginator.AddString(what: itemRec.Class, width: 4, alignment: HorizontalAlignment.Left);
            paginator.AddString(what: itemRec.Shelf, width: 6, alignment: HorizontalAlignment.Left);
            paginator.AddString(what: itemRec.UnitMeasurement, width: 4, alignment: HorizontalAlignment.Left);
            paginator.AddString(what: itemRec.Category, width: 4, alignment: HorizontalAlignment.Left);
            paginator.AddString(what: itemRec.SyntKathKerdXondr, width: 4, alignment: HorizontalAlignment.Left);
            paginator.AddString(what: itemRec.SyntKathKerdLian, width: 4, alignment: HorizontalAlignment.Left);
            // The item record is passed with the line, tying the printed row to its record.
            paginator.LineFinished(associatedRecord: itemRec);
        }
    }
}

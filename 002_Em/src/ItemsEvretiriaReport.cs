using System.Windows.Forms;

using EvriRio;
using EvriRio.Reports.Criteria;

namespace Em
{
    /// <summary>
    /// Printed stock index: one line per item that passes the user's criteria, in the criteria's
    /// sort order.
    /// </summary>
    class ItemsEvretiriaReport : EmReportBase
    {
        public ItemsEvretiriaReport(EmDatabase database)
            : base(database)
        {
            Caption = "Ευρετήρια Αποθήκης";
        }

        public class Criteria : BaseCriteriaItems
        {
            public Criteria(EmDatabase database, string caption)
                : base(database, caption, reportId: "itemsEvretiria")
            {
            }
        }

        private Criteria criteria;

        public override BaseCriteria CreateCriteria()
        {
            return new Criteria(database, Caption);
        }

        /// <summary>
        /// Only accepts the nested Criteria type, because onRun reads its SQL filter and order; any
        /// other type throws rather than printing an unfiltered list.
        /// </summary>
        public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
        {
            if (!(criteria is Criteria))
            {
                throw new System.ArgumentException("Criteria is wrong type");
            }
            this.criteria = (Criteria)criteria;
            return true;
        }

        /// <summary>
        /// Column widths here must match those in printMainRec, or the header and data columns
        /// drift apart.
        /// </summary>
        protected override void onHeaderNeeded(EvriRio.IReportPaginator paginator)
        {
            base.standardPageHeader(paginator);
            paginator.AddString(label: "Κωδικός", width: 18, align: HorizontalAlignment.Left);
            paginator.AddString(label: "Περιγραφή", width: 35, align: HorizontalAlignment.Left);
            paginator.AddString(label: "Προμ/τής", width: 10, align: HorizontalAlignment.Left);
            paginator.AddString(label: "Επωνυμία", width: 30, align: HorizontalAlignment.Left);
            paginator.AddString(label: "Oμαδ", width: 4, align: HorizontalAlignment.Left);
            paginator.AddString(label: "ΡΑΦΙ", width: 6, align: HorizontalAlignment.Left);
            paginator.AddString(label: "M.M.", width: 4, align: HorizontalAlignment.Left);
            paginator.AddString(label: "Κατγ", width: 4, align: HorizontalAlignment.Left);
            paginator.AddString(label: "ΣΚΚΧ", width: 4, align: HorizontalAlignment.Left);
            paginator.AddString(label: "ΣΚΚΛ", width: 4, align: HorizontalAlignment.Left);
            paginator.LineFinished();
            paginator.SeparatorLine(doubled: false);
        }

        /// <summary>
        /// Cancelling returns without calling ReportFinished. Progress runs 0..99, e.g. 3 of 4 done
        /// gives 300/4 = 75.
        /// </summary>
        protected override void onRun(IReportPaginator paginator)
        {
            var ids = database.Items.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
            for (int i = 0; i < ids.Count; ++i)
            {
                if (paginator.Canceled)
                {
                    return;
                }
                paginator.NotifyProgress((i * 100) / ids.Count);
                // An identity whose record no longer loads is skipped and prints no line.
                var r = (ItemRec)database.Items.LoadRec(ids[i]);
                if (r != null)
                {
                    printMainRec(paginator, r);
                }
            }
            paginator.ReportFinished();
        }

        private void printMainRec(IReportPaginator paginator, ItemRec itemRec)
        {
            paginator.AddString(label: itemRec.Item, width: 18, align: HorizontalAlignment.Left);
            paginator.AddString(label: itemRec.Descrip, width: 35, align: HorizontalAlignment.Left);
            paginator.AddString(label: itemRec.Supplier, width: 10, align: HorizontalAlignment.Left);
            // An item with no related vendor prints an empty company column instead of throwing.
            paginator.AddString(label: itemRec.RelatedVendor == null ? string.Empty : itemRec.RelatedVendor.Company, width: 30, align: HorizontalAlignment.Left);
            paginator.AddString(label: itemRec.Class, width: 4, align: HorizontalAlignment.Left);
            paginator.AddString(label: itemRec.Shelf, width: 6, align: HorizontalAlignment.Left);
            paginator.AddString(label: itemRec.UnitMeasurement, width: 4, align: HorizontalAlignment.Left);
            paginator.AddString(label: itemRec.Category, width: 4, align: HorizontalAlignment.Left);
            paginator.AddString(label: itemRec.SyntKathKerdXondr, width: 4, align: HorizontalAlignment.Left);
            paginator.AddString(label: itemRec.SyntKathKerdLian, width: 4, align: HorizontalAlignment.Left);
            paginator.LineFinished(rec: itemRec);
        }
    }
}

/*
 * Produces a report that lists each item matching the criteria, with its serial numbers and their
 * reference text underneath. Prepare stores the criteria, and onRun later reads them to load item
 * identities in the chosen filter and order. Each item record is passed to workOnItem, which loads
 * that item's serial numbers and prints a single row for each one. Items with no serial numbers
 * produce no output at all. The two header lines match the two row shapes: item code and
 * description, then serial number and reference.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;
using EvriRio.PrintForms;

namespace Em
{
    class ItemsSerialNumbersReport : EmReportBase
    {
        public ItemsSerialNumbersReport(EmDatabase database):base(database)
        {
            this.Caption="Σειριακοί Αριθμοί Ειδών";
        }

        #region ReportRangeBase Members
        public override BaseCriteria CreateCriteria()
        {
            // Prepare accepts only this nested Criteria type, so the criteria it receives should
            // come from here.
            return new Criteria(this.database, this.Caption);
        }

        /// <summary>
        /// This is set by Prepare and read by onRun and workOnItem, so Prepare must run before the
        /// report does.
        /// </summary>
        private Criteria criteria;
        public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
        {
            // Any other criteria type throws ArgumentException; otherwise Prepare always succeeds.
            if(!(criteria is Criteria))
                throw new ArgumentException("Criteria is wrong type");
            this.criteria=(Criteria) criteria;

            return true;
        }

        protected override void onHeaderNeeded(IReportPaginator paginator)
        {
            // Header column widths match the data rows: 18/35 for item lines and 18/40 for serial
            // lines.
            base.standardPageHeader(paginator);

            //headerLine1
            paginator.AddString("Κωδικός", 18, HorizontalAlignment.Left);
            paginator.AddString("Περιγραφή", 35, HorizontalAlignment.Left);
            paginator.LineFinished(null);

            //headerLine2
            paginator.AddString("Σειριακός", 18, HorizontalAlignment.Left);
            paginator.AddString("Αιτιολογία", 40, HorizontalAlignment.Left);
            paginator.LineFinished(null);
            paginator.SeparatorLine(false);
        }
        #endregion

        protected override void onRun(IReportPaginator paginator)
        {
            // All identities are loaded first so their Count is known for the progress percentage.
            List<PrimaryKey> identities=database.Items.LoadIdentities(criteria.GetSqlFilter(),criteria.GetSqlOrder()); ;
            for(int idx=0; idx<identities.Count; idx++)
            {
                // Cancellation is checked before each item and returns without calling
                // ReportFinished.
                if(paginator.Canceled)
                    return;

                // Integer percent: with 8 items, idx 3 gives 300/8 = 37; the loop never reports
                // 100.
                paginator.NotifyProgress((idx*100)/identities.Count);

                ItemRec itemRec=(ItemRec) database.Items.LoadRec(identities[idx]);
                // A null record is skipped without output.
                if(itemRec!=null)
                    workOnItem(paginator, itemRec);
            }
            paginator.ReportFinished();
        }

        private void workOnItem(IReportPaginator paginator, ItemRec itemRec)
        {
            // Serial numbers are filtered by this item's code, using the criteria's own serial
            // filter and order.
            List<PrimaryKey> snIdentities=database.ItemSerialNums.LoadIdentities(criteria.GetSerialNumsFilter(itemRec.Item),criteria.GetSerialNumsOrder());
            if(snIdentities.Count==0) //No serial nums for this item
                return;

            paginator.AddString(itemRec.Item, 18, HorizontalAlignment.Left);
            paginator.AddString(itemRec.Descrip, 35, HorizontalAlignment.Left);
            // Data lines pass their record to LineFinished, while header and spacer lines pass
            // null.
            paginator.LineFinished(itemRec);
            paginator.SeparatorLine(false);

            foreach(PrimaryKey snIndentity in snIdentities)
            {
                ItemSerialNumRec snRec=(ItemSerialNumRec) database.ItemSerialNums.LoadRec(snIndentity);
                if(snRec!=null)
                    this.workOnSerialNumber(paginator, itemRec, snRec);
            }
            // A separator followed by a line with nothing added closes each item's block.
            paginator.SeparatorLine(false);
            paginator.LineFinished(null);
        }

        private void workOnSerialNumber(IReportPaginator paginator, ItemRec itemRec, ItemSerialNumRec snRec)
        {
            paginator.AddString(snRec.SerialNum, 18, HorizontalAlignment.Left);
            paginator.AddString(snRec.Reference, 40, HorizontalAlignment.Left);
            paginator.LineFinished(snRec);
        }

        /// <summary>
        /// Adds only the fixed "itemSerialNumbers" name passed to the base; filters and ordering
        /// come from BaseCriteriaItemSerials.
        /// </summary>
        public class Criteria : BaseCriteriaItemSerials
        {

            public Criteria(EmDatabase database, string caption)
                : base(database, caption, "itemSerialNumbers")
            {

            }
        }
    }
}

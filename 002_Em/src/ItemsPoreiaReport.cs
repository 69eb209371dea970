/*
 * Prints one block of sales figures per item, comparing this year with last year, then a
 * grand-total line for all printed items. Prepare must run first, because it stores the criteria
 * that onRun and printMainRec read. onRun loads the matching item identities, loads each record
 * and hands it to printMainRec. printMainRec prints a row for each of the 12 months plus a
 * per-item total, and adds that item's yearly sums into the shared Totals instance. Totals prints
 * those sums after the loop.
 */
using System;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports.Criteria;

namespace Em
{
    class ItemsPoreiaReport : EmReportBase
    {
        /// <summary>
        /// Grand totals across every item that printMainRec did not skip; the difference properties
        /// are computed on each read rather than stored.
        /// </summary>
        class Totals
        {
            public decimal ThisYearQtys;
            public decimal LastYearQtys;

            public decimal ThisYearValues;
            public decimal LastYearValues;

            public decimal DifferenceQtys { get { return ThisYearQtys - LastYearQtys; } }
            /// <summary>
            /// Change relative to last year as a percentage, with 0 when last year is 0 to avoid
            /// dividing by zero. For example, last year 200 and this year 250 give a difference of
            /// 50 and 50 / 200 * 100 = 25.
            /// </summary>
            public decimal DifferenceQtysPercent { get { return (LastYearQtys == 0 ? 0 : DifferenceQtys / LastYearQtys) * 100; } }

            public decimal DifferenceValues { get { return ThisYearValues - LastYearValues; } }
            public decimal DifferenceValuesPercent { get { return (LastYearValues == 0 ? 0 : DifferenceValues / LastYearValues) * 100; } }

            public void Reset() { this.ThisYearQtys = this.LastYearQtys = this.ThisYearValues = this.LastYearValues = 0; }

            /// <summary>
            /// Quantities come before values here, while the printed columns put values first; the
            /// caller passes its arguments in this parameter order.
            /// </summary>
            public void Update(decimal thisYearQtys, decimal lastYearQtys, decimal thisYearValues, decimal lastYearValues)
            {
                this.ThisYearQtys += thisYearQtys;
                this.LastYearQtys += lastYearQtys;
                this.ThisYearValues += thisYearValues;
                this.LastYearValues += lastYearValues;
            }

            /// <summary>
            /// Prints the grand-total line between separators, using the same column widths as the
            /// page header so the figures line up. Every figure is printed with 2 decimals, not the
            /// company or item digit settings used for the per-item rows.
            /// </summary>
            public void Print(IReportPaginator paginator)
            {
                paginator.LineFinished(null);
                paginator.SeparatorLine(false);

                paginator.AddString("Γενικά σύνολα", 15, HorizontalAlignment.Left);

                paginator.AddDecimal(this.ThisYearValues, 14, 2);
                paginator.AddDecimal(this.LastYearValues, 14, 2);
                paginator.AddDecimal(this.DifferenceValues, 14, 2);
                paginator.AddDecimal(this.DifferenceValuesPercent, 7, 2);

                paginator.AddDecimal(this.ThisYearQtys, 14, 2);
                paginator.AddDecimal(this.LastYearQtys, 14, 2);
                paginator.AddDecimal(this.DifferenceQtys, 14, 2);
                paginator.AddDecimal(this.DifferenceQtysPercent, 7, 2);

                paginator.LineFinished(null);
                paginator.SeparatorLine(false);
            }
        }

        public class Criteria : BaseCriteriaItems
        {
            public Criteria(EmDatabase database, string caption)
                : base(database, caption, "itemsPoreiaPoliseon")
            {
                // When this flag is false, printMainRec leaves out items whose four yearly sums
                // are all zero.
                criteria.Add(new BooleanCriterio("Είδη χωρίς κίνηση", "ItemsWithoutTxns", false));
            }
            public bool ItemsWithoutTxns { get { return Cv.ToBool(this["ItemsWithoutTxns"]); } }
        }

        Totals totals;
        Criteria criteria;

        public ItemsPoreiaReport(EmDatabase database)
            : base(database)
        {
            this.Caption = "Πορεία Πωλήσεων";
        }

        public override BaseCriteria CreateCriteria() { return new Criteria(this.database, this.Caption); }

        /// <summary>
        /// Rejects criteria objects of any other type, since onRun and printMainRec read
        /// ItemsWithoutTxns from the stored Criteria.
        /// </summary>
        public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
        {
            if (!(criteria is Criteria)) throw new ArgumentException("Criteria is wrong type");
            this.criteria = (Criteria)criteria;
            return true;
        }

        /// <summary>
        /// Column titles and widths (15, then 14/14/14/7 for values and again for quantities) must
        /// match the widths used in printMainRec and Totals.Print, or the columns will not line up.
        /// </summary>
        protected override void onHeaderNeeded(IReportPaginator paginator)
        {
            base.standardPageHeader(paginator);

            paginator.AddString("Περίοδος", 15, HorizontalAlignment.Left);

            paginator.AddString("Φετ. Τζίρος", 14, HorizontalAlignment.Left);
            paginator.AddString("Περσ. Τζίρος", 14, HorizontalAlignment.Left);
            paginator.AddString("Διαφορά", 14, HorizontalAlignment.Left);
            paginator.AddString("Ποσοστό", 7, HorizontalAlignment.Left);

            paginator.AddString("Φετ. Ποσότ.", 14, HorizontalAlignment.Left);
            paginator.AddString("Περσ. Ποσότ.", 14, HorizontalAlignment.Left);
            paginator.AddString("Διαφορά", 14, HorizontalAlignment.Left);
            paginator.AddString("Ποσοστό", 7, HorizontalAlignment.Left);

            paginator.LineFinished(null);
            paginator.SeparatorLine(false);
        }

        protected override void onRun(IReportPaginator paginator)
        {
            // A fresh Totals for each run, so a repeated run does not add onto the previous sums.
            this.totals = new Totals();

            var ids = database.Items.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
            for (var i = 0; i < ids.Count; i++)
            {
                // A cancelled run returns here, so neither the grand totals nor ReportFinished are
                // emitted.
                if (paginator.Canceled) return;
                // Integer progress from 0 up to below 100. With 3 items the reported values are 0,
                // 33 and 66. An empty list never enters the loop, so the division by Count cannot
                // hit zero.
                paginator.NotifyProgress(i * 100 / ids.Count);

                var rec = (ItemRec)database.Items.LoadRec(ids[i]);
                if (rec != null) printMainRec(paginator, rec);
            }
            totals.Print(paginator);
            paginator.ReportFinished();
        }

        void printMainRec(IReportPaginator paginator, ItemRec itemRec)
        {
            decimal itemThisYearValues = 0;
            decimal itemLastYearValues = 0;

            decimal itemThisYearQtys = 0;
            decimal itemLastYearQtys = 0;

            // Sums the whole year before printing anything, so the skip test below can drop the
            // item. Slots 0 to 11 feed the this-year sums and slots 12 to 23 feed the last-year
            // sums.
            for (var m = 0; m < 12; m++)
            {
                itemThisYearValues += QuarofenStr.GetMonthlySum(itemRec.IstorikoValues, m);
                itemLastYearValues += QuarofenStr.GetMonthlySum(itemRec.IstorikoValues, m + 12);

                itemThisYearQtys += QuarofenStr.GetMonthlySum(itemRec.IstorikoQtys, m);
                itemLastYearQtys += QuarofenStr.GetMonthlySum(itemRec.IstorikoQtys, m + 12);
            }


            // An item is skipped only when all four yearly sums are zero. A skipped item prints
            // nothing and adds nothing to the grand totals.
            if (!criteria.ItemsWithoutTxns && itemThisYearValues == 0 && itemLastYearValues == 0 && itemThisYearQtys == 0 && itemLastYearQtys == 0) return;

            paginator.AddString("Είδος " + itemRec.Item + " " + itemRec.Descrip, 100, HorizontalAlignment.Left);
            // The heading line passes the item record to LineFinished, while the month and total
            // lines pass null.
            paginator.LineFinished(itemRec);
            paginator.SeparatorLine(false);

            for (var m = 0; m < 12; m++)
            {
                var thisYearValues = QuarofenStr.GetMonthlySum(itemRec.IstorikoValues, m);
                var lastYearValues = QuarofenStr.GetMonthlySum(itemRec.IstorikoValues, m + 12);

                var thisYearQtys = QuarofenStr.GetMonthlySum(itemRec.IstorikoQtys, m);
                var lastYearQtys = QuarofenStr.GetMonthlySum(itemRec.IstorikoQtys, m + 12);

                var differenceValues = thisYearValues - lastYearValues;
                var differencePercentValues = (lastYearValues == 0 ? 0 : differenceValues / lastYearValues) * 100;

                var differenceQtys = thisYearQtys - lastYearQtys;
                var differencePercentQtys = (lastYearQtys == 0 ? 0 : differenceQtys / lastYearQtys) * 100;

                // m runs from 0 to 11, so it indexes Months directly, in the same order as the
                // history slots.
                paginator.AddString(QuarofenUi.Months[m], 15, HorizontalAlignment.Left);

                // Values use the company's value digit setting, while quantities below use the
                // item's own Dekadika.
                paginator.AddDecimal(thisYearValues, 14, database.CompanySettings.ValueDecimalDigits);
                paginator.AddDecimal(lastYearValues, 14, database.CompanySettings.ValueDecimalDigits);
                paginator.AddDecimal(differenceValues, 14, database.CompanySettings.ValueDecimalDigits);
                paginator.AddDecimal(differencePercentValues, 7, 2);

                paginator.AddDecimal(thisYearQtys, 14, itemRec.Dekadika);
                paginator.AddDecimal(lastYearQtys, 14, itemRec.Dekadika);
                paginator.AddDecimal(differenceQtys, 14, itemRec.Dekadika);
                paginator.AddDecimal(differencePercentQtys, 7, 2);

                paginator.LineFinished(null);
            }

            // The item total reuses the yearly sums from the first loop, with the same
            // zero-guarded percentage rule as the monthly rows.
            var totalDifferenceValues = itemThisYearValues - itemLastYearValues;
            var totalDifferencePercentValues = (itemLastYearValues == 0 ? 0 : totalDifferenceValues / itemLastYearValues) * 100;

            var totalDifferenceQtys = itemThisYearQtys - itemLastYearQtys;
            var totalDifferencePercentQtys = (itemLastYearQtys == 0 ? 0 : totalDifferenceQtys / itemLastYearQtys) * 100;

            paginator.AddString("Σύνολο", 15, HorizontalAlignment.Left);

            paginator.AddDecimal(itemThisYearValues, 14, database.CompanySettings.ValueDecimalDigits);
            paginator.AddDecimal(itemLastYearValues, 14, database.CompanySettings.ValueDecimalDigits);
            paginator.AddDecimal(totalDifferenceValues, 14, database.CompanySettings.ValueDecimalDigits);
            paginator.AddDecimal(totalDifferencePercentValues, 7, 2);

            paginator.AddDecimal(itemThisYearQtys, 14, itemRec.Dekadika);
            paginator.AddDecimal(itemLastYearQtys, 14, itemRec.Dekadika);
            paginator.AddDecimal(totalDifferenceQtys, 14, itemRec.Dekadika);
            paginator.AddDecimal(totalDifferencePercentQtys, 7, 2);

            paginator.LineFinished(null);
            paginator.SeparatorLine(false);

            // Adds this item's yearly sums into the grand totals, only after the item has actually
            // been printed.
            totals.Update(itemThisYearQtys, itemLastYearQtys, itemThisYearValues, itemLastYearValues);
        }
    }
}

/*
 * Report that shows one Package for a month: the caption joins the package month and year, each
 * page header adds the package header after the standard one, and the body is the package data.
 */
using System.Windows.Forms;

using EvriRio;

namespace Kepyo.MYF {
    public class MyfReport : ReportBase {
        private Package package;

        public MyfReport(Package package) {
            this.package = package;

            Caption = "Μ.Υ.Φ., " + package.Month + "-" + package.Year;
        }

        protected override void onHeaderNeeded(IReportPaginator paginator) {
            standardPageHeader(paginator);
            package.PrintHeader(paginator);
        }

        protected override void onRun(IReportPaginator paginator) {
            package.PrintData(paginator);
            paginator.ReportFinished();
        }
    }
}

/*
 * Base class for reports. ReportRun routes the paginator's header and footer requests to
 * onHeaderNeeded and onFooterNeeded, then calls onBeforeRun, onRun and onAfterRun in that order.
 * Subclasses override CreateCriteria, Prepare and onRun to supply criteria and content. The
 * default hooks do nothing except call BeforeReport and AfterReport on the paginator.
 * standardPageHeader builds a header from the public fields and is available to header overrides.
 */
using System;
using EvriRio.Reports.Criteria;
using System.Windows.Forms;

namespace EvriRio {
    public class ReportBase {
        #region public local operations
        public ReportBase() {
        }

        public virtual BaseCriteria CreateCriteria() {
            return new BaseCriteria(null, null, null);
        }

        public virtual bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm) {
            return true;
        }

        public void ReportRun(IReportPaginator paginator) {
            // The handlers are subscribed before any run phase, so header or footer requests
            // raised from BeforeReport onward reach the overrides.
            paginator.HeaderNeeded += new PaginatorHeaderEventHandler(paginator_HeaderNeeded);
            paginator.FooterNeeded += new PaginatorFooterEventHandler(paginator_FooterNeeded);
            onBeforeRun(paginator);
            onRun(paginator);
            onAfterRun(paginator);
        }
        #endregion

        #region private event handlers
        private void paginator_HeaderNeeded(object sender) {
            // The sender must be the paginator itself, or this cast throws.
            IReportPaginator paginator = (IReportPaginator)sender;
            onHeaderNeeded(paginator);
        }
        private void paginator_FooterNeeded(object sender, bool reportFinished) {
            IReportPaginator paginator = (IReportPaginator)sender;
            onFooterNeeded(paginator, reportFinished);
        }
        #endregion

        #region protected
        protected virtual void onRun(IReportPaginator paginator) {

        }
        protected virtual void onHeaderNeeded(IReportPaginator paginator) {
        }
        protected virtual void onFooterNeeded(IReportPaginator paginator, bool reportFinished) {
        }
        protected virtual void onBeforeRun(IReportPaginator paginator) {
            // An override that does not call the base version skips paginator.BeforeReport; the
            // same holds for onAfterRun and AfterReport.
            paginator.BeforeReport();
        }
        protected virtual void onAfterRun(IReportPaginator paginator) {
            paginator.AfterReport();
        }

        protected virtual void standardPageHeader(IReportPaginator paginator) {
            // Missing or empty headers are replaced with one default line. This assignment changes
            // the public field itself, so it also applies to later pages.
            if (CompanyHeaders == null || CompanyHeaders.Length == 0) {
                CompanyHeaders = new String[] { "ΦΟΙΝΙΞ Windows" };
            }
            // The first line carries the date and page number on the right. Later lines have an
            // empty right side, and the loop stops at the first null or empty entry after the
            // first line. For example, {"A", "", "B"} prints only "A".
            for (int n = 0; n < CompanyHeaders.Length; ++n) {
                String rt;
                if (n == 0) {
                    rt = Cv.ToString(DateTime.Today) + "  Σελ. " + paginator.PageNo;
                } else {
                    rt = String.Empty;
                    if (CompanyHeaders[n] == null || CompanyHeaders[n].Length == 0)
                        break;
                }
                paginator.JustifiedLine(CompanyHeaders[n], String.Empty, rt);
            }
            // The caption goes in the middle argument, and LineFinished(null) ends the header
            // block.
            paginator.JustifiedLine(String.Empty, Caption, String.Empty);
            paginator.LineFinished(null);
        }
        #endregion       
        #region public vars
        public String Caption = String.Empty;
        public String[] CompanyHeaders = new String[0];
        public Boolean Landscape = true;
        public string FontName = "Tahoma";
        public float FontSize = 9;
        #endregion
    }
}

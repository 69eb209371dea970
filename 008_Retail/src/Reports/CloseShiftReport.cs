/*
 * Prints a shift-closing slip for one register, comparing the counted drawer cash with the
 * register's expected cash. The register record and the counted amount come in through the
 * constructor. onRun prints the receipt header, the identity lines, the opening cash, the shift
 * sales and cash movements, and finally the expected, counted and difference lines. Two dataLine
 * overloads format every caption/value row.
 */
using System;
using System.Windows.Forms;
using Em;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;

namespace Retail.Reports {
    class CloseShiftReport : ReportBase {
        private RetailRegisterRec register;
        private decimal cashInDrawer;

        public CloseShiftReport(RetailRegisterRec register, decimal cashInDrawer) : base() {
            this.Caption = "Κλείσιμο Βάρδιας";
            this.Landscape = false;
            this.register = register;
            this.cashInDrawer = cashInDrawer;
        }

        protected override void onRun(IReportPaginator paginator) {
            for (int i = 1; i <= 6; i++) {
                string s = register.GetReceiptHeader(i);
                if (s != null && s.Length > 0) {
                    paginator.JustifiedLine(null, s, null);
                }
            }

            paginator.LineFinished(null);

            paginator.JustifiedLine("", "ΚΛΕΙΣΙΜΟ ΒΑΡΔΙΑΣ", "");
            paginator.SeparatorLine(false);

            dataLine(paginator, "Ταμειακή", register.RegNo);
            dataLine(paginator, "Ταμίας", register.ShiftCashier);
            // The date and time come from the clock when the slip is printed, not from the
            // register.
            dataLine(paginator, "Ημ/νία", Cv.ToString(DateTime.Now));
            dataLine(paginator, "Ωρα", DateTime.Now.ToString("HH:mm"));

            paginator.SeparatorLine(false);
            dataLine(paginator, "Αρχικό ταμείο", register.ShiftInitialCash);

            paginator.SeparatorLine(false);
            // The count is turned into text, so it goes through the string overload of dataLine.
            // The amounts use the decimal overload, which prints two decimals.
            dataLine(paginator, "Συναλλαγές", register.ShiftSalesCount.ToString());
            dataLine(paginator, "Αξία συν/γών", register.ShiftSalesTotal);
            dataLine(paginator, "Με κάρτες", register.ShiftSalesCard);
            dataLine(paginator, "Με μετρητά", register.ShiftSalesCash);
            dataLine(paginator, "Αναλήψεις", register.ShiftWithdrawals);
            dataLine(paginator, "Καταθέσεις", register.ShiftDeposits);

            paginator.SeparatorLine(false);
            dataLine(paginator, "Αναμενόμενο ταμείο", register.ShiftExpectedCash);
            dataLine(paginator, "Καταμέτρηση ταμείου", cashInDrawer);
            // Difference is counted cash minus expected cash, so a shortage comes out negative.
            // For example, 95.00 counted against 100.00 expected gives -5.00.
            dataLine(paginator, "Διαφορά", cashInDrawer - register.ShiftExpectedCash);

            paginator.JustifiedLine(null, " ", null);
            paginator.JustifiedLine(null, " ", null);
            paginator.JustifiedLine(null, " ", null);
            paginator.JustifiedLine(null, ".", null);
            paginator.ReportFinished();
        }

        /// <summary>
        /// Both overloads print an 18-wide caption and a 12-wide value column, then finish the
        /// line.
        /// </summary>
        private void dataLine(IReportPaginator paginator, string caption, string data) {
            paginator.AddString(caption, 18, HorizontalAlignment.Left);
            paginator.AddString(data, 12, HorizontalAlignment.Left);
            paginator.LineFinished(null);
        }

        private void dataLine(IReportPaginator paginator, string caption, decimal amt) {
            paginator.AddString(caption, 18, HorizontalAlignment.Left);
            paginator.AddDecimal(amt, 12, 2);
            paginator.LineFinished(null);
        }
    }
}

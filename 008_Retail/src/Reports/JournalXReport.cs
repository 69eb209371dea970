/*
 * Prints an X journal: one line per sale in a register batch, followed by their total. Prepare
 * must run first. It loads the register and the batch's sales into fields that the header and body
 * both read. onHeaderNeeded prints the receipt header, the register details with the current date
 * and time, the sale count and the column captions. onRun prints one line per sale and adds each
 * amount to total, then prints the totals row.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Em;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;

namespace Retail.Reports {
    class JournalXReport : ReportBase {
        private Retail.AppModel.App app;
        private string regno;
        private int batchNo;
        /// <summary>
        /// The batch's sales, filled by Prepare and read by both onHeaderNeeded and onRun.
        /// </summary>
        private List<RetailSaleRec> recs;
        private RetailRegisterRec register;
        /// <summary>
        /// Sum of InvoiceAmount over the printed lines. It is reset at the start of onRun.
        /// </summary>
        private decimal total;

        public JournalXReport(Retail.AppModel.App app, string regno, int batchNo) : base() {
            this.app = app;
            this.Caption = "Ημερολόγιο Χ";
            this.regno = regno;
            this.batchNo = batchNo;
            this.Landscape = false;
            this.FontSize = 8.0f;
        }

        /// <summary>
        /// Loads the data before handing over to the base Prepare. A missing register throws an
        /// exception. A batch with no sales leaves recs empty, so only the headers and a zero total
        /// are printed.
        /// </summary>
        public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm) {
            this.register = app.Environment.EmDatabase.RetailRegisters.LoadRec(regno);
            if (this.register == null) {
                throw new Exception("Η ταμειακή δεν βρέθηκε");
            }

            recs = new List<RetailSaleRec>();
            // The register number goes through the driver's FormatString before it is placed in
            // the filter. batchNo is an int and is appended as is.
            string where = "REGNO = " + app.Environment.EmDatabase.Driver.FormatString(regno) +
                " AND BATCHNO = " + batchNo.ToString();
            // Lines come out in invoice-number order within the batch.
            string order = "BATCHNO, INVNO";
            app.Environment.EmDatabase.RetailSales.LoadMany(where, order, null, recs, 0);

            return base.Prepare(criteria, output, ownerForm);
        }

        /// <summary>
        /// Reads recs.Count, so it depends on Prepare having filled recs.
        /// </summary>
        protected override void onHeaderNeeded(IReportPaginator paginator) {
            if (this.register != null) {
                for (int i = 1; i <= 6; i++) {
                    string s = register.GetReceiptHeader(i);
                    if (s != null && s.Length > 0) {
                        paginator.JustifiedLine(null, s, null);
                    }
                }
                paginator.LineFinished(null);
            }

            paginator.JustifiedLine("", "ΗΜΕΡΟΛΟΓΙΟ Χ", "");
            paginator.SeparatorLine(false);

            paginator.AddString("Ταμειακή", 12, HorizontalAlignment.Left);
            paginator.AddString(regno, 15, HorizontalAlignment.Left);
            paginator.LineFinished(null);

            paginator.AddString("Ημ/νία", 12, HorizontalAlignment.Left);
            // The date and time printed are when the header is produced, not when the sales were
            // made.
            paginator.AddDate(DateTime.Now, 8);
            paginator.LineFinished(null);

            paginator.AddString("Ωρα", 12, HorizontalAlignment.Left);
            paginator.AddString(DateTime.Now.ToString("HH:mm"), 5, HorizontalAlignment.Left);
            paginator.LineFinished(null);

            paginator.AddString("Συναλλαγές", 12, HorizontalAlignment.Left);
            paginator.AddString(recs.Count.ToString(), 10, HorizontalAlignment.Left);
            paginator.LineFinished(null);

            paginator.SeparatorLine(false);
            // The caption widths 8, 5, 9 and 12 equal the widths printLine uses for date, time,
            // number and amount.
            paginator.AddString("Ημ/νία", 8, HorizontalAlignment.Left);
            paginator.AddString("Ωρα", 5, HorizontalAlignment.Left);
            paginator.AddString("Αριθμός", 9, HorizontalAlignment.Right);
            paginator.AddString("Αξία", 12, HorizontalAlignment.Right);
            paginator.LineFinished(null);
            paginator.SeparatorLine(false);
        }

        protected override void onRun(IReportPaginator paginator) {
            total = 0;
            foreach (RetailSaleRec rec in recs) {
                printLine(paginator, rec);
            }

            printTotals(paginator);

            paginator.JustifiedLine(null, " ", null);
            paginator.JustifiedLine(null, " ", null);
            paginator.JustifiedLine(null, " ", null);
            paginator.JustifiedLine(null, ".", null);
            paginator.ReportFinished();
        }

        private void printLine(IReportPaginator paginator, RetailSaleRec rec) {
            paginator.AddDate(rec.InvDate, 8);
            // The time is cut with QuarofenStr.SubStr(…, 0, 5) to fit the 5-wide column.
            paginator.AddString(QuarofenStr.SubStr(rec.InvTime, 0, 5), 5, HorizontalAlignment.Left);
            paginator.AddInteger(rec.InvNo, 9);
            paginator.AddDecimal(rec.InvoiceAmount, 12, 2);
            paginator.LineFinished(null);

            // Each printed sale adds to total. For example, sales of 12.50 and 7.50 give a total
            // line of 20.00.
            total += rec.InvoiceAmount;
        }

        private void printTotals(IReportPaginator paginator) {
            paginator.SeparatorLine(false);

            paginator.AddString("Σύνολo", 8, HorizontalAlignment.Left);
            // Empty cells fill the time and number columns so that the total lands under the
            // 12-wide amount column.
            paginator.AddEmptyCell(5);
            paginator.AddEmptyCell(9);
            paginator.AddDecimal(total, 12, 2);
            paginator.LineFinished(null);
        }
    }
}

/*
 * Prints a Z report (end-of-batch tax summary) for one register batch. The constructor only stores
 * the register number and batch number. onRun loads the batch record and writes it to the
 * paginator from top to bottom: optional receipt header lines, batch details, then a table of
 * eight tax slots. The table rows build running sums, which fill the final totals row. Each run
 * resets these sums before use.
 */
using System;
using System.Windows.Forms;
using Em;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;

namespace Retail.Reports {
    class BatchZReport : ReportBase {
        private Retail.AppModel.App app;
        private string regno;
        private int batchNo;
        
        /// <summary>
        /// Running sums of the sub, tax and mixed columns over the eight slots. onRun fills them
        /// and prints them in the totals row.
        /// </summary>
        private decimal taxTotal;
        private decimal subTotal;
        private decimal mixedTotal;

        /// <summary>
        /// Keeps only the key of the batch to print. Nothing is loaded until onRun.
        /// </summary>
        public BatchZReport(Retail.AppModel.App app, string regno, int batchNo) : base() {
            this.Caption = "Δελτίο Ζ";
            this.app = app;
            this.regno = regno;
            this.batchNo = batchNo;
            this.Landscape = false;
            this.FontSize = 8.0f;
        }

        protected override void onRun(IReportPaginator paginator) {
            // Looks up the batch by register number and batch number. If no record is found, an
            // exception stops the report before anything is printed.
            RetailBatchRec rec = app.Environment.EmDatabase.RetailBatches.LoadRec(regno, batchNo);
            if (rec == null) {
                throw new Exception("Η εγγραφή πακέτου Ζ δεν βρέθηκε!");
            }

            // επικεφαλίδα
            if (rec.RelatedRegister != null) {
                // Prints receipt header slots 1 to 6 in order and skips any that are null or
                // empty. The whole block, including its closing line, is left out when the batch
                // has no related register.
                for (int i = 1; i <= 6; i++) {
                    string s = rec.RelatedRegister.GetReceiptHeader(i);
                    if (s != null && s.Length > 0) {
                        paginator.JustifiedLine(null, s, null);
                    }
                }
                paginator.LineFinished(null);
            }

            paginator.JustifiedLine(null, "ΔΕΛΤΙΟ Z", null);
            paginator.SeparatorLine(false);

            paginator.AddString("Ταμειακή", 12, HorizontalAlignment.Left);
            paginator.AddString(rec.RegNo, 15, HorizontalAlignment.Left);
            paginator.LineFinished(null);

            paginator.AddString("Ημ/νία", 12, HorizontalAlignment.Left);
            paginator.AddDate(rec.InvDate, 8);
            paginator.LineFinished(null);

            paginator.AddString("Ωρα", 12, HorizontalAlignment.Left);
            paginator.AddString(rec.InvTime, 5, HorizontalAlignment.Left);
            paginator.LineFinished(null);

            paginator.AddString("Αριθμός Ζ", 12, HorizontalAlignment.Left);
            paginator.AddString(rec.BatchNo.ToString(), 15, HorizontalAlignment.Left);
            paginator.LineFinished(null);

            paginator.AddString("Συναλλαγές", 12, HorizontalAlignment.Left);
            paginator.AddString(rec.TxnCount.ToString(), 15, HorizontalAlignment.Left);
            paginator.LineFinished(null);

            paginator.SeparatorLine(false);
            // The header widths 6, 10, 9 and 10 equal the AddDecimal widths of each slot row and
            // of the totals row, so the columns line up.
            paginator.AddString("ΦΠΑ%", 6, HorizontalAlignment.Right);
            paginator.AddString("Καθ. αξία", 10, HorizontalAlignment.Right);
            paginator.AddString("Αξία ΦΠΑ", 9, HorizontalAlignment.Right);
            paginator.AddString("Σύνολο", 10, HorizontalAlignment.Right);
            paginator.LineFinished(null);
            paginator.SeparatorLine(false);

            // The sums are reset so that a second run of the same report does not add onto the
            // first.
            subTotal = 0;
            taxTotal = 0;
            mixedTotal = 0;
            // All eight slots are printed whether they hold values or not, and each one feeds the
            // sums. For example, sub values of 10.00 and 20.00 in slots 1 and 2, with the rest
            // zero, give a subTotal of 30.00.
            for (int i = 1; i <= 8; i++) {
                paginator.AddDecimal(rec.GetPercent(i), 6, 2);
                paginator.AddDecimal(rec.GetSub(i), 10, 2);
                paginator.AddDecimal(rec.GetTax(i), 9, 2);
                paginator.AddDecimal(rec.GetMixed(i), 10, 2);
                paginator.LineFinished(null);

                subTotal += rec.GetSub(i);
                taxTotal += rec.GetTax(i);
                mixedTotal += rec.GetMixed(i);
            }

            paginator.SeparatorLine(false);
            // The totals label takes the 6-wide percent column, so the three sums sit under their
            // headings.
            paginator.AddString("Σύνολο", 6, HorizontalAlignment.Left);
            paginator.AddDecimal(subTotal, 10, 2);
            paginator.AddDecimal(taxTotal, 9, 2);
            paginator.AddDecimal(mixedTotal, 10, 2);
            paginator.LineFinished(null);

            // Three blank lines and a dot line close the printout. ReportFinished is called last,
            // after all content has been added.
            paginator.JustifiedLine(null, " ", null);
            paginator.JustifiedLine(null, " ", null);
            paginator.JustifiedLine(null, " ", null);
            paginator.JustifiedLine(null, ".", null);
            paginator.ReportFinished();
        }
    }
}

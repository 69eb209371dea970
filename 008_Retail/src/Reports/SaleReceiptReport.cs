/*
 * Lays out a retail receipt on the report paginator in portrait, at font size 8. onRun prints the
 * header, one block per sale line and the footer, then ends the report. The header holds the
 * register header lines, title, register, date, number, time and column captions. The footer holds
 * totals, tax, payments and register footer lines. Each row is built cell by cell with fixed
 * widths and closed by LineFinished.
 */
using System.Windows.Forms;
using Em;
using EvriRio;

namespace Retail.Reports
{
    class SaleReceiptReport : ReportBase
    {
        EmEnvironment environment;
        RetailSaleRec saleRec;

        public SaleReceiptReport(EmEnvironment environment, RetailSaleRec saleRec)
        {
            this.environment = environment;
            this.saleRec = saleRec;

            this.Landscape = false;
            this.FontSize = 8;
        }

        protected override void onRun(IReportPaginator paginator)
        {
            printHeader(paginator);

            foreach (RetailSaleLineRec line in saleRec.Lines)
                printLine(paginator, line);

            printFooter(paginator);

            paginator.ReportFinished();
        }

        private void printHeader(IReportPaginator paginator)
        {
            if (saleRec.RelatedRegister != null)
            {
                for (int i = 1; i <= 6; i++)
                {
                    string header = saleRec.RelatedRegister.GetReceiptHeader(i);
                    if (header != null && header.Length > 0)
                        paginator.JustifiedLine(null, header, null);
                }

                paginator.LineFinished(null);
            }

            paginator.JustifiedLine(null, "Απόδειξη Λιανικής Πώλησης", null);
            paginator.LineFinished(null);

            paginator.AddString("Ταμειακή", 8, HorizontalAlignment.Left);
            paginator.AddString(saleRec.RegNo, 9);
            paginator.AddString("Ημ/νία", 8);
            paginator.AddDate(saleRec.InvDate, 9);
            paginator.LineFinished(null);

            paginator.AddString("Αριθμός", 8, HorizontalAlignment.Left);
            paginator.AddString(saleRec.InvNo.ToString(), 9);
            paginator.AddString("Ωρα", 8);
            paginator.AddString(saleRec.InvTime, 9);
            paginator.LineFinished(null);

            paginator.SeparatorLine();

            paginator.AddString("Είδος", 20);
            paginator.LineFinished(null);

            paginator.AddString("Ποσότ.", 5);
            paginator.AddString("Τιμή", 8, HorizontalAlignment.Right);
            paginator.AddString("Εκπτ%", 6, HorizontalAlignment.Right);
            paginator.AddString("ΦΠΑ%", 6, HorizontalAlignment.Right);
            paginator.AddString("Σύνολο", 8, HorizontalAlignment.Right);
            paginator.LineFinished(null);

            paginator.SeparatorLine();
        }

        /// <summary>
        /// Each sale line prints its description on its own row, omitted when empty. A figures row
        /// follows with quantity, unit price, discount percent, VAT percent and line total,
        /// matching the column captions from printHeader.
        /// </summary>
        private void printLine(IReportPaginator paginator, RetailSaleLineRec line)
        {
            if (line.Descrip.Length > 0)
            {
                paginator.AddString(line.Descrip, 30, HorizontalAlignment.Left);
                paginator.LineFinished(null);
            }

            decimal taxPercentage = environment.EmDatabase.VatCategories.GetPercentageOrZero(line.TaxCode);

            paginator.AddDecimal(line.Qty, 5, -1);
            paginator.AddDecimal(line.MixedUnitPrice, 8, 2);
            paginator.AddDecimal(line.DiscountPerCent, 6, 2);
            paginator.AddDecimal(taxPercentage, 6, 2);
            paginator.AddDecimal(line.MixedExtPrice, 8, 2);
            paginator.LineFinished(null);
        }

        private void printFooter(IReportPaginator paginator)
        {
            paginator.SeparatorLine();

            captionAmountLine(paginator, "Γενικό Σύνολο", saleRec.InvoiceAmount);
            paginator.LineFinished(null);

            for (int i = 1; i <= 8; i++)
            {
                decimal taxPercentage = environment.EmDatabase.VatCategories.GetPercentageOrZero(i.ToString());
                decimal taxAmount = saleRec.GetTax(i);

                if (taxAmount != 0)
                    captionAmountLine(paginator, "Αξία ΦΠΑ " + Cv.ToString(taxPercentage) + "%", taxAmount);
            }

            if (saleRec.PaidCard > 0)
                captionAmountLine(paginator, "Κάρτα", saleRec.PaidCard);

            if (saleRec.CashReceived > 0)
                captionAmountLine(paginator, "Μετρητά", saleRec.CashReceived);

            if (saleRec.ChangeDue > 0)
                captionAmountLine(paginator, "Ρέστα", saleRec.ChangeDue);

            paginator.LineFinished(null);

            if (saleRec.RelatedRegister != null)
            {
                for (int i = 1; i <= 3; i++)
                {
                    string footer = saleRec.RelatedRegister.GetReceiptFooter(i);
                    if (footer != null && footer.Length > 0)
                        paginator.JustifiedLine(null, footer, null);
                }
            }

            paginator.JustifiedLine(null, " ", null);
            paginator.JustifiedLine(null, " ", null);
            paginator.JustifiedLine(null, " ", null);
            paginator.JustifiedLine(null, ".", null);
        }

        /// <summary>
        /// Puts the caption in a 22-wide left-aligned cell, then three one-wide empty cells, then
        /// the amount in 8 with 2 decimals. The line is ended here, so callers need not call
        /// LineFinished.
        /// </summary>
        private void captionAmountLine(IReportPaginator paginator, string caption, decimal amt)
        {
            paginator.AddString(caption, 22, HorizontalAlignment.Left);
            paginator.AddEmptyCell(1);
            paginator.AddEmptyCell(1);
            paginator.AddEmptyCell(1);
            paginator.AddDecimal(amt, 8, 2);
            paginator.LineFinished(null);
        }
    }
}

/*
 * Holds one grouped expense row per counterparty and moves it between memory, the Gsis XML node
 * named expense, and a paginated report. The XML pair writes and reads the same child names,
 * except that Company is neither written nor read. The print methods share column widths, and
 * UpdateTotals builds running sums for PrintTotals that treat credit rows as negative.
 */
using System;
using System.Windows.Forms;
using EvriRio;
using EvriRio.XML;
using XML = EvriRio.XML;

namespace Kepyo.MYF
{
    public class GroupedExpense
    {
        public string Afm;
        public string Company;
        public decimal AmountWithoutVat;
        public decimal VatAmount;
        public int InvoicesCount;
        /// <summary>
        /// Written as the note element and subtracted rather than added in UpdateTotals.
        /// </summary>
        public bool IsCredit;
        /// <summary>
        /// Stored as the inverse of the obliged column printed by PrintData: true here prints the
        /// negative answer.
        /// </summary>
        public bool NonObliged;
        public DateTime Date;

        public XML.Node ToGsisXmlNode()
        {
            XML.Node result = new XML.Node("expense");
            result.Children.Add(new XML.Node("afm", TypeFormatter.FormatAfm(this.Afm)));
            result.Children.Add(new XML.Node("amount", TypeFormatter.FormatDecimal(this.AmountWithoutVat)));
            result.Children.Add(new XML.Node("tax", TypeFormatter.FormatDecimal(this.VatAmount)));
            result.Children.Add(new XML.Node("invoices", this.InvoicesCount.ToString()));
            // The two flags go out through FormatNote and FormatNonObl and are read back by
            // ParseNote and ParseNonObl.
            result.Children.Add(new XML.Node("note", TypeFormatter.FormatNote(this.IsCredit)));
            result.Children.Add(new XML.Node("nonObl", TypeFormatter.FormatNonObl(this.NonObliged)));
            result.Children.Add(new XML.Node("date", TypeFormatter.FormatDate(this.Date)));
            return result;
        }

        public void FromGsisXmlNode(XML.Node node)
        {
            // A wrong node name throws. All fields are reset first, so missing children leave
            // defaults, and Company always ends up empty because the XML has no element for it.
            if (node.Name != "expense") throw new Exception("GroupedExpense: expected an XML node named 'expense', not '" + node.Name + "'");

            this.Afm = string.Empty;
            this.Company = string.Empty;
            this.AmountWithoutVat = 0;
            this.VatAmount = 0;
            this.InvoicesCount = 0;
            this.IsCredit = false;
            this.NonObliged = false;
            this.Date = DateTime.MinValue;

            XML.Node propertyNode;

            if ((propertyNode = node.Children.FindByName("afm")) != null) this.Afm = propertyNode.Text;
            if ((propertyNode = node.Children.FindByName("amount")) != null)
                this.AmountWithoutVat = TypeFormatter.ParseDecimal(propertyNode.Text);
            if ((propertyNode = node.Children.FindByName("tax")) != null)
                this.VatAmount = TypeFormatter.ParseDecimal(propertyNode.Text);
            if ((propertyNode = node.Children.FindByName("invoices")) != null)
                this.InvoicesCount = TypeFormatter.ParseInt(propertyNode.Text);
            if ((propertyNode = node.Children.FindByName("note")) != null)
                this.IsCredit = TypeFormatter.ParseNote(propertyNode.Text);
            if ((propertyNode = node.Children.FindByName("nonObl")) != null)
                this.NonObliged = TypeFormatter.ParseNonObl(propertyNode.Text);
            if ((propertyNode = node.Children.FindByName("date")) != null)
                this.Date = TypeFormatter.ParseDate(propertyNode.Text);

        }

        public void PrintHeader(IReportPaginator paginator)
        {
            // Eight columns whose widths must match PrintData; PrintTotals fills the company
            // column with an empty cell of the same width.
            paginator.AddString("ΑΦΜ", 9, HorizontalAlignment.Left);
            paginator.AddString("Επωνυμία", 30, HorizontalAlignment.Left);
            paginator.AddString("Καθ. αξία", 19, HorizontalAlignment.Right);
            paginator.AddString("Αξία ΦΠΑ", 19, HorizontalAlignment.Right);
            paginator.AddString("Στοιχεία", 8, HorizontalAlignment.Right);
            paginator.AddString("Αντίθετο", 9, HorizontalAlignment.Left);
            paginator.AddString("Υπόχρεος", 9, HorizontalAlignment.Left);
            paginator.AddString("Ημ/νία", 12, HorizontalAlignment.Left);
            paginator.LineFinished(null);
        }

        public void PrintData(IReportPaginator paginator)
        {
            paginator.AddString(this.Afm, 9, HorizontalAlignment.Left);
            paginator.AddString(this.Company, 30, HorizontalAlignment.Left);
            paginator.AddDecimal(this.AmountWithoutVat, 19, 2);
            paginator.AddDecimal(this.VatAmount, 19, 2);
            paginator.AddInteger(this.InvoicesCount, 8);
            paginator.AddString(this.IsCredit ? "Ναι" : "Οχι", 9, HorizontalAlignment.Left);
            // The credit column answers yes for IsCredit, but this column is inverted and answers
            // yes when NonObliged is false.
            paginator.AddString(this.NonObliged ? "Οχι" : "Ναι", 9, HorizontalAlignment.Left);
            paginator.AddDate(this.Date, 12);
            paginator.LineFinished(null);
        }

        public void UpdateTotals(ref decimal totalWithoutVat, ref decimal vatTotal, ref int totalCount)
        {
            // Credits reduce the sums while the count always grows: a row of 100 and a credit of
            // 40 give 60, and 2 plus 1 invoices give 3.
            if (this.IsCredit)
            {
                totalWithoutVat -= this.AmountWithoutVat;
                vatTotal -= this.VatAmount;
            }
            else
            {
                totalWithoutVat += this.AmountWithoutVat;
                vatTotal += this.VatAmount;
            }
            totalCount += this.InvoicesCount;
        }

        public void PrintTotals(IReportPaginator paginator, decimal totalWithoutVat, decimal vatTotal, int totalCount)
        {
            // Only the first five columns are filled; the credit, obliged and date columns are
            // left off the totals line.
            paginator.AddString("Σύνολα", 9, HorizontalAlignment.Left);
            paginator.AddEmptyCell(30);
            paginator.AddDecimal(totalWithoutVat, 19, 2);
            paginator.AddDecimal(vatTotal, 19, 2);
            paginator.AddInteger(totalCount, 8);
            paginator.LineFinished(null);
        }
    }
}

/*
 * Holds one grouped revenue row (tax id, company name, net amount, VAT, invoice count, credit flag
 * and date) and moves it in three directions. It writes the row to, and reads it back from, an XML
 * node named "revenue", with TypeFormatter doing all value formatting and parsing. It prints the
 * row as a fixed-width line on an IReportPaginator. A caller can keep running totals across many
 * rows through UpdateTotals and print them with PrintTotals.
 */
using System;
using System.Windows.Forms;

using EvriRio;
using EvriRio.XML;

namespace Kepyo.MYF {
    /// <summary>
    /// Summary of grouped incomings/outgoings.
    /// </summary>
    public class GroupedRevenue {
        public string Afm;
        public string Company;
        /// <summary>
        /// Amount without VAT
        /// </summary>
        public decimal AmountWithoutVat;
        /// <summary>
        /// VAT amount
        /// </summary>
        public decimal VatAmount;
        public int InvoicesCount;
        public bool IsCredit;
        public DateTime Date;


        /// <summary>
        /// Emits six children in fixed order; Company has no child here, so it is not carried
        /// through the XML.
        /// </summary>
        public EvriRio.XML.Node ToGsisXmlNode() {
            EvriRio.XML.Node node = new EvriRio.XML.Node("revenue");

            node.Children.Add(new EvriRio.XML.Node("afm", TypeFormatter.FormatAfm(Afm)));
            node.Children.Add(new EvriRio.XML.Node("amount", TypeFormatter.FormatDecimal(AmountWithoutVat)));
            node.Children.Add(new EvriRio.XML.Node("tax", TypeFormatter.FormatDecimal(VatAmount)));
            node.Children.Add(new EvriRio.XML.Node("invoices", InvoicesCount.ToString()));
            node.Children.Add(new EvriRio.XML.Node("note", TypeFormatter.FormatNote(IsCredit)));
            node.Children.Add(new EvriRio.XML.Node("date", TypeFormatter.FormatDate(Date)));

            return node;
        }

        public void FromGsisXmlNode(EvriRio.XML.Node node) {
            // Any other node name is rejected, and the exception message includes the name that
            // was received.
            if (node.Name != "revenue") {
                throw new Exception("GroupedRevenue: expected an XML node named 'revenue', not '" + node.Name + "'");
            }
            // All fields are reset first, so a missing child leaves its default (empty string,
            // zero, false, DateTime.MinValue) rather than a value from an earlier call. Company is
            // always empty afterwards.
            Afm = String.Empty;
            Company = String.Empty;
            AmountWithoutVat = new Decimal();
            VatAmount = new Decimal();
            InvoicesCount = 0;
            IsCredit = false;
            Date = DateTime.MinValue;

            // Each child is looked up independently by name, so the order of children in the node
            // does not matter.
            EvriRio.XML.Node tmpCurrentNode;
            tmpCurrentNode = node.Children.FindByName("afm");
            if (tmpCurrentNode != null) {
                Afm = tmpCurrentNode.Text;
            }
            tmpCurrentNode = node.Children.FindByName("amount");
            if (tmpCurrentNode != null) {
                AmountWithoutVat = TypeFormatter.ParseDecimal(tmpCurrentNode.Text);
            }
            tmpCurrentNode = node.Children.FindByName("tax");
            if (tmpCurrentNode != null) {
                VatAmount = TypeFormatter.ParseDecimal(tmpCurrentNode.Text);
            }
            tmpCurrentNode = node.Children.FindByName("invoices");
            if (tmpCurrentNode != null) {
                InvoicesCount = TypeFormatter.ParseInt(tmpCurrentNode.Text);
            }
            tmpCurrentNode = node.Children.FindByName("note");
            if (tmpCurrentNode != null) {
                IsCredit = TypeFormatter.ParseNote(tmpCurrentNode.Text);
            }
            tmpCurrentNode = node.Children.FindByName("date");
            if (tmpCurrentNode != null) {
                Date = TypeFormatter.ParseDate(tmpCurrentNode.Text);
            }
        }

        /// <summary>
        /// Column widths 9, 30, 19, 19, 8, 9 and 12 must match PrintData, and the first five must
        /// match PrintTotals, or the columns no longer line up.
        /// </summary>
        public void PrintHeader(IReportPaginator paginator) {
            paginator.AddString("ΑΦΜ", 9, HorizontalAlignment.Left);
            paginator.AddString("Επωνυμία", 30, HorizontalAlignment.Left);
            paginator.AddString("Καθ. αξία", 19, HorizontalAlignment.Right);
            paginator.AddString("Αξία ΦΠΑ", 19, HorizontalAlignment.Right);
            paginator.AddString("Στοιχεία", 8, HorizontalAlignment.Right);
            paginator.AddString("Αντίθετο", 9, HorizontalAlignment.Left);
            paginator.AddString("Ημ/νία", 12, HorizontalAlignment.Left);
            paginator.LineFinished(null);
        }

        public void PrintData(IReportPaginator paginator) {
            paginator.AddString(Afm, 9, HorizontalAlignment.Left);
            paginator.AddString(Company, 30, HorizontalAlignment.Left);
            // Both money columns print with two decimal places in 19-character cells.
            paginator.AddDecimal(AmountWithoutVat, 19, 2);
            paginator.AddDecimal(VatAmount, 19, 2);
            paginator.AddInteger(InvoicesCount, 8);
            paginator.AddString(IsCredit ? "Ναι" : "Οχι", 9, HorizontalAlignment.Left); // πιστωτικό
            paginator.AddDate(Date, 12);
            paginator.LineFinished(null);
        }

        /// <summary>
        /// Credit rows subtract their amounts while other rows add them, but the invoice count is
        /// added in both cases. For example, a row of 100/24 for 3 invoices followed by a credit
        /// row of 30/7.20 for 1 leaves totals of 70, 16.80 and 4.
        /// </summary>
        public void UpdateTotals(ref decimal totalWithoutVat, ref decimal vatTotal, ref int totalCount) {
            if (IsCredit) {
                totalWithoutVat -= AmountWithoutVat;
                vatTotal -= VatAmount;
            }
            else {
                totalWithoutVat += AmountWithoutVat;
                vatTotal += VatAmount;
            }
            totalCount += InvoicesCount;
        }

        /// <summary>
        /// The label takes the tax-id column and the company column is left blank. The last two
        /// columns (credit flag, date) are not printed on the totals line.
        /// </summary>
        public void PrintTotals(IReportPaginator paginator, decimal totalWithoutVat, decimal vatTotal, int totalCount) {
            paginator.AddString("Σύνολα", 9, HorizontalAlignment.Left);
            paginator.AddEmptyCell(30);
            paginator.AddDecimal(totalWithoutVat, 19, 2);
            paginator.AddDecimal(vatTotal, 19, 2);
            paginator.AddInteger(totalCount, 8);
            paginator.LineFinished(null);
        }
    }
}

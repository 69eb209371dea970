/*
 * Holds one cash-register row of a Package and moves it between memory, the Gsis XML node named
 * cashregister, and a paginated report. ToGsisXmlNode and FromGsisXmlNode use the same four child
 * names, so a node written by one is read back by the other. The print methods share column
 * widths, and UpdateTotals feeds PrintTotals with running sums.
 */
using System;
using EvriRio;
using System.Windows.Forms;
using EvriRio.XML;
using XML = EvriRio.XML;

namespace Kepyo.MYF
{
    public class GroupedCashRegister
    {
        public string CashRegisterId;
        public decimal AmountWithoutVat;
        public decimal VatAmount;

        public DateTime Date;

        public XML.Node ToGsisXmlNode()
        {
            XML.Node result = new XML.Node("cashregister");
            result.Children.Add(new XML.Node("cashreg_id", this.CashRegisterId));
            result.Children.Add(new XML.Node("amount", TypeFormatter.FormatDecimal(this.AmountWithoutVat)));
            result.Children.Add(new XML.Node("tax", TypeFormatter.FormatDecimal(this.VatAmount)));
            result.Children.Add(new XML.Node("date", TypeFormatter.FormatDate(this.Date)));
            return result;
        }

        /// <summary>
        /// A node with any other name throws. All fields are reset first, so a missing child leaves
        /// its default (empty id, zero amounts, DateTime.MinValue) rather than a value left over
        /// from earlier use of the object.
        /// </summary>
        public void FromGsisXmlNode(XML.Node node)
        {
            if (node.Name != "cashregister") throw new Exception("CashRegister: expected an XML node named 'cashregister', not '" + node.Name + "'");

            this.CashRegisterId = string.Empty;
            this.AmountWithoutVat = 0;
            this.VatAmount = 0;
            this.Date = DateTime.MinValue;

            XML.Node propertyNode;

            if ((propertyNode = node.Children.FindByName("cashreg_id")) != null) this.CashRegisterId = propertyNode.Text;
            if ((propertyNode = node.Children.FindByName("amount")) != null)
                this.AmountWithoutVat = TypeFormatter.ParseDecimal(propertyNode.Text);
            if ((propertyNode = node.Children.FindByName("tax")) != null)
                this.VatAmount = TypeFormatter.ParseDecimal(propertyNode.Text);
            if ((propertyNode = node.Children.FindByName("date")) != null)
                this.Date = TypeFormatter.ParseDate(propertyNode.Text);

        }

        /// <summary>
        /// Column widths 20, 19, 19 and 12 must match those in PrintData and PrintTotals for the
        /// columns to line up.
        /// </summary>
        public void PrintHeader(IReportPaginator paginator)
        {
            paginator.AddString("Ταμειακή", 20, HorizontalAlignment.Left);
            paginator.AddString("Καθ. αξία", 19, HorizontalAlignment.Right);
            paginator.AddString("Αξία ΦΠΑ", 19, HorizontalAlignment.Right);
            paginator.AddString("Ημ/νία", 12, HorizontalAlignment.Left);
            paginator.LineFinished(null);
        }

        public void PrintData(IReportPaginator paginator)
        {
            paginator.AddString(this.CashRegisterId, 20, HorizontalAlignment.Left);
            paginator.AddDecimal(this.AmountWithoutVat, 19, 2);
            paginator.AddDecimal(this.VatAmount, 19, 2);
            paginator.AddDate(this.Date, 12);
            paginator.LineFinished(null);
        }

        /// <summary>
        /// Adds the stored amounts with no sign handling, so the totals are the plain sum of the
        /// rows as stored.
        /// </summary>
        public void UpdateTotals(ref decimal totalWithoutVat, ref decimal vatTotal)
        {
            totalWithoutVat += this.AmountWithoutVat;
            vatTotal += this.VatAmount;
        }

        /// <summary>
        /// Uses the same first three widths as the data row and leaves out the date column.
        /// </summary>
        public void PrintTotals(IReportPaginator paginator, decimal totalWithoutVat, decimal vatTotal)
        {
            paginator.AddString("Σύνολα", 20, HorizontalAlignment.Left);
            paginator.AddDecimal(totalWithoutVat, 19, 2);
            paginator.AddDecimal(vatTotal, 19, 2);
            paginator.LineFinished(null);
        }
    }
}

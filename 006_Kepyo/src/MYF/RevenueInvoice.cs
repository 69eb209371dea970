/*
 * One revenue invoice, which converts itself to and from an 'invoice' XML node and prints itself
 * as a report row. Package prints the invoice section's column header and totals row through its
 * first invoice and sums the section through UpdateTotals on each one. Company and IsVoid are not
 * part of the XML, so they survive only in memory.
 */
using System;
using System.Windows.Forms;

using EvriRio;
using EvriRio.XML;

namespace Kepyo.MYF
{
	public class RevenueInvoice
	{
		#region Fields

        public string Afm;
        public string Company;
        public string UniqueId;
        public decimal AmountWithoutVat;
        public decimal VatAmount;
        public bool IsCredit;
        public bool IsVoid;
		public DateTime Date;

		#endregion

		#region Methods

		/// <summary>
		/// Child elements are written in the order afm, unique_id, amount, tax, note, date, and
		/// IsCredit is carried in 'note'.
		/// </summary>
		public Node ToGsisXmlNode()
		{
			Node node = new Node("invoice");

			node.Children.Add(new Node("afm", TypeFormatter.FormatAfm(this.Afm)));
			node.Children.Add(new Node("unique_id", Cv.ToString(this.UniqueId)));
			node.Children.Add(new Node("amount", TypeFormatter.FormatDecimal(this.AmountWithoutVat)));
			node.Children.Add(new Node("tax", TypeFormatter.FormatDecimal(this.VatAmount)));
			node.Children.Add(new Node("note", TypeFormatter.FormatNote(this.IsCredit)));
			node.Children.Add(new Node("date", TypeFormatter.FormatDate(this.Date)));

			return node;
		}

		/// <summary>
		/// Throws on a node with any other name. Fields are reset first, so a missing child leaves
		/// an empty string, zero or DateTime.MinValue, and Company always ends up empty because no
		/// child sets it.
		/// </summary>
		public void FromGsisXmlNode(Node node)
		{
			if (node.Name != "invoice")
				throw new Exception("RevenueInvoice: expected an XML node named 'invoice', not '" + node.Name + "'");

			this.Afm = string.Empty;
            this.Company = string.Empty;
            this.UniqueId = string.Empty;
			this.AmountWithoutVat = 0m;
			this.VatAmount = 0m;
			this.IsCredit = false;
			this.Date = DateTime.MinValue;

            Node n;
			if ((n = node.Children.FindByName("afm")) != null)
				this.Afm = n.Text;
			if ((n = node.Children.FindByName("unique_id")) != null)
				this.UniqueId = n.Text;
			if ((n = node.Children.FindByName("amount")) != null)
				this.AmountWithoutVat = TypeFormatter.ParseDecimal(n.Text);
			if ((n = node.Children.FindByName("tax")) != null)
				this.VatAmount = TypeFormatter.ParseDecimal(n.Text);
			if ((n = node.Children.FindByName("note")) != null)
				this.IsCredit = TypeFormatter.ParseNote(n.Text);
			if ((n = node.Children.FindByName("date")) != null)
				this.Date = TypeFormatter.ParseDate(n.Text);
		}

		/// <summary>
		/// Column widths 9, 30, 14, 19, 19, 9, 10 and 12 must match PrintData and PrintTotals so
		/// rows line up under their headings.
		/// </summary>
		public void PrintHeader(IReportPaginator paginator)
		{
			paginator.AddString("ΑΦΜ", 9, HorizontalAlignment.Left);
			paginator.AddString("Επωνυμία", 30, HorizontalAlignment.Left);
			paginator.AddString("Unique ID", 14, HorizontalAlignment.Left);
			paginator.AddString("Καθ. αξία", 19, HorizontalAlignment.Right);
			paginator.AddString("Αξία ΦΠΑ", 19, HorizontalAlignment.Right);
			paginator.AddString("Αντίθετο", 9, HorizontalAlignment.Left);
			paginator.AddString("Ακυρωτικό", 10, HorizontalAlignment.Left);
			paginator.AddString("Ημ/νία", 12, HorizontalAlignment.Left);
			paginator.LineFinished(null);
		}

		public void PrintData(IReportPaginator paginator)
		{
			paginator.AddString(this.Afm, 9, HorizontalAlignment.Left);
            paginator.AddString(this.Company, 30, HorizontalAlignment.Left);
            paginator.AddString(this.UniqueId, 14, HorizontalAlignment.Left);
			paginator.AddDecimal(this.AmountWithoutVat, 19, 2);
			paginator.AddDecimal(this.VatAmount, 19, 2);
			paginator.AddString((this.IsCredit ? "Ναι" : "Οχι"), 9, HorizontalAlignment.Left);
			paginator.AddString((this.IsVoid ? "Ναι" : "Οχι"), 10, HorizontalAlignment.Left);
			paginator.AddDate(this.Date, 12);
			paginator.LineFinished(null);
		}

		/// <summary>
		/// Credit invoices subtract and all others add. Example: a regular 100 plus a credit 40
		/// gives a total of 60; IsVoid plays no part here.
		/// </summary>
		public void UpdateTotals(ref decimal totalWithoutVat, ref decimal vatTotal)
		{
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
		}

		/// <summary>
		/// The label takes the AFM column, and the two empty cells cover company and unique id so
		/// the totals land under the amount columns.
		/// </summary>
		public void PrintTotals(IReportPaginator paginator, decimal totalWithoutVat, decimal vatTotal)
		{
			paginator.AddString("Σύνολα", 9, HorizontalAlignment.Left);
			paginator.AddEmptyCell(30);
			paginator.AddEmptyCell(14);
			paginator.AddDecimal(totalWithoutVat, 19, 2);
			paginator.AddDecimal(vatTotal, 19, 2);
			paginator.LineFinished(null);
		}

		#endregion
	}
}

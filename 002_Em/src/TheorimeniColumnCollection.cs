/*
 * Describes the columns of a theorimeni report and prints their header and total lines. Each
 * TheorimeniColumn holds its layout plus a page total and a report total, which UpdateTotals
 * raises together. The collection prints multi-line headers and the page, grand and carry-over
 * total lines from these values, and it can clear either the page totals or all totals.
 * TheorimeniHelper clears the page totals after each footer. It also loads and stores ReportTotal
 * for transferable columns with a nonzero PaparNo.
 */
using System;
using System.Collections.Generic;
using EvriRio;
using System.Windows.Forms;

namespace Em
{
	public class TheorimeniColumn
	{
		/// <summary>
		/// Only transferable columns get numbers in the totals lines; the others appear as blanks
		/// or as part of the label.
		/// </summary>
		public bool Transferable;
		/// <summary>
		/// This is the saved parameter slot that holds the column's report total; 0 means the total
		/// is neither loaded nor saved.
		/// </summary>
		public int PaparNo;
		public string Caption;
		public int Width;
		public int Decimals;
		public bool AlignRight;

		public decimal PageTotal;
		public decimal ReportTotal;

		public TheorimeniColumn() :
			this(false, 0, string.Empty, 0, 0, false)
		{ }
		
		public TheorimeniColumn(bool transferable, int paparNo, string caption, int width, int decimals, bool alignRight)
		{
			this.Transferable = transferable;
			this.PaparNo = paparNo;
			this.Caption = caption;
			this.Width = width;
			this.Decimals = decimals;
			this.AlignRight = alignRight;
		}

		/// <summary>
		/// The report total can start from a carried-in amount, while the page total always starts
		/// from zero.
		/// </summary>
		public void ResetTotals(decimal initialReportTotal)
		{
			PageTotal = 0m;
			ReportTotal = initialReportTotal;
		}

		public void UpdateTotals(decimal amount)
		{
			PageTotal += amount;
			ReportTotal += amount;
		}
	}

	public class TheorimeniColumnCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// The two shorter overloads create non-transferable columns with PaparNo 0, so these
		/// columns never carry totals.
		/// </summary>
		public void Add(string caption, int width)
		{
			this.Add(new TheorimeniColumn(false, 0, caption, width, 0, false));
		}
		public void Add(string caption, int width, int decimals, bool alignRight)
		{
			this.Add(new TheorimeniColumn(false, 0, caption, width, decimals, alignRight));
		}
		public void Add(bool transferable, int paparNo, string caption, int width, int decimals, bool alignRight)
		{
			this.Add(new TheorimeniColumn(transferable, paparNo, caption, width, decimals, alignRight));
		}
		
		public void Add(TheorimeniColumn column)
		{
			List.Add(column);
		}

		public TheorimeniColumn this[int index]
		{
			get { return (TheorimeniColumn)List[index]; }
		}

		/// <summary>
		/// Captions are split on '\n' into stacked header lines, and the number of lines is set by
		/// the longest caption. For example, "Ποσό\nΦΠΑ" and "Α/Α" print two lines, with the second
		/// column blank on the second line.
		/// </summary>
		public void PrintColumnHeaders(IReportPaginator paginator)
		{
			List<string[]> headers = new List<string[]>();
			foreach(TheorimeniColumn col in List)
				headers.Add(col.Caption.Split('\n'));

			int capLineCount = 0;
			foreach(string[] header in headers)
				capLineCount = Math.Max(capLineCount, header.Length);

			// Εκτύπωσε capLineCount γραμμές headers
			for(int hdrLine = 0; hdrLine < capLineCount; hdrLine++)
			{
				// για κάθε στήλη
				for(int colNo = 0; colNo < List.Count; colNo++)
				{
					string hdrText = hdrLine < headers[colNo].Length ?
						headers[colNo][hdrLine] : string.Empty;
					paginator.AddString(hdrText, this[colNo].Width, this[colNo].AlignRight ? HorizontalAlignment.Right : HorizontalAlignment.Left);
				}
				paginator.LineFinished(null);
			}
		}

		public void PrintPageTotals(IReportPaginator paginator)
		{
			// The page totals line shows PageTotal; the other three lines show ReportTotal.
			printNumbersLine(paginator, "Σύνολα σελίδας", false);
		}

		public void PrintGrandTotals(IReportPaginator paginator)
		{
			printNumbersLine(paginator, "Γενικά σύνολα", true);
		}

		public void PrintTotalsSeMetafora(IReportPaginator paginator)
		{
			printNumbersLine(paginator, "Σε μεταφορά", true);
		}

		public void PrintTotalsApoMetafora(IReportPaginator paginator)
		{
			printNumbersLine(paginator, "Από μεταφορά", true);
		}

		private void printNumbersLine(IReportPaginator paginator, string prefix, bool wantReportTotals)
		{
			// Leading non-transferable columns merge into one label cell whose width is their sum.
			// For example, widths 6 and 30 before the first transferable column give a 36-wide
			// label and then one zero-width empty cell, keeping one cell per column. If the first
			// column is transferable, the label has width 0; if none is, the label spans every
			// column.
			int firstTransferableIndex = 0;
			int prefixLen = 0;
			foreach (TheorimeniColumn col in this)
			{
				if(col.Transferable)
					break;
				firstTransferableIndex++;
				prefixLen += col.Width;
			}

			paginator.AddString(prefix, prefixLen, HorizontalAlignment.Left);
			for (int i = 1; i < firstTransferableIndex; i++)
				paginator.AddEmptyCell(0);

			for (int i = firstTransferableIndex; i < this.Count; i++)
			{
				TheorimeniColumn col = this[i];
				// Non-transferable columns that come after the first transferable one print as
				// blanks of their own width.
				if (col.Transferable)
					paginator.AddDecimal(wantReportTotals ? col.ReportTotal : col.PageTotal, col.Width, col.Decimals);
				else
					paginator.AddEmptyCell(col.Width);
			}

			paginator.LineFinished(null);
		}

		public void ClearPageTotals()
		{
			foreach (TheorimeniColumn col in this)
				col.PageTotal = decimal.Zero;
		}
		public void ClearAllTotals()
		{
			foreach (TheorimeniColumn col in this)
			{
				col.PageTotal = decimal.Zero;
				col.ReportTotal = decimal.Zero;
			}
		}
	}
}

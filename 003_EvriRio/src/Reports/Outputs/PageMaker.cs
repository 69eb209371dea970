/*
 * Turns a flat list of report lines into positioned items on fixed-size pages, ready to draw on
 * screen, on a printer or in a PDF. Lines are first split at page-break markers into logical
 * pages. Each logical page then becomes one or more physical pages: columns that do not fit across
 * the paper spill sideways onto extra sheets. Separator lines are repeated on every sheet. All of
 * this runs once, in the constructor, so PhysicalPages is complete as soon as the object exists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvriRio.Reports.Paginator;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace EvriRio.Reports.Outputs
{
	public class PageMaker
	{
		public List<PhysicalPage> PhysicalPages {get{return physicalPages;}}
		List<PhysicalPage> physicalPages = new List<PhysicalPage>();
		List<CellsLine> bufferedLines;
		PageMetrics metrics;
		
		/// <summary>
		/// Pagination runs here, so callers only read PhysicalPages afterwards; the metrics passed
		/// in fix every position and width.
		/// </summary>
		public PageMaker(List<CellsLine> bufferedLines, PageMetrics metrics)
		{
			this.bufferedLines = bufferedLines;
			this.metrics = metrics;
			
			paginate();
		}
		
		#region Paginating
		private void paginate()
		{
			// Physical pages are appended in logical-page order, so all sideways sheets of one
			// logical page come before the next logical page's sheets.
			foreach(List<CellsLine> logicallyPaginatedLines in breakLinesIntoLogicalPages()){
				LogicalPage lPage = breakLogicalLinesIntoPage(logicallyPaginatedLines);
				physicalPages.AddRange(lPage.PhysicalPages);
			}
		}

		/// <summary>
		/// A PageBreak always closes the current group, even an empty one, so two breaks in a row
		/// yield an empty logical page (one blank sheet). Only a trailing empty group is dropped.
		/// ReportFinished and any line type not listed are left out.
		/// </summary>
		private List<List<CellsLine>> breakLinesIntoLogicalPages()
		{
			List<List<CellsLine>> ret = new List<List<CellsLine>>();
			List<CellsLine> thisLogicalPage = new List<CellsLine>();
			foreach(CellsLine line in bufferedLines) {
				if(line.Type == CellsLineType.ReportFinished) continue;
				if(line.Type == CellsLineType.PageBreak) {
					ret.Add(thisLogicalPage);
					thisLogicalPage = new List<CellsLine>();
					continue;
				}
				if(line.Type == CellsLineType.HorizontalLine || line.Type == CellsLineType.HorizontalLineDouble || line.Type == CellsLineType.Cells) {
					thisLogicalPage.Add(line);
					continue;
				}
			}
			if(thisLogicalPage.Count > 0) {
				ret.Add(thisLogicalPage);
			}
			return ret;
		}
		
		/// <summary>
		/// Takes a list of CellsLines and breaks it into physical pages of the current paper/printer metrics
		/// </summary>
		/// <param name="lines"></param>
		/// <returns></returns>
		private LogicalPage breakLogicalLinesIntoPage(List<CellsLine> lines)
		{
			LogicalPage ret = new LogicalPage();
			ret.PhysicalPages.Add(new PhysicalPage());
			// Every line, whether cells or separator, moves down one character height, so line n
			// sits at margin + n × height on every sheet. For example, with margin 40 and height
			// 14, the line at index 2 has top 68.
			float lineTop = metrics.PageMargin; // current top margin
			foreach(CellsLine line in lines) {
				Color color = Color.Black;
				breakLineIntoPages(line, ret, color, lineTop);
				lineTop += metrics.CharSize.Height;
			}
			// separator lines: copy those in the first page to all others in this report page
			foreach(Printable itm in ret.PhysicalPages[0].Printables) {
				if(! (itm.IsLine || itm.IsDoubleLine) ) {continue;}
				for(int i=1; i<ret.PhysicalPages.Count; i++) {
					ret.PhysicalPages[i].Printables.Add(itm);
				}
			}
			return ret;
		}
		
		/// <summary>
		/// Cells are grouped by PageAlignment. The center and right groups get a start position
		/// from their total width plus one character gap between cells. Left cells start at the
		/// margin. Each group is then laid out separately.
		/// </summary>
		private void breakLineIntoPages(CellsLine line, LogicalPage page, Color color, float lineTop)
		{
			if(line.Type == CellsLineType.HorizontalLine || line.Type == CellsLineType.HorizontalLineDouble){
				Printable printable = generateSeparatorPrintable(line.Type, color);
				printable.Left = metrics.PageMargin;
				printable.Top = lineTop;
				page.PhysicalPages[0].Printables.Add(printable);
				return;
			}

			if(line.Type == CellsLineType.Cells) {
				List<Printable> printablesLeft = new List<Printable>();
				List<Printable> printablesCenter = new List<Printable>();
				List<Printable> printablesRight = new List<Printable>();
				foreach(DataCell cell in line.Cells) {
					Printable printable = generateDataPrintable(cell, color);
					if(cell.PageAlignment == HorizontalAlignment.Left) {
						printablesLeft.Add(printable);
					} else if(cell.PageAlignment == HorizontalAlignment.Center) {
						printablesCenter.Add(printable);
					} else if(cell.PageAlignment == HorizontalAlignment.Right) {
						printablesRight.Add(printable);
					}
				}
				if(printablesCenter.Count > 0) {
					float totalWidth = printablesCenter.Sum(printable => printable.Width) 
						+ metrics.CharSize.Width * (printablesCenter.Count-1);
					// With cell widths 100 and 60, a character width of 8 and a page width of 800,
					// the total is 100 + 60 + 8 = 168, so the group starts at (800 − 168) / 2 =
					// 316.
					float currentLeft = (metrics.PageSize.Width - totalWidth)/2;
					distributePrintables(printablesCenter, page, currentLeft, lineTop);
				}
				if(printablesRight.Count > 0) {
					float totalWidth = printablesRight.Sum(printable => printable.Width) 
						+ metrics.CharSize.Width * (printablesRight.Count-1);
					// With the same total of 168 and a margin of 40, the group starts at 800 − 40
					// − 168 − 1 = 591.
					float currentLeft = metrics.PageSize.Width - metrics.PageMargin - totalWidth -1;
					distributePrintables(printablesRight, page, currentLeft, lineTop);
				}
				distributePrintables(printablesLeft, page, metrics.PageMargin, lineTop);
			}
		}
		
		/// <summary>
		/// Cells are placed left to right from initialLeft, with a one-character gap. When a cell
		/// would pass the right margin, it moves to the next sheet at initialLeft, and the sheet is
		/// created if needed. Each call starts again at sheet 0. Example: page 800, margin 40, gap
		/// 8, widths 400/300/200 from left 40. They land at 40 and 448; the third would end at 956
		/// &gt; 760, so it goes to sheet 1 at 40.
		/// </summary>
		private void distributePrintables(List<Printable> printables, LogicalPage page, float initialLeft, float lineTop)
		{
			float currentLeft = initialLeft;
			int currentLogicalPageNo = 0;
			foreach(Printable printable in printables) {
				if(currentLeft + printable.Width > metrics.PageSize.Width - metrics.PageMargin) {
					currentLogicalPageNo ++;
					if(page.PhysicalPages.Count <= currentLogicalPageNo) {
						page.PhysicalPages.Add(new PhysicalPage());
					}
					currentLeft = initialLeft;
				}
				printable.Top = lineTop;
				printable.Left = currentLeft;
				page.PhysicalPages[currentLogicalPageNo].Printables.Add(printable);
				currentLeft += printable.Width + metrics.CharSize.Width;
			}
		}
		
		private Printable generateSeparatorPrintable(CellsLineType type, Color color)
		{
			Printable ret = new Printable();
			ret.Color = color;
			ret.IsLine = !!(type == CellsLineType.HorizontalLine);
			ret.IsDoubleLine = !!(type == CellsLineType.HorizontalLineDouble);
			// Separators span the printable width between both margins.
			ret.Width = metrics.PageSize.Width - metrics.PageMargin * 2;
			ret.Height = metrics.CharSize.Height;
			return ret;
		}
		
		private Printable generateDataPrintable(DataCell cell, Color color)
		{
			// A cell type that none of the branches handles keeps empty text. It still takes up
			// its width, but Print skips drawing it.
			string text = string.Empty;
			if(cell.Type == DataCellType.StringValue) {
				text = Cv.ToString(cell.Data);
			} else if(cell.Type == DataCellType.IntegerValue) {
				text = Cv.ToString(Cv.ToInteger(cell.Data));
			} else if(cell.Type == DataCellType.DecimalValue) {
				text = Cv.ToString(Cv.ToDecimal(cell.Data), cell.Decimals);
			} else if(cell.Type == DataCellType.DateValue) {
				text = Cv.ToString(Cv.ToDateTime(cell.Data));
			}
			Printable ret = new Printable();
			ret.Text = text;
			// Cell.Width is a count of characters, turned into page units by the character width.
			ret.Width = cell.Width * metrics.CharSize.Width;
			ret.Height = metrics.CharSize.Height;
			ret.FontName = metrics.FontName;
			ret.FontSize = metrics.FontSize;
			ret.Color = color;
			switch(cell.Alignment) {
				case HorizontalAlignment.Left: ret.Alignment = StringAlignment.Near; break;
				case HorizontalAlignment.Center: ret.Alignment = StringAlignment.Center; break;
				case HorizontalAlignment.Right: ret.Alignment = StringAlignment.Far; break;
			}
			return ret;
		}
		#endregion Paginating
		
		#region Pages
		/// <summary>
		/// Holds the sheets that one page-break-delimited block of lines was split into.
		/// </summary>
		public class LogicalPage
		{
			public List<PhysicalPage> PhysicalPages {get{return physicalPages;}}
			List<PhysicalPage> physicalPages = new List<PhysicalPage>();
		}
		public class PhysicalPage
		{
			public List<Printable> Printables {get{return printables;}}
			
			List<Printable> printables = new List<Printable>(); 
			
			/// <summary>
			/// Draws the items in the order they were added, so separators copied in at the end are
			/// drawn after the cells.
			/// </summary>
			public void Print(Graphics g)
			{
				foreach(Printable printable in printables) {
					printable.Print(g);
				}
			}
			public void PrintOnPdf(PdfPage page)
			{
				foreach(Printable printable in printables) {
					printable.PrintOnPdf(page);
				}
			}
		}
		public class Printable
		{
			public float Top;
			public float Left;
			public float Width;
			public float Height;
			public bool IsLine;
			public bool IsDoubleLine;
			public string Text;
			public StringAlignment Alignment;
			public string FontName;
			public float FontSize;
			public Color Color;
			
			public float Right {get{return Left + Width;}}
			public float Bottom {get{return Top + Height;}}
			public PointF Location {get{return new PointF(Left, Top);}
				set {
					this.Top = value.Y;
					this.Left = value.X;
				}
			}
			public SizeF Size {get{return new SizeF(Width, Height);}
				set {
					Width = value.Width;
					Height = value.Height;
				}
			}
			public RectangleF Bounds {get{return new RectangleF(Location, Size);}
				set {
					Location = value.Location;
					Size = value.Size;
				}
			}
			
			/// <summary>
			/// A single line is drawn through the middle of the item's height. A double line is
			/// drawn at 3/7 and 4/7 of the height: for height 14, at Top + 6 and Top + 8. Text is
			/// drawn without wrapping or clipping, aligned within Bounds.
			/// </summary>
			public void Print(Graphics g)
			{
				using(Pen pen = new Pen(Color)) {
					if(IsLine) {
						float y = Top + Height/2;
						g.DrawLine(pen, Left, y, Right, y);
						return;
					}
					if(IsDoubleLine) {
						float ytop = Top + Height/7*3;
						float ybottom = Top + Height/7*4;
						g.DrawLine(pen, Left, ytop, Right, ytop);
						g.DrawLine(pen, Left, ybottom, Right, ybottom);
						return;
					}
					if(Text != null && Text.Length > 0) {
						using(Font font = new Font(FontName, FontSize)) {
							StringFormat format = StringFormat.GenericTypographic;
							format.Alignment = Alignment;
							format.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
							g.DrawString(Text, font, pen.Brush, Bounds, format);
						}
					}
				}
			}
			public void PrintOnPdf(PdfPage page)
			{
				// A separate XGraphics is opened on the page for every item and disposed when the
				// item is done.
				using(XGraphics g = XGraphics.FromPdfPage(page)) {
					XPen pen = new XPen(XColor.FromArgb(Color.ToArgb()));
					if(IsLine) {
						float y = Top + Height/2;
						g.DrawLine(pen, Left, y, Right, y);
						return;
					}
					if(IsDoubleLine) {
						float ytop = Top + Height/7*3;
						float ybottom = Top + Height/7*4;
						g.DrawLine(pen, Left, ytop, Right, ytop);
						g.DrawLine(pen, Left, ybottom, Right, ybottom);
						return;
					}
					if(Text != null && Text.Length > 0) {
						XPdfFontOptions options = new XPdfFontOptions(PdfFontEncoding.Unicode);
						XFont font = new XFont(FontName, FontSize, XFontStyleEx.Regular, options);
						XBrush brush = new XSolidBrush(XColor.FromArgb(Color.ToArgb()));
						XStringFormat format = new XStringFormat();
						// The cast maps StringAlignment to XStringAlignment by numeric value, so
						// Near, Center and Far must line up in both enums.
						format.Alignment = (XStringAlignment)Alignment;
						
						g.DrawString(Text, font, brush, new XRect(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height), format);
					}
				}
			}
		}
		#endregion Pages
	}
}

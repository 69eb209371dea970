/*
 * Holds a laser form as a set of canvases plus font, page size, offset and layout settings, saves
 * and restores them as FastText, and prints or previews them. Print1 and PrintLabels1 both go
 * through print, which stores the job's data in runtimeInfo and starts a PrintDocument.
 * doc_PrintPage then runs once per page, reading and advancing that shared state; on the first
 * page initialize works out the page count. Each page paints the canvases with a model exposing
 * the master record, the detail rows and the page numbers.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EvriRio
{
	/// <summary>
	/// Αναπαριστά μια μορφή εκτύπωσης 
	/// </summary>
	public class LaserForm
	{
		private LaserFormCanvasCollection canvases = new LaserFormCanvasCollection();
		public LaserFormCanvasCollection Canvases
		{
			get { return canvases; }
		}
		/// <summary>
		/// Per-job state shared between print and the PrintPage handler; a second print on the same
		/// instance overwrites it.
		/// </summary>
		private struct LaserFormRuntimeInfo
		{
			public bool initialized;
			public PrintFormMacros masterMacros;
			public List<PrintFormMacros> detailsMacros;
			public string printerName;
			public bool isDuplicate;
			public bool isTest;
			public int pageNo;
			public int pagesCount;
			public int forcedPagesCount;
			public IModel printableMacros;
			public int firstLabelNo_oneBased;
			public int labelsPerRecord;
		}
		private LaserFormRuntimeInfo runtimeInfo;

		/// <summary>
		/// Sizes and offsets are in millimetres; the two offsets form the origin passed to every
		/// canvas paint.
		/// </summary>
		public string Content = string.Empty;
		public string FontName = "Arial";
		public double FontSize = 8;
		public bool Landscape;
		public double PageWidthMM = 210.0;
		public double PageHeightMM = 297.0;
		public bool PrintTwiceInPage;
		public double OffsetTopMM;
		public double OffsetLeftMM;

		public FastText ToFastText()
		{
			FastText s = new FastText();
			s.Set("Content", Content);
			s.Set("Canvases", canvases.ToFastTextCollection());
			s.Set("Landscape", Landscape);
			s.Set("FontName", FontName);
			s.Set("FontSize", (decimal) FontSize);
			s.Set("PrintTwiceInPage", PrintTwiceInPage);
			s.Set("PageWidthMM", (decimal) PageWidthMM);
			s.Set("PageHeightMM", (decimal) PageHeightMM);
			s.Set("OffsetTopMM", (decimal) OffsetTopMM);
			s.Set("OffsetLeftMM", (decimal) OffsetLeftMM);
			return s;
		}

		public void FromFastText(FastText s)
		{
			Content = s.Get("Content", string.Empty);
			canvases.FromFastTextCollection(s.GetCollection("Canvases"));
			Landscape = s.Get("Landscape", false);
			FontName = s.Get("FontName", "Arial");
			// Numbers are stored in FastText as decimal and converted back to double; the defaults
			// match the field initialisers.
			FontSize = (double) s.Get("FontSize", (decimal) 8);
			PrintTwiceInPage = s.Get("PrintTwiceInPage", false);
			PageWidthMM = (double) s.Get("PageWidthMM", (decimal) 210);
			PageHeightMM = (double) s.Get("PageHeightMM", (decimal) 297);
			OffsetTopMM = (double) s.Get("OffsetTopMM", 0m);
			OffsetLeftMM = (double) s.Get("OffsetLeftMM", 0m);
		}

		public void Print1(PrintFormMacros masterMacros, List<PrintFormMacros> detailsMacros, string printerName, int trayNum, string jobCaption, bool isDuplicate, bool isTest, int firstPageNo, int forcedPagesCount)
		{
			// Ordinary documents print with label numbering fixed at first label 1 and one label
			// per record.
			print(masterMacros, detailsMacros, printerName, trayNum, jobCaption, isDuplicate, isTest, 1, 1, firstPageNo, forcedPagesCount);
		}

		public void PrintLabels1(List<PrintFormMacros> macrosList, string printerName, int trayNum, string jobCaption, bool isDuplicate, bool isTest, int firstLabelNo_oneBased, int labelsPerRecord)
		{
			// Labels have no master record, so #rec is null in the canvas model; printing starts
			// at page 1 with no forced page count.
			print(null, macrosList, printerName, trayNum, jobCaption, isDuplicate, isTest, firstLabelNo_oneBased, labelsPerRecord, 1, 0);
		}

		private void print(PrintFormMacros masterMacros, List<PrintFormMacros> detailsMacros, string printerName, int trayNum, string jobCaption, bool isDuplicate, bool isTest, int firstLabelNo_oneBased, int labelsPerRecord, int firstPageNo, int forcedPagesCount)
		{
			runtimeInfo.masterMacros = masterMacros;
			runtimeInfo.detailsMacros = detailsMacros;
			runtimeInfo.printerName = printerName;
			runtimeInfo.isDuplicate = isDuplicate;
			runtimeInfo.isTest = isTest;
			runtimeInfo.pageNo = firstPageNo;
			runtimeInfo.pagesCount = 0;
			runtimeInfo.forcedPagesCount = forcedPagesCount;
			runtimeInfo.printableMacros = new ModelBase();
			runtimeInfo.printableMacros["#rec"] = masterMacros; // Στα canvas μπορώ να βάλω ένα text, "#rec.xyz" και να δω το αντίστοιχο πεδίο του masterMacros
			runtimeInfo.printableMacros["#records"] = detailsMacros; // Στα canvas μπορώ να βάλω "=#records.Count" και να δω πόσες γραμμές σελίδα έχει
			runtimeInfo.firstLabelNo_oneBased = firstLabelNo_oneBased;
			runtimeInfo.labelsPerRecord = labelsPerRecord;

			// Canvas runtime numbering restarts for each job.
			canvases.ResetRuntimeNumbers();

			PrintDocument doc = new PrintDocument();
			doc.PrinterSettings.PrinterName = printerName;
			// An out-of-range tray index leaves the printer's default paper source.
			if(trayNum >= 0 && trayNum < doc.PrinterSettings.PaperSources.Count)
				doc.DefaultPageSettings.PaperSource = doc.PrinterSettings.PaperSources[trayNum];
			doc.DefaultPageSettings.Landscape = Landscape;
			doc.DocumentName = jobCaption;
			doc.PrintPage += new PrintPageEventHandler(doc_PrintPage);

			// Cleared so that the first PrintPage call computes the page count;
			// PrintDocument.Print raises PrintPage for each page before it returns.
			runtimeInfo.initialized = false;
			doc.Print();
		}

		private void doc_PrintPage(object sender, PrintPageEventArgs e)
		{
			e.PageSettings.Landscape = Landscape;
			SizeF origin = new SizeF((float)OffsetLeftMM, (float)OffsetTopMM);
			Font baseFont = new Font(this.FontName, (float)this.FontSize);

			// Initialisation waits for the first page because initialize needs that page's
			// Graphics and the base font.
			if(!runtimeInfo.initialized)
			{
				initialize(e, baseFont);
				runtimeInfo.initialized = true;
			}

			runtimeInfo.printableMacros["#page"] = runtimeInfo.pageNo;
			runtimeInfo.printableMacros["#pages"] = runtimeInfo.pagesCount;
			runtimeInfo.printableMacros["#original"] = runtimeInfo.isDuplicate ? "ΑΝΤΙΓΡΑΦΟ" : "ΠΡΩΤΟΤΥΠΟ";

			canvases.PaintOn(e.Graphics, origin, baseFont, runtimeInfo.printableMacros, 1.0, this, false, runtimeInfo.isTest, runtimeInfo.firstLabelNo_oneBased, runtimeInfo.labelsPerRecord);

			// The same content is painted again on the other half of the sheet, after a light grey
			// dividing line. The shift is half the paper height converted from hundredths of an
			// inch to mm: on A4, 1169/2 hundredths is about 148 mm. It is applied horizontally in
			// landscape and vertically in portrait.
			if(PrintTwiceInPage)
			{
				canvases.ResetRuntimeNumbers(); // επειδή το ξανατυπώνω δεύτερη φορά
				if(Landscape)
				{
					e.Graphics.DrawLine(Pens.LightGray, e.PageBounds.Width / 2, 0, e.PageBounds.Width / 2, e.PageBounds.Height);
					origin.Width += (float)(LaserFormHelper.inchHundredthToMM(e.PageSettings.PaperSize.Height) / 2.0);
				}
				else
				{
					e.Graphics.DrawLine(Pens.LightGray, 0, e.PageBounds.Height / 2, e.PageBounds.Width, e.PageBounds.Height / 2);
					origin.Height += (float) (LaserFormHelper.inchHundredthToMM(e.PageSettings.PaperSize.Height) / 2.0);
				}
				canvases.PaintOn(e.Graphics, origin, baseFont, runtimeInfo.printableMacros, 1.0, this, false, runtimeInfo.isTest, runtimeInfo.firstLabelNo_oneBased, runtimeInfo.labelsPerRecord);
				origin = new SizeF((float)OffsetLeftMM, (float)OffsetTopMM);
			}

			// A forced count overrides the computed one: with forcedPagesCount 3 the counter drops
			// to 2, 1 and 0, and the third page ends the job. Otherwise pages continue while
			// pageNo is below pagesCount, so firstPageNo 2 with 3 pages prints pages 2 and 3.
			if(runtimeInfo.forcedPagesCount > 0)
			{
				runtimeInfo.forcedPagesCount--;
				e.HasMorePages = runtimeInfo.forcedPagesCount > 0;
			}
			else
				e.HasMorePages = runtimeInfo.pageNo < runtimeInfo.pagesCount;
			runtimeInfo.pageNo++;
		}

		private void initialize(PrintPageEventArgs e, Font baseFont)
		{
			// A test print is always one page and a forced count is used as given. Otherwise the
			// largest count reported by any canvas wins, with a minimum of 1.
			if(runtimeInfo.isTest)
			{
				runtimeInfo.pagesCount = 1;
				return;
			}
			if(runtimeInfo.forcedPagesCount > 0)
			{
				runtimeInfo.pagesCount = runtimeInfo.forcedPagesCount;
				return;
			}

			runtimeInfo.pagesCount = 1;
			foreach(LaserFormCanvas canvas in Canvases)
			{
				int canvasPages = canvas.GetPagesCount(runtimeInfo.printableMacros, runtimeInfo.labelsPerRecord, e.Graphics, baseFont);
				runtimeInfo.pagesCount = Math.Max(runtimeInfo.pagesCount, canvasPages);
			}
		}

		///<summary>
		/// Ζωγραφίζει αυτή τη φόρμα στο παρασκηνιακό bitmap g, ώστε να γίνει προεπισκόπηση στην οθόνη
		///</summary>
		public void PaintOnScreen(Graphics g, Control pageSimulator, double zoomFactor)
		{
			// Preview paints with an empty model, the given zoom, the preview flag on and the test
			// flag off.
			Font baseFont = new Font(this.FontName, (float)this.FontSize);
			SizeF origin = new SizeF((float)OffsetLeftMM, (float) OffsetTopMM);
			canvases.PaintOn(g, origin, baseFont, new ModelBase(), zoomFactor, this, true, false, 0, 1);
		}
	}
}

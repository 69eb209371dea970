using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Printing;
using EvriRio.Reports.Paginator;

namespace EvriRio.Reports.Outputs
{
    public class WindowsPrinterOutputStream : OutputStreamBase
    {
        public WindowsPrinterOutputStream(string printerName, string jobName, bool landscape, string fontName, float fontSize)
        {
            this.printerName = printerName;
            this.jobName = jobName;
            this.landscape = landscape;
            this.fontName = fontName;
            this.fontSize = fontSize;
            this.bufferedLines = new List<CellsLine>();
            this.pageMetrics = null;
            this.pageMaker = null;
            this.pageNo = 0;
        }

        string printerName;
        string jobName;
        bool landscape;
        string fontName;
        float fontSize;
        List<CellsLine> bufferedLines;
        PageMetrics pageMetrics;
        PageMaker pageMaker;
        int pageNo;

        protected override void onPaginatorChanged()
        {
            base.onPaginatorChanged();
            this.Paginator.PageLines = this.findLinesPerPage();
        }

        /// <summary>
        /// Same formula as the PDF output: 1069 or 727 units divided by the font height in pixels,
        /// plus 0.25, rounded.
        /// </summary>
        private int findLinesPerPage()
        {
            // Υποθέτω ότι ο εκτυπωτής είναι με οριζόντιο ανάλυση 100 DPI

            // Καριοφίλια για να χωρούν οι γραμματοσειρές.
            const Decimal heightFudge = 0.25m;

            System.Drawing.Font font = new System.Drawing.Font(this.fontName, this.fontSize);
            Decimal fontHeightInDpi = (Decimal)font.GetHeight();

            int linesPerPage = (int)QuarofenMath.Round(((Decimal)(landscape ? 727 : 1069) / fontHeightInDpi) + heightFudge, 0);

            return linesPerPage;
        }

        /// <summary>
        /// Lines are only buffered; printing waits for the end of the report because PageMaker
        /// needs every line.
        /// </summary>
        protected override void onLineAvailable(CellsLine line)
        {
            this.bufferedLines.Add(line);
        }

        protected override void onAfterReport()
        {
            this.printBufferedLines();
        }

        /// <summary>
        /// Print() raises PrintPage for one page at a time; pageNo carries the position from one
        /// call to the next.
        /// </summary>
        private void printBufferedLines()
        {
            PrintDocument pd = new PrintDocument();
            pd.DocumentName = jobName;
            pd.DefaultPageSettings.Landscape = this.landscape;
            pd.PrinterSettings.PrinterName = this.printerName;
            pd.PrintPage += new PrintPageEventHandler(this.doc_PrintPage);
            pd.Print();
        }

        /// <summary>
        /// Metrics and layout are built once, on the first page, because only then are the printer
        /// Graphics and page bounds available.
        /// </summary>
        private void doc_PrintPage(object sender, PrintPageEventArgs e)
        {
            // On a printer page libgdiplus places text in the page's points and sizes its font at
            // 96 per inch, whatever the page unit that the lines follow; with points scaled by
            // 0.72, text and lines both come out in hundredths of an inch, as on Windows.
            if (System.Environment.OSVersion.Platform == PlatformID.Unix)
            {
                e.Graphics.PageUnit = System.Drawing.GraphicsUnit.Point;
                e.Graphics.Transform = new System.Drawing.Drawing2D.Matrix(0.72f, 0, 0, 0.72f, 0, 0);
                // Mono made its PostScript pages landscape when the job began; the "landscape"
                // option it hands CUPS from these settings when the job ends would turn every page
                // after the first.
                ((PrintDocument)sender).DefaultPageSettings.Landscape = false;
            }

            if (this.pageMetrics == null)
            {
                // Mono gives the paper's portrait bounds for a landscape page too: laid out on
                // them, a landscape report spills its right columns onto a second page.
                System.Drawing.Size pageSize = e.PageBounds.Size;
                if (this.landscape && pageSize.Width < pageSize.Height) pageSize = new System.Drawing.Size(pageSize.Height, pageSize.Width);
                this.pageMetrics = new PageMetrics(e.Graphics, pageSize, this.landscape, this.fontName, this.fontSize);
            }

            if (this.pageMaker == null)
            {
                this.pageMaker = new PageMaker(this.bufferedLines, this.pageMetrics);
            }

            e.PageSettings.Landscape = this.pageMetrics.Landscape;

            // The bounds check means a layout with no pages still ends after one blank page.
            if (this.pageNo >= 0 && this.pageNo < this.pageMaker.PhysicalPages.Count)
            {
                this.pageMaker.PhysicalPages[this.pageNo].Print(e.Graphics);
            }

            this.pageNo++;
            e.HasMorePages = this.pageNo < this.pageMaker.PhysicalPages.Count;
        }
    }
}

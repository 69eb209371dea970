/*
 * Writes a report to a PDF file. The paginator's page length is derived from the font height, and
 * every line is buffered while the report runs. At the end the buffered lines are laid out into A4
 * pages and saved.
 */
using System;
using System.Collections.Generic;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using EvriRio.Reports.Paginator;

namespace EvriRio.Reports.Outputs
{
    public class PdfFileOutputStream : OutputStreamBase
    {
        public PdfFileOutputStream(string filename, string jobName, bool landscape, string fontName, float fontSize)
        {
            this.filename = filename;
            this.jobName = jobName;
            this.landscape = landscape;
            this.fontName = fontName;
            this.fontSize = fontSize;
        }

        string filename;
        string jobName;
        bool landscape;
        string fontName;
        float fontSize;
        List<CellsLine> bufferedLines;

        protected override void onPaginatorChanged()
        {
            base.onPaginatorChanged();
            // The page length is recomputed on each Paginator assignment, from the font given to
            // the constructor.
            this.Paginator.PageLines = this.findLinesPerPage();
        }

        private int findLinesPerPage()
        {
            // Υποθέτω ότι ο εκτυπωτής είναι με οριζόντιο ανάλυση 100 DPI

            // Καριοφίλια για να χωρούν οι γραμματοσειρές.
            const Decimal heightFudge = 0.25m;

            System.Drawing.Font font = new System.Drawing.Font(this.fontName, this.fontSize);
            Decimal fontHeightInDpi = (Decimal)font.GetHeight();

            // Lines per page is the page height figure divided by the font's line spacing, plus
            // 0.25, rounded to a whole number: a spacing of 20 in portrait gives 1069 / 20 + 0.25
            // = 53.7, so 54 lines.
            int linesPerPage = (int)QuarofenMath.Round(((Decimal)(landscape ? 727 : 1069) / fontHeightInDpi) + heightFudge, 0);

            return linesPerPage;
        }

        protected override void onBeforeReport()
        {
            // A new buffer per report collects every line, whatever its type, for generatePdf.
            this.bufferedLines = new List<CellsLine>();
        }

        protected override void onLineAvailable(CellsLine line)
        {
            this.bufferedLines.Add(line);
        }

        protected override void onAfterReport()
        {
            // Δημιουργία περιεχομένων pdf
            this.generatePdf();
        }

        private void generatePdf()
        {
            // Installed before PageMetrics and the page layout create their fonts.
            PdfFontResolver.Install();
            PdfDocument document = new PdfDocument();
            // PDFsharp 6 leaves an empty compressed stream without any deflate block (an XGraphics
            // that draws nothing, e.g. a blank cell), which readers report as a broken stream.
            document.Options.CompressContentStreams = false;

            // Built from the document itself; its measuring page is removed before the real pages
            // are added, so the saved file holds only the laid-out pages.
            PageMetrics metrics = new PageMetrics(document, this.landscape, this.fontName, this.fontSize);

            PageMaker pageLayout = new PageMaker(this.bufferedLines, metrics);

            foreach (PageMaker.PhysicalPage physicalPage in pageLayout.PhysicalPages)
            {
                PdfPage pdfPage = document.AddPage();
                pdfPage.Size = PdfSharp.PageSize.A4;
                pdfPage.Orientation = this.landscape ? PdfSharp.PageOrientation.Landscape : PdfSharp.PageOrientation.Portrait;
                physicalPage.PrintOnPdf(pdfPage);
            }

            document.Save(this.filename);
        }
    }
}

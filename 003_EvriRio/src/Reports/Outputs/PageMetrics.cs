/*
 * Works out page and character dimensions for laying out report text, either for a printer
 * Graphics at 100 units per inch or for a PDF at 72 points per inch. Each constructor fixes the
 * page size, the margin and a single character cell measured from Courier New, and the read-only
 * properties hand these to the page layout.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using PdfSharp.Pdf;
using PdfSharp.Drawing;

namespace EvriRio.Reports.Outputs
{
    public class PageMetrics
    {
        /// <summary>
        /// A4 paper and its PDF margin, in inches; the PDF constructor multiplies them by 72.
        /// </summary>
        public const float A4WidthInches = 8.27f;
        public const float A4HeightInches = 11.69f;
        public const float A4MarginInches = 0.5f;

        private SizeF charSize;
        private SizeF pageSize;
        private float pageMargin;
        private int dpi;
        private bool landscape;
        private string fontName;
        private float fontSize;

        public PageMetrics(Graphics graphics, Size pageSize, bool landscape, string fontName, float fontSize)
        {
            this.landscape = landscape;
            this.fontName = fontName;
            this.fontSize = fontSize;

            this.dpi = 100;

            this.charSize = this.calculateCharSizeGraphics(graphics, fontName, fontSize);

            this.pageSize = pageSize;

            // Narrow pages get a small margin: a page width of 400 or less gives 12.5 units, and
            // anything wider gives 50 units.
            this.pageMargin = this.pageSize.Width <= 400 ? 0.125f * dpi : 0.5f * dpi;
        }

        public PageMetrics(PdfDocument pdf, bool landscape, string fontName, float fontSize)
        {
            this.landscape = landscape;
            this.fontName = fontName;
            this.fontSize = fontSize;

            this.dpi = 72;

            this.charSize = this.calculateCharSizePdf(pdf, fontName, fontSize);

            // A4 at 72 per inch is about 595 by 842 points; landscape swaps the two.
            this.pageSize = new SizeF(PageMetrics.A4WidthInches * dpi, PageMetrics.A4HeightInches * dpi);
            if (this.landscape)
            {
                this.pageSize = new SizeF(this.pageSize.Height, this.pageSize.Width);
            }

            this.pageMargin = PageMetrics.A4MarginInches * dpi;
        }

        public SizeF CharSize { get { return this.charSize; } }
        public SizeF PageSize { get { return this.pageSize; } }
        public float PageMargin { get { return this.pageMargin; } }
        public int Dpi { get { return this.dpi; } }
        public bool Landscape { get { return this.landscape; } }
        public string FontName { get { return this.fontName; } }
        public float FontSize { get { return this.fontSize; } }

        SizeF calculateCharSizeGraphics(Graphics graphics, string fontName, float fontSize)
        {
            SizeF result = new SizeF();

            Font font = new Font(fontName, fontSize);
            // The line height comes from the requested font, while the width is that of Courier
            // New at the same point size, so every character is laid out as one fixed-width cell.
            result.Height = font.GetHeight();

            Font monospacedFont = new Font("Courier New", font.SizeInPoints);
            string testString = new string('M', 1000);
            // Measuring 1000 characters and dividing by 1000 spreads whatever MeasureString adds
            // to the whole string over every character.
            result.Width = graphics.MeasureString(testString, monospacedFont).Width / testString.Length;

            return result;
        }

        SizeF calculateCharSizePdf(PdfDocument document, string fontName, float fontSize)
        {
            SizeF result = new SizeF();

            XPdfFontOptions options = new XPdfFontOptions(PdfFontEncoding.Unicode);

            XFont font = new XFont(fontName, fontSize, XFontStyleEx.Regular, options);
            result.Height = (float)font.GetHeight();

            // Measuring needs an XGraphics on a page, so a temporary A4 page with the report's
            // orientation is added here and removed again below.
            PdfPage page = document.AddPage();
            page.Size = PdfSharp.PageSize.A4;
            page.Orientation = landscape ? PdfSharp.PageOrientation.Landscape : PdfSharp.PageOrientation.Portrait;

            XFont monospacedFont = new XFont("Courier New", fontSize, XFontStyleEx.Regular, options);
            XGraphics gfx = XGraphics.FromPdfPage(page);

            string testString = new string('M', 100);
            result.Width = (float)gfx.MeasureString(testString, monospacedFont).Width / testString.Length;

            // Αφαίρεση της δημιουργηθείσας σελίδας
            document.Pages.Remove(page);

            Font font2 = new Font(fontName, fontSize);
            float heightInPixels = font2.GetHeight();
            // The height that stands is the GDI+ line spacing times 0.72, taking it from 100 per
            // inch to 72 per inch: a spacing of 20 gives 14.4 points.
            float heightInPoints = (float)(heightInPixels * 0.72);
            result.Height = heightInPoints;

            return result;
        }
    }
}

/*
 * Holds a page layout made of plates, plus page size, orientation, a scale percentage and a flag
 * to draw the layout twice on each page. It builds a Pagination across all plates and paints any
 * single page of it. PreparePagination must run first, because PaintPage reads the plate index
 * that pagination stored on each page. Setters and plate-list changes raise property-changed
 * notifications. FromFastText reads both per-plate data and data whose canvases sit directly under
 * the form, folding the latter into one plate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvriRio.DataBinding;
using System.Drawing;
using EvriRio.PrintForms.Laser;

namespace EvriRio.PrintForms
{
    public class PrintForm : BindableBase
    {
        /// <summary>
        /// Pagination and painting cast each entry to Plate, so nothing else may be added.
        /// </summary>
        protected Printable.PrintablesCollection plates;

        private int pageWidth;
        private int pageHeight;
        private bool landscape;
        private bool printTwiceInPage;
        private double scalePercent;

        public PrintForm()
        {
            plates = new Printable.PrintablesCollection(null);
            plates.ListChanged += new Printable.ListChangedEventHandler(plates_ListChanged);
        }

        public Printable.PrintablesCollection Plates
        {
            get { return plates; }
        }

        void plates_ListChanged(Printable.PrintablesCollection sender, Printable.ListChangeType type, int index, Printable item, string propertyName)
        {
            // Each list change on the plates is reported as a change of the Plates property.
            onPropertyChanged("Plates");
        }

        public int PageWidth
        {
            get { return pageWidth; }
            set { pageWidth = value; onPropertyChanged("PageWidth"); }
        }

        public int PageHeight
        {
            get { return pageHeight; }
            set { pageHeight = value; onPropertyChanged("PageHeight"); }
        }

        public Size PageSize
        {
            get { return new Size(PageWidth, PageHeight); }
        }

        public bool Landscape
        {
            get { return landscape; }
            set { landscape = value; onPropertyChanged("Landscape"); }
        }

        public bool PrintTwiceInPage
        {
            get { return printTwiceInPage; }
            set { printTwiceInPage = value; onPropertyChanged("PrintTwiceInPage"); }
        }

        public double ScalePercent
        {
            get { return scalePercent; }
            set { scalePercent = value; onPropertyChanged("ScalePercent"); }
        }

        public void SetDefaultNewValues()
        {
            // These sizes are the same fallbacks FromFastText uses. The plate at (5, 5) with size
            // 200 by 280 reaches 205 across and 285 down.
            PageWidth = 210;
            PageHeight = 297;
            Landscape = false;
            ScalePercent = 100;
            PrintTwiceInPage = false;
            Plate plate1 = new Plate();
            plate1.Size = new Size(200, 280);
            plate1.Location = new Point(5, 5);
            plate1.FontName = "Arial";
            plate1.FontSizeAdjust = 9;
            plates.Add(plate1);
        }

        public Pagination PreparePagination(Graphics g, int dpi, double scalePercent, IContentProvider contentProvider)
        {
            // The caller's scale and the form's ScalePercent multiply: 200 from the caller and 75
            // on the form give 200 × 0.75 = 150.
            UnitConverter conv = new UnitConverter(dpi, scalePercent * (this.ScalePercent / 100), false, 0);
            RuntimePaintParams paintParams = new RuntimePaintParams(g, conv, false, contentProvider, null);
            Pagination result = new Pagination();
            for (int i = 0; i < this.Plates.Count; i++)
            {
                List<Pagination.PreparedPage> pages = ((Plate)Plates[i]).PreparePagination(paintParams);
                // Page lists from all plates are joined in plate order, and each page is stamped
                // with its plate index for PaintPage.
                foreach (Pagination.PreparedPage p in pages) p.PlateNo = i;
                result.Pages.AddRange(pages);
            }
            return result;
        }

        public void PaintPage(Pagination pagination, int pageNo_ZeroBased, Graphics g, int dpi, double scalePercent, bool designMode, bool paintGrid, int gridSize, IContentProvider contentProvider)
        {
            // Page numbers outside the prepared list are ignored silently.
            if (pageNo_ZeroBased < 0 || pageNo_ZeroBased >= pagination.Pages.Count) return;

            Pagination.PreparedPage page = pagination.Pages[pageNo_ZeroBased];
            Plate plate = (Plate)Plates[page.PlateNo];

            UnitConverter conv = new UnitConverter(dpi, scalePercent * (this.ScalePercent / 100), false, 0);
            RuntimePaintParams paintParams = new RuntimePaintParams(g, conv, designMode, contentProvider, page);

            if (paintGrid)
            {
                // The grid is painted before the plate, so plate content covers it.
                plate.PaintGrid(paintParams, gridSize);
            }

            plate.Paint(paintParams, contentProvider, new PointF(plate.Left, plate.Top));

            if (PrintTwiceInPage)
            {
                // In portrait the copy moves down by half of PageHeight, and in landscape it moves
                // across by the same amount. Integer division makes 297 / 2 equal 148.
                float offsetX = this.Landscape ? this.PageHeight / 2 : 0;
                float offsetY = this.Landscape ? 0 : this.PageHeight / 2;
                // Dividing by the form's scale factor, which the converter also includes, turns
                // 148 at ScalePercent 200 into 74.
                offsetX = (float)(offsetX / (this.ScalePercent / 100));
                offsetY = (float)(offsetY / (this.ScalePercent / 100));
                plate.Paint(paintParams, contentProvider, new PointF(plate.Left + offsetX, plate.Top + offsetY));
            }
        }

        public void ToFastText(FastText ft)
        {
            ft.Set("PageWidth", PageWidth);
            ft.Set("PageHeight", PageHeight);
            ft.Set("Landscape", Landscape);
            ft.Set("PrintTwiceInPage", PrintTwiceInPage);
            ft.Set("ScalePercent", (decimal)ScalePercent);

            FastTextCollection plts = new FastTextCollection();
            foreach (Printable plate in Plates)
            {
                FastText ch = new FastText();
                plate.ToFastText(ch);
                plts.Add(ch);
            }
            ft.Set("Plates", plts);
        }

        public void FromFastText(FastText ft)
        {
            // Explicit PageWidth and PageHeight take priority. The values under the MM keys, and
            // after them 210 and 297, are only defaults.
            int pageWidth = ft.Get("PageWidthMM", 210);
            int pageHeight = ft.Get("PageHeightMM", 297);
            PageWidth = ft.Get("PageWidth", pageWidth);
            PageHeight = ft.Get("PageHeight", pageHeight);
            Landscape = ft.Get("Landscape", false);
            PrintTwiceInPage = ft.Get("PrintTwiceInPage", false);
            ScalePercent = (double)ft.Get("ScalePercent", (decimal)100);

            //if there are Canvases instead of Plates, then translate
            if (ft.ContainsKey("Canvases") && !ft.ContainsKey("Plates"))
            {
                Plate plate = new Plate();
                // Plate.FromFastText reads the "Canvases" key from this same node. Missing font,
                // position and size values are then taken from FontSize, OffsetLeftMM and
                // OffsetTopMM, and FontSize is truncated to an int.
                plate.FromFastText(ft);
                int offsetTop = ft.Get("OffsetTopMM", 0);
                int offsetLeft = ft.Get("OffsetLeftMM", 0);
                decimal fontSize = ft.Get("FontSize", (decimal)8.0);
                if (plate.FontName == null || plate.FontName.Length == 0) plate.FontName = "Arial";
                if (plate.FontSizeAdjust == 0 && fontSize != 0) plate.FontSizeAdjust = (int)fontSize;
                if (plate.Left == 0 && offsetLeft != 0) plate.Left = offsetLeft;
                // The width leaves the left offset on both sides: PageWidth 210 with an offset of
                // 15 gives 180. The height uses the top offset the same way.
                if (plate.Width == 0) plate.Width = this.PageWidth - offsetLeft * 2;
                if (plate.Top == 0 && offsetTop != 0) plate.Top = offsetTop;
                if (plate.Height == 0) plate.Height = this.PageHeight - offsetTop * 2;
                Plates.Clear();
                Plates.Add(plate);
            }
            else
            {
                FastTextCollection plts = ft.GetCollection("Plates");
                this.Plates.Clear();
                foreach (FastText p in plts)
                {
                    Plate plate = new Plate();
                    plate.FromFastText(p);
                    Plates.Add(plate);
                }
                // Loading never leaves the plate list empty.
                if (Plates.Count == 0) Plates.Add(new Plate());
            }
        }
    }
}

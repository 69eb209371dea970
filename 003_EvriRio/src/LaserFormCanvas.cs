/*
 * Describes one rectangular area of a form page, in millimetres, that holds form elements and
 * paints them either once or tiled as repeated labels. PaintOn converts the rectangle to
 * design-screen or print units, draws backgrounds and frames, and then calls paintElementsOn. That
 * method chooses between design, single-label, test and multi-record painting. In multi-record
 * painting the counters runtimeRecNo and runtimeTimesPrinted carry progress from one page call to
 * the next, so ResetRuntimeNumbers must run before each new print pass. GetPagesCount predicts the
 * page count for the same records without painting, and ToFastText/FromFastText save and restore
 * the settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using EvriRio.PrintForms;

namespace EvriRio
{
    /// <summary>
    /// Canvas on which label may contain some form elements.
    /// </summary>
    public class LaserFormCanvas
    {   

        #region Properties


        // label dimensions ------------------------

        double topMM = 10;
        /// <summary>
        /// The setter raises Changed on every assignment, even when the value is unchanged; LeftMM,
        /// WidthMM and HeightMM behave the same way.
        /// </summary>
        public double TopMM
        {
            get { return topMM; }
            set 
            {
                topMM = value;
                this.onChanged();                
            }
        }

        double leftMM = 10;
        public double LeftMM
        {
            get { return leftMM; }
            set 
            {
                leftMM = value;
                this.onChanged();
            }
        }

        double widthMM = 10;
        public double WidthMM
        {
            get { return widthMM; }
            set 
            {
                widthMM = value;
                this.onChanged();
            }
        }

        double heightMM = 10;
        public double HeightMM
        {
            get { return heightMM; }
            set 
            {
                heightMM = value;
                this.onChanged();
            }
        }



        // simple properties -------------------------

        // is fired whenever anything changes which has an impact on output
        public event EventHandler Changed;

        /// <summary>
        /// Only the four dimension setters call this, so assigning public fields such as Content,
        /// Border or the replicate flags raises no Changed event.
        /// </summary>
        private void onChanged()
        {
            if (this.Changed != null)
            this.Changed(this, EventArgs.Empty);
        }


        /// <summary>
        /// Macros: {TEXT} for free text, {DESIGN!fieldname} for form fieldname, or {CMD!command!args} for custom command
        /// </summary>
        public string Content = "";

        /// <summary>
        /// Sub-elements
        /// </summary>
        LaserFormElementCollection elements = new LaserFormElementCollection();
        /// <summary>
        /// The field is never reassigned, so a caller holding this reference still sees the
        /// elements after FromFastText loads new ones.
        /// </summary>
        public LaserFormElementCollection Elements
        {
            get { return elements; }
        }

        public double RelativeFontSize = 0;

        public bool Border = false;

        /// <summary>
        /// Used by user-defined processors to draw a gray background on form. 
        /// </summary>
        public bool GrayBg = false;

        /// <summary>
        /// When either flag is set, paintElementsOn tiles the elements as repeated labels, one per
        /// record copy. GetMacros then reads the records list by index even when Content is empty.
        /// </summary>
        public bool ReplicateVertical = false;
        public bool ReplicateHorizontal = false;

        /// <summary>
        /// This is checked only outside design mode. The canvas is skipped on every page whose
        /// #page value is below #pages.
        /// </summary>
        public bool LastPageOnly = false;

        #endregion




        #region Conversion

        public FastText ToFastText()
        {
            FastText ret = new FastText();

            // Dimensions and font size are stored as decimal, and FromFastText casts them back to
            // double.
            ret.Set("TopMM", (decimal)this.TopMM);
            ret.Set("LeftMM", (decimal)this.LeftMM);
            ret.Set("WidthMM", (decimal)this.WidthMM);
            ret.Set("HeightMM", (decimal)this.HeightMM);
            ret.Set("Content", this.Content);
            ret.Set("RelativeFontSize", (decimal)this.RelativeFontSize);
            ret.Set("Border", this.Border);
            ret.Set("GrayBg", this.GrayBg);

            ret.Set("ReplicateVertical", ReplicateVertical);
            ret.Set("ReplicateHorizontal", ReplicateHorizontal);
            ret.Set("LastPageOnly", this.LastPageOnly);

            // Elements are nested as a sub-collection so the whole canvas round-trips through one
            // FastText.
            ret.Set("Elements", this.elements.ToFastTextCollection());

            return ret;
        }

        public void FromFastText(FastText s)
        {
            // Each key has its own default when missing: position and font size fall back to 0,
            // width and height to 20, text to empty, and flags to false. Setting through the
            // properties raises Changed once per dimension, four times in all.
            this.TopMM = (double)s.Get("TopMM", decimal.Zero);
            this.LeftMM = (double)s.Get("LeftMM", decimal.Zero);
            this.WidthMM = (double)s.Get("WidthMM", 20M);
            this.HeightMM = (double)s.Get("HeightMM", 20M);
            this.Content = s.Get("Content", String.Empty);
            this.RelativeFontSize = (double)s.Get("RelativeFontSize", decimal.Zero);
            this.Border = s.Get("Border", false);
            this.GrayBg = s.Get("GrayBg", false);

            this.ReplicateVertical = s.Get("ReplicateVertical", false);
            this.ReplicateHorizontal = s.Get("ReplicateHorizontal", false);
            this.LastPageOnly = s.Get("LastPageOnly", false);

            // Replaces the whole element list.
            this.elements.FromFastTextCollection(s.GetCollection("Elements"));
        }

        #endregion




        #region Painting

        /// <summary>
        /// Draws this element on a graphic context.
        /// </summary>
        /// <param name="g">Graphics context to draw on.</param>
        /// <param name="pageOffset">Offset of printout from upper left corner of this TRUE page (which is sitting on graphical layer just with offset).</param>
        /// <param name="baseFont">Underlying font which was selected by user (form-base font before Page-relative-size applied). In 0.1 mm units.</param>
        /// <param name="macrosValues"></param>
        /// <param name="zoomFactor">If designing, this is percentage of zoom over 100.</param>
        /// <param name="form"></param>
        /// <param name="designMode">If true, this is design time and layout differs (also in measurement units).</param>
        public void PaintOn(Graphics g, SizeF pageOffset, Font baseFont, IModel macrosValues, double zoomFactor, LaserForm form, bool designMode, bool testMode, int firstLabelNo_oneBased, int labelsPerRecord)
        {
            // calculate canvas size
            double left, top, width, height;
            // Design mode maps millimetres to zoomed screen pixels, while printing and test mode
            // use mmToInchHundredth without zoom. pageOffset is added to the position only, not to
            // the size.
            if (designMode) // but should be printing if testing
            {
                left = LaserFormHelper.mmToScreenPixels(this.LeftMM + pageOffset.Width, zoomFactor);
                top = LaserFormHelper.mmToScreenPixels(this.TopMM + pageOffset.Height, zoomFactor);
                width = LaserFormHelper.mmToScreenPixels(this.WidthMM, zoomFactor);
                height = LaserFormHelper.mmToScreenPixels(this.HeightMM, zoomFactor);
            }
            else
            {
                left = LaserFormHelper.mmToInchHundredth(this.LeftMM + pageOffset.Width);
                top = LaserFormHelper.mmToInchHundredth(this.TopMM + pageOffset.Height);
                width = LaserFormHelper.mmToInchHundredth(this.WidthMM);
                height = LaserFormHelper.mmToInchHundredth(this.HeightMM);
            }


            // LastPageOnly for runtime/testmode
            if (!designMode)
            {
                // get actual page number
                int page = macrosValues.PropertyExists("#page") ? (int)macrosValues["#page"] : 0;
                // Missing macros default to page 0 of 1, so a LastPageOnly canvas is also skipped
                // when no page numbers are supplied. For example, page 2 of 3 is skipped and page
                // 3 of 3 is painted.
                int pages = macrosValues.PropertyExists("#pages") ? (int)macrosValues["#pages"] : 1;

                if (this.LastPageOnly && page < pages) return; // don't paint at all
            }


            // paint
            Rectangle rect = new Rectangle((int)left, (int)top, (int)width, (int)height);
            // Every drawing call below uses this float rectangle.
            RectangleF rect2 = new RectangleF((float)left, (float)top, (float)width, (float)height);

            // The order matters: background first, then selection tint and design frame, then
            // elements, and Border last so it stays on top of the element content.
            if (this.GrayBg)
                g.FillRectangle(Brushes.LightGray, rect2.Left, rect2.Top, rect2.Width, rect2.Height);


            if (designMode)
            if (Runtime_Selected)
            {
                // An alpha of 50 gives a translucent blue tint, so a selected canvas stays
                // readable in the designer.
                Pen pen = new Pen(Color.FromArgb(50, 0, 0, 255));
                g.FillRectangle(pen.Brush, rect2.Left, rect2.Top, rect2.Width, rect2.Height);
            }


            if (designMode)
            {
                // The dotted blue frame marks canvas bounds only in the designer, with a thicker
                // line for the selected canvas.
                float penWidth = Runtime_Selected ? 3f : 2f;
                Pen borderPen = new Pen(Color.Blue, penWidth);
                borderPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                g.DrawRectangle(borderPen, rect2.Left, rect2.Top, rect2.Width, rect2.Height);
            }

            // Receives pageOffset in millimetres rather than the converted rectangle; placement
            // inside the canvas is left to the element collection.
            this.paintElementsOn(g, pageOffset, baseFont, macrosValues, zoomFactor, form, designMode, testMode, firstLabelNo_oneBased, labelsPerRecord);

            if (this.Border)
                g.DrawRectangle(Pens.Black, rect2.Left, rect2.Top, rect2.Width, rect2.Height);
        }

        /// <summary>
        /// Tries the four modes in this order: design, single label, test probe, multi-record.
        /// printOffset and printRowHeight are in millimetres relative to the canvas top-left and
        /// start at zero.
        /// </summary>
        private void paintElementsOn(Graphics g, SizeF pageOffset, Font baseFont, IModel macrosValues, double zoomFactor, LaserForm form, bool designMode, bool testMode, int firstLabelNo_oneBased, int labelsPerRecord)
        {
            PointF printOffset = new PointF();
            float printRowHeight = 0;


            #region designMode

            if (designMode)
            {

                // The designer shows the element layout once at offset zero with no record macros,
                // whatever the replicate flags are.
                elements.PaintOn(g, pageOffset, baseFont, printOffset, null, macrosValues, zoomFactor, form, this, designMode, testMode);
                return;
            }

            #endregion


            #region printing single label

            PrintFormMacros printFormMacros;

            // Without replication the canvas prints one label using index 0, which GetMacros
            // resolves to records[0] or to #rec. The runtime counters are not touched.
            if (!ReplicateHorizontal && !ReplicateVertical)
            {

                // print just one label

                printFormMacros = GetMacros(macrosValues, 0);


                // print form
                elements.PaintOn(g, pageOffset, baseFont, printOffset, printFormMacros, macrosValues, zoomFactor, form, this, designMode, testMode);

                return; // !!!
            }

            #endregion


            #region testing probe

            SizeF printElementsSize;

            // Test mode fills the canvas with copies of the layout without record data, measured
            // once with null macros, to preview how many labels fit.
            if (testMode)
            {
                printElementsSize = getElementsSize(null, macrosValues, baseFont, this, g, designMode);

                while (elementsFit(printOffset, printElementsSize))
                {
                    elements.PaintOn(g, pageOffset, baseFont, printOffset, null, macrosValues, zoomFactor, form, this, designMode, testMode);
                                     
                    PointF previousOffset = printOffset;
                    incrementOffset(ref printOffset, printElementsSize, ref printRowHeight);
                    // Stops an endless loop when the offset does not move. For example, zero-width
                    // elements with horizontal replication would otherwise be painted at the same
                    // spot forever.
                    if (printOffset == previousOffset)
                        break;
                }

                return;
            }

            #endregion


            #region paint multiple labels

            // Records come from the #records macro; without a non-empty list there is nothing to
            // print.
            List<PrintFormMacros> machrosCollection = GetMacrosCollection(macrosValues);

            if (machrosCollection == null || machrosCollection.Count == 0)
                return;

            // print multiple labels


            // all records already printed on previous pages
            if (runtimeRecNo >= machrosCollection.Count)
                return;


            // consider firstLabelNo

            // in case of first page we need to start with firstLabelNo
            if ((macrosValues.PropertyExists("#page") ? (int)macrosValues["#page"] : 1) == 1)
            {
                // On page 1, or when #page is absent, the first firstLabelNo_oneBased - 1 slots
                // are skipped, measured with null macros. For example, 3 moves the offset past two
                // labels. Later pages start at slot zero.
                SizeF printElementsSize0 = getElementsSize(null, macrosValues, baseFont, this, g, designMode);

                for (int iSkip = 1; iSkip < firstLabelNo_oneBased; iSkip++)
                    incrementOffset(ref printOffset, printElementsSize0, ref printRowHeight);

            }


            // print it (until out of somewhere ... canvas bounds, page bounds, records/macro-rows)
            while (runtimeRecNo < machrosCollection.Count)
            {
                // Uses the persistent runtimeRecNo, so each page continues with the record where
                // the previous page stopped.
                printFormMacros = GetMacros(macrosValues, runtimeRecNo);


                // update form-wide macros
                macrosValues["#recNo"] = (runtimeRecNo + 1).ToString();
                // #recNo and #copyNo are 1-based and are set before measuring, since element
                // heights may depend on them.
                macrosValues["#copyNo"] = (runtimeTimesPrinted+1).ToString();

                // The size is measured per record because the bottom edge can change with the
                // record's data.
                printElementsSize = getElementsSize(printFormMacros, macrosValues, baseFont, this, g, designMode);


                // if it would fit, print it and offset for next
                if (!elementsFit(printOffset, printElementsSize))
                    break;

                // Reached only when the label fits. On a break the counters stay unchanged, so the
                // same record and copy start the next page.
                elements.PaintOn(g, pageOffset, baseFont, printOffset, printFormMacros, macrosValues, zoomFactor, form, this, designMode, testMode);

                incrementOffset(ref printOffset, printElementsSize, ref printRowHeight);
               

                // do we have more times to print this record?
                runtimeTimesPrinted++;
                // Each record is printed labelsPerRecord times before moving on. With 2, the copy
                // count goes 0→1→2, then the record advances and the count resets. A value of 0 or
                // 1 prints each record once.
                if (runtimeTimesPrinted >= labelsPerRecord) // no
                {
                    runtimeRecNo++; // go to next record
                    runtimeTimesPrinted = 0; // reset it for next record
                }
            }

            #endregion

        }

        /// <summary>
        /// Width is the rightmost element edge and height the lowest bottom edge, both in
        /// millimetres; the height may depend on macros. The owner parameter is not used.
        /// </summary>
        private SizeF getElementsSize(PrintFormMacros macros, IModel macrosValues, Font baseFont, LaserFormCanvas owner, Graphics g, bool designMode)
        {
            SizeF printElementsSize = new SizeF();
            printElementsSize.Height = (float)elements.GetMaxBottomMM(macros, macrosValues, baseFont, this, g, designMode);
            printElementsSize.Width = (float)elements.GetMaxRightMM();
            return printElementsSize;
        }

        /// <summary>
        /// Checks that a label at this offset ends inside the canvas on both axes, with edges
        /// inclusive. With a 100 mm width and a 30 mm label, offset 60 ends at 90 and fits, while
        /// offset 90 ends at 120 and does not.
        /// </summary>
        private bool elementsFit(PointF offset, SizeF elementsSize)
        {
            return (offset.X + elementsSize.Width) <= widthMM && (offset.Y + elementsSize.Height) <= HeightMM;
        }

        private void incrementOffset(ref PointF offset, SizeF elementsSize, ref float rowHeight)
        {

            // rowHeight keeps the tallest label in the current row, so a wrapped row clears every
            // label above it.
            rowHeight = Math.Max(rowHeight, elementsSize.Height);

            // both direction
            if (ReplicateHorizontal && ReplicateVertical)
            {

                // Wraps when the next label of the same width would pass the right edge. On a 100
                // mm canvas with 30 mm labels, X goes 0, 30, 60, then 90 + 30 > 100 wraps, giving
                // three labels per row.
                offset.X += elementsSize.Width;

                // overflow (next label wont be fully visible)
                if ((offset.X + elementsSize.Width) > this.WidthMM)
                {
                    offset.X = 0;
                    offset.Y += rowHeight;
                    rowHeight = 0;
                }
            }
            
            // horizontal only
            else if (ReplicateHorizontal)
            {
                // Horizontal-only keeps a single row at Y zero; elementsFit stops it at the right
                // edge.
                offset.X += elementsSize.Width;
                offset.Y = 0;
            }

            // vertical only
            else if (ReplicateVertical)
            {
                // Vertical-only stacks labels by each label's own height and ignores rowHeight.
                // When neither flag is set, the offset is left unchanged.
                offset.X = 0;
                offset.Y += elementsSize.Height;
            }
        }

        #endregion





        #region Mouse

        /// <summary>
        /// Bounds are inclusive and widened by outer_allowance_mm on every side, so the designer
        /// can grab a canvas just outside its edge.
        /// </summary>
        public bool IsInArea(double x_mm, double y_mm, double outer_allowance_mm)
        {
            return x_mm >= (this.LeftMM - outer_allowance_mm) && x_mm <= (this.LeftMM + this.WidthMM + outer_allowance_mm) && 
                   y_mm >= (this.TopMM - outer_allowance_mm) && y_mm <= (this.TopMM + this.HeightMM + outer_allowance_mm);
        }

        /// <summary>
        /// Find element at the specified point or return null.
        /// </summary>
        /// <param name="x_mm">Point in designer space but in unzoomed/MM.</param>
        /// <param name="y_mm">Point in designer space but in unzoomed/MM.</param>
        /// <returns></returns>
		public LaserFormElement GetElementByLocation(double x_mm, double y_mm)
		{
			// Subtracts the canvas position, so the element collection is searched in
			// canvas-relative millimetres.
			return elements.FindByLocation(x_mm - this.LeftMM, y_mm - this.TopMM);
		}

        public int GetMouseResizingPosition(double x_mm, double y_mm, double zoomFactor)
        {
            // Tests against the canvas rectangle on the page, unlike GetElementResizingPosition,
            // which first shifts the point into canvas space.
            return LaserFormHelper.getMouseResizingPosition(x_mm, y_mm, LeftMM, TopMM, WidthMM, HeightMM, zoomFactor);
        }

        public int GetElementResizingPosition(LaserFormElement element, double x_mm, double y_mm, double zoomFactor)
        {
            return LaserFormHelper.getMouseResizingPosition(x_mm - this.LeftMM, y_mm - this.TopMM, element.LeftMM, element.TopMM, element.WidthMM, element.HeightMM, zoomFactor);
        }

        #endregion




        #region Replication


        /// <summary>
        /// Simulates label placement with a CanvasReplicateStrategy sized to the canvas, without
        /// painting, visiting each record labelsPerRecord times. Each placement that reports an
        /// extra page adds one, and the first page is added at the end. Without replication or
        /// records the result is 1.
        /// </summary>
        public int GetPagesCount(IModel macrosValues, int labelsPerRecord, Graphics g, Font baseFont)
        {
            if (!ReplicateVertical && !ReplicateHorizontal)
                return 1;

            List<PrintFormMacros> macroList = GetMacrosCollection(macrosValues);

            if (macroList == null || macroList.Count == 0)
                return 1;

            int pagesCount = 0;

            PrintForms.CanvasReplicateStrategy strat = PrintForms.CanvasReplicateStrategy.CreateStrategy(ReplicateHorizontal, ReplicateVertical, new SizeF((float)WidthMM, (float)HeightMM));

            int recNo = 0;
            int usedLabelsOnRecord = 0;
            while (recNo < macroList.Count)
            {
                PrintFormMacros m = macroList[recNo];

                // Measured with designMode false so the size matches printing.
                SizeF s = new SizeF((float)elements.GetMaxRightMM(), (float)elements.GetMaxBottomMM(m, macrosValues, baseFont, this, g, false));

                PointF p = new PointF();
                bool extraPageNeeded = false;
                strat.LocateElement(s, out p, out extraPageNeeded);
                if (extraPageNeeded)
                    pagesCount++;


                usedLabelsOnRecord++;
                if (usedLabelsOnRecord >= labelsPerRecord)
                {
                    recNo++;
                    usedLabelsOnRecord = 0;
                }
            }

            // For example, two extra-page reports give 3 pages.
            return pagesCount + 1;
        }



        public List<PrintFormMacros> GetMacrosCollection(IModel macrosValues)
        {
            // The as-cast yields null when the #records value is not a List<PrintFormMacros>, so
            // callers must check for null.
            List<PrintFormMacros> machrosCollection = macrosValues["#records"] as List<PrintFormMacros>;

            if (machrosCollection == null)
                return null;

            return machrosCollection;
        }

        public PrintFormMacros GetMacros(IModel macrosValues, int index)
        {
            PrintFormMacros printFormMacros;          

            // Canvases that replicate or have Content take the record by index, and get null when
            // the index is outside the list. All other canvases use the single current record in
            // #rec.
            if ((!String.IsNullOrEmpty(this.Content)) || ReplicateHorizontal || ReplicateVertical)
            {
                // content is defined -> use row given by parameter
                // content is not defined -> use record current row
                List<PrintFormMacros> machrosCollection = GetMacrosCollection(macrosValues);

                if (machrosCollection != null && index >= 0 && index < machrosCollection.Count)
                    printFormMacros = machrosCollection[index];
                else
                    printFormMacros = null;
            }
            else
            { 
                // no content defined -> use current row defined by is dataset.

                if (macrosValues.PropertyExists("#rec") && macrosValues["#rec"] != null)
                    printFormMacros = (PrintFormMacros)macrosValues["#rec"];
                else
                    printFormMacros = null;
            }

            return printFormMacros;
        }

        #endregion



        #region runtime stuff

        /// <summary>
        /// Multi-record progress kept across pages: how many copies of the current record are
        /// already printed, and the zero-based index of the next record.
        /// </summary>
        int runtimeTimesPrinted = 0;
        int runtimeRecNo = 0;

        /// <summary>
        /// Must be called before a new print run. Otherwise paintElementsOn resumes from the
        /// previous run's counters and may print nothing.
        /// </summary>
        public void ResetRuntimeNumbers()
        {
            this.runtimeTimesPrinted = 0;
            this.runtimeRecNo = 0;
        }


        /// <summary>
        /// This is informational flag and should not have an impact on printing result.
        /// Used for knowing which element is selected in designer regardless of selection flags.
        /// </summary>
        public bool Runtime_Selected = false;

        #endregion
    }
}

/*
 * Describes one printable element of a laser form: a box in millimetres with content, layout flags
 * and colour, plus a list type and a comparer for sets of them. Each element can save itself to a
 * FastText record and load from one, and paint itself into a canvas owner's area in either design
 * or print mode. While painting, the content is resolved against macros and macro values before
 * drawing an image, text or barcode. The collection paints elements in list order, hit-tests them
 * from the end, and sums their extent. Auto height is measured through the same text resolution
 * that painting uses, so the two agree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using EvriRio;
using System.Windows.Forms;

namespace EvriRio
{
    /// <summary>
    /// A form element whose position and size are offsets in millimetres from the owning
    /// LaserFormCanvas. Painting adds them to the canvas position and then converts them to drawing
    /// units.
    /// </summary>
    public class LaserFormElement
    {
        /// <summary>
        /// Raised only by the TopMM, LeftMM, WidthMM, HeightMM and Bold setters, and on every set
        /// even when the value does not change. Writing the public fields directly raises nothing.
        /// </summary>
        public event EventHandler Changed;

        private void onChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The geometry starts at 10 mm for each value here. FromFastText uses different defaults
        /// for keys that are missing.
        /// </summary>
        private double topMM = 10;

        public double TopMM
        {
            get { return topMM; }
            set
            {
                topMM = value;
                onChanged();
            }
        }
        
        private double leftMM = 10;

		public double LeftMM
		{
            get { return leftMM; }
			set
			{
                leftMM = value;
                onChanged();
			}
		}
        
        private double widthMM = 10;

		public double WidthMM
		{
            get { return widthMM; }
			set
			{
                widthMM = value;
                onChanged();
			}
		}

        private double heightMM = 10;

		public double HeightMM
		{
            get { return heightMM; }
			set
			{
                heightMM = value;
                onChanged();
			}
		}

        /// <summary>
        /// A leading "[" marks a hex-encoded image, "#" a macro value, and "@" a macro keyword. Any
        /// other non-empty text is drawn literally.
        /// </summary>
        public string Content = string.Empty;

        public HorizontalAlignment Alignment = HorizontalAlignment.Left;

        /// <summary>
        /// When greater than 0, "@" macro values are printed with this many decimal places.
        /// </summary>
        public int Decimals = 0;

        /// <summary>
        /// Added to the base font size and the canvas's relative size, in points before zoom.
        /// </summary>
        public double RelativeFontSize = 0;

        public bool AutoHeight = false;

        /// <summary>
        /// When true, text that resolves to zero is left undrawn; the background and border are
        /// still painted.
        /// </summary>
        public bool SpaceIfZero = false;

        /// <summary>
        /// Outside design mode the element is skipped unless the "#page" value has reached
        /// "#pages".
        /// </summary>
        public bool LastPageOnly = false;

        private bool bold = false;

		public bool Bold
		{
            get { return bold; }
			set  {
                bold = value;
                onChanged();
			}
		}

        public bool Border = false;

        public bool GrayBg = false;

        public bool AsBarCode = false;

        public bool BarCodeDeadZone=false;

        public bool BarCodeFooter = false;

        public bool WrapText = false;

        /// <summary>
        /// Set only at design time to tint and thicken the element's outline. It is not saved by
        /// ToFastText.
        /// </summary>
        public bool Runtime_Selected = false;

        /// <summary>
        /// Only a 6-character value other than "000000" gives a non-black text colour; see
        /// getBrush.
        /// </summary>
        public string ColorInHex = string.Empty;

        /// <summary>
        /// Stores the geometry and RelativeFontSize as decimals and the alignment as its enum name.
        /// FromFastText reads back exactly these keys.
        /// </summary>
        public FastText ToFastText()
        {
            FastText st = new FastText();

            st.Set("TopMM", (decimal)this.TopMM);
            st.Set("LeftMM", (decimal)this.LeftMM);
            st.Set("WidthMM", (decimal)this.WidthMM);
            st.Set("HeightMM", (decimal)this.HeightMM);

            st.Set("Content", this.Content);

            st.Set("Alignment", this.Alignment.ToString());

            st.Set("Decimals", this.Decimals);

            st.Set("RelativeFontSize", (decimal)this.RelativeFontSize);

            st.Set("AutoHeight", this.AutoHeight);
            st.Set("Bold", this.Bold);
            st.Set("Border", this.Border);
            st.Set("GrayBg", this.GrayBg);
            st.Set("AsBarCode", this.AsBarCode);
            st.Set("BarCodeDeadZone", this.BarCodeDeadZone);
            st.Set("BarCodeFooter", this.BarCodeFooter);
            st.Set("WrapText", this.WrapText);
            st.Set("ColorInHex", this.ColorInHex);
            st.Set("SpaceIfZero", this.SpaceIfZero);
            st.Set("LastPageOnly", this.LastPageOnly);

            return st;
        }

        /// <summary>
        /// Each key falls back to a default when missing, so older records still load. The position
        /// falls back to 0 and the size to 20 mm. The four geometry setters and Bold each raise
        /// Changed, so loading fires that event five times.
        /// </summary>
        public void FromFastText(FastText s)
        {
            this.TopMM = (double)s.Get("TopMM", 0.0M);
            this.LeftMM = (double)s.Get("LeftMM", 0.0M);
            this.WidthMM = (double)s.Get("WidthMM", 20.0M);
            this.HeightMM = (double)s.Get("HeightMM", 20M);

            this.Content = s.Get("Content", string.Empty);

            // Enum.Parse throws ArgumentException if the stored text is not a HorizontalAlignment
            // name.
            this.Alignment = (HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment), s.Get("Alignment", "Left"));
            this.Decimals = s.Get("Decimals", 0);
            this.RelativeFontSize = (double)s.Get("RelativeFontSize", 0.0M);
            this.AutoHeight = s.Get("AutoHeight", false);
            this.Bold = s.Get("Bold", false);
            this.Border = s.Get("Border", false);
            this.GrayBg = s.Get("GrayBg", false);
            this.AsBarCode = s.Get("AsBarCode", false);
            this.BarCodeDeadZone = s.Get("BarCodeDeadZone", false);
            this.BarCodeFooter = s.Get("BarCodeFooter", false);
            this.WrapText = s.Get("WrapText", false);
            this.ColorInHex = s.Get("ColorInHex", string.Empty);
            this.SpaceIfZero = s.Get("SpaceIfZero", false);
            this.LastPageOnly = s.Get("LastPageOnly", false);
        }
        const byte gray = 220;

        /// <summary>
        /// Works out the canvas rectangle (x, y, w, h) and the element's own offset and size (o_x,
        /// o_y, o_w, o_h), then clips drawing to the canvas. Layers are drawn in order, each over
        /// the last: image, gray fill, selection tint, border, text or barcode, and the design
        /// outline. The caller's clip is restored afterwards.
        /// </summary>
        public void PaintOn(Graphics g, SizeF pageOffset, Font baseFont, PointF offset, PrintFormMacros macros, IModel macrosValues, double zoomFactor, LaserForm form, LaserFormCanvas owner, bool designMode, bool testMode)
        {
            double x, y, w, o_w, o_x, o_y, o_h, h;

            // Design mode converts through mmToScreenPixels with the zoom factor, and its height
            // is always HeightMM. Print mode uses mmToInchHundredth and ignores zoom.
            if (designMode)
            {
                x = LaserFormHelper.mmToScreenPixels(owner.LeftMM + offset.X + pageOffset.Width, zoomFactor);
                y = LaserFormHelper.mmToScreenPixels(owner.TopMM + offset.Y + pageOffset.Height, zoomFactor);
                w = LaserFormHelper.mmToScreenPixels(owner.WidthMM, zoomFactor);
                h = LaserFormHelper.mmToScreenPixels(owner.HeightMM, zoomFactor);

                o_x = LaserFormHelper.mmToScreenPixels(this.LeftMM, zoomFactor);
                o_y = LaserFormHelper.mmToScreenPixels(this.TopMM, zoomFactor);
                o_w = LaserFormHelper.mmToScreenPixels(this.WidthMM, zoomFactor);
                o_h = LaserFormHelper.mmToScreenPixels(this.HeightMM, zoomFactor);
            }
            else
            {
                // In print mode an AutoHeight element takes its height from the measured text
                // rather than HeightMM.
                double th = 0;
                if (this.AutoHeight)
                {
                    th = GetAutoHeightMM(macros, macrosValues, baseFont, owner, g, designMode);
                }
                else
                {
                    th = this.HeightMM;
                }

                x = LaserFormHelper.mmToInchHundredth(owner.LeftMM + offset.X + pageOffset.Width);
                y = LaserFormHelper.mmToInchHundredth(owner.TopMM + offset.Y + pageOffset.Height);
                w = LaserFormHelper.mmToInchHundredth(owner.WidthMM);
                h = LaserFormHelper.mmToInchHundredth(owner.HeightMM);

                o_x = LaserFormHelper.mmToInchHundredth(this.LeftMM);
                o_y = LaserFormHelper.mmToInchHundredth(this.TopMM);
                o_w = LaserFormHelper.mmToInchHundredth(this.WidthMM);
                o_h = LaserFormHelper.mmToInchHundredth(th);
            }


            if (!designMode)
            {
                // With no "#page" value, page_no is 0 and page_count is 1, so a LastPageOnly
                // element is skipped. For example, page 2 of 3 skips it and page 3 of 3 draws it.
                int page_no = macrosValues.PropertyExists("#page") ? (int)macrosValues["#page"] : 0;
                int page_count = macrosValues.PropertyExists("#pages") ? (int)macrosValues["#pages"] : 1;

                if (this.LastPageOnly && page_no < page_count)
                {
                    return;
                }
            }

            // The early return above happens before this point, so a skipped element never changes
            // the clip.
            Region save_reg = g.Clip;
            g.Clip = new Region(new RectangleF((float)x, (float)y, (float)w, (float)h));

            // rect is the integer form that the barcode painter takes, while rectf keeps
            // fractional positions for the other drawing.
            Rectangle rect =
                new Rectangle((int)(x + o_x),
                    (int)(y + o_y),
                    (int)o_w, (int)o_h);

            RectangleF rectf =
              new RectangleF((float)(x + o_x),
                  (float)(y + o_y),
                  (float)o_w, (float)o_h);

            //Image
            if (this.Content.StartsWith("["))
            {
                // Everything after the "[" is passed to Cv.HexStringToBytes, and the stream and
                // image are disposed once drawn.
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(Cv.HexStringToBytes(this.Content.Substring(1))))
                using (Image img = Image.FromStream(ms))
                {
                    g.DrawImage(img, rectf);
                }
            }

            //background color
            if (this.GrayBg)
            {
                g.FillRectangle(Brushes.LightGray, rectf.Left, rectf.Top, rectf.Width, rectf.Height);
            }

            //rund-time selection
            if (designMode && this.Runtime_Selected)
            {
                // The colour has alpha 50, so the green tint lets the content underneath show
                // through.
                Pen greenSel = new Pen(Color.FromArgb(50,0,255,0));
                g.FillRectangle(greenSel.Brush, rectf.Left, rectf.Top, rectf.Width, rectf.Height);
            }

            //border
            if (this.Border)
            {
                g.DrawRectangle(Pens.Black, rectf.Left, rectf.Top, rectf.Width, rectf.Height);
            }

            //text
            if (this.Content.Length > 0 && !this.Content.StartsWith("["))
            {
                // is_zero is set by generateText and used below with SpaceIfZero.
                bool is_zero = false;
                string text = generateText(macros, macrosValues, designMode, ref is_zero);

                if (this.AsBarCode)
                {
                    BarCodePainter bcp = new BarCodePainter();
                    // The barcode gets the text after englishize, so Greek and lowercase letters
                    // become uppercase Latin ones.
                    string engText = englishize(text);
                    bcp.PaintCode128(g, engText, rect, this.BarCodeDeadZone, this.BarCodeFooter);
                }
                else
                {
                    // The font is scaled by zoomFactor in both modes.
                    Font f = getFont(baseFont, owner, zoomFactor);

                    StringAlignment sf = StringAlignment.Near;
                    if (this.Alignment == HorizontalAlignment.Center)
                    {
                        sf = StringAlignment.Center;
                    }
                    else if (this.Alignment == HorizontalAlignment.Right)
                    {
                        sf = StringAlignment.Far;
                    }

                    StringFormat stringformat = new StringFormat();
                    stringformat.Alignment = sf;
                    stringformat.LineAlignment = StringAlignment.Center;
                    // The flag is cleared or set explicitly so that WrapText alone decides whether
                    // lines break within rectf. Vertically, text is always centred.
                    if (this.WrapText)
                    {
                        stringformat.FormatFlags = stringformat.FormatFlags & ~(StringFormatFlags.NoWrap);
                    }
                    else
                    {
                        stringformat.FormatFlags |= StringFormatFlags.NoWrap; 
                    }
                    
                    Brush b=getBrush();

                    // Text is skipped only when it resolved to zero and SpaceIfZero is set.
                    if (!is_zero || !this.SpaceIfZero)
                    {
                        g.DrawString(text, f, b, rectf, stringformat);
                    }
                }
            }

            //highlight
            if (designMode)
            {
                // A dashed outline marks every element in design mode, 3 wide when selected and 1
                // otherwise.
                float l = (this.Runtime_Selected ? 3 : 1);
                Pen p2 = new Pen(Color.DarkGreen, l);
                p2.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                g.DrawRectangle(p2, (float)(x + o_x), (float)(y + o_y), (float)o_w, (float)o_h);
            }
            
            g.Clip = save_reg;
        }

        /// <summary>
        /// Anything that is not exactly 6 characters, or is "000000", gives the shared black brush.
        /// Otherwise the hex is passed to Cv.HexToColor and the brush of a pen in that colour is
        /// returned.
        /// </summary>
        private Brush getBrush()
        {
            if (this.ColorInHex.Length != 6 || this.ColorInHex=="000000")
            {
                return Brushes.Black;
            }
            else
            {
                Pen p1 = new Pen(Cv.HexToColor(this.ColorInHex));
                return p1.Brush;
            }
        }

        /// <summary>
        /// Resolves Content into the text to show and reports through is_zero whether it counts as
        /// zero. If no branch sets is_zero, it stays at the caller's false.
        /// </summary>
        private string generateText(PrintFormMacros macros, IModel macrosValues, bool designMode, ref bool is_zero)
        {
            string text = string.Empty;
            //if the content is parameter   - Macro Value
            if (this.Content.StartsWith("#"))
            {
                // In design mode the macro name itself is shown, such as "#total", since no values
                // are bound.
                if (designMode)
                {
                    text = this.Content;
                    is_zero = false;
                }
                else
                {
                    // A "#" name with no matching property leaves the text empty.
                    if (macrosValues.PropertyExists(this.Content))
                    {
                        text = Cv.ToString(macrosValues[this.Content]);
                        is_zero = Cv.ToDecimal(macrosValues[this.Content]) == 0;
                    }
                }
            }
            //if the content is keyword; replace text with macros  - Macro Text
            else if (this.Content.StartsWith("@"))
            {
                // With no macro set, the keyword is shown with a placeholder for the decimals, so
                // "@total" with Decimals 2 shows "@total.00".
                if (macros == null)
                {
                    text = this.Content;
                    if (this.Decimals > 0)
                    {
                        text += "." + new string('0', this.Decimals);
                    }
                }
                else
                {
                    // The keyword is looked up without its "@". An unknown keyword is shown
                    // literally and is never treated as zero.
                    string keyWord = this.Content.Substring(1);

                    PrintFormMacro dec = macros[keyWord];
                    if (dec == null)
                    {
                        is_zero = false;
                        text = this.Content;
                    }
                    else
                    {
                        // With Decimals greater than 0 the value is formatted as a decimal, so 3
                        // with Decimals 2 gives "3.00". Otherwise it is printed as given, and zero
                        // is tested on its value.
                        if (this.Decimals > 0)
                        {
                            decimal val=Cv.ToDecimal(dec.Value);
                            is_zero = val == 0;
                            return Cv.ToString(val, this.Decimals);                            
                        }
                        else
                        {
                            is_zero = Cv.ToDecimal(dec.Value) == 0;
                            return Cv.ToString(dec.Value);
                        }
                    }
                }
            }
            else
            {
                // Plain text, including a "[" image string, is returned unchanged with is_zero
                // left false.
                text = this.Content;
            }
            return text;
        }

        /// <summary>
        /// Maps each character to the first character of the group that contains it, so 'β' becomes
        /// 'B', 'ς' becomes 'S' and 'a' becomes 'A'. Characters in no group, such as digits, are
        /// copied unchanged.
        /// </summary>
        string englishize(string text)
        {
            // Groups are searched in order and the first match wins.
            string[] gr = new string[] { "AaΑαʼά", "BbΒβ", "GgΓγ", "DdΔδ", "EeΕεΈέ", "ZzΖζ", "HhΗηΉή", "UuΘθ", "IiΙιΊίΪϊ", "KkΚκ", "LlΛλ", "MmΜμ", "NnΝν", "JjΞξ", "OoΟοΌό", "PpΠπ", "RrΡρ", "SsΣσς", "TtΤτ", "YyΥυΎύΫϋ", "FfΦφ", "XxΧχ", "CcΨψ", "VvΩωΏώ", "Ww", "Qq" };
            string outText = string.Empty;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                bool ok = false;
                for (int k = 0; k < gr.Length; k++)
                {
                    string cher = gr[k];
                    if (cher.IndexOf(ch) != -1)
                    {
                        outText += cher[0];
                        ok = true;
                        break;
                    }
                }
                if (!ok)
                {
                    outText += ch;
                }
            }
            return outText;
        }

        /// <summary>
        /// The size is base plus canvas relative plus element relative, floored at 0.1 and then
        /// multiplied by zoom. For example, base 10, canvas +2 and element -1 give 11, which at
        /// zoom 1.5 becomes 16.5.
        /// </summary>
        private Font getFont(Font baseFont, LaserFormCanvas owner, double zoomFactor)
        {
            double s = baseFont.Size;
            s += owner.RelativeFontSize;
            s += this.RelativeFontSize;
            s = Math.Max(s, 0.1);
            FontStyle fs = FontStyle.Regular;
            if (this.Bold)
            {
                fs = fs | FontStyle.Bold;
            }

            return new Font(baseFont.FontFamily, (float)(s * zoomFactor), fs);
        }

        /// <summary>
        /// calculate HeightMM from text
        /// </summary>
        /// <returns>auto height in mm</returns>
        public double GetAutoHeightMM(PrintFormMacros macros, IModel macrosValues, Font baseFont, LaserFormCanvas owner, Graphics g, bool designMode)
        {
            // Returns HeightMM unchanged when AutoHeight is off. Collection code can therefore
            // call it for any element.
            if (this.AutoHeight)
            {
                bool is_zero = false;
                string text = generateText(macros, macrosValues, designMode, ref is_zero);
                Font f = getFont(baseFont, owner, 1);

                // Suppressed zero text is measured as empty, matching what PaintOn leaves undrawn.
                if (is_zero && this.SpaceIfZero)
                {
                    text = string.Empty;
                }

                double inchW = LaserFormHelper.mmToInchHundredth(this.WidthMM);
                // The font is built at zoom 1 and the width comes from WidthMM. The height limit
                // of 10000 lets the measurement grow as tall as the wrapped text needs, and the
                // result is converted back to mm.
                SizeF layoutSize = new SizeF((float)inchW, 10000.0F);

                SizeF descSize = g.MeasureString(text, f, layoutSize);
                return LaserFormHelper.inchHundredthToMM(descSize.Height);
            }
            else
            {
                return this.HeightMM;
            }
        }


        /// <summary>
        /// Edges count as inside. It uses HeightMM, not the auto height.
        /// </summary>
        public bool IsInArea(double x_mm, double y_mm)
        {
            return (
                x_mm >= this.LeftMM &&
                x_mm <= (this.LeftMM + this.WidthMM) &&
                y_mm >= this.TopMM &&
                y_mm <= (this.TopMM + this.HeightMM));
        }

        public int GetMouseResizingPosition(double x_mm, double y_mm, double zoomFactor)
        {
            return LaserFormHelper.getMouseResizingPosition(x_mm, y_mm, this.LeftMM, this.TopMM, this.WidthMM, this.HeightMM, zoomFactor);
        }
	}

    /// <summary>
    /// List order is paint order, so later elements are drawn over earlier ones.
    /// </summary>
    public class LaserFormElementCollection : System.Collections.CollectionBase
    {
        public void Add(LaserFormElement item)
        {
            List.Add(item);
        }

        public LaserFormElement this[int index]
        {
            get { return (LaserFormElement)List[index]; }
        }

        public bool Contains(LaserFormElement item)
        {
            return List.Contains(item);
        }

        public void Remove(LaserFormElement item)
        {
            List.Remove(item);
        }

        public int IndexOf(LaserFormElement item)
        {
            return List.IndexOf(item);
        }

        public void Insert(int index, LaserFormElement item)
        {
            List.Insert(index, item);
        }

        public FastTextCollection ToFastTextCollection()
        {
            FastTextCollection col = new FastTextCollection();
            foreach (LaserFormElement elem1 in this)
            {
                col.Add(elem1.ToFastText());
            }
            return col;
        }

        /// <summary>
        /// load elements from fast text
        /// </summary>
        public void FromFastTextCollection(FastTextCollection col)
        {
            this.List.Clear();
            foreach (FastText one in col)
            {
                LaserFormElement i2 = new LaserFormElement();
                i2.FromFastText(one); 
                Add(i2);
            }
        }

        public void PaintOn(Graphics g, SizeF pageOffset,Font baseFont, PointF offset, PrintFormMacros macros, IModel macrosValues, double zoomFactor, LaserForm form, LaserFormCanvas owner, bool designMode, bool testMode)
		{
			foreach(LaserFormElement td1 in this)
			{
                td1.PaintOn(g, pageOffset, baseFont, offset, macros, macrosValues, zoomFactor, form, owner, designMode, testMode);
			}
		}

        /// <summary>
        /// Searches from the end, so where elements overlap it returns the one painted last, on
        /// top. It returns null when nothing matches.
        /// </summary>
        public LaserFormElement FindByLocation(double x_mm, double y_mm)
        {
            for (int i = this.Count - 1; i >= 0; i--)
            {
                if (this[i].IsInArea(x_mm, y_mm))
                {
                    return this[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Sorts by TopMM and then LeftMM, which changes paint order too. Sorting InnerList skips
        /// CollectionBase's On* hooks, and ArrayList.Sort is not stable, so equal positions may
        /// swap.
        /// </summary>
        public void SortByYandX()
        {
            InnerList.Sort(new LaserFormElementYXComparer());
        }

        /// <summary>
        /// Each element's bottom uses its auto height when AutoHeight is set. The result starts at
        /// 0, so an empty list or elements with negative positions give 0.
        /// </summary>
        public double GetMaxBottomMM(PrintFormMacros macros, IModel macrosValues, Font baseFont, LaserFormCanvas owner, Graphics g, bool designMode)
        {
            double max_bottom = 0;
            foreach (LaserFormElement tdesc in this)
            {
                max_bottom = Math.Max(max_bottom, tdesc.TopMM + tdesc.GetAutoHeightMM(macros, macrosValues, baseFont, owner, g, designMode));
            }
            return max_bottom;
        }

        public double GetMaxRightMM()
        {
            double max_right = 0;
            foreach (LaserFormElement elem in this)
            {
                max_right = Math.Max(max_right, elem.LeftMM + elem.WidthMM);
            }
            return max_right;
        }

        /// <summary>
        /// Assigns the field directly, so no Changed event fires.
        /// </summary>
        public void SetRuntimeSelected(bool selected)
        {
            foreach (LaserFormElement item in this.List)
            {
                item.Runtime_Selected = selected;
            }
        }

        /// <summary>
        /// The last element in the list, which is the one painted on top; null when the list is
        /// empty.
        /// </summary>
        public LaserFormElement TopMost
        {
            get
            {
                if (this.Count == 0)
                {
                    return null;
                }
                else
                {
                    return this[this.Count-1];
                }
            }
        }
    }

    /// <summary>
    /// Orders elements by TopMM and then by LeftMM. Any object that is not a LaserFormElement
    /// throws InvalidCastException on the cast.
    /// </summary>
    public class LaserFormElementYXComparer : System.Collections.IComparer
    {
	    public int Compare(object x, object y )
	    {
            LaserFormElement individual1 = (LaserFormElement)x;
            LaserFormElement individual2 = (LaserFormElement)y;

            if (individual1.TopMM > individual2.TopMM)
            {
                return 1;
            }
            else if (individual1.TopMM < individual2.TopMM)
            {
                return -1;
            }
            else
            {
                if (individual1.LeftMM > individual2.LeftMM)
                {
                    return 1;
                }
                else if (individual1.LeftMM < individual2.LeftMM)
                {
                    return -1;
                }
                else
                {
                    // Elements at the same top and left compare equal, leaving their order to the
                    // sort.
                    return 0;
                }
            }
	    }
    }

}

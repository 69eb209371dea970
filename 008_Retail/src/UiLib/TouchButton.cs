using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.ComponentModel;
using Retail.AppModel;

namespace Retail.UiLib
{
    /// <summary>
    /// Buttons sit on a grid of square cells, ButtonSize pixels wide, separated by ButtonGap
    /// pixels.
    /// </summary>
    class ButtonLayout
    {
        public static int ButtonSize = 66;
        public static int ButtonGap = 4;
        public static string ScreenFontName = "Tahoma";
        public static float ScreenFontSize = 14.0f;

        public static Point GetLocation(int row, int col)
        {
            // Each cell step is 66 + 4 = 70 pixels, so column 2 starts at x = 140.
            int x = col * (ButtonSize + ButtonGap);
            int y = row * (ButtonSize + ButtonGap);
            return new Point(x, y);
        }

        public static Size GetSize(int widthInColumns, int heightInRows)
        {
            // The trailing gap is dropped, so a span of 2 columns is 2 * 70 - 4 = 136 pixels and
            // ends exactly where the next cell's gap begins.
            int w = widthInColumns * (ButtonSize + ButtonGap) - ButtonGap;
            int h = heightInRows * (ButtonSize + ButtonGap) - ButtonGap;
            return new Size(w, h);
        }

        public static Rectangle GetBounds(int row, int col, int widthInColumns, int heightInRows)
        {
            return new Rectangle(GetLocation(row, col), GetSize(widthInColumns, heightInRows));
        }
    }

    class TouchButton : Control
    {
        private static Dictionary<ButtonColorClass, ColorScheme> colorSchemes;
        /// <summary>
        /// The scheme table is filled before any instance exists, so OnPaint can always read from
        /// it.
        /// </summary>
        static TouchButton()
        {
            initColorSchemes();
        }

        ButtonColorClass colorClass;

        int colSpan = 1;
        int rowSpan = 1;

        public TouchButton()
        {
            SetStyle(ControlStyles.StandardClick, true);
            // With double-click off, rapid taps reach the control as clicks instead of being
            // absorbed as a double-click.
            SetStyle(ControlStyles.StandardDoubleClick, false);
            TabStop = false;
        }

        // Set text and color class when creationg instance of this class
        public TouchButton(string text, ButtonColorClass colorClass, Command command = null)
        {
            this.Text = text;
            this.colorClass = colorClass;
            this.command = command;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }

        // Allow use to switch the color scheme programmatically
        public ButtonColorClass ColorClass
        {
            get
            {
                return this.colorClass;
            }
            set
            {
                this.colorClass = value;
                Invalidate();
            }
        }
        public int ColSpan
        {
            get
            {
                return this.colSpan;
            }
            set
            {
                this.colSpan = value;
                // Changing a span changes the button's size on the grid, so the parent is asked to
                // lay out again.
                if (Parent != null)
                {
                    Parent.PerformLayout();
                }
            }
        }
        public int RowSpan
        {
            get
            {
                return this.rowSpan;
            }
            set
            {
                this.rowSpan = value;
                if (Parent != null)
                {
                    Parent.PerformLayout();
                }
            }
        }

        private static void initColorSchemes()
        {
            colorSchemes = new Dictionary<ButtonColorClass, ColorScheme>();
            // The arguments are, in order: gradient top, gradient bottom, border and text colour.
            // Each must be six hex digits, optionally preceded by '#'.
            colorSchemes[ButtonColorClass.Blue] = new ColorScheme("#2065A6", "#002D72", "#2F74AD", "#ffffff");
            colorSchemes[ButtonColorClass.Cyan] = new ColorScheme("#07ADDD", "#006986", "#0CBBEA", "#ffffff");
            colorSchemes[ButtonColorClass.Red] = new ColorScheme("#E11923", "#A31917", "#C42A34", "#ffffff");
            colorSchemes[ButtonColorClass.Green] = new ColorScheme("#4DA33E", "#046E2E", "#3A842B", "#ffffff");
            colorSchemes[ButtonColorClass.Yellow] = new ColorScheme("#F3D60C", "#FB9705", "#FFEE04", "#333333");
            colorSchemes[ButtonColorClass.Violet] = new ColorScheme("#84437D", "#511761", "#8B558F", "#ffffff");
            colorSchemes[ButtonColorClass.LightGray] = new ColorScheme("#D8DCDD", "#969EA1", "#D2D6D7", "#333333");
            colorSchemes[ButtonColorClass.DarkGray] = new ColorScheme("#677075", "#393D3E", "#6D7F81", "#ffffff");
            colorSchemes[ButtonColorClass.Black] = new ColorScheme("#444C4F", "#141517", "#4D5558", "#ffffff");
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        Command command;

        public Command Command
        {
            get
            {
                return command;
            }
            set
            {
                command = value;
            }
        }

        // Button might be bound to an encapuslated input handler, that returns a command to execute
        // when our we receive keyboard input. In this case we want the button to draw that key on its
        // face. So allow binding of the non-Closing version too
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        Keys displayKey;

        public Keys DisplayKey
        {
            get
            {
                return displayKey;
            }
            set
            {
                displayKey = value;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Just in case the internal state were changed
            ColorScheme colorScheme = colorSchemes[ColorClass];

            // Build global layout characteristics
            int radius = 6;
            int borderThickness = 3;
            int startTextBorder = 5;

            // Create the 1st layer of the button drawing: A background, rounded rectangle whose gra colors 
            // depend on the selected button style. It has a surround border also.
            GraphicsPath path = createRoundedRectangle(0, 0, Width, Height, radius);
            LinearGradientBrush brBackground = new LinearGradientBrush(new Point(0, 0), new Point(0, Height), colorScheme.BgLight, colorScheme.BgDark);
            Pen penBorder = new Pen(colorScheme.Border, borderThickness);
            Brush brLabel = new SolidBrush(colorScheme.Text);
            
            // Paint rounded rectangle filled per brush, and with its outline per pen
            e.Graphics.FillPath(brBackground, path);
            e.Graphics.DrawPath(penBorder, path);

            // Draw button text inside the rounded rectangle, at its center and word-wrapped to a rectangle smaller than the original.
            // Also note the supported \n escape sequence in the button text, that triggers a line feed; we also need to replace it...
            StringFormat stringFormat = new StringFormat();
            stringFormat.Alignment = StringAlignment.Center;
            stringFormat.LineAlignment = StringAlignment.Center;
            // A 5-pixel margin on every side: for a 136 x 66 button, text wraps inside 126 x 56.
            RectangleF rect = new RectangleF(startTextBorder, startTextBorder, Width - startTextBorder * 2, Height - startTextBorder * 2);
            // Button text may contain the two characters backslash and n, for example from
            // configuration, and each pair becomes a real line break.
            string txt = Text.Replace("\\n", "\n");
            e.Graphics.DrawString(txt, Font, brLabel, rect, stringFormat);

            // Draw a piece of text reflecting our trigger key so that user may see it
            if (displayKey != Keys.None)
            {
                stringFormat.Alignment = StringAlignment.Far;
                stringFormat.LineAlignment = StringAlignment.Near;
                // The key label is drawn at two-thirds of the font size in the top-right corner,
                // at alpha 100 out of 255.
                Font f = new Font(Font.FontFamily, Font.Size * 0.66f);
                Brush br = new SolidBrush(Color.FromArgb(100, colorScheme.Text)); // Same color as text but semi-transparent...
                e.Graphics.DrawString(displayKey.ToString(), f, br, rect, stringFormat);
            }
        }

        private GraphicsPath createRoundedRectangle(int x, int y, int width, int height, int radius)
        {
            GraphicsPath path = new GraphicsPath();

            // Corners are added clockwise from the top-left, each joined to the next by a straight
            // edge, and CloseFigure joins the last edge to the first.
            path.AddArc(x, y, radius, radius, 180, 90);
            path.AddLine(x + radius, y, x + width - radius, y);
            path.AddArc(x + width - 2 * radius, y, 2 * radius, 2 * radius, 270, 90);
            path.AddLine(x + width, y + radius, x + width, y + height - radius);
            path.AddArc(x + width - 2 * radius, y + height - 2 * radius, 2 * radius, 2 * radius, 0, 90);
            path.AddLine(x + width - radius, y + height, x + radius, y + height);
            path.AddArc(x, y + height - 2 * radius, 2 * radius, 2 * radius, 90, 90);
            path.AddLine(x, y + height - radius, x, y + radius);
            path.CloseFigure();
            return path;
        }

        public void PerformClick()
        {
            // Allow outside caller to fire us too...
            OnClick(EventArgs.Empty);
        }

        // Check for left-clicks that qualify as double-clicks and convert them
        protected override void OnMouseClick(MouseEventArgs e)
        {
            // Repeated left taps arrive with Clicks greater than 1. Each one is turned into a
            // Click so that no tap is lost.
            if (e.Clicks > 1 && e.Button == MouseButtons.Left)
            {
                // Left-double-click, convert to left-click
                OnClick(EventArgs.Empty);
                return;
            }
            base.OnMouseClick(e);
        }

        // Check for dobule-clicks and convert them to clicks
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            // We will never get doubleclicks since DoubleClick style is set to false!
            OnClick(EventArgs.Empty);
        }

        private class ColorScheme
        {
            public Color BgLight; // Background is a gradiet starting at bgLight at the top
            public Color BgDark; // and ending at bgDark at the bottom
            public Color Border; // Black border, gray border...
            public Color Text; // Text color to use while drawing button

            public ColorScheme(string bgLight, string bgDark, string border, string text)
            {
                this.BgLight = fromCss(bgLight);
                this.BgDark = fromCss(bgDark);
                this.Border = fromCss(border);
                this.Text = fromCss(text);
            }

            private Color fromCss(string color)
            {
                // For "#2065A6": r = 0x20 = 32, g = 0x65 = 101, b = 0xA6 = 166. Any length other
                // than 6 after the '#' throws.
                color = color.TrimStart(new char[] { '#' });
                if (color.Length != 6)
                {
                    throw new Exception("Was expecting css color of 6 digits");
                }
                int r = int.Parse(color.Substring(0, 2), NumberStyles.HexNumber);
                int g = int.Parse(color.Substring(2, 2), NumberStyles.HexNumber);
                int b = int.Parse(color.Substring(4, 2), NumberStyles.HexNumber);
                return Color.FromArgb(r, g, b);
            }
        }
    }
}

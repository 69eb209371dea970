using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvriRio
{
    /// <summary>
    /// The page of the LaserFormEditor: a white, double-buffered surface that draws the snap grid
    /// and leaves the rest of the painting to PaintRequested. It takes the focus when clicked and
    /// reports every key, arrows included, through KeyDowned.
    /// </summary>
    public class LaserFormDrawingControl : UserControl
    {
        public event PaintEventHandler PaintRequested;
        public event KeyEventHandler KeyDowned;

        public LaserFormDrawingControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            this.BackColor = Color.White;
            this.TabStop = true;
        }

        double gridSizePixels = 0;
        /// <summary>
        /// The distance of the grid lines in screen pixels.
        /// </summary>
        public double GridSizePixels
        {
            get { return gridSizePixels; }
            set
            {
                gridSizePixels = value;
                Invalidate();
            }
        }

        bool gridVisible = false;
        public bool GridVisible
        {
            get { return gridVisible; }
            set
            {
                gridVisible = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // A grid finer than 3 pixels would only grey the page, so it is left out.
            if (gridVisible && gridSizePixels >= 3)
            {
                using (Pen pen = new Pen(Color.FromArgb(40, 0, 0, 255)))
                {
                    for (double x = gridSizePixels; x < Width; x += gridSizePixels)
                        e.Graphics.DrawLine(pen, (float)x, 0, (float)x, Height);
                    for (double y = gridSizePixels; y < Height; y += gridSizePixels)
                        e.Graphics.DrawLine(pen, 0, (float)y, Width, (float)y);
                }
            }

            if (PaintRequested != null)
                PaintRequested(this, e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (KeyDowned != null)
                KeyDowned(this, e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            base.OnMouseDown(e);
        }
    }
}

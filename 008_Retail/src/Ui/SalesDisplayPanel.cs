/*
 * A user control that shows two text lines stacked in its left half and a large amount in its
 * right half, with the label bounds recomputed on every layout pass.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Retail.Ui {
    // Displays 2-line parameter/status (left portion)
    // and large number (right portion) beginning at right.

    public partial class SalesDisplayPanel : UserControl {
        public SalesDisplayPanel() {
            InitializeComponent();
        }

        protected override void OnLayout(LayoutEventArgs e) {
            // Halves round down: with no padding, a width of 814 and a height of 118 give 407 and
            // 59, so each line is 407×59 and the amount is 407×118 starting at x 407.
            int halfWidth = (this.Width - this.Padding.Horizontal) / 2;
            int halfHeight = (this.Height - this.Padding.Vertical) / 2;
            lblLine1.Bounds = new Rectangle(this.Padding.Left, this.Padding.Top, halfWidth, halfHeight);
            lblLine2.Bounds = new Rectangle(this.Padding.Left, this.Padding.Top + halfHeight, halfWidth, halfHeight);
            lblAmount.Bounds = new Rectangle(this.Padding.Left + halfWidth, this.Padding.Top, halfWidth, this.Height - this.Padding.Vertical);
        }

        public string Line1 {
            get { return lblLine1.Text; }
            set { lblLine1.Text = value; }
        }

        public string Line2 {
            get { return lblLine2.Text; }
            set { lblLine2.Text = value; }
        }

        public string LineLarge {
            get { return lblAmount.Text; }
            set { lblAmount.Text = value; }
        }

    }
}

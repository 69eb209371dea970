/*
 * Side panel that shows and edits the PrintForm of the bound LaserChildForm. Paper size and
 * orientation are written straight onto the PrintForm. Margins are turned into the bounds of the
 * current plate and sent to the editor together with a snapshot taken before the change. The add
 * and delete page buttons only raise events. Every PropertyChanged of the bound form refills all
 * controls, while the refreshing flag stops those refills from writing back. Until Bind is called
 * boundPlate is null, so every handler returns without doing anything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EvriRio;
using EvriRio.PrintForms;
using EvriRio.PrintForms.Laser;

namespace PrintForms.Editor
{
    /// <summary>
    /// Properties of the whole laser form: paper size and orientation (written to the PrintForm),
    /// the margins of the current page (the bounds of its plate, committed through the editor so
    /// they can be undone) and the pages (added and deleted by the editor on request).
    /// </summary>
    public class PropertiesOfForm : UserControl
    {
        protected LaserChildForm boundForm = null;

        /// <summary>
        /// True only while refreshData is filling the controls.
        /// </summary>
        private bool refreshing = false;

        public PropertiesOfForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebinding first unbinds, so the previous form never keeps this handler attached.
        /// </summary>
        public void Bind(LaserChildForm childForm)
        {
            if (boundForm != null) Unbind();

            boundForm = childForm;
            // refreshData right after subscribing makes the controls show the new form at once,
            // not only after its first change.
            boundForm.PropertyChanged += new PropertyChangedEventHandler(boundForm_PropertyChanged);
            refreshData();
        }

        public void Unbind()
        {
            if (boundForm != null)
            {
                // A new delegate instance still removes the earlier one, because delegates compare
                // equal by target and method.
                boundForm.PropertyChanged -= new PropertyChangedEventHandler(boundForm_PropertyChanged);
                boundForm = null;
                // With no form bound, refreshData blanks every control.
                refreshData();
            }
        }

        public LaserChildForm BoundForm
        {
            get { return boundForm; }
        }

        private PrintForm boundPrintForm
        {
            get { return boundForm == null ? null : boundForm.PrintForm; }
        }

        /// <summary>
        /// The plate of the page shown in the editor; its bounds are the page margins.
        /// </summary>
        private Plate boundPlate
        {
            get
            {
                if (boundPrintForm == null || boundPrintForm.Plates.Count == 0) return null;
                // The editor's page number is kept within 0..Count-1, so the panel shows a plate
                // that exists even when PlateNo is outside the list.
                int n = QuarofenMath.InRange(boundForm.PlateNo, 0, boundPrintForm.Plates.Count - 1);
                return (Plate)boundPrintForm.Plates[n];
            }
        }

        /// <summary>
        /// Page size as laid out: landscape swaps width and height, as the editor's page panel does.
        /// </summary>
        private SizeF effectivePageSize
        {
            get
            {
                // A4 (210 x 297) in landscape is laid out as 297 x 210, and the right and bottom
                // margins are measured against that.
                if (boundPrintForm.Landscape) return new SizeF(boundPrintForm.PageHeight, boundPrintForm.PageWidth);
                return new SizeF(boundPrintForm.PageWidth, boundPrintForm.PageHeight);
            }
        }

        private void boundForm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            refreshData();
        }

        private void refreshData()
        {
            // Setting control values raises their change events; the flag makes those handlers
            // return without writing back.
            refreshing = true;
            if (boundPlate == null)
            {
                txtPageWidth.Text = string.Empty;
                txtPageHeight.Text = string.Empty;
                chkLandscape.Checked = false;
                txtTopMargin.Text = string.Empty;
                txtLeftMargin.Text = string.Empty;
                txtRightMargin.Text = string.Empty;
                txtBottomMargin.Text = string.Empty;
                lblPages.Text = string.Empty;
            }
            else
            {
                SizeF page = effectivePageSize;
                // The size boxes show the stored width and height unswapped, while the margins use
                // the swapped size.
                txtPageWidth.Text = boundPrintForm.PageWidth.ToString();
                txtPageHeight.Text = boundPrintForm.PageHeight.ToString();
                chkLandscape.Checked = boundPrintForm.Landscape;
                txtTopMargin.Text = Cv.ToString((decimal)boundPlate.Top, 2);
                txtLeftMargin.Text = Cv.ToString((decimal)boundPlate.Left, 2);
                // The right margin is measured from the page edge: page width 210 with the plate
                // ending at 195 shows 15.00.
                txtRightMargin.Text = Cv.ToString((decimal)(page.Width - boundPlate.Right), 2);
                txtBottomMargin.Text = Cv.ToString((decimal)(page.Height - boundPlate.Bottom), 2);
                // IndexOf plus one gives a 1-based page number for the clamped plate, so the label
                // reads 1 from 1 for a single page.
                lblPages.Text = "Σελίδα " + (boundPrintForm.Plates.IndexOf(boundPlate) + 1).ToString() + " από " + boundPrintForm.Plates.Count.ToString();
            }
            refreshing = false;
        }

        /// <summary>
        /// Paper sizes are written when focus leaves the box, so typing does not push half-entered
        /// numbers into the form. Empty or unreadable text keeps A4.
        /// </summary>
        private void txtPageWidth_Leave(object sender, EventArgs e)
        {
            if (refreshing || boundPlate == null) return;
            int width = Cv.ToInteger(txtPageWidth.Text);
            // Leaving the box without changing the number writes nothing.
            if (width == boundPrintForm.PageWidth) return;
            // A negative width also falls back to 210.
            boundPrintForm.PageWidth = width > 0 ? width : 210;
        }

        private void txtPageHeight_Leave(object sender, EventArgs e)
        {
            if (refreshing || boundPlate == null) return;
            int height = Cv.ToInteger(txtPageHeight.Text);
            if (height == boundPrintForm.PageHeight) return;
            boundPrintForm.PageHeight = height > 0 ? height : 297;
        }

        private void chkLandscape_CheckedChanged(object sender, EventArgs e)
        {
            if (refreshing || boundPlate == null) return;
            // Unlike the text boxes, the checkbox writes as soon as it changes.
            boundPrintForm.Landscape = chkLandscape.Checked;
        }

        /// <summary>
        /// Any margin box rebuilds the plate's bounds from all four margins.
        /// </summary>
        private void margin_Leave(object sender, EventArgs e)
        {
            if (refreshing || boundPlate == null) return;

            Plate plate = boundPlate;
            SizeF page = effectivePageSize;
            float top = (float)Cv.ToDecimal(txtTopMargin.Text);
            float left = (float)Cv.ToDecimal(txtLeftMargin.Text);
            float right = (float)Cv.ToDecimal(txtRightMargin.Text);
            float bottom = (float)Cv.ToDecimal(txtBottomMargin.Text);
            // Page 210 x 297 with margins top 10, left 15, right 15, bottom 20 gives bounds (15,
            // 10, 180, 267).
            RectangleF bounds = new RectangleF(left, top, page.Width - left - right, page.Height - top - bottom);
            // Identical bounds commit nothing, so no empty undo step is recorded.
            if (bounds == plate.Bounds) return;

            // The snapshot must be taken before Left/Top/Width/Height change, because it is the
            // state the editor keeps for undo.
            FastText before = new FastText();
            plate.ToFastText(before);
            List<FastText> snapshotBeforeChanges = new List<FastText>();
            snapshotBeforeChanges.Add(before);

            plate.Left = bounds.Left;
            plate.Top = bounds.Top;
            plate.Width = bounds.Width;
            plate.Height = bounds.Height;

            BindingList<Printable> printables = new BindingList<Printable>();
            printables.Add(plate);
            // refreshData afterwards reformats all four boxes from the plate to two decimals.
            if (this.EditorCommitChangesRequest != null) EditorCommitChangesRequest(printables, snapshotBeforeChanges);
            refreshData();
        }

        private void btnAddPage_Click(object sender, EventArgs e)
        {
            if (boundPlate == null) return;
            // The panel does not add the page itself; refreshData then shows whatever page count
            // the handler left.
            if (this.AddPageRequested != null) AddPageRequested(this, EventArgs.Empty);
            refreshData();
        }

        private void btnDelPage_Click(object sender, EventArgs e)
        {
            if (boundPlate == null) return;
            if (this.DelPageRequested != null) DelPageRequested(this, EventArgs.Empty);
            refreshData();
        }

        /// <summary>
        /// Sends the changed plate together with its state before the change.
        /// </summary>
        public event EditorCommitChangesEventHandler EditorCommitChangesRequest;

        public event EventHandler AddPageRequested;
        public event EventHandler DelPageRequested;

        #region Component

        /// <summary>
        /// The label is placed 3 pixels lower than the given y, so its text lines up with a text
        /// box at the same y.
        /// </summary>
        private Label addLabel(string text, int x, int y, int width)
        {
            Label label = new Label();
            label.Location = new Point(x, y + 3);
            label.Size = new Size(width, 17);
            label.Text = text;
            this.Controls.Add(label);
            return label;
        }

        /// <summary>
        /// Every box commits on Leave through the given handler, never while the user is typing.
        /// </summary>
        private TextBox addTextBox(int x, int y, int width, EventHandler leave)
        {
            TextBox box = new TextBox();
            box.Location = new Point(x, y);
            box.Size = new Size(width, 20);
            box.Leave += leave;
            this.Controls.Add(box);
            return box;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();

            addLabel("Χαρτί", 3, 4, 180).Font = new Font(this.Font, FontStyle.Bold);
            addLabel("Πλάτος", 3, 26, 64);
            this.txtPageWidth = addTextBox(70, 26, 44, new EventHandler(this.txtPageWidth_Leave));
            addLabel("mm", 120, 26, 30);
            addLabel("Υψος", 3, 50, 64);
            this.txtPageHeight = addTextBox(70, 50, 44, new EventHandler(this.txtPageHeight_Leave));
            addLabel("mm", 120, 50, 30);
            addLabel("A4 = 210 x 297, A5 = 148 x 210", 3, 72, 200);

            this.chkLandscape = new CheckBox();
            this.chkLandscape.Location = new Point(70, 94);
            this.chkLandscape.Size = new Size(130, 17);
            this.chkLandscape.Text = "Landscape";
            this.chkLandscape.CheckedChanged += new EventHandler(this.chkLandscape_CheckedChanged);
            this.Controls.Add(this.chkLandscape);

            addLabel("Περιθώρια σελίδας", 3, 122, 180).Font = new Font(this.Font, FontStyle.Bold);
            addLabel("Πάνω", 3, 144, 64);
            this.txtTopMargin = addTextBox(70, 144, 44, new EventHandler(this.margin_Leave));
            addLabel("Αριστερά", 3, 168, 64);
            this.txtLeftMargin = addTextBox(70, 168, 44, new EventHandler(this.margin_Leave));
            addLabel("Δεξιά", 3, 192, 64);
            this.txtRightMargin = addTextBox(70, 192, 44, new EventHandler(this.margin_Leave));
            addLabel("Κάτω", 3, 216, 64);
            this.txtBottomMargin = addTextBox(70, 216, 44, new EventHandler(this.margin_Leave));
            addLabel("mm", 120, 144, 30);
            addLabel("mm", 120, 168, 30);
            addLabel("mm", 120, 192, 30);
            addLabel("mm", 120, 216, 30);

            addLabel("Σελίδες", 3, 246, 180).Font = new Font(this.Font, FontStyle.Bold);
            this.lblPages = addLabel(string.Empty, 3, 268, 180);

            this.btnAddPage = new Button();
            this.btnAddPage.Location = new Point(3, 292);
            this.btnAddPage.Size = new Size(96, 23);
            this.btnAddPage.Text = "Προσθήκη";
            this.btnAddPage.Click += new EventHandler(this.btnAddPage_Click);
            this.Controls.Add(this.btnAddPage);

            this.btnDelPage = new Button();
            this.btnDelPage.Location = new Point(104, 292);
            this.btnDelPage.Size = new Size(96, 23);
            this.btnDelPage.Text = "Διαγραφή";
            this.btnDelPage.Click += new EventHandler(this.btnDelPage_Click);
            this.Controls.Add(this.btnDelPage);

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "PropertiesOfForm";
            this.Size = new Size(208, 448);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private TextBox txtPageWidth;
        private TextBox txtPageHeight;
        private CheckBox chkLandscape;
        private TextBox txtTopMargin;
        private TextBox txtLeftMargin;
        private TextBox txtRightMargin;
        private TextBox txtBottomMargin;
        private Label lblPages;
        private Button btnAddPage;
        private Button btnDelPage;

        #endregion
    }
}

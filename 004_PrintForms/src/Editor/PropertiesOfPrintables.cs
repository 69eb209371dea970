/*
 * Shows the properties of the last printable in a bound list and writes every edit to all
 * printables in that list. Bind subscribes to the list's ListChanged, so any change to the list
 * redraws the controls through refreshData. During that redraw the refreshing flag makes the
 * control events return early, so displayed values are never written back. Each edit handler first
 * saves every bound printable into a FastText snapshot, then assigns the new value, then raises
 * EditorCommitChangesRequest with the list and that snapshot. The "..." button only raises
 * TextButtonClicked and changes nothing itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using EvriRio;
using EvriRio.PrintForms.Laser;

namespace PrintForms.Editor
{
    /// <summary>
    /// Shared editor of the selected canvases or elements: position, size, text, border and font.
    /// Used inside PropertiesOfCanvases and PropertiesOfElements, which relay its commit requests
    /// and handle its "..." text button.
    /// </summary>
    public class PropertiesOfPrintables : UserControl
    {
        /// <summary>
        /// Null while unbound; ListChanged is subscribed only while this holds a list, and
        /// Bind/Unbind keep at most one list subscribed.
        /// </summary>
        private BindingList<Printable> boundPrintables = null;

        /// <summary>
        /// True only while refreshData runs. Setting SelectedIndex, Value or Checked there fires
        /// the change events, and every edit handler tests this flag first so those events return
        /// instead of taking a snapshot and requesting a commit.
        /// </summary>
        private bool refreshing = false;
        /// <summary>
        /// Replaced by a new list on every edit, holding one FastText per bound printable in list
        /// order, filled before any value is assigned.
        /// </summary>
        private List<FastText> snapshotBeforeChanges;

        /// <summary>
        /// Raised by the "..." button next to the text; the owner edits the text its own way.
        /// </summary>
        public event EventHandler TextButtonClicked;

        public PropertiesOfPrintables()
        {
            InitializeComponent();

            // Runs after InitializeComponent because it fills the combo boxes that
            // InitializeComponent creates.
            postInit();
        }

        /// <summary>
        /// Items of the border list are the enum member names, so refreshData and Enum.Parse
        /// round-trip them; the first font entry is empty, meaning the font of the parent.
        /// </summary>
        private void postInit()
        {
            this.cmbBorderStyle.Items.AddRange(Enum.GetNames(typeof(Printable.BorderStyleType)));

            // Index 0 is the empty entry; refreshData selects it for a null FontName and
            // cmbFontName_SelectedIndexChanged turns it back into null.
            this.cmbFontName.Items.Add(string.Empty);
            InstalledFontCollection icoll = new InstalledFontCollection();
            foreach (FontFamily ff in icoll.Families)
                this.cmbFontName.Items.Add(ff.Name);
        }

        public void Bind(BindingList<Printable> printables)
        {
            // Dropping the old subscription first keeps a previous list from redrawing this
            // control.
            if (boundPrintables != null) Unbind();

            boundPrintables = printables;
            boundPrintables.ListChanged += new ListChangedEventHandler(boundPrintables_ListChanged);
            refreshData();
        }

        public void Unbind()
        {
            if (boundPrintables != null)
            {
                // A new delegate instance still unsubscribes, because delegates compare equal by
                // target and method.
                boundPrintables.ListChanged -= new ListChangedEventHandler(boundPrintables_ListChanged);
                boundPrintables = null;
                // With no list bound, refreshData clears every control.
                refreshData();
            }
        }

        public BindingList<Printable> BoundPrintables
        {
            get { return boundPrintables; }
        }

        /// <summary>
        /// The last selected printable drives the displayed values; null when nothing is selected,
        /// which also blocks every edit handler.
        /// </summary>
        public Printable TopBound
        {
            get
            {
                if (boundPrintables == null || boundPrintables.Count == 0) return null;

                // With three printables selected, index 2 is shown.
                return boundPrintables[boundPrintables.Count - 1];
            }
        }

        private void boundPrintables_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Any ListChanged event (add, remove, reset or item change) redraws from the new last
            // item.
            refreshData();
        }

        private void refreshData()
        {
            refreshing = true;
            if (TopBound == null)
            {
                txtLeft.Text = string.Empty;
                txtTop.Text = string.Empty;
                txtWidth.Text = string.Empty;
                txtHeight.Text = string.Empty;
                txtText.Text = string.Empty;
                cmbBorderStyle.SelectedIndex = -1;
                // Zero is inside both ranges (border 0..20, font size -50..100); NumericUpDown
                // throws on a value outside Minimum..Maximum.
                numBorderWidth.Value = 0;
                cmbFontName.SelectedIndex = -1;
                numFontSize.Value = 0;
                chkBold.Checked = false;
                chkItalic.Checked = false;
                chkUnderline.Checked = false;
            }
            else
            {
                // Formatted with the same Cv.ToString(..., 2) call the Leave handlers compare
                // against, so a box left untouched counts as unchanged and commits nothing.
                txtLeft.Text = Cv.ToString((decimal)TopBound.Left, 2);
                txtTop.Text = Cv.ToString((decimal)TopBound.Top, 2);
                txtWidth.Text = Cv.ToString((decimal)TopBound.Width, 2);
                txtHeight.Text = Cv.ToString((decimal)TopBound.Height, 2);
                txtText.Text = TopBound.Text;
                // Matches the item by enum member name, since postInit filled the list from
                // Enum.GetNames.
                cmbBorderStyle.SelectedItem = TopBound.BorderStyle.ToString();
                // Clamped only for display, e.g. a BorderWidth of 35 shows 20 and -3 shows 0. The
                // printable keeps its value until the user edits this box.
                numBorderWidth.Value = Math.Max(numBorderWidth.Minimum, Math.Min(numBorderWidth.Maximum, TopBound.BorderWidth));
                cmbFontName.SelectedItem = TopBound.FontName == null ? string.Empty : TopBound.FontName;
                // Same clamping into -50..100, e.g. 120 shows as 100.
                numFontSize.Value = Math.Max(numFontSize.Minimum, Math.Min(numFontSize.Maximum, TopBound.FontSizeAdjust));
                chkBold.Checked = TopBound.FontBold;
                chkItalic.Checked = TopBound.FontItalic;
                chkUnderline.Checked = TopBound.FontUnderline;
            }
            refreshing = false;
        }

        /// <summary>
        /// Position and size are written when focus leaves the box, so typing does not push
        /// half-entered numbers into the form.
        /// </summary>
        private void txtLeft_Leave(object sender, EventArgs e)
        {
            // Nothing is written when the text still equals TopBound's formatted value. Otherwise
            // the parsed number goes to every bound printable, not only TopBound. Snapshot,
            // assignment and commit request must run in this order so the snapshot holds the
            // values before the change.
            if (refreshing || this.TopBound == null || txtLeft.Text == Cv.ToString((decimal)TopBound.Left, 2)) return;
            takeSnapshot();
            foreach (Printable printable in this.boundPrintables) printable.Left = (float)Cv.ToDecimal(txtLeft.Text);
            requestCommitChanges();
        }

        private void txtTop_Leave(object sender, EventArgs e)
        {
            if (refreshing || this.TopBound == null || txtTop.Text == Cv.ToString((decimal)TopBound.Top, 2)) return;
            takeSnapshot();
            foreach (Printable printable in this.boundPrintables) printable.Top = (float)Cv.ToDecimal(txtTop.Text);
            requestCommitChanges();
        }

        private void txtWidth_Leave(object sender, EventArgs e)
        {
            if (refreshing || this.TopBound == null || txtWidth.Text == Cv.ToString((decimal)TopBound.Width, 2)) return;
            takeSnapshot();
            foreach (Printable printable in this.boundPrintables) printable.Width = (float)Cv.ToDecimal(txtWidth.Text);
            requestCommitChanges();
        }

        private void txtHeight_Leave(object sender, EventArgs e)
        {
            if (refreshing || this.TopBound == null || txtHeight.Text == Cv.ToString((decimal)TopBound.Height, 2)) return;
            takeSnapshot();
            foreach (Printable printable in this.boundPrintables) printable.Height = (float)Cv.ToDecimal(txtHeight.Text);
            requestCommitChanges();
        }

        private void txtText_Leave(object sender, EventArgs e)
        {
            // Text is compared raw, without formatting; the new text replaces the text of every
            // bound printable.
            if (refreshing || this.TopBound == null || txtText.Text == TopBound.Text) return;
            takeSnapshot();
            foreach (Printable printable in this.boundPrintables) printable.Text = txtText.Text;
            requestCommitChanges();
        }

        private void btnText_Click(object sender, EventArgs e)
        {
            // No snapshot or commit happens here; the subscriber is left to change the text and
            // commit.
            if (this.TopBound == null) return;
            if (this.TextButtonClicked != null) TextButtonClicked(this, EventArgs.Empty);
        }

        private void cmbBorderStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem is null when the index is -1, and then nothing is parsed.
            if (refreshing || this.TopBound == null || cmbBorderStyle.SelectedItem == null) return;
            takeSnapshot();
            // Parsing the name back works because the items are exactly the enum names.
            Printable.BorderStyleType style = (Printable.BorderStyleType)Enum.Parse(typeof(Printable.BorderStyleType), cmbBorderStyle.SelectedItem.ToString());
            foreach (Printable printable in this.boundPrintables) printable.BorderStyle = style;
            requestCommitChanges();
        }

        private void numBorderWidth_ValueChanged(object sender, EventArgs e)
        {
            // ValueChanged fires on each step of the arrows, so every step takes its own snapshot
            // and raises its own commit request.
            if (refreshing || this.TopBound == null) return;
            takeSnapshot();
            foreach (Printable printable in this.boundPrintables) printable.BorderWidth = (int)numBorderWidth.Value;
            requestCommitChanges();
        }

        private void cmbFontName_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (refreshing || this.TopBound == null) return;
            takeSnapshot();
            // The empty entry gives null, so the printable takes its parent's font again.
            string name = (cmbFontName.SelectedItem == null || cmbFontName.SelectedItem.ToString().Length == 0) ? null : cmbFontName.SelectedItem.ToString();
            foreach (Printable printable in this.boundPrintables) printable.FontName = name;
            requestCommitChanges();
        }

        private void numFontSize_ValueChanged(object sender, EventArgs e)
        {
            if (refreshing || this.TopBound == null) return;
            takeSnapshot();
            // Every bound printable gets the same adjustment, whatever value each had before.
            foreach (Printable printable in this.boundPrintables) printable.FontSizeAdjust = (int)numFontSize.Value;
            requestCommitChanges();
        }

        private void chkBold_CheckedChanged(object sender, EventArgs e)
        {
            if (refreshing || this.TopBound == null) return;
            takeSnapshot();
            foreach (Printable printable in this.boundPrintables) printable.FontBold = chkBold.Checked;
            requestCommitChanges();
        }

        private void chkItalic_CheckedChanged(object sender, EventArgs e)
        {
            if (refreshing || this.TopBound == null) return;
            takeSnapshot();
            foreach (Printable printable in this.boundPrintables) printable.FontItalic = chkItalic.Checked;
            requestCommitChanges();
        }

        private void chkUnderline_CheckedChanged(object sender, EventArgs e)
        {
            if (refreshing || this.TopBound == null) return;
            takeSnapshot();
            foreach (Printable printable in this.boundPrintables) printable.FontUnderline = chkUnderline.Checked;
            requestCommitChanges();
        }

        private void takeSnapshot()
        {
            // A fresh list each time, so a list already passed to a commit handler is not changed
            // by a later edit.
            snapshotBeforeChanges = new List<FastText>();
            foreach (Printable printable in boundPrintables)
            {
                FastText a = new FastText();
                printable.ToFastText(a);
                snapshotBeforeChanges.Add(a);
            }
        }

        public event EditorCommitChangesEventHandler EditorCommitChangesRequest;
        private void requestCommitChanges()
        {
            // The handler receives the bound list and the snapshot, not this control. With no
            // subscriber the printables stay changed and nothing is raised.
            if (this.EditorCommitChangesRequest != null) EditorCommitChangesRequest(this.boundPrintables, this.snapshotBeforeChanges);
        }

        #region Component

        private Label addLabel(string text, int x, int y, int width)
        {
            Label label = new Label();
            // Shifted down 3 pixels so the label text lines up with a 20-pixel box placed at the
            // same y.
            label.Location = new Point(x, y + 3);
            label.Size = new Size(width, 17);
            label.Text = text;
            this.Controls.Add(label);
            return label;
        }

        /// <summary>
        /// Each box commits on Leave and never on TextChanged.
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

        /// <summary>
        /// The controls are built in code with fixed pixel positions. The text, border and font
        /// rows stretch with the width through Right anchors, and the "..." button stays at the
        /// right edge.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            addLabel("Θέση", 3, 4, 56);
            addLabel("X", 60, 4, 14);
            this.txtLeft = addTextBox(76, 4, 44, new EventHandler(this.txtLeft_Leave));
            addLabel("Y", 126, 4, 14);
            this.txtTop = addTextBox(142, 4, 44, new EventHandler(this.txtTop_Leave));

            addLabel("Μέγεθος", 3, 30, 56);
            addLabel("Π", 60, 30, 14);
            this.txtWidth = addTextBox(76, 30, 44, new EventHandler(this.txtWidth_Leave));
            addLabel("Υ", 126, 30, 14);
            this.txtHeight = addTextBox(142, 30, 44, new EventHandler(this.txtHeight_Leave));

            addLabel("Κείμενο", 3, 56, 56);
            this.txtText = addTextBox(60, 56, 112, new EventHandler(this.txtText_Leave));
            this.txtText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.btnText = new Button();
            this.btnText.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnText.Location = new Point(178, 55);
            this.btnText.Size = new Size(24, 22);
            this.btnText.Text = "...";
            this.btnText.Click += new EventHandler(this.btnText_Click);
            this.Controls.Add(this.btnText);

            addLabel("Πλαίσιο", 3, 86, 56);
            this.cmbBorderStyle = new ComboBox();
            this.cmbBorderStyle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.cmbBorderStyle.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbBorderStyle.Location = new Point(60, 86);
            this.cmbBorderStyle.Size = new Size(142, 21);
            this.cmbBorderStyle.SelectedIndexChanged += new EventHandler(this.cmbBorderStyle_SelectedIndexChanged);
            this.Controls.Add(this.cmbBorderStyle);

            addLabel("Πάχος", 3, 112, 56);
            this.numBorderWidth = new NumericUpDown();
            this.numBorderWidth.Location = new Point(60, 112);
            this.numBorderWidth.Size = new Size(56, 20);
            this.numBorderWidth.Minimum = 0;
            this.numBorderWidth.Maximum = 20;
            this.numBorderWidth.ValueChanged += new EventHandler(this.numBorderWidth_ValueChanged);
            this.Controls.Add(this.numBorderWidth);

            addLabel("Γραμ/ρά", 3, 142, 56);
            this.cmbFontName = new ComboBox();
            this.cmbFontName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.cmbFontName.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbFontName.Location = new Point(60, 142);
            this.cmbFontName.Size = new Size(142, 21);
            this.cmbFontName.SelectedIndexChanged += new EventHandler(this.cmbFontName_SelectedIndexChanged);
            this.Controls.Add(this.cmbFontName);

            addLabel("Μέγεθος ±", 3, 168, 56);
            this.numFontSize = new NumericUpDown();
            this.numFontSize.Location = new Point(60, 168);
            this.numFontSize.Size = new Size(56, 20);
            this.numFontSize.Minimum = -50;
            this.numFontSize.Maximum = 100;
            this.numFontSize.ValueChanged += new EventHandler(this.numFontSize_ValueChanged);
            this.Controls.Add(this.numFontSize);

            this.chkBold = new CheckBox();
            this.chkBold.Location = new Point(60, 194);
            this.chkBold.Size = new Size(142, 17);
            this.chkBold.Text = "Εντονα";
            this.chkBold.CheckedChanged += new EventHandler(this.chkBold_CheckedChanged);
            this.Controls.Add(this.chkBold);

            this.chkItalic = new CheckBox();
            this.chkItalic.Location = new Point(60, 214);
            this.chkItalic.Size = new Size(142, 17);
            this.chkItalic.Text = "Πλάγια";
            this.chkItalic.CheckedChanged += new EventHandler(this.chkItalic_CheckedChanged);
            this.Controls.Add(this.chkItalic);

            this.chkUnderline = new CheckBox();
            this.chkUnderline.Location = new Point(60, 234);
            this.chkUnderline.Size = new Size(142, 17);
            this.chkUnderline.Text = "Υπογράμμιση";
            this.chkUnderline.CheckedChanged += new EventHandler(this.chkUnderline_CheckedChanged);
            this.Controls.Add(this.chkUnderline);

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "PropertiesOfPrintables";
            this.Size = new Size(205, 385);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private TextBox txtLeft;
        private TextBox txtTop;
        private TextBox txtWidth;
        private TextBox txtHeight;
        private TextBox txtText;
        private Button btnText;
        private ComboBox cmbBorderStyle;
        private NumericUpDown numBorderWidth;
        private ComboBox cmbFontName;
        private NumericUpDown numFontSize;
        private CheckBox chkBold;
        private CheckBox chkItalic;
        private CheckBox chkUnderline;

        #endregion
    }
}

/*
 * Mirrors a collection of selected elements into a column of input controls and writes edits back.
 * Bind or Unbind stores the collection and calls scatter, which fills the controls from TopMost
 * while the scattering flag mutes their change events. apply then carries each user edit to every
 * element in the collection and raises Changed once. Content, alignment and the check boxes apply
 * on each change; the numeric, decimals and color boxes apply only on leaving after typing.
 * AddTextBox and AddCheckBox are shared with LaserFormCanvasProperties, which builds its rows with
 * them, and the content box can be filled through ContentAssist or started from a key pressed on
 * the page.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvriRio
{
    /// <summary>
    /// The properties panel of the selected elements in the LaserFormEditor, laid out like
    /// LaserFormProperties. The values shown are those of the top-most selected element; an edit
    /// is written to every selected element and raises Changed.
    /// </summary>
    public class LaserFormElementProperties : UserControl
    {
        /// <summary>
        /// Null until Bind and after Unbind; every write path checks for null or an empty
        /// collection first.
        /// </summary>
        LaserFormElementCollection elements;
        /// <summary>
        /// Set only during scatter, so the TextChanged, CheckedChanged and SelectedIndexChanged
        /// events it triggers stop in apply.
        /// </summary>
        bool scattering = false;

        TextBox txtContent, txtTop, txtLeft, txtWidth, txtHeight, txtRelativeFontSize, txtDecimals, txtColor;
        Button btnContent;
        ComboBox cmbAlignment;
        CheckBox chkBold, chkBorder, chkGrayBg, chkAutoHeight, chkWrapText, chkSpaceIfZero, chkLastPageOnly,
            chkAsBarCode, chkBarCodeDeadZone, chkBarCodeFooter;

        public LaserFormElementProperties()
        {
            // 540 pixels high to hold the title, eight text rows, the alignment row and ten check
            // boxes, the last at y 472 and 20 high.
            this.Size = new Size(220, 540);

            Label title = new Label();
            title.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            title.BackColor = SystemColors.ControlDark;
            title.BorderStyle = BorderStyle.Fixed3D;
            title.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 161);
            title.ForeColor = SystemColors.ControlLightLight;
            title.SetBounds(0, 0, 220, 24);
            title.Text = "Element";
            title.TextAlign = ContentAlignment.MiddleCenter;
            Controls.Add(title);

            // The content row sits at y 32, below the 24-pixel title. The box spans 56 to 186,
            // leaving room for the button at 190.
            txtContent = AddTextBox(this, "Περιεχ.", 32, 130);
            // Applied on each keystroke rather than on leave, so each character written to the
            // elements raises Changed.
            txtContent.TextChanged += delegate { apply(delegate(LaserFormElement el) { el.Content = txtContent.Text; }); };
            txtContent.KeyDown += delegate(object sender, KeyEventArgs e)
            {
                // F4 acts as the button; Handled stops the key here.
                if (e.KeyData == Keys.F4) { btnContent.PerformClick(); e.Handled = true; }
            };
            btnContent = new Button();
            btnContent.Text = "...";
            btnContent.SetBounds(190, 32, 26, 20);
            btnContent.Click += new EventHandler(btnContent_Click);
            Controls.Add(btnContent);

            txtTop = AddTextBox(this, "Πάνω", 60, 40);
            onLeave(txtTop, delegate(LaserFormElement el) { el.TopMM = LaserFormHelper.ParseDouble(txtTop.Text, el.TopMM); });
            txtLeft = AddTextBox(this, "Αριστ.", 84, 40);
            onLeave(txtLeft, delegate(LaserFormElement el) { el.LeftMM = LaserFormHelper.ParseDouble(txtLeft.Text, el.LeftMM); });
            txtWidth = AddTextBox(this, "Πλάτος", 108, 40);
            // Clamped to at least 1.0 after parsing, so a typed 0.4 becomes 1.0 on each selected
            // element.
            onLeave(txtWidth, delegate(LaserFormElement el) { el.WidthMM = Math.Max(LaserFormHelper.ParseDouble(txtWidth.Text, el.WidthMM), 1.0); });
            txtHeight = AddTextBox(this, "Υψος", 132, 40);
            onLeave(txtHeight, delegate(LaserFormElement el) { el.HeightMM = Math.Max(LaserFormHelper.ParseDouble(txtHeight.Text, el.HeightMM), 1.0); });
            txtRelativeFontSize = AddTextBox(this, "Γραμμ.±", 156, 40);
            // Here ParseDouble gets 0 as its second argument instead of the element's current
            // value.
            onLeave(txtRelativeFontSize, delegate(LaserFormElement el) { el.RelativeFontSize = LaserFormHelper.ParseDouble(txtRelativeFontSize.Text, 0); });
            txtDecimals = AddTextBox(this, "Δεκαδικά", 180, 40);
            // The result of Cv.ToInteger is written as given, with no lower bound applied here.
            onLeave(txtDecimals, delegate(LaserFormElement el) { el.Decimals = Cv.ToInteger(txtDecimals.Text); });
            txtColor = AddTextBox(this, "Χρώμα", 204, 60);
            // Only surrounding spaces are removed; the text is stored as typed, with no format
            // check in this panel.
            onLeave(txtColor, delegate(LaserFormElement el) { el.ColorInHex = txtColor.Text.Trim(); });

            Label lblAlignment = new Label();
            lblAlignment.Text = "Στοίχιση";
            lblAlignment.TextAlign = ContentAlignment.MiddleLeft;
            lblAlignment.SetBounds(0, 228, 56, 20);
            Controls.Add(lblAlignment);
            cmbAlignment = new ComboBox();
            // DropDownList allows only the listed values, so any non-null SelectedItem is one of
            // the three HorizontalAlignment entries.
            cmbAlignment.DropDownStyle = ComboBoxStyle.DropDownList;
            // The items are the enum values themselves, so the list shows their names and
            // SelectedItem unboxes straight back to HorizontalAlignment.
            cmbAlignment.Items.AddRange(new object[] { HorizontalAlignment.Left, HorizontalAlignment.Center, HorizontalAlignment.Right });
            cmbAlignment.SetBounds(56, 228, 100, 21);
            cmbAlignment.SelectedIndexChanged += delegate
            {
                // SelectedItem is null when no entry is chosen, and the unboxing cast would throw
                // on it.
                if (cmbAlignment.SelectedItem != null)
                    apply(delegate(LaserFormElement el) { el.Alignment = (HorizontalAlignment)cmbAlignment.SelectedItem; });
            };
            Controls.Add(cmbAlignment);

            // Check box rows follow every 24 pixels, from 256 to 472.
            chkBold = AddCheckBox(this, "Έντονα", 256);
            chkBold.CheckedChanged += delegate { apply(delegate(LaserFormElement el) { el.Bold = chkBold.Checked; }); };
            chkBorder = AddCheckBox(this, "Περίγραμμα", 280);
            chkBorder.CheckedChanged += delegate { apply(delegate(LaserFormElement el) { el.Border = chkBorder.Checked; }); };
            chkGrayBg = AddCheckBox(this, "Γκρι φόντο", 304);
            chkGrayBg.CheckedChanged += delegate { apply(delegate(LaserFormElement el) { el.GrayBg = chkGrayBg.Checked; }); };
            chkAutoHeight = AddCheckBox(this, "Αυτόματο ύψος", 328);
            chkAutoHeight.CheckedChanged += delegate { apply(delegate(LaserFormElement el) { el.AutoHeight = chkAutoHeight.Checked; }); };
            chkWrapText = AddCheckBox(this, "Αναδίπλωση κειμένου", 352);
            chkWrapText.CheckedChanged += delegate { apply(delegate(LaserFormElement el) { el.WrapText = chkWrapText.Checked; }); };
            chkSpaceIfZero = AddCheckBox(this, "Κενό αν μηδέν", 376);
            chkSpaceIfZero.CheckedChanged += delegate { apply(delegate(LaserFormElement el) { el.SpaceIfZero = chkSpaceIfZero.Checked; }); };
            chkLastPageOnly = AddCheckBox(this, "Μόνο στην τελευταία σελίδα", 400);
            chkLastPageOnly.CheckedChanged += delegate { apply(delegate(LaserFormElement el) { el.LastPageOnly = chkLastPageOnly.Checked; }); };
            chkAsBarCode = AddCheckBox(this, "Barcode", 424);
            chkAsBarCode.CheckedChanged += delegate { apply(delegate(LaserFormElement el) { el.AsBarCode = chkAsBarCode.Checked; }); };
            chkBarCodeDeadZone = AddCheckBox(this, "Barcode με περιθώρια", 448);
            chkBarCodeDeadZone.CheckedChanged += delegate { apply(delegate(LaserFormElement el) { el.BarCodeDeadZone = chkBarCodeDeadZone.Checked; }); };
            chkBarCodeFooter = AddCheckBox(this, "Barcode με κείμενο", 472);
            chkBarCodeFooter.CheckedChanged += delegate { apply(delegate(LaserFormElement el) { el.BarCodeFooter = chkBarCodeFooter.Checked; }); };
        }

        /// <summary>
        /// A caption at the left and a text box of the given width beside it, on row y.
        /// </summary>
        internal static TextBox AddTextBox(Control owner, string caption, int y, int width)
        {
            // The caption takes x 0 to 56 and the box starts at 56, so the rows line up in
            // whichever panel calls this.
            Label label = new Label();
            label.Text = caption;
            label.TextAlign = ContentAlignment.MiddleLeft;
            label.SetBounds(0, y, 56, 20);
            owner.Controls.Add(label);
            TextBox box = new TextBox();
            box.SetBounds(56, y, width, 20);
            // The box is added to the owner and also returned, so the caller can hook its events.
            owner.Controls.Add(box);
            return box;
        }

        internal static CheckBox AddCheckBox(Control owner, string caption, int y)
        {
            CheckBox box = new CheckBox();
            box.Text = caption;
            // Check boxes start at x 4 and span 210 of the 220-pixel panel, with no separate
            // caption.
            box.SetBounds(4, y, 210, 20);
            owner.Controls.Add(box);
            return box;
        }

        public LaserFormElementCollection Elements
        {
            get { return elements; }
        }

        public void Bind(LaserFormElementCollection items)
        {
            elements = items;
            // Shows the new selection at once; without this call the controls would keep the
            // previous element's values.
            scatter();
        }

        public void Unbind()
        {
            elements = null;
            // Clears the controls; apply and the content button then do nothing until the next
            // Bind.
            scatter();
        }

        /// <summary>
        /// Shows the values of the top-most selected element; with none the boxes are cleared.
        /// </summary>
        private void scatter()
        {
            scattering = true;
            try
            {
                // Only the top-most element is read. When the selection mixes values, the first
                // edit sets that property on all of them to the edited value.
                LaserFormElement el = elements == null ? null : elements.TopMost;
                txtContent.Text = el == null ? string.Empty : el.Content;
                txtTop.Text = el == null ? string.Empty : el.TopMM.ToString();
                txtLeft.Text = el == null ? string.Empty : el.LeftMM.ToString();
                txtWidth.Text = el == null ? string.Empty : el.WidthMM.ToString();
                txtHeight.Text = el == null ? string.Empty : el.HeightMM.ToString();
                txtRelativeFontSize.Text = el == null ? string.Empty : el.RelativeFontSize.ToString();
                txtDecimals.Text = el == null ? string.Empty : el.Decimals.ToString();
                txtColor.Text = el == null ? string.Empty : el.ColorInHex;
                // With no element, the combo falls back to Left rather than an empty choice.
                cmbAlignment.SelectedItem = el == null ? HorizontalAlignment.Left : el.Alignment;
                chkBold.Checked = el != null && el.Bold;
                chkBorder.Checked = el != null && el.Border;
                chkGrayBg.Checked = el != null && el.GrayBg;
                chkAutoHeight.Checked = el != null && el.AutoHeight;
                chkWrapText.Checked = el != null && el.WrapText;
                chkSpaceIfZero.Checked = el != null && el.SpaceIfZero;
                chkLastPageOnly.Checked = el != null && el.LastPageOnly;
                chkAsBarCode.Checked = el != null && el.AsBarCode;
                chkBarCodeDeadZone.Checked = el != null && el.BarCodeDeadZone;
                chkBarCodeFooter.Checked = el != null && el.BarCodeFooter;
            }
            finally
            {
                // Reset in finally so an exception in a getter cannot leave the flag set and block
                // later edits.
                scattering = false;
            }
        }

        /// <summary>
        /// Sizes and positions are written when the focus leaves a box the user has typed in, so
        /// passing through a box changes nothing.
        /// </summary>
        private void onLeave(TextBox box, Action<LaserFormElement> change)
        {
            box.Leave += delegate
            {
                // Modified is the user-typed marker; resetting it after each leave stops a second
                // leave from writing again.
                if (box.Modified) apply(change);
                box.Modified = false;
            };
        }

        private void apply(Action<LaserFormElement> change)
        {
            // scattering is tested first so values put in by scatter are not written back.
            if (scattering || elements == null || elements.Count == 0) return;
            foreach (LaserFormElement el in elements)
                change(el);
            // One Changed per edit, raised after every element is updated.
            onChanged();
        }

        public event EventHandler Changed;

        private void onChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        public event ContentAssistEventHandler ContentAssist;

        private void btnContent_Click(object sender, EventArgs e)
        {
            if (elements == null || elements.Count == 0 || ContentAssist == null) return;
            string text = txtContent.Text;
            // The handler gets the text by reference, and a true result puts its version in the
            // box. TextChanged then writes it to all selected elements.
            if (ContentAssist(ref text))
                txtContent.Text = text;
        }

        public void PerformAssist()
        {
            // Takes the same path as clicking the button, checks included.
            btnContent.PerformClick();
        }

        /// <summary>
        /// Starts editing the content with the typed character, the caret after it.
        /// </summary>
        public bool CharacterPressedOnPage(char keyChar)
        {
            txtContent.Focus();
            // Replacing the text fires TextChanged, so the typed character becomes the whole
            // Content of each selected element.
            txtContent.Text = keyChar.ToString();
            txtContent.SelectionLength = 0;
            // The caret goes after the character so the next keys continue the text.
            txtContent.SelectionStart = txtContent.Text.Length;
            return true;
        }
    }
}

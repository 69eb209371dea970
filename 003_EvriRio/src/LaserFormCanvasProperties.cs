/*
 * Keeps a group of canvases and a set of input controls in step in both directions. Bind or Unbind
 * stores the collection and calls scatter, which copies the top-most canvas's values into the
 * controls while the scattering flag is set. User edits then go through apply, which runs one
 * setter on each canvas in the collection and raises Changed once. Content and the check boxes
 * write on every change, while the position, size and font-size boxes write only when the focus
 * leaves them after typing. The content box can also be filled through the ContentAssist handler,
 * by the button or F4, or restarted from a key typed on the page.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvriRio
{
    /// <summary>
    /// The properties panel of the selected canvases in the LaserFormEditor, laid out like
    /// LaserFormProperties. The values shown are those of the top-most selected canvas; an edit
    /// is written to every selected canvas and raises Changed.
    /// </summary>
    public class LaserFormCanvasProperties : UserControl
    {
        /// <summary>
        /// Null until Bind and after Unbind; while it is null or empty, apply and the content
        /// button do nothing.
        /// </summary>
        LaserFormCanvasCollection canvases;
        /// <summary>
        /// True only while scatter fills the controls, so the change events it sets off are not
        /// written back to the canvases and do not raise Changed.
        /// </summary>
        bool scattering = false;

        TextBox txtContent, txtTop, txtLeft, txtWidth, txtHeight, txtRelativeFontSize;
        Button btnContent;
        CheckBox chkBorder, chkGrayBg, chkReplicateVertical, chkReplicateHorizontal, chkLastPageOnly;

        public LaserFormCanvasProperties()
        {
            this.Size = new Size(220, 330);

            Label title = new Label();
            title.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            title.BackColor = SystemColors.ControlDark;
            title.BorderStyle = BorderStyle.Fixed3D;
            title.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 161);
            title.ForeColor = SystemColors.ControlLightLight;
            title.SetBounds(0, 0, 220, 24);
            title.Text = "Canvas";
            title.TextAlign = ContentAlignment.MiddleCenter;
            Controls.Add(title);

            // The row helpers come from LaserFormElementProperties, so both panels share one
            // layout: a 56-pixel caption, then the box. The content box is 130 wide, so it ends at
            // 186, just left of the button at 190.
            txtContent = LaserFormElementProperties.AddTextBox(this, "Περιεχ.", 32, 130);
            // Written on every keystroke, so with three canvases selected each typed character
            // sets Content on all three and raises Changed once.
            txtContent.TextChanged += delegate { apply(delegate(LaserFormCanvas c) { c.Content = txtContent.Text; }); };
            txtContent.KeyDown += delegate(object sender, KeyEventArgs e)
            {
                // F4 opens the content assistant from the keyboard; Handled keeps the key from
                // going further.
                if (e.KeyData == Keys.F4) { btnContent.PerformClick(); e.Handled = true; }
            };
            btnContent = new Button();
            btnContent.Text = "...";
            btnContent.SetBounds(190, 32, 26, 20);
            btnContent.Click += new EventHandler(btnContent_Click);
            Controls.Add(btnContent);

            txtTop = LaserFormElementProperties.AddTextBox(this, "Πάνω", 60, 40);
            // The typed value goes to every selected canvas, so entering 10 lines them all up at
            // 10. The current TopMM of each canvas is passed to ParseDouble as its second
            // argument.
            onLeave(txtTop, delegate(LaserFormCanvas c) { c.TopMM = LaserFormHelper.ParseDouble(txtTop.Text, c.TopMM); });
            txtLeft = LaserFormElementProperties.AddTextBox(this, "Αριστ.", 84, 40);
            onLeave(txtLeft, delegate(LaserFormCanvas c) { c.LeftMM = LaserFormHelper.ParseDouble(txtLeft.Text, c.LeftMM); });
            txtWidth = LaserFormElementProperties.AddTextBox(this, "Πλάτος", 108, 40);
            // Width and height are held to at least 1.0: typing 0 or -5 gives 1.0, and typing 25
            // gives 25.
            onLeave(txtWidth, delegate(LaserFormCanvas c) { c.WidthMM = Math.Max(LaserFormHelper.ParseDouble(txtWidth.Text, c.WidthMM), 1.0); });
            txtHeight = LaserFormElementProperties.AddTextBox(this, "Υψος", 132, 40);
            onLeave(txtHeight, delegate(LaserFormCanvas c) { c.HeightMM = Math.Max(LaserFormHelper.ParseDouble(txtHeight.Text, c.HeightMM), 1.0); });
            txtRelativeFontSize = LaserFormElementProperties.AddTextBox(this, "Γραμμ.±", 156, 40);
            // Unlike the other boxes, the second argument to ParseDouble here is 0 rather than the
            // canvas's current value.
            onLeave(txtRelativeFontSize, delegate(LaserFormCanvas c) { c.RelativeFontSize = LaserFormHelper.ParseDouble(txtRelativeFontSize.Text, 0); });

            chkBorder = LaserFormElementProperties.AddCheckBox(this, "Περίγραμμα", 184);
            chkBorder.CheckedChanged += delegate { apply(delegate(LaserFormCanvas c) { c.Border = chkBorder.Checked; }); };
            chkGrayBg = LaserFormElementProperties.AddCheckBox(this, "Γκρι φόντο", 208);
            chkGrayBg.CheckedChanged += delegate { apply(delegate(LaserFormCanvas c) { c.GrayBg = chkGrayBg.Checked; }); };
            chkReplicateVertical = LaserFormElementProperties.AddCheckBox(this, "Επανάληψη κάθετα", 232);
            chkReplicateVertical.CheckedChanged += delegate { apply(delegate(LaserFormCanvas c) { c.ReplicateVertical = chkReplicateVertical.Checked; }); };
            chkReplicateHorizontal = LaserFormElementProperties.AddCheckBox(this, "Επανάληψη οριζόντια", 256);
            chkReplicateHorizontal.CheckedChanged += delegate { apply(delegate(LaserFormCanvas c) { c.ReplicateHorizontal = chkReplicateHorizontal.Checked; }); };
            chkLastPageOnly = LaserFormElementProperties.AddCheckBox(this, "Μόνο στην τελευταία σελίδα", 280);
            chkLastPageOnly.CheckedChanged += delegate { apply(delegate(LaserFormCanvas c) { c.LastPageOnly = chkLastPageOnly.Checked; }); };
        }

        public LaserFormCanvasCollection Canvases
        {
            get { return canvases; }
        }

        public void Bind(LaserFormCanvasCollection items)
        {
            canvases = items;
            // Refreshes the controls at once so they show the new selection and not the last one.
            scatter();
        }

        public void Unbind()
        {
            canvases = null;
            // With no collection, scatter empties the boxes and unticks all check boxes.
            scatter();
        }

        /// <summary>
        /// Shows the values of the top-most selected canvas; with none the boxes are cleared.
        /// </summary>
        private void scatter()
        {
            scattering = true;
            try
            {
                // Only TopMost is read, so when the selected canvases differ the panel shows one
                // of them. An edit then overwrites that property on all of them.
                LaserFormCanvas c = canvases == null ? null : canvases.TopMost;
                txtContent.Text = c == null ? string.Empty : c.Content;
                txtTop.Text = c == null ? string.Empty : c.TopMM.ToString();
                txtLeft.Text = c == null ? string.Empty : c.LeftMM.ToString();
                txtWidth.Text = c == null ? string.Empty : c.WidthMM.ToString();
                txtHeight.Text = c == null ? string.Empty : c.HeightMM.ToString();
                txtRelativeFontSize.Text = c == null ? string.Empty : c.RelativeFontSize.ToString();
                chkBorder.Checked = c != null && c.Border;
                chkGrayBg.Checked = c != null && c.GrayBg;
                chkReplicateVertical.Checked = c != null && c.ReplicateVertical;
                chkReplicateHorizontal.Checked = c != null && c.ReplicateHorizontal;
                chkLastPageOnly.Checked = c != null && c.LastPageOnly;
            }
            finally
            {
                scattering = false;
            }
        }

        /// <summary>
        /// Sizes and positions are written when the focus leaves a box the user has typed in, so
        /// passing through a box changes nothing.
        /// </summary>
        private void onLeave(TextBox box, Action<LaserFormCanvas> change)
        {
            box.Leave += delegate
            {
                // Modified marks a box the user typed in; clearing it after each leave means a
                // later pass through the box writes nothing.
                if (box.Modified) apply(change);
                box.Modified = false;
            };
        }

        private void apply(Action<LaserFormCanvas> change)
        {
            // Checking scattering first turns the change events raised by scatter's own
            // assignments into no-ops.
            if (scattering || canvases == null || canvases.Count == 0) return;
            foreach (LaserFormCanvas c in canvases)
                change(c);
            // Raised once per edit, after all canvases have changed, not once per canvas.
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
            // With no handler, no binding or an empty collection, the text is left untouched.
            if (canvases == null || canvases.Count == 0 || ContentAssist == null) return;
            string text = txtContent.Text;
            // The handler may rewrite text, and only a true result puts it in the box. TextChanged
            // then writes it to every selected canvas.
            if (ContentAssist(ref text))
                txtContent.Text = text;
        }

        public void PerformAssist()
        {
            // Goes through the same checks as a click, so it does nothing when there is no handler
            // or no selection.
            btnContent.PerformClick();
        }

        /// <summary>
        /// Starts editing the content with the typed character, the caret after it.
        /// </summary>
        public bool CharacterPressedOnPage(char keyChar)
        {
            txtContent.Focus();
            // Setting Text fires TextChanged, so the typed character at once replaces the Content
            // of every selected canvas. With nothing selected, only the box shows it.
            txtContent.Text = keyChar.ToString();
            txtContent.SelectionLength = 0;
            // Placing the caret at the end lets further keys append to the character rather than
            // go before it.
            txtContent.SelectionStart = txtContent.Text.Length;
            return true;
        }
    }
}

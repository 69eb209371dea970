/*
 * A panel control that edits one bound LaserForm. Bind stores the form, and scatter copies its
 * values into the controls. Each control's event handler writes its value back to the bound form
 * and raises Changed. Size and margin boxes write back only when they lose focus, parsed with
 * LaserFormHelper.ParseDouble; the check boxes, font controls and content box write back as soon
 * as they change. With no form bound, scatter resets the controls and the handlers write nothing.
 * The "..." button or F4 asks ContentAssist subscribers for new content.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Text;

namespace EvriRio {
    public partial class LaserFormProperties : UserControl {
        public LaserFormProperties() {
            InitializeComponent();
            InstalledFontCollection icoll = new InstalledFontCollection();
            foreach (FontFamily ff in icoll.Families) {
                cmbFontName.Items.Add(ff.Name);
            }
        }

        LaserForm laserForm;

        public LaserForm LaserForm {
            get {
                return laserForm;
            }
        }

        /// <summary>
        /// laserForm is set before scatter runs. As a result, the CheckedChanged, TextChanged,
        /// SelectedIndexChanged and ValueChanged events fired by filling the controls write the
        /// same values back into the new form and can raise Changed.
        /// </summary>
        public void Bind(LaserForm item) {
            if (laserForm != null) {
                Unbind();
            }
            laserForm = item;
            scatter();
        }

        public void Unbind() {
            // Clearing laserForm before scatter runs means the change events fired by resetting
            // the controls find no form and write nothing.
            laserForm = null;
            scatter();
        }

        private void scatter() {
            if (laserForm == null) {
                txtContent.Text = String.Empty;
                txtPageHeight.Text = String.Empty;
                txtPageWidth.Text = String.Empty;
                chkLandscape.Checked = false;
                cmbFontName.SelectedItem = "Arial";
                numFontSize.Value = 8;
                txtTopMargin.Text = String.Empty;
                txtLeftMargin.Text = String.Empty;
                chkPrintTwice.Checked = false;
                return;
            }
            txtContent.Text = laserForm.Content;
            // Assigning Text does not fire Leave, so page size and margin text is parsed and
            // stored only when the user leaves the box.
            txtPageHeight.Text = laserForm.PageHeightMM.ToString();
            txtPageWidth.Text = laserForm.PageWidthMM.ToString();
            chkLandscape.Checked = laserForm.Landscape;
            cmbFontName.SelectedItem = laserForm.FontName;
            // The value must lie between numFontSize's Minimum of 1 and its default Maximum of
            // 100, or the assignment throws.
            numFontSize.Value = (decimal)laserForm.FontSize;
            txtTopMargin.Text = laserForm.OffsetTopMM.ToString();
            txtLeftMargin.Text = laserForm.OffsetLeftMM.ToString();
            chkPrintTwice.Checked = laserForm.PrintTwiceInPage;
        }

        private void onChanged() {
            if (Changed != null) {
                Changed(this, EventArgs.Empty);
            }
        }

        private void txtPageWidth_Leave(object sender, EventArgs e) {
            if (laserForm != null) {
                // The value 210 is used only for text that fails to parse. Empty text stores 0, as
                // set by ParseDouble.
                laserForm.PageWidthMM = LaserFormHelper.ParseDouble(txtPageWidth.Text, 210);
                onChanged();
            }
        }

        private void chkLandscape_CheckedChanged(object sender, EventArgs e) {
            if (laserForm != null) {
                laserForm.Landscape = chkLandscape.Checked;
                onChanged();
            }
        }

        private void txtPageHeight_Leave(object sender, EventArgs e) {
            if (laserForm != null) {
                laserForm.PageHeightMM = LaserFormHelper.ParseDouble(txtPageHeight.Text, 297);
                onChanged();
            }
        }

        private void txtTopMargin_Leave(object sender, EventArgs e) {
            if (laserForm != null) {
                // Unparsable margin text stores 0, the same value empty text gets.
                laserForm.OffsetTopMM = LaserFormHelper.ParseDouble(txtTopMargin.Text, 0);
                onChanged();
            }
        }

        private void txtLeftMargin_Leave(object sender, EventArgs e) {
            if (laserForm != null) {
                laserForm.OffsetLeftMM = LaserFormHelper.ParseDouble(txtLeftMargin.Text, 0);
                onChanged();
            }
        }
        
        public event EventHandler Changed;

        public void PerformAssist() {
            btnContent.PerformClick();
        }

        /// <summary>
        /// Replaces the whole width text with the typed character and puts the caret after it,
        /// ready for more typing. The value reaches the form only when the box loses focus. Always
        /// returns true.
        /// </summary>
        public bool CharacterPressedOnPage(char keyChar) {
            txtPageWidth.Focus();
            txtPageWidth.Text = keyChar.ToString();
            txtPageWidth.SelectionLength = 0;
            txtPageWidth.SelectionStart = txtPageWidth.Text.Length;
            return true;
        }

        private void cmbFontName_SelectedIndexChanged(object sender, EventArgs e) {
            if (laserForm != null) {
                // No selection stores "Arial".
                laserForm.FontName = cmbFontName.SelectedItem == null ? "Arial" : cmbFontName.SelectedItem.ToString();
                onChanged();
            }
        }

        private void numFontSize_ValueChanged(object sender, EventArgs e) {
            if (laserForm != null) {
                laserForm.FontSize = (double)numFontSize.Value;
                onChanged();
            }
        }

        public event ContentAssistEventHandler ContentAssist;

        /// <summary>
        /// With no subscriber, the method returns false and the content is left alone. With several
        /// subscribers, the multicast call returns the last one's result.
        /// </summary>
        private bool onContentAssist(ref string content) {
            if (ContentAssist == null) {
                return false;
            }
            return ContentAssist(ref content);
        }

        private void btnContent_Click(object sender, EventArgs e) {
            if (laserForm != null) {
                string text = txtContent.Text;
                if (onContentAssist(ref text)) {
                    // Assigning the text also runs txtContent_TextChanged when the text actually
                    // differs.
                    txtContent.Text = text;
                    laserForm.Content = text;
                    onChanged();
                }
            }
        }

        private void txtContent_TextChanged(object sender, EventArgs e) {
            if (laserForm != null) {
                laserForm.Content = txtContent.Text;
                onChanged();
            }
        }

        private void txtContent_KeyDown(object sender, KeyEventArgs e) {
            // The match is exact KeyData, so F4 with a modifier key does not trigger assist.
            // Setting Handled keeps the key from further processing.
            if (e.KeyData == Keys.F4) {
                btnContent.PerformClick();
                e.Handled = true;
            }
        }

        private void chkPrintTwice_CheckedChanged(object sender, EventArgs e) {
            if (laserForm != null) {
                laserForm.PrintTwiceInPage = chkPrintTwice.Checked;
                onChanged();
            }
        }
    }
}

/*
 * Shows a modal keypad dialog that collects a number, a masked password or free text and hands the
 * entered value back to the caller. The static Get methods build a form, set its title, message
 * and mode, show it over the owner, and copy Entered out only when the dialog ends with OK. Keypad
 * buttons and keyboard keys both feed the private add and clear methods, which grow the entered
 * string and call updateDisplay to redraw lblNumber. While the dialog is open, a dark panel covers
 * the owner; it is removed again on close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Media;

namespace Retail.Ui
{
    public partial class DataEntryForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// When true, typed characters are ignored, only one decimal point is accepted, and the
        /// display shows the entry passed through Tools.ToDecimal.
        /// </summary>
        bool numeric = false;

        /// <summary>
        /// When true, the display shows one 'x' per entered character; updateDisplay checks this
        /// before numeric, so it wins when both are set.
        /// </summary>
        bool hidden = false;

        /// <summary>
        /// Dimming panel added to the owner in OnShown and removed in OnClosed; it stays null if
        /// the form had no owner when shown.
        /// </summary>
        System.Windows.Forms.Panel shader;

        /// <summary>
        /// On Cancel or Escape this returns false and leaves number untouched; on OK it converts
        /// the entered text with Tools.ToDecimal.
        /// </summary>
        public static bool GetNumber(string title, string message, Control owner, ref decimal number)
        {
            DataEntryForm form = new DataEntryForm();

            form.Title = title;
            form.Message = message;
            form.Numeric = true;

            if (form.ShowDialog(owner) != DialogResult.OK)
                return false;

            number = Tools.ToDecimal(form.Entered);
            return true;
        }

        public static bool GetPassword(string title, string message, Control owner, ref string password)
        {
            DataEntryForm form = new DataEntryForm();

            form.Title = title;
            form.Message = message;
            // Hidden only masks the display; the returned password is the unmasked entered text.
            form.Hidden = true;

            if (form.ShowDialog(owner) != DialogResult.OK)
                return false;

            password = form.Entered;
            return true;
        }

        public static bool GetString(string title, string message, Control owner, ref string str)
        {
            DataEntryForm form = new DataEntryForm();

            form.Title = title;
            form.Message = message;

            if (form.ShowDialog(owner) != DialogResult.OK)
                return false;

            str = form.Entered;
            return true;
        }

        /// <summary>
        /// The single raw text that every add method extends and that updateDisplay renders.
        /// </summary>
        string entered = string.Empty;

        public DataEntryForm()
        {
            this.InitializeComponent();
            // Runs before any mode is set, so the empty entry is drawn as plain text; each mode
            // setter redraws it afterwards.
            this.updateDisplay();
        }

        public string Title
        {
            get { return lblTitle.Text; }
            set { lblTitle.Text = value; }
        }

        public string Message
        {
            get { return lblMessage.Text; }
            set { lblMessage.Text = value; }
        }

        public string Entered
        {
            get { return entered; }
            set
            {
                entered = value;
                this.updateDisplay();
            }
        }

        /// <summary>
        /// Each setter redraws at once, so switching mode after text exists re-renders the same
        /// text in the new style.
        /// </summary>
        public bool Numeric
        {
            get { return numeric; }
            set
            {
                numeric = value;
                this.updateDisplay();
            }
        }

        public bool Hidden
        {
            get { return hidden; }
            set
            {
                hidden = value;
                this.updateDisplay();
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // NumPad0 to NumPad9 are consecutive key codes, so subtracting NumPad0 gives the
            // digit: NumPad7 yields 7. Returning true consumes the key, and digits are added this
            // way in text mode too.
            if ((int)keyData >= (int)Keys.NumPad0 && (int)keyData <= (int)Keys.NumPad9)
            {
                int digit = (int)keyData - (int)Keys.NumPad0;
                addDigit(digit);
                return true;
            }

            else if (keyData == Keys.Decimal)
            {
                // Keys are routed through PerformClick so they share the button handlers; Back and
                // Delete both clear the whole entry, not one character.
                this.btnDecimal.PerformClick();
                return true;
            }
            else if (keyData == Keys.Back || keyData == Keys.Delete)
            {
                this.btnClear.PerformClick();
                return true;
            }
            else if (keyData == Keys.Return)
            {
                this.btnOk.PerformClick();
                return true;
            }
            else if (keyData == Keys.Escape)
            {
                this.btnCancel.PerformClick();
                return true;
            }
            else
                return base.ProcessCmdKey(ref msg, keyData);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        protected override void OnShown(EventArgs e)
        {
            if (this.Owner != null)
            {
                // Docked to fill the owner and brought to the front so it lies over the owner's
                // other controls.
                this.shader = new System.Windows.Forms.Panel();
                this.shader.BackColor = Color.FromArgb(50, 50, 50);
                this.shader.Dock = DockStyle.Fill;

                this.Owner.Controls.Add(this.shader);
                this.shader.BringToFront();
            }

            base.OnShown(e);

            SystemSounds.Asterisk.Play();
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // In numeric mode typed characters are dropped, so only numpad keys and the on-screen
            // buttons enter digits.
            if (!this.numeric)
                addCharacter(e.KeyChar);

            base.OnKeyPress(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Also checks shader, which is null when the form had no owner at the time OnShown
            // ran.
            if (this.Owner != null && this.shader != null)
                this.Owner.Controls.Remove(this.shader);

            base.OnClosed(e);
        }

        private void btnNum1_Click(object sender, EventArgs e)
        {
            this.addDigit(1);
        }

        private void btnNum2_Click(object sender, EventArgs e)
        {
            this.addDigit(2);
        }

        private void btnNum3_Click(object sender, EventArgs e)
        {
            this.addDigit(3);
        }

        private void btnNum4_Click(object sender, EventArgs e)
        {
            this.addDigit(4);
        }

        private void btnNum5_Click(object sender, EventArgs e)
        {
            this.addDigit(5);
        }

        private void btnNum6_Click(object sender, EventArgs e)
        {
            this.addDigit(6);
        }

        private void btnNum7_Click(object sender, EventArgs e)
        {
            this.addDigit(7);
        }

        private void btnNum8_Click(object sender, EventArgs e)
        {
            this.addDigit(8);
        }

        private void btnNum9_Click(object sender, EventArgs e)
        {
            this.addDigit(9);
        }

        private void btnNum0_Click(object sender, EventArgs e)
        {
            this.addDigit(0);
        }

        private void btnDecimal_Click(object sender, EventArgs e)
        {
            this.addDecimal();
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            this.clear();
        }

        void updateDisplay()
        {
            if (this.hidden)
            {
                // Example: entered "abc" shows "xxx"; only the length is visible.
                this.lblNumber.Text = new string('x', this.entered.Length);
                return;
            }

            if (this.numeric)
                this.lblNumber.Text = Tools.ToDecimal(this.entered).ToString();
            else
                this.lblNumber.Text = this.entered;
        }

        void addCharacter(char chr)
        {
            this.entered += chr.ToString();
            this.updateDisplay();
        }

        void addDigit(int digit)
        {
            this.entered += digit.ToString();
            this.updateDisplay();
        }

        void addDecimal()
        {
            // In numeric mode a second point is refused, so "12.5" stays as it is; in text mode a
            // point is appended every time.
            if (!this.numeric || !entered.Contains('.'))
                this.entered += ".";
            this.updateDisplay();
        }

        void clear()
        {
            this.entered = string.Empty;
            this.updateDisplay();
        }
    }
}

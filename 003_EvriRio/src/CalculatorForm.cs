/*
 * Keeps a calculation in five fields: the running total, the operator waiting for its right
 * operand, the text being typed, a new-number flag and an error flag. Clicks pass a button's
 * caption to perform, and typed keys are mapped to the same captions, so all input takes one path.
 * perform updates the fields, lets calculate fold the entry into the total when an operator or =
 * needs it, and then rewrites the display.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvriRio
{
    /// <summary>
    /// The calculator of the programs' menus (F2): a four-function desk calculator in decimal
    /// arithmetic, used with the mouse or the keyboard. The programs keep one instance and show it
    /// modally, so the figures stay between uses. Esc closes it, Ctrl+C copies the display.
    /// </summary>
    public class CalculatorForm : Form
    {
        Label display;

        /// <summary>
        /// Zero at start; calculate with no operator pending copies the entry into it, so the first
        /// number typed becomes the total.
        /// </summary>
        decimal accumulator = 0;
        /// <summary>
        /// A space means no operator is pending; otherwise one of + - * /, applied by the next
        /// calculate.
        /// </summary>
        char pendingOperator = ' ';
        string entry = "0";
        /// <summary>
        /// True after an operator, = or a clear: the next digit or point then replaces entry
        /// instead of extending it, and ← leaves a shown result alone.
        /// </summary>
        bool startNewEntry = true;
        /// <summary>
        /// Set by a division by zero or a decimal overflow; perform then ignores every key but C
        /// and CE.
        /// </summary>
        bool error = false;

        public CalculatorForm()
        {
            screen();
        }

        void screen()
        {
            this.Text = "Αριθμομηχανή";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.KeyPreview = true;
            this.Font = new Font("Verdana", 10F, FontStyle.Regular, GraphicsUnit.Point, 161);

            // Four columns and five gaps give 4*56 + 5*6 = 254 pixels; the 40-pixel display sits 6
            // from the top, so button rows start at 52 and step by 46, and the client height is 52
            // + 5*46 + 6 = 288.
            const int buttonWidth = 56, buttonHeight = 40, gap = 6;
            int width = 4 * buttonWidth + 5 * gap;

            display = new Label();
            display.BorderStyle = BorderStyle.Fixed3D;
            display.BackColor = Color.White;
            display.TextAlign = ContentAlignment.MiddleRight;
            display.Font = new Font("Lucida Console", 16F, FontStyle.Bold, GraphicsUnit.Point, 161);
            display.SetBounds(gap, gap, width - 2 * gap, 40);
            this.Controls.Add(display);

            string[,] captions = {
                { "C", "CE", "←", "/" },
                { "7", "8", "9", "*" },
                { "4", "5", "6", "-" },
                { "1", "2", "3", "+" },
                { "±", "0", ".", "=" } };
            for (int row = 0; row < captions.GetLength(0); row++)
            {
                for (int col = 0; col < captions.GetLength(1); col++)
                {
                    Button b = new Button();
                    // The caption is the key string perform switches on, so a caption changed here
                    // must change in perform as well.
                    b.Text = captions[row, col];
                    b.TabStop = false;
                    b.SetBounds(gap + col * (buttonWidth + gap), 52 + row * (buttonHeight + gap), buttonWidth, buttonHeight);
                    b.Click += new EventHandler(button_Click);
                    this.Controls.Add(b);
                }
            }
            this.ClientSize = new Size(width, 52 + 5 * (buttonHeight + gap) + gap);
            refreshDisplay();
        }

        void button_Click(object sender, EventArgs e)
        {
            perform(((Button)sender).Text);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            char c = e.KeyChar;
            // A comma gives the point, Return gives = and Backspace gives ←; any other key goes to
            // the base handler and stays unhandled.
            if (char.IsDigit(c)) perform(c.ToString());
            else if (c == '.' || c == ',') perform(".");
            else if (c == '+' || c == '-' || c == '*' || c == '/') perform(c.ToString());
            else if (c == '=' || c == '\r') perform("=");
            else if (c == '\b') perform("←");
            else { base.OnKeyPress(e); return; }
            e.Handled = true;
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                // Close on a modal dialog ends ShowDialog without disposing the form, so the kept
                // instance can be shown again with its figures.
                Close();
                return true;
            }
            if (keyData == Keys.Enter)
            {
                perform("=");
                return true;
            }
            if (keyData == Keys.Delete)
            {
                perform("CE");
                return true;
            }
            if (keyData == (Keys.C | Keys.Control))
            {
                try { Clipboard.SetText(display.Text); }
                catch (Exception ex) { QuarofenLog.Error("CalculatorForm: " + ex.Message); }
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        void perform(string key)
        {
            if (error && key != "C" && key != "CE") return;

            switch (key)
            {
                case "C":
                    accumulator = 0; pendingOperator = ' '; entry = "0"; startNewEntry = true; error = false;
                    break;
                case "CE":
                    entry = "0"; startNewEntry = true; error = false;
                    break;
                case "←":
                    // Only a number being typed is shortened; "-5" drops to "-", which becomes
                    // "0".
                    if (!startNewEntry)
                    {
                        entry = entry.Length > 1 ? entry.Substring(0, entry.Length - 1) : "0";
                        if (entry == "-") entry = "0";
                    }
                    break;
                case "±":
                    // Zero is not negated; a typed number and a shown result flip alike, and
                    // startNewEntry is left as it was.
                    if (entry != "0")
                        entry = entry.StartsWith("-") ? entry.Substring(1) : "-" + entry;
                    break;
                case ".":
                    if (startNewEntry) { entry = "0"; startNewEntry = false; }
                    if (entry.IndexOf('.') == -1) entry += ".";
                    break;
                case "+":
                case "-":
                case "*":
                case "/":
                    // Operators chain left to right: 2 + 3 * 4 gives 20.
                    if (!startNewEntry || pendingOperator == ' ')
                        calculate();
                    pendingOperator = key[0];
                    startNewEntry = true;
                    break;
                case "=":
                    // Without a new number the entry is reused: 5 + = gives 10. A second = only
                    // copies the entry into the total, so the last operation is not repeated.
                    calculate();
                    pendingOperator = ' ';
                    startNewEntry = true;
                    break;
                default:
                    // A digit; at most 20 of them fit the display.
                    if (startNewEntry) { entry = "0"; startNewEntry = false; }
                    if (entry.Replace("-", "").Replace(".", "").Length >= 20) break;
                    entry = entry == "0" ? key : entry == "-0" ? "-" + key : entry + key;
                    break;
            }
            refreshDisplay();
        }

        void calculate()
        {
            decimal value = Cv.ToDecimal(entry);
            try
            {
                switch (pendingOperator)
                {
                    case '+': accumulator += value; break;
                    case '-': accumulator -= value; break;
                    case '*': accumulator *= value; break;
                    case '/': accumulator /= value; break;
                    default: accumulator = value; break;
                }
                entry = Cv.ToString(accumulator);
                // Trailing zeros of the decimal part are dropped: 2.50 shows as 2.5.
                if (entry.IndexOf('.') != -1) entry = entry.TrimEnd('0').TrimEnd('.');
            }
            catch (DivideByZeroException)
            {
                // The total and the entry keep their values from before the failed step until C or
                // CE.
                error = true;
            }
            catch (OverflowException)
            {
                error = true;
            }
        }

        void refreshDisplay()
        {
            display.Text = error ? "Σφάλμα" : entry;
        }
    }
}

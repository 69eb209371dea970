/*
 * Records how a sale is paid, in cash, by card or both, and writes the amounts straight onto the
 * RetailSaleRec it is given. Keypad buttons, bill buttons and keyboard keys are all turned into
 * Command objects and passed to handleCommand. handleCommand either builds a typed amount in
 * tempAmount or sets CashReceived and PaidCard, then refreshes the bound labels. Save closes with
 * OK only once cash plus card covers InvoiceAmount, and it sets PaidCash at that point. While the
 * form is shown, a dark panel covers its owner.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Retail.AppModel;
using Retail.UiLib;
using Em;
using EvriRio;
using System.Drawing;

namespace Retail.Ui
{
    partial class PaymentForm : Form
    {
        /// <summary>
        /// The form edits this record in place, and Cancel does not undo any amounts already set on
        /// it.
        /// </summary>
        RetailSaleRec sale = null;
        Panel shader = null;
        /// <summary>
        /// Holds the digits typed so far as text, with at most one "."; for example, the keys 1, 2,
        /// decimal point, 5 give "12.5". It becomes an amount only when Cash or Card is pressed,
        /// and both of those empty it again.
        /// </summary>
        string tempAmount = String.Empty;
        
        public PaymentForm(RetailSaleRec sale)
        {
            // This must run first, because postInitComponent assigns Commands to the buttons
            // created here.
            InitializeComponent();
            postInitComponent();

            this.sale = sale;
            // Points the four bound labels at the sale's InvoiceAmount, CashReceived, PaidCard and
            // ChangeDue.
            this.saleBindingSource.DataSource = sale;
        }

        private void postInitComponent()
        {
            // Bill Params must stay decimals and digit Params must stay ints, because
            // handleCommand unboxes them with (decimal) and (int) respectively.
            btnGot1.Command = new Command(CommandType.PaymentReceivedBill, 1.0m);
            btnGot2.Command = new Command(CommandType.PaymentReceivedBill, 2.0m);
            btnGot5.Command = new Command(CommandType.PaymentReceivedBill, 5.0m);
            btnGot10.Command = new Command(CommandType.PaymentReceivedBill, 10.0m);
            btnGot20.Command = new Command(CommandType.PaymentReceivedBill, 20.0m);
            btnGot50.Command = new Command(CommandType.PaymentReceivedBill, 50.0m);
            btnGot100.Command = new Command(CommandType.PaymentReceivedBill, 100.0m);
            btnGot200.Command = new Command(CommandType.PaymentReceivedBill, 200.0m);

            this.btnClear.Command = new Command(CommandType.ClearEntry, null);
            this.btnExactCash.Command = new Command(CommandType.PaymentReceivedExactCash, null);
            // The F7, F8 and F10 values match the keys that ProcessCmdKey maps to the same
            // actions.
            this.btnExactCash.DisplayKey = Keys.F7;
            this.btnExactCard.Command = new Command(CommandType.PaymentReceivedExactCard, null);
            this.btnExactCard.DisplayKey = Keys.F8;
            this.btnCash.Command = new Command(CommandType.PaymentCash, null);
            this.btnCard.Command = new Command(CommandType.PaymentCard, null);

            this.btnNum0.Command = new Command(CommandType.NumberPressed, 0);
            this.btnNum1.Command = new Command(CommandType.NumberPressed, 1);
            this.btnNum2.Command = new Command(CommandType.NumberPressed, 2);
            this.btnNum3.Command = new Command(CommandType.NumberPressed, 3);
            this.btnNum4.Command = new Command(CommandType.NumberPressed, 4);
            this.btnNum5.Command = new Command(CommandType.NumberPressed, 5);
            this.btnNum6.Command = new Command(CommandType.NumberPressed, 6);
            this.btnNum7.Command = new Command(CommandType.NumberPressed, 7);
            this.btnNum8.Command = new Command(CommandType.NumberPressed, 8);
            this.btnNum9.Command = new Command(CommandType.NumberPressed, 9);
            this.btnDecimal.Command = new Command(CommandType.DecimalPointPressed, null);

            this.btnSave.DisplayKey = Keys.F10;

            // Only top-level controls are walked. btnSave and btnCancel have no Command, so they
            // keep only their own Click handlers.
            foreach (Control ctl in Controls)
            {
                if (ctl is TouchButton && ((TouchButton)ctl).Command != null)
                    ctl.Click += new EventHandler(button_Click);
            }
        }

        private void button_Click(object sender, EventArgs e)
        {
            TouchButton tButton = (TouchButton)sender;
            if (tButton.Command != null)
                handleCommand(tButton.Command);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // For example, a total of 23.40 with 10 paid by card and 10 cash received gives 20,
            // which is less than 23.40, so a message is shown and the form stays open.
            if (sale.CashReceived + sale.PaidCard < sale.InvoiceAmount)
            {
                InformationForm.Inform("Η πώληση δεν έχει εξοφληθεί ακόμα", this);
                return;
            }
            // Records the part of the total not covered by card, not the cash handed over. With a
            // total of 23.40, 10 by card and 20 cash received, PaidCash is 13.40. Math.Max keeps
            // it at 0 when the card amount exceeds the total.
            sale.PaidCash = Math.Max(0.0m, sale.InvoiceAmount - sale.PaidCard);
            DialogResult = DialogResult.OK;
            Close();
        }

        protected override bool ProcessCmdKey(ref Message msg, System.Windows.Forms.Keys keyData)
        {
            // The NumPad codes are consecutive, so NumPad7 minus NumPad0 gives 7. Returning true
            // stops the key from reaching any control.
            if (keyData >= Keys.NumPad0 && keyData <= Keys.NumPad9)
            {
                int num = (int)keyData - (int)Keys.NumPad0;
                Command cmd = new Command(CommandType.NumberPressed, num);
                handleCommand(cmd);
                return true;
            }
            else if (keyData == Keys.Decimal)
            {
                Command cmd = new Command(CommandType.DecimalPointPressed, null);
                handleCommand(cmd);
                return true;
            }
            else if (keyData == Keys.Back)
            {
                Command cmd = new Command(CommandType.ClearEntry, null);
                handleCommand(cmd);
                return true;
            }
            else if (keyData == Keys.F5)
            {
                Command cmd = new Command(CommandType.PaymentCash, null);
                handleCommand(cmd);
                return true;
            }
            else if (keyData == Keys.F7)
            {
                Command cmd = new Command(CommandType.PaymentReceivedExactCash, null);
                handleCommand(cmd);
                return true;
            }
            else if (keyData == Keys.F8)
            {
                Command cmd = new Command(CommandType.PaymentReceivedExactCard, null);
                handleCommand(cmd);
                return true;
            }
            else if (keyData == Keys.Escape)
            {
                // PerformClick runs the same Click handlers that the buttons use.
                this.btnCancel.PerformClick();
                return true;
            }
            else if (keyData == Keys.F10)
            {
                this.btnSave.PerformClick();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void handleCommand(Command command)
        {
            if (command.Type == CommandType.NumberPressed)
            {
                int number = (int)command.Param;
                // Digits are only appended; there is no length limit and no way to delete a single
                // digit.
                tempAmount += number.ToString();
            }
            else if (command.Type == CommandType.DecimalPointPressed)
            {
                if (!tempAmount.Contains("."))
                    tempAmount += ".";
            }
            else if (command.Type == CommandType.ClearEntry)
            {
                // Clears both payments as well as the typed text.
                tempAmount = String.Empty;
                sale.CashReceived = 0.0m;
                sale.PaidCard = 0.0m;
            }
            else if (command.Type == CommandType.PaymentCash)
            {
                // Replaces any cash received earlier instead of adding to it, unlike the bill
                // buttons.
                decimal paid = Tools.ToDecimal(tempAmount);
                sale.CashReceived = paid;
                tempAmount = String.Empty;
            }
            else if (command.Type == CommandType.PaymentCard)
            {
                decimal paid = Tools.ToDecimal(tempAmount);
                sale.PaidCard = paid;
                tempAmount = String.Empty;
            }
            else if (command.Type == CommandType.PaymentReceivedBill)
            {
                // Adds to CashReceived and leaves tempAmount alone; for example, pressing 20 then
                // 5 gives 25.
                decimal paid = (decimal)command.Param;
                sale.CashReceived += paid;
            }
            else if (command.Type == CommandType.PaymentReceivedExactCash)
            {
                // Sets one payment to the full total and zeroes the other, so a mix of cash and
                // card is replaced.
                sale.CashReceived = sale.InvoiceAmount;
                sale.PaidCard = 0.0m;
                tempAmount = String.Empty;
            }
            else if (command.Type == CommandType.PaymentReceivedExactCard)
            {
                sale.CashReceived = 0.0m;
                sale.PaidCard = sale.InvoiceAmount;
                tempAmount = String.Empty;
            }
            // The sale's fields send no change notice the bindings take, so the labels read them again.
            saleBindingSource.ResetBindings(false);
        }

        protected override void OnShown(EventArgs e)
        {
            // The dark panel is added only when the form was shown with an owner. It is docked
            // over the owner's controls and brought to the front, and OnClosed removes it.
            if (Owner != null)
            {
                shader = new Panel();
                shader.BackColor = Color.FromArgb(50, 50, 50);
                shader.Dock = DockStyle.Fill;
                Owner.Controls.Add(shader);
                shader.BringToFront();
            }

            base.OnShown(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            if (Owner != null && shader != null)
                Owner.Controls.Remove(shader);

            base.OnClosed(e);
        }
    }
}

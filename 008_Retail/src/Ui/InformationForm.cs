/*
 * Shows a modal message with one OK button and, while open, dims its owner under a dark panel.
 * Inform picks the owner form and shows the dialog, OnShown adds the cover and plays the system
 * asterisk sound, and OnClosed removes it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Retail.Ui {
    public partial class InformationForm : Form {
        public static void Inform(string message, Control ownerControl) {
            // A Form is used as its own owner, and any other control gives the form that contains
            // it.
            Form ownerForm = (ownerControl is Form ? (Form)ownerControl : ownerControl.FindForm());
            InformationForm form = new InformationForm();
            form.Message = message;
            form.ShowDialog(ownerForm);
        }

        public InformationForm() {
            InitializeComponent();
        }

        public string Message {
            get { return lblText.Text; }
            set { lblText.Text = value; }
        }

        private void btnOk_Click(object sender, EventArgs e) {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            switch(keyData) {
                // keyData includes modifier bits, so only the bare keys match and Shift+Enter goes
                // on to the base handling; returning true marks the key as handled.
                case(Keys.Enter): case (Keys.Escape): case (Keys.Space):
                    btnOk.PerformClick();
                    return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        Panel shader;

        protected override void OnShown(EventArgs e) {
            if(Owner != null) {
                shader = new Panel();
                shader.BackColor = Color.FromArgb(50, 50, 50);
                shader.Dock = DockStyle.Fill;
                Owner.Controls.Add(shader);
                shader.BringToFront();
            }
            base.OnShown(e);
            System.Media.SystemSounds.Asterisk.Play();
        }

        protected override void OnClosed(EventArgs e) {
			if(Owner != null && shader != null) {
				Owner.Controls.Remove(shader);
            }
			base.OnClosed(e);
        }
    }
}

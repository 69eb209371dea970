/*
 * Shows a modal yes/no prompt over a dimmed owner and reports whether the user accepted. Confirm
 * builds the form, sets the label text and turns the dialog result into a bool. Enter and Escape
 * go through the same button handlers as clicks, and OnShown and OnClosed add and remove a
 * covering panel on the owner.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Media;

namespace Retail.Ui
{
  public partial class ConfirmationForm : Form
  {
    Panel shader;

    public static bool Confirm(string message, Control ownerControl)
    {
      // A control that is not itself a form is resolved to its containing form, which becomes the
      // dialog owner and receives the shading panel.
      Form owner = ownerControl is Form ? (Form)ownerControl : ownerControl.FindForm();
      ConfirmationForm form = new ConfirmationForm();
      form.Message = message;
      return (form.ShowDialog(owner) == DialogResult.OK);
    }

    public ConfirmationForm()
    {
      InitializeComponent();
    }

    public string Message { get { return lblText.Text; } set { lblText.Text = value; } }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      if (keyData == Keys.Enter)
      {
        btnOk.PerformClick();
        return (true);
      }
      if (keyData == Keys.Escape)
      {
        btnCancel.PerformClick();
        return (true);
      }
      return (base.ProcessCmdKey(ref msg, keyData));
    }

    private void btnOk_Click(object sender, EventArgs e)
    {
      DialogResult = DialogResult.OK;
      Close();
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
      Close();
    }

    protected override void OnShown(EventArgs e)
    {
      // Without an owner no panel is created, so the null check in OnClosed skips the removal.
      if (Owner != null)
      {
        shader = new Panel();
        shader.BackColor = Color.FromArgb(50, 50, 50);
        shader.Dock = DockStyle.Fill;
        Owner.Controls.Add(shader);
        shader.BringToFront();
      }
      base.OnShown(e);
      SystemSounds.Asterisk.Play();
    }

    protected override void OnClosed(EventArgs e)
    {
      if (Owner != null && shader != null)
        Owner.Controls.Remove(shader);
      base.OnClosed(e);
    }
  }
}

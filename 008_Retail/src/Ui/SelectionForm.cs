/*
 * Lets the user pick one caption from a list shown four at a time on fixed buttons, returning its
 * index or -1. SelectOne sets Title and Captions, shows the form modally and reads SelectionNo.
 * firstVisibleNo is the list index shown on the first button and moves in steps of four through
 * the arrow buttons, while refreshDisplay copies the current page into the button texts. Captions
 * must be set before the form is shown, since OnShown reads it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Media;
using System.Windows.Forms;

namespace Retail.Ui
{
  public partial class SelectionForm : Form
  {
    /// <summary>
    /// Index into Captions shown on btnSel1; it starts at 0 and changes only by four, so it stays a
    /// multiple of four.
    /// </summary>
    private int firstVisibleNo;
    Panel shader;

    public static int SelectOne(string title, IList<string> captions, Control owner)
    {
      using (SelectionForm f = new SelectionForm())
      {
        f.Title = title;
        f.Captions = captions;
        // Any result other than OK, such as Escape or the cancel button, yields -1.
        if (f.ShowDialog(owner) != DialogResult.OK)
          return (-1);
        else
          return (f.SelectionNo);
      }
    }

    public SelectionForm()
    {
      InitializeComponent();
    }

    public string Title { get { return lblTitle.Text; } set { lblTitle.Text = value; } }

    public IList<string> Captions { get; set; }

    private int selectionNo = -1;
    public int SelectionNo { get { return selectionNo; } set { selectionNo = value; } }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      if (keyData == Keys.Escape)
      {
        btnCancel.PerformClick();
        return (true);
      }
      return (base.ProcessCmdKey(ref msg, keyData));
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
      selectionNo = -1;
      DialogResult = DialogResult.Cancel;
      Close();
    }

    protected override void OnShown(EventArgs e)
    {
      if (Owner != null)
      {
        shader = new Panel();
        shader.BackColor = Color.FromArgb(50, 50, 50);
        shader.Dock = DockStyle.Fill;
        Owner.Controls.Add(shader);
        shader.BringToFront();
      }
      refreshDisplay();
      base.OnShown(e);
      SystemSounds.Asterisk.Play();
    }

    protected override void OnClosed(EventArgs e)
    {
      if (Owner != null && shader != null)
        Owner.Controls.Remove(shader);
      base.OnClosed(e);
    }

    private void refreshDisplay()
    {
      // Buttons past the end of the list get empty text: with 6 captions on the second page
      // (firstVisibleNo 4) only the first two buttons show text.
      btnSel1.Text = Captions.Count > firstVisibleNo ? Captions[firstVisibleNo] : string.Empty;
      btnSel2.Text = Captions.Count > firstVisibleNo + 1 ? Captions[firstVisibleNo + 1] : string.Empty;
      btnSel3.Text = Captions.Count > firstVisibleNo + 2 ? Captions[firstVisibleNo + 2] : string.Empty;
      btnSel4.Text = Captions.Count > firstVisibleNo + 3 ? Captions[firstVisibleNo + 3] : string.Empty;
    }

    private void btnSel1_Click(object sender, EventArgs e)
    {
      btnClick(0);
    }

    private void btnSel2_Click(object sender, EventArgs e)
    {
      btnClick(1);
    }

    private void btnSel3_Click(object sender, EventArgs e)
    {
      btnClick(2);
    }

    private void btnSel4_Click(object sender, EventArgs e)
    {
      btnClick(3);
    }

    private void btnClick(int index)
    {
      // Clicks on blank buttons are ignored and the dialog stays open.
      if (Captions.Count > firstVisibleNo + index)
      {
        SelectionNo = firstVisibleNo + index;
        DialogResult = DialogResult.OK;
        Close();
      }
    }

    private void btnUp_Click(object sender, EventArgs e)
    {
      if (firstVisibleNo >= 4) { firstVisibleNo -= 4; refreshDisplay(); }
    }

    private void btnDown_Click(object sender, EventArgs e)
    {
      // Pages forward only while captions remain beyond the current page: with 10 captions the
      // start goes 0, 4, 8 and stops, and with exactly 4 it never moves.
      if (firstVisibleNo < Captions.Count - 4) { firstVisibleNo += 4; refreshDisplay(); }
    }
  }
}

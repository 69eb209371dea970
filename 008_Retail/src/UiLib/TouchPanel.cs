/*
 * Holds touch buttons in a ragged grid of rows, sizes them to fill the panel and turns their mouse
 * clicks into panel-level events. The indexer grows the grid on write and keeps the Controls
 * collection and click subscriptions in step with the cells. layoutButtonsFillArea runs on every
 * layout pass, including after each resize. Left clicks raise ButtonClicked and right clicks raise
 * ButtonRightClicked, each carrying the clicked button.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Retail.UiLib
{
  internal class TouchPanel : Panel
  {
    public class ButtonRow : List<TouchButton>
    {
    }

    private List<ButtonRow> rows = new List<ButtonRow>();
    /// <summary>
    /// Counts only occupied cells and skips the null placeholders left by the indexer.
    /// </summary>
    public int Count
    { get { int cnt = 0; foreach (ButtonRow row in rows) foreach (TouchButton button in row) if (button != null) ++cnt; return cnt; } }

    public TouchButton this[int row, int col]
    {
      get
      {
        // Reads outside the grid return null rather than throwing.
        if (row < 0 || row >= rows.Count) return null;
        ButtonRow BtnRow = rows[row];
        if (col < 0 || col >= BtnRow.Count) return null;
        return BtnRow[col];
      }
      // Writing past the end pads the grid with new rows and null cells: setting [2,3] on an empty
      // grid creates three rows and gives the third four entries, three of them null.
      set
      {
        while (rows.Count <= row) rows.Add(new ButtonRow());
        ButtonRow BtnRow = rows[row];
        while (BtnRow.Count <= col) BtnRow.Add(null);
        // A different button already in the cell is unsubscribed and taken off the panel before it
        // is replaced, so assigning null clears the cell.
        if (BtnRow[col] != null && BtnRow[col] != value)   //Evitar codigos repetidos
        {
          BtnRow[col].Click -= button_Click;
          BtnRow[col].MouseClick -= button_MouseClick;
          Controls.Remove(BtnRow[col]);
        }
        BtnRow[col] = value;

        // Handlers are attached only when the button is newly added to Controls, so a button
        // already on the panel is not subscribed twice.
        if (value != null && !Controls.Contains(value))  //Evitar codigos repetidos
        {
          Controls.Add(value);
          value.MouseClick += button_MouseClick;
          value.Click += button_Click;
        }
      }
    }

    public List<ButtonRow> Rows { get { return rows; } }

    protected override void OnResize(EventArgs eventargs)
    {
      base.OnResize(eventargs);
      // Forces a layout pass so the buttons are resized to the new panel size.
      PerformLayout();
    }

    protected override void OnLayout(LayoutEventArgs levent)
    {
      layoutButtonsFillArea(ButtonLayout.ButtonGap);
    }

    protected void layoutButtonsFillArea(int gap)
    {
      // maxCol is the widest row counting ColSpan, with null cells as one column; maxRow sums each
      // row's tallest RowSpan.
      int maxCol = 0, maxRow = 0;
      foreach (ButtonRow row in rows)
      {
        int c = 0, r = 0;
        foreach (TouchButton button in row)
        {
          c += button == null ? 1 : button.ColSpan;
          r = Math.Max(r, button == null ? 1 : button.RowSpan);
        }
        maxCol = Math.Max(maxCol, c);
        maxRow += r;
      }
      // Cell size leaves one gap between neighbours: Width 400, gap 10 and maxCol 4 give (400 -
      // 30) / 4 = 92.5, and a button with ColSpan 2 then gets 92.5 * 2 + 10 = 195 pixels.
      float w = (Width - gap * Math.Max(maxCol - 1, 0)) / (float)maxCol;
      float h = (Height - gap * Math.Max(maxRow - 1, 0)) / (float)maxRow;
      float top = 0, left;
      foreach (ButtonRow row in rows)
      {
        left = 0;
        int r = 0;
        foreach (TouchButton button in row)
        {
          r = Math.Max(r, button == null ? 1 : button.RowSpan);
          // A null cell leaves an empty slot one cell wide.
          if (button == null) { left += w + gap; continue; }
          button.Top = (int)Math.Round(top);
          button.Left = (int)Math.Round(left);
          button.Width = (int)Math.Round((w * button.ColSpan) + (gap * Math.Max(button.ColSpan - 1, 0)));
          button.Height = (int)Math.Round((h * button.RowSpan) + (gap * Math.Max(button.RowSpan - 1, 0)));
          left += button.Width + gap;
        }
        // The next row starts below this row's tallest span.
        top += (h + gap) * r;
      }
    }


    #region events
    public delegate void ButtonClickedEventHandler(TouchPanel sender, TouchPanel.ButtonClickedEventArgs args);
    public class ButtonClickedEventArgs : EventArgs
    {
      private TouchButton button;
      public ButtonClickedEventArgs(TouchButton button)
        : base()
      {
        this.button = button;
      }
      public TouchButton Button { get { return button; } }
    }

    public event ButtonClickedEventHandler ButtonClicked;
    public event ButtonClickedEventHandler ButtonRightClicked;

    /// <summary>
    /// Mouse buttons other than left and right raise no event.
    /// </summary>
    private void button_MouseClick(object sender, MouseEventArgs e)
    {
      TouchButton button = (TouchButton)sender;
      if (e.Button == System.Windows.Forms.MouseButtons.Right)
        onButtonRightClicked(button);
      else if (e.Button == System.Windows.Forms.MouseButtons.Left)
        onButtonClicked(button);
    }

    private void button_Click(object sender, EventArgs e)
    {
    }


    //virtuelle Methode, die beim Drücken eines TouchButtons von Mouse_Click ausgelöst wird. 
    //Der Button wird, in den Argumenten, übergeben
    //TouchButtonmit geklickten Button  werden übergeben
    protected virtual void onButtonClicked(TouchButton button)
    {
      if (ButtonClicked != null)
        ButtonClicked.Invoke(this, new ButtonClickedEventArgs(button));
    }

    protected virtual void onButtonRightClicked(TouchButton button)
    {
      if (ButtonRightClicked != null)
        ButtonRightClicked.Invoke(this, new ButtonClickedEventArgs(button));
    }

    #endregion
  }
}

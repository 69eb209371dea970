/*
 * Base control for the calendar views: it draws cell grids with GDI+ and records each painted
 * cell's bounds, date and hour in cellInfos, then uses that list to map mouse points and the
 * selection back to cells. Subclasses override the caption, paging, arrow-movement and
 * startEditing hooks. The shared painters lay out hour rows 8 through 20 or six-week month grids
 * and register cells as they paint. A click raises Navigate with the hit cell's date and hour.
 * Enter, F2, a typed character or a double-click call startEditing, for which startEditingHour
 * overlays a text box and startEditingDay opens a modal single-day dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace EvriRio
{
    internal class CalendarView : Control
    {
        /// <summary>
        /// Hour of the selected cell: day-panel cells use 8..20, and a click on a month cell sets
        /// -1.
        /// </summary>
        protected int selectedHour;

        private CalendarDataProvider provider;

        /// <summary>
        /// True while an inline text box is open; it keeps Left and Right from moving the selection
        /// so those keys reach the text box.
        /// </summary>
        bool editing;
        /// <summary>
        /// The edited cell is captured when the text box opens, so the exit handler saves against
        /// that cell even if the selection has moved since.
        /// </summary>
        DateTime editedDate;
        int editedHour;
        IModel editedModel;

        public CalendarView(CalendarDataProvider provider)
        {
            // Double buffering plus full user painting avoids flicker from the frequent Invalidate
            // calls made by the selection setters.
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            // Fills its parent, so the views stacked in the form's panel all occupy the same area.
            Dock = DockStyle.Fill;
            this.provider = provider;
        }

        protected DateTime selectedDay = System.DateTime.Today;

        public DateTime SelectedDay
        {
            get { return selectedDay; }
            // Every assignment triggers a repaint, even when the value is unchanged.
            set
            {
                selectedDay = value;
                Invalidate();
            }
        }

        public int SelectedHour
        {
            get { return selectedHour; }
            set
            {
                selectedHour = value;
                Invalidate();
            }
        }

        public CalendarDataProvider Provider
        {
            get { return provider; }
        }

        /// <summary>
        /// The default hooks return an empty caption or do nothing; subclasses supply captions,
        /// paging and arrow movement.
        /// </summary>
        public virtual string GetCaption()
        {
            return string.Empty;
        }

        public virtual void GoPreviousPage()
        {
        }

        public virtual void GoNextPage()
        {
        }

        protected virtual void goLeft()
        {
        }

        protected virtual void goRight()
        {
        }

        protected virtual void goUp()
        {
        }

        protected virtual void goDown()
        {
        }

        // Common drawing stuff ---------------------------------------

        protected Font titlesFont = new Font("Verdana", 9, FontStyle.Bold);
        protected Font smallTextFont = new Font("Verdana", 7.5F, FontStyle.Regular);

        protected Color titlesColor = Color.FromArgb(140, 140, 140);
        protected Color smallTextColor = Color.FromArgb(0, 0, 0);

        protected Color overallBg = Color.FromArgb(255, 255, 255);
        protected Color titlesBg = Color.FromArgb(235, 235, 235);
        protected Color weekdayBg = Color.FromArgb(255, 255, 255);
        protected Color weekendBg = Color.FromArgb(247, 247, 247);
        protected Color selectedDayBg = SystemColors.Highlight;
        protected Color selectedDayColor = SystemColors.HighlightText;
        protected Color hasEventBg = Color.FromArgb(217, 247, 195);
        protected Color gridLinesColor = Color.FromArgb(220, 220, 220);

        protected float titlesHeight = 20F;
        protected float singleDayHoursWidth = 100F;
        protected float sevenDaysHoursWidth = 60F;

        /// <summary>
        /// The month arrays are indexed by DateTime.Month (1..12), so slot 0 is empty. The day
        /// arrays are indexed by (int)DayOfWeek, where Sunday is 0.
        /// </summary>
        protected string[] greekMonthsOnomastiki = new string[]
                  { "", "Ιανουάριος", "Φεβρουάριος", "Μάρτιος", "Απρίλιος", "Μάιος", "Ιούνιος", "Ιούλιος", "Αύγουστος", "Σεπτέμβριος", "Οκτώβριος", "Νοέμβριος", "Δεκέμβριος" };
        protected string[] greekMonthsGeniki = new string[]
                  { "", "Ιανουαρίου", "Φεβρουαρίου", "Μαρτίου", "Απριλίου", "Μαϊου", "Ιουνίου", "Ιουλίου", "Αυγούστου", "Σεπτεμβρίου", "Οκτωβρίου", "Νοεμβρίου", "Δεκεμβρίου" };
        protected string[] greekMonthsAbbr = new string[]
                  { "", "Ιαν", "Φεβ", "Μαρ", "Απρ", "Μαι", "Ιον", "Ιολ", "Αυγ", "Σεπ", "Οκτ", "Νοε", "Δεκ" };
        protected string[] greekDaysFull = new string[]
                  { "Κυριακή", "Δευτέρα", "Τρίτη", "Τετάρτη", "Πέμπτη", "Παρασκευή", "Σάββατο" };
        protected string[] greekDaysAbbr = new string[]
                  { "Κυ", "Δε", "Τρ", "Τε", "Πε", "Πα", "Σα" };

        /// <summary>
        /// Joins the weekday name, day number, month name from the genitive array and year,
        /// separated by spaces.
        /// </summary>
        protected string greekDateFull(DateTime dt)
        {
            string result =
                greekDaysFull[(int)dt.DayOfWeek] + " " +
                dt.Day.ToString() + " " +
                greekMonthsGeniki[dt.Month] + " " +
                dt.Year.ToString();

            return result;
        }

        /// <summary>
        /// The more the two ends share, the shorter the text. The same month gives both day numbers
        /// with one month and year. The same year gives abbreviated months with one year. Otherwise
        /// each end gets its own month and year. For days 3 and 9 of one month the result is "3 - 9
        /// " followed by the month and year.
        /// </summary>
        protected string greekWeek(DateTime start, DateTime end)
        {
            if (start.Month == end.Month)
            {
                return start.Day + " - " + end.Day + " " + greekMonthsGeniki[start.Month] + " " + start.Year;
            }
            else if (start.Year == end.Year)
            {
                return start.Day + " " + greekMonthsAbbr[start.Month] + " - " + end.Day + " " + greekMonthsAbbr[end.Month] + ", " + start.Year;
            }
            else
            {
                return start.Day + " " + greekMonthsAbbr[start.Month] + " " + start.Year + " - " + end.Day + " " + greekMonthsAbbr[end.Month] + " " + end.Year;
            }
        }

        /// <summary>
        /// Cells registered during painting, kept in paint order. Hit tests and bounds lookups scan
        /// the list from the start.
        /// </summary>
        protected List<cellInfo> cellInfos = new List<cellInfo>();

        /// <summary>
        /// Steps back one day at a time, at most six steps, and keeps the time of day; a Monday is
        /// returned unchanged.
        /// </summary>
        protected DateTime findMonday(DateTime dt)
        {
            while (dt.DayOfWeek != DayOfWeek.Monday)
            {
                dt = dt.AddDays(-1);
            }

            return dt;
        }

        /// <summary>
        /// Subtracts Day - 1 days, so day 17 becomes day 1 of the same month, with the time of day
        /// kept.
        /// </summary>
        protected DateTime findStartOfMonth(DateTime dt)
        {
            int n = dt.Day - 1;
            dt = dt.AddDays(n * -1);
            return dt;
        }

        /// <summary>
        /// Subtracts Month - 1 months, so month 5 moves back 4. January has 31 days, so the day
        /// number never has to be clamped.
        /// </summary>
        protected DateTime findJanuary(DateTime dt)
        {
            int n = dt.Month - 1;
            dt = dt.AddMonths(n * -1);
            return dt;
        }

        protected void paintCell(Graphics g, RectangleF bounds, Color backColor, Color borderColor)
        {
            paintCell(g, bounds, backColor, borderColor, null, Color.Transparent, null, StringAlignment.Near, StringAlignment.Near);
        }

        /// <summary>
        /// Fills first, then draws the text inset by one pixel on each side, then draws the border
        /// last so the fill does not cover it. Null or empty text skips the text step. Text neither
        /// wraps nor is trimmed.
        /// </summary>
        protected void paintCell(Graphics g, RectangleF bounds, Color backColor, Color borderColor, string text, Color textColor, Font font, StringAlignment horizontal, StringAlignment vertical)
        {
            Brush br = new SolidBrush(backColor);
            Brush txbr = new SolidBrush(textColor);
            Pen pn = new Pen(borderColor);

            g.FillRectangle(br, bounds.X, bounds.Y, bounds.Width, bounds.Height);
            if (text != null && text.Length > 0)
            {
                StringFormat format = new StringFormat();
                format.FormatFlags = StringFormatFlags.NoWrap;
                format.Trimming = StringTrimming.None;
                format.Alignment = horizontal;
                format.LineAlignment = vertical;
                g.DrawString(text, font, txbr, new RectangleF(bounds.X + 1, bounds.Y + 1, bounds.Width - 2, bounds.Height - 2), format);
            }
            g.DrawRectangle(pn, bounds.X, bounds.Y, bounds.Width, bounds.Height);
        }

        protected void paintTitleCell(Graphics g, RectangleF bounds, string text)
        {
            paintCell(g, bounds, titlesBg, gridLinesColor, text, titlesColor, titlesFont, StringAlignment.Center, StringAlignment.Center);
        }

        /// <summary>
        /// Background priority: selected overrides has-event, which overrides weekend, which
        /// overrides the plain weekday background. Only the selected case changes the text colour.
        /// </summary>
        protected void paintSmallTextCell(Graphics g, RectangleF bounds,
            string text, bool selected, bool hasEvent, bool weekend, bool horCenter, bool verCenter)
        {
            Color bgColor;
            Color txtColor;

            if (selected)
            {
                bgColor = selectedDayBg;
                txtColor = selectedDayColor;
            }
            else if (hasEvent)
            {
                bgColor = hasEventBg;
                txtColor = smallTextColor;
            }
            else if (weekend)
            {
                bgColor = weekendBg;
                txtColor = smallTextColor;
            }
            else
            {
                bgColor = weekdayBg;
                txtColor = smallTextColor;
            }

            StringAlignment alignH = horCenter ? StringAlignment.Center : StringAlignment.Near;
            StringAlignment alignV = verCenter ? StringAlignment.Center : StringAlignment.Near;
            paintCell(g, bounds, bgColor, gridLinesColor, text, txtColor, smallTextFont, alignH, alignV);
        }

        /// <summary>
        /// Draws the hour-label column, with an optional blank header, and splits the remaining
        /// height into 13 rows for hours 8 through 20, the same split paintDayPanel uses, so the
        /// rows line up.
        /// </summary>
        protected void paintDayHours(Graphics g, float x, float y, float width, float height, bool withHeader)
        {
            if (withHeader)
            {
                RectangleF titleBounds = new RectangleF(x, y, width, titlesHeight);
                paintTitleCell(g, titleBounds, null);
                y += titlesHeight;
                height -= titlesHeight;
            }

            float cellHeight = height / 13F;
            for (int n = 0; n < 13; n++)
            {
                string hourContent;
                // n 0..3 gives 8..11 am, n 4 gives noon as "12", and n 5..12 subtract 4 to give
                // 1..8 pm.
                if (n == 4)
                {
                    hourContent = "12";
                }
                else if (n < 4)
                {
                    hourContent = (n + 8).ToString() + " πμ";
                }
                else
                {
                    hourContent = (n - 4).ToString() + " μμ";
                }

                RectangleF cellBounds = new RectangleF(x, y + cellHeight * n, width, cellHeight);
                paintSmallTextCell(g, cellBounds, hourContent, false, false, false, true, true);
            }
        }

        /// <summary>
        /// Draws one day's 13 cells for hours 8..20 and registers each cell with its hour, so
        /// clicks and inline editing map back to that day and hour. A cell is selected only when
        /// this is the selected day and selectedHour equals the cell's hour.
        /// </summary>
        protected void paintDayPanel(DateTime day, bool isSelectedDay, int selectedHour, Graphics g, float x, float y, float width, float height, bool withHeader, CalendarEventList events)
        {
            if (withHeader)
            {
                string title = greekDaysAbbr[(int)(day.DayOfWeek)] + " " + day.Day;
                RectangleF titleBounds = new RectangleF(x, y, width, titlesHeight);
                paintTitleCell(g, titleBounds, title);
                y += titlesHeight;
                height -= titlesHeight;
            }

            float cellHeight = height / 13F;
            bool weekend = day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday;

            for (int n = 0; n < 13; n++)
            {
                int h = 8 + n;
                string hourContent = events.GetContent(day, h);
                bool selected = isSelectedDay && selectedHour == h;
                bool hasEvent = events.Contains(day, h);
                RectangleF cellBounds = new RectangleF(x, y + cellHeight * n, width, cellHeight);
                addCell(cellBounds, day, 8 + n);
                paintSmallTextCell(g, cellBounds, hourContent, selected, hasEvent, weekend, false, true);
            }
        }

        /// <summary>
        /// Draws a six-week grid of 42 cells that starts at the Monday on or before the first of
        /// the month, so leading and trailing cells belong to neighbouring months. Those cells stay
        /// blank and are never shown as selected or with events. If the first falls on a Wednesday,
        /// the grid starts two days earlier.
        /// </summary>
        protected void paintMonthPanel(DateTime month, Graphics g, float x, float y, float width, float height, bool miniPanel, CalendarEventList events)
        {
            DateTime day = findMonday(findStartOfMonth(month));

            float cellWidth = width / 7F;

            // A mini panel gets a single month-name title; the full panel gets seven weekday
            // titles.
            if (miniPanel)
            {
                string title = greekMonthsOnomastiki[month.Month];
                RectangleF titleBounds = new RectangleF(x, y, width, titlesHeight);
                paintTitleCell(g, titleBounds, title);
            }
            else
            {
                for (int n = 0; n < 7; n++)
                {
                    // greekDaysFull starts at Sunday, so (n + 1) % 7 puts Monday in column 0 and
                    // Sunday (index 0) in column 6.
                    string title = greekDaysFull[(n + 1) % 7];
                    if (miniPanel)
                    {
                        title = title.Substring(0, 1);
                    }
                    RectangleF titleBounds = new RectangleF(x + cellWidth * n, y, cellWidth, titlesHeight);
                    paintTitleCell(g, titleBounds, title);
                }
            }
            y += titlesHeight;
            height -= titlesHeight;

            float cellHeight = height / 6F;
            for (int row = 0; row < 6; row++)
            {
                for (int col = 0; col < 7; col++)
                {
                    bool isOfMyMonth = day.Month == month.Month;
                    string hourContent = isOfMyMonth ? day.Day.ToString() : "";
                    bool weekend = day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday;
                    bool horCenter = miniPanel;
                    bool verCenter = miniPanel;
                    // Selected only when this cell's date equals SelectedDay and the cell belongs
                    // to the displayed month.
                    bool selected = day == SelectedDay && day.Month == month.Month;
                    bool hasEvent = isOfMyMonth ? events.Contains(day) : false;

                    // Full panels append up to three non-empty event texts from hours 8..20, each
                    // on its own line under the day number. The scan stops after the third.
                    if (isOfMyMonth && !miniPanel)
                    {
                        int n = 0;
                        for (int h=8;h<=20;h++)
                        {
                            string hc = events.GetContent(day, h);
                            if (hc != null && hc.Length > 0)
                            {
                                hourContent += "\r\n" + hc;
                                n++;
                            }
                            if (n >= 3) break;
                        }
                    }

                    RectangleF cellBounds = new RectangleF(x + cellWidth * col, y + cellHeight * row, cellWidth, cellHeight);
                    // Month cells register hour -1, so a click on one navigates with hour -1, and
                    // lookups for hours 8..20 do not match them.
                    addCell(cellBounds, day, -1);
                    paintSmallTextCell(g, cellBounds, hourContent, selected, hasEvent, weekend, horCenter, verCenter);
                    day = day.AddDays(1);
                }
            }
        }

        protected void clearCells()
        {
            // Starts a fresh list; after this, hit tests see only cells added afterwards.
            cellInfos = new List<cellInfo>();
        }

        protected void addCell(RectangleF bounds, DateTime dt, int hour)
        {
            cellInfos.Add(new cellInfo(bounds, dt, hour));
        }

        protected struct cellInfo
        {
            public RectangleF Bounds;
            public DateTime DateTime;
            public int Hour;
            
            public cellInfo(RectangleF bounds, DateTime dt, int hour)
            {
                Bounds = bounds; DateTime = dt; Hour = hour;
            }

            public bool contains(float x, float y)
            {
                return Bounds.Contains(x, y);
            }
        }

        /// <summary>
        /// Returns the first registered cell that contains the point and writes its date and hour
        /// through the ref parameters. On a miss, both are left untouched and false is returned.
        /// </summary>
        public bool CellHitText(float x, float y, ref DateTime dt, ref int hour)
        {
            foreach (cellInfo ci in cellInfos)
            {
                if (ci.contains(x, y))
                {
                    dt = ci.DateTime;
                    hour = ci.Hour;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Matches on calendar date, ignoring time, and on hour. With no match it returns an empty
        /// rectangle, which startEditingHour treats as no cell.
        /// </summary>
        protected RectangleF getCellBounds(DateTime dt, int hour)
        {
            foreach (cellInfo ci in cellInfos)
            {
                DateTime tmp = ci.DateTime;
                if (tmp.Date == dt.Date && ci.Hour == hour)
                {
                    return ci.Bounds;
                }
            }
            return new RectangleF();
        }

        /// <summary>
        /// While editing, Left and Right are passed on to the inline text box; Up and Down always
        /// move the selection. Enter and F2 start editing the selected cell with no seed character.
        /// Returning true marks the key as handled.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Left && !editing)
            {
                goLeft();
                return true;
            }
            if (keyData == Keys.Right && !editing)
            {
                goRight();
                return true;
            }
            if (keyData == Keys.Up)
            {
                goUp();
                return true;
            }
            if (keyData == Keys.Down)
            {
                goDown();
                return true;
            }

            if (keyData == Keys.Enter || keyData == Keys.F2)
            {
                startEditing(SelectedDay, SelectedHour, ' ');
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // A typed letter, digit, symbol or punctuation mark opens the editor seeded with that
            // character. Space is none of these, so it never collides with the ' ' value that
            // means no seed.
            if (char.IsLetterOrDigit(e.KeyChar) || char.IsSymbol(e.KeyChar) || char.IsPunctuation(e.KeyChar))
            {
                startEditing(SelectedDay, SelectedHour, e.KeyChar);
            }

            base.OnKeyPress(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            // Placeholder values, used only after a successful hit test has overwritten them.
            DateTime dt = new DateTime();
            int hour = -1;

            if (CellHitText(e.X, e.Y, ref dt, ref hour))
            {
                onNavigate(dt, hour);
                return;
            }

            base.OnMouseClick(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            DateTime dt = new DateTime();
            int hour = -1;

            if (CellHitText(e.X, e.Y, ref dt, ref hour))
            {
                startEditing(dt, hour, ' ');
                return;
            }

            base.OnMouseDoubleClick(e);
        }

        protected void onNavigate(DateTime dt, int hour)
        {
            // Updates this view's selection first, then notifies listeners; the form's handler
            // writes the same values back through go.
            SelectedDay = dt;
            SelectedHour = hour;
            if (Navigate != null)
            {
                Navigate(this, dt, hour);
            }
        }

        public event CalendarViewNavigateEventHandler Navigate;

        /// <summary>
        /// Does nothing by default; subclasses choose between startEditingHour and startEditingDay.
        /// </summary>
        protected virtual void startEditing(DateTime date, int hour, char firstChar)
        {

        }

        protected void startEditingHour(DateTime date, int hour, char firstChar)
        {
            // Overlays a text box on the cell painted for this date and hour and binds it to a
            // fresh model holding the existing event text, if any. When no such cell was painted,
            // it returns without opening an editor.
            RectangleF childBounds = getCellBounds(date, hour);
            if (childBounds.Width == 0 || childBounds.Height == 0) return;

            // Float cell bounds are rounded to whole pixels for the child control.
            Rectangle bounds = new Rectangle((int)Math.Round(childBounds.X), (int)Math.Round(childBounds.Y), (int)Math.Round(childBounds.Width), (int)Math.Round(childBounds.Height));

            editedModel = new ModelBase();
            editedDate = date;
            editedHour = hour;
            
            CalendarEvent evt = provider.FetchEvent(date, hour);
            if (evt != null)
            {
                editedModel["content"] = evt.Content;
            }

            var editControl = new QuarofenTextBox();
            editControl.Font = smallTextFont;
            editControl.GridCellBehaviour = true;
            editControl.BorderStyle = BorderStyle.FixedSingle;
            editControl.BackColor = hasEventBg;
            editControl.Bounds = bounds;
            editControl.AttributeName = "content";
            editControl.ExitRequested += new ModelExitRequestingHandler(editTextBox_ExitRequested);
            editControl.LostFocus += editTextBox_LostFocus;
            editControl.Bind(editedModel);
            
            // A seed character replaces the loaded text and the caret goes after it, so typing on
            // a cell overwrites its content. With ' ' the existing text is kept.
            if (firstChar != ' ')
            {
                editControl.Text = firstChar.ToString();
                editControl.SelectionStart = editControl.Text.Length;
                editControl.SelectionLength = 0;
            }

            Controls.Add(editControl);
            editControl.Focus();

            editing = true;
        }

        /// <summary>
        /// Losing focus removes the editor without saving; only ExitRequested stores content.
        /// </summary>
        void editTextBox_LostFocus(object sender, EventArgs e)
        {
            QuarofenTextBox ctrl = (QuarofenTextBox)sender;
            Controls.Remove(ctrl);

            editing = false;
        }

        /// <summary>
        /// Cancel discards the text. Otherwise, empty text deletes the cell's event and any other
        /// text saves it, using the date and hour captured when editing began. Down and Up exits
        /// then move the selection so the next cell can be edited.
        /// </summary>
        void editTextBox_ExitRequested(Control sender, QuarofenControlExitMode exitMode)
        {
            string content = ((QuarofenTextBox)sender).Text;

            Controls.Remove(sender);
            editing = false;

            if (exitMode == QuarofenControlExitMode.Cancel) return;
            var evt = new CalendarEvent(editedDate, editedHour, content);
            if (content.Length == 0)
            {
                provider.DeleteEvent(evt);
            }
            else
            {
                provider.SaveEvent(evt);
            }

            if (exitMode == QuarofenControlExitMode.Down)
            {
                goDown();
            }
            else if (exitMode == QuarofenControlExitMode.Up)
            {
                goUp();
            }
        }

        /// <summary>
        /// Opens a modal single-day dialog for the date, starting at hour 8 and using the parent
        /// form's icon. The repaint after the dialog closes shows any events changed inside it.
        /// </summary>
        protected void startEditingDay(DateTime date, char firstChar)
        {
            var form = new CalendarDayForm(provider);

            var parentForm = FindForm();
            form.Icon = parentForm.Icon;
            form.Text = greekDateFull(date);
            form.DayCalendarView.SelectedDay = date;
            form.DayCalendarView.SelectedHour = 8;
            form.DayCalendarView.Navigate += DayCalendarView_Navigate;
            form.ShowDialog(parentForm);
            Invalidate();
        }

        /// <summary>
        /// Keeps the dialog title in step with the day selected inside it.
        /// </summary>
        void DayCalendarView_Navigate(CalendarView sender, DateTime date, int hour)
        {
            var txt = greekDateFull(date);
            sender.FindForm().Text = txt;
        }

        private class CalendarDayForm : Form
        {
            private DayCalendarView dayCalendarView;

            public CalendarDayForm(CalendarDataProvider provider)
            {
                Padding = new Padding(8);
                StartPosition = FormStartPosition.CenterParent;
                ClientSize = new Size(450, 450);

                dayCalendarView = new DayCalendarView(provider);
                dayCalendarView.Dock = DockStyle.Fill;

                Controls.Add(dayCalendarView);
            }

            public DayCalendarView DayCalendarView
            {
                get { return dayCalendarView; }
            }

            /// <summary>
            /// Escape closes the dialog, which returns control to startEditingDay.
            /// </summary>
            protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
            {
                if (keyData == Keys.Escape)
                {
                    Close();

                    return true;
                }

                return base.ProcessCmdKey(ref msg, keyData);
            }
        }
    }
}

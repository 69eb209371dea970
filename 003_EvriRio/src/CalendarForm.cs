/*
 * Hosts four calendar views (day, week, month and year) that share one data provider and are
 * stacked in one panel, with only one visible at a time. The form keeps the selected date and hour
 * itself, so showView can copy that selection into whichever view it makes visible. Selection
 * changes come from the buttons, the function keys and each view's Navigate event, and all of them
 * pass through go, which updates the form's copy and the current view and refreshes the caption.
 * currentView is set only by showView, so a view must be shown before go or the paging methods
 * run.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvriRio
{
    public class CalendarForm : Form
    {
        RootDatabase rootTables;
        CalendarDataProvider dataProvider;
        CalendarView currentView;

        DayCalendarView dayPanel;
        WeekCalendarView weekPanel;
        MonthCalendarView monthPanel;
        YearCalendarView yearPanel;

        /// <summary>
        /// Form-level copy of the selection that survives view switches; go writes it and showView
        /// reads it.
        /// </summary>
        DateTime SelectedDate = DateTime.Today;
        int SelectedHour;

        private System.ComponentModel.IContainer components = null;
        private Panel pnlView;
        private Button btnDay;
        private Button btnWeek;
        private Button btnMonth;
        private Button btnYear;
        private Label lblCaption;
        private Button btnPrev;
        private Button btnToday;
        private Button btnNext;

        public CalendarForm(RootDatabase rootTables)
        {
            this.rootTables = rootTables;

            // InitializeComponent must run first because initializeToo adds the views into
            // pnlView, which it creates. showMonth then sets currentView before goToday calls go,
            // which dereferences it.
            InitializeComponent();
            initializeToo();
            showMonth();
            goToday();
        }

        void initializeToo()
        {
            dataProvider = new CalendarDataProvider(rootTables);
            dayPanel = new DayCalendarView(dataProvider);
            weekPanel = new WeekCalendarView(dataProvider);
            monthPanel = new MonthCalendarView(dataProvider);
            yearPanel = new YearCalendarView(dataProvider);

            // Every view reports clicks through the same handler, so a click in any view moves the
            // shared selection.
            dayPanel.Navigate += new CalendarViewNavigateEventHandler(view_Navigate);
            weekPanel.Navigate += new CalendarViewNavigateEventHandler(view_Navigate);
            monthPanel.Navigate += new CalendarViewNavigateEventHandler(view_Navigate);
            yearPanel.Navigate += new CalendarViewNavigateEventHandler(view_Navigate);

            pnlView.Controls.Add(dayPanel);
            pnlView.Controls.Add(weekPanel);
            pnlView.Controls.Add(monthPanel);
            pnlView.Controls.Add(yearPanel);
        }

        void view_Navigate(CalendarView sender, System.DateTime date, int hour)
        {
            go(date, hour);
        }

        void showDay()
        {
            showView(dayPanel);
        }

        void showWeek()
        {
            showView(weekPanel);
        }

        void showMonth()
        {
            showView(monthPanel);
        }

        void showYear()
        {
            showView(yearPanel);
        }

        void showView(CalendarView view)
        {
            // Exactly one of the four views ends up visible, because each comparison is true only
            // for its own panel.
            dayPanel.Visible = view == dayPanel;
            weekPanel.Visible = view == weekPanel;
            monthPanel.Visible = view == monthPanel;
            yearPanel.Visible = view == yearPanel;

            currentView = view;
            // The stored selection is pushed into the view before its caption is read, so the
            // caption reflects the current date rather than whatever the view last held.
            view.SelectedDay = SelectedDate;
            view.SelectedHour = SelectedHour;

            lblCaption.Text = view.GetCaption();
            view.Focus();
            view.Invalidate();
        }

        void goPrevPage()
        {
            currentView.GoPreviousPage();
        }

        void goToday()
        {
            // Clamps the current hour into 8..20, the hour range the views paint. Hour 23 becomes
            // 20 and hour 6 becomes 8.
            int h = System.DateTime.Now.Hour;
            h = Math.Max(h, 8);
            h = Math.Min(h, 20);
            go(System.DateTime.Today, h);
        }

        void goNextPage()
        {
            currentView.GoNextPage();
        }

        /// <summary>
        /// hour can be -1 when it comes from a click on a month cell, and it is stored as is.
        /// </summary>
        void go(DateTime dt, int hour)
        {
            SelectedDate = dt;
            SelectedHour = hour;
            currentView.SelectedDay = dt;
            currentView.SelectedHour = hour;
            lblCaption.Text = currentView.GetCaption();
            currentView.Focus();
        }

        /// <summary>
        /// Returning true marks the key as handled. Keys that match none of these checks go to the
        /// base handler.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.F5)
            {
                showDay();
                return true;
            }

            if (keyData == Keys.F6)
            {
                showWeek();
                return true;
            }

            if (keyData == Keys.F7)
            {
                showMonth();
                return true;
            }

            if (keyData == Keys.F8)
            {
                showYear();
                return true;
            }

            if (keyData == Keys.PageDown)
            {
                goNextPage();
                return true;
            }

            if (keyData == Keys.PageUp)
            {
                goPrevPage();
                return true;
            }

            if (keyData == Keys.Home)
            {
                goToday();
                return true;
            }

            if (keyData == Keys.Escape)
            {
                // Escape hides the form instead of closing it, so the instance, its views and its
                // selection stay alive for a later Show.
                Hide();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void btnDay_Click(object sender, EventArgs e)
        {
            showDay();
        }

        private void btnWeek_Click(object sender, EventArgs e)
        {
            showWeek();
        }

        private void btnMonth_Click(object sender, EventArgs e)
        {
            showMonth();
        }

        private void btnYear_Click(object sender, EventArgs e)
        {
            showYear();
        }

        private void btnPrev_Click(object sender, EventArgs e)
        {
            goPrevPage();
        }

        private void btnToday_Click(object sender, EventArgs e)
        {
            goToday();
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            goNextPage();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalendarForm));
            this.pnlView = new Panel();
            this.btnDay = new Button();
            this.btnWeek = new Button();
            this.btnMonth = new Button();
            this.btnYear = new Button();
            this.lblCaption = new Label();
            this.btnPrev = new Button();
            this.btnToday = new Button();
            this.btnNext = new Button();
            this.SuspendLayout();
            // 
            // pnlView
            // 
            this.pnlView.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.pnlView.Location = new Point(12, 60);
            this.pnlView.Name = "pnlView";
            this.pnlView.Size = new Size(647, 314);
            this.pnlView.TabIndex = 1;
            // 
            // btnDay
            // 
            this.btnDay.Anchor = AnchorStyles.Bottom;
            this.btnDay.Location = new Point(135, 387);
            this.btnDay.Name = "btnDay";
            this.btnDay.Size = new Size(96, 23);
            this.btnDay.TabIndex = 2;
            this.btnDay.TabStop = false;
            this.btnDay.Text = "F5 - Ημέρα";
            this.btnDay.UseVisualStyleBackColor = true;
            this.btnDay.Click += new EventHandler(this.btnDay_Click);
            // 
            // btnWeek
            // 
            this.btnWeek.Anchor = AnchorStyles.Bottom;
            this.btnWeek.Location = new Point(237, 387);
            this.btnWeek.Name = "btnWeek";
            this.btnWeek.Size = new Size(96, 23);
            this.btnWeek.TabIndex = 2;
            this.btnWeek.TabStop = false;
            this.btnWeek.Text = "F6 - Εβδομάδα";
            this.btnWeek.UseVisualStyleBackColor = true;
            this.btnWeek.Click += new EventHandler(this.btnWeek_Click);
            // 
            // btnMonth
            // 
            this.btnMonth.Anchor = AnchorStyles.Bottom;
            this.btnMonth.Location = new Point(339, 387);
            this.btnMonth.Name = "btnMonth";
            this.btnMonth.Size = new Size(96, 23);
            this.btnMonth.TabIndex = 2;
            this.btnMonth.TabStop = false;
            this.btnMonth.Text = "F7 - Μήνας";
            this.btnMonth.UseVisualStyleBackColor = true;
            this.btnMonth.Click += new EventHandler(this.btnMonth_Click);
            // 
            // btnYear
            // 
            this.btnYear.Anchor = AnchorStyles.Bottom;
            this.btnYear.Location = new Point(441, 387);
            this.btnYear.Name = "btnYear";
            this.btnYear.Size = new Size(96, 23);
            this.btnYear.TabIndex = 2;
            this.btnYear.TabStop = false;
            this.btnYear.Text = "F8 - Ετος";
            this.btnYear.UseVisualStyleBackColor = true;
            this.btnYear.Click += new EventHandler(this.btnYear_Click);
            // 
            // lblCaption
            // 
            this.lblCaption.AutoSize = true;
            this.lblCaption.Font = new Font("Verdana", 21.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(161)));
            this.lblCaption.ForeColor = Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.lblCaption.Location = new Point(12, 9);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new Size(103, 35);
            this.lblCaption.TabIndex = 3;
            this.lblCaption.Text = "label1";
            // 
            // btnPrev
            // 
            this.btnPrev.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.btnPrev.Location = new Point(521, 21);
            this.btnPrev.Name = "btnPrev";
            this.btnPrev.Size = new Size(36, 23);
            this.btnPrev.TabIndex = 4;
            this.btnPrev.TabStop = false;
            this.btnPrev.Text = "<";
            this.btnPrev.UseVisualStyleBackColor = true;
            this.btnPrev.Click += new EventHandler(this.btnPrev_Click);
            // 
            // btnToday
            // 
            this.btnToday.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.btnToday.Location = new Point(557, 21);
            this.btnToday.Name = "btnToday";
            this.btnToday.Size = new Size(67, 23);
            this.btnToday.TabIndex = 4;
            this.btnToday.TabStop = false;
            this.btnToday.Text = "Σήμερα";
            this.btnToday.UseVisualStyleBackColor = true;
            this.btnToday.Click += new EventHandler(this.btnToday_Click);
            // 
            // btnNext
            // 
            this.btnNext.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.btnNext.Location = new Point(624, 21);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new Size(36, 23);
            this.btnNext.TabIndex = 4;
            this.btnNext.TabStop = false;
            this.btnNext.Text = ">";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new EventHandler(this.btnNext_Click);
            // 
            // CalendarForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(673, 422);
            this.Controls.Add(this.btnPrev);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnToday);
            this.Controls.Add(this.lblCaption);
            this.Controls.Add(this.btnYear);
            this.Controls.Add(this.btnMonth);
            this.Controls.Add(this.btnWeek);
            this.Controls.Add(this.btnDay);
            this.Controls.Add(this.pnlView);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "CalendarForm2";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Ημερολόγιο";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

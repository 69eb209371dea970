/*
 * Shows one month as a grid of day cells. The caption is the month name and the year, and page
 * moves change the month. Left and right step one day, and up and down step seven days, which is
 * one grid row. Each paint fetches the events for the whole month in one call and passes them to
 * the shared month painter.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvriRio
{
	class MonthCalendarView: CalendarView
	{

		public MonthCalendarView(CalendarDataProvider provider) : base(provider)
		{

		}

		public override string GetCaption()
		{
			// Indexed by Month, which runs from 1 to 12, so the name table is read with a 1-based
			// index.
			return greekMonthsOnomastiki[SelectedDay.Month] + " " + SelectedDay.Year;
		}

		public override void GoPreviousPage()
		{
			// AddMonths clamps the day number. From January 31 the previous page goes to the last
			// day of December, and the next page goes to the end of February.
			onNavigate(SelectedDay.AddMonths(-1), SelectedHour);
		}

		public override void GoNextPage()
		{
			onNavigate(SelectedDay.AddMonths(1), SelectedHour);
		}		

		protected override void goLeft()
		{			
			onNavigate(SelectedDay.AddDays(-1), SelectedHour);
		}

		protected override void goRight()
		{
			onNavigate(SelectedDay.AddDays(1), SelectedHour);
		}
		
		protected override void goUp()
		{
			// Seven days is one grid row, so up keeps the same weekday in the row above.
			onNavigate(SelectedDay.AddDays(-7), SelectedHour);
		}

		protected override void goDown()
		{
			onNavigate(SelectedDay.AddDays(7), SelectedHour);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			float x = 0;
			float y = 0;
			float width = Width - 1;
			float height = Height -1;

			DateTime firstDay = findStartOfMonth(SelectedDay);
			// This is one month after firstDay, minus one day. If firstDay is March 1, lastDay is
			// March 31.
			DateTime lastDay = firstDay.AddMonths(1).AddDays(-1);			
			CalendarEventList events = Provider.FetchEvents(firstDay, lastDay);
			clearCells();

			paintMonthPanel(SelectedDay, e.Graphics, x , y , width , height , false, events);
	
			e.Graphics.DrawRectangle(SystemPens.ControlDark, 0,0, Width-1, Height-1);
		}

		protected override void startEditing(DateTime date, int hour, char firstChar)
		{
			// Month cells are whole days, so the hour is ignored and a day-level editor is
			// started.
			startEditingDay(date, firstChar);
		}

	}
}

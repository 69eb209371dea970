/*
 * Shows seven days side by side, starting at findMonday(SelectedDay), with one hour-label strip on
 * the left. Page moves jump seven days. Left and right step a day, and up and down step an hour
 * from 8 to 20, wrapping onto the neighbouring day as in the day view. Each paint fetches events
 * for the seven days once and paints seven equal day panels, highlighting the selected one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvriRio
{
	class WeekCalendarView: CalendarView
	{
		public WeekCalendarView(CalendarDataProvider provider)
            : base(provider)
		{

		}
		public override string GetCaption()
		{
			DateTime firstDay = findMonday(SelectedDay);
			DateTime lastDay = firstDay.AddDays(6);
			// The caption covers the whole span, from the first day to six days later.
			return greekWeek(firstDay, lastDay);
		}

		public override void GoPreviousPage()
		{
			onNavigate(SelectedDay.AddDays(-7), SelectedHour);
		}

		public override void GoNextPage()
		{
			onNavigate(SelectedDay.AddDays(7), SelectedHour);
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

			// At hour 8, up goes to hour 20 of the day before. This can cross into the previous
			// week, which then becomes the week shown.
			if (SelectedHour > 8)
			{
				onNavigate(SelectedDay, SelectedHour - 1);
			}
			else
			{
				onNavigate(SelectedDay.AddDays(-1), 20);
			}
		}

		protected override void goDown()
		{

			// At hour 20, down goes to hour 8 of the next day, which can move to the next week.
			if (SelectedHour < 20)
			{
				onNavigate(SelectedDay, SelectedHour + 1);
			}
			else
			{
				onNavigate(SelectedDay.AddDays(1), 8);
			}
		}


		protected override void OnPaint(PaintEventArgs e)
		{
			float x = 0;
			float y = 0;
			float width = Width - 1;
			float height = Height -1;

			DateTime firstDay = findMonday(SelectedDay);
			DateTime lastDay = firstDay.AddDays(6);
			// One fetch covers all seven days, and each panel picks its own events from the shared
			// list.
			CalendarEventList events = Provider.FetchEvents(firstDay, lastDay);

			// The last argument is true here and false in the single-day view, so the strip is
			// painted in its seven-day form.
			paintDayHours(e.Graphics, x, y, sevenDaysHoursWidth, height, true);
			x += sevenDaysHoursWidth;			

			
			// The width left after the hour strip is split evenly. A width of 720 with a 76-pixel
			// strip gives 92 per day.
			float dayWidth = (width - sevenDaysHoursWidth) / 7;

			DateTime date = firstDay;
			clearCells();
			for (int i = 0; i < 7; i++)
			{
				// Whole DateTime equality picks the highlighted panel, so SelectedDay has to match
				// the stepped dates exactly.
				bool isSelectedDay = (date == SelectedDay);
				paintDayPanel(date, isSelectedDay, SelectedHour, e.Graphics, x + i* dayWidth, y, dayWidth, height , true, events);
				date = date.AddDays(1);
			}
			
			e.Graphics.DrawRectangle(SystemPens.ControlDark,0,0,Width-1, Height-1);
		}

		protected override void startEditing(DateTime date, int hour, char firstChar)
		{
			// Week cells are hour slots, so editing starts on the given date and hour.
			startEditingHour(date, hour, firstChar);
		}


	}
}

/*
 * Shows a single day as one column of hour cells from 8 to 20, with an hour-label strip on the
 * left. Page moves and left or right keys change the day. Up and down step one hour, and past the
 * first or last slot they wrap onto the neighbouring day. Each paint fetches that day's events
 * from the provider and hands them to the shared panel painter.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace EvriRio
{
	class DayCalendarView: CalendarView
	{
		public DayCalendarView(CalendarDataProvider provider) : base(provider)
		{

		}


		public override string GetCaption()
		{
			return greekDateFull(SelectedDay);
		}

		public override void GoPreviousPage()
		{
			onNavigate(SelectedDay.AddDays(-1), SelectedHour);
		}

		public override void GoNextPage()
		{
			onNavigate(SelectedDay.AddDays(1), SelectedHour);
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
			// At the first slot, 8, moving up jumps to the last slot, 20, of the previous day. For
			// example, the 5th at 8 becomes the 4th at 20.
			if (SelectedHour > 8)
			{
				onNavigate(SelectedDay, SelectedHour -1);
			}
			else
			{
				onNavigate(SelectedDay.AddDays(-1), 20);
			}
		}

		protected override void goDown()
		{
			// The mirror case of goUp: the 5th at 20 becomes the 6th at 8.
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

			// Events are fetched again on every paint, so a redraw always shows what is stored
			// now.
			CalendarEventList events = Provider.FetchEvents(SelectedDay);

			paintDayHours(e.Graphics, x, y, singleDayHoursWidth, height, false);
			// The hour labels take the left strip, and the day panel gets the rest of the width.
			x += singleDayHoursWidth;
			width -= singleDayHoursWidth;

			// Cells are cleared before the panel paints, so the panel rebuilds them for this
			// frame.
			clearCells();
			paintDayPanel(SelectedDay, true, selectedHour, e.Graphics,   x, y, width, height, false, events);			
	
			// The border is drawn last so it sits on top of the panels.
			e.Graphics.DrawRectangle(SystemPens.ControlDark,0,0,Width-1, Height-1);
		}

		protected override void startEditing(DateTime date, int hour, char firstChar)
		{
			// Typing in the day view edits the selected hour cell.
			startEditingHour(date, hour, firstChar);
		}

	}
}

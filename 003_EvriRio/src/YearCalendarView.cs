/*
 * Shows a whole year as twelve month panels in 3 rows of 4, captioned with the year. Page moves
 * change the year. Left and right step a day, and up and down step a week. Each paint fetches
 * every event from January 1 to December 31 in one call. It then paints the months in order using
 * the shared month painter in its compact form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvriRio
{
	class YearCalendarView: CalendarView
	{
		/// <summary>
		/// rows times cols must be 12 so that each month gets exactly one panel.
		/// </summary>
		int rows = 3;
		int cols = 4;

		public YearCalendarView(CalendarDataProvider provider) : base(provider)
		{

		}

		public override string GetCaption()
		{
			return SelectedDay.Year.ToString();			
		}

		public override void GoPreviousPage()
		{
			// AddYears turns February 29 into February 28 in a year that is not a leap year.
			onNavigate(SelectedDay.AddYears(-1), SelectedHour);
		}

		public override void GoNextPage()
		{
			onNavigate(SelectedDay.AddYears(1), SelectedHour);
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
			onNavigate(SelectedDay.AddDays(-7), SelectedHour);
		}

		protected override void goDown()
		{
			onNavigate(SelectedDay.AddDays(7), SelectedHour);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			float xsep = 12;
			float ysep = 12;
			float x = 0;
			float y = 0;
			float width = Width - 1;
			float height = Height -1;

			// The space between panels is taken out before splitting. A width of 1000 gives (999 −
			// 36) / 4 = 240.75 per month.
			float monthWidth = (width - 1 - xsep * (cols -1)) / cols;
			float monthHeight = (height - 1 - ysep * (rows - 1)) / rows;

			DateTime firstDay = new DateTime(SelectedDay.Year, 1, 1);
			DateTime lastDay =  new DateTime(SelectedDay.Year, 12, 31);

			CalendarEventList events = Provider.FetchEvents(firstDay, lastDay);
			clearCells();

			// Painting starts from the month given by findJanuary(findStartOfMonth(SelectedDay)),
			// and each panel moves one month further.
			DateTime month1Day = findJanuary(findStartOfMonth(SelectedDay));
			float yPos = y;
			for (int row = 0; row < rows; row++)
			{
				float xPos = x;
				for (int col = 0; col < cols; col++)
				{
					paintMonthPanel(month1Day, e.Graphics, xPos , yPos, monthWidth, monthHeight, true, events);
					// After four columns, x goes back to the left edge on the next row, and y
					// moves down one panel height plus its gap.
					xPos += monthWidth + xsep;
					month1Day = month1Day.AddMonths(1);
				}
				yPos += monthHeight + ysep;
			}
			
	
		}

		protected override void startEditing(DateTime date, int hour, char firstChar)
		{
			// Year cells are days, so editing is day-level and the hour is ignored.
			startEditingDay(date, firstChar);
		}

	}
}

/*
 * Holds one calendar note: its date, its hour slot and its text.
 */
using System;

namespace EvriRio
{
	class CalendarEvent
	{
		public DateTime DateTime;
		public int Hour;
		public string Content;

		public CalendarEvent(DateTime dt, int hour, string content)
		{
			DateTime = dt;
			Hour = hour;
			Content = content;
		}
	}
}

/*
 * Holds CalendarEvent objects in a typed CollectionBase. It adds linear searches that find an
 * event by date, or by date and hour. The views get one of these from CalendarDataProvider and
 * look up cell contents in it while painting.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace EvriRio
{
	class CalendarEventList: CollectionBase
	{
	
		public void Add(CalendarEvent evt)
		{
			List.Add(evt);
		}

		/// <summary>
		/// Copies references one by one, so both lists then share the same event objects.
		/// </summary>
		public void AddRange(CalendarEventList other)
		{
			foreach(CalendarEvent evt in other)
			{
				List.Add(evt);
			}
		}

	
		public CalendarEvent this[int index]
		{
			get { return (CalendarEvent)List[index]; }
		}

		public bool Contains(DateTime dt)
		{
			foreach (CalendarEvent evt in this)
			{
				// The test is full DateTime equality, so a time-of-day part in either value stops
				// a match.
				if (evt.DateTime == dt) return true;
			}
			return false;
		}

		public bool Contains(DateTime dt, int hour)
		{
			foreach(CalendarEvent evt in this)
			{
				if (evt.DateTime == dt && evt.Hour == hour) return true;
			}
			return false;
		}


		public string GetContent(DateTime dt, int hour)
		{
			foreach (CalendarEvent evt in this)
			{
				// Returns the first match only. If an earlier event has the same date and hour, a
				// later duplicate is never seen.
				if (evt.DateTime == dt && evt.Hour == hour) return evt.Content;
			}
			// Returns an empty string rather than null when nothing matches.
			return String.Empty;
		}
	}
}

/*
 * Reads and writes hourly calendar notes through the Calendar table of the given RootDatabase,
 * where each date is one CalendarRec that holds a note per hour. The read methods turn records
 * into CalendarEvent objects, and the calendar views use FetchEvents to get events for the day,
 * week, month or year they paint. SaveEvent and DeleteEvent load the record for the event's date
 * and change the note for one hour. SaveEvent inserts the record if it is new, and DeleteEvent
 * removes the record once it holds no notes.
 */
using System;
using System.Collections.Generic;

namespace EvriRio
{
	class CalendarDataProvider
	{
		private RootDatabase rootTables;

		public CalendarDataProvider(RootDatabase rootTables)
		{
			this.rootTables = rootTables;
		}

		/// <summary>
		/// True only when a record exists for the date and its note for this hour is non-empty.
		/// </summary>
		public bool HasEvent(DateTime date, int hour)
		{
			CalendarRec calendarRec = rootTables.Calendar.LoadRec(date);
			return calendarRec != null && calendarRec.NoteGet(hour).Length > 0;
		}

		public CalendarEvent FetchEvent(DateTime date, int hour)
		{
			CalendarRec calendarRec = rootTables.Calendar.LoadRec(date);
			// Returns null both when the date has no record and when the hour's note is empty, so
			// callers cannot tell these two cases apart.
			if (calendarRec == null || calendarRec.NoteGet(hour).Length == 0) return null;
			return new CalendarEvent(date, hour, calendarRec.NoteGet(hour));
		}
		
		public bool HasEvents(DateTime date)
		{
			// A single day is the range from that date to itself.
			return HasEvents(date, date);
		}

		public bool HasEvents(DateTime fromDate, DateTime toDate)
		{
			// Both bounds are inclusive and are written as text by the database driver, so
			// FetchEvents(d, d) selects exactly the records with key d.
			string condition = "DATE_KEY >= " + rootTables.Driver.FormatDate(fromDate) + " AND DATE_KEY <= " + rootTables.Driver.FormatDate(toDate);
			ModelList recs = rootTables.Calendar.LoadMany(condition);
			if (recs.Count == 0) return false;
			foreach (CalendarRec rec in recs)
			{
				// A stored record counts only if at least one of its hourly notes is filled.
				if (rec.HasAnyNotes()) return true;
			}
			return false;
		}

		public CalendarEventList FetchEvents(DateTime date)
		{
			return FetchEvents(date, date);
		}

		public CalendarEventList FetchEvents(DateTime fromDate, DateTime toDate)
		{
			string condition = "DATE_KEY >= " + rootTables.Driver.FormatDate(fromDate) + " AND DATE_KEY <= " + rootTables.Driver.FormatDate(toDate);
			ModelList recs = rootTables.Calendar.LoadMany(condition);
			CalendarEventList evts = new CalendarEventList();
			foreach (CalendarRec rec in recs)
			{
				// Events come out grouped by record in the order LoadMany returns them, and in
				// hour order within each record.
				evts.AddRange(eventsOfDay(rec));
			}
			return evts;
		}

		/// <summary>
		/// Scans hours 8 through 20 inclusive, which is 13 slots, and skips null or empty notes. A
		/// note stored for any other hour is never returned.
		/// </summary>
		protected CalendarEventList eventsOfDay(CalendarRec rec)
		{
			CalendarEventList evts = new CalendarEventList();
			for (int hour = 8; hour <= 20; hour++)
			{
				string message = rec.NoteGet(hour);
				if (message != null && message.Length > 0)
				{
					evts.Add(new CalendarEvent(rec.Date, hour, message));
				}
			}
			return evts;
		}

		public void SaveEvent(CalendarEvent evt)
		{
            // A new record has to be Inserted, but a loaded one has to be Updated, so the branch
            // taken here is remembered for after the note is set.
            bool isInsert = false;
			CalendarRec calendarRec = rootTables.Calendar.LoadRec(evt.DateTime);
			if (calendarRec == null)
			{
				calendarRec =  (CalendarRec)rootTables.Calendar.Create();
				calendarRec.Date = evt.DateTime;
                isInsert = true;
			}

			calendarRec.NoteSet(evt.Hour,evt.Content);
            if (isInsert)
            {
                calendarRec.Insert();
            }
            else
            {
                calendarRec.Update();
            }

		}

		public void DeleteEvent(CalendarEvent evt)
		{
			CalendarRec calendarRec = rootTables.Calendar.LoadRec(evt.DateTime);

			// Nothing is stored for that date, so there is nothing to remove.
			if (calendarRec == null) return;
			
			calendarRec.NoteSet(evt.Hour, evt.Content);
			// If the day still has other notes the record is kept, otherwise the whole row for
			// that date is deleted.
			if (calendarRec.HasAnyNotes()) calendarRec.Update();
			else calendarRec.Delete();
		}
	}
}

/*
 * Wraps one calendar row: a date key plus one note slot for each hour from 8 to 20, with helpers
 * that check for notes and pick them in hour order.
 */
using System;

namespace EvriRio
{
  public class CalendarRec : Record
  {
    public CalendarRec(Table table)
      : base(table)
    {
      // Sets every field to its empty value, so a new record has defined values before any load.
      this.Clear();
    }

    public DateTime Date
    {
      get { return dateField("DATE_KEY"); }
      set { setField("DATE_KEY", value); }
    }

    public string NoteGet(int hour)
    {
      if (hour >= 8 && hour <= 20)
      { return strField("H" + hour); }
      else
      { return string.Empty; }
    }

    public void NoteSet(int hour, string note)
    {
      if (hour >= 8 && hour <= 20)
      { setField("H" + hour, note); }
    }

    public bool HasAnyNotes()
    {
      for (int h = 8; h <= 20; h++)
      {
        if (NoteGet(h).Length > 0)
        {
          return true;
        }
      }
      return false;
    }

    public string GetPresentableNote(int count_one_based)
    {
      int count = 0;
      for (int h = 8; h <= 20; h++)
      {
        string note = NoteGet(h);
        if (note.Length > 0)
        {
          count++;
          // Only non-empty hours are counted, so with notes at 9 and 14, asking for 2 returns the
          // 14:00 note; 0, or a number past the last note, gives an empty string.
          if (count == count_one_based)
          { return note; }
        }
      }
      return string.Empty;
    }
  }

}

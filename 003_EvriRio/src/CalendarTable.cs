/*
 * Declares the calendar table's columns, key and lookup settings, and builds CalendarRec objects
 * for its rows.
 */
using System;

namespace EvriRio
{
  public class CalendarTable : Table
  {
    public CalendarTable(DatabaseWithTables database)
      : base(database)
    {
      name = "calendar";

      fields.Add("DATE_KEY","Ημ/νία",FieldType.Date,10,0);
      // Adds 13 string columns, H8 to H20, which are the names CalendarRec builds from the hour.
      for (int hour = 8; hour <= 20; hour++)
      {
        fields.Add(
          "H" + hour,
          "Σημ. " + hour + ":00",
          FieldType.String, 
          40,
          0);
      }
      indexes.Add("pk", new string[] { "DATE_KEY" },true);

      this.LookupColumns.Add(new QuarofenGridColumn("DATE_KEY", "Ημερομηνία", 10));
      this.lookupOrder = "DATE_KEY DESC";
    }

    public override object Create()
    {
      return new CalendarRec(this);
    }

    public CalendarRec LoadRec(DateTime key)
    {
      var pkey = new PrimaryKey("DATE_KEY", key);
      // The cast holds because Create returns CalendarRec; a date with no row gives null.
      return (CalendarRec)this.LoadRec(pkey);
    }

  }
}

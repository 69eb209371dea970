/*
 * Maps the "syscom" table of document comments, keyed by a five-character NCODE, to CommentRec,
 * whose three properties read and write its columns. The table also declares its caption field and
 * lookup columns.
 */
using System;
using EvriRio;

namespace Em
{
    public class CommentRec : Record
    {
        public CommentRec(Table table) : base(table)
        {
            this.Clear();
        }
		
		public string NCode
        {
            get { return this.strField("NCODE"); }
            set { this.setField("NCODE", value); }
        }

        public string NTitle
        {
            get { return this.strField("NTITLE"); }
            set { this.setField("NTITLE", value); }
        }

        public string Notes
        {
            get { return this.strField("NOTES"); }
            set { this.setField("NOTES", value); }
        }
    }

    public class CommentTable : Table
    {
        public CommentTable(DatabaseWithTables database) : base(database)
        {
            this.name = "syscom";
            this.caption = "Σχόλια παραστατικών";

            fields.Add("NCODE",  "Κωδικός", FieldType.String,  5, 0);
            fields.Add("NTITLE", "Τίτλος",  FieldType.String, 30, 0);
            // NOTES is limited to 272 characters here, unlike the 65536-character notes field of
            // the "axiogr" table.
            fields.Add("NOTES",  "Σχόλιο",  FieldType.String,272, 0);

            // NCODE is the unique key, so each comment code maps to at most one row.
            indexes.Add("pk", new string[] { "NCODE" }, true);
            this.captionFieldNames = new string[] { "NTITLE" };

            lookupColumns.Add(new QuarofenGridColumn("NCODE", "ΚΩΔΙΚΟΣ", 5, -1, System.Windows.Forms.HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("NTITLE", "ΤΙΤΛΟΣ", 30, -1, System.Windows.Forms.HorizontalAlignment.Left, null));
        }

        public override object Create()
        {
            return new CommentRec(this);
        }
    }
}

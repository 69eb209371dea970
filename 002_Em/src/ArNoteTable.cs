/*
 * Defines the arnote table with a unique key over FILEFLAG, INVCODE, SEIRA and INVNO, and creates
 * ArNoteRec records for it. LoadRec fetches the single row for a full key.
 */
using EvriRio;

namespace Em
{
	public class ArNoteTable : Table
	{
		public ArNoteTable(DatabaseWithTables database) : base(database)
		{
			name = "arnote";
			caption = "Σχόλια παραστατικών";

			// fields
			fields.Add("FILEFLAG",     "Αρχείο",        FieldType.Numeric, 1,   0);
			fields.Add("INVCODE",      "Παρ/κό",        FieldType.String,  4,   0);
			fields.Add("SEIRA",        "Σειρά",         FieldType.Numeric,  2,   0);
			fields.Add("INVNO",        "Αριθμός",       FieldType.Numeric,  8,   0);
			fields.Add("NOTES",        "Σχόλιο",        FieldType.String, 272,   0);

			// The four columns together form the unique key, so at most one note row exists for
			// each combination.
			indexes.Add("pk",new string[]{"FILEFLAG","INVCODE","SEIRA","INVNO"},true);

			lookupColumns.Add(new QuarofenGridColumn("FILEFLAG","Αρχ",                2,-1));
			lookupColumns.Add(new QuarofenGridColumn("INVCODE","Παρ/κό",              4,-1));
			lookupColumns.Add(new QuarofenGridColumn("SEIRA","Σειρά",                 2, 0,System.Windows.Forms.HorizontalAlignment.Right));
			lookupColumns.Add(new QuarofenGridColumn("INVNO","Α/Α",                   8, 0,System.Windows.Forms.HorizontalAlignment.Right));
		}

		public override object Create()
		{
			return new ArNoteRec(this);
		}

		/// <summary>
		/// Every key part must be given. The cast relies on Create returning ArNoteRec for this
		/// table.
		/// </summary>
		public ArNoteRec LoadRec(int fileflag, string invCode, int seira, int invNo)
		{
			PrimaryKey key = new PrimaryKey();
			key["FILEFLAG"] = fileflag;
			key["INVCODE"] = invCode;
			key["SEIRA"] = seira;
			key["INVNO"] = invNo;

			return (ArNoteRec)base.LoadRec(key);
		}
	}
}

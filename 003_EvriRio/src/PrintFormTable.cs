/*
 * Declares the printForms table schema, its unique key on PREFIX plus CODE, and its lookup
 * columns, and gives typed load and existence checks by that pair. Create returns a PrintFormRec,
 * which is what makes the cast in LoadRec valid.
 */
using System;
using System.Windows.Forms;

namespace EvriRio
{
	public class PrintFormTable : Table
	{
		public PrintFormTable(DatabaseWithTables database) : base(database)
		{
			name = "printForms";
			caption = "Φόρμες εκτύπωσης";
			
			// Abstract
			fields.Add("PREFIX", "Πρόθεμα", FieldType.String, 3, 0);
			fields.Add("CODE", "Κωδικός", FieldType.String, 4, 0);
			fields.Add("TITLE", "Τίτλος", FieldType.String, 100, 0);
			fields.Add("ISDOS", "DOS Φόρμα (0/1)", FieldType.Numeric, 1, 0);
			// CONTENT is a blob with length 1048576, read back as a string through
			// PrintFormRec.Content.
			fields.Add("CONTENT", "Περιεχόμενο", FieldType.Blob, 1048576, 0);
			
			indexes.Add("pk", new string[] { "PREFIX", "CODE" }, true);
			
			captionFieldNames = new string[] { "TITLE" };
			lookupColumns.Add(new QuarofenGridColumn("CODE", "Κωδικός", 4, -1, HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("TITLE", "Τίτλος", 30, -1, HorizontalAlignment.Left, null));
			lookupOrder = "TITLE";
		}
		
		public override object Create()
		{
			return new PrintFormRec(this);
		}
		
		public PrintFormRec LoadRec(string prefix, string code)
		{
			// Both key parts must be set, matching the pk index.
			PrimaryKey pk = new PrimaryKey();
			pk["PREFIX"] = prefix;
			pk["CODE"] = code;
			return (PrintFormRec) this.LoadRec(pk);
		}

        public bool RecExists(string prefix, string code)
        {
            PrimaryKey pk = new PrimaryKey();
            pk["PREFIX"] = prefix;
            pk["CODE"] = code;
            return this.RecExists(pk);
        }
    }
}

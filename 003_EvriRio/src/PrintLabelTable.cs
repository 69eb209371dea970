/*
 * Declares the printLabels table with the same key and lookup layout as the print-form table but
 * no DOS flag, and loads records by prefix and code. Create returns a PrintLabelRec, so the cast
 * in LoadRec holds for records this table builds.
 */
using System;
using System.Windows.Forms;

namespace EvriRio
{
	public class PrintLabelTable : Table
	{
        public PrintLabelTable(DatabaseWithTables database) : base(database)
		{
			name = "printLabels";
			caption = "Ετικέττες";
			
			// Abstract
			fields.Add("PREFIX", "Πρόθεμα", FieldType.String, 3, 0);
			fields.Add("CODE", "Κωδικός", FieldType.String, 4, 0);
			fields.Add("TITLE", "Τίτλος", FieldType.String, 100, 0);
			fields.Add("CONTENT", "Περιεχόμενο", FieldType.Blob, 1048576, 0);
			
			// The key is unique over PREFIX and CODE together.
			indexes.Add("pk", new string[] { "PREFIX", "CODE" }, true);
			
			captionFieldNames = new string[] { "TITLE" };
			lookupColumns.Add(new QuarofenGridColumn("CODE", "Κωδικός", 4, -1, HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("TITLE", "Τίτλος", 30, -1, HorizontalAlignment.Left, null));
			lookupOrder = "TITLE";
		}
		
		public override object Create()
		{
			return new PrintLabelRec(this);
		}
		
		public PrintLabelRec LoadRec(string prefix, string code)
		{
			PrimaryKey pk = new PrimaryKey();
			pk["PREFIX"] = prefix;
			pk["CODE"] = code;
			return (PrintLabelRec) this.LoadRec(pk);
		}
    
    }
}

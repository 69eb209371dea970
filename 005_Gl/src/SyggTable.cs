/*
 * Defines the glsygg table: document type and number, account code and description, date and a
 * two-decimal net value. Rows are unique per document type and number and indexed by date. The
 * lookup grid lists them newest date first, and Create supplies SyggRec so loaded rows come back
 * as that typed record.
 */
using System.Windows.Forms;
using EvriRio;

namespace Gl {
	public class SyggTable : Table {
		
		public SyggTable(DatabaseWithTables database) 
			: base(database) {

			name = "glsygg";
			caption = "Συγκεντρωτικές";
			
			fields.Add("INVCODE", "Τύπος παραστατικού", FieldType.String, 4);
			fields.Add("INVNO", "Αριθμός παραστατικού", FieldType.String, 30);
			fields.Add("ACNTCODE", "Λογαριασμός", FieldType.String, 15);
			fields.Add("ACNTDESC", "Περιγραφή λογαριασμού", FieldType.String, 100);
			fields.Add("INVDATE", "Ημερομηνία", FieldType.Date, 10);	
			fields.Add("VALUE", "Καθαρή αξία", FieldType.Numeric, 15, 2);
			
			// A second row with the same document type and number is rejected by this unique key,
			// so each document maps to one account and one amount.
			indexes.Add("pk", new string[] { "INVCODE", "INVNO" }, true);
			indexes.Add("k1", new string[] { "INVDATE" }, false);
			
			captionFieldNames = new string[] { "INVCODE", "INVNO" };
			
			lookupColumns.Add(new QuarofenGridColumn("INVCODE", "Τύπος", 2));
			lookupColumns.Add(new QuarofenGridColumn("INVNO", "Αριθμός", 12));
			lookupColumns.Add(new QuarofenGridColumn("INVDATE", "Ημ/νία", 10));
			lookupColumns.Add(new QuarofenGridColumn("ACNTCODE", "Λογ/σμός", 15));
			lookupColumns.Add(new QuarofenGridColumn("ACNTDESC", "Περιγραφή", 35));
			lookupColumns.Add(new QuarofenGridColumn("VALUE", "Αξία", 15, 2, HorizontalAlignment.Right));

			lookupOrder = "INVDATE DESC";
		}
		
		public override object Create() {
			return new SyggRec(this);
		}
	}
}

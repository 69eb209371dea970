/*
 * Describes the retail_sales table, the receipt header of a retail sale, keyed by register and
 * receipt number. A row holds the batch number, cashier, date and time, eight numbered gross, net
 * and tax slots, the payable amount, cash received, the cash and card split, and who created and
 * last updated it. The constructor fills the inherited relation, foreign-reference, field, index
 * and lookup lists. Create, LoadRec and RecExists work on RetailSaleRec.
 */
using System.Windows.Forms;
using EvriRio;

namespace Em
{
	// Table definition: retailSales, Πωλήσεις Λιανικής

	public class RetailSalesTable : Table
	{
		public RetailSalesTable(DatabaseWithTables database)
			: base(database)
		{
			name = "retail_sales";
			caption = "Πωλήσεις Λιανικής";
			// Mirrors the header link in retail_sale_lines: both sides join on REGNO and INVNO, so
			// the two link lists must stay in step if the key changes.
			Relation relation = new Relation("retail_sale_lines", "Lines", "Γραμμές", "");
			relation.Links.Add("REGNO");
			relation.Links.Add("INVNO");
			relations.Add(relation);
			relations.Add(new Relation("retail_registers", "register", "Ταμειακή", "", "REGNO"));
			// Points REGNO at RetailRegisterRec, whose table in turn registers a reference back to
			// RetailSaleRec on the same column.
			foreignReferences.Add(new ForeignReference(this, typeof(RetailRegisterRec), "REGNO", false, false));

			fields.Add("REGNO", "Αρ. ταμειακής", FieldType.String, 20, 0);
			fields.Add("INVNO", "Αρ. απόδειξης", FieldType.Numeric, 12, 0);
			fields.Add("BATCHNO", "Αρ. πακέτου", FieldType.Numeric, 10, 0);
			fields.Add("CASHIER", "Ταμίας", FieldType.String, 8, 0);
			// INVDTE is a Date field here, while retail_batches stores its INVDTE as a String, so
			// code moving dates between the two has to convert them.
			fields.Add("INVDTE", "Ημ/νία", FieldType.Date, 10, 0);
			fields.Add("INVTIME", "Ωρα", FieldType.String, 8, 0);
			fields.Add("MIXED1", "Σύνολο 1", FieldType.Numeric, 15, 2);
			fields.Add("MIXED2", "Σύνολο 2", FieldType.Numeric, 15, 2);
			fields.Add("MIXED3", "Σύνολο 3", FieldType.Numeric, 15, 2);
			fields.Add("MIXED4", "Σύνολο 4", FieldType.Numeric, 15, 2);
			fields.Add("MIXED5", "Σύνολο 5", FieldType.Numeric, 15, 2);
			fields.Add("MIXED6", "Σύνολο 6", FieldType.Numeric, 15, 2);
			fields.Add("MIXED7", "Σύνολο 7", FieldType.Numeric, 15, 2);
			fields.Add("MIXED8", "Σύνολο 8", FieldType.Numeric, 15, 2);
			fields.Add("SUB1", "Κ.Αξία 1", FieldType.Numeric, 15, 2);
			fields.Add("SUB2", "Κ.Αξία 2", FieldType.Numeric, 15, 2);
			fields.Add("SUB3", "Κ.Αξία 3", FieldType.Numeric, 15, 2);
			fields.Add("SUB4", "Κ.Αξία 4", FieldType.Numeric, 15, 2);
			fields.Add("SUB5", "Κ.Αξία 5", FieldType.Numeric, 15, 2);
			fields.Add("SUB6", "Κ.Αξία 6", FieldType.Numeric, 15, 2);
			fields.Add("SUB7", "Κ.Αξία 7", FieldType.Numeric, 15, 2);
			fields.Add("SUB8", "Κ.Αξία 8", FieldType.Numeric, 15, 2);
			fields.Add("TAX1", "ΦΠΑ 1", FieldType.Numeric, 15, 2);
			fields.Add("TAX2", "ΦΠΑ 2", FieldType.Numeric, 15, 2);
			fields.Add("TAX3", "ΦΠΑ 3", FieldType.Numeric, 15, 2);
			fields.Add("TAX4", "ΦΠΑ 4", FieldType.Numeric, 15, 2);
			fields.Add("TAX5", "ΦΠΑ 5", FieldType.Numeric, 15, 2);
			fields.Add("TAX6", "ΦΠΑ 6", FieldType.Numeric, 15, 2);
			fields.Add("TAX7", "ΦΠΑ 7", FieldType.Numeric, 15, 2);
			fields.Add("TAX8", "ΦΠΑ 8", FieldType.Numeric, 15, 2);
			// INVAMT, CASH_RECEIVED, PAID_CASH and PAID_CARD are independent fields, and nothing
			// in this definition ties their values together.
			fields.Add("INVAMT", "Πληρωτέο", FieldType.Numeric, 15, 2);
			fields.Add("CASH_RECEIVED", "Μετρητά που δόθηκαν", FieldType.Numeric, 15, 2);
			fields.Add("PAID_CASH", "Μετρητά", FieldType.Numeric, 15, 2);
			fields.Add("PAID_CARD", "Κάρτα", FieldType.Numeric, 15, 2);
			fields.Add("CREATED_BY", "Χρήστης δημιουργίας", FieldType.String, 30, 0);
			fields.Add("CREATED_AT", "Ημ/νία δημιουργίας", FieldType.Date, 10, 0);
			fields.Add("UPDATED_BY", "Χρήστης ενημέρωσης", FieldType.String, 30, 0);
			fields.Add("UPDATED_AT", "Ημ/νία ενημέρωσης", FieldType.Date, 10, 0);
			// Besides the pk index, k1 indexes BATCHNO and k2 indexes INVDTE then INVTIME, the
			// same columns lookupOrder sorts on.
			indexes.Add("pk", new string[] { "REGNO", "INVNO" }, true);
			indexes.Add("k1", "BATCHNO", false);
			indexes.Add("k2", new string[] { "INVDTE", "INVTIME" }, false);
			captionFieldNames = new string[] { "REGNO", "INVNO" };
			lookupColumns.Add(new QuarofenGridColumn("REGNO", "Αρ. Μηχ.", 10, -1, HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("INVAMT", "Ποσό", 12, 2, HorizontalAlignment.Right, null));
			lookupColumns.Add(new QuarofenGridColumn("INVDTE", "Ημ/νία", 10, -1, HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("CUSTNO", "Πελάτης", 10, -1, HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("COMPANY", "Επωνυμία", 35, -1, HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("INVNO", "Α/Α", 8, 0, HorizontalAlignment.Right, null));
			// Shows the newest receipts first; two receipts on the same date are ordered by
			// INVTIME descending, so "18:05" comes before "09:30".
			lookupOrder = "INVDTE DESC, INVTIME DESC";
		}


		#region Methods


		public override object Create()
		{
			return new RetailSaleRec(this);
		}


		public RetailSaleRec LoadRec(string regno, int invno)
		{
			PrimaryKey key = new PrimaryKey();
			key["REGNO"] = regno;
			key["INVNO"] = invno;
			// The cast throws InvalidCastException if the base lookup returns another record type;
			// null passes through.
			return (RetailSaleRec)LoadRec(key);
		}



		public bool RecExists(string regno, int invno)
		{
			PrimaryKey key = new PrimaryKey();
			key["REGNO"] = regno;
			key["INVNO"] = invno;
			return RecExists(key);
		}


		#endregion
	}
}

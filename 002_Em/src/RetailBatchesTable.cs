/*
 * Describes the retail_batches table, one row per register and Z number with a date, a time, a
 * receipt count and eight numbered groups of gross total, percentage, net value and tax. The
 * constructor fills the inherited definition lists in order: relation, fields, the pk index,
 * caption fields and lookup settings. Create supplies RetailBatchRec instances. The LoadRec and
 * RecExists overloads wrap a register string and a Z number into a PrimaryKey matching the pk
 * index.
 */
using System.Windows.Forms;
using EvriRio;

namespace Em
{
	// Table definition: retailBatches, Ζ Εικονικών μηχανών λιανικής

	public class RetailBatchesTable : Table
	{
		public RetailBatchesTable(DatabaseWithTables database)
			: base(database)
		{
			name = "retail_batches";
			caption = "Ζ Εικονικών μηχανών λιανικής";
			// Links each batch to its retail_registers row through REGNO, exposed under the name
			// register.
			relations.Add(new Relation("retail_registers", "register", "Ταμειακή", "", "REGNO"));

			fields.Add("REGNO", "Αρ. ταμειακής", FieldType.String, 20, 0);
			fields.Add("BATCHNO", "Αριθμός Ζ", FieldType.Numeric, 8, 0);
			// INVDTE and INVTIME are plain String fields here, whereas retail_sales declares its
			// INVDTE as FieldType.Date.
			fields.Add("INVDTE", "Ημ/νία", FieldType.String, 10, 0);
			fields.Add("INVTIME", "Ωρα", FieldType.String, 10, 0);
			fields.Add("TXN_COUNT", "Πλήθος αποδείξεων", FieldType.Numeric, 8, 0);
			// MIXED, PERCENT, SUB and TAX each come in slots numbered 1 to 8 in matching order;
			// retail_sales repeats the MIXED, SUB and TAX slots with the same numbering.
			fields.Add("MIXED1", "Σύνολο 1", FieldType.Numeric, 15, 2);
			fields.Add("MIXED2", "Σύνολο 2", FieldType.Numeric, 15, 2);
			fields.Add("MIXED3", "Σύνολο 3", FieldType.Numeric, 15, 2);
			fields.Add("MIXED4", "Σύνολο 4", FieldType.Numeric, 15, 2);
			fields.Add("MIXED5", "Σύνολο 5", FieldType.Numeric, 15, 2);
			fields.Add("MIXED6", "Σύνολο 6", FieldType.Numeric, 15, 2);
			fields.Add("MIXED7", "Σύνολο 7", FieldType.Numeric, 15, 2);
			fields.Add("MIXED8", "Σύνολο 8", FieldType.Numeric, 15, 2);
			fields.Add("PERCENT1", "Ποσοστό 1", FieldType.Numeric, 5, 2);
			fields.Add("PERCENT2", "Ποσοστό 2", FieldType.Numeric, 5, 2);
			fields.Add("PERCENT3", "Ποσοστό 3", FieldType.Numeric, 5, 2);
			fields.Add("PERCENT4", "Ποσοστό 4", FieldType.Numeric, 5, 2);
			fields.Add("PERCENT5", "Ποσοστό 5", FieldType.Numeric, 5, 2);
			fields.Add("PERCENT6", "Ποσοστό 6", FieldType.Numeric, 5, 2);
			fields.Add("PERCENT7", "Ποσοστό 7", FieldType.Numeric, 5, 2);
			fields.Add("PERCENT8", "Ποσοστό 8", FieldType.Numeric, 5, 2);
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
			indexes.Add("pk", new string[] { "REGNO", "BATCHNO" }, true);
			// The caption of a batch is built from REGNO and BATCHNO, the same two columns as its
			// key.
			captionFieldNames = new string[] { "REGNO", "BATCHNO" };
			lookupColumns.Add(new QuarofenGridColumn("REGNO", "Ταμειακή", 10, -1, HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("BATCHNO", "Αριθμός Ζ", 10, 0, HorizontalAlignment.Right, null));
			// Lists a register's batches newest first: for batches 1, 2 and 3 of one register the
			// lookup shows 3, 2, 1, then moves on to the next REGNO.
			lookupOrder = "REGNO, BATCHNO DESC";
		}


		#region Methods


		public override object Create()
		{
			return new RetailBatchRec(this);
		}


		public RetailBatchRec LoadRec(string regno, int batchno)
		{
			PrimaryKey key = new PrimaryKey();
			key["REGNO"] = regno;
			key["BATCHNO"] = batchno;
			return (RetailBatchRec)LoadRec(key);
		}



		public bool RecExists(string regno, int batchno)
		{
			PrimaryKey key = new PrimaryKey();
			key["REGNO"] = regno;
			key["BATCHNO"] = batchno;
			return RecExists(key);
		}


		#endregion
	}
}

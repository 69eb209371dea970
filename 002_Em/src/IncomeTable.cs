/*
 * Defines the receipts table arcasr: its columns, keys, lookup grid and its links to the
 * transaction type, the customer and the security lines. Create builds IncomeRec instances, which
 * rely on the relation names declared here, such as "invcode". After a structure migration that
 * crosses version 46, every existing row is loaded and rewritten through its KB_NEUTRAL_SEARCH
 * field.
 */
using System.Windows.Forms;
using EvriRio;
using Em.Strategies;

namespace Em
{
	// ==================================================================================================
	// Table: arcasr
	// ==================================================================================================
	public class IncomeTable : Table
	{
		public IncomeTable(DatabaseWithTables database) : base(database)
		{
			// Attributes
			name = "arcasr";
			caption = "Εισπράξεις";

			// Relations
			relations.Add(new Relation("artabl", "invcode", "Παραστατικό", "PIN_CODE='EIS'", "CASHCODE", "PA_CODE"));
			relations.Add(new Relation("arcust", "cust", "Πελάτης", "", "CUSTNO"));
			
			// The security line table is filtered by MASTER_TABLE to this table's rows, and the
			// three links below tie each line to the receipt's full primary key of code, series
			// and number.
			Relation axlineMasterTable = new Relation("axline", "axs", "Αξιόγραφα", "MASTER_TABLE = 'arcasr'");
			axlineMasterTable.Links.Add("CASHCODE", "INVCODE");
			axlineMasterTable.Links.Add("SEIRA", "SEIRA");
			axlineMasterTable.Links.Add("NUMBER", "INVNO");
			relations.Add(axlineMasterTable);

			// Foreign references
			foreignReferences.Add(new ForeignReference(this, typeof(CustomerRec), "CUSTNO", false, false,"PRNFLAG <> 0"));
			foreignReferences.Add(new ForeignReference(this, typeof(CustomerRec), "CUSTNO", false, true,"PRNFLAG = 0"));
			foreignReferences.Add(new ForeignReference(this, typeof(AccountRec), "ACNTNO",	false, false, "PRNFLAG <> 0"));
			foreignReferences.Add(new ForeignReference(this, typeof(AccountRec), "ACNTNO",	false, true, "PRNFLAG = 0"));
			foreignReferences.Add(new ForeignReference(this, typeof(Em.Artabl.Records.IncomeTypeArtablRec), "CASHCODE",	false, false, null));
			// Fields
			fields.Add("CASHCODE", "Παρ/κό", FieldType.String, 4);
			fields.Add("CASHDESC", "Περιγραφή", FieldType.String, 100);
			fields.Add("SEIRA", "Σειρά", FieldType.Numeric, 2);
			fields.Add("NUMBER", "Αριθμός", FieldType.Numeric, 8);
			fields.Add("CASHDATE", "Ημ/νία", FieldType.Date, 10);
			fields.Add("CASHTIME", "Ωρα", FieldType.String, 5);
			
			fields.Add("CUSTNO", "Πελάτης", FieldType.String, 20);
			fields.Add("COMPANY", "Επωνυμία", FieldType.String, 100);
			
			fields.Add("KB_NEUTRAL_SEARCH", "Keyboard neutral δεδομένα αναζήτησης", FieldType.String, 250);
			
			fields.Add("ACNTNO", "Λογαριασμός", FieldType.String, 10);
			fields.Add("REFERENCE", "Αιτιολογία", FieldType.String, 100);
			
			fields.Add("ENDDATE", "Λήξη", FieldType.Date, 10);
			
			// Amount columns hold 15 digits with 2 decimals; IncomeRec posts TOTAL_AMOUNT to the
			// customer and CASH_AMOUNT to the account.
			fields.Add("CASH_AMOUNT", "Μετρητά", FieldType.Numeric, 15, 2);
			fields.Add("AXIOGR_AMOUNT", "Αξιόγραφα", FieldType.Numeric, 15, 2);
			fields.Add("TOTAL_AMOUNT", "Ποσό", FieldType.Numeric, 15, 2);
			
			fields.Add("LOGFLAG", "Γεφυρώθηκε", FieldType.Numeric, 1);
			fields.Add("PRNFLAG", "Εκτυπώθηκε", FieldType.Numeric, 1);
			fields.Add("REFERENCE2", "Αιτιολογία 2", FieldType.String, 100);
			
			fields.Add("LOGACNT", "Λογ/σμός", FieldType.String, 15);
			
			fields.Add("NOTES", "Σχόλια", FieldType.String, 65536);
			
			fields.Add("CREATED_BY", "Χρήστης δημιουργίας", FieldType.String, 30);
			fields.Add("CREATED_AT", "Ημ/νία δημιουργίας", FieldType.Date, 10);
			fields.Add("UPDATED_BY", "Χρήστης ενημέρωσης", FieldType.String, 30);
			fields.Add("UPDATED_AT", "Ημ/νία ενημέρωσης", FieldType.Date, 10);

			Em.Strategies.CustomFieldsStrategy.AddCustomFieldsToTable(this, 4, 2, 2);
			
			// Indexes
			indexes.Add("pk", new string[] { "CASHCODE", "SEIRA", "NUMBER" }, true );
			indexes.Add("k1", "CASHDATE", false);
			indexes.Add("k2", "CUSTNO", false);

			// Identification fields
			captionFieldNames = new string[] { "CASHCODE", "SEIRA", "NUMBER" };

			// Lookup columns
			lookupColumns.Add(new QuarofenGridColumn("CASHCODE", "Παρ", 4, -1, HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("CASHDATE", "Ημ/νία", 10, -1, HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("CUSTNO", "Πελάτης", 10, -1, HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("COMPANY", "Επωνυμία", 35, -1, HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("SEIRA", "Σ", 2, -1, HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("NUMBER", "Α/Α", 8, -1, HorizontalAlignment.Right, null));
			lookupColumns.Add(new QuarofenGridColumn("TOTAL_AMOUNT", "Ποσό", 12, 2, HorizontalAlignment.Right, null));

			// Lookup order
			lookupOrder = "CASHDATE DESC";
		}
		
		public override object Create()
		{
			return new IncomeRec(this);
		}

		protected override void onAfterStructureMigration(int existingVersion, int targetVersion)
		{
			base.onAfterStructureMigration(existingVersion, targetVersion);
			
			// Runs only when this migration goes from below 46 to 46 or above, so the rewrite
			// happens on that upgrade and not on later migrations.
			if (existingVersion < 46 && targetVersion >= 46)
				this.migrateKbNeutralSearch();
		}
		
		private void migrateKbNeutralSearch()
		{
			// Loads all primary keys first, then loads each full record by its key and rewrites
			// its KB_NEUTRAL_SEARCH field.
			var pks = this.LoadIdentities();
			
			foreach (PrimaryKey pk in pks)
			{
				var @record = this.LoadRec(pk);
				@record.Update("KB_NEUTRAL_SEARCH");
			}
		}
	}
}

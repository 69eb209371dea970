/*
 * Defines the schema of the "axiogr" table: relations to its line, partial-payment, customer and
 * vendor tables, foreign references on CUSTNO and VENDNO, the column list, indexes and lookup-grid
 * columns. Create and LoadRec return AxiogrRec instances bound to this table. AxiogrRec's
 * properties and its Update column list use the field names declared here.
 */
using System;
using EvriRio;
using System.Windows.Forms;

namespace Em
{
    public class AxiogrTable : Table
    {
        public AxiogrTable(DatabaseWithTables database) : base(database)
        {
            this.name = "axiogr";
            this.caption = "Αξιόγραφα";

            // Each relation joins on the named column: AX_ID for lines and partial payments,
            // CUSTNO for the customer and VENDNO for the vendor.
            relations.Add(new Relation("axline", "txns", "Κινήσεις", "", "AX_ID"));
            relations.Add(new Relation("axpays", "pays", "Μερικές πληρωμές", "", "AX_ID"));
            relations.Add(new Relation("arcust", "cust", "Πελάτης", "", "CUSTNO"));
            relations.Add(new Relation("apvend", "vend", "Προμηθευτής", "", "VENDNO"));

            foreignReferences.Add(new ForeignReference(this, typeof(CustomerRec), "CUSTNO", false, true, null));
            foreignReferences.Add(new ForeignReference(this, typeof(VendorRec), "VENDNO", false, true, null));

            // AX_ID has no default here; AxiogrRec.onBeforeInsert fills it from the current
            // maximum.
            this.fields.Add("AX_ID",     "ID",     FieldType.Numeric,   12, 0);
            this.fields.Add("TYPE_CODE", "Κωδ. Τύπου", FieldType.String, 4, 0);
            this.fields.Add("TYPE_DESCR","Τύπος",     FieldType.String, 100, 0);
            this.fields.Add("BANK_CODE", "Κωδ. Τράπεζας", FieldType.String, 4, 0);
            this.fields.Add("BANK_DESCR","Τράπεζα",     FieldType.String, 100, 0);
            this.fields.Add("NUMBER",  "Αριθμός",   FieldType.String,  100, 0);
            this.fields.Add("AMOUNT",  "Ποσό",      FieldType.Numeric,  15, 2);
            this.fields.Add("PAID_SO_FAR", "Μερική κάλυψη", FieldType.Numeric, 15, 2);
            this.fields.Add("EXPIRATION", "Λήξη",   FieldType.Date,  10, 0);
			this.fields.Add("PAYABLE",  "Πληρωτέο",  FieldType.String,   1, 0);
			this.fields.Add("DATE_ISSUED", "Ημ/νία έκδοσης", FieldType.Date, 10, 0);
			this.fields.Add("ISSUER_NAME", "Εκδότης", FieldType.String, 100, 0);
			this.fields.Add("ISSUER_AFM", "ΑΦΜ Εκδότη", FieldType.String, 100, 0);
			this.fields.Add("ISSUER_PHONE", "Τηλ. εκδότη", FieldType.String, 100, 0);
			this.fields.Add("ISSUER_BRANCH", "Κατάστημα έκδοσης", FieldType.String, 100, 0);
			this.fields.Add("ISSUER_ACCOUNT", "Αριθμός λογαριασμού", FieldType.String, 100, 0);
			this.fields.Add("CUSTNO",  "Πάροχος",  FieldType.String,  20, 0);
			this.fields.Add("CUST_COMPANY", "Επωνυμία", FieldType.String, 100, 0);
			this.fields.Add("VENDNO",  "Λήπτης",  FieldType.String,  20, 0);
			this.fields.Add("VEND_COMPANY", "Επωνυμία", FieldType.String, 100, 0);
			this.fields.Add("STATUS",  "Κατάσταση", FieldType.String,   4, 0);
			this.fields.Add("STATUS_DESCR","Κατάσταση",FieldType.String,100, 0);
			// PENDING is a one-digit numeric holding the 1 or 0 written by
			// AxiogrRec.UpdateYourStatus.
			this.fields.Add("PENDING", "Εκκρεμεί",  FieldType.Numeric,  1, 0);
            this.fields.Add("NOTES",   "Σχόλια",    FieldType.String, 65536, 0);
            
			// Custom fields are appended after all fixed columns, so they come after NOTES in the
			// field list.
			Strategies.CustomFieldsStrategy.AddCustomFieldsToTable(this, 4, 2, 2);

            // The unique primary key on AX_ID is what LoadRec(int) looks up.
            this.indexes.Add("pk", new string[] { "AX_ID" }, true);
            this.indexes.Add("k1",  "EXPIRATION",    false);
            this.indexes.Add("k2",  "BANK_CODE",    false);
            this.indexes.Add("k3",  "EXPIRATION",    false);

            // NUMBER is the caption field for a record.
            this.captionFieldNames = new string[] { "NUMBER" };

            this.lookupColumns.Add(new QuarofenGridColumn("AX_ID", "Α/Α", 8, 0, HorizontalAlignment.Right, null));
            this.lookupColumns.Add(new QuarofenGridColumn("BANK_DESCR", "Τράπεζα", 15, -1, HorizontalAlignment.Left, null));
            this.lookupColumns.Add(new QuarofenGridColumn("NUMBER", "Αριθμός", 14, -1, HorizontalAlignment.Left, null));
            this.lookupColumns.Add(new QuarofenGridColumn("CUST_COMPANY", "Επωνυμία πελάτη", 25, -1, HorizontalAlignment.Left, null));
            this.lookupColumns.Add(new QuarofenGridColumn("AMOUNT", "Ποσό", 12, 2, HorizontalAlignment.Right, null));
            this.lookupColumns.Add(new QuarofenGridColumn("EXPIRATION", "Λήξη", 8, -1, HorizontalAlignment.Left, null));

            // Lookups list the latest expiration first.
            this.lookupOrder = "EXPIRATION DESC";
        }

        public override object Create()
        {
            return new AxiogrRec(this);
        }

		/// <summary>
		/// Builds a single-column key and casts the base result, which works because Create always
		/// produces AxiogrRec for this table.
		/// </summary>
		public AxiogrRec LoadRec(int axId)
        {
			PrimaryKey key = new PrimaryKey();
			key ["AX_ID"] = axId;
			return (AxiogrRec) base.LoadRec(key);
		}
    }
}

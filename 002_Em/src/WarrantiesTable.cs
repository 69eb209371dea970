/*
 * Declares the "warranties" table: its links to item, customer and vendor records, its columns,
 * indexes and lookup grid. Rows are WarrantyRec objects keyed by ITEM plus SN, and LoadRec and
 * RecExists build that two-part key from plain strings. When a structure migration crosses version
 * 46, every existing row is loaded and updated again so that KB_NEUTRAL_SEARCH gets filled in.
 */
using EvriRio;
using System.Windows.Forms;
using Em;
using Em.Strategies;

namespace Em
{
    public class WarrantiesTable : Table
    {
        public WarrantiesTable(DatabaseWithTables database)
            : base(database)
        {
            this.name="warranties";
            this.caption="Εγγυήσεις";

            // Relations and foreign references both tie ITEM, CUSTNO and VENDNO to items,
            // customers and vendors; keep the two lists in step.
            this.relations.Add(new Relation("arinvt", "item", "Είδος", "", "ITEM"));
            this.relations.Add(new Relation("arcust", "cust", "Πελάτης", "", "CUSTNO"));
            this.relations.Add(new Relation("apvend", "vend", "Προμηθευτής", "", "VENDNO"));

            this.foreignReferences.Add(new ForeignReference(this, typeof(ItemRec), "ITEM", false, true));
            this.foreignReferences.Add(new ForeignReference(this, typeof(CustomerRec), "CUSTNO", false, true));
            this.foreignReferences.Add(new ForeignReference(this, typeof(VendorRec), "VENDNO", false, true));

            // Field names here are the strings WarrantyRec reads and writes, so renaming one means
            // changing both files.
            this.fields.Add("ITEM", "Κωδ. Είδους", FieldType.String, 32);
            this.fields.Add("DESCRIP", "Περιγραφή", FieldType.String, 100);
            this.fields.Add("SN", "Serial Number", FieldType.String, 32);
            this.fields.Add("START", "Εναρξη", FieldType.Date, 10);
            this.fields.Add("END", "Λήξη", FieldType.Date, 10);
            this.fields.Add("CUSTNO", "Κωδ. Πελάτη", FieldType.String, 20);
            this.fields.Add("CUST_COMPANY", "Επωνυμία", FieldType.String, 100);
            this.fields.Add("CUST_ADDRESS1", "Διεύθυνση 1", FieldType.String, 100);
            this.fields.Add("CUST_ADDRESS2", "Διεύθυνση 2", FieldType.String, 100);
            this.fields.Add("CUST_CITY", "Πόλη", FieldType.String, 20);
            this.fields.Add("CUST_ZIP", "Τ.Κ.", FieldType.String, 5);
            this.fields.Add("CUST_PHONE1", "Τηλ. 1", FieldType.String, 15);
            this.fields.Add("CUST_PHONE2", "Τηλ. 2", FieldType.String, 15);
            // This column is not for user entry; WarrantyRec fills it before every insert and
            // update.
            this.fields.Add("KB_NEUTRAL_SEARCH", "Keyboard neutral δεδομένα αναζήτησης", FieldType.String, 250);
            // The four SALE_ fields together identify the sale invoice, and the four PURCH_ fields
            // below identify the purchase invoice.
            this.fields.Add("SALE_INVCODE", "Παρ/κό πώλησης (Κωδ)", FieldType.String, 4);
            this.fields.Add("SALE_SEIRA", "Παρ/κό πώλησης (Σειρά)", FieldType.Numeric, 2);
            this.fields.Add("SALE_INVNO", "Παρ/κό πώλησης (Αριθμός)", FieldType.Numeric, 8);
            this.fields.Add("SALE_INVDTE", "Παρ/κό πώλησης (Ημ/νία)", FieldType.Date, 10);
            this.fields.Add("VENDNO", "Κωδ. Προμηθευτή", FieldType.String, 20);
            this.fields.Add("VEND_COMPANY", "Επωνυμία", FieldType.String, 100);
            this.fields.Add("PURCH_INVCODE", "Παρ/κό αγοράς (Κωδ)", FieldType.String, 4);
            this.fields.Add("PURCH_SEIRA", "Παρ/κό αγοράς (Σειρά)", FieldType.Numeric, 2);
            this.fields.Add("PURCH_INVNO", "Παρ/κό αγοράς (Αριθμός)", FieldType.Numeric, 8);
            this.fields.Add("PURCH_INVDTE", "Παρ/κό αγοράς (Ημ/νία)", FieldType.Date, 10);
            this.fields.Add("NOTES", "Σχόλια", FieldType.String, 65536);

            // Custom fields are added after all fixed fields.
            CustomFieldsStrategy.AddCustomFieldsToTable(
                this, 4, 2, 2);


            // ITEM plus SN is the key that LoadRec(item, sn) and RecExists(item, sn) build.
            this.indexes.Add("pk", new string[] { "ITEM", "SN"}, true);
            this.indexes.Add("k1", "CUSTNO", false);
            this.indexes.Add("k2", "VENDNO", false);

            // SN alone is used as the record's caption field.
            this.captionFieldNames=new string[] { "SN" };

            this.lookupColumns.Add(new QuarofenGridColumn("ITEM", "Είδος", 18));
            this.lookupColumns.Add(new QuarofenGridColumn("DESCRIP", "Περιγραφή", 25));
            this.lookupColumns.Add(new QuarofenGridColumn("SN", "Σειριακός Αρ.", 18));
            this.lookupColumns.Add(new QuarofenGridColumn("CUST_COMPANY", "Επωνυμία", 30));
            // The lookup is sorted by item code, then by customer company.
            this.lookupOrder="ITEM, CUST_COMPANY";
        }

        public override object Create()
        {
            // Every LoadRec cast to WarrantyRec relies on records being created here.
            return new WarrantyRec(this);
        }

        /// <summary>
        /// Loads a specific record based on the specified primay key
        /// </summary>
        /// <param name="item"></param>
        /// <param name="sn"></param>
        /// <returns>Returns a record instance that can be used to update the database</returns>
        public WarrantyRec LoadRec(string item, string sn)
        {
            // Both parts of the key are needed; a key with only ITEM does not match the pk index.
            PrimaryKey key=new PrimaryKey();
            key["ITEM"]=item;
            key["SN"]=sn;
            // Returns the base LoadRec result cast to WarrantyRec.
            return (WarrantyRec) LoadRec(key);
        }

        public bool RecExists(string item, string sn)
        {
            PrimaryKey key=new PrimaryKey();
            key["ITEM"]=item;
            key["SN"]=sn;
            return RecExists(key);
        }

        protected override void onAfterStructureMigration(int existingVersion, int targetVersion)
        {
            base.onAfterStructureMigration(existingVersion, targetVersion);
            // Runs only on an upgrade that crosses 46: 45→47 runs it, while 46→47 and 40→45 do
            // not.
            if(existingVersion<46 && targetVersion>=46)
                migrateKbNeutralSearch();

        }

        private void migrateKbNeutralSearch()
        {
            // No filter or order is given, so every row in the table is visited.
            foreach(PrimaryKey identity in this.LoadIdentities(null, null))
            {
                WarrantyRec warrantyRec=(WarrantyRec) this.LoadRec(identity);
                // Each row is updated with KB_NEUTRAL_SEARCH named, and WarrantyRec recomputes
                // that column in onBeforeUpdate.
                warrantyRec.Update("KB_NEUTRAL_SEARCH");
            }
        }
    }
}

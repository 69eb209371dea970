/*
 * Defines the installations header table. Its constructor registers relations to customers, to
 * three artabl code lists (category, technician, route) and to the item lines. It also sets the
 * columns, custom fields, indexes, caption field and lookup grid. Create produces InstallationRec,
 * so the keyed LoadRec and RecExists helpers cast or pass a single-column INSTNO key. During
 * structure migration, the step that crosses version 46 re-saves every row so the keyboard-neutral
 * search column gets filled for existing data.
 */
using System;
using Em.Strategies;
using EvriRio;

namespace Em
{
    public class InstallationsTable : Table
    {
        public InstallationsTable(DatabaseWithTables database) : base(database)
        {
            name = "installations";
            caption = "Εγκαταστάσεις";

            relations.Add(new Relation("arcust", "cust", "Πελάτης", "", "CUSTNO"));
            // The three artabl relations share one table and tell their rows apart by PIN_CODE.
            // Each matches a local column against PA_CODE.
            relations.Add(new Relation("artabl", "category", "Κατηγορία", "PIN_CODE='NST'", "CATEGORY", "PA_CODE"));
            relations.Add(new Relation("artabl", "technician", "Τεχνικός", "PIN_CODE='TEC'", "TECHNICIAN", "PA_CODE"));
            relations.Add(new Relation("artabl", "drom", "Δρομολόγιο", "PIN_CODE='DRM'", "DROM", "PA_CODE"));
            // This relation links the header to its lines through INSTNO, the same column the
            // lines table uses in its primary key.
            relations.Add(new Relation("installationItems", "itms", "Είδη", "", "INSTNO"));

            subTableRelations.Add(new SubTableRelation("CATEGORY", Artabl.Pin.InstallationCategories));

            foreignReferences.Add(new ForeignReference(this, typeof(CustomerRec), "CUSTNO", true /* allow links */, true /* cascade changes */));

            fields.Add("INSTNO", "Κωδικός", FieldType.String, 10);
            fields.Add("DESCRIP", "Περιγραφή", FieldType.String, 100);
            fields.Add("CUSTNO", "Πελάτης", FieldType.String, 20);
            fields.Add("CUST_COMPANY", "Επωνυμία", FieldType.String, 100);
            fields.Add("CUST_ADDRESS1", "Διεύθυνση 1", FieldType.String, 100);
            fields.Add("CUST_ADDRESS2", "Διεύθυνση 2", FieldType.String, 100);
            fields.Add("CUST_CITY", "Πόλη", FieldType.String, 20);
            fields.Add("CUST_ZIP", "Τ.Κ.", FieldType.String, 5);
            fields.Add("CUST_PHONE1", "Τηλ. 1", FieldType.String, 15);
            fields.Add("CUST_PHONE2", "Τηλ. 2", FieldType.String, 15);
            fields.Add("KB_NEUTRAL_SEARCH", "Keyboard neutral δεδομένα αναζήτησης", FieldType.String, 250);
            fields.Add("CATEGORY", "Κατηγορία", FieldType.String, 4);
            fields.Add("ACTIVATION", "Ενεργοποίηση", FieldType.Date, 10);
            fields.Add("TERMINATION", "Διακοπή", FieldType.Date, 10);
            fields.Add("WARRANTY_START", "Εναρξη εγγύησης", FieldType.Date, 10);
            fields.Add("WARRANTY_END", "Λήξη εγγύησης", FieldType.Date, 10);
            fields.Add("TECHNICIAN", "Τεχνικός", FieldType.String, 4);
            fields.Add("DROM", "Δρομολόγιο", FieldType.String, 4);
            fields.Add("SHIPVIA", "Μεταφορικό μέσο", FieldType.String, 4);
            fields.Add("NOTES", "Σχόλια", FieldType.String, 65536);

            CustomFieldsStrategy.AddCustomFieldsToTable(this, 4, 2, 2);

			indexes.Add("pk", new string[] { "INSTNO" }, true);
			indexes.Add("k1", "CUSTNO", false);

            // DESCRIP is the only caption field, so the description alone names a record in
            // captions.
            captionFieldNames = new String[] { "DESCRIP" };

            lookupColumns.Add(new QuarofenGridColumn("INSTNO", "Κωδικός", 10));
            lookupColumns.Add(new QuarofenGridColumn("DESCRIP", "Περιγραφή", 30));
            lookupColumns.Add(new QuarofenGridColumn("CUSTNO", "Πελάτης", 10));
            lookupColumns.Add(new QuarofenGridColumn("CUST_COMPANY", "Επωνυμία", 30));
            lookupOrder = "CUST_COMPANY, DESCRIP";
        }

        public override object Create()
        {
            return new InstallationRec(this);
        }

        public InstallationRec LoadRec(String instNo)
        {
            PrimaryKey key = new PrimaryKey();
            key["INSTNO"] = instNo;
            return (InstallationRec)LoadRec(key);
        }

        public Boolean RecExists(String instNo)
        {
            PrimaryKey key = new PrimaryKey();
            key["INSTNO"] = instNo;
            return RecExists(key);
        }

        protected override void onAfterStructureMigration(Int32 existingVersion, Int32 targetVersion)
        {
            base.onAfterStructureMigration(existingVersion, targetVersion);

            // Runs only when migration crosses version 46. For example, 45 to 46 runs it, while 46
            // to 47 skips it.
            if (existingVersion < 46 && targetVersion >= 46)
            {
                migrateKbNeutralSearch();
            }
        }

        /// <summary>
        /// Loads every record by its identity and saves it again, listing only KB_NEUTRAL_SEARCH.
        /// That is the column InstallationRec fills in its before-update hook.
        /// </summary>
        private void migrateKbNeutralSearch()
        {
            foreach (PrimaryKey pk in LoadIdentities())
            {
                InstallationRec rec = (InstallationRec)LoadRec(pk);
                rec.Update(new String[] { "KB_NEUTRAL_SEARCH" });
            }
        }
    }
}

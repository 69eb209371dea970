/*
 * Describes the database table that holds the item lines of an installation, one row per item
 * under an installation code and line number. The constructor registers the table name, its
 * relations to items and installations, the foreign references to items and customers, the
 * columns, the indexes and the lookup grid. Create hands back InstallationItemRec objects, so
 * records loaded through the keyed helpers below can be cast to that type.
 */
using System;
using System.Windows.Forms;
using EvriRio;

namespace Em
{
    public class InstallationItemsTable : Table
    {
        public InstallationItemsTable(DatabaseWithTables database) : base(database)
        {
            name = "installationItems";
            caption = "Εγκατεστημένα είδη";

            // Each Relation ties a column here to another table; the "arinvt" one resolves ITEM
            // and the "installations" one resolves INSTNO back to the header row.
            relations.Add(new Relation("arinvt", "itm", "Είδος", "", "ITEM"));
            relations.Add(new Relation("installations", "installation", "Εγκατάσταση", "", "INSTNO"));

            // Both references pass false and true for the two flags, unlike ItemSerialNumsTable,
            // which passes true for both on its ITEM reference.
            foreignReferences.Add(new ForeignReference(this, typeof(ItemRec), "ITEM", false, true));
            foreignReferences.Add(new ForeignReference(this, typeof(CustomerRec), "CUSTNO", false, true));

            fields.Add("INSTNO", "Κωδικός", FieldType.String, 10);
            fields.Add("DESCRIP", "Περιγραφή", FieldType.String, 100);
            fields.Add("LINENO", "Α/Α", FieldType.Numeric, 4);
            fields.Add("CUSTNO", "Κωδ. Πελάτη", FieldType.String, 20);
            fields.Add("ITEM", "Κωδικός Είδους", FieldType.String, 32);
            fields.Add("ITEM_DESCRIP", "Περιγραφή", FieldType.String, 250);
            fields.Add("PRICE", "Τιμή", FieldType.Numeric, 15, 4);
            fields.Add("QTY", "Ποσότητα", FieldType.Numeric, 15, 3);
            fields.Add("DISC", "Εκπτωση", FieldType.Numeric, 11, 8);
            fields.Add("EXTPRICE", "Αξία", FieldType.Numeric, 15, 4);
            fields.Add("START", "Εναρξη", FieldType.Date, 10);
            fields.Add("END", "Λήξη", FieldType.Date, 10);
            fields.Add("REFERENCE", "Αναφορά", FieldType.String, 30);
			fields.Add("LOT_ID", "Αρ. Παρτίδας", FieldType.String, 18);
            fields.Add("SERIALNUMS_LIST", "Σειριακοί αριθμοί (με κόμμα)", FieldType.String, 4096);
            fields.Add("NOTES", "Σχόλια γραμμής", FieldType.String, 4096);

            // The unique primary key is INSTNO plus LINENO, so the same line number may repeat
            // across installations but not within one.
            indexes.Add("pk", new string[] {"INSTNO", "LINENO"}, true);
			indexes.Add("k1", "CUSTNO", false);
			indexes.Add("k2", "ITEM", false);

            lookupColumns.Add(new QuarofenGridColumn("INSTNO", "Κωδικός", 10));
            lookupColumns.Add(new QuarofenGridColumn("DESCRIP", "Περιγραφή", 30));
            lookupColumns.Add(new QuarofenGridColumn("ITEM", "Είδος", 18));
            lookupColumns.Add(new QuarofenGridColumn("ITEM_DESCRIP", "Περιγραφή", 35));
            lookupOrder = "ITEM_DESCRIP";
        }

        public override object Create()
        {
            return new InstallationItemRec(this);
        }

        /// <summary>
        /// Builds a two-part PrimaryKey and casts the base LoadRec result, which holds because
        /// Create always builds InstallationItemRec.
        /// </summary>
        public InstallationItemRec LoadRec(String instNo, int lineNo)
        {
            PrimaryKey key = new PrimaryKey();
            key["INSTNO"] = instNo;
            key["LINENO"] = lineNo;
            return (InstallationItemRec)LoadRec(key);
        }

        /// <summary>
        /// Same composite key as LoadRec, but only asks whether a row exists.
        /// </summary>
        public bool RecExists(String instNo, int lineNo)
        {
            PrimaryKey key = new PrimaryKey();
            key["INSTNO"] = instNo;
            key["LINENO"] = lineNo;
            return RecExists(key);
        }
    }
}

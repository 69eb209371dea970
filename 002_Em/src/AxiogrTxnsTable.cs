/*
 * Describes the "axmast" table: its links to artabl, accounts and axline rows, the foreign
 * references on ACNTNO and INVCODE, its fields, its indexes and the columns of its lookup grid.
 * Create returns AxiogrTxnRec objects bound to this table. Before a structure migration, an older
 * PERSNO column is renamed to ACNTNO so that the field list below matches the stored data.
 */
using System;
using System.Windows.Forms;
using EvriRio;
using Em.Artabl.Records;

namespace Em
{
    public class AxiogrTxnsTable : Table
    {
        public AxiogrTxnsTable(DatabaseWithTables database)
            : base(database)
        {
            // Physical table name, also used by the migration override when it checks for and
            // renames columns.
            name = "axmast";
            caption = "Κινήσεις αξιογράφων";

            // Relations
            relations.Add(new Relation("artabl", "invcode", "Παραστατικό",
                "PIN_CODE='ATT'",
                "INVCODE", "PA_CODE"));

            relations.Add(new Relation("accounts", "acct", "Λογαριασμός",
                "",
                "ACNTNO"));

            // Detail rows are matched on all three primary key columns, INVCODE, SEIRA and INVNO,
            // and only those whose MASTER_TABLE is 'axmast' belong to this table.
            Relation rel = new Relation("axline", "axs", "Αξιόγραφα (ανάλυση)", "MASTER_TABLE = 'axmast'");
            rel.Links.Add("INVCODE", "INVCODE");
            rel.Links.Add("SEIRA", "SEIRA");
            rel.Links.Add("INVNO", "INVNO");
            relations.Add(rel);


            // Foreign references
            foreignReferences.Add(new ForeignReference(this, typeof(AccountRec), "ACNTNO", false, false, "PRNFLAG <> 0"));
            // The two AccountRec references on ACNTNO differ only in the fifth argument and in
            // complementary PRNFLAG conditions, so every row falls under exactly one of them
            // depending on whether PRNFLAG is zero.
            foreignReferences.Add(new ForeignReference(this, typeof(AccountRec), "ACNTNO", false, true, "PRNFLAG = 0"));
            foreignReferences.Add(new ForeignReference(this, typeof(AxiogrTxnTypeArtablRec), "INVCODE", false, false, null));


            // Fields      
            fields.Add("INVCODE", "Παρ/κό", FieldType.String, 4);
            fields.Add("INVCODE_DESCR", "Τίτλος", FieldType.String, 100);
            fields.Add("SEIRA", "Σειρά", FieldType.Numeric, 2);
            fields.Add("INVNO", "Αριθμός", FieldType.Numeric, 8);
            fields.Add("INVDTE", "Ημ/νία", FieldType.Date, 10);
            fields.Add("INVTIME", "Ώρα", FieldType.String, 5);
            fields.Add("ACNTNO", "Κωδ.Λογαριασμού", FieldType.String, 10);
            fields.Add("COMPANY", "Επωνυμία", FieldType.String, 100);
            fields.Add("REFERENCE", "Αιτιολογία", FieldType.String, 100);
            // Amount with 15 digits and 2 decimals; it has no caption of its own.
            fields.Add("INVAMT", "", FieldType.Numeric, 15, 2);
            fields.Add("PRNFLAG", "Εκτυπώθηκε", FieldType.Numeric, 1);
            fields.Add("NOTES", "Σχόλια", FieldType.String, 65536);
            fields.Add("CREATED_BY", "Χρήστης δημιουργίας", FieldType.String, 30);
            fields.Add("CREATED_AT", "Ημ/νία δημιουργίας", FieldType.Date, 10);
            fields.Add("UPDATED_BY", "Χρήστης ενημέρωσης", FieldType.String, 30);
            fields.Add("UPDATED_AT", "Ημ/νία ενημέρωσης", FieldType.Date, 10);
            
            // Indexes
            indexes.Add("pk", new string[] { "INVCODE", "SEIRA", "INVNO" }, true);
            indexes.Add("k1", "ACNTNO", false);
            indexes.Add("k2", "INVDTE", false);
            
            // Caption & lookup fields
            captionFieldNames = new string[] { "INVCODE", "SEIRA", "INVNO" };
            // Of these lookup columns only INVAMT passes 2 as the fourth argument, which matches
            // its two decimal places in the field list.
            lookupColumns.Add(new QuarofenGridColumn("INVCODE", "Παρ", 4, -1, HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("INVDTE", "Ημ/νία", 10, -1, HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("ACNTNO", "Λογ/σμός", 10, -1, HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("COMPANY", "Επωνυμία", 35, -1, HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("SEIRA", "Σ", 2, -1, HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("INVNO", "Α/Α", 8, -1, HorizontalAlignment.Right, null));
            lookupColumns.Add(new QuarofenGridColumn("INVAMT", "Ποσό", 12, 2, HorizontalAlignment.Right, null));
            // The lookup shows the newest document dates first.
            lookupOrder = "INVDTE DESC";
        }

        #region Override
        public override object Create()
        {
            return new AxiogrTxnRec(this);
        }
        #endregion

        #region Overrides for migration
        protected override void onBeforeStructureMigration(int existingVersion, int targetVersion)
        {
            // The TableExists check lets a new database without the table skip the rename, and the
            // PERSNO check makes a repeat run do nothing once the column is already ACNTNO.
            if (database.Driver.TableExists(name) &&
                database.Driver.GetTableStructure(name).ContainsField("PERSNO"))
            {
                //migrate PERSNO -> ACNTNO
                database.Driver.RenameColumn(name, "PERSNO", "ACNTNO");
            }
        }
        #endregion
    }
}

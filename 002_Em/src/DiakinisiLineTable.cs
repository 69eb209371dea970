/*
 * Declares the "diatran" table, which holds the lines of transfer documents. It sets up the
 * table's relations, foreign references, code pickers, columns, indexes and lookup grid, and its
 * Create method returns DiakinisiLineRec records. A line belongs to its header through INVCODE,
 * SEIRA and INVNO, and LINENO adds to these to make the unique key. After a structure migration,
 * migrateLineNo numbers the lines of every document, but only when no line in the table has a
 * number yet.
 */
using System.Windows.Forms;

using EvriRio;


using Em.Artabl;
using Em.Artabl.Records;

namespace Em {
    public class DiakinisiLineTable : Table {
        public DiakinisiLineTable(DatabaseWithTables database)
            : base(database) {
            name = "diatran";

            caption = "Γραμμές παραστατικών διακίνησης";

            // The header relation joins on the three header key columns that each line repeats.
            // DiakinisiTable's "Lines" relation uses the same three links from the header's side.
            relations.Add(new Relation("diamast", "mast", "Παραστατικό", "") { Links = { "INVCODE", "SEIRA", "INVNO" } });

            relations.Add(new Relation("arinvt", "item", "Είδος", "", "ITEM"));

            // The two warehouse columns point at the same record type. APXVROS is the line's own
            // warehouse. DIAKAPX is the counterpart warehouse, which
            // DiakinisiRec.onSetLineInheritedFields copies from the header.
            foreignReferences.Add(new ForeignReference(this, typeof(WarehouseArtablRec), "APXVROS", false, false));
            foreignReferences.Add(new ForeignReference(this, typeof(WarehouseArtablRec), "DIAKAPX", false, false));
            foreignReferences.Add(new ForeignReference(this, typeof(DiakinisiTypeArtablRec), "INVCODE", false, false));
            foreignReferences.Add(new ForeignReference(this, typeof(ItemRec), "ITEM", false, false));
            foreignReferences.Add(new ForeignReference(this, typeof(ItemDimensionColorArtablRec), "DIM_COLOR", false, false));
            foreignReferences.Add(new ForeignReference(this, typeof(ItemDimensionSizeArtablRec), "DIM_SIZE", false, false));
            foreignReferences.Add(new ForeignReference(this, typeof(ItemDimension3dArtablRec), "DIM_3D", false, false));

            // Each code column is tied to the Pin list it is picked from, and both warehouse
            // columns share Pin.Warehouses.
            subTableRelations.Add(new SubTableRelation("INVCODE", Pin.DiakinisiTypes));
            subTableRelations.Add(new SubTableRelation("TERR", Pin.Territories));
            subTableRelations.Add(new SubTableRelation("DROM", Pin.Dromologia));
            subTableRelations.Add(new SubTableRelation("CLASS", Pin.ItemClasses));
            subTableRelations.Add(new SubTableRelation("APXVROS", Pin.Warehouses));
            subTableRelations.Add(new SubTableRelation("DIAKAPX", Pin.Warehouses));
            subTableRelations.Add(new SubTableRelation("DIM_COLOR", Pin.ItemColors));
            subTableRelations.Add(new SubTableRelation("DIM_SIZE", Pin.ItemSizes));
            subTableRelations.Add(new SubTableRelation("DIM_3D", Pin.Item3dDim));

            fields.Add("INVCODE", "Παρ/κό", FieldType.String, 4);
            fields.Add("SEIRA", "Σειρά", FieldType.Numeric, 2);
            fields.Add("INVNO", "Αριθμός", FieldType.Numeric, 8);
            fields.Add("LINENO", "Αρ.γραμμής", FieldType.Numeric, 3);
            fields.Add("INVDTE", "Ημ/νία", FieldType.Date, 10);
            fields.Add("APXVROS", "Αποθηκευτικός χώρος", FieldType.String, 4);
            fields.Add("DIAKAPX", "Αποθηκευτικός χώρος - συμβαλλόμενος", FieldType.String, 4);
            fields.Add("PONUM", "", FieldType.String, 20);
            fields.Add("TERR", "Περιοχή", FieldType.String, 4);
            fields.Add("DROM", "Δρομολόγιο", FieldType.String, 4);
            fields.Add("CLASS", "", FieldType.String, 4);
            fields.Add("ITEM", "Κωδ.Είδους", FieldType.String, 32);
            fields.Add("ITEM2", "Κωδ.Είδους 2", FieldType.String, 18);
            fields.Add("DESCRIP", "Περιγραφή", FieldType.String, 250);
            fields.Add("DESCRIP2", "Περιγραφή 2 (Αγγλ)", FieldType.String, 250);
            fields.Add("PRICE", "", FieldType.Numeric, 15, 4);
            fields.Add("QTY", "", FieldType.Numeric, 15, 3);
            fields.Add("QTY1", "", FieldType.Numeric, 15, 3);
            fields.Add("EXTPRICE", "", FieldType.Numeric, 15, 4);
            fields.Add("REFERENCE", "Αναφορά", FieldType.String, 100);
            fields.Add("LOT_ID", "Αρ. Παρτίδας", FieldType.String, 18);
            // DiakinisiRec.Post passes this comma-separated list to ItemPostingStrategy exactly as
            // it is stored.
            fields.Add("SERIALNUMS_LIST", "Σειριακοί αριθμοί (με κόμμα)", FieldType.String, 4096);
            fields.Add("SHELF", "Ράφι", FieldType.String, 12);
            fields.Add("WEIGHT", "Βάρος", FieldType.Numeric, 15, 4);
            fields.Add("VOLUME", "Ογκος", FieldType.Numeric, 15, 4);

            fields.Add("DIM_COLOR", "Χρώμα", FieldType.String, 4);
            fields.Add("DIM_SIZE", "Μέγεθος", FieldType.String, 4);
            fields.Add("DIM_3D", "Διαστ.3", FieldType.String, 4);
            fields.Add("NOTES", "Σχόλια γραμμής", FieldType.String, 4096);

            // Lines of one document must carry distinct LINENO values, because LINENO is the only
            // key column that tells them apart.
            indexes.Add("pk", new string[] { "INVCODE", "SEIRA", "INVNO", "LINENO" }, true);
            indexes.Add("k1", "ITEM", false);
            indexes.Add("k2", "INVDTE", false);

            lookupColumns.Add(new QuarofenGridColumn("INVCODE", "Παρ", 4));
            lookupColumns.Add(new QuarofenGridColumn("INVNO", "Α/Α", 8, -1, HorizontalAlignment.Right));
            lookupColumns.Add(new QuarofenGridColumn("ITEM", "Είδος", 18));
            lookupColumns.Add(new QuarofenGridColumn("INVDTE", "Ημ/νία", 10));
            lookupColumns.Add(new QuarofenGridColumn("QTY", "Ποσότ.", 12, -1, HorizontalAlignment.Right));
            lookupColumns.Add(new QuarofenGridColumn("PRICE", "Τιμή", 12, -1, HorizontalAlignment.Right));
            lookupColumns.Add(new QuarofenGridColumn("EXTPRICE", "Σύνολο", 12, -1, HorizontalAlignment.Right));
            lookupOrder = "INVDTE DESC";
        }

        /// <summary>
        /// Runs whatever versions are passed in; migrateLineNo decides for itself whether there is
        /// any work to do.
        /// </summary>
        protected override void onAfterStructureMigration(int existingVersion, int targetVersion) {
            migrateLineNo();
        }

        /// <summary>
        /// Returns at once if any line already has LINENO above 0. Otherwise it goes through every
        /// header identity, loads that document's lines, deletes them and inserts them again
        /// numbered 1, 2, 3 in the order they were loaded. For example, a document with three
        /// unnumbered lines ends up with LINENO 1, 2 and 3.
        /// </summary>
        private void migrateLineNo() {
            // αν έχει νούμερα γραμμών δεν κάνω τίποτα
            if (Count("lineNo > 0") > 0) return;

            // A single transaction covers all documents, so a failure anywhere leaves every line
            // as it was. The catch rolls back and does not rethrow, so the migration step
            // completes without renumbering.
            database.Driver.BeginTransaction();

            try {
                foreach (PrimaryKey id in ((EmDatabase)database).Diakinisi.LoadIdentities()) {
                    // Builds the filter with the driver's formatters: the code as a string
                    // literal, and the series and number as decimals.
                    string mastFilter =
                        "INVCODE = " + database.Driver.FormatString(Cv.ToString(id["INVCODE"])) +
                        " AND SEIRA = " + database.Driver.FormatDecimal(Cv.ToInteger(id["SEIRA"])) +
                        " AND INVNO = " + database.Driver.FormatDecimal(Cv.ToInteger(id["INVNO"]));

                    // The lines are kept in memory before the delete, and these copies are what
                    // get reinserted.
                    ModelList lines = LoadMany(mastFilter);

                    // LINENO is part of the primary key, so the rows are deleted and written again
                    // instead of being updated in place.
                    MassDelete(mastFilter);

                    // The counter starts again at 1 for each document.
                    int lineNo = 1;

                    foreach (Record line in lines) {
                        line["LINENO"] = lineNo++;
                        line.Insert();
                    }
                }

                database.Driver.CommitTransaction();
            } catch {
                database.Driver.RollbackTransaction();
            }
        }

        public override object Create() {
            return new DiakinisiLineRec(this);
        }
    }
}

/*
 * Defines the workNotes schema that WorkNoteRec reads and writes, all set in the constructor:
 * relations to artabl and arcust, foreign references, typed columns with widths, custom fields,
 * indexes and lookup-grid settings. Create builds WorkNoteRec instances, and LoadRec and RecExists
 * take the three primary-key parts. A structure migration that crosses version 46 backfills
 * KB_NEUTRAL_SEARCH for existing rows.
 */
using EvriRio;
using System.Windows.Forms;
using Em.Artabl;
using Em.Artabl.Records;
using Em.Strategies;

namespace Em {
    /// <summary>
    /// Πίνακας φύλλων εργασίας
    /// </summary>
    public class WorkNotesTable : EvriRio.Table {

        public WorkNotesTable(DatabaseWithTables database)
            : base(database) {
            name = "workNotes";
            caption = "Δελτία Εργασίας";
            // The "invcode" relation matches INVCODE to artabl's PA_CODE among rows with
            // PIN_CODE='WNT', and "cust" matches CUSTNO in arcust. WorkNoteRec.RelatedInvCode and
            // RelatedCustomer look these relations up by name.
            relations.Add(new Relation("artabl", "invcode", "Παραστατικό", "PIN_CODE='WNT'", "INVCODE", "PA_CODE"));
            relations.Add(new Relation("arcust", "cust", "Πελάτης", "", "CUSTNO"));
            // Foreign references to installations, customers, items and work-note types go through
            // INSTNO, CUSTNO, ITEM and INVCODE. The INVCODE reference differs from the other three
            // in its fifth argument.
            foreignReferences.Add(new ForeignReference(this, typeof(InstallationRec), "INSTNO", false, true, null));
            foreignReferences.Add(new ForeignReference(this, typeof(CustomerRec), "CUSTNO", false, true, null));
            foreignReferences.Add(new ForeignReference(this, typeof(ItemRec), "ITEM", false, true, null));
            foreignReferences.Add(new ForeignReference(this, typeof(WorkNoteTypeArtablRec), "INVCODE", false, false, null));
            fields.Add("INVCODE", "Παρ/κό", FieldType.String, 4, 0);
            fields.Add("SEIRA", "Σειρά", FieldType.Numeric, 2, 0);
            fields.Add("INVNO", "Αριθμός", FieldType.Numeric, 8, 0);
            fields.Add("INVDTE", "Ημ/νία", FieldType.Date, 10, 0);
            fields.Add("INVTIME", "Ώρα", FieldType.String, 5, 0);
            fields.Add("CUSTNO", "Κωδ.Πελάτη", FieldType.String, 20, 0);
            fields.Add("COMPANY", "Επωνυμία", FieldType.String, 100, 0);
            fields.Add("KB_NEUTRAL_SEARCH", "Keyboard neutral δεδομένα αναζήτησης", FieldType.String, 250, 0);
            fields.Add("INSTNO", "Εγκατάσταση", FieldType.String, 10, 0);
            fields.Add("TECHNICIAN", "Τεχνικός", FieldType.String, 4, 0);
            fields.Add("DROM", "Δρομολόγιο", FieldType.String, 4, 0);
            fields.Add("SHIPVIA", "Μεταφορικό μέσο", FieldType.String, 4, 0);
            fields.Add("APPOINTMENT_DATE", "Ημ/νία ραντεβού", FieldType.Date, 10, 0);
            fields.Add("APPOINTMENT_TIME", "Ωρα ραντεβού", FieldType.String, 5, 0);
            fields.Add("APPOINTMENT_LOCATION", "Τοποθεσία ραντεβού", FieldType.String, 100, 0);
            fields.Add("ITEM", "Είδος", FieldType.String, 32, 0);
            fields.Add("DESCRIP", "Περιγραφή", FieldType.String, 250, 0);
            fields.Add("SERIALNO", "Σειριακός αριθμός είδους", FieldType.String, 18, 0);
            fields.Add("NOTES_BY_CUST", "Παρατηρήσεις πελάτη", FieldType.String, 1024, 0);
            fields.Add("NOTES_BY_TECH", "Παρατηρήσεις τεχνικού", FieldType.String, 1024, 0);
            fields.Add("DATE_STARTED", "Ημ/νία έναρξης", FieldType.Date, 10, 0);
            fields.Add("DATE_COMPLETED", "Ημ/νία ολοκλήρωσης", FieldType.Date, 10, 0);
            fields.Add("RELATED_DPP_FK", "Σχετικό ΔΠΠ", FieldType.String, 20, 0);
            fields.Add("RELATED_TPY_FK", "Σχετικό ΤΠΥ", FieldType.String, 20, 0);
            fields.Add("RELATED_DAP_FK", "Σχετικό ΔΑΠ", FieldType.String, 20, 0);
            fields.Add("RELATED_TDA_FK", "Σχετικό ΤΔΑ", FieldType.String, 20, 0);
            fields.Add("COMPLETED", "Ολοκληρώθηκε", FieldType.String, 1, 0);
            fields.Add("PRNFLAG", "Τυπώθηκε", FieldType.Numeric, 1, 0);
            fields.Add("NOTES", "Σχόλια", FieldType.String, 65536, 0);
            fields.Add("PO_CODE", "Κωδικός σχετ. παρ/κού", FieldType.String, 4, 0);
            fields.Add("PO_SEIRA", "Σειρά σχετ. παρ/κού", FieldType.Numeric, 2, 0);
            fields.Add("PO_NUM", "Αριθμός σχετ. παρ/κού", FieldType.Numeric, 8, 0);
            fields.Add("PO_DATE", "Ημ/νία σχετ. παρ/κού", FieldType.Date, 10, 0);
            fields.Add("PRICECODE", "Τιμοκατάλογος", FieldType.String, 1, 0);
            // DISC has width 5 with 2 decimals. The money columns from DISCSUM to INVAMT have
            // width 15 with 2 decimals, matching the 2-decimal rounding in Recalculate.
            fields.Add("DISC", "Εκπτ% πελάτη", FieldType.Numeric, 5, 2);
            fields.Add("DISCSUM", "Ποσό έκπτωσης", FieldType.Numeric, 15, 2);
            fields.Add("SUBTOTAL", "Καθ. Αξία", FieldType.Numeric, 15, 2);
            fields.Add("TAXTOTAL", "Αξία ΦΠΑ", FieldType.Numeric, 15, 2);
            fields.Add("INVAMT", "Συνολο", FieldType.Numeric, 15, 2);

            CustomFieldsStrategy.AddCustomFieldsToTable(this, 4, 2, 2);


            // The unique pk index on INVCODE, SEIRA and INVNO is the record's identity. LoadRec,
            // RecExists, captionFieldNames and WorkNoteRec's line filter all use these three
            // columns.
            indexes.Add("pk", new string[] { "INVCODE", "SEIRA", "INVNO" }, true);
            indexes.Add("k1", "CUSTNO", false);
            indexes.Add("k2", "INVDTE", false);
            indexes.Add("k3", "INSTNO", false);
            indexes.Add("k4", "ITEM", false);

            captionFieldNames = new string[] { "INVCODE", "SEIRA", "INVNO" };
            lookupColumns.Add(new QuarofenGridColumn("INVCODE", "Παρ", 4, -1, HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("INVDTE", "Ημ/νία", 10, -1, HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("CUSTNO", "Πελάτης", 10, -1, HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("COMPANY", "Επωνυμία", 35, -1, HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("SEIRA", "Σ", 2, -1, HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("INVNO", "Α/Α", 8, 0, HorizontalAlignment.Right, null));
            lookupColumns.Add(new QuarofenGridColumn("INVAMT", "Ποσό", 12, 2, HorizontalAlignment.Right, null));

            // Lookup lists show the newest dates first.
            lookupOrder = "INVDTE DESC";
        }


        /// <summary>
        /// Δημιουργεί ένα καινούριο στιγμιότυπο του Record που αντιστοιχεί στον δικό
        /// του πίνακα (factory method).
        /// </summary>
        public override object Create() { return new WorkNoteRec(this); }

        #region fast
        /// <summary>
        /// Fills a PrimaryKey with the pk index's column names and casts the base result, so a null
        /// from base.LoadRec stays null.
        /// </summary>
        public WorkNoteRec LoadRec(string invCode, int seira, int invno) {
            PrimaryKey primaryKey = new PrimaryKey();
            primaryKey["INVCODE"] = invCode;
            primaryKey["SEIRA"] = seira;
            primaryKey["INVNO"] = invno;
            return (WorkNoteRec)base.LoadRec(primaryKey);
        }

        /// <summary>
        /// Uses the same key layout as LoadRec and only answers whether the row exists.
        /// </summary>
        public bool RecExists(string invCode, int seira, int invno) {
            PrimaryKey primaryKey = new PrimaryKey();
            primaryKey["INVCODE"] = invCode;
            primaryKey["SEIRA"] = seira;
            primaryKey["INVNO"] = invno;
            return base.RecExists(primaryKey);
        }
        #endregion fast

        protected override void onAfterStructureMigration(int existingVersion, int targetVersion) {
            base.onAfterStructureMigration(existingVersion, targetVersion);

            // Runs only when the migration crosses version 46: going from 45 to 47 backfills,
            // while 46 to 47 or 40 to 45 does not.
            if (existingVersion < 46 && targetVersion >= 46) {
                migrateKbNeutralSearch();
            }
        }

        private void migrateKbNeutralSearch() {
            // Ενημερώνω όλα τα records προκειμένου να δημιουργηθούν τα KB Neutral Searches
            foreach (PrimaryKey pk in LoadIdentities(null, null)) {
                // The row is updated with only KB_NEUTRAL_SEARCH named but not set here, so its
                // value has to come from the record during Update; WorkNoteRec.onBeforeUpdate is
                // where it is computed. Rows are processed one at a time.
                base.LoadRec(pk).Update(new string[] { "KB_NEUTRAL_SEARCH" });
            }
        }
    }
}

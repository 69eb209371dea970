/*
 * Defines the olapFacts table. Each row is one transaction line of a domain and holds its
 * transaction key, its date split into parts, person, item and document attributes, and three
 * numeric measures. Every dimension column gets its own non-unique index. LoadRec and RecExists
 * build the seven-part key and pass it to the base Table. onBeforeStructureMigration handles
 * stored tables that were created before TXN_LINENO was part of the key.
 */
using EvriRio;
using System;
using EvriRio.DAL;
using System.Windows.Forms;

namespace Em.OLAP {
    public class FactsTable : Table {
        public FactsTable(DatabaseWithTables database)
            : base(database) {

            name = "olapFacts";
            caption = "OLAP Γεγονότα";

            // DOMAIN keeps separate data sets in one table. The Form uses PVL and AGR and filters
            // every query on this column.
            fields.Add("DOMAIN", "Domain", FieldType.String, 3);
            fields.Add("TXN_COMP_ID", "Εταιρία", FieldType.String, 2);
            fields.Add("TXN_YEAR_ID", "Ετος χρήσης", FieldType.String, 2);
            fields.Add("TXN_INVCODE", "Κωδ. παραστατικού", FieldType.String, 4);
            // TXN_SEIRA, TXN_INVNO and TXN_LINENO are Numeric key parts, which is why LoadRec and
            // RecExists take them as int.
            fields.Add("TXN_SEIRA", "Σειρά παραστατικού", FieldType.Numeric, 2);
            fields.Add("TXN_INVNO", "Α/Α παραστατικού", FieldType.Numeric, 8);
            fields.Add("TXN_LINENO", "Αρ. γραμμής", FieldType.Numeric, 8);

            // The date is stored both as DATE_DATE and as year, quarter, month, week and weekday
            // columns, each with its own index, so grouping by any of them needs no date
            // arithmetic in SQL.
            fields.Add("DATE_YEAR", "Ετος", FieldType.Numeric, 4);
            fields.Add("DATE_QUARTER", "Ετος", FieldType.String, 6);
            fields.Add("DATE_MONTH", "Μήνας", FieldType.String, 7);
            fields.Add("DATE_WEEK", "Εβδομάδα", FieldType.String, 7);
            fields.Add("DATE_DOW", "Ημέρα εβδομαδας", FieldType.Numeric, 1);
            fields.Add("DATE_DATE", "Ημερομηνία", FieldType.Date, 10);

            fields.Add("PERSON_CODE", "Πελάτης/Προμηθευτής", FieldType.String, 10);
            fields.Add("PERSON_COMMON_CODE", "Κωδικός ομαδοποίησης συμβαλλόμενου", FieldType.String, 15);
            fields.Add("PERSON_ZIP", "Τ.Κ. συμβαλλόμενου", FieldType.String, 5);
            fields.Add("PERSON_JOB", "Επάγγελμα συμβαλλόμενου", FieldType.String, 4);
            fields.Add("PERSON_TERR", "Περιοχή συμβαλλόμενου", FieldType.String, 4);
            fields.Add("PERSON_DROM", "Δρομολόγιο συμβαλλόμενου", FieldType.String, 4);
            fields.Add("PERSON_SALESMN", "Πωλητής συμβαλλόμενου", FieldType.String, 4);
            fields.Add("PERSON_FEATURE", "Χαρακτηρισμός συμβαλλόμενου", FieldType.String, 4);
            fields.Add("PERSON_PRAKTOREIO", "Πρακτορείο συμβαλλόμενου", FieldType.String, 4);
            fields.Add("PERSON_GROUP", "Ομάδα συμβαλλόμενου", FieldType.String, 4);

            fields.Add("ITEM_CODE", "Είδος", FieldType.String, 30);
            fields.Add("ITEM_COMMON_CODE", "Κωδικός ομαδοποίησης είδους", FieldType.String, 18);
            fields.Add("ITEM_GROUP", "Ομάδα είδους", FieldType.String, 4);
            fields.Add("ITEM_CATEGORY", "Κατηγορία είδους", FieldType.String, 4);
            fields.Add("ITEM_SUPPLIER", "Προμηθευτής είδους", FieldType.String, 10);

            fields.Add("INVCODE", "Κωδικός παραστατικού", FieldType.String, 4);
            fields.Add("LIAN_XONDR", "Λιανική/Χονδρική", FieldType.String, 10);
            fields.Add("PRICECODE", "Τιμοκατάλογος", FieldType.String, 1);
            fields.Add("DROM", "Δρομολόγιο", FieldType.String, 4);
            fields.Add("SHIPVIA", "Μεταφορικό μέσο", FieldType.String, 4);
            fields.Add("PRAKTOREIO", "Πρακτορείο", FieldType.String, 4);
            fields.Add("SALESMN", "Πωλητής", FieldType.String, 4);

            // These measures are declared Numeric with six decimal places, so they can hold
            // fractional prices and quantities.
            fields.Add("UNIT_PRICE", "Τιμή μονάδας", FieldType.Numeric, 15, 6);
            fields.Add("QTY", "Ποσότητα", FieldType.Numeric, 15, 6);
            fields.Add("CLEAN_VALUE", "Καθαρή αξία γραμμής", FieldType.Numeric, 15, 6);

            indexes.Add("pk", new string[] { "DOMAIN", "TXN_COMP_ID", "TXN_YEAR_ID", "TXN_INVCODE", "TXN_SEIRA", "TXN_INVNO", "TXN_LINENO" }, true);

            // The Form groups and filters on one of these dimension columns at a time, always
            // together with DOMAIN, so each dimension has a single-column index of its own.
            indexes.Add("k01", "DOMAIN", false);
            indexes.Add("k02", "DATE_YEAR", false);
            indexes.Add("k03", "DATE_QUARTER", false);
            indexes.Add("k04", "DATE_MONTH", false);
            indexes.Add("k05", "DATE_WEEK", false);
            indexes.Add("k06", "DATE_DOW", false);
            indexes.Add("k07", "DATE_DATE", false);
            indexes.Add("k08", "PERSON_CODE", false);
            indexes.Add("k09", "PERSON_COMMON_CODE", false);
            indexes.Add("k10", "PERSON_ZIP", false);
            indexes.Add("k11", "PERSON_JOB", false);
            indexes.Add("k12", "PERSON_TERR", false);
            indexes.Add("k13", "PERSON_DROM", false);
            indexes.Add("k14", "PERSON_SALESMN", false);
            indexes.Add("k15", "PERSON_FEATURE", false);
            indexes.Add("k16", "PERSON_PRAKTOREIO", false);
            indexes.Add("k17", "PERSON_GROUP", false);
            indexes.Add("k18", "ITEM_CODE", false);
            indexes.Add("k19", "ITEM_COMMON_CODE", false);
            indexes.Add("k20", "ITEM_GROUP", false);
            indexes.Add("k21", "ITEM_CATEGORY", false);
            indexes.Add("k22", "ITEM_SUPPLIER", false);
            indexes.Add("k23", "INVCODE", false);
            indexes.Add("k24", "LIAN_XONDR", false);
            indexes.Add("k25", "PRICECODE", false);
            indexes.Add("k26", "DROM", false);
            indexes.Add("k27", "SHIPVIA", false);
            indexes.Add("k28", "PRAKTOREIO", false);
            indexes.Add("k29", "SALESMN", false);

            // Caption fields, lookup columns and lookup order all stop at TXN_INVNO, so every line
            // of one document shows the same values there.
            captionFieldNames = new string[] { "DOMAIN", "TXN_COMP_ID", "TXN_YEAR_ID", "TXN_INVCODE", "TXN_SEIRA", "TXN_INVNO" };

            lookupColumns.Add(new QuarofenGridColumn("DOMAIN", "Domain", 6));
            lookupColumns.Add(new QuarofenGridColumn("TXN_COMP_ID", "Εταιρία", 6));
            lookupColumns.Add(new QuarofenGridColumn("TXN_YEAR_ID", "Ετος", 6));
            lookupColumns.Add(new QuarofenGridColumn("TXN_INVCODE", "Παρ/κό", 6));
            lookupColumns.Add(new QuarofenGridColumn("TXN_SEIRA", "Σειρά", 6));
            lookupColumns.Add(new QuarofenGridColumn("TXN_INVNO", "Α/Α", 6));

            lookupOrder = "DOMAIN, TXN_COMP_ID, TXN_YEAR_ID, TXN_INVCODE, TXN_SEIRA, TXN_INVNO";
        }

        public override object Create() {
            return new FactsRec(this);
        }

        public FactsRec LoadRec(string domain, string compId, string yearId, string invCode, int seira, int invno, int lineno) {
            PrimaryKey pk = new PrimaryKey();
            pk["DOMAIN"] = domain;
            pk["TXN_COMP_ID"] = compId;
            pk["TXN_YEAR_ID"] = yearId;
            pk["TXN_INVCODE"] = invCode;
            pk["TXN_SEIRA"] = seira;
            pk["TXN_INVNO"] = invno;
            pk["TXN_LINENO"] = lineno;

            return (FactsRec)LoadRec(pk);
        }

        /// <summary>
        /// Builds the same seven-part key as LoadRec and asks the base Table whether a row with
        /// that key exists.
        /// </summary>
        public bool RecExists(string domain, string compId, string yearId, string invCode, int seira, int invno, int lineno) {
            PrimaryKey pk = new PrimaryKey();
            pk["DOMAIN"] = domain;
            pk["TXN_COMP_ID"] = compId;
            pk["TXN_YEAR_ID"] = yearId;
            pk["TXN_INVCODE"] = invCode;
            pk["TXN_SEIRA"] = seira;
            pk["TXN_INVNO"] = invno;
            pk["TXN_LINENO"] = lineno;

            return RecExists(pk);
        }

        /// <summary>
        /// Receives the stored and the target structure version. Its only work is for tables that
        /// were stored before TXN_LINENO was in the key.
        /// </summary>
        protected override void onBeforeStructureMigration(int existingVersion, int targetVersion) {
            // Only migrations from version 35 or lower act here, and only when the table
            // already exists. On a fresh database there is nothing to empty or alter.
            if (existingVersion <= 35 && database.Driver.TableExists(this.name)) {
                // The column is added only if it is missing, so running the migration a second
                // time does not fail with a duplicate column, nor empties the table again.
                if (!database.Driver.GetTableStructure(this.name).ContainsField("TXN_LINENO")) {
                    // The table is emptied before the column is added, so no earlier row remains
                    // under the wider key with a line number it never had.
                    MassDelete();

                    // Width 8 with no decimals, the same as the TXN_LINENO field declared above.
                    FieldStructure f = new FieldStructure("TXN_LINENO", FieldType.Numeric, 8, 0);
                    // The new column is added with TXN_INVNO as the reference column. TXN_INVNO is
                    // the field just before TXN_LINENO in the declared order.
                    database.Driver.AddColumn(this.name, f, "TXN_INVNO");
                }
            }
        }
    }
}

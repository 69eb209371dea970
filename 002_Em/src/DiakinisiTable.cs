using System.Windows.Forms;

using EvriRio;

using Em.Posting;

using Em.Artabl;
using Em.Artabl.Records;

namespace Em {
    /// <summary>
    /// Table "diamast" holds transfer document headers, keyed by INVCODE, SEIRA and INVNO.
    /// </summary>
    public class DiakinisiTable : Table {
        public DiakinisiTable(DatabaseWithTables database)
            : base(database) {
            name = "diamast";

            caption = "Παραστατικά Διακίνησης";

            // Document types are artabl rows with PIN_CODE 'DIA'; INVCODE is matched to PA_CODE.
            relations.Add(new Relation("artabl", "invcode", "Παραστατικό", "PIN_CODE='DIA'", "INVCODE", "PA_CODE"));

            // The relation name "Lines" is the string DiakinisiRec passes to RelatedModelList, so
            // the two must stay the same.
            relations.Add(new Relation("diatran", "Lines", "Γραμμές", string.Empty) { Links = { "INVCODE", "SEIRA", "INVNO" } });

            // po_mast points to the related document through the PO_* fields; po_mast_of goes the
            // other way and finds documents whose PO_* fields point at this one.
            relations.Add(new Relation("diamast", "po_mast", "Σχετικό παραστατικό", "") { Links = { { "PO_CODE", "INVCODE" }, { "PO_SEIRA", "SEIRA" }, { "PO_NUM", "INVNO" } } });

            relations.Add(new Relation("diamast", "po_mast_of", "Σχετικό του παραστατικού", "") { Links = { { "INVCODE", "PO_CODE" }, { "SEIRA", "PO_SEIRA" }, { "INVNO", "PO_NUM" } } });

            foreignReferences.Add(new ForeignReference(this, typeof(WarehouseArtablRec), "APXVROS", false, false));
            foreignReferences.Add(new ForeignReference(this, typeof(WarehouseArtablRec), "DIAKAPX", false, false));
            foreignReferences.Add(new ForeignReference(this, typeof(DiakinisiTypeArtablRec), "INVCODE", false, false));

            subTableRelations.Add(new SubTableRelation("INVCODE", Pin.DiakinisiTypes));
            subTableRelations.Add(new SubTableRelation("TERR", Pin.Territories));
            subTableRelations.Add(new SubTableRelation("DROM", Pin.Dromologia));
            subTableRelations.Add(new SubTableRelation("SHIPVIA", Pin.ShippingMeans));
            // PO_CODE is checked against the transfer document types, the same list as INVCODE,
            // because GetElineData loads it from there.
            subTableRelations.Add(new SubTableRelation("PO_CODE", Pin.DiakinisiTypes));
            subTableRelations.Add(new SubTableRelation("APXVROS", Pin.Warehouses));
            subTableRelations.Add(new SubTableRelation("DIAKAPX", Pin.Warehouses));

            fields.Add("INVCODE", "Παρ/κό", FieldType.CHAR, 4);
            fields.Add("SEIRA", "Σειρά", FieldType.NUMERIC, 2);
            fields.Add("INVNO", "Αριθμός", FieldType.NUMERIC, 8);
            fields.Add("INVDTE", "Ημ/νία", FieldType.DATE, 10);
            // INVTIME is CHAR(5) in the form "HH:MM"; GetElineData removes the colon.
            fields.Add("INVTIME", "Ώρα", FieldType.CHAR, 5);
            fields.Add("APXVROS", "Αποθηκευτικός χώρος", FieldType.CHAR, 4);
            fields.Add("DIAKAPX", "Αποθηκευτικός χώρος - συμβαλλόμενος", FieldType.CHAR, 4);
            fields.Add("TERR", "Περιοχή", FieldType.CHAR, 4);
            fields.Add("DROM", "Δρομολόγιο", FieldType.CHAR, 4);
            fields.Add("ORNUM", "", FieldType.CHAR, 8);
            fields.Add("ORDES", "", FieldType.CHAR, 20);
            fields.Add("REFNO", "", FieldType.CHAR, 8);
            fields.Add("SHIPVIA", "Μεταφορικό μέσο", FieldType.CHAR, 4);
            fields.Add("ORDATE", "", FieldType.DATE, 10);
            fields.Add("PO_CODE", "", FieldType.CHAR, 4);
            fields.Add("PO_NUM", "", FieldType.NUMERIC, 8);
            fields.Add("PO_SEIRA", "", FieldType.NUMERIC, 2);
            fields.Add("PO_DATE", "", FieldType.DATE, 10);
            fields.Add("DA_APO", "", FieldType.CHAR, 100);
            fields.Add("DA_PROS", "", FieldType.CHAR, 100);
            fields.Add("DA_SKOPOS", "", FieldType.CHAR, 30);
            fields.Add("SX_PARAST", "", FieldType.CHAR, 160);
            fields.Add("TOTAL_WEIGHT", "Συνολικό βάρος", FieldType.NUMERIC, 15, 5);
            fields.Add("TOTAL_VOLUME", "Συνολικός όγκος", FieldType.NUMERIC, 15, 5);
            fields.Add("INVAMT", "", FieldType.NUMERIC, 15, 2);
            fields.Add("DISCSUM", "", FieldType.NUMERIC, 15, 2);
            fields.Add("DISAMT", "", FieldType.NUMERIC, 15, 2);
            fields.Add("EPFINAL", "", FieldType.NUMERIC, 15, 2);
            fields.Add("PAIDAMT", "", FieldType.NUMERIC, 15, 2);
            fields.Add("BALANCE", "", FieldType.NUMERIC, 15, 2);
            fields.Add("DTEPAID", "", FieldType.DATE, 10);
            fields.Add("COMMID", "", FieldType.CHAR, 6);
            fields.Add("GLAREC", "", FieldType.CHAR, 15);
            fields.Add("PRTID", "", FieldType.CHAR, 1);
            fields.Add("SIGNATURE", "", FieldType.NUMERIC, 2);
            fields.Add("PRNFLAG", "", FieldType.NUMERIC, 1);
            fields.Add("CASHKEY", "Εγγραφή είσπραξης", FieldType.CHAR, 20);
            fields.Add("LOGFLAG", "", FieldType.NUMERIC, 1);
            fields.Add("EKREMEI", "", FieldType.NUMERIC, 1);
            fields.Add("LOGACNT", "", FieldType.CHAR, 15);
            fields.Add("ESEXFLAG", "", FieldType.NUMERIC, 1);
            fields.Add("REFERENCE", "Αναφορά", FieldType.CHAR, 30);
            fields.Add("NOTES", "Σχόλια", FieldType.CHAR, 65536);

            fields.Add("CREATED_BY", "Χρήστης δημιουργίας", FieldType.CHAR, 30);
            fields.Add("CREATED_AT", "Ημ/νία δημιουργίας", FieldType.DATE, 10);
            fields.Add("UPDATED_BY", "Χρήστης ενημέρωσης", FieldType.CHAR, 30);
            fields.Add("UPDATED_AT", "Ημ/νία ενημέρωσης", FieldType.DATE, 10);

            // Custom fields are added before the indexes so that they belong to the table layout.
            Em.Strategies.CustomFieldsStrategy.AddCustomFieldsToTable(this, 4, 2, 2);

            // The unique key must match the line relation links and LoadRec below.
            indexes.Add("pk", new string[] { "INVCODE", "SEIRA", "INVNO" }, true);
            indexes.Add("k1", "INVDTE", false);

            captionFieldNames = new string[] { "INVCODE", "SEIRA", "INVNO" };

            lookupColumns.Add(new QuarofenGridColumn("INVCODE", "Παρ", 4));
            lookupColumns.Add(new QuarofenGridColumn("INVDTE", "Ημ/νία", 10));
            lookupColumns.Add(new QuarofenGridColumn("SEIRA", "Σ", 2));
            lookupColumns.Add(new QuarofenGridColumn("INVNO", "Α/Α", 8, -1, HorizontalAlignment.Right));

            lookupOrder = "INVDTE DESC";
        }

        public override object Create() {
            return new DiakinisiRec(this);
        }

        /// <summary>
        /// Builds the three-part key; the result is null-casted from the base LoadRec, so it is
        /// null when no matching document is found.
        /// </summary>
        public DiakinisiRec LoadRec(string invCode, int seira, int invno) {
            PrimaryKey id = new PrimaryKey();

            id["INVCODE"] = invCode;
            id["SEIRA"] = seira;
            id["INVNO"] = invno;

            return (DiakinisiRec)LoadRec(id);
        }
    }
}

/*
 * Declares the "diamast" table of transfer document headers. It sets up relations to the document
 * type, to the lines, and to a related document in both directions, along with references, code
 * pickers, fixed and custom fields, the key and the lookup grid. Create returns DiakinisiRec, and
 * LoadRec fetches one header by its three key parts. DiakinisiRec reads the relations declared
 * here by their names.
 */
using System.Windows.Forms;

using EvriRio;


using Em.Artabl;
using Em.Artabl.Records;

namespace Em {
    public class DiakinisiTable : Table {
        public DiakinisiTable(DatabaseWithTables database)
            : base(database) {
            name = "diamast";

            caption = "Παραστατικά Διακίνησης";

            // Links INVCODE to PA_CODE in artabl, limited to rows with PIN_CODE='DIA'.
            // DiakinisiRec.RelatedInvCode reads this relation by the name "invcode".
            relations.Add(new Relation("artabl", "invcode", "Παραστατικό", "PIN_CODE='DIA'", "INVCODE", "PA_CODE"));

            // Post, ConvertQty and IsFullyConverted reach the lines through the name "Lines". The
            // three links match those of the header relation in DiakinisiLineTable.
            relations.Add(new Relation("diatran", "Lines", "Γραμμές", string.Empty) { Links = { "INVCODE", "SEIRA", "INVNO" } });

            // po_mast follows this header's PO_CODE, PO_SEIRA and PO_NUM to the header they name.
            // po_mast_of, below, goes the other way and finds the headers whose PO_* columns point
            // at this one.
            relations.Add(new Relation("diamast", "po_mast", "Σχετικό παραστατικό", "") { Links = { { "PO_CODE", "INVCODE" }, { "PO_SEIRA", "SEIRA" }, { "PO_NUM", "INVNO" } } });

            relations.Add(new Relation("diamast", "po_mast_of", "Σχετικό του παραστατικού", "") { Links = { { "INVCODE", "PO_CODE" }, { "SEIRA", "PO_SEIRA" }, { "INVNO", "PO_NUM" } } });

            foreignReferences.Add(new ForeignReference(this, typeof(WarehouseArtablRec), "APXVROS", false, false));
            foreignReferences.Add(new ForeignReference(this, typeof(WarehouseArtablRec), "DIAKAPX", false, false));
            foreignReferences.Add(new ForeignReference(this, typeof(DiakinisiTypeArtablRec), "INVCODE", false, false));

            subTableRelations.Add(new SubTableRelation("INVCODE", Pin.DiakinisiTypes));
            subTableRelations.Add(new SubTableRelation("TERR", Pin.Territories));
            subTableRelations.Add(new SubTableRelation("DROM", Pin.Dromologia));
            subTableRelations.Add(new SubTableRelation("SHIPVIA", Pin.ShippingMeans));
            // PO_CODE is picked from the same document types as INVCODE, and GetElineData relies
            // on this when it loads PO_CODE from DiakinisiTypes.
            subTableRelations.Add(new SubTableRelation("PO_CODE", Pin.DiakinisiTypes));
            subTableRelations.Add(new SubTableRelation("APXVROS", Pin.Warehouses));
            subTableRelations.Add(new SubTableRelation("DIAKAPX", Pin.Warehouses));

            fields.Add("INVCODE", "Παρ/κό", FieldType.String, 4);
            fields.Add("SEIRA", "Σειρά", FieldType.Numeric, 2);
            fields.Add("INVNO", "Αριθμός", FieldType.Numeric, 8);
            fields.Add("INVDTE", "Ημ/νία", FieldType.Date, 10);
            // Five characters fit an "HH:MM" time, and GetElineData removes the colon when it
            // builds DateAndTime.
            fields.Add("INVTIME", "Ώρα", FieldType.String, 5);
            fields.Add("APXVROS", "Αποθηκευτικός χώρος", FieldType.String, 4);
            fields.Add("DIAKAPX", "Αποθηκευτικός χώρος - συμβαλλόμενος", FieldType.String, 4);
            fields.Add("TERR", "Περιοχή", FieldType.String, 4);
            fields.Add("DROM", "Δρομολόγιο", FieldType.String, 4);
            fields.Add("ORNUM", "", FieldType.String, 8);
            fields.Add("ORDES", "", FieldType.String, 20);
            fields.Add("REFNO", "", FieldType.String, 8);
            fields.Add("SHIPVIA", "Μεταφορικό μέσο", FieldType.String, 4);
            fields.Add("ORDATE", "", FieldType.Date, 10);
            fields.Add("PO_CODE", "", FieldType.String, 4);
            fields.Add("PO_NUM", "", FieldType.Numeric, 8);
            fields.Add("PO_SEIRA", "", FieldType.Numeric, 2);
            fields.Add("PO_DATE", "", FieldType.Date, 10);
            fields.Add("DA_APO", "", FieldType.String, 100);
            fields.Add("DA_PROS", "", FieldType.String, 100);
            fields.Add("DA_SKOPOS", "", FieldType.String, 30);
            fields.Add("SX_PARAST", "", FieldType.String, 160);
            fields.Add("TOTAL_WEIGHT", "Συνολικό βάρος", FieldType.Numeric, 15, 5);
            fields.Add("TOTAL_VOLUME", "Συνολικός όγκος", FieldType.Numeric, 15, 5);
            fields.Add("INVAMT", "", FieldType.Numeric, 15, 2);
            fields.Add("DISCSUM", "", FieldType.Numeric, 15, 2);
            fields.Add("DISAMT", "", FieldType.Numeric, 15, 2);
            fields.Add("EPFINAL", "", FieldType.Numeric, 15, 2);
            fields.Add("PAIDAMT", "", FieldType.Numeric, 15, 2);
            fields.Add("BALANCE", "", FieldType.Numeric, 15, 2);
            fields.Add("DTEPAID", "", FieldType.Date, 10);
            fields.Add("COMMID", "", FieldType.String, 6);
            fields.Add("GLAREC", "", FieldType.String, 15);
            fields.Add("PRTID", "", FieldType.String, 1);
            fields.Add("SIGNATURE", "", FieldType.Numeric, 2);
            fields.Add("PRNFLAG", "", FieldType.Numeric, 1);
            fields.Add("CASHKEY", "Εγγραφή είσπραξης", FieldType.String, 20);
            fields.Add("LOGFLAG", "", FieldType.Numeric, 1);
            fields.Add("EKREMEI", "", FieldType.Numeric, 1);
            fields.Add("LOGACNT", "", FieldType.String, 15);
            fields.Add("ESEXFLAG", "", FieldType.Numeric, 1);
            fields.Add("REFERENCE", "Αναφορά", FieldType.String, 30);
            fields.Add("NOTES", "Σχόλια", FieldType.String, 65536);

            fields.Add("CREATED_BY", "Χρήστης δημιουργίας", FieldType.String, 30);
            fields.Add("CREATED_AT", "Ημ/νία δημιουργίας", FieldType.Date, 10);
            fields.Add("UPDATED_BY", "Χρήστης ενημέρωσης", FieldType.String, 30);
            fields.Add("UPDATED_AT", "Ημ/νία ενημέρωσης", FieldType.Date, 10);

            // Custom field columns are added to the same field list as the fixed columns, before
            // the indexes are declared.
            Em.Strategies.CustomFieldsStrategy.AddCustomFieldsToTable(this, 4, 2, 2);

            // The header key is INVCODE, SEIRA and INVNO. Each line repeats these three columns
            // and adds LINENO to make its own key.
            indexes.Add("pk", new string[] { "INVCODE", "SEIRA", "INVNO" }, true);
            indexes.Add("k1", "INVDTE", false);

            // The same three key columns serve as the record's caption fields.
            captionFieldNames = new string[] { "INVCODE", "SEIRA", "INVNO" };

            lookupColumns.Add(new QuarofenGridColumn("INVCODE", "Παρ", 4));
            lookupColumns.Add(new QuarofenGridColumn("INVDTE", "Ημ/νία", 10));
            lookupColumns.Add(new QuarofenGridColumn("SEIRA", "Σ", 2));
            lookupColumns.Add(new QuarofenGridColumn("INVNO", "Α/Α", 8, -1, HorizontalAlignment.Right));

            // The lookup grid lists the newest documents first.
            lookupOrder = "INVDTE DESC";
        }

        public override object Create() {
            return new DiakinisiRec(this);
        }

        /// <summary>
        /// Fills a PrimaryKey with the column names used in the "pk" index. The base LoadRec result
        /// is cast to DiakinisiRec, and a null from that call stays null through the cast.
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

/*
 * Defines the schema of the parmast table, whose rows are production documents keyed by code,
 * series and number. The constructor registers relations, code-list columns, foreign references,
 * fields, indexes and lookup grid columns, and Create and LoadRec hand back ParagogiRec instances.
 * Lines come from partran on the same three key columns. Two self-relations tie a document to
 * another one through its PO_* columns and back. When a structure migration crosses version 46,
 * every existing row is rewritten once to fill the keyboard neutral search column.
 */
using System;
using EvriRio;

namespace Em
{
    public class ParagogiTable : Table
    {
        public ParagogiTable(DatabaseWithTables database) : base(database)
        {
            name = "parmast";
            caption = "Παραστατικά Παραγωγής";

            // The type relation looks only at artabl rows whose PIN_CODE is 'PAR', matching this
            // table's INVCODE against their PA_CODE.
            relations.Add(
                new Relation("artabl", "invcode", "Παραστατικό",
                    "PIN_CODE='PAR'", "INVCODE", "PA_CODE"));
            // Lines link column for column on INVCODE, SEIRA and INVNO; unlike the axline lines
            // there is no master table or date filter.
            Relation rel = new Relation("partran", "Lines", "Γραμμές", "");
            rel.Links.Add("INVCODE");
            rel.Links.Add("SEIRA");
            rel.Links.Add("INVNO");
            relations.Add(rel);
            // po_mast follows this row's PO_CODE, PO_SEIRA and PO_NUM to the key of another
            // parmast row.
            rel = new Relation("parmast", "po_mast", "Σχετικό παραστατικό", "");
            rel.Links.Add("PO_CODE", "INVCODE");
            rel.Links.Add("PO_SEIRA", "SEIRA");
            rel.Links.Add("PO_NUM", "INVNO");
            relations.Add(rel);
            // po_mast_of is the reverse of po_mast: it finds the rows whose PO_* columns hold this
            // row's key.
            rel = new Relation("parmast", "po_mast_of", "Σχετικό του παραστατικού", "");
            rel.Links.Add("INVCODE", "PO_CODE");
            rel.Links.Add("SEIRA", "PO_SEIRA");
            rel.Links.Add("INVNO", "PO_NUM");
            relations.Add(rel);
            // Links the compound item column PAR_ITEM to the ITEM column of arinvt.
            relations.Add(
                new Relation("arinvt", "comp_prd", "Σύνθετο είδος", "", "PAR_ITEM", "ITEM"));


            // Each entry ties a column to a code list; INVCODE and PO_CODE both use the production
            // type list, so a related document's code is checked against the same list.
            subTableRelations.Add(new SubTableRelation("INVCODE", Em.Artabl.Pin.ParagogiTypes));
            subTableRelations.Add(new SubTableRelation("TERR",  Em.Artabl.Pin.Territories));
            subTableRelations.Add(new SubTableRelation("DROM",  Em.Artabl.Pin.Dromologia));
            subTableRelations.Add(new SubTableRelation("SHIPVIA",  Em.Artabl.Pin.ShippingMeans));
            subTableRelations.Add(new SubTableRelation("PO_CODE",  Em.Artabl.Pin.ParagogiTypes));
            subTableRelations.Add(new SubTableRelation("APXVROS",  Em.Artabl.Pin.Warehouses));
            subTableRelations.Add(new SubTableRelation("PAR_DIM_COLOR",  Em.Artabl.Pin.ItemColors));
            subTableRelations.Add(new SubTableRelation("PAR_DIM_SIZE",  Em.Artabl.Pin.ItemSizes));
            subTableRelations.Add(new SubTableRelation("PAR_DIM_3D",  Em.Artabl.Pin.Item3dDim));


            // Every reference here passes false, false and no condition, so none of them splits
            // rows by a filter the way the payment table does.
            foreignReferences.Add(new ForeignReference(this, typeof(Em.Artabl.Records.WarehouseArtablRec), "APXVROS", false, false, null));
            foreignReferences.Add(new ForeignReference(this, typeof(Em.Artabl.Records.ParagogiTypeArtablRec), "INVCODE", false, false, null));
            foreignReferences.Add(new ForeignReference(this, typeof(ItemRec), "PAR_ITEM", false, false, null));
            foreignReferences.Add(new ForeignReference(this, typeof(RecipeRec), "COOKNO", false, false, null));
            foreignReferences.Add(new ForeignReference(this, typeof(Em.Artabl.Records.ItemDimensionColorArtablRec), "PAR_DIM_COLOR", false, false, null));
            foreignReferences.Add(new ForeignReference(this, typeof(Em.Artabl.Records.ItemDimensionSizeArtablRec), "PAR_DIM_SIZE", false, false, null));
            foreignReferences.Add(new ForeignReference(this, typeof(Em.Artabl.Records.ItemDimension3dArtablRec), "PAR_DIM_3D", false, false, null));


            // Sizes bound what fits: a 4-character code, a 2-digit series and an 8-digit number
            // form the primary key.
            fields.Add("INVCODE", "Παρ/κό", FieldType.String, 4, 0);
            fields.Add("SEIRA", "Σειρά", FieldType.Numeric, 2, 0);
            fields.Add("INVNO", "Αριθμός", FieldType.Numeric, 8, 0);
			fields.Add("INVDTE", "Ημ/νία", FieldType.Date, 10, 0);
			fields.Add("INVTIME", "Ώρα", FieldType.String, 5, 0);
            // KB_NEUTRAL_SEARCH is the column that migrateKbNeutralSearch refills on each row.
            fields.Add("KB_NEUTRAL_SEARCH", "Keyboard neutral δεδομένα αναζήτησης", FieldType.String, 250, 0);

            fields.Add("APXVROS", "Αποθηκευτικός χώρος", FieldType.String, 4, 0);
            fields.Add("TERR", "Περιοχή", FieldType.String, 4, 0);
			fields.Add("DROM", "Δρομολόγιο", FieldType.String, 4, 0);
			fields.Add("ORNUM", "", FieldType.String, 8, 0);
			fields.Add("ORDES", "", FieldType.String, 20, 0);
			fields.Add("REFNO", "", FieldType.String, 8, 0);
			fields.Add("SHIPVIA", "Μεταφορικό μέσο", FieldType.String, 4, 0);
			fields.Add("ORDATE", "", FieldType.Date, 10, 0);
			fields.Add("PO_CODE", "", FieldType.String, 4, 0);
			fields.Add("PO_NUM", "", FieldType.Numeric, 8, 0);
			fields.Add("PO_SEIRA", "", FieldType.Numeric, 2, 0);
			fields.Add("PO_DATE", "", FieldType.Date, 10, 0);

			fields.Add("DA_APO", "", FieldType.String, 100, 0);
			fields.Add("DA_PROS", "", FieldType.String, 100, 0);
			fields.Add("DA_SKOPOS", "", FieldType.String, 30, 0);
			fields.Add("SX_PARAST", "", FieldType.String, 160, 0);
			fields.Add("COOKNO", "Κωδ.Συνταγής", FieldType.String, 32, 0);
			fields.Add("COOK_DESCRIP", "Περιγραφή συνταγής", FieldType.String, 250, 0);
			fields.Add("PAR_ITEM", "Κωδ.Είδους", FieldType.String, 32, 0);
			fields.Add("PAR_LOT_ID", "Αρ. Παρτίδας Σύνθετου", FieldType.String, 18, 0);
			fields.Add("PAR_SERIALNUMS_LIST", "Σειριακοί αριθμοί σύνθετου (με κόμμα)", FieldType.String, 4096, 0);
			fields.Add("PAR_DESCRIP", "Περιγραφή", FieldType.String, 250, 0);
			// Prices carry 4 decimals and quantities 3, while the amount columns below keep 2.
			fields.Add("PAR_PRICE", "", FieldType.Numeric, 15, 4);
			fields.Add("PAR_QTY", "", FieldType.Numeric, 15, 3);
			fields.Add("PAR_QTY1", "", FieldType.Numeric, 15, 3);
			fields.Add("PAR_EXTPRICE", "", FieldType.Numeric, 15, 4);
            fields.Add("PAR_DIM_COLOR", "Χρώμα", FieldType.String, 4, 0);
            fields.Add("PAR_DIM_SIZE", "Μέγεθος", FieldType.String, 4, 0);
            fields.Add("PAR_DIM_3D", "Διαστ.3", FieldType.String, 4, 0);
            fields.Add("TOTAL_WEIGHT", "Συνολικό βάρος", FieldType.Numeric, 15, 5);
            fields.Add("TOTAL_VOLUME", "Συνολικός όγκος", FieldType.Numeric, 15, 5);

            fields.Add("INVAMT", "", FieldType.Numeric, 15, 2);
            fields.Add("DISCSUM", "", FieldType.Numeric, 15, 2);
            fields.Add("DISAMT", "", FieldType.Numeric, 15, 2);
            fields.Add("EPFINAL", "", FieldType.Numeric, 15, 2);

			fields.Add("PAIDAMT", "", FieldType.Numeric, 15, 2);
			fields.Add("BALANCE", "", FieldType.Numeric, 15, 2);
			fields.Add("DTEPAID", "", FieldType.Date, 10, 0);

			fields.Add("COMMID", "", FieldType.String, 6, 0);
			fields.Add("GLAREC", "", FieldType.String, 15, 0);
			fields.Add("PRTID", "", FieldType.String, 1, 0);
			fields.Add("SIGNATURE", "", FieldType.Numeric, 2, 0);
			fields.Add("PRNFLAG", "", FieldType.Numeric, 1, 0);
			fields.Add("CASHKEY", "Εγγραφή είσπραξης", FieldType.String, 10, 0);
			fields.Add("LOGFLAG", "", FieldType.Numeric, 1, 0);
			fields.Add("EKREMEI", "", FieldType.Numeric, 1, 0);
			fields.Add("LOGACNT", "", FieldType.String, 15, 0);
            fields.Add("ESEXFLAG", "", FieldType.Numeric, 1, 0);
            fields.Add("REFERENCE", "Αναφορά", FieldType.String, 30, 0);
            fields.Add("NOTES", "Σχόλια", FieldType.String, 65536, 0);     //CHAR 65536  !!!!
            fields.Add("CREATED_BY", "Χρήστης δημιουργίας", FieldType.String, 30, 0);
            fields.Add("CREATED_AT", "Ημ/νία δημιουργίας", FieldType.Date, 10, 0);
            fields.Add("UPDATED_BY", "Χρήστης ενημέρωσης", FieldType.String, 30, 0);
            fields.Add("UPDATED_AT", "Ημ/νία ενημέρωσης", FieldType.Date, 10, 0);

            // Adds the shared custom fields after the fixed columns, with the same arguments the
            // payment table uses.
            Em.Strategies.CustomFieldsStrategy.AddCustomFieldsToTable(this, 4, 2, 2);

            // The unique pk index backs LoadRec's three-column key, so a duplicate code, series
            // and number is refused; k1 and k2 serve date and item lookups.
            indexes.Add("pk", new string[] { "INVCODE", "SEIRA", "INVNO" }, true);
            indexes.Add("k1", "INVDTE", false);
            indexes.Add("k2", "PAR_ITEM", false);

            captionFieldNames = new string[] { "INVCODE", "SEIRA", "INVNO" };

            lookupColumns.Add(new QuarofenGridColumn("INVCODE", "Παρ", 4));
			lookupColumns.Add(new QuarofenGridColumn("INVDTE", "Ημ/νία", 10));
			lookupColumns.Add(new QuarofenGridColumn("PAR_ITEM", "Είδος", 15));
			lookupColumns.Add(new QuarofenGridColumn("PAR_DESCRIP", "Περιγραφή", 30));
			lookupColumns.Add(new QuarofenGridColumn("SEIRA", "Σ", 2));
			lookupColumns.Add(new QuarofenGridColumn("INVNO", "Α/Α", 8, -1, System.Windows.Forms.HorizontalAlignment.Right));
            // Lookup lists show the newest documents first.
            lookupOrder = "INVDTE DESC";
        }

        public override object Create()
        {
            return new ParagogiRec(this);
        }

        /// <summary>
        /// Key column names must match the pk index, e.g. LoadRec("PR01", 1, 120) builds INVCODE
        /// "PR01", SEIRA 1, INVNO 120.
        /// </summary>
        public ParagogiRec LoadRec(string invCode, int seira, int invno)
        {
            PrimaryKey pk = new PrimaryKey();
            pk["INVCODE"] = invCode;
            pk["SEIRA"] = seira;
            pk["INVNO"] = invno;
            return (ParagogiRec)base.LoadRec(pk);
        }

        /// <summary>
        /// The base migration runs first; the search column is filled only when the upgrade crosses
        /// version 46, e.g. 45 to 47 runs it, while 46 to 47 or 40 to 45 do not.
        /// </summary>
        protected override void onAfterStructureMigration(int existingVersion, int targetVersion)
        {
            base.onAfterStructureMigration(existingVersion, targetVersion);
            if (existingVersion < 46 && targetVersion >= 46)
            {
                migrateKbNeutralSearch();
            }
        }

        /// <summary>
        /// Loads every row by identity and saves only the KB_NEUTRAL_SEARCH column, one record at a
        /// time, so the time grows with table size.
        /// </summary>
        private void migrateKbNeutralSearch()
        {
            foreach (PrimaryKey pk in this.LoadIdentities(null, null))
            {
                ParagogiRec rec = (ParagogiRec)base.LoadRec(pk);
                rec.Update(new String[] { "KB_NEUTRAL_SEARCH" });
            }
        }
    }
}

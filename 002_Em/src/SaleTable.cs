/*
 * Defines the armast sales table: its columns, indexes, lookup grid, joins to related tables and
 * the record type it creates. The constructor sets all of this up once by filling collections
 * inherited from Table, and the base class works from them. A sale is keyed by the triple INVCODE,
 * SEIRA, INVNO. The primary index, the caption fields, the lines and notes relations and LoadRec
 * all use that same triple. After a structure migration that crosses version 46, every stored sale
 * is rewritten once so its KB_NEUTRAL_SEARCH column gets a value.
 */
using Em.Artabl;
using Em.Strategies;
using EvriRio;
using System;
using System.Windows.Forms;
namespace Em
{
    public class SaleTable : Table
    {
        /// <summary>
        /// Fields are added in a fixed sequence. The custom fields go in between UPDATED_AT and
        /// ELINE, so ELINE always comes after them.
        /// </summary>
        public SaleTable(DatabaseWithTables database) : base(database)
        {
            name = "armast";
            caption = "Πωλήσεις";
            // The document-type relation reads artabl rows limited by PIN_CODE='PVL' and matches
            // this table's INVCODE against PA_CODE there.
            relations.Add(new Relation("artabl", "invcode", "Παραστατικό", "PIN_CODE='PVL'", "INVCODE", "PA_CODE"));
            // Both this relation and the next reach arcust. This one joins on CUSTNO, while
            // cust_fob joins this table's FOB to the customer's CUSTNO, so one sale can refer to
            // two different customers.
            relations.Add(new Relation("arcust", "cust", "Πελάτης (Τιμ)", "", "CUSTNO"));
            relations.Add(new Relation("arcust", "cust_fob", "Πελάτης (Αποστ)", "", "FOB", "CUSTNO"));
            // Lines join artran on all three key fields. Leaving one out would also match lines
            // that belong to other series or numbers under the same document code.
            var r = new Relation("artran", "Lines", "Γραμμές", "");
            r.Links.Add("INVCODE");
            r.Links.Add("SEIRA");
            r.Links.Add("INVNO");
            relations.Add(r);
            // Σχετικό παραστατικό
            r = new Relation("armast", "po_mast", "Σχετικό παραστατικό", "");
            // The PO_* fields are joined to another sale's INVCODE, SEIRA and INVNO.
            r.Links.Add("PO_CODE", "INVCODE");
            r.Links.Add("PO_SEIRA", "SEIRA");
            r.Links.Add("PO_NUM", "INVNO");
            relations.Add(r);
            // Σχετικό του παραστατικού
            r = new Relation("armast", "po_mast_of", "Σχετικό του παραστατικού", "");
            r.Links.Add("INVCODE", "PO_CODE");
            r.Links.Add("SEIRA", "PO_SEIRA");
            r.Links.Add("INVNO", "PO_NUM");
            relations.Add(r);
            // Σχόλια
            r = new Relation("arnote", "notes", "Σχόλια", "FILEFLAG = 1");
            r.Links.Add("INVCODE");
            r.Links.Add("SEIRA");
            r.Links.Add("INVNO");
            relations.Add(r);
            // Each code column is tied to a subtable kind from Artabl.Pin. PO_CODE uses the same
            // kind as INVCODE because both hold sale document codes.
            subTableRelations.Add(new SubTableRelation("INVCODE", Artabl.Pin.SaleTypes));
            subTableRelations.Add(new SubTableRelation("SALESMN", Artabl.Pin.Salesmen));
            subTableRelations.Add(new SubTableRelation("TERR", Artabl.Pin.Territories));
            subTableRelations.Add(new SubTableRelation("DROM", Artabl.Pin.Dromologia));
            subTableRelations.Add(new SubTableRelation("PRAKTOREIO", Artabl.Pin.Praktoreia));
            subTableRelations.Add(new SubTableRelation("SHIPVIA", Artabl.Pin.ShippingMeans));
            subTableRelations.Add(new SubTableRelation("PTERMS", Artabl.Pin.PaymentTerms));
            subTableRelations.Add(new SubTableRelation("PO_CODE", Artabl.Pin.SaleTypes));
            // CUSTNO and FOB each get two references, split by the PRNFLAG filter (<> 0 versus =
            // 0). Within each pair the two differ only in the fifth argument.
            foreignReferences.Add(new ForeignReference(this, typeof(CustomerRec), "CUSTNO", false, false, "PRNFLAG <> 0"));
            foreignReferences.Add(new ForeignReference(this, typeof(CustomerRec), "CUSTNO", false, true, "PRNFLAG = 0"));
            foreignReferences.Add(new ForeignReference(this, typeof(CustomerRec), "FOB", false, false, "PRNFLAG <> 0"));
            foreignReferences.Add(new ForeignReference(this, typeof(CustomerRec), "FOB", false, true, "PRNFLAG = 0"));
            // The document-type reference on INVCODE has no filter, so it applies whatever the
            // PRNFLAG value is.
            foreignReferences.Add(new ForeignReference(this, typeof(Artabl.Records.SalesTypeArtablRec), "INVCODE", false, false, null));
            // Numeric columns can take an extra trailing count. For example, DISC is declared 11,
            // 8, while the money columns further down are 15, 2.
            fields.Add("INVCODE", "Παρ/κό", FieldType.String, 4);
            fields.Add("SEIRA", "Σειρά", FieldType.Numeric, 2);
            fields.Add("INVNO", "Αριθμός", FieldType.Numeric, 8);
            fields.Add("INVDTE", "Ημ/νία", FieldType.Date, 10);
            fields.Add("INVTIME", "Ώρα", FieldType.String, 5);
            fields.Add("CUSTNO", "Κωδ.Πελάτη", FieldType.String, 20);
            fields.Add("COMPANY", "Επωνυμία", FieldType.String, 100);
            // This column is filled for existing rows by the version 46 migration in
            // onAfterStructureMigration.
            fields.Add("KB_NEUTRAL_SEARCH", "Keyboard neutral δεδομένα αναζήτησης", FieldType.String, 250);
            fields.Add("PRICECODE", "", FieldType.String, 1);
            fields.Add("SALESMN", "Πωλητής", FieldType.String, 4);
            fields.Add("TERR", "Περιοχή", FieldType.String, 4);
            fields.Add("DROM", "Δρομολόγιο", FieldType.String, 4);
            fields.Add("PRAKTOREIO", "Πρακτορείο", FieldType.String, 4);
            fields.Add("ORNUM", "", FieldType.String, 8);
            fields.Add("ORDES", "", FieldType.String, 20);
            fields.Add("REFNO", "", FieldType.String, 8);
            fields.Add("DISC", "Εκπτωση", FieldType.Numeric, 11, 8);
            fields.Add("SHIPVIA", "Μεταφορικό μέσο", FieldType.String, 4);
            fields.Add("FOB", "", FieldType.String, 15);
            fields.Add("PTERMS", "", FieldType.String, 4);
            fields.Add("ORDATE", "", FieldType.Date, 10);
            fields.Add("VAT_EXEMPTION", "Απαλλαγή ΦΠΑ", FieldType.String, 10);
            fields.Add("INSTNO", "Κωδ. Εγκατάστασης", FieldType.String, 10);
            fields.Add("WORKNOTE_FK", "Δελτίο εργασίας", FieldType.String, 20);
            fields.Add("MANUAL_TOTALS", "Χειροκίνητα σύνολα", FieldType.String, 1);
            fields.Add("INTRASTAT_TXN_TYPE", "Intrastat Φύση συναλλαγής", FieldType.String, 2);
            fields.Add("INTRASTAT_TRANSFER_TYPE", "Intrastat τρόπος μεταφοράς", FieldType.String, 1);
            fields.Add("INTRASTAT_DATE", "Intrastat Ημ/νία", FieldType.Date, 10);
            fields.Add("INTRASTAT_TRIANGULAR", "Intrastat Τριγωνική Πώληση", FieldType.String, 1);
            fields.Add("INTRASTAT_EXPENSES", "Intrastat Εξοδα", FieldType.Numeric, 15, 2);
            fields.Add("INTRASTAT_STATISTIC_VALUE", "Intrastat Στατιστική Αξία", FieldType.Numeric, 15, 2);
            // Tax and net-value amounts are held in eight numbered slots each, with EP-prefixed
            // counterparts. Any code that builds these names from an index must keep the index
            // within 1 to 8.
            fields.Add("TAX1", "ΦΠΑ 1", FieldType.Numeric, 15, 2);
            fields.Add("TAX2", "ΦΠΑ 2", FieldType.Numeric, 15, 2);
            fields.Add("TAX3", "ΦΠΑ 3", FieldType.Numeric, 15, 2);
            fields.Add("TAX4", "ΦΠΑ 4", FieldType.Numeric, 15, 2);
            fields.Add("TAX5", "ΦΠΑ 5", FieldType.Numeric, 15, 2);
            fields.Add("TAX6", "ΦΠΑ 6", FieldType.Numeric, 15, 2);
            fields.Add("TAX7", "ΦΠΑ 7", FieldType.Numeric, 15, 2);
            fields.Add("TAX8", "ΦΠΑ 8", FieldType.Numeric, 15, 2);
            fields.Add("SUB1", "Κ.Αξία 1", FieldType.Numeric, 15, 2);
            fields.Add("SUB2", "Κ.Αξία 2", FieldType.Numeric, 15, 2);
            fields.Add("SUB3", "Κ.Αξία 3", FieldType.Numeric, 15, 2);
            fields.Add("SUB4", "Κ.Αξία 4", FieldType.Numeric, 15, 2);
            fields.Add("SUB5", "Κ.Αξία 5", FieldType.Numeric, 15, 2);
            fields.Add("SUB6", "Κ.Αξία 6", FieldType.Numeric, 15, 2);
            fields.Add("SUB7", "Κ.Αξία 7", FieldType.Numeric, 15, 2);
            fields.Add("SUB8", "Κ.Αξία 8", FieldType.Numeric, 15, 2);
            fields.Add("EPTAX1", "ΦΠΑ Επιβ. 1", FieldType.Numeric, 15, 2);
            fields.Add("EPTAX2", "ΦΠΑ Επιβ. 2", FieldType.Numeric, 15, 2);
            fields.Add("EPTAX3", "ΦΠΑ Επιβ. 3", FieldType.Numeric, 15, 2);
            fields.Add("EPTAX4", "ΦΠΑ Επιβ. 4", FieldType.Numeric, 15, 2);
            fields.Add("EPTAX5", "ΦΠΑ Επιβ. 5", FieldType.Numeric, 15, 2);
            fields.Add("EPTAX6", "ΦΠΑ Επιβ. 6", FieldType.Numeric, 15, 2);
            fields.Add("EPTAX7", "ΦΠΑ Επιβ. 7", FieldType.Numeric, 15, 2);
            fields.Add("EPTAX8", "ΦΠΑ Επιβ. 8", FieldType.Numeric, 15, 2);
            fields.Add("EPSUB1", "Κ.Αξία Επιβ. 1", FieldType.Numeric, 15, 2);
            fields.Add("EPSUB2", "Κ.Αξία Επιβ. 2", FieldType.Numeric, 15, 2);
            fields.Add("EPSUB3", "Κ.Αξία Επιβ. 3", FieldType.Numeric, 15, 2);
            fields.Add("EPSUB4", "Κ.Αξία Επιβ. 4", FieldType.Numeric, 15, 2);
            fields.Add("EPSUB5", "Κ.Αξία Επιβ. 5", FieldType.Numeric, 15, 2);
            fields.Add("EPSUB6", "Κ.Αξία Επιβ. 6", FieldType.Numeric, 15, 2);
            fields.Add("EPSUB7", "Κ.Αξία Επιβ. 7", FieldType.Numeric, 15, 2);
            fields.Add("EPSUB8", "Κ.Αξία Επιβ. 8", FieldType.Numeric, 15, 2);
            fields.Add("KENA_SUB", "Καθ. Αξία κενών", FieldType.Numeric, 15, 2);
            fields.Add("KENA_TAX", "Αξία ΦΠΑ κενών", FieldType.Numeric, 15, 2);
            fields.Add("KRATISEIS_SUB", "Aξία κρατήσεων", FieldType.Numeric, 15, 2);
            fields.Add("PARAKRAT_SUB", "Καθ. Αξία παρακράτησης", FieldType.Numeric, 15, 2);
            fields.Add("PARAKRAT_TAX", "Αξία ΦΠΑ παρακράτησης", FieldType.Numeric, 15, 2);
            fields.Add("TOTAL_WEIGHT", "Συνολικό βάρος", FieldType.Numeric, 15, 5);
            fields.Add("TOTAL_VOLUME", "Συνολικός όγκος", FieldType.Numeric, 15, 5);
            fields.Add("INVAMT", "", FieldType.Numeric, 15, 2);
            fields.Add("DISCSUM", "", FieldType.Numeric, 15, 2);
            fields.Add("DISAMT", "", FieldType.Numeric, 15, 2);
            fields.Add("EPFINAL", "", FieldType.Numeric, 15, 2);
            fields.Add("PAIDAMT", "", FieldType.Numeric, 15, 2);
            fields.Add("BALANCE", "", FieldType.Numeric, 15, 2);
            fields.Add("PREV_BAL", "Προηγούμενο υπόλοιπο", FieldType.Numeric, 15, 2);
            fields.Add("DTEPAID", "", FieldType.Date, 10);
            fields.Add("COMMID", "", FieldType.String, 6);
            fields.Add("GLAREC", "", FieldType.String, 15);
            fields.Add("PRTID", "", FieldType.String, 1);
            fields.Add("SIGNATURE", "", FieldType.Numeric, 2);
            fields.Add("PRNFLAG", "", FieldType.Numeric, 1);
            fields.Add("CASHKEY", "Εγγραφή είσπραξης", FieldType.String, 20);
            fields.Add("PO_CODE", "", FieldType.String, 4);
            fields.Add("PO_NUM", "", FieldType.Numeric, 8);
            fields.Add("PO_SEIRA", "", FieldType.Numeric, 2);
            fields.Add("PO_DATE", "", FieldType.Date, 10);
            fields.Add("FUEL_CODE", "", FieldType.String, 4);
            fields.Add("FUEL_NUM", "", FieldType.Numeric, 8);
            fields.Add("FUEL_SEIRA", "", FieldType.String, 4);
            fields.Add("DA_APO", "", FieldType.String, 100);
            fields.Add("DA_PROS", "", FieldType.String, 100);
            fields.Add("DA_SKOPOS", "", FieldType.String, 30);
            fields.Add("LOGFLAG", "", FieldType.Numeric, 1);
            fields.Add("SX_PARAST", "", FieldType.String, 160);
            fields.Add("EKREMEI", "", FieldType.Numeric, 1);
            fields.Add("LOGACNT", "", FieldType.String, 15);
            fields.Add("ESEXFLAG", "", FieldType.Numeric, 1);
            fields.Add("NOTES", "Σχόλια", FieldType.String, 65536);
            fields.Add("CREATED_BY", "Χρήστης δημιουργίας", FieldType.String, 30);
            fields.Add("CREATED_AT", "Ημ/νία δημιουργίας", FieldType.Date, 10);
            fields.Add("UPDATED_BY", "Χρήστης ενημέρωσης", FieldType.String, 30);
            fields.Add("UPDATED_AT", "Ημ/νία ενημέρωσης", FieldType.Date, 10);
            // The custom fields are appended here, so their position in the field list falls
            // between UPDATED_AT and ELINE.
            CustomFieldsStrategy.AddCustomFieldsToTable(this, 4, 2, 2);
            fields.Add("ELINE", "", FieldType.String, 400);
            // The pk index is flagged true, unlike k1 and k2. It covers the same three-field key
            // that LoadRec fills and that the lines, notes and po_mast relations join on, so
            // changing the key means changing all of them together.
            indexes.Add("pk", new string[] { "INVCODE", "SEIRA", "INVNO" }, true);
            indexes.Add("k1", "CUSTNO");
            indexes.Add("k2", "INVDTE");
            // A record's caption is built from the same three key fields.
            captionFieldNames = new string[] { "INVCODE", "SEIRA", "INVNO" };
            lookupColumns.Add(new QuarofenGridColumn("INVCODE", "Παρ", 4));
            lookupColumns.Add(new QuarofenGridColumn("INVDTE", "Ημ/νία", 10));
            lookupColumns.Add(new QuarofenGridColumn("CUSTNO", "Πελάτης", 10));
            lookupColumns.Add(new QuarofenGridColumn("COMPANY", "Επωνυμία", 35));
            lookupColumns.Add(new QuarofenGridColumn("SEIRA", "Σ", 2));
            // INVNO and INVAMT pass a decimal count (0 and 2) and are right-aligned. The other
            // lookup columns use only name, caption and width.
            lookupColumns.Add(new QuarofenGridColumn("INVNO", "Α/Α", 8, 0, HorizontalAlignment.Right));
            lookupColumns.Add(new QuarofenGridColumn("INVAMT", "Ποσό", 12, 2, HorizontalAlignment.Right));
            // The lookup lists the newest sales first.
            lookupOrder = "INVDTE DESC";
        }
        /// <summary>
        /// Records of this table are always created as SaleRec bound to this table. The cast in
        /// LoadRec below depends on that.
        /// </summary>
        public override object Create() { return new SaleRec(this); }
        /// <summary>
        /// Builds a PrimaryKey from the three key parts and delegates to the base LoadRec. The
        /// result is cast to SaleRec.
        /// </summary>
        public SaleRec LoadRec(string invCode, int seira, int invno)
        {
            var primaryKey = new PrimaryKey();
            primaryKey["INVCODE"] = invCode;
            primaryKey["SEIRA"] = seira;
            primaryKey["INVNO"] = invno;
            return (SaleRec)LoadRec(primaryKey);
        }
        protected override void onAfterStructureMigration(int existingVersion, int targetVersion)
        // This method is called after a structure modification has been carried out for
        // this table.
        // Place code here to complete a structure migration.
        {
            base.onAfterStructureMigration(existingVersion, targetVersion);
            // The migration runs only when the upgrade crosses version 46. For example, going from
            // 45 to 47 runs it, but going from 46 to 47, or from 40 to 45, does not.
            if (existingVersion < 46 && targetVersion >= 46)
                migrateKbNeutralSearch();
        }
        private void migrateKbNeutralSearch()
        {
            // Each identity is loaded and written back one record at a time. The run therefore
            // costs one load and one update per stored sale.
            foreach (PrimaryKey id in LoadIdentities())
            {
                var rec = LoadRec(id);
                // Only the KB_NEUTRAL_SEARCH column is written, with whatever value the loaded
                // record supplies during Update. Every other column is left as stored.
                rec.Update(new string[] { "KB_NEUTRAL_SEARCH" });
            }
        }
    }
}

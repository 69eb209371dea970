/*
 * Describes the purchase-document table "apmast" to the EvriRio table layer. The constructor
 * builds the whole definition at once: relations to other tables, lookup sub-tables, foreign
 * references, columns, indexes and the lookup grid. A purchase is keyed by INVCODE, SEIRA and
 * INVNO together. That triple is reused by the pk index, the caption fields, LoadRec and the
 * relations to lines and notes. Create is the factory that binds each PurchRec to this table, and
 * LoadRec casts its result back to that type. After a structure migration that crosses version 46,
 * every stored purchase is reloaded and updated for KB_NEUTRAL_SEARCH.
 */
using System;
using System.Windows.Forms;
using EvriRio;

namespace Em
{
	/// <summary>
	/// Table αγορών
	/// </summary>
	public class PurchTable : Table
	{
		public PurchTable(DatabaseWithTables database) : base (database)
		{
			// The stored table name "apmast" is also the target of the po_mast and po_mast_of
			// relations below, which makes those two relations point back into this same table.
			this.name = "apmast";
			this.caption = "Αγορές";

			// Where a relation gives two field names, the pattern of the po_mast links suggests
			// this table's field comes first and the target's second. Read that way, this relation
			// joins INVCODE to artabl's PA_CODE and keeps only rows with PIN_CODE='AGR'.
			this.relations.Add(new Relation("artabl", "invcode", "Παραστατικό", "PIN_CODE='AGR'", "INVCODE", "PA_CODE"));
			// Two relations reach apvend. "vend" joins on VENDNO on both sides. "vend_fob" joins
			// this table's FOB to the vendor's VENDNO, so FOB holds a second vendor code.
			this.relations.Add(new Relation("apvend", "vend", "Προμηθευτής (Τιμ)", "", "VENDNO"));
			this.relations.Add(new Relation("apvend", "vend_fob", "Προμηθευτής (Αποστ)", "", "FOB", "VENDNO"));
			// "Lines" reaches aptran through the full three-part key. A link given a single name
			// uses the same column on both sides.
			Relation r = new Relation("aptran", "Lines", "Γραμμές", "");
			r.Links.Add("INVCODE");
			r.Links.Add("SEIRA");
			r.Links.Add("INVNO");
			this.relations.Add(r);
			// po_mast follows PO_CODE, PO_SEIRA and PO_NUM to the purchase they name, and
			// po_mast_of is its mirror. For example, if purchase X has PO_CODE "PA", PO_SEIRA 1
			// and PO_NUM 17, po_mast from X reaches PA/1/17, and po_mast_of from PA/1/17 reaches
			// X.
			r = new Relation("apmast", "po_mast", "Σχετικό παραστατικό", "");
			r.Links.Add("PO_CODE", "INVCODE");
			r.Links.Add("PO_SEIRA", "SEIRA");
			r.Links.Add("PO_NUM", "INVNO");
			this.relations.Add(r);
			r = new Relation("apmast", "po_mast_of", "Σχετικό του", "");
			r.Links.Add("INVCODE", "PO_CODE");
			r.Links.Add("SEIRA", "PO_SEIRA");
			r.Links.Add("INVNO", "PO_NUM");
			this.relations.Add(r);
			// Notes in arnote are matched on the same three key columns and limited to rows with
			// FILEFLAG = 2.
			Relation rel = new Relation("arnote", "notes", "Σχόλια", "FILEFLAG = 2");
			rel.Links.Add("INVCODE");
			rel.Links.Add("SEIRA");
			rel.Links.Add("INVNO");
			this.relations.Add(rel);

			// Each code column is tied to an Artabl.Pin list. INVCODE and PO_CODE both use
			// PurchTypes, so a related document's code comes from the same list of purchase types.
			this.subTableRelations.Add(new SubTableRelation("INVCODE", Artabl.Pin.PurchTypes));
			this.subTableRelations.Add(new SubTableRelation("SALESMN", Artabl.Pin.Salesmen));
			this.subTableRelations.Add(new SubTableRelation("TERR", Artabl.Pin.Territories));
			this.subTableRelations.Add(new SubTableRelation("DROM", Artabl.Pin.Dromologia));
			this.subTableRelations.Add(new SubTableRelation("PRAKTOREIO", Artabl.Pin.Praktoreia));
			this.subTableRelations.Add(new SubTableRelation("SHIPVIA", Artabl.Pin.ShippingMeans));
			this.subTableRelations.Add(new SubTableRelation("PTERMS", Artabl.Pin.PaymentTerms));
			this.subTableRelations.Add(new SubTableRelation("PO_CODE", Artabl.Pin.PurchTypes));


			// The four vendor references come in pairs on VENDNO and FOB. Within each pair the
			// PRNFLAG filters are complementary (non-zero versus zero), and the only other
			// difference is the second boolean.
			this.foreignReferences.Add(new ForeignReference(this, typeof(VendorRec), "VENDNO", false, false, "PRNFLAG <> 0"));
			this.foreignReferences.Add(new ForeignReference(this, typeof(VendorRec), "VENDNO", false, true, "PRNFLAG = 0"));
			this.foreignReferences.Add(new ForeignReference(this, typeof(VendorRec), "FOB", false, false, "PRNFLAG <> 0"));
			this.foreignReferences.Add(new ForeignReference(this, typeof(VendorRec), "FOB", false, true, "PRNFLAG = 0"));
			// The purchase-type reference on INVCODE carries no filter.
			this.foreignReferences.Add(new ForeignReference(this, typeof(Artabl.Records.PurchTypeArtablRec), "INVCODE", false, false));

			// Arguments are column name, caption, type, width and, for some numerics, a count of
			// decimal places. Many columns here have an empty caption.
			this.fields.Add("INVCODE", "Παρ/κό", FieldType.String, 4);
			this.fields.Add("SEIRA", "Σειρά", FieldType.Numeric, 2);
			this.fields.Add("INVNO", "Αριθμός", FieldType.Numeric, 8);
			this.fields.Add("INVDTE", "Ημ/νία", FieldType.Date, 10);
			this.fields.Add("INVTIME", "Ώρα", FieldType.String, 5);
			this.fields.Add("VENDNO", "Κωδ.Πελάτη", FieldType.String, 20);
			this.fields.Add("COMPANY", "Επωνυμία", FieldType.String, 100);
			// This is the column filled by the version 46 migration in migrateKbNeutralSearch.
			this.fields.Add("KB_NEUTRAL_SEARCH", "Keyboard neutral δεδομένα αναζήτησης", FieldType.String, 250);
			this.fields.Add("PRICECODE", "", FieldType.String, 1);
			this.fields.Add("SALESMN", "Πωλητής", FieldType.String, 4);
			this.fields.Add("TERR", "Περιοχή", FieldType.String, 4);
			this.fields.Add("DROM", "Δρομολόγιο", FieldType.String, 4);
			this.fields.Add("PRAKTOREIO", "Πρακτορείο", FieldType.String, 4);
			this.fields.Add("ORNUM", "", FieldType.String, 8);
			this.fields.Add("ORDES", "", FieldType.String, 20);
			this.fields.Add("REFNO", "", FieldType.String, 8);
			// DISC is the only numeric here with 8 decimal places and a width of 11; the amount
			// columns use 15 with 2.
			this.fields.Add("DISC", "Εκπτωση", FieldType.Numeric, 11, 8);
			this.fields.Add("SHIPVIA", "Μεταφορικό μέσο", FieldType.String, 4);
			this.fields.Add("FOB", "", FieldType.String, 15);
			this.fields.Add("PTERMS", "", FieldType.String, 4);
			this.fields.Add("ORDATE", "", FieldType.Date, 10);
			this.fields.Add("VAT_EXEMPTION", "Απαλλαγή ΦΠΑ", FieldType.String, 10);
			this.fields.Add("MANUAL_TOTALS", "Χειροκίνητα σύνολα", FieldType.String, 1);
			this.fields.Add("INTRASTAT_TXN_TYPE", "Intrastat Φύση συναλλαγής", FieldType.String, 2);
			this.fields.Add("INTRASTAT_TRANSFER_TYPE", "Intrastat τρόπος μεταφοράς", FieldType.String, 1);
			this.fields.Add("INTRASTAT_DATE", "Intrastat Ημ/νία", FieldType.Date, 10);
			this.fields.Add("INTRASTAT_TRIANGULAR", "Intrastat Τριγωνική Πώληση", FieldType.String, 1);
			this.fields.Add("INTRASTAT_EXPENSES", "Intrastat Εξοδα", FieldType.Numeric, 15, 2);
			this.fields.Add("INTRASTAT_STATISTIC_VALUE", "Intrastat Στατιστική Αξία", FieldType.Numeric, 15, 2);
			// TAX, SUB, EPTAX and EPSUB each come in eight numbered slots, 1 to 8, all 15 wide
			// with 2 decimals.
			this.fields.Add("TAX1", "ΦΠΑ 1", FieldType.Numeric, 15, 2);
			this.fields.Add("TAX2", "ΦΠΑ 2", FieldType.Numeric, 15, 2);
			this.fields.Add("TAX3", "ΦΠΑ 3", FieldType.Numeric, 15, 2);
			this.fields.Add("TAX4", "ΦΠΑ 4", FieldType.Numeric, 15, 2);
			this.fields.Add("TAX5", "ΦΠΑ 5", FieldType.Numeric, 15, 2);
			this.fields.Add("TAX6", "ΦΠΑ 6", FieldType.Numeric, 15, 2);
			this.fields.Add("TAX7", "ΦΠΑ 7", FieldType.Numeric, 15, 2);
			this.fields.Add("TAX8", "ΦΠΑ 8", FieldType.Numeric, 15, 2);
			this.fields.Add("SUB1", "Κ.Αξία 1", FieldType.Numeric, 15, 2);
			this.fields.Add("SUB2", "Κ.Αξία 2", FieldType.Numeric, 15, 2);
			this.fields.Add("SUB3", "Κ.Αξία 3", FieldType.Numeric, 15, 2);
			this.fields.Add("SUB4", "Κ.Αξία 4", FieldType.Numeric, 15, 2);
			this.fields.Add("SUB5", "Κ.Αξία 5", FieldType.Numeric, 15, 2);
			this.fields.Add("SUB6", "Κ.Αξία 6", FieldType.Numeric, 15, 2);
			this.fields.Add("SUB7", "Κ.Αξία 7", FieldType.Numeric, 15, 2);
			this.fields.Add("SUB8", "Κ.Αξία 8", FieldType.Numeric, 15, 2);
			this.fields.Add("EPTAX1", "ΦΠΑ Επιβ. 1", FieldType.Numeric, 15, 2);
			this.fields.Add("EPTAX2", "ΦΠΑ Επιβ. 2", FieldType.Numeric, 15, 2);
			this.fields.Add("EPTAX3", "ΦΠΑ Επιβ. 3", FieldType.Numeric, 15, 2);
			this.fields.Add("EPTAX4", "ΦΠΑ Επιβ. 4", FieldType.Numeric, 15, 2);
			this.fields.Add("EPTAX5", "ΦΠΑ Επιβ. 5", FieldType.Numeric, 15, 2);
			this.fields.Add("EPTAX6", "ΦΠΑ Επιβ. 6", FieldType.Numeric, 15, 2);
			this.fields.Add("EPTAX7", "ΦΠΑ Επιβ. 7", FieldType.Numeric, 15, 2);
			this.fields.Add("EPTAX8", "ΦΠΑ Επιβ. 8", FieldType.Numeric, 15, 2);
			this.fields.Add("EPSUB1", "Κ.Αξία Επιβ. 1", FieldType.Numeric, 15, 2);
			this.fields.Add("EPSUB2", "Κ.Αξία Επιβ. 2", FieldType.Numeric, 15, 2);
			this.fields.Add("EPSUB3", "Κ.Αξία Επιβ. 3", FieldType.Numeric, 15, 2);
			this.fields.Add("EPSUB4", "Κ.Αξία Επιβ. 4", FieldType.Numeric, 15, 2);
			this.fields.Add("EPSUB5", "Κ.Αξία Επιβ. 5", FieldType.Numeric, 15, 2);
			this.fields.Add("EPSUB6", "Κ.Αξία Επιβ. 6", FieldType.Numeric, 15, 2);
			this.fields.Add("EPSUB7", "Κ.Αξία Επιβ. 7", FieldType.Numeric, 15, 2);
			this.fields.Add("EPSUB8", "Κ.Αξία Επιβ. 8", FieldType.Numeric, 15, 2);
			this.fields.Add("KENA_SUB", "Καθ. Αξία κενών", FieldType.Numeric, 15, 2);
			this.fields.Add("KENA_TAX", "Αξία ΦΠΑ κενών", FieldType.Numeric, 15, 2);
			this.fields.Add("KRATISEIS_SUB", "Aξία κρατήσεων", FieldType.Numeric, 15, 2);
			this.fields.Add("PARAKRAT_SUB", "Καθ. Αξία παρακράτησης", FieldType.Numeric, 15, 2);
			this.fields.Add("PARAKRAT_TAX", "Αξία ΦΠΑ παρακράτησης", FieldType.Numeric, 15, 2);
			this.fields.Add("TOTAL_WEIGHT", "Συνολικό βάρος", FieldType.Numeric, 15, 5);
			this.fields.Add("TOTAL_VOLUME", "Συνολικός όγκος", FieldType.Numeric, 15, 5);
			this.fields.Add("INVAMT", "", FieldType.Numeric, 15, 2);
			this.fields.Add("DISCSUM", "", FieldType.Numeric, 15, 2);
			this.fields.Add("DISAMT", "", FieldType.Numeric, 15, 2);
			this.fields.Add("EPFINAL", "", FieldType.Numeric, 15, 2);
			this.fields.Add("PAIDAMT", "", FieldType.Numeric, 15, 2);
			this.fields.Add("BALANCE", "", FieldType.Numeric, 15, 2);
			this.fields.Add("PREV_BAL", "Προηγούμενο υπόλοιπο", FieldType.Numeric, 15, 2);
			this.fields.Add("DTEPAID", "", FieldType.Date, 10);
			this.fields.Add("COMMID", "", FieldType.String, 6);
			this.fields.Add("GLAREC", "", FieldType.String, 15);
			this.fields.Add("PRTID", "", FieldType.String, 1);
			this.fields.Add("SIGNATURE", "", FieldType.Numeric, 2);
			this.fields.Add("PRNFLAG", "", FieldType.Numeric, 1);
			this.fields.Add("CASHKEY", "Εγγραφή πληρωμής", FieldType.String, 20);
			this.fields.Add("PO_CODE", "", FieldType.String, 4);
			this.fields.Add("PO_NUM", "", FieldType.Numeric, 8);
			this.fields.Add("PO_SEIRA", "", FieldType.Numeric, 2);
			this.fields.Add("PO_DATE", "", FieldType.Date, 10);
			this.fields.Add("FUEL_CODE", "", FieldType.String, 4);
			this.fields.Add("FUEL_NUM", "", FieldType.Numeric, 8);
			this.fields.Add("FUEL_SEIRA", "", FieldType.String, 4);
			this.fields.Add("DA_APO", "", FieldType.String, 100);
			this.fields.Add("DA_PROS", "", FieldType.String, 100);
			this.fields.Add("DA_SKOPOS", "", FieldType.String, 30);
			this.fields.Add("LOGFLAG", "", FieldType.Numeric, 1);
			this.fields.Add("SX_PARAST", "", FieldType.String, 160);
			this.fields.Add("EKREMEI", "", FieldType.Numeric, 1);
			this.fields.Add("LOGACNT", "", FieldType.String, 15);
			this.fields.Add("ESEXFLAG", "", FieldType.Numeric, 1);
			this.fields.Add("VPNUM", "Αρ. παρ/κού προμηθευτή", FieldType.String, 20);
			this.fields.Add("NOTES", "Σχόλια", FieldType.String, 65536);
			this.fields.Add("CREATED_BY", "Χρήστης δημιουργίας", FieldType.String, 30);
			this.fields.Add("CREATED_AT", "Ημ/νία δημιουργίας", FieldType.Date, 10);
			this.fields.Add("UPDATED_BY", "Χρήστης ενημέρωσης", FieldType.String, 30);
			this.fields.Add("UPDATED_AT", "Ημ/νία ενημέρωσης", FieldType.Date, 10);

			// Custom fields are appended here with the arguments 4, 2, 2, so in the field list
			// they sit after UPDATED_AT and before ELINE.
			Strategies.CustomFieldsStrategy.AddCustomFieldsToTable(this, 4, 2, 2);
			
			// ELINE is added after the custom fields and therefore follows them in the field list.
			this.fields.Add("ELINE", "", FieldType.String, 400);

			// pk is the only index created with true. It covers the same three columns as
			// LoadRec's key and captionFieldNames, while k1 and k2 index the vendor and date
			// columns.
			this.indexes.Add("pk", new[] { "INVCODE", "SEIRA", "INVNO" }, true);
			this.indexes.Add("k1", "VENDNO", false);
			this.indexes.Add("k2", "INVDTE", false);

			//Βοηθητικό
			this.captionFieldNames = new string[] { "INVCODE", "SEIRA", "INVNO" };

			//Παραμετροι για Lookup
			this.lookupColumns.Add(new QuarofenGridColumn("INVCODE", "Παρ", 4, -1, HorizontalAlignment.Left));
			// Each lookup column gives field, header, width, a value that is -1 everywhere except
			// 2 on INVAMT, and alignment. INVNO and INVAMT are right-aligned.
			this.lookupColumns.Add(new QuarofenGridColumn("INVDTE", "Ημ/νία", 10, -1, HorizontalAlignment.Left));
			this.lookupColumns.Add(new QuarofenGridColumn("VENDNO", "Προμηθευτής", 10, -1, HorizontalAlignment.Left));
			this.lookupColumns.Add(new QuarofenGridColumn("COMPANY", "Επωνυμία", 30, -1, HorizontalAlignment.Left));
			this.lookupColumns.Add(new QuarofenGridColumn("SEIRA", "Σ", 2, -1, HorizontalAlignment.Left));
			this.lookupColumns.Add(new QuarofenGridColumn("INVNO", "Α/Α", 8, -1, HorizontalAlignment.Right));
			this.lookupColumns.Add(new QuarofenGridColumn("VPNUM", "Α/Α Προμ.", 9, -1, HorizontalAlignment.Left));
			this.lookupColumns.Add(new QuarofenGridColumn("INVAMT", "Ποσό", 12, 2, HorizontalAlignment.Right));
			// Lookups list the newest INVDTE first.
			this.lookupOrder = "INVDTE DESC";
		}

		/// <summary>
		/// Factory used when rows are materialized. Because it builds PurchRec bound to this table,
		/// the cast in LoadRec holds.
		/// </summary>
		public override object Create() { return new PurchRec(this); }

		/// <summary>Φορτώνει και επιστρέφει ένα PurchRec.</summary>
		public PurchRec LoadRec(string invCode, int seira, int invno)
		{ 
			// Key values go under the pk index's column names. For example, LoadRec("PA", 1, 100)
			// fills INVCODE="PA", SEIRA=1 and INVNO=100.
			PrimaryKey pk = new PrimaryKey();
			pk["INVCODE"] = invCode;
			pk["SEIRA"] = seira;
			pk["INVNO"] = invno;
			// Delegates to the base LoadRec(PrimaryKey) overload and casts the result to PurchRec.
			return (PurchRec)this.LoadRec(pk);
		}
		
		protected override void onAfterStructureMigration(int existingVersion, int targetVersion)
		{
			// The base migration step runs first, then the purchase-specific step.
			base.onAfterStructureMigration(existingVersion, targetVersion);
			// Runs only when the migration crosses version 46. Going from 40 to 50 runs it, while
			// 46 to 50 and 40 to 45 skip it.
			if (existingVersion < 46 && targetVersion >= 46)
				this.migrateKbNeutralSearch();
		}
		
		private void migrateKbNeutralSearch()
		{
			// LoadIdentities supplies the key of each stored row. Each row is loaded and updated
			// with the single column name KB_NEUTRAL_SEARCH, one record at a time.
			foreach (PrimaryKey pk in this.LoadIdentities())
				this.LoadRec(pk).Update("KB_NEUTRAL_SEARCH");
		}
	}
}

/*
 * Describes the item master table "arinvt", keyed by the unique ITEM code. It links each item to
 * its alternative codes, lots, per-warehouse balances, transactions, recipes, productions and
 * code-list tables. The constructor fills the base Table's relations, sub-table links, foreign
 * references, columns, indexes, caption field and lookup grid. Create, LoadRec and RecExists then
 * work through that base class by primary key. onAfterStructureMigration receives the existing and
 * target structure versions and runs data fixes for the versions crossed: it rewrites the
 * keyboard-neutral search column, fills ITEM_TYPE from older flags and company settings, and gives
 * MAXDISC a default.
 */
using System;
using System.Windows.Forms;

using EvriRio;
using Em.Artabl;
using Em.Artabl.Records;

namespace Em
{
	public class ItemTable : Table
	{
		public ItemTable( DatabaseWithTables database )
			: base( database )
		{
			name = "arinvt";
			caption = "Είδη αποθήκης";

			// Each relation names the other table, a short key, a Greek caption, an optional
			// filter and the item column used to join; the first three reach the codes, lots and
			// per-warehouse rows of one item.
			relations.Add( new Relation( "arinvc", "codes", "Εναλλακτικοί κωδικοί", "", "ITEM" ) );
			relations.Add( new Relation( "arilot", "lots", "Παρτίδες", "", "ITEM" ) );
			relations.Add( new Relation( "arapox", "ypols", "Υπόλοιπα ανά χώρο", "", "ITEM" ) );

			// The artran and aptran tables each serve two relations, split by INVCODE against 'Ω':
			// codes below it fall under sales and purchases, codes above it under exports and
			// imports, and a code equal to 'Ω' matches neither.
			relations.Add( new Relation( "artran", "sales", "Πώλήσεις", "INVCODE < 'Ω'", "ITEM" ) );
			relations.Add( new Relation( "aptran", "purchs", "Αγορές", "INVCODE < 'Ω'", "ITEM" ) );
			relations.Add( new Relation( "aptran", "imps", "Εισαγωγές", "INVCODE > 'Ω'", "ITEM" ) );
			relations.Add( new Relation( "artran", "exps", "Εξαγωγές", "INVCODE > 'Ω'", "ITEM" ) );

			relations.Add( new Relation( "cook", "recip_comp", "Συνταγές (σύνθετο)", "", "ITEM" ) );
			relations.Add( new Relation( "cook_lines", "recip_sub", "Συνταγές (συστατικό)", "", "ITEM" ) );
			// Unlike the relations above, this one and the ones below pass a second column name
			// beside the local one, such as PAR_ITEM here, VENDNO for SUPPLIER and PA_CODE for the
			// artabl links.
			relations.Add( new Relation( "parmast", "prod_comp", "Παραγωγές (σύνθετο)", "", "ITEM", "PAR_ITEM" ) );
			relations.Add( new Relation( "partran", "prod_sub", "Παραγωγές (συστατικό)", "", "ITEM" ) );

			relations.Add( new Relation( "diatran", "move", "Διακίνηση", "", "ITEM" ) );
			relations.Add( new Relation( "cortran", "cor", "Διορθώσεις αποθήκης", "", "ITEM" ) );

			relations.Add( new Relation( "apvend", "vend", "Προμηθευτής", "", "SUPPLIER", "VENDNO" ) );
			// All five artabl relations go to the same table and differ only by their PIN_CODE
			// filter; both VAT columns share the 'FPA' list.
			relations.Add( new Relation( "artabl", "class", "Ομάδα", "PIN_CODE='CLA'", "CLASS", "PA_CODE" ) );
			relations.Add( new Relation( "artabl", "category", "Κατηγορία", "PIN_CODE='CAT'", "CATEGORY", "PA_CODE" ) );
			relations.Add( new Relation( "artabl", "unitms", "Μον.μέτρησης", "PIN_CODE='MES'", "UNITMS", "PA_CODE" ) );
			relations.Add( new Relation( "artabl", "vat1", "ΦΠΑ 1", "PIN_CODE='FPA'", "TAXCODE", "PA_CODE" ) );
			relations.Add( new Relation( "artabl", "vat2", "ΦΠΑ 2", "PIN_CODE='FPA'", "TAXCOD2", "PA_CODE" ) );

			// SKK_XONDR and SKK_LIAN point to the same code list, just as TAXCODE and TAXCOD2
			// share one in the relations above.
			subTableRelations.Add( new SubTableRelation( "CLASS", Pin.ItemClasses ) );
			subTableRelations.Add( new SubTableRelation( "APXVROS", Pin.Warehouses ) );
			subTableRelations.Add( new SubTableRelation( "CATEGORY", Pin.ItemCategories ) );
			subTableRelations.Add( new SubTableRelation( "UNITMS", Pin.MeasurementUnits ) );
			subTableRelations.Add( new SubTableRelation( "SKK_XONDR", Pin.SyntelestesKatharouKerdous ) );
			subTableRelations.Add( new SubTableRelation( "SKK_LIAN", Pin.SyntelestesKatharouKerdous ) );
			subTableRelations.Add( new SubTableRelation( "DIM_COLOR_GROUP", Pin.ItemColorGroups ) );
			subTableRelations.Add( new SubTableRelation( "DIM_SIZE_GROUP", Pin.ItemSizeGroups ) );
			subTableRelations.Add( new SubTableRelation( "DIM_3D_GROUP", Pin.Item3dDimGroups ) );

			foreignReferences.Add( new ForeignReference( this, typeof( VendorRec ), "SUPPLIER", false, true ) );
			foreignReferences.Add( new ForeignReference( this, typeof( WarehouseArtablRec ), "APXVROS", false, true ) );
			foreignReferences.Add( new ForeignReference( this, typeof( ItemDimensionColorGroupArtablRec ), "DIM_COLOR_GROUP", false, true ) );
			foreignReferences.Add( new ForeignReference( this, typeof( ItemDimensionSizeGroupArtablRec ), "DIM_SIZE_GROUP", false, true ) );
			foreignReferences.Add( new ForeignReference( this, typeof( ItemDimension3dGroupArtablRec ), "DIM_3D_GROUP", false, true ) );

			// ITEM is 32 characters wide, the same as the ITEM column of ItemStorageTable that
			// holds the per-warehouse rows.
			fields.Add( "ITEM", "Κωδικός", FieldType.String, 32, 0 );
			fields.Add( "DESCRIP", "Περιγραφή", FieldType.String, 250, 0 );
			fields.Add( "ITEM_TYPE", "Τύπος", FieldType.String, 20, 0 );
			fields.Add( "CLASS", "Ομάδα είδους", FieldType.String, 4, 0 );
			fields.Add( "CATEGORY", "Κατηγορία", FieldType.String, 4, 0 );
			fields.Add( "UNITMS", "Μον.μέτρησης", FieldType.String, 4, 0 );
			fields.Add( "BARCODE", "BarCode", FieldType.String, 30, 0 );
			fields.Add( "COMMON_CODE", "Κωδικός ομαδοποίησης", FieldType.String, 18, 0 );
			fields.Add( "ITEM2", "Κωδικός 2", FieldType.String, 18, 0 );
			fields.Add( "INTRASTAT_CODE", "Κωδικός intrastat", FieldType.String, 20, 0 );
			fields.Add( "APXVROS", "Αποθ. χώρος", FieldType.String, 4, 0 );
			fields.Add( "TAXCODE", "Κατ.ΦΠΑ 1", FieldType.String, 1, 0 );
			fields.Add( "TAXCOD2", "Κατ.ΦΠΑ 2", FieldType.String, 1, 0 );
			fields.Add( "BLOCKED", "Μπλοκαρισμένο", FieldType.String, 1, 0 );
			fields.Add( "KB_NEUTRAL_SEARCH", "Keyboard neutral δεδομένα αναζήτησης", FieldType.String, 250, 0 );
			fields.Add( "WEB_URL", "Web URL", FieldType.String, 250, 0 );
			fields.Add( "DESCRIP2", "Περιγραφή 2 (αγγλικά)", FieldType.String, 250, 0 );
			fields.Add( "DASM_CLASS", "Δασμολογική κλάση", FieldType.String, 15, 0 );
			fields.Add( "IS_BLANK", "Κενό Ν/Ο", FieldType.String, 1, 0 );
			fields.Add( "BLANK_CODE", "Κωδ. Κενού", FieldType.String, 30, 0 );
			fields.Add( "SKK_XONDR", "Συντελεστής Καθαρού Κέρδους Χονδρικής", FieldType.String, 4, 0 );
			fields.Add( "SKK_LIAN", "Συντελεστής Καθαρού Κέρδους Χονδρικής", FieldType.String, 4, 0 );
			fields.Add( "DIM_COLOR_GROUP", "Χρωματολόγιο", FieldType.String, 4, 0 );
			fields.Add( "DIM_SIZE_GROUP", "Μεγεθολόγιο", FieldType.String, 4, 0 );
			fields.Add( "DIM_3D_GROUP", "Διαστασολόγιο 3", FieldType.String, 4, 0 );
			fields.Add( "DIM_3D_TITLE", "Ονομα 3ης διάστασης", FieldType.String, 15, 0 );
			fields.Add( "DIM_PRESENTATION", "Τρόπος Εμφάνισης Διαστάσεων", FieldType.String, 1, 0 );

			fields.Add( "COFFERQTY", "Ποσ.προσφ.σε πελάτη", FieldType.Numeric, 15, 3 );
			fields.Add( "COFFERAJ", "Αξ.προσφ.σε πελάτη", FieldType.Numeric, 15, 3 );
			fields.Add( "CORDERQTY", "Ποσ.παραγγ.πελάτη", FieldType.Numeric, 15, 3 );
			fields.Add( "CORDERAJ", "Αξ.παραγγ.πελάτη", FieldType.Numeric, 15, 3 );
			fields.Add( "CDELAPQTY", "Ποσ. ΔΑΠ πελάτη", FieldType.Numeric, 15, 3 );
			fields.Add( "CDELAPAJ", "Αξ. ΔΑΠ πελάτη", FieldType.Numeric, 15, 3 );
			fields.Add( "CLIANAJ", "Αξ.λιαν πωλ.", FieldType.Numeric, 15, 3 );
			fields.Add( "CLIANQTY", "Ποσ.λιαν.πωλ", FieldType.Numeric, 15, 3 );
			fields.Add( "CXONDRAJ", "Αξ.χονδρ.πωλ", FieldType.Numeric, 15, 3 );
			fields.Add( "CXONDRQTY", "Ποσ.χονδρ.πωλ", FieldType.Numeric, 15, 3 );
			fields.Add( "VOFFERQTY", "Ποσ.προσφ.προμ.", FieldType.Numeric, 15, 3 );
			fields.Add( "VOFFERAJ", "Αξ.προσφ.προμ.", FieldType.Numeric, 15, 3 );
			fields.Add( "VORDERQTY", "Ποσ.παραγγ.προμ.", FieldType.Numeric, 15, 3 );
			fields.Add( "VORDERAJ", "Αξ.παραγγ.προμ.", FieldType.Numeric, 15, 3 );
			fields.Add( "VDELAPQTY", "Ποσ. ΔΑΠ προμ.", FieldType.Numeric, 15, 3 );
			fields.Add( "VDELAPAJ", "Αξ. ΔΑΠ προμ.", FieldType.Numeric, 15, 3 );
			fields.Add( "VLIANAJ", "Αξ.λιαν.αγορ.", FieldType.Numeric, 15, 3 );
			fields.Add( "VLIANQTY", "Ποσ.λιαν.αγορ.", FieldType.Numeric, 15, 3 );
			fields.Add( "VXONDRAJ", "Αξ.χονδρ.αγορ.", FieldType.Numeric, 15, 3 );
			fields.Add( "VXONDRQTY", "Ποσ.χονδρ.αγορ.", FieldType.Numeric, 15, 3 );
			fields.Add( "COST", "Τελευταίο Κόστος Κτήσης", FieldType.Numeric, 15, 3 );
			fields.Add( "PRICE", "Τιμή 1", FieldType.Numeric, 15, 4 );
			fields.Add( "PRICE2", "Τιμή 2", FieldType.Numeric, 15, 4 );
			fields.Add( "PRICE3", "Τιμή 3", FieldType.Numeric, 15, 4 );
			fields.Add( "PRICE4", "Τιμή 4", FieldType.Numeric, 15, 4 );
			fields.Add( "PRICE5", "Τιμή 5", FieldType.Numeric, 15, 4 );
			fields.Add( "RETAIL_PRICE", "Λιανική", FieldType.Numeric, 15, 4 );
			fields.Add( "INTERNET_PRICE", "Τιμή internet", FieldType.Numeric, 15, 4 );
			fields.Add( "LEVEL2", "Επίπεδο 2", FieldType.Numeric, 15, 3 );
			fields.Add( "LEVEL3", "Επίπεδο 3", FieldType.Numeric, 15, 3 );
			fields.Add( "LEVEL4", "Επίπεδο 3", FieldType.Numeric, 15, 3 );
			fields.Add( "LEVEL5", "Επίπεδο 3", FieldType.Numeric, 15, 3 );

			fields.Add( "APAUTOQTY", "Ποσότητες μεταφερμένης απογραφής", FieldType.Numeric, 15, 3 );
			fields.Add( "APAUTOAJ", "Αξίες μεταφερμένης απογραφής", FieldType.Numeric, 15, 2 );
			fields.Add( "YTDEISQTY", "Ποσότ. εισαγ. έτους", FieldType.Numeric, 15, 3 );
			fields.Add( "YTDEISAJ", "Αξία εισαγ. έτους", FieldType.Numeric, 15, 2 );
			fields.Add( "YTDEXQTY", "Ποσότ. εξαγ. έτους", FieldType.Numeric, 15, 3 );
			fields.Add( "YTDEXAJ", "Αξία εξαγ. έτους", FieldType.Numeric, 15, 2 );
			fields.Add( "APEISQTY", "Ποσότ. εισαγ. απογρ.", FieldType.Numeric, 15, 3 );
			fields.Add( "APEISAJ", "Αξία εισαγ. απογρ.", FieldType.Numeric, 15, 2 );
			fields.Add( "APEXQTY", "Ποσότ. εξαγ. απογρ.", FieldType.Numeric, 15, 3 );
			fields.Add( "APEXAJ", "Αξία εξαγ. απογρ.", FieldType.Numeric, 15, 2 );
			fields.Add( "YPOL_QTY", "Υπόλοιπο ποσότητας", FieldType.Numeric, 15, 3 );
			fields.Add( "YPOL_MEAN_VALUE", "Μέση αξία υπολοίπου", FieldType.Numeric, 15, 2 );

			fields.Add( "DISCRATE", "Εκπτ.", FieldType.Numeric, 7, 3 );
			fields.Add( "DISCRATE2", "Εκπτ. 2", FieldType.Numeric, 7, 3 );
			fields.Add( "MAXDISC", "Μεγ. εκπτ", FieldType.Numeric, 7, 3 );
			fields.Add( "PROM", "Προμ.%", FieldType.Numeric, 7, 3 );
			fields.Add( "EPIBAR_PERCENTAGE", "% επιβάρυνσης/παρακράτησης", FieldType.Numeric, 7, 3 );

			fields.Add( "ENTERED", "Ημ/νία δημιουργίας", FieldType.Date, 10, 0 );
			fields.Add( "CFDATE", "Πρώτη ημέρα πώλησης", FieldType.Date, 10, 0 );
			fields.Add( "VFDATE", "Πρώτη ημέρα αγοράς", FieldType.Date, 10, 0 );
			fields.Add( "CLDATE", "Τελ.ημέρα πώλησης", FieldType.Date, 10, 0 );
			fields.Add( "VLDATE", "Τελ.ημέρα αγοράς", FieldType.Date, 10, 0 );
			fields.Add( "PHYSICAL_DIMENSIONS", "Διαστάσεις", FieldType.String, 30, 0 );
			fields.Add( "DETAILED_DESCRIPTION", "Αναλυτική περιγραφή", FieldType.String, 65536, 0 );
		
			fields.Add( "ORDERPT", "Σημείο παραγγελιών", FieldType.Numeric, 15, 3 );
			fields.Add( "ORDERQTY", "Ποσότητα παραγγελιών", FieldType.Numeric, 15, 3 );
			fields.Add( "SUPPLIER", "Προμηθευτής", FieldType.String, 10, 0 );
			fields.Add( "GLLINKAG", "Λογ.αγορές", FieldType.String, 14, 0 );
			fields.Add( "GLLINKPV", "Λογ.πωλήσεις", FieldType.String, 14, 0 );
			fields.Add( "DECNUM", "Δεκαδικά", FieldType.Numeric, 1, 0 );
			fields.Add( "STKCODE", "Είδος αποθήκης", FieldType.String, 1, 0 );
			fields.Add( "WEIGHT", "Βάρος", FieldType.Numeric, 15, 4 );
			fields.Add( "VOLUME", "Ογκος", FieldType.Numeric, 15, 4 );
			fields.Add( "PACKAGE", "Συσκευασία", FieldType.Numeric, 7, 0 );
			fields.Add( "SHELF", "Ράφι", FieldType.String, 12, 0 );
			fields.Add( "PAGENO", "Σελίδα", FieldType.Numeric, 12, 0 );
			fields.Add( "NOTES", "Σχόλια", FieldType.String, 65536, 0 );
			fields.Add( "INITQTY", "Προτεινόμενη ποσότητα", FieldType.Numeric, 9, 3 );
			fields.Add( "SUGG_COST", "Προτεινόμενο κόστος", FieldType.Numeric, 15, 3 );
			// Like the columns of the same names in ItemStorageTable, these four are strings 12 *
			// (1 + 30) = 372 characters wide.
			fields.Add( "YPOLQTY", "Μηνιαία υπόλοιπα (ποσ)", FieldType.String, 12 * (1 + 30), 0 );
			fields.Add( "YPOLAJ", "Μηνιαία Υπόλοιπα (αξ)", FieldType.String, 12 * (1 + 30), 0 );
			fields.Add( "ISTQTY", "Μηνιαίο Ιστορικό (ποσ)", FieldType.String, 12 * (1 + 30), 0 );
			fields.Add( "ISTAJ", "Μηνιαίο Ιστορικό (αξ)", FieldType.String, 12 * (1 + 30), 0 );
			// The custom-field columns are added at this point in the field list, so they fall
			// between ISTAJ and KAYSIMOCODE.
			Strategies.CustomFieldsStrategy.AddCustomFieldsToTable( this, 4, 2, 2 );
			fields.Add( "KAYSIMOCODE", "Κωδικός καυσίμου", FieldType.String, 2, 0 );
			fields.Add( "TOTALCOSTFIFO", "Συνολικό Κόστος FIFO", FieldType.Numeric, 12, 4 );
			
			// Only pk is unique; k1 to k3 index ITEM2, DESCRIP and BARCODE without uniqueness, so
			// two items may share a barcode or a description.
			indexes.Add( "pk", new string[] { "ITEM" }, true );
			indexes.Add( "k1", "ITEM2", false );
			indexes.Add( "k2", "DESCRIP", false );
			indexes.Add( "k3", "BARCODE", false );

			// DESCRIP alone is used as the caption field of a record.
			this.captionFieldNames = new string[] { "DESCRIP" };

			// columns for the lookup window
			lookupColumns.Add( new QuarofenGridColumn( "ITEM", "Κωδικός", 18, -1, HorizontalAlignment.Left ) );
			lookupColumns.Add( new QuarofenGridColumn( "DESCRIP", "Περιγραφή", 35, -1, HorizontalAlignment.Left ) );
			lookupColumns.Add( new QuarofenGridColumn( "YPOL_QTY", "Ποσότητα", 10, -1, HorizontalAlignment.Right ) );
			lookupColumns.Add( new QuarofenGridColumn( "PRICE", "Τιμή", 10, 2, HorizontalAlignment.Right ) );

			lookupOrder = "ITEM";
		}

		public override object Create()
		{
			return new ItemRec( this );
		}

		/// <summary>
		/// Keyed on ITEM alone to match the pk index; the cast holds because Create builds ItemRec.
		/// </summary>
		public ItemRec LoadRec( string item )
		{
			PrimaryKey pk = new PrimaryKey();
			pk[ "ITEM" ] = item;

			return (ItemRec) LoadRec( pk );
		}

		/// <summary>
		/// Uses the same single-column key as LoadRec but returns only whether the row exists,
		/// without loading or casting it.
		/// </summary>
		public bool RecExists( string item )
		{
			PrimaryKey pk = new PrimaryKey();
			pk[ "ITEM" ] = item;

			return RecExists( pk );
		}

		/// <summary>
		/// Each step runs only when the upgrade crosses its version, in the order written. For
		/// example, an existing version of 40 with a target of 60 runs all three steps, while an
		/// existing version of 50 runs only migrateMaxDiscount. Only the first check also looks at
		/// targetVersion; the other two depend on existingVersion alone.
		/// </summary>
		protected override void onAfterStructureMigration( int existingVersion, int targetVersion )
		{
			if ( ( existingVersion < 46 ) && ( targetVersion >= 46 ) )
			{
				migrateKbNeutralSearch();
			}

			if ( existingVersion < 45 )
			{
				migrateItemType();
			}

			if ( existingVersion < 58 )
			{
				migrateMaxDiscount();
			}
		}

		private void migrateKbNeutralSearch()
		{
			// Loads every primary key first, with null filter and order, then loads each record in
			// turn and updates only KB_NEUTRAL_SEARCH. That is one record load and one update per
			// item, and the stored column takes whatever value the record holds for it at that
			// point.
			System.Collections.Generic.List<PrimaryKey> pks = LoadIdentities( null, null );
			foreach ( PrimaryKey pk in pks )
			{
				ItemRec rec = (ItemRec) LoadRec( pk );
				rec.Update( new string[] { "KB_NEUTRAL_SEARCH" } );
			}
		}

		private void migrateItemType()
		{
			// Any row with a non-empty ITEM_TYPE counts as types already set, so the whole step is
			// skipped and running it again changes nothing.
			if ( Count( "ITEM_TYPE <> ''" ) > 0 )
			{
				return;
			}
			// Without a loaded company the step stops here, because the EPIBAR, NUM1 and STR2
			// values used below come from the company record.
			Company company = ( (EmDatabase) Database ).Company;
			if ( company == null )
			{
				return;
			}

			// Είδος υποστήριξης (aux)
			MassUpdate( "ITEM_TYPE = 'aux'", "STKCODE <> 'N' AND STKCODE <> 'n' AND STKCODE <> 'Ν' AND STKCODE <> 'ν'" );
			// Είδος κενό
			MassUpdate( "ITEM_TYPE = 'keno'", "IS_BLANK = 'N' OR IS_BLANK = 'n' OR IS_BLANK = 'Ν' OR IS_BLANK = 'ν'" );
			// Είδος επιβάρυνσης
			string epibar = Cv.ToString( company[ "EPIBAR" ] ).Trim();

			// The updates run in sequence and each overwrites ITEM_TYPE wherever its filter
			// matches, so an item caught by several filters keeps the last type. A blank item that
			// also fails the STKCODE test ends as 'keno', and a prefix match below overrides both.
			// The STKCODE and IS_BLANK tests list Latin and Greek N in both cases. An empty EPIBAR
			// setting skips both of its updates.
			if ( epibar.Length > 0 )
			{
				// For a trimmed EPIBAR of "EP" the filter reads SUBSTR(ITEM, 0, 2) = followed by
				// "EP" as FormatString writes it, so the comparison length follows the setting's
				// length.
				string where = "SUBSTR(ITEM, 0, " + epibar.Length + ") = " + Database.Driver.FormatString( epibar );
				MassUpdate( "ITEM_TYPE = 'epibar'", where );
				// The same filter then sets EPIBAR_PERCENTAGE for those items to the company's
				// NUM1 value, written through FormatDecimal.
				MassUpdate( "EPIBAR_PERCENTAGE = " + Database.Driver.FormatDecimal( Cv.ToDecimal( company[ "NUM1" ] ) ), where );
			}

			// Είδος ΦΠΑ
			string fpa = QuarofenStr.SubStr( company[ "STR2" ], 0, 18 ).Trim();
			// The VAT prefix is the first 18 characters of the company's STR2, trimmed. If it is
			// empty nothing happens; otherwise matching items get 'fpa', which overrides any type
			// set above.
			if ( fpa.Length > 0 )
			{
				MassUpdate( "ITEM_TYPE = 'fpa'", "SUBSTR(ITEM, 0, " + fpa.Length + ") = " + Database.Driver.FormatString( fpa ) );
			}
			return;
		}

		private void migrateMaxDiscount()
		{
			// Only when no row has a non-zero MAXDISC, an empty table included, is MassUpdate
			// called with an empty filter to set MAXDISC to 99. A table in which any item already
			// has a limit is left as it is.
			if ( Count( "MAXDISC <> 0" ) == 0 )
			{
				MassUpdate( "MAXDISC = 99", "" );
			}
		}
	}
}

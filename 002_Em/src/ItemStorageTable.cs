/*
 * Describes the per-warehouse balance table "arapox", with one row per pair of warehouse code
 * APXCODE and item code ITEM. Each row holds the sales, purchase, yearly and inventory quantity
 * and value columns that ItemTable also keeps for the item as a whole. The constructor registers
 * the table name, relations, sub-table and foreign links, columns, unique key and lookup grid on
 * the base Table. The methods then read or delete rows through that base class and its database
 * driver, and Create gives the base class an ItemStorageRec for each row it builds.
 */
using System;
using System.Windows.Forms;

using EvriRio;
using Em.Artabl;
using Em.Artabl.Records;

namespace Em
{
	public class ItemStorageTable : Table
	{
		public ItemStorageTable( DatabaseWithTables database )
			: base( database )
		{
			name = "arapox";
			caption = "Υπόλοιπα ανά αποθ. χώρο";

			// Joins each row to its arinvt item through ITEM; ItemTable declares the reverse
			// relation under the key "ypols".
			relations.Add( new Relation( "arinvt", "item", "Είδος", "", "ITEM" ) );
			subTableRelations.Add( new SubTableRelation( "APXVROS", Pin.Warehouses ) );

			foreignReferences.Add( new ForeignReference( this, typeof( WarehouseArtablRec ), "APXCODE", true, true ) );
			foreignReferences.Add( new ForeignReference( this, typeof( ItemRec ), "ITEM", true, true ) );

			fields.Add( "APXCODE", "Χώρος", FieldType.String, 4, 0 );
			fields.Add( "ITEM", "Κωδικός", FieldType.String, 32, 0 );

			fields.Add( "CLIANAJ", "Αξ.λιαν πωλ.", FieldType.Numeric, 15, 3 );
			fields.Add( "CLIANQTY", "Ποσ.λιαν.πωλ", FieldType.Numeric, 15, 3 );
			fields.Add( "CXONDRAJ", "Αξ.χονδρ.πωλ", FieldType.Numeric, 15, 3 );
			fields.Add( "CXONDRQTY", "Ποσ.χονδρ.πωλ", FieldType.Numeric, 15, 3 );
			fields.Add( "VLIANAJ", "Αξ.λιαν.αγορ.", FieldType.Numeric, 15, 3 );
			fields.Add( "VLIANQTY", "Ποσ.λιαν.αγορ.", FieldType.Numeric, 15, 3 );
			fields.Add( "VXONDRAJ", "Αξ.χονδρ.αγορ.", FieldType.Numeric, 15, 3 );
			fields.Add( "VXONDRQTY", "Ποσ.χονδρ.αγορ.", FieldType.Numeric, 15, 3 );
			fields.Add( "YTDEISQTY", "Ποσότ. εισαγ. έτους", FieldType.Numeric, 15, 3 );
			fields.Add( "YTDEISAJ", "Αξία εισαγ. έτους", FieldType.Numeric, 15, 2 );
			fields.Add( "YTDEXQTY", "Ποσότ. εξαγ. έτους", FieldType.Numeric, 15, 3 );
			fields.Add( "YTDEXAJ", "Αξία εξαγ. έτους", FieldType.Numeric, 15, 2 );
			fields.Add( "APAUTOQTY", "Ποσότητες μεταφερμένης απογραφής", FieldType.Numeric, 15, 3 );
			fields.Add( "APAUTOAJ", "Αξίες μεταφερμένης απογραφής", FieldType.Numeric, 15, 2 );
			fields.Add( "APEISQTY", "Ποσότ. εισαγ. απογρ.", FieldType.Numeric, 15, 3 );
			fields.Add( "APEISAJ", "Αξία εισαγ. απογρ.", FieldType.Numeric, 15, 2 );
			fields.Add( "APEXQTY", "Ποσότ. εξαγ. απογρ.", FieldType.Numeric, 15, 3 );
			fields.Add( "APEXAJ", "Αξία εξαγ. απογρ.", FieldType.Numeric, 15, 2 );
			fields.Add( "YPOL_QTY", "Υπόλοιπο ποσότητας", FieldType.Numeric, 15, 3 );
			fields.Add( "YPOL_MEAN_VALUE", "Μέση αξία υπολοίπου", FieldType.Numeric, 15, 2 );
			// The four history columns are strings 12 * (1 + 30) = 372 characters wide, the same
			// width ItemTable uses for its columns of the same names.
			fields.Add( "YPOLQTY", "Υπόλοιπα (ποσ)", FieldType.String, 12 * (1 + 30), 0 );
			fields.Add( "YPOLAJ", "Υπόλοιπα (αξ)", FieldType.String, 12 * (1 + 30), 0 );
			fields.Add( "ISTQTY", "Ιστορικό (ποσ)", FieldType.String, 12 * (1 + 30), 0 );
			fields.Add( "ISTAJ", "Ιστορικό (αξ)", FieldType.String, 12 * (1 + 30), 0 );

			// The key is unique on both columns together, so a warehouse holds at most one row per
			// item and LoadRec below finds at most one.
			indexes.Add( "pk", new string[] { "APXCODE", "ITEM" }, true );

			// columns for the lookup window
			lookupColumns.Add( new QuarofenGridColumn( "APXCODE", "Απ. Χώρος", 4, -1, HorizontalAlignment.Left ) );
			lookupColumns.Add( new QuarofenGridColumn( "ITEM", "Κωδικός", 18, -1, HorizontalAlignment.Left ) );
			lookupColumns.Add( new QuarofenGridColumn( "YPOL_QTY", "Ποσότητα", 10, -1, HorizontalAlignment.Right ) );

			lookupOrder = "APXCODE, ITEM";
		}

		public override object Create()
		{
			return new ItemStorageRec( this );
		}

		/// <summary>
		/// Builds the two-column key to match the pk index and casts the base result to
		/// ItemStorageRec, which holds because Create builds that type.
		/// </summary>
		public ItemStorageRec LoadRec( string apxCode, string itemCode )
		{
			PrimaryKey pk = new PrimaryKey();
			pk[ "APXCODE" ] = apxCode;
			pk[ "ITEM" ] = itemCode;

			return (ItemStorageRec) LoadRec( pk );
		}

		public ModelList LoadRecordsOfItem( string item )
		{
			// A null or empty code returns an empty list without querying the database, so rows
			// whose ITEM is empty are never matched this way.
			if ( item == null || item.Length == 0 )
			{
				return new ModelList();
			}

			// The code goes through the driver's FormatString instead of being pasted in raw, and
			// the rows come back ordered by warehouse code.
			string where = "ITEM = " + Database.Driver.FormatString( item );
			return LoadMany( where, "APXCODE" );
		}

		public void DeleteRecordsOfItem( string item )
		{
			if ( item == null || item.Length == 0 )
			{
				return;
			}

			// Removes every warehouse row of the item with a single DELETE statement run straight
			// on the driver, so no record is loaded first; the table name is quoted in backticks,
			// and a null or empty code has already returned without doing anything.
			string where = "ITEM = " + Database.Driver.FormatString( item );

			string sql = "DELETE FROM `" + Name + "` WHERE " + where;
			Database.Driver.ExecuteNonQuery( sql );
		}
	}
}

using System;
using System.Windows.Forms;
using EvriRio.DAL;

namespace EvriRio
{
   /// <summary>
   /// Provides storage for CLOB and BLOB.
   /// </summary>
   public class BigDataRec : Record
   {
      public BigDataRec( Table table )
         : base( table )
      {
         Clear();
      }

      public string Keyword
      {
         get { return strField( "KEYWORD" ); }
         set { setField( "KEYWORD", value ); }
      }

      public string Data
      {
         get { return strField( "DATA" ); }
         set { setField( "DATA", value ); }
      }
   }

   /// <summary>
   /// File definition for BIG_DATA_FILE - stores objects serialised to string.
   /// </summary>
   public class BigDataTable : Table
   {
      public BigDataTable( DatabaseWithTables database )
         : base( database )
      {
         name = "bigData";
         // Keywords are limited to 20 characters; they are the unique primary key.
         fields.Add( "KEYWORD", "Κλειδί", FieldType.String, 20 );
         // Serialised data is capped at 0x10000 = 65536 characters.
         fields.Add( "DATA", "Δεδομένα", FieldType.String, 0x10000 ); // 64K
         indexes.Add( "pk", new string[] { "KEYWORD" }, true );
         lookupColumns.Add( new QuarofenGridColumn( "KEYWORD", "Κλειδί", 10, -1, HorizontalAlignment.Left, null ) );
         lookupOrder = "KEYWORD";
      }

      public override object Create()
      {
         return new BigDataRec( this );
      }

      /// <summary>
      /// Loads a record.
      /// </summary>
      /// <param name="keyword">A key to load from.</param>
      /// <returns>A model loaded in memory. If not found, the model will be null.</returns>
      public BigDataRec LoadRec( string keyword )
      {
         // Returns null when no record has this keyword.
         PrimaryKey key = new PrimaryKey( "KEYWORD", keyword );
         return (BigDataRec) LoadRec( key );
      }
   }
}

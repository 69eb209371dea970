/*
 * Defines the "recinp" table of income entries: its columns, indexes, lookup grid columns and
 * lookup sort order, all filled into collections inherited from Table. Create makes
 * IncomesEntryRec objects tied to this table. Each entry carries header data such as code, series,
 * number, date and customer. It also holds four groups of eight numbered amount, category and tax
 * columns, followed by total columns.
 */
namespace Sx
{
    using System;
    using EvriRio;
    using System.Windows.Forms;

    public class IncomesEntryTable : Table
    {
        public IncomesEntryTable( DatabaseWithTables database )
            : base( database )
        {
            name = "recinp";
            caption = "Εγγραφές Εσόδων";
            fields.Add( "INVCODE", "Παρ/κό", FieldType.String, 4 );
            fields.Add( "SEIRA", "Σειρά", FieldType.Numeric, 2 );
            fields.Add( "INVNO", "Αριθμός", FieldType.String, 16 );
            fields.Add( "INVDTE", "Ημ/νία", FieldType.Date, 10 );
            fields.Add( "CUSTNO", "Πελάτης", FieldType.String, 20 );
            fields.Add( "COMPANY", "Επωνυμία", FieldType.String, 100 );
            fields.Add( "VPNUM", "Α/Α Προμ", FieldType.String, 16 );
            fields.Add( "TXNS_COUNT", "Πλήθος στοιχείων", FieldType.Numeric, 8 );
            fields.Add( "CASHREG", "Ταμειακή", FieldType.String, 15 );
            // Each loop adds eight columns named by appending the plain number, such as "SUB1"
            // through "SUB8", with no zero padding. The four loops together add 32 columns in
            // group order, all SUBs before all CATEGORYs.
            for( int i = 1; i <= 8; i++ )
                fields.Add( "SUB" + i.ToString(), "", FieldType.Numeric, 15, 2 );
            for( int i = 1; i <= 8; i++ )
                fields.Add( "CATEGORY" + i.ToString(), "", FieldType.String, 4 );
            for( int i = 1; i <= 8; i++ )
                fields.Add( "TAXCODE" + i.ToString(), "", FieldType.String, 1 );
            for( int i = 1; i <= 8; i++ )
                fields.Add( "TAX" + i.ToString(), "", FieldType.Numeric, 15, 2 );
            fields.Add( "EPSUB", "", FieldType.Numeric, 15, 2 );
            fields.Add( "EPTAX", "", FieldType.Numeric, 15, 2 );
            fields.Add( "KENA_SUB", "Σύνολο Κ.Α. Κενών", FieldType.Numeric, 15, 2 );
            fields.Add( "KENA_TAX", "Σύνολο ΦΠΑ. Κενών", FieldType.Numeric, 15, 2 );
            fields.Add( "PARAKRAT_SUB", "Σύνολο Κ.Α. παρακρατήσεων", FieldType.Numeric, 15, 2 );
            fields.Add( "PARAKRAT_TAX", "Σύνολο ΦΠΑ. παρακρατήσεων", FieldType.Numeric, 15, 2 );
            fields.Add( "INVAMT", "", FieldType.Numeric, 15, 2 );
            fields.Add( "MYF_SUB", "Καθ. αξία για Συγκεντρωτικές", FieldType.Numeric, 15, 2 );
            fields.Add( "MYF_TAX", "Αξία ΦΠΑ για Συγκεντρωτικές", FieldType.Numeric, 15, 2 );

            // The unique key is the triple of code, series and number. The same INVNO can
            // therefore appear again under another INVCODE or SEIRA, but never twice with both the
            // same.
            indexes.Add( "pk", new string[] { "INVCODE", "SEIRA", "INVNO" }, true ); //primary key
            // These secondary indexes are non-unique, unlike "pk", so many entries can share one
            // date or one customer.
            indexes.Add( "k1", "INVDTE", false );
            indexes.Add( "k2", "CUSTNO", false );

            // The caption uses the same three fields as the primary key, so it identifies exactly
            // one entry.
            captionFieldNames = new string[] { "INVCODE", "SEIRA", "INVNO" };
            lookupColumns.Add( new QuarofenGridColumn( "INVCODE", "Παρ", 4, -1, HorizontalAlignment.Left, null ) );
            lookupColumns.Add( new QuarofenGridColumn( "INVDTE", "Ημ/νία", 10, -1, HorizontalAlignment.Left, null ) );
            lookupColumns.Add( new QuarofenGridColumn( "CUSTNO", "Πελάτης", 10, -1, HorizontalAlignment.Left, null ) );
            lookupColumns.Add( new QuarofenGridColumn( "COMPANY", "Επωνυμία", 35, -1, HorizontalAlignment.Left, null ) );
            lookupColumns.Add( new QuarofenGridColumn( "SEIRA", "Σ", 2, -1, HorizontalAlignment.Left, null ) );
            lookupColumns.Add( new QuarofenGridColumn( "INVNO", "Α/Α", 8, -1, HorizontalAlignment.Right, null ) );
            // Lookups list entries by date with the newest first.
            lookupOrder = "INVDTE DESC";
        }

        public override object Create()
        {
            return new IncomesEntryRec( this );
        }
    }
}

/*
 * Defines the "sxcust" customer table: its columns, a unique key on CUSTNO, indexes on company
 * name and tax number, and a lookup grid sorted by company. Create makes SxCustomerRec objects.
 * LoadRec and RecExists wrap the base key-based calls so callers pass just a customer code. Before
 * a structure migration, the hook renames an older "arcust" table to this one when only the old
 * table is present.
 */
namespace Sx
{
    using System;
    using EvriRio;
    using System.Windows.Forms;

    public class SxCustomerTable : Table
    {
        public SxCustomerTable( DatabaseWithTables database )
            : base( database )
        {
            name = "sxcust";
            caption = "Πελάτες";
            fields.Add( "CUSTNO", "Κωδικός", FieldType.String, 20 );
            fields.Add( "AFMCNT", "Χώρα ΑΦΜ", FieldType.String, 3 );
            fields.Add( "AFM", "Α.Φ.Μ.", FieldType.String, 12 );
            fields.Add( "COMPANY", "Επωνυμία", FieldType.String, 100 );
            fields.Add( "JOB", "Επάγγελμα", FieldType.String, 4 );
            fields.Add( "ADDRESS1", "Διεύθυνση 1", FieldType.String, 100 );
            fields.Add( "ADDRESS2", "Διεύθυνση 2", FieldType.String, 100 );
            fields.Add( "STATCODE", "Προθ.Λογιστικής", FieldType.String, 15 );
            fields.Add( "CITY", "Πόλη", FieldType.String, 30 );
            fields.Add( "BLOCKED", "Μπλοκαρισμένος", FieldType.String, 1 );
            fields.Add( "TAX", "ΦΠΑ (Ν/Ο/Μ)", FieldType.String, 1 );
            fields.Add( "ZIP", "T.K.", FieldType.String, 10 );
            fields.Add( "GLLINK", "Δ.Ο.Υ.", FieldType.String, 30 );
            fields.Add( "CONTACT1", "Επικοινωνία", FieldType.String, 100 );
            fields.Add( "CONTACT2", "Επικοινωνία", FieldType.String, 100 );
            fields.Add( "TITLE", "Υπεύθυνος", FieldType.String, 100 );
            fields.Add( "PHONE1", "Τηλέφωνο 1", FieldType.String, 15 );
            fields.Add( "PHONE2", "Τηλέφωνο 2", FieldType.String, 15 );
            fields.Add( "FAX", "Fax", FieldType.String, 15 );
            fields.Add( "PTERMS", "Τρόπος πληρ.", FieldType.String, 4 );
            fields.Add( "PRICECODE", "Τιμοκατάλογος", FieldType.String, 1 );
            fields.Add( "TERR", "Περιοχή", FieldType.String, 4 );
            fields.Add( "SALESMN", "Πωλητής", FieldType.String, 4 );
            fields.Add( "DISC", "Εκπτωση", FieldType.Numeric, 5, 2 );
            fields.Add( "DROM", "Δρομολόγιο", FieldType.String, 4 );
            fields.Add( "LIMIT", "Πλαφόν", FieldType.Numeric, 15, 2 );
            fields.Add( "APXREVSH", "Χρέωση απογραφής", FieldType.Numeric, 15, 2 );
            fields.Add( "APPISTVSH", "Πίστωση απογραφής", FieldType.Numeric, 15, 2 );
            fields.Add( "YTDSLSXR", "Αξία τιμολογίων", FieldType.Numeric, 15, 2 );
            fields.Add( "YTDSLSPI", "Αξία πιστωτικών", FieldType.Numeric, 15, 2 );
            fields.Add( "YTDARTIM", "Αρ. τιμολογίων", FieldType.Numeric, 10 );
            fields.Add( "YTDARPIS", "Αρ. πιστωτικών", FieldType.Numeric, 10 );
            fields.Add( "YTDXR", "Χρέωση χρήσης", FieldType.Numeric, 15, 2 );
            fields.Add( "YTDPI", "Πίστωση χρήσης", FieldType.Numeric, 15, 2 );
            fields.Add( "ONOFFER", "", FieldType.Numeric, 15, 2 );
            fields.Add( "ONORDER", "", FieldType.Numeric, 15, 2 );
            fields.Add( "ONDELAP", "", FieldType.Numeric, 15, 2 );
            fields.Add( "YTDXONDR", "", FieldType.Numeric, 15, 2 );
            fields.Add( "YTDLIAN", "", FieldType.Numeric, 15, 2 );
            fields.Add( "LDATE", "", FieldType.Date, 10 );
            fields.Add( "LASTPAY", "", FieldType.Date, 10 );
            // NOTES is declared far wider than any other column, at 65536 characters.
            fields.Add( "NOTES", "Σχόλια", FieldType.String, 65536 );
            fields.Add( "YPOLOIPA", "", FieldType.String, 360 );
            fields.Add( "ISTORIKO", "", FieldType.String, 360 );
            fields.Add( "FEATURE", "Χαρακτηρισμός", FieldType.String, 4 );
            fields.Add( "KEPYO", "Υποχρ.ΚΕΠΥΟ (Ν/Ο/1)", FieldType.String, 1 );
            fields.Add( "ZONH_OMD", "Ζώνη ομάδας", FieldType.String, 1 );

            // CUSTNO alone is the unique key. COMPANY and AFM below are non-unique, so two
            // customers may share a name or a tax number.
            indexes.Add( "pk", new string[] { "CUSTNO" }, true );//primary key
            indexes.Add( "k1", "COMPANY", false );
            indexes.Add( "k2", "AFM", false );

            // The caption shows only the company name, which need not be unique, unlike the key.
            captionFieldNames = new string[] { "COMPANY" };
            lookupColumns.Add( new QuarofenGridColumn( "CUSTNO", "Κωδικός", 15, -1, HorizontalAlignment.Left, null ) );
            lookupColumns.Add( new QuarofenGridColumn( "COMPANY", "Επωνυμία", 35, -1, HorizontalAlignment.Left, null ) );
            lookupColumns.Add( new QuarofenGridColumn( "AFM", "Α.Φ.Μ.", 12, -1, HorizontalAlignment.Left, null ) );
            lookupColumns.Add( new QuarofenGridColumn( "PHONE1", "Τηλέφωνο", 15, -1, HorizontalAlignment.Left, null ) );
            // Lookup rows are ordered by company name, matching the "k1" index.
            lookupOrder = "COMPANY";
        }

        public override object Create()
        {
            return new SxCustomerRec( this );
        }

        /// <summary>
        /// Builds a one-field PrimaryKey from the customer code and casts the base result to
        /// SxCustomerRec. A null result from the base passes through the cast as null.
        /// </summary>
        public SxCustomerRec LoadRec( string custNo )
        {
            PrimaryKey keys = new PrimaryKey();
            keys[ "CUSTNO" ] = custNo;
            return (SxCustomerRec)base.LoadRec( keys );
        }

        /// <summary>
        /// Uses the same one-field key as LoadRec, but only reports whether the row exists, without
        /// returning a record.
        /// </summary>
        public bool RecExists( string custNo )
        {
            PrimaryKey keys = new PrimaryKey();
            keys[ "CUSTNO" ] = custNo;
            return base.RecExists( keys );
        }

        /// <summary>
        /// Renames "arcust" into this table only when the old table exists and "sxcust" does not
        /// yet exist. The second check stops a later migration from renaming again once "sxcust" is
        /// present. The rename is given GetStructure(), the structure this class defines.
        /// </summary>
        protected override void onBeforeStructureMigration( int existingVersion, int targetVersion )
        {
            if( database.Driver.TableExists( "arcust" ) && !database.Driver.TableExists( name ) )
                database.Driver.RenameTable( "arcust", GetStructure() );
        }
    }
}

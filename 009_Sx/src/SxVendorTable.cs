/*
 * Defines the vendor table for the EvriRio table framework. The constructor sets the stored name
 * and caption, lists every column with its type and size, adds a unique key on VENDNO and two
 * non-unique indexes, and sets the columns and sort order used for lookup lists. Create returns a
 * new SxVendorRec bound to this table. The two vendor-number helpers wrap the number in a
 * PrimaryKey before calling the base load and existence checks. Before structure migration, an
 * older table is renamed to sxvend when needed.
 */
using System.Windows.Forms;
using EvriRio;

namespace Sx
{
    public class SxVendorTable : Table
    {
        public SxVendorTable(DatabaseWithTables database)
            : base(database)
        {
            // The rename check in onBeforeStructureMigration tests for this same name, so the two
            // must stay in step.
            name = "sxvend";
            caption = "Προμηθευτές";

            // Each field takes a name, caption, type and length; Numeric fields add a decimal
            // count as a further argument.
            fields.Add("VENDNO", "Κωδικός", FieldType.String, 20);
            fields.Add("AFMCNT", "Χώρα ΑΦΜ", FieldType.String, 3);
            fields.Add("AFM", "Α.Φ.Μ.", FieldType.String, 12);
            fields.Add("COMPANY", "Επωνυμία", FieldType.String, 100);
            fields.Add("JOB", "Επάγγελμα", FieldType.String, 4);
            fields.Add("ADDRESS1", "Διεύθυνση 1", FieldType.String, 100);
            fields.Add("ADDRESS2", "Διεύθυνση 2", FieldType.String, 100);
            fields.Add("STATCODE", "Προθ.Λογιστικής", FieldType.String, 15);
            fields.Add("CITY", "Πόλη", FieldType.String, 30);
            fields.Add("BLOCKED", "Μπλοκαρισμένος", FieldType.String, 1);
            fields.Add("TAX", "ΦΠΑ (Ν/Ο/Μ)", FieldType.String, 1);
            fields.Add("ZIP", "T.K.", FieldType.String, 10);
            fields.Add("GLLINK", "Δ.Ο.Υ.", FieldType.String, 30);
            fields.Add("CONTACT1", "Επικοινωνία", FieldType.String, 100);
            fields.Add("CONTACT2", "Επικοινωνία", FieldType.String, 100);
            fields.Add("TITLE", "Υπεύθυνος", FieldType.String, 100);
            fields.Add("PHONE1", "Τηλέφωνο 1", FieldType.String, 15);
            fields.Add("PHONE2", "Τηλέφωνο 2", FieldType.String, 15);
            fields.Add("FAX", "Fax", FieldType.String, 15);
            fields.Add("PTERMS", "Τρόπος πληρ.", FieldType.String, 4);
            fields.Add("PRPLHR", "Ζώνη πληρ.", FieldType.String, 1);
            fields.Add("TERR", "Περιοχή", FieldType.String, 4);
            fields.Add("ANTIPR", "Αντιπρόσωπος", FieldType.String, 4);
            fields.Add("DISC", "Εκπτωση", FieldType.Numeric, 5, 2);
            fields.Add("DROM", "Δρομολόγιο", FieldType.String, 4);
            fields.Add("LIMIT", "Πλαφόν", FieldType.Numeric, 15, 2);
            fields.Add("APXREVSH", "Χρέωση απογραφής", FieldType.Numeric, 15, 2);
            fields.Add("APPISTVSH", "Πίστωση απογραφής", FieldType.Numeric, 15, 2);
            fields.Add("YTDSLSXR", "Αξία τιμολογίων", FieldType.Numeric, 15, 2);
            fields.Add("YTDSLSPI", "Αξία πιστωτικών", FieldType.Numeric, 15, 2);
            // Invoice and credit counts are stored as Numeric with zero decimals rather than as a
            // separate integer type.
            fields.Add("YTDARTIM", "Αρ. τιμολογίων", FieldType.Numeric, 10, 0);
            fields.Add("YTDARPIS", "Αρ. πιστωτικών", FieldType.Numeric, 10, 0);
            fields.Add("YTDXR", "Χρέωση χρήσης", FieldType.Numeric, 15, 2);
            fields.Add("YTDPI", "Πίστωση χρήσης", FieldType.Numeric, 15, 2);
            // Fields with an empty caption are registered with no display label.
            fields.Add("ONOFFER", "", FieldType.Numeric, 15, 2);
            fields.Add("ONORDER", "", FieldType.Numeric, 15, 2);
            fields.Add("ONDELAP", "", FieldType.Numeric, 15, 2);
            fields.Add("YTDXONDR", "", FieldType.Numeric, 15, 2);
            fields.Add("YTDLIAN", "", FieldType.Numeric, 15, 2);
            fields.Add("LDATE", "", FieldType.Date, 10, 0);
            fields.Add("LASTPAY", "", FieldType.Date, 10, 0);
            // NOTES is sized far beyond the other string columns to hold free text.
            fields.Add("NOTES", "Σχόλια", FieldType.String, 65536);
            fields.Add("YPOLOIPA", "", FieldType.String, 360);
            fields.Add("ISTORIKO", "", FieldType.String, 360);
            fields.Add("FEATURE", "Χαρακτηρισμός", FieldType.String, 4);
            fields.Add("KEPYO", "Υποχρ.ΚΕΠΥΟ (Ν/Ο/1)", FieldType.String, 1);
            
            // The true flag makes pk unique, so each VENDNO names one vendor; LoadRec and
            // RecExists build their keys from this column alone.
            indexes.Add("pk", new string[] { "VENDNO" }, true);
            // k1 and k2 each take one column and allow duplicates, since several vendors may share
            // a company name or tax number.
            indexes.Add("k1", "COMPANY", false);
            indexes.Add("k2", "AFM", false);

            // COMPANY is the only column listed as the record's caption field.
            captionFieldNames = new string[] { "COMPANY" };
            // Each lookup column gives field, heading, width, then -1 and alignment; lookupOrder
            // below sorts the list by COMPANY.
            lookupColumns.Add(new QuarofenGridColumn("VENDNO", "Κωδικός", 15, -1, HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("COMPANY", "Επωνυμία", 35, -1, HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("AFM", "Α.Φ.Μ.", 12, -1, HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("PHONE1", "Τηλέφωνο", 15, -1, HorizontalAlignment.Left, null));
            lookupOrder = "COMPANY";
        }   // Constructor.


        public override object Create()
        {
            // Passing this table binds the new record to it; LoadRec's cast to SxVendorRec relies
            // on records being of this type.
            return new SxVendorRec(this);
        }   // Method Create.


        public SxVendorRec LoadRec(string vendNo)
        {
            // VENDNO is the key's only entry, matching the pk index definition.
            PrimaryKey keyValue = new PrimaryKey();
            keyValue["VENDNO"] = vendNo;
            return (SxVendorRec)base.LoadRec(keyValue);
        }   // Method LoadRec.


        public bool RecExists(string vendNo)
        {
            // Built the same way as in LoadRec, so both helpers look up the same record for a
            // given number.
            PrimaryKey keyValue = new PrimaryKey();
            keyValue["VENDNO"] = vendNo;
            return base.RecExists(keyValue);
        }   // Method RecExists.


        protected override void onBeforeStructureMigration(int existingVersion, int targetVersion)
        {
            // the table is formerly apvend, we need to rename it.
            if (database.Driver.TableExists("apvend") && !database.Driver.TableExists("sxvend"))
            {
                // The target is given as this table's structure rather than as a bare name.
                database.Driver.RenameTable("apvend", GetStructure());
            }
        }   // Method onBeforeStructureMigration
    }   // Class SxVendorTable.
}   // Namespace Sx.

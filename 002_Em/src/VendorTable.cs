/*
 * Declares the layout of the vendor table and gives typed access to its records. The constructor
 * sets the table name and caption, then registers relations that each pass VENDNO, code fields
 * linked to Pin tables, every column with its type and size, custom fields, indexes, and the
 * columns shown in lookup grids. Create, RecExists and LoadRec build or fetch VendorRec objects
 * through a one-column VENDNO key, the same column the pk index uses. After a structure migration
 * that crosses version 46, every existing record is loaded and updated with KB_NEUTRAL_SEARCH
 * named.
 */
using System;
using EvriRio;
using Em.Artabl;
using System.Windows.Forms;
using Em.Strategies;

namespace Em
{
    public class VendorTable : Table
    {
        public VendorTable(DatabaseWithTables database)
            : base(database)
        {
            name = "apvend";
            caption = "Προμηθευτές";

            // Each relation passes VENDNO, the pk column. The two apmast relations differ only in
            // their second and third arguments, and the second one also takes an extra FOB
            // argument.
            relations.Add(new Relation("apmast", "txns_tim",  "Αγορές (Τιμ)",        "", "VENDNO"));
            relations.Add(new Relation("apmast", "txns_fob",  "Αγορές (Αποστ)",      "", "VENDNO", "FOB"));
            relations.Add(new Relation("apcass", "plr",       "Πληρωμές",            "", "VENDNO"));
            relations.Add(new Relation("axiogr", "axs",       "Αξιόγραφα",            "", "VENDNO"));

            // Each entry pairs a code field declared below with a Pin table. All eight of those
            // fields are declared as 4-character strings, so the codes they hold can be at most
            // four characters long.
            subTableRelations.Add(new SubTableRelation("JOB",                   Pin.Jobs));
            subTableRelations.Add(new SubTableRelation("PTERMS",                Pin.PaymentTerms));
            subTableRelations.Add(new SubTableRelation("TERR",                  Pin.Territories));
            subTableRelations.Add(new SubTableRelation("ANTIPR",                Pin.Antiprosopoi));
            subTableRelations.Add(new SubTableRelation("DROM",                  Pin.Dromologia));
            subTableRelations.Add(new SubTableRelation("FEATURE",               Pin.Features));
            subTableRelations.Add(new SubTableRelation("PRAKTOREIO",            Pin.Praktoreia));
            subTableRelations.Add(new SubTableRelation("GROUPCODE",             Pin.VendorGroups));
            
            // Each field takes a name, caption, type and size. Numeric fields such as DISC and
            // LIMIT add a second number, 2, which counts such as YTDARTIM leave out.
            fields.Add("VENDNO",                "Κωδικός",                       FieldType.String, 20);
            fields.Add("COMMON_CODE",      		"Κωδικός ομαδοποίησης",		     FieldType.String, 18);
            // migrateKbNeutralSearch puts existing rows through Update for this field when the
            // structure passes version 46.
            fields.Add("KB_NEUTRAL_SEARCH",		"Keyboard neutral δεδομένα αναζήτησης", FieldType.String,250);
            fields.Add("AFMCNT",                "Χώρα ΑΦΜ",                      FieldType.String,  3);
            // AFM is also indexed as k2 and shown in the lookup grid.
            fields.Add("AFM",                   "Α.Φ.Μ.",                        FieldType.String, 12);
            // COMPANY is indexed by k1 and is also used as the caption field and the lookup sort
            // order.
            fields.Add("COMPANY",               "Επωνυμία",                      FieldType.String,100);
            fields.Add("JOB",                   "Επάγγελμα",                     FieldType.String,  4);
            fields.Add("ADDRESS1",              "Διεύθυνση 1",                   FieldType.String,100);
            fields.Add("ADDRESS2",              "Διεύθυνση 2",                   FieldType.String,100);
            fields.Add("STATCODE",              "Προθ.Λογιστικής",               FieldType.String, 15);
            fields.Add("BRIDGECODE",            "Κωδ.Γέφυρας",                   FieldType.String, 15);
            fields.Add("CITY",                  "Πόλη",                          FieldType.String, 30);
            // Like TAX, CORRESPONDENCE and KEPYO, this is a one-character code field.
            fields.Add("BLOCKED",               "Μπλοκαρισμένος",                FieldType.String,  1);
            fields.Add("TAX",                   "ΦΠΑ (Ν/Ο/Μ)",                   FieldType.String,  1);
            fields.Add("ZIP",                   "T.K.",                          FieldType.String, 10);
            fields.Add("GLLINK",                "Δ.Ο.Υ.",                        FieldType.String, 30);  // This field contains the DOY code
            fields.Add("CONTACT1",              "Επικοινωνία",                   FieldType.String,100);
            fields.Add("CONTACT2",              "Επικοινωνία",                   FieldType.String,100);
            fields.Add("TITLE",                 "Υπεύθυνος",                     FieldType.String,100);
            fields.Add("PHONE1",                "Τηλέφωνο 1",                    FieldType.String, 15);
            fields.Add("PHONE2",                "Τηλέφωνο 2",                    FieldType.String, 15);
            fields.Add("FAX",                   "Fax",                           FieldType.String, 15);
            fields.Add("EMAIL",                 "Email",                         FieldType.String, 30);
            fields.Add("WEB_URL",               "Web URL",                       FieldType.String, 80);
            fields.Add("CORRESPONDENCE",        "Αλληλογραφία (N/O)",            FieldType.String,  1);
            fields.Add("PTERMS",                "Τρόπος πληρ.",                  FieldType.String,  4);
            fields.Add("PRPLHR",                "Ζώνη πληρ.",                    FieldType.String,  1);
            fields.Add("TERR",                  "Περιοχή",                       FieldType.String,  4);
            fields.Add("COUNTRY",               "Χώρα",                          FieldType.String,  4);
            fields.Add("ANTIPR",                "Αντιπρόσωπος",                  FieldType.String,  4);
            fields.Add("DISC",                  "Εκπτωση",                       FieldType.Numeric, 5, 2);
            fields.Add("DROM",                  "Δρομολόγιο",                    FieldType.String, 4);
            fields.Add("LIMIT",                 "Πλαφόν",                        FieldType.Numeric, 15, 2);
            fields.Add("GROUPCODE",             "Ομάδα",                         FieldType.String, 4);
            fields.Add("VAT_EXEMPTION",         "Απαλλαγή ΦΠΑ",                  FieldType.String,10);
            fields.Add("FEATURE",               "Χαρακτηρισμός",                 FieldType.String,  4);
            fields.Add("KEPYO",                 "Υποχρ.ΚΕΠΥΟ (Ν/Ο/1)",           FieldType.String,  1);
            fields.Add("PRAKTOREIO",            "Πρακτορείο",                    FieldType.String,  4);
            // NOTES is declared at 65536 characters, far wider than any other field here.
            fields.Add("NOTES",                 "Σχόλια",                        FieldType.String, 65536);

            // Five contact groups follow with the same layout: name, title, phone and extension at
            // 15 characters each, and email at 40.
            fields.Add("CONTACT1_NAME",         "Επαφή 1 Ονομα",                 FieldType.String, 15);
            fields.Add("CONTACT1_TITLE",        "Επαφή 1 Θέση",                  FieldType.String, 15);
            fields.Add("CONTACT1_PHONE",        "Επαφή 1 Τηλεφωνο",              FieldType.String, 15);
            fields.Add("CONTACT1_EXTENSION",    "Επαφή 1 Εσωτερικό",             FieldType.String, 15);
            fields.Add("CONTACT1_EMAIL",        "Επαφή 1 Email",                 FieldType.String, 40);

            fields.Add("CONTACT2_NAME",         "Επαφή 2 Ονομα",                 FieldType.String, 15);
            fields.Add("CONTACT2_TITLE",        "Επαφή 2 Θέση",                  FieldType.String, 15);
            fields.Add("CONTACT2_PHONE",        "Επαφή 2 Τηλεφωνο",              FieldType.String, 15);
            fields.Add("CONTACT2_EXTENSION",    "Επαφή 2 Εσωτερικό",             FieldType.String, 15);
            fields.Add("CONTACT2_EMAIL",        "Επαφή 2 Email",                 FieldType.String, 40);

            fields.Add("CONTACT3_NAME",         "Επαφή 3 Ονομα",                 FieldType.String, 15);
            fields.Add("CONTACT3_TITLE",        "Επαφή 3 Θέση",                  FieldType.String, 15);
            fields.Add("CONTACT3_PHONE",        "Επαφή 3 Τηλεφωνο",              FieldType.String, 15);
            fields.Add("CONTACT3_EXTENSION",    "Επαφή 3 Εσωτερικό",             FieldType.String, 15);
            fields.Add("CONTACT3_EMAIL",        "Επαφή 3 Email",                 FieldType.String, 40);

            fields.Add("CONTACT4_NAME",         "Επαφή 4 Ονομα",                 FieldType.String, 15);
            fields.Add("CONTACT4_TITLE",        "Επαφή 4 Θέση",                  FieldType.String, 15);
            fields.Add("CONTACT4_PHONE",        "Επαφή 4 Τηλεφωνο",              FieldType.String, 15);
            fields.Add("CONTACT4_EXTENSION",    "Επαφή 4 Εσωτερικό",             FieldType.String, 15);
            fields.Add("CONTACT4_EMAIL",        "Επαφή 4 Email",                 FieldType.String, 40);

            fields.Add("CONTACT5_NAME",         "Επαφή 5 Ονομα",                 FieldType.String, 15);
            fields.Add("CONTACT5_TITLE",        "Επαφή 5 Θέση",                  FieldType.String, 15);
            fields.Add("CONTACT5_PHONE",        "Επαφή 5 Τηλεφωνο",              FieldType.String, 15);
            fields.Add("CONTACT5_EXTENSION",    "Επαφή 5 Εσωτερικό",             FieldType.String, 15);
            fields.Add("CONTACT5_EMAIL",        "Επαφή 5 Email",                 FieldType.String, 40);

            // The two bank-account groups share the same three fields and the same captions, so
            // only the 1 or 2 in the field name tells them apart.
            fields.Add("BANKACNT1_IBAN",        "IBAN",                          FieldType.String, 50);
            fields.Add("BANKACNT1_BIC",         "BIC",                           FieldType.String, 12);
            fields.Add("BANKACNT1_BANK",        "Κωδ. Τράπεζας",                 FieldType.String, 4);

            fields.Add("BANKACNT2_IBAN",        "IBAN",                          FieldType.String, 50);
            fields.Add("BANKACNT2_BIC",         "BIC",                           FieldType.String, 12);
            fields.Add("BANKACNT2_BANK",        "Κωδ. Τράπεζας",                 FieldType.String, 4);

			fields.Add("ONOFFER",             	"Προσφορές",                     FieldType.Numeric, 15, 2);
            fields.Add("ONORDER",               "Παραγγελίες",                   FieldType.Numeric, 15, 2);
            fields.Add("ONDELAP",               "Δελτία αποστολής",              FieldType.Numeric, 15, 2);
            
            fields.Add("YTDXONDR",              "Χονδρική YTD",                  FieldType.Numeric, 15, 2);
            fields.Add("YTDLIAN",               "Λιανική YTD",                   FieldType.Numeric, 15, 2);
            
            // Per-period figures packed into one string. The trial balance reads the accounts
            // table's field of this name through QuarofenStr.GetMonthlySum, using slot m for debits
            // and m+12 for credits.
            fields.Add("YPOLOIPA",              "Χρέωση-πίστωση ανά περίοδο",    FieldType.String, 360);
            // ISTORIKO is declared with the same 360-character size as YPOLOIPA.
            fields.Add("ISTORIKO",              "Καθ.Τζίρος Φέτος-Πέρσυ ανά περίοδο",FieldType.String, 360);
            
            // Date fields are declared with size 10.
            fields.Add("ENTERED",               "Ημ/νία δημιουργίας",            FieldType.Date, 10);
            fields.Add("LDATE",                 "Ημ/νία τελευταίας πίστωσης (αγοράς)", FieldType.Date, 10);
            fields.Add("LASTPAY",               "Ημ/νία τελευταίας χρέωσης (είσπραξης)", FieldType.Date, 10);
            
            // The trial balance reads properties with these four names from account records. It
            // uses ApXrevsh and ApPistvsh as the opening debit and credit, and YtdXr and YtdPi as
            // the yearly movement.
            fields.Add("APXREVSH",              "Χρέωση απογραφής",              FieldType.Numeric, 15, 2);
            fields.Add("APPISTVSH",             "Πίστωση απογραφής",             FieldType.Numeric, 15, 2);
            fields.Add("YTDXR",                 "Χρέωση χρήσης",                 FieldType.Numeric, 15, 2);
            fields.Add("YTDPI",                 "Πίστωση χρήσης",                FieldType.Numeric, 15, 2);
            // The trial balance shown computes its own balances and does not read this stored
            // balance.
            fields.Add("YPOLOIPO",              "Υπόλοιπο",                      FieldType.Numeric, 15, 2);
            // The four KEPYO figures are two amounts at 15,2 and two counts at size 10 with no
            // second number.
            fields.Add("YTDSLSXR",              "ΚΕΠΥΟ: Αξία τιμολογίων",        FieldType.Numeric, 15, 2);
            fields.Add("YTDSLSPI",              "ΚΕΠΥΟ: Αξία πιστωτικών",        FieldType.Numeric, 15, 2);
            fields.Add("YTDARTIM",              "ΚΕΠΥΟ: Αρ. τιμολογίων",         FieldType.Numeric, 10);
            fields.Add("YTDARPIS",              "ΚΕΠΥΟ: Αρ. πιστωτικών",         FieldType.Numeric, 10);
            
			// Custom fields are added at this point, after every fixed column and before the
			// indexes and lookup setup.
			CustomFieldsStrategy.AddCustomFieldsToTable(this, 4, 2, 2);

            // Only pk takes an array of columns and passes true. RecExists and LoadRec build their
            // PrimaryKey from this same VENDNO column.
            indexes.Add("pk", new [] {"VENDNO"}, true);
            indexes.Add("k1", "COMPANY", false);
            indexes.Add("k2", "AFM", false);

            // COMPANY is the record's caption field, and through lookupOrder below it is also the
            // lookup grid's sort column, which is the column k1 indexes.
            captionFieldNames = new[] { "COMPANY" };
            // The lookup grid widths add up to 77 (15+35+12+15). VENDNO is shown 15 wide even
            // though the field holds up to 20 characters.
            lookupColumns.Add(new QuarofenGridColumn("VENDNO",     "Κωδικός",      15, -1, HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("COMPANY",    "Επωνυμία",     35, -1, HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("AFM",        "Α.Φ.Μ.",       12, -1, HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("PHONE1",     "Τηλέφωνο",     15, -1, HorizontalAlignment.Left, null));
            lookupOrder = "COMPANY";
        }
        /// <summary>
        /// Returns a VendorRec bound to this table, the same type that LoadRec below casts to.
        /// </summary>
        public override object Create()
        {
            return new VendorRec(this);
        }
        /// <summary>
        /// Wraps the code in a one-column key on VENDNO, which matches the pk index.
        /// </summary>
        public bool RecExists(string vendNo)
        {
            return base.RecExists(new PrimaryKey("VENDNO", vendNo));
        }
        /// <summary>
        /// If the base call returns null, the cast passes the null through instead of throwing, so
        /// callers get null back.
        /// </summary>
        public VendorRec LoadRec(string vendNo)
        {
            return (VendorRec)LoadRec(new PrimaryKey("VENDNO", vendNo));
        }
        protected override void onAfterStructureMigration(int existingVersion, int targetVersion)
        {
            // The base migration step runs before the vendor-specific one below.
            base.onAfterStructureMigration(existingVersion, targetVersion);

            // This runs only when the migration crosses version 46. A move from 45 to 47 runs it,
            // but 46 to 47 and 40 to 45 do not, so a database goes through it once as it passes
            // that version.
            if (existingVersion < 46
                && targetVersion >= 46)
            {
                migrateKbNeutralSearch();
            }
        }
        private void migrateKbNeutralSearch()
        {
            // Null is passed for both the filter and the order, where the report passes its
            // criteria's SQL filter and order.
            foreach (var identity in LoadIdentities(null, null))
            {
                // Each record is loaded and updated one at a time, so the migration does one load
                // and one update per vendor.
                var rec = LoadRec(identity);
                rec.Update("KB_NEUTRAL_SEARCH");
            }
        }
     }
}

/*
 * Defines a single-row settings table holding company details, report header lines and several
 * option fields. LoadOrCreate reads the first row or returns a new unsaved record. Save removes
 * every row and inserts the one given, so after a save the table holds just that row. After a
 * structure migration, an empty table is seeded once from the matching Sysdata record.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using EvriRio;

namespace Gl {
    public class SettingsTable : Table {

        public SettingsTable(DatabaseWithTables database)
            : base(database) {

            name = "settings";
            caption = "Ρυθμίσεις";

            fields.Add("COMPANY_NAME", "Επωνυμία", FieldType.String, 100);
            fields.Add("COMPANY_TITLE", "Εμπορικός Τίτλος", FieldType.String, 100);
            fields.Add("COMPANY_INDUSTRY", "Επάγγελμα", FieldType.String, 100);
            fields.Add("COMPANY_AFM", "ΑΦΜ", FieldType.String, 15);
            fields.Add("COMPANY_DOY", "ΔΟΥ", FieldType.String, 30);
            fields.Add("COMPANY_ADDRESS1", "Διεύθυνση 1", FieldType.String, 30);
            fields.Add("COMPANY_ADDRESS2", "Διεύθυνση 2", FieldType.String, 30);
            fields.Add("COMPANY_CITY", "Πόλη", FieldType.String, 20);
            fields.Add("COMPANY_ZIP", "Τ.Κ.", FieldType.String, 10);
            fields.Add("COMPANY_PHONE", "Τηλέφωνο", FieldType.String, 15);
            fields.Add("COMPANY_FAX", "Τ.Κ.", FieldType.String, 15);
            fields.Add("COMPANY_EMAIL", "Τ.Κ.", FieldType.String, 30);
            fields.Add("COMPANY_WEBSITE", "Τ.Κ.", FieldType.String, 100);
            fields.Add("REPORTS_HEADER_1", "Reports Header 1", FieldType.String, 120);
            fields.Add("REPORTS_HEADER_2", "Reports Header 2", FieldType.String, 120);
            fields.Add("REPORTS_HEADER_3", "Reports Header 3", FieldType.String, 120);
            fields.Add("REPORTS_HEADER_4", "Reports Header 4", FieldType.String, 120);

            fields.Add("KEPYO_LIMIT", "Οριο ΚΕΠΥΟ", FieldType.Numeric, 12, 2);
            fields.Add("MYFUSERNAME", "Κωδικός ΜΥΦ", FieldType.String, 30);
            fields.Add("MYFPASSWORD", "Συνθηματικό ΜΥΦ", FieldType.String, 30);
            fields.Add("CHECKVATUSERNAME", "Κωδικός Ελέγχου ΑΦΜ", FieldType.String, 30);
            fields.Add("CHECKVATPASSWORD", "Συνθηματικό Ελέγχου ΑΦΜ", FieldType.String, 30);
            fields.Add("THEOR_BLANK_LINES", "Κενές γραμμές σε θεωρημένες", FieldType.Numeric, 2);

            fields.Add("LAST_MYF_TXN_DATE", "Ημ/νία τελευταίας κίνησης τελευταίας αποστολής ΜΥΦ", FieldType.Date, 10);
            fields.Add("ISOZYGIO_KEPYO_DATA", "Δεδομένα Ισοζυγίου ΚΕΠΥΟ", FieldType.String, 16000);

            // Unique key on COMPANY_NAME only; because Save deletes every row first, renaming the
            // company leaves no old row behind.
            indexes.Add("pk", new string[] { "COMPANY_NAME" }, true);

            captionFieldNames = new string[] {
				"COMPANY_NAME"
			};

            lookupColumns.Add(new QuarofenGridColumn("COMPANY_NAME", "Επωνυμία", 10));
        }

        public override object Create() {
            return new SettingsRec(this);
        }

        /// <summary>
        /// No ordering is passed, so with several rows any one of them may come first; on an empty
        /// table the new record is stored only once Save is called.
        /// </summary>
        public SettingsRec LoadOrCreate() {
            List<SettingsRec> recs = new List<SettingsRec>();
            LoadMany(null, null, null, recs);
            if (recs.Count > 0)
                return recs[0];
            else return (SettingsRec)Create();
        }


        /// <summary>
        /// Delete then insert: the table ends up with only the given row, whatever it held before.
        /// </summary>
        public void Save(SettingsRec settingsRec) {
            MassDelete(null);
            InsertRec(settingsRec);
        }

        /// <summary>
        /// Runs only when the table has no rows, so an existing settings row is never overwritten.
        /// Sysdata is searched by company id, then by that id prefixed with AR; if neither record
        /// exists, nothing is inserted.
        /// </summary>
        protected override void onAfterStructureMigration(int existingVersion, int targetVersion) {
            if (Count(null) == 0) {
                Record sysdata_rec = database.Environment.RootTables.Sysdata.LoadRec(new PrimaryKey("SYSID", database.DbName.CompanyId));
                if (sysdata_rec == null)
                    sysdata_rec = database.Environment.RootTables.Sysdata.LoadRec(new PrimaryKey("SYSID", "AR" + database.DbName.CompanyId));

                if (sysdata_rec != null) {
                    // το ιστορικό της ιστορίας. Αρχικά τα σχετικά με το ΚΕΠΥΟ τα είχαμε στο SYSDATA.
                    // Τα ενοποιησαμε εδώ:
                    SettingsRec settings = (SettingsRec)Create();
                    // kepyo limit
                    settings.KepyoLimit = Cv.ToDecimal(sysdata_rec["NUM2"]);
                    // theorimena blank lines
                    string str3 = Cv.ToString(sysdata_rec["STR3"]);
                    // Takes the two characters at position 86 of STR3 and converts them to an
                    // integer.
                    settings.BlankLinesOnTheorimenes = Cv.ToInteger(QuarofenStr.SubStr(str3, 86, 2));
                    // isozigio kepyo pedia
                    settings.IsozygioKepyoHeaderData = Cv.ToString(sysdata_rec["ISO_KEPYO_DATA"]);
                    
                    // Inserted directly rather than through Save, since the table is known to be
                    // empty here.
                    settings.Insert();
                }
            }
        }
    }
}

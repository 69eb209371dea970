/*
 * Defines the per-database settings table, which holds one company record, and reads and writes
 * that record. The constructor declares the columns, key and lookup column. LoadOrCreate returns
 * the first stored row, or a new unsaved record when there are none, and Save replaces the stored
 * rows with the given one. After a structure migration, an empty table is seeded from the
 * environment's Sysdata row for this company, so a later LoadOrCreate finds the carried-over
 * values.
 */
using System;
using System.Collections.Generic;
using EvriRio;
using System.Windows.Forms;
using EvriRio.DAL;

namespace Sx {
	/// <summary>
	/// Παραμετροποίησεις προγράμματος ανα βάση δεδομένων (διαχειριστική χρήση)
	/// </summary>
	public class SettingsTable : Table {

		/// <summary>
		/// Each field entry gives column name, caption, type, length and decimals; KEPYO_LIMIT
		/// keeps two decimals and THEOR_BLANK_LINES is two digits wide, matching the two characters
		/// read for it during migration.
		/// </summary>
		public SettingsTable(DatabaseWithTables database): base(database) {
			this.name = "settings";
			this.caption = "Ρυθμίσεις";
			this.fields.Add("COMPANY_NAME",			"Επωνυμία",				FieldType.String,	100,0);
			this.fields.Add("COMPANY_TITLE",		"Εμπορικός Τίτλος",		FieldType.String,	100,0);
			this.fields.Add("COMPANY_INDUSTRY",		"Επάγγελμα",			FieldType.String,	100,0);
			this.fields.Add("COMPANY_AFM",			"ΑΦΜ",					FieldType.String,	15,0);
			this.fields.Add("COMPANY_DOY",			"ΔΟΥ",					FieldType.String,	30,0);
			this.fields.Add("COMPANY_ADDRESS1",		"Διεύθυνση 1",			FieldType.String,	30,0);
			this.fields.Add("COMPANY_ADDRESS2",		"Διεύθυνση 2",			FieldType.String,	30,0);
			this.fields.Add("COMPANY_CITY",			"Πόλη",					FieldType.String,	20,0);
			this.fields.Add("COMPANY_ZIP",			"Τ.Κ.",					FieldType.String,	10,0);
			this.fields.Add("COMPANY_PHONE",		"Τηλέφωνο",				FieldType.String,	15,0);
			this.fields.Add("COMPANY_FAX",			"Τ.Κ.",					FieldType.String,	15,0);
			this.fields.Add("COMPANY_EMAIL",		"Τ.Κ.",					FieldType.String,	30,0);
			this.fields.Add("COMPANY_WEBSITE",		"Τ.Κ.",					FieldType.String,	100,0);
			this.fields.Add("REPORTS_HEADER_1",		"Reports Header 1",		FieldType.String,	120,0);
			this.fields.Add("REPORTS_HEADER_2",		"Reports Header 2",		FieldType.String,	120,0);
			this.fields.Add("REPORTS_HEADER_3",		"Reports Header 3",		FieldType.String,	120,0);
			this.fields.Add("REPORTS_HEADER_4",		"Reports Header 4",		FieldType.String,	120,0);
			this.fields.Add("KEPYO_LIMIT",			"Οριο ΚΕΠΥΟ",	        FieldType.Numeric,	12,2);
			this.fields.Add("MYFUSERNAME",          "Κωδικός ΜΥΦ",          FieldType.String,   30, 0);
			this.fields.Add("MYFPASSWORD",          "Συνθηματικό ΜΥΦ",      FieldType.String,   30, 0);
			this.fields.Add("CHECKVATUSERNAME",     "Κωδικός Ελέγχου ΑΦΜ",      FieldType.String,   30, 0);
			this.fields.Add("CHECKVATPASSWORD",     "Συνθηματικό Ελέγχου ΑΦΜ",  FieldType.String,   30, 0);
			this.fields.Add("THEOR_BLANK_LINES",    "Κενές γραμμές σε θεωρημένες", FieldType.Numeric,  2,0);
			this.fields.Add("LAST_MYF_TXN_DATE",    "Ημ/νία τελευταίας κίνησης τελευταίας αποστολής ΜΥΦ", FieldType.Date, 10, 0);
			// COMPANY_NAME is the key and also serves as the caption field and the only lookup
			// column.
			indexes.Add("pk", new string[] { "COMPANY_NAME" }, true);
			this.captionFieldNames = new string[] { "COMPANY_NAME" };
			this.lookupColumns.Add(new QuarofenGridColumn("COMPANY_NAME", "Επωνυμία", 30));
		}

		/// <summary>
		/// Create a record
		/// </summary>
		/// <returns></returns>
		public override object Create() {
			// LoadOrCreate and the migration both cast this result to SettingsRec.
			return new SettingsRec(this);
		}

		/// <summary>
		/// Load the record
		/// </summary>
		/// <returns></returns>
		public SettingsRec LoadOrCreate() {
			// Passes null for filter and order and returns the first loaded row; with no rows, the
			// record comes from Create and is not stored until Save is called.
			var settingsRecords = new List<SettingsRec>();
			LoadMany(null, null, null, settingsRecords);
			if (settingsRecords.Count > 0)
				return settingsRecords[0];
			return (SettingsRec)Create();
		}

		public void Save(SettingsRec settingsRec) {
			// The mass delete runs before the insert so an older row is not left beside the new
			// one, where LoadOrCreate could return it instead.
			MassDelete(null);
			InsertRec(settingsRec);
		}

		protected override void onAfterStructureMigration(int existingVersion, int targetVersion) {
			// Seeding runs only while the table has no rows, so later migrations leave saved
			// settings untouched.
			if (Count() == 0) {
				Record oldRec = database.Environment.RootTables.Sysdata.LoadRec(new PrimaryKey("SYSID", database.DbName.CompanyId));
				// When no Sysdata row matches the plain company id, the id prefixed with "AR" is
				// tried; if neither exists, nothing is inserted and LoadOrCreate later returns a
				// blank record.
				if (oldRec == null)
					oldRec = database.Environment.RootTables.Sysdata.LoadRec(new PrimaryKey("SYSID", "AR" + database.DbName.CompanyId)); // old version
				if (oldRec != null) {
					SettingsRec newRec = (SettingsRec)Create();
					// NUM2 of the old row becomes the limit, and a two-character slice of STR3
					// taken at offset 86 becomes the blank-line count through Cv.ToInteger.
					newRec.KepyoLimit = Cv.ToDecimal(oldRec["NUM2"]);
					// blank lines are stored at position 86 of STR3
					var oldNotes = Cv.ToString(oldRec["STR3"]);
					newRec.BlankLinesOnTheorimenes = Cv.ToInteger(oldNotes.SubStr(86,2));
					// Insert is called directly rather than Save, because the table was just found
					// to be empty.
					newRec.Insert();
				}
			}
		}
	}

}

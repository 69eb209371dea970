/*
 * Defines the schema of the apcass payment table, keyed by CASHCODE, SEIRA and NUMBER, and hands
 * back PaymentRec instances from Create. Relations reach the payment type in artabl, the vendor,
 * and the instrument lines in axline, which are shared with other master tables and filtered to
 * 'apcass'. Vendor and account references are each registered twice, once for rows whose PRNFLAG
 * is nonzero and once for rows where it is zero. As with the production table, crossing structure
 * version 46 rewrites every row to fill the search column.
 */
using System;
using EvriRio;

namespace Em
{
	public class PaymentTable : Table
    {
        public PaymentTable(DatabaseWithTables database) : base(database)
		{
            name = "apcass";
			caption = "Πληρωμές";

			// Payment types are artabl rows with PIN_CODE 'PLR', matched on CASHCODE against
			// PA_CODE.
			relations.Add(
				new Relation("artabl", "invcode", "Παραστατικό",
					"PIN_CODE='PLR'", "CASHCODE", "PA_CODE"));
			relations.Add(
				new Relation("apvend", "vend", "Προμηθευτής", "", "VENDNO"));
			// The line key columns differ in name from this table's: CASHCODE maps to INVCODE and
			// NUMBER to INVNO, while SEIRA keeps its name.
			Relation rel = new Relation("axline", "axs", "Αξιόγραφα", "MASTER_TABLE = 'apcass'");
			rel.Links.Add("CASHCODE", "INVCODE");
			rel.Links.Add("SEIRA", "SEIRA");
			rel.Links.Add("NUMBER", "INVNO");
			relations.Add(rel);

            // Each column is registered twice with opposite PRNFLAG conditions and a different
            // fourth argument, so every row falls under exactly one of each pair.
            foreignReferences.Add(new ForeignReference(this, typeof(VendorRec), "VENDNO", false, false, "PRNFLAG <> 0"));
			foreignReferences.Add(new ForeignReference(this, typeof(VendorRec), "VENDNO", false, true, "PRNFLAG = 0"));
			foreignReferences.Add(new ForeignReference(this, typeof(AccountRec), "ACNTNO", false, false, "PRNFLAG <> 0"));
			foreignReferences.Add(new ForeignReference(this, typeof(AccountRec), "ACNTNO", false, true, "PRNFLAG = 0"));
            foreignReferences.Add(new ForeignReference(this, typeof(Em.Artabl.Records.PaymentTypeArtablRec), "CASHCODE", false, false, null));

			fields.Add("CASHCODE", "Παρ/κό", FieldType.String, 4, 0);
			fields.Add("CASHDESC", "Περιγραφή", FieldType.String, 100, 0);
			fields.Add("SEIRA", "Σειρά", FieldType.Numeric, 2, 0);
			fields.Add("NUMBER", "Αριθμός", FieldType.Numeric, 8, 0);
			fields.Add("CASHDATE", "Ημ/νία", FieldType.Date, 10, 0);
			fields.Add("CASHTIME", "Ωρα", FieldType.String, 5, 0);
			fields.Add("VENDNO", "Προμηθευτής", FieldType.String, 20, 0);
			fields.Add("COMPANY", "Επωνυμία", FieldType.String, 100, 0);
            fields.Add("KB_NEUTRAL_SEARCH", "Keyboard neutral δεδομένα αναζήτησης", FieldType.String, 250, 0);
            fields.Add("ACNTNO", "Λογαριασμός", FieldType.String, 10, 0);
            fields.Add("REFERENCE", "Αιτιολογία", FieldType.String, 100, 0);
			fields.Add("ENDDATE", "Λήξη", FieldType.Date, 10, 0);
			fields.Add("CASH_AMOUNT", "Μετρητά", FieldType.Numeric, 15, 2);
			fields.Add("AXIOGR_AMOUNT", "Αξιόγραφα", FieldType.Numeric, 15, 2);
			fields.Add("TOTAL_AMOUNT", "Ποσό", FieldType.Numeric, 15, 2);
         	fields.Add("LOGFLAG", "Γεφυρώθηκε", FieldType.Numeric, 1, 0);
			fields.Add("PRNFLAG", "Εκτυπώθηκε", FieldType.Numeric, 1, 0);
			fields.Add("REFERENCE2", "Αιτιολογία 2", FieldType.String, 100, 0);
			fields.Add("LOGACNT", "Λογ/σμός", FieldType.String, 15, 0);
            fields.Add("NOTES", "Σχόλια", FieldType.String, 65536, 0);
            fields.Add("CREATED_BY", "Χρήστης δημιουργίας", FieldType.String, 30, 0);
            fields.Add("CREATED_AT", "Ημ/νία δημιουργίας", FieldType.Date, 10, 0);
            fields.Add("UPDATED_BY", "Χρήστης ενημέρωσης", FieldType.String, 30, 0);
            fields.Add("UPDATED_AT", "Ημ/νία ενημέρωσης", FieldType.Date, 10, 0);

            Em.Strategies.CustomFieldsStrategy.AddCustomFieldsToTable(this, 4, 2, 2);

            // The unique key is code, series and number, so two payments cannot share all three.
            indexes.Add("pk", new string[] { "CASHCODE", "SEIRA", "NUMBER" }, true);
            indexes.Add("k1", "CASHDATE", false);
            indexes.Add("k2", "VENDNO", false);

            captionFieldNames = new string[] { "CASHCODE", "SEIRA", "NUMBER" };

            lookupColumns.Add(new QuarofenGridColumn("CASHCODE", "Παρ", 4));
            lookupColumns.Add(new QuarofenGridColumn("CASHDATE", "Ημ/νία", 10));
            lookupColumns.Add(new QuarofenGridColumn("VENDNO", "Προμηθευτής", 10));
            lookupColumns.Add(new QuarofenGridColumn("COMPANY", "Επωνυμία", 35));
            lookupColumns.Add(new QuarofenGridColumn("SEIRA", "Σ", 2));
            lookupColumns.Add(new QuarofenGridColumn("NUMBER", "Α/Α", 8, -1, System.Windows.Forms.HorizontalAlignment.Right));
            // The amount column shows 2 decimals, right aligned, to match the 15,2 field.
            lookupColumns.Add(new QuarofenGridColumn("TOTAL_AMOUNT", "Ποσό", 12, 2, System.Windows.Forms.HorizontalAlignment.Right, null));
            lookupOrder = "CASHDATE DESC";
		}

		public override object Create() 
		{
			return new PaymentRec(this);
		}

        protected override void onAfterStructureMigration(int existingVersion, int targetVersion)
        {
            base.onAfterStructureMigration(existingVersion, targetVersion);
            // The refill runs only when the upgrade crosses version 46, e.g. 44 to 46 runs it, 46
            // to 48 does not.
            if (existingVersion < 46 && targetVersion >= 46)
            {
                migrateKbNeutralSearch();
            }
        }

        /// <summary>
        /// Loads each row by identity and saves only KB_NEUTRAL_SEARCH, so other columns and the
        /// audit stamps set in the record class are not part of the write.
        /// </summary>
        private void migrateKbNeutralSearch()
        {
            foreach (PrimaryKey pk in this.LoadIdentities(null, null))
            {
                PaymentRec rec = (PaymentRec)LoadRec(pk);
                rec.Update(new String[] { "KB_NEUTRAL_SEARCH" });
            }
        }
    }
}

/*
 * Describes the retail_registers table, one row per virtual retail register keyed by REGNO alone.
 * Each row carries the last Z and receipt counters, the state and running sums of the current
 * shift, day-closing defaults, price and discount codes, and receipt printing and text settings.
 * The constructor fills the inherited relation, foreign-reference, field, index and lookup lists.
 * Create, LoadRec and RecExists work on RetailRegisterRec with a one-column PrimaryKey.
 */
using System;
using System.Windows.Forms;
using EvriRio;

namespace Em
{
	// Table definition: retailRegisters, Εικονικές μηχανές λιανικής

	public class RetailRegistersTable : Table
	{
		public RetailRegistersTable(DatabaseWithTables database) : base(database)
		{
			name = "retail_registers";
			caption = "Εικονικές μηχανές λιανικής";
			// Exposes the register's sales from retail_sales, joined on REGNO, under the name
			// txns.
			relations.Add(new Relation("retail_sales", "txns", "Κινήσεις", "", "REGNO"));

			// Both the sale header and the sale line record types hold a REGNO pointing at this
			// table, so each is registered separately with the same flags.
			foreignReferences.Add(new ForeignReference(this, typeof(RetailSaleRec), "REGNO", false, false));
			foreignReferences.Add(new ForeignReference(this, typeof(RetailSaleLineRec), "REGNO", false, false));

			fields.Add("REGNO", "Αρ. ταμειακής", FieldType.String, 20, 0);
			fields.Add("DESCRIP", "Περιγραφή", FieldType.String, 30, 0);
			// The last Z number and last receipt number are numeric, but the date and time of the
			// last Z are 10-character strings, not Date fields.
			fields.Add("LAST_BATCHNO", "Αριθμός τελευταίου Ζ", FieldType.Numeric, 8, 0);
			fields.Add("LAST_BATCH_DATE", "Ημ/νία τελευταίου Ζ", FieldType.String, 10, 0);
			fields.Add("LAST_BATCH_TIME", "Ωρα τελευταίου Ζ", FieldType.String, 10, 0);
			fields.Add("LAST_INVNO", "Αριθμός τελευταίας απόδειξης", FieldType.Numeric, 8, 0);
			// SHIFT_IS_OPEN is declared Numeric rather than as a boolean type, so the shift state
			// is stored as a number.
			fields.Add("SHIFT_IS_OPEN", "Βάρδια ανοικτή", FieldType.Numeric, 1, 0);
			fields.Add("SHIFT_CASHIER", "Ταμίας βάρδιας", FieldType.String, 10, 0);
			fields.Add("SHIFT_INITIAL_CASH", "Ταμείο έναρξης βάρδιας", FieldType.Numeric, 12, 2);
			fields.Add("SHIFT_WITHDRAWALS", "Αναλήψεις βάρδιας", FieldType.Numeric, 12, 2);
			fields.Add("SHIFT_DEPOSITS", "Καταθέσεις βάρδιας", FieldType.Numeric, 12, 2);
			fields.Add("SHIFT_SALES_COUNT", "Πλήθος πωλήσεων βάρδιας", FieldType.Numeric, 12, 2);
			fields.Add("SHIFT_SALES_TOTAL", "Τζίρος βάρδιας", FieldType.Numeric, 12, 2);
			fields.Add("SHIFT_SALES_CASH", "Τζίρος μετρητών βάρδιας", FieldType.Numeric, 12, 2);
			fields.Add("SHIFT_SALES_CARD", "Τζίρος κάρτας βάρδιας", FieldType.Numeric, 12, 2);
			// The BATCH_ fields hold the document code, series, customer and storage location
			// recorded for this register's day-closing.
			fields.Add("BATCH_INVCODE", "Παρ/κό κλεισίματος ημέρας", FieldType.String, 10, 0);
			fields.Add("BATCH_SEIRA", "Σειρά κλεισίματος ημέρας", FieldType.Numeric, 2, 0);
			fields.Add("BATCH_CUSTNO", "Πελάτης κλεισίματος ημέρας", FieldType.String, 20, 0);
			fields.Add("BATCH_APXVROS", "Αποθ. χώρος", FieldType.String, 4, 0);
			fields.Add("PRICE_CODE", "Τιμοκατάλογος", FieldType.String, 3, 0);
			fields.Add("DISCOUNT_CODE", "Εκπτώσεις", FieldType.String, 3, 0);
			// Receipt device, printer, format and form, the fiscal folder and the general printer
			// are stored per register, so two registers can print differently.
			fields.Add("RECEIPT_PRINT_DEVICE_TYPE", "Συσκευή εκτύπωσης αποδείξεων", FieldType.String, 3, 0);
			fields.Add("RECEIPT_PRINTER_NAME", "Ονομα εκτυπωτή αποδείξεων", FieldType.String, 250, 0);
			fields.Add("RECEIPT_FORMAT", "Μορφή απόδειξης", FieldType.String, 3, 0);
			fields.Add("RECEIPT_PRINT_FORM", "Φόρμα εκτύπωσης απόδειξης", FieldType.String, 10, 0);
			fields.Add("FISCAL_SERVER_FOLDER", "Κατάλογος φορολογικού εκτυπωτή", FieldType.String, 255, 0);
			fields.Add("GENERAL_PRINTER_NAME", "Ονομα εκτυπωτή εκτυπώσεων", FieldType.String, 250, 0);
			fields.Add("RECEIPT_HEADER_1", "Επικεφαλίδα 1", FieldType.String, 128, 0);
			fields.Add("RECEIPT_HEADER_2", "Επικεφαλίδα 2", FieldType.String, 128, 0);
			fields.Add("RECEIPT_HEADER_3", "Επικεφαλίδα 3", FieldType.String, 128, 0);
			fields.Add("RECEIPT_HEADER_4", "Επικεφαλίδα 4", FieldType.String, 128, 0);
			fields.Add("RECEIPT_HEADER_5", "Επικεφαλίδα 5", FieldType.String, 128, 0);
			fields.Add("RECEIPT_HEADER_6", "Επικεφαλίδα 6", FieldType.String, 128, 0);
			fields.Add("RECEIPT_FOOTER_1", "Υποσέλιδο 1", FieldType.String, 128, 0);
			fields.Add("RECEIPT_FOOTER_2", "Υποσέλιδο 2", FieldType.String, 128, 0);
			fields.Add("RECEIPT_FOOTER_3", "Υποσέλιδο 3", FieldType.String, 128, 0);
			// REGNO alone forms the pk index, matching the single-column key that LoadRec and
			// RecExists build.
			indexes.Add("pk", new string[] { "REGNO" }, true);
			captionFieldNames = new string[] { "REGNO", "DESCRIP" };
			lookupColumns.Add(new QuarofenGridColumn("REGNO", "Κωδικός", 4, -1, HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("DESCRIP", "Περιγραφή", 10, -1, HorizontalAlignment.Left, null));
			lookupOrder = "REGNO";
		}

		#region Methods


		public override Object Create()
		{
			return new RetailRegisterRec(this);
		}


		public RetailRegisterRec LoadRec(string regno)
		{
			PrimaryKey key = new PrimaryKey();
			key["REGNO"] = regno;
			// The cast throws InvalidCastException if the base lookup returns some other record
			// type; a null result passes through.
			return (RetailRegisterRec)LoadRec(key);
		}


		public bool RecExists(string regno)
		{
			PrimaryKey key = new PrimaryKey();
			key["REGNO"] = regno;
			return RecExists(key);
		}


		#endregion
	}
}

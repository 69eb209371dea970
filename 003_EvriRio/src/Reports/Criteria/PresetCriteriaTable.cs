using System;
using EvriRio;

namespace EvriRio.Reports.Criteria
{
	/// <summary>
	/// Disk table που χρησιμοποείται για αποθήκευση προεπιλεγμένων τιμών 
	/// κριτηρίων αναφορών.
	/// </summary>
	public class PresetCriteriaTable: Table
	{
		/// <summary>
		/// Create a new instance.
		/// </summary>
		/// <param name="database">Database instance which contains the table.</param>
		public PresetCriteriaTable(DatabaseWithTables database)
			:base(database)
		{
			name="reports_preset_criteria";
			caption="Κριτήρια αναφορών";

			// One preset row per report domain and caption: the unique "pk" index on DOMAIN plus
			// CAPTION makes saving a second preset with the same caption for the same report
			// collide rather than add a row.
			Fields.Add("DOMAIN", "Κωδικός αναφοράς", FieldType.String, 50, 0);
            Fields.Add("CAPTION", "Τίτλος", FieldType.String, 50, 0);
			Fields.Add("LASTUSED", "Τελευταία χρήση", FieldType.Date, 18, 0);
			Fields.Add("CONTENT", "Περιεχόμενο", FieldType.String, 65536, 0);

            Indexes.Add("pk", new string[] { "DOMAIN", "CAPTION" }, true);
		}

		/// <summary>
		/// Create a new instance of record in this disk table.
		/// </summary>
		/// <returns>
		/// A new instance of user criterion.
		/// </returns>
		public override Object Create()
		{
			// Each record instance is bound to this table, so the table's field list defines the
			// record's columns.
			return new PresetCriteriaRec(this);
		}
	}
}

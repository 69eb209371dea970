/*
 * Describes the cashRegTotals table, one row per cash register code and month holding a net value
 * and a tax value, and offers typed lookups by that pair. The constructor fills the inherited
 * name, caption, field, index and lookup-column lists. LoadRec and RecExists build a PrimaryKey
 * from the same two columns the pk index lists and hand it to the base overloads that take a key.
 */
using System;
using System.Windows.Forms;
using EvriRio;

namespace Em
{
	// Table definition: cashRegTotals, ΣΥΝΟΛΑ ΤΑΜΕΙΑΚΩΝ

	public class CashRegTotalsTable : Table
	{
		public CashRegTotalsTable(DatabaseWithTables database)
			: base(database)
		{
			name = "cashRegTotals";
			caption = "Σύνολα ταμειακών";
			fields.Add("CASHREG_CODE", "Κδ", FieldType.String, 4, 0);
			fields.Add("CASHREG_DESCR", "Ταμειακή", FieldType.String, 100, 0);
			fields.Add("MONTH", "Μήνας", FieldType.Numeric, 2, 0);
			fields.Add("SUB", "Καθαρή αξία", FieldType.Numeric, 15, 2);
			fields.Add("TAX", "Αξία ΦΠΑ", FieldType.Numeric, 15, 2);
			indexes.Add("pk", new string[] { "CASHREG_CODE", "MONTH" }, true);
			lookupColumns.Add(new QuarofenGridColumn("CASHREG_CODE", "Ταμειακή", 4, -1, HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("MONTH", "Μήνας", 2, -1, HorizontalAlignment.Left, null));
		}


		#region Methods


		public override Object Create() { return new CashRegTotalsRec(this); }


		public CashRegTotalsRec LoadRec(string cashReg, int month)
		{
			PrimaryKey key = new PrimaryKey();
			key["CASHREG_CODE"] = cashReg;
			key["MONTH"] = month;
			// The cast throws InvalidCastException if the base lookup returns another type; a null
			// result passes through the cast as null.
			return (CashRegTotalsRec)LoadRec(key);
		}


		public bool RecExists(string cashReg, int month)
		{
			PrimaryKey key = new PrimaryKey();
			key["CASHREG_CODE"] = cashReg;
			key["MONTH"] = month;
			return RecExists(key);
		}


		#endregion
	}
}

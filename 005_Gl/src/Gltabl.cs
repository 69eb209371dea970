/*
 * Defines the sub-table for summary invoice types, the record classes it and its sibling tables
 * create, and the Pin enum that keys them. SyggTypeSubTable registers under Pin.SyggInvoiceTypes
 * with four numbered parameters, and its Create hands out SyggTypeRec objects bound to the owner
 * table. JournalRec reads its 30 parameter slots as codes and offers them as a list, a membership
 * test or an OR-joined SQL filter. The other record classes only pass their table to GltablRec.
 */
using System;

using EvriRio;
using EvriRio.SubTables;
using EvriRio.SubTables.Pars;

namespace Gl {
	public delegate void TheorimeniPrintColumnHeadersEventHandler(IReportPaginator paginator);
}

namespace Gl.Gltabl.SubTables {
	public class SyggTypeSubTable : SubTable {
		public SyggTypeSubTable(TableWithSubtables owner) : base(owner, Pin.SyggInvoiceTypes, "INV", "Παραστατικά συγκεντρωτικών") {

			// Parameters are numbered 1 to 4; each select parameter offers single-letter keys with
			// display labels.
			Pars.Add(new GenericSelectPar(1, "Αγορές/Πωλήσεις", new QuarofenDropDownListOptions {
				{ "Α", "Αγορές" },
				{ "Π", "Πωλήσεις" }
			}));

			Pars.Add(new GenericSelectPar(2, "Τιμολόγια/Πιστωτικά", new QuarofenDropDownListOptions {
				{ "Τ", "Τιμολόγια" },
				{ "Π", "Πιστωτικά" }
			}));

			Pars.Add(new GenericSignPar(3, "Πρόσ.πλήθους στοιχ."));
			Pars.Add(new GenericSignPar(4, "Πρόσ.αξίας στοιχ."));
		}

		public override object Create() {
			return new Records.SyggTypeRec(Owner);
		}
	}
}

#region records
namespace Gl.Gltabl.Records {
	internal class CashRegRec : GltablRec
	{
		public CashRegRec(Table table) : base(table) {}
	}

	internal class CategoryRec : GltablRec
	{
		public CategoryRec(Table table) : base(table) {}
	}

	internal class AccountPictureRec : GltablRec
	{
		public AccountPictureRec(Table table) : base(table) { }
	}

	internal class TheorTotalsRec : GltablRec
	{
		public TheorTotalsRec(Table table) : base(table) { }
	}

	internal class LockDateRec : GltablRec
	{
		public LockDateRec(Table table) : base(table) { }
	}

	internal class PeriodRec : GltablRec
	{
		public PeriodRec(Table table) : base(table) {}
	}

	internal class JobRec : GltablRec
	{
		public JobRec(Table table) : base(table) {}
	}

	internal class JournalRec : GltablRec
	{
		public JournalRec(Table table) : base(table) {}

		/// <summary>
		/// A code is the first four characters of a slot, trimmed; blank slots are skipped,
		/// duplicates are kept, and order follows the slot number.
		/// </summary>
		public string[] GetCodes() {
			var list = new System.Collections.Generic.List<string>();

			for (int i = 1; i <= 30; i++) {
				string s = QuarofenStr.SubStr(PaParGet(i), 0, 4).Trim();
				if (s.Length > 0)
					list.Add(s);
			}

			string[] res = new string[list.Count];
			list.CopyTo(res);
			return res;
		}

		public bool CodeIncluded(string code) {
			for (int i = 1; i <= 30; i++)
				if (QuarofenStr.SubStr(PaParGet(i), 0, 4).Trim() == code)
					return true;
			return false;
		}

		/// <summary>
		/// Builds one equality term per code from GetCodes, with the code trimmed and quoted by the
		/// database driver, then joins the terms with SqlSyntax.Or.
		/// </summary>
		public string GetSqlFilter(string fieldName) {
			string[] codes = GetCodes();
			System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();

			foreach (string code in codes)
				list.Add(fieldName + " = " + table.Database.Driver.FormatString(code.Trim()));

			return SqlSyntax.Or(list);
		}
	}

	internal class LogTypeRec : GltablRec
	{
		public LogTypeRec(Table table) : base(table) { }
	}

	internal class SyggTypeRec : GltablRec
	{
		public SyggTypeRec(Table table) : base(table) {}
	}
}
#endregion

namespace Gl.Gltabl {

	public enum Pin {
		/// <summary>
		/// After None, values run 1 to 10 in declaration order, so inserting or reordering a member
		/// renumbers every member after it.
		/// </summary>
		None = 0, EntryTypes, Journals, AccountCategories, Jobs, SyggInvoiceTypes, CashRegisters, Periods, TheorTotals, LockDate, AccountPicture
	}

}

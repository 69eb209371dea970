/*
 * Wraps a stock-totals row for an item: opening-inventory adders, year-to-date in/out adders, four
 * split counters, a derived balance, and string-encoded monthly history and balances. The reset,
 * carry-over and merge methods all change the adders first and then call recalculateYpoloipo.
 * Insert and update do the same, so the stored balance always follows the adders at save time. The
 * history strings are handled as two 12 × 15 = 180 character blocks, read as 24 monthly slots.
 */
using System;
using EvriRio;

namespace Em {
	public class ItemTotalsBaseRec : Record {
		public ItemTotalsBaseRec(Table table) : base(table) {
			Clear();
		}

		public decimal ApAutoQty { get { return decField("APAUTOQTY"); } set { setField("APAUTOQTY", value); } }
		public decimal ApAutoAj { get { return decField("APAUTOAJ"); } set { setField("APAUTOAJ", value); } }
		public decimal ApEisQty { get { return decField("APEISQTY"); } set { setField("APEISQTY", value); } }
		public decimal ApEisAj { get { return decField("APEISAJ"); } set { setField("APEISAJ", value); } }
		public decimal ApExQty { get { return decField("APEXQTY"); } set { setField("APEXQTY", value); } }
		public decimal ApExAj { get { return decField("APEXAJ"); } set { setField("APEXAJ", value); } }
		public decimal YtdEisQty { get { return decField("YTDEISQTY"); } set { setField("YTDEISQTY", value); } }
		public decimal YtdEisAj { get { return decField("YTDEISAJ"); } set { setField("YTDEISAJ", value); } }
		public decimal YtdExQty { get { return decField("YTDEXQTY"); } set { setField("YTDEXQTY", value); } }
		public decimal YtdExAj { get { return decField("YTDEXAJ"); } set { setField("YTDEXAJ", value); } }
		public decimal YpoloipoQty { get { return decField("YPOL_QTY"); } set { setField("YPOL_QTY", value); } }
		public decimal YpoloipoMeanValue { get { return decField("YPOL_MEAN_VALUE"); } set { setField("YPOL_MEAN_VALUE", value); } }
		public decimal CLianQty { get { return decField("CLIANQTY"); } set { setField("CLIANQTY", value); } }
		public decimal CLianAj { get { return decField("CLIANAJ"); } set { setField("CLIANAJ", value); } }
		public decimal CXondrQty { get { return decField("CXONDRQTY"); } set { setField("CXONDRQTY", value); } }
		public decimal CXondrAj { get { return decField("CXONDRAJ"); } set { setField("CXONDRAJ", value); } }
		public decimal VLianQty { get { return decField("VLIANQTY"); } set { setField("VLIANQTY", value); } }
		public decimal VLianAj { get { return decField("VLIANAJ"); } set { setField("VLIANAJ", value); } }
		public decimal VXondrQty { get { return decField("VXONDRQTY"); } set { setField("VXONDRQTY", value); } }
		public decimal VXondrAj { get { return decField("VXONDRAJ"); } set { setField("VXONDRAJ", value); } }
		public string YpoloipaQtys { get { return strField("YPOLQTY"); } set { setField("YPOLQTY", value); } }
		public string YpoloipaValues { get { return strField("YPOLAJ"); } set { setField("YPOLAJ", value); } }
		public string IstorikoQtys { get { return strField("ISTQTY"); } set { setField("ISTQTY", value); } }
		public string IstorikoValues { get { return strField("ISTAJ"); } set { setField("ISTAJ", value); } }

		//Metakinhseis apografis
		public virtual void ResetApografiAdders() {
			// Clears the opening-inventory adders and keeps only the first 180-character block of
			// both history strings, dropping the second block.
			ApAutoAj = 0;
			ApAutoQty = 0;
			ApEisAj = 0;
			ApEisQty = 0;
			ApExAj = 0;
			ApExQty = 0;
			IstorikoQtys = QuarofenStr.SubStr(IstorikoQtys, 0, 12 * 15);
			IstorikoValues = QuarofenStr.SubStr(IstorikoValues, 0, 12 * 15);
			recalculateYpoloipo();
		}
		public virtual void ResetYearToDateAdders() {
			YtdEisAj = 0;
			YtdEisQty = 0;
			YtdExAj = 0;
			YtdExQty = 0;
			YpoloipoQty = 0;
			YpoloipoMeanValue = 0;
			CLianAj = 0; CLianQty = 0;
			CXondrAj = 0; CXondrQty = 0;
			VLianAj = 0; VLianQty = 0;
			VXondrAj = 0; VXondrQty = 0;
			// The first history block becomes 180 spaces and the second block is kept, so only the
			// current-year slots are blanked.
			string prop = new String(' ', 12 * 15);
			IstorikoQtys = prop + QuarofenStr.SubStr(IstorikoQtys, 12 * 15, 12 * 15);
			IstorikoValues = prop + QuarofenStr.SubStr(IstorikoValues, 12 * 15, 12 * 15);
			YpoloipaQtys = string.Empty;
			YpoloipaValues = string.Empty;
			recalculateYpoloipo();
		}
		/// <summary>
		/// Rebuilds this record's opening inventory from the previous year's record. Manual opening
		/// entries are kept, and only the automatic carry-over part is replaced. Running it twice
		/// with the same previous record gives the same result.
		/// </summary>
		public virtual void GetApografiFrom(ItemTotalsBaseRec prevYearRec, decimal new_unit_cost) {
			// This is the previous year's closing quantity, using the same formula as
			// recalculateYpoloipo. For example, 10 − 2 + 50 − 40 = 18; at a new cost of 5 the
			// value is 90.
			decimal eox_qty = prevYearRec.ApEisQty - prevYearRec.ApExQty + prevYearRec.YtdEisQty - prevYearRec.YtdExQty;
			decimal eox_value = new_unit_cost * eox_qty;
			// This is the opening movement not produced by an earlier carry-over. For example,
			// ApEisQty 15, ApExQty 1 and ApAutoQty 12 leave 2, so ApEisQty becomes 18 + 2 = 20 and
			// ApAutoQty becomes 18.
			decimal prev_eox_from_prev_apg_qty = ApEisQty - ApExQty - ApAutoQty;
			decimal prev_eox_from_prev_apg_val = ApEisAj - ApExAj - ApAutoAj;
			ApEisQty = eox_qty + prev_eox_from_prev_apg_qty;
			ApEisAj = eox_value + prev_eox_from_prev_apg_val;
			ApExQty = 0;
			ApExAj = 0;
			ApAutoQty = eox_qty;
			ApAutoAj = eox_value;
			recalculateYpoloipo();
			// The previous record's first block becomes this record's second block. Each block is
			// padded to 180 characters so the slot positions stay aligned.
			string prev_monthly = QuarofenStr.SubStr(prevYearRec.IstorikoValues, 0, 12 * 15);
			string this_monthly = QuarofenStr.SubStr(IstorikoValues, 0, 12 * 15);
			IstorikoValues = this_monthly.PadRight(12 * 15) + prev_monthly.PadRight(12 * 15);
			string prevQty = QuarofenStr.SubStr(prevYearRec.IstorikoQtys, 0, 12 * 15);
			string thisQty = QuarofenStr.SubStr(IstorikoQtys, 0, 12 * 15);
			IstorikoQtys = thisQty.PadRight(12 * 15) + prevQty.PadRight(12 * 15);
		}

		/// <summary>
		/// Empties every adder and history string. The balance then recalculates to zero.
		/// </summary>
		public void ResetTotals() {
			ApAutoQty = 0; ApAutoAj = 0;
			ApEisQty = 0; ApEisAj = 0;
			ApExQty = 0; ApExAj = 0;
			YtdEisQty = 0; YtdEisAj = 0;
			YtdExQty = 0; YtdExAj = 0;
			VLianQty = 0; VLianAj = 0;
			VXondrQty = 0; VXondrAj = 0;
			CLianQty = 0; CLianAj = 0;
			CXondrQty = 0; CXondrAj = 0;
			IstorikoQtys = string.Empty;
			IstorikoValues = string.Empty;
			YpoloipaQtys = string.Empty;
			YpoloipaValues = string.Empty;
			recalculateYpoloipo();
		}
		/// <summary>
		/// Adds another record's totals into this one, field by field; with sign = −1 it subtracts
		/// them instead. The balance fields are not summed; they are recomputed from the merged
		/// adders at the end.
		/// </summary>
		public void AddTotalsFrom(ItemTotalsBaseRec other, int sign = 1) {
			ApAutoQty += other.ApAutoQty * sign;
			ApAutoAj += other.ApAutoAj * sign;
			ApEisQty += other.ApEisQty * sign;
			ApEisAj += other.ApEisAj * sign;
			ApExQty += other.ApExQty * sign;
			ApExAj += other.ApExAj * sign;
			YtdEisQty += other.YtdEisQty * sign;
			YtdEisAj += other.YtdEisAj * sign;
			YtdExQty += other.YtdExQty * sign;
			YtdExAj += other.YtdExAj * sign;
			VLianQty += other.VLianQty * sign;
			VLianAj += other.VLianAj * sign;
			VXondrQty += other.VXondrQty * sign;
			VXondrAj += other.VXondrAj * sign;
			CLianQty += other.CLianQty * sign;
			CLianAj += other.CLianAj * sign;
			CXondrQty += other.CXondrQty * sign;
			CXondrAj += other.CXondrAj * sign;
			// The loop covers 24 monthly slots, one for each slot in the two 180-character blocks.
			for (int i = 0; i < 12 * 2; ++i) {
				IstorikoQtys = QuarofenStr.IncreaseMonthlySum(IstorikoQtys, i, QuarofenStr.GetMonthlySum(other.IstorikoQtys, i) * sign, 3);
				IstorikoValues = QuarofenStr.IncreaseMonthlySum(IstorikoValues, i, QuarofenStr.GetMonthlySum(other.IstorikoValues, i) * sign, 2);
				YpoloipaQtys = QuarofenStr.IncreaseMonthlySum(YpoloipaQtys, i, QuarofenStr.GetMonthlySum(other.YpoloipaQtys, i) * sign, 3);
				YpoloipaValues = QuarofenStr.IncreaseMonthlySum(YpoloipaValues, i, QuarofenStr.GetMonthlySum(other.YpoloipaValues, i) * sign, 2);
			}
			recalculateYpoloipo();
		}
		/// <summary>
		/// Checks the same fields that AddTotalsFrom merges. The balance fields are skipped because
		/// they are derived from those fields.
		/// </summary>
		public bool AreTotalsZero() {
			if (ApAutoQty != 0 || ApAutoAj != 0)
				return false;
			if (ApEisQty != 0 || ApEisAj != 0)
				return false;
			if (ApExQty != 0 || ApExAj != 0)
				return false;
			if (YtdEisQty != 0 || YtdEisAj != 0)
				return false;
			if (YtdExQty != 0 || YtdExAj != 0)
				return false;
			if (VLianQty != 0 || VLianAj != 0)
				return false;
			if (VXondrQty != 0 || VXondrAj != 0)
				return false;
			if (CLianQty != 0 || CLianAj != 0)
				return false;
			if (CXondrQty != 0 || CXondrAj != 0)
				return false;
			for (int i = 0; i < 12 * 2; ++i) {
				if (QuarofenStr.GetMonthlySum(IstorikoQtys, i) != 0)
					return false;
				if (QuarofenStr.GetMonthlySum(IstorikoValues, i) != 0)
					return false;
				if (QuarofenStr.GetMonthlySum(YpoloipaQtys, i) != 0)
					return false;
				if (QuarofenStr.GetMonthlySum(YpoloipaValues, i) != 0)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Counts rows in the named table of this record's database. The content is formatted by
		/// the driver, but extra_filter is appended unchanged after AND. A null or empty
		/// extra_filter adds nothing.
		/// </summary>
		protected bool checkRecordExists(string tableName, string fieldName, string content, string extra_filter) {
			Table table = this.table.Database.GetTable(tableName);

			string filter = fieldName + " = " + table.Database.Driver.FormatString(content);
			if (extra_filter != null && extra_filter.Length > 0)
				filter += " AND " + extra_filter;

			return (table.Count(filter) > 0);
		}
		/// <summary>
		/// Sets fieldName from old_content to new_content in every row of the named table that
		/// holds old_content.
		/// </summary>
		protected void changeFieldContent(string tableName, string fieldName, string old_content, string new_content) {
			Table table = this.table.Database.GetTable(tableName);

			string on = fieldName + " = " + table.Database.Driver.FormatString(new_content);
			string filter = fieldName + " = " + table.Database.Driver.FormatString(old_content);

			table.MassUpdate(on, filter);
		}
		/// <summary>
		/// The balance quantity is the opening net plus the year-to-date net. YpoloipoMeanValue is
		/// the average incoming unit cost times that quantity. For example, (100 + 200) / (10 + 10)
		/// = 15, and 15 × a balance of 12 = 180. When incoming quantity is zero, it is set to 0 to
		/// avoid dividing by zero.
		/// </summary>
		protected void recalculateYpoloipo() {
			YpoloipoQty = ApEisQty - ApExQty + YtdEisQty - YtdExQty;
			decimal tmp_ajia = ApEisAj + YtdEisAj;
			decimal tmp_qty = ApEisQty + YtdEisQty;

			YpoloipoMeanValue = (tmp_qty == 0) ? 0 : ((tmp_ajia / tmp_qty) * YpoloipoQty);
		}
		/// <summary>
		/// Recalculates before saving so that a caller who set the adders directly still stores a
		/// matching balance.
		/// </summary>
		protected override void onBeforeInsert() {
			recalculateYpoloipo();
			base.onBeforeInsert();
		}
		protected override void onBeforeUpdate() {
			recalculateYpoloipo();
			base.onBeforeUpdate();
		}
	}
}

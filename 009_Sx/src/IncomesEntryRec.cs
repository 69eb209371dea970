/*
 * Income-side entry record: it keeps the customer number in CUSTNO, exposes it through
 * EntryBaseRec's shared PersonNo slot, and points category lookups at the revenue categories
 * instead of the expense ones.
 */
using System.Windows.Forms;
using EvriRio;

namespace Sx
{
	//=============================================================================================
	public class IncomesEntryRec : EntryBaseRec
	{
		//-----------------------------------------------------------------------------
		public IncomesEntryRec(Table table) : base(table)
		{
			Clear();
		}

		//-----------------------------------------------------------------------------
		public override Sxtabl.Pin CategoriesPinValue
		{
			get { return Sxtabl.Pin.RevenueCategories; }
		}

		//-----------------------------------------------------------------------------
		public string CustNo
		{
			get { return strField("CUSTNO"); }
			set { setField("CUSTNO", value); }
		}

		//-----------------------------------------------------------------------------
		public override string PersonNo
		{
			// PersonNo is only an alias, so reads and writes through it land in CUSTNO.
			get { return CustNo; }
			set { CustNo = value; }
		}
	}
}

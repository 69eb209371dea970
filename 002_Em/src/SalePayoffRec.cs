/*
 * Specialises the payoff record for customers by routing PersonNo to the CUSTNO field, so code
 * working through the base class reads and writes the customer number.
 */
using System.Windows.Forms;
using EvriRio;


namespace Em
{
	// Record definition: SalePayoffRec, "Ανάλυση Εισπράξεων/Πληρωμών Πελατών/Προμηθευτών", 

	public class SalePayoffRec : SalePurchPayoffRec
	{
		public SalePayoffRec(Table table)
			: base(table)
		{
			Clear();
		}

		#region Fields

		public string CustNo
		{
			get { return strField("CUSTNO"); }
			set { setField("CUSTNO", value); }
		}

		public override string PersonNo
		{
			get
			{
				return CustNo;
			}
			set
			{
				CustNo = value;
			}
		}
		#endregion

	}
}

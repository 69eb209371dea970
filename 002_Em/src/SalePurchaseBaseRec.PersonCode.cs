using System;
using EvriRio;

namespace Em {

	/// <summary>
	/// The party code of a sale or purchase: SaleRec overrides it with CUSTNO and PurchRec with
	/// VENDNO, so journals and the search key read either through PersonCode.
	/// </summary>
	public partial class SalePurchaseBaseRec {

		public virtual string PersonCode { get { return String.Empty; } set { } }
	}

}

using EvriRio;

namespace Em {

	/// <summary>
	/// The code and the bridge posting of a person. Customers keep the code in CUSTNO and vendors
	/// in VENDNO, so CustomerRec and VendorRec override both members; the shared person logic
	/// (search key, code change, reports) reads the code through PersonCode.
	/// </summary>
	public partial class PersonRec {

		public virtual string PersonCode { get { return string.Empty; } set { } }

		public virtual void PostToBridge(BridgeChangeType changeType) {}
	}

}

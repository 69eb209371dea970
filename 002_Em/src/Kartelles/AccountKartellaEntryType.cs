/*
 * Names the four kinds of account kartella entry, numbered from zero.
 */
namespace Em.Kartelles {
	using EvriRio;

	public enum AccountKartellaEntryType
	{
		Income,
		Payment,
		EconomicTxn,
		AxiogrTxn
	}
}

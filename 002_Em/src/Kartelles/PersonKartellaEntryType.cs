/*
 * Names the four kinds of person kartella entry; Sale, at zero, is default.
 */
namespace Em.Kartelles {
	using EvriRio;

	public enum PersonKartellaEntryType
	{
		Sale,
		Purchase,
		Income,
		Payment
	}
}

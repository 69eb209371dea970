/*
 * Keeps the invoice-type record that a ledger transaction behaviour is built on.
 */
namespace Em.Kartelles
{
	public class KartellaTxnBehaviour
	{
		protected ArtablRec artablRec;

		public KartellaTxnBehaviour(ArtablRec artablRec)
		{
			this.artablRec = artablRec;
		}

		public ArtablRec ArtablRec
		{
			get { return artablRec; }
		}
	}
}

/*
 * Reads how one account-ledger transaction type behaves from the parameter strings of its
 * ArtablRec: which column it goes to, its sign, whether it shows on kartelles, and a short
 * abbreviation. Economic transactions read PaPar01; the other three types read PaPar07, and only
 * AxiogrTxn leaves the abbreviation empty.
 */
using EvriRio;

namespace Em.Kartelles
{

	public class AccountKartellaTxnBehaviour : KartellaTxnBehaviour
	{
		public bool inXreColumn;
		public string invTitle;
		public string invAbbr;
		public int sign;
		public bool onKartelles;

		/// <summary>
		/// For any other entry type only invTitle is set, so the flags stay false, sign stays 0 and
		/// invAbbr stays null.
		/// </summary>
		public AccountKartellaTxnBehaviour(AccountKartellaEntryType type, ArtablRec artablRec)
			: base(artablRec)
		{
			invTitle = artablRec.PaDescr;

			if (type == AccountKartellaEntryType.EconomicTxn)
			{
				inXreColumn = artablRec.PaPar01.CharClass("XxΧχ");
				sign = artablRec.PaPar01.Sign(2, 1);
				onKartelles = artablRec.PaPar01.Yes(4);
				invAbbr = artablRec.PaPar04.SubStr(0, 3);
			}

			else if (type == AccountKartellaEntryType.AxiogrTxn)
			{
				inXreColumn = artablRec.PaPar07.CharClass("XxΧχ");
				sign = artablRec.PaPar07.Sign(2, 1);
				onKartelles = artablRec.PaPar07.Yes(4);
				invAbbr = string.Empty;
			}

			else if (type == AccountKartellaEntryType.Income || type == AccountKartellaEntryType.Payment)
			{
				inXreColumn = artablRec.PaPar07.CharClass("XxΧχ");
				sign = artablRec.PaPar07.Sign(2, 1);
				onKartelles = artablRec.PaPar07.Yes(4);
				invAbbr = artablRec.PaPar04.SubStr(0, 3);
			}
		}

	}

}

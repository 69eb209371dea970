/*
 * Reads the person-ledger behaviour of one transaction type from its type-table record. Sales and
 * purchases take sign and visibility from PaPar08 and the abbreviation from PaPar13. Incomes and
 * payments use PaPar01 and PaPar04.
 */
using EvriRio;

namespace Em.Kartelles
{

	public class PersonKartellaTxnBehaviour : KartellaTxnBehaviour
	{
		public bool inXreColumn;
		public string invTitle;
		public string invAbbr;
		public int sign;
		public bool onKartelles;

		public PersonKartellaTxnBehaviour(PersonKartellaEntryType type, ArtablRec artablRec)
			: base(artablRec)
		{
			invTitle = artablRec.PaDescr;

			if (type == PersonKartellaEntryType.Sale || type == PersonKartellaEntryType.Purchase)
			{
				// Sales go to the Xre column; purchases do not.
				inXreColumn = type == PersonKartellaEntryType.Sale;
				invAbbr = artablRec.PaPar13.SubStr(0, 3);
				sign = artablRec.PaPar08.Sign(0, 1);
				onKartelles = artablRec.PaPar08.Yes(2);
			}

			else if (type == PersonKartellaEntryType.Income || type == PersonKartellaEntryType.Payment)
			{
				// Payments go to the Xre column and incomes do not.
				inXreColumn = type == PersonKartellaEntryType.Payment;
				invAbbr = artablRec.PaPar04.SubStr(0, 3);
				sign = artablRec.PaPar01.Sign(0, 1);
				onKartelles = artablRec.PaPar01.Yes(2);
			}
		}

		
	}

}

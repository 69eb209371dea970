/*
 * Reads the ledger behaviour of one item transaction type from its type-table record: column,
 * abbreviation, quantity and value signs, and whether the type shows on kartelles. Sales,
 * purchases, imports and exports read PaPar07 at positions 0 to 6. Production, transfer and
 * correction types read PaPar02 or PaPar03 at positions 0 to 8. Other types set only invTitle.
 */
using EvriRio;

namespace Em.Kartelles
{

	public class ItemKartellaTxnBehaviour : KartellaTxnBehaviour
	{
		
		public bool inImportsColumn;
		public string invTitle;
		public string invAbbr;
		public int qtySign;
		public int valueSign;
		public bool onKartelles;

		public ItemKartellaTxnBehaviour(ItemKartellaEntryType type, ArtablRec artablRec)
			: base(artablRec)
		{
			invTitle = artablRec.PaDescr;

			if (type == ItemKartellaEntryType.Purchase
				|| type == ItemKartellaEntryType.Sale
				|| type == ItemKartellaEntryType.Import
				|| type == ItemKartellaEntryType.Export
				)
			{
				inImportsColumn = type == ItemKartellaEntryType.Purchase
								||
								type == ItemKartellaEntryType.Import;

				invAbbr = artablRec.PaPar13.SubStr(0, 3);

				int default_sign = artablRec.PaPar07.Sign(0, 1);
				bool default_on = artablRec.PaPar07.Yes(2);
				bool default_valueOn = artablRec.PaPar07.Yes(4);

				// A sign applies only when its flag is on; otherwise it is 0. For example,
				// quantity on and value off give qtySign = default_sign and valueSign = 0.
				qtySign = default_on ? default_sign : 0;
				valueSign = default_valueOn ? default_sign : 0;
				onKartelles = artablRec.PaPar07.Yes(6);
			}

			else if (type == ItemKartellaEntryType.ProductionProduct
				  || type == ItemKartellaEntryType.ProductionIngredient)
			{
				// Product lines read PaPar02 and ingredient lines read PaPar03. Transfer source
				// and target split the same way below, and corrections always read PaPar02.
				string paPar = type == ItemKartellaEntryType.ProductionProduct
						? artablRec.PaPar02
						: artablRec.PaPar03;

				// The column comes from checking position 0 against the class "IiΙι". These types
				// carry no abbreviation.
				inImportsColumn = paPar.CharClass(0, "IiΙι");
				invAbbr = string.Empty;

				int default_sign = paPar.Sign(2, 1);
				bool default_on = paPar.Yes(4);
				bool default_valueOn = paPar.Yes(6);

				qtySign = default_on ? default_sign : 0;
				valueSign = default_valueOn ? default_sign : 0;
				onKartelles = paPar.Yes(8);
			}

			else if (type == ItemKartellaEntryType.DiakinisiFrom
				  || type == ItemKartellaEntryType.DiakinisiTo)
			{
				string paPar = type == ItemKartellaEntryType.DiakinisiFrom
						? artablRec.PaPar02
						: artablRec.PaPar03;

				inImportsColumn = paPar.CharClass(0, "IiΙι");
				invAbbr = string.Empty;

				int default_sign = paPar.Sign(2, 1);
				bool default_on = paPar.Yes(4);
				bool default_valueOn = paPar.Yes(6);

				qtySign = default_on ? default_sign : 0;
				valueSign = default_valueOn ? default_sign : 0;
				onKartelles = paPar.Yes(8);
			}

			else if (type == ItemKartellaEntryType.Correction)
			{
				string paPar = artablRec.PaPar02;

				inImportsColumn = paPar.CharClass(0, "IiΙι");
				invAbbr = string.Empty;

				int default_sign = paPar.Sign(2, 1);
				bool default_on = paPar.Yes(4);
				bool default_valueOn = paPar.Yes(6);

				qtySign = default_on ? default_sign : 0;
				valueSign = default_valueOn ? default_sign : 0;
				onKartelles = paPar.Yes(8);
			}

		}

	}

}

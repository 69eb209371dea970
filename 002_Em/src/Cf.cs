using System;
using System.Collections.Generic;

namespace Em
{
	/// <summary>
	/// The user messages of the item-dimension checks (EmLogic), looked up by key. Messages in
	/// parts (A, B, C) are joined around a table title and a code. An unknown key returns the key.
	/// </summary>
	public static class Cf
	{
		static Dictionary<string, string> messages = new Dictionary<string, string>()
		{
			{ "ItemUnkn", "Το είδος δεν βρέθηκε." },
			{ "NoDims", "Άγνωστη διάσταση είδους." },
			{ "ItemDimUnsupported", "Το είδος δεν έχει οριστεί για αυτή τη διάσταση." },
			{ "MissingRec1A", "Στον πίνακα \"" },
			{ "MissingRec1B", "\" δεν βρέθηκε η εγγραφή \"" },
			{ "MissingRec1C", "\"." },
			{ "MissingRec2A", "Στον πίνακα \"" },
			{ "MissingRec2B", "\" η εγγραφή \"" },
			{ "MissingRec2C", "\" δεν έχει κωδικούς διαστάσεων." },
		};

		public static string Item(string key)
		{
			string message;
			return messages.TryGetValue(key, out message) ? message : key;
		}
	}
}

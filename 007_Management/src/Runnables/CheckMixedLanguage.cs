/*
 * Finds words that mix Latin and Greek letters in chosen text fields and rewrites them record by
 * record. onRunBackground opens the em, gl and sx databases and passes each a map of table name to
 * field names. The db method walks the tables, the table method walks the records inside one
 * transaction, and the field method splits each value on spaces and sends every word to the word
 * check. A word is converted without asking when only one alphabet gives a full letter mapping;
 * otherwise the user chooses from a dialog. Choosing to stop sets a shared abort flag that ends
 * every loop.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using EvriRio;
using EvriRio.DataBinding;
using EvriRio.DAL;
using Em;
using Gl;
using Sx;
using Kepyo;

namespace Management.Runnables
{
	internal class CheckMixedLanguage: RunnableBase
	{
		public CheckMixedLanguage(QuarofenEnvironment environment)
			: base(environment)
		{
			caption = "Ελεγχος γλώσσας";
			description =
				"Η επιλογή αυτή σας επιτρέπει να διορθώσετε τις καταχωρήσεις σε δύο γλώσσες που έγιναν κατά λάθος.";
		}

		protected override void onRunBackground()
		{
			// Each map goes from table name to a string[] of field names, and the first field in
			// each array labels the progress messages.
			var tables_db01 = new Hashtable();
			var tables_db05 = new Hashtable();
			var tables_db10 = new Hashtable();

			tables_db01["arcust"] = new string[] { "CUSTNO", "COMPANY", "ADDRESS1", "ADDRESS2", "CITY", "GLLINK", "CONTACT1", "CONTACT2" };
			tables_db01["apvend"] = new string[] { "VENDNO", "COMPANY", "ADDRESS1", "ADDRESS2", "CITY", "GLLINK", "CONTACT1", "CONTACT2" };
			tables_db01["arinvt"] = new string[] { "ITEM", "ITEM2", "DESCRIP" };

			var em = new EmDatabase(new EmEnvironment(environment), company.Id, year);
			var gl = new GlDatabase(new GlEnvironment(environment), company.Id, year);
			var sx = new SxDatabase(new SxEnvironment(environment), company.Id, year);

			em.OpenDatabase(allowDifferentVersion: false);
			gl.OpenDatabase(allowDifferentVersion: false);
			sx.OpenDatabase(allowDifferentVersion: false);

			checkMixedLanguage_background_db(worker, em, tables_db01);
			checkMixedLanguage_background_db(worker, gl, tables_db05);
			checkMixedLanguage_background_db(worker, sx, tables_db10);

			em.CloseDatabase();
			gl.CloseDatabase();
			sx.CloseDatabase();
		}

		/// <summary>
		/// Returns at once when the database does not exist. Progress is the share of tables
		/// started, counting the current one: with three tables the values are 33, 66 and 100,
		/// taken in Hashtable key order.
		/// </summary>
		void checkMixedLanguage_background_db(BackgroundWorker worker, DatabaseWithTables database, Hashtable tables)
		{
			if (!database.DatabaseExists())
				return;

			try
			{
				bool abort = false;
				int nextProgress = 1;
				foreach (string tblname in tables.Keys)
				{
					var tbl = database.GetTable(tblname);
					string[] fieldNames = (string[])tables[tblname];

					int percent = nextProgress * 100 / tables.Count;
					nextProgress++;

					checkMixedLanguage_background_table(worker, percent, database, tbl, fieldNames, ref abort);

					// οπότε να τερματίσω
					if (abort)
						break;
				}
			}
			finally
			{
				database.CloseDatabase();
			}
		}

		/// <summary>
		/// Runs one table inside a transaction, loading, reporting and checking each record
		/// returned by LoadIdentities. An abort still commits the records already updated, while
		/// any exception rolls back every change to this table and is rethrown.
		/// </summary>
		void checkMixedLanguage_background_table(BackgroundWorker worker, int percent, DatabaseWithTables database, Table tbl, string[] fieldNames, ref bool abort)
		{
			database.Driver.BeginTransaction();
			try
			{
				foreach (PrimaryKey key in tbl.LoadIdentities("", null))
				{
					var rec = tbl.LoadRec(key);

					// A key whose record loads as null is skipped.
					if (rec == null)
						continue;

					worker.ReportProgress(percent, tbl.Caption + ": " + Cv.ToString(rec[fieldNames[0]]));

					foreach (string fldname in fieldNames)
					{
						checkMixedLanguage_background_field(database, rec, fldname, ref abort);
						if (abort)
							break;
					}
					if (abort)
						break;
				}
				database.Driver.CommitTransaction();
			}
			catch
			{
				database.Driver.RollbackTransaction();
				throw;
			}
		}

		/// <summary>
		/// Empty values are left alone. Splitting on single spaces keeps empty entries for repeated
		/// spaces, so Join rebuilds the original spacing, and the record is written only when some
		/// word changed.
		/// </summary>
		void checkMixedLanguage_background_field(DatabaseWithTables database, Record rec, string fieldName, ref bool abort)
		{
			string s = Cv.ToString(rec[fieldName]);
			if (s.Length == 0)
				return;

			bool changed = false;
			string[] words = s.Split(' ');
			for (int inx = 0; inx < words.Length; inx++)
			{
				string newWord = string.Empty;
				if (checkMixedLanguage_background_word(words[inx], ref newWord, ref abort))
				{
					words[inx] = newWord;
					changed = true;
				}
				if (abort)
					return;
			}

			if (changed)
			{
				s = string.Join(" ", words);
				checkMixedLanguage_background_field_change(rec, fieldName, s);
			}
		}

		/// <summary>
		/// Returns true with newWord set when the word should be replaced. Only words holding both
		/// a Latin and a Greek letter go any further.
		/// </summary>
		bool checkMixedLanguage_background_word(string word, ref string newWord, ref bool abort)
		{
			if (word.Length == 0)
				return false;

			if (!(checkMixedLanguage_englishExists(word) && checkMixedLanguage_greekExists(word)))
				return false;

			// Example: Latin A and B plus Greek Γ give ΑΒΓ as Greek but AB? as English, since Γ
			// has no Latin twin, so the Greek form is taken without asking.
			string greekWord = checkMixedLanguage_changeLanguage(word, false);
			string englishWord = checkMixedLanguage_changeLanguage(word, true);

			//
			// If only one is possible, then it's easy peasy!
			bool canBeGreek = (greekWord.IndexOf('?') == -1);
			bool canBeEnglish = (englishWord.IndexOf('?') == -1);
			if (canBeGreek && !canBeEnglish)
			{
				newWord = greekWord;
				return true;
			}
			else if (!canBeGreek && canBeEnglish)
			{
				newWord = englishWord;
				return true;
			}

			// The dialog is reached when both forms are valid or neither is, and the loop repeats
			// only when the Διόρθωση input box is cancelled.
			string title = "Βρέθηκε μεικτή λέξη: " + word + " (" + word.ToLower() + ")";
			string[] options = new string[]
			{
				"Ως έχει",
				"Ελληνικά (" + greekWord + ")",
				"Αγγλικά (" + englishWord + ")",
				"Διόρθωση",
				"Διακοπή διαδικασίας"
			};

			int option;
			do
			{
				option = Quest.SelectOne(options, title, 0, null);
				//
				// Είτε escape, είτε "ως έχει"
				if (option == -1 || option == 0)
					return false;
				else if (option == 1)
				{
					newWord = checkMixedLanguage_changeLanguage(word, false);
					return true;
				}
				else if (option == 2)
				{
					newWord = checkMixedLanguage_changeLanguage(word, true);
					return true;
				}
				else if (option == 3)
				{
					newWord = word;
					if (Quest.InputBox("Δώστε νέα τιμή", ref newWord, word.Length, null))
						return true;
				}
				else if (option == 4)
				{
					// Setting abort makes the field, table and db loops stop in turn.
					abort = true;
					return false;
				}
				else
					return false;
			}
			while (true);
		}

		bool checkMixedLanguage_isEnglish(char c)
		{
			string english =
				"abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
			return (english.IndexOf(c) != -1);
		}

		bool checkMixedLanguage_isGreek(char c)
		{
			string greek =
				"αβγδεζηθικλμνξοπρσςτυφχψωΑΒΓΔΕΖΗΘΙΚΛΜΝΞΟΠΡΣΤΥΦΧΨΩ" +
				"άέήίόύώΆΈΊΌΎΏϊϋΪΫ";
			return (greek.IndexOf(c) != -1);
		}

		bool checkMixedLanguage_englishExists(string word)
		{
			foreach (var c in word)
			{
				if (checkMixedLanguage_isEnglish(c))
					return true;
			}
			return false;
		}

		bool checkMixedLanguage_greekExists(string word)
		{
			foreach (var c in word)
			{
				if (checkMixedLanguage_isGreek(c))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Maps only letters that look alike in both alphabets, pairing the two strings by
		/// position, and passes letters of the target alphabet through unchanged. Any source letter
		/// without a twin, every lowercase letter included, becomes '?', which the word check reads
		/// as "cannot be this language".
		/// </summary>
		string checkMixedLanguage_changeLanguage(string word, bool makeEnglish)
		{
			string englishWedge = "ABEHIKMNOPTXYZ";
			string greekWedge = "ΑΒΕΗΙΚΜΝΟΡΤΧΥΖ";

			string output = string.Empty;
			foreach (var c in word)
			{
				if (makeEnglish)
				{
					if (checkMixedLanguage_isGreek(c))
					{
						var inx = greekWedge.IndexOf(c);
						output += (inx == -1 ? '?' : englishWedge[inx]);
					}
					else
						output += c;
				}
				else
				{
					if (checkMixedLanguage_isEnglish(c))
					{
						var inx = englishWedge.IndexOf(c);
						output += (inx == -1 ? '?' : greekWedge[inx]);
					}
					else
						output += c;
				}
			}
			return output;
		}

		/// <summary>
		/// Writes only the changed field back to the record.
		/// </summary>
		void checkMixedLanguage_background_field_change(Record rec, string fieldName, string newValue)
		{
			rec[fieldName] = newValue;
			rec.Update(new string[] { fieldName });
		}
	}
}

/*
 * Looks for records that share a primary key across every em table and chosen gl and sx tables,
 * collecting a text report in result. onRunBackground visits each database that exists and closes
 * it in a finally block. onAfterRun shows the report to the user after the background work ends.
 */
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;
using EvriRio;
using Em;
using Gl;
using Sx;

namespace Management.Runnables
{
	internal class CheckUniqueRecords : RunnableBase
	{
		/// <summary>
		/// Filled during the background run and read in onAfterRun; it stays empty when no table
		/// produced a message.
		/// </summary>
		StringBuilder result = new StringBuilder();

		public CheckUniqueRecords(QuarofenEnvironment environment)
			: base(environment)
		{
			caption = "Ελεγχος μοναδικότητας εγγραφών";
			description = "Η επιλογή αυτή έλέγχει αν υπάρχουν διπλοεγγραφές με το ίδιο κλειδί.";
		}

		protected override void onRunBackground()
		{
			int total = 40;
			int so_far = 0;

			EmDatabase emDatabase;

			//
			// First the dynamic tables
			emDatabase = new EmDatabase(new EmEnvironment(environment), company.Id, year);
			// A database that does not exist is skipped, so it adds nothing to the report.
			if (emDatabase.DatabaseExists())
			{
				emDatabase.OpenDatabase(allowDifferentVersion: false);
				try
				{
					foreach (Table table in emDatabase.Tables)
						checkUninqueRecords_checkTable(worker, ref so_far, total, table);
				}
				finally
				{
					emDatabase.CloseDatabase();
				}
			}

			//
			// Then the static tables
			var glDatabase = new GlDatabase(new GlEnvironment(environment), company.Id, year);
			if (glDatabase.DatabaseExists())
			{
				glDatabase.OpenDatabase(allowDifferentVersion: false);
				try
				{
					checkUninqueRecords_checkTable(worker, ref so_far, total, glDatabase.Accounts);
					checkUninqueRecords_checkTable(worker, ref so_far, total, glDatabase.Gltabl);
				}
				finally
				{
					glDatabase.CloseDatabase();
				}
			}

			var sxDatabase = new SxDatabase(new SxEnvironment(environment), company.Id, year);
			if (sxDatabase.DatabaseExists())
			{
				sxDatabase.OpenDatabase(allowDifferentVersion: false);
				try
				{
					checkUninqueRecords_checkTable(worker, ref so_far, total, sxDatabase.Customers);
					checkUninqueRecords_checkTable(worker, ref so_far, total, sxDatabase.Vendors);
					checkUninqueRecords_checkTable(worker, ref so_far, total, sxDatabase.IncomesEntries);
					checkUninqueRecords_checkTable(worker, ref so_far, total, sxDatabase.ExpensesEntries);
					checkUninqueRecords_checkTable(worker, ref so_far, total, sxDatabase.Sxtabl);
				}
				finally
				{
					sxDatabase.CloseDatabase();
				}
			}
		}

		/// <summary>
		/// Missing tables and tables without key fields are noted on a new line and skipped.
		/// Otherwise FindDuplicatePrimaryKeys fills text, and a true result adds a headed block
		/// with the table name and caption.
		/// </summary>
		void checkUninqueRecords_checkTable(BackgroundWorker worker, ref int so_far, int total, Table table)
		{
			so_far++;

			if (!(table.Database.Driver.TableExists(table.Name)))
			{
				result.Append("\r\nΟ πίνακας \"" + table.Name + "\" δεν βρέθηκε");
				return;
			}

			if (table.IdFieldNames == null)
			{
				result.Append("\r\nΟ πίνακας \"" + table.Name + "\" δεν έχει πρωτεύων κλειδί");
				return;
			}

			string text = string.Empty;
			if (table.FindDuplicatePrimaryKeys(ref text))
			{
				result.Append("Πίνακας " + table.Name + ": " + table.Caption + "\r\n");
				result.Append("---------------------------------------------\r\n");
				result.Append(text);
				result.Append("\r\n");
			}
		}

		/// <summary>
		/// The report opens only when some table produced text.
		/// </summary>
		protected override void onAfterRun(Form ownerForm)
		{
			if (result != null && result.Length > 0)
			{
				string s = result.ToString();
				Quest.MemoEdit("Αποτελέσματα", ref s, ownerForm, true);
			}
		}
	}
}

/*
 * Runs the opening or closing of a financial year. It opens a company database for the next year,
 * creating it first when opening, and brings its scheme up to date. It then runs a fixed sequence
 * of year operations on a background worker through Quest.Progress. When closing and no next-year
 * database exists, it returns without running anything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using EvriRio;

namespace Gl
{
	public class YearManager
	{
		public static void PerformYearOperation(GlDatabase database, Form ownerForm, YearManagerInfo info)
		{
			// bear ownership of year databases

			string progressMessage = info.IsOpeningYear ? "Άνοιγμα Έτους" : "Κλείσιμο Έτους";

			info.Runtime_CurrYearDatabase = database;
			// The next-year database is built from the current one's environment and company id;
			// both are kept on info so the background worker and each operation can reach them.
			info.Runtime_NextYearDatabase = new GlDatabase(database.Environment, database.Company.Id, info.NextYear);

			// create/migrate next year database if needed

			if (info.IsOpeningYear)
			{
				if (!info.Runtime_NextYearDatabase.DatabaseExists())
					info.Runtime_NextYearDatabase.CreateDatabase();
			}
			else
			{
				if (!info.Runtime_NextYearDatabase.DatabaseExists())
					return;
			}

			info.Runtime_NextYearDatabase.OpenDatabase(true);

			// The scheme is migrated before any operation runs, so copied records meet the current
			// table layout.
			info.Runtime_NextYearDatabase.MigrateScheme(ownerForm);

			// start year operation

			Quest.Progress(progressMessage, bgYearOperation, info, ownerForm);
		}

		private static void bgYearOperation(object sender, DoWorkEventArgs args)
		{
			var worker = sender as BackgroundWorker;
			var info = args.Argument as YearManagerInfo;

			worker.ReportProgress(0, "Ελεγχος αρχείων...");

			var operations = new List<YearOperation>();

			// Each operation runs in its own transaction, so when one fails the ones before it
			// stay committed.
			operations.Add(new YearOperationGltabl());		// must be 1st
			operations.Add(new YearOperationAccounts());	// must be 2nd
			operations.Add(new YearOperationArthra());		// must be 3rd
			operations.Add(new YearOperationBridgeArthra());	// must be 4th

			for (int i = 0; i < operations.Count; i++)
			{
				var op = operations[i];

				// With four operations the reported progress is 0, 25, 50 and 75, each step
				// labelled by the operation's caption.
				worker.ReportProgress(i * 100 / operations.Count, op.Caption);

				try
				{
					op.Run(info.Runtime_CurrYearDatabase, info.Runtime_NextYearDatabase, info);
				}
				catch (Exception ex)
				{
					// The message is stored in Result and the exception is rethrown, so the
					// remaining operations do not run.
					args.Result = ex.Message;
					throw;
				}
			}
		}
	}
}

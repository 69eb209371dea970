/*
 * Imports bridge entries dated between two dates into the ledger as numbered, posted entries,
 * taking one sales class and five purchase classes. RunOnBackground is meant as a BackgroundWorker
 * DoWork handler: it opens a fresh BridgeManager database, and backgroundImportAll then walks the
 * entries. Each eligible entry is converted and imported by backgroundImportOne inside its own
 * ledger transaction, and the outcome is written back through the bridge manager. Succeeded and
 * Failed count the last run's outcomes, while Warnings keeps posting warnings across runs because
 * nothing clears it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using EvriRio;

namespace Gl.Strategies
{
	internal class BridgeImporter
	{
		private GlDatabase database;
		private BridgeManager bridgeManager;
		private DateTime fromDate;
		private DateTime toDate;

		private List<string> warnings = new List<string>();

		private int succeeded;
		private int failed;

		public BridgeImporter(GlDatabase database, DateTime fromDate, DateTime toDate)
		{
			this.database = database;
			this.fromDate = fromDate;
			this.toDate = toDate;
			// This manager is replaced on every RunOnBackground call, so the instance built here
			// serves only until the first run.
			this.bridgeManager = new BridgeManager(database.Environment, database.Company.Id, database.Year);
		}


		public DateTime FromDate {
			get {
				return this.fromDate;
			}
		}


		public DateTime ToDate {
			get {
				return this.toDate;
			}
		}


		public List<string> Warnings {
			get {
				return this.warnings;
			}
		}


		public int Succeeded {
			get {
				return this.succeeded;
			}
		}


		public int Failed {
			get {
				return this.failed;
			}
		}



		public void RunOnBackground(object sender, DoWorkEventArgs args)
		{
			BackgroundWorker worker = sender as BackgroundWorker;

			this.succeeded = 0;
			this.failed = 0;

			//	Προσοχή; Ο bridgeManager έχει δικό του database
			this.bridgeManager = new BridgeManager(database.Environment, database.Company.Id, database.Year);
			this.bridgeManager.Database.OpenDatabase(false);

			try {
				backgroundImportAll(worker);
			}
			finally {
				// Closing in finally releases the bridge database even when an error escapes the
				// loop; per-entry failures are caught inside and never reach here.
				this.bridgeManager.Database.CloseDatabase();
			}
		}


		private void backgroundImportAll(BackgroundWorker worker)
		{
			string[] sales_classkeys = new string[] { "arcasr" };
			string[] purch_classkeys = new string[] { "armast", "apmast", "apcass", "axmast", "ecmast" };

			ModelList salesEntries = this.bridgeManager.GetEntriesNoContent(sales_classkeys, fromDate, toDate);
			ModelList purchsEntries = this.bridgeManager.GetEntriesNoContent(purch_classkeys, fromDate, toDate);

			ModelList allEntries = new ModelList();
			allEntries.AddRange(salesEntries);
			allEntries.AddRange(purchsEntries);

			for (int i = 0; i < allEntries.Count; i++) {

				BridgeRec modelRec = (BridgeRec)allEntries[i];

				// Percent is i*100/Count, so with 10 entries the reports run 0, 10, ..., 90; Count
				// is at least 1 inside the loop, so there is no division by zero.
				worker.ReportProgress(i * 100 / allEntries.Count, modelRec.ClassCaption + " " + modelRec.EntryCaption);

				// Only status 0 or 2 is imported; 2 is also the code this loop writes on failure,
				// while 1, written on success, is filtered out.
				if (modelRec.ImportStatus == 0 || modelRec.ImportStatus == 2) {

					// The list was loaded without content, so the full record is fetched per entry
					// before conversion.
					BridgeRec bridgeRec = this.bridgeManager.GetEntry(modelRec.ClassKey, modelRec.EntryKey);

					int succ = 0;
					string notes = string.Empty;
					string createdCaption = string.Empty;

					database.Driver.BeginTransaction();
					try {
						backgroundImportOne(bridgeRec, ref createdCaption);
						database.Driver.CommitTransaction();
						succ = 1;
						notes = string.Empty;
						this.succeeded++;
					}
					catch (Exception exc) {
						database.Driver.RollbackTransaction();
						succ = 2;
						notes = exc.Message;
						this.failed++;
					}

					// The status goes through the bridge manager's own database, outside the
					// ledger transaction, so the outcome and exception message are recorded even
					// after a rollback.
					bridgeManager.UpdateStatus(modelRec.ClassKey, modelRec.EntryKey, succ, notes, createdCaption);
				}
			}
		}


		private void backgroundImportOne(BridgeRec bridgeRec, ref string createdCaption)
		{
			BridgeConverter bridgeConverter = new BridgeConverter(database, bridgeRec, null);
			List<EntryRec> entries = bridgeConverter.GenerateEntryRecs();

			// An empty conversion counts as a failure, which also guarantees that entries[0]
			// exists for the checks below.
			if (entries.Count == 0) {
				throw new Exception("Δεν υπάρχουν γραμμές στην εγγραφή");
			}

			string EntryType = entries[0].Code;
			GltablRec gltablRecord = (GltablRec)this.database.Gltabl.EntryTypes.LoadRec(EntryType);
			if (gltablRecord == null) {
				throw new Exception("Ο τύπος εγγραφής '" + EntryType + "' δεν βρέθηκε");
			}

			bool entryIsOpening = QuarofenStr.Yes(gltablRecord.PaPar06);
			bool entryIsClosing = QuarofenStr.Yes(gltablRecord.PaPar07);

			if (entryIsOpening || entryIsClosing) {
				throw new Exception("Δεν επιτρέπεται γεφύρωση με εγγραφές έναρξης ή ισολογισμού");
			}

			DateTime date = entries[0].Date;
			string msg = string.Empty;
			// entryIsClosing is always false here, since the check above throws for closing types.
			if (GlLogic.CheckTxnEntryAllowed(database, date, entryIsClosing, ref msg) == false) {
				throw new Exception(msg);
			}

			// Example: with a stored last number of 41 and number 42 already taken, the entry gets
			// 43; the loop skips numbers that exist even when the stored last number lags behind.
			int newEntryCount = GlLogic.GetLastEntryNum(database, EntryType) + 1;
			int newLineNo = 1;
			while (GlLogic.EntryNumExists(database, EntryType, newEntryCount)) {
				newEntryCount++;
			}

			//	fill in the appropriate entry count & inserct the lines
			foreach (EntryRec entryRec in entries) {
				entryRec.Count = newEntryCount;
				// Lines are numbered from 1 in the order the converter returned them.
				entryRec.LineNo = newLineNo;
				newLineNo++;
			}

			//	now it is certainly no problem to update the last entry num
			//	cause we don't invade other lines
			GlLogic.SetLastEntryNum(database, EntryType, newEntryCount);

			foreach (EntryRec entryRec in entries) {
				entryRec.Insert();
			}

			GlPeriodCollection periods = GlLogic.LoadPeriods(database);

			//	post each line
			foreach (EntryRec entryRec in entries) {
				// Lines are posted only after every line is inserted; posting warnings go to the
				// shared Warnings list instead of failing the import.
				GlLogic.PostEntryLine(entryRec, gltablRecord, periods, true, warnings);
			}

			//	guess sygg
			createdCaption = EntryType + " " + newEntryCount;
			// Uses the first line's date and document reference; when nothing can be guessed, no
			// record is inserted.
			SyggRec syggRec = GlLogic.GuessSyggData(database, entries, entries[0].Date, entries[0].Parastatiko);
			if (syggRec != null) {
				syggRec.Insert();
			}
		}
	}
}

/*
 * Makes ledger entries permanent for a user-chosen date range and renumbers later ones. A caller
 * runs CheckJournalsIntegrity, then GetDatesFromUser, which sets FromDate and ToDate (both are
 * DateTime.MinValue until it succeeds), then optionally CountNominees, and then RunBackground as a
 * BackgroundWorker handler. Inside one transaction, RunBackground gives each unnumbered entry in
 * the range a permanent number within its journal. It also gives that entry and every entry dated
 * after the range a new sequential count per entry type, and finally moves those counts into
 * rcount. An entry is all rows sharing rcode and rcount.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using EvriRio;

namespace Gl.Strategies
{
	internal class LogistikopoihshStrategy
	{

		private GlDatabase database;
		private DateTime workingDate;

		private DateTime fromDate;
		public DateTime FromDate {
			get { return this.fromDate; }
		}


		private DateTime toDate;
		public DateTime ToDate {
			get { return this.toDate; }
		}



		public LogistikopoihshStrategy(GlDatabase database, DateTime workingDate)
		{
			this.database = database;
			this.workingDate = workingDate;
		}


		/// <summary>
		/// Returns false at the first entry type that belongs to no journal or to several, after
		/// informing the user; RunBackground relies on each type resolving to one journal.
		/// </summary>
		public bool CheckJournalsIntegrity(Form ownerForm) {
			foreach (GltablRec gltablrec in this.database.Gltabl.EntryTypes.LoadRecords()) {
				string[] journals = GlLogic.GetJournalsForEntryCode(this.database, gltablrec.PaCode);
				if (journals.Length == 0 || journals.Length > 1) {
					Quest.Inform("Κάθε κωδικός εγγραφής πρέπει να μετέχει\r\nσε ένα και μόνο σε ένα ημερολόγιο\r\nΟ κωδικός \"" + gltablrec.PaCode + "\" μετέχει σε " + journals.Length.ToString() + " ημερολόγια", ownerForm);
					return false;
				}
			}
			return true;
		}


		public bool GetDatesFromUser(Form ownerForm)
		{
			DateTime oristikopoihshDate = GlLogic.GetOristikopoihshDate(this.database);
			// With no earlier run the range starts on 1 January of the working year; otherwise it
			// starts the day after the last run's end.
			this.fromDate = oristikopoihshDate == DateTime.MinValue ? new DateTime(workingDate.Year, 1, 1) : oristikopoihshDate.AddDays(1);
			// Subtracting the day of the month steps back to the last day of the previous month,
			// e.g. the 15th minus 15 days.
			this.toDate = workingDate.AddDays(-1 * workingDate.Day);

			string info = string.Empty;
			if (oristikopoihshDate == DateTime.MinValue) {
				info = "Δεν έχει ξαναγίνει Λογιστικοποίηση στη χρήση";
			} else {
				info = "Η τελευταία Λογιστικοποίηση ήταν μέχρι " + Cv.ToString(oristikopoihshDate);
			}

			IModel with_dates = new ModelBase();
			with_dates["FROM-DATE"] = this.fromDate;
			with_dates["TO-DATE"] = this.toDate;
			// The dialog reappears until both dates are filled and ToDate is not before FromDate;
			// rebinding the same model shows the user's last values again. Cancel returns false
			// with the fields holding the defaults or the last values read.
			do {
				QuarofenForm form = new QuarofenForm() { Text = "Λογιστικοποίηση" };
				form.SetSize(4, 50);
				form.Say(1, 1, info);
				form.Line(2, 1, 50);
				form.Say(3, 1, "Από ημερομηνία");
				form.Say(4, 1, "Εως ημερομηνία");
				form.Get(3, 16, 10, "FROM-DATE");
				form.Get(4, 16, 10, "TO-DATE");
				form.Bind(with_dates);
				if (form.ShowDialog(ownerForm) == DialogResult.Cancel) {
					return false;
				}
				this.fromDate = Cv.ToDateTime(with_dates["FROM-DATE"]);
				this.toDate = Cv.ToDateTime(with_dates["TO-DATE"]);
			} while (this.fromDate == DateTime.MinValue || this.toDate == DateTime.MinValue || this.toDate < this.fromDate);
			return true;
		}


		public int CountNominees()
		{
			// Uses the same filter as the nominees in RunBackground: no permanent number, winflag
			// '1', and a date within the inclusive range.
			string query = "permnum = 0 AND winflag = '1' AND rdate >= " + this.database.Driver.FormatDate(this.fromDate) + " AND rdate <= " + this.database.Driver.FormatDate(this.toDate);
			int count = this.database.Entries.Count(query);
			return count;
		}


		/// <summary>
		/// BACKGROUND THREAD START
		/// </summary>
		public void RunBackground(Object sender, DoWorkEventArgs e)
		{
			BackgroundWorker bw = (BackgroundWorker)sender;

			// Running maxima kept in memory during the run: the last permanent number per journal
			// and the last count per entry type, plus each type's journal.
			Dictionary<string, int> journalCurrMaxPermNum = new Dictionary<string, int>();
			Dictionary<string, int> codeCurrMaxNum = new Dictionary<string, int>();
			Dictionary<string, string> codeJournal = new Dictionary<string, string>();

			//	fill journalCurrMaxPermNum
			foreach (GltablRec gltablRec in this.database.Gltabl.Journals.LoadRecords()) {
				journalCurrMaxPermNum[gltablRec.PaCode] = this.database.Entries.GetMaxNo("permnum", "permjrn = " + this.database.Driver.FormatString(gltablRec.PaCode));
			}

			//	fill codeCurrMaxNum
			foreach (GltablRec gltablRec in this.database.Gltabl.EntryTypes.LoadRecords()) {
				// Only counts dated before FromDate are kept, and the renumbered entries continue
				// after them: a type whose last earlier count is 10 hands out 11, 12, ... in date
				// order.
				string okQuery = "rcode = " + this.database.Driver.FormatString(gltablRec.PaCode) + " AND rdate <= " + this.database.Driver.FormatDate(this.fromDate.AddDays(-1));
				codeCurrMaxNum[gltablRec.PaCode] = this.database.Entries.GetMaxNo("rcount", okQuery);

				string[] entryTypeJournals = GlLogic.GetJournalsForEntryCode(this.database, gltablRec.PaCode);
				if (entryTypeJournals.Length == 0) {
					throw new Exception("O κωδικός εγγραφής \"" + gltablRec.PaCode + "\" δεν μετέχει σε κανένα ημερολόγιο");
				}
				// Only the first journal is used; CheckJournalsIntegrity is what ensures that
				// there is just one.
				codeJournal[gltablRec.PaCode] = entryTypeJournals[0];
			}

			string nomineesQuery = "permnum = 0 AND winflag = '1' AND rdate >= " + this.database.Driver.FormatDate(this.fromDate) + " AND rdate <= " + this.database.Driver.FormatDate(this.toDate);
			// Entries after ToDate get no permanent number but still get new counts, so their
			// counts follow on from the nominees of the same type.
			string moreQuery = "winflag = '1' AND rdate >= " + this.database.Driver.FormatDate(this.toDate.AddDays(1));
			// Both lists are ordered by date and then count, which fixes the order in which new
			// numbers are handed out.
			List<PrimaryKey> nomineesPK = this.database.Entries.LoadIdentities(nomineesQuery, "rdate, rcount");
			List<PrimaryKey> morePK = this.database.Entries.LoadIdentities(moreQuery, "rdate, rcount");
			int totalcount = nomineesPK.Count + morePK.Count;
			int currcount = 0;

			this.database.Entries.Database.Driver.BeginTransaction();

			try {

				#region	nominees

				QuarofenLog.Debug("Permanent-izing " + nomineesPK.Count + " entries");

				for (int i = 0; i < nomineesPK.Count; i++) {
					// Progress spans both lists together; totalcount is at least 1 whenever either
					// loop runs.
					bw.ReportProgress(currcount++ * 100 / totalcount);

					PrimaryKey pk = nomineesPK[i];
					// Loads every line of the entry, since numbers are assigned to the entry as a
					// whole.
					string entryQuery = "rcode = " + this.database.Driver.FormatString(Cv.ToString(pk["RCODE"])) + " AND rcount = " + Cv.ToString(pk["RCOUNT"]);
					ModelList entryRecs = this.database.Entries.LoadMany(entryQuery);
					if (entryRecs.Count == 0) {
						throw new Exception("No records found, but identity exists???");
					}

					EntryRec entryRec = (EntryRec)entryRecs[0];
					if (entryRec.PermNum <= 0) {

						// A single unbalanced entry aborts the whole run and rolls back every
						// entry already numbered.
						if (this.entryBalanced(entryRecs) == false) {
							throw new Exception("Η εγγραφή " + entryRec.Code + "-" + entryRec.Count + " δεν είναι ισοσκελισμένη!");
						}

						string journal = entryRec.PermJournal;
						string type = entryRec.Code;
						// A blank stored journal falls back to the entry type's journal.
						if (journal.Trim().Length == 0) {
							journal = codeJournal[entryRec.Code];
						}

						//	start journals with 1
						int newPermNum = journalCurrMaxPermNum[journal] + 1;

						QuarofenLog.Debug("Giving permanent number " + newPermNum + " to entry " + entryRec.Code + "-" + entryRec.Count);
						foreach (EntryRec entry in entryRecs) {
							entry.PermJournal = journal;
							entry.PermNum = newPermNum;
						}

						journalCurrMaxPermNum[journal] = newPermNum;

						// The per-type count goes into TempNum rather than rcount, so rcode and
						// rcount still identify the entry until the final mass update.
						newPermNum = codeCurrMaxNum[type] + 1;

						QuarofenLog.Debug("Giving TEMP-NUM number " + newPermNum + " to entry " + entryRec.Code + "-" + entryRec.Count);
						foreach (EntryRec entry in entryRecs) {
							entry.TempNum = newPermNum;
						}

						codeCurrMaxNum[type] = newPermNum;

						QuarofenLog.Debug("Saving entry " + entryRec.Code + "-" + entryRec.Count + " (perm num " + entryRec.PermNum + ", temp-num " + entryRec.TempNum + ")");
						// Lines are rewritten by deleting every row that matches the old code and
						// count, then reinserting them with the new values.
						this.database.Entries.MassDelete(entryQuery);
						foreach (EntryRec entry in entryRecs) {
							entry.Insert();
						}
					}
				}

				#endregion nominees

				#region	//	re-doing the entries of the rest (totalcount - nominees) entries

				QuarofenLog.Debug("Re-distributing numbering for " + morePK.Count + " entries");
				for (int i = 0; i < morePK.Count; i++) {
					bw.ReportProgress(currcount++ * 100 / totalcount);

					PrimaryKey pk = morePK[i];
					string entryQuery = "rcode = " + this.database.Driver.FormatString(Cv.ToString(pk["RCODE"])) + " AND rcount = " + Cv.ToString(pk["RCOUNT"]);
					ModelList entryRecs = this.database.Entries.LoadMany(entryQuery);
					if (entryRecs.Count == 0) {
						throw new Exception("No records found, but identity exists???");
					}

					EntryRec entryRec = (EntryRec)entryRecs[0];
					string type = entryRec.Code;
					// This uses the same running per-type counter, so these counts continue after
					// the last nominee of that type.
					int newPermNum = codeCurrMaxNum[type] + 1;

					QuarofenLog.Debug("Giving TEMP-NUM number " + newPermNum + " to entry " + entryRec.Code + "-" + entryRec.Count);
					foreach (EntryRec entry in entryRecs) {
						entry.TempNum = newPermNum;
					}

					codeCurrMaxNum[type] = newPermNum;

					this.database.Entries.MassDelete(entryQuery);
					foreach (EntryRec entry in entryRecs) {
						entry.Insert();
					}
				}

				#endregion	re-doing the entries of the rest (totalcount - nominees) entries

				//	moving RCOUNTs in nominees
				{
					// Selects the rows that were given a TempNum above; rows dated before FromDate
					// keep their counts.
					string commonWhere = "rdate >= " + this.database.Driver.FormatDate(this.fromDate) + " AND tempnum <> 0";

					QuarofenLog.Debug("Massively setting RCOUNT = TEMP-NUM");
					// Passing through negative values means no row's new rcount meets the old
					// positive rcount of a row that is not yet updated; the second update flips
					// the sign back and clears TempNum.
					this.database.Entries.MassUpdate("rcount = tempnum * (-1)", commonWhere);

					QuarofenLog.Debug("Massively clearing TEMP-NUM");
					this.database.Entries.MassUpdate("rcount = rcount * (-1), tempnum = 0", commonWhere);
				}

			}
			catch (Exception exception) {
				// The rollback undoes all numbering before the exception is passed on to the
				// worker.
				this.database.Entries.Database.Driver.RollbackTransaction();
				throw exception;
			}

			// The commit happens only after both loops and both mass updates succeed.
			this.database.Entries.Database.Driver.CommitTransaction();
		}


		private bool entryBalanced(ModelList records)
		{
			// Sums every line's credit and debit; the entry counts as balanced only when the two
			// totals are equal.
			decimal credit = 0;
			decimal debit = 0;
			foreach (EntryRec record in records) {
				credit += record.Credit;
				debit += record.Debit;
			}
			return credit == debit;
		}
	}
}

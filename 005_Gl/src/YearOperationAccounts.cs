/*
 * Handles ledger accounts at year change, choosing one of three paths from the year info. When
 * opening a year, it copies every current account into the next year, resetting the current and
 * previous adders and taking last-year adders from the current account. For a year with more than
 * 12 periods, it updates existing next-year accounts with the closing totals. Otherwise it writes
 * a two-line opening entry in the next year for each account with status N, balanced against the
 * account named by the next year's opening entry type. assertAccountExists creates any next-year
 * account that does not exist before the last two paths use it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EvriRio;

namespace Gl
{
	public class YearOperationAccounts : YearOperation
	{

		public YearOperationAccounts()
		{
			caption = "Λογαριασμοί";
		}


		protected override void onRun()
		{
			if (info.IsOpeningYear) {
				openYearTransferAccounts();
			} else if (info.Over12PeriodsYear) {
				closeYearCopyTotals();
			} else {
				closeYearCreateOpeningEntries(info.PostingWarnings);
			}
		}


		/// <summary>
		/// Πρέπει να φέρουμε TOUS TOUS TOUS τους λογαριασμούς
		/// ΟΧΙ ΜΟΝΟ τους ενεργούς!!!
		/// </summary>
		private void openYearTransferAccounts()
		{
			foreach (PrimaryKey pk in currExecEnv.Accounts.LoadIdentities(string.Empty, "GLACNT"))
			{
				AccountRec curr = (AccountRec)currExecEnv.Accounts.LoadRec(pk);

				AccountRec next = (AccountRec)nextExecEnv.Accounts.Create();
				next.LoadValues(curr);
				next.ResetPreviousYearAdders();
				next.ResetCurrentYearAdders(true);
				next.UpdateLastYearAdders(curr);
				next.Insert();
			}
		}


		private void closeYearCopyTotals()
		{
			foreach (PrimaryKey pk in currExecEnv.Accounts.LoadIdentities(null, "GLACNT"))
			{
				AccountRec currAcntR = (AccountRec)currExecEnv.Accounts.LoadRec(pk);
				assertAccountExists(currAcntR);

				// This is loaded after assertAccountExists, so the next-year account exists even
				// if it was just created.
				AccountRec nextAcntR = (AccountRec)nextExecEnv.Accounts.LoadRec(pk);
				nextAcntR.UpdateLastYearAdders(currAcntR);
				// The carried amount is the opening amount plus the year's credits and the credits
				// of period 25, the same totals that createApogrEntriesFor computes.
				nextAcntR.ApogXre = currAcntR.ApogXre + currAcntR.CreditGetYear(false) + currAcntR.CreditGet(25);
				nextAcntR.ApogPis = currAcntR.ApogPis + currAcntR.DebitGetYear(false) + currAcntR.DebitGet(25);
                nextAcntR.Update();
			}
		}


		/// <summary>
		/// Δημιουργούμε εγγραφές ανοίγματος
		/// για τους *ενεργούς* λογαριασμούς τώρα
		/// </summary>
		private void closeYearCreateOpeningEntries(List<string> postingWarnings)
		{
			GltablRec apogrLogCode;
			AccountRec apogrAcnt;
			findApogrLogCodeAndAccount(out apogrLogCode, out apogrAcnt);

			GlPeriodCollection periods = GlLogic.LoadPeriods(info.Runtime_NextYearDatabase);

			// Four spellings of the status letter are accepted.
			foreach (PrimaryKey pk in currExecEnv.Accounts.LoadIdentities("GLSTAT = 'N' OR GLSTAT = 'n' OR GLSTAT = 'Ν' OR GLSTAT = 'ν'", "GLACNT"))
			{
				AccountRec apogrAcntR = (AccountRec)currExecEnv.Accounts.LoadRec(pk);
				if (apogrAcntR == null) {
					continue;
				}

				assertAccountExists(apogrAcntR);

				ArrayList entries = createApogrEntriesFor(apogrAcntR, apogrLogCode, apogrAcnt);
				if (entries == null) {  //  Διαφορά = 0
					continue;
				}

				// Must insert the opening entries first to assign the proper numbers
				foreach (EntryRec entryRec in entries) {
					entryRec.Insert();
				}

				// Must first insert the two lines and then post them
				foreach (EntryRec entryRec in entries) {
					// Both lines are posted with the opening entry type and the next year's
					// periods, and warnings go to the caller's list.
					GlLogic.PostEntryLine(entryRec, apogrLogCode, periods, true, postingWarnings);
				}
			}
		}


		private void findApogrLogCodeAndAccount(out GltablRec apogrLogCode, out AccountRec apogrAcnt)
		{
			//	Βρίσκουμε τον κωδ. εγγραφής απογραφής στην επόμενη χρήση
			ModelList log_codes = nextExecEnv.Gltabl.LoadMany("PIN_CODE = 'LOG'", "PA_CODE");

			apogrLogCode = null;

			// Takes the first LOG code in PA_CODE order whose PaPar06 is yes, the same flag that
			// BridgeImporter reads as marking an opening entry type.
			foreach (GltablRec rec in log_codes) {
				if (QuarofenStr.Yes(rec.PaPar06))
				{
					apogrLogCode = rec;
					break;
				}
			}

			if (apogrLogCode == null)
				throw new Exception("Δεν βρέθηκε στην νέα χρήση Κωδικός Εγγραφής με Απογραφή 'Ν'");

			// PaPar01 must name an account; an empty value or the literal "^log_pic" counts as
			// none.
			if (apogrLogCode.PaPar01.Length == 0 || apogrLogCode.PaPar01 == "^log_pic") {
				throw new Exception("Ο Κωδικός Εγγραφής " + apogrLogCode.PaCode + " στην νέα χρήση, δεν έχει λογαριασμό");
			}

			//	Βρίσκουμε τον λογαριασμό απογραφής στην επόμενη χρήση
			PrimaryKey pk = new PrimaryKey();
			pk["GLACNT"] = apogrLogCode.PaPar01;
			apogrAcnt = (AccountRec)nextExecEnv.Accounts.LoadRec(pk);
			if (apogrAcnt == null) {
				throw new Exception("Δεν βρέθηκε ο λογαριασμός " + apogrLogCode.PaPar01 + " που αναφέρει ο κωδικός εγγραφής " + apogrLogCode.PaCode + " στην νέα χρήση");
			}
		}


		/// <summary>
		/// Δημιουργεί δύο (2) εγγραφές απογραφής
		/// * μία που θα χρεώνει/πιστώνει
		/// * μία που θα πιστόνει/χρεώνει
		/// </summary>
		private ArrayList createApogrEntriesFor(AccountRec acntRec, GltablRec apogrLogCode, AccountRec apogrAcnt)
		{
			// Example: an opening amount of 100, year credits of 350 and period 25 credits of 50
			// give 500; against a debit total of 300, the balance is 200.
			decimal creditTotal = acntRec.ApogXre + acntRec.CreditGetYear(false) + acntRec.CreditGet(25);
			decimal debitTotal = acntRec.ApogPis + acntRec.DebitGetYear(false) + acntRec.DebitGet(25);
			decimal totalBalance = Math.Abs(creditTotal - debitTotal);

			if (totalBalance == 0) {
				return null;
			}

			// Both lines share the next count after the highest existing one for the opening code
			// in the next year.
			int currMaxNum = info.Runtime_NextYearDatabase.Entries.GetMaxNo("RCOUNT", "RCODE = " + info.Runtime_NextYearDatabase.Driver.FormatString(apogrLogCode.PaCode));

			EntryRec entry = (EntryRec)nextExecEnv.Entries.Create();
			entry.Code = apogrLogCode.PaCode;
			entry.Count = currMaxNum + 1;
			entry.LineNo = 1;
			entry.Description = apogrLogCode.PaDescr;
			entry.Date = info.OpeningEntriesDate;
			entry.Remark = info.OpeningEntriesDescrip;
			entry.WinFlag = true;
			entry.AcntCode = acntRec.Account;
			entry.AcntDescription = acntRec.Description;
			if (creditTotal > debitTotal) {
				entry.Credit = totalBalance;
			} else {
				entry.Debit = totalBalance;
			}

			EntryRec entry2 = (EntryRec)nextExecEnv.Entries.Create();
			entry2.Code = apogrLogCode.PaCode;
			entry2.Count = currMaxNum + 1;
			entry2.LineNo = 2;
			entry2.Description = apogrLogCode.PaDescr;
			entry2.Date = info.OpeningEntriesDate;
			entry2.Remark = info.OpeningEntriesDescrip;
			entry2.WinFlag = false;
			entry2.AcntCode = apogrAcnt.Account;
			entry2.AcntDescription = apogrAcnt.Description;
			if (creditTotal > debitTotal) {
				entry2.Debit = totalBalance;
			} else {
				entry2.Credit = totalBalance;
			}

			return new ArrayList() { entry, entry2 };
		}


		/// <summary>
		/// Αν δεν υπάρχει ο λογαριασμός στην επόμενη χρήση φτιάχνουμε
		/// εγγραφή λογαριασμού με βάση τον ενεργό τώρα λογαριασμό
		/// </summary>
		private void assertAccountExists(AccountRec oldAcntRec)
		{
			// Looks the account up by code; an account that already exists is left untouched.
			if (nextExecEnv.Accounts.LoadRec(oldAcntRec.Account) != null) {
				return;
			}

			AccountRec newAcntRec = (AccountRec)nextExecEnv.Accounts.Create();
			newAcntRec.LoadValues(oldAcntRec);
			// The copy keeps the old account's values, but both sets of adders are reset.
			newAcntRec.ResetCurrentYearAdders(true);
			newAcntRec.ResetPreviousYearAdders();
			newAcntRec.Insert();
		}
	}
}

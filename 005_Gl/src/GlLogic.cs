/*
 * Builds journal entry lines from a list of template lines and posts each line into the debit and
 * credit totals of its account and of every higher account above it. Recomp rebuilds all those
 * totals inside one database transaction. It first resets every account, then reposts every entry.
 * The work runs in a progress callback that reads static fields Recomp sets just before starting
 * it. Other helpers read and write period definitions, lock dates, entry counters, the account
 * picture and several popup forms. SetAccountPicture must run first, because the helpers that
 * split accounts by part length read the static lengths it stores and throw while those lengths
 * are empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

using EvriRio;

namespace Gl {
	/// <summary>
	/// Holds only static members; the private constructor means no instance can be created from
	/// outside.
	/// </summary>
	public class GlLogic {

		private GlLogic() { }

		/* ZoomRecord */
		public static void ZoomRecord(Record associatedRecord, QuarofenEnvironment environment, Form ownerForm) {
			// A null record is ignored without any message.
			if (associatedRecord == null) { return; }

            // The cast assumes the record's table belongs to a GlDatabase; a record from any other
            // database throws an InvalidCastException here.
            GlDatabase glDb = (GlDatabase)associatedRecord.Table.Database;

            StatefulModelForm form = null;

            // The form is chosen by the runtime type of the record's table; a table matching none
            // of these five types leaves form null, and nothing is shown.
            if (associatedRecord.Table is AccountsTable) { form = new AccountForm(glDb); }
            else if (associatedRecord.Table is EntriesTable) { form = new EntriesForm(glDb); }
            else if (associatedRecord.Table is SyggTable) { form = new SyggEntriesForm(glDb); }

            else if (associatedRecord.Table is ArthraTable) { form = new ArthaForm(glDb); }
            else if (associatedRecord.Table is BridgeArthraTable) { form = new BridgeArthaForm(glDb); }

            if (form == null) { return; }

			try {
				// The form is loaded with the record's key before it is shown, so if loading
				// throws, the user sees the message and the dialog is never opened.
				form.PresentationMode(associatedRecord.GetPrimaryKey());
			} catch (Exception ex) {
                Quest.Inform("Παρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n" + ex.Message, ownerForm, null);
				return;
			}

			form.ShowDialog(ownerForm);
		}


        /* GetLastEntryNum */
        public static int GetLastEntryNum(GlDatabase database, string entryCode) {
            // The last number for an entry code is kept as text in PaPar15 of the entry type row
            // keyed by that code; an unknown code throws rather than returning a default.
            GltablRec r = (GltablRec)database.Gltabl.EntryTypes.LoadRec(entryCode);
            if (r == null) { throw new Exception("Ο κωδικός \"" + entryCode + "\" δεν βρέθηκε"); }

            return Cv.ToInteger(r.PaPar15);
        }


        /* SetLastEntryNum */
        public static void SetLastEntryNum(GlDatabase database, string entryCode, int num) {
            GltablRec r = (GltablRec)database.Gltabl.EntryTypes.LoadRec(entryCode);
            if (r == null) { throw new Exception("Ο κωδικός \"" + entryCode + "\" δεν βρέθηκε"); }

            // Only the PA_PAR15 column is written back, so the other parameters of the same row
            // stay untouched.
            r.PaPar15 = Cv.ToString(num);
            r.Update(new string[] { "PA_PAR15" });
        }
        

        /* EntryNumExists */
        public static bool EntryNumExists(GlDatabase database, string entryCode, int num) {
            // The code goes through the driver's FormatString, while the number is appended as
            // plain text; the result is true if at least one entry line has that code and number.
            string filter = "RCODE = " + database.Driver.FormatString(entryCode) + " AND RCOUNT = " + Cv.ToString(num);
            return database.Entries.Count(filter) > 0;
        }


        /* GenerateEntryRecsFromArthro */
        public static ModelList GenerateEntryRecsFromArthro(GlDatabase database, ModelList arthroRecs,
            string account, string description, DateTime date, string parastatiko, decimal amount, int txnsCount, string cashReg, bool forSecondTxn) {
            // Returns an empty list when no template lines are given, so rootRec is read only when
            // a first element exists.
            ModelList ret = new ModelList();

            if (arthroRecs.Count == 0) { return ret; }
            // The first template line supplies the transaction code and description and the MYF
            // values for every generated line, even when it belongs to the other half of the
            // template.
            ArthroRec rootRec = (ArthroRec)arthroRecs[0];

            decimal totalDebit = 0;
            decimal totalCredit = 0;

            // Only lines whose ForSecondTxn flag matches forSecondTxn count. Absolute values are
            // summed, so a negative template amount still adds to the base that shares are divided
            // by.
            foreach (ArthroRec i in arthroRecs) {
                if (QuarofenStr.Yes(i.ForSecondTxn) != forSecondTxn) { continue; }
                totalDebit += Math.Abs(i.AcntDebit);
                totalCredit += Math.Abs(i.AcntCredit);
            }


            // Ensures only the first generated line gets WinFlag set; Recomp later uses WINFLAG
            // '1' rows to find one line per entry.
            bool isFirstLine = true;

            foreach (ArthroRec a in arthroRecs) {
                if (QuarofenStr.Yes(a.ForSecondTxn) != forSecondTxn) { continue; }

                // Picked inside the loop but always from rootRec, so every generated line carries
                // the same code and description.
                string txnCode = forSecondTxn ? rootRec.SecondTxnCode : rootRec.TxnCode;
                string txnDesc = forSecondTxn ? rootRec.SecondTxnDesc : rootRec.TxnDesc;

                EntryRec e = (EntryRec)database.Entries.Create();

                // The code must belong to exactly one journal. Zero or several matches throw, and
                // any lines already built are discarded with the exception.
                string[] journals = GetJournalsForEntryCode(database, txnCode);
                if (journals.Length == 0 || journals.Length > 1) {
                    throw new Exception("Ο κωδικός κίνησης \"" + txnCode + "\" πρέπει να ανήκει σε ένα και μόνο ημερολόγιο");
                }

                e.Code = txnCode;
                e.Description = txnDesc;
                // Count and PermNum start at 0 here; nothing in this method assigns the real entry
                // numbers.
                e.Count = 0;

                e.PermJournal = journals[0];
                e.PermNum = 0;
                e.Date = date;
                e.Parastatiko = parastatiko;
                e.Remark = description;
                e.WinFlag = isFirstLine;
                isFirstLine = false;

                // An account code of "@" in the template is a placeholder replaced by the account
                // argument.
                string entryAccount = (a.AcntCode == "@") ? account : a.AcntCode;
                AccountRec db_account = database.Accounts.LoadRec(entryAccount);

                // If the account is not found, the line is still added, but AcntCode and
                // AcntDescription keep whatever Create gave them.
                if (db_account != null) {
                    e.AcntCode = db_account.Account;
                    e.AcntDescription = db_account.Description;
                }

                // Credit takes precedence over debit. Example: amount 100 with credit template
                // values 30 and 10 gives totalCredit 40, so the lines get 75.00 and 25.00. Each
                // share is rounded on its own, so three equal shares of 100 come to 33.33 each.
                // When a line has neither value, both fields keep their created values.
                if (a.AcntCredit != 0 && totalCredit != 0) {
                    e.Credit = QuarofenMath.Round(amount * (a.AcntCredit / totalCredit), 2);
                    e.Debit = 0;
                } else if (a.AcntDebit != 0 && totalDebit != 0) {
                    e.Credit = 0;
                    e.Debit = QuarofenMath.Round(amount * (a.AcntDebit / totalDebit), 2);
                }

                ret.Add(e);
            }


            /* Update MyF fields */
            if (arthroRecs.Count > 0 && ret.Count > 0 && !forSecondTxn) {
                EntryRec firstEntryLine = (EntryRec)ret[0];

                firstEntryLine.MyfXondrPvl = rootRec.MyfXondrPvl;
                firstEntryLine.MyfLianPvl = rootRec.MyfLianPvl;
                firstEntryLine.MyfXondrAgr = rootRec.MyfXondrAgr;
                firstEntryLine.MyfOtherExp = rootRec.MyfOtherExp;
                firstEntryLine.MyfIsReverse = rootRec.MyfIsReverse;
                firstEntryLine.MyfCashRegister = cashReg;
                firstEntryLine.MyfTxnsCount = txnsCount;

                // Example: root clean 80 and VAT 20 with amount 50 give a clean amount of round(50
                // × 0.8) = 40 and VAT 10. VAT is taken as the remainder, so the two always add up
                // to amount. If both root values are zero, both fields are left as created.
                decimal unzippedAmount = rootRec.MyfCleanAmount + rootRec.MyfVatAmount;
                if (unzippedAmount != 0) {
                    firstEntryLine.MyfCleanAmount = QuarofenMath.Round(amount * (rootRec.MyfCleanAmount / unzippedAmount), 2);
                    firstEntryLine.MyfVatAmount = amount - firstEntryLine.MyfCleanAmount;
                }

                // Customer data
                AccountRec personAccount = null;
                // The loop stops at the first generated line whose account the strategy for this
                // database year classes as a person.
                AccountTypeStrategy strategy = new AccountTypeStrategy(database.Year);

                foreach (EntryRec i in ret) {
                    personAccount = database.Accounts.LoadRec(i.AcntCode);
                    if (personAccount != null && strategy.IsPerson(personAccount.LType)) { break; }
                }

                if (personAccount != null) {
                    firstEntryLine.MyfAfm = personAccount.Afm;
                    firstEntryLine.MyfCompany = personAccount.Description;
                    firstEntryLine.MyfKepyo = personAccount.Kepyo;
                }
            }


            return ret;
        }
        

        /* PostEntryLine */
        public static void PostEntryLine(EntryRec entryRec, GltablRec glCodeRec,
            GlPeriodCollection periods, bool forwards, List<string> warnings) {

            // PaPar06 wins over PaPar07. When PaPar06 is set, the line is posted to period 0,
            // which is handled separately from the numbered periods. When only PaPar07 is set, the
            // line goes to period 25.
            bool postOnYiriki = QuarofenStr.Yes(glCodeRec.PaPar06);
            bool postOnIsol = QuarofenStr.Yes(glCodeRec.PaPar07);

            int periodNumber_one_based;
            // Otherwise the period number is the position of the dated period in the collection
            // plus one, so the collection must be in the order LoadPeriods returned. A date in the
            // third period gives 3. A date outside every period throws.
            if (postOnYiriki) { periodNumber_one_based = 0; }
            else if (postOnIsol) { periodNumber_one_based = 25; }
            else {
                GlPeriod period = periods.FindByDate(entryRec.Date);
                if (period == null) { throw new Exception("Δεν βρέθηκε περίοδος για την ημ/νία '" + Cv.ToString(entryRec.Date) + "'"); }
                int i = periods.IndexOf(period);
                periodNumber_one_based = i + 1;
            }


            GlDatabase branch = (GlDatabase)entryRec.Table.Database;

            // The code-count label appears only in debalance warnings.
            string entryCaption = entryRec.Code + "-" + entryRec.Count;

            // The account is normalised first, then posted once per level. With picture lengths
            // 2.2.3, "30.0.1" becomes "30.00.001", then "30.00", then "30". GetHigherAccount
            // returns empty after the top level, which ends the loop. An account with no digits
            // yields an empty string and posts nothing.
            for (string accnt = FormatAccount(ParseAccount(entryRec.AcntCode));
                accnt != null && accnt.Length > 0; accnt = GetHigherAccount(accnt)) {

                postToSingleAccount(branch, entryCaption, accnt, entryRec.Debit, entryRec.Credit, periodNumber_one_based, forwards, warnings);
            }
        }

        /* postToSingleAccount */
        private static void postToSingleAccount(GlDatabase database, string entryCaption, string accountCode,
            decimal debit, decimal credit,
            int periodNum_one_based, bool forwards, List<string> warnings) {

            /* Load the account */
            AccountRec accountRec = database.Accounts.LoadRec(accountCode);
            // A missing account, including a missing higher account, throws after the lower levels
            // have already been updated; Recomp's catch block reverses those with forwards set to
            // false.
            if (accountRec == null) {
                throw new Exception("Ο λογαριασμός \"" + accountCode + "\" δεν βρέθηκε");
            }

            // Reversal uses the same additions multiplied by -1, so posting a line with forwards
            // false after posting it with true restores the previous totals.
            int factor = forwards ? 1 : -1;
            string[] updatedFields = new string[0];

            // For period 0, credit goes to ApogXre and debit to ApogPis.
            if (periodNum_one_based == 0) {
                /* Yiriki */
                accountRec.ApogXre += (credit * factor);
                accountRec.ApogPis += (debit * factor);
                updatedFields = new string[] { "APOGXRE", "APOGPIS" };
            } else if (periodNum_one_based >= 1 && periodNum_one_based <= 26) {
                accountRec.CreditSet(periodNum_one_based, accountRec.CreditGet(periodNum_one_based) + (credit * factor));
                accountRec.DebitSet(periodNum_one_based, accountRec.DebitGet(periodNum_one_based) + (debit * factor));
                updatedFields = new string[] { "CREDIT" + periodNum_one_based.ToString(), "DEBIT" + periodNum_one_based.ToString() };
            }

            /* Check debalance */
            decimal accountYearCredit = accountRec.CreditGetYear(true);
            // The year balance is credit minus debit. It is checked against CrMin and CrMax after
            // the change and only produces warnings; posting continues either way.
            decimal accountYearDebit = accountRec.DebitGetYear(true);
            decimal debalance = accountYearCredit - accountYearDebit;

            if (debalance < accountRec.CrMin) { warnings.Add("Εγγραφή " + entryCaption + ", το υπόλοιπο του λογαριασμού " + accountCode + " είναι μικρότερο από το ελάχιστο επιτρεπόμενο"); }
            if (debalance > accountRec.CrMax) { warnings.Add("Εγγραφή " + entryCaption + ", το υπόλοιπο του λογαριασμού " + accountCode + " είναι μεγαλύτερο από το μέγιστο επιτρεπόμενο"); }

            /* Update account */
            if (updatedFields.Length > 0) { accountRec.Update(updatedFields); }
        }


        /* TryToFindSyggPersonAccountInEntry */
        public static bool TryToFindSyggPersonAccountInEntry(ArrayList entryRecords, AccountsTable glacnt, ref string acnt, ref string description) {

            // Sums the Sygg counters and values over all lines to decide whether the entry carries
            // any Sygg data at all.
            int customerCount = 0, clientCount = 0;
            decimal customerValue = 0, clientValue = 0;

            foreach (EntryRec e in entryRecords) {
                customerCount += e.SyggTimCount;
                clientCount += e.SyggPisCount;
                customerValue += e.SyggTimValue;
                clientValue += e.SyggPisValue;
            }

            // With no Sygg data, success is reported with an empty account and description.
            if (customerCount == 0 && clientCount == 0 && customerValue == 0 && clientValue == 0) {
                acnt = string.Empty;
                description = string.Empty;
                return true;
            }

            // LType values "1" to "4" are counted separately. singleAccount and singleDesc hold
            // the last account of LType "1" or "3" seen.
            int customerAccounts = 0, clientAccounts = 0;
            int retailCustomerAccounts = 0, retailClientAccounts = 0;

            string singleAccount = string.Empty, singleDesc = string.Empty;

            foreach (EntryRec e in entryRecords) {

                // Lines whose account is not found add to no counter.
                AccountRec a = glacnt.LoadRec(e.AcntCode);

                if (a != null) {
                    if (a.LType == "1") { customerAccounts++; singleAccount = a.Account; singleDesc = a.Description; }
                    else if (a.LType == "2") { clientAccounts++; }

                    if (a.LType == "3") { retailCustomerAccounts++; singleAccount = a.Account; singleDesc = a.Description; }
                    else if (a.LType == "4") { retailClientAccounts++; }
                }
            }

            // Success needs exactly one "1" and one "2" account, or exactly one "3" and one "4"
            // account; any other mix returns false and leaves acnt and description unchanged.
            if (customerAccounts == 1 && clientAccounts == 1) {
                acnt = singleAccount;
                description = singleDesc;
                return true;

            } else if (retailCustomerAccounts == 1 && retailClientAccounts == 1) {
                acnt = singleAccount;
                description = singleDesc;
                return true;
            }

            return false;
        }


        /* TryGuess2014MyfData */
        public static void TryGuess2014MyfData(IList<EntryRec> entryLines, EntryRec mainEntryRec) {
            // With no lines, every MYF field is cleared, and the amounts and transaction count are
            // set to 0.
            if (entryLines.Count == 0) {
                mainEntryRec["MYF_PVL_AGR"] = string.Empty;
                mainEntryRec["MYF_IS_LIANIKI"] = string.Empty;
                mainEntryRec["MYF_IS_REVERSE"] = string.Empty;

                mainEntryRec["MYF_AFM"] = string.Empty;
                mainEntryRec["MYF_COMPANY"] = string.Empty;
                mainEntryRec["MYF_KEPYO"] = string.Empty;
                mainEntryRec["MYF_CASHREG"] = string.Empty;

                mainEntryRec["MYF_CLEAN_AMOUNT"] = 0;
                mainEntryRec["MYF_VAT_AMOUNT"] = 0;
                mainEntryRec["MYF_TXNS_COUNT"] = 0;
                return;
            }

            // The strategy is built for the database year, so the same account type can be classed
            // differently in different years.
            GlDatabase db = (GlDatabase)mainEntryRec.Table.Database;
            AccountTypeStrategy strategy = new AccountTypeStrategy(db.Year);

            int customerCount = 0, clientCount = 0;
            int salesCount = 0, costCount = 0;
            int retailSalesCount = 0, retailCustomerCount = 0;
            int retailCostCount = 0, retailClientCount = 0;

            string afm = string.Empty, description = string.Empty, kepyo = string.Empty, cashReg = string.Empty;
            bool reverse = false;
            decimal cleanAmount = 0, vatAmount = 0;

            // Raw columns RLOGCODE, RDEBIT and RCREDIT are read through the indexer rather than
            // typed properties.
            foreach (EntryRec i in entryLines) {

                string glCode = Cv.ToString(i["RLOGCODE"]);
                decimal debit = Cv.ToDecimal(i["RDEBIT"]);
                decimal credit = Cv.ToDecimal(i["RCREDIT"]);

                AccountRec ac = db.Accounts.LoadRec(glCode);
                // Lines with unknown accounts are skipped and affect no counter.
                if (ac == null) { continue; }

                // Person lines are split into customer or client and retail or not. For a
                // customer, reverse is set when debit exceeds credit; for a client, when credit
                // exceeds debit. Each later person line overwrites reverse and the AFM, name,
                // KEPYO and cash register values.
                if (strategy.IsPerson(ac.LType)) {
                    if (strategy.IsCustomer(ac.LType)) {
                        if (strategy.IsRetail(ac.LType)) { retailCustomerCount++; }
                        else { customerCount++; }
                        reverse = (credit - debit) < 0;
                    } else {
                        if (strategy.IsRetail(ac.LType)) { retailClientCount++; }
                        else { clientCount++; }
                        reverse = (debit - credit) < 0;
                    }

                    afm = ac.Afm;
                    description = ac.Description;
                    kepyo = ac.Kepyo;
                    cashReg = ac.CashRegisterId;
                }

                // A clean-amount line is counted as sales or cost, retail or not. Its amount is
                // credit plus debit, and a later such line overwrites the earlier one; VAT lines
                // work the same way.
                if (strategy.IsCleanAmount(ac.LType)) {
                    if (strategy.IsSales(ac.LType)) {
                        if (strategy.IsRetail(ac.LType)) { retailSalesCount++; }
                        else { salesCount++; }
                    } else {
                        if (strategy.IsRetail(ac.LType)) { retailCostCount++; }
                        else { costCount++; }
                    }

                    cleanAmount = credit + debit;
                }

                if (strategy.IsVatAmount(ac.LType)) { vatAmount = credit + debit; }
            }


            // Deduct YoyKatigoria
            string xon_pvl = "O", lian_pvl = "O", xon_agr = "O", oth_exp = "O";
            // The checks run in this order and the first pair with exactly one of each wins. When
            // no pair matches, all four flags stay "O" and MYF_TXNS_COUNT is 0; otherwise it is 1.
            int word1_YesOneFoundOtherwiseZero = 1;

            if (customerCount == 1 && salesCount == 1) { xon_pvl = "N"; }
            else if (retailCustomerCount == 1 && retailSalesCount == 1) { lian_pvl = "N"; }
            else if (costCount == 1 && clientCount == 1) { xon_agr = "N"; }
            else if (retailCostCount == 1 && retailClientCount == 1) { oth_exp = "N"; }
            else { word1_YesOneFoundOtherwiseZero = 0; }



            mainEntryRec["MYF_XONDR_PVL"] = xon_pvl;
            mainEntryRec["MYF_LIAN_PVL"] = lian_pvl;
            mainEntryRec["MYF_XONDR_AGR"] = xon_agr;
            mainEntryRec["MYF_OTHER_EXP"] = oth_exp;
            // Flags use "N" when set and "O" when not, the same values as the category flags
            // above.
            mainEntryRec["MYF_IS_REVERSE"] = reverse ? "N" : "O";

            mainEntryRec["MYF_AFM"] = afm;
            mainEntryRec["MYF_COMPANY"] = description;
            mainEntryRec["MYF_KEPYO"] = kepyo;
            mainEntryRec["MYF_CASHREG"] = cashReg;

            mainEntryRec["MYF_CLEAN_AMOUNT"] = cleanAmount;
            mainEntryRec["MYF_VAT_AMOUNT"] = vatAmount;
            mainEntryRec["MYF_TXNS_COUNT"] = word1_YesOneFoundOtherwiseZero;
        }


        /* GetJournalsForEntryCode */
        public static string[] GetJournalsForEntryCode(GlDatabase database, string entryCode) {
            // Journal rows are the Gltabl rows with PIN_CODE 'HML'. A journal matches when any of
            // its parameters 1 to 15, cut to its first two characters, equals entryCode. A
            // parameter "AB123" matches code "AB". Because compared values are at most two
            // characters long, a longer entryCode never matches.
            ModelList grecs = database.Gltabl.LoadMany("PIN_CODE = 'HML'");

            List<string> ret = new List<string>();
            foreach (GltablRec g in grecs) {

                bool found = false;
                for (int i = 1; i <= 15; i++) {
                    string g_epar = g.PaParGet(i);
                    if (g_epar.Length > 2) { g_epar = g_epar.Substring(0, 2); }
                    if (g_epar == entryCode) {
                        found = true;
                        break;
                    }
                }

                if (found) { ret.Add(g.PaCode); }
            }

            // The result keeps the order in which LoadMany returned the journal rows.
            string[] res = new string[ret.Count];
            ret.CopyTo(res);
            return res;
        }


        /* Recomp state */
        private static bool recompIsSecondYearOfOver12MonthsYear;
        /// <summary>
        /// These fields pass state between Recomp and recomp_BgWork, since the callback receives
        /// only the database through e.Argument. They are overwritten on the next run, not cleared.
        /// </summary>
        private static string recompResults = null;
        private static List<string> recompWarnings = null;

        /* Recomp */
        public static void Recomp(GlDatabase database, Form ownerForm, bool isSecondYearOfOver12MonthsYear, out string message) {
            message = string.Empty;
            // Warnings start as a new list each run. Posting adds to it, and Recomp appends its
            // contents to the final message.
            recompWarnings = new List<string>();
            // The transaction is opened before any account is reset, so a failure that escapes the
            // callback rolls back the resets as well as the postings.
            database.Driver.BeginTransaction();

            try {
                recompIsSecondYearOfOver12MonthsYear = isSecondYearOfOver12MonthsYear;
                // The flag is stored first because recompResetAccounts reads it from the static
                // field inside the callback.
                Quest.Progress("Recomp, παρακαλώ περιμένετε", recomp_BgWork, database, ownerForm);
                // Errors in single entries are caught inside recompPostAllTxns and only listed, so
                // they do not prevent this commit.
                database.Driver.CommitTransaction();

                // The message is the per-entry error list followed by any debalance warnings, each
                // on its own line.
                message = recompResults;
                if (recompWarnings != null && recompWarnings.Count > 0) {
                    message += "\r\n" + string.Join("\r\n", recompWarnings.ToArray());
                }
            } catch (Exception ex) {
                // Any exception that reaches here undoes every reset and posting, and only the
                // error text is returned.
                database.Driver.RollbackTransaction();
                message = "Σφάλμα κατά την διαδικασία:\r\n" + ex.Message;
            }
        }

        /* recomp_BgWork */
        private static void recomp_BgWork(object sender, DoWorkEventArgs e) {
            BackgroundWorker worker = (BackgroundWorker)sender;
            GlDatabase database = (GlDatabase)e.Argument;
            // Cleared here so each run lists only its own entry errors.
            recompResults = string.Empty;

            // Progress counts one step per account plus one per root entry line. Example: 50
            // accounts and 150 entries give a total of 200, so at count 100 the reported value is
            // 50.
            int total = 0;
            total += database.Accounts.Count(null);
            total += database.Entries.Count("WINFLAG = '1'");

            int count = 0;
            // Resetting must come before posting; posting on top of existing totals would add each
            // entry a second time.
            recompResetAccounts(worker, database, ref count, total);
            recompPostAllTxns(worker, database, ref count, total);
        }

        /* recompResetAccounts */
        private static void recompResetAccounts(BackgroundWorker worker, GlDatabase database, ref int count, int total) {

            // Each account is loaded by identity, its current-year totals are reset with the
            // inverted flag, and the whole record is written back.
            foreach (PrimaryKey identity in database.Accounts.LoadIdentities(string.Empty, "GLACNT")) {

                worker.ReportProgress((count++ * 100) / total, "Λογαριασμοί: " + Cv.ToString(identity["GLACNT"]));
                AccountRec accountRec = (AccountRec)database.Accounts.LoadRec(identity);

                if (accountRec != null) {
                    accountRec.ResetCurrentYearAdders(!recompIsSecondYearOfOver12MonthsYear);
                    accountRec.Update();
                }
            }
        }

        /* recompPostAllTxns */
        private static void recompPostAllTxns(BackgroundWorker worker, GlDatabase database, ref int count, int total) {

            // Entry code rows (PIN_CODE 'LOG') are loaded once and hashed by PaCode, so each entry
            // needs no further lookup.
            ModelList glCodes = database.Gltabl.LoadMany("PIN_CODE = 'LOG'");

            Hashtable ht_glCodes = new Hashtable();
            foreach (GltablRec g in glCodes) { ht_glCodes[g.PaCode] = g; }

            // Periods are loaded once and shared by every line posted in this run.
            GlPeriodCollection periods = LoadPeriods(database);

            // Only WINFLAG '1' rows are iterated, one per entry; each one is then used to load all
            // lines with the same RCODE and RCOUNT.
            foreach (PrimaryKey identity in database.Entries.LoadIdentities("WINFLAG = '1'", null)) {

                string caption = "Εγγραφές: " + Cv.ToString(identity["RCODE"]) + "-" + Cv.ToString(identity["RCOUNT"]);
                worker.ReportProgress((count++ * 100) / total, caption);

                // Column names are quoted with backticks; the code goes through FormatString and
                // the count is written as an integer.
                string filter = "`" + "RCODE" + "` = " + database.Driver.FormatString(Cv.ToString(identity["RCODE"])) + " AND "
                    + "`" + "RCOUNT" + "` = " + Cv.ToInteger(identity["RCOUNT"]);
                ModelList entryRecords = database.Entries.LoadMany(filter);

                // An entry whose lines cannot be found is skipped without a message.
                if (entryRecords.Count == 0) { continue; }

                // Counts the lines fully posted before a failure, so the catch block reverses
                // exactly those lines.
                int posted = 0;
                try {
                    EntryRec entryRootRec = (EntryRec)entryRecords[0];
                    // Every line of the entry is posted with the code row of its first line; a
                    // code missing from the hash throws and is handled as an entry error.
                    GltablRec txnCodeRec = (GltablRec)ht_glCodes[entryRootRec.Code];
                    if (txnCodeRec == null) { throw new Exception("Ο κωδικός εγγραφής \"" + (entryRootRec).Code + "\" δεν βρέθηκε"); }

                    foreach (EntryRec entryLineRec in entryRecords) { PostEntryLine(entryLineRec, txnCodeRec, periods, true, recompWarnings); posted++; }
                } catch (Exception ex) {
                    // The lines posted before the failing one are taken back, so the entry is posted whole or not at all.
                    for (int i = 0; i < posted; i++) { PostEntryLine((EntryRec)entryRecords[i], (GltablRec)ht_glCodes[((EntryRec)entryRecords[0]).Code], periods, false, new List<string>()); }
                    // Reversal warnings go to a throwaway list, so undoing lines adds no
                    // duplicates to recompWarnings. The error is recorded and the loop goes on to
                    // the next entry.
                    recompResults += "\r\n" + caption + ": " + ex.Message;
                }
            }
        }



        /* GuessSyggData */
        public static SyggRec GuessSyggData(GlDatabase database, IList<EntryRec> entryLines,
            DateTime invDate, string reference) {

            // lc counts lines with LType "1" and ln counts lines with LType "3"; acnt and
            // description keep the last such account.
            int lc = 0, ln = 0;
            string acnt = string.Empty, description = string.Empty;
            decimal lcVal = 0, lnVal = 0, lcCr = 0, lcDb = 0;

            for (int i = 0; i < entryLines.Count; i++) {
                EntryRec entryLineRec = entryLines[i];
                AccountRec acRec = database.Accounts.LoadRec(entryLineRec.AcntCode);
                // Unlike TryGuess2014MyfData, an unknown account here stops the whole guess with
                // an exception.
                if (acRec == null) { throw new Exception("Ο λογαριασμός \"" + entryLineRec.AcntCode + "\" δεν βρέθηκε"); }

                if (acRec.LType == "1") {
                    acnt = acRec.Account;
                    description = acRec.Description;
                    lc++;
                } else if (acRec.LType == "2") {
                    // LType "2" lines add to lcCr and lcDb; LType "4" lines add to lcVal and
                    // lnVal.
                    lcCr += entryLineRec.Credit;
                    lcDb += entryLineRec.Debit;
                } else if (acRec.LType == "3") {
                    acnt = acRec.Account;
                    description = acRec.Description;
                    ln++;
                } else if (acRec.LType == "4") {
                    lcVal += entryLineRec.Credit;
                    lnVal += entryLineRec.Debit;
                }
            }

            // A record is built only when exactly one account of one kind is present and none of
            // the other; every other mix returns null.
            if ((lc == 1) && (ln == 0)) {
                // The record is only created here, not inserted; saving it is left to the caller.
                SyggRec ss = (SyggRec)database.Syggentrotikes.Create();
                ss.AccountCode = acnt;
                ss.AccountDescription = description;
                // The credit total is used unless it is zero, in which case the debit total is
                // used.
                ss.Amount = lcCr != 0 ? lcCr : lcDb;
                ss.InvDate = invDate;
                ss.InvNo = reference;
                return ss;
            } else if ((ln == 1) && (lc == 0)) {
                SyggRec ss = (SyggRec)database.Syggentrotikes.Create();
                ss.AccountCode = acnt;
                ss.AccountDescription = description;
                ss.Amount = lcVal != 0 ? lcVal : lnVal;
                ss.InvDate = invDate;
                ss.InvNo = reference;
                return ss;
            }

            return null;
        }


        /* PopupSyggData */
        private static SyggRec syggPopupRec = null;

        /// <summary>
        /// Builds an eight-row popup with editable fields bound by name to the given record. The
        /// code, account and description fields pass through the handlers below, which reach the
        /// record through the static syggPopupRec.
        /// </summary>
        public static bool PopupSyggData(SyggRec syggRec, Form ownerForm) {
            QuarofenForm form = new QuarofenForm();
            form.Text = "Στοιχεία Συγκεντρωτικών";
            form.SetSize(8, 50);

            form.Say(1, 1, "Στοιχεία Συγκεντρωτικών");
            form.Line(2, 1, 50);

            form.Say(3, 1, "Παρ/κό");
            form.Say(4, 1, "Αριθμός");
            form.Say(5, 1, "Λογ/σμός");
            form.Say(6, 1, "Περιγραφή");
            form.Say(7, 1, "Ημ/νία");
            form.Say(8, 1, "Ποσό");

            // INVCODE-DESC is display only; the invoice code handler fills it after a successful
            // lookup.
            form.Get(3, 10, 2, "INVCODE", syggPopup_invCodeHandler);
            form.Show(3, 13, 30, "INVCODE-DESC");

            form.Get(4, 10, 12, "INVNO");
            form.Get(5, 10, 15, "ACNTCODE", syggPopup_acntCodeHandler);
            form.Get(6, 10, 30, "ACNTDESC", syggPopup_acntDescHandler);
            form.Get(7, 10, 10, "INVDATE");
            // The last argument sets the number of decimals for the amount field.
            form.Get(8, 10, 15, "VALUE", 2);

            // syggPopupRec must be set before ShowDialog because the field handlers read it;
            // INVCODE-DESC is cleared so a previous run's description does not show.
            syggPopupRec = syggRec;
            syggPopupRec["INVCODE-DESC"] = string.Empty;
            form.Bind(syggPopupRec);
            // Returns true only when the dialog closes with OK; the record's fields may already
            // have been changed by the handlers either way.
            return form.ShowDialog(ownerForm) == DialogResult.OK;

        }


        /* syggPopup_invCodeHandler */
        private static bool syggPopup_invCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            GlDatabase database = (GlDatabase)syggPopupRec.Table.Database;
            // Returns false when the lookup yields nothing, leaving the record and the typed text
            // unchanged.
            GltablRec gr = (GltablRec)database.Gltabl.SyggInvoiceTypes.UserLookup(text, string.Empty, ownerForm);
            if (gr == null) { return false; }

            // Both the code and its description are written to the record, and the typed text is
            // replaced by the chosen code.
            syggPopupRec["INVCODE"] = gr.PaCode;
            syggPopupRec["INVCODE-DESC"] = gr.PaDescr;
            text = gr.PaCode;
            return true;
        }


        /* syggPopup_acntCodeHandler */
        private static bool syggPopup_acntCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            Table accounts = ((GlDatabase)syggPopupRec.Table.Database).Accounts;
            // An empty account field is accepted as is, without a search.
            if (text.Length == 0) { return true; }

            // Typed text is rebuilt to the account picture before searching; this throws if
            // SetAccountPicture has not been called.
            text = ReformatAccount(text);

            // glstat is matched against both Latin and Greek N in upper and lower case; only LType
            // "1" or "3" accounts are offered.
            string filter = "(glstat = 'N' OR glstat = 'n' OR glstat = 'Ν' OR glstat = 'ν') AND (ltype = '1' OR ltype = '3')";
            PrimaryKey pk = SearchStrategy.SearchingFor(accounts, "GLACNT", text, filter, true, ownerForm);
            if (pk == null) { return false; }

            // The record takes both the account code and the description from the chosen account.
            AccountRec acRec = (AccountRec)accounts.LoadRec(pk);
            syggPopupRec.AccountCode = acRec.Account;
            syggPopupRec.AccountDescription = acRec.Description;
            text = acRec.Account;
            return true;
        }


        /* syggPopup_acntDescHandler */
        private static bool syggPopup_acntDescHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            Table accounts = ((GlDatabase)syggPopupRec.Table.Database).Accounts;
            // If an account code was already chosen, the description field is accepted without a
            // search.
            if (syggPopupRec.AccountCode.Length > 0) { return true; }

            string filter = "(glstat = 'N' OR glstat = 'n' OR glstat = 'Ν' OR glstat = 'ν') AND (ltype = '1' OR ltype = '3')";
            PrimaryKey pk = SearchStrategy.SearchingFor(accounts, "GLDESC", text, filter, ownerForm);
            if (pk == null) { return false; }

            AccountRec acRec = (AccountRec)accounts.LoadRec(pk);
            syggPopupRec.AccountCode = acRec.Account;
            syggPopupRec.AccountDescription = acRec.Description;
            text = acRec.Description;
            return true;
        }



        /* CheckTxnEntryAllowed */
        public static bool CheckTxnEntryAllowed(GlDatabase database, DateTime entryDate, bool isIsologismos, ref string message) {
            message = string.Empty;
            // The period checks need exactly 13 periods. Index 11 is the twelfth period and index
            // 12 the thirteenth.
            GlPeriodCollection periods = LoadPeriods(database);

            if (periods.Count != 13) {
                message = "Δεν έχουν δηλωθεί σωστά οι Λογιστικές περίοδοι στις Παραμέτρους Xρήσης.";
                return false;
            }

            if (isIsologismos) {
                // For a balance-sheet entry, a locked thirteenth period refuses the entry
                // outright.
                if (periods[12].Locked) {
                    message = "Εχουν τυπωθεί θεωρημένα για την περίοδο Ισολογισμού.\r\nΔεν επιτρέπονται εγγραφές.";
                    return false;
                }

                // Balance-sheet entries must be dated exactly on the end date of the twelfth
                // period.
                DateTime lastYearDate = periods[11].End;
                if (entryDate != lastYearDate) {
                    message = "Εγγραφές ισολογισμού επιτρέπονται μόνο για την " + Cv.ToString(lastYearDate);
                    return false;
                }

            } else {
                /* Check date is after 15th of month */
                bool onlyUpTo15 = (entryDate.Year <= 2012);
                // Dates in 2012 or earlier use the stricter rule in checkNextMonthPassed.
                if (!checkNextMonthPassed(entryDate, onlyUpTo15, ref message)) { return false; }

                /* Check sanity of date (within year and not locked accounting period) */
                GlPeriod period = periods.FindByDate(entryDate);
                // The date must fall inside some period, and that period must not be locked.
                if (period == null) { message = "Ημερομηνία εκτός χρήσης,\r\nδεν βρέθηκε περίοδος που να την περιέχει"; return false; }

                if (period.Locked) {
                    message = "Εχουν τυπωθεί θεωρημένα για την περίοδο \"" + period.Caption + "\"\r\nΔεν επιτρέπονται εγγραφές για την περίοδο αυτή.";
                    return false;
                }

                /* Check sanity against theorimeni date */
                DateTime theorimeniDate = GetTheorimeniDate(database);
                // DateTime.MinValue means no lock date is stored. Otherwise an entry dated on or
                // before the lock date is refused.
                if (theorimeniDate != DateTime.MinValue && entryDate <= theorimeniDate) {
                    message = "Εχει τυπωθεί θεωρημένη εκτύπωση κινήσεων έως και την " + Cv.ToString(theorimeniDate) + "\r\nΔεν επιτρέπονται εγγραφές μέχρι τότε.";
                    return false;
                }
            }

            message = string.Empty;
            return true;
        }

        /* checkNextMonthPassed */
        private static bool checkNextMonthPassed(DateTime entryDate, bool onlyUpTo15, ref string message) {
            // Example: on 20 May, the minimum is 1 April; with onlyUpTo15, it is 1 May. On 10 May,
            // both give 1 April.
            DateTime monthStart = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            DateTime pastMonthStart = monthStart.AddMonths(-1);

            DateTime minimumDate;
            if (!onlyUpTo15) {
                minimumDate = pastMonthStart;
            } else {
                minimumDate = DateTime.Today.Day <= 15 ? pastMonthStart : monthStart;
            }

            if (entryDate < minimumDate) {
                message = "Επιτρέπονται εγγραφές με ημερομηνία " + Cv.ToString(minimumDate) + " και μετά";
                return false;
            }

            return true;
        }

        /* GetTheorimeniDate */
        public static DateTime GetTheorimeniDate(GlDatabase database) {
            // The lock date is stored under code "TH" in the lock date group.
            return getLockDate(database, "TH");
        }

        /* SetTheorimeniDate */
        public static void SetTheorimeniDate(GlDatabase database, DateTime value) {
            setLockDate(database, "TH", "Τελευταία ημ/νία θεωρημένης εκτύπωσης", value);
        }

        /* GetOristikopoihshDate */
        public static DateTime GetOristikopoihshDate(GlDatabase database) {
            // The lock date is stored under code "OR" in the same group.
            return getLockDate(database, "OR");
        }

        /* SetOristikopoihshDate */
        public static void SetOristikopoihshDate(GlDatabase database, DateTime value) {
            setLockDate(database, "OR", "Ημ/νία τελευταίας Λογιστικοποίησης", value);
        }

        /* setLockDate */
        private static void setLockDate(GlDatabase database, string code, string description, DateTime value) {
            GltablTable gltabl = database.Gltabl;
            GltablRec rec = (GltablRec)gltabl.LockDate.LoadRec(code);

            // Creates the row with its description on first use. Later calls only rewrite PaPar01,
            // so the description set at creation stays.
            if (rec == null) {
                rec = (GltablRec)gltabl.Create();
                rec.PinCode = gltabl.LockDate.Code;
                rec.PaCode = code;
                rec.PaDescr = description;
                rec.PaPar01 = Cv.ToString(value);
                rec.Insert();
            } else {
                rec.PaPar01 = Cv.ToString(value);
                rec.Update();
            }
        }

        /* getLockDate */
        private static DateTime getLockDate(GlDatabase database, string code) {
            GltablRec rec = (GltablRec)database.Gltabl.LockDate.LoadRec(code);
            // DateTime.MinValue stands for no stored date; CheckTxnEntryAllowed relies on this.
            if (rec == null) { return DateTime.MinValue; }
            return Cv.ToDateTime(rec.PaPar01);
        }

        /* GetEarliestAllowedTxnDate */
        public static DateTime GetEarliestAllowedTxnDate() {
            /*
             * If the current day is up to the 15th, returns the 1st of the previous month
             * else returns the 1st of the current month
             */

            int offsetInDays, offsetInMonths;
            // Example: on 10 March, offsetInDays is 9 and offsetInMonths is 1, giving 1 March and
            // then 1 February; on 20 March, the result is 1 March.
            DateTime d = DateTime.Today;

            bool beforeThe15th = (d.Day <= 15);

            d = DateTime.Today;
            offsetInDays = d.Day - 1;

            offsetInMonths = beforeThe15th ? 1 : 0;
            d = DateTime.Today;

            d = d.AddDays(offsetInDays * -1);
            return d.AddMonths(offsetInMonths * -1);
        }


        /* LoadPeriods */
        public static GlPeriodCollection LoadPeriods(GlDatabase database) {
            // The collection keeps the order of LoadRecords, and PostEntryLine takes that position
            // plus one as the period number.
            ModelList grecs = database.Gltabl.Periods.LoadRecords();

            GlPeriodCollection ret = new GlPeriodCollection();

            foreach (GltablRec g in grecs) {
                GlPeriod p = new GlPeriod();
                p.PaCode = g.PaCode;
                p.Caption = g.PaDescr;
                p.Start = Cv.ToDateTime(g.PaPar01);
                p.End = Cv.ToDateTime(g.PaPar02);
                // A period counts as locked when PaPar03 holds any text; SavePeriods and
                // LockPeriod write "LOCKED".
                p.Locked = g.PaPar03.Length > 0;
                ret.Add(p);
            }

            return ret;
        }

        /* SavePeriods */
        public static void SavePeriods(GlDatabase database, GlPeriodCollection periods) {
            // Each period becomes a fresh record. It is updated when a row with the same PaCode
            // exists and inserted otherwise.
            foreach (GlPeriod p in periods) {
                GltablRec g = (GltablRec)database.Gltabl.Create();

                g.PinCode = database.Gltabl.Periods.Code;
                g.PaCode = p.PaCode;
                g.PaDescr = p.Caption;
                g.PaPar01 = Cv.ToString(p.Start);
                g.PaPar02 = Cv.ToString(p.End);
                g.PaPar03 = p.Locked ? "LOCKED" : string.Empty;

                if (database.Gltabl.Periods.RecExists(g.PaCode)) { g.Update(); }
                else { g.Insert(); }
            }
        }

        /* GenerateGlPeriodsForDosQuarofen */
        public static void GenerateGlPeriodsForDosQuarofen(int year, GlDatabase glDb) {
            // A two-digit year is taken as 2000 or later: 24 becomes 2024, while 1999 stays
            // unchanged.
            if (year < 100) { year += 2000; }
            int febDays = DateTime.IsLeapYear(year) ? 29 : 28;

            GlPeriodCollection hmlPeriods = new GlPeriodCollection();

            hmlPeriods.Add(new GlPeriod("01", new DateTime(year, 1, 1), new DateTime(year, 1, 31), "Ιανουάριος", false));
            hmlPeriods.Add(new GlPeriod("02", new DateTime(year, 2, 1), new DateTime(year, 2, febDays), "Φεβρουάριος", false));
            hmlPeriods.Add(new GlPeriod("03", new DateTime(year, 3, 1), new DateTime(year, 3, 31), "Μάρτιος", false));
            hmlPeriods.Add(new GlPeriod("04", new DateTime(year, 4, 1), new DateTime(year, 4, 30), "Απρίλιος", false));
            hmlPeriods.Add(new GlPeriod("05", new DateTime(year, 5, 1), new DateTime(year, 5, 31), "Μάιος", false));
            hmlPeriods.Add(new GlPeriod("06", new DateTime(year, 6, 1), new DateTime(year, 6, 30), "Ιούνιος", false));
            hmlPeriods.Add(new GlPeriod("07", new DateTime(year, 7, 1), new DateTime(year, 7, 31), "Ιούλιος", false));
            hmlPeriods.Add(new GlPeriod("08", new DateTime(year, 8, 1), new DateTime(year, 8, 31), "Αύγουστος", false));
            hmlPeriods.Add(new GlPeriod("09", new DateTime(year, 9, 1), new DateTime(year, 9, 30), "Σεπτέμβριος", false));
            hmlPeriods.Add(new GlPeriod("10", new DateTime(year, 10, 1), new DateTime(year, 10, 31), "Οκτώβριος", false));
            hmlPeriods.Add(new GlPeriod("11", new DateTime(year, 11, 1), new DateTime(year, 11, 30), "Νοέμβριος", false));
            hmlPeriods.Add(new GlPeriod("12", new DateTime(year, 12, 1), new DateTime(year, 12, 31), "Δεκέμβριος", false));
            // The thirteenth period covers only 31 December and is created already locked.
            hmlPeriods.Add(new GlPeriod("13",
                new DateTime(year, 12, 31), new DateTime(year, 12, 31), "Ισολογισμός", true));

            SavePeriods(glDb, hmlPeriods);
        }

        /* IsPeriodLocked */
        public static bool IsPeriodLocked(GlDatabase database, int period_one_based) {
            GltablTable t = database.Gltabl;
            // The number is padded to two digits, so 3 looks up code "03"; a missing period
            // throws.
            string strNum = period_one_based.ToString().PadLeft(2, '0');
            GltablRec r = (GltablRec)t.Periods.LoadRec(strNum);
            if (r == null) { throw new Exception("Η Λογιστική Περίοδος \"" + strNum + "\" δεν βρέθηκε"); }
            return r.PaPar03.Length > 0;
        }

        /* LockPeriod */
        public static void LockPeriod(GlDatabase database, int period_one_based) {
            GltablTable t = database.Gltabl;
            string strNum = period_one_based.ToString().PadLeft(2, '0');
            GltablRec r = (GltablRec)t.Periods.LoadRec(strNum);
            if (r == null) { throw new Exception("Η Λογιστική Περίοδος \"" + strNum + "\" δεν βρέθηκε"); }
            r.PaPar03 = "LOCKED";
            // Only PA_PAR03 is written.
            r.Update(new string[] { "PA_PAR03" });
        }



        /* LoadAccountPicture */
        public static string LoadAccountPicture(GlDatabase database) {
            // The picture is kept in PaPar01 of row "00" in the account picture group; with no
            // row, an empty string is returned.
            GltablRec topRec = (GltablRec)database.Gltabl.AccountPicture.LoadRec("00");
            if (topRec == null) { return string.Empty; }

            return topRec.PaPar01;
        }

        /* SaveAccountPicture */
        public static void SaveAccountPicture(string picture, GlDatabase glDb) {
            GltablRec topRec = (GltablRec)glDb.Gltabl.AccountPicture.LoadRec("00");

            if (topRec == null) {
                topRec = (GltablRec)glDb.Gltabl.Create();
                topRec.PinCode = glDb.Gltabl.AccountPicture.Code;
                topRec.PaCode = "00";
                topRec.PaDescr = "Μορφή κωδικού λογιστικής";
                topRec.PaPar01 = picture;
                topRec.Insert();
            } else {
                topRec.PaPar01 = picture;
                // An existing row gets only its PA_PAR01 column rewritten.
                topRec.Update(new string[] { "PA_PAR01" });
            }
        }

        /* accountPartLengths */
        private static int[] accountPartLengths = new int[0];

        /* ParseAccountPicture */
        public static int[] ParseAccountPicture(string picture) {
            // Splits a picture into the lengths between dots: "99.99.999" gives [2, 2, 3]. A
            // trailing dot adds no part, and two dots in a row give a part of length 0.
            List<int> ret = new List<int>();

            // Null or empty throws. A picture of only spaces trims to empty and returns an empty
            // array, which leaves the helpers below still throwing.
            if (picture == null || picture.Length == 0) { throw new Exception("Cannot parse account picture"); }
            picture = picture.Trim();

            int i = 0;
            while (i < picture.Length) {
                int dot = picture.IndexOf('.', i);
                int len;

                if (dot == -1) { len = picture.Length - i; } else { len = dot - i; }

                ret.Add(len);
                i = i + len + 1;
            }

            int[] res = new int[ret.Count];
            ret.CopyTo(res);
            return res;
        }

        /* SetAccountPicture */
        public static void SetAccountPicture(string picture) {
            // Replaces the static part lengths that every account helper below reads.
            accountPartLengths = GlLogic.ParseAccountPicture(picture);
        }

        /* GetHighestDegree */
        public static int GetHighestDegree() {
            if (accountPartLengths == null || accountPartLengths.Length == 0) {
                throw new Exception("Must know the account picture first!");
            }

            // The highest degree is the number of parts in the picture.
            return accountPartLengths.Length;
        }

        /* ReformatAccount */
        public static string ReformatAccount(string text) {
            if (accountPartLengths == null || accountPartLengths.Length == 0) {
                throw new Exception("Must know the account picture first!");
            }

            string filtered = string.Empty;
            // Every character that is not a digit is dropped before the text is cut into parts.
            foreach (char c in text) { if (Char.IsDigit(c)) { filtered += c.ToString(); } }
            text = filtered;

            /* Add back the dots */
            string ret = string.Empty;
            int cursor = 0;

            // Example with lengths [2, 2, 3]: "3000001" becomes "30.00.001". Cutting stops when
            // the digits run out, and digits beyond the total length are dropped.
            for (int i = 0; i < accountPartLengths.Length; i++) {
                if (cursor >= text.Length) { break; }

                int onePartLength = accountPartLengths[i];
                string part = QuarofenStr.SubStr(text, cursor, onePartLength);

                ret += "." + part;
                cursor += onePartLength;
            }

            // Each part was written with a leading dot, so the first dot is removed.
            if (ret.StartsWith(".")) { ret = ret.Substring(1); }
            return ret;
        }

        /* ParseAccount */
        public static int[] ParseAccount(string text) {
            if (accountPartLengths == null || accountPartLengths.Length == 0) {
                throw new Exception("Must know the account picture first!");
            }

            /* Strip non-numeric characters */
            string filtered = string.Empty;
            foreach (char c in text) { if (Char.IsDigit(c)) { filtered += c.ToString(); } }
            text = filtered;

            List<int> ret = new List<int>();
            int cursor = 0;

            for (int i = 0; i < accountPartLengths.Length; i++) {
                if (cursor >= text.Length) { break; }

                int onePartLength = accountPartLengths[i];
                // Each part becomes an integer, so leading zeros are lost. "30.00.001" gives [30,
                // 0, 1], and text with no digits gives an empty array.
                int onePart = Cv.ToInteger(QuarofenStr.SubStr(text, cursor, onePartLength));

                ret.Add(onePart);
                cursor += onePartLength;
            }

            int[] res = new int[ret.Count];
            ret.CopyTo(res);
            return res;
        }

        /* FormatAccount */
        public static string FormatAccount(int[] parsedAccount) {
            if (accountPartLengths == null || accountPartLengths.Length == 0) {
                throw new Exception("Must know the account picture first!");
            }

            string ret = string.Empty;
            for (int i = 0; i < accountPartLengths.Length; i++) {
                // Numbers are left-padded with zeros to their part length: [30, 0, 1] gives
                // "30.00.001". PadLeft never truncates, so a number longer than its part stays
                // whole.
                if (i >= parsedAccount.Length) { break; }
                ret += parsedAccount[i].ToString().PadLeft(accountPartLengths[i], '0') + ".";
            }

            if (ret.Length > 0 && ret.EndsWith(".")) {
                ret = ret.Substring(0, ret.Length - 1); // get rid of it
            }

            return ret;
        }

        /* GetHigherAccount */
        public static string GetHigherAccount(string text) {
            if (accountPartLengths == null || accountPartLengths.Length == 0) {
                throw new Exception("Must know the account picture first!");
            }

            int[] gl = ParseAccount(text);
            // "30.00.001" gives "30.00"; a single-part or empty account returns an empty string.
            if (gl.Length <= 1) { return string.Empty; }

            int[] higherGl = new int[gl.Length - 1];
            for (int i = 0; i < gl.Length - 1; i++) { higherGl[i] = gl[i]; }
            return FormatAccount(higherGl);
        }

        /* GetAccountDegree */
        public static int GetAccountDegree(string text) {
            if (accountPartLengths == null || accountPartLengths.Length == 0) {
                throw new Exception("Must know the account picture first!");
            }

            int[] parsed = ParseAccount(text);
            // The degree is the number of parts actually present, so "30.00" has degree 2 under a
            // three-part picture.
            return parsed.Length;
        }

        /* AccountContainsExtraChars */
        public static bool AccountContainsExtraChars(string text) {
            // Any character other than a dot or an ASCII digit counts as extra.
            foreach (char c in text) { if (c != '.' && (c < '0' || c > '9')) { return true; } }
            return false;
        }

        /* AccountExists */
        public static bool AccountExists(GlDatabase database, string account) {
            // The account is normalised before the lookup, so "30.0.1" is looked up as
            // "30.00.001".
            account = GlLogic.FormatAccount(GlLogic.ParseAccount(account));

            AccountsTable ac = database.Accounts;
            string filter = "glacnt = '" + account + "'";

            return (ac.Count(filter) > 0);
        }

        /* AccountHasChildren */
        public static bool AccountHasChildren(GlDatabase database, string account) {
            int[] parsed = ParseAccount(account);
            account = FormatAccount(parsed);

            // A child is one degree deeper with the same prefix. "30.00" gives the filter glacnt
            // LIKE '30.00%' AND gldegr = '3'.
            int degree = parsed.Length + 1;

            Table ac = database.Accounts;
            string filter = "glacnt LIKE '" + account + "%' AND gldegr = '" + degree + "'";

            return (ac.Count(filter) > 0);
        }

        /* AccountHasSiblings */
        public static bool AccountHasSiblings(GlDatabase database, string account) {
            // Looks for accounts of the same degree under the same parent prefix followed by a
            // dot.
            int degree = ParseAccount(account).Length;
            string higherAccount = GetHigherAccount(account);

            Table ac = database.Accounts;
            string filter = "glacnt LIKE '" + higherAccount + ".%' AND gldegr = '" + degree + "'";

            return (ac.Count(filter) > 0);
        }


        /* ParseAccountMask */
        public static string[] ParseAccountMask(string text) {
            if (accountPartLengths == null || accountPartLengths.Length == 0) {
                throw new Exception("Must know the account picture first!");
            }

            /* Strip dots */
            text = text.Replace(".", "");

            // Mask parts stay strings so '*' wildcards survive; with lengths [2, 2, 3],
            // "30.**.***" gives ["30", "**", "***"].
            List<string> ret = new List<string>();
            int cursor = 0;
            for (int i = 0; i < accountPartLengths.Length; i++) {

                if (cursor >= text.Length) { break; }

                int onePartLength = accountPartLengths[i];
                string onePart = QuarofenStr.SubStr(text, cursor, onePartLength);

                ret.Add(onePart);
                cursor += onePartLength;
            }

            string[] res = new string[ret.Count];
            ret.CopyTo(res);
            return res;
        }

        /* FormatAccountMask */
        public static string FormatAccountMask(string[] parsedMask) {
            if (accountPartLengths == null || accountPartLengths.Length == 0) {
                throw new Exception("Must know the account picture first!");
            }

            string ret = string.Empty;
            for (int i = 0; i < accountPartLengths.Length; i++) {
                if (i >= parsedMask.Length) { break; }
                // Short parts are right-padded with '*': ["30", "1"] gives "30.1*".
                ret += parsedMask[i].PadRight(accountPartLengths[i], '*') + ".";
            }

            if (ret.Length > 0 && ret.EndsWith(".")) {
                ret = ret.Substring(0, ret.Length - 1); // get rid of it
            }

            return ret;
        }

        /* MaskPasses */
        public static bool MaskPasses(string mask, string account) {
            // Dots are removed from both strings, then characters are compared up to the shorter
            // length, with '*' matching anything. "30.**.***" passes "30.12.345" but not
            // "31.12.345". An account shorter than the mask passes when its digits match the
            // mask's prefix.
            mask = mask.Replace(".", "");
            account = account.Replace(".", "");

            for (int len = Math.Min(mask.Length, account.Length), i = 0; i < len; i++) {
                if (mask[i] != '*' && mask[i] != account[i]) { return false; }
            }

            return true;
        }

        /* GetDefaultMask */
        public static string GetDefaultMask() {
            if (accountPartLengths == null || accountPartLengths.Length == 0) {
                throw new Exception("Must know the account picture first!");
            }

            string[] parts = new string[accountPartLengths.Length];

            for (int i = 0; i < accountPartLengths.Length; i++) {
                // With lengths [2, 2, 3], the default mask is "**.**.***".
                parts[i] = new string('*', accountPartLengths[i]);
            }

            return FormatAccountMask(parts);
        }


        /* TranslateOldQuarofenAccountFormat */
        public static string TranslateOldQuarofenAccountFormat(string oldQuarofenAccount) {
            // Only trailing dots and spaces are trimmed: "30.00. " becomes "30.00".
            return oldQuarofenAccount.TrimEnd(new char[] { '.', ' ' });
        }






		/* PerformBridge */
		public static void PerformBridge(GlDatabase database, Form ownerForm) {
			QuarofenForm form = new QuarofenForm();
			form.Text = ownerForm.Text;
			form.SetSize(4, 50);

			form.Say(1, 1, "Γέφυρα από Εμπορική Διαχείριση");
			form.Line(2, 1, 50);
			form.Say(3, 1, "Από ημερομηνία");
			form.Say(4, 1, "Εως ημερομηνία");
			
			form.Get(3, 17, 10, "FROM-DATE");
			form.Get(4, 17, 10, "TO-DATE");

			IModel model = new ModelBase();
			// The range defaults to the first day of the working month through the working date.
			model["FROM-DATE"] = new DateTime(database.Environment.WorkingDate.Year, database.Environment.WorkingDate.Month, 1);
			model["TO-DATE"] = database.Environment.WorkingDate;
			form.Bind(model);

			// Cancelling the dates dialog or refusing the confirmation leaves the data untouched.
			if (form.ShowDialog(ownerForm) != DialogResult.OK) { return; }

			Gl.Strategies.BridgeImporter bridger = new Gl.Strategies.BridgeImporter(database,
				Cv.ToDateTime(model["FROM-DATE"]), Cv.ToDateTime(model["TO-DATE"]));

			if (!Quest.Confirm("Θα γεφυρωθούν εγγραφές από " + Cv.ToString(bridger.FromDate) + " έως " + Cv.ToString(bridger.ToDate)
				+ "\r\nΗ εργασία δεν μπορεί να αναιρεθεί.\r\nΕίστε σίγουρος;", ownerForm)) { return; }

			try {
				// The importer already holds the database and dates, so no argument is passed to
				// its background method.
				Quest.Progress("Γέφυρα από Εμπορική Διαχείριση", bridger.RunOnBackground, null, ownerForm);
			} catch (Exception ex) {
				// On failure, only the error is shown and the summary is skipped.
				Quest.Inform("Παρουσιάστηκε σφάλμα κατά την διαδικασία\r\n" + ex.Message, ownerForm);
				return;
			}

			// The summary reports the counts of succeeded and failed entries, a note when both are
			// zero, and then every warning from the run.
			string info = "Η διαδικασία ολοκληρώθηκε.";
			if (bridger.Succeeded > 0) { info += "\r\nΕνημερώθηκαν " + bridger.Succeeded.ToString() + " εγγραφές"; }
			if (bridger.Failed > 0) { info += "\r\n" + bridger.Failed.ToString() + " εγγραφές παρουσίασαν σφάλματα και δεν ενημερώθηκαν."; }
			if (bridger.Succeeded == 0 && bridger.Failed == 0) { info += "\r\nΔεν βρέθηκαν εγγραφές προς ενημέρωση"; }
			if (bridger.Warnings.Count > 0) { info += "\r\n" + string.Join("\r\n", bridger.Warnings.ToArray()); }

			Quest.Inform(info, ownerForm);
		}
	}
}

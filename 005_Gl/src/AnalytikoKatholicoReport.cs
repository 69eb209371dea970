/*
 * Produces a detailed ledger per account over a user-chosen date range. Prepare must run first: it
 * stores the criteria and normalises the mask. It also builds an SQL filter that drops entries of
 * every entry type with PaPar06 set, and finds the accounting period that contains the start date.
 * onRun then walks the filtered accounts and passes each to workOnAccount. That method computes a
 * carried-forward balance from stored period balances plus entries before the start date, prints
 * one line per entry with running totals, and adds the account's totals into four grand-total
 * fields printed at the end.
 */
using System;
using System.Windows.Forms;
using EvriRio;

namespace Gl {
	class AnalytikoKatholicoReport : GlReportBase {
		private GlPeriodCollection periods;
		/// <summary>
		/// Period containing criteria.FromDate, set by Prepare; its Start is the lower bound of the
		/// query for entries before the start date.
		/// </summary>
		private GlPeriod fromDate_period;
		private int fromDate_period_num_one_based = -1; // if i am asking for 3rd balance in 1-based-array-index, then it will equal 4.

		public AnalytikoKatholicoReport(GlDatabase database) :
			base(database) {
			Caption = "Αναλυτικό Καθολικό";
		}

		public override EvriRio.Reports.Criteria.BaseCriteria CreateCriteria() {
			return new Criteria(database, Caption);
		}

		private Criteria criteria;
		private string entriesFilter = string.Empty; // i30 and i03aes are filtered out right from the start. Not that it really matters.
		/// <summary>
		/// Returns false, after informing the user, when no loaded period contains FromDate,
		/// because loadAccountTxns and calculateMetafNumbers need that period. Throws
		/// ArgumentException for criteria of any other type.
		/// </summary>
		public override bool Prepare(EvriRio.Reports.Criteria.BaseCriteria criteria, ReportOutputInfo output, Form ownerForm) {
			if (!(criteria is Criteria))
				throw new ArgumentException("Criteria is wrong type");
			this.criteria = (Criteria)criteria;

			// mask
			this.criteria.Mask = GlLogic.FormatAccountMask(GlLogic.ParseAccountMask(this.criteria.Mask));

			// entry filter
			ModelList paStates = database.Gltabl.EntryTypes.LoadRecords();
			// Each entry type with PaPar06 set adds one rcode exclusion; these are joined with AND
			// so that entries of every flagged type are left out of both entry queries in
			// loadAccountTxns.
			System.Collections.Generic.List<string> filters = new System.Collections.Generic.List<string>();
			foreach (GltablRec rec in paStates)
				if (rec.PaPar06.Yes())
					filters.Add("rcode <> " + database.Driver.FormatString(rec.PaCode));
			entriesFilter = SqlSyntax.And(filters);

			// periods
			periods = GlLogic.LoadPeriods(database);
			fromDate_period = periods.FindByDate(this.criteria.FromDate);
			if (fromDate_period == null) {
				Quest.Inform("Δεν βρέθηκε λογιστική περίοδος που να περιέχει την 'Απο ημερομηνία'", ownerForm);
				return false;
			}
			// IndexOf is zero-based, so a start date in the third loaded period gives index 2 and
			// a value of 3, which makes calculateMetafNumbers add the stored balances of periods 1
			// and 2.
			fromDate_period_num_one_based = periods.IndexOf(fromDate_period) + 1;


			return true;
		}

		/// <summary>
		/// Two header rows of ten cells each, matching the ten cells of each entry line printed by
		/// workOnAccount; zero-width empty cells keep the first row's columns in step.
		/// </summary>
		protected override void onHeaderNeeded(IReportPaginator paginator) {
			base.standardPageHeader(paginator);

			paginator.AddString("Λογαριασμός", 15, HorizontalAlignment.Left);
			paginator.AddString("Περιγραφή", 35, HorizontalAlignment.Left);
			paginator.AddEmptyCell(0);
			paginator.AddEmptyCell(0);
			paginator.AddEmptyCell(0);
			paginator.AddString("Χρέωση", 15, HorizontalAlignment.Right);
			paginator.AddString("Πίστωση", 15, HorizontalAlignment.Right);
			paginator.AddString("Προοδευτική", 15, HorizontalAlignment.Right);
			paginator.AddString("Προοδευτική", 15, HorizontalAlignment.Right);
			paginator.AddEmptyCell(0);
			paginator.LineFinished(null);

			paginator.AddString("Ημ/νία", 8, HorizontalAlignment.Left);
			// The number heading is blanked when ShowNumber is off, matching the empty cell
			// printed in its place on every entry line.
			paginator.AddString(criteria.ShowNumber ? "Α/Α" : string.Empty, 8, HorizontalAlignment.Right);
			paginator.AddString("Κωδ.", 4, HorizontalAlignment.Left);
			paginator.AddString("Περιγραφή", 15, HorizontalAlignment.Left);
			paginator.AddString("Παραστατικό", 15, HorizontalAlignment.Left);
			paginator.AddString("Περιόδου", 15, HorizontalAlignment.Right);
			paginator.AddString("Περιόδου", 15, HorizontalAlignment.Right);
			paginator.AddString("Χρέωση", 15, HorizontalAlignment.Right);
			paginator.AddString("Πίστωση", 15, HorizontalAlignment.Right);
			paginator.AddString("Υπόλοιπο", 15, HorizontalAlignment.Right);
			paginator.LineFinished(null);

			paginator.SeparatorLine(false);
		}

		protected override void onRun(IReportPaginator paginator) {
			// The grand totals are instance fields, so they are zeroed here to keep a second run
			// of the same report object from adding onto the first.
			resetGrandTotals();

			var accounts = database.Accounts.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
			for (int i = 0; i < accounts.Count; ++i) {
				// On cancel the method returns at once, so the grand totals and ReportFinished are
				// skipped.
				if (paginator.Canceled)
					return;
				// Percent done before this account, e.g. i = 5 of 20 accounts gives 25; inside the
				// loop Count is at least 1, so this cannot divide by zero.
				paginator.NotifyProgress((i * 100) / accounts.Count);

				AccountRec rec = (AccountRec)database.Accounts.LoadRec(accounts[i]);
				if (rec == null)  // account was deleted
					continue;
				
				// all other checks are resolved in workOnAccount in order not to load entries needlessly
				workOnAccount(paginator, rec);

				// The page break also follows the last account, so the grand totals then start on
				// a new page.
				if (criteria.NewPagePerAccount)
					paginator.PageFinished();
			}

			printGrandTotals(paginator);

			paginator.ReportFinished();
		}
		/// <summary>
		/// Inactive accounts, accounts whose code fails the mask and, when AccountsWithoutTxns is
		/// off, accounts with no movement in the year print nothing and add nothing to the grand
		/// totals.
		/// </summary>
		private void workOnAccount(IReportPaginator paginator, AccountRec rec) {
			if (!rec.Active)
				return;
			if (!GlLogic.MaskPasses(criteria.Mask, rec.Account))
				return;
			if (!criteria.AccountsWithoutTxns) {
				if (accountHasZeroTxnsInYear(rec))
					return;
			}

			// load account entries between start of financial period and user's given start date
			// and calc metaf numbers on top of them
			var periodTxnsBeforeBound = new System.Collections.Generic.List<EntryRec>();
			var insideBoundsTxns = new System.Collections.Generic.List<EntryRec>();
			loadAccountTxns(rec, periodTxnsBeforeBound, insideBoundsTxns);
			decimal metaf_credit, metaf_debit;
			metaf_credit = metaf_debit = 0;
			calculateMetafNumbers(rec, periodTxnsBeforeBound, ref metaf_credit, ref metaf_debit);
			decimal sum_credit, sum_debit, progr_credit, progr_debit;
			sum_credit = sum_debit = 0;
			// Running totals start from the carry-forward, so every entry line's balance includes
			// everything before FromDate. Example: carry-forward 100 and 40 plus an entry of 30
			// and 0 gives running totals 130 and 40 and a balance of 90.
			progr_credit = metaf_credit;
			progr_debit = metaf_debit;

			// print account name and metaf, prepare progr numbers
			paginator.AddString(rec.Account, 15, HorizontalAlignment.Left);
			paginator.AddString(rec.Description, 35, HorizontalAlignment.Left);
			paginator.LineFinished(rec);
			paginator.SeparatorLine(false);
			paginator.AddEmptyCell(8);
			paginator.AddEmptyCell(8);
			paginator.AddEmptyCell(4);
			paginator.AddString("Από μεταφορά", 30, HorizontalAlignment.Left);
			paginator.AddEmptyCell(0);
			paginator.AddEmptyCell(15);
			paginator.AddEmptyCell(15);
			// Carry-forward line: the credit sum, the debit sum and their difference, in the three
			// last columns.
			paginator.AddDecimal(metaf_credit, 15, 2);
			paginator.AddDecimal(metaf_debit, 15, 2);
			paginator.AddDecimal(metaf_credit - metaf_debit, 15, 2);
			paginator.LineFinished(null);

			// print entries inside date range
			for (int t = 0; t < insideBoundsTxns.Count; ++t) {
				EntryRec txnRec = insideBoundsTxns[t];
				
				progr_credit += txnRec.Credit;
				progr_debit += txnRec.Debit;

				// bring winflag rec too, we need remark (aitiologia)
				string filter = "winflag = '1' AND rcode = " + database.Driver.FormatString(txnRec.Code) + " AND rcount = " + txnRec.Count;
				// Each entry needs exactly one companion row with winflag '1' and the same rcode
				// and rcount; zero or several such rows throw and abort the whole report. That row
				// is handed to LineFinished as the record of the printed line.
				var winflags = database.Entries.LoadMany(filter);
				if (winflags.Count != 1)
					throw new Exception("Βρέθηκαν " + winflags.Count + " winflag εγγραφές για την κίνηση " + txnRec.Code + "-" + txnRec.Count);
				EntryRec winflagRec = (EntryRec)winflags[0];

				// print
				paginator.AddDate(txnRec.Date, 8);
				if (criteria.ShowNumber)
					paginator.AddInteger(txnRec.Count, 8);
				else
					paginator.AddEmptyCell(8);
				paginator.AddString(txnRec.Code, 4, HorizontalAlignment.Left);
				paginator.AddString(txnRec.Remark, 15, HorizontalAlignment.Left);
				paginator.AddString(txnRec.Parastatiko, 15, HorizontalAlignment.Left);
				paginator.AddDecimal(txnRec.Credit, 15, 2);
				paginator.AddDecimal(txnRec.Debit, 15, 2);
				paginator.AddDecimal(progr_credit, 15, 2);
				paginator.AddDecimal(progr_debit, 15, 2);
				paginator.AddDecimal(progr_credit - progr_debit, 15, 2);
				paginator.LineFinished(winflagRec);

				// Per-account sums cover only entries inside the date range, while the progr
				// values also include the carry-forward; both kinds feed the grand totals below.
				sum_credit += txnRec.Credit;
				sum_debit += txnRec.Debit;
			}

			// print account totals
			paginator.AddEmptyCell(8);
			paginator.AddEmptyCell(8);
			paginator.AddEmptyCell(4);
			paginator.AddString("Σύνολα λογαριασμού", 30, HorizontalAlignment.Left);
			paginator.AddEmptyCell(0);
			paginator.AddDecimal(sum_credit, 15, 2);
			paginator.AddDecimal(sum_debit, 15, 2);
			paginator.AddDecimal(progr_credit, 15, 2);
			paginator.AddDecimal(progr_debit, 15, 2);
			paginator.AddDecimal(progr_credit - progr_debit, 15, 2);
			paginator.LineFinished(null);
			paginator.SeparatorLine(false);

			// grand totals
			grand_total_txn_credit += sum_credit;
			grand_total_txn_debit += sum_debit;
			grand_total_progr_credit += progr_credit;
			grand_total_progr_debit += progr_debit;
		}

		/// <summary>
		/// Fills the two caller-supplied lists with this account's entries, sorted by rdate. The
		/// first list holds entries from the start of the FromDate period up to but not including
		/// FromDate; the second holds entries from FromDate through ToDate inclusive. Example: a
		/// period starting on the 1st with FromDate on the 15th puts entries of the 1st to the 14th
		/// in the first list. Both queries carry the entry-type exclusion when Prepare built one.
		/// </summary>
		private void loadAccountTxns(AccountRec rec, System.Collections.Generic.List<EntryRec> periodTxnsBeforeBound, System.Collections.Generic.List<EntryRec> insideBoundsTxns) {
			// filters
			string filter_preDate = "rlogcode = " + database.Driver.FormatString(rec.Account);
			string filter_postDate = "rlogcode = " + database.Driver.FormatString(rec.Account);
			filter_preDate += " AND rdate >= " + database.Driver.FormatDate(fromDate_period.Start) + " AND rdate < " + database.Driver.FormatDate(criteria.FromDate);
			filter_postDate += " AND rdate >= " + database.Driver.FormatDate(criteria.FromDate) + " AND rdate <= " + database.Driver.FormatDate(criteria.ToDate);
			if (entriesFilter.Length > 0) {
				filter_preDate += " AND " + entriesFilter;
				filter_postDate += " AND " + entriesFilter;
			}

			// query, for entries before given start date
			database.Entries.LoadMany(filter_preDate, "rdate", null, periodTxnsBeforeBound);

			// for entries inside the given date range
			database.Entries.LoadMany(filter_postDate, "rdate", null, insideBoundsTxns);
		}
		/// <summary>
		/// True only when the opening amounts plus the stored balances of periods 1 to 12 and
		/// period 25 sum to zero on both the credit side and the debit side.
		/// </summary>
		private bool accountHasZeroTxnsInYear(AccountRec rec) {
			decimal credit, debit;
			credit = debit = 0;
			credit += rec.ApogXre;
			debit += rec.ApogPis;
			for (int per = 1; per <= 12; ++per) {
				credit += rec.CreditGet(per);
				debit += rec.DebitGet(per);
			}
			credit += rec.CreditGet(25);
			debit += rec.DebitGet(25);
			return (credit == 0 && debit == 0);
		}
		// periods are numbered from 1, so the balances of the periods before the user's start date are 1 .. fromDate_period_num_one_based - 1.
		private void calculateMetafNumbers(AccountRec rec, System.Collections.Generic.List<EntryRec> periodTxnsBeforeBound, ref decimal metaf_credit, ref decimal metaf_debit) {
			// initial metaf values
			metaf_credit += rec.ApogXre;
			metaf_debit += rec.ApogPis;
			// add values of accountBallances from first one until the user's date comes
			for (int i = 1; i < fromDate_period_num_one_based; ++i) {
				// With fromDate_period_num_one_based equal to 1 this loop adds nothing, so a start
				// date in the first period uses only the opening amounts and the entries before
				// FromDate.
				metaf_credit += rec.CreditGet(i);
				metaf_debit += rec.DebitGet(i);
			}
			// add values of ignored period's entries
			foreach (var txnRec in periodTxnsBeforeBound) {
				// The loop above leaves out the FromDate period's own stored balance; that
				// period's entries dated before FromDate are added here instead. Values add onto
				// the ref arguments, so the caller passes zeros.
				metaf_credit += txnRec.Credit;
				metaf_debit += txnRec.Debit;
			}
		}

		private void resetGrandTotals() {
			grand_total_txn_credit = 0;
			grand_total_txn_debit = 0;
			grand_total_progr_credit = 0;
			grand_total_progr_debit = 0;
		}
		/// <summary>
		/// Grand totals line, framed by SeparatorLine(true) calls; its last column is the grand
		/// progressive credit minus the grand progressive debit.
		/// </summary>
		private void printGrandTotals(IReportPaginator paginator) {
			paginator.SeparatorLine(true);
			paginator.AddEmptyCell(8);
			paginator.AddEmptyCell(8);
			paginator.AddEmptyCell(4);
			paginator.AddString("Γενικά σύνολα", 30, HorizontalAlignment.Left);
			paginator.AddEmptyCell(0);
			paginator.AddDecimal(grand_total_txn_credit, 15, 2);
			paginator.AddDecimal(grand_total_txn_debit, 15, 2);
			paginator.AddDecimal(grand_total_progr_credit, 15, 2);
			paginator.AddDecimal(grand_total_progr_debit, 15, 2);
			paginator.AddDecimal(grand_total_progr_credit - grand_total_progr_debit, 15, 2);
			paginator.LineFinished(null);
			paginator.SeparatorLine(true);
		}
		/// <summary>
		/// Accumulated across accounts by workOnAccount: the txn fields hold in-range sums, and the
		/// progr fields hold closing running totals.
		/// </summary>
		private decimal grand_total_txn_credit;
		private decimal grand_total_txn_debit;
		private decimal grand_total_progr_credit;
		private decimal grand_total_progr_debit;

		/// <summary>
		/// Report options; each property reads and writes its value by name through the base
		/// indexer and converts it with Cv.
		/// </summary>
		public class Criteria : EvriRio.Reports.Criteria.BaseCriteria {
			public Criteria(GlDatabase database, string caption) : base(database, caption, "analytikoKatholikoReport") {
				acntCrit = new EvriRio.Reports.Criteria.LookupRangeCriterio("Λογαριασμός", "Account", database.Accounts, "GLACNT", 15, "GLDESC", 30);
				descrCrit = new EvriRio.Reports.Criteria.LookupRangeCriterio("Περιγραφή", "Description", database.Accounts, "GLDESC", 30);
				maskCrit = new EvriRio.Reports.Criteria.StringCriterio("Μάσκα", "Mask", 15, GlLogic.GetDefaultMask());
				// The default range runs from GetStartOfMonth(-1) to GetToday of the company's
				// year.
				dateCrit = new EvriRio.Reports.Criteria.DateRangeCriterio("Ημερομηνία", "Date", database.Year.GetStartOfMonth(-1), database.Year.GetToday());
				criteria.Add(acntCrit);
				criteria.Add(descrCrit);
				criteria.Add(maskCrit);
				criteria.Add(dateCrit);
				criteria.Add(new EvriRio.Reports.Criteria.GapCriterio());
				base.Criteria.Add(new EvriRio.Reports.Criteria.BooleanCriterio("Λογαριασμοί χωρίς κίνηση", "AccountsWithoutTxns", true));
				base.Criteria.Add(new EvriRio.Reports.Criteria.BooleanCriterio("Αλλαγή σελίδας ανά λογαριασμό", "NewPagePerAccount", false));
				base.Criteria.Add(new EvriRio.Reports.Criteria.BooleanCriterio("Εμφάνιση A/A εγγραφών", "ShowNumber", true));
			}

			private EvriRio.Reports.Criteria.LookupRangeCriterio acntCrit, descrCrit;
			private EvriRio.Reports.Criteria.StringCriterio maskCrit;
			private EvriRio.Reports.Criteria.DateRangeCriterio dateCrit;

			public string Mask {
				get { return Cv.ToString(this["Mask"]); }
				set { this["Mask"] = value; }
			}
			public DateTime FromDate {
				get { return Cv.ToDateTime(this["DateFrom"]); }
				set { this["DateFrom"] = value; }
			}
			public DateTime ToDate {
				get { return Cv.ToDateTime(this["DateTo"]); }
				set { this["DateTo"] = value; }
			}

			public bool AccountsWithoutTxns {
				get { return Cv.ToBool(this["AccountsWithoutTxns"]); }
				set { this["AccountsWithoutTxns"] = value; }
			}
			public bool NewPagePerAccount {
				get { return Cv.ToBool(this["NewPagePerAccount"]); }
				set { this["NewPagePerAccount"] = value; }
			}
			public bool ShowNumber {
				get { return Cv.ToBool(this["ShowNumber"]); }
				set { this["ShowNumber"] = value; }
			}
			/// <summary>
			/// Preset for a single account: equality on the account code, the default mask, the
			/// whole year, and options under which the account prints even without movement.
			/// </summary>
			public void SetForSpecificAccount(string accountCode) {
				this["AccountOperator"] = EvriRio.Reports.Criteria.LookupRangeOperator.IsEqual.ToString();
				this["AccountValue1"] = accountCode;

				Mask = GlLogic.GetDefaultMask();
				FromDate = ((GlDatabase)Database).Year.GetStartOfYear();
				ToDate = ((GlDatabase)Database).Year.GetEndOfYear();
				AccountsWithoutTxns = true;
				NewPagePerAccount = false;
				ShowNumber = true;
			}

			/// <summary>
			/// Only the account-code and description ranges go into SQL; the mask and the remaining
			/// options are applied per account in workOnAccount.
			/// </summary>
			protected override string onGetSqlFilter() {
				return SqlSyntax.And(new System.Collections.Generic.List<string> {
					acntCrit.GetSqlFilter(Database.Driver, this, "GLACNT"),
					descrCrit.GetSqlFilter(Database.Driver, this, "GLDESC")
				});
			}
		}
	}
}

/*
 * Prints a general ledger for each selected account: a carry-forward line, one line per
 * transaction date with running credit and debit totals and their balance, then account totals,
 * and grand totals at the end. Prepare must run before onRun, because it normalises the mask,
 * builds the entry-type SQL fragments and finds the accounting period that contains the start
 * date. onRun loads the matching account keys and hands each record to workOnAccount. That method
 * gets transactions from loadAccountTxns and the opening amounts from calculateMetafNumbers, then
 * adds its account totals into the grand-total fields.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;

using C = Gl.GenikoKatholicoReport;
using R = EvriRio.IReportPaginator;


namespace Gl
{
	internal class GenikoKatholicoReport: GlReportBase
	{
		/// <summary>
		/// Accounting periods in order. Prepare loads them and locates the start date's period in
		/// this list.
		/// </summary>
		private	GlPeriodCollection	periods;
		/// <summary>
		/// The period containing criteria.FromDate. loadAccountTxns uses its start as the lower
		/// bound for entries that fall before the report range.
		/// </summary>
		private GlPeriod			fromDate_period;
		private C.Criteria			criteria;

		public GenikoKatholicoReport(GlDatabase database): base(database)
		{
			this.Caption = "Γενικό Καθολικό";
		}

		public override BaseCriteria CreateCriteria()
		{
			return new C.Criteria(this.database, this.Caption);
		}

		/// <summary>
		/// Sums over every account printed by onRun. The progressive totals include each account's
		/// carry-forward, so they are not just the sums of the period columns.
		/// </summary>
		private decimal grand_total_txn_credit      = 0;
		private decimal grand_total_txn_debit       = 0;
		private decimal grand_total_progr_credit    = 0;
		private decimal grand_total_progr_debit     = 0;

		/// <summary>
		/// Built by Prepare as "rcode &lt;&gt; X" terms joined with AND. It stays empty when no
		/// entry type has PaPar06 set, and loadAccountTxns then adds no condition.
		/// </summary>
		private string nonApogEntriesFilter = string.Empty;
		/// <summary>
		/// Built by Prepare as "rcode = X" terms joined with OR. Only the IsologEntriesOnly path
		/// uses it.
		/// </summary>
		private string isolOnlyEntriesFilter = string.Empty;
		/// <summary>
		/// Position of fromDate_period in periods plus one. calculateMetafNumbers adds the
		/// account's stored per-period slots below this number. It stays -1 until Prepare succeeds.
		/// </summary>
		private int fromDate_period_num_one_based = -1;

		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			// Only this report's own Criteria exposes the Mask, date and flag properties used
			// below.
			if(!(criteria is C.Criteria))
				throw new ArgumentException("Criteria is wrong type");

			this.criteria = (C.Criteria) criteria;
			// Parses and reformats the mask, so workOnAccount compares account codes against one
			// consistent format.
			this.criteria.Mask = GlLogic.FormatAccountMask( GlLogic.ParseAccountMask(this.criteria.Mask) );

			ModelList eTypes = database.Gltabl.EntryTypes.LoadRecords();
			List<string> nonApogEntriesList = new List<string>();
			List<string> isolOnlyEntriesList = new List<string>();

			foreach(GltablRec eType in eTypes) {
				if(eType.PaPar06.Yes())
					nonApogEntriesList.Add( "rcode <> " + database.Driver.FormatString(eType.PaCode) );

				if(eType.PaPar07.Yes())
					isolOnlyEntriesList.Add( "rcode = " + database.Driver.FormatString(eType.PaCode) );
			}

			nonApogEntriesFilter = SqlSyntax.And(nonApogEntriesList);
			isolOnlyEntriesFilter = SqlSyntax.Or(isolOnlyEntriesList);

			periods = GlLogic.LoadPeriods(database);
			fromDate_period = periods.FindByDate(this.criteria.FromDate);

			// Returning false stops the report here. Without a containing period, the start bound
			// and the slot count for the carry-forward cannot be worked out.
			if(fromDate_period == null) {
				Quest.Inform("Δεν βρέθηκε λογιστική περίοδος που να περιέχει την 'Απο ημερομηνία'", ownerForm);
				return false;
			}

			fromDate_period_num_one_based = periods.IndexOf(fromDate_period)+1;

			return true;
		}

		protected override void onHeaderNeeded(R paginator)
		{
			this.standardPageHeader(paginator);

			// The first header line is account code and description. The second line below uses a
			// 15+35 = 8+42 = 50 character lead, so the numeric columns line up under both.
			paginator.AddString("Λογαριασμός", 15, HorizontalAlignment.Left);
			paginator.AddString("Περιγραφή",   35, HorizontalAlignment.Left);
			paginator.AddString("Χρέωση",      15, HorizontalAlignment.Right);
			paginator.AddString("Πίστωση",     15, HorizontalAlignment.Right);
			paginator.AddString("Προοδευτική", 15, HorizontalAlignment.Right);
			paginator.AddString("Προοδευτική", 15, HorizontalAlignment.Right);
			paginator.AddEmptyCell(0);
			paginator.LineFinished();

			paginator.AddString("Ημ/νία",   8,  HorizontalAlignment.Left);
			paginator.AddString("Περιγραφή",42, HorizontalAlignment.Left);
			paginator.AddString("Περιόδου", 15, HorizontalAlignment.Right);
			paginator.AddString("Περιόδου", 15, HorizontalAlignment.Right);
			paginator.AddString("Χρέωση",   15, HorizontalAlignment.Right);
			paginator.AddString("Πίστωση",  15, HorizontalAlignment.Right);
			paginator.AddString("Υπόλοιπο", 15, HorizontalAlignment.Right);
			paginator.LineFinished();
			paginator.SeparatorLine(false);
		}

		protected override void onRun(R paginator)
		{
			// The SQL filter covers the account range, description range and exact degree. The
			// mask is applied per record in workOnAccount.
			List<PrimaryKey> ids = database.Accounts.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());

			for(int i = 0; i < ids.Count; ++i) {
				// When cancelled, the method returns before the grand totals and ReportFinished.
				if(paginator.Canceled)
					return;

				// Integer percentage based on accounts started so far. For example, i = 3 of 12
				// gives 25.
				paginator.NotifyProgress((i*100) / ids.Count);
				AccountRec rec = (AccountRec) this.database.Accounts.LoadRec(ids[i]);

				if(rec != null)
					this.workOnAccount(paginator, rec);
			}

			printGrandTotals(paginator);
			paginator.ReportFinished();
		}
		
		private void workOnAccount(R paginator, AccountRec rec)
		{
			// The mask check runs before any transaction query, so skipped accounts cost no entry
			// loads.
			if(! GlLogic.MaskPasses(criteria.Mask, rec.Account))
				return;

			// Uses the stored year totals, not the date range. An account with yearly activity but
			// no entries in the range is still printed.
			if(! criteria.AccountsWithoutTxns)
				if(this.accountHasZeroTxnsInYear(rec))
					return;

			List<EntryRec> periodTxnsBeforeBound	= new List<EntryRec>();
			List<EntryRec> insideBoundsTxns			= new List<EntryRec>();
			
			this.loadAccountTxns(rec, periodTxnsBeforeBound, insideBoundsTxns);

			decimal metaf_credit, metaf_debit;
			this.calculateMetafNumbers(rec, periodTxnsBeforeBound, out metaf_credit, out metaf_debit);

			decimal account_txn_credit      = 0;
			decimal account_txn_debit       = 0;
			// The running totals start from the carry-forward. This means every date line shows
			// cumulative figures since the opening balance.
			decimal account_progr_credit    = metaf_credit;
			decimal account_progr_debit     = metaf_debit;
			
			paginator.AddString(rec.Account,        15, HorizontalAlignment.Left);
			paginator.AddString(rec.Description,    35, HorizontalAlignment.Left);
			paginator.LineFinished(rec);

			paginator.SeparatorLine(false);

			paginator.AddEmptyCell(  8);
			paginator.AddString("Από μεταφορά",  42, HorizontalAlignment.Left);

			paginator.AddEmptyCell(  15 );
			paginator.AddEmptyCell(  15 );
			paginator.AddDecimal(metaf_credit,   15, 2);
			paginator.AddDecimal(metaf_debit,    15, 2);
			// The balance column is credit minus debit. For example, a carry-forward of 100 credit
			// and 40 debit shows 60.
			paginator.AddDecimal(metaf_credit - metaf_debit,    15, 2);
			paginator.LineFinished();

			decimal date_txn_credit = decimal.Zero;
			decimal date_txn_debit  = decimal.Zero;

			for(int i = 0; i < insideBoundsTxns.Count; ++i) {
				EntryRec txn = insideBoundsTxns[i];

				// Entries arrive ordered by rdate, so all entries of one date are adjacent.
				// date_txn_* then sums just that run.
				date_txn_credit += txn.Credit;
				date_txn_debit  += txn.Debit;

				account_progr_credit += txn.Credit;
				account_progr_debit  += txn.Debit;

				account_txn_credit += txn.Credit;
				account_txn_debit  += txn.Debit;

				bool lastTxnForDate;

				// A date's line is printed after the last entry of its run. For dates D1, D1, D2,
				// lines are printed at index 1 (D1 total) and index 2 (D2).
				if(i == insideBoundsTxns.Count - 1)
					lastTxnForDate = true;
				else
					lastTxnForDate = insideBoundsTxns[i+1].Date != txn.Date;

				if(lastTxnForDate) {

					// With ShowTotalsOnly, the date sums are still accumulated and reset. Only the
					// lines are suppressed, so the account totals stay correct.
					if(! criteria.ShowTotalsOnly) {
						paginator.AddDate(txn.Date,             8);
						paginator.AddEmptyCell(                42);
						paginator.AddDecimal(date_txn_credit,   15, 2);
						paginator.AddDecimal(date_txn_debit,    15, 2);
						paginator.AddDecimal(account_progr_credit, 15, 2);
						paginator.AddDecimal(account_progr_debit, 15, 2);
						paginator.AddDecimal(account_progr_credit - account_progr_debit, 15, 2);
						paginator.LineFinished();
					}

					date_txn_credit = date_txn_debit = decimal.Zero;
				}
			}

			paginator.AddEmptyCell(8);
			paginator.AddString("Σύνολα λογαριασμού", 42, HorizontalAlignment.Left);
			paginator.AddDecimal(account_txn_credit, 15, 2);
			paginator.AddDecimal(account_txn_debit, 15, 2);
			paginator.AddDecimal(account_progr_credit,15, 2);
			paginator.AddDecimal(account_progr_debit, 15, 2);
			paginator.AddDecimal(account_progr_credit - account_progr_debit, 15, 2);
			paginator.LineFinished();
			paginator.SeparatorLine(false);

			// Grand totals take the progressive figures. That way they include every account's
			// carry-forward as well as its range movements.
			grand_total_txn_credit     += account_txn_credit;
			grand_total_txn_debit      += account_txn_debit;
			grand_total_progr_credit   += account_progr_credit;
			grand_total_progr_debit    += account_progr_debit;
		}

		private void loadAccountTxns(AccountRec rec, List<EntryRec> periodTxnsBeforeBound, List<EntryRec> insideBoundsTxns)
		{
			// In this mode there are no date bounds. Every entry of the account whose type matches
			// isolOnlyEntriesFilter is loaded as in-range, and the before-range list is emptied.
			if(criteria.IsologEntriesOnly)
			{
				periodTxnsBeforeBound.Clear();

				string filter = database.Entries.Database.Driver.EscapeLike
					(rec.Account, false, true, false);

				// Entries are matched by account code through LIKE on rlogcode, using the driver's
				// escaping of the code.
				filter = "rlogcode LIKE " + filter;

				if(isolOnlyEntriesFilter.Length > 0)
					filter += " AND " + isolOnlyEntriesFilter;

				database.Entries.LoadMany(filter, "rdate", null, insideBoundsTxns, 0);
				return;
			}

			string beforeFilter = database.Entries.Database.Driver.EscapeLike
				(rec.Account, false, true, false);
			string inBoundsFilter = beforeFilter;
			
			beforeFilter = "rlogcode LIKE " + beforeFilter;
			inBoundsFilter = "rlogcode LIKE " + inBoundsFilter;

			// The before-range list covers entries from the start of the start date's period up
			// to, but not including, FromDate.
			beforeFilter += " AND rdate >= " + database.Driver.FormatDate(this.fromDate_period.Start);
			beforeFilter += " AND rdate < "  + database.Driver.FormatDate(this.criteria.FromDate);

			// The in-range list uses FromDate and ToDate inclusive.
			inBoundsFilter += " AND rdate >= " + database.Driver.FormatDate(this.criteria.FromDate);
			inBoundsFilter += " AND rdate <= " + database.Driver.FormatDate(this.criteria.ToDate);

			// Entry types flagged PaPar06 are left out of both lists.
			if(nonApogEntriesFilter.Length > 0) {
				beforeFilter    += " AND " + nonApogEntriesFilter;
				inBoundsFilter  += " AND " + nonApogEntriesFilter;
			}

			database.Entries.LoadMany(beforeFilter, "rdate", null, periodTxnsBeforeBound, 0);
			database.Entries.LoadMany(inBoundsFilter, "rdate", null, insideBoundsTxns, 0);
		}

		/// <summary>
		/// Adds ApogXre/ApogPis, slots 1 to 12 and slot 25. Credit and debit are tested separately,
		/// and the result is true only when both sums are zero.
		/// </summary>
		private bool accountHasZeroTxnsInYear(AccountRec rec)
		{
			decimal t_credit = decimal.Zero;
			decimal t_debit  = decimal.Zero;

			t_credit += rec.ApogXre;
			t_debit  += rec.ApogPis;

			for(int i = 1; i <= 12; ++i) {
				t_credit += rec.CreditGet(i);
				t_debit  += rec.DebitGet(i);
			}

			t_credit += rec.CreditGet(25);
			t_debit  += rec.DebitGet(25);

			return t_credit == decimal.Zero && t_debit == decimal.Zero;
		}

		private void calculateMetafNumbers(AccountRec rec, List<EntryRec> periodTxnsBeforeBound, out decimal metaf_credit, out decimal metaf_debit)
		{
			metaf_credit = decimal.Zero;
			metaf_debit  = decimal.Zero;

			// The opening amounts from ApogXre and ApogPis always form the base of the
			// carry-forward.
			metaf_credit += rec.ApogXre;
			metaf_debit  += rec.ApogPis;

			if(criteria.IsologEntriesOnly)
			{
				// Here all twelve monthly slots count as carried forward, but slot 25 does not.
				// periodTxnsBeforeBound was emptied by loadAccountTxns and is ignored.
				for(int i = 1; i <= 12; ++i) {
					metaf_credit += rec.CreditGet(i);
					metaf_debit  += rec.DebitGet(i);
				}
				return;
			}

			// Only periods wholly before the start date's period are taken from stored slots. If
			// FromDate lies in period 3, slots 1 and 2 are added.
			for(int i = 1; i < this.fromDate_period_num_one_based; ++i) {
				metaf_credit += rec.CreditGet(i);
				metaf_debit  += rec.DebitGet(i);
			}

			// The part of the start date's period before FromDate comes from the actual entries,
			// since the slot holds the whole period.
			foreach(EntryRec txn in periodTxnsBeforeBound) {
				metaf_credit += txn.Credit;
				metaf_debit  += txn.Debit;
			}
		}

		private void printGrandTotals(R paginator)
		{
			paginator.SeparatorLine(true);
			paginator.AddEmptyCell(8);
			paginator.AddString("Γενικά σύνολα",  42, HorizontalAlignment.Left);
			paginator.AddDecimal(grand_total_txn_credit, 15, 2);
			paginator.AddDecimal(grand_total_txn_debit, 15, 2);
			paginator.AddDecimal(grand_total_progr_credit,15, 2);
			paginator.AddDecimal(grand_total_progr_debit, 15, 2);
			paginator.AddDecimal(grand_total_progr_credit - grand_total_progr_debit, 15, 2);
			paginator.LineFinished();
			paginator.SeparatorLine(true);
		}
		
		#region Criteria class
		/// <summary>
		/// Criteria exposes the account range, description range, mask, a single degree, the date
		/// range and three flags. Only the first three of these, plus the degree, go into SQL; the
		/// rest are read as properties by the report.
		/// </summary>
		public class Criteria: BaseCriteria
		{
			private LookupRangeCriterio acntCrit;
			private LookupRangeCriterio descrCrit;
			private StringCriterio maskCrit;
			private DateRangeCriterio dateCrit;
			private IntegerCriterio degreeCrit;

			public Criteria(GlDatabase database, string caption)
				: base(database, caption, "genikoKatholikoReport")
			{
				this.acntCrit = new LookupRangeCriterio("Λογαριασμός", "Account", database.Accounts,
					"GLACNT", 15,
					"GLDESC", 30,
					null, true);

				this.descrCrit = new LookupRangeCriterio("Περιγραφή", "Description", database.Accounts,
					"GLDESC", 30, null, 0, null, true);

				this.maskCrit = new StringCriterio("Μάσκα", "Mask", 15,
					GlLogic.GetDefaultMask() );

				this.degreeCrit = new IntegerCriterio("Βαθμός (1-5)", "Degree", 3, 1);

				// The range defaults to the year's month start for -1 through the year's today.
				this.dateCrit = new DateRangeCriterio("Ημερομηνία", "Date",
					database.Year.GetStartOfMonth(-1),
					database.Year.GetToday() );

				this.criteria.Add( acntCrit );
				this.criteria.Add( descrCrit );
				this.criteria.Add( maskCrit );
				this.criteria.Add( degreeCrit );
				this.criteria.Add( dateCrit );
				this.criteria.Add( new GapCriterio() );

				this.Criteria.Add( new BooleanCriterio("Λογαριασμοί χωρίς κίνηση", "AccountsWithoutTxns", true) );
				this.Criteria.Add( new BooleanCriterio("Εμφάνιση μόνο συνόλων", "ShowTotalsOnly", false) );
				this.Criteria.Add( new BooleanCriterio("Εγγραφές ισολογισμού μόνο", "IsologEntriesOnly", false) );
			}
			
			public string Mask {
				get { return Cv.ToString(this["Mask"]); }

				set { this["Mask"] = value; }
			}
	
			public DateTime FromDate {
				// Reads the "DateFrom" key. Prepare looks up the accounting period from this
				// value.
				get { return Cv.ToDateTime(this["DateFrom"]); }
			}
			public DateTime ToDate {
				get { return Cv.ToDateTime(this["DateTo"]); }
			}
			public bool AccountsWithoutTxns {
				get { return Cv.ToBool(this["AccountsWithoutTxns"]); }
			}
			public bool ShowTotalsOnly {
				get { return Cv.ToBool(this["ShowTotalsOnly"]); }
			}
			public bool IsologEntriesOnly {
				get { return Cv.ToBool(this["IsologEntriesOnly"]); }
			}
			public int Degree {
				get { return Cv.ToInteger(this["Degree"]); }
			}

			protected override string onGetSqlFilter()
			{
				var l = new List<string> {
					acntCrit.GetSqlFilter(    this.Database.Driver, this, "GLACNT"  ),
					descrCrit.GetSqlFilter(   this.Database.Driver, this, "GLDESC"  ),
					"GLDEGR = " + this.Database.Driver.FormatString(this.Degree.ToString())
				};
				return SqlSyntax.And(l);
			}
		}
		#endregion
	}
}

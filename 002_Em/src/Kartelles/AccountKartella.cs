/*
 * Builds the ledger of one account between a from date and a to date across the year sources of a
 * company, together with the totals that come before the from date. LoadData drives the work for
 * each year: loadEntries merges four table queries, the entries at or after fromDate join the
 * inherited entries collection, and for the first year only the earlier ones and the account
 * record's monthly sums feed priorTotals and pay_delay. Each year ends with
 * removeNonAppearingEntries, which both uses and fills the behaviour cache that updatePriorTotals
 * also fills.
 */
using System;
using System.Collections.Generic;
using EvriRio;

namespace Em.Kartelles
{
	public class AccountKartella : KartellaBase
	{
		private string accountCode;
		/// <summary>
		/// Before-period and progressive sums; LoadData resets it, then updatePriorTotals adds to
		/// it for the first year source only.
		/// </summary>
		private CreditDebitTotals priorTotals = new CreditDebitTotals();
		/// <summary>
		/// Sum of balance times days, read through PayDelay; it is only ever added to, in
		/// updatePriorTotals.
		/// </summary>
		private decimal pay_delay;

		public AccountKartella(KartellaCompanySource companySource, string accountCode, DateTime fromDate, DateTime toDate) : 
			base(companySource, fromDate, toDate)
		{
			this.accountCode = accountCode;
		}

		/// <summary>
		/// The cache is passed in so that a behaviour built for one entry is reused for later
		/// entries it matches, across years too; both the prior totals and the filtering draw on
		/// it.
		/// </summary>
		public void LoadData(KartellaTxnBehaviourCache behaviourCache)
		{
			this.priorTotals.Reset();
			this.entries.Clear();
			foreach (KartellaCompanyYearSource yearSource in this.companySource.YearSources)
			{
				// Years with no open database, or with no record for this account, are skipped;
				// an exception inside a year goes on to the caller, since that year's entries are
				// already merged but not yet filtered.
				if (yearSource.Database == null) continue;
				try
				{
					AccountRec accountRec = (AccountRec) yearSource.Database.Accounts.LoadRec(this.accountCode);
					if (accountRec == null) continue;

					// The query starts at the first of fromDate's month, because the monthly sums
					// in updatePriorTotals cover only whole months. For example, a fromDate of 15
					// Mar loads from 1 Mar, and 1–14 Mar becomes the earlier set below; a MinValue
					// fromDate means no lower bound.
					DateTime loadEntriesFromDate = (this.fromDate == DateTime.MinValue ? DateTime.MinValue : 
						QuarofenDate.StartOfMonth(this.fromDate));
					KartellaEntriesCollection totalEntries = this.loadEntries(yearSource.Database, loadEntriesFromDate, 
						this.toDate);
					KartellaEntriesCollection entriesEarlierThanDateFrom = totalEntries.GetEntriesEarlierThan(this.fromDate);
					KartellaEntriesCollection entriesLaterOrAtOfDateFrom = totalEntries.GetEntriesAtOrLaterOf(this.fromDate);
					this.entries.MergeWith(entriesLaterOrAtOfDateFrom);

					// Only the first year source contributes opening amounts, monthly sums and
					// pre-fromDate entries to priorTotals.
					if (yearSource.IsFirstYear)
					{
						this.updatePriorTotals(yearSource.Database, accountRec, entriesEarlierThanDateFrom, 
							behaviourCache);
					}

					// This runs over the whole merged list after each year, so entries from
					// earlier years are checked again; entries already in the cache skip the
					// record lookup.
					this.removeNonAppearingEntries(yearSource.Database, this.entries, behaviourCache);
				}
				catch
				{
					throw;
				}
			}
		}
 
		/// <summary>
		/// Queries the four tables for this account within the date range and merges the results
		/// into one collection. The first three are bounded and ordered by CASHDATE, the last by
		/// INVDTE.
		/// </summary>
		protected KartellaEntriesCollection loadEntries(EmDatabase database, DateTime fromDate,	DateTime toDate)
		{
			// Only the second and third queries drop rows whose CASH_AMOUNT is zero.
			string cashAmountExtraFilter = "`CASH_AMOUNT` <> 0";

			KartellaEntriesCollection incomes = this.loadEntriesFromTable(database, "ecmast", "ACNTNO", this.accountCode,
				"CASHDATE", fromDate, toDate, string.Empty, "CASHDATE,CASHCODE,SEIRA,NUMBER");
			
			KartellaEntriesCollection recsDebits = this.loadEntriesFromTable(database, "arcasr", "ACNTNO", this.accountCode,
				"CASHDATE", fromDate, toDate, cashAmountExtraFilter, "CASHDATE,CASHCODE,SEIRA,NUMBER");

			KartellaEntriesCollection recsCredits = this.loadEntriesFromTable(database, "apcass", "ACNTNO", this.accountCode,
				"CASHDATE", fromDate, toDate, cashAmountExtraFilter, "CASHDATE,CASHCODE,SEIRA,NUMBER");
			
			KartellaEntriesCollection txns = this.loadEntriesFromTable(database, "axmast", "ACNTNO", this.accountCode,
				"INVDTE", fromDate, toDate, string.Empty, "INVDTE,INVCODE,SEIRA,INVNO");

			KartellaEntriesCollection retval = new KartellaEntriesCollection();

			retval.MergeWith(incomes);
			retval.MergeWith(recsDebits);
			retval.MergeWith(recsCredits);
			retval.MergeWith(txns);

			return retval;
		}

		private KartellaEntriesCollection loadEntriesFromTable(EmDatabase database, string tableName, 
			string personCodeFieldName, string accountCode, string dateFieldName, DateTime fromDate, DateTime toDate, 
			string extraFilter, string order)
		{
			// Builds an AND-joined WHERE clause from the account code, the optional date bounds
			// and the optional extra filter. It then loads the rows in the given order and wraps
			// each one as an AccountKartellaEntry.
			List<string> keyList = new List<string>();
			keyList.Add(personCodeFieldName + " = " + database.Driver.FormatString(accountCode));
			
			if (fromDate != DateTime.MinValue)
			{
				// Moves back to the first of the month: for 15 Mar, AddDays(-15 + 1) gives 1 Mar.
				DateTime startOfDbSelection = fromDate.AddDays(-1 * fromDate.Day + 1);
				keyList.Add(dateFieldName + " >= " + database.Driver.FormatDate(startOfDbSelection));
			}

			// A MinValue toDate leaves the upper bound open.
			if (toDate != DateTime.MinValue)
			{
				keyList.Add(dateFieldName + " <= " + database.Driver.FormatDate(toDate));
			}

			if (!(extraFilter == null || extraFilter.Length == 0))
			{
				keyList.Add(extraFilter);
			}

			string whereClause = SqlSyntax.And(keyList);
			Table table = database.GetTable(tableName);
			
			ModelList list;
			// A failed load gives an empty list, so that table adds no entries instead of stopping
			// the whole ledger.
			try
			{
				list = table.LoadMany(whereClause, order);
			}
			catch
			{
				list = new ModelList();
			}

			KartellaEntriesCollection entriesCollection = new KartellaEntriesCollection();
			foreach (object model in list)
			{
				AccountKartellaEntry entry = new AccountKartellaEntry((Record) model);
				entriesCollection.Add(entry);
			}

			return entriesCollection;
		}

		/// <summary>
		/// Drops the entries whose behaviour says they do not appear on the ledger. On first sight
		/// of an entry it builds the behaviour from the entry's invoice-type record and caches it.
		/// </summary>
		protected virtual void removeNonAppearingEntries(EmDatabase database, KartellaEntriesCollection entries, KartellaTxnBehaviourCache behaviourCache)
		{
			for (int i=0; i<entries.Count; i++)
			{
				AccountKartellaEntry entry = (AccountKartellaEntry) entries[i];

				if (!behaviourCache.Contains(entry))
				{
					ArtablRec ar = (ArtablRec) entry.InvCodeSubTable.LoadRec(entry.InvCode);
					behaviourCache.Put(entry, new AccountKartellaTxnBehaviour(entry.EntryType, ar));
				}
                 
				if (!((AccountKartellaTxnBehaviour) behaviourCache.Get(entry)).onKartelles)
				{
					entries.RemoveAt(i);
					// Stepping the index back after RemoveAt keeps the element that slid into
					// position i from being skipped.
					--i;
				}
			}
		}

		/// <summary>
		/// Adds, in this order, the account record's opening debit and credit, then one pair of
		/// monthly sums for each whole month before fromDate, then the earlier entries of
		/// fromDate's own month. The pay delay is taken between the second and third steps.
		/// </summary>
		private void updatePriorTotals(EmDatabase database, AccountRec accountRec, KartellaEntriesCollection 
			previousEntries, KartellaTxnBehaviourCache behaviourCache)
		{
			this.priorTotals.UpdateBeforePeriod(accountRec.ApXrevsh, accountRec.ApPistvsh);
			
			decimal debitAmt, creditAmt;
			// For a fromDate in March, monthsBefore is 2: slots 0 and 1 of Ypoloipa give the
			// debits and slots 12 and 13 the credits. A MinValue fromDate has Month 1, so no
			// months are added.
			int monthsBefore = this.fromDate.Month - 1;
			int beginIndex = 0;
			int endIndex = 12;

			for (int i = 0; i < monthsBefore; i++)
			{
				debitAmt = QuarofenStr.GetMonthlySum(accountRec.Ypoloipa, i + beginIndex);
				creditAmt = QuarofenStr.GetMonthlySum(accountRec.Ypoloipa, i + endIndex);
				this.priorTotals.UpdateBeforePeriod(debitAmt, creditAmt);
			}

			// Pay delay

			DateTime startDate = new DateTime(this.toDate.Year, 1, 1);
			// This uses the before-period fields of priorTotals: the opening amounts and whole
			// months before fromDate added above.
			decimal balance = priorTotals.BeforePeriodBalance;
			// Example: a balance of 1000 with a toDate of 31 Mar in a non-leap year adds 1000 *
			// 89.
			this.pay_delay += balance * (this.toDate - startDate).Days;

			foreach (AccountKartellaEntry entry in previousEntries)
			{
				// An entry with no invoice-type record is skipped here and nothing is cached for
				// it.
				if (!behaviourCache.Contains(entry))
				{
					ArtablRec ar = (ArtablRec) entry.InvCodeSubTable.LoadRec(entry.InvCode);
					if (ar == null) continue;
					behaviourCache.Put(entry, new AccountKartellaTxnBehaviour(entry.EntryType, ar));
				}
                            
				AccountKartellaTxnBehaviour behaviourObj = (AccountKartellaTxnBehaviour) behaviourCache.Get(entry);
				
				if (behaviourObj.onKartelles)
				{
					// The amount is rounded to 2 places and multiplied by the behaviour's sign. It
					// goes in the debit column when inXreColumn is set and in credit otherwise;
					// for example, 12.50 with sign -1 outside the debit column adds -12.50 credit.
					decimal entryAmount = QuarofenMath.Round(entry.Amount, 2);
					decimal debit = 0;
					decimal credit = 0;

					if (behaviourObj.inXreColumn)
					{
						debit = entryAmount * behaviourObj.sign;
					}
					else
					{
						credit = entryAmount * behaviourObj.sign;
					}

					this.priorTotals.UpdateBeforePeriod(debit, credit);
				}
			}
		}

		public CreditDebitTotals PriorTotals
		{
			get { return this.priorTotals; }
		}

		public decimal PayDelay
		{
			get { return this.pay_delay; }
		}
	}
}

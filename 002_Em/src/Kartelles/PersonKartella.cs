using System;
using System.Collections.Generic;
using EvriRio;

namespace Em.Kartelles
{
	/// <summary>
	/// Ledger card for one customer or supplier across the fiscal years of a company: invoices
	/// and cash records, with opening totals and a pay-delay figure.
	/// </summary>
	public class PersonKartella : KartellaBase
	{
		private string personCode;
		private bool isCustomer;
		private CreditDebitTotals priorTotals = new CreditDebitTotals();
		private decimal pay_delay;

		public PersonKartella(KartellaCompanySource companySource, string personCode, DateTime fromDate, DateTime toDate, bool isCustomer) :
			base(companySource, fromDate, toDate)
		{
			this.personCode = personCode;
			this.isCustomer = isCustomer;
		}

		/// <summary>
		/// Totals and entries are cleared first so that calling LoadData again does not
		/// double-count.
		/// </summary>
		public void LoadData(KartellaTxnBehaviourCache behaviourCache)
		{
			this.priorTotals.Reset();
			this.entries.Clear();
			foreach (KartellaCompanyYearSource yearSource in this.companySource.YearSources)
			{
				// Years with no open database, or with no record for this person, are skipped;
				// any exception inside a year drops that year.
				if (yearSource.Database == null) continue;
				try
				{
					Table personsTable = this.isCustomer ? (Table) yearSource.Database.Customers : yearSource.Database.Vendors;
					PersonRec personRec = (PersonRec) personsTable.LoadRec(new PrimaryKey(this.isCustomer ? "CUSTNO" : "VENDNO", this.personCode));
					if (personRec == null) continue;

					// Loading starts at the first of the month because the monthly balances stored
					// on the person cover whole earlier months; the rest of that month up to
					// fromDate is added entry by entry.
					DateTime loadEntriesFromDate = (this.fromDate == DateTime.MinValue ? DateTime.MinValue :
						QuarofenDate.StartOfMonth(this.fromDate));
					KartellaEntriesCollection totalEntries = this.loadEntries(yearSource.Database, loadEntriesFromDate,
						this.toDate);
					KartellaEntriesCollection entriesEarlierThanDateFrom = totalEntries.GetEntriesEarlierThan(this.fromDate);
					KartellaEntriesCollection entriesLaterOrAtOfDateFrom = totalEntries.GetEntriesAtOrLaterOf(this.fromDate);
					this.entries.MergeWith(entriesLaterOrAtOfDateFrom);

					// Opening totals come only from the first year.
					if (yearSource.IsFirstYear)
					{
						this.updatePriorTotals(yearSource.Database, personRec, entriesEarlierThanDateFrom,
							behaviourCache);
					}

					this.removeNonAppearingEntries(yearSource.Database, this.entries, behaviourCache);
				}
				catch (Exception ex)
				{
					QuarofenLog.Error("Exception when PersonKartella loading from year source " + ex.ToString());
				}
			}
		}

		protected KartellaEntriesCollection loadEntries(EmDatabase database, DateTime fromDate, DateTime toDate)
		{
			string personCodeFieldName = this.isCustomer ? "CUSTNO" : "VENDNO";

			KartellaEntriesCollection invoices = this.loadEntriesFromTable(database, this.isCustomer ? "armast" : "apmast",
				personCodeFieldName, "INVDTE", fromDate, toDate, "INVDTE,INVCODE,SEIRA,INVNO");

			KartellaEntriesCollection cash = this.loadEntriesFromTable(database, this.isCustomer ? "arcasr" : "apcass",
				personCodeFieldName, "CASHDATE", fromDate, toDate, "CASHDATE,CASHCODE,SEIRA,NUMBER");

			KartellaEntriesCollection retval = new KartellaEntriesCollection();

			retval.MergeWith(invoices);
			retval.MergeWith(cash);

			return retval;
		}

		private KartellaEntriesCollection loadEntriesFromTable(EmDatabase database, string tableName,
			string personCodeFieldName, string dateFieldName, DateTime fromDate, DateTime toDate, string order)
		{
			List<string> keyList = new List<string>();
			keyList.Add(personCodeFieldName + " = " + database.Driver.FormatString(this.personCode));

			if (fromDate != DateTime.MinValue)
			{
				DateTime startOfDbSelection = fromDate.AddDays(-1 * fromDate.Day + 1);
				keyList.Add(dateFieldName + " >= " + database.Driver.FormatDate(startOfDbSelection));
			}

			if (toDate != DateTime.MinValue)
			{
				keyList.Add(dateFieldName + " <= " + database.Driver.FormatDate(toDate));
			}

			string whereClause = SqlSyntax.And(keyList);
			Table table = database.GetTable(tableName);

			ModelList list;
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
				entriesCollection.Add(new PersonKartellaEntry((Record) model));
			}

			return entriesCollection;
		}

		protected virtual void removeNonAppearingEntries(EmDatabase database, KartellaEntriesCollection entries, KartellaTxnBehaviourCache behaviourCache)
		{
			for (int i=0; i<entries.Count; i++)
			{
				PersonKartellaEntry entry = (PersonKartellaEntry) entries[i];

				if (!behaviourCache.Contains(entry))
				{
					ArtablRec ar = (ArtablRec) entry.InvCodeSubTable.LoadRec(entry.InvCode);
					behaviourCache.Put(entry, new PersonKartellaTxnBehaviour(entry.EntryType, ar));
				}

				if (!((PersonKartellaTxnBehaviour) behaviourCache.Get(entry)).onKartelles)
				{
					entries.RemoveAt(i);
					--i;
				}
			}
		}

		private void updatePriorTotals(EmDatabase database, PersonRec personRec, KartellaEntriesCollection
			previousEntries, KartellaTxnBehaviourCache behaviourCache)
		{
			this.priorTotals.UpdateBeforePeriod(personRec.ApXrevsh, personRec.ApPistvsh);

			// Customer debits and supplier credits sit in slots 0 to 11, the other side in 12 to
			// 23 (PersonPostingStrategy).
			int monthsBefore = this.fromDate.Month - 1;
			int debitIndex = this.isCustomer ? 0 : 12;
			int creditIndex = this.isCustomer ? 12 : 0;

			for (int i = 0; i < monthsBefore; i++)
			{
				decimal debitAmt = QuarofenStr.GetMonthlySum(personRec.Ypoloipa, i + debitIndex);
				decimal creditAmt = QuarofenStr.GetMonthlySum(personRec.Ypoloipa, i + creditIndex);
				this.priorTotals.UpdateBeforePeriod(debitAmt, creditAmt);
			}

			foreach (PersonKartellaEntry entry in previousEntries)
			{
				if (!behaviourCache.Contains(entry))
				{
					ArtablRec ar = (ArtablRec) entry.InvCodeSubTable.LoadRec(entry.InvCode);
					if (ar == null) continue;
					behaviourCache.Put(entry, new PersonKartellaTxnBehaviour(entry.EntryType, ar));
				}

				PersonKartellaTxnBehaviour behaviourObj = (PersonKartellaTxnBehaviour) behaviourCache.Get(entry);

				if (behaviourObj.onKartelles)
				{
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

			// The opening balance counts as outstanding from the start of toDate's year.
			DateTime startDate = new DateTime(this.toDate.Year, 1, 1);
			this.pay_delay += this.priorTotals.BeforePeriodBalance * (this.toDate - startDate).Days;
		}

		/// <summary>
		/// Adds one entry to the pay-delay figure: its balance effect (debit minus credit) times
		/// the days from the entry to toDate.
		/// </summary>
		public void CalculateDosQuarofenMeanTimeToPay(PersonKartellaEntry entry, decimal debit, decimal credit, DateTime toDate)
		{
			this.pay_delay += (debit - credit) * (toDate - entry.InvDate).Days;
		}

		public CreditDebitTotals PriorTotals
		{
			get { return this.priorTotals; }
		}
	}
}

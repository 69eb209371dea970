/*
 * Prints a ledger listing per account over a date range, across one or more selected companies.
 * Prepare fixes the dates and caption, collects the distinct account numbers or grouping codes to
 * report on, builds per-company sources and total accumulators, and opens the source databases.
 * onRun walks those codes; for each company and matching account it prints a carried-forward line,
 * one line per in-period entry with running figures, and the account totals. onAfterRun then
 * closes the databases. Each printed entry updates five accumulators at once: account, grouping
 * code, grouping code per company, company, and grand totals.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;

#pragma warning disable 1591

namespace Em
{
	internal class AccountsKartellesReport : EmReportBase
	{
		#region Criteria

		public class Criteria : BaseCriteriaAccounts
		{
			/// <summary>
			/// Kept so that SetForSpecificAccount can write this criterion's keys through its
			/// VariableName.
			/// </summary>
			private DateRangeCriterio dateCrit;
			private MultiSelectList companiesList;


			public Criteria(EmDatabase database, string caption)
			 : base(database, caption, "accountsKartelles")
			{
				dateCrit = new DateRangeCriterio("Ημερομηνία", "Date", QuarofenDate.StartOfMonth(DateTime.Today), DateTime.Today);
				this.criteria.Add(dateCrit);

				// companies criteria
				companiesList = database.Environment.RootTables.UserCmps.GetUserAccessibleCompanies(database.Environment.User);
				// Only companies the current user may access are listed, and the current company
				// is preselected.
				companiesList.SetSelectedIdsString(database.Environment.Company.Id);
				this.criteria.Add(new MultiSelectCriterio("Εταιρίες", "Companies", 30, companiesList));

				this.criteria.Add(new GapCriterio());
				this.criteria.Add(new BooleanCriterio("Λογαριασμοί χωρίς κίνηση", "AccountsWithoutTxns", true));
				this.criteria.Add(new BooleanCriterio("Λογαριασμοί με μηδενικό υπόλοιπο", "AccountsWithZeroBalance", true));
				this.criteria.Add(new BooleanCriterio("Αλλαγή σελίδας ανά λογαριασμό", "NewPagePerAccount", false));
				this.criteria.Add(new BooleanCriterio("Ομαδοποίηση και σύνολα ανά κωδικό ομαδοποίησης", "GroupByCommonCode", false));
			}

			public string Companies
			{
				get { return Cv.ToString(this["Companies"]); }
			}

			/// <summary>
			/// True when the selected-companies string is longer than two characters; it measures
			/// the string, not a count of ids.
			/// </summary>
			public bool IsMultiCompany
			{
				get { return (Companies.Length > 2); }
			}

			public bool GroupByCommonCode
			{
				get { return Cv.ToBool(this["GroupByCommonCode"]); }
			}

			public bool AccountsWithoutTxns
			{
				get { return Cv.ToBool(this["AccountsWithoutTxns"]); }
			}

			public bool AccountsWithZeroBalance
			{
				get { return Cv.ToBool(this["AccountsWithZeroBalance"]); }
			}

			public bool NewPagePerAccount
			{
				get { return Cv.ToBool(this["NewPagePerAccount"]); }
			}

			public DateTime FromDate
			{
				get { return Cv.ToDateTime(this["DateFrom"]); }
			}

			public DateTime ToDate
			{
				get { return Cv.ToDateTime(this["DateTo"]); }
			}

			/// <summary>
			/// Used by Prepare when both dates are unset, giving the whole year.
			/// </summary>
			public void SetDatesToYear(Year year)
			{
				this["DateFrom"] = year.GetStartOfYear();
				this["DateTo"] = year.GetEndOfYear();
			}

			/// <summary>
			/// When grouping, accounts with an empty COMMON_CODE are excluded. A base filter X
			/// becomes X AND COMMON_CODE &lt;&gt; '', and an empty base filter becomes just that
			/// condition.
			/// </summary>
			protected override string onGetSqlFilter()
			{
				string filter = base.onGetSqlFilter();

				if (this.GroupByCommonCode)
				{
					if (filter.Length > 0)
						filter += " AND ";
					filter += "COMMON_CODE <> ''";
				}
				return filter;
			}

			/// <summary>
			/// Narrows the criteria to one account number in one company over a full year. The code
			/// criterion is set to equality, the company list to a single id, and both the
			/// Value1/Value2 and From/To keys of the date criterion are written.
			/// </summary>
			public void SetForSpecificAccount(string acntNo, string companyId, Year year)
			{
				this[this.codeCrit.VariableName + "Operator"] = LookupRangeOperator.IsEqual.ToString();
				this[this.codeCrit.VariableName + "Value1"] = acntNo;

				companiesList.SetSelectedIdsString(companyId);

				this[this.dateCrit.VariableName + "Operator"] = DateRangeOperator.FromTo;
				this[this.dateCrit.VariableName + "Value1"] = year.GetStartOfYear();
				this[this.dateCrit.VariableName + "Value2"] = year.GetEndOfYear();
				this[this.dateCrit.VariableName + "From"] = year.GetStartOfYear();
				this[this.dateCrit.VariableName + "To"] = year.GetEndOfYear();
			}
		}

		#endregion
		#region Report

		/// <summary>
		/// Created in Prepare and shared by every account and company for the whole run, so each
		/// entry's behaviour is built only once.
		/// </summary>
		private Em.Kartelles.KartellaTxnBehaviourCache behaviourCache;
		private Em.Kartelles.KartellaSources	sources;
		private Em.Kartelles.CreditDebitTotals	grandTotals;
		/// <summary>
		/// Keyed by the company ids in the Companies string. It is indexed by each company source's
		/// Id, so every source company must be among the keys or the indexer throws.
		/// </summary>
		private Dictionary<string, Em.Kartelles.CreditDebitTotals>	totalsPerCompany;
		/// <summary>
		/// Reset at the start of each grouping code, while totalsPerCommonCodePerCompany is reset
		/// for each company within that code.
		/// </summary>
		private Em.Kartelles.CreditDebitTotals	totalsPerCommonCode;
		private Em.Kartelles.CreditDebitTotals	totalsPerCommonCodePerCompany;
		/// <summary>
		/// Distinct account numbers, or grouping codes when GroupByCommonCode is on, in the order
		/// given by the criteria's SQL order.
		/// </summary>
		private List<string>				entityCodes;
		private Criteria criteria;


		public AccountsKartellesReport(EmDatabase database)
		 : base(database)
		{
			this.Caption = "Καρτέλλες Λογαριασμών";
		}

		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(this.database, this.Caption);
		}

		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			if (!(criteria is Criteria))
				throw new ArgumentException("Criteria is wrong type");
			this.criteria = (Criteria)criteria;

			// Both dates unset means no range was chosen, so the database's year is used.
			if (this.criteria.FromDate == DateTime.MinValue && this.criteria.ToDate == DateTime.MinValue)
				this.criteria.SetDatesToYear(this.database.Year);

			// Core report
			this.Caption = "Καρτέλλες Λογαριασμών";
			// Date suffixes are added to a caption that was just reset to its base text, so
			// repeated Prepare calls do not stack them.
			if (this.criteria.FromDate != DateTime.MinValue)
				this.Caption += " από " + Cv.ToString(this.criteria.FromDate);
			if (this.criteria.ToDate != DateTime.MinValue)
				this.Caption += " έως " + Cv.ToString(this.criteria.ToDate);

			// Behaviour cache
			this.behaviourCache = new Em.Kartelles.KartellaTxnBehaviourCache();

			// Accounts list
			string dbField = (this.criteria.GroupByCommonCode) ? "COMMON_CODE" : "ACNTNO";
			ModelList accounts = this.database.Accounts.LoadMany(this.criteria.GetSqlFilter(), this.criteria.GetSqlOrder(), dbField);
			
			// ...entity codes
			entityCodes = new List<string>();
			// Several accounts can share a grouping code, so duplicates are dropped while
			// first-seen order is kept.
			foreach (IModel account in accounts)
			{
				string entity = Cv.ToString(account[dbField]);
				if (!entityCodes.Contains(entity))
					entityCodes.Add(entity);
			}

			// Sources
			this.sources = Kartelles.KartellaSourcesFactory.CreateForManyCompanies(this.database.Environment.RootTables,
				this.criteria.Companies, this.criteria.FromDate, this.criteria.ToDate);
			this.grandTotals = new Kartelles.CreditDebitTotals();
			this.totalsPerCompany = new Dictionary<string, Em.Kartelles.CreditDebitTotals>();
			foreach (string company in QuarofenStr.CommaStringToList(this.criteria.Companies))
				this.totalsPerCompany[company] = new Kartelles.CreditDebitTotals();
			this.totalsPerCommonCode = new Kartelles.CreditDebitTotals();
			this.totalsPerCommonCodePerCompany = new Kartelles.CreditDebitTotals();
			// Opened here and closed in onAfterRun, so Prepare must succeed before onRun, and
			// onAfterRun must follow it.
			this.sources.OpenDatabases(this.database.Environment);

			return true;
		}

		/// <summary>
		/// Two header lines over the column widths 8, 15, 30 and then five of 14, which
		/// printTransfer, printTotals and entry lines also use; change them together.
		/// </summary>
		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			base.standardPageHeader(paginator);

			paginator.AddEmptyCell(8);
			paginator.AddEmptyCell(15);
			paginator.AddEmptyCell(30);
			paginator.AddString("Χρέωση", 14, HorizontalAlignment.Right);
			paginator.AddString("Πίστωση", 14, HorizontalAlignment.Right);
			paginator.AddString("Προοδευτική", 14, HorizontalAlignment.Right);
			paginator.AddString("Προοδευτική", 14, HorizontalAlignment.Right);
			paginator.LineFinished();
			
			paginator.AddString("Ημ/νία", 8);
			paginator.AddString("Παραστατικό", 15);
			paginator.AddString("Αιτιολογία", 30);
			paginator.AddString("Περιόδου", 14, HorizontalAlignment.Right);
			paginator.AddString("Περιόδου", 14, HorizontalAlignment.Right);
			paginator.AddString("Χρέωση", 14, HorizontalAlignment.Right);
			paginator.AddString("Πίστωση", 14, HorizontalAlignment.Right);
			paginator.AddString("Υπόλοιπο", 14, HorizontalAlignment.Right);
			paginator.LineFinished();

			paginator.SeparatorLine(false);
		}

		protected override void onRun(IReportPaginator paginator)
		{
			// All accumulators are cleared so that a second run does not add onto the previous
			// one.
			this.grandTotals.Reset();
			this.totalsPerCommonCode.Reset();
			this.totalsPerCommonCodePerCompany.Reset();
			foreach (Em.Kartelles.CreditDebitTotals totals in this.totalsPerCompany.Values)
				totals.Reset();

			for (int i = 0; i < this.entityCodes.Count; i++)
			{
				if (paginator.Canceled)
					return;

				// Integer percent of codes started, e.g. code 3 of 8 gives 37.
				paginator.NotifyProgress((i * 100) / this.entityCodes.Count);
				workOnEntityCode(paginator, this.entityCodes[i]);
				// With NewPagePerAccount, each account number or grouping code ends its page.
				if (this.criteria.NewPagePerAccount)
					paginator.PageFinished();
			}

			// Per-company totals print only when IsMultiCompany is true, before the grand totals
			// that close the report.
			if (this.criteria.IsMultiCompany)
			{
				foreach (Em.Kartelles.KartellaCompanySource companySource in this.sources.CompanySources)
					printTotals(paginator, "Σύνολα εταιρίας " + companySource.Company.Name, this.totalsPerCompany[companySource.Company.Id]);
			}
			printTotals(paginator, "Γενικά Σύνολα", this.grandTotals);

			paginator.ReportFinished();
		}

		protected override void onAfterRun(IReportPaginator paginator)
		{
			base.onAfterRun(paginator);

			// Closes the databases that Prepare opened, after the base handling.
			this.sources.CloseDatabases();
		}

		private void workOnEntityCode(IReportPaginator paginator, string entityCode)
		{
			// In grouping mode the per-code totals are reset and a code heading is printed before
			// the companies are walked.
			if (this.criteria.GroupByCommonCode)
			{
				this.totalsPerCommonCode.Reset();
				paginator.AddString("Κωδικός ομαδοποίησης: " + entityCode, 100);
				paginator.LineFinished();
				paginator.SeparatorLine(false);
			}

			foreach (Em.Kartelles.KartellaCompanySource companySource in this.sources.CompanySources)
				this.workOnEntityOnCompany(paginator, entityCode, companySource);

			if (this.criteria.GroupByCommonCode)
			{
				printTotals(paginator, "Σύνολα κωδικού ομαδοποίησης " + entityCode, this.totalsPerCommonCode);
				paginator.SeparatorLine(false);
			}
		}

		private void workOnEntityOnCompany(IReportPaginator paginator, string entityCode, Em.Kartelles.KartellaCompanySource compSource)
		{
			// Each company is read through its own EmDatabase, opened here and closed and
			// disconnected at the end, once per code and company.
			EmDatabase compDb = new EmDatabase(this.database.Environment, compSource.Company.Id, this.database.Year);
			compDb.OpenDatabase(false);

			// The main database's driver formats the code as a SQL literal, which is matched
			// against COMMON_CODE or ACNTNO.
			string filter = ((this.criteria.GroupByCommonCode) ? "COMMON_CODE" : "ACNTNO")
				+ " = " + this.database.Driver.FormatString(entityCode);

			ModelList accounts = compDb.Accounts.LoadMany(filter, "ACNTNO");
			// A company with no matching account prints nothing, not even its heading.
			if (accounts.Count > 0)
			{
				if (this.criteria.IsMultiCompany)
				{
					this.totalsPerCommonCodePerCompany.Reset();
					paginator.AddString("Εταιρία: " + compSource.Company.Name, 100);
					paginator.LineFinished();
					paginator.SeparatorLine(false);
				}

				foreach (AccountRec accountRec in accounts)
					workOnSpecificAccountOnSpecificCompany(paginator, entityCode, compSource, accountRec);

				if (this.criteria.IsMultiCompany)
				{
					printTotals(paginator, "Σύνολα κωδικού στην εταιρία", this.totalsPerCommonCodePerCompany);
					paginator.SeparatorLine(false);
				}
			}

			compDb.CloseDatabase();
			compDb.Driver.Disconnect();
		}

		private void workOnSpecificAccountOnSpecificCompany(IReportPaginator paginator, string entityCode, Em.Kartelles.KartellaCompanySource compSource, AccountRec accountRec)
		{
			// Find account balance, if user deems it relevant
			if (!this.criteria.AccountsWithZeroBalance)
			{
				// Only when AccountsWithZeroBalance is off: the record's Ypoloipo is read before
				// any entries load, so a zero balance skips the account whatever the dates.
				decimal balance = 0;
				balance = accountRec.Ypoloipo;

				if (balance == 0)
					return;
			}

			// Open kartella source
			Em.Kartelles.AccountKartella kartella = new Em.Kartelles.AccountKartella(compSource, accountRec.AccountNo, this.criteria.FromDate, this.criteria.ToDate);
			// Entries load for the criteria's date range through the shared cache. The check below
			// skips an entry-less account only when AccountsWithoutTxns is off, and it counts all
			// loaded entries, including ones workOnKartellaEntry later leaves out.
			kartella.LoadData(this.behaviourCache);

			// Exclude no txns cases, if user deems it irrelevant
			if (!this.criteria.AccountsWithoutTxns && kartella.Entries.Count == 0)
				return;

			// Print account totals
			paginator.AddString("Λογαριασμός: " + accountRec.AccountNo + " " + accountRec.Company, 100);
			paginator.LineFinished(accountRec);
			// The separator is printed only in plain mode; company and grouping headings already
			// end with their own separator.
			if (!this.criteria.IsMultiCompany && !this.criteria.GroupByCommonCode)
				paginator.SeparatorLine(false);

			// Print kartella totals
			Em.Kartelles.CreditDebitTotals accountTotals = new Em.Kartelles.CreditDebitTotals();
			// The running figures start from the prior totals, so each entry's progressive columns
			// include what was carried forward.
			accountTotals.CopyFrom(kartella.PriorTotals);
			printTransfer(paginator, accountTotals);
			// Carried-forward amounts enter every wider accumulator once per account, before its
			// entries.
			this.totalsPerCommonCode.UpdateBeforePeriod(accountTotals.BeforePeriodDebit, accountTotals.BeforePeriodCredit);
			this.totalsPerCommonCodePerCompany.UpdateBeforePeriod(accountTotals.BeforePeriodDebit, accountTotals.BeforePeriodCredit);
			this.totalsPerCompany[compSource.Company.Id].UpdateBeforePeriod(accountTotals.BeforePeriodDebit, accountTotals.BeforePeriodCredit);
			this.grandTotals.UpdateBeforePeriod(accountTotals.BeforePeriodDebit, accountTotals.BeforePeriodCredit);

			foreach (Em.Kartelles.AccountKartellaEntry entry in kartella.Entries)
				workOnKartellaEntry(paginator, entityCode, accountRec, compSource, kartella, entry, accountTotals);

			printTotals(paginator, "Σύνολα", accountTotals);
			paginator.SeparatorLine(false);
		}

		private void workOnKartellaEntry(IReportPaginator paginator, string entityCode, AccountRec accountRec, Em.Kartelles.KartellaCompanySource compSource, Em.Kartelles.AccountKartella kartella, Em.Kartelles.AccountKartellaEntry entry, Em.Kartelles.CreditDebitTotals accountTotals)
		{
			// Behaviour cache
			EmDatabase db = (EmDatabase)accountRec.Table.Database;
			// A behaviour is built from the entry type and its document-code record the first time
			// an entry is seen, and later read from the cache.
			if (!this.behaviourCache.Contains(entry))
			{
				ArtablRec invCodeRec = (ArtablRec)entry.InvCodeSubTable.LoadRec(entry.InvCode);
				this.behaviourCache.Put(entry, new Em.Kartelles.AccountKartellaTxnBehaviour(entry.EntryType, invCodeRec));
			}
			Em.Kartelles.AccountKartellaTxnBehaviour	behaviour = (Em.Kartelles.AccountKartellaTxnBehaviour)this.behaviourCache.Get(entry);
			// Entries whose behaviour is not marked for this listing are left out of both the
			// totals and the printout.
			if (!behaviour.onKartelles)
				return;

			// Setup line components
			string	reference = entry.CashReference;
			// Without a cash reference the document title is shown. Otherwise SubStr takes the
			// start of the title (from 0, length 10), and the reference follows after a space.
			if (reference.Length == 0)
				reference = behaviour.invTitle;
			else
				reference = QuarofenStr.SubStr(behaviour.invTitle, 0, 10) + " " + reference;

			decimal	col1 = entry.Amount;
			char	colc = ' ';
			decimal	credit = 0;
			decimal	debit = 0;
			// Exactly one of credit and debit gets the signed amount while the other stays zero.
			// colc records which one, so the amount cell and the empty cell land in the right
			// columns.
			if (behaviour.inXreColumn)
			{
				colc = 'x';
				credit = entry.Amount * behaviour.sign;
			}
			else
			{
				colc = 'p';
				debit = entry.Amount * behaviour.sign;
			}

			// Update totals
			accountTotals.UpdateInPeriod(credit, debit);
			this.totalsPerCommonCode.UpdateInPeriod(credit, debit);
			this.totalsPerCommonCodePerCompany.UpdateInPeriod(credit, debit);
			this.totalsPerCompany[compSource.Company.Id].UpdateInPeriod(credit, debit);
			this.grandTotals.UpdateInPeriod(credit, debit);

			// Print
			paginator.AddDate(entry.InvDate, 8);
			paginator.AddString(entry.GetPrintableId(), 15);
			paginator.AddString(reference, 30);
			if (colc == 'x')
			{
				paginator.AddDecimal(credit, 14, 2);
				paginator.AddEmptyCell(14);
			}
			else if (colc == 'p')
			{
				paginator.AddEmptyCell(14);
				paginator.AddDecimal(debit, 14, 2);
			}
			// accountTotals was updated above, so these running figures already include this
			// entry.
			paginator.AddDecimal(accountTotals.ProgressiveDebit, 14, 2);
			paginator.AddDecimal(accountTotals.ProgressiveCredit, 14, 2);
			paginator.AddDecimal(accountTotals.ProgressiveBalance, 14, 2);
			paginator.LineFinished(entry.Record);
		}

		/// <summary>
		/// Carried-forward line: the two period columns stay empty, and the before-period figures
		/// fill the three progressive columns.
		/// </summary>
		protected void printTransfer(IReportPaginator paginator, Kartelles.CreditDebitTotals totals)
		{
			paginator.AddEmptyCell(8);
			paginator.AddEmptyCell(15);
			paginator.AddString("Από μεταφορά", 30);
			paginator.AddEmptyCell(14);
			paginator.AddEmptyCell(14);
			paginator.AddDecimal(totals.BeforePeriodDebit, 14, 2);
			paginator.AddDecimal(totals.BeforePeriodCredit, 14, 2);
			paginator.AddDecimal(totals.BeforePeriodBalance, 14, 2);
			paginator.LineFinished();
		}

		/// <summary>
		/// Totals line shared by accounts, grouping codes, companies and the grand total. Period
		/// figures go in the first two amount columns and progressive figures in the last three.
		/// </summary>
		protected void printTotals(IReportPaginator paginator, string caption, Kartelles.CreditDebitTotals totals)
		{
			paginator.AddEmptyCell(8);
			paginator.AddEmptyCell(15);
			paginator.AddString(caption, 30);
			paginator.AddDecimal(totals.PeriodDebit, 14, 2);
			paginator.AddDecimal(totals.PeriodCredit, 14, 2);
			paginator.AddDecimal(totals.ProgressiveDebit, 14, 2);
			paginator.AddDecimal(totals.ProgressiveCredit, 14, 2);
			paginator.AddDecimal(totals.ProgressiveBalance, 14, 2);
			paginator.LineFinished();
		}

		#endregion
	}
}

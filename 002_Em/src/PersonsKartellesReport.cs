/*
 * Builds a customer or vendor ledger report across one or more companies, optionally grouped by
 * common code and optionally "balancing", which also prints, for each code, the records of the
 * opposite table (vendors for customers and vice versa). Prepare must run first: it resolves the
 * criteria, collects the ordered list of entity codes and opens the company sources. onRun then
 * walks code → company → person → entry, printing lines and feeding every amount into several
 * running totals. onAfterRun closes the sources that Prepare opened.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Em.Kartelles;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;

namespace Em
{
	class PersonsKartellesReport : EmReportBase
	{
		private bool isCustomers;
		private bool isBalancing;
		private Table personsTable;
		private string personsFieldname;
		private Table balancingTable;
		private string balancingFieldname;

		/// <summary>
		/// Created anew in each Prepare and shared by all entries in a run, so each behaviour is
		/// built from its invoice-code record only once per run.
		/// </summary>
		private KartellaTxnBehaviourCache behaviourCache;
		private KartellaSources sources;
		/// <summary>
		/// Reset at the start of each onRun; it accumulates every person in every company and is
		/// printed last.
		/// </summary>
		private CreditDebitTotals grandTotals;

		/// <summary>
		/// Keyed by the ids in the criteria's Companies string; entries are looked up with each
		/// company source's id, so each source's company must appear in that string.
		/// </summary>
		private Dictionary<string,CreditDebitTotals> totalsPerCompany;
		/// <summary>
		/// Reset per entity code in workOnEntityCode when grouping by common code, and printed as
		/// that code's subtotal.
		/// </summary>
		private CreditDebitTotals totalsPerCommonCode;
		/// <summary>
		/// Reset per company inside workOnEntityOnCompany when several companies are selected,
		/// giving a per-code-per-company subtotal.
		/// </summary>
		private CreditDebitTotals totalsPerCommonCodePerCompany;
		/// <summary>
		/// Distinct, ordered codes to print: person codes, or common codes when grouping; filled in
		/// Prepare and consumed in onRun.
		/// </summary>
		private List<string> entityCodes;
		private PersonsKartellesReport.Criteria criteria;

		/// <summary>
		/// isBalancing swaps nothing itself; it only decides later whether the opposite table is
		/// read. The persons and balancing tables and key fields are set as a mirrored pair, so
		/// either direction uses the same code paths.
		/// </summary>
		public PersonsKartellesReport( bool isCustomers, bool isBalancing, EmDatabase database ) : base( database )
		{
			this.isCustomers = isCustomers;
			this.isBalancing = isBalancing;

			Caption = ( isBalancing ? "Συμψηφιστικές " : string.Empty ) + "Καρτέλλες " + ( isCustomers ? "Πελατών" : "Προμηθευτών" );

			if( isCustomers ) {
				personsTable = database.Customers;
				balancingTable = database.Vendors;
				personsFieldname = "CUSTNO";
				balancingFieldname = "VENDNO";
			}
			else {
				personsTable = database.Vendors;
				balancingTable = database.Customers;
				personsFieldname = "VENDNO";
				balancingFieldname = "CUSTNO";
			}
		}

		public override BaseCriteria CreateCriteria()
		{
			return new Criteria( database, isCustomers, isBalancing, this.Caption );
		}

		/// <summary>
		/// Throws if given criteria from another report. When both dates are unset it falls back to
		/// the database year, then rebuilds the caption so repeated runs do not keep appending date
		/// text.
		/// </summary>
		public override bool Prepare( BaseCriteria criteria, ReportOutputInfo output, Form ownerForm )
		{
			if( !( criteria is Criteria ) ) {
				throw new ArgumentException( "Criteria is wrong type" );
			}
			this.criteria = (Criteria)criteria;
			if( this.criteria.FromDate == DateTime.MinValue && this.criteria.ToDate == DateTime.MinValue ) {
				this.criteria.SetDatesToYear( database.Year );
			}

			Caption = ( isBalancing ? "Συμψηφιστικές " : string.Empty ) + "Καρτέλλες " + ( isCustomers ? "Πελατών" : "Προμηθευτών" );

			if( this.criteria.FromDate != DateTime.MinValue ) {
				Caption += " από " + Cv.ToString( this.criteria.FromDate );
			}

			if( this.criteria.ToDate != DateTime.MinValue ) {
				Caption += " έως " + Cv.ToString( this.criteria.ToDate );
			}

			behaviourCache = new KartellaTxnBehaviourCache();

			// Ordering by the same field that is then read into entityCodes keeps the code list in
			// report order.
			string orderBy = this.criteria.GroupByCommonCode ? "COMMON_CODE" : personsFieldname;
			ModelList personsList = personsTable.LoadMany( this.criteria.GetSqlFilter(), this.criteria.GetSqlOrder(), orderBy );
			entityCodes = new List<string>();
			foreach( IModel pm in personsList ) {
				string code = Cv.ToString( pm[orderBy] );
				// Deduplication matters when grouping, since several persons can share one common
				// code; with person codes each appears once anyway.
				if( !entityCodes.Contains( code ) ) {
					entityCodes.Add( code );
				}
			}

			if( isBalancing ) {
				// Drops codes that have no matching row in the opposite table. Decrementing i
				// after RemoveAt keeps the next code from being skipped: with [A,B,C] and B
				// removed at i=1, i drops back to 0, the loop's increment brings it to 1, and C is
				// checked.
				for( int i = 0; i < entityCodes.Count; i++ ) {
					string filter = SqlSyntax.EscapeName( this.criteria.GroupByCommonCode ? "COMMON_CODE" : balancingFieldname ) + " = " + database.Driver.FormatString( entityCodes[i] );
					if( balancingTable.Count( filter ) == 0 ) {
						entityCodes.RemoveAt( i );
						i--;
					}
				}
			}

			sources = KartellaSourcesFactory.CreateForManyCompanies( database.Environment.RootTables, this.criteria.Companies, this.criteria.FromDate, this.criteria.ToDate );
			grandTotals = new CreditDebitTotals();

			totalsPerCompany = new Dictionary<string, CreditDebitTotals>();
			// Every selected company starts with zero totals, so companies with no matching
			// persons still print a totals line when several are selected.
			foreach( string compId in QuarofenStr.CommaStringToList( this.criteria.Companies ) ) {
				totalsPerCompany[compId] = new CreditDebitTotals();
			}

			totalsPerCommonCode = new CreditDebitTotals();
			totalsPerCommonCodePerCompany = new CreditDebitTotals();

			// The databases stay open until onAfterRun closes them.
			sources.OpenDatabases( database.Environment );

			return true;
		}

		/// <summary>
		/// The two header rows use the same widths as the detail rows (8, 15, 35, then five columns
		/// of 14), so headings stay aligned with the amounts.
		/// </summary>
		protected override void onHeaderNeeded( IReportPaginator paginator )
		{
			base.standardPageHeader( paginator );

			paginator.AddEmptyCell( 8 );
			paginator.AddEmptyCell( 15 );
			paginator.AddEmptyCell( 35 );
			paginator.AddString( "Χρέωση", 14, HorizontalAlignment.Right );
			paginator.AddString( "Πίστωση", 14, HorizontalAlignment.Right );
			paginator.AddString( "Προοδευτική", 14, HorizontalAlignment.Right );
			paginator.AddString( "Προοδευτική", 14, HorizontalAlignment.Right );
			paginator.LineFinished();
			paginator.AddString( "Ημ/νία", 8, HorizontalAlignment.Left );
			paginator.AddString( "Παρ/κό", 15, HorizontalAlignment.Left );
			paginator.AddString( "Αιτιολογία", 35, HorizontalAlignment.Left );
			paginator.AddString( "Περιόδου", 14, HorizontalAlignment.Right );
			paginator.AddString( "Περιόδου", 14, HorizontalAlignment.Right );
			paginator.AddString( "Χρέωση", 14, HorizontalAlignment.Right );
			paginator.AddString( "Πίστωση", 14, HorizontalAlignment.Right );
			paginator.AddString( "Υπόλοιπο", 14, HorizontalAlignment.Right );
			paginator.LineFinished();
			paginator.SeparatorLine( false );
		}

		/// <summary>
		/// Resets all accumulators so a rerun on the same prepared report does not add to earlier
		/// sums. Cancellation is checked once per entity code, and returning early skips the totals
		/// and ReportFinished.
		/// </summary>
		protected override void onRun( IReportPaginator paginator )
		{
			grandTotals.Reset();
			totalsPerCommonCode.Reset();
			totalsPerCommonCodePerCompany.Reset();
			foreach( CreditDebitTotals t in totalsPerCompany.Values ) {
				t.Reset();
			}
			for( int i = 0; i < entityCodes.Count; i++ ) {
				if( paginator.Canceled ) {
					return;
				}
				// Integer progress: with 8 codes, the fourth (i=3) reports 3*100/8 = 37.
				paginator.NotifyProgress( i * 100 / entityCodes.Count );
				workOnEntityCode( paginator, entityCodes[i] );
				if( criteria.NewPagePerPerson ) {
					paginator.PageFinished();
				}
			}
			if( criteria.IsMultiCompany ) {
				foreach( KartellaCompanySource s in sources.CompanySources ) {
					printTotals( paginator, "Σύνολα εταιρίας " + s.Company.Name, totalsPerCompany[s.Company.Id] );
				}
			}
			printTotals( paginator, "Γενικά Σύνολα", grandTotals );
			paginator.ReportFinished();
		}

		protected override void onAfterRun( IReportPaginator paginator )
		{
			base.onAfterRun( paginator );
			sources.CloseDatabases();
		}

		/// <summary>
		/// Prints one entity code across every company source. When grouping, the code's header and
		/// subtotal frame the per-company output.
		/// </summary>
		private void workOnEntityCode( IReportPaginator paginator, string entityCode )
		{
			if( criteria.GroupByCommonCode ) {
				totalsPerCommonCode.Reset();
				paginator.AddString( "Κωδικός ομαδοποίησης: " + entityCode, 100, HorizontalAlignment.Left );
				paginator.LineFinished();
				paginator.SeparatorLine( false );
			}

			foreach( KartellaCompanySource compSource in sources.CompanySources ) {
				workOnEntityOnCompany( paginator, entityCode, compSource );
			}
			if( criteria.GroupByCommonCode ) {
				printTotals( paginator, "Σύνολα κωδικού ομαδοποίησης " + entityCode, totalsPerCommonCode );
				paginator.SeparatorLine( false );
			}
		}

		/// <summary>
		/// Opens a separate database for the company and year, and closes and disconnects it at the
		/// end of this call. With nothing to print for the code in this company, the company header
		/// and subtotal are skipped entirely.
		/// </summary>
		private void workOnEntityOnCompany( IReportPaginator paginator, string entityCode, KartellaCompanySource compSource )
		{
			EmDatabase emDBComp = new EmDatabase( database.Environment, compSource.Company.Id, database.Year );
			emDBComp.OpenDatabase( false );
			string filter = ( criteria.GroupByCommonCode ? "COMMON_CODE" : personsFieldname ) + " = " + database.Driver.FormatString( entityCode );
			ModelList personsList = emDBComp.GetTable( personsTable.Name ).LoadMany( filter, personsFieldname );
			// Stays empty when not balancing, so the count test below depends only on the persons
			// list.
			ModelList balList = new ModelList();
			if( isBalancing ) {
				string filterBal = ( criteria.GroupByCommonCode ? "COMMON_CODE" : balancingFieldname ) + " = " + database.Driver.FormatString( entityCode );
				balList = emDBComp.GetTable( balancingTable.Name ).LoadMany( filterBal, balancingFieldname );
			}

			if( personsList.Count > 0 || balList.Count > 0 ) {
				if( criteria.IsMultiCompany ) {
					totalsPerCommonCodePerCompany.Reset();
					paginator.AddString( "Εταιρία: " + compSource.Company.Name, 100, HorizontalAlignment.Left );
					paginator.LineFinished();
					paginator.SeparatorLine( false );
				}

				foreach( PersonRec personRec in personsList ) {
					workOnSpecificPersonOnSpecificCompany( paginator, entityCode, compSource, personRec, isCustomers );
				}

				if( isBalancing ) {
					foreach( PersonRec personRec in balList ) {
						// Opposite-table records are printed with the customer flag inverted, so
						// their ledger loads as the other kind of person.
						workOnSpecificPersonOnSpecificCompany( paginator, entityCode, compSource, personRec, !isCustomers );
					}
				}

				if( criteria.IsMultiCompany ) {
					printTotals( paginator, "Σύνολα κωδικού στην εταιρία", totalsPerCommonCodePerCompany );
					paginator.SeparatorLine( false );
				}
			}
			emDBComp.CloseDatabase();
			emDBComp.Driver.Disconnect();
		}

		/// <summary>
		/// Persons are filtered twice: by stored balance before loading (cheap) and by entry count
		/// after loading. Prior-period totals are printed as a carry-forward line and added to
		/// every aggregate's before-period part before any entry is processed. personTotals is
		/// local, so each person's progressive columns start from their own carry-forward.
		/// </summary>
		private void workOnSpecificPersonOnSpecificCompany( IReportPaginator paginator, string entityCode, KartellaCompanySource compSource, PersonRec personRec, bool isCustomer )
		{
			if( !criteria.PersonsWithZeroBalance && personRec.Ypoloipo == 0 ) {
				return;
			}
			PersonKartella kartella = new PersonKartella( compSource, personRec.PersonCode, criteria.FromDate, criteria.ToDate, isCustomer );
			kartella.LoadData( behaviourCache );
			if( !criteria.PersonsWithoutTxns && kartella.Entries.Count == 0 ) {
				return;
			}

			paginator.AddString( ( isCustomer ? "Πελάτης" : "Προμηθευτής" ) + " " + personRec.PersonCode + " " + personRec.Company, 100, HorizontalAlignment.Left );
			paginator.LineFinished( personRec );
			// Skipped when a company or group header already drew a separator.
			if( !criteria.IsMultiCompany && !criteria.GroupByCommonCode ) {
				paginator.SeparatorLine( false );
			}

			CreditDebitTotals personTotals = new CreditDebitTotals();
			personTotals.CopyFrom( kartella.PriorTotals );
			printTransfer( paginator, personTotals );
			totalsPerCommonCode.UpdateBeforePeriod( personTotals );
			totalsPerCommonCodePerCompany.UpdateBeforePeriod( personTotals );
			grandTotals.UpdateBeforePeriod( personTotals );
			totalsPerCompany[compSource.Company.Id].UpdateBeforePeriod( personTotals );

			foreach( PersonKartellaEntry entry in kartella.Entries ) {
				workOnKartellaEntry( paginator, entityCode, personRec, compSource, kartella, entry, personTotals );
			}

			string totalsCaption = "Σύνολα";
			printTotals( paginator, totalsCaption, personTotals );
			paginator.SeparatorLine( false );
		}

		/// <summary>
		/// Looks up or builds the entry's behaviour and skips entries it marks as not belonging on
		/// ledgers. The signed amount then goes into either the debit or the credit column and
		/// updates all five accumulators before the line is printed, so the progressive columns
		/// include this entry.
		/// </summary>
		private void workOnKartellaEntry( IReportPaginator paginator, string entityCode, Record personRec, KartellaCompanySource compSource, PersonKartella kartella, PersonKartellaEntry entry, CreditDebitTotals personTotals )
		{
			if( !behaviourCache.Contains( entry ) ) {
				ArtablRec invCodeRec = (ArtablRec)entry.InvCodeSubTable.LoadRec( entry.InvCode );
				behaviourCache.Put( entry, new PersonKartellaTxnBehaviour( entry.EntryType, invCodeRec ) );
			}

			PersonKartellaTxnBehaviour behaviour = (PersonKartellaTxnBehaviour)behaviourCache.Get( entry );
			if( !behaviour.onKartelles ) {
				return;
			}

			string invTitle = behaviour.invTitle;
			if( entry.CashReference.Length > 0 ) {
				// Fits title and cash reference into the 35-wide column. For a 30-character title
				// and a 10-character reference, 30+1+10 = 41 exceeds 35, so the title is cut to
				// 34-10 = 24 characters, giving 24+1+10 = 35.
				if( invTitle.Length + 1 + entry.CashReference.Length <= 35 ) {
					invTitle = invTitle + " " + entry.CashReference;
				}
				else {
					invTitle = QuarofenStr.SubStr( invTitle, 0, 34 - entry.CashReference.Length ) + " " + entry.CashReference;
				}
			}

			decimal amount = entry.Amount;
			char colType = ' ';
			decimal debit = 0;
			decimal credit = 0;
			// The behaviour chooses the column and the sign; exactly one of debit or credit is
			// nonzero for an entry.
			if( behaviour.inXreColumn ) {
				colType = 'x';
				debit = amount * behaviour.sign;
			}
			else {
				colType = 'p';
				credit = amount * behaviour.sign;
			}

			personTotals.UpdateInPeriod( debit, credit );
			totalsPerCommonCode.UpdateInPeriod( debit, credit );
			totalsPerCommonCodePerCompany.UpdateInPeriod( debit, credit );
			grandTotals.UpdateInPeriod( debit, credit );
			totalsPerCompany[compSource.Company.Id].UpdateInPeriod( debit, credit );

			// Called after the totals update and before printing, with the report's end date.
			kartella.CalculateDosQuarofenMeanTimeToPay( entry, debit, credit, criteria.ToDate );

			paginator.AddDate( entry.InvDate, 8 );
			paginator.AddString( entry.GetPrintableId(), 15 );
			paginator.AddString( invTitle, 35 );
			if( colType == 'x' ) {
				paginator.AddDecimal( debit, 14, 2 );
				paginator.AddEmptyCell( 14 );
			}
			else if( colType == 'p' ) {
				paginator.AddEmptyCell( 14 );
				paginator.AddDecimal( credit, 14, 2 );
			}
			paginator.AddDecimal( personTotals.ProgressiveDebit, 14, 2 );
			paginator.AddDecimal( personTotals.ProgressiveCredit, 14, 2 );
			// The running balance is progressive debit minus progressive credit, so a positive
			// figure means debit exceeds credit.
			paginator.AddDecimal( personTotals.ProgressiveDebit - personTotals.ProgressiveCredit, 14, 2 );
			paginator.LineFinished( entry.Record );
		}

		/// <summary>
		/// Carry-forward line: the two period columns are left blank and only before-period figures
		/// are shown.
		/// </summary>
		protected void printTransfer( IReportPaginator paginator, CreditDebitTotals totals )
		{
			paginator.AddEmptyCell( 8 );
			paginator.AddEmptyCell( 15 );
			paginator.AddString( "Από μεταφορά", 35 );
			paginator.AddEmptyCell( 14 );
			paginator.AddEmptyCell( 14 );
			paginator.AddDecimal( totals.BeforePeriodDebit, 14, 2 );
			paginator.AddDecimal( totals.BeforePeriodCredit, 14, 2 );
			paginator.AddDecimal( totals.BeforePeriodBalance, 14, 2 );
			paginator.LineFinished();
		}

		/// <summary>
		/// Shared by person, code, company and grand totals; the caption must fit the 35-wide
		/// column.
		/// </summary>
		protected void printTotals( IReportPaginator paginator, string caption, CreditDebitTotals totals )
		{
			paginator.AddEmptyCell( 8 );
			paginator.AddEmptyCell( 15 );
			paginator.AddString( caption, 35 );
			paginator.AddDecimal( totals.PeriodDebit, 14, 2 );
			paginator.AddDecimal( totals.PeriodCredit, 14, 2 );
			paginator.AddDecimal( totals.ProgressiveDebit, 14, 2 );
			paginator.AddDecimal( totals.ProgressiveCredit, 14, 2 );
			paginator.AddDecimal( totals.ProgressiveBalance, 14, 2 );
			paginator.LineFinished();
		}

		/// <summary>
		/// Adds the date range, the company multi-select (defaulting to the current company), the
		/// include/exclude flags, page-break and grouping options to the base person criteria. The
		/// settings name combines customers or vendors with the balancing flag, so each of the four
		/// report variants keeps separate saved criteria.
		/// </summary>
		public class Criteria : BaseCriteriaPersons
		{
			private bool isBalancing;
			private DateRangeCriterio dateCrit;
			private MultiSelectList companiesList;

			public Criteria( EmDatabase database, bool isCustomers, bool isBalancing, string caption ) : base( database, isCustomers, caption, ( isCustomers ? "customers" : "vendors" ) + ( isBalancing ? "Balancing" : "" ) + "Kartelles" )
			{
				this.isBalancing = isBalancing;
				criteria.Add( new GapCriterio() );
				dateCrit = new DateRangeCriterio( "Ημερομηνία", "Date", QuarofenDate.StartOfMonth( DateTime.Today ), DateTime.Today );
				criteria.Add( dateCrit );
				companiesList = database.Environment.RootTables.UserCmps.GetUserAccessibleCompanies( database.Environment.User );
				companiesList.SetSelectedIdsString( database.Environment.Company.Id );
				criteria.Add( new MultiSelectCriterio( "Εταιρίες", "Companies", 30, companiesList ) );
				criteria.Add( new GapCriterio() );
				criteria.Add( new BooleanCriterio( personsOnom + " χωρίς κίνηση", "PersonsWithoutTxns", true ) );
				criteria.Add( new BooleanCriterio( personsOnom + " με μηδενικό υπόλοιπο", "PersonsWithZeroBalance", true ) );
				criteria.Add( new BooleanCriterio( "Αλλαγή σελίδας ανά " + personGen, "NewPagePerPerson", false ) );
				criteria.Add( new BooleanCriterio( "Ομαδοποίηση και σύνολα ανά κωδικό ομαδοποίησης", "GroupByCommonCode", false ) );
			}

			public string Companies
			{
				get { return Cv.ToString( this["Companies"] ); }
			}

			public bool IsMultiCompany
			{
				// Tests only the length of the selected-ids string: anything longer than two
				// characters counts as multi-company.
				get { return Companies.Length > 2; }
			}

			public bool GroupByCommonCode
			{
				get { return Cv.ToBool( this["GroupByCommonCode"] ); }
			}

			public bool PersonsWithoutTxns
			{
				get { return Cv.ToBool( this["PersonsWithoutTxns"] ); }
				set { this["PersonsWithoutTxns"] = value; }
			}

			public bool PersonsWithZeroBalance
			{
				get { return Cv.ToBool( this["PersonsWithZeroBalance"] ); }
				set { this["PersonsWithZeroBalance"] = value; }
			}

			public bool NewPagePerPerson
			{
				get { return Cv.ToBool( this["NewPagePerPerson"] ); }
			}

			public DateTime FromDate
			{
				get { return Cv.ToDateTime( this["DateFrom"] ); }
			}

			public DateTime ToDate
			{
				get { return Cv.ToDateTime( this["DateTo"] ); }
			}

			public void SetDatesToYear( Year year )
			{
				this["DateFrom"] = year.GetStartOfYear();
				this["DateTo"] = year.GetEndOfYear();
			}

			protected override string onGetSqlFilter()
			{
				string loadnFilter = base.onGetSqlFilter();
				if( GroupByCommonCode ) {
					// When grouping, persons with an empty common code are excluded, since they
					// would otherwise all fall under one blank group.
					loadnFilter = SqlSyntax.And( loadnFilter, "COMMON_CODE <> ''" );
				}
				return loadnFilter;
			}

			/// <summary>
			/// Presets the criteria for one person in one company over the whole given year, with
			/// code equal to personNo. Both include flags are forced on so the person always
			/// appears, even with a zero balance or no entries.
			/// </summary>
			public void SetForSpecificPerson( string personNo, string companyId, Year year )
			{
				this[codeCrit.VariableName + "Operator"] = LookupRangeOperator.IsEqual.ToString();
				this[codeCrit.VariableName + "Value1"] = personNo;
				this["Companies"] = companyId;
				this[dateCrit.VariableName + "Operator"] = DateRangeOperator.FromTo;
				this[dateCrit.VariableName + "Value1"] = year.GetStartOfYear();
				this[dateCrit.VariableName + "Value2"] = year.GetEndOfYear();
				this[dateCrit.VariableName + "From"] = year.GetStartOfYear();
				this[dateCrit.VariableName + "To"] = year.GetEndOfYear();
				PersonsWithZeroBalance = true;
				PersonsWithoutTxns = true;
			}
		}
	}
}

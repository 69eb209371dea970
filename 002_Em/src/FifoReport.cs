/*
 * Produces a FIFO stock valuation report across one or more companies: for each item it walks the
 * item's ledger entries and assigns its current balance to incoming entries until that balance is
 * covered. Prepare must run first. It fixes the caption, collects the distinct item codes or
 * common codes that match the criteria, and opens a source for every selected company. onRun then
 * goes through each code and each company, opens that company's database, and prints per-item
 * entry lines, a FIFO unit price and any mismatch against the stored FIFO cost. Running quantities
 * and values sit in instance fields shared by the per-item, per-entry and carry-forward methods,
 * and the totals objects add up the figures per code, per company and overall. onAfterRun closes
 * the company sources.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;
using Em.Kartelles;

namespace Em
{
	public class FifoReport : EmReportBase
	{
		/// <summary>
		/// Shared by every item and company in the run, so each entry's behaviour is built once per
		/// cache key and then reused.
		/// </summary>
		private KartellaTxnBehaviourCache behaviourCache;
		/// <summary>
		/// Built and opened in Prepare and closed in onAfterRun; its CompanySources decide which
		/// companies each code is searched in.
		/// </summary>
		private KartellaSources sources;
		private QtyValueTotals grandTotals;
		/// <summary>
		/// Keyed by each company id in the criteria's comma-separated Companies string, filled in
		/// Prepare. Lookups by compSource.Company.Id rely on the sources using the same ids.
		/// </summary>
		private Dictionary<string,QtyValueTotals> totalsPerCompany;
		private QtyValueTotals totalsPerCommonCode;
		private QtyValueTotals totalsPerCommonCodePerCompany;
		/// <summary>
		/// Distinct codes in first-seen order: item codes, or common codes when GroupByCommonCode
		/// is set.
		/// </summary>
		private List<string> entityCodes;
		/// <summary>
		/// Per-item running state, reset for each item. itemQuantity is the balance to be covered,
		/// and the fields below hold the last allocated slice and the running sums.
		/// </summary>
		private decimal itemQuantity;
		private decimal fifoQuantity;
		private decimal fifoValue;
		private decimal totalQuantity;
		private decimal totalValue;
		private decimal fifoUnitPrice;
		private Criteria criteria;

		public FifoReport (EmDatabase database)
			: base (database)
		{
			// Default caption, replaced in Prepare once the warehouse and date selection is known.
			this.Caption = "Fifo Αποθήκης";
		}

		/// <summary>
		/// Report options stored by variable name in the base criteria collection; each property
		/// reads or writes its value through the base indexer under the name given in the
		/// constructor.
		/// </summary>
		public class Criteria : BaseCriteriaItems
		{
			DateRangeCriterio dateCrit;
			MultiSelectList companiesList;
			
			public Criteria (EmDatabase database, string caption)
				: base (database, caption, "itemsKartelles")
			{
				criteria.Add (new BooleanCriterio ("Είδη χωρίς κίνηση", "ItemsWithoutTxns", false));
				criteria.Add (new BooleanCriterio ("Αλλαγή σελίδας ανά είδος", "NewPagePerItem", false));
				criteria.Add (new BooleanCriterio ("Ομαδοποίηση και σύνολα ανά κωδικό ομαδοποίησης", "GroupByCommonCode", false));
				criteria.Add (new GapCriterio());
				dateCrit = new DateRangeCriterio ("Ημερομηνία", "Date", QuarofenDate.StartOfMonth (DateTime.Today), DateTime.Today);
				criteria.Add (dateCrit);
				criteria.Add (createWarehouseCriterio ("Αποθηκευτικός χώρος", "WarehouseCode"));
				// The company choice is limited to companies the current user may access, and the
				// current company is preselected.
				companiesList = database.Environment.RootTables.UserCmps.GetUserAccessibleCompanies (database.Environment.User);
				companiesList.SetSelectedIdsString (database.Environment.Company.Id);
				criteria.Add (new MultiSelectCriterio ("Εταιρίες", "Companies", 30, companiesList));
				// Decimal places used only for the printed unit-cost columns; defaults to 2.
				criteria.Add (new IntegerCriterio ("Δεκαδικά κόστους μονάδος", "UnitCostDecimals", 2, 2));
			}
			
			public bool ItemsWithoutTxns
			{
				get { return Cv.ToBool (base["ItemsWithoutTxns"]); }
				set { base["ItemsWithoutTxns"] = value; }
			}
			
			public bool NewPagePerItem
			{
				get { return Cv.ToBool (base["NewPagePerItem"]); }
				set { base["NewPagePerItem"] = value; }
			}
			
			public string Companies
			{
				get { return Cv.ToString (base["Companies"]); }
			}
			
			public int UnitCostDecimals
			{
				get { return Cv.ToInteger (base["UnitCostDecimals"]); }
				set { base["UnitCostDecimals"] = value; }
			}
			
			public bool IsMultiCompany
			{
				// True only when the comma-separated Companies string is longer than two
				// characters.
				get { return Companies.Length > 2; }
			}
			
			public bool GroupByCommonCode
			{
				get { return Cv.ToBool (base["GroupByCommonCode"]); }
			}
			
			public DateTime FromDate
			{
				get { return Cv.ToDateTime (base["DateFrom"]); }
			}
			
			public DateTime ToDate
			{
				get { return Cv.ToDateTime (base["DateTo"]); }
			}
			
			public void SetDatesToYear (Year year)
			{
				this ["DateFrom"] = year.GetStartOfYear();
				this ["DateTo"] = year.GetEndOfYear();
			}
			
			/// <summary>
			/// Adds to the base filter; with grouping by common code, items whose COMMON_CODE is
			/// empty are left out, so every group has a real code.
			/// </summary>
			protected override string onGetSqlFilter ()
			{
				string filter = base.onGetSqlFilter();
				
				if ( GroupByCommonCode ) {
					filter = SqlSyntax.And (filter, "COMMON_CODE <> ''");
				}
				
				return filter;
			}
			
			/// <summary>
			/// Narrows the criteria to one item code in one company over a whole year. The date
			/// range is written under both its Value1/Value2 keys and its From/To keys, and
			/// ItemsWithoutTxns is forced on so the item is printed even when it has no entries.
			/// </summary>
			public void SetForSpecificItem (string itemCode, string companyId, Year year)
			{
				this[itemCodeCrit.VariableName + "Operator"] = LookupRangeOperator.IsEqual.ToString();
				this[itemCodeCrit.VariableName + "Value1"] = itemCode;
				this ["Companies"] = companyId;
				WarehouseCode = "?";
				this[dateCrit.VariableName + "Operator"] = DateRangeOperator.FromTo;
				this[dateCrit.VariableName + "Value1"] = year.GetStartOfYear();
				this[dateCrit.VariableName + "Value2"] = year.GetEndOfYear();
				this[dateCrit.VariableName + "From"] = year.GetStartOfYear();
				this[dateCrit.VariableName + "To"] = year.GetEndOfYear();
				ItemsWithoutTxns = true;
			}
			
			/// <summary>
			/// Same year and company setup as SetForSpecificItem, but the item-code operator is
			/// reset to its default and a given warehouse is chosen; ItemsWithoutTxns keeps its
			/// current value.
			/// </summary>
			public void SetForSpecificWarehouse (string warehouseCode, string companyId, Year year)
			{
				this[itemCodeCrit.VariableName + "Operator"] = default(LookupRangeOperator);
				this ["Companies"] = companyId;
				WarehouseCode = warehouseCode;
				this[dateCrit.VariableName + "Operator"] = DateRangeOperator.FromTo;
				this[dateCrit.VariableName + "Value1"] = year.GetStartOfYear();
				this[dateCrit.VariableName + "Value2"] = year.GetEndOfYear();
				this[dateCrit.VariableName + "From"] = year.GetStartOfYear();
				this[dateCrit.VariableName + "To"] = year.GetEndOfYear();
			}
		}

		public override EvriRio.Reports.Criteria.BaseCriteria CreateCriteria()
		{
			return new Criteria (database, Caption);
		}
		
		/// <summary>
		/// Must be called before onRun; it sets every field that onRun and the per-item methods
		/// read. Criteria of any other type cause an ArgumentException.
		/// </summary>
		public override bool Prepare (EvriRio.Reports.Criteria.BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			if (!(criteria is Criteria))
				throw new ArgumentException ("Criteria is wrong type");
			
			this.criteria = (Criteria)criteria;
			
			if ( this.criteria.FromDate == DateTime.MinValue && this.criteria.ToDate == DateTime.MinValue ) {
				// If the selection is for no dates at all, then set the criteria
				// to print data for the whole year
				this.criteria.SetDatesToYear (database.Year);
			}
			
			// The caption reflects the warehouse choice: summed, all warehouses, or one warehouse
			// code with its description.
			if ( this.criteria.WarehousesSummed ) {
				this.Caption = "FIFO Αποθήκης";
			} else if ( this.criteria.AllWarehouses ) {
				this.Caption = "FIFO Αποθήκης όλων των χώρων";
			} else {
				this.Caption = "FIFO Αποθήκης χώρου " + this.criteria.WarehouseCode + ": " + database.Artabl.Warehouses.GetDescription (this.criteria.WarehouseCode);
			}
			if ( this.criteria.FromDate != DateTime.MinValue ) {
				this.Caption = this.Caption + " από " + Cv.ToString (this.criteria.FromDate);
			}
			if ( this.criteria.ToDate != DateTime.MinValue ) {
				this.Caption = this.Caption + " έως " + Cv.ToString (this.criteria.ToDate);
			}
			
			behaviourCache = new KartellaTxnBehaviourCache();
			// The entity field decides both which column is read here and how
			// workOnEntityOnCompany filters items later, so the two must stay in step.
			string entityFld = this.criteria.GroupByCommonCode ? "COMMON_CODE" : "ITEM";
			ModelList entityCodesList = database.Items.LoadMany (this.criteria.GetSqlFilter(), this.criteria.GetSqlOrder(), entityFld);
			entityCodes = new List<string>();
			foreach (IModel entityCodeRec in entityCodesList) {
				string theEntityCode = Cv.ToString (entityCodeRec [entityFld]);
				// Several items can share one common code, so duplicates are dropped and each
				// group is processed only once.
				if ( ! entityCodes.Contains (theEntityCode) ) {
					entityCodes.Add (theEntityCode);
				}
			}
			sources = KartellaSourcesFactory.CreateForManyCompanies
				( database.Environment.RootTables, this.criteria.Companies, this.criteria.FromDate, this.criteria.ToDate );
			grandTotals = new QtyValueTotals();
			totalsPerCompany = new Dictionary<string, QtyValueTotals>();
			// One totals object per selected company id, so onRun can print per-company totals for
			// every company source.
			foreach ( string id in QuarofenStr.CommaStringToList (this.criteria.Companies) ) {
				totalsPerCompany[id] = new QtyValueTotals();				
			}
			totalsPerCommonCode = new QtyValueTotals();
			totalsPerCommonCodePerCompany = new QtyValueTotals();
			// Opens the company databases here; onAfterRun closes them.
			sources.OpenDatabases (database.Environment);
			
			return true;
		}
		
		/// <summary>
		/// Column widths 8, 14 and 20 followed by seven columns of 12 match the cells each entry
		/// line prints in workOnKartellaEntry.
		/// </summary>
		protected override void onHeaderNeeded (IReportPaginator paginator)
		{
			base.standardPageHeader (paginator);

			paginator.AddString ("Ημ/νία", 8, HorizontalAlignment.Left);
			paginator.AddString ("Παραστατικό", 14, HorizontalAlignment.Left);
			paginator.AddString ("Πελάτης/Προμηθευτής", 20, HorizontalAlignment.Left);
			paginator.AddString ("Ποσότ.Εισαγ.", 12, HorizontalAlignment.Right);
			paginator.AddString ("Αξία Εισαγ.", 12, HorizontalAlignment.Right);
			paginator.AddString ("FIFO Ποσότ.", 12, HorizontalAlignment.Right);
			paginator.AddString ("FIFO Αξία", 12, HorizontalAlignment.Right);
			paginator.AddString ("Συνολ. Ποσότ.", 12, HorizontalAlignment.Right);
			paginator.AddString ("Συνολ. Αξία", 12, HorizontalAlignment.Right);
			paginator.AddString ("Κόστος FIFO", 12, HorizontalAlignment.Right);
			paginator.LineFinished (null);
			paginator.SeparatorLine (false);
		}
		
		protected override void onRun (IReportPaginator paginator)
		{
			// All totals are reset so that a repeated run of the same prepared report starts from
			// zero.
			grandTotals.Reset();
			totalsPerCommonCode.Reset();
			totalsPerCommonCodePerCompany.Reset();
			foreach ( QtyValueTotals theTotals in totalsPerCompany.Values ) {
				theTotals.Reset();
			}
			
			for ( int i = 0; i < entityCodes.Count; ++i ) {
				// Cancelling returns at once, so ReportFinished is not called for a cancelled run.
				if ( paginator.Canceled ) {
					return;
				}
				// Integer percent of codes done before this one; for example, 50 codes with i = 25
				// gives 2500 / 50 = 50.
				paginator.NotifyProgress (i * 100 / entityCodes.Count);
				workOnEntityCode (paginator, entityCodes[i]);
				if ( criteria.NewPagePerItem ) {
					paginator.PageFinished();
				}
			}
			
			// Company totals are printed once, after all codes, and only in multi-company mode.
			if ( criteria.IsMultiCompany ) {
				foreach ( KartellaCompanySource compSource in sources.CompanySources ) {
					printTotals (paginator, "Σύνολα εταιρίας " + compSource.Company.Name, totalsPerCompany[compSource.Company.Id], 0);
				}
			}
			
			paginator.ReportFinished();
		}
		
		protected override void onAfterRun (IReportPaginator paginator)
		{
			base.onAfterRun (paginator);
			sources.CloseDatabases();
		}
		
		/// <summary>
		/// Processes one code across every company source. With grouping on, it resets the code's
		/// totals and brackets the company output with a code heading and a code totals line.
		/// </summary>
		private void workOnEntityCode (IReportPaginator paginator, string entityCode)
		{
			if ( criteria.GroupByCommonCode ) {
				totalsPerCommonCode.Reset();
				paginator.AddString ("Κωδικός ομαδοποίησης: " + entityCode, 100, HorizontalAlignment.Left);
				paginator.LineFinished (null);
				paginator.SeparatorLine (false);
			}
			
			foreach ( KartellaCompanySource compSource in sources.CompanySources ) {
				workOnEntityOnCompany (paginator, entityCode, compSource);
			}
			
			if ( criteria.GroupByCommonCode ) {
				printTotals (paginator, "Σύνολα κωδικού ομαδοποίησης " + entityCode, totalsPerCommonCode);
				paginator.SeparatorLine (false);
			}
		}
		
		/// <summary>
		/// Opens a separate database for the company and the report's year, loads that company's
		/// items matching the code in item order, processes each, and then closes and disconnects
		/// it. A company with no matching items prints nothing, not even its heading.
		/// </summary>
		private void workOnEntityOnCompany (IReportPaginator paginator, string entityCode, KartellaCompanySource compSource)
		{
			EmDatabase otherDb = new EmDatabase (database.Environment, compSource.Company.Id, database.Year);
			otherDb.OpenDatabase (false);
			// The code is quoted by the driver's FormatString before being placed in the SQL
			// filter.
			string filter = (criteria.GroupByCommonCode ? "COMMON_CODE" : "ITEM") + " = " + database.Driver.FormatString (entityCode);
			ModelList itemList = otherDb.Items.LoadMany (filter, "ITEM");
			if ( itemList.Count > 0 ) {
				if ( criteria.IsMultiCompany ) {
					totalsPerCommonCodePerCompany.Reset();
					paginator.AddString ("Εταιρία: " + compSource.Company.Name, 100, HorizontalAlignment.Left);
					paginator.LineFinished (null);
					paginator.SeparatorLine (false);
				}
				foreach ( ItemRec itemRec in itemList ) {
					workOnSpecificItemOnSpecificCompany (paginator, entityCode, compSource, itemRec);
				}
				if ( criteria.IsMultiCompany ) {
					printTotals (paginator, "Σύνολα κωδικού στην εταιρία", totalsPerCommonCodePerCompany, 0);
					paginator.SeparatorLine (false);
				}
			}
			otherDb.CloseDatabase();
			otherDb.Driver.Disconnect();
		}

		private void workOnSpecificItemOnSpecificCompany (IReportPaginator paginator, string entityCode, KartellaCompanySource compSource, ItemRec itemRec)
		{
			// The stored balance is the quantity the FIFO walk must cover.
			itemQuantity = itemRec.YpoloipoQty;
			FifoKartella kartella = new FifoKartella (compSource, itemRec.Item, criteria.FromDate, criteria.ToDate, criteria.WarehouseCode);
			kartella.LoadData (behaviourCache);
			// The ledger is loaded before the checks because the entry count decides whether an
			// item without movements is skipped.
			if ( ! criteria.ItemsWithoutTxns && kartella.Entries.Count == 0 ) {
				return;
			}
			// Items with a zero balance are never printed, even when ItemsWithoutTxns is set.
			if (itemRec.YpoloipoQty == 0)
				return;
			
			string theItemText = "Είδος " + itemRec.Item + " " + itemRec.Descrip + " Υπόλοιπο: ";
			paginator.AddString (theItemText, theItemText.Length, HorizontalAlignment.Left);
			paginator.AddDecimal (itemRec.YpoloipoQty, 8, itemRec.Dekadika);
			paginator.LineFinished (itemRec);
			if ( ! criteria.IsMultiCompany && ! criteria.GroupByCommonCode ) {
				paginator.SeparatorLine (false);
			}
			
			QtyValueTotals totals = new QtyValueTotals();
			// The item's totals start from the ledger's prior-period figures, and those same
			// figures are added to each aggregate level before any entry is processed.
			totals.CopyFrom (kartella.PriorTotals);
			totalsPerCommonCode.UpdateBeforePeriod (totals);
			totalsPerCommonCodePerCompany.UpdateBeforePeriod (totals);
			grandTotals.UpdateBeforePeriod (totals);
			totalsPerCompany[compSource.Company.Id].UpdateBeforePeriod (totals);
			fifoQuantity = 0;
			fifoValue = 0;
			totalQuantity = 0;	// Initialize for this item, since we may call apometafora()
			totalValue = 0;		// Initialize for this item, since we may call apometafora()
			
			// FIFO is worked out only for a positive balance; a negative balance gets the
			// not-calculated line instead.
			if ( itemRec.YpoloipoQty > 0) {
				foreach (FifoKartellaEntry entry in kartella.Entries)
				{
					workOnKartellaEntry (paginator, entityCode, itemRec, compSource, kartella, entry, totals);
					if ( totalQuantity >= itemQuantity ) {
						// If we already covered the item quantity in the kartella entries,
						// then stop the loop right here.
						break;
					}
				}
				// Apometafora is needed if there is any qty left from the previous year
				// and the kartella did not supply enough qty.
				if (totalQuantity < itemQuantity) {
					apometafora (paginator, itemRec.ApEisAj, itemRec.ApEisQty, itemRec.Dekadika);
				}
				
				// Print a line to separate the end of the item
				paginator.SeparatorLine (false);
				
				if ( fifoQuantity > 0 ) {
					printFifoPrice (paginator, itemRec.Dekadika);
					// The stored FIFO total is compared with the total built here, allowing 0.009
					// for rounding. For example, 100.00 against 100.01 differs by 0.01 and prints
					// the warning, while 0.005 does not.
					if ( Math.Abs (totalValue - itemRec.TotalCostFifo) > (decimal)0.009 ) {
						printFifoError (paginator);
					}
				}
			} else {
				printNotCalculated (paginator);
			}
			
			// Print a separator line for the end of the item
			paginator.SeparatorLine (false);
		}

		/// <summary>
		/// Handles one ledger entry. Only entries that appear on ledgers, fall in the imports
		/// column and are not transfer corrections take part. Each such entry adds to every totals
		/// level and takes a FIFO slice of the remaining balance, then one report line is printed.
		/// </summary>
		private void workOnKartellaEntry (IReportPaginator paginator, string entityCode, ItemRec itemRec, KartellaCompanySource compSource, FifoKartella kartella, FifoKartellaEntry entry, QtyValueTotals totals)
		{
			bool corrIsTransfer = false;
			EmDatabase db = (EmDatabase)itemRec.Table.Database;
			// Behaviour is looked up once per cached entry key. corrIsTransfer is set for every
			// correction entry, whether or not its behaviour was already cached.
			if ( ! behaviourCache.Contains (entry) ) {
				ArtablRec invRec = (ArtablRec)entry.InvCodeSubTable.LoadRec (entry.InvCode);
				behaviourCache.Put (entry, new ItemKartellaTxnBehaviour (entry.EntryType, invRec));
			}
			if ( entry.EntryType == ItemKartellaEntryType.Correction ) {
				// Correction entries reload their document-type record every time, even when their
				// behaviour is cached, because the transfer flag is not kept in the cache.
				ArtablRec corrInvRec = (ArtablRec)entry.InvCodeSubTable.LoadRec (entry.InvCode);
				corrIsTransfer = QuarofenStr.Yes (corrInvRec.PaPar01);		// Indicator for transferred compensation value in DiakinSel
			}
			ItemKartellaTxnBehaviour behaviour = (ItemKartellaTxnBehaviour)behaviourCache.Get (entry);
			if ( ! behaviour.onKartelles ) {
				return;
			}
			if ( ! behaviour.inImportsColumn ) {
				return;
			}
			if ( corrIsTransfer ) {
				return;
			}
			
			// The signs from the behaviour turn raw quantity and value into signed imports.
			decimal entryQty = entry.Qty * behaviour.qtySign;
			decimal entryValue = entry.ExtPrice * behaviour.valueSign;
			decimal discount = 0M;
			string cmpName = string.Empty;
			bool notApplicable = false;
			switch ( entry.EntryType ) {
				case ItemKartellaEntryType.Purchase:
					PurchRec purch = ((PurchLineRec)entry.Record).RelatedMaster;
					if ( purch != null ) {
						cmpName = purch.Company;
					}
					// The purchase discount is the rounded gross amount minus the net line value,
					// with the value sign applied. For example, quantity 4 at price 2.50 gives
					// 10.00; with a net value of 9.00 the discount is 1.00.
					discount = (QuarofenMath.Round (entry.Qty * entry.Price, db.CompanySettings.ValueDecimalDigits) - entry.ExtPrice) * behaviour.valueSign;
					break;
				default:
					discount = 0M;
					break;
			}
			
			totals.UpdateInPeriod (behaviour.inImportsColumn, entryQty, entryValue);
			totalsPerCommonCode.UpdateInPeriod (behaviour.inImportsColumn, entryQty, entryValue);
			totalsPerCommonCodePerCompany.UpdateInPeriod (behaviour.inImportsColumn, entryQty, entryValue);
			grandTotals.UpdateInPeriod (behaviour.inImportsColumn, entryQty, entryValue);
			totalsPerCompany[compSource.Company.Id].UpdateInPeriod (behaviour.inImportsColumn, entryQty, entryValue);
			
			decimal salesDiscount = entry.EntryType == ItemKartellaEntryType.Sale ? discount : 0;
			decimal purchasesDiscount = entry.EntryType == ItemKartellaEntryType.Purchase ? discount : 0;
			totals.UpdateDiscounts (salesDiscount, purchasesDiscount);
			totalsPerCommonCode.UpdateDiscounts (salesDiscount, purchasesDiscount);
			totalsPerCommonCodePerCompany.UpdateDiscounts (salesDiscount, purchasesDiscount);
			grandTotals.UpdateDiscounts (salesDiscount, purchasesDiscount);
			totalsPerCompany[compSource.Company.Id].UpdateDiscounts (salesDiscount, purchasesDiscount);
			
			decimal entryUnitPrice;
			// While the running quantity plus this entry stays below the balance, the whole entry
			// is taken. Otherwise only the remainder is taken at the entry's unit price. For
			// example, with a balance of 10, a running total of 7 and an entry of 5 worth 50, the
			// slice is 3 at 10 each, or 30, and the total reaches 10, so the caller's loop stops.
			if (totalQuantity + entryQty < itemQuantity) {
				fifoQuantity = entryQty;
				fifoValue = entryValue;
				totalQuantity = totalQuantity + fifoQuantity;
				totalValue = totalValue + fifoValue;
				entryUnitPrice = 0;
			} else {
				fifoQuantity = itemQuantity - totalQuantity;
				// A remainder within 0.0001 of zero is treated as nothing left; the entry is
				// marked not applicable and no division by its quantity is done.
				if ( Math.Abs (fifoQuantity) > 0.0001M ) {
					entryUnitPrice = entryValue / entryQty;
				} else {
					entryUnitPrice = 0;
					notApplicable = true;
				}
				fifoValue = fifoQuantity * entryUnitPrice;
				totalQuantity = totalQuantity + fifoQuantity;
				totalValue = totalValue + fifoValue;
			}
			decimal unitPrice;
			// The printed unit cost is the slice's value divided by its quantity; a near-zero
			// slice prints the not-applicable text instead.
			if ( Math.Abs (fifoQuantity) > 0.0001M ) {
				unitPrice = fifoValue / fifoQuantity;
			} else {
				unitPrice = 0;
				notApplicable = true;
			}
			string txt_na = "        Δ.Υ.";

			paginator.AddDate (entry.InvDate, 8);
			paginator.AddString (entry.GetPrintableId(), 14, HorizontalAlignment.Left);
			paginator.AddString (cmpName, 20, HorizontalAlignment.Left);
			paginator.AddDecimal (entryQty, 12, itemRec.Dekadika);
			paginator.AddDecimal (entryValue, 12, db.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal (fifoQuantity, 12, itemRec.Dekadika);
			paginator.AddDecimal (fifoValue, 12, db.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal (totalQuantity, 12, itemRec.Dekadika);
			paginator.AddDecimal (totalValue, 12, db.CompanySettings.ValueDecimalDigits);
			if ( notApplicable ) {
				paginator.AddString (txt_na, 12, HorizontalAlignment.Left);
			} else {
				paginator.AddDecimal (unitPrice, 12, criteria.UnitCostDecimals);
			}
			paginator.LineFinished (entry.Record);
		}
		
		
		/// <summary>
		/// Fills whatever balance the ledger entries did not cover, using the carried-forward value
		/// and quantity. For example, 200 for 20 units gives 10 per unit; with a balance of 10 and
		/// 4 already covered, the slice is 6 worth 60. The caller calls it only while the running
		/// total is below the balance, so the slice is positive and the division at the end is
		/// defined.
		/// </summary>
		protected void apometafora (IReportPaginator paginator, decimal apEisAj, decimal apEisQty, int qty_decimals)
		{
			decimal enUnitPrice;
			
			// Print only if there is actually an apEisQty
			if ( apEisQty != 0 ) {
				enUnitPrice = apEisAj / apEisQty;
				fifoQuantity = itemQuantity - totalQuantity;
				fifoValue = fifoQuantity * enUnitPrice;
				totalQuantity = totalQuantity + fifoQuantity;
				totalValue = totalValue + fifoValue;
				decimal unitPrice = fifoValue / fifoQuantity;
				
				paginator.AddEmptyCell (8);
				paginator.AddEmptyCell (14);
				paginator.AddString ("Απο μεταφορά", 20, HorizontalAlignment.Left);
				paginator.AddDecimal (apEisQty, 12, qty_decimals);
				paginator.AddDecimal (apEisAj, 12, database.CompanySettings.ValueDecimalDigits);
				paginator.AddDecimal (fifoQuantity, 12, qty_decimals);
				paginator.AddDecimal (fifoValue, 12, database.CompanySettings.ValueDecimalDigits);
				paginator.AddDecimal (totalQuantity, 12, qty_decimals);
				paginator.AddDecimal (totalValue, 12, database.CompanySettings.ValueDecimalDigits);
				paginator.AddDecimal (unitPrice, 12, criteria.UnitCostDecimals);
				paginator.LineFinished (null);
			}
		}

		/// <summary>
		/// Like apometafora, but it prices the remaining balance at the average of the progressive
		/// imports value over quantity. ProgressiveImportsQty and the remainder must both be
		/// non-zero, or the divisions throw.
		/// </summary>
		protected void workOnTransfer (IReportPaginator paginator, QtyValueTotals totals, int qty_decimals)
		{
			decimal enUnitPrice = totals.ProgressiveImportsValue / totals.ProgressiveImportsQty;
			decimal unitPrice;
			
			fifoQuantity = itemQuantity - totalQuantity;
			fifoValue = fifoQuantity * enUnitPrice;
			totalQuantity = totalQuantity + fifoQuantity;
			totalValue = totalValue + fifoValue;
			unitPrice = fifoValue / fifoQuantity;
			
			paginator.AddEmptyCell (8);
			paginator.AddEmptyCell (14);
			paginator.AddString ("Απο μεταφορά", 20, HorizontalAlignment.Left);
			paginator.AddDecimal (totals.ProgressiveQtyBalance, 12, qty_decimals);
			paginator.AddDecimal (totals.ProgressiveImportsValue, 12, database.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal (fifoQuantity, 12, qty_decimals);
			paginator.AddDecimal (fifoValue, 12, database.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal (totalQuantity, 12, qty_decimals);
			paginator.AddDecimal (totalValue, 12, database.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal (unitPrice, 12, criteria.UnitCostDecimals);
			paginator.LineFinished (null);
		}
		
		protected void printFifoPrice (IReportPaginator paginator, int qty_decimals)
		{
			// The FIFO unit price is the total allocated value over the total allocated quantity,
			// printed as value / quantity = price; for example, 130 / 13 = 10.
			fifoUnitPrice = totalValue / totalQuantity;
			paginator.AddEmptyCell (8);
			paginator.AddEmptyCell (15);
			paginator.AddString ("FIFO Τιμή μονάδος", 30, HorizontalAlignment.Left);
			paginator.AddEmptyCell (5);
			paginator.AddDecimal (totalValue, 8, database.CompanySettings.ValueDecimalDigits);
			paginator.AddString (" / ", 3, HorizontalAlignment.Left);
			paginator.AddDecimal (totalQuantity, 8, qty_decimals);
			paginator.AddString (" = ", 3, HorizontalAlignment.Left);
			paginator.AddDecimal (fifoUnitPrice, 8, criteria.UnitCostDecimals);
			paginator.LineFinished (null);
		}

		/// <summary>
		/// Printed in place of a price for items with a negative balance.
		/// </summary>
		protected void printNotCalculated (IReportPaginator paginator)
		{
			paginator.AddEmptyCell (8);
			paginator.AddEmptyCell (15);
			paginator.AddString ("FIFO Τιμή μονάδος", 30, HorizontalAlignment.Left);
			paginator.AddEmptyCell (5);
			paginator.AddString ("Δεν υπολογίζεται", 30, HorizontalAlignment.Left);
			paginator.LineFinished (null);
		}

		/// <summary>
		/// Warns that the stored value and the ledger value differ; it is printed beneath the FIFO
		/// price line.
		/// </summary>
		protected void printFifoError (IReportPaginator paginator)
		{
			paginator.AddString ("Οι τιμές αρχείου/καρτέλλας είναι διαφορετικές. Από την διαχείριση εγκατάστασης, να γίνει ενημέρωση συνολικής αξίας FIFO", 160, HorizontalAlignment.Left);
			paginator.LineFinished (null);
		}
		
		/// <summary>
		/// Prints progressive quantities on one line and progressive values on a second line below.
		/// </summary>
		protected void printTransfer (IReportPaginator paginator, QtyValueTotals totals, int qty_decimals)
		{
			paginator.AddEmptyCell (8);
			paginator.AddEmptyCell (15);
			paginator.AddString ("Απο μεταφορά", 30, HorizontalAlignment.Left);
			paginator.AddEmptyCell (14);
			paginator.AddEmptyCell (14);
			paginator.AddDecimal (totals.ProgressiveImportsQty, 14, qty_decimals);
			paginator.AddDecimal (totals.ProgressiveExportsQty, 14, qty_decimals);
			paginator.AddDecimal (totals.ProgressiveQtyBalance, 14, qty_decimals);
			paginator.LineFinished (null);
			paginator.AddEmptyCell (24);
			paginator.AddEmptyCell (4);
			paginator.AddEmptyCell (12);
			paginator.AddEmptyCell (12);
			paginator.AddEmptyCell (14);
			paginator.AddEmptyCell (14);
			paginator.AddDecimal (totals.ProgressiveImportsValue, 14, database.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal (totals.ProgressiveExportsValue, 14, database.CompanySettings.ValueDecimalDigits);
			paginator.LineFinished (null);
		}
		
		/// <summary>
		/// Prints two rows: the purchase discount with period and progressive quantities, then the
		/// sales discount with period and progressive values. All shown callers pass 0 decimals for
		/// quantities. Values use the decimal places of the report's own company settings,
		/// whichever company the totals belong to.
		/// </summary>
		protected void printTotals (IReportPaginator paginator, string prefix, QtyValueTotals totals, int qty_decimals = 0)
		{
			paginator.AddEmptyCell (24);
			paginator.AddString (prefix, 15, HorizontalAlignment.Left);
			paginator.AddDecimal (totals.TotalPurchasesDiscount, 14, database.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal (totals.PeriodImportsQty, 14, qty_decimals);
			paginator.AddDecimal (totals.PeriodExportsQty, 14, qty_decimals);
			paginator.AddDecimal (totals.ProgressiveImportsQty, 14, qty_decimals);
			paginator.AddDecimal (totals.ProgressiveExportsQty, 14, qty_decimals);
			paginator.LineFinished (null);
			paginator.AddEmptyCell (24);
			paginator.AddEmptyCell (4);
			paginator.AddEmptyCell (12);
			paginator.AddDecimal (totals.TotalSalesDiscount, 12, database.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal (totals.PeriodImportsValue, 14, database.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal (totals.PeriodExportsValue, 14, database.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal (totals.ProgressiveImportsValue, 14, database.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal (totals.ProgressiveExportsValue, 14, database.CompanySettings.ValueDecimalDigits);
			paginator.LineFinished (null);
		}
	}
}

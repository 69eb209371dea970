/*
 * Builds a printed warehouse item-card report that lists each item's stock movements over a date
 * range, optionally across several companies. Prepare must run before the run hooks: it fixes the
 * caption, collects the distinct item or common codes to report and opens the per-company sources.
 * onRun walks each code, then each company, then each matching item, then each card entry,
 * printing two lines per entry. Each entry's signed quantity, value and discount go at once into
 * the item's running totals and into the shared per-group, per-company and grand totals. The
 * totals are printed at the end of each level.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;

using Em;
using Em.Kartelles;

namespace Em {
	public class ItemsKartellesReport : EmReportBase {
		/// <summary>
		/// Created once per Prepare and shared by every card in the run, so each entry kind's
		/// behaviour record is loaded only the first time it is met.
		/// </summary>
		private KartellaTxnBehaviourCache behaviourCache;
		private KartellaSources sources;
		private QtyValueTotals grandTotals;
		/// <summary>
		/// Keyed by company id and filled in Prepare from the comma-separated Companies criterion;
		/// onRun and the entry handler index it directly by each source's company id.
		/// </summary>
		private Dictionary<string, QtyValueTotals> totalsPerCompany;
		/// <summary>
		/// Reset at the start of each common code group and printed at its end; used only when
		/// GroupByCommonCode is set.
		/// </summary>
		private QtyValueTotals totalsPerCommonCode;
		/// <summary>
		/// Reset when a company section starts for the current code and printed when it ends; used
		/// only in multi-company mode.
		/// </summary>
		private QtyValueTotals totalsPerCommonCodePerCompany;
		/// <summary>
		/// Distinct values of ITEM or COMMON_CODE, kept in the order the item query returned them;
		/// onRun loops over this list.
		/// </summary>
		private List<string> entityCodes;
		private Criteria criteria;

		/// <summary>
		/// Report options: the base item criteria plus flags, a date range defaulting to the
		/// current month, a warehouse and a company selection that starts with the current company.
		/// </summary>
		public class Criteria : BaseCriteriaItems {

			public Criteria(EmDatabase database, string caption) : base(database, caption, "itemsKartelles") {
				this.criteria.Add(new EvriRio.Reports.Criteria.BooleanCriterio("Είδη χωρίς κίνηση", "ItemsWithoutTxns", false));
				this.criteria.Add(new EvriRio.Reports.Criteria.BooleanCriterio("Αλλαγή σελίδας ανά είδος", "NewPagePerItem", false));
				this.criteria.Add(new EvriRio.Reports.Criteria.BooleanCriterio("Ομαδοποίηση και σύνολα ανά κωδικό ομαδοποίησης", "GroupByCommonCode", false));
				this.criteria.Add(new EvriRio.Reports.Criteria.GapCriterio());
				this.dateCrit = new DateRangeCriterio("Ημερομηνία", "Date", QuarofenDate.StartOfMonth(DateTime.Today), DateTime.Today);
				this.criteria.Add(this.dateCrit);
				this.criteria.Add(this.createWarehouseCriterio("Αποθηκευτικός χώρος", "WarehouseCode"));
				this.companiesList = database.Environment.RootTables.UserCmps.GetUserAccessibleCompanies(database.Environment.User);
				this.companiesList.SetSelectedIdsString(database.Environment.Company.Id);
				this.criteria.Add(new EvriRio.Reports.Criteria.MultiSelectCriterio("Εταιρίες", "Companies", 30, this.companiesList));
			}
			
			public bool ItemsWithoutTxns { 
				get { return Cv.ToBool(this["ItemsWithoutTxns"]); }
				set { this["ItemsWithoutTxns"] = value; }
			}
			public bool NewPagePerItem { 
				get { return Cv.ToBool(this["NewPagePerItem"]); }
				set { this["NewPagePerItem"] = value; }
			}
			public string Companies {
				get { return Cv.ToString(this["Companies"]); }
			}
			/// <summary>
			/// Treated as more than one company once the comma-separated Companies string is longer
			/// than two characters.
			/// </summary>
			public bool IsMultiCompany {
				get { return this.Companies.Length > 2; }
			}
			public bool GroupByCommonCode {
				get { return Cv.ToBool(this["GroupByCommonCode"]); }
			}
			public DateTime FromDate {
				get { return Cv.ToDateTime(this["DateFrom"]); }
			}
			public DateTime ToDate {
				get { return Cv.ToDateTime(this["DateTo"]); }
			}

			public void SetDatesToYear(Year year) {
				this["DateFrom"] = year.GetStartOfYear();
				this["DateTo"] = year.GetEndOfYear();
			}

			/// <summary>
			/// When grouping, the filter also requires a non-empty COMMON_CODE, so items without
			/// one are left out of the report.
			/// </summary>
			protected override string onGetSqlFilter() {
				string fltr = base.onGetSqlFilter();
				if (this.GroupByCommonCode) {
					fltr = SqlSyntax.And(fltr, "COMMON_CODE <> ''");
				}
				return fltr;
			}

			/// <summary>
			/// Sets up a single item's card for one company over a whole year. ItemsWithoutTxns is
			/// forced on, so the item is printed even if it has no movements.
			/// </summary>
			public void SetForSpecificItem(string itemCode, string companyId, Year year) {
				this[this.itemCodeCrit.VariableName + "Operator"] = LookupRangeOperator.IsEqual.ToString();
				this[this.itemCodeCrit.VariableName + "Value1"] = itemCode;
				this["Companies"] = companyId;
				this.WarehouseCode = "?";
				this[this.dateCrit.VariableName + "Operator"] = DateRangeOperator.FromTo;
				this[this.dateCrit.VariableName + "Value1"] = year.GetStartOfYear();
				this[this.dateCrit.VariableName + "Value2"] = year.GetEndOfYear();
				this[this.dateCrit.VariableName + "From"] = year.GetStartOfYear();
				this[this.dateCrit.VariableName + "To"] = year.GetEndOfYear();
				this.ItemsWithoutTxns = true;
			}

			/// <summary>
			/// Like SetForSpecificItem, but takes every item in the given warehouse. It leaves
			/// ItemsWithoutTxns unchanged.
			/// </summary>
			public void SetForSpecificWarehouse(string warehouseCode, string companyId, EvriRio.Year year) {
				this[this.itemCodeCrit.VariableName + "Operator"] = LookupRangeOperator.All;
				this["Companies"] = companyId;
				this.WarehouseCode = warehouseCode;
				this[this.dateCrit.VariableName + "Operator"] = DateRangeOperator.FromTo;
				this[this.dateCrit.VariableName + "Value1"] = year.GetStartOfYear();
				this[this.dateCrit.VariableName + "Value2"] = year.GetEndOfYear();
				this[this.dateCrit.VariableName + "From"] = year.GetStartOfYear();
				this[this.dateCrit.VariableName + "To"] = year.GetEndOfYear();
			}


			private DateRangeCriterio dateCrit;
			private MultiSelectList companiesList;
		}


		public ItemsKartellesReport(EmDatabase database) : base(database) {
			this.Caption = "Καρτέλλες Αποθήκης";
		}

		public override BaseCriteria CreateCriteria() {
			return new Criteria(this.database, this.Caption);
		}

		/// <summary>
		/// Must run before onRun, which depends on the criteria, entity codes, sources and totals
		/// set here. Throws ArgumentException for any other criteria type.
		/// </summary>
		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm) {
			if (!(criteria is Criteria)) throw new ArgumentException("Criteria is wrong type");
			this.criteria = ((Criteria)criteria);
			// If neither end of the date range is set, the range becomes the database's whole
			// year. A range with only one end set is kept as it is.
			if (this.criteria.FromDate == DateTime.MinValue && this.criteria.ToDate == DateTime.MinValue) {
				this.criteria.SetDatesToYear(this.database.Year);
			}
			// The caption depends on the warehouse choice: summed, all warehouses, or a single
			// warehouse with its description. Each date bound that is set is then added.
			if (this.criteria.WarehousesSummed) {
				this.Caption = "Καρτέλλες Αποθήκης";
			} else if (this.criteria.AllWarehouses) {
				this.Caption = "Καρτέλλες Αποθήκης όλων των χώρων";
			} else {
				this.Caption = "Καρτέλλες Αποθήκης χώρου " + this.criteria.WarehouseCode + ": " + this.database.Artabl.Warehouses.GetDescription(this.criteria.WarehouseCode);
			}
			if (this.criteria.FromDate != DateTime.MinValue) {
				this.Caption = this.Caption + " από " + EvriRio.Cv.ToString(this.criteria.FromDate);
			}
			if (this.criteria.ToDate != DateTime.MinValue) {
				this.Caption = this.Caption + " έως " + EvriRio.Cv.ToString(this.criteria.ToDate);
			}

			this.behaviourCache = new KartellaTxnBehaviourCache();

			string groupByColumnName = this.criteria.GroupByCommonCode ? "COMMON_CODE" : "ITEM";
			// Items are loaded with the criteria filter and order, grouped by the chosen column.
			// The loop keeps the first occurrence of each value, so duplicates across rows are
			// dropped and query order is kept.
			ModelList items = this.database.Items.LoadMany(this.criteria.GetSqlFilter(), this.criteria.GetSqlOrder(), groupByColumnName);
			this.entityCodes = new List<string>();
			foreach (IModel item in items) {
				string ent = Cv.ToString(item[groupByColumnName]);
				if (!this.entityCodes.Contains(ent)) {
					this.entityCodes.Add(ent);
				}
			}

			// Opened here and closed only in onAfterRun, so the sources stay open for the whole
			// run.
			this.sources = KartellaSourcesFactory.CreateForManyCompanies(this.database.Environment.RootTables, this.criteria.Companies, this.criteria.FromDate, this.criteria.ToDate);
			this.grandTotals = new QtyValueTotals();
			this.totalsPerCompany = new Dictionary<string, QtyValueTotals>();
			foreach (string cmpId in QuarofenStr.CommaStringToList(this.criteria.Companies)) {
				this.totalsPerCompany[cmpId] = new QtyValueTotals();
			}
			this.totalsPerCommonCode = new QtyValueTotals();
			this.totalsPerCommonCodePerCompany = new QtyValueTotals();
			this.sources.OpenDatabases(this.database.Environment);
			return true;
		}
		protected override void onHeaderNeeded(EvriRio.IReportPaginator paginator) {
			this.standardPageHeader(paginator);
			paginator.AddString("Ημ/νία", 8, HorizontalAlignment.Left);
			paginator.AddString("Παραστατικό", 15, HorizontalAlignment.Left);
			paginator.AddString("Αιτιολογία", 30, HorizontalAlignment.Left);
			paginator.AddString("Εισαγωγές", 14, HorizontalAlignment.Right);
			paginator.AddString("Εξαγωγές", 14, HorizontalAlignment.Right);
			paginator.AddString("Προοδευτικές", 14, HorizontalAlignment.Right);
			paginator.AddString("Προοδευτικές", 14, HorizontalAlignment.Right);
			paginator.LineFinished(null);
			paginator.AddString("Πελάτης/Προμηθευτής", 24, HorizontalAlignment.Left);
			paginator.AddString("Αποθ", 4, HorizontalAlignment.Left);
			paginator.AddString("Τιμή μον.", 12, HorizontalAlignment.Right);
			paginator.AddString("Εκπτωση", 12, HorizontalAlignment.Right);
			paginator.AddString("Περιόδου", 14, HorizontalAlignment.Right);
			paginator.AddString("Περιόδου", 14, HorizontalAlignment.Right);
			paginator.AddString("Εισαγωγές", 14, HorizontalAlignment.Right);
			paginator.AddString("Εξαγωγές", 14, HorizontalAlignment.Right);
			paginator.AddString("Υπόλοιπο", 14, HorizontalAlignment.Right);
			paginator.LineFinished(null);
			paginator.SeparatorLine(false);
		}

		/// <summary>
		/// All totals are reset first so running the report again does not add to the last run's
		/// figures.
		/// </summary>
		protected override void onRun(EvriRio.IReportPaginator paginator) {
			this.grandTotals.Reset();
			this.totalsPerCommonCode.Reset();
			this.totalsPerCommonCodePerCompany.Reset();
			foreach (QtyValueTotals totals in this.totalsPerCompany.Values) {
				totals.Reset();
			}
			for (int i = 0; i < this.entityCodes.Count; i++) {
				if (paginator.Canceled) return;
				// The percentage is taken before the code is processed. For example, with 4 codes
				// the reported values are 0, 25, 50 and 75. An empty list skips the loop, so there
				// is no division by zero.
				paginator.NotifyProgress((i * 100) / this.entityCodes.Count);
				this.workOnEntityCode(paginator, this.entityCodes[i]);
				if (this.criteria.NewPagePerItem) paginator.PageFinished();
			}
			// In multi-company mode, per-company totals are printed for each source before the
			// grand totals.
			if (this.criteria.IsMultiCompany) {
				foreach (KartellaCompanySource compSource in this.sources.CompanySources) {
					this.printTotals(paginator, "Σύνολα εταιρίας " + compSource.Company.Name, this.totalsPerCompany[compSource.Company.Id], 0);
				}
			}
			this.printTotals(paginator, "Γενικά Σύνολα", this.grandTotals, 0);
			paginator.ReportFinished();
		}

		protected override void onAfterRun(EvriRio.IReportPaginator paginator) {
			base.onAfterRun(paginator);
			this.sources.CloseDatabases();
		}

		/// <summary>
		/// Prints the group heading and totals only when grouping by common code. In between, every
		/// company source is visited for the code.
		/// </summary>
		private void workOnEntityCode(EvriRio.IReportPaginator paginator, string entityCode) {
			if (this.criteria.GroupByCommonCode) {
				this.totalsPerCommonCode.Reset();
				paginator.AddString("Κωδικός ομαδοποίησης: " + entityCode, 100, HorizontalAlignment.Left);
				paginator.LineFinished(null);
				paginator.SeparatorLine(false);
			}
			foreach (KartellaCompanySource compSource in this.sources.CompanySources) {
				this.workOnEntityOnCompany(paginator, entityCode, compSource);
			}
			if (this.criteria.GroupByCommonCode) {
				this.printTotals(paginator, "Σύνολα κωδικού ομαδοποίησης " + entityCode, this.totalsPerCommonCode, 0);
				paginator.SeparatorLine(false);
			}
		}

		/// <summary>
		/// Opens a separate database for the company in the report's year and closes and
		/// disconnects it after each code. The code value is quoted with the main database's
		/// driver.
		/// </summary>
		private void workOnEntityOnCompany(EvriRio.IReportPaginator paginator, string entityCode, KartellaCompanySource compSource) {
			EmDatabase compDb = new EmDatabase(this.database.Environment, compSource.Company.Id, this.database.Year);
			compDb.OpenDatabase(false);
			string filter = (this.criteria.GroupByCommonCode ? "COMMON_CODE" : "ITEM") + " = " + this.database.Driver.FormatString(entityCode);
			ModelList items = compDb.Items.LoadMany(filter, "ITEM");
			// Companies with no matching items print nothing for this code, not even a heading.
			if (items.Count > 0) {
				if (this.criteria.IsMultiCompany) {
					this.totalsPerCommonCodePerCompany.Reset();
					paginator.AddString("Εταιρία: " + compSource.Company.Name, 100, HorizontalAlignment.Left);
					paginator.LineFinished(null);
					paginator.SeparatorLine(false);
				}
				foreach (ItemRec itemRec in items) {
					this.workOnSpecificItemOnSpecificCompany(paginator, entityCode, compSource, itemRec);					
				}
				if (this.criteria.IsMultiCompany) {
					this.printTotals(paginator, "Σύνολα κωδικού στην εταιρία", this.totalsPerCommonCodePerCompany, 0);
					paginator.SeparatorLine(false);
				}
			}		
			compDb.CloseDatabase();
			compDb.Driver.Disconnect();
		}

		/// <summary>
		/// Builds one item's card for the period and warehouse. Cards with no entries are skipped
		/// unless ItemsWithoutTxns is set.
		/// </summary>
		private void workOnSpecificItemOnSpecificCompany(EvriRio.IReportPaginator paginator, string entityCode, KartellaCompanySource compSource, ItemRec itemRec) {
			ItemKartella kartella = new ItemKartella(compSource, itemRec.Item, this.criteria.FromDate, this.criteria.ToDate, this.criteria.WarehouseCode);
			kartella.LoadData(this.behaviourCache);
			if (!this.criteria.ItemsWithoutTxns && kartella.Entries.Count == 0) {
				return;
			}
			paginator.AddString("Είδος " + itemRec.Item + " " + itemRec.Descrip, 100, HorizontalAlignment.Left);
			paginator.LineFinished(itemRec);
			// A separator is added under the item heading only in single-company, ungrouped mode.
			if (!this.criteria.IsMultiCompany && !this.criteria.GroupByCommonCode) {
				paginator.SeparatorLine(false);
			}
			// Starts the item's totals from the balances before the period. These are printed as
			// the carried-forward line and also added to every aggregate as pre-period amounts.
			QtyValueTotals totals = new QtyValueTotals();
			totals.CopyFrom(kartella.PriorTotals);
			this.printTransfer(paginator, totals, itemRec.Dekadika);
			this.totalsPerCommonCode.UpdateBeforePeriod(totals);
			this.totalsPerCommonCodePerCompany.UpdateBeforePeriod(totals);
			this.grandTotals.UpdateBeforePeriod(totals);
			this.totalsPerCompany[compSource.Company.Id].UpdateBeforePeriod(totals);

			foreach (ItemKartellaEntry entry in kartella.Entries) {
				this.workOnKartellaEntry(paginator, entityCode, itemRec, compSource, kartella, entry, totals);
			}
			// Item totals use the item's own quantity decimals, while the aggregate totals
			// elsewhere pass 0.
			this.printTotals(paginator, "Σύνολα", totals, itemRec.Dekadika);
			paginator.SeparatorLine(false);
		}

		/// <summary>
		/// Handles one card entry. It looks up the entry's behaviour and adds the entry's signed
		/// figures to all five totals. Then it prints the entry on two lines, with quantities on
		/// the first and party, prices and values on the second.
		/// </summary>
		private void workOnKartellaEntry(EvriRio.IReportPaginator paginator, string entityCode, ItemRec itemRec, KartellaCompanySource compSource, ItemKartella kartella, ItemKartellaEntry entry, QtyValueTotals totals) {
			EmDatabase db = (EmDatabase)itemRec.Table.Database;
			// On the first entry of its kind, the related code table record is loaded to build the
			// behaviour. Later entries of the same kind are served from the cache.
			if (!this.behaviourCache.Contains(entry)) {
				ArtablRec artabl = (ArtablRec)entry.InvCodeSubTable.LoadRec(entry.InvCode);
				this.behaviourCache.Put(entry, new ItemKartellaTxnBehaviour(entry.EntryType, artabl));
			}
			ItemKartellaTxnBehaviour behaviour = (ItemKartellaTxnBehaviour)this.behaviourCache.Get(entry);
			// Entries whose behaviour is not shown on the cards are skipped entirely: they neither
			// print nor count in any total.
			if (!behaviour.onKartelles) {
				return;
			}
			// The behaviour's signs orient quantity and value. Whether a figure lands in the
			// imports or exports column comes from inImportsColumn.
			decimal qty = entry.Qty * behaviour.qtySign;
			decimal value = entry.ExtPrice * behaviour.valueSign;
			decimal discount = 0.00M;
			string reltCode = string.Empty;
			// Only sales and purchases get a party code and a discount. For other entry kinds the
			// party column stays empty and the discount is zero.
			if (entry.EntryType == ItemKartellaEntryType.Sale || entry.EntryType == ItemKartellaEntryType.Purchase) {
				if (entry.Record is SaleLineRec) {
					SaleRec personTxn = ((SaleLineRec)entry.Record).RelatedMaster;
					if (personTxn != null) {
						reltCode = personTxn.Company;
					}
				} else if (entry.Record is PurchLineRec) {
					PurchRec personTxn = ((PurchLineRec)entry.Record).RelatedMaster;
					if (personTxn != null) {
						reltCode = personTxn.Company;
					}
				}
				// The discount is the rounded gross amount minus the line's extended price. For
				// example, qty 4 × price 2.50 = 10.00 with ExtPrice 9.00 gives 1.00, which is then
				// multiplied by valueSign.
				discount = (QuarofenMath.Round(entry.Qty * entry.Price, db.CompanySettings.ValueDecimalDigits) - entry.ExtPrice) * behaviour.valueSign;
			}
			// The totals are updated before printing, so the progressive columns on this line
			// already include this entry.
			totals.UpdateInPeriod(behaviour.inImportsColumn, qty, value);
			this.totalsPerCommonCode.UpdateInPeriod(behaviour.inImportsColumn, qty, value);
			this.totalsPerCommonCodePerCompany.UpdateInPeriod(behaviour.inImportsColumn, qty, value);
			this.grandTotals.UpdateInPeriod(behaviour.inImportsColumn, qty, value);
			this.totalsPerCompany[compSource.Company.Id].UpdateInPeriod(behaviour.inImportsColumn, qty, value);

			// The same discount is split by entry kind. Purchases feed the purchase discount
			// total, sales feed the sales discount total and the other side gets zero.
			decimal purchDiscount = entry.EntryType == ItemKartellaEntryType.Purchase ? discount : 0.0M;
			decimal saleDiscount = entry.EntryType == ItemKartellaEntryType.Sale ? discount : 0.0M;
			totals.UpdateDiscounts(saleDiscount, purchDiscount);
			this.totalsPerCommonCode.UpdateDiscounts(saleDiscount, purchDiscount);
			this.totalsPerCommonCodePerCompany.UpdateDiscounts(saleDiscount, purchDiscount);
			this.grandTotals.UpdateDiscounts(saleDiscount, purchDiscount);
			this.totalsPerCompany[compSource.Company.Id].UpdateDiscounts(saleDiscount, purchDiscount);

			paginator.AddDate(entry.InvDate, 8);
			paginator.AddString(entry.GetPrintableId(), 15, HorizontalAlignment.Left);
			paginator.AddString(behaviour.invTitle, 30, HorizontalAlignment.Left);
			// The quantity goes in the imports or exports cell according to the behaviour; the
			// other cell is left blank so the columns stay aligned.
			if (behaviour.inImportsColumn) {
				paginator.AddDecimal(qty, 14, itemRec.Dekadika);
				paginator.AddEmptyCell(14);
			} else {
				paginator.AddEmptyCell(14);
				paginator.AddDecimal(qty, 14, itemRec.Dekadika);
			}
			paginator.AddDecimal(totals.ProgressiveImportsQty, 14, itemRec.Dekadika);
			paginator.AddDecimal(totals.ProgressiveExportsQty, 14, itemRec.Dekadika);
			paginator.AddDecimal(totals.ProgressiveQtyBalance, 14, itemRec.Dekadika);
			// Both lines of the entry are finished with the entry's record, just as the item
			// heading line is finished with its item record.
			paginator.LineFinished(entry.Record);
			paginator.AddString(reltCode, 24, HorizontalAlignment.Left);
			paginator.AddString(entry.WarehouseCode, 4, HorizontalAlignment.Left);
			paginator.AddDecimal(entry.Price, 12, db.CompanySettings.PriceDecimalDigits);
			paginator.AddDecimal(discount, 12, db.CompanySettings.PriceDecimalDigits);
			if (behaviour.inImportsColumn) {
				paginator.AddDecimal(value, 14, db.CompanySettings.ValueDecimalDigits);
				paginator.AddEmptyCell(14);
			} else {
				paginator.AddEmptyCell(14);
				paginator.AddDecimal(value, 14, db.CompanySettings.ValueDecimalDigits);
			}

			paginator.AddDecimal(totals.ProgressiveImportsValue, 14, db.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal(totals.ProgressiveExportsValue, 14, db.CompanySettings.ValueDecimalDigits);
			paginator.LineFinished(entry.Record);
		}

		/// <summary>
		/// Prints the carried-forward line from the item's pre-period totals. Blank cells fill the
		/// columns so the figures fall under the progressive headings of the two-line layout.
		/// </summary>
		protected void printTransfer(EvriRio.IReportPaginator paginator, QtyValueTotals totals, int qty_decimals) {
			paginator.AddEmptyCell(8);
			paginator.AddEmptyCell(15);
			paginator.AddString("Απο μεταφορά", 30, HorizontalAlignment.Left);
			paginator.AddEmptyCell(14);
			paginator.AddEmptyCell(14);
			paginator.AddDecimal(totals.ProgressiveImportsQty, 14, qty_decimals);
			paginator.AddDecimal(totals.ProgressiveExportsQty, 14, qty_decimals);
			paginator.AddDecimal(totals.ProgressiveQtyBalance, 14, qty_decimals);
			paginator.LineFinished(null);
			paginator.AddEmptyCell(24);
			paginator.AddEmptyCell(4);
			paginator.AddEmptyCell(12);
			paginator.AddEmptyCell(12);
			paginator.AddEmptyCell(14);
			paginator.AddEmptyCell(14);
			paginator.AddDecimal(totals.ProgressiveImportsValue, 14, this.database.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal(totals.ProgressiveExportsValue, 14, this.database.CompanySettings.ValueDecimalDigits);
			paginator.LineFinished(null);
		}

		/// <summary>
		/// Prints any totals object on two lines: purchase discount and quantities on the first,
		/// sales discount and values on the second. Values always use the main database's value
		/// decimals.
		/// </summary>
		protected void printTotals(EvriRio.IReportPaginator paginator, string prefix, QtyValueTotals totals, int qty_decimals = 0) {
			paginator.AddEmptyCell(24);
			paginator.AddString(prefix, 15, HorizontalAlignment.Left);
			paginator.AddDecimal(totals.TotalPurchasesDiscount, 14, this.database.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal(totals.PeriodImportsQty, 14, qty_decimals);
			paginator.AddDecimal(totals.PeriodExportsQty, 14, qty_decimals);
			paginator.AddDecimal(totals.ProgressiveImportsQty, 14, qty_decimals);
			paginator.AddDecimal(totals.ProgressiveExportsQty, 14, qty_decimals);
			paginator.LineFinished(null);
			paginator.AddEmptyCell(24);
			paginator.AddEmptyCell(4);
			paginator.AddEmptyCell(12);
			paginator.AddDecimal(totals.TotalSalesDiscount, 12, this.database.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal(totals.PeriodImportsValue, 14, this.database.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal(totals.PeriodExportsValue, 14, this.database.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal(totals.ProgressiveImportsValue, 14, this.database.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal(totals.ProgressiveExportsValue, 14, this.database.CompanySettings.ValueDecimalDigits);
			paginator.LineFinished(null);
		}

	}

}

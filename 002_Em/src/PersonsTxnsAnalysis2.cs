/*
 * Builds a grouped analysis of sale or purchase transaction lines, with nested subtotals by
 * customer or vendor, salesman, territory, item, lot or item dimensions, and a grand total.
 * CreateCriteria supplies the filter form, and Prepare must run before the header or run callbacks
 * because it stores the criteria and builds the chain of Group objects from the chosen sort. onRun
 * loads the keys of matching lines in that sort order and filters each line by the posting
 * behaviour of its invoice code. It then lets the groups close and open as values change, and adds
 * the signed quantity and value to every group and to the grand Totals. Invoice code behaviours
 * and item mean costs are cached in dictionaries that stay filled for the life of the report
 * object.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;
using Em.Artabl.Records;

namespace Em
{
	/// <summary>
	/// Report object with two modes, customers or vendors, fixed at construction; every table,
	/// subtable, caption and group it uses follows from that flag.
	/// </summary>
	internal class PersonsTxnsAnalysis2 : EmReportBase
	{
		#region Report related
		
		/// <summary>
		/// Set once in the constructor and passed on to Criteria, PersonGroup and SalesManGroup so
		/// each of them picks the customer or the vendor side.
		/// </summary>
		private bool isCustomers;
		/// <summary>
		/// SaleLines or PurchaseLines; it supplies both the key list and each loaded line in onRun.
		/// </summary>
		private Table txnLinesTable;
		private SubTable invCodeSubTable;
		/// <summary>
		/// Set by Prepare and null until then, so onHeaderNeeded and onRun depend on Prepare having
		/// run first.
		/// </summary>
		private Criteria criteria;
		/// <summary>
		/// Accumulates every line that passes the filters; it is cleared at the start of onRun and
		/// printed once, after all groups have closed.
		/// </summary>
		private Totals grandTotals = new Totals();
		/// <summary>
		/// Outermost group first, innermost last; rebuilt by initializeGroups on each Prepare.
		/// </summary>
		private List<Group> groups = new List<Group>();
		/// <summary>
		/// Keyed by invoice code and filled lazily by checkInvCodeBehaviour; nothing in this class
		/// clears it, so a behaviour read once is reused by later runs of the same report object.
		/// </summary>
		private Dictionary<string, InvCodeBehaviour> cachedBehaviours = new Dictionary<string, InvCodeBehaviour>();
		/// <summary>
		/// Keyed by item code and filled by getItemMeanUnitCost; it holds 0 for items with no
		/// related record or no average cost.
		/// </summary>
		private Dictionary<string, decimal> cachedItemMeanUnitCosts = new Dictionary<string, decimal>();


		//------------------------------------------------------------------------------------------
		public PersonsTxnsAnalysis2(bool isCustomers, EmDatabase database)
			: base(database)
		{
			this.isCustomers = isCustomers;
			// This caption also goes to the Criteria built by CreateCriteria; Prepare later
			// replaces it with the plain title plus any date bounds.
			this.Caption = isCustomers ? "Ανάλυση Πωλήσεων 2" : "Ανάλυση Αγορών 2";
			// The cast to Table gives both branches of the conditional a common type.
			this.txnLinesTable = isCustomers ? this.database.SaleLines : (Table)this.database.PurchaseLines;
			this.invCodeSubTable = isCustomers ? database.Artabl.SaleTypes : database.Artabl.PurchTypes;
		}
		//------------------------------------------------------------------------------------------
		public override BaseCriteria CreateCriteria()
		{
			// Each call makes a new Criteria bound to this report's side and caption; Prepare
			// accepts only this exact type back.
			return new Criteria(this.database, this.isCustomers, this.Caption);
		}
		//------------------------------------------------------------------------------------------
		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			// Check critera before continuing
			if (!(criteria is Criteria))
				throw new ArgumentException("Criteria is wrong type");
			// The stored criteria drive the grouping, the SQL filter, the sort and the ShowTxns
			// switch used later; Prepare returns true whenever it gets past the type check.
			this.criteria = (Criteria)criteria;

			// Create groups based on wanted sort
			this.initializeGroups(this.criteria.OrderIndex);

			// Set report caption
			this.Caption = this.isCustomers ? "Ανάλυση Πωλήσεων" : "Ανάλυση Αγορών";
			// DateTime.MinValue is taken as an unset bound, so only bounds that were given appear:
			// a range with both ends adds both phrases, and an open start adds only the έως
			// phrase.
			if (this.criteria.FromDate != DateTime.MinValue)
				this.Caption += " από " + Cv.ToString(this.criteria.FromDate);
			if (this.criteria.ToDate != DateTime.MinValue)
				this.Caption += " έως " + Cv.ToString(this.criteria.ToDate);

			return true;
		}
		//------------------------------------------------------------------------------------------
		private void initializeGroups(int selectedSort)
		{
			// The index must match the position of the chosen entry in Criteria.initialize's order
			// list, which adds nine orders in this same sequence. Each branch lists the groups
			// outermost first, in the same column order as that entry's SQL sort; for example
			// index 5 sorts by salesman, person and item, and builds SalesManGroup, PersonGroup
			// and ItemGroup. Any index outside 0 to 8 leaves the list empty, and the indexing
			// after the branches then throws.
			this.groups.Clear();
			// After the branches only the last group gets InnerMost, which suppresses its header
			// and makes its footer the per-value totals row. Every other group is linked to its
			// predecessor as OuterGroup, so a change in an outer value also closes and reopens the
			// groups inside it.
			if (selectedSort == 0) 
			{
				// Order 0: one block per customer or vendor, with a totals row per item inside it.
				this.groups.Add(new PersonGroup(this.database, this.isCustomers));
				this.groups.Add(new ItemGroup(this.database));
			}
			else if (selectedSort == 1)
			{
				this.groups.Add(new SalesManGroup(this.database, this.isCustomers));
				this.groups.Add(new ItemGroup(this.database));
			}
			else if (selectedSort == 2)
			{
				this.groups.Add(new TerritoryGroup(this.database));
				this.groups.Add(new ItemGroup(this.database));
			}
			else if (selectedSort == 3)
			{
				this.groups.Add(new ItemGroup(this.database));
				this.groups.Add(new PersonGroup(this.database, this.isCustomers));
			}
			else if (selectedSort == 4)
			{
				this.groups.Add(new ItemGroup(this.database));
				this.groups.Add(new SalesManGroup(this.database, this.isCustomers));
			}
			else if (selectedSort == 5)
			{
				this.groups.Add(new SalesManGroup(this.database, this.isCustomers));
				this.groups.Add(new PersonGroup(this.database, this.isCustomers));
				this.groups.Add(new ItemGroup(this.database));
			}
			else if (selectedSort == 6)
			{
				this.groups.Add(new SalesManGroup(this.database, this.isCustomers));
				this.groups.Add(new ItemGroup(this.database));
				this.groups.Add(new PersonGroup(this.database, this.isCustomers));
			}
			else if (selectedSort == 7)
			{
				// The sort for this order is ITEM, LOT_ID and then the person, so the lines of
				// each item and lot pair arrive together.
				this.groups.Add(new ItemLotGroup(this.database));
				this.groups.Add(new PersonGroup(this.database, this.isCustomers));
			}
			else if (selectedSort == 8)
			{
				// The sort lists ITEM and the three dimension columns in the same order as
				// ItemDimensionsGroup's fields, then the person.
				this.groups.Add(new ItemDimensionsGroup(this.database));
				this.groups.Add(new PersonGroup(this.database, this.isCustomers));
			}

			// The criteria restricts txn lines anyway
			this.groups[this.groups.Count - 1].InnerMost = true;

			// But we need to set the OuterGroup property
			for (int i = 1; i < this.groups.Count; i++)
				this.groups[i].OuterGroup = this.groups[i - 1];
		}
		//------------------------------------------------------------------------------------------
		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			// Από 22/5/14 (και για να καλυφθεί διαφορετικός τρόπος προσθήκης
			// columns στο report αυτό, πχ ομαδοποίηση με προμηθευτή στο lot
			// report με μόνο total column το πλήθος), δεν θα παρουσιάζουμε πλέον
			// ενιαίο header, αλλά πάντα όσα headers είναι αναγκαία για το
			// τρέχον report, δηλ. προς το innermost group
			this.standardPageHeader(paginator);

			// Column titles come only from the innermost group, because only its totals rows carry
			// the quantity and value columns; outer groups print their own header lines in the
			// body.
			this.groups[this.groups.Count - 1].PrintPageHeader(paginator);

			// The date and document titles use the same widths, 18 and 35, as the first two cells
			// of printDetailLine, so detail rows line up under them.
			if (this.criteria.ShowTxns)
			{
				paginator.AddString("Ημ/νία", 18, HorizontalAlignment.Left);
				paginator.AddString("Παραστατικό", 35, HorizontalAlignment.Left);
				paginator.LineFinished(null);
			}

			paginator.SeparatorLine(false);
		}
		//------------------------------------------------------------------------------------------
		protected override void onRun(IReportPaginator paginator)
		{
			// Reset all
			foreach (Group group in this.groups)
				group.Clear();
			// Groups and grand totals are reset on each run so no sums carry over from an earlier
			// one, while both caches are kept. Progress is the integer percentage of lines
			// handled, e.g. index 50 of 200 gives 25; with no lines the loop body never runs. A
			// cancel returns at once, without closing footers, grand totals or ReportFinished.
			this.grandTotals.Clear();

			// Get innermost group
			Group active = this.groups[this.groups.Count - 1];

			// Get involved lines
			List<PrimaryKey> identities = this.loadIdentities();

			// Variables used repeatedly in the loop below
			int qtySign = 0, valueSign = 0;

			// Loop through lines
			for (int l = 0; l < identities.Count; l++)
			{
				// Check for canceled
				if (paginator.Canceled)
					return;

				// Update progress
				paginator.NotifyProgress((l * 100) / identities.Count);

				// Load line
				SaleLinePurchLineBaseRec lineRec = (SaleLinePurchLineBaseRec)this.txnLinesTable.LoadRec(identities[l]);

				// Subject line to the invcode behaviour and filter it if necessary
				if (lineRec == null)
					continue;
				// qtySign and valueSign are overwritten for every line with the cached behaviour
				// of its invoice code; a code whose behaviour excludes it drops the line here.
				bool include = this.checkInvCodeBehaviour(lineRec, ref qtySign, ref valueSign);
				if (!include)
					continue;
				// A line is kept only if its signed quantity or its signed value is non-zero. With
				// qtySign 0 and valueSign 1, a line of 5 units worth 0 is dropped while one worth
				// 12 is kept; a code with both signs 0 drops every line.
				if ((lineRec.Qty * qtySign == decimal.Zero) && (lineRec.ExtPrice * valueSign == decimal.Zero))
					continue;

				// Set barcode and price print instruction based on whether we
				// have items to print
				if (active.GetType().Name == "ItemGroup")
					active.Totals.printBarcodeAndPrice = true;
				else
					active.Totals.printBarcodeAndPrice = false;

				// Current line is totaled and printed in groups and subgroups
				for (int g = this.groups.Count - 1; g >= 0; g--)
					this.groups[g].CheckGroupFooter(paginator, false, lineRec);
				// Footers were checked innermost first, so inner totals print before the outer
				// total they belong to; headers are then opened outermost first. A closed group
				// holds null values, so after an outer change every group inside it opens again
				// and clears its totals before this line is added.
				for (int g = 0; g < this.groups.Count; g++)
					this.groups[g].CheckGroupHeader(paginator, lineRec);

				// Print txn line if needed
				if (this.criteria.ShowTxns)
					this.printDetailLine(paginator, lineRec);

				// Calculate profit in currency unit
				decimal itemMeanUnitCost = this.getItemMeanUnitCost(lineRec);

				// Update totals
				active.Totals.Update(lineRec, qtySign, valueSign, itemMeanUnitCost);
				// The innermost group was updated just above, so this loop covers the rest and
				// every group receives the line once; each group's totals were cleared when its
				// header opened, so they hold only lines of its current value.
				for (int g = 0; g < this.groups.Count - 1; g++)
					this.groups[g].Totals.Update(lineRec, qtySign, valueSign, itemMeanUnitCost);
				// The grand total receives every kept line and is not cleared during the run.
				this.grandTotals.Update(lineRec, qtySign, valueSign, itemMeanUnitCost);
			}

			// Close all groups
			for (int g = this.groups.Count - 1; g >= 0; g--)
				this.groups[g].CheckGroupFooter(paginator, true, null);
			// The closing pass above prints the footer of each open group, innermost first. When
			// no line was kept, every group is still closed and no footer prints, but the grand
			// totals row below is still printed, with zero sums.
			paginator.SeparatorLine(true);

			// Report group
			this.grandTotals.printBarcodeAndPrice = false;
			// The flag is forced off so the grand totals row carries only its label and the two
			// sums, whatever setting the innermost group uses.
			this.grandTotals.PrintTotals(paginator, "Γενικά Σύνολα", string.Empty, string.Empty,
				false, null);
			paginator.SeparatorLine(true);

			// Finish
			paginator.ReportFinished();
		}
		//------------------------------------------------------------------------------------------
		protected List<PrimaryKey> loadIdentities()
		{
			// Create additional where clause for the identities, as per item exclusions
			string sqlItemsFilter = string.Empty;
			// Item criteria that apply to item table columns, not line columns, are first resolved
			// into a list of item codes. If items A1 and B2 match, the line filter gains an ITEM
			// IN list of those two codes, each passed through the driver's FormatString; if
			// nothing matches, 1 = 0 makes the line query return no rows; a null or empty item
			// filter adds no item restriction. Lines come back in the criteria's sort order, which
			// the group break logic relies on.
			string sqlItemFilter = this.criteria.GetItemsSqlFilter();
			if (sqlItemFilter != null && sqlItemFilter.Length > 0)
			{
				// Get items to be analysed in this report
				List<PrimaryKey> identities = this.database.Items.LoadIdentities(sqlItemFilter, null);
				List<string> itemCodes = identities.ConvertAll(
					new Converter<PrimaryKey,string>(delegate(PrimaryKey pk)
						{ return this.database.Driver.FormatString(Cv.ToString(pk["ITEM"])); }));

				// Set constraint
				if (itemCodes.Count == 0)
					sqlItemsFilter = "1 = 0";
				else
					sqlItemsFilter = "`ITEM` IN (" + string.Join(", ", itemCodes) + ")";
			}

			// Construct txn lines sql filter
			string sqlFilter = SqlSyntax.And(this.criteria.GetSqlFilter(), sqlItemsFilter);

			// Load identities
			return this.txnLinesTable.LoadIdentities(sqlFilter, this.criteria.GetSqlOrder());
		}
		//------------------------------------------------------------------------------------------
		private void printDetailLine(IReportPaginator paginator, SaleLinePurchLineBaseRec lineRec)
		{
			// Cells use widths 18 and 35, then 14 and 14, matching the header and the totals rows.
			// The raw, unsigned Qty and ExtPrice are shown here, unlike the signed sums in the
			// totals.
			paginator.AddDate(lineRec.InvDate, 18);
			paginator.AddString(lineRec.InvCode + " " + EmLogic.GetSeiraStr(lineRec.Seira) 
				+ "-" + lineRec.InvNo, 35, HorizontalAlignment.Left);
			paginator.AddDecimal(lineRec.Qty, 14, 2);
			paginator.AddDecimal(lineRec.ExtPrice, 14, 2);
			paginator.LineFinished(lineRec);
		}
		//------------------------------------------------------------------------------------------
		private bool checkInvCodeBehaviour(SaleLinePurchLineBaseRec lineRec, ref int qtySign, ref int valueSign)
		{
			// Reads the related sale or purchase type of the invoice code once and caches the
			// result. Include comes from the ShowOnKartella flag, and each sign is the type's
			// posting sign when the matching posting flag is set and 0 otherwise. A line without a
			// related type, or of neither line class, gets include false and both signs 0. The
			// signs are returned through the ref parameters.
			InvCodeBehaviour behaviour = null;
			if (!this.cachedBehaviours.ContainsKey(lineRec.InvCode))
			{
				behaviour = new InvCodeBehaviour();
				behaviour.include = false;								// Default

				// Get inv code behaviour
				if (lineRec is SaleLineRec)
				{
					SalesTypeArtablRec saleTypeRec = ((SaleLineRec)lineRec).RelatedInvCode;
					if (saleTypeRec != null)
					{
						behaviour.include = saleTypeRec.ExagogiShowOnKartella;
						behaviour.priceSign = saleTypeRec.ExagogiPostingItemsValue ? saleTypeRec.ExagogiPostingSign : 0;
						behaviour.qtySign = saleTypeRec.ExagogiPostingItemsQty ? saleTypeRec.ExagogiPostingSign : 0;
					}
				}
				else if (lineRec is PurchLineRec)
				{
					PurchTypeArtablRec purchTypeRec = ((PurchLineRec)lineRec).RelatedInvCode;
					if (purchTypeRec != null)
					{
						behaviour.include = purchTypeRec.EisagogiShowOnKartella;
						behaviour.priceSign = purchTypeRec.EisagogiPostingItemsValue ? purchTypeRec.EisagogiPostingSign : 0;
						behaviour.qtySign = purchTypeRec.EisagogiPostingItemsQty ? purchTypeRec.EisagogiPostingSign : 0;
					}
				}

				// Cache
				this.cachedBehaviours[lineRec.InvCode] = behaviour;
			}

			// Get
			behaviour = this.cachedBehaviours[lineRec.InvCode];
			// Read back from the cache on every call, including the first, so new and cached codes
			// take the same path.
			qtySign = behaviour.qtySign;
			valueSign = behaviour.priceSign;

			// Upon return
			return behaviour.include;
		}
		//------------------------------------------------------------------------------------------
		private decimal getItemMeanUnitCost(SaleLinePurchLineBaseRec lineRec)
		{
			// Mean unit cost per item code, computed on first use from the item's average cost. A
			// decimal.MinValue result from GetUnitCost is stored as 0, as is an item with no
			// related record, so the profit of such lines equals their whole value.
			if (!this.cachedItemMeanUnitCosts.ContainsKey(lineRec.Item))
			{
				// Calculate profit in currency unit
				decimal itemMeanUnitCost = 0;
				if (lineRec.RelatedItem != null)
				{
					decimal tmp = lineRec.RelatedItem.GetUnitCost(ItemCostingMethod.Avg);
					if (tmp != decimal.MinValue)
						itemMeanUnitCost = tmp;
				}

				// Save
				this.cachedItemMeanUnitCosts[lineRec.Item] = itemMeanUnitCost;
			}

			// Return
			return this.cachedItemMeanUnitCosts[lineRec.Item];
		}
		//------------------------------------------------------------------------------------------
		#endregion

		#region Inner classes

		//------------------------------------------------------------------------------------------
		public class Criteria : BaseCriteria
		{
			// Fields
			protected bool isCustomers;
			/// <summary>
			/// Criteria form and SQL builder for the report. The person table, field and captions
			/// switch between customers and vendors; the salesman field is SALESMN on both sides,
			/// and only its subtable and captions change.
			/// </summary>
			protected Table personsTable;
			/// <summary>
			/// Line column that the person criterio filters on and that the person orders sort by.
			/// </summary>
			protected string personFieldname;
			protected string personOnom;
			protected string personsOnom;
			protected string personGen;
			protected string personsGen;
			protected string salesmanOnom;
			protected string salesmanGen;
			protected string salesmanFieldname;
			protected SubTable salesmanSubtable;
			/// <summary>
			/// Filters the line's ITEM column directly.
			/// </summary>
			protected LookupRangeCriterio itemCrit;
			/// <summary>
			/// This criterio and the common code, class and category ones apply to item table
			/// columns; GetItemsSqlFilter combines them and loadIdentities turns the result into a
			/// list of item codes.
			/// </summary>
			protected LookupRangeCriterio itemSupplierCrit;
			protected LookupRangeCriterio itemCommonCodeCrit;
			protected LookupRangeCriterio itemClassCrit;
			protected LookupRangeCriterio itemCategoryCrit;
			/// <summary>
			/// The lot, colour, size and third dimension criteria filter line columns in
			/// onGetSqlFilter.
			/// </summary>
			protected LookupRangeCriterio lotCrit;
			protected LookupRangeCriterio colorCrit;
			protected LookupRangeCriterio sizeCrit;
			protected LookupRangeCriterio thirdCrit;
			protected LookupRangeCriterio personCrit;
			protected LookupRangeCriterio salesmanCrit;
			protected LookupRangeCriterio terrCrit;
			protected DateRangeCriterio dateCrit;

			//------------------------------------------------------------------------------
			public Criteria(EmDatabase database, bool isCustomers, string caption)
				: base(database, caption, isCustomers ? "salesAnalysis" : "purchasesAnalysis")
			{
				// Initialize
				this.isCustomers = isCustomers;
				// Captions come in nominative and genitive forms; the genitive ones build the
				// order titles in initialize.
				this.personsTable = isCustomers ? ((EmDatabase)this.Database).Customers : (Table)((EmDatabase)this.Database).Vendors;
				this.personFieldname = isCustomers ? "CUSTNO" : "VENDNO";
				this.personOnom = isCustomers ? "Πελάτης" : "Προμηθευτής";
				this.personsOnom = isCustomers ? "Πελάτες" : "Προμηθευτές";
				this.personGen = isCustomers ? "Πελάτη" : "Προμηθευτή";
				this.personsGen = isCustomers ? "Πελατών" : "Προμηθευτών";
				this.salesmanOnom = isCustomers ? "Πωλητής" : "Αντιπρόσωπος";
				this.salesmanGen = isCustomers ? "Πωλητή" : "Αντιπρόσωπο";
				this.salesmanFieldname = isCustomers ? "SALESMN" : "SALESMN";
				// Salesman lookups use Salesmen for customers and Antiprosopoi for vendors; both
				// read Artabl, narrowed by the subtable's own filter.
				this.salesmanSubtable = isCustomers ? database.Artabl.Salesmen : database.Artabl.Antiprosopoi;

				// Initialize base
				this.initialize();
			}
			//------------------------------------------------------------------------------
			private void initialize()
			{
				// Ordering
				this.Orders.Add(new Order(this.personGen + " & Είδος", this.personFieldname + ", ITEM"));
				// Order positions are the OrderIndex values read by initializeGroups, so
				// reordering, inserting or removing an entry here must be matched there. Each
				// entry's SQL sort lists its columns in the group nesting order, so break
				// detection sees each value's lines together.
				this.Orders.Add(new Order(this.salesmanGen + " & Είδος", this.salesmanFieldname + ", ITEM"));
				this.Orders.Add(new Order("Περιοχή & Είδος", "TERR, ITEM"));
				this.Orders.Add(new Order("Είδος & " + this.personGen, "ITEM, " + this.personFieldname));
				this.Orders.Add(new Order("Είδος & " + this.salesmanGen, "ITEM, " + this.salesmanFieldname));
				this.Orders.Add(new Order(this.salesmanGen + ", " + this.personGen + " & Είδος", 
					this.salesmanFieldname + ", " + this.personFieldname + ", ITEM"));
				this.Orders.Add(new Order(this.salesmanGen + ", Είδος & " + this.personGen, 
					this.salesmanFieldname + ", ITEM, " + this.personFieldname));
				// Sorted by ITEM before LOT_ID because ItemLotGroup compares both fields.
				this.Orders.Add(new Order("Παρτίδα & " + this.personGen, "ITEM, LOT_ID, " + this.personFieldname));
                // This order sorts on DIM_3D, the same column onGetSqlFilter filters thirdCrit on.
                this.Orders.Add(new Order("Διαστάσεις & " + this.personGen, "ITEM, DIM_COLOR, DIM_SIZE, DIM_3D, " + this.personFieldname));

				// Additional criteria
				this.personCrit = new LookupRangeCriterio(this.personOnom, "PersonCode", 
					this.personsTable, this.personFieldname, 10, "COMPANY", 20);
				// PA_CODE lookups into Artabl are narrowed to one code list by the subtable's
				// GetSqlFilter; the same pattern serves territory, class, category, colour, size
				// and third dimension.
				this.salesmanCrit = new LookupRangeCriterio(this.salesmanOnom, "SalesMan", 
					((EmDatabase)this.Database).Artabl, "PA_CODE", 4, "PA_DESCR", 20,
					this.salesmanSubtable.GetSqlFilter());
				this.terrCrit = new LookupRangeCriterio("Περιοχή", "Terr",
					((EmDatabase)this.Database).Artabl, "PA_CODE", 4, "PA_DESCR", 20,
					((EmDatabase)this.Database).Artabl.Territories.GetSqlFilter());
				this.itemCrit = new LookupRangeCriterio("Είδος", "ItemCode", ((EmDatabase)this.Database).Items, 
					"ITEM", 15, "DESCRIP", 20);
				// The extra condition limits the lookup to items with a non-empty common code.
				this.itemCommonCodeCrit = new LookupRangeCriterio("Κωδ. Ομαδοποίησης", "CommonCode", 
					((EmDatabase)this.Database).Items,
					"COMMON_CODE", 18, null, 0, "COMMON_CODE <> ''");
				this.itemSupplierCrit = new LookupRangeCriterio("Προμηθευτής", "Supplier", 
					((EmDatabase)this.Database).Vendors,
					"VENDNO", 10, "COMPANY", 20);
				this.itemClassCrit = new LookupRangeCriterio("Ομάδα είδους", "Class", 
					((EmDatabase)this.Database).Artabl,
					"PA_CODE", 4, "PA_DESCR", 20, ((EmDatabase)this.Database).Artabl.ItemClasses.GetSqlFilter());
				this.itemCategoryCrit = new LookupRangeCriterio("Κατηγορία είδους", "Category", 
					((EmDatabase)this.Database).Artabl,
					"PA_CODE", 4, "PA_DESCR", 20, ((EmDatabase)this.Database).Artabl.ItemCategories.GetSqlFilter());
				this.lotCrit = new LookupRangeCriterio("Παρτίδα", "Lot", ((EmDatabase)this.Database).ItemLots, 
					"LOT_ID", 18, null, 0, null);
				this.colorCrit = new LookupRangeCriterio("Χρώμα", "Color", ((EmDatabase)this.Database).Artabl,
					"PA_CODE", 4, "PA_DESCR", 20, ((EmDatabase)this.Database).Artabl.ItemColors.GetSqlFilter());
				this.sizeCrit = new LookupRangeCriterio("Μέγεθος", "Size", ((EmDatabase)this.Database).Artabl,
					"PA_CODE", 4, "PA_DESCR", 20, ((EmDatabase)this.Database).Artabl.ItemSizes.GetSqlFilter());
				this.thirdCrit = new LookupRangeCriterio("Διαστ. 3", "Third", ((EmDatabase)this.Database).Artabl,
					"PA_CODE", 4, "PA_DESCR", 20, ((EmDatabase)this.Database).Artabl.Item3dDim.GetSqlFilter());
				// Defaults to the first day of the current month through today.
				this.dateCrit = new DateRangeCriterio("Ημερομηνία", "Date",
					QuarofenDate.StartOfMonth(DateTime.Today), DateTime.Today);
				// Criteria appear on the form in this order, with GapCriterio entries separating
				// the blocks.
				this.Criteria.Add(new OrderCriterio("Ταξινόμηση με", this.Orders));
				this.Criteria.Add(new GapCriterio());
				this.Criteria.Add(personCrit);
				this.Criteria.Add(salesmanCrit);
				this.Criteria.Add(terrCrit);
				this.Criteria.Add(new GapCriterio());
				this.Criteria.Add(itemCrit);
				this.Criteria.Add(itemCommonCodeCrit);
				this.Criteria.Add(itemSupplierCrit);
				this.Criteria.Add(itemClassCrit);
				this.Criteria.Add(itemCategoryCrit);
				this.Criteria.Add(lotCrit);
				this.Criteria.Add(colorCrit);
				this.Criteria.Add(sizeCrit);
				this.Criteria.Add(thirdCrit);
				this.Criteria.Add(new GapCriterio());
				this.Criteria.Add(this.dateCrit);
				this.Criteria.Add(new GapCriterio());
				// Default false; when set, onHeaderNeeded adds the document column titles and
				// onRun prints one detail row per line.
				this.Criteria.Add(new BooleanCriterio("Εμφάνιση παραστατικών", "ShowTxns", false));
			}
			//------------------------------------------------------------------------------
			protected override string onGetSqlFilter()
			{
				// Create all constraints
				List<string> constraints = new List<string>();
				// Line-level filters: each criterio turns its range into a condition on the named
				// line column, and the item table criteria are left to GetItemsSqlFilter. A fixed
				// comparison on INVCODE is always added as well.
				constraints.Add(this.itemCrit.GetSqlFilter(this.Database.Driver, this, "ITEM"));
				constraints.Add(this.personCrit.GetSqlFilter(this.Database.Driver, this, this.personFieldname));
				constraints.Add(this.salesmanCrit.GetSqlFilter(this.Database.Driver, this, this.salesmanFieldname));
				constraints.Add(this.terrCrit.GetSqlFilter(this.Database.Driver, this, "TERR"));
				constraints.Add(this.dateCrit.GetSqlFilter(this.Database.Driver, this, "INVDTE"));
				constraints.Add(this.lotCrit.GetSqlFilter(this.Database.Driver, this, "LOT_ID"));
				constraints.Add(this.colorCrit.GetSqlFilter(this.Database.Driver, this, "DIM_COLOR"));
				constraints.Add(this.sizeCrit.GetSqlFilter(this.Database.Driver, this, "DIM_SIZE"));
				constraints.Add(this.thirdCrit.GetSqlFilter(this.Database.Driver, this, "DIM_3D"));

				// Constraints that differ from the control center filter
				constraints.Add("INVCODE < 'Ω'");

				// Put them all toghether
				return SqlSyntax.And(constraints);
			}
			//------------------------------------------------------------------------------
			// Path the item related constraints in order to filter criteria
			public string GetItemsSqlFilter()
			{
				// Create all constraints
				List<string> constraints = new List<string>();
				// Runs against the items table, so the column names are item fields such as
				// SUPPLIER and CLASS, not line fields.
				constraints.Add(this.itemCommonCodeCrit.GetSqlFilter(this.Database.Driver, this, "COMMON_CODE"));
				constraints.Add(this.itemSupplierCrit.GetSqlFilter(this.Database.Driver, this, "SUPPLIER"));
				constraints.Add(this.itemClassCrit.GetSqlFilter(this.Database.Driver, this, "CLASS"));
				constraints.Add(this.itemCategoryCrit.GetSqlFilter(this.Database.Driver, this, "CATEGORY"));

				// Put them all toghether
				return SqlSyntax.And(constraints);
			}
			//------------------------------------------------------------------------------
			public bool ShowTxns { get { return Cv.ToBool(this["ShowTxns"]); } }
			/// <summary>
			/// FromDate and ToDate read the DateFrom and DateTo variables directly, not through
			/// dateCrit.
			/// </summary>
			public DateTime FromDate { get { return Cv.ToDateTime(this["DateFrom"]); } }
			public DateTime ToDate { get { return Cv.ToDateTime(this["DateTo"]); } }
			//------------------------------------------------------------------------------
			public void SetForSpecificPerson(string personNo, Year year)
			{
				// Set relevant sort
				this.OrderIndex = 0;

				// Set person no
				this[this.personCrit.VariableName + "Operator"] = LookupRangeOperator.IsEqual.ToString();
				// Order 0 puts the person outermost. The lookup operator is stored as its name
				// string, and the person code as the first value.
				this[this.personCrit.VariableName + "Value1"] = personNo;

				// Set date range
				this[this.dateCrit.VariableName + "Operator"] = DateRangeOperator.FromTo;
				// The full-year range is written under both the Value1 and Value2 keys and the
				// From and To keys of the date criterio.
				this[this.dateCrit.VariableName + "Value1"] = year.GetStartOfYear();
				this[this.dateCrit.VariableName + "Value2"] = year.GetEndOfYear();
				this[this.dateCrit.VariableName + "From"] = year.GetStartOfYear();
				this[this.dateCrit.VariableName + "To"] = year.GetEndOfYear();
			}
			//------------------------------------------------------------------------------
			public void SetForSpecificItem(string itemNo, Year year)
			{
				// Set relevant sort
				this.OrderIndex = 3;

				// Set item no
				this[this.itemCrit.VariableName + "Operator"] = LookupRangeOperator.IsEqual.ToString();
				// Order 3 sorts by item and then person, so the item becomes the outer group.
				this[this.itemCrit.VariableName + "Value1"] = itemNo;

				// Set date range
				this[this.dateCrit.VariableName + "Operator"] = DateRangeOperator.FromTo;
				this[this.dateCrit.VariableName + "Value1"] = year.GetStartOfYear();
				this[this.dateCrit.VariableName + "Value2"] = year.GetEndOfYear();
				this[this.dateCrit.VariableName + "From"] = year.GetStartOfYear();
				this[this.dateCrit.VariableName + "To"] = year.GetEndOfYear();
			}
		}
		//------------------------------------------------------------------------------------------
		private class InvCodeBehaviour
		{
			/// <summary>
			/// Cached per invoice code by checkInvCodeBehaviour. The signs multiply quantity and
			/// value in the skip test and in Totals.Update, so 0 leaves that measure out of the
			/// sums and -1 subtracts it.
			/// </summary>
			public bool include;							// true/false
			public int qtySign;								// -1, 1, 0
			public int priceSign;							// -1, 1, 0
		}
		//------------------------------------------------------------------------------------------
		private class Group
		{
			// Fields
			private EmDatabase database;
			/// <summary>
			/// Base for one level of the nested grouping. A level is open while groupValues holds
			/// the values of its fields, and the header and footer checks compare those with the
			/// next line and also ask the outer group. Subclasses supply the fields, the lookup
			/// record and the printed rows.
			/// </summary>
			private bool innerMost = false;
			/// <summary>
			/// Set by initializeGroups to the previous group in the list; null for the outermost.
			/// </summary>
			private Group outerGroup = null;
			/// <summary>
			/// A null value means no group is open: no line has been seen yet since Clear, or the
			/// footer has just closed the group. needGroupHeader then reports true, and
			/// needGroupFooter with reportFinished reports false.
			/// </summary>
			private string[] groupValues = null;
			/// <summary>
			/// Lookup record for the current values, loaded once when the group opens and passed to
			/// the header, the footer and LineFinished; it may be null.
			/// </summary>
			private Record associatedRec;
			/// <summary>
			/// Cleared whenever the group opens, so it holds only the lines of the current value.
			/// </summary>
			private Totals totals = new Totals();

			// Constructor
			public Group(EmDatabase database)
			{
				this.database = database;
			}
			//--------------------------------------------------------------------------
			public EmDatabase Database { get { return this.database; } }
			public bool InnerMost
			{
				get { return this.innerMost; }
				set { this.innerMost = value; }
			}
			public Group OuterGroup
			{
				get { return this.outerGroup; }
				set { this.outerGroup = value; }
			}
			/// <summary>
			/// The base has no fields, so its value array is empty; every group built by
			/// initializeGroups overrides this.
			/// </summary>
			public virtual string[] GroupFieldNames { get { return new string[0]; } }
			public Totals Totals { get { return this.totals; } }
			//--------------------------------------------------------------------------
			public void Clear()
			{
				// Prints no footer; onRun calls it before each run so that values left open by an
				// earlier run are dropped.
				this.groupValues = null;
				this.totals.Clear();
			}
			public virtual void PrintPageHeader(IReportPaginator paginator) { }
			//--------------------------------------------------------------------------
			protected string[] getGroupValues(Record txnRec)
			{
				// One string per field, in GroupFieldNames order, read from the line by field
				// name; the property returns a new array on each access.
				string[] values = new string[this.GroupFieldNames.Length];
				for (int i = 0; i < this.GroupFieldNames.Length; i++)
					values[i] = Cv.ToString(txnRec[this.GroupFieldNames[i]]);
				return values;
			}
			//--------------------------------------------------------------------------
			protected bool groupValuesEqual(string[] a1, string[] a2)
			{
				// None equal?
				if (a1 == null && a2 == null)
					return true;
				// Compares element by element with ordinal string equality; two null arrays are
				// equal, a single null is not, and arrays of different lengths are not.
				if ((a1 == null && a2 != null) || (a1 != null && a2 == null))
					return false;

				// Length check
				if (a1.Length != a2.Length)
					return false;

				// Go
				for (int i = 0; i < a1.Length; i++)
					if (a1[i] != a2[i])
						return false;
				return true;
			}
			//--------------------------------------------------------------------------
			protected bool needGroupHeader(Record txnRec)
			{
				// Check if there is mismatch
				bool need = this.groupValues == null || !this.groupValuesEqual(this.groupValues, this.getGroupValues(txnRec));

				// Recursive call to outer groups
				if (this.outerGroup != null)
					need = need || this.outerGroup.needGroupHeader(txnRec);

				// The OR with the outer group's answer makes an inner group reopen when an outer
				// value changes even if its own value is the same, e.g. the same item under a new
				// customer.
				return need;
			}
			//---------------------------------------------------------------------------
			public void CheckGroupHeader(IReportPaginator paginator, SaleLinePurchLineBaseRec txnRec)
			{
				// Check if there is mismatch
				if (!this.needGroupHeader(txnRec))
					return;

				// Get new info
				this.groupValues = this.getGroupValues(txnRec);
				// Only outer groups print a header line; the innermost group shows its values in
				// its footer row instead.
				this.associatedRec = this.getAssociatedRec(this.groupValues);

				// Reset totals
				this.totals.Clear();

				// Print group header if not innermost
				if (!this.innerMost)
				{
					this.printGroupHeader(paginator, this.groupValues, this.associatedRec);
					paginator.SeparatorLine(false);
				}
			}
			//--------------------------------------------------------------------------
			protected bool needGroupFooter(bool reportFinished, Record txnRec)
			{
				// With reportFinished set, an open group always closes; otherwise it closes when a
				// line arrives whose values differ. A null line with reportFinished false closes
				// nothing on its own account.
				bool need;
				if (reportFinished)
					need = this.groupValues != null;
				else
					need = txnRec != null && this.groupValues != null && !this.groupValuesEqual(this.groupValues, this.getGroupValues(txnRec));

				// Recursive call to outer groups
				if (this.outerGroup != null)
					need = need || this.outerGroup.needGroupFooter(reportFinished, txnRec);

				return need;
			}
			//-------------------------------------------------------------------------
			public void CheckGroupFooter(IReportPaginator paginator, bool reportFinished, SaleLinePurchLineBaseRec txnRec)
			{
				// Check if there is mismatch
				if (!this.needGroupFooter(reportFinished, txnRec))
					return;

				// Build group footer
				if (!this.innerMost)
					paginator.SeparatorLine(false);
				// The footer prints with the values still held, then groupValues becomes null so
				// the next CheckGroupHeader reopens the group. Outer groups get a separator line
				// before their totals row and an extra LineFinished after it.
				this.printGroupFooter(paginator, this.groupValues, this.associatedRec);
				this.groupValues = null;
				if (!this.innerMost)
					paginator.LineFinished(null);
			}
			//-------------------------------------------------------------------------
			protected virtual Record getAssociatedRec(string[] groupValues) { return null; }
			/// <summary>
			/// The base versions return no record and print nothing; every group built by
			/// initializeGroups overrides them.
			/// </summary>
			protected virtual void printGroupHeader(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
			}
			protected virtual void printGroupFooter(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
			}
		}
		//------------------------------------------------------------------------------------------
		private class ItemGroup : Group
		{
			//------------------------------------------------------------------------
			public ItemGroup(EmDatabase database) : base(database) { }
			//------------------------------------------------------------------------
			public override string[] GroupFieldNames
			{
				// Breaks on the line's ITEM column; the associated record is the item, which
				// supplies description and barcode.
				get { return new string[] { "ITEM" }; }
			}
			//------------------------------------------------------------------------
			public override void PrintPageHeader(IReportPaginator paginator)
			{
				// onHeaderNeeded calls this only on the innermost group; the totals column titles
				// are added only when this group is innermost.
				paginator.AddString("Κωδικός", 18, HorizontalAlignment.Left);
				paginator.AddString("Περιγραφή", 35, HorizontalAlignment.Left);
				if (this.InnerMost)
					this.Totals.PrintHeaderCells(paginator);
				paginator.LineFinished(null);
			}
			//------------------------------------------------------------------------
			protected override Record getAssociatedRec(string[] groupValues)
			{
				// groupValues[0] is the item code string read from the line.
				return this.Database.Items.LoadRec(groupValues[0]);
			}
			//------------------------------------------------------------------------
			protected override void printGroupHeader(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
				paginator.AddString("Είδος", 18, HorizontalAlignment.Left);
				paginator.AddString(groupValues[0], 18, HorizontalAlignment.Left);
				string desc = associatedRec == null ? string.Empty : ((ItemRec)associatedRec).Descrip;
				paginator.AddString(desc, 35, HorizontalAlignment.Left);
				paginator.LineFinished(associatedRec);
			}
			//------------------------------------------------------------------------
			protected override void printGroupFooter(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
				string col1, col2, col3;
				if (this.InnerMost)
				{
					// As innermost, the row shows code, description and barcode; the barcode cell
					// appears only when printBarcodeAndPrice is set, which onRun does for an
					// innermost ItemGroup.
					col1 = groupValues[0];
					col2 = associatedRec == null ? string.Empty : ((ItemRec)associatedRec).Descrip;
					col3 = associatedRec == null ? string.Empty : ((ItemRec)associatedRec).BarCode;
				}
				else
				{
					// As an outer group, the row carries a label and the description, or the code
					// when the item record is missing.
					col1 = "Σύνολα είδους";
					col2 = associatedRec == null ? groupValues[0] : ((ItemRec)associatedRec).Descrip;
					col3 = "";
				}
				this.Totals.PrintTotals(paginator, col1, col2, col3, this.InnerMost, associatedRec);
			}
		}
		//------------------------------------------------------------------------------------------
		private class ItemLotGroup : Group
		{
			//------------------------------------------------------------------------
			public ItemLotGroup(EmDatabase database) : base(database) { }
			//------------------------------------------------------------------------
			public override string[] GroupFieldNames
			{
				// Two fields, so a change of lot within the same item also closes the group.
				get { return new string[] { "ITEM", "LOT_ID" }; }
			}
			//------------------------------------------------------------------------
			public override void PrintPageHeader(IReportPaginator paginator)
			{
				paginator.AddString("Είδος", 18, HorizontalAlignment.Left);
				paginator.AddString("Παρτίδα", 35, HorizontalAlignment.Left);
				if (this.InnerMost)
					this.Totals.PrintHeaderCells(paginator);
				paginator.LineFinished(null);
			}
			//------------------------------------------------------------------------
			protected override Record getAssociatedRec(string[] groupValues)
			{
				// Loads the lot record by item code and lot id; its Descrip fills the header.
				return this.Database.ItemLots.LoadRec(groupValues[0], groupValues[1]);
			}
			//------------------------------------------------------------------------
			protected override void printGroupHeader(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
				paginator.AddString("Είδος", 18, HorizontalAlignment.Left);
				paginator.AddString(groupValues[0], 18, HorizontalAlignment.Left);
				string desc = associatedRec == null ? string.Empty : ((ItemLotRec)associatedRec).Descrip;
				paginator.AddString(desc, 35, HorizontalAlignment.Left);
				paginator.AddString("Παρτίδα", 18, HorizontalAlignment.Left);
				paginator.AddString(groupValues[1], 18, HorizontalAlignment.Left);
				paginator.LineFinished(associatedRec);
			}
			//------------------------------------------------------------------------
			protected override void printGroupFooter(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
				string col1, col2;
				if (this.InnerMost)
				{
					// Innermost rows show item and lot in separate columns; outer totals join them
					// with a space after a label.
					col1 = groupValues[0];
					col2 = groupValues[1];
				}
				else
				{
					col1 = "Σύνολα παρτίδας";
					col2 = groupValues[0] + " " + groupValues[1];
				}
				this.Totals.PrintTotals(paginator, col1, col2, string.Empty, this.InnerMost, associatedRec);
			}
		}
		//------------------------------------------------------------------------------------------
		private class ItemDimensionsGroup : Group
		{
			//------------------------------------------------------------------------
			public ItemDimensionsGroup(EmDatabase database) : base(database) { }
			//------------------------------------------------------------------------
			public override string[] GroupFieldNames
			{
				// A change in any one of the four values starts a new group.
				get { return new string[] { "ITEM", "DIM_COLOR", "DIM_SIZE", "DIM_3D" }; }
			}
			//------------------------------------------------------------------------
			public override void PrintPageHeader(IReportPaginator paginator)
			{
				paginator.AddString("Κωδικός", 18, HorizontalAlignment.Left);
				paginator.AddString("Διαστάσεις", 35, HorizontalAlignment.Left);
				if (this.InnerMost)
					this.Totals.PrintHeaderCells(paginator);
				paginator.LineFinished(null);
			}
			//------------------------------------------------------------------------
			protected override Record getAssociatedRec(string[] groupValues)
			{
				// Loads the dimension record using all four values.
				return this.Database.ItemDimensions.LoadRec(groupValues[0], groupValues[1], groupValues[2], groupValues[3]);
			}
			//------------------------------------------------------------------------
			protected override void printGroupHeader(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
                // The label cell here is 5 wide and the text cell 60, unlike the 18 and 35 used by
                // the other group headers.
                paginator.AddString("Είδος", 5, HorizontalAlignment.Left);
				paginator.AddString(groupValues[0], 18, HorizontalAlignment.Left);
                string x = "Χρωμα: " + groupValues[1] + ",  Μέγεθος: " + groupValues[2] + ",  Διαστ. 3: " + groupValues[3];
                paginator.AddString(x, 60, HorizontalAlignment.Left);
				paginator.LineFinished(associatedRec);
			}
			//------------------------------------------------------------------------
			protected override void printGroupFooter(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
				string col1, col2;
				if (this.InnerMost)
				{
                    col1 = groupValues[0];
                    // col2 goes into the 35-wide second cell of PrintTotals, hence the short
                    // labels.
                    col2 = "Χρ:" + groupValues[1] + ",  Μγ:" + groupValues[2] + ",  Δ3:" + groupValues[3];
				}
				else
				{
					col1 = "Σύνολα διαστασης: ";
					col2 = groupValues[0] + ",  Χ:" + groupValues[1] + ",  Μ:" + groupValues[2] + ",  Δ:" + groupValues[3];
				}
				this.Totals.PrintTotals(paginator, col1, col2, string.Empty, this.InnerMost, associatedRec);
			}
		}
		//------------------------------------------------------------------------------------------
		private class PersonGroup : Group
		{
			// Fields
			private bool isCustomers;
			/// <summary>
			/// Key column and lookup table switch between customers and vendors; the display name
			/// comes from the COMPANY field of the loaded record.
			/// </summary>
			private string codeFieldName;
			private Table personsTable;
			private string captionOnomastiki;
			private string captionGeniki;

			//------------------------------------------------------------------------
			public PersonGroup(EmDatabase database, bool isCustomers) : base(database)
			{
				// Initialize
				this.isCustomers = isCustomers;
				this.codeFieldName = isCustomers ? "CUSTNO" : "VENDNO";
				this.personsTable = isCustomers ? this.Database.Customers : (Table)this.Database.Vendors;
				this.captionOnomastiki = isCustomers ? "Πελάτης" : "Προμηθευτής";
				this.captionGeniki = isCustomers ? "Πελάτη" : "Προμηθευτή";
			}
			//------------------------------------------------------------------------
			public override string[] GroupFieldNames
			{
				get { return new string[] { this.isCustomers ? "CUSTNO" : "VENDNO" }; }
			}
			//------------------------------------------------------------------------
			public override void PrintPageHeader(IReportPaginator paginator)
			{
				paginator.AddString(this.captionOnomastiki, 18, HorizontalAlignment.Left);
				paginator.AddString("Επωνυμία", 35, HorizontalAlignment.Left);
				if (this.InnerMost)
					this.Totals.PrintHeaderCells(paginator);
				paginator.LineFinished(null);
			}
			//------------------------------------------------------------------------
			protected override Record getAssociatedRec(string[] groupValues)
			{
				// Builds a one-field key from the code column and the value read from the line.
				PrimaryKey pk = new PrimaryKey(this.codeFieldName, groupValues[0]);
				return this.personsTable.LoadRec(pk);
			}
			//------------------------------------------------------------------------
			protected override void printGroupHeader(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
				paginator.AddString(this.captionOnomastiki, 18, HorizontalAlignment.Left);
				paginator.AddString(groupValues[0], 18, HorizontalAlignment.Left);
				string desc = associatedRec == null ? string.Empty : Cv.ToString(associatedRec["COMPANY"]);
				paginator.AddString(desc, 35, HorizontalAlignment.Left);
				paginator.LineFinished(associatedRec);
			}
			//------------------------------------------------------------------------
			protected override void printGroupFooter(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
				string col1, col2;
				if (this.InnerMost)
				{
					col1 = groupValues[0];
					col2 = associatedRec == null ? string.Empty : Cv.ToString(associatedRec["COMPANY"]);
				}
				else
				{
					// The outer footer puts the genitive caption in the label and falls back to
					// the raw code when the person record is missing.
					col1 = "Σύνολα " + this.captionGeniki;
					col2 = associatedRec == null ? groupValues[0] : Cv.ToString(associatedRec["COMPANY"]);
				}
				this.Totals.PrintTotals(paginator, col1, col2, string.Empty, this.InnerMost, associatedRec);
			}
		}
		//------------------------------------------------------------------------------------------
		private class SalesManGroup : Group
		{
			// Fields
			private bool isCustomers;
			/// <summary>
			/// Same SALESMN column on both sides; only the lookup subtable and the captions differ.
			/// </summary>
			private string codeFieldName;
			private string captionOnomastiki;
			private string captionGeniki;
			private SubTable subTable;

			//------------------------------------------------------------------------
			public SalesManGroup(EmDatabase database, bool isCustomers) : base(database)
			{
				// Initialize
				this.isCustomers = isCustomers;
				this.codeFieldName = isCustomers ? "SALESMN" : "SALESMN";
				this.captionOnomastiki = isCustomers ? "Πωλητής" : "Αντιπρόσωπος";
				this.captionGeniki = isCustomers ? "Πωλητή" : "Αντιπρόσωπο";
				this.subTable = isCustomers ? database.Artabl.Salesmen : database.Artabl.Antiprosopoi;
			}
			//------------------------------------------------------------------------
			public override string[] GroupFieldNames
			{
				get { return new string[] { this.isCustomers ? "SALESMN" : "SALESMN" }; }
			}
			//------------------------------------------------------------------------
			public override void PrintPageHeader(IReportPaginator paginator)
			{
				paginator.AddString(this.captionOnomastiki, 18, HorizontalAlignment.Left);
				paginator.AddString("Τίτλος", 35, HorizontalAlignment.Left);
				if (this.InnerMost)
					this.Totals.PrintHeaderCells(paginator);
				paginator.LineFinished(null);
			}
			//------------------------------------------------------------------------
			protected override Record getAssociatedRec(string[] groupValues)
			{
				// Looks the code up in this side's subtable; the record's PaDescr supplies the
				// title.
				return this.subTable.LoadRec(groupValues[0]);
			}
			//------------------------------------------------------------------------
			protected override void printGroupHeader(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
				// An empty salesman code is shown as (χωρίς) in the header, while the footer still
				// prints the raw, empty code.
				string val = groupValues[0].Length == 0 ? "(χωρίς)" : groupValues[0];
				if (!this.InnerMost)
					paginator.AddString(this.captionOnomastiki, 18, HorizontalAlignment.Left);
				paginator.AddString(val, 18, HorizontalAlignment.Left);
				if (associatedRec != null)
					paginator.AddString(((ArtablRec)associatedRec).PaDescr, 30, HorizontalAlignment.Left);
				paginator.LineFinished(associatedRec);
			}
			//------------------------------------------------------------------------
			protected override void printGroupFooter(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
				string col1, col2;
				if (this.InnerMost)
				{
					col1 = groupValues[0];
					col2 = associatedRec == null ? string.Empty : ((ArtablRec)associatedRec).PaDescr;
				}
				else
				{
					col1 = "Σύνολα " + this.captionGeniki;
					col2 = associatedRec == null ? groupValues[0] : ((ArtablRec)associatedRec).PaDescr;
				}
				this.Totals.PrintTotals(paginator, col1, col2, string.Empty, this.InnerMost, associatedRec);
			}
		}
		//------------------------------------------------------------------------------------------
		private class TerritoryGroup : Group
		{
			//------------------------------------------------------------------------
			public TerritoryGroup(EmDatabase database) : base(database) { }
			//------------------------------------------------------------------------
			public override string[] GroupFieldNames
			{
				// Breaks on the line's TERR column and looks the code up in the Territories
				// subtable.
				get { return new string[] { "TERR" }; }
			}
			//------------------------------------------------------------------------
			public override void PrintPageHeader(IReportPaginator paginator)
			{
				paginator.AddString("Περιοχή", 18, HorizontalAlignment.Left);
				paginator.AddString("Τίτλος", 35, HorizontalAlignment.Left);
				if (this.InnerMost)
					this.Totals.PrintHeaderCells(paginator);
				paginator.LineFinished(null);
			}
			//------------------------------------------------------------------------
			protected override Record getAssociatedRec(string[] groupValues)
			{
				return this.Database.Artabl.Territories.LoadRec(groupValues[0]);
			}
			//------------------------------------------------------------------------
			protected override void printGroupHeader(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
				if (!this.InnerMost)
					paginator.AddString("Περιοχή", 18, HorizontalAlignment.Left);
				paginator.AddString(groupValues[0], 18, HorizontalAlignment.Left);
				if (associatedRec != null)
					paginator.AddString(((ArtablRec)associatedRec).PaDescr, 30, HorizontalAlignment.Left);
				paginator.LineFinished(associatedRec);
			}
			//------------------------------------------------------------------------
			protected override void printGroupFooter(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
				string col1, col2;
				if (this.InnerMost)
				{
					col1 = groupValues[0];
					col2 = associatedRec == null ? string.Empty : ((ArtablRec)associatedRec).PaDescr;
				}
				else
				{
					col1 = "Σύνολα περιοχής";
					col2 = associatedRec == null ? groupValues[0] : ((ArtablRec)associatedRec).PaDescr;
				}
				this.Totals.PrintTotals(paginator, col1, col2, string.Empty, this.InnerMost, associatedRec);
			}
		}
		//------------------------------------------------------------------------------------------
		private class Totals
		{
			// Fields
			private decimal totalQtys;
			/// <summary>
			/// Running sums for one group or for the grand total. Quantity and value are signed by
			/// the invoice code behaviour, and lastPrice holds the unit price of the most recent
			/// line.
			/// </summary>
			private decimal totalPrices;
			private decimal totalProfit;

			//---------------------------------------------------------------------------
			private decimal savedItemMeanUnitCost;
			/// <summary>
			/// Clear leaves this as is; the next Update overwrites it, and it is printed only when
			/// printBarcodeAndPrice is set.
			/// </summary>
			private decimal lastPrice;
			//---------------------------------------------------------------------------
			public bool printBarcodeAndPrice = false;

			//---------------------------------------------------------------------------
			public void Clear()
			{
				// Resets the sums and the saved cost, while the barcode flag and lastPrice keep
				// their values.
				this.totalQtys = 0;
				this.totalPrices = 0;
				this.totalProfit = 0;
				this.savedItemMeanUnitCost = 0;
			}
			//---------------------------------------------------------------------------
			public void Update(SaleLinePurchLineBaseRec lineRec, int qtySign, int pricesSign, decimal itemMeanUnitCost)
			{
				// Each line adds Qty times qtySign and ExtPrice times pricesSign.
				this.totalQtys += lineRec.Qty * qtySign;
				this.totalPrices += lineRec.ExtPrice * pricesSign;
				this.lastPrice = lineRec.Price;
				decimal profit = 0;
				// Profit is the margin over the mean unit cost times the quantity, signed like the
				// value. For Qty 4, ExtPrice 100 and cost 20: (25 - 20) × 4 = 20, and with
				// pricesSign -1 the total drops by 20. A zero quantity gives zero profit and
				// avoids dividing by zero.
				if (lineRec.Qty != decimal.Zero)
					profit = (lineRec.ExtPrice / lineRec.Qty - itemMeanUnitCost) * lineRec.Qty;
				this.totalProfit += profit * pricesSign;
				this.savedItemMeanUnitCost = itemMeanUnitCost;
			}
			//---------------------------------------------------------------------------
			public void Update(Totals other)
			{
				// Adds another set's three sums; lastPrice and the saved cost are not taken over.
				this.totalQtys += other.totalQtys;
				this.totalPrices += other.totalPrices;
				this.totalProfit += other.totalProfit;
			}
			//---------------------------------------------------------------------------
			public void PrintHeaderCells(IReportPaginator paginator)
			{
				// Titles are right aligned in widths 14 and 14 and, when the flag is set, 14 and
				// 20, matching the cells PrintTotals writes.
				paginator.AddString("Ποσότητα", 14, HorizontalAlignment.Right);
				paginator.AddString("Αξία", 14, HorizontalAlignment.Right);
				
				if (printBarcodeAndPrice)
				{
					paginator.AddString("Barcode Είδους", 14, HorizontalAlignment.Right);
					paginator.AddString("Τιμή μονάδος είδους", 20, HorizontalAlignment.Right);
				}
			}
			//---------------------------------------------------------------------------
			public void PrintTotals(IReportPaginator paginator, string col1, string col2, string col3, bool asInnerTotals, Record associatedRec)
			{
				// Two label cells of 18 and 35, then quantity and value with two decimals each.
				paginator.AddString(col1, 18, HorizontalAlignment.Left);
				paginator.AddString(col2, 35, HorizontalAlignment.Left);
				paginator.AddDecimal(this.totalQtys, 14, 2);
				paginator.AddDecimal(this.totalPrices, 14, 2);

				if (printBarcodeAndPrice)
				{
					// col3 carries the item barcode for an innermost ItemGroup; the price shown is
					// the last line's unit price, not an average.
					paginator.AddString(col3, 14, HorizontalAlignment.Left);
					paginator.AddDecimal(this.lastPrice, 20, 2);
				}

				paginator.LineFinished(associatedRec);
			}
		}
		//------------------------------------------------------------------------------

		#endregion
	}
}

/*
 * Builds a sales or purchases analysis report over transaction lines, grouped by a sort the user
 * picks, such as person then item. Criteria turns the user's choices into two SQL filters: one on
 * line columns and one on the items table. loadIdentities resolves the items filter into an ITEM
 * IN list before it loads line keys in the chosen order. Prepare turns the sort index into a chain
 * of Group objects, outermost first, each linked to its outer level. onRun then reads each line,
 * closes groups whose key changed from the innermost outward and opens new ones from the outermost
 * inward. It adds the line's signed quantity, value and profit to every group's Totals and to the
 * grand totals; the innermost group's footer is its one-row total per key.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports.Criteria;
namespace Em
{
	/// <summary>
	///Ανάλυση Πωλήσεων (ελευθέρως επιλεγμένοι όμαδες) 
	/// </summary>
	internal class PersonsTxnsAnalysis : EmReportBase
	{
		#region Criteria
		/// <summary>
		/// Διάφορα κριτήρια
		/// </summary>
		public class Criteria : BaseCriteria
		{
			#region FormInfo
			/// <summary>
			/// Chooses customer (sales) or vendor (purchases) tables, field names and captions; set
			/// once in the constructor before initialize reads the derived fields.
			/// </summary>
			protected bool isCustomers;
			protected Table personsTable;
			/// <summary>
			/// personFieldname is CUSTNO or VENDNO and names both the line column filtered in
			/// onGetSqlFilter and the sort column in Orders; salesmanFieldname is SALESMN in either
			/// case.
			/// </summary>
			protected string personFieldname;
			/// <summary>
			/// Nominative and genitive, singular and plural captions used to build criterion and
			/// sort labels.
			/// </summary>
			protected string personOnom;
			protected string personsOnom;
			protected string personGen;
			protected string personsGen;
			protected string salesmanOnom;
			protected string salesmanGen;
			protected string salesmanFieldname;
			/// <summary>
			/// Artabl sub-table whose SQL filter restricts the salesman lookup to salesmen or to
			/// antiprosopoi rows.
			/// </summary>
			protected SubTable salesmanSubtable;
			/// <summary>
			/// itemSupplierCrit, itemCommonCodeCrit, itemClassCrit and itemCategoryCrit describe
			/// item master fields and feed GetItemsSqlFilter; the remaining criteria filter line
			/// columns in onGetSqlFilter.
			/// </summary>
			protected LookupRangeCriterio itemCrit;
			protected LookupRangeCriterio itemSupplierCrit;
			protected LookupRangeCriterio itemCommonCodeCrit;
			protected LookupRangeCriterio itemClassCrit;
			protected LookupRangeCriterio itemCategoryCrit;
			protected LookupRangeCriterio lotCrit;
			protected LookupRangeCriterio colorCrit;
			protected LookupRangeCriterio sizeCrit;
			protected LookupRangeCriterio thirdCrit;
			protected LookupRangeCriterio personCrit;
			protected LookupRangeCriterio salesmanCrit;
			protected LookupRangeCriterio terrCrit;
			/// <summary>
			/// SetForSpecificPerson and SetForSpecificItem write VariableName plus From and To,
			/// giving the DateFrom and DateTo keys that FromDate and ToDate read back.
			/// </summary>
			protected DateRangeCriterio dateCrit;
			#endregion

			/// <summary>
			/// The fields must be set before initialize runs, because the Orders and lookups it
			/// builds use the person and salesman names, captions and tables.
			/// </summary>
			public Criteria(EmDatabase database, bool isCustomers, string caption)
				: base(database, caption, isCustomers ? "salesAnalysis" : "purchasesAnalysis")
			{
				this.isCustomers = isCustomers;
				// The cast gives both branches of the conditional the common type Table.
				personsTable = isCustomers ? database.Customers : (Table)database.Vendors;
				personFieldname = isCustomers ? "CUSTNO" : "VENDNO";
				personOnom = isCustomers ? "Πελάτης" : "Προμηθευτής";
				personsOnom = isCustomers ? "Πελάτες" : "Προμηθευτές";
				personGen = isCustomers ? "Πελάτη" : "Προμηθευτή";
				personsGen = isCustomers ? "Πελατών" : "Προμηθευτών";
				salesmanOnom = isCustomers ? "Πωλητής" : "Αντιπρόσωπος";
				salesmanGen = isCustomers ? "Πωλητή" : "Αντιπρόσωπο";
				salesmanFieldname = isCustomers ? "SALESMN" : "SALESMN";
				salesmanSubtable = isCustomers ? database.Artabl.Salesmen : (SubTable)database.Artabl.Antiprosopoi;
				initialize();
			}

			/// <summary>
			/// The base keeps the database as DatabaseWithTables; the lookups below need Em's tables.
			/// </summary>
			public new EmDatabase Database
			{
				get { return (EmDatabase)base.Database; }
			}

			#region Private Methods
			/// <summary>
			/// Registers the nine sort orders and the criteria in display order. An order's
			/// position in Orders is the OrderIndex that initializeGroups maps to a group chain, so
			/// the two lists must stay in step: index 0 is person and item, 3 is item and person, 7
			/// is lot and 8 is dimensions.
			/// </summary>
			private void initialize()
			{
				// Each order lists the key columns of its groups in group order, so the lines
				// arrive in consecutive runs per key at every level.
				Orders.Add(new Order(personGen + " & Είδος", personFieldname + ", ITEM"));
				Orders.Add(new Order(salesmanGen + " & Είδος", salesmanFieldname + ", ITEM"));
				Orders.Add(new Order("Περιοχή & Είδος", "TERR, ITEM"));
				Orders.Add(new Order("Είδος & " + personGen, "ITEM, " + personFieldname));
				Orders.Add(new Order("Είδος & " + salesmanGen, "ITEM, " + salesmanFieldname));
				Orders.Add(new Order(salesmanGen + ", " + personGen + " & Είδος", salesmanFieldname + ", " + personFieldname + ", ITEM"));
				Orders.Add(new Order(salesmanGen + ", Είδος & " + personGen, salesmanFieldname + ", ITEM, " + personFieldname));
				// The lot and dimension sorts start with ITEM, matching ItemLotGroup and
				// ItemDimensionsGroup, whose keys begin with ITEM.
				Orders.Add(new Order("Παρτίδα & " + personGen, "ITEM, LOT_ID, " + personFieldname));
				Orders.Add(new Order("Διαστάσεις & " + personGen, "ITEM, DIM_COLOR, DIM_SIZE, DIM_3D, " + personFieldname));

				personCrit = new LookupRangeCriterio(personOnom, "PersonCode", personsTable, personFieldname, 10, "COMPANY", 20, null, false);
				// The salesman, territory, class, category and dimension lookups all read Artabl
				// and differ only in the sub-table filter passed in.
				salesmanCrit = new LookupRangeCriterio(salesmanOnom, "SalesMan", Database.Artabl, "PA_CODE", 4, "PA_DESCR", 20, salesmanSubtable.GetSqlFilter(), false);
				terrCrit = new LookupRangeCriterio("Περιοχή", "Terr", Database.Artabl, "PA_CODE", 4, "PA_DESCR", 20, Database.Artabl.Territories.GetSqlFilter(), false);
				itemCrit = new LookupRangeCriterio("Είδος", "ItemCode", Database.Items, "ITEM", 15, "DESCRIP", 20, null, false);
				itemCommonCodeCrit = new LookupRangeCriterio("Κωδ. Ομαδοποίησης", "CommonCode", Database.Items, "COMMON_CODE", 18, null, 0, "COMMON_CODE <> ''", false);
				itemSupplierCrit = new LookupRangeCriterio("Προμηθευτής", "Supplier", Database.Vendors, "VENDNO", 10, "COMPANY", 20, null, false);
				itemClassCrit = new LookupRangeCriterio("Ομάδα είδους", "Class", Database.Artabl, "PA_CODE", 4, "PA_DESCR", 20, Database.Artabl.ItemClasses.GetSqlFilter(), false);
				itemCategoryCrit = new LookupRangeCriterio("Κατηγορία είδους", "Category", Database.Artabl, "PA_CODE", 4, "PA_DESCR", 20, Database.Artabl.ItemCategories.GetSqlFilter(), false);
				lotCrit = new LookupRangeCriterio("Παρτίδα", "Lot", Database.ItemLots, "LOT_ID", 18, null, 0, null, false);
				colorCrit = new LookupRangeCriterio("Χρώμα", "Color", Database.Artabl, "PA_CODE", 4, "PA_DESCR", 20, Database.Artabl.ItemColors.GetSqlFilter(), false);
				sizeCrit = new LookupRangeCriterio("Μέγεθος", "Size", Database.Artabl, "PA_CODE", 4, "PA_DESCR", 20, Database.Artabl.ItemSizes.GetSqlFilter(), false);
				thirdCrit = new LookupRangeCriterio("Διαστ. 3", "Third", Database.Artabl, "PA_CODE", 4, "PA_DESCR", 20, Database.Artabl.Item3dDim.GetSqlFilter(), false);
				// Defaults to the first day of the current month through today.
				dateCrit = new DateRangeCriterio("Ημερομηνία", "Date", QuarofenDate.StartOfMonth(DateTime.Today), DateTime.Today);
				// The GapCriterio entries split the list into sort, person, item, date and option
				// blocks.
				Criteria.Add(new OrderCriterio("Ταξινόμηση με", Orders));
				Criteria.Add(new GapCriterio());
				Criteria.Add(personCrit);
				Criteria.Add(salesmanCrit);
				Criteria.Add(terrCrit);
				Criteria.Add(new GapCriterio());
				Criteria.Add(itemCrit);
				Criteria.Add(itemCommonCodeCrit);
				Criteria.Add(itemSupplierCrit);
				Criteria.Add(itemClassCrit);
				Criteria.Add(itemCategoryCrit);
				Criteria.Add(lotCrit);
				Criteria.Add(colorCrit);
				Criteria.Add(sizeCrit);
				Criteria.Add(thirdCrit);
				Criteria.Add(new GapCriterio());
				Criteria.Add(dateCrit);
				Criteria.Add(new GapCriterio());
				// Off by default; when on, onRun prints one detail line per included transaction
				// line and onHeaderNeeded adds titles for those columns.
				Criteria.Add(new BooleanCriterio("Εμφάνιση παραστατικών", "ShowTxns", false));
			}
			#endregion

			/// <summary>
			/// Builds the filter on the transaction lines table. Each criterion is given the line
			/// column it applies to, so the person criterion targets CUSTNO or VENDNO as
			/// isCustomers decides. The four item master criteria are left to GetItemsSqlFilter.
			/// </summary>
			protected override string onGetSqlFilter()
			{
				List<string> filters = new List<string>();
				filters.Add(itemCrit.GetSqlFilter(Database.Driver, this, "ITEM"));
				filters.Add(personCrit.GetSqlFilter(Database.Driver, this, personFieldname));
				filters.Add(salesmanCrit.GetSqlFilter(Database.Driver, this, salesmanFieldname));
				filters.Add(terrCrit.GetSqlFilter(Database.Driver, this, "TERR"));
				filters.Add(dateCrit.GetSqlFilter(Database.Driver, this, "INVDTE"));
				filters.Add(lotCrit.GetSqlFilter(Database.Driver, this, "LOT_ID"));
				filters.Add(colorCrit.GetSqlFilter(Database.Driver, this, "DIM_COLOR"));
				filters.Add(sizeCrit.GetSqlFilter(Database.Driver, this, "DIM_SIZE"));
				filters.Add(thirdCrit.GetSqlFilter(Database.Driver, this, "DIM_3D"));
				filters.Add("INVCODE < 'Ω'"); // to avoid copying of other reports
				return SqlSyntax.And(filters);
			}

			/// <summary>
			/// Filters the items table rather than the lines; loadIdentities turns the matching
			/// item codes into an ITEM IN list and treats a null or empty result as no item
			/// restriction.
			/// </summary>
			public string GetItemsSqlFilter()
			{
				List<string> filters = new List<string>();
				filters.Add(itemCommonCodeCrit.GetSqlFilter(Database.Driver, this, "COMMON_CODE"));
				filters.Add(itemSupplierCrit.GetSqlFilter(Database.Driver, this, "SUPPLIER"));
				filters.Add(itemClassCrit.GetSqlFilter(Database.Driver, this, "CLASS"));
				filters.Add(itemCategoryCrit.GetSqlFilter(Database.Driver, this, "CATEGORY"));
				return SqlSyntax.And(filters);
			}

			public bool ShowTxns
			{
				get { return Cv.ToBool(this["ShowTxns"]); }
			}

			/// <summary>
			/// Prepare leaves the date out of the caption when this equals DateTime.MinValue, and
			/// likewise for ToDate.
			/// </summary>
			public DateTime FromDate
			{
				get { return Cv.ToDateTime(this["DateFrom"]); }
			}

			public DateTime ToDate
			{
				get { return Cv.ToDateTime(this["DateTo"]); }
			}

			/// <summary>
			/// Presets the criteria for one person over one year. Sort index 0 groups by person
			/// then item, the person lookup is set to equal personNo, and the date range spans the
			/// year. Both the Value1/Value2 and the From/To keys are written, so FromDate and
			/// ToDate report the same year as the date criterion.
			/// </summary>
			public void SetForSpecificPerson(string personNo, Year year)
			{
				OrderIndex = 0;
				this[personCrit.VariableName + "Operator"] = LookupRangeOperator.IsEqual.ToString();
				this[personCrit.VariableName + "Value1"] = personNo;
				this[dateCrit.VariableName + "Operator"] = DateRangeOperator.FromTo;
				this[dateCrit.VariableName + "Value1"] = year.GetStartOfYear();
				this[dateCrit.VariableName + "Value2"] = year.GetEndOfYear();
				this[dateCrit.VariableName + "From"] = year.GetStartOfYear();
				this[dateCrit.VariableName + "To"] = year.GetEndOfYear();
			}

			/// <summary>
			/// Same as SetForSpecificPerson but for one item; sort index 3 puts the item group
			/// outermost with persons inside it.
			/// </summary>
			public void SetForSpecificItem(string itemNo, Year year)
			{
				OrderIndex = 3;
				this[itemCrit.VariableName + "Operator"] = LookupRangeOperator.IsEqual.ToString();
				this[itemCrit.VariableName + "Value1"] = itemNo;
				this[dateCrit.VariableName + "Operator"] = DateRangeOperator.FromTo;
				this[dateCrit.VariableName + "Value1"] = year.GetStartOfYear();
				this[dateCrit.VariableName + "Value2"] = year.GetEndOfYear();
				this[dateCrit.VariableName + "From"] = year.GetStartOfYear();
				this[dateCrit.VariableName + "To"] = year.GetEndOfYear();
			}
		}
		#endregion

		/// <summary>
		/// Cached posting rule of one document code: whether its lines enter the report and the
		/// signs applied to quantity and value. A sign of 0 leaves that measure out of every sum.
		/// </summary>
		private class InvCodeBehaviour
		{
			public bool include;
			public int qtySign, priceSign;
		}

		/// <summary>
		/// Για ομαδοποίηση
		/// </summary>
		private class Group
		{
			/// <summary>
			/// Base of one grouping level. groupValues holds the key of the open group and is null
			/// when none is open; associatedRec is the record loaded for that key; totals
			/// accumulate since the group's header.
			/// </summary>
			private EmDatabase database;
			/// <summary>
			/// The last group in the chain is innermost: it prints no header line, and its footer
			/// is the per-key row that carries the mean price and mean cost columns.
			/// </summary>
			private bool innerMost;
			/// <summary>
			/// Link to the enclosing level, so a key change or footer in an outer group forces the
			/// same in this one.
			/// </summary>
			private Group outerGroup;
			private string[] groupValues;
			private Record associatedRec = null;
			private Totals totals = new Totals();

			public Group(EmDatabase database)
			{
				this.database = database;
			}

			public EmDatabase Database
			{
				get { return database; }
			}

			public bool InnerMost
			{
				get { return innerMost; }
				set { innerMost = value; }
			}

			public Group OuterGroup
			{
				get { return outerGroup; }
				set { outerGroup = value; }
			}

			/// <summary>
			/// Line columns that form this level's key. The base returns none, so for a bare Group
			/// two empty key arrays always compare equal.
			/// </summary>
			public virtual string[] GroupFieldNames
			{
				get { return new string[0]; }
			}

			public Totals Totals
			{
				get { return totals; }
			}

			/// <summary>
			/// Called at the start of each run so the first line opens a header and no earlier
			/// totals remain.
			/// </summary>
			public void Clear()
			{
				groupValues = null;
				totals.Clear();
			}

			public virtual void PrintPageHeader(IReportPaginator paginator)
			{
			}

			/// <summary>
			/// Reads the key columns from a line as strings, in GroupFieldNames order, into a new
			/// array on every call.
			/// </summary>
			protected string[] getGroupValues(Record txnRec)
			{
				string[] values = new string[GroupFieldNames.Length];
				for (int i = 0; i < GroupFieldNames.Length; i++)
				{
					values[i] = Cv.ToString(txnRec[GroupFieldNames[i]]);
				}
				return values;
			}

			/// <summary>
			/// Element-wise string comparison; two null arrays count as equal, and a null and a
			/// non-null array as different.
			/// </summary>
			protected bool groupValuesEqual(string[] a1, string[] a2)
			{
				if (a1 == null && a2 == null) return true;
				if (a1 == null && a2 != null || a1 != null && a2 == null) return false;
				if (a1.Length != a2.Length) return false;
				for (int i = 0; i < a1.Length; i++)
				{
					if (a1[i] != a2[i]) return false;
				}
				return true;
			}

			/// <summary>
			/// A header is needed when no group is open, the key changed, or any outer level needs
			/// one. Example: person A item X followed by person B item X leaves the item key
			/// unchanged, but the person change still makes the item group start again and clear
			/// its totals.
			/// </summary>
			protected bool needGroupHeader(Record txnRec)
			{
				bool groupHeaderNeeded = groupValues == null || !groupValuesEqual(groupValues, getGroupValues(txnRec));
				if (outerGroup != null)
				{
					groupHeaderNeeded = groupHeaderNeeded || outerGroup.needGroupHeader(txnRec);
				}
				return groupHeaderNeeded;
			}

			/// <summary>
			/// Opens a new group: stores the key, loads the matching record for captions and clears
			/// the totals. The innermost group stops there because its footer prints the whole row;
			/// outer groups print a header line and a separator.
			/// </summary>
			public void CheckGroupHeader(IReportPaginator paginator, SaleLinePurchLineBaseRec txnRec)
			{
				if (!needGroupHeader(txnRec)) return;
				groupValues = getGroupValues(txnRec);
				associatedRec = getAssociatedRec(groupValues);
				totals.Clear();
				if (innerMost) return;
				printGroupHeader(paginator, groupValues, associatedRec);
				paginator.SeparatorLine(false);
			}

			/// <summary>
			/// At report end every open group closes. Otherwise a group closes when a line with a
			/// different key arrives or when its outer group closes; a null line closes nothing
			/// unless the report has finished.
			/// </summary>
			protected bool needGroupFooter(bool reportFinished, Record txnRec)
			{
				bool groupFooterNeeded;
				if (reportFinished)
				{
					groupFooterNeeded = groupValues != null;
				}
				else
				{
					groupFooterNeeded = txnRec != null && groupValues != null && !groupValuesEqual(groupValues, this.getGroupValues(txnRec));
				}
				if (outerGroup != null)
				{
					groupFooterNeeded = groupFooterNeeded || outerGroup.needGroupFooter(reportFinished, txnRec);
				}
				return groupFooterNeeded;
			}

			/// <summary>
			/// Prints the footer and clears the key so the next line reopens the group. Only outer
			/// groups get the separator before and the extra LineFinished after, so consecutive
			/// innermost rows print as a plain table.
			/// </summary>
			public void CheckGroupFooter(IReportPaginator paginator, bool reportFinished, SaleLinePurchLineBaseRec txnRec)
			{
				if (!needGroupFooter(reportFinished, txnRec)) return;
				if (!innerMost)
				{
					paginator.SeparatorLine(false);
				}
				printGroupFooter(paginator, groupValues, associatedRec);
				groupValues = null;
				if (!innerMost)
				{
					paginator.LineFinished(null);
				}
			}

			/// <summary>
			/// Hooks for subclasses; the base loads no record and prints nothing for headers or
			/// footers.
			/// </summary>
			protected virtual Record getAssociatedRec(string[] groupValues)
			{
				return null;
			}

			protected virtual void printGroupHeader(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
			}

			protected virtual void printGroupFooter(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
			}

		} // class Group

		/// <summary>
		/// Groups by ITEM and loads the item record for its description.
		/// </summary>
		private class ItemGroup : Group
		{
			public ItemGroup(EmDatabase database)
				: base(database)
			{
			}

			public override string[] GroupFieldNames
			{
				get { return new string[] { "ITEM" }; }
			}

			/// <summary>
			/// In this report it is called on the innermost group from onHeaderNeeded; the 18 and
			/// 35 widths line up with the first two cells of Totals.PrintTotals.
			/// </summary>
			public override void PrintPageHeader(IReportPaginator paginator)
			{
				paginator.AddString("Κωδικός", 18, HorizontalAlignment.Left);
				paginator.AddString("Περιγραφή", 35, HorizontalAlignment.Left);
				if (InnerMost) this.Totals.PrintHeaderCells(paginator);
				paginator.LineFinished(null);
			}

			protected override Record getAssociatedRec(string[] groupValues)
			{
				return Database.Items.LoadRec(groupValues[0]);
			}

			protected override void printGroupHeader(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
				paginator.AddString("Είδος", 18, HorizontalAlignment.Left);
				paginator.AddString(groupValues[0], 18, HorizontalAlignment.Left);
				string descr = associatedRec == null ? string.Empty : ((ItemRec)associatedRec).Descrip;
				paginator.AddString(descr, 35, HorizontalAlignment.Left);
				paginator.LineFinished(associatedRec);
			}

			/// <summary>
			/// As the innermost row it shows the code and description beside the totals. As an
			/// outer subtotal it is labelled with the item description, falling back to the code
			/// when the item record is missing.
			/// </summary>
			protected override void printGroupFooter(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
				string col1, col2;
				if (InnerMost)
				{
					col1 = groupValues[0];
					col2 = associatedRec == null ? string.Empty : ((ItemRec)associatedRec).Descrip;
				}
				else
				{
					col1 = "Σύνολα είδους";
					col2 = associatedRec == null ? groupValues[0] : ((ItemRec)associatedRec).Descrip;
				}
				this.Totals.PrintTotals(paginator, col1, col2, InnerMost, associatedRec);
			}
		} // class ItemGroup : Group

		/// <summary>
		/// Keyed on ITEM plus LOT_ID, matching sort index 7; the lot record is loaded with both
		/// parts of the key.
		/// </summary>
		private class ItemLotGroup : Group
		{
			public ItemLotGroup(EmDatabase database)
				: base(database)
			{
			}

			public override string[] GroupFieldNames
			{
				get { return new string[] { "ITEM", "LOT_ID" }; }
			}

			public override void PrintPageHeader(IReportPaginator paginator)
			{
				paginator.AddString("Είδος", 18, HorizontalAlignment.Left);
				paginator.AddString("Παρτίδα", 35, HorizontalAlignment.Left);
				if (InnerMost) this.Totals.PrintHeaderCells(paginator);
				paginator.LineFinished(null);
			}

			protected override Record getAssociatedRec(string[] groupValues)
			{
				return Database.ItemLots.LoadRec(groupValues[0], groupValues[1]);
			}

			protected override void printGroupHeader(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
				paginator.AddString("Είδος", 18, HorizontalAlignment.Left);
				paginator.AddString(groupValues[0], 18, HorizontalAlignment.Left);
				// The description comes from the lot record rather than the item record, and is
				// blank when no lot matches.
				string descr = associatedRec == null ? string.Empty : ((ItemLotRec)associatedRec).Descrip;
				paginator.AddString(descr, 35, HorizontalAlignment.Left);

				paginator.AddString("Παρτίδα", 18, HorizontalAlignment.Left);
				paginator.AddString(groupValues[1], 18, HorizontalAlignment.Left);
				paginator.LineFinished(associatedRec);
			}

			protected override void printGroupFooter(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
				string col1, col2;
				if (InnerMost)
				{
					col1 = groupValues[0];
					col2 = groupValues[1];
				}
				else
				{
					col1 = "Σύνολα παρτίδας";
					col2 = groupValues[0] + " " + groupValues[1];
				}
				this.Totals.PrintTotals(paginator, col1, col2, InnerMost, associatedRec);
			}
		}

		/// <summary>
		/// Keyed on ITEM and the three dimension columns, matching sort index 8. The header uses
		/// 5+18+60 columns, and the footer uses short labels so that the dimensions fit the 35-wide
		/// second column.
		/// </summary>
		private class ItemDimensionsGroup : Group
		{
			public ItemDimensionsGroup(EmDatabase database)
				: base(database)
			{
			}

			public override string[] GroupFieldNames
			{
				get { return new string[] { "ITEM", "DIM_COLOR", "DIM_SIZE", "DIM_3D" }; }
			}

			public override void PrintPageHeader(IReportPaginator paginator)
			{
				paginator.AddString("Κωδικός", 18, HorizontalAlignment.Left);
				paginator.AddString("Διαστάσεις", 35, HorizontalAlignment.Left);
				if (InnerMost) this.Totals.PrintHeaderCells(paginator);
				paginator.LineFinished(null);
			}

			protected override Record getAssociatedRec(string[] groupValues)
			{
				return Database.ItemDimensions.LoadRec(groupValues[0], groupValues[1], groupValues[2], groupValues[3]);
			}

			protected override void printGroupHeader(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
				paginator.AddString("Είδος", 5, HorizontalAlignment.Left);
				paginator.AddString(groupValues[0], 18, HorizontalAlignment.Left);
				string diar = "Χρωμα: " + groupValues[1] + ",  Μέγεθος: " + groupValues[2] + ",  Διαστ. 3: " + groupValues[3];
				paginator.AddString(diar, 60, HorizontalAlignment.Left);
				paginator.LineFinished(associatedRec);
			}

			protected override void printGroupFooter(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
				string col1, col2;
				if (InnerMost)
				{
					col1 = groupValues[0];
					col2 = "Χρ:" + groupValues[1] + ",  Μγ:" + groupValues[2] + ",  Δ3:" + groupValues[3];
				}
				else
				{
					col1 = "Σύνολα διαστασης: ";
					col2 = groupValues[0] + ",  Χ:" + groupValues[1] + ",  Μ:" + groupValues[2] + ",  Δ:" + groupValues[3];
				}
				this.Totals.PrintTotals(paginator, col1, col2, InnerMost, associatedRec);
			}
		}

		/// <summary>
		/// Keyed on CUSTNO or VENDNO as isCustomers decides, with the company name taken from the
		/// loaded customer or vendor record.
		/// </summary>
		private class PersonGroup : Group
		{
			private bool isCustomers;
			private string codeFieldName;
			private Table personsTable;
			private string captionOnomastiki, captionGeniki;

			public PersonGroup(EmDatabase database, bool isCustomers)
				: base(database)
			{
				this.isCustomers = isCustomers;
				codeFieldName = isCustomers ? "CUSTNO" : "VENDNO";
				personsTable = isCustomers ? Database.Customers : (Table)Database.Vendors;
				captionOnomastiki = isCustomers ? "Πελάτης" : "Προμηθευτής";
				captionGeniki = isCustomers ? "Πελάτη" : "Προμηθευτή";
			}

			public override string[] GroupFieldNames
			{
				get { return new string[] { isCustomers ? "CUSTNO" : "VENDNO" }; }
			}

			public override void PrintPageHeader(IReportPaginator paginator)
			{
				paginator.AddString(captionOnomastiki, 18, HorizontalAlignment.Left);
				paginator.AddString("Επωνυμία", 35, HorizontalAlignment.Left);
				if (InnerMost) this.Totals.PrintHeaderCells(paginator);
				paginator.LineFinished(null);
			}

			protected override Record getAssociatedRec(string[] groupValues)
			{
				// The persons table is loaded by an explicit primary key that names the code field
				// and its value.
				PrimaryKey pk = new PrimaryKey(codeFieldName, groupValues[0]);
				return personsTable.LoadRec(pk);
			}

			protected override void printGroupHeader(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
				paginator.AddString(captionOnomastiki, 18, HorizontalAlignment.Left);
				paginator.AddString(groupValues[0], 18, HorizontalAlignment.Left);
				string company = associatedRec == null ? string.Empty : Cv.ToString(associatedRec["COMPANY"]);
				paginator.AddString(company, 35, HorizontalAlignment.Left);
				paginator.LineFinished(associatedRec);
			}

			protected override void printGroupFooter(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
				string col1, col2;
				if (InnerMost)
				{
					col1 = groupValues[0];
					col2 = associatedRec == null ? string.Empty : Cv.ToString(associatedRec["COMPANY"]);
				}
				else
				{
					col1 = "Σύνολα " + captionGeniki;
					col2 = associatedRec == null ? groupValues[0] : Cv.ToString(associatedRec["COMPANY"]);
				}
				this.Totals.PrintTotals(paginator, col1, col2, InnerMost, associatedRec);
			}
		} // class PersonGroup : Group

		/// <summary>
		/// Keyed on SALESMN for both sales and purchases; only the captions and the Artabl
		/// sub-table used for the description differ.
		/// </summary>
		private class SalesManGroup : Group
		{
			private bool isCustomers;
			private string codeFieldName;
			private string captionOnomastiki, captionGeniki;
			private SubTable subTable;

			public SalesManGroup(EmDatabase database, bool isCustomers)
				: base(database)
			{
				this.isCustomers = isCustomers;
				codeFieldName = isCustomers ? "SALESMN" : "SALESMN";
				captionOnomastiki = isCustomers ? "Πωλητής" : "Αντιπρόσωπος";
				captionGeniki = isCustomers ? "Πωλητή" : "Αντιπρόσωπο";
				subTable = isCustomers ? database.Artabl.Salesmen : (SubTable)database.Artabl.Antiprosopoi;
			}

			public override string[] GroupFieldNames
			{
				get { return new string[] { isCustomers ? "SALESMN" : "SALESMN" }; }
			}

			public override void PrintPageHeader(IReportPaginator paginator)
			{
				paginator.AddString(captionOnomastiki, 18, HorizontalAlignment.Left);
				paginator.AddString("Τίτλος", 35, HorizontalAlignment.Left);
				if (InnerMost) this.Totals.PrintHeaderCells(paginator);
				paginator.LineFinished(null);
			}

			protected override Record getAssociatedRec(string[] groupValues)
			{
				return subTable.LoadRec(groupValues[0]);
			}

			protected override void printGroupHeader(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
				// An empty salesman code shows as a placeholder label in the header, while the
				// footer shows the raw code.
				string col1 = groupValues[0].Length == 0 ? "(χωρίς)" : groupValues[0];
				if (!InnerMost)
				{
					paginator.AddString(captionOnomastiki, 18, HorizontalAlignment.Left);
				}
				paginator.AddString(col1, 18, HorizontalAlignment.Left);
				// Without a matching record the description cell is left out rather than printed
				// blank.
				if (associatedRec != null)
				{
					paginator.AddString(((ArtablRec)associatedRec).PaDescr, 30, HorizontalAlignment.Left);
				}
				paginator.LineFinished(associatedRec);
			}

			protected override void printGroupFooter(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
				string col1, col2;
				if (InnerMost)
				{
					col1 = groupValues[0];
					col2 = associatedRec == null ? string.Empty : ((ArtablRec)associatedRec).PaDescr;
				}
				else
				{
					col1 = "Σύνολα " + captionGeniki;
					col2 = associatedRec == null ? groupValues[0] : ((ArtablRec)associatedRec).PaDescr;
				}
				this.Totals.PrintTotals(paginator, col1, col2, InnerMost, associatedRec);
			}
		}

		/// <summary>
		/// Keyed on TERR, with descriptions taken from the territories sub-table of Artabl.
		/// </summary>
		private class TerritoryGroup : Group
		{
			public TerritoryGroup(EmDatabase database)
				: base(database)
			{
			}

			public override string[] GroupFieldNames
			{
				get { return new string[] { "TERR" }; }
			}

			public override void PrintPageHeader(IReportPaginator paginator)
			{
				paginator.AddString("Περιοχή", 18, HorizontalAlignment.Left);
				paginator.AddString("Τίτλος", 35, HorizontalAlignment.Left);
				if (InnerMost) this.Totals.PrintHeaderCells(paginator);
				paginator.LineFinished(null);
			}

			protected override Record getAssociatedRec(string[] groupValues)
			{
				return Database.Artabl.Territories.LoadRec(groupValues[0]);
			}

			protected override void printGroupHeader(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
				if (!InnerMost)
				{
					paginator.AddString("Περιοχή", 18, HorizontalAlignment.Left);
				}
				paginator.AddString(groupValues[0], 18, HorizontalAlignment.Left);
				if (associatedRec != null)
				{
					paginator.AddString(((ArtablRec)associatedRec).PaDescr, 30, HorizontalAlignment.Left);
				}
				paginator.LineFinished(associatedRec);
			}

			protected override void printGroupFooter(IReportPaginator paginator, string[] groupValues, Record associatedRec)
			{
				string col1, col2;
				if (InnerMost)
				{
					col1 = groupValues[0];
					col2 = associatedRec == null ? string.Empty : ((ArtablRec)associatedRec).PaDescr;
				}
				else
				{
					col1 = "Σύνολα περιοχής";
					col2 = associatedRec == null ? groupValues[0] : ((ArtablRec)associatedRec).PaDescr;
				}
				this.Totals.PrintTotals(paginator, col1, col2, InnerMost, associatedRec);
			}
		}

		/// <summary>
		/// Εκτυπώσεις αθροισμάτων
		/// </summary>
		private class Totals
		{
			/// <summary>
			/// Running sums of signed quantity, signed value and signed gross profit.
			/// savedItemMeanUnitCost keeps the cost of the last line added. In all nine sorts the
			/// innermost group is the item group or sits inside a group keyed on ITEM, so within an
			/// innermost group it is one item's cost.
			/// </summary>
			private decimal totalQtys, totalPrices, totalProfit, savedItemMeanUnitCost;

			public void Clear()
			{
				totalQtys = totalPrices = totalProfit = savedItemMeanUnitCost = 0;
			}

			/// <summary>
			/// Profit is computed as unit price minus mean cost, times quantity. Example: Qty 4,
			/// ExtPrice 100 and cost 20 give (25 - 20) × 4 = 20, and with pricesSign -1 the line
			/// subtracts 20. A zero quantity yields zero profit even when the value is not zero.
			/// </summary>
			public void Update(SaleLinePurchLineBaseRec lineRec, int qtySign, int pricesSign, decimal itemMeanUnitCost)
			{
				// The signs come from the document code's posting rule, and a sign of 0 leaves
				// that sum unchanged.
				totalQtys += lineRec.Qty * qtySign;
				totalPrices += lineRec.ExtPrice * pricesSign;
				decimal profit = lineRec.Qty == 0 ? 0 : (lineRec.ExtPrice / lineRec.Qty - itemMeanUnitCost) * lineRec.Qty;
				totalProfit += profit * pricesSign;
				savedItemMeanUnitCost = itemMeanUnitCost;
			}

			/// <summary>
			/// Adds another set of sums; the saved mean cost is not carried over.
			/// </summary>
			public void Update(Totals other)
			{
				totalQtys += other.totalQtys;
				totalPrices += other.totalPrices;
				totalProfit += other.totalProfit;
			}

			/// <summary>
			/// Titles for the five numeric cells that PrintTotals writes, each 14 wide.
			/// </summary>
			public void PrintHeaderCells(IReportPaginator paginator)
			{
				paginator.AddString("Ποσότητα", 14, HorizontalAlignment.Right);
				paginator.AddString("Αξία", 14, HorizontalAlignment.Right);
				paginator.AddString("Μέση Τιμή", 14, HorizontalAlignment.Right);
				paginator.AddString("Μ.Τ. κόστους", 14, HorizontalAlignment.Right);
				paginator.AddString("Μικτό κέρδος", 14, HorizontalAlignment.Right);
			}

			/// <summary>
			/// Outer subtotals and grand totals leave the mean price and mean cost cells blank;
			/// only innermost rows fill them.
			/// </summary>
			public void PrintTotals(IReportPaginator paginator, string col1, string col2, bool asInnerTotals, Record associatedRec)
			{
				paginator.AddString(col1, 18, HorizontalAlignment.Left);
				paginator.AddString(col2, 35, HorizontalAlignment.Left);
				paginator.AddDecimal(totalQtys, 14, 2);
				paginator.AddDecimal(totalPrices, 14, 2);
				if (asInnerTotals)
				{
					// Mean price is value over quantity rounded to two places away from zero: 100
					// over 3 gives 33.33, and a zero quantity gives 0 instead of a division error.
					decimal meanUnitPrice = totalQtys == 0 ? 0 : Math.Round(totalPrices / totalQtys, 2, MidpointRounding.AwayFromZero);
					paginator.AddDecimal(meanUnitPrice, 14, 2);
					paginator.AddDecimal(this.savedItemMeanUnitCost, 14, 2);
				}
				else
				{
					paginator.AddEmptyCell(14);
					paginator.AddEmptyCell(14);
				}
				paginator.AddDecimal(totalProfit, 14, 2);
				paginator.LineFinished(associatedRec);
			}
		} // class Totals

		private bool isCustomers;
		/// <summary>
		/// Sale or purchase lines table, chosen by isCustomers; loadIdentities loads its keys and
		/// onRun reads its records one by one.
		/// </summary>
		private Table txnLinesTable;
		private SubTable invCodeSubTable;
		private Criteria criteria;
		/// <summary>
		/// Sums over every included line regardless of grouping, printed once after all the group
		/// footers.
		/// </summary>
		private Totals grandTotals = new Totals();
		/// <summary>
		/// Group chain, outermost first, rebuilt by initializeGroups on each Prepare.
		/// </summary>
		private List<Group> groups = new List<Group>();
		/// <summary>
		/// Caches keyed by document code and by item code. onRun does not clear them, so a posting
		/// rule or mean cost read once is reused by later runs of the same report object.
		/// </summary>
		private Dictionary<string, InvCodeBehaviour> cachedBehaviours = new Dictionary<string, InvCodeBehaviour>();
		private Dictionary<string, decimal> cachedItemMeanUnitCosts = new Dictionary<string, decimal>();

		/// <summary>
		/// The caption set here is replaced in Prepare, which appends the date range.
		/// </summary>
		public PersonsTxnsAnalysis(bool isCustomers, EmDatabase database)
			: base(database)
		{
			this.isCustomers = isCustomers;
			Caption = isCustomers ? "Ανάλυση Πωλήσεων" : "Ανάλυση Αγορών";
			txnLinesTable = isCustomers ? database.SaleLines : (Table)database.PurchaseLines;
			invCodeSubTable = isCustomers ? database.Artabl.SaleTypes : (SubTable)database.Artabl.PurchTypes;
		}

		#region Public Methods
		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(Database, isCustomers, Caption);
		}

		/// <summary>
		/// Rebuilds the groups from the chosen sort. It resets the caption before appending the
		/// dates, so repeated calls don't stack date suffixes.
		/// </summary>
		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			if (!(criteria is Criteria)) throw new ArgumentException("Criteria is wrong type");
			this.criteria = (Criteria)criteria;
			initializeGroups(this.criteria.OrderIndex);
			Caption = isCustomers ? "Ανάλυση Πωλήσεων" : "Ανάλυση Αγορών";
			if (this.criteria.FromDate != DateTime.MinValue)
			{
				Caption += " από " + Cv.ToString(this.criteria.FromDate);
			}
			if (this.criteria.ToDate != DateTime.MinValue)
			{
				Caption += " έως " + Cv.ToString(this.criteria.ToDate);
			}
			return true;
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Maps OrderIndex to groups, outermost first, following the column order of the matching
		/// Orders entry so lines arrive sorted by each level's key. The index must be 0 to 8: any
		/// other value leaves the list empty, and the indexing of the last element below throws.
		/// The two if chains test distinct values, so at most one branch adds groups.
		/// </summary>
		private void initializeGroups(int selectedSort)
		{
			groups.Clear();
			//Personal/SalesMan/Territory groups
			if (selectedSort == 0)
			{
				groups.Add(new PersonGroup(Database, isCustomers));
				groups.Add(new ItemGroup(Database));
			}
			else if (selectedSort == 1)
			{
				groups.Add(new SalesManGroup(Database, isCustomers));
				groups.Add(new ItemGroup(Database));
			}
			else if (selectedSort == 2)
			{
				groups.Add(new TerritoryGroup(Database));
				groups.Add(new ItemGroup(Database));
			}
			if (selectedSort == 3)
			{
				groups.Add(new ItemGroup(Database));
				groups.Add(new PersonGroup(Database, isCustomers));
			}
			else if (selectedSort == 4)
			{
				groups.Add(new ItemGroup(Database));
				groups.Add(new SalesManGroup(Database, isCustomers));
			}
			else if (selectedSort == 5)
			{
				groups.Add(new SalesManGroup(Database, isCustomers));
				groups.Add(new PersonGroup(Database, isCustomers));
				groups.Add(new ItemGroup(Database));
			}
			else if (selectedSort == 6)
			{
				groups.Add(new SalesManGroup(Database, isCustomers));
				groups.Add(new ItemGroup(Database));
				groups.Add(new PersonGroup(Database, isCustomers));
			}
			else if (selectedSort == 7)
			{
				groups.Add(new ItemLotGroup(Database));
				groups.Add(new PersonGroup(Database, isCustomers));
			}
			else if (selectedSort == 8)
			{
				groups.Add(new ItemDimensionsGroup(Database));
				groups.Add(new PersonGroup(Database, isCustomers));
			}
			// Marks the last level innermost and links each level to the one before it, so key
			// changes and footers propagate inward.
			groups[groups.Count - 1].InnerMost = true;
			for (int i = 1; i < groups.Count; i++)
			{
				groups[i].OuterGroup = groups[i - 1];
			}
		}

		/// <summary>
		/// Column titles come from the innermost group, because only its footers print as table
		/// rows; the detail titles use the same 18/35/14 widths as printDetailLine.
		/// </summary>
		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			standardPageHeader(paginator);
			groups[groups.Count - 1].PrintPageHeader(paginator);
			if (criteria.ShowTxns)
			{
				paginator.AddString("Ημ/νία", 18, HorizontalAlignment.Left);
				paginator.AddString("Παραστατικό", 35, HorizontalAlignment.Left);
				paginator.AddString("Ποσότητα", 14, HorizontalAlignment.Right);
				paginator.AddString("Αξία", 14, HorizontalAlignment.Right);
				paginator.LineFinished(null);
			}
			paginator.SeparatorLine(false);
		}

		protected override void onRun(IReportPaginator paginator)
		{
			// Clearing the groups and grand totals lets the same report object run again from a
			// fresh state.
			foreach (Group group in groups) group.Clear();
			grandTotals.Clear();
			Group innerMostGroup = groups[groups.Count - 1];
			int qtySign, valueSign;
			// Etsi to dokimasa, wste na borw na kanw kai lookup sta psyxia eidi (oute p.x.
			// query mesa sto query, oute kau se mono criterio)
			List<PrimaryKey> tmpIds = loadIdentities();
			// Lines are loaded one at a time by key, and a key whose record is no longer found is
			// skipped.
			for (int i = 0; i < tmpIds.Count; i++)
			{
				if (paginator.Canceled) return;
				// Integer progress from 0 to below 100; the loop only runs when Count is positive,
				// so the division never sees zero.
				paginator.NotifyProgress(i * 100 / tmpIds.Count);
				SaleLinePurchLineBaseRec txnRec = (SaleLinePurchLineBaseRec)txnLinesTable.LoadRec(tmpIds[i]);
				if (txnRec == null) continue;
				// Lines whose document code is excluded, or whose signed quantity and value are
				// both zero, touch no group, so they neither open nor close one.
				if (!checkInvCodeBehaviour(txnRec, out qtySign, out valueSign)) continue;
				if (txnRec.Qty * qtySign == 0 && txnRec.ExtPrice * valueSign == 0) continue;
				// Footers close innermost first so inner rows print before their outer subtotal;
				// headers then open outermost first.
				for (int g = groups.Count - 1; g >= 0; g--)
				{
					groups[g].CheckGroupFooter(paginator, false, txnRec);
				}
				foreach (Group group in groups)
				{
					group.CheckGroupHeader(paginator, txnRec);
				}
				if (criteria.ShowTxns)
				{
					printDetailLine(paginator, txnRec);
				}
				// Each group, the innermost included, is updated once per line: the innermost
				// here, the others in the loop that skips it.
				decimal itemMeanUnitCost = getItemMeanUnitCost(txnRec);
				innerMostGroup.Totals.Update(txnRec, qtySign, valueSign, itemMeanUnitCost);
				foreach (Group group in groups)
				{
					if (group.InnerMost) continue;
					group.Totals.Update(txnRec, qtySign, valueSign, itemMeanUnitCost);
				}
				grandTotals.Update(txnRec, qtySign, valueSign, itemMeanUnitCost);
			}
			// At the end every open group closes from innermost outward, and then the grand totals
			// print between separators.
			for (int g = groups.Count - 1; g >= 0; g--)
			{
				groups[g].CheckGroupFooter(paginator, true, null);
			}
			paginator.SeparatorLine(true);
			grandTotals.PrintTotals(paginator, "Γενικά Σύνολα", string.Empty, false, null);
			paginator.SeparatorLine(true);
			paginator.ReportFinished();
		}

		/// <summary>
		/// The item master criteria filter the items table, so matching items are loaded first and
		/// their codes, formatted as SQL strings by the driver, become an ITEM IN list. Example:
		/// codes A1 and B2 give `ITEM` IN followed by the two formatted codes. When no item
		/// matches, no line can match, so an empty list is returned without querying the lines.
		/// </summary>
		protected List<PrimaryKey> loadIdentities()
		{
			string sqlItemsFilter = string.Empty;
			string sqlItemFilter = criteria.GetItemsSqlFilter();
			if (sqlItemFilter != null && sqlItemFilter.Length > 0)
			{
				List<string> itemCodes = Database.Items.LoadIdentities(sqlItemFilter, null).ConvertAll<string>(delegate(PrimaryKey pk)
				{
					return Database.Driver.FormatString(Cv.ToString(pk["ITEM"]));
				});
				if (itemCodes.Count == 0) return new List<PrimaryKey>();
				sqlItemsFilter = "`ITEM` IN (" + string.Join(", ", itemCodes) + ")";
			}
			string sqlFilter = SqlSyntax.And(criteria.GetSqlFilter(), sqlItemsFilter);
			// Keys come back in the chosen sort order, which the grouping relies on to see each
			// key as one consecutive run.
			return txnLinesTable.LoadIdentities(sqlFilter, criteria.GetSqlOrder());
		}

		/// <summary>
		/// Shows the date, the document code with series and number, and the line's unsigned
		/// quantity and value; the signs are applied only to the totals.
		/// </summary>
		private void printDetailLine(IReportPaginator paginator, SaleLinePurchLineBaseRec lineRec)
		{
			paginator.AddDate(lineRec.InvDate, 18);
			paginator.AddString(lineRec.InvCode + " " + EmLogic.GetSeiraStr(lineRec.Seira) + "-" + lineRec.InvNo,
				35, HorizontalAlignment.Left);
			paginator.AddDecimal(lineRec.Qty, 14, 2);
			paginator.AddDecimal(lineRec.ExtPrice, 14, 2);
			paginator.LineFinished(lineRec);
		}

		/// <summary>
		/// Finds, once per document code, whether lines of that code enter the report and with
		/// which signs. Sales lines read the export flags of their sales type and purchase lines
		/// the import flags of their purchase type; a posting flag that is off gives sign 0. A
		/// missing type record, or a line of neither kind, is cached as excluded with both signs 0.
		/// </summary>
		private bool checkInvCodeBehaviour(SaleLinePurchLineBaseRec lineRec, out int qtySign, out int valueSign)
		{
			InvCodeBehaviour beh = null;
			if (!cachedBehaviours.ContainsKey(lineRec.InvCode))
			{
				beh = new InvCodeBehaviour();
				beh.include = false;
				if (lineRec is SaleLineRec)
				{
					Em.Artabl.Records.SalesTypeArtablRec arec = ((SaleLineRec)lineRec).RelatedInvCode;
					if (arec != null)
					{
						beh.include = arec.ExagogiShowOnKartella;
						beh.priceSign = arec.ExagogiPostingItemsValue ? arec.ExagogiPostingSign : 0;
						beh.qtySign = arec.ExagogiPostingItemsQty ? arec.ExagogiPostingSign : 0;
					}
				}
				else if (lineRec is PurchLineRec)
				{
					Em.Artabl.Records.PurchTypeArtablRec arec = ((PurchLineRec)lineRec).RelatedInvCode;
					if (arec != null)
					{
						beh.include = arec.EisagogiShowOnKartella;
						beh.priceSign = arec.EisagogiPostingItemsValue ? arec.EisagogiPostingSign : 0;
						beh.qtySign = arec.EisagogiPostingItemsQty ? arec.EisagogiPostingSign : 0;
					}
				}
				// Excluded codes are stored too, so later lines with that code skip the lookup.
				cachedBehaviours[lineRec.InvCode] = beh;
			}
			beh = cachedBehaviours[lineRec.InvCode];
			qtySign = beh.qtySign;
			valueSign = beh.priceSign;
			return beh.include;
		}

		/// <summary>
		/// Average unit cost of the line's item, cached per item code. A -1 from GetUnitCost and a
		/// missing item both become 0, so profit then equals the line's full value whenever the
		/// quantity is not zero.
		/// </summary>
		private decimal getItemMeanUnitCost(SaleLinePurchLineBaseRec lineRec)
		{
			if (!cachedItemMeanUnitCosts.ContainsKey(lineRec.Item))
			{
				decimal value = 0;
				if (lineRec.RelatedItem != null)
				{
					value = lineRec.RelatedItem.GetUnitCost(ItemCostingMethod.Avg);
					if (value == -1) value = 0;
				}
				cachedItemMeanUnitCosts[lineRec.Item] = value;
			}
			return cachedItemMeanUnitCosts[lineRec.Item];
		}
		#endregion
	}
}

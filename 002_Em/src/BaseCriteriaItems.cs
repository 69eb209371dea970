/*
 * Builds the common item selection form for reports. It registers the sort orders, creates range
 * criteria over item columns and lookup tables, and turns the user's choices into one SQL
 * condition. initialize fills Orders and Criteria in display order, with gap entries between
 * groups. Subclasses run it through the base constructor and then change the list. onGetSqlFilter
 * joins every range to its column with AND. It also limits item_type unless help items are wanted.
 * Warehouse helpers build a selection that has two special codes and read the choice back.
 */
using System;
using System.Collections.Generic;
using EvriRio;
using EvriRio.Reports.Criteria;

namespace Em
{
	public class BaseCriteriaItems : BaseCriteria
	{
		#region Fields...

		protected LookupRangeCriterio itemCodeCrit;
		protected LookupRangeCriterio descripCrit;
		protected LookupRangeCriterio barcodeCrit;
		protected LookupRangeCriterio code2Crit;
		protected LookupRangeCriterio commonCodeCrit;
		protected LookupRangeCriterio supplierCrit;
		protected LookupRangeCriterio classCrit;
		protected LookupRangeCriterio categoryCrit;
		protected LookupRangeCriterio shelfCrit;
		protected BooleanCriterio helpItemsCrit;

		#endregion

		#region Constructors & initialization...

		public BaseCriteriaItems(EmDatabase database, string caption, string presetsDomain)
			: base(database, caption, presetsDomain)
		{
			initialize();
		}
		private void initialize()
		{
			// Every order after the first ends with ITEM, so rows with equal sort values still
			// come out in code order.
			Orders.Add(new Order("Κωδικό", "ITEM"));
			Orders.Add(new Order("Περιγραφή", "DESCRIP, ITEM"));
			Orders.Add(new Order("Barcode", "BARCODE, ITEM"));
			Orders.Add(new Order("Κωδικό 2", "ITEM2, ITEM"));
			Orders.Add(new Order("Κωδ. Ομαδοποίησης", "COMMON_CODE, ITEM"));
			Orders.Add(new Order("Προμηθευτή", "SUPPLIER, ITEM"));
			Orders.Add(new Order("Ομάδα είδους", "CLASS, ITEM"));
			Orders.Add(new Order("Κατηγορία είδους", "CATEGORY, ITEM"));
			Orders.Add(new Order("Ράφι", "SHELF, ITEM"));

			EmDatabase db = (EmDatabase)Database;

			itemCodeCrit = new LookupRangeCriterio("Κωδικός", "Code", db.Items, "ITEM", 18, "DESCRIP", 20);
			descripCrit = new LookupRangeCriterio("Περιγραφή", "Descrip", db.Items, "DESCRIP", 35);
			// lookupFilter keeps empty values out of the lookup list for optional columns such as
			// barcode, code 2, common code and shelf.
			barcodeCrit = new LookupRangeCriterio("Barcode", "Barcode", db.Items, "BARCODE", 18, lookupFilter: "BARCODE <> ''");
			code2Crit = new LookupRangeCriterio("Κωδικός 2", "Code2", db.Items, "ITEM2", 18, lookupFilter: "ITEM2 <> ''");
			commonCodeCrit = new LookupRangeCriterio("Κωδ. Ομαδοποίησης", "CommonCode", db.Items, "COMMON_CODE", 18, lookupFilter: "COMMON_CODE <> ''");
			// The supplier range looks up Vendors by VENDNO, but onGetSqlFilter tests it against
			// the item's SUPPLIER column.
			supplierCrit = new LookupRangeCriterio("Προμηθευτής", "Supplier", db.Vendors, "VENDNO", 10, "COMPANY", 20);
			// Class and category both look up Artabl, each narrowed by its own sub-table filter.
			classCrit = new LookupRangeCriterio("Ομάδα είδους", "Class", db.Artabl, "PA_CODE", 4, "PA_DESCR", 20, db.Artabl.ItemClasses.GetSqlFilter());
			categoryCrit = new LookupRangeCriterio("Κατηγορία είδους", "Category", db.Artabl, "PA_CODE", 4, "PA_DESCR", 20, db.Artabl.ItemCategories.GetSqlFilter());
			shelfCrit = new LookupRangeCriterio("Ράφι", "Shelf", db.Items, "SHELF", 10, lookupFilter: "SHELF <> ''");
			helpItemsCrit = new BooleanCriterio("Να περιλαμβάνονται βοηθητικά είδη", "HelpItemsToo", false);

			// The order selector is added first so it sits above the ranges; gap entries split the
			// form into groups.
			Criteria.Add(new OrderCriterio("Ταξινόμηση με", Orders));
			Criteria.Add(new GapCriterio());
			Criteria.Add(itemCodeCrit);
			Criteria.Add(descripCrit);
			Criteria.Add(barcodeCrit);
			Criteria.Add(code2Crit);
			Criteria.Add(commonCodeCrit);
			Criteria.Add(supplierCrit);
			Criteria.Add(classCrit);
			Criteria.Add(categoryCrit);
			Criteria.Add(shelfCrit);
			Criteria.Add(new GapCriterio());
			Criteria.Add(helpItemsCrit);
		}
		#endregion

		#region Public stuff...
		public bool HelpItemsToo
		{
			// Backed by the value stored under helpItemsCrit.VariableName rather than by the
			// criterion in Criteria. That is why subclasses that remove the checkbox can still set
			// it.
			get { return boolField(helpItemsCrit.VariableName); }
			set { setField(helpItemsCrit.VariableName, value); }
		}

		protected override string onGetSqlFilter()
		{
			List<string> sqlFilters = new List<string>();
			sqlFilters.Add(itemCodeCrit.GetSqlFilter(Database.Driver, this, "ITEM"));
			sqlFilters.Add(descripCrit.GetSqlFilter(Database.Driver, this, "DESCRIP"));
			sqlFilters.Add(barcodeCrit.GetSqlFilter(Database.Driver, this, "BARCODE"));
			sqlFilters.Add(code2Crit.GetSqlFilter(Database.Driver, this, "ITEM2"));
			sqlFilters.Add(commonCodeCrit.GetSqlFilter(Database.Driver, this, "COMMON_CODE"));
			sqlFilters.Add(supplierCrit.GetSqlFilter(Database.Driver, this, "SUPPLIER"));
			sqlFilters.Add(classCrit.GetSqlFilter(Database.Driver, this, "CLASS"));
			sqlFilters.Add(categoryCrit.GetSqlFilter(Database.Driver, this, "CATEGORY"));
			sqlFilters.Add(shelfCrit.GetSqlFilter(Database.Driver, this, "SHELF"));

			// Without help items, only rows whose item_type is NULL, empty or 'keno' pass.
			if (!HelpItemsToo)
				sqlFilters.Add("(item_type IS NULL OR item_type = '' OR item_type = 'keno')");

			return SqlSyntax.And(sqlFilters);
		}
		#endregion

		#region Protected stuff...

		/// <summary>
		/// Lists every warehouse as PaCode with PaDescr, then adds "?" for all warehouses and "*"
		/// for warehouse totals. The default is the environment's StorageCode. WarehouseCode reads
		/// the literal variable name "WarehouseCode", so the caller must pass that name for the
		/// properties below to see the selection.
		/// </summary>
		protected SelectCriterio createWarehouseCriterio(string caption, string variableName)
		{
			List<Artabl.Records.WarehouseArtablRec> warehouses = new List<Em.Artabl.Records.WarehouseArtablRec>();
			((EmDatabase)Database).Artabl.Warehouses.LoadRecords(warehouses);

			QuarofenDropDownListOptions options = new QuarofenDropDownListOptions();
			foreach (Artabl.Records.WarehouseArtablRec record in warehouses)
				options.Add(record.PaCode, record.PaDescr);
			options.Add("?", "Ολοι οι αποθηκευτικοί χώροι");
			options.Add("*", "Σύνολα αποθηκευτικών χώρων");

			string defValue = ((EmDatabase)Database).Environment.StorageCode;

			return new SelectCriterio(caption, variableName, options, defValue);
		}

		public string WarehouseCode
		{
			get { return Cv.ToString(this["WarehouseCode"]); }
			set { this["WarehouseCode"] = value; }
		}

		public Boolean WarehousesSummed
		{
			// True only when the "*" totals option is selected.
			get { return WarehouseCode == "*"; }
		}

		public Boolean AllWarehouses
		{
			// True only when the "?" all-warehouses option is selected.
			get { return WarehouseCode == "?"; }
		}
		#endregion
	};
}

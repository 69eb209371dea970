/*
 * Builds an item balance report, either for the whole year or for one chosen month. Each item gets
 * two lines, quantities and then values, and the report ends with a grand total. The nested
 * Criteria collects the user's options, and Prepare stores them and sets the caption.
 * onHeaderNeeded prints headings from those options, and onRun loads the filtered item keys and
 * passes each record to printItemRec, which picks the warehouse records to print. printEntryRec
 * folds each record into a HomogenizedSums, derives costs and profit, prints the rows and adds
 * them into the shared Totals, which onRun prints last. Prepare must run before the header and run
 * callbacks because both read the criteria it stores.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using EvriRio;
using EvriRio.Reports.Criteria;
using EvriRio.Reports;

namespace Em
{
	/// <summary>
	/// The isPeriodic flag is set only in the constructor. It decides both which options the
	/// criteria offer and which column layout is printed.
	/// </summary>
	class ItemsIsozygioReport : EmReportBase
	{
		/// <summary>
		/// Each criterio's key string is the same key the typed properties below read and write
		/// through the indexer, so renaming it on one side alone breaks the link.
		/// </summary>
		public class Criteria : BaseCriteriaItems
		{
			/// <summary>
			/// Copy of the constructor flag. It is read only here, to decide which extra options
			/// are added.
			/// </summary>
			private bool periodic;
			public Criteria(EmDatabase database, string caption, bool periodic)
				: base(database, caption, periodic ? "itemsIsozygioPeriod" : "itemsIsozygioYear")
			{
				this.periodic = periodic;
				
				QuarofenDropDownListOptions costingOptions = new QuarofenDropDownListOptions();
				costingOptions.Add(ItemCostingMethod.Last.ToString(), "Τελευταία");
				costingOptions.Add(ItemCostingMethod.Avg.ToString(), "Μέση τιμή");
				costingOptions.Add(ItemCostingMethod.Fifo.ToString(), "FIFO");

				criteria.Add(new BooleanCriterio("Είδη χωρίς κίνηση", "ItemsWithoutTxns", true));
				
				// The zero-transfer option is offered only in monthly mode, and printEntryRec
				// reads it only when the report is periodic.
				if (this.periodic)
				{
					criteria.Add(new BooleanCriterio("...και με μηδενικό υπόλοιπο απο μεταφορά", "ItemsWithoutTxnsWithZeroTransfer", false));
				}

				criteria.Add(new GapCriterio());

				criteria.Add(createWarehouseCriterio("Αποθηκευτικός χώρος", "WarehouseCode"));
				// Last is the default selection and is also the value the CostingMethod getter
				// passes to GetEnumValue.
				criteria.Add(new SelectCriterio("Αποτίμηση με", "CostingMethod", costingOptions, ItemCostingMethod.Last.ToString()));

				if (this.periodic)
				{
					// Defaults to the current month; the option values are zero-based.
					criteria.Add(new SelectCriterio("Περίοδος", "MonthIndex", QuarofenUi.GetMonthsOptions(), (DateTime.Today.Month - 1).ToString()));
				}
			}

			public bool ItemsWithoutTxns
			{
				get { return Cv.ToBool(this["ItemsWithoutTxns"]); }
				set { this["ItemsWithoutTxns"] = value; }
			}

			public bool ItemsWithoutTxnsWithZeroTransfer
			{
				get { return Cv.ToBool(this["ItemsWithoutTxnsWithZeroTransfer"]); }
				set { this["ItemsWithoutTxnsWithZeroTransfer"] = value; }
			}

			/// <summary>
			/// Zero-based month, stored as a string like the select's option values, so the default
			/// for January is 0. It indexes both the monthly sums and QuarofenUi.MonthsGenitive.
			/// </summary>
			public int MonthIndex
			{
				get { return Cv.ToInteger(this["MonthIndex"]); }
				set { this["MonthIndex"] = value.ToString(); }
			}

			public ItemCostingMethod CostingMethod
			{
				get { return QuarofenStr.GetEnumValue<ItemCostingMethod>(Cv.ToString(this["CostingMethod"]), ItemCostingMethod.Last); }
				set { this["CostingMethod"] = value.ToString(); }
			} 

			/// <summary>
			/// Sets warehouse, month and costing method in one call. monthIndex must be zero-based,
			/// as for MonthIndex.
			/// </summary>
			public void SetForSpecificWarehouseCode(string warehouseCode, int monthIndex, ItemCostingMethod costMethod)
			{
				this.WarehouseCode = warehouseCode;
				this.MonthIndex = monthIndex;
				this.CostingMethod = costMethod;
			}
		}

		/// <summary>
		/// Holds one row's quantity and value figures in the same shape, whether they came from an
		/// ItemRec or an ItemStorageRec and whether the report is yearly or monthly. The Transfer
		/// fields hold what is carried into the reported span, and the others hold the movement
		/// inside it.
		/// </summary>
		class HomogenizedSums
		{
			public decimal TransferImportQtys;
			public decimal TransferImportValues;
			public decimal TransferExportQtys;
			public decimal TransferExportValues;
			public decimal ImportQtys;
			public decimal ImportValues;
			public decimal ExportQtys;
			public decimal ExportValues;

			/// <summary>
			/// Closing quantity. For example, transfer in 100, transfer out 30, imports 50 and
			/// exports 40 give 100 - 30 + 50 - 40 = 80.
			/// </summary>
			public decimal QtyNow { get { return TransferImportQtys - TransferExportQtys + ImportQtys - ExportQtys; } }
			public decimal TransferQtys { get { return TransferImportQtys - TransferExportQtys; } }
			public decimal TransferValues { get { return TransferImportValues - TransferExportValues; } }

			/// <summary>
			/// Looks only at the movement fields, not the transfer ones, so an item with a
			/// carried-in balance but no movement counts as having no transactions.
			/// </summary>
			public bool HasTransactions
			{
				get
				{
					return ImportQtys != 0 ||
						ImportValues != 0 ||
						ExportQtys != 0 ||
						ExportValues != 0;
				}
			}

			/// <summary>
			/// In monthly mode the carried-in figures are the Ap fields plus every month before
			/// monthIndex, and the movement is that month alone. The monthly arrays are read with
			/// exports at index m and imports at index m + 12. For monthIndex 2 the loop adds
			/// indexes 0, 1, 12 and 13 into the transfer fields, and the movement comes from
			/// indexes 2 and 14. In yearly mode the Ytd fields are the movement and monthIndex is
			/// not used.
			/// </summary>
			public void InitializeFrom(ItemRec itemRec, bool periodic, int monthIndex)
			{
				if (periodic)
				{
					this.TransferImportQtys = itemRec.ApEisQty;
					this.TransferImportValues = itemRec.ApEisAj;
					this.TransferExportQtys = itemRec.ApExQty;
					this.TransferExportValues = itemRec.ApExAj;
					for (int i = 0; i < monthIndex; i++)
					{
						this.TransferImportQtys += QuarofenStr.GetMonthlySum(itemRec.YpoloipaQtys, i + 12);
						this.TransferImportValues += QuarofenStr.GetMonthlySum(itemRec.YpoloipaValues, i + 12);
						this.TransferExportQtys += QuarofenStr.GetMonthlySum(itemRec.YpoloipaQtys, i);
						this.TransferExportValues += QuarofenStr.GetMonthlySum(itemRec.YpoloipaValues, i);
					}
					this.ImportQtys = QuarofenStr.GetMonthlySum(itemRec.YpoloipaQtys, monthIndex + 12);
					this.ImportValues = QuarofenStr.GetMonthlySum(itemRec.YpoloipaValues, monthIndex + 12);
					this.ExportQtys = QuarofenStr.GetMonthlySum(itemRec.YpoloipaQtys, monthIndex);
					this.ExportValues = QuarofenStr.GetMonthlySum(itemRec.YpoloipaValues, monthIndex);
				}
				else
				{
					this.TransferImportQtys = itemRec.ApEisQty;
					this.TransferImportValues = itemRec.ApEisAj;
					this.TransferExportQtys = itemRec.ApExQty;
					this.TransferExportValues = itemRec.ApExAj;
					this.ImportQtys = itemRec.YtdEisQty;
					this.ImportValues = itemRec.YtdEisAj;
					this.ExportQtys = itemRec.YtdExQty;
					this.ExportValues = itemRec.YtdExAj;
				}
			}

			/// <summary>
			/// Same derivation as the ItemRec overload, reading the per-warehouse fields. The two
			/// overloads must stay in step, or summed rows and per-warehouse rows will be built
			/// differently.
			/// </summary>
			public void InitializeFrom(ItemStorageRec storageRec, bool periodic, int monthIndex)
			{
				if (periodic)
				{
					this.TransferImportQtys = storageRec.ApEisQty;
					this.TransferImportValues = storageRec.ApEisAj;
					this.TransferExportQtys = storageRec.ApExQty;
					this.TransferExportValues = storageRec.ApExAj;
					for (int i = 0; i < monthIndex; i++)
					{
						this.TransferImportQtys += QuarofenStr.GetMonthlySum(storageRec.YpoloipaQtys, i + 12);
						this.TransferImportValues += QuarofenStr.GetMonthlySum(storageRec.YpoloipaValues, i + 12);
						this.TransferExportQtys += QuarofenStr.GetMonthlySum(storageRec.YpoloipaQtys, i);
						this.TransferExportValues += QuarofenStr.GetMonthlySum(storageRec.YpoloipaValues, i);
					}
					this.ImportQtys = QuarofenStr.GetMonthlySum(storageRec.YpoloipaQtys, monthIndex + 12);
					this.ImportValues = QuarofenStr.GetMonthlySum(storageRec.YpoloipaValues, monthIndex + 12);
					this.ExportQtys = QuarofenStr.GetMonthlySum(storageRec.YpoloipaQtys, monthIndex);
					this.ExportValues = QuarofenStr.GetMonthlySum(storageRec.YpoloipaValues, monthIndex);
				}
				else
				{
					this.TransferImportQtys = storageRec.ApEisQty;
					this.TransferImportValues = storageRec.ApEisAj;
					this.TransferExportQtys = storageRec.ApExQty;
					this.TransferExportValues = storageRec.ApExAj;
					this.ImportQtys = storageRec.YtdEisQty;
					this.ImportValues = storageRec.YtdEisAj;
					this.ExportQtys = storageRec.YtdExQty;
					this.ExportValues = storageRec.YtdExAj;
				}
			}
		}

		/// <summary>
		/// Grand totals, accumulated across every printed row during one run and printed once at
		/// the end.
		/// </summary>
		class Totals
		{
			decimal apogr_in_qty;
			decimal apogr_out_qty;
			decimal apogr_in_val;
			decimal apogr_out_val;

			decimal period_in_qty;
			decimal period_out_qty;
			decimal period_in_val;
			decimal period_out_val;

			decimal cost_of_sales;
			decimal mixed_profit;
			decimal cost_of_qty_now;

			public void Reset()
			{
				this.apogr_in_qty = 0;
				this.apogr_out_qty = 0;
				this.apogr_in_val = 0;
				this.apogr_out_val = 0;

				this.period_in_qty = 0;
				this.period_out_qty = 0;
				this.period_in_val = 0;
				this.period_out_val = 0;

				this.cost_of_sales = 0;
				this.mixed_profit = 0;
				this.cost_of_qty_now = 0;
			}

			/// <summary>
			/// Quantity and value sums are always added. The three cost figures use
			/// decimal.MinValue to mean that no cost is known and are skipped in that case, so
			/// those totals cover only rows that had a cost. Monthly rows pass MinValue for cost of
			/// sales and profit, which leaves those totals at zero.
			/// </summary>
			public void Update(HomogenizedSums itemSums, decimal cost_of_qty_now, decimal cost_of_sales, decimal mixed_profit)
			{
				this.apogr_in_qty += itemSums.TransferImportQtys;
				this.apogr_in_val += itemSums.TransferImportValues;
				this.apogr_out_qty += itemSums.TransferExportQtys;
				this.apogr_out_val += itemSums.TransferExportValues;

				this.period_in_qty += itemSums.ImportQtys;
				this.period_in_val += itemSums.ImportValues;
				this.period_out_qty += itemSums.ExportQtys;
				this.period_out_val += itemSums.ExportValues;

				if (cost_of_qty_now != decimal.MinValue)
				{
					this.cost_of_qty_now += cost_of_qty_now;
				}
				if (cost_of_sales != decimal.MinValue)
				{
					this.cost_of_sales += cost_of_sales;
				}

				if (mixed_profit != decimal.MinValue)
				{
					this.mixed_profit += mixed_profit;
				}
			}

			/// <summary>
			/// Follows the column widths and order of onHeaderNeeded and printEntryRec: 18, 35 and
			/// 4, then 14-wide numbers. A width changed in one of the three places must be changed
			/// in all of them.
			/// </summary>
			public void Print(IReportPaginator paginator, bool periodic)
			{
				paginator.SeparatorLine(false);

				if (periodic)
				{
					paginator.AddString("Γενικά σύνολα", 18, HorizontalAlignment.Left);
					paginator.AddEmptyCell(35);
					paginator.AddEmptyCell(4);
					paginator.AddDecimal(this.apogr_in_qty, 14, -1);
					paginator.AddDecimal(this.apogr_out_qty, 14, -1);
					paginator.AddDecimal(this.period_in_qty, 14, -1);
					paginator.AddDecimal(this.period_out_qty, 14, -1);
					paginator.AddDecimal(this.apogr_in_qty - this.apogr_out_qty + this.period_in_qty - this.period_out_qty, 14, -1);
					paginator.LineFinished();

					paginator.AddEmptyCell(18);
					paginator.AddEmptyCell(35);
					paginator.AddEmptyCell(4);
					paginator.AddDecimal(this.apogr_in_val, 14, 2);
					paginator.AddDecimal(this.apogr_out_val, 14, 2);
					paginator.AddDecimal(this.period_in_val, 14, 2);
					paginator.AddDecimal(this.period_out_val, 14, 2);
					paginator.AddDecimal(this.cost_of_qty_now, 14, 2);
					paginator.LineFinished();
				}
				else
				{
					// Yearly totals show the net transfer as one column, as the per-item rows do,
					// and add cost of sales and gross profit.
					paginator.AddString("Γενικά σύνολα", 18, HorizontalAlignment.Left);
					paginator.AddEmptyCell(35);
					paginator.AddEmptyCell(4);
					paginator.AddDecimal(this.apogr_in_qty - this.apogr_out_qty, 14, -1);
					paginator.AddDecimal(this.period_in_qty, 14, -1);
					paginator.AddDecimal(this.period_out_qty, 14, -1);
					paginator.AddDecimal(this.apogr_in_qty - this.apogr_out_qty + this.period_in_qty - this.period_out_qty, 14, -1);
					paginator.AddDecimal(this.cost_of_sales, 14, 2);
					paginator.LineFinished();

					paginator.AddEmptyCell(18);
					paginator.AddEmptyCell(35);
					paginator.AddEmptyCell(4);
					paginator.AddDecimal(this.apogr_in_val - this.apogr_out_val, 14, 2);
					paginator.AddDecimal(this.period_in_val, 14, 2);
					paginator.AddDecimal(this.period_out_val, 14, 2);
					paginator.AddDecimal(this.cost_of_qty_now, 14, 2);
					paginator.AddDecimal(this.mixed_profit, 14, 2);
					paginator.LineFinished();
				}

				paginator.SeparatorLine(false);
			}
		}

		/// <summary>
		/// Set by Prepare and read afterwards by the header and run callbacks.
		/// </summary>
		private Criteria criteria;
		private bool isPeriodic;
		/// <summary>
		/// Created fresh in each onRun, so a second run starts from zero sums.
		/// </summary>
		private Totals totals;

		/// <summary>
		/// Prepare replaces this caption with one that names the year and, in monthly mode, the
		/// month.
		/// </summary>
		public ItemsIsozygioReport(bool isPeriodic, EmDatabase database)
			: base(database)
		{
			this.isPeriodic = isPeriodic;
			this.Caption = isPeriodic ? "Ισοζύγιο Περιόδου" : "Ισοζύγιο Χρήσης";
		}

		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(database, this.Caption, this.isPeriodic);
		}

		public override bool Prepare(EvriRio.Reports.Criteria.BaseCriteria criteria, EvriRio.ReportOutputInfo output, Form ownerForm)
		{
			// Only this report's own Criteria carries the month, costing and movement options read
			// later, so any other type is rejected.
			if (!(criteria is Criteria))
				throw new ArgumentException("Criteria is wrong type");

			this.criteria = (Criteria)criteria;
	
			if (isPeriodic)
			{
				// MonthIndex is zero-based, which matches the index into MonthsGenitive.
				this.Caption = "Ισοζύγιο Περιόδου " + QuarofenUi.MonthsGenitive[this.criteria.MonthIndex] + " " + database.Year.ToString(true);
			}
			else
			{
				this.Caption = "Ισοζύγιο Χρήσης " + database.Year.ToString(true);
			}

			return true;
		}

		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			this.standardPageHeader(paginator);

			// The cost column heading follows the chosen costing method, and any other enum value
			// gets a generic heading.
			string fifoColumnCaption;
			if (this.criteria.CostingMethod == ItemCostingMethod.Last)
				fifoColumnCaption = "Τελευταία τιμή";
			else if (this.criteria.CostingMethod == ItemCostingMethod.Avg)
				fifoColumnCaption = "Μέση τιμή";
			else if (this.criteria.CostingMethod == ItemCostingMethod.Fifo)
				fifoColumnCaption = "Τιμή FIFO";
			else
				fifoColumnCaption = "Τιμή";

			// Each column heading spans the two header lines. The costing caption sits under the
			// balance column, whose value line holds the costed balance.
			if (isPeriodic)
			{
				paginator.AddEmptyCell(18);
				paginator.AddEmptyCell(35);
				paginator.AddEmptyCell(4);
				paginator.AddString("Εισαγωγές", 14, HorizontalAlignment.Right);
				paginator.AddString("Εξαγωγές", 14, HorizontalAlignment.Right);
				paginator.AddString("Εισαγωγές", 14, HorizontalAlignment.Right);
				paginator.AddString("Εξαγωγές", 14, HorizontalAlignment.Right);
				paginator.AddString("Υπόλοιπο", 14, HorizontalAlignment.Right);
				paginator.LineFinished();

				paginator.AddString("Κωδικός", 18, HorizontalAlignment.Left);
				paginator.AddString("Περιγραφή", 35, HorizontalAlignment.Left);
				paginator.AddString("Αποθ", 4, HorizontalAlignment.Left);
				paginator.AddString("απο μεταφορά", 14, HorizontalAlignment.Right);
				paginator.AddString("απο μεταφορά", 14, HorizontalAlignment.Right);
				paginator.AddString("περιόδου", 14, HorizontalAlignment.Right);
				paginator.AddString("περιόδου", 14, HorizontalAlignment.Right);
				paginator.AddString(fifoColumnCaption, 14, HorizontalAlignment.Right);
				paginator.LineFinished();
			}
			else
			{
				paginator.AddEmptyCell(18);
				paginator.AddEmptyCell(35);
				paginator.AddEmptyCell(4);
				paginator.AddString("Υπόλοιπο", 14, HorizontalAlignment.Right);
				paginator.AddString("Εισαγωγές", 14, HorizontalAlignment.Right);
				paginator.AddString("Εξαγωγές", 14, HorizontalAlignment.Right);
				paginator.AddString("Υπόλοιπο", 14, HorizontalAlignment.Right);
				paginator.AddString("Κόστος πωλ/ντων", 14, HorizontalAlignment.Right);
				paginator.LineFinished();

				paginator.AddString("Κωδικός", 18, HorizontalAlignment.Left);
				paginator.AddString("Περιγραφή", 35, HorizontalAlignment.Left);
				paginator.AddString("Αποθ", 4, HorizontalAlignment.Left);
				paginator.AddString("απογραφής", 14, HorizontalAlignment.Right);
				paginator.AddString("χρήσης", 14, HorizontalAlignment.Right);
				paginator.AddString("χρήσης", 14, HorizontalAlignment.Right);
				paginator.AddString(fifoColumnCaption, 14, HorizontalAlignment.Right);
				paginator.AddString("Μικτό κέρδος", 14, HorizontalAlignment.Right);
				paginator.LineFinished();
			}


			paginator.SeparatorLine(false);
		}

		protected override void onRun(IReportPaginator paginator)
		{
			this.totals = new Totals();
			// Filter and order come from the criteria. Only the matching keys are loaded up front,
			// and each full record is then loaded one at a time.
			List<PrimaryKey> itemCodes = database.Items.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());

			for (int i = 0; i < itemCodes.Count; i++)
			{
				// A cancel stops at once, without printing totals or calling ReportFinished.
				if (paginator.Canceled)
					return;

				// Reports progress as the percent of items started: with 200 items, item 50
				// reports 25. An empty list skips the loop, so this division never runs with a
				// zero count.
				paginator.NotifyProgress((i * 100) / itemCodes.Count);
				// A key whose record does not load is skipped.
				ItemRec itemRec = (ItemRec)database.Items.LoadRec(itemCodes[i]);
				if (itemRec != null)
				{
					this.printItemRec(paginator, itemRec);
				}
			}

			// Printed after the loop because printEntryRec fills the totals row by row.
			totals.Print(paginator, this.isPeriodic);

			paginator.ReportFinished();
		}

		/// <summary>
		/// Chooses which rows an item produces: one summed row with no warehouse, one row per
		/// stored warehouse record, or one row for the chosen warehouse.
		/// </summary>
		private void printItemRec(IReportPaginator paginator, ItemRec itemRec)
		{
			if (criteria.WarehousesSummed)
			{
				// Δεν περνάμε το ItemStorageRec αφού δεν μας ενδιαφέρει το κόστος στο storage. Το κόστος
				// που χρειαζόμαστε (ό,τι και να είναι αυτό) υπολογίζεται στο ItemRec αφού πήραμε όλα τα
				// απογραφηέντα ποσά μαζί, κι έτσι και οι ποσότητες που πρέπει να μας ενδιαφέρουν είναι
				// στο ItemRec, και όχι στο ItemStorageRec.
				this.printEntryRec(paginator, itemRec, null);


			}
			else if (criteria.AllWarehouses)
			{
				// In this mode an item with no warehouse records prints nothing.
				ModelList storageRecs = database.ItemStorages.LoadRecordsOfItem(itemRec.Item);

				foreach (ItemStorageRec itemStorageRec in storageRecs)
				{
					this.printEntryRec(paginator, itemRec, itemStorageRec);
				}
			}
			else // για έναν αποθηκευτικό χώρο
			{
				ItemStorageRec itemStorageRec = database.ItemStorages.LoadRec(criteria.WarehouseCode, itemRec.Item);

				// When the item has no record in the chosen warehouse, a new one is built with
				// just the item and warehouse code. This lets the item still reach printEntryRec
				// and its filters.
				if (itemStorageRec == null)
				{
					itemStorageRec = (ItemStorageRec)database.ItemStorages.Create();
					itemStorageRec.Item = itemRec.Item;
					itemStorageRec.ApxCode = criteria.WarehouseCode;
				}

				this.printEntryRec(paginator, itemRec, itemStorageRec);
			}
		}

		/// <summary>
		/// Builds the sums and unit cost for one row, applies the no-movement filters, prints the
		/// quantity line and the value line, then adds the row into totals. storageRec is null only
		/// in summed mode, and that mode reads it only through the null checks on the warehouse
		/// cell.
		/// </summary>
		private void printEntryRec(IReportPaginator paginator, ItemRec itemRec, ItemStorageRec storageRec)
		{
			HomogenizedSums itemSums = new HomogenizedSums();
			decimal cost = 0;
			// A unit cost of decimal.MinValue from either GetUnitCost call means that no cost is
			// known. Every cost derived from it below is then MinValue too and is printed as an
			// empty cell.
			if (criteria.WarehousesSummed)
			{
				itemSums.InitializeFrom(itemRec, this.isPeriodic, criteria.MonthIndex);
				cost = itemRec.GetUnitCost(criteria.CostingMethod);
			}
			else if (criteria.AllWarehouses)
			{
				itemSums.InitializeFrom(storageRec, this.isPeriodic, criteria.MonthIndex);
				// The per-warehouse cost call also receives the item record's Cost and Price.
				cost = storageRec.GetUnitCost(criteria.CostingMethod, itemRec.Cost, itemRec.Price);
			}
			else
			{
				itemSums.InitializeFrom(storageRec, this.isPeriodic, criteria.MonthIndex);
				cost = storageRec.GetUnitCost(criteria.CostingMethod, itemRec.Cost, itemRec.Price);
			}

			// When the option for items without movement is off, rows with no movement are
			// dropped.
			if (!criteria.ItemsWithoutTxns && !itemSums.HasTransactions)
				return;

			// When that option is on in monthly mode, rows with no movement are still dropped if
			// their carried-in quantity is zero, unless the zero-transfer option is also on.
			// Yearly mode never reads the zero-transfer option.
			if (criteria.ItemsWithoutTxns && isPeriodic && !criteria.ItemsWithoutTxnsWithZeroTransfer && !itemSums.HasTransactions && itemSums.TransferQtys == 0)
				return;

			if (isPeriodic)
			{
				//// Γραμμή προϊόντος

				paginator.AddString(itemRec.Item, 18, HorizontalAlignment.Left);
				paginator.AddString(itemRec.Descrip, 35, HorizontalAlignment.Left);
				// Summed rows leave the warehouse cell blank.
				paginator.AddString(storageRec == null ? string.Empty : storageRec.ApxCode, 4, HorizontalAlignment.Left);
				// Quantities use the item's own decimal count, while values use the company
				// setting.
				paginator.AddDecimal(itemSums.TransferImportQtys, 14, itemRec.Dekadika);
				paginator.AddDecimal(itemSums.TransferExportQtys, 14, itemRec.Dekadika);
				paginator.AddDecimal(itemSums.ImportQtys, 14, itemRec.Dekadika);
				paginator.AddDecimal(itemSums.ExportQtys, 14, itemRec.Dekadika);
				paginator.AddDecimal(itemSums.QtyNow, 14, itemRec.Dekadika);
				paginator.LineFinished(itemRec);


				//// Γραμμή αξιών

				decimal costOfQtyNow = (cost == decimal.MinValue) ? decimal.MinValue : itemSums.QtyNow * cost;

				// The costed balance is the closing quantity times the unit cost: 80 units at 2.50
				// give 200.
				paginator.AddEmptyCell(18);
				paginator.AddEmptyCell(35);
				paginator.AddEmptyCell(4);
				paginator.AddDecimal(itemSums.TransferImportValues, 14, database.CompanySettings.ValueDecimalDigits);
				paginator.AddDecimal(itemSums.TransferExportValues, 14, database.CompanySettings.ValueDecimalDigits);
				paginator.AddDecimal(itemSums.ImportValues, 14, database.CompanySettings.ValueDecimalDigits);
				paginator.AddDecimal(itemSums.ExportValues, 14, database.CompanySettings.ValueDecimalDigits);
				if (costOfQtyNow == decimal.MinValue)
					paginator.AddEmptyCell(14);
				else
					paginator.AddDecimal(costOfQtyNow, 14, database.CompanySettings.ValueDecimalDigits);
				// Monthly rows add only the costed balance to totals. Passing MinValue for cost of
				// sales and profit leaves those totals unchanged.
				paginator.LineFinished(itemRec);


				//// Συσσωρευμένα Σύνολα


				this.totals.Update(itemSums, costOfQtyNow, decimal.MinValue, decimal.MinValue);
			}
			else
			{
				//// Κόστος εξαγωγών

				decimal expoExQty = itemRec.ApExQty + itemRec.CXondrQty + itemRec.CLianQty;
				// The expo figures add the ApEx, CXondr and CLian fields of the item record, and
				// they come from ItemRec even on per-warehouse rows. Cost of sales is that
				// quantity times the unit cost. Gross profit is (value / quantity - cost) *
				// quantity, so value 150 over 10 units at cost 12 gives (15 - 12) * 10 = 30. A
				// zero quantity leaves profit as MinValue, which also avoids dividing by zero.
				decimal expoExVal = itemRec.ApExAj + itemRec.CLianAj + itemRec.CXondrAj;

				//// Κόστος πωλήσεων

				decimal costOfExpoQty = (cost == decimal.MinValue) ? decimal.MinValue : expoExQty * cost;

				//// Κόστος υπολοίπου

				decimal costOfQtyNow = (cost == decimal.MinValue) ? decimal.MinValue : itemSums.QtyNow * cost;

				//// Μικτό κέρδος
				decimal mixedProfit = (cost == decimal.MinValue || expoExQty == 0) ? decimal.MinValue : (((expoExVal / expoExQty) - cost) * expoExQty);


				//// Γραμμή προϊόντος

				paginator.AddString(itemRec.Item, 18, HorizontalAlignment.Left);
				paginator.AddString(itemRec.Descrip, 35, HorizontalAlignment.Left);
				paginator.AddString(storageRec == null ? string.Empty : storageRec.ApxCode, 4, HorizontalAlignment.Left);
				// Yearly rows show the transfer as one net column instead of separate in and out
				// columns.
				paginator.AddDecimal(itemSums.TransferQtys, 14, itemRec.Dekadika);
				paginator.AddDecimal(itemSums.ImportQtys, 14, itemRec.Dekadika);
				paginator.AddDecimal(itemSums.ExportQtys, 14, itemRec.Dekadika);
				paginator.AddDecimal(itemSums.QtyNow, 14, itemRec.Dekadika);
				if (costOfExpoQty == decimal.MinValue)
					paginator.AddEmptyCell(14);
				else
					paginator.AddDecimal(costOfExpoQty, 14, database.CompanySettings.ValueDecimalDigits);
				paginator.LineFinished(itemRec);


				//// Γραμμή αξιών

				paginator.AddEmptyCell(18);
				paginator.AddEmptyCell(35);
				paginator.AddEmptyCell(4);
				paginator.AddDecimal(itemSums.TransferValues, 14, database.CompanySettings.ValueDecimalDigits);
				paginator.AddDecimal(itemSums.ImportValues, 14, database.CompanySettings.ValueDecimalDigits);
				paginator.AddDecimal(itemSums.ExportValues, 14, database.CompanySettings.ValueDecimalDigits);
				if (costOfQtyNow == decimal.MinValue)
					paginator.AddEmptyCell(14);
				else
					paginator.AddDecimal(costOfQtyNow, 14, database.CompanySettings.ValueDecimalDigits);
				if (mixedProfit == decimal.MinValue)
					paginator.AddEmptyCell(14);
				else
					paginator.AddDecimal(mixedProfit, 14, database.CompanySettings.ValueDecimalDigits);
				// All three cost figures go to totals, which skip any that are MinValue.
				paginator.LineFinished(itemRec);


				//// Συσσωρευμένα Σύνολα


				this.totals.Update(itemSums, costOfQtyNow, costOfExpoQty, mixedProfit);
			}
		}
	}
}

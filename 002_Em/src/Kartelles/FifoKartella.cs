/*
 * Builds a FIFO stock ledger for one item, optionally narrowed to a lot, to dimension codes or to
 * a warehouse, across a company's year databases. LoadData reads each year's movement lines from
 * several transaction tables and merges them newest-first. Lines on or after fromDate go into the
 * inherited entries. For the first year, stored balances plus the earlier lines become
 * priorTotals. Behaviour per transaction type is built once through the shared cache and reused.
 * LoadData must run before Entries or PriorTotals are read, because it resets both.
 */
using System.Collections.Generic;
using System;
using EvriRio;

namespace Em.Kartelles
{

	public class FifoKartella : FifoBase
	{

		#region Private
		string itemCode;
		string lotId;
		string colorCode;
		string sizeCode;
		string thirdCode;
		string apXvros;
		bool isForLots;
		/// <summary>
		/// These two flags choose which record supplies the starting balances. The public
		/// constructors set them after the protected constructor has run.
		/// </summary>
		bool isForDims;
		/// <summary>
		/// Reset at the start of each LoadData and filled only from the first year source.
		/// </summary>
		protected QtyValueTotals priorTotals = new QtyValueTotals();
		#endregion

		/// <summary>
		/// Whole-item ledger. When apXvros is null, empty, "*" or "?", no warehouse filter applies
		/// and balances come from the item record itself.
		/// </summary>
		public FifoKartella(
			KartellaCompanySource companySource,
			string itemCode,
			DateTime fromDate,
			DateTime toDate,
			string apXvros)
			: this(companySource, itemCode, null, null, null, null, fromDate, toDate, apXvros)
		{
			isForLots = false;
			isForDims = false;
		}

		/// <summary>
		/// Lot ledger. apXvros is null, so no warehouse filter applies and balances come from the
		/// lot record.
		/// </summary>
		public FifoKartella(
			KartellaCompanySource companySource,
			string itemCode,
			string lotId,
			DateTime fromDate,
			DateTime toDate)
			: this(companySource, itemCode, lotId, null, null, null, fromDate, toDate, null)
		{
			isForLots = true;
			isForDims = false;
		}

		/// <summary>
		/// Dimension ledger. Any empty code among colour, size and third is left out of the query
		/// filter.
		/// </summary>
		public FifoKartella(
			KartellaCompanySource companySource,
			string itemCode,
			string colorCode,
			string sizeCode,
			string thirdCode,
			DateTime fromDate,
			DateTime toDate)
			: this(companySource, itemCode, null, colorCode, sizeCode, thirdCode, fromDate, toDate, null)
		{
			isForLots = false;
			isForDims = true;
		}

		protected FifoKartella(
			KartellaCompanySource companySource,
			string itemCode,
			string lotId,
			string colorCode,
			string sizeCode,
			string thirdCode,
			DateTime fromDate,
			DateTime toDate,
			string apXvros)
			: base(companySource, fromDate, toDate)
		{
			this.itemCode = itemCode;
			this.lotId = lotId;
			this.colorCode = colorCode;
			this.sizeCode = sizeCode;
			this.thirdCode = thirdCode;
			this.apXvros = apXvros;
		}

		/// <summary>
		/// Clears entries and priorTotals first, so a repeated call does not add to earlier
		/// results. Each year's lines after the split are merged into entries, which keeps the
		/// newest-first order across years.
		/// </summary>
		public virtual void LoadData(KartellaTxnBehaviourCache behaviourCache)
		{
			priorTotals.Reset();
			entries.Clear();

			// STEP 1 
			// Iterate over year sources.

			foreach (KartellaCompanyYearSource yearSource in companySource.YearSources)
			{
				// Years without a database are skipped.
				if (yearSource.Database == null) continue;

				try
				{
					// STEP 2 : Load settings from the ITEM (load)
					ItemRec itemRec = yearSource.Database.Items.LoadRec(itemCode);

					// A year that lacks the item, or the requested lot or dimension record, adds
					// neither entries nor prior totals.
					if (itemRec == null)
					{
						continue; // Not found item in this year.
					}

					ItemLotRec lotRec = null;

					if (isForLots)
					{
						lotRec = yearSource.Database.ItemLots.LoadRec(itemCode, lotId);

						if (lotRec == null)
						{
							continue; // Not found item lots in this year.
						}

					}

					ItemDimensionsRec dimsRec = null;

					if (isForDims)
					{
						dimsRec = yearSource.Database.ItemDimensions.LoadRec(itemCode, colorCode, sizeCode, thirdCode);

						if (dimsRec == null)
						{
							continue; // Not found item dims this year.
						}
					}

					// Enter normal processing.
					// STEP 3 : Load data, make perioydical totals.
					DateTime record_start_date = fromDate == DateTime.MinValue
												?
													DateTime.MinValue
												:
													QuarofenDate.StartOfMonth(fromDate);

					// STEP 4 : Compile totals.
					FifoEntriesCollection fullEntries =
						loadEntries(
							yearSource.Database,
							record_start_date,
							toDate);

					// STEP 4a+4b : Gather totals until fromDate
					FifoEntriesCollection previousEntries =
						fullEntries.GetEntriesEarlierThan(fromDate);

					// STEP 4c : Run checks for >=fromDate, make entries collection
					FifoEntriesCollection subsequentEntries =
						fullEntries.GetEntriesAtOrLaterOf(fromDate);

					// STEP 4d : FINAL ENTRIES COLLECTION
					entries.MergeWith(subsequentEntries);

					// STEP 5 : For first year ONLY, gather prior totals from ITEM
					if (yearSource.IsFirstYear)
					{
						// Only the first year's lines before fromDate feed the prior totals; in
						// later years those lines are dropped.
						updatePriorTotals(yearSource.Database, itemRec, lotRec, dimsRec, previousEntries, behaviourCache);
					}

				}

				catch (Exception ex)
				{
					// Logs the full exception text and rethrows, so one failing year stops the
					// load, while entries merged from earlier years stay in place.
					QuarofenLog.Error("Exception when ItemKartella loading from year source " + ex.ToString());
					throw ex;
				}

			}
					
		}

		// STEP 5
		// Condition : Case for Prior Totals.
		protected virtual void updatePriorTotals(EmDatabase database, ItemRec itemRec, ItemLotRec lotRec, ItemDimensionsRec dimsRec, FifoEntriesCollection previousEntries, KartellaTxnBehaviourCache behaviourCache)
		{
			// The starting balance comes from exactly one record: the lot, the dimension record,
			// the item itself when no single warehouse is chosen, or the item-warehouse record.
			// The true call takes that record's ApEis pair and the false call its ApEx pair, and
			// the record's monthly-sums strings are kept for the loop below.
			string ypoloipaQtys = string.Empty;
			string ypoloipaValues = string.Empty;

			// Start with item
			if (isForLots && lotRec != null)
			{
				priorTotals.UpdateBeforePeriod(
					true,
					lotRec.ApEisQty,
					lotRec.ApEisAj);

				priorTotals.UpdateBeforePeriod(
					false,
					lotRec.ApExQty,
					lotRec.ApExAj);

				ypoloipaQtys = lotRec.YpoloipaQtys;
				ypoloipaValues = lotRec.YpoloipaValues;
			}

			else if (isForDims && dimsRec != null)
			{
				priorTotals.UpdateBeforePeriod(
					true,
					dimsRec.ApEisQty,
					dimsRec.ApEisAj);

				priorTotals.UpdateBeforePeriod(
					false,
					dimsRec.ApExQty,
					dimsRec.ApExAj);

				ypoloipaQtys = dimsRec.YpoloipaQtys;
				ypoloipaValues = dimsRec.YpoloipaValues;
			}

			else
			// If apxvros is specified, we need to load the ITEM_STORAGE record.
			if (
				apXvros == null ||
				apXvros.Length == 0 ||
				apXvros == "*" ||
				apXvros == "?"
				)
			{
				priorTotals.UpdateBeforePeriod(
					true,
					itemRec.ApEisQty,
					itemRec.ApEisAj);

				priorTotals.UpdateBeforePeriod(
					false,
					itemRec.ApExQty,
					itemRec.ApExAj);

				ypoloipaQtys = itemRec.YpoloipaQtys;
				ypoloipaValues = itemRec.YpoloipaValues;
			}

			else
			{
				// If no item-warehouse record exists, no stored balance is added and both monthly
				// strings stay empty.
				ItemStorageRec itemStorageRec = database.ItemStorages.LoadRec(apXvros, itemRec.Item);

				if (itemStorageRec != null)
				{
					priorTotals.UpdateBeforePeriod(
						true,
						itemStorageRec.ApEisQty,
						itemStorageRec.ApEisAj);

					priorTotals.UpdateBeforePeriod(
						false,
						itemStorageRec.ApExQty,
						itemStorageRec.ApExAj);

					ypoloipaQtys = itemStorageRec.YpoloipaQtys;
					ypoloipaValues = itemStorageRec.YpoloipaValues;
				}

			}

			// Now add any monthly totals between item start and kartela start
			int n = fromDate.Month - 1;

			// Adds one pair for each whole month of the year before the month of fromDate. For a
			// fromDate in April, n is 3, so indexes 0 to 2 are read: the true side at offset i +
			// 12 and the false side at offset i. A January fromDate adds nothing. Days from the
			// first of fromDate's month up to fromDate arrive through previousEntries, because the
			// lines were loaded from that month's start.
			for (int i = 0; i < n; i++)
			{
				priorTotals.UpdateBeforePeriod(
					true,
					ypoloipaQtys.GetMonthlySum(i + 12),
					ypoloipaValues.GetMonthlySum(i + 12));

				priorTotals.UpdateBeforePeriod(
					false,
					ypoloipaQtys.GetMonthlySum(i),
					ypoloipaValues.GetMonthlySum(i));
			}

			// Now add from previous entries, after behaving them
			foreach (FifoKartellaEntry entry in previousEntries)
			{
				ItemKartellaTxnBehaviour behaviour;

				// The behaviour is built from the entry's type-table record on first use, so all
				// entries with the same behaviour key share one instance.
				if (!behaviourCache.Contains(entry))
				{
					ArtablRec artablRec = (ArtablRec)entry.InvCodeSubTable.LoadRec(entry.InvCode);
					behaviourCache.Put(entry, new ItemKartellaTxnBehaviour(entry.EntryType, artablRec));
				}

				behaviour = (ItemKartellaTxnBehaviour)behaviourCache.Get(entry);

				// Types that do not appear on kartelles leave the totals unchanged.
				if (!behaviour.onKartelles) continue;

				// Quantity and value are signed separately and rounded: quantity to the item's
				// Dekadika digits, value to the company's value digits. A qtySign of 0 adds zero
				// quantity but can still add value.
				priorTotals.UpdateBeforePeriod(
					behaviour.inImportsColumn,
					(entry.Qty * behaviour.qtySign).Round(itemRec.Dekadika),
					(entry.ExtPrice * behaviour.valueSign).Round(database.CompanySettings.ValueDecimalDigits));
			}

		}

		// STEP 7 : Remove non-appearing entries.
		protected virtual void removeNonAppearingEntries(EmDatabase database, FifoEntriesCollection entries, KartellaTxnBehaviourCache behaviourCache)
		{
			// Removes in place every entry whose type is off kartelles. i is stepped back after
			// each removal so that the entry sliding into slot i is also checked.
			for (int i = 0; i < entries.Count; i++)
			{
				FifoKartellaEntry entry = entries[i];
				ItemKartellaTxnBehaviour behaviour;

				if (!behaviourCache.Contains(entry))
				{
					ArtablRec artablRec = (ArtablRec)entry.InvCodeSubTable.LoadRec(entry.InvCode);
					behaviourCache.Put(entry, new ItemKartellaTxnBehaviour(entry.EntryType, artablRec));
				}

				behaviour = (ItemKartellaTxnBehaviour)behaviourCache.Get(entry);

				if (!behaviour.onKartelles)
				{ 
					entries.RemoveAt(i);
					i--;
				}
			}

		}

		/// <summary>
		/// Sales, purchases and corrections are always loaded. Transfer lines are loaded only with
		/// the many-warehouses licence, and production headers and materials only with the
		/// production licence. Transfers are read twice: once matched on APXVROS as the source, and
		/// once on DIAKAPX, which makes them transfer-in entries.
		/// </summary>
		protected virtual FifoEntriesCollection loadEntries(EmDatabase database, DateTime fromDate, DateTime toDate)
		{
			FifoEntriesCollection purchases = loadEntriesFromTable(
				database, "aptran", "ITEM", itemCode, "LOT_ID", lotId, "DIM_COLOR", colorCode, "DIM_SIZE", sizeCode, "DIM_3D", thirdCode, fromDate, toDate, "APXVROS", apXvros, string.Empty);

			FifoEntriesCollection sales = loadEntriesFromTable(
				database, "artran", "ITEM", itemCode, "LOT_ID", lotId, "DIM_COLOR", colorCode, "DIM_SIZE", sizeCode, "DIM_3D", thirdCode, fromDate, toDate, "APXVROS", apXvros, string.Empty);

			FifoEntriesCollection corrections = loadEntriesFromTable(
				database, "cortran", "ITEM", itemCode, "LOT_ID", lotId, "DIM_COLOR", colorCode, "DIM_SIZE", sizeCode, "DIM_3D", thirdCode, fromDate, toDate, "APXVROS", apXvros, string.Empty);

			// Left empty when the licence is off, so the merges below run unchanged.
			FifoEntriesCollection diak_from = new FifoEntriesCollection();
			FifoEntriesCollection diak_to = new FifoEntriesCollection();

			if (database.Environment.License.Special_ManyWarehouses)
			{
				diak_from = loadEntriesFromTable(
					database, "diatran", "ITEM", itemCode, "LOT_ID", lotId, "DIM_COLOR", colorCode, "DIM_SIZE", sizeCode, "DIM_3D", thirdCode, fromDate, toDate, "APXVROS", apXvros, string.Empty);

				diak_to = loadEntriesFromTable(
					database, "diatran", "ITEM", itemCode, "LOT_ID", lotId, "DIM_COLOR", colorCode, "DIM_SIZE", sizeCode, "DIM_3D", thirdCode, fromDate, toDate, "DIAKAPX", apXvros, string.Empty);
			}
			
			FifoEntriesCollection parag_prod = new FifoEntriesCollection();
			FifoEntriesCollection parag_mats = new FifoEntriesCollection();

			if (database.Environment.License.Special_Paragogi)
			{
				parag_prod = loadEntriesFromTable(
					database, "parmast", "PAR_ITEM", itemCode, "PAR_LOT_ID", lotId, "PAR_DIM_COLOR", colorCode, "PAR_DIM_SIZE", sizeCode, "PAR_DIM_3D", thirdCode, fromDate, toDate, "APXVROS", apXvros, string.Empty);

				parag_mats = loadEntriesFromTable(
					database, "partran", "ITEM", itemCode, "LOT_ID", lotId, "DIM_COLOR", colorCode, "DIM_SIZE", sizeCode, "DIM_3D", thirdCode, fromDate, toDate, "APXVROS", apXvros, string.Empty);
			}

			// Create merged entries
			FifoEntriesCollection merged = new FifoEntriesCollection();

			// The first merge into the empty list takes sales as they are. Each later merge keeps
			// descending date order, and on equal dates entries merged earlier stay ahead.
			merged.MergeWith(sales);
			merged.MergeWith(purchases);
			merged.MergeWith(corrections);

			merged.MergeWith(diak_from);
			merged.MergeWith(parag_prod);
			merged.MergeWith(parag_mats);
			merged.MergeWith(diak_to);

			return merged;
		}

		/// <summary>
		/// Builds an AND filter from the item code and from each non-empty lot, dimension, date and
		/// warehouse value. Matching rows are loaded newest-first, then by INVCODE, SEIRA and
		/// INVNO, and each row is wrapped as a FifoKartellaEntry.
		/// </summary>
		protected virtual FifoEntriesCollection loadEntriesFromTable(EmDatabase database, string tableName,
			string itemFieldName, string itemCode,
			string lotFieldName, string lotId,
			string colorFieldName, string colorCode,
			string sizeFieldName, string sizeCode,
			string thirdFieldName, string thirdCode,
			DateTime fromDate, DateTime toDate, 
			string apxvrosFieldName, string apxvros,
			string extraFilter)
		{
			// Construct filter
			List<string> filterParts = new List<string>();
			filterParts.Add(itemFieldName + " = " + database.Driver.FormatString(itemCode));
			if (!string.IsNullOrEmpty(lotFieldName) && !string.IsNullOrEmpty(lotId))
			{
				filterParts.Add(lotFieldName + " = " + database.Driver.FormatString(lotId));
			}
			if (!string.IsNullOrEmpty(colorFieldName) && !string.IsNullOrEmpty(colorCode))
			{
				filterParts.Add(colorFieldName + " = " + database.Driver.FormatString(colorCode));
			}
			if (!string.IsNullOrEmpty(sizeFieldName) && !string.IsNullOrEmpty(sizeCode))
			{
				filterParts.Add(sizeFieldName + " = " + database.Driver.FormatString(sizeCode));
			}
			if (!string.IsNullOrEmpty(thirdFieldName) && !string.IsNullOrEmpty(thirdCode))
			{
				filterParts.Add(thirdFieldName + " = " + database.Driver.FormatString(thirdCode));
			}

			if (fromDate != DateTime.MinValue)
			{
				// Moves the lower bound to the first of the month: for 17 March, adding -17 + 1 =
				// -16 days gives 1 March.
				DateTime min_date = fromDate.AddDays(-1 * fromDate.Day + 1);
				filterParts.Add("INVDTE >= " + database.Driver.FormatDate(min_date));
			}

			if (toDate != DateTime.MinValue)
			{
				// The upper bound is inclusive.
				filterParts.Add("INVDTE <= " + database.Driver.FormatDate(toDate));
			}

			// The column named by the caller is used, so the same warehouse value matches APXVROS
			// or DIAKAPX.
			if (apXvros != null && apxvros != "*" && apxvros != "?" && apxvros.Length > 0)
			{
				filterParts.Add(apxvrosFieldName + " = " + database.Driver.FormatString(apxvros));
			}

			// extraFilter must be non-null; the callers here pass string.Empty.
			if (extraFilter.Length > 0)
			{
				filterParts.Add(extraFilter);
			}

			string filter = SqlSyntax.And(filterParts);
			string order = "INVDTE DESC, INVCODE, SEIRA, INVNO";
			// Construct filter end

			Table tableEntry = database.GetTable(tableName);

			ModelList recs;

			// Any failure to load gives an empty list, so that table adds no entries.
			try
			{
				recs = tableEntry.LoadMany(filter, order);
			}

			catch
			{
				// The table is missing
				recs = new ModelList();
			}

			// Only transfer lines loaded through DIAKAPX are flagged, which turns them into
			// DiakinisiTo entries keyed on the target warehouse.
			bool careAboutDiakinisiTarget = tableName == "diatran" && apxvrosFieldName.ToUpper() == "DIAKAPX";

			FifoEntriesCollection entries = new FifoEntriesCollection();

			foreach(Record rec in recs)
			{
				FifoKartellaEntry entry = new FifoKartellaEntry(rec, careAboutDiakinisiTarget);
				entries.Add(entry);
			}

			return entries;
		}

		/// <summary>
		/// Meaningful only after LoadData: it holds the stored balances plus the movements dated
		/// before fromDate.
		/// </summary>
		public QtyValueTotals PriorTotals
		{
			get { return priorTotals; }
		}

	}

}

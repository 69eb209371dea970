/*
 * Builds the stock card of one item across a company's year databases. LoadData walks the year
 * sources and skips any year lacking the item, or the chosen lot or dimension record. For each
 * remaining year it loads movements from the first of fromDate's month to toDate and splits them
 * at fromDate: later ones become entries, and, in the first year only, earlier ones join the
 * stored totals in priorTotals. loadEntries gathers every movement table through
 * loadEntriesFromTable, with the same item, lot, dimension, date and warehouse filters for each.
 */
using System.Collections.Generic;
using System;
using EvriRio;

namespace Em.Kartelles
{

	/// <summary>
	/// Stock card for one item, optionally narrowed to a lot, to a colour/size/third dimension,
	/// or to a warehouse (apXvros). Prior totals give the opening balance before fromDate; the
	/// entries are kept oldest first.
	/// </summary>
	public class ItemKartella : KartellaBase
	{

		#region Private
		string itemCode;
		string lotId;
		string colorCode;
		string sizeCode;
		string thirdCode;
		string apXvros;
		bool isForLots;
		bool isForDims;
		/// <summary>
		/// Reset at the start of every LoadData and filled only from the first year source, so it
		/// holds the balance before fromDate.
		/// </summary>
		protected QtyValueTotals priorTotals = new QtyValueTotals();
		#endregion

		public ItemKartella(
			KartellaCompanySource companySource,
			string itemCode,
			DateTime fromDate,
			DateTime toDate,
			string apXvros)
			: this(companySource, itemCode, null, null, null, null, fromDate, toDate, apXvros)
		{
			// The flags are set after the chained constructor runs; the protected constructor
			// leaves both false, which is plain item mode.
			isForLots = false;
			isForDims = false;
		}

		public ItemKartella(
			KartellaCompanySource companySource,
			string itemCode,
			string lotId,
			DateTime fromDate,
			DateTime toDate)
			: this(companySource, itemCode, lotId, null, null, null, fromDate, toDate, null)
		{
			// Lot mode: LoadData skips years with no lot record, and the warehouse is null, so no
			// warehouse filter is added.
			isForLots = true;
			isForDims = false;
		}

		public ItemKartella(
			KartellaCompanySource companySource,
			string itemCode,
			string colorCode,
			string sizeCode,
			string thirdCode,
			DateTime fromDate,
			DateTime toDate)
			: this(companySource, itemCode, null, colorCode, sizeCode, thirdCode, fromDate, toDate, null)
		{
			// Dimension mode: years without a matching colour/size/third record are skipped; the
			// warehouse is null here too.
			isForLots = false;
			isForDims = true;
		}

		protected ItemKartella(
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

		public virtual void LoadData(KartellaTxnBehaviourCache behaviourCache)
		{
			// Clearing both first makes repeated LoadData calls start from zero instead of adding
			// onto earlier results.
			priorTotals.Reset();
			entries.Clear();

			foreach (KartellaCompanyYearSource yearSource in companySource.YearSources)
			{
				// A null Database means the year has no database, so the year is skipped.
				if (yearSource.Database == null) continue;

				try
				{
					ItemRec itemRec = yearSource.Database.Items.LoadRec(itemCode);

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

					// Loading starts at the first of the month, because the monthly totals stored
					// on the item cover whole earlier months only.
					DateTime record_start_date = fromDate == DateTime.MinValue
												?
													DateTime.MinValue
												:
													QuarofenDate.StartOfMonth(fromDate);

					// fullEntries spans record_start_date to toDate and is split next; e.g.
					// fromDate 15 March gives movements from 1 March.
					KartellaEntriesCollection fullEntries =
						loadEntries(
							yearSource.Database,
							record_start_date,
							toDate);

					// Movements dated before fromDate go only into the opening balance; those at
					// or after it become card entries.
					KartellaEntriesCollection previousEntries =
						fullEntries.GetEntriesEarlierThan(fromDate);

					KartellaEntriesCollection subsequentEntries =
						fullEntries.GetEntriesAtOrLaterOf(fromDate);

					// Entries from every year are merged, while opening totals come from the first
					// year alone.
					entries.MergeWith(subsequentEntries);

					// For the first year only, prior totals come from the item.
					if (yearSource.IsFirstYear)
					{
						updatePriorTotals(yearSource.Database, itemRec, lotRec, dimsRec, previousEntries, behaviourCache);
					}

				}

				catch (Exception ex)
				{
					// The error is logged and rethrown, so a failure in any year ends LoadData
					// with only the earlier years' entries loaded.
					QuarofenLog.Error("Exception when ItemKartella loading from year source " + ex.ToString());
					throw ex;
				}

			}

		}

		protected virtual void updatePriorTotals(EmDatabase database, ItemRec itemRec, ItemLotRec lotRec, ItemDimensionsRec dimsRec, KartellaEntriesCollection previousEntries, KartellaTxnBehaviourCache behaviourCache)
		{
			string ypoloipaQtys = string.Empty;
			string ypoloipaValues = string.Empty;

			// Exactly one source gives the opening totals and monthly strings: the lot, the
			// dimension record, the item, or the item's warehouse record. Imports go in with true,
			// exports with false.
			if (isForLots && lotRec != null)
			{
				priorTotals.UpdateBeforePeriod(true, lotRec.ApEisQty, lotRec.ApEisAj);
				priorTotals.UpdateBeforePeriod(false, lotRec.ApExQty, lotRec.ApExAj);

				ypoloipaQtys = lotRec.YpoloipaQtys;
				ypoloipaValues = lotRec.YpoloipaValues;
			}

			else if (isForDims && dimsRec != null)
			{
				priorTotals.UpdateBeforePeriod(true, dimsRec.ApEisQty, dimsRec.ApEisAj);
				priorTotals.UpdateBeforePeriod(false, dimsRec.ApExQty, dimsRec.ApExAj);

				ypoloipaQtys = dimsRec.YpoloipaQtys;
				ypoloipaValues = dimsRec.YpoloipaValues;
			}

			else
			// If apxvros is specified, the totals come from the ITEM_STORAGE record.
			if (
				apXvros == null ||
				apXvros.Length == 0 ||
				apXvros == "*" ||
				apXvros == "?"
				)
			{
				// A null, empty, "*" or "?" warehouse means all warehouses, so the item's own
				// totals are used.
				priorTotals.UpdateBeforePeriod(true, itemRec.ApEisQty, itemRec.ApEisAj);
				priorTotals.UpdateBeforePeriod(false, itemRec.ApExQty, itemRec.ApExAj);

				ypoloipaQtys = itemRec.YpoloipaQtys;
				ypoloipaValues = itemRec.YpoloipaValues;
			}

			else
			{
				// When the warehouse record is missing, the stored totals add nothing and the
				// monthly strings stay empty.
				ItemStorageRec itemStorageRec = database.ItemStorages.LoadRec(apXvros, itemRec.Item);

				if (itemStorageRec != null)
				{
					priorTotals.UpdateBeforePeriod(true, itemStorageRec.ApEisQty, itemStorageRec.ApEisAj);
					priorTotals.UpdateBeforePeriod(false, itemStorageRec.ApExQty, itemStorageRec.ApExAj);

					ypoloipaQtys = itemStorageRec.YpoloipaQtys;
					ypoloipaValues = itemStorageRec.YpoloipaValues;
				}
			}

			// Whole months before fromDate: imports in slots 12-23, exports in 0-11.
			int n = fromDate.Month - 1;

			// e.g. fromDate 15 March gives n = 2, so January and February add slots 12 and 13 as
			// imports and 0 and 1 as exports. An unset fromDate has Month 1, so n = 0 and no
			// months are added.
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

			// The rest of fromDate's month, entry by entry.
			foreach (ItemKartellaEntry entry in previousEntries)
			{
				// Behaviours are cached per entry in the caller's cache, so each document code's
				// table record is loaded only once.
				if (!behaviourCache.Contains(entry))
				{
					ArtablRec artablRec = (ArtablRec)entry.InvCodeSubTable.LoadRec(entry.InvCode);
					behaviourCache.Put(entry, new ItemKartellaTxnBehaviour(entry.EntryType, artablRec));
				}

				ItemKartellaTxnBehaviour behaviour = (ItemKartellaTxnBehaviour)behaviourCache.Get(entry);

				// Entry types whose behaviour keeps them off stock cards add nothing to the
				// opening balance.
				if (!behaviour.onKartelles) continue;

				// The sign and the column come from the behaviour. Quantity is rounded to the
				// item's Dekadika and value to the company's value decimals.
				priorTotals.UpdateBeforePeriod(
					behaviour.inImportsColumn,
					(entry.Qty * behaviour.qtySign).Round(itemRec.Dekadika),
					(entry.ExtPrice * behaviour.valueSign).Round(database.CompanySettings.ValueDecimalDigits));
			}

		}

		/// <summary>
		/// Loads every movement source, each oldest first, and merges them into one list; transfer
		/// and production sources are read only when the licence enables them.
		/// </summary>
		protected virtual KartellaEntriesCollection loadEntries(EmDatabase database, DateTime fromDate, DateTime toDate)
		{
			// fromDate here is already the first of the month, as passed in by LoadData.
			KartellaEntriesCollection sales = loadEntriesFromTable(
				database, "artran", "ITEM", itemCode, "LOT_ID", lotId, "DIM_COLOR", colorCode, "DIM_SIZE", sizeCode, "DIM_3D", thirdCode, fromDate, toDate, "APXVROS", apXvros);

			KartellaEntriesCollection purchases = loadEntriesFromTable(
				database, "aptran", "ITEM", itemCode, "LOT_ID", lotId, "DIM_COLOR", colorCode, "DIM_SIZE", sizeCode, "DIM_3D", thirdCode, fromDate, toDate, "APXVROS", apXvros);

			KartellaEntriesCollection corrections = loadEntriesFromTable(
				database, "cortran", "ITEM", itemCode, "LOT_ID", lotId, "DIM_COLOR", colorCode, "DIM_SIZE", sizeCode, "DIM_3D", thirdCode, fromDate, toDate, "APXVROS", apXvros);

			KartellaEntriesCollection diak_from = new KartellaEntriesCollection();
			KartellaEntriesCollection diak_to = new KartellaEntriesCollection();

			// Transfer lines are read only with the many-warehouses licence flag; without it both
			// transfer collections stay empty.
			if (database.Environment.License.Special_ManyWarehouses)
			{
				diak_from = loadEntriesFromTable(
					database, "diatran", "ITEM", itemCode, "LOT_ID", lotId, "DIM_COLOR", colorCode, "DIM_SIZE", sizeCode, "DIM_3D", thirdCode, fromDate, toDate, "APXVROS", apXvros);

				// The same transfer lines read again by the target warehouse field become the
				// DiakinisiTo entries.
				diak_to = loadEntriesFromTable(
					database, "diatran", "ITEM", itemCode, "LOT_ID", lotId, "DIM_COLOR", colorCode, "DIM_SIZE", sizeCode, "DIM_3D", thirdCode, fromDate, toDate, "DIAKAPX", apXvros);
			}

			KartellaEntriesCollection parag_prod = new KartellaEntriesCollection();
			KartellaEntriesCollection parag_mats = new KartellaEntriesCollection();

			if (database.Environment.License.Special_Paragogi)
			{
				parag_prod = loadEntriesFromTable(
					database, "parmast", "PAR_ITEM", itemCode, "PAR_LOT_ID", lotId, "PAR_DIM_COLOR", colorCode, "PAR_DIM_SIZE", sizeCode, "PAR_DIM_3D", thirdCode, fromDate, toDate, "APXVROS", apXvros);

				parag_mats = loadEntriesFromTable(
					database, "partran", "ITEM", itemCode, "LOT_ID", lotId, "DIM_COLOR", colorCode, "DIM_SIZE", sizeCode, "DIM_3D", thirdCode, fromDate, toDate, "APXVROS", apXvros);
			}

			// Every collection, empty or not, is merged into a fresh collection that is returned
			// to LoadData.
			KartellaEntriesCollection merged = new KartellaEntriesCollection();

			merged.MergeWith(sales);
			merged.MergeWith(purchases);
			merged.MergeWith(corrections);

			merged.MergeWith(diak_from);
			merged.MergeWith(parag_prod);
			merged.MergeWith(parag_mats);
			merged.MergeWith(diak_to);

			return merged;
		}

		protected virtual KartellaEntriesCollection loadEntriesFromTable(EmDatabase database, string tableName,
			string itemFieldName, string itemCode,
			string lotFieldName, string lotId,
			string colorFieldName, string colorCode,
			string sizeFieldName, string sizeCode,
			string thirdFieldName, string thirdCode,
			DateTime fromDate, DateTime toDate,
			string apxvrosFieldName, string apxvros)
		{
			List<string> filterParts = new List<string>();
			// The item filter is always added; each of the lot, colour, size and third filters is
			// added only when both its field name and value are non-empty.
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
				// AddDays(1 - Day) moves to the first of the month: 15 March gives AddDays(-14),
				// which is 1 March.
				DateTime min_date = fromDate.AddDays(-1 * fromDate.Day + 1);
				filterParts.Add("INVDTE >= " + database.Driver.FormatDate(min_date));
			}

			if (toDate != DateTime.MinValue)
			{
				// toDate is inclusive; an unset toDate leaves the range open at the end.
				filterParts.Add("INVDTE <= " + database.Driver.FormatDate(toDate));
			}

			// The same wildcard rule as in updatePriorTotals: null, empty, "*" and "?" add no
			// warehouse filter.
			if (apxvros != null && apxvros != "*" && apxvros != "?" && apxvros.Length > 0)
			{
				filterParts.Add(apxvrosFieldName + " = " + database.Driver.FormatString(apxvros));
			}

			string filter = SqlSyntax.And(filterParts);
			// Oldest first, which is the order MergeWith expects.
			string order = "INVDTE, INVCODE, SEIRA, INVNO";

			Table tableEntry = database.GetTable(tableName);

			ModelList recs;

			try
			{
				// LoadMany gets the AND of all filter parts and the date order given above.
				recs = tableEntry.LoadMany(filter, order);
			}

			catch
			{
				// The table is missing
				recs = new ModelList();
			}

			// True only for the transfer read keyed on DIAKAPX, so each entry built from it is
			// marked as coming from the target-warehouse side.
			bool careAboutDiakinisiTarget = tableName == "diatran" && apxvrosFieldName.ToUpper() == "DIAKAPX";

			KartellaEntriesCollection result = new KartellaEntriesCollection();

			foreach (Record rec in recs)
			{
				result.Add(new ItemKartellaEntry(rec, careAboutDiakinisiTarget));
			}

			return result;
		}

		/// <summary>
		/// Returns the live totals object, which holds meaningful values only after LoadData has
		/// run.
		/// </summary>
		public QtyValueTotals PriorTotals
		{
			get { return priorTotals; }
		}

	}

}

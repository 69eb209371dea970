/*
 * Carries item data into the next year's database: first the items, then their per-storage, lot,
 * serial number and dimension records, and then the recipes. When a year is opened, every record
 * is created anew from the current year's. When a year is closed, the next year's record is
 * updated if it exists and created if not. Carried-over stock is valued at a unit cost worked out
 * from the user's chosen method. The per-item tables read that cost back from the next year's
 * item. So transferItems must run before them, and their records are skipped when the item is
 * absent from the next year.
 */
using EvriRio;

namespace Em
{
	public class YearOperationItems : YearOperation
	{
		public YearOperationItems()
		{
			caption = "Είδη Αποθήκης";
		}

		protected override void onRun()
		{
			// Must come first: the four transfers that follow look up each item in the next year
			// and take its Cost.
			transferItems();
			transferItemsPerStorage();
			transferItemsLots();
			transferItemsSerialNumbers();
			transferItemsDimensions();
			transferRecipes();
		}

		private void transferItems()
		{
			var codes = currEmDatabase.Items.LoadIdentities(string.Empty, "ITEM");
			foreach (var code in codes)
			{
				ItemRec currItem = (ItemRec)currEmDatabase.Items.LoadRec(code);

				ItemRec newItem = null;
				bool fNewItem = true;
				// Opening always inserts a new copy, so the next year's items table is expected
				// not to hold these codes yet.
				if (info.IsOpeningYear)
				{
					newItem = (ItemRec)nextEmDatabase.Items.Create();
					newItem.LoadValues(currItem);
					fNewItem = true;
				}
				else if (info.IsClosingYear)
				{
					newItem = (ItemRec)nextEmDatabase.Items.LoadRec(code);
					fNewItem = false;
					if (newItem == null)
					{
						// A skipped item is absent from the next year, so its storage, lot, serial
						// and dimension records are skipped later as well.
						if (info.IgnoreNotFoundItems)
						{
							continue;
						}
						newItem = (ItemRec)nextEmDatabase.Items.Create();
						newItem.LoadValues(currItem);
						fNewItem = true;
					}
				}

				// Only fresh records get their year-to-date and stock-count adders and cost reset;
				// an existing next-year item keeps its own year-to-date adders on closing.
				if (info.IsOpeningYear || fNewItem)
				{
					// YTD + Apografi ADDERS
					newItem.ResetApografiAdders();
					newItem.ResetYearToDateAdders();
					newItem.ResetCost(false);
				}

				// apografi
				if (info.TransferItemsApografi)
				{
					// Index 0 and any index other than 1 or 2 fall back to Last, e.g. 1 gives Avg
					// and 2 gives Fifo.
					ItemCostingMethod unitCostMethod = ItemCostingMethod.Last;
					if (info.ItemsCostMethod == 0)
					{
						unitCostMethod = ItemCostingMethod.Last;
					}
					else if (info.ItemsCostMethod == 1)
					{
						unitCostMethod = ItemCostingMethod.Avg;
					}
					else if (info.ItemsCostMethod == 2)
					{
						unitCostMethod = ItemCostingMethod.Fifo;
					}

					decimal unitCost = currItem.GetUnitCost(unitCostMethod);
					// MinValue marks a cost that could not be found, and it is stored as zero so
					// no huge negative cost is carried over.
					if (unitCost == decimal.MinValue)
					{
						unitCost = 0;
					}

					// transfer to new year
					if (info.IsOpeningYear)
					{
						newItem.Cost = unitCost;
					}
					else if (info.IsClosingYear)
					{
						// just created item OR not touched by EISAG
						if (newItem.YtdEisAj == 0)
						{
							newItem.Cost = unitCost;
						}
					}
					// The stock count is carried at the same unit cost whether or not Cost itself
					// was overwritten above.
					newItem.GetApografiFrom(currItem, unitCost);
				}


				// save new item
				if (fNewItem)
				{
					newItem.Insert();
				}
				else
				{
					newItem.Update();
				}

				// codes
				if (info.IsOpeningYear)
				{
					// Item codes are copied only when opening; on closing the next year's codes
					// are left as they are.
					string filter = "`item` = " + currEmDatabase.Driver.FormatString(newItem.Item);
					string[] noFieldsToClear = new string[0];
					copyRecordsBlock(currEmDatabase.ItemCodes, nextEmDatabase.ItemCodes, filter, noFieldsToClear, true);
				}
			}
		}

		private void transferItemsPerStorage()
		{
			// Ordered by ITEM, with the whole identity used as the key for the next-year lookup
			// below.
			var codes = currEmDatabase.ItemStorages.LoadIdentities(string.Empty, "ITEM");
			foreach (var code in codes)
			{
				ItemStorageRec currRec = (ItemStorageRec)currEmDatabase.ItemStorages.LoadRec(code);

				ItemStorageRec newRec = null;
				bool fNewRec = true;

				PrimaryKey pkey = new PrimaryKey();
				pkey["ITEM"] = code["ITEM"];
				ItemRec itemRec = (ItemRec)nextEmDatabase.Items.LoadRec(pkey);
				// The child record is carried only if its item exists in the next year; it has no
				// ignore flag of its own.
				if (itemRec != null)
				{
					// The item's Cost was already set by transferItems, so all child records are
					// valued at the same unit cost as their item.
					decimal unitCost = itemRec.Cost;

					if (info.IsOpeningYear)
					{
						newRec = (ItemStorageRec)nextEmDatabase.ItemStorages.Create();
						newRec.LoadValues(currRec);
						fNewRec = true;
					}
					else if (info.IsClosingYear)
					{
						// Closing looks the record up by the same identity in the next year and,
						// if it is missing, creates it from the current one.
						newRec = (ItemStorageRec)nextEmDatabase.ItemStorages.LoadRec(code);
						fNewRec = false;
						if (newRec == null)
						{
							newRec = (ItemStorageRec)nextEmDatabase.ItemStorages.Create();
							newRec.LoadValues(currRec);
							fNewRec = true;
						}
					}

					if (info.IsOpeningYear || fNewRec)
					{
						// YTD + Apografi ADDERS
						newRec.ResetApografiAdders();
						newRec.ResetYearToDateAdders();
					}

					// apografi
					if (info.TransferItemsApografi)
					{
						// The stock count is carried only when the user chose to transfer item
						// stock.
						newRec.GetApografiFrom(currRec, unitCost);
					}

					// save new rec
					if (fNewRec)
					{
						newRec.Insert();
					}
					else
					{
						newRec.Update();
					}
				}
			}
		}

		private void transferItemsLots()
		{
			// Lots are keyed and ordered by item and lot id.
			var codes = currEmDatabase.ItemLots.LoadIdentities(string.Empty, "ITEM, LOT_ID");
			foreach (var code in codes)
			{
				ItemLotRec currRec = (ItemLotRec)currEmDatabase.ItemLots.LoadRec(code);

				ItemLotRec newRec = null;
				bool fNewRec = true;

				PrimaryKey pkey = new PrimaryKey();
				pkey["ITEM"] = code["ITEM"];
				ItemRec itemRec = (ItemRec)nextEmDatabase.Items.LoadRec(pkey);
				if (itemRec != null)
				{
					decimal unitCost = itemRec.Cost;

					if (info.IsOpeningYear)
					{
						newRec = (ItemLotRec)nextEmDatabase.ItemLots.Create();
						newRec.LoadValues(currRec);
						fNewRec = true;
					}
					else if (info.IsClosingYear)
					{
						newRec = (ItemLotRec)nextEmDatabase.ItemLots.LoadRec(code);
						fNewRec = false;
						if (newRec == null)
						{
							newRec = (ItemLotRec)nextEmDatabase.ItemLots.Create();
							newRec.LoadValues(currRec);
							fNewRec = true;
						}
					}

					if (info.IsOpeningYear || fNewRec)
					{
						// YTD + Apografi ADDERS
						newRec.ResetApografiAdders();
						newRec.ResetYearToDateAdders();
					}

					// apografi
					if (info.TransferItemsApografi)
					{
						newRec.GetApografiFrom(currRec, unitCost);
					}

					// save new rec
					if (fNewRec)
					{
						newRec.Insert();
					}
					else
					{
						newRec.Update();
					}
				}
			}
		}

		private void transferItemsSerialNumbers()
		{
			// Serial numbers are keyed and ordered by item and serial number.
			var codes = currEmDatabase.ItemSerialNums.LoadIdentities(string.Empty, "ITEM, SN");
			foreach (var code in codes)
			{
				ItemSerialNumRec currRec = (ItemSerialNumRec)currEmDatabase.ItemSerialNums.LoadRec(code);

				ItemSerialNumRec newRec = null;
				bool fNewRec = true;

				PrimaryKey pkey = new PrimaryKey();
				pkey["ITEM"] = code["ITEM"];
				ItemRec itemRec = (ItemRec)nextEmDatabase.Items.LoadRec(pkey);
				if (itemRec != null)
				{
					decimal unitCost = itemRec.Cost;

					if (info.IsOpeningYear)
					{
						newRec = (ItemSerialNumRec)nextEmDatabase.ItemSerialNums.Create();
						newRec.LoadValues(currRec);
						fNewRec = true;
					}
					else if (info.IsClosingYear)
					{
						newRec = (ItemSerialNumRec)nextEmDatabase.ItemSerialNums.LoadRec(code);
						fNewRec = false;
						if (newRec == null)
						{
							newRec = (ItemSerialNumRec)nextEmDatabase.ItemSerialNums.Create();
							newRec.LoadValues(currRec);
							fNewRec = true;
						}
					}

					if (info.IsOpeningYear || fNewRec)
					{
						// YTD + Apografi ADDERS
						newRec.ResetApografiAdders();
						newRec.ResetYearToDateAdders();
					}

					// apografi
					if (info.TransferItemsApografi)
					{
						newRec.GetApografiFrom(currRec, unitCost);
					}

					// save new rec
					if (fNewRec)
					{
						newRec.Insert();
					}
					else
					{
						newRec.Update();
					}
				}
			}
		}

		private void transferItemsDimensions()
		{
			// Dimension records are keyed by item plus colour, size and 3D dimension.
			var codes = currEmDatabase.ItemDimensions.LoadIdentities(string.Empty, "ITEM, DIM_COLOR, DIM_SIZE, DIM_3D");
			foreach (var code in codes)
			{
				ItemDimensionsRec currRec = (ItemDimensionsRec)currEmDatabase.ItemDimensions.LoadRec(code);

				ItemDimensionsRec newRec = null;
				bool fNewRec = true;

				PrimaryKey pkey = new PrimaryKey();
				pkey["ITEM"] = code["ITEM"];
				ItemRec itemRec = (ItemRec)nextEmDatabase.Items.LoadRec(pkey);
				if (itemRec != null)
				{
					decimal unitCost = itemRec.Cost;

					if (info.IsOpeningYear)
					{
						newRec = (ItemDimensionsRec)nextEmDatabase.ItemDimensions.Create();
						newRec.LoadValues(currRec);
						fNewRec = true;
					}
					else if (info.IsClosingYear)
					{
						newRec = (ItemDimensionsRec)nextEmDatabase.ItemDimensions.LoadRec(code);
						fNewRec = false;
						if (newRec == null)
						{
							newRec = (ItemDimensionsRec)nextEmDatabase.ItemDimensions.Create();
							newRec.LoadValues(currRec);
							fNewRec = true;
						}
					}

					if (info.IsOpeningYear || fNewRec)
					{
						// YTD + Apografi ADDERS
						newRec.ResetApografiAdders();
						newRec.ResetYearToDateAdders();
					}

					// apografi
					if (info.TransferItemsApografi)
					{
						newRec.GetApografiFrom(currRec, unitCost);
					}

					// save new rec
					if (fNewRec)
					{
						newRec.Insert();
					}
					else
					{
						newRec.Update();
					}
				}
			}
		}

		/// <summary>
		/// Recipes are not checked against the next year's items and carry no stock, so every
		/// recipe is copied or updated.
		/// </summary>
		private void transferRecipes()
		{
			var codes = currEmDatabase.Recipes.LoadIdentities(string.Empty, "COOKNO");
			foreach (var code in codes)
			{
				RecipeRec currRec = (RecipeRec)currEmDatabase.Recipes.LoadRec(code);
				// Lines must be loaded before they can be copied below.
				currRec.LoadLines();

				RecipeRec newRec = null;
				bool fNewRec = true;

				if (info.IsOpeningYear)
				{
					newRec = (RecipeRec)nextEmDatabase.Recipes.Create();
					newRec.LoadValues(currRec);
					fNewRec = true;
				}
				else if (info.IsClosingYear)
				{
					newRec = (RecipeRec)nextEmDatabase.Recipes.LoadRec(code);
					fNewRec = false;
					if (newRec == null)
					{
						newRec = (RecipeRec)nextEmDatabase.Recipes.Create();
						newRec.LoadValues(currRec);
						fNewRec = true;
					}
				}

				// The new recipe's lines are rebuilt as copies of the current ones, so lines
				// already there in the next year are not merged with them.
				newRec.ClearLines();
				foreach (RecipeLineRec currLine in currRec.Lines)
				{
					RecipeLineRec newLine = (RecipeLineRec)nextEmDatabase.RecipeLines.Create();
					newLine.LoadValues(currLine);
					newRec.Lines.Add(newLine);
				}

				// save new rec
				if (fNewRec)
				{
					// The header is saved first, and only then are the lines rewritten with
					// DeleteLines and InsertLines.
					newRec.Insert();
				}
				else
				{
					newRec.Update();
				}

				newRec.DeleteLines();
				newRec.InsertLines();
			}
		}
	}
}

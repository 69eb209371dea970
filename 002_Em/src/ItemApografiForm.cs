/*
 * Builds a stock-count grid in which each row names an item, optionally a lot, and a counted
 * quantity with its cost, then writes those figures back to the database. Entering an item code or
 * description loads its current net quantity and value, from the selected storage when a record
 * exists there or from the item itself otherwise, and typing in any cost column recomputes the
 * others. On commit, FormModel.UpdateEntities walks every row inside one database transaction on a
 * background worker. For each row it overwrites the storage, dimension and lot records, then
 * rebuilds the item's totals from all of its storage records.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Em.Strategies;
using EvriRio;
using EvriRio.DataBinding;

namespace Em
{
	public class ItemApografiForm : QuarofenForm
	{
		/// <summary>
		/// Holds the storage selection and the row list bound to the grid; as the IObjectFactory
		/// passed to Grid, Create supplies each new row with the form's database.
		/// </summary>
		private class FormModel : BindableBase, IObjectFactory
		{
			private EmDatabase database;
			private string storageCode = null;
			private string storageDescr = null;
			private List<ApografiRow> rows = new List<ApografiRow>();

			public FormModel(EmDatabase database)
			{
				this.database = database;
			}

			public object Create()
			{
				return new ApografiRow(database);
			}

			public string StorageCode { get { return storageCode; } set { storageCode = value; onPropertyChanged("StorageCode"); } }

			public string StorageDescr { get { return storageDescr; } set { storageDescr = value; onPropertyChanged("StorageDescr"); } }

			public List<ApografiRow> Rows { get { return rows; } }

			/// <summary>
			/// Progress is reported before each row, so with 4 rows it reports 0, 25, 50 and 75,
			/// and never 100.
			/// </summary>
			public void UpdateEntities(BackgroundWorker worker)
			{
				for (int i = 0; i < Rows.Count; i++)
				{
					worker.ReportProgress(i * 100 / Rows.Count);

					// Every row is written against the same StorageCode, so the whole count
					// applies to one storage.
					Rows[i].UpdateEntities(StorageCode);
				}
			}
		}

		/// <summary>
		/// One grid line; the Validate methods are called through the form's column handlers and
		/// keep Qty, UnitCost and TotalCost consistent with each other.
		/// </summary>
		private class ApografiRow : BindableBase
		{
			private EmDatabase database;
			private string item = null;
			private string descrip = null;
			private string lotId = null;
			private decimal autoUnitCost = decimal.Zero;
			private decimal qty = decimal.Zero;
			private decimal unitCost = decimal.Zero;
			private decimal totalCost = decimal.Zero;
			/// <summary>
			/// Stays null unless loadItem finds the dimension feature licensed and the item
			/// supporting it.
			/// </summary>
			private List<Em.Strategies.ItemDimensionsLinearData> dimensionsData = null;

			public ApografiRow(EmDatabase database)
			{
				this.database = database;
			}

			public string Item { get { return item; } set { item = value; onPropertyChanged("Item"); } }

			public string Descrip { get { return descrip; } set { descrip = value; onPropertyChanged("Descrip"); } }

			public string LotId { get { return lotId; } set { lotId = value; onPropertyChanged("LotId"); } }

			public decimal AutoUnitCost { get { return autoUnitCost; } set { autoUnitCost = value; onPropertyChanged("AutoUnitCost"); } }

			public decimal Qty { get { return qty; } set { qty = value; onPropertyChanged("Qty"); } }

			public decimal UnitCost { get { return unitCost; } set { unitCost = value; onPropertyChanged("UnitCost"); } }

			public decimal TotalCost { get { return totalCost; } set { totalCost = value; onPropertyChanged("TotalCost"); } }

			public List<Em.Strategies.ItemDimensionsLinearData> DimensionsData { get { return dimensionsData; } set { dimensionsData = value; onPropertyChanged("DimensionsData"); } }

			/// <summary>
			/// The search may resolve a barcode or partial text, so text is replaced with the
			/// resolved item code before the row is loaded; the barcode, description and price it
			/// returns are not used.
			/// </summary>
			public bool ValidateItem(ref string text, string storageCode, System.Windows.Forms.Form ownerForm)
			{
				string iitem = String.Empty;
				string barcode = String.Empty;
				string descrip = String.Empty;
				string price = String.Empty;

				ItemCodeSearchStrategy codeStrategy = new ItemCodeSearchStrategy(database);

				if (!codeStrategy.SearchWithPopup(text, ref iitem, ref barcode, ref descrip, ref price, ownerForm))
					return false;

				text = iitem;
				loadItem(iitem, storageCode, ownerForm);

				return true;
			}

			/// <summary>
			/// The typed description is left as entered; only the item behind the chosen key is
			/// loaded.
			/// </summary>
			public bool ValidateDescrip(ref string text, string storageCode, System.Windows.Forms.Form ownerForm)
			{
				PrimaryKey pk = SearchStrategy.SearchingFor(database.Items, "DESCRIP", text, String.Empty, ownerForm);

				if (pk == null)
					return false;

				loadItem((string)pk["ITEM"], storageCode, ownerForm);

				return true;

			}

			/// <summary>
			/// The lot lookup is filtered to the current item, which is why an item must be chosen
			/// first.
			/// </summary>
			public bool ValidateLotId(ref string text, System.Windows.Forms.Form ownerForm)
			{
				if (String.IsNullOrEmpty(Item))
				{
					Quest.Inform("Επιλέξτε πρώτα είδος", ownerForm);
					return false;
				}

				PrimaryKey pk = SearchStrategy.SearchingFor(database.ItemLots, "LOT_ID", text, "ITEM = " + database.Driver.FormatString(Item), ownerForm);

				if (pk == null)
					return false;

				ItemLotRec rec = (ItemLotRec)database.ItemLots.LoadRec(pk);

				if (rec != null)
				{
					LotId = rec.LotId;
				}

				return true;
			}

			/// <summary>
			/// Always rejects input; grid_BeforeEdit also keeps this column from being edited.
			/// </summary>
			public bool ValidateAutoUnitCost(ref string text, System.Windows.Forms.Form ownerForm)
			{
				return false;
			}
			/// <summary>
			/// Unparseable text is left to Cv.ToDecimal; the text is then rewritten in its
			/// formatted form so the cell shows the stored value.
			/// </summary>
			public bool ValidateQty(ref string text, System.Windows.Forms.Form ownerForm)
			{
				decimal input = Cv.ToDecimal(text);

				text = Cv.ToString(input);

				Qty = input;

				// Changing the quantity keeps the unit cost and rescales the total, e.g. Qty 4 at
				// UnitCost 12.5 gives TotalCost 50.
				TotalCost = UnitCost * Qty;

				return true;
			}
			public bool ValidateUnitCost(ref string text, System.Windows.Forms.Form ownerForm)
			{
				decimal input = Cv.ToDecimal(text);

				text = Cv.ToString(input);

				UnitCost = input;

				TotalCost = UnitCost * Qty;

				return true;
			}
			/// <summary>
			/// Editing the total recomputes the unit cost instead; with Qty 0 the unit cost becomes
			/// 0 so no division by zero occurs.
			/// </summary>
			public bool ValidateTotalCost(ref string text, System.Windows.Forms.Form ownerForm)
			{
				decimal input = Cv.ToDecimal(text);

				text = Cv.ToString(input);

				TotalCost = input;

				UnitCost = (Qty == decimal.Zero) ? decimal.Zero : (TotalCost / Qty);

				return true;
			}

			/// <summary>
			/// Fills the row from the item and its storage record; on an unknown code it only
			/// informs the user and leaves the row unchanged.
			/// </summary>
			private void loadItem(string itemCode, string storageCode, System.Windows.Forms.Form ownerForm)
			{
				ItemRec itemRec = database.Items.LoadRec(itemCode);

				if (itemRec == null)
				{
					Quest.Inform("Το είδος \"" + itemCode + "\" δεν βρέθηκε!", ownerForm);

					return;
				}

				decimal autoUnitCost = default(decimal);
				decimal qty = default(decimal);
				decimal totalCost = default(decimal);



				// A storage record takes precedence over the item's own figures, so the loaded
				// quantity is the net stock in that storage when one exists.
				ItemStorageRec isRec = database.ItemStorages.LoadRec(storageCode, itemCode);

				if (isRec == null)
				{
					autoUnitCost = itemRec.ApAutoAj;
					qty = (itemRec.ApEisQty - itemRec.ApExQty);
					totalCost = (itemRec.ApEisAj - itemRec.ApExAj);
				}
				else
				{
					autoUnitCost = isRec.ApAutoAj;
					qty = (isRec.ApEisQty - isRec.ApExQty);
					totalCost = (isRec.ApEisAj - isRec.ApExAj);
				}

				Item = itemRec.Item;
				Descrip = itemRec.Descrip;
				LotId = String.Empty;

				AutoUnitCost = autoUnitCost;
				Qty = qty;
				TotalCost = totalCost;
				// Unit cost is the average TotalCost / Qty, e.g. 50 / 4 = 12.5; when either is
				// zero the item's Cost is used instead.
				UnitCost = (TotalCost == decimal.Zero || Qty == decimal.Zero) ? itemRec.Cost : (TotalCost / Qty);

				//Αν το περιβάλλον χειρίζεται διαστάσεις και αν το είδος υποστηρίζει διαστάσεις φέρνω τις διαστάσεις του είδους
				if (database.Environment.License.Special_ItemDimensions && itemRec.SupportsDimensions)
				{
					// A fresh list replaces any earlier one, so choosing another item drops
					// dimension amounts entered for the previous item.
					DimensionsData = new List<Em.Strategies.ItemDimensionsLinearData>();

					foreach (ItemDimensionsRec dimrec in database.ItemDimensions.LoadRecordsOfItem(itemRec.Item))
					{
						Em.Strategies.ItemDimensionsLinearData dimdata = new Em.Strategies.ItemDimensionsLinearData();

						dimdata.ColorCode = dimrec.DimColor;
						dimdata.SizeCode = dimrec.DimSize;
						dimdata.ThirdCode = dimrec.Dim3D;
						// Each dimension's amount starts as its net quantity, matching how the
						// row's Qty is derived.
						dimdata.Amount = (dimrec.ApEisQty - dimrec.ApExQty);

						DimensionsData.Add(dimdata);
					}
				}

			}

			/// <summary>
			/// Overwrites rather than adds: the incoming fields are set to the counted figures and
			/// the outgoing ones are zeroed, so a later loadItem reads back exactly Qty and
			/// TotalCost.
			/// </summary>
			public void UpdateEntities(string storageCode)
			{
				// Tracks whether the record was created here, choosing Insert over Update.
				bool newFlag = false;

				// αν το περιβάλλον χειρίζεται αποθήκες και ο χρήστης εχει αποθήκη
				if (!String.IsNullOrEmpty(storageCode))
				{
					newFlag = false;

					// With an empty storage code this block is skipped, yet dimensions, lot and
					// item totals are still updated below.
					ItemStorageRec entity = database.ItemStorages.LoadRec(storageCode, Item);

					if (entity == null)
					{
						entity = (ItemStorageRec)database.ItemStorages.Create();

						entity.Item = Item;
						entity.ApxCode = storageCode;

						newFlag = true;
					}

					entity.ApEisQty = Qty;
					entity.ApEisAj = TotalCost;

					entity.ApExQty = decimal.Zero;
					entity.ApExAj = decimal.Zero;

					if (newFlag)
					{
						entity.Insert();

					}
					else
					{
						entity.Update();
					}
				}

				//Αν το περιβάλλον χειρίζεται διαστάσεις και έχουν οριστεί και έστω μία διάσταση στις διαστάσεις του είδους
				if (database.Environment.License.Special_ItemDimensions && DimensionsData != null && DimensionsData.Count > 0)
				{
					foreach (Em.Strategies.ItemDimensionsLinearData dimdata in DimensionsData)
					{
						// Reset for each dimension so one new record does not make the following
						// existing ones be inserted.
						newFlag = false;

						ItemDimensionsRec rec = database.ItemDimensions.LoadRec(Item, dimdata.ColorCode, dimdata.SizeCode, dimdata.ThirdCode);

						if (rec == null)
						{
							rec = (ItemDimensionsRec)database.ItemDimensions.Create();

							rec.Item = Item;
							rec.DimColor = dimdata.ColorCode;
							rec.DimSize = dimdata.SizeCode;
							rec.Dim3D = dimdata.ThirdCode;

							newFlag = true;
						}

						rec.ApEisQty = dimdata.Amount;
						// Dimension value uses the row's unit cost, e.g. amount 3 at 12.5 gives
						// 37.5.
						rec.ApEisAj = (dimdata.Amount * UnitCost);

						rec.ApExQty = decimal.Zero;
						rec.ApExAj = decimal.Zero;

						if (newFlag)
						{
							rec.Insert();

						}
						else
						{
							rec.Update();
						}

					}
				}

				//Αν το περιβάλλον χειρίζεται παρτίδες και έχει οριστεί η παρτίδα
				if (database.Environment.License.Special_ItemLots && !String.IsNullOrEmpty(LotId))
				{
					// Only an existing lot is updated; a missing lot record is not created.
					ItemLotRec rec = database.ItemLots.LoadRec(Item, LotId);

					if (rec != null)
					{
						rec.ApEisQty = this.Qty;
						rec.ApEisAj = this.TotalCost;

						rec.ApExQty = decimal.Zero;
						rec.ApExAj = decimal.Zero;

						rec.Update();
					}
				}

				ItemRec itemRec = database.Items.LoadRec(Item);

				if (itemRec == null)
					return;

				// Item totals are rebuilt from every storage record of the item, not only the one
				// just written, so the item reflects all storages after the count.
				ModelList storageRecs = database.ItemStorages.LoadMany("ITEM = " + database.Driver.FormatString(itemRec.Item));

				itemRec.ResetTotals();

				foreach (ItemStorageRec storageRec in storageRecs)
				{
					itemRec.AddTotalsFrom(storageRec, 1);
				}

				// The item's Cost is replaced by the counted unit cost only when both YtdEisQty
				// and YtdEisAj are zero after the rebuild.
				if (itemRec.YtdEisQty == decimal.Zero && itemRec.YtdEisAj == decimal.Zero)
				{
					itemRec.Cost = UnitCost;
				}

				itemRec.Update();
			}
		}

		private EmDatabase database;
		private FormModel formModel;
		private QuarofenGrid grid;

		public ItemApografiForm(EmDatabase database)
			: base()
		{
			this.database = database;

			// Set before postInit lays out and binds the controls.
			ValidateEscape = true;

			postInit();
		}

		private void postInit()
		{
			this.SetSize(25, 120);
			this.Text = "Απογραφή Αποθήκης";
			this.Say(1, 1, "Αποθ. Χώρος");

			// The storage code is editable only when several warehouses are licensed; otherwise it
			// is shown read-only with the environment's default.
			if (database.Environment.License.Special_ManyWarehouses)
			{
				this.Get(1, 12, 4, "StorageCode", storageCodeHandler);
			}
			else
			{
				this.Show(1, 12, 4, "StorageCode");
			}


			this.Show(1, 18, 30, "StorageDescr");

			this.PopupMenuButton(1, 109, 12, "Επιλογές");
			this.Line(2, 1, 120);

			QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();

			columns.Add(new QuarofenGridColumn("Item", "Κωδικός", 18, validateItem));
			columns.Add(new QuarofenGridColumn("Descrip", "Περιγραφή", 25, validateDescrip));

			// The lot column is added only when lots are licensed and the flag is on, which shifts
			// the indexes of every later column by one.
			if (database.Environment.License.Special_ItemLots && database.Environment.Flags.IsOn(EmFlags.ShowLotColumns))
			{
				columns.Add(new QuarofenGridColumn("LotId", "Παρτίδα", 15, validateLotId));
			}

			columns.Add(new QuarofenGridColumn("AutoUnitCost", "Κόστος μεταφ.", 13, 5, HorizontalAlignment.Right, validateAutoUnitCost));
			columns.Add(new QuarofenGridColumn("Qty", "Ποσότητα", 9, -1, HorizontalAlignment.Right, validateQty));
			columns.Add(new QuarofenGridColumn("UnitCost", "Αξία Μονάδος", 13, 5, HorizontalAlignment.Right, validateUnitCost));
			columns.Add(new QuarofenGridColumn("TotalCost", "Αξία", 13, 2, HorizontalAlignment.Right, validateTotalCost));

			formModel = new FormModel(database);
			// Default storage comes from the environment before the grid and bindings are created.
			formModel.StorageCode = database.Environment.StorageCode;
			formModel.StorageDescr = database.Environment.StorageTitle;

			grid = this.Grid(3, 1, 23, 120, "Rows", columns, formModel);

			grid.BeforeEdit += new QuarofenGridBeforeEditHandler(grid_BeforeEdit);
			grid.AfterEdit += new QuarofenGridAfterEditHandler(grid_AfterEdit);

			// Binding happens after the model and grid exist so the header fields show the
			// defaults.
			Bind(formModel);
		}

		/// <summary>
		/// Returning false blocks entry into the AutoUnitCost column, whatever key started the
		/// edit.
		/// </summary>
		private bool grid_BeforeEdit(QuarofenGrid sender, object rowModel, bool usingLetter, char specificLetter, System.Windows.Forms.Form ownerForm)
		{
			return (sender.Columns[sender.CurrentColNo].AttributeName != "AutoUnitCost");
		}

		private bool grid_AfterEdit(QuarofenGrid sender, object rowModel, QuarofenControlExitMode exitMode, System.Windows.Forms.Form ownerForm)
		{
			if (exitMode == QuarofenControlExitMode.Up)
			{
				sender.GoUp(1);

				return true;
			}
			else if (exitMode == QuarofenControlExitMode.Down)
			{
				sender.GoDown(1);

				return true;
			}

			// After a normal exit the cursor skips ahead; without the lot column, four steps right
			// from column 0 or three from column 1 land on column 4, and index 3 moves on only
			// when the row's UnitCost is not zero.
			if (exitMode == QuarofenControlExitMode.Default)
			{
				if (sender.CurrentColNo == 0)
				{
					sender.GoRight();			//αυτόματο κόστος
					sender.GoRight();			//ποσότητα
					sender.GoRight();			//αξία μονάδος
					sender.GoRight();			//αξία
				}
				else if (sender.CurrentColNo == 1)
				{
					sender.GoRight();			//αυτόματο κόστος
					sender.GoRight();			//ποσότητα
					sender.GoRight();			//αξία μονάδος
				}
				else if (sender.CurrentColNo == 3)
				{
					if (((ApografiRow)rowModel).UnitCost == decimal.Zero)
					{
						sender.GoHome();
						sender.GoDown(1);
					}
					else
					{
						sender.GoRight();
					}
				}
				else
				{
					// Any other column finishes the row and starts the next one at its first
					// column.
					sender.GoHome();
					sender.GoDown(1);
				}

				return true;
			}

			return true;
		}

		/// <summary>
		/// The lookup fills StorageDescr on the bound model with the chosen warehouse's
		/// description.
		/// </summary>
		private bool storageCodeHandler(QuarofenTextBox sender, object model, ref string text, System.Windows.Forms.Form ownerForm)
		{
			return database.Artabl.Warehouses.UserLookupValidate(ref text, model, "StorageDescr", false, ownerForm);
		}

		protected override void getPopupMenuItems(Menu.MenuItemCollection items)
		{
			items.Add("Εμφάνιση είδους\tF7", (object o, EventArgs a) => showItem());
			items.Add("Απογραφή διαστάσεων\tAlt+M", (object o, EventArgs a) => showDimensions());
			items.Add("-");
			items.Add("Καταχώρηση\tF10", (object o, EventArgs a) => PerformCommit());
		}

		/// <summary>
		/// Alt+M and F7 give the same actions as the popup menu entries.
		/// </summary>
		protected override bool onProcessCmdKey(System.Windows.Forms.Keys keyData)
		{
			if (keyData == (Keys.M | Keys.Alt))
			{
				showDimensions();

				return true;
			}
			else if (keyData == Keys.F7)
			{
				showItem();

				return true;
			}

			return base.onProcessCmdKey(keyData);
		}

		private void showItem()
		{
			// Guards against no selection or a cursor beyond the last row.
			if (grid.CurrentRowNo < 0 || grid.CurrentRowNo >= formModel.Rows.Count)
				return;

			string code = formModel.Rows[grid.CurrentRowNo].Item;

			if (code == null || code.Length == 0)
				return;

			ItemForm form = new ItemForm(database);

			form.PresentationMode(new PrimaryKey("ITEM", code));
			form.ShowDialog(this);
		}

		private void showDimensions()
		{
			if (grid.CurrentRowNo < 0 || grid.CurrentRowNo >= formModel.Rows.Count)
				return;

			ApografiRow row = formModel.Rows[grid.CurrentRowNo];

			if (row.Item == null || row.Item.Length == 0)
			{
				Quest.Inform("Πρέπει να ορίσετε είδος", this);

				return;
			}

			ItemRec rec = database.Items.LoadRec(row.Item);

			if (rec == null)
			{
				Quest.Inform("Δεν βρέθηκε το είδος " + row.Item, this);

				return;
			}

			if (rec.SupportsDimensions == false)
			{
				Quest.Inform("Το είδος δεν υποστηρίζει διαστάσεις", this);

				return;
			}

			// The row's own DimensionsData list, which may be null, is handed to the dialog.
			ItemDimensionsForm form = new ItemDimensionsForm(rec, row.DimensionsData, false);

			form.ShowDialog(this);
		}

		private bool validateItem(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
		{
			return ((ApografiRow)boundObj).ValidateItem(ref text, formModel.StorageCode, ownerForm);
		}

		private bool validateDescrip(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
		{
			return ((ApografiRow)boundObj).ValidateDescrip(ref text, formModel.StorageCode, ownerForm);
		}

		private bool validateLotId(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
		{
			return ((ApografiRow)boundObj).ValidateLotId(ref text, ownerForm);
		}

		private bool validateAutoUnitCost(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
		{
			return ((ApografiRow)boundObj).ValidateAutoUnitCost(ref text, ownerForm);
		}

		private bool validateQty(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
		{
			return ((ApografiRow)boundObj).ValidateQty(ref text, ownerForm);
		}

		private bool validateUnitCost(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
		{
			return ((ApografiRow)boundObj).ValidateUnitCost(ref text, ownerForm);
		}

		private bool validateTotalCost(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
		{
			return ((ApografiRow)boundObj).ValidateTotalCost(ref text, ownerForm);
		}

		/// <summary>
		/// Runs the commit on a progress worker and closes the form once Quest.Progress returns.
		/// </summary>
		protected override void onCommit()
		{
			Quest.Progress("Ενημέρωση Αποθήκης", bgCommit, null, this);

			this.Close();
		}

		/// <summary>
		/// All rows share one transaction, so an exception in any row rolls back every change made
		/// so far and is then rethrown.
		/// </summary>
		private void bgCommit(object sender, DoWorkEventArgs e)
		{
			database.Driver.BeginTransaction();

			try
			{
				formModel.UpdateEntities((BackgroundWorker)sender);

				database.Driver.CommitTransaction();
			}
			catch (Exception ex)
			{
				database.Driver.RollbackTransaction();

				throw ex;
			}
		}
	}
}

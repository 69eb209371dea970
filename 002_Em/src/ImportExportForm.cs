/*
 * Provides a single-line editing screen for one sale line or one purchase line, chosen by
 * isExports. lineRec is the record bound to the screen, and originalLineRec is a snapshot taken
 * when a record is loaded. The field handlers check each typed value, rewrite it through the ref
 * text parameter, and keep Qty, Price and ExtPrice consistent with each other. Insert, update and
 * delete each run inside one database transaction. Within it, stock effects are posted with
 * PostExport or PostImport: true applies a line's effect and false reverses it.
 */
using System;
using System.Windows.Forms;

using EvriRio;

using HorizontalAlignment = System.Windows.Forms.HorizontalAlignment;

namespace Em
{
	public class ImportExportForm: StatefulModelForm
	{
		private EmDatabase database;

		private bool isExports;
		
		/// <summary>
		/// Document-type subtable: sale types for exports, purchase types for imports. It is set
		/// once in the constructor.
		/// </summary>
		private SubTable invCodeSubTable;

		private SaleLinePurchLineBaseRec lineRec;

		/// <summary>
		/// Copy of the line as it was loaded. Update and delete use its values to reverse the old
		/// postings.
		/// </summary>
		private SaleLinePurchLineBaseRec originalLineRec;
		
		/// <summary>
		/// Number of decimals for the quantity. It is taken from the current item in
		/// itemRecToImportRec and used by qtyHandler to round.
		/// </summary>
		private int qtyDecimals;

		public ImportExportForm(EmDatabase database, bool isExports)
		{
			this.database = database;
			this.isExports = isExports;
			
			this.invCodeSubTable = isExports ? database.Artabl.SaleTypes : database.Artabl.PurchTypes;
			
			Caption = isExports ? "Εξαγωγές" : "Εισαγωγές";
			
			requireF10forReads = true;
			
			validateReadsCancelation = true;

			// Uses the same INVCODE > 'Ω' comparison that invCodeHandler applies to PA_CODE, so
			// reads only reach document types that the lookup also offers.
			permanentTableFilter = "INVCODE > 'Ω'";

			// The two tables have different types, so one is cast to Table to give the conditional
			// expression a single type.
			Table lineTable = isExports ? database.SaleLines : (Table)database.PurchaseLines;
			lineRec = (SaleLinePurchLineBaseRec)lineTable.Create();
			originalLineRec = (SaleLinePurchLineBaseRec)lineTable.Create();

			// The screen is drawn before clearing, so that onClearRec starts from a laid-out form
			// with defaults in place.
			onDrawScreen();
			onClearRec();
		}

		#region Getters/Setters

		public override IModel IModel
		{
			get { return lineRec; }
		}

		#endregion

		#region Validators

		/// <summary>
		/// Rejects an empty value or a lookup with no result. Otherwise it replaces the text with
		/// the chosen PaCode, fills the description field, and in Inserting state pre-fills the
		/// next document number for that type.
		/// </summary>
		private bool invCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			if (text.Length == 0)
			{
				return false;
			}

			ArtablRec invType = (ArtablRec) this.invCodeSubTable.UserLookup(text, "PA_CODE > 'Ω'", this);
			if (invType == null)
			{
				return false;
			}

			text = invType.PaCode;

			lineRec["INVCODE-DESCR"] = invType.PaDescr;
			
			if (state == ModelFormState.Inserting)
			{
				lineRec.InvNo = EmLogic.GetNextImportExportNum(database, isExports, invType);
			}

			return true;
		}
		
		/// <summary>
		/// Accepts a number only in Inserting state; in every other state it returns false. A
		/// missing document code only shows a message and returns true. Zero or non-numeric input
		/// is rejected, and so is a number already in use. For numbers above 1 that differ from the
		/// expected next one, the user must confirm: for example, expected 42 and typed 40 asks
		/// first, while 1 is never questioned.
		/// </summary>
		private bool invNoHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			if (state == ModelFormState.Inserting)
			{
				if (lineRec.InvCode.Length == 0)
				{
					Quest.Inform("Πρέπει πρώτα να συμπληρώσετε κωδικό παραστατικού.", this);
					return true;
				}
				
				int invNo = Cv.ToInteger(text);
				
				if (invNo == 0)
				{
					return false;
				}
				
				ArtablRec invType = (ArtablRec)this.invCodeSubTable.LoadRec(lineRec.InvCode);
				if (invType == null) {
					Quest.Inform("Ο τύπος παραστατικού δεν βρέθηκε.", this);
					return true;
				}

				if (EmLogic.ItemImportExportExists(database, isExports, invType, invNo))
				{
					Quest.Inform("Το παραστατικό με αυτόν τον αριθμό υπάρχει ήδη.", this);
					return false;
				}
				
				if (invNo > 1)
				{
					int expectedInvNo = EmLogic.GetNextImportExportNum(database, isExports, invType);
					if ((invNo != expectedInvNo) && !Quest.Confirm("Ο αριθμός θα έπρεπε να είναι " + expectedInvNo + "\r\n\r\nΕίστε σίγουρος;", this))
					{
						return false;
					}
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Empty text resets the item fields from a blank item record. That sets Price to the blank
		/// record's Cost and qtyDecimals to its Dekadika. A cancelled search, an item that cannot
		/// be loaded, or a blocked item is rejected.
		/// </summary>
		private bool itemHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			if (text.Length == 0)
			{
				itemRecToImportRec((ItemRec)database.Items.Create());
				return true;
			}

			PrimaryKey keyValues = SearchStrategy.SearchingFor(database.Items, "ITEM", text, this);
			if (keyValues == null)
			{
				return false;
			}

			ItemRec itemRec = (ItemRec)database.Items.LoadRec(keyValues);

			if (itemRec == null)
			{
				Quest.Inform("Το είδος δεν βρέθηκε", this);
				return false;
			}

			if (QuarofenStr.Yes(itemRec.Blocked))
			{
				Quest.Inform("Το είδος είναι μπλοκαρισμένο", this);
				return false;
			}
			
			itemRecToImportRec(itemRec);

			text = itemRec.Item;

			return true;
		}

		/// <summary>
		/// Once an item code is set, any description text is accepted without a search. A search by
		/// DESCRIP runs only when no item has been chosen yet.
		/// </summary>
		private bool itemDescriptionHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			if (text.Length == 0)
			{
				itemRecToImportRec((ItemRec)database.Items.Create());
				return true;
			}

			if (lineRec.Item.Length > 0)
			{
				return true;
			}

			PrimaryKey keyValues = SearchStrategy.SearchingFor(database.Items, "DESCRIP", text, this);
			if (keyValues == null)
			{
				return false;
			}

			ItemRec itemRec = (ItemRec)database.Items.LoadRec(keyValues);

			if (itemRec == null)
			{
				Quest.Inform("Το είδος δεν βρέθηκε", this);
				return false;
			}

			if (QuarofenStr.Yes(itemRec.Blocked))
			{
				Quest.Inform("Το είδος είναι μπλοκαρισμένο", this);
				itemRec.Clear();
				return false;
			}
			
			itemRecToImportRec(itemRec);
			
			text = itemRec.Descrip;

			return true;
		}

		/// <summary>
		/// Looks up the warehouse. On success it rewrites the text to its code and fills
		/// APXVROS-DESCR.
		/// </summary>
		private bool itemXvrosHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			if (text.Length == 0)
			{
				return false;
			}
			
			ArtablRec storageRec = (ArtablRec) database.Artabl.Warehouses.UserLookup(text, this);

			if (storageRec == null)
			{
				return false;
			}

			text = storageRec.PaCode;
			lineRec["APXVROS-DESCR"] = storageRec.PaDescr;

			return true;
		}

		/// <summary>
		/// Cv.ToDateTime returning DateTime.MinValue is treated as unparseable. A date after the
		/// licence expiry or outside database.Year is rejected. The future and past warnings appear
		/// only when the date differs from the current InvDate, and the date is still accepted
		/// after them.
		/// </summary>
		private bool dateHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			if (text.Length == 0)
			{
				return false;
			}

			DateTime d = Cv.ToDateTime(text);

			if (d == DateTime.MinValue)
			{
				return false;
			}

			if (d > database.Environment.License.Expires)
			{
				Quest.Inform("Η Άδεια Χρήσης επιτρέπει εγγραφές έως τις " + Cv.ToString(database.Environment.License.Expires), this);
				return false;
			}

			if (!database.Year.Contains(d))
			{
				Quest.Inform("Ημερομηνία εκτός χρήσης", this);
				return false;
			}

			if (d.Date != lineRec.InvDate)
			{
				if (d.Date > DateTime.Today)
				{
					Quest.Inform("Προσοχή! Μελλοντική ημερομηνία", this);
				}
				else if (d.Date < DateTime.Today)
				{
					Quest.Inform("Προσοχή! Η ημερομηνία έχει παρέλθει", this);
				}
			}

			text = Cv.ToString(d);

			return true;
		}

		/// <summary>
		/// Rounds the quantity to the item's decimals and then recomputes ExtPrice from it; for
		/// example, price 2.50 and quantity 4 give 10.00.
		/// </summary>
		private bool qtyHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			decimal d = Cv.ToDecimal(text);
			d = QuarofenMath.Round(d, qtyDecimals);
			lineRec.Qty = d;

			lineRec.ExtPrice = lineRec.Price * lineRec.Qty;
			
			text = Cv.ToString(d, qtyDecimals);
			return true;
		}

		private bool priceHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			decimal d = Cv.ToDecimal(text);
			lineRec.Price = d;

			lineRec.ExtPrice = lineRec.Price * lineRec.Qty;
			
			text = Cv.ToString(d);
			return true;
		}

		/// <summary>
		/// Works backwards from the total: ExtPrice 10 with Qty 4 gives Price 2.5. When Qty is 0,
		/// Price is set to 0 so there is no division by zero.
		/// </summary>
		private bool extPriceHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			decimal d = Cv.ToDecimal(text);
			lineRec.ExtPrice = d;

			lineRec.Price = lineRec.Qty == 0 ? 0 : lineRec.ExtPrice / lineRec.Qty;
			
			text = Cv.ToString(d);
			return true;
		}
		
		#endregion
		
		/// <summary>
		/// The line's price is taken from the item's Cost, which replaces any price already on the
		/// line.
		/// </summary>
		private void itemRecToImportRec(ItemRec itemRec)
		{
			lineRec.Item = itemRec.Item;
			lineRec.Descrip = itemRec.Descrip;
			lineRec.Price = itemRec.Cost;

			qtyDecimals = itemRec.Dekadika;
		}
		
		#region Menu items

		/// <summary>
		/// F7 opens the current item, the same action as the popup menu entry.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == Keys.F7)
			{
				showItem();
				return true;
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}
		
		/// <summary>
		/// Does nothing when no item is chosen. Otherwise it shows the item in presentation mode as
		/// a modal dialog.
		/// </summary>
		private void showItem()
		{
			if (lineRec.Item.Length == 0)
			{
				return;
			}
			
			ItemForm itemForm = new ItemForm(database);
			itemForm.PresentationMode(new PrimaryKey("ITEM", lineRec.Item));
			itemForm.ShowDialog(this);
		}

		protected override void getPopupMenuItems(Menu.MenuItemCollection items)
		{
			items.Add(new MenuItem("Εμφάνιση είδους\tF7", delegate { showItem(); }));
		}

		#endregion

		#region State handling

		/// <summary>
		/// Sets the defaults for a new line: Seira 15, LineNo 1, the environment's warehouse and
		/// today's date. It then resets the item fields through a blank item.
		/// </summary>
		protected override void onClearRec()
		{
			lineRec.Clear();
			originalLineRec.Clear();
			
			lineRec.Seira = 15;
			lineRec.LineNo = 1;
			
			lineRec["INVCODE-DESCR"] = "";
			
			lineRec.ApXvros = database.Environment.StorageCode; 
			lineRec["APXVROS-DESCR"] = database.Environment.StorageTitle;

			lineRec.InvDate = DateTime.Today;
			
			itemRecToImportRec((ItemRec)database.Items.Create());
		}

		/// <summary>
		/// Loads both the editable record and the snapshot by the same key, and throws if the line
		/// does not exist. The two description fields are not stored columns, so they are looked up
		/// again here.
		/// </summary>
		protected override void onLoadRec(PrimaryKey idValues)
		{
			if (!lineRec.LoadRec(idValues))
			{
				throw new Exception("Το παραστατικό δεν βρέθηκε!");
			}

			lineRec.LoadRec(idValues);

			originalLineRec.LoadRec(idValues);
			
			lineRec["INVCODE-DESCR"] = invCodeSubTable.GetDescription(lineRec.InvCode);
			
			lineRec["APXVROS-DESCR"] = database.Artabl.Warehouses.GetDescription(lineRec.ApXvros);
			
			// Reloading the item refreshes the item fields; the price stored on the line is kept.
			decimal storedPrice = lineRec.Price;
			ItemRec itemRec = database.Items.LoadRec(lineRec.Item);
			
			if (itemRec != null)
			{
				itemRecToImportRec(itemRec);
			}
			else
			{
				// When the line's item no longer exists, the quantity decimals fall back to those
				// of a blank item.
				qtyDecimals = ((ItemRec)database.Items.Create()).Dekadika;
			}
			lineRec.Price = storedPrice;
		}

		/// <summary>
		/// Runs inside a transaction. InvNo is increased until it is free, so if 42 is taken it
		/// becomes 43. That number is stored as the type's last number, and then the line is
		/// inserted and posted. Any failure rolls back everything and rethrows.
		/// </summary>
		protected override void onInsertRec()
		{
			database.Driver.BeginTransaction();
			try
			{
				ArtablRec invType = (ArtablRec)this.invCodeSubTable.LoadRec(lineRec.InvCode);

				if (invType == null)
				{
					throw new Exception("Ο τύπος παραστατικού δεν βρέθηκε");
				}

				while (EmLogic.ItemImportExportExists(database, isExports, invType, lineRec.InvNo))
				{
					lineRec.InvNo++;
				}
				
				EmLogic.SetLastItemImportExportNum(database, isExports, invType, lineRec.InvNo);

				lineRec.Insert();
				
				if (lineRec is SaleLineRec)
				{
					((SaleLineRec)lineRec).PostExport(true);
				}
				else if (lineRec is PurchLineRec)
				{
					((PurchLineRec)lineRec).PostImport(true);
				}

				database.Driver.CommitTransaction();
			}
			catch (Exception e)
			{
				database.Driver.RollbackTransaction();
				throw e;
			}
		}

		/// <summary>
		/// Reverses the original line's postings and deletes it, then inserts and posts the edited
		/// line, all in one transaction. The reversal must come first so that it uses the old
		/// quantities and item.
		/// </summary>
		protected override void onUpdateRec()
		{
			database.Driver.BeginTransaction();
			try
			{
				if (originalLineRec == null)
				{
					throw new Exception("Το αυθεντικό παραστατικό δεν βρέθηκε!");
				}
				
				if (originalLineRec is SaleLineRec)
				{
					((SaleLineRec)originalLineRec).PostExport(false);
				}
				else if (originalLineRec is PurchLineRec)
				{
					((PurchLineRec)originalLineRec).PostImport(false);
				}
				
				originalLineRec.Delete();

				lineRec.Insert();
				
				if (lineRec is SaleLineRec)
				{
					((SaleLineRec)lineRec).PostExport(true);
				}
				else if (lineRec is PurchLineRec)
				{
					((PurchLineRec)lineRec).PostImport(true);
				}

				database.Driver.CommitTransaction();
			}
			catch (Exception e)
			{
				database.Driver.RollbackTransaction();
				throw e;
			}
		}

		/// <summary>
		/// Reverses the loaded line's postings, then deletes it, inside a transaction that is
		/// rolled back on any exception.
		/// </summary>
		protected override void onDeleteRec()
		{
			database.Driver.BeginTransaction();
			try
			{
				if (originalLineRec == null)
				{
					throw new Exception("Το αυθεντικό παραστατικό δεν βρέθηκε!");
				}
				
				if (originalLineRec is SaleLineRec)
				{
					((SaleLineRec)originalLineRec).PostExport(false);
				}
				else if (originalLineRec is PurchLineRec)
				{
					((PurchLineRec)originalLineRec).PostImport(false);
				}
				
				originalLineRec.Delete();

				database.Driver.CommitTransaction();
			}
			catch (Exception e)
			{
				database.Driver.RollbackTransaction();
				throw e;
			}
		}
		
		#endregion

		#region Draw and display

		/// <summary>
		/// The layout is 11 rows by 90 columns. The labels sit in column 1, and the fields start at
		/// column 13 on the matching rows in onDoRecordGets and onDoRecordShows.
		/// </summary>
		protected override void onDrawScreen()
		{
			SetSize(11, 90);
			
			Say(1, 1, "Παραστατικό");

			Say(1, 50, "Α/Α");

			Line(2, 1, 90);
			
			Say(3, 1, "Είδος");
			
			Say(4, 1, "Περιγραφή");

			Line(5, 1, 90);
			
			Say(6, 1, "Ημ/νία");
			Say(7, 1, "Αιτιολογία");
			Say(8, 1, "Αποθ. Χώρος");

			Say(9, 1, "Ποσότητα");
			Say(10, 1, "Τ. μονάδος");
			Say(11, 1, "Καθαρή αξία");
		}

		protected override void onDoRecordGets(ModelFormState state)
		{
			QuarofenTextBox tb;

			// The document code and number together identify the line. They are editable only
			// while inserting, so an existing line keeps its key.
			QuarofenTextBox invCodeTb = Get(1, 13, 2, "INVCODE", this.invCodeHandler);
			Show(1, 17, 30, "INVCODE-DESCR");

			tb = Get(1, 55, 8, "INVNO", this.invNoHandler);
			
			invCodeTb.AllowEdit = (state == ModelFormState.Inserting);
			tb.AllowEdit = (state == ModelFormState.Inserting);
			
			PopupMenuButton(1, 70, 12, "Επιλογές");

			Get(3, 13, 18, "ITEM", this.itemHandler);

			Get(4, 13, 35, "DESCRIP", this.itemDescriptionHandler);

			Get(6, 13, 10, "INVDTE", this.dateHandler);
			Get(7, 13, 20, "PONUM");

			tb = Get(8, 13, 2, "APXVROS", this.itemXvrosHandler);
			// The warehouse can be edited only when the licence allows many warehouses; otherwise
			// the default from onClearRec stays.
			tb.AllowEdit = database.Environment.License.Special_ManyWarehouses;

			Show(8, 17, 30, "APXVROS-DESCR");

			Get(9, 13, 8, "QTY", -1, HorizontalAlignment.Right, this.qtyHandler);
			Get(10, 13, 12, database.CompanySettings.PriceDecimalDigits, "PRICE", this.priceHandler);
			Get(11, 13, 12, database.CompanySettings.ValueDecimalDigits, "EXTPRICE", this.extPriceHandler);
		}

		/// <summary>
		/// Read-only version of the same layout, using the company's price and value decimal
		/// settings for display.
		/// </summary>
		protected override void onDoRecordShows()
		{
			Show(1, 13, 2, "INVCODE");
			Show(1, 17, 30, "INVCODE-DESCR");
			Show(1, 55, 8, "INVNO", 0, HorizontalAlignment.Right);
			
			PopupMenuButton(1, 70, 12, "Επιλογές");

			Show(3, 13, 18, "ITEM");

			Show(4, 13, 35, "DESCRIP");

			Show(6, 13, 10, "INVDTE");
				Show(7, 13, 20, "PONUM");
			
			Show(8, 13, 2, "APXVROS");
			Show(8, 17, 30, "APXVROS-DESCR");

			Show(9, 13, 8, "QTY", -1, HorizontalAlignment.Right);
			Show(10, 13, 12, "PRICE",  database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right);
			Show(11, 13, 12, "EXTPRICE",  database.CompanySettings.ValueDecimalDigits, HorizontalAlignment.Right);
		}

		#endregion
}
}

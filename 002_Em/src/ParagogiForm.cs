/*
 * Runs a keyboard-driven Windows Forms editor for production documents. Each document has a header
 * (document type, series, number and date), a recipe that sets the produced item and its quantity,
 * and a grid of ingredient lines with quantity, price and extended value. Choosing a recipe fills
 * the header, and if the grid is empty it adds one line for each usable ingredient. Changing the
 * produced quantity scales every line, and every line edit recomputes that line and then the
 * document totals. The form holds two records: parRec is the one being edited and originalParRec
 * is the stored copy. Insert, update, delete and conversion each write inside one database driver
 * transaction, and an update is done as a delete followed by an insert.
 */
using System;
using System.Windows.Forms;
using EvriRio;
using Em;
using Em.Artabl;
using Em.Artabl.Records;
using Em.Strategies;
using System.IO;

namespace Em
{
	#region ParagogiForm

	/// <summary>
	/// Fills in the StatefulModelForm hooks for clearing, loading, inserting, updating, deleting,
	/// saving a converted record, drawing, gets and shows. Every hook reads or writes the shared
	/// parRec and originalParRec fields.
	/// </summary>
	public class ParagogiForm : StatefulModelForm
	{
		/// <summary>
		/// Supplies every table, lookup, company setting, licence flag and transaction used by the
		/// form. It is set once in the constructor.
		/// </summary>
		private EmDatabase database;

		/// <summary>
		/// Holds the record being edited and is exposed as the form's IModel. Screen fields read
		/// and write it through its string indexer, which includes helper keys such as
		/// "INVCODE-DESCR" and "SX_PAR_1" that this class fills for display.
		/// </summary>
		private ParagogiRec parRec;
		/// <summary>
		/// Holds a second record of the same table, loaded with the same key in onLoadRec. Update
		/// and delete remove this copy rather than parRec. Conversion writes the reduced quantities
		/// back into it.
		/// </summary>
		private ParagogiRec originalParRec;
		/// <summary>
		/// Refers to the lines grid, which is recreated by onDoRecordGets or onDoRecordShows. Its
		/// CurrentRowNo picks the line used by F7, F8, Shift+F8 and the line notes.
		/// </summary>
		private QuarofenGrid grid;
		/// <summary>
		/// Holds the column set built once in the constructor and reused each time the grid is
		/// recreated. The optional columns depend on the licence and flags at construction time.
		/// </summary>
		private QuarofenGridColumnCollection gridColumns;
		/// <summary>
		/// Stays null until a gets or shows hook creates the button, which is why other methods
		/// check it before setting its icon.
		/// </summary>
		private QuarofenButton commentsButton;

		/// <summary>
		/// Set in onStartConversion from the conversion strategy. updateConvertedRec deletes the
		/// source document only when this flag is true and the source is fully converted.
		/// </summary>
		private bool originalDelete;

		//--------------------------------------------------------------

		public ParagogiForm(EmDatabase database)
		{
			this.database = database;

			Caption = "Παραγωγή";
			// Turns on conversion in the base form. onGetConversions and onStartConversion supply
			// the target codes and prepare the record.
			allowConversion = true;
			requireF10forReads = true;
			validateReadsCancelation = true;

			// Builds the columns first so they are ready whenever the gets or shows hooks create
			// the grid from them.
			prepareGridColumns();

			onDrawScreen();

			// Creates both records before onClearRec runs, because onClearRec calls Clear and
			// ClearLines on each and would throw on a null field.
			parRec = (ParagogiRec)database.Paragogi.Create();
			originalParRec = (ParagogiRec)database.Paragogi.Create();

			onClearRec();
		}

		//--------------------------------------------------------------

		private void prepareGridColumns()
		{
			// Adds five columns in every case: item code, description, quantity, price and
			// extended value, each with its own validator. Price and extended value use the
			// company's price decimal digits, while quantity passes -1.
			gridColumns = new QuarofenGridColumnCollection();

			gridColumns.Add(new QuarofenGridColumn("ITEM", "Κωδικός", 18, new QuarofenTextBoxValidateHandler(itemCodeValid)));
			gridColumns.Add(new QuarofenGridColumn("DESCRIP", "Περιγραφή", 35, new QuarofenTextBoxValidateHandler(itemDescripValid)));
			gridColumns.Add(new QuarofenGridColumn("QTY", "Ποσότητα", 12, -1, HorizontalAlignment.Right, new QuarofenTextBoxValidateHandler(itemQtyValid)));
			gridColumns.Add(new QuarofenGridColumn("PRICE", "Τιμή", 12, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right, new QuarofenTextBoxValidateHandler(itemPriceValid)));
			gridColumns.Add(new QuarofenGridColumn("EXTPRICE", "Καθαρή αξία", 15, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right, new QuarofenTextBoxValidateHandler(itemExtPriceValid)));

			// Adds the warehouse column only when both the multi-warehouse licence and the display
			// flag are on. Without it, lines keep whatever ApXvros they received when they were
			// filled.
			if (database.Environment.License.Special_ManyWarehouses && database.Environment.Flags.IsOn(EmFlags.ShowWarehouseColumn))
				gridColumns.Add(new QuarofenGridColumn("APXVROS", "Χώρος", 5, new QuarofenTextBoxValidateHandler(itemXvrosValid)));

			// Adds the colour, size and third-dimension columns together or not at all. Their
			// validators pass positions 1, 2 and 3 to EmLogic.ValidateItemDimensionEntry.
			if (database.Environment.Flags.IsOn(EmFlags.ShowDimensionsColumns) && database.Environment.License.Special_ItemDimensions)
			{
				gridColumns.Add(new QuarofenGridColumn("DIM_COLOR", "Χρώμα", 4, new QuarofenTextBoxValidateHandler(itemDimColorValid)));
				gridColumns.Add(new QuarofenGridColumn("DIM_SIZE", "Μέγεθος", 4, new QuarofenTextBoxValidateHandler(itemDimSizeValid)));
				gridColumns.Add(new QuarofenGridColumn("DIM_3D", "Δ.3", 4, new QuarofenTextBoxValidateHandler(itemDim3DValid)));
			}

			if (database.Environment.Flags.IsOn(EmFlags.ShowLotColumns) && database.Environment.License.Special_ItemLots)
				gridColumns.Add(new QuarofenGridColumn("LOT_ID", "Αρ. Παρτίδας", 18, new QuarofenTextBoxValidateHandler(itemLotValid)));

			// Gives the reference column a null validator, so any text is accepted there.
			if (database.Environment.Flags.IsOn(EmFlags.ShowRefColumns))
				gridColumns.Add(new QuarofenGridColumn("REFERENCE", "Αναφορά", 30, -1, HorizontalAlignment.Left, null));
		}

		//--------------------------------------------------------------

		public override IModel IModel { get { return parRec; } }

		//--------------------------------------------------------------

		protected override void onGetConversions(ref string[] codes, ref string[] captions)
		{
			// Leaves codes and captions untouched when the document type is unknown or its code is
			// empty. Otherwise the type's ConversionInfo string drives a ConversionStrategy, which
			// fills both arrays with the target types to offer.
			if (parRec.RelatedInvCode == null || parRec.RelatedInvCode.PaCode.Length == 0)
				return;

			//tell the conversion strategy which record we have selected
			//for conversion
			//we get the conversion codes from the strategy
			string convInfoString = parRec.RelatedInvCode.ConversionInfo;
			ConversionStrategy conversionStrategy = new ConversionStrategy(database, convInfoString, Pin.ParagogiTypes);
			conversionStrategy.GetConversions(ref codes, ref captions);
		}

		//--------------------------------------------------------------

		protected override void onStartConversion(string code, string caption)
		{
			// Copies the current type, series, number and date into the PO fields first, so the
			// new document records where it came from before InvCode is overwritten below.
			parRec.PoCode = parRec.InvCode;
			parRec.PoSeira = parRec.InvSeira;
			parRec.PoNum = parRec.InvNo;
			parRec.PoDate = parRec.InvDate;

			// check whether original should be deleted
			// if it is to be converted completely

			//we have a strategy to check whether the original invoice should
			//be deleted
			ConversionStrategy cs = new ConversionStrategy(database, parRec.RelatedInvCode.ConversionInfo, Pin.ParagogiTypes);
			// Gets the delete decision for the chosen target code and keeps it in originalDelete
			// until updateConvertedRec runs at save time.
			originalDelete = cs.GetDeleteOriginal(code);


			// null untransferred quantities
			// so they won't get converted again

			foreach (IModel lineRec in parRec.RelatedModelList("Lines"))
			{
				// Reduces each line to the part not yet transferred, QTY minus QTY1 with a floor
				// of zero, and resets QTY1. For example, QTY 10 and QTY1 4 give a new QTY of 6,
				// while QTY 3 and QTY1 5 give 0 instead of -2.
				decimal qty = Cv.ToDecimal(lineRec["QTY"]);
				decimal qty1 = Cv.ToDecimal(lineRec["QTY1"]);
				decimal untransferred = qty - qty1;
				lineRec["QTY"] = Math.Max(untransferred, decimal.Zero);
				lineRec["QTY1"] = decimal.Zero;
			}

			// Turns the record into a new document of the target type from this point. InvNo 0 and
			// PrnFlag 0 leave it unnumbered and unprinted, and onSaveConvertedRec assigns the
			// number.
			parRec.InvCode = code;
			parRec["INVCODE-DESCR"] = caption;
			parRec.InvSeira = parRec.InvSeira;
			parRec.InvNo = 0;
			parRec.PrnFlag = 0;
		}

		//--------------------------------------------------------------

		private void recipeToParagogi(PrimaryKey recipeIdValues)
		{
			// Clears the produced item and removes all lines when the key is null. This is how
			// emptying the recipe field or the produced item field resets the document.
			ModelList linesList = parRec.RelatedModelList("Lines");

			if (recipeIdValues == null)
			{
				parRec.ParItem = string.Empty;
				parRec.ParDescrip = string.Empty;
				linesList.Clear();

				return;
			}

			// Loads the recipe by key. A missing recipe, a missing produced item or a blocked
			// produced item each leave parRec unchanged; the last two also tell the user.
			RecipeRec recipeRec = (RecipeRec)database.Recipes.LoadRec(recipeIdValues);

			if (recipeRec == null) return;
			if (recipeRec.RelatedItem == null)
			{
				Quest.Inform("Το είδος \"" + recipeRec.Item + "\" δεν βρέθηκε", this);
				return;
			}
			if (QuarofenStr.Yes(recipeRec.RelatedItem.Blocked))
			{
				Quest.Inform("Το παραγόμενο είδος είναι μπλοκαρισμένο", this);
				return;
			}

			// Copies the header fields from the recipe and its item, including ParQty, which
			// parItemQtyHandler later uses as the base for scaling.
			parRec.CookNo = recipeRec.CookNo;
			parRec.CookDescrip = recipeRec.Descrip;
			parRec.ParItem = recipeRec.RelatedItem.Item;
			parRec.ParDescrip = recipeRec.RelatedItem.Descrip;
			parRec.ParQty = recipeRec.Qty;

			// Generates ingredient lines only into an empty list, so picking another recipe on a
			// document that already has lines keeps those lines.
			if (linesList.Count == 0)
			{
				recipeRec.LoadLines();

				foreach (RecipeLineRec recipeLineRec in recipeRec.RelatedModelList("Lines"))
				{
					// Reports each missing or blocked ingredient and skips it, so the generated
					// list can be shorter than the recipe.
					if (recipeLineRec.RelatedItem == null)
					{
						Quest.Inform("Το συστατικό \"" + recipeLineRec.Item + "\" δεν βρέθηκε", this);
						continue;
					}
					if (QuarofenStr.Yes(recipeLineRec.RelatedItem.Blocked))
					{
						Quest.Inform("Το συστατικό \"" + recipeLineRec.Item + "\" είναι μπλοκαρισμένο", this);
						continue;
					}

					ParagogiLineRec parLineRec = (ParagogiLineRec)database.ParagogiLines.Create();

					parLineRec.Item = recipeLineRec.Item;
					parLineRec.Descrip = recipeLineRec.Descr;
					parLineRec.Qty = recipeLineRec.Qty;

					// Sets the price to the ingredient's current cost and the extended value to
					// cost times recipe quantity; for example, cost 2.50 and quantity 4 give
					// 10.00. Totals are not recomputed in this method.
					parLineRec.Price = recipeLineRec.RelatedItem.Cost;
					parLineRec.ExtPrice = recipeLineRec.RelatedItem.Cost * recipeLineRec.Qty;

					// Gives generated lines the environment's storage code, whereas lines entered
					// by hand take parRec.ApXvros in itemRecToTxnLineRec.
					parLineRec.ApXvros = database.Environment.StorageCode;

					linesList.Add(parLineRec);
				}
			}
		}

		//--------------------------------------------------------------

		private void itemRecToTxnLineRec(ItemRec itemRec, string dimColorCode, string dimSizeCode, string dim3dCode, ParagogiLineRec lineRec)
		{
			// Counts each scan as one unit when a barcode scanner is in use, and otherwise
			// proposes the item's InitialQty. For example, with the scanner on and a cost of 3,
			// the line gets Qty 1 and ExtPrice 3.
			decimal qty = database.Environment.Flags.IsOn(EmFlags.UsingBarCodeScanner) ? decimal.One : itemRec.InitialQty;
			decimal price = itemRec.Cost;

			lineRec.Item = itemRec.Item;
			lineRec.Descrip = itemRec.Descrip;
			lineRec.Qty = qty;
			lineRec.Price = price;
			lineRec.ExtPrice = qty * price;
			// Gives lines entered by hand the header's warehouse code.
			lineRec.ApXvros = parRec.ApXvros;
			lineRec.Shelf = itemRec.Shelf;
			lineRec.Weight = itemRec.Weight;
			lineRec.Volume = itemRec.Volume;
			lineRec.DimColor = dimColorCode;
			lineRec.DimSize = dimSizeCode;
			lineRec.Dim3D = dim3dCode;

			// Shows the item's notes on selection only when the ShowComments flag is on and the
			// notes are not blank.
			if (database.Environment.Flags.IsOn(EmFlags.ShowComments) && (itemRec.Notes.Trim().Length > 0))
				Quest.Inform(itemRec.Notes, this, "Σχόλιο είδους");
		}

		//--------------------------------------------------------------

		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
		{
			// Handles the same shortcuts the popup menu lists, and every matched key returns true
			// so the base form does not act on it as well. Ctrl+P is handled only while editing or
			// showing, the same rule as mnuPrint.Enabled. Other keys, and Ctrl+P in other states,
			// go to the base.
			bool printingSupported = state == ModelFormState.Editing || state == ModelFormState.Showing;

			if (keyData == Keys.F5)
			{ showExtraData(); return true; }
			if (keyData == Keys.F7)
			{ showIngredientItem(); return true; }
			if (keyData == (Keys.Shift | Keys.F7))
			{ showProductItem(); return true; }
			if (keyData == (Keys.Control | Keys.F7))
			{ showRecipe(); return true; }
			if (keyData == Keys.F8)
			{ newLot(); return true; }
			if (keyData == (Keys.Shift | Keys.F8))
			{ serialNumbers(); return true; }
			if (printingSupported && keyData == (Keys.Control | Keys.P))
			{ print(); return true; }
			if (keyData == (Keys.Alt | Keys.S))
			{ showSxolia(); return true; }
			if (keyData == (Keys.Control | Keys.Alt | Keys.S))
			{ showLineSxolia(); return true; }

			return base.ProcessCmdKey(ref msg, keyData);
		}

		//--------------------------------------------------------------

		private bool invCodeHandler(
			QuarofenTextBox sender,
			object boundObj,
			ref string text,
			Form ownerForm)
		{
			// Returns false for an empty code without performing any lookup.
			if (text.Length == 0) return false;

			string caption = "";

			// Resolves the typed text against the production document types, passing an empty
			// caption. On success the canonical code replaces the typed text, and the description
			// and suggested series are copied into parRec.
			ParagogiTypeArtablRec paraRecord = (ParagogiTypeArtablRec)database.Artabl.ParagogiTypes.UserLookup(text, caption, this);
			if (paraRecord == null) return false;

			text = paraRecord.PaCode;
			parRec["INVCODE-DESCR"] = paraRecord.PaDescr;
			// Keeps the series at 1 or more, so a suggested series of 0 or less becomes 1.
			parRec.InvSeira = Math.Max(paraRecord.SuggestedSeries, 1);

			return true;
		}

		//--------------------------------------------------------------

		private bool seiraHandler(
			QuarofenTextBox sender,
			object boundObj,
			ref string text,
			Form ownerForm)
		{
			// Defaults a blank series to "1". Accepted values run from 1 to 15 inclusive, so 0 or
			// 16 are refused.
			if (text.Length == 0) { text = "1"; return true; }

			int seira = Cv.ToInteger(text);
			if (seira < 1 || seira > 15) return false;

			// Gives only new or converted documents a fresh number for the chosen series; an
			// existing document keeps its number.
			if (state == ModelFormState.Inserting || state == ModelFormState.ConvertEditing)
				parRec.InvNo = EmLogic.GetNextInvoiceNum(database, Pin.ParagogiTypes, parRec.RelatedInvCode, seira);

			return true;
		}

		//--------------------------------------------------------------

		private bool invNoHandler(
			QuarofenTextBox sender,
			object boundObj,
			ref string text,
			Form ownerForm)
		{
			// Checks numbers only while inserting; in every other state the handler returns false.
			if (state == ModelFormState.Inserting)
			{
				// Requires the document type to be set first, as a two-character code with a
				// matching type record. If it is not, the user is told and the handler returns
				// true.
				if (parRec.InvCode.Length != 2 || parRec.RelatedInvCode == null)
				{
					Quest.Inform("Πρέπει πρώτα να συμπληρώσετε κωδικό παραστατικού.", this);
					return true;
				}

				int invNum = Cv.ToInteger(text);

				if (invNum == 0)
					return false; // keep blank for auto numbering

				// Builds the document key from type, series and number, and refuses a key that
				// already exists.
				PrimaryKey idValues = new PrimaryKey();
				idValues["INVCODE"] = parRec.InvCode;
				idValues["SEIRA"] = parRec.InvSeira;
				idValues["INVNO"] = invNum;

				if (parRec.Table.RecExists(idValues))
				{
					Quest.Inform("Το παραστατικό με αυτόν τον αριθμό υπάρχει ήδη.", this);
					return false;
				}

				// Asks for confirmation when a number above 1 differs from the one EmLogic would
				// hand out next. For example, with 42 next available, typing 45 asks the user and
				// typing 42 passes silently.
				if (invNum > 1)
				{
					int nextAvailable = EmLogic.GetNextInvoiceNum(database, Pin.ParagogiTypes, parRec.RelatedInvCode, parRec.InvSeira);
					if (invNum != nextAvailable)
	                    if (!Quest.Confirm("Ο αριθμός θα έπρεπε να είναι " + nextAvailable.ToString() + "\r\n\r\nΕίστε σίγουρος;", this))
	                        return false;
				}
				
				return true;
			}

			return false;
		}

		//--------------------------------------------------------------

		private bool cookNoHandler(
			QuarofenTextBox sender,
			object boundObj,
			ref string text,
			Form ownerForm)
		{
			// Clears the produced item and all lines when the recipe code is empty. Otherwise it
			// searches recipes by COOKNO, and text becomes parRec.CookNo, which keeps its earlier
			// value if recipeToParagogi could not apply the recipe.
			if (text.Length == 0)
			{
				recipeToParagogi(null);
				return true;
			}

			PrimaryKey values = SearchStrategy.SearchingFor(database.Recipes, "COOKNO", text, string.Empty, this);
			if (values == null) return false;

			recipeToParagogi(values);
			text = parRec.CookNo;

			return true;
		}

		//--------------------------------------------------------------

		private bool cookDescripHandler(
			QuarofenTextBox sender,
			object boundObj,
			ref string text,
			Form ownerForm)
		{
			// Accepts the description as typed when a recipe code is already set. Only without one
			// is the text used to search recipes by DESCRIP.
			if (parRec.CookNo.Length > 0) return true;

			PrimaryKey values = SearchStrategy.SearchingFor(database.Recipes, "DESCRIP", text, string.Empty, this);
			if (values == null) return false;

			recipeToParagogi(values);
			text = parRec.ParDescrip;

			return true;
		}

		//--------------------------------------------------------------

		private bool parItemHandler(
			QuarofenTextBox sender,
			object boundObj,
			ref string text,
			Form ownerForm)
		{
			// Searches the recipe table by ITEM, so only items that have a recipe can be chosen as
			// the produced item.
			if (text.Length == 0)
			{
				recipeToParagogi(null);
				return true;
			}

			PrimaryKey values = SearchStrategy.SearchingFor(database.Recipes, "ITEM", text, string.Empty, this);
			if (values == null) return false;

			recipeToParagogi(values);
			text = parRec.ParItem;

			return true;
		}

		//--------------------------------------------------------------

		private bool parItemLotHandler(
			QuarofenTextBox sender,
			object boundObj,
			ref string text,
			Form ownerForm)
		{
			// Allows a blank lot. The lot search is limited to lots of the produced item by a
			// filter of the form ITEM = <value>, with the value formatted by the driver's
			// FormatString.
			if (text.Length == 0)
				return true;

			string prefix = "ITEM = " + database.Driver.FormatString(parRec.ParItem);
			PrimaryKey idValues = SearchStrategy.SearchingFor(database.ItemLots, "LOT_ID", text, prefix, this);
			if (idValues == null) return false;

			ItemLotRec itemLotRec = (ItemLotRec)database.ItemLots.LoadRec(idValues);

			text = itemLotRec.LotId;

			return true;
		}

		//--------------------------------------------------------------

		private bool parItemQtyHandler(
			QuarofenTextBox sender,
			object boundObj,
			ref string text,
			Form ownerForm)
		{
			// Scales every ingredient quantity by new divided by old when the produced quantity
			// changes, then recomputes the lines and totals. For example, old 10 and new 25 give a
			// multiplier of 2.5, so a line of 4 becomes 10. When the old quantity is 0 no ratio
			// exists and the lines are left as they are.
			decimal oldQty = parRec.ParQty;
			decimal newQty = Cv.ToDecimal(text);
			text = Cv.ToString(newQty);

			if (oldQty != 0)
			{
				decimal multiplier = (newQty / oldQty);
				updateLinesQtys(multiplier);
				recalculateAllLines();
				recalculateTotals();
			}

			return true;
		}

		//--------------------------------------------------------------

		private bool invDateHandler(
			QuarofenTextBox sender,
			object boundObj,
			ref string text,
			Form ownerForm)
		{
			// Rejects a date when it converts to DateTime.MinValue, falls after the licence
			// expiry, or lies outside database.Year.
			DateTime dte = Cv.ToDateTime(text);
			if (dte == DateTime.MinValue) return false;

			if (dte > database.Environment.License.Expires)
			{
				Quest.Inform("Η Άδεια Χρήσης επιτρέπει εγγραφές έως τις " + Cv.ToString(database.Environment.License.Expires), this);
				return false;
			}
			if (!database.Year.Contains(dte))
			{
				Quest.Inform("Ημερομηνία εκτός χρήσης", this);
				return false;
			}
			// Warns about past or future dates only when the date actually changes, and the
			// warning does not reject the date.
			if (dte.Date != parRec.InvDate.Date)
			{
				if (dte.Date > DateTime.Today) Quest.Inform("Προσοχή! Μελλοντική ημερομηνία", this);
				else if (dte.Date < DateTime.Today) Quest.Inform("Προσοχή! Η ημερομηνία έχει παρέλθει", this);
			}

			text = Cv.ToString(dte);

			return true;
		}

		//--------------------------------------------------------------

		private bool itemCodeValid(
			QuarofenTextBox sender,
			object boundObj,
			ref string text,
			Form ownerForm)
		{
			// Requires a produced item before any line validator proceeds, so lines cannot be
			// filled before a recipe or produced item is chosen.
			ParagogiLineRec lineRec = (ParagogiLineRec)boundObj;
			if (!isProdItemSelected()) return false;

			if (text.Length == 0) return false;

			string item = string.Empty;
			string dimColor = string.Empty;
			string dimSize = string.Empty;
			string dim3d = string.Empty;

			// Lets the popup search return the item together with colour, size and third-dimension
			// codes, which are stored on the line.
			ItemCodeSearchStrategy itemSearch = new ItemCodeSearchStrategy(database);
			if (!itemSearch.SearchWithPopup(text, ref item, ref dimColor, ref dimSize, ref dim3d, this))
				return false;

			ItemRec itemRec = database.Items.LoadRec(item);
			if (itemRec == null)
			{ Quest.Inform("Το είδος '" + item + "' δεν βρέθηκε", this); return false; }
			if (QuarofenStr.Yes(itemRec.Blocked))
			{ Quest.Inform("Το είδος είναι μπλοκαρισμένο", this); return false; }

			// Overwrites the line's quantity and price by filling it from the item, and sets text
			// to the canonical item code before the line and totals are recomputed.
			itemRecToTxnLineRec(itemRec, dimColor, dimSize, dim3d, lineRec);
			text = itemRec.Item;

			recalculateLine(lineRec);
			recalculateTotals();

			return true;
		}

		//--------------------------------------------------------------

		private bool itemDescripValid(
			QuarofenTextBox sender,
			object boundObj,
			ref string text,
			Form ownerForm)
		{
			ParagogiLineRec lineRec = (ParagogiLineRec)boundObj;
			if (!isProdItemSelected()) return false;

			// Treats a description that starts or ends with "?" as a search by DESCRIP. The found
			// item fills the whole line with empty dimension codes, and the extended value comes
			// from itemRecToTxnLineRec.
			if (text.Length > 0)
				if (text.StartsWith("?") || text.EndsWith("?"))
				{
					PrimaryKey values = SearchStrategy.SearchingFor(database.Items, "DESCRIP", text, this);
					if (values == null) return false;

					ItemRec itemRec = (ItemRec)database.Items.LoadRec(values);
					if (itemRec == null) return false;

					if (QuarofenStr.Yes(itemRec.Blocked))
					{ Quest.Inform("Το είδος είναι μπλοκαρισμένο", this); return false; }

					itemRecToTxnLineRec(itemRec, string.Empty, string.Empty, string.Empty, lineRec);
					text = itemRec.Descrip;

					return true;
				}

			//allow empty descriptions and descriptions that dont start with ?
			recalculateLine(lineRec);
			recalculateTotals();

			return true;
		}

		//--------------------------------------------------------------

		private bool itemQtyValid(
			QuarofenTextBox sender,
			object boundObj,
			ref string text,
			Form ownerForm)
		{
			ParagogiLineRec lineRec = (ParagogiLineRec)boundObj;
			if (!isProdItemSelected()) return false;

			// Parses the typed value, stores it on the line and writes it back in normalised form,
			// then recomputes the line's extended value and the totals.
			decimal qty = Cv.ToDecimal(text);
			lineRec.Qty = qty;
			text = Cv.ToString(qty);

			recalculateLine(lineRec);
			recalculateTotals();

			return true;
		}

		//--------------------------------------------------------------

		private bool itemPriceValid(
			QuarofenTextBox sender,
			object boundObj,
			ref string text,
			Form ownerForm)
		{
			ParagogiLineRec lineRec = (ParagogiLineRec)boundObj;
			if (!isProdItemSelected()) return false;

			// Handles the price the same way as the quantity: it is parsed, stored, normalised,
			// and then the line and totals follow.
			decimal price = Cv.ToDecimal(text);
			lineRec.Price = price;
			text = Cv.ToString(price);

			recalculateLine(lineRec);
			recalculateTotals();

			return true;
		}

		//--------------------------------------------------------------

		private bool itemExtPriceValid(
			QuarofenTextBox sender,
			object boundObj,
			ref string text,
			Form ownerForm)
		{
			ParagogiLineRec lineRec = (ParagogiLineRec)boundObj;
			if (!isProdItemSelected()) return false;

			// Derives the unit price from the line quantity when an extended value is typed, so a
			// zero quantity is refused first to avoid dividing by zero. For example, 30 with
			// quantity 4 gives a price of 7.5, and recalculateLine then rebuilds 7.5 × 4 = 30,
			// rounded to 4 decimals.
			decimal qty = lineRec.Qty;
			if (qty == decimal.Zero)
			{
				Quest.Inform("Δώστε πρώτα την ποσότητα του είδους", this);
				return false;
			}

			decimal price = Cv.ToDecimal(text) / qty;

			lineRec.Price = price;

			recalculateLine(lineRec);
			recalculateTotals();

			return true;
		}

		//--------------------------------------------------------------

		private bool itemXvrosValid(
			QuarofenTextBox sender,
			object boundObj,
			ref string text,
			Form ownerForm)
		{
			if (!isProdItemSelected()) return false;

			// Hands the check to the warehouse lookup, which receives the bound line object
			// directly and no description attribute.
			return database.Artabl.Warehouses.UserLookupValidate(ref text, boundObj, string.Empty, false, this);
		}

		//--------------------------------------------------------------

		private bool itemLotValid(
			QuarofenTextBox sender,
			object boundObj,
			ref string text,
			Form ownerForm)
		{
			ParagogiLineRec lineRec = (ParagogiLineRec)boundObj;
			if (!isProdItemSelected()) return false;

			// Allows a blank lot. Otherwise the lot search is limited to lots of this line's item,
			// using the same filter form as the produced item's lot field.
			if (text.Length == 0) return true;

			string prefix = "ITEM = " + database.Driver.FormatString(lineRec.Item);
			PrimaryKey idValues = SearchStrategy.SearchingFor(database.ItemLots, "LOT_ID", text, prefix, this);
			if (idValues == null) return false;

			ItemLotRec itemLotRec = (ItemLotRec)database.ItemLots.LoadRec(idValues);

			text = itemLotRec.LotId;

			return true;
		}

		//--------------------------------------------------------------

		private bool itemDimColorValid(
			QuarofenTextBox sender,
			object boundObj,
			ref string text,
			Form ownerForm)
		{
			ParagogiLineRec lineRec = (ParagogiLineRec)boundObj;
			if (!isProdItemSelected()) return false;

			// Checks the colour code with position 1 against the line's own item; the size and
			// third-dimension validators below pass 2 and 3.
			return EmLogic.ValidateItemDimensionEntry(database, lineRec.Item, 1, ref text, ownerForm);
		}

		//--------------------------------------------------------------

		private bool itemDimSizeValid(
			QuarofenTextBox sender,
			object boundObj,
			ref string text,
			Form ownerForm)
		{
			ParagogiLineRec lineRec = (ParagogiLineRec)boundObj;
			if (!isProdItemSelected()) return false;

			return EmLogic.ValidateItemDimensionEntry(database, lineRec.Item, 2, ref text, ownerForm);
		}

		//--------------------------------------------------------------

		private bool itemDim3DValid(
			QuarofenTextBox sender,
			object boundObj,
			ref string text,
			Form ownerForm)
		{
			ParagogiLineRec lineRec = (ParagogiLineRec)boundObj;
			if (!isProdItemSelected()) return false;

			return EmLogic.ValidateItemDimensionEntry(database, lineRec.Item, 3, ref text, ownerForm);
		}

		//--------------------------------------------------------------

		private bool grid_BeforeEdit(QuarofenGrid sender, object rowModel, bool usingLetter, char specificLetter, Form ownerForm)
		{
			// Lets every row be entered, with no per-row restriction.
			return true;
		}

		//--------------------------------------------------------------

		private bool grid_AfterEdit(QuarofenGrid sender, object rowModel, QuarofenControlExitMode exitMode, Form ownerForm)
		{
			// Refreshes totals after every cell edit, however the cell was left. Up and Down move
			// one row, and only a Default exit uses the column-aware navigation in advanceCell.
			recalculateTotals();

			// handle cursor advance
			if (exitMode == QuarofenControlExitMode.Up) sender.GoUp(1);
			else if (exitMode == QuarofenControlExitMode.Down) sender.GoDown(1);
			else if (exitMode == QuarofenControlExitMode.Default) advanceCell(sender, (IModel)rowModel);

			return true;
		}

		//--------------------------------------------------------------

		private bool grid_AfterDelete(QuarofenGrid sender, Form ownerForm)
		{
			// Rebuilds the totals from the remaining lines after a row is removed.
			recalculateTotals();
			return true;
		}

		//--------------------------------------------------------------

		private void showExtraData()
		{
			// Builds a modal popup bound to parRec for the produced item's dimensions and
			// reference, route, shipping means, a date, the related document, four lines of
			// related-document text, a four-line comment and custom fields.
			QuarofenForm popup = new QuarofenForm();
			popup.SetSize(25, 100);
			popup.Text = "Επιπλέον στοιχεία";

			#region dimensions lineRec
			popup.Say(1, 1, 30, "Σύνθετο είδος", true);
			popup.Say(2, 1, "Χρώμα");
			popup.Say(3, 1, "Μέγεθος");
			popup.Say(4, 1, "Διάσταση 3");
			popup.Say(5, 1, "Αναφορά");

			QuarofenTextBox cl = popup.Get(2, 15, 4, "PAR_DIM_COLOR", extraDataPopup_DimColorHandler);
			QuarofenTextBox sz = popup.Get(3, 15, 4, "PAR_DIM_SIZE", extraDataPopup_DimSizeHandler);
			QuarofenTextBox d3 = popup.Get(4, 15, 4, "PAR_DIM_3D", extraDataPopup_Dim3DHandler);

			popup.Get(5, 15, 30, "REFERENCE", -1, HorizontalAlignment.Left, null);

			// Leaves the three dimension fields read-only without the item-dimensions licence.
			cl.AllowEdit = database.Environment.License.Special_ItemDimensions;
			sz.AllowEdit = database.Environment.License.Special_ItemDimensions;
			d3.AllowEdit = database.Environment.License.Special_ItemDimensions;

			popup.Show(2, 21, 28, "PAR_DIM_COLOR_DESCR", -1, HorizontalAlignment.Left);
			popup.Show(3, 21, 28, "PAR_DIM_SIZE_DESCR", -1, HorizontalAlignment.Left);
			popup.Show(4, 21, 28, "PAR_DIM_3D_DESCR", -1, HorizontalAlignment.Left);

			// Fills the description fields beside the codes before binding, so the popup opens
			// with current descriptions.
			parRec["PAR_DIM_COLOR_DESCR"] = database.Artabl.ItemColors.GetDescription(parRec.ParDimColor);
			parRec["PAR_DIM_SIZE_DESCR"] = database.Artabl.ItemSizes.GetDescription(parRec.ParDimSize);
			parRec["PAR_DIM_3D_DESCR"] = database.Artabl.Item3dDim.GetDescription(parRec.ParDim3d);

			popup.Line(6, 1, 100);
			#endregion

			#region drom & ship via
			popup.Say(7, 1, "Δρομολόγιο");
			popup.Say(8, 1, "Μετφ. μέσον");
			popup.Say(9, 1, "Ημ/νία εκτέλ.");

			popup.Get(7, 15, 4, "DROM", extraDataPopup_DromHandler);
			popup.Get(8, 15, 4, "SHIPVIA", extraDataPopup_ShipViaHandler);
			popup.Get(9, 15, 10, "ORDATE", -1, HorizontalAlignment.Left, null);

			popup.Show(7, 21, 25, "DROM-DESCR", -1, HorizontalAlignment.Left);
			popup.Show(8, 21, 25, "SHIPVIA-DESCR", -1, HorizontalAlignment.Left);

			parRec["DROM-DESCR"] = database.Artabl.Dromologia.GetDescription(parRec.Dromologio);
			parRec["SHIPVIA-DESCR"] = database.Artabl.ShippingMeans.GetDescription(parRec.ShipVia);
			#endregion

			#region sxetika paraastika
			popup.Say(7, 48, "Σχετικό παραστατικό");
			popup.Say(7, 73, "Σρ");
			popup.Say(7, 77, "Αριθμός");
			popup.Say(7, 87, "Ημ/νία");

			popup.Get(8, 48, 4, "PO_CODE", extraDataPopup_PoCodeHandler);
			popup.Show(8, 54, 17, "PO_CODE-DESCR", -1, HorizontalAlignment.Left);
			popup.Get(8, 73, 2, "PO_SEIRA", -1, HorizontalAlignment.Left, null);
			popup.Get(8, 77, 8, "PO_NUM", -1, HorizontalAlignment.Left, null);
			popup.Get(8, 87, 10, "PO_DATE", -1, HorizontalAlignment.Left, null);

			parRec["PO_CODE-DESCR"] = database.Artabl.ParagogiTypes.GetDescription(parRec.PoCode);
			parRec["SX_PAR_1"] = QuarofenStr.SubStr(parRec.SxetikaParastatika, 0, 40);
			parRec["SX_PAR_2"] = QuarofenStr.SubStr(parRec.SxetikaParastatika, 40, 40);
			parRec["SX_PAR_3"] = QuarofenStr.SubStr(parRec.SxetikaParastatika, 80, 40);
			parRec["SX_PAR_4"] = QuarofenStr.SubStr(parRec.SxetikaParastatika, 120, 40);

			popup.Say(9, 48, "Σχετικά παραστατικά");
			popup.Get(10, 48, 40, "SX_PAR_1", -1, HorizontalAlignment.Left, null);
			popup.Get(11, 48, 40, "SX_PAR_2", -1, HorizontalAlignment.Left, null);
			popup.Get(12, 48, 40, "SX_PAR_3", -1, HorizontalAlignment.Left, null);
			popup.Get(13, 48, 40, "SX_PAR_4", -1, HorizontalAlignment.Left, null);
			#endregion

			#region comment
			popup.Line(14, 1, 100);
			popup.Say(15, 1, "Σχόλιο");
			popup.Say(16, 1, "Γραμμή 1");
			popup.Say(17, 1, "Γραμμή 2");
			popup.Say(18, 1, "Γραμμή 3");
			popup.Say(19, 1, "Γραμμή 4");

			popup.Get(15, 15, 10, "COMMENT-CODE", extraDataPopup_CommentCodeHandler);
			popup.Get(16, 15, 68, "COMMENT1", -1, HorizontalAlignment.Left, null);
			popup.Get(17, 15, 68, "COMMENT2", -1, HorizontalAlignment.Left, null);
			popup.Get(18, 15, 68, "COMMENT3", -1, HorizontalAlignment.Left, null);
			popup.Get(19, 15, 68, "COMMENT4", -1, HorizontalAlignment.Left, null);
			#endregion

			// custom fields
			popup.Line(20, 1, 100);
			CustomFieldsStrategy.AddCustomFieldsToForm(
				database, CustomFieldDomain.Paragogi, popup,
				state == ModelFormState.Showing /* disableAll */,
				21 /* startingLineNo */, 1 /*startingColNo */, 15 /* captionWidth */, 60 /* valueWidth */,
				75 /* maxWidth */, 4 /*spaceBetweenColumns*/, 2 /* columns */, 2 /* spaceBetweenRows*/);

			popup.Bind(parRec);
			// Returns on Cancel without rebuilding SxetikaParastatika from the four slices.
			if (popup.ShowDialog(this) == DialogResult.Cancel)
				return;


			//sxetika paraastika
			string sxetikaParastatika =
				Cv.ToString(parRec["SX_PAR_1"]).PadRight(40) +
				Cv.ToString(parRec["SX_PAR_2"]).PadRight(40) +
				Cv.ToString(parRec["SX_PAR_3"]).PadRight(40) +
				Cv.ToString(parRec["SX_PAR_4"]).PadRight(40);

			// Pads each slice to 40 before joining, so each keeps its position for the next SubStr
			// split, and trims only trailing spaces. A blank slice between filled ones stays as 40
			// spaces.
			parRec.SxetikaParastatika = sxetikaParastatika.TrimEnd();
		}

		//--------------------------------------------------------------

		private bool extraDataPopup_DimColorHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			// Checks dimension codes in the popup against the produced item, not against an
			// ingredient line.
			return EmLogic.ValidateItemDimensionEntry(database, parRec.ParItem, 1, ref text, ownerForm);
		}

		//--------------------------------------------------------------

		private bool extraDataPopup_DimSizeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			return EmLogic.ValidateItemDimensionEntry(database, parRec.ParItem, 2, ref text, ownerForm);
		}

		//--------------------------------------------------------------

		private bool extraDataPopup_Dim3DHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			return EmLogic.ValidateItemDimensionEntry(database, parRec.ParItem, 3, ref text, ownerForm);
		}

		//--------------------------------------------------------------

		private bool extraDataPopup_DromHandler(
			QuarofenTextBox sender,
			object boundObj,
			ref string text,
			Form ownerForm)
		{
			// Makes the popup, found through the sender, the owner of the lookup dialog. The route
			// description is written into DROM-DESCR on parRec.
			Form form = sender.FindForm();
			return database.Artabl.Dromologia.UserLookupValidate(ref text, parRec, "DROM-DESCR", true, form);
		}

		//--------------------------------------------------------------

		private bool extraDataPopup_ShipViaHandler(
			QuarofenTextBox sender,
			object boundObj,
			ref string text,
			Form ownerForm)
		{
			Form form = sender.FindForm();
			return database.Artabl.ShippingMeans.UserLookupValidate(ref text, parRec, "SHIPVIA-DESCR", true, form);
		}

		//--------------------------------------------------------------

		private bool extraDataPopup_SalesManHandler(
			QuarofenTextBox sender,
			object boundObj,
			ref string text,
			Form ownerForm)
		{
			Form form = sender.FindForm();
			return database.Artabl.Salesmen.UserLookupValidate(ref text, parRec, "SALESMN-DESCR", true, form);
		}

		//--------------------------------------------------------------

		private bool extraDataPopup_PoCodeHandler(
			QuarofenTextBox sender,
			object boundObj,
			ref string text,
			Form ownerForm)
		{
			// Validates the related document's type against the production document types and
			// writes its description into PO_CODE-DESCR.
			Form form = sender.FindForm();
			return database.Artabl.ParagogiTypes.UserLookupValidate(
				ref text, parRec, "PO_CODE-DESCR", true, form);

		}

		//--------------------------------------------------------------

		private bool extraDataPopup_CommentCodeHandler(
			QuarofenTextBox sender,
			object boundObj,
			ref string text,
			Form ownerForm)
		{
			// Treats the comment code as a shortcut: the chosen stored comment's notes are copied
			// into the four comment lines, and the code is then cleared so it is not kept.
			Form form = sender.FindForm();
			if (text.Length == 0) return true;

			PrimaryKey commentIdValues = SearchStrategy.SearchingFor(database.Comments, "NCODE", text, form);
			if (commentIdValues == null) return false;

			CommentRec commentRec = (CommentRec)database.Comments.LoadRec(commentIdValues);

			parRec["COMMENT1"] = QuarofenStr.GetNote(commentRec.Notes, 0);
			parRec["COMMENT2"] = QuarofenStr.GetNote(commentRec.Notes, 1);
			parRec["COMMENT3"] = QuarofenStr.GetNote(commentRec.Notes, 2);
			parRec["COMMENT4"] = QuarofenStr.GetNote(commentRec.Notes, 3);

			text = string.Empty;

			return true;
		}

		//--------------------------------------------------------------

		private void showIngredientItem()
		{
			// Does nothing for an out-of-range row number or a line without an item code.
			// Otherwise the ingredient's item form opens in presentation mode.
			int recNo = grid.CurrentRowNo;
			if (recNo < 0 || recNo >= parRec.Lines.Count) return;

			ParagogiLineRec lineRec = (ParagogiLineRec)parRec.Lines[recNo];

			if (lineRec.Item == null || lineRec.Item.Length == 0) return;

			ItemForm itemForm = new ItemForm(database);
			itemForm.PresentationMode(new PrimaryKey("ITEM", lineRec.Item));
			itemForm.ShowDialog(this);
		}

		//--------------------------------------------------------------

		private void showProductItem()
		{
			// Does nothing when no produced item is set; otherwise opens its item form.
			if (parRec.ParItem == null || parRec.ParItem.Length == 0) return;

			ItemForm itemForm = new ItemForm(database);
			itemForm.PresentationMode(new PrimaryKey("ITEM", parRec.ParItem));
			itemForm.ShowDialog(this);
		}

		//--------------------------------------------------------------

		private void showRecipe()
		{
			// Does nothing without a recipe code; otherwise opens the recipe form in presentation
			// mode for that recipe.
			if (parRec.CookNo == null || parRec.CookNo.Length == 0) return;

			RecipesForm recipeForm = new RecipesForm(database);
			recipeForm.PresentationMode(new PrimaryKey("COOKNO", parRec.CookNo));
			recipeForm.ShowDialog(this);
		}

		//--------------------------------------------------------------

		private void newLot()
		{
			// Uses option 0 for the produced item and option 1 for the current ingredient line,
			// and does nothing when the result is -1.
			int selected = Quest.SelectOne(
				new string[] { "Για το Σύνθετο Είδος", "Για Συστατικό είδος" }, "Επιλογή", 0, this);
			if (selected == -1) return;

			if (selected == 0)
			{
				if (parRec.ParItem.Length == 0)
				{
					Quest.Inform("Πρέπει πρώτα να επιλέξετε είδος", this);
					return;
				}
				// Prefills a fresh lot record dated today and passes it by ref to PopupNewLot. The
				// resulting LotId is copied only when the popup returns true.
				ItemLotRec itemLotRec = (ItemLotRec)database.ItemLots.Create();
				itemLotRec.Creation = DateTime.Today;
				if (!database.ItemLots.PopupNewLot(this, parRec.ParItem, parRec.ParDescrip, ref itemLotRec))
					return;

				parRec.ParLotId = itemLotRec.LotId;
			}
			else
			{
				ModelList linesList = parRec.RelatedModelList("Lines");

				// Does nothing when the grid's current row is outside the line list.
				if (grid.CurrentRowNo < 0 || grid.CurrentRowNo >= linesList.Count) return;
				ParagogiLineRec lineRec = (ParagogiLineRec)linesList[grid.CurrentRowNo];

				if (lineRec.Item.Length == 0)
				{
					Quest.Inform("Πρέπει πρώτα να επιλέξετε είδος", this);
					return;
				}
				ItemLotRec itemLotRec = (ItemLotRec)database.ItemLots.Create();
				itemLotRec.Creation = DateTime.Today;
				if (!database.ItemLots.PopupNewLot(this, lineRec.Item, lineRec.Descrip, ref itemLotRec))
					return;

				lineRec.LotId = itemLotRec.LotId;
			}
		}

		//--------------------------------------------------------------

		private void serialNumbers()
		{
			// Uses the same target choice as newLot. The serial editor is read-only when the form
			// is only showing, and the list is stored back only on OK.
			int selected = Quest.SelectOne(
				new string[] { "Για το Σύνθετο Είδος", "Για Συστατικό είδος" }, "Επιλογή", 0, this);
			if (selected == -1) return;

			if (selected == 0)
			{
				if (parRec.ParItem.Length == 0)
				{
					Quest.Inform("Πρέπει πρώτα να επιλέξετε είδος", this);
					return;
				}

				ItemLineSerialNumbersForm itemLineSerialNumbersForm =
					new ItemLineSerialNumbersForm(database, parRec.ParItem, state == ModelFormState.Showing);
				itemLineSerialNumbersForm.SerialNumbersList = parRec.ParSerialNumsList;

				if (itemLineSerialNumbersForm.ShowDialog(this) != DialogResult.OK)
					return;

				parRec.ParSerialNumsList = itemLineSerialNumbersForm.SerialNumbersList;
			}
			else if (selected == 1)
			{
				ModelList linesList = parRec.RelatedModelList("Lines");

				if (grid.CurrentRowNo < 0 || grid.CurrentRowNo >= linesList.Count) return;
				ParagogiLineRec lineRec = (ParagogiLineRec)linesList[grid.CurrentRowNo];

				if (lineRec.Item.Length == 0)
				{
					Quest.Inform("Πρέπει πρώτα να επιλέξετε είδος", this);
					return;
				}

				ItemLineSerialNumbersForm itemLineSerialNumbersForm =
					new ItemLineSerialNumbersForm(database, lineRec.Item, state == ModelFormState.Showing);
				itemLineSerialNumbersForm.SerialNumbersList = lineRec.SerialNumsList;

				if (itemLineSerialNumbersForm.ShowDialog(this) != DialogResult.OK)
					return;

				lineRec.SerialNumsList = itemLineSerialNumbersForm.SerialNumbersList;
			}
		}

		//--------------------------------------------------------------

		private void recalculateLine(ParagogiLineRec lineRec)
		{
			// Computes the extended value as price × quantity, rounded to 4 decimals and stored as
			// text; for example, price 2.125 and quantity 4 give 8.5. A stock check follows each
			// recalculation.
			decimal price = Cv.ToDecimal(lineRec["PRICE"]);
			decimal qty = Cv.ToDecimal(lineRec["QTY"]);
			decimal extPrice = price * qty;
			extPrice = QuarofenMath.Round(extPrice, 4);

			lineRec["EXTPRICE"] = Cv.ToString(extPrice);

			checkStock(lineRec);
		}

		//--------------------------------------------------------------

		private void recalculateAllLines()
		{
			// Runs recalculateLine over every line, so with stock checking on it can raise one
			// warning for each short line.
			foreach (ParagogiLineRec lineRec in parRec.RelatedModelList("Lines"))
			{
				recalculateLine(lineRec);
			}
		}

		//--------------------------------------------------------------

		private void updateLinesQtys(decimal multiplier)
		{
			// Multiplies quantities in place. Extended values stay as they were until
			// recalculateAllLines runs, which is why parItemQtyHandler calls it next.
			foreach (IModel lineRec in parRec.RelatedModelList("Lines"))
			{
				decimal qty = Cv.ToDecimal(lineRec["QTY"]);
				lineRec["QTY"] = qty * multiplier;
			}
		}

		//--------------------------------------------------------------

		private void recalculateTotals()
		{
			// Rebuilds each line's weight and volume as its item's unit weight and volume times
			// the line quantity when the item record is available. Otherwise the line's stored
			// values are summed as they are.
			decimal subtotal = 0;
			decimal totalWeight = 0;
			decimal totalVolume = 0;

			foreach (ParagogiLineRec lineRec in parRec.RelatedModelList("Lines"))
			{
				decimal extPrice = Cv.ToDecimal(lineRec["EXTPRICE"]);

				subtotal += extPrice;

				if (lineRec.RelatedItem != null)
				{
					lineRec.Weight = lineRec.RelatedItem.Weight * lineRec.Qty;
					lineRec.Volume = lineRec.RelatedItem.Volume * lineRec.Qty;
				}

				totalWeight += lineRec.Weight;
				totalVolume += lineRec.Volume;
			}

			// Feeds the same subtotal into SUB-TOTAL, the produced item's extended value and the
			// invoice amount, so the product is valued at the sum of its ingredients. For example,
			// lines of 10 and 7.5 give 17.5 in all three.
			parRec["SUB-TOTAL"] = subtotal;
			parRec.ParExtPrice = subtotal;
			parRec.InvoiceAmount = subtotal;
			parRec.TotalWeight = totalWeight;
			parRec.TotalVolume = totalVolume;
		}

		//--------------------------------------------------------------

		private bool isProdItemSelected()
		{
			// Guards every line validator and tells the user itself, so callers only need to
			// return false.
			if (parRec.ParItem == null || parRec.ParItem.Length == 0)
			{
				Quest.Inform("Πρέπει να επιλέξετε συνταγή", this);
				return false;
			}

			return true;
		}

		//--------------------------------------------------------------

		private void checkStock(IModel lineRec)
		{
			// Runs only when at least one of the two stock flags is on. Available stock is the
			// item's balance, plus VOrderQty minus COrderQty when ordered stock counts. For
			// example, balance 5, VOrderQty 3 and COrderQty 6 give 2, so a line of 3 warns. The
			// warning never blocks the entry, and quantities of zero or less are not checked.
			if (!database.Environment.Flags.IsOn(EmFlags.CheckStock) &&
				!database.Environment.Flags.IsOn(EmFlags.CheckOrderedStock)) return;

			string item = Cv.ToString(lineRec["ITEM"]);
			if (item.Length == 0) return;

			ItemRec itemRec = database.Items.LoadRec(item);
			decimal qty = Cv.ToDecimal(lineRec["QTY"]);
			decimal available = itemRec.YpoloipoQty;

			if (database.Environment.Flags.IsOn(EmFlags.CheckOrderedStock))
				available += itemRec.VOrderQty - itemRec.COrderQty;

			if (qty > decimal.Zero && qty > available)
				Quest.Inform("Δεν υπάρχει αρκετή ποσότητα στην αποθήκη\r\n\r\n" +
					itemRec.Item + " " + itemRec.Descrip, this);
		}

		//--------------------------------------------------------------

		private void advanceCell(QuarofenGrid sender, IModel lineRec)
		{
			// Chooses where the cursor goes after a cell is left normally. With a barcode scanner
			// it goes to the first column below the last row, the Serial flag moves right or to a
			// new line, and otherwise the next cell depends on the column just left.
			string col = sender.Columns[sender.CurrentColNo].AttributeName;

			if (database.Environment.Flags.IsOn(EmFlags.UsingBarCodeScanner))
			{
				sender.GoHome();
				sender.GoBottom();
				sender.GoDown(1);
			}
			else if (database.Environment.Flags.IsOn(EmFlags.Serial))
			{
				sender.GoRightOrNewLine();
			}
			else if (col == "ITEM")
			{
				// Moves two steps right from the item code, skipping the description and landing
				// on the quantity.
				sender.GoRight();
				sender.GoRight();
			}
			else if (col == "DESCRIP")
			{
				sender.GoRight();
			}
			else if (col == "QTY")
			{
				// Starts the next row after the quantity when the line already has a price, unless
				// navigation to the discount column is on. Otherwise the price cell comes next.
				if (Cv.ToDecimal(lineRec["PRICE"]) != decimal.Zero && !database.Environment.Flags.IsOn(EmFlags.NavigateToDiscount))
				{
					sender.GoHome();
					sender.GoDown(1);
				}
				else
				{
					sender.GoRight();
				}
			}
			else if (col == "PRICE")
			{
				// Moves right from the price when discount navigation is on, and otherwise starts
				// the next row.
				if (database.Environment.Flags.IsOn(EmFlags.NavigateToDiscount))
				{
					sender.GoRight();
				}
				else
				{
					sender.GoHome();
					sender.GoDown(1);
				}
			}
			else if (col == "DISC" && database.Environment.Flags.IsOn(EmFlags.NavigateToDiscount))
			{
				sender.GoHome();
				sender.GoDown(1);
			}
			else
			{
				sender.GoRightOrNewLine();
			}
		}

		//--------------------------------------------------------------

		private void commentsButtonHandler(QuarofenButton sender, Form ownerForm)
		{
			showSxolia();
		}
		
		//--------------------------------------------------------------

		private void showSxolia()
		{
			// Allows notes to be edited only in the inserting, editing and converting states; in
			// any other state MemoEdit opens read-only.
			string caption = "Σχόλια - " + parRec.GetCaption();
			string sxolia = parRec.Notes;
			bool readOnly = state != ModelFormState.Inserting && state != ModelFormState.Editing && state != ModelFormState.ConvertEditing;

			// Keeps the notes unchanged when MemoEdit returns false. Otherwise it stores them and
			// switches the button icon to show whether notes exist.
			if (!Quest.MemoEdit(caption, ref sxolia, this, readOnly))
				return;

			parRec.Notes = sxolia;

			if (commentsButton != null)
				commentsButton.SetIcon(parRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
		}

		//--------------------------------------------------------------

		private void showLineSxolia()
		{
			// Uses the same row-range guard and state rule as the document notes, applied to the
			// current line's own Notes.
			if (grid.CurrentRowNo < 0 || grid.CurrentRowNo >= parRec.RelatedModelList("Lines").Count) return;
			ParagogiLineRec lineRec = (ParagogiLineRec)parRec.RelatedModelList("Lines")[grid.CurrentRowNo];

			string caption = "Σχόλια Γραμμής - " + lineRec.GetCaption();
			string sxolia = lineRec.Notes;
			bool readOnly = state != ModelFormState.Inserting && state != ModelFormState.Editing && state != ModelFormState.ConvertEditing;

			if (!Quest.MemoEdit(caption, ref sxolia, this, readOnly))
				return;

			lineRec.Notes = sxolia;
		}

		//--------------------------------------------------------------

		private void printLineLabels(ItemLinesToLabelsStrategy.LabelsType type)
		{
			// Passes the whole line list and the label type chosen in the menu to the strategy.
			ModelList linesList = parRec.RelatedModelList("Lines");
			ItemLinesToLabelsStrategy strategy = 
				ItemLinesToLabelsStrategy.CreateStrategy(type, database.Environment, linesList);
			strategy.Run(this);
		}

		//--------------------------------------------------------------

		protected override void getPopupMenuItems(System.Windows.Forms.Menu.MenuItemCollection items)
		{
			// Puts the same shortcuts that ProcessCmdKey handles after a tab in each menu text.
			MenuItem mnuExtraData = new MenuItem("Επιπλέον στοιχεία\tF5", delegate { showExtraData(); });
			MenuItem mnuNewLot = new MenuItem("Νέα παρτίδα\tF8", delegate { newLot(); });
			MenuItem mnuSerialNumbers = new MenuItem("Serial Numbers\tShift+F8", delegate { serialNumbers(); });
			MenuItem mnuIngredientItem = new MenuItem("Εμφάνιση συστατικού\tF7", delegate { showIngredientItem(); });
			MenuItem mnuProductItem = new MenuItem("Εμφάνιση παραγόμενου\tShift+F7", delegate { showProductItem(); });
			MenuItem mnuRecipe = new MenuItem("Εμφάνιση συνταγής\tCtrl+F7", delegate { showRecipe(); });
			MenuItem mnuSxolia = new MenuItem("Σχόλια\tAlt+S", delegate { showSxolia(); });
			MenuItem mnuLineSxolia = new MenuItem("Σχόλια γραμμής\tCtrl+Alt+S", delegate { showLineSxolia(); });
			MenuItem mnuPrint = new MenuItem("Εκτύπωση\tCtrl+P", delegate { print(); });
			MenuItem mnuLabels = new MenuItem("Εκτύπωση ετικεττών");

			mnuLabels.MenuItems.Add(new MenuItem("Ειδών", delegate { printLineLabels(ItemLinesToLabelsStrategy.LabelsType.Items); }));
			mnuLabels.MenuItems.Add(new MenuItem("Παρτίδων", delegate { printLineLabels(ItemLinesToLabelsStrategy.LabelsType.Lots); }));
			mnuLabels.MenuItems.Add(new MenuItem("Διαστάσεων", delegate { printLineLabels(ItemLinesToLabelsStrategy.LabelsType.Dimensions); }));

			bool editingPermitted =
				state == ModelFormState.Inserting ||
				state == ModelFormState.Editing ||
				state == ModelFormState.ConvertEditing;

			// Enables a new lot only with the lots licence and in an editable state, and printing
			// follows the same state rule as Ctrl+P. The other items stay enabled and check their
			// own preconditions.
			mnuNewLot.Enabled = database.Environment.License.Special_ItemLots && editingPermitted;
			mnuPrint.Enabled = state == ModelFormState.Editing || state == ModelFormState.Showing;

			items.Add(mnuExtraData);
			items.Add(mnuNewLot);
			items.Add(mnuSerialNumbers);
			items.Add(mnuSxolia);
			items.Add(mnuLineSxolia);
			items.Add("-");
			items.Add(mnuIngredientItem);
			items.Add(mnuProductItem);
			items.Add(mnuRecipe);
			items.Add("-");
			items.Add(mnuPrint);
			items.Add(mnuLabels);
		}

		//--------------------------------------------------------------

		private void print()
		{
			// Changes the prompt when the document is already printed (PrnFlag above 0). A print
			// exception is shown and stops here, so only a successful Print(false) reaches
			// MarkAsPrinted.
			if (!Quest.Confirm(parRec.PrnFlag > 0 ?
				"Το παραστατικό έχει εκτυπωθεί ήδη\r\nΝα εκτυπωθεί πάλι;" :
				"Να εκτυπωθεί το παραστατικό;", this)) return;

			try
			{
				parRec.Print(false);
			}
			catch (Exception ex)
			{
				Quest.Inform(ex.Message, this, "Εκτύπωση");
				return;
			}

			parRec.MarkAsPrinted();
		}

		//--------------------------------------------------------------

		protected override void onClearRec()
		{
			// Empties both records, then gives parRec the defaults for a new document: series 1,
			// today's date, the current time as HH:mm, the environment's warehouse and the
			// company's default shipping means.
			parRec.Clear();
			parRec.ClearLines();

			originalParRec.Clear();
			originalParRec.ClearLines();

			parRec.InvSeira = 1;
			parRec["INVDTE"] = DateTime.Today;
			parRec["INVTIME"] = DateTime.Now.ToString("HH:mm");
			parRec["INVCODE-DESCR"] = string.Empty;
			parRec.ApXvros = database.Environment.StorageCode;

			ArtablRec warehouseRec = (ArtablRec)database.Artabl.Warehouses.LoadRec(database.Environment.StorageCode);
			if (warehouseRec != null)
			{
				// Joins three warehouse parameters with spaces, and Replace collapses one level of
				// double spaces left by an empty middle part. For example, "A", "" and "C" give "A
				// C" and then "A C".
				parRec.DaApo = warehouseRec.PaPar01 + " " + warehouseRec.PaPar02 + " " + warehouseRec.PaPar03;
				parRec.DaApo = parRec.DaApo.Replace("  ", " ");
			}

			parRec.DaSkopos = "ΠΑΡΑΓΩΓΗ";

			parRec["SUB-TOTAL"] = 0;

			parRec["COMMENT-CODE"] = string.Empty;
			parRec["COMMENT1"] = string.Empty;
			parRec["COMMENT2"] = string.Empty;
			parRec["COMMENT3"] = string.Empty;
			parRec["COMMENT4"] = string.Empty;

			parRec.ShipVia = database.CompanySettings.ParagogiDefaultShipVia;
			parRec["SHIPVIA-DESCR"] = database.Artabl.ShippingMeans.GetDescription(parRec.ShipVia);
			
			if (commentsButton != null)
				commentsButton.SetIcon(ButtonIcon.Pencil);
		}

		//--------------------------------------------------------------

		protected override void onLoadRec(PrimaryKey idValues)
		{
			// Aborts the load with an exception when the document is missing. originalParRec is
			// loaded with the same key so that a later update or delete acts on the stored
			// version.
			if (!parRec.LoadRec(idValues))
				throw new Exception("Το παραστατικό δεν βρέθηκε!");
			parRec.LoadLines();

			originalParRec.LoadRec(idValues); //returns false if not found
			originalParRec.LoadLines();

			parRec["INVCODE-DESCR"] = database.Artabl.ParagogiTypes.GetDescription(parRec.InvCode);

			// Splits the stored comment into four note lines with QuarofenStr.GetNote and leaves
			// the comment code blank.
			string comment = parRec.LoadComment();
			parRec["COMMENT-CODE"] = string.Empty;
			parRec["COMMENT1"] = QuarofenStr.GetNote(comment, 0);
			parRec["COMMENT2"] = QuarofenStr.GetNote(comment, 1);
			parRec["COMMENT3"] = QuarofenStr.GetNote(comment, 2);
			parRec["COMMENT4"] = QuarofenStr.GetNote(comment, 3);

			// sxetika paraastika
			parRec["SX_PAR_1"] = QuarofenStr.SubStr(parRec.SxetikaParastatika, 0, 40);
			parRec["SX_PAR_2"] = QuarofenStr.SubStr(parRec.SxetikaParastatika, 40, 40);
			parRec["SX_PAR_3"] = QuarofenStr.SubStr(parRec.SxetikaParastatika, 80, 40);
			parRec["SX_PAR_4"] = QuarofenStr.SubStr(parRec.SxetikaParastatika, 120, 40);

			// Rebuilds extended values and totals after loading, which also runs the stock check
			// on each line.
			recalculateAllLines();
			recalculateTotals();

			if (commentsButton != null)
				commentsButton.SetIcon(parRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
		}

		//--------------------------------------------------------------

		protected override void onInsertRec()
		{
			// Runs everything from recalculation to posting in one transaction. On any exception
			// it rolls back and rethrows to the base form.
			database.Driver.BeginTransaction();
			try
			{
				recalculateAllLines();
				recalculateTotals();

				// Skips numbers already taken for the type and series by counting up, then records
				// the final number as the last used. For example, InvNo 41 with 41 and 42 taken is
				// saved as 43.
				while (EmLogic.InvoiceExists(database, Pin.ParagogiTypes, parRec.RelatedInvCode, parRec.InvSeira, parRec.InvNo))
					parRec.InvNo++;

				EmLogic.SetLastInvoiceNum(database, Pin.ParagogiTypes, parRec.RelatedInvCode, parRec.InvSeira, parRec.InvNo);

				parRec.Insert();
				parRec.InsertLines();

				//comment
				string comment =
					Cv.ToString(parRec["COMMENT1"]).PadRight(68) +
					Cv.ToString(parRec["COMMENT2"]).PadRight(68) +
					Cv.ToString(parRec["COMMENT3"]).PadRight(68) +
					Cv.ToString(parRec["COMMENT4"]).PadRight(68);

				// Pads the four comment lines to 68 characters each and stores them only when not
				// all are blank, so an empty comment adds no comment record.
				if (comment.Trim().Length > 0)
					parRec.SaveComment(comment);

				// Posts only after the header, lines and comment are written, and before the
				// commit.
				parRec.Post(true);
				database.Driver.CommitTransaction();

			}
			catch (Exception ex)
			{
				database.Driver.RollbackTransaction();
				throw ex;
			}

			// Prints directly only after the commit, so a print failure cannot undo the saved
			// document, and the user is told the record was stored.
			try
			{
				// direct printing of the invoices
				if (database.Environment.Flags.IsOn(EmFlags.DirectPrint) && parRec.Print(true))
					parRec.MarkAsPrinted();
			}
			catch (Exception ex)
			{
				Quest.Inform("Η εγγραφή καταχωρήθηκε, αλλά παρουσιάστηκε σφάλμα" +
					" κατά την εκτύπωση:\r\n" + ex.Message, this);
			}
		}

		//--------------------------------------------------------------

		protected override void onSaveConvertedRec()
		{
			database.Driver.BeginTransaction();
			try
			{
				recalculateAllLines();
				recalculateTotals();

				// Gives a converted document, which arrives with InvNo 0 from onStartConversion,
				// the next number here, then runs the same loop that skips taken numbers as on
				// insert.
				if (parRec.InvNo == 0)
					parRec.InvNo = EmLogic.GetNextInvoiceNum(database, Pin.ParagogiTypes, parRec.RelatedInvCode, parRec.InvSeira);

				while (EmLogic.InvoiceExists(database, Pin.ParagogiTypes, parRec.RelatedInvCode, parRec.InvSeira, parRec.InvNo))
					parRec.InvNo++;

				EmLogic.SetLastInvoiceNum(database, Pin.ParagogiTypes, parRec.RelatedInvCode, parRec.InvSeira, parRec.InvNo);

				parRec.Insert();
				parRec.InsertLines();

				//comment
				string comment =
					Cv.ToString(parRec["COMMENT1"]).PadRight(68) +
					Cv.ToString(parRec["COMMENT2"]).PadRight(68) +
					Cv.ToString(parRec["COMMENT3"]).PadRight(68) +
					Cv.ToString(parRec["COMMENT4"]).PadRight(68);

				if (comment.Trim().Length > 0)
					parRec.SaveComment(comment);

				parRec.Post(true);

				// Writes the transferred quantities back to the source inside the same
				// transaction, so a failure there also rolls back the new document.
				updateConvertedRec();

				database.Driver.CommitTransaction();

			}
			catch (Exception ex)
			{
				database.Driver.RollbackTransaction();
				throw ex;
			}

			try
			{
				// direct printing of the invoices
				if (database.Environment.Flags.IsOn(EmFlags.DirectPrint) && parRec.Print(true))
					parRec.MarkAsPrinted();
			}
			catch (Exception ex)
			{
				Quest.Inform("Η εγγραφή καταχωρήθηκε, αλλά παρουσιάστηκε σφάλμα" +
					" κατά την εκτύπωση:\r\n" + ex.Message, this);
			}
		}

		//--------------------------------------------------------------

		private void updateConvertedRec()
		{
			// Each new line's quantity is subtracted from the matching item on the source
			// document, so the source keeps only what is still left to convert.
			foreach (ParagogiLineRec recLine in parRec.RelatedModelList("Lines"))
			{
				originalParRec.ConvertQty(recLine.Item, recLine.Qty);
			}

			// Sets Signature 2 and Ekkremei 1 on full conversion, and 1 and 0 on partial. The
			// source also records the new document as its PO reference.
			bool fullyConverted = originalParRec.IsFullyConverted();

			originalParRec.PoCode = parRec.InvCode;
			originalParRec.PoSeira = parRec.InvSeira;
			originalParRec.PoNum = parRec.InvNo;
			originalParRec.PoDate = parRec.InvDate;

			originalParRec.Signature = (fullyConverted) ? 2 : 1;
			originalParRec.Ekkremei = (fullyConverted) ? 1 : 0;

			string[] flds = { "PO_CODE", "PO_SEIRA", "PO_NUM", "PO_DATE", "SIGNATURE", "EKREMEI" };

			// Updates only the listed header fields, then replaces the source's lines wholesale so
			// the reduced quantities are stored.
			originalParRec.Update(flds);

			originalParRec.DeleteLines();
			originalParRec.InsertLines();

			// Removes the source only when the chosen conversion asked for it and nothing is left
			// to convert.
			if (originalDelete && fullyConverted)
			  {
				  originalParRec.Post(false);
				  originalParRec.Delete();
				  originalParRec.DeleteLines();
				  originalParRec.DeleteComment();
			  }
		}

		//--------------------------------------------------------------

		private void verifyModificationAllowed()
		{
			// Documents that were never printed can always be changed. For printed ones, the
			// type's setting decides: never, always, or only for administrators or users with the
			// Em_Txns_Production_Update_Printed right.
			if (originalParRec.PrnFlag == 0) return;

			ParagogiTypeArtablRec typeRec =
				(ParagogiTypeArtablRec)database.Artabl.ParagogiTypes.LoadRec(originalParRec.InvCode);
			// Refuses changes to a printed document whose type record can no longer be loaded.
			if (typeRec == null)
				throw new Exception("Δεν βρέθηκε ο κωδικός παραστατικού " + originalParRec.InvCode);

			if (typeRec.ModificationAllowed_Never)
				throw new Exception("Απαγορεύεται η μεταβολή του εκτυπωμένου παραστατικού");
			if (typeRec.ModificationAllowed_Always)
				return;

			bool with_privilege =
				database.Environment.User.Administrator ||
				UserRightsMapper.HasRight(database.Environment.User.Rights, UserRight.Em_Txns_Production_Update_Printed);

			if (!with_privilege)
				throw new Exception("Δεν έχετε δικαίωμα μεταβολής του εκτυπωμένου παραστατικού");
		}

		//--------------------------------------------------------------

		protected override void onUpdateRec()
		{
			// Performs an update as a delete of the stored version followed by an insert of the
			// edited one, in one transaction. The permission check runs first, so a refused change
			// writes nothing. Type and number cannot be edited outside inserting, so the
			// re-inserted document keeps its key.
			database.Driver.BeginTransaction();
			try
			{
				if (originalParRec == null)
					throw new Exception("Το αυθεντικό παραστατικό δεν βρέθηκε!");

				verifyModificationAllowed();

				//delete original record
				originalParRec.Post(false);
				originalParRec.Delete();
				originalParRec.DeleteLines();
				originalParRec.DeleteComment();

				//save record
				recalculateAllLines();
				recalculateTotals();

				parRec.Insert();
				parRec.InsertLines();
				
				//comment
				string comment =
					Cv.ToString(parRec["COMMENT1"]).PadRight(68) +
					Cv.ToString(parRec["COMMENT2"]).PadRight(68) +
					Cv.ToString(parRec["COMMENT3"]).PadRight(68) +
					Cv.ToString(parRec["COMMENT4"]).PadRight(68);

				if (comment.Trim().Length > 0)
					parRec.SaveComment(comment);

				parRec.Post(true);

				database.Driver.CommitTransaction();
			}
			catch (Exception ex)
			{
				database.Driver.RollbackTransaction();
				throw ex;
			}
		}

		//--------------------------------------------------------------

		protected override void onDeleteRec()
		{
			// Deletes the stored copy with its lines and comment, under the same printed-document
			// rule as updates, in one transaction.
			database.Driver.BeginTransaction();
			try
			{
				if (originalParRec == null)
					throw new Exception("Το αυθεντικό παραστατικό δεν βρέθηκε!");

				verifyModificationAllowed();
				
				//delete original record
				originalParRec.Post(false);
				originalParRec.Delete();
				originalParRec.DeleteLines();
				originalParRec.DeleteComment();

				database.Driver.CommitTransaction();
			}
			catch (Exception ex)
			{
				database.Driver.RollbackTransaction();
				throw ex;
			}
		}

		//--------------------------------------------------------------

		protected override void onDrawScreen()
		{
			// Draws only the static labels and separator lines, 23 rows by 100 columns. The gets
			// and shows hooks place fields at the matching coordinates.
			SetSize(23, 100);

			Say(1, 1, "Παραστ.");
			Say(1, 48, "Σειρά");
			Say(1, 58, "Α/Α");
			Line(2, 1, 100);

			Say(3, 1, "Συνταγή");
			Say(4, 1, "Περιγραφή");
			Say(5, 1, "Παραγόμενο");
			Say(6, 1, "Περιγραφή");
			Say(7, 1, "Παρτίδα");
			Say(8, 1, "Ποσότητα");

			Say(3, 54, "Ημ/νία");
			Say(4, 54, "Τόπος αποστολής");
			Say(5, 54, "Τόπος προορισμού");
			Say(6, 54, "Σκοπός διακ/σης");
			Line(9, 1, 100);

			Line(22, 1, 100);
			Say(23, 72, "Σύνολο");
		}

		//--------------------------------------------------------------

		protected override void onDoRecordGets(ModelFormState state)
		{
			// Makes the type and number editable only while inserting; the series is also editable
			// while converting, which is when seiraHandler renumbers.
			QuarofenTextBox invCode = Get(1, 11, 4, "INVCODE", invCodeHandler);
			Show(1, 17, 28, "INVCODE-DESCR", -1, HorizontalAlignment.Left);
			QuarofenTextBox seira = Get(1, 53, 2, "SEIRA", seiraHandler);
			QuarofenTextBox invNo = Get(1, 62, 8, "INVNO", invNoHandler);
			// Recreates the button on each call, so its icon is set here from the current notes.
			commentsButton = Button(1, 74, 3, string.Empty, false, commentsButtonHandler);
			commentsButton.TabStop = false;
			commentsButton.SetIcon(parRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
			PopupMenuButton(1, 78, 12, "Επιλογές");

			invCode.AllowEdit = state == ModelFormState.Inserting;
			seira.AllowEdit = state == ModelFormState.Inserting || state == ModelFormState.ConvertEditing;
			invNo.AllowEdit = state == ModelFormState.Inserting;

			// Makes the recipe and produced item fields editable when inserting or editing, but
			// not when converting.
			QuarofenTextBox cookNo = Get(3, 11, 18, "COOKNO", cookNoHandler);
			QuarofenTextBox cookDescrip = Get(4, 11, 35, "COOK_DESCRIP", cookDescripHandler);
			QuarofenTextBox parItem = Get(5, 11, 18, "PAR_ITEM", parItemHandler);
			Show(6, 11, 35, "PAR_DESCRIP", -1, HorizontalAlignment.Left);
			QuarofenTextBox parLotId = Get(7, 11, 18, "PAR_LOT_ID", parItemLotHandler);
			Get(8, 11, 12, "PAR_QTY", -1, HorizontalAlignment.Right, parItemQtyHandler);

			cookNo.AllowEdit = state == ModelFormState.Inserting || state == ModelFormState.Editing;
			cookDescrip.AllowEdit = state == ModelFormState.Inserting || state == ModelFormState.Editing;
			parItem.AllowEdit = state == ModelFormState.Inserting || state == ModelFormState.Editing;
			// Requires, besides an editable state, both the lots licence and the lot-column flag
			// for the produced item's lot field.
			parLotId.AllowEdit = (state == ModelFormState.Inserting || state == ModelFormState.Editing) &&
				database.Environment.License.Special_ItemLots &&
				database.Environment.Flags.IsOn(EmFlags.ShowLotColumns);

			Get(3, 70, 10, "INVDTE", invDateHandler);
			Get(4, 70, 30, "DA_APO", -1, HorizontalAlignment.Left, null);
			Get(5, 70, 30, "DA_PROS", -1, HorizontalAlignment.Left, null);
			Get(6, 70, 30, "DA_SKOPOS", -1, HorizontalAlignment.Left, null);

			// Binds the grid to parRec's "Lines" list. Rows can be appended, edited, moved and
			// deleted in the three editable states, and the three handlers keep the totals in
			// step.
			grid = Grid(10, 1, 12, 100, "Lines", gridColumns, database.ParagogiLines);
			grid.AllowAppend = state == ModelFormState.Inserting || state == ModelFormState.Editing || state == ModelFormState.ConvertEditing;
			grid.AllowEdit = state == ModelFormState.Inserting || state == ModelFormState.Editing || state == ModelFormState.ConvertEditing;
			grid.AllowMoveRow = state == ModelFormState.Inserting || state == ModelFormState.Editing || state == ModelFormState.ConvertEditing;
			grid.AllowDelete = state == ModelFormState.Inserting || state == ModelFormState.Editing || state == ModelFormState.ConvertEditing;
			grid.BeforeEdit += new QuarofenGridBeforeEditHandler(grid_BeforeEdit);
			grid.AfterEdit += new QuarofenGridAfterEditHandler(grid_AfterEdit);
			grid.AfterDelete += new QuarofenGridAfterDeleteHandler(grid_AfterDelete);
			grid.ShowRowNumbers = true;

			Show(23, 85, 15, "INVAMT", 4, HorizontalAlignment.Right);
		}

		//--------------------------------------------------------------

		protected override void onDoRecordShows()
		{
			// Shows the same layout as onDoRecordGets for reading only: every field is a Show and
			// the grid is read-only, while the notes button and options menu stay available.
			Show(1, 11, 4, "INVCODE", -1, HorizontalAlignment.Left);
			Show(1, 17, 28, "INVCODE-DESCR", -1, HorizontalAlignment.Left);
			Show(1, 53, 2, "SEIRA", -1, HorizontalAlignment.Left);
			Show(1, 62, 8, "INVNO", 0, HorizontalAlignment.Right);
			commentsButton = Button(1, 74, 3, string.Empty, false, commentsButtonHandler);
			commentsButton.TabStop = false;
			commentsButton.SetIcon(parRec.Notes.Length > 0 ? ButtonIcon.PencilWithText : ButtonIcon.Pencil);
			PopupMenuButton(1, 78, 12, "Επιλογές");

			Show(3, 11, 18, "COOKNO", -1, HorizontalAlignment.Left);
			Show(4, 11, 30, "COOK_DESCRIP", -1, HorizontalAlignment.Left);
			Show(5, 11, 18, "PAR_ITEM", -1, HorizontalAlignment.Left);
			Show(6, 11, 30, "PAR_DESCRIP", -1, HorizontalAlignment.Left);
			Show(7, 11, 18, "PAR_LOT_ID", -1, HorizontalAlignment.Left);
			Show(8, 11, 12, "PAR_QTY", -1, HorizontalAlignment.Right);

			Show(3, 70, 10, "INVDTE", -1, HorizontalAlignment.Left);
			Show(4, 70, 30, "DA_APO", -1, HorizontalAlignment.Left);
			Show(5, 70, 30, "DA_PROS", -1, HorizontalAlignment.Left);
			Show(6, 70, 30, "DA_SKOPOS", -1, HorizontalAlignment.Left);
			
			grid = Grid(10, 1, 12, 100, "Lines", gridColumns, database.ParagogiLines);
			grid.ReadOnly = true;
			grid.ShowRowNumbers = true;

			Show(23, 85, 15, "INVAMT", 4, HorizontalAlignment.Right);
		}
	}

	#endregion
}

/*
 * Edits recipes as a master record plus a grid of ingredient lines, each holding an item code, its
 * description and a quantity. The form overrides hooks of StatefulModelForm: onDrawScreen paints
 * the fixed labels, onDoRecordGets binds editable controls or onDoRecordShows binds read-only
 * ones, and onClearRec, onLoadRec, onInsertRec, onUpdateRec and onDeleteRec move data to and from
 * the database. Two record instances are kept: recipeRec is the working copy bound to the screen,
 * and originalRecipeRec is the record as loaded, which update and delete act on. Lookup handlers
 * resolve typed codes or descriptions through SearchStrategy and copy helper fields (ITEM-DESCR,
 * CUST-COMPANY, TOTAL_QTYS) into the working record.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using EvriRio;


namespace Em
{
	public class RecipesForm : StatefulModelForm
	{
		//-- ΙΔΙΩΤΙΚΑ

		private EmDatabase database;
		/// <summary>
		/// Working record returned by IModel, so every bound control and handler reads and writes
		/// it; inserts save it.
		/// </summary>
		private RecipeRec recipeRec;
		/// <summary>
		/// Copy loaded with the same key in onLoadRec; update and delete remove the stored rows
		/// through it rather than through the edited copy.
		/// </summary>
		private RecipeRec originalRecipeRec;
		/// <summary>
		/// Rebuilt on every onDoRecordGets or onDoRecordShows call; showIngredient reads its
		/// current row.
		/// </summary>
		private QuarofenGrid grid;
		/// <summary>
		/// Built once in the constructor and passed to every grid this form builds.
		/// </summary>
		private QuarofenGridColumnCollection gridColumns;


		//-- ΚΑΤΑΣΚΕΥΑΣΤΗΣ

		public RecipesForm(EmDatabase database)
		{
			this.database = database;

			this.Caption = "Συνταγές";
			this.requireF10forReads = true;
			this.validateReadsCancelation = true;

			prepareGridColumns();
			onDrawScreen();

			// Both records come from the Recipes table and are then cleared, so the helper fields
			// already exist with empty or zero values before any binding.
			this.recipeRec = (RecipeRec)database.Recipes.Create();
			this.originalRecipeRec = (RecipeRec)database.Recipes.Create();

			// set the record properties to blank
			onClearRec();
		}


		/// <summary>
		/// Each column carries a validate handler that fills the bound line model when the cell is
		/// left.
		/// </summary>
		private void prepareGridColumns()
		{
			this.gridColumns = new QuarofenGridColumnCollection();
			this.gridColumns.Add(new QuarofenGridColumn("ITEM", "Κωδικός", 18,
				new QuarofenTextBoxValidateHandler(subItemValid)));
			this.gridColumns.Add(new QuarofenGridColumn("DESCR", "Περιγραφή", 25,
				new QuarofenTextBoxValidateHandler(subDescrValid)));
			this.gridColumns.Add(new QuarofenGridColumn("QTY", "Ποσότητα", 12, 4, HorizontalAlignment.Right,
				new QuarofenTextBoxValidateHandler(subQtyValid)));
		}


		// --------- IMPLEMENTATION of IMODEL -------------------------------
		public override IModel IModel
		{
			get
			{
				// Returning the working record makes recipeRec the target of all Get, Show and
				// Grid bindings.
				return recipeRec;
			}
		}


		/// <summary>
		/// QTY is reset to 1 on every pick, so choosing another item on an existing line discards
		/// its old quantity.
		/// </summary>
		private void itemRecToLine(ItemRec itemRec, IModel line)
		{
			line["ITEM"] = itemRec.Item;
			line["DESCR"] = itemRec.Descrip;
			line["QTY"] = 1;
		}


		/// <summary>
		/// Sums QTY over the Lines list; lines of 2, 1.5 and 3 give TOTAL_QTYS 6.5. Called after
		/// quantity edits, grid edits, deletions and loads.
		/// </summary>
		private void recalculateTotals()
		{
			ModelList list = recipeRec.RelatedModelList("Lines");
			recipeRec["TOTAL_QTYS"] = list.SumOf("QTY");
		}


		// ------ Header Field Handlers

		private bool codeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			// An empty code is refused; outside insert mode the handler also refuses, and the code
			// box is editable only while inserting.
			if (text.Length == 0)
			{
				return false;
			}

			// in Insert mode, just check whether the given Code exists already
			if (this.state == ModelFormState.Inserting)
			{
				// Accepted only when no recipe with this COOKNO exists yet.
				if (database.Recipes.RecExists(new PrimaryKey("COOKNO", text)))
				{
					Quest.Inform("Ο κωδικός υπάρχει ήδη", this);
					return false;
				}

				return true;
			}

			return false;
		}


		private bool descripHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			// Description is required: any non-empty text passes.
			return text.Length > 0;
		}


		private bool itemCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			// Searches items by code; on success the text is rewritten to the stored code so the
			// box shows the value actually saved.
			PrimaryKey primaryKey = SearchStrategy.SearchingFor(
				database.Items, "ITEM", text, ownerForm);
			// A cancelled lookup gives null, and the box is refused as the other forms do.
			if (primaryKey == null)
				return false;

			ItemRec itemRec = (ItemRec)database.Items.LoadRec(primaryKey);

			if (itemRec == null)
			{
				Quest.Inform("Το είδος δεν βρέθηκε", ownerForm);
				return false;
			}

			recipeRec.Item = itemRec.Item;
			recipeRec["ITEM-DESCR"] = itemRec.Descrip;
			text = itemRec.Item;
			return true;
		}


		private bool itemDescrHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			// Once an item is already set, for example by the code box, the description is
			// accepted without a search.
			if (recipeRec.Item.Length > 0)
			{
				return true;
			}

			PrimaryKey primaryKey = SearchStrategy.SearchingFor(
				database.Items, "DESCRIP", text, ownerForm);
			if (primaryKey == null)
				return false;

			ItemRec itemRec = (ItemRec)database.Items.LoadRec(primaryKey);

			if (itemRec == null)
			{
				Quest.Inform("Το είδος δεν βρέθηκε", ownerForm);
				return false;
			}

			recipeRec.Item = itemRec.Item;
			recipeRec["ITEM-DESCR"] = itemRec.Descrip;
			text = itemRec.Descrip;
			return true;
		}


		private bool custNoHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			// An empty customer number clears both customer fields and is accepted, so the
			// customer is optional.
			if (text.Length == 0)
			{
				recipeRec.CustNo = string.Empty;
				recipeRec["CUST-COMPANY"] = string.Empty;
				return true;
			}

			PrimaryKey primaryKey = SearchStrategy.SearchingFor(
				database.Customers, "CUSTNO", text, ownerForm);
			if (primaryKey == null)
				return false;

			CustomerRec custRec = (CustomerRec)database.Customers.LoadRec(primaryKey);

			if (custRec == null)
			{
				Quest.Inform("Ο πελάτης δεν βρέθηκε", ownerForm);
				return false;
			}

			recipeRec.CustNo = custRec.CustNo;
			recipeRec["CUST-COMPANY"] = custRec.Company;
			text = custRec.CustNo;
			return true;
		}


		private bool custCompanyHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			// Empty company text passes without clearing anything; clearing happens only through
			// the number box.
			if (text.Length == 0)
			{
				return true;
			}
			
			// A customer already chosen by number skips the company search.
			if (recipeRec.CustNo.Length > 0)
			{
				return true;
			}

			PrimaryKey primaryKey = SearchStrategy.SearchingFor(
				database.Customers, "COMPANY", text, ownerForm);
			if (primaryKey == null)
				return false;

			CustomerRec custRec = (CustomerRec)database.Customers.LoadRec(primaryKey);

			if (custRec == null)
			{
				Quest.Inform("Ο πελάτης δεν βρέθηκε", ownerForm);
				return false;
			}

			recipeRec.CustNo = custRec.CustNo;
			recipeRec["CUST-COMPANY"] = custRec.Company;
			text = custRec.Company;
			return true;
		}


		// --------- GRID FIELD HANDLERS -------------------------

		private bool subItemValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			// Searches with this form as owner; a null key keeps the cell open, and a found item
			// fills ITEM, DESCR and QTY of the bound line.
			IModel line = boundObj as IModel;
			PrimaryKey primaryKey = SearchStrategy.SearchingFor(
				database.Items, "ITEM", text, this);

			if (primaryKey == null)
			{
				return false;
			}

			ItemRec itemRec = (ItemRec)database.Items.LoadRec(primaryKey);
			itemRecToLine(itemRec, line);

			// little cheat, but fits the grid interface :-)
			text = itemRec.Item;

			return true;
		}


		/// <summary>
		/// Same as subItemValid but matching on description; the text becomes the stored
		/// description.
		/// </summary>
		private bool subDescrValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			IModel line = boundObj as IModel;
			PrimaryKey primaryKey = SearchStrategy.SearchingFor(
				database.Items, "DESCRIP", text, this);

			if (primaryKey == null)
			{
				return false;
			}

			ItemRec itemRec = (ItemRec)database.Items.LoadRec(primaryKey);
			itemRecToLine(itemRec, line);

			// little cheat, but fits the grid interface :-)
			text = itemRec.Descrip;
			return true;
		}


		private bool subQtyValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			IModel line = boundObj as IModel;
			// Converting to decimal and back normalises the text shown, and the total is refreshed
			// at once, not only when the row is left.
			decimal qty = Cv.ToDecimal(text);
			text = Cv.ToString(qty);
			line["QTY"] = qty;
			recalculateTotals();
			return true;
		}


		private bool lineItemStdyValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			bool yes	= QuarofenStr.Yes(text);
			text		= yes ? "N" : "O";
			return true;
		}


		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg,
			System.Windows.Forms.Keys keyData)
		{
			// Each shortcut below matches a popup menu entry; returning true stops further key
			// handling, and other keys go to the base form.
			if (keyData == System.Windows.Forms.Keys.F7)
			{
				showIngredient();
				return true;
			}

			if (keyData == (Keys.F7 | Keys.Shift))
			{
				showMasterItem();
				return true;
			}

			if (keyData == (Keys.S | Keys.Alt))
			{
				showSxolia();
				return true;
			}

			if (keyData == Keys.F5)
			{
				showExtra();
				return true;
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}


		private void showSxolia()
		{
			string title	= "Σχόλια - " + recipeRec.Descrip;
			string text		= recipeRec.Notes;
			// Notes open read-only unless inserting or editing; a cancelled dialog leaves Notes
			// unchanged.
			bool readOnly	= (this.state != ModelFormState.Inserting) &&
								(this.state != ModelFormState.Editing);

			if (!Quest.MemoEdit(title, ref text, this, readOnly))
			{
				return;
			}

			recipeRec.Notes = text;
		}


		private void showIngredient()
		{
			ModelList list = recipeRec.RelatedModelList("Lines");

			// Nothing happens when there is no current row or the row lies past the lines in the
			// list.
			if ((grid.CurrentRowNo < 0) || (grid.CurrentRowNo >= list.Count))
			{
				return;
			}

			ItemForm itemForm = new ItemForm(this.database);
			// Opens the line's item in presentation mode as a modal dialog.
			itemForm.PresentationMode(new PrimaryKey("ITEM", ((RecipeLineRec)list[grid.CurrentRowNo]).Item));
			itemForm.ShowDialog(this);
		}


		private void showMasterItem()
		{
			// Without a produced item there is nothing to show.
			if (recipeRec.Item.Length == 0)
			{
				return;
			}

			ItemForm itemForm = new ItemForm(this.database);
			itemForm.PresentationMode(new PrimaryKey("ITEM", recipeRec.Item));
			itemForm.ShowDialog(this);
		}


		protected override void getPopupMenuItems(System.Windows.Forms.Menu.MenuItemCollection items)
		{
			items.Add("Επιπλέον στοιχεία\tF5", delegate(object o, EventArgs a)
			{
				showExtra();
			});

			items.Add(new MenuItem("Σχόλια\tAlt+S", delegate(object o, EventArgs e)
			{
				showSxolia();
			}));

			// A "-" caption adds a separator between the edit entries and the display entries.
			items.Add("-");

			items.Add(new MenuItem("Εμφάνιση συστατικού\tF7", delegate(object o, EventArgs e)
			{
				showIngredient();
			}));

			items.Add(new MenuItem("Εμφάνιση σύνθετου είδους\tShift+F7", delegate(object o, EventArgs e)
			{
				showMasterItem();
			}));
		}


		private void showExtra()
		{
			QuarofenForm form	= new QuarofenForm();

			form.SetSize(10, 100);
			form.Text		= "Επιπλέον Στοιχεία - " + recipeRec.GetCaption();
			// Custom fields are editable only while inserting or editing; the form is bound to
			// recipeRec, so changes go straight into the working record.
			bool readWrite	= (state == ModelFormState.Inserting) || (state == ModelFormState.Editing);

			// add custom fields to existing form
			Strategies.CustomFieldsStrategy.AddCustomFieldsToForm(database, CustomFieldDomain.Recipes, form,
				!readWrite, 1, 1, 15, 60, 75, 4, 2, 2);

			form.Bind(recipeRec);
			form.ShowDialog(this);
		}

		// ------ Processing Hooks

		protected override void onClearRec()
		{
			// Helper fields are reset too so bound controls show empty text and a zero total.
			recipeRec.Clear();
			recipeRec.ClearLines();
			recipeRec["TOTAL_QTYS"] = 0;
			recipeRec["ITEM-DESCR"] = string.Empty;
			recipeRec["CUST-COMPANY"] = string.Empty;

			// Clearing the loaded copy keeps a later update or delete from acting on a previous
			// record.
			originalRecipeRec.Clear();
			originalRecipeRec.ClearLines();
		}


		protected override void onLoadRec(PrimaryKey idValues)
		{
			// Item description and customer company are copied from the related records, or left
			// empty when a relation is missing.
			recipeRec.LoadRec(idValues);
			recipeRec.LoadLines();
			recipeRec["ITEM-DESCR"] = (recipeRec.RelatedItem == null) ? string.Empty :
				recipeRec.RelatedItem.Descrip;
			recipeRec["CUST-COMPANY"] = (recipeRec.RelatedCust == null) ? string.Empty :
				recipeRec.RelatedCust.Company;

			// The second instance loads the same key, and totals are recomputed from the loaded
			// lines.
			originalRecipeRec.LoadRec(idValues);
			originalRecipeRec.LoadLines();
			recalculateTotals();
		}


		protected override void onInsertRec()
		{
			// Since this operation is coupled between Master Table and Details Table,
			// the effect has to be TRANSACTIONAL.

			// Start the transaction

			try
			{
				// Header and lines are inserted in one transaction; any exception rolls both back
				// and is rethrown to the caller.
				this.database.Driver.BeginTransaction();

				recipeRec.Insert();
				recipeRec.InsertLines();

				// Commit the transaction
				this.database.Driver.CommitTransaction();
			}
			catch (Exception ex)
			{
				this.database.Driver.RollbackTransaction();
				throw ex;
			}
		}


		protected override void onUpdateRec()
		{
			// Since this operation is coupled between Master Table and Details Table,
			// the effect has to be TRANSACTIONAL.

			// Start the transaction
			this.database.Driver.BeginTransaction();
			try
			{
				// Update is delete-then-insert: the stored header and lines, as loaded, are
				// removed and the working copy is inserted, so lines deleted in the grid
				// disappear; failure rolls back to the stored recipe.
				originalRecipeRec.Delete();
				originalRecipeRec.DeleteLines();
				recipeRec.Insert();
				recipeRec.InsertLines();

				// Commit the transaction
				this.database.Driver.CommitTransaction();
			}
			catch (Exception ex)
			{
				this.database.Driver.RollbackTransaction();
				throw ex;
			}
		}


		protected override void onDeleteRec()
		{
			// Since this operation is coupled between Master Table and Details Table,
			// the effect has to be TRANSACTIONAL.

			// Start the transaction
			this.database.Driver.BeginTransaction();

			try
			{
				// Deletes the record as loaded, not the values currently on screen, inside one
				// transaction.
				originalRecipeRec.Delete();
				originalRecipeRec.DeleteLines();

				// Commit the transaction
				this.database.Driver.CommitTransaction();
			}
			catch (Exception ex)
			{
				this.database.Driver.RollbackTransaction();
				throw ex;
			}
		}


		protected override void onDrawScreen()
		{
			//  0         1         2         3         4         5         6        7        8
			//  012345678901234567890123456789012345678901234567890123456789012345678901234567890 
			//  Κωδ.Συν.   O-O-OOOOOOOOOOOOOO                             75-OO-OO-OO-OOOOOOOOOOOO  
			//  ΕΞΩΦΥΛΛΟ   XXXXXXXXXXXXXXXXXX

			this.SetSize(20, 100);
			// Labels sit in column 1 and column 60; the matching inputs start at columns 12 and
			// 72.
			this.Say(1, 1, "Κωδικός");
			this.Say(2,	1, "Περιγραφή");

			this.Say(3,	1, "Παραγόμενο");
			this.Say(4,	1, "Περιγραφή");
			this.Say(5,	1, "Πελάτης");
			this.Say(6,	1, "Επωνυμία");

			this.Say(3,	60,	"Ποσότητα");
			this.Say(4,	60,	"Φύρα %");
			this.Say(5,	60,	"Αιτιολογία");

			// Rows 7 and 19 frame the grid, which starts at row 8 and is 11 rows tall, ending at
			// row 18.
			this.Line	(7, 1, 100);
			
			this.Line	(19, 1, 100);

			this.Say	(20, 70,	"Σύνολο ποσότητας");
		}


		protected override void onDoRecordGets(ModelFormState state)
		{
			//  0         1         2         3         4         5         6        7        8
			//  012345678901234567890123456789012345678901234567890123456789012345678901234567890 
			//  Κωδ.Συν.   O-O-OOOOOOOOOOOOOO                             75-OO-OO-OO-OOOOOOOOOOOO  
			//  ΕΞΩΦΥΛΛΟ   XXXXXXXXXXXXXXXXXX
			QuarofenTextBox codeTxb	= this.Get(1, 12, 18, "COOKNO", codeHandler);
			QuarofenTextBox descripTxb = this.Get(2, 12, 35, "DESCRIP", descripHandler);

			// The code is editable only while inserting, so an existing key cannot change; the
			// description stays editable.
			codeTxb.AllowEdit		= (state == ModelFormState.Inserting);
			descripTxb.AllowEdit	= true;
			this.PopupMenuButton	(1, 35, 12, "Επιλογές");

			this.Get	(3, 12,	18,	"ITEM", itemCodeHandler);
			this.Get	(4, 12,	35,	"ITEM-DESCR", itemDescrHandler);
			this.Get	(5, 12,	10,	"CUSTNO", custNoHandler);
			this.Get	(6, 12,	30,	"CUST-COMPANY", custCompanyHandler);

			this.Get	(3, 72, 12,	"QTY", 4, HorizontalAlignment.Right);
			this.Get	(4, 72,  7,	"WASTAGE_PERCENT", 4, HorizontalAlignment.Right);
			this.Get	(5, 72, 20, "REFERENCE");

			// The grid is writable only while inserting or editing; its events handle cursor
			// movement and keep the total current.
			grid = this.Grid(8, 1, 11, 100, "Lines", gridColumns, database.RecipeLines);
			grid.ReadWrite = (state == ModelFormState.Inserting) || (state == ModelFormState.Editing);
			grid.AfterEdit += new QuarofenGridAfterEditHandler(grid_AfterEdit);
			grid.AfterDelete += new QuarofenGridAfterDeleteHandler(grid_AfterDelete);

			// The total is only displayed, never typed.
			this.Show(20, 85, 15, "TOTAL_QTYS", 4, HorizontalAlignment.Right);
		}


		private bool grid_AfterEdit(QuarofenGrid sender, object rowModel, QuarofenControlExitMode exitMode, Form ownerForm)
		{
			// Up and Down move one row; a plain exit from column 0 jumps two columns to QTY, since
			// the item lookup already filled DESCR, and a plain exit from QTY returns to column 0
			// of the next row.
			if (exitMode == QuarofenControlExitMode.Up)
			{
				sender.GoUp(1);
			}
			else if (exitMode == QuarofenControlExitMode.Down)
			{
				sender.GoDown(1);
			}
			else if (exitMode == QuarofenControlExitMode.Default)
			{
				if (sender.CurrentColNo == 0)
				{
					sender.GoRight(); sender.GoRight();
				}
				else if (sender.CurrentColNo == 2)
				{
					sender.GoHome(); sender.GoDown(1);
				}
				else
				{
					sender.GoRightOrNewLine();
				}
			}

			// Totals are recomputed after every edit, whatever the exit direction.
			recalculateTotals();
			return true;
		}


		private bool grid_AfterDelete(QuarofenGrid sender, Form ownerForm)
		{
			// Deleting a line changes the sum, so the total is refreshed.
			recalculateTotals();
			return true;
		}


		/// <summary>
		/// Same layout as onDoRecordGets, with Show instead of Get and a read-only grid.
		/// </summary>
		protected override void onDoRecordShows()
		{
			//  0         1         2         3         4         5         6        7        8
			//  012345678901234567890123456789012345678901234567890123456789012345678901234567890 
			//  Κωδ.Συν.   O-O-OOOOOOOOOOOOOO                             75-OO-OO-OO-OOOOOOOOOOOO  
			//  ΕΞΩΦΥΛΛΟ   XXXXXXXXXXXXXXXXXX

			this.Show(1, 12, 18, "COOKNO");
			this.Show(2, 12, 35, "DESCRIP");
			this.PopupMenuButton(1, 35, 12, "Επιλογές");

			this.Show	(3, 12,	18,	"ITEM");
			this.Show	(4, 12,	35,	"ITEM-DESCR");
			this.Show	(5, 12,	10,	"CUSTNO");
			this.Show	(6, 12,	30,	"CUST-COMPANY");

			this.Show	(3, 72, 12,	"QTY", 4, HorizontalAlignment.Right);
			this.Show	(4, 72,  7,	"WASTAGE_PERCENT", 4, HorizontalAlignment.Right);
			this.Show	(5, 72, 20, "REFERENCE");

			grid = this.Grid(8, 1, 11, 100, "Lines", gridColumns, database.RecipeLines);
			grid.ReadOnly = true;
			this.Show(20, 85, 15, "TOTAL_QTYS", 4, HorizontalAlignment.Right);
		}
	}
}

/*
 * Edits a comma-separated list of serial numbers for one item, held in memory. The database is
 * only read from here, and the list is never written to it. The caller sets SerialNumbersList,
 * which rebuilds the grid rows. On commit, the rows are joined back into the property for the
 * caller to read. Each typed serial number must be found by a search limited to this item. F8 or
 * the button creates a new serial number through a popup and appends it.
 */
using System;
using System.Text;
using System.Windows.Forms;

using EvriRio;

using HorizontalAlignment = System.Windows.Forms.HorizontalAlignment;

namespace Em
{
	public class ItemLineSerialNumbersForm: QuarofenForm
	{
		private EmDatabase database;

		private bool readOnly;
		
		private ItemRec itemRec;

		private ModelBase formModel;

		private string serialNumbersList = String.Empty;

		public ItemLineSerialNumbersForm(EmDatabase database, string itemCode, bool readOnly)
		{
			this.database = database;

			this.itemRec = database.Items.LoadRec(itemCode);
			
			this.readOnly = readOnly;
			
			this.Text = "Σειριακοί αριθμοί - " + this.itemRec.Descrip;
			
			drawScreen();
			
			loadRecords();
		}

		/// <summary>
		/// Setting the list rebuilds and rebinds the grid, discarding any unsaved rows.
		/// </summary>
		public string SerialNumbersList
		{
			get { return serialNumbersList; }
			set
			{
				serialNumbersList = value;
				loadRecords();
			}
		}

		private void drawScreen()
		{
			QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
			columns.Add(new QuarofenGridColumn("SN", "Σειριακός αριθμός", 20, codesGrid_validateCode));
			
			SetSize(20, 50);

			Say(1, 1, "Είδος");
			Show(1, 8, 20, "ITEM");
			Show(2, 8, 35, "DESCRIP");

			Control btnNew = (Control)Button(1, 39, 12, "Νέος (F8)", false, new QuarofenButtonClickHandler(buttonClicked));
			btnNew.TabStop = false;
			btnNew.Enabled = !readOnly;

			Line(3, 1, 50);

			Grid(4, 1, 17, 50, "Lines", columns, database.ItemCodes).ReadOnly = readOnly;
		}

		/// <summary>
		/// The search is filtered to the current item, so only that item's serial numbers can be
		/// chosen. A cancelled search rejects the value, and on success the text becomes the stored
		/// SerialNum.
		/// </summary>
		private bool codesGrid_validateCode(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			string filter = "ITEM = " + database.Driver.FormatString(itemRec.Item);
			PrimaryKey keyValues = SearchStrategy.SearchingFor(database.ItemSerialNums, "SN", text, filter, ownerForm);
			if (keyValues == null)
			{
				return false;
			}

			ItemSerialNumRec serialNumRec = (ItemSerialNumRec)database.ItemSerialNums.LoadRec(keyValues);

			text = serialNumRec.SerialNum;

			return true;
		}

		private void loadRecords()
		{
			// Splits on commas, trims each part and skips empty ones: " A, ,B " gives the rows A
			// and B.
			string[] parts = serialNumbersList.Trim().Split(new char[] {','});
			ModelList lines = new ModelList();
			foreach (string part in parts)
			{
				if (part.Trim().Length == 0)
				{
					continue;
				}
				
				IModel line = new ModelBase();
				line["SN"] = part.Trim();
				lines.Add(line);
			}

			formModel = new ModelBase();
			formModel["ITEM"] = itemRec.Item;
			formModel["DESCRIP"] = itemRec.Descrip;
			formModel["Lines"] = lines;

			Bind(formModel);
		}
		
		/// <summary>
		/// The rows are joined into the list before the base commit runs.
		/// </summary>
		protected override void onCommit()
		{
			saveRecords();

			base.onCommit();
		}

		private void saveRecords()
		{
			// Joins the rows with commas and no spaces, so A and B become "A,B". No rows give an
			// empty string.
			StringBuilder itemLineSerialNumbersList = new StringBuilder();

			foreach(IModel line in formModel.RelatedModelList("Lines"))
			{
				if (itemLineSerialNumbersList.Length > 0)
				{
					itemLineSerialNumbersList.Append(',');
				}
				itemLineSerialNumbersList.Append(Cv.ToString(line["SN"]));
			}
            
			this.serialNumbersList = itemLineSerialNumbersList.ToString();
			
		}

		protected override bool onProcessCmdKey(Keys keyData)
		{
			if (keyData == Keys.F8 && !readOnly)
			{
				newSerialNumber();
				return true;
			}

			return base.onProcessCmdKey(keyData);
		}

		private void buttonClicked(QuarofenButton sender, Form ownerForm)
		{
			newSerialNumber();
		}

		/// <summary>
		/// When the popup is cancelled nothing is added. Otherwise the new number is appended as a
		/// grid row.
		/// </summary>
		private void newSerialNumber()
		{
			if (readOnly)
			{
				return;
			}

			ItemSerialNumRec newRec = (ItemSerialNumRec)database.ItemSerialNums.Create();
			if (!database.ItemSerialNums.PopupNewSerialNum(this, itemRec.Item, itemRec.Descrip, ref newRec))
			{
				return;
			}

			IModel line = new ModelBase();
			line["SN"] = newRec.SerialNum;
			formModel.RelatedModelList("Lines").Add(line);
		}
	}
}

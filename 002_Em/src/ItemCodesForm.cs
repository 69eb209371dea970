/*
 * Edits the list of alternative codes for one item in a grid. The rows are loaded through
 * LoadRecordsOfItem and bound under "Lines". On commit, every stored code of the item is deleted
 * and the grid rows are re-inserted in one transaction, with the first row flagged. A failure is
 * rolled back and reported in a message instead of being thrown.
 */
using System;
using System.Windows.Forms;

using EvriRio;

using HorizontalAlignment = System.Windows.Forms.HorizontalAlignment;

namespace Em
{
	public class ItemCodesForm: QuarofenForm
	{
		private EmDatabase database;

		private bool readOnly;
		
		private ItemRec itemRec;

		private ModelBase formModel;

		public ItemCodesForm(EmDatabase database, string itemCode, bool readOnly)
		{
			this.database = database;

			this.itemRec = database.Items.LoadRec(itemCode);
			
			this.readOnly = readOnly;
			
			this.Text = "Εναλλακτικοί κωδικοί - " + this.itemRec.Descrip;
			
			drawScreen();
			
			loadRecords();
		}

		private void drawScreen()
		{
			QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
			columns.Add(new QuarofenGridColumn("CODE", "Κωδικός", 20, codesGrid_validateCode));
			
			SetSize(20, 50);

			Grid(1, 1, 20, 50, "Lines", columns, database.ItemCodes).ReadOnly = readOnly;
		}

		/// <summary>
		/// Only empty codes are rejected; the text is not otherwise checked.
		/// </summary>
		private bool codesGrid_validateCode(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			return (text.Length > 0);
		}

		private void loadRecords()
		{
			formModel = new ModelBase();
			formModel["ITEM"] = itemRec.Item;
			formModel["DESCRIP"] = itemRec.Descrip;
			formModel["Lines"] = database.ItemCodes.LoadRecordsOfItem(itemRec.Item);

			Bind(formModel);
		}
		
		/// <summary>
		/// The base commit runs before saving, so the grid's edits are already in formModel when
		/// saveRecords reads them.
		/// </summary>
		protected override void onCommit()
		{
			base.onCommit();
            
			saveRecords();
		}

		private void saveRecords()
		{
			try
			{
				database.Driver.BeginTransaction();

				database.ItemCodes.DeleteRecordsOfItem(itemRec.Item);
				
				ModelList lines = formModel.RelatedModelList("Lines");
				
				bool first = true;

				// Every row is stamped with the item's code and description, and only the first
				// row gets Flag set.
				foreach(ItemCodeRec line in lines)
				{
					line.Item = itemRec.Item;
					line.Descrip = itemRec.Descrip;

					if (first)
					{
						line.Flag = true;
					}

					first = false;
					
					line.Insert();
				}

				database.Driver.CommitTransaction();
			}
			catch (Exception e)
			{
				database.Driver.RollbackTransaction();
				Quest.Inform("Σφάλμα κατά την αποθήκευση των εγγραφών:\r\n" + e.Message, this);
			}
		}
	}
}

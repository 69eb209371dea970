using System;
using System.Windows.Forms;
using EvriRio;

namespace Em
{
    /// <summary>
    /// Looks up For a Sales or a Purchases history for a given Item and Customer/Vendor and 
    /// for a set series of fiscal years
    /// 
    /// Used by SalesInvoiceDialog and PurchaseInvoiceDialog to display text boxes 
    /// of the last txn's for con/vendor-item combination
    /// </summary>
    class FindLastTxnStrategy
	{
		private EmDatabase database;
		private bool isSales;
		private string itemCode;
		private string personCode;
		private ModelList results = new ModelList();

		public FindLastTxnStrategy(EmDatabase database, bool isSales, string itemCode, string personCode)
		{
			this.database = database;
			this.isSales = isSales;
			this.itemCode = itemCode;
			this.personCode = personCode;
		}

		public ModelList Results
		{
			get
			{
				return results;
			}
		}
		/// <summary>
		/// Searches across fiscal years for last txn's
		/// </summary>
		/// <param name="ownerForm"></param>
		/// <param name="maxResults">Will stop when these two first find maxResults occurances</param>
		/// <returns></returns>
		public bool Search(Form ownerForm, int maxResults)
		{
			// Starts with the current fiscal year and steps back one year at a time, adding
			// results until maxResults is reached or no earlier year exists.
			EmDatabase db = this.database;
			while (true)
			{
				searchSpecificYear(db);
				// Whole years are added at once, so the results can go past maxResults.
				if (results.Count >= maxResults)
					break;

				// Every earlier year gets its own database object; they are never closed here.
				db = new EmDatabase(database.Environment, db.Company.Id, db.Year.Previous());
				if (!db.DatabaseExists())
					break;

				try
				{
					db.OpenDatabase(false);
				}
				catch (Exception ex)
				{
					Quest.Inform("Σφάλμα κατά την διαδικασία:" + "\r\n" + ex.Message, ownerForm);
					// If an earlier year fails to open, the search stops and returns false, but
					// the results already gathered are kept.
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Searches in a single Fiscal Year
		/// </summary>
		/// <param name="database"></param>
		protected void searchSpecificYear(EmDatabase database)
		{
			string idFieldName = isSales ? "CUSTNO" : "VENDNO";
            // The codes go through the driver's string formatting rather than being put straight
            // into the filter text.
            string filter = "ITEM = " + database.Driver.FormatString(itemCode) + " AND " + idFieldName + " = " + database.Driver.FormatString(personCode);
			// Newest first inside each year, and because years are added from newest to oldest,
			// the whole list stays newest first.
			string order = "INVDTE DESC";
			string table = isSales ? "artran" : "aptran";

            var l = database.GetTable(table).LoadMany(filter, order);
			foreach (Record r in l)
            {
				FindLastTxnEntry ent = new FindLastTxnEntry(r, isSales);
                results.Add(ent);
            }
		}

		/// <summary>
		/// The results can have two flavors, depending at the SalesTxn flag
		/// 
		/// This function presents both types at it's own way
		/// </summary>
		/// <param name="ownerForm"></param>
		public void Present(Form ownerForm)
		{
			string title = this.isSales ? "Τελευταίες πωλήσεις" : "Τελευταίες αγορές";
			ItemRec itemRec = this.database.Items.LoadRec(itemCode);
			// If the item cannot be loaded, quantities are shown with no decimals.
			int qtyDekadika = itemRec == null ? 0 : itemRec.Dekadika;

			QuarofenGridColumnCollection cols = new QuarofenGridColumnCollection();
			cols.Add(new QuarofenGridColumn("INVDTE", "Ημ/νία", 8, -1));
			cols.Add(new QuarofenGridColumn("TXN", "Παραστατικό", 14, -1));
			cols.Add(new QuarofenGridColumn("DESCRIP", "Περιγραφή", 30, -1));
			cols.Add(new QuarofenGridColumn("QTY", "Ποσότητα", 10, qtyDekadika, HorizontalAlignment.Right));
			cols.Add(new QuarofenGridColumn("PRICE", "Τιμή μονάδος", 10, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right));
			cols.Add(new QuarofenGridColumn("LINE_DISC", "Εκπτ γρ.", 7, 2, HorizontalAlignment.Right));
			cols.Add(new QuarofenGridColumn("PERSON_DISC", "Εκπτ παρ.", 7, 2, HorizontalAlignment.Right));
			cols.Add(new QuarofenGridColumn("FINAL_UNIT_PRICE", "Τελική τιμή μονάδος", 12, database.CompanySettings.PriceDecimalDigits, HorizontalAlignment.Right));

			ShowModelListForm slf = new ShowModelListForm(title, results, cols, new ShowModelListZoomHandler(lastTxnZoomHandler), 0);
			slf.ShowDialog(ownerForm);
		}

		/// <summary>
		/// Rows that are not FindLastTxnEntry are ignored.
		/// </summary>
		private void lastTxnZoomHandler(IModel lastTxn, Form ownerForm)
		{
			FindLastTxnEntry entry = lastTxn as FindLastTxnEntry;
			if (entry == null)
				return;
			EmLogic.ZoomRecord(entry.Record, database.Environment, ownerForm);
		}
	}
}

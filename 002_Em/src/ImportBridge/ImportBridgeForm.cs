/*
 * Shows rows of an import bridge table for review and then either imports or deletes them. The
 * rows are customer rows (class key arcust) and sale rows (armast), filtered by date range and
 * type. The form model holds the filter values and the "Lines" list. refreshData rebuilds the list
 * from the database whenever a filter changes. Code edits and grid deletions stay in memory until
 * persist runs; saveAndImport persists, reloads and imports in separate transactions.
 * ImportBridgeRec and ImportBridgeTable define the stored row, and ImportBridgeReport prints the
 * rows currently shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports.Executor;

namespace Em.ImportBridge
{
	public class ImportBridgeForm : QuarofenForm
	{
		/// <summary>
		/// Supplies the import bridge table, the customer and sale tables, and the driver whose
		/// transactions wrap each persist and import.
		/// </summary>
		private EmDatabase database;
		/// <summary>
		/// Holds the filter values FROM_DATE, TO_DATE, SHOW_CUSTOMERS and SHOW_SALES plus the
		/// "Lines" list. The grid is bound to this model and the report reads it directly.
		/// </summary>
		private IModel formModel;
		private QuarofenGrid grid;
		/// <summary>
		/// Primary keys of bridge rows queued for removal. bgPersist consumes this list and
		/// refreshData replaces it with an empty one, so queued deletions are dropped whenever the
		/// filters change.
		/// </summary>
		private List<PrimaryKey> recsToDelete;
		/// <summary>
		/// Set just before Close so that refreshData stops reloading the grid while the form shuts
		/// down.
		/// </summary>
		private bool closing = false;

		public ImportBridgeForm(EmDatabase database) : base()
		{
			KeyPreview = true;
			StartPosition = FormStartPosition.WindowsDefaultLocation;
			this.database = database;

			Text = "Εισερχόμενες Εγγραφές";

			init();
		}

		void init()
		{
			doSaysAndGets();

			formModel = new ModelBase();

			// The default range runs from the start of the database's year to today. Both type
			// flags start at "N".
			formModel["FROM_DATE"] = database.Year.GetStartOfYear();
			formModel["TO_DATE"] = DateTime.Today;
			formModel["SHOW_CUSTOMERS"] = "N";
			formModel["SHOW_SALES"] = "N";
			formModel["Lines"] = new ModelList();

			// Binding must follow the model setup so the Get fields find their attributes.
			Bind(formModel);

			refreshData();
		}

		void doSaysAndGets()
		{
			QuarofenGridColumnCollection gridColumns = new QuarofenGridColumnCollection();

			gridColumns.Add(new QuarofenGridColumn("DATE", "Ημερομηνία", 10));
			gridColumns.Add(new QuarofenGridColumn("CLASS_CAPTION", "Πίνακας", 10));
			gridColumns.Add(new QuarofenGridColumn("ENTRY_CAPTION", "Εγγραφή", 10));
			gridColumns.Add(new QuarofenGridColumn("EXTRA_INFO", "Σχόλιο", 30));
			gridColumns.Add(new QuarofenGridColumn("NEW_ENTITY_CODE", "Νέος κωδικός", 10));

			Say(1, 1, "Από ημ/νία");
			Say(2, 1, "Εως ημ/νία");

			Get(1, 14, 10, "FROM_DATE", dateHandler);
			Get(2, 14, 10, "TO_DATE", dateHandler);

			Say(1, 40, "Πελάτες");
			Say(2, 40, "Πωλήσεις");

			Get(1, 55, 1, "SHOW_CUSTOMERS", yesNoHandler);
			Get(2, 55, 1, "SHOW_SALES", yesNoHandler);

			Say(1, 58, "(N/O)");
			Say(2, 58, "(N/O)");

			PopupMenuButton(1, 70, 12, "Επιλογές");

			Line(3, 1, 100);

			// The grid can only delete rows. Codes are changed through changeCustomerCode, not by
			// editing cells.
			grid = Grid(4, 1, 22, 100, "Lines", gridColumns, ModelBase.DefaultFactory);
			grid.ReadOnly = true;
			grid.AllowEdit = false;
			grid.AllowAppend = false;
			grid.AllowDelete = true;
			grid.BeforeDelete += grid_BeforeDelete;
		}

		/// <summary>
		/// Runs before the grid removes a row. The row's key is captured while the row still
		/// exists, and the database delete waits for the next persist. Returning false after a
		/// declined confirmation keeps the row.
		/// </summary>
		bool grid_BeforeDelete(QuarofenGrid sender, Form ownerForm)
		{
			if (!Quest.Confirm("Να καταργηθεί η εγγραφή;", ownerForm))
				return false;

			var lines = formModel.RelatedModelList("Lines");

			// The bounds check skips queuing when no row is current, but the deletion is still
			// allowed.
			if (sender.CurrentRowNo >= 0 &&
				sender.CurrentRowNo < lines.Count)
			{
				Record rec = (Record)lines[sender.CurrentRowNo];
				recsToDelete.Add(rec.GetPrimaryKey());
			}

			return true;
		}

		bool dateHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			// Sends the typed text through DateTime and back so the box shows the normalized form.
			// The model and grid change only when the date part actually differs.
			DateTime dt = Cv.ToDateTime(text);
			text = Cv.ToString(dt);

			if (Cv.ToDateTime(formModel[sender.AttributeName]).Date != Cv.ToDateTime(text).Date)
			{
				formModel[sender.AttributeName] = text;
				refreshData();
			}

			return true;
		}

		bool yesNoHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			// Whatever was typed is normalized to "N" when QuarofenStr.Yes accepts it and to "O"
			// otherwise. The grid then reloads even if the value did not change.
			bool yes = QuarofenStr.Yes(text);

			text = yes ? "N" : "O";
			formModel[sender.AttributeName] = text;

			refreshData();

			return true;
		}

		void refreshData()
		{
			if (closing)
				return;

			List<string> clauses = new List<string>();

			DateTime dtFrom = Cv.ToDateTime(formModel["FROM_DATE"]);
			// A date that converts to DateTime.MinValue adds no bound, so a cleared date leaves
			// that side of the range open. Both bounds are inclusive.
			if (dtFrom != DateTime.MinValue)
				clauses.Add("`DATE` >= " + database.Driver.FormatDate(dtFrom));

			DateTime dtTo = Cv.ToDateTime(formModel["TO_DATE"]);
			if (dtTo != DateTime.MinValue)
				clauses.Add("`DATE` <= " + database.Driver.FormatDate(dtTo));

			bool showCustomers = QuarofenStr.Yes(formModel["SHOW_CUSTOMERS"]);
			bool showSales = QuarofenStr.Yes(formModel["SHOW_SALES"]);

			List<string> whereClauses = new List<string>();

			if (showCustomers == true)
				whereClauses.Add("CLASS_KEY = 'arcust'");

			if (showSales == true)
				whereClauses.Add("CLASS_KEY = 'armast'");

			// The class filters are joined with OR and then ANDed with the dates. With both flags
			// at "N" no class clause is added, so rows of every class appear.
			if (whereClauses.Count > 0)
			{
				clauses.Add(SqlSyntax.Or(whereClauses));
			}

			string condition = SqlSyntax.And(clauses);

			string order = "`DATE` desc";

			ModelList mdl = database.ImportBridge.LoadMany(condition, order);

			// The list is cleared in place and refilled rather than replaced, so the bound grid
			// keeps the same list object.
			formModel.RelatedModelList("Lines").Clear();
			formModel.RelatedModelList("Lines").AddRange(mdl);

			recsToDelete = new List<PrimaryKey>();
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == (Keys.P | Keys.Control))
			{
				print();
				return true;
			}

			if (keyData == (Keys.E | Keys.Control))
			{
				changeCustomerCode();
				return true;
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Escape closes without persisting, which discards code changes and queued deletions.
		/// </summary>
		protected override void onEscape()
		{
			closing = true;
			Close();
		}

		protected override void onCommit()
		{
			persist();
			closing = true;
			Close();
		}

		protected override void getPopupMenuItems(Menu.MenuItemCollection items)
		{
			items.Add(new MenuItem("Αλλαγή κωδικού πελάτη\tCtrl+E", (o, e) =>
			{
				changeCustomerCode();
			}));

			items.Add(new MenuItem("Διαγραφή εγγραφής\tDel", (o, e) =>
			{
				grid.Delete();
			}));

			items.Add("-");

			items.Add(new MenuItem("Εισαγωγή εμφανιζόμενων εγγραφών", (o, e) =>
			{
				saveAndImport();
			}));

			items.Add(new MenuItem("Διαγραφή εμφανιζόμενων εγγραφών", (o, e) =>
			{
				deleteAll();
			}));

			items.Add("-");

			items.Add(new MenuItem("Εκτύπωση\tCtrl+P", (o, e) =>
			{
				print();
			}));

			items.Add(new MenuItem("Καταχώρηση\tF10", (o, e) =>
			{
				PerformCommit();
			}));
		}

		/// <summary>
		/// Applies the new code to every loaded row that shares the current row's OldEntityCode,
		/// not only the current row. The prompt starts from the existing new code, or the old one
		/// if none is set. Example: three rows with old code 100 all get 250 after one edit. The
		/// change stays in memory until persist.
		/// </summary>
		void changeCustomerCode()
		{
			ModelList mdl = formModel.RelatedModelList("Lines");

			if (grid.CurrentRowNo < 0 || grid.CurrentRowNo >= mdl.Count)
				return;

			ImportBridgeRec rec = (ImportBridgeRec)mdl[grid.CurrentRowNo];

			string oldEntityCode = rec.OldEntityCode;
			string newEntityCode = rec.NewEntityCode;

			if (newEntityCode.Length == 0)
				newEntityCode = oldEntityCode;

			if (!Quest.InputBox("Νέος κωδικός", ref newEntityCode, 10, this, false))
				return;

			foreach (ImportBridgeRec r in mdl)
			{
				if (r.OldEntityCode == oldEntityCode)
				{
					r.NewEntityCode = newEntityCode;
				}
			}
		}

		/// <summary>
		/// Uses three separate transactions: save edits, import, and optionally delete the imported
		/// rows. A failure in one step rolls back only that step, and earlier commits stay in
		/// place.
		/// </summary>
		void saveAndImport()
		{
			if (!Quest.Confirm("Να γίνει καταχώρηση και εισαγωγή των εμφανιζόμενων εγγραφών;", this))
				return;

			database.Driver.BeginTransaction();
			try
			{
				persist();

				database.Driver.CommitTransaction();
			}
			catch (Exception x)
			{
				database.Driver.RollbackTransaction();
				Quest.Inform("Παρουσιάστηκε σφάλμα στην καταχώρηση:\r\n" + x.Message, this);
				return;
			}

			// Reloads the rows from the database so the import works on the saved state. This also
			// resets recsToDelete.
			refreshData();

			database.Driver.BeginTransaction();
			try
			{
				import();

				database.Driver.CommitTransaction();
			}
			catch (Exception x)
			{
				database.Driver.RollbackTransaction();
				Quest.Inform("Παρουσιάστηκε σφάλμα στην εισαγωγή:\r\n" + x.Message, this);
				return;
			}

			if (Quest.Confirm("Να διαγραφούν οι εισαγμένες εγγραφές;", this))
			{
				// Queues every row still shown so the next persist removes them from the bridge
				// table.
				foreach (ImportBridgeRec rec in formModel.RelatedModelList("Lines"))
				{
					recsToDelete.Add(rec.GetPrimaryKey());
				}

				database.Driver.BeginTransaction();
				try
				{
					persist();

					database.Driver.CommitTransaction();
				}
				catch (Exception x)
				{
					database.Driver.RollbackTransaction();
					Quest.Inform("Παρουσιάστηκε σφάλμα στην διαγραφή:\r\n" + x.Message, this);
					return;
				}

				refreshData();
			}
		}

		/// <summary>
		/// Handles every customer row before any sale row, all inside the caller's transaction, so
		/// customer codes written in this run are stored before sales that carry them.
		/// </summary>
		void import()
		{
			var lines = formModel.RelatedModelList("Lines");

			foreach (ImportBridgeRec rec in lines)
			{
				if (rec.ClassKey == "arcust")
					importCustomer(rec);
			}

			foreach (ImportBridgeRec rec in lines)
			{
				if (rec.ClassKey == "armast")
					importSale(rec);
			}
		}

		/// <summary>
		/// Builds a customer from the row's serialized CONTENT. A non-empty NewEntityCode replaces
		/// the customer number, and the result is matched against the stored customer with that
		/// number. The values pass through the tablet XML node into the stored record, or a blank
		/// one, which is then inserted or updated and reported back to the bridge.
		/// </summary>
		void importCustomer(ImportBridgeRec bridgeRec)
		{
			FastText ft = new FastText();
			ft.Unserialize(bridgeRec.Content);

			CustomerRec newRec = (CustomerRec)database.Customers.Create();
			newRec.FromFastText(ft);

			if (bridgeRec.NewEntityCode.Length > 0)
				newRec.CustNo = bridgeRec.NewEntityCode;

			bool recIsNew = false;
			CustomerRec oldRec = (CustomerRec)database.Customers.LoadRec(newRec.CustNo);
			if (oldRec == null)
			{
				oldRec = (CustomerRec)database.Customers.Create();
				recIsNew = true;
			}

			EvriRio.XML.Node node = newRec.ToTabletXmlNode("customer");
			oldRec.FromTabletXmlNode(node);

			if (recIsNew)
			{
				oldRec.Insert();
				oldRec.PostToBridge(BridgeChangeType.Inserted);
			}
			else
			{
				oldRec.Update();
				oldRec.PostToBridge(BridgeChangeType.Updated);
			}
		}

		void importSale(ImportBridgeRec bridgeRec)
		{
			FastText ft = new FastText();
			ft.Unserialize(bridgeRec.Content);

			SaleRec newRec = (SaleRec)database.Sales.Create();
			newRec.FromFastText(ft);

			if (bridgeRec.NewEntityCode.Length > 0)
				newRec.CustNo = bridgeRec.NewEntityCode;

			PrimaryKey pkOld = new PrimaryKey();
			// Splits ENTRY_KEY into the sale's key. A 12-character key gives a 2-character
			// INVCODE, a 2-digit SEIRA and an 8-digit INVNO, so "AB01" plus "00000123" becomes AB,
			// 1, 123. A 14-character key gives a 4-character INVCODE, trimmed. Any other length
			// adds no fields.
			if (bridgeRec.EntryKey.Length == 12)
			{
				pkOld["INVCODE"] = QuarofenStr.SubStr(bridgeRec.EntryKey, 0, 2);
				pkOld["SEIRA"] = Cv.ToInteger(QuarofenStr.SubStr(bridgeRec.EntryKey, 2, 2));
				pkOld["INVNO"] = Cv.ToInteger(QuarofenStr.SubStr(bridgeRec.EntryKey, 4, 8));
			}
			else if (bridgeRec.EntryKey.Length == 14)
			{
				pkOld["INVCODE"] = QuarofenStr.SubStr(bridgeRec.EntryKey, 0, 4).Trim();
				pkOld["SEIRA"] = Cv.ToInteger(QuarofenStr.SubStr(bridgeRec.EntryKey, 4, 2));
				pkOld["INVNO"] = Cv.ToInteger(QuarofenStr.SubStr(bridgeRec.EntryKey, 6, 8));
			}

			bool recIsNew = false;
			SaleRec oldRec = (SaleRec)database.Sales.LoadRec(pkOld);
			// A second copy of the stored sale, kept apart from oldRec, which receives the
			// imported values.
			SaleRec persistedRec = (SaleRec)database.Sales.LoadRec(pkOld);
			// With no stored sale, a blank one with no lines receives the import. Otherwise both
			// copies load their lines before the merge.
			if (oldRec == null)
			{
				oldRec = (SaleRec)database.Sales.Create();
				oldRec.ClearLines();
				recIsNew = true;
			}
			else
			{
				oldRec.LoadLines();
				persistedRec.LoadLines();
			}

			EvriRio.XML.Node node = newRec.ToTabletXmlNode("sale");
			oldRec.FromTabletXmlNode(node);
			// Totals are recalculated after the merge, before anything is written.
			oldRec.Recalculate();

			if (recIsNew)
			{
				oldRec.Insert();
				oldRec.InsertLines();
				
				oldRec.Post(true);
				oldRec.PostToBridge(BridgeChangeType.Inserted);
			}
			else
			{
				// An existing sale is replaced, not updated. The stored copy is posted with false,
				// then its lines and header are deleted, and the merged record is inserted again
				// with its lines and posted with true.
				if (persistedRec != null)
				{
					persistedRec.Post(false);

					persistedRec.DeleteLines();
					persistedRec.Delete();
				}
				oldRec.Insert();
				oldRec.InsertLines();

				oldRec.Post(true);
				oldRec.PostToBridge(BridgeChangeType.Updated);
			}
		}

		/// <summary>
		/// Queues every shown row and persists at once. Rows removed first are then skipped by the
		/// update pass, because LoadRec no longer finds them.
		/// </summary>
		void deleteAll()
		{
			if (!Quest.Confirm("Προσοχή: Η εργασία δεν μπορεί να αναιρεθεί!\r\nΝα διαγραφούν οι εμφανιζόμενες εγγραφές;", this))
				return;

			foreach (ImportBridgeRec rec in formModel.RelatedModelList("Lines"))
			{
				recsToDelete.Add(rec.GetPrimaryKey());
			}

			database.Driver.BeginTransaction();
			try
			{
				persist();

				database.Driver.CommitTransaction();
			}
			catch (Exception x)
			{
				database.Driver.RollbackTransaction();
				Quest.Inform("Παρουσιάστηκε σφάλμα στην διαγραφή:\r\n" + x.Message, this);
			}

			refreshData();
		}

		void persist()
		{
			// Runs bgPersist through a progress dialog. The callers handle any exception with a
			// rollback.
			Quest.Progress("Καταχώρηση", bgPersist, null, this);
		}

		/// <summary>
		/// Deletes queued keys first and then writes each shown row's NewEntityCode to its stored
		/// row, skipping rows no longer stored. Progress is count*100/total: two deletions and
		/// three lines report 0, 20, 40, 60 and 80. With nothing to do, neither loop runs, so a
		/// zero total is never divided by.
		/// </summary>
		void bgPersist(object sender, DoWorkEventArgs args)
		{
			BackgroundWorker worker = (BackgroundWorker)sender;

			var lines = formModel.RelatedModelList("Lines");

			int total = lines.Count + recsToDelete.Count;
			int count = 0;

			foreach (PrimaryKey pk in recsToDelete)
			{
				worker.ReportProgress((count++) * 100 / total);

				Record rec = database.ImportBridge.LoadRec(pk);
				if (rec != null)
					rec.Delete();
			}

			foreach (ImportBridgeRec rec in lines)
			{
				worker.ReportProgress((count++) * 100 / total);

				PrimaryKey pk = rec.GetPrimaryKey();

				ImportBridgeRec existingRec = (ImportBridgeRec)database.ImportBridge.LoadRec(pk);
				if (existingRec != null)
				{
					existingRec.NewEntityCode = rec.NewEntityCode;
					existingRec.Update();
				}
			}
		}

		/// <summary>
		/// Prints the rows currently shown. Nothing prints if no output is selected.
		/// </summary>
		void print()
		{
			ImportBridgeReport report = new ImportBridgeReport(formModel);
			Executor executor = new Executor(report, database.Environment, database.PresetCriteria, this);
			EvriRio.Reports.Criteria.BaseCriteria criteria = report.CreateCriteria();
			ReportOutputInfo outputInfo = executor.SelectOutput(true);
			if (outputInfo == null)
				return;

			executor.Execute(criteria, outputInfo);
		}
	}

	/// <summary>
	/// Typed view over one bridge row. Each property reads or writes the field of the same name.
	/// </summary>
	public class ImportBridgeRec : Record
	{
		public ImportBridgeRec(Table table) : base(table)
		{
			// Starts the record with its fields reset.
			Clear();
		}

		public string ClassKey
		{
			get
			{
				return strField("CLASS_KEY");
			}
			set
			{
				setField("CLASS_KEY", value);
			}
		}

		public string EntryKey
		{
			get
			{
				return strField("ENTRY_KEY");
			}
			set
			{
				setField("ENTRY_KEY", value);
			}
		}

		public string ClassCaption
		{
			get
			{
				return strField("CLASS_CAPTION");
			}
			set
			{
				setField("CLASS_CAPTION", value);
			}
		}

		public string EntryCaption
		{
			get
			{
				return strField("ENTRY_CAPTION");
			}
			set
			{
				setField("ENTRY_CAPTION", value);
			}
		}

		public DateTime Date
		{
			get
			{
				return dateField("DATE");
			}
			set
			{
				setField("DATE", value);
			}
		}

		public string ExtraInfo
		{
			get
			{
				return strField("EXTRA_INFO");
			}
			set
			{
				setField("EXTRA_INFO", value);
			}
		}

		public string OldEntityCode
		{
			get
			{
				return strField("OLD_ENTITY_CODE");
			}
			set
			{
				setField("OLD_ENTITY_CODE", value);
			}
		}

		public string NewEntityCode
		{
			get
			{
				return strField("NEW_ENTITY_CODE");
			}
			set
			{
				setField("NEW_ENTITY_CODE", value);
			}
		}

		public string Content
		{
			get
			{
				return strField("CONTENT");
			}
			set
			{
				setField("CONTENT", value);
			}
		}
	}

	/// <summary>
	/// Report over the form's model, so it prints exactly the shown rows and filter values without
	/// querying again.
	/// </summary>
	class ImportBridgeReport : ReportBase
	{
		private IModel formModel = new ModelBase();

		public ImportBridgeReport(IModel importBridgeFormModel)
		{
			Caption = "Εγγραφές Γέφυρας Εισαγωγής";

			formModel = importBridgeFormModel;
		}

		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			DateTime dtFrom = Cv.ToDateTime(formModel["FROM_DATE"]);
			DateTime dtTo = Cv.ToDateTime(formModel["TO_DATE"]);

			bool showCustomers = QuarofenStr.Yes(formModel["SHOW_CUSTOMERS"]);
			bool showSales = QuarofenStr.Yes(formModel["SHOW_SALES"]);
			bool importedRecs = QuarofenStr.Yes(formModel["IMPORTED_RECS"]);
			bool abandonedRecs = QuarofenStr.Yes(formModel["ABANDONED_RECS"]);

			string s = string.Empty;

			if (showCustomers)
				s += "Πελάτες, ";

			if (showSales)
				s += "Πωλήσεις, ";

			// Removes the trailing separator. With both flags set the prefix reads "Πελάτες,
			// Πωλήσεις"; with neither, the caption starts with the space before the fixed text.
			if (s.EndsWith(", "))
				s = s.Substring(0, s.Length - 2);

			s += " Εισερχόμενες Εγγραφές από ";
			s += Cv.ToString(dtFrom);
			s += " έως ";
			s += Cv.ToString(dtTo);

			Caption = s;

			base.standardPageHeader(paginator);

			paginator.AddString("Ημ/νία", 10, HorizontalAlignment.Left);
			paginator.AddString("Πίνακας", 15, HorizontalAlignment.Left);
			paginator.AddString("Εγγραφή", 15, HorizontalAlignment.Left);
			paginator.AddString("Σχόλιο", 25, HorizontalAlignment.Left);
			paginator.AddString("Κατάσταση", 15, HorizontalAlignment.Left);
			paginator.AddString("Σφάλμα", 20, HorizontalAlignment.Left);
			paginator.LineFinished();
			paginator.SeparatorLine();
		}

		protected override void onRun(IReportPaginator paginator)
		{
			var lines = formModel.RelatedModelList("Lines");

			for (int i = 0; i < lines.Count; i++)
			{
				if (paginator.Canceled)
					return;

				// The loop runs only when lines.Count > 0, so this never divides by zero.
				paginator.NotifyProgress(i * 100 / lines.Count);

				IModel rec = lines[i];

				paginator.AddDate(Cv.ToDateTime(rec["DATE"]), 10);
				paginator.AddString(Cv.ToString(rec["CLASS_CAPTION"]), 15, HorizontalAlignment.Left);
				paginator.AddString(Cv.ToString(rec["ENTRY_CAPTION"]), 15, HorizontalAlignment.Left);
				paginator.AddString(Cv.ToString(rec["EXTRA_INFO"]), 25, HorizontalAlignment.Left);
				paginator.AddString(Cv.ToString(rec["IMPORT_STATUS_CAPTION"]), 15, HorizontalAlignment.Left);

				string ImportInfo = Cv.ToString(rec["IMPORT_INFO"]);

				// IMPORT_INFO of up to 20 characters fits the last column. Longer text leaves that
				// column empty and goes on a following line, prefixed " > " and 136 characters
				// wide.
				if (ImportInfo.Length <= 20)
					paginator.AddString(ImportInfo, 20, HorizontalAlignment.Left);
				paginator.LineFinished();
				if (ImportInfo.Length > 20)
				{
					paginator.AddString(" > " + ImportInfo, 136, HorizontalAlignment.Left);
					paginator.LineFinished();
				}
			}

			paginator.ReportFinished();
		}
	}

	public class ImportBridgeTable : Table
	{
		public ImportBridgeTable(DatabaseWithTables database) : base(database)
		{
			name = "importBridge";

			fields.Add("CLASS_KEY", "", FieldType.String, 20, 0);
			fields.Add("ENTRY_KEY", "", FieldType.String, 20, 0);
			fields.Add("CLASS_CAPTION", "", FieldType.String, 20, 0);
			fields.Add("ENTRY_CAPTION", "", FieldType.String, 20, 0);
			fields.Add("DATE", "", FieldType.Date, 10, 0);
			fields.Add("EXTRA_INFO", "", FieldType.String, 40, 0);
			fields.Add("OLD_ENTITY_CODE", "", FieldType.String, 10, 0);
			fields.Add("NEW_ENTITY_CODE", "", FieldType.String, 10, 0);
			// Holds the serialized FastText that importCustomer and importSale unserialize, up to
			// 1048576 bytes.
			fields.Add("CONTENT", "", FieldType.Blob, 1048576, 0);

			// The unique key is CLASS_KEY plus ENTRY_KEY, so each class and entry has at most one
			// bridge row.
			indexes.Add("pk", new string[] { "CLASS_KEY", "ENTRY_KEY" }, true);

			captionFieldNames = new string[] { "CLASS_CAPTION", "ENTRY_CAPTION" };

			lookupColumns.Add(new QuarofenGridColumn("CLASS_CAPTION", "Πίνακας", 20));
			lookupColumns.Add(new QuarofenGridColumn("ENTRY_CAPTION", "Εγγραφή", 20));
			lookupColumns.Add(new QuarofenGridColumn("DATE", "Ημ/νία", 10));
			lookupColumns.Add(new QuarofenGridColumn("EXTRA_INFO", "Πληροφορίες", 30));

			lookupOrder = "DATE DESC";
		}

		public override object Create()
		{
			return new ImportBridgeRec(this);
		}

		/// <summary>
		/// Builds the two-part primary key and uses the generic lookup, returning its result cast
		/// to ImportBridgeRec.
		/// </summary>
		public ImportBridgeRec LoadRec(string classKey, string entryKey)
		{
			PrimaryKey pk = new PrimaryKey();

			pk["CLASS_KEY"] = classKey;
			pk["ENTRY_KEY"] = entryKey;

			return (ImportBridgeRec)LoadRec(pk);
		}
	}
}

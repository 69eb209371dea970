/*
 * Loads every row of one database table into an editable grid and writes the grid back to the
 * table on commit. SetData must run first: it opens the driver, builds grid columns from the table
 * structure, creates the model whose "Lines" list the grid is bound to, then loads rows. The
 * filter and sort_by strings are shared state: they shape the SELECT in refreshData, and the
 * filter also limits the DELETE at commit. Replace, import, export, duplicate views and commit all
 * read or write the same "Lines" list. Commands come from the options button's context menu or
 * from function keys in the grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using EvriRio;
using EvriRio.DAL;

namespace DBU.Forms
{
	public class TableDataForm : QuarofenForm
	{
		private StatusBar statusBar1;
		private StatusBarPanel sbSort;
		private StatusBarPanel sbFilter;
		private StatusBarPanel sbRecords;
		private Panel panel1;
		private Button button1;

		QuarofenEnvironment environment;
		DatabaseName databaseName;
		string tableName;
		/// <summary>
		/// Database driver created in SetData; stays null if SetData never ran, which OnClosed
		/// checks.
		/// </summary>
		DatabaseDriver sql;
		/// <summary>
		/// Filled by prepareGridColumns; its field order is the index order used by every per-field
		/// array in this form.
		/// </summary>
		TableStructure tableStruct;
		QuarofenGrid grid;
		QuarofenGridColumnCollection gridColumns;
		/// <summary>
		/// Holds the "Lines" ModelList that the grid edits and that the commit writes back to the
		/// table.
		/// </summary>
		IModel model;

		/// <summary>
		/// Appended as raw SQL text after WHERE and ORDER BY; an empty string means that clause is
		/// left out.
		/// </summary>
		string filter = string.Empty;
		string sort_by = string.Empty;
		/// <summary>
		/// Passed by reference to the input box in onSql, so the last command typed is offered
		/// again next time.
		/// </summary>
		string sql_command = string.Empty;

		public TableDataForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent() {
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.sbSort = new System.Windows.Forms.StatusBarPanel();
			this.sbFilter = new System.Windows.Forms.StatusBarPanel();
			this.sbRecords = new System.Windows.Forms.StatusBarPanel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.button1 = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.sbSort)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbFilter)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbRecords)).BeginInit();
			this.SuspendLayout();
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 445);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
									this.sbSort,
									this.sbFilter,
									this.sbRecords});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(854, 22);
			this.statusBar1.TabIndex = 0;
			this.statusBar1.Text = "statusBar1";
			// 
			// sbSort
			// 
			this.sbSort.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.sbSort.Name = "sbSort";
			this.sbSort.Text = "Sort: ";
			this.sbSort.Width = 279;
			// 
			// sbFilter
			// 
			this.sbFilter.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.sbFilter.Name = "sbFilter";
			this.sbFilter.Text = "Filter:";
			this.sbFilter.Width = 279;
			// 
			// sbRecords
			// 
			this.sbRecords.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.sbRecords.Name = "sbRecords";
			this.sbRecords.Text = "Records:";
			this.sbRecords.Width = 279;
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.Location = new System.Drawing.Point(12, 41);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(830, 392);
			this.panel1.TabIndex = 1;
			// 
			// button1
			// 
			this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.button1.Location = new System.Drawing.Point(745, 8);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(97, 23);
			this.button1.TabIndex = 3;
			this.button1.Text = "Επιλογές";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// TableDataForm
			// 
			this.ClientSize = new System.Drawing.Size(854, 467);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.statusBar1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.MaximizeBox = true;
			this.MinimizeBox = true;
			this.Name = "TableDataForm";
			((System.ComponentModel.ISupportInitialize)(this.sbSort)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbFilter)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbRecords)).EndInit();
			this.ResumeLayout(false);
		}

		#region menu event handlers convenience

		void mnuRefresh_Click(object sender, EventArgs e)
		{
			refreshData();
		}

		void mnuReplace_Click(object sender, EventArgs e)
		{
			onReplace();
		}

		void mnuOrderBy_Click(object sender, EventArgs e)
		{
			onSort();
		}

		void mnuFilter_Click(object sender, EventArgs e)
		{
			onFilter();
		}

		void mnuExport_Click(object sender, EventArgs e)
		{
			onExport();
		}

		void mnuImport_Click(object sender, EventArgs e)
		{
			onImport();
		}

		void mnuLanguage_Click(object sender, EventArgs e)
		{
			onLanguage();
		}

		void mnuCommit_Click(object sender, EventArgs e)
		{
			onCommit();
		}

		void mnuColumns_Click(object sender, EventArgs e)
		{
			changeColumns();
		}

		#endregion

		/// <summary>
		/// Setup the data and connection to the database
		/// </summary>
		/// <param name="environment">The environment, for all the required information</param>
		/// <param name="databaseName">What database is active and structurally belong to him the <paramref name="tableName"/></param>
		/// <param name="tableName">The table that we want to make changes</param>
		public void SetData(QuarofenEnvironment environment, DatabaseName databaseName, string tableName) {
			this.environment = environment;
			this.databaseName = databaseName;
			this.tableName = tableName;

			// Order matters: the database must be open before postInit reads the table structure,
			// and postInit must create the model before refreshData dereferences it.
			this.sql = DatabaseDriver.Create(environment.Connection);
			sql.Connect();
			sql.OpenDatabase(databaseName);

			postInit();
			refreshData();
			// Default command offered by onSql, an UPDATE skeleton for the current table.
			sql_command = "UPDATE `" + tableName + "` SET ...";
		}

		protected override void OnClosed(EventArgs e) {
			base.OnClosed(e);

			// Guards against a form closed before SetData created the driver.
			if (this.sql != null) {
				sql.CloseDatabase();
				sql.Disconnect();
			}
		}

		void refreshData()
		{
			// With filter "id > 5" and sort_by "name", the command becomes SELECT * FROM `t` WHERE
			// id > 5 ORDER BY name.
			string sqlcmd = "SELECT * FROM `" + tableName + "`";
			if (filter.Length > 0) {
				sqlcmd += " WHERE " + filter;
			}
			if (sort_by.Length > 0) {
				sqlcmd += " ORDER BY " + sort_by;
			}

			// Query results go straight into the list the grid is bound to.
			ModelList t = (ModelList)model.RelatedModelList("Lines");

			// On failure the status bar keeps its old text and only the error message is shown.
			try {
				sql.ExecuteQuery(sqlcmd, ModelBase.DefaultFactory, t);
				sbSort.Text = "Ταξινόμηση: " + sort_by;
				sbFilter.Text = "Φίλτρο: " + filter;
				sbRecords.Text = model.RelatedModelList("Lines").Count + " εγγραφές";
			}
			catch (Exception e) {
				Quest.Inform("Σφάλμα κατά την φόρτωση των εγγραφών:\r\n" + e.Message, this);
				return;
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			// F1 anywhere on the form opens the options menu, as if the button had been clicked.
			if ((keyData == (Keys.F1))) {
				button1.PerformClick();
				return true;
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		void grid_KeyDown(object sender, KeyEventArgs e) {
			// Compares the full KeyData, so each Shift combination only matches with exactly Shift
			// held and no other modifier.
			if ((e.KeyData == (Keys.F5))) {
				refreshData();
			}
			else if ((e.KeyData == (Keys.F6))) {
				onReplace();
			}
			else if ((e.KeyData == (Keys.F7))) {
				onSort();
			}
			else if ((e.KeyData == (Keys.F8))) {
				onFilter();
			}
			else if ((e.KeyData == (Keys.F7 | Keys.Shift))) {
				onExport();
			}
			else if ((e.KeyData == (Keys.F8 | Keys.Shift))) {
				onImport();
			}
			else if ((e.KeyData == (Keys.F9))) {
				onSql();
			}
			else if ((e.KeyData == (Keys.F9 | Keys.Shift))) {
				onLanguage();
			}
		}

		/// <summary>
		/// We call this method after we set the scene
		/// </summary>
		void postInit()
		{
			// Also sets tableStruct as a side effect, which later commands depend on.
			gridColumns = prepareGridColumns();

			//
			// GRID
			//

			this.grid = new QuarofenGrid();
			// Binds the grid to the model key "Lines", the same key set on the model below.
			grid.AttributeName = "Lines";
			grid.ModelFactory = ModelBase.DefaultFactory;
			grid.Location = new System.Drawing.Point(8, 8);
			grid.Dock = System.Windows.Forms.DockStyle.Fill;
			grid.AllowAppend = true;
			grid.AllowEdit = true;
			grid.AllowDelete = true;
			grid.AllowMoveRow = true;
			grid.AllowSelectMany = true;
			grid.KeyDown += grid_KeyDown;
			grid.Columns.AddRange(gridColumns);
			panel1.Controls.Add(grid);
			// The model is created with an empty "Lines" list before binding, so the grid starts
			// empty until refreshData fills it.
			model = new ModelBase();
			model["Lines"] = new ModelList();
			grid.Bind(model);

			Text = environment.Connection + ": " + databaseName + ": " + tableName;
		}

		/// <summary>
		/// Create and set up the columns in grid from the table structure
		/// </summary>
		/// <returns></returns>
		QuarofenGridColumnCollection prepareGridColumns()
		{
			// Reads the column list from the open database; the grid columns and all later
			// per-field loops follow this order.
			tableStruct = sql.GetTableStructure(tableName);

			QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
			foreach (FieldStructure field in tableStruct.Fields) {
				// Defaults for a field: width 1, fraction -1 and left alignment, changed below by
				// field type.
				int char_width = 1;
				int fraction = -1;
				HorizontalAlignment align = HorizontalAlignment.Left;
				if (field.Type == FieldType.Date) {
					char_width = 10;
				}
				else if (field.Type == FieldType.Numeric) {
					char_width = field.Len;
					align = HorizontalAlignment.Right;
				}
				else if (field.Type == FieldType.String || field.Type == FieldType.Blob) {
					char_width = field.Len;
					// Very long text or blob fields (over 100) are shown 10 wide instead of their
					// declared length.
					if (char_width > 100) {
						char_width = 10;
					}
				}
				else {
					// An unknown type only shows a message; the field still gets a column with the
					// default width.
					Quest.Inform("Unknown field type : " + field.Type, this);
				}
				// The first call takes the header length plus one and the current width as bounds,
				// the second 2 and 60, so width depends on both the field length and the header
				// length.
				char_width = QuarofenMath.InRange(char_width, field.Name.Length + 1, char_width);
				char_width = QuarofenMath.InRange(char_width, 2, 60);
				QuarofenGridColumn col = new QuarofenGridColumn(field.Name, field.Name, char_width, fraction, align);
				columns.Add(col);
			}

			return columns;
		}

		/// <summary>
		/// Opiton
		/// : Replace πεδίου
		/// </summary>
		void onReplace()
		{
			// Field names in table order; the index chosen in the list maps back into this array.
			string[] v = new string[tableStruct.Fields.Count];
			for (int i = 0; i < tableStruct.Fields.Count; i++) {
				v[i] = tableStruct.Fields[i].Name;
			}

			int r = Quest.SelectOne(v, "Replace πεδίου", 0, this.FindForm());
			if (r == -1) {
				return;
			}

			string b = string.Empty;
			if (!Quest.InputBox("Τιμή πεδίου ή =ΟΝΟΜΑ_ΠΕΔΙΟΥ", ref b, 40, this.FindForm())) {
				return;
			}

			foreach (IModel row in model.RelatedModelList("Lines")) {
				// A value starting with "=" copies another field of the same row, so "=NAME" puts
				// each row's NAME, as a string, into the chosen field. Other text, even empty, is
				// written as is to every row. Changes stay in the grid until commit.
				if (b.StartsWith("=")) {
					row[v[r]] = Cv.ToString(row[b.Substring(1)]);
				}
				else {
					row[v[r]] = b;
				}
			}
		}

		/// <summary>
		/// Option
		/// : Sort όνομα πεδίου
		/// </summary>
		void onSort()
		{
			string[] v = new string[tableStruct.Fields.Count];
			for (int i = 0; i < tableStruct.Fields.Count; i++) {
				v[i] = tableStruct.Fields[i].Name;
			}

			// Preselects the current sort field; Array.IndexOf gives -1 if that name is not among
			// the fields.
			int n = 0;
			if (sort_by.Length > 0) {
				n = Array.IndexOf(v, sort_by);
			}

			int j = Quest.SelectOne(v, "Ταξινόμηση", n, this.FindForm());
			if (j == -1) {
				return;
			}

			// Only one field is sorted on, with no direction given.
			sort_by = v[j];
			refreshData();
		}

		/// <summary>
		/// Option
		/// : Apply new filter
		/// </summary>
		void onFilter()
		{
			// The filter is edited in place; after confirmation the rows are reloaded under it.
			if (!Quest.InputBox("Φίλτρο (έκφραση SQL)", ref filter, 40, this.FindForm())) {
				return;
			}

			refreshData();
		}

		/// <summary>
		/// Option
		/// : Execute SQL command
		/// </summary>
		void onSql()
		{
			Form frm = this.FindForm();
			// Asks first because the reload at the end replaces the grid rows with fresh data from
			// the database, dropping unsaved edits.
			if (!Quest.Confirm("Οι αλλαγές θα χαθούν. Είστε σίγουρος;", frm)) {
				return;
			}

			if (!Quest.InputBox("Εντολή SQL", ref sql_command, 100, frm)) {
				return;
			}

			string a = "Προσοχή! Η εργασία δεν μπορεί να αναιρεθεί!\r\nΕίστε σίγουρος;";
			if (!Quest.Confirm(a, frm)) {
				return;
			}

			// The command runs in a transaction that is rolled back if it throws, so a failed
			// command leaves nothing applied; after commit the grid is reloaded.
			sql.BeginTransaction();
			// error handling
			try {
				sql.ExecuteNonQuery(sql_command);
			}
			catch (Exception e) {
				sql.RollbackTransaction();
				Quest.Inform("Σφάλμα κατά την εκτέλεση!\r\n" + e.Message, frm);
				return;
			}
			sql.CommitTransaction();
			refreshData();
		}

		/// <summary>
		/// Option
		/// : Produce export file CSV or XML
		/// </summary>
		void onExport()
		{
			Form frm = this.FindForm();
			int k = Quest.SelectOne(new string[]{
			"Comma Separated Values (CSV)",
			"Extensible Markup Language (XML)"},
			                       "PerformExport: Μορφή αρχείου;", 0, frm);
			if (k == -1) {
				return;
			}

			SaveFileDialog dlg = new SaveFileDialog();
			// Index 0 picks CSV and 1 picks XML, both for the dialog filter and for the writer
			// below.
			string s = k == 0 ? "Αρχεία CSV (*.csv)|*.csv" : "Αρχεία XML (*.xml)|*.xml";
			dlg.FileName = tableName;
			dlg.Filter = s + "|Ολα τα αρχεία|*.*";
			if (dlg.ShowDialog(frm) != DialogResult.OK) {
				return;
			}
			// error handling
			try {
				ImportExportBase e;
				if (k == 0) {
					e = new ImportExportCsv();
				}
				else {
					e = new ImportExportXml();
				}
				e.OpenExport(dlg.FileName, Encoding.UTF8);

				// One dictionary is reused and cleared for each row; keys follow table field
				// order, and values come from the grid, so unsaved edits are exported too.
				Dictionary<string, object> rec = new Dictionary<string, object>();
				foreach (IModel row in model.RelatedModelList("Lines")) {
					rec.Clear();
					for (int i = 0; i < tableStruct.Fields.Count; i++) {
						string f = tableStruct.Fields[i].Name;
						rec.Add(f, row[f]);
					}
					e.Write(rec);
				}
				// Close is only reached when every write succeeded; an exception goes to the
				// message in the catch.
				e.Close();
			}
			catch (Exception ex) {
				Quest.Inform("Σφάλμα κατά την διαδικασία:\r\n" + ex.Message, frm);
			}
		}

		/// <summary>
		/// Option
		/// : Ask the file type, location and number of records or zero
		/// </summary>
		void onImport()
		{
			Form frm = this.FindForm();
			int k = Quest.SelectOne(new string[]{
			"Comma Separated Values (CSV)",
			"Extensible Markup Language (XML)"},
			                       "PerformImport: Μορφή αρχείου;", 0, frm);
			if (k == -1) {
				return;
			}

			OpenFileDialog dlg = new OpenFileDialog();
			string h = k == 0 ? "Αρχεία CSV (*.csv)|*.csv" : "Αρχεία XML (*.xml)|*.xml";
			dlg.Filter = h + "|Ολα τα αρχεία|*.*";
			if (dlg.ShowDialog(frm) != DialogResult.OK) {
				return;
			}
			// error handling
			try {
				// Answering yes clears the grid rows before import; answering no appends the
				// imported rows to the existing ones.
				if (Quest.Confirm("Να σβηστούν οι υπάρχουσες εγγραφές;", frm)) {
					model.RelatedModelList("Lines").Clear();
				}

				ImportExportBase imx;
				if (k == 0) {
					imx = new ImportExportCsv();
				}
				else {
					imx = new ImportExportXml();
				}
				imx.OpenImport(dlg.FileName, Encoding.UTF8);

				Dictionary<string, string> rec = null;
				// Reads until the reader returns null.
				while ((rec = imx.Read()) != null) {
					IModel row = new ModelBase();
					for (int i = 0; i < tableStruct.Fields.Count; i++) {
						string fld = tableStruct.Fields[i].Name;
						// Only keys that match a table field name are copied, as strings; missing
						// fields stay unset in the new row.
						if (rec.ContainsKey(fld)) {
							row[fld] = rec[fld];
						}
					}
					// Imported rows live only in the grid until they are committed.
					model.RelatedModelList("Lines").Add(row);
				}
				imx.Close();
			}
			catch (Exception ex) {
				Quest.Inform("Σφάλμα κατά την διαδικασία\r\n" + ex.Message, frm);
			}
		}

		/// <summary>
		/// Option
		/// : Visulaize the current field with the given case. Plus inform about keyboard Latin, Greek or neutral
		/// </summary>
		void onLanguage()
		{
			ModelList rows = model.RelatedModelList("Lines");
			// Returns quietly when there are no rows or the current cell lies outside the loaded
			// rows or grid columns.
			if (rows == null || rows.Count == 0 || grid.CurrentRowNo >= rows.Count) {
				return;
			}
			if (grid.CurrentColNo >= gridColumns.Count) {
				return;
			}

			// The current column index is looked up in gridColumns, which has the same order as
			// the grid's columns.
			string field = gridColumns[grid.CurrentColNo].AttributeName;
			string value = Cv.ToString(rows[grid.CurrentRowNo][field]);
			if (value == null || value.Length == 0) {
				Quest.Inform("Το πεδίο δεν έχει τιμή", this.FindForm());
				return;
			}

			// English/Latin characters
			string latin = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
			// Greek characters
			string greek = "ΑΒΓΔΕΖΗΘΙΚΛΜΝΞΟΠΡΣΤΥΦΧΨΩαβγδεζηθικλμνξοπρστυφχψωΆάΈέΉήΊίΌόΎύΏώΪϊΫϋς";

			bool has_latin = false;
			bool has_greek = false;
			string mask = string.Empty;
			// Builds a mask with one mark per character: "A" for a Latin letter, "ε" for a Greek
			// one, "_" for anything else, so "Ab1" gives "AA_".
			foreach (char chr in value) {
				if (latin.IndexOf(chr) != -1) {
					has_latin = true;
					mask += "A";
				}
				else if (greek.IndexOf(chr) != -1) {
					has_greek = true;
					mask += "ε";
				}
				else {
					mask += "_";
				}
			}

			string msg = string.Empty;
			msg += "Πεδίο:    \"" + value + "\"\r\n";
			msg += "Πεζά:     \"" + value.ToLower() + "\"\r\n";
			msg += "Κεφαλαία: \"" + value.ToUpper() + "\"\r\n";
			// The mask is shown only when Latin and Greek letters are mixed in the same value.
			if (has_latin && has_greek) {
				msg += "Και Ελληνικά και Αγγλικά (μάσκα: " + mask + ")";
			}
			else if (has_latin) {
				msg += "Αγγλικά";
			}
			else if (has_greek) {
				msg += "Ελληνικά";
			}
			else {
				msg += "Χωρίς γράμματα";
			}
			Quest.Inform(msg, this.FindForm());
		}

		/// <summary>
		/// Visualize data from databse with duplicate key records
		/// </summary>
		void onDuplicates()
		{
			// Checklist rows with "fieldname" and "participate" entries, all unchecked at first,
			// for choosing the fields that make a record unique.
			ModelList allfields = new ModelList();
			for (int i = 0; i < tableStruct.Fields.Count; i++) {
				IModel row = new ModelBase();
				row["fieldname"] = tableStruct.Fields[i].Name;
				row["participate"] = false;
				allfields.Add(row);
			}

			if (!Quest.SelectMany("Επιλογή πεδίων μοναδικότητας", allfields, "fieldname", "participate", this)) {
				return;
			}

			List<string> checkfields = new List<string>();
			foreach (IModel row in allfields) {
				if (Cv.ToBool(row["participate"])) {
					checkfields.Add(Cv.ToString(row["fieldname"]));
				}
			}

			// For chosen fields A and B this gives SELECT *, COUNT(*) AS C FROM t GROUP BY A, B
			// HAVING C > 1, listing each repeated key once with its count in C.
			StringBuilder sql = new StringBuilder();
			sql.Append("SELECT *, COUNT(*) AS C FROM " + tableStruct.Name);
			sql.Append(" GROUP BY " + string.Join(", ", checkfields));
			sql.Append(" HAVING C > 1");

			ModelList rows = new ModelList();
			try {
				this.sql.ExecuteQuery(sql.ToString(), ModelBase.DefaultFactory, rows);
			}
			catch (Exception e) {
				Quest.Inform("Σφάλμα κατά την φόρτωση των εγγραφών:\r\n" + e.Message, this);
				return;
			}
			if (rows.Count == 0) {
				Quest.Inform("Δεν βρέθηκαν διπλές εγγραφές με αυτά τα κριτήρια", this);
				return;
			}

			// The result window shows the chosen fields plus the count column C.
			QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
			foreach (string s in checkfields) {
				columns.Add(new QuarofenGridColumn(s, s, 12));
			}
			columns.Add(new QuarofenGridColumn("C", "Πλήθος", 12));

			ShowModelListForm frm = new ShowModelListForm("Διπλές εγγραφές", rows, columns);
			frm.ShowDialog(this);
		}

		/// <summary>
		/// Kyboard neutral duplicates listing
		/// </summary>
		void onDuplicatesKbNeutral()
		{
			ModelList allfields = new ModelList();
			for (int i = 0; i < tableStruct.Fields.Count; i++) {
				IModel row = new ModelBase();
				row["fieldname"] = tableStruct.Fields[i].Name;
				row["participate"] = false;
				allfields.Add(row);
			}

			if (!Quest.SelectMany("Επιλογή πεδίων μοναδικότητας", allfields, "fieldname", "participate", this)) {
				return;
			}

			List<string> checkfields = new List<string>();
			foreach (IModel row in allfields) {
				if (Cv.ToBool(row["participate"])) {
					checkfields.Add(Cv.ToString(row["fieldname"]));
				}
			}

			// take rows
			string cmd0 = "SELECT " + string.Join(", ", checkfields) +
				" FROM " + tableStruct.Name;

			ModelList rows = new ModelList();
			try {
				// Loads only the chosen fields, so each loaded row's property names are exactly
				// those fields.
				sql.ExecuteQuery(cmd0, ModelBase.DefaultFactory, rows);
			}
			catch (Exception e) {
				Quest.Inform("Σφάλμα κατά την φόρτωση των εγγραφών:\r\n" + e.Message, this);
				return;
			}

			// organize
			List<kbNeutralDuplicates> matches = new List<kbNeutralDuplicates>();
			foreach (ModelBase row in rows) {
				string[] fields = row.GetPropertiesNames();
				string key = "";
				foreach (string s in fields) {
					// The key joins each value, put through KeyboardNeutral, with a "|" after
					// each, so values "X" and "1" give the neutral form of "X", then "|1|".
					key += QuarofenStr.KeyboardNeutral(Cv.ToString(row[s])) + "|";
				}
				// Linear search over the groups found so far; each new key starts a group.
				kbNeutralDuplicates idpl = matches.Find(d => d.Key == key);
				if (idpl == null) {
					idpl = new kbNeutralDuplicates();
					idpl.Key = key;
					matches.Add(idpl);
				}
				idpl.Rows.Add(row);
			}
			// Groups with a single row are not duplicates and are removed; i-- keeps the index on
			// the element that moved into the removed slot.
			for (int i = 0; i < matches.Count; i++) {
				if (matches[i].Rows.Count <= 1) {
					matches.RemoveAt(i);
					i--;
				}
			}

			// view
			StringBuilder sb = new StringBuilder();
			if (matches.Count == 0) {
				sb.AppendLine("Δεν βρέθηκαν διπλές εγγραφές με 'ίδιες' τιμές ανεξαρτήτως πληκτρολογίου");
			}
			else {
				sb.AppendLine("Βρέθηκαν " + matches.Count + " διπλότυπα με 'ίδιες' τιμές ανεξαρτήτως πληκτρολογίου");
				sb.AppendLine();
				// The header comes from the first matching row; all rows share the same fields
				// because they come from one query.
				string[] fld_names = matches[0].Rows[0].GetPropertiesNames();
				sb.AppendLine(string.Join(",  ", fld_names));
				sb.AppendLine();

				foreach (kbNeutralDuplicates idpl in matches) {
					string[] valuesInRecord = new string[fld_names.Length];
					foreach (ModelBase row in idpl.Rows) {
						for (int p = 0; p < row.PropertiesCount; p++) {
							valuesInRecord[p] = Cv.ToString(row[fld_names[p]]);
						}
						string pass1 = string.Join(",  ", valuesInRecord);
						// Each row is printed once as is and once in lower case, so values that
						// differ only by letter case can be compared.
						sb.AppendLine(pass1 + "    (" + pass1.ToLower() + ")");
					}
					sb.AppendLine("");
				}
			}

			string emsg = sb.ToString();
			Quest.MemoEdit("Διπλές εγγραφές ανεξαρτήτως πληκτρολογίου", ref emsg, this, true);
		}

		/// <summary>
		/// One group of rows sharing the same keyboard-neutral key.
		/// </summary>
		class kbNeutralDuplicates
		{
			public List<ModelBase> Rows = new List<ModelBase>();
			public string Key;
		}

		protected override void onCommit()
		{
			// Runs bgCommitData with a progress display, then reloads the rows from the database.
			Quest.Progress("Καταχώρηση αλλαγών", bgCommitData, null, this.FindForm());
			refreshData();
		}

		/// <summary>
		/// Replaces the table content under the current filter with the grid rows inside one
		/// transaction: it deletes the rows the filter selects, or all rows if there is no filter,
		/// then inserts every grid row. Rows outside the filter were never loaded and are not
		/// deleted. Any exception rolls back and is thrown again.
		/// </summary>
		void bgCommitData(object sender, DoWorkEventArgs args)
		{
			BackgroundWorker w = (BackgroundWorker)sender;

			// start
			sql.BeginTransaction();

			try {
				w.ReportProgress(0, "Διαγραφή παλαιών εγγραφών");
				string s0 = "DELETE FROM `" + tableName + "`";
				if (filter.Length > 0) {
					s0 += " WHERE " + filter;
				}
				sql.ExecuteNonQuery(s0);

				int kol = 0;
				foreach (IModel row in model.RelatedModelList("Lines")) {
					string[] vec0 = new string[tableStruct.Fields.Count];
					string[] values = new string[tableStruct.Fields.Count];
					for (int i = 0; i < tableStruct.Fields.Count; i++) {
						FieldStructure fld = tableStruct.Fields[i];
						object v0 = row[fld.Name];
						string pass1 = string.Empty;
						if (fld.Type == FieldType.Numeric) {
							// Numeric fields with decimals go through decimal conversion; all
							// other numerics are formatted as whole numbers.
							if (tableStruct.Fields[i].Decimals > 0) {
								decimal pass2 = Cv.ToDecimal(v0);
								pass1 = sql.FormatDecimal(pass2);
							}
							else {
								long pass3 = Cv.ToInteger(v0);
								pass1 = sql.FormatDecimal(pass3);
							}
						}
						else if (fld.Type == FieldType.Date) {
							string pass4 = Cv.ToString(v0);
							// A 10-character value with dashes at positions 4 and 7 is quoted as
							// is. An 8-character value with dashes at 2 and 5 is converted and
							// formatted by the driver. An empty value becomes the literal
							// '0000-00-00'. Anything else is converted from its string.
							if (pass4.Length == 10 && pass4[4] == '-' && pass4[7] == '-') {
								pass1 = "'" + pass4 + "'";
							}
							else if (pass4.Length == 8 && pass4[2] == '-' && pass4[5] == '-') {
								pass1 = sql.FormatDate(Cv.ToDateTime(v0));
							}
							else if (pass4.Length == 0) {
								pass1 = "'0000-00-00'";
							}
							else {
								pass1 = sql.FormatDate(Cv.ToDateTime(pass4));
							}
						}
						else if (fld.Type == FieldType.String || fld.Type == FieldType.Blob) {
							string pass5 = Cv.ToString(v0);
							pass1 = sql.FormatString(pass5);
						}
						else {
							Quest.Inform("Unknown field type : " + fld.Type, this.FindForm());
						}
						vec0[i] = fld.Name;
						values[i] = pass1;
					}
					kol++;
					// Progress is a percentage of rows done: the 3rd of 12 rows reports 3 * 100 /
					// 12 = 25.
					w.ReportProgress(kol * 100 / model.RelatedModelList("Lines").Count, "Εισαγωγή εγγραφών");
					// insert records
					s0 = "INSERT INTO `" + tableName + "`";
					// Column names and values are filled at the same index, so each value lines up
					// with its column.
					s0 += " (`" + string.Join("`, `", vec0) + "`)";
					s0 += " VALUES (" + string.Join(", ", values) + ")";
					sql.ExecuteNonQuery(s0);
				}
				sql.CommitTransaction();
			}
			catch (Exception e) {
				sql.RollbackTransaction();
				throw e;
			}
		}

		void changeColumns()
		{
			ModelList cols = new ModelList();
			// Checklist row i stands for grid column i; the loop below depends on that index match
			// to set visibility back.
			for (int i = 0; i < grid.Columns.Count; i++) {
				IModel row = new ModelBase();
				row["caption"] = grid.Columns[i].Caption;
				row["visible"] = grid.Columns[i].Visible;
				cols.Add(row);
			}

			if (!Quest.SelectMany("Επιλογή στηλών", cols, "caption", "visible", this)) {
				return;
			}

			for (int i = 0; i < grid.Columns.Count; i++) {
				grid.Columns[i].Visible = Cv.ToBool(cols[i]["visible"]);
			}
		}

		/// <summary>
		/// Show up the context menu of the options
		/// </summary>
		void button1_Click(object sender, EventArgs e)
		{
			// The menu is rebuilt on every click and shown just below the button.
			ContextMenu menu = new ContextMenu();
			menu.MenuItems.Add("Ανανέωση\tF5", (o, a) => {
				refreshData();
			});
			menu.MenuItems.Add("Replace\tF6", (o, a) => {
				this.onReplace();
			});
			menu.MenuItems.Add("Ταξινόμηση\tF7", (o, a) => {
				this.onSort();
			});
			menu.MenuItems.Add("Φίλτρο\tF8", (o, a) => {
				this.onFilter();
			});
			menu.MenuItems.Add("-");
			menu.MenuItems.Add("Στήλες", (o, a) => {
				this.changeColumns();
			});
			menu.MenuItems.Add("Εξαγωγή", (o, a) => {
				this.onExport();
			});
			menu.MenuItems.Add("Εισαγωγή", (o, a) => {
				this.onImport();
			});
			menu.MenuItems.Add("Γλώσσα πεδίου\tSh+F9", (o, a) => {
				this.onLanguage();
			});
			menu.MenuItems.Add("Διπλές εγγραφές", (o, a) => {
				this.onDuplicates();
			});
			menu.MenuItems.Add("Διπλές εγγραφές ανεξαρτήτως πληκτρολογίου", (o, a) => {
				this.onDuplicatesKbNeutral();
			});
			menu.MenuItems.Add("-");
			menu.MenuItems.Add("Καταχώρηση\tF10", (o, a) => {
				this.PerformCommit();
			});

			menu.Show(button1, new System.Drawing.Point(0, button1.Height));
		}
	}
}

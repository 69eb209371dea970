/*
 * Opens an SQLite file, lists its table names in a read-only grid, and opens other forms for the
 * selected table. SetData must be called after construction. It turns the file path into a
 * connection and a database name, opens the driver, then builds and binds the grid model before
 * filling it. Row actions check the grid's current row index against the same "rows" list. They
 * pass the shared environment and database name to the new forms rather than this form's driver.
 * OnClosed closes the driver only if SetData created it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using EvriRio;
using EvriRio.DAL;

namespace DBU.Forms
{
	class DatabaseForm : QuarofenForm
	{
		private StatusBar statusBar1;
		
		/// <summary>
		/// Built in SetData and handed to every form opened from here; its Connection only carries
		/// the folder of the file.
		/// </summary>
		QuarofenEnvironment environment;
		DatabaseName databaseName;
		
		/// <summary>
		/// Stays null until SetData runs, which is why OnClosed checks it.
		/// </summary>
		DatabaseDriver sql;
		IModel model;
		QuarofenGrid grid;

	#region konstruktor InitializeComponent
		public DatabaseForm()
		{
			InitializeComponent();
		}
	
		void InitializeComponent()
		{
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.SuspendLayout();
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 361);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Size = new System.Drawing.Size(290, 22);
			this.statusBar1.TabIndex = 0;
			this.statusBar1.Text = "statusBar1";
			// 
			// DatabaseForm
			// 
			this.ClientSize = new System.Drawing.Size(290, 383);
			this.Controls.Add(this.statusBar1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.MaximizeBox = true;
			this.MinimizeBox = true;
			this.Name = "DatabaseForm";
			this.ResumeLayout(false);

		}
		#endregion

		void mnuOpenTable_Click(object sender, EventArgs e)
		{
			onOpenTable();
		}
		void mnuTableStructure_Click(object sender, EventArgs e)
		{
			onTableStructure();
		}
		void mnuDatabaseInfo_Click(object sender, EventArgs e)
		{
			onDatabaseInfo();
		}
		void mnuVersionNumber_Click(object sender, EventArgs e)
		{
			onVersionNumber();
		}
		void mnuConsole_Click(object sender, EventArgs e)
		{
			openConsole();
		}
		
		/// <summary>
		/// For a path such as C:\data\shop.db, FilesPath becomes C:\data and the database name
		/// becomes shop, so the folder and the base name together locate the file. The driver must
		/// connect before OpenDatabase. postInit must run before refreshData, because refreshData
		/// writes into the model that postInit creates.
		/// </summary>
		public void SetData(string sqlite_filename)
		{
			this.Text = sqlite_filename;
			
			environment = new QuarofenEnvironment();
			environment.Connection = new ConnectionPoint();
			environment.Connection.ConnectionType = ConnectionType.SQLite;
			environment.Connection.FilesPath = Path.GetDirectoryName(sqlite_filename);
			
			sql = DatabaseDriver.Create(environment.Connection);
			sql.Connect();
			
			databaseName = new DatabaseName();
			databaseName.Name = Path.GetFileNameWithoutExtension(sqlite_filename);
			sql.OpenDatabase(databaseName);
			
			postInit();
			refreshData();
		}
		
		/// <summary>
		/// Without SetData the driver is never created, so closing must not touch it.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			if (sql != null) {
				sql.CloseDatabase();
				sql.Disconnect();
			}
		}
		
		void postInit()
		{
			SetSize(20, 40);
			var cols = new QuarofenGridColumnCollection();
			cols.Add(new QuarofenGridColumn("name", "Ονομα πίνακα", 20));
			// The grid reads the "rows" list of the bound model, and its single column shows each
			// row's "name" value.
			grid = Grid(3, 1, 17, 40, "rows", cols, ModelBase.DefaultFactory);
			grid.ReadOnly = true;
			
			PopupMenuButton(1, 29, 12, "Επιλογές");

			model = new ModelBase();
			model["rows"] = new ModelList();
			// Binding comes after "rows" is set, so the grid finds the list when it binds.
			this.Bind(model);
		}
		
		/// <summary>
		/// Enter opens the table's data and Ctrl+U its structure; returning false leaves every
		/// other key unhandled here.
		/// </summary>
		protected override bool onProcessCmdKey(Keys keyData)
		{
			if (keyData == Keys.Enter) {
				onOpenTable();
				return true;
			}
			
			if (keyData == (Keys.Control | Keys.U)) {
				onTableStructure();
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Rebuilds the list from scratch on each call, so repeated calls never duplicate rows;
		/// three tables give three rows and a count of 3 in the status bar.
		/// </summary>
		void refreshData()
		{
			var tables = sql.GetTablesNames();
			var rows = model.RelatedModelList("rows");
			rows.Clear();
			foreach (var name in tables) {
				var row = new ModelBase();
				row["name"] = name;
				rows.Add(row);
			}
			
			statusBar1.Text = rows.Count.ToString() + " πίνακες";
		}
		
		void onOpenTable()
		{
			ModelList rows = model.RelatedModelList("rows");

			int currentRow = grid.CurrentRowNo;
			// With an empty list or no selected row, the index falls outside the list and the
			// action silently does nothing.
			if (currentRow < 0 || currentRow >= rows.Count) return;
			
			string tableName = Cv.ToString(rows[currentRow]["name"]);
			
			// άνοιγμα φόρμας πινάκων
			TableDataForm form = new TableDataForm();
			form.SetData(environment, databaseName, tableName);
			// The child joins the same MDI parent; with none it opens as a separate window.
			form.MdiParent = this.MdiParent;
			form.Show();
		}
		void onTableStructure()
		{
			ModelList rows = model.RelatedModelList("rows");

			int currentRow = grid.CurrentRowNo;
			if (currentRow < 0 || currentRow >= rows.Count) return;
			
			string tableName = Cv.ToString(rows[currentRow]["name"]);
			
			// άνοιγμα φόρμας πινάκων
			TableStructureForm form = new TableStructureForm();
			form.SetData(environment, databaseName, tableName);
			form.MdiParent = this.MdiParent;
			form.Show();
		}
		void onDatabaseInfo()
		{
			var rows = new ModelList();
			var cols = new QuarofenGridColumnCollection();
			
			// The driver fills both the rows and the columns that describe them, and the result is
			// shown modally.
			sql.GetDatabaseGeneralInfo(rows, cols);
			var f = new ShowModelListForm("Πληροφορίες", rows, cols);
			f.ShowDialog(this);
		}
		void onVersionNumber()
		{
			int version = sql.GetUserVersion();
			string s = version.ToString();
			// Cancel leaves the stored version untouched.
			if (!Quest.InputBox("Αριθμός έκδοσης", ref s, 4, this, false)) return;
			version = Cv.ToInteger(s);
			sql.SetUserVersion(version);
			// Reads the version back rather than echoing the typed value, so the message shows
			// what the database now holds.
			Quest.Inform("Η έκδοση της βάσης πλέον είναι " + sql.GetUserVersion().ToString(), this, null);
		}
		void openConsole()
		{
			SqliteConsoleForm f = new SqliteConsoleForm();
			f.SetData(environment, databaseName);
			
			// A form outside an MDI parent opens the console modally; otherwise the console
			// becomes another MDI child.
			if (this.MdiParent == null)
				f.ShowDialog(this);
			else {
				f.MdiParent = this.MdiParent;
				f.Show();
			}
		}
		
		protected override void getPopupMenuItems(Menu.MenuItemCollection items)
		{
			items.Add("Πληροφορίες βάσης", (o, a) => onDatabaseInfo());
			items.Add("Αριθμός έκδοσης", (o, a) => onVersionNumber());
			items.Add("Κονσόλα SQL", (o, a) => openConsole());
			// A "-" entry adds a separator between the database items and the table items.
			items.Add("-");
			items.Add("Ανοιγμα πίνακα", (o, a) => onOpenTable());
			items.Add("Δομή πίνακα", (o, a) => onTableStructure());
		}
	}
}

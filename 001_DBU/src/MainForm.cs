/*
 * Runs the main MDI window of a database browser. Once the form is shown, it asks for a connection
 * and builds a navigation tree: companies, then years, then databases, with databases that have
 * neither company nor year at the root. A database's tables load when its node is activated. Each
 * table node carries a tableTag that menus use to open the data or the structure, or to copy,
 * rename or drop the table, after which the table list is reloaded. Database work opens its own
 * DatabaseDriver from environment.Connection and releases it afterwards. Files chosen through Open
 * are shown in child windows: .db files as databases, and DBF, Excel or CSV files as read-only
 * grids.
 */
namespace DBU
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Linq;

	using EvriRio;
	using EvriRio.DAL;
	
	public class MainForm : Form
	{
		/// <summary>
		/// Created in onStartup. Its Connection is read whenever a DatabaseDriver is created, and
		/// the object itself is passed to the table, structure and console windows.
		/// </summary>
		private QuarofenEnvironment environment;

		/// <summary>
		/// Owns the image list and main menu, which Dispose releases with it.
		/// </summary>
		private IContainer components;
		/// <summary>
		/// Holds three kinds of node, told apart by Tag: null for company and year folders,
		/// DatabaseName for databases, and tableTag for tables.
		/// </summary>
		private TreeView navigationTree;
		private Splitter splitter1;
		private MainMenu mainMenu1;
		private MenuItem menuItem1;
		private MenuItem menuExit;
		private MenuItem menuItem3;
		private MenuItem mnuRefreshTree;
		private ImageList imageList1;
		private MenuItem menuItem4;
		private MenuItem mnuHelpAbout;
		private StatusBar statusBar1;
		private MenuItem mnuOpenTable;
		private MenuItem mnuOpenConsole;
		private MenuItem menuItem10;
		private MenuItem menuItem5;
		private MenuItem mnuTableStructure;
		private MenuItem mnuFocusTree;
		private MenuItem mnuWindowClose;
		private MenuItem mnuVersionNumber;
		private MenuItem mnuOpen;
		private MenuItem menuItem8;
		private MenuItem mnuAnalyzeFastText;
		private MenuItem menuItem6;

		/// <summary>
		/// Identifies a table for the tree node and its context menu. Only the copies built in
		/// getTableContextMenu set node. The tree node's own tag leaves node null, so the handlers
		/// that reload siblings through node.Parent must read the menu item's tag.
		/// </summary>
		private struct tableTag
		{
			public TreeNode node;
			public DatabaseName databaseName;
			public string tableName;
		}

		public MainForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Returns false when no connection is picked, which makes OnShown close the window. The
		/// handler is attached before Connection is assigned, so any change event raised by that
		/// assignment reaches the status bar.
		/// </summary>
		private bool onStartup()
		{
			environment = new QuarofenEnvironment();
			environment.ConnectionChanged += new EventHandler(environment_ConnectionChanged);
			
			var pt = QuarofenUi.SelectAndConnectToConnection(this);
			if (pt == null)
			{
				return false;
			}
			environment.Connection = pt;

			refreshTree();

			return true;
		}
		
		/// <summary>
		/// Shows the connection's title, or clears the text when there is no connection.
		/// </summary>
		void environment_ConnectionChanged(object sender, EventArgs e)
		{
			statusBar1.Text = (environment.Connection == null) ? string.Empty : environment.Connection.Title;
		}

		#region Event handlers

		/// <summary>
		/// Startup runs after the window is visible, so `this` can own the connection dialog.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			if (!onStartup())
			{
				Close();
			}
		}

		/// <summary>
		/// Escape with no child windows asks whether to exit and consumes the key whatever the
		/// answer. With children, it closes the active child. If no child is active, the key goes
		/// to the base handler.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == Keys.Escape && (MdiChildren.Length == 0))
			{
				if (Quest.Confirm("Εξοδος - Είστε σίγουρος;", this))
				{
					Close();
				}
				return true;
			}
			if (keyData == Keys.Escape && (ActiveMdiChild != null))
			{
				ActiveMdiChild.Close();
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Enter acts as if coming from the keyboard, so it may also expand or collapse the node.
		/// </summary>
		void navigationTree_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData == Keys.Return)
			{
				actOnCurrentNode(true);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Also marks the carriage-return character handled, so the Enter already acted on in
		/// KeyDown is not processed again as a key press.
		/// </summary>
		void navigationTree_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Passes false, so a double-click only loads tables or opens a table and leaves
		/// expand/collapse to the tree itself.
		/// </summary>
		void navigationTree_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			actOnCurrentNode(false);
		}

		/// <summary>
		/// Runs on activation changes too, including when the last child closes; with no children
		/// left, focus returns to the tree.
		/// </summary>
		protected override void OnMdiChildActivate(EventArgs e)
		{
			base.OnMdiChildActivate(e);
			if (MdiChildren.Length == 0)
			{
				navigationTree.Focus();
			}
		}

		void mnuRefreshTree_Click(object sender, EventArgs e)
		{
			refreshTree();
		}

		void mnuOpen_Click(object sender, System.EventArgs e)
		{
			openFile();
		}

		void mnuSqlSyntax_Click(object sender, System.EventArgs e)
		{
			QuarofenUi.OpenWithDesktop("http://www.sqlite.org/lang.html");
		}

		/// <summary>
		/// Only a table node (Tag is tableTag) is accepted; any other selection shows a message.
		/// </summary>
		void mnuOpenTable_Click(object sender, EventArgs e)
		{
			TreeNode node = navigationTree.SelectedNode;
			if (node == null || !(node.Tag is tableTag))
			{
				Quest.Inform("Επιλέξτε πρώτα πίνακα από το δέντρο", this);
				return;
			}
			tableTag tag = (tableTag)node.Tag;
			launchTable(tag.databaseName, tag.tableName);
		}

		void mnuTableStructure_Click(object sender, EventArgs e)
		{
			TreeNode node = navigationTree.SelectedNode;
			if (node == null || !(node.Tag is tableTag))
			{
				Quest.Inform("Επιλέξτε πρώτα πίνακα από το δέντρο", this);
				return;
			}
			tableTag tag = (tableTag)node.Tag;
			launchTableStructure(tag.databaseName, tag.tableName);
		}

		/// <summary>
		/// Needs a database node; company and year folders carry a null Tag and are refused.
		/// </summary>
		void mnuOpenConsole_Click(object sender, EventArgs e)
		{
			TreeNode node = navigationTree.SelectedNode;
			if (node == null || !(node.Tag is DatabaseName))
			{
				Quest.Inform("Επιλέξτε πρώτα πίνακα από το δέντρο", this);
				return;
			}
			DatabaseName dbName = (DatabaseName)node.Tag;
			launchSqlConsole(dbName);
		}

		void menuExit_Click(object sender, EventArgs e)
		{
			Close();
		}

		void mnuHelpAbout_Click(object sender, EventArgs e)
		{
			EvriRio.Version.Show(QuarofenProgram.None, this);
		}

		void mnuFocusTree_Click(object sender, System.EventArgs e)
		{
			navigationTree.Focus();
		}

		void mnuWindowClose_Click(object sender, EventArgs e)
		{
			if (ActiveMdiChild != null)
			{
				ActiveMdiChild.Close();
			}
		}

		void mnuVersionNumber_Click(object sender, EventArgs e)
		{
			TreeNode node = navigationTree.SelectedNode;
			if (node == null || !(node.Tag is DatabaseName))
			{
				Quest.Inform("Επιλέξτε πρώτα βάση δεδομένων από το δέντρο", this);
				return;
			}
			DatabaseName dbName = (DatabaseName)node.Tag;
			changeVersionNumber(dbName);
		}

		private void mnuAnalyzeFastText_Click(object sender, System.EventArgs e)
		{
			analyzeFastText();
		}

		#endregion

		/// <summary>
		/// Rebuilds the whole tree. Company subtrees are added first, then root-level databases.
		/// Any failure, including in loadCompaniesNodes, is reported in a message, and the tree may
		/// then be empty or partly filled.
		/// </summary>
		private void refreshTree()
		{
			try
			{
				navigationTree.Nodes.Clear();
				DatabaseDriver dbr = DatabaseDriver.Create(environment.Connection);
				dbr.Connect();
				List<DatabaseName> names = dbr.GetDatabases();
				dbr.Disconnect();
				Dictionary<string, string> companiesTitles = loadCompaniesTitles();
				loadCompaniesNodes(names, navigationTree.Nodes, companiesTitles);
				loadRootNodes(names, navigationTree.Nodes);
			}
			catch (Exception exc)
			{
				Quest.Inform("Σφάλμα στην συγκέντρωση δεδομένων:\r\n" + exc.Message, this);
			}
		}

		/// <summary>
		/// Maps company ids to titles from SYSDATA in the database named "root", when both exist.
		/// SYSID values starting with "AR" lose that prefix so they match CompanyId; for example
		/// "AR01" becomes "01". Every exception is swallowed, so a duplicate key after stripping
		/// ends the loop and the titles read so far are returned.
		/// </summary>
		private Dictionary<string, string> loadCompaniesTitles()
		{
			Dictionary<string, string> titles = new Dictionary<string, string>();
			try
			{
				DatabaseDriver dbr = DatabaseDriver.Create(environment.Connection);
				dbr.Connect();
				DatabaseName rootDbName = new DatabaseName("root");
				if (dbr.DatabaseExists(rootDbName))
				{
					dbr.OpenDatabase(rootDbName);
					if (dbr.TableExists("sysdata"))
					{
						List<IModel> sysDataRows = new List<IModel>();
						dbr.ExecuteQuery("SELECT SYSID,COMPANY FROM SYSDATA", ModelBase.DefaultFactory, sysDataRows);
						foreach (var row in sysDataRows)
						{
							string key = Cv.ToString(row["SYSID"]);
							if (key.StartsWith("AR"))
							{
								key = key.Substring(2);
							}
							string value = Cv.ToString(row["COMPANY"]);
							titles.Add(key, value);
						}
					}
					dbr.CloseDatabase();
				}
				dbr.Disconnect();
			}
			catch
			{
			}
			return titles;
		}

		/// <summary>
		/// Builds company nodes from the distinct non-empty CompanyIds, sorted, with the title
		/// appended when one is known, for example "01" plus a space and the title. Under each
		/// company, the distinct years are added, newest first, and under each year, the matching
		/// databases.
		/// </summary>
		private void loadCompaniesNodes(List<DatabaseName> names, TreeNodeCollection nodes, Dictionary<string, string> companiesTitles)
		{
			List<string> companies = new List<string>();
			foreach (var name in names)
			{
				if ((name.CompanyId != null) && (name.CompanyId.Length > 0))
				{
					if (!companies.Contains(name.CompanyId))
					{
						companies.Add(name.CompanyId);
					}
				}
			}
			companies.Sort();

			foreach (string company in companies)
			{
				TreeNode tnCompany = new TreeNode();
				tnCompany.Text = company + ((companiesTitles.ContainsKey(company)) ? " " + companiesTitles[company] : "");
				tnCompany.Tag = null;
				tnCompany.ImageIndex = 0;
				tnCompany.SelectedImageIndex = 0;
				nodes.Add(tnCompany);

				List<Year> years = new List<Year>();
				foreach (var name in names)
				{
					if (name.CompanyId != company)
					{
						continue;
					}
					if (!years.Contains(name.Year))
					{
						years.Add(name.Year);
					}
				}
				// Descending order: for the years 2021 and 2023, the result b − a is positive when
				// a is 2021, so 2023 comes first.
				years.Sort(delegate(Year a, Year b)
				           	{
				           		return b.ToInteger(true) - a.ToInteger(true);
				           	});
				foreach (var year in years)
				{
					TreeNode tnYear = new TreeNode();
					tnYear.Text = year.ToString(true);
					tnYear.Tag = null;
					tnYear.ImageIndex = 0;
					tnYear.SelectedImageIndex = 0;
					tnCompany.Nodes.Add(tnYear);

					foreach (var name in names)
					{
						// Company folders and year folders keep a null Tag and image 0; database
						// nodes get image 1 and their own context menu.
						if (name.CompanyId != null && name.CompanyId.Length > 0 && name.Year != null)
						{
							if ((name.CompanyId == company) && (name.Year == year))
							{
								TreeNode tnName = new TreeNode();
								tnName.Text = name.Name;
								tnName.Tag = name;
								tnName.ImageIndex = 1;
								tnName.SelectedImageIndex = 1;
								tnName.ContextMenu = getDatabaseContextMenu(name);
								tnYear.Nodes.Add(tnName);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds only databases with no company and no year (null or Empty). A database with a year
		/// but no company is skipped here and by loadCompaniesNodes.
		/// </summary>
		private void loadRootNodes(List<DatabaseName> names, TreeNodeCollection nodes)
		{
			foreach (var name in names)
			{
				if (name.CompanyId != null && name.CompanyId.Length > 0)
				{
					continue;
				}
				if (name.Year != null && !name.Year.Empty)
				{
					continue;
				}
				TreeNode tnName = new TreeNode();
				tnName.Text = name.Name;
				tnName.Tag = name;
				tnName.ImageIndex = 1;
				tnName.SelectedImageIndex = 1;
				tnName.ContextMenu = getDatabaseContextMenu(name);
				nodes.Add(tnName);
			}
		}

		/// <summary>
		/// Fetches the table names before clearing nodes, so a failure leaves the old children in
		/// place. Exceptions are not caught here and reach the caller.
		/// </summary>
		private void loadDatabaseTables(DatabaseName name, TreeNodeCollection nodes)
		{
			DatabaseDriver driver = DatabaseDriver.Create(environment.Connection);
			driver.Connect();
			driver.OpenDatabase(name);

			List<string> tables = driver.GetTablesNames();

			driver.CloseDatabase();
			driver.Disconnect();

			nodes.Clear();

			tables.Sort();
			foreach (var table in tables)
			{
				tableTag tag = new tableTag();
				tag.databaseName = name;
				tag.tableName = table;
				TreeNode tn = new TreeNode();
				tn.Text = table;
				tn.Tag = tag; 
				tn.ImageIndex = 2;
				tn.SelectedImageIndex = 2;
				tn.ContextMenu = getTableContextMenu(tn, name, table);
				nodes.Add(tn);
			}
		}

		/// <summary>
		/// Each item's Tag holds the DatabaseName that the matching click handler reads back.
		/// </summary>
		private ContextMenu getDatabaseContextMenu(DatabaseName name)
		{
			ContextMenu cm = new ContextMenu();
			MenuItem mi;
			mi = new MenuItem("Κονσόλα SQL", databaseSqlConsoleClick);
			mi.Tag = name;
			cm.MenuItems.Add(mi);
			mi = new MenuItem("Αριθμός έκδοσης", databaseVersionNumberClick);
			mi.Tag = name;
			cm.MenuItems.Add(mi);
			mi = new MenuItem("Πληροφορίες βάσης", databaseInfoClick);
			mi.Tag = name;
			cm.MenuItems.Add(mi);
			return cm;
		}

		/// <summary>
		/// tableTag is a struct, so each item's Tag holds its own boxed copy. All copies point to
		/// the same tree node, whose Parent is the database node that gets reloaded.
		/// </summary>
		private ContextMenu getTableContextMenu(TreeNode node, DatabaseName name, string tableName)
		{
			ContextMenu cm = new ContextMenu();
			MenuItem mi;
			tableTag tag;
			tag.node = node;
			tag.databaseName = name;
			tag.tableName = tableName;
			mi = new MenuItem("Ανοιγμα", openTableClick);
			mi.DefaultItem = true;
			mi.Tag = tag;
			cm.MenuItems.Add(mi);
			mi = new MenuItem("Δομή", tableStructureClick);
			mi.Tag = tag;
			cm.MenuItems.Add(mi);
			cm.MenuItems.Add("-");
			mi = new MenuItem("Αντιγραφή", tableCopyClick);
			mi.Tag = tag;
			cm.MenuItems.Add(mi);
			mi = new MenuItem("Μετονομασία", tableRenameClick);
			mi.Tag = tag;
			cm.MenuItems.Add(mi);
			mi = new MenuItem("Διαγραφή", tableDropClick);
			mi.Tag = tag;
			cm.MenuItems.Add(mi);
			return cm;
		}

		private void databaseSqlConsoleClick(object sender, EventArgs args)
		{
			MenuItem mi = sender as MenuItem;
			DatabaseName name = mi.Tag as DatabaseName;
			launchSqlConsole(name);
		}

		private void databaseVersionNumberClick(object sender, EventArgs args)
		{
			MenuItem mi = sender as MenuItem;
			DatabaseName name = mi.Tag as DatabaseName;
			changeVersionNumber(name);
		}

		private void databaseInfoClick(object sender, EventArgs args)
		{
			MenuItem mi = sender as MenuItem;
			DatabaseName name = mi.Tag as DatabaseName;
			showDatabaseInfo(name);
		}

		/// <summary>
		/// The cast takes the struct back from the item's Tag.
		/// </summary>
		private void openTableClick(object sender, EventArgs args)
		{
			MenuItem mi = sender as MenuItem;
			tableTag tag = (tableTag)mi.Tag;
			launchTable(tag.databaseName, tag.tableName);
		}

		private void tableStructureClick(object sender, EventArgs args)
		{
			MenuItem mi = sender as MenuItem;
			tableTag tag = (tableTag)mi.Tag;
			launchTableStructure(tag.databaseName, tag.tableName);
		}

		/// <summary>
		/// Suggests the name with "_copy" appended, for example "orders_copy". If the copy throws,
		/// the reload is skipped and the exception propagates.
		/// </summary>
		private void tableCopyClick(object sender, EventArgs args)
		{
			MenuItem mi = sender as MenuItem;
			tableTag tag = (tableTag)mi.Tag;
			string newName = tag.tableName + "_copy";
			if (!Quest.InputBox("Ονομα αντιγράφου", ref newName, 30, this))
			{
				return;
			}
			copyTable(tag.databaseName, tag.tableName, newName);
			loadDatabaseTables(tag.databaseName, tag.node.Parent.Nodes);
		}

		/// <summary>
		/// Starts from the current name. A cancelled prompt returns before any SQL runs.
		/// </summary>
		private void tableRenameClick(object sender, EventArgs args)
		{
			MenuItem mi = sender as MenuItem;
			tableTag tag = (tableTag)mi.Tag;
			string newName = tag.tableName;
			if (!Quest.InputBox("Νέο όνομα", ref newName, 30, this))
			{
				return;
			}
			renameTable(tag.databaseName, tag.tableName, newName);
			loadDatabaseTables(tag.databaseName, tag.node.Parent.Nodes);
		}

		/// <summary>
		/// Both confirmations must return true before the drop runs; a Right-arrow keystroke is
		/// sent ahead of each dialog.
		/// </summary>
		private void tableDropClick(object sender, EventArgs args)
		{
			MenuItem mi = sender as MenuItem;
			tableTag tag = (tableTag)mi.Tag;
			
			SendKeys.Send("{Right}");
			if (!Quest.Confirm("Διαγραφή πίνακα " + tag.tableName + ";", this))
			{
				return;
			}
			SendKeys.Send("{Right}");
			if (!Quest.Confirm("Προσοχή! Η διαγραφή δεν μπορεί να αναιρεθεί!\r\nΝα γίνει διαγραφή;", this))
			{
				return;
			}
			dropTable(tag.databaseName, tag.tableName);
			loadDatabaseTables(tag.databaseName, tag.node.Parent.Nodes);
		}

		/// <summary>
		/// For a database node with no children, tables are loaded and the node expanded, whatever
		/// the input. Once children exist, only the keyboard toggles it, so a database with no
		/// tables reloads on every activation. Table nodes open their data. Folders toggle only
		/// from the keyboard.
		/// </summary>
		private void actOnCurrentNode(bool fromKeyboard)
		{
			TreeNode node = navigationTree.SelectedNode;
			if (node == null)
			{
				return;
			}
			if (node.Tag is DatabaseName)
			{
				if (node.Nodes.Count == 0)
				{
					loadDatabaseTables((DatabaseName)node.Tag, node.Nodes);
					node.Expand();
					return;
				}
				if (node.Nodes.Count > 0 && fromKeyboard)
				{
					if (node.IsExpanded)
					{
						node.Collapse();
					}
					else
					{
						node.Expand();
					}
				}
			}
			else if (node.Tag is tableTag)
			{
				tableTag tag = (tableTag)node.Tag;
				launchTable(tag.databaseName, tag.tableName);
			}
			else 
			{
				if (node.Nodes.Count > 0 && fromKeyboard)
				{
					if (node.IsExpanded)
					{
						node.Collapse();
					}
					else
					{
						node.Expand();
					}
				}
			}
		}

		/// <summary>
		/// The window is sized to 66% of the main form; for example, 1200×900 gives 792×594.
		/// </summary>
		private void launchTable(DatabaseName dbName, string tableName)
		{
			var dt = new DBU.Forms.TableDataForm();
			dt.Size = new Size((int)(Width * 0.66), (int)(Height * 0.66));
			dt.MdiParent = this;
			dt.SetData(environment, dbName, tableName);
			dt.Show();
		}

		/// <summary>
		/// Unlike the data and console windows, this keeps its default size.
		/// </summary>
		private void launchTableStructure(DatabaseName dbName, string tableName)
		{
			var ts = new DBU.Forms.TableStructureForm();
			ts.MdiParent = this;
			ts.SetData(environment, dbName, tableName);
			ts.Show();
		}

		private void launchSqlConsole(DatabaseName name)
		{
			var sc = new DBU.Forms.SqliteConsoleForm();
			sc.Size = new Size((int)(Width * 0.66), (int)(Height * 0.66));
			sc.MdiParent = this;
			sc.SetData(environment, name);
			sc.Show();
		}

		/// <summary>
		/// Reads the current version and prompts until the text is non-empty and converts to a
		/// non-zero value, so entering "0" asks again. Cancelling returns without writing, and
		/// finally still closes the database and disconnects.
		/// </summary>
		private void changeVersionNumber(DatabaseName name)
		{
			DatabaseDriver driver = DatabaseDriver.Create(environment.Connection);
			try
			{
				driver.Connect();
				driver.OpenDatabase(name);
				int v = driver.GetUserVersion();
				string sV = v.ToString();
				do
				{
					if (!Quest.InputBox("Αριθμός έκδοσης", ref sV, 4, this))
					{
						return;
					}
					v = Cv.ToInteger(sV);
				}
				while (sV.Length == 0 || v == 0);
				driver.SetUserVersion(v);
			}
			finally
			{
				driver.CloseDatabase();
				driver.Disconnect();
			}
		}

		/// <summary>
		/// Lets the driver fill rows and columns. Nothing is shown if either comes back empty.
		/// </summary>
		private void showDatabaseInfo(DatabaseName name)
		{
			ModelList rows = new ModelList();
			QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
			DatabaseDriver driver = DatabaseDriver.Create(environment.Connection);
			try
			{
				driver.Connect();
				driver.OpenDatabase(name);
				driver.GetDatabaseGeneralInfo(rows, columns);
			}
			finally
			{
				driver.CloseDatabase();
				driver.Disconnect();
			}

			if ((rows.Count == 0) || (columns.Count == 0))
			{
				return;
			}
			ShowModelListForm smlf = new ShowModelListForm("Πληροφορίες: " + name.ToString(), rows, columns);
			smlf.MdiParent = this;
			smlf.Show();
		}

		/// <summary>
		/// Wraps the name in backticks and doubles any inner ones, so my`t becomes `my``t`. A null
		/// name becomes ``.
		/// </summary>
		private static string quoteIdentifier(string name)
		{
			return "`" + (name ?? string.Empty).Replace("`", "``") + "`";
		}

		/// <summary>
		/// CREATE TABLE … AS SELECT builds the new table from the old one's columns and rows.
		/// </summary>
		private void copyTable(DatabaseName dbname, string tableName, string newName)
		{
			DatabaseDriver driver = DatabaseDriver.Create(environment.Connection);
			try
			{
				driver.Connect();
				driver.OpenDatabase(dbname);
				driver.ExecuteNonQuery("CREATE TABLE " + quoteIdentifier(newName) + " AS SELECT * FROM " + quoteIdentifier(tableName));
			}
			finally
			{
				driver.CloseDatabase();
				driver.Disconnect();
			}
		}

		private void renameTable(DatabaseName dbname, string tableName, string newName)
		{
			DatabaseDriver driver = DatabaseDriver.Create(environment.Connection);
			try
			{
				driver.Connect();
				driver.OpenDatabase(dbname);
				driver.ExecuteNonQuery("ALTER TABLE " + quoteIdentifier(tableName) + " RENAME TO " + quoteIdentifier(newName));
			}
			finally
			{
				driver.CloseDatabase();
				driver.Disconnect();
			}
		}

		private void dropTable(DatabaseName dbname, string tableName)
		{
			DatabaseDriver driver = DatabaseDriver.Create(environment.Connection);
			try
			{
				driver.Connect();
				driver.OpenDatabase(dbname);
				driver.ExecuteNonQuery("DROP TABLE " + quoteIdentifier(tableName));
			}
			finally
			{
				driver.CloseDatabase();
				driver.Disconnect();
			}
		}

		/// <summary>
		/// The extension is compared lowercased and without its dot, so "Data.XLSX" gives "xlsx",
		/// which matches the "xl" branch. A loader that is cancelled or fails returns false, and no
		/// window opens.
		/// </summary>
		private void openFile()
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Title = "Ανοιγμα αρχείου";
			ofd.Filter = "Αρχεία Sqlite, DBF, Excel, Csv|*.db;*.dbf;*.xls*;*.csv|Ολα τα αρχεία|*.*";
			var result = ofd.ShowDialog(this);
			if (result != DialogResult.OK)
			{
				return;
			}
			string ext = System.IO.Path.GetExtension(ofd.FileName).ToLower().TrimStart('.');
			if (ext == "db")
			{
				var dmf = new DBU.Forms.DatabaseForm();
				dmf.SetData(ofd.FileName);
				dmf.MdiParent = this;
				dmf.Show();
			}
			else
			{
				QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
				ModelList rows = new ModelList();

				if (ext == "dbf")
				{
					if (!tryLoadDbf(ofd.FileName, columns, rows))
					{
						return;
					}
				}
				else if (ext.StartsWith("xl"))
				{
					if (!tryLoadExcel(ofd.FileName, columns, rows))
					{
						return;
					}
				}
				else if (ext == "csv")
				{
					if (!tryLoadCsv(ofd.FileName, columns, rows))
					{
						return;
					}
				}
				else
				{
					Quest.Inform("Αγνωστος τύπος αρχείου: " + ext, this);
					return;
				}

				var rgf = new DBU.Forms.ReadOnlyGridForm();
				rgf.SetData(ofd.FileName, rows, columns);
				rgf.MdiParent = this;
				rgf.Show();
			}
		}

		/// <summary>
		/// Asks first whether row one holds field names (option 1), then which sheet to read. Field
		/// names come from the first row's model only. Each width is the longest value plus 2,
		/// capped at 30: a longest value of 12 gives 14, and one of 40 gives 30. An empty sheet
		/// yields no columns but still returns true.
		/// </summary>
		private bool tryLoadExcel(string filename, QuarofenGridColumnCollection columns, ModelList rows)
		{
			bool firstRowIsHeader;

			int opt = Quest.SelectOne(new string[] { "Χωρίς ονόματα πεδίων", "Η πρώτη γραμμή είναι ονόματα πεδίων" }, "Κωδικοσελίδα", 0, this);
			if (opt == -1)
			{
				return false;
			}
			firstRowIsHeader = (opt == 1);

			try
			{
				EvriRio.MsExcelManager em = new EvriRio.MsExcelManager();
				List<string> sheetNames = em.ReadExcelFileSheetNames(filename);
				int sheetIndex = Quest.SelectOne(sheetNames.ToArray(), "Επιλογή φύλλου", 0, this);
				if (sheetIndex == -1)
				{
					return false;
				}
				ModelList excelSheetData = em.ReadExcelFileSheet(filename, sheetNames[sheetIndex], firstRowIsHeader);
				List<string> fieldsNames = new List<string>();
				Dictionary<string, int> maxValueLength = new Dictionary<string, int>();
				foreach (IModel model in excelSheetData)
				{
					if (fieldsNames.Count == 0)
					{
						fieldsNames.AddRange(model.GetPropertiesNames());
						foreach (string fieldName in fieldsNames)
						{
							maxValueLength[fieldName] = 0;
						}
					}
					foreach (string fieldName in fieldsNames)
					{
						string value = Cv.ToString(model[fieldName]);
						maxValueLength[fieldName] = Math.Max(maxValueLength[fieldName], value.Length + 2);
					}
				}

				foreach (string fieldName in fieldsNames)
				{
					columns.Add(new QuarofenGridColumn(fieldName, fieldName, Math.Min(maxValueLength[fieldName], 30), -1, HorizontalAlignment.Left, null));
				}
				rows.AddRange(excelSheetData);
				return true;
			}
			catch (Exception e)
			{
				Quest.Inform("Παρουσιάστηκε σφάλμα:\r\n" + e.Message, this);
				return false;
			}
		}

		/// <summary>
		/// Each column width is the field length capped at 30. 'N' fields are right-aligned and
		/// show their decimals, while other types keep the column's defaults. Rows are read until
		/// Read returns null.
		/// </summary>
		private bool tryLoadDbf(string filename, QuarofenGridColumnCollection columns, ModelList rows)
		{
			try
			{
				var reader = new DbfReader();
				reader.Open(filename);
				foreach (DbfField field in reader.Fields)
				{
					QuarofenGridColumn column = new QuarofenGridColumn();
					column.AttributeName = field.Name;
					column.Caption = field.Name;
					column.Width = Math.Min(field.Len, 30);
					if (field.Type == 'N')
					{
						column.Alignment = HorizontalAlignment.Right;
						column.DecimalDigits = field.Decimals;
					}
					columns.Add(column);
				}
				IModel row = reader.Read();
				while (row != null)
				{
					rows.Add(row);
					row = reader.Read();
				}
				reader.Close();
				return true;
			}
			catch (Exception e)
			{
				Quest.Inform("Παρουσιάστηκε σφάλμα:\r\n" + e.Message, this);
				return false;
			}
		}

		private bool tryLoadCsv(string filename, QuarofenGridColumnCollection columns, ModelList rows)
		{
			// The two arrays are parallel: the shown name at index i maps to the encoding name at
			// i, e.g. "DOS 737" -> "ibm737".
			string[] encodingNames = new string[] { "UTF-8", "Windows-1253", "DOS 737" };
			string[] encodingPages = new string[] { "utf-8", "windows-1253", "ibm737" };

			// opt indexes encodingPages, so choosing index 2 opens the file with "ibm737".
			int opt = Quest.SelectOne(encodingNames, "Κωδικοσελίδα", 0, this);
			if (opt == -1)
			{
				return false;
			}

			try
			{
				// All rows are read before FieldsNames is used to build the models.
				ImportExportCsv csv = new ImportExportCsv();
				csv.OpenImport(filename, System.Text.Encoding.GetEncoding(encodingPages[opt]));
				List<Dictionary<string, string>> allRows = new List<Dictionary<string, string>>();
				Dictionary<string, string> row = csv.Read();
				while (row != null)
				{
					allRows.Add(row);
					row = csv.Read();
				}
				csv.Close();

				Dictionary<string, int> columnsMaxLength = new Dictionary<string, int>();
				foreach (string fieldName in csv.FieldsNames)
				{
					columnsMaxLength[fieldName] = 0;
				}

				// Fields missing from a row, or null, become empty strings. Widths are the longest
				// value with no padding, capped at 30: lengths 5 and 12 give 12.
				for (int i = 0; i < allRows.Count; i++)
				{
					IModel model = new ModelBase();
					foreach (string fieldName in csv.FieldsNames)
					{
						string value = null;
						if (allRows[i].ContainsKey(fieldName))
						{
							value = allRows[i][fieldName];
						}
						if (value == null)
						{
							value = string.Empty;
						}
						model[fieldName] = value;
						columnsMaxLength[fieldName] = Math.Max(columnsMaxLength[fieldName], value.Length);
					}
					rows.Add(model);
				}

				foreach (string fieldName in csv.FieldsNames)
				{
					columns.Add(new QuarofenGridColumn(fieldName, fieldName, Math.Min(columnsMaxLength[fieldName], 30), -1, HorizontalAlignment.Left, null));
				}

				return true;
			}
			catch (Exception e)
			{
				Quest.Inform("Παρουσιάστηκε σφάλμα:\r\n" + e.Message, this);
				return false;
			}
		}

		/// <summary>
		/// A failure shows the full exception text in the result box instead of a message, and the
		/// user's input is kept out of it.
		/// </summary>
		private void analyzeFastText()
		{
			string text = string.Empty;
			if (!Quest.MemoEdit("Fast Text περιεχόμενο", ref text, this, false))
			{
				return;
			}

			string result = string.Empty;

			FastText ft = new FastText();
			try
			{
				ft.Unserialize(text);
				result = ft.ToHumanReadable();
			}
			catch(Exception e)
			{
				result = "Παρουσιάστηκε σφάλμα στην διαδικασία\r\n\r\n" + e.ToString();
			}

			Quest.MemoEdit("Αποτέλεσμα", ref result, this, true);
		}

		/// <summary>
		/// Disposes components, and with it the image list and main menu it owns, before the form's
		/// own cleanup.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Forms Designer generated code

		/// <summary>
		/// Image keys 0, 1 and 2 (folder, database, document) match the ImageIndex values set by
		/// the tree loaders. The Window menu has MdiList, so open children are listed under it.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
			this.navigationTree = new TreeView();
			this.imageList1 = new ImageList(this.components);
			this.splitter1 = new Splitter();
			this.mainMenu1 = new MainMenu(this.components);
			this.menuItem1 = new MenuItem();
			this.mnuOpen = new MenuItem();
			this.menuItem8 = new MenuItem();
			this.mnuOpenTable = new MenuItem();
			this.mnuTableStructure = new MenuItem();
			this.mnuOpenConsole = new MenuItem();
			this.mnuVersionNumber = new MenuItem();
			this.menuItem10 = new MenuItem();
			this.mnuFocusTree = new MenuItem();
			this.mnuRefreshTree = new MenuItem();
			this.menuItem5 = new MenuItem();
			this.menuExit = new MenuItem();
			this.menuItem3 = new MenuItem();
			this.mnuWindowClose = new MenuItem();
			this.menuItem4 = new MenuItem();
			this.mnuHelpAbout = new MenuItem();
			this.statusBar1 = new StatusBar();
			this.mnuAnalyzeFastText = new MenuItem();
			this.menuItem6 = new MenuItem();
			this.SuspendLayout();
			// 
			// navigationTree
			// 
			this.navigationTree.Dock = DockStyle.Left;
			this.navigationTree.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.navigationTree.HideSelection = false;
			this.navigationTree.ImageIndex = 0;
			this.navigationTree.ImageList = this.imageList1;
			this.navigationTree.Location = new Point(0, 0);
			this.navigationTree.Name = "navigationTree";
			this.navigationTree.SelectedImageIndex = 0;
			this.navigationTree.ShowLines = false;
			this.navigationTree.ShowRootLines = false;
			this.navigationTree.Size = new Size(250, 315);
			this.navigationTree.TabIndex = 1;
			this.navigationTree.KeyDown += new KeyEventHandler(this.navigationTree_KeyDown);
			this.navigationTree.KeyPress += new KeyPressEventHandler(this.navigationTree_KeyPress);
			this.navigationTree.MouseDoubleClick += new MouseEventHandler(this.navigationTree_MouseDoubleClick);
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "folder.png");
			this.imageList1.Images.SetKeyName(1, "database.png");
			this.imageList1.Images.SetKeyName(2, "document.png");
			// 
			// splitter1
			// 
			this.splitter1.Location = new Point(250, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new Size(3, 315);
			this.splitter1.TabIndex = 2;
			this.splitter1.TabStop = false;
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new MenuItem[] {
				this.menuItem1,
				this.menuItem3,
				this.menuItem4});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new MenuItem[] {
				this.mnuOpen,
				this.menuItem8,
				this.mnuOpenTable,
				this.mnuTableStructure,
				this.mnuOpenConsole,
				this.mnuVersionNumber,
				this.menuItem10,
				this.mnuFocusTree,
				this.mnuRefreshTree,
				this.menuItem5,
				this.menuExit});
			this.menuItem1.Text = "Αρχείο";
			// 
			// mnuOpen
			// 
			this.mnuOpen.Index = 0;
			this.mnuOpen.Shortcut = Shortcut.CtrlO;
			this.mnuOpen.Text = "Ανοιγμα...";
			this.mnuOpen.Click += new EventHandler(this.mnuOpen_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 1;
			this.menuItem8.Text = "-";
			// 
			// mnuOpenTable
			// 
			this.mnuOpenTable.Index = 2;
			this.mnuOpenTable.Text = "Ανοιγμα πίνακα";
			this.mnuOpenTable.Click += new EventHandler(this.mnuOpenTable_Click);
			// 
			// mnuTableStructure
			// 
			this.mnuTableStructure.Index = 3;
			this.mnuTableStructure.Shortcut = Shortcut.CtrlU;
			this.mnuTableStructure.ShowShortcut = false;
			this.mnuTableStructure.Text = "Δομή πίνακα";
			this.mnuTableStructure.Click += new EventHandler(this.mnuTableStructure_Click);
			// 
			// mnuOpenConsole
			// 
			this.mnuOpenConsole.Index = 4;
			this.mnuOpenConsole.Shortcut = Shortcut.CtrlL;
			this.mnuOpenConsole.ShowShortcut = false;
			this.mnuOpenConsole.Text = "Κονσόλα SQL";
			this.mnuOpenConsole.Click += new EventHandler(this.mnuOpenConsole_Click);
			// 
			// mnuVersionNumber
			// 
			this.mnuVersionNumber.Index = 5;
			this.mnuVersionNumber.Shortcut = Shortcut.CtrlShiftR;
			this.mnuVersionNumber.ShowShortcut = false;
			this.mnuVersionNumber.Text = "Αριθμός έκδοσης";
			this.mnuVersionNumber.Click += new EventHandler(this.mnuVersionNumber_Click);
			// 
			// menuItem10
			// 
			this.menuItem10.Index = 6;
			this.menuItem10.Text = "-";
			// 
			// mnuFocusTree
			// 
			this.mnuFocusTree.Index = 7;
			this.mnuFocusTree.Shortcut = Shortcut.CtrlT;
			this.mnuFocusTree.ShowShortcut = false;
			this.mnuFocusTree.Text = "Μετάβαση στο δέντρο";
			this.mnuFocusTree.Click += new EventHandler(this.mnuFocusTree_Click);
			// 
			// mnuRefreshTree
			// 
			this.mnuRefreshTree.Index = 8;
			this.mnuRefreshTree.Shortcut = Shortcut.CtrlR;
			this.mnuRefreshTree.ShowShortcut = false;
			this.mnuRefreshTree.Text = "Ανανέωση δέντρου";
			this.mnuRefreshTree.Click += new EventHandler(this.mnuRefreshTree_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 9;
			this.menuItem5.Text = "-";
			// 
			// menuExit
			// 
			this.menuExit.Index = 10;
			this.menuExit.Text = "Εξοδος";
			this.menuExit.Click += new EventHandler(this.menuExit_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 1;
			this.menuItem3.MdiList = true;
			this.menuItem3.MenuItems.AddRange(new MenuItem[] {
				this.mnuWindowClose});
			this.menuItem3.MergeOrder = 10;
			this.menuItem3.Text = "Παράθυρο";
			// 
			// mnuWindowClose
			// 
			this.mnuWindowClose.Index = 0;
			this.mnuWindowClose.Shortcut = Shortcut.CtrlW;
			this.mnuWindowClose.Text = "Κλείσιμο";
			this.mnuWindowClose.Click += new EventHandler(this.mnuWindowClose_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 2;
			this.menuItem4.MenuItems.AddRange(new MenuItem[] {
				this.mnuAnalyzeFastText,
				this.menuItem6,
				this.mnuHelpAbout});
			this.menuItem4.MergeOrder = 20;
			this.menuItem4.Text = "Βοηθητικά";
			// 
			// mnuHelpAbout
			// 
			this.mnuHelpAbout.Index = 2;
			this.mnuHelpAbout.Text = "Σχετικά";
			this.mnuHelpAbout.Click += new EventHandler(this.mnuHelpAbout_Click);
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new Point(0, 315);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Size = new Size(789, 22);
			this.statusBar1.TabIndex = 4;
			this.statusBar1.Text = "statusBar1";
			// 
			// mnuAnalyzeFastText
			// 
			this.mnuAnalyzeFastText.Index = 0;
			this.mnuAnalyzeFastText.Text = "Ανάλυση Fast Text";
			this.mnuAnalyzeFastText.Click += new EventHandler(this.mnuAnalyzeFastText_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 1;
			this.menuItem6.Text = "-";
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(789, 337);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.navigationTree);
			this.Controls.Add(this.statusBar1);
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.IsMdiContainer = true;
			this.Menu = this.mainMenu1;
			this.Name = "MainForm";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "DBU";
			this.WindowState = FormWindowState.Maximized;
			this.ResumeLayout(false);
		}

		#endregion
	}
}

/*
 * Runs SQL typed by the user against a database and shows the result in a grid. SetData opens the
 * form's own driver from the given environment and name, then prepares an empty result grid.
 * Ctrl+Enter runs the trimmed text and stores it in an in-memory history. It then rebuilds the
 * grid columns from the first result row, sizing and aligning each one from at most 1000 rows. F5
 * puts an earlier statement back in the text box. Closing the form closes the driver.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Resources;
using System.Windows.Forms;

using EvriRio;
using EvriRio.DAL;

namespace DBU.Forms
{
	public class SqliteConsoleForm : QuarofenForm
	{
		private StatusBar statusBar1;
		private TextBox txtSql;
		private Button button1;
		private Panel panel;
		QuarofenEnvironment environment;
		DatabaseName databaseName;
		DatabaseDriver sql;
		/// <summary>
		/// Holds each non-empty statement sent for execution, failed ones included, for as long as
		/// the form lives.
		/// </summary>
		List<string> history = new List<string>();
		QuarofenGrid grid;
		IModel model;

	#region konstruktor InitializeComponent
		public SqliteConsoleForm()
		{
			InitializeComponent();
		}
	
		void InitializeComponent()
		{
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.txtSql = new System.Windows.Forms.TextBox();
			this.panel = new System.Windows.Forms.Panel();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 419);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Size = new System.Drawing.Size(614, 22);
			this.statusBar1.TabIndex = 0;
			this.statusBar1.Text = "statusBar1";
			// 
			// txtSql
			// 
			this.txtSql.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtSql.Font = new System.Drawing.Font("Lucida Console", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtSql.Location = new System.Drawing.Point(12, 41);
			this.txtSql.Multiline = true;
			this.txtSql.Name = "txtSql";
			this.txtSql.Size = new System.Drawing.Size(590, 58);
			this.txtSql.TabIndex = 7;
			// 
			// panel
			// 
			this.panel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.panel.Location = new System.Drawing.Point(12, 110);
			this.panel.Margin = new System.Windows.Forms.Padding(8);
			this.panel.Name = "panel";
			this.panel.Size = new System.Drawing.Size(590, 298);
			this.panel.TabIndex = 6;
			// 
			// button1
			// 
			this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.button1.Location = new System.Drawing.Point(505, 8);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(97, 23);
			this.button1.TabIndex = 8;
			this.button1.Text = "Επιλογές";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// SqliteConsoleForm
			// 
			this.ClientSize = new System.Drawing.Size(614, 441);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.txtSql);
			this.Controls.Add(this.panel);
			this.Controls.Add(this.statusBar1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.MaximizeBox = true;
			this.MinimizeBox = true;
			this.Name = "SqliteConsoleForm";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		
		void mnuExecute_Click(object sender, EventArgs e)
		{
			onExecute();
		}
		
		void mnuHistory_Click(object sender, EventArgs e)
		{
			onHistory();
		}
		
		void mnuClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		void mnuSqlSyntax_Click(object sender, EventArgs e)
		{
			onSqliteSyntax();
		}
		
		public void SetData(QuarofenEnvironment environment, DatabaseName name)
		{
			this.environment = environment;
			this.databaseName = name;

			sql = DatabaseDriver.Create(environment.Connection);
			sql.Connect();
			sql.OpenDatabase(databaseName);
			
			postInit();
			
			txtSql.Text = "SELECT * FROM ...";
		}
		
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
			grid = new QuarofenGrid();
			grid.ReadOnly = true;
			grid.AttributeName = "result";
			grid.Dock = DockStyle.Fill;
			grid.AllowSelectMany = true;
			// A placeholder column until the first query, after which onExecute replaces all
			// columns.
			grid.Columns.Add(new QuarofenGridColumn("", "", 1));
			panel.Controls.Add(grid);
			
			model = new ModelBase();
			model["result"] = new ModelList();
			grid.Bind(model);
			
			this.Text = this.environment.Connection.ToString();
			
			statusBar1.Text = "Ctrl+Enter: Εκτέλεση   F5: Ιστορικό";
		}
		
		/// <summary>
		/// Ctrl+Enter and F5 are caught here and marked handled, so the multiline text box does not
		/// also process them.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == (Keys.Control | Keys.Enter)) {
				onExecute();
				return true;
			}
			if (keyData == Keys.F5) {
				onHistory();
				return true;
			}
			
			return base.ProcessCmdKey(ref msg, keyData);
		}

	#region Functions
		void onExecute()
		{
			// This local shadows the driver field, so the driver is reached as this.sql below.
			string sql = txtSql.Text.Trim();
			if (sql.Length == 0) return;
			
			// Added before execution, so a statement that fails can still be recalled and edited.
			history.Add(sql);

			ModelList result = new ModelList();
			try {
				this.sql.ExecuteQuery(sql, ModelBase.DefaultFactory, result);
			} catch (Exception x) {
				Quest.Inform(x.Message, FindForm(), null);
				return;
			}
			if (result == null) return;
			
			statusBar1.Text = result.Count.ToString() + " εγγραφές";
			
			// An empty result leaves the grid with no rows and no columns, and the status bar
			// shows 0.
			model.RelatedModelList("result").Clear();
			grid.Columns.Clear();
			if (result.Count == 0) {
				return;
			}
			
			// Column names come from the first row only.
			string[] columns = result[0].GetPropertiesNames();
			foreach (string columnName in columns) {
				QuarofenGridColumn col = new QuarofenGridColumn();
				col.AttributeName = columnName;
				col.Caption = columnName;
				
				int colWidth = columnName.Length;
				bool isNumeric = false;
				bool isDateTime = false;
				bool isString = false;
				
				// The width starts at the header length and grows to the longest sampled value. A
				// column "id" with values up to 12345 gets 5. A 60-character text value is clamped
				// to 40, and "n" with one-digit values is raised to 3.
				for (int i=0; i<Math.Min(1000, result.Count); i++) {
					IModel row = result[i];
					Type type = row.GetPropertyType(columnName);
					if (type == typeof(DateTime)) isDateTime = true;
					else if (
						type == typeof(string) ||
						type == typeof(String)) isString = true;
					else if (
						type == typeof(int) ||
						type == typeof(short) ||
						type == typeof(Int16) ||
						type == typeof(Int32) ||
						type == typeof(long) ||
						type == typeof(decimal)  ||
						type == typeof(Decimal)) isNumeric = true;
						
					colWidth = Math.Max(colWidth, Cv.ToString(row[columnName]).Length);
				}
				
				// The column is right-aligned only if no sampled row was a date or a string. Ints
				// mixed with strings stay left, and types outside the list, such as double, never
				// set any flag.
				bool alignRight = isNumeric && !isDateTime && !isString;
				
				col.Alignment = alignRight ? HorizontalAlignment.Right : HorizontalAlignment.Left;
				col.Width = Math.Min(Math.Max(colWidth, 3), 40);
				
				grid.Columns.Add(col);
			}
			
			// Rows are added after the columns exist, so each value has a matching column.
			model.RelatedModelList("result").AddRange(result);
			grid.PerformLayout();
		}
		void onHistory()
		{
			string[] items = new string[history.Count];
			for (int i=0; i<history.Count; i++) {
				string item = history[i];
				// Shortening is only for display; the chosen index maps back to the full text in
				// history.
				if (item.Length > 80) item = item.Substring(0, 80) + "...";
				items[i] = item;
			}
			// The newest entry is preselected, and -1 means the choice was cancelled.
			int index = Quest.SelectOne(items, "History", items.Length-1, FindForm());
			if (index == -1) return;
			
			txtSql.Text = history[index];
		}
		public void onSqliteSyntax()
		{
			QuarofenUi.OpenWithDesktop("http://www.sqlite.org/lang.html");
		}
		public void onMysqlSyntax()
		{
			QuarofenUi.OpenWithDesktop("http://dev.mysql.com/doc/refman/5.0/en/sql-syntax.html");
		}
	#endregion

		void button1_Click(object sender, EventArgs e)
		{
			ContextMenu menu = new ContextMenu()
			{
				MenuItems = {
					{ "Εκτέλεση\tCtrl+Enter", (o, a) => onExecute() },
					{ "Ιστορικό\tF5", (o, a) => onHistory() },
					"-",
					{ "Σύνταξη SQLite", (o, a) => onSqliteSyntax() },
					{ "Σύνταξη MySQL", (o, a) => onMysqlSyntax() },
				}
			};
			// Opens the options menu just below the button's lower-left corner.
			menu.Show(button1, new Point(0, button1.Height));
		}
	}
}

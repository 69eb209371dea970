/*
 * Lets the user view and edit one table's fields and indexes, then write the changes back through
 * a database driver. SetData must run after construction: it stores the connection details, opens
 * the driver, builds the layout and loads the structure. The driver in sql and the loaded
 * structure in stru are shared by every method. The grid validators rewrite cell text through
 * their ref parameter. On commit, the checks in onBeforeCommit run, and onCommit migrates the
 * table inside a transaction.
 */
using System;
using System.IO;
using System.Windows.Forms;
using EvriRio;
using EvriRio.DAL;

namespace DBU.Forms
{
	class TableStructureForm: QuarofenForm
	{
		StatusBar statusBar1;
		/// <summary>
		/// Replaced on every refreshData, so unsaved grid edits are lost on refresh; the validators
		/// and commit hooks read this instance.
		/// </summary>
		TableStructure stru;
		
		QuarofenEnvironment environment;
		DatabaseName databaseName;
		string tableName;
		/// <summary>
		/// Stays null until SetData runs, and is closed in OnClosed.
		/// </summary>
		DatabaseDriver sql;
		
		QuarofenGrid fieldsGrid;
		QuarofenGridColumnCollection fieldsGridColumns;
		
		QuarofenGrid indexesGrid;
		QuarofenGridColumnCollection indexesGridColumns;
		
		public TableStructureForm()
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
			this.statusBar1.Location = new System.Drawing.Point(0, 519);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Size = new System.Drawing.Size(381, 22);
			this.statusBar1.TabIndex = 0;
			this.statusBar1.Text = "statusBar1";
			// 
			// TableStructureForm
			// 
			this.ClientSize = new System.Drawing.Size(381, 541);
			this.Controls.Add(this.statusBar1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.MaximizeBox = true;
			this.MinimizeBox = true;
			this.Name = "TableStructureForm";
			this.ResumeLayout(false);
		}
		
		void mnuRefresh_Click(object sender, EventArgs e)
		{
			refreshData();
		}
		
		void mnuClose_Click(object sender, EventArgs e)
		{
			Close();
		}
		
		/// <summary>
		/// The driver must be connected and the database opened before postInit and refreshData,
		/// because refreshData queries through sql.
		/// </summary>
		public void SetData(QuarofenEnvironment environment, DatabaseName databaseName, string tableName)
		{
			this.environment = environment;
			this.databaseName = databaseName;
			this.tableName = tableName;
			
			sql = DatabaseDriver.Create(environment.Connection);
			sql.Connect();
			sql.OpenDatabase(databaseName);
			
			postInit();
			
			refreshData();			
		}
		
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			
			// The form can be closed without SetData ever having run, leaving sql null.
			if(sql != null)
			{
				sql.CloseDatabase();
				sql.Disconnect();
			}
		}
		
		void postInit()
		{
			// The row numbers below fit this 25-row layout: name on row 1, a line on row 2, 15
			// field rows from row 3, a line on row 18 and 6 index rows from row 19.
			SetSize(25, 80);
			
			Say(1, 1, "Ονομα πίνακα");
			Get(1, 14, 20, "Name", validateTableName);
			
			PopupMenuButton(1, 66, 15, "Επιλογές");
			
			Line(2, 1, 80);
			
			// grid 1 (fields)
			fieldsGridColumns = new QuarofenGridColumnCollection();
			fieldsGridColumns.Add(new QuarofenGridColumn("Name", "Ονομα", 15, validateFieldName));
			fieldsGridColumns.Add(new QuarofenGridColumn("Type", "Τύπος", 8, validateFieldType));
			fieldsGridColumns.Add(new QuarofenGridColumn("Len", "Μήκος", 5, validateFieldLen));
			fieldsGridColumns.Add(new QuarofenGridColumn("Decimals", "Δεκ.", 5, validateFieldDec));
			
			fieldsGrid = Grid(3, 1, 15, 80, "Fields", fieldsGridColumns, FieldStructure.Factory);
			
			Line(18, 1, 80);
			
			// grid 2 (indexes)
			indexesGridColumns = new QuarofenGridColumnCollection();
			indexesGridColumns.Add(new QuarofenGridColumn("Name", "Ονομα", 15, validateIndexName));
			// Binds to a text form of the index's field list, which validateIndexFields
			// normalizes.
			indexesGridColumns.Add(new QuarofenGridColumn("FieldNamesString", "Πεδία", 20, validateIndexFields));
			indexesGridColumns.Add(new QuarofenGridColumn("Primary", "PK", 4, validateIndexPk));
			
			indexesGrid = Grid(19, 1, 6, 80, "Indexes", indexesGridColumns, IndexStructure.Factory);
			
			
			
			Text = this.environment.Connection.ToString() + ": " + this.databaseName.ToString() + ": " + this.tableName;
		}
		
		void refreshData()
		{
			// Reads the structure by the tableName given to SetData, not by any edited name.
			stru = sql.GetTableStructure(tableName);
			
			Bind(stru);
			
			statusBar1.Text = stru.Fields.Count + " πεδία, " + stru.Indexes.Count + " δείκτες";
		}
		
		protected override void getPopupMenuItems(Menu.MenuItemCollection items)
		{
			// The refresh item discards unsaved edits, because refreshData replaces stru.
			items.Add("Ανανέωση\tF5", delegate (object o, EventArgs a) { refreshData(); });
			items.Add("Καταχώρηση\tF10", delegate (object o, EventArgs a) { PerformCommit(); });
		}
		
		bool validateTableName(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			if(!validName(text))
			{
				Quest.Inform("Επιτρέπονται αγγλικά, νούμερα και υπογράμμιση (_)", ownerForm);
				return false;
			}
			return true;
		}
		
		bool validateFieldName(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			if(!validName(text))
			{
				Quest.Inform("Επιτρέπονται αγγλικά, νούμερα και υπογράμμιση (_)", ownerForm);
				return false;
			}
			return true;
		}
		
		bool validateFieldType(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			// Single-letter shortcuts are expanded first, so "n" becomes "Numeric" before parsing.
			if(text.Length == 1)
			{
				if(text.ToLower() == "s") text = "String";
				if(text.ToLower() == "n") text = "Numeric";
				if(text.ToLower() == "d") text = "Date";
				if(text.ToLower() == "b") text = "Blob";
			}
			FieldType type = 0;
			
			try
			{
				// The parse ignores case, so "date" is rewritten in the enum's own spelling.
				// Enum.Parse also accepts numeric strings such as "2", and throws on unknown
				// names, which falls through to the picker.
				type = (FieldType)Enum.Parse(typeof(FieldType), text, true);
				text = type.ToString();
				return true;
			}
			catch
			{
			}
			
			var types = Enum.GetNames(typeof(FieldType));
			
			int selected = Quest.SelectOne(types, "Τύπος πεδίου", 0, ownerForm);
			// A result of -1 means the picker was cancelled, so the edit is rejected.
			if(selected == -1) return false;
			text = types[selected];
			
			return true;
		}
		
		bool validateFieldLen(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			// Never rejects input; the cell shows the converted integer's string form.
			int v = Cv.ToInteger(text);
			text = v.ToString();
			return true;
		}
		
		bool validateFieldDec(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			int v = Cv.ToInteger(text);
			text = v.ToString();
			return true;
		}
		
		bool validateIndexName(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			if(!validName(text))
			{
				Quest.Inform("Επιτρέπονται αγγλικά, νούμερα και υπογράμμιση (_)", ownerForm);
				return false;
			}
			return true;
		}
		
		bool validateIndexFields(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			// Empty input is rejected; otherwise spaces and commas both separate names, so "a
			// b,,c" becomes "a, b, c".
			if(text.Length == 0) return false;
			
			var fields = text.Split(new char[]{' ', ','}, StringSplitOptions.RemoveEmptyEntries);
			text = string.Join(", ", fields);
			
			return true;
		}
		
		bool validateIndexPk(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			// Marking one index primary clears Primary on every other index in stru, compared by
			// reference with boundObj, so this edit leaves only one primary index.
			bool primary = QuarofenStr.Yes(text);
			
			if(primary)
			{
				// Είναι πάντοτε μόνο ένα primary, οποτε θεωρώ ότι αυτό είναι και το μοναδικό από τώρα
				foreach(var vsId in stru.Indexes)
				{
					if(vsId != boundObj) vsId.Primary = false;
				}
			}
			
			text = Cv.ToString(primary);
			
			return true;
		}
		
		bool validName(string s)
		{
			// Empty names fail, and only ASCII letters, digits and underscore pass: "Order_2" is
			// accepted, while "a-b" is rejected.
			if(s.Length == 0) return false;
			
			foreach(var v in s)
			{
				if(v < 'a' || v > 'z')
				{
					if(v < 'A' || v > 'Z')
					{
						if(v < '0' || v > '9')
						{
							if(v != '_')
							{
								return false;
							}
						}
					}
				}
			}
			
			return true;;
		}
		
		protected override bool onBeforeCommit()
		{
			// The checks run in order, and the first failure shows a message and stops the commit.
			if(stru.Name.Length == 0)
			{
				Quest.Inform("Το όνομα πίνακα δεν μπορεί να είναι κενό", this);
				return false;
			}
			
			if(stru.Fields.Count == 0)
			{
				Quest.Inform("Ο πίνακας πρέπει να έχει κάποια πεδία", this);
				return false;
			}
			
			foreach(var f in stru.Fields)
			{
				if(f.Name == null || f.Name.Length == 0)
				{
					Quest.Inform("Δεν μπορεί να υπάρχει πεδίο χωρίς όνομα", this);
					return false;
				}
				
				// Zero counts as an unset type, the same default that validateFieldType starts
				// from.
				if(f.Type == 0)
				{
					Quest.Inform("Το πεδίο " + f.Name + " έχει εσφαλμένο τύπο", this);
					return false;
				}
				
				if(f.Len == 0)
				{
					Quest.Inform("Το πεδίο " + f.Name + " έχει μηδενικό μέγεθος", this);
					return false;
				}
			}
			
			if(stru.Indexes.Count == 0)
			{
				Quest.Inform("Ο πίνακας πρέπει να έχει κάποιον δείκτη", this);
				return false;
			}
			
			bool anyPrimary = false;
			
			// Only requires at least one primary index; validateIndexPk is what keeps it to one.
			foreach(var idx in stru.Indexes)
			{
				if(idx.Primary) anyPrimary = true;
			}
			
			if(!anyPrimary)
			{
				Quest.Inform("Δεν δηλώθηκε δείκτης με πρωτεύον κλειδί", this);
				return false;
			}

			return base.onBeforeCommit();
		}
		
		protected override void onCommit()
		{
			// The current structure is re-read inside the transaction, and the migration runs only
			// when it differs from the edited stru.
			sql.BeginTransaction();
			
			try
			{
				var current = sql.GetTableStructure(tableName);
				
				if(!stru.Matches(current))
				{
					sql.MigrateStructure(tableName, current, stru);
				}
				
				sql.CommitTransaction();
				
				// Closing fires OnClosed, which disconnects the driver.
				Close();
			}
			catch(Exception ex)
			{
				// After a rollback the form stays open, and the user's edits remain in stru.
				sql.RollbackTransaction();
				
				Quest.Inform("Παρουσιάστηκε σφάλμα κατά την καταχώρηση:\r\n" + ex.Message, this);
			}
		}
	}
}

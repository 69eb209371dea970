/*
 * A record form for user-defined reports of one program. It edits the report's code, caption, menu
 * flag, font, orientation and a grid of table levels. Each grid row holds a table and the relation
 * that reaches it from the previous row's table. On insert and update, the form fields and grid
 * are packed into the record's serialized Content. On load, import and copy-from, Content is
 * unpacked back into them. A popup menu and hotkeys add level editing, file export and import,
 * copying from another report, and test printing from the stored Content.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using FRIEND = EvriRio.Reports.Executor.Executor;
using EvriRio.Reports.Criteria;
using EvriRio.Reports.Outputs;
using EvriRio.Reports.Executor;

namespace EvriRio.Reports.UserReport
{
	public class EditorForm : StatefulModelForm
	{
		private QuarofenProgram program;
		private DatabaseWithTables database;
		private ExecutorZoomHandler zoomHandler;
		private UserReportRec rec;
		QuarofenGrid grid;
		
		public EditorForm(QuarofenProgram program, DatabaseWithTables database, ExecutorZoomHandler zoomHandler)
		{
			this.program = program;
			this.database = database;
			this.zoomHandler = zoomHandler;
			Caption = "Αναφορές Χρήστη";
			// The table filter limits browsing to reports of this program, using the same
			// upper-cased name that onClearRec writes into PROGRAM.
			this.permanentTableFilter = "PROGRAM = '" + program.ToString().ToUpper() + "'";
			onDrawScreen();
			// The screen is drawn before rec exists, and onClearRec needs rec, so these calls must
			// stay in this order.
			this.rec = (UserReportRec) database.Environment.RootTables.UserReports.Create();
			onClearRec();
		}
		
		public override IModel IModel { get { return this.rec; } }
		protected override void onClearRec()
		{
			rec.Clear();
			rec["PROGRAM"] = program.ToString().ToUpper();
			rec["FONT_NAME"] = "Tahoma";
			rec["FONT_SIZE"] = 9M;
			// "O" is the value packReportData reads as landscape; unpackReportData writes "K" for
			// portrait.
			rec["ORIENTATION_OK"] = "O";
			rec.InMenu = false;
			// Makes sure a levels list exists for the grid and for RelatedModelList("levels") used
			// throughout the form.
			if(rec["levels"] == null) {
				rec["levels"] = new ModelList();
			}
		}
		protected override void onLoadRec(PrimaryKey idValues)
		{
			rec.LoadRec(idValues);
			unpackReportData();
		}

		protected override void onDrawScreen()
		{
			this.SetSize(14, 100);
			Say(1, 1, "Κωδικός");
			Say(2, 1, "Περιγραφή");
			Line(3, 1, 100);
			Say(4, 1, "Κύριο μενού");
			Say(4, 20, "(Ν/Ο)");
			Say(5, 1, "Γραμματοσειρά");
			Say(6, 1, "Μέγεθος");
			Say(7, 1, "Προσανατολισμός");
			Say(7, 20, "(Οριζόντιος / Κατακόρυφος)");
			Line(8, 1, 100);
		}

		protected override void onDoRecordGets(ModelFormState state)
		{
			QuarofenTextBox b = Get(1,17,10, "CODE", codeHandler);
			Get(2,17,30, "CAPTION", titleHandler);
			// The code can only be typed while inserting, which matches codeHandler only checking
			// for duplicates in that state.
			b.AllowEdit = (state == ModelFormState.Inserting);
			
			this.PopupMenuButton(1, 85, 16, "Επιλογές");
			Get(4,17,1, "IN_MENU_YN", yesNoHandler);
			Select(5,17,"FONT_NAME", prepareFonts());
			Get(6,17,3, "FONT_SIZE", 0, HorizontalAlignment.Right);
			Get(7,17,1, "ORIENTATION_OK", okHandler);

			QuarofenGridColumnCollection cols = prepareColumns();
			grid = Grid(9, 1, 6, 100, "levels", cols, ModelBase.DefaultFactory);
			grid.ReadWrite = true;
			// BeforeEdit is only attached in edit mode; the read-only grid in onDoRecordShows does
			// not need it.
			grid.BeforeEdit += grid_BeforeEdit;
		}

		private bool grid_BeforeEdit(QuarofenGrid sender, object rowModel, bool usingLetter, char specificLetter, Form ownerForm)
		{
			// Only column 0 (TABLENAME) and column 2 (REL_KEYWORD) open for editing. The two
			// caption columns are filled in by validateAny.
			return sender.CurrentColNo == 0 || sender.CurrentColNo == 2;
		}

		protected override void onDoRecordShows()
		{
			Show(1,17,10, "CODE");
			Show(2,17,30, "CAPTION");
			this.PopupMenuButton(1, 85, 16, "Επιλογές");
			Show(4,17,1, "IN_MENU_YN");
			Select(5,17,"FONT_NAME", prepareFonts()).Enabled = false;
			Show(6,17,3, "FONT_SIZE", 0, HorizontalAlignment.Right);
			Show(7,17,1, "ORIENTATION_OK");

			QuarofenGridColumnCollection cols = prepareColumns();
			grid = Grid(9, 1, 6, 100, "levels", cols, ModelBase.DefaultFactory);
			grid.ReadWrite = false;
		}
		
		private QuarofenGridColumnCollection prepareColumns()
		{
			QuarofenGridColumnCollection ret = new QuarofenGridColumnCollection();
			ret.Add(new QuarofenGridColumn("TABLENAME", "Πίνακας", 8, validateTableName));
			ret.Add(new QuarofenGridColumn("CAPTION", "Τίτλος", 30));
			ret.Add(new QuarofenGridColumn("REL_KEYWORD", "Σύνδεση", 8, validateRelKeyword));
			ret.Add(new QuarofenGridColumn("REL_CAPTION", "Τίτλος", 30));
			return ret;
		}
		
		private QuarofenDropDownListOptions prepareFonts()
		{
			QuarofenDropDownListOptions ret = new QuarofenDropDownListOptions();
			// The key check prevents a duplicate-key Add when two families report the same name.
			foreach(System.Drawing.FontFamily family in System.Drawing.FontFamily.Families) {
				if (!ret.ContainsKey(family.Name))
					ret.Add(family.Name, family.Name);
			}
			return ret;
		}
		
		private bool codeHandler(QuarofenTextBox sender, object boundObj, ref String text, System.Windows.Forms.Form ownerForm)
		{
			if (state == ModelFormState.Inserting) {
				if (database.Environment.RootTables.UserReports.RecExists(program, text)) {
					Quest.Inform("Ο κωδικός υπάρχει ήδη", this);
					return false;
				}
			}
			return true;
		}
		private bool titleHandler(QuarofenTextBox sender, object boundObj, ref String text, System.Windows.Forms.Form ownerForm)
		{
			return true;
		}
		private bool yesNoHandler(QuarofenTextBox sender, object boundObj, ref String text, System.Windows.Forms.Form ownerForm)
		{
			bool isYes = QuarofenStr.Yes(text);
			// "N" is what unpackReportData writes for an in-menu report, and packReportData reads
			// it back through QuarofenStr.Yes.
			text = isYes ? "N" : "O";
			return true;
		}
		private bool okHandler(QuarofenTextBox sender, object boundObj, ref String text, System.Windows.Forms.Form ownerForm)
		{
			// Both Latin and Greek K count as portrait. Any other input becomes "O", which
			// packReportData treats as landscape.
			bool isOk = QuarofenStr.CharClass(text, "KkΚκ");
			text = isOk ? "K" : "O";
			return true;
		}
		
		private bool validateTableName(QuarofenTextBox sender, object boundObj, ref String text, System.Windows.Forms.Form ownerForm)
		{
			return validateAny(boundObj, ref text, false);
		}
		private bool validateRelKeyword(QuarofenTextBox sender, object boundObj, ref String text, System.Windows.Forms.Form ownerForm)
		{
			return validateAny(boundObj, ref text, true);
		}
		/// <summary>
		/// Row 0 is the root level: it can only pick a table, so editing its relation column is
		/// refused. Any later row takes its source table from the previous row's TABLENAME, and its
		/// choice is a relation of that table. Either path rewrites all four columns of the row.
		/// For example, if row 0 holds table A and the user picks relation k from A to table B on
		/// row 1, row 1 becomes TABLENAME B, REL_KEYWORD k.
		/// </summary>
		private bool validateAny(object boundObj, ref string text, bool in_relation_column)
		{
			IModel boundModel = boundObj as IModel;
			if(grid.CurrentRowNo == 0 & in_relation_column) {
				return false;
			}
			Table sourceTable = null;
			// The grid rows and the levels list are read with the same index, so row
			// CurrentRowNo−1 is the level above.
			if(grid.CurrentRowNo > 0) {
				string sourceTableName = Cv.ToString(rec.RelatedModelList("levels")[grid.CurrentRowNo-1]["TABLENAME"]);
				if(sourceTableName.Length == 0) {
					return false;
				}
				sourceTable = database.GetTable(sourceTableName);
			}
			// Row 0, or a row whose previous table name is not found by GetTable, falls through to
			// free table selection and clears the relation columns.
			if(sourceTable == null) {
				string tableName = selectTable(text);
				if (tableName == null || tableName.Length == 0) {
					return false;
				}
				Table rt = database.GetTable(tableName);
				boundModel["TABLENAME"] = rt.Name;
				boundModel["CAPTION"] = rt.Caption;
				boundModel["REL_KEYWORD"] = string.Empty;
				boundModel["REL_CAPTION"] = string.Empty;
				text = rt.Name;
				return true;
			} else {
				string relationKeyword = selectRelation(sourceTable.Name, text, in_relation_column);
				if (relationKeyword == null || relationKeyword.Length == 0) {
					return false;
				}
				Relation r = sourceTable.Relations[relationKeyword];
				Table rt = database.GetTable(r.RemoteTableName);
				if (rt == null) {
					return false;
				}
				boundModel["TABLENAME"] = rt.Name;
				boundModel["CAPTION"] = rt.Caption;
				boundModel["REL_KEYWORD"] = r.Keyword;
				boundModel["REL_CAPTION"] = r.Caption;
				// The typed text is replaced with the value that fits the column being edited.
				text = in_relation_column ? r.Keyword : rt.Name;
				return true;
			}
		}
		
		private string selectTable(string preselectedName)
		{
			System.Collections.Generic.List<Table> tables = database.GetUserReportsProposedTables();
			String[] s = new string[tables.Count];
			// If no table matches the preselected name, the list opens on the first entry;
			// SelectOne returning −1 means cancelled.
			int nSel = 0;
			for(int i=0; i<tables.Count; i++) {
				s[i] = tables[i].Name + ": " + tables[i].Caption;
				if(tables[i].Name == preselectedName) {
					nSel = i;
				}
			}
			int ret = Quest.SelectOne(s, "Πίνακας", nSel, this);
			if(ret == -1) {
				return null;
			}
			return tables[ret].Name;
		}
		private string selectRelation(string sourceTable, string preselectedName, bool name_is_relation_keyword)
		{
			Table st = database.GetTable(sourceTable);
			if(st == null) {return null;}
			string title = "Από πίνακα \"" + st.Caption + "\" προς...";
			int nSel = 0;
			string[] s = new string[st.Relations.Count];
			for(int i=0; i<st.Relations.Count; i++) {
				Table rt = database.GetTable(st.Relations[i].RemoteTableName);
				if(rt == null){
					// Relations whose remote table is missing still get an (empty) entry, so each
					// list index stays equal to its relation index and the returned keyword
					// matches the row chosen.
					s[i] = string.Empty;
					continue;
				}
				s[i] = st.Name + " -> " + rt.Name + ": " + st.Relations[i].Caption;
				if(name_is_relation_keyword == true) {
					if(st.Relations[i].Keyword == preselectedName) {
						nSel = i;
					}
				} else {
					if(rt.Name == preselectedName) {
						nSel = i;
					}
				}
			}
			int ret = Quest.SelectOne(s, title, nSel, this);
			if(ret == -1) {
				return null;
			}
			return st.Relations[ret].Keyword;
		}
		
		protected override void onInsertRec()
		{
			// The checks run inside the transaction, so their exceptions also trigger the rollback
			// before being rethrown to the form.
			database.Environment.RootTables.Driver.BeginTransaction();
			try {
				if(rec.Code.Length == 0) {
					throw new Exception("Ο κωδικός δεν μπορεί να είναι κενός");
				}
				if(database.Environment.RootTables.UserReports.RecExists(program, rec.Code)) {
					throw new Exception("Ο κωδικός υπάρχει ήδη");
				}
				// Content has to be rebuilt from the screen before Insert (and Update below),
				// since the record only stores the serialized form.
				packReportData();
				rec.Insert();
				database.Environment.RootTables.Driver.CommitTransaction();
			} catch(Exception E) {
				database.Environment.RootTables.Driver.RollbackTransaction();
				throw E;
			}
		}
		protected override void onUpdateRec()
		{
			database.Environment.RootTables.Driver.BeginTransaction();
			try {
				packReportData();
				rec.Update();
				database.Environment.RootTables.Driver.CommitTransaction();
			} catch(Exception E) {
				database.Environment.RootTables.Driver.RollbackTransaction();
				throw E;
			}
		}
		protected override void onDeleteRec()
		{
			database.Environment.RootTables.Driver.BeginTransaction();
			try {
				rec.Delete();
				database.Environment.RootTables.Driver.CommitTransaction();
			} catch(Exception E) {
				database.Environment.RootTables.Driver.RollbackTransaction();
				throw E;
			}
		}
		
		/// <summary>
		/// Rebuilds the form fields and the grid from rec.Content. Each row keeps its Level object
		/// under "#level", so per-level settings that the grid does not show survive the next
		/// packReportData. Each level's relation is looked up in the previous level's table, and
		/// the first level has none. If a level's table is missing, it gets a placeholder caption
		/// and the next level's relation stays blank.
		/// </summary>
		private void unpackReportData()
		{
			FastText reportFT = new FastText();
			reportFT.Unserialize(rec.Content);
			UserReport uReport = new UserReport(database);
			uReport.FromFastText(reportFT);
			
			rec["IN_MENU_YN"] = rec.InMenu ? "N" : "O";
			rec["ORIENTATION_OK"] = uReport.Landscape ? "O" : "K";
			rec["FONT_NAME"] = uReport.FontName;
			rec["FONT_SIZE"] = (decimal)(uReport.FontSize);
			ModelList ml = rec.RelatedModelList("levels");
			ml.Clear();
			Table upperTable = null;
			foreach (Level level in uReport.Levels) {
				IModel m = new ModelBase();
				Relation r = null;
				if(upperTable != null) {
					r = upperTable.Relations[level.UpperLevelRelation];
				}
				m["REL_KEYWORD"] = r == null ? string.Empty : r.Keyword;
				m["REL_CAPTION"] = r == null ? string.Empty : r.Caption;
				m["TABLENAME"] = level.TableName;
				Table lvlTable = database.GetTable(level.TableName);
				string caption = lvlTable == null ? "Δ/Υ" : lvlTable.Caption;
				m["CAPTION"] = caption;
				m["#level"] = level;
				ml.Add(m);
				upperTable = lvlTable;
			}
		}
		private void packReportData()
		{
			ModelList ml = rec.RelatedModelList("levels");
			UserReport uReport = new UserReport(database);
			uReport.Caption = rec.Caption;
			uReport.Landscape = QuarofenStr.CharClass(Cv.ToString(rec["ORIENTATION_OK"]), "OoΟο");
			uReport.FontName = Cv.ToString(rec["FONT_NAME"]);
			uReport.FontSize = (float)(Cv.ToDecimal(rec["FONT_SIZE"]));
			// Levels are rebuilt in grid order, reusing each row's stored Level so that settings
			// made in LevelEditor are kept. Rows that have none get a fresh Level.
			uReport.Levels.Clear();
			foreach (IModel line in ml) {
				Level level = (Level)line["#level"];
				if(level == null) {
					level = new Level();
				}
				level.TableName = Cv.ToString(line["TABLENAME"]);
				level.UpperLevelRelation = Cv.ToString(line["REL_KEYWORD"]);
				uReport.Levels.Add(level);
			}
			FastText reportFT = uReport.ToFastText();

			rec.Content = reportFT.Serialize();
			rec.InMenu = QuarofenStr.Yes(rec["IN_MENU_YN"]);
		}
		
		protected override void getPopupMenuItems(Menu.MenuItemCollection items)
		{
			items.Add("Διόρθωση επιπέδου\tF5", (object o, EventArgs a) => popupLevelEditor());
			items.Add("-");
			items.Add("Αντιγραφή από...", (object o, EventArgs a) => copyFrom());
			items.Add("Εξαγωγή σε αρχείο", (object o, EventArgs a) => exportReport());
			items.Add("Εισαγωγή από αρχείο", (object o, EventArgs a) => importReport());
			items.Add("-");
			items.Add("Δοκιμαστική εκτύπωση\tCtrl+P", (object o, EventArgs a) => testPrinting());
		}
		
		/// <summary>
		/// F5 and Ctrl+P mirror the popup menu entries; other keys go to the base form.
		/// </summary>
		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
		{
			if (keyData == Keys.F5) {
				popupLevelEditor();
				return true;
			}else if (keyData == (Keys.P | Keys.Control)) { // Ctrl+P - εκτύπωση
				testPrinting();
				return true;
			}else{
				return base.ProcessCmdKey(ref msg, keyData);
			}
		}
		
		private bool popupLevelEditor()
		{
			ModelList ml = rec.RelatedModelList("levels");
			if(grid.CurrentRowNo < 0 || grid.CurrentRowNo >= ml.Count) {
				return false;
			}
			// The Level is created on demand and stored in the row, so the instance handed to
			// LevelEditor is the one packReportData later reads.
			IModel level = ml[grid.CurrentRowNo];
			Level uLevel = (Level)level["#level"];
			if(uLevel == null) {
				uLevel = new Level();
				level["#level"] = uLevel;
				uLevel.TableName = Cv.ToString(level["TABLENAME"]);
				uLevel.UpperLevelRelation = Cv.ToString(level["REL_KEYWORD"]);
			}
			LevelEditor le = new LevelEditor(program, database);
			le.UserReportLevel = uLevel;
			le.ShowDialog(this);
			return true;
		}

		private void testPrinting()
		{
			FastText reportFT = new FastText();
			// Runs from rec.Content as it was last loaded, packed, imported or copied. Grid edits
			// not yet saved are not included.
			reportFT.Unserialize(rec.Content);
			UserReport uReport = new UserReport(database);
			uReport.FromFastText(reportFT);
			
			BaseCriteria criteria = uReport.CreateCriteria();
			CriteriaForm form = new CriteriaForm(criteria, null);
			if (form.ShowDialog(this) != DialogResult.OK) {return;}
			
			Table presetCriteriaTable = database.GetUserReportsPresetCriteriaTable();
			FRIEND executor = new FRIEND(uReport, 
			                   database.Environment, 
			                   presetCriteriaTable, 
			                   this);
			// Returning null from SelectOutput or cancelling the criteria dialog ends the test
			// without running anything. The zoom handler is hooked up before Execute.
			ReportOutputInfo outputInfo = executor.SelectOutput(true, null, null);
			if (outputInfo == null) {return;}
			executor.Zoom += new ExecutorZoomHandler(zoomHandler);

			executor.Execute(criteria, outputInfo);
		}
				
		private void exportReport()
		{
			SaveFileDialog sfd = new SaveFileDialog();
			sfd.Filter = "Αρχεία reports (*.rpt)|*.rpt|Ολα τα αρχεία|*.*";
			if(sfd.ShowDialog(this) != DialogResult.OK) {return;}
			FastText ft = new FastText();
			ft.Set("CODE", rec.Code);
			ft.Set("CAPTION", rec.Caption);
			ft.Set("CONTENT", rec.Content);
			ft.ToFile(sfd.FileName);
		}
		private void importReport()
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Filter = "Αρχεία report (*.rpt)|*.rpt|Ολα τα αρχεία|*.*";
			if(ofd.ShowDialog(this) != DialogResult.OK) {return;}
			FastText ft = new FastText();
			ft.FromFile(ofd.FileName);
			// A file with neither CODE nor CAPTION is rejected.
			if((ft.Get("CODE", string.Empty) + " " + ft.Get("CAPTION", string.Empty)).Trim().Length == 0) {
				Quest.Inform("Το αρχείο αυτό δεν είναι αναφορά χρήστη", this);
				return;
			}
			// An existing code is kept, so importing into an open record does not rename it.
			if(rec.Code.Length == 0) {
				rec.Code = ft.Get("CODE", string.Empty);
			}
			rec.Caption = ft.Get("CAPTION", string.Empty);
			rec.Content = ft.Get("CONTENT", string.Empty);
			// Unpacking refreshes the form fields and grid from the imported content.
			unpackReportData();
		}

		private void copyFrom()
		{
			// Copying only makes sense while the record is editable; in other states the menu
			// entry does nothing.
			if(state != ModelFormState.Inserting && state != ModelFormState.Editing) {return;}
			PrimaryKey key = SearchStrategy.SearchingFor(database.Environment.RootTables.UserReports, "CODE", string.Empty, this);
			if(key == null) {return;}
			UserReportRec srcRec = (UserReportRec) database.Environment.RootTables.UserReports.LoadRec(key);
			if(rec.Code.Length == 0) {
				// When the current code is empty, it is filled with the source code plus "-2", for
				// example "SALES" becomes "SALES-2".
				rec.Code = srcRec.Code + "-2";
			}
			rec.Caption = srcRec.Caption;
			rec.Content = srcRec.Content;
			unpackReportData();
		}
	}
}

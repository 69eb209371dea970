/*
 * Edits one level of a user report: the level's settings are copied into a key-value model, edited
 * through text fields, popup expression editors and a column grid, and copied back on commit.
 * Setting UserReportLevel runs scatter, which finds the level's table in the database and builds
 * formModel with one grid row per report column. OnLoad lays out the form, binds the grid to those
 * rows and binds the model. onBeforeCommit calls gather, which writes the model back into the
 * level and rebuilds its column list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;

namespace EvriRio.Reports.UserReport
{
	public class LevelEditor : QuarofenForm
	{
		private QuarofenProgram    program;
		private DatabaseWithTables  database;
		private QuarofenGrid         grid;
		private QuarofenGridColumnCollection  columns;
		/// <summary>
		/// Working copy of the level, filled by scatter; the level object itself is changed only by
		/// gather, at commit.
		/// </summary>
		private IModel          formModel;
		private Level           userReportLevel;
		/// <summary>
		/// The level's table, looked up by its name in scatter; field selection and the three
		/// expression editors all read their field lists from it, so it must be set before any of
		/// them run.
		/// </summary>
		private Table           table;

		// Υποστηριζόμενα πεδία:
		// TABLE_CAPTION
		// SORTORDER
		// PERMFILTER
		// GROUPBY
		// GROUPHEADER
		// GROUPFOOTER
		// LEFTMARGIN
		// NEW_PAGE_PER_REC
		// SKIP_IF_NO_LOWER_LEVEL_RECORDS
		// columnRows (FIELDNAME, CAPTION, WIDTH, DECIMALS, HIDDEN, KEEPTOTALS, ASKCRITERIA, FROMVALUE, TOVALUE)

		public LevelEditor ( 
			QuarofenProgram       program,
			DatabaseWithTables database
		)
		{
			this.program  = program;
			this.database = database;
			StartPosition = FormStartPosition.CenterScreen;
		}

		protected override void OnLoad ( EventArgs e )
		{
			base.OnLoad(e);

			SetSize(25,120);
			Text = "Αναφορές Χρήστη - Επίπεδο";

			// The table caption, sort order, filter and grouping are placed with Show, and the
			// last three are changed through the F6–F8 popup editors. The remaining settings use
			// Get with no validator.
			Say (1, 1, "Πίνακας");                                Show(1, 14, 40, "TABLE_CAPTION", -1, HorizontalAlignment.Left);
			Say (2, 1, "Ταξινόμηση");                             Show(2, 14, 40, "SORTORDER"    , -1, HorizontalAlignment.Left);  Button(2, 55, 4, "F6", false, onSortOrderClicked);
			Say (3, 1, "Φίλτρο");                                 Show(3, 14, 40, "PERMFILTER"   , -1, HorizontalAlignment.Left);  Button(3, 55, 4, "F7", false, onFilterClicked);
			Say (4, 1, "Ομαδοποίηση");                            Show(4, 14, 40, "GROUPBY"      , -1, HorizontalAlignment.Left);  Button(4, 55, 4, "F8", false, onGroupClicked);
			Say (5, 1, "Group Header");                           Get (5, 14, 40, "GROUPHEADER"  , -1, HorizontalAlignment.Left, null);
			Say (6, 1, "Group Footer");                           Get (6, 14, 40, "GROUPFOOTER"  , -1, HorizontalAlignment.Left, null);

			Say (1, 70, "Αριστερό περιθώριο");                    Get(1,90, 3, "LEFTMARGIN", -1, HorizontalAlignment.Left, null);  Say(1,95,"(χαρακτήρες)");    
			Say (2, 70, "Νέα σελίδα/εγγραφή");                    Get(2,90, 1, "NEW_PAGE_PER_REC", -1, HorizontalAlignment.Left, null);  Say(2,95,"(Ν/Ο)");    
			Say (3, 70, "Απόκρυψη εγγραφών αν δεν υπάρχουν εγγραφές σε...");
			Say (4,70,  "...κατώτερο επίπεδο");    Get(4,90, 1, "SKIP_IF_NO_LOWER_LEVEL_RECORDS", -1, HorizontalAlignment.Left, null);  Say(4,95,"(Ν/Ο)");    

			Line(7,1,120);

			// Each column key matches a key that scatter writes into every row and that gather
			// reads back, so a new column needs an entry in all three places.
			columns = new QuarofenGridColumnCollection();
			columns.Add (new QuarofenGridColumn("FIELDNAME", "Ονομα"  , 20,  validateFieldName)                                    );
			columns.Add (new QuarofenGridColumn("CAPTION"  , "Τίτλος" , 20,  validateCaption)                                      );
			columns.Add (new QuarofenGridColumn("WIDTH"    , "Πλάτος" , 6, 0  , HorizontalAlignment.Right,  validateWidth)         );
			columns.Add (new QuarofenGridColumn("DECIMALS" , "Δεκαδ." , 6, 0  , HorizontalAlignment.Right,  validateDecimals)      );
			columns.Add (new QuarofenGridColumn("HIDDEN"   , "Κρυφό"  , 5  ,  validateHidden)                                       );
			columns.Add (new QuarofenGridColumn("KEEPTOTALS","Αθρ."    , 5  ,  validateKeepTotals)                                  );
			columns.Add (new QuarofenGridColumn("ASKCRITERIA","Ερώτηση", 7  ,  validateAskCriteria)    );
			columns.Add (new QuarofenGridColumn("FROMVALUE", "Από τιμή", 10 , validateFromValue)                                  );
			columns.Add (new QuarofenGridColumn("TOVALUE"  , "Εως τιμή", 10 , validateToValue)                                    );
			// The grid's rows come from the model's "columnRows" list, which scatter builds from
			// the level's columns.
			grid = Grid (8,1,18,120,"columnRows",columns,ModelBase.DefaultFactory);
			grid.ReadWrite = true;

			// When UserReportLevel was set before the form loaded, its setter has already run
			// scatter, and this call builds the model again from the same, still unchanged level.
			if ( userReportLevel != null )
			{
                scatter();
			}

			ValidateEscape = true;
			// Binding happens after scatter so that formModel, which scatter creates, is the model
			// the controls bind to.
			Bind(formModel);
		}
		/// <summary>
		/// Each button handler ignores its arguments and the editor's result, so clicking does the
		/// same as pressing F6, F7 or F8.
		/// </summary>
		private void onSortOrderClicked ( QuarofenButton sender, Form ownerForm ) { onSortOrder(); }
		private void onFilterClicked    ( QuarofenButton sender, Form ownerForm ) { onPermFilter(); }
		private void onGroupClicked     ( QuarofenButton sender, Form ownerForm ) { onGroupBy();     }

		public  Level    UserReportLevel
		{
			// Assigning runs scatter at once, so the database must already be set and the level's
			// TableName must name a table it can find.
			set
			{
				userReportLevel = value;
				scatter();
			}
			get
			{
				return userReportLevel;
			}
		}

		private void scatter()
		{
			table = database.GetTable(userReportLevel.TableName);
			// If the table is not found, the method returns before it replaces formModel, so the
			// model stays as it was.
			if ( table == null ) return;
            
            formModel = new ModelBase();
			// Shown as caption followed by the table name in brackets.
			formModel["TABLE_CAPTION"]						    = table.Caption + " ("+table.Name+")";
			formModel["UPPER_LEVEL_RELATION"]					= userReportLevel.UpperLevelRelation;
			formModel["SORTORDER"]								= userReportLevel.SortOrder;
			formModel["PERMFILTER"]								= userReportLevel.PermanentFilter;
			formModel["GROUPBY"]								= userReportLevel.GroupByFieldNames;
			formModel["GROUPHEADER"]							= userReportLevel.GroupHeader;
			formModel["GROUPFOOTER"]							= userReportLevel.GroupFooter;
			formModel["LEFTMARGIN"]								= userReportLevel.LeftMargin;
			// Yes/no level options are edited as one-letter "N"/"O" text fields, and gather reads
			// them back with QuarofenStr.Yes.
			formModel["NEW_PAGE_PER_REC"]						= userReportLevel.NewPagePerRecord            ? "N" : "O";
			formModel["SKIP_IF_NO_LOWER_LEVEL_RECORDS"]			= userReportLevel.SkipIfNoLowerLevelRecords   ? "N" : "O";

			ModelList columnRows = new ModelList();
			foreach ( Column c in userReportLevel.Columns )
			{
				IModel columnRow = new ModelBase();
				columnRow["FIELDNAME"]  = c.FieldName;
				columnRow["CAPTION"]    = c.Caption;
				columnRow["WIDTH"]      = c.Width;
				columnRow["DECIMALS"]   = c.Decimals;
				// Flags go into the grid as "Ναι" or empty text, the same forms the grid
				// validators produce, and gather treats any non-empty text as true.
				columnRow["HIDDEN"]     = c.Hidden ? "Ναι" : "";
				columnRow["KEEPTOTALS"] = c.KeepTotals ? "Ναι" : "";
				columnRow["ASKCRITERIA"] = c.AskCriteria ? "Ναι" : "";
				columnRow["FROMVALUE"]  = c.FromValue;
				columnRow["TOVALUE"]    = c.ToValue;
				// Keeps the original Column object on its row so gather updates that object rather
				// than making a new one; rows added in the grid lack this entry and get a fresh
				// Column.
				columnRow["#column"]	= c;
				columnRows.Add(columnRow);
			}
			formModel["columnRows"] = columnRows;

		}

		private bool yesNoHandler ( QuarofenTextBox sender, object boundObj, ref String text, Form ownerForm )
		{
			bool res = QuarofenStr.Yes(text);
			text = res ? "N" : "O";
			return true;
		}

		/// <summary>
		/// Runs when a field name is entered: the typed text only preselects an entry in a pick
		/// list, and the row is then refilled from the choice. Every pick resets the caption,
		/// width, decimals, flags and value range, overwriting what the row held before.
		/// </summary>
		private bool validateFieldName ( QuarofenTextBox sender, object boundObj, ref String text, Form ownerForm )
		{
			IModel gridLine = boundObj as IModel;

			if ( ! selectField(ref text) ) return false;

			// Entries of the form ARDESC(name) are not table fields, so they get a fixed caption
			// "Τίτλος", width 30 and 0 decimals instead of values taken from a field.
			if ( text.StartsWith("ARDESC(") && text.EndsWith(")") )
			{
				gridLine["FIELDNAME"]  = text;
				gridLine["CAPTION"]    = "Τίτλος";
				gridLine["WIDTH"]      = 30;
				gridLine["DECIMALS"]   = 0;
				gridLine["HIDDEN"]     = string.Empty;
				gridLine["KEEPTOTALS"] = string.Empty;
				gridLine["ASKCRITERIA"] = string.Empty;
				gridLine["FROMVALUE"]  = string.Empty;
				gridLine["TOVALUE"]    = string.Empty;
			}
			else
			{
				// The width and decimals default to the field's own length and decimal count.
				Field field = table.Fields[text];
				if ( field == null ) return false;
				gridLine["FIELDNAME"]  = field.Name;
				gridLine["CAPTION"]    = field.Caption;
				gridLine["WIDTH"]      = field.Len;
				gridLine["DECIMALS"]   = field.Decimals;
				gridLine["HIDDEN"]     = string.Empty;
				gridLine["KEEPTOTALS"] = string.Empty;
				gridLine["ASKCRITERIA"] = string.Empty;
				gridLine["FROMVALUE"]  = string.Empty;
				gridLine["TOVALUE"]    = string.Empty;
			}
			return true;
		}

		/// <summary>
		/// Builds two parallel lists, display text and stored value, at the same indexes, so the
		/// index that SelectOne returns picks the value to store. Returns false when the user
		/// cancels the list.
		/// </summary>
		private bool selectField ( ref string enteredText )
		{
			List<string> options1 = new List<string>();
			List<string> options2 = new List<string>();
			foreach ( Field f in table.Fields )
			{
				options1.Add(f.Name+" - "+f.Caption);
				options2.Add(f.Name);
				// String fields with a sub-table relation get an extra ARDESC(name) entry right
				// after their own entry.
				if ( f.Type == FieldType.String && table.SubTableRelations[f.Name] != null )
				{
					options1.Add("ARDESC("+f.Name+") - "+f.Caption+", Τίτλος");
					options2.Add("ARDESC("+f.Name+")");
				}
			}

			// The list opens on an exact match of the entered text; failing that, on the first
			// value that starts with it, ignoring case. With values CODE, NAME, ARDESC(NAME) and
			// the text "na", IndexOf gives -1 and the loop stops at index 1. Empty text keeps 0,
			// and if nothing matches, -1 is passed on.
			int defoption = 0;
			if ( enteredText.Length > 0 )
			{
				defoption = options2.IndexOf(enteredText);
				if ( defoption == -1 )
				{
					for ( int i=0;  i<options2.Count;  i++ )
					{
						if ( QuarofenStr.SubStr(options2[i],0,enteredText.Length).ToLower().Equals(enteredText.ToLower()) )
						{
							defoption = i;
							break;
						}
					}
				}
			}

			int selectedIdx = Quest.SelectOne ( options1, "Επιλογή πεδίου", defoption, this );
			if ( selectedIdx == -1 ) return false;
			enteredText = options2[selectedIdx];

			return true;
		}

		/// <summary>
		/// Every grid validator below first rejects input while the row has no field name, so a
		/// field must be chosen before any other cell of the row is accepted.
		/// </summary>
		private bool validateCaption ( QuarofenTextBox sender, object boundObj, ref String text, Form ownerForm )
		{
			if ( Cv.ToString((boundObj as IModel)["FIELDNAME"]).Length == 0 ) return false;
			return text.Length > 0;
		}

		private bool validateWidth ( QuarofenTextBox sender, object boundObj, ref String text, Form ownerForm )
		{
			if ( Cv.ToString((boundObj as IModel)["FIELDNAME"]).Length == 0 ) return false;
			int width = Cv.ToInteger(text);
			// Zero and negative widths are rejected, and the cell text is replaced with the
			// converted integer.
			if ( width <= 0 ) return false;
			text = Cv.ToString(width);
			return true;
		}

		private bool validateDecimals ( QuarofenTextBox sender, object boundObj, ref String text, Form ownerForm )
		{
			if ( Cv.ToString((boundObj as IModel)["FIELDNAME"]).Length == 0 ) return false;
			int decimals = Cv.ToInteger(text);
			if ( decimals < 0 ) return false;
			text = Cv.ToString(decimals);
			return true;
		}

		/// <summary>
		/// Hidden, KeepTotals and AskCriteria share this logic: any input is accepted and turned
		/// into "Ναι" or empty text, according to QuarofenStr.Yes.
		/// </summary>
		private bool validateHidden ( QuarofenTextBox sender, object boundObj, ref String text, Form ownerForm )
		{
			if ( Cv.ToString((boundObj as IModel)["FIELDNAME"]).Length == 0 ) return false;
			bool res = QuarofenStr.Yes(text);
			text = res ? "Ναι" : string.Empty;
			return true;
		}

		private bool validateKeepTotals ( QuarofenTextBox sender, object boundObj, ref String text, Form ownerForm )
		{
			if ( Cv.ToString((boundObj as IModel)["FIELDNAME"]).Length == 0 ) return false;
			bool res = QuarofenStr.Yes(text);
			text = res ? "Ναι" : string.Empty;
			return true;
		}

		private bool validateAskCriteria ( QuarofenTextBox sender, object boundObj, ref String text, Form ownerForm )
		{
			if ( Cv.ToString((boundObj as IModel)["FIELDNAME"]).Length == 0 ) return false;
			bool res = QuarofenStr.Yes(text);
			text = res ? "Ναι" : string.Empty;
			return true;
		}

		/// <summary>
		/// A lone "?" shows a hint and is refused. The hint says a value of "@" asks the user at
		/// run time; any other text, empty included, is stored as typed.
		/// </summary>
		private bool validateFromValue ( QuarofenTextBox sender, object boundObj, ref String text, Form ownerForm )
		{
			if ( Cv.ToString((boundObj as IModel)["FIELDNAME"]).Length == 0 ) return false;
			if ( text == "?" )
			{
				Quest.Inform("Δώστε το κατώτερο όριο.\r\nΜια τιμή \"@\" προκαλεί ερώτηση στον χρήστη τη στιγμή της εκτέλεσης",this,null);
				return false;
			}
			return true;
		}
		
		private bool validateToValue ( QuarofenTextBox sender, object boundObj, ref String text, Form ownerForm )
		{
			if ( Cv.ToString((boundObj as IModel)["FIELDNAME"]).Length == 0 ) return false;
			if ( text == "?" )
			{
				Quest.Inform("Δώστε το ανώτερο όριο.\r\nΜια τιμή \"@\" προκαλεί ερώτηση στον χρήστη τη στιγμή της εκτέλεσης",this,null);
				return false;
			}
			return true;
		}

		/// <summary>
		/// F6, F7 and F8 open the same editors as the buttons and return true, so the base class
		/// does not handle these keys as well.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if ( keyData == Keys.F6 )
			{
				onSortOrder();
				return true;
			}

			if ( keyData == Keys.F7 )
			{
				onPermFilter();
				return true;
			}

			if ( keyData == Keys.F8 )
			{
				onGroupBy();
				return true;
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Loads the current sort string into a FieldsExpression for the table and opens its popup.
		/// If the popup returns false, the model keeps its old value. Grouping below uses the same
		/// sequence string form, while the filter uses the values form.
		/// </summary>
		private bool onSortOrder()
		{
			FieldsExpression sortOrder = new FieldsExpression(table);
			string expr = Cv.ToString(formModel["SORTORDER"]);
			sortOrder.FromSequenceCompactString(expr);
			if ( ! sortOrder.PopupEditor(FieldsExpression.EditorMode.SortOrder,this) ) return false;
			formModel["SORTORDER"] = sortOrder.ToSequenceCompactString();
			return true;
		}

		private bool onPermFilter()
		{
			FieldsExpression permFilter = new FieldsExpression(table);
			string expr = Cv.ToString(formModel["PERMFILTER"]);
			permFilter.FromValuesCompactString(expr);
			if ( ! permFilter.PopupEditor(FieldsExpression.EditorMode.Filter,this) ) return false;
			formModel["PERMFILTER"] = permFilter.ToValuesCompactString();
			return true;
		}

		private bool onGroupBy()
		{
			FieldsExpression groupBy = new FieldsExpression(table);
			string expr = Cv.ToString(formModel["GROUPBY"]);
			groupBy.FromSequenceCompactString(expr);
			if ( ! groupBy.PopupEditor(FieldsExpression.EditorMode.GroupOrder,this) ) return false;
			formModel["GROUPBY"] = groupBy.ToSequenceCompactString();
			return true;
		}

		/// <summary>
		/// Always returns true after gather, so this method never stops a commit.
		/// </summary>
		protected override bool onBeforeCommit()
		{
			gather();
			return true;
		}

		/// <summary>
		/// Copies the model back into the level; the table caption and the relation entry set by
		/// scatter are not written back.
		/// </summary>
		private void gather()
		{
			userReportLevel.SortOrder             = Cv.ToString(formModel["SORTORDER"]);
			userReportLevel.PermanentFilter       = Cv.ToString(formModel["PERMFILTER"]);
			userReportLevel.GroupByFieldNames     = Cv.ToString(formModel["GROUPBY"]);
			userReportLevel.GroupHeader           = Cv.ToString(formModel["GROUPHEADER"]);
			userReportLevel.GroupFooter           = Cv.ToString(formModel["GROUPFOOTER"]);
			userReportLevel.LeftMargin            = Cv.ToInteger(formModel["LEFTMARGIN"]);
			// Stored as "N"/"O" by scatter; QuarofenStr.Yes turns the text back into the flag.
			userReportLevel.NewPagePerRecord      = QuarofenStr.Yes(formModel["NEW_PAGE_PER_REC"]);
			userReportLevel.SkipIfNoLowerLevelRecords = QuarofenStr.Yes(formModel["SKIP_IF_NO_LOWER_LEVEL_RECORDS"]);

			// The column list is rebuilt in grid row order, so rows deleted in the grid drop out
			// of the level and reordered rows keep their new order.
			userReportLevel.Columns.Clear();
			foreach ( IModel columnRow in formModel.RelatedModelList("columnRows") )
			{

				Column c = (Column)columnRow["#column"];
				// A new grid row has no stored Column, so a new one is created for it.
				if ( c == null ) c = new Column();

				c.FieldName  = Cv.ToString(columnRow["FIELDNAME"]);
				c.Caption    = Cv.ToString(columnRow["CAPTION"]);
				c.Width      = Cv.ToInteger(columnRow["WIDTH"]);
				c.Decimals   = Cv.ToInteger(columnRow["DECIMALS"]);
				c.Hidden     = Cv.ToString(columnRow["HIDDEN"]).Length > 0;
				c.KeepTotals = Cv.ToString(columnRow["KEEPTOTALS"]).Length >  0;
				c.AskCriteria = Cv.ToString(columnRow["ASKCRITERIA"]).Length > 0;
				c.FromValue  = Cv.ToString(columnRow["FROMVALUE"]);
				c.ToValue    = Cv.ToString(columnRow["TOVALUE"]);

				userReportLevel.Columns.Add(c);
			}
			
		}

	}

}

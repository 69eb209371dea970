using System;
using System.Collections.Generic;
using EvriRio.DAL;
using EvriRio.Reports.Criteria;
using System.Windows.Forms;

namespace EvriRio.Reports.UserReport
{
	/// <summary>
	/// Report built at run time from a list of levels; each level is one table in a parent-child
	/// chain, printed as nested rows under the level above it.
	/// </summary>
	public class UserReport : ReportBase
	{
		private DatabaseWithTables database;
		private List<Level> levels = new List<Level>();

		/// <summary>
		/// Create a new instance.
		/// </summary>
		public UserReport(DatabaseWithTables database)
		{
			this.database = database;
		}
		/// <summary>
		/// Dynamically builds the criteria to be used for this report.
		/// </summary>
		/// <remarks>
		/// When this method is called, the report uses the properties stored
		/// in the disk table in order to generate the criteria to ask.
		/// </remarks>
		/// <returns>
		/// Returns an istance of a class deriving from BaseCriteria, which 
		/// contains a list of criteria.
		/// </returns>
		public override BaseCriteria CreateCriteria()
		{
			// The variable domain embeds the caption, so two user reports with the same caption
			// share saved criteria values.
			BaseCriteria crit = new BaseCriteria(database, Caption, "userReport[" + Caption + "]");

			for(int i = 0; i < levels.Count; ++i)
			{
				Level lev = levels[ i ];

				// PrepareRuntime runs before GenerateCriteria because the columns need their
				// resolved fields and subtable relations to choose which criterion type to create.
				lev.PrepareRuntime(database);
				lev.GenerateCriteria(crit);
			}
			return crit;
		}
		/// <summary>
		/// Prepares the report in order to run it.
		/// </summary>
		/// <param name="criteria">The criteria list filled out by the user.</param>
		/// <param name="output">Specifies where to create the output of the report.</param>
		/// <param name="ownerForm">Parent form for GUI components.</param>
		/// <returns></returns>
		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			for(int i = 0; i < levels.Count; ++i)
			{
				Level lev = levels[ i ];

				// Runs again here because Prepare may be called on a fresh instance, and columns
				// hold the criterion objects they created, which CriteriaAvailable reads.
				lev.PrepareRuntime(database);
				lev.CriteriaAvailable(criteria);
			}

			return true;
		}

		/// <summary>
		/// Return the list of table hierarchy levels.
		/// </summary>
		public List<Level> Levels
		{
			get
			{
				return levels;
			}
		}

		/// <summary>
		/// Prints the report's heading lines to the provided paginator.
		/// </summary>
		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			base.standardPageHeader(paginator);

			foreach(Level lev in levels)
			{
				lev.PrintHeader(paginator);
			}
			paginator.SeparatorLine(false);
		}

		/// <summary>
		/// Runs the report, the actual work is done by this function.
		/// </summary>
		/// <param name="paginator">The paginator provided by the calling object.</param>
		protected override void onRun(IReportPaginator paginator)
		{
			// Resolving again before printing also zeroes every column's group and grand totals,
			// so a second run does not add to the first run's totals.
			foreach(Level lev in levels) 
				lev.PrepareRuntime(database);

			// Only the first level is started; it recurses into deeper levels once per record. An
			// empty level list prints nothing but still finishes the report.
			if(levels.Count > 0) levels[0].Run(paginator, null, levels, 0);

			paginator.ReportFinished();
		}

		/// <summary>
		/// Exports the report configuration (not the report output) 
		/// into a new FastText object.
		/// </summary>
		/// <returns>A new instance of object.</returns>
		public FastText ToFastText()
		{
			FastText ft = new FastText();

			ft.Set("Caption", Caption);
			ft.Set("Landscape", Landscape);
			ft.Set("FontName", FontName);
			// FontSize is stored as decimal and converted back to float on load, so the value
			// round-trips through the decimal form.
			ft.Set("FontSize", (decimal)FontSize);

			FastTextCollection levels = new FastTextCollection();
			foreach(Level level in this.levels)
				levels.Add(level.ToFastText());
			ft.Set("Levels", levels);

			return ft;
		}
		/// <summary>
		/// Reads the properties of this instance using the provided FastText object.
		/// </summary>
		/// <param name="ft">The provided object.</param>
		public void FromFastText(FastText ft)
		{
			Caption = ft.Get("Caption", String.Empty);
			Landscape = ft.Get("Landscape", true);
			FontName = ft.Get("FontName", "Courier New");
			// Defaults here apply to keys missing from a stored layout: landscape, Courier New, 9
			// points.
			FontSize = (float)(ft.Get("FontSize", 9m));

			FastTextCollection levels = ft.GetCollection("Levels");
			// Existing levels are discarded first, so loading replaces the layout instead of
			// merging with it.
			Levels.Clear();
			foreach(FastText level in levels)
			{
				Level obj = new Level();
				obj.FromFastText(level);
				Levels.Add(obj);
			}
		}
	}

	/// <summary>
	/// One printed field of a level, with its optional fixed range, optional user-asked criteria
	/// and optional totals. Runtime fields are valid only after PrepareRuntime.
	/// </summary>
	public class Column
	{
		public string FieldName;
		public string Caption;
		public bool Hidden;
		public int Width;
		public int Decimals;
		public string FromValue;
		public string ToValue;
		public bool KeepTotals;
		public bool AskCriteria;

		private string userEnteredFilter = String.Empty; // from criteria
		private Field runtimeField;
		private bool runtimeWantSubtableDescription;
		private SubTableRelation runtimeSubtableRelation;
		private decimal runtimeGroupTotal;
		private decimal runtimeGrandTotal;
		private LookupRangeCriterio runtimeStringCriterio;
		private DateRangeCriterio runtimeDateCriterio;
		private DecimalCriterio runtimeDecimalFromCriterio, runtimeDecimalToCriterio;
		
		/// <summary>
		/// Locates actual objects referenced by each column of the report.
		/// </summary>
		public void PrepareRuntime(Table table)
		{
			runtimeGroupTotal = 0m;
			runtimeGrandTotal = 0m;
			runtimeWantSubtableDescription = false;

			string runtimeFieldName = FieldName;
			// A name such as "ARDESC(CODE)" prints the subtable description for field CODE:
			// Substring(7, Length - 8) strips the 7-character prefix and the closing parenthesis.
			if(FieldName.StartsWith("ARDESC(") && FieldName.EndsWith(")"))
			{
				runtimeFieldName = FieldName.Substring(7, FieldName.Length - 8);
				runtimeWantSubtableDescription = true;
			}
			// Both lookups use the stripped name; only a missing field is an error, while a
			// missing subtable relation just turns off description printing.
			runtimeField = table.Fields[runtimeFieldName];
			runtimeSubtableRelation = table.SubTableRelations[runtimeFieldName];

			if(runtimeField == null)
				throw new Exception("Αγνωστο πεδίο " + runtimeFieldName);
		}
		/// <summary>
		/// Create the criteria needed for this column and inserts them into the
		/// provided collection.
		/// </summary>
        public void GenerateCriteria(List<BaseCriterio> list, string varPrefix, Table table, string filter)
		{
			// Columns without AskCriteria add nothing, so their criterion fields stay null and
			// CriteriaAvailable later skips them.
			if(AskCriteria == false) return;
			
			// Field types other than string, date and numeric get no criterion.
			if(runtimeField.Type == FieldType.String)
			{
				if(runtimeSubtableRelation == null)
				{
					// The variable name is the level's table name plus the field name, which keeps
					// identical field names on different levels apart.
					runtimeStringCriterio = new LookupRangeCriterio(Caption, varPrefix + FieldName,
						table, FieldName, Width, null, 0, filter, true);
                    list.Add(runtimeStringCriterio);
				}
				else
				{
					// if this field is associated with a subtable, use the subtable's
					// description field instead
					TableWithSubtables tableWithSubtables = table.Database.GetTableWithSubtables();
					SubTable subtable = 
						tableWithSubtables.FindSubTableByPinValue(runtimeSubtableRelation.SubtablePinValue);

					// Lookup range over the subtable codes (PA_CODE, 4 wide) with PA_DESCR shown,
					// limited to the subtable named by the relation's pin value.
					runtimeStringCriterio = new LookupRangeCriterio(Caption, varPrefix + FieldName,
						tableWithSubtables, "PA_CODE", 4, "PA_DESCR", 30, subtable.GetSqlFilter(), true);
                    list.Add(runtimeStringCriterio);
				}

				return;
			}
			if(runtimeField.Type == FieldType.Date)
			{
				// Both dates start at DateTime.MinValue, the empty value.
				runtimeDateCriterio = new DateRangeCriterio(Caption, varPrefix + FieldName,
					DateTime.MinValue, DateTime.MinValue);
                list.Add(runtimeDateCriterio);

				return;
			}
			if(runtimeField.Type == FieldType.Numeric)
			{
				// Numeric ranges use two separate variables suffixed "From" and "To".
				runtimeDecimalFromCriterio = new DecimalCriterio("Από " + Caption, varPrefix + FieldName + "From",
					Width, -1, 0m);
				runtimeDecimalToCriterio = new DecimalCriterio("Εως " + Caption, varPrefix + FieldName + "To",
					Width, -1, 0m);

                list.Add(runtimeDecimalFromCriterio); list.Add(runtimeDecimalToCriterio);

				return;
			}
		}
		/// <summary>
		/// Updates the provided object with the values entered by the user (used
		/// later to get the user-entered filter).
		/// </summary>
		public void CriteriaAvailable(BaseCriteria criteria, string varPrefix, Table table)
		{
			if(AskCriteria == false) return;

			// Checks follow the order the criteria were created in; at most one kind exists per
			// column.
			if(runtimeStringCriterio != null)
			{
				userEnteredFilter = runtimeStringCriterio.GetSqlFilter(
					table.Database.Driver, criteria,
					runtimeWantSubtableDescription ? FieldName.Substring(7, FieldName.Length - 8) : FieldName);

				return;
			}
			if(runtimeDateCriterio != null)
			{
				userEnteredFilter = runtimeDateCriterio.GetSqlFilter(
					table.Database.Driver, criteria, FieldName);

				return;
			}
			if(runtimeDecimalFromCriterio != null && runtimeDecimalToCriterio != null)
			{
				decimal from = Cv.ToDecimal(criteria[ runtimeDecimalFromCriterio.VariableName ]);
				decimal to = Cv.ToDecimal(criteria[ runtimeDecimalToCriterio.VariableName ]);
				List<string> conditions = new List<string>();

				// Zero means no bound, so a range that really starts or ends at 0 cannot be asked
				// for; both zero gives an empty filter.
				if(from != 0m) conditions.Add(FieldName + " >= " 
					+ table.Database.Driver.FormatDecimal(from));

				if(to != 0m) conditions.Add(FieldName + " <= " 
					+ table.Database.Driver.FormatDecimal(to));

				userEnteredFilter = SqlSyntax.And(conditions);
			}
		}

		/// <summary>
		/// Creates a part of a filter condition, for this column, combining
		/// conditions provided by the user in the criteria dialog and the
		/// user entered from-to values in the Column Editor properties page.
		/// </summary>
        public string CreateRangeCondition(DatabaseDriver driver)
		{
			List<string> conditions = new List<string>();

			// The user-entered filter and the fixed FromValue/ToValue are ANDed, so the narrower
			// of the two ranges applies.
			if( userEnteredFilter.Length > 0 )conditions.Add(userEnteredFilter);

			if(FromValue.Length > 0)
			{
                if (runtimeField.Type == FieldType.String)
                {
                    conditions.Add("`" + FieldName + "` >= " + driver.FormatString(FromValue));
                }
                else if (runtimeField.Type == FieldType.Numeric)
                {
                    decimal tmp_num = Cv.ToDecimal(FromValue);
                    conditions.Add("`" + FieldName + "` >= " + driver.FormatDecimal(tmp_num));
                }
                else if (runtimeField.Type == FieldType.Date)
                {
                    // A date that does not convert to a real date (MinValue) adds no bound rather
                    // than a condition on the minimum date.
                    DateTime tmp_date = Cv.ToDateTime(FromValue);
                    if (tmp_date != DateTime.MinValue)
                    {
                        conditions.Add("`" + FieldName + "` >= " + driver.FormatDate(tmp_date));
                    }
                }
			}
			if(ToValue.Length > 0)
			{
                if (runtimeField.Type == FieldType.String)
                {
                    conditions.Add("`" + FieldName + "` <= " + driver.FormatString(ToValue));
                }
                else if (runtimeField.Type == FieldType.Numeric)
                {
                    decimal tmp_num = Cv.ToDecimal(ToValue);
                    conditions.Add("`" + FieldName + "` <= " + driver.FormatDecimal(tmp_num));
                }
                else if (runtimeField.Type == FieldType.Date)
                {
                    DateTime tmp_date = Cv.ToDateTime(ToValue);
                    if (tmp_date != DateTime.MinValue)
                    {
                        conditions.Add("`" + FieldName + "` <= " + driver.FormatDate(tmp_date));
                    }
                }
			}

			return SqlSyntax.And(conditions);
		}

		/// <summary>
		/// Prints column captions.
		/// </summary>
		public void PrintHeader(IReportPaginator paginator)
		{
			// Numeric captions are right-aligned to sit over right-aligned numbers.
			System.Windows.Forms.HorizontalAlignment align = (runtimeField.Type == FieldType.Numeric
				? System.Windows.Forms.HorizontalAlignment.Right
				: System.Windows.Forms.HorizontalAlignment.Left);

			paginator.AddString(Caption, Width, align);
		}

		/// <summary>
		/// Prints the provided table record.
		/// </summary>
		public void Print(Record record, IReportPaginator paginator)
		{
			if(runtimeField == null) 
				throw new Exception("PrepareRuntime() not called");

			// Description mode prints the subtable text for the stored code; a blank code prints
			// an empty cell without a lookup.
			if(runtimeWantSubtableDescription && runtimeSubtableRelation != null)
			{
				string description = String.Empty;
				string code = Cv.ToString(record[runtimeSubtableRelation.LocalFieldName]);

				if(code.Trim().Length > 0)
				{
                    TableWithSubtables tableWithSubtables = record.Table.Database.GetTableWithSubtables(); 
					SubTable subtable = tableWithSubtables.FindSubTableByPinValue(
						runtimeSubtableRelation.SubtablePinValue );

					description = subtable.GetDescription(code);
				}

				paginator.AddString(description, Width, System.Windows.Forms.HorizontalAlignment.Left);
				return;
			}
			if(runtimeField.Type == FieldType.String)
			{
				string value = Cv.ToString(record[FieldName]);
				paginator.AddString(value, Width, System.Windows.Forms.HorizontalAlignment.Left);
				return;
			}
			if(runtimeField.Type == FieldType.Numeric)
			{
				decimal value = Cv.ToDecimal(record[FieldName]);
				paginator.AddDecimal(value, Width, Decimals);
				return;
			}
			if(runtimeField.Type == FieldType.Date)
			{
				DateTime value = Cv.ToDateTime(record[FieldName]);
				paginator.AddDate(value, Width);
				return;
			}
		}

		/// <summary>
		/// Return true when this column needs a footer (that is NOT hidden, and
		/// is a numeric type calculating block totals).
		/// </summary>
		public bool NeedFooter()
		{
			if(runtimeField == null)
				throw new Exception("NeedFooter(): PrepareRuntime() should be called first!");

			// Hidden columns print no footer cell, matching the header and row layout, which also
			// skip them.
			if(runtimeField.Type == FieldType.Numeric && KeepTotals == true
				&& Hidden == false ) return true;
				
			return false;
		}

		/// <summary>
		/// Updates column totals for the current line.
		/// </summary>
		public void UpdateTotals(Record record)
		{
			if(runtimeField.Type != FieldType.Numeric || KeepTotals == false) 
				return;

			decimal val = Cv.ToDecimal(record[FieldName]);
			
			// With Decimals not -1, each value is rounded before adding, so totals match the
			// printed figures; for example 1.004 and 1.004 at 2 decimals total 2.00, not 2.008.
			if(Decimals != -1)
				val = QuarofenMath.Round(val, Decimals);

			runtimeGroupTotal += val;
			runtimeGrandTotal += val;
		}

		/// <summary>
		/// Resets the columns group total.
		/// </summary>
		public void ResetGroupTotal()
		{
			runtimeGroupTotal = 0m;
		}

		/// <summary>
		/// Prints the footer of the totals (either group total or grand total).
		/// </summary>
		public void PrintFooter(IReportPaginator paginator, bool use_group_total)
		{
			if(KeepTotals == true && runtimeField.Type == FieldType.Numeric)
			{
				// Group totals are zeroed at each group change; grand totals only in
				// PrepareRuntime.
				decimal total = use_group_total ? runtimeGroupTotal : runtimeGrandTotal;
				paginator.AddDecimal(total, Width, Decimals);
				return;
			}
			// Non-total columns print a blank cell of the same width so the totals line up under
			// their columns.
			paginator.AddString(String.Empty, Width, System.Windows.Forms.HorizontalAlignment.Left);
			
		}

		/// <summary>
		/// Creates a fast text representation for this column.
		/// </summary>
		public FastText ToFastText()
		{
			FastText ft = new FastText();

			ft.Set("FieldName", FieldName);
			ft.Set("Caption", Caption);
			ft.Set("Hidden", Hidden);
			ft.Set("Width", Width);
			ft.Set("Decimals", Decimals);
			ft.Set("FromValue", FromValue);
			ft.Set("ToValue", ToValue);
			ft.Set("KeepTotals", KeepTotals);
			ft.Set("AskCriteria", AskCriteria);

			return ft;
		}
		/// <summary>
		/// Reads this object's properties using the values of the provided
		/// fast text object.
		/// </summary>
		public void FromFastText(FastText ft)
		{
			FieldName = ft.Get("FieldName", String.Empty);
			Caption = ft.Get("Caption", String.Empty);
			Hidden = ft.Get("Hidden", false);
			Width = ft.Get("Width", 0);
			Decimals = ft.Get("Decimals", 0);
			FromValue = ft.Get("FromValue", String.Empty);
			ToValue = ft.Get("ToValue", String.Empty);
			KeepTotals = ft.Get("KeepTotals", false);
			AskCriteria = ft.Get("AskCriteria", false);

			// A stored range of "@" to "@" is read as a request to ask criteria, and the fixed
			// range is cleared.
			if(FromValue == "@" && ToValue== "@")
			{
				AskCriteria = true;
				FromValue = String.Empty;
				ToValue = String.Empty;
			}
		}
	}

	/// <summary>
	/// One table in the report hierarchy. Its records are filtered by the current record of the
	/// level above through UpperLevelRelation.
	/// </summary>
	public class Level
	{
		public string TableName;
		public string UpperLevelRelation;
		public string SortOrder;
		public string PermanentFilter;
		public int LeftMargin;
		public string GroupByFieldNames;
		public string GroupHeader;
		public string GroupFooter;
		public bool NewPagePerRecord;
		public bool SkipIfNoLowerLevelRecords;
		private List<Column> columns = new List<Column>();

		private Table runTimeTable;
		private string[] runTimeGroupFieldNames;
		private System.Collections.ArrayList runTimeGroupLastValues;

		/// <summary>
		/// Returns the collection of columns defined for this table.
		/// </summary>
		public List<Column> Columns
		{
			get
			{
				return columns;
			}
		}

		/// <summary>
		/// Locates actual referenced table and also property PrepareRuntime()
		/// for all defined columns.
		/// </summary>
		public void PrepareRuntime(DatabaseWithTables database)
		{
			runTimeTable = database.GetTable(TableName);
			if(runTimeTable == null)
				throw new Exception("PrepareRuntime(): Unknown table \"" 
					+ TableName + "\"");

			// A comma-separated list such as "A,B" gives two group fields; an empty string turns
			// grouping off.
			if(GroupByFieldNames.Length == 0)
				runTimeGroupFieldNames = new string[]{ };
			else if(GroupByFieldNames.IndexOf(',') == -1)
				runTimeGroupFieldNames = new string[]{ GroupByFieldNames };
			else
				runTimeGroupFieldNames = GroupByFieldNames.Split(new char[]{ ',' });

			// Last group values are cleared so the first record always opens a new group.
			runTimeGroupLastValues = new System.Collections.ArrayList();
			foreach(Column col in columns)
				col.PrepareRuntime(runTimeTable);
		}

		/// <summary>
		/// Populates the specfied criteria with criteria needed by this report.
		/// </summary>
		/// <param name="criteria">The provided criteria.</param>
		public void GenerateCriteria(BaseCriteria criteria)
		{
            List<BaseCriterio> list = new List<BaseCriterio>();

			foreach(Column col in columns)
				col.GenerateCriteria(list, TableName, runTimeTable, string.Empty);

			// Levels with no asked criteria add no subtitle or gap to the dialog.
			if(list.Count > 0)
			{
				criteria.Criteria.Add(new SubtitleCriterio(runTimeTable.Caption));
				criteria.Criteria.AddRange(list);
				criteria.Criteria.Add(new GapCriterio());
			}
		}

		/// <summary>
		/// Updates columns with the user-entered data, initializes the
		/// levels for printing.
		/// </summary>
		public void CriteriaAvailable(BaseCriteria criteria)
		{
			foreach(Column col in columns)
				col.CriteriaAvailable(criteria, TableName, runTimeTable);
		}

		/// <summary>
		/// Prints the level's headers.
		/// </summary>
		public void PrintHeader(IReportPaginator paginator)
		{
			if(LeftMargin > 0) paginator.AddEmptyCell(LeftMargin);

			foreach(Column col in Columns)
				if(col.Hidden == false)
					col.PrintHeader(paginator);
			paginator.LineFinished(null);
		}

		/// <summary>
		/// Creates and returns the count of records which match the level's criteria. Used
		/// by the upper level to determine wheter this level has at least one record for
		/// what it's trying to PrintHeader.
		/// </summary>
		/// <param name="upperRecord">
		/// The currently active upper record level, or null
		/// if this is the top level (i.e. no upper level exists).
		/// </param>
		/// <returns>
		/// The count of matching active records.
		/// </returns>
		public int CountRecords(Record upperRecord)
		{
			return countIdentities(upperRecord);
		}

        /// <summary>
        /// Runs the report level. The total work is done by this function, which is called
        /// from UserReport.onRun(), the top-level report instance.
        /// </summary>
        /// <param name="paginator">
        /// The IReportPaginator instance used to actually print things and determine
        /// when the print document will finish.
        /// </param>
        /// <param name="upperRecord">
        /// The upper-level record which is "active" for this very instance of Run() call,
        /// or null when this is the top-level of the hierarchy of reports.
        /// </param>
        /// <param name="levels">
        /// The one and only list of levels, used here to determine if we are the last one
        /// in the hierarchy (i.e. not to look for next level to look for)!
        /// </param>
        /// <param name="my_level_index">
        /// My level index, used to look-up "myself" in levels list.
        /// </param>
        /// <remarks>
        /// This is a recursive function. It calls itself one for each child, grand-child etc.
        /// records. It passes "itself" (see parameter my_level_index) to its "child" instance,
        /// so that the child knows exactly where it stands so "find its way" to the next
        /// generation of records.
        /// </remarks>
		public void Run(IReportPaginator paginator, Record upperRecord, List<Level> levels, int my_level_index)
		{
			// The full list of keys is loaded first and each record is loaded one by one, keeping
			// only one row in memory per level.
			List<PrimaryKey> identities = loadIdentities(upperRecord);
			bool first_record_prined = false;

			for(int i = 0; i < identities.Count; ++i)
			{
				// Cancellation and progress are checked only at the top level, so a cancel takes
				// effect between top-level records. For example, record 5 of 20 reports 25
				// percent.
				if(my_level_index == 0)
				{
					if(paginator.Canceled) return;
					paginator.NotifyProgress(i * 100 / identities.Count);
				}

				PrimaryKey key = identities[ i ];
				Record record = runTimeTable.LoadRec(key);

				// Rows missing when loaded by key are skipped.
				if(record == null)
					continue;

				// Each candidate row costs one count query on the next level when this is turned
				// on.
				if(SkipIfNoLowerLevelRecords && my_level_index < levels.Count - 1
					&& levels[ my_level_index + 1 ].CountRecords(record) == 0)
					continue;

				// The page break goes before every printed record except the first, so no blank
				// leading page appears.
				if(NewPagePerRecord && first_record_prined)
					paginator.PageFinished();

				first_record_prined = true;

				// Group check comes before printing, so a new group's header prints above its
				// first row and the previous group's footer above that.
				checkGroupBy(paginator, record, false);
				printColumns(record, paginator);
				updateTotals(record);

				if(my_level_index < levels.Count - 1)
				{
					levels[ my_level_index + 1 ].Run(paginator, record, levels, my_level_index + 1);
				}
			}

			// Closes the last open group, then prints the grand totals; both run even when no
			// record matched.
			checkGroupBy(paginator, null, true);
			printGrandTotals(paginator, my_level_index);
		}

		private void prepareConditions(Record upperRecord, ref string condition, ref string order_by)
		{
            DatabaseDriver driver = runTimeTable.Database.Driver;
			List<string> conditions = new List<string>();

            // add the permanent filter
			FieldsExpression permanentFilter = new FieldsExpression(runTimeTable);
			permanentFilter.FromValuesCompactString(PermanentFilter);
			conditions.AddRange(permanentFilter.CreateFilterConditions(runTimeTable.Database.Driver));

			// ako eimai megalyteroy epipedou, prosthetw ton periorismo gia na veltiwthw thn taxythta
			if(upperRecord != null)
			{
				Relation parent = upperRecord.Table.Relations[ UpperLevelRelation ];
				conditions.AddRange(parent.GetSqlConditions(upperRecord));	
			}

			// add each field's specified range (FROM - TO)
			foreach(Column fld in Columns)
			{
				string rangeCondition = fld.CreateRangeCondition(driver);
				if(rangeCondition != null && rangeCondition.Length > 0)
					conditions.Add(rangeCondition);
			}
			
			// prepare the ORDER BY statement to be used in the query
			FieldsExpression sortOrder = new FieldsExpression(runTimeTable);
			FieldsExpression groupOrder = new FieldsExpression(runTimeTable);

			sortOrder.FromSequenceCompactString(SortOrder);
			groupOrder.FromSequenceCompactString(GroupByFieldNames);

            List<string> order_fields = new List<string>();
            // Group fields sort first, so rows of one group are adjacent; without this a group
            // would reopen at each value change.
            order_fields.AddRange(groupOrder.CreateOrderBys());
            order_fields.AddRange(sortOrder.CreateOrderBys());

			condition = SqlSyntax.And(conditions);
            order_by = SqlSyntax.Join(order_fields);
		}

		private int countIdentities(Record upperRecord)
		{
			string condition = string.Empty, order_by = string.Empty;
			prepareConditions(upperRecord, ref condition, ref order_by);
			// The count ignores ordering and uses the same conditions as loading, so it agrees
			// with the rows Run would print.
			return runTimeTable.Count(condition);
		}

		private List<PrimaryKey> loadIdentities(Record upperRecord)
		{
			string condition = string.Empty, order_by = string.Empty;
			prepareConditions(upperRecord, ref condition, ref order_by);
			return runTimeTable.LoadIdentities(condition, order_by);
		}
		
		private void printGrandTotals(IReportPaginator paginator, int my_level_index)
		{
			bool is_primary = my_level_index == 0;
			paginator.SeparatorLine(is_primary);
			printFooter(paginator, false, LeftMargin);
		}

		private void checkGroupBy(IReportPaginator paginator, Record rec, bool finished)
		{
			if(runTimeGroupFieldNames.Length == 0) return;
			if(finished)
			{
				printGroupFooter(paginator);
				runTimeGroupLastValues.Clear();
				return;
			}

			if(groupChanged(rec))
			{
				// No footer before the first group, since no group is open yet.
				if(runTimeGroupLastValues.Count > 0) 
					printGroupFooter(paginator);
				resetGroupTotals();
				printGroupHeader(paginator, rec);
				updateGroupValues(rec);
			}
		}

		private void resetGroupTotals()
		{
			foreach(Column col in columns)
				col.ResetGroupTotal();
		}

		private void updateTotals(Record rec)
		{
			foreach(Column col in columns)
				col.UpdateTotals(rec);
		}

		private void printGroupHeader(IReportPaginator paginator, Record rec)
		{
			if(LeftMargin > 0)
				paginator.AddString(string.Empty, LeftMargin, System.Windows.Forms.HorizontalAlignment.Left);

			// The header is printed at its own length, not column widths, so it is not aligned to
			// the columns.
			if(GroupHeader.Length > 0)
				paginator.AddString(GroupHeader, GroupHeader.Length, System.Windows.Forms.HorizontalAlignment.Left);

			foreach(string fieldName in runTimeGroupFieldNames)
			{
				string cap = Cv.ToString(rec[ fieldName ]);
				// Empty group values print a visible placeholder instead of nothing.
				if(cap.Length == 0) cap = "(κενό)";
				paginator.AddString(cap, cap.Length, System.Windows.Forms.HorizontalAlignment.Left);
				if(runTimeTable.SubTableRelations[ fieldName ] != null)
				{
					SubTableRelation rel = runTimeTable.SubTableRelations[ fieldName ];
					string code = Cv.ToString(rec[ rel.LocalFieldName ]);
                    TableWithSubtables tableWithSubtables = runTimeTable.Database.GetTableWithSubtables();
					SubTable subtable = tableWithSubtables.FindSubTableByPinValue(rel.SubtablePinValue);
					string description = subtable.GetDescription(code);
					paginator.AddString(description, description.Length, System.Windows.Forms.HorizontalAlignment.Left);
				}
			}
			paginator.LineFinished(null);
			paginator.SeparatorLine(false);
		}

		private void printGroupFooter(IReportPaginator paginator)
		{
			paginator.SeparatorLine(false);
			printFooter(paginator, true, LeftMargin);
			paginator.LineFinished(null);
		}

		private bool groupChanged(Record rec)
		{
			// A count mismatch only happens before the first group, which forces a change.
			if(runTimeGroupLastValues.Count != runTimeGroupFieldNames.Length) return true;
			for(int i = 0; i < runTimeGroupFieldNames.Length; ++i )
			{
				// Values compare as strings, so values that convert to the same text count as one
				// group.
				string last_value = (string)runTimeGroupLastValues[ i ];
				string cur_value = Cv.ToString(rec[ runTimeGroupFieldNames[ i ] ]);
				if(last_value != cur_value)
					return true;
			}
			return false;
		}

		private void updateGroupValues(Record rec)
		{
			while(runTimeGroupLastValues.Count < runTimeGroupFieldNames.Length)
				runTimeGroupLastValues.Add(string.Empty);

			for(int i = 0; i < runTimeGroupFieldNames.Length; ++i )
				runTimeGroupLastValues[ i ] = Cv.ToString(rec[ runTimeGroupFieldNames[ i ] ]);
		}

		private string replacePrefix(string str, string prefix)
		{
			if(str.Length == 0) return str;
			// Strings shorter than the margin plus prefix are left as is so Substring cannot go
			// out of range.
			if(str.Length < LeftMargin + prefix.Length) return str;

			// The prefix replaces only blank text at the margin, so printed content is never
			// overwritten.
			if(str.Substring(LeftMargin, prefix.Length).Trim().Length == 0)
				str = str.Substring(0, LeftMargin) + prefix + str.Substring(LeftMargin + prefix.Length);

			return str;
		}

		private void printColumns(Record rec, IReportPaginator paginator)
		{
			if(LeftMargin > 0)
				paginator.AddString(string.Empty, LeftMargin, System.Windows.Forms.HorizontalAlignment.Left);

			foreach(Column col in Columns)
				if(col.Hidden == false)
					col.Print(rec, paginator);

			// Data lines pass the record to the paginator; header and footer lines pass null.
			paginator.LineFinished(rec);
		}

		public void printFooter(IReportPaginator paginator, bool use_group_total, int leftMargin)
		{
			if(leftMargin > 0)
				paginator.AddString(string.Empty, leftMargin, System.Windows.Forms.HorizontalAlignment.Left);

			foreach(Column col in this.columns)
				if(col.Hidden == false)
					col.PrintFooter(paginator, use_group_total);

			paginator.LineFinished(null);
		}

		/// <summary>
		/// Creates a FastText representation for this level.
		/// </summary>
		/// <returns>The new instance.</returns>
		public FastText ToFastText()
		{
			FastText ft = new FastText();

			ft.Set("TableName", TableName);
			ft.Set("UpperLevelRelation", UpperLevelRelation);
			ft.Set("SortOrder", SortOrder);
			ft.Set("PermanentFilter", PermanentFilter);
			ft.Set("LeftMargin", LeftMargin);
			ft.Set("GroupByFieldNames", GroupByFieldNames);
			ft.Set("GroupHeader", GroupHeader);
			ft.Set("GroupFooter", GroupFooter);
			ft.Set("NewPagePerRecord", NewPagePerRecord);
			ft.Set("SkipIfNoLowerLevelRecords", SkipIfNoLowerLevelRecords);

			FastTextCollection columns = new FastTextCollection();
			foreach(Column column in this.columns)
				columns.Add(column.ToFastText());
			// Key is lowercase "columns", unlike the report's "Levels"; a reader must use the same
			// spelling.
			ft.Set("columns", columns);

			return ft;
		}
		/// <summary>
		/// Reads the report level properties using the provided FastText object.
		/// </summary>
		/// <param name="ft">The FastText object instance.</param>
		public void FromFastText(FastText ft)
		{
			TableName = ft.Get("TableName", String.Empty);
			UpperLevelRelation = ft.Get("UpperLevelRelation", String.Empty);
			SortOrder = ft.Get("SortOrder", String.Empty);
			PermanentFilter = ft.Get("PermanentFilter", String.Empty);
			LeftMargin = ft.Get("LeftMargin", 0);
			GroupByFieldNames = ft.Get("GroupByFieldNames", String.Empty);
			GroupHeader = ft.Get("GroupHeader", String.Empty);
			GroupFooter = ft.Get("GroupFooter", String.Empty);
			NewPagePerRecord = ft.Get("NewPagePerRecord", false);
			SkipIfNoLowerLevelRecords = ft.Get("SkipIfNoLowerLevelRecords", false);

			FastTextCollection columns = ft.GetCollection("columns");
			this.columns.Clear();
			foreach(FastText column in columns)
			{
				Column obj = new Column();
				obj.FromFastText(column);
				this.columns.Add(obj);
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using EvriRio;
using EvriRio.DataBinding;

namespace Em
{
	/// <summary>
	/// Ρυθμίσεις ενημέρωσης εγγραφών από αρχείο Excel ("Ενημέρωση από Excel").
	/// The settings are designed in Management (MsExcelImportConfigForm) and kept in
	/// ExcelImportConfig.ini beside the executable: the Excel file and sheet, the Em table, the key
	/// field and the Excel column that holds the key, whether rows not found are inserted, and the
	/// Excel column that fills each table field. PerformBackgroundImport runs under Quest.Progress
	/// and leaves the Runtime* counters for the final message.
	/// </summary>
	public class MsExcelImportConfig : BindableBase
	{
		private EmDatabase database;

		private string excelFilename = string.Empty;
		private string sheetName = string.Empty;
		private string tableName = string.Empty;
		private string keyField = string.Empty;
		private string keyColumn = string.Empty;
		private bool insertNew = false;
		private ModelList columns = new ModelList();

		private int runtimeExcelLinesFound;
		private int runtimeRecordsInserted;
		private int runtimeRecordsUpdated;
		private int runtimeRecordsNotFound;

		public MsExcelImportConfig(EmDatabase database)
		{
			this.database = database;
		}

		public string ExcelFilename { get { return excelFilename; } set { excelFilename = value; onPropertyChanged("ExcelFilename"); } }
		public string SheetName { get { return sheetName; } set { sheetName = value; onPropertyChanged("SheetName"); } }
		public string TableName { get { return tableName; } set { tableName = value; onPropertyChanged("TableName"); } }
		public string KeyField { get { return keyField; } set { keyField = value; onPropertyChanged("KeyField"); } }
		public string KeyColumn { get { return keyColumn; } set { keyColumn = value; onPropertyChanged("KeyColumn"); } }
		public bool InsertNew { get { return insertNew; } set { insertNew = value; onPropertyChanged("InsertNew"); } }

		/// <summary>
		/// One row per updated field: COLUMN is the Excel column name, FIELD the table field.
		/// </summary>
		public ModelList Columns { get { return columns; } }

		public int RuntimeExcelLinesFound { get { return runtimeExcelLinesFound; } }
		public int RuntimeRecordsInserted { get { return runtimeRecordsInserted; } }
		public int RuntimeRecordsUpdated { get { return runtimeRecordsUpdated; } }
		public int RuntimeRecordsNotFound { get { return runtimeRecordsNotFound; } }

		/// <summary>
		/// The columns are stored as ColumnsCount and then Column1/Field1, Column2/Field2, ...
		/// </summary>
		public void LoadFromIni(string filename)
		{
			IniFile ini = new IniFile(filename);
			ini.Load();
			excelFilename = ini.GetKey("ExcelFilename", string.Empty);
			sheetName = ini.GetKey("SheetName", string.Empty);
			tableName = ini.GetKey("TableName", string.Empty);
			keyField = ini.GetKey("KeyField", string.Empty);
			keyColumn = ini.GetKey("KeyColumn", string.Empty);
			insertNew = ini.GetKey("InsertNew", "N") == "Y";
			columns.Clear();
			int count = Cv.ToInteger(ini.GetKey("ColumnsCount", "0"));
			for (int i = 1; i <= count; i++)
			{
				ModelBase column = new ModelBase();
				column["COLUMN"] = ini.GetKey("Column" + i, string.Empty);
				column["FIELD"] = ini.GetKey("Field" + i, string.Empty);
				columns.Add(column);
			}
		}

		public void SaveToIni(string filename)
		{
			IniFile ini = new IniFile(filename);
			ini.SetKey("ExcelFilename", excelFilename);
			ini.SetKey("SheetName", sheetName);
			ini.SetKey("TableName", tableName);
			ini.SetKey("KeyField", keyField);
			ini.SetKey("KeyColumn", keyColumn);
			ini.SetKey("InsertNew", insertNew ? "Y" : "N");
			// Grid rows left without a column or a field are not kept.
			int count = 0;
			foreach (IModel column in columns)
			{
				string columnName = Cv.ToString(column["COLUMN"]).Trim();
				string fieldName = Cv.ToString(column["FIELD"]).Trim();
				if (columnName.Length == 0 || fieldName.Length == 0)
					continue;
				count++;
				ini.SetKey("Column" + count, columnName);
				ini.SetKey("Field" + count, fieldName);
			}
			ini.SetKey("ColumnsCount", count.ToString());
			ini.Save();
		}

		/// <summary>
		/// For each Excel row the record whose key field equals the key column is loaded and its
		/// mapped fields are updated; a record not found is inserted when InsertNew is set,
		/// otherwise it is counted as not found. Rows with an empty key are skipped.
		/// </summary>
		public void PerformBackgroundImport(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker bgw = (BackgroundWorker)sender;

			runtimeExcelLinesFound = 0;
			runtimeRecordsInserted = 0;
			runtimeRecordsUpdated = 0;
			runtimeRecordsNotFound = 0;

			Table table = database.GetTable(tableName);
			if (table == null)
				throw new Exception("Ο πίνακας \"" + tableName + "\" δεν υπάρχει");
			Field key = table.Fields[keyField];
			if (key == null)
				throw new Exception("Το πεδίο \"" + keyField + "\" δεν υπάρχει στον πίνακα " + table.Name);

			List<string> excelColumns = new List<string>();
			List<Field> fields = new List<Field>();
			foreach (IModel column in columns)
			{
				Field field = table.Fields[Cv.ToString(column["FIELD"]).Trim()];
				if (field == null)
					throw new Exception("Το πεδίο \"" + Cv.ToString(column["FIELD"]) + "\" δεν υπάρχει στον πίνακα " + table.Name);
				excelColumns.Add(Cv.ToString(column["COLUMN"]).Trim());
				fields.Add(field);
			}
			string[] fieldNames = fields.ConvertAll(f => f.Name).ToArray();

			bgw.ReportProgress(0, "Ανάγνωση αρχείου Excel...");
			ModelList rows = new MsExcelManager().ReadExcelFileSheet(excelFilename, sheetName, true);
			runtimeExcelLinesFound = rows.Count;

			for (int i = 0; i < rows.Count; i++)
			{
				bgw.ReportProgress(i * 100 / rows.Count, "Ενημέρωση εγγραφών...");
				IModel row = rows[i];

				object keyValue = toFieldValue(key, row[keyColumn]);
				if (Cv.ToString(keyValue).Trim().Length == 0)
					continue;

				Record rec = table.LoadRec(new PrimaryKey(key.Name, keyValue));
				bool found = rec != null;
				if (!found)
				{
					if (!insertNew)
					{
						runtimeRecordsNotFound++;
						continue;
					}
					rec = (Record)table.Create();
					rec.Clear();
					rec[key.Name] = keyValue;
				}

				for (int j = 0; j < fields.Count; j++)
					rec[fields[j].Name] = toFieldValue(fields[j], row[excelColumns[j]]);

				if (found)
				{
					rec.Update(fieldNames);
					runtimeRecordsUpdated++;
				}
				else
				{
					rec.Insert();
					runtimeRecordsInserted++;
				}
			}
		}

		/// <summary>
		/// Excel cells come as text, numbers or dates; each is turned into the field's own type.
		/// </summary>
		private object toFieldValue(Field field, object cell)
		{
			if (field.Type == FieldType.Numeric)
				return Cv.ToDecimal(cell);
			if (field.Type == FieldType.Date)
				return Cv.ToDateTime(cell);
			return Cv.ToString(cell).Trim();
		}
	}
}

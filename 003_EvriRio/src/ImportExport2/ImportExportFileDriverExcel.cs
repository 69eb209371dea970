/*
 * Exchanges rows with an Excel sheet through MsExcelManager, matching columns by header name
 * rather than by position. Export collects every row in memory and writes the whole sheet, with a
 * header row, only in EndExport. BeginExport must come first because it creates the lists
 * ExrportRow appends to. Import reads the whole sheet in one call, maps each sheet row onto master
 * field names and passes it to the base's row handling.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;

namespace EvriRio.ImportExport2
{
	public class ImportExportFileDriverExcel : ImportExportFileDriverBase
	{
		private string exportedFilename;
		private ArrayList exportedFieldsNames;
		private ModelList exportedRecords;
		private bool withHeadersRow = true;
		private string sheetName;

		public ImportExportFileDriverExcel(ImportExport2Rec importExport)
			: base(importExport)
		{
			// The design names no sheet: export and import both use the master table's name.
			sheetName = importExport.MasterTableName;
		}

		/// <summary>
		/// The header used for a column is its Excel name if given, else its field name. Export and
		/// import both use it, so a sheet written here reads back under the same headers.
		/// </summary>
		private static string columnName(ImportExport2Column col)
		{
			return string.IsNullOrEmpty(col.ExcelColName) ? col.Table1FieldName : col.ExcelColName;
		}

		public override void BeginExport(string filename)
		{
			exportedFilename = filename;
			exportedFieldsNames = new ArrayList();
			exportedRecords = new ModelList();
			// Headers follow the design's column order, one for each column, fixed-value columns
			// included.
			foreach (ImportExport2Column col in importExport.Columns)
				exportedFieldsNames.Add(columnName(col));
		}

		public override void ExrportRow(IModel masterTableValues, IModel relatedTableValues)
		{
			// One sheet row a record: each column's fixed value or master field, under its Excel name.
			IModel row = new ModelBase();
			foreach (ImportExport2Column col in importExport.Columns)
				row[columnName(col)] = string.IsNullOrEmpty(col.FixedValue) ? masterTableValues[col.Table1FieldName] : col.FixedValue;
			exportedRecords.Add(row);
		}

		public override void EndExport()
		{
			MsExcelManager msExcelManager = new MsExcelManager();
			msExcelManager.WriteExcelFile(exportedFilename, withHeadersRow, sheetName, exportedFieldsNames, exportedRecords, 0);
		}

		protected override void onImportBackground(object sender, DoWorkEventArgs args)
		{
			BackgroundWorker worker = sender as BackgroundWorker;
			string filename = args.Argument as string;
			// 1% is reported before the whole-sheet read so the dialog moves before any row is
			// handled.
			worker.ReportProgress(1);

			MsExcelManager msExcelManager = new MsExcelManager();
			ModelList data = msExcelManager.ReadExcelFileSheet(filename, sheetName, withHeadersRow);

			for (int i = 0; i < data.Count; ++i)
			{
				// With 200 sheet rows the percent runs 0, 0, 1, … 99. An empty sheet skips the
				// loop and only the final call is made.
				worker.ReportProgress(i * 100 / data.Count);

				IModel tableValues = new ModelBase();
				foreach (ImportExport2Column col in importExport.Columns)
					if (!string.IsNullOrEmpty(col.Table1FieldName))
						tableValues[col.Table1FieldName] = data[i][columnName(col)];

				onSingleRowDataAvailable(tableValues, false);
			}

			onSingleRowDataAvailable(null, true);
		}
	}
}

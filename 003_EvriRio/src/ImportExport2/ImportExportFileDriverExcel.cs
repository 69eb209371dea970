using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;

namespace EvriRio.ImportExport2
{
	/// <summary>
	/// Gathers field names and records in memory, and the whole file is written in EndExport.
	/// </summary>
	public class ImportExportFileDriverExcel : ImportExportFileDriverBase
	{
		private string exportedFilename;
		private ArrayList exportedFieldsNames;
		private ModelList exportedRecords;
		private bool withHeadersRow = true;
		private string sheetName = string.Empty;

		public ImportExportFileDriverExcel(ImportExport2Rec importExport)
			: base(importExport)
		{
		}

		public override void BeginExport(string filename)
		{
			exportedFilename = filename;
			exportedFieldsNames = new ArrayList();
			exportedRecords = new ModelList();
		}

		public override void ExrportRow(IModel masterTableValues, IModel relatedTableValues)
		{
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
			// 1% is reported up front because the whole sheet is read in one call before any row
			// progress.
			worker.ReportProgress(1);

			MsExcelManager msExcelManager = new MsExcelManager();
			ModelList data = msExcelManager.ReadExcelFileSheet(filename, sheetName, withHeadersRow);

			// For an empty sheet the loop is skipped and only the finishing call is made.
			for (int i = 0; i < data.Count; ++i)
			{
				worker.ReportProgress(i * 100 / data.Count);

				onSingleRowDataAvailable(data[i], false);
			}

			// Null values with fileFinished set mark the end of the file.
			onSingleRowDataAvailable(null, true);
		}
	}
}

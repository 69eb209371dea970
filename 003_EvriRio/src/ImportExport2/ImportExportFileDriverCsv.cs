/*
 * Reads and writes semicolon-separated UTF-8 text, one line per row, where the i-th field matches
 * the design's i-th column. Export keeps a StreamWriter open from BeginExport to EndExport. Import
 * reads line by line inside the progress worker and hands each line to the base's row handling.
 */
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;

namespace EvriRio.ImportExport2
{
	public class ImportExportFileDriverCsv : ImportExportFileDriverBase
	{
		private StreamWriter writer;
		private Encoding encoding = Encoding.UTF8;
		private StreamReader reader;

		public ImportExportFileDriverCsv(ImportExport2Rec importExport)
			: base(importExport)
		{
		}

		public override void BeginExport(string filename)
		{
			writer = new StreamWriter(filename, false, encoding);
		}

		public override void ExrportRow(IModel masterTableValues, IModel relatedTableValues)
		{
			// One line a row: each column's fixed value or master field, separated by ';'.
			string[] values = new string[importExport.Columns.Count];
			for (int i = 0; i < values.Length; i++)
			{
				ImportExport2Column col = importExport.Columns[i];
				values[i] = string.IsNullOrEmpty(col.FixedValue) ? Cv.ToString(masterTableValues[col.Table1FieldName]) : col.FixedValue;
			}
			writer.WriteLine(string.Join(";", values));
		}

		public override void EndExport()
		{
			writer.Close();
		}

		protected override void onImportBackground(object sender, DoWorkEventArgs args)
		{
			BackgroundWorker worker = sender as BackgroundWorker;
			string filename = args.Argument as string;

			reader = new StreamReader(filename, encoding);

			while (true)
			{
				// Progress comes from the underlying stream's position, which StreamReader's
				// buffering moves ahead of the lines already returned. An empty file has length 0,
				// so it reports 0 instead of dividing by zero.
				int percent = reader.BaseStream.Length == 0 ? 0 : (int)(reader.BaseStream.Position * 100 / reader.BaseStream.Length);

				worker.ReportProgress(percent);

				string line = reader.ReadLine();

				if (line == null)
				{
					break;
				}

				IModel tableValues = new ModelBase();
				string[] values = line.Split(';');
				// Fields beyond the design's columns, and columns without a field name, are
				// ignored. A short line leaves the missing fields unset.
				for (int i = 0; i < values.Length && i < importExport.Columns.Count; i++)
					if (!string.IsNullOrEmpty(importExport.Columns[i].Table1FieldName))
						tableValues[importExport.Columns[i].Table1FieldName] = values[i];

				onSingleRowDataAvailable(tableValues, false);
			}

			reader.Close();

			// This final call with fileFinished set lets the base pass on a master that is still
			// pending.
			onSingleRowDataAvailable(null, true);
		}
	}

}

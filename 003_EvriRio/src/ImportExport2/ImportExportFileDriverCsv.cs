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
			StringBuilder sb = new StringBuilder();
			writer.WriteLine(sb.ToString());
		}

		public override void EndExport()
		{
			writer.Close();
		}

		protected override void onImportBackground(object sender, DoWorkEventArgs args)
		{
			BackgroundWorker worker = sender as BackgroundWorker;
			string filename = args.Argument as string;

			// Kept in a field and closed once ReadLine returns null.
			reader = new StreamReader(filename, encoding);

			while (true)
			{
				// Progress uses the buffered stream position rather than lines read, so it can
				// reach 100 before the last line. An empty file gives 0, which avoids a division
				// by zero.
				int percent = reader.BaseStream.Length == 0 ? 0 : (int)(reader.BaseStream.Position * 100 / reader.BaseStream.Length);

				worker.ReportProgress(percent);

				string line = reader.ReadLine();

				if (line == null)
				{
					break;
				}

				IModel tableValues = new ModelBase();

				onSingleRowDataAvailable(tableValues, false);
			}

			reader.Close();

			// Null values with fileFinished set end the import.
			onSingleRowDataAvailable(null, true);
		}
	}

}

/*
 * Text-file driver in UTF-8 with the same lifecycle as the CSV driver. A StreamWriter is held open
 * from BeginExport to EndExport, and each ExrportRow writes one line. On import, a line-by-line
 * loop runs inside the progress worker, reports percent from the stream position, and ends with a
 * fileFinished call to the base.
 */
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;

namespace EvriRio.ImportExport2
{
	public class ImportExportFileDriverFixedWidth : ImportExportFileDriverBase
	{
		private StreamWriter writer;
		private Encoding encoding = Encoding.UTF8;
		private StreamReader reader;

		public ImportExportFileDriverFixedWidth(ImportExport2Rec importExport)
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

			reader = new StreamReader(filename, encoding);

			while (true)
			{
				// An empty file has length 0, so 0 is reported instead of dividing by zero.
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

			// The closing call with fileFinished set comes after the reader is closed, as in the
			// other drivers.
			onSingleRowDataAvailable(null, true);
		}
	}

}

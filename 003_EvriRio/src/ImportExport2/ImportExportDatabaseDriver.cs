using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace EvriRio.ImportExport2
{
	/// <summary>
	/// Walks the master table keys and raises RecordsAvailable once per master and related pair.
	/// </summary>
	public class ImportExportDatabaseDriver
	{
		ImportExport2Rec importExport;

		public ImportExportDatabaseDriver(ImportExport2Rec importExport)
		{
			this.importExport = importExport;
		}

		public void PersistRecordSet(IModel masterTableValues, ModelList relatedTableRows)
		{
		}

		public void RetrieveRecords(Form ownerForm)
		{
			Quest.Progress("Εξαγωγή δεδομένων", new DoWorkEventHandler(onRetrieveBackground), null, ownerForm);
		}

		/// <summary>
		/// As a BackgroundWorker DoWork handler this runs off the UI thread, so RecordsAvailable
		/// handlers run there too.
		/// </summary>
		protected void onRetrieveBackground(object sender, DoWorkEventArgs args)
		{
			BackgroundWorker worker = sender as BackgroundWorker;

			ModelList masterTableKeys = loadIdsForMasterTable();

			for (int i = 0; i < masterTableKeys.Count; ++i)
			{
				// Reported before each record, so values go from 0 up to below 100. An empty key
				// list reports nothing.
				worker.ReportProgress(i * 100 / masterTableKeys.Count);

				IModel masterTableKey = masterTableKeys[i];

				Record masterRecord = loadMasterRecord(masterTableKey);
				if (masterRecord != null)
				{
					ModelList relatedRecords = loadRelatedRecords(masterRecord);
					// A master with no related rows is still reported once, with null as the
					// related values.
					if (relatedRecords == null || relatedRecords.Count == 0)
					{
						onRecordsAvailable(masterRecord, null);
					}
					else
					{
						foreach (Record relatedRecord in relatedRecords)
						{
							onRecordsAvailable(masterRecord, relatedRecord);
						}
					}
				}
			}
		}

		private ModelList loadIdsForMasterTable()
		{
			return new ModelList();
		}

		private Record loadMasterRecord(IModel id)
		{
			return null;
		}

		private ModelList loadRelatedRecords(Record masterRecord)
		{
			return null;
		}

		private void onRecordsAvailable(IModel masterTableValues, IModel relatedTableValues)
		{
			if (RecordsAvailable != null)
			{
				RecordsAvailable(masterTableValues, relatedTableValues);
			}
		}

		public event ImportExportDatabaseRecordsAvailableHandler RecordsAvailable;
	}
}

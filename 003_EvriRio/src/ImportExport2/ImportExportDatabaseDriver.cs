/*
 * Moves records between the database and the import/export design. PersistRecordSet writes one
 * master row that came from a file into the master table. RetrieveRecords walks the master table's
 * rows inside Quest.Progress and raises RecordsAvailable once for each master/related pair. Both
 * take the table name, the insert and update flags, the filter and the order from the
 * ImportExport2Rec held since construction. RecordsAvailable handlers run inside the work passed
 * to Quest.Progress, not on the caller of RetrieveRecords.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace EvriRio.ImportExport2
{
	public class ImportExportDatabaseDriver
	{
		ImportExport2Rec importExport;

		public ImportExportDatabaseDriver(ImportExport2Rec importExport)
		{
			this.importExport = importExport;
		}

		/// <summary>
		/// The master row read from the file is looked up by its primary key, then updated or
		/// inserted as the design's flags allow.
		/// </summary>
		public void PersistRecordSet(IModel masterTableValues, ModelList relatedTableRows)
		{
			Table table = importExport.Table.Database.GetTable(importExport.MasterTableName);
			// A fresh record is filled from the file's values first so that its primary key can be
			// built from them; every property in the values is copied, not only the key fields.
			Record rec = (Record)table.Create();
			foreach (string name in masterTableValues.GetPropertiesNames())
				rec[name] = masterTableValues[name];
			// When neither branch applies (missing but inserts off, or found but updates off) the
			// row is skipped without any error.
			Record found = table.LoadRec(rec.GetPrimaryKey());
			if (found == null && importExport.InsertNotFoundRecords)
				rec.Insert();
			else if (found != null && importExport.UpdateFoundRecords)
			{
				// The loaded record is updated rather than the fresh one, so columns the file does
				// not carry keep their stored values.
				foreach (string name in masterTableValues.GetPropertiesNames())
					found[name] = masterTableValues[name];
				found.Update();
			}
		}

		public void RetrieveRecords(Form ownerForm)
		{
			Quest.Progress("Εξαγωγή δεδομένων", new DoWorkEventHandler(onRetrieveBackground), null, ownerForm);
		}

		protected void onRetrieveBackground(object sender, DoWorkEventArgs args)
		{
			BackgroundWorker worker = sender as BackgroundWorker;

			ModelList masterTableKeys = loadIdsForMasterTable();

			for (int i = 0; i < masterTableKeys.Count; ++i)
			{
				// Percent is taken before the row is handled, so with 100 rows it runs 0, 1, … 99.
				// With zero rows the loop body never runs, so there is no division by zero.
				worker.ReportProgress(i * 100 / masterTableKeys.Count);

				IModel masterTableKey = masterTableKeys[i];

				Record masterRecord = loadMasterRecord(masterTableKey);
				if (masterRecord != null)
				{
					ModelList relatedRecords = loadRelatedRecords(masterRecord);
					// A master with no related rows is still reported once, paired with null, so
					// every loaded master reaches the subscriber.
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

		/// <summary>The master table's records themselves, with the design's filter and order.</summary>
		private ModelList loadIdsForMasterTable()
		{
			return importExport.Table.Database.GetTable(importExport.MasterTableName).LoadMany(importExport.Table1Filter, importExport.Table1Order);
		}

		private Record loadMasterRecord(IModel id)
		{
			// The list from loadIdsForMasterTable already holds whole records, so the "id" is cast
			// straight to Record.
			return (Record)id;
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

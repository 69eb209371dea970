/*
 * Base for the file formats: CreateDriver maps one of the names from GetDriversNames to a
 * subclass, and the base itself is a driver whose export and import do nothing. Export needs calls
 * in order: BeginExport, then ExrportRow for each row, then EndExport. Import runs the subclass's
 * onImportBackground inside Quest.Progress, with the filename as the worker argument. The subclass
 * feeds each parsed row to onSingleRowDataAvailable, calls it once more with fileFinished set, and
 * rows leave through ImportDataAvailable.
 */
using System.Windows.Forms;
using System.ComponentModel;

namespace EvriRio.ImportExport2
{
	public class ImportExportFileDriverBase
	{
		protected ImportExport2Rec importExport;
		protected IModel lastMasterValues;
		protected ModelList detailRecordsSoFar;

		public ImportExportFileDriverBase(ImportExport2Rec importExport)
		{
			this.importExport = importExport;
		}

		public static string[] GetDriversNames()
		{
			return new string[]
			{
				"Excel", "Fixed Width", "CSV"
			};
		}

		public static ImportExportFileDriverBase CreateDriver(string name, ImportExport2Rec importExport)
		{
			if (name == "Excel")
				return new ImportExportFileDriverExcel(importExport);

			if (name == "Fixed Width")
				return new ImportExportFileDriverFixedWidth(importExport);

			if (name == "CSV")
				return new ImportExportFileDriverCsv(importExport);

			// An unrecognised name, including null, yields the base class rather than an error;
			// its export and import methods do nothing.
			return new ImportExportFileDriverBase(importExport);
		}

		public virtual bool LetUserSetParams(Form ownerForm)
		{
			return false;
		}

		public virtual void BeginExport(string filename)
		{
		}

		public virtual void ExrportRow(IModel masterTableValues, IModel relatedTableValues)
		{
		}

		public virtual void EndExport()
		{
		}

		public void Import(string filename, Form ownerForm)
		{
			Quest.Progress("Εισαγωγή δεδομένων", new DoWorkEventHandler(onImportBackground), filename, ownerForm);
		}

		protected virtual void onImportBackground(object sender, DoWorkEventArgs args)
		{
		}

		/// <summary>
		/// Raises ImportDataAvailable with the pending master when the file has finished with one
		/// pending, or with values when it holds properties and either the file has finished or no
		/// master is pending. Both pending fields are cleared after every call.
		/// </summary>
		protected void onSingleRowDataAvailable(IModel values, bool fileFinished)
		{
			// Examples: a mid-file row with 3 properties and no pending master raises the event
			// with that row. A mid-file row while a master is pending raises nothing, and the
			// pending master is cleared. The final call with null values and nothing pending
			// raises nothing.
			bool providerEvent = false;

			if (fileFinished)
			{
				providerEvent = true;
			}
			else if (lastMasterValues == null)
			{
				providerEvent = true;
			}

			if (providerEvent && ((fileFinished && lastMasterValues != null) || (values != null && values.PropertiesCount > 0)))
			{
				// values takes precedence, so at file end a non-empty values is passed instead of
				// the pending master.
				onImportDataAvailable(values ?? lastMasterValues, detailRecordsSoFar);
			}

			lastMasterValues = null;
			detailRecordsSoFar = null;
		}

		protected void onImportDataAvailable(IModel masterTableValues, ModelList relatedTableRows)
		{
			if (ImportDataAvailable != null)
			{
				ImportDataAvailable(masterTableValues, relatedTableRows);
			}
		}

		public event ImportExportStrategyDataAvailableHandler ImportDataAvailable;
	}
}

/*
 * Base for this module's reports. It keeps the SxDatabase and takes report headers from the
 * company settings, falling back to a fixed header when no settings are loaded.
 */
using EvriRio;

namespace Sx
{
	//==============================================================================================
	public class SxReportBase : ReportBase
	{
		protected SxDatabase database;

		//------------------------------------------------------------------------------------------
		public SxReportBase(SxDatabase database)
		{
			this.database = database;
			CompanyHeaders = (database.CompanySettings == null) ? new string[] { "ΦΟΙΝΙΞ Windows" } : database.CompanySettings.ReportsHeaders;
		}

		public SxDatabase Database { get { return database; } }
	}
}

/*
 * Report base that keeps the EmDatabase and sets CompanyHeaders from its company settings'
 * ReportsHeaders, or to a fixed single header when there are no settings.
 */
namespace Em
{
  using EvriRio;

  public class EmReportBase : ReportBase
  {
    protected EmDatabase database;

    public EmReportBase(EmDatabase database) 
    {
      this.database = database;
      this.CompanyHeaders = database.CompanySettings == null ? new string[] { "ΦΟΙΝΙΞ Windows" } : database.CompanySettings.ReportsHeaders;
    }

    public EmDatabase Database { get { return database; } }
  }
}

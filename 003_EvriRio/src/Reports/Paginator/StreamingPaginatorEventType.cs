/*
 * Paginator event stages: before the report, for each available line, and after the report.
 */
namespace EvriRio.Reports.Paginator
{
    public enum StreamingPaginatorEventType
    {
        BeforeReport,
        LineAvailable,
        AfterReport
    }
}

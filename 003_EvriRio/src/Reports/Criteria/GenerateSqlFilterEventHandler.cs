/*
 * Callback that returns SQL filter text for the BaseCriteria that raises it.
 */
namespace EvriRio.Reports.Criteria
{
    public delegate string GenerateSqlFilterEventHandler(BaseCriteria sender);
}

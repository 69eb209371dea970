/*
 * Callback that returns SQL ordering text for the BaseCriteria that raises it.
 */
namespace EvriRio.Reports.Criteria
{
    public delegate string GenerateSqlOrderEventHandler(BaseCriteria sender);
}

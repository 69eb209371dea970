/*
 * The kind of value a paginator data cell holds: string, integer, decimal or date, numbered 0 to
 * 3.
 */
namespace EvriRio.Reports.Paginator
{
    public enum DataCellType
    {
        StringValue = 0,
        IntegerValue = 1,
        DecimalValue = 2,
        DateValue = 3,
    }
}

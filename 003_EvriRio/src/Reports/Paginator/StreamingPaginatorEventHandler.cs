/*
 * Callback that receives the StreamingPaginator and the event it raises.
 */
namespace EvriRio.Reports.Paginator
{
    public delegate void StreamingPaginatorEventHandler(StreamingPaginator sender, StreamingPaginatorEvent args);
}

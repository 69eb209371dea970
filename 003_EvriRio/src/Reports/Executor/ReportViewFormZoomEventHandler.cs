/*
 * Callback that carries the report view Form, its ExecutionParams and the Record being zoomed
 * into.
 */
using System.Windows.Forms;

namespace EvriRio.Reports.Executor
{
    public delegate void ReportViewFormZoomEventHandler(Form sender, ExecutionParams execParams, Record relatedRecord);
}

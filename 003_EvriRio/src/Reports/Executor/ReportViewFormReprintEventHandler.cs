/*
 * Callback that carries the report view Form and its ExecutionParams for a reprint.
 */
using System.Windows.Forms;

namespace EvriRio.Reports.Executor
{
    public delegate void ReportViewFormReprintEventHandler(Form sender, ExecutionParams execParams);
}

using System.Windows.Forms;

namespace EvriRio.Reports.Executor
{
    /// <summary>
    /// Opens the drill-down for a related record, with ownerForm as the owning window.
    /// </summary>
    public delegate void ExecutorZoomHandler (Record relatedRecord, QuarofenEnvironment environment, Form ownerForm);
}

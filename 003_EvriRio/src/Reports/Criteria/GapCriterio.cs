/*
 * Reserves one empty form row between criteria, using no columns and creating no controls.
 */
namespace EvriRio.Reports.Criteria
{
    public class GapCriterio : BaseCriterio
    {
        protected override ControlsMetrics onGetControlsMetrics()
        {
            return new ControlsMetrics(0, 0, 1);
        }

        protected override void onGenerateControls(QuarofenForm form, int row, ControlsLayout layout)
        {
            // No controls are generated...
        }
    }
}

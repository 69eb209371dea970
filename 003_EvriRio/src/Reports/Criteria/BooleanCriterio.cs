/*
 * Offers a single check box bound to a boolean model value. Its default is used both on fresh
 * forms and when a saved preset lacks the value.
 */
using EvriRio.DAL;

namespace EvriRio.Reports.Criteria
{
    public class BooleanCriterio : BaseCriterio
    {
        bool defaultValue;

        public BooleanCriterio(string caption, string varName, bool defaultValue)
            : base(caption, varName)
        {
            this.defaultValue = defaultValue;
        }

        /* ======== metrics ======== */

        protected override ControlsMetrics onGetControlsMetrics()
        {
            // No caption column is used, because the check box shows the caption as its own label.
            // Its width is the caption length, and it takes one row.
            return new ControlsMetrics(0, Caption.Length, 1);
        }

        /* ======== windows controls ======== */

        protected override void onGenerateControls(QuarofenForm form, int row, ControlsLayout layout)
        {
            form.CheckBox(row, layout.ControlsColumn, VariableName, Caption);
        }

        /* ======== defaults ======== */

        protected override void onSetDefaultValues(IModel model)
        {
            model[VariableName] = defaultValue;
        }

        protected override void onSaveValues(IModel model, FastText ft)
        {
            ft.Set(VariableName, Cv.ToBool(model[VariableName]));
        }

        protected override void onRestoreValues(FastText ft, IModel model)
        {
            model[VariableName] = ft.Get(VariableName, defaultValue);
        }
    }
}

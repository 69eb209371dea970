/*
 * Offers a captioned text box bound to one string model value. Its default is used on fresh forms
 * and as the fallback when a preset lacks the value.
 */
using System.Windows.Forms;

using EvriRio.DAL;

namespace EvriRio.Reports.Criteria
{
    public class StringCriterio : BaseCriterio
    {
        int getLength;
        string defaultValue;

        public StringCriterio(string caption, string varName, int getLength, string defaultValue)
            : base(caption, varName)
        {
            this.getLength = getLength;
            this.defaultValue = defaultValue;
        }

        /* ======== metrics ======== */

        protected override ControlsMetrics onGetControlsMetrics()
        {
            // The text box is getLength characters wide and sits in the free-width control area
            // after the caption, on one row.
            return new ControlsMetrics(Caption.Length, getLength, 1);
        }

        /* ======== windows controls ======== */

        protected override void onGenerateControls(QuarofenForm form, int row, ControlsLayout layout)
        {
            form.Say(row, layout.CaptionColumn, Caption);
            form.Get(row, layout.ControlsColumn, getLength, VariableName, this.validator);
        }

        /// <summary>
        /// Accepts any text, including empty text, without checking it.
        /// </summary>
        private bool validator(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            return true;
        }

        /* ======== defaults ======== */

        protected override void onSetDefaultValues(IModel model)
        {
            model[VariableName] = defaultValue;
        }

        protected override void onSaveValues(IModel model, FastText ft)
        {
            ft.Set(VariableName, Cv.ToString(model[VariableName]));
        }

        protected override void onRestoreValues(FastText ft, IModel model)
        {
            // A preset saved without this key restores the default given to the constructor.
            model[VariableName] = ft.Get(VariableName, defaultValue);
        }
    }
}

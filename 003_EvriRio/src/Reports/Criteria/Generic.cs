/*
 * Two numeric report criteria with the same shape. Each draws a caption and a right-aligned text
 * box of the given width bound to the variable name. Typed text is normalized by parsing and
 * reformatting, and the value is kept in the model and in FastText under that single key.
 * IntegerCriterio binds with zero decimals; DecimalCriterio passes its decimals count both to the
 * box and to its validator's formatting.
 */
using System.Windows.Forms;
using EvriRio.DAL;

namespace EvriRio.Reports.Criteria
{
    public class IntegerCriterio : BaseCriterio {
        /// <summary>
        /// Width of the input box in form columns, also reported as the control width by
        /// onGetControlsMetrics.
        /// </summary>
        int getLength;
        int defaultValue;
        public IntegerCriterio(string caption, string varName, int getLength, 
                               int defaultValue) : base(caption, varName) {            
            this.getLength = getLength;
            this.defaultValue = defaultValue;
        }
        
        protected override ControlsMetrics onGetControlsMetrics() {
            return new ControlsMetrics(Caption.Length, getLength, 1);
        }
        
        protected override void onGenerateControls(QuarofenForm form, int row, ControlsLayout layout) {
            form.Say(row, layout.CaptionColumn, Caption);
            form.Get(row, layout.ControlsColumn, getLength, VariableName, 0, 
                     HorizontalAlignment.Right, new QuarofenTextBoxValidateHandler(validator));
        }

        /// <summary>
        /// Never rejects input: the text is replaced by the string of whatever integer Cv.ToInteger
        /// makes of it.
        /// </summary>
        private bool validator(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            int value = Cv.ToInteger(text);
            text = Cv.ToString(value);
            return true;
        }

        protected override void onSetDefaultValues(IModel model) {
            model[VariableName] = defaultValue;
        }

        protected override void onSaveValues(IModel model, FastText ft) {
            ft.Set(VariableName, Cv.ToInteger(model[VariableName]));
        }

        protected override void onRestoreValues(FastText ft, IModel model) {
         	// A missing saved value falls back to the constructor default rather than zero.
         	model[VariableName] = ft.Get(VariableName, defaultValue);
        }
    }

    public class DecimalCriterio : BaseCriterio {
        int getLength;
        int decimals;
        decimal defaultValue;
        public DecimalCriterio(string caption, string varName, int getLength, 
                               int decimals, decimal defaultValue) : base(caption, varName) {
            this.getLength = getLength;
            this.decimals = decimals;
            this.defaultValue = defaultValue;
        }
        
        protected override ControlsMetrics onGetControlsMetrics() {
            return new ControlsMetrics(Caption.Length, getLength, 1);
        }
        
        protected override void onGenerateControls(QuarofenForm form, int row, ControlsLayout layout) {
            form.Say(row, layout.CaptionColumn, Caption);
            form.Get(row, layout.ControlsColumn, getLength, VariableName, decimals,
                     HorizontalAlignment.Right, new QuarofenTextBoxValidateHandler(validator));
        }

        /// <summary>
        /// Reformats the parsed value with the configured number of decimals, for example 2 for a
        /// price box, and always returns true.
        /// </summary>
        private bool validator(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            decimal value = Cv.ToDecimal(text);
            text = Cv.ToString(value, decimals);
            return true;
        }

        protected override void onSetDefaultValues(IModel model) {
            model[VariableName] = defaultValue;
        }

        protected override void onSaveValues(IModel model, FastText ft) {
            ft.Set(VariableName, Cv.ToDecimal(model[VariableName]));
        }

        protected override void onRestoreValues(FastText ft, IModel model) {
         	model[VariableName] = ft.Get(VariableName, defaultValue);
        }

    }

}

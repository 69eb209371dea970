/*
 * Drop-down report criterion whose entries come from the supplied options, with the selected text
 * stored as a string under the variable name. Validation goes from the control to the overridable
 * onValidate, which raises the public Validate event. A subclass can override onValidate, and a
 * handler can reject a choice by returning false.
 */
using System.Windows.Forms;
using EvriRio.DAL;

namespace EvriRio.Reports.Criteria
{
    public class SelectCriterio : BaseCriterio {
        QuarofenDropDownListOptions options;
        string defaultValue;
        public SelectCriterio(string caption, string varName, QuarofenDropDownListOptions options, string defaultValue) : base(caption, varName) {            
            this.options = options;
            this.defaultValue = defaultValue;
        }
        
        protected override ControlsMetrics onGetControlsMetrics() {
            // Width is the longest option plus 3 columns; for example, a 12-character longest
            // entry gives 15.
            return new ControlsMetrics(Caption.Length, options.Longest + 3, 1);
        }
        
        protected override void onGenerateControls(QuarofenForm form, int row, ControlsLayout layout) {
            form.Say(row, layout.CaptionColumn, Caption);            
            form.Select(row, layout.ControlsColumn, VariableName, options, new QuarofenDropDownListValidateHandler(selectValidator));
        }

        private bool selectValidator(QuarofenDropDownList sender, object boundObj, ref string text, Form ownerForm) {
            return onValidate(sender, boundObj, ref text, ownerForm);
        }

        protected virtual bool onValidate(QuarofenDropDownList sender, object boundObj, ref string text, Form ownerForm) {
            // With no subscriber the choice is accepted. With several, a multicast delegate
            // returns the result of the last handler invoked.
            return Validate==null ? true : Validate(sender, boundObj, ref text, ownerForm);
        }

        public event QuarofenDropDownListValidateHandler Validate;

        
        protected override void onSetDefaultValues(IModel model) {
            model[VariableName] = defaultValue;
        }     
        
        protected override void onSaveValues(IModel model, FastText ft) {
            ft.Set(VariableName, Cv.ToString(model[VariableName]));
        }

        protected override void onRestoreValues(FastText ft, IModel model) {
         	model[VariableName] = ft.Get(VariableName, defaultValue);
        }
    }
}

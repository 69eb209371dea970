/*
 * Single-date report criterion: a caption and a 10-column text box bound to the variable name.
 * Typed text is normalized by parsing and reformatting, and the date is kept in the model and
 * FastText under that key. onGetSqlFilter turns it into an equality test on the given column.
 */
using System;
using System.Windows.Forms;
using EvriRio.Reports;
using EvriRio.DAL;

namespace EvriRio.Reports.Criteria
{
    public class SingleDateCriterio : BaseCriterio
    {
        DateTime defaultValue;

        public SingleDateCriterio(string caption, string varName, DateTime defaultValue): 
            base(caption, varName)
        {
            this.defaultValue = defaultValue;
        }
            
        protected override ControlsMetrics onGetControlsMetrics() {
            return new ControlsMetrics(Caption.Length, 10, 1);
        }
        
        protected override void onGenerateControls(QuarofenForm form, int row, ControlsLayout layout) {
                         
            form.Say(row, layout.CaptionColumn, Caption);            
            form.Get(row, layout.ControlsColumn, 10, VariableName, new QuarofenTextBoxValidateHandler(validator));
        }

        /// <summary>
        /// Always accepts; the text left in the box is whatever Cv.ToString makes of the parsed
        /// date.
        /// </summary>
        private bool validator(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            DateTime date = Cv.ToDateTime(text);
            text = Cv.ToString(date);
            return true;
        }

        protected override void onSetDefaultValues(IModel model) {
            model[VariableName] = defaultValue;
        }

        protected override void onSaveValues(IModel model, FastText ft) {
         	ft.Set(VariableName, Cv.ToDateTime(model[VariableName]));
        }

        protected override void onRestoreValues(FastText ft, IModel model) {
         	model[VariableName] = ft.Get(VariableName, defaultValue);
        }
        
        /// <summary>
        /// DateTime.MinValue means no date and gives an empty fragment; otherwise the escaped
        /// column must equal the date as formatted by the driver.
        /// </summary>
        protected override string onGetSqlFilter(DatabaseDriver driver, IModel model, string fieldName) {
            DateTime date = Cv.ToDateTime(model[VariableName]);            
            if (date==DateTime.MinValue) {
                return string.Empty;
            }
            return SqlSyntax.EscapeName(fieldName) + " = " + driver.FormatDate(date);
        } 
        
    }
}

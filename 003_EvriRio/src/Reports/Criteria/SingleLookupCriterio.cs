/*
 * Lookup report criterion. The user types a key, and the validator resolves it against a table
 * through SearchStrategy, replacing the text with the key stored in the found record. An optional
 * read-only box beside it shows a description field copied into the Descr entry. Key and
 * description are kept in the model and FastText under the variable name and that name plus Descr.
 * onGetSqlFilter turns a non-empty key into an equality test. The public properties expose the
 * constructor settings for change after construction.
 */
using System.Windows.Forms;
using EvriRio.Reports;
using EvriRio.DAL;

namespace EvriRio.Reports.Criteria
{
    public class SingleLookupCriterio : BaseCriterio {
        Table table;
        string fieldName;
        int fieldLength;
        string descriptionFieldName;
        int descriptionLength;
        string filter;

        public SingleLookupCriterio(string caption, string varName, Table table,
                                    string fieldName, int fieldLength,
                                    string descriptionFieldName = null, int descriptionLength = 0, string filter = null) : 
            base(caption, varName)
        {
            this.table = table;
            this.fieldName = fieldName;
            this.fieldLength = fieldLength;
            this.descriptionFieldName = descriptionFieldName;
            this.descriptionLength = descriptionLength;
            this.filter = filter;
        }
        public Table Table { get { return table;} set { table = value;} }
        public string FieldName { get { return fieldName;} set { fieldName = value;} }
        public int FieldLength { get { return fieldLength;} set { fieldLength = value;} }
        public string DescriptionFieldName { get { return descriptionFieldName;} set { descriptionFieldName = value;} }
        public int DescriptionLength { get { return descriptionLength;} set { descriptionLength = value;} }
        public string Filter { get { return filter;} set { filter = value;} }

        protected override ControlsMetrics onGetControlsMetrics() {
            // Key box, a 2-column gap and the description box, for example 6 + 2 + 30 = 38. With
            // descriptionLength 0, only the key box and gap count.
            return new ControlsMetrics(Caption.Length, fieldLength + 2 + descriptionLength, 1);
        }

        protected override void onGenerateControls(QuarofenForm form, int row, ControlsLayout layout) {
            form.Say(row, layout.CaptionColumn, Caption);
            form.Get(row, layout.ControlsColumn, fieldLength, VariableName, new QuarofenTextBoxValidateHandler(validator));
            // The description box is created only for a positive length, but the validator fills
            // the Descr value whenever a description field is named.
            if (descriptionLength > 0) {
                form.Show(row, layout.ControlsColumn+fieldLength+2, descriptionLength, VariableName+"Descr");
            }
        }

        /// <summary>
        /// Empty text clears the description and is accepted. Otherwise, a null key from
        /// SearchStrategy rejects the input, and so does a record LoadRec cannot find, after the
        /// user is informed through Quest.Inform.
        /// </summary>
        private bool validator(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            if (text.Length == 0) {
                if (boundObj is IModel) {
                    ((IModel)boundObj)[VariableName+"Descr"] = string.Empty;
                }
                return true;
            }
            PrimaryKey pk = SearchStrategy.SearchingFor(this.Table, this.FieldName, text, this.Filter, ownerForm);
            if (pk==null) {
                return false;
            }
            Record rec = this.Table.LoadRec(pk);
            if (rec==null) {
                Quest.Inform("Η εγγραφή δεν βρέθηκε", ownerForm);
                return false;
            }
            text = Cv.ToString(rec[this.FieldName]);
            // Written under the sender control's AttributeName plus Descr.
            if (this.DescriptionFieldName!=null && descriptionFieldName.Length>0 && boundObj is IModel) {
                ((IModel)boundObj)[sender.AttributeName+"Descr"] = Cv.ToString(rec[this.DescriptionFieldName]);
            }
            return true;
        }

        /// <summary>
        /// The fieldName parameter is the report column to filter and hides the lookup field of the
        /// same name; an empty key adds no condition.
        /// </summary>
        protected override string onGetSqlFilter(DatabaseDriver driver, IModel model, string fieldName) {
            string ret = string.Empty;
            string text = Cv.ToString(model[this.VariableName]);
            if (text!=null && text.Length>0) {
                ret = SqlSyntax.EscapeName(fieldName) + " = " + driver.FormatString(text);
            }
            return ret;
        }

        protected override void onSetDefaultValues(IModel model) {
            model[this.VariableName] = string.Empty;
            model[this.VariableName + "Descr"] = string.Empty;
        }

        protected override void onSaveValues(IModel model, FastText ft) {
            ft.Set(this.VariableName, Cv.ToString(model[this.VariableName]));
            ft.Set(this.VariableName+"Descr", Cv.ToString(model[this.VariableName+"Descr"]));
        }

        protected override void onRestoreValues(FastText ft, IModel model) {
            model[this.VariableName] = ft.Get(this.VariableName, string.Empty);
            model[this.VariableName+"Descr"] = ft.Get(this.VariableName+"Descr", string.Empty);
        }

    }
}

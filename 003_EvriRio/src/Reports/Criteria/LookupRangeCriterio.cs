/*
 * Filters one field by an operator and up to two values, where the values are checked against a
 * lookup table. It keeps five model entries named VariableName plus Operator, Value1, Value1Descr,
 * Value2 and Value2Descr, which the defaults, save, restore, validation and SQL code all read or
 * write. The form shows the caption, an operator drop-down in column 1, and the value boxes in
 * column 2, or in columns 2 and 3 on one line. Choosing an operator enables only the boxes it
 * uses.
 */
using System;
using System.Windows.Forms;

using EvriRio.DAL;

namespace EvriRio.Reports.Criteria
{
    public class LookupRangeCriterio : BaseCriterio
    {
        // lookup properties
        private Table table;
        /// <summary>
        /// This is the field searched and loaded in the lookup table. The SQL filter uses the field
        /// name passed in by its caller instead.
        /// </summary>
        private string fieldName;
        private int fieldLength;
        private string descriptionFieldName;
        private int descriptionLength;
        /// <summary>
        /// Passed to SearchStrategy.SearchingFor whenever a value is looked up.
        /// </summary>
        private string lookupFilter;

        // layout properties
        private bool twoLines;

        // ui controls
        private QuarofenDropDownList operatorDropDownList;
        /// <summary>
        /// Set by onGenerateControls. enableTextBoxesBasedOnOperator uses both boxes, so controls
        /// must be generated before an operator is validated.
        /// </summary>
        private QuarofenTextBox value1TextBox;
        private QuarofenTextBox value2TextBox;

        public LookupRangeCriterio(string caption, string varName, Table table, string fieldName, int fieldLength, string descriptionFieldName = null, int descriptionLength = 0, string lookupFilter = null, bool twoLines = false)
            : base(caption, varName)
        {
            this.table = table;
            this.fieldName = fieldName;
            this.fieldLength = fieldLength;
            this.descriptionFieldName = descriptionFieldName;
            this.descriptionLength = descriptionLength;
            this.lookupFilter = lookupFilter;
            this.twoLines = twoLines;
        }

        // *** PROPERTIES *** //

        #region Properties

        public Table Table
        {
            get { return table; }
            set { table = value; }
        }

        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value; }
        }

        public int FieldLength
        {
            get { return fieldLength; }
            set { fieldLength = value; }
        }

        public string DescriptionFieldName
        {
            get { return descriptionFieldName; }
            set { descriptionFieldName = value; }
        }

        public int DescriptionLength
        {
            get { return descriptionLength; }
            set { descriptionLength = value; }
        }

        public string LookupFilter
        {
            get { return lookupFilter; }
            set { lookupFilter = value; }
        }

        public bool TwoLines
        {
            get { return twoLines; }
            set { twoLines = value; }
        }

        #endregion

        /* ======== metrics ======== */

        protected override ControlsMetrics onGetControlsMetrics()
        {
            int opWidth = 18;
            // Each value column holds the code, a two-column gap and the description. With
            // fieldLength 10 and descriptionLength 30, that is 42 columns.
            int valueWidth = fieldLength + 2 + descriptionLength;
            // On two lines, Value2 moves under Value1, so column 3 is not needed and the criterion
            // takes 2 rows. Otherwise Value2 fills column 3 in a single row.
            if (twoLines)
                return new ControlsMetrics(Caption.Length, opWidth, valueWidth, 0, 2);
            else
                return new ControlsMetrics(Caption.Length, opWidth, valueWidth, valueWidth, 1);
        }

        /* ======== windows controls ======== */

        protected override void onGenerateControls(QuarofenForm form, int row, ControlsLayout layout)
        {
            // caption
            form.Say(row, layout.CaptionColumn, Caption);

            // Operator
            QuarofenDropDownListOptions options = UiInfoManager.GetDropDownListOptions(typeof(LookupRangeOperator));
            // Each control is registered under its model entry name with a private validator that
            // forwards to its virtual hook.
            operatorDropDownList = form.Select(row, layout.Col1Column, VariableName + "Operator", options, this.validateOperator);

            // Value1 column
            value1TextBox = form.Get(row, layout.Col2Column, fieldLength, VariableName + "Value1", this.validateValue1);
            // The description is shown two columns after the code, matching the width counted in
            // onGetControlsMetrics.
            if (descriptionLength > 0)
            {
                form.Show(row, layout.Col2Column + fieldLength + 2, descriptionLength, VariableName + "Value1Descr");
            }

            // Value2 column
            int value2Row = twoLines ? row + 1 : row;
            // Value2 sits under Value1 in column 2 on two lines, or beside it in column 3 on one
            // line.
            int value2Column = twoLines ? layout.Col2Column : layout.Col3Column;
            value2TextBox = form.Get(value2Row, value2Column, fieldLength, VariableName + "Value2", this.validateValue2);
            if (descriptionLength > 0)
            {
                form.Show(value2Row, value2Column + fieldLength + 2, descriptionLength, VariableName + "Value2Descr");
            }
        }

        /* ======== validation ======== */

        private bool validateOperator(QuarofenDropDownList sender, object boundObj, ref string text, Form ownerForm)
        {
            return onValidateOperator(sender, boundObj, ref text, ownerForm);
        }

        private bool validateValue1(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            return onValidateValue1(sender, boundObj, ref text, ownerForm);
        }

        private bool validateValue2(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            return onValidateValue2(sender, boundObj, ref text, ownerForm);
        }

        protected virtual bool onValidateOperator(QuarofenDropDownList sender, object boundObj, ref string text, Form ownerForm)
        {
            // A ValidateOperator handler replaces this method's own work completely, including
            // enabling or disabling the value boxes.
            if (ValidateOperator != null)
                return ValidateOperator(sender, boundObj, ref text, ownerForm);

            // Text that does not match an operator is read as All, which disables both value
            // boxes.
            LookupRangeOperator op = (LookupRangeOperator)UiInfoManager.StringToEnum(typeof(LookupRangeOperator), text, LookupRangeOperator.All);
            enableTextBoxesBasedOnOperator(op);
            return true;
        }

        /// <summary>
        /// Arranges the controls of the criteria based on the selected operator.
        /// </summary>
        protected void enableTextBoxesBasedOnOperator(LookupRangeOperator op)
        {
            // All, IsEmpty and IsNotEmpty need no value, FromTo needs both values, and every other
            // operator uses only Value1.
            switch (op)
            {
                case LookupRangeOperator.All:
                case LookupRangeOperator.IsEmpty:
                case LookupRangeOperator.IsNotEmpty:
                    value1TextBox.AllowEdit = false;
                    value2TextBox.AllowEdit = false;
                    break;

                default:
                    if (op == LookupRangeOperator.FromTo)
                    {
                        value1TextBox.AllowEdit = true;
                        value2TextBox.AllowEdit = true;
                    }
                    else
                    {
                        value1TextBox.AllowEdit = true;
                        value2TextBox.AllowEdit = false;
                    }
                    break;
            }
        }

        protected virtual bool onValidateValue1(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // A handler replaces the lookup done in onValidateAny, but only for this box.
            if (ValidateValue1 != null)
                return ValidateValue1(sender, boundObj, ref text, ownerForm);
            else
                return onValidateAny(sender, boundObj, ref text, ownerForm, "Value1");
        }

        protected virtual bool onValidateValue2(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (ValidateValue2 != null)
                return ValidateValue2(sender, boundObj, ref text, ownerForm);
            else
                return onValidateAny(sender, boundObj, ref text, ownerForm, "Value2");
        }

        protected virtual bool onValidateAny(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm, string varSuffix)
        {
            // An empty value is always accepted and clears its description. Under FromTo, this
            // leaves that bound open.
            if (text.Length == 0)
            {
                if (boundObj is IModel)
                    ((IModel)boundObj)[VariableName + varSuffix + "Descr"] = string.Empty;
                return true;
            }
            else
            {
                // The operator is read from the model rather than from the drop-down. For a
                // non-empty value, boundObj must be an IModel.
                LookupRangeOperator op = (LookupRangeOperator)UiInfoManager.StringToEnum(typeof(LookupRangeOperator), Cv.ToString(((IModel)boundObj)[VariableName + "Operator"]), LookupRangeOperator.All);
                // Operators that compare whole values require an existing record. The pattern
                // operators, such as StartsWith or Contains, accept partial text as typed.
                if (op == LookupRangeOperator.FromTo || op == LookupRangeOperator.IsEqual ||
                    op == LookupRangeOperator.IsDifferentThan || op == LookupRangeOperator.IsLessThan ||
                    op == LookupRangeOperator.IsLessOrEqualTo || op == LookupRangeOperator.IsMoreThan ||
                    op == LookupRangeOperator.IsMoreOrEqualTo)
                {
                    // A null key from the search ends validation with false and no message. A key
                    // whose record cannot be loaded shows a message first.
                    PrimaryKey key = SearchStrategy.SearchingFor(this.Table, FieldName, text, LookupFilter, ownerForm);
                    if (key == null)
                        return false;
                    Record rec = this.Table.LoadRec(key);
                    if (rec == null)
                    {
                        Quest.Inform("Η εγγραφή δεν βρέθηκε", ownerForm);
                        return false;
                    }
                    // The typed text is replaced by the record's stored field value, so the box
                    // ends up holding the exact code found.
                    text = Cv.ToString(rec[FieldName]);
                    if (DescriptionFieldName != null && descriptionFieldName.Length > 0 && boundObj is IModel)
                        ((IModel)boundObj)[VariableName + varSuffix + "Descr"] = Cv.ToString(rec[DescriptionFieldName]);
                }
                else
                {
                    // Partial text matches no single record, so any old description is cleared.
                    if (DescriptionFieldName != null && descriptionFieldName.Length > 0 && boundObj is IModel)
                        ((IModel)boundObj)[VariableName + varSuffix + "Descr"] = string.Empty;
                    return true;
                }
            }
            return true;
        }

        // *** EVENTS *** //

        #region Events

        public event QuarofenDropDownListValidateHandler ValidateOperator;
        /// <summary>
        /// ValidateValue1 and ValidateValue2 replace the lookup for their own box only, and the
        /// other box keeps the built-in check.
        /// </summary>
        public event QuarofenTextBoxValidateHandler ValidateValue1;
        public event QuarofenTextBoxValidateHandler ValidateValue2;

        #endregion

        /* ======== defaults ======== */

        protected override void onSetDefaultValues(IModel model)
        {
            // The default operator is FromTo, the only operator that uses both values.
            model[VariableName + "Operator"] = LookupRangeOperator.FromTo.ToString();
            model[VariableName + "Value1"] = string.Empty;
            model[VariableName + "Value1Descr"] = string.Empty;
            model[VariableName + "Value2"] = string.Empty;
            model[VariableName + "Value2Descr"] = string.Empty;
        }

        protected override void onSaveValues(IModel model, FastText ft)
        {
            // Descriptions are saved along with the values, so a restored preset shows them
            // without repeating the lookup.
            ft.Set(VariableName + "Operator", Cv.ToString(model[VariableName + "Operator"]));
            ft.Set(VariableName + "Value1", Cv.ToString(model[VariableName + "Value1"]));
            ft.Set(VariableName + "Value1Descr", Cv.ToString(model[VariableName + "Value1Descr"]));
            ft.Set(VariableName + "Value2", Cv.ToString(model[VariableName + "Value2"]));
            ft.Set(VariableName + "Value2Descr", Cv.ToString(model[VariableName + "Value2Descr"]));
        }

        protected override void onRestoreValues(FastText ft, IModel model)
        {
            // Any key missing from the FastText is restored as an empty string.
            model[VariableName + "Operator"] = ft.Get(VariableName + "Operator", string.Empty);
            model[VariableName + "Value1"] = ft.Get(VariableName + "Value1", string.Empty);
            model[VariableName + "Value1Descr"] = ft.Get(VariableName + "Value1Descr", string.Empty);
            model[VariableName + "Value2"] = ft.Get(VariableName + "Value2", string.Empty);
            model[VariableName + "Value2Descr"] = ft.Get(VariableName + "Value2Descr", string.Empty);
        }

        protected override string onGetSqlFilter(DatabaseDriver driver, IModel model, string fieldName)
        {
            // All is given to Cv.ToEnum as the fallback value for the stored operator string.
            LookupRangeOperator op = (LookupRangeOperator)Cv.ToEnum(typeof(LookupRangeOperator), Cv.ToString(model[VariableName + "Operator"]), LookupRangeOperator.All);
            string value1 = Cv.ToString(model[VariableName + "Value1"]);
            string value2 = Cv.ToString(model[VariableName + "Value2"]);
            // The caller's field name is escaped once here and reused in every condition below.
            fieldName = SqlSyntax.EscapeName(fieldName);

            switch (op)
            {
                case LookupRangeOperator.All:
                    return string.Empty;

                case LookupRangeOperator.FromTo:
                    string fromFilter = string.Empty, toFilter = string.Empty;
                    // Each bound is optional. With Value1 "A" and Value2 empty, only the >= part
                    // is built, and SqlSyntax.And joins the parts.
                    if (Cv.ToString(value1).Length > 0)
                        fromFilter = fieldName + " >= " + driver.FormatString(value1);
                    if (Cv.ToString(value2).Length > 0)
                        toFilter = fieldName + " <= " + driver.FormatString(value2);
                    return SqlSyntax.And(fromFilter, toFilter);

                // Unlike FromTo, the single-value operators use Value1 even when it is empty, and
                // they ignore Value2.
                case LookupRangeOperator.IsEqual:
                    return fieldName + " = " + driver.FormatString(value1);

                case LookupRangeOperator.IsMoreThan:
                    return fieldName + " > " + driver.FormatString(value1);

                case LookupRangeOperator.IsLessThan:
                    return fieldName + " < " + driver.FormatString(value1);

                case LookupRangeOperator.IsMoreOrEqualTo:
                    return fieldName + " >= " + driver.FormatString(value1);

                case LookupRangeOperator.IsLessOrEqualTo:
                    return fieldName + " <= " + driver.FormatString(value1);

                case LookupRangeOperator.IsDifferentThan:
                    return fieldName + " <> " + driver.FormatString(value1);

                // The LIKE operators pass Value1 to driver.EscapeLike with different boolean flags
                // for each operator. DoesNotContain uses the same flags as Contains, but with NOT
                // LIKE.
                case LookupRangeOperator.StartsWith:
                    return fieldName + " LIKE " + driver.EscapeLike(value1, false, true, false);

                case LookupRangeOperator.EndsWith:
                    return fieldName + " LIKE " + driver.EscapeLike(value1, true, false, false);

                case LookupRangeOperator.Contains:
                    return fieldName + " LIKE " + driver.EscapeLike(value1, true, true, false);

                case LookupRangeOperator.DoesNotContain:
                    return fieldName + " NOT LIKE " + driver.EscapeLike(value1, true, true, false);

                case LookupRangeOperator.IsEmpty:
                    // A strange case where both "" or NULL values can go as "empty" in the same field (depends on the database)
                    return "(" + fieldName + " IS NULL OR " + fieldName + " = '')";

                case LookupRangeOperator.IsNotEmpty:
                    // The mirror of IsEmpty: both NULL and the empty string are excluded.
                    return "(" + fieldName + " IS NOT NULL AND " + fieldName + " <> '')";
            }

            // Reached only for an operator value that no case handles, such as a newly added enum
            // member.
            throw new Exception("Unknown operator " + op.ToString());
        }
    }
}

/*
 * Report criterion for a date range. One row shows a caption, an operator drop-down and two date
 * boxes, and the choices are kept in the bound model under the variable name plus Operator, Value1
 * and Value2. Every change to the three controls recomputes VariableName+"From" and
 * VariableName+"To" through updateFromToValues. With FromTo those take the typed dates; any other
 * operator takes dates computed from today by getDateFor. onGenerateControls must run before the
 * operator validator, because that validator switches the two text boxes it creates. Only the
 * operator and the two typed values are persisted.
 */
using System;
using System.Windows.Forms;
using EvriRio.Reports;
using EvriRio.DAL;

namespace EvriRio.Reports.Criteria
{
    public class DateRangeCriterio : BaseCriterio
    {
        /// <summary>
        /// Initial Value1 and Value2, applied together with the FromTo operator by
        /// onSetDefaultValues.
        /// </summary>
        DateTime defaultValue1;
        DateTime defaultValue2;
        /// <summary>
        /// Created by onGenerateControls; validateOperator dereferences fromTextBox and toTextBox,
        /// so they must exist before it runs.
        /// </summary>
        QuarofenDropDownList operatorDropDownList;
        QuarofenTextBox fromTextBox;
        QuarofenTextBox toTextBox;
        /// <summary>
        /// Widths in form columns for the drop-down, each date box and the gap between controls;
        /// onGetControlsMetrics sums them to 25 + 2 + 8 + 2 + 8 = 45.
        /// </summary>
        int opLen = 25;
        int dateLen = 8;
        int gapLen = 2;

        public DateRangeCriterio(string caption, string varName, DateTime defaultValue1, DateTime defaultValue2): 
            base(caption, varName)
        {
            this.defaultValue1 = defaultValue1;
            this.defaultValue2 = defaultValue2;
        }
            
        protected override ControlsMetrics onGetControlsMetrics() {
            return new ControlsMetrics(Caption.Length, opLen + gapLen + dateLen + gapLen + dateLen, 1);
        }
        
        protected override void onGenerateControls(QuarofenForm form, int row, ControlsLayout layout) {
                         
            form.Say(row, layout.CaptionColumn, Caption);
            
            // Column cursor: the drop-down sits at ControlsColumn, the first date box 27 columns
            // later (25 + 2) and the second 37 columns later (27 + 8 + 2).
            int curCol = layout.ControlsColumn;
            
            // Entries come from the DateRangeOperator enum, and the selection is bound as
            // VariableName+"Operator", the key every other method reads.
            QuarofenDropDownListOptions options = UiInfoManager.GetDropDownListOptions(typeof(DateRangeOperator));
                       
            operatorDropDownList = form.Select(row, layout.ControlsColumn, VariableName+"Operator", options, 
                                                  new QuarofenDropDownListValidateHandler(validateOperator));
            curCol = curCol + opLen + gapLen;
            
            fromTextBox = form.Get(row, curCol, dateLen, VariableName+"Value1", 
                                           new QuarofenTextBoxValidateHandler(validateFrom));
            curCol = curCol + dateLen + gapLen;
            
            toTextBox = form.Get(row, curCol, dateLen, VariableName+"Value2", 
                                           new QuarofenTextBoxValidateHandler(validateTo));
            
        }

        /// <summary>
        /// Text that does not parse falls back to FromTo, which unlocks both date boxes. Any other
        /// operator locks them and, when a model is bound, overwrites Value1 and Value2 with that
        /// operator's dates; for example, ThisYear writes StartOfYear(today) and EndOfYear(today).
        /// </summary>
        private bool validateOperator(QuarofenDropDownList sender, object boundObj, ref string text, Form ownerForm) {
            DateRangeOperator op = (DateRangeOperator)UiInfoManager.StringToEnum(typeof(DateRangeOperator), text, 
                                                                          DateRangeOperator.FromTo);
            if (op==DateRangeOperator.FromTo) {
                fromTextBox.AllowEdit = true;
                toTextBox.AllowEdit = true;
            }
            else {
                fromTextBox.AllowEdit = false;
                toTextBox.AllowEdit = false;
                if (boundObj is IModel) {
                    ((IModel)boundObj)[VariableName + "Value1"] = getDateFor(op, true);
                    ((IModel)boundObj)[VariableName + "Value2"] = getDateFor(op, false);
                }
            }
            // updateFromToValues reads the operator from the model, not from text, before
            // refreshing From and To.
            if (boundObj is IModel) {
                updateFromToValues((IModel)boundObj);
            }
            return true;
        }

        /// <summary>
        /// Parses and reformats the typed start date, stores it as Value1 and refreshes From and
        /// To; input is never rejected.
        /// </summary>
        private bool validateFrom(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            DateTime date = Cv.ToDateTime(text);
            text = Cv.ToString(date);
            if (boundObj is IModel) {
                ((IModel)boundObj)[VariableName+"Value1"] = date;
                updateFromToValues((IModel)boundObj);
            }
            return true;
        }

        /// <summary>
        /// Same steps as validateFrom, for the end date stored as Value2.
        /// </summary>
        private bool validateTo(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
            DateTime date = Cv.ToDateTime(text);
            text = Cv.ToString(date);
            if (boundObj is IModel) {
                ((IModel)boundObj)[VariableName+"Value2"] = date;
                updateFromToValues((IModel)boundObj);
            }            
            return true;
        }

        /// <summary>
        /// With FromTo the bounds copy Value1 and Value2; otherwise they come from getDateFor, so
        /// All gives DateTime.MinValue for both. A missing or unparseable operator in the model
        /// counts as FromTo.
        /// </summary>
        private void updateFromToValues(IModel boundObj) {
            DateRangeOperator op = (DateRangeOperator)Cv.ToEnum(typeof(DateRangeOperator), 
                                                  Cv.ToString(boundObj[VariableName + "Operator"]),
                                                  DateRangeOperator.FromTo);
            DateTime from = DateTime.MinValue;
            DateTime to = DateTime.MinValue;
            if (op==DateRangeOperator.FromTo) {
                from = Cv.ToDateTime(boundObj[VariableName + "Value1"]);
                to = Cv.ToDateTime(boundObj[VariableName + "Value2"]);
            }
            else {
                from = getDateFor(op, true);
                to = getDateFor(op, false);
            }
            boundObj[VariableName + "From"] = from;
            boundObj[VariableName + "To"] = to;
        }
        
        /// <summary>
        /// Starts in FromTo mode with the constructor dates, then derives From and To so the model
        /// is complete before any control is touched.
        /// </summary>
        protected override void onSetDefaultValues(IModel model) {
            model[VariableName + "Operator"] = DateRangeOperator.FromTo.ToString();
            model[VariableName + "Value1"] = defaultValue1;
            model[VariableName + "Value2"] = defaultValue2;
            updateFromToValues(model);
        }

        /// <summary>
        /// From and To are not saved; onRestoreValues rebuilds them.
        /// </summary>
        protected override void onSaveValues(IModel model, FastText ft) {
         	ft.Set(VariableName + "Operator", Cv.ToString(model[VariableName + "Operator"]));
            ft.Set(VariableName + "Value1", Cv.ToDateTime(model[VariableName + "Value1"]));
            ft.Set(VariableName + "Value2", Cv.ToDateTime(model[VariableName + "Value2"]));
        }

        /// <summary>
        /// Missing keys restore as an empty operator, which parses as FromTo, and DateTime.MinValue
        /// dates. For any relative operator the stored dates are replaced with ones computed from
        /// today, so a range saved as ThisMonth follows the current month when restored.
        /// </summary>
        protected override void onRestoreValues(FastText ft, IModel model) {
        	model[VariableName + "Operator"] = ft.Get(VariableName + "Operator", string.Empty);
            model[VariableName + "Value1"] = ft.Get(VariableName + "Value1", DateTime.MinValue);
            model[VariableName + "Value2"] = ft.Get(VariableName + "Value2", DateTime.MinValue);
            DateRangeOperator op = (DateRangeOperator)Cv.ToEnum(typeof(DateRangeOperator),
                                                                Cv.ToString(model[VariableName + "Operator"]),
                                                                DateRangeOperator.FromTo);
            if (op!=DateRangeOperator.FromTo) {
                model[VariableName + "Value1"] = getDateFor(op, true);
                model[VariableName + "Value2"] = getDateFor(op, false);
            }
            updateFromToValues(model);
        }
        
        /// <summary>
        /// Builds a WHERE fragment on the escaped column. All gives an empty string. FromTo emits
        /// &gt;= and &lt;= comparisons, leaving out a side whose date is DateTime.MinValue.
        /// Single-day operators test equality with the from date. Period operators use getDateFor's
        /// from and to dates as inclusive bounds.
        /// </summary>
        protected override string onGetSqlFilter(DatabaseDriver driver, IModel model, string fieldName) {
            DateRangeOperator op = (DateRangeOperator)Cv.ToEnum(typeof(DateRangeOperator), 
                                                  Cv.ToString(model[VariableName + "Operator"]),
                                                  DateRangeOperator.FromTo);
            fieldName = SqlSyntax.EscapeName(fieldName);
            DateTime today = DateTime.Today;                       
            switch (op) {
                case DateRangeOperator.All:
                    return string.Empty;                                                                                                
                case DateRangeOperator.FromTo:
                    DateTime d1 = Cv.ToDateTime(model[VariableName + "Value1"]);
                    DateTime d2 = Cv.ToDateTime(model[VariableName + "Value2"]);                    

                    // Example: Value1 of 1 March with Value2 at MinValue makes exp2 empty, so only
                    // the lower bound reaches SqlSyntax.And.
                    string exp1 = d1==DateTime.MinValue ? string.Empty : fieldName + " >= " + driver.FormatDate(d1);
                    string exp2 = d2==DateTime.MinValue ? string.Empty : fieldName + " <= " + driver.FormatDate(d2);

                    return SqlSyntax.And(exp1, exp2);

                case DateRangeOperator.Today:
                case DateRangeOperator.Yesterday:
                case DateRangeOperator.Tomorrow:
                    return fieldName + " = " + driver.FormatDate(getDateFor(op, true));

                case DateRangeOperator.ThisWeek:
                case DateRangeOperator.PreviousWeek:
                case DateRangeOperator.NextWeek:

                case DateRangeOperator.ThisMonth:
                case DateRangeOperator.PreviousMonth:
                case DateRangeOperator.NextMonth:

                case DateRangeOperator.ThisYear:
                case DateRangeOperator.PreviousYear:
                case DateRangeOperator.NextYear:

                case DateRangeOperator.LastTrimester:
                case DateRangeOperator.NextTrimester:

                case DateRangeOperator.LastSemester:
                case DateRangeOperator.NextSemester:
                    return SqlSyntax.And(fieldName + " >= " + driver.FormatDate(getDateFor(op, true)),
                                         fieldName + " <= " + driver.FormatDate(getDateFor(op, false)));
                // Any operator value without a case above throws.
                default: 
                    throw new Exception("Unknown operator " + op.ToString());                                
            }            
        } 
        
        /// <summary>
        /// Returns the start (from true) or end (from false) of the operator's span relative to
        /// DateTime.Today. Single-day operators return the same date for both, All returns
        /// DateTime.MinValue and an unlisted value returns today.
        /// </summary>
        protected DateTime getDateFor(DateRangeOperator op, bool from) {
            DateTime today = DateTime.Today;
            switch (op) {
                case DateRangeOperator.All:
                    return DateTime.MinValue;
                case DateRangeOperator.Today:
                    return today;
                case DateRangeOperator.Yesterday:
                    return today.AddDays(-1);
                case DateRangeOperator.Tomorrow:
                    return today.AddDays(1);
                case DateRangeOperator.ThisWeek:
                    return from ? QuarofenDate.StartOfWeek(today) : QuarofenDate.EndOfWeek(today);
                case DateRangeOperator.PreviousWeek:
                    return from ? QuarofenDate.StartOfPreviousWeek(today) : QuarofenDate.EndOfPreviousWeek(today);
                case DateRangeOperator.NextWeek:
                    return from ? QuarofenDate.StartOfNextWeek(today) : QuarofenDate.EndOfNextWeek(today);
                case DateRangeOperator.ThisMonth:
                    return from ? QuarofenDate.StartOfMonth(today) : QuarofenDate.EndOfMonth(today);
                case DateRangeOperator.PreviousMonth:
                    return from ? QuarofenDate.StartOfPreviousMonth(today) : QuarofenDate.EndOfPreviousMonth(today);
                case DateRangeOperator.NextMonth:
                    return from ? QuarofenDate.StartOfNextMonth(today) : QuarofenDate.EndOfNextMonth(today);
                case DateRangeOperator.ThisYear:
                    return from ? QuarofenDate.StartOfYear(today) : QuarofenDate.EndOfYear(today);
                case DateRangeOperator.PreviousYear:
                    return from ? QuarofenDate.StartOfPreviousYear(today) : QuarofenDate.EndOfPreviousYear(today);
                case DateRangeOperator.NextYear:
                    return from ? QuarofenDate.StartOfNextYear(today) : QuarofenDate.EndOfNextYear(today);
                // Trimester and semester spans are month-aligned and include the current month.
                // For a day in May, LastTrimester starts from StartOfMonth(today) moved back two
                // months, so in March, and ends at EndOfMonth(today). NextTrimester and
                // NextSemester start this month and end two or five months ahead.
                case DateRangeOperator.LastTrimester:
                    return from ? QuarofenDate.StartOfMonth(today).AddMonths(-2) : QuarofenDate.EndOfMonth(today);
                case DateRangeOperator.LastSemester:
                    return from ? QuarofenDate.StartOfMonth(today).AddMonths(-5) : QuarofenDate.EndOfMonth(today);
                case DateRangeOperator.NextTrimester:
                    return from ? QuarofenDate.StartOfMonth(today) : QuarofenDate.EndOfMonth(today.AddMonths(2));
                case DateRangeOperator.NextSemester:
                    return from ? QuarofenDate.StartOfMonth(today) : QuarofenDate.EndOfMonth(today.AddMonths(5));
                default:
                    return today;
            }
        }
    }
}

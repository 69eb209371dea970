/*
 * Lets the user enter an integer range for a report and turns it into an SQL condition. Both ends
 * are stored in the bound model under the variable name plus "From" and "To", saved and restored
 * through FastText, and read back when the filter is built. The two validators keep the pair
 * consistent while the user types. Raising From lifts To to match it, while a To below From is
 * refused with a message. The base class is expected to call the metrics, control-generation,
 * default, save/restore and filter hooks.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio.DAL;

namespace EvriRio.Reports.Criteria
{
	public class IntegerRangeCriterio : BaseCriterio
	{
		private int width;
		private int defaultValue1, defaultValue2;
		private QuarofenTextBox fromTextBox, toTextBox;
        /// <summary>
        /// Columns of space left on each side of the label placed between the two boxes.
        /// </summary>
        private int gapLen = 2;
 
        public IntegerRangeCriterio(string caption, string varName, int width, int defaultValue1, int defaultValue2) : base(caption, varName)
		{
			this.width = width;
			this.defaultValue1 = defaultValue1;
			this.defaultValue2 = defaultValue2;
		}
		
		protected override ControlsMetrics onGetControlsMetrics()
		{
            // The width adds both boxes, both gaps and the three-column label, all on one row; for
            // example, width 6 gives 6 + 2 + 3 + 2 + 6 = 19 columns.
            return new ControlsMetrics(Caption.Length, width + gapLen + 3 + gapLen + width, 1);
		}
		
		protected override void onGenerateControls(QuarofenForm form, int row, ControlsLayout layout)
		{
			form.Say(row,layout.CaptionColumn,Caption);
            int col = layout.ControlsColumn;
			fromTextBox = form.Get(row, col, width, VariableName + "From", -1, HorizontalAlignment.Right, this.validateFrom);
            col += width + gapLen;
			// The label takes three columns, which matches the 3 reserved in onGetControlsMetrics,
			// so the To box starts right after it and its gap.
			form.Say(row,col,"έως");
            col += 3 + gapLen;
            toTextBox = form.Get(row, col, width, VariableName + "To", -1, HorizontalAlignment.Right, this.validateTo);
		}

		private bool validateFrom(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			// The typed text is rewritten through the ref parameter to the string form of the
			// parsed integer. To is raised to the new From only when a model is bound and To is
			// lower, so accepting From never leaves an inverted range. This validator always
			// accepts.
			int value = Cv.ToInteger(text);	text = Cv.ToString(value);
			IModel model = boundObj as IModel;
			if(model != null && Cv.ToInteger(model[VariableName+"To"]) < value)
				model[VariableName+"To"] = value;			return true;
		}

		private bool validateTo(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			int value = Cv.ToInteger(text);	text = Cv.ToString(value);
			IModel model = boundObj as IModel;
			if(model != null)
			{
				int fromValue = Cv.ToInteger(model[VariableName+"From"]);
                // Returning false after the message refuses the entry, so To can never be stored
                // below From through this box.
                if (value < fromValue) { Quest.Inform("Η τιμή πρέπει να είναι τουλάχιστον " + fromValue.ToString(), ownerForm, null); return false; }
			}
			return true;
		}
		
		protected override void onSetDefaultValues(IModel model)
		{
			model[VariableName+"From"] = this.defaultValue1;
			model[VariableName+"To"] = this.defaultValue2;
		}

		protected override void onSaveValues(IModel model, FastText ft)
		{
			ft.Set(VariableName+"From",Cv.ToInteger(model[VariableName+"From"]));
			ft.Set(VariableName+"To",Cv.ToInteger(model[VariableName+"To"]));
		}

		protected override void onRestoreValues(FastText ft, IModel model)
		{
			model[VariableName+"From"] = ft.Get(VariableName+"From",0);
			model[VariableName+"To"] = ft.Get(VariableName+"To",0);
		}

        protected override string onGetSqlFilter(DatabaseDriver driver, IModel model, string fieldName)
		{
			int fromValue = Cv.ToInteger(model[VariableName+"From"]);
			int toValue = Cv.ToInteger(model[VariableName+"To"]);
            List<string> andList = new List<string>();
			// A zero end counts as open and adds no condition. For example, from 5 and to 0 give
			// only "field >= 5", and both at zero give an empty list to SqlSyntax.And. Values are
			// written through driver.FormatDecimal.
			if(fromValue != 0)
                andList.Add(SqlSyntax.EscapeName(fieldName) + " >= " + driver.FormatDecimal(fromValue));
			if(toValue != 0)
                andList.Add(SqlSyntax.EscapeName(fieldName) + " <= " + driver.FormatDecimal(toValue));
            return SqlSyntax.And(andList);
        }
	}
}

/*
 * Report criterion backed by a MultiSelectList: a text box holds the selected ids as a string, and
 * a "..." button opens the list's own selection dialog. The list object is shared state.
 * Validation, the button and the SQL filter each load a string into it or read its selection back,
 * so the text box and model hold the list's own formatting of the ids.
 */
using System.Windows.Forms;
using EvriRio.DAL;

namespace EvriRio.Reports.Criteria
{
	public class MultiSelectCriterio : BaseCriterio
	{
		private int getLength;
		private MultiSelectList list;

		public MultiSelectCriterio(string caption, string varName, int getLength, MultiSelectList list) : base(caption, varName)
		{
			this.getLength = getLength;
			this.list = list;
		}
		
		protected override ControlsMetrics onGetControlsMetrics()
		{
            // Reserves getLength columns for the box, two columns of gap, and three for the
            // button.
            return new ControlsMetrics(Caption.Length, getLength + 2 + 3, 1);
		}
		
		protected override void onGenerateControls(QuarofenForm form, int row, ControlsLayout layout)
		{
			form.Say(row,layout.CaptionColumn,Caption);
            form.Get(row, layout.ControlsColumn, getLength, VariableName, validateText);
            form.Button(row, layout.ControlsColumn + getLength + 2, 3, "...", false, buttonClicked);
		}

		private bool validateText(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			// Round-tripping the text through the list replaces whatever was typed with the list's
			// formatting of the ids it accepted.
			list.SetSelectedIdsString(text);	text = list.GetSelectedIdsString();
			return true;
		}

        private void buttonClicked(QuarofenButton sender, Form ownerForm)
		{
			// The model is updated only when the dialog reports a selection and the button's form
			// is a QuarofenForm bound to an IModel. Otherwise the new choice stays only in the
			// list.
			if(list.LetUserSelect(this.Caption, true, ownerForm))
			{
				Form parentForm = sender.FindForm();
				if(parentForm is QuarofenForm)
				{
					object dataModel = ((QuarofenForm)parentForm).BoundModel;
					if(dataModel!=null && dataModel is IModel)
						((IModel)dataModel)[VariableName] = list.GetSelectedIdsString();				}
			}
		}
		
		protected override void onSetDefaultValues(IModel model)
		{
			model[VariableName] = list.GetSelectedIdsString();
		}

		protected override void onSaveValues(IModel model, FastText ft)
		{
			ft.Set(VariableName,Cv.ToString(model[VariableName]));
		}

		protected override void onRestoreValues(FastText ft, IModel model)
		{
			model[VariableName] = ft.Get(VariableName,string.Empty);
		}

        protected override string onGetSqlFilter(DatabaseDriver driver, IModel model, string fieldName)
		{
			// The model value is loaded into the list first, because the list may still hold a
			// selection made elsewhere.
			list.SetSelectedIdsString(Cv.ToString(model[VariableName]));
			return list.CreateSqlFilter(driver, fieldName);
		}
    }
}

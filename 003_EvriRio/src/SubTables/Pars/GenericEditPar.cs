/*
 * Stores the whole parameter string unchanged in a single text field and gives it one caption and
 * text box. The constructor's editLength sets both the stored length and the box width.
 */
namespace EvriRio.SubTables.Pars {
	public class GenericEditPar : BasePar {
		int editLength;
		public GenericEditPar(int paparNo, string caption, int editLength) : base(paparNo, caption) {
			dataLength = editLength;
			this.editLength = editLength;
		}

		protected override void onScatter(string value, IModel formModel) {
			formModel[varPrefix + "GENERIC"] = value;
		}

		protected override string onGather(IModel formModel) {
			return Cv.ToString(formModel[varPrefix + "GENERIC"]);
		}

		protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol) {
			int col = 1;
			this.createCaption(form, row, ref col, caption);
			col = getsCol;
			this.createTextControl(form, row, ref col, varPrefix + "GENERIC", editLength);
			row++;
		}
	}
}

/*
 * Draws a horizontal line across the form's full width in both the edit and allow layouts. It
 * stores no data, since its data length is zero.
 */
namespace EvriRio.SubTables.Pars {
	public class SeparatorPar : BasePar {
		public SeparatorPar() : base(15, string.Empty) {
			dataLength = 0;
		}

		protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol) {
			form.Line(row, 1, form.Cols);
			row++;
		}

		protected override void onCreateAllowControls(QuarofenForm form, ref int row, int getsCol, string allowVarName) {
			form.Line(row, 1, form.Cols);
			row++;
		}
	}
}

/*
 * Writes a fixed subtitle at column 1 of its own row, in both the edit and allow layouts. It
 * stores no data, since its data length is zero.
 */
namespace EvriRio.SubTables.Pars {
	public class SubtitlePar : BasePar {
		string subtitle;

		public SubtitlePar(string subtitle) : base(15, string.Empty) {
			this.subtitle = subtitle;
			dataLength = 0;
		}

		protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol) {
			form.Say(row, 1, subtitle.Length, subtitle, true);
			row++;
		}

		protected override void onCreateAllowControls(QuarofenForm form, ref int row, int getsCol, string allowVarName) {
			form.Say(row, 1, subtitle.Length, subtitle, true);
			row++;
		}
	}
}

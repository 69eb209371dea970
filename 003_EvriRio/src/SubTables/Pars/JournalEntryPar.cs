/*
 * Edits a 4-character document code that must exist among the table rows of a given pin code, and
 * shows that row's description. targetPinCode and targetFilter are fixed at construction. They
 * scope both the description lookup in onScatter and the search in validateCode. The stored string
 * is the code alone.
 */
using System.Windows.Forms;

namespace EvriRio.SubTables.Pars {
	public class JournalEntryPar : BasePar {
		string targetPinCode;
		string targetFilter;

		public JournalEntryPar(int paparNo, string targetPinCode, string targetFilter) : base(paparNo, string.Empty) {
			dataLength = 4;
			this.targetPinCode = targetPinCode;
			this.targetFilter = targetFilter;
		}

		protected override void onScatter(string value, IModel formModel) {
			string val = QuarofenStr.SubStr(value, 0, 4).Trim();
			formModel[varPrefix + "CODE"] = val;
			formModel[varPrefix + "CODE-DESCR"] = string.Empty;

			// The lookup is skipped for a blank code or when no record is bound, so the
			// description stays empty as set above.
			if (val.Length > 0) {
				if (this.BoundRec != null) {
					PrimaryKey key = new PrimaryKey();
					key["PIN_CODE"] = targetPinCode;
					key["PA_CODE"] = Cv.ToString(formModel[varPrefix + "CODE"]);
					Record paRec = this.BoundRec.Table.LoadRec(key);
					if (paRec != null) {
						formModel[varPrefix + "CODE-DESCR"] = Cv.ToString(paRec["PA_DESCR"]);
					}
				}

			}
		}

		protected override string onGather(IModel formModel) {
			return QuarofenStr.SubStr(formModel[varPrefix + "CODE"], 0, 4);
		}

		protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol) {
			int col = 1;
			this.createCaption(form, row, ref col, "Παραστατικό");
			col = getsCol;
			this.createTextControl(form, row, ref col, varPrefix + "CODE", 4, new QuarofenTextBoxValidateHandler(this.validateCode));
			this.createReadOnlyText(form, row, ref col, varPrefix + "CODE-DESCR", 30);
			row++;
		}

		/// <summary>
		/// Empty input clears the description and is accepted. Otherwise the filter is the pin code
		/// condition, joined with targetFilter when that is non-empty. A failed search rejects the
		/// input, and a found key replaces the typed text with its code.
		/// </summary>
		private bool validateCode(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
			IModel model = boundObj as IModel;
			if (text.Length == 0) {
				model[sender.AttributeName + "-DESCR"] = string.Empty;
				return true;
			}
			if (this.BoundRec == null) {
				return false;
			}
			string filter = "PIN_CODE = " + this.BoundRec.Table.Database.Driver.FormatString(targetPinCode);
			if (targetFilter != null && targetFilter.Length > 0) {
				filter = SqlSyntax.And(filter, targetFilter);
			}
			PrimaryKey key = SearchStrategy.SearchingFor(this.BoundRec.Table, "PA_CODE", text, filter, ownerForm);
			if (key == null) {
				return false;
			}
			text = Cv.ToString(key["PA_CODE"]);
			Record rPa = this.BoundRec.Table.LoadRec(key);
			if (rPa != null) {
				model[sender.AttributeName + "-DESCR"] = Cv.ToString(rPa["PA_DESCR"]);
			}
			return true;
		}
	}
}

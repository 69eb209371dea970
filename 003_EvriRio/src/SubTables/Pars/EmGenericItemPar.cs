/*
 * Converts a short parameter string to sign and yes/no fields and back, and builds one row of
 * matching controls. When extraYesNoAllowEdit is set, the string grows from 7 to 9 characters and
 * a fourth yes/no field is read, written and shown. Scatter, gather and control creation all
 * branch on the same flag, so the three always agree on the layout.
 */
namespace EvriRio.SubTables.Pars {
	public class EmGenericItemPar : BasePar {
		string personCaption;
		bool extraYesNoAllowEdit;

		public EmGenericItemPar(int paparNo, string caption, bool isSales, bool extraYesNoAllowEdit = false) : base(paparNo, caption) {
			dataLength = extraYesNoAllowEdit ? 9 : 7;
			personCaption = isSales ? "Πελάτης" : "Προμηθευτής";
			this.extraYesNoAllowEdit = extraYesNoAllowEdit;
		}

		/// <summary>
		/// Offsets: 0 sign, 2 quantities, 4 values, 6 person, and 8 the extra flag when it is
		/// enabled. The odd offsets hold separators.
		/// </summary>
		protected override void onScatter(string value, IModel formModel) {
			formModel[varPrefix + "SIGN"] = QuarofenStr.SubStr(value, 0, 1);
			formModel[varPrefix + "ITEMQ"] = QuarofenStr.SubStr(value, 2, 1);
			formModel[varPrefix + "ITEMV"] = QuarofenStr.SubStr(value, 4, 1);
			formModel[varPrefix + "PERSV"] = QuarofenStr.SubStr(value, 6, 1);
			if (extraYesNoAllowEdit) {
				formModel[varPrefix + "ALLOW"] = QuarofenStr.SubStr(value, 8, 1);
			}
		}

		protected override string onGather(IModel formModel) {
			string value = QuarofenStr.SubStr(formModel[varPrefix + "SIGN"], 0, 1).PadRight(1) + ' ' +
				QuarofenStr.SubStr(formModel[varPrefix + "ITEMQ"], 0, 1).PadRight(1) + ' ' +
				QuarofenStr.SubStr(formModel[varPrefix + "ITEMV"], 0, 1).PadRight(1) + '/' +
				QuarofenStr.SubStr(formModel[varPrefix + "PERSV"], 0, 1).PadRight(1);
			if (extraYesNoAllowEdit) {
				// Appends a space and the flag so the value reaches offset 8, e.g. '+ Y N/Y Y'.
				value += ' ' + QuarofenStr.SubStr(formModel[varPrefix + "ALLOW"], 0, 1).PadRight(1);
			}
			return value;
		}

		protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol) {
			int col = 1;
			this.createCaption(form, row, ref col, caption);
			col = getsCol;
			this.createSignControl(form, row, ref col, varPrefix + "SIGN");
			this.createYesNoControl(form, row, ref col, varPrefix + "ITEMQ", "Ποσότητες");
			this.createYesNoControl(form, row, ref col, varPrefix + "ITEMV", "Αξίες");
			this.createYesNoControl(form, row, ref col, varPrefix + "PERSV", this.personCaption);
			if (extraYesNoAllowEdit) {
				this.createYesNoControl(form, row, ref col, varPrefix + "ALLOW", "Διόρθ. εκτυπ.");
			}
			row++;
		}
	}
}

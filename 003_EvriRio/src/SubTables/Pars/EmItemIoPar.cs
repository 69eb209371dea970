/*
 * Maps a 7-character parameter string to form fields and back: a sign and three yes/no flags. It
 * also places one row of controls for them. onScatter reads offsets 0, 2, 4 and 6. onGather writes
 * the same fields with ' ', ' ' and '/' between them, so a gathered string scatters back to the
 * same values.
 */
namespace EvriRio.SubTables.Pars {
	public class EmItemIoPar:BasePar {
		public EmItemIoPar(int paparNo, string caption):base(paparNo, caption) {
			dataLength = 7;
		}
		protected override void onScatter(string value, IModel formModel) {
			formModel[varPrefix + "SIGN"] = QuarofenStr.SubStr(value, 0, 1);
			formModel[varPrefix + "QTY"] = QuarofenStr.SubStr(value, 2, 1);
			formModel[varPrefix + "VALUE"] = QuarofenStr.SubStr(value, 4, 1);
			formModel[varPrefix + "KARTELLA"] = QuarofenStr.SubStr(value, 6, 1);
		}
		protected override string onGather(IModel formModel) {
			// Each part is cut to one character and padded with a space when it is empty.
			return QuarofenStr.SubStr(formModel[varPrefix + "SIGN"], 0, 1).PadRight(1) + ' ' +
				QuarofenStr.SubStr(formModel[varPrefix + "QTY"], 0, 1).PadRight(1) + ' ' +
				QuarofenStr.SubStr(formModel[varPrefix + "VALUE"], 0, 1).PadRight(1) + '/' +
				QuarofenStr.SubStr(formModel[varPrefix + "KARTELLA"], 0, 1).PadRight(1);
		}

		protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol) {
			int col = 1;
			this.createCaption(form, row, ref col, this.caption);
			col = getsCol;
			this.createSignControl(form, row, ref col, varPrefix + "SIGN");
			this.createYesNoControl(form, row, ref col, varPrefix + "QTY", "Ποσότητες");
			this.createYesNoControl(form, row, ref col, varPrefix + "VALUE", "Αξίες");
			this.createYesNoControl(form, row, ref col, varPrefix + "KARTELLA", "Εμφάνιση σε καρτέλλα είδους");
			row++;
		}
	}
}

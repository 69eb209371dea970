/*
 * Maps a 9-character parameter string to form fields and back: a column letter, a sign and three
 * yes/no flags. All of them are laid out on one row. The column letter comes first in the string,
 * but its drop-down sits after the quantity and value flags on screen.
 */
namespace EvriRio.SubTables.Pars {
	public class ItemsIoPar:BasePar {
		public ItemsIoPar(int paparNo, string caption):base(paparNo, caption) {
			dataLength = 9;
		}

		protected override void onScatter(string value, IModel formModel) {
			string column = QuarofenStr.SubStr(value, 0, 1).PadRight(1);
			if (QuarofenStr.CharClass(column, "IiΙι")) {
				column = "I";
			} else if (QuarofenStr.CharClass(column, "OoΟο")) {
				column = "O";
			}
			string sign = QuarofenStr.SubStr(value, 2, 1);
			string qty = QuarofenStr.SubStr(value, 4, 1);
			string val = QuarofenStr.SubStr(value, 6, 1);
			string kartella = QuarofenStr.SubStr(value, 8, 1);

			formModel[varPrefix + "COLUMN"] = column;
			formModel[varPrefix + "SIGN"] = sign;
			formModel[varPrefix + "QTY"] = qty;
			formModel[varPrefix + "VALUE"] = val;
			formModel[varPrefix + "KARTELLA"] = kartella;
		}

		protected override string onGather(IModel formModel) {
			// Layout: 0 column, 2 sign, 4 quantity, 6 value, 8 card flag, with '/' before the
			// last.
			return QuarofenStr.SubStr(formModel[varPrefix + "COLUMN"], 0, 1).PadRight(1) + ' ' +
				QuarofenStr.SubStr(formModel[varPrefix + "SIGN"], 0, 1).PadRight(1) + ' ' +
				QuarofenStr.SubStr(formModel[varPrefix + "QTY"], 0, 1).PadRight(1) + ' ' +
				QuarofenStr.SubStr(formModel[varPrefix + "VALUE"], 0, 1).PadRight(1) + '/' +
				QuarofenStr.SubStr(formModel[varPrefix + "KARTELLA"], 0, 1).PadRight(1);
		}

		protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol) {
			int col = 1;
			this.createCaption(form, row, ref col, this.caption);
			col = getsCol;
			this.createSignControl(form, row, ref col, varPrefix + "SIGN");
			this.createYesNoControl(form, row, ref col, varPrefix + "QTY", "Ποσότητα");
			this.createYesNoControl(form, row, ref col, varPrefix + "VALUE", "Αξία");
			QuarofenDropDownListOptions columnOptions = new QuarofenDropDownListOptions();
			columnOptions.Add("I", "Εισαγωγών");
			columnOptions.Add("O", "Εξαγωγών");
			this.createSelectControl(form, row, ref col, varPrefix + "COLUMN", columnOptions);
			this.createYesNoControl(form, row, ref col, varPrefix + "KARTELLA", "Εμφάνιση σε καρτέλλα");
			row++;
		}
	}
}

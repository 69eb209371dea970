/*
 * Converts one 17-character parameter string to named form fields and back, and lays out the
 * matching controls over three screen rows. onScatter slices the string at fixed offsets into
 * fields named with varPrefix and looks up a description for the payment code. onGather rebuilds
 * the string from the same fields in the same layout, and onCreateEditControls binds controls to
 * those field names. The isSales flag given at construction picks the caption texts and the pin
 * code used for lookups.
 */
namespace EvriRio.SubTables.Pars {
	public class EmCustIoPar : BasePar {
		string personColumnCaption;
		/// <summary>
		/// Pin code under which the payment code at offsets 10-13 is looked up, both for the
		/// description filled on scatter and for the table picker control.
		/// </summary>
		string cashPinCode;

		public EmCustIoPar(int paparNo, bool isSales) : base(paparNo, isSales ? "Πελάτης" : "Προμηθευτής") {
			dataLength = 17;
			personColumnCaption = isSales ? "Χρέωση" : "Πίστωση";
			cashPinCode = isSales ? "EIS" : "PLR";
		}

		/// <summary>
		/// Offsets: 0 sign, 2 column, 3-5 and 7-8 the five KEPYO flags, 10-13 payment code, 14-15
		/// series, 16 auto print. Offsets 1, 6 and 9 hold the separators written by onGather and
		/// are skipped here.
		/// </summary>
		protected override void onScatter(string value, IModel formModel) {
			formModel[varPrefix + "SIGN"] = QuarofenStr.SubStr(value, 0, 1);
			formModel[varPrefix + "COLUMN"] = QuarofenStr.SubStr(value, 2, 1);

			formModel[varPrefix + "KEPYO_SIGN"] = QuarofenStr.SubStr(value, 3, 1);
			formModel[varPrefix + "KEPYO_ARTIM"] = QuarofenStr.SubStr(value, 4, 1);
			formModel[varPrefix + "KEPYO_AXTIM"] = QuarofenStr.SubStr(value, 5, 1);
			formModel[varPrefix + "KEPYO_ARPIS"] = QuarofenStr.SubStr(value, 7, 1);
			formModel[varPrefix + "KEPYO_AXPIS"] = QuarofenStr.SubStr(value, 8, 1);

			formModel[varPrefix + "CASH_INVCODE"] = QuarofenStr.SubStr(value, 10, 4).Trim();
			formModel[varPrefix + "CASH_SEIRA"] = QuarofenStr.SubStr(value, 14, 2).Trim();
			formModel[varPrefix + "CASH_PRINT"] = QuarofenStr.SubStr(value, 16, 1);
			string paDescrip = string.Empty;
			// The lookup runs whenever a record is bound, keyed by the pin code and the trimmed
			// payment code. With no bound record, or no matching row, the description field is set
			// to empty.
			if (this.BoundRec != null) {
				PrimaryKey key = new PrimaryKey();
				key["PIN_CODE"] = cashPinCode;
				key["PA_CODE"] = Cv.ToString(formModel[varPrefix + "CASH_INVCODE"]);
				Record paRec = this.BoundRec.Table.LoadRec(key);
				if (paRec != null) {
					paDescrip = Cv.ToString(paRec["PA_DESCR"]);
				}
			}
			formModel[varPrefix + "CASH_INVCODE-DESCR"] = paDescrip;
		}

		protected override string onGather(IModel formModel) {
			// Each part is cut to its width and space-padded when short, so the result matches the
			// offsets read by onScatter. For example, sign '+' with every other field blank gives
			// '+', five spaces, '/', two spaces, '/', then seven spaces.
			return QuarofenStr.SubStr(formModel[varPrefix + "SIGN"], 0, 1).PadRight(1) + ' ' +
				QuarofenStr.SubStr(formModel[varPrefix + "COLUMN"], 0, 1).PadRight(1) +
				QuarofenStr.SubStr(formModel[varPrefix + "KEPYO_SIGN"], 0, 1).PadRight(1) +
				QuarofenStr.SubStr(formModel[varPrefix + "KEPYO_ARTIM"], 0, 1).PadRight(1) +
				QuarofenStr.SubStr(formModel[varPrefix + "KEPYO_AXTIM"], 0, 1).PadRight(1) +
				'/' +
				QuarofenStr.SubStr(formModel[varPrefix + "KEPYO_ARPIS"], 0, 1).PadRight(1) +
				QuarofenStr.SubStr(formModel[varPrefix + "KEPYO_AXPIS"], 0, 1).PadRight(1) +
				'/' +
				QuarofenStr.SubStr(formModel[varPrefix + "CASH_INVCODE"], 0, 4).PadRight(4) +
				QuarofenStr.SubStr(formModel[varPrefix + "CASH_SEIRA"], 0, 2).PadRight(2) +
				QuarofenStr.SubStr(formModel[varPrefix + "CASH_PRINT"], 0, 1).PadRight(1);
		}

		protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol) {
			int col = 1;
			this.createCaption(form, row, ref col, this.caption);
			col = getsCol;
			this.createSignControl(form, row, ref col, varPrefix + "SIGN");
			this.createYesNoControl(form, row, ref col, varPrefix + "COLUMN", personColumnCaption);
			row++;

			col = 1;
			this.createCaption(form, row, ref col, "Εξόφληση");
			col = getsCol;
			this.createTablControl(form, row, ref col, varPrefix + "CASH_INVCODE", cashPinCode);
			this.createCaption(form, row, ref col, "Σειρά (== ίδια)", true);
			col++;
			this.createTextControl(form, row, ref col, varPrefix + "CASH_SEIRA", 2);
			col++;
			this.createYesNoControl(form, row, ref col, varPrefix + "CASH_PRINT", "Αυτόματη εκτύπωση");
			row++;

			col = 1;
			this.createCaption(form, row, ref col, "Ετήσιες Συγκ/κές");
			col = getsCol;
			this.createSignControl(form, row, ref col, varPrefix + "KEPYO_SIGN");
			this.createYesNoControl(form, row, ref col, varPrefix + "KEPYO_ARTIM", "Πληθ.τιμολ.");
			this.createYesNoControl(form, row, ref col, varPrefix + "KEPYO_AXTIM", "Αξία τιμολ.");
			this.createYesNoControl(form, row, ref col, varPrefix + "KEPYO_ARPIS", "Πληθ.πιστωτ.");
			this.createYesNoControl(form, row, ref col, varPrefix + "KEPYO_AXPIS", "Αξία πιστωτ.");
			row++;
		}
	}
}

/*
 * Edits a 22-character print setting: a print form code, a copies digit, and a printer name with
 * an optional tray. onScatter splits the string and looks up the form title among the root print
 * forms of printFormDomain. onGather joins the fields back. The two validators let the user search
 * for a form or pick an installed printer. printFormDomain, fixed at construction, scopes both the
 * title lookup and the search.
 */
using System;
using System.Windows.Forms;

namespace EvriRio.SubTables.Pars {
	public class PrintFormPar : BasePar {
		string printFormDomain;

		public PrintFormPar(int paparNo, string printFormDomain) : base(paparNo, "Φόρμα εκτύπωσης") {
			dataLength = 22;
			this.printFormDomain = printFormDomain;
		}

		protected override void onScatter(string value, IModel formModel) {
			string printFormCode = QuarofenStr.SubStr(value, 0, 4).Trim();
			string printFormTitle = string.Empty;
			// The title lookup needs a non-blank code and a full chain from the record to the
			// environment. Otherwise the title stays empty.
			if (printFormCode.Length > 0 && BoundRec != null
				&& BoundRec.Table != null && BoundRec.Table.Database != null
				&& BoundRec.Table.Database.Environment != null
			) {
				PrintFormRec printForm = BoundRec.Table.Database.Environment.RootTables.PrintForms.LoadRec(this.printFormDomain, printFormCode);
				if (printForm != null) {
					printFormTitle = printForm.Title;
				}
			}
			formModel[varPrefix + "PRINT_FORM_CODE"] = printFormCode;
			formModel[varPrefix + "PRINT_FORM_CODE-DESCR"] = printFormTitle;
			formModel[varPrefix + "COPIES"] = QuarofenStr.SubStr(value, 5, 1);
			// Offsets 7-21 hold the printer name, and a '>' inside them splits off the tray. For
			// example, 'LASER>2' gives printer 'LASER' and tray '2'. Without a '>', the whole
			// trimmed text is the printer and the tray is empty.
			string printer = QuarofenStr.SubStr(value, 7, 15).TrimEnd();
			string tray = string.Empty;
			int trayPos = printer.IndexOf('>');
			if (trayPos != -1) {
				tray = printer.Substring(trayPos + 1);
				printer = printer.Substring(0, trayPos);
			}
			formModel[varPrefix + "PRINTER_PREFIX"] = printer;
			formModel[varPrefix + "TRAY_NUM"] = tray;
		}

		protected override string onGather(IModel formModel) {
			// Layout: 0-3 code, 4 space, 5 copies, 6 space, then the printer name unpadded. A '>'
			// and the tray follow only when a tray is set.
			string printForm = QuarofenStr.SubStr(formModel[varPrefix + "PRINT_FORM_CODE"], 0, 4).PadRight(4) + ' ' +
				QuarofenStr.SubStr(formModel[varPrefix + "COPIES"], 0, 1).PadRight(1) + ' ' +
				Cv.ToString(formModel[varPrefix + "PRINTER_PREFIX"]);
			string tray = Cv.ToString(formModel[varPrefix + "TRAY_NUM"]);
			if (tray.Length > 0) {
				printForm += '>' + tray;
			}
			return printForm;
		}

		protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol) {
			int col = 1;
			this.createCaption(form, row, ref col, "Φόρμα εκτύπωσης");
			col = getsCol;
			this.createTextControl(form, row, ref col, varPrefix + "PRINT_FORM_CODE", 4, new QuarofenTextBoxValidateHandler(this.printFormValidator));
			this.createReadOnlyText(form, row, ref col, varPrefix + "PRINT_FORM_CODE-DESCR", 30);
			this.createCaption(form, row, ref col, "Αντίγραφα", true);
			col++;
			this.createNumericControl(form, row, ref col, varPrefix + "COPIES", 1);
			row++;

			col = 1;
			this.createCaption(form, row, ref col, "Εκτυπωτής");
			col = getsCol;
			this.createTextControl(form, row, ref col, varPrefix + "PRINTER_PREFIX", 20, new QuarofenTextBoxValidateHandler(this.printerValidator));
			this.createCaption(form, row, ref col, "Tray (1-3)", true);
			col++;
			this.createNumericControl(form, row, ref col, varPrefix + "TRAY_NUM", 1);
			row++;
		}

		protected bool printFormValidator(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
			IModel model = boundObj as IModel;
			if (text.Length == 0) {
				model[varPrefix + "PRINT_FORM_CODE-DESCR"] = string.Empty;
				return true;
			}
			// Without a bound record, database or environment, the typed code is accepted without
			// a search.
			if (BoundRec == null || BoundRec.Table.Database == null || BoundRec.Table.Database.Environment == null) return true;
			RootDatabase rootDb = BoundRec.Table.Database.Environment.RootTables;
			PrimaryKey key = SearchStrategy.SearchingFor(rootDb.PrintForms, "CODE", text, "PREFIX = " + rootDb.Driver.FormatString(this.printFormDomain), ownerForm);
			if (key != null) {
				PrintFormRec printForm = (PrintFormRec) rootDb.PrintForms.LoadRec(key);
				if (printForm != null) {
					text = printForm.Code;
					model[varPrefix + "PRINT_FORM_CODE-DESCR"] = printForm.Title;
				}
			} else {
				return false;
			}
			return true;
		}

		protected bool printerValidator(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
			// Typing '?' opens a list of installed printers, and cancelling rejects the input. The
			// chosen name is cut to 15 characters, the width of the printer slot read by
			// onScatter.
			if (text == "?") {
				string[] prnNames = PrinterManager.GetInstalledPrintersNames();
				int selectedPrn = Quest.SelectOne(prnNames, "Επιλογή εκτυπωτή", 0, ownerForm);
				if (selectedPrn == -1) {
					return false;
				}
				text = QuarofenStr.SubStr(prnNames[selectedPrn], 0, 15);
			}
			return true;
		}
	}
}

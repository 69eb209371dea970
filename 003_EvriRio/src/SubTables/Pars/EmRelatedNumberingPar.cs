/*
 * Edits an 8-character parameter: a 4-character code, a domain letter and a yes/no flag. It
 * resolves the code's description from the table rows of the chosen domain. The domain letter
 * picks the pin code that scopes both the description lookup and the code search, so the domain
 * must be in the model before either runs. onScatter ensures this by normalizing the domain first.
 */
using System.Windows.Forms;

namespace EvriRio.SubTables.Pars {
	public class EmRelatedNumberingPar : BasePar {
		public EmRelatedNumberingPar(int paparNo) : base(paparNo, "Συσχετιζόμενη αρίθμιση") {
			dataLength = 8;
		}

		protected override void onScatter(string value, IModel formModel) {
			formModel[varPrefix + "INVCODE"] = QuarofenStr.SubStr(value, 0, 4).Trim();
			formModel[varPrefix + "DOMAIN"] = QuarofenStr.SubStr(value, 5, 1);
			formModel[varPrefix + "UNIFIED"] = QuarofenStr.SubStr(value, 7, 1);

			// Accepts Latin or Greek letters in either case and stores the canonical value used by
			// the drop-down and getRelatedPinCode. For example, 'p' becomes Greek 'Π', while the
			// fourth domain is stored as Latin 'R'. Letters that match no group are kept as they
			// are.
			string domain = Cv.ToString(formModel[varPrefix + "DOMAIN"]);
			if (QuarofenStr.CharClass(domain, "AaΑα")) {
				domain = "Α";
			} else if (QuarofenStr.CharClass(domain, "PpΠπ")) {
				domain = "Π";
			} else if (QuarofenStr.CharClass(domain, "DdΔδ")) {
				domain = "Δ";
			} else if (QuarofenStr.CharClass(domain, "RrΡρ")) {
				domain = "R";
			}
			formModel[varPrefix + "DOMAIN"] = domain;

			string pinCode = getRelatedPinCode(formModel);
			formModel[varPrefix + "INVCODE-DESCR"] = getTablDescrip(pinCode, Cv.ToString(formModel[varPrefix + "INVCODE"]));
		}

		protected override string onGather(IModel formModel) {
			// Layout: offsets 0-3 code, 4 space, 5 domain, 6 space, 7 flag.
			return QuarofenStr.SubStr(formModel[varPrefix + "INVCODE"], 0, 4).PadRight(4) + ' ' +
				QuarofenStr.SubStr(formModel[varPrefix + "DOMAIN"], 0, 1).PadRight(1) + ' ' +
				QuarofenStr.SubStr(formModel[varPrefix + "UNIFIED"], 0, 1).PadRight(1);
		}

		protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol) {
			int col = 1;
			this.createCaption(form, row, ref col, "Συσχετιζόμενη αρίθ.");
			QuarofenDropDownListOptions domainOptions = new QuarofenDropDownListOptions();
			domainOptions.Add("Α", "Αγορές");
			domainOptions.Add("Π", "Πωλήσεις");
			domainOptions.Add("Δ", "Διακίνηση");
			domainOptions.Add("R", "Παραγωγή");
			col = getsCol;
			createSelectControl(form, row, ref col, varPrefix + "DOMAIN", domainOptions);
			this.createTextControl(form, row, ref col, varPrefix + "INVCODE", 4, new QuarofenTextBoxValidateHandler(this.validateRelatedInvCode));
			this.createReadOnlyText(form, row, ref col, varPrefix + "INVCODE-DESCR", 20);
			this.createYesNoControl(form, row, ref col, varPrefix + "UNIFIED", "Ενιαία αρίθμιση");
			row++;
		}

		/// <summary>
		/// Empty input clears the description and is accepted. Otherwise the search is limited to
		/// rows of the current domain's pin code. A failed search rejects the input, and a found
		/// code replaces the typed text.
		/// </summary>
		private bool validateRelatedInvCode(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
			IModel model = boundObj as IModel;
			if (text.Length == 0) {
				model[sender.AttributeName + "-DESCR"] = string.Empty;
				return true;
			}
			if (this.BoundRec == null) {
				return false;
			}
			string pinCode = getRelatedPinCode(model);
			string filter = "PIN_CODE = " + this.BoundRec.Table.Database.Driver.FormatString(pinCode);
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

		private string getRelatedPinCode(IModel formModel) {
			string domain = Cv.ToString(formModel[varPrefix + "DOMAIN"]);
			if (domain == "Α") { return "AGR"; }
			if (domain == "Π") { return "PVL"; }
			if (domain == "Δ") { return "DIA"; }
			if (domain == "R") { return "PAR"; }
			// Any other domain, including an empty one, gives an empty pin code, and lookups and
			// searches are then filtered by that empty code.
			return string.Empty;
		}
	}
}

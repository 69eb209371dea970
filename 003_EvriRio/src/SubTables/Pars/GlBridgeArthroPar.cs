/*
 * Lets the user pick a bridge entry code from a drop-down whose entries are loaded from another
 * database at scatter time. onCreateEditControls first creates the options list and the selector
 * with one blank entry. When a record is bound, onScatter opens a separate connection to the 'gl'
 * database of the same company and year, reads the rows with ARWIN = '1', and refills both. The
 * stored string itself is kept verbatim in one field.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio.DAL;

namespace EvriRio.SubTables.Pars {
	public class GlBridgeArthroPar : BasePar {
		QuarofenDropDownList selector;
		QuarofenDropDownListOptions options;

		public GlBridgeArthroPar(int paparNo, string prefix) : base(paparNo, "Αρθρο γεφύρωσης Γ.Λ.") {
			dataLength = 15;
		}

		protected override void onScatter(string value, IModel formModel) {
			// Any exception while connecting, querying or refilling is swallowed. The drop-down
			// then keeps its earlier entries, and the value below is still stored.
			if (this.BoundRec != null) {
				try {
					string companyId = BoundRec.Table.Database.DbName.CompanyId;
					Year year = BoundRec.Table.Database.DbName.Year;
					ConnectionPoint connPoint = BoundRec.Table.Database.Environment.Connection;
					DatabaseName dbname = new DatabaseName(companyId, year, "gl");
					DatabaseDriver driver = DatabaseDriver.Create(connPoint);
					driver.Connect();
					driver.OpenDatabase(dbname);
					List<ModelBase> arthra = new List<ModelBase>();
					driver.ExecuteQuery("SELECT ARCODE, ARDESC FROM GLBRAR WHERE ARWIN = '1' ORDER BY ARCODE", ModelBase.DefaultFactory, arthra);
					driver.CloseDatabase();
					driver.Disconnect();
					options.Clear();
					// A blank first entry lets an empty value be shown and chosen. Each code is
					// displayed as 'code: description', in code order.
					options.Add(string.Empty, string.Empty);
					foreach (ModelBase arthro in arthra) {
						string arcode = Cv.ToString(arthro["ARCODE"]);
						string ardesc = Cv.ToString(arthro["ARDESC"]);
						options.Add(arcode, arcode + ": " + ardesc);
					}
					selector.ListOptions.Clear();
					selector.ListOptions.AddRange(this.options);
					selector.Items.Clear();
					foreach (string optionText in options.Values) {
						selector.Items.Add(optionText);
					}
				} catch { }
			}
			formModel[varPrefix + "ARTHRO"] = value;
		}

		protected override string onGather(IModel formModel) {
			return Cv.ToString(formModel[varPrefix + "ARTHRO"]);
		}

		protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol) {
			int col = 1;
			this.createCaption(form, row, ref col, "Αρθρο Γεφύρωσης Γ.Λ.");
			col = getsCol;
			options = new QuarofenDropDownListOptions();
			options.Add(string.Empty, QuarofenStr.PadRight(string.Empty, 40, ' '));
			selector = createSelectControl(form, row, ref col, varPrefix + "ARTHRO", options);
			row++;
		}

		protected bool arthroValidator(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) {
			return true;
		}
	}
}

/*
 * Builds the item-report criteria for serial numbers. The inherited help-items criterion is
 * dropped and replaced with a range lookup over the item serial-number table. GetSerialNumsFilter
 * then combines that range with an exact item-code match to select one item's serial rows, and
 * GetSerialNumsOrder sorts them by SN.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports.Criteria;

namespace Em {
	internal class BaseCriteriaItemSerials : BaseCriteriaItems {
		protected LookupRangeCriterio serialCrit;
		public BaseCriteriaItemSerials(EmDatabase database, string caption, string presetsDomain) : base(database, caption, presetsDomain) {
			initialize();
		}

		private void initialize() {
			// The help-items criterion is removed from the list and HelpItemsToo is switched off,
			// so that criterion is neither shown nor applied.
			Criteria.Remove(helpItemsCrit);
			HelpItemsToo = false;
			serialCrit = new LookupRangeCriterio("Σειριακός αριθμός", "Serial", ((EmDatabase)Database).ItemSerialNums, "SN", 18, null, 0, null, true);
			Criteria.Add(serialCrit);
		}

		public string GetSerialNumsFilter(string itemCode) {
			// The item code goes through the driver's FormatString; the serial range is rendered
			// against the SN column.
			List<string> l = new List<string>(new string[] { ("ITEM = " + Database.Driver.FormatString(itemCode)), serialCrit.GetSqlFilter(Database.Driver, this, "SN") });
			return SqlSyntax.And(l);
		}
		public string GetSerialNumsOrder() {
			return "SN";
		}
	}
}

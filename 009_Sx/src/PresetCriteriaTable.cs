/*
 * Exposes the library's preset criteria table in this namespace, built over the given database.
 */
using EvriRio.Reports.Criteria;
using EvriRio;

namespace Sx {
	public class PresetCriteriaTable : EvriRio.Reports.Criteria.PresetCriteriaTable {
		public PresetCriteriaTable(DatabaseWithTables database)
			: base(database) {
		}
	}
}

/*
 * Gl-specific table type that derives from the library's PresetCriteriaTable and passes the
 * database through without adding behaviour.
 */
using EvriRio;
using EvriRio.DAL;
using EvriRio.Reports.Criteria;

namespace Gl
{
	public class PresetCriteriaTable : global::EvriRio.Reports.Criteria.PresetCriteriaTable
	{
		public PresetCriteriaTable(DatabaseWithTables database) : base(database) {}
	}
}

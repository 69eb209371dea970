/*
 * Describes one per-company, per-year database named with the "bridge" suffix. The constructor
 * sets the caption, name and scheme version, then registers a single BridgeTable in the inherited
 * tables list.
 */
namespace EvriRio
{
	public class BridgeDatabase : DatabaseWithTables
	{
		private string companyId;
		private Year year;

		/// <summary>
		/// One scheme version is shared by every instance, and the constructor copies it into each
		/// database.
		/// </summary>
		static int staticSchemeVersion = 3;

		protected BridgeTable bridgeTable;

		public BridgeDatabase (QuarofenEnvironment environment, string companyId, Year year) : base(environment)
		{
			this.caption = "Γέφυρα λογιστικών εγγραφών, εταιρία " + companyId + ", έτος " + year.Id;

			this.companyId = companyId;
			this.year = year;

			this.dbName = new DAL.DatabaseName(companyId, year, "bridge");

			this.schemeVersion = staticSchemeVersion;

			// === init tables ===
			initTables();
		}

		public static int StaticSchemeVersion
		{
			get { return staticSchemeVersion; }
		}

		public string CompanyId
		{
			get { return companyId; }
		}

		public Year Year
		{
			get { return year; }
		}

		public BridgeTable BridgeTable
		{
			get { return bridgeTable; }
		}

		private new void initTables ()
		{
			bridgeTable = new BridgeTable(this);
			tables.Add(bridgeTable);
		}
	}
}

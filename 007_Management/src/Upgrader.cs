/*
 * Builds the list of UpgradeEntry rows for every database on one connection, optionally limited to
 * one company, and also acts as the factory for blank entries.
 */
using System.Collections.Generic;
using EvriRio;
using EvriRio.DAL;

namespace Management
{
	internal class Upgrader : IObjectFactory
	{
		ConnectionPoint connection;

		public Upgrader(ConnectionPoint connection)
		{
			this.connection = connection;
		}

		public ConnectionPoint Connection { get { return connection; } }

		public void GatherEntries(List<UpgradeEntry> entries,
			Dictionary<string, string> compNames = null,
			string specificCompId = null)
		{
			// One driver connects for the whole scan and is shared by each entry's Parse; entries
			// is cleared only after the database list has been fetched.
			DatabaseDriver driver = DatabaseDriver.Create(connection);

			driver.Connect();
			List<DatabaseName> dbs = driver.GetDatabases();

			entries.Clear();
			foreach (var dbname in dbs)
			{
				if (specificCompId != null && dbname.CompanyId != specificCompId)
					continue;

				UpgradeEntry ent = new UpgradeEntry();
				ent.Parse(driver, dbname, compNames);
				entries.Add(ent);
			}
			driver.Disconnect();
		}

		public object Create()
		{
			return new UpgradeEntry();
		}
	}
}

/*
 * Holds one database's identity and scheme version status for display, and can migrate that
 * database. Upgrader calls Parse with a connected driver to fill the fields and compare the stored
 * user version with the version expected by the matching database class. Upgrade builds that
 * database class from the entry's name, company and year and runs its migration. Every property
 * setter raises a change notification through BindableBase so bound views refresh.
 */
using System;
using System.Collections.Generic;
using EvriRio;
using EvriRio.DAL;
using EvriRio.DataBinding;
using Em;
using Gl;
using Sx;
using Kepyo;
using System.Windows.Forms;

namespace Management
{
	internal class UpgradeEntry : BindableBase
	{
		/// <summary>
		/// Backing fields for the bindable properties below; assigning them directly raises no
		/// notification.
		/// </summary>
		DatabaseName databaseName;
		string companyId;
		string companyName;
		string yearId;
		string name;
		string caption;
		int currVersion;
		int targetVersion;
		string status;

		#region Properties

		public DatabaseName DatabaseName
		{
			get { return databaseName; }
			set
			{
				databaseName = value;
				onPropertyChanged("DatabaseName");
			}
		}

		public string CompanyId
		{
			get { return companyId; }
			set
			{
				companyId = value;
				onPropertyChanged("CompanyId");
			}
		}

		public string CompanyName
		{
			get { return companyName; }
			set
			{
				companyName = value;
				onPropertyChanged("CompanyName");
			}
		}

		public string YearId
		{
			get { return yearId; }
			set
			{
				yearId = value;
				onPropertyChanged("YearId");
			}
		}

		public string Name
		{
			get { return name; }
			set
			{
				name = value;
				onPropertyChanged("Name");
			}
		}

		public string Caption
		{
			get { return caption; }
			set
			{
				caption = value;
				onPropertyChanged("Caption");
			}
		}

		public int CurrVersion
		{
			get { return currVersion; }
			set
			{
				currVersion = value;
				onPropertyChanged("CurrVersion");
			}
		}

		public int TargetVersion
		{
			get { return targetVersion; }
			set
			{
				targetVersion = value;
				onPropertyChanged("TargetVersion");
			}
		}

		public string Status
		{
			get { return status; }
			set
			{
				status = value;
				onPropertyChanged("Status");
			}
		}

		#endregion

		public void Parse(DatabaseDriver driver, DatabaseName dbname, Dictionary<string, string> compNames)
		{
			DatabaseName = dbname;
			CompanyId = dbname.CompanyId;
			// A null map gives an empty name, and a company id missing from the map gives the
			// (άγνωστο) placeholder.
			CompanyName = compNames == null ? string.Empty :
				compNames.ContainsKey(CompanyId) ? compNames[CompanyId] : "(άγνωστο)";
			YearId = dbname.Year.ToString(true);
			Name = dbname.Name;
			Caption = dbname.Caption;

			// Get database info!!!
			try
			{
				// The database is opened only to read its user version; on failure the status
				// holds the message and TargetVersion is left as it was.
				driver.OpenDatabase(dbname);
				CurrVersion = driver.GetUserVersion();
				driver.CloseDatabase();
			}
			catch (Exception ex)
			{
				Status = "Error retrieving scheme number: " + ex.Message;
				return;
			}

			// Names are compared in lowercase, so EM and em match, and an unknown name leaves
			// TargetVersion unchanged.
			string name = dbname.Name.ToLower();
			if (name == "root")
				TargetVersion = RootDatabase.StaticSchemeVersion;
			else if (name == "em")
				TargetVersion = EmDatabase.StaticSchemeVersion;
			else if (name == "gl")
				TargetVersion = GlDatabase.StaticSchemeVersion;
			else if (name == "sx")
				TargetVersion = SxDatabase.StaticSchemeVersion;
			else if (name == "bridge")
				TargetVersion = BridgeDatabase.StaticSchemeVersion;
			else if (name == "kepyo")
				TargetVersion = KepyoDatabase.StaticSchemeVersion;
			else
				Status = "Unknown database";

			// A zero target skips the comparison so an earlier status stays; for example current 3
			// and target 5 gives Χρειάζεται αναβάθμιση.
			if (TargetVersion != 0)
			{
				if (CurrVersion == TargetVersion)
					Status = "OK";
				else if (TargetVersion > CurrVersion)
					Status = "Χρειάζεται αναβάθμιση";
				else if (TargetVersion < CurrVersion)
					Status = "Υπάρχει ήδη μεταγενέστερη έκδοση!!!";
			}
		}

		/// <summary>
		/// Picks the database class from the entry's name and throws for unknown names; the gl case
		/// reads DatabaseName.Name, which Parse sets to the same value as Name.
		/// </summary>
		public void Upgrade(QuarofenEnvironment environment, Form ownerForm)
		{
			DatabaseWithTables database = null;

			if (Name.ToLower() == "em")
			{
				database = new EmDatabase(
					new EmEnvironment(environment),
					CompanyId, new Year(YearId));
			}
			else if (DatabaseName.Name.ToLower() == "gl")
			{
				database = new GlDatabase(
					new GlEnvironment(environment),
					CompanyId, new Year(YearId));
			}
			else if (Name.ToLower() == "sx")
			{
				database = new SxDatabase(
					new SxEnvironment(environment),
					CompanyId, new Year(YearId));
			}
			else if (Name.ToLower() == "kepyo")
			{
				database = new KepyoDatabase(environment,
					CompanyId, new Year(YearId));
			}
			else if (Name.ToLower() == "bridge")
			{
				database = new BridgeDatabase(environment,
					CompanyId, new Year(YearId));
			}
			else if (Name.ToLower() == "root")
			{
				database = new RootDatabase(environment);
			}
			else
			{
				throw new Exception("Αδυναμία προσδιορισμού τύπου βάσης: " + Name);
			}

			//
			// Now do the upgrade
			try
			{
				// Opened with a different scheme version allowed, so an older database opens for
				// the migration.
				database.OpenDatabase(allowDifferentVersion: true);
				database.MigrateScheme(ownerForm);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				// The database is closed whether the migration succeeds or fails.
				if (database != null)
					database.CloseDatabase();
			}
		}
	}
}

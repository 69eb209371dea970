/*
 * Provides the data layer that reports and the rest of the program share for one company's
 * accounts in one year. GlDatabase builds a fixed set of tables for a company and year and
 * registers them in its table list. On open it loads the company settings record, but only when
 * the stored scheme matches. Before migrating from scheme versions below 8, it purges duplicate
 * keys. GlEnvironment carries the working date and the current GlDatabase, and raises events when
 * they change. GlReportBase gives reports that database and takes their headers from its settings.
 */
using System;
using System.Collections.Generic;
using EvriRio;
using EvriRio.DAL;

namespace Gl 
{
	public class GlReportBase : ReportBase
	{
		protected GlDatabase database;

		public GlReportBase(GlDatabase database) : base()
		{
			this.database = database;

			// CompanySettings stays null until the database has been opened with a matching
			// scheme, so a report built before that gets the single fixed fallback header.
			CompanyHeaders = 
                database.CompanySettings == null ?
                new string[] {"ΦΟΙΝΙΞ Windows"} : 
				database.CompanySettings.ReportsHeaders;
		}

		public GlDatabase Database
		{
			get { return database; }
		}
	}
	
	//=========================================
	public class GlEnvironment : QuarofenEnvironment
	{
		public GlEnvironment() : base()
		{
		}

		public GlEnvironment(QuarofenEnvironment other) : base(other)
		{
		}
					
		DateTime workingDate = DateTime.Today;
		public DateTime WorkingDate
		{
			get { return workingDate; }
			// Raises WorkingDateChanged on every assignment, even when the new date equals the old
			// one.
			set 
			{
				workingDate = value;
				if (WorkingDateChanged != null)
					WorkingDateChanged(this, EventArgs.Empty);
			}
		}
		public event EventHandler WorkingDateChanged;

        GlDatabase glTables;
        public GlDatabase GlTables
        {
			get { return glTables; }
			// Unlike WorkingDate, this setter fires its event only when a different database
			// instance is assigned, so reassigning the same one does nothing.
			set
			{
				if (glTables != value)
				{
					glTables = value;
					onGlTablesChanged();
				}
			}
        }
		protected virtual void onGlTablesChanged()
        {
			if (GlTablesChanged != null)
				GlTablesChanged(this, EventArgs.Empty);
        }
		public event EventHandler GlTablesChanged;

		bool flag_glCheck_10;
		public bool Flag_GlCheck_10
		{
			get { return flag_glCheck_10; }
			set { flag_glCheck_10 = value; }
		}
	}
	//=========================================       
	public class GlDatabase : DatabaseWithTables
    {
		/// <summary>
		/// This is the target scheme version: each constructor copies it into schemeVersion, so
		/// every GlDatabase expects version 25.
		/// </summary>
		static int staticSchemeVersion = 25;

		private string companyId;
		private Company company;
		private Year year;
		private SettingsRec companySettings;

		protected AccountsTable					accountsTable;
		protected ArthraTable					arthraTable;
		protected BridgeArthraTable				bridgeArthraTable;
		protected EntriesTable					entriesTable;
		protected GltablTable					gltablTable;
		protected SyggTable						syggTable;
		protected SettingsTable					settings;
		protected PresetCriteriaTable			presetCriteria;
		
		public GlDatabase(GlEnvironment environment, string companyId, Year year) : base(environment)
		{
			caption = "Γενική Λογιστική, εταιρία " + companyId + ", έτος " + year;
			this.companyId = companyId;
			this.year = year;
			
			// The database name combines company, year and the "gl" module, so each company/year
			// pair gets its own database.
			dbName = new DatabaseName(companyId, year, "gl");
			schemeVersion = staticSchemeVersion;
			initTables();
		}

		public static int StaticSchemeVersion
		{
			get { return staticSchemeVersion; }
		}

		public Company Company
		{
			// The company is loaded from the system tables on first access and cached. If the load
			// returns null, it is tried again on the next access.
			get 
			{
				if (company == null)
					company = environment.RootTables.Sysdata.LoadCompany(companyId);
				return company;
			}
		}

		public Year Year
		{
			get { return year; }
		}

		public SettingsRec CompanySettings
		{
			get { return companySettings; }
		}

		public AccountsTable					Accounts             {get {return accountsTable;}}
		public ArthraTable						Arthra               {get {return arthraTable;}}
		public BridgeArthraTable				BridgeArthra         {get {return bridgeArthraTable;}}
		public EntriesTable						Entries              {get {return entriesTable;}}
		public GltablTable						Gltabl               {get {return gltablTable;}}
		public SyggTable						Syggentrotikes       {get {return syggTable;}}
		public SettingsTable					Settings             {get {return settings;}}
		public PresetCriteriaTable				PresetCriteria	     {get {return presetCriteria;}}
		
		public GlEnvironment Environment
		{
            // The constructor only accepts a GlEnvironment, so this cast matches what was handed
            // to the base class.
            get { return (GlEnvironment)environment; }
		}

        private void initTables()
		{
			accountsTable         = new AccountsTable(this);
			arthraTable           = new ArthraTable(this);
			bridgeArthraTable     = new BridgeArthraTable(this);
			entriesTable          = new EntriesTable(this);
			gltablTable           = new GltablTable(this);
			syggTable             = new SyggTable(this);
			settings              = new SettingsTable(this);
			presetCriteria        = new PresetCriteriaTable(this);
			
			// The order in this list is the order that beforeSchemeMigration visits the tables.
			tables.Add(accountsTable);
			tables.Add(arthraTable);
			tables.Add(bridgeArthraTable);
			tables.Add(entriesTable);
			tables.Add(gltablTable);
			tables.Add(syggTable);
			tables.Add(settings);
			tables.Add(presetCriteria);
        }

		override protected void afterOpenDatabase(bool allowDifferentVersion)
		{
			base.afterOpenDatabase(allowDifferentVersion);
			// On a scheme mismatch the settings are not read, so CompanySettings keeps its
			// previous value, which is null on a first open.
			if (!IsCorrectScheme)
				return;

			ReloadCompanySettings();
		}

		protected override void beforeSchemeMigration(int existingVersion, int targetVersion, System.ComponentModel.BackgroundWorker worker, int progressPercent)
		{
			base.beforeSchemeMigration(existingVersion, targetVersion, worker, progressPercent);
			// For example, migrating from version 7 deletes duplicates in each existing table that
			// defines id fields, while migrating from 8 or later skips this step. The worker is
			// used without a null check, so it must be supplied in this case.
			if (existingVersion < 8)
			{
				foreach(Table table in tables)
				{
					worker.ReportProgress(progressPercent, "Ελεγχος διπλών κλειδιών: " + table.Caption);
					if ((table.IdFieldNames != null) && (Driver.TableExists(table.Name)))
						Driver.DeleteDuplicateRecords(table.Name, table.IdFieldNames);
				}
			}	
		}
		
		/// <summary>
		/// Settings and PresetCriteria are left out of the tables offered for user reports; preset
		/// criteria are served separately below.
		/// </summary>
		public override List<Table> GetUserReportsProposedTables()
		{
			return new List<Table>
				{
					Accounts,
					Entries,
					Arthra,
					BridgeArthra,
					Gltabl,
					Syggentrotikes
				};
		}

		public override Table GetUserReportsPresetCriteriaTable()
		{
			return PresetCriteria;
		}

		public override TableWithSubtables GetTableWithSubtables()
		{
			return gltablTable;
		}
		
		/// <summary>
		/// Loads the stored settings record or creates one, and replaces the cached CompanySettings
		/// used by report headers.
		/// </summary>
		public void ReloadCompanySettings()
		{
			companySettings = Settings.LoadOrCreate();
		}
    }
}

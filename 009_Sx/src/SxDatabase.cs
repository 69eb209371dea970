/*
 * Holds one company's income/expense database for a single year. The constructor names it from the
 * company id, the year and the "sx" tag, then builds the eleven table objects and registers them
 * in the inherited tables collection. Once the base class has opened the database, and only if the
 * scheme is correct, it caches the VAT categories from the FPA sub-table and the company settings
 * record. The Company is loaded lazily from the environment's system data. The migration hooks
 * remove duplicate keys before upgrading databases older than version 6, and rewrite ESO and EXO
 * sub-table parameters afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using EvriRio;
using EvriRio.DAL;

namespace Sx
{
	//=============================================================================================
	public class SxDatabase : DatabaseWithTables
	{
		/// <summary>
		/// Scheme version that every instance assigns to schemeVersion, also readable without an
		/// instance through StaticSchemeVersion.
		/// </summary>
		static int staticSchemeVersion = 17;

		private string companyId;
		/// <summary>
		/// Stays null until Company is first read, then is reused.
		/// </summary>
		private Company company = null;
		private Year year;
		/// <summary>
		/// Null until afterOpenDatabase finds a correct scheme or ReloadCompanySettings is called;
		/// SxReportBase checks for this null.
		/// </summary>
		private SettingsRec companySettings = null;

		// Tables
		protected ExpensesBookTable    expensesBookTable = null;
		protected ExpensesEntryTable   expensesEntryTable = null;
		protected IncomesBookTable     incomesBookTable = null;
		protected IncomesEntryTable    incomesEntryTable = null;
		protected SxBridgeParamsTable  sxBridgeParamsTable = null;
		protected SxCustomerTable      sxCustomerTable = null;
		protected SxVendorTable        sxVendorTable = null;
		protected SxtablTable          sxtablTable = null;
		protected EntryTemplatesTable  entryTemplates = null;
		protected SettingsTable        settings = null;
		protected PresetCriteriaTable  presetCriteria = null;

		// Misc
		private VatCategories vatCategories = new VatCategories();

		//-----------------------------------------------------------------------------
		public SxDatabase(SxEnvironment environment, string companyId, Year year) :
			base(environment)
		{
			caption = "Εσοδα-Εξοδα, εταιρία " + companyId + ", έτος " + year;

			this.companyId = companyId;
			this.year = year;
			// Company id, year and "sx" together form the name, so each company-year pair maps to
			// its own database.
			dbName = new DatabaseName(companyId, year, "sx");
			schemeVersion = staticSchemeVersion;

			// The table fields must be filled here, because every table accessor below returns
			// null until initTables has run.
			initTables();
		}

		//-----------------------------------------------------------------------------
		public static int StaticSchemeVersion { get { return staticSchemeVersion; } }

		//-----------------------------------------------------------------------------
		public Company Company
		{
			get
			{
				// A null result from LoadCompany is not cached, so the lookup repeats on every
				// access until a company is returned.
				if (company == null) company = environment.RootTables.Sysdata.LoadCompany(companyId);
				return company;
			}
		}

		//-----------------------------------------------------------------------------
		public Year Year { get { return year; } }

		//-----------------------------------------------------------------------------
		public VatCategories VatCategories
		{
			get { return vatCategories; }
		}

		//-----------------------------------------------------------------------------
		public SettingsRec CompanySettings { get { return companySettings; } }

		//-----------------------------------------------------------------------------
		public ExpensesBookTable ExpensesBook { get { return expensesBookTable; } }

		//-----------------------------------------------------------------------------
		public ExpensesEntryTable ExpensesEntries { get { return expensesEntryTable; } }

		//-----------------------------------------------------------------------------
		public IncomesBookTable IncomesBook { get { return incomesBookTable; } }

		//-----------------------------------------------------------------------------
		public IncomesEntryTable IncomesEntries { get { return incomesEntryTable; } }

		//-----------------------------------------------------------------------------
		public SxBridgeParamsTable BridgeParams { get { return sxBridgeParamsTable; } }

		//-----------------------------------------------------------------------------
		public SxCustomerTable Customers { get { return sxCustomerTable; } }

		//-----------------------------------------------------------------------------
		public SxVendorTable Vendors { get { return sxVendorTable; } }

		//-----------------------------------------------------------------------------
		public SxtablTable Sxtabl { get { return sxtablTable; } }

		//-----------------------------------------------------------------------------
		public EntryTemplatesTable EntryTemplates { get { return entryTemplates; } }

		//-----------------------------------------------------------------------------
		public SettingsTable Settings { get { return settings; } }

		//-----------------------------------------------------------------------------
		public PresetCriteriaTable PresetCriteria { get { return presetCriteria; } }

		//-----------------------------------------------------------------------------
		public SxEnvironment Environment { get { return (SxEnvironment)environment; } }

		//-----------------------------------------------------------------------------
		private void initTables()
		{
			// Table objects 
			//-----------
			expensesBookTable = new ExpensesBookTable(this);
			expensesEntryTable = new ExpensesEntryTable(this);
			incomesBookTable = new IncomesBookTable(this);
			incomesEntryTable = new IncomesEntryTable(this);
			sxBridgeParamsTable = new SxBridgeParamsTable(this);
			sxCustomerTable = new SxCustomerTable(this);
			sxVendorTable = new SxVendorTable(this);
			sxtablTable = new SxtablTable(this);
			entryTemplates = new EntryTemplatesTable(this);
			settings = new SettingsTable(this);
			presetCriteria = new PresetCriteriaTable(this);

			// Add tables to collection
			//-----------
			tables.Add(expensesBookTable);
			// Registering in tables matters: beforeSchemeMigration walks this collection, so a
			// table left out here would be skipped there.
			tables.Add(expensesEntryTable);
			tables.Add(incomesBookTable);
			tables.Add(incomesEntryTable);
			tables.Add(sxBridgeParamsTable);
			tables.Add(sxCustomerTable);
			tables.Add(sxVendorTable);
			tables.Add(sxtablTable);
			tables.Add(entryTemplates);
			tables.Add(settings);
			tables.Add(presetCriteria);
		}

		//------------------------------------------------------------------------------------------
		protected override void afterOpenDatabase(bool allowDifferentVersion)
		{
			// The base open runs first. If the scheme is not the expected one, the VAT and
			// settings caches are left untouched and no sub-table is read.
			base.afterOpenDatabase(allowDifferentVersion);
			if (!IsCorrectScheme) return;

			ReloadVatCategories();
			ReloadCompanySettings();
		}

		//------------------------------------------------------------------------------------------
		public void ReloadVatCategories()
		{
			List<SxtablRec> recs = new List<SxtablRec>();

			// Only FPA rows are read, ordered by PA_CODE and limited to the four columns used
			// below.
			Sxtabl.LoadMany(
				"PIN_CODE = 'FPA'",
				"PA_CODE",
				"PIN_CODE, PA_CODE, PA_DESCR, PA_PAR01",
				recs);

			// The cache is cleared before it is refilled, so a reload drops categories that no
			// longer exist in the sub-table.
			vatCategories.Clear();

			// Run down the sub-tables, cleaning up the leading zero if any
			// and insert the new items.
			//-----------
			foreach (SxtablRec rec in recs)
			{
				string code = rec.PaCode;
				// A code longer than one character that starts with '0' is cut down to its second
				// character only. So "01" becomes "1", and "012" also becomes "1". One-character
				// codes stay as they are, which matches the one-character TAXCODE fields in the
				// entry tables.
				if (code.Length > 1 && code[0] == '0') code = code.Substring(1, 1);
				// This is an indexer assignment, so a later row whose code normalises to the same
				// key replaces the earlier one. The rate is PA_PAR01 converted to decimal.
				vatCategories[code] = new VatCategory(code, rec.PaDescr, Cv.ToDecimal(rec.PaPar01));
			}
		}

		//------------------------------------------------------------------------------------------
		public void ReloadCompanySettings()
		{
			// Replaces the cached record with whatever Settings.LoadOrCreate returns.
			companySettings = Settings.LoadOrCreate();
		}

		//------------------------------------------------------------------------------------------
		public override List<Table> GetUserReportsProposedTables()
		{
			// Tables offered for user reports, in this order. Settings and PresetCriteria are not
			// in the list.
			return new List<Table>() { Customers, Vendors, IncomesEntries, ExpensesEntries,
			    EntryTemplates, IncomesBook, ExpensesBook, BridgeParams, Sxtabl };
		}

		//------------------------------------------------------------------------------------------
		public override Table GetUserReportsPresetCriteriaTable()
		{
			return PresetCriteria;
		}

		//------------------------------------------------------------------------------------------
		public override TableWithSubtables GetTableWithSubtables()
		{
			return sxtablTable;
		}

		//-----------------------------------------------------------------------------
		protected override void beforeSchemeMigration(int existingVersion, int targetVersion, BackgroundWorker worker, int progressPercent)
		{
			base.beforeSchemeMigration(existingVersion, targetVersion, worker, progressPercent);

			// Duplicate removal runs only when the existing database is older than scheme version
			// 6.
			if (existingVersion < 6)
			{
                foreach (Table table in tables)
                {
                    worker.ReportProgress(progressPercent, "Ελεγχος διπλών κλειδιών: " + table.Caption);
                    // A table is skipped if it has no id fields or does not exist yet. For every
                    // other table, rows are de-duplicated on the id fields, with progress reported
                    // per table.
                    if (table.IdFieldNames != null && Driver.TableExists(table.Name)) Driver.DeleteDuplicateRecords(table.Name, table.IdFieldNames);
                }
            }
		}

		//-----------------------------------------------------------------------------
		protected override void afterSchemeMigration(int existingVersion, int targetVersion, BackgroundWorker worker, int progressPercent)
		{
			base.afterSchemeMigration(existingVersion, targetVersion, worker, progressPercent);
			// This runs after every migration, whatever the versions. A converted row's PaPar01 is
			// three characters long and no longer matches the condition in syggMigration, so
			// repeated runs leave converted rows alone.
			syggMigration();
		}

		//-----------------------------------------------------------------------------
		private void syggMigration()
		{
			string[] subTables = { "ESO", "EXO" };
			foreach (string st in subTables)
			{
				var recs = Sxtabl.LoadMany(@"PIN_CODE = " + Driver.FormatString(st));
				foreach (SxtablRec rec in recs)
				{
					// Only rows still in the old shape are converted: PaPar01 a single character
					// and PaPar02 longer than one.
					if (rec.PaPar01.Length == 1 && rec.PaPar02.Length > 1)
					{
						// PaPar01 becomes its own first character, a space and the first character
						// of PaPar02, each padded to width one. For example, "A" with PaPar02
						// "B..." gives "A B".
						rec.PaPar01 = QuarofenStr.SubStr(rec.PaPar01, 0, 1).PadRight(1) + " " + QuarofenStr.SubStr(rec.PaPar02, 0, 1).PadRight(1);
						// This runs after PaPar01 has been overwritten, so the leading character
						// comes from the new PaPar01, whose first character is still the old one.
						// After a space follow pieces of the old PaPar02 taken at offsets 2 and 5,
						// each padded to two characters and joined by "/".
						rec.PaPar02 = QuarofenStr.SubStr(rec.PaPar01, 0, 1).PadRight(1) + " " + QuarofenStr.SubStr(rec.PaPar02, 2, 2).PadRight(2) + "/" + QuarofenStr.SubStr(rec.PaPar02, 5, 2).PadRight(2);
						// Each converted row is saved on its own.
						rec.Update();
					}
				}
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using EvriRio.DAL;

namespace EvriRio
{
	/// <summary>
	/// Πίνακας διαχείρισης σύνδεσης με βάση δεδομένων που περιέχει ορισμένους πίνακες. Μόνο τότε που ανοίγει τη
	/// βάση ανοίγει τη σύνδεση με την ραράπα της. Πολλές βάσεις δεδομένων μπορούν να χρησιμοποιούν την ίδια
	/// "ραράπα" αλλά έχουν διαφορετικά DatabaseDriver (δεν είναι Singleton). Όλοι όμως οι πίνακες της ίδιας
	/// βάσης χρησιμοποιούν τον ίδιο DatabaseDriver.
	/// </summary>
	public class DatabaseWithTables : IDisposable
	{
		#region Στατική περιγραφή του εκάστοτε subclass

		/// <summary>
		/// Εμφανιζόμενο όνομα της βάσης δεδομένων. Σε subclasses να αντικατασταθεί με protected static με σωστή τιμή
		/// </summary>
		protected string caption;

		/// <summary>
		/// Φυσικό όνομα της βάσης δεδομένων. Σε subclasses να αντικατασταθεί με protected static με σωστή τιμή
		/// </summary>
		protected DatabaseName dbName;

		/// <summary>
		/// Αριθμός έκδοσης της βάσης δεδομένων. Σε subclasses να αντικατασταθεί με protected static με σωστή τιμή
		/// </summary>
		protected int schemeVersion;

		#endregion

		#region Κρυφή κατάσταση της βάσης

		/// <summary>
		/// Ραράπα της βάσης, τοπική ή δικτυακή
		/// </summary>
		protected QuarofenEnvironment environment;
		
		/// <summary>
		/// Instance αντίστοιχου driver
		/// </summary>
		private DatabaseDriver driver;

		/// <summary>
		/// Λίστα πινάκων προς εξέταση
		/// </summary>
		protected List<Table> tables = new List<Table>();

		#endregion

		public DatabaseWithTables(QuarofenEnvironment environment)
		{
			this.environment = environment;
		}
		public void Dispose()
		{
			CloseDatabase();
		}

		#region Στατικό εμφανιζόμενο όνομα και String κλειδί της βάσης δεδομένων

		/// <summary>
		/// Λεκτικό που περιγράφει τη βάση
		/// </summary>
		public virtual string Caption
		{
			get { return caption; }
		}

		/// <summary>
		/// Φυσικό όνομα της εκάστοτε συγκεκριμένης βάσης
		/// </summary>
		public virtual DatabaseName DbName
		{
			get { return dbName; }
		}

		/// <summary>
		/// Αριθμός έκδοσης της βάσης δεδομένων
		/// </summary>
		public int SchemeVersion
		{
			get { return schemeVersion; }
		}

		/// <summary>
		/// Οι πίνακες των δεδομένων αυτής της βάσης
		/// </summary>
		public List<Table> Tables
		{
			get { return tables; }
		}

		/// <summary>
		/// Runs through every relation and foreign reference of every table, and the first dangling
		/// name stops it with an exception. The remote tables are looked up only among the tables
		/// of this database.
		/// </summary>
		protected void checkReferences()
		{
			foreach (Table t in tables)
			{
				checkReferencesForTable(t);
			}
		}

		private void checkReferencesForTable(Table table)
		{
			foreach (Relation r in table.Relations)
			{
				checkReferencesForRelation(table, r);
			}
			foreach (ForeignReference f in table.ForeignReferences)
			{
				checkReferencesForForeignRef(table, f);
			}
		}

		private void checkReferencesForRelation(Table table, Relation relation)
		{
			Table myRemoteTable = GetTable(relation.RemoteTableName);
			if (myRemoteTable == null)
			{
				throw new Exception("O πίνακας " + relation.RemoteTableName + " που αναφέρει η συσχέτιση " + table.Name + "." + relation.Caption + " δεν βρέθηκε");
			}
			foreach (RelationLink link in relation.Links)
			{
				if (table.Fields[link.LocalFieldName] == null)
				{
					throw new Exception("Το τοπικό πεδίο " + table.Name + "." + link.LocalFieldName + " που αναφέρει η συσχέτιση " + table.Name + "." + relation.Caption + " δεν βρέθηκε");
				}
				if (myRemoteTable.Fields[link.RemoteFieldName] == null)
				{
					throw new Exception("Το μακρινό πεδίο " + myRemoteTable.Name + "." + link.RemoteFieldName + " που αναφέρει η συσχέτιση " + table.Name + "." + relation.Caption + " δεν βρέθηκε");
				}
			}
		}
		
		private void checkReferencesForForeignRef(Table table, ForeignReference foreignRef)
		{
			if (table.Fields[foreignRef.ForeignKeyFieldname] == null)
			{
				throw new Exception("Το foreign key " + foreignRef.ForeignKeyFieldname + " που αναφέρεται σε συσχέτιση του πίνακα " + table.Name + " δεν βρέθηκε");
			}
		}

		#endregion

		#region Επικοινωνία με κλάση της Driver

		/// <summary>
		/// Ραράπα της βάσης δεδομένων τοπική ή δικτυακή
		/// </summary>
		public QuarofenEnvironment Environment
		{
			get { return environment; }
		}

		/// <summary>
		/// Η τρέχουσα ρύθμιση Driver μεταξύ των διαθέσιμων
		/// </summary>
		public DatabaseDriver Driver
		{
			// The first access opens the database with the version check on, so any use of Driver
			// throws while the stored version differs from SchemeVersion. Use OpenDatabase(true)
			// first when the version may differ, for example before MigrateScheme.
			get
			{
				if (driver == null)
				{
					// Lazy open
					QuarofenLog.Info("Note: Lazily opening database " + dbName);
					OpenDatabase(false);
				}
				return driver;
			}
		}

		/// <summary>
		/// Επιστρέφει τον πίνακα που έχει δοθεί το όνομα του
		/// </summary>
		/// <param name="name">Ονομα πίνακα</param>
		/// <returns>'Υπαρξη πίνακα</returns>
		public Table GetTable(string name)
		{
			// Compares names exactly, case included. Returns null when no table has that name.
			foreach (Table t in tables)
			{
				if (t.Name == name)
				{
					return t;
				}
			}
			return null;
		}

		/// <summary>
		/// Αν το RDBMS που επιλέχτηκε δεν είναι ακόμα ανοιγμένο, το ανοίγει με όσα δίνονται στο περιβάλλον
		/// </summary>
		private void connectIfNeeded()
		{
			// Returns early when a driver already exists, so the calls that go through here share
			// one connection per instance.
			if (driver != null)
			{
				return;
			}
			if (Environment == null)
			{
				throw new Exception("No environment given");
			}
			if (Environment.Connection == null)
			{
				throw new Exception("Unknown connection point");
			}
			if (dbName == null)
			{
				throw new Exception("Unknown database name");
			}

			QuarofenLog.Info("Connecting to connection " + Environment.Connection.ToString());
			// Each instance creates its own driver from the environment's connection. The tables
			// of this database all reach it through Driver.
			driver = DatabaseDriver.Create(Environment.Connection);
			driver.Connect();
		}

		/// <summary>
		/// Connects first, because the base beforeOpenDatabase calls DatabaseExists, which needs
		/// the driver. If afterOpenDatabase throws on a version mismatch, the driver stays set, so
		/// IsDatabaseOpen still returns true and CloseDatabase is still needed.
		/// </summary>
		public void OpenDatabase(bool allowDifferentVersion = false)
		{
			QuarofenLog.Info("Opening database " + Caption);
			connectIfNeeded();
			beforeOpenDatabase(allowDifferentVersion);
			driver.OpenDatabase(DbName);
			afterOpenDatabase(allowDifferentVersion);
		}

		public bool DatabaseExists()
		{
			connectIfNeeded();
			return driver.DatabaseExists(dbName);
		}

		public bool IsDatabaseOpen()
		{
			return driver != null;
		}

		/// <summary>
		/// The check on driver lets this run more than once, for example from Dispose after an
		/// explicit close. The driver is cleared before afterCloseDatabase, so that hook sees the
		/// database as closed.
		/// </summary>
		public void CloseDatabase()
		{
			if (driver != null)
			{
				QuarofenLog.Info("Closing database " + Caption);
				beforeCloseDatabase();
				driver.CloseDatabase();
				driver.Disconnect();
				driver = null;
				afterCloseDatabase();
			}
		}

		public void CreateDatabase()
		{
			connectIfNeeded();
			driver.CreateDatabase(dbName);
		}

		public void DropDatabase()
		{
			connectIfNeeded();
			driver.DropDatabase(dbName);
		}

		protected virtual void beforeOpenDatabase(bool allowDifferentVersion)
		{
			if (!DatabaseExists())
			{
				throw new Exception("Η βάση δεδομένων \"" + DbName.Caption + "\" δεν βρέθηκε");
			}
		}
		protected virtual void afterOpenDatabase(bool allowDifferentVersion)
		{
			if (!allowDifferentVersion)
			{
				int existingVersion = driver.GetUserVersion();
				// A stored version that is newer than SchemeVersion needs a newer program. An
				// older stored version needs a migration. Only equal versions open.
				if (existingVersion > SchemeVersion)
				{
					throw new Exception("Η βάση δεδομένων \"" + DbName.Caption
						+ "\" έχει μεταγενέστερη έκδοση από το εκτελέσιμο πρόγραμμα.\r\nΠαρακαλούμε αναβαθμίσετε την εφαρμογή."
					);
				}
				if (existingVersion < SchemeVersion)
				{
					throw new Exception("Η βάση δεδομένων \"" + DbName.Caption
						+ "\" έχει παλαιότερη έκδοση από το εκτελέσιμο πρόγραμμα.\r\nΠαρακαλούμε αναβαθμίσετε την βάση δεδομένων από την εφαρμογή διαχείρισης."
					);
				}
			}
		}
		protected virtual void beforeCloseDatabase()
		{
		}
		protected virtual void afterCloseDatabase()
		{
		}

		#endregion

		#region Αναβαθμισεις

		/// <summary>
		/// Αν είναι σωστή η τρέχουσα έκδοση της δομής της βάσης
		/// </summary>
		public bool IsCorrectScheme
		{
			get
			{
				// Returns false while the database is closed, without opening it lazily.
				if (driver == null)
				{
					return false;
				}
				return driver.GetUserVersion() == SchemeVersion;
			}
		}

		public void MigrateScheme(Form ownerForm)
		{
			if (IsCorrectScheme)
			{
				return;
			}
			Quest.Progress("Αναβάθμιση πινάκων: " + Caption, migrateSchemeOnThread, null, ownerForm);
		}

		private void migrateSchemeOnThread(object sender, DoWorkEventArgs args)
		{
			BackgroundWorker worker = (BackgroundWorker)sender;

			// Reads the stored version before migrating, so the hooks of each Table get the
			// version the data actually has.
			int storedVersion = driver.GetUserVersion();
			int targetVersion = schemeVersion;
			if (storedVersion > targetVersion)
			{
				throw new Exception("Η βάση δεδομένων \"" + DbName.Caption
					+ "\" έχει μεταγενέστερη έκδοση από το εκτελέσιμο πρόγραμμα.\r\nΠαρακαλούμε αναβαθμίσετε την εφαρμογή."
				);
			}
			migrateScheme(worker, storedVersion, targetVersion);
			// The stored version is written only after migrateScheme returns without an exception.
			// A rolled-back migration leaves the old number, so the next start tries again.
			driver.SetUserVersion(targetVersion);
		}

		/// <summary>
		/// Αναβαθμίζει τον τρέχοντα φυσικό πίνακα στην αντίστοιχη δομή του Table
		/// </summary>
		protected virtual void migrateScheme(BackgroundWorker worker, int storedVersion, int targetVersion)
		{
			int progress = 0;
			// Sets the scale for the per-table percentages. Example: with 10 tables progressMax is
			// 16, so the tables report 6% to 62% (1*100/16 up to 10*100/16). The hooks and the
			// commit then report the fixed values 95 and 99.
			int progressMax = 1 + tables.Count + 5; // Το {+1} μετά τις μεταβολές, τα {+5} για intro/outro
			// All table changes and both migration hooks run in one transaction. A failure in any
			// table rolls back the tables already changed, so the schema is never left half
			// migrated.
			Driver.BeginTransaction();
			try
			{
				progress = 1;
				beforeSchemeMigration(storedVersion, targetVersion, worker, progress);
				foreach (Table t in tables)
				{
					worker.ReportProgress(progress++ * 100 / progressMax, t.Caption);

					try
					{
						// A missing table is created whole with its indexes, and no structure
						// comparison is made for it.
						if (!driver.TableExists(t.Name))
						{
							TableStructure newTableStructure = t.GetStructure();
							Driver.CreateTable(newTableStructure);
							Driver.CreateTableIndexes(newTableStructure);
							continue;
						}
						TableStructure existingTableStructure = Driver.GetTableStructure(t.Name);
						TableStructure targetTableStructure = t.GetStructure();
						// A table whose structure already matches is left untouched, so running
						// the migration again changes nothing.
						if (targetTableStructure.Matches(existingTableStructure))
						{
							continue;
						}
						Driver.MigrateStructure(t.Name, existingTableStructure, targetTableStructure);
					}
					catch (Exception x)
					{
						// Wraps the error with the database and table names so the message shows
						// which table failed. The inner exception is kept.
						throw new Exception(Caption + ", Πίνακας " + t.Caption + " (" + t.Name + "): " + x.Message, x);
					}
				}
				progress = 95;
				afterSchemeMigration(storedVersion, targetVersion, worker, progress);

				progress = 99;
				worker.ReportProgress(progress, "Καταχώρηση...");
				Driver.CommitTransaction();
			}
			catch (Exception x)
			{
				driver.RollbackTransaction();
				throw x;
			}
		}
		protected virtual void beforeSchemeMigration(int existingVersion, int targetVersion, BackgroundWorker worker, int progressPercent)
		{
			foreach (Table t in tables)
			{
				worker.ReportProgress(progressPercent, t.Caption);
				t.BeforeStructureMigration(existingVersion, targetVersion);
			}
		}
		protected virtual void afterSchemeMigration(int existingVersion, int targetVersion, BackgroundWorker worker, int progressPercent)
		{
			foreach (Table t in tables)
			{
				worker.ReportProgress(progressPercent, t.Caption);
				t.AfterStructureMigration(existingVersion, targetVersion);
			}
		}

		/// <summary>
		/// Οι πίνακες για τους οποίους προτείνεται εξέταση για ορισμό αναφορών χρηστών
		/// </summary>
		public virtual List<Table> GetUserReportsProposedTables()
		{
			return new List<Table>();
		}

		/// <summary>
		/// Ο πίνακας προκαθορισμένων κριτηρίων για τις αναφορές χρηστών
		/// </summary>
		public virtual Table GetUserReportsPresetCriteriaTable()
		{
			return null;
		}

		/// <summary>
		/// Επιστρέφει αναφορά στον ρητά οριζόμενο από τον διαχειριστή πίνακα που έχει subtables
		/// </summary>
		public virtual TableWithSubtables GetTableWithSubtables()
		{
			return null;
		}

		#endregion

		#region Refax

		/// <summary>
		/// Εάν μπορεί να διαγραφεί το δοσμένο στοιχείο ON DELETE RESTRICT
		/// </summary>
		public bool CanDelete(Record otherRec, string code, List<Table> objecting)
		{
			objecting.Clear();
			foreach (Table t in tables)
			{
				if (!t.CanForeignRecordBeDeleted(otherRec, code))
				{
					objecting.Add(t);
				}
			}
			return objecting.Count == 0;
		}

		/// <summary>
		/// Εμπρόθεσμη διαγραφή του δοσμένου στοιχείου ON DELETE CASCADE
		/// </summary>
		public void CascadeDelete(Record otherRec, string code)
		{
			foreach (Table t in tables)
			{
				t.CascadeForeignRecordDeletion(otherRec, code);
			}
		}

		/// <summary>
		/// Εάν μπορεί να αλλάξει ο κωδικός του δοσμένου στοιχείου
		/// </summary>
		public bool CanChangeCode(Record otherRec, string code, List<Table> objecting)
		{
			objecting.Clear();
			foreach (Table t in tables)
			{
				if (!t.CanForeignRecordChangeCode(otherRec, code))
				{
					objecting.Add(t);
				}
			}
			return objecting.Count == 0;
		}

		/// <summary>
		/// Εμπρόθεσμη αλλαγή κωδικού του δοσμένου στοιχείου ON UPDATE CASCADE
		/// </summary>
		public void CascadeChangeCode(Record otherRec, string oldCode, string newCode)
		{
			foreach (Table t in tables)
			{
				t.CascadeForeignRecordCodeChange(otherRec, oldCode, newCode);
			}
		}

		#endregion
	}
}

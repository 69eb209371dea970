/*
 * Wraps a caller-supplied IDbConnection and exposes table, row and schema-version operations,
 * several of them virtual so that a subclass can override them. Of these, only DropTable and
 * RenameTable send SQL: each builds a command from the held connection and runs it with
 * ExecuteNonQuery.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace EvriRio.Api.DatabaseLayer {
	public class Database {
		private IDbConnection connection;
		/// <summary>
		/// Signature of the per-row callback that Load accepts.
		/// </summary>
		public delegate void ContentValuesHandler(ContentValues values);

		public Database(IDbConnection connection) {
			this.connection = connection;
		}

		public string Name { get; set; }
		public string Caption { get; set; }
		public DbSchema.Schema Schema { get; set; }

		/// <summary>
		/// Wraps the name in backticks and doubles any backtick inside, so a`b becomes `a``b`. A
		/// null name becomes an empty quoted name.
		/// </summary>
		private static string quoteIdentifier(string name) {
			return "`" + (name ?? string.Empty).Replace("`", "``") + "`";
		}

		public IDbCommand CreateCommand() {
			return null;
		}

		public virtual IEnumerable<string> GetTableNames() {
			return new List<string>();
		}

		public virtual bool TableExists(string tableName) {
			return false;
		}

		public virtual void CreateTable(DbSchema.Table table) {
		}

		public virtual void DropTable(string name) {
			IDbCommand command = connection.CreateCommand();
			command.CommandText = "DROP TABLE " + quoteIdentifier(name);
			command.ExecuteNonQuery();
		}

		public virtual void RenameTable(string oldName, string newName) {
			IDbCommand command = connection.CreateCommand();
			// Both names go through quoteIdentifier, so RenameTable("a", "b") runs ALTER TABLE `a`
			// RENAME TO `b`.
			command.CommandText = "ALTER TABLE " + quoteIdentifier(oldName) + " RENAME TO " + quoteIdentifier(newName);
			command.ExecuteNonQuery();
		}

		public void Load(string tableName, DbCriteria criteria, ContentValuesHandler contentValuesHandler) {
		}

		public void Insert(string tableName, ContentValues values) {
		}

		public void Update(string tableName, ContentValues primaryKey, ContentValues values) {
		}

		public void Delete(string tableName, ContentValues primaryKey) {
		}

		public object GetAutoIncrementedValue() {
			return 0;
		}

		public virtual int GetSchemaVersion() {
			return 0;
		}

		public virtual void SetSchemaVersion(int version) {
		}

		public virtual void UpgradeSchema(int fromVersion, int toVersion) {
		}
	}
}

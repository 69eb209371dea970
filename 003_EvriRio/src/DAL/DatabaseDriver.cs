/*
 * Base driver for the application's databases: Create returns a SQLite driver for SQLite
 * connections and a MySQL driver for any other connection type, and the derived class supplies the
 * actual connect, query and schema primitives. Most members here are virtual defaults that return
 * empty or null results or throw NotImplementedException until a derived driver overrides them.
 * The non-virtual helpers (database listing filters, table rename, duplicate removal, table
 * migration, INSERT generation) are built only from those primitives and from the Format* methods
 * that turn values into SQL literals. The connection, the currently open database name and a
 * transaction nesting counter are the state shared by all members.
 */
using System;
using System.Text;
using System.Collections.Generic;

using System.Data.SQLite; // SQLiteConnection ...
using MySql.Data.MySqlClient; // MySqlConnection ...

namespace EvriRio.DAL
{
/** abstracts medium (MySql, SQLite...)
	database handling and queries operations
	 */

public class DatabaseDriver : DbCriteria.IValueFormatter
{
	/// <summary>
	/// Set once by the constructor and exposed read-only through Connection.
	/// </summary>
	protected ConnectionPoint connection;
	/// <summary>
	/// Null until OpenDatabase succeeds; CloseDatabase sets it back to null.
	/// </summary>
	protected DatabaseName databaseName;
	/// <summary>
	/// Nothing in this class assigns a version, so Version stays null unless a derived driver sets
	/// it.
	/// </summary>
	protected string version;
	/// <summary>
	/// Nesting count of BeginTransaction calls not yet matched by Commit or Rollback; it starts at
	/// the int default of 0.
	/// </summary>
	protected int transactionDepth;


	/// <summary>
	/// The check is only for SQLite, so every other ConnectionType value falls through to
	/// MySqlDriver.
	/// </summary>
	public static DatabaseDriver Create(ConnectionPoint cp)
	{
		if ( cp.ConnectionType == ConnectionType.SQLite )
			return new SqliteDriver(cp);
		return new MySqlDriver(cp);
	}



	#region Constructor / Destructor --------------------------------------------

	/// <summary>
	/// Protected, so instances come from Create or from a derived class.
	/// </summary>
	protected DatabaseDriver(ConnectionPoint dataSourceInfo)
	{
		connection = dataSourceInfo;
		databaseName = null;
		version = null;
	}

	#region Properties

	public ConnectionPoint Connection { get { return connection; } }
	public DatabaseName DatabaseName { get { return databaseName; } }
	public string Version { get { return version; } }

	#endregion

	#endregion Constructor / Destructor


	#region General -------------------------------------------------------------

	/** open/close connection will be implemented by derived classes */
	public virtual void Connect() {}
	public virtual void Disconnect() {}

	/// <summary>
	/// The base version leaves rows and cols untouched.
	/// </summary>
	public virtual void GetDatabaseGeneralInfo(ModelList rows, QuarofenGridColumnCollection cols) {}

	/// <summary>
	/// The base version reports 0 and SetUserVersion ignores its argument.
	/// </summary>
	public virtual int GetUserVersion() { return 0; }
	public virtual void SetUserVersion(int version) {}

	#endregion General


	#region Databases -----------------------------------------------------------

	/// <summary>
	/// Returning an empty list here makes the three GetExistingDatabases* helpers below return
	/// empty lists unless a derived driver overrides this.
	/// </summary>
	public virtual List<DatabaseName> GetDatabases()
		{ return new List<DatabaseName>(); }

	public virtual bool DatabaseExists(DatabaseName name)
		{ return false; }

	public virtual void CreateDatabase(DatabaseName name) {}

	public virtual void DropDatabase(DatabaseName name) {}

	/// <summary>
	/// The hook runs before the name is stored, so if onOpenDatabase throws, DatabaseName keeps its
	/// previous value.
	/// </summary>
	public void OpenDatabase(DatabaseName name)
	{
		onOpenDatabase(name);
		databaseName = name;
	}
	protected virtual void onOpenDatabase(DatabaseName name) {}

	/// <summary>
	/// Both hooks run while DatabaseName still holds the open name; it is cleared only after they
	/// return.
	/// </summary>
	public void CloseDatabase()
	{
		onBeforeCloseDatabase();
		onCloseDatabase();
		databaseName = null;
	}
	protected virtual void onBeforeCloseDatabase() {}
	protected virtual void onCloseDatabase() {}


	/** utility functions */

	/** get a unique list of existing Company ids */
	public List<string> GetExistingDatabasesCompanies()
	{
		// Keeps distinct, non-empty company ids in the order GetDatabases returns them; the
		// comparison is ordinal, so "02" and "2" count as different ids.
		List<string> l = new List<string>();
		foreach ( DatabaseName dbname in GetDatabases() )
			if ( dbname.CompanyId != null && dbname.CompanyId.Length > 0 && ! l.Contains( dbname.CompanyId ) )
				l.Add( dbname.CompanyId );
		return l;
	}

	/** get a unique list of existing years of a company */
	public List<Year> GetExistingDatabasesYears(string compId, string dbname = null)
	{
		// Entries are skipped when they have no company id, a different company id (exact match),
		// or, when dbname is given and is not "none" in any case, a Name that differs
		// case-insensitively. Passing "NONE" therefore behaves like passing null. Years are
		// de-duplicated through List.Contains, so Year's own equality decides what counts as the
		// same year.
		List<Year> l = new List<Year>();
		foreach ( DatabaseName dbname2 in GetDatabases() )
		{
			if ( dbname2.CompanyId == null || dbname2.CompanyId.Length == 0 ) continue;
			if ( dbname2.CompanyId != compId ) continue;
			if ( dbname != null && dbname.ToLower() != "none" && dbname2.Name.ToLower() != dbname.ToLower() ) continue;
			if ( ! l.Contains( dbname2.Year ) ) l.Add( dbname2.Year );
		}
		return l;
	}

	/** get a unique list of existing dbnames of a company and a year */
	public List<string> GetExistingDatabasesNames(string compId, Year year)
	{
		// Same company filter as above, plus Year.Equals(year); names are de-duplicated
		// case-sensitively.
		List<string> l = new List<string>();
		foreach ( DatabaseName dbname in GetDatabases() )
		{
			if ( dbname.CompanyId == null || dbname.CompanyId.Length == 0 ) continue;
			if ( dbname.CompanyId != compId ) continue;
			if ( ! dbname.Year.Equals(year) ) continue;
			if ( ! l.Contains( dbname.Name ) ) l.Add( dbname.Name );
		}
		return l;
	}

	#endregion Databases


	#region Tables --------------------------------------------

	public virtual List<string> GetTablesNames() 
		{ return new List<string>(); }

	public virtual bool TableExists(string tableName)
		{ return false; }

	/// <summary>
	/// The base version returns null, and derived drivers provide the real structure read from the
	/// database.
	/// </summary>
	public virtual TableStructure GetTableStructure(string tableName)
		{ return null; }

	public virtual string GetCreateTable(TableStructure tableStruct)
		{ return null; }

	/// <summary>
	/// Table migration calls this to build the new table, so a derived driver must override it
	/// before MigrateStructure can work.
	/// </summary>
	public virtual void CreateTable(TableStructure tableStructure)
	{
		throw new NotImplementedException();
	}

	/** DROP TABLE,  cascade TRUE does partially work in myql */
	public void DropTable(string tableName)
	{
		// The table name is placed between backticks exactly as given.
		ExecuteNonQuery( "DROP TABLE `" + tableName + "`" );
	}

	/// <summary>
	/// newTableStruct supplies both the target name and the indexes recreated afterwards; unlike
	/// migration, these three steps are not wrapped in a transaction here.
	/// </summary>
	public void RenameTable(string oldName, TableStructure newTableStruct)
	{
		DropTableIndexes(oldName); /** if new name has indexes with same names, error occured */
		ExecuteNonQuery("ALTER TABLE `" + oldName + "` RENAME TO `" + newTableStruct.Name + "`");
		CreateTableIndexes(newTableStruct); /** create indexes of renamed table */
	}

	public virtual void CreateTableIndexes(TableStructure tableStruct)
	{
		throw new NotImplementedException();
	}

	public virtual void DropTableIndexes(string tableName)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Passing null for both field names makes the copy step match columns by identical name only,
	/// with no column rename.
	/// </summary>
	public virtual void MigrateStructure(string tableName, 
		TableStructure existingStructure, TableStructure newStructure)
	{ 
		internalTableMigrationWithPossibleRename(tableName, existingStructure, newStructure, null, null);
	}

	public virtual void AddColumn(string tableName, FieldStructure newFieldStruct, string afterColumn = null)
	{
		throw new NotImplementedException();
	}

	public virtual void DropColumn(string tableName, string columnName)
	{
		throw new NotImplementedException();
	}

	public virtual void RenameColumn(string tableName, string colName, string newName)
	{
		throw new NotImplementedException();
	}

	/** after table structure has changed, this routine deletes duplicate records
		in that group of fields as specified in the constraint passed */
	public void DeleteDuplicateRecords(string tableName, List<string> idFieldNames) // use this function only if table changed to add unique INDEX
	{
		// The structure is read before the transaction so each key column's type can pick the
		// literal formatter used in the WHERE conditions.
		TableStructure structure = GetTableStructure(tableName); // get table columns

		// Joins any transaction the caller already opened, because the counter only starts a real
		// one at depth 0.
		BeginTransaction();

		try
		{
			// Every row of the table is loaded here, but only with the key columns, one entry per
			// row.
			List<ModelBase> result = new List<ModelBase>();

			// get records of non unique grouping of fields
			ExecuteQuery(
					// SELECT id, date, doctype, ref FROM `tablename`
					"SELECT " + "`" + string.Join("`, `", idFieldNames) + "` FROM `" + tableName + "`",
					ModelBase.DefaultFactory,
					result
				);

			List<string> parts = new List<string>();

			// A duplicated key group is visited once per row it had. For example, three rows
			// sharing the same key give a count of 3 on the first visit, which deletes all three
			// and re-inserts one. The next two visits then count 1 and do nothing.
			foreach ( ModelBase row in result ) // in each record, delete duplicate records
			{
				parts.Clear();
				foreach ( string fname in idFieldNames )
				{
					// A key name missing from the table structure aborts the whole run, and the
					// catch below rolls everything back.
					FieldStructure field = structure.FindField(fname);
					if ( field == null )
						throw new Exception("Id field name '" + fname + "' not found in table '" + tableName + "'");
					// Date and Numeric columns get typed literals; every other type, Blob
					// included, is formatted as a string.
					if ( field.Type == FieldType.Date )
						parts.Add( "`" + fname + "` = " + FormatDate( Cv.ToDateTime(row[fname]) ) );
					else
					if ( field.Type == FieldType.Numeric )
						parts.Add( "`" + fname + "` = " + FormatDecimal( Cv.ToDecimal(row[fname]) ) );
					else
						parts.Add( "`" + fname + "` = " + FormatString( Cv.ToString(row[fname]) ) );
				}
				string condition = SqlSyntax.And(parts);

				// Only key tuples matching more than one row are rewritten; unique rows are left
				// untouched.
				if ( Cv.ToInteger( ExecuteScalar( "SELECT COUNT(*) FROM `" + tableName + "` WHERE " + condition ) ) > 1 )
				{
					// The capacity is only a hint, since all matching rows are loaded; only
					// result2[0] is used for the re-insert.
					List<ModelBase> result2 = new List<ModelBase>(1);
					ExecuteQuery(
							// get record and back it up
							"SELECT * FROM `" + tableName + "` WHERE " + condition,
							ModelBase.DefaultFactory,
							result2
						);
					if ( result2.Count != 0 )
					{
						ExecuteNonQuery(
								// delete all duplicate records
								"DELETE FROM `" + tableName + "` WHERE " + condition
							); // delete all duplicate records

						// The re-inserted row carries every column of the structure, taken from
						// the first matching row, with null values written as the literal null.
						List<string> fieldNames = new List<string>();
						List<string> fieldValues = new List<string>();
						foreach ( FieldStructure field in structure.Fields )
						{
							fieldNames.Add(field.Name);
							if ( result2[0][field.Name] == null )
								fieldValues.Add( "null" );
							else
							if ( field.Type == FieldType.Date )
								fieldValues.Add( FormatDate( Cv.ToDateTime(result2[0][field.Name]) ) );
							else
							if ( field.Type == FieldType.Numeric )
								fieldValues.Add( FormatDecimal( Cv.ToDecimal(result2[0][field.Name]) ) );
							else
								fieldValues.Add( FormatString( Cv.ToString(result2[0][field.Name]) ) );
						}
						// re-insert one record
						ExecuteNonQuery(
							"INSERT INTO `" + tableName + "` (" + "`" + string.Join("`, `", fieldNames) + "`)\r\n" +
							"	VALUES (" + string.Join(", ", fieldValues) + ")"
						);
					}
				}
			}

			// Only decrements the counter when an outer transaction is open; the real commit then
			// happens at the outermost CommitTransaction.
			CommitTransaction();
		}
		catch
		{
			// Undoes the deletes and inserts made so far (subject to nesting) and rethrows the
			// original exception.
			RollbackTransaction();
			throw;
		}
	}

	protected virtual string getDbColumnType(FieldType type, int len, int decimals)
		{ throw new NotImplementedException(); }

	protected virtual void getFieldType(string dbColumnType, ref FieldType type, ref int len, ref int decimals)
		{ throw new NotImplementedException(); }

	/// <summary>
	/// Rebuilds a table under a new structure in one transaction. It drops the indexes, moves the
	/// old table aside under a temporary name, creates the new table, copies the shared columns,
	/// drops the temporary table and recreates the indexes from newStructure. oldFieldName and
	/// newFieldName, when given, carry one column's data across a rename. Any failure rolls back
	/// and rethrows.
	/// </summary>
	protected virtual void internalTableMigrationWithPossibleRename(string tableName, 
		TableStructure existingStructure, TableStructure newStructure,
		string oldFieldName, string newFieldName)
	{
		BeginTransaction();

		try
		{
			// Indexes go first and are rebuilt last from newStructure, so index names never clash
			// between the old and new tables.
			DropTableIndexes(tableName); /** when table migration is performed, kapou grafetai kai ta indexes */

			// rename current table to temporary
			Random random = new Random();
			// Random.Next(1000, 10000) yields 1000 to 9999, so an existing table "orders" is moved
			// to a name such as "orders_4821".
			string s = existingStructure.Name + "_" + random.Next(1000, 10000);

			ExecuteNonQuery("ALTER TABLE `" + tableName + "` RENAME TO `" + s + "`");

			// Create new table
			CreateTable(newStructure);

			// Migrate data from one to the other
			List<string> dstCols = new List<string>();
			List<string> srcCols = new List<string>();
			
			// Only columns present in both structures are copied, matched case-insensitively
			// through ContainsField; columns new to the table get whatever CreateTable defines for
			// them.
			if ( oldFieldName == null )
			{
				foreach ( FieldStructure field in existingStructure.Fields )
				if ( newStructure.ContainsField(field.Name) ) // columns to be copied are fields contained in both structures
				{
					dstCols.Add(field.Name);
					srcCols.Add(field.Name);
				}
			}
			else
			{
				// The column equal to oldFieldName (any case) is read from its old name and
				// written to newFieldName. For example, with oldFieldName "descr" and newFieldName
				// "description", the copy becomes INSERT INTO t (id, description) SELECT id, descr
				// FROM t_1234.
				foreach ( FieldStructure field in existingStructure.Fields )
				{
					bool rename = field.Name.ToLower() == oldFieldName.ToLower();
					string newFieldName2 = rename ? newFieldName : field.Name;
					if ( newStructure.ContainsField(newFieldName2) ) // columns to be copied are fields contained in both structures
					{
						dstCols.Add(rename ? newFieldName : field.Name);
						srcCols.Add(rename ? oldFieldName : field.Name);
					}
				}
			}

			// One INSERT ... SELECT moves all rows from the temporary table into the new one.
			ExecuteNonQuery(
				"INSERT INTO `" + newStructure.Name + "` (" + "`" + string.Join("`, `", dstCols) + "`)" + "\r\n" +
				"	SELECT " + "`" + string.Join("`, `", srcCols) + "` FROM `" + s + "`"
			);

			// Delete original table
			ExecuteNonQuery( "DROP TABLE `" + s + "`" );

			// recreate the indexes
			CreateTableIndexes(newStructure);

			CommitTransaction();
		}
		catch ( Exception e )
		{
			RollbackTransaction();
			throw e;
		}
	}

	/// <summary>
	/// This and the ExecuteQuery/ExecuteScalar overloads below are the primitives every helper in
	/// this class goes through, so all of them must be overridden by a working driver.
	/// </summary>
	public virtual void ExecuteNonQuery(string command)
		{ throw new NotImplementedException(); }

	public virtual object ExecuteScalar(string query)
		{
			throw new NotImplementedException();
		}

	/// <summary>
	/// The factory overloads add one loaded object per row to list; the handler overloads pass each
	/// row to the callback instead.
	/// </summary>
	public virtual void ExecuteQuery(string query, IDataReaderLoadableFactory factory, System.Collections.IList list)
		{ throw new NotImplementedException(); }
	public virtual void ExecuteQuery(string query, DatabaseDataRowHandler handler)
		{ throw new NotImplementedException(); }

	public virtual void ExecuteQuery(DbCriteria.Criteria criteria, IDataReaderLoadableFactory factory, System.Collections.IList list)
		{ throw new NotImplementedException(); }
	public virtual void ExecuteQuery(DbCriteria.Criteria criteria, DatabaseDataRowHandler handler)
		{ throw new NotImplementedException(); }

	public virtual object ExecuteScalar(DbCriteria.Criteria criteria)
		{ throw new NotImplementedException(); }

	#endregion


	#region Transactions -------------------------------------------

	/// <summary>
	/// Only the outermost call reaches the hook. For example: Begin (0 to 1, hook runs), Begin (1
	/// to 2), Commit (2 to 1, nothing), Commit (1 to 0, onCommitTransaction runs).
	/// </summary>
	public virtual void BeginTransaction()
	{
		if ( transactionDepth == 0 )
			onBeginTransaction();
		transactionDepth ++;
	}

	/// <summary>
	/// Throws instead of letting the counter go negative.
	/// </summary>
	public virtual void CommitTransaction()
	{
		if ( transactionDepth <= 0 )
			throw new Exception("COMMIT without BEGIN detected");

		transactionDepth --;
		if ( transactionDepth == 0 )
			onCommitTransaction();
	}

	/// <summary>
	/// An inner rollback only decrements the counter, so what finally happens to the work is
	/// decided by the hook the outermost Commit or Rollback reaches.
	/// </summary>
	public virtual void RollbackTransaction()
	{
		if ( transactionDepth <= 0 )
			throw new Exception("ROLLBACK without BEGIN detected");

		transactionDepth --;
		if ( transactionDepth == 0 )
			onRollbackTransaction();
	}

	protected virtual void onBeginTransaction() {}
	protected virtual void onCommitTransaction() {}
	protected virtual void onRollbackTransaction() {}

	#endregion Transactions


	#region Utility -------------------------------------------------------------
	
	/** user format:    asterisk means any char seq   ?   means any single char
			storage format: percent means any char seq   underscore means any single char  */
	public virtual string ToSqlLike(string str, bool percentInFront, bool percentAtEnd)
	{
		// The base version returns the text unchanged, with no wildcard translation.
		return str;
	}

	public virtual string EscapeLike(string like, bool percent_in_front, bool percent_at_end, bool star_is_percent)
	{
		throw new NotImplementedException();
	}

	public virtual string GenerateLikeCondition(string fieldName, string text, bool percentInFront, bool percentAtEnd)
	{
		throw new NotImplementedException();
	}

	public virtual string FormatString(string str) { throw new NotImplementedException(); }

	/// <summary>
	/// A fresh NumberFormatInfo with "." as separator keeps the output independent of the current
	/// culture; 1234.5m becomes 1234.5 with no group separators.
	/// </summary>
	public virtual string FormatDecimal(decimal d)
		{ System.Globalization.NumberFormatInfo nf = new System.Globalization.NumberFormatInfo(); nf.NumberDecimalSeparator = "."; return d.ToString(nf); }

	/// <summary>
	/// DateTime.MinValue stands for no date and becomes '0000-00-00'; any other value keeps only
	/// its date part, already wrapped in quotes.
	/// </summary>
	public virtual string FormatDate(DateTime dt)
		{ return dt == DateTime.MinValue ? "'0000-00-00'" : ("'" + dt.ToString("yyyy-MM-dd") + "'"); }

	/// <summary>
	/// Uses the current culture's integer formatting.
	/// </summary>
	public virtual string FormatInteger(int integer)
		{ return integer.ToString(); }

	public virtual string GenerateConcatenationExpression(params string[] expressions) // expressions are already formated
		{ throw new NotImplementedException("Generate concatenation expression not built yet"); }

	/// <summary>
	/// The builder is cleared first so it can be reused across calls. Columns and values follow
	/// structure.Fields order and use the same type dispatch as the duplicate-record re-insert. For
	/// example, fields id (Numeric) and name (String) with name null give INSERT INTO `t` (`id`,
	/// `name`) VALUES (5, null).
	/// </summary>
	public void GenerateInsertStatement(IModel data, TableStructure structure, StringBuilder result)
	{
		result.Clear();
		result.Append("INSERT INTO `");
		result.Append(structure.Name);
		result.Append("` (");

		for ( int i = 0; i < structure.Fields.Count; i ++ )
		{
			result.Append("`");
			result.Append(structure.Fields[i].Name);
			result.Append("`");
			// The separator is skipped after the last column, so no trailing comma is written.
			if ( i < structure.Fields.Count -1 )
				result.Append(", ");
		}

		result.Append(") VALUES (");

		for ( int i = 0; i < structure.Fields.Count; i ++ )
		{
			FieldStructure field = structure.Fields[i];

			object o = data[ field.Name ];
			if ( o == null )
				result.Append("null");
			else 
			if ( field.Type == FieldType.Numeric )
				result.Append( FormatDecimal( Cv.ToDecimal(o) ) );
			else
			if ( field.Type == FieldType.Date )
				result.Append( FormatDate( Cv.ToDateTime(o) ) );
			else
				result.Append( FormatString( Cv.ToString(o) ) );

			if ( i < structure.Fields.Count -1 )
				result.Append(", ");
		}

		result.Append(")");
	}

	#endregion Utility

}
}

#region Using Directives
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using EvriRio.DataBinding;
#endregion

namespace EvriRio.DAL
{

/// <summary>
/// Also acts as the value formatter for DbCriteria, so criteria.ToSelectQuery(this) renders string
/// literals through FormatString.
/// </summary>
public class SqliteDriver : DatabaseDriver, DbCriteria.IValueFormatter
{

    #region SqliteDriver( ConnectionPoint connection ) { ... }

    /// <summary>
    /// The open database file, or null when none is open; onCloseDatabase resets it to null.
    /// </summary>
    private SQLiteConnection sqliteDbFile;
    /// <summary>
    /// The current transaction, or null; the begin, commit and rollback hooks use null to detect
    /// nesting or a missing transaction.
    /// </summary>
    private SQLiteTransaction transaction;

    /// <summary>
    /// Runs once, before the first SqliteDriver is created. It registers the collation and function
    /// that the GRSORT SQL in GetCreateTable and GenerateLikeCondition relies on, so every
    /// connection opened afterwards knows them.
    /// </summary>
    static SqliteDriver()
    {
        // Register custom functions
        SQLiteFunction.RegisterFunction( typeof(SQLiteGrsortCollation) );
        SQLiteFunction.RegisterFunction( typeof(SQLiteGrsortFunction) );
    }

    public SqliteDriver( ConnectionPoint connection ) : base( connection )
    {
    }

    #endregion

    #region Server/file management

    /// <summary>
    /// Mutates the shared ConnectionPoint: an empty or "." FilesPath is replaced by the application
    /// startup folder, so later path building sees the resolved folder.
    /// </summary>
    public override void Connect()
    {
        // No server for sqlite. Just check that specified path exists
        if( connection.FilesPath.Length == 0 || connection.FilesPath == "." )
            connection.FilesPath = Application.StartupPath;

        if( !Directory.Exists( connection.FilesPath ) )
            throw new Exception( "Ο φάκελος \"" + connection.FilesPath + "\" δεν βρέθηκε" );
    }

    /// <summary>
    /// Nothing to release here; the database file is closed by onCloseDatabase.
    /// </summary>
    public override void Disconnect()
    {
    }

    public override void GetDatabaseGeneralInfo( ModelList rows, QuarofenGridColumnCollection cols )
    {
        addGeneralInfoLine( "PRAGMA application_id", rows );
        addGeneralInfoLine( "PRAGMA auto_vacuum", rows );
        addGeneralInfoLine( "PRAGMA automatic_index", rows );
        addGeneralInfoLine( "PRAGMA busy_timeout", rows );
        addGeneralInfoLine( "PRAGMA cache_size", rows );
        addGeneralInfoLine( "PRAGMA cache_spill", rows );
        addGeneralInfoLine( "PRAGMA checkpoint_fullsync", rows );
        addGeneralInfoLine( "PRAGMA collation_list", rows );
        addGeneralInfoLine( "PRAGMA compile_options", rows );
        addGeneralInfoLine( "PRAGMA count_changes", rows );
        addGeneralInfoLine( "PRAGMA data_store_directory", rows );
        addGeneralInfoLine( "PRAGMA database_list", rows );
        addGeneralInfoLine( "PRAGMA default_cache_size", rows );
        addGeneralInfoLine( "PRAGMA defer_foreign_keys", rows );
        addGeneralInfoLine( "PRAGMA empty_result_callbacks", rows );
        addGeneralInfoLine( "PRAGMA encoding", rows );
        addGeneralInfoLine( "PRAGMA foreign_key_check", rows );
        addGeneralInfoLine( "PRAGMA foreign_keys", rows );
        addGeneralInfoLine( "PRAGMA freelist_count", rows );
        addGeneralInfoLine( "PRAGMA full_column_names", rows );
        addGeneralInfoLine( "PRAGMA fullsync", rows );
        addGeneralInfoLine( "PRAGMA integrity_check", rows );
        addGeneralInfoLine( "PRAGMA journal_mode", rows );
        addGeneralInfoLine( "PRAGMA journal_size_limit", rows );
        addGeneralInfoLine( "PRAGMA legacy_file_format", rows );
        addGeneralInfoLine( "PRAGMA locking_mode", rows );
        addGeneralInfoLine( "PRAGMA max_page_count", rows );
        addGeneralInfoLine( "PRAGMA page_count", rows );
        addGeneralInfoLine( "PRAGMA page_size", rows );
        addGeneralInfoLine( "PRAGMA query_only", rows );
        addGeneralInfoLine( "PRAGMA quick_check", rows );
        addGeneralInfoLine( "PRAGMA read_uncommited", rows );
        addGeneralInfoLine( "PRAGMA recursive_triggers", rows );
        addGeneralInfoLine( "PRAGMA reverse_unordered_selects", rows );
        addGeneralInfoLine( "PRAGMA schema_version", rows );
        addGeneralInfoLine( "PRAGMA user_version", rows );
        addGeneralInfoLine( "PRAGMA secure_delete", rows );
        addGeneralInfoLine( "PRAGMA short_column_names", rows );
        addGeneralInfoLine( "PRAGMA soft_heap_limit", rows );
        addGeneralInfoLine( "PRAGMA shrink_memory", rows );
        addGeneralInfoLine( "PRAGMA soft_heap_limit", rows );
        addGeneralInfoLine( "PRAGMA stats", rows );
        addGeneralInfoLine( "PRAGMA synchronous", rows );
        addGeneralInfoLine( "PRAGMA temp_store", rows );
        addGeneralInfoLine( "PRAGMA temp_store_directory", rows );
        addGeneralInfoLine( "PRAGMA wal_autocheckpoint", rows );

        // setup grid
        cols.Add( new QuarofenGridColumn( "command", "Εντολή", 40 ) );
        cols.Add( new QuarofenGridColumn( "result", "Αποτέλεσμα", 40 ) );
    }

    private void addGeneralInfoLine( string query, ModelList rows )
    {
        try
        {
            ModelList list = new ModelList();
            ExecuteQuery( query, ModelBase.DefaultFactory, list );
            if( list.Count == 0 )
            {
                ModelBase row = new ModelBase();
                row[ "command" ] = query;
                row[ "result" ] = "";
                rows.Add( row );
                return;
            }

            if( list.Count > 1 )
            {
                for( int i = 0; i < list.Count; i++ )
                {
                    ModelBase row = new ModelBase();
                    row[ "command" ] = query + "[" + i.ToString() + "]";
                    row[ "result" ] = getResult( list[ i ] );
                    rows.Add( row );
                }
            }
            else
            {
                ModelBase row = new ModelBase();
                row[ "command" ] = query;
                row[ "result" ] = getResult( list[ 0 ] );
                rows.Add( row );
            }
        }
        catch( Exception exc )
        {
            ModelBase row = new ModelBase();
            row[ "command" ] = query;
            row[ "result" ] = "Error: " + exc.Message;
            rows.Add( row );
        }
    }

    /// <summary>
    /// A single column shows just its value; several columns are joined as name/value pairs, e.g.
    /// "a: 1, b: x".
    /// </summary>
    private string getResult( IModel queryResult )
    {
        if( queryResult == null )
            return "(null)";

        string[] names = queryResult.GetPropertiesNames();
        if( names.Length == 0 )
            return "(none)";

        if( names.Length == 1 )
            return queryResult[ names[ 0 ] ].ToString();

        string result = string.Empty;
        for( int i = 0; i < names.Length; i++ )
        {
            if( i > 0 )
                result += ", ";
            result += names[ i ];
            result += ": ";
            result += queryResult[ names[ i ] ].ToString();
        }

        return result;
    }

    #endregion

    #region User version

    public override int GetUserVersion()
    {
        SQLiteCommand query = new SQLiteCommand( "PRAGMA user_version", sqliteDbFile );
        SQLiteDataReader reader = query.ExecuteReader();

        int version = 0;
        if( reader.Read() )
            version = reader.GetInt32( 0 );

        reader.Close();
        return version;

    }

    public override void SetUserVersion( int version )
    {
        new SQLiteCommand( "PRAGMA user_version = " + version, sqliteDbFile ).ExecuteNonQuery();
    }

    #endregion

    #region Database files management

    /// <summary>
    /// Scans two layouts: files directly in the connection folder, then files exactly two folder
    /// levels down (year folder, then store folder); files one level down or deeper than two are
    /// not looked at. Files that ParseFilePath rejects, or that make it throw, are skipped, and
    /// root files come first in the result.
    /// </summary>
    public override List<DatabaseName> GetDatabases()
    {
        List<DatabaseName> databases = new List<DatabaseName>();

        // First check files in the root folder
        foreach( string filePath in Directory.GetFiles( connection.FilesPath ) )
        {
            DatabaseName name = new DatabaseName();
            try
            {
                if( !name.ParseFilePath( connection, filePath ) )
                    continue;
            }
            catch
            {
                // Some other file, not a database
                continue;
            }

            databases.Add( name );
        }

        // Then check each year folder
        foreach( string yearDirPath in Directory.GetDirectories( connection.FilesPath ) )
        {
            foreach( string storeDirPath in Directory.GetDirectories( yearDirPath ) )
            {
                foreach( string filePath in Directory.GetFiles( storeDirPath ) )
                {
                    DatabaseName name = new DatabaseName();
                    try
                    {
                        if( !name.ParseFilePath( connection, filePath ) )
                            continue;
                    }
                    catch
                    {
                        // Some other file, not a database
                        continue;
                    }

                    databases.Add( name );
                }
            }
        }

        return databases;
    }

    /// <summary>
    /// Purely a file check, so the empty file written by CreateDatabase already counts as existing.
    /// </summary>
    public override bool DatabaseExists( DatabaseName name )
    {
        return File.Exists( name.GetFilePath( connection ) );
    }

    /// <summary>
    /// Creates any missing folders, then an empty file; SQLite treats a zero-length file as an
    /// empty database when it is opened.
    /// </summary>
    public override void CreateDatabase( DatabaseName name )
    {
        string filepath = name.GetFilePath( connection );
        string dirpath = Path.GetDirectoryName( filepath );
        if( !Directory.Exists( dirpath ) )
            Directory.CreateDirectory( dirpath );

        // Close releases the handle at once, so the file is not held open when it is later opened
        // or deleted.
        File.Create( filepath ).Close();
    }

    /// <summary>
    /// A missing file is not an error, so dropping the same name twice does not throw.
    /// </summary>
    public override void DropDatabase( DatabaseName name )
    {
        string filepath = name.GetFilePath( connection );
        if( File.Exists( filepath ) )
            File.Delete( filepath );
    }

    /// <summary>
    /// Only one database is open per driver, so a previously open file is closed first. On success
    /// databaseName is set and version holds the SQLite library's version string.
    /// </summary>
    protected override void onOpenDatabase( DatabaseName name )
    {
        // Close previous
        if( sqliteDbFile != null )
            CloseDatabase();

        // Get filepath
        string filepath = name.GetFilePath( connection );

        // Open sqlite database
        SQLiteConnectionStringBuilder sb = new SQLiteConnectionStringBuilder();
        sb.DataSource = filepath;
        string connectionString = sb.ConnectionString;
        sqliteDbFile = new SQLiteConnection( connectionString );
        Trace.WriteLine( "Opening sqlite database " + sb.DataSource );

        sqliteDbFile.Open();

        // Remember database name
        databaseName = name;

        // Verbosify
        version = Cv.ToString( ExecuteScalar( "SELECT sqlite_version()" ) );
    }

    /// <summary>
    /// Can be called with nothing open; it closes only when a connection exists, but always clears
    /// databaseName.
    /// </summary>
    protected override void onCloseDatabase()
    {
        if( sqliteDbFile != null )
        {
            sqliteDbFile.Close();
            sqliteDbFile = null;
        }

        databaseName = null;
    }

    #endregion

    #region Tables

    /// <summary>
    /// Lists tables from sqlite_master and leaves out sqlite_stat1, which SQLite itself creates
    /// when ANALYZE runs, so it is not reported as an application table.
    /// </summary>
    public override List<string> GetTablesNames()
    {
        List<string> res = new List<string>();
        QuarofenLog.Info( "SELECT name FROM sqlite_master WHERE type='table'" );
        SQLiteCommand q = new SQLiteCommand( "SELECT name FROM sqlite_master WHERE type='table'", sqliteDbFile );
        SQLiteDataReader r = q.ExecuteReader();
        while( r.Read() )
        {
            string name = r.GetString( 0 );
            if( name == "sqlite_stat1" )
                continue;

            res.Add( name );
        }

        r.Close();
        return res;
    }

    /// <summary>
    /// Lower-cases the name on both sides, so "Orders" matches a table declared as "ORDERS"; the
    /// name is bound as a parameter.
    /// </summary>
    public override bool TableExists( string tableName )
    {
        bool res = false;
        string query = "SELECT name FROM sqlite_master WHERE type='table' AND LOWER(name)=@name";
        QuarofenLog.Info( query );
        SQLiteCommand command = new SQLiteCommand( query, sqliteDbFile );
        command.Parameters.AddWithValue( "@name", tableName.ToLowerInvariant() );
        DbDataReader reader = command.ExecuteReader();
        if( reader.Read() )
            res = true;
        reader.Close();

        return res;
    }

    /// <summary>
    /// Returns schema with table, field and index information
    /// </summary>
    public override TableStructure GetTableStructure( string tableName )
    {
        TableStructure res = new TableStructure( tableName );

        // Reused for index_list below; ExecuteQuery clears the list before filling it, so field
        // rows do not reach the index loop.
        ModelList rows = new ModelList();

        // Get fields
        ExecuteQuery( "PRAGMA table_info(" + tableName + ")", ModelBase.DefaultFactory, rows );

        // Primary key fields with their key position, so they can be compared in key order.
        List<KeyValuePair<int, string>> primaryFieldNames = new List<KeyValuePair<int, string>>();

        foreach( ModelBase row in rows )
        {
            string fieldName = row[ "name" ].ToString();
            string fieldType = row[ "type" ].ToString(); // ("STRING" etc.)
            // table_info reports pk as 0 for non-key columns and as the column's 1-based position
            // in the primary key otherwise.
            bool fieldIsPrimary = Cv.ToInteger( row[ "pk" ] ) > 0;

            FieldType fieldStructureType = FieldType.None;
            int fieldLen = 0, fieldDecimals = 0;
            // Splits a declared type such as "decimal(12,2)" into Numeric, 12 and 2, and throws
            // for types outside the supported set.
            getFieldType( fieldType, ref fieldStructureType, ref fieldLen, ref fieldDecimals );

            FieldStructure fieldStruct = new FieldStructure( fieldName, fieldStructureType, fieldLen, fieldDecimals );

            res.Fields.Add( fieldStruct );

            // The pk position is kept so that a composite key is compared in key order, not in
            // column order.
            if( fieldIsPrimary )
                primaryFieldNames.Add( new KeyValuePair<int, string>( Cv.ToInteger( row[ "pk" ] ), fieldStruct.Name ) );
        }

        // Get indexes
        ExecuteQuery( "PRAGMA index_list(" + tableName + ")", ModelBase.DefaultFactory, rows );

        // Each index is renamed after being added. The primary-key index, such as SQLite's
        // autoindex, becomes "pk", and a name like "orders_date" on table "orders" becomes "date".
        // That strips the tableName_ prefix which CreateTableIndexes and DropTableIndexes put
        // back.
        foreach( ModelBase indexRow in rows )
        {
            IndexStructure indexStruct = new IndexStructure( indexRow[ "name" ].ToString() );

            // Get fields of index
            ModelList fieldRows = new ModelList();
            ExecuteQuery( "PRAGMA index_info(" + indexStruct.Name + ")", ModelBase.DefaultFactory, fieldRows );

            // index_info lists columns in index order. An index counts as primary when that list
            // equals the key columns sorted by pk position, e.g. pk=1 "id" and pk=2 "year" match
            // an index on (id, year) but not (year, id).
            foreach( ModelBase fieldRow in fieldRows )
                indexStruct.FieldNames.Add( fieldRow[ "name" ].ToString() );

            // Is it primary?
            if( indexStruct.FieldNames.Count == primaryFieldNames.Count )
                indexStruct.Primary = primaryFieldNames.OrderBy( p => p.Key ).Select( p => p.Value ).SequenceEqual( indexStruct.FieldNames );

            // Add it
            res.Indexes.Add( indexStruct );

            // Normalize primary key index which has an autogenerated name to "pk"
            if( indexStruct.Primary )
                indexStruct.Name = "pk";
            // Starts with "tablename_" ?
            else if( indexStruct.Name.ToLowerInvariant().StartsWith( tableName.ToLowerInvariant() + "_" ) )
                indexStruct.Name = indexStruct.Name.Substring( tableName.Length + 1 );
        } // foreach

        return res;
    }

    /// <summary>
    /// Produces backtick-quoted CREATE TABLE text. String columns get COLLATE GRSORT, and a PRIMARY
    /// KEY clause follows only when PkeyIndex is set; secondary indexes are left to
    /// CreateTableIndexes. E.g. id Numeric(15,0) and name String(30) keyed on id give `id` int,
    /// `name` char(30) COLLATE GRSORT, PRIMARY KEY (`id`).
    /// </summary>
    public override string GetCreateTable( TableStructure tableStruct )
    {
        StringBuilder create = new StringBuilder();
        create.Append( "CREATE TABLE `" + tableStruct.Name + "` (\r\n" );

        for( int col = 0; col < tableStruct.Fields.Count; col++ )
        {
            FieldStructure fieldStruct = tableStruct.Fields[ col ];

            create.Append( "  `" + fieldStruct.Name + "` " + getDbColumnType( fieldStruct.Type, fieldStruct.Len, fieldStruct.Decimals ) );
            if( fieldStruct.Type == FieldType.String )
                create.Append( " COLLATE GRSORT" );

            // Commas go only between columns; the primary key clause adds its own leading comma.
            if( col < tableStruct.Fields.Count - 1 )
                create.Append( ",\r\n" );
        }

        // Primary index
        if( tableStruct.PkeyIndex != null )
        {
            create.Append( ",\r\n" );
            create.Append( "  PRIMARY KEY (`" + string.Join( "`, `", tableStruct.PkeyIndex.FieldNames ) + "`)\r\n" );
        }

        create.Append( ")" );
        return create.ToString();
    }

    public override void CreateTable( TableStructure tableStruct )
    {
        string query = GetCreateTable( tableStruct );
        ExecuteNonQuery( query );
    }

    /// <summary>
    /// Names each non-primary index tableName_indexName, which is the prefix GetTableStructure
    /// strips when reading indexes back, so a round trip keeps the short name.
    /// </summary>
    public override void CreateTableIndexes( TableStructure tableStruct )
    {
        // Suggestion of index names:
        // - For primary: no need
        // - For non-null columns: set_id_null
        // - For unique: address_city_unique
        // - For other: events_order
        foreach( IndexStructure index in tableStruct.Indexes )
        {
            // Skip primary
            if( index.Primary )
                continue;

            ExecuteNonQuery( "CREATE INDEX `" + tableStruct.Name + "_" + index.Name + "` ON `" + tableStruct.Name + "` (`" + string.Join( "`, `", index.FieldNames ) + "`)" );
        }
    }

    /// <summary>
    /// Reads the structure first, so names come back without the table prefix, then re-adds the
    /// prefix to address the real index. The primary index, named pk on read, is skipped.
    /// </summary>
    public override void DropTableIndexes( string tableName )
    {
        TableStructure tableStruct = GetTableStructure( tableName );

        // Suggestion of index names:
        // - For primary: no need
        // - For non-null columns: set_id_null
        // - For unique: address_city_unique
        // - For other: events_order
        foreach( IndexStructure index in tableStruct.Indexes )
        {
            // Skip primary
            if( index.Primary )
                continue;

            ExecuteNonQuery( "DROP INDEX `" + tableName + "_" + index.Name + "`" );
        }
    }

    /// <summary>
    /// Loads the structure twice to get two separate copies: one describes the table as it is, the
    /// other is edited and passed with it to the base migration. The column is appended when
    /// afterColumn is null, not found or already last; otherwise it is inserted after it, e.g. (a,
    /// b, c) with "a" gives (a, new, b, c).
    /// </summary>
    public override void AddColumn( string tableName, FieldStructure newFieldStruct, string afterColumn = null )
    {
        TableStructure oldStructure = GetTableStructure( tableName );
        TableStructure newStructure = GetTableStructure( tableName );

        int afterColumnIndex = -1;
        if( afterColumn != null )
        {
            FieldStructure afterColumnFieldStruct = newStructure.FindField( afterColumn );
            afterColumnIndex = afterColumnFieldStruct == null ? -1 : newStructure.Fields.IndexOf( afterColumnFieldStruct );
        }
        if( afterColumnIndex == -1 || afterColumnIndex == newStructure.Fields.Count - 1 )
            newStructure.Fields.Add( newFieldStruct );
        else
            newStructure.Fields.Insert( afterColumnIndex + 1, newFieldStruct );

        internalTableMigrationWithPossibleRename( tableName, oldStructure, newStructure, null, null );
    }

    /// <summary>
    /// Throws if the column is unknown; otherwise it removes the column from the copy and lets the
    /// base migration rebuild the table from the old and new structures.
    /// </summary>
    public override void DropColumn( string tableName, string columnName )
    {
        TableStructure oldStructure = GetTableStructure( tableName );
        TableStructure newStructure = GetTableStructure( tableName );

        FieldStructure f = newStructure.FindField( columnName );
        if( f == null )
            throw new Exception( "DropColumn: Column '" + columnName + "' not found in structure of table '" + tableName + "'" );

        newStructure.Fields.Remove( f );

        internalTableMigrationWithPossibleRename( tableName, oldStructure, newStructure, null, null );
    }

    /// <summary>
    /// Both structures are identical here; the rename is carried only by colName and newName passed
    /// to the migration.
    /// </summary>
    public override void RenameColumn( string tableName, string colName, string newName )
    {
        TableStructure oldStructure = GetTableStructure( tableName );
        TableStructure newStructure = GetTableStructure( tableName );

        base.internalTableMigrationWithPossibleRename( tableName, oldStructure, newStructure, colName, newName );
    }

    #endregion

    #region Column types

    /// <summary>
    /// Maps the four supported types back to SQL: String becomes char(len), and Numeric becomes int
    /// without decimals or decimal(len,decimals) with them, e.g. 12,2 gives decimal(12,2). Any
    /// other type throws. Read back through getFieldType, "int" gets the default length 15.
    /// </summary>
    protected override string getDbColumnType( FieldType type, int len, int decimals )
    {
        if( type == FieldType.String )
            return "char(" + Cv.ToString( len ) + ")";

        if( type == FieldType.Numeric )
        {
            if( decimals == 0 )
                return "int";

            return "decimal(" + len + "," + decimals + ")";
        }

        if( type == FieldType.Date )
            return "date";

        if( type == FieldType.Blob )
            return "blob";

        throw new Exception( "FieldInfo: unknown type '" + type + "'" );
    }

    /// <summary>
    /// Parses database-specific column type string and returns fieldstructure type in len and decimal
    /// </summary>
    protected override void getFieldType( string dbColumnType, ref FieldType type, ref int len, ref int decimals )
    {
        // Outputs are reset first, so a throw below leaves them at None/0 rather than at the
        // caller's values.
        type = FieldType.None;
        len = 0;
        decimals = 0;

        if( dbColumnType == null || dbColumnType.Length == 0 )
            throw new Exception( "getFieldType(): Column type cannot be empty" );

        // Lower-cased so that "VARCHAR(40)" and "varchar(40)" parse alike.
        dbColumnType = dbColumnType.ToLower();

        // Get length limits
        int leftParenthesisPos = dbColumnType.IndexOf( '(' );
        if( leftParenthesisPos != -1 )
        {
            // Takes everything after the first '(' and trims trailing ')', e.g. "decimal(12,2)"
            // gives "12,2", hence len 12 and decimals 2.
            string sublen = dbColumnType.Substring( leftParenthesisPos + 1 ).TrimEnd( ')' );

            int commaPos = sublen.IndexOf( ',' );
            if( commaPos != -1 ) // "DECIMAL(12,2)"
            {
                len = Cv.ToInteger( sublen.Substring( 0, commaPos ) );
                decimals = Cv.ToInteger( sublen.Substring( commaPos + 1 ) );
            }
            else // "INT(11)"
            {
                len = Cv.ToInteger( sublen );
                decimals = 0;
            }

            // Kick out length from column
            dbColumnType = dbColumnType.Substring( 0, leftParenthesisPos );
        }

        // Supported datatypes : http://www.sqlite.org/datatype3.html
        int defaultMaxLen = 0;

        // This rule is by emulating MySQL
        if( dbColumnType.Contains( "char" ) || dbColumnType.Contains( "text" ) )
        {
            // Matching is by substring, so "varchar", "nchar" and "text" all map to String; the
            // checks run in order and the first matching group wins.
            type = FieldType.String;
            defaultMaxLen = 10;
        }

        else if( dbColumnType.Contains( "int" ) || dbColumnType.Contains( "decimal" ) || dbColumnType.Contains( "real" ) || dbColumnType.Contains( "float" ) || dbColumnType.Contains( "double" ) )
        {
            // Covers names such as "integer", "bigint", "real" and "double"; floating types get
            // decimals 0 unless the declaration states them in parentheses.
            type = FieldType.Numeric;
            defaultMaxLen = 15;
        }

        else if( dbColumnType == "date" )
        {
            // Date and blob need exact names once the length part is removed.
            type = FieldType.Date;
            defaultMaxLen = 10;
        }

        else if( dbColumnType == "blob" )
        {
            type = FieldType.Blob;
            defaultMaxLen = 1000000000;
        }

        else
        {
            throw new Exception( "Unknown SQLite column type: " + dbColumnType );
        }

        // A declared length wins; without one the type's default is used, e.g. "text" gets 10 and
        // "integer" 15.
        if( len == 0 )
            len = defaultMaxLen;
    }

    #endregion

    #region ExecuteXXX

    /// <summary>
    /// Logs the statement, then either the affected row count or the full exception before
    /// rethrowing it.
    /// </summary>
    public override void ExecuteNonQuery( string command )
    {
        QuarofenLog.Info( command );
        SQLiteCommand q = new SQLiteCommand( command, sqliteDbFile );
        int rowsAffected = 0;
        try
        {
            rowsAffected = q.ExecuteNonQuery();
        }
        catch( Exception exc )
        {
            QuarofenLog.Error( exc.ToString() );
            throw exc;
        }

        QuarofenLog.Debug( "--> " + rowsAffected + " rows affected" );
    }

    /// <summary>
    /// Returns the first column of the first row, or null when there is no row, and logs the value
    /// with its runtime type, e.g. "--&gt; 3 (System.Int64)".
    /// </summary>
    public override object ExecuteScalar( string query )
    {
        QuarofenLog.Info( query );
        SQLiteCommand q = new SQLiteCommand( query, sqliteDbFile );
        object res = null;
        try
        {
            res = q.ExecuteScalar();
        }
        catch( Exception exc )
        {
            QuarofenLog.Error( exc.ToString() );
            throw exc;
        }

        QuarofenLog.Info( "--> " + ( res == null ? "(null)" : res.ToString() + " (" + res.GetType().ToString() + ")" ) );
        return res;
    }

    /// <summary>
    /// Clears the list, then adds one factory-built object per row while the reader sits on it; a
    /// factory exception stops the load and leaves the rows added so far.
    /// </summary>
    public override void ExecuteQuery( string query, IDataReaderLoadableFactory factory, IList list )
    {
        list.Clear();
        ExecuteQuery( query,
            delegate( System.Data.IDataReader reader )
            {
                object model = factory.CreateAndLoad( reader );
                list.Add( model );
            }
        );
    }

    /// <summary>
    /// Calls handler once per row, and closes the reader in finally even when the handler throws.
    /// Timing is then logged, e.g. 250 rows in 500 ms give 0.50 secs and 2 msecs/record; 0 rows
    /// give 0 instead of dividing by zero, and integer division truncates, so 7 rows in 20 ms give
    /// 2.
    /// </summary>
    public override void ExecuteQuery( string query, DatabaseDataRowHandler handler )
    {
        QuarofenLog.Info( query );

        Stopwatch sw = new Stopwatch();
        sw.Start();

        SQLiteCommand q = new SQLiteCommand( query, sqliteDbFile );
        SQLiteDataReader reader;
        try
        {
            reader = q.ExecuteReader();
        }
        catch( Exception exc )
        {
            QuarofenLog.Error( exc.ToString() );
            throw exc;
        }

        int rowsLoaded = 0;

        try
        {
            while( reader.Read() )
            {
                handler( reader );
                rowsLoaded++;
            }
        }
        catch( Exception exc )
        {
            QuarofenLog.Error( exc.ToString() );
            throw exc;
        }
        finally
        {
            reader.Close();
        }

        sw.Stop();
        decimal totalSeconds = ((decimal)sw.ElapsedMilliseconds) / 1000;
        int msecsPerRecord = rowsLoaded == 0 ? 0 : ( int )( sw.ElapsedMilliseconds / rowsLoaded );

        QuarofenLog.Info( "--> " + rowsLoaded + " rows" );
        QuarofenLog.Verbose( "Total " + Cv.ToString( totalSeconds, 2 ) + " secs, " + msecsPerRecord + " msecs/record" );
    }

    /// <summary>
    /// The criteria overloads render SQL with this driver as formatter and reuse the string
    /// overloads, so logging and reader handling stay in one place.
    /// </summary>
    public override void ExecuteQuery( DbCriteria.Criteria criteria, IDataReaderLoadableFactory factory, IList list )
    {
        ExecuteQuery( criteria.ToSelectQuery( this ), factory, list );
    }

    public override void ExecuteQuery( DbCriteria.Criteria criteria, DatabaseDataRowHandler handler )
    {
        ExecuteQuery( criteria.ToSelectQuery( this ), handler );
    }

    public override object ExecuteScalar( DbCriteria.Criteria criteria )
    {
        return ExecuteScalar( criteria.ToSelectQuery( this ) );
    }

    #endregion

    #region Transactions

    /// <summary>
    /// Only one transaction at a time: a second begin throws instead of nesting. SQLite
    /// transactions belong to the connection, so statements issued through sqliteDbFile afterwards
    /// take part in it.
    /// </summary>
    protected override void onBeginTransaction()
    {
        if( transaction != null )
            throw new Exception( "Transaction already started" );

        QuarofenLog.Info( "Beginning Transaction" );
        transaction = sqliteDbFile.BeginTransaction();
    }

    /// <summary>
    /// Clears the field after committing so that a new transaction can begin; if Commit throws, the
    /// field stays set.
    /// </summary>
    protected override void onCommitTransaction()
    {
        if( transaction == null )
            throw new Exception( "COMMIT without present transaction" );

        QuarofenLog.Info( "Committing Transaction" );
        transaction.Commit();
        transaction = null;
    }

    protected override void onRollbackTransaction()
    {
        if( transaction == null )
            throw new Exception( "ROLLBACK without present transaction" );

        QuarofenLog.Info( "Rolling Back Transaction" );
        transaction.Rollback();
        transaction = null;
    }

    #endregion

    #region Query writing

    /// <summary>
    /// Builds a quoted LIKE literal. Quotes are always doubled; backslash, % and _ are escaped and
    /// an ESCAPE clause appended only when the input held % or _. Wildcards added afterwards stay
    /// active, e.g. "50%" with percent_at_end gives '50\%%' ESCAPE '\'.
    /// </summary>
    public override string EscapeLike( string like, bool percent_in_front, bool percent_at_end, bool star_is_percent )
    {
        // Escape quotes, percents etc.
        bool wildcards = like.IndexOf( "%" ) != -1 || ( like.IndexOf( "_" ) != -1 );

        like = like.Replace( "'", "''" );

        if( wildcards )
        {
            like = like.Replace( "\\", "\\\\" );
            like = like.Replace( "%", "\\%" );
            like = like.Replace( "_", "\\_" );
        }

        // Surround with %
        if( percent_in_front )
            like = "%" + like;

        if( percent_at_end )
            like = like + "%";

        // Turn '*' into "%"
        if( star_is_percent )
            like = like.Replace( "*", "%" );

        // Put quotes around
        like = "'" + like + "'";

        // Need to escape wildcards?
        if( wildcards )
            like = like + " ESCAPE '\\'";

        return like;
    }

    public override string GenerateLikeCondition( string fieldName, string text, bool percentInFront, bool percentAtEnd )
    {
        // Applies GRSORT to the column and GrSortComparer.Convert to the text, so both sides are
        // compared in the same converted form; '*' is not turned into a wildcard here.
        return "GRSORT(`" + fieldName + "`) LIKE " + EscapeLike( GrSortComparer.Convert( text ), percentInFront, percentAtEnd, false );
    }

    public override string GenerateConcatenationExpression( params string[] expressions )
    {
        // SQLite concatenates with ||, e.g. ("a", "b") gives "a || b".
        return string.Join( " || ", expressions );
    }

    #endregion

    #region DbCriteria.IValueFormatter Members

    /// <summary>
    /// Doubles each single quote and wraps the result in quotes, e.g. it's becomes 'it''s'.
    /// </summary>
    public override string FormatString( string str )
    {
        // Sqlite seems to have escape sequences of a single quote '
        str = str.Replace( "'", "''" );
        return "'" + str + "'";
    }

    #endregion

} // class

} // namespace

/*
 * Implements the project's database driver for MySQL and MariaDB servers through the MySql.Data
 * client, covering connection setup, database and table management, schema reading and writing,
 * query execution, transactions and SQL literal escaping. Connect opens the single mysqlConnection
 * that every other member runs its commands on, and onOpenDatabase then selects a database with
 * USE. Schema readers pull SHOW output through ExecuteQuery into ModelList rows and turn server
 * type strings into FieldType values with getFieldType, while the creators map back with
 * getDbColumnType. Connect must run first, and TableExists, which GetUserVersion and
 * SetUserVersion call, also needs an open database because it dereferences databaseName. The
 * connection string registers MySqlCollationsInterceptor, which replaces the client's collation
 * query while the connection opens.
 */
using EvriRio.DAL.DbCriteria;
using MySql.Data.MySqlClient;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace EvriRio.DAL
{
    /// <summary>
    /// Also serves as the IValueFormatter handed to Criteria.ToSelectQuery, so literals in
    /// criteria-built SQL go through FormatString and EscapeLike below.
    /// </summary>
    public class MySqlDriver : DatabaseDriver, IValueFormatter {
        /// <summary>
        /// Created by Connect and set back to null by Disconnect; every command in the class runs
        /// on this one connection, so each reader is closed before the next command starts.
        /// </summary>
        MySqlConnection mysqlConnection;
        /// <summary>
        /// Holds at most one open transaction; non-null means a transaction has begun and not yet
        /// been committed or rolled back.
        /// </summary>
        MySqlTransaction transaction;

        public MySqlDriver(ConnectionPoint connection) : base(connection) { }

        #region Basic

        /// <summary>
        /// Calling Connect on a driver that is already connected first closes the old connection,
        /// so there is never more than one open.
        /// </summary>
        public override void Connect() {
            if (mysqlConnection != null)
                Disconnect();

            // The commandinterceptors entry names the type and assembly of
            // MySqlCollationsInterceptor below, so the client loads it for every command on this
            // connection, including the ones it runs while opening.
            string connectionstr = String.Format(
                "server={0};user={1};password={2};charset=utf8;allow zero datetime=true;commandinterceptors=EvriRio.DAL.MySqlCollationsInterceptor,EvriRio",
                connection.HostAddress,
                connection.HostUsername,
                connection.HostPassword
            );

            QuarofenLog.Info(String.Format("Connecting to {0}, username {1}",
                connection.HostAddress,
                connection.HostUsername
            ));

            mysqlConnection = new MySqlConnection(connectionstr);
            // The connection must be open before the session queries below; version is the
            // base-class field filled from the server's VERSION() string.
            mysqlConnection.Open();

            version = Cv.ToString(ExecuteScalar("SELECT VERSION()"));
            var sql_mode = Cv.ToString(ExecuteScalar("SELECT @@sql_mode"));
            // An empty sql_mode turns off strict mode and NO_BACKSLASH_ESCAPES for this session,
            // so the backslash escapes written by EscapeLike and FormatString are read as escapes.
            ExecuteNonQuery("SET SESSION sql_mode = ''");
            ExecuteNonQuery("SET NAMES utf8");
        }

        /// <summary>
        /// Does nothing when already disconnected, so it can be called more than once.
        /// </summary>
        public override void Disconnect() {
            if (mysqlConnection != null) {
                QuarofenLog.Info($"Disconnecting from {connection.HostAddress}");
                mysqlConnection.Close();
                mysqlConnection = null;
            }
        }

        /// <summary>
        /// Fills rows with one model per server variable and describes two grid columns, the
        /// variable name and its value, for displaying them.
        /// </summary>
        public override void GetDatabaseGeneralInfo(ModelList rows, QuarofenGridColumnCollection cols) {
            ExecuteQuery("SHOW VARIABLES", ModelBase.DefaultFactory, rows);
            cols.Add(new QuarofenGridColumn("Variable_name", "Μεταβλητή", 40, -1, HorizontalAlignment.Left));
            cols.Add(new QuarofenGridColumn("Value", "Τιμή", 40, -1, HorizontalAlignment.Left));
        }
        #endregion

        #region Database
        /// <summary>
        /// Returns 0 both when the _user_version table is missing and when it has no rows.
        /// </summary>
        public override int GetUserVersion() {
            if (!TableExists("_user_version"))
                return 0;

            int version = 0;
            QuarofenLog.Info($"SELECT version FROM _user_version");
            // Reads only the first row, and the reader is closed before returning so the
            // connection can take the next command.
            var reader = new MySqlCommand("SELECT version FROM _user_version", mysqlConnection).ExecuteReader();
            if (reader.Read()) {
                version = reader.GetInt32(0);
            }
            reader.Close();
            return version;
        }

        /// <summary>
        /// Creates the table and its single row on first use; afterwards the row count decides
        /// between INSERT and UPDATE, so the table keeps one row once it has one.
        /// </summary>
        public override void SetUserVersion(int version) {
            if (!TableExists("_user_version")) {
                new MySqlCommand("CREATE TABLE _user_version (version int)", mysqlConnection).ExecuteNonQuery();
                new MySqlCommand("INSERT INTO _user_version (version) VALUES (" + version + ")", mysqlConnection).ExecuteNonQuery();
            } else {
                string query = "SELECT COUNT(*) FROM _user_version";
                var reader = new MySqlCommand(query, mysqlConnection).ExecuteReader();
                int count = 0;
                if (reader.Read()) {
                    count = reader.GetInt32(0);
                }
                reader.Close();

                if (count == 0) {
                    query = "INSERT INTO _user_version (version) VALUES (" + version + ")";
                } else {
                    // The UPDATE has no WHERE clause and sets every row to the same version.
                    query = "UPDATE _user_version SET version = " + version;
                }

                new MySqlCommand(query, mysqlConnection).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Lists only the databases whose names begin with the configured prefix and that
        /// DatabaseName can parse.
        /// </summary>
        public override List<DatabaseName> GetDatabases() {
            List<DatabaseName> dbNames = new List<DatabaseName>();

            // The prefix is escaped and given a trailing %, so a prefix such as ab_ becomes the
            // pattern 'ab\_%' and its underscore matches only itself; a null prefix becomes '%'
            // and lists every database.
            string query = "SHOW DATABASES LIKE " + EscapeLike(connection.DatabaseNamesPrefix ?? "", false, true, false);

            QuarofenLog.Info(query);
            var reader = new MySqlCommand(query, mysqlConnection).ExecuteReader();

            while (reader.Read()) {
                string dbNameStr = reader.GetString(0);
                DatabaseName dbName = new DatabaseName();
                // Names that ParseDbName rejects, whether it returns false or throws, are skipped
                // rather than stopping the listing.
                try {
                    if (!dbName.ParseDbName(connection.DatabaseNamesPrefix, dbNameStr))
                        continue;
                } catch {
                    continue;
                }
                dbNames.Add(dbName);
            }
            reader.Close();
            return dbNames;
        }

        /// <summary>
        /// With no wildcards added and % and _ escaped, the LIKE pattern only matches the exact
        /// prefixed name, so any returned row means the database exists.
        /// </summary>
        public override bool DatabaseExists(DatabaseName name) {
            string dbName = name.GetDbName(connection.DatabaseNamesPrefix);

            string query = "SHOW DATABASES LIKE " + EscapeLike(dbName ?? "", false, false, false);

            QuarofenLog.Info(query);
            var reader = new MySqlCommand(query, mysqlConnection).ExecuteReader();

            int count = 0;
            while (reader.Read()) {
                count++;
            }
            reader.Close();

            return count > 0;
        }

        public override void CreateDatabase(DatabaseName name) {
            string dbName = name.GetDbName(connection.DatabaseNamesPrefix);

            // quoteName backtick-quotes the prefixed name, and the new database is created with
            // utf8 and the utf8_unicode_ci collation.
            string query = "CREATE DATABASE " + quoteName(dbName) + " CHARACTER SET utf8 COLLATE utf8_unicode_ci";
            QuarofenLog.Info(query);
            new MySqlCommand(query, mysqlConnection).ExecuteNonQuery();
        }

        public override void DropDatabase(DatabaseName name) {
            string dbName = name.GetDbName(connection.DatabaseNamesPrefix);
            new MySqlCommand("DROP DATABASE " + quoteName(dbName), mysqlConnection).ExecuteNonQuery();
        }

        /// <summary>
        /// Switches the connection's default database with USE, so later unqualified table names
        /// refer to it, and remembers the name for TableExists.
        /// </summary>
        protected override void onOpenDatabase(DatabaseName name) {
            string dbName = name.GetDbName(connection.DatabaseNamesPrefix);
            string query = "USE " + quoteName(dbName);
            QuarofenLog.Info(query);
            new MySqlCommand(query, mysqlConnection).ExecuteNonQuery();
            databaseName = name;
        }

        /// <summary>
        /// Only forgets the name; the server session stays on the last database chosen with USE.
        /// </summary>
        protected override void onCloseDatabase() {
            databaseName = null;
        }

        /// <summary>
        /// Lists the tables of the database last selected with USE, reading the first column of
        /// each SHOW TABLES row.
        /// </summary>
        public override List<string> GetTablesNames() {
            List<string> tableNames = new List<string>();

            string query = "SHOW TABLES";
            QuarofenLog.Info(query);

            var reader = new MySqlCommand(query, mysqlConnection).ExecuteReader();
            while (reader.Read()) {
                string tableName = reader.GetString(0);
                tableNames.Add(tableName);
            }
            reader.Close();
            return tableNames;
        }

        public override bool TableExists(string tableName) {
            string dbName = databaseName.GetDbName(connection.DatabaseNamesPrefix);

            // The table name is escaped so % and _ are literal, making this an exact-name check
            // against the current database.
            string query = "SHOW TABLES LIKE " + EscapeLike(tableName ?? "", false, false, false);

            QuarofenLog.Info(query);

            var reader = new MySqlCommand(query, mysqlConnection).ExecuteReader();

            int count = 0;
            while (reader.Read()) {
                count++;
            }
            reader.Close();

            return count > 0;
        }

        /// <summary>
        /// Builds a TableStructure from two server reports: SHOW COLUMNS gives the fields and their
        /// types, and SHOW INDEX gives the indexes.
        /// </summary>
        public override TableStructure GetTableStructure(string tableName) {
            TableStructure tableStruct = new TableStructure(tableName);

            var rows = new ModelList();

            ExecuteQuery("SHOW COLUMNS FROM " + quoteName(tableName), ModelBase.DefaultFactory, rows);
            foreach (ModelBase row in rows) {
                string columnName = row["Field"].ToString();
                string columnChess = row["Type"].ToString();

                FieldType columnFieldType = FieldType.None;
                int columnLen = 0;
                int columnDecimals = 0;

                // Throws for a type string getFieldType does not know, so a table with such a
                // column cannot be read here or by the methods that call this one.
                getFieldType(columnChess, ref columnFieldType, ref columnLen, ref columnDecimals);

                FieldStructure fieldStruct = new FieldStructure(columnName, columnFieldType, columnLen, columnDecimals);
                tableStruct.Fields.Add(fieldStruct);
            }

            // Reusing rows is possible because ExecuteQuery clears the list before loading the
            // index rows.
            ExecuteQuery("SHOW INDEX FROM " + quoteName(tableName), ModelBase.DefaultFactory, rows);
            // SHOW INDEX returns one row per indexed column, so the rows of a composite key are
            // gathered into one IndexStructure, its column names appended in the order the rows
            // arrive.
            foreach (ModelBase row in rows) {
                string indexName = row["Key_name"].ToString();
                // The server reports the primary key as PRIMARY; it is stored under the name pk
                // with Primary set, which is how PkeyIndex and the index methods below tell it
                // apart.
                bool indexPrimary = indexName == "PRIMARY";
                if (indexPrimary)
                    indexName = "pk";

                IndexStructure indexStruct = tableStruct.FindIndex(indexName);
                if (indexStruct == null) {
                    indexStruct = new IndexStructure();
                    indexStruct.Name = indexName;
                    indexStruct.Primary = indexPrimary;
                    tableStruct.Indexes.Add(indexStruct);
                }

                string columnName = row["Column_name"].ToString();
                indexStruct.FieldNames.Add(columnName);
            }

            return tableStruct;
        }

        /// <summary>
        /// Builds one CREATE TABLE IF NOT EXISTS statement with every field and the primary key but
        /// no other index; those come from CreateTableIndexes afterwards.
        /// </summary>
        public override string GetCreateTable(TableStructure tableStruct) {
            StringBuilder result = new StringBuilder();

            result.Append("CREATE TABLE IF NOT EXISTS `" + tableStruct.Name + "` (\r\n");
            for (int i = 0; i < tableStruct.Fields.Count; i++) {
                FieldStructure fieldStruct = tableStruct.Fields[i];
                result.Append("  `" + fieldStruct.Name + "` " + this.getDbColumnType(fieldStruct.Type, fieldStruct.Len, fieldStruct.Decimals));
                // Commas go between fields only; for fields a and b the text is `a` type, then a
                // new line, then `b` type, with no comma after the last.
                if (i < tableStruct.Fields.Count - 1)
                    result.Append(",\r\n");
            }

            // The primary key line begins with its own comma, as the last field line has none, and
            // lists the key columns in index order.
            if (tableStruct.PkeyIndex != null) {
                result.Append(",\r\n");
                result.Append("  PRIMARY KEY (`" + String.Join("`, `", tableStruct.PkeyIndex.FieldNames) + "`)\r\n");
            }

            result.Append(")");
            // MyISAM keeps the 65,535-byte row that the wide tables (settings) need; InnoDB,
            // MariaDB's default, stops at 8,126 bytes.
            result.Append(" ENGINE=MyISAM");
            // Character set and collation match those given to CREATE DATABASE.
            result.Append(" CHARACTER SET utf8");
            result.Append(" COLLATE utf8_unicode_ci");

            return result.ToString();
        }

        public override void CreateTable(TableStructure tableStruct) {
            string sql = this.GetCreateTable(tableStruct);
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Primary indexes are skipped because GetCreateTable already wrote the primary key into
        /// the table; each other index gets one CREATE INDEX over its columns in order.
        /// </summary>
        public override void CreateTableIndexes(TableStructure tableStruct) {
            foreach (IndexStructure indexStruct in tableStruct.Indexes) {
                if (!indexStruct.Primary)
                    ExecuteNonQuery("CREATE INDEX `" + indexStruct.Name + "` ON `" + tableStruct.Name + "` (`" + String.Join("`, `", indexStruct.FieldNames) + "`)");
            }
        }

        public override void DropTableIndexes(string tableName) {
            // Index names are read from the live table, so only indexes that currently exist are
            // dropped, and the primary key is kept.
            TableStructure tableStruct = this.GetTableStructure(tableName);

            foreach (IndexStructure indexStruct in tableStruct.Indexes) {
                if (!indexStruct.Primary)
                    ExecuteNonQuery("DROP INDEX `" + indexStruct.Name + "` ON `" + tableName + "`");
            }
        }

        public override void AddColumn(string tableName, FieldStructure newFieldStruct, string afterColumn = null) {
            TableStructure tableStruct = this.GetTableStructure(tableName);

            // The column type comes from getDbColumnType; when afterColumn is null the server
            // appends the column at the end of the table.
            string sql = "ALTER TABLE `" + tableName + "` ADD COLUMN `" + newFieldStruct.Name + "` " + this.getDbColumnType(newFieldStruct.Type, newFieldStruct.Len, newFieldStruct.Decimals);
            if (afterColumn != null)
                sql += " AFTER `" + afterColumn + "`";

            ExecuteNonQuery(sql);
        }

        public override void DropColumn(string tableName, string columnName) {
            // The field must exist in the live structure; otherwise an exception naming the column
            // and table is thrown before any ALTER runs.
            TableStructure tableStruct = this.GetTableStructure(tableName);
            FieldStructure fieldStruct = tableStruct.FindField(columnName);
            if (fieldStruct == null)
                throw new Exception("Field '" + columnName + "' not found in table '" + tableName + "'");

            string sql = "ALTER TABLE `" + tableName + "` DROP COLUMN `" + columnName + "` ";
            ExecuteNonQuery(sql);
        }

        public override void RenameColumn(string tableName, string colName, string newName) {
            TableStructure tableStruct = this.GetTableStructure(tableName);
            FieldStructure fieldStruct = tableStruct.FindField(colName);
            if (fieldStruct == null)
                throw new Exception("Field '" + colName + "' not found in table '" + tableName + "'");

            // CHANGE COLUMN needs the full column type, which is read as reported by the server.
            // Other attributes, such as defaults or nullability, are not carried over.
            var typeRows = new ModelList();
            // The LIKE pattern has no wildcards, so it returns at most the one column with that
            // exact name.
            ExecuteQuery("SHOW COLUMNS FROM " + quoteName(tableName) + " LIKE " + EscapeLike(colName, false, false, false), ModelBase.DefaultFactory, typeRows);
            // If the server returns no row, the type is rebuilt from the parsed FieldStructure
            // instead.
            string columnType = typeRows.Count > 0 ? ((ModelBase)typeRows[0])["Type"].ToString() : getDbColumnType(fieldStruct.Type, fieldStruct.Len, fieldStruct.Decimals);
            string sql = "ALTER TABLE `" + tableName + "` CHANGE COLUMN `" + colName + "` `" + newName + "` " + columnType;
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Maps a FieldType and size to a MySQL column type: String of length 100 gives
        /// VARCHAR(100), 300 gives TEXT and 20000 gives LONGTEXT; Numeric of length 12 with 2
        /// decimals gives DECIMAL(12,2) and with 0 decimals always BIGINT whatever the length; Date
        /// gives DATE and Blob LONGBLOB. Any other type throws.
        /// </summary>
        protected override string getDbColumnType(FieldType type, int len, int decimals) {
            if (type == FieldType.String) {
                if (len < 256)
                    return "VARCHAR(" + Cv.ToString(len) + ")";
                else if (len < 16384)
                    return "TEXT";
                else return "LONGTEXT";
            } else if (type == FieldType.Numeric) {
                if (decimals == 0)
                    return "BIGINT";
                else return "DECIMAL(" + len + "," + decimals + ")";
            } else if (type == FieldType.Date) {
                return "DATE";
            } else if (type == FieldType.Blob) {
                return "LONGBLOB";
            }

            throw new Exception("FieldInfo: unknown type '" + type + "'");
        }

        /// <summary>
        /// Parses a server type string into FieldType, length and decimals; a null or empty string
        /// leaves None, 0 and 0. For example decimal(12,2) unsigned gives Numeric, 12 and 2, and
        /// varchar(40) gives String and 40.
        /// </summary>
        protected override void getFieldType(string dbColumnType, ref FieldType type, ref int len, ref int decimals) {
            type = FieldType.None;
            len = 0;
            decimals = 0;
            if (dbColumnType == null || dbColumnType.Length == 0)
                return;

            // Lowercasing lets upper-case type names from the server match the comparisons below.
            dbColumnType = dbColumnType.ToLower().Replace(" unsigned", "");

            int pos = dbColumnType.IndexOf('(');
            if (pos != -1) {
                // Only the trailing ) is stripped. The " unsigned" attribute was removed above.
                string clenstr = dbColumnType.Substring(pos + 1).TrimEnd(new char[] { ')' });
                dbColumnType = dbColumnType.Substring(0, pos);
                // A comma splits length from decimals, as in 12,2; without one the whole text is
                // the length and decimals stay 0.
                int posc = clenstr.IndexOf(',');
                if (posc != -1) {
                    len = Cv.ToInteger(clenstr.Substring(0, posc));
                    decimals = Cv.ToInteger(clenstr.Substring(posc + 1));
                } else {
                    len = Cv.ToInteger(clenstr);
                    decimals = 0;
                }
            }

            // Each recognised base type sets a default length, used only when the string gave none
            // or gave 0; for example text gives String with length 65535, and int gives Numeric
            // with length 10.
            int defaultLen = 0;

            if (dbColumnType == "tinyint") {
                type = FieldType.Numeric;
                defaultLen = 3;
            } else if (dbColumnType == "smallint") {
                type = FieldType.Numeric;
                defaultLen = 5;
            } else if (dbColumnType == "mediumint") {
                type = FieldType.Numeric;
                defaultLen = 7;
            } else if (dbColumnType == "int" ||
                       dbColumnType == "integer") {
                type = FieldType.Numeric;
                defaultLen = 10;
            } else if (dbColumnType == "bigint") {
                type = FieldType.Numeric;
                defaultLen = 19;
            } else if (dbColumnType == "decimal" ||
                       dbColumnType == "numeric") {
                type = FieldType.Numeric;
                defaultLen = 10;
            } else if (dbColumnType == "float" ||
                       dbColumnType == "double") {
                type = FieldType.Numeric;
                defaultLen = 10;
            } else if (dbColumnType == "bit") {
                type = FieldType.Numeric;
                defaultLen = 1;
            }

            else if (dbColumnType == "date") {
                type = FieldType.Date;
                defaultLen = 10;
            } else if (dbColumnType == "datetime" ||
                       dbColumnType == "timestamp") {
                type = FieldType.Date;
                defaultLen = 19;
            } else if (dbColumnType == "time") {
                type = FieldType.Date;
                defaultLen = 8;
            } else if (dbColumnType == "year") {
                type = FieldType.Date;
                defaultLen = 4;
            }

            else if (dbColumnType == "char" ||
                     dbColumnType == "varchar" ||
                     dbColumnType == "binary" ||
                     dbColumnType == "varbinary") {
                type = FieldType.String;
                defaultLen = 10;
            } else if (dbColumnType == "tinytext") {
                type = FieldType.String;
                defaultLen = 255;
            } else if (dbColumnType == "text") {
                type = FieldType.String;
                defaultLen = 65535;
            } else if (dbColumnType == "mediumtext") {
                type = FieldType.String;
                defaultLen = 16777216;
            } else if (dbColumnType == "longtext") {
                type = FieldType.String;
                defaultLen = int.MaxValue;
            } else if (dbColumnType == "tinyblob") {
                type = FieldType.Blob;
                defaultLen = 255;
            } else if (dbColumnType == "blob") {
                type = FieldType.Blob;
                defaultLen = 65535;
            } else if (dbColumnType == "mediumblob") {
                type = FieldType.Blob;
                defaultLen = 16777216;
            } else if (dbColumnType == "longblob") {
                type = FieldType.Blob;
                defaultLen = int.MaxValue;
            }

            else if (dbColumnType == "enum") {
                type = FieldType.String;
                defaultLen = 10;
            } else if (dbColumnType == "set") {
                type = FieldType.String;
                defaultLen = 10;
            } else
                throw new Exception("Unknown MySQL column type: " + dbColumnType);

            // An explicit length wins over the default: int(11) keeps 11, while a bare int gets
            // 10.
            if (len == 0)
                len = defaultLen;
        }
        #endregion

        #region Data
        /// <summary>
        /// Logs the command, runs it, logs the affected row count at debug level and logs and
        /// rethrows any failure.
        /// </summary>
        public override void ExecuteNonQuery(string command) {
            QuarofenLog.Info(command);
            var cmd = new MySqlCommand(command, mysqlConnection);
            int rowsAffected = 0;
            try {
                rowsAffected = cmd.ExecuteNonQuery();
            } catch (Exception ex) {
                QuarofenLog.Error(ex.ToString());
                throw ex;
            }
            QuarofenLog.Debug("--> " + rowsAffected + " rows affected");
        }

        /// <summary>
        /// Returns the first column of the first row as the client gives it; the debug log shows
        /// the value and its runtime type, or (null).
        /// </summary>
        public override object ExecuteScalar(string query) {
            QuarofenLog.Info(query);
            var cmd = new MySqlCommand(query, mysqlConnection);
            object data = null;
            try {
                data = cmd.ExecuteScalar();
            } catch (Exception ex) {
                QuarofenLog.Error(ex.ToString());
                throw ex;
            }
            QuarofenLog.Debug("--> " + (data == null ? "(null)" : data.ToString() + " (" + data.GetType().ToString() + ")"));
            return data;
        }

        /// <summary>
        /// Clears the list first, so it holds only this query's results; the factory builds and
        /// loads one object per row, in row order.
        /// </summary>
        public override void ExecuteQuery(string query, IDataReaderLoadableFactory factory, IList list) {
            list.Clear();
            ExecuteQuery(query, new DatabaseDataRowHandler((reader) => {
                object model = factory.CreateAndLoad(reader);
                list.Add(model);
            }));
        }

        /// <summary>
        /// Runs the query and calls the handler once per row while the reader is open, then logs
        /// the row count and timing.
        /// </summary>
        public override void ExecuteQuery(string query, DatabaseDataRowHandler handler) {
            QuarofenLog.Info(query);

            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();

            var cmd = new MySqlCommand(query, mysqlConnection);
            MySqlDataReader reader;
            try {
                reader = cmd.ExecuteReader();
            } catch (Exception ex) {
                QuarofenLog.Error(ex.ToString());
                throw ex;
            }

            int rowCount = 0;
            try {
                while (reader.Read()) {
                    handler(reader);
                    rowCount++;
                }
            } catch (Exception ex) {
                QuarofenLog.Error(ex.ToString());
                throw ex;
            } finally {
                // Closing in finally frees the connection even when a handler throws, so later
                // commands on the shared connection can still run.
                reader.Close();
            }

            stopWatch.Stop();

            // For 2500 ms over 1000 rows this logs 2.50 secs and 2 msecs/record, since the
            // per-record figure uses integer division; zero rows log 0 rather than dividing by
            // zero.
            decimal totalSeconds = (decimal)stopWatch.ElapsedMilliseconds / 1000m;
            int msecsPerRec = rowCount == 0 ? 0 : (int)(stopWatch.ElapsedMilliseconds / rowCount);

            QuarofenLog.Debug("--> " + rowCount + " rows");
            QuarofenLog.Verbose("Total " + Cv.ToString(totalSeconds, 2) + " secs, " + msecsPerRec + " msecs/record");
        }

        /// <summary>
        /// The criteria overloads pass this driver to ToSelectQuery and run the SQL it returns
        /// through the string overloads above.
        /// </summary>
        public override void ExecuteQuery(Criteria criteria, IDataReaderLoadableFactory factory, IList list) {
            this.ExecuteQuery(criteria.ToSelectQuery(this), factory, list);
        }

        public override void ExecuteQuery(Criteria criteria, DatabaseDataRowHandler handler) {
            this.ExecuteQuery(criteria.ToSelectQuery(this), handler);
        }

        public virtual object ExecuteScalar(Criteria criteria) {
            return this.ExecuteScalar(criteria.ToSelectQuery(this));
        }
        #endregion

        #region Transaction
        /// <summary>
        /// Only one transaction at a time: beginning a second before commit or rollback throws.
        /// </summary>
        protected override void onBeginTransaction() {
            if (transaction != null)
                throw new Exception("Transaction already started");
            QuarofenLog.Info("Begining Transaction");
            transaction = mysqlConnection.BeginTransaction();
        }

        protected override void onCommitTransaction() {
            if (transaction == null)
                throw new Exception("COMMIT without present transaction");
            QuarofenLog.Info("Committing Transaction");
            // Clearing the field after commit or rollback lets the next onBeginTransaction start a
            // new transaction.
            transaction.Commit();
            transaction = null;
        }

        /// <summary>
        /// Throws if no transaction is open, and clears the field after the rollback in the same
        /// way as commit.
        /// </summary>
        protected override void onRollbackTransaction() {
            if (transaction == null)
                throw new Exception("ROLLBACK without present transaction");
            QuarofenLog.Info("Rolling Back Transaction");
            transaction.Rollback();
            transaction = null;
        }
        #endregion

        #region Utilities
 
        /// <summary>
        /// Turns text into a quoted LIKE literal: special characters are backslash-escaped first,
        /// then wildcards are added; for example a_b with percent_at_end gives 'a\_b%'.
        /// </summary>
        public override string EscapeLike(string like, bool percent_in_front, bool percent_at_end, bool star_is_percent) {
            // Backslashes are doubled first so the backslashes added by the later replacements are
            // not doubled again.
            like = like.Replace("\\", "\\\\");
            like = like.Replace("\0", "\\0");
            like = like.Replace("\r", "\\r");
            like = like.Replace("\n", "\\n");
            like = like.Replace("%", "\\%");
            like = like.Replace("_", "\\_");
            like = like.Replace("'", "\\'");

            // The % signs added here come after escaping, so they stay active wildcards, while any
            // % in the input stays literal.
            if (percent_in_front)
                like = "%" + like;
            if (percent_at_end)
                like = like + "%";
            // An asterisk is never escaped, so with star_is_percent the input ab* becomes 'ab%'
            // and acts as a wildcard.
            if (star_is_percent)
                like = like.Replace("*", "%");

            like = "'" + like + "'";

            return like;
        }

        /// <summary>
        /// Produces a condition such as `name` LIKE 'x%', with the field name in backticks and the
        /// text escaped as a LIKE literal.
        /// </summary>
        public override string GenerateLikeCondition(string fieldName, string text, bool percentInFront, bool percentAtEnd) {
            return "`" + fieldName + "` LIKE " + this.EscapeLike(text, percentInFront, percentAtEnd, false);
        }

        /// <summary>
        /// Joins the expressions as given into a single CONCAT call; they are not quoted or escaped
        /// here.
        /// </summary>
        public override string GenerateConcatenationExpression(params string[] expressions) {
            return "CONCAT(" + string.Join(", ", expressions) + ")";
        }

        /// <summary>
        /// Returns the string as a quoted SQL literal; for example it's becomes 'it\'s', and line
        /// breaks become \r and \n escapes.
        /// </summary>
        public override string FormatString(string str) {
            // As in EscapeLike, backslashes are doubled first so the escapes added below are not
            // doubled again.
            str = str.Replace("\\", "\\\\");
            str = str.Replace("\0", "\\0");
            str = str.Replace("'", "\\'");
            str = str.Replace("\"", "\\\"");
            str = str.Replace("\r", "\\r");
            str = str.Replace("\n", "\\n");
            return "'" + str + "'";
        }

        /// <summary>
        /// Quotes an identifier in backticks, doubling any backtick inside it, so my`db becomes
        /// `my``db`; null gives an empty quoted name.
        /// </summary>
        static string quoteName(string name) {
            return "`" + (name ?? "").Replace("`", "``") + "`";
        }
        #endregion
    }

    /// <summary>
    /// MariaDB 10.10 and later list collations with no Id (uca1400_*) and name utf8 "utf8mb3".
    /// MySql.Data 6.9 reads every row of SHOW COLLATION when it connects and knows neither, so
    /// that query is asked for the collations that have an Id, under the charset names it knows.
    /// </summary>
    public class MySqlCollationsInterceptor : BaseCommandInterceptor {
        /// <summary>
        /// Returning false lets every other command run unchanged; only the exact text SHOW
        /// COLLATION is replaced.
        /// </summary>
        public override bool ExecuteReader(string sql, CommandBehavior behavior, ref MySqlDataReader returnValue) {
            if (sql != "SHOW COLLATION")
                return false;
            // The columns are aliased to charset and id, and the reader is opened on the
            // interceptor's own active connection with the caller's CommandBehavior.
            returnValue = new MySqlCommand("SELECT REPLACE(CHARACTER_SET_NAME, 'utf8mb3', 'utf8') AS charset, ID AS id"
                + " FROM information_schema.COLLATIONS WHERE ID IS NOT NULL", ActiveConnection).ExecuteReader(behavior);
            // Returning true makes the client use returnValue as the result of the intercepted
            // command.
            return true;
        }
    }
}

/*
 * Exercises the database drivers end to end and provides the screen for maintaining the saved list
 * of connection points. Run builds one MySQL and one SQLite ConnectionPoint and passes each to
 * testConnection, which creates, lists and drops a throwaway database, then hands one listed
 * database to testDatabase for version and schema checks. Every failed expectation surfaces as a
 * thrown Exception. ConnectionsPointsForm loads connections from a file into a private FormModel
 * and shows them in a read-only grid bound to its Connections list. After each insert, edit or
 * delete it writes the whole list back to the file.
 */
#region Using Directives

using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using EvriRio.DataBinding;

#endregion

namespace EvriRio.DAL
{
	/// <summary>
	/// Holds only static members, and reports failures by throwing rather than by returning a
	/// value.
	/// </summary>
	public class Tests
	{
        /// <summary>
        /// Driver testing
        /// </summary>
        public static void Run()
        {
            // Test MySql connection
            ConnectionPoint mysqlConnection = new ConnectionPoint();
            mysqlConnection.Title = "Δοκιμή MySql";
            mysqlConnection.ConnectionType = ConnectionType.MySQL;
            mysqlConnection.HostAddress = "localhost";
            mysqlConnection.HostUsername = "root";
            mysqlConnection.HostPassword = "";
            mysqlConnection.DatabaseNamesPrefix = "quarofen_";

            // Test SQLite connection
            ConnectionPoint sqliteConnection = new ConnectionPoint();
            sqliteConnection.Title = "Δοκιμή SQLite";
            sqliteConnection.ConnectionType = ConnectionType.SQLite;
            // SQLite has no server, so only the folder matters: SqliteDriver.Connect replaces an
            // empty or "." path with the application startup folder and throws if the folder is
            // missing.
            sqliteConnection.FilesPath = @"C:\Users\SampleUser\Projects\QuarofenWin\_All_Debug";

            // The MySQL test runs first, and nothing here catches, so if it throws the SQLite test
            // is never reached.
            testConnection( mysqlConnection );
            testConnection( sqliteConnection );
        }

        private static void testConnection( ConnectionPoint connection )
        {
            QuarofenLog.Debug( "Testing connection " + connection.Title );

            DatabaseDriver driver = DatabaseDriver.Create( connection );
            driver.Connect();

            // The name's arguments are fixed, so every run targets the same database; that is why
            // a leftover from an earlier run is dropped first.
            DatabaseName fakeDb = new DatabaseName( "88", new Year( "99" ), "test" );

            // make sure test database doesnt exsit
            if( driver.DatabaseExists( fakeDb ) )
                driver.DropDatabase( fakeDb );

            // Create database
            driver.CreateDatabase( fakeDb );
            // For SQLite, CreateDatabase writes an empty file, so DatabaseExists sees the new
            // database at once.
            if( !driver.DatabaseExists( fakeDb ) )
                throw new Exception( "Newly created name does not exist" );

            // enumerate databases
            if( driver.GetDatabases().Count == 0 )
                throw new Exception( "Databases listing is empty!" );

            // Delete
            driver.DropDatabase( fakeDb );
                // if driver won't support thta it will throw an exception
            if( driver.DatabaseExists( fakeDb ) )
                throw new Exception( "Newly deleted name still exists" );


            // The list is re-read after the drop has been verified, so the throwaway database is
            // not picked below; the last entry is used, and for SQLite the list puts root-folder
            // files before files in subfolders.
            List<DatabaseName> databases = driver.GetDatabases();

            // Test first db
            if( databases.Count > 0 )
                testDatabase( driver, databases[ databases.Count - 1] );

            // close connection
            driver.Disconnect();
        }

        /// <summary>
        /// Requires at least one user table; on success the database is closed, but if any check
        /// throws it stays open.
        /// </summary>
        private static void testDatabase( DatabaseDriver driver, DatabaseName name )
        {
            QuarofenLog.Debug( "Testing database " + name.Name );

            // Open database
            driver.OpenDatabase( name );

            // Test system tables
            int v = driver.GetUserVersion();
            // This permanently changes the stored user_version of a real database, one step per
            // run, e.g. 4 becomes 5.
            driver.SetUserVersion( v + 1 );
            if( driver.GetUserVersion() != v + 1 )
                throw new Exception( "Should store the user version in database" );

            // Verify that enumeration of tables doesnt die
            List<string> tables = driver.GetTablesNames();
            if( tables.Count == 0 )
                throw new Exception( "User should create some tables for me to test" );

            // Verify that schema gathering works
            foreach( string tableName in tables )
            {
                // The result is discarded; the loop only checks that GetTableStructure can parse
                // every table's columns and indexes without throwing.
                TableStructure tableStruct = driver.GetTableStructure( tableName );
            }

            // close database
            driver.CloseDatabase();
        }

    } // class

    /// <summary>
    /// Form for editing available data link connections
    /// </summary>
    public class ConnectionsPointsForm : QuarofenForm
    {
        /// <summary>
        /// Every menu action indexes formModel.Connections by the grid's current row, so grid rows
        /// and list entries must stay in the same order.
        /// </summary>
        private FormModel formModel;
        /// <summary>
        /// Only handed to the grid; loading and saving use ConnectionManager's static methods
        /// instead.
        /// </summary>
        private ConnectionManager manager;
        private QuarofenGrid grid;

        public ConnectionsPointsForm( string filename )
        {
            formModel = new FormModel( filename );
            try
            {
                // Errors are swallowed so the form still opens; because Load clears before
                // reading, a failed load leaves an empty list.
                formModel.Load();
            }
            catch
            {
            }

            // drawScreen creates the grid that binds to "Connections", so it runs before Bind.
            drawScreen();
            ValidateEscape = true;
            Bind( formModel );
        }

        /// <summary>
        /// Load refills the same BindableList in place and Save writes it back, so the bound grid
        /// never has to be re-pointed at a new list.
        /// </summary>
        private class FormModel
        {
            public string Filename;
            private BindableList<ConnectionPoint> connections = new BindableList<ConnectionPoint>();

            public FormModel( string filename )
            {
                Filename = filename;
            }

            public BindableList<ConnectionPoint> Connections
            {
                get
                {
                    return connections;
                }
            }


            public void Load()
            {
                // Clearing first keeps a repeated Load from duplicating entries.
                Connections.Clear();
                List<ConnectionPoint> conns=ConnectionManager.LoadConnections( Filename );
                Connections.AddRange( conns );
            }

            public void Save()
            {
                ConnectionManager.SaveConnections( Connections.ToList(), Filename );
            }
        }

        private void drawScreen()
        {
            SetSize( 9, 60 );
            Text = "Συνδέσεις δεδομένων";

            // Setup columns
            QuarofenGridColumnCollection cols = new QuarofenGridColumnCollection();
            cols.Add( new QuarofenGridColumn( "Title", "Τίτλος", 30 ) );
            cols.Add( new QuarofenGridColumn( "ConnectionType", "Τύπος", 8 ) );
            cols.Add( new QuarofenGridColumn( "IsDefault", "Προεπιλογή", 8 ) );

            manager = new ConnectionManager();
            grid = Grid( 1, 1, 7, Cols, "Connections", cols, manager );
            // Read-only, so all changes go through the menu handlers, and each handler saves after
            // its change.
            grid.ReadOnly = true;

            // The order of these entries fixes the button indexes 0 to 3 that onMenuSelected maps
            // to insert, update, delete and test.
            string[] menus = new string[] { "Εισαγωγή", "Διόρθωση", "Διαγραφή", "Test" };
            ShowMenu( menus, 1, -1, -1 );
            grid.Focus();
        }

        protected override void onMenuSelected( QuarofenButton sender, int buttonIndex )
        {
            if( buttonIndex == 0 )
                onInsert();
            else if( buttonIndex == 1 )
                onUpdate();
            else if( buttonIndex == 2 )
                onDelete();
            else if( buttonIndex == 3 )
                onTest();
        }

        /// <summary>
        /// The new connection is titled with the next sequence number, e.g. with 2 existing entries
        /// it gets "#3". If the user cancels the editor, nothing is added or saved.
        /// </summary>
        private void onInsert()
        {
            ConnectionPoint conn = new ConnectionPoint();
            conn.Title = "Σύνδεση #" + ( formModel.Connections.Count + 1 );
            if( !conn.LetUserEditData( this ) )
                return;
            formModel.Connections.Add( conn );

            // Set as default?
            if( conn.IsDefault )
            {
                // At most one connection stays default: marking this one clears the flag on all
                // others, while unmarking it can leave the list with no default.
                foreach( ConnectionPoint cp in formModel.Connections )
                {
                    if( cp != conn )
                        cp.IsDefault = false;
                }
            }

            save();
        }

        private void onUpdate()
        {
            // Guards against an empty grid or no selection, where the row number is -1.
            if( grid.CurrentRowNo < 0 || grid.CurrentRowNo >= formModel.Connections.Count )
                return;

            ConnectionPoint conn=formModel.Connections[grid.CurrentRowNo];
            if( !conn.LetUserEditData( this ) )
                return;

            // Set as default?
            if( conn.IsDefault )
            {
                foreach( ConnectionPoint cp in formModel.Connections )
                {
                    if( cp != conn )
                        cp.IsDefault = false;
                }
            }

            save();
        }

        /// <summary>
        /// Deleting the default connection leaves none marked default.
        /// </summary>
        private void onDelete()
        {
            if( grid.CurrentRowNo < 0 || grid.CurrentRowNo >= formModel.Connections.Count )
                return;

            if( !Quest.Confirm( "Επιβεβαίωση διαγραφής;", this ) )
                return;

            formModel.Connections.RemoveAt( grid.CurrentRowNo );
            save();
        }

        /// <summary>
        /// Only checks that the driver can connect and disconnect; for SQLite that means the
        /// configured folder exists.
        /// </summary>
        private void onTest()
        {
            if( grid.CurrentRowNo < 0 || grid.CurrentRowNo >= formModel.Connections.Count )
                return;

            DatabaseDriver driver = DatabaseDriver.Create( formModel.Connections[ grid.CurrentRowNo ] );
            try
            {
                // When Connect throws, Disconnect is skipped because the catch returns straight
                // away.
                driver.Connect();
                driver.Disconnect();
            }
            catch( Exception exc )
            {
                Quest.Inform( "Σφάλμα:\r\n" + exc.Message, this );
                return;
            }

            Quest.Inform( "Η δοκιμή ήταν επιτυχής", this );
        }

        /// <summary>
        /// Failures are shown rather than thrown, so the in-memory list keeps the change even when
        /// the file was not written.
        /// </summary>
        private void save()
        {
            try
            {
                formModel.Save();
            }
            catch( Exception exc )
            {
                Quest.Inform( "Σφάλμα κατά την αποθήκευση:\r\n" + exc.Message, this );
            }
        }

    }


}

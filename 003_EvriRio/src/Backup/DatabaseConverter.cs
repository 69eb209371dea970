/*
 * Moves whole databases between a server and a directory of per-table files. ExportDatabase lists
 * the tables of the named database and hands each one to TableConverter.ExportTable.
 * ImportDatabase hands every file in the directory to TableConverter.ImportTable. Each method
 * creates its own driver from the stored ConnectionPoint, connects and opens the database, and
 * closes and disconnects in finally even when a table fails. The optional progressHandler receives
 * one caption before listing starts and then each table name.
 */
using System.IO;
using EvriRio.DAL;
using Ionic.Zip;

namespace EvriRio.Backup
{
    internal class DatabaseConverter
    {
        public delegate void ProgressHandler(string caption);

        private ConnectionPoint connectionPoint;

        public DatabaseConverter(ConnectionPoint connectionPoint)
        {
            this.connectionPoint = connectionPoint;
        }

        public void ExportDatabase(DatabaseName dbname, string filesDirectory, ProgressHandler progressHandler)
        {
            // Stays null until Create succeeds, so if Create throws, the finally block skips
            // cleanup.
            DatabaseDriver driver = null;
            try
            {
                driver = DatabaseDriver.Create(connectionPoint);
                driver.Connect();
                driver.OpenDatabase(dbname);

                var tc = new TableConverter(driver);

                if (progressHandler != null)
                    progressHandler("Εύρεση πινάκων");
                var names = driver.GetTablesNames();

                foreach (var name in names)
                {
                    if (progressHandler != null)
                        progressHandler(name);
                    // Tables are exported one at a time; an exception stops the loop, and tables
                    // not yet reached are left unwritten.
                    tc.ExportTable(name, filesDirectory);
                }
            }
            finally
            {
                if (driver != null)
                {
                    driver.CloseDatabase();
                    driver.Disconnect();
                    driver = null;
                }
            }

        }

        public void ImportDatabase(DatabaseName dbname, string filesDirectory, ProgressHandler progressHandler)
        {
            DatabaseDriver driver = null;
            try
            {
                driver = DatabaseDriver.Create(connectionPoint);
                driver.Connect();
                driver.OpenDatabase(dbname);

                var te = new TableConverter(driver);

                if (progressHandler != null)
                    progressHandler("Εύρεση αρχείων");
                // Takes every file in the top level of the directory, whatever its extension;
                // subdirectories are not searched.
                string[] pathList = Directory.GetFiles(filesDirectory);

                foreach (var path in pathList)
                {
                    // The caption is the file name without its extension, while ImportTable
                    // receives the full path.
                    var name = Path.GetFileNameWithoutExtension(path);
                    if (progressHandler != null)
                        progressHandler(name);
                    te.ImportTable(path);
                }
            }
            finally
            {
                if (driver != null)
                {
                    driver.CloseDatabase();
                    driver.Disconnect();
                    driver = null;
                }
            }

        }

    } // class
} // namespace

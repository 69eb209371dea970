using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using EvriRio.DAL;
using Ionic.Zip;
using System.Linq;
using System.IO;
using System.ComponentModel;

namespace EvriRio.Backup
{
    /// <summary>
    /// Provides dialogs to the user for selecting backup options and
    /// executors the backup / restore operation
    /// </summary>
    public class Executor
    {
        /// <summary>
        /// Connection source for the per-database drivers opened during backup and restore, and the
        /// driver used to list existing databases.
        /// </summary>
        private RootDatabase rootTables;
        /// <summary>
        /// Name of the info file at the zip root; restore finds the archive's options by exactly
        /// this entry name, so both sides must agree.
        /// </summary>
        private string infosFileName = "Backup Info.txt";
        /// <summary>
        /// Shared by backup and restore and cleared at the start of each; the background worker
        /// appends to it and the UI thread reads it once the progress window returns.
        /// </summary>
        private StringBuilder warnings = new StringBuilder();

        public Executor(RootDatabase rootTables)
        {
            this.rootTables = rootTables;
        }

        /// <summary>
        /// Shows a window for getting the user's selections. The window is closed
        /// with OK button if the selected options are valid or Cancel if the
        /// selections are invalid or the user changed his mind. Note that if the
        /// return value is null, it doesn't necessarily means that a cancel occured;
        /// for example the user might have selected some option but the one depends
        /// on are missed, for example that the user chose an company backup but
        /// hasn't selected a company.
        /// </summary>
        /// <param name="ownerForm"></param>
        /// <returns>The options specified by the user</returns>
        public BackupOptions GetBackupOptionsFromUser(Form ownerForm)
        {
            // Entry selection screen
            int type = Quest.SelectOne(UiInfoManager.GetCaptions(typeof(BackupType)), "Τύπος backup", 0, ownerForm);
            // -1 means the selection window was cancelled; any other value is cast straight to
            // BackupType, so caption order must match the enum order.
            if (type == -1)
                // User clicked cancel in original screen
                return null;

            // Check if selection is ok
            BackupOptions options = new BackupOptions();
            options.BackupType = (BackupType)type;
            // Recorded in the info file, so a restore can tell which engine produced the archive.
            options.DbType = rootTables.Driver.Connection.ConnectionType == ConnectionType.SQLite ? "SQLite" : "MySQL";
            if (options.BackupType == BackupType.OneCompanyFull || options.BackupType == BackupType.OneYearAccounting ||
                options.BackupType == BackupType.OneYearEmproriki || options.BackupType == BackupType.OneYearBridge ||
                options.BackupType == BackupType.OneYearFull)
            {
                // Need to select a company
                Company company = QuarofenUi.CompanySelection(rootTables, rootTables.Environment.User, "Επιλογή εταιρίας", null, ownerForm);
                if (company == null)
                    return null;
                options.CompanyId = company.Id;
                options.CompanyName = company.Name;

                // Per-year types need a year as well as a company; OneCompanyFull stops after the
                // company.
                if (options.BackupType == BackupType.OneYearAccounting || options.BackupType == BackupType.OneYearEmproriki || options.BackupType == BackupType.OneYearBridge || options.BackupType == BackupType.OneYearFull)
                {

                    // Need to select a year
                    Year year = QuarofenUi.YearSelection(rootTables, rootTables.Environment.User, company, "Επιλογή έτους", QuarofenProgram.None, true, Year.Current, ownerForm);
                    if (year == null)
                        return null;
                    options.Year = year;

                }
            }
                // Backup filename
                options.DateTaken = DateTime.Now.ToString("dd-MM-yy HH+mm");

            // Get old export path
            BackupSettings settings = new BackupSettings();
            settings.Load();

            // Save dialog options
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Αρχεία ZIP|*.zip|Ολα τα αρχεία|*.*";
            dlg.AddExtension = true;
            dlg.DefaultExt = "zip";
            dlg.FileName = options.GetProposedFilename();
            // Falls back to the dialog default when the saved path is empty or no longer exists.
            if (settings.BackupPath != null && settings.BackupPath.Length > 0 && Directory.Exists(settings.BackupPath))
                dlg.InitialDirectory = settings.BackupPath;

            dlg.OverwritePrompt = true;
            dlg.RestoreDirectory = true;
            dlg.Title = "Αποθήκευση αρχείου backup";
            dlg.ValidateNames = true;
            if (dlg.ShowDialog(ownerForm) != DialogResult.OK)
                return null;

            options.Filename = dlg.FileName;

            return options;
        }

        /// <summary>
        /// Executes the backup operation with the passed parameters. This function
        /// assumes that the caller has already called GetBackupOptionsFromUser.
        /// </summary>
        /// <param name="options"></param>
        public void Backup(BackupOptions options, Form ownerForm)
        {
            // Clears warnings from a previous run, since the same Executor can run several
            // operations.
            warnings.Length = 0;
            // Use background thread here
            try
            {
                Quest.Progress("Backup\r\nΠαρακαλώ περιμένετε να ολοκληρωθεί η διαδικασία αντιγράφων ασφαλείας.\r\nΗ διαδικασία μπορεί να διαρκέσει αρκετά λεπτά.",
                    backupBackground, options, ownerForm);
            }
            catch (Exception ex)
            {
                Quest.Inform("Παρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n" + ex.Message, ownerForm);
                return;
            }

            // Reached only when the background work finished without an exception surfacing
            // through Quest.Progress.
            if (warnings.Length == 0)
                Quest.Inform("Η διαδικασία ολοκληρώθηκε", ownerForm);
            else
            {
                string errs = "Παρουσιάστηκαν ειδοποιήσεις κατά την διαδικασία:\r\n" + warnings.ToString();
                Quest.MemoEdit("Backup", ref errs, ownerForm, true);
            }
        }

        /// <summary>
        /// Executes backup in the background worker thread.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void backupBackground(object sender, DoWorkEventArgs args)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            BackupOptions options = (BackupOptions)args.Argument;

            // Discover the databases to be exported
            List<DatabaseName> dbs = discoverExistingDatabases(options);
            // Steps are: 1 for the info file, 1 per database, then 3 for zip, copy and delete.
            // With 2 databases maxProgress is 6, so the percentages go 0, 16, 33, 50, 66, 83.
            int maxProgress = 1 + dbs.Count + 3; // info file + time to transfer data + 3 post compression steps
            int progress = 0;

            List<string> filesToZip = new List<string>();

            // Prepare directory
            worker.ReportProgress(progress++ * 100 / maxProgress, "Προετοιμασία καταλόγου");
            Random rnd = new Random();
            // A random suffix keeps runs apart. Directory.Delete at the end runs only on success,
            // so a failed run leaves this folder behind.
            string tempPath = Path.GetTempPath().TrimEnd('\\') + @"\fw" + rnd.Next();
            QuarofenLog.Debug("Using temp folder " + tempPath);
            if (!Directory.Exists(tempPath))
                Directory.CreateDirectory(tempPath);

            // Save options file
            options.SaveToFile(tempPath + @"\" + infosFileName);
            // Added first so the info file sits at the zip root, where GetRestoreOptionsFromUser
            // looks for it.
            filesToZip.Add(tempPath + @"\" + infosFileName);

            // Transfer databases data
            foreach (DatabaseName db in dbs)
            {
                // Every table in one database reports the same percentage; only the message text
                // changes within a database.
                transferDatabaseData(db, tempPath, filesToZip, worker, progress * 100 / maxProgress);
                progress++;
            }

            // Zip created files
            worker.ReportProgress(progress++ * 100 / maxProgress, "Συμπίεση αρχείων...");
            // Zipping to a temp file and then copying means the chosen target is only written once
            // the archive is complete. The temp zip itself is never deleted.
            string tempZipFile = Path.GetTempFileName();
            zipTempFiles(tempPath, filesToZip, tempZipFile);

            // Copy created zip file to the specified
            worker.ReportProgress(progress++ * 100 / maxProgress, "Αντιγραφή zip αρχείου...");
            // Overwrite is allowed because the save dialog has already asked the user to confirm.
            File.Copy(tempZipFile, options.Filename, true);
            
            // Delete temporary files
            worker.ReportProgress(progress++ * 100 / maxProgress, "Διαγραφή προσωρινών αρχείων...");
            Directory.Delete(tempPath, true);
        }

        private void transferDatabaseData(DatabaseName dbname, string tempPath, List<string> filesToZip, 
            BackgroundWorker worker, int progressPercent)
        {
            // The folder name encodes the database identity; restore rebuilds the DatabaseName
            // from it with ParseDbName and the same empty prefix.
            string dbDirName = dbname.GetDbName(String.Empty);
            Directory.CreateDirectory(tempPath + @"\" + dbDirName);
            
            // Open database and discover table names
            DatabaseDriver driver1 = DatabaseDriver.Create(rootTables.Environment.Connection);
            driver1.Connect();
            driver1.OpenDatabase(dbname);
            List<string> tableNames = driver1.GetTablesNames();

            foreach (string tableName in tableNames)
            {
                string progressPrefix = dbname.Caption + ", πίνακας " + tableName + ", "; 

                // Create file for storing the database
                string filename = tempPath + @"\" + dbDirName + @"\" + tableName + ".txt";
                StreamWriter writer = new StreamWriter(filename, false, Encoding.UTF8);

                // Save structure
                worker.ReportProgress(progressPercent, progressPrefix + "δομή πίνακα");
                // The structure goes first in each table file; restore reads it back with
                // LoadFromStream before the CSV rows.
                driver1.GetTableStructure(tableName).SaveToStream(writer);

                // Send data
                ProgressHandler progressHandler = delegate(string s, int i)
                {
                    worker.ReportProgress(progressPercent, progressPrefix + s);
                };
                TableExporter exporter = new TableExporter(driver1, tableName, writer, progressHandler);
                exporter.ExportCSV();
                // Truncation and similar notes are gathered per table under a table header for the
                // final report.
                if (exporter.Warnings.Length > 0)
                {
                    warnings.Append("Πίνακας " + tableName + "\r\n");
                    warnings.Append("------------------------------\r\n");
                    warnings.Append(exporter.Warnings + "\r\n\r\n");
                }
                // Must close before zipping so the file is flushed. If the export throws, the
                // writer is never closed.
                writer.Close();

                // Mark for zipping later
                filesToZip.Add(filename);
            }

            driver1.CloseDatabase();
            driver1.Disconnect();            
        }

        private void zipTempFiles(string tempPath, List<string> filesToZip, string tempZipFile)
        {
            ZipFile zip = new ZipFile();
            foreach (string f in filesToZip)
            {
                string ff = f;
                // Makes entry paths relative to tempPath, e.g. "<tmp>\\dbdir\\t.txt" becomes
                // "dbdir\\t.txt".
                if (ff.StartsWith(tempPath))
                    ff = ff.Substring(tempPath.Length).TrimStart('\\');
                // Keeps only the folder part, e.g. "dbdir", as the directory inside the zip; the
                // info file gets an empty one and lands at the root.
                ff = Path.GetDirectoryName(ff);
                zip.AddFile(f, ff);
            }
            zip.Save(tempZipFile);
        }

        private List<DatabaseName> discoverExistingDatabases(BackupOptions options)
        {
            List<DatabaseName> dbsToBackup = new List<DatabaseName>();
            List<DatabaseName> existing = rootTables.Driver.GetDatabases();
            // RootArea backs up the root database even if GetDatabases does not list it.
            if (options.BackupType == BackupType.RootArea)
                // Backup only root area DB
                dbsToBackup.Add(rootTables.DbName);
            else if (options.BackupType == BackupType.OneYearFull)
            {
                // Export all this year's databases
                dbsToBackup = existing.FindAll(delegate(DatabaseName db)
                {
                    return db.CompanyId == options.CompanyId && db.Year == options.Year;
                });
            }
            else if (options.BackupType == BackupType.OneYearAccounting)
            {
                // Export all this year's accounting databases
                dbsToBackup = existing.FindAll(delegate(DatabaseName db)
                {
                    // Names are compared case-insensitively, so "GL" and "gl" both count.
                    return db.CompanyId == options.CompanyId && db.Year == options.Year && (
                        db.Name.ToLower() == "gl" || db.Name.ToLower() == "sx");
                });
            }
            else if (options.BackupType == BackupType.OneYearEmproriki)
            {
                // Export all this year's emporiki databases
                dbsToBackup = existing.FindAll(delegate(DatabaseName db)
                {
                    // This selection includes bridge databases alongside em.
                    return db.CompanyId == options.CompanyId && db.Year == options.Year && (
                        db.Name.ToLower() == "em" || db.Name.ToLower() == "bridge");
                });
            }
            else if (options.BackupType == BackupType.OneYearBridge)
            {
                // Export all this year's bridge databases
                dbsToBackup = existing.FindAll(delegate(DatabaseName db)
                {
                    return db.CompanyId == options.CompanyId && db.Year == options.Year && (
                        db.Name.ToLower() == "bridge");
                });
            }
            else if (options.BackupType == BackupType.OneCompanyFull)
            {
                // Export all this company's databases
                dbsToBackup = existing.FindAll(delegate(DatabaseName db)
                {
                    return db.CompanyId == options.CompanyId;
                });
            }
            else if (options.BackupType == BackupType.Full)
            {
                // All database areas but ROOT
                dbsToBackup.AddRange(existing);
            }
            // A type matching no branch returns an empty list, and the backup then holds only the
            // info file.
            return dbsToBackup;
        }

        /// <summary>
        /// Displays a window for selecting a backup to restore.
        /// </summary>
        /// <param name="ownerForm"></param>
        /// <returns></returns>
        public BackupOptions GetRestoreOptionsFromUser(Form ownerForm)
        {
            // Get old export path
            BackupSettings settings = new BackupSettings();
            settings.Load();

            // Save dialog options
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Αρχεία ZIP|*.zip|Ολα τα αρχεία|*.*";
            if (settings.BackupPath != null && settings.BackupPath.Length > 0 && Directory.Exists(settings.BackupPath))
                dlg.InitialDirectory = settings.BackupPath;
            dlg.RestoreDirectory = true;
            dlg.Title = "Ανοιγμα αρχείου backup";
            dlg.ValidateNames = true;
            if (dlg.ShowDialog(ownerForm) != DialogResult.OK)
                return null;

            string filename = dlg.FileName;

            // Retrieve backup options
            BackupOptions options = new BackupOptions();
            // LoadFromFile may overwrite Filename, so it is set again once loading is done.
            options.Filename = filename; // when loaded it will be consumed
            try
            {
                // Open the zip file
                ZipFile zip = new ZipFile(filename);
                bool infosFileExists = false;
                string tempPath = Path.GetTempPath().TrimEnd('\\');
                // Browse zip's files to find the info one and extract only that to get the
                // options used to the backup
                using (zip)
                foreach (ZipEntry ent in zip.Entries)
                {
                    // The match is exact and case-sensitive on the entry path, so the file must
                    // sit at the zip root.
                    if (ent.FileName == infosFileName)
                    {
                        // Extracted straight into the shared temp folder, overwriting any earlier
                        // copy, and deleted once it has been read.
                        ent.Extract(tempPath, ExtractExistingFileAction.OverwriteSilently);
                        infosFileExists = true;
                        break;
                    }
                }
                if (!infosFileExists)
                    throw new Exception("Το αρχείο " + infosFileName + " δεν βρέθηκε");
                
                // Load the info file, save the filename and clean up temporaty file extracted
                options.LoadFromFile(tempPath + @"\" + infosFileName);
                options.Filename = filename;
                File.Delete(tempPath + @"\" + infosFileName);
            }
            catch (Exception ex)
            {
                Quest.Inform("Σφάλμα κατά την ανάκτηση πληροφοριών:\r\n" + ex.Message, ownerForm);
                return null;
            }

            // Check if selection is ok
            if (options.BackupType == BackupType.OneCompanyFull || options.BackupType == BackupType.OneYearAccounting ||
                options.BackupType == BackupType.OneYearEmproriki || options.BackupType == BackupType.OneYearBridge ||
                options.BackupType == BackupType.OneYearFull)
            {
                // Need to select a company
                Company company = QuarofenUi.CompanySelection(rootTables, rootTables.Environment.User, 
                    "Εταιρία κατάληξης", options.CompanyId, ownerForm);
                if (company == null)
                    return null;
                // Restore replaces the CompanyId parsed from each folder name with this one.
                options.RestoreCompanyId = company.Id;
                options.RestoreCompanyName = company.Name;
               }

            return options;
        }

        /// <summary>
        /// Executes the restore operation with the passed parameters. This function
        /// assumes that the caller has already called GetRestoreOptionsFromUser.
        /// </summary>
        /// <param name="options"></param>
        public void Restore(BackupOptions options, Form ownerForm)
        {
            warnings.Length = 0;

            // Use background thread here
            try
            {
                Quest.Progress("Restore\r\nΠαρακαλώ περιμένετε να ολοκληρωθεί η διαδικασία ανάκτησης δεδομένων.\r\nΗ διαδικασία μπορεί να διαρκέσει αρκετά λεπτά.",
                    restoreBackground, options, ownerForm);
            }
            catch (Exception ex)
            {
                Quest.Inform("Παρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n" + ex.Message, ownerForm);
                return;
            }

            if (warnings.Length == 0)
                Quest.Inform("Η διαδικασία ολοκληρώθηκε", ownerForm);
            else
            {
                string errs = "Παρουσιάστηκαν ειδοποιήσεις κατά την διαδικασία:\r\n" + warnings.ToString();
                Quest.MemoEdit("Restore", ref errs, ownerForm, true);
            }
        }

        private void restoreBackground(object sender, DoWorkEventArgs args)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            BackupOptions options = (BackupOptions)args.Argument;

            // Open zip file
            ZipFile zip = new ZipFile(options.Filename);

            // Extract files to temp path
            worker.ReportProgress(0, "Αποσυμπίεση αρχείων...");
            Random rnd = new Random();
            string tempPath = Path.GetTempPath().TrimEnd('\\') + @"\fw" + rnd.Next();
            QuarofenLog.Debug("Using temp folder " + tempPath);
            if (!Directory.Exists(tempPath))
                Directory.CreateDirectory(tempPath);
            using (zip)
            foreach (ZipEntry ent in zip.Entries)
            {
                QuarofenLog.Debug("Extracting \"" + ent.FileName + "\"");
                // All entries are extracted, including the info file, which sits at the root and
                // so is not picked up by GetDirectories. An entry whose path leads out of the temp
                // folder stops the restore before anything is written outside it.
                if (!Path.GetFullPath(Path.Combine(tempPath, ent.FileName)).StartsWith(Path.GetFullPath(tempPath) + Path.DirectorySeparatorChar))
                    throw new Exception("Το αρχείο \"" + ent.FileName + "\" βρίσκεται έξω από τον φάκελο ανάκτησης");
                ent.Extract(tempPath, ExtractExistingFileAction.OverwriteSilently);
            }

            // Find databases to restore
            string[] subdirs = Directory.GetDirectories(tempPath);
            // One step per database folder plus one for cleanup. With 3 folders the percentages go
            // 0, 25, 50, then 75 for deleting.
            int maxProgress = subdirs.Length + 1;
            int progress = 0;
            foreach (string tempSubDir in subdirs)
            {                
                string dbDirName = Path.GetFileName(tempSubDir);
                DatabaseName dbname = new DatabaseName();
                // Reverses GetDbName with the same empty prefix; for company-scoped types the
                // company is replaced just below.
                dbname.ParseDbName(String.Empty,dbDirName);


                if (options.BackupType == BackupType.OneCompanyFull || options.BackupType == BackupType.OneYearAccounting ||
                options.BackupType == BackupType.OneYearEmproriki || options.BackupType == BackupType.OneYearBridge ||
                options.BackupType == BackupType.OneYearFull) 
                {
                    // We want to restore in a specific company
                    dbname.CompanyId = options.RestoreCompanyId;
                }

                restoreDatabaseData(tempSubDir, dbname, worker, progress * 100 / maxProgress);
                progress++;
            }

            // Delete created temporary structure
            worker.ReportProgress(progress++ * 100 / maxProgress,"Διαγραφή προσωρινών αρχείων...");
            Directory.Delete(tempPath, true);
        }

        private void restoreDatabaseData(string dirpath, DatabaseName dbname, BackgroundWorker worker, int progressPercent)
        {
            // Create the database
            DatabaseDriver driver1 = DatabaseDriver.Create(rootTables.Environment.Connection);
            driver1.Connect();

            // Discover existent databases and if we need to we create a new one with that name
            if (!driver1.DatabaseExists(dbname))
                driver1.CreateDatabase(dbname);
            driver1.OpenDatabase(dbname);

            try
            {
                string[] txtfiles = Directory.GetFiles(dirpath);
            
                foreach (string tfile in txtfiles)
                {
                    string progressPrefix = dbname.Caption + ", πίνακας " + Path.GetFileNameWithoutExtension(tfile) + ", ";
                    restoreDatabaseTable(driver1, tfile, worker, progressPrefix, progressPercent);
                }
            }
            catch (Exception x)
            {
                // Rethrows to the caller; the finally block still closes and disconnects the
                // driver.
                throw x;
            }
            finally
            {
                driver1.CloseDatabase();
                driver1.Disconnect();
            }
        }

        private void restoreDatabaseTable(DatabaseDriver driver, string file, BackgroundWorker worker, string progressPrefix, int progressPercent)
        {
            // Loads table structure
            try
            {
                StreamReader reader = new StreamReader(file, Encoding.UTF8);
                TableStructure tableStr = new TableStructure();
                int lineNo = 1; // starting 1st line for error reporting
                tableStr.LoadFromStream(reader, ref lineNo);
                worker.ReportProgress(progressPercent, progressPrefix + "αναδημιουργία πίνακα");
                // Backtick quoting with doubled backticks, so a name containing a backtick cannot
                // close the identifier.
                driver.ExecuteNonQuery("DROP TABLE IF EXISTS `" + tableStr.Name.Replace("`", "``") + "`");
                driver.CreateTable(tableStr);
                // Indexes are dropped before the bulk insert and rebuilt afterwards, so the rows
                // are loaded without index upkeep.
                driver.DropTableIndexes(tableStr.Name);

                // Load data records
                ProgressHandler progressHandler = delegate(string s, int i)
                {
                    worker.ReportProgress(progressPercent, progressPrefix + s);
                };
                TableImporter importer = new TableImporter(driver, tableStr.Name, reader, progressHandler);
                // lineNo carries on from the structure lines, so errors point at the real line in
                // the file.
                importer.ImportCSV(ref lineNo);
                if (importer.Warnings.Length > 0)
                {
                    warnings.Append("Πίνακας " + tableStr.Name + "\r\n");
                    warnings.Append("------------------------------\r\n");
                    warnings.Append(importer.Warnings + "\r\n\r\n");
                }

                worker.ReportProgress(progressPercent, progressPrefix + "δημιουργία δεικτών");
                driver.CreateTableIndexes(tableStr);
                // Reached only on success; if an exception is thrown the reader stays open.
                reader.Close();
            }
            catch (Exception ex)
            {
                // Wraps the error with the file path and keeps the original as the inner
                // exception.
                throw new Exception("File \"" + file + "\": " + ex.Message, ex);
            }
        }
    }
}

using System;
using EvriRio;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;

namespace Management.DosQuarofen
{
    /// <summary>
    /// Provides common utilities for importing DOS QUAROFEN databases to next version
    /// (Interbase and Firenbird databases)
    /// </summary>
    public class Tools
    {
        private Tools()
        {
        }

        /// <summary>
        /// Allows the selection of the DOS QUAROFEN root path, using a standard browse directory dialog window
        /// </summary>
        /// <param name="ownerForm">The parent form</param>
        /// <returns></returns>
        public static string SelectQuarofenPath(Form ownerForm)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.Description = "Επιλέξτε την τοποθεσία όπου είναι εκτατεστημένο το DOS ΦΟΙΝΙΞ";
            fbd.ShowNewFolderButton = false;
            // Remembers the last chosen folder between runs and falls back to C:\EM when none was
            // saved.
            string dosQuarofenPath = LocalStorage.LoadKey("DosQuarofenPath", string.Empty);
            if (dosQuarofenPath.Length == 0)
                dosQuarofenPath = "C:\\EM";
            fbd.SelectedPath = dosQuarofenPath;
            // Returns null on cancel, and the saved folder is not changed.
            if (fbd.ShowDialog(ownerForm) != DialogResult.OK)
                return null;
            LocalStorage.SaveKey("DosQuarofenPath", fbd.SelectedPath);
            return fbd.SelectedPath;
        }

        /// <summary>
        /// Allows the selection of the company to import from within one of the application modules
        /// </summary>
        /// <param name="rootPath">the root directory of the module /em|gl|kepyo</param>
        /// <param name="ownerForm">the parent form</param>
        /// <param name="sysdataEntry">Returns the needed information from the "sysdata" table.</param>
        /// <returns>the selected company (two character id e.g. 01)</returns>
        public static string SelectCompany(string rootPath, Form ownerForm, ref IModel sysdataEntry)
        {
            DbfReader reader = new DbfReader();
            reader.Open(rootPath + "\\sysdata.dbf");
            ModelList list = new ModelList();
            IModel record;
            while ((record = reader.Read()) != null)
                list.Add(record);
            reader.Close();
            // A sysdata file with zero or one row is treated as having no companies.
            if (list == null || list.Count <= 1)
                throw new Exception("Δεν βρέθηκαν καθόλου εταιρίες ΦΟΙΝΙΞ στην τοποθεσία");
            // Sized one below the record count: the check above guarantees at least two rows, and
            // at most Count - 1 of them are expected to carry the "AR" prefix. More "AR" rows than
            // that would overflow these arrays.
            string[] ids = new string[list.Count - 1];
            string[] names = new string[list.Count - 1];
            // Counts only the rows that start with "AR". Slots past this count stay null and are
            // still passed to the selection list.
            int real = 0;
            foreach (IModel item in list)
            {
                string sysId = Cv.ToString(item["SYSID"]);
                string company = Cv.ToString(item["COMPANY"]);
                if (sysId.StartsWith("AR"))
                {
                    // Drops the "AR" prefix, so a SYSID of "AR01" gives the company id "01". That
                    // id is later joined into the "CMP" + id folder name.
                    ids[real] = sysId.Substring(2);
                    names[real] = company;
                    ++real;
                }
            }
            int idx = Quest.SelectOne(names, "Επιλογή εταιρίας προέλευσης", 0, ownerForm);
            if (idx == -1)
            {
                return null;
            }
            string compId = ids[idx];
            foreach (IModel entry in list)
            {
                // Looks the row up again by its full SYSID so the caller gets a copy of that
                // sysdata row. If nothing matches, sysdataEntry keeps whatever value the caller
                // passed in.
                if (Cv.ToString(entry["SYSID"]) == "AR" + ids[idx])
                {
                    sysdataEntry = new ModelBase();
                    sysdataEntry.CopyFrom(entry);
                    break;
                }
            }
            return compId;
        }

        /// <summary>
        /// Allows the selection of the year to import from within one of the application modules
        /// </summary>
        /// <param name="rootPath">the root directory of the module /em|gl|kepyo</param>
        /// <param name="compId">the company id (e.g. "01") from which to pick up data</param>
        /// <param name="ownerForm">The parent form</param>
        /// <returns>The selected year (two character year suffix e.g. "09")</returns>
        public static string SelectYear(string rootPath, string compId, Form ownerForm)
        {
            string[] company_dir = Directory.GetDirectories(rootPath + "\\CMP" + compId);
            string[] years = new string[company_dir.Length];
            for (int i = 0; i < company_dir.Length; i++)
                years[i] = "Ετος " + company_dir[i].Substring(company_dir[i].Length - 2);
            int idx = Quest.SelectOne(years, "Επιλογή έτους προέλευσης", 0, ownerForm);
            if (idx == -1)
                return null;
            // Takes the two-character suffix back off the display text rather than using the
            // folder path.
            return years[idx].Substring(years[idx].Length - 2);
        }

        /// <summary>
        /// Overload this if fbd specific table is needed
        /// Imports one table from one DOS QUAROFEN module to another (Interbase)
        /// </summary>
        /// <param name="worker">a backgroundworker object</param>
        /// <param name="steps">the total steps accumulated so far</param>
        /// <param name="totalSteps">the overall total steps</param>
        /// <param name="table">the fbd next version (interbase) target table</param>
        /// <param name="quarofenFileName">the filename of the dos kepyo version table</param>
        public static void ImportTable(BackgroundWorker worker, ref int steps, int totalSteps,
            Table table,string quarofenFileName)
        {
            ImportTable(worker, ref steps, totalSteps, table, quarofenFileName, null);
        }

        /// <summary>
        /// Overload this if fbd specific table is needed if special handling is needed
        /// Imports one table from one DOS QUAROFEN module to another (Interbase)
        /// </summary>
        /// <param name="worker">a backgroundworker object</param>
        /// <param name="steps">the total steps accumulated so far</param>
        /// <param name="totalSteps">the overall total steps</param>
        /// <param name="table">the fbd next version (interbase) target table</param>
        /// <param name="quarofenFileName">the filename of the dos kepyo version table</param>
        /// <param name="handler">the delegate implementing the extra checking for the import</param>
        public static void ImportTable(BackgroundWorker worker, ref int steps, int totalSteps,
            Table table, string quarofenFileName, RecordCheckEventHandler handler)
        {
            DbfReader reader = new DbfReader();
            reader.Open(quarofenFileName);
            // The delete and all inserts share one transaction, so a failure on any record
            // restores the table's previous contents.
            table.Database.Driver.BeginTransaction();
            try
            {
                // Empties the target table first, so the import replaces its data rather than
                // adding to it. A source file with no records still leaves the table empty after
                // commit.
                table.MassDelete(null);
                IModel fieldValues = reader.Read();
                while (fieldValues != null)
                {
                    // steps is incremented once per source record, including records the handler
                    // rejects. For example, step 50 of 200 reports 25%. totalSteps must be
                    // non-zero, and the running count stays with the caller across tables.
                    worker.ReportProgress((steps++) * 100 / totalSteps, table.Caption);
                    bool okToImport = true;

                    //EXTERN CHECKS ON THE BEGINING
                    if (handler != null)
                        okToImport = handler(table, fieldValues);
                    //EXTERN CHECKS ON THE BEGINING

                    if (okToImport)
                    {
                        Record record = (Record)table.Create();
                        record.LoadValues(fieldValues);
                        record.Insert();
                    }
                    fieldValues = reader.Read();
                }
                reader.Close();
                table.Database.Driver.CommitTransaction();
            }
            catch
            {
                // On failure the reader is not closed on this path; the transaction is rolled back
                // and the exception is rethrown to the caller.
                table.Database.Driver.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Count records in dbf file and return it
        /// </summary>
        /// <param name="dbfFilePath">The dbf file path.</param>
        /// <returns>int</returns>
        public static int CountDbfRecords(string dbfFilePath)
        {
            // A missing file counts as zero records instead of throwing, so optional tables can be
            // included in progress totals.
            if (!File.Exists(dbfFilePath))
                return 0;
            DbfReader reader = new DbfReader();
            reader.Open(dbfFilePath);
            // Uses the count from the DBF header rather than reading every record.
            int count = reader.RecordsCount;
            reader.Close();
            return count;
        }

        /// <summary>
        /// Loads dbf records to list and returns it
        /// </summary>
        /// <param name="quarofenFileName"></param>
        public static ModelList LoadDbfRecords(string quarofenFileName)
        {
            DbfReader reader = new DbfReader();
            reader.Open(quarofenFileName);
            ModelList table = new ModelList();
            // Keeps every record, with no filtering, in memory in file order.
            IModel fieldValues = reader.Read();
            while (fieldValues != null)
            {
                table.Add(fieldValues);
                fieldValues = reader.Read();
            }
            reader.Close();
            return table;
        }

        /// <summary>
        /// Returns true to import the given source record into the table, and false to skip it.
        /// </summary>
        public delegate bool RecordCheckEventHandler(Table table, IModel fieldValues);
    }
}

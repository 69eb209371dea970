/*
 * Stores change notices for one environment, company and year as rows keyed by a class key and an
 * entry key, through a BridgeDatabase. Each row holds a serialized FastText snapshot, a date,
 * captions and an import status. PostChange is the entry point: it creates the database if needed,
 * opens it, applies an insert, update or delete, and closes it again. The status decides whether a
 * change may overwrite or remove the row: statuses 0, 2 and 3 allow it, while other statuses keep
 * the row and only get a new status and a dated note. The instance methods need the database
 * opened first; most of them throw when Driver is null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EvriRio {
    public class BridgeManager {
        protected BridgeDatabase database;

        public BridgeManager(QuarofenEnvironment environment, string compId, Year year) {
            database = new BridgeDatabase(environment, compId, year);
        }

        /// <summary>
        /// Every call builds its own manager and opens and closes the database itself, so callers
        /// need no manager instance. The classCaption and entryCaption are only used when a new row
        /// is inserted.
        /// </summary>
        public static void PostChange(BridgeChangeType changeType, QuarofenEnvironment environment, string compId, Year year, string classKey, string entryKey, string classCaption, string entryCaption, DateTime date, string extraInfo, FastText ft) {
            BridgeManager manager = new BridgeManager(environment, compId, year);
            if (!manager.Database.DatabaseExists()) {
                manager.Database.CreateDatabase();
            }
            manager.Database.OpenDatabase(false);
            BridgeRec entry = manager.GetEntry(classKey, entryKey);
            // An insert that finds a row already there rewrites that row in place. It marks the
            // row with status 5 and an explanatory note, and leaves the captions unchanged.
            if (changeType == BridgeChangeType.Inserted) {
                if (entry == null) { // all ok - first time this entry is sent...
                    manager.InsertEntry(classKey, entryKey, classCaption, entryCaption, date, extraInfo, ft);
                } else { // hmm.. it seems the entry was deleted and then inserted again. we need to restore it...
                    entry.Date = date;
                    entry.ExtraInfo = extraInfo;
                    entry.Content = ft.Serialize();
                    entry.ImportStatus = 5;
                    entry.ImportInfo = "Νέα εγγραφή μετά από Διαγραφή μετά από Γέφυρα!";
                    entry.Update();
                }
            } else if (changeType == BridgeChangeType.Updated) {
                if (entry == null) { // hmm.. it should not happen - maybe there was an rdb crush. add it as new entry..
                    manager.InsertEntry(classKey, entryKey, classCaption, entryCaption, date, extraInfo, ft);
                } else  if (entry.ImportStatus == 0 || entry.ImportStatus == 2 || entry.ImportStatus == 3) {
                    entry.Date = date;
                    entry.ExtraInfo = extraInfo;
                    entry.Content = ft.Serialize();
                    entry.Update();
                } else {
                    // For any other status the stored content is left as it was. Only status 4 and
                    // a dated note are written. CreatedCaption is passed back unchanged because
                    // UpdateStatus always rewrites that column as well.
                    manager.UpdateStatus(classKey, entryKey, 4, "Διορθώθηκε στις " + Cv.ToString(DateTime.Today), entry.CreatedCaption);
                }

            } else if (changeType == BridgeChangeType.Deleted) {
                // A delete for a row that is not there does nothing.
                if (entry != null) { // could be removed after an rdb crush or filesystem corruption..
                    if (entry.ImportStatus == 0 || entry.ImportStatus == 2 || entry.ImportStatus == 3) {
                        manager.DeleteEntry(classKey, entryKey);
                    } else {
                        // A row whose status is not 0, 2 or 3 is not removed. It stays with status
                        // 5 and a dated note.
                        manager.UpdateStatus(classKey, entryKey, 5, "Διαγράφηκε στις " + Cv.ToString(DateTime.Today), entry.CreatedCaption);
                    }
                }
            }
            manager.Database.CloseDatabase();
        }

        public BridgeDatabase Database {
            get { return database; }
        }

        public bool EntryExists(string classKey, string entryKey) {
            // The condition matches both key columns, with each value quoted by the driver's
            // FormatString.
            if (database.Driver == null) throw new Exception("Bridge: database is not opened");
            string condition = "CLASS_KEY = " + database.Driver.FormatString(classKey) + " AND ENTRY_KEY = " + database.Driver.FormatString(entryKey);
            return database.BridgeTable.Count(condition) > 0;
        }

        public void InsertEntry(string classKey, string entryKey, string classCaption, string entryCaption, DateTime date, string extraInfo, FastText ft) {
            if (database.Driver == null) throw new Exception("Bridge: Database is not opened");
            // The row comes from the table's Create and is cast to BridgeRec. Its content is the
            // FastText serialized at insert time, and its import status starts at 0.
            BridgeRec rec = (BridgeRec)database.BridgeTable.Create();
            rec.ClassKey = classKey;
            rec.EntryKey = entryKey;
            rec.ClassCaption = classCaption;
            rec.EntryCaption = entryCaption;
            rec.Date = date;
            rec.ExtraInfo = extraInfo;
            rec.Content = ft.Serialize();
            rec.ImportStatus = 0;
            rec.Insert();
        }

        public BridgeRec GetEntry(string classKey, string entryKey) {
            if (database.Driver == null) throw new Exception("Bridge: Database is not opened");
            // Loads by the two-column primary key. PostChange treats a null result as "no row".
            PrimaryKey key = new PrimaryKey();
            key["CLASS_KEY"] = classKey;
            key["ENTRY_KEY"] = entryKey;
            return (BridgeRec)database.BridgeTable.LoadRec(key);
        }

        public void DeleteEntry(string classKey, string entryKey) {
            if (database.Driver == null) throw new Exception("Bridge: Database is not opened");
            string condition = "CLASS_KEY = " + database.Driver.FormatString(classKey) + " AND ENTRY_KEY = " + database.Driver.FormatString(entryKey);
            database.BridgeTable.MassDelete(condition);
        }

        /// <summary>
        /// Builds a WHERE clause and loads rows ordered by DATE, leaving out the CONTENT column.
        /// For example, class keys {A, B} give "(CLASS_KEY = FormatString(A) OR CLASS_KEY =
        /// FormatString(B))". A bound equal to DateTime.MinValue adds no date condition.
        /// </summary>
        public ModelList GetEntriesNoContent(string[] classKeys, DateTime fromDate, DateTime toDate) {
            if (database.Driver == null) throw new Exception("Bridge: Database is not opened");

            List<string> conditions = new List<string>();

            // A null or empty array of class keys adds no class filter.
            if (classKeys != null && classKeys.Length != 0) {
                string classes = string.Empty;
                foreach (string classKey in classKeys) {
                    classes += "CLASS_KEY = " + database.Driver.FormatString(classKey) + " OR ";
                }
                // Removes the trailing " OR " (4 characters) left after the last key.
                if (classes.EndsWith(" OR ")) classes = classes.Substring(0, classes.Length - 4);
                conditions.Add("(" + classes + ")");
            }

            if (fromDate != DateTime.MinValue) conditions.Add("`DATE` >= " + database.Driver.FormatDate(fromDate));
            if (toDate != DateTime.MinValue) conditions.Add("`DATE` <= " + database.Driver.FormatDate(toDate));
            string condition = SqlSyntax.And(conditions);

            // Lists every field except CONTENT, so the possibly large serialized content is never
            // read here.
            string names = string.Empty;
            foreach (Field f in database.BridgeTable.Fields) {
                if (f.Name != "CONTENT") names += f.Name + ", ";
            }
            if (names.EndsWith(", ")) names = names.Substring(0, names.Length - 2);

            return database.BridgeTable.LoadMany(condition, "`DATE`", names);
        }

        /// <summary>
        /// Takes a ready-made condition. Unlike the other overload, it wraps each field name in
        /// backticks.
        /// </summary>
        public ModelList GetEntriesNoContent(string condition) {
            if (database.Driver == null) throw new Exception("Bridge: Database is not opened");
            string names = string.Empty;
            foreach (Field f in database.BridgeTable.Fields) {
                if (f.Name != "CONTENT") names += "`" + f.Name + "`, ";
            }
            if (names.EndsWith(", ")) names = names.Substring(0, names.Length - 2);
            return database.BridgeTable.LoadMany(condition, "`DATE`", names);
        }

        /// <summary>
        /// Rewrites the status, info and created caption of the matching row in one mass update. It
        /// has no opened-database check and uses Driver directly, so the database must already be
        /// open.
        /// </summary>
        public void UpdateStatus(string classKey, string entryKey, int new_status, string new_info, string created_caption) {
            string updates = "IMPORT_STATUS = " + new_status.ToString() + ", IMPORT_INFO = " + database.Driver.FormatString(new_info) + ", CREATED_CAPTION = " + database.Driver.FormatString(created_caption);
            string condition = "CLASS_KEY = " + database.Driver.FormatString(classKey) + " AND ENTRY_KEY = " + database.Driver.FormatString(entryKey);
            database.BridgeTable.MassUpdate(updates, condition);
        }

        public BridgeRec SelectEntry(string classKey, DateTime fromDate, DateTime toDate, string searchTerm, Form ownerForm) {
            if (database.Driver == null) throw new Exception("Bridge: Database is not opened");
            string condition = "CLASS_KEY = " + database.Driver.FormatString(classKey);
            // Searches ENTRY_CAPTION for the term within this class only. A null key means nothing
            // was chosen, and the method then returns null.
            PrimaryKey key = SearchStrategy.SearchingFor(database.BridgeTable, "ENTRY_CAPTION", searchTerm, condition, ownerForm);
            if (key == null) return null;

            string classKeyResult = Cv.ToString(key["CLASS_KEY"]);
            string entryKey = Cv.ToString(key["ENTRY_KEY"]);
            // The row is loaded again by the chosen primary key, so the result carries its CONTENT
            // as well.
            return GetEntry(classKeyResult, entryKey);
        }
    }

    /// <summary>
    /// Typed access to the bridge table's columns by field name. PostChange reads ImportStatus as
    /// 0, 2 or 3 to mean the content may still change, and writes 4 or 5 for rows that must stay.
    /// </summary>
    public class BridgeRec : Record {
        public BridgeRec(Table table) : base(table) {
            this.Clear();
        }

        public string ClassKey {
            get { return strField("CLASS_KEY"); }
            set { setField("CLASS_KEY", value); }
        }

        public string EntryKey {
            get { return strField("ENTRY_KEY"); }
            set { setField("ENTRY_KEY", value); }
        }

        public string ClassCaption {
            get { return strField("CLASS_CAPTION"); }
            set { setField("CLASS_CAPTION", value); }
        }

        public string EntryCaption {
            get { return strField("ENTRY_CAPTION"); }
            set { setField("ENTRY_CAPTION", value); }
        }

        public DateTime Date {
            get { return dateField("DATE"); }
            set { setField("DATE", value); }
        }

        public string ExtraInfo {
            get { return strField("EXTRA_INFO"); }
            set { setField("EXTRA_INFO", value); }
        }

        public string Content {
            get { return strField("CONTENT"); }
            set { setField("CONTENT", value); }
        }

        public int ImportStatus {
            get { return intField("IMPORT_STATUS"); }
            set { setField("IMPORT_STATUS", value); }
        }

        public string ImportInfo {
            get { return strField("IMPORT_INFO"); }
            set { setField("IMPORT_INFO", value); }
        }

        public string CreatedCaption {
            get { return strField("CREATED_CAPTION"); }
            set { setField("CREATED_CAPTION", value); }
        }
    }


}

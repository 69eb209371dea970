/*
 * Keeps four backup preferences in an IModel under upper-case keys and moves them to and from
 * LocalStorage, where they are stored as strings under separate names. Load reads the stored
 * values or their defaults into the model, the typed properties read and write that model, and
 * Save writes it back. The two file helpers work on any folder and pattern: one finds the newest
 * write time and the other deletes the oldest matches beyond a count.
 */
using System;
using System.IO;

namespace EvriRio {
    public class BackupSettings {

		IModel values = new ModelBase();
		public IModel Values {
			get { return values; }
		}

        public String BackupPath {
			get { return Cv.ToString(values["BACKUP_PATH"]); }
            set { this.values["BACKUP_PATH"] = value; }
        }

        public bool BackupIsRemovable {
			// The setter writes "N" for true and "O" for false, and Load falls back to "O", the
			// same letter the setter writes for false.
			get { return QuarofenStr.Yes(values["BACKUP_REMOVABLE"]); }
			set { values["BACKUP_REMOVABLE"] = value ? "N" : "O"; }
        }

        public int BackupDaysApart {
			get { return Cv.ToInteger(values["BACKUP_DAYS_APART"]); }
			set { values["BACKUP_DAYS_APART"] = value; }
        }

        public int BackupFilesToKeep {
            get { return Cv.ToInteger(values["BACKUP_FILES_TO_KEEP"]); }
            set { this.values["BACKUP_FILES_TO_KEEP"] = value; }
        }

		public void Load() {
			values["BACKUP_PATH"] = LocalStorage.LoadKey("BackupPath", String.Empty);
			values["BACKUP_REMOVABLE"] = LocalStorage.LoadKey("BackupRemovable", "O");
			// Both numbers are stored as strings and converted on load, so the model holds
			// integers. The defaults are 7 days and 20 files.
			values["BACKUP_DAYS_APART"] = Cv.ToInteger(LocalStorage.LoadKey("BackupDaysApart", "7"));
			values["BACKUP_FILES_TO_KEEP"] = Cv.ToInteger(LocalStorage.LoadKey("BackupFilesToKeep", "20"));
		}

        public void Save() {
			LocalStorage.SaveKey("BackupPath", Cv.ToString(values["BACKUP_PATH"]));
			LocalStorage.SaveKey("BackupRemovable", Cv.ToString(values["BACKUP_REMOVABLE"]));
			LocalStorage.SaveKey("BackupDaysApart", Cv.ToString(values["BACKUP_DAYS_APART"]));
			LocalStorage.SaveKey("BackupFilesToKeep", Cv.ToString(values["BACKUP_FILES_TO_KEEP"]));
		}

        /// <summary>
        /// Returns DateTime.MinValue when no file matches, so callers can test for that value to
        /// mean "no backup yet".
        /// </summary>
        public DateTime GetLatestFile(string path, string searchPattern) {
            DateTime ret = DateTime.MinValue;
            foreach (string s in Directory.GetFiles(path, searchPattern)) {
                FileInfo fi = new FileInfo(s);
                if (fi.LastWriteTime > ret) ret = fi.LastWriteTime;
            }
            return ret;
        }

        public void KeepRecentFiles(string path, string searchPattern, int files_to_keep) {
            string[] files = Directory.GetFiles(path, searchPattern);
            // Nothing is deleted while the count is within the limit. For example, 5 matches with
            // a limit of 20 returns here.
            if (files.Length <= files_to_keep) return;

            // A limit of zero deletes every match without reading any write times.
            if (files_to_keep == 0) {
                foreach (string s in files) {
                    File.Delete(s);
                }
                return;
            }

            DateTime[] dates = new DateTime[files.Length];
            for (int i = 0; i < files.Length; i++) {
                FileInfo fi = new FileInfo(files[i]);
                dates[i] = fi.LastWriteTime;
            }

            // Array.Sort(keys, items) sorts the dates in ascending order and moves the file names
            // in step, so index 0 is the oldest file.
            Array.Sort(dates, files);

            // The files to delete are the oldest ones past the limit. For example, 25 files with a
            // limit of 20 gives dif = 5, so indexes 0 to 4 are removed and the 20 newest stay.
            int dif = files.Length - files_to_keep;
            for (int i = 0; i < dif; i++) {
                File.Delete(files[i]);
            }
        }
    }
}

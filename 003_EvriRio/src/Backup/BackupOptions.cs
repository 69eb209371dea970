/*
 * Holds the settings that describe one backup: its scope type, company, year, database type, date
 * taken and file name. SaveToFile and LoadFromFile write and read these settings as key/value
 * pairs through IniFile, using the same key names. Filename and the two restore fields are not
 * written or read by either method. Only BackupType and CompanyId raise property-change
 * notifications through BindableBase, so a bound form sees edits to those two. GetProposedFilename
 * builds a default zip name from the type, company, year and date.
 */
using System;
using EvriRio.DataBinding;

namespace EvriRio.Backup
{
    /// <summary>
    /// contains info about how a backup will be taken/restored; backup stored as an ini file
    /// </summary>
    public class BackupOptions : BindableBase
    {
        /// <summary>
        /// Full is the default for a new instance and is also LoadFromFile's fallback when the key
        /// is missing.
        /// </summary>
        private BackupType backupType = BackupType.Full;
        private string companyId = string.Empty;

        public BackupType BackupType
        {
            get { return backupType; }
            set { backupType = value; onPropertyChanged("BackupType"); }
        }

        public string CompanyId
        {
            get { return companyId; }
            set { companyId = value; onPropertyChanged("CompanyId"); }
        }

        /// <summary>
        /// Starts from new Year(null); YearId is the string view that a form binds to.
        /// </summary>
        public Year Year = new Year(null);

        public string YearId
        {
            get { return Year.ToString(); }
            // Setting YearId replaces the Year instance with a new one and raises no change
            // notification, unlike BackupType and CompanyId.
            set { this.Year = new Year(value); }
        }
                
        public string DbType;

        public string CompanyName;

        public string DateTaken;

        public string Filename;

        public string RestoreCompanyId;

        public string RestoreCompanyName;

        public string QuarofenVersion;

        public void SaveToFile(string path)
        {
            var container = new IniFile(path);
            container.SetKey("BackupType", BackupType.ToString());
            container.SetKey("DbType", DbType);
            container.SetKey("CompanyId", CompanyId);
            container.SetKey("CompanyName", CompanyName);
            // The year is written with ToString(true), while the YearId getter uses ToString();
            // LoadFromFile passes this saved text back into the Year constructor.
            container.SetKey("Year", Year.ToString(true));
            container.SetKey("DateTaken", Cv.ToString(DateTaken));
            // The version saved is always the running one, not the QuarofenVersion field.
            container.SetKey("QuarofenVersion", Version.VersionString);
            container.Save();
        }

        public void LoadFromFile(string path)
        {
            var container = new IniFile(path);
            container.Load();
            // Matching ignores case. A missing key gives Full, but a name that matches no
            // BackupType member makes Enum.Parse throw.
            BackupType = (BackupType)Enum.Parse(typeof(BackupType),
                container.GetKey("BackupType", EvriRio.Backup.BackupType.Full.ToString()), true);
            DbType = container.GetKey("DbType", string.Empty); ;
            CompanyId = container.GetKey("CompanyId", string.Empty);
            CompanyName = container.GetKey("CompanyName", string.Empty);
            // A missing Year key gives new Year(string.Empty), not the constructor's null form
            // used by the field initializer.
            Year = new Year(container.GetKey("Year", string.Empty));
            DateTaken = container.GetKey("DateTaken", "");
            // The loaded version lands in the field, while SaveToFile ignores the field and writes
            // the running version.
            QuarofenVersion = container.GetKey("QuarofenVersion", string.Empty);
        }

        /// <summary>
        /// Builds a file name such as "Quarofen Backup (full) &lt;DateTaken&gt;.zip"; CompanyName and
        /// DateTaken are used as they are, so characters not allowed in file names pass straight
        /// through.
        /// </summary>
        public string GetProposedFilename()
        {
            // Example: OneYearBridge with CompanyName "ABC" gives "Quarofen Backup (ABC, <year>,
            // Bridge) <DateTaken>.zip". A type matched by none of the branches gets no bracketed
            // part.
            string rc = "Quarofen Backup";
            if (BackupType == BackupType.Full)
                rc += " (full)";
            else if (BackupType == BackupType.OneCompanyFull)
                rc += " (" + CompanyName + ")";
            else if (BackupType == BackupType.OneYearFull)
                rc += " (" + CompanyName + ", " + Year.ToString(true) + ")";
            else if (BackupType == BackupType.OneYearBridge)
                rc += " (" + CompanyName + ", " + Year.ToString(true) + ", Bridge)";
            else if (BackupType == BackupType.OneYearAccounting)
                rc += " (" + CompanyName + ", " + Year.ToString(true) + ", Acnt)";
            else if (BackupType == BackupType.OneYearEmproriki)
                rc += " (" + CompanyName + ", " + Year.ToString(true) + ", Empor)";
            else if (BackupType == BackupType.RootArea)
                rc += " (root)";
            // An empty DateTaken still adds the space, giving a name that ends in " .zip".
            rc += " " + DateTaken;
            rc += ".zip";
            return rc;
        }

    } // class
} // namespace

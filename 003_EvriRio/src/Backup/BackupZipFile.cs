using System;
using System.Linq;
using Ionic.Zip;
using System.IO;

namespace EvriRio.Backup
{
    /// <summary>
    /// this class
    /// 1. convert many normally stored files into one compressed zip file
    /// 2. convert compressed zip file to many normally stored files
    /// </summary>
    public class BackupZipFile
    {
        private string filename;
        private readonly string backupInfoFilename = "Backup Info.txt";

        public BackupZipFile() : this(string.Empty) { }
        public BackupZipFile(string filename)
        {
            this.filename = filename;
        }

        /// <summary>filename where backup is to be saved to, or loaded from</summary>
        public string Filename 
        {
            get { return filename; }
            set { filename = value; }
        }

        public string BackupInfoFilename
        {
            get { return backupInfoFilename; }
        }

        /// <summary>will look for a file comtainig info about the backup in the backup file stored in this.filename</summary>
        public BackupOptions ReadBackupInfo()
        {
            // Opens the backup zip named by filename; a missing or corrupt file makes the ZipFile
            // constructor throw before any entry is searched.
            using (var zf = new ZipFile(filename))
            {

            // find info file
            var entry = zf.Entries.FirstOrDefault(delegate(ZipEntry _entry)
            {
                return _entry.FileName == BackupInfoFilename;
            });
            // A zip without the info entry gives null rather than an exception, so callers must
            // check for null.
            if (entry == null) return null;

            // extract info file to temp location
            string dir = Path.GetTempPath();
            // The info file is written to the shared temp folder under its fixed name, so any file
            // already there with that name is overwritten.
            entry.Extract(dir, ExtractExistingFileAction.OverwriteSilently); 

            // read info file
            var br = new BackupOptions();
            br.LoadFromFile(dir + "\\" + BackupInfoFilename);
            File.Delete(dir + "\\" + BackupInfoFilename);

            return br;
            }
        }

        public void CompressFiles(string sourceDirectory)
        {            
            var f = new ZipFile();
            f.AddDirectory(sourceDirectory, string.Empty);

            // The zip is saved to a temp file first and then copied over the target, which
            // replaces a file of the same name.
            string filename = Path.GetTempFileName();
            f.Save(filename);
            File.Copy(filename, this.filename, true);
            File.Delete(filename);
        }

        public void DecompressFiles(string targetDirectory)
        {
            using (var f = new ZipFile(filename))
            {

            // An empty target means the current directory; the trailing separator stops a sibling
            // folder such as "C:\data2" from passing the prefix test against "C:\data".
            string baseDirectory = Path.GetFullPath(string.IsNullOrEmpty(targetDirectory) ? "." : targetDirectory);
            if (!baseDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseDirectory += Path.DirectorySeparatorChar;
            // Every entry is checked before anything is extracted, so one entry that escapes the
            // target directory stops the whole extract and no files are written.
            foreach (var entry in f.Entries)
            {
                string entryPath = Path.GetFullPath(Path.Combine(baseDirectory, entry.FileName));
                if (!entryPath.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase))
                    throw new IOException("zip entry " + entry.FileName + " is outside the target directory");
            }

            f.ExtractAll(targetDirectory, ExtractExistingFileAction.OverwriteSilently);
            }
        }

    } // class
}

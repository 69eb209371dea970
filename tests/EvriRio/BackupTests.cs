using System;
using System.IO;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Backup;
using Tests.Gl;
using Xunit;

namespace Tests.EvriRio
{
    public class BackupTests
    {
        /// <summary>
        /// MA-5 through EvriRio's Backup.Executor: the root area of a SQLite folder is backed up to
        /// a zip (options as GetBackupOptionsFromUser makes them), a record is lost, and the
        /// restore (options as GetRestoreOptionsFromUser reads them from the zip) brings it back.
        /// </summary>
        [Fact]
        public void RootAreaIsBackedUpAndRestoredFromAZip()
        {
            using (var folder = new SqliteFolder())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                var root = folder.Prepare(new QuarofenEnvironment()).RootTables;
                var day = (CalendarRec)root.Calendar.Create();
                day.Date = new DateTime(2024, 3, 5);
                day.NoteSet(9, "Συνάντηση");
                day.Insert();

                var executor = new Executor(root);
                var options = new BackupOptions { BackupType = BackupType.RootArea, DbType = "SQLite", DateTaken = DateTime.Now.ToString("dd-MM-yy HH+mm") };
                options.Filename = Path.Combine(folder.FilesPath, options.GetProposedFilename());
                executor.Backup(options, null);
                Assert.Equal(new[] { "Ειδοποίηση: Η διαδικασία ολοκληρώθηκε" }, dialogs.Seen);

                day.Delete();
                var restore = new BackupOptions { Filename = options.Filename, BackupType = BackupType.RootArea };
                executor.Restore(restore, null);
                Assert.Equal("Ειδοποίηση: Η διαδικασία ολοκληρώθηκε", dialogs.Seen[1]);
                Assert.Equal("Συνάντηση", root.Calendar.LoadRec(new DateTime(2024, 3, 5)).NoteGet(9));
            }
        }
    }
}

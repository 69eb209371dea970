using System;
using System.IO;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Backup;
using Tests.Gl;
using Xunit;

namespace Tests.Management
{
    public class BackupTests
    {
        /// <summary>
        /// MA-5, Backup and Restore of one company (all its years) through Backup.Executor as
        /// MainForm's backup() and restore() run it: the zip is made, the company's Gl data is
        /// changed, and the restore into the same company brings it back.
        /// </summary>
        [Fact]
        public void BacksUpACompanyAndRestoresIt()
        {
            using (var ma = new Install())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                var gl = new global::Gl.GlDatabase(new global::Gl.GlEnvironment(ma.Environment), "01", new Year(2024));
                gl.CreateDatabase();
                gl.OpenDatabase(true);
                gl.MigrateScheme(null);
                global::Gl.GlLogic.SaveAccountPicture("##.##.###", gl);
                gl.CloseDatabase();

                var executor = new Executor(ma.Root);
                var options = new BackupOptions { BackupType = BackupType.OneCompanyFull, CompanyId = "01", CompanyName = "Α", DbType = "SQLite", DateTaken = DateTime.Now.ToString("dd-MM-yy HH+mm") };
                options.Filename = Path.Combine(ma.Folder.FilesPath, options.GetProposedFilename());
                executor.Backup(options, null);

                gl.OpenDatabase(false);
                global::Gl.GlLogic.SaveAccountPicture("###.###", gl);
                gl.CloseDatabase();
                var restore = new BackupOptions { Filename = options.Filename, BackupType = BackupType.OneCompanyFull, RestoreCompanyId = "01" };
                executor.Restore(restore, null);

                Assert.Equal(new[] { "Ειδοποίηση: Η διαδικασία ολοκληρώθηκε", "Ειδοποίηση: Η διαδικασία ολοκληρώθηκε" }, dialogs.Seen);
                gl.OpenDatabase(false);
                Assert.Equal("##.##.###", global::Gl.GlLogic.LoadAccountPicture(gl));
                gl.CloseDatabase();
            }
        }
    }
}

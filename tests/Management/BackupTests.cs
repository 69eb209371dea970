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
        /// changed, and the restore into the same company brings it back. Then one year of
        /// εμπορική is backed up and restored, through the open and company dialogs, into another
        /// company.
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

                // One year of εμπορική, restored into another company: the open dialog, then the
                // target company is asked, and the year's items land in that company.
                foreach (var id in new[] { "01", "02" })
                {
                    var company = (Company)ma.Root.Sysdata.Create();
                    company.Id = id; company.Name = id == "01" ? "Α" : "Β"; company.Insert();
                    var right = (UserCmpRec)ma.Root.UserCmps.Create();
                    right.UserName = ma.Environment.User.UserName; right.CompanyId = id; right.Insert();
                }
                var em = new global::Em.EmDatabase(new global::Em.EmEnvironment(ma.Environment), "01", new Year(2024));
                em.CreateDatabase();
                em.OpenDatabase(true);
                em.MigrateScheme(null);
                var item = (global::Em.ItemRec)em.Items.Create();
                item.Item = "A1"; item.Descrip = "Βίδα inox"; item.Insert();
                em.CloseDatabase();
                options = new BackupOptions { BackupType = BackupType.OneYearEmproriki, CompanyId = "01", CompanyName = "Α", Year = new Year(2024), DbType = "SQLite", DateTaken = DateTime.Now.ToString("dd-MM-yy HH+mm") };
                options.Filename = Path.Combine(ma.Folder.FilesPath, options.GetProposedFilename());
                executor.Backup(options, null);

                dialogs.Seen.Clear();
                dialogs.Fill = Tests.PrintForms.PrintFormsTests.answer(options.Filename, "02: Β");
                restore = executor.GetRestoreOptionsFromUser(null);
                dialogs.Fill = null;
                executor.Restore(restore, null);
                Assert.Equal(3, dialogs.Seen.Count);
                Assert.StartsWith("Επιλογή εταιρίας", dialogs.Seen[1]);
                var target = new global::Em.EmDatabase(new global::Em.EmEnvironment(ma.Environment), "02", new Year(2024));
                Assert.True(target.DatabaseExists());
                // A database the restore created holds no scheme version: Management's upgrade
                // brings it in line, as the message on opening it asks.
                target.OpenDatabase(true);
                target.MigrateScheme(null);
                Assert.Equal("Βίδα inox", ((global::Em.ItemRec)target.Items.LoadRec("A1")).Descrip);
                target.CloseDatabase();
            }
        }
    }
}

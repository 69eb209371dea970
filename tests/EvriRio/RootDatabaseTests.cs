/*
 * Drives Em's main form through its private start method against a saved list of two connections.
 * Scripted dialogs pick the second connection and refuse the licence import. The test then checks
 * where the start stopped, from the form's private environment. It finishes the remaining start
 * steps by hand: user, company, year, and the company-year database, which must show the item
 * stored beforehand.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvriRio;
using EvriRio.DAL;
using Tests.Em;
using Tests.Gl;
using Xunit;

namespace Tests.EvriRio
{
    public class RootDatabaseTests
    {
        /// <summary>
        /// ALL-1 through Em's own onStartup: of two connections in Connections.xml the second
        /// (the company's SQLite folder) is chosen, its root opened with the version check on, and
        /// the start stops at the licence check (none stored, its import refused). Behind it,
        /// onStartup's next steps: the user, the company chosen, the user's year, the database opened.
        /// </summary>
        [Fact]
        public void ALL1_EmStartsOnTheChosenConnectionUpToTheLicenceThenOpensTheCompanyYear()
        {
            using (var em = new EmCompany())
            using (var dialogs = new Dialogs())
            using (var main = new DesignersTests.Main { IsMdiContainer = true })
            {
                em.Item("A1", "Βίδα");
                // The first connection points at an unused subfolder; the test passes only if the
                // second one, the company's own folder, is the one chosen.
                var other = new ConnectionPoint { Title = "Αλλη", ConnectionType = ConnectionType.SQLite, FilesPath = Path.Combine(em.Folder.FilesPath, "άλλη") };
                var chosen = em.Folder.Connection();
                chosen.Title = "Δοκιμή";
                ConnectionManager.SaveConnections(new List<ConnectionPoint> { other, chosen }, ConnectionManager.DefaultFilename);
                // Only the connection prompt gets row 1. Any other dialog with a grid is answered
                // OK, and dialogs without a grid get Cancel, which refuses the licence import.
                dialogs.Fill = f =>
                {
                    var grid = f.Controls.OfType<QuarofenGrid>().FirstOrDefault();
                    if (grid != null && f.Text == "Σύνδεση με") grid.CurrentRowNo = 1;
                    dialogs.Answer = grid != null ? DialogResult.OK : DialogResult.Cancel;
                };
                main.Show();
                var startup = typeof(global::Em.MainForm).GetMethod("onStartup", BindingFlags.Instance | BindingFlags.NonPublic);
                // The start must return false, stopping at the licence. The connections file is
                // deleted even on failure, so it cannot affect later starts.
                try { Assert.False((bool)startup.Invoke(main, null)); }
                finally { File.Delete(ConnectionManager.DefaultFilename); }
                // Exactly two dialogs appear: the connection choice, then the licence-not-found
                // message.
                Assert.True(dialogs.Seen.Count == 2 && dialogs.Seen[1].Contains("Η άδεια χρήσης δεν βρέθηκε"), string.Join("\n", dialogs.Seen));
                var env = (global::Em.EmEnvironment)typeof(global::Em.MainForm).GetField("environment", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(main);
                Assert.Equal(em.Folder.FilesPath, env.Connection.FilesPath);
                Assert.Equal("Εμπορική Α.Ε.", env.RootTables.Sysdata.LoadCompany("01").Name);
                // The licence and the user both stay null because the start stopped before it
                // reached them.
                Assert.Null(env.License);
                Assert.Null(env.User);

                env.License = new global::EvriRio.License.QuarofenLicense();
                env.User = QuarofenUi.UserSelection(env.RootTables, main, UserRight.Em, false);
                env.Company = QuarofenUi.CompanySelection(env.RootTables, env.User, "Επιλογή εταιρίας", env.User.LastCompany, main);
                env.Year = QuarofenUi.YearSelection(env.RootTables, env.User, env.Company, "Επιλογή έτους", QuarofenProgram.Em, false, Year.Current, main);
                Assert.True((bool)typeof(global::Em.MainForm).GetMethod("openCompanyAndYearDatabase", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, new object[] { env.Company, env.Year }));
                // Only one more dialog appears, the company choice, so the user and the year were
                // settled without asking.
                Assert.True(dialogs.Seen.Count == 3 && dialogs.Seen[2].StartsWith("Επιλογή εταιρίας"), string.Join("\n", dialogs.Seen));
                Assert.Equal("24", env.EmDatabase.Year.ToString());
                Assert.Equal("Βίδα", env.EmDatabase.Items.LoadRec("A1").Descrip);
                // Both databases are closed before the folder is disposed.
                env.EmDatabase.CloseDatabase();
                env.RootTables.CloseDatabase();
            }
        }
    }
}

using System.Windows.Forms;
using EvriRio;
using Tests.Gl;
using Xunit;

namespace Tests.Management
{
    public class CompaniesTests
    {
        /// <summary>
        /// MA-1 through ManageCompaniesForm's Δημιουργία on a fresh root: the first company gets
        /// its em, bridge, gl and sx databases of the current year, created and migrated; the second
        /// is copied from it (its parameters and the users' rights come along).
        /// </summary>
        [Fact]
        public void CreatesTheFirstCompanyAndASecondFromIt()
        {
            using (var ma = new Install())
            using (var dialogs = new Dialogs(DialogResult.OK) { Fill = Install.Typing("Πρώτη Α.Ε.") })
            {
                var form = ma.Companies();
                Install.Call(form, "newCompanyClicked", (object)null);
                Assert.Equal("Πρώτη Α.Ε.", ma.Root.Sysdata.LoadCompany("01").Name);
                foreach (var db in Databases(ma, "01"))
                {
                    db.OpenDatabase(false);
                    Assert.True(db.IsCorrectScheme, db.Caption);
                    db.CloseDatabase();
                }

                // The second copies from the first: its parameters and who may open it.
                var gl = (global::Gl.GlDatabase)Databases(ma, "01")[2];
                gl.OpenDatabase(false);
                global::Gl.GlLogic.SaveAccountPicture("##.##.###", gl);
                gl.CloseDatabase();
                var right = (UserCmpRec)ma.Root.UserCmps.Create();
                right.UserName = ma.Environment.User.UserName;
                right.CompanyId = "01";
                right.Insert();
                dialogs.Fill = Install.Typing("Δεύτερη Ε.Π.Ε.");
                Install.Call(form, "newCompanyClicked", (object)null);

                Assert.Equal(2, dialogs.Seen.Count);
                Assert.Equal("Δεύτερη Ε.Π.Ε.", ma.Root.Sysdata.LoadCompany("02").Name);
                Assert.NotNull(ma.Root.UserCmps.LoadRec(ma.Environment.User.UserName, "02"));
                gl = (global::Gl.GlDatabase)Databases(ma, "02")[2];
                gl.OpenDatabase(false);
                Assert.Equal("##.##.###", global::Gl.GlLogic.LoadAccountPicture(gl));
                gl.CloseDatabase();
                Assert.True(Databases(ma, "02")[3].DatabaseExists());
            }
        }

        /// <summary>
        /// MA-1 Μετονομασία and Διαγραφή on the grid's current company: a rename, one year of two
        /// deleted, a whole company deleted with its databases and rights, the last one refused.
        /// </summary>
        [Fact]
        public void RenamesAndDeletesAYearAndACompanyButNotTheLast()
        {
            using (var ma = new Install())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                var form = ma.Companies();
                dialogs.Fill = Install.Typing("Α");
                Install.Call(form, "newCompanyClicked", (object)null);
                dialogs.Fill = Install.Typing("Β");
                Install.Call(form, "newCompanyClicked", (object)null);
                new global::Em.EmDatabase(ma.Environment, "01", new Year(2023)).CreateDatabase();
                Install.Call(form, "refreshData");
                var grid = (QuarofenGrid)Install.Field(form, "grid");

                grid.CurrentRowNo = 0;
                dialogs.Fill = Install.Typing("Άλφα Α.Ε.");
                Install.Call(form, "renameCompanyClicked", (object)null);
                Assert.Equal("Άλφα Α.Ε.", ma.Root.Sysdata.LoadCompany("01").Name);

                dialogs.Fill = null;
                dialogs.Seen.Clear();
                Install.Call(form, "deleteCompanyClicked", (object)null); // the first of two years
                Assert.Equal("Διαχείριση Εταιριών: Το έτος διαγράφηκε", dialogs.Seen[2]);
                Assert.Single(ma.Root.Driver.GetExistingDatabasesYears("01"));

                Install.Call(form, "deleteCompanyClicked", (object)null); // its only year: the company
                Assert.Null(ma.Root.Sysdata.LoadCompany("01"));
                Assert.Empty(ma.Root.Driver.GetExistingDatabasesYears("01"));

                dialogs.Seen.Clear();
                Install.Call(form, "deleteCompanyClicked", (object)null);
                Assert.Equal(new[] { "Διαχείριση Εταιριών: Δεν μπορεί να διαγραφεί η τελευταία εταιρία" }, dialogs.Seen);
                Assert.Equal(4, ma.Root.Driver.GetExistingDatabasesNames("02", Year.Current).Count);
            }
        }

        static DatabaseWithTables[] Databases(Install ma, string company)
        {
            var env = ma.Environment;
            return new DatabaseWithTables[] {
                new global::Em.EmDatabase(new global::Em.EmEnvironment(env), company, Year.Current),
                new BridgeDatabase(new global::Em.EmEnvironment(env), company, Year.Current),
                new global::Gl.GlDatabase(new global::Gl.GlEnvironment(env), company, Year.Current),
                new global::Sx.SxDatabase(new global::Sx.SxEnvironment(env), company, Year.Current) };
        }
    }
}

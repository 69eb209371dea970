/*
 * Runs one end-to-end test against a MySQL server named by an environment variable, and does
 * nothing when that variable is unset. It builds a root database under a per-run name prefix and
 * creates a company through the companies form. It then opens each of that company's databases,
 * reopens the root as a program start would, and reads the records back. Through Em it keeps an
 * item, a customer and a sale. A finally block drops the databases whatever the outcome, so the
 * server does not keep leftovers from a failed run.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;
using EvriRio;
using EvriRio.DAL;
using Tests.Em;
using Tests.Gl;
using Tests.Management;
using Xunit;

namespace Tests.EvriRio
{
    public class MySqlTests
    {
        /// <summary>
        /// ALL-1 on a MySQL connection: root created and migrated, Management's first company
        /// (its em, bridge, gl and sx databases, and Kepyo's as its start makes it), then Em opens
        /// that company and year and keeps an item and a sale. Every database of the run is dropped.
        /// </summary>
        [Fact]
        public void RootDatabaseIsCreatedMigratedAndKeepsRecordsOnMySql()
        {
            var setting = System.Environment.GetEnvironmentVariable("QUAROFEN_TEST_MYSQL");
            // An unset or empty variable makes the test pass without touching any server.
            if (string.IsNullOrEmpty(setting))
                return;
            // The builder splits the connection string into key/value pairs, and its keys are
            // matched case-insensitively; a missing key makes the indexer throw.
            var parts = new DbConnectionStringBuilder { ConnectionString = setting };
            var environment = new global::Em.EmEnvironment();
            environment.Connection = new ConnectionPoint
            {
                ConnectionType = ConnectionType.MySQL,
                HostAddress = (string)parts["server"],
                HostUsername = (string)parts["user"],
                HostPassword = (string)parts["password"],
                DatabaseNamesPrefix = "qt" + Guid.NewGuid().ToString("N").Substring(0, 8) + "_",
            };
            // The root is created and migrated over the environment's MySQL connection; the prefix
            // gives names such as "qt1a2b3c4d_…", unique to this run.
            var root = SqliteFolder.CreateRoot(environment);
            try
            {
                Assert.True(root.IsCorrectScheme);
                var day = (CalendarRec)root.Calendar.Create();
                day.Date = new DateTime(2024, 2, 29);
                day.NoteSet(9, "Συνάντηση");
                day.Insert();

                // Management: Εταιρίες, Δημιουργία.
                environment.License = new global::EvriRio.License.QuarofenLicense();
                environment.User = QuarofenUi.UserSelection(root, null, UserRight.None, true);
                using (var dialogs = new Dialogs(DialogResult.OK) { Fill = Install.Typing("Δοκιμαστική Α.Ε. 'Ο'") })
                using (var form = (Form)Install.New("ManageCompaniesForm", environment))
                {
                    form.Show();
                    // Calls the form's new-company handler by name with a null argument, as a
                    // click would.
                    Install.Call(form, "newCompanyClicked", (object)null);
                    Assert.Single(dialogs.Seen);
                }
                // This database is created, opened and migrated explicitly before the loop below
                // reopens it along with the others.
                var kepyo = new global::Kepyo.KepyoDatabase(environment, "01", Year.Current);
                kepyo.CreateDatabase();
                kepyo.OpenDatabase(true);
                kepyo.MigrateScheme(null);
                foreach (DatabaseWithTables db in new DatabaseWithTables[] {
                    new global::Em.EmDatabase(environment, "01", Year.Current), new BridgeDatabase(environment, "01", Year.Current),
                    new global::Gl.GlDatabase(new global::Gl.GlEnvironment(environment), "01", Year.Current),
                    new global::Sx.SxDatabase(new global::Sx.SxEnvironment(environment), "01", Year.Current), kepyo })
                {
                    // Opening and then closing each one shows that every database of company "01"
                    // exists on the server.
                    db.OpenDatabase(false);
                    db.CloseDatabase();
                }
                root.CloseDatabase();

                // A program's start: the version check on, then the records read back.
                environment.RootTables = new RootDatabase(environment);
                environment.RootTables.OpenDatabase(false);
                environment.User = QuarofenUi.UserSelection(environment.RootTables, null, UserRight.Em, false);
                var company = environment.RootTables.Sysdata.LoadCompany("01");
                Assert.Equal("Δοκιμαστική Α.Ε. 'Ο'", company.Name);
                Assert.Equal("Συνάντηση", environment.RootTables.Calendar.LoadRec(new DateTime(2024, 2, 29)).NoteGet(9));

                using (var em = new EmCompany(environment, company, Year.Current))
                using (var main = EmJobsTests.host())
                using (var dialogs = new Dialogs())
                {
                    em.Param(em.Db.Artabl.SaleTypes, "ΤΙΜ", "Τιμολόγιο", null, null, null, null, null, "+ N N", "+ N N", "+ N");
                    em.Item("A1", "Βίδα", 2.5m);
                    em.Person(true, "Π001", "Πελάτης Α");
                    var form = EmJobsTests.open(main, new global::Em.SaleForm(em.Db));
                    EmJobsTests.choose(form, "Νέα εγγραφή");
                    var sale = (global::Em.SaleRec)form.IModel;
                    sale.InvCode = "ΤΙΜ";
                    sale.InvNo = 1;
                    sale.InvDate = DateTime.Today;
                    sale.CustNo = "Π001";
                    EmJobsTests.addLine(sale, em.Db.SaleLines, "A1", 4, 2.5m);
                    EmJobsTests.commit(form);
                    Assert.Empty(dialogs.Seen);
                    Assert.Equal("Βίδα", em.Db.Items.LoadRec("A1").Descrip);
                    Assert.Equal(4m, em.Db.Items.LoadRec("A1").YtdExQty);
                    // Sub 1 of the sale is 4 × 2.5 = 10.
                    Assert.Equal(10m, ((global::Em.SaleRec)em.Db.Sales.LoadMany()[0]).GetSub(1));
                    // The balance of 12.4 is 2.4 above the line's 10, so the customer's balance
                    // takes in more than sub 1.
                    Assert.Equal(12.4m, em.Db.Customers.LoadRec("Π001").Ypoloipo);
                }
            }
            finally
            {
                // A new driver is used because the root may already be closed or may have failed.
                // It drops every database it lists for this connection, including those left by a
                // half-finished run.
                var driver = DatabaseDriver.Create(environment.Connection);
                driver.Connect();
                foreach (var name in driver.GetDatabases())
                    driver.DropDatabase(name);
                driver.Disconnect();
            }
        }
    }
}

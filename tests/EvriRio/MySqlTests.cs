using System;
using System.Data.Common;
using EvriRio;
using EvriRio.DAL;
using Xunit;

namespace Tests.EvriRio
{
    public class MySqlTests
    {
        [Fact]
        public void RootDatabaseIsCreatedMigratedAndKeepsRecordsOnMySql()
        {
            var setting = System.Environment.GetEnvironmentVariable("QUAROFEN_TEST_MYSQL");
            if (string.IsNullOrEmpty(setting))
                return;
            var parts = new DbConnectionStringBuilder { ConnectionString = setting };
            var environment = new QuarofenEnvironment();
            environment.Connection = new ConnectionPoint
            {
                ConnectionType = ConnectionType.MySQL,
                HostAddress = (string)parts["server"],
                HostUsername = (string)parts["user"],
                HostPassword = (string)parts["password"],
                DatabaseNamesPrefix = "qt" + Guid.NewGuid().ToString("N").Substring(0, 8) + "_",
            };
            var root = SqliteFolder.CreateRoot(environment);
            try
            {
                Assert.True(root.IsCorrectScheme);
                var company = (Company)root.Sysdata.Create();
                company.Id = root.Sysdata.GetNextCompanyId();
                company.Name = "Δοκιμαστική Α.Ε. 'Ο'";
                company.Insert();
                var day = (CalendarRec)root.Calendar.Create();
                day.Date = new DateTime(2024, 2, 29);
                day.NoteSet(9, "Συνάντηση");
                day.Insert();
                root.CloseDatabase();

                // A program's start: the version check on, then the records read back.
                var again = new RootDatabase(environment);
                again.OpenDatabase(false);
                Assert.Equal("Δοκιμαστική Α.Ε. 'Ο'", again.Sysdata.LoadCompany(company.Id).Name);
                Assert.Equal("Συνάντηση", again.Calendar.LoadRec(new DateTime(2024, 2, 29)).NoteGet(9));
                again.CloseDatabase();
            }
            finally
            {
                root.DropDatabase();
                root.CloseDatabase();
            }
        }
    }
}

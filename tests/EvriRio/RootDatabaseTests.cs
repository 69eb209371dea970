using EvriRio;
using Xunit;

namespace Tests.EvriRio
{
    public class RootDatabaseTests
    {
        [Fact]
        public void RootDatabaseIsCreatedMigratedAndKeepsACompany()
        {
            using (var folder = new SqliteFolder())
            {
                var environment = folder.Prepare(new QuarofenEnvironment());
                var root = environment.RootTables;
                Assert.True(root.IsCorrectScheme);

                var company = (Company)root.Sysdata.Create();
                company.Id = root.Sysdata.GetNextCompanyId();
                company.Name = "Δοκιμαστική Α.Ε.";
                company.Insert();
                root.CloseDatabase();

                // A second start opens it with the version check on, as every program but
                // Management does.
                var again = new RootDatabase(environment);
                again.OpenDatabase(false);
                var loaded = again.Sysdata.LoadCompany("01");
                Assert.Equal("Δοκιμαστική Α.Ε.", loaded.Name);
                again.CloseDatabase();
            }
        }
    }
}

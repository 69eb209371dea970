using System;
using System.IO;
using EvriRio;
using EvriRio.DAL;

namespace Tests
{
    /// <summary>
    /// A folder of SQLite files of its own, as a program keeps them when no Connections.xml is
    /// there, with the root database created and migrated the way Management does it at start.
    /// </summary>
    public sealed class SqliteFolder : IDisposable
    {
        public readonly string FilesPath;

        public SqliteFolder()
        {
            FilesPath = Path.Combine(Path.GetTempPath(), "quarofen-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(FilesPath);
        }

        public ConnectionPoint Connection()
        {
            var cp = new ConnectionPoint();
            cp.ConnectionType = ConnectionType.SQLite;
            cp.FilesPath = FilesPath;
            return cp;
        }

        /// <summary>Management's onStartup: create if absent, open, migrate.</summary>
        public static RootDatabase CreateRoot(QuarofenEnvironment environment)
        {
            environment.RootTables = new RootDatabase(environment);
            if (!environment.RootTables.DatabaseExists())
                environment.RootTables.CreateDatabase();
            environment.RootTables.OpenDatabase(true);
            environment.RootTables.MigrateScheme(null);
            return environment.RootTables;
        }

        public QuarofenEnvironment Prepare(QuarofenEnvironment environment)
        {
            environment.Connection = Connection();
            CreateRoot(environment);
            return environment;
        }

        public void Dispose()
        {
            try { Directory.Delete(FilesPath, true); } catch (IOException) { }
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EvriRio;
using Tests.Gl;
using Xunit;

namespace Tests.Management
{
    public class DbVersionsTests
    {
        /// <summary>
        /// MA-3 through ManageDbVersionsForm (Upgrader.GatherEntries): a Gl database left behind the
        /// program's version, a table missing, is listed as needing an upgrade; Αναβάθμιση όλων
        /// migrates it (UpgradeEntry.Upgrade) and the table is back; left behind again, the /upgrade
        /// start (MainForm.performAutomaticUpgrade) brings it up, and leaves a newer one as it is.
        /// </summary>
        [Fact]
        public void ListsAnOldDatabaseAndUpgradesIt()
        {
            using (var ma = new Install())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                var gl = new global::Gl.GlDatabase(new global::Gl.GlEnvironment(ma.Environment), "01", new Year(2024));
                gl.CreateDatabase();
                gl.OpenDatabase(true);
                gl.MigrateScheme(null);
                gl.Driver.DropTable(gl.Arthra.Name);
                gl.Driver.SetUserVersion(global::Gl.GlDatabase.StaticSchemeVersion - 1);
                gl.CloseDatabase();

                var form = (QuarofenForm)Install.New("ManageDbVersionsForm", ma.Environment);
                form.Show();
                Assert.Equal(new[] { "gl Χρειάζεται αναβάθμιση", "root OK" }, Statuses(form));

                Install.Call(form, "upgradeAllClicked", (object)null);
                Assert.Equal(new[] { "gl OK", "root OK" }, Statuses(form));
                gl.OpenDatabase(false);
                Assert.True(gl.Driver.TableExists(gl.Arthra.Name));
                gl.Driver.SetUserVersion(global::Gl.GlDatabase.StaticSchemeVersion - 1);
                gl.CloseDatabase();

                using (var main = Install.Main(ma.Environment))
                {
                    Install.Call(main, "performAutomaticUpgrade");
                }
                Install.Call(form, "refreshData");
                Assert.Equal(new[] { "gl OK", "root OK" }, Statuses(form));
                Assert.Empty(dialogs.Seen.Where(s => s.Contains("Σφάλμα")));

                // A database of a newer program is left at its version by the /upgrade start.
                gl.OpenDatabase(true);
                gl.Driver.SetUserVersion(global::Gl.GlDatabase.StaticSchemeVersion + 1);
                gl.CloseDatabase();
                using (var main = Install.Main(ma.Environment))
                {
                    Install.Call(main, "performAutomaticUpgrade");
                }
                Install.Call(form, "refreshData");
                Assert.Equal(new[] { "gl Υπάρχει ήδη μεταγενέστερη έκδοση!!!", "root OK" }, Statuses(form));
            }
        }

        /// <summary>
        /// The upgrade of an Em database from before the OLAP facts had a line number (version 35
        /// or lower): a facts table that already has TXN_LINENO keeps its gathered rows; one
        /// without it is emptied, to be gathered again, and gets the column.
        /// </summary>
        [Fact]
        public void AnOldEmDatabaseKeepsOrEmptiesItsOlapFacts()
        {
            using (var em = new Tests.Em.EmCompany())
            {
                var facts = em.Db.OlapFacts;
                var row = (global::EvriRio.Record)facts.Create();
                row["DOMAIN"] = "PVL";
                row["TXN_COMP_ID"] = em.Company.Id;
                row["TXN_YEAR_ID"] = "24";
                row["TXN_INVCODE"] = "ΤΙΜ";
                row["TXN_SEIRA"] = 1;
                row["TXN_INVNO"] = 1;
                row["TXN_LINENO"] = 1;
                row["QTY"] = 4m;
                row.Insert();

                em.Db.Driver.SetUserVersion(34);
                em.Db.MigrateScheme(null);
                Assert.Equal(global::Em.EmDatabase.StaticSchemeVersion, em.Db.Driver.GetUserVersion());
                Assert.Equal(1, facts.Count());

                // The same table as it was before the line number.
                var old = facts.GetStructure();
                old.Fields.Remove(old.FindField("TXN_LINENO"));
                old.FindIndex("pk").FieldNames.Remove("TXN_LINENO");
                em.Db.Driver.MigrateStructure(facts.Name, em.Db.Driver.GetTableStructure(facts.Name), old);
                em.Db.Driver.SetUserVersion(34);
                em.Db.MigrateScheme(null);
                Assert.True(em.Db.Driver.GetTableStructure(facts.Name).ContainsField("TXN_LINENO"));
                Assert.Equal(0, facts.Count());
            }
        }

        static string[] Statuses(QuarofenForm form)
        {
            var lines = (IEnumerable<object>)((IModel)form.BoundModel)["Lines"];
            return lines.Select(e => Install.Property(e, "Name") + " " + Install.Property(e, "Status")).OrderBy(s => s).ToArray();
        }
    }
}

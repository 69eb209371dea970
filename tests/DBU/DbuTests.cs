/*
 * Drives DBU's tree actions and the forms they open against a company folder seeded by GlCompany.
 * It calls MainForm's private methods by reflection rather than through its menus. Each test
 * builds a Dbu fixture, which seeds one account and one entry, shows the main window, points its
 * environment at the folder's connection and refreshes the tree. Disposing the fixture closes the
 * child forms, the window, the root tables and the folder, in that order. Tests take the last
 * child form of a given type, search its controls for the first grid, and check the bound rows,
 * the dialogs recorded by Dialogs and the database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DBU;
using MainForm = DBU.MainForm;
using DBU.Forms;
using EvriRio;
using EvriRio.DAL;
using GlCompany = Tests.Gl.GlCompany;
using EntryRec = Gl.EntryRec;
using GlDatabase = Gl.GlDatabase;
using Dialogs = Tests.Gl.Dialogs;
using Xunit;

namespace Tests.DBU
{
    /// <summary>
    /// DBU's jobs (JOBS.md DB-1..DB-7) over a SQLite folder that Management and Gl have filled
    /// (GlCompany: root.db, CMP01/ET24/gl.db), through MainForm's tree methods and the forms they
    /// open as MDI children. The tree's menu handlers ask (InputBox, Confirm) before they call
    /// these methods.
    /// </summary>
    [Collection("Gl")]
    public class DbuTests
    {
        /// <summary>
        /// Per-test fixture: every field is built in the constructor and released in Dispose, so
        /// each test works on its own GlCompany and MainForm.
        /// </summary>
        sealed class Dbu : IDisposable
        {
            /// <summary>
            /// Seeded in the constructor and then left closed. Tests that read rows back open its
            /// Db themselves and close it again.
            /// </summary>
            public readonly GlCompany Gl = new GlCompany();
            public readonly MainForm Main = new MainForm();
            /// <summary>
            /// The gl database of company 01 for the year the entry uses. Tests pass it to the same
            /// MainForm methods that DB1 feeds with the tree node's Tag.
            /// </summary>
            public readonly DatabaseName GlDb;

            public Dbu()
            {
                // The description mixes a semicolon, quotes, an ampersand and angle brackets, so
                // DB2's CSV and XML round trips must escape and restore each of them.
                Gl.Account("38.00.000", "Ταμείο; \"κεντρικό\" & <Α>");
                // One entry of two lines on the same account, 12.5 on a different side in each.
                // DB2 expects exactly these two rows back after its round trips.
                Gl.Entry(1, new DateTime(2024, 3, 10), "38.00.000", 12.5m, 0m, "38.00.000", 0m, 12.5m);
                // Closed after seeding. Tables and the DBU forms open the file through drivers of
                // their own.
                Gl.Db.CloseDatabase();
                GlDb = new DatabaseName("01", new Year(2024), "gl");
                // The window opens (onStartup takes the program folder's data), then the user's
                // connection is chosen, as onStartup sets it.
                Main.Show();
                // Lets the messages queued by Show run before the environment is replaced below.
                Application.DoEvents();
                var environment = new QuarofenEnvironment();
                environment.Connection = Gl.Folder.Connection();
                // MainForm keeps its settings in a private environment field. Writing a fresh
                // environment holding the folder's connection there points every tree method at
                // the test's databases.
                typeof(MainForm).GetField("environment", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Main, environment);
                // Rebuilds the navigation tree from that connection. Without this call the tree
                // would still hold what startup loaded.
                Call("refreshTree");
            }

            /// <summary>
            /// Invokes a private instance method of MainForm by name and returns its boxed result,
            /// such as tryLoadCsv's bool. A TargetInvocationException is unwrapped, so a test sees
            /// the method's own exception. A misspelt name makes GetMethod return null, and the
            /// call then fails with a NullReferenceException.
            /// </summary>
            public object Call(string name, params object[] args)
            {
                try { return typeof(MainForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Main, args); }
                catch (TargetInvocationException x) { throw x.InnerException; }
            }

            /// <summary>
            /// Read through reflection on every access, so it shows the nodes as the latest
            /// refreshTree or loadDatabaseTables call left them.
            /// </summary>
            public TreeNodeCollection Tree
            {
                get { return ((TreeView)typeof(MainForm).GetField("navigationTree", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Main)).Nodes; }
            }

            /// <summary>
            /// Opens the gl database through a separate driver, apart from any form, and returns
            /// its table names. The finally closes and disconnects even when the listing throws.
            /// </summary>
            public List<string> Tables()
            {
                var driver = DatabaseDriver.Create(Gl.Environment.Connection);
                driver.Connect();
                driver.OpenDatabase(GlDb);
                try { return driver.GetTablesNames(); }
                finally { driver.CloseDatabase(); driver.Disconnect(); }
            }

            /// <summary>
            /// Matches on the runtime type name and takes the last match in MdiChildren. Last
            /// throws when no child of that type is open.
            /// </summary>
            public QuarofenForm Child(string type)
            {
                return (QuarofenForm)Main.MdiChildren.Last(f => f.GetType().Name == type);
            }

            /// <summary>
            /// Children are closed while the main window still exists. The folder is disposed last,
            /// after the root tables are closed.
            /// </summary>
            public void Dispose()
            {
                foreach (var child in Main.MdiChildren) child.Close();
                Main.Dispose();
                Gl.Environment.RootTables.CloseDatabase();
                Gl.Folder.Dispose();
            }
        }

        /// <summary>
        /// Depth-first over the control tree: the first QuarofenGrid in Controls order wins,
        /// whether it is a direct child or nested. The result is null when the form has none.
        /// </summary>
        static QuarofenGrid grid(Control form)
        {
            foreach (Control c in form.Controls)
            {
                if (c is QuarofenGrid) return (QuarofenGrid)c;
                var inner = grid(c);
                if (inner != null) return inner;
            }
            return null;
        }

        /// <summary>
        /// Walks the tree as the user expands it: the company node, its year, its gl database, then
        /// the database's tables, and finally opens glacnt in a TableDataForm. The three rows are
        /// the whole of glacnt, of which DB4's query returns two, and they include the
        /// constructor's account.
        /// </summary>
        [Fact]
        public void DB1_TreeListsCompanyYearDatabasesAndTablesAndOpensATable()
        {
            using (var dbu = new Dbu())
            using (var dialogs = new Dialogs())
            {
                var company = dbu.Tree.Cast<TreeNode>().Single(n => n.Text == "01 Λογιστική Α.Ε.");
                Assert.Equal("2024", company.Nodes[0].Text);
                var gl = company.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "gl");
                Assert.Contains(dbu.Tree.Cast<TreeNode>(), n => n.Text == "root");

                // The node's Tag is the database it stands for, and its Nodes collection receives
                // the table nodes.
                dbu.Call("loadDatabaseTables", gl.Tag, gl.Nodes);
                Assert.Contains(gl.Nodes.Cast<TreeNode>(), n => n.Text == "glacnt");

                dbu.Call("launchTable", gl.Tag, "glacnt");
                var rows = grid(dbu.Child("TableDataForm")).BoundModelList;
                Assert.Equal(3, rows.Count);
                Assert.Contains(rows.Cast<IModel>(), r => Cv.ToString(r["GLACNT"]) == "38.00.000");
                // Dialogs records every dialog shown. An empty list means listing and opening
                // raised no message; otherwise the list becomes the failure text.
                Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));
            }
        }

        /// <summary>
        /// DB-2: the rows of a table (dates, amounts, text with separators and markup) exported
        /// (Εξαγωγή) to CSV, imported (Εισαγωγή) over the deleted rows, then the same in XML, the
        /// format and file chosen in their dialogs; saved with Καταχώρηση (DELETE + INSERT).
        /// </summary>
        [Fact]
        public void DB2_TableDataGoesOutToCsvAndXmlAndBackAndIsSaved()
        {
            using (var dbu = new Dbu())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                // A remark of two lines: CSV keeps it as one enclosed value over two lines.
                dbu.Gl.Db.OpenDatabase(false);
                dbu.Gl.Db.Entries.MassUpdate("RREM = " + dbu.Gl.Db.Driver.FormatString("Είσπραξη\r\nΜαρτίου"), "LINENO = 1");
                dbu.Gl.Db.CloseDatabase();
                dbu.Call("launchTable", dbu.GlDb, "glentr");
                var form = dbu.Child("TableDataForm");
                var rows = grid(form).BoundModelList;
                foreach (var format in new[] { "Comma Separated Values (CSV)", "Extensible Markup Language (XML)" })
                {
                    // The extension is the three letters before the closing parenthesis: "Comma
                    // Separated Values (CSV)" gives glentr.CSV, and the XML caption gives
                    // glentr.XML. The Fill made by PrintFormsTests.answer receives this path and
                    // the format caption.
                    dialogs.Fill = Tests.PrintForms.PrintFormsTests.answer(Path.Combine(dbu.Gl.Folder.FilesPath, "glentr." + format.Substring(format.Length - 4, 3)), format);
                    // Export, then import, through the form's own click handlers with a null
                    // sender. The row count staying at two after each round shows the import did
                    // not add to the exported rows.
                    foreach (var handler in new[] { "mnuExport_Click", "mnuImport_Click" })
                        form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
                    Assert.Equal(2, rows.Count);
                }

                // Only this commit writes to the database; until now both round trips lived in the
                // grid. Ten dialogs are expected across the four handler runs and the commit, with
                // none of them an error.
                form.PerformCommit();
                Assert.True(dialogs.Seen.Count == 10 && !dialogs.Seen.Any(s => s.Contains("Σφάλμα")), string.Join("\n", dialogs.Seen));
                dbu.Gl.Db.OpenDatabase(false);
                // Read in LINENO order, so lines[0] is the row whose remark was made two-line
                // above.
                var lines = dbu.Gl.Db.Entries.LoadMany(null, "LINENO", null);
                Assert.Equal(2, lines.Count);
                var first = (EntryRec)lines[0];
                Assert.Equal(new DateTime(2024, 3, 10), first.Date);
                Assert.Equal(12.5m, first.Credit);
                Assert.True(first.WinFlag);
                Assert.Equal("Ταμείο; \"κεντρικό\" & <Α>", first.AcntDescription);
                // Line breaks are compared as \n, so the check holds whether the round trip kept
                // CRLF or a lone LF.
                Assert.Equal("Είσπραξη\nΜαρτίου", first.Remark.Replace("\r\n", "\n"));
                dbu.Gl.Db.CloseDatabase();
            }
        }

        /// <summary>
        /// Adds a string field NOTE of size 20 to glacnt through TableStructureForm. After the
        /// commit the field is in the table's structure, and the three rows are still there.
        /// </summary>
        [Fact]
        public void DB3_TableStructureAddsAFieldAndKeepsTheRows()
        {
            using (var dbu = new Dbu())
            using (var dialogs = new Dialogs())
            {
                dbu.Call("launchTableStructure", dbu.GlDb, "glacnt");
                var form = dbu.Child("TableStructureForm");
                var structure = (TableStructure)form.BoundModel;
                structure.Fields.Add(new FieldStructure("NOTE", FieldType.String, 20, 0));
                form.PerformCommit();
                Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));

                dbu.Gl.Db.OpenDatabase(true);
                Assert.True(dbu.Gl.Db.Driver.GetTableStructure("glacnt").ContainsField("NOTE"));
                Assert.Equal(3, dbu.Gl.Db.Accounts.Count());
                dbu.Gl.Db.CloseDatabase();
            }
        }

        [Fact]
        public void DB4_SqlConsoleRunsAQueryOnCtrlEnter()
        {
            using (var dbu = new Dbu())
            using (var dialogs = new Dialogs())
            {
                dbu.Call("launchSqlConsole", dbu.GlDb);
                var form = dbu.Child("SqliteConsoleForm");
                // The SQL box is the first TextBox among the form's direct controls, or else among
                // their children. Deeper boxes are not searched, and First throws when there is
                // none.
                var text = form.Controls.OfType<TextBox>().Concat(form.Controls.Cast<Control>().SelectMany(c => c.Controls.OfType<TextBox>())).First();
                text.Text = "SELECT GLACNT, GLDEGR FROM glacnt WHERE GLDEGR > '1' ORDER BY GLACNT";
                var msg = new Message();
                // ProcessCmdKey is protected. Reflection calls it virtually, so the console's own
                // override handles Ctrl+Enter. The empty Message only fills the by-ref parameter.
                typeof(Form).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(form, new object[] { msg, Keys.Control | Keys.Enter });
                Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));
                var result = grid(form);
                // Of glacnt's three rows only 38.00 and 38.00.000 pass GLDEGR > '1', in GLACNT
                // order. The grid's columns follow the SELECT list, so column 1 is GLDEGR.
                Assert.Equal(new[] { "38.00", "38.00.000" }, result.BoundModelList.Cast<IModel>().Select(r => Cv.ToString(r["GLACNT"])));
                Assert.Equal("GLDEGR", result.Columns[1].Caption);
            }
        }

        /// <summary>DB-1 Αρχείο › Ανοιγμα of a .csv file, its code page chosen (UTF-8, the first).</summary>
        [Fact]
        public void DB1_CsvFileIsReadWithTheChosenCodePage()
        {
            using (var dbu = new Dbu())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                string file = Path.Combine(dbu.Gl.Folder.FilesPath, "persons.csv");
                // Semicolon-separated with CRLF lines and no byte-order mark, so nothing in the
                // file marks it as UTF-8. The quoted name keeps its inner semicolon as part of one
                // value.
                File.WriteAllText(file, "CODE;NAME\r\n01;\"Παπαδόπουλος; Α.Ε.\"\r\n02;Νίκου\r\n", new UTF8Encoding(false));
                var columns = new QuarofenGridColumnCollection();
                var rows = new ModelList();
                // tryLoadCsv fills the given column collection and row list and returns whether it
                // succeeded. On failure the assertion prints the dialogs seen.
                Assert.True((bool)dbu.Call("tryLoadCsv", file, columns, rows), string.Join("\n", dialogs.Seen));
                // The header row gives the column captions and the field names of each row; "02"
                // stays text with its leading zero.
                Assert.Equal("NAME", columns[1].Caption);
                Assert.Equal("Παπαδόπουλος; Α.Ε.", rows[0]["NAME"]);
                Assert.Equal("02", rows[1]["CODE"]);
            }
        }

        /// <summary>
        /// DB-1 Αρχείο › Ανοιγμα of a .dbf file in dBase III's layout, whose header (32·n+33, as
        /// its bytes 8-9 say) ends at the 0x0D with no filler byte after it.
        /// </summary>
        [Fact]
        public void DB1_DbaseFileIsReadWithItsFullValues()
        {
            using (var dbu = new Dbu())
            using (var dialogs = new Dialogs())
            {
                string file = Path.Combine(dbu.Gl.Folder.FilesPath, "items.dbf");
                // Two character fields, CODE of size 4 and NAME of size 20, and one record.
                Tests.Management.DosImportTests.Dbf(file, new[] { "CODE:4", "NAME:20" }, new[] { "A1", "Βίδα" });
                var bytes = File.ReadAllBytes(file).ToList();
                // The 32-byte header and two 32-byte field descriptors end at index 95, so the
                // terminator sits at index 96. Removing index 97, the byte after it, shortens the
                // header by one.
                bytes.RemoveAt(32 + 2 * 32 + 1);
                // Byte 8 is the low byte of the header length. Lowering it by one makes the stated
                // length match the shortened header, 32·2+33 = 97.
                bytes[8]--;
                File.WriteAllBytes(file, bytes.ToArray());
                var rows = new ModelList();
                Assert.True((bool)dbu.Call("tryLoadDbf", file, new QuarofenGridColumnCollection(), rows), string.Join("\n", dialogs.Seen));
                Assert.Equal("A1", rows[0]["CODE"]);
                Assert.Equal("Βίδα", rows[0]["NAME"]);
            }
        }

        /// <summary>
        /// DB-1 Αρχείο › Ανοιγμα of an .xls file, "the first row holds field names" chosen, then
        /// its sheet: the grid shows the sheet's rows under its column names.
        /// </summary>
        [Fact]
        public void DB1_ExcelFileShowsItsSheetsRows()
        {
            using (var dbu = new Dbu())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                string file = Path.Combine(dbu.Gl.Folder.FilesPath, "persons.xls");
                var data = new ModelList { new ModelBase { ["CODE"] = "01", ["AMOUNT"] = 12.5m }, new ModelBase { ["CODE"] = "02", ["AMOUNT"] = 3m } };
                // Writes one sheet, Πελάτες, with CODE and AMOUNT as its header row and the two
                // rows under it.
                new MsExcelManager().WriteExcelFile(file, true, "Πελάτες", new ArrayList { "CODE", "AMOUNT" }, data, 0);
                // Acts only on the dialog shown while exactly one dialog has been recorded, moving
                // its grid to row 1, the second entry. Every other dialog is answered OK as shown.
                dialogs.Fill = form => { if (dialogs.Seen.Count == 1) grid(form).CurrentRowNo = 1; };
                var columns = new QuarofenGridColumnCollection();
                var rows = new ModelList();
                Assert.True((bool)dbu.Call("tryLoadExcel", file, columns, rows), string.Join("\n", dialogs.Seen));
                Assert.Equal("AMOUNT", columns[1].Caption);
                Assert.Equal(2, rows.Count);
                Assert.Equal("02", rows[1]["CODE"]);
                // Converted before comparing, so the check holds for whatever numeric type the
                // sheet reader returns for 12.5.
                Assert.Equal(12.5m, Cv.ToDecimal(rows[0]["AMOUNT"]));
            }
        }

        /// <summary>
        /// DB-1 Αρχείο › Ανοιγμα of a .db file (DatabaseForm lists its tables), and DB-5 its
        /// version number: accepted as shown, it is written and read back.
        /// </summary>
        [Fact]
        public void DB5_OpenedDatabaseFileKeepsItsVersionNumber()
        {
            using (var dbu = new Dbu())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                // DatabaseForm is created by name from DBU's assembly, with its non-public
                // constructor allowed. GetType's true argument makes a missing type throw at once.
                var form = (QuarofenForm)Activator.CreateInstance(typeof(TableDataForm).Assembly.GetType("DBU.Forms.DatabaseForm", true), true);
                // SetData takes the gl database's file path, so the form opens the file directly,
                // not through the tree's connection.
                form.GetType().GetMethod("SetData").Invoke(form, new object[] { dbu.GlDb.GetFilePath(dbu.Gl.Folder.Connection()) });
                form.MdiParent = dbu.Main;
                form.Show();
                Assert.Contains(grid(form).BoundModelList.Cast<IModel>(), r => Cv.ToString(r["name"]) == "glentr");

                // Takes no arguments. With every dialog answered OK, it shows two dialogs, the
                // second of which quotes the version number written.
                form.GetType().GetMethod("onVersionNumber", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
                Assert.Equal(2, dialogs.Seen.Count);
                Assert.Contains("έκδοση της βάσης πλέον είναι " + GlDatabase.StaticSchemeVersion, dialogs.Seen[1]);
            }
        }

        /// <summary>
        /// Copy, rename and drop run in sequence on glacnt's copy, and glacnt itself must survive
        /// all three. Tables reopens the file for each check, so each check sees the current state.
        /// </summary>
        [Fact]
        public void DB6_TableIsCopiedRenamedAndDropped()
        {
            using (var dbu = new Dbu())
            {
                dbu.Call("copyTable", dbu.GlDb, "glacnt", "glacnt_copy");
                dbu.Call("renameTable", dbu.GlDb, "glacnt_copy", "glacnt_old");
                var tables = dbu.Tables();
                Assert.Contains("glacnt_old", tables);
                Assert.DoesNotContain("glacnt_copy", tables);
                dbu.Call("dropTable", dbu.GlDb, "glacnt_old");
                Assert.DoesNotContain("glacnt_old", dbu.Tables());
                Assert.Contains("glacnt", dbu.Tables());
            }
        }

        [Fact]
        public void DB7_DatabaseInfoIsShown()
        {
            using (var dbu = new Dbu())
            {
                dbu.Call("showDatabaseInfo", dbu.GlDb);
                var rows = grid(dbu.Child("ShowModelListForm")).BoundModelList.Cast<IModel>();
                Assert.Contains(rows, r => Cv.ToString(r["command"]) == "PRAGMA user_version" && Cv.ToString(r["result"]).Contains(GlDatabase.StaticSchemeVersion.ToString()));
                Assert.Contains(rows, r => Cv.ToString(r["command"]) == "PRAGMA integrity_check" && Cv.ToString(r["result"]).Contains("ok"));
            }
        }

        /// <summary>DB-8: Βοηθητικά › Ανάλυση Fast Text, a pasted serialized object shown field by field.</summary>
        [Fact]
        public void DB8_FastTextIsShownReadable()
        {
            // The object to paste holds two plain values and a collection of one nested object,
            // whose own field is set afterwards through GetCollection.
            var ft = new FastText();
            ft.Set("Code", "Α1");
            ft.Set("Qty", 3);
            ft.Set("Lines", new FastTextCollection { new FastText() });
            ft.GetCollection("Lines")[0].Set("Item", "Βίδα");
            // Filled by the dialog callback and read after the using block, once the fixture is
            // disposed.
            string shown = null;
            using (var dbu = new Dbu())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                // Runs for each memo dialog. The first time it pastes the serialized text and sets
                // shown to empty; later calls capture what the analysis shows, and the last call
                // wins.
                dialogs.Fill = f =>
                {
                    var memo = (IModel)((QuarofenForm)f).BoundModel;
                    // "Note=0x" is an entry that holds null.
                    if (shown == null) { memo["memo"] = ft.Serialize() + "Note=0x"; shown = ""; }
                    else shown = Cv.ToString(memo["memo"]);
                };
                dbu.Call("analyzeFastText");
            }
            // Top-level names are padded to the longest one, "Lines" with five letters, so "Code"
            // gets two spaces before "=" and "Lines" one. The nested "Item" is indented by a tab
            // and padded only within its own level.
            Assert.Contains("Code  = [str ] Α1", shown);
            Assert.Contains("Lines = Collection of 1", shown);
            Assert.Contains("\tItem = [str ] Βίδα", shown);
            Assert.Contains("Note  = [null] \r\n", shown);
        }
    }
}

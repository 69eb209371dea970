using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports.Executor;
using Em;
using Kepyo;
using Tests.Em;
using Tests.Gl;
using Xunit;

namespace Tests.Kepyo
{
    /// <summary>
    /// The Kepyo jobs (JOBS.md KE-1..KE-5) as MainForm's menu handlers run them, over an Em company
    /// whose ΚΕΠΥΟ limit (root Sysdata NUM2) is 1000, with the company's kepyo.db created,
    /// opened and migrated as createDefaultDatabaseIfNeeded does, then opened as
    /// openCompanyAndYearDatabase does. Em has sale type ΤΔ (ΚΕΠΥΟ sales, ΜΥΦ included) and two
    /// sales of 2024: Π1 2000 + 480 ΦΠΑ, Π2 300 without ΦΠΑ (VAT-exempt).
    /// </summary>
    public sealed class KepyoCompany : IDisposable
    {
        public readonly EmCompany Em = new EmCompany();
        public readonly KepyoEnvironment Environment;
        public readonly KepyoDatabase Db;

        public KepyoCompany()
        {
            var sysdata = Em.Environment.RootTables.Sysdata.LoadRec(new PrimaryKey("SYSID", Em.Company.Id));
            sysdata["NUM2"] = 1000m;
            sysdata.Update();

            Environment = new KepyoEnvironment(Em.Environment);
            var created = new KepyoDatabase(Environment, Em.Company.Id, Em.Db.Year);
            created.CreateDatabase();
            created.OpenDatabase(true);
            created.MigrateScheme(null);
            created.CloseDatabase();
            Db = new KepyoDatabase(Environment, Em.Company.Id, Em.Db.Year);
            Db.OpenDatabase(false);
            Environment.KepyoTables = Db;

            var pars = new string[16];
            pars[7] = "+ N+N";  // PA_PAR08: ΚΕΠΥΟ sign +, sales
            pars[15] = "N";     // PA_PAR16: in ΜΥΦ
            Em.Param(Em.Db.Artabl.SaleTypes, "ΤΔ", "Τιμολόγιο", pars);
            sale(1, customer("Π1", "Πελάτης Α", "123456783"), 2000m, 480m, "");
            sale(2, customer("Π2", "Πελάτης Β", "094014298"), 300m, 0m, "01");
        }

        PersonRec customer(string code, string name, string afm)
        {
            var c = Em.Person(true, code, name);
            c.Afm = afm;
            c.KepyoStatus = "N";
            c["ADDRESS1"] = "Ερμού 12";
            c["CITY"] = "Αθήνα";
            c.Update();
            return c;
        }

        void sale(int no, PersonRec cust, decimal sub, decimal tax, string exemption)
        {
            var s = (SaleRec)Em.Db.Sales.Create();
            s.InvCode = "ΤΔ"; s.InvSeira = 1; s.InvNo = no; s.InvDate = new DateTime(2024, 3, no);
            s.PersonCode = cust.PersonCode; s.Company = cust.Company;
            s.SetSub(1, sub); s.SetTax(1, tax);
            s["VAT_EXEMPTION"] = exemption;
            s.Insert();
        }

        public void Dispose()
        {
            Db.CloseDatabase();
            // Kepyo keeps its files under the program's folder (QuarofenPath).
            string files = Path.Combine(Application.StartupPath, "CMP" + Em.Company.Id, "ET" + Em.Db.Year.Id, "KEPYO");
            if (Directory.Exists(files)) Directory.Delete(files, true);
            for (var dir = Directory.GetParent(files); Directory.Exists(dir.FullName) && !Directory.EnumerateFileSystemEntries(dir.FullName).Any(); dir = dir.Parent)
                Directory.Delete(dir.FullName);
            Em.Dispose();
        }
    }

    public class KepyoJobsTests
    {
        static readonly Assembly kepyo = typeof(KepyoDatabase).Assembly;

        /// <summary>Kepyo's main window behind the licence check: its onStartup is skipped.</summary>
        class Main : global::Kepyo.MainForm { protected override void OnShown(EventArgs e) { } }

        /// <summary>Kepyo's helper classes are internal; MainForm makes them so.</summary>
        static object make(string type, params object[] args)
        {
            return Activator.CreateInstance(kepyo.GetType(type, true), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
        }

        static object call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method).Invoke(target, args);
        }

        [Fact]
        public void KE5_DatabaseIsSeededFromTheCompanyAndKeepsItsSettings()
        {
            using (var k = new KepyoCompany())
            using (var main = new Form { IsMdiContainer = true })
            using (var dialogs = new Dialogs())
            {
                Assert.Equal(1000m, k.Db.CompanySettings.KepyoLimit);

                // Βοηθητικά › Εταιρία; closing it reloads the settings.
                main.Show();
                var form = new global::Kepyo.SettingsForm(k.Db) { MdiParent = main };
                form.FormClosed += delegate { k.Db.ReloadCompanySettings(); };
                form.Show();
                var settings = (IModel)form.BoundModel;
                settings["COMPANY_NAME"] = "Εμπορική Β.Ε.";
                settings["CUSTS_SYGKENTROTIKES_SOURCE"] = "E";
                settings["VENDS_SYGKENTROTIKES_SOURCE"] = "S";
                settings["KEPYO_LIMIT"] = 1500m;
                form.PerformCommit();
                Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));
                Assert.Equal(1500m, k.Db.CompanySettings.KepyoLimit);
                Assert.Equal("S", k.Db.CompanySettings.VendsSygkentrotikesSource);
                Assert.Equal(1, k.Db.Settings.Count(null));
                Assert.Equal("Εμπορική Β.Ε.", k.Environment.RootTables.Sysdata.LoadCompany(k.Em.Company.Id).Name);
            }
        }

        /// <summary>
        /// Kepyo's first start for a user whom Management's users screen gave the company (no year
        /// stored yet, Em never opened): onStartup's steps after the company is chosen
        /// (createDefaultDatabaseIfNeeded, YearSelection, openCompanyAndYearDatabase) open the
        /// company's year, its newest Em year, not the current one.
        /// </summary>
        [Fact]
        public void FirstStartOpensTheCompanysYear()
        {
            using (var em = new EmCompany(DateTime.Today.Year - 2))
            using (var main = new global::Kepyo.MainForm())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                var granted = em.Environment.RootTables.UserCmps.LoadRec(em.Environment.User.UserName, em.Company.Id);
                granted.EmYear = "";
                granted.Update();
                var environment = new KepyoEnvironment(em.Environment);
                var type = typeof(global::Kepyo.MainForm);
                const BindingFlags inside = BindingFlags.Instance | BindingFlags.NonPublic;
                type.GetField("environment", inside).SetValue(main, environment);
                type.GetMethod("createDefaultDatabaseIfNeeded", inside).Invoke(main, new object[] { em.Company });
                var year = QuarofenUi.YearSelection(environment.RootTables, environment.User, em.Company, "Επιλογή έτους", QuarofenProgram.Kepyo, false, Year.Current, main);
                Assert.True((bool)type.GetMethod("openCompanyAndYearDatabase", inside).Invoke(main, new object[] { em.Company, year }), string.Join("\n", dialogs.Seen));
                Assert.Equal(em.Db.Year.ToString(true), environment.Year.ToString(true));
                environment.KepyoTables.CloseDatabase();
            }
        }

        [Fact]
        public void KE1_YearlySalesSummaryGoesToTheZipFileAndBack()
        {
            using (var k = new KepyoCompany())
            {
                // Ετήσιες Συγκεντρωτικές › Πωλήσεων σε αρχείο (MainForm.createOneFile), sources Em.
                var header = make("Kepyo.SyggHeaderData");
                call(header, "LoadFromString", k.Db.CompanySettings.SygkentrotikesHeaderData);
                var exec = make("Kepyo.SyggExec", k.Environment, k.Db.Company, k.Db.Year, k.Db.CompanySettings.KepyoLimit);
                var lines = (List<string>)call(exec, "GenerateLines", true, "E", "E", header, null);
                // Level 0 and 1, Π1 (Π2's 300 is under the limit of 1000), the customers' totals.
                Assert.Equal(4, lines.Count);
                Assert.Contains(lines, l => l.StartsWith("2") && l.Contains("123456783") && l.Contains("Πελάτης Α"));
                Assert.DoesNotContain(lines, l => l.Contains("094014298"));

                string path = call(exec, "GetFilesFolder", true) + "\\" + call(exec, "GetZipFileName", true);
                string entry = (string)call(exec, "GetCompressedFileName", true);
                call(exec, "LinesToZip", lines, path, entry);
                call(exec, "LinesToReadableTxt", lines, true);

                // Εμφάνιση Πωλήσεων από αρχείο.
                Assert.Equal(lines, (List<string>)call(exec, "LinesFromZip", path, entry));
                Assert.Null(call(exec, "LinesFromZip", path, "IL01.PIS"));

                // No credits: Πιστωτικών σε αρχείο finds nothing to write.
                Assert.Empty((List<string>)call(exec, "GenerateLines", false, "E", "E", header, null));

                // A customer sorted first with a credit of 1500 only: listed among the credits, so
                // Π1 is still the first sale below.
                var pars = new string[8];
                pars[7] = "+ N+   N"; // PA_PAR08: ΚΕΠΥΟ sign +, credit
                k.Em.Param(k.Em.Db.Artabl.SaleTypes, "ΠΤ", "Πιστωτικό", pars);
                var first = k.Em.Person(true, "Π0", "Αγοραστής");
                first.Afm = "094019245"; first.KepyoStatus = "N"; first.Update();
                var credit = (SaleRec)k.Em.Db.Sales.Create();
                credit.InvCode = "ΠΤ"; credit.InvSeira = 1; credit.InvNo = 1; credit.InvDate = new DateTime(2024, 3, 5);
                credit.PersonCode = "Π0"; credit.Company = "Αγοραστής"; credit.SetSub(1, 1500m);
                credit.Insert();

                // Συγκ. Πωλήσεων σε οθόνη (MainForm.createOneFile): the header form and the
                // output (Οθόνη) answered OK; the preview shows the lines made readable.
                using (var main = new Main())
                using (var dialogs = new Dialogs(DialogResult.OK))
                {
                    main.Show();
                    const BindingFlags inside = BindingFlags.Instance | BindingFlags.NonPublic;
                    typeof(global::Kepyo.MainForm).GetField("environment", inside).SetValue(main, k.Environment);
                    typeof(global::Kepyo.MainForm).GetMethod("createOneFile", inside).Invoke(main, new object[] { true, true });
                    var preview = (global::EvriRio.Reports.Executor.ReportViewForm)main.MdiChildren.Single();
                    var body = (ListBox)preview.GetType().GetField("lstReportBody", inside).GetValue(preview);
                    for (var until = DateTime.Now.AddSeconds(20); DateTime.Now < until && !body.Items.Cast<string>().Any(l => l.Contains("Τέλος εκτύπωσης")); )
                        Application.DoEvents();
                    Assert.Contains(body.Items.Cast<string>(), l => l.StartsWith("2     1 123456783 Πελάτης Α") && l.TrimEnd().EndsWith(" 2000.00"));
                }
            }
        }

        [Fact]
        public void KE2_MyfIsGatheredSavedLoadedBackAndEdited()
        {
            using (var k = new KepyoCompany())
            {
                // Νέες Συγκεντρωτικές › Αποθήκευση σε αρχείο, year 2024, months 1..3.
                var pars = new global::EvriRio.Gsis.MyfParameters
                {
                    IncludeRevenues = true, IncludeExpenses = true, Year = 2024, FromMonth = 1, ToMonth = 3, ActorAfm = "123456783"
                };
                var package = global::Kepyo.MYF.GatherStrategy.Gather(k.Db, pars);
                // The invoices are grouped per customer (ΑΦΜ) and kind.
                Assert.Equal(2, package.GroupedRevenues.Count);
                var inv = package.GroupedRevenues.First(i => i.Afm == "123456783");
                Assert.Equal(1, inv.InvoicesCount);
                Assert.Equal(2000m, inv.AmountWithoutVat);
                Assert.Equal(480m, inv.VatAmount);

                // A void invoice before the two it cancels from: one group, 1 invoice of 300.
                var voided = new global::Kepyo.MYF.Package();
                foreach (var amount in new[] { -100m, 100m, 300m })
                    voided.RevenueInvoices.Add(new global::Kepyo.MYF.RevenueInvoice { Afm = "123456783", AmountWithoutVat = Math.Abs(amount), IsVoid = amount < 0 });
                voided.GroupRevenueInvoices();
                Assert.Equal(300m, voided.GroupedRevenues.Single().AmountWithoutVat);
                Assert.Equal(1, voided.GroupedRevenues.Single().InvoicesCount);

                // The XML saved earlier under the proposed name stays beside the zip.
                string file = Path.Combine(k.Em.Folder.FilesPath, package.GetProposedFileName("zip"));
                string xml = Path.Combine(k.Em.Folder.FilesPath, package.GetProposedFileName("xml"));
                package.SaveToXmlFile(xml);
                package.SaveToZipFile(file);
                Assert.True(File.Exists(xml));
                var loaded = new global::Kepyo.MYF.Package();
                loaded.LoadFromZipFile(file);
                Assert.Equal("123456783", loaded.ActorAfm);
                Assert.Equal(3, loaded.Month);
                Assert.Equal(new DateTime(2024, 3, 31), loaded.PeriodEnd.Date);
                Assert.Equal(2300m, loaded.GroupedRevenues.Sum(i => i.AmountWithoutVat));

                // Διόρθωση αρχείου (the warning confirmed): MyfEditForm on the file, Π1's net value
                // changed, F10, confirmed; the file is written in place.
                using (var dialogs = new Dialogs(DialogResult.OK))
                {
                    var edit = new global::Kepyo.MyfEditForm { Filename = file };
                    edit.Show();
                    var row = ((IModel)edit.BoundModel).RelatedModelList("revenues").Cast<IModel>().First(r => (string)r["AFM"] == "123456783");
                    row["AMOUNT_WITHOUT_VAT"] = 1900m;
                    edit.PerformCommit();
                    Assert.Contains("αποθηκεύτηκε με επιτυχία", dialogs.Seen.Last());

                    // A file that is no zip: the error is shown, and F10 leaves the file as it was.
                    string broken = Path.Combine(k.Em.Folder.FilesPath, "broken.zip");
                    File.WriteAllText(broken, "όχι zip");
                    var none = new global::Kepyo.MyfEditForm { Filename = broken };
                    none.Show();
                    none.PerformCommit();
                    Assert.Equal("όχι zip", File.ReadAllText(broken));
                }
                loaded = new global::Kepyo.MYF.Package();
                loaded.LoadFromZipFile(file);
                Assert.Equal(new[] { 1900m, 300m }, loaded.GroupedRevenues.OrderBy(i => i.Afm == "123456783" ? 0 : 1).Select(i => i.AmountWithoutVat));
                Assert.Equal(3, loaded.Month);

                // A customer with a wrong ΑΦΜ stops the gathering.
                var bad = k.Em.Db.Customers.LoadRec("Π2");
                bad.Afm = "123456789";
                bad.Update();
                Assert.Contains("123456789", Assert.ThrowsAny<Exception>(() => { global::Kepyo.MYF.GatherStrategy.Gather(k.Db, pars); }).Message);
            }
        }

        [Fact]
        public void KE3_MyfFileIsUploadedAndItsPacketStatusRead()
        {
            using (var k = new KepyoCompany())
            using (var services = new TaxServicesStandIn())
            using (var dialogs = new Dialogs())
            {
                // The ΜΥΦ file as Νέες Συγκεντρωτικές › Αποθήκευση σε αρχείο writes it.
                var pars = new global::EvriRio.Gsis.MyfParameters { IncludeRevenues = true, Year = 2024, FromMonth = 1, ToMonth = 3, ActorAfm = "123456783" };
                var package = global::Kepyo.MYF.GatherStrategy.Gather(k.Db, pars);
                string zip = Path.Combine(k.Em.Folder.FilesPath, package.GetProposedFileName("zip"));
                package.SaveToZipFile(zip);

                // Αποστολή στη Γ.Γ.Π.Σ., then Κατάσταση πακέτου with the id it answered, after the credentials dialog.
                var uploader = make("Kepyo.MYF.MyfUploader");
                var type = uploader.GetType();
                type.GetField("Filename").SetValue(uploader, zip);
                type.GetField("Username").SetValue(uploader, "quarofen");
                type.GetField("Password").SetValue(uploader, "quarofen");
                Assert.True((bool)call(uploader, "Upload", (Form)null), string.Join("\n", dialogs.Seen));
                string id = System.Text.RegularExpressions.Regex.Match(dialogs.Seen.Single(), @"OK, ID: (\d+)").Groups[1].Value;
                type.GetField("StatusPackageId").SetValue(uploader, id);
                call(uploader, "PacketStatus", (Form)null);
                Assert.Contains("OK, ID: " + id, dialogs.Seen[1]);
            }
        }

        [Fact]
        public void KE4_VatExemptTransactionsReportGoesToATextFileAndTheScreen()
        {
            using (var k = new KepyoCompany())
            {
                // Εκτυπώσεις › Απαλλασσόμενες συναλλαγές (MainForm.vatExemptedTxns), to a text file.
                Dialogs.NoOpOpener();
                var dbEm = new EmDatabase(new EmEnvironment(k.Environment), k.Db.Company.Id, k.Db.Year);
                dbEm.OpenDatabase(false);
                string file = Path.Combine(k.Em.Folder.FilesPath, "exempt.txt");
                try
                {
                    var exec = new Executor((ReportBase)make("Kepyo.VatExemptedTxns", dbEm), k.Environment, null, null);
                    using (var dialogs = new Dialogs())
                    {
                        exec.Execute(exec.GetFifoCriteria(), new ReportOutputInfo { Type = ReportOutputType.TextFile, Filename = file, FileEncoding = Encoding.UTF8 });
                        Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));
                    }
                }
                finally { dbEm.CloseDatabase(); }
                string text = File.ReadAllText(file);
                Assert.Contains("ΑΠΑΛΛΑΣΣΟΜΕΝΕΣ ΣΥΝΑΛΛΑΓΕΣ", text);
                string line = text.Split('\n').Single(l => l.Contains("Πελάτης"));
                Assert.Contains("094014298", line);
                Assert.Contains("Ερμού 12 Αθήνα", line);
                Assert.Matches(@"\s1\s+300[,.]00\s*$", line);

                // The same menu entry to the screen (Οθόνη): the view runs the report after the
                // entry returns, over the database the entry opened, which closes with the view.
                // Closed at once, it either fails mid-read or is reopened by a read and left open.
                using (var main = new Main())
                using (var dialogs = new Dialogs(DialogResult.OK))
                {
                    main.Show();
                    const BindingFlags inside = BindingFlags.Instance | BindingFlags.NonPublic;
                    typeof(global::Kepyo.MainForm).GetField("environment", inside).SetValue(main, k.Environment);
                    typeof(global::Kepyo.MainForm).GetMethod("mnuVatExemptedTxns_Click", inside).Invoke(main, new object[] { null, EventArgs.Empty });
                    var preview = (ReportViewForm)main.MdiChildren.Single();
                    var body = (ListBox)preview.GetType().GetField("lstReportBody", inside).GetValue(preview);
                    for (var until = DateTime.Now.AddSeconds(20); DateTime.Now < until && !body.Items.Cast<string>().Any(l => l.Contains("Τέλος εκτύπωσης")) && !dialogs.Seen.Any(d => d.Contains("Σφάλμα")); )
                        Application.DoEvents();
                    Assert.False(dialogs.Seen.Any(d => d.Contains("Σφάλμα")), string.Join("\n", dialogs.Seen));
                    Assert.Matches(@"Πελάτης Β\s+094014298\s.*\s1\s+300[,.]00\s*$", body.Items.Cast<string>().Single(l => l.Contains("Πελάτης")));
                    var db = (EmDatabase)preview.ExecutionParams.Report.GetType().GetField("database", inside).GetValue(preview.ExecutionParams.Report);
                    Assert.True(db.IsDatabaseOpen());
                    preview.Close();
                    Assert.False(db.IsDatabaseOpen());
                }
            }
        }
    }
}

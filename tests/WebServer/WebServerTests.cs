/*
 * Starts the WebServer assembly's listener and tray handlers against a throwaway Em company,
 * reaching its types only by reflection through the Get, Set, Call, New and Type helpers of
 * Tests.Retail.Internals, and talks to it over loopback HTTP. The first test seeds an order type
 * with a print form, an item, a customer and two users, then starts ServerListener on a free port.
 * It walks through login, item and customer pages, building and committing an order, and the
 * tablet endpoints, checking both page text and database rows; a cookie container carries the
 * session from request to request. The second test drives the tray menu handlers for settings,
 * stop, start and exit, with settings saved to an ini file beside the executable, and probes the
 * port after each step. Both stop the listener in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using EvriRio;
using Em;
using Tests.Em;
using Xunit;
using static Tests.Retail.Internals;

namespace Tests.WebServer
{
    /// <summary>
    /// The web server (JOBS.md WS-2..WS-6) as Program.Main starts it after the licence check: the
    /// settings (company, year, order type, a free port), ServerListener.Start against the Em
    /// database, pages fetched over loopback with the session cookie, then Stop.
    /// </summary>
    public class WebServerTests
    {
        /// <summary>
        /// Loaded by name, so the tests need no compile-time reference to the server's types.
        /// </summary>
        static readonly Assembly Web = Assembly.Load("WebServer");

        static int freePort()
        {
            // Binding to port 0 lets the OS pick an unused port. Stopping the probe releases that
            // port for the server.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public void WS2to6_LoginItemsPersonsOrderCommitAndTabletOverHttp()
        {
            using (var em = new EmCompany())
            {
                // ΠΑΡ is the order type that the settings point at. Its last parameter names the
                // print form ΦΤ1, which is inserted below.
                em.Param(em.Db.Artabl.SaleTypes, "ΠΑΡ", "Παραγγελία", null, null, "+ N N N", null, null, null, null, null, null, "ΦΤ1  1PDF"); // form ΦΤ1 on the CUPS printer PDF
                // A one-canvas print form with two fields, the second printed with 2 decimals. It
                // is serialized through FastText into a PrintFormRec under prefix PVL.
                var form = new global::EvriRio.PrintForms.PrintForm();
                form.SetDefaultNewValues();
                var canvas = new global::EvriRio.PrintForms.Laser.Canvas { Location = new System.Drawing.PointF(0, 0), Size = new System.Drawing.SizeF(200, 50) };
                canvas.Children.Add(new global::EvriRio.PrintForms.Laser.Element { Text = "@mcompany1", Location = new System.Drawing.PointF(10, 10), Size = new System.Drawing.SizeF(150, 10) });
                canvas.Children.Add(new global::EvriRio.PrintForms.Laser.Element { Text = "@mtotal", Decimals = 2, Location = new System.Drawing.PointF(10, 20), Size = new System.Drawing.SizeF(150, 10) });
                form.Plates[0].Children.Add(canvas);
                var ft = new FastText();
                form.ToFastText(ft);
                var pf = (PrintFormRec)em.Environment.RootTables.PrintForms.Create();
                pf.Prefix = "PVL"; pf.Code = "ΦΤ1"; pf.Title = "Παραγγελία"; pf.Content = ft.Serialize();
                pf.Insert();
                // Price 5 with tax code 1 at 24%. The order's numbers follow from this: qty 3
                // gives 15, VAT 3.6, total 18.6.
                var a1 = em.Item("A1", "Βίδα γαλβανιζέ", 5m);
                a1.TaxCode1 = "1"; // ΦΠΑ 24%
                a1.Update();
                var cust = (CustomerRec)em.Person(true, "Π001", "Σιδηρικά Παπαδόπουλος");
                cust.PriceCode = "1";
                // This balance is what the customer's kartella page must show as 100.00.
                cust.ApXrevsh = 100m; // carried forward from earlier years
                cust.Update();
                // A salesman with the web right and access to the company (Management's users form).
                var user = (UserRec)em.Environment.RootTables.Users.Create();
                user.UserName = "ΠΩΛΗΤΗΣ";
                user.Password = "1234";
                user.AllowTablet = true;
                string rights = user.Rights;
                // SetRight edits the rights string by ref, so it is copied out of the user and
                // written back after the change.
                UserRightsMapper.SetRight(ref rights, UserRight.WebAccess, true);
                user.Rights = rights;
                user.Insert();
                // Gives the salesman access to the company for the year the server is set to.
                var ucr = (UserCmpRec)em.Environment.RootTables.UserCmps.Create();
                ucr.UserName = "ΠΩΛΗΤΗΣ";
                ucr.CompanyId = em.Company.Id;
                ucr.EmYear = "2024";
                ucr.Insert();
                // This user has no web right; its login must be refused with the access message.
                var plain = (UserRec)em.Environment.RootTables.Users.Create(); // a user without the web right
                plain.UserName = "ΑΠΛΟΣ";
                plain.Insert();

                // The static Environment must be set before Start so the server opens the Em
                // company's database.
                Set(Type(Web, "WebServer.WebServerApp"), "Environment", em.Environment);
                var settings = New(Web, "WebServer.ServerSettings");
                Set(settings, "CompanyId", em.Company.Id);
                Set(settings, "Year", "2024");
                Set(settings, "OrderInvCode", "ΠΑΡ");
                Set(settings, "OrderInvSeira", 1);
                Set(settings, "Port", freePort());
                Set(settings, "SessionDurationMinutes", 60);
                var listener = Type(Web, "WebServer.ServerListener");
                Call(listener, "Start", settings);
                // Waits up to 10 s for the private listener to report IsListening. The result is
                // not checked; if the wait times out, the requests that follow fail instead.
                System.Threading.SpinWait.SpinUntil(() => (Get(listener, "listener") as HttpListener)?.IsListening == true, 10000); // Start listens from its own thread
                // The cookie container keeps the session cookie from the login, so later requests
                // are authenticated. BaseAddress lets every call use a relative path.
                var client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() })
                {
                    BaseAddress = new Uri("http://localhost:" + Get(settings, "Port") + "/"),
                    Timeout = TimeSpan.FromSeconds(20)
                };
                // Both block on .Result. post returns the body whatever the status code, so error
                // pages can be asserted on too.
                Func<string, string> get = url => client.GetStringAsync(url).Result;
                Func<string, Dictionary<string, string>, string> post = (url, form) =>
                    client.PostAsync(url, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
                try
                {
                    // WS-2: the users' buttons, a wrong then the right password, the home page.
                    Assert.Contains("Είσοδος", get("items/index"));
                    string page = get("site/login");
                    Assert.Contains("ΠΩΛΗΤΗΣ", page);
                    Assert.Contains("/compass/compass.js", page);
                    var login = new Dictionary<string, string> { { "username", "ΠΩΛΗΤΗΣ" }, { "after", "" }, { "password", "0000" }, { "_submit_", "1" } };
                    Assert.Contains("Ο κωδικός δεν είναι σωστός", post("site/login2", login));
                    // Copies the form with only the username swapped, so login itself still names
                    // the salesman.
                    Assert.Contains("Ο χρήστης δεν έχει δικαιώματα πρόσβασης", post("site/login2", new Dictionary<string, string>(login) { ["username"] = "ΑΠΛΟΣ" }));
                    login["password"] = "1234";
                    // With the right password, the response is the home page and the session
                    // cookie is set.
                    Assert.Contains("Αρχική σελίδα", post("site/login2", login));

                    // WS-3, WS-4: an item's and a customer's page.
                    Assert.Contains("Βίδα γαλβανιζέ", get("items/view?item=A1"));
                    Assert.Contains("Βίδα γαλβανιζέ", get("items/search?q=Βίδα"));
                    // Greek ids are escaped before going into the query string.
                    Assert.Contains("Σιδηρικά Παπαδόπουλος", get("persons/view?type=c&id=" + Uri.EscapeDataString("Π001")));
                    Assert.Contains("Υπόλοιπο: 100.00", get("persons/kartella?type=c&id=" + Uri.EscapeDataString("Π001")));

                    // WS-5: the current order: customer, a line of A1, quantity +1 then 3, a comment, commit.
                    Assert.Contains("Σιδηρικά Παπαδόπουλος", get("orders/customerSelected?id=" + Uri.EscapeDataString("Π001")));
                    get("orders/itemSelected?item=A1&lineNo=-1");
                    Assert.Contains(">10</td>", get("orders/increaseOrderLineQty?lineNo=0&delta=1")); // the line's value
                    Assert.Contains(">15</td>", post("orders/saveOrderLineQty", new Dictionary<string, string> { { "lineNo", "0" }, { "qty", "3" }, { "_submit_", "1" } }));
                    post("orders/saveOrderComments", new Dictionary<string, string> { { "comments", "Παράδοση Τρίτη" }, { "_submit_", "1" } });
                    // The first call only asks for confirmation. confirmed=1 saves the order.
                    Assert.Contains("Επιβεβαίωση", get("orders/currentOrderCommit"));
                    page = get("orders/currentOrderCommit?confirmed=1");
                    Assert.False(page.Contains("Σφάλμα"), page);

                    // As the first order it is stored as ΠΑΡ, series 1, number 1.
                    var order = em.Db.Sales.LoadRec("ΠΑΡ", 1, 1);
                    Assert.NotNull(order);
                    order.LoadLines();
                    Assert.Equal("Π001", order.CustNo);
                    var line = order.Lines.Cast<SaleLineRec>().Single();
                    Assert.Equal("A1", line.Item);
                    Assert.Equal(3m, line.Qty);
                    Assert.Equal(new[] { 15m, 15m, 3.6m, 18.6m }, new[] { line.ExtPrice, order.GetSub(1), order.GetTax(1), order.InvoiceAmount });
                    Assert.Contains("Παράδοση Τρίτη", order.LoadComment());
                    Assert.Contains("Βίδα γαλβανιζέ", get("orders/view?invcode=" + Uri.EscapeDataString("ΠΑΡ") + "&seira=1&invno=1"));

                    // WS-6: the tablet's calls need no session, only the user's credentials.
                    Assert.Contains("<message>", get("tablet/ping"));
                    page = get("tablet/getFullSyncData?username=" + Uri.EscapeDataString("ΠΩΛΗΤΗΣ") + "&password=1234");
                    Assert.True(page.Contains("<company_data") && page.Contains("Βίδα γαλβανιζέ") && page.Contains("Σιδηρικά Παπαδόπουλος"), page);
                    // WS-6 full sync in: getFullSyncData's whole output (<?xml?> line, elements closed by "/>") posted back.
                    Assert.Contains("1 customers and 1 sales saved", client.PostAsync("tablet/putFullSyncData?username=" + Uri.EscapeDataString("ΠΩΛΗΤΗΣ")
                        + "&password=1234", new StringContent(page)).Result.Content.ReadAsStringAsync().Result);
                    // A second company of the salesman: its section of the sync goes into its own log.
                    var second = (Company)em.Environment.RootTables.Sysdata.Create();
                    second.Id = em.Environment.RootTables.Sysdata.GetNextCompanyId();
                    second.Name = "Δεύτερη Ε.Π.Ε.";
                    second.Insert();
                    var db2 = new EmDatabase(new EmEnvironment(em.Environment), second.Id, new Year(2024));
                    db2.CreateDatabase();
                    db2.OpenDatabase(true);
                    db2.MigrateScheme(null);
                    var cust2 = (CustomerRec)db2.Customers.Create();
                    cust2.CustNo = "Π900";
                    cust2.Company = "Πελάτης δεύτερης";
                    cust2.Insert();
                    // The salesman is granted the second company too, so the next sync covers both
                    // companies.
                    ucr = (UserCmpRec)em.Environment.RootTables.UserCmps.Create();
                    ucr.UserName = "ΠΩΛΗΤΗΣ";
                    ucr.CompanyId = second.Id;
                    ucr.EmYear = "2024";
                    ucr.Insert();
                    page = get("tablet/getFullSyncData?username=" + Uri.EscapeDataString("ΠΩΛΗΤΗΣ") + "&password=1234");
                    // .Wait ensures the import has finished before the bridge tables are read.
                    client.PostAsync("tablet/putFullSyncData?username=" + Uri.EscapeDataString("ΠΩΛΗΤΗΣ") + "&password=1234", new StringContent(page)).Result.Content.ReadAsStringAsync().Wait();
                    // Π900 lands in the second company's ImportBridge and not in the first's: each
                    // company's section is written to its own database.
                    Assert.NotNull(db2.ImportBridge.LoadRec("arcust", "Π900"));
                    Assert.Null(em.Db.ImportBridge.LoadRec("arcust", "Π900"));
                    db2.CloseDatabase();
                    Assert.Contains("Wrong username", get("tablet/query?username=x&password=y&cmp=01&year=2024&query=x"));
                    // Shared query prefix for the tablet's SQL calls; the statement is appended
                    // escaped.
                    string tablet = "username=" + Uri.EscapeDataString("ΠΩΛΗΤΗΣ") + "&password=1234&cmp=" + em.Company.Id + "&year=2024&query=";
                    // The UPDATE reports OK, and the SELECT then returns the new description as
                    // attributes of a row element.
                    Assert.Contains("<status>OK</status>", get("tablet/execute?" + tablet + Uri.EscapeDataString("UPDATE arinvt SET DESCRIP = 'Βίδα inox' WHERE ITEM = 'A1'")));
                    Assert.Contains("<row item=\"A1\" descrip=\"Βίδα inox\" />", get("tablet/query?" + tablet + Uri.EscapeDataString("SELECT ITEM, DESCRIP FROM arinvt")));

                    // WS-6 put and print: the order as the tablet sends a new one back (no. 2, 4 pieces), under its company and year.
                    var posted = new global::EvriRio.XML.Node("sale_data");
                    posted.SetAttribute("company", em.Company.Id);
                    posted.SetAttribute("year", "24");
                    posted.Children.Add(cust.ToTabletXmlNode("customer"));
                    posted.Children.Add(order.ToTabletXmlNode("sale"));
                    posted.Children[1].SetAttribute("invno", "2");
                    posted.Children[1].Children[0].Children[0].SetAttribute("qty", "4");
                    // The printout check below looks only at output produced from one second
                    // before the post.
                    DateTime since = DateTime.Now.AddSeconds(-1);
                    page = client.PostAsync("tablet/putAndPrintSale?" + tablet, new StringContent("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n"
                        + global::EvriRio.XML.XmlFormatter.Format(posted, ""))).Result.Content.ReadAsStringAsync().Result;
                    var sent = em.Db.Sales.LoadRec("ΠΑΡ", 1, 2);
                    sent.LoadLines();
                    line = sent.Lines.Cast<SaleLineRec>().Single();
                    // Qty 4 at price 5 gives 20 net, 4.8 VAT (20 × 0.24) and 24.8 in total.
                    Assert.Equal(new[] { 4m, 20m, 20m, 4.8m, 24.8m }, new[] { line.Qty, line.ExtPrice, sent.GetSub(1), sent.GetTax(1), sent.InvoiceAmount });
                    // The printing is checked only where the CUPS PDF printer is installed; the
                    // saved sale is checked either way.
                    if (CupsPdf.Installed) // printed through ΠΑΡ's form ΦΤ1 on the PDF printer
                    {
                        Assert.True(page.Contains("Sale received OK"), page);
                        Assert.Matches(@"ΣιδηρικάΠαπαδόπουλος\s+24\.80", CupsPdf.Printed(since, "24.80"));
                    }

                    // The logout ends the session.
                    get("site/logout");
                    Assert.Contains("Είσοδος", get("items/index"));
                }
                finally
                {
                    // Stop runs even when an assertion fails, so the port and the listener thread
                    // are released.
                    client.Dispose();
                    Call(listener, "Stop");
                }
            }
        }

        /// <summary>
        /// WS-1: the tray's menu (Program's handlers, on the icon Main sets up): Ρυθμίσεις shows the
        /// saved settings in ServerSettingsForm, OK saves them to the program's ini and restarts the
        /// server on the new port; Διακοπή stops it, Εναρξη starts it from the ini again, Εξοδος
        /// stops it and hides the icon. The server answers over HTTP while started and refuses
        /// the connection once stopped.
        /// </summary>
        [Fact]
        public void WS1_TraySettingsStartStopAndExit()
        {
            // The ini sits beside the test executable; either extension case is replaced. It is
            // deleted in finally, so every run sees first-start defaults.
            string ini = System.Windows.Forms.Application.ExecutablePath.Replace(".exe", ".ini").Replace(".EXE", ".ini");
            int port = freePort();
            var program = Type(Web, "WebServer.Program");
            // Invokes a static tray handler by name with a null sender and empty args, as the menu
            // click would.
            Action<string> menu = handler => Call(program, handler, null, EventArgs.Empty);
            Func<bool> answers = () =>
            {
                // Tries a TCP connect up to 21 times, 100 ms apart (about 2 s), and returns false
                // if every attempt is refused. Once connected, the items page must show the login
                // prompt.
                for (int i = 0; ; i++, System.Threading.Thread.Sleep(100)) // the listener's thread binds the port a moment after Start
                    try { using (var probe = new TcpClient()) probe.Connect(IPAddress.Loopback, port); break; }
                    catch (SocketException) { if (i == 20) return false; }
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) })
                    Assert.Contains("Είσοδος", client.GetStringAsync("http://localhost:" + port + "/items/index").Result);
                return true;
            };
            EventHandler exit = null;
            // Declared first so the delegate can unsubscribe itself. It runs once, on the first
            // Idle, and calls the exit handler inside the message loop.
            exit = delegate { System.Windows.Forms.Application.Idle -= exit; menu("trayIcon_Exit"); };
            using (var em = new EmCompany())
            using (var dialogs = new Tests.Gl.Dialogs(System.Windows.Forms.DialogResult.OK))
            {
                try
                {
                    Set(Type(Web, "WebServer.WebServerApp"), "Environment", em.Environment);
                    // Creates the tray icon that the handlers use and that the last check reads.
                    Call(program, "initTrayIcon");
                    string shown = null;
                    // Records the values the settings form shows, then sets the new ones and
                    // commits as OK would.
                    dialogs.Fill = f =>
                    {
                        var m = (IModel)((QuarofenForm)f).BoundModel;
                        shown = m["PORT"] + " " + m["DURATION"] + " " + m["ORDER_SEIRA"];
                        m["COMPANY_ID"] = em.Company.Id; m["YEAR"] = "2024"; m["ORDER_INVCODE"] = "ΠΑΡ";
                        m["ORDER_SEIRA"] = 2; m["PORT"] = port; m["DURATION"] = 30;
                        ((QuarofenForm)f).PerformCommit();
                    };
                    menu("trayIcon_Settings");
                    // Port 80, duration 60 and series 1 are the values shown when no ini exists.
                    Assert.Equal("80 60 1", shown); // the defaults of a first start
                    var back = New(Web, "WebServer.ServerSettings");
                    // A fresh ServerSettings loaded from the ini must hold exactly what the form
                    // committed.
                    Call(back, "Load");
                    Assert.Equal(new object[] { em.Company.Id, "2024", "ΠΑΡ", 2, port, 30 },
                        new[] { "CompanyId", "Year", "OrderInvCode", "OrderInvSeira", "Port", "SessionDurationMinutes" }.Select(n => Get(back, n)));
                    // The settings commit restarted the server, so it answers on the new port.
                    Assert.True(answers());

                    menu("trayIcon_Stop");
                    Assert.False(answers());
                    menu("trayIcon_Start");
                    Assert.True(answers());
                    // Εξοδος from within the message loop that Main runs (Application.Run), which it ends.
                    System.Windows.Forms.Application.Idle += exit;
                    // Runs the message loop that the Idle handler ends through the exit handler.
                    // Afterwards the port refuses connections and the icon is hidden.
                    System.Windows.Forms.Application.Run();
                    Assert.False(answers());
                    Assert.False(((System.Windows.Forms.NotifyIcon)Get(program, "trayIcon")).Visible);
                }
                finally
                {
                    // Stops the listener in case a step failed before exit, then removes the saved
                    // ini.
                    Call(Type(Web, "WebServer.ServerListener"), "Stop");
                    System.IO.File.Delete(ini);
                }
            }
        }
    }
}

/*
 * Serves tablet clients and a small browser UI over HTTP. TabletController actions check
 * credentials against the root user tables and check company access. They then open an EmDatabase
 * for a company and year and write XML to app.Response. The full-sync download streams a company
 * list followed by each company's data. The upload parses POSTed XML chunk by chunk, switching
 * databases as the enclosing company_data changes, and stores customers and sales as import-bridge
 * entries; this relies on the putData* fields shared between PutFullSyncDataAction and its parser
 * callback. Commons builds keyword searches, and SiteController handles login, the home page and
 * logout through the session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Drawing.Imaging;
using System.Windows.Forms;
using EvriRio;
using Em.ImportBridge;
using EvriRio.XML;
using XML = EvriRio.XML;
using System.Diagnostics;
using Em;

namespace WebServer
{
    /// <summary>
    /// Tablet remote calls
    /// </summary>
    class TabletController : ControllerBase
    {
        /// <summary>
        /// Runs the caller's query text against the requested company and year, and returns each
        /// result as a &lt;row&gt; element inside &lt;rows&gt;. Failed credentials or company
        /// access, and any exception, produce an &lt;error&gt; document instead.
        /// </summary>
        public void QueryAction(string username, string password, string cmp, string year, string query)
        {
            // A. verification
            if (!validateUser(username, password)) { sendXml("<error>Wrong username or password</error>"); return; }
            // validateCompany looks up the (username, cmp) pair exactly as given, unlike
            // userHasCompany, which trims four-character company ids before comparing.
            if (!validateCompany(username, cmp)) { sendXml("<error>User has no access to company " + cmp + "</error>"); return; }

            try
            {
                ModelList list = new ModelList();
                EmDatabase db = new EmDatabase(new EmEnvironment(WebServerApp.Environment), cmp, new Year(year));
                db.OpenDatabase(false);
                db.Driver.ExecuteQuery(query, ModelBase.DefaultFactory, list);
                db.CloseDatabase();

                // Only results that are ModelBase instances can be turned into XML rows; any other
                // IModel in the list is left out of the reply without notice.
                XML.NodesList nodes = new XML.NodesList();
                foreach (IModel model in list)
                    if (model is ModelBase)
                        nodes.Add(((ModelBase)model).ToTabletXmlNode("row"));

                // The <rows> wrapper is written by hand around the formatted nodes, which are
                // indented with one tab.
                StringBuilder s = new StringBuilder();
                s.Append("<rows>\r\n");
                s.Append(XML.XmlFormatter.Format(nodes, "\t"));
                s.Append("</rows>");
                sendXml(s.ToString());
            }
            catch (Exception ex)
            {
                // The exception message is embedded as element text, so the client gets the
                // database or parser error in place of the rows.
                sendXml("<error>" + ex.Message + "</error>");
            }
        }

        /// <summary>
        /// Uses the same verification and database opening as QueryAction, but runs the statement
        /// without reading results and answers &lt;status&gt;OK&lt;/status&gt; on success.
        /// </summary>
        public void ExecuteAction(string username, string password, string cmp, string year, string query)
        {
            // A. verification
            if (!validateUser(username, password)) { sendXml("<error>Wrong username or password</error>"); return; }
            if (!validateCompany(username, cmp)) { sendXml("<error>User has no access to company " + cmp + "</error>"); return; }

            try
            {
                EmDatabase db = new EmDatabase(new EmEnvironment(WebServerApp.Environment), cmp, new Year(year));
                db.OpenDatabase(false);
                db.Driver.ExecuteNonQuery(query);
                db.CloseDatabase();
                sendXml("<status>OK</status>");
            }
            catch (Exception ex)
            {
                sendXml("<error>" + ex.Message + "</error>");
            }
        }

        /// <summary>
        /// Needs no credentials, so a client can use it to test reachability. The "hh" format gives
        /// 12-hour time with no AM/PM marker.
        /// </summary>
        public void PingAction()
        {
            app.Response.SetContentType("text/xml");
            app.Response.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
            app.Response.WriteLine(string.Format("<message>ΦΟΙΝΙΞ WebServer, εκδ. {0},\r\nτοπική ώρα {1},\r\nκαιρός αίθριος!</message>",
                                           EvriRio.Version.VersionString, DateTime.Now.ToString("hh:mm:ss")));
        }

        /// <summary>
        /// The content type and XML declaration go out before authorisation. This way even a
        /// credential failure reaches the client as an XML document. authoriseUser throws, and its
        /// message becomes the error text.
        /// </summary>
        public void GetFullSyncDataAction(string username, string password)
        {
            app.Response.SetContentType("text/xml");
            app.Response.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");

            try
            {
                authoriseUser(username, password);
            }
            catch (Exception ex)
            {
                app.Response.WriteLine("<error>" + ex.Message + "</error>");
                return;
            }

            // Loads every UserCmps row for this user. The username goes through the driver's
            // FormatString so it becomes a quoted SQL literal.
            var accCmps = WebServerApp.Environment.RootTables.UserCmps.LoadMany(
                                "username = " + WebServerApp.Environment.RootTables.Driver.FormatString(username));
            if (accCmps.Count == 0)
            {
                app.Response.WriteLine("<error>No accessible companies found</error>");
                return;
            }

            // The reply is one <sync_data> element: first the <companies> list, then one
            // <company_data> block per accessible company, in the same order.
            app.Response.WriteLine("<sync_data>\r\n");

            // 1. The company list (lite)
            XML.Node companiesNode = new XML.Node("companies");
            foreach (UserCmpRec userCmpRec in accCmps)
            {
                string compId = userCmpRec.CompanyId;
                string fromYear = userCmpRec.EmYear;

                // Stored ids and years may be four characters long, and only the last two are
                // used. For example, a stored id "0107" becomes "07", which matches the
                // two-character form that verifyExecEnv and putAndPrintSale require.
                if (compId.Length == 4) compId = compId.Substring(2);
                if (fromYear.Length == 4) fromYear = fromYear.Substring(2);

                // Rows with a blank year are skipped. The second loop applies the same filter, so
                // the companies list and the company_data blocks cover the same rows.
                if (fromYear.Trim().Length == 0) continue;

                var company = WebServerApp.Environment.RootTables.Sysdata.LoadCompany(compId);
                companiesNode.Children.Add(company.ToTabletXmlNode("company"));
            }
            // The whole companies node is formatted at once. Company data, by contrast, is written
            // record by record below.
            app.Response.WriteLine(XmlFormatter.Format(companiesNode, "\t"));

            // 2. Send company data
            foreach (UserCmpRec userCmpRec in accCmps)
            {
                string compId = userCmpRec.CompanyId;
                string year = userCmpRec.EmYear;

                if (compId.Length == 4) compId = compId.Substring(2);
                if (year.Length == 4) year = year.Substring(2);

                if (year.Trim().Length == 0) continue;

                // Each company opens its own database inside the helper, so the companies are
                // processed one after another.
                getFullSyncData_sendCompany(compId, year);
            }

            app.Response.WriteLine("</sync_data>\r\n");
        }

        /// <summary>
        /// Writes one &lt;company_data company=".." year=".."&gt; block. Each section's start tag,
        /// records and end tag are written straight to the response as they load, instead of
        /// building the whole tree in memory. company_data is indented one tab, sections two and
        /// records three.
        /// </summary>
        void getFullSyncData_sendCompany(string compId, string year)
        {
            string indent0 = "\t\t";
            string indent1 = indent0 + "\t";

            // <company_data>
            Node nodeCD = new Node("company_data");
            nodeCD.SetAttribute("company", compId);
            nodeCD.SetAttribute("year", year);
            // The start tag is written before the try block, and the matching end tag after the
            // catch, so the block is closed even when loading fails.
            app.Response.WriteLine(XmlFormatter.FormatStartTag(nodeCD, "\t"));
            // The catch is empty, so any exception while loading or formatting ends this company's
            // output where it stands. CloseDatabase is then skipped, and the caller goes on to the
            // next company.
            try
            {
                EmDatabase db = new EmDatabase(new EmEnvironment(WebServerApp.Environment), compId, new Year(year));
                db.OpenDatabase(false);

                // 1. ITEMS
                Node nodeItems = new Node("items");
                app.Response.WriteLine(XmlFormatter.FormatStartTag(nodeItems, indent0));
                ModelList list = db.Items.LoadMany();
                foreach (ItemRec item in list)
                    app.Response.WriteLine(XmlFormatter.Format(item.ToTabletXmlNode("item"), indent1));
                app.Response.WriteLine(XmlFormatter.FormatEndTag(nodeItems, indent0));

                // 2. Customers
                Node nodeCusts = new Node("customers");
                app.Response.WriteLine(XmlFormatter.FormatStartTag(nodeCusts, indent0));
                foreach (CustomerRec cust in db.Customers.LoadMany())
                    app.Response.WriteLine(XmlFormatter.Format(cust.ToTabletXmlNode("customer"), indent1));
                app.Response.WriteLine(XmlFormatter.FormatEndTag(nodeCusts, indent0));

                // 3. Artabl records
                Node nodeArTabl = new Node("artabl");
                app.Response.WriteLine(XmlFormatter.FormatStartTag(nodeArTabl, indent0));
                foreach (ArtablRec rec in db.Artabl.LoadMany())
                    app.Response.WriteLine(XmlFormatter.Format(rec.ToTabletXmlNode("artablRec"), indent1));
                app.Response.WriteLine(XmlFormatter.FormatEndTag(nodeArTabl, indent0));

                // 4. Sales
                Node nodeTrans = new Node("sales");
                app.Response.WriteLine(XmlFormatter.FormatStartTag(nodeTrans, indent0));
                // Sales are enumerated by primary key and each record is loaded on its own.
                // LoadLines is called before conversion, so the sale's lines are loaded on the
                // instance when ToTabletXmlNode runs.
                foreach (EvriRio.PrimaryKey pk in db.Sales.LoadIdentities(string.Empty, null))
                {
                    SaleRec tran = (SaleRec)db.Sales.LoadRec(pk);
                    tran.LoadLines();
                    app.Response.WriteLine(XmlFormatter.Format(tran.ToTabletXmlNode("sale"), indent1));
                }
                app.Response.WriteLine(XmlFormatter.FormatEndTag(nodeTrans, indent0));

                // 5. Incomes
                Node nodeIncomes = new Node("incomes");
                app.Response.WriteLine(XmlFormatter.FormatStartTag(nodeIncomes, indent0));
                // Incomes are loaded the same way as sales, but without a line-loading step.
                foreach (EvriRio.PrimaryKey pk in db.Incomes.LoadIdentities(string.Empty, null))
                {
                    IncomeRec income = (IncomeRec)db.Incomes.LoadRec(pk);
                    app.Response.WriteLine(XmlFormatter.Format(income.ToTabletXmlNode("income"), indent1));
                }
                app.Response.WriteLine(XmlFormatter.FormatEndTag(nodeIncomes, indent0));

                // X. Fin
                db.CloseDatabase();
            }
            catch
            {
            }

            // </company_data>
            app.Response.WriteLine(XmlFormatter.FormatEndTag(nodeCD, "\t"));
        }

        /// <summary>
        /// Receives the tablet's upload. After authorisation, the POST body is parsed in chunks,
        /// and putFullSyncData_NodeFound handles each customer or sale node as it is found. The
        /// reply reports how many of each were stored.
        /// </summary>
        public void PutFullSyncDataAction(string username, string password)
        {
            // A. verification
            try
            {
                authoriseUser(username, password);
            }
            catch (Exception ex)
            {
                app.Response.WriteLine("<error>" + ex.Message + "</error>");
                return;
            }
            try
            {
                // B. Read POST data
                System.IO.Stream stream = app.Request.GetPostInputStream();
                if (stream == null)
                    throw new Exception("No POST data found");

                // C. Parse
                {
                    // The body is read as UTF-8. ParseByChunk invokes the callback only for node
                    // names listed in interestingNodes; other elements serve only as context on
                    // the node stack.
                    XmlParser parser = new XmlParser(stream, Encoding.UTF8);
                    string[] interestingNodes = { "customer", "sale" };

                    // These fields must be set before parsing starts. The callback uses
                    // putDataUsername for access checks, and a null database makes the first node
                    // open one.
                    putDataUsername = username;
                    putDataDatabase = null;
                    try
                    {
                        parser.ParseByChunk(interestingNodes, new XmlParserNodeFoundEventHandler(putFullSyncData_NodeFound));
                    }
                    finally
                    {
                        // Closes whichever database verifyExecEnv opened last, including when
                        // parsing stops on an exception.
                        if (putDataDatabase != null)
                            putDataDatabase.CloseDatabase(); // even on exceptions
                    }
                    app.Response.WriteLine(string.Format("<message>{0} customers and {1} sales saved</message>", putDataCustomersCount, putDataSalesCount));
                }
            }
            catch (Exception ex)
            {
                app.Response.WriteLine("<error>" + ex.Message + "</error>");
            }
        }
        /// <summary>
        /// Parser callback for each customer or sale node. verifyExecEnv must run first so that
        /// putDataDatabase matches the enclosing company_data. Records are not written to the
        /// customer or sales tables here. Each is serialized into an ImportBridge entry keyed by a
        /// class key and an entry key, which is inserted if absent and updated otherwise.
        /// </summary>
        private void putFullSyncData_NodeFound(XML.Node node, Stack<Node> nodesStack)
        {
            // Verify execution environment
            verifyExecEnv(node, nodesStack);

            // Process
            if (node.Name == "customer")
            {
                // Create a CustomerRec
                CustomerRec customer = (CustomerRec)putDataDatabase.Customers.Create();
                // The record is built only to read its fields from the node. Its number and
                // serialized content feed the log entry.
                customer.FromTabletXmlNode(node);

                // Save CustomerRec to import log
                bool isNew = false;
                // The lookup is by class "arcust" plus customer number. Uploading the same
                // customer again overwrites its stored content instead of adding a second entry.
                ImportBridgeRec log = putDataDatabase.ImportBridge.LoadRec("arcust", customer.CustNo);
                if (log == null)
                {
                    log = (ImportBridgeRec)putDataDatabase.ImportBridge.Create();
                    isNew = true;
                }
                log.ClassKey = "arcust";
                log.ClassCaption = "Πελάτες";
                log.EntryKey = customer.CustNo;
                log.EntryCaption = customer.CustNo;
                // Customer entries are stamped with today's date, while sale entries use the
                // invoice date.
                log.Date = DateTime.Today;
                log.ExtraInfo = customer.Company;
                log.OldEntityCode = customer.CustNo;
                log.NewEntityCode = string.Empty;
                // Content holds the whole record as serialized FastText. NewEntityCode is left
                // empty.
                log.Content = customer.ToFastText().Serialize();
                if (isNew)
                    log.Insert();
                else
                    log.Update();

                putDataCustomersCount++;
            }
            else if (node.Name == "sale")
            {
                // Create a SaleRec
                SaleRec sale = (SaleRec)putDataDatabase.Sales.Create();
                sale.FromTabletXmlNode(node);

                // Save SaleRec to import log
                bool isNew = false;
                // Builds a fixed-width key: code padded right to 4, series padded left to 2,
                // number padded left to 8. For code "T", series 1 and number 25 it gives "T    1
                // 25". Padding does not truncate, so longer values make the key wider.
                string entryKey = sale.InvCode.PadRight(4) + sale.InvSeira.ToString().PadLeft(2) + sale.InvNo.ToString().PadLeft(8);
                ImportBridgeRec log = putDataDatabase.ImportBridge.LoadRec("armast", entryKey);
                if (log == null)
                {
                    log = (ImportBridgeRec)putDataDatabase.ImportBridge.Create();
                    isNew = true;
                }
                log.ClassKey = "armast";
                log.ClassCaption = "Πωλήσεις";
                log.EntryKey = entryKey;
                log.EntryCaption = sale.InvCode + " " + sale.InvSeira.ToString() + " " + sale.InvNo.ToString();
                log.Date = sale.InvDate;
                // ExtraInfo combines the sale's company name with the invoice amount, formatted to
                // 2 decimals by Cv.ToString.
                log.ExtraInfo = sale.Company + ", " + Cv.ToString(sale.InvoiceAmount, 2);
                // OldEntityCode stores the customer number the sale belongs to.
                log.OldEntityCode = sale.CustNo;
                log.NewEntityCode = string.Empty;
                log.Content = sale.ToFastText().Serialize();
                if (isNew)
                    log.Insert();
                else
                    log.Update();

                putDataSalesCount++;
            }
        }
        /// <summary>
        /// Upload state shared between PutFullSyncDataAction and the callback. putDataDatabase is
        /// the open database, putDataCompId and putDataYear identify it, and the two counters
        /// accumulate the stored entries.
        /// </summary>
        EmDatabase putDataDatabase;
        string putDataUsername;
        string putDataCompId;
        string putDataYear;
        int putDataCustomersCount;
        int putDataSalesCount;

        /// <summary>
        /// Stack&lt;T&gt; enumerates in pop order, so ElementAt(1) is the element one below the top
        /// of the parser's stack, and it must be a company_data node. Both its attributes must be
        /// exactly two characters long, for example "07" and "13".
        /// </summary>
        private void verifyExecEnv(Node node, Stack<Node> nodesStack)
        {
            // Extract env from the node we've got
            if (nodesStack.Count < 2) throw new Exception("Was expecting stack length >= 2");
            Node companyDataNode = nodesStack.ElementAt(1);
            if (companyDataNode.Name != "company_data") throw new Exception("Was expecting company_data node");

            string compId = companyDataNode.GetAttribute("company", string.Empty);
            string year = companyDataNode.GetAttribute("year", string.Empty);
            if (compId.Length != 2 || year.Length != 2) throw new Exception("Company_data should provide company and year");

            // Check if we are ok
            if (putDataDatabase != null && compId == putDataCompId && year == putDataYear) return;
            // userHasCompany trims stored four-character ids before comparing, so the
            // two-character compId from the XML can match.
            if (!userHasCompany(putDataUsername, compId)) throw new Exception("User has no access to company " + compId);

            // The previous database is closed before the new one opens, so the field holds at most
            // one open database at a time.
            if (putDataDatabase != null)
            {
                putDataDatabase.CloseDatabase();
                putDataDatabase = null;
            }
            putDataCompId = compId;
            putDataYear = year;
            putDataDatabase = new EmDatabase(new Em.EmEnvironment(WebServerApp.Environment), compId, new Year(year));
            putDataDatabase.OpenDatabase(false);
        }

        /// <summary>
        /// Takes a single sale document, parses it fully, checks the first root node's company
        /// attribute against the user's companies, then writes and prints the sale.
        /// </summary>
        public void PutAndPrintSaleAction(string username, string password)
        {
            // A. verification
            try
            {
                authoriseUser(username, password);
            }
            catch (Exception ex)
            {
                app.Response.WriteLine("<error>" + ex.Message + "</error>");
                return;
            }

            try
            {
                // B. Read POST data
                System.IO.Stream stream = app.Request.GetPostInputStream();
                if (stream == null)
                    throw new Exception("No POST data found");

                // C. Parse
                XmlParser parser = new XmlParser(stream, Encoding.UTF8);
                XML.NodesList rootNodes = parser.ParseFullDocument();

                // D. Put and Print
                if (rootNodes.Count < 1) throw new Exception("No XML nodes found");
                // A missing attribute gives an empty id, which passes only if some user company
                // record trims to an empty string.
                string saleCompany = rootNodes[0].GetAttribute("company", string.Empty);
                if (!userHasCompany(username, saleCompany)) throw new Exception("User has no access to company " + saleCompany);
                putAndPrintSale(rootNodes[0]);

                // E. Fin
                app.Response.WriteLine("<message>Sale received OK</message>");
            }
            catch (Exception ex)
            {
                app.Response.WriteLine("<error>" + ex.Message + "</error>");
            }
        }

        /// <summary>
        /// Writes one sale directly to the real tables. It opens the database named by the root
        /// attributes, upserts the customer from the customer child, and then upserts the sale. A
        /// new sale is filled, recalculated, inserted with its lines and posted with true. An
        /// existing sale has Post(false) called and its lines and header deleted, then it is
        /// rebuilt from the node the same way. The sale is printed last.
        /// </summary>
        private void putAndPrintSale(XML.Node sale_data)
        {
            // Find and/or setup database
            string company = sale_data.GetAttribute("company", string.Empty);
            string year = sale_data.GetAttribute("year", string.Empty);
            if (company.Length != 2 || year.Length != 2) throw new Exception("Expecting company and year in root node");
            EmDatabase db = new EmDatabase(new Em.EmEnvironment(WebServerApp.Environment), company, new Year(year));
            db.OpenDatabase(false);

            // Find or create customer
            XML.Node custNode = sale_data.Children.FindByName("customer");
            if (custNode == null) throw new Exception("Customer node not found");
            string custno = custNode.GetAttribute("custno", string.Empty);
            if (custno.Length == 0) throw new Exception("Customer code not found");

            // The customer is looked up by custno. If absent, it is created and inserted from the
            // node; if present, its fields are overwritten from the node and updated.
            CustomerRec customer = db.Customers.LoadRec(custno);
            if (customer == null)
            {
                customer = (CustomerRec)db.Customers.Create();
                customer.FromTabletXmlNode(custNode);
                customer.Insert();
            }
            else
            {
                customer.FromTabletXmlNode(custNode);
                customer.Update();
            }

            // Find and/or create sale
            XML.Node saleNode = sale_data.Children.FindByName("sale");
            if (saleNode == null) throw new Exception("Sale node not found");

            string invcode = saleNode.GetAttribute("invcode", "");
            // Missing seira or invno default to "0" before Cv.ToInteger, so such a sale is looked
            // up with series and number zero.
            int seira = Cv.ToInteger(saleNode.GetAttribute("seira", "0"));
            int invno = Cv.ToInteger(saleNode.GetAttribute("invno", "0"));

            SaleRec sale = db.Sales.LoadRec(invcode, seira, invno);
            if (sale == null)
            {
                sale = (SaleRec)db.Sales.Create();
                sale.FromTabletXmlNode(saleNode);
                sale.Recalculate();
                sale.Insert();
                sale.InsertLines();

                sale.Post(true);
            }
            else
            {
                // The lines are loaded onto the same instance before Post(false) and DeleteLines
                // are called. The replacement deletes and re-inserts the record instead of
                // updating it in place.
                sale.LoadLines();
                sale.Post(false);
                sale.DeleteLines();
                sale.Delete();

                sale.FromTabletXmlNode(saleNode);
                sale.Recalculate();
                sale.Insert();
                sale.InsertLines();

                sale.Post(true);
            }

            // Print sale
            try
            {
                // Only printing sits inside the try block. The database is closed after printing
                // whether or not Print throws.
                sale.Print(false);
            }
            finally
            {
                db.CloseDatabase(); // even on exceptions
            }
        }

        /// <summary>
        /// Throws with a specific message for each failure: empty username, unknown user, password
        /// mismatch (plain string comparison) or AllowTablet off. Callers catch the exception and
        /// write its message as an &lt;error&gt;.
        /// </summary>
        private UserRec authoriseUser(string username, string password)
        {
            if (username == null || username.Length == 0)
                throw new Exception("Username not given");

            UserRec user = WebServerApp.Environment.RootTables.Users.LoadRec(username);
            if (user == null)
                throw new Exception("User '" + username + "' not found");

            if (password != user.Password)
                throw new Exception("Incorrect password");

            if (user.AllowTablet == false)
                throw new Exception("User is not authorized for Tablet");

            return user;
        }

        /// <summary>
        /// Used by QueryAction and ExecuteAction: sets the content type, writes the XML
        /// declaration, then the body string as given.
        /// </summary>
        protected void sendXml(string xml)
        {
            app.Response.SetContentType("text/xml");
            app.Response.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
            app.Response.WriteLine(xml);
        }

        /// <summary>
        /// Boolean form of the authoriseUser checks, without the empty-username test and without a
        /// reason for the failure.
        /// </summary>
        bool validateUser(string username, string password)
        {
            UserRec userRec = WebServerApp.Environment.RootTables.Users.LoadRec(username);
            return userRec != null && userRec.Password == password && userRec.AllowTablet;
        }

        /// <summary>
        /// Scans all the user's company rows, trims four-character ids to their last two
        /// characters, and compares them to compId exactly. It returns false when the user has no
        /// rows.
        /// </summary>
        private bool userHasCompany(string username, string compId)
        {
            foreach (UserCmpRec userCmpRec in WebServerApp.Environment.RootTables.UserCmps.LoadMany(
                                "username = " + WebServerApp.Environment.RootTables.Driver.FormatString(username)))
            {
                string id = userCmpRec.CompanyId;
                if (id.Length == 4) id = id.Substring(2);
                if (id == compId) return true;
            }
            return false;
        }

        /// <summary>
        /// A direct key lookup that uses cmp exactly as passed, with no trimming.
        /// </summary>
        bool validateCompany(string username, string cmp)
        {
            UserCmpRec userCmpRec = WebServerApp.Environment.RootTables.UserCmps.LoadRec(username, cmp);
            return userCmpRec != null;
        }
    }

    class Commons
    {
        /// <summary>
        /// Splits the keyword on spaces. Each piece must match ITEM by LIKE, BARCODE by equality,
        /// or DESCRIP by LIKE, and all pieces must match. For example, "red pen" gives (ITEM~red OR
        /// BARCODE='red' OR DESCRIP~red) AND (the same for pen). Results are ordered by DESCRIP,
        /// and a null or empty keyword returns an empty list.
        /// </summary>
        public static ModelList SearchItems(string keyword)
        {
            // Empty?
            if (keyword == null || keyword.Length == 0)
                return new ModelList();

            // Split into pieces
            string[] pieces;
            // Split(' ') turns consecutive spaces into empty pieces, and each empty piece still
            // adds a condition for an empty string.
            if (keyword.IndexOf(' ') == -1)
                pieces = new string[] { keyword };
            else
                pieces = keyword.Split(' ');

            List<string> conds = new List<string>();
            foreach (string piece in pieces)
            {
                string condition = SqlSyntax.Or(new List<string>() {
                    WebServerApp.EmDatabase.Driver.GenerateLikeCondition("ITEM", piece, true, true),
                    "`BARCODE` = " + WebServerApp.EmDatabase.Driver.FormatString(piece),
                    WebServerApp.EmDatabase.Driver.GenerateLikeCondition("DESCRIP", piece, true, true),
                });
                conds.Add(condition);
            }
            string cond = SqlSyntax.And(conds);

            return WebServerApp.EmDatabase.Items.LoadMany(cond, "DESCRIP");
        }

        /// <summary>
        /// Same scheme as SearchItems over arcust or apvend, chosen by isCusts. Each piece is
        /// matched against the code column, COMPANY or AFM, and results are ordered by COMPANY.
        /// </summary>
        public static ModelList SearchPersons(bool isCusts, string keyword)
        {
            // Empty?
            if (keyword == null || keyword.Length == 0)
                return new ModelList();

            // Prepare
            string tableName = isCusts ? "arcust" : "apvend";
            string codeColumn = isCusts ? "CUSTNO" : "VENDNO";

            // Split into pieces
            string[] pieces;
            if (keyword.IndexOf(' ') == -1)
                pieces = new string[] { keyword };
            else
                pieces = keyword.Split(' ');

            List<string> conds = new List<string>();
            foreach (string piece in pieces)
            {
                string condition = SqlSyntax.Or(new List<string>() {
                    WebServerApp.EmDatabase.Driver.GenerateLikeCondition(codeColumn, piece, true, true),
                    WebServerApp.EmDatabase.Driver.GenerateLikeCondition("COMPANY", piece, true, true),
                    "AFM LIKE " + WebServerApp.EmDatabase.Driver.EscapeLike(piece, true, true, true),
                });
                conds.Add(condition);
            }
            string cond = SqlSyntax.And(conds);

            return WebServerApp.EmDatabase.GetTable(tableName).LoadMany(cond, "COMPANY");
        }
    }

    /// <summary>
    /// Site Root
    /// </summary>
    class SiteController : ControllerBase
    {
        // Pages
        public void IndexAction()
        {
            // The page is rendered only when loggedIn returns true; otherwise the action returns
            // without output of its own.
            if (!loggedIn(string.Empty)) return;

            renderHomepage();
        }

        /// <summary>
        /// Buttons are keyed by URL with the label as value. Dictionary keys must be distinct, and
        /// the two persons links differ only by their type parameter.
        /// </summary>
        protected void renderHomepage()
        {
            Dictionary<string, string> buttons = new Dictionary<string, string>();
            buttons.Add(Html.CreateUrl("items", "index"), "Αποθήκη");
            buttons.Add(Html.CreateUrl("persons", "index", new Hashtable() { { "type", "c" } }), "Πελάτες");
            buttons.Add(Html.CreateUrl("persons", "index", new Hashtable() { { "type", "v" } }), "Προμηθευτές");
            buttons.Add(Html.CreateUrl("orders", "index"), "Παραγγελίες");
            buttons.Add(Html.CreateUrl("site", "logout"), "Εξοδος");

            string content = Html.JQueryButtons(buttons);

            RenderSinglePage("Αρχική σελίδα", content);
        }


        /// <summary>
        /// Lists every user in the root Users table as a button linking to login2 with that
        /// username.
        /// </summary>
        public void LoginAction()
        {
            // Prepare
            ModelList users = WebServerApp.Environment.RootTables.Users.LoadMany();
            Dictionary<string, string> buttons = new Dictionary<string, string>();

            // Add a button for each user
            foreach (UserRec user in users)
            {
                string url = Html.CreateUrl("site", "login2", new Hashtable() { { "username", user.UserName } });
                // Dictionary.Add throws if two users produce the same URL.
                buttons.Add(url, user.UserName);
            }

            // Form
            string content = string.Empty;
            content += Html.JQueryButtons(buttons);

            // Response
            RenderSinglePage("Επιλογή Χρήστη", content);
        }

        /// <summary>
        /// Shows the password form for the chosen user, or redirects to the user list when no
        /// username is given. On submit, it checks that the user exists, has the WebAccess right
        /// and that the password matches. On success it stores the username in the session and
        /// renders the home page directly, with no redirect. On failure it re-renders the form with
        /// the entered values and the errors.
        /// </summary>
        public void Login2Action()
        {
            // User
            string username = this.App.Request.GetStringVariable("username", string.Empty);
            if (username.Length == 0)
            {
                this.App.Response.Redirect(Html.CreateUrl("site", "login"));
                return;
            }

            // Form
            HtmlForm form = getLoginForm();

            // Values & Errors
            Hashtable values = new Hashtable();
            Hashtable errors = new Hashtable();
            // These values fill the form's hidden fields, so the submitted form carries the
            // username and after back to this action.
            values["username"] = this.App.Request.GetStringVariable("username", string.Empty);
            values["after"] = this.App.Request.GetStringVariable("after", string.Empty);

            // If the login form has been submited...
            if (app.Request.Variables.ContainsKey("_submit_"))
            {
                // Read form data
                values = form.GatherValues(app.Request);

                // Verify credentials
                UserRec user = WebServerApp.Environment.RootTables.Users.LoadRec(username);
                // Every error is stored under the "password" key so that ScatterErrors shows it
                // beside the password field.
                if (user == null)
                    errors["password"] = "Ο χρήστης δεν βρέθηκε";
                else if (!user.HasRight(UserRight.WebAccess))
                    errors["password"] = "Ο χρήστης δεν έχει δικαιώματα πρόσβασης";
                else
                {
                    string passwd = (string)values["password"];
                    if (user.Password != passwd)
                        errors["password"] = "Ο κωδικός δεν είναι σωστός";
                }

                // Login
                if (errors.Count == 0)
                {
                    // Enter session
                    app.Session.UserName = username;

                    // Go to homepage
                    renderHomepage();
                    return;
                }
            }

            // Fill-in form values and errors
            form.ScatterValues(values);
            form.ScatterErrors(errors);

            // Build the page
            string content = string.Empty;
            // The username is HTML-encoded before it is placed in the heading.
            content += Html.H2(Html.Encode(username));
            content += form.Render(true);

            // Response
            RenderSinglePage("Κωδικός Πρόσβασης", content);
        }

        /// <summary>
        /// Builds the login form: it posts to /site/login2 with hidden username and after fields, a
        /// password field of size 15 and a submit button, and sets DisableJQMobileAjax.
        /// </summary>
        protected HtmlForm getLoginForm()
        {
            HtmlForm form = new HtmlForm();
            form.Action = "/site/login2";
            form.Method = "POST";
            form.DisableJQMobileAjax = true;
            form.Hidden("username", string.Empty);
            form.Hidden("after", string.Empty);
            form.Password("Κωδικός", "password", 15);
            form.Submit("Εισοδος");
            return form;
        }

        /// <summary>
        /// Clears the session's user name, removes the session by its id, and redirects to the
        /// server root.
        /// </summary>
        public void LogoutAction()
        {
            app.Session.UserName = string.Empty;
            SessionManager.KillSession(app.Session.SessionId);
            app.Response.Redirect(app.Request.ServerRootUrl);
        }
    }
}

/*
 * Serves the web pages that list, search and show customers or vendors. The type argument picks
 * the side per request: "c" in any case means customers and anything else means vendors, which
 * also selects the table and the key column. Each detail action loads one record through loadModel
 * and throws when it is missing. It then renders one section, appends the shared toolbar that
 * links the four detail views, and hands the HTML to RenderSinglePage. The session holds recent
 * persons, which view, kartella and istoriko add to, and recent searches, which search adds to;
 * index and search offer these back as buttons. An orderCommand of "select" sends a chosen person
 * to the orders controller instead of the detail view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Em;
using Em.Kartelles;
using EvriRio;

namespace WebServer
{
    class PersonsController : ControllerBase
    {
        /// <summary>
        /// The result goes back to the base controller. actionName is ignored, so the same login
        /// check on the request's original query applies whichever action is named.
        /// </summary>
        public override bool BeforeAction(string actionName)
        {
            if(!loggedIn(app.Request.OriginalQuery))
                return false;

            return true;
        }

        /// <summary>
        /// Builds a page of buttons: first a link to the search page, then one button per person in
        /// the session's recent list. orderCommand is copied into every URL so that a selection
        /// flow started from orders survives the detour through search.
        /// </summary>
        public void IndexAction(string type)
        {
            bool isCusts = type.ToLower()=="c";
            string orderCommand = app.Request.GetStringVariable("orderCommand", string.Empty);

            Dictionary<string, string> links = new Dictionary<string, string>();

            links.Add(Html.CreateUrl("persons", "search", new Hashtable
            {
                {"type", type},
                {"orderCommand", orderCommand}
            }), "Αναζήτηση");

            // Each entry's key is cast to string as the person code and its value as the button
            // label; a non-string key or value throws InvalidCastException.
            foreach(System.Collections.DictionaryEntry de in isCusts ? app.Session.RecentCusts : app.Session.RecentVends)
            {
                string link;

                if(orderCommand=="select")
                {
                    link = Html.CreateUrl("orders", "customerSelected", new Hashtable
                    {
                        {"id", (string)de.Key}
                    });
                }
                else
                {
                    link = Html.CreateUrl("persons", "view", new Hashtable
                    {
                        {"type", type},
                        {"id", (string)de.Key}
                    });
                }

                // Links are keyed by URL, and Dictionary.Add throws ArgumentException if two
                // entries build the same URL.
                links.Add(link, (string)de.Value);
            }

            string content = Html.JQueryButtons(links);

            RenderSinglePage(isCusts ? "Πελάτες" : "Προμηθευτές", content);
        }

        /// <summary>
        /// Renders the search form, any matches for the submitted query, and, when the query is
        /// empty, buttons that rerun the recent searches. With an empty q no database search runs
        /// and the results menu is empty.
        /// </summary>
        public void SearchAction(string type)
        {
            bool isCusts = type.ToLower()=="c";
            string orderCommand = app.Request.GetStringVariable("orderCommand", string.Empty);
            string codeField = isCusts ? "CUSTNO" : "VENDNO";

            HtmlForm form = getSearchForm(type, orderCommand);
            Hashtable values = form.GatherValues(app.Request);
            // Gathering the values from the request and scattering them back refills the form, so
            // the search box shows the query that was just submitted.
            form.ScatterValues(values);

            ModelList people = new ModelList();
            string q = Cv.ToString(values["q"]);

            if(q.Length>0)
            {
                // The query is stored in the session before the search runs, so it is recorded
                // even if it matches nobody.
                app.Session.SetRecentPersonSearch(isCusts, q);

                // Search
                people = Commons.SearchPersons(isCusts, q);
            }


            Dictionary<string, string> links = new Dictionary<string, string>();
            foreach(PersonRec personRec in people)
            {
                // The code is read by column name because customers and vendors keep their key in
                // different columns.
                string code = Cv.ToString(personRec[codeField]);

                string url;

                if(orderCommand=="select")
                {
                    url = Html.CreateUrl("orders", "customerSelected", new Hashtable
                    {
                        {"id", code}
                    });
                }
                else
                {
                    url = Html.CreateUrl("persons", "view", new Hashtable
                    {
                        {"type", type},
                        {"id", code}
                    });
                }


                // The label is the company followed by the code in brackets, e.g. company "Alpha"
                // with code "100" gives "Alpha (100)". A repeated URL makes Add throw.
                links.Add(url, personRec.Company + " (" + code + ")");
            }

            string menu = string.Empty;
            menu += "<p>" + form.Render(true) + "</p>";       //render form
            menu += "<p>" + Html.JQueryMenu(links) + "</p>";  //render links

            // Recent searches are listed only when no query was given. Each button reruns the
            // search with q set and keeps orderCommand.
            if(q.Length==0)
            {
                List<string> list = isCusts ? app.Session.RecentCustsSearch : app.Session.RecentVendsSearch;

                Dictionary<string, string> links2 = new Dictionary<string, string>();

                foreach(string s in list)
                {
                    string url = Html.CreateUrl("persons", "search", new Hashtable
                    {
                        {"type", type},
                        {"q", s},
                        {"orderCommand", orderCommand}
                    });

                    // The query is encoded here and again by JQueryButtons, so characters such
                    // as & show up in escaped form.
                    links2.Add(url, "Αναζήτηση \"" + Html.Encode(s) + "\"");
                }

                menu += Html.JQueryButtons(links2);
            }

            RenderSinglePage(isCusts ? "Αναζήτηση Πελατών" : "Αναζήτηση Προμηθευτών", menu);
        }

        /// <summary>
        /// Loads the person by id and stores them in the session's recent list using the code read
        /// back from the record. It then renders the general details followed by the toolbar. A
        /// missing record raises a plain Exception naming the id.
        /// </summary>
        public void ViewAction(string type, string id)
        {
            bool isCusts = type.ToLower()=="c";
            string codeField = isCusts ? "CUSTNO" : "VENDNO";

            PersonRec personRec = loadModel(isCusts, id);
            if(personRec==null)
                throw new Exception("Person '" + id + "' not found");

            app.Session.SetRecentPerson(isCusts, Cv.ToString(personRec[codeField]), personRec.Company);

            string title = personRec.Company + " " + Cv.ToString(personRec[codeField]);

            string content = renderBasic(personRec, isCusts);
            content += renderToolbar(personRec, isCusts, type);

            RenderSinglePage(title, content);
        }

        /// <summary>
        /// Same flow as ViewAction, but the body is the ledger for the current year from
        /// renderKartella.
        /// </summary>
        public void KartellaAction(string type, string id)
        {
            bool isCusts = type.ToLower()=="c";
            string codeField = isCusts ? "CUSTNO" : "VENDNO";

            PersonRec personRec = loadModel(isCusts, id);
            if(personRec==null)
                throw new Exception("Person '" + id + "' not found");

            app.Session.SetRecentPerson(isCusts, Cv.ToString(personRec[codeField]), personRec.Company);

            string title = personRec.Company + " " + Cv.ToString(personRec[codeField]) + " - Καρτέλλα";

            string content = renderKartella(personRec, isCusts);
            content += renderToolbar(personRec, isCusts, type);

            RenderSinglePage(title, content);
        }

        /// <summary>
        /// Shows the opening balance and monthly balances. Unlike the other detail actions, it
        /// leaves the session's recent list unchanged.
        /// </summary>
        public void YpoloipaAction(string type, string id)
        {
            bool isCusts = type.ToLower()=="c";
            string codeField = isCusts ? "CUSTNO" : "VENDNO";

            PersonRec personRec = loadModel(isCusts, id);
            if(personRec==null)
                throw new Exception("Person '" + id + "' not found");

            string title = personRec.Company + " " + Cv.ToString(personRec[codeField]) + " - Υπόλοιπα";

            string content = renderYpoloipa(personRec, isCusts);
            content += renderToolbar(personRec, isCusts, type);

            RenderSinglePage(title, content);
        }

        /// <summary>
        /// Same flow as ViewAction, with the body being the month-by-month comparison of this
        /// year's and last year's turnover.
        /// </summary>
        public void IstorikoAction(string type, string id)
        {
            bool isCusts = type.ToLower()=="c";
            string codeField = isCusts ? "CUSTNO" : "VENDNO";

            PersonRec personRec = loadModel(isCusts, id);
            if(personRec==null)
                throw new Exception("Person '" + id + "' not found");

            app.Session.SetRecentPerson(isCusts, Cv.ToString(personRec[codeField]), personRec.Company);

            string title = personRec.Company + " " + Cv.ToString(personRec[codeField]) + " - Ιστορικό ";

            string content = renderHistory(personRec, isCusts);
            content += renderToolbar(personRec, isCusts, type);

            RenderSinglePage(title, content);
        }


        //===========================================================================================================
        HtmlForm getSearchForm(string personsType, string orderCommand)
        {
            // The action URL carries only type. orderCommand travels as a hidden field and q comes
            // from the search box, so a submit reaches SearchAction with all three.
            HtmlForm form = new HtmlForm
            {
                Action = Html.CreateUrl("persons", "search", new Hashtable
                {
                    {"type", personsType},
                }),
                Method = "GET"
            };

            form.Hidden("orderCommand", orderCommand);

            form.Search("Κωδικός, Επωνυμία ή ΑΦΜ", "q");
            form.Submit("Αναζήτηση");

            return form;
        }

        /// <summary>
        /// Chooses the table and key column by side, builds a one-field primary key from the code
        /// and casts the loaded record to PersonRec. Callers treat a null result as "not found".
        /// </summary>
        Em.PersonRec loadModel(bool isCusts, string code)
        {
            string tableName = isCusts ? "arcust" : "apvend";
            string codeField = isCusts ? "CUSTNO" : "VENDNO";

            Table table = WebServerApp.EmDatabase.GetTable(tableName);

            PrimaryKey key = new PrimaryKey
            {
                {codeField, code}
            };

            return (PersonRec)table.LoadRec(key);            
        }

        /// <summary>
        /// The same args table feeds all four URLs, so every tab points at the same person and
        /// side. The indexer assignment cannot throw on a repeated URL, unlike Add.
        /// </summary>
        string renderToolbar(PersonRec personRec, bool isCusts, string type)
        {
            Dictionary<string, string> links = new Dictionary<string, string>();

            string codeField = isCusts ? "CUSTNO" : "VENDNO";
            string code = Cv.ToString(personRec[codeField]);

            Hashtable args = new Hashtable
            {
                {"type", type},
                {"id", code}
            };

            links[Html.CreateUrl("persons", "view", args)] = "Γενικά";
            links[Html.CreateUrl("persons", "kartella", args)] = "Καρτέλλα";
            links[Html.CreateUrl("persons", "ypoloipa", args)] = "Υπόλοιπα";
            links[Html.CreateUrl("persons", "istoriko", args)] = "Ιστορικό";

            return Html.JQueryHorizontalButtons(links);
        }

        /// <summary>
        /// Builds a two-column label/value table in groups: identity, contact, address and balance.
        /// The five-argument Add calls put blank spacer rows between the groups.
        /// </summary>
        string renderBasic(PersonRec personRec, bool isCusts)
        {
            HtmlTable table = new HtmlTable();

            string codeField = isCusts ? "CUSTNO" : "VENDNO";

            table.NewRow();
            table.Add("Κωδικός", true, 50);
            table.Add(Cv.ToString(personRec[codeField]), true);
            table.NewRow();
            table.Add("Επωνυμία");
            table.Add(personRec.Company);

            table.NewRow();
            table.Add("ΑΦΜ");
            table.Add(personRec.Afm);

            table.NewRow();
            table.Add("ΔΟΥ");
            table.Add(personRec.Doy);

            table.NewRow();
            table.Add("&nbsp;", 'l', false, 0, 2);

            table.NewRow();
            table.Add("Υπεύθυνος");
            table.Add(personRec.Title);

            table.NewRow();
            table.Add("Τηλέφωνο 1");
            // The phone cell holds the number as text followed by a button built from the same
            // number; the second phone row repeats this pattern.
            table.Add(personRec.Phone1 + " " + Html.JQueryPhoneButton(personRec.Phone1));

            table.NewRow();
            table.Add("Τηλέφωνο 2");
            table.Add(personRec.Phone2 + " " + Html.JQueryPhoneButton(personRec.Phone2));

            table.NewRow();
            table.Add("FAX");
            table.Add(personRec.Fax);

            table.NewRow();
            table.Add("&nbsp;", 'l', false, 0, 2);

            table.NewRow();
            table.Add("Διεύθυνση");
            table.Add(personRec.Address1);

            table.NewRow();
            table.Add("Περιοχή");
            table.Add(personRec.Address2);

            table.NewRow();
            table.Add("Πόλη");
            table.Add(personRec.City);

            table.NewRow();
            table.Add("Τ.Κ.");
            table.Add(personRec.Zip);

            table.NewRow();
            table.Add("&nbsp;", 'l', false, 0, 2);

            table.NewRow();
            table.Add("Υπόλοιπο");
            // The balance is formatted with two decimals, right-aligned and bold.
            table.Add(Cv.ToString(personRec.Ypoloipo, 2), 'r', true);

            return table.Render("stripes");
        }

        /// <summary>
        /// Builds a ledger over the first to last date of the current year. The first row shows the
        /// carried-forward progressive totals, then one row per entry that belongs on the ledger,
        /// then totals and the balance. curTotals starts as a copy of the prior totals and is
        /// updated by every displayed entry.
        /// </summary>
        string renderKartella(PersonRec rec, bool isCusts)
        {            
            DateTime dateStart = WebServerApp.EmDatabase.Year.FirstDate;
            DateTime dateEnd = WebServerApp.EmDatabase.Year.LastDate;

            var kartella = new PersonKartella(new KartellaCompanySource(WebServerApp.EmDatabase.Company, dateStart, dateEnd), Cv.ToString(rec[isCusts ? "CUSTNO" : "VENDNO"]), dateStart, dateEnd, isCusts);
            // The same cache is passed to LoadData and reused in the loop below, so a behaviour
            // already stored there is not built again.
            var kartellaTxnBehCache = new KartellaTxnBehaviourCache();

            kartella.LoadData(kartellaTxnBehCache);

            HtmlTable tab = new HtmlTable();
            tab.NewRow();
            tab.Add("Ημ/νία", true);
            tab.Add("Αιτιολογία", true);
            tab.Add("Χρέωση", 'r', true);
            tab.Add("Πίστωση", 'r', true);


            tab.NewRow();
            tab.Add("&nbsp;");
            tab.Add("Απο μεταφορά");
            tab.Add(Cv.ToString(kartella.PriorTotals.ProgressiveDebit, 2), 'r');
            tab.Add(Cv.ToString(kartella.PriorTotals.ProgressiveCredit, 2), 'r');

            CreditDebitTotals curTotals = new CreditDebitTotals();
            curTotals.CopyFrom(kartella.PriorTotals);

            foreach(PersonKartellaEntry entry in kartella.Entries)
            {
                // On a miss, the behaviour is built from the entry type and the invoice-code row
                // loaded from the entry's sub-table, then stored for later entries.
                if(!kartellaTxnBehCache.Contains(entry))
                    kartellaTxnBehCache.Put(entry, new PersonKartellaTxnBehaviour(entry.EntryType, (ArtablRec)entry.InvCodeSubTable.LoadRec(entry.InvCode)));

                PersonKartellaTxnBehaviour kartellaTxnBeh = (PersonKartellaTxnBehaviour)kartellaTxnBehCache.Get(entry);

                // Entries whose behaviour says they are not shown on ledgers are skipped entirely:
                // no row and no effect on the totals.
                if(!kartellaTxnBeh.onKartelles)
                    continue;

                char txnType = ' ';

                decimal amtXre = 0;
                decimal amtPst = 0;

                // Each entry fills exactly one column and the other stays zero. The amount is
                // multiplied by the behaviour's sign, so an amount of 100 with sign -1 shows as
                // -100.00.
                if(kartellaTxnBeh.inXreColumn)
                {
                    //xre
                    txnType = 'x';
                    amtXre = entry.Amount * kartellaTxnBeh.sign;
                }
                else
                {
                    //pst
                    txnType = 'p';
                    amtPst = entry.Amount * kartellaTxnBeh.sign;
                }

                // Both amounts are passed, with the unused column's amount at zero.
                curTotals.UpdateInPeriod(amtXre, amtPst);

                // When the invoice code has no abbreviation, the raw code is shown instead.
                string abbr = kartellaTxnBeh.invAbbr;
                if(abbr.Length==0)
                    abbr = entry.InvCode;

                // The reason joins the abbreviation, the series text and the invoice number with
                // spaces.
                string reason = abbr + " " + EmLogic.GetSeiraStr(entry.Seira) + " " + entry.InvNo;

                tab.NewRow();
                tab.Add(Cv.ToString(entry.InvDate));
                tab.Add(reason);
                tab.Add(txnType=='x' ? Cv.ToString(amtXre, 2) : "&nbsp;", 'r');
                tab.Add(txnType=='p' ? Cv.ToString(amtPst, 2) : "&nbsp;", 'r');
            }

            // This row draws rules under the text and amount columns, separating the entries from
            // the totals.
            tab.NewRow();
            tab.Add("&nbsp;");
            tab.Add("<hr />");
            tab.Add("<hr />");
            tab.Add("<hr />");

            tab.NewRow();
            tab.Add("&nbsp;");
            tab.Add("Σύνολα", true);
            tab.Add(Cv.ToString(curTotals.PeriodDebit, 2), 'r', true);
            tab.Add(Cv.ToString(curTotals.PeriodCredit, 2), 'r', true);

            tab.NewRow();
            tab.Add("&nbsp;");
            // The balance is the progressive debit minus the progressive credit, including the
            // carried-forward totals.
            tab.Add("Υπόλοιπο: " + Cv.ToString(curTotals.ProgressiveDebit - curTotals.ProgressiveCredit, 2), true);
            tab.Add("&nbsp;");
            tab.Add("&nbsp;");

            return tab.Render("stripes");
        }

        /// <summary>
        /// For each month, reads this year's turnover from slot i (0 to 11) of the history string
        /// and last year's from slot i + 12. It prints both, their difference and the percentage
        /// change, then a totals row.
        /// </summary>
        string renderHistory(PersonRec rec, bool isCusts)
        {
            StringBuilder sb = new StringBuilder();

            string[] months = new string[]{"Ιαν", "Φεβ", "Μαρ", "Απρ", "Μαϊ", "Ιον", "Ιολ", "Αυγ", "Σεπ", "Οκτ", "Νοε", "Δεκ"};

            HtmlTable tab = new HtmlTable();
            tab.NewRow();
            tab.Add("Περίοδος", true);
            tab.Add("Φετ. τζίρος", 'r', true);
            tab.Add("Περσ. τζίρος", 'r', true);
            tab.Add("Διαφορά", 'r', true);
            tab.Add("%", 'r', true);

            decimal totalCurrent = 0;
            decimal totalPrior = 0;

            string istoriko = rec.Istoriko;
            for(int i=0; i<12; i++)
            {
                tab.NewRow();
                tab.Add(months[i]);

                decimal valCurrent = QuarofenStr.GetMonthlySum(istoriko, i);
                decimal valPrior = QuarofenStr.GetMonthlySum(istoriko, i + 12);
                decimal valDiff = valCurrent - valPrior;
             
                decimal valPerc;
                // A zero difference gives 0%. A nonzero difference with no prior turnover gives
                // 100%. Otherwise the change is the difference over last year, e.g. current 150
                // and prior 100 give 50 / 100 = 0.5, shown as 50.
                if(valDiff==0)
                    valPerc = 0;
                else if(valPrior==0)
                    valPerc = 1;
                else
                    valPerc = valDiff / valPrior;
                valPerc *= 100;

                tab.Add(Cv.ToString(valCurrent, 2), 'r');
                tab.Add(Cv.ToString(valPrior, 2), 'r');
                tab.Add(Cv.ToString(valDiff, 2), 'r');
                // The percentage is printed with no decimals.
                tab.Add(Cv.ToString(valPerc, 0), 'r');

                totalCurrent += valCurrent;
                totalPrior += valPrior;
            }

            // The total percentage follows the same rule applied to the yearly sums, not an
            // average of the monthly percentages.
            decimal totalDiff = totalCurrent - totalPrior;
            decimal totalPerc;
            if(totalDiff==0)
                totalPerc = 0;
            else if(totalPrior==0)
                totalPerc = 1;
            else
                totalPerc = totalDiff / totalPrior;
            totalPerc *= 100;


            tab.NewRow();
            tab.Add("Σύνολα", true);
            tab.Add(Cv.ToString(totalCurrent, 2), 'r', true);
            tab.Add(Cv.ToString(totalPrior, 2), 'r', true);
            tab.Add(Cv.ToString(totalDiff, 2), 'r', true);
            tab.Add(Cv.ToString(totalPerc, 0), 'r', true);

            sb.Append(tab.Render("stripes"));

            return sb.ToString();
        }

        /// <summary>
        /// Starts with the opening debit and credit from the record, then lists twelve months with
        /// a running balance. The totals row adds the opening amounts to the monthly ones.
        /// </summary>
        string renderYpoloipa(PersonRec rec, bool isCusts)
        {
            StringBuilder sb = new StringBuilder();

            string[] months = new string[]{"Ιαν", "Φεβ", "Μαρ", "Απρ", "Μαϊ", "Ιον", "Ιολ", "Αυγ", "Σεπ", "Οκτ", "Νοε", "Δεκ"};

            HtmlTable tab = new HtmlTable();
            tab.NewRow();
            tab.Add("Περίοδος", true);
            tab.Add("Χρέωση", 'r', true);
            tab.Add("Πίστωση", 'r', true);
            tab.Add("Υπόλοιπο", 'r', true);

            decimal apDebit = rec.ApXrevsh;
            decimal apCredit = rec.ApPistvsh;
            decimal apBal = apDebit - apCredit;

            decimal totalDebit = 0;
            decimal totalCredit = 0;

            tab.NewRow();
            tab.Add("Απογραφή");
            tab.Add(Cv.ToString(apDebit, 2), 'r');
            tab.Add(Cv.ToString(apCredit, 2), 'r');
            tab.Add(Cv.ToString(apBal, 2), 'r');

            totalDebit += apDebit;
            totalCredit += apCredit;


            string ypoloipa = rec.Ypoloipa;
            for(int i=0; i<12; i++)
            {
                // The two halves of the balances string hold debit and credit in opposite order
                // for the two sides. Customers read debit from slots 0 to 11 and credit from slots
                // 12 to 23; vendors read them the other way round.
                if(isCusts)
                {
                    apDebit = QuarofenStr.GetMonthlySum(ypoloipa, i);
                    apCredit = QuarofenStr.GetMonthlySum(ypoloipa, i + 12);                    
                }
                else
                {
                    apDebit = QuarofenStr.GetMonthlySum(ypoloipa, i + 12);
                    apCredit = QuarofenStr.GetMonthlySum(ypoloipa, i);                    
                }

                // The balance runs on from the opening, e.g. opening debit 1000 and credit 200
                // give 800. A month with debit 300 and credit 100 then gives 1000.
                apBal += (apDebit - apCredit);

                tab.NewRow();
                tab.Add(months[i]);
                tab.Add(Cv.ToString(apDebit, 2), 'r');
                tab.Add(Cv.ToString(apCredit, 2), 'r');
                tab.Add(Cv.ToString(apBal, 2), 'r');

                totalDebit += apDebit;
                totalCredit += apCredit;
            }

            tab.NewRow();
            tab.Add("Σύνολα", true);
            tab.Add(Cv.ToString(totalDebit, 2), 'r', true);
            tab.Add(Cv.ToString(totalCredit, 2), 'r', true);
            // The last column repeats the final running balance, which equals totalDebit minus
            // totalCredit.
            tab.Add(Cv.ToString(apBal, 2), 'r', true);

            sb.Append(tab.Render("stripes"));

            return sb.ToString();
        }
    }
}

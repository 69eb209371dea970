/*
 * Serves the item pages: an index listing recent items, a search page, and four views of one item
 * that share a toolbar. BeforeAction first requires a logged-in session and passes the original
 * query as the login page's "after" value. When orderCommand is "select", item links go to
 * orders/itemSelected carrying the order line number; otherwise they open items/view. Each item
 * view loads the record through loadModel, throws if it is missing, adds it to the session's
 * recent items, then appends renderToolbar to its own section before RenderSinglePage. The section
 * builders read the record's fields and, for the kartella, transaction data loaded for the
 * database year.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Em;
using EvriRio;
using Kartelles = Em.Kartelles;

namespace WebServer {
internal class ItemsController : ControllerBase {


//
// Filters
//
public override bool BeforeAction(string actionName) {
    // check logged in
    if (!loggedIn(app.Request.OriginalQuery))
        return false;

    return true;
}

//
// Actions
//
public void IndexAction() {
    // Without these variables the page is in plain browsing mode: an empty command and line number
    // -1. Both are copied into the search link so a selection in progress survives the trip to the
    // search page.
    string orderCommand                 = app.Request.GetStringVariable("orderCommand", string.Empty);
    int orderLineNo                     = app.Request.GetIntVariable("orderLineNo", -1);
    // render search & recent
    Dictionary<string,string> urlData = new Dictionary<string,string>();

    // search view
    urlData.Add(
        Html.CreateUrl(
            "items",
            "search",
            new Hashtable {
                { "orderCommand", orderCommand },
                    { "orderLineNo", orderLineNo } }),
        "Αναζήτηση"
    );

    // recent views
    foreach(DictionaryEntry entry in app.Session.RecentItems) {    // No LINQ
        // Each recent entry's key is the item code and its value the description, and both are
        // cast to string. In select mode the link hands the item and order line back to the orders
        // controller.
        string url;
        if (orderCommand == "select") {
            url = Html.CreateUrl(
                "orders",
                "itemSelected",
                new Hashtable {
                    { "item", (string)entry.Key },
                        { "lineNo", orderLineNo } });
        } else {
            url = Html.CreateUrl(
                "items",
                "view",
                new Hashtable { { "item", (string) entry.Key }});
        }
        // urlData is keyed by URL, so Add throws if two entries produce the same link.
        urlData.Add(url, (string)entry.Value);
    }
    string content = Html.JQueryButtons(urlData);
    RenderSinglePage("Αποθήκη", content);
}

public void SearchAction() {
    string orderCommand                 = app.Request.GetStringVariable("orderCommand", string.Empty);
    int orderLineNo                     = app.Request.GetIntVariable("orderLineNo", -1);
    // search & display
    HtmlForm form                       = getSearchForm(orderCommand, orderLineNo);
    // GatherValues reads the submitted fields from the request. Writing them back makes the
    // rendered form show the submitted search text.
    Hashtable values                    = form.GatherValues(app.Request);
    // add to the form, so that we are in control of the current hidden values
    form.ScatterValues(values);     

    ModelList modelList = new ModelList();
    string searchText = Cv.ToString(values["q"]);
    // A search runs only for non-empty text. The text is stored as a recent search before
    // querying, and with no text modelList stays empty, so the item menu renders as an empty list.
    if (searchText.Length > 0) {
        app.Session.SetRecentItemSearch(searchText);
        modelList = Commons.SearchItems(searchText);
    }

    Dictionary<string,string> urlData = new Dictionary<string,string>();
    foreach (Em.ItemRec rec in modelList) {
        string url;
        if (orderCommand == "select") {
            url = Html.CreateUrl(
                "orders",
                "itemSelected",
                new Hashtable {
                    { "item", rec.Item },
                    { "lineNo", orderLineNo } });
        } else {
            url = Html.CreateUrl(
                "items",
                "view",
                new Hashtable { { "item", rec.Item } });
        }
        // The label pairs description and code, e.g. "Bolt (B100)". As in IndexAction, two records
        // yielding the same URL would make Add throw.
        urlData.Add(url, rec.Descrip + " (" + rec.Item + ")");
    }

    string content = string.Empty;
    // form
    content += "<p>" + form.Render(true) + "</p>";

    // items menu
    content += "<p>" + Html.JQueryMenu(urlData) + "</p>";

    // recents - only render when there is no search text
    if (searchText.Length == 0) {
        // Each recent search becomes a button that repeats the search with its "q" and keeps the
        // current order mode and line number.
        Dictionary<string,string> recentData = new Dictionary<string,string>();
        foreach (string recentSearchText in app.Session.RecentItemsSearch) {
            string url = Html.CreateUrl(
                "items",
                "search",
                new Hashtable {
                    { "q", recentSearchText },
                    { "orderCommand", orderCommand },
                    { "orderLineNo", orderLineNo } });
            recentData.Add(url, "Αναζήτηση \"" + Html.Encode(recentSearchText) + "\"");
        }
        content += Html.JQueryButtons(recentData);
    }


    // render
    RenderSinglePage("Αναζήτηση Αποθήκης", content);
}

/// <summary>
/// The item code arrives as an action argument. A code with no record raises a plain Exception
/// rather than rendering a page. Recording the item before rendering puts it in the list that
/// IndexAction shows.
/// </summary>
public void ViewAction(string item) {
    // load
    ItemRec rec                         = loadModel(item);
    if (rec == null)
        throw new Exception("Item '" + item + "' not found");
    // save recent
    app.Session.SetRecentItem(rec.Item, rec.Descrip);

    // headers
    string title                        = rec.Descrip + " " + rec.Item;
    // render
    string content = renderBasic(rec) + renderToolbar(rec);
    RenderSinglePage(title, content);
}

/// <summary>
/// Same load, not-found and recent-item steps as ViewAction, with the kartella table as content.
/// </summary>
public void KartellaAction(string item) {
    ItemRec rec                         = loadModel(item);
    if (rec == null)
        throw new Exception("Item '" + item + "' not found");
    app.Session.SetRecentItem(rec.Item, rec.Descrip);
    string title                        = rec.Descrip + " " + rec.Item + " - Καρτέλλα";

    string content = renderKartella(rec) + renderToolbar(rec);
    RenderSinglePage(title, content);
}

/// <summary>
/// Same load, not-found and recent-item steps, with the per-month balances table as content.
/// </summary>
public void YpoloipaAction(string item) {
    ItemRec rec                         = loadModel(item);
    if (rec == null)
        throw new Exception("Item '" + item + "' not found");
    app.Session.SetRecentItem(rec.Item, rec.Descrip);
    string title                        = rec.Descrip + " " + rec.Item + " - Υπόλοιπα";

    string content = renderYpoloipa(rec) + renderToolbar(rec);
    RenderSinglePage(title, content);
}

/// <summary>
/// Same load, not-found and recent-item steps, with the two history tables as content.
/// </summary>
public void IstorikoAction(string item) {
    ItemRec rec                         = loadModel(item);
    if (rec == null)
        throw new Exception("Item '" + item + "' not found");
    app.Session.SetRecentItem(rec.Item, rec.Descrip);
    string title                        = rec.Descrip + " " + rec.Item + " - Ιστορικό";

    string content = renderHistory(rec) + renderToolbar(rec);
    RenderSinglePage(title, content);
}

/// <summary>
/// Callers treat a null result as "not found", so this must not be changed to throw without
/// updating them.
/// </summary>
protected ItemRec loadModel(string code) {
    return WebServerApp.EmDatabase.Items.LoadRec(code);
}


/// <summary>
/// The form submits by GET to the server root plus "items/search", which lands back in
/// SearchAction. The hidden fields carry orderCommand and orderLineNo, so a submitted search keeps
/// the selection mode; the line number is sent as text, "-1" when there is none.
/// </summary>
protected HtmlForm getSearchForm(string orderCommand, int orderLineNo) {
    HtmlForm form                       = new HtmlForm();
    form.Action                         = app.Request.ServerRootUrl + "items/search";
    form.Method                         = "GET";
    form.Hidden("orderCommand", orderCommand);
    form.Hidden("orderLineNo", orderLineNo.ToString());
    form.Search("Κωδικός, Περιγραφή ή BarCode", "q");
    form.Submit("Αναζήτηση");
    return form;
}

private string renderToolbar(Em.ItemRec itemRec) {
    // The four URLs differ only in action, so no toolbar entry overwrites another. Each view shows
    // the same toolbar, in the same order, under its own section.
    Dictionary<string,string> toolbar   = new Dictionary<string,string>();
    Hashtable vars                      = new Hashtable { {"item", itemRec.Item } };
    toolbar[Html.CreateUrl("items", "view", vars)]              = "Γενικά";
    toolbar[Html.CreateUrl("items", "kartella", vars)]          = "Καρτέλλα";
    toolbar[Html.CreateUrl("items", "ypoloipa", vars)]          = "Υπόλοιπα";
    toolbar[Html.CreateUrl("items", "istoriko", vars)]          = "Ιστορικό";
    return Html.JQueryHorizontalButtons(toolbar);
}

/// <summary>
/// Builds a two-column label/value table. Prices are shown with 2 decimals, while levels and the
/// quantity balance use the item's own Dekadika decimals. Blank "&amp;nbsp;" rows separate the code
/// block, the price block and the level/balance block.
/// </summary>
private string renderBasic(Em.ItemRec itemRec) {
    HtmlTable table  = new HtmlTable();
    table.NewRow();
    table.Add("Κωδικός", true, 50);
    table.Add(itemRec.Item, true);
    table.NewRow();
    table.Add("Περιγραφή");
    table.Add(itemRec.Descrip);
    table.NewRow();
    table.Add("BarCode");
    table.Add(itemRec.BarCode);
    table.NewRow();
    table.Add("&nbsp;", 'l', false, 0, 2);

    table.NewRow();
    table.Add("Τιμή 1", true);
    table.Add(Cv.ToString(itemRec.Price, 2), 'r', true);

    table.NewRow();
    table.Add("Τιμή 2");
    table.Add(Cv.ToString(itemRec.Price2, 2), 'r');

    table.NewRow();
    table.Add("Τιμή 3");
    table.Add(Cv.ToString(itemRec.Price3, 2), 'r');

    table.NewRow();
    table.Add("Τιμή 4");
    table.Add(Cv.ToString(itemRec.Price4, 2), 'r');

    table.NewRow();
    table.Add("Τιμή 5");
    table.Add(Cv.ToString(itemRec.Price5, 2), 'r');

    table.NewRow();
    table.Add("Επίπεδο 2");
    table.Add(Cv.ToString(itemRec.Level2, itemRec.Dekadika), 'r');

    table.NewRow();
    table.Add("Επίπεδο 3");
    table.Add(Cv.ToString(itemRec.Level3, itemRec.Dekadika), 'r');

    table.NewRow();
    table.Add("Επίπεδο 4");
    table.Add(Cv.ToString(itemRec.Level4, itemRec.Dekadika), 'r');

    table.NewRow();
    table.Add("Επίπεδο 5");
    table.Add(Cv.ToString(itemRec.Level5, itemRec.Dekadika), 'r');

    table.NewRow();
    table.Add("&nbsp;", 'l', false, 0, 2);

    table.NewRow();
    table.Add("Υπόλοιπο ποσότητας");
    table.Add(Cv.ToString(itemRec.YpoloipoQty, itemRec.Dekadika), 'r');
    return table.Render("stripes");
}

private string renderKartella(Em.ItemRec itemRec) {
    // The kartella covers the database year from FirstDate to LastDate. The same dates feed both
    // the data source and the kartella itself.
    DateTime periodFirst               = WebServerApp.EmDatabase.Year.FirstDate;
    DateTime periodLast                = WebServerApp.EmDatabase.Year.LastDate;

    Kartelles.ItemKartella kartellaItem = 
        new Kartelles.ItemKartella(
                new Kartelles.KartellaCompanySource(WebServerApp.EmDatabase.Company, periodFirst, periodLast),
                itemRec.Item, periodFirst, periodLast, "*"
        );

    // When we loaded the transactions, we also got the article (min)
    // We want to use this so that we keep it's data
    // We need a cache to reproduce this instance
    // We could load an article again on a second pass over, but this is faster
    Kartelles.KartellaTxnBehaviourCache txnBehaviourCache
                                    = new Kartelles.KartellaTxnBehaviourCache();

    kartellaItem.LoadData(txnBehaviourCache);

    // Html table
    HtmlTable output                    = new HtmlTable();

    // Headers
    output.NewRow();
    output.Add("Ημ/νία", true);
    output.Add("Αιτιολογία", true);
    output.Add("Εισαγωγές", 'r', true);
    output.Add("Εξαγωγές", 'r', true);

    // The two "Απο μεταφορά" rows show the progressive totals carried in before the period:
    // quantities on the first row and values, with the company's value decimals, on the second.
    output.NewRow();
    output.Add("&nbsp;");
    output.Add("Απο μεταφορά");
    output.Add(Cv.ToString(kartellaItem.PriorTotals.ProgressiveImportsQty, itemRec.Dekadika), 'r');
    output.Add(Cv.ToString(kartellaItem.PriorTotals.ProgressiveExportsQty, itemRec.Dekadika), 'r');

    output.NewRow();
    output.Add("&nbsp;");
    output.Add("&nbsp;");
    output.Add(Cv.ToString(kartellaItem.PriorTotals.ProgressiveImportsValue, WebServerApp.EmDatabase.CompanySettings.ValueDecimalDigits), 'r');
    output.Add(Cv.ToString(kartellaItem.PriorTotals.ProgressiveExportsValue, WebServerApp.EmDatabase.CompanySettings.ValueDecimalDigits), 'r');

    // Totals
    Kartelles.QtyValueTotals totals = new Kartelles.QtyValueTotals();
    // totals starts as a copy of the prior totals, and each shown entry is then added through
    // UpdateInPeriod. The closing rows print only its Period figures.
    totals.CopyFrom(kartellaItem.PriorTotals);

    foreach(Kartelles.ItemKartellaEntry entry in kartellaItem.Entries) { // No LINQ
        // On a cache miss, the invoice code's record is loaded from the entry's own sub-table and
        // wrapped with the entry type into a behaviour. Later entries that the cache matches reuse
        // that behaviour without another load.
        if (!txnBehaviourCache.Contains(entry)) {
            ArtablRec arImer                = 
                (ArtablRec) entry.InvCodeSubTable.LoadRec(entry.InvCode);
            txnBehaviourCache.Put(entry, 
                    new Kartelles.ItemKartellaTxnBehaviour(entry.EntryType, arImer));
        }
        Kartelles.ItemKartellaTxnBehaviour txnBehaviour 
                                    = (Kartelles.ItemKartellaTxnBehaviour) txnBehaviourCache.Get(entry);
        // Entries whose behaviour is not onKartelles are skipped entirely: they get no rows and
        // change no totals.
        if (txnBehaviour.onKartelles) {
            // Extract Qty & Val
            decimal qtyImports = 0;
            decimal valImports = 0;
            decimal qtyExports = 0;
            decimal valExports = 0;

            // Only one column gets figures and the other stays 0. The signs come from the
            // transaction behaviour: for example, Qty 5 with qtySign -1 shows -5 under imports.
            // The same signed amounts feed the running totals.
            if (txnBehaviour.inImportsColumn) {
                qtyImports              = entry.Qty * txnBehaviour.qtySign;
                valImports              = entry.ExtPrice * txnBehaviour.valueSign;
                totals.UpdateInPeriod(true, qtyImports, valImports);
            } else {
                qtyExports              = entry.Qty * txnBehaviour.qtySign;
                valExports              = entry.ExtPrice * txnBehaviour.valueSign;
                totals.UpdateInPeriod(false, qtyExports, valExports);
            }
            // Other company
            string invAbbr              = txnBehaviour.invAbbr;
            // An empty abbreviation falls back to the raw invoice code. The label then joins
            // abbreviation, series string and invoice number with spaces, e.g. "INV <series> 42".
            if (invAbbr.Length == 0)
                invAbbr                 = entry.InvCode;

            string invNoStr             = invAbbr + " " 
                + EmLogic.GetSeiraStr(entry.Seira) + " " + entry.InvNo;
            string otherCompanyName = string.Empty;
            // Sale
            if (entry.EntryType == Kartelles.ItemKartellaEntryType.Sale) {
                SaleRec saleRec             = ((EmDatabase)itemRec.Table.Database).Sales.LoadRec(entry.InvCode, entry.Seira, Cv.ToInteger(entry.InvNo));
                if (saleRec != null)
                    otherCompanyName        = saleRec.Company;
            } else if (entry.EntryType == Kartelles.ItemKartellaEntryType.Purchase) {
                PurchRec purchRec           = ((EmDatabase)itemRec.Table.Database).Purchases.LoadRec(entry.InvCode, entry.Seira, Cv.ToInteger(entry.InvNo));
                if (purchRec != null)
                    otherCompanyName        = purchRec.Company;
            }

            // Render Txn line #1
            output.NewRow();
            output.Add(Cv.ToString(entry.InvDate));
            output.Add(invNoStr);
            output.Add(Cv.ToString(qtyImports, itemRec.Dekadika), 'r');
            output.Add(Cv.ToString(qtyExports, itemRec.Dekadika), 'r');
            // Render line #2
            output.NewRow();
            output.Add("&nbsp;");
            output.Add(otherCompanyName);
            output.Add(Cv.ToString(valImports, WebServerApp.EmDatabase.CompanySettings.ValueDecimalDigits), 'r');
            output.Add(Cv.ToString(valExports, WebServerApp.EmDatabase.CompanySettings.ValueDecimalDigits), 'r');
        }
    }

    // An hr in each of the last three cells rules off the entries from the totals rows.
    output.NewRow();
    output.Add("&nbsp;");
    output.Add("<hr />");
    output.Add("<hr />");
    output.Add("<hr />");

    // Total Qty
    output.NewRow();
    output.Add("&nbsp;");
    output.Add("Σύνολα ποσοτ.", true);
    output.Add(Cv.ToString(totals.PeriodImportsQty, itemRec.Dekadika), 'r', true);
    output.Add(Cv.ToString(totals.PeriodExportsQty, itemRec.Dekadika), 'r', true);

    // Total Value
    output.NewRow();
    output.Add("&nbsp;");
    output.Add("Σύνολα αξίας", true);
    output.Add(Cv.ToString(totals.PeriodImportsValue, WebServerApp.EmDatabase.CompanySettings.ValueDecimalDigits), 'r', true);
    output.Add(Cv.ToString(totals.PeriodExportsValue, WebServerApp.EmDatabase.CompanySettings.ValueDecimalDigits), 'r', true);

    return output.Render("stripes");
}

/// <summary>
/// Renders two 12-month comparison tables, values first and then quantities. For month index m,
/// this year's figure is GetMonthlySum at m and last year's at m + 12. The percent is 0 when the
/// difference is 0, 100 when last year is 0 but the difference is not, and otherwise diff /
/// lastYear × 100, shown with no decimals. For example, 150 against 100 gives a difference of 50
/// and 50%, while 30 against 0 gives 100%.
/// </summary>
private string renderHistory(Em.ItemRec itemRec) {
    StringBuilder output                  = new StringBuilder();

    string[] monthNames              
                                = { "Ιαν", "Φεβ", "Μαρ", "Απρ", "Μαϊ", "Ιον", "Ιολ", "Αυγ", "Σεπ", "Οκτ", "Νοε", "Δεκ" };

    decimal totalThisYear           = 0;
    decimal totalLastYear           = 0;
    decimal totalDiff               = 0;
    decimal totalPercent            = 0;

    // Table #1 Values
    HtmlTable tableValues                 = new HtmlTable();
    // Table headers
    tableValues.NewRow();
    tableValues.Add("Περίοδος", true);
    tableValues.Add("Φετ. τζίρος", 'r', true);
    tableValues.Add("Περσ. τζίρος", 'r', true);
    tableValues.Add("Διαφορά", 'r', true);
    tableValues.Add("%", 'r', true);

    totalThisYear                   = 0;
    totalLastYear                   = 0;
    for (int monthIx = 0; monthIx < 12; ++monthIx) {
        tableValues.NewRow();
        tableValues.Add(monthNames[monthIx]);

        // Values are shown with 2 decimals; the quantity table below uses the item's Dekadika
        // instead.
        decimal thisYear              = QuarofenStr.GetMonthlySum(itemRec.IstorikoValues, monthIx);
        decimal lastYear              = QuarofenStr.GetMonthlySum(itemRec.IstorikoValues, monthIx + 12);
        decimal diff                  = thisYear - lastYear;
        decimal percent               = diff == 0M ? 0M : lastYear == 0M ? 1M : diff / lastYear;
        percent                         = percent * new decimal(100);

        tableValues.Add(Cv.ToString(thisYear, 2), 'r');
        tableValues.Add(Cv.ToString(lastYear, 2), 'r');
        tableValues.Add(Cv.ToString(diff, 2), 'r');
        tableValues.Add(Cv.ToString(percent, 0), 'r');

        totalThisYear               += thisYear;
        totalLastYear               += lastYear;
    }

    // Totals line
    totalDiff                       = totalThisYear - totalLastYear;
    // The totals row applies the same percent rule to the yearly sums, so it is not the average of
    // the monthly percents. For example, months of 10 vs 0 and 0 vs 10 total 10 vs 10, which gives
    // 0%.
    totalPercent                    = totalDiff == 0M ? 0M : totalLastYear == 0M ? 1M : totalDiff / totalLastYear;
    totalPercent                    = totalPercent * new decimal(100);
    
    tableValues.NewRow();
    tableValues.Add("Σύνολα", true);
    tableValues.Add(Cv.ToString(totalThisYear, 2), 'r', true);
    tableValues.Add(Cv.ToString(totalLastYear, 2), 'r', true);
    tableValues.Add(Cv.ToString(totalDiff, 2), 'r', true);
    tableValues.Add(Cv.ToString(totalPercent, 0), 'r', true);

    // Render history values
    output.Append("<p><b>Ιστορικό - Αξίες</b></p>");
    output.Append(tableValues.Render("stripes"));

    // Table #2
    HtmlTable tableQtys                   = new HtmlTable();
    // headers
    tableQtys.NewRow();
    tableQtys.Add("Περίοδος", true);
    tableQtys.Add("Φετ. ποσότ", 'r', true);
    tableQtys.Add("Περσ. ποσότ", 'r', true);
    tableQtys.Add("Διαφορά", 'r', true);
    tableQtys.Add("%", 'r', true);

    // Both accumulators are shared with the value table. Resetting them here keeps the value sums
    // out of the quantity totals.
    totalThisYear                   = 0;
    totalLastYear                   = 0;
    for (int monthIx = 0; monthIx < 12; ++monthIx) {
        tableQtys.NewRow();
        tableQtys.Add(monthNames[monthIx]);

        decimal thisYear              = QuarofenStr.GetMonthlySum(itemRec.IstorikoQtys, monthIx);
        decimal lastYear              = QuarofenStr.GetMonthlySum(itemRec.IstorikoQtys, monthIx + 12);
        decimal diff                  = thisYear - lastYear;
        decimal percent               = diff == 0M ? 0M : lastYear == 0M ? 1M : diff / lastYear;
        percent                       = percent * new decimal(100);

        tableQtys.Add(Cv.ToString(thisYear, itemRec.Dekadika), 'r');
        tableQtys.Add(Cv.ToString(lastYear, itemRec.Dekadika), 'r');
        tableQtys.Add(Cv.ToString(diff, itemRec.Dekadika), 'r');
        tableQtys.Add(Cv.ToString(percent, 0), 'r');

        totalThisYear               += thisYear;
        totalLastYear               += lastYear;
    }
    // Totals line
    totalDiff                       = totalThisYear - totalLastYear;
    totalPercent                    = totalDiff == 0M ? 0M : totalLastYear == 0M ? 1M : totalDiff / totalLastYear;
    totalPercent                    = totalPercent * new decimal(100);
    
    tableQtys.NewRow();
    tableQtys.Add("Σύνολα", true);
    tableQtys.Add(Cv.ToString(totalThisYear, itemRec.Dekadika), 'r', true);
    tableQtys.Add(Cv.ToString(totalLastYear, itemRec.Dekadika), 'r', true);
    tableQtys.Add(Cv.ToString(totalDiff, itemRec.Dekadika), 'r', true);
    tableQtys.Add(Cv.ToString(totalPercent, 0), 'r', true);

    // Render history quantities
    output.Append("<hr />");
    output.Append("<p><b>Ιστορικό - Ποσότητες</b></p>");
    output.Append(tableQtys.Render("stripes"));
    return output.ToString();
}

/// <summary>
/// Renders a balance table with imports and exports, each as quantity and value, from the record's
/// Ap* fields followed by twelve monthly rows. For month index m, imports are read at m + 12 and
/// exports at m, the reverse of the history tables' layout. The "Απογραφή" row is added to the
/// totals first, so "Σύνολα" is that row plus all twelve months. Quantities use the item's Dekadika
/// decimals and values use 2.
/// </summary>
private string renderYpoloipa(Em.ItemRec itemRec) {
    StringBuilder output                = new StringBuilder();

    string[] monthNames                 = { "Ιαν", "Φεβ", "Μαρ", "Απρ", "Μαϊ", "Ιον", "Ιολ", "Αυγ", "Σεπ", "Οκτ", "Νοε", "Δεκ" };
    decimal totalEisQty                 = 0;
    decimal totalEisAj                  = 0;
    decimal totalExQty                  = 0;
    decimal totalExAj                   = 0;

    HtmlTable table                     = new HtmlTable();
    // headers
    table.NewRow();
    // The first header row shows the import/export group name over each pair of columns, and the
    // second row names each column's quantity and value.
    table.Add("&nbsp");
    table.Add("Εισαγωγές", 'r', true, 20);
    table.Add("Εισαγωγές", 'r', true, 20);
    table.Add("Εξαγωγές", 'r', true, 20);
    table.Add("Εξαγωγές", 'r', true, 20);

    table.NewRow();
    table.Add("Περίοδος", true);
    table.Add("Ποσότητα", 'r', true);
    table.Add("Αξία", 'r', true);
    table.Add("Ποσότητα", 'r', true);
    table.Add("Αξία", 'r', true);

    // apografi
    table.NewRow();
    table.Add("Απογραφή");
    table.Add(Cv.ToString(itemRec.ApEisQty, itemRec.Dekadika), 'r');
    table.Add(Cv.ToString(itemRec.ApEisAj, 2), 'r');
    table.Add(Cv.ToString(itemRec.ApExQty, itemRec.Dekadika), 'r');
    table.Add(Cv.ToString(itemRec.ApExAj, 2), 'r');
    totalEisQty                         += itemRec.ApEisQty;
    totalEisAj                          += itemRec.ApEisAj;
    totalExQty                          += itemRec.ApExQty;
    totalExAj                           += itemRec.ApExAj;

    // months
    for (int monthIx = 0; monthIx < 12; ++monthIx) {
        decimal eisQty                  = QuarofenStr.GetMonthlySum(itemRec.YpoloipaQtys, monthIx + 12);
        decimal eisAj                   = QuarofenStr.GetMonthlySum(itemRec.YpoloipaValues, monthIx + 12);
        decimal exQty                   = QuarofenStr.GetMonthlySum(itemRec.YpoloipaQtys, monthIx);
        decimal exAj                    = QuarofenStr.GetMonthlySum(itemRec.YpoloipaValues, monthIx);

        table.NewRow();
        table.Add(monthNames[monthIx]);
        table.Add(Cv.ToString(eisQty, itemRec.Dekadika), 'r');
        table.Add(Cv.ToString(eisAj, 2), 'r');
        table.Add(Cv.ToString(exQty, itemRec.Dekadika), 'r');
        table.Add(Cv.ToString(exAj, 2), 'r');

        totalEisQty                     += eisQty;
        totalEisAj                      += eisAj;
        totalExQty                      += exQty;
        totalExAj                       += exAj;
    }

    // totals
    table.NewRow();
    table.Add("Σύνολα", true);
    table.Add(Cv.ToString(totalEisQty, itemRec.Dekadika), 'r', true);
    table.Add(Cv.ToString(totalEisAj, 2), 'r', true);
    table.Add(Cv.ToString(totalExQty, itemRec.Dekadika), 'r', true);
    table.Add(Cv.ToString(totalExAj, 2), 'r', true);
    output.Append(table.Render("stripes"));
    return output.ToString();
}


} // ItemsController

} // WebServer

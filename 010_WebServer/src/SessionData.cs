/*
 * Keeps per-user state across requests: the session id, expiry, logged-in user name, the current
 * order, and most-recently-used lists of items, customers, vendors and search keywords. setRecent
 * and setRecentSearch keep each list at 15 entries at most, with the newest first. Re-adding an
 * entry moves it to the front instead of duplicating it. Customer and vendor calls share the same
 * methods and choose a list by the isCust flag. The stored code/title pairs are rendered as HTML
 * links by getRecentHtml.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using Em;
using Em.Artabl.Records;
using System.Web;

namespace WebServer
{
    /// <summary>
    /// Data that concern a user and are persistent for all requests until the user is inactive
    /// </summary>
    class SessionData
    {
        public string SessionId = string.Empty;
        public DateTime Expires = DateTime.Now;
        public string UserName = string.Empty; // if empty then no user is logged in

        const int MaxRecentEntries = 15; // hold this many entries on the MRU lists
        /// <summary>
        /// Maps code to title in insertion order, with the newest entry at index 0.
        /// </summary>
        public OrderedDictionary RecentItems = new OrderedDictionary();
        public OrderedDictionary RecentCusts = new OrderedDictionary();
        public OrderedDictionary RecentVends = new OrderedDictionary();

        public List<string> RecentItemsSearch = new List<string>();
        public List<string> RecentCustsSearch = new List<string>();
        public List<string> RecentVendsSearch = new List<string>();

        public SaleRec CurrentOrder; // simply keep track of the current order as soon as it is known
        public CustomerRec CurrentOrderCustomer;
        public SalesTypeArtablRec CurrentOrderInvCodeRec;

        public void OnCreated()
        {
        }

        public void OnDestroyed()
        {
        }

        public void SetRecentItem(string code, string descrip)
        {
            setRecent(RecentItems, code, descrip);
        }

        public void SetRecentPerson(bool isCust, string code, string name)
        {
            setRecent(isCust ? RecentCusts : RecentVends, code, name);
        }

        public string GetRecentItemsHtml(string href_prefix)
        {
            return getRecentHtml(RecentItems, href_prefix);
        }

        public string GetRecentPersonsHtml(bool isCusts, string href_prefix)
        {
            return getRecentHtml(isCusts ? RecentCusts : RecentVends, href_prefix);
        }

        /// <summary>
        /// Example: with 15 entries and a new code, the last entry is dropped and the new one
        /// inserted, leaving 15. With an existing code, its removal leaves 14, nothing is trimmed,
        /// and it returns at index 0.
        /// </summary>
        void setRecent(OrderedDictionary dict, string code, string title)
        {
            if (dict.Contains(code))
                dict.Remove(code);

            while (dict.Count >= MaxRecentEntries)
                dict.RemoveAt(dict.Count - 1); // leave room for one more

            dict.Insert(0, code, title);
        }

        string getRecentHtml(OrderedDictionary dict, string href_prefix)
        {
            if (dict.Count == 0)
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            foreach (string code in dict.Keys)
            {
                // The code is URL-encoded into the link, the whole href is attribute-encoded, and
                // the title is HTML-encoded, so quotes or angle brackets in either are escaped.
                string href = href_prefix + HttpUtility.UrlEncode(code);
                sb.Append("&bull; <a href=\"" + HttpUtility.HtmlAttributeEncode(href) + "\">" + HttpUtility.HtmlEncode((string)dict[code]) + "</a><br />\r\n");
            }
            return sb.ToString();
        }

        // MRU search ---------------------------------------------------------

        public void SetRecentItemSearch(string keyword)
        {
            setRecentSearch(RecentItemsSearch, keyword);
        }

        public void SetRecentPersonSearch(bool isCust, string keyword)
        {
            setRecentSearch(isCust ? RecentCustsSearch : RecentVendsSearch, keyword);
        }

        void setRecentSearch(List<string> list, string keyword)
        {
            // Matching is exact and case-sensitive, so keywords that differ only in case are kept
            // as separate entries.
            if (list.Contains(keyword))
                list.Remove(keyword);

            while (list.Count >= MaxRecentEntries)
                list.RemoveAt(list.Count - 1); // leave room for one more

            list.Insert(0, keyword);
        }
    }
}

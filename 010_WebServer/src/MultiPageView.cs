/*
 * Renders several jQuery Mobile pages into one HTML document. Each Hashtable in the pages list
 * becomes a div with data-role page and the id "page" plus its index. Each page has a header with
 * a home link, the main title and a navbar linking every page, followed by the page's content and
 * footer. The joined markup is passed to LayoutView as its body, so all pages share one layout and
 * switch through in-document anchors such as #page2.
 */
using System.Collections;
using System.Text;

namespace WebServer
{
    class MultiPageView : ViewBase
    {
        public MultiPageView(App app) : base(app)
        {
        }

        public string Render(string title, ArrayList pages) // see it as an addition to LayoutView
        {
            StringBuilder sb = new StringBuilder();

            // render pages
            for (int pageNo = 0; pageNo < pages.Count; pageNo++)
                renderJQueryMobilePage(sb, title, pages, pageNo);

            LayoutView view = new LayoutView(app);
            return view.Render(title, sb.ToString());
        }

        protected void renderJQueryMobilePage(StringBuilder sb, string mainTitle, ArrayList pages, int pageNo)
        {
            // Each entry must be a Hashtable. A missing title or footer falls back to the ViewBase
            // defaults, and missing content becomes empty. Content and footer are appended as they
            // stand, while titles are passed through Html.Encode.
            Hashtable page = (Hashtable)pages[pageNo];
            string title = page.ContainsKey("title") ? page["title"].ToString() : defaultTitle();
            string content = page.ContainsKey("content") ? page["content"].ToString() : string.Empty;
            string footer = page.ContainsKey("footer") ? page["footer"].ToString() : defaultFooter();

            sb.Append("\r\n");
            sb.Append("\r\n");

            // This id must match the "#page" + index anchors that renderJQueryMobilePageNavigator
            // builds for the navbar.
            string id = "page" + pageNo;
            sb.Append("<div data-role=\"page\" id=\"" + id + "\" data-title=\"" + Html.Encode(title + " - " + mainTitle) + "\">\r\n");

            sb.Append("<div data-role=\"header\" data-id=\"multiPage\" data-theme=\"b\">\r\n");
                sb.Append("<a href=\"/\" data-role=\"button\" data-icon=\"home\">Αρχική</a>");
                sb.Append("<h1>" + Html.Encode(mainTitle) + "</h1>\r\n");
                renderJQueryMobilePageNavigator(sb, mainTitle, pages, pageNo);
            sb.Append("</div><!-- /header -->\r\n");

            sb.Append("<div data-role=\"content\">\r\n");
                sb.Append(content + "\r\n");
            sb.Append("</div><!-- /content -->\r\n");

            sb.Append("<div data-role=\"footer\" data-id=\"multiPage\" data-theme=\"b\">\r\n");
                sb.Append(footer + "\r\n");
            sb.Append("\r\n</div><!-- /footer -->\r\n");

            sb.Append("</div><!-- /page -->\r\n");

            sb.Append("\r\n");
            sb.Append("\r\n");
        }

        protected void renderJQueryMobilePageNavigator(StringBuilder sb, string mainTitle, ArrayList pages, int currentPageNo)
        {
            sb.Append("<div data-role=\"navbar\"><ul>");
            for (int pageNo = 0; pageNo < pages.Count; pageNo++)
            {
                Hashtable baseHash = (Hashtable)pages[pageNo];

                // The navbar reads the title key directly, so a page without one gets no
                // defaultTitle fallback here, unlike in renderJQueryMobilePage.
                string title = (string)baseHash["title"];
                string hrefPage = "#page" + pageNo;

                string active = string.Empty;
                // Only the entry for currentPageNo gets the active classes, so each rendered page
                // highlights its own tab.
                if (pageNo == currentPageNo)
                    active = " class=\"ui-btn-active ui-state-persist\"";

                sb.Append("<li><a href=\"" + hrefPage + "\"" + active + ">" + Html.Encode(title) + "</a></li>");
            }
            sb.Append("</ul></div>");
        }
    }
}

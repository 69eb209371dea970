/*
 * Builds one jQuery Mobile page. The three-argument Render wraps content in a page div with
 * header, content and footer regions, then hands the result to LayoutView.Render, which adds the
 * full document shell under the same title. The two shorter overloads pass empty strings, which
 * the main Render swaps for defaultTitle and defaultFooter from the base class. The private
 * helpers build an XHTML header and footer pair, inline CSS, inline JavaScript, a navigation
 * toolbar and a status line from request, session and WebServerApp.EmDatabase data.
 */
using System;
using System.Text;

namespace WebServer {
    class SinglePageView : ViewBase {
        public SinglePageView(App app) : base(app) {}

        /// <summary>
        /// Both title and footer are left empty here, so the defaults fill both.
        /// </summary>
        public string Render(string content) {
            return this.Render(string.Empty, content, string.Empty);
        }

        /// <summary>
        /// Only the footer falls back to its default here.
        /// </summary>
        public string Render(string title, string content) {
            return this.Render(title, content, string.Empty);
        }

        /// <summary>
        /// The checks call Length, so title and footer must not be null; an empty string is the
        /// signal to use a default. The default title is chosen before both the h1 and LayoutView's
        /// title element are written, so the two always match.
        /// </summary>
        public string Render(string title, string content, string footer) {
            if (title.Length == 0) title = this.defaultTitle();
            if (footer.Length == 0) footer = this.defaultFooter();
            StringBuilder buf = new StringBuilder();

            buf.Append("<div data-role=\"page\">\r\n");
            buf.Append("\r\n");

            // The data-role attributes are what jQuery Mobile reads to lay out the page, and
            // data-theme "b" picks a theme swatch. The home button points at the literal root "/"
            // rather than ServerRootUrl.
            buf.Append("<div data-role=\"header\" data-theme=\"b\">\r\n");
            buf.Append("<a href=\"/\" data-role=\"button\" data-icon=\"home\">Αρχική</a>");
            // The title is encoded here for the h1, and LayoutView encodes its own copy for the
            // title element, so the raw title is what gets passed on.
            buf.Append("<h1>" + Html.Encode(title) + "</h1>\r\n");
            buf.Append("</div><!-- /header -->\r\n");

            buf.Append("<div data-role=\"content\">\r\n");
            buf.Append(content);
            buf.Append("\r\n</div><!-- /content -->\r\n");

            buf.Append("<div data-role=\"footer\" data-theme=\"b\">\r\n");
            // The footer is inserted as raw markup, like content, so it must already be escaped.
            buf.Append(footer + "\r\n");
            buf.Append("\r\n</div><!-- /content -->\r\n");

            buf.Append("\r\n");
            buf.Append("</div><!-- /page -->\r\n");

            // A new LayoutView is created on each call with the same app, so the string returned
            // is a complete HTML document, not a fragment.
            LayoutView v = new LayoutView(app);
            return v.Render(title, buf.ToString());
        }

        /// <summary>
        /// Returns a single-line script with global xmlhttp and xmlContainer variables shared by
        /// every ajaxCall. It also provides hide and show helpers that look elements up by id.
        /// </summary>
        private string stdJs() {
            StringBuilder buf = new StringBuilder();

            buf.Append("var xmlhttp;");
            buf.Append("var xmlContainer;");

            buf.Append("function ajaxCall(url_to_call, answer_container_id)");
            buf.Append("{");
            buf.Append("if (window.XMLHttpRequest) { xmlhttp = new XMLHttpRequest(); }");
            // This branch runs only when the browser has no XMLHttpRequest, as in older Internet
            // Explorer.
            buf.Append("else { xmlhttp = new ActiveXObject(\"Microsoft.XMLHTTP\"); }");
            buf.Append("xmlContainer = document.getElementById(answer_container_id);");
            buf.Append("xmlhttp.onreadystatechange = function()");
            buf.Append("{");
            // The container is filled only on readyState 4 with status 200. Every other state
            // writes a progress line such as "state: 3, status: 200" in its place.
            buf.Append("if (xmlhttp.readyState == 4 && xmlhttp.status == 200) { xmlContainer.innerHTML = xmlhttp.responseText; }");
            buf.Append("else { xmlContainer.innerHTML = \"state: \" + xmlhttp.readyState + \", status: \" + xmlhttp.status; }");
            buf.Append("};");
            buf.Append("xmlhttp.open(\"GET\", url_to_call, true);");
            buf.Append("xmlhttp.send();");
            buf.Append("}");

            buf.Append("function hide(id) { x = document.getElementById(id); x.style.visibility = 'hidden'; x.style.display = 'none'; }");
            // show sets display to block whatever the element's earlier display was, and hide
            // removes it from layout as well as hiding it.
            buf.Append("function show(id) { x = document.getElementById(id); x.style.visibility = 'visible'; x.style.display = 'block'; }");

            return buf.ToString();
        }

        /// <summary>
        /// The "active" toolbar link swaps the white-on-steelblue colors, and striped tables tint
        /// only rows carrying the "odd" class.
        /// </summary>
        private string stdCss() {
            StringBuilder buf = new StringBuilder();

            buf.Append("body { font-family: Tahoma,Arial,Sans-serif; font-size: 13px; background-color: #D4EAF9; }\r\n");
            buf.Append("div.toolbar { padding: 2px 0 8px 0; margin: .5em 0; border-bottom: 1px solid #aaa; }\r\n");
            buf.Append("div.toolbar a { text-decoration: none; font-weight: bold; padding: 2px 1em; margin-right: 5px; border: 1px solid #333; border-radius: 3px; -moz-border-radius: 3px; }\r\n");
            buf.Append("div.toolbar a { color: white; background-color: steelblue; }\r\n");
            buf.Append("div.toolbar a.active { color: steelblue; background-color: white; }\r\n");
            buf.Append("label { font-weight: normal; color: #666; }\r\n");
            buf.Append(".full-width { width: 100%; }\r\n");
            buf.Append("h1 { margin: 0; padding: 0; font-size: 125%; }\r\n");
            buf.Append("table.stripes tr.odd { background-color: #C6DFEF; }\r\n");

            return buf.ToString();
        }

        /// <summary>
        /// Leaves body open for stdFooter to close. The style element is written even when css is
        /// empty, while the script element is added only for non-empty js.
        /// </summary>
        private string stdHeader(string title, string css, string js) {
            StringBuilder buf = new StringBuilder();

            buf.Append("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\"\r\n");
            buf.Append("\t\"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\"\r\n");
            buf.Append("<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n");
            buf.Append("<head>\r\n");
            buf.Append("<title>" + title + "</title>\r\n");
            buf.Append("<meta http-equiv=\"Content-Type\" content=\"text/html;charset=utf-8\" />\r\n");
            buf.Append("<meta http-equiv=\"Content-Language\" content=\"el\" />\r\n");
            buf.Append("<style type=\"text/css\">\r\n");
            if (css != null && css.Length > 0) {
                buf.Append(css + "\r\n");
            }
            buf.Append("</style>");
            if (js != null && js.Length > 0) {
                buf.Append("<script type=\"text/javascript\">\r\n");
                buf.Append(js + "\r\n");
                buf.Append("</script>");
            }
            buf.Append("</head>");

            buf.Append("<body>");
            return buf.ToString();
        }

        private string stdFooter() {
            return "</body></html>";
        }

        /// <summary>
        /// Exactly one link gets the "active" class when curr_section equals "home", "items",
        /// "custs", "vends" or "order". For example, "order" marks only the order link, and any
        /// other value, including null, marks none.
        /// </summary>
        private string stdToolbar(string curr_section) {
            StringBuilder buf = new StringBuilder();

            buf.Append("<div class=\"toolbar\">");
            string h2_active = curr_section == "home" ? "active" : "";
            string items_active = curr_section == "items" ? "active" : "";
            string custs_active = curr_section == "custs" ? "active" : "";
            string vends_active = curr_section == "vends" ? "active" : "";
            string order_active = curr_section == "order" ? "active" : "";

            buf.Append(Html.Link(app.Request.ServerRootUrl, "Αρχική", h2_active));
            // ServerRootUrl is joined to each path directly, so it must end with "/" for these
            // links to resolve.
            buf.Append(Html.Link(app.Request.ServerRootUrl + "items", "Αποθήκη", items_active));
            buf.Append(Html.Link(app.Request.ServerRootUrl + "persons?type=c", "Πελάτες", custs_active));
            buf.Append(Html.Link(app.Request.ServerRootUrl + "persons?type=v", "Προμηθευτές", vends_active));
            buf.Append(Html.Link(app.Request.ServerRootUrl + "order", "Παραγγελία", order_active));
            buf.Append("</div>");
            buf.Append("\r\n");

            return buf.ToString();
        }

        /// <summary>
        /// This reads WebServerApp.EmDatabase's Company.Name and Year and the session user name, so
        /// the static database must be set before it runs.
        /// </summary>
        private string stdStatusBar() {
            StringBuilder buf = new StringBuilder();

            buf.Append("\r\n");
            buf.Append("<hr />");
            buf.Append("Εταιρία: <b>" + WebServerApp.EmDatabase.Company.Name + "</b>");
            buf.Append(", ");
            buf.Append("Ετος: <b>" + WebServerApp.EmDatabase.Year.ToString() + "</b>");
            buf.Append(", ");
            buf.Append("Χρήστης: <b>" + app.Session.UserName + "</b> (<a href=\"" + app.Request.ServerRootUrl + "logout\">Εξοδος</a>)");
            buf.Append("\r\n");

            return buf.ToString();
        }
    }
}

/*
 * Builds whole HTML5 documents as strings. Render wraps a ready-made body fragment in a fixed head
 * that loads the jQuery Mobile stylesheet and scripts and a compass stylesheet and script, all by
 * site-root paths. Render is the only public member. The private helpers build an XHTML header and
 * footer pair, inline CSS, inline JavaScript, a navigation toolbar and a status line. They read
 * request and session data through the app reference passed to the base class, and company and
 * year from WebServerApp.EmDatabase.
 */
using System;
using System.Text;
using Em;

namespace WebServer {
    class LayoutView : ViewBase {
        /// <summary>
        /// Holds no state of its own; the App goes to ViewBase, whose app reference the helpers
        /// below read.
        /// </summary>
        public LayoutView(App app) : base(app) {}

        /// <summary>
        /// The title is passed through Html.Encode, but content is inserted unchanged, so callers
        /// must hand in markup that is already built and escaped.
        /// </summary>
        public string Render(string title, string content) {
            StringBuilder buf = new StringBuilder();

            buf.Append("<!DOCTYPE html>\r\n");
            buf.Append("<html>\r\n");
            buf.Append("<head>\r\n");
            buf.Append("<title>" + Html.Encode(title) + "</title>\r\n");
            // The returned string is a .NET string, so whatever writes the response must encode it
            // as UTF-8 to agree with this declaration.
            buf.Append("<meta charset=\"utf-8\" />\r\n");
            buf.Append("<meta name=\"viewport\" content=\"width=device-width, initial-scale=1\" />\r\n");
            buf.Append("<link rel=\"stylesheet\" href=\"/jquery/jquery.mobile-1.2.0.min.css\" />\r\n");
            buf.Append("<link rel=\"stylesheet\" href=\"/compass/compass.css\" />\r\n");
            // jQuery core has to load before jquery.mobile, because the mobile script extends the
            // jQuery object; swapping these two lines would break the mobile script.
            buf.Append("<script src=\"/jquery/jquery-1.8.2.min.js\"></script>\r\n");
            buf.Append("<script src=\"/jquery/jquery.mobile-1.2.0.min.js\"></script>\r\n");
            buf.Append("<script src=\"/compass/compass.js\"></script>\r\n");
            buf.Append("</head>\r\n");
            buf.Append("<body>\r\n");
            // The fragment goes between the body tags as given, with no separator added around it.
            buf.Append(content);
            buf.Append("</body>\r\n");
            buf.Append("</html>\r\n");

            return buf.ToString();
        }

        /// <summary>
        /// Returns one script string with no line breaks. It defines global xmlhttp and
        /// xmlContainer variables, which every ajaxCall invocation reuses. It also defines hide and
        /// show helpers that work on an element id.
        /// </summary>
        private string stdJs() {
            StringBuilder buf = new StringBuilder();

            buf.Append("var xmlhttp;");
            buf.Append("var xmlContainer;");

            buf.Append("function ajaxCall(url_to_call, answer_container_id)");
            buf.Append("{");
            buf.Append("if (window.XMLHttpRequest) { xmlhttp = new XMLHttpRequest(); }");
            // Uses the ActiveX request object only when window.XMLHttpRequest does not exist, as
            // in older Internet Explorer.
            buf.Append("else { xmlhttp = new ActiveXObject(\"Microsoft.XMLHTTP\"); }");
            buf.Append("xmlContainer = document.getElementById(answer_container_id);");
            buf.Append("xmlhttp.onreadystatechange = function()");
            buf.Append("{");
            // readyState 4 with status 200 means the request finished successfully, and only then
            // does the response text replace the container's content. Every other state change
            // writes text such as "state: 2, status: 200" into the container.
            buf.Append("if (xmlhttp.readyState == 4 && xmlhttp.status == 200) { xmlContainer.innerHTML = xmlhttp.responseText; }");
            buf.Append("else { xmlContainer.innerHTML = \"state: \" + xmlhttp.readyState + \", status: \" + xmlhttp.status; }");
            buf.Append("};");
            buf.Append("xmlhttp.open(\"GET\", url_to_call, true);");
            buf.Append("xmlhttp.send();");
            buf.Append("}");

            // Both visibility and display are set, so the element stops taking up space when
            // hidden. show forces display to block, even for elements that were inline before.
            buf.Append("function hide(id) { x = document.getElementById(id); x.style.visibility = 'hidden'; x.style.display = 'none'; }");
            buf.Append("function show(id) { x = document.getElementById(id); x.style.visibility = 'visible'; x.style.display = 'block'; }");

            return buf.ToString();
        }

        /// <summary>
        /// The toolbar links are white on steelblue, and the "active" class swaps the two colors.
        /// Striped tables tint only rows whose class is "odd"; nothing here assigns that class.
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
        /// Returns markup that ends with an open body tag, which stdFooter closes, so the two must
        /// be used as a pair. A style element is always written, while a script element appears
        /// only when js is non-null and non-empty.
        /// </summary>
        private string stdHeader(string title, string css, string js) {
            StringBuilder buf = new StringBuilder();

            buf.Append("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\"\r\n");
            buf.Append("\t\"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\"\r\n");
            buf.Append("<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n");
            buf.Append("<head>\r\n");
            buf.Append("<title>" + title + "</title>\r\n");
            buf.Append("<meta http-equiv=\"Content-Type\" content=\"text/html;charset=utf-8\" />\r\n");
            // Declares Greek as the page language, matching the Greek labels used by the toolbar
            // and status bar.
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
        /// The curr_section value is compared exactly with "home", "items", "custs", "vends" and
        /// "order". Only the matching link gets "active" as the third Html.Link argument. For
        /// example, "custs" marks only the persons?type=c link, while any other value, including
        /// null, leaves all five links inactive.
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
            buf.Append(Html.Link(app.Request.ServerRootUrl + "items", "Αποθήκη", items_active));
            // Customers and vendors share the persons route, told apart by the query value type=c
            // or type=v.
            buf.Append(Html.Link(app.Request.ServerRootUrl + "persons?type=c", "Πελάτες", custs_active));
            buf.Append(Html.Link(app.Request.ServerRootUrl + "persons?type=v", "Προμηθευτές", vends_active));
            buf.Append(Html.Link(app.Request.ServerRootUrl + "order", "Παραγγελία", order_active));
            buf.Append("</div>");
            buf.Append("\r\n");

            return buf.ToString();
        }

        /// <summary>
        /// WebServerApp.EmDatabase must be assigned before this runs, since its Company.Name and
        /// Year are read directly. The logout link is built on ServerRootUrl like the toolbar
        /// links.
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

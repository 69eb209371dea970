/*
 * Builds HTML and URL strings by plain concatenation for the controllers and views. The
 * four-argument Tag is the core: the shorter Tag overloads and the Link, heading, paragraph and
 * bold helpers all end up there, and it HTML-encodes attribute values through Encode. CreateUrl
 * produces /controller/action paths with URL-encoded query values. The jQuery Mobile helpers take
 * dictionaries whose keys are hrefs and whose values are labels, which they run through Encode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using EvriRio;

namespace WebServer {
internal class Html {

public static string Tag(string tagName) {
    return Tag(tagName, null, null, true);
}

public static string Tag(string tagName, Hashtable parameters) {
    return Tag(tagName, parameters, null, true);
}

public static string Tag(string tagName, Hashtable parameters, object content) {
    return Tag(tagName, parameters, content, true);
}

/// <summary>
/// Attribute keys and element content are inserted as given; only attribute values are encoded.
/// Content is passed through ToString, so callers supply ready HTML. With closeTag set, null
/// content gives a self-closing tag: Tag("br") gives "&lt;br /&gt;" and Tag("p", null, "x") gives
/// "&lt;p&gt;x&lt;/p&gt;". Without closeTag, only the opening tag and content are emitted and the
/// caller must close the element. Attributes come out in Hashtable enumeration order, not insertion
/// order.
/// </summary>
public static string Tag(string tagName, Hashtable parameters, object content, bool closeTag) {

    string output               = "<" + tagName;
    if (parameters != null && parameters.Count > 0) {
        foreach(object key in parameters.Keys) {
            string value        = Encode(parameters[key].ToString());
            output              += " " + key + "=\"" + value + "\"";
        }
    }

    if (closeTag) {
        if (content == null)
            output              += " />";
        else
            output              = output + ">" + content.ToString() + "</" + tagName + ">";
    } else {
        if (content == null)
            output              += ">";
        else
            output              = output + ">" + content.ToString();
    }

    return output;
}

public static string CreateUrl() {
    return CreateUrl("site", "index", null);
}

public static string CreateUrl(string controller) {
    return CreateUrl(controller, "index", null);
}

public static string CreateUrl(string controller, string action) {
    return CreateUrl(controller, action, null);
}

/// <summary>
/// The path always starts with "/" and holds exactly two segments. Query keys are cast to string
/// and written unencoded, while values are URL-encoded. For example, CreateUrl("items", "view",
/// {item: "A 1"}) gives "/items/view?item=A+1". The first pair gets "?" and later pairs get
/// "&amp;", in Hashtable enumeration order.
/// </summary>
public static string CreateUrl(string controller, string action, Hashtable variables) {
    string url                  = "";
    url                         += "/" +  controller + "/" + action;
    if (variables != null && variables.Count > 0) {
        char delim              = '?';
        foreach(string key in variables.Keys) {
            url                 += delim;
            url                 = url + key + "=" + UrlEncode(variables[key].ToString());
            delim               = '&';
        }
    }
    return url;
}

/// <summary>
/// "&amp;" must be replaced first. If it came later, the ampersands added by the other replacements
/// would be encoded a second time. For example, "a&lt;b" becomes "a&amp;lt;b", and an input of
/// "&amp;lt;" becomes "&amp;amp;lt;".
/// </summary>
public static string Encode(string text) {
    text                        = text.Replace("&", "&amp;");
    text                        = text.Replace("<", "&lt;");
    text                        = text.Replace(">", "&gt;");
    text                        = text.Replace("'", "&#39;");
    text                        = text.Replace("\"", "&quot;");
    return text;
}

public static string UrlEncode(string text) {
    return HttpUtility.UrlEncode(text);
}

public static string Link(string href, string title) {
    return Tag("a", new Hashtable { {"href", href } }, title);
}

public static string Link(string href, string title, string className) {
    return Tag("a", new Hashtable { {"href", href }, { "class", className } }, title);
}

public static string Link(string href, string title, Hashtable parameters) {
    // The caller's table is cloned so it is not modified, and the given href overrides any "href"
    // entry it holds.
    Hashtable allParameters                 = (Hashtable) parameters.Clone();
    allParameters["href"]                   = href; 
    return Tag("a", allParameters, title);
}

public static string H1(string html) {
    return Tag("h1", null, html);
}

public static string H2(string html) {
    return Tag("h2", null, html);
}

public static string H3(string html) {
    return Tag("h3", null, html);
}

public static string P(string html) {
    return Tag("p", null, html);
}

public static string Bold(string html) {
    return Tag("b", null, html);
}

/// <summary>
/// Produces a listview, one li per entry, each line ending in CRLF. The href goes in as given and
/// only the label is encoded.
/// </summary>
public static string JQueryMenu(Dictionary<string,string> options) {
    string HTML                 = string.Empty;

    HTML                        = HTML + "<ul data-role=\"listview\">" + "\r\n";
    foreach(string key in options.Keys) {
        HTML                    = HTML + "<li><a href=\"" + key + "\">" + Encode(options[key]) + "</a></li>" + "\r\n";
    }
    HTML                        = HTML + "</ul>" + "\r\n";

    return HTML;
}

//<a href="#" data-role="button">F</a>
public static string JQueryButtons(Dictionary<string,string> options) {
    string HTML                 = string.Empty;

    foreach(string key in options.Keys) {
        HTML                    = HTML + "<a href=\"" + key 
                                + "\" data-role=\"button\" data-icon=\"arrow-r\" data-iconpos=\"right\">" 
                                + Encode(options[key]) + "</a>" + "\r\n";
    }

    return HTML;
}

//<div data-role="controlgroup" data-type="horizontal">
//    <a href="#" data-role="button" data-theme="b">…</a>
//</div>
public static string JQueryHorizontalButtons(Dictionary<string,string> options) {
    string HTML                 = string.Empty;

    HTML                        = HTML + "<div data-role=\"controlgroup\" data-type=\"horizontal\">" + "\r\n";

    foreach(string key in options.Keys) {
        HTML                    = HTML + "<a href=\"" + key 
                                + "\" data-role=\"button\" data-theme=\"b\">" 
                                + Encode(options[key]) + "</a>" + "\r\n";
    }

    HTML                        = HTML + "</div>" + "\r\n";

    return HTML;
}

/* 
<a href="#" data-role="button" data-mini="true" data-inline="true" data-icon="search" data-ajax="false">Search</a>
<a href="#" data-role="button" data-mini="true" data-inline="true" data-icon="search" data-iconpos="notext" data-ajax="false"></a>
*/
public static string JQueryMiniInlineButton(string url, string caption, string icon) {
    // An empty caption adds data-iconpos="notext" so only the icon shows. The url, caption and
    // icon are all inserted unencoded.
    return "<a href=\""+url+"\" data-role=\"button\" data-mini=\"true\" data-inline=\"true\" data-ajax=\"false\" data-icon=\"" + icon + "\" " + (caption.Length == 0 ? " data-iconpos=\"notext\"" : string.Empty) + ">" + caption + "</a>";
}

public static string JQueryPhoneButton(string phone) {
    // A null or empty number yields an empty string, so callers can append the result
    // unconditionally.
    if (phone == null || phone.Length == 0)
        return string.Empty;

    return JQueryMiniInlineButton("tel:"+phone, "Κλήση", "grid");
}

/*
<fieldset class="ui-grid-a">
    <div class="ui-block-a"><button type="submit" data-theme="b">Back</button></div>
    <div class="ui-block-b"><button type="submit" data-theme="c">Cancel</button></div>
</fieldset>
*/
public static string JQueryOkCancel(string okUrl) {
    // The cancel button keeps href "#" and instead steps back one page in browser history through
    // its onClick script. OK goes to okUrl unencoded.
    string cancelUrlFunc            = "window.history.go(-1);";
    string HTML                     = "<fieldset class=\"ui-grid-a\">" 
        + "<div class=\"ui-block-a\"><a href=\"" + okUrl 
        + "\" data-role=\"button\" data-theme=\"b\">OK</a></div>"
        + "<div class=\"ui-block-b\"><a href=\"#\" onClick=\"" + cancelUrlFunc 
        + "\" data-role=\"button\">Ακυρο</a></div>"
        + "</fieldset>";
    return HTML;
}



} // Html

} // WebServer

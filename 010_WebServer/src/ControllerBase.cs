/*
 * Base class for controllers. It holds the App that subclasses read the request and session from,
 * and offers three render helpers. Each helper builds a view around that App and writes the view's
 * output straight to app.Response. It also has a login check that renders its own page on failure,
 * and BeforeAction/AfterAction hooks that subclasses override. The default BeforeAction accepts
 * every action and the default AfterAction does nothing.
 */
using System.Collections;
using System.Text;
using System.Web;
using System.Web.UI;
using Em;
using EvriRio;

namespace WebServer {
internal class ControllerBase {

// app
protected App app;

public App App {
    get { return app; }
    set { app = value; }
}

/// <summary>
/// A user counts as logged in only when Session.UserName is non-null and non-empty. Otherwise the
/// method writes a whole login page to the response and returns false. That page holds a notice and
/// a button linking to /site/login with "after" set to the given value, URL-encoded by CreateUrl.
/// Because the page is already written, a caller that gets false should not render anything more.
/// </summary>
protected bool loggedIn(string after) {
    if (app.Session.UserName != null && app.Session.UserName.Length > 0)
        return true;

    StringBuilder output                = new StringBuilder();
    output.Append("<p>Δεν έχετε εισαχθεί στο σύστημα ή έληξε η συνεδρία σας. Πατήστε στον παρακάτω σύνδεσμο για να συνδεθείτε</p>"); 
    string loginUrl                     = Html.CreateUrl("site", "login", new Hashtable { {"after", after } });
    output.Append("<p>");
    output.Append("<a href=\""+loginUrl+"\" data-role=\"button\" data-inline=\"true\" data-theme=\"b\">Είσοδος</a>");
    output.Append("</p>");
    RenderSinglePage("Είσοδος", output.ToString());
    return false;
}


protected void RenderSinglePage(string title, string content) {
    SinglePageView view                 = new SinglePageView(app);
    app.Response.Write(view.Render(title, content));
}

protected void RenderMultiPage(string title, ArrayList pages) {
    MultiPageView view                  = new MultiPageView(app);
    app.Response.Write(view.Render(title, pages));
}

protected void RenderConfirmation(string message, string confirmUrl) { // confirmUrl: relative_sub_urL
    ConfirmationView view               = new ConfirmationView(app);
    app.Response.Write(view.Render(message, confirmUrl));
}

/// <summary>
/// The default accepts every action name. ItemsController overrides it to return false when the
/// login check fails.
/// </summary>
public virtual bool BeforeAction(string actionName) {
    return true;
}

public virtual void AfterAction() {
}



} // ControllerBase

} // WebServer

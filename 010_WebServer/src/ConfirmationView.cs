/*
 * Wraps the message in an h3 heading, appends the Html.JQueryOkCancel markup for confirmUrl, and
 * hands both to SinglePageView under a fixed page title.
 */
namespace WebServer
{
    class ConfirmationView : ViewBase
    {
        public ConfirmationView(App app) : base(app)
        {
        }

        public string Render(string message, string confirmUrl)
        {
            string content = "<h3>" + message + "</h3>\r\n"
                + Html.JQueryOkCancel(confirmUrl);
            SinglePageView view = new SinglePageView(app);
            return view.Render("Επιβεβαίωση", content);
        }
    }
}

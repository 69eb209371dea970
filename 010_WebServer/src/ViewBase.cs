using EvriRio;
using System;
using System.Net;
using System.Text;

namespace WebServer
{
    class ViewBase
    {
        protected App app;

        public ViewBase(App app)
        {
            this.app = app;
        }

        public App App
        {
            get { return app; }
            set { app = value; }
        }

        protected string defaultTitle()
        {
            return app.CurrentController + " / " + app.CurrentAction;
        }

        protected string defaultFooter()
        {
            string res = string.Empty;
            if (app.Session.UserName != null && app.Session.UserName.Length > 0)
                res += app.Session.UserName + " ";
            // Shows the first four characters of the session id in upper case; a session id
            // shorter than four characters would throw here.
            res += "(" + app.Session.SessionId.Substring(0, 4).ToUpper() + ") ";
            res += " - " + WebServerApp.EmDatabase.Company.Name + " " + WebServerApp.EmDatabase.Year.ToString(true);
            return "<h4>" + res + "</h4>";
        }

        /// <summary>
        /// Used to replace keywords enclosed in { and } with actual values. E.g. receives
        /// "Hello {Greeting}! You are {Age} years old."
        /// And replaces {...} with the actual value found in the formModel.
        /// </summary>
        protected string renderTemplate(string template, IModel formModel)
        {
            StringBuilder sb = new StringBuilder();

            int pos = 0;
            while (pos < template.Length)
            {
                int left = template.IndexOf('{', pos);
                if (left == -1)
                {
                    sb.Append(template.Substring(pos));
                    break;
                }
                int right = template.IndexOf('}', left);
                if (right == -1)
                {
                    sb.Append(template.Substring(pos));
                    break; // strange but possible.. just ignore the rest of the text from the left {
                }

                sb.Append(template.Substring(pos, left - pos));

                // For "a{X}b" with left 1 and right 3 this extracts "X", and scanning resumes at
                // index 4.
                string keyword = template.Substring(left + 1, right - left - 1);
                sb.Append(renderKeyword(keyword, formModel));

                pos = right + 1;
            }

            return sb.ToString();
        }

        protected string renderKeyword(string templateKeyword, IModel formModel)
        {
            // Unknown keywords become empty text. Values are inserted HTML encoded.
            if (!formModel.PropertyExists(templateKeyword))
                return string.Empty; // prevent an exception from being thrown
            return WebUtility.HtmlEncode(formModel[templateKeyword].ToString());
        }

        /// <summary>
        /// Each model in the list is rendered through templateEntry, and the results are joined
        /// between templateBefore and templateAfter.
        /// </summary>
        protected string renderList(string templateBefore, string templateEntry, string templateAfter, ModelList variablesList)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(templateBefore);
            foreach (IModel model in variablesList)
                sb.Append(renderTemplate(templateEntry, model));
            sb.Append(templateAfter);
            return sb.ToString();
        }
    }
}

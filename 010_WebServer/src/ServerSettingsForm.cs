/*
 * Edits web server settings held in one ModelBase under the field names the controls are bound to.
 * The caller sets the properties, calls Setup to build the controls, then shows the dialog;
 * binding waits for OnLoad so the controls show the values set before it. The properties read the
 * model back through Cv conversions.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;

namespace WebServer
{
    /// <summary>
    /// Ρυθμίσεις Web Server: company (from the list given to Setup), year, order document code and
    /// series, port and session length. ServerSettings fills the properties before ShowDialog and
    /// reads them back after OK.
    /// </summary>
    class ServerSettingsForm : QuarofenForm
    {
        private ModelBase data = new ModelBase();

        private int col1 = 1;
        private int col2 = 24;

        public ServerSettingsForm()
        {
            // Defaults for a caller that sets nothing: order series 1, port 80, a 60-minute
            // session; the text fields start empty.
            data["COMPANY_ID"] = string.Empty;
            data["YEAR"] = string.Empty;
            data["ORDER_INVCODE"] = string.Empty;
            data["ORDER_SEIRA"] = 1;
            data["PORT"] = 80;
            data["DURATION"] = 60;
        }

        public void Setup(List<string> ids, List<string> names)
        {
            Text = "Ρυθμίσεις Web Server";
            SetSize(10, 70);

            QuarofenDropDownListOptions companies = new QuarofenDropDownListOptions();
            // ids and names are parallel lists, and names needs at least ids.Count entries. Each
            // option stores the id and shows id and name, e.g. id "01" with name "X" shows "01 X".
            for (int i = 0; i < ids.Count; i++)
                companies.Add(ids[i], ids[i] + " " + names[i]);

            Say(1, col1, "Εταιρία");
            Select(1, col2, "COMPANY_ID", companies);
            Say(2, col1, "Χρήση");
            Get(2, col2, 4, "YEAR");
            Say(3, col1, "Παρ/κό παραγγελιών");
            Get(3, col2, 10, "ORDER_INVCODE");
            Say(4, col1, "Σειρά παρ/κού");
            Get(4, col2, 2, "ORDER_SEIRA", 0, HorizontalAlignment.Right);
            Say(5, col1, "Θύρα (port)");
            Get(5, col2, 5, "PORT", 0, HorizontalAlignment.Right);
            Say(6, col1, "Διάρκεια συνεδρίας (λεπτά)");
            Get(6, col2, 4, "DURATION", 0, HorizontalAlignment.Right);

            ShowMenu(new string[] { "ΟΚ", "Ακυρο" }, -1, 0, 1);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Bound once the caller has set the properties
            Bind(data);
            base.OnLoad(e);
        }

        public string CompanyId { get { return Cv.ToString(data["COMPANY_ID"]); } set { data["COMPANY_ID"] = value; } }
        public string Year { get { return Cv.ToString(data["YEAR"]); } set { data["YEAR"] = value; } }
        public string OrderInvCode { get { return Cv.ToString(data["ORDER_INVCODE"]); } set { data["ORDER_INVCODE"] = value; } }
        public int OrderInvSeira { get { return Cv.ToInteger(data["ORDER_SEIRA"]); } set { data["ORDER_SEIRA"] = value; } }
        public int Port { get { return Cv.ToInteger(data["PORT"]); } set { data["PORT"] = value; } }
        public int Duration { get { return Cv.ToInteger(data["DURATION"]); } set { data["DURATION"] = value; } }
    }
}

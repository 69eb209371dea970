/*
 * Edit form for the company settings record. The constructor draws one tab page of labels and
 * bound input fields, then loads or creates the record. It copies the company name from
 * database.Company into the record and only then binds the record, so the name field shows that
 * value. On commit the record is saved and the name is written back to database.Company. Any
 * exception shows a message and leaves the form open; otherwise the form closes.
 */
using System;
using System.Collections.Generic;

namespace Sx
{
    using EvriRio;

    public class SettingsForm : QuarofenForm
    {
        SxDatabase database;
        SettingsRec settingsRec;
        /// <summary>
        /// The grid size passed to both SetSize and Tabs.
        /// </summary>
        int cols = 100;
        int rows = 20;
        /// <summary>
        /// Columns for labels (col1, col3) and their inputs (col2, col4) in the left and right
        /// blocks.
        /// </summary>
        int col1 = 1, col2 = 17;
        int col3 = 50, col4 = 67;

        public SettingsForm(SxDatabase database)
        {
            this.database = database;
            drawScreen();

            settingsRec = database.Settings.LoadOrCreate();
            afterLoad();
            // Binding comes after afterLoad, so the inputs show the record with the company name
            // already filled in.
            Bind(settingsRec);
        }

        void drawScreen()
        {
            List<QuarofenTabPage> pages = new List<QuarofenTabPage>();
            pages.Add(createGeneralPage());

            Text = "Εταιρία";
            SetSize(rows, cols);
            Tabs(1, 1, rows, cols, pages.ToArray());
        }

        QuarofenTabPage createGeneralPage()
        {
            QuarofenTabPage page = new QuarofenTabPage("Γενικά");


            page.Say(1, col1, "Επωνυμία");
            page.Say(2, col1, "Εμπορικός τίτλος");
            page.Say(3, col1, "Επάγγελμα");
            page.Say(4, col1, "Α.Φ.Μ.");
            page.Say(5, col1, "Δ.Ο.Υ.");
            page.Say(6, col1, "Διεύθυνση");
            page.Say(7, col1, "Περιοχή");
            page.Say(8, col1, "Πόλη");
            page.Say(9, col1, "Τ.Κ.");
            page.Say(10, col1, "Τηλέφωνο");
            page.Say(11, col1, "Fax");
            page.Say(12, col1, "Email");
            page.Say(13, col1, "Website");

            // Each field name given to Get must match a SettingsRec column for the binding to
            // reach it.
            page.Get(1, col2, 30, "COMPANY_NAME");
            page.Get(2, col2, 30, "COMPANY_TITLE");
            page.Get(3, col2, 30, "COMPANY_INDUSTRY");
            page.Get(4, col2, 15, "COMPANY_AFM");
            page.Get(5, col2, 20, "COMPANY_DOY");
            page.Get(6, col2, 30, "COMPANY_ADDRESS1");
            page.Get(7, col2, 30, "COMPANY_ADDRESS2");
            page.Get(8, col2, 20, "COMPANY_CITY");
            page.Get(9, col2, 7, "COMPANY_ZIP");
            page.Get(10, col2, 15, "COMPANY_PHONE");
            page.Get(11, col2, 15, "COMPANY_FAX");
            page.Get(12, col2, 30, "COMPANY_EMAIL");
            page.Get(13, col2, 30, "COMPANY_WEBSITE");

            page.Say(3, col3, "Οριο ΚΕΠΥΟ");
            page.Say(4, col3, "Κενές γρ. θεωρημ.");
            page.Say(5, col3, "Ημ/νία τελ. ΜΥΦ");
            page.Say(6, col3, "Κωδικός ΜΥΦ");
            page.Say(7, col3, "Συνθηματικό ΜΥΦ");
            page.Say(8, col3, "Κωδ. Ελέγχου ΑΦΜ");
            page.Say(9, col3, "Συνθ. Ελέγχου ΑΦΜ");

            // Numeric inputs are right-aligned; the widths 6 and 2 set the size of the input
            // boxes.
            page.Get(3, col4, 6, "KEPYO_LIMIT", 0, System.Windows.Forms.HorizontalAlignment.Right, null);
            page.Get(4, col4, 2, "THEOR_BLANK_LINES", 0, System.Windows.Forms.HorizontalAlignment.Right, null);
            // The last MYF date is placed with Show rather than Get, so the page has no input for
            // it.
            page.Show(5, col4, 10, "LAST_MYF_TXN_DATE");
            page.Get(6, col4, 30, "MYFUSERNAME");
            page.Get(7, col4, 30, "MYFPASSWORD");
            page.Get(8, col4, 30, "CHECKVATUSERNAME");
            page.Get(9, col4, 30, "CHECKVATPASSWORD");

            // A separator between the company block and the four report header lines.
            page.Line(14, 1, 98);

            page.Say(15, 1, "Επικεφ. εκτυπ. 1");
            page.Say(16, 1, "Επικεφ. εκτυπ. 2");
            page.Say(17, 1, "Επικεφ. εκτυπ. 3");
            page.Say(18, 1, "Επικεφ. εκτυπ. 4");

            page.Get(15, col2, 80, "REPORTS_HEADER_1");
            page.Get(16, col2, 80, "REPORTS_HEADER_2");
            page.Get(17, col2, 80, "REPORTS_HEADER_3");
            page.Get(18, col2, 80, "REPORTS_HEADER_4");

            return page;
        }

        /// <summary>
        /// Maps the typed text to "N" or "O" by QuarofenStr.Yes and always accepts the input.
        /// </summary>
        bool validateYesNo(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
        {
            bool yes = QuarofenStr.Yes(text);
            text = yes ? "N" : "O";
            return true;
        }

        bool validateRange15(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
        {
            // Converts the text with Cv.ToInteger, passes it with bounds 1 and 5 to
            // QuarofenMath.InRange, and writes the result back as text. It returns true, so input
            // is never rejected.
            text = range(text, 1, 5);
            return true;
        }

        bool validateRange06(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
        {
            // Works like validateRange15 but with the bounds 0 and 6.
            text = range(text, 0, 6);
            return true;
        }

        string range(string text, int min, int max)
        {
            return Cv.ToString(QuarofenMath.InRange(Cv.ToInteger(text), min, max));
        }

        void afterLoad()
        {
            // With no database.Company the name is set to an empty string, so the field is blank
            // rather than null.
            settingsRec["COMPANY_NAME"] = database.Company != null ? database.Company.Name : "";
        }

        protected override void onCommit()
        {
            try
            {
                // If the settings save throws, the company name is not updated and the form stays
                // open with the message.
                database.Settings.Save(settingsRec);
                // The name is written back only when a company object exists, matching the null
                // check in afterLoad.
                if (database.Company != null)
                {
                    database.Company.Name = Cv.ToString(settingsRec["COMPANY_NAME"]);
                    database.Company.Update();
                }
            }
            catch (Exception e)
            {
                Quest.Inform("Παρουσιάστηκε σφάλμα κατά την καταχώρηση:\r\n" + e.Message, this);
                return;
            }

            Close();
        }
    }
}

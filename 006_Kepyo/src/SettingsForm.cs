/*
 * Edits the company name and the settings record for one KepyoDatabase. The constructor draws the
 * screen, loads the settings row, puts the company name onto it and normalises the two source
 * codes. Only then does it bind the record, so the controls show the adjusted values. Commit saves
 * the record, which replaces every stored settings row, renames the company if one exists, and
 * closes the form.
 */
using System;
using System.Windows.Forms;
using EvriRio;

namespace Kepyo
{
    public class SettingsForm : QuarofenForm
    {
        private KepyoDatabase database;
        private SettingsRec settingsRec;
        /// <summary>
        /// col1 is the column for the labels; col2 is where the inputs start.
        /// </summary>
        private int col1 = 1;
        private int col2 = 19;

        public SettingsForm(KepyoDatabase database)
        {
            this.database = database;
            drawScreen();
            settingsRec = database.Settings.LoadOrCreate();
            afterLoad();
            Bind(settingsRec);
        }

        private void drawScreen()
        {
            Text = "Εταιρία";
            SetSize(15, 100);
           
            Say(1, col1, "Επωνυμία");
            Get(1, col2, 30, "COMPANY_NAME");
            Line(2, 1, 100);

            Say(3, col1, "Συγκ/κές πωλήσεων");
            Say(4, col1, "Συγκ/κές αγορών");
            Say(5, col1, "Οριο ΚΕΠΥΟ");
            Say(6, col1, "Κενές γρ. θεωρημ.");

            QuarofenDropDownListOptions sygkentrotikesOptions = new QuarofenDropDownListOptions();
            sygkentrotikesOptions.Add("E", "Εμπορική Διαχείριση");
            sygkentrotikesOptions.Add("G", "Γενική Λογιστική");
            sygkentrotikesOptions.Add("S", "Εσοδα - Εξοδα");
            // Both selects use the same option list, so each offers the codes E, G and S.
            Select(3, col2, "CUSTS_SYGKENTROTIKES_SOURCE", sygkentrotikesOptions);
            Select(4, col2, "VENDS_SYGKENTROTIKES_SOURCE", sygkentrotikesOptions);

            Get(5, col2, 6, "KEPYO_LIMIT", 0, System.Windows.Forms.HorizontalAlignment.Right);
            Get(6, col2, 2, "THEOR_BLANK_LINES", 0, System.Windows.Forms.HorizontalAlignment.Right);



        }

        private bool validateYesNo(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            bool yes = QuarofenStr.Yes(text);
            text = yes ? "N" : "O";
            return true;
        }

        private bool validateRange15(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            text = range(text, 1, 5);
            return true;
        }

        private bool validateRange06(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            text = range(text, 0, 6);
            return true;
        }

        private string range(string text, int min, int max)
        {
            return Cv.ToString(QuarofenMath.InRange(Cv.ToInteger(text), min, max));
        }

        private void afterLoad()
        {
            // COMPANY_NAME is not declared in SettingsTable. It is set on the record through the
            // indexer, which gives the input on row 1 a value, and it is blank when no company is
            // found.
            settingsRec["COMPANY_NAME"] = database.Company != null ? database.Company.Name : "";
            // Maps a stored code in Latin or Greek, in either case, to an option code. For
            // example, "γ" and "L" are in the G set and become "G", and "ξ" becomes "S". The three
            // sets share no character, so at most one assignment applies per source.
            if (QuarofenStr.CharClass(settingsRec.CustsSygkentrotikesSource, "EeΕε")) settingsRec.CustsSygkentrotikesSource = "E";
            if (QuarofenStr.CharClass(settingsRec.CustsSygkentrotikesSource, "GgΓγLlΛλ")) settingsRec.CustsSygkentrotikesSource = "G";
            if (QuarofenStr.CharClass(settingsRec.CustsSygkentrotikesSource, "SsΣσXxΞξ")) settingsRec.CustsSygkentrotikesSource = "S";
            if (QuarofenStr.CharClass(settingsRec.VendsSygkentrotikesSource, "EeΕε")) settingsRec.VendsSygkentrotikesSource = "E";
            if (QuarofenStr.CharClass(settingsRec.VendsSygkentrotikesSource, "GgΓγLlΛλ")) settingsRec.VendsSygkentrotikesSource = "G";
            if (QuarofenStr.CharClass(settingsRec.VendsSygkentrotikesSource, "SsΣσXxΞξ")) settingsRec.VendsSygkentrotikesSource = "S";
        }

        protected override void onCommit()
        {
            try
            {
                // Save deletes all settings rows and then inserts this one.
                database.Settings.Save(settingsRec);
                // The name typed into COMPANY_NAME is written back only when a company record
                // exists.
                if (database.Company != null)
                {
                    database.Company.Name = Cv.ToString(settingsRec["COMPANY_NAME"]);
                    database.Company.Update();
                }
            }
            catch (Exception e)
            {
                // On error the form stays open, so the input can be corrected and saved again.
                Quest.Inform("Παρουσιάστηκε σφάλμα κατά την καταχώρηση:\r\n" + e.Message, this);
                return;
            }
            Close();
        }

    }
}

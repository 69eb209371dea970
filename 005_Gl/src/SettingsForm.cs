/*
 * Edits the company's settings record on one tab of labelled fields. The constructor first lays
 * out the controls. It then loads or creates the record and copies the company name into it from
 * the Company record. Only after that does it bind the record. On commit the record is saved and
 * the name is written back to the Company. Any failure is reported and the form stays open.
 */
using System;
using System.Collections.Generic;
using EvriRio;

namespace Gl
{
	public class SettingsForm : QuarofenForm
	{
		private GlDatabase database;
		private SettingsRec settingsRec;

		/// <summary>
		/// The grid is 20 rows by 100 columns. Labels sit at col1 or col3, and their input fields
		/// sit at col2 or col4. A 30-wide left field ends at 17 + 30 = 47, before the right-hand
		/// labels at 50. An 80-wide header field ends at 97, inside the 98-long separator line.
		/// </summary>
		private int cols = 100, rows = 20;
        int col1 = 1, col2 = 17, col3 = 50, col4 = 67;

		//=========================================
		public SettingsForm(GlDatabase database)
		{
			this.database = database;
			// The screen is drawn before loading and binding, so the fields exist when Bind runs.
			drawScreen();
            settingsRec = database.Settings.LoadOrCreate();
            // afterLoad runs before Bind, so the record passed to Bind already holds the company
            // name.
            afterLoad();
            Bind(settingsRec);
		}
		//=========================================
		private void drawScreen()
		{
			List<QuarofenTabPage> pages = new List<QuarofenTabPage>();
			pages.Add(createGeneralPage());
			
			Text = "Εταιρία";
			SetSize(rows, cols);
			Tabs(1, 1, rows, cols, pages.ToArray());
		}
		//=========================================
		private QuarofenTabPage createGeneralPage()
		{
            QuarofenTabPage p = new QuarofenTabPage("Γενικά");
            p.Say(1, col1, "Επωνυμία");
            p.Say(2, col1, "Εμπορικός τίτλος");
			p.Say(3, col1, "Επάγγελμα");
			p.Say(4, col1, "Α.Φ.Μ.");
            p.Say(5, col1, "Δ.Ο.Υ.");
            p.Say(6, col1, "Διεύθυνση");
			p.Say(7, col1, "Περιοχή");
			p.Say(8, col1, "Πόλη");
			p.Say(9, col1, "Τ.Κ.");
			p.Say(10,col1, "Τηλέφωνο");
			p.Say(11,col1, "Fax");
			p.Say(12,col1, "Email");
			p.Say(13,col1, "Website");
            p.Get(1, col2, 30, "COMPANY_NAME");
            p.Get(2, col2, 30, "COMPANY_TITLE");
			p.Get(3, col2, 30, "COMPANY_INDUSTRY");
			p.Get(4, col2, 15, "COMPANY_AFM");
            p.Get(5, col2, 20, "COMPANY_DOY");
            p.Get(6, col2, 30, "COMPANY_ADDRESS1");
			p.Get(7, col2, 30, "COMPANY_ADDRESS2");
			p.Get(8, col2, 20, "COMPANY_CITY");
			p.Get(9, col2, 7,  "COMPANY_ZIP");
			p.Get(10,col2, 15, "COMPANY_PHONE");
			p.Get(11,col2, 15, "COMPANY_FAX");
			p.Get(12,col2, 30, "COMPANY_EMAIL");
			p.Get(13,col2, 30, "COMPANY_WEBSITE");

            p.Say(3, col3, "Οριο ΚΕΠΥΟ");
            p.Say(4, col3, "Κενές γρ. θεωρημ.");
            p.Say(5, col3, "Ημ/νία τελ. ΜΥΦ");
            p.Say(6, col3, "Κωδικός ΜΥΦ");
            p.Say(7, col3, "Συνθηματικό ΜΥΦ");
			p.Say(8, col3, "Κωδ. Ελέγχου ΑΦΜ");
			p.Say(9, col3, "Συνθ. Ελέγχου ΑΦΜ");
            p.Get(3, col4, 6, "KEPYO_LIMIT", 0, System.Windows.Forms.HorizontalAlignment.Right);
			p.Get(4, col4, 2, "THEOR_BLANK_LINES", 0, System.Windows.Forms.HorizontalAlignment.Right);
			p.Show(5, col4, 10, "LAST_MYF_TXN_DATE");
			p.Get(6, col4, 30, "MYFUSERNAME");
			p.Get(7, col4, 30, "MYFPASSWORD");
			p.Get(8, col4, 30, "CHECKVATUSERNAME");
            p.Get(9, col4, 30, "CHECKVATPASSWORD");

            p.Line(14, 1, 98);
            p.Say(15, 1, "Επικεφ. εκτυπ. 1");
            p.Say(16, 1, "Επικεφ. εκτυπ. 2");
            p.Say(17, 1, "Επικεφ. εκτυπ. 3");
            p.Say(18, 1, "Επικεφ. εκτυπ. 4");
            p.Get(15, col2, 80, "REPORTS_HEADER_1");
            p.Get(16, col2, 80, "REPORTS_HEADER_2");
            p.Get(17, col2, 80, "REPORTS_HEADER_3");
            p.Get(18, col2, 80, "REPORTS_HEADER_4");
			return p;
		}
		//=========================================
		bool validateYesNo(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
		{
			// Any text that QuarofenStr.Yes accepts becomes one fixed letter, and everything else
			// becomes the other. The method always returns true, so input is normalised and never
			// rejected.
			bool yes = QuarofenStr.Yes(text);
			text = yes ? "N" : "O";
			return true;
		}
		//=========================================
		bool validateRange15(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
		{
			text = range(text, 1, 5);
			return true;
		}
		//=========================================
		bool validateRange06(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
		{
			text = range(text, 0, 6);
			return true;
		}
		//=========================================
		string range(string text, int min, int max)
		{
			// Converts the text to an integer, clamps it to min..max, and converts it back. In
			// validateRange15, "9" becomes "5", and in validateRange06, "-3" becomes "0".
			return Cv.ToString(QuarofenMath.InRange(Cv.ToInteger(text), min, max));
		}
		//=========================================
		private void afterLoad()
		{
			// The stored name is always replaced by the Company record's name, or by an empty
			// string when no company is found.
			settingsRec["COMPANY_NAME"] = database.Company != null ? database.Company.Name : "";
		}
		//=========================================
		protected override void onCommit()
		{
			try 
			{
                // Settings are saved before the company is updated. If Save throws, the company is
                // left untouched. If Update throws, the settings are already saved, but the name
                // is not.
                database.Settings.Save(settingsRec);
                if (database.Company != null)
                {
                    database.Company.Name = Cv.ToString(settingsRec["COMPANY_NAME"]);
                    database.Company.Update();
                }
			}
			catch (Exception ex) 
			{
				Quest.Inform("Παρουσιάστηκε σφάλμα κατά την καταχώρηση:\r\n" + ex.Message, this);
				return;
			}
			
			// The form closes only after both steps succeed; the catch returns early and leaves it
			// open for another try.
			Close();
		}
	}
}

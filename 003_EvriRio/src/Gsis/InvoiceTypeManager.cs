/*
 * Holds the parameters for a period report and the login details it needs, and moves them between
 * a dialog and a fixed-width string. AskGatherParametersFromUser and AskCredentialsFromUser fill a
 * ModelBase from the fields, bind it to a QuarofenForm and, only on OK, read the edited keys back
 * into the fields. The model keys must match the field names given to Get and Select for the
 * values to appear and return. LoadFromString and SaveToString share one column layout, with
 * forceLen padding or cutting each field to its exact width. InvoiceType is a plain record of an
 * invoice type's number, texts and sign.
 */
using System;
using System.Linq;

namespace EvriRio.Gsis
{
    public class InvoiceType
    {
        public int Num;
        public string Title;
        public string Abbr;
        public string Explanation;
        public InvoiceSign Sign;

        public InvoiceType(int num, string title, string abbr, string Explanation, InvoiceSign sign)
        {
            // The parameter Explanation has the same name as the field, so this. is needed to
            // assign the field rather than the parameter to itself.
            Num = num; Title = title; Abbr = abbr; this.Explanation = Explanation; Sign = sign;
        }
    }

    public class MyfParameters
    {
        public bool IncludeRevenues;
        public bool IncludeExpenses;
        public bool ShowInvoices;
        public string ActorAfm;
        public int FromMonth, ToMonth, Year;
        /// <summary>
        /// Midnight on the first day of FromMonth. Year and both months must be valid for DateTime,
        /// and the default month of 0 throws until a period has been chosen.
        /// </summary>
        public DateTime FromDate { get { return new DateTime(Year, FromMonth, 1, 0, 0, 0); } }
        /// <summary>
        /// The last second of the last day of ToMonth; for February of a leap year DaysInMonth
        /// gives 29, so the range ends on day 29 at 23:59:59.
        /// </summary>
        public DateTime ToDate { get { var lastday = DateTime.DaysInMonth(Year, ToMonth); return new DateTime(Year, ToMonth, lastday, 23, 59, 59); } }
        public string Branch;

        public string PackageNum;
        public string TaxisNet_MyfUsername;
        public string TaxisNet_MyfPassword;
        public string TaxisNet_CheckVatUserName;
        public string TaxisNet_CheckVatPassword;

        public bool AskGatherParametersFromUser(System.Windows.Forms.Form ownerForm)
        {
            var f = new QuarofenForm { };
            f.SetSize(10, 70);
            f.Text = "Παράμετροι Μ.Υ.Φ.";
            f.Say(1, 1, "Πωλήσεις, Εσοδα");
            f.Say(2, 1, "Αγορές, Εξοδα");
            f.Say(1, 24, "(N/O)");
            f.Say(2, 24, "(N/O)");
            f.Say(4, 1, "Ετος");
            f.Say(5, 1, "Μήνας ή τρίμηνο");
            f.Say(7, 1, "ΑΦΜ Υπόχρεου");
            f.Say(8, 1, "Υποκατάστημα");
            f.Say(10, 1, "Εμφάνιση παραστατικών");
            f.Say(10, 24, "(N/O)");
            var options = new QuarofenDropDownListOptions();
            options.Add("yr", "Έτος");
            options.Add("q1", "1ο τρίμηνο");
            options.Add("q2", "2ο τρίμηνο");
            options.Add("q3", "3ο τρίμηνο");
            options.Add("q4", "4ο τρίμηνο");
            options.Add("m1", "Ιανουάριος");
            options.Add("m2", "Φεβρουάριος");
            options.Add("m3", "Μάρτιος");
            options.Add("m4", "Απρίλιος");
            options.Add("m5", "Μάιος");
            options.Add("m6", "Ιούνιος");
            options.Add("m7", "Ιούλιος");
            options.Add("m8", "Αύγουστος");
            options.Add("m9", "Σεπτέμβριος");
            options.Add("m10", "Οκτώβριος");
            options.Add("m11", "Νοέμβριος");
            options.Add("m12", "Δεκέμβριος");
            // Each yes/no field's handler rewrites whatever was typed into exactly N or O, the
            // same letters used when the model is filled and QuarofenStr.Yes reads back.
            f.Get(1, 21, 1, "REVENUES", (QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm1) =>
            {
                bool yes = QuarofenStr.Yes(text);
                text = yes ? "N" : "O";
                return true;
            });
            f.Get(2, 21, 1, "EXPENSES", (QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm1) =>
            {
                bool yes = QuarofenStr.Yes(text);
                text = yes ? "N" : "O";
                return true;
            });
            // The year is placed with Show rather than Get and is never read back from the model,
            // so Year keeps its value after the dialog.
            f.Show(4, 21, 4, "YEAR");
            f.Select(5, 21, "PERIOD", options, null);
            f.Get(7, 21, 9, "AFM");
            f.Get(8, 21, 20, "BRANCH");
            f.Get(10, 21, 1, "SHOW_TXNS", (QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm1) =>
            {
                bool yes = QuarofenStr.Yes(text);
                text = yes ? "N" : "O";
                return true;
            });
            // Suggests the month before today up to the 15th and the current month after it. For
            // example, day 10 of month 3 gives m2 and day 20 gives m3; in January the result is
            // always m1.
            string period = "m1";
            if (DateTime.Now.Month > 1)
                period = "m" + (DateTime.Now.Day <= 15 ? DateTime.Now.Month - 1 : DateTime.Now.Month);
            var o = new ModelBase();
            o["AFM"] = ActorAfm;
            o["YEAR"] = Year.ToString();
            o["REVENUES"] = IncludeRevenues ? "N" : "O";
            o["EXPENSES"] = IncludeExpenses ? "N" : "O";
            o["PERIOD"] = period;
            o["BRANCH"] = Branch;
            o["SHOW_TXNS"] = ShowInvoices ? "N" : "O";
            f.Bind(o);
            var result = f.ShowDialog(ownerForm);
            if (result != System.Windows.Forms.DialogResult.OK)
                return false;
            IncludeRevenues = QuarofenStr.Yes(o["REVENUES"]);
            IncludeExpenses = QuarofenStr.Yes(o["EXPENSES"]);
            ShowInvoices = QuarofenStr.Yes(o["SHOW_TXNS"]);
            ActorAfm = Cv.ToString(o["AFM"]);
            string per = Cv.ToString(o["PERIOD"]);
            // yr gives months 1 to 12 and matches neither branch below. An empty period leaves
            // FromMonth and ToMonth as they were.
            if (per.Length > 0 && per == "yr")
            {
                FromMonth = 1;
                ToMonth = 12;
            }
            if (per.Length > 0 && per.Substring(0, 1) == "q")
            {
                // A three-month period qN covers months 3(N-1)+1 to 3(N-1)+3; q2 gives 4 to 6 and
                // q4 gives 10 to 12.
                FromMonth = (Cv.ToInteger(per.Substring(1)) - 1) * 3 + 1;
                ToMonth = (Cv.ToInteger(per.Substring(1)) - 1) * 3 + 3;
            }
            else if (per.Length > 0 && per.Substring(0, 1) == "m")
            {
                FromMonth = Cv.ToInteger(per.Substring(1));
                ToMonth = Cv.ToInteger(per.Substring(1));
            }
            Branch = Cv.ToString(o["BRANCH"]);
            return true;
        }

        public bool AskCredentialsFromUser(System.Windows.Forms.Form ownerForm, bool askPackageNumber)
        {
            var f = new QuarofenForm();
            f.Text = "Στοιχεία σύνδεσης";
            f.SetSize(4, 50);
            f.Say(2, 1, "Κωδικός εισόδου");
            f.Say(3, 1, "Συνθηματικό χρήστη");
            f.Get(2, 22, 20, "USERNAME");
            var passbox = f.Get(3, 22, 20, "PASSWORD");
            passbox.PasswordChar = '*';
            passbox.UseSystemPasswordChar = true;
            var o = new ModelBase();
            o["USERNAME"] = TaxisNet_MyfUsername;
            o["PASSWORD"] = TaxisNet_MyfPassword;
            // The second pair of login values has no input field; it goes into the model only so
            // it can be read back below together with the others.
            o["CHECKVATUSERNAME"] = TaxisNet_CheckVatUserName;
            o["CHECKVATPASSWORD"] = TaxisNet_CheckVatPassword;
            if (askPackageNumber)
            {
                // Grows the form by one row to make room for the package field on row 4.
                f.SetSize(5, 50);
                f.Say(4, 1, "Αριθμός πακέτου");
                f.Get(4, 22, 12, "PACKAGE");
                o["PACKAGE"] = PackageNum;
            }
            f.Bind(o);
            var result = f.ShowDialog(ownerForm);
            if (result != System.Windows.Forms.DialogResult.OK)
                return false;
            TaxisNet_MyfUsername = Cv.ToString(o["USERNAME"]);
            TaxisNet_MyfPassword = Cv.ToString(o["PASSWORD"]);
            TaxisNet_CheckVatUserName = Cv.ToString(o["CHECKVATUSERNAME"]);
            TaxisNet_CheckVatPassword = Cv.ToString(o["CHECKVATPASSWORD"]);
            // Read back even when askPackageNumber is false, when no PACKAGE field was shown and
            // the key was never set.
            PackageNum = Cv.ToString(o["PACKAGE"]);
            return true;
        }

        /// <summary>
        /// Reads the columns written by SaveToString: 9 characters from 0 and 20 from 9, then four
        /// 30-character fields at 100, 130, 160 and 190. The branch is trimmed on both sides, the
        /// login values only on the right, and the first field not at all.
        /// </summary>
        public void LoadFromString(string myfdata)
        {
            ActorAfm = QuarofenStr.SubStr(myfdata, 0, 9);
            Branch = QuarofenStr.SubStr(myfdata, 9, 20).Trim();
            TaxisNet_MyfUsername = QuarofenStr.SubStr(myfdata, 100, 30).TrimEnd();
            TaxisNet_MyfPassword = QuarofenStr.SubStr(myfdata, 130, 30).TrimEnd();
            TaxisNet_CheckVatUserName = QuarofenStr.SubStr(myfdata, 160, 30).TrimEnd();
            TaxisNet_CheckVatPassword = QuarofenStr.SubStr(myfdata, 190, 30).TrimEnd();
        }

        /// <summary>
        /// Builds a string of exactly 220 characters: the two leading fields, padding up to column
        /// 100, then four 30-character fields. Null fields become spaces.
        /// </summary>
        public string SaveToString()
        {
            var myfdata = String.Empty;
            myfdata = forceLen(ActorAfm, 9) + forceLen(Branch, 20);
            // filler = 100-9-20=71 spaces
            myfdata = myfdata.PadRight(100);
            myfdata = myfdata
                + forceLen(TaxisNet_MyfUsername, 30)
                + forceLen(TaxisNet_MyfPassword, 30)
                + forceLen(TaxisNet_CheckVatUserName, 30)
                + forceLen(TaxisNet_CheckVatPassword, 30);
            return myfdata;
        }

        /// <summary>
        /// Null counts as empty; longer text is cut and shorter text padded with spaces on the
        /// right. For example, forceLen("AB", 4) gives "AB  " and forceLen("ABCDE", 4) gives
        /// "ABCD".
        /// </summary>
        private string forceLen(string s, int len)
        {
            if (s == null)
                s = String.Empty;
            if (s.Length > len)
                return s.Substring(0, len);
            if (s.Length < len)
                return s.PadRight(len);
            return s;
        }
    }
}

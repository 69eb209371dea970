/*
 * Holds the person or company details and period that head the Isozygio KEPYO output, and moves
 * them between a fixed-width company-data string, an edit dialog and an output file name.
 * FromCompanyData parses the string at fixed offsets, and ToCompanyData writes the same layout
 * back. LetUserEditData shows every field in a dialog whose input widths equal those slot widths,
 * and copies changes back only when the user confirms. The period dates are not part of the
 * string; they come from the database's current year. GetFilename derives the file name from AFM.
 */
using System;
using System.Windows.Forms;
using EvriRio;

namespace Gl {

    class IsozygioKepyoHeaderData {

        /// <summary>
        /// Used only by FromCompanyData, to read the current year's first and last dates.
        /// </summary>
        protected GlDatabase database;

        /// <summary>
        /// Text fields whose maximum lengths are fixed by the company-data layout. ToCompanyData
        /// truncates or pads each one to its slot, so longer values set here are cut on the next
        /// write.
        /// </summary>
        public string DoyDescr;
        public string AFM;
        public string FolderNo;
        public string Company;
        public string FirstName;
        public string FatherName;
        public string JobDescr;
        public string City;
        public string StreetName;
        public string StreetNo;
        public string ZipCode;
        public string Phone;
        /// <summary>
        /// Edited in the dialog but not stored in the company-data string; FromCompanyData resets
        /// them to the year bounds each time it runs.
        /// </summary>
        public DateTime FromDate;
        public DateTime ToDate;

        public IsozygioKepyoHeaderData (GlDatabase database) {
            this.database = database;
        }

        /// <summary>
        /// Builds an eight-character base name from AFM and adds ".TRB". An empty AFM gives
        /// "00000000.TRB". Values of up to eight characters are used as is, without padding. Longer
        /// values keep their last eight characters, so "123456789" gives "23456789.TRB". AFM must
        /// be non-null, since its Length is read first.
        /// </summary>
        public string GetFilename () {
            string filename = string.Empty;
            if (AFM.Length == 0) {
                filename = "00000000";
            }
            else if (AFM.Length <= 8) {
                filename = AFM;
            }
            else if (AFM.Length >= 9) {
                filename = AFM.Substring (AFM.Length -8);
            }
            filename += ".TRB";
            return filename;
        }

        /// <summary>
        /// Builds a modal form from Say labels and Get inputs. Each Get names the model key it
        /// edits, so a key renamed in one place must be renamed in the other. Fields are copied
        /// into the model before the dialog and read back through Cv conversions only on OK. Any
        /// other result returns false and leaves every field unchanged.
        /// </summary>
        public bool LetUserEditData (Form ownerForm) {
            QuarofenForm modal = new QuarofenForm ();
            
            modal.SetSize(25, 80);
            modal.Text = "Ισοζύγιο ΚΕΠΥΟ";
            
            modal.Say(1, 1, "Προς την Δ.Ο.Υ");
            modal.Say(2, 1, "Διαχειριστικό έτος από");
            modal.Say(2, 42, "εως");
            
            modal.Say(4, 1, "ΣΤΟΙΧΕΙΑ ΕΠΙΤΗΔΕΥΜΑΤΙΑ");
            modal.Say(5, 1, "Α.Φ.Μ.");
            modal.Say(6, 1, "Αρ. Φακελου (όπου υπάρχει)");
            modal.Say(7, 1, "Επώνυμο ή Eπωνυμία");
            modal.Say(8, 1, "Ονομα");
            modal.Say(9, 1, "Ονομα πατρός ή συζύγου");
            modal.Say(10, 1, "Επάγγελμα");
            modal.Say(11, 1, "Δ Ι Ε Υ Θ Υ Ν Σ Η");
            modal.Say(12, 1, "    Πολη");
            modal.Say(13, 1, "    Οδος");
            modal.Say(14, 1, "    Αριθμος");
            modal.Say(15, 1, "    Τ.Κ.");
            modal.Say(16, 1, "Τηλεφωνο");
            
            // The third Get argument matches each text field's slot width in ToCompanyData, for
            // example 9 for AFM and 18 for Company, so what the user types fits the string layout.
            // The two dates take width 10.
            modal.Get(1, 30, 20, "DoyDescr");
            modal.Get(2, 30, 10, "FromDate");
            modal.Get(2, 47, 10, "ToDate");
            modal.Get(5, 30, 9, "AFM");
            modal.Get(6, 30, 6, "FolderNo");
            modal.Get(7, 30, 18, "Company");
            modal.Get(8, 30, 18, "FirstName");
            modal.Get(9, 30, 20, "FatherName");
            modal.Get(10, 30, 16, "JobDescr");
            modal.Get(12, 30, 10, "City");
            modal.Get(13, 30, 16, "StreetName");
            modal.Get(14, 30, 3, "StreetNo");
            modal.Get(15, 30, 5, "ZipCode");
            modal.Get (16, 30, 10, "Phone");
            
            IModel m = new ModelBase ();
            m["DoyDescr"] = DoyDescr;
            m["FromDate"] = FromDate;
            m["ToDate"] = ToDate;
            m["AFM"] = AFM;
            m["FolderNo"] = FolderNo;
            m["Company"] = Company;
            m["FirstName"] = FirstName;
            m["FatherName"] = FatherName;
            m["JobDescr"] = JobDescr;
            m["City"] = City;
            m["StreetName"] = StreetName;
            m["StreetNo"] = StreetNo;
            m["ZipCode"] = ZipCode;
            m["Phone"] = Phone;
            modal.Bind(m);
            if (modal.ShowDialog(ownerForm) != DialogResult.OK) {
                return false;
            }
            DoyDescr = Cv.ToString (m["DoyDescr"]);
            FromDate = Cv.ToDateTime(m["FromDate"]);
            ToDate = Cv.ToDateTime(m["ToDate"]);
            AFM = Cv.ToString(m["AFM"]);
            FolderNo = Cv.ToString(m["FolderNo"]);
            Company = Cv.ToString(m["Company"]);
            FirstName = Cv.ToString(m["FirstName"]);
            FatherName = Cv.ToString(m["FatherName"]);
            JobDescr = Cv.ToString(m["JobDescr"]);
            City = Cv.ToString(m["City"]);
            StreetName = Cv.ToString(m["StreetName"]);
            StreetNo = Cv.ToString (m["StreetNo"]);
            ZipCode = Cv.ToString(m["ZipCode"]);
            Phone = Cv.ToString(m["Phone"]);

            return true;
        }

        /// <summary>
        /// Parses the 151-character layout written by ToCompanyData: twelve slots at fixed offsets,
        /// each trimmed, so the padding added on write does not survive a round trip. The input
        /// must use exactly this layout, or every later field is read from the wrong offset.
        /// </summary>
        public void FromCompanyData (string s) {
            FromDate = database.Year.FirstDate;
            ToDate = database.Year.LastDate;
            /* ΠΡΟΣΟΧΗ!!! Στο εγχειρίδιο Ισοζύγιο ΚΕΠΥΟ αναγράφεται en passant ότι το
            μήκος του Επωνύμου ή Επωνυμίας είναι 25, ενώ στο αντίστοιχο πεδίο της
            φόρμας, κοιτώντας δηλ. το μήκος της οθόνης, είναι 18. Το ίδιο και για το
            Όνομα. Συνεπώς τι προτιμάμε; Την οθόνη σαφώς. */
            Company = QuarofenStr.SubStr(s,0,18).Trim (); // απο 0 "ΕΠΩΝΥΜΟ Ή ΕΠΩΝΥΜΙΑ"
            FirstName = QuarofenStr.SubStr (s,18,18).Trim (); // απο 18 "ΟΝΟΜΑ"
            AFM = QuarofenStr.SubStr (s,36,9).Trim (); // απο 36 "Α.Φ.Μ.
            FatherName = QuarofenStr.SubStr (s,45,20).Trim (); // απο 45 "ΠΑΤΡΩΝΥΜΟ"
            DoyDescr = QuarofenStr.SubStr (s,65,20).Trim (); // απο 65 "Δ.Ο.Υ."
            JobDescr = QuarofenStr.SubStr (s,85,16).Trim (); // απο 85 "ΕΠΑΓΓΕΛΜΑ
            StreetName = QuarofenStr.SubStr (s,101,16).Trim (); // απο 101 "ΟΔΟΣ
            City = QuarofenStr.SubStr (s,117,10).Trim (); // απο 117 "ΠΟΛΗ"
            StreetNo = QuarofenStr.SubStr (s,127,3).Trim (); // απο 127 "ΑΡ
            ZipCode = QuarofenStr.SubStr (s,130,5).Trim (); // απο 130 "ΤΚ"
            Phone = QuarofenStr.SubStr (s,135,10).Trim (); // απο 135 "ΤΗΛΕΦΩΝΟ
            FolderNo = QuarofenStr.SubStr (s,145,6).Trim (); // απο 145 "ΦΑΚΕΛΟΣ
        }

        /// <summary>
        /// Writes the fields in the order and widths FromCompanyData reads. Each field is forced to
        /// its exact width, so the result is always 18+18+9+20+20+16+16+10+3+5+10+6 = 151
        /// characters. Null fields become spaces, and the dates are not written.
        /// </summary>
        public string ToCompanyData () {
            string o = string.Empty;
            o += forceLen (Company, 18); // απο 0 "ΕΠΩΝΥΜΟ Ή ΕΠΩΝΥΜΙΑ"
            o += forceLen (FirstName, 18); // απο 18 "ΟΝΟΜΑ"
            o += forceLen (AFM, 9); // απο 36 "Α.Φ.Μ.
            o += forceLen (FatherName, 20); // απο 45 "ΠΑΤΡΩΝΥΜΟ"
            o += forceLen (DoyDescr, 20); // απο 65 "Δ.Ο.Υ."
            o += forceLen (JobDescr, 16); // απο 85 "ΕΠΑΓΓΕΛΜΑ
            o += forceLen (StreetName, 16); // απο 101 "ΟΔΟΣ
            o += forceLen (City, 10); // απο 117 "ΠΟΛΗ"
            o += forceLen (StreetNo, 3); // απο 127 "ΑΡ
            o += forceLen (ZipCode, 5); // απο 130 "ΤΚ"
            o += forceLen (Phone, 10); // απο 135 "ΤΗΛΕΦΩΝΟ
            o += forceLen (FolderNo, 6); // απο 145 "ΦΑΚΕΛΟΣ
            return o;
        }

        /// <summary>
        /// Returns exactly len characters. Null is treated as empty, longer text is cut on the
        /// right, and shorter text is padded with spaces on the right. For example, ("ABC", 5)
        /// gives "ABC  " and ("ABCDEF", 5) gives "ABCDE".
        /// </summary>
        string forceLen (string s, int len) {
            if (s == null) {
                s = string.Empty;
            }
            if (s.Length > len) {
                return s.Substring(0, len);
            }
            else if (s.Length < len) {
                return s.PadRight(len);
            }
            else {
                return s;
            }
        }

    }

}

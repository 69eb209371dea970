/*
 * Keeps per-person counts and amounts, a header record, and a writer that turns them into
 * fixed-width text lines. SyggPersonData totals two kinds of entries through Add, and
 * SyggPersonDataCollection stores these records, finds them by Afm and sorts them by Company.
 * SyggHeaderData is filled from a dialog or from a 244-character string, and can be saved back to
 * one. SyggOutput builds each record field by field in one shared StringBuilder and stores each
 * finished line in a list, which callers read with GetLines. With the default empty separator,
 * every record that the Print methods write is 150 characters long.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Kepyo
{
    /// <summary>
    /// One counterpart, keyed by Afm, with its address parts and running totals for the "Tim" and
    /// "Pis" kinds of entries.
    /// </summary>
    class SyggPersonData
    {
        public string Afm;
        public string Company;
        public string JobDescr;
        public bool IsExcempted;
        public string City;
        public string StreetName;
        public string StreetNo;
        public string ZipCode;

        /// <summary>
        /// The counts and amounts below change only through Add, so a record that was never added
        /// to stays at zero.
        /// </summary>
        public int TimElementsCount;
        public decimal TimElementsAmount;
        public int PisElementsCount;
        public decimal PisElementsAmount;

        /// <summary>
        /// sign is used as a multiplier for both the count and the amount. For example, Add(false,
        /// -1, 50m) lowers TimElementsCount by 1 and TimElementsAmount by 50, which undoes an
        /// earlier Add(false, 1, 50m).
        /// </summary>
        public void Add(bool is_pistotiko, int sign, decimal amount)
        {
            if (is_pistotiko)
            {
                PisElementsCount += sign;
                PisElementsAmount += amount * sign;
            }
            else
            {
                TimElementsCount += sign;
                TimElementsAmount += amount * sign;
            }
        }

        /// <summary>
        /// Splits a single address line into StreetName and StreetNo by taking the run of digits
        /// after the last space. address must not be null, because Trim is called on it first.
        /// </summary>
        public void ParseAddress(string address)
        {
            // Trimming first keeps a trailing space from becoming the "last space", which would
            // leave nothing to scan after it.
            address = address.Trim();
            string street_no = string.Empty;

            // pick off trailing street number
            int pos = address.LastIndexOf(' ');
            if (pos != -1)
            {
                // pos now points at the first character after the space, so the space itself is
                // never collected.
                pos++; // intentionally skip the space
                // Each accepted digit is appended to street_no, and the address is rebuilt with a
                // space in its place. The length stays the same, so pos still indexes the next
                // character. With "Main St 12", the loop collects "12" and leaves "Main St   ".
                // With "Main St 12A", it collects "12" and stops at 'A'.
                while (pos < address.Length && EvriRio.QuarofenStr.CharClass(address, pos, "0123456789"))
                {
                    street_no += address[pos];
                    address = EvriRio.QuarofenStr.SubStr(address, 0, pos)
                      + " " + EvriRio.QuarofenStr.SubStr(address, pos + 1, 1000);
                    pos++;
                }
            }

            // The final Trim removes the spaces that were left where the digits stood. If no
            // digits followed the last space, the whole trimmed address becomes StreetName and
            // StreetNo is empty.
            StreetName = address.Trim();
            StreetNo = street_no;
        }

        /// <summary>
        /// A tie counts as "Tim", so for any record exactly one of IsTimMore and IsPisMore is true.
        /// </summary>
        public bool IsTimMore()
        {
            return TimElementsAmount >= PisElementsAmount;
        }

        public bool IsPisMore()
        {
            return PisElementsAmount > TimElementsAmount;
        }

        public int GetTotalCount()
        {
            return TimElementsCount + PisElementsCount;
        }

        /// <summary>
        /// Returns the size of the difference whatever its sign. For example, Tim 300 and Pis 120
        /// give 180, and Tim 120 and Pis 300 also give 180.
        /// </summary>
        public decimal GetBalancedAmount()
        {
            return Math.Abs(TimElementsAmount - PisElementsAmount);
        }
    }

    /// <summary>
    /// A typed wrapper over the untyped CollectionBase list, with lookup by Afm and sorting by
    /// Company.
    /// </summary>
    class SyggPersonDataCollection : CollectionBase
    {
        public void Add(SyggPersonData item)
        {
            this.List.Add(item);
        }

        public SyggPersonData this[int index]
        {
            get { return (SyggPersonData)this.List[index]; }
        }

        /// <summary>
        /// Scans the list in order and compares Afm with ordinal string equality. If several
        /// records share an Afm, the first one's index is returned, and -1 is returned when none
        /// match.
        /// </summary>
        public int IndexOf(string afm)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Afm == afm)
                    return i;
            }
            return -1;
        }

        public bool Contains(string afm)
        {
            return IndexOf(afm) != -1;
        }

        /// <summary>
        /// Orders records by Company using culture-sensitive string.Compare, under which a null
        /// Company sorts before any string.
        /// </summary>
        class SyggPersonDataCompanyComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                SyggPersonData xx = (SyggPersonData)x;
                SyggPersonData yy = (SyggPersonData)y;
                return string.Compare(xx.Company, yy.Company);
            }
        }

        /// <summary>
        /// Sorts the inner ArrayList in place, so indexes found earlier through IndexOf no longer
        /// hold afterwards.
        /// </summary>
        public void SortByCompany()
        {
            SyggPersonDataCompanyComparer c = new SyggPersonDataCompanyComparer();
            InnerList.Sort(c);
        }
    }

    /// <summary>
    /// Header data for the output. Its string fields have the fixed widths used by the dialog
    /// inputs and by LoadFromString and SaveToString.
    /// </summary>
    class SyggHeaderData
    {
        public string DoyCode;
        public string DoyDescr;
        public string FolderNo;
        public string Company;
        public string FatherName;
        public string IdCardNo;
        public string AFM;
        public string JobDescr;
        public string City;
        public string StreetName;
        public string StreetNo;
        public string ZipCode;
        public string Phone;
        public string Fax;
        public string Email;
        public string InstallationCode;
        public decimal ValLian;
        public decimal ValHeadPvl;
        public decimal ValHeadAgr;

        /// <summary>
        /// Shows the header dialog and copies the edited values back only when the dialog returns
        /// OK. On any other result it returns false and leaves every field unchanged.
        /// </summary>
        public bool LetUserEditData(bool for_custs, bool for_vends, System.Windows.Forms.Form ownerForm)
        {
            EvriRio.QuarofenForm form = new EvriRio.QuarofenForm();
            form.SetSize(25, 80);
            form.Text = "Στοιχεία Συγκεντρωτικών";
            form.Say(1, 1, "Κωδικος Δ.Ο.Υ.");
            form.Say(2, 1, "Περιγραφη Δ.Ο.Υ.");
            form.Say(3, 1, "Αρ. Φακελου (για τις Α.Ε.)");
            form.Say(4, 1, "Επωνυμια Επιχειρησης");
            form.Say(5, 1, "Πατρωνυμο");
            form.Say(6, 1, "Αρ. Ταυτοτητας");
            form.Say(7, 1, "Α.Φ.Μ.");
            form.Say(8, 1, "Αντικειμενο εργασιων");
            form.Say(9, 1, "Δ Ι Ε Υ Θ Υ Ν Σ Η");
            form.Say(10, 1, "    Πολη");
            form.Say(11, 1, "    Οδος");
            form.Say(12, 1, "    Αριθμος");
            form.Say(13, 1, "    Τ.Κ.");
            form.Say(14, 1, "Τηλεφωνο");
            form.Say(15, 1, "FAX");
            form.Say(16, 1, "E-mail");
            form.Say(17, 1, "Κωδικός εγκατάστασης");
            // Input widths match the fixed-width layout used by LoadFromString and SaveToString,
            // for example 4 for DoyCode and 20 for DoyDescr.
            form.Get(1, 30, 4, "DoyCode");
            form.Get(2, 30, 20, "DoyDescr");
            form.Get(3, 30, 6, "FolderNo");
            form.Get(4, 30, 18, "Company");
            form.Get(5, 30, 20, "FatherName");
            form.Get(6, 30, 8, "IdCardNo");
            form.Get(7, 30, 9, "AFM");
            form.Get(8, 30, 16, "JobDescr");
            form.Get(10, 30, 10, "City");
            form.Get(11, 30, 16, "StreetName");
            form.Get(12, 30, 3, "StreetNo");
            form.Get(13, 30, 5, "ZipCode");
            form.Get(14, 30, 10, "Phone");
            form.Get(15, 30, 10, "Fax");
            form.Get(16, 30, 34, "Email");
            form.Get(17, 30, 4, "InstallationCode");
            form.Say(17, 36, "E=Εδρα & υποκατ, 0=Εδρα μόνο, αλλιώς Α/Α υποκατ");

            // The optional amount rows start at row 19, and row is advanced after each one. With
            // only for_vends set, the "ValHeadAgr" input therefore takes row 19.
            int row = 19;
            if (for_custs)
            {
                form.Say(row, 1, "Αξία Λιανικών Πωλήσεων");
                form.Get(row, 37, 17, "ValLian", 2);
                row++;
                form.Say(row, 1, "Σύνολα πωλήσεων χωρίς υποχρ. ανάλ.");
                form.Get(row, 37, 17, "ValHeadPvl", 2);
                row += 1;
            }
            if (for_vends)
            {
                form.Say(row, 1, "Σύνολα αγορών   χωρίς υποχρ. ανάλ.");
                form.Get(row, 37, 17, "ValHeadAgr", 2);
                row += 1;
            }

            // The model is loaded with every field, shown or not, so the values of amounts with
            // hidden rows are read back unchanged after OK.
            EvriRio.IModel m = new EvriRio.ModelBase();
            m["DoyCode"] = DoyCode;
            m["DoyDescr"] = DoyDescr;
            m["FolderNo"] = FolderNo;
            m["Company"] = Company;
            m["FatherName"] = FatherName;
            m["IdCardNo"] = IdCardNo;
            m["AFM"] = AFM;
            m["JobDescr"] = JobDescr;
            m["City"] = City;
            m["StreetName"] = StreetName;
            m["StreetNo"] = StreetNo;
            m["ZipCode"] = ZipCode;
            m["Phone"] = Phone;
            m["Fax"] = Fax;
            m["Email"] = Email;
            m["InstallationCode"] = InstallationCode;
            m["ValLian"] = ValLian;
            m["ValHeadPvl"] = ValHeadPvl;
            m["ValHeadAgr"] = ValHeadAgr;

            form.Bind(m);
            if (form.ShowDialog(ownerForm) != System.Windows.Forms.DialogResult.OK)
                return false;

            DoyCode = EvriRio.Cv.ToString(m["DoyCode"]);
            DoyDescr = EvriRio.Cv.ToString(m["DoyDescr"]);
            FolderNo = EvriRio.Cv.ToString(m["FolderNo"]);
            Company = EvriRio.Cv.ToString(m["Company"]);
            FatherName = EvriRio.Cv.ToString(m["FatherName"]);
            IdCardNo = EvriRio.Cv.ToString(m["IdCardNo"]);
            AFM = EvriRio.Cv.ToString(m["AFM"]);
            JobDescr = EvriRio.Cv.ToString(m["JobDescr"]);
            City = EvriRio.Cv.ToString(m["City"]);
            StreetName = EvriRio.Cv.ToString(m["StreetName"]);
            StreetNo = EvriRio.Cv.ToString(m["StreetNo"]);
            ZipCode = EvriRio.Cv.ToString(m["ZipCode"]);
            Phone = EvriRio.Cv.ToString(m["Phone"]);
            Fax = EvriRio.Cv.ToString(m["Fax"]);
            Email = EvriRio.Cv.ToString(m["Email"]);
            InstallationCode = EvriRio.Cv.ToString(m["InstallationCode"]);
            ValLian = EvriRio.Cv.ToDecimal(m["ValLian"]);
            ValHeadPvl = EvriRio.Cv.ToDecimal(m["ValHeadPvl"]);
            ValHeadAgr = EvriRio.Cv.ToDecimal(m["ValHeadAgr"]);

            return true;
        }

        /// <summary>
        /// Reads the 244-character layout that SaveToString writes. Each offset is the sum of the
        /// widths before it, for example AFM at 76 = 4+20+6+18+20+8.
        /// </summary>
        public void LoadFromString(string str)
        {
            DoyCode = EvriRio.QuarofenStr.SubStr(str, 0, 4);
            DoyDescr = EvriRio.QuarofenStr.SubStr(str, 4, 20);
            FolderNo = EvriRio.QuarofenStr.SubStr(str, 24, 6);
            Company = EvriRio.QuarofenStr.SubStr(str, 30, 18);
            FatherName = EvriRio.QuarofenStr.SubStr(str, 48, 20);
            IdCardNo = EvriRio.QuarofenStr.SubStr(str, 68, 8);
            AFM = EvriRio.QuarofenStr.SubStr(str, 76, 9);
            JobDescr = EvriRio.QuarofenStr.SubStr(str, 85, 16);
            City = EvriRio.QuarofenStr.SubStr(str, 101, 10);
            StreetName = EvriRio.QuarofenStr.SubStr(str, 111, 16);
            StreetNo = EvriRio.QuarofenStr.SubStr(str, 127, 3);
            ZipCode = EvriRio.QuarofenStr.SubStr(str, 130, 5);
            Phone = EvriRio.QuarofenStr.SubStr(str, 135, 10);
            Fax = EvriRio.QuarofenStr.SubStr(str, 145, 10);
            Email = EvriRio.QuarofenStr.SubStr(str, 155, 34);
            InstallationCode = EvriRio.QuarofenStr.SubStr(str, 189, 4);
            // The three amounts take 17 characters each, at 193, 210 and 227, and are turned back
            // into decimals by Cv.ToDecimal.
            ValLian = EvriRio.Cv.ToDecimal(EvriRio.QuarofenStr.SubStr(str, 193, 17));
            ValHeadPvl = EvriRio.Cv.ToDecimal(EvriRio.QuarofenStr.SubStr(str, 210, 17));
            ValHeadAgr = EvriRio.Cv.ToDecimal(EvriRio.QuarofenStr.SubStr(str, 227, 17));
        }

        /// <summary>
        /// Concatenates every field padded or cut to its width, so the result is always 244
        /// characters long and the offsets in LoadFromString stay aligned.
        /// </summary>
        public string SaveToString()
        {
            string str = string.Empty;
            str += forceLen(DoyCode, 4);
            str += forceLen(DoyDescr, 20);
            str += forceLen(FolderNo, 6);
            str += forceLen(Company, 18);
            str += forceLen(FatherName, 20);
            str += forceLen(IdCardNo, 8);
            str += forceLen(AFM, 9);
            str += forceLen(JobDescr, 16);
            str += forceLen(City, 10);
            str += forceLen(StreetName, 16);
            str += forceLen(StreetNo, 3);
            str += forceLen(ZipCode, 5);
            str += forceLen(Phone, 10);
            str += forceLen(Fax, 10);
            str += forceLen(Email, 34);
            str += forceLen(InstallationCode, 4);
            str += forceLen(EvriRio.Cv.ToString(ValLian, 2), 17);
            str += forceLen(EvriRio.Cv.ToString(ValHeadPvl, 2), 17);
            str += forceLen(EvriRio.Cv.ToString(ValHeadAgr, 2), 17);
            return str;
        }

        /// <summary>
        /// Makes s exactly len characters long. For example, ("ABCDEF", 4) gives "ABCD", ("AB", 4)
        /// gives "AB  ", and null gives len spaces.
        /// </summary>
        private string forceLen(string s, int len)
        {
            if (s == null)
                s = string.Empty;
            if (s.Length > len)
                return s.Substring(0, len);
            if (s.Length < len)
                return s.PadRight(len);
            return s;
        }

    }

    class SyggOutput
    {
        /// <summary>
        /// As initialised, fields are joined with nothing between them and amounts lose their
        /// decimal and group marks, which gives the fixed-width form.
        /// </summary>
        string interfield_separator = string.Empty;
        bool amounts_with_decimal_point = false;

        /// <summary>
        /// Holds the line being built. Fields appended to it outside a Print method stay here until
        /// the next LineFinished and end up at the front of that record.
        /// </summary>
        System.Text.StringBuilder lineBuilder = new System.Text.StringBuilder();
        List<string> lines = new List<string>();

        /// <summary>
        /// Record type '0': the 8-character filename, today's date as yyyyMMdd, and 133 blanks,
        /// which adds up to 150 characters.
        /// </summary>
        public void PrintLevel0(string filename)
        {
            AddField('0');
            AddField(filename, 8);
            AddField(DateTime.Today.ToString("yyyyMMdd"), 8);
            AddField(string.Empty, 133);
            LineFinished();
        }

        public void PrintLevel1(string year, SyggHeaderData data)
        {
            // An empty or null year becomes "0000", and a two-digit year gets the prefix "20", so
            // "07" becomes "2007". Longer values are cut to 4 by AddField.
            if (year == null || year.Length == 0) year = "0000";
            if (year.Length == 2) year = "20" + year;
            AddField('1');
            AddField(year, 4);
            AddField(data.DoyCode, 4);
            AddField(data.FolderNo, 6);
            AddField(data.Company, 18);
            AddField(data.AFM, 9);
            AddField(data.JobDescr, 16);
            AddField(data.City, 10);
            AddField(data.StreetName, 16);
            AddField(data.StreetNo, 3);
            AddField(data.ZipCode, 5);
            AddField(data.Phone, 10);
            AddField(data.Fax, 10);
            AddField(data.Email, 34);
            AddField(data.InstallationCode, 4);
            LineFinished();
        }

        /// <summary>
        /// Record type '2' is written when is_custs is true and '4' otherwise. The entry's net
        /// figures go out as the total count in 7 digits and the absolute Tim-Pis difference in 16
        /// digits.
        /// </summary>
        public void PrintDetailEntry(SyggPersonData entry, int number, bool is_custs, bool is_tim)
        {
            AddField(is_custs ? '2' : '4');
            AddField(number, 5);
            AddField(entry.Afm, 9);
            AddField(entry.Company, 27);
            AddField(entry.JobDescr, 15);
            AddField(entry.IsExcempted ? '1' : '0');
            AddField(entry.City, 10);
            AddField(entry.StreetName, 16);
            AddField(entry.StreetNo, 3);
            AddField(entry.ZipCode, 5);
            AddField(entry.GetTotalCount(), 7);
            AddField(entry.GetBalancedAmount(), 16);
            AddField(string.Empty, 35);
            LineFinished();
        }

        /// <summary>
        /// Record type '3' holds ValLian, ValHeadPvl, the count, and a grand total that adds both
        /// header amounts to elementsValue. For example, 1000 + 200 + 50 gives 1250. Record type
        /// '5' leaves the ValLian slot blank and adds only ValHeadAgr.
        /// </summary>
        public void PrintTotalsEntry(int elementsCount, decimal elementsValue,
          SyggHeaderData headerData, bool is_custs, bool is_tim)
        {
            if (is_custs)
            {
                AddField('3');
                AddField(' ');
                AddField(headerData.ValLian, 16);
                AddField(' ');
                AddField(headerData.ValHeadPvl, 16);
                AddField(elementsCount, 16);
                AddField(elementsValue + headerData.ValLian + headerData.ValHeadPvl, 16);
                AddField(string.Empty, 83);
            }
            else
            {
                AddField('5');
                AddField(' ');
                AddField(string.Empty, 16);
                AddField(' ');
                AddField(headerData.ValHeadAgr, 16);
                AddField(elementsCount, 16);
                AddField(elementsValue + headerData.ValHeadAgr, 16);
                AddField(string.Empty, 83);
            }
            LineFinished();
        }

        /// <summary>
        /// A separator goes only between fields, never before the first one on a line.
        /// </summary>
        public void AddField(char c)
        {
            if (lineBuilder.Length > 0)
                lineBuilder.Append(interfield_separator);
            lineBuilder.Append(c);
        }

        /// <summary>
        /// Text fields are left-aligned and padded with spaces. Text that is too long keeps its
        /// leftmost len characters.
        /// </summary>
        public void AddField(string str, int len)
        {
            if (str == null)
                str = string.Empty;
            if (str.Length < len)
                str = str.PadRight(len);
            if (str.Length > len)
                str = str.Substring(0, len);
            if (lineBuilder.Length > 0)
                lineBuilder.Append(interfield_separator);
            lineBuilder.Append(str);
        }

        /// <summary>
        /// Numbers are right-aligned with leading zeros, so 42 in a width of 5 becomes "00042". Too
        /// many digits are cut from the right, so 123456 becomes "12345".
        /// </summary>
        public void AddField(int num, int len)
        {
            string s = num.ToString();
            if (s.Length < len)
                s = s.PadLeft(len, '0');
            if (s.Length > len)
                s = s.Substring(0, len);
            if (lineBuilder.Length > 0)
                lineBuilder.Append(interfield_separator);
            lineBuilder.Append(s);
        }

        /// <summary>
        /// The amount is formatted by Cv.ToString with 2 as the second argument. With
        /// amounts_with_decimal_point false, every '.' and ',' is then removed, so a text of
        /// "1.234,50" becomes "123450" before it is zero-padded to len.
        /// </summary>
        public void AddField(decimal amount, int len)
        {
            string s = EvriRio.Cv.ToString(amount, 2);
            if (!amounts_with_decimal_point)
            {
                s = s.Replace(".", "");
                s = s.Replace(",", "");
            }
            if (s.Length < len)
                s = s.PadLeft(len, '0');
            if (s.Length > len)
                s = s.Substring(0, len);
            if (lineBuilder.Length > 0)
                lineBuilder.Append(interfield_separator);
            lineBuilder.Append(s);
        }

        /// <summary>
        /// Stores the finished line and empties the builder. Without this call, the next record's
        /// fields would be appended to the same line.
        /// </summary>
        public void LineFinished()
        {
            lines.Add(lineBuilder.ToString());
            lineBuilder.Length = 0;
        }

        /// <summary>
        /// Returns the live list rather than a copy, so a later ClearLines or Print call also
        /// changes a list the caller already holds.
        /// </summary>
        public List<string> GetLines()
        {
            return lines;
        }

        public void ClearLines()
        {
            lines.Clear();
        }

    }
}

/*
 * Fixed-width string helpers for record fields: 68-column note lines, 15-character monthly amount
 * slots, substring and padding routines that return empty or shortened text for starts past the
 * end, single-character flag tests, Greek amount-in-words text, a check-digit test for afm
 * numbers, hex conversion, Greek-to-Latin letter folding, enum description lookup and comma lists.
 * Many routines build on SubStr and Cv. GetOlografos drives three private ologr_ helpers that
 * spell out 3-digit groups, and the monthly-sum and note routines return a rebuilt copy of the
 * whole string around one slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EvriRio.DAL;
using System.Reflection;
using System.ComponentModel;

namespace EvriRio
{
    /// <summary>
    /// This is a collection of string routines that behave the same
    /// in any programming language and database. So for instance
    /// this is the way to extract a substring, instead of Substring().
    /// Be extremely careful when changing this class.
    /// </summary>
    public static class QuarofenStr
    {
        /// <summary>
        /// Cuts text stored as one unbroken run into 68-character chunks, each trimmed at the end
        /// and followed by CRLF, then drops the final CRLF; 150 characters become lines of up to
        /// 68, 68 and 14. Null, empty or text already holding a CRLF comes back as is.
        /// </summary>
        public static string ConvertOldNotesField(this string notes)
        {
            if (notes == null || notes.Length == 0 || notes.IndexOf("\r\n") != -1) { return notes; }

            string res = String.Empty;
            while (notes.Length > 0)
            {
                res += (QuarofenStr.SubStr(notes, 0, 68).TrimEnd() + "\r\n");
                notes = QuarofenStr.SubStr(notes, 68, 1024);
            }

            if (QuarofenStr.SubStr(res, res.Length - 2, 2) == "\r\n") { res = QuarofenStr.SubStr(res, 0, res.Length - 2); } 
            
            return res;
        }
        /// <summary>
        /// The string holds 24 slots of 15 characters; slot monthIndex starts at monthIndex * 15,
        /// so index 3 reads characters 45 to 59. A string too short to hold the whole slot yields
        /// zero, otherwise Cv.ToDecimal parses the slot.
        /// </summary>
        public static decimal GetMonthlySum(this String strValue, int monthIndex)
        {
            if (monthIndex < 0 || monthIndex >= 24) { throw new Exception("RecordBase: GetW()/PutW() have zero based month indices"); }
            int start = monthIndex * 15;
            if (strValue.Length < start + 15) { return Decimal.Zero; }
            return Cv.ToDecimal(strValue.Substring(start, 15));
        }
        public static String SetMonthlySum(String strValue, int monthIndex, decimal decValue)
        {
            return SetMonthlySum(strValue, monthIndex, decValue, 2);
        }
        /// <summary>
        /// Formats the value with the given decimals, right-aligns it in its 15-character slot
        /// after space-padding the string until the slot exists, and keeps the slots around it; the
        /// 3-argument overload uses 2 decimals.
        /// </summary>
        public static String SetMonthlySum(String strValue, int monthIndex, decimal decValue, int decimals)
        {
            if (monthIndex < 0 || monthIndex >= 24) { throw new Exception("RecordBase: GetW()/PutW() have zero based month indices"); }
            int start = monthIndex * 15;
            String panel = Cv.ToString(decValue, decimals).PadLeft(15);

            while (strValue.Length < start + 15)
            {
                strValue += " ";
            }
            strValue = strValue.Substring(0, start) + panel + strValue.Substring(start + 15);
            return strValue;
        }
        /// <summary>
        /// Reads the slot, adds amount and writes it back, so a slot beyond the string's end counts
        /// as zero.
        /// </summary>
        public static String IncreaseMonthlySum(String strValue, int monthIndex, decimal amount, int decimals)
        {
            if (monthIndex < 0 || monthIndex >= 24) { throw new Exception("RecordBase: GetW()/PutW() have zero based month indices"); }
            decimal curransum = GetMonthlySum(strValue, monthIndex);
            curransum += amount;
            return SetMonthlySum(strValue, monthIndex, curransum, decimals);
        }
        /// <summary>
        /// A start at or past the end gives an empty string and a length running past the end gives
        /// the rest, so ("abcdef", 4, 10) returns "ef".
        /// </summary>
        public static string SubStr(this Object anything, int start_zero_based, int len)
        {
            String str = Cv.ToString(anything);
            if (start_zero_based >= str.Length) { return String.Empty; }
            if (str.Length - start_zero_based < len) { return str.Substring(start_zero_based); }
            return str.Substring(start_zero_based, len);
        }
        /// <summary>
        /// Overwrites a fixed-width field: the base is space-padded to reach start, new_content is
        /// padded or cut to exactly len, and text after the field is kept; ("abc", "XY", 5, 3)
        /// gives "abc  XY ".
        /// </summary>
        public static string SetSubStr(object anything, string new_content, int start_zero_based, int len)
        {
            String str = Cv.ToString(anything);
            if (str.Length < start_zero_based) { str = str.PadRight(start_zero_based); }
            if (new_content.Length < len) { new_content = new_content.PadRight(len); }
            else if (new_content.Length > len) { new_content = new_content.Substring(0, len); }
            str = SubStr(str, 0, start_zero_based) + new_content + SubStr(str, start_zero_based + len, Int32.MaxValue);
            return str;
        }
        public static string PadRight(String str, int len, char padding = ' ')
        {
            if (str.Length < len) { return str.PadRight(len, padding); }
            if (str.Length > len) { return str.Substring(0, len); }
            return str;
        }
        /// <summary>
        /// When too long, keeps the rightmost len characters, so ("12345", 3) returns "345".
        /// </summary>
        public static string PadLeft(String str, int len, char padding = ' ')
        {
            if (str.Length < len) { return str.PadLeft(len, padding); }
            if (str.Length > len) { return str.Substring(str.Length - len, len); }
            return str;
        }
        /// <summary>
        /// Left-pads to (width + length) / 2 and then right-pads to width, putting any odd space on
        /// the right: "ab" in width 6 gives "  ab  ", in width 5 " ab  "; text at least width long
        /// is unchanged.
        /// </summary>
        public static string PadCenter(String center, int width)  
        {  
            int spaces = width + center.Length;            
            return center.PadLeft(spaces / 2).PadRight(width);  
        }

        public static bool Yes(this object anything) { return Yes(Cv.ToString(anything)); }
        public static bool Yes(this object anything, int start_zero_based) { return Yes(Cv.ToString(anything), start_zero_based); }
        public static bool Yes(this string anything) { return Yes(anything, 0); }
        public static bool Yes(this string anything, int start_zero_based) { return CharClass(anything, start_zero_based, "NnΝν"); }
        
        public static int Sign(this object anything) { return Sign(Cv.ToString(anything), 0, 0); }
        public static int Sign(this object anything, int start) { return Sign(Cv.ToString(anything), start, 0); }
        /// <summary>
        /// "+" at start gives 1, "-" gives -1, and anything else, including a start past the end,
        /// gives defaultValue; the object overloads pass 0.
        /// </summary>
        public static int Sign(this string anything, int start, int defaultValue)
        {
            anything = SubStr(anything, start, 1);
            if (anything != null && anything.Length == 1 && anything == "+") { return 1; }
            if (anything != null && anything.Length == 1 && anything == "-") { return -1; }
            return defaultValue;
        }

        public static Boolean CharClass(this object anything, int start_zero_based, String allowedCharacters) { return CharClass(Cv.ToString(anything), start_zero_based, allowedCharacters); }
        public static Boolean CharClass(this object anything, String allowedCharacters) { return CharClass(Cv.ToString(anything), 0, allowedCharacters); }
        public static Boolean CharClass(this String str, String allowedCharacters) { return CharClass(str, 0, allowedCharacters); }
        /// <summary>
        /// True when the character at start_zero_based equals any allowed character; a null or
        /// empty list, or a position past the end, gives false.
        /// </summary>
        public static Boolean CharClass(this String str, int start_zero_based, String allowedCharacters)
        {
            if (allowedCharacters == null || allowedCharacters.Length == 0) { return false; }
            string charcheck = SubStr(str, start_zero_based, 1);
            if (charcheck.Length == 0) { return false; }
            foreach (char c in allowedCharacters)
            {
                if (charcheck[0] == c) { return true; }
            }
            return false;
        }
        /// <summary>
        /// The absolute value is split at its separator into integer and decimal digits; negatives
        /// get a minus word, others a single space that the final Trim removes. With euros the
        /// decimals are cut to two digits and read as cents, so .5 becomes "50", padded to "050"
        /// and read as fifty; otherwise they are read as tenths, hundredths or thousandths.
        /// </summary>
        public static string GetOlografos(decimal amount, bool female_gender, bool euros)
        {
            string str_val = Cv.ToString(Math.Abs(amount));
            // Either separator is accepted, though Cv.ToString writes ".".
            int dot_idx = str_val.IndexOfAny(new char[] { '.', ',' });
            string int_part, dec_part;
            if (dot_idx == -1) { int_part = str_val; dec_part = String.Empty; }
            else
            {
                int_part = str_val.Substring(0, dot_idx);
                dec_part = str_val.Substring(dot_idx + 1);
            }
            string res = amount < 0 ? "Μείον " : " ";
            res += ologr_GetIntegerString(int_part, female_gender);
            if (euros) { res += "Ευρώ "; }
            if (dec_part.Length > 0)
            {
                res += "και ";
                if (euros)
                {
                    dec_part = SubStr(dec_part, 0, 2);
                    dec_part = dec_part.PadRight(2, '0').PadLeft(3, '0');
                    res += ologr_Get3DigitsString(dec_part, female_gender);
                    res += "Λεπτά ";
                }
                else { res += ologr_GetDecimalString(dec_part, female_gender); }
            }
            return res.Trim();
        }
        /// <summary>
        /// int_part should be true integer part (no more no less)
        /// </summary>
        private static string ologr_GetIntegerString(string int_part, bool female)
        {
            string[] triplets = new string[4];
            int_part = int_part.Trim().PadLeft(12, '0');
            triplets[0] = int_part.Substring(0, 3);
            triplets[1] = int_part.Substring(3, 3);
            triplets[2] = int_part.Substring(6, 3);
            triplets[3] = int_part.Substring(9, 3);
            string res = String.Empty;
            int n = 0;
            n = Cv.ToInteger(triplets[0]);
            if (n != 0)
            {
                res += ologr_Get3DigitsString(triplets[0], false);
                res += (n == 1) ? "Δισεκατομμύριο " : "Δισεκατομμύρια ";
            }
            n = Cv.ToInteger(triplets[1]);
            if (n != 0) 
            { 
                res += ologr_Get3DigitsString(triplets[1], false);
                res += (n == 1) ? "Εκατομμύριο " : "Εκατομμύρια ";
            }
            n = Cv.ToInteger(triplets[2]);
            if (n != 0)
            {
                if (n == 1) { res += female ? "Χίλιες " : "Χίλια "; }
                else 
                {
                    res += ologr_Get3DigitsString(triplets[2], true);
                    res += "Χιλιάδες ";
                }
            }
            res += ologr_Get3DigitsString(triplets[3], female);
            if (res.Trim().Length == 0) { res = "Μηδέν "; }
            return res;
        }
        /// <summary>
        /// dec_part should have is a true string of decimal digits
        /// dec_part = 015     means .015 == 15 thousands == Χιλιοστά
        /// dec_part = 5       means .5   == 5 tenths      == Δέκατα
        /// </summary>
        private static string ologr_GetDecimalString(string dec_part, bool female)
        {
            dec_part = dec_part.Trim().TrimEnd('0');
            int dec_num = Cv.ToInteger(dec_part);
            if (dec_num == 0) { return " "; }
            string res = ologr_Get3DigitsString(dec_part, female);
            if (dec_part.Length == 3) { res += (dec_num == 1) ? "Χιλιοστό " : "Χιλιοστά "; }
            else if (dec_part.Length == 2) { res += (dec_num == 1) ? "Εκατοστό " : "Εκατοστά "; }
            else if (dec_part.Length == 1) { res += (dec_num == 1) ? "Δέκατο " : "Δέκατα "; }
            return res;
        }
        /// <summary>
        /// s3digits is a string containing only 3 digits (pad with 0's if necessary)
        /// and is no greater than 999
        /// </summary>
        private static string ologr_Get3DigitsString(string s3digits, bool female)
        {
            string res = String.Empty;
            s3digits = s3digits.PadLeft(3, '0');
            if (s3digits == "100") { return "Εκατό "; }
            if (s3digits == "000") { return " "; }
            switch (s3digits[0])
            {
                case '1': res += "Εκατόν "; break;
                case '2': res += "Διακόσι" + (female ? "ες " : "α "); break;
                case '3': res += "Τριακόσι" + (female ? "ες " : "α "); break;
                case '4': res += "Τετρακόσι" + (female ? "ες " : "α "); break;
                case '5': res += "Πεντακόσι" + (female ? "ες " : "α "); break;
                case '6': res += "Εξακόσι" + (female ? "ες " : "α "); break;
                case '7': res += "Επτακόσι" + (female ? "ες " : "α "); break;
                case '8': res += "Οκτακόσι" + (female ? "ες " : "α "); break;
                case '9': res += "Εννιακόσι" + (female ? "ες " : "α "); break;
            }
            if (s3digits.Substring(1, 2) == "11") { return res + "Έντεκα "; }
            if (s3digits.Substring(1, 2) == "12") { return res + "Δώδεκα "; }
            switch (s3digits[1]) 
            {
                case '1': res += "Δέκα "; break;
                case '2': res += "Είκοσι "; break;
                case '3': res += "Τριάντα "; break;
                case '4': res += "Σαράντα "; break;
                case '5': res += "Πενήντα "; break;
                case '6': res += "Εξήντα "; break;
                case '7': res += "Εβδομήντα "; break;
                case '8': res += "Ογδόντα "; break;
                case '9': res += "Ενενήντα "; break;
            }
            switch (s3digits[2]) 
            {
                case '1': res += (female ? "Μία " : "Ένα "); break;
                case '2': res += "Δύο "; break;
                case '3': res += (female ? "Τρεις " : "Τρία "); break;
                case '4': res += (female ? "Τέσσερις " : "Τέσσερα "); break;
                case '5': res += "Πέντε "; break;
                case '6': res += "Έξι "; break;
                case '7': res += "Επτά "; break;
                case '8': res += "Οκτώ "; break;
                case '9': res += "Εννιά "; break;
            }
            return res;
        }

        /// <summary>
        /// Checks the last digit of an 8- or 9-digit afm: the preceding digits are weighted by
        /// descending powers of two ending at 2, the total is taken modulo 11 and a remainder of 10
        /// counts as 0. Example: 123456789 sums to 1004, remainder 3, not 9, so it fails.
        /// </summary>
        public static bool IsAfmValid(string afm, string afm_country = null)
        {
            // Empty input and any country other than gr, ignoring case, pass unchecked; spaces are
            // trimmed before the length test.
            if (afm == null || afm.Length == 0) { return true; }
            if (afm_country != null && afm_country.Length > 0 && afm_country.ToLower() != "gr") { return true; }
            afm = afm.Trim();
            if (afm.Length < 8 || afm.Length > 9) { return false; }

            int afm8b, afm7b, afm6b, afm5b, afm4b, afm3b, afm2b, total, last = 0;
            if (afm.Length > 8) // 9-digit afm
            {
                int afm9b = Cv.ToInteger(SubStr(afm, 0, 1)) * 256;
                afm8b = Cv.ToInteger(SubStr(afm, 1, 1)) * 128;
                afm7b = Cv.ToInteger(SubStr(afm, 2, 1)) * 64;
                afm6b = Cv.ToInteger(SubStr(afm, 3, 1)) * 32;
                afm5b = Cv.ToInteger(SubStr(afm, 4, 1)) * 16;
                afm4b = Cv.ToInteger(SubStr(afm, 5, 1)) * 8;
                afm3b = Cv.ToInteger(SubStr(afm, 6, 1)) * 4;
                afm2b = Cv.ToInteger(SubStr(afm, 7, 1)) * 2;

                total = afm9b + afm8b + afm7b + afm6b + afm5b + afm4b + afm3b + afm2b;
                last = 8;
            }
            else // 8-digit afm
            {
                int afm8b7b = Cv.ToInteger(SubStr(afm, 0, 1)) * 128;
                afm6b = Cv.ToInteger(SubStr(afm, 1, 1)) * 64;
                afm5b = Cv.ToInteger(SubStr(afm, 2, 1)) * 32;
                afm4b = Cv.ToInteger(SubStr(afm, 3, 1)) * 16;
                afm3b = Cv.ToInteger(SubStr(afm, 4, 1)) * 8;
                afm2b = Cv.ToInteger(SubStr(afm, 5, 1)) * 4;
                int afm1b = Cv.ToInteger(SubStr(afm, 6, 1)) * 2;

                total = afm8b7b + afm6b + afm5b + afm4b + afm3b + afm2b + afm1b;
                last = 7;
            }

            int iDivide = total / 11;
            int iRest = total - (iDivide * 11);
            iRest = (iRest == 10 ? 0 : iRest);
            return Cv.ToInteger(SubStr(afm, last, 1)) == iRest;
        }

        /// <summary>
        /// Up to 1024 bytes shows "1 KB", under 10 KB one decimal, under 1 MB whole KB rounded up,
        /// under 10 MB one decimal in MB, beyond that whole MB rounded up; 20000 bytes is 19.53 KB,
        /// shown as 20 KB.
        /// </summary>
        public static string UserFriendlySize(long fileSize)
        {
            if (fileSize <= 0) { return "0"; }
            if (fileSize <= 1024) { return "1 KB"; }
            if (fileSize < 10240) { return Cv.ToString(fileSize / 1024M, 1) + " KB"; }
            if (fileSize < 1048576) { return Cv.ToString(Math.Ceiling(fileSize / 1024M), 0) + " KB"; }
            if (fileSize < 10485760) { return Cv.ToString(fileSize / 1048576M, 1) + " MB"; }
            return Cv.ToString(Math.Ceiling(fileSize / 1048576M), 0) + " MB";
        }

        /// <summary>
        /// Two lowercase hex digits per byte, so {0x0A, 0xFF} gives "0aff".
        /// </summary>
        public static string BinToHex(byte[] buffer)
        {
            var sb = new StringBuilder(buffer.Length * 2);

            foreach (byte b in buffer)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Each character pair is parsed as a hex byte, so "0aff" gives {10, 255}; an odd length
        /// throws, and a non-hex pair makes byte.Parse throw a FormatException.
        /// </summary>
        public static byte[] HexToBin(string hex)
        {
            if (hex.Length % 2 == 1) { throw new Exception("HexToBin: was expecting an even length string, not " + hex.Length); }

            var buffer = new byte[hex.Length / 2];
            for (int i = 0; i < hex.Length; i += 2)
            {
                buffer[i / 2] = byte.Parse(hex.Substring(i, 2), System.Globalization.NumberStyles.HexNumber);
            }
            return buffer;
        }

        /// <summary>
        /// Notes are four 68-character lines; the slot at line_num * 68 is returned trimmed at the
        /// end, or the shorter remainder, or empty when the text ends before the slot.
        /// </summary>
        public static string GetNote(string notes, int line_num)
        {
            if (line_num < 0 || line_num >= 4) { throw new Exception("GetNote()/PutNote() have zero based line numbers"); }
            int start = line_num * 68;
            if (notes.Length < start) { return String.Empty; }
            return notes.Substring(start, Math.Min(68, notes.Length - start)).TrimEnd();
        }
        /// <summary>
        /// Space-pads until the slot exists, then replaces it with value right-padded to 68 and
        /// keeps the text around it.
        /// </summary>
        public static string PutNote(string notes, int line_num, string value)
        {
            if (line_num < 0 || line_num >= 4) { throw new Exception("GetNote()/PutNote() have zero based line numbers"); }
            int start = line_num * 68;
            while (notes.Length < start + 68)
            {
                notes += " ";
            }
            notes = notes.Substring(0, start) + value.PadRight(68) + notes.Substring(start + 68);
            return notes;
        }

        /// <summary>
        /// Maps each Greek letter to a Latin capital by its position in two parallel strings, with
        /// accented and diaeresis forms mapped like their plain letters; other characters pass
        /// through, so "Αθήνα" becomes "AUHNA".
        /// </summary>
        public static string KeyboardNeutral(string str)
        {
            string greek =   "αβγδεζηθικλμνξοπρστυφχψω ΑΒΓΔΕΖΗΘΙΚΛΜΝΞΟΠΡΣΤΥΦΧΨΩ ς έΈ ύΎϋΫ ίϊΊΪ όΌ άΆ ήΉ ώΏ";
            string english = "ABGDEZHUIKLMNJOPRSTYFXCV ABGDEZHUIKLMNJOPRSTYFXCV S EE YYYY IIII OO AA HH VV";
            StringBuilder sb = new StringBuilder(str.Length);
            foreach (char c in str)
            {
                if (!Char.IsLetter(c)) { sb.Append(c); continue; }
                int idx = greek.IndexOf(c);
                if (idx == -1) { sb.Append(c); continue; }
                sb.Append(english[idx]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Adds each public field with its name and its Description text, or the name when there is
        /// none; the value__ backing field is skipped.
        /// </summary>
        public static QuarofenDropDownListOptions GetEnumOptions(Type enumType)
        {
            QuarofenDropDownListOptions ret = new QuarofenDropDownListOptions();
            MemberInfo[] props = enumType.GetMembers();
            foreach (MemberInfo prop in props)
            {
                if (prop.Name == "value__" || prop.MemberType != MemberTypes.Field) { continue; }
                string name = prop.Name;
                string descr = prop.Name;
                DescriptionAttribute attr = (DescriptionAttribute)System.Attribute.GetCustomAttribute(prop, typeof(DescriptionAttribute));
                if (attr != null) { descr = attr.Description; }
                ret.Add(name, descr);
            }
            return ret;
        }
        public static List<String> GetEnumDescriptions(Type enumType)
        {
            List<String> ret = new List<String>();
            MemberInfo[] props = enumType.GetMembers();
            foreach (MemberInfo prop in props)
            {
                if (prop.Name == "value__" || prop.MemberType != MemberTypes.Field) { continue; }
                string descr = prop.Name;
                DescriptionAttribute attr = (DescriptionAttribute)System.Attribute.GetCustomAttribute(prop, typeof(DescriptionAttribute));
                if (attr != null) { descr = attr.Description; }
                ret.Add(descr);
            }
            return ret;
        }

        /// <summary>
        /// Finds the field named by value.ToString() and returns its first Description text, or
        /// that name.
        /// </summary>
        public static String GetEnumDescription(Enum value)
        {
            object[] attributes = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes.Length > 0 ? ((DescriptionAttribute)attributes[0]).Description : value.ToString();
        }

        /// <summary>
        /// The first pass matches Description texts only, so a description wins over a field name
        /// with the same text; the second also accepts names. No match returns defaultValue, and a
        /// non-enum T throws ArgumentException.
        /// </summary>
        public static T GetEnumValue<T>(this string description, T defaultValue)
        {
            Type type = typeof(T);
            if (!type.IsEnum) { throw new ArgumentException(); }
            FieldInfo[] fields = type.GetFields();
            foreach (var field in fields)
            {
                object[] attribs = field.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attribs.Length > 0 && ((DescriptionAttribute)attribs[0]).Description == description) { return (T)field.GetRawConstantValue(); }
            }
            foreach (var field in fields)
            {
                if (field.Name == description) { return (T)field.GetRawConstantValue(); }
                object[] attribs = field.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attribs.Length > 0 && ((DescriptionAttribute)attribs[0]).Description == description) { return (T)field.GetRawConstantValue(); }
            }
            return defaultValue;
        }

        /// <summary>
        /// Trims each piece and skips blank ones, so " a, ,b " gives ["a", "b"]; null or empty
        /// input gives an empty list.
        /// </summary>
        public static ICollection<string> CommaStringToList(string compoundString)
        {
            ICollection<String> ret = new List<String>();
            if (compoundString != null && compoundString.Length > 0)
            {
                foreach (string item in compoundString.Split(','))
                {
                    if (item.Trim().Length > 0) { ret.Add(item.Trim()); }
                }
            }
            return ret;
        }
        /// <summary>
        /// Trims inside a copied array, leaving the list itself untouched, and joins with comma and
        /// space.
        /// </summary>
        public static string ListToCommaString(ICollection<string> list)
        {
            string[] arr = list.ToArray();
            for (int i = 0; i < arr.Length; i++) { arr[i] = arr[i].Trim(); }
            return string.Join(", ", arr);
        }

        public static string Space(int length)
        {
            return new string(' ', length);
        }
    }
}

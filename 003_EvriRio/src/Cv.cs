using System;
using System.Drawing;
using System.Globalization;
using System.Text;

namespace EvriRio
{
    /// <summary>
    /// Tolerant conversions between the values that models, records and controls carry. They
    /// never throw: null, DBNull and text that does not parse give the empty value of the type
    /// (0, false, DateTime.MinValue, the empty string).
    /// Numbers are written with "." as the decimal point and no grouping, whatever the current
    /// culture, and read back with either "." or "," as the decimal point. Dates are shown as
    /// "dd-MM-yy", DateTime.MinValue being the empty date, and stored in SQL as "yyyy-MM-dd".
    /// </summary>
    public static class Cv
    {
        static readonly CultureInfo invariant = CultureInfo.InvariantCulture;

        /* ======== to string ======== */

        /// <summary>
        /// null and DBNull give an empty string; dates and numbers get the same text as their own
        /// overloads.
        /// </summary>
        public static string ToString(object o)
        {
            if (o == null || o is DBNull) return string.Empty;
            if (o is string) return (string)o;
            if (o is DateTime) return ToString((DateTime)o);
            if (o is decimal) return ToString((decimal)o, -1);
            if (o is byte[]) return Encoding.UTF8.GetString((byte[])o);
            return Convert.ToString(o, invariant);
        }

        /// <summary>
        /// DateTime.MinValue is the empty date and gives an empty string; any other date gives
        /// "dd-MM-yy", for example 05-03-24.
        /// </summary>
        public static string ToString(DateTime dt)
        {
            if (dt == DateTime.MinValue) return string.Empty;
            return dt.ToString("dd-MM-yy", invariant);
        }

        /// <summary>
        /// "." as the decimal point, no grouping. A negative decimals gives the digits the value
        /// needs (12.50 gives "12.5"); otherwise the value is rounded (.5 away from zero) to exactly that many decimals, so 3
        /// with 2 decimals gives "3.00".
        /// </summary>
        public static string ToString(decimal d, int decimals)
        {
            return ToString(d, decimals, string.Empty, ".");
        }

        /// <summary>
        /// Like ToString(decimal, int) with the given thousands separator (empty for none) and
        /// decimal point: 1234567.5 with 2, " " and "." gives "1 234 567.50".
        /// </summary>
        public static string ToString(decimal d, int decimals, string thousandsSeparator, string decimalSeparator)
        {
            NumberFormatInfo nf = (NumberFormatInfo)invariant.NumberFormat.Clone();
            nf.NumberDecimalSeparator = decimalSeparator ?? string.Empty;
            nf.NumberGroupSeparator = thousandsSeparator ?? string.Empty;
            nf.NumberGroupSizes = new int[] { 3 };
            nf.NegativeSign = "-";

            if (decimals < 0)
            {
                // The digits the value needs, without trailing zeros: 12.50 gives "12.5", 100.00
                // gives "100".
                d = d / 1.000000000000000000000000000000000m;
                if (string.IsNullOrEmpty(thousandsSeparator))
                    return d.ToString(nf);
                int scale = (decimal.GetBits(d)[3] >> 16) & 0xFF;
                return d.ToString("N" + scale, nf);
            }

            d = decimal.Round(d, decimals, MidpointRounding.AwayFromZero);
            return d.ToString("N" + decimals, nf);
        }

        /* ======== to numbers ======== */

        /// <summary>
        /// Numbers convert directly and bools give 1 or 0. Text is read as far as it makes a
        /// number: "12,50" and "12.50" both give 12.5, "1.234,56" gives 1234.56, "11) unsigned"
        /// gives 11 and "abc" gives 0.
        /// </summary>
        public static decimal ToDecimal(object o)
        {
            if (o == null || o is DBNull) return decimal.Zero;
            if (o is decimal) return (decimal)o;
            if (o is string) return parseDecimal((string)o);
            if (o is bool) return (bool)o ? decimal.One : decimal.Zero;
            if (o is DateTime || o is char) return parseDecimal(ToString(o));
            try
            {
                return Convert.ToDecimal(o, invariant);
            }
            catch
            {
                return parseDecimal(ToString(o));
            }
        }

        /// <summary>
        /// The value as ToDecimal reads it, with any fraction dropped: 2.7 gives 2, -2.7 gives -2.
        /// A value beyond the int range gives 0.
        /// </summary>
        public static int ToInteger(this object o)
        {
            if (o is int) return (int)o;
            decimal d = decimal.Truncate(ToDecimal(o));
            if (d > int.MaxValue || d < int.MinValue) return 0;
            return (int)d;
        }

        static decimal parseDecimal(string s)
        {
            if (s == null) return decimal.Zero;
            s = s.Trim().Replace(" ", string.Empty);
            if (s.Length == 0) return decimal.Zero;

            // The separator that comes last is the decimal point, the other one groups thousands.
            // A separator that shows more than once, and no other, only groups: "1.234.567".
            int lastDot = s.LastIndexOf('.');
            int lastComma = s.LastIndexOf(',');
            if (lastDot != -1 || lastComma != -1)
            {
                char point = lastDot > lastComma ? '.' : ',';
                char group = point == '.' ? ',' : '.';
                if (s.IndexOf(group) == -1 && s.IndexOf(point) != s.LastIndexOf(point))
                {
                    group = point;
                    point = '\0';
                }
                s = s.Replace(group.ToString(), string.Empty);
                if (point != '\0') s = s.Replace(point, '.');
            }

            // Exponent forms such as "1E-05", as a double may be written.
            double dbl;
            if (s.IndexOfAny(new char[] { 'E', 'e' }) != -1 && double.TryParse(s, NumberStyles.Float, invariant, out dbl))
            {
                try { return Convert.ToDecimal(dbl); }
                catch { return decimal.Zero; }
            }

            // The longest leading part that is a number: sign, digits, one point, digits.
            int i = 0;
            if (i < s.Length && (s[i] == '-' || s[i] == '+')) i++;
            int digitsStart = i;
            while (i < s.Length && char.IsDigit(s[i])) i++;
            if (i < s.Length && s[i] == '.')
            {
                i++;
                while (i < s.Length && char.IsDigit(s[i])) i++;
            }
            string number = s.Substring(0, i);

            decimal result;
            if (i > digitsStart && decimal.TryParse(number, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, invariant, out result))
                return result;
            return decimal.Zero;
        }

        /* ======== to bool ======== */

        /// <summary>
        /// Numbers are true when not zero. Text is true for "true", a non-zero number, or a first
        /// character that says yes (N/Ν for Ναι, Y, T), so "Ναι" and "1" give true while "",
        /// "Όχι", "0" and "false" give false.
        /// </summary>
        public static bool ToBool(object o)
        {
            if (o == null || o is DBNull) return false;
            if (o is bool) return (bool)o;
            if (o is string)
            {
                string s = ((string)o).Trim();
                if (s.Length == 0) return false;
                bool b;
                if (bool.TryParse(s, out b)) return b;
                if (char.IsDigit(s[0]) || s[0] == '-' || s[0] == '+' || s[0] == '.' || s[0] == ',')
                    return parseDecimal(s) != decimal.Zero;
                return QuarofenStr.CharClass(s, 0, "NnΝνYyTt");
            }
            if (o is DateTime) return (DateTime)o != DateTime.MinValue;
            if (o is char) return ToBool(o.ToString());
            try
            {
                return Convert.ToDecimal(o, invariant) != decimal.Zero;
            }
            catch
            {
                return ToBool(ToString(o));
            }
        }

        /* ======== dates ======== */

        /// <summary>
        /// DateTime values pass unchanged. Text is read day, month, year ("5-3-24", "05/03/2024",
        /// "5.3", "050324"), or year first when the first part has four digits ("2024-03-05", the
        /// SQL form). Missing parts come from today; two-digit years below 70 fall in the 2000s,
        /// the rest in the 1900s. Anything that is not a real date gives DateTime.MinValue.
        /// </summary>
        public static DateTime ToDateTime(object o)
        {
            if (o == null || o is DBNull) return DateTime.MinValue;
            if (o is DateTime) return (DateTime)o;
            if (o is string) return parseDate((string)o);
            try
            {
                return Convert.ToDateTime(o, invariant);
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        static DateTime parseDate(string s)
        {
            if (s == null) return DateTime.MinValue;
            s = s.Trim();
            if (s.Length == 0 || s.StartsWith("0000-00-00")) return DateTime.MinValue;

            // A time may follow the date after a space: "05-03-2024 10:30:00".
            string timePart = string.Empty;
            int space = s.IndexOf(' ');
            if (space != -1 && s.IndexOf(':', space) != -1)
            {
                timePart = s.Substring(space + 1).Trim();
                s = s.Substring(0, space);
            }

            try
            {
                DateTime today = DateTime.Today;
                int d, m, y;
                string[] parts = s.Split(new char[] { '-', '/', '.', ' ', '\\' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string p in parts)
                    foreach (char c in p)
                        if (!char.IsDigit(c)) return DateTime.MinValue;

                if (parts.Length == 1)
                {
                    // No separators: "05" is a day of this month, "0503" a day and month of this
                    // year, "050324" and "05032024" a full date.
                    string t = parts[0];
                    if (t.Length <= 2) { d = int.Parse(t); m = today.Month; y = today.Year; }
                    else if (t.Length == 4) { d = int.Parse(t.Substring(0, 2)); m = int.Parse(t.Substring(2, 2)); y = today.Year; }
                    else if (t.Length == 6 || t.Length == 8) { d = int.Parse(t.Substring(0, 2)); m = int.Parse(t.Substring(2, 2)); y = int.Parse(t.Substring(4)); }
                    else return DateTime.MinValue;
                }
                else if (parts.Length == 2)
                {
                    d = int.Parse(parts[0]); m = int.Parse(parts[1]); y = today.Year;
                }
                else if (parts.Length == 3)
                {
                    if (parts[0].Length == 4) { y = int.Parse(parts[0]); m = int.Parse(parts[1]); d = int.Parse(parts[2]); }
                    else { d = int.Parse(parts[0]); m = int.Parse(parts[1]); y = int.Parse(parts[2]); }
                }
                else
                    return DateTime.MinValue;

                if (y < 70) y += 2000;
                else if (y < 100) y += 1900;

                DateTime result = new DateTime(y, m, d);

                if (timePart.Length > 0)
                {
                    TimeSpan time;
                    if (TimeSpan.TryParse(timePart, invariant, out time) && time >= TimeSpan.Zero && time.TotalDays < 1)
                        result = result.Add(time);
                }
                return result;
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Reads the SQL form "yyyy-MM-dd" (a time after it is ignored). "0000-00-00", empty text
        /// and anything unreadable give DateTime.MinValue.
        /// </summary>
        public static DateTime FromSqlDate(string sqlDate)
        {
            if (sqlDate == null) return DateTime.MinValue;
            sqlDate = sqlDate.Trim();
            if (sqlDate.Length > 10) sqlDate = sqlDate.Substring(0, 10);
            DateTime result;
            if (DateTime.TryParseExact(sqlDate, new string[] { "yyyy-MM-dd", "yyyy-M-d" }, invariant, DateTimeStyles.None, out result))
                return result;
            return DateTime.MinValue;
        }

        /// <summary>
        /// The SQL form "yyyy-MM-dd"; DateTime.MinValue is written as the zero date "0000-00-00",
        /// the same as the drivers' FormatDate and FromSqlDate read back.
        /// </summary>
        public static string ToSqlDate(this DateTime date)
        {
            if (date == DateTime.MinValue) return "0000-00-00";
            return date.ToString("yyyy-MM-dd", invariant);
        }

        /* ======== enums ======== */

        /// <summary>
        /// The enum member named by the text (its name, description or UiInfo code, as
        /// UiInfoManager.StringToEnum reads them); empty or unknown text gives defaultValue.
        /// </summary>
        public static Enum ToEnum(Type enumType, string value, Enum defaultValue)
        {
            if (value == null || value.Length == 0) return defaultValue;
            return UiInfoManager.StringToEnum(enumType, value, defaultValue);
        }

        /* ======== hex ======== */

        /// <summary>
        /// Two hex digits per byte, as QuarofenStr.HexToBin reads them.
        /// </summary>
        public static byte[] HexStringToBytes(string hex)
        {
            if (hex == null || hex.Length == 0) return new byte[0];
            return QuarofenStr.HexToBin(hex);
        }

        /// <summary>
        /// Two lower-case hex digits per byte, as QuarofenStr.BinToHex writes them.
        /// </summary>
        public static string BytesToHexString(byte[] bytes)
        {
            if (bytes == null) return string.Empty;
            return QuarofenStr.BinToHex(bytes);
        }

        /// <summary>
        /// "RRGGBB", for example "FF0000" is red. Text that is not six hex digits gives black.
        /// </summary>
        public static Color HexToColor(string hex)
        {
            if (hex == null || hex.Length != 6) return Color.Black;
            try
            {
                byte[] rgb = QuarofenStr.HexToBin(hex);
                return Color.FromArgb(rgb[0], rgb[1], rgb[2]);
            }
            catch
            {
                return Color.Black;
            }
        }
    }
}

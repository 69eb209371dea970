using System;

namespace EvriRio {
    /// <summary>
    /// This is a helper class for years, to easy the pain of formatting years.
    /// </summary>
    public class Year : IComparable {
        public static Year Current {
            get {
                return new Year(DateTime.Today);
            }
        }

        /// <summary>
        /// -1 means no year.
        /// </summary>
        private int year2digits = -1; // 02, 03, ..., 99, 00, 01

        /// <summary>
        /// Constructor. Accepts 2-digit, 4-digit and null inputs.
        /// </summary>
        /// <param name="year"></param>
        public Year(string year = null) {
            if (year == null) {
                year2digits = -1;
                return;
            }
            if (year.Length == 0) {
                year2digits = -1;
                return;
            }
            // Digits are not checked here. A string of any other length, such as "123", leaves the
            // year empty.
            if (year.Length == 2) {
                year2digits = Cv.ToInteger(year);
                return;
            }
            if (year.Length == 4) {
                year2digits = Cv.ToInteger(year.Substring(2));
                return;
            }
        }

        /// <summary>
        /// Constructor. Accepts 2 and 4 digit inputs.
        /// </summary>
        /// <param name="year"></param>
        public Year(int year) {
            // 2000 through 2099
            if (year > 100) {
                // The remainder keeps only the last two digits, so 2024 gives 24. Exactly 100 is
                // not above 100 and is stored as 100, which later reads as 2100.
                year2digits = year % 100;
                return;
            }

            // from 01 to 99 (including 00)
            year2digits = year;
            return;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="datetime"></param>
        public Year(DateTime datetime) {
            // DateTime.MinValue is the "no date" marker and yields an empty year.
            if (datetime == DateTime.MinValue) {
                year2digits = -1;
                return;
            }
            year2digits = datetime.Year % 100;
        }

        public bool Empty {
            get { return year2digits == -1; }
        }

        /// <summary>
        /// Without the 20 at the start.
        /// </summary>
        /// <returns></returns>
        public int ToInteger() {
            return year2digits;
        }

        /// <summary>
        /// With the 20 at the start.
        /// </summary>
        /// <returns></returns>
        public int ToInteger(bool fourDigits) {
            // The flag is ignored. An empty year gives 1999, and FirstDate, GetStartOfYear and
            // similar members then fall in 1999.
            return 2000 + year2digits;
        }

        /// <summary>
        /// Without the 20 at the beginning.
        /// This is useful for data directories and filenames.
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            // An empty year prints as "-1", because padding does not add to a string that is
            // already two characters long.
            return year2digits.ToString().PadLeft(2, '0');
        }

        /// <summary>
        /// With the 20 at the beginning.
        /// </summary>
        /// <returns></returns>
        public string ToString(bool fourDigits) {
            return "20" + this.ToString();
        }

        /// <summary>
        /// "20"+2-digits
        /// </summary>
        public DateTime FirstDate {
            get {
                return new DateTime(this.ToInteger(true), 1, 1);
            }
        }

        /// <summary>
        /// "20"+2-digits
        /// </summary>
        public DateTime LastDate {
            get {
                return new DateTime(this.ToInteger(true), 12, 31);
            }
        }

        /// <summary>
        /// Next year.
        /// If this year is "99", the next one is "00"
        /// </summary>
        /// <returns></returns>
        public Year Next() {
            // Wraps 99 to 00. Next() on an empty year gives 00.
            int i = year2digits + 1;
            if (i == 100) i = 0;
            return new Year(i.ToString().PadLeft(2, '0'));
        }

        /// <summary>
        /// Previous year.
        /// If this year is "00", the previous one is "99"
        /// </summary>
        /// <returns></returns>
        public Year Previous() {
            int i = year2digits - 1;
            if (i == -1) i = 99;
            return new Year(i.ToString().PadLeft(2, '0'));
        }

        public Year Clone() {
            return new Year(ToString());
        }

        /// <summary>
        /// Compares against the full four-digit year, so 1924 is never contained in year 24.
        /// </summary>
        public bool Contains(DateTime date) {
            return date.Year == ToInteger(true);
        }

        public string Id {
            get { return year2digits.ToString().PadLeft(2, '0'); }
        }

        public DateTime GetStartOfYear() {
            return new DateTime(this.ToInteger(true), 1, 1);
        }

        public DateTime GetStartOfMonth(int month = -1) {
            if (month == -1) month = DateTime.Today.Month;
            return new DateTime(this.ToInteger(true), month, 1);
        }

        /// <summary>
        /// Moves to the first day of the following month and steps back one day, so the result
        /// follows month length and leap years. For example, month 2 of 2024 gives 29 Feb.
        /// </summary>
        public DateTime GetEndOfMonth(int month = -1) {
            if (month == -1) month = DateTime.Today.Month;
            int year = this.ToInteger(true);
            if (month == 12) {
                year++;
                month = 1;
            } else {
                month++;
            }
            DateTime firstDayOfNextMonth = new DateTime(year, month, 1);
            return firstDayOfNextMonth.AddDays(-1);
        }

        public DateTime GetToday() {
            int day = DateTime.Today.Day;
            int month = DateTime.Today.Month;
            int year = this.ToInteger(true);

            // Today's day and month are moved into this year; 29 Feb becomes 28 Feb in a non-leap
            // year, which would otherwise throw.
            if (month == 2 && day == 29 && !DateTime.IsLeapYear(year)) day = 28;

            return new DateTime(year, month, day);
        }

        public DateTime GetEndOfYear() {
            return new DateTime(this.ToInteger(true), 12, 31);
        }

        #region object members...
        /// <summary>
        /// A non-Year argument compares as equal instead of throwing.
        /// </summary>
        public int CompareTo(object target) {
            Year targetYear = target as Year;
            if (targetYear == null) return 0;
            return this.ToInteger(true).CompareTo(targetYear.ToInteger(true));
        }
        public override bool Equals(object obj) {
            Year targetYear = obj as Year;
            if (!(obj is Year)) return false;
            return this.ToInteger(true) == targetYear.ToInteger(true);
        }
        /// <summary>
        /// Consistent with Equals, since both use the four-digit value.
        /// </summary>
        public override int GetHashCode() {
            return this.ToInteger(true);
        }
        public static bool operator ==(Year a, Year b) {
            if ((object)a == null && (object)b == null) return true;
            if ((object)a == null || (object)b == null) return false;
            if ((object)a == (object)b) return true;
            return a.Equals(b);
        }
        public static bool operator !=(Year a, Year b) {
            return !(a == b);
        }
        #endregion
    }
}

using System;
using System.Globalization;
using System.Threading;
using EvriRio;
using Xunit;

namespace Tests.EvriRio
{
    public class CvTests
    {
        /// <summary>The rules Cv's callers rely on (records, drivers, text boxes, files).</summary>
        [Fact]
        public void ConversionsKeepTheRulesTheirCallersRelyOn()
        {
            // The programs run on Greek Windows, where "," is the culture's decimal point.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("el-GR");
            try { checkRules(); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }

        static void checkRules()
        {
            // null and DBNull are the empty value of each type.
            Assert.Equal("", Cv.ToString((object)DBNull.Value));
            Assert.Equal(0m, Cv.ToDecimal(null));
            Assert.Equal(0, Cv.ToInteger(DBNull.Value));
            Assert.Equal(DateTime.MinValue, Cv.ToDateTime(DBNull.Value));
            Assert.False(Cv.ToBool(DBNull.Value));

            // Decimal text with either point; grouping and trailing words are skipped.
            Assert.Equal(12.5m, Cv.ToDecimal("12,50"));
            Assert.Equal(12.5m, Cv.ToDecimal("12.50"));
            Assert.Equal(1234.56m, Cv.ToDecimal("1.234,56"));
            Assert.Equal(11, Cv.ToInteger("11) unsigned"));
            Assert.Equal(0m, Cv.ToDecimal("abc"));

            // Written with "." and no grouping, rounded half away from zero (Intrastat pads these).
            Assert.Equal("2.68", Cv.ToString(2.675m, 2));
            Assert.Equal("-2.68", Cv.ToString(-2.675m, 2));
            Assert.Equal("1234568", Cv.ToString(1234567.5m, 0));
            Assert.Equal("3.00", Cv.ToString(3m, 2));
            Assert.Equal("12.5", Cv.ToString((object)12.50m));
            Assert.Equal("1 234 567.50", Cv.ToString(1234567.5m, 2, " ", "."));

            // Dates: dd-MM-yy on screen, MinValue the empty date, read back day first.
            var day = new DateTime(2024, 3, 5);
            Assert.Equal("05-03-24", Cv.ToString(day));
            Assert.Equal("", Cv.ToString(DateTime.MinValue));
            Assert.Equal(day, Cv.ToDateTime("05-03-24"));
            Assert.Equal(day, Cv.ToDateTime("5/3/2024"));
            Assert.Equal(DateTime.MinValue, Cv.ToDateTime("31-02-24"));

            // SQL dates, the zero date standing for MinValue both ways.
            Assert.Equal("2024-03-05", Cv.ToSqlDate(day));
            Assert.Equal(day, Cv.FromSqlDate("2024-03-05 00:00:00"));
            Assert.Equal("0000-00-00", Cv.ToSqlDate(DateTime.MinValue));
            Assert.Equal(DateTime.MinValue, Cv.FromSqlDate("0000-00-00"));
        }
    }
}

/*
 * Turns values into the text forms written to an output document and parses those forms back. Each
 * Format method checks its input and throws on values outside the allowed range or shape, and each
 * Parse method mirrors a Format method.
 */
using System;
using EvriRio;
using System.Globalization;

namespace Kepyo.MYF
{
	class TypeFormatter
	{
		public static string FormatAfm(string data)
		{

			if (data == null || data.Length != 9)
				throw new Exception("AFM must be 9 characters long");

			return data;
		}

		public static string FormatDecimal(decimal data)
		{
			if (data == 0M)
				return "0";

			// Whole numbers are written without a decimal part, so -5 gives "-5"; the 16-character
			// limit counts the minus sign.
			if (data == Math.Floor(data))
			{
				string ret = ((long)data).ToString();

				if (ret.Length > 16)
					throw new Exception("Integer number cannot be longer than 16 digits");

				return ret;
			}

			// Non-whole amounts must be unchanged by QuarofenMath.Round(data, 2); more decimals
			// throw.
			if (data != QuarofenMath.Round(data, 2))
				throw new Exception("Amounts should be already rounded to two decimal digits");

			NumberFormatInfo format = new NumberFormatInfo();
			format.NumberDecimalDigits = 2;
			// A comma separator with no grouping gives 1234.56 as "1234,56"; ParseDecimal undoes
			// the comma.
			format.NumberDecimalSeparator = ",";
			format.NumberGroupSeparator = string.Empty;
			format.NumberNegativePattern = 1;

			return data.ToString(format);
		}

		public static string FormatYear(int year)
		{
			if (year < 1900 || year > 2999)
				throw new Exception("Year must be 1900 to 2999");

			return year.ToString();
		}

		public static string FormatMonth(int month)
		{
			if (month < 1 || month > 12)
				throw new Exception("Month must be 1 to 12");

			return month.ToString();
		}

		public static string FormatAction(bool is_replace)
		{
			if (!is_replace)
				return "incremental";

			return "replace";
		}

		public static string FormatNote(bool is_credit)
		{
			if (!is_credit)
				return "normal";

			return "credit";
		}

		public static bool ParseNote(string text)
		{
			// Any text other than exactly "credit", including null, parses as false.
			return text == "credit";
		}

		public static string FormatNonObl(bool is_obliged)
		{
			if (!is_obliged)
				return "0";

			return "1";
		}

		/// <summary>
		/// Any text other than exactly "1" parses as false.
		/// </summary>
		public static bool ParseNonObl(string text)
		{
			return text == "1";
		}

		public static string FormatDate(DateTime date)
		{
			const string format = "yyyy-MM-dd";

			return date.ToString(format);
		}

		public static int ParseInt(string value)
		{
			return Cv.ToInteger(value);
		}

		public static decimal ParseDecimal(string value)
		{
			// Switches the comma from FormatDecimal back to a dot before Cv.ToDecimal; a null
			// value throws here.
			value = value.Replace(",", ".");
			return Cv.ToDecimal(value);
		}

		public static DateTime ParseDate(string value)
		{
			return Cv.FromSqlDate(value);
		}
	}
}

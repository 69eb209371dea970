/*
 * Describes one value's name, caption, type and formatting, and converts between text and that
 * type through Cv. Types other than string, int, long, decimal, DateTime and bool pass through
 * unchanged, so FromString returns the text as it is.
 */
using System;
using System.Windows.Forms;

namespace EvriRio
{
	public class ValueMetaData
	{
		public string Name;
		public string Caption;
		public Type Type;
		public int Length;
		public int Decimals;
		public string DecimalPoint;
		public string ThousandsSeparator;
		public string DateFormat;

		public object FromString (string value)
		{
			if (Type == typeof(string))
				return value;
			else if (Type == typeof(int) || Type == typeof(long))
				return Cv.ToInteger(value);
			else if (Type == typeof(decimal))
				return Cv.ToDecimal(value);
			else if (Type == typeof(DateTime))
				return Cv.ToDateTime(value);
			else if (Type == typeof(bool))
				return Cv.ToBool(value);

			return value;
		}

		public string ToString (object value)
		{
			if (Type == typeof(string))
				return Cv.ToString(value);
			else if (Type == typeof(int) || Type == typeof(long))
				return Cv.ToString(value);
			else if (Type == typeof(decimal))
			{
				// A Decimals of -1 means no fixed number of places; otherwise, for example with
				// Decimals 2, the value is converted to decimal and formatted to two places.
				if (this.Decimals == -1)
					return Cv.ToString(value);
				else
					return Cv.ToString(Cv.ToDecimal(value), this.Decimals);
			}
			else if (Type == typeof(DateTime))
				return Cv.ToString(value);
			else if (Type == typeof(bool))
				return Cv.ToString(value);

			return Cv.ToString(value);
		}
	}
}

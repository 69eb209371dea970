/*
 * Describes one table column (name, caption, type, length and decimals) and converts values for
 * it. It supplies the empty value a record should hold for each type, and renders a value as a SQL
 * literal through a database driver.
 */
using System;

namespace EvriRio
{
    public class Field
    {
        public string Name;
        public string Caption;
        public FieldType Type;
        public int Len;
        public int Decimals;
        public bool SearchAtStartOfFieldOnly;

        /// <summary>
        /// A null or empty name and a zero length are rejected, but a negative length or negative
        /// decimals pass unchecked.
        /// </summary>
        public Field(string name, string caption, FieldType type, int len, int decimals)
        {
            if (name == null || name.Length == 0)
                throw new Exception("FieldInfo: invalid or empty field name");
            if (len == 0)
                throw new Exception("FieldInfo: invalid field length");

            Name = name;
            Caption = caption;
            Type = type;
            Len = len;
            Decimals = decimals;
        }

        public bool IsInteger
        {
            get { return Type == FieldType.Numeric && Decimals == 0; }
        }

        /// <summary>
        /// A Numeric field yields a boxed long 0 when Decimals is 0 and a decimal 0 otherwise, so
        /// Decimals = 2 gives 0m; Blob yields null, and any other type throws.
        /// </summary>
        public object GetCSharpEmptyValue()
        {
            if (Type == FieldType.String)
                return string.Empty;
            if (Type == FieldType.Numeric)
            {
                if (Decimals == 0)
                    return (long)0;
                else
                    return (decimal)0;
            }
            if (Type == FieldType.Date)
                return DateTime.MinValue;
            if (Type == FieldType.Blob)
                return null;
            throw new Exception("FieldInfo: unknown type '" + Type + "'");
        }

        /// <summary>
        /// Blob values are formatted as strings like String ones, and every Numeric value goes
        /// through the decimal formatter even when IsInteger is true.
        /// </summary>
        public string GetSQLiteValue(DAL.DatabaseDriver driver, object o)
        {
            if (Type == FieldType.String || Type == FieldType.Blob)
                return driver.FormatString(Cv.ToString(o));

            if (Type == FieldType.Numeric)
                return driver.FormatDecimal(Cv.ToDecimal(o));

            if (Type == FieldType.Date)
                return driver.FormatDate(Cv.ToDateTime(o));

            throw new Exception("FieldInfo: unknown type '" + Type + "'");
        }
    }
}

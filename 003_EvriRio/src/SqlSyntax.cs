/*
 * Builds fragments of MySQL-style SQL text and reads values from a data reader. The And, Or and
 * Join overloads copy their input into a new list and pass it to implode. implode drops empty
 * entries and glues the rest, adding parentheses for And and Or but not for Join. The In overloads
 * turn a list of strings or integers into an IN (...) clause. GetFieldValue reads one column of
 * the current row, mapping database nulls, zero dates and byte arrays to null, converted dates or
 * UTF-8 text.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Data;

using MySql.Data.MySqlClient;
using MySql.Data.Types;

using EvriRio.DAL;

namespace EvriRio
{
	public class SqlSyntax
	{
        /// <summary>
        /// A name already in backquotes is returned as is, so escaping twice is harmless: "CODE"
        /// and "`CODE`" both give "`CODE`".
        /// </summary>
        public static string EscapeName(string name)
        {
            if (name.StartsWith("`") && name.EndsWith("`"))
                return name;
            else
                return "`" + name + "`";
        }

		public static string And(List<string> conditions)
		{
			// The copy matters because implode removes empty entries from the list it receives;
			// without it the caller's list would lose them.
			List<string> listForSure = new List<string>();
			listForSure.AddRange(conditions);
			return implode(listForSure, " AND ", true);
		}

		public static string And(string condition1, string condition2)
		{
			return implode(new List<string>(new string[] { condition1, condition2 }), " AND ", true);
		}


		public static string Or(List<string> conditions)
		{
			List<string> listForSure = new List<string>();
			listForSure.AddRange(conditions);
			return implode(listForSure, " OR ", true);
		}

		public static string Or(string condition1, string condition2)
		{
			return implode(new List<string>(new string[] { condition1, condition2 }), " OR ", true);
		}

		/// <summary>
		/// Join adds no parentheses, which suits ORDER BY and column lists: Join("A", "B DESC")
		/// gives "A, B DESC".
		/// </summary>
		public static string Join(List<string> conditions)
		{
			List<string> listForSure = new List<string>();
			listForSure.AddRange(conditions);
			return implode(listForSure, ", ", false);
		}

		public static string Join(string condition1, string condition2)
		{
			return implode(new List<string>(new string[] { condition1, condition2 }), ", ", false);
		}

		/// <summary>
		/// Null and empty entries are dropped first, so And("", "x") yields "(x)" and an all-empty
		/// list yields an empty string. With parenthesis set, every entry not already enclosed in
		/// one outer pair of parentheses is wrapped, and the whole is wrapped once more when two or more
		/// remain: And("a=1","b=2") gives "((a=1) AND (b=2))".
		/// </summary>
		static private string implode(List<string> conditions, string glue, bool parenthesis)
		{

			// i steps back after a removal so the entry that shifted into position i is checked
			// too.
			for (int i = 0; i < conditions.Count; i++)
			{
				if (conditions[i] == null || conditions[i].Length == 0)
				{
					conditions.RemoveAt(i);
					i--;
				}
			}

			if (conditions.Count == 0)
				return string.Empty;

			StringBuilder sb = new StringBuilder();

			if (parenthesis && conditions.Count > 1)
				sb.Append( '(' );

			for (int i = 0; i < conditions.Count; i++)
			{
				// An entry counts as wrapped only when its first "(" closes at its last character,
				// so "(a) OR (b)" is wrapped again.
				bool alreadyInParenthesis = isWrapped(conditions[i]);
					
				if (parenthesis && !alreadyInParenthesis )
					sb.Append("(");

				sb.Append( conditions[i] );

                if (parenthesis && !alreadyInParenthesis )
				    sb.Append(")");
					
				if (i < conditions.Count - 1)
					sb.Append(glue);
			}

			if (parenthesis && conditions.Count > 1)
				sb.Append(')');
			
			return sb.ToString();
		}

		static private bool isWrapped(string s)
		{
			if (!s.StartsWith("(") || !s.EndsWith(")"))
				return false;
			int depth = 0;
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '(')
					depth++;
				else if (s[i] == ')')
					depth--;
				// Reaching depth zero before the last character means the first parenthesis closed
				// early; in "(a) OR (b)" this happens at index 2.
				if (depth <= 0 && i < s.Length - 1)
					return false;
			}
			return depth == 0;
		}


		/// <summary>
		/// Each string is quoted by the driver; an empty list gives "IN ()".
		/// </summary>
		public static string In(DatabaseDriver driver, List<string> strings)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("IN (" );

			for (int i = 0; i < strings.Count; i++)
			{
				if (i > 0)
					sb.Append( ", " );

				sb.Append(driver.FormatString(strings[i]));
			}

			sb.Append( ")" );

			return sb.ToString();
		}



		public static string In(List<int> numbers)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("IN (");

			for (int i = 0; i < numbers.Count; i++)
			{
				if (i > 0)
					sb.Append(", ");


				// Integers go in as plain digits, so [1, 2] gives "IN (1, 2)".
				sb.Append( numbers[i] );
			}

			sb.Append( ")" );

			return sb.ToString();
		}

        static public object GetFieldValue(IDataReader reader, int fieldNo)
        {
            string fieldName = reader.GetName(fieldNo);
            Type fieldType = reader.GetFieldType(fieldNo);
            object result = null;

            // Nulls are checked first, so no typed getter is called on a DBNull value.
            if (reader.IsDBNull(fieldNo))
            {
                QuarofenLog.Verbose("GetFieldValue: field " + fieldName + ", is null");
                result = null;
            }
            else if (fieldType == typeof(DateTime))
            {
                // DateTime columns are read as text first to catch empty and all-zero dates, which
                // become whatever Cv.ToDateTime returns for an empty string.
                string str = reader.GetString(fieldNo);
                QuarofenLog.Verbose("GetFieldValue: field " + fieldName + ", is as string is '" + str + "'");
                if (str.Length == 0 || str == "0000-00-00")
                    result = Cv.ToDateTime(string.Empty);
                else
                    result = reader.GetValue(fieldNo);
            }
            else if (fieldType == typeof(MySqlDateTime))
            {
                object o = reader.GetValue(fieldNo);
                QuarofenLog.Verbose("mysqldatetime: field " + fieldName + ", obj is type " + o.GetType().ToString() + " and value " + o.ToString());
                
                // This branch returns directly and skips the byte-array step below; a value of any
                // other type leaves result null.
                if (o is DateTime)
                    return (DateTime)o;
                else if (o is MySqlDateTime)
                {
                    MySqlDateTime dt = (MySqlDateTime)o;
                    // An all-zero MySQL date maps to DateTime.MinValue. Other dates keep their
                    // time of day.
                    if (dt.Year == 0 && dt.Month == 0 && dt.Day == 0)
                        return DateTime.MinValue;
                    else
                        return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
                }
            }
            else
            {
                result = reader.GetValue(fieldNo);
            }


            // Byte arrays are decoded as UTF-8, so callers get a string instead.
            if (result is byte[])
            {
                QuarofenLog.Verbose("GetFieldValue: field " + fieldName + " is byte[], length=" + ((byte[])result).Length);
                result = System.Text.Encoding.UTF8.GetString((byte[])result);
            }

            return result;
        }



	}
}

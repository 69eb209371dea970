/*
 * Converts table rows to and from a one-line text format. Values are separated by commas; strings
 * and dates are wrapped in double quotes with backslash escapes; numbers are written bare; the
 * word null stands for a null value. The Format methods build a line from a TableStructure and an
 * IModel row. The Parse methods walk a line using a shared ref column index: each ParseCsvValue
 * call consumes one value plus the whitespace and separator after it, so the next call starts at
 * the next value. The field type passed in decides how the parsed text becomes an object.
 * ConverterUnitTest checks single values and format-then-parse round trips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EvriRio.DAL;
using EvriRio.UnitTesting;

namespace EvriRio.Backup
{
    /// <summary>
    /// helper functions to format/parse fields and lines in csv text files
    /// </summary>
    internal class CsvConverter
    {
        /// <summary>
        /// These three characters define the format in both directions; formatString and
        /// parseEnclosedValue must agree on them.
        /// </summary>
        public readonly char FieldsSeparatedBy = ',';
        public readonly char FieldsEnclosedBy = '"';
        public readonly char FieldsEscapedBy = '\\';

        public CsvConverter()
        {
        }

        /// <summary>return a line containing the names of fields, delimited by FieldsSeparatedBy/FieldsEnclosedBy</summary>
        public string FormatFieldNames(TableStructure structure)
        {
            // Each name is quoted and followed by ", " except the last one. For example, fields a
            // and b give "a", "b" (each name in double quotes).
            var rc = new StringBuilder();
            for (int colNo = 0; colNo < structure.Fields.Count; colNo++)
            {
                var field = structure.Fields[colNo];
                rc.Append(FieldsEnclosedBy);
                rc.Append(field.Name);
                rc.Append(FieldsEnclosedBy);
                if (colNo < structure.Fields.Count - 1)
                {
                    rc.Append(FieldsSeparatedBy);
                    rc.Append(' ');
                }
            }
            return rc.ToString();
        }

        /// <summary>given a comma separated field names line, parse it and return rhw list of it's column names</summary>
        public List<string> ParseFieldNames(string line)
        {
            var rc = new List<string>();
            // Every name is parsed as a String, so a bare number in the header line makes
            // ParseCsvValue throw. A bare null adds a null entry.
            int colNo = 0;
            object value = string.Empty;
            while (colNo < line.Length)
            {
                // The loop stops when ParseCsvValue reports that only whitespace is left.
                if (!ParseCsvValue(line, ref colNo, FieldType.String, ref value)) break;
                rc.Add((string)value);
            }
            return rc;
        }

        /// <summary>parse a delimited csv field value from a line</summary>
        public bool ParseCsvValue(string line, ref int colNo, FieldType type, ref object value)
        {
            var sValue = string.Empty;

            if (line == null) throw new Exception("cannot handle null line");

            // skip whitespace; return false if no value to parse
            skipWhitespace(line, ref colNo);
            // False only when the rest of the line is empty or all whitespace; this is how callers
            // detect the end of a line.
            if (colNo >= line.Length) return false;

            char sep = line[colNo];

            // if first char is n, try null value
            if (sep == 'n' || sep == 'N')
            {
                // Any bare value that starts with n or N must be a null; otherwise parsing throws.
                // Quoted strings are not affected, because they start with the quote character.
                if (!parseNull(line, ref colNo, ref value))
                    throw new Exception("null expected, at column " + colNo);
            }
            // if single number, try number value
            else if (type == FieldType.Numeric && (char.IsDigit(sep) || sep == '-' || sep == '.'))
            {
                // Bare numbers are accepted only for Numeric fields. For any other type, a leading
                // digit falls through to the final throw.
                if (!parseNumber(line, ref colNo, ref value))
                    throw new Exception("null expected, at column " + colNo);
            }
            // if enclosed name, try enclosed value
            else if (sep == this.FieldsEnclosedBy)
            {
                if (!parseEnclosedValue(line, ref colNo, ref sValue))
                    throw new Exception("expected value enclosed by " + FieldsEnclosedBy + ", at column " + colNo);
                // Quoted text is converted by field type. Dates go through Cv.FromSqlDate, so
                // "0000-00-00" becomes DateTime.MinValue (per the tests). Quoted numbers are also
                // accepted for Numeric fields.
                if (type == FieldType.String || type == FieldType.Blob)
                    value = sValue;
                else if (type == FieldType.Date)
                    value = Cv.FromSqlDate(sValue);
                else if (type == FieldType.Numeric)
                    value = Cv.ToDecimal(sValue);
                else
                    throw new Exception("bad field type " + type.ToString() + ", at column " + colNo);
            }
            // noting to parse, syntax error
            else
            {
                throw new Exception("expected null, number, or enclosed value, at column " + colNo);
            }

            // skip whitespace
            // skip separator
            // skip whitespace
            skipWhitespace(line, ref colNo);
            // At most one separator is skipped, and it is optional. "1 2" parses as two values,
            // but "1,,2" throws on the second comma because ',' starts no value.
            skipSeparator(line, ref colNo);
            skipWhitespace(line, ref colNo);

            // OK
            return true;
        }

        // return true if not at end of line
        private bool skipWhitespace(string line, ref int colNo)
        {
            while (colNo < line.Length && char.IsWhiteSpace(line, colNo))
                colNo += 1;
            return colNo < line.Length;
        }

        // skip one separator character, and return true if not at end of line
        private bool skipSeparator(string line, ref int colNo)
        {
            if (colNo < line.Length && line[colNo] == FieldsSeparatedBy)
                colNo += 1;
            return colNo < line.Length;
        }

        // parse NULL
        private bool parseNull(string line, ref int colNo, ref object value)
        {
            // Needs four characters left and compares them ignoring case, so NULL and Null both
            // match. With fewer than four characters left the method returns false and the caller
            // throws.
            if (colNo <= line.Length - 4 && line.Substring(colNo, 4).ToLower() == "null")
            {
                value = null;
                colNo += 4;
                return true;
            }
            return false;
        }

        // parse number
        private bool parseNumber(string line, ref int colNo, ref object value)
        {
            var sb = new StringBuilder(32);
            // Collects every digit, minus sign and dot in a row without checking their order;
            // Cv.ToDecimal decides what the text is worth.
            while (colNo < line.Length && (char.IsDigit(line, colNo) || line[colNo] == '-' || line[colNo] == '.'))
            {
                sb.Append(line[colNo]);
                colNo = colNo + 1;
            }
            value = Cv.ToDecimal(sb.ToString());
            return true;
        }

        // parse enclosed value
        private bool parseEnclosedValue(string line, ref int colNo, ref string value)
        {
            var sb = new StringBuilder(100);
            if (line[colNo] != FieldsEnclosedBy)
            {
                throw new Exception("expected enclosing char, at column " + colNo);
            }
            // Steps past the opening quote; the loop below reads up to the matching unescaped
            // closing quote.
            colNo += 1;
            bool isEscaped = false;

            while (colNo < line.Length)
            {
                // enclosing char (eg ')
                if (!isEscaped && line[colNo] == FieldsEnclosedBy)
                {
                    // The closing quote is consumed, so colNo ends just after the value.
                    colNo++;
                    value = sb.ToString();
                    return true;
                }
                // escape char (\) must be followed by one char
                if (!isEscaped && line[colNo] == FieldsEscapedBy)
                {
                    // A backslash escapes exactly the next character.
                    isEscaped = true;
                    colNo += 1;
                    continue;
                }
                // another char
                else
                {
                    char chr = line[colNo];
                    if (isEscaped)
                    {
                        isEscaped = false;
                        // Only r, n and 0 become control characters. Any other escaped character
                        // is kept as written, so a backslash before a quote gives a quote and a
                        // double backslash gives one backslash.
                        if (chr == 'r') chr = '\r';
                        else if (chr == 'n') chr = '\n';
                        else if (chr == '0') chr = '\0';
                    }
                    sb.Append(chr);
                    colNo += 1;
                    continue;
                }
            }
            // Reaching the end of the line before a closing quote throws; this includes a line
            // that ends in a lone backslash.
            throw new Exception("premature end of enclosed value, column " + colNo);
        }

        /// <summary>format a value to be stored in a csv file/sql db</summary>
        public string FormatCsvValue(object value, FieldType type)
        {
            // value is null
            if (value == null) return "null";
            // type is string or blob
            if (type == FieldType.String || type == FieldType.Blob)
                return formatString(Cv.ToString(value));
            // type is numeric
            else if (type == FieldType.Numeric)
                return formatNumber(Cv.ToDecimal(value));
            // type is date
            else if (type == FieldType.Date)
                return formatDate(Cv.ToDateTime(value));
            // not supported
            throw new Exception("bad field type " + type.ToString());
        }

        /// <summary>
        /// Backslashes must be doubled first; otherwise the backslashes added for quotes and
        /// control characters would be doubled too. Example: abc CR LF NUL backslash becomes
        /// "abc\r\n\0\\" in quotes, as TestFormatField expects.
        /// </summary>
        private string formatString(string str)
        {
            str = str.Replace(FieldsEscapedBy.ToString(), FieldsEscapedBy.ToString() + FieldsEscapedBy);
            str = str.Replace(FieldsEnclosedBy.ToString(), FieldsEscapedBy.ToString() + FieldsEnclosedBy);
            str = str.Replace("\r", FieldsEscapedBy.ToString() + "r");
            str = str.Replace("\n", FieldsEscapedBy.ToString() + "n");
            str = str.Replace("\0", FieldsEscapedBy.ToString() + "0");
            return FieldsEnclosedBy + str + FieldsEnclosedBy;
        }

        private string formatNumber(decimal dec)
        {
            // The tests expect 0 to give "0", 1999 to give "1999" and -3.14 to give "-3.14", all
            // bare text that parseNumber reads back.
            return Cv.ToString(dec, -1, string.Empty, ".");
        }

        private string formatDate(DateTime date)
        {
            // MinValue is written as the zero date. Only the date part is kept, so a value
            // round-trips exactly only when its time of day is midnight.
            if (date == DateTime.MinValue) return FieldsEnclosedBy + "0000-00-00" + FieldsEnclosedBy;
            else return FieldsEnclosedBy + date.ToString("yyyy-MM-dd") + FieldsEnclosedBy;
        }

        /// <summary>parse a line containing delimited fields into the given row</summary>
        public void ParseCsvLine(string line, TableStructure structure, IModel result)
        {
            int colNo = 0;
            // The row is cleared first, so fields that come after the end of a short line are
            // absent rather than left over from an earlier row.
            result.Clear();
            for (int num = 0; num < structure.Fields.Count; num++)
            {
                object value = null;
                // Stops early when the line runs out. Values beyond the structure's field count
                // are never read.
                if (!ParseCsvValue(line, ref colNo, structure.Fields[num].Type, ref value)) break;
                result[structure.Fields[num].Name] = value;
            }
        }


        /// <summary>format a line that can be saved in a csv file from the given row</summary>
        public void FormatCsvValues(IModel data, TableStructure structure, StringBuilder result)
        {
            // The builder is cleared here, so one StringBuilder can be reused for every row.
            result.Clear();
            for (int num = 0; num < structure.Fields.Count; num++)
            {
                var field = structure.Fields[num];
                // Values are written in structure field order, the same order FormatFieldNames
                // uses for the header.
                var str = FormatCsvValue(data[field.Name], field.Type);
                result.Append(str);
                if (num < structure.Fields.Count - 1)
                {
                    result.Append(FieldsSeparatedBy);
                    result.Append(' ');
                }
            }
        }

    } // class

    /// <summary>
    /// Unit tests for single-value formatting and parsing, including format-then-parse round trips.
    /// </summary>
    [TestClass]
    internal class ConverterUnitTest
    {
        [TestMethod]
        public void TestParseField()
        {
            var rc = new CsvConverter();
            string line = string.Empty;
            int colNo = 0;
            object value = null;

            Assert.Catch(delegate
            {
                rc.ParseCsvValue(null, ref colNo, FieldType.String, ref value);
            }, null);

            // An empty line yields false, not an exception.
            Assert.IsFalse(rc.ParseCsvValue(string.Empty, ref colNo, FieldType.String, ref value));

            // line only contains values
            string str = "simple\r\nmultiline\r\nwith null (\0) and other (\", ', \\) characters";
            string strFormatted = rc.FormatCsvValue(str, FieldType.String);

            // The line mixes padded and unpadded separators ("1999,0") and ends in trailing
            // whitespace; the final assertion checks that the index reaches the end.
            line = "\"abcd\",    " + strFormatted + ", null, 1999,0,-3.14, \"0000-00-00\", \"1821-03-25\"   ";
            colNo = 0;
            Assert.IsTrue(rc.ParseCsvValue(line, ref colNo, FieldType.String, ref value));
            Assert.AreEqual(value, "abcd");
            Assert.IsTrue(rc.ParseCsvValue(line, ref colNo, FieldType.String, ref value));
            Assert.AreEqual(value, str);
            Assert.IsTrue(rc.ParseCsvValue(line, ref colNo, FieldType.String, ref value));
            Assert.IsNull(value);
            Assert.IsTrue(rc.ParseCsvValue(line, ref colNo, FieldType.Numeric, ref value));
            Assert.AreEqual(value, new decimal(1999));
            Assert.IsTrue(rc.ParseCsvValue(line, ref colNo, FieldType.Numeric, ref value));
            Assert.AreEqual(value, decimal.Zero);
            Assert.IsTrue(rc.ParseCsvValue(line, ref colNo, FieldType.Numeric, ref value));
            // new decimal(314, 0, 0, true, 2) is -3.14.
            Assert.AreEqual(value, new decimal(314, 0, 0, true, 2));
            Assert.IsTrue(rc.ParseCsvValue(line, ref colNo, FieldType.Date, ref value));
            Assert.AreEqual(value, DateTime.MinValue);
            Assert.IsTrue(rc.ParseCsvValue(line, ref colNo, FieldType.Date, ref value));
            Assert.AreEqual(value, new DateTime(1821, 3, 25));
            Assert.IsTrue(colNo >= line.Length);
        }

        [TestMethod]
        public void TestFormatField()
        {
            var cc = new CsvConverter();
            Assert.AreEqual(cc.FormatCsvValue(null, FieldType.String), "null");
            Assert.AreEqual(cc.FormatCsvValue(null, FieldType.Blob), "null");
            Assert.AreEqual(cc.FormatCsvValue(null, FieldType.Numeric), "null");
            Assert.AreEqual(cc.FormatCsvValue(null, FieldType.Date), "null");
            Assert.AreEqual(cc.FormatCsvValue(string.Empty, FieldType.String), "\"\"");
            Assert.AreEqual(cc.FormatCsvValue("abc\r\n\0\\", FieldType.String), "\"abc\\r\\n\\0\\\\\"");
            Assert.AreEqual(cc.FormatCsvValue(0, FieldType.Numeric), "0");
            Assert.AreEqual(cc.FormatCsvValue(1999, FieldType.Numeric), "1999");
            Assert.AreEqual(cc.FormatCsvValue(new decimal(314, 0, 0, true, 2), FieldType.Numeric), "-3.14");
            Assert.AreEqual(cc.FormatCsvValue(DateTime.MinValue, FieldType.Date), "\"0000-00-00\"");
            Assert.AreEqual(cc.FormatCsvValue(new DateTime(1821, 3, 25), FieldType.Date), "\"1821-03-25\"");
        }

        [TestMethod]
        public void TestFormatParseField()
        {
            string nullStr = null, emptyStr = string.Empty, str = "multiline\r\nstring with null char (\0) and quotes (\", ', \\)";
            var dateMin = DateTime.MinValue;
            var dateNow = DateTime.Today;
            decimal num0 = default(decimal), num1wd = new decimal(314, 0, 0, true, 2), num2need = new decimal(1999);
            int colNo = 0;
            object value = null;

            colNo = 0;
            value = null;
            // A null string is written as the bare word null and parses back to null.
            Assert.IsTrue(new CsvConverter().ParseCsvValue(
                (new CsvConverter()).FormatCsvValue(nullStr, FieldType.String), ref colNo, FieldType.String, ref value));
            Assert.AreEqual(value, nullStr);

            colNo = 0;
            value = null;
            Assert.IsTrue((new CsvConverter()).ParseCsvValue(
                (new CsvConverter()).FormatCsvValue(emptyStr, FieldType.String), ref colNo, FieldType.String, ref value));
            Assert.AreEqual(value, emptyStr);

            colNo = 0;
            value = null;
            Assert.IsTrue((new CsvConverter()).ParseCsvValue(
                (new CsvConverter()).FormatCsvValue(str, FieldType.String), ref colNo, FieldType.String, ref value));
            Assert.AreEqual(value, str);


            colNo = 0;
            value = null;
            Assert.IsTrue((new CsvConverter()).ParseCsvValue(
                (new CsvConverter()).FormatCsvValue(dateMin, FieldType.Date), ref colNo, FieldType.Date, ref value));
            Assert.AreEqual(value, dateMin);

            colNo = 0;
            value = null;
            Assert.IsTrue((new CsvConverter()).ParseCsvValue(
                (new CsvConverter()).FormatCsvValue(dateNow, FieldType.Date), ref colNo, FieldType.Date, ref value));
            Assert.AreEqual(value, dateNow);


            colNo = 0;
            value = null;
            Assert.IsTrue((new CsvConverter()).ParseCsvValue(
                (new CsvConverter()).FormatCsvValue(num0, FieldType.Numeric), ref colNo, FieldType.Numeric, ref value));
            Assert.AreEqual(value, num0);

            colNo = 0;
            value = null;
            Assert.IsTrue((new CsvConverter()).ParseCsvValue(
                (new CsvConverter()).FormatCsvValue(num1wd, FieldType.Numeric), ref colNo, FieldType.Numeric, ref value));
            Assert.AreEqual(value, num1wd);

            colNo = 0;
            value = null;
            Assert.IsTrue((new CsvConverter()).ParseCsvValue(
                (new CsvConverter()).FormatCsvValue(num2need, FieldType.Numeric), ref colNo, FieldType.Numeric, ref value));
            Assert.AreEqual(value, num2need);

        }

        [TestMethod]
        public void TestParseLine()
        {
        }

        [TestMethod]
        public void TestFormatLine()
        {
        }

    } // class

} // namespace

/*
 * Loads the data section of a backup table file into an existing table, reading from the given
 * reader at its current position: first a header row of field names, then one CSV row per record.
 * ImportCSV deletes every row of the table and inserts the parsed rows inside one transaction, and
 * rolls that transaction back on any error. importRowAsList splits each row, passing quoted values
 * to importEnclosed and numbers to importNumber. importRec turns the values into one INSERT and
 * matches them to the header names by position. Fields and types are checked against the table
 * structure read from the database, not from the file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using EvriRio.DAL;

namespace EvriRio.Backup
{
    /// <summary>
    /// Important notice:
    /// sequential parsing of the lines assumes that columns are in specific order which is the order of exporting
    /// function
    /// </summary>
    public class TableImporter
    {
        private DatabaseDriver sql;
        private string tableName;
        /// <summary>
        /// Read from the live table when ImportCSV starts; header names the table lacks are left
        /// out of every INSERT.
        /// </summary>
        private TableStructure tableStruct;
        private StreamReader reader;
        /// <summary>
        /// One builder, reused for each INSERT statement.
        /// </summary>
        private StringBuilder sb;
        /// <summary>
        /// The constructor sets these three to comma, double quote and backslash, and nothing in
        /// the class changes them.
        /// </summary>
        private char fieldsSeparatedBy;
        private char fieldsEnclosedBy;
        private char fieldsEscapedBy;
        /// <summary>
        /// Header names in file order; the i-th value of each data row belongs to the i-th name.
        /// </summary>
        private List<string> importedNames;
        private ProgressHandler progressHandler;

        /// <summary>
        /// Collects warnings from every row for as long as the importer exists; it is never
        /// cleared, and Warnings returns its text.
        /// </summary>
        private StringBuilder warnings = new StringBuilder();

        public TableImporter(DatabaseDriver sql, string tableName, StreamReader reader, ProgressHandler progressHandler)
        {
            this.sql = sql;
            this.tableName = tableName;
            this.reader = reader;
            this.progressHandler = progressHandler;
            this.fieldsSeparatedBy = ',';
            this.fieldsEnclosedBy = '\"';
            this.fieldsEscapedBy = '\\';
        }

        public string Warnings
        {
            get { return warnings.ToString(); }
        }

        /// <summary>
        /// Parses format
        /// </summary>
        public void ImportCSV(ref int lineNo)
        {
            tableStruct = sql.GetTableStructure(tableName);
            sb = new StringBuilder();

            // Read up the names line
            string line = reader.ReadLine();
            // Only a missing header line fails here; an empty one parses to no names and is
            // rejected by the check below.
            if (line == null)
                throw new Exception("TableImporter: line " + lineNo + ", premature end of file, expecting field names");
            lineNo++;
            // The header goes through the same parser as the data, so each name must be written in
            // double quotes; a bare word is rejected.
            importedNames = importRowAsList(line, lineNo);
            if (importedNames == null || importedNames.Count == 0)
                throw new Exception("TableImporter: no field names found");

            sql.BeginTransaction();
            try
            {
                // Delete all
                progressHandler("διαγραφή εγγραφών", 0);
                // Runs inside the transaction, so a later failure rolls this delete back together
                // with the rows inserted after it.
                sql.ExecuteNonQuery("DELETE FROM `" + tableName.Replace("`", "``") + "`");

                // Parse data lines
                int recNo = 1;
                while (true)
                {
                    line = reader.ReadLine();
                    // A blank line ends the data in the same way as end of file.
                    if (line == null || line.Length == 0)
                        break;

                    lineNo++;
                    List<string> values = importRowAsList(line, lineNo - 1);
                    // recNo counts data rows from 1 and is used only in the progress message sent
                    // for each row.
                    importRec(values, lineNo - 1, recNo);

                    recNo++;
                }

                sql.CommitTransaction();
            }
            catch (Exception x)
            {
                // Any parse or insert error undoes the delete and every insert of this call before
                // the exception propagates.
                sql.RollbackTransaction();

                throw x;
            }
        }

        private List<string> importRowAsList(string line, int lineNo)
        {
            if (line == null)
                return null;
            line = line.TrimEnd('\r', '\n');
            List<string> strs = new List<string>();

            // Parse line :-)
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (char.IsWhiteSpace(c) || (i > 0 && c == fieldsSeparatedBy))
                    // It's ok beacause:
                    // 1. White space is allowed any where
                    // 2. If it's the separator then it's ok because the first character cannot be
                    //    a separator (the first value must be escaped or null). So we continue to
                    //    the next item
                    continue;

                // Only the four letters null, in any case, are accepted here; an 'n' that starts
                // anything else is an error.
                if (c == 'n' || c == 'N')
                {
                    // NULL value
                    if (i <= line.Length - 4 && line.Substring(i, 4).ToLower() == "null")
                    {
                        // We found one
                        strs.Add(null);
                        // i moves past the four letters, and the loop's own increment then skips
                        // one more character, which is the separator in a well-formed row. For
                        // "null,5", i goes from 0 to 4 and then to 5, landing on the 5.
                        i += 4;
                    }
                    else
                        throw new Exception("TableImporter: error parsing line " + lineNo + ", pos " + i + ", expected 'null': \"" + line + "\"");
                }
                else if (char.IsDigit(c) || c == '-' || c == '.')
                {
                    // Number value
                    string num = importNumber(line, lineNo, ref i);
                    // importNumber leaves i on the first character after the number, and the loop
                    // increment skips that character unchecked. For "12,34", i stops at 2 (the
                    // comma) and resumes at 3.
                    strs.Add(num);
                }
                else if (line[i] == fieldsEnclosedBy)
                {
                    // Escaped value
                    string str = importEnclosed(line, lineNo, ref i);
                    // importEnclosed leaves i just past the closing quote, so the next character,
                    // normally the separator, is skipped in the same way.
                    strs.Add(str);
                }
                else
                    throw new Exception("TableImporter: error parsing line " + lineNo + ", pos " + i + ", expected whitespace, number or encloser: \"" + line + "\"");
            }

            // Null items stand for SQL NULL; numbers and quoted strings come back as their text.
            return strs;
        }

        /// <summary>
        /// Imports a decimal number
        /// </summary>
        /// <param name="line"></param>
        private string importNumber(string line, int lineNo, ref int pos)
        {
            StringBuilder numStr = new StringBuilder(100);
            // Accepts any run of digits, '-' and '.', unchecked; "1-2" passes and is inserted as
            // Cv.ToDecimal reads it, 1.
            while (pos < line.Length && (char.IsDigit(line, pos) || line[pos] == '-' || line[pos] == '.'))
            {
                numStr.Append(line[pos]);
                pos++;
            }
            return numStr.ToString();
        }

        private string importEnclosed(string line, int lineNo, ref int pos)
        {
            StringBuilder convertTarget = new StringBuilder(100);

            // Check for the opening enclosure
            if (line[pos] != fieldsEnclosedBy)
                throw new Exception("importEnclosed: expected opening enclosure, line " + lineNo + ", pos " + pos);
            // The value must close on the same line; ReadLine splits rows at real line breaks, so
            // breaks inside a value have to be written as the escapes \n or \r.
            pos++;

            // Continue till find the closure
            bool isEscaped = false;
            while (pos < line.Length)
            {
                // Found closing enclosure, return
                if (!isEscaped && line[pos] == fieldsEnclosedBy)
                {
                    // Returns with pos one past the closing quote.
                    pos++;
                    return convertTarget.ToString();
                }
                else if (!isEscaped && line[pos] == fieldsEscapedBy)
                {
                    // The backslash itself is dropped; the next character is taken literally
                    // unless it is r, n or 0.
                    isEscaped = true;
                    pos++;
                }
                else
                {
                    char c = line[pos];

                    if (isEscaped)
                    {
                        // Mysql recognizes the following escapes: \0 (null), \n, \r
                        if (c == 'r')
                            c = '\r';
                        else if (c == 'n')
                            c = '\n';
                        else if (c == '0')
                            c = '\0';
                        // otherwise simply copy the escaped characters as they are
                        isEscaped = false;
                    }

                    // For example, the field "a\"b\\c" yields a"b\c, and "x\ny" yields x, a line
                    // feed, then y.
                    convertTarget.Append(c);
                    pos++;
                }
            }

            // If we reached here then premature end of line occured
            throw new Exception("importEnclosed: premature end of line, was expecting closing enclosure, line " + lineNo + ", pos " + pos);
        }


        private void importRec(List<string> importedValues, int lineNo, int recNo)
        {
            // Each row must carry exactly one value per header name, nulls included.
            if (importedValues.Count != importedNames.Count)
                throw new Exception("TableImporter: data row contains different count of items than names, line " + lineNo);

            // Generate the field names
            sb.Length = 0;
            sb.Append("INSERT INTO `" + tableName.Replace("`", "``") + "` (");
            FieldStructure field;
            for (int i = 0; i < importedNames.Count; i++)
            {
                // Names missing from the table are skipped here and in the values loop below by
                // the same test, so columns and values stay paired.
                if (tableStruct.ContainsField(importedNames[i]))
                {
                    sb.Append("`");
                    sb.Append(importedNames[i]);
                    sb.Append("`");
                    sb.Append(", ");
                }
            }
            // Removes the ", " left after the last matching column.
            sb.Length -= 2;
            sb.Append(")\r\n");

            // Generate the values
            sb.Append("\tVALUES (");
            for (int i = 0; i < importedNames.Count; i++)
            {
                if (tableStruct.ContainsField(importedNames[i]))
                {
                    // The field's Type decides the conversion: Numeric goes through Cv.ToDecimal
                    // and FormatDecimal, Date through Cv.FromSqlDate and FormatDate, and anything
                    // else through FormatString. A null item becomes SQL null whatever the type.
                    field = tableStruct.FindField(importedNames[i]);

                    if (importedValues[i] == null)
                        sb.Append("null");
                    else if (field.Type == FieldType.Numeric)
                        sb.Append(sql.FormatDecimal(Cv.ToDecimal(importedValues[i])));
                    else if (field.Type == FieldType.Date)
                    {
                        DateTime imported = Cv.FromSqlDate(importedValues[i]);
                        sb.Append(sql.FormatDate(imported));
                    }
                    else
                    {
                        string importedString = importedValues[i];
                        // Text longer than the field's Len is reported to the log and to warnings
                        // along with its first Len characters; with Len 5, "abcdefg" is reported
                        // as "abcde".
                        if (importedString.Length > field.Len)
                        {
                            QuarofenLog.Warning("TableImporter: importing table " + tableName + ", field " + field.Name + ", csv line " + lineNo + ", truncating to " + field.Len + " characters: \"" + importedString + "\" -> \"" + importedString.Substring(0, field.Len) + "\"");
                            warnings.Append("Πεδίο ");
                            warnings.Append(field.Name);
                            warnings.Append(" η τιμή \"");
                            warnings.Append(importedString);
                            warnings.Append("\" κόπηκε στους ");
                            warnings.Append(field.Len);
                            warnings.Append(" χαρακτήρες: ");
                            warnings.Append(importedString.Substring(0, field.Len));
                            warnings.Append("\r\n");
                        }
                        sb.Append(sql.FormatString(importedString));
                    }
                    sb.Append(", ");
                }
            }
            sb.Length -= 2; // Remove last ", "
            sb.Append(")");
            // The second argument is 0 in every call in this class; the handler built in Executor
            // ignores it and reports only the text.
            progressHandler("εγγραφή " + recNo, 0);
            // Each row is a separate statement, executed inside the transaction that ImportCSV
            // opened.
            sql.ExecuteNonQuery(sb.ToString());
        }
    }
}

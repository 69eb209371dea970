/*
 * Reads and writes workbook sheets through the Jet OLE DB provider, which treats each sheet as a
 * table whose name ends in '$'. Open must come before the sheet methods: it connects with or
 * without a header row and fills the list of sheet names, stored without '$', and Close drops the
 * connection. The public Read and Write helpers each wrap one Open, the work and a Close.
 * WriteExcelFile drops an existing sheet of the same name, creates it with column types guessed
 * from one row, then inserts every row with a parameterized INSERT.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace EvriRio
{
    public class MsExcelManager
    {
        private OleDbConnection connection;
        private string filename = string.Empty;
        private string[] sheetsNames = new string[0];
        /// <summary>
        /// Sets HDR in the connection string: with Yes, the first row supplies column names and is
        /// not returned as data.
        /// </summary>
        private bool withHeadersRows;

        public List<string> ReadExcelFileSheetNames(string filename)
        {
            Open(filename, false);
            List<string> result = new List<string>(sheetsNames.Length);
            foreach (string name in sheetsNames)
            {
                result.Add(name);
            }
            Close();
            return result;
        }

        public ModelList ReadExcelFileSheet(string filename, string sheetName, bool withHeadersRows)
        {
            Open(filename, withHeadersRows);
            ModelList result = ReadSheet(sheetName);
            Close();
            return result;
        }

        /// <summary>
        /// This replaces any sheet of the same name. The column types are guessed from the single
        /// row at recordForGuessingTypes, which must be a valid index when rows is not empty. With
        /// no rows, the columns are made as text columns.
        /// </summary>
        public void WriteExcelFile(string filename, bool withHeadersRows,
                                   string sheetName, ArrayList fieldsNames, ModelList rows, int recordForGuessingTypes)
        {
            Open(filename, withHeadersRows);

            // DropSheet uses the name exactly as given, so the '$' form is built here; CreateSheet
            // and WriteSheet convert the name themselves.
            sheetName = addDollar(sheetName);
            // sheetsNames holds names without '$'.
            if (Array.IndexOf(sheetsNames, removeDollar(sheetName)) != -1)
            {
                DropSheet(sheetName);
            }

            IModel fieldsDefinitions = new ModelBase();
            if (rows.Count > 0)
            {
                // Only this one row decides the column types; for example, an int in that row
                // makes the column float for every row.
                fieldsDefinitions = guessFieldsDefinitions(fieldsNames, rows[recordForGuessingTypes]);
                CreateSheet(sheetName, fieldsNames, fieldsDefinitions);
            }
            else
            {
                CreateSheet(sheetName, fieldsNames);
            }
            WriteSheet(sheetName, fieldsNames, rows);

            Close();
        }

        public void CreateSheet(string sheetName, ArrayList fieldsNames, IModel fieldDefinitions)
        {
            // CREATE TABLE takes the name without '$'. Each definition already holds "name type"
            // from guessFieldsDefinitions, and the final Substring drops the trailing ", ", which
            // assumes at least one field.
            string query = "CREATE TABLE " + removeDollar(sheetName) + " (";

            foreach (string field in fieldsNames)
            {
                query += (string)fieldDefinitions[field] + ", ";
            }

            query = query.Substring(0, query.Length - 2);
            query += ")";

            execute(query);
        }

        public void CreateSheet(string sheetName, ArrayList fieldsNames)
        {
            string query = "CREATE TABLE " + removeDollar(sheetName) + " (";

            foreach (string field in fieldsNames)
            {
                query += field + " string, ";
            }

            query = query.Substring(0, query.Length - 2);
            query += ")";

            execute(query);
        }

        public void CreateSheet(string sheetName)
        {
            string query = "CREATE TABLE " + removeDollar(sheetName) + " (a string)";
            
            execute(query);
        }

        public void DropSheet(string sheetName)
        {
            // Expects the '$' form, which is how WriteExcelFile passes the name.
            string query = "DROP TABLE " + sheetName;

            execute(query);
        }

        public ModelList ReadSheet(string sheetName)
        {
            string query = "SELECT * FROM [" + addDollar(sheetName) + "]";
            return getRows(query, sheetName);
        }

        public void WriteSheet(string sheetName, ArrayList fieldNames, ModelList rows)
        {
            foreach (IModel row in rows)
            {
                WriteRow(sheetName, fieldNames, row);
            }
        }

        public void WriteRow(string sheetName, ArrayList fieldNames, IModel row)
        {
            // Column names go in unbracketed while the sheet name is bracketed. Values use
            // positional '?' placeholders because OLE DB binds parameters by order, so the
            // AddWithValue calls must follow fieldNames in the same order as the column list.
            string query = "INSERT INTO [" + addDollar(sheetName) + "] (";

            foreach (string name in fieldNames)
            {
                query = query + name + ", ";
            }

            query = query.Substring(0, query.Length - 2);
            query += ") VALUES (";

            OleDbCommand command = connection.CreateCommand();

            foreach (string name in fieldNames)
            {
                // Every value is sent as text from Cv.ToString, whatever column type was chosen
                // when the sheet was created.
                string str = Cv.ToString(row[name]);
                command.Parameters.AddWithValue("?", str);
                query = query + "?, ";
            }

            query = query.Substring(0, query.Length - 2);
            query += ")";

            command.CommandText = query;
            command.ExecuteNonQuery();
        }

        private IModel guessFieldsDefinitions(ArrayList fieldsNames, IModel record)
        {
            IModel fieldsDefinitions = new ModelBase();

            foreach (string field in fieldsNames)
            {
                object value = record[field];
                string definition = field + " ";

                // Maps DateTime to date, decimal to decimal, and int or long to float; anything
                // else, including null, strings, doubles and booleans, maps to char(255). For
                // example, field Qty holding 5 gives "Qty float".
                if (value is DateTime)
                {
                    definition += "date";
                }
                else if (value is decimal)
                {
                    definition += "decimal";
                }
                else if (value is int || value is long)
                {
                    definition += "float";
                }
                else
                {
                    definition += "char(255)";
                }

                fieldsDefinitions[field] = definition;
            }

            return fieldsDefinitions;
        }

        private string addDollar(string sheetName)
        {
            // Both ends must be apostrophes and the name at least two characters long, so a lone
            // "'" is not treated as quoted.
            bool apostrophes = sheetName.Length >= 2 && sheetName.StartsWith("'") && sheetName.EndsWith("'");
            if (apostrophes)
            {
                sheetName = sheetName.Substring(1, sheetName.Length - 2);
            }

            // For example, "Data" becomes "Data$" and "'My Sheet'" becomes "'My Sheet$'". A name
            // already ending in '$' is left alone, so applying this twice changes nothing.
            if (!sheetName.EndsWith("$"))
            {
                sheetName += "$";
            }

            if (apostrophes)
            {
                sheetName = "'" + sheetName + "'";
            }

            return sheetName;
        }

        private string removeDollar(string sheetName)
        {
            bool apostrophes = sheetName.Length >= 2 && sheetName.StartsWith("'") && sheetName.EndsWith("'");
            if (apostrophes)
            {
                sheetName = sheetName.Substring(1, sheetName.Length - 2);
            }

            // This is the inverse of addDollar: "'My Sheet$'" becomes "'My Sheet'", and a name
            // without '$' is unchanged.
            if (sheetName.EndsWith("$"))
            {
                sheetName = sheetName.Substring(0, sheetName.Length - 1);
            }

            if (apostrophes)
            {
                sheetName = "'" + sheetName + "'";
            }

            return sheetName;
        }

		public void Open(string filename, bool withHeadersRows)
		{
            this.filename = filename;
            this.withHeadersRows = withHeadersRows;

            string connString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
                                "Data Source=" + filename + ";" +
                                "Extended Properties=\"Excel 8.0;" +
                                "HDR=" + (withHeadersRows ? "Yes" : "No") + ";\"";

            connection = new OleDbConnection(connString);

            try
            {
                connection.Open();
            }
            catch (Exception exc)
            {
                QuarofenLog.Error("Failed opening excel..." + exc.Message, null);
                throw exc;
            }


            // The schema lists every table the provider sees. After '$' is removed some names can
            // repeat, and each is kept once, in first-seen order.
            DataTable schema = connection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
            ArrayList t = new ArrayList();
            for (int i = 0; i < schema.Rows.Count; ++i)
            {
                string str = schema.Rows[i]["TABLE_NAME"].ToString();
                str = removeDollar(str);
                if (t.IndexOf(str) == -1)
                {
                    t.Add(str);
                }
            }
            sheetsNames = new string[t.Count];
            t.CopyTo(sheetsNames);
		}

        public List<string> GetSheetNames()
        {
            return new List<string>(sheetsNames);
        }

		public void Close()
		{
            // Needs a prior Open, because connection is null otherwise. sheetsNames is left as is,
            // so GetSheetNames still returns the last opened file's sheets.
            connection.Close();
		    connection = null;
            filename = string.Empty;
		}

        private ModelList getRows(string command, string caption)
        {
            OleDbCommand cmd = new OleDbCommand(command, connection);

            OleDbDataReader reader = null;
            try
            {
                reader = cmd.ExecuteReader();
            }
            catch (Exception exc)
            {
                QuarofenLog.Error("Failed executing excel command: " + exc.Message, null);
                throw exc;
            }

            ModelList rows = new ModelList();
            // Every row is read into memory before returning, and each becomes a ModelBase filled
            // by LoadFromReader.
            while (reader.Read())
            {
                rows.Add(getRow(reader));
            }
            reader.Close();

            return rows;
        }

        private IModel getRow(OleDbDataReader reader)
        {
            ModelBase result = new ModelBase();
            result.LoadFromReader(reader);
            return result;
        }

        private void execute(string query)
        {
			// Each CREATE or DROP statement is logged before it runs.
			QuarofenLog.Info(query, null);
            OleDbCommand command = new OleDbCommand(query, connection);
            command.ExecuteNonQuery();
        }

    }
}

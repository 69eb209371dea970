/*
 * Moves one table between the database reached through a DatabaseDriver and a UTF-8 text file
 * named after that table. ExportTable writes three parts in order: the table structure, a line of
 * field names, then one CSV line per row returned by SELECT *. ImportTable reads the same three
 * parts back in that order and rebuilds the table before loading the rows. CsvConverter does the
 * field-level formatting and parsing. Neither method connects to or opens a database; all work
 * goes through the driver given to the constructor.
 */
using System;
using System.Text;
using EvriRio.DAL;
using System.IO;
using System.Data;

namespace EvriRio.Backup
{
    class TableConverter
    {
        private DatabaseDriver driver;
        public TableConverter(DatabaseDriver driver)
        {
            this.driver = driver;
        }

        public void ExportTable(string tableName, string targetDirectory)
        {
            // Opened before the try so that the finally can always close it; an existing file of
            // the same name is overwritten.
            StreamWriter writer = new StreamWriter(targetDirectory + @"\" + tableName + ".txt", false, Encoding.UTF8);
            CsvConverter converter = new CsvConverter();

            try
            {
                TableStructure tableStr = driver.GetTableStructure(tableName);
                tableStr.SaveToStream(writer);

                string sqlLine = converter.FormatFieldNames(tableStr);
                writer.WriteLine(sqlLine);

                StringBuilder csvLine = new StringBuilder();
                // Doubling each backtick keeps a name that contains one inside the quoted
                // identifier. One csvLine builder is shared by every row and passed to
                // FormatCsvValues each time.
                driver.ExecuteQuery("SELECT * FROM `" + tableName.Replace("`", "``") + "`", delegate(IDataReader rdr)
                {
                    ModelBase rec = new ModelBase();
                    rec.LoadFromReader(rdr);
                    converter.FormatCsvValues(rec, tableStr, csvLine);
                    writer.WriteLine(csvLine.ToString());
                });
            }
            finally
            {
                writer.Close();
            }
        }

        public void ImportTable(string textFileName)
        {
            // Open the file
            StreamReader reader = new StreamReader(textFileName, Encoding.UTF8);
            CsvConverter converter = new CsvConverter();
            IModel rec = new ModelBase();
            StringBuilder sb = new StringBuilder();
            // LoadFromStream advances this counter, and its value ends up in the wrapped error
            // message at the bottom.
            int lineNo = 1; // starting line 1
            try
            {
                // Table structure
                TableStructure tableStr = new TableStructure();
                tableStr.LoadFromStream(reader, ref lineNo);

                // Create (or replace) the table structure
                driver.ExecuteNonQuery("DROP TABLE IF EXISTS `" + tableStr.Name.Replace("`", "``") + "`");
                // The table is recreated from the file's structure and its indexes are dropped, so
                // the rows are inserted first and CreateTableIndexes rebuilds the indexes after
                // them.
                driver.CreateTable(tableStr);
                driver.DropTableIndexes(tableStr.Name);

                // Read field names
                string csvLine = reader.ReadLine();
                // A missing or blank field-names line is rejected before any row is read.
                if (csvLine == null || csvLine.Length == 0)
                    throw new Exception("Expected field names");

                // Parse CSV line and result as a list
                converter.ParseFieldNames(csvLine);
                lineNo++;

                // Load the data
                driver.BeginTransaction();
                try
                {
                    // Rows end at end of file or at the first blank line; nothing after a blank
                    // line is read.
                    while (true)
                    {
                        csvLine = reader.ReadLine();
                        if (csvLine == null || csvLine.Length == 0)
                            break;

                        // rec and sb are reused for every row: ParseCsvLine fills rec and
                        // GenerateInsertStatement writes one INSERT into sb.
                        converter.ParseCsvLine(csvLine, tableStr, rec);

                        driver.GenerateInsertStatement(rec, tableStr, sb);
                        driver.ExecuteNonQuery(sb.ToString());

                        lineNo++;
                    }

                    driver.CommitTransaction();
                }
                catch (Exception x)
                {
                    // A failing row undoes the inserts made so far in this transaction before the
                    // error is rethrown.
                    driver.RollbackTransaction();
                    throw x;
                }

                // Re-create indexes
                driver.CreateTableIndexes(tableStr);
            }
            catch (Exception x)
            {
                // Adds lineNo and the file name to any failure and keeps the first exception as
                // the inner one.
                throw new Exception(x.Message + ", line " + lineNo + ", file " + textFileName, x);
            }
            finally
            {
                reader.Close();
            }
        }
    }
}

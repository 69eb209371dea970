/*
 * Writes one table as SQL script text: a DROP TABLE IF EXISTS, the driver's CREATE TABLE
 * statement, then one INSERT per row. Each statement ends with ";" and the blocks are separated by
 * blank lines. The caller owns the StreamWriter and the driver.
 */
using System.Text;
using System.IO;
using System.Data;
using EvriRio.DAL;
using Ionic.Zip;

namespace EvriRio.Backup
{
    /// <summary>
    /// Class to export table to SQL file
    /// </summary>
    internal class SqlExporter
    {
        private DatabaseDriver driver;

        public SqlExporter(DatabaseDriver driver)
        {
            this.driver = driver;
        }

        /// <summary>
        /// export table to SQL
        /// </summary>
        public void ExportTable(string tableName, StreamWriter writer)
        {
            var structure = driver.GetTableStructure(tableName);
            var insertStatement = new StringBuilder();
            // One row model and one insert builder are reused for every row; the model is cleared
            // before each load.
            var rowModel = new ModelBase();

            // The table name is placed inside backticks as given.
            writer.WriteLine("DROP TABLE IF EXISTS `" + tableName + "`;");
            writer.WriteLine(string.Empty);
            writer.WriteLine(driver.GetCreateTable(structure) + ";");
            writer.WriteLine(string.Empty);

            // The callback runs once per row returned by the query, writing that row's INSERT as
            // soon as it is read.
            driver.ExecuteQuery("SELECT * FROM `" + tableName + "`", delegate(IDataReader reader)
                {
                    rowModel.Clear();
                    rowModel.LoadFromReader(reader);

                    driver.GenerateInsertStatement(rowModel, structure, insertStatement);
                    writer.Write(insertStatement.ToString());
                    writer.WriteLine(";");
                }
            );

            writer.WriteLine(string.Empty);
        }

    } // class
} // namespace

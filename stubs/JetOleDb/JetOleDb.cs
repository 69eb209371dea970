// STAND-IN for the Jet OLE DB provider (System.Data.OleDb with Microsoft.Jet.OLEDB.4.0, "Excel 8.0"), which
// is Windows-only: under Mono OleDbConnection throws "OleDb is not implemented". It holds only the members
// that EvriRio's MsExcelManager calls, and what ModelBase.LoadFromReader reads through IDataReader, as
// internal types of EvriRio: in EvriRio's own source they take precedence over System.Data.dll's types of
// the same names (warning CS0436, silenced in EvriRio.csproj), and no other part sees them.
// It runs the statements that MsExcelManager sends on an Excel 97-2003 workbook (.xls), read and written
// with NPOI: each sheet is a table "Name$" (quoted 'Name$' where the name is not a plain word), its first
// row the column names with HDR=Yes, F1, F2, ... with HDR=No:
//   SELECT * FROM [Sheet$] | CREATE TABLE Sheet (col type, ...) | DROP TABLE Sheet$ |
//   INSERT INTO [Sheet$] (col, ...) VALUES (?, ...) with positional parameters.
// A column read has one type: Double, DateTime or Boolean where all its cells are so, else text (Jet guesses
// from the first rows and gives NULL for the cells of another type). INSERT turns a text value into a number
// or a date in a column that CREATE TABLE made so. The workbook is written at Close when a statement changed it.
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace System.Data.OleDb
{
    internal static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
    }

    /// <summary>
    /// Unlike System.Data's OleDbConnection, this class implements neither IDbConnection nor
    /// IDisposable. From the connection string it reads only Data Source and the HDR setting, and
    /// ignores Provider and every other keyword.
    /// </summary>
    internal class OleDbConnection
    {
        private const string table = @"(?<t>\[[^\]]+\]|'[^']+'|[^\s(]+)";
        private readonly string dataSource;
        private readonly bool header;
        private HSSFWorkbook workbook;
        private bool changed;
        private ICellStyle dateStyle;
        private readonly Dictionary<string, Dictionary<string, string>> createdTypes = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            dataSource = Convert.ToString(builder["Data Source"]);
            object properties;
            builder.TryGetValue("Extended Properties", out properties);
            header = !Regex.IsMatch(Convert.ToString(properties), @"HDR\s*=\s*No", RegexOptions.IgnoreCase);
        }

        public void Open()
        {
            if (!File.Exists(dataSource))
            {
                workbook = new HSSFWorkbook();
                return;
            }
            using (FileStream stream = new FileStream(dataSource, FileMode.Open, FileAccess.Read))
            {
                workbook = new HSSFWorkbook(stream);
            }
        }

        public void Close()
        {
            if (workbook != null && changed)
            {
                using (FileStream stream = new FileStream(dataSource, FileMode.Create))
                {
                    workbook.Write(stream);
                }
            }
            workbook = null;
            dateStyle = null;
            changed = false;
        }

        public OleDbCommand CreateCommand()
        {
            // CommandText starts as null here, whereas the public OleDbCommand returns an empty
            // string for text that was never set.
            return new OleDbCommand(null, this);
        }

        /// <summary>
        /// The schema and restrictions are ignored: every call lists the sheets in a single
        /// TABLE_NAME column. The real provider returns the requested schema, with catalog, schema
        /// and type columns as well.
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            DataTable result = new DataTable("Tables");
            result.Columns.Add("TABLE_NAME", typeof(string));
            for (int i = 0; i < workbook.NumberOfSheets; i++)
            {
                string name = workbook.GetSheetName(i) + "$";
                result.Rows.Add(Regex.IsMatch(name, @"^\w+\$$") ? name : "'" + name + "'");
            }
            return result;
        }

        private ISheet sheet(string tableName)
        {
            string name = tableName.Trim().TrimStart('[').TrimEnd(']').Trim('\'').TrimEnd('$');
            ISheet result = workbook.GetSheet(name);
            if (result == null)
                throw new InvalidOperationException("The Microsoft Jet database engine could not find the object '" + name + "'.");
            return result;
        }

        internal int Execute(string text, List<object> parameters)
        {
            Match m;
            if ((m = Regex.Match(text, @"^\s*CREATE\s+TABLE\s+" + table + @"\s*\((?<c>.*)\)\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline)).Success)
            {
                string name = m.Groups["t"].Value.TrimStart('[').TrimEnd(']').Trim('\'').TrimEnd('$');
                if (workbook.GetSheet(name) != null)
                    throw new InvalidOperationException("Table '" + name + "' already exists.");
                IRow row = workbook.CreateSheet(name).CreateRow(0);
                Dictionary<string, string> types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (string definition in Regex.Split(m.Groups["c"].Value, @",(?![^(]*\))"))
                {
                    Match d = Regex.Match(definition, @"^\s*(\[(?<n>[^\]]+)\]|(?<n>\S+))\s*(?<type>.*)$");
                    row.CreateCell(row.Cells.Count).SetCellValue(d.Groups["n"].Value);
                    types[d.Groups["n"].Value] = d.Groups["type"].Value.Trim().ToLowerInvariant();
                }
                createdTypes[name] = types;
            }
            else if ((m = Regex.Match(text, @"^\s*DROP\s+TABLE\s+" + table + @"\s*$", RegexOptions.IgnoreCase)).Success)
            {
                workbook.RemoveSheetAt(workbook.GetSheetIndex(sheet(m.Groups["t"].Value)));
            }
            else if ((m = Regex.Match(text, @"^\s*INSERT\s+INTO\s+" + table + @"\s*\((?<c>[^)]*)\)\s*VALUES\s*\((?<v>.*)\)\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline)).Success)
            {
                ISheet target = sheet(m.Groups["t"].Value);
                Dictionary<string, string> types;
                createdTypes.TryGetValue(target.SheetName, out types);
                List<string> names = columnNames(target);
                IRow row = target.CreateRow(target.PhysicalNumberOfRows == 0 ? 0 : target.LastRowNum + 1);
                string[] columns = m.Groups["c"].Value.Split(',');
                for (int i = 0; i < columns.Length; i++)
                {
                    string column = columns[i].Trim().TrimStart('[').TrimEnd(']');
                    int index = names.FindIndex(n => string.Equals(n, column, StringComparison.OrdinalIgnoreCase));
                    if (index == -1)
                        throw new InvalidOperationException("The INSERT INTO statement contains the following unknown field name: '" + column + "'.");
                    string type;
                    if (types == null || !types.TryGetValue(column, out type)) type = string.Empty;
                    setCell(row.CreateCell(index), i < parameters.Count ? parameters[i] : null, type);
                }
            }
            else
            {
                throw new InvalidOperationException("Syntax error in the statement: " + text);
            }
            changed = true;
            return 1;
        }

        /// <summary>The first row's texts with HDR=Yes, else F1, F2, ... up to the widest row.</summary>
        private List<string> columnNames(ISheet source)
        {
            List<string> names = new List<string>();
            IRow first = source.PhysicalNumberOfRows == 0 ? null : source.GetRow(source.FirstRowNum);
            int width = 0;
            for (int r = source.FirstRowNum; r <= source.LastRowNum; r++)
                if (source.GetRow(r) != null) width = Math.Max(width, source.GetRow(r).LastCellNum);
            for (int c = 0; c < width; c++)
            {
                object name = header && first != null ? cellValue(first.GetCell(c)) : null;
                names.Add(name == null ? "F" + (c + 1) : Convert.ToString(name, CultureInfo.InvariantCulture));
            }
            return names;
        }

        private void setCell(ICell cell, object value, string type)
        {
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            double number;
            DateTime date;
            if (value == null || value is DBNull || text.Length == 0)
                cell.SetBlank();
            else if (Regex.IsMatch(type, "^(decimal|float|double|numeric|number|real|int|integer|currency|money)") && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                cell.SetCellValue(number);
            else if (Regex.IsMatch(type, "^(date|datetime)") && (DateTime.TryParseExact(text, "dd-MM-yy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date) || DateTime.TryParse(text, out date)))
            {
                cell.SetCellValue(date);
                if (dateStyle == null)
                {
                    dateStyle = workbook.CreateCellStyle();
                    dateStyle.DataFormat = workbook.CreateDataFormat().GetFormat("m/d/yy");
                }
                cell.CellStyle = dateStyle;
            }
            else
                cell.SetCellValue(text);
        }

        private static object cellValue(ICell cell)
        {
            if (cell == null) return null;
            CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            if (type == CellType.Numeric) return DateUtil.IsCellDateFormatted(cell) ? (object)cell.DateCellValue : cell.NumericCellValue;
            if (type == CellType.Boolean) return cell.BooleanCellValue;
            if (type == CellType.String && cell.StringCellValue.Length > 0) return cell.StringCellValue;
            return null;
        }

        internal OleDbDataReader Select(string text)
        {
            Match m = Regex.Match(text, @"^\s*SELECT\s+\*\s+FROM\s+" + table + @"\s*$", RegexOptions.IgnoreCase);
            if (!m.Success)
                throw new InvalidOperationException("Syntax error in the statement: " + text);
            ISheet source = sheet(m.Groups["t"].Value);
            List<string> names = columnNames(source);
            DataTable result = new DataTable(source.SheetName);
            List<object[]> rows = new List<object[]>();
            List<ICell[]> cells = new List<ICell[]>();
            int firstData = source.FirstRowNum + (header ? 1 : 0);
            for (int r = firstData; source.PhysicalNumberOfRows > 0 && r <= source.LastRowNum; r++)
            {
                IRow row = source.GetRow(r);
                object[] values = new object[names.Count];
                ICell[] rowCells = new ICell[names.Count];
                for (int c = 0; c < names.Count; c++)
                {
                    rowCells[c] = row == null ? null : row.GetCell(c);
                    values[c] = cellValue(rowCells[c]);
                }
                rows.Add(values);
                cells.Add(rowCells);
            }
            DataFormatter formatter = new DataFormatter(CultureInfo.InvariantCulture);
            for (int c = 0; c < names.Count; c++)
            {
                Type type = null;
                foreach (object[] values in rows)
                    if (values[c] != null) type = type == null || type == values[c].GetType() ? values[c].GetType() : typeof(string);
                result.Columns.Add(names[c], type ?? typeof(string));
                if (type == typeof(string))
                    for (int r = 0; r < rows.Count; r++)
                        if (rows[r][c] != null && !(rows[r][c] is string)) rows[r][c] = formatter.FormatCellValue(cells[r][c]);
            }
            foreach (object[] values in rows)
            {
                DataRow row = result.NewRow();
                for (int c = 0; c < values.Length; c++) row[c] = values[c] ?? DBNull.Value;
                result.Rows.Add(row);
            }
            return new OleDbDataReader(result);
        }
    }

    internal class OleDbParameterCollection
    {
        internal readonly List<object> Values = new List<object>();

        /// <summary>
        /// The value is queued by position and nothing is returned, whereas the public method
        /// returns the new OleDbParameter. The real provider also binds OleDb parameters by
        /// position, not by name.
        /// </summary>
        public void AddWithValue(string parameterName, object value)
        {
            Values.Add(value);
        }
    }

    internal class OleDbCommand
    {
        private readonly OleDbConnection connection;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            CommandText = cmdText;
            this.connection = connection;
            Parameters = new OleDbParameterCollection();
        }

        public string CommandText { get; set; }
        public OleDbParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            // There is no check that the connection is open, so a closed one fails on its null
            // workbook. The real command throws InvalidOperationException when its connection is
            // not open.
            return connection.Execute(CommandText, Parameters.Values);
        }

        public OleDbDataReader ExecuteReader()
        {
            return connection.Select(CommandText);
        }
    }

    /// <summary>The rows of one SELECT, read forward; the members that no caller reads are not supported.</summary>
    internal class OleDbDataReader : IDataReader
    {
        private readonly DataTable rows;
        private int current = -1;

        internal OleDbDataReader(DataTable rows)
        {
            this.rows = rows;
        }

        public bool Read() { return ++current < rows.Rows.Count; }
        /// <summary>
        /// Close only moves past the last row, so a later Read returns false, whereas the real
        /// reader throws InvalidOperationException on a read after closing.
        /// </summary>
        public void Close() { current = rows.Rows.Count; }
        public int FieldCount { get { return rows.Columns.Count; } }
        public string GetName(int i) { return rows.Columns[i].ColumnName; }
        public Type GetFieldType(int i) { return rows.Columns[i].DataType; }
        /// <summary>
        /// Before the first Read, or past the last row, this fails with an index error, whereas the
        /// real reader throws InvalidOperationException.
        /// </summary>
        public object GetValue(int i) { return rows.Rows[current][i]; }
        /// <summary>
        /// Any value is converted to text, whereas the real reader throws InvalidCastException for
        /// a column that is not a string.
        /// </summary>
        public string GetString(int i) { return Convert.ToString(GetValue(i), CultureInfo.InvariantCulture); }
        public bool IsDBNull(int i) { return GetValue(i) is DBNull; }
        public void Dispose() { Close(); }

        /// <summary>
        /// These members throw here, whereas the real reader implements them, including IsClosed
        /// and the typed getters.
        /// </summary>
        int IDataReader.Depth { get { throw new NotSupportedException(); } }
        bool IDataReader.IsClosed { get { throw new NotSupportedException(); } }
        int IDataReader.RecordsAffected { get { throw new NotSupportedException(); } }
        DataTable IDataReader.GetSchemaTable() { throw new NotSupportedException(); }
        bool IDataReader.NextResult() { throw new NotSupportedException(); }
        object IDataRecord.this[int i] { get { throw new NotSupportedException(); } }
        object IDataRecord.this[string name] { get { throw new NotSupportedException(); } }
        bool IDataRecord.GetBoolean(int i) { throw new NotSupportedException(); }
        byte IDataRecord.GetByte(int i) { throw new NotSupportedException(); }
        long IDataRecord.GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) { throw new NotSupportedException(); }
        char IDataRecord.GetChar(int i) { throw new NotSupportedException(); }
        long IDataRecord.GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) { throw new NotSupportedException(); }
        IDataReader IDataRecord.GetData(int i) { throw new NotSupportedException(); }
        string IDataRecord.GetDataTypeName(int i) { throw new NotSupportedException(); }
        DateTime IDataRecord.GetDateTime(int i) { throw new NotSupportedException(); }
        decimal IDataRecord.GetDecimal(int i) { throw new NotSupportedException(); }
        double IDataRecord.GetDouble(int i) { throw new NotSupportedException(); }
        float IDataRecord.GetFloat(int i) { throw new NotSupportedException(); }
        Guid IDataRecord.GetGuid(int i) { throw new NotSupportedException(); }
        short IDataRecord.GetInt16(int i) { throw new NotSupportedException(); }
        int IDataRecord.GetInt32(int i) { throw new NotSupportedException(); }
        long IDataRecord.GetInt64(int i) { throw new NotSupportedException(); }
        int IDataRecord.GetOrdinal(string name) { throw new NotSupportedException(); }
        int IDataRecord.GetValues(object[] values) { throw new NotSupportedException(); }
    }
}

// STAND-IN for the ExcelLibrary package (ExcelLibrary.SpreadSheet), which is not served on NuGet here.
// It holds only the members that EvriRio's ExcelFile2OutputStream calls: Workbook, Workbook.Worksheets.Add,
// Workbook.Save(path), Worksheet(name), Worksheet.Cells[row, col] = new Cell(value, CellFormat.General/Date).
// File format: the real package writes BIFF8 (.xls in an OLE2 container); this stand-in writes an
// Excel 2003 XML Spreadsheet (SpreadsheetML, UTF-8) with XmlWriter, which Excel and LibreOffice open
// (Excel may warn that the content does not match an .xls extension).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

namespace ExcelLibrary.SpreadSheet
{
    public class CellFormat
    {
        public static readonly CellFormat General = new CellFormat(null);
        public static readonly CellFormat Date = new CellFormat("Short Date");

        internal readonly string NumberFormat;

        private CellFormat(string numberFormat)
        {
            NumberFormat = numberFormat;
        }
    }

    public class Cell
    {
        public Cell(object value, CellFormat format)
        {
            Value = value;
            Format = format ?? CellFormat.General;
        }

        public object Value { get; set; }
        public CellFormat Format { get; set; }
    }

    public class CellCollection
    {
        internal readonly SortedDictionary<int, SortedDictionary<int, Cell>> Rows = new SortedDictionary<int, SortedDictionary<int, Cell>>();

        public Cell this[int row, int col]
        {
            get
            {
                SortedDictionary<int, Cell> cells;
                Cell cell;
                if (Rows.TryGetValue(row, out cells) && cells.TryGetValue(col, out cell)) return cell;
                return null;
            }
            set
            {
                SortedDictionary<int, Cell> cells;
                if (!Rows.TryGetValue(row, out cells))
                {
                    cells = new SortedDictionary<int, Cell>();
                    Rows[row] = cells;
                }
                cells[col] = value;
            }
        }
    }

    public class Worksheet
    {
        public Worksheet(string name)
        {
            Name = name;
            Cells = new CellCollection();
        }

        public string Name { get; set; }
        public CellCollection Cells { get; private set; }
    }

    public class Workbook
    {
        private const string ss = "urn:schemas-microsoft-com:office:spreadsheet";

        public Workbook()
        {
            Worksheets = new List<Worksheet>();
        }

        public List<Worksheet> Worksheets { get; private set; }

        public void Save(string file)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(false);
            settings.Indent = true;
            using (XmlWriter w = XmlWriter.Create(file, settings))
            {
                w.WriteStartDocument();
                w.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
                w.WriteStartElement("", "Workbook", ss);
                w.WriteAttributeString("xmlns", "ss", null, ss);

                w.WriteStartElement("", "Styles", ss);
                w.WriteStartElement("", "Style", ss);
                w.WriteAttributeString("ss", "ID", ss, "Date");
                w.WriteStartElement("", "NumberFormat", ss);
                w.WriteAttributeString("ss", "Format", ss, CellFormat.Date.NumberFormat);
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();

                foreach (Worksheet sheet in Worksheets)
                {
                    w.WriteStartElement("", "Worksheet", ss);
                    w.WriteAttributeString("ss", "Name", ss, sheet.Name);
                    w.WriteStartElement("", "Table", ss);
                    foreach (KeyValuePair<int, SortedDictionary<int, Cell>> row in sheet.Cells.Rows)
                    {
                        w.WriteStartElement("", "Row", ss);
                        w.WriteAttributeString("ss", "Index", ss, (row.Key + 1).ToString(CultureInfo.InvariantCulture));
                        foreach (KeyValuePair<int, Cell> cell in row.Value)
                        {
                            writeCell(w, cell.Key, cell.Value);
                        }
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                    w.WriteEndElement();
                }

                w.WriteEndElement();
                w.WriteEndDocument();
            }
        }

        private static void writeCell(XmlWriter w, int col, Cell cell)
        {
            w.WriteStartElement("", "Cell", ss);
            w.WriteAttributeString("ss", "Index", ss, (col + 1).ToString(CultureInfo.InvariantCulture));
            object value = cell == null ? null : cell.Value;
            if (value is DateTime && cell.Format.NumberFormat != null)
            {
                w.WriteAttributeString("ss", "StyleID", ss, "Date");
            }
            if (value != null && !(value is DBNull))
            {
                string type;
                string text;
                if (value is DateTime)
                {
                    type = "DateTime";
                    text = ((DateTime)value).ToString("yyyy-MM-dd'T'HH:mm:ss.fff", CultureInfo.InvariantCulture);
                }
                else if (value is bool)
                {
                    type = "Boolean";
                    text = ((bool)value) ? "1" : "0";
                }
                else if (value is decimal || value is double || value is float || value is int || value is long
                    || value is short || value is byte || value is uint || value is ulong || value is ushort || value is sbyte)
                {
                    type = "Number";
                    text = Convert.ToString(value, CultureInfo.InvariantCulture);
                }
                else
                {
                    type = "String";
                    text = value.ToString();
                }
                w.WriteStartElement("", "Data", ss);
                w.WriteAttributeString("ss", "Type", ss, type);
                w.WriteString(text);
                w.WriteEndElement();
            }
            w.WriteEndElement();
        }
    }
}

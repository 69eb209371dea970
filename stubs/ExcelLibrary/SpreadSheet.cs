// STAND-IN for the ExcelLibrary package (ExcelLibrary.SpreadSheet), which is not served on NuGet here.
// It holds only the members that EvriRio's ExcelFile2OutputStream calls: Workbook, Workbook.Worksheets.Add,
// Workbook.Save(path), Worksheet(name), Worksheet.Cells[row, col] = new Cell(value, CellFormat.General/Date).
// Like the real package it writes an Excel 97-2003 workbook (BIFF8 .xls), handing the writing on to NPOI:
// numbers as numbers, dates as dates in the system's short date format, everything else as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace ExcelLibrary.SpreadSheet
{
    /// <summary>
    /// The real ExcelLibrary gives its empty cell (Cell.EmptyCell) for an unset cell, where this
    /// stub gives null, so code that reads unset cells back behaves differently.
    /// </summary>
    public class CellFormat
    {
        public static readonly CellFormat General = new CellFormat(null);
        public static readonly CellFormat Date = new CellFormat("m/d/yy");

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
        public Workbook()
        {
            Worksheets = new List<Worksheet>();
        }

        public List<Worksheet> Worksheets { get; private set; }

        public void Save(string file)
        {
            HSSFWorkbook book = new HSSFWorkbook();
            ICellStyle date = book.CreateCellStyle();
            date.DataFormat = book.CreateDataFormat().GetFormat(CellFormat.Date.NumberFormat);
            foreach (Worksheet sheet in Worksheets)
            {
                ISheet target = book.CreateSheet(sheet.Name);
                foreach (KeyValuePair<int, SortedDictionary<int, Cell>> row in sheet.Cells.Rows)
                {
                    IRow targetRow = target.CreateRow(row.Key);
                    foreach (KeyValuePair<int, Cell> cell in row.Value)
                    {
                        writeCell(targetRow, cell.Key, cell.Value, date);
                    }
                }
            }
            using (FileStream stream = new FileStream(file, FileMode.Create))
            {
                book.Write(stream);
            }
        }

        private static void writeCell(IRow row, int col, Cell cell, ICellStyle date)
        {
            object value = cell == null ? null : cell.Value;
            if (value == null || value is DBNull)
            {
                return;
            }
            ICell target = row.CreateCell(col);
            if (value is DateTime)
            {
                target.SetCellValue((DateTime)value);
                if (cell.Format.NumberFormat != null)
                {
                    target.CellStyle = date;
                }
            }
            else if (value is bool)
            {
                target.SetCellValue((bool)value);
            }
            else if (value is decimal || value is double || value is float || value is int || value is long
                || value is short || value is byte || value is uint || value is ulong || value is ushort || value is sbyte)
            {
                target.SetCellValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }
            else
            {
                target.SetCellValue(value.ToString());
            }
        }
    }
}

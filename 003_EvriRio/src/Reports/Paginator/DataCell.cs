/*
 * Holds a single typed value with a column width and two alignments. Alignment places the text
 * inside the cell, while PageAlignment tells CellsLine which part of the line the cell joins.
 * FormatAsString converts Data according to Type and forces the result to exactly Width
 * characters.
 */
using System;
using System.Windows.Forms;

namespace EvriRio.Reports.Paginator
{
    public class DataCell
    {
        public DataCellType Type;
        public object Data;
        public int Width;
        public int Decimals;
        public HorizontalAlignment Alignment;
        public HorizontalAlignment PageAlignment;

        public string FormatAsString()
        {
            // A type not handled below leaves an empty string, which is then padded to Width.
            string result = string.Empty;
            if(Type==DataCellType.StringValue)
                result = Cv.ToString(Data);
            else if (Type == DataCellType.IntegerValue)
                result = Cv.ToString(Cv.ToInteger(Data));
            else if (Type == DataCellType.DateValue)
                result = Cv.ToString(Cv.ToDateTime(Data));
            else if (Type == DataCellType.DecimalValue)
                result = Cv.ToString(Cv.ToDecimal(Data),Decimals);

            // For example, Width 5 right-aligned turns "42" into "   42", while "123456" is cut to
            // "12345" whatever the alignment. Width 0 yields an empty string.
            if (result.Length < Width)
            {
                if (Alignment == HorizontalAlignment.Left)
                    result = result.PadRight(Width);
                else if (Alignment == HorizontalAlignment.Right)
                    result = result.PadLeft(Width);
                else if (Alignment == HorizontalAlignment.Center)
                    result = QuarofenStr.PadCenter(result, Width);
            }
            else if (result.Length > Width)
                result = result.Substring(0,Width);

            return result;
        }
    }
}

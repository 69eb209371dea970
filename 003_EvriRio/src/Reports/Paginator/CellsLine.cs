/*
 * One output line, made of a list of cells plus the type, related record and header/footer flags
 * that the paginator sets before sending it. FormatAsString groups cells into left, center and
 * right parts by their PageAlignment, appending each cell's own formatted text. It then either
 * returns the left part, joins the parts, or justifies them across a fixed line length.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace EvriRio.Reports.Paginator
{
    public class CellsLine
    {
        private List<DataCell> cells = new List<DataCell>();

        public List<DataCell> Cells { get { return cells; } }

        public CellsLineType Type;
        public Record RelatedRecord;
        public bool IsHeader;
        public bool IsFooter;

        public string FormatAsString(int lineLength, bool includeSpaceSeparators)
        {
            StringBuilder leftPart = new StringBuilder(), centerPart = new StringBuilder(), rightPart = new StringBuilder();

            foreach (DataCell cell in cells)
            {
                StringBuilder sb = null;
                if (cell.PageAlignment == HorizontalAlignment.Left)
                    sb = leftPart;
                else if (cell.PageAlignment == HorizontalAlignment.Center)
                    sb = centerPart;
                else if (cell.PageAlignment == HorizontalAlignment.Right)
                    sb = rightPart;
                else
                    continue;

                if (includeSpaceSeparators && sb.Length > 0) sb.Append(' ');
                sb.Append(cell.FormatAsString());
            }

            string result = null;
            // With only left cells, the text is returned as built, without padding to lineLength.
            if (centerPart.Length == 0 && rightPart.Length == 0)
            {
                result = leftPart.ToString();
            }
            else
            {
                // A zero lineLength joins the three parts in order, with single spaces between
                // them when separators are requested.
                if (lineLength == 0)
                {
                    result = leftPart.ToString() + (includeSpaceSeparators ? " ": string.Empty) + centerPart.ToString() + (includeSpaceSeparators ? " " : string.Empty) + rightPart.ToString();
                }
                else
                {
                    // The center part is centred in a line of spaces, then the left part is
                    // written from column 0 and the right part so that it ends at lineLength. For
                    // example, with lineLength 20 and center "ABCD", PadLeft(12) puts 8 spaces
                    // before it and PadRight(20) fills the line to 20.
                    result = centerPart.ToString().PadLeft((lineLength + centerPart.Length)/2).PadRight(lineLength);
                    result = QuarofenStr.SetSubStr(result, leftPart.ToString(), 0, leftPart.Length);
                    result = QuarofenStr.SetSubStr(result, rightPart.ToString(), lineLength - rightPart.Length, rightPart.Length);
                }
            }

            return result;
        }
    }
}

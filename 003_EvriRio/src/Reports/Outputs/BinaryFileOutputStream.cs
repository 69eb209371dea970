/*
 * Writes a report's cell rows to a file as plain text, one line per row, in the given encoding.
 */
using System;
using System.Text;
using System.IO;
using EvriRio.Reports.Paginator;

namespace EvriRio.Reports.Outputs
{
    public class BinaryFileOutputStream : OutputStreamBase
    {
        public BinaryFileOutputStream(String filename, Encoding encoding)
        {
            this.filename = filename;
            this.encoding = encoding;
        }

        string filename = "";
        Encoding encoding;
        StreamWriter writer;

        protected override void onBeforeReport()
        {
            // The file is created or overwritten when the report starts and closed only by
            // onAfterReport, so the two must come in that order.
            this.writer = new StreamWriter(this.filename, false, this.encoding);
        }

        protected override void onLineAvailable(CellsLine line)
        {
                // Only Cells lines are written; page breaks, horizontal lines and the finish
                // marker leave no trace in the file.
                if (line.Type != CellsLineType.PageBreak &&
                    line.Type != CellsLineType.HorizontalLine &&
                    line.Type != CellsLineType.PageBreak &&
                    line.Type != CellsLineType.ReportFinished &&
                    line.Type == CellsLineType.Cells)
                {
                    String asString = line.FormatAsString(0, false);
                    writer.WriteLine(asString);
                }
        }

        protected override void onAfterReport()
        {
            this.writer.Close();
        }
    }
}

/*
 * Writes a report to a text file as fixed-width lines, with rules drawn as dashes; the file is
 * created or overwritten when the report starts.
 */
using System;
using System.Text;
using System.IO;
using EvriRio.Reports.Paginator;

namespace EvriRio.Reports.Outputs
{
    public class TextFileOutputStream : OutputStreamBase
    {
        public TextFileOutputStream(String filename, Encoding encoding)
        {
            this.filename = filename;
            this.encoding = encoding;
        }

        string filename = "";
        Encoding encoding;
        StreamWriter writer;
        int lineWidth = 136; // Για τους εκτυπωτές

        protected override void onBeforeReport()
        {
            this.writer = new StreamWriter(this.filename, false, this.encoding);
        }

        protected override void onLineAvailable(CellsLine line)
        {
            // Page breaks and the finish marker write nothing, so the file runs as one continuous
            // list.
            if (line.Type != CellsLineType.PageBreak)
            {
                if (line.Type == CellsLineType.HorizontalLine)
                {
                    // A horizontal line becomes 136 dashes, matching the width used for formatted
                    // lines.
                    String charAtPageEnd = new String('-', lineWidth);
                    writer.WriteLine(charAtPageEnd);
                }
                else if (line.Type == CellsLineType.PageBreak)
                {
                    String charAtPageEnd = new String('=', lineWidth);
                    writer.WriteLine(charAtPageEnd);
                }
                else if (line.Type != CellsLineType.ReportFinished)
                {
                    // Other lines are formatted to the same 136-character width.
                    String charAtPageEnd = line.FormatAsString(lineWidth, true);
                    writer.WriteLine(charAtPageEnd);
                }
            }
        }

        protected override void onAfterReport()
        {
            // Closing flushes the writer, so lines written earlier may not be in the file until
            // this runs.
            this.writer.Close();
        }
    }
}

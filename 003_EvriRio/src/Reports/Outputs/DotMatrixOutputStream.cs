/*
 * Sends a paginated report to a dot-matrix printer as raw text. The constructor's line count sets
 * the paginator's page length, and the report start opens a raw buffer. Each line is then printed
 * or turned into a page eject, and the report end sends the buffer as one job.
 */
using System;
using System.Text;
using EvriRio.Reports.Paginator;

namespace EvriRio.Reports.Outputs
{
    public class DotMatrixOutputStream : OutputStreamBase
    {
        public DotMatrixOutputStream(String printerName, String jobName, bool isNarrow, int linesPerPage)
        {
            this.printerName = printerName;
            this.jobName = jobName;
            this.isNarrow = isNarrow;
            this.linesPerPage = linesPerPage;
        }

        string printerName = "";
        string jobName = "";
        bool isNarrow = false;
        int linesPerPage = 0;
        /// <summary>
        /// Width in characters of horizontal rules and of each formatted line.
        /// </summary>
        int lineWidth = 136;

        /// <summary>
        /// Runs on every Paginator assignment, so the page length always follows the value given to
        /// the constructor.
        /// </summary>
        protected override void onPaginatorChanged()
        {
            base.onPaginatorChanged();

            // Καταχώριση τιμών από το print form που συνδέθηκε
            this.Paginator.PageLines = linesPerPage;
        }

        protected override void onBeforeReport()
        {
            RawPrinter.Start();
            if (isNarrow)
            {
                // Condensed mode is switched on before any line and off again before the flush, so
                // the whole report prints narrow.
                RawPrinter.Print(RawPrinter.CondensedOn);
            }
        }

        protected override void onLineAvailable(CellsLine line)
        {
            if (line.Type == CellsLineType.PageBreak)
            {
                RawPrinter.EjectPage();
            }
            else if (line.Type == CellsLineType.HorizontalLine)
            {
                RawPrinter.PrintLine(new string('-', lineWidth));
            }
            else if (line.Type == CellsLineType.PageBreak)
            {
                RawPrinter.PrintLine(new string('=', lineWidth));
            }
            else if (line.Type == CellsLineType.ReportFinished)
            {
                RawPrinter.EjectPage();
            }
            else
            {
                RawPrinter.PrintLine(line.FormatAsString(lineWidth, true));
            }
        }

        protected override void onAfterReport()
        {
            if (isNarrow)
            {
                RawPrinter.Print(RawPrinter.CondensedOff);
            }
            RawPrinter.Flush(this.printerName, this.jobName, Encoding.GetEncoding(737));
        }
    }
}

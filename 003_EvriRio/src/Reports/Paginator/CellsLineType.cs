using System;

namespace EvriRio.Reports.Paginator
{
    /// <summary>
    /// Kind of line sent to the paginator; only Cells carries data cells.
    /// </summary>
    public enum CellsLineType
    {
        Cells,                      // or Row or DataRow
        HorizontalLine,             // input: CellsLine { String, HorizontalAlign } 
        HorizontalLineDouble,       // ^
        /// <summary>
        /// PageBreak and ReportFinished carry no input; ReportFinished ends the stream.
        /// </summary>
        PageBreak,                  // no input
        ReportFinished             // no input
    }
}

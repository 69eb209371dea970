/*
 * Builds an Excel workbook from a report's cell rows: one worksheet, one row per Cells line and
 * one column per cell, saved to the file when the report ends.
 */
using System;
using EvriRio.Reports.Paginator;
using ExcelLibrary.SpreadSheet;

namespace EvriRio.Reports.Outputs
{
    public class ExcelFile2OutputStream : OutputStreamBase
    {
        public ExcelFile2OutputStream(String filename)
        {
            this.filename = filename;
        }

        string filename;
        private Workbook workbook;
        private Worksheet worksheet;
        private int currentRowNo;

        protected override void onBeforeReport()
        {
            this.workbook = new Workbook();
            this.worksheet = new Worksheet("Sheet1");
            // Each report starts a new workbook and writes from row 0.
            this.currentRowNo = 0;
        }

        protected override void onLineAvailable(CellsLine line)
        {
            if (line.Type != CellsLineType.PageBreak &&
                line.Type != CellsLineType.HorizontalLine &&
                line.Type != CellsLineType.PageBreak &&
                line.Type != CellsLineType.ReportFinished &&
                line.Type == CellsLineType.Cells)
            {
                // Σάρωση των κελιών της γραμμής
                ModelBase modelBase = new ModelBase();

                for (int colNo = 0; colNo < line.Cells.Count; colNo++)
                {
                    Object data = line.Cells[colNo].Data;

                    CellFormat cellFormat;
                    // DateTime values get the date format so they show as dates; all other data,
                    // numbers and text alike, goes in with the general format.
                    if (data is DateTime)
                        cellFormat = CellFormat.Date;
                    else
                        cellFormat= CellFormat.General;

                    this.worksheet.Cells[this.currentRowNo, colNo] = new Cell(data, cellFormat);
                }

                this.currentRowNo++;
            }
        }

        protected override void onAfterReport()
        {
            // The sheet is attached only now, after every row is in, and the save writes the whole
            // workbook at once.
            this.workbook.Worksheets.Add(this.worksheet);
            this.workbook.Save(this.filename);
        }
    }
}

/*
 * Turns report calls into a stream of CellsLine objects. Lines go to OutputEvent subscribers, or
 * through the BackgroundWorker's progress reports when useWorkerForOutput is set. Cells accumulate
 * in currentCellsLine until a line-ending call sends that line and starts a new one. Before each
 * line, checkBeforePrintLine raises FooterNeeded and a page break once the page body is full, and
 * HeaderNeeded at the top of each page. Header and footer handlers call back into the same Add and
 * line methods; the inside flags stop them from recursing and mark their lines.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace EvriRio.Reports.Paginator
{
	public class StreamingPaginator : IReportPaginator
	{
		protected int pageNo = 1;
		/// <summary>
		/// Defaults to Int32.MaxValue, so pages never break on their own until a page length is
		/// set.
		/// </summary>
		protected int pageLines = Int32.MaxValue;
		/// <summary>
		/// Lines kept free at the bottom of each page for the footer.
		/// </summary>
		protected int footerLines;
		protected BackgroundWorker worker;

        public StreamingPaginator(BackgroundWorker worker, bool useWorkerForOutput = false)
		{
			this.worker = worker;
            this.useWorkerForOutput = useWorkerForOutput;
		}

        public int PageNo
        {
            get { return pageNo; }
            set { pageNo = value; }
        }

        public int PageLines { 
			get { return pageLines; } 
			set { pageLines = value; }
		}
		
		public int FooterLines { 
			get { return footerLines; } 
			set { footerLines = value; }
		}

        /// <summary>
        /// When lines travel through ReportProgress, percentage reports are skipped and the
        /// progress channel carries only lines.
        /// </summary>
        public void NotifyProgress(int percentage)
        {
            if (UseWorkerForOutput) return;
            this.worker.ReportProgress(percentage);
        }

        public bool Canceled
		{
            // Reads the worker's CancellationPending, so the worker passed to the constructor must
            // not be null.
            get { return this.worker.CancellationPending; }
		}

        // A report run inside another on the same paginator (JournalYpokatast's sub-journals)
        // writes into the outer run's output: only the outermost run opens and closes it.
        int reportDepth;

        public void BeforeReport()
        {
            // For example, the outer run takes depth 0 to 1 and sends BeforeReport, and an inner
            // run takes it to 2 and sends nothing. AfterReport sends only when the depth falls
            // from 1 back to 0.
            if (reportDepth++ == 0) onBeforeReport();
        }

        public void AfterReport()
        {
            if (--reportDepth == 0) onAfterReport();
        }
		
		public event PaginatorHeaderEventHandler HeaderNeeded;
		protected void onHeaderNeeded()
		{
			if(HeaderNeeded!=null) HeaderNeeded(this);
		}

		public event PaginatorFooterEventHandler FooterNeeded;
		protected void onFooterNeeded(bool reportFinished)
		{
			if(FooterNeeded!=null) FooterNeeded(this,reportFinished);
		}

		/// <summary>
		/// Starts true, so the first line printed raises the first page header.
		/// </summary>
		private bool pageHeaderPending = true;
		private int pageLinesSoFar = 0;
		private CellsLine currentCellsLine = new CellsLine();
		private bool insideHeader = false, insideFooter = false;
        private bool useWorkerForOutput = false;

		public virtual void AddEmptyCell(int width)
		{
			checkBeforePrintLine();
			appendCell(DataCellType.StringValue, String.Empty, width);
		}

		public virtual void AddString(string what, int width, HorizontalAlignment alignment = HorizontalAlignment.Left)
		{
			checkBeforePrintLine();
			appendCell(DataCellType.StringValue, what, width, 0, alignment);
		}

        public virtual void AddDecimal(Decimal what, int width, int decimals)
		{
			checkBeforePrintLine();
			appendCell(DataCellType.DecimalValue, what, width, decimals, HorizontalAlignment.Right);
		}

		public virtual void AddInteger(int what, int width)
		{
			checkBeforePrintLine();
			appendCell(DataCellType.IntegerValue, what, width, 0, HorizontalAlignment.Right);
		}

        public virtual void AddDate(DateTime what, int width)
		{
			checkBeforePrintLine();
			appendCell(DataCellType.DateValue, what, width);
		}

		/// <summary>
		/// No page check happens here; it relies on the Add call that began the line. The finished
		/// line counts toward the page.
		/// </summary>
		public virtual void LineFinished(Record relatedRecord = null)
		{
			sendLine(CellsLineType.Cells, relatedRecord);			pageLinesSoFar++;
		}

		public void JustifiedLine(string leftAligned, string centered, string rightAligned)
		{
			checkBeforePrintLine();
            // Each non-empty part becomes a cell exactly its own length wide. Its page alignment
            // lets CellsLine justify it across the line.
            if (leftAligned!=null && leftAligned.Length>0) appendCell(DataCellType.StringValue, leftAligned, leftAligned.Length, 0, HorizontalAlignment.Left, HorizontalAlignment.Left);
            if (centered != null && centered.Length > 0) appendCell(DataCellType.StringValue, centered, centered.Length, 0, HorizontalAlignment.Center, HorizontalAlignment.Center);
            if (rightAligned != null && rightAligned.Length > 0) appendCell(DataCellType.StringValue, rightAligned, rightAligned.Length, 0, HorizontalAlignment.Right, HorizontalAlignment.Right);
            sendLine(CellsLineType.Cells,null);			pageLinesSoFar++;
		}

		public void SeparatorLine(bool doubleRuler = false)
		{
			checkBeforePrintLine();
			sendLine(doubleRuler?CellsLineType.HorizontalLineDouble:CellsLineType.HorizontalLine,null);			pageLinesSoFar++;
		}

        /// <summary>
        /// The page-break line is not counted. The count restarts, the page number advances, and
        /// the header is only armed, to be raised before the next printed line.
        /// </summary>
        public void PageFinished()
		{
			sendLine(CellsLineType.PageBreak,null);
			pageLinesSoFar = 0;
            pageNo++;
			pageHeaderPending = true;
		}

		/// <summary>
		/// Raises the final footer with reportFinished set and its lines flagged as footer, then
		/// sends the ReportFinished marker. No page break is sent.
		/// </summary>
		public void ReportFinished()
		{
			insideFooter = true;
			onFooterNeeded(true);
			insideFooter = false;

			sendLine(CellsLineType.ReportFinished,null);
			pageLinesSoFar = 0;
		}

		private void checkBeforePrintLine()
		{
			// For example, with pageLines 60 and footerLines 3, once 57 lines are counted the next
			// print first raises the footer, then breaks the page. insideFooter keeps the footer's
			// own lines from triggering this again.
			if(!insideFooter && pageLinesSoFar >= pageLines-footerLines)
			{
				insideFooter = true;
				onFooterNeeded(false);
				insideFooter = false;
				PageFinished();
			}
			// Header lines count toward the page, like any other line.
			if(!insideHeader && pageHeaderPending)
			{
				insideHeader = true;
				onHeaderNeeded();
				insideHeader = false;
				pageHeaderPending = false;
			}
		}

        public bool UseWorkerForOutput
        {
            get { return useWorkerForOutput; }
        }

        public event StreamingPaginatorEventHandler OutputEvent;

        private void onBeforeReport()
        {
            if (OutputEvent != null) OutputEvent(this, new StreamingPaginatorEvent(StreamingPaginatorEventType.BeforeReport));
        }
        private void onLineAvailable()
        {
            StreamingPaginatorEvent paginatorEvent = new StreamingPaginatorEvent(StreamingPaginatorEventType.LineAvailable);
            paginatorEvent.Line = currentCellsLine;

            // ReportProgress hands the line to the worker's ProgressChanged handler. Otherwise it
            // is delivered synchronously on the calling thread.
            if (UseWorkerForOutput)
                worker.ReportProgress(1, paginatorEvent);
            else
                OutputEvent(this, paginatorEvent);
        }
        private void onAfterReport()
        {
            if (OutputEvent != null) OutputEvent(this, new StreamingPaginatorEvent(StreamingPaginatorEventType.AfterReport));
        }

        private void appendCell(DataCellType type, object data = null, int width = 0, int decimals = 0, HorizontalAlignment alignment = HorizontalAlignment.Left, HorizontalAlignment pageAlignment = HorizontalAlignment.Left)
        {
            DataCell cell = new DataCell();
            cell.Type = type;
            cell.Data = data;
            cell.Width = width;
            cell.Decimals = decimals;
            cell.Alignment = alignment;
            cell.PageAlignment = pageAlignment;
            currentCellsLine.Cells.Add(cell);
        }
        /// <summary>
        /// The line is tagged with the current header/footer state and delivered, then replaced by
        /// a fresh CellsLine so the delivered object is not changed by later cells.
        /// </summary>
        private void sendLine(CellsLineType type, Record relatedRecod)
        {
            currentCellsLine.Type = type;
            currentCellsLine.RelatedRecord = relatedRecod;
            currentCellsLine.IsHeader = insideHeader;
            currentCellsLine.IsFooter = insideFooter;
            onLineAvailable();
            currentCellsLine = new CellsLine();
        }
    }

    /// <summary>
    /// Line is filled only for LineAvailable events; the BeforeReport and AfterReport events carry
    /// just their type.
    /// </summary>
    public class StreamingPaginatorEvent
    {
        public StreamingPaginatorEventType Type;
        public CellsLine Line;

        public StreamingPaginatorEvent(StreamingPaginatorEventType type)
        {
            this.Type = type;
        }
    }
}

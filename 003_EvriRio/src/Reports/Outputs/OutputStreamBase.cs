/*
 * Base for report outputs that listen to a StreamingPaginator. Assigning Paginator subscribes to
 * its output events and lets the subclass adjust the paginator. Each event is then routed to one
 * of three empty virtual hooks that subclasses override.
 */
using System;
using EvriRio.Reports.Paginator;

namespace EvriRio.Reports.Outputs
{
    public class OutputStreamBase
    {
        public OutputStreamBase()
        {
        }

        StreamingPaginator paginator;
        public StreamingPaginator Paginator
        {
            get { return paginator; }
            set
            {
                paginator = value;

                // Καταχώριση για να λαμβάνει όλα τα συμβάντα
                paginator.OutputEvent += new StreamingPaginatorEventHandler(paginator_OutputEvent);

                // Called after subscribing, so a subclass can set values such as PageLines on the
                // paginator it was just given.
                onPaginatorChanged();
            }
        }

        private void paginator_OutputEvent(StreamingPaginator sender, StreamingPaginatorEvent args)
        {
            // Event types other than these three are ignored.
            if (args.Type==StreamingPaginatorEventType.BeforeReport)
                onBeforeReport();
            else if (args.Type==StreamingPaginatorEventType.AfterReport)
                onAfterReport();
            else if (args.Type==StreamingPaginatorEventType.LineAvailable)
                onLineAvailable(args.Line);
        }

        protected virtual void onPaginatorChanged()
        {
        }

        // Συμβάντα για τον paginator
        protected virtual void onBeforeReport()
        {
        }

        protected virtual void onAfterReport()
        {
        }

        private void paginator_OnBeforeReport(IReportPaginator sender)
        {
            onBeforeReport();
        }

        private void paginator_OnAfterReport(IReportPaginator sender)
        {
            onAfterReport();
        }

        protected virtual void onLineAvailable(CellsLine line)
        {
        }
    }
}

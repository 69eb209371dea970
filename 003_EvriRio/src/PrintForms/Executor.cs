/*
 * Prints a stored print form or label layout filled with given macro values. It uses raw text
 * output for dot-matrix forms and a .NET PrintDocument for graphical ones. Each public entry loads
 * the record by domain and code from RootTables, then passes its content to a private printer
 * routine. That routine makes one job per copy, each with a new BufferedContentProvider that
 * carries the master and detail macros plus the company macros. For graphical jobs, the per-copy
 * state lives in the docInfo field, which the PrintPage handler reads: the first page event of
 * each job builds the pagination, and later events paint one page after another.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing.Printing;
using System.IO;
using EvriRio.PrintForms.Text;
using System.Diagnostics;
using EvriRio.Reports.Outputs;

namespace EvriRio.PrintForms
{
    /// <summary>
    /// Bundles the options for one print call: domain and code pick the stored record, and the
    /// other fields drive copies, tray, labels and page numbering.
    /// </summary>
    public class ExecutorParams
    {
        public RootDatabase RootTables;
        public string PrintFormDomain = String.Empty;
        public string PrintFormCode = String.Empty;
        public string JobCaption = String.Empty;
        public string PrinterName = String.Empty;
        public string FHMCode = String.Empty;
        /// <summary>
        /// Each copy is a separate pass through the printer routine; a value of zero or less prints
        /// nothing.
        /// </summary>
        public int Copies = 1;
        public int LabelsPerRecord = 1;
        /// <summary>
        /// Used only when it indexes one of the printer's paper sources; otherwise the printer's
        /// default source stays.
        /// </summary>
        public int TrayNum;
        public int FirstLabel;
        /// <summary>
        /// When set, page numbers start at the forced first number, and the provider's PagesCount
        /// uses the forced count instead of the laid-out one; see printDoc_PrintPage.
        /// </summary>
        public bool ForcedPagination = false;
        public int ForcedFirstPageNο = 1;
        public int ForcedPagesCount = -1;

        public ExecutorParams(RootDatabase rootTables)
        {
            this.RootTables = rootTables;
        }
    }

    public class Executor
    {
        /// <summary>
        /// Job state shared with printDoc_PrintPage; each graphical print call replaces it with a
        /// new instance.
        /// </summary>
        PrintDocRuntimeInfo docInfo;

        /// <summary>
        /// Dot-matrix forms go to raw text printing and all others to a graphical printer job; both
        /// use the "Lines" relation for the detail macros. Null macro arguments are replaced by
        /// empty sets further down.
        /// </summary>
        public void PrintAsForm(ExecutorParams ep, CompanyData companyData, PrintFormMacros masterMacros = null, List<PrintFormMacros> detailsMacros = null)
        {
            if (ep.RootTables == null)
                throw new Exception("Το περιβάλλον εκτέλεσης δεν βρέθηκε");

            PrintFormRec printform = ep.RootTables.PrintForms.LoadRec(ep.PrintFormDomain, ep.PrintFormCode);
            if (printform == null)
                throw new Exception("Η φόρμα εκτύπωσης δεν βρέθηκε");

            if (printform.IsDos)
                this.printDotMatrix(ep, printform.Content, companyData, masterMacros, "Lines", detailsMacros);
            else
                this.printWindowsPrinter(ep, printform.Content, companyData, masterMacros, "Lines", detailsMacros);
        }

        /// <summary>
        /// Labels always take the graphical path. The master macros are empty, and each record's
        /// macros serve as one detail row under the "Labels" relation, so a printer known to be
        /// dot-matrix is refused.
        /// </summary>
        public void PrintAsLabels(ExecutorParams ep, CompanyData companyData, List<PrintFormMacros> recordsMacros)
        {
            if (ep.RootTables == null)
                throw new Exception("Το περιβάλλον εκτέλεσης δεν βρέθηκε");

            PrintLabelRec printlabel = ep.RootTables.PrintLabels.LoadRec(ep.PrintFormDomain, ep.PrintFormCode);
            if (printlabel == null)
                throw new Exception("Η φόρμα εκτύπωσης δεν βρέθηκε");

            this.printWindowsPrinter(ep, printlabel.Content, companyData, new PrintFormMacros(), "Labels", recordsMacros);
        }

        /// <summary>
        /// Only graphical forms are accepted; a dot-matrix form throws before any output is made.
        /// </summary>
        public void GeneratePdf(ExecutorParams ep, CompanyData companyData, PrintFormMacros masterMacros = null, List<PrintFormMacros> detailsMacros = null)
        {
            if (ep.RootTables == null)
                throw new Exception("Το περιβάλλον εκτέλεσης δεν βρέθηκε");

            PrintFormRec printform = ep.RootTables.PrintForms.LoadRec(ep.PrintFormDomain, ep.PrintFormCode);
            if (printform == null)
                throw new Exception("Η φόρμα εκτύπωσης δεν βρέθηκε");

            if (printform.IsDos)
                throw new Exception("Η φόρμα εκτύπωσης είναι για Dot-Matrix εκτυπωτές");
            else
                this.printPdf(ep, printform.Content, companyData, masterMacros, "Lines", detailsMacros);
        }

        /// <summary>
        /// Unlike the graphical path, this one requires stored printer settings: an unknown
        /// printer, or one not marked dot-matrix, throws before any text is built.
        /// </summary>
        void printDotMatrix(ExecutorParams ep, string formContent, CompanyData companyData, PrintFormMacros masterMacros, string relationName, List<PrintFormMacros> detailsMacros)
        {
            int firstLabelNo = ep.FirstLabel;

            // Φόρτωση ιδιοτήτων εκτυπωτή
            PrinterInfo printerInfo = PrinterManager.GetPrinterInfo(ep.PrinterName);

            if (printerInfo == null)
                throw new Exception("Δεν βρέθηκε χαρακτηρισμός του εκτυπωτή " + ep.PrinterName);

            if (!printerInfo.IsDotMatrix)
                throw new Exception("Η φόρμα εκτύπωσης είναι για εκτυπωτές Dot Matrix");

            // Δημιουργία φόρμας
            EvriRio.PrintForms.Text.TextForm form = new EvriRio.PrintForms.Text.TextForm();
            // The form content is loaded once and shared by every copy.
            form.FormData=formContent;

            if (masterMacros == null)
                masterMacros = new PrintFormMacros();

            if (detailsMacros == null)
                detailsMacros = new List<PrintFormMacros>();

            for (int copyNo = 0; copyNo < ep.Copies; copyNo++)
            {
                // Each copy starts from a new provider over the same macro sets, and the company
                // macros are added to its record afterwards.
                BufferedContentProvider contentProvider = new BufferedContentProvider(masterMacros, relationName, detailsMacros, ep.LabelsPerRecord, firstLabelNo);
                companyData.GeneratePrintFormMacros(contentProvider.Record);
                // The page count is set before the text is generated, so the generator can read it
                // from the provider; the form derives it from the number of detail rows.
                contentProvider.PagesCount = form.CountPages(detailsMacros.Count);

                String textToPrint = form.GeneratePrintableText(contentProvider);

                QuarofenLog.Debug("Text To Print On Printer\r\n--------------------------------------------------------------------------------\r\n" + textToPrint + "\r\n--------------------------------------------------------------------------------\r\nEnd of text", null);

                // Start, Print and Flush run in that order for each copy, so each copy goes out as
                // its own raw job, encoded in code page 737 under the job caption.
                try
                {
                    // Εκτέλεση RAW εκτύπωσης
                    RawPrinter.Start();
                    RawPrinter.Print(textToPrint);
                    RawPrinter.Flush(ep.PrinterName, ep.JobCaption, Encoding.GetEncoding(737));
                }
                catch (Exception ex)
                {
                    // The failure is logged with the printer name, then thrown on to the caller.
                    QuarofenLog.Error("Σφάλμα σε raw εκτύπωση στον εκτυπωτή \"" + ep.PrinterName + "\", " + ex.Message, null);
                    throw ex;
                }
            }
        }

        void printWindowsPrinter(ExecutorParams ep, string formContent, CompanyData companyData, PrintFormMacros masterMacros, string relationName, List<PrintFormMacros> detailsMacros)
        {
            int firstLabelNo = ep.FirstLabel;
            string extraFilenameText = "";

            // Φόρτωση ιδιοτήτων εκτυπωτή
            PrinterInfo printerInfo = PrinterManager.GetPrinterInfo(ep.PrinterName);
            // A printer with no stored settings is allowed here; only one known to be dot-matrix
            // is refused.
            if (printerInfo != null && printerInfo.IsDotMatrix)
                throw new Exception("Η φόρμα εκτύπωσης είναι για εκτυπωτές Laser ή Inkjet");

            // Μεταφορά αρχείου φόρμας στη φόρμα
            FastText ft=new FastText();
            ft.Unserialize(formContent);

            // Δημιουργία του χωματερού των στοιχείων του εγγράφου
            this.docInfo = new PrintDocRuntimeInfo();
            docInfo.Initialized = false;
            docInfo.ForcedPagination = ep.ForcedPagination;
            docInfo.ForcedPagesCount = ep.ForcedPagesCount;
            docInfo.ForcedFirstPageNο = ep.ForcedFirstPageNο;
            // The form is built once from the parsed FastText and shared by every copy's job.
            docInfo.Form = new EvriRio.PrintForms.PrintForm();
            docInfo.Form.FromFastText(ft);

            if (masterMacros == null)
                masterMacros = new PrintFormMacros();

            if (detailsMacros == null)
                detailsMacros = new List<PrintFormMacros>();

            for (int copyNo = 0; copyNo < ep.Copies; copyNo++)
            {
                // Resetting Initialized makes the first page event of this copy build a new
                // pagination against this copy's provider.
                this.docInfo.Initialized = false;
                this.docInfo.Provider = new BufferedContentProvider(masterMacros, relationName, detailsMacros, ep.LabelsPerRecord, firstLabelNo);
                companyData.GeneratePrintFormMacros(docInfo.Provider.Record);

                // The first copy is marked as the original and every later copy as a copy, through
                // the provider's Original value.
                this.docInfo.Provider.Original = copyNo == 0 ? "ΠΡΩΤΟΤΥΠΟ" : "ΑΝΤΙΓΡΑΦΟ";

                if (copyNo > 0)
                {
                    // Later copies get a suffix on the job name: copy 1 becomes caption_C1, copy 2
                    // becomes caption_C2.
                    extraFilenameText = "_C" + copyNo.ToString().Trim();
                }
                else
                {
                    extraFilenameText = "";
                }

                PrintDocument printDoc = new PrintDocument();
                printDoc.DocumentName = ep.JobCaption + extraFilenameText;
                printDoc.PrinterSettings.PrinterName = ep.PrinterName;
                // For example, TrayNum 2 on a printer with two paper sources is out of range, so
                // the default source is kept.
                if (ep.TrayNum >= 0 && ep.TrayNum < printDoc.PrinterSettings.PaperSources.Count)
                    printDoc.DefaultPageSettings.PaperSource = printDoc.PrinterSettings.PaperSources[ep.TrayNum];
                printDoc.DefaultPageSettings.Landscape = this.docInfo.Form.Landscape;
                // The handler is added to this copy's own PrintDocument; Print then raises the
                // page events, which read docInfo as set above.
                printDoc.PrintPage += new PrintPageEventHandler(printDoc_PrintPage);
                printDoc.Print();
            }
        }

        /// <summary>
        /// The form is painted at 100 dpi and 100% whatever the paper size (under Mono at 96 dpi and
        /// 75%, in points); the first page of each job builds the pagination.
        /// </summary>
        void printDoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            int width = 100;
            double height = 100;

            // On a printer page libgdiplus places text in the page's points and sizes its font at
            // 96 per inch, whatever the page unit that the lines follow: under Mono the form is
            // painted in points, as 96 per inch at 75%, so text sits in its boxes at its size.
            // Mono made its PostScript pages landscape when the job began; the "landscape" option
            // it hands CUPS from these settings when the job ends would turn every page after the
            // first.
            if (System.Environment.OSVersion.Platform == PlatformID.Unix)
            {
                e.Graphics.PageUnit = System.Drawing.GraphicsUnit.Point;
                width = 96;
                height = 75;
                ((PrintDocument)sender).DefaultPageSettings.Landscape = false;
            }

            // The pagination is built once per job, on its first page, using that page's Graphics
            // and the current copy's provider.
            if (!docInfo.Initialized)
            {
                docInfo.Pagination = docInfo.Form.PreparePagination(e.Graphics, width, height, docInfo.Provider);

                if (docInfo.ForcedPagination)
                {
                    // Forced numbering: with first number 3 and count 2, the pages are numbered 3
                    // and 4, and PagesCount reports 2 whatever the layout holds.
                    docInfo.PageNo_OneBased = docInfo.ForcedFirstPageNο;
                    docInfo.Provider.PagesCount = docInfo.ForcedPagesCount;
                }
                else
                {
                    docInfo.PageNo_OneBased = 1;
                    // Otherwise numbering starts at 1, and PagesCount is the number of laid-out
                    // pages.
                    docInfo.Provider.PagesCount = docInfo.Pagination.Pages.Count;
                }

                docInfo.Initialized = true;
            }

            if (docInfo.ForcedPagination)
            {
                docInfo.Provider.PageNo = docInfo.PageNo_OneBased;
                // Each forced page paints pagination page 0 with the current number. The job stops
                // once the number passes first + count - 1, so in the example above it ends after
                // number 4.
                docInfo.Form.PaintPage(docInfo.Pagination, 0, e.Graphics, width, height, false, false, 0, docInfo.Provider);
                docInfo.PageNo_OneBased++;
                e.HasMorePages = docInfo.PageNo_OneBased <= (docInfo.ForcedFirstPageNο + docInfo.ForcedPagesCount - 1);
            }
            else
            {
                docInfo.Provider.PageNo = docInfo.PageNo_OneBased;
                // Page numbers are one-based and pagination pages are zero-based. With 3 laid-out
                // pages, after page 3 is painted the number is 4, and HasMorePages turns false.
                docInfo.Form.PaintPage(docInfo.Pagination, docInfo.PageNo_OneBased - 1, e.Graphics, width, height, false, false, 0, docInfo.Provider);
                docInfo.PageNo_OneBased++;
                e.HasMorePages = docInfo.PageNo_OneBased <= docInfo.Pagination.Pages.Count;
            }
        }

        void printPdf(ExecutorParams ep, string formContent, CompanyData companyData, PrintFormMacros masterMacros, string relationName, List<PrintFormMacros> detailsMacros)
        {
        }

        void printPdfFile(ExecutorParams ep, string formContent, CompanyData companyData, PrintFormMacros masterMacros, string relationName, List<PrintFormMacros> detailsMacros)
        {
            int firstLabelNo = ep.FirstLabel;
            string extraFilenameText = "";

            // Φόρτωση ιδιοτήτων εκτυπωτή
            PrinterInfo printerInfo = PrinterManager.GetPrinterInfo(ep.PrinterName);
            if (printerInfo != null && printerInfo.IsDotMatrix)
                throw new Exception("Η φόρμα εκτύπωσης είναι για εκτυπωτές Laser ή Inkjet");

            // Μεταφορά αρχείου φόρμας στη φόρμα
            FastText ft = new FastText();
            ft.Unserialize(formContent);

            // Δημιουργία του χωματερού των στοιχείων του εγγράφου
            this.docInfo = new PrintDocRuntimeInfo();
            docInfo.Initialized = false;
            docInfo.ForcedPagination = ep.ForcedPagination;
            docInfo.ForcedPagesCount = ep.ForcedPagesCount;
            docInfo.ForcedFirstPageNο = ep.ForcedFirstPageNο;
            docInfo.Form = new EvriRio.PrintForms.PrintForm();
            docInfo.Form.FromFastText(ft);

            if (masterMacros == null)
                masterMacros = new PrintFormMacros();

            if (detailsMacros == null)
                detailsMacros = new List<PrintFormMacros>();

            for (int copyNo = 0; copyNo < ep.Copies; copyNo++)
            {
                this.docInfo.Initialized = false;
                this.docInfo.Provider = new BufferedContentProvider(masterMacros, relationName, detailsMacros, ep.LabelsPerRecord, firstLabelNo);
                companyData.GeneratePrintFormMacros(docInfo.Provider.Record);

                this.docInfo.Provider.Original = copyNo == 0 ? "ΠΡΩΤΟΤΥΠΟ" : "ΑΝΤΙΓΡΑΦΟ";

                if (copyNo > 0)
                {
                    extraFilenameText = "_C" + copyNo.ToString().Trim();
                }
                else
                {
                    extraFilenameText = "";
                }

                PrintDocument printDoc = new PrintDocument();
                printDoc.DocumentName = ep.JobCaption + extraFilenameText;
                printDoc.PrinterSettings.PrinterName = ep.PrinterName;
                if (ep.TrayNum >= 0 && ep.TrayNum < printDoc.PrinterSettings.PaperSources.Count)
                    printDoc.DefaultPageSettings.PaperSource = printDoc.PrinterSettings.PaperSources[ep.TrayNum];
                printDoc.DefaultPageSettings.Landscape = this.docInfo.Form.Landscape;
                printDoc.PrintPage += new PrintPageEventHandler(printDoc_PrintPage);
                printDoc.Print();
            }
        }

        System.IO.FileSystemWatcher fsw = new System.IO.FileSystemWatcher();

        /// <summary>
        /// State for one graphical job, written by printWindowsPrinter before Print and read by
        /// printDoc_PrintPage during it.
        /// </summary>
        private class PrintDocRuntimeInfo
        {
            public EvriRio.PrintForms.PrintForm Form;
            public EvriRio.PrintForms.Laser.Pagination Pagination;
            public bool Initialized;
            public BufferedContentProvider Provider;
            public bool ForcedPagination;
            public int ForcedFirstPageNο = -1;
            public int ForcedPagesCount = -1;
            /// <summary>
            /// Number of the next page to paint, starting at 1 or at the forced first number.
            /// </summary>
            public int PageNo_OneBased;
        }
    }
}

/*
 * Drives a report run from the UI: it gathers criteria, asks where the output goes, then prepares
 * and runs the report. The expected order is LetUserSelectCriteria or GetFifoCriteria, then
 * SelectOutput or one of its shortcuts, then Execute. Screen output runs inside a ReportViewForm,
 * and every other output runs through a progress dialog. Both paths call
 * executeOnBackgroundThread, which binds an output stream to a StreamingPaginator and runs the
 * report. The last printer and directory chosen live in static fields shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using EvriRio.Reports.Paginator;
using EvriRio.Reports.Criteria;
using EvriRio.Reports.Outputs;


namespace EvriRio.Reports.Executor
{
    /// <summary>
    /// Carries a zoom request from the report viewer, with the record attached to the chosen line.
    /// </summary>
    public delegate void ExecutorZoomHandler(Record relatedRecord, QuarofenEnvironment environment, Form ownerForm);

    public class Executor
    {
        /// <summary>
        /// Menu entries used only inside SelectOutput; each is mapped to a ReportOutputType before
        /// anything is returned.
        /// </summary>
        public enum OutputType { Screen, DefaultPrinter, OtherPrinter, TextFile, ExcelFile, PdfFile, BinaryFile }

// Events
        public event ExecutorZoomHandler Zoom;

// Fields
        private ReportBase report;
        private QuarofenEnvironment environment;
        private Table presetsTable;
        private Form ownerForm;
        /// <summary>
        /// Static, so any later executor in the same process reopens the printer and directory
        /// chosen last.
        /// </summary>
        private static string lastSelectedPrinter;
        private static string lastSelectedDirectory;

// Methods
        public Executor(ReportBase report, QuarofenEnvironment environment, Table presetsTable, Form ownerForm)
        {
            this.report = report;
            this.environment = environment;
            this.presetsTable = presetsTable;
            this.ownerForm = ownerForm;
        }

        /// <summary>
        /// Returns null only when the report has criteria and the dialog is not confirmed. A report
        /// with no criteria skips the dialog and its empty criteria are returned directly.
        /// </summary>
        public BaseCriteria LetUserSelectCriteria()
        {
            BaseCriteria criteria = this.report.CreateCriteria();
            if (criteria.Criteria.Count > 0)
            {
                if (new CriteriaForm(criteria, presetsTable).ShowDialog(ownerForm) != DialogResult.OK)
                {
                    return null;
                }
            }
            return criteria;
        }

        /// <summary>
        /// Creates the criteria as the report builds them, without showing any dialog.
        /// </summary>
        public BaseCriteria GetFifoCriteria()
        {
            return this.report.CreateCriteria();
        }

        /// <summary>
        /// Goes straight to a UTF-8 text-file save dialog; none of its parameters are read.
        /// </summary>
        public ReportOutputInfo selectCSVOutPut(bool allowScreen = true, string supportedBinaryFileName = null, Encoding supportedBinaryEncoding = null)
        {
            return this.selectFile(ReportOutputType.TextFile, "Αρχεία κειμένου", this.report.Caption + ".txt", "*.txt", Encoding.UTF8, this.ownerForm);
        }

        /// <summary>
        /// Returns screen output without asking the user anything.
        /// </summary>
        public ReportOutputInfo ShowSavedData(bool allowScreen = true, string supportedBinaryFileName = null, Encoding supportedBinaryEncoding = null)
        {
            return new ReportOutputInfo { Type = ReportOutputType.Screen };
        }

        public ReportOutputInfo SelectOutput(bool allowScreen = true, string supportedBinaryFileName = null, Encoding supportedBinaryEncoding = null)
        {
            // The two lists are parallel: the index the user picks in menuOptions is looked up in
            // menuOptionOutputTypes, so every entry must be added to both.
            List<string> menuOptions = new List<string>();
            List<OutputType> menuOptionOutputTypes = new List<OutputType>();

            if (allowScreen)
            {
                menuOptions.Add("Οθόνη");
                menuOptionOutputTypes.Add(OutputType.Screen);
            }

            // Printer entries appear only when Windows reports a non-empty default printer name.
            string windowsDefaultPrinter = PrinterManager.GetWindowsDefaultPrinter();
            if (windowsDefaultPrinter != null && windowsDefaultPrinter.Length > 0)
            {
                menuOptions.Add(windowsDefaultPrinter);					menuOptionOutputTypes.Add(OutputType.DefaultPrinter);
                menuOptions.Add("Αλλος εκτυπωτής...");					menuOptionOutputTypes.Add(OutputType.OtherPrinter);
            }

            //specialized file types
            menuOptions.Add("Αρχείο κειμένου");						menuOptionOutputTypes.Add(OutputType.TextFile);
            menuOptions.Add("Αρχείο excel");						menuOptionOutputTypes.Add(OutputType.ExcelFile);
            menuOptions.Add("Αρχείο pdf");							menuOptionOutputTypes.Add(OutputType.PdfFile);
            // The binary entry appears only when a file name is supplied. Its name is shown in the
            // menu and its extension becomes the dialog filter.
            if (supportedBinaryFileName != null)
            {
                menuOptions.Add("Αρχείο " + Path.GetFileName(supportedBinaryFileName));
                menuOptionOutputTypes.Add(OutputType.BinaryFile);
            }

            int which = Quest.SelectOne(menuOptions.ToArray(),"Επιλογή εξόδου", 0, ownerForm);
            // -1 means the user closed the menu without choosing.
            if (which == -1) return null;
            OutputType type = menuOptionOutputTypes[which];
            if (type == OutputType.Screen) return new ReportOutputInfo { Type = ReportOutputType.Screen };

            if (type == OutputType.DefaultPrinter) return this.selectPrinter(true, ownerForm);
            if (type == OutputType.OtherPrinter) return this.selectPrinter(false, ownerForm);
            // Each file choice opens a save dialog whose default name comes from the report
            // caption. For example, caption "Sales" with Excel proposes "Sales.xls" under the
            // filter "*.xl*".
            if (type == OutputType.TextFile) return this.selectFile(ReportOutputType.TextFile, "Αρχεία κειμένου", this.report.Caption + ".txt", "*.txt", Encoding.UTF8, this.ownerForm);
            if (type == OutputType.ExcelFile) return this.selectFile(ReportOutputType.ExcelFile, "Αρχεία Excel", this.report.Caption + ".xls", "*.xl*", Encoding.UTF8, this.ownerForm);
            if (type == OutputType.PdfFile) return this.selectFile(ReportOutputType.PdfFile, "Αρχεία Pdf", this.report.Caption + ".pdf", "*.pdf", Encoding.UTF8, this.ownerForm);
            if (type == OutputType.BinaryFile) return this.selectFile(ReportOutputType.BinaryFile, "Αρχεία binary", supportedBinaryFileName, "*" + Path.GetExtension(supportedBinaryFileName), supportedBinaryEncoding, this.ownerForm);

            return null;
        }

        /// <summary>
        /// Returns null when no printer name comes back. When PrinterManager has info for the
        /// printer, its dot-matrix flag picks the DotMatrix type. Without info, it falls back to a
        /// Windows printer with a null PrinterInfo.
        /// </summary>
        private ReportOutputInfo selectPrinter(bool defaultPrinter, Form ownerForm)
        {
            string selectedPrinter;
            if (defaultPrinter)
                selectedPrinter = PrinterManager.GetWindowsDefaultPrinter();
            else
                selectedPrinter = PrinterManager.LetUserSelectPrinter(ownerForm, lastSelectedPrinter, "Επιλογή εκτυπωτή");

            if (selectedPrinter == null || selectedPrinter.Length == 0) return null;

            ReportOutputInfo result = new ReportOutputInfo();
            PrinterInfo printerInfo = PrinterManager.GetPrinterInfo(selectedPrinter);
            if (printerInfo == null)
            {
                result.Type = ReportOutputType.WindowsPrinter;
                result.PrinterName = selectedPrinter;
                result.PrinterInfo = null;
            }
            else
            {
                result.Type = printerInfo.IsDotMatrix ? ReportOutputType.DotMatrix : ReportOutputType.WindowsPrinter;
                result.PrinterName = selectedPrinter;
                result.PrinterInfo = printerInfo;
            }

            // Remembered only after a printer was actually obtained, so cancelling keeps the
            // earlier choice.
            lastSelectedPrinter = selectedPrinter;
            return result;
        }

        /// <summary>
        /// Returns null when the dialog is cancelled or when anything throws; the exception is
        /// shown to the user in full.
        /// </summary>
        private ReportOutputInfo selectFile(ReportOutputType type, string caption, string defaultFilename, string pattern, Encoding encoding, Form ownerForm)
        {
            try
            {
                //change illegal chars in default filename to _
                foreach (char ch in Path.GetInvalidFileNameChars()) defaultFilename = defaultFilename.Replace(ch, '_');

                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Title = caption;
                // The given pattern is offered first, followed by an all-files entry.
                dialog.Filter = caption + "|" + pattern + "|Ολα τα αρχεία|*.*";
                dialog.AddExtension = true;
                dialog.DefaultExt = Path.GetExtension(defaultFilename);
                dialog.FileName = defaultFilename;
                dialog.RestoreDirectory = true;
                dialog.InitialDirectory = lastSelectedDirectory;
                dialog.ValidateNames = true;
                dialog.OverwritePrompt = true;

                if (dialog.ShowDialog(ownerForm) != DialogResult.OK) return null;

                ReportOutputInfo result = new ReportOutputInfo();
                result.Type = type;
                result.Filename = dialog.FileName;
                result.FileEncoding = encoding;

                // Stored for the InitialDirectory of the next save dialog.
                lastSelectedDirectory = Path.GetDirectoryName(dialog.FileName);
                return result;
            }
            catch (Exception exc)
            {
                Quest.Inform("Σφάλμα: " + exc.ToString(), ownerForm, null);
                return null;
            }
        }

        /// <summary>
        /// Prepare runs first, on the calling thread. If it returns false or throws, the run stops
        /// before any output stream exists.
        /// </summary>
        public void Execute(BaseCriteria criteria, ReportOutputInfo output)
        {
            try 
            {
                if (!this.report.Prepare(criteria, output, ownerForm)) return;
            }
            catch (Exception exc)
            {
                Quest.Inform("Παρουσιάστηκε σφάλμα κατά την προετοιμασία:\r\n" + exc.Message, ownerForm, null);
                return;
            }

            ExecutionParams execParams = new ExecutionParams();
            execParams.Report = this.report;
            execParams.Criteria = criteria;
            execParams.Output = output;

            // The view form receives the worker handler and the parameters. It becomes an MDI
            // child of the owner when the owner is an MDI container, or of the owner's MDI parent
            // when there is one; otherwise it is shown as a modal dialog.
            if (output.Type == ReportOutputType.Screen)
            {
                ReportViewForm viewFormThread = new ReportViewForm();
                viewFormThread.Handler = new DoWorkEventHandler(this.executeOnBackgroundThread);
                viewFormThread.ExecutionParams = execParams;
                viewFormThread.Text = report.Caption + " - Εκτύπωση σε οθόνη";
                // Zoom and Reprint raised by the view are routed back to this executor.
                viewFormThread.Zoom += new ReportViewFormZoomEventHandler(form_Zoom);
                viewFormThread.Reprint += new ReportViewFormReprintEventHandler(form_Reprint);

                if (ownerForm.IsMdiContainer)
                {
                    viewFormThread.MdiParent = ownerForm;
                    viewFormThread.Show();
                }
                else
                {
                    if (ownerForm.MdiParent != null)
                    {
                        viewFormThread.MdiParent = ownerForm.MdiParent;
                        viewFormThread.Show();
                    }
                    else
                        viewFormThread.ShowDialog(ownerForm);
                }
            }
            else
            {
                try
                {
                    // The progress dialog runs the same handler with the parameters; an exception
                    // reaching here is reported and the run ends.
                    Quest.Progress("Εκτέλεση " + this.report.Caption, new DoWorkEventHandler(this.executeOnBackgroundThread), execParams, ownerForm);
                }
                catch (Exception exc)
                {
                    Quest.Inform("Παρουσιάστηκε σφάλμα κατά την εκτέλεση:\r\n" + exc.Message, ownerForm, null);
                    return;
                }
            }
        }

        /// <summary>
        /// For screen output the paginator sends its lines through the worker's progress reports.
        /// The stream is attached to the paginator before ReportRun so it receives every line.
        /// After the run, only text, Excel and PDF files are opened with the desktop's default
        /// application.
        /// </summary>
        private void executeOnBackgroundThread(object sender, DoWorkEventArgs e)
        {
            ExecutionParams execParams = e.Argument as ExecutionParams;
            StreamingPaginator paginator = new StreamingPaginator(sender as BackgroundWorker, execParams.Output.Type == ReportOutputType.Screen);
            getOutputStream(execParams.Output).Paginator = paginator;
            report.ReportRun(paginator);
            if (execParams.Output.Type == ReportOutputType.TextFile ||
                execParams.Output.Type == ReportOutputType.ExcelFile ||
                execParams.Output.Type == ReportOutputType.PdfFile)
                QuarofenUi.OpenWithDesktop(execParams.Output.Filename);
        }

        /// <summary>
        /// Maps the output type to its stream; a type not listed here gives null.
        /// </summary>
        private OutputStreamBase getOutputStream(ReportOutputInfo output)
        {
            OutputStreamBase result = null;
            if (output.Type == ReportOutputType.Screen)
                result = new ScreenOutputStream();
            else if (output.Type == ReportOutputType.WindowsPrinter)
                result = new WindowsPrinterOutputStream(output.PrinterName, this.report.Caption, report.Landscape, this.report.FontName, this.report.FontSize);
            else if (output.Type == ReportOutputType.DotMatrix)
            {
                bool isNarrowDotMatrix = (output.PrinterInfo != null && output.PrinterInfo.IsNarrowDotMatrix);
                // Without printer info, a dot-matrix printer is treated as not narrow and gets 60
                // lines per page.
                int linesPerPage = output.PrinterInfo == null ? 60 : output.PrinterInfo.LinesPerPage;
                result = new DotMatrixOutputStream(output.PrinterName, this.report.Caption, isNarrowDotMatrix, linesPerPage);
            }
            else if (output.Type == ReportOutputType.TextFile)
                result = new TextFileOutputStream(output.Filename, output.FileEncoding);
            else if (output.Type == ReportOutputType.ExcelFile)
                result = new ExcelFile2OutputStream(output.Filename);
            else if (output.Type == ReportOutputType.PdfFile)
            {
                result = new PdfFileOutputStream(output.Filename, report.Caption, report.Landscape, report.FontName, report.FontSize);
            }
            else if (output.Type == ReportOutputType.BinaryFile)
                result = new BinaryFileOutputStream(output.Filename,output.FileEncoding);

            return result;
        }

        /// <summary>
        /// A reprint keeps the same criteria. Screen is left out of the choices, so a reprint goes
        /// to a printer or a file.
        /// </summary>
        private void form_Reprint(Form sender, ExecutionParams execParams)
        {
            ReportOutputInfo output = this.SelectOutput(false);
            if (output == null) return;
            Execute(execParams.Criteria, output);
        }

        /// <summary>
        /// Raised only when something subscribes; the environment given to the constructor is
        /// passed along.
        /// </summary>
        private void form_Zoom(Form sender, ExecutionParams execParams, Record relatedRecord)
        {
            if (Zoom != null) Zoom(relatedRecord, environment, sender);
        }
    }
}

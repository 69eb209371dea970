/*
 * Builds a user report over the root's company table, saves it, and loads it back as a program
 * would. It then runs that report through the executor to a text file, a PDF, an Excel file and,
 * where a PDF printer exists, to that printer. Each output is read back: directly, or through the
 * external pdftotext, soffice and pdfinfo tools, or the program's own Excel reader. The helper run
 * executes one file output and fails on any dialog. The helper tool runs a command and returns
 * everything it printed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Linq;
using System.Text.RegularExpressions;
using EvriRio;
using EvriRio.Reports.Executor;
using EvriRio.Reports.UserReport;
using Tests.Gl;
using Xunit;

namespace Tests.EvriRio
{
    public class ReportsTests
    {
        /// <summary>
        /// ALL-8 and ALL-9: a user report saved the way the designer saves it (over the root's
        /// companies) is loaded and run as MainForm.reportGeneratorEntry_Click runs it, to a text
        /// file, a PDF, an Excel file and the printer, and each is read back.
        /// </summary>
        [Fact]
        public void SavedUserReportRunsToTextPdfExcelAndPrinter()
        {
            using (var folder = new SqliteFolder())
            {
                var environment = folder.Prepare(new QuarofenEnvironment());
                var root = environment.RootTables;
                for (int i = 7; i <= 70; i++) // enough rows for two printed pages
                {
                    var company = (Company)root.Sysdata.Create();
                    company.Id = i.ToString("00");
                    company.Name = "Δοκιμαστική Α.Ε.";
                    company["EPIBAR"] = "094019245";
                    company.Insert();
                }

                var columns = new FastTextCollection();
                foreach (var field in new[] { "SYSID:Κωδ.", "COMPANY:Επωνυμία", "STR1:Α", "STR2:Β", "EPIBAR:ΑΦΜ" })
                {
                    var column = new FastText();
                    column.Set("FieldName", field.Split(':')[0]);
                    column.Set("Caption", field.Split(':')[1]);
                    column.Set("Width", root.Sysdata.Fields[field.Split(':')[0]].Len);
                    columns.Add(column);
                }
                var level = new FastText();
                level.Set("TableName", "sysdata");
                level.Set("columns", columns);
                // The caption comes from a fresh report's serialized form, and its Levels are
                // replaced by one level over sysdata with these columns.
                var design = new UserReport(root) { Caption = "Εταιρείες" }.ToFastText();
                design.Set("Levels", new FastTextCollection { level });
                var rec = (UserReportRec)root.UserReports.Create();
                rec["PROGRAM"] = "EM";
                rec.Code = "ΕΤ";
                rec.Content = design.Serialize();
                rec.Insert();

                var data = new FastText();
                // The report that runs is rebuilt from the stored content, not from the design
                // object, so the save and load round trip is what gets tested.
                data.Unserialize(root.UserReports.LoadRec(QuarofenProgram.Em, "ΕΤ").Content);
                var report = new UserReport(root);
                report.FromFastText(data);

                string text = run(environment, report, ReportOutputType.TextFile, Path.Combine(folder.FilesPath, "r.txt"));
                Assert.Contains("Εταιρείες", text);
                Assert.Contains("Κωδ. Επωνυμία", text);
                // The code "07" is padded to its column width before the name column begins.
                Assert.Contains("07   Δοκιμαστική Α.Ε.", text);

                string pdf = Path.Combine(folder.FilesPath, "r.pdf");
                // A PDF file begins with the "%PDF-" header, so reading the file as text is enough
                // to check its kind.
                Assert.StartsWith("%PDF-", run(environment, report, ReportOutputType.PdfFile, pdf));
                string pdfText = tool("pdftotext", "-layout \"" + pdf + "\" -");
                Assert.Contains("Δοκιμαστική Α.Ε.", pdfText);
                Assert.DoesNotContain("Error", pdfText);

                // The Excel file is one a spreadsheet program (LibreOffice where there is one) and
                // DBU's Excel view open, with a row per report line.
                string xls = Path.Combine(folder.FilesPath, "r.xls");
                run(environment, report, ReportOutputType.ExcelFile, xls);
                string csv = Path.Combine(folder.FilesPath, "r.csv");
                // "command -v" prints the path only when soffice is on the path, so a non-empty
                // result means it can be run.
                if (tool("sh", "-c \"command -v soffice\"").Length > 0)
                {
                    tool("soffice", "--headless --convert-to csv:\"Text - txt - csv (StarCalc)\":44,34,76 --outdir \"" + folder.FilesPath + "\" \"" + xls + "\"");
                    // soffice names its output after the input, so r.xls becomes r.csv in the same
                    // folder.
                    Assert.Contains("07,Δοκιμαστική Α.Ε.", File.ReadAllText(csv));
                }
                // The reader names columns F1, F2 and so on; F2 holds the company name, the
                // report's second column.
                var sheet = new MsExcelManager().ReadExcelFileSheet(xls, "Sheet1", false);
                Assert.Contains(sheet.Cast<IModel>(), r => Cv.ToString(r["F2"]) == "Δοκιμαστική Α.Ε.");

                // To the printer (CUPS "PDF"): the landscape row, wider than a portrait page, whole,
                // on two landscape pages, neither turned.
                if (!CupsPdf.Installed)
                    return;
                // Going one second back lets the printout search accept a job that started at this
                // moment.
                DateTime since = DateTime.Now.AddSeconds(-1);
                var executor = new Executor(report, environment, null, null);
                executor.Execute(executor.LetUserSelectCriteria(), new ReportOutputInfo { Type = ReportOutputType.WindowsPrinter, PrinterName = "PDF", PrinterInfo = PrinterManager.GetPrinterInfo("PDF") });
                string printed = CupsPdf.Printed(since, "094019245", out string printedPdf);
                // The printed text is compared with its spaces removed, so the first and last rows
                // run together.
                Assert.Contains("07ΔοκιμαστικήΑ.Ε.094019245", printed);
                Assert.Contains("70ΔοκιμαστικήΑ.Ε.094019245", printed);
                // Two form feeds mean two pages, since splitting at two separators gives three
                // parts.
                Assert.Equal(2, printed.Split('\f').Length - 1);
                // Both pages must show a width of 841 greater than a height of 595 (landscape) and
                // rot 0 (not turned).
                Assert.Equal(2, Regex.Matches(tool("pdfinfo", "-f 1 -l 2 \"" + printedPdf + "\""), @"size:\s+841 x 595 pts.*\n.*rot:\s+0\n").Count);
            }
        }

        /// <summary>
        /// Runs the report once to a file in UTF-8 and returns that file's text. The failure
        /// message lists every dialog that appeared.
        /// </summary>
        static string run(QuarofenEnvironment environment, UserReport report, ReportOutputType type, string file)
        {
            Dialogs.NoOpOpener();
            var executor = new Executor(report, environment, null, null);
            using (var dialogs = new Dialogs())
            {
                executor.Execute(executor.LetUserSelectCriteria(), new ReportOutputInfo { Type = type, Filename = file, FileEncoding = Encoding.UTF8 });
                Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));
            }
            return File.ReadAllText(file);
        }

        /// <summary>
        /// Reads standard output to its end before WaitForExit, so a full output pipe cannot hold
        /// the process. Standard error is appended after it. Process.Start throws if the command is
        /// missing.
        /// </summary>
        static string tool(string name, string arguments)
        {
            var start = new ProcessStartInfo(name, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, StandardOutputEncoding = Encoding.UTF8 };
            using (var process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output + process.StandardError.ReadToEnd();
            }
        }
    }
}

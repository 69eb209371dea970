using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace Tests
{
    /// <summary>The CUPS printer "PDF" (cups-pdf), which .ci/run sets up and which writes each job into ~/PDF.</summary>
    public static class CupsPdf
    {
        public static bool Installed { get { return Array.IndexOf(global::EvriRio.PrinterManager.GetInstalledPrintersNames(), "PDF") >= 0; } }

        /// <summary>
        /// The text (pdftotext, a form feed closing each page), without spaces, which the printed
        /// fonts scatter, of the first PDF written since `since` that holds `expected`; cups-pdf
        /// writes it a moment after the job, and other jobs may land there too. An empty string
        /// when none comes within 20 seconds.
        /// </summary>
        public static string Printed(DateTime since, string expected)
        {
            return Printed(since, expected, out string pdf);
        }

        /// <summary>The same, with the PDF's path (null when none came).</summary>
        public static string Printed(DateTime since, string expected, out string found)
        {
            found = null;
            string folder = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "/root", "PDF");
            for (int i = 0; i < 80; i++, Thread.Sleep(250))
                if (Directory.Exists(folder))
                    foreach (string pdf in Directory.GetFiles(folder, "*.pdf"))
                        if (File.GetLastWriteTime(pdf) >= since)
                        {
                            var start = new ProcessStartInfo("pdftotext", "-layout \"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 };
                            using (var process = Process.Start(start))
                            {
                                string text = process.StandardOutput.ReadToEnd().Replace(" ", "");
                                process.WaitForExit();
                                if (text.Contains(expected)) { found = pdf; return text; }
                            }
                        }
            return string.Empty;
        }
    }
}

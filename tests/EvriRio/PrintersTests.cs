using System;
using System.IO;
using System.Linq;
using EvriRio;
using EvriRio.DataBinding;
using Tests.Gl;
using Xunit;

namespace Tests.EvriRio
{
    public class PrintersTests
    {
        /// <summary>
        /// ALL-12: the printers form (menu Εκτυπωτές) lists the installed printers; a printer
        /// described as a dot-matrix of 66 lines is saved on F10 to the local settings, where the
        /// reports' dot-matrix output and the next opening of the form find it. Needs a printer
        /// (CUPS with cups-pdf); without one the test returns at once.
        /// </summary>
        [Fact]
        public void PrintersFormKeepsEachPrintersDescription()
        {
            string printer = PrinterManager.GetInstalledPrintersNames().FirstOrDefault();
            if (printer == null)
                return;
            string config = System.Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            string folder = Path.Combine(Path.GetTempPath(), "quarofen-tests-" + Guid.NewGuid().ToString("N"));
            System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            try
            {
                using (var dialogs = new Dialogs())
                {
                    var form = new PrintersForm();
                    form.Show();
                    var info = printers(form).First(p => p.PrinterName == printer);
                    Assert.False(info.IsDotMatrix);
                    info.IsDotMatrix = true;
                    info.LinesPerPage = 66;
                    form.PerformCommit();
                    Assert.Empty(dialogs.Seen);
                }
                Assert.Equal(66, PrinterManager.GetPrinterInfo(printer).LinesPerPage);
                var again = new PrintersForm();
                again.Show();
                Assert.True(printers(again).First(p => p.PrinterName == printer).IsDotMatrix);
                again.Close();
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        static BindableList<PrinterInfo> printers(PrintersForm form)
        {
            return (BindableList<PrinterInfo>)form.BoundModel.GetType().GetProperty("Printers").GetValue(form.BoundModel);
        }
    }
}

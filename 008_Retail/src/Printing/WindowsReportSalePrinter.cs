/*
 * Prints a sale's receipt by running SaleReceiptReport through the report executor to the
 * register's receipt Windows printer.
 */
using System;
using Em;
using EvriRio;
using EvriRio.Reports.Executor;
using Retail.AppModel;
using Retail.Reports;

namespace Retail.Printing
{
    class WindowsReportSalePrinter : ISalePrinter
    {
        private Configuration configuration;
        private RetailRegisterRec register;
        private EmEnvironment environment;

        public WindowsReportSalePrinter(Configuration configuration, EmEnvironment environment, RetailRegisterRec register)
        {
            this.configuration = configuration;
            this.environment = environment;
            this.register = register;
        }

        public void Print(RetailSaleRec sale)
        {
            SaleReceiptReport report = new SaleReceiptReport(environment, sale);

            EvriRio.Reports.Criteria.BaseCriteria critData = new EvriRio.Reports.Criteria.BaseCriteria(environment.EmDatabase);

            // Output goes to a Windows printer whose printer info is looked up by the receipt
            // printer name.
            ReportOutputInfo outputInfo = new ReportOutputInfo();
            outputInfo.Type = ReportOutputType.WindowsPrinter;
            outputInfo.PrinterName = register.ReceiptWindowsPrinterName;
            outputInfo.PrinterInfo = PrinterManager.GetPrinterInfo(outputInfo.PrinterName);

            // No owner form is passed to the executor, unlike the Z, X and shift reports in App.
            Executor ex = new Executor(report, environment, null, null);
            ex.Execute(critData, outputInfo);
        }
    }
}

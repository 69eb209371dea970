/*
 * Prints a saved sale through a print form chosen by the register. It fills one macro set for the
 * header from the sale and its lines, plus one macro set per line. It then passes them, with the
 * company data, to the print form executor on the register's receipt printer.
 */
using System.Collections.Generic;
using Em;
using EvriRio;
using EvriRio.PrintForms;

namespace Retail.Printing
{
    class WindowsPrintFormSalePrinter : ISalePrinter
    {
        private RetailRegisterRec register;
        private EvriRio.QuarofenEnvironment environment;

        public WindowsPrintFormSalePrinter(EvriRio.QuarofenEnvironment environment, RetailRegisterRec register)
        {
            this.environment = environment;
            this.register = register;
        }

        public void Print(RetailSaleRec sale)
        {
            // One copy, on the register's receipt Windows printer, using the register's receipt
            // print form in the RTL domain.
            ExecutorParams parms = new ExecutorParams(environment.RootTables);
            parms.JobCaption = "Απόδειξη λιανικής " + sale.RegNo + "-" + sale.InvNo.ToString();
            parms.PrinterName = register.ReceiptWindowsPrinterName;
            parms.PrintFormCode = register.ReceiptPrintForm;
            parms.PrintFormDomain = "RTL";
            parms.Copies = 1;

            EvriRio.PrintForms.CompanyData comp = ((EmDatabase)sale.Table.Database).CompanySettings.GetCompanyData();

            EvriRio.PrintFormMacros headerPrintFormMacros = new EvriRio.PrintFormMacros();
            List<EvriRio.PrintFormMacros> linesPrintFormMacros = new List<EvriRio.PrintFormMacros>();

            EmPrintFormMacros.GeneratePrintFormMacros(headerPrintFormMacros, sale.Table, sale, null, sale.Lines);

            // Line macro sets are added in sale line order, one per line, each built with the sale
            // as its parent.
            foreach (RetailSaleLineRec line in sale.Lines)
            {
                EvriRio.PrintFormMacros lImacros = new EvriRio.PrintFormMacros();
                EmPrintFormMacros.GeneratePrintFormMacros(lImacros, line.Table, line, sale);
                linesPrintFormMacros.Add(lImacros);
            }

            // Φτιάχνονται τα printformodes

            Executor exe = new Executor();

            exe.PrintAsForm(parms, comp, headerPrintFormMacros, linesPrintFormMacros);
        }
    }
}

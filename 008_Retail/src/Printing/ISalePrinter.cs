/*
 * Declares a single operation for printing a RetailSaleRec sale.
 */
using System.Windows.Forms;
using Em;

namespace Retail.Printing {
    internal interface ISalePrinter {
        void Print(RetailSaleRec sale);
    }
}

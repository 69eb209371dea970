/*
 * Holds an order document code, its series and a customer code prefix as an eighteen-character
 * string. The values sit at positions 0 to 3, 5 to 6 and 8 to 17, with single spaces between them,
 * and are edited over two rows.
 */
using PDF = PdfSharp.Pdf;


namespace EvriRio.SubTables.Pars
{
    public class SalesManAutomationPar : BasePar
    {
        public SalesManAutomationPar(int paparNo) : base(paparNo, "Κωδ. παρ/λιών, πελατών")
        {
            dataLength = 18;
        }


        protected override void onScatter(string value, IModel formModel)
        {
            formModel[varPrefix + "ORDERS_INVCODE"]             = QuarofenStr.SubStr(value, 0, 4).Trim();
            // The description is looked up in the PVL table and kept under its own -DESCR key.
            // onGather does not write it, and onScatter recomputes it from the code each time.
            formModel[varPrefix + "ORDERS_INVCODE-DESCR"]       = getTablDescrip("PVL", QuarofenStr.SubStr(value, 0, 4).Trim());
            formModel[varPrefix + "ORDERS_SEIRA"]               = QuarofenStr.SubStr(value, 5, 2).Trim();
            formModel[varPrefix + "CUST_PREFIX"]                = QuarofenStr.SubStr(value, 8, 10).Trim();
        }


        protected override string onGather(IModel formModel)
        {
            return QuarofenStr.SubStr(formModel[varPrefix + "ORDERS_INVCODE"], 0, 4).PadRight(4) + " " +
                   QuarofenStr.SubStr(formModel[varPrefix + "ORDERS_SEIRA"],   0, 2).PadRight(2) + " " +
                   QuarofenStr.SubStr(formModel[varPrefix + "CUST_PREFIX"],    0,10).PadRight(10);
        }


        protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol)
        {
            int col = 1;
            createCaption(form, row, ref col, "Παραγγελίες");
            col = getsCol;

            // The table control for the code uses the same PVL table as the description lookup in
            // onScatter.
            createTablControl(form, row, ref col, varPrefix + "ORDERS_INVCODE", "PVL");
            col++;
            createCaption(form, row, ref col, "Σειρά");
            createNumericControl(form, row, ref col, varPrefix + "ORDERS_SEIRA", 2);
            row++;



            col = 1;
            createCaption(form, row, ref col, "Κωδ. πελάτη");
            col = getsCol;
            createTextControl(form, row, ref col, varPrefix + "CUST_PREFIX", 10);
            // This caption follows the text box on the same row, as a note beside the field.
            createCaption(form, row, ref col, "Πρόθεμα για δημιουργία κωδικού νέου πελάτη");
            row++;
        }
    }
}

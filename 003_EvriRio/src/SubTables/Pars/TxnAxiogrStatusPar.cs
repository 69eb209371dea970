/*
 * Holds the EISP_STATUS and PLHR_STATUS codes, four characters each, as a nine-character string
 * with a slash at position 4. Each code is edited by a table control on the AXS table, on its own
 * row.
 */
using PDF = PdfSharp.Pdf;


namespace EvriRio.SubTables.Pars
{
    public class TxnAxiogrStatusPar : BasePar
    {
        public TxnAxiogrStatusPar(int paparNo) : base(paparNo, "Κατάσταση αξιογράφων")
        {
            dataLength = 9;
        }

        protected override void onScatter(string value, IModel formModel)
        {
            formModel[varPrefix + "EISP_STATUS"]        = QuarofenStr.SubStr(value, 0, 4).Trim();
            // Each code's description is fetched from the AXS table and kept under a -DESCR key.
            // onGather writes only the codes.
            formModel[varPrefix + "EISP_STATUS-DESCR"]  = getTablDescrip("AXS", QuarofenStr.SubStr(value, 0, 4).Trim());
            formModel[varPrefix + "PLHR_STATUS"]        = QuarofenStr.SubStr(value, 5, 4).Trim();
            formModel[varPrefix + "PLHR_STATUS-DESCR"]  = getTablDescrip("AXS", QuarofenStr.SubStr(value, 5, 4).Trim());
        }

        protected override string onGather(IModel formModel)
        {
            // Codes are cut or padded to four characters, so the slash falls at position 4 and the
            // second code starts at position 5, where onScatter reads it. For example, AB and an
            // empty code give "AB  /    ".
            return QuarofenStr.SubStr(formModel[varPrefix + "EISP_STATUS"],   0, 4).PadRight(4) + "/" +
                   QuarofenStr.SubStr(formModel[varPrefix + "PLHR_STATUS"],   0, 4).PadRight(4);
        }



        protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol)
        {
            int col = 1;
            createCaption(form, row, ref col, "Εισπρακτέα αξ/φα");
            col = getsCol;
            createTablControl(form, row, ref col, varPrefix + "EISP_STATUS", "AXS");
            row++;


            col = 1;
            createCaption(form, row, ref col, "Πληρωτέα αξ/φα");
            col = getsCol;
            createTablControl(form, row, ref col, varPrefix + "PLHR_STATUS", "AXS");
            row++;
        }
    }
}

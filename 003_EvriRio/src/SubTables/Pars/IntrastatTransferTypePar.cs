/*
 * Holds a one-character transfer type code chosen from a fixed drop-down list. The value is read
 * as a single trimmed character and written as a single padded character.
 */
using PDF = PdfSharp.Pdf;


namespace EvriRio.SubTables.Pars
{
    public class IntrastatTransferTypePar : BasePar
    {
        public IntrastatTransferTypePar(int paparNo) : base(paparNo, "Intrastat")
        {
            dataLength = 1;
        }


        protected override void onScatter(string value, IModel formModel)
        {
            // Trimming turns a stored blank into an empty string, which matches the empty first
            // option in the drop-down.
            formModel[varPrefix + "TRANSFER_TYPE"] = QuarofenStr.SubStr(value, 0, 1).Trim();
        }


        protected override string onGather(IModel formModel)
        {
            // An empty selection is padded back to one space, so the stored width stays at 1.
            return QuarofenStr.SubStr(formModel[varPrefix + "TRANSFER_TYPE"], 0, 1).PadRight(1);
        }


        protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol)
        {
            var pars = new QuarofenDropDownListOptions();
            // The empty key lets the field be left unset. The other keys are single digits, which
            // fits the one-character width.
            pars.Add("",  "");
            pars.Add("1", "1 Θαλάσσιες μεταφορές");
            pars.Add("2", "2 Σιδηροδρομική μεταφορά");
            pars.Add("3", "3 Οδική μεταφορά");
            pars.Add("4", "4 Αεροπορική μεταφορά");
            pars.Add("5", "5 Ταχυδρομικές αποστολές");
            pars.Add("7", "7 Σταθερές εγκαταστάσεις μεταφοράς");
            pars.Add("8", "8 Εσωτερικές πλωτές μεταφορές");
            pars.Add("9", "9 Αυτοφερόμενα");

            int col = 1;
            createCaption(form, row, ref col, "Intrastat");
            col = getsCol;
            

            createCaption(form, row, ref col, "Μέσο μεταφοράς");
            createSelectControl(form, row, ref col, varPrefix + "TRANSFER_TYPE", pars);
            row++;
        }
    }
}

/*
 * Holds a two-character country code and an INSIDE_EE flag as a four-character string: code at
 * positions 0 and 1, a space, and the flag at position 3.
 */
using PDF = PdfSharp.Pdf;


namespace EvriRio.SubTables.Pars
{
    public class IntrastatCountryInfoPar : BasePar
    {
        public IntrastatCountryInfoPar(int paparNo) : base(paparNo, "Intrastat")
        {
            dataLength = 4;
        }


        protected override void onScatter(string value, IModel formModel)
        {
            formModel[varPrefix + "CODE"]       = QuarofenStr.SubStr(value, 0, 2).Trim();
            formModel[varPrefix + "INSIDE_EE"]  = QuarofenStr.SubStr(value, 3, 1);
        }


        protected override string onGather(IModel formModel)
        {
            // The code is cut or padded to two characters, so a one-letter code C is written as "C
            // " and the flag lands at position 3.
            return QuarofenStr.SubStr(formModel[varPrefix + "CODE"],       0, 2).PadRight(2) + " " +
                   QuarofenStr.SubStr(formModel[varPrefix + "INSIDE_EE"],  0, 1).PadRight(1);
        }


        protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol)
        {
            int col = 1;
            createCaption(form, row, ref col, "Intrastat");
            col = getsCol;


            createCaption(form, row, ref col, "Κωδ. Χώρας");
            createTextControl(form, row, ref col, varPrefix + "CODE", 2);
            // Skips two columns after the code box so that the yes/no control is spaced away from
            // it.
            col += 2;

            createYesNoControl(form, row, ref col, varPrefix + "INSIDE_EE", "Εντός Ε.Ε.");
            row++;
        }
    }
}

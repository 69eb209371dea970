/*
 * Packs a sign and four yes/no flags into a seven-character string. The sign is at 0, then a
 * space, two flags at 2 and 3, a slash, and two flags at 5 and 6. onScatter reads those positions
 * and skips the separators, and onGather writes them back. The space and the slash must stay where
 * they are for values to come back to the same fields.
 */
using PDF = PdfSharp.Pdf;


namespace EvriRio.SubTables.Pars
{
    public class SimpleSyggPar : BasePar
    {
        public SimpleSyggPar(int paparNo, string caption) : base(paparNo, caption)
        {
            dataLength = 7;
        }
        protected override void onScatter(string value, IModel formModel)
        {
            formModel[varPrefix + "KEPYO_SIGN"]     = QuarofenStr.SubStr(value, 0, 1);
            formModel[varPrefix + "KEPYO_ARTIM"]    = QuarofenStr.SubStr(value, 2, 1);
            formModel[varPrefix + "KEPYO_AXTIM"]    = QuarofenStr.SubStr(value, 3, 1);
            formModel[varPrefix + "KEPYO_ARPIS"]    = QuarofenStr.SubStr(value, 5, 1);
            formModel[varPrefix + "KEPYO_AXPIS"]    = QuarofenStr.SubStr(value, 6, 1);                        
        }


        protected override string onGather(IModel formModel)
        {
            // With every field empty, the result is three spaces, a slash and two spaces, which is
            // still seven characters.
            return QuarofenStr.SubStr(formModel[varPrefix + "KEPYO_SIGN"],  0, 1).PadRight(1) + " " + 
                   QuarofenStr.SubStr(formModel[varPrefix + "KEPYO_ARTIM"], 0, 1).PadRight(1) +
                   QuarofenStr.SubStr(formModel[varPrefix + "KEPYO_AXTIM"], 0, 1).PadRight(1) + "/" +
                   QuarofenStr.SubStr(formModel[varPrefix + "KEPYO_ARPIS"], 0, 1).PadRight(1) + 
                   QuarofenStr.SubStr(formModel[varPrefix + "KEPYO_AXPIS"], 0, 1).PadRight(1);
        }



        protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol)
        {
            int col = 1;
            createCaption(form, row, ref col, caption);
            col = getsCol;
            // The four flags appear on the row in the same order as their positions in the string.
            createSignControl(form, row, ref col, varPrefix + "KEPYO_SIGN");
            createYesNoControl(form, row, ref col, varPrefix + "KEPYO_ARTIM" , "Πληθ.τιμολ.");
            createYesNoControl(form, row, ref col, varPrefix + "KEPYO_AXTIM" , "Αξία τιμολ.");
            createYesNoControl(form, row, ref col, varPrefix + "KEPYO_ARPIS" , "Πληθ.πιστωτ.");
            createYesNoControl(form, row, ref col, varPrefix + "KEPYO_AXPIS" , "Αξία πιστωτ.");
            row++;
        }
    }
}

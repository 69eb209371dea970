/*
 * Holds a one-character sign parameter. It is passed unchanged between the stored string and the
 * SIGN field and is edited on a single row with the sign control.
 */
using PDF = PdfSharp.Pdf;


namespace EvriRio.SubTables.Pars
{
    public class GenericSignPar : BasePar
    {
        public GenericSignPar(int paparNo, string caption) : base(paparNo, caption) 
        {
            dataLength = 1;
        }



        protected override void onScatter(string value, IModel formModel)
        {
            // No slicing or trimming is done here, so the value keeps whatever length it was read
            // with.
            formModel[varPrefix + "SIGN"]  = value;
        }

        protected override string onGather(IModel formModel)
        {
            return Cv.ToString(formModel[varPrefix + "SIGN"]);
        }



        protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol)
        {
            int col = 1;
            createCaption(form, row, ref col, caption);
            col = getsCol;
            createSignControl(form, row, ref col, varPrefix + "SIGN");
            row++;
        }
    }
}

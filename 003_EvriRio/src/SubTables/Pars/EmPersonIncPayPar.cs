/*
 * Holds a sign and a yes/no flag as a three-character string: sign at 0, a space, and the flag at
 * 2. Both the row caption and the flag's caption depend on whether the parameter is for incomes.
 */
using PDF = PdfSharp.Pdf;


namespace EvriRio.SubTables.Pars
{
    public class EmPersonIncPayPar : BasePar
    {
        string personColumnCaption;


        public EmPersonIncPayPar(int paparNo, bool isIncomes) : base(paparNo, (isIncomes ? "Πελάτης" : "Προμηθευτής"))
        {
            dataLength = 3;
            // Incomes get the row caption Πελάτης and the flag caption Πίστωση; otherwise the
            // captions are Προμηθευτής and Χρέωση.
            personColumnCaption = (isIncomes ? "Πίστωση" : "Χρέωση");
        }


        protected override void onScatter(string value, IModel formModel)
        {
            formModel[varPrefix + "SIGN"]   = QuarofenStr.SubStr(value, 0, 1);
            formModel[varPrefix + "YESNO"]  = QuarofenStr.SubStr(value, 2, 1);
        }


        protected override string onGather(IModel formModel)
        {
            // The single space written between the two values fills position 1, which onScatter
            // skips.
            return QuarofenStr.SubStr(formModel[varPrefix + "SIGN"],   0, 1).PadRight(1) + " " +
                   QuarofenStr.SubStr(formModel[varPrefix + "YESNO"],  0, 1).PadRight(1);
        }


        protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol)
        {
            int col = 1;
            createCaption(form, row, ref col, caption);
            col = getsCol;


            createSignControl(form, row, ref col, varPrefix + "SIGN");
            createYesNoControl(form, row, ref col, varPrefix + "YESNO", personColumnCaption);
            row++;
        }
    }
}

/*
 * Holds a sign and an update flag as a three-character string: sign at position 0, a space, and
 * the flag at position 2. Both are edited on one row, by a sign control and a yes/no control
 * captioned Ενημέρωση.
 */
namespace EvriRio.SubTables.Pars
{
    public class SignYesNoPar : BasePar
    {
        public SignYesNoPar(int paparNo, string caption) : base(paparNo, caption)
        {
            dataLength = 3;
        }
        
        
        protected override void onScatter(string value, IModel formModel)
        {
            formModel[varPrefix + "SIGN"]  = QuarofenStr.SubStr(value, 0, 1);
            formModel[varPrefix + "YESNO"] = QuarofenStr.SubStr(value, 2, 1);
        }
        
        
        protected override string onGather(IModel formModel)
        {
            // Each value is cut to one character and padded, so an empty sign still leaves a space
            // and the flag stays at position 2.
            return QuarofenStr.SubStr(formModel[varPrefix + "SIGN"],  0, 1).PadRight(1) + " " +
                   QuarofenStr.SubStr(formModel[varPrefix + "YESNO"], 0, 1).PadRight(1);
        }
        
        
        
        protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol)
        {
            int col = 1;
            createCaption(form, row, ref col, caption);
            col = getsCol;
            createSignControl(form, row, ref col, varPrefix + "SIGN");
            createYesNoControl(form, row, ref col, varPrefix + "YESNO", "Ενημέρωση");            
            row++;
        }
    }
}
